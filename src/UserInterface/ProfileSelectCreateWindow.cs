/*
 * Hosts a profile selection subwindow and a profile creation subwindow and decides which one to
 * show. ShowProfilesWindow opens selection when any profile exists and creation otherwise.
 * OpenCreateWindow goes straight to creation with the caller's own callback. startGame is the
 * callback passed on to the subwindows, and it includes hiding this window. Enabling and disabling
 * report false and then true to enableVisibility. Escape returns to the selection list when
 * creation was reached from it, and otherwise closes the window.
 */
using UnityEngine;

namespace UserInterface
{
    public class ProfileSelectCreateWindow : MonoBehaviour
    {
        [SerializeField] private CreateProfileWindow createProfileWindow;
        [SerializeField] private SelectProfileWindow selectProfileWindow;

        private System.Action startGame;
        private System.Action<bool> enableVisibility;

        private bool createFromSelection;

        public void ShowProfilesWindow(System.Action start, System.Action<bool> visibility)
        {
            startGame = null;
            // On this path the window hides itself first, and the caller's start action runs after
            // that.
            startGame = () => { gameObject.SetActive(false); };
            startGame += start;

            enableVisibility = null;
            enableVisibility = visibility;

            if (SaveLoadManager.INSTANCE.IsProfile)
            {
                OpenSelectionWindow();
            }
            else
            {
                OpenCreateWindow(fromSelection: false);
            }
            
            // Activating last means OnEnable runs after enableVisibility is set, so the caller's
            // visibility callback receives false.
            gameObject.SetActive(true);
        }

        private void OnEnable()
        {
            enableVisibility?.Invoke(false);
        }

        private void OpenSelectionWindow()
        {
            // Choosing the empty entry in the list opens creation marked as coming from selection,
            // so Escape can go back.
            selectProfileWindow.ShowProfiles(() => { OpenCreateWindow(fromSelection: true); }, SelectProfile);
            createProfileWindow.gameObject.SetActive(false);
        }

        private void OpenCreateWindow(bool fromSelection)
        {
            // Remembered so that Update knows whether Escape should go back to the selection list.
            createFromSelection = fromSelection;
            selectProfileWindow.gameObject.SetActive(false);
            createProfileWindow.ShowWindow(startGame);
        }

        private void SelectProfile(string profileName)
        {
            SaveLoadManager.INSTANCE.SetProfile(profileName);
            startGame?.Invoke();
        }

        public void OpenCreateWindow(System.Action onCreate, bool fromSelection = false)
        {
            startGame = null;
            startGame = onCreate;
            // Here the caller's callback runs first and the window hides afterwards, which is the
            // reverse of ShowProfilesWindow.
            startGame += () => { gameObject.SetActive(false); };

            // Passing only a bool resolves to the private overload that switches the subwindows.
            OpenCreateWindow(fromSelection);

            gameObject.SetActive(true);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (createFromSelection)
                {
                    createFromSelection = false;
                    OpenSelectionWindow();
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }

        private void OnDisable()
        {
            enableVisibility?.Invoke(true);
            // Cleared so that a later opening through OpenCreateWindow, which never sets this
            // field, does not call an old visibility callback.
            enableVisibility = null;
        }
    }
}
