/*
 * Checks the enemy's and the bandit's behaviour by playing the level: wandering near the spawn,
 * the detection and memory radii, chasing round the east wall by path, the choice between the long
 * and the close attack, hurting and knocking back the player, the health bar, death, and the
 * bandit's arrows. Tests move the player with input lines or place enemies directly through their
 * transforms. Private state such as isChasing, playerInDetection, canAttack and path is read
 * through Play.Get.
 */
using System;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests
{
    private static PlayerCombatDynamic Player => Play.Player;

    /// <summary>
    /// The distance is measured in the plane, ignoring z.
    /// </summary>
    private static float DistanceToPlayer(Component enemy) => Vector2.Distance(enemy.transform.position, Player.transform.position);

    [Fact]
    public void WandersRoundItsSpawnWhileThePlayerIsAway()
    {
        Play.Level();
        EnemyAI enemy = Play.Find<EnemyAI>();
        Vector2 spawn = enemy.transform.position;
        float farthest = 0f;
        // The condition never holds, so all 300 frames run, and each one updates the farthest
        // distance the enemy has strayed from its spawn.
        Play.Until(() =>
        {
            farthest = Math.Max(farthest, Vector2.Distance(spawn, enemy.transform.position));
            return false;
        }, 300);
        // Wandering must move the enemy at least 0.15 from its spawn but never more than 0.6, and
        // it must not start a chase.
        Assert.InRange(farthest, 0.15f, 0.6f);
        Assert.False(Play.Get<bool>(enemy, "isChasing"));
    }

    [Fact]
    public void DetectsWithinAlertRadiusInSightAndRemembersUntilMemoryRadius()
    {
        Play.Level();
        EnemyAI enemy = Play.Find<EnemyAI>();
        // Walking right for 47 frames ends within 4 units of the enemy, yet the enemy does not
        // detect the player without a line of sight.
        Play.Feed("h=1 wait=46", "h=0");
        Assert.True(DistanceToPlayer(enemy) < 4f);
        Assert.False(Play.Get<bool>(enemy, "playerInDetection"));

        // Going up for 32 frames and then right for 11 brings the player into view, and the enemy
        // detects it.
        Play.Feed("h=0 v=1 wait=31", "h=1 v=0 wait=10", "h=0 v=0");
        Assert.True(Play.Get<bool>(enemy, "playerInDetection"));

        Play.Feed("h=-1");
        // The check inside the loop runs every frame: as long as the player is within 7 units,
        // detection must hold; the loop stops once the player is past 7.5, where detection has to
        // be gone.
        Assert.True(Play.Until(() =>
        {
            Assert.True(Play.Get<bool>(enemy, "playerInDetection") || DistanceToPlayer(enemy) > 7f);
            return DistanceToPlayer(enemy) > 7.5f;
        }));
        Assert.False(Play.Get<bool>(enemy, "playerInDetection"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void ChasesAlongThePathRoundTheWallUntilInAttackRange(int steering)
    {
        Play.Level();
        EnemyAI enemy = Play.Find<EnemyAI>();
        // Runs the chase once with attackVariant set to 1 and once with 2.
        Play.Set(enemy, "attackVariant", steering);
        Play.ShowAndHide();
        float besideWall = 0f;
        Assert.True(Play.Until(() =>
        {
            // Records how far from y 0 the enemy gets while it is within 0.25 of x 4.5, the wall's
            // line; more than 1.5 means it went round the wall's end instead of pressing against
            // it.
            if (Math.Abs(enemy.transform.position.x - 4.5f) < 0.25f)
            {
                besideWall = Math.Max(besideWall, Math.Abs(enemy.transform.position.y));
            }
            return DistanceToPlayer(enemy) <= enemy.attackRange;
        }));
        Assert.True(besideWall > 1.5f);
    }

    [Fact]
    public void AttackRangeBandsPickTheLongOrCloseAttack()
    {
        // Each case gives a distance east of the player, whether the enemy attacks, and whether it
        // retreats afterwards: at 2 it does not attack; at 1.2 it uses the long attack and
        // retreats; at 0.5 it uses the close attack and does not retreat.
        foreach ((float distance, bool attacks, bool retreats) in new[] { (2f, false, false), (1.2f, true, true), (0.5f, true, false) })
        {
            Play.Level();
            EnemyAI enemy = Play.Find<EnemyAI>();
            enemy.transform.position = Player.transform.position + new Vector3(distance, 0f, 0f);
            Play.Feed("", "");
            // canAttack turns false once an attack has started, so its negation stands for
            // "attacked".
            Assert.Equal(attacks, !Play.Get<bool>(enemy, "canAttack"));
            // 55 frames are enough for the attack to finish before the retreat flag is read.
            Play.Feed("wait=55");
            Assert.Equal(retreats, Play.Get<bool>(enemy, "isRetreating"));
        }
    }

    [Fact]
    public void AttackHurtsThePlayerWithKnockbackAndHitboxFacesIt()
    {
        Play.Level();
        EnemyAI enemy = Play.Find<EnemyAI>();
        // The enemy's second child is the hitbox parent; after one frame its right axis has to
        // point at the player to within a dot product of 0.99.
        Transform hitParent = enemy.transform.GetChild(1);
        Play.Feed("");
        Vector2 toPlayer = (Player.transform.position - hitParent.position).normalized;
        Assert.True(Vector2.Dot(toPlayer, hitParent.right) > 0.99f);

        Play.ShowAndHide();
        Assert.True(Play.Until(() => Player.currentHealth < Player.maxHealth));
        // One enemy hit costs the player 2 health and pushes it away from the enemy.
        Assert.Equal(Player.maxHealth - 2, Player.currentHealth);
        Assert.True(Player.isKnocked);
        Assert.True(Vector2.Dot(Player.rb2d.velocity, Player.transform.position - enemy.transform.position) > 0f);
    }

    // The enemy, lured to the player and left standing while the player hides in smoke, takes one
    // sword hit.
    private static Enemy HitStandingEnemy()
    {
        Play.Level();
        Enemy enemy = Play.LureEnemy(1f).GetComponent<Enemy>();
        // R throws a smoke bomb, so the enemy loses the player and comes to rest; waiting for its
        // speed to drop below 0.01 means any later velocity comes from the hit alone.
        Play.Feed("R");
        Assert.True(Play.Until(() => enemy.rb2d.velocity.magnitude < 0.01f, 400));
        Play.Feed(Play.MouseAt(enemy.transform.position), "Mouse0");
        return enemy;
    }

    [Fact]
    public void DamageTriggersHurtAndKnocksBackAwayFromTheAttacker()
    {
        Enemy enemy = HitStandingEnemy();
        Assert.Equal(enemy.maxHealth - Player.attackDamage, enemy.currentHealth);
        Assert.True(enemy.animator.GetCurrentAnimatorStateInfo(0).IsName("Hurt"));
        Assert.True(Vector2.Dot(enemy.rb2d.velocity, enemy.transform.position - Player.transform.position) > 0f);
    }

    [Fact]
    public void HealthBarShowsOnDamageWithItsColourAndFollowsTheEnemyOnScreen()
    {
        Enemy enemy = HitStandingEnemy();
        Slider slider = enemy.Healthbar.Slider;
        Assert.True(slider.gameObject.activeSelf);
        Assert.Equal(9f, slider.value);
        // At 9 of 10 health, the fill colour is 0.9 of the way from low to high; only the green
        // channel is compared, to 3 decimals.
        Color expected = Color.Lerp(enemy.Healthbar.low, enemy.Healthbar.high, 0.9f);
        Assert.Equal(expected.g, slider.fillRect.GetComponent<Image>().color.g, 3);
        // After one more frame, the slider sits at the screen point of the enemy's position plus
        // the bar's offset.
        Play.Feed("");
        Vector3 screen = Camera.main.WorldToScreenPoint(enemy.transform.position + enemy.Healthbar.offset);
        Assert.Equal(screen.x, slider.transform.position.x, 2);
        Assert.Equal(screen.y, slider.transform.position.y, 2);
    }

    [Fact]
    public void HealthBarIsHiddenAtFullHealth()
    {
        Play.Level();
        Assert.False(Play.Find<Enemy>().Healthbar.Slider.gameObject.activeSelf);
        // A first update below full health, before the enemy's Start, shows that health.
        Play.Menu();
        // Unlike Play.Level, no empty frame follows the click, so SetHealth runs before the
        // enemy's first update.
        Play.Feed("click=PlayGame");
        Healthbars healthbar = Play.Find<Enemy>().Healthbar;
        healthbar.SetHealth(5, 10);
        Assert.Equal(5f, healthbar.Slider.value);
    }

    [Fact]
    public void DeathStopsTheAIAndCancelsItsRepeatingPathUpdates()
    {
        Play.Level();
        EnemyAI ai = Play.LureEnemy(1.5f);
        Enemy enemy = ai.GetComponent<Enemy>();
        // Damage equal to maxHealth kills the enemy in one call; after two frames the Enemy, the
        // AI and the collider are all disabled.
        enemy.TakeDamage(enemy.maxHealth);
        Play.Feed("", "");
        Assert.False(enemy.enabled);
        Assert.False(ai.enabled);
        Assert.False(enemy.GetComponent<Collider2D>().enabled);
        Path path = Play.Get<Path>(ai, "path");
        // The player walks near enough for the detection flag to turn true, yet the path must
        // still be the same object 50 frames later, which shows that no new path was made.
        Play.Feed("h=1 wait=10", "h=0 wait=40");
        Assert.True(Play.Get<bool>(ai, "playerInDetection"));
        Assert.Same(path, Play.Get<Path>(ai, "path"));
    }

    [Fact]
    public void BanditSpotsChasesAndFiresAnArrowThatHurtsThePlayerThenRetreats()
    {
        Play.Level();
        BanditEnemyAI bandit = Play.Find<BanditEnemyAI>();
        // The player steps up, then left for 62 frames, into the bandit's view.
        Play.Feed("v=1 wait=31", "h=-1 v=0 wait=61", "h=0");
        Assert.True(Play.Until(() => Object.FindObjectsOfType<EnemyProjectile>().Length > 0));
        Assert.True(Play.Until(() => Player.currentHealth < Player.maxHealth, 100));
        // The bandit's arrow costs 1 health and knocks the player back, and within 100 more frames
        // the bandit retreats.
        Assert.Equal(Player.maxHealth - 1, Player.currentHealth);
        Assert.True(Player.isKnocked);
        Assert.True(Play.Until(() => Play.Get<bool>(bandit, "isRetreating"), 100));
    }

    [Fact]
    public void BanditStrikesInMeleeWhenClose()
    {
        Play.Level();
        BanditEnemyAI bandit = Play.Find<BanditEnemyAI>();
        // Half a unit west of the player, the bandit strikes in melee: 2 health within 20 frames
        // and no arrow at all.
        bandit.transform.position = Player.transform.position + new Vector3(-0.5f, 0f, 0f);
        Assert.True(Play.Until(() => Player.currentHealth < Player.maxHealth, 20));
        Assert.Equal(Player.maxHealth - 2, Player.currentHealth);
        Assert.Empty(Object.FindObjectsOfType<EnemyProjectile>());
    }

    [Fact]
    public void EnemyArrowHurtsACrateAndStopsAtAWall()
    {
        Play.Level();
        BanditEnemyAI bandit = Play.Find<BanditEnemyAI>();
        DestructableElement crate = Play.Find<DestructableElement>();
        foreach (Vector3 start in new[] { new Vector3(-1.5f, -2f, 0f), new Vector3(2f, 1f, 0f) })
        {
            // Each arrow is made from the bandit's own prefab at a fixed start point and aimed
            // with the bandit's transform, so it flies without waiting for the bandit to shoot.
            GameObject arrow = Object.Instantiate(Play.Get<GameObject>(bandit, "bulletPrefab"), start, Quaternion.identity);
            arrow.GetComponent<EnemyProjectile>().TakeArrowInfoENEMY(bandit.transform);
            Assert.True(Play.Until(() => Object.FindObjectsOfType<EnemyProjectile>().Length == 0, 200));
            // Each arrow must vanish within 200 frames and stop short of the wall at x 4.5.
            Assert.True(arrow.transform.position.x < 4.5f);
        }
        // One arrow struck the crate, leaving it at 1 health and pushed east, and neither arrow
        // reached the player.
        Assert.Equal(1, Play.Get<int>(crate, "currentHealth"));
        Assert.True(crate.GetComponent<Rigidbody2D>().velocity.x > 0f);
        Assert.Equal(Player.maxHealth, Player.currentHealth);
    }
}
