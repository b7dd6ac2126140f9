/*
 * Lets a shot target react to a RaycastHit and return a Sprite.
 */
using UnityEngine;

namespace Shooting;

public interface IGunHit
{
	Sprite OnShot(RaycastHit hit);
}
