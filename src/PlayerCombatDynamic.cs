/*
 * Runs the player's movement, weapons, abilities and health. Unless the player is dashing, knocked
 * or in the heavy stab, Update reads input and handles weapon switching, attack cooldowns,
 * target-layer cycling and move speed; FixedUpdate then moves the body with MovePosition. Dash,
 * smoke bomb, heavy stab, knockback, buff and death are coroutines that toggle the state flags the
 * two loops check, so a flag left set blocks normal control. Layer swaps go through the
 * playerLayer and attackDetectorLayer fields, which Update writes onto the objects every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PlayerCombatDynamic : MonoBehaviour
{
    [Header("Character Components")]
    [SerializeField] private Animator animator;
    [SerializeField] private Transform attackPoint;
    private Transform playerTransform;
    public Rigidbody2D rb2d;

    [Header("Weapon GameObjects")]
    public GameObject weaponMelee;
    public GameObject weaponRanged;

    [Header("Weapon Animators")]
    public Animator weaponAnimRanged;
    public Animator weaponAnim;

    [Header("Ranged Attack Variables")]
    [SerializeField] private GameObject bulletPrefab;
    public float rangedVelocity = 2f;
    public int arrowDamage = 5;
    public float arrowKnockForce = 1000f;
    /// <summary>
    /// This is the Time.time before which another shot is refused; it is separate from
    /// nextAttackTime, so the melee and ranged cooldowns run independently.
    /// </summary>
    public float nextRangedAttackTime = 0f;
    public float attackRateRanged = 2f;

    [Header("Melee Attack Variables")]
    [SerializeField] private float attackRange = 0.5f;
    public int attackDamage = 1;
    [SerializeField] private float attackRate = 2f;
    [SerializeField] private Collider2D attackPoint2;
    public float nextAttackTime = 0f;
    public float force = 10f;
    public float attack2Dash = 100f;
    /// <summary>
    /// Seconds from the start of the heavy stab to its hit check.
    /// </summary>
    [SerializeField] private float attack2TTP;
    /// <summary>
    /// The whole span, from the start of the stab, during which isAttack2 locks movement and input.
    /// </summary>
    [SerializeField] private float attack2Time;
    [SerializeField] private float attack2CoolDown;

    [Header("Layer Masks")]
    public LayerMask enemyLayers;
    private LayerMask playerLayer;
    public bool isRanged = false;
    [Header("State Check Bools")]
    public bool isMelee = true;
    public bool isAttacking = false;
    public bool isDashing = false;
    public bool isSmokeBombing = false;
    public bool isKnocked = false;
    public bool isVisible = true;
    public bool canDash = true;
    public bool canSmoke = true;
    public bool isDodgeBuffed = false;
    public bool canAttack2 = true;
    public bool isAttack2 = false;

    [Header("Player Movement Defaults")]
    public float moveSpeed = 3.5f;
    public float moveSpeedDefault = 3.5f;
    /// <summary>
    /// This is used as moveSpeed, not as a distance, while the melee attack animation plays, so
    /// with defaults the player lunges at 15 units per second.
    /// </summary>
    public float lungeDistance = 15f;
    public float lungeDistanceRanged = 1.5f;
    public float lungeDistanceSmokeBomb = 1f;
    private Vector2 moveInput;
    private float directionV;
    private float directionH;
    private Vector2 knockBackDir;

    [Header("Dash Movemements")]
    public float dashForce = 500f;
    public float dashTime = 0.25f;
    public float dashCooldown = 1f;

    [Header("Smoke Bomb Variables")]
    public GameObject smokeBombPrefab;
    public float smokeTime = 1f;

    /// <summary>
    /// Added to arrow damage and melee damage for the length of a dodge buff.
    /// </summary>
    public int arrowDamageBooster = 1;
    public int attackDamageBooster = 2;
    public float dodgeBuffTime = 5;
    public float smokeCooldown = 10;

    [Header("HP")]
    public int maxHealth = 10;
    public int currentHealth;
    public float playerRadius = 0.2f;

    private GameObject enemy;
    private Transform attackDetector;
    private LayerMask attackDetectorLayer;

    // Start is called before the first frame update
    void Start()
    {
        // Child index 1 must be the attack detector object, so reordering the player's children
        // changes which object gets its layer swapped.
        attackDetector = gameObject.transform.GetChild(1);
        enemy = GameObject.FindGameObjectWithTag("Enemy");
        currentHealth = maxHealth;
        isMelee = true;
        playerTransform = GetComponent<Transform>();
        // NameToLayer gives layer indices, not masks, which is what gameObject.layer expects.
        playerLayer = LayerMask.NameToLayer("Player");
        attackDetectorLayer = LayerMask.NameToLayer("PlayerInvuln");
    }
    void Update()
    {
        // Re-read every frame from the first child three levels down, the weapon tip; reordering
        // those children changes where melee hits and arrows originate.
        attackPoint = playerTransform.GetChild(0).GetChild(0).GetChild(0);
        // Writing the layer fields every frame is how Dash's layer swap takes effect and how it is
        // undone.
        gameObject.layer = playerLayer;
        attackDetector.gameObject.layer = attackDetectorLayer;

        if (isDashing == false && isKnocked == false && isAttack2 == false)
        {
            if (Time.time >= nextAttackTime) 
            {
                // Both SwitchWeapons calls can run in one frame; the second sees the same key
                // press and repeats the same switch.
                SwitchWeapons();
                meleeWeaponAtt();
                MeleeWeaponAtt2();
            }
            if (Time.time >= nextRangedAttackTime) 
            {
                SwitchWeapons();
                rangedWeaponAtt();
            }
            

            CombatLayerController();

            // Refetched each frame because switching weapons activates a different child;
            // GetComponentInChildren returns null while that weapon object is inactive, hence the
            // null checks below.
            weaponAnim = weaponMelee.GetComponentInChildren<Animator>();
            weaponAnimRanged = weaponRanged.GetComponentInChildren<Animator>();

            moveInput.x = Input.GetAxisRaw("Horizontal"); // this is the code for movement
            moveInput.y = Input.GetAxisRaw("Vertical");

            animator.SetFloat("Horizontal", moveInput.x);
            animator.SetFloat("Vertical", moveInput.y);
            animator.SetFloat("Speed", moveInput.sqrMagnitude);

            // Lunge speeds replace walking speed while an attack or smoke toss plays, checked in
            // the order melee, then ranged, then smoke.
            if (isAttack2 == false)
            {
                if (weaponAnim != null && weaponAnim.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack")) //one of the attacking statements
                {
                    moveSpeed = lungeDistance;
                }
                else if (weaponAnimRanged != null && weaponAnimRanged.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack"))
                {
                    moveSpeed = lungeDistanceRanged;
                }
                else if (isSmokeBombing) 
                {
                    moveSpeed = lungeDistanceSmokeBomb;
                }
                else
                {
                    moveSpeed = moveSpeedDefault;
                }
            }
            
            if (Input.GetKeyDown(KeyCode.Space) && canDash == true) //dash code
            {
                StartCoroutine(Dash());
            }
            
         
            
        }

        // This is checked outside the control block, so a smoke bomb can be requested while
        // dashing or knocked; SmokeBomb itself refuses dashing and the heavy stab.
        if (Input.GetKeyDown(KeyCode.R) && isAttacking == false && canSmoke == true)
        {
            StartCoroutine(SmokeBomb());
        }


    }
    private void FixedUpdate() //if Player can move, then he can move..
    {
        // Dash, knockback and the heavy stab set a velocity, and skipping MovePosition here lets
        // that velocity carry the body.
        if (isDashing == true || isKnocked == true || isAttack2 == true) {  return; }
        {

            // Normalizing keeps diagonals from being faster: raw input (1, 1) becomes about (0.71,
            // 0.71).
            moveInput.Normalize();
            // With moveSpeed 3.5 and a 0.02 fixed step, the body moves 0.07 units per step.
            rb2d.MovePosition(rb2d.position + moveInput * moveSpeed * Time.fixedDeltaTime);

        }
}
    IEnumerator Dash() //dash code
    {
        if (weaponAnim != null && weaponAnim.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack")) // check if attacking
        {
            canDash = true;
            StopCoroutine(Dash());
        }
        else
        {
            if (weaponAnimRanged != null && weaponAnimRanged.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack")) // check if attacking
            {
                canDash = true;
                StopCoroutine(Dash());
            }
            else
            {


                canDash = false;
                isDashing = true;
                // For dashTime, the body takes the invulnerable layer and the detector child takes
                // the player layer; Update applies both swaps.
                playerLayer = LayerMask.NameToLayer("PlayerInvuln");
                attackDetectorLayer = LayerMask.NameToLayer("Player");
                // dashForce is scaled by the fixed step, so 500 at 0.02 gives 10 units per second
                // along the held direction; with no input held, the dash has zero speed.
                rb2d.velocity = new Vector2(moveInput.x * dashForce * Time.fixedDeltaTime, moveInput.y * dashForce * Time.fixedDeltaTime);
                yield return new WaitForSeconds(dashTime);
                attackDetectorLayer = LayerMask.NameToLayer("PlayerInvuln");
                playerLayer = LayerMask.NameToLayer("Player");
                isDashing = false;
                // canDash turns back on only after dashTime plus dashCooldown, 1.25 seconds with
                // defaults.
                yield return new WaitForSeconds(dashCooldown);
                canDash = true;
            }
        }
        
    }
    #region Weapon Automation and Controlls

    /// <summary>
    /// Key 1 selects melee and key 2 ranged; isMelee and isRanged are kept opposite, so each attack
    /// method fires only for its own weapon.
    /// </summary>
    void SwitchWeapons()
    {

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            weaponMelee.SetActive(true);
            weaponRanged.SetActive(false);
            isMelee = true;
            isRanged = false;
            weaponAnim = weaponMelee.GetComponentInChildren<Animator>();

        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            weaponMelee.SetActive(false);
            weaponRanged.SetActive(true);
            isMelee = false;
            isRanged = true;
            weaponAnim = weaponRanged.GetComponentInChildren<Animator>();
        }
    }
    private void meleeWeaponAtt()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            if (isMelee == true && isRanged == false)
            {
                Attack(attackDamage, force, attackRange, enemyLayers, attackPoint, playerTransform);
                GetComponentInChildren<WeaponParent>().PlayFireAnimations(1);
                // An attackRate of 2 gives a 0.5-second gap before the next melee or heavy attack,
                // since both share nextAttackTime.
                nextAttackTime = Time.time + 1f / attackRate;
            }


        }
    }
    private void MeleeWeaponAtt2()
    {
        if (Input.GetKeyDown(KeyCode.Mouse1))
        {
            if (canAttack2 == true && isMelee == true && isRanged == false) 
            {  
                StartCoroutine(AttackStabX2Enum());
                GetComponentInChildren<WeaponParent>().PlayFireAnimations(2);
                nextAttackTime = Time.time + 1f / attackRate;
            }
        }
    }
    private void rangedWeaponAtt()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            if (isMelee == false && isRanged == true)
            {
                RangedAttack();
                GetComponentInChildren<WeaponParent>().PlayFireAnimations(0);
                // An attackRateRanged of 2 allows one arrow every 0.5 seconds.
                nextRangedAttackTime = Time.time + 1f / attackRateRanged;
            }

        }
    }
    /// <summary>
    /// E steps the target mask forward from A to B to C and back to A, and Q steps it backwards;
    /// any other mask value, including one set in the inspector, resets to Combat A.
    /// </summary>
    void CombatLayerController()
    {
        if (Input.GetKeyDown(KeyCode.E))
        {

            if (enemyLayers.value == LayerMask.GetMask("Combat A"))
            {
                enemyLayers = LayerMask.GetMask("Combat B");
            }
            else
            {
                if (enemyLayers.value == LayerMask.GetMask("Combat B"))
                {
                    enemyLayers = LayerMask.GetMask("Combat C");
                }
                else
                {
                    enemyLayers = LayerMask.GetMask("Combat A");
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.Q))
        {

            if (enemyLayers.value == LayerMask.GetMask("Combat A"))
            {
                enemyLayers = LayerMask.GetMask("Combat C");
            }
            else
            {
                if (enemyLayers.value == LayerMask.GetMask("Combat C"))
                {
                    enemyLayers = LayerMask.GetMask("Combat B");
                }
                else
                {
                    enemyLayers = LayerMask.GetMask("Combat A");
                }
            }
        }
    }

    #endregion

    #region Attack Methods for Player
    void Attack(int attackDamage, float force, float attackRange, LayerMask enemyLayers, Transform attackPoint, Transform playerTransform)
    {
        directionV = animator.GetFloat("Vertical");
        directionH = animator.GetFloat("Horizontal");
        if (isMelee == true)
        {

            // Only colliders on the selected combat layer are found; tags then choose between
            // enemy and breakable handling, and other tags are ignored.
            Collider2D[] hitEnemies = Physics2D.OverlapCircleAll(attackPoint.position, attackRange, enemyLayers);
            foreach (Collider2D enemy in hitEnemies)
            {
                if (enemy.tag == "Enemy")
                {
                    Debug.Log("We hit enemy1" + enemy.tag);
                    enemy.GetComponent<Enemy>().TakeDamage(attackDamage);
                    enemy.GetComponent<Enemy>().TakeKnockBack(force, playerTransform);
                }
                else if (enemy.tag == "AttackDetector")
                {
                    Debug.Log("We hit detector2" + enemy.tag);
                    enemy.GetComponent<DestructableElement>().TakeKnockBack(force, playerTransform);
                    enemy.GetComponent<DestructableElement>().TakeDamage(attackDamage);
                }
            }
        }




    }
    void AttackStabX2(int attackDamage, float force, LayerMask enemyLayers, Collider2D attackPoint2, Transform playerTransform)
    {
        directionV = animator.GetFloat("Vertical");
        directionH = animator.GetFloat("Horizontal");
        if (isMelee == true)
        {
            // Caps enemy hits at two per stab; breakables are not counted, and the result buffer
            // holds at most three colliders.
            int enemiesHit = 0;
            // Create a ContactFilter2D and set the layer mask
            ContactFilter2D filter = new ContactFilter2D();
            filter.SetLayerMask(enemyLayers);

            // Create an array to store the results
            Collider2D[] results = new Collider2D[3];

            // Call OverlapCollider with the ContactFilter2D and array
            int numColliders = Physics2D.OverlapCollider(attackPoint2, filter, results);

            // Iterate through the results and process the colliders
            for(int i = 0; i < numColliders; i++)
            {
                Collider2D collider = results[i];
                if(collider.tag == "Enemy" && enemiesHit < 2)
                {
                    enemiesHit += 1;
                    // Process enemy collider
                    Debug.Log("We hit enemy: " + collider.tag);
                    collider.GetComponent<Enemy>().TakeDamage(attackDamage);
                    collider.GetComponent<Enemy>().TakeKnockBack(force, playerTransform);
                }
                else if(collider.tag == "AttackDetector")
                {
                    // Process other collider
                    Debug.Log("We hit detector: " + collider.tag);
                    collider.GetComponent<DestructableElement>().TakeKnockBack(force, playerTransform);
                    collider.GetComponent<DestructableElement>().TakeDamage(attackDamage);
                }
   
            }
        }




    }
    IEnumerator AttackStabX2Enum()
    {
        Debug.Log("Attack Stab X2 Enum");
        canAttack2 = false;
        isAttack2 = true;
        // The lunge velocity is scaled like Dash, so attack2Dash 100 at a 0.02 step gives 2 units
        // per second.
        rb2d.velocity = new Vector2(moveInput.x * attack2Dash * Time.fixedDeltaTime, moveInput.y * attack2Dash * Time.fixedDeltaTime);
        yield return new WaitForSeconds(attack2TTP);
        // The hit lands attack2TTP seconds in, and isAttack2 clears attack2Time seconds after the
        // start when attack2Time is at least attack2TTP.
        AttackStabX2(attackDamage, force, enemyLayers, attackPoint2, playerTransform);
        yield return new WaitForSeconds(attack2Time - attack2TTP);
        isAttack2 = false;
        yield return new WaitForSeconds(attack2CoolDown);
        canAttack2 = true;
    }
    void RangedAttack()
    {
        // The arrow spawns at the weapon tip with its rotation, which sets its flight direction;
        // TakeArrowInfo runs in the same frame, before the arrow's Start reads the speed.
        GameObject arrow = Instantiate(bulletPrefab, attackPoint.position, attackPoint.rotation);
        CorvoArrow cArrow = arrow.GetComponent<CorvoArrow>();
        cArrow.TakeArrowInfo(rangedVelocity, enemyLayers, arrowDamage, arrowKnockForce);
    }
    IEnumerator SmokeBomb()
    {
        if (weaponAnim != null && weaponAnim.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack")) // check if attacking
        {
            canSmoke = true;
            StopCoroutine(Dash());
        }
        else
        {
            if (weaponAnimRanged != null && weaponAnimRanged.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack")) // check if attacking
            {
                canSmoke = true;
                StopCoroutine(Dash());
            }
            else
            {
                if (isDashing == true || isSmokeBombing == true || isAttack2 == true)
                {
                    canSmoke = true;
                    StopCoroutine(Dash());
                }
                else {
                    canSmoke = false;
                    isSmokeBombing = true;
                    animator.SetTrigger("SmokeToss");
                    // The smoke prefab spawns at the player's position, and isSmokeBombing then
                    // holds the lunge speed lungeDistanceSmokeBomb for smokeTime seconds.
                    Instantiate(smokeBombPrefab, playerTransform.position, playerTransform.rotation);
                    yield return new WaitForSeconds(smokeTime);
                    isSmokeBombing = false;
                    yield return new WaitForSeconds(smokeCooldown);
                    // The next smoke bomb is allowed smokeTime plus smokeCooldown after the toss,
                    // 11 seconds with defaults.
                    canSmoke = true;
                }
            }
        }
    }



    #endregion

    #region Player Taking Damage

    public void TakeDamagePLAYER(int damage)
    {
        // Each hit plays the Hurt trigger, and reaching zero or below starts the death sequence.
        currentHealth -= damage;
        animator.SetTrigger("Hurt");

        if (currentHealth <= 0)
        {
            StartCoroutine(DieCoroutPLAYER());
        }
    }

    public void TakeKnockBackPLAYER(float knockForce, Transform yourEntity, float knockTime)
    {
        Debug.Log("Player Took Knock back "+knockForce+"..."+yourEntity);
        knockBackDir = (rb2d.transform.position - yourEntity.position).normalized;
        Vector2 knockBackTotal = knockBackDir * knockForce;
        StartCoroutine(KnockPlayer(knockBackTotal, yourEntity, knockTime));
    }

    IEnumerator KnockPlayer(Vector2 knockBackTotal, Transform yourEntity, float knockTime)
    {
        // isKnocked blocks input and MovePosition for knockTime, so this velocity carries the
        // body.
        isKnocked = true;
        // Scaled by the fixed step like the dash, so force 1000 straight to the right at 0.02
        // gives a velocity of (20, 0).
        rb2d.velocity = new Vector2(knockBackTotal.x * Time.fixedDeltaTime, knockBackTotal.y * Time.fixedDeltaTime);
        yield return new WaitForSeconds(knockTime);
        isKnocked = false;
    }

    #endregion

    #region Player Taking Pickup
    public void TakeDodgeBuff() {//apply buff
        // A pickup during an active buff is ignored, so the boosters never stack.
        if (isDodgeBuffed == false) 
        {
            StartCoroutine(DodgeBuff());
        }
    }
    IEnumerator DodgeBuff()
    {
        int arrowDamageDefault = arrowDamage;
        int attackDamageDefault = attackDamage;
        isDodgeBuffed = true;

        // With defaults, the buff raises arrow damage from 5 to 6 and melee damage from 1 to 3.
        arrowDamage = arrowDamageDefault + arrowDamageBooster;
        attackDamage = attackDamageDefault + attackDamageBooster;
        Debug.Log("boosted!");

        yield return new WaitForSeconds(dodgeBuffTime);
        isDodgeBuffed = false;

        // Restores the values captured at the start, so any other change to these damages during
        // the buff is lost.
        arrowDamage = arrowDamageDefault;
        attackDamage = attackDamageDefault;

    }
    #endregion
    #region Player Death
    IEnumerator DieCoroutPLAYER()
    {
        animator.SetBool("IsDead", true);

        // The collider is turned off at once if the body is nearly still, otherwise a frame later.
        if (rb2d.velocity.magnitude < 0.25) 
        {
            GetComponent<Collider2D>().enabled = false;

        }
        else {
            yield return null;
            GetComponent<Collider2D>().enabled = false;
            
        }
        // Disabling the component stops Update and FixedUpdate, ending player control.
        this.enabled = false; //all codes above are disabled

    }
    #endregion
    void OnDrawGizmosSelected()
    {
        // attackPoint may still be unset before Update first runs, so nothing is drawn then.
        if(attackPoint == null)
        {
            return;
        }
        // Draws the melee OverlapCircleAll radius around the weapon tip.
        Gizmos.DrawWireSphere(attackPoint.position, attackRange);

    }
} 
