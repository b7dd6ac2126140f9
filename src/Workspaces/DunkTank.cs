/*
 * Runs a dunking sequence for a basket. Once the tank is armed, a click lifts the basket, carries
 * it over the tank and lowers it in. It then shakes the basket along ShakeCurve for DunkingTime
 * seconds, raises it again and calls the stored callback once. Every step is a chained LeanTween
 * completion, so each one starts only when the previous tween ends. In an oxidation tank, the
 * parts' shader factors follow the dunk's progress, and the outline shows only on frames after
 * OnScan was called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Workspaces
{
    [RequireComponent(typeof(EPOOutline.Outlinable))]
    public class DunkTank : MonoBehaviour, IClickable
    {
        public Transform LocatorForBasket;

        public Transform Basket;

        public LeanTweenType Ease;

        public string UIInfo = "Dunk Tank";

        public float DunkingTime = 5f;

        public float MovingTime = 0.3f;

        public Vector3 BasketHoverHeight = new Vector3(0, 0.3f, 0);

        public AnimationCurve ShakeCurve = new AnimationCurve(
            new Keyframe(0, 0),
            new Keyframe(1, 0)
        );

        public bool IsOxidationTank;

        /// <summary>
        /// Parts whose shaders are driven during the dunk; they are read only when IsOxidationTank
        /// is set.
        /// </summary>
        protected List<OxidationBath.BathingPartData> partsInTheTank;


        public Collider mCollider;

        bool isReady;

        EPOOutline.Outlinable mOutline;

        Action onDunkFinished;
        bool isHighlighted;

        void Awake()
        {
            mOutline = GetComponent<EPOOutline.Outlinable>();
            // Overwrites any inspector assignment with this object's own Collider.
            mCollider = GetComponent<Collider>();
        }

        /// <summary>
        /// Arms the tank and stores the callback and parts for the next click.
        /// </summary>
        public void Ready(Action aOnFinished, List<OxidationBath.BathingPartData> parts)
        {
            isReady = true;
            onDunkFinished = aOnFinished;

            partsInTheTank = parts;
        }

        /// <summary>
        /// Sets the armed flag and the collider's enabled state independently of each other.
        /// </summary>
        public void SetReady(bool ready, bool enable)
        {
            isReady = ready;
            mCollider.enabled = enable;

        }

        /// <summary>
        /// Five chained tweens: rise by BasketHoverHeight, move above the locator, descend, run the
        /// 0..1 dunk value over DunkingTime, and rise again. Sounds play when the basket enters and
        /// leaves the water.
        /// </summary>
        void Init()
        {
            Basket.LeanMove(Basket.position + BasketHoverHeight, MovingTime).setEase(Ease).setOnComplete(() =>
            {
                Basket.LeanMove(LocatorForBasket.position + BasketHoverHeight, MovingTime).setEase(Ease).setOnComplete(() =>
                {
                    FMODUnity.RuntimeManager.PlayOneShotAttached(Controllers.AudioController.workshopSoundsDictionary[WorkshopSounds.putInWater], LocatorForBasket.gameObject);

                    if (IsOxidationTank) FMODUnity.RuntimeManager.PlayOneShotAttached(Controllers.AudioController.workshopSoundsDictionary[WorkshopSounds.bubblesIncrease], LocatorForBasket.gameObject);

                    Basket.LeanMove(LocatorForBasket.position, MovingTime).setEase(Ease).setOnComplete(() =>
                    {
                        DunkStarted();
                        // DunkInProgress receives the tween value, running from 0 to 1, on every
                        // update.
                        LeanTween.value(Basket.gameObject, 0, 1f, DunkingTime).setOnUpdate(DunkInProgress).setOnComplete(() =>
                        {
                            FMODUnity.RuntimeManager.PlayOneShotAttached(Controllers.AudioController.workshopSoundsDictionary[WorkshopSounds.removeFromWater], LocatorForBasket.gameObject);

                            DunkFinished();
                            Basket.LeanMove(LocatorForBasket.position + BasketHoverHeight, MovingTime).setEase(Ease).setOnComplete(() =>
                            {
                                Debug.Log($"{this} sequence complete");
                                onDunkFinished?.Invoke();
                                // Cleared after the call, so the callback runs once per arming.
                                onDunkFinished = null;
                            });
                        });

                    });
                });
            });
        }

        protected virtual void DunkInProgress(float f)
        {
            if (IsOxidationTank)
            {
                foreach (var p in partsInTheTank)
                {
                    p.mShader.SetFactor(f);
                }
            }

            // The curve value is used as a Y angle in degrees; the default curve stays at 0, which
            // gives no shake.
            Basket.localRotation = Quaternion.Euler(new Vector3(0, ShakeCurve.Evaluate(f), 0));
        }
        protected virtual void DunkStarted()
        {
            Debug.Log($"{this}: dunk started");
        }

        protected virtual void DunkFinished()
        {
            Debug.Log($"{this}: dunk finished, action assigned: {onDunkFinished != null}");
        }

        void Update()
        {
            // The outline state lags by one frame: it shows whether OnScan ran since the previous
            // Update, and then the flag is cleared.
            mOutline.enabled = isHighlighted;
            isHighlighted = false;
        }

        public bool OnScan(bool cursorPointing = true)
        {
            ManageEvents.ShowCursorHints.Invoke(new List<UserInterface.KeyDisplayData>()
            {
                new UserInterface.KeyDisplayData(RedefinableID.Use, new LocalizeConfig(UIInfo))
            });

            isHighlighted = true;

            return true;
        }

        /// <summary>
        /// Starts the sequence only when armed, and disarms first, so clicks during the dunk do
        /// nothing; it always returns false.
        /// </summary>
        public bool OnClick()
        {
            if (isReady)
            {
                isReady = false;
                Init();
            }

            return false;
        }

        public bool OnPress(int id)
        {
            return false;
        }

        public bool OnGrab()
        {
            return false;
        }
    }
}
