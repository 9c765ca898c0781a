/*
 * Drives one bandit enemy: it wanders near its spawn point, chases the player along paths from the
 * Seeker, and picks a ranged or a lunging melee attack by distance. Update refreshes detection and
 * line of sight, feeds the animator, and starts one attack coroutine while canAttack is set.
 * FixedUpdate applies the steering forces. The flags isAttacking, isRetreating, isWaiting and
 * isChasing are shared by the coroutines and FixedUpdate, and they decide whether path following,
 * wandering or nothing runs. Paths come from UpdatePath, which repeats every half second once the
 * player is first detected, and land in OnPathComplete.
 */
using System.Collections;
using UnityEngine;
using Pathfinding;

public class BanditEnemyAI : MonoBehaviour
{

    [Header("State Bools")]
    [SerializeField] private bool isAttacking;
    [SerializeField] private bool reachedEndOfPath;
    [SerializeField] private bool playerVisibility;
    [SerializeField] private bool unlockRotaterParent;
    [SerializeField] private bool isMoving;
    [SerializeField] private bool playerLOS;
    [SerializeField] private bool playerInDetection;
    [SerializeField] private bool debugButton;
    [SerializeField] private bool isWaiting;
    [SerializeField] private bool isChasing;
    /// <summary>
    /// Only the ranged Attack coroutine sets this. While it is true, FixedUpdate skips path
    /// following so the retreat impulse is not fought.
    /// </summary>
    bool isRetreating;

    [Header("Pathfinding Variables")]
    public Transform target;

    Path path;
    /// <summary>
    /// Index into path.vectorPath. It is reset to 0 on each new path and advanced in FixedUpdate
    /// when the body gets close to the current waypoint.
    /// </summary>
    int currentWaypoint;
    Seeker seeker;

    [SerializeField] private bool canAttack = true;

    /// <summary>
    /// This is multiplied by Time.deltaTime inside FixedUpdate, where that equals the fixed step.
    /// At 0.02 s the force per step is 230000 * 0.02 = 4600.
    /// </summary>
    public float speed = 230000f;
    [SerializeField] private float nextWaypointDistance = 0.5f;
    /// <summary>
    /// Detection starts inside alertRadius with line of sight and ends only beyond memoryRadius.
    /// Between 4 and 7 units the previous state holds.
    /// </summary>
    [SerializeField] private float alertRadius = 4f;
    [SerializeField] private float memoryRadius = 7f;

    Rigidbody2D rb2d;

    Vector2 direction;
    public Vector2 force;
    public Transform enemyGFX;

    GameObject player;
    LayerMask colliderLayerMask;

    [Header("Attack Long Variables")]
    public float attackRange = 1.5f;
    public float attackTime = 1f;
    public float attackCoolDown = 3f;
    

    [Header("Attack Short Variables")]
    [SerializeField] private int E_attackDamage = 2;
    [SerializeField] private float E_force = 150f;
    
    [SerializeField] private float attackForceClose = 200f;
    [SerializeField] private float attackRangeClose = 0.75f;
    /// <summary>
    /// Delay between the lunge and the hit check. CloseAttack then waits attackTime minus this, so
    /// the whole attack phase lasts attackTime.
    /// </summary>
    private float attackTTPClose = 0.11f;
    public float e_KnockTime = 0.1f;
    [SerializeField] private float attackCoolDownClose = 1f;
    private float hitboxSize = 0.2f;
    [SerializeField] private Transform E_attackPoint;
    [SerializeField] private Animator enemyAnimator;
    Vector2 attackDir;
    [SerializeField] LayerMask E_playerLayers;

    [Header("Wander Parameters")]
    public float circleRadius = 0.25f;
    public float waitTimeMin = 1f;
    public float waitTimeMax = 3f;
    private float obstacleAvoidanceDistance = 0.5f;
    private float avoidanceDistance = 0.5f;
    private float enemyAvoidanceRadius = 0.5f;
    public float circleDistance = 1.75f;
    [SerializeField] private float retreatForceMagnitude = 300f;
    [SerializeField] private float retreatTime = 2f;
    private Vector2 circleCenter;
    private Vector2 targetPosition;
    private Vector2 previousDirection;
    private Vector2 currentPosition;
    /// <summary>
    /// Counts starts of the repeating UpdatePath call. It stays at 1 after the first detection, so
    /// the call is scheduled only once.
    /// </summary>
    int i;

    /// <summary>
    /// Set to 1 in Start. FixedUpdate moves the body only while it equals 1.
    /// </summary>
    int attackVariant;
    public float enemyAvoidanceForce;

    [SerializeField] GameObject bulletPrefab;
    /// <summary>
    /// Neighbours on this layer are steered away from during path following.
    /// </summary>
    LayerMask enemyLayers;

    private void Awake()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        target = player.GetComponent<Transform>();
    }

    private void Start()
    {
        // Child index 1 is expected to be the rotating attack parent, with the hit point as its
        // first child. Both attacks also read EnemyHitParent and the arrow rotation from child 1.
        E_attackPoint = transform.GetChild(1).GetChild(0);
        enemyGFX = GetComponentInChildren<Transform>();
        seeker = GetComponent<Seeker>();
        rb2d = GetComponent<Rigidbody2D>();
        enemyAnimator = enemyGFX.GetComponentInChildren<Animator>();
        E_playerLayers = LayerMask.GetMask("Player");
        colliderLayerMask = LayerMask.GetMask("Colliders");
        enemyLayers = LayerMask.GetMask("Combat C");
        attackVariant = 1;

        // The spawn position becomes the fixed centre for every later wander target.
        circleCenter = transform.position;
        targetPosition = GetRandomPositionInCircle();

    }

    private void DetectPlayer()
    {
        float distToPlayer = Vector2.Distance(enemyGFX.position, player.transform.position);

        // playerLOS here is last frame's value, because Update computes line of sight after
        // calling DetectPlayer.
        if (distToPlayer < alertRadius && playerLOS)
        {
            playerInDetection = true;
        }

        if (distToPlayer > memoryRadius)
        {
            playerInDetection = false;
        }

        if (player.GetComponent<PlayerCombatDynamic>().isVisible && playerLOS && playerInDetection)
        {
            // This guard makes InvokeRepeating run only on the first detection, so path requests
            // never stack.
            if (i < 1)
            {
                i++;
                InvokeRepeating("UpdatePath", 0f, 0.5f);
            }
            isChasing = true;
            target = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
        }

        else if (!player.GetComponent<PlayerCombatDynamic>().isVisible || !playerInDetection)
        {
            target = null;
        }


    }

    public void UpdatePath()
    {

        if (!player.GetComponent<PlayerCombatDynamic>().isVisible || !playerInDetection)
        {
            return;
        }

        // Waiting for IsDone avoids overlapping requests. A busy seeker just skips this tick, and
        // the next try comes 0.5 s later.
        if (seeker.IsDone())
        {
            seeker.StartPath(rb2d.position, player.transform.position, OnPathComplete);
        }
    }

    void OnPathComplete(Path p)
    {
        // A failed path is ignored, so the body keeps following the previous one.
        if (!p.error)
        {
            path = p;
            currentWaypoint = 0;
        }
    }

    private void FixedUpdate()
    {
        
        if (attackVariant == 1)
        {

            if (!isAttacking && !isRetreating && path != null)
            {
                // Past the last waypoint no force is applied, and the body just coasts.
                if (currentWaypoint >= path.vectorPath.Count)
                {
                    return;
                }

                Vector2 nextWaypoint = (Vector2)path.vectorPath[currentWaypoint];
                Vector2 nextpointWithObstacleAvoid = nextWaypoint;

                // Test raycasts for obstacles
                RaycastHit2D hit = Physics2D.Raycast(rb2d.position, nextWaypoint - rb2d.position, obstacleAvoidanceDistance, colliderLayerMask);
                // When a wall lies within 0.5 units toward the waypoint, the aim point becomes a
                // spot 0.5 units behind the body, away from the waypoint. This reverses the push
                // for this step.
                if (hit.collider != null)
                {
                    Vector2 avoidDirection = (rb2d.position - nextWaypoint).normalized;
                    nextpointWithObstacleAvoid = rb2d.position + avoidDirection * avoidanceDistance;
                }
                else
                {
                    Vector2 avoidanceVector = Vector2.zero;

                    Collider2D[] nearbyEnemies = Physics2D.OverlapCircleAll(rb2d.position, enemyAvoidanceRadius, enemyLayers);

                    foreach (Collider2D enemyCollider in nearbyEnemies)
                    {
                        if (enemyCollider != GetComponent<Collider2D>())
                        {
                            Vector2 avoidanceDirection = ((Vector2)enemyCollider.transform.position - rb2d.position).normalized;
                            // This local shadows the field of the same name and holds the distance
                            // to the neighbour.
                            float avoidanceDistance = Vector2.Distance(rb2d.position, enemyCollider.transform.position);

                            if (avoidanceDistance < enemyAvoidanceRadius)
                            {
                                // Strength falls off linearly. With radius 0.5, a neighbour at 0.2
                                // gives (0.5 - 0.2) / 0.5 = 0.6, so the push is 0.6 *
                                // enemyAvoidanceForce away from it. At 0.5 or more it adds
                                // nothing.
                                float avoidanceStrength = (enemyAvoidanceRadius - avoidanceDistance) / enemyAvoidanceRadius;
                                Vector2 avoidanceForce = -avoidanceDirection * avoidanceStrength * enemyAvoidanceForce;

                                avoidanceVector += avoidanceForce;
                            }
                        }
                    }

                    // The summed repulsion shifts the aim point instead of being applied as a
                    // separate force.
                    nextpointWithObstacleAvoid += avoidanceVector;
                }

                {
                    // Normalising keeps the force size independent of how far away the aim point
                    // is.
                    Vector2 dir = (nextpointWithObstacleAvoid - rb2d.position).normalized * speed * Time.deltaTime;
                    rb2d.AddForce(dir);

                    // Progress is measured against the raw waypoint, not the shifted aim point.
                    if (Vector2.Distance(rb2d.position, path.vectorPath[currentWaypoint]) < nextWaypointDistance)
                    {
                        currentWaypoint++;
                    }
                }

            }

            else
            {
                // While pausing at a wander point, nothing pushes the body.
                if (isWaiting)
                {
                    return;
                }
                else if (!isChasing)
                {
                    // Nothing in this class clears isChasing, so wandering stops after the first
                    // detection.
                    WanderMode();
                }

            }


        }
    }

    IEnumerator Attack()
    {
        Debug.Log("Attack Long Enum");
        isMoving = false;
        // StartCoroutine runs up to the first yield at once. canAttack is therefore false before
        // Update's next check, and a second attack cannot start.
        canAttack = false;
        isAttacking = true;
        isRetreating = false;

        enemyGFX.GetChild(0).GetComponent<Animator>().SetTrigger("Attack");
        transform.GetChild(1).GetComponent<EnemyHitParent>().unLockRotater = false;

        attackDir = (player.transform.position - enemyGFX.position).normalized;

        // The arrow takes child 1's rotation. EnemyProjectile flies along its right axis, so the
        // aim comes from that rotation, not from attackDir.
        GameObject arrow = Instantiate(bulletPrefab, enemyGFX.position, transform.GetChild(1).rotation);
        // This transform is handed over as the knockback source when the arrow hits.
        arrow.GetComponent<EnemyProjectile>().TakeArrowInfoENEMY(transform);
        
        yield return new WaitForSeconds(attackTime);

        // With the defaults the timeline is 1 s of attack, 2 s of retreat and 3 s of cooldown, so
        // canAttack returns 6 s after the start.
        isRetreating = true;
        isAttacking = false;
        transform.GetChild(1).GetComponent<EnemyHitParent>().unLockRotater = true;
        Vector2 retreatForce = -attackDir * retreatForceMagnitude;
        // The impulse points opposite the attack direction and pushes the bandit away from the
        // player.
        rb2d.AddForce(retreatForce, ForceMode2D.Impulse);

        yield return new WaitForSeconds(retreatTime);
        isRetreating = false;

        rb2d.velocity = Vector2.zero; // Stop the retreat force
        rb2d.angularVelocity = 0f; // Stop any rotational force

        yield return new WaitForSeconds(attackCoolDown);
        canAttack = true;
        isMoving = true;
    }

    IEnumerator CloseAttack()
    {
        isMoving = false;
        canAttack = false;
        isAttacking = true;

        enemyGFX.GetChild(0).GetComponent<Animator>().SetTrigger("Attack");
        transform.GetChild(1).GetComponent<EnemyHitParent>().unLockRotater = false;

        attackDir = (player.transform.position - enemyGFX.position).normalized;
        // This local shadows the public field force.
        Vector2 force = attackDir * attackForceClose;

        rb2d.AddForce(force, ForceMode2D.Impulse);
        yield return new WaitForSeconds(attackTTPClose);
        // The hit check runs 0.11 s into the lunge. With the defaults the attack phase ends at 1 s
        // and the next attack is allowed at 2 s.
        Attack(E_attackDamage,E_force,hitboxSize,E_playerLayers, E_attackPoint, enemyGFX, e_KnockTime);
        yield return new WaitForSeconds(attackTime - attackTTPClose);

        isAttacking = false;
        transform.GetChild(1).GetComponent<EnemyHitParent>().unLockRotater = true;

        yield return new WaitForSeconds(attackCoolDownClose);
        canAttack = true;
        isMoving = true;
    }

    /// <summary>
    /// The parameters shadow the fields of the same names. Hits are found with a circle of radius
    /// hitboxSize around the attack point, on the player layers.
    /// </summary>
    void Attack(int E_attackDamage, float E_force, float hitboxSize, LayerMask E_playerLayers, Transform E_attackPoint, Transform entity, float e_KnockTime)
    {
        Collider2D[] hitPlayers = Physics2D.OverlapCircleAll(E_attackPoint.position, hitboxSize, E_playerLayers);
        

        foreach (Collider2D player in hitPlayers)
        {
            // The collider name decides the outcome. "Player" takes damage plus knockback from
            // entity, and "AttackDetector" grants the player a dodge buff through its parent. Any
            // other name is ignored.
            if(player.name == "Player")
            {
                player.GetComponent<PlayerCombatDynamic>().TakeDamagePLAYER(E_attackDamage);
                player.GetComponent<PlayerCombatDynamic>().TakeKnockBackPLAYER(E_force, entity, e_KnockTime);
            }

            else if (player.name == "AttackDetector")
            {
                Debug.Log("We hit attackdetector " + player.name);
                player.GetComponentInParent<PlayerCombatDynamic>().TakeDodgeBuff();
            }

        }



    }

    void Update()
    {

        DetectPlayer();
        // Computed after DetectPlayer, so it serves next frame's detection and the attack check
        // below.
        playerLOS = CheckLOS(enemyGFX, player.transform, colliderLayerMask);

        //---------------------------------------------------------

        if (Input.GetKeyDown(KeyCode.N))
        {
            // N and M switch the gizmo drawing in OnDrawGizmosSelected on and off.
            debugButton = true;
        }
        
        if (Input.GetKeyDown(KeyCode.M))
        {
            debugButton = false;
        }

        //---------------------------------------------------------

        enemyAnimator.SetFloat("Blend", rb2d.velocity.normalized.x);
        // Speed gets the squared velocity magnitude.
        enemyAnimator.SetFloat("Speed", rb2d.velocity.sqrMagnitude);
        // previousDirection is updated only in WanderMode, so while chasing this holds the last
        // wander value.
        enemyAnimator.SetFloat("PreviousDir", previousDirection.x);

        float distance;
        if(canAttack && player.GetComponent<PlayerCombatDynamic>().isVisible && playerLOS)
        {
            distance = Vector2.Distance(enemyGFX.position, player.transform.position);

            // From 0.75 to 1.5 units the ranged attack starts, and under 0.75 the lunge starts. At
            // exactly 0.75 the first branch wins. Beyond 1.5 no attack starts.
            if (distance <= attackRange && distance >= attackRangeClose)
            {
                StartCoroutine(Attack());

            }

            else if (distance <= attackRangeClose)
            {
                StartCoroutine(CloseAttack());

            }
        }
        

        
    }

    public bool CheckLOS(Transform origin, Transform target, LayerMask colliderLayerMask)
    {
        Vector2 direction = (target.position - origin.position).normalized;
        float distance = Vector2.Distance(origin.position, target.position);

        // Only the Colliders layer blocks sight. The method returns true when nothing on it lies
        // between the two points.
        RaycastHit2D hit = Physics2D.Raycast(origin.position, direction, distance, colliderLayerMask);

        if(hit.collider != null)
        {
            return false;
        } else
        {
            return true;
        }

    }

    private void OnDrawGizmosSelected()
    {
        // Gizmos are drawn only after N has set debugButton.
        if (debugButton)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(enemyGFX.transform.position, attackRange);

            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(E_attackPoint.transform.position, hitboxSize);

            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(enemyGFX.transform.position, attackRangeClose);

            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(enemyGFX.transform.position, alertRadius);

            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(enemyGFX.transform.position, memoryRadius);

            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(targetPosition, 0.125f);
            Debug.DrawLine(currentPosition, targetPosition, Color.cyan);

            if (playerLOS && player.GetComponent<PlayerCombatDynamic>().isVisible)
            {
                Debug.DrawLine(enemyGFX.transform.position, player.transform.position, Color.magenta);
            }
        }

        
    }

    private void WanderMode()
    {
        currentPosition = transform.position;

        // Within 0.1 units the wait starts, and isWaiting is set at once so later FixedUpdates
        // return early. This step still applies its push.
        if (Vector2.Distance(currentPosition, targetPosition) < 0.1f)
        {
            StartCoroutine(WaitAtWanderPoint());
        }

        previousDirection = rb2d.velocity.normalized;
        Vector2 direction = (targetPosition - currentPosition).normalized;
        rb2d.AddForce(direction * speed * Time.deltaTime);
    }

    IEnumerator WaitAtWanderPoint()
    {
        isWaiting = true;
        // The float overload of Random.Range gives a pause between 1 and 3 seconds.
        float waitTime = Random.Range(waitTimeMin, waitTimeMax);
        yield return new WaitForSeconds(waitTime);
        isWaiting = false;
        targetPosition = GetRandomPositionInCircle();
    }

    private Vector2 GetRandomPositionInCircle()
    {
        // For example, angle π/2 gives cos 0 and sin 1, so the target is (cx, cy + 0.25).
        float angle = Random.Range(0f, 2f * Mathf.PI);
        float px = circleCenter.x + circleRadius * Mathf.Cos(angle);
        float py = circleCenter.y + circleRadius * Mathf.Sin(angle);

        return new Vector2(px, py);
    }

}
