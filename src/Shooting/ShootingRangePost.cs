/*
 * Base behaviour for clickable range stations. OnScan sets a highlight flag that Update consumes
 * each frame to drive the outline. OnClick enters through Player.WorkInShootingRangePost, which
 * disables this post's colliders and requests a navigation hint. Leave, also reached through
 * OnUserCancel, asks the player to leave and, on success, re-enables the colliders and fires the
 * events. Subclasses hook PlayerEnteredEvent or override OnScan and OnClick.
 */
using System.Collections.Generic;
using EPOOutline;
using UnityEngine;
using UnityEngine.Events;

namespace Shooting
{
    public class ShootingRangePost : MonoBehaviour, IClickable, UserInterface.IGoalSprite
    {
        [SerializeField]
        private Outlinable outline;
        [SerializeField]
        private string onCursorOverInfoKey;

        [LocalizedStringAttribute]
        [SerializeField]
        private string shootingRangePostNameLocalizationKey;
        [LocalizedStringAttribute]
        [SerializeField]
        private string shootingRangePostDescriptionLocalizationKey;

        public string ShootingRangePostName => I2.Loc.LocalizationManager.GetTranslation(shootingRangePostNameLocalizationKey); 
        public string ShootingRangePostDescription => I2.Loc.LocalizationManager.GetTranslation(shootingRangePostDescriptionLocalizationKey); 

        public UnityEvent PlayerLeftEvent = new UnityEvent();
        public UnityEvent PlayerEnteredEvent = new UnityEvent();

        public Transform cameraPosition;
        public Transform cameraFocus;
        public Transform goalSpritePosition;

        public Sprite shootingRangePostIcon;
        public Sprite shootingRangePostImage;

        protected Collider[] mColliders;

        /// <summary>
        /// Reset by every Update, so the outline stays on only while OnScan keeps being called each
        /// frame.
        /// </summary>
        private bool highlighted;
        private bool blinking;
        private bool blinkPhase;
        private float blinkTime = 0.1f;

        private bool isClick;

        protected virtual void Awake()
        {
            mColliders = GetComponents<Collider>();
        }

        protected virtual void Update()
        {
            if (outline)
            {
                // With blinkTime 0.1, PingPong runs from 0 to 0.2 and back every 0.4 s, and is
                // below 0.1 for t in [0, 0.1) and (0.3, 0.4]: the phase is on for 0.2 s and off
                // for 0.2 s.
                blinkPhase = (Mathf.PingPong(Time.timeSinceLevelLoad, blinkTime * 2) < blinkTime);
                if (highlighted)
                {
                    //Outline when player looks at this object
                    if (blinking)
                    {
                        if (blinkPhase)
                            outline.enabled = true;
                        else
                            outline.enabled = false;
                        blinking = false;
                    }
                    else
                    {
                        outline.enabled = true;
                    }
                    highlighted = false;
                }
                else
                {
                    outline.enabled = false;
                }
            }
            // Cleared every frame, so a second OnClick in the same frame is ignored and a click in
            // the next frame is accepted.
            isClick = false;
        }

        public virtual bool OnUserCancel()
        {
            return Leave();
        }

        public void Enter()
        {
            // Colliders are disabled and navigation requested only if the player accepts the post;
            // PlayerEnteredEvent fires whenever the player invokes the callback.
            if (Player.INSTANCE.WorkInShootingRangePost(this, 
                () =>
                {
                    PlayerEnteredEvent.Invoke();
                }))
            {
                EnableWorkspaceColliders(false);

                ManageEvents.RequestNavigation.Invoke(NavigationOnPlayerEntered());
            }
        }

        /// <summary>
        /// If the player refuses to leave, nothing changes and false is returned;
        /// leaveWithoutTaskUpdate skips only the OnUserLeftTable notification.
        /// </summary>
        public virtual bool Leave(bool leaveWithoutTaskUpdate = false)
        {
            Debug.Log($"{this} Leave");

            bool leaveResult = Player.INSTANCE.LeaveShootingRangePost(this);
            if (leaveResult)
            {
                EnableWorkspaceColliders(true);
                PlayerLeftEvent.Invoke();

                if (!leaveWithoutTaskUpdate)
                {
                    ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);
                }
            }
            return leaveResult;
        }

        private void EnableWorkspaceColliders(bool enable)
        {
            for (int i = 0; i < mColliders.Length; ++i)
                mColliders[i].enabled = enable;
        }

        /// <summary>
        /// The highlight is set even when the cursor is not pointing, but the description, cursor
        /// and Use hint appear and true is returned only when it is.
        /// </summary>
        public virtual bool OnScan(bool cursorPointing = true)
        {
            highlighted = true;

            if (cursorPointing)
            {
                ManageEvents.ShowShootingRangePostDescription.Invoke(this);

                ManageEvents.SetCursorActive.Invoke();
                ManageEvents.ShowCursorHints.Invoke(new List<UserInterface.KeyDisplayData>
                {
                    new UserInterface.KeyDisplayData(RedefinableID.Use, new LocalizeConfig(onCursorOverInfoKey))
                });
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// For some reason OnClick comes twice so it gets filtered
        /// </summary>
        public virtual bool OnClick()
        {
            if (isClick)
            {
                return false;
            }

            isClick = true;
            Enter();
            // isClick was just set, so an accepted click returns true whatever Enter did.
            return isClick;
        }

        public virtual bool OnPress(int id)
        {
            return false;
        }

        public virtual bool OnGrab()
        {
            return false;
        }
        protected virtual UserInterface.NavigationRequest NavigationOnPlayerEntered()
        {
            var hints = new List<UserInterface.KeyDisplayData> { UserInterface.KeyDisplayData.LEAVE };

            // The navigation request stays valid only while the player is still at this post.
            return new UserInterface.NavigationRequest(() => Player.CURRENT_POST == this, hints, 2000);
        }

        public Sprite GetGoalSprite()
        {
            return shootingRangePostIcon;
        }

        public Transform GetGoalTransformOverride()
        {
            return goalSpritePosition;
        }
    }
}
