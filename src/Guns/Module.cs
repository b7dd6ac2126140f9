/*
 * Wraps a group of gun parts in one collider and renderer that stand for them on the assembly
 * table. Awake takes the gun from the first part, links every part's mesh back to this module and
 * parents the module under the table's gun placement locator. Each frame Update hides the module,
 * then shows it and enables its collider only while its gun is active, the player is at the
 * assembly table, the quest phase is listed and a non-root part lies on the table. OnScan and
 * OnPartScanned set a highlight flag that the next such Update applies and clears.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Guns
{
    [RequireComponent(typeof(Collider), typeof(Renderer))]
    public class Module : MonoBehaviour, IScannable
    {
        public Material MatHighlighted;
        public string Content = "Module X";
        public List<Part> Parts = new List<Part>();

        Material matNormal;
        Collider mCollider;
        Renderer mRenderer;
        bool isHiglighted;
        Gun mGun;

        static Phase[] phasesActive = new Phase[]
        {
          Phase.Disassembly,
          Phase.Inspection,
          Phase.Procurement,
          Phase.Assembly,
        };

        void Awake()
        {
            // A module with no parts is switched off at once, since Parts[0] below is needed to
            // find the gun.
            if(Parts.Count == 0)
            {
                Debug.LogError(string.Format("Empty module: {0}", this));
                gameObject.SetActive(false);
                return;
            }
            //if any dependencies are not assigned, input to console
            if (MatHighlighted == null)
                Debug.LogError(string.Format("{0} doesn't have dependencies assigned!", this));

            //cache gun from parent
            mGun = Parts[0].mGun;

            mCollider = GetComponent<Collider>();
            mRenderer = GetComponent<Renderer>();
            // Kept so the renderer can return to its own material after a highlight.
            matNormal = mRenderer.material;

            foreach (var c in Parts)
                c.mMesh.mModule = this;

            //attach module to table, if in assembly table
            if (Workspaces.AssemblyTable.INSTANCE)
            {
                var splom = Workspaces.AssemblyTable.INSTANCE.GunPlacementLocator;
                // Passing false keeps the module's local position, rotation and scale, so they now
                // apply relative to the locator.
                transform.SetParent(splom, false);
            }
                
        }

        //activate collider only when module is on table
        void Update()
        {
            mRenderer.enabled = false;
            mCollider.enabled = false;

            if (mGun.isActiveAndEnabled && Player.CURRENT_WORKSPACE == Workspaces.AssemblyTable.INSTANCE && phasesActive.Contains(Quest.CURRENT_PHASE))
            {
                foreach (var c in Parts)
                    if (c.IsRootPart == false && c.mStatus == StatusOfPart.OnTable)
                    {
                        mRenderer.enabled = true;
                        mCollider.enabled = true;
                        break;
                    }

                //highlight module if cursor is on it
                if (isHiglighted)
                    mRenderer.material = MatHighlighted;
                else
                    mRenderer.material = matNormal;

                isHiglighted = false;
            }
        }

        //when cursor is over module
        public void OnScan()
        {
            ManageEvents.SetCursorActive.Invoke();

            isHiglighted = true;
        }

        //when cursor is over one of its parts
        public void OnPartScanned()
        {
            isHiglighted = true;
        }

        //called when a gun is destroyed
        public void OnGunDestroyed(Gun g)
        {
            if (g == mGun)
                Destroy(gameObject);
        }
    }
}
