/*
 * Controls a pop-up close-quarters target that is either enemy or hostage, moved through an
 * animator bool named by paramName. isTargetHited gates hits: Awake and TargetReset set it so
 * stray shots are ignored, GameInit clears it for a round, and the first hit sets it again,
 * reports the target and sets the bool false. GameInit also picks the role, points and material,
 * either fixed from the inspector or at random.
 */
using Helpers;
using UnityEngine;
using FMODUnity;

namespace Shooting
{
    public class KillhouseTarget : HitAbsorb
    {
        public int laserGroup;

        [HideInInspector] public bool isHostage;
        [HideInInspector] public float points;
        [SerializeField] private Material enemyMaterial;
        [SerializeField] private Material hostageMaterial;
        [SerializeField] private bool isHostageOnStart = false;

        string paramName = "TargetBottom";
        string targetUpPath = @"event:/CQB/Interactive/CQBTargetUP";
        string targetHitedPath = @"event:/CQB/Interactive/CQBTarget";
        Renderer targetRenderer;
        Material baseMaterial;

        SetAnimatorParam setTargetAnimatorParam;

        bool isTargetHited;

        private void Awake()
        {
            targetRenderer = GetComponent<Renderer>();
            baseMaterial = targetRenderer.material;
            setTargetAnimatorParam = GetComponent<SetAnimatorParam>();
            setTargetAnimatorParam.ParamName = paramName;
            setTargetAnimatorParam.SetBool(false);
            isTargetHited = true;
        }

        public void GameInit(bool randomTargets, int enemyTargetChance, float enemyHitedPoints, float hostageHitedPoints)
        {
            // Sets the animator bool false before the round; ActiveTarget(true) later sets it true
            // and plays the up sound.
            setTargetAnimatorParam.SetBool(false);
            isTargetHited = false;

            //If we want random targets every start, target will be hostage if achance is higher than desired enemy chance.
            //Useful for multiple targets.
            if (!randomTargets)
            {
                isHostage = isHostageOnStart;
                points = isHostage ? hostageHitedPoints : enemyHitedPoints;
                // A fixed target keeps its own material whatever role it has.
                targetRenderer.material = baseMaterial;
           
            }
            else
            {
                // Random.Range with ints returns 0 to 99, so with enemyTargetChance 70 the values
                // 71 to 99 make a hostage, 29 cases in 100.
                var isHostageRandom = Random.Range(0, 100);
                isHostage = isHostageRandom > enemyTargetChance ? true : false;
                if (isHostage)
                {
                    points = hostageHitedPoints;
                    targetRenderer.material = hostageMaterial;
                }
                else
                {
                    points = enemyHitedPoints;
                    targetRenderer.material = enemyMaterial;
                }
            }

           
        }

        public void ActiveTarget(bool active)
        {
            // Only the true case plays the up sound; setting it false is silent.
            if (active)
                RuntimeManager.PlayOneShotAttached(targetUpPath, gameObject);

            setTargetAnimatorParam.SetBool(active);
        }

        public void TargetReset()
        {
            targetRenderer.material = baseMaterial;
            setTargetAnimatorParam.SetBool(false);
            isTargetHited = true;
        }

        public override void AbsorbAHit(RaycastHit hit, Gun shotFrom)
        {
            if (isTargetHited)
                return;

            // Set first, so a second shot arriving before the target drops scores nothing.
            isTargetHited = true;

            //1 is hostage, 0 enemy
            RuntimeManager.PlayOneShotAttached(targetHitedPath, "CQBTarget", isHostage ? 1 : 0, gameObject);

            ManageEvents.KillhouseHitEvent.Invoke(this);

            setTargetAnimatorParam.SetBool(false);

            shotFrom.HitSomeTarget();
        }
    }
}
