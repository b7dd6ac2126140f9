// Stand-in for Easy Performant Outline's runtime types that src/EPOOutline lacks (EPOOutline.Outlinable, Outliner,
// OutlineParameters, OutlineEffectPassInfoAttribute, RenderTargetUtility; a plug-in not shipped here): the outline
// state is kept (enabled, colour, dilate shift, layer, chosen outline type); nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace EPOOutline
{
    public class Outlinable : MonoBehaviour
    {
        /// <summary>The game's outline kinds (its own addition to the plug-in).</summary>
        public enum OutlineType
        {
            outlineNeutral,
            outlineActive,
            outlinePartActive,
            outlinePartBlocked,
            outlinePartFix,
            outlinePartDamaged,
        }

        public Color OutlineColor = Color.white;
        public float DilateShift = 1f;
        public int Layer;
        public OutlineType CurrentOutlineType;

        public void SetOutlineType(OutlineType type) => CurrentOutlineType = type;
    }

    /// <summary>The camera component that would draw the outlines.</summary>
    public class Outliner : MonoBehaviour
    {
    }

    public class OutlineParameters
    {
        public int Width, Height;
        public CommandBuffer Buffer;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class OutlineEffectPassInfoAttribute : Attribute
    {
        public string Name { get; }
    }

    public static class RenderTargetUtility
    {
        public static void GetTemporaryRT(OutlineParameters parameters, int id, int width, int height, int depthBuffer)
        {
            parameters.Buffer?.GetTemporaryRT(id, width, height, depthBuffer);
        }
    }
}
