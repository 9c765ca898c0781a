/*
 * Tracks an enemy's health. TakeDamage lowers it, refreshes the health bar and starts the death
 * routine at zero or below. TakeKnockBack pushes the body away from the hitter. Death turns off
 * the collider, this component and the AI script.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public Animator animator;

    public int maxHealth = 10;
    public int currentHealth;
    public Rigidbody2D rb2d;
    Vector2 knockBackDir;

    public Healthbars Healthbar;
    public MonoBehaviour AIscript;


    void Start()
    {
        currentHealth = maxHealth;
        Healthbar.SetHealth(currentHealth, maxHealth);
    }

    public void TakeDamage(int damage)
    {
        currentHealth -= damage;

        animator.SetTrigger("Hurt");

        Healthbar.SetHealth(currentHealth, maxHealth);

        if (currentHealth <= 0)
        {
            StartCoroutine(DieCorout());

        }
    }

    public void TakeKnockBack(float knockForce, Transform yourEntity)
    {

        // The direction runs from the hitter to this body, and the impulse size equals knockForce.
        knockBackDir = (rb2d.transform.position - yourEntity.position).normalized;

        Vector2 force = knockBackDir * knockForce;

        rb2d.AddForce(force, ForceMode2D.Impulse);
    }

    IEnumerator DieCorout()
    {
        animator.SetBool("IsDead", true);

        // A slow enemy loses its collider at once; a moving one loses it a frame later.
        if (rb2d.velocity.magnitude < 0.25)
        {
            gameObject.GetComponent<Collider2D>().enabled = false;

        }
        else
        {
            yield return 2;
            gameObject.GetComponent<Collider2D>().enabled = false;
        }

        enabled = false;

        // The string must match the name the AI passed to InvokeRepeating, so the repeating path
        // requests stop.
        AIscript.CancelInvoke("UpdatePath");
        AIscript.enabled = false;

    }
}
