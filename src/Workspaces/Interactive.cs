/*
 * Base class for clickable workspace objects. The player's scanner calls OnScan to highlight the
 * object and show a localized cursor hint. OnClick sends a click to one of three pairs of virtual
 * hooks, chosen by what the player holds: an item, a gun or nothing. Highlighting works per frame:
 * OnScan sets a flag, and Update turns it into the outline state and clears it, so the outline
 * stays only while scanning continues. The localization parameters for the hints are built once in
 * Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Workspaces
{
    [RequireComponent(typeof(EPOOutline.Outlinable))]
    public class Interactive : MonoBehaviour, IClickable
    {
        public bool DEBUG;

        public EPOOutline.Outlinable mOutline { get; protected set; }

        /// <summary>
        /// Localization key of the required skill's name, filled in by Awake.
        /// </summary>
        protected string SkillNameKey = "";
        protected List<I2.Loc.LocalizationParamsManager.ParamValue> localizationParams = new(); 

        [LocalizedString] public string NameKey;
        public string UIInfoNonInteractive = "Nothing can be done here at the moment";

        [SerializeField] private bool IsRequiredSkill;
        [SerializeField] private Quest.Skill RequiredSkill;

        protected bool highlighted = false;

        /// <summary>
        /// Set by the first OnClick in a frame and cleared in Update, so at most one click is
        /// handled per frame.
        /// </summary>
        bool isClick;

        protected virtual void Awake()
        {
            mOutline = GetComponent<EPOOutline.Outlinable>();
            
            if (IsRequiredSkill)
            {
                if (Helpers.SkillsData.GET_SKILL_DATA(RequiredSkill, out var data))
                {
                    SkillNameKey = data.skillName;
                }
                else
                {
                    Debug.LogError($"Can't get skill data for: {RequiredSkill}");
                }
            }

            SetTranslation();
        }

        /// <summary>
        /// Rebuilds the parameter list. PLACE is the translated NameKey, and SKILL, when a skill is
        /// required, is the translated skill name. Each prompt copies these when it is built.
        /// </summary>
        void SetTranslation()
        {
            localizationParams.Clear();

            localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue
            {
                Name = "PLACE",
                Value = I2.Loc.LocalizationManager.GetTranslation(NameKey)
            });
            
            if (IsRequiredSkill)
            {
                localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue
                {
                    Name = "SKILL",
                    Value = I2.Loc.LocalizationManager.GetTranslation(SkillNameKey)
                });
            }
        }

        protected virtual void Update()
        {
            // The outline follows the flag that Highlight set since the previous Update.
            if (highlighted)
            {
                mOutline.enabled = true;
                highlighted = false;
            }
            else
            {
                mOutline.enabled = false;
            }

            isClick = false;
        }


        /// <summary>
        /// Ignores repeat clicks in the same frame and every click while the player is in a
        /// workspace. Otherwise, what the player holds picks the hook pair, checked in the order
        /// item, gun, nothing. The InteractiveWith method decides, and on acceptance the matching
        /// Presented method acts; its return value is ignored. A refusal calls
        /// ClickWhenNotInteractive and returns false.
        /// </summary>
        public virtual bool OnClick()
        {
            if (isClick) return false;

            isClick = true;

            // This early return skips ClickWhenNotInteractive.
            if (Player.INSTANCE.CurrentWorkspace != null)
            {
                if (DEBUG)
                {
                    Debug.Log($"{this} rejects click because player is already in workspace.");
                }

                return false;
            }

            bool accepted = false;

            if (Player.INSTANCE.CarriedItem)
            {
                accepted = InteractiveWithItem();
                if (accepted)
                {
                    OnItemPresented(Player.INSTANCE.CarriedItem);
                }
            }
            else if (Player.INSTANCE.CarriedGun)
            {
                accepted = InteractiveWithGun();
                if (accepted)
                {
                    OnGunPresented(Player.INSTANCE.CarriedGun);
                }
            }
            else
            {
                accepted = InteractiveWithNothing();
                if (accepted)
                {
                    OnNothingPresented();
                }
            }

            if (DEBUG)
            {
                Debug.Log($"{this} +  OnClick, Player now has in hand: {Player.INSTANCE.CarriedItem}, accepted = {accepted}.");
            }

            if (accepted)
            {
                return true;
            }
            else
            {
                ClickWhenNotInteractive();
                return false;
            }
        }

        public bool OnPress(int id)
        {
            return false;
        }

        public bool OnGrab()
        {
            return false;
        }

        /// <summary>
        /// Does nothing while the player is in a workspace. The outline's DilateShift is 2 when the
        /// cursor points at the object and 0.5 otherwise, and cursor hints appear only in the
        /// pointing case. It always returns false.
        /// </summary>
        public virtual bool OnScan(bool cursorPointing = true)
        {
            if (Player.INSTANCE.CurrentWorkspace != null) return false;

            Highlight();

            if (cursorPointing)
            {
                ManageEvents.SetCursorActive.Invoke();
                ManageEvents.ShowCursorHints.Invoke(CursorPrompt);
                mOutline.DilateShift = 2f;
            }
            else
            {
                mOutline.DilateShift = 0.5f;
            }

            return false;
        }

        public virtual void Highlight()
        {
            highlighted = true;
        }

        /// <summary>
        /// Checked in order: a missing required skill shows the missing-skill hint; otherwise
        /// CanBeUsed picks between the use prompt bound to Use and the nothing-to-do hint. Each
        /// call builds a new config with the cached parameters added.
        /// </summary>
        public virtual List<UserInterface.KeyDisplayData> CursorPrompt
        {
            get
            {
                if (IsRequiredSkill)
                {
                    if (!Player.INSTANCE.CurrentLevel.Skills.Contains(RequiredSkill))
                    {
                        var skillMissingUI = new LocalizeConfig("GAME_UI/L_CURSOR_HINT_MISSING_SKILL");
                        skillMissingUI.localizationParams.AddRange(localizationParams);
                        return new List<UserInterface.KeyDisplayData>()
                        {
                            new UserInterface.KeyDisplayData(skillMissingUI, false, true)
                        };
                    }
                }

                if (CanBeUsed())
                {
                    var baseWorkInUI = new LocalizeConfig("GAME_UI/L_CURSOR_HINT_BASE_WORK_IN");
                    baseWorkInUI.localizationParams.AddRange(localizationParams);
                    return new List<UserInterface.KeyDisplayData>()
                    {
                        new UserInterface.KeyDisplayData(RedefinableID.Use, baseWorkInUI)
                    };
                }

                var nothingToDoInUI = new LocalizeConfig("GAME_UI/L_CURSOR_HINT_NOTHING_TO_DO_IN");
                nothingToDoInUI.localizationParams.AddRange(localizationParams);
                return new List<UserInterface.KeyDisplayData>()
                {
                    new UserInterface.KeyDisplayData(nothingToDoInUI, true, false)
                };
            }
        }
        
        /// <summary>
        /// Subclasses override this to switch the hint to the nothing-to-do text; it affects only
        /// the prompt, not OnClick.
        /// </summary>
        public virtual bool CanBeUsed()
        {
            return true;
        }

        public virtual bool OnNothingPresented()
        {
            Debug.Log("this has <color=blue>nothing</color> presented.");

            return true;
        }

        public virtual bool InteractiveWithNothing()
        {
            return true;
        }

        public virtual bool OnItemPresented(Item i)
        {
            Debug.Log($"{gameObject} has <color=blue>{i.gameObject}</color> presented.");

            return true;
        }

        public virtual bool InteractiveWithItem()
        {
            return true;
        }

        public virtual bool OnGunPresented(Gun g)
        {
            Debug.Log($"{gameObject} has <color=blue>{g.name}</color> presented.");

            return true;
        }

        public virtual bool InteractiveWithGun()
        {
            return true;
        }

        public virtual void ClickWhenNotInteractive()
        {
            Debug.Log($"{this} was clicked, but its not interactive.");
        }
        
        public void PlayerFocusReset()
        {
            Controllers.PlayerFocus.INSTANCE.ResetFocus();
        }

        /// <summary>
        /// Turns the outline off so a disabled object does not stay highlighted.
        /// </summary>
        protected virtual void OnDisable()
        {
            mOutline.enabled = false;
        }
    }
}
