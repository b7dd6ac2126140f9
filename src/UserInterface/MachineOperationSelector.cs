/*
 * Fills an operation card from MachineOperationData with the names, description and part image.
 * The icon and the localized type label are chosen from the work mode, and the button runs the
 * operation's action. The button's runtime listeners are replaced on each call, so a reused card
 * runs only its latest action. MachineOperationData is a plain container filled by the caller.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using Workspaces;
using UnityEngine.Events;

namespace UserInterface
{
    public class MachineOperationSelector : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI operationName;
        [SerializeField] private TextMeshProUGUI partName;
        [SerializeField] private TextMeshProUGUI operationType;
        [SerializeField] private TextMeshProUGUI operationDescription;
        [SerializeField] private Image operationIcon;
        [SerializeField] private Image partImage;
        [SerializeField] private Button selectorButton;

        [SerializeField] private Sprite createIcon;
        [SerializeField] private Sprite repairIcon;
        [SerializeField] private Sprite modifyIcon;

        public void SetSelector(MachineOperationData operationData)
        {
            operationName.text = operationData.operationName;
            // The part name is hidden only when it is the empty string.
            partName.gameObject.SetActive(operationData.partName != "");
            partName.text = operationData.partName;
            operationType.text = LocalizationManager.GetTranslation(OperationType(operationData.workMode));
            operationDescription.text = operationData.operationDescription;
            operationIcon.sprite = OperationIcon(operationData.workMode);
            partImage.sprite = operationData.operationImage;
            // Operations that aren't available are still listed but can't be clicked.
            selectorButton.interactable = operationData.isOperationAvailable;
            // RemoveAllListeners clears only listeners added in code, not persistent ones set in
            // the Inspector.
            selectorButton.onClick.RemoveAllListeners();
            selectorButton.onClick.AddListener(operationData.operationAction);


        }

        string OperationType(MachineWorkMode workMode)
        {
            // create, modify and fix each map to a localization key; any other mode gets an empty
            // key.
            switch (workMode)
            {
                case MachineWorkMode.create:
                    return "Workspace/MACHINE_CREATE";
                case MachineWorkMode.modify:
                    return "Workspace/MACHINE_MODIFY";
                case MachineWorkMode.fix:
                    return "Workspace/MACHINE_REPAIR";
                default:
                    return "";
            }
        }

        Sprite OperationIcon(MachineWorkMode workMode)
        {
            // Any mode other than create, modify or fix leaves the icon with no sprite.
            switch (workMode)
            {
                case MachineWorkMode.create:
                    return createIcon;
                case MachineWorkMode.modify:
                    return modifyIcon;
                case MachineWorkMode.fix:
                    return repairIcon;
                default:
                    return null;
            }
        }
    }

    public class MachineOperationData
    {
        public string operationName;
        public string operationDescription;
        public string partName;
        public MachineWorkMode workMode;
        public Sprite operationImage;
        public bool isOperationAvailable;
        /// <summary>
        /// Added as the selector button's click listener in SetSelector.
        /// </summary>
        public UnityAction operationAction;
    }
}
