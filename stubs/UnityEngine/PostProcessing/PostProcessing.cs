// Stand-in for Unity's Post Processing Stack v2 (com.unity.postprocessing; Unity can't run here): volumes,
// profiles and effect settings keep their values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    public abstract class ParameterOverride
    {
        public bool overrideState;
    }

    [Serializable]
    public class ParameterOverride<T> : ParameterOverride
    {
        public T value;

        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }

    [Serializable]
    public sealed class FloatParameter : ParameterOverride<float> { }

    [Serializable]
    public sealed class BoolParameter : ParameterOverride<bool> { }

    [Serializable]
    public sealed class Vector2Parameter : ParameterOverride<Vector2> { }

    public class PostProcessEffectSettings : ScriptableObject
    {
        public BoolParameter enabled = new BoolParameter { overrideState = true, value = false };
    }

    public sealed class Vignette : PostProcessEffectSettings
    {
        public Vector2Parameter center = new Vector2Parameter { value = new Vector2(0.5f, 0.5f) };
    }

    public sealed class Bloom : PostProcessEffectSettings { }

    public sealed class MotionBlur : PostProcessEffectSettings { }

    public sealed class ChromaticAberration : PostProcessEffectSettings { }

    public sealed class Grain : PostProcessEffectSettings { }

    public sealed class DepthOfField : PostProcessEffectSettings
    {
        public FloatParameter focusDistance = new FloatParameter { value = 10f };
        public FloatParameter aperture = new FloatParameter { value = 5.6f };
        public FloatParameter focalLength = new FloatParameter { value = 50f };
    }

    public sealed class AutoExposure : PostProcessEffectSettings
    {
        public FloatParameter keyValue = new FloatParameter { value = 1f };
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        /// <summary>Adds an enabled effect of that type (as the editor does); one per type.</summary>
        public T AddSettings<T>() where T : PostProcessEffectSettings
        {
            if (settings.Exists(s => s is T))
                throw new InvalidOperationException("Effect already exists in the stack");
            T effect = CreateInstance<T>();
            effect.name = typeof(T).Name;
            effect.enabled.value = true;
            settings.Add(effect);
            return effect;
        }

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = (T)settings.Find(s => s != null && s.GetType() == typeof(T));
            return outSetting != null;
        }
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        private PostProcessProfile instance;

        /// <summary>As in Unity: the first read makes this volume its own copy of sharedProfile.</summary>
        public PostProcessProfile profile
        {
            get
            {
                // With no sharedProfile this returns null; Unity still creates an empty profile of
                // the volume's own.
                if (instance == null && sharedProfile != null)
                {
                    instance = ScriptableObject.CreateInstance<PostProcessProfile>();
                    instance.name = sharedProfile.name + " (Instance)";
                    foreach (PostProcessEffectSettings s in sharedProfile.settings)
                        instance.settings.Add(Instantiate(s));
                }
                return instance;
            }
            set => instance = value;
        }
    }

    public sealed class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing }

        public Antialiasing antialiasingMode = Antialiasing.None;
    }
}
