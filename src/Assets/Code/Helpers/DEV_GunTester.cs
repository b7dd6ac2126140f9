/*
 * Development panel with two dropdowns: one lists the gun templates and the other lists the chosen
 * gun's configurations. On confirm, it starts a test quest through Internetz with the selected
 * gun, the configuration index and the repair toggle state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Helpers {
internal class DEV_GunTester : MonoBehaviour {
    [SerializeField] private Dropdown gunDropdown;
    [SerializeField] private Dropdown gunConfigDropdown;
    [SerializeField] private List<TemplGun> templates;
    [SerializeField] private Button confirmBt;
    [SerializeField] private Toggle repairToggle;

    void Awake() {
        confirmBt.onClick.AddListener(OnConfirm);
        gunDropdown.options.Clear();
        foreach(TemplGun tGun in templates) {
            gunDropdown.onValueChanged.AddListener(OnGunChanged);
            gunDropdown.options.Add(new Dropdown.OptionData(tGun.GunName));
        }
        // SetValueWithoutNotify raises no change event, so OnGunChanged is called directly to fill
        // the configuration list for the first gun.
        gunDropdown.SetValueWithoutNotify(0);
        OnGunChanged(0);
    }

    public void OnGunChanged(int conf) {
        // The dropdown index is used directly as an index into templates, which relies on the
        // options having been added in the same order.
        TemplGun currGun = templates[conf];
        gunConfigDropdown.options.Clear();
        for (int i = 0; i < currGun.Configurations.Count; i++) {
            gunConfigDropdown.options.Add(new Dropdown.OptionData(currGun.Configurations[i].Name));
        }
        gunConfigDropdown.SetValueWithoutNotify(0);
    }

    public void OnConfirm() {
        TemplGun gun = templates[gunDropdown.value];
        Internetz.INSTANCE.DEV_TakeTestQuest(gun, gunConfigDropdown.value, repairToggle.isOn);
    }
}
}
