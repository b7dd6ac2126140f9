/*
 * Tracks temporary render textures requested by integer id, so each id is allocated once until
 * ReleaseAll frees them all together.
 */
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace EPOOutline
{
    public class TargetsHolder
    {
        /// <summary>
        /// 仅用于记录创建的RenderTarget
        /// </summary>
        private HashSet<KeyValuePair<RenderTargetIdentifier, int>> targetsInUse =
            new HashSet<KeyValuePair<RenderTargetIdentifier, int>>();
        /// <summary>
        /// 获取RenderTarget
        /// </summary>
        /// <param name="id">一个唯一不变的id，代表一张RenderTexture</param>
        public RenderTargetIdentifier GetTarget(int id, OutlineParameters parameters)
        {
            var target = new RenderTargetIdentifier(id);
            // Add returns false for an id already held, so repeat calls reuse the texture instead
            // of allocating again. The size comes from parameters.Width and Height.
            if (targetsInUse.Add(new KeyValuePair<RenderTargetIdentifier, int>(target, id)))
            {
                RenderTargetUtility.GetTemporaryRT(parameters, id, parameters.Width, parameters.Height, 0);
            }

            return target;
        }
        /// <summary>
        /// 释放掉GetTarget获取的RenderTexture
        /// </summary>
        public void ReleaseAll(OutlineParameters parameters)
        {
            foreach (var target in targetsInUse)
            {
                // Each texture is released through the command buffer by its id. Clearing the set
                // afterwards lets the next GetTarget for the same id allocate again.
                parameters.Buffer.ReleaseTemporaryRT(target.Value);
            }

            targetsInUse.Clear();
        }
    }
}
