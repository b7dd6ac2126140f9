/*
 * Applies a scene's environment once at Start: camera far clip, skybox, fog, ambient light,
 * default reflections, post-processing profile, sun and sharpen amount. Most of these are written
 * to the global RenderSettings, so they stay until something else overwrites them. The method
 * needs Player.PLAYER_CAMERA to be set already, with the PostProcessing and PrismSharpen
 * components on it.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace Helpers
{
    class SetEnviro : MonoBehaviour
    {
        [Header("Override lighting")]
        public bool LightIsUsingSkybox = true;
        public bool ReflectionIsUsingSkybox = true;
        public float CameraViewDistance = 1000;

        public Material SkyboxMat;
        public bool IsFog;
        public Color FogColor = Color.white;
        public float FogEndDistance = 1800;
        public float FogStartDistance = 10;
        public PostProcessProfile PPProfile;
        public Light Sun;
        public float SharpenAmount;

        public Color SkyColor;
        public Color EquatorColor;
        public Color GroundColor;

        public Cubemap CustomReflectionCube;

        void Start()
        {
            Player.PLAYER_CAMERA.farClipPlane = CameraViewDistance;

            // The skybox, post-processing profile and sun are replaced only when assigned, so
            // leaving them empty keeps the current values.
            if (SkyboxMat)
                RenderSettings.skybox = SkyboxMat;

            // Fog is switched on or off every time, but its colour and distances are written only
            // when it is enabled.
            RenderSettings.fog = IsFog;

            if (IsFog) {
                RenderSettings.fogColor = FogColor;
                RenderSettings.fogEndDistance = FogEndDistance;
                RenderSettings.fogStartDistance = FogStartDistance;
            }

            // Skybox ambient ignores the three colours. Trilight uses the sky, equator and ground
            // colours as a gradient.
            if (LightIsUsingSkybox)
                RenderSettings.ambientMode = AmbientMode.Skybox;
            else {
                RenderSettings.ambientMode = AmbientMode.Trilight;
                RenderSettings.ambientSkyColor = SkyColor;
                RenderSettings.ambientEquatorColor = EquatorColor;
                RenderSettings.ambientGroundColor = GroundColor;
            }

            // In custom mode, CustomReflectionCube becomes the default reflection.
            if (ReflectionIsUsingSkybox)
                RenderSettings.defaultReflectionMode = DefaultReflectionMode.Skybox;
            else {
                RenderSettings.defaultReflectionMode = DefaultReflectionMode.Custom;
                RenderSettings.customReflection = CustomReflectionCube;
            }

            if(PPProfile)
                Player.PLAYER_CAMERA.GetComponent<Controllers.PostProcessing>().SetPPProfile(PPProfile);
            if (Sun)
                RenderSettings.sun = Sun;

            // Unlike the optional fields above, sharpening is always set, so a SharpenAmount of
            // zero is applied as given.
            Player.PLAYER_CAMERA.GetComponent<PrismSharpen>().SetSharpenAmount(SharpenAmount);
        }

    }

}
