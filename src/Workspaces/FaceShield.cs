/*
 * Marks the player as wearing a face shield on put-on and clears it on take-off.
 */
using UnityEngine;

namespace Workspaces
{
    public class FaceShield : Wearable
    {
        protected override void PutOn() {
            Player.PUT_FACESHIELD(true);
            
            base.PutOn();
        }
        public override void TakeOff() {
            Player.PUT_FACESHIELD(false);

            base.TakeOff();
        }
    }
}
