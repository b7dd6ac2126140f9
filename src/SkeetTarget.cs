/*
 * Drives one clay disc. ShootDisc places it at the launcher, launches it forward and stores the
 * hit callback. On the first hit, CrushDisk spawns a pooled broken disc, pushes this disc, hides
 * its mesh and reports mode and type. It then shrinks the fragments, hides them after 2.5 s, and
 * deactivates the disc with a sound after 0.15 s. Touching terrain deactivates the disc without
 * reporting.
 */
using UnityEngine;
using FMODUnity;
using Controllers;

public class SkeetTarget : MonoBehaviour
{
    [SerializeField] private Rigidbody rigid;
    [SerializeField] private MeshRenderer mesh;
    [SerializeField] private Transform trans;

    public GameObject CrushedDisk;
    private GameObjPool discTargetDestroyed;

    public float range = 5f;
    public float expForce = 200f;

    private Transform destroyedParent;

    private bool isHit;

    private SkeetShootMode shootMode;
    private SkeetShootType shootType;
    private System.Action<SkeetShootMode, SkeetShootType> onTargetHit;

    private void Start()
    {
        // Needs SkeetGameController.INSTANCE to exist by Start; the fragment pool is also built
        // here.
        destroyedParent = SkeetGameController.INSTANCE.discsDestroyedParent;
        discTargetDestroyed = new GameObjPool(CrushedDisk);
    }

    private void OnEnable()
    {
        // Clearing the flag on enable lets a reused, reactivated disc be crushed again.
        isHit = false;
    }

    public void ShootDisc(Transform launcher, float speed, SkeetShootMode mode, SkeetShootType type, System.Action<SkeetShootMode, SkeetShootType> onHit)
    {
        shootMode = mode;
        shootType = type;
        onTargetHit = onHit;

        trans.position = launcher.position;
        trans.rotation = launcher.rotation;
        // The velocity points along the launcher's forward axis with magnitude speed. A speed of
        // 20 gives 20 units per second out of the launcher's front.
        rigid.velocity = launcher.TransformDirection(Vector3.forward * speed);
        // Clears any spin left from a previous flight.
        rigid.angularVelocity = Vector3.zero;
    }

    public void CrushDisk()
    {
        // Guards against several hits in the same flight causing duplicate fragments, callbacks or
        // sounds.
        if (isHit == false)
        {
            isHit = true;

            GameObject destroyedObj = discTargetDestroyed.GetObj(destroyedParent);
            ResetTransform(destroyedObj.transform);

            // The explosion is centred on the disc itself and acts on its own rigidbody within
            // range.
            rigid.AddExplosionForce(expForce, transform.position, range);
            mesh.enabled = false;

            onTargetHit?.Invoke(shootMode, shootType);

            foreach (Transform child in destroyedObj.transform)
            {
                if (child.GetComponent<Rigidbody>())
                {
                    // Each fragment rigidbody shrinks to 0.1 scale over 0.75 s, before the
                    // fragments are hidden at 2.5 s.
                    LeanTween.scale(child.gameObject, new Vector3(0.1f, 0.1f, 0.1f), 0.75f);
                }
            }

            LeanTween.delayedCall(2.5f, () =>
            {
                destroyedObj.SetActive(false);
            });

            // Deactivation and the destroy sound follow 0.15 s later through DestroyInvoke.
            Invoke("DestroyInvoke", 0.15f);
        }
    }

    private void DestroyInvoke()
    {
        RuntimeManager.PlayOneShot("event:/ShootingRange/Skeet/ClayDestroy", transform.position);
        gameObject.SetActive(false);
        // The mesh is re-enabled after deactivation so the disc is visible when it is reused.
        mesh.enabled = true;
    }

    private void ResetTransform(Transform parent)
    {
        // The fragment root takes this disc's scale and is moved to the origin while its children
        // are reset.
        parent.localScale = transform.localScale;
        parent.position = Vector3.zero;

        foreach (Transform child in parent)
        {
            if (child.GetComponent<Rigidbody>())
            {
                child.localScale = new Vector3(1f, 1f, 1f);
                // With the parent at the origin, a world position of zero is also local zero.
                // Moving the parent to the disc afterwards brings every fragment to the disc's
                // position.
                child.position = Vector3.zero;
                child.rotation = Quaternion.Euler(Vector3.zero);
                child.GetComponent<Rigidbody>().velocity = Vector3.zero;
            }
        }

        parent.position = transform.position;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only a Terrain component counts here, and no hit is reported, so a missed disc adds
        // nothing to destroyed counts.
        if (collision.gameObject.GetComponent<Terrain>())
        {
            gameObject.SetActive(false);
            mesh.enabled = true;
        }
    }
}
