/*
 * Binds one list row to a gun: it shows the gun's name, routes the button's click to the given
 * callback with that gun, and activates the row.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GunFilterSelector : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI gunName;
    [SerializeField]
    private Button selectorBtn;

    private TemplGun currentGun;


    public void SetGun (TemplGun gun, Action<TemplGun> onSelect, string input)
    {
        currentGun = null;
        currentGun = gun;
        // Clearing old listeners first keeps a reused row from also firing callbacks for guns it
        // showed earlier.
        selectorBtn.onClick.RemoveAllListeners();
        selectorBtn.onClick.AddListener(() =>
        {
            onSelect(currentGun);
        });
        gunName.text = currentGun.GunName;
        gameObject.SetActive(true);
    }
}
