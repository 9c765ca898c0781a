/*
 * Plays combat through the game's input lines and checks the results: sword and stab hits and
 * their cooldowns, the arrow's flight and what stops it, crate knockback and breaking, the
 * player's death, and the dodge buff earned by dashing. Every test starts with Play.Level and
 * reaches positions by feeding movement and mouse lines. It reads health and flags from the combat
 * components, and private fields through Play.Get. The enemy starts at 10 health, so one sword hit
 * at the default attack damage of 1 leaves it at 9.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
    /// <summary>
    /// Looked up on every use, because each Play.Level loads the scene again and replaces every
    /// object, so a reference kept from an earlier level would point at a player that has been
    /// replaced.
    /// </summary>
    private static PlayerCombatDynamic Player => Play.Player;

    /// <summary>
    /// EnemyAI and the Enemy that holds the health sit on the same object, so the health is reached
    /// through GetComponent.
    /// </summary>
    private static Enemy Health(Component enemy) => enemy.GetComponent<Enemy>();

    [Fact]
    public void SwordHitsTheEnemyAtTheAttackPointOncePerCooldown()
    {
        Play.Level();
        EnemyAI enemy = Play.LureEnemy(1f);
        Play.Feed(Play.MouseAt(enemy.transform.position), "Mouse0");
        Assert.Equal(9, Health(enemy).currentHealth);
        // Besides taking 1 health, the hit puts the enemy's animator into its Hurt state.
        Assert.True(Health(enemy).animator.GetCurrentAnimatorStateInfo(0).IsName("Hurt"));
        // A second click on the very next line falls inside the sword's cooldown, so the health
        // stays at 9.
        Play.Feed(Play.MouseAt(enemy.transform.position), "Mouse0");
        Assert.Equal(9, Health(enemy).currentHealth);
    }

    [Fact]
    public void SwordMissesAnEnemyOnAnotherTargetLayer()
    {
        Play.Level();
        EnemyAI enemy = Play.LureEnemy(1f);
        // E moves the target on to the next layer, so the sword no longer strikes this enemy and
        // it keeps all 10 health.
        Play.Feed("E");
        Play.Feed(Play.MouseAt(enemy.transform.position), "Mouse0");
        Assert.Equal(10, Health(enemy).currentHealth);
    }

    [Fact]
    public void StabLungesThenHitsTheEnemyInItsColliderAndCoolsDown()
    {
        Play.Level();
        EnemyAI enemy = Play.LureEnemy(1f);
        Play.Feed(Play.MouseAt(enemy.transform.position), "Mouse1");
        // Right after Mouse1 the stab has started and its cooldown is running, but the hit has not
        // landed yet.
        Assert.True(Player.isAttack2);
        Assert.False(Player.canAttack2);
        Assert.Equal(10, Health(enemy).currentHealth);
        // After five more frames the lunge has brought the hit onto the enemy's collider.
        Play.Feed("wait=5");
        Assert.Equal(9, Health(enemy).currentHealth);
        Play.Feed("wait=60");
        Assert.False(Player.isAttack2);
        Assert.True(Player.canAttack2);
    }

    [Fact]
    public void ArrowFliesAlongTheAimAndHurtsTheEnemy()
    {
        Play.Level();
        EnemyAI enemy = Play.LureEnemy(1.2f);
        Play.Feed("Alpha2", Play.MouseAt(enemy.transform.position), "Mouse0");
        CorvoArrow arrow = Play.Find<CorvoArrow>();
        // A positive dot product means the arrow's right axis points toward the enemy, not away
        // from it.
        Assert.True(Vector2.Dot(arrow.transform.right, enemy.transform.position - Player.transform.position) > 0f);
        Assert.True(Play.Until(() => Health(enemy).currentHealth < 10, 50));
        // With the default arrowDamage of 5, the enemy is left at 10 - 5 = 5.
        Assert.Equal(10 - Player.arrowDamage, Health(enemy).currentHealth);
        // One more frame after the hit, the arrow has removed itself.
        Play.Feed("");
        Assert.Empty(Object.FindObjectsOfType<CorvoArrow>());
    }

    [Fact]
    public void ArrowHurtsACrateAndStopsAtAWall()
    {
        Play.Level();
        DestructableElement crate = Play.Find<DestructableElement>();
        Play.Feed("Alpha2", Play.MouseAt(crate.transform.position), "Mouse0");
        // One arrow is enough to disable the crate, and that arrow is gone too.
        Assert.True(Play.Until(() => !crate.enabled, 100));
        Assert.Empty(Object.FindObjectsOfType<CorvoArrow>());

        Play.Feed(Play.MouseAt(new Vector3(5f, 0f, 0f)), "Mouse0");
        CorvoArrow arrow = Play.Find<CorvoArrow>();
        Assert.True(Play.Until(() => Object.FindObjectsOfType<CorvoArrow>().Length == 0, 200));
        // An arrow aimed at x 5 ends its flight between x 4 and 4.5, short of the wall.
        Assert.InRange(arrow.transform.position.x, 4f, 4.5f);
    }

    [Fact]
    public void CrateTakesKnockbackAndBreaksAfterItsHealth()
    {
        Play.Level();
        DestructableElement crate = Play.Find<DestructableElement>();
        // Walking down for 17 frames brings the player next to the crate, which is below it, and
        // the last line aims at the crate and swings.
        Play.Feed("v=-1 wait=16", "v=0 " + Play.MouseAt(crate.transform.position), "Mouse0");
        Assert.Equal(1, Play.Get<int>(crate, "currentHealth"));
        // One sword hit of damage 1 leaves the crate at 1 health, and the hit pushes it downward,
        // away from the player.
        Assert.True(crate.GetComponent<Rigidbody2D>().velocity.y < 0f);
        // Waiting 25 frames outlasts the sword's cooldown, so the second swing breaks the crate.
        Play.Feed("wait=25", "Mouse0");
        Assert.False(crate.enabled);
        Assert.False(crate.GetComponent<Collider2D>().enabled);
        // Broken while still moving from a push, it loses its collider all the same.
        Play.Level();
        crate = Play.Find<DestructableElement>();
        crate.TakeKnockBack(Player.arrowKnockForce, Player.transform);
        crate.TakeDamage(crate.maxHealth);
        // Two frames later the push has had time to play out, and the collider must still be
        // disabled.
        Play.Feed("", "");
        Assert.False(crate.GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void EnemyHitsBringThePlayerToDeathAndItStopsResponding()
    {
        Play.Level();
        Player.currentHealth = 2;
        // At 2 health, the enemy's attacks bring the player to 0 or below.
        Play.ShowAndHide();
        Assert.True(Play.Until(() => !Player.enabled));
        Assert.True(Player.currentHealth <= 0);
        Play.Feed("Alpha2");
        // Alpha2 after death no longer shows the ranged weapon, which shows that input is ignored.
        Assert.False(Player.weaponRanged.activeSelf);
        // Killed in the stab's lunge, it loses its collider all the same.
        Play.Level();
        // Holding right and pressing Mouse1 starts the stab's lunge before the fatal damage
        // arrives.
        Play.Feed("h=1", "Mouse1");
        Player.TakeDamagePLAYER(Player.maxHealth);
        Play.Feed("", "");
        Assert.False(Player.GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void EnemyHitOnTheDetectorDuringADashGivesTheDodgeBuff()
    {
        Play.Level();
        EnemyAI enemy = Play.Find<EnemyAI>();
        Play.ShowAndHide();
        // The dash has to start while the enemy's attack is under way for the hit to meet the
        // detector.
        Assert.True(Play.Until(() => Play.Get<bool>(enemy, "isAttacking")));
        Play.Feed("Space");
        Assert.True(Play.Until(() => Player.isDodgeBuffed, 20));
        // The dash avoids the hit entirely, so the player keeps full health.
        Assert.Equal(Player.maxHealth, Player.currentHealth);
        Assert.Equal(1 + Player.attackDamageBooster, Player.attackDamage);
    }

    [Fact]
    public void DodgeBuffDoesNotStackAndEnds()
    {
        Play.Level();
        Player.TakeDodgeBuff();
        // A second TakeDodgeBuff while the first is active adds nothing: each damage value rises
        // by its booster only once.
        Player.TakeDodgeBuff();
        Assert.Equal(1 + Player.attackDamageBooster, Player.attackDamage);
        Assert.Equal(5 + Player.arrowDamageBooster, Player.arrowDamage);
        // 250 frames of 0.02 s is 5 seconds of game time, after which both damages are back at 1
        // and 5.
        Play.Feed("wait=250");
        Assert.False(Player.isDodgeBuffed);
        Assert.Equal(1, Player.attackDamage);
        Assert.Equal(5, Player.arrowDamage);
    }
}
