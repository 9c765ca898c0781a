/*
 * Checks the player's controls by feeding input lines into a fresh level: walking speed and
 * diagonals, lunge speeds during attacks, the dash with its layer swap and cooldown, weapon
 * switching, cycling the target layer, aiming the weapon holder, the smoke bomb, and the state
 * machine's attack flag.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    private static PlayerCombatDynamic Player => Play.Player;

    [Fact]
    public void MovesAtMoveSpeedWithDiagonalsNormalized()
    {
        Play.Level();
        Play.Feed("h=1 v=1");
        Vector3 start = Player.transform.position;
        Play.Feed("wait=49");
        Vector3 moved = Player.transform.position - start;
        // 3.5 units per second over 50 frames of 0.02 s gives 3.5 × 0.02 × 50 = 3.5 units, and
        // equal x and y show that a diagonal is no faster than a straight line.
        Assert.Equal(3.5f * 0.02f * 50, moved.magnitude, 2);
        Assert.Equal(moved.x, moved.y, 3);
    }

    [Fact]
    public void MoveSpeedLungesDuringSwingShotAndSmokeToss()
    {
        Play.Level();
        Play.Feed("Mouse0");
        // While a swing plays, moveSpeed holds the lunge value; 20 frames later it is back to the
        // default.
        Assert.Equal(Player.lungeDistance, Player.moveSpeed);
        Play.Feed("wait=20");
        Assert.Equal(Player.moveSpeedDefault, Player.moveSpeed);
        Play.Feed("R");
        // The smoke toss needs one frame after R before its lunge speed shows.
        Play.Feed("");
        Assert.Equal(Player.lungeDistanceSmokeBomb, Player.moveSpeed);
        Play.Feed("Alpha2", "Mouse0");
        Assert.Equal(Player.lungeDistanceRanged, Player.moveSpeed);
    }

    [Fact]
    public void DashSwapsLayersMovesFastThenCoolsDown()
    {
        Play.Level();
        int playerLayer = LayerMask.NameToLayer("Player");
        int invulnerable = LayerMask.NameToLayer("PlayerInvuln");
        Transform detector = Player.transform.GetChild(1);
        Play.Feed("h=1");
        float start = Player.transform.position.x;
        Play.Feed("Space", "wait=4");
        Assert.True(Player.isDashing);
        // During the dash the body moves to PlayerInvuln while the detector, the second child,
        // moves to Player; once the dash ends they swap back.
        Assert.Equal(invulnerable, Player.gameObject.layer);
        Assert.Equal(playerLayer, detector.gameObject.layer);

        Play.Feed("wait=10");
        Assert.False(Player.isDashing);
        Assert.Equal(playerLayer, Player.gameObject.layer);
        Assert.Equal(invulnerable, detector.gameObject.layer);
        // Ten frames after the dash, the player has covered more than 2.5 units and the dash is
        // cooling down; 50 more frames make it ready again.
        Assert.True(Player.transform.position.x - start > 2.5f);
        Assert.False(Player.canDash);
        Play.Feed("wait=50");
        Assert.True(Player.canDash);
    }

    [Fact]
    public void DashAndSmokeAreRefusedWhileAWeaponPlaysItsAttack()
    {
        Play.Level();
        // Space and R come in one line, so both are pressed in the same frame while the sword's
        // attack plays, and both are refused.
        Play.Feed("h=1", "Mouse0", "Space R");
        Assert.False(Player.isDashing);
        Assert.True(Player.canDash);
        Assert.False(Player.isSmokeBombing);
        Assert.Empty(Object.FindObjectsOfType<SmokeScreen>());
    }

    [Fact]
    public void NumberKeysSwitchWeapons()
    {
        Play.Level();
        Play.Feed("Alpha2");
        Assert.False(Player.weaponMelee.activeSelf);
        Assert.True(Player.weaponRanged.activeSelf);
        Assert.True(Player.isRanged);
        Play.Feed("Alpha1");
        Assert.True(Player.weaponMelee.activeSelf);
        Assert.False(Player.weaponRanged.activeSelf);
        Assert.True(Player.isMelee);
    }

    [Fact]
    public void EAndQCycleTheTargetLayer()
    {
        Play.Level();
        string[] expected = { "Combat A", "Combat B", "Combat C" };
        foreach (string layer in expected)
        {
            Play.Feed("E");
            Assert.Equal(LayerMask.GetMask(layer), Player.enemyLayers.value);
        }
        // Q walks the layers back from Combat C to B and A, then wraps round to C.
        foreach (string layer in new[] { "Combat B", "Combat A", "Combat C" })
        {
            Play.Feed("Q");
            Assert.Equal(LayerMask.GetMask(layer), Player.enemyLayers.value);
        }
    }

    [Fact]
    public void WeaponHolderTurnsToTheMouseAndFlipsOnTheLeft()
    {
        Play.Level();
        Transform holder = Player.transform.GetChild(0);
        SpriteRenderer sprite = Player.weaponMelee.GetComponent<SpriteRenderer>();
        Play.Feed(Play.MouseAt(new Vector3(2f, 2f, 0f)));
        // Aiming along the diagonal gives equal x and y on the holder's right axis, with the
        // sprite not flipped; aiming left flips it.
        Assert.Equal(holder.right.x, holder.right.y, 3);
        Assert.False(sprite.flipY);
        Play.Feed(Play.MouseAt(new Vector3(-2f, -0.1f, 0f)));
        Assert.Equal(-1f, holder.right.x, 2);
        Assert.True(sprite.flipY);
    }

    [Fact]
    public void SmokeBombHidesThePlayerInsideItOnly()
    {
        Play.Level();
        // The smoke needs one frame after R to hide the player.
        Play.Feed("R", "");
        Assert.False(Player.isVisible);
        Assert.True(Player.isSmokeBombing);
        Assert.False(Player.canSmoke);
        // Walking right for 51 frames leaves the smoke, so the player is visible again; the smoke
        // bomb stays unavailable until some 10 seconds have passed.
        Play.Feed("h=1 wait=50");
        Assert.True(Player.isVisible);
        Assert.False(Player.isSmokeBombing);
        Play.Feed("h=0 wait=500");
        Assert.True(Player.canSmoke);
    }

    [Fact]
    public void AttackFlagIsSetOnceAWeaponPlaysItsAttack()
    {
        Play.Level();
        StateMachine stateMachine = Play.Find<StateMachine>();
        Play.Feed("");
        // Without an attack the flag stays false; a single Mouse0 frame sets it.
        Assert.False(stateMachine.isAttacking);
        Play.Feed("Mouse0");
        Assert.True(stateMachine.isAttacking);
    }
}
