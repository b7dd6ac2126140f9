/*
 * One page dot in the loading screen's tip row, which swaps its image between a selected sprite
 * and a deselected sprite when told.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenTipIndicator : MonoBehaviour
{
    [SerializeField]
    private Image indicatorImage;
    [SerializeField]
    private Sprite indicatorSelected;
    [SerializeField]
    private Sprite indicatorDeselected;

    public void SetSelected(bool selected)
    {
        indicatorImage.sprite = selected ? indicatorSelected : indicatorDeselected;
    }
}
