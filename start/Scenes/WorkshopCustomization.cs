// The Workshop scene's customization table (CustomizationTable): a gun brought to it is lifted (its holder turns it,
// ManipulateObject), the shelf shows each attachment kept in the inventory (PresentOwnedAttachment: hold the press on
// it to mount it on its port), a mounted attachment comes off by holding the press on it, and the details window
// (AttachmentDetailsWindow) describes what the cursor is on; and the presentation table (PresentationTable) where a
// gun is laid out to be shown.
using EPOOutline;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using Workspaces;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildWorkshopCustomization()
        {
            Transform room = Make.Go("Customization", null).transform;
            CustomizationTable table = WorkTable<CustomizationTable>("CustomizationTable", 5.5f, "Workspace/CUSTOMIZATION_TABLE", room);
            table.GunPlacementLocator = Place("CustomizationTableTop", new Vector3(5.5f, 1f, 0.7f), table.transform);
            table.InteractionLocator = Place("CustomizationHands", new Vector3(5.5f, 1.3f, 0.6f), table.transform);
            table.InteractionLocator.gameObject.AddComponent<Controllers.ManipulateObject>().mWorkspace = table;
            for (int i = 0; i < GameData.AttachmentPrefabs.Count; i++)
            {
                // A mounted attachment is pressed like the gun's parts (layer GunPart, a collider that fits its mesh) to take it off.
                GameObject prefab = GameData.AttachmentPrefabs[i];
                Mesh mesh = prefab.GetComponent<MeshFilter>().sharedMesh;
                prefab.layer = 8;
                prefab.GetComponent<BoxCollider>().size = mesh.bounds.size;
                Attachment att = prefab.GetComponent<Attachment>();
                GameObject shelf = Make.Go("Shelf " + att.name, room, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(Outlinable), typeof(PresentOwnedAttachment));
                shelf.transform.position = new Vector3(5.3f + 0.1f * i, 1.15f, 0.7f);
                shelf.layer = 9;
                shelf.GetComponent<MeshFilter>().sharedMesh = mesh;
                shelf.GetComponent<BoxCollider>().size = mesh.bounds.size;
                shelf.GetComponent<PresentOwnedAttachment>().mTemplate = att.PortTemplate;
            }

            PresentationTable presentation = WorkTable<PresentationTable>("PresentationTable", 8.5f, "Workspace/PRESENTATION_TABLE");
            presentation.InteractionLocator = Place("PresentationStand", new Vector3(8.5f, 1.2f, 0.6f), presentation.transform);

            if (Bare("attachmentDetailsWindow", out AttachmentDetailsWindow details, out Transform content))
            {
                GameObject parameter = UIPrefab("AttachmentParameter", typeof(AttachmentParameterDisplay));
                Make.Set(parameter.GetComponent<AttachmentParameterDisplay>(), "parameterName", Make.Text("Name", parameter.transform), "parameterValue", Make.Text("Value", parameter.transform));
                Make.Set(details, "attachmentName", Make.Text("Name", content), "attachmentImage", Make.UI<Image>("Image", content), "parameterInfo", parameter,
                    "attachmentParametersContainer", Make.UI<VerticalLayoutGroup>("Parameters", content).transform);
            }
        }
    }
}
