/*
 * Moves a spawned projectile and resolves what it hits. The spawner calls TakeArrowInfo right
 * after Instantiate, before Unity runs Start, so Start reads the speed already set and launches
 * the body along the object's local right axis. OnTriggerEnter2D then damages and pushes any Enemy
 * or crate it touches, and destroys the arrow on enemy, wall-tagged or crate contact.
 */
using UnityEngine;
using UnityEngine.PlayerLoop;

public class CorvoArrow : MonoBehaviour
{
    private int arrowDamage;
    private float arrowSpeed;
    private LayerMask enemyLayers;
    public Rigidbody2D rb2d;
    private float arrowKnockBack;
    public Transform arrowTransform;
    private int hitCount;

    // Start is called before the first frame update
    void Start()
    {
        arrowTransform = GetComponent<Transform>();
        // transform.right follows the spawn rotation, so the arrow flies where the weapon pointed;
        // for example, speed 2 at a rotation of 90 degrees gives a velocity of (0, 2).
        rb2d.velocity = transform.right * arrowSpeed;
    }
    void Update()
    {

    }
    void OnTriggerEnter2D(Collider2D enemysRanged)
    {
        Enemy enemyCorvo = enemysRanged.GetComponent<Enemy>();
        if (enemyCorvo != null)
        {
            enemyCorvo.TakeDamage(arrowDamage);
            // Knockback is measured from the arrow's own position, so the enemy is pushed away
            // from the point of impact.
            enemyCorvo.TakeKnockBack(arrowKnockBack, arrowTransform);
            hitCount += 1;
            Debug.Log("hit 1");
            // hitCount is 1 after the first enemy hit, so this check passes and the arrow is
            // destroyed on that hit.
            if (hitCount < 2)
            {
                Destroy(gameObject);
                Debug.Log("hit 2");
            }
        }
        // Destroy takes effect at the end of the frame, so the later tag checks in this call still
        // run on the same collider.
        if (enemysRanged.gameObject.CompareTag("Colliders"))
        {
            Destroy(gameObject);
        }
        if (enemysRanged.gameObject.CompareTag("AttackDetector")) //we hit a crate
        {
            Debug.Log("hit 4" + enemysRanged.name);
            // Every AttackDetector-tagged collider is expected to carry a DestructableElement
            // here.
            enemysRanged.GetComponent<DestructableElement>().TakeDamage(arrowDamage);
            enemysRanged.GetComponent<DestructableElement>().TakeKnockBack(arrowKnockBack, arrowTransform);

            Destroy(gameObject);
        }
    }
    public void TakeArrowInfo(float arrowVelocityTaken, LayerMask enemyLayersTaken, int arrowHurt, float arrowKnockForce)
    {
        arrowSpeed = arrowVelocityTaken;
        enemyLayers = enemyLayersTaken;
        arrowDamage = arrowHurt;
        arrowKnockBack = arrowKnockForce;
    }
}
