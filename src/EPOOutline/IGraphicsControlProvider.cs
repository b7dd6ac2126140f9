/*
 * Declares the drawing calls an outline pass needs: choosing a render target, drawing one submesh
 * of a renderer, and blitting between targets.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace EPOOutline;

public interface IGraphicsControlProvider
{
	void SetTarget(RenderTargetIdentifier target);

	void DrawRenderer(Renderer renderer, Material material, int submesh, bool useCutoutVersion);

	void Blit(RenderTargetIdentifier first, RenderTargetIdentifier second, Material material, int passIndex);
}
