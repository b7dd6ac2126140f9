/*
 * Lists guns as pooled selector entries, tracks the selected one and lets the player take it.
 * Showing hides earlier entries and builds one entry per gun, or shows a no-guns notice. It
 * disables the take button until a selection is made, then activates the window. Enabling requests
 * navigation, turns pins off and opens the animator. Disabling turns pins back on, shows the
 * current quest's task window and closes the animator. TakeGun refuses with an information window
 * when there is no free place for another quest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using Workspaces;

public class SafeGunSelectorWindow : MonoBehaviour
{
    [SerializeField] private GameObject gunSelectorPrefab;
    [SerializeField] private Transform gunSelectorsContainer;
    [SerializeField] private GameObject noGunsInfo;
    [SerializeField] private Button btnTakeGun;

    private ComponentPool<SafeGunSelector> selectors;
    private Gun selectedGun;

    [SerializeField] private Animator animator;
    private int animOpenHash = Animator.StringToHash("Open");

    public void ShowGunsSelectionWindow(List<Gun> guns)
    {
        // The pool is created on the first show and reused afterwards.
        if (selectors == null)
        {
            selectors = new ComponentPool<SafeGunSelector>(gunSelectorPrefab);
        }

        // Deactivates all pooled entries and forgets them, so a second show does not keep stale
        // selectors.
        selectors.SetPooledActive(false);
        currentSelectors.Clear();

        if (guns == null || guns.Count == 0)
        {
            noGunsInfo.SetActive(true);

        } else
        {
            noGunsInfo.SetActive(false);
            for (int i = 0; i < guns.Count; i++)
            {
                SafeGunSelector tempSelector = selectors.GetObj(gunSelectorsContainer);
                tempSelector.SetGunSelector(guns[i], SelectGun, 
                    showDetails: () => gameObject.SetActive(false), 
                    closeDetails: () => ManageEvents.ShowGunsInSafe.Invoke(guns));
                currentSelectors.Add(tempSelector);
            }
        }

        btnTakeGun.interactable = false;

        gameObject.SetActive(true);
    }

    private void OnEnable()
    {
        RequestNavigation();

        ManageEvents.EnablePins.Invoke(false);

        if (animator == null)
        {
            // When no animator is assigned, falls back to the first Animator under the storage
            // object's parent.
            animator = Storage.INSTANCE.transform.parent.GetComponentInChildren<Animator>();
        }
        animator?.SetBool(animOpenHash, true);
    }

    /// <summary>
    /// request navigation until close
    /// </summary>
    private void RequestNavigation()
    {
        // The request stays alive only while this window is active, so closing the window ends it.
        ManageEvents.RequestNavigation.Invoke(new NavigationRequest()
        {
            KeepAlive = delegate { return gameObject.activeSelf; },
            Priority = 2100,
            KeyDescriptions = { KeyDisplayData.CANCEL }
        });
    }

    private void SelectGun(Gun gun, SafeGunSelector selector)
    {
        selectedGun = null;
        selectedGun = gun;

        for (int i = 0; i < currentSelectors.Count; i++)
        {
            // Only the clicked selector keeps its highlight; all others are switched off.
            currentSelectors[i].SetSelection(currentSelectors[i] == selector);
        }

        btnTakeGun.interactable = true;
    }

    private List<SafeGunSelector> currentSelectors = new List<SafeGunSelector>();

    public void TakeGun()
    {
        if (!CaseShipping.INSTANCE.IsPlaceFreeForAnotherQuest)
        {
            ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig("GAME_UI/L_TO_MUCH_ACTIVE_QUEST"), null);
            return;
        }

        if (selectedGun != null)
        {
            Storage.INSTANCE.TakeGun(selectedGun);
            gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        ManageEvents.EnablePins.Invoke(true);

        ManageEvents.ShowCurrentQuestTasksWindow.Invoke(Quest.CURRENT_QUEST);

        animator?.SetBool(animOpenHash, false);
    }
}
