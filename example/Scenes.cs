/*
 * Builds the game's scenes and prefabs in code, for Host to register and load. BuildPrefabs has to
 * run first: it fills the three prefab fields inside Engine.BuildPrefab, and Level later hands
 * those templates to the player's and the bandit's fields. Menu and Level are given to
 * SceneManager.AddScene as scene builders. Make creates and places each object, and Set writes
 * private inspector fields.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes and prefabs, built in code as the editor would save them: objects laid out as the
/// scripts read them, with the inspector values the jobs need; the rest keep the scripts' defaults.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Null until BuildPrefabs runs, so a Level built before it would hand null prefabs to the
    /// scripts.
    /// </summary>
    private static GameObject arrowPrefab;
    private static GameObject smokeBombPrefab;
    private static GameObject enemyArrowPrefab;

    public static void BuildPrefabs()
    {
        // Built inside Engine.BuildPrefab, so the arrow is a template that is never updated; its
        // script's rb2d points at the projectile's own body.
        arrowPrefab = Engine.BuildPrefab(() =>
        {
            GameObject arrow = Projectile("CorvoArrow");
            arrow.AddComponent<CorvoArrow>().rb2d = arrow.GetComponent<Rigidbody2D>();
            return arrow;
        });
        smokeBombPrefab = Engine.BuildPrefab(() => new GameObject("SmokeBomb", typeof(SmokeScreen)));
        enemyArrowPrefab = Engine.BuildPrefab(() =>
        {
            GameObject arrow = Projectile("EnemyArrow");
            arrow.AddComponent<EnemyProjectile>().rb2d = arrow.GetComponent<Rigidbody2D>();
            return arrow;
        });
    }

    public static void Menu()
    {
        MainCamera();
        new GameObject("Canvas", typeof(MainMenu_Start));
    }

    public static void Level()
    {
        MainCamera();
        GameObject player = Player();
        // The enemies start at x = 7 and x = -7, with the player at 0. The walls at ±4.5 span y
        // -1.5 to 1.5, so each wall stands on the straight line between the player and one enemy.
        Enemy<EnemyAI>("Enemy", 7f);
        // Set throws unless BanditEnemyAI has a private bulletPrefab field marked SerializeField.
        Set(Enemy<BanditEnemyAI>("Bandit", -7f), "bulletPrefab", enemyArrowPrefab);
        Wall(4.5f);
        Wall(-4.5f);

        // The crate is on Combat C, the layer in the player's enemyLayers mask, so player attacks
        // look for it as they do for enemies.
        GameObject crate = Make("Crate", 0f, -2f, null, typeof(Rigidbody2D), typeof(DestructableElement));
        crate.tag = "AttackDetector";
        crate.layer = LayerMask.NameToLayer("Combat C");
        Body(crate);
        crate.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);

        // Above the player, so the line to its centre misses the collider at its feet.
        Make("Door", 0f, 2.5f, null, typeof(Interactor)).GetComponent<Interactor>().interactRange = 1.5f;

        // PauseMenu is deactivated before the scene wakes, so Engine.Wake skips it and its Awake
        // waits until the menu is shown.
        GameObject canvas = Make("Canvas", 0f, 0f, null, typeof(EscapeMenu));
        GameObject pauseMenu = Make("PauseMenu", 0f, 0f, canvas.transform);
        pauseMenu.SetActive(false);
        canvas.GetComponent<EscapeMenu>().pauseMenuUI = pauseMenu;

        // The three riders carry a 3D Rigidbody and no script; only the controller is given the
        // player's transform.
        Make("BanditRiders", 0f, 0f, null, typeof(BanditController)).GetComponent<BanditController>().player = player.transform;
        Make("Rider", -3f, -5f, null, typeof(Rigidbody));
        Make("Rider", 3f, -5f, null, typeof(Rigidbody));
        Make("Rider", 0f, -8f, null, typeof(Rigidbody));
    }

    /// <summary>
    /// Child 0 the weapon holder, whose first child is the melee weapon with the attack point as its
    /// first child; child 1 the attack detector. The body collider sits at the feet.
    /// </summary>
    private static GameObject Player()
    {
        GameObject player = Make("Player", 0f, 0f, null, typeof(Rigidbody2D), typeof(Animator), typeof(PlayerCombatDynamic), typeof(StateMachine));
        player.tag = "Player";
        player.layer = LayerMask.NameToLayer("Player");
        CircleCollider2D body = player.AddComponent<CircleCollider2D>();
        body.radius = 0.2f;
        // With radius 0.2 and offset -0.25, the circle spans local y -0.45 to -0.05, the player's
        // feet.
        body.offset = new Vector2(0f, -0.25f);

        // The holder is made before the detector, and the sword before the bow, to follow the
        // child order in the summary above.
        GameObject holder = Make("WeaponHolder", 0f, 0f, player.transform, typeof(WeaponParent));
        GameObject sword = Weapon("Sword", holder);
        Make("AttackPoint", 0.4f, 0f, sword.transform);
        BoxCollider2D stab = Make("StabPoint", 0.4f, 0f, sword.transform).AddComponent<BoxCollider2D>();
        stab.isTrigger = true;
        stab.size = new Vector2(0.8f, 0.8f);
        GameObject bow = Weapon("Bow", holder);
        // The bow starts inactive.
        bow.SetActive(false);

        GameObject detector = Make("AttackDetector", 0f, 0f, player.transform);
        // The detector is a trigger on PlayerInvuln, a separate layer from the body's Player
        // layer.
        detector.layer = LayerMask.NameToLayer("PlayerInvuln");
        CircleCollider2D detectorCollider = detector.AddComponent<CircleCollider2D>();
        detectorCollider.radius = 0.35f;
        detectorCollider.isTrigger = true;

        PlayerCombatDynamic combat = player.GetComponent<PlayerCombatDynamic>();
        combat.rb2d = player.GetComponent<Rigidbody2D>();
        combat.weaponMelee = sword;
        combat.weaponRanged = bow;
        combat.enemyLayers = LayerMask.GetMask("Combat C");
        combat.smokeBombPrefab = smokeBombPrefab;
        // Each Set needs a private field marked SerializeField with this exact name on the runtime
        // type, or it throws.
        Set(combat, "animator", player.GetComponent<Animator>());
        Set(combat, "bulletPrefab", arrowPrefab);
        Set(combat, "attackPoint2", stab);
        Set(combat, "attack2TTP", 0.1f);
        Set(combat, "attack2Time", 0.3f);
        Set(combat, "attack2CoolDown", 1f);

        StateMachine stateMachine = player.GetComponent<StateMachine>();
        Set(stateMachine, "animatorMelee", sword.GetComponent<Animator>());
        Set(stateMachine, "animatorRanged", bow.GetComponent<Animator>());
        return player;
    }

    private static GameObject Weapon(string name, GameObject holder)
    {
        GameObject weapon = Make(name, 0.3f, 0f, holder.transform, typeof(Animator), typeof(SpriteRenderer));
        weapon.GetComponent<Animator>().AddTransition("Fire", "Corvo_Attack", 0.3f);
        return weapon;
    }

    /// <summary>
    /// Child 0 the graphics with the animator, child 1 the hit parent with the hit point, child 2 the
    /// health bar with its slider and fill.
    /// </summary>
    private static T Enemy<T>(string name, float x) where T : MonoBehaviour
    {
        // The AI script T and Enemy share one object, and Enemy.AIscript is set to that T below.
        GameObject enemy = Make(name, x, 0f, null, typeof(Rigidbody2D), typeof(Pathfinding.Seeker), typeof(T), typeof(Enemy));
        enemy.tag = "Enemy";
        enemy.layer = LayerMask.NameToLayer("Combat C");
        Body(enemy);
        enemy.AddComponent<CircleCollider2D>().radius = 0.25f;

        Animator animator = Make("EnemyGFX", 0f, 0f, enemy.transform, typeof(Animator), typeof(SpriteRenderer)).GetComponent<Animator>();
        animator.AddTransition("Attack", "Attack", 0.3f);
        animator.AddTransition("Hurt", "Hurt", 0.2f);
        GameObject hitParent = Make("EnemyHitParent", 0f, 0f, enemy.transform, typeof(EnemyHitParent));
        Make("HitPoint", 0.3f, 0f, hitParent.transform);

        Healthbars healthbar = Make("Healthbar", 0f, 0f, enemy.transform, typeof(Healthbars)).GetComponent<Healthbars>();
        // Slider and Fill are made directly rather than through Make, so no local position is set;
        // they are only parented.
        GameObject slider = new GameObject("Slider", typeof(RectTransform), typeof(Slider));
        slider.transform.parent = healthbar.transform;
        GameObject fill = new GameObject("Fill", typeof(RectTransform), typeof(Image));
        fill.transform.parent = slider.transform;
        healthbar.Slider = slider.GetComponent<Slider>();
        healthbar.Slider.fillRect = (RectTransform)fill.transform;
        healthbar.low = Color.red;
        healthbar.high = Color.green;
        // The offset is 0.6 units above the enemy.
        healthbar.offset = new Vector3(0f, 0.6f, 0f);

        Enemy health = enemy.GetComponent<Enemy>();
        health.animator = animator;
        health.rb2d = enemy.GetComponent<Rigidbody2D>();
        health.Healthbar = healthbar;
        health.AIscript = enemy.GetComponent<T>();
        // The AI component is returned so the caller can Set its private fields, as Level does for
        // the bandit's bulletPrefab.
        return enemy.GetComponent<T>();
    }

    // Mass and drag give the enemies' forces a walking speed of about 1.3 units a second.
    private static void Body(GameObject gameObject)
    {
        // Body expects a Rigidbody2D on the object already. Enemy and Level both add one through
        // Make before calling it.
        Rigidbody2D rb2d = gameObject.GetComponent<Rigidbody2D>();
        rb2d.mass = 350f;
        rb2d.drag = 10f;
    }

    private static void Wall(float x)
    {
        GameObject wall = Make("Wall", x, 0f, null);
        wall.tag = "Colliders";
        wall.layer = LayerMask.NameToLayer("Colliders");
        // The Seeker's grid treats nodes under this 0.5 by 3 box as blocked, because the wall is
        // on the Colliders layer.
        wall.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 3f);
    }

    private static GameObject Projectile(string name)
    {
        // The radius-0.1 collider is a trigger, so the arrow overlaps what it meets instead of
        // bouncing.
        GameObject arrow = new GameObject(name, typeof(Rigidbody2D));
        CircleCollider2D collider = arrow.AddComponent<CircleCollider2D>();
        collider.radius = 0.1f;
        collider.isTrigger = true;
        return arrow;
    }

    private static void MainCamera()
    {
        GameObject camera = Make("Main Camera", 0f, 0f, null, typeof(Camera));
        camera.tag = "MainCamera";
        // With orthographicSize 5, PixelsPerUnit is 600 / 10 = 60. From x, y = 0 the 800 x 600
        // screen then spans x ±6.67 and y ±5, and Host's starting mouse at the screen centre maps
        // to world x, y (0, 0).
        camera.transform.position = new Vector3(0f, 0f, -10f);
    }

    private static GameObject Make(string name, float x, float y, Transform parent, params Type[] components)
    {
        GameObject gameObject = new GameObject(name, components);
        // The parent is set before localPosition, so x and y are relative to the parent, or are
        // world coordinates when the parent is null.
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = new Vector3(x, y, 0f);
        return gameObject;
    }

    // The inspector's part for private fields, which it shows only when marked [SerializeField].
    private static void Set(object target, string name, object value)
    {
        // Only non-public instance fields are searched, so a public field name is not found and
        // the call throws.
        FieldInfo field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
        if (!field.IsDefined(typeof(SerializeField)))
        {
            throw new InvalidOperationException(name + " is not serialized, so the inspector can't set it");
        }
        field.SetValue(target, value);
    }
}
