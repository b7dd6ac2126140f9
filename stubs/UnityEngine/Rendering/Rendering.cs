// Stand-in for the UnityEngine.Rendering types the game uses (Unity engine; Unity can't run here):
// enums with Unity's values, render target names and a command buffer that draws nothing.
using System;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }

    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }

    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }

    public enum BlendMode
    {
        Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5,
        OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10
    }

    /// <summary>Names a render target by its shader property id.</summary>
    public struct RenderTargetIdentifier : IEquatable<RenderTargetIdentifier>
    {
        private readonly int nameID;

        public RenderTargetIdentifier(int nameID)
        {
            this.nameID = nameID;
        }

        public bool Equals(RenderTargetIdentifier other) => nameID == other.nameID;

        public override bool Equals(object obj) => obj is RenderTargetIdentifier other && Equals(other);

        public override int GetHashCode() => nameID;

        public override string ToString() => "NameID " + nameID;
    }

    /// <summary>A list of rendering commands; here commands are accepted and nothing is rendered.</summary>
    public class CommandBuffer : IDisposable
    {
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer)
        {
        }

        public void ReleaseTemporaryRT(int nameID)
        {
        }

        public void Dispose()
        {
        }
    }
}
