/*
 * When no guns are active yet, this adds a preset list of guns to the shooting range and announces
 * the first available gun's fire mode. After a delay, it shows the mesh of every part whose
 * template is WinchesterBarrel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Helpers
{
class DEV_AddGunsToShooting : MonoBehaviour
{
    public Shooting.ShootingRange mRange;
    public List<TemplateGunConfig> AutomaticallyAddTheseGuns;
    public GameObject QuestTemplate;
    public Template WinchesterBarrel;
    private Part fixWin21Barrel;

    private void Awake()
    {
        if (!mRange)
            Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
    }

    private void Start()
    {
        // Setup runs only when Gun.ACTIVE_GUNS is empty; otherwise the range is left unchanged.
        if (Gun.ACTIVE_GUNS.Count == 0)
        {
            Debug.Log(string.Format("{0} adding guns to shooting range:", this));

            for (int i = 0; i < AutomaticallyAddTheseGuns.Count; i++)
            {
                Shooting.ShootingRange.INSTANCE.InitializeGun(AutomaticallyAddTheseGuns[i].Template, AutomaticallyAddTheseGuns[i].Configuration, QuestTemplate);
            }

            // Needs at least one entry in AvailableGuns at this point, or indexing element 0
            // throws.
            ManageEvents.OnChangeFireMode.Invoke(Shooting.ShootingRange.INSTANCE.AvailableGuns[0].mFireMode);
            StartCoroutine(WaitBeforeFixingBarrel(1f));
        }
    }

    IEnumerator WaitBeforeFixingBarrel(float wait)
    {
        yield return new WaitForSeconds(wait);

        foreach (Gun gun in Shooting.ShootingRange.INSTANCE.AvailableGuns)
        {
            // GetComponentsInChildren without an argument skips inactive objects, so only parts on
            // active objects are searched.
            foreach(Part p in gun.GetComponentsInChildren<Part>())
            {
                if(p.mTemplate == WinchesterBarrel)
                {
                    p.mMesh.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Pairs a gun template with the configuration number that is passed to InitializeGun.
    /// </summary>
    [System.Serializable]
    public class TemplateGunConfig
    {
        public TemplGun Template;
        public int Configuration;
    }
}
}
