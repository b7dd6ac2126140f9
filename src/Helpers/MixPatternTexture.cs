/*
 * Drives a set of custom render textures that mix a paint pattern with up to five colours into a
 * preview image, and registers one scene-wide instance. The texture in use depends on
 * Settings.PAINTING_QUALITY, which is read on every access to PreviewRenderTexture, so each call
 * works on the texture for the current quality. Callers set colours one at a time with
 * SetPreviewColor, or all at once with the SetPaintTexture coroutine. Both write to the texture's
 * material and then ask it to re-render. GetPreviewSprite then copies the rendered result into a
 * new sprite.
 */
using Controllers;
using UnityEngine;

namespace Helpers
{
    public class MixPatternTexture : MonoBehaviour
    {
        /// <summary>
        /// The quality level is used as a list index, so the list needs one texture for each
        /// quality value.
        /// </summary>
        public CustomRenderTexture PreviewRenderTexture => textures[Settings.PAINTING_QUALITY];

        [SerializeField] private System.Collections.Generic.List<CustomRenderTexture> textures = new System.Collections.Generic.List<CustomRenderTexture>();

        public static MixPatternTexture INSTANCE;

        /// <summary>
        /// The property IDs are looked up once for each component, so material writes don't repeat
        /// the string lookup.
        /// </summary>
        int IDPatternTex = Shader.PropertyToID("_PatternTex");
        int IDMode = Shader.PropertyToID("_Mode");
        int IDPaintSmoothness = Shader.PropertyToID("_PaintSmoothness");
        int IDPaintMetallness = Shader.PropertyToID("_PaintMetallness");
        /// <summary>
        /// There are five colour slots, so SetPreviewColor accepts only indices 0 to 4.
        /// </summary>
        int[] IDColors = { Shader.PropertyToID("_Color0"), Shader.PropertyToID("_Color1"), Shader.PropertyToID("_Color2"), Shader.PropertyToID("_Color3"), Shader.PropertyToID("_Color4") };
        int IDPatScale = Shader.PropertyToID("_PatScale");
        int IDBaseTex = Shader.PropertyToID("_BaseTex");
        int IDMatSm = Shader.PropertyToID("_MetallicGlossMap");

        private void Awake() {
            if (INSTANCE == null) {
                INSTANCE = this;
            }
            else {
                Debug.LogError($"Already an instance of {this} in the scene!");
            }

            if (PreviewRenderTexture == null) {
                Debug.LogError($"No Render Textures assigned!");
            }

            // Disabling the component stops Unity from calling Update, so all material work comes
            // from the public methods.
            this.enabled = false;
        }

        private void Update() {
        }

        public void SetPreviewColor(int i, Color color) {
            // An out-of-range slot index returns without changing anything.
            if (i < 0 || i >= IDColors.Length) {
                return;
            }

            PreviewRenderTexture.material.SetColor(IDColors[i], color);
            PreviewRenderTexture.Update();
        }

        public System.Collections.IEnumerator SetPaintTexture(PaintData paint) {
            if (paint != null && paint.mPattern != null) {
            
                for (int i = 0; i < paint.PaintColors.Count; i++) {
                    PreviewRenderTexture.material.SetColor(IDColors[i], paint.PaintColors[i]);
                }
                PreviewRenderTexture.material.SetTexture(IDPatternTex, paint.mPatTex);
                // The re-render is requested only after the current frame ends, so callers must
                // run this through StartCoroutine.
                yield return new WaitForEndOfFrame();
                PreviewRenderTexture.Update();
            }
        }

        public Sprite GetPreviewSprite() {
            // ReadPixels copies from RenderTexture.active, so the preview texture is made active
            // first and set back to null on both the success path and the failure path.
            RenderTexture.active = PreviewRenderTexture;
            // Only a square half the texture's width is read, from the bottom-left corner. For
            // example, a texture 1024 wide gives a 512×512 sprite.
            var texSize = PreviewRenderTexture.width / 2;
            var tex = new Texture2D(texSize, texSize, TextureFormat.RGBA32, true);
            try {
                PreviewRenderTexture.Update();
                tex.ReadPixels(new Rect(0, 0, texSize, texSize), 0, 0);
                tex.LoadRawTextureData(tex.GetRawTextureData());
                tex.Apply();
                RenderTexture.active = null;

                return Sprite.Create(tex, new Rect(0, 0, texSize, texSize), new Vector2(0.5f, 0.5f));
            } catch (System.Exception e) {
                Debug.LogError(e);
                RenderTexture.active = null;
                return null;
            }
        }

    }
}
