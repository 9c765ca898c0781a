using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Enemy that wanders around its spawn point, chases the player once detected and visible, and
/// picks one of two movement styles at spawn (see attackVariant in FixedUpdate).
/// </summary>
public class EnemyAI : MonoBehaviour
{
    //EnemyVariables
    [Header("State Bools")]
    [SerializeField] private bool canAttack = true;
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
    private bool isRetreating;
    [Header("Pathfinding Variables")]
    public Transform target;
    /// <summary>
    /// Scaled by Time.deltaTime in FixedUpdate, so the applied force is about speed * 0.02 at the
    /// default fixed step, e.g. 230000 gives roughly 4600 per step.
    /// </summary>
    public float speed = 230000f;
    [SerializeField] private float nextWaypointDistance = 0.5f;
    [SerializeField] private float alertRadius = 4;
    /// <summary>
    /// Detection latches on inside alertRadius with line of sight and is only dropped beyond
    /// memoryRadius, so between 4 and 7 units the enemy keeps chasing.
    /// </summary>
    [SerializeField] private float memoryRadius = 7;
    //Path Finding Variables
    private Path path;
    private int currentWaypoint = 0;
    private Seeker seeker;
    private Rigidbody2D rb2d;
    private Vector2 direction;
    public Vector2 force;
    public Transform enemyGFX;
    private GameObject player;
    private LayerMask colliderLayerMask;
    //Attack Variables Long
    [Header("Attack Long Variables")]
    public float attackForce = 5000f;
    public float attackRange = 1.5f;
    public float attackTime = 1f;
    public float attackCoolDown = 3f;
    [SerializeField] private float hitboxSize = 0.2f;
    [SerializeField] private Transform E_attackPoint;
    private Animator enemyAnimator;
    private Vector2 attackDir;
    [SerializeField] private LayerMask E_playerLayers;
    /// <summary>
    /// Delay before the long attack's hit check, and is subtracted from attackTime so the whole
    /// attack lasts attackTime.
    /// </summary>
    private float attackTTP = 0.2f; //Attack time to player.
    //AttackVariables Short
    [Header("Attack Short Variables")]
    [SerializeField] private int E_attackDamage = 2;
    [SerializeField] private float E_force = 30f;
    [SerializeField] private float attackForceClose = 2000f;
    [SerializeField] private float attackRangeClose = 0.75f;
    private float attackTTPClose = 0.11f; //Attack time to player.
    public float e_KnockTime = 0.1f;
    //Debugg varibles
    private Vector2 circleCenter;
    private Vector2 targetPosition;
    private Vector2 previousDirection;
    private Vector2 currentPosition;
    /// <summary>
    /// Guards InvokeRepeating in DetectPlayer so the repeating path update is started once per
    /// enemy.
    /// </summary>
    private int i;
    private int attackVariant;
    //Wander Parameters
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
    public float enemyAvoidanceForce;
    private LayerMask enemyLayers;
    void Awake()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        target = player.GetComponent<Transform>();
    }
    private void Start()
    {   
        E_attackPoint = transform.GetChild(1).GetChild(0); //Attack point set at distance in the editor.
        enemyGFX = GetComponentInChildren<Transform>(); //Used for animation.
        seeker = GetComponent<Seeker>(); //Used for pathfinding.
        rb2d = GetComponent<Rigidbody2D>(); //RigidBody in the enemyBase, not enemyGFX.
        enemyAnimator = enemyGFX.GetComponentInChildren<Animator>(); //Animator child of enemyGFX not enemyBase.  
        E_playerLayers = LayerMask.GetMask("Player");
        colliderLayerMask = LayerMask.GetMask("Colliders");
        enemyLayers = LayerMask.GetMask("Combat C");
        // Random.Range with ints excludes the upper bound, so the value is 1 to 4: 1 uses ray
        // steering, 2 to 4 use offset steering.
        attackVariant = Random.Range(1,5);
        Debug.Log(attackVariant);
        //Below is Idle Parameters.
        circleCenter = transform.position; // Initially, the current enemey position is the center of the circle
        targetPosition = GetRandomPositionInCircle();
    }
    /// <summary>
    /// Sets playerInDetection with hysteresis and clears target when the player is hidden or
    /// forgotten.
    /// </summary>
    private void DetectPlayer()
    {
        float distanceToPlayer = Vector2.Distance(enemyGFX.position, player.transform.position);

        if (distanceToPlayer < alertRadius && playerLOS)
        {
            playerInDetection = true;
        }

        if (distanceToPlayer > memoryRadius)
        {
            playerInDetection = false;
        }

        // Uses the playerLOS from the previous Update, since Update calls this before refreshing
        // it.
        if (player.GetComponent<PlayerCombatDynamic>().isVisible && playerLOS && playerInDetection)
        {
            if (i < 1)
            {
                i += 1;
                // Once started, UpdatePath keeps running every 0.5 s; it returns early itself
                // while the player is hidden or out of detection.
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
        // Same visibility and detection checks as DetectPlayer, repeated because this runs on its
        // own timer.
        if (!player.GetComponent<PlayerCombatDynamic>().isVisible || !playerInDetection)
        {
            return; //If we don't see target don't start a path.
        }
        // Skipping while the seeker is busy avoids starting a new request over one still in
        // progress.
        if (seeker.IsDone()) //IF SEEKER IS NOT DOING ANY CALCULATIONS START PATH CREATION.
            seeker.StartPath(rb2d.position, player.transform.position, OnPathComplete);
    }
    private void OnPathComplete(Path p)
    {
        // A failed path keeps the previous path and waypoint index.
        if (!p.error) //if path has no errors
        {
            path = p;
            // Resetting here is required because the index refers to the old path's waypoints.
            currentWaypoint = 0; //Start at first waypoint when new path is created.
        }
    }
    private void FixedUpdate()
    {
        // Chase movement runs only while not attacking or retreating and once a path exists;
        // otherwise the enemy wanders unless waiting or chasing.
        if (attackVariant == 1)
        {
            if (isAttacking == false && isRetreating == false && path != null)
            {
                // Past the last waypoint the method returns, so the enemy stops pushing and
                // doesn't wander either.
                if (currentWaypoint >= path.vectorPath.Count) //Om enemyn är på "Slutpunkten" av sin väg sluta gör någonting.
                {
                    return;
                }
                // Diagonals at 45 degrees from the transform's up axis; normalizing gives unit
                // rays.
                Vector3 lft = transform.up - transform.right;  //Left
                Vector2 left = lft.normalized;
                Vector3 rgt = transform.up + transform.right; //Right
                Vector2 right = rgt.normalized;
                float raycastDistance = 0.25f;  // Adjust the distance as needed
                // Raycast for obstacle detection
                RaycastHit2D straightHit = Physics2D.Raycast(transform.position, direction, raycastDistance, enemyLayers);
                RaycastHit2D leftHit = Physics2D.Raycast(transform.position, left, raycastDistance, enemyLayers);
                RaycastHit2D rightHit = Physics2D.Raycast(transform.position, right, raycastDistance, enemyLayers);
                List<Vector2> detectedDirections = new List<Vector2>();
                if (straightHit.collider != null)
                {
                    detectedDirections.Add(direction);
                }
                if (leftHit.collider != null)
                {
                    detectedDirections.Add(left);
                }
                if (rightHit.collider != null)
                {
                    detectedDirections.Add(right);
                }
                // Calculate the desired direction and avoid obstacles
                Vector2 desiredDirection = Vector2.zero;
                // Steering is computed only when a ray hit something; otherwise desiredDirection
                // stays zero and the path direction is used.
                if (detectedDirections.Count > 0)
                {
                    foreach (var otherEnemy in Physics2D.OverlapCircleAll(transform.position, 2f, enemyLayers))
                    {
                        if (otherEnemy != GetComponent<Collider2D>()) // Exclude self-detection
                        {
                            Vector2 toOtherEnemy = (otherEnemy.transform.position - (Vector3)rb2d.position);
                            Vector2 toOtherEnemyDir = toOtherEnemy.normalized;

                            // Check if the other enemy is in front of this enemy
                            float dotProduct = Vector2.Dot(toOtherEnemyDir, direction);
                            // A dot above 0.5 means the other enemy is within about 60 degrees of
                            // the current heading.
                            if (dotProduct > 0.5f) // Enemy in front
                            {
                                Vector2 avoidanceDirection = Vector2.zero;
                                foreach (var otherDetectedDir in detectedDirections)
                                {
                                    // The detected direction rotated 90 degrees counterclockwise,
                                    // used to tell which side the other enemy is on.
                                    Vector2 perpendicular = new Vector2(-otherDetectedDir.y, otherDetectedDir.x);
                                    float perpendicularDotProduct = Vector2.Dot(toOtherEnemyDir, perpendicular);
                                    if (perpendicularDotProduct > 0.5f) // Slightly to the right
                                    {
                                        avoidanceDirection += otherDetectedDir; // Move in same direction as detected obstacle
                                    }
                                    else if (perpendicularDotProduct < -0.5f) // Slightly to the left
                                    {
                                        avoidanceDirection -= otherDetectedDir; // Move in opposite direction as detected obstacle
                                    }
                                }
                                desiredDirection += avoidanceDirection;
                            }
                        }
                    }

                    // Normalize leaves a zero vector as zero, so opposing contributions that
                    // cancel fall back to path following.
                    desiredDirection.Normalize();
                }

                // If no need to turn, follow the path
                if (desiredDirection != Vector2.zero)
                {
                    direction = desiredDirection;
                }
                else
                {
                    // Using the waypoint direction here also feeds the next frame's straight ray.
                    direction = (path.vectorPath[currentWaypoint] - (Vector3)rb2d.position).normalized;
                }
                Vector2 vector = direction * speed * Time.deltaTime;

                rb2d.AddForce(vector); //Forcef1 = mass * acceleration --> acceleration = Forcef1 / mass. Force camputed acceleration(ish).
                float distance = Vector2.Distance(rb2d.position, path.vectorPath[currentWaypoint]);
                // Advancing needs the body within 0.5 units of the waypoint; a larger value cuts
                // corners sooner.
                if (distance < nextWaypointDistance)
                {
                    currentWaypoint++;
                }
            }
            else if (isWaiting == false)
            {
                if (!isChasing)
                {
                    WanderMode();
                }
            }
        }
        else if (attackVariant == 2 || attackVariant == 3 || attackVariant == 4)
        {
            if (isAttacking == false && isRetreating == false && path != null)
            {
                if (currentWaypoint >= path.vectorPath.Count) //Om enemyn är på "Slutpunkten" av sin väg sluta gör någonting.
                {
                    return;
                }
                Vector2 pathDirection = ((Vector2)path.vectorPath[currentWaypoint] - rb2d.position).normalized;

                // Adjust the direction to move around obstacles
                Vector2 perpendicular = new Vector2(-pathDirection.y, pathDirection.x);
                // Aim point is shifted sideways from the waypoint by circleDistance, e.g. 1.75
                // units to the left of the path heading.
                Vector2 leftOffset = (Vector2)path.vectorPath[currentWaypoint] + perpendicular * circleDistance;

                // Cast a ray to detect obstacles in the left position
                RaycastHit2D hit = Physics2D.Raycast(rb2d.position, leftOffset - rb2d.position, obstacleAvoidanceDistance, colliderLayerMask);
                if (hit.collider != null)
                {
                    // Obstacle detected on the left side, choose an alternative direction
                    Vector2 reverseDirection = Vector2.Perpendicular(hit.normal).normalized;
                    leftOffset = rb2d.position + reverseDirection * avoidanceDistance; // Alter the left position to avoid the obstacle
                }
                else
                {
                    // No obstacle detected on the left side, move towards the path waypoint and avoid other enemies
                    foreach (Collider2D other in Physics2D.OverlapCircleAll(rb2d.position, enemyAvoidanceRadius, enemyLayers))
                    {
                        if (other != GetComponent<Collider2D>()) // Exclude self-detection
                        {
                            Vector2 avoidanceDirection = (Vector2)other.transform.position - rb2d.position;
                            avoidanceDirection = Vector2.Perpendicular(avoidanceDirection.normalized);
                            Vector2 avoidanceNormalized = avoidanceDirection.normalized;
                            leftOffset += avoidanceNormalized * enemyAvoidanceForce;
                        }
                    }
                }
                // Calculate the final velocity
                Vector2 finalDirection = (leftOffset - rb2d.position).normalized;
                Vector2 finalForce = finalDirection * speed * Time.deltaTime;
                rb2d.AddForce(finalForce); //Forcef1 = mass * acceleration --> acceleration = Forcef1 / mass. Force camputed acceleration(ish).
                float distance = Vector2.Distance(rb2d.position, path.vectorPath[currentWaypoint]);
                if (distance < nextWaypointDistance)
                {
                    currentWaypoint++;
                }
            }
            else if (isWaiting == false)
            {
                if (!isChasing)
                {
                    WanderMode();
                }
            }
        }
    }
    #region Haj on attack

    /// <summary>
    /// Sequence: lunge, hit check after attackTTP, finish at attackTime, retreat impulse, stop,
    /// then cooldown before canAttack is set again.
    /// </summary>
    private IEnumerator Attack() //Long attack Animation + Attack Detection.
    {
        Debug.Log("Attack Long Enum");
        isMoving = false;
        // Cleared first so Update doesn't start another attack coroutine on the next frame.
        canAttack = false;
        isAttacking = true;
        isRetreating = false;
        enemyGFX.GetChild(0).GetComponent<Animator>().SetTrigger("Attack");
        // Locks the rotating child so the hitbox keeps facing the lunge direction until the attack
        // ends.
        transform.GetChild(1).GetComponent<EnemyHitParent>().unLockRotater = false;
        attackDir = (player.transform.position - enemyGFX.position).normalized; //Get direction of player from enemy. --> Direction of hitbox.
        Vector2 moveForce = attackDir * attackForce;
        rb2d.AddForce(moveForce, ForceMode2D.Impulse);
        // Realtime wait, unlike the others, so this delay ignores Time.timeScale.
        yield return new WaitForSecondsRealtime(attackTTP);
        Attack(E_attackDamage, E_force, hitboxSize, E_playerLayers, E_attackPoint, enemyGFX, e_KnockTime); //Functionen kolla om den träffas av spelaren.
        yield return new WaitForSeconds(attackTime - attackTTP);
        // Retreating still blocks chase movement in FixedUpdate until retreatTime has passed.
        isRetreating = true; //Reset isRetreating/start retreat.
        isAttacking = false;
        transform.GetChild(1).GetComponent<EnemyHitParent>().unLockRotater = true;
        Vector2 retreatForce = -attackDir * retreatForceMagnitude;
        rb2d.AddForce(retreatForce, ForceMode2D.Impulse);
        yield return new WaitForSeconds(retreatTime);
        isRetreating = false;
        // Zeroing velocity ends any leftover slide from the lunge and retreat impulses.
        rb2d.velocity = Vector2.zero;
        rb2d.angularVelocity = 0f;
        yield return new WaitForSeconds(attackCoolDown);
        canAttack = true;
        isMoving = true;
    }

    /// <summary>
    /// Shorter version of Attack with no retreat phase; the hit check comes after attackTTPClose.
    /// </summary>
    private IEnumerator CloseAttack()
    {
        isMoving = false;
        canAttack = false;
        isAttacking = true;
        enemyGFX.GetChild(0).GetComponent<Animator>().SetTrigger("Attack");
        transform.GetChild(1).GetComponent<EnemyHitParent>().unLockRotater = false;
        attackDir = (player.transform.position - enemyGFX.position).normalized; //Get direction of player from enemy. --> Direction of hitbox.
        Vector2 moveForce = attackDir * attackForceClose;
        rb2d.AddForce(moveForce, ForceMode2D.Impulse);
        yield return new WaitForSeconds(attackTTPClose);
        Attack(E_attackDamage, E_force, hitboxSize, E_playerLayers, E_attackPoint, enemyGFX, e_KnockTime); //Functionen kolla om den träffas av spelaren.
        yield return new WaitForSeconds(attackTime - attackTTPClose);
        isAttacking = false;
        transform.GetChild(1).GetComponent<EnemyHitParent>().unLockRotater = true; //Enemy rotates again.
        yield return new WaitForSeconds(attackCoolDown);
        canAttack = true;
        isMoving = true;
    }
    
    /// <summary>
    /// Hits are sorted by collider name: the player body takes damage and knockback, the parry
    /// detector grants the player a dodge buff.
    /// </summary>
    private void Attack(int E_attackDamage, float E_force, float hitboxSize, LayerMask E_playerLayers, Transform E_attackPoint, Transform entity, float e_KnockTime) //ATTACKER HIT DETECTION
    {
        Collider2D[] detectPlayer = Physics2D.OverlapCircleAll(E_attackPoint.position, hitboxSize, E_playerLayers);
        foreach (Collider2D player in detectPlayer)
        {
            if (player.name == "Player")
            {
                //Skada spelaren
                player.GetComponent<PlayerCombatDynamic>().TakeDamagePLAYER(E_attackDamage);
                player.GetComponent<PlayerCombatDynamic>().TakeKnockBackPLAYER(E_force,entity,e_KnockTime);
            }
            else if (player.name == "AttackDetector")
            {
                Debug.Log("We hit attackdetector " + player.name);
                //Detetect Parry on Player
                player.GetComponentInParent<PlayerCombatDynamic>().TakeDodgeBuff();
            }
        }
    }
    #endregion
    void Update()
    {
        
        DetectPlayer(); //Funktion som kollar om spelaren har spotted av fienden --> detta för då börjar funktionen för att path till playern att skapas.
        // Refreshed after DetectPlayer, so detection works with a value one frame old.
        playerLOS = CheckLOS(enemyGFX,player.transform,colliderLayerMask);
        if (Input.GetKeyDown(KeyCode.N)){
            debugButton = true;
        }
        if (Input.GetKeyDown(KeyCode.M)){
            debugButton = false;
        }
        enemyAnimator.SetFloat("Blend", rb2d.velocity.normalized.x);
        enemyAnimator.SetFloat("Speed",rb2d.velocity.sqrMagnitude);
        enemyAnimator.SetFloat("PreviousDir",previousDirection.x);
        if (canAttack && player.GetComponent<PlayerCombatDynamic>().isVisible && playerLOS)
        {
            float distanceToTarget = Vector2.Distance(enemyGFX.position, player.transform.position);
            // The two ranges meet at attackRangeClose; at exactly 0.75 the long attack wins
            // because it is tested first.
            if (distanceToTarget <= attackRange && distanceToTarget >= attackRangeClose)
            {
                StartCoroutine(Attack());
            }
            else if (distanceToTarget <= attackRangeClose)
            {
                StartCoroutine(CloseAttack());
            }
        }
    }

   /// <summary>
   /// The ray stops exactly at the target, so only colliders on the given layers between the two
   /// points block sight.
   /// </summary>
   public bool CheckLOS(Transform origin, Transform target, LayerMask colliderLayerMask)
    {
        Vector2 direction = (target.position - origin.position).normalized;
        float distance = Vector2.Distance(origin.position, target.position);

        // Perform the raycast
        RaycastHit2D hit = Physics2D.Raycast(origin.position, direction, distance, colliderLayerMask);

        // Check if the raycast hit anything
        if (hit.collider != null)
        {
            // Ray is blocked, return false
            return false;
        }

        // Line of sight is clear
        return true;
    }
    private void OnDrawGizmosSelected()
    {
        if (debugButton)
        {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(enemyGFX.position, attackRange); //Range Radius attack of enemy.
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(E_attackPoint.position, hitboxSize);
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(enemyGFX.position, attackRangeClose); //Range Radius attack of enemy.
        //DRAW GIZMOS ALERT RADIUS
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(enemyGFX.position, alertRadius);
        //DRAW GIZMOS MEMORT RADIUS
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(enemyGFX.position, memoryRadius);
        //Wander vector drawings.
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(targetPosition, 0.125f);
        Debug.DrawLine(currentPosition, targetPosition, Color.cyan);
        if (playerLOS && player.GetComponent<PlayerCombatDynamic>().isVisible)
        {
            Debug.DrawLine(enemyGFX.position, player.transform.position, Color.magenta);
            
            
        }
        }
    }


    #region Wander Logic
    private void WanderMode()
    {
        currentPosition = transform.position;
        // Within 0.1 units the wait starts; isWaiting then stops FixedUpdate from calling this
        // again until a new point is picked.
        if (Vector2.Distance(currentPosition, targetPosition) < 0.1f)
        {
            StartCoroutine(WaitAtWanderPoint());
        }

        // Store the previous direction
        previousDirection = rb2d.velocity.normalized;

        Vector2 direction = (targetPosition - currentPosition).normalized;
        rb2d.AddForce(direction * speed * Time.deltaTime);
    }

    private IEnumerator WaitAtWanderPoint()
    {
        isWaiting = true;
        float waitTime = Random.Range(waitTimeMin,waitTimeMax); // Adjust the wait time as needed
        yield return new WaitForSeconds(waitTime);
        targetPosition = GetRandomPositionInCircle();
        isWaiting = false;
    }

    /// <summary>
    /// Points lie on the circle's edge, not inside it, since the radius is fixed.
    /// </summary>
    private Vector2 GetRandomPositionInCircle()
    {
        float angle = Random.Range(0f, 2 * Mathf.PI);
        float x = circleCenter.x + circleRadius * Mathf.Cos(angle);
        float y = circleCenter.y + circleRadius * Mathf.Sin(angle);
        return new Vector2(x, y);
    }
    #endregion
}
