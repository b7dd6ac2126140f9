/*
 * A range post that only supplies its pin icon and uses its own transform as the pin position.
 */
using UnityEngine;

namespace Shooting
{
    public class SportShootingRange : ShootingRangePost, UserInterface.IPointOfInterest
    {
        public Sprite GetPointSprite()
        {
            return shootingRangePostIcon;
        }

        public Transform GetPointTransformOverride()
        {
            return transform;
        }
    }
}
