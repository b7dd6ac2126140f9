/*
 * Abstract base for an outline post-processing step. Subclasses implement Setup, which receives
 * the outline parameters plus a current and a target render target. The base keeps a serialized
 * enabled flag and layer mask, and derives a display name.
 */
using UnityEngine.Rendering;

namespace EPOOutline
{
    using System.Reflection;
    using UnityEngine;

    /// <summary>
    /// Base class for Outline post-processing passes. It provides extensibility in the post-processing chain.
    /// </summary>
    public abstract class OutlinePostProcessingPass
    {
        [SerializeField]
        private bool enabled = true;
        [SerializeField]
        private long layerMask = -1;
        
        public abstract void Setup(OutlineParameters parameters, RenderTargetIdentifier current, RenderTargetIdentifier target);
        public bool Enabled { 
            get 
            {
                return enabled; 
            }
            set
            {
                enabled = value;
            }
        }

        public long LayerMask=>layerMask;

        public string PassName
        {
            get
            {
                // Uses the Name of an OutlineEffectPassInfoAttribute on the concrete subclass, and
                // falls back to the class name when none is attached.
                var info = GetType().GetCustomAttribute<OutlineEffectPassInfoAttribute>();
                return info != null ? info.Name : GetType().Name;
            }
        }
    }
}
