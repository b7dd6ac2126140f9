using System.Collections;
using Shooting;
using UnityEngine;

namespace Controllers
{
    /// <summary>
    /// Sits next to the gun's Animator on the root part's mesh and holds the gun's firing state:
    /// rounds, chamber, hammer, selector, safety, sight range and revolver cylinder. Every action
    /// changes that state at once and plays its animator state for a fixed time, during which the
    /// gun is busy; the animator then returns to Idle. A shot goes out through ShootingDirection to
    /// the hit receivers, while a test action at the testing table reports to Gun.PerformTest.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class GunAnimator : MonoBehaviour
    {
        private const string IdleState = "Idle", FireState = "Fire", DryFireState = "DryFire", DryFireSafetyState = "DryFireSafety",
            ReloadState = "Reload", CockState = "Cock", FireModeState = "FireMode", SafetyState = "Safety";
        private const float ReloadTime = 2f, CockTime = 0.5f, SwitchTime = 0.2f, DryFireTime = 0.2f, BoltCycleTime = 1f, AutoShotTime = 0.1f;
        private const int BurstLength = 3, ShotgunPellets = 8;
        /// <summary>
        /// Half-angle in degrees of the cone the shotgun pellets spread in around the shot direction.
        /// </summary>
        private const float ShotgunSpread = 3f;

        /// <summary>
        /// Set by Gun.Awake.
        /// </summary>
        public Gun mGun;
        /// <summary>
        /// Kept in step with the animator's IsGunCocked (RevolverSkipToCockedIdle also writes it).
        /// </summary>
        public bool isRevolverCocked;
        /// <summary>
        /// Cylinder chamber under the hammer, mirrored in the animator's ActualCockedIndex.
        /// </summary>
        public int revolverCockedIndex;

        [SerializeField] private int ammo;
        [SerializeField] private int selectorIndex;
        [SerializeField] private bool safetyOn, hammerCocked, bulletInChamber;

        private Animator animator;
        private Transform muzzleLocator;
        private string action = IdleState;
        private float busyUntil;
        private int burstLeft;
        private bool fullAuto, isTesting, sharpshooting, reloadForced;
        private UserInterface.NotificationData reloadNotification, safetyNotification;

        public Animator mAnimator => animator ? animator : animator = GetComponent<Animator>();
        public AnimGunData animData => mGun.mTemplate.GunAnimationData;

        /// <summary>
        /// Found by the template's MuzzleLocatorName under the gun; this transform when missing.
        /// </summary>
        public Transform mMuzzleLocator
        {
            get
            {
                if (!muzzleLocator)
                    muzzleLocator = mGun.transform.Find(animData.MuzzleLocatorName, true);
                return muzzleLocator ? muzzleLocator : transform;
            }
        }

        /// <summary>
        /// The selector's position in animData.FireModes, or Safe while a separate safety is on.
        /// </summary>
        public FireMode mFireMode => animData.separateFireModeFromSafety && safetyOn ? FireMode.Safe : SelectorMode;
        public bool Safety => animData.separateFireModeFromSafety ? safetyOn : SelectorMode == FireMode.Safe;
        public int rangeModeId { get; private set; }
        public int SightSettingsCount => mGun.mTemplate.GunStats.IronSightsProperties.Count;
        public bool IsShotgun => mGun.mTemplate.Tags.Contains(TagOfGun.Shotgun);

        /// <summary>
        /// Rounds in the gun, the chambered one included.
        /// </summary>
        public int GetAmmo => ammo;
        public int ClipSize => (int)mGun.GetStatValue(GunStatisticsType.ClipSize);
        public bool BulletInChamber => bulletInChamber;
        public bool HammerCocked => hammerCocked;
        public bool IsReloading
        {
            get
            {
                Settle();
                return action == ReloadState;
            }
        }

        private FireMode SelectorMode => animData.FireModes.Count > 0 ? animData.FireModes[selectorIndex] : FireMode.NONE;
        private bool IsBusy => Time.time < busyUntil || fullAuto || burstLeft > 0;
        /// <summary>
        /// A revolver's trigger turns the cylinder and cocks the hammer itself.
        /// </summary>
        private bool DoubleAction => mGun.mTemplate.Tags.Contains(TagOfGun.Revolver);
        /// <summary>
        /// Guns loaded straight into their chambers need no cocking to chamber a round.
        /// </summary>
        private bool LoadsIntoChamber => DoubleAction || mGun.mTemplate.Tags.Contains(TagOfGun.DoubleBarrel) || mGun.mTemplate.Tags.Contains(TagOfGun.BlackPowder);
        private bool InHand => CombatPlayer.INSTANCE && CombatPlayer.INSTANCE.CurrentGun == mGun;

        /// <summary>
        /// Continues a burst, and full auto while Fire is held, at the gun's rate of fire.
        /// </summary>
        private void Update()
        {
            if ((fullAuto || burstLeft > 0) && Time.time >= busyUntil)
            {
                if (!bulletInChamber || Safety || (fullAuto && !InputAxis.GET(RedefinableID.Fire)))
                {
                    StopAuto();
                }
                else
                {
                    if (burstLeft > 0)
                        burstLeft--;
                    Shoot();
                }
            }
            Settle();
        }

        private void OnDisable()
        {
            StopAuto();
        }

        /// <summary>
        /// Pushes the gun's state into the Animator and puts it in Idle.
        /// </summary>
        public void AnimatorInit()
        {
            Play(IdleState, 0f);
            Changed();
        }

        public void SetTest(bool test)
        {
            isTesting = test;
            StopAuto();
            AnimatorInit();
        }

        public void EnableSharpshootingGame(bool enable)
        {
            sharpshooting = enable;
        }

        public void SetAmmo(int amount)
        {
            ammo = Mathf.Max(0, amount);
            bulletInChamber &= ammo > 0;
            Changed();
        }

        /// <summary>
        /// One pull of the trigger. On Safe it only clicks, with an empty chamber the hammer falls
        /// on nothing; notify shows the matching notification then. Burst fires BurstLength rounds.
        /// </summary>
        public bool TryFire(bool notify)
        {
            Settle();
            if (IsBusy)
                return false;
            if (Safety)
            {
                Play(DryFireSafetyState, DryFireTime);
                SafetyNotification(notify);
                return false;
            }
            if (!bulletInChamber || !(hammerCocked || DoubleAction))
            {
                DryFire();
                ReloadNotification(notify);
                return false;
            }
            burstLeft = mFireMode == FireMode.Burst ? BurstLength - 1 : 0;
            Shoot();
            return true;
        }

        /// <summary>
        /// Keeps firing from Update while the Fire input is held.
        /// </summary>
        public void TryFireFullAuto()
        {
            if (TryFire(true))
            {
                fullAuto = true;
                mAnimator.SetBool("FireFullAuto", true);
            }
        }

        public void DryFireSafety()
        {
            Settle();
            if (IsBusy)
                return;
            Play(DryFireSafetyState, DryFireTime);
            SafetyNotification(true);
        }

        /// <summary>
        /// Fills the magazine, chambers a round and cocks (one round per reload in the sharpshooting
        /// game). Refused while busy, with a gun full and ready, or on safety when the template
        /// blocks it.
        /// </summary>
        public void TryReload(bool notify)
        {
            Settle();
            if (IsBusy || (ammo >= ClipSize && bulletInChamber && (hammerCocked || DoubleAction)))
                return;
            if (animData.BlockReloadIfSafety && Safety)
            {
                SafetyNotification(notify);
                return;
            }
            ammo = sharpshooting ? Mathf.Min(ammo + 1, ClipSize) : ClipSize;
            bulletInChamber = true;
            SetHammer(hammerCocked || !DoubleAction);
            Play(ReloadState, ReloadTime);
            Changed();
        }

        public void CycleFireMode()
        {
            Settle();
            if (!IsBusy)
                CycleSelector(true);
        }

        public void CycleRangeMode(bool increase)
        {
            int next = Mathf.Clamp(rangeModeId + (increase ? 1 : -1), 0, SightSettingsCount - 1);
            if (next == rangeModeId)
                return;
            rangeModeId = next;
            mAnimator.SetInteger("RangeMode", rangeModeId);
            if (InHand)
                CombatPlayer.INSTANCE.SetRangeMode(rangeModeId);
            ManageEvents.OnChangeDistanceRange.Invoke(mGun.mTemplate.GunStats.IronSightsProperties[rangeModeId].DistanceID);
        }

        public void AimGun(bool aimed)
        {
            mAnimator.SetBool("Aim", aimed);
        }

        /// <summary>
        /// f runs from 0 (held) to 1 (lowered by an obstacle).
        /// </summary>
        public void LowerGun(float f)
        {
            mAnimator.SetFloat("LowerGun", f);
        }

        public void LoweredGun(bool lowered)
        {
            mAnimator.SetBool("GunLowered", lowered);
            if (lowered)
                StopAuto();
        }

        #region Testing table
        /// <summary>
        /// Test action of the testReload parts: loads the magazine without chambering.
        /// </summary>
        public void TestReload()
        {
            if (!CanTest(animData.testReload) || (animData.BlockReloadIfSafety && Safety))
                return;
            ammo = ClipSize;
            bulletInChamber |= LoadsIntoChamber;
            Play(ReloadState, ReloadTime);
            Changed();
            mGun.PerformTest(OperationsForTests.Reload);
        }

        /// <summary>
        /// Test action of the testCock parts: cocks the hammer and chambers a round if there is one.
        /// </summary>
        public void CockHammer()
        {
            if (!CanTest(animData.testCock))
                return;
            if (DoubleAction && !hammerCocked)
                TurnCylinder();
            SetHammer(true);
            bulletInChamber = ammo > 0;
            Play(CockState, CockTime);
            Changed();
            mGun.PerformTest(OperationsForTests.Cock);
        }

        /// <summary>
        /// Test action of the testFire parts. On safety the trigger is blocked (FireSafe); otherwise
        /// a falling hammer passes the fire test of the selected mode (or barrel), with or without
        /// a round. A trigger pulled with the hammer down passes nothing.
        /// </summary>
        public void TestFire()
        {
            if (!CanTest(animData.testFire))
                return;
            if (Safety)
            {
                Play(DryFireSafetyState, DryFireTime);
                mGun.PerformTest(OperationsForTests.FireSafe);
                return;
            }
            if (!hammerCocked && !DoubleAction)
            {
                Play(DryFireState, DryFireTime);
                return;
            }
            OperationsForTests test = mGun.mTemplate.Tags.Contains(TagOfGun.DoubleBarrel)
                ? (ammo % 2 == 0 ? OperationsForTests.FireLeftChamber : OperationsForTests.FireRightChamber)
                : mFireMode == FireMode.FullAuto ? OperationsForTests.FireFullAuto
                : mFireMode == FireMode.Burst ? OperationsForTests.FireBurst
                : mFireMode == FireMode.BoltAction ? OperationsForTests.FireBoltAction
                : OperationsForTests.FireSemi;
            if (bulletInChamber)
                Shoot();
            else
                DryFire();
            mGun.PerformTest(test);
        }

        /// <summary>
        /// Test action of the testSelector parts; reaching Safe passes SetSafe.
        /// </summary>
        public void TestCycleFireMode(bool forward)
        {
            if (CanTest(animData.testSelector) && CycleSelector(forward) && mFireMode == FireMode.Safe)
                mGun.PerformTest(OperationsForTests.SetSafe);
        }

        /// <summary>
        /// Test action of the separate safety's parts; engaging it passes SetSafe.
        /// </summary>
        public void CycleSafety()
        {
            if (!CanTest(animData.testSafety))
                return;
            safetyOn = !safetyOn;
            Play(SafetyState, SwitchTime);
            Changed();
            if (Safety)
                mGun.PerformTest(OperationsForTests.SetSafe);
        }

        /// <summary>
        /// Back to an unloaded gun with the hammer down, the selector on its first mode.
        /// </summary>
        public void ResetTesting()
        {
            ammo = selectorIndex = revolverCockedIndex = 0;
            safetyOn = bulletInChamber = false;
            SetHammer(false);
            AnimatorInit();
        }

        /// <summary>
        /// Waits for the running action to end, then leaves the animator in Idle and disabled.
        /// </summary>
        public IEnumerator DisableAnimatorOnLeave()
        {
            while (IsBusy)
                yield return null;
            Settle();
            mAnimator.enabled = false;
        }

        /// <summary>
        /// A test acts only when the gun is idle and every part it tests is good; a bad part
        /// flashes and the test fails.
        /// </summary>
        private bool CanTest(TestingData data)
        {
            Settle();
            if (IsBusy)
                return false;
            foreach (Part p in mGun.Configuration)
            {
                if (data.partsToTest.Contains(p.mTemplate) && !p.IsGood)
                {
                    Debug.Log($"{mGun.GunName}: test of {p} fails, the part is not good.");
                    p.FlashBlocked();
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Notifications
        /// <summary>
        /// Shows the reload notification when the gun is empty and not reloading (true returned);
        /// false hides it.
        /// </summary>
        public bool ReloadNotification(bool show)
        {
            bool needed = show && ammo == 0 && !IsReloading;
            Notify(ref reloadNotification, "GAME_UI/L_NOTIFICATION_RELOAD", RedefinableID.Reload, () => ammo > 0 && !reloadForced, needed);
            return needed;
        }

        /// <summary>
        /// Shows the reload notification whatever the ammunition, until called with false.
        /// </summary>
        public void ForceReloadNotification(bool show)
        {
            reloadForced = show;
            Notify(ref reloadNotification, "GAME_UI/L_NOTIFICATION_RELOAD", RedefinableID.Reload, () => ammo > 0 && !reloadForced, show);
        }

        /// <summary>
        /// Shows the safety notification when the safety is on (true returned); false hides it.
        /// </summary>
        public bool SafetyNotification(bool show)
        {
            bool needed = show && Safety;
            Notify(ref safetyNotification, "GAME_UI/L_NOTIFICATION_SAFETY", RedefinableID.FireMode, () => !Safety, needed);
            return needed;
        }

        private void Notify(ref UserInterface.NotificationData data, string term, RedefinableID key, System.Func<bool> done, bool show)
        {
            if (data == null)
            {
                LocalizeConfig text = new LocalizeConfig(term);
                text.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue { Name = "KEY", Value = InputAxis.GET_DEFAULT_KEY_STRING(key, true) });
                data = new UserInterface.NotificationData(text, done, 0f, false);
            }
            if (show)
                ManageEvents.ShowNotification.Invoke(data);
            else
                ManageEvents.DisableNotification.Invoke(data);
        }
        #endregion

        public void RestoreStateFromSave(Save.SaveGun save)
        {
            int index = animData.FireModes.IndexOf(save.fireMode);
            if (index >= 0)
                selectorIndex = index;
            safetyOn = save.safety && animData.separateFireModeFromSafety;
            ammo = save.ammunitionAmount;
            bulletInChamber = save.isBulletInChamber;
            SetHammer(save.isHammerCocked);
            Changed();
        }

        /// <summary>
        /// True when the animator is in one of the two states.
        /// </summary>
        public bool ActualAnmiationStateCheck(string state, string otherState)
        {
            Settle();
            AnimatorStateInfo info = mAnimator.GetCurrentAnimatorStateInfo(0);
            return info.IsName(state) || info.IsName(otherState);
        }

        /// <summary>
        /// Fires the chambered round: the action cycles at once (next round chambered, hammer
        /// cocked, a revolver's hammer falls), then the shot leaves through ShootingDirection; a
        /// shotgun's pellets spread around it. Test shots at the table leave nothing.
        /// </summary>
        private void Shoot()
        {
            ammo--;
            bulletInChamber = ammo > 0;
            if (DoubleAction && !hammerCocked)
                TurnCylinder();
            SetHammer(!DoubleAction);
            float rateOfFire = mGun.GetStatValue(GunStatisticsType.RateOfFire);
            Play(FireState, mFireMode == FireMode.BoltAction ? BoltCycleTime : rateOfFire > 0 ? 60f / rateOfFire : AutoShotTime);
            Changed();
            if (isTesting)
                return;
            if (InHand)
                CombatPlayer.INSTANCE.GunWasFired();
            if (!ShootingDirection.INSTANCE)
                return;

            Transform direction = ShootingDirection.SHOOT(mGun);
            int pellets = IsShotgun ? ShotgunPellets : 1;
            for (int i = 0; i < pellets; i++)
            {
                Vector3 forward = direction.forward;
                if (IsShotgun)
                {
                    Vector2 spread = Random.insideUnitCircle * ShotgunSpread;
                    forward = direction.rotation * Quaternion.Euler(spread.y, spread.x, 0f) * Vector3.forward;
                }
                if (Physics.Raycast(direction.position, forward, out RaycastHit hit, ShootingDirection.INSTANCE.rayDistance))
                {
                    Hit(hit, i > 0);
                }
            }
        }

        /// <summary>
        /// A hit goes to the HitAbsorb and IGunHit above the collider, then HitDecals marks it by
        /// the collider's tag. Only the first pellet of a shotgun shot splashes.
        /// </summary>
        private void Hit(RaycastHit hit, bool blockSplash)
        {
            HitAbsorb absorb = hit.collider.GetComponentInParent<HitAbsorb>();
            if (absorb)
                absorb.AbsorbAHit(hit, mGun);
            hit.collider.GetComponentInParent<IGunHit>()?.OnShot(hit);
            if (HitDecals.INSTANCE)
                HitDecals.HIT_DECAL(hit.collider.tag, hit, IsShotgun ? DecalType.Shotgun : DecalType.Basic, blockSplash);
        }

        private void DryFire()
        {
            if (DoubleAction && !hammerCocked)
                TurnCylinder();
            SetHammer(false);
            Play(DryFireState, DryFireTime);
            Changed();
        }

        /// <summary>
        /// Moves the selector one step; refused on a single-mode gun, or while a cocked revolver's
        /// selector sits on animData.BlockFireSelectorIfCocked.
        /// </summary>
        private bool CycleSelector(bool forward)
        {
            int count = animData.FireModes.Count;
            if (count < 2 || (isRevolverCocked && SelectorMode == animData.BlockFireSelectorIfCocked))
                return false;
            selectorIndex = (selectorIndex + (forward ? 1 : count - 1)) % count;
            Play(FireModeState, SwitchTime);
            Changed();
            return true;
        }

        private void TurnCylinder()
        {
            revolverCockedIndex = (revolverCockedIndex + 1) % Mathf.Max(1, ClipSize);
        }

        private void SetHammer(bool cocked)
        {
            hammerCocked = cocked;
            if (DoubleAction)
                isRevolverCocked = cocked;
        }

        private void StopAuto()
        {
            burstLeft = 0;
            if (fullAuto)
            {
                fullAuto = false;
                mAnimator.SetBool("FireFullAuto", false);
            }
        }

        private void Play(string state, float duration)
        {
            action = state;
            busyUntil = Time.time + duration;
            mAnimator.Play(state);
        }

        /// <summary>
        /// Returns the animator to Idle once the running action's time is over.
        /// </summary>
        private void Settle()
        {
            if (action != IdleState && !IsBusy)
                Play(IdleState, 0f);
        }

        /// <summary>
        /// Mirrors the state in the animator parameters, the ammunition tray of the gun in hand and
        /// the testing table's condition window.
        /// </summary>
        private void Changed()
        {
            mAnimator.SetInteger("Ammo", ammo);
            mAnimator.SetInteger("FireMode", selectorIndex);
            mAnimator.SetBool("Safety", Safety);
            mAnimator.SetBool("IsGunCocked", hammerCocked);
            mAnimator.SetInteger("ActualCockedIndex", revolverCockedIndex);
            if (InHand)
            {
                ManageEvents.OnChangeAmmoAmount.Invoke(ammo);
                ManageEvents.OnChangeFireMode.Invoke(mFireMode);
            }
            if (isTesting)
            {
                ManageEvents.UpdateTestingWindow.Invoke(TestingConditionType.FireSelector);
                ManageEvents.UpdateTestingWindow.Invoke(TestingConditionType.Bullet);
                ManageEvents.UpdateTestingWindow.Invoke(TestingConditionType.Hammer);
            }
        }
    }
}
