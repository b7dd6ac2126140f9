/*
 * On each scene load, sets this virtual camera's field of view to the shooting value when the
 * scene name is in SHOOTING_SCENES, and to the workshop value otherwise.
 */
using Cinemachine;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Controllers
{
    [RequireComponent(typeof(CinemachineVirtualCamera))]
    class FoVByScene : MonoBehaviour
    {
        public float FoVinWorkshop = 40f;
        public float FoVinShooting = 60f;

        void Awake()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        void OnDestroy()
        {
            // Unsubscribing stops the static sceneLoaded event from calling a destroyed component.
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        void OnSceneLoaded(Scene arg0, LoadSceneMode arg1)
        {
            GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView = PersistingSceneSwitcher.SHOOTING_SCENES.Contains(arg0.name) ? FoVinShooting : FoVinWorkshop;
        }
    }
}
