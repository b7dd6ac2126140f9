/*
 * Makes a new wooden part from a chosen stock, with a WorkStatus value tracking progress.
 * StartWorkOn builds a rough, clean, bare InfoOnPart from the stock's template and its saved mesh
 * deformation, and hides the clone. Marking completion moves to milling; milling completion tweens
 * the clone onto the vise and sets shaping; OnShapingComplete marks it finished. A click on a
 * finished clone hands the part to the player and resets to None. Earlier clicks only refocus the
 * camera.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Workspaces
{
    public class Woodworking : WorkWithPart
    {
        /// <summary>
        /// Both of these are required; Awake disables the component when either is missing.
        /// </summary>
        public GameObject mUIobj;
        public Transform VisePartLocator;

        /// <summary>
        /// Ease and duration for moving the milled part onto the vise.
        /// </summary>
        private LeanTweenType tweenEase = LeanTweenType.easeInOutSine;
        private float tweenTime = 1f;
        private float fadeToBlackTime = 1f;

        /// <summary>
        /// Starts at None and is changed only by the methods below; mStatus exposes it read-only.
        /// </summary>
        private WorkStatus status = WorkStatus.None;
        public WorkStatus mStatus { get { return status; } }

        public bool MarkingNow;
         
        public StockForShaping[] AvailableStocks;

        public string DEBUG_STR;

        protected override void Awake()
        {
            // The dependency check comes before base.Awake, so a misconfigured workspace skips
            // base setup too.
            if (mUIobj == null || VisePartLocator == null)
            {
                Debug.LogError($"{this} doesn't have dependancies!");
                enabled = false;
                return;
            }
            base.Awake();
            PlayerEnteredEvent.AddListener(OnPlayerEnterUI);
            mIPC.SetOnClick(OnPartClicked);
        }

        private void OnPartClicked()
        {
            Debug.Log($"{this.name} click on: {mIPC.mInfo}, while status: {mStatus}");
            if (CurrentIOP != null)
            {
                if (mStatus == WorkStatus.Finished)
                {
                    Debug.Log($"<Color=red>{name} part taken away.</color>");
                    mIPC.Deinit();
                    // The part is given to the player from CurrentIOP before that reference is
                    // cleared, then the workspace is left and reset to None.
                    Player.INSTANCE.PickItem(Container.GET_AND_INIT(CurrentIOP), false);
                    CurrentIOP = null;
                    Leave();
                    status = WorkStatus.None;
                }
                else
                {
                    // Before the part is finished, a click only brings the camera in on the clone.
                    ManageEvents.CameraFocusEvent.Invoke(mIPC.transform, 20f, 0.2f);
                }
            }
        }

        private void OnPlayerEnterUI()
        {
            // The stock selection UI is shown on entry only when no work is in progress.
            switch (mStatus)
            {
                case WorkStatus.None:
                    mUIobj.SetActive(true);
                    break;
                default:
                    break;
            }
        }

        public void StartWorkOn(int i)
        {
            // Index into AvailableStocks.
            StartWorkOn(AvailableStocks[i]);
        }

        public void StartWorkOn(StockForShaping s)
        {
            Debug.Log($"<Color=red>{name} ordered to mill {s.mTemplate}, while current = {CurrentIOP}, in progress = {mStatus}</color>");
            // Ignored if a part already exists or work is under way; otherwise marking starts.
            if (CurrentIOP == null && mStatus == WorkStatus.None)
            {
                status = WorkStatus.Marking;
                CurrentIOP = new InfoOnPart(s.mTemplate, 0);
                CurrentIOP.mSurface = Surface.Rough;
                CurrentIOP.mCoating = Coating.CleanMade;
                CurrentIOP.mMainPaint = MainPaint.Bare;
                // Surface, coating and paint are set before the saved mesh deformation is loaded
                // onto the new part info.
                CurrentIOP.savedMeshModifications = Save.MeshSave.LOAD_FROM_FILE(s.DeformationFileName);

                mIPC.Init(CurrentIOP, true);
                // The clone stays hidden through marking and milling and is shown again when
                // milling completes.
                mIPC.gameObject.SetActive(false);
            }
        }

        private void OnMarkingComplete()
        {
            Debug.Log($"<Color=red>{name} Marking complete</color>");
            // Sets milling and makes the player put down whatever tool is held.
            status = WorkStatus.Milling;

            List<System.Action> actions = new List<System.Action>();
            actions.Add(FadeToBlack);
            actions.Add(ShowPart);
            
            CyriLin.Tool.PUT_DOWN_ANYTOOL();
        }

        private void OnMillingCompete()
        {
            Debug.Log($"<Color=red>{name} Milling complete</color>");
            // Status is Transition while the clone tweens to the vise, and becomes Shaping when
            // the tween completes.
            status = WorkStatus.Transition;
            mIPC.gameObject.SetActive(true);
            // Reparenting keeps the world position so the move tween starts from where the clone
            // was.
            mIPC.transform.SetParent(VisePartLocator, true);
            LeanTween.move(mIPC.gameObject, VisePartLocator.position, tweenTime).setEase(tweenEase).setOnComplete(
                () =>
                {
                    status = WorkStatus.Shaping;
                    // Snaps exactly onto the locator once the tween ends.
                    mIPC.transform.position = VisePartLocator.position;
                    ManageEvents.CameraFocusEvent.Invoke(VisePartLocator, 20f, -1f);
                }
            );
            // Rotation resets in half the move time, 0.5 s with the default tweenTime of 1.
            LeanTween.rotateLocal(mIPC.gameObject, Vector3.zero, tweenTime / 2);
            ManageEvents.CameraFocusEvent.Invoke(mIPC.transform, 30f, 0.99f);
        }

        public void OnShapingComplete()
        {
            Debug.Log($"<Color=red>{name} Shaping complete</color>");
            status = WorkStatus.Finished;
        }

        private void ShowPart()
        {
            Debug.Log($"{this.name} calls ShowPart.");
            mIPC.gameObject.SetActive(true);
        }

        private void FadeToBlack()
        {
            Debug.Log($"{this.name} calls FadeToBlack.");
            ManageEvents.FadeToBlackEvent.Invoke(fadeToBlackTime);
        }
    }

    [System.Serializable]
    public class StockForShaping
    {
        public Template mTemplate;
        public string DeformationFileName;

        public override string ToString()
        {
            return base.ToString() + $" deformation file: {this.DeformationFileName}";
        }
    }

}
