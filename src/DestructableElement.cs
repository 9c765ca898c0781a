/*
 * Gives a breakable prop health, impulse knockback and a break sequence. Attack code calls
 * TakeKnockBack and TakeDamage on it. Once health reaches zero, BreakCoroutine turns off its
 * collider so later hits pass through, and then disables this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestructableElement : MonoBehaviour
{
    [SerializeField] private GameObject player;
    [SerializeField] private Rigidbody2D rb2d;
    [SerializeField] private int currentHealth;
    public int maxHealth = 2;
    [SerializeField] private Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        currentHealth = maxHealth;
        player = GameObject.FindGameObjectWithTag("Player");
        rb2d = gameObject.GetComponent<Rigidbody2D>();
        animator = gameObject.GetComponent<Animator>();
    }

    public void TakeKnockBack(float knockForce, Transform yourEntity)
    {
        // The direction runs from the source to this body, so the push is away from the attacker;
        // equal positions normalize to a zero vector and give no push.
        Vector2 knockBackDir = (rb2d.transform.position - yourEntity.position).normalized;
        Vector2 knockBackTotal = knockBackDir * knockForce;
        // Impulse applies the whole force at once, as a change in momentum scaled by the body's
        // mass.
        rb2d.AddForce(knockBackTotal, ForceMode2D.Impulse);
    }
    public void TakeDamage(int damage)
    {
        Debug.Log("Taking damage");
        currentHealth -= damage;

        // With maxHealth 2, one arrow at the default damage of 5 leaves -3 and breaks it, while
        // melee damage 1 needs two hits.
        if (currentHealth <= 0)
        {
            StartCoroutine(BreakCoroutine());
        }
    }
    IEnumerator BreakCoroutine()
    {

        // A nearly still object loses its collider at once; a moving one loses it a frame later.
        if (rb2d.velocity.magnitude < 0.2) 
        { 
            GetComponent<Collider2D>().enabled = false;

        }
        else
        {
            yield return null;
            GetComponent<Collider2D>().enabled = false;
        }
        // Disabling the component ends its Start and frame callbacks but leaves the object and its
        // sprite in the scene.
        this.enabled = false;
    }

}
