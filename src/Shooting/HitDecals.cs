/*
 * Places bullet-impact effects: given a surface tag and raycast data, it shows a short-lived
 * splash and, for surfaces with decal prefabs, a longer-lived decal. Callers use the static
 * HIT_DECAL, which forwards to GetDecal on the instance held in INSTANCE. GetDecal maps the tag to
 * a surface and picks either the basic or the pellet pools and scale. SplashHit and the DecalHit
 * coroutine take objects from those pools, place them at the hit point facing out along the
 * normal, and deactivate them after a delay. All pools are built in Awake, so no hit can be
 * handled before it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Shooting
{
    public class HitDecals : MonoBehaviour
    {
        /// <summary>
        /// Set by the first HitDecals to wake, and cleared in OnDestroy only if it still points to
        /// that instance.
        /// </summary>
        public static HitDecals INSTANCE;

        public GameObject TargetSplashPrefab;
        public GameObject ShotgunTargetSplashPrefab;
        public GameObject[] TargetDecalPrefabs;
        /// <summary>
        /// One pool per entry of TargetDecalPrefabs, in the same order, and GetDecal picks one at
        /// random for each hit. The other surfaces' decal pool lists follow the same pattern.
        /// </summary>
        List<GameObjPool> targetDecalPool;
        GameObjPool targetSplashPool;
        GameObjPool shotgunTargetSplashPool;

        [Space(8), Header("------------------")]
        public GameObject WoodSplashPrefab;
        public GameObject ShotgunWoodSplashPrefab;
        public GameObject[] WoodDecalPrefabs;
        List<GameObjPool> woodDecalPool;
        GameObjPool woodSplashPool;
        GameObjPool shotgunWoodSplashPool;

        [Space(8), Header("------------------")]
        public GameObject GroundSplashPrefab;
        public GameObject ShotgunGroundSplashPrefab;
        public GameObject[] GroundDecalPrefabs;
        List<GameObjPool> groundDecalPool;
        GameObjPool groundSplashPool;
        GameObjPool shotgunGroundSplashPool;

        [Space(8), Header("------------------")]
        public GameObject StoneSplashPrefab;
        public GameObject ShotgunStoneSplashPrefab;
        public GameObject[] StoneDecalPrefabs;
        List<GameObjPool> stoneDecalPool;
        GameObjPool stoneSplashPool;
        GameObjPool shotgunStoneSplashPool;

        [Space(8), Header("------------------")]
        public GameObject MetalSplashPrefab;
        public GameObject ShotgunMetalSplashPrefab;
        public GameObject[] MetalDecalPrefabs;
        List<GameObjPool> metalDecalPool;
        GameObjPool metalSplashPool;
        GameObjPool shotgunMetalSplashPool;

        [Space(8), Header("------------------")]
        public GameObject GlassSplashPrefab;
        public GameObject ShotgunGlassSplashPrefab;
        public GameObject[] GlassDecalPrefabs;
        List<GameObjPool> glassDecalPool;
        GameObjPool glassSplashPool;
        GameObjPool shotgunGlassSplashPool;

        [Space(8), Header("Splashes without decals")]

        public GameObject TreesSplashPrefab;
        public GameObject ShotgunTreesSplashPrefab;
        GameObjPool treeSplashPool;
        GameObjPool shotgunTreeSplashPool;

        public GameObject LeavesSplashPrefab;
        GameObjPool leavesSplashPool;

        public GameObject RockSplashPrefab;
        public GameObject ShotgunRockSplashPrefab;
        GameObjPool rockSplashPool;
        GameObjPool shotgunRockSplashPool;

        /// <summary>
        /// Scale given to decals for any hit whose DecalType is not Basic. Basic hits use
        /// BaseDecalScale.
        /// </summary>
        [Space(8), Header("Shotgun Pellets")]
        public Vector3 pelletDecalScale;

        /// <summary>
        /// Seconds each splash stays active before SplashHit switches it off. Stone, Metal, Glass
        /// and Rock splashes use baseSplashEmitTime and Tree uses WoodSplashEmitTime. Leaves keeps
        /// its splash for 10 seconds by default.
        /// </summary>
        public float TargetSplashEmitTime = .5f;
        public float WoodSplashEmitTime = .6f;
        public float GroundSplashEmitTime = .4f;
        public float leavesSplashEmitTime = 10f;
        public float baseSplashEmitTime = .7f;

        /// <summary>
        /// DecalsParent is passed to every pool request. Splashes stay under it, while decals are
        /// then moved onto the hit collider.
        /// </summary>
        [Space(8), Header("Default Properties")]
        public Transform DecalsParent;
        public Vector3 BaseDecalScale;

        void Awake ()
        {
            // A second HitDecals deactivates its GameObject but leaves INSTANCE alone. The rest of
            // Awake still runs and builds that instance's own pools.
            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
            else
            {
                gameObject.SetActive(false);
            }


            // Each decal array becomes a list of pools. An empty array yields an empty list, and a
            // later hit on that surface would read index 0 of it and throw.
            SetDecalsPool(TargetDecalPrefabs, ref targetDecalPool);
            SetDecalsPool(GroundDecalPrefabs, ref groundDecalPool);
            SetDecalsPool(WoodDecalPrefabs, ref woodDecalPool);
            SetDecalsPool(StoneDecalPrefabs, ref stoneDecalPool);
            SetDecalsPool(MetalDecalPrefabs, ref metalDecalPool);
            SetDecalsPool(GlassDecalPrefabs, ref glassDecalPool);

            groundSplashPool = new GameObjPool(GroundSplashPrefab);
            woodSplashPool = new GameObjPool(WoodSplashPrefab);
            stoneSplashPool = new GameObjPool(StoneSplashPrefab);
            targetSplashPool = new GameObjPool(TargetSplashPrefab);
            treeSplashPool = new GameObjPool(TreesSplashPrefab);
            rockSplashPool = new GameObjPool(RockSplashPrefab);
            metalSplashPool = new GameObjPool(MetalSplashPrefab);
            glassSplashPool = new GameObjPool(GlassSplashPrefab);
            leavesSplashPool = new GameObjPool(LeavesSplashPrefab);
            shotgunGroundSplashPool = new GameObjPool(ShotgunGroundSplashPrefab);
            shotgunWoodSplashPool = new GameObjPool(ShotgunWoodSplashPrefab);
            shotgunStoneSplashPool = new GameObjPool(ShotgunStoneSplashPrefab);
            shotgunTargetSplashPool = new GameObjPool(ShotgunTargetSplashPrefab);
            shotgunTreeSplashPool = new GameObjPool(ShotgunTreesSplashPrefab);
            shotgunRockSplashPool = new GameObjPool(ShotgunRockSplashPrefab);
            shotgunMetalSplashPool = new GameObjPool(ShotgunMetalSplashPrefab);
            shotgunGlassSplashPool = new GameObjPool(ShotgunGlassSplashPrefab);
        }

        void OnDestroy()
        {
            if (INSTANCE == this)
            {
                INSTANCE = null;
            }
        }

        /// <summary>
        /// Dispatches on the given tag. The splash and the decal come from the Basic pools with
        /// BaseDecalScale when decalType is Basic, and from the pellet pools with pelletDecalScale
        /// otherwise. blockSplash suppresses only the splash, so the decal is still placed.
        /// </summary>
        void GetDecal (string tag, RaycastHit hit, DecalType decalType, bool blockSplash = false)
        {
            bool isBasic = decalType == DecalType.Basic;
            switch (tag)
            {
                case "Ground":
                    if (!blockSplash) SplashHit(hit, isBasic ? groundSplashPool : shotgunGroundSplashPool, GroundSplashEmitTime);
                    // Random.Range with int arguments excludes the upper bound, so with three
                    // Ground prefabs the index is 0, 1 or 2.
                    StartCoroutine(DecalHit(hit,isBasic? BaseDecalScale:pelletDecalScale, groundDecalPool[Random.Range(0, groundDecalPool.Count)]));
                    break;
                case "Wood":
                    if (!blockSplash) SplashHit(hit, isBasic ? woodSplashPool : shotgunWoodSplashPool, WoodSplashEmitTime);
                    StartCoroutine(DecalHit(hit, isBasic ? BaseDecalScale : pelletDecalScale, woodDecalPool[Random.Range(0, woodDecalPool.Count)]));
                    break;
                case "Target":
                    if (!blockSplash) SplashHit(hit, isBasic ? targetSplashPool : shotgunTargetSplashPool, TargetSplashEmitTime);
                    StartCoroutine(DecalHit(hit, isBasic ? BaseDecalScale : pelletDecalScale, targetDecalPool[Random.Range(0, targetDecalPool.Count)]));
                    break;
                case "Stone":
                    if (!blockSplash) SplashHit(hit, isBasic ? stoneSplashPool : shotgunStoneSplashPool, baseSplashEmitTime);
                    StartCoroutine(DecalHit(hit, isBasic ? BaseDecalScale : pelletDecalScale, stoneDecalPool[Random.Range(0, stoneDecalPool.Count)]));
                    break;
                case "Metal":
                    if (!blockSplash) SplashHit(hit, isBasic ? metalSplashPool : shotgunMetalSplashPool, baseSplashEmitTime);
                    StartCoroutine(DecalHit(hit, isBasic ? BaseDecalScale : pelletDecalScale, metalDecalPool[Random.Range(0, metalDecalPool.Count)]));
                    break;
                case "Glass":
                    if (!blockSplash) SplashHit(hit, isBasic ? glassSplashPool : shotgunGlassSplashPool, baseSplashEmitTime);
                    StartCoroutine(DecalHit(hit, isBasic ? BaseDecalScale : pelletDecalScale, glassDecalPool[Random.Range(0, glassDecalPool.Count)]));
                    break;
                // Tree, Leaves and Rock get a splash only, so with blockSplash set they show
                // nothing at all.
                case "Tree":
                    if (!blockSplash) SplashHit(hit, isBasic ? treeSplashPool : shotgunTreeSplashPool, WoodSplashEmitTime);
                    break;
                case "Leaves":
                    if (!blockSplash) SplashHit(hit, leavesSplashPool, leavesSplashEmitTime);
                    break;
                case "Rock":
                    if (!blockSplash) SplashHit(hit, isBasic ? rockSplashPool : shotgunRockSplashPool, baseSplashEmitTime);
                    break;
                // Any other tag, including an untagged collider, logs a warning naming the
                // collider and shows nothing.
                default:
                    Debug.LogWarning("The " + hit.collider.name + " has no tag set");
                    break;
            }
        }

        void SplashHit (RaycastHit hit, GameObjPool splashPool, float SplashEmitTime)
        {
            GameObject splash = splashPool.GetObj(DecalsParent);

            splash.transform.position = hit.point;
            splash.transform.rotation = Quaternion.LookRotation(hit.normal);
            splash.SetActive(true);
            // After SplashEmitTime seconds the splash is only deactivated. It stays under
            // DecalsParent at the hit point.
            LeanTween.delayedCall(SplashEmitTime, () => { splash.SetActive(false); });
        }
        
        /// <summary>
        /// Runs through StartCoroutine on this component, so it stops if this GameObject is
        /// deactivated or destroyed, and the decal is then left active.
        /// </summary>
        IEnumerator DecalHit (RaycastHit hit, Vector3 scale, GameObjPool decalsPool)
        {
            GameObject hitMark = decalsPool.GetObj(DecalsParent);
            // Scale is set while the decal is still under DecalsParent. SetParent keeps the world
            // transform, so the decal keeps that size on the collider and then moves with it.
            hitMark.transform.localScale = scale;
            hitMark.transform.SetParent(hit.collider.transform);

            // The 0.01 offset along the normal lifts the decal off the surface so it does not
            // z-fight with it.
            hitMark.transform.position = hit.point + (hit.normal * .01f);
            hitMark.transform.rotation = Quaternion.LookRotation(hit.normal);
            hitMark.SetActive(true);
            // Decals last 40 seconds and are then only deactivated, remaining children of the hit
            // collider.
            yield return new WaitForSeconds(40);

            hitMark.SetActive(false);
        }

        void SetDecalsPool(GameObject[] decalsPrefabs, ref List<GameObjPool> decalsPool)
        {
            decalsPool = new List<GameObjPool>();
            for (int i = 0; i < decalsPrefabs.Length; i++)
            {
                GameObjPool newPool = new GameObjPool(decalsPrefabs[i]);
                decalsPool.Add(newPool);
            }
        }

        /// <summary>
        /// Needs an awake HitDecals, because INSTANCE is null before the first Awake and after that
        /// instance is destroyed.
        /// </summary>
        public static void HIT_DECAL (string tag, RaycastHit hit, DecalType decalType, bool blockSplash = false)
        {
            INSTANCE.GetDecal(tag, hit, decalType, blockSplash);
        }
    }
}
