/*
 * Requires a goal sprite and a Transform to use as an override.
 */
using UnityEngine;

namespace UserInterface;

public interface IGoalSprite
{
	Sprite GetGoalSprite();

	Transform GetGoalTransformOverride();
}
