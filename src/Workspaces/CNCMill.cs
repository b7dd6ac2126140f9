/*
 * A workspace that produces a new part. MillANewPart fires the mill animation, creates part info
 * with a rough surface, a clean coating and bare paint, and optionally loads saved mesh changes
 * from a named file. It then shows the result through mIPC. A flag blocks new orders and part
 * clicks until the animation's completion callback clears it. Clicking the finished part hands it
 * to the player in a container and leaves the workspace. Entering the workspace opens the milling
 * UI only when it is idle and empty.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Workspaces
{
    class CNCMill : WorkWithPart
    {
        public string AnimParamName = "Mill";
        public GameObject MillingUIObj;
        public AnimateWorkspace mAnimCtrl;

        private bool millingInProgress = false;

        protected override void Awake()
        {
            // Checked before base.Awake, so a misconfigured mill never registers its listeners.
            if(mAnimCtrl == null || MillingUIObj == null)
            {
                Debug.LogError($"{this} doesn't have dependancies!");
                enabled = false;
                return;
            }

            base.Awake();

            PlayerEnteredEvent.AddListener(OnPlayerEnterUI);
            mIPC.SetOnClick(OnPartClicked);
        }

        void OnPartClicked()
        {
            // Clicks do nothing while milling, so the part cannot be taken before the animation
            // finishes.
            if (millingInProgress)
            {
                return;
            }

            if (CurrentIOP != null)
            {
                mIPC.Deinit();
                Player.INSTANCE.PickItem(Container.GET_AND_INIT(CurrentIOP));
                CurrentIOP = null;
                Leave();
            }
        }
        void OnPlayerEnterUI()
        {
            if (!millingInProgress && CurrentIOP == null)
            {
                MillingUIObj.SetActive(true);
            }
        }

        public void MillANewPart(Template t, string fileName)
        {
            Debug.Log($"{name} ordered to mill {t}, while current = {CurrentIOP}, in progress = {millingInProgress}");

            // Only one part at a time: an order while a part is present or milling is only logged.
            if (CurrentIOP == null && !millingInProgress)
            {
                millingInProgress = true;
                mAnimCtrl.SetTrigger(AnimParamName, OnMillingComplete);
                CurrentIOP = new InfoOnPart(t);
                CurrentIOP.mSurface = Surface.Rough;
                CurrentIOP.mCoating = Coating.CleanMade;
                CurrentIOP.mMainPaint = MainPaint.Bare;

                // An empty file name means the part keeps its unmodified mesh.
                if (fileName != "")
                {
                    CurrentIOP.savedMeshModifications = Save.MeshSave.LOAD_FROM_FILE(fileName);
                }

                mIPC.Init(CurrentIOP, true, null);
            }
        }
        public void MillANewPart(Template t)
        {
            MillANewPart(t, "");
        }

        public void MillRoughStock(Template t)
        {
            // Same as MillANewPart, but with a fixed saved-mesh file name.
            MillANewPart(t, "test_stock_01");
        }

        void OnMillingComplete()
        {
            Debug.Log($"{name}: milling a new part finished");
            millingInProgress = false;
        }
    }
}
