/*
 * A clickable part clone whose click listeners are cleared on every setup, with an optional
 * material, and which can be deinitialized and hidden.
 */
using UnityEngine;
using System;

public class CNCOriginPart : InteractivePartClone
{
	public EventOnClick onClickEvent;

	public void DeinitPart()
	{
		Deinit();
		EnableClone(false);
	}

	public void SetPart(Action onClick, InfoOnPart info, Material material=null)
	{
		SetPart(info,material);
		onClickEvent.OnClickEvent.AddListener(() => {onClick();});
	}

	public void SetPart(InfoOnPart info, Material material=null)
	{
		// Clearing first keeps repeated SetPart calls from stacking earlier click callbacks.
		onClickEvent.OnClickEvent.RemoveAllListeners();
		Init(info,false,null);
		
		if(material != null)
			this.InteractMRenderer.material=material;
	}
}
