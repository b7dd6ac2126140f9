/*
 * Plain data holder for a titled description with an icon and an optional image, read field by
 * field by WorkspaceDescriptionWindow.ShowWindowDescription.
 */
using UnityEngine;

namespace UserInterface
{
    public class DescriptionWindow
    {
        public string name;
        public string description;
        public Sprite icon;
        public Sprite img;

        public DescriptionWindow(string name, string description, Sprite icon, Sprite img)
        {
            this.name = name;
            this.description = description;
            this.icon = icon;
            this.img = img;
        }
    }
}
