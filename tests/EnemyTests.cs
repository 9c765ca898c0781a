using System;
using Pathfinding;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    private static PlayerCombatDynamic Player => Play.Player;

    private static float DistanceToPlayer(Component enemy) => Vector2.Distance(enemy.transform.position, Player.transform.position);

    // The player shows itself past the east wall's end, then steps back behind the wall.
    private static void ShowThenHide()
    {
        Play.Feed("v=1 wait=31", "h=1 v=0 wait=61", "h=0 wait=5", "h=-1 v=-1 wait=20", "h=0 v=0");
    }

    [Fact]
    public void WandersRoundItsSpawnWhileThePlayerIsAway()
    {
        Play.Level();
        EnemyAI enemy = Play.Find<EnemyAI>();
        Vector2 spawn = enemy.transform.position;
        float farthest = 0f;
        Play.Until(() =>
        {
            farthest = Math.Max(farthest, Vector2.Distance(spawn, enemy.transform.position));
            return false;
        }, 300);
        Assert.InRange(farthest, 0.15f, 0.6f);
        Assert.False(Play.Get<bool>(enemy, "isChasing"));
    }

    [Fact]
    public void DetectsWithinAlertRadiusInSightAndRemembersUntilMemoryRadius()
    {
        Play.Level();
        EnemyAI enemy = Play.Find<EnemyAI>();
        Play.Feed("h=1 wait=46", "h=0");
        Assert.True(DistanceToPlayer(enemy) < 4f);
        Assert.False(Play.Get<bool>(enemy, "playerInDetection"));

        Play.Feed("h=0 v=1 wait=31", "h=1 v=0 wait=10", "h=0 v=0");
        Assert.True(Play.Get<bool>(enemy, "playerInDetection"));

        Play.Feed("h=-1");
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
        Play.Set(enemy, "attackVariant", steering);
        ShowThenHide();
        float besideWall = 0f;
        Assert.True(Play.Until(() =>
        {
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
        foreach ((float distance, bool attacks, bool retreats) in new[] { (2f, false, false), (1.2f, true, true), (0.5f, true, false) })
        {
            Play.Level();
            EnemyAI enemy = Play.Find<EnemyAI>();
            enemy.transform.position = Player.transform.position + new Vector3(distance, 0f, 0f);
            Play.Feed("", "");
            Assert.Equal(attacks, !Play.Get<bool>(enemy, "canAttack"));
            Play.Feed("wait=55");
            Assert.Equal(retreats, Play.Get<bool>(enemy, "isRetreating"));
        }
    }

    [Fact]
    public void AttackHurtsThePlayerWithKnockbackAndHitboxFacesIt()
    {
        Play.Level();
        EnemyAI enemy = Play.Find<EnemyAI>();
        Transform hitParent = enemy.transform.GetChild(1);
        Play.Feed("");
        Vector2 toPlayer = (Player.transform.position - hitParent.position).normalized;
        Assert.True(Vector2.Dot(toPlayer, hitParent.right) > 0.99f);

        ShowThenHide();
        Assert.True(Play.Until(() => Player.currentHealth < Player.maxHealth));
        Assert.Equal(Player.maxHealth - 2, Player.currentHealth);
        Assert.True(Player.isKnocked);
        Assert.True(Vector2.Dot(Player.rb2d.velocity, Player.transform.position - enemy.transform.position) > 0f);
    }
}
