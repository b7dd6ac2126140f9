// The MainMenu scene: the menu camera that moves between the menu's views (the menu itself is in the Player scene).
using Controllers;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// Only declared here. If no other part implements it, C# drops the call at the end of
        /// BuildMainMenu.
        /// </summary>
        static partial void BuildMainMenuBackdrop();

        private static void BuildMainMenu()
        {
            // Camera, post-processing layer and volume, PostProcessing and MenuCamera all sit on
            // one object, so each can be handed its siblings directly.
            GameObject go = Make.Go("Menu Camera", null, typeof(Camera), typeof(PostProcessLayer), typeof(PostProcessVolume), typeof(PostProcessing), typeof(MenuCamera));
            MenuCamera menuCamera = go.GetComponent<MenuCamera>();
            PostProcessVolume volume = go.GetComponent<PostProcessVolume>();
            // The shared profile gets exactly the three effects that every view below sets values
            // for: auto exposure, depth of field and vignette.
            volume.sharedProfile = ScriptableObject.CreateInstance<PostProcessProfile>();
            volume.sharedProfile.AddSettings<AutoExposure>();
            volume.sharedProfile.AddSettings<DepthOfField>();
            volume.sharedProfile.AddSettings<Vignette>();
            Make.Set(go.GetComponent<PostProcessing>(), "mVolume", volume, "mLayer", go.GetComponent<PostProcessLayer>());
            menuCamera.cameraTrans = go.transform;
            menuCamera.postProcessVolume = volume;
            menuCamera.postProcessing = go.GetComponent<PostProcessing>();
            // A view's own transform is its camera pose. Its focus distance matches its distance
            // from the origin along z: EntryView at z -6 focuses at 6 and MainView at -3 focuses
            // at 3.
            CameraPostProcessValues View(string name, Vector3 position, float focus)
            {
                CameraPostProcessValues view = Make.Go<CameraPostProcessValues>(name);
                view.transform.position = position;
                view.cameraTransform = view.transform;
                view.exposureCompensation = 1f;
                view.dofFocusDistance = focus;
                view.dofAperture = 5.6f;
                view.dofFocalLength = 50f;
                view.vignetteCenter = new Vector2(0.5f, 0.5f);
                return view;
            }
            menuCamera.entryCameraPostProcessValues = View("EntryView", new Vector3(0f, 1.6f, -6f), 6f);
            menuCamera.mainCameraPostProcessValues = View("MainView", new Vector3(0f, 1.6f, -3f), 3f);
            menuCamera.newLoadCameraPostProcessValues = View("NewLoadView", new Vector3(1f, 1.6f, -2f), 2f);
            menuCamera.settingsCameraPostProcessValues = View("SettingsView", new Vector3(-1f, 1.6f, -2f), 2f);
            BuildMainMenuBackdrop();
        }
    }
}
