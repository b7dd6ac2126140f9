/*
 * Requires a point sprite and a Transform to use as an override.
 */
using UnityEngine;

namespace UserInterface;

public interface IPointOfInterest
{
	Sprite GetPointSprite();

	Transform GetPointTransformOverride();
}
