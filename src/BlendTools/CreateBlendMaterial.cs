/*
 * Builds and hands out the materials a part uses as its surface changes from one state to another,
 * from one scene instance whose shaders, bare materials and remover textures are set in the
 * inspector. The oxidation, cleaning, sandblasting and finish-remover entry points pick a before
 * and an after material from the part's info and pass them to GET_BLEND_MATERIAL, which copies
 * their maps into the two slots of a blend shader. Painted materials are built on the PaintedGun
 * shader from the player's paint pattern, with an optional sticker layer, and weathering is read
 * and written on that shader. Most static methods read INSTANCE, so Awake must run before they are
 * called.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;


namespace BlendTools
{
    public class CreateBlendMaterial : MonoBehaviour
    {
        /// <summary>
        /// The first component to run Awake is stored here and read by the static methods.
        /// GET_BLEND_MATERIAL and the GET_BARE_MATERIAL overloads return null while it is unset.
        /// </summary>
        private static CreateBlendMaterial INSTANCE;

        /// <summary>
        /// GunBlend is picked when isVC is true and is the only shader ADD_EXTRA_TO_BLEND accepts.
        /// FactorBlend is picked otherwise. PaintedGun carries the paint, sticker and weathering
        /// properties.
        /// </summary>
        public Shader GunBlend, FactorBlend, Standard, PaintedGun;

        /// <summary>
        /// When true, GET_BLEND_MATERIAL skips building anything and returns the shared
        /// DEBUG_Material for every blend.
        /// </summary>
        public bool DEBUG = false;

        public Material AluminiumRough;
        public Material AluminiumMatt;
        public Material AluminimumPolished;
        public Material WoodRough;
        [Header("Wood finish remover")]
        public float RemoverSmoothness = 0.7f;
        public float RemoverSmoothnessAfter = 0.7f;
        public Vector2 RemoverTexScale = new Vector2(3, 24);
        public Vector2 RemoverAfterTexScale = new Vector2(3, 24);
        public Material WoodShaped;
        public Material WoodMatt;
        public Material WoodPolished;
        public Material BarePolymer;
        public Material BareDefault;
        public Material SteelRough;
        public Material SteelMatt;
        public Material SteelPolished;
        public Material SteelOxyMatt;
        public Material SteelOxyPolished;
        public Material WithRemover;

        public Sticker StickerPossibleMark;

        /// <summary>
        /// Albedo and normal maps for the remover layer. The After variants go with
        /// BLEND_REMOVER_TO_BARE.
        /// </summary>
        public Texture2D RemoverAlbedo, RemoverAlbedoAfter;
        public Texture2D RemoverNormal, RemoverNormalAfter;

        public Material DEBUG_Material;

        /// <summary>
        /// Only the first instance registers, and a later copy leaves INSTANCE untouched. A missing
        /// shader logs an error, but INSTANCE stays assigned.
        /// </summary>
        private void Awake()
        {
            if (INSTANCE == null)
            {
                INSTANCE = this;
                if (GunBlend == null || FactorBlend == null || Standard == null || PaintedGun == null)
                {
                    Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
                    return;
                }
            }
        }

        /// <summary>
        /// Property IDs are resolved once. The st names are the standard slots read from the source
        /// materials, and the blend names are the two-layer slots written on the blend shader.
        /// </summary>
        private static int
            stAlbedo = Shader.PropertyToID("_MainTex"),
            stMS = Shader.PropertyToID("_MetallicGlossMap"),
            stNormal = Shader.PropertyToID("_BumpMap"),
            stOcclusion = Shader.PropertyToID("_OcclusionMap"),
            stMetFactor = Shader.PropertyToID("_Metallic"),
            StSmoothFactor = Shader.PropertyToID("_Glossiness"),
            blendAlbedo1 = Shader.PropertyToID("_AlbedoTex1"),
            blendMS1 = Shader.PropertyToID("_SmMetTex1"),
            blendNRM1 = Shader.PropertyToID("_NormalTex1"),
            blendAlbedo2 = Shader.PropertyToID("_AlbedoTex2"),
            blendMS2 = Shader.PropertyToID("_SmMetTex2"),
            blendNRM2 = Shader.PropertyToID("_NormalTex2"),
            blendOcc = Shader.PropertyToID("_AO"),
            blendMetFactor1 = Shader.PropertyToID("_Metallic1"),
            blendSmoothFactor1 = Shader.PropertyToID("_Glossiness1"),
            blendMetFactor2 = Shader.PropertyToID("_Metallic2"),
            blendSmoothFactor2 = Shader.PropertyToID("_Glossiness2"),
            blendTint1 = Shader.PropertyToID("_Tint1"),
            stDetailAlbedo = Shader.PropertyToID("_DetailAlbedoMap"),
            stDetailNormal = Shader.PropertyToID("_DetailNormalMap"),
            stDetailScale = Shader.PropertyToID("_DetailNormalMapScale");

        /// <summary>
        /// IDs for the PaintedGun shader's sticker, paint and weathering properties.
        /// </summary>
        private static int
            pSticker0Albedo = Shader.PropertyToID("_Sticker0Albedo"),
            pSticker0SmMet = Shader.PropertyToID("_Sticker0SmMet"),
            pUseSticker = Shader.PropertyToID("_UseSticker"),
            pPaintTex = Shader.PropertyToID("_PaintTex"),
            pPaintSmMetTex = Shader.PropertyToID("_PaintSmMetTex"),
            pWeatherTex = Shader.PropertyToID("_WeatherTex"),
            pWeatherFactor = Shader.PropertyToID("_WeatherFactor"),
            pPaintSm = Shader.PropertyToID("_PaintSm"),
            pPaintMet = Shader.PropertyToID("_PaintMet"),
            pUsePaint = Shader.PropertyToID("_UsePaint");

        /// <summary>
        /// IDs for the extra layer that ADD_EXTRA_TO_BLEND writes on a GunBlend material.
        /// </summary>
        private static int
            extraTex = Shader.PropertyToID("_ExtraAlbedo"),
            extraSmoothness = Shader.PropertyToID("_ExtraSmoothness"),
            extraSlot = Shader.PropertyToID("_UseExtra"),
            extraNormalTex = Shader.PropertyToID("_ExtraNormal");

        /// <summary>
        /// Cache of 1x1 solid-color textures keyed by exact Color value. Entries are never removed.
        /// </summary>
        private static Dictionary<Color, Texture2D> colors = new Dictionary<Color, Texture2D>();

        /// <summary>
        /// Blends from the material that matches the part's current state to its base material,
        /// using FactorBlend (isVC false) rather than the vertex-color GunBlend.
        /// </summary>
        public static Material OXIDATION_BLEND(InfoOnPart i)
        {
            return GET_BLEND_MATERIAL(InfoOnPart.MATERIAL_CORRECT_FOR_INFO(i), i.mTemplate.mMatSet.MatBase, false);
        }

        /// <summary>
        /// Both blend slots hold the rusted material, so the only visible change is the remover
        /// layer, which goes into extra slot 1 (isBefore false).
        /// </summary>
        public static Material BLEND_RUST_TO_REMOVER(InfoOnPart info)
        {
            return ADD_EXTRA_TO_BLEND(GET_BLEND_MATERIAL(info.mTemplate.mMatSet.MatRusted, info.mTemplate.mMatSet.MatRusted), INSTANCE.RemoverAlbedo, INSTANCE.RemoverNormal, INSTANCE.RemoverSmoothness, INSTANCE.RemoverTexScale, false);
        }

        /// <summary>
        /// Blends from rusted to rough bare wood whatever the part's substance, with the
        /// after-remover layer in extra slot 0 (isBefore true).
        /// </summary>
        public static Material BLEND_REMOVER_TO_BARE(InfoOnPart info)
        {
            return ADD_EXTRA_TO_BLEND(GET_BLEND_MATERIAL(info.mTemplate.mMatSet.MatRusted, GET_BARE_MATERIAL(Substance.wood, Surface.Rough, false)), INSTANCE.RemoverAlbedoAfter, INSTANCE.RemoverNormalAfter, INSTANCE.RemoverSmoothnessAfter, INSTANCE.RemoverAfterTexScale, true);
        }

        /// <summary>
        /// Blends from the dirty to the base material on the vertex-color shader. The logs print
        /// each link of the chain before it is dereferenced.
        /// </summary>
        public static Material CLEANING_BLEND(InfoOnPart i)
        {
            Debug.Log(i);
            Debug.Log(i.mTemplate);
            Debug.Log(i.mTemplate.mMatSet);

            return GET_BLEND_MATERIAL(i.mTemplate.mMatSet.MatDirty, i.mTemplate.mMatSet.MatBase);
        }

        /// <summary>
        /// Blends from the part's current material to its bare substance with a Matt surface,
        /// unoxidized.
        /// </summary>
        public static Material SANBLASTER_BLEND(InfoOnPart i)
        {
            return GET_BLEND_MATERIAL(InfoOnPart.MATERIAL_CORRECT_FOR_INFO(i), GET_BARE_MATERIAL(i.mBasicSubstance, Surface.Matt, false));
        }

        /// <summary>
        /// The texture maps come from both materials, but occlusion and the metallic and smoothness
        /// factors come only from after. The slot 1 factors are set to 1 instead of being read from
        /// before. Each call allocates a new Material, except in DEBUG mode, where the shared one
        /// is returned.
        /// </summary>
        public static Material GET_BLEND_MATERIAL(Material before, Material after, bool isVC = true)
        {
            if (INSTANCE == null) return null;
            if (INSTANCE.DEBUG)
            {
                Debug.LogWarning("Create blend material passing debug material");
                return INSTANCE.DEBUG_Material;
            }

            Shader s;

            if (isVC)
                s = INSTANCE.GunBlend;
            else
                s = INSTANCE.FactorBlend;

            Debug.Log(string.Format("Creating blend material from: {0} to: {1}. Using shader: {2}. Using vertex colors: {3}.", before, after, s, isVC));
            Material mat = new Material(s);
            Texture main = before.GetTexture(stAlbedo);
            mat.SetTexture(blendAlbedo1, main);
            mat.SetTexture(blendAlbedo2, after.GetTexture(stAlbedo));
            mat.SetTexture(blendMS1, before.GetTexture(stMS));
            mat.SetTexture(blendMS2, after.GetTexture(stMS));
            mat.SetTexture(blendNRM1, before.GetTexture(stNormal));
            mat.SetTexture(blendNRM2, after.GetTexture(stNormal));
            mat.SetTexture(blendOcc, after.GetTexture(stOcclusion));
            mat.SetFloat(blendMetFactor1, 1f);
            mat.SetFloat(blendSmoothFactor1, 1f);
            mat.SetFloat(blendMetFactor2, after.GetFloat(stMetFactor));
            mat.SetFloat(blendSmoothFactor2, after.GetFloat(StSmoothFactor));

            mat.name = string.Format("Blend from: {0} to: {1}", before, after);

            SetupMaterialKeywords(mat);

            return mat;
        }

        /// <summary>
        /// Writes the extra albedo, normal, smoothness and tiling onto m in place and returns the
        /// same object. A wrong shader is only logged, and the properties are still set. isBefore
        /// true sets _UseExtra to 0, and false sets it to 1.
        /// </summary>
        public static Material ADD_EXTRA_TO_BLEND(Material m, Texture2D extraAlbedoTex, Texture2D extraNorm, float extraSmooth, Vector2 extraTexScale, bool isBefore)
        {
            if (m.shader != INSTANCE.GunBlend)
                Debug.LogError("Trying to add extra to blend material failed, wrong shader!");
            m.SetTexture(extraTex, extraAlbedoTex);
            m.SetTextureScale(extraTex, extraTexScale);
            m.SetTexture(extraNormalTex, extraNorm);
            m.SetFloat(extraSmoothness, extraSmooth);
            if (isBefore)
                m.SetFloat(extraSlot, 0);
            else
                m.SetFloat(extraSlot, 1);

            return m;
        }

        /// <summary>
        /// Builds the normal blend, then replaces slot 1's tint, metallic and smoothness with the
        /// given values. It also forces slot 2 smoothness to 1, which overwrites the value copied
        /// from after. With the defaults, slot 1 gets metallic 0 and smoothness 0.
        /// </summary>
        public static Material GET_BLEND_FROM_DIRTY_MATERIAL(Material before, Material after, Color beforeTint, float beforeSmoothness = 0f, float beforeMetallic = 0f, bool isVC = true)
        {
            Material m = GET_BLEND_MATERIAL(before, after, isVC);
            m.SetColor(blendTint1, beforeTint);
            m.SetFloat(blendMetFactor1, beforeMetallic);
            m.SetFloat(blendSmoothFactor1, beforeSmoothness);
            m.SetFloat(blendSmoothFactor2, 1f);

            return m;
        }

        /// <summary>
        /// A negative index means no paint pattern. With a part, sticker -1000 puts the
        /// possible-mark sticker on the part's renderer, and a sticker of 0 or more puts that list
        /// entry on it; either case returns the renderer's material. Any other sticker returns the
        /// set's base material. Without a part, it logs an error and returns null.
        /// </summary>
        public static Material GET_PAINTED_MATERIAL(MaterialSet matSet, int index, int sticker, Part p = null)
        {
            if (index < 0)
            {
                if (p)
                {
                    if (sticker == -1000)
                    {
                        ADD_STICKER(p.mMesh.mRenderer, INSTANCE.StickerPossibleMark);
                        Debug.Log("Test -1000 sticker");
                        return p.mMesh.mRenderer.material;
                    }

                    if (sticker > -1)
                    {
                        ADD_STICKER(p.mMesh.mRenderer, StickerCollection.GET_STICKERS_AS_A_LIST()[sticker]);
                        return p.mMesh.mRenderer.material;
                    }

                    return matSet.MatBase;
                }
                else
                {
                    Debug.LogError(string.Format("Invalid call to GET_PAINTED_MATERIAL, index: {0}, sticker: {1}, part: {2}", index, sticker, p));
                    return null;
                }
            }

            PaintData pd = Player.INSTANCE.GetPaintPattern(index);

            // The part is registered with the pattern data before the material is built.
            if (p)
                pd.AddPart(p);

            Material m = new Material(INSTANCE.PaintedGun);
            // An empty pattern name means a solid color: PaintColors[0] becomes a cached 1x1
            // texture at scale 1. Otherwise the pattern texture tiles at PaintScale times the
            // set's PatternScale; for example, 2 × 0.5 gives 1 on both axes.
            if (pd.PatternName == "")
            {
                m.CopyPropertiesFromMaterial(matSet.MatBase);
                m.SetTexture(pPaintTex, GetColorTex(pd.PaintColors[0]));
                m.SetTextureScale(pPaintTex, Vector2.one);
                m.SetFloat(pPaintMet, pd.PaintMetallic);
                m.SetFloat(pPaintSm, pd.PaintGlossiness);
                m.SetTexture(pWeatherTex, matSet.WeatheringMask);
                m.SetFloat(pUsePaint, 1f);
                m.name = string.Format("Painted color: {0}", m.color);
            }
            else
            {
                m.CopyPropertiesFromMaterial(matSet.MatBase);
                m.SetTexture(pPaintTex, pd.PaintTexture);
                m.SetTextureScale(pPaintTex, Vector2.one * pd.PaintScale * matSet.PatternScale);
                m.SetFloat(pPaintSm, pd.PaintGlossiness);
                m.SetFloat(pPaintMet, pd.PaintMetallic);
                m.SetTexture(pWeatherTex, matSet.WeatheringMask);
                m.SetFloat(pUsePaint, 1f);
                m.name = string.Format("Painted pattern: {0}", index);
            }

            // The sticker codes match the ones above: -1000 is the possible-mark sticker, 0 or
            // more indexes the sticker list, and anything else turns the sticker layer off.
            if (sticker == -1000)
            {
                m.SetTexture(pSticker0Albedo, INSTANCE.StickerPossibleMark.mAlbedoTex);
                m.SetTexture(pSticker0SmMet, INSTANCE.StickerPossibleMark.mSmMetTex);
                m.SetFloat(pUseSticker, 1f);
            }
            else if (sticker > -1)
            {
                Sticker s = StickerCollection.GET_STICKERS_AS_A_LIST()[sticker];
                m.SetTexture(pSticker0Albedo, s.mAlbedoTex);
                m.SetTexture(pSticker0SmMet, s.mSmMetTex);
                m.SetFloat(pUseSticker, 1f);
            }
            else
                m.SetFloat(pUseSticker, 0f);

            return m;
        }

        /// <summary>
        /// Pattern-only overload: it passes sticker -1 and no part.
        /// </summary>
        public static Material GET_PAINTED_MATERIAL(MaterialSet matSet, int index)
        {
            return GET_PAINTED_MATERIAL(matSet, index, -1);
        }

        /// <summary>
        /// Returns the cached texture for c, or creates a 1x1 texture, uploads the pixel with Apply
        /// and caches it, so repeated colors share one texture.
        /// </summary>
        static Texture2D GetColorTex(Color c)
        {
            if (colors.ContainsKey(c))
                return colors[c];

            Texture2D t = new Texture2D(1, 1);
            t.SetPixel(0, 0, c);
            t.Apply();

            colors.Add(c, t);

            return t;
        }

        /// <summary>
        /// A template's own BareMaterial takes precedence over the substance and surface lookup.
        /// </summary>
        public static Material GET_BARE_MATERIAL(InfoOnPart i)
        {
            if (i.mTemplate.BareMaterial)
                return i.mTemplate.BareMaterial;

            // Bare material counts as oxidized when the main paint is treated (oxidation bath) or
            // past it in enum order.
            return GET_BARE_MATERIAL(i.mBasicSubstance, i.mSurface, i.mMainPaint >= MainPaint.Treated);
        }

        /// <summary>
        /// Reuses the renderer's material when it already uses PaintedGun. Otherwise it copies the
        /// properties into a new PaintedGun material with paint turned off, so only the sticker
        /// layer is added. A null albedo texture turns the sticker layer off, and the result is
        /// assigned back to the renderer.
        /// </summary>
        public static void ADD_STICKER(Renderer r, Texture2D stickerTex, Texture2D stickerSmMet)
        {
            Material m;
            if (r.material.shader != INSTANCE.PaintedGun)
            {
                Debug.Log("Add sticker on part with standard shader, creating new material");
                m = new Material(INSTANCE.PaintedGun);
                m.CopyPropertiesFromMaterial(r.material);
                m.SetFloat(pUsePaint, 0f);
            }
            else
                m = r.material;

            m.SetTexture(pSticker0Albedo, stickerTex);
            m.SetTexture(pSticker0SmMet, stickerSmMet);

            if (stickerTex != null)
                m.SetFloat(pUseSticker, 1f);
            else
                m.SetFloat(pUseSticker, 0f);

            r.material = m;
        }

        public static void ADD_STICKER(Renderer r, Sticker s)
        {
            ADD_STICKER(r, s.mAlbedoTex, s.mSmMetTex);
        }

        /// <summary>
        /// Returns false and leaves m unchanged when m is not on the PaintedGun shader.
        /// </summary>
        public static bool SET_WEATHERING(Material m, float f)
        {
            if (m.shader != INSTANCE.PaintedGun)
                return false;

            m.SetFloat(pWeatherFactor, f);

            return true;
        }

        /// <summary>
        /// Reads the factor from any material that has the property, whatever its shader, and
        /// returns 0 otherwise.
        /// </summary>
        public static float GET_WEATHERING(Material material)
        {
            if (material.HasProperty(pWeatherFactor))
                return material.GetFloat(pWeatherFactor);
            else
                return 0;
        }

        /// <summary>
        /// Surfaces without their own material fall back: aluminium uses Rough for anything but
        /// Polished and Matt, oxidized steel uses OxyMatt for anything but Polished, and polymer
        /// ignores surface. oxidized only affects steel, and unlisted substances get BareDefault.
        /// </summary>
        public static Material GET_BARE_MATERIAL(Substance substance, Surface surface, bool oxidized)
        {
            if (INSTANCE == null) return null;

            if (substance == Substance.aluminium)
            {
                if (surface == Surface.Polished) return INSTANCE.AluminimumPolished;
                else if (surface == Surface.Matt) return INSTANCE.AluminiumMatt;
                else return INSTANCE.AluminiumRough;
            }

            if (substance == Substance.polymer)
            {
                return INSTANCE.BarePolymer;
            }

            if (substance == Substance.steel)
            {
                if (oxidized)
                {
                    if (surface == Surface.Polished) return INSTANCE.SteelOxyPolished;
                    else return INSTANCE.SteelOxyMatt;
                }
                else
                {
                    if (surface == Surface.Polished) return INSTANCE.SteelPolished;
                    else if (surface == Surface.Matt) return INSTANCE.SteelMatt;
                    else return INSTANCE.SteelRough;
                }
            }

            if (substance == Substance.wood)
            {
                if (surface == Surface.Polished) return INSTANCE.WoodPolished;
                else if (surface == Surface.Matt) return INSTANCE.WoodMatt;
                else if (surface == Surface.Shaped) return INSTANCE.WoodShaped;
                else return INSTANCE.WoodRough;
            }

            return INSTANCE.BareDefault;
        }

        public static Material GET_BARE_MATERIAL()
        {
            if (INSTANCE == null) return null;

            return INSTANCE.BareDefault;
        }

        /// <summary>
        /// The final material the finish remover leaves on a part, returned by FinishRemover's
        /// GetFinalMaterial.
        /// </summary>
        public static Material FINISH_REMOVER_MATERIAL()
        {
            return INSTANCE.WithRemover;
        }

        /// <summary>
        /// Sets the blend material up as opaque: One/Zero blending with depth writes, the alpha
        /// keywords off, and render queue -1 so the shader's own queue is used. It then enables the
        /// normal-map and metallic-gloss keywords and turns off emission and albedo-alpha
        /// smoothness.
        /// </summary>
        private static void SetupMaterialKeywords(Material material)
        {
            material.SetOverrideTag("RenderType", "");
            material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
            material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
            material.SetInt("_ZWrite", 1);
            material.DisableKeyword("_ALPHATEST_ON");
            material.DisableKeyword("_ALPHABLEND_ON");
            material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            material.renderQueue = -1;

            material.EnableKeyword("_NORMALMAP");
            material.EnableKeyword("_METALLICGLOSSMAP");
            material.DisableKeyword("_EMISSION");
            material.DisableKeyword("_SMOOTHNESS_TEXTURE_ALBEDO_CHANNEL_A");
        }
    }
}
