/*
 * Shows one gun's name and sprite on a button. SetGunDisplay removes earlier listeners before
 * binding the select callback to this gun, so a reused pooled entry reports only its latest gun.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class PlayerGunDisplay : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI gunName;
        [SerializeField] private Image gunImage;
        [SerializeField] private Button gunBtn;

        private Action<Gun> selectGun;
        
        public void SetGunDisplay(Gun gun, Action<Gun> select)
        {
            gunName.text = gun.GunName;
            gunImage.sprite = gun.mTemplate.UISprite;
            gunBtn.onClick.RemoveAllListeners();
            gunBtn.onClick.AddListener(() => { select(gun); });
        }
    }
}
