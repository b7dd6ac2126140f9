/*
 * Shows a plain instruction line for the current quest phase, rewritten every frame from the Quest
 * and Player statics.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    /// <summary>
    /// RequireComponent guarantees the Text that Awake caches.
    /// </summary>
    [RequireComponent(typeof(Text))]
    internal class TempInfoUI : MonoBehaviour
    {
        private Text mText;

        private void Awake()
        {
            // cache
            mText = GetComponent<Text>();
        }

        private void Update()
        {
            // With no current quest, the generic start prompt is shown and the phase is ignored.
            if (Quest.CURRENT_QUEST == null)
            {
                mText.text = "Pick a quest using your PC, start working, or buy yourself a new gun";
                return;
            }

            switch (Quest.CURRENT_PHASE)
            {
                // C# rejects duplicate case values, so default(Phase), the enum's zero value,
                // differs from Startup; both get the startup text.
                case default(Phase):
                case Phase.Startup:
                    mText.text = "Bring the gun to the assembly table";
                    break;
                case Phase.Carryback:
                    // In Carryback, an empty-handed player is told to use the table; a player
                    // carrying something is sent to the safe or the case, depending on whether the
                    // quest's gun is owned.
                    if (Player.INSTANCE.CarriedItem == null)
                    {
                        mText.text = "Use buttons on table to finish, or go to previous phases";
                        break;
                    }

                    if (Quest.CURRENT_QUEST.IsOwnedGun)
                        mText.text = "Carry the gun to your safe.";
                    else
                        mText.text = "Carry the gun back to the case it came in";
                    break;
                case Phase.Ending:
                    mText.text = "Finish the quest!";
                    break;
                case Phase.Disassembly:
                    mText.text = "Disassemble the gun";
                    break;
                case Phase.Inspection:
                    mText.text = "Check what parts are broken or dirty";
                    break;
                case Phase.Configuration:
                    mText.text = "Pick desired configuration for the gun";
                    break;
                case Phase.DumpToConfig:
                    mText.text = "Remove unnecessary parts";
                    break;
                case Phase.Assembly:
                    mText.text = "Assemble the gun from parts, you can buy parts if you need some";
                    break;
                case Phase.Customization:
                    mText.text = "Choose desired attachments, you can buy them in the shop";
                    break;
                // Shelved reuses the no-quest prompt; phases not listed here keep whatever text
                // was set last.
                case Phase.Shelved:
                    mText.text = "Pick a quest using your PC, start working, or buy yourself a new gun";
                    break;
            }
        }
    }
}
