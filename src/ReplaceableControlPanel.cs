/*
 * Swaps a broken control panel for a delivered replacement item in order to unlock the CNC
 * machine. Awake hides the replacement and disables the broken panel's collider.
 * ControlPanelDelivered shows and highlights the replacement. Presenting that replacement to this
 * panel unlocks the CNC, hides the replacement again and invokes the interaction unlock event.
 */
using System.Linq;
using Quests;
using UnityEngine;
using UserInterface;
using Workspaces;

public class ReplaceableControlPanel : Interactive, IGoalSprite
{
    [SerializeField]
    private Sprite ControlPanelIcon;
    public Item newControlPanel;
    public MonoHighlightable newControlPanelHighlight;
    public Collider brokenControlPanelCollider;
    public static ReplaceableControlPanel INSTANCE;

    private bool isHighlighted = false;

    protected override void Awake()
    {
        if (INSTANCE == null)
        {
            INSTANCE = this;
        }

        // Overwrites any serialized collider with the one on this object, so the dependency check
        // below tests that one.
        brokenControlPanelCollider = GetComponent<Collider>();

        if (!newControlPanel || !newControlPanelHighlight || !brokenControlPanelCollider)
        {
            Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
        }

        base.Awake();
        ResetControlPanel();
    }

    void Start()
    {
        // Restores the delivered state when the CNC is still locked but its quest is already among
        // the active quests.
        if (!Player.INSTANCE.IsCNCUnlocked)
        {
            if (Quest.ACTIVE_QUESTS.Any(quest => quest.mQuestID == QuestID.CNC))
            {
                ControlPanelDelivered();
            }
        }
    }

    protected override void Update()
    {
        if (isHighlighted)
        {
            // Sets the base highlighted flag again every frame before base.Update while the broken
            // panel is marked for highlighting.
            highlighted = true;
        }
        
        base.Update();
    }

    public void ControlPanelDelivered()
    {
        newControlPanel.gameObject.SetActive(true);
        brokenControlPanelCollider.enabled = true;

        // Locks interaction to the new panel; picking it up invokes AddInteractionLockEvent with
        // this panel.
        ManageEvents.InteractionLockEvent.Invoke(newControlPanel);
        newControlPanel.SetOnPick(() => {
            ManageEvents.AddInteractionLockEvent.Invoke(this);
        });
        newControlPanelHighlight.HighlightContinuous(true);
        isHighlighted = false;
        mOutline.enabled = false;
        // BlockCancel reserves itself again each time it runs, so the reservation keeps renewing.
        Player.RESERVE_CANCEL(BlockCancel);
    }

    public void HighlightBrokenControlPanel(bool enable)
    {
        isHighlighted = enable ? true : false;
    }


    private void ResetControlPanel()
    {
        newControlPanel.gameObject.SetActive(false);
        newControlPanelHighlight.HighlightContinuous(false);
        brokenControlPanelCollider.enabled = false;
    }

    private void BlockCancel()
    {
        Player.RESERVE_CANCEL(BlockCancel);
    }

    public override bool OnItemPresented(Item i)
    {
        // Only the delivered replacement is accepted; any other item returns false and changes
        // nothing.
        if (i == newControlPanel)
        {
            Player.INSTANCE.PlayerSetControlPanelInPlace();
            CNCOps.INSTANCE.UnlockCNC();
            ResetControlPanel();

            ManageEvents.InteractionUnlockEvent.Invoke(this);
            ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);

            return true;
        }

        return false;
    }

    public Sprite GetGoalSprite()
    {
        return ControlPanelIcon;
    }

    public Transform GetGoalTransformOverride()
    {
        return transform;
    }
}
