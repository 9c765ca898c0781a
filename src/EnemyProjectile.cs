/*
 * Moves an enemy arrow in a straight line and resolves what it touches. A PlayerCombatDynamic
 * takes damage and knockback. An object tagged "Colliders" only stops the arrow. An object tagged
 * "AttackDetector" has its DestructableElement damaged and pushed. Each of these destroys the
 * arrow. The spawning bandit passes in its transform as the knockback source.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EnemyProjectile : MonoBehaviour
{
    private int arrowDamage = 1;
    private float arrowSpeed = 2.5f;
    LayerMask playerLayers;
    private float arrowKnockBack = 200f;
    public Rigidbody2D rb2d;
    public Transform arrowTransform;
    private float knockTime = 1f;

    [SerializeField] private Transform enemyBandit;

    private int i;

    void Start()
    {
        arrowTransform = GetComponent<Transform>();
        // Velocity is set once along the local right axis at 2.5, so the spawn rotation decides
        // the whole flight.
        rb2d.velocity = transform.right * arrowSpeed;
        playerLayers = LayerMask.GetMask("Player");
    }

    void Update()
    {
    }

    private void OnTriggerEnter2D(Collider2D playersRanged)
    {
        PlayerCombatDynamic player = playersRanged.GetComponent<PlayerCombatDynamic>();

            // Destroy takes effect at the end of the frame, so the tag checks below still run for
            // the same collider.
            if (player != null)
            {
                player.TakeDamagePLAYER(arrowDamage);
                player.TakeKnockBackPLAYER(arrowKnockBack, enemyBandit, knockTime);
            Debug.Log("hit 1ENEMY " + playersRanged.name);
            Destroy(gameObject);
            }

        if (playersRanged.gameObject.CompareTag("Colliders"))
        {
            Destroy(gameObject);
        }

        if (playersRanged.gameObject.CompareTag("AttackDetector"))
        {
            Debug.Log("hit 4"+ playersRanged.name);
            playersRanged.GetComponent<DestructableElement>().TakeDamage(arrowDamage);
            playersRanged.GetComponent<DestructableElement>().TakeKnockBack(arrowKnockBack, enemyBandit);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The spawner calls this right after Instantiate, so the knockback source is set before any
    /// trigger.
    /// </summary>
    public void TakeArrowInfoENEMY(Transform enemyBanditPASSED)
    {
        enemyBandit = enemyBanditPASSED;
    }


}
