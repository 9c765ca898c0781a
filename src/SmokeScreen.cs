/*
 * Hides the player while they stand within a circle around this object, then shows them again and
 * destroys the object after `fuse` seconds. Each frame a new check counts Player-layer colliders
 * inside `smokeRadius` and sets the player's `isVisible` flag, while one timed coroutine started
 * in Start ends the effect.
 */
using UnityEngine;
using System.Collections;

public class SmokeScreen : MonoBehaviour
{
   [SerializeField] private Transform bombTransform;
   [SerializeField] private GameObject player;
   [SerializeField] public float smokeRadius = .8f;
   public float fuse = 20;
   private Collider2D playerCollider;
   private int i;
   // Start is called once before the first execution of Update after the MonoBehaviour is created
   void Start()
   {
        bombTransform = gameObject.GetComponent<Transform>();
        player = GameObject.FindGameObjectWithTag("Player");
        playerCollider = player.GetComponent<Collider2D>();
        // Restoring visibility here matters because nothing else resets the flag once this object
        // is gone.
        StartCoroutine(WaitAndDestroy());
   }

   void Update()
   {
    // A fresh coroutine starts every frame, and its waits only delay that coroutine's own end, not
    // the next check.
    StartCoroutine(SmokeGrenade());
   }

   private IEnumerator SmokeGrenade()
   {
        Collider2D[] SmokeDetector = Physics2D.OverlapCircleAll(bombTransform.position, smokeRadius, LayerMask.GetMask("Player"));
        // With `i` left at 0, this runs when no Player-layer collider is inside the radius.
        if (SmokeDetector.Length < i + 1 || SmokeDetector[i] == null)
        {
            player.GetComponent<PlayerCombatDynamic>().isVisible = true;
            yield return new WaitForSeconds(1);
        }
        // With exactly one collider the player is hidden, and with two or more neither branch
        // changes the flag.
        if (SmokeDetector.Length == 1)
        {
            player.GetComponent<PlayerCombatDynamic>().isVisible = false;
            yield return new WaitForSeconds(1);
        }
        else {yield return 0;}
   }
   private IEnumerator WaitAndDestroy()
    {
        yield return new WaitForSeconds(fuse);
        player.GetComponent<PlayerCombatDynamic>().isVisible = true; // Unit appears :3
        Destroy(gameObject);
    }
    private void OnDrawGizmosSelected()
        {
            //Assignment of Enemy missing exception, when no game os running.
            if (bombTransform == null)
            {
                return;
            }
            Gizmos.DrawWireSphere(bombTransform.position, smokeRadius);
        }
}
