/*
 * Shows a name, description, icon and optional image for a workspace, machine, shooting range post
 * or generic DescriptionWindow, then resizes itself through the inherited layout recalculation.
 * Each Show method stores its source before filling the shared fields. Update clears one stored
 * source per frame and deactivates the window once all of them are null, so the window stays up
 * only while one of the Show methods keeps being called.
 */
using Shooting;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class WorkspaceDescriptionWindow : WindowWithAutomaticLayout
    {
        [SerializeField] private TextMeshProUGUI workspaceName = null;
        [SerializeField] private Image workspaceIcon = null;
        [SerializeField] private Image workspaceImage = null;
        [SerializeField] private TextMeshProUGUI workspaceDescription = null;
        private Workspaces.Workspace workspace;
        private Workspaces.MachineOperations machine;
        private ShootingRangePost shootingRangePost;
        private DescriptionWindow descriptionWindow;

        private void Update()
        {
            // Example: after one ShowMachineDescription call, the next frame nulls machine, and
            // the frame after that finds all four sources empty and hides the window.
            if (workspace != null)
            {
                workspace = null;
                return;
            }
            if (machine != null)
            {
                machine = null;
                return;
            }
            if (shootingRangePost != null)
            {
                shootingRangePost = null;
                return;
            }
            if (descriptionWindow != null)
            {
                descriptionWindow = null;
                return;
            }
            //if none no longer exists, disable this window
            gameObject.SetActive(false);
        }

        public void ShowWorkspaceDescription(Workspaces.Workspace workspace)
        {
            this.workspace = workspace;
            ShowWindow(workspace.WorkspaceName, workspace.WorkspaceDescription, workspace.workspaceIcon, workspace.workspaceImage);
        }

        public void ShowMachineDescription(Workspaces.MachineOperations machine)
        {
            this.machine = machine;
            ShowWindow(machine.MachineName, machine.MachineDescription, machine.machineIcon, machine.machineImage);
        }

        public void ShowShootingRangePostDescription(ShootingRangePost shootingRangePost)
        {
            this.shootingRangePost = shootingRangePost;
            ShowWindow(shootingRangePost.ShootingRangePostName, shootingRangePost.ShootingRangePostDescription, shootingRangePost.shootingRangePostIcon, shootingRangePost.shootingRangePostImage);
        }

        public void ShowWindowDescription(DescriptionWindow descriptionWindow)
        {
            this.descriptionWindow = descriptionWindow;
            ShowWindow(descriptionWindow.name, descriptionWindow.description, descriptionWindow.icon, descriptionWindow.img);
        }

        /// <summary>
        /// Shared by all four Show methods; the caller must store its source first, or the next
        /// Update closes the window.
        /// </summary>
        private void ShowWindow(string name, string description, Sprite icon, Sprite img)
        {
            workspaceName.text = name;
            workspaceDescription.text = description;
            workspaceIcon.sprite = icon;

            // A null image hides the image object instead of showing it with no sprite.
            if (img == null)
            {
                workspaceImage.gameObject.SetActive(false);
            }
            else
            {
                workspaceImage.gameObject.SetActive(true);
                workspaceImage.sprite = img;
            }

            // OpenWindow is called only when the window is inactive, and then it sets alpha 0; the
            // recalculation started below sets alpha back to 1 once it runs.
            if (!gameObject.activeSelf)
            {
                OpenWindow();
            }
            StartCoroutine(RecalculateWindowSize());
        }
    }
}
