/*
 * Each frame, pushes the few rigidbodies nearest the player straight toward it. Start caches each
 * active Rigidbody found in the scene. Update drops destroyed entries, sorts the cache by distance
 * to the player, takes the first maxEnemies and sets their velocity.
 */
using UnityEngine;

public class BanditController : MonoBehaviour
{
    public float moveSpeed = 5f;
    public int maxEnemies = 2;
    public Transform player;

    Rigidbody[] enemies;

    void Start()
    {
        enemies = FindObjectsOfType<Rigidbody>();
    }

    void Update()
    {
        Rigidbody[] closestEnemies = GetClosestEnemies();
        MoveEnemies(closestEnemies);
    }

    Rigidbody[] GetClosestEnemies()
    {
        // Destroyed enemies leave the cached array. Sorting in place each frame reorders it; with n
        // enemies this costs about n log n distance pairs per frame.
        enemies = System.Array.FindAll(enemies, enemy => enemy != null);
        System.Array.Sort(enemies, (enemy1, enemy2) =>
            Vector3.Distance(enemy1.transform.position, player.position)
                .CompareTo(Vector3.Distance(enemy2.transform.position, player.position))
        );

        // With maxEnemies 2 and five live bodies, count is 2. With one live body, count is 1, so
        // the copy loop never reads past the array.
        int count = Mathf.Min(maxEnemies, enemies.Length);
        Rigidbody[] closestEnemies = new Rigidbody[count];

        for (int i = 0; i < count; i++)
        {
            closestEnemies[i] = enemies[i];

        }

        return closestEnemies;
    }

    void MoveEnemies(Rigidbody[] enemiesToMove)
    {
        foreach (Rigidbody enemy in enemiesToMove)
        {
            Vector3 direction = (player.position - enemy.transform.position).normalized;
            // Velocity is overwritten rather than added, so each chosen body moves at exactly
            // moveSpeed. Bodies outside the nearest count keep whatever velocity they last had.
            enemy.velocity = direction * moveSpeed;
        }
    }
}
