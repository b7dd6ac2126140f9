/*
 * Sets a lathe clone's click action, visibility and material, or hides the original part's
 * renderer and collider while putting the clone in its place.
 */
using UnityEngine;
using System;

public class LathePartClone : InteractivePartClone
{
	[SerializeField]
	private Transform BarrelTip;
	[SerializeField]
	private float AlignBy;

	public void SetPart(Action onClick, Material material, bool enable=true)
	{
		SetOnClick(onClick);
		EnableClone(enable);

		if(material != null)
			InteractMRenderer.material = material;
	}

	public void SetOriginPartNotInteractable(Material originMaterial, MeshOfPart partMesh)
	{
		partMesh.mRenderer.enabled=false;
		partMesh.mCollider.enabled=false;
		SetPart(null, originMaterial);
		// SetPart enables the clone by default, so it is disabled again here.
		EnableClone(false);
	}
}
