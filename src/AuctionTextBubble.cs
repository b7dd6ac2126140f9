/*
 * Sets the bubble's text by passing a localization config to the inherited message setter.
 */
using UnityEngine;

public class AuctionTextBubble : LocalizedMessage
{
    public void SetBubble(LocalizeConfig config)
    {
        SetMessage(config);
    }
}
