using UnityEngine;

namespace Shooting
{
    class GroundHit : MonoBehaviour, IGunHit
    {
        public Sprite mSprite;
        public Sprite OnShot(RaycastHit hit)
        {
            // The shot itself returns only the sprite.
            return mSprite; //game logic, reaction to shot, play animation or sound, add points, etc...
        }
    }
}
