// The host's scene: built in code as Unity loads the game's scene, with each script's serialized
// fields set as the engine's serializer would (the scripts' own defaults otherwise).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code and keeps the objects that the host loop and the tests read
/// back. The constructor first resets the engine's static scene, coroutines and input. It then
/// creates the camera, the lids, the fade image, the player, the tagged pickups and the enemy
/// manager, and writes the scripts' fields by reflection through Set. The enemy prefab is built
/// with inScene false, so it stays off the scene list and gets no Awake or Start until Instantiate
/// copies it in. Status reports the current state on one line, and quit turns true once
/// Application.quitting fires.
/// </summary>
public class GameScene
{
    public readonly GameObject player, topEyelid;
    public readonly SpriteRenderer playerSprite;
    public readonly PlayerEyesControl eyes;
    public readonly Image fade;
    public readonly EnemyManager enemyManager;
    /// <summary>
    /// Set by the handler added in the constructor; the host loop stops reading input once it is
    /// true.
    /// </summary>
    public bool quit;

    public GameScene()
    {
        // Must come first: it empties the static scene list, coroutines, trigger pairs and held
        // keys, so the objects made below are the only ones that tag lookups find.
        Engine.Reset();
        Application.quitting += () => quit = true;
        // Camera.main finds the camera by this tag, and Status and the tests read its cullingMask.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

        topEyelid = Eyelid("Top Eyelid");
        GameObject bottomEyelid = Eyelid("Bottom Eyelid");
        fade = new GameObject("Fade").AddComponent<Image>();
        // Starts with zero alpha; the tests compare this alpha with the top lid's y scale while
        // Space is held.
        fade.color = new Color(0, 0, 0, 0);

        // A radius .5 collider at the origin; the Rigidbody2D added below is what lets its
        // overlaps count in Engine.Physics, which skips pairs where neither object has one.
        player = Thing("Player", "Player", 0, 0, .5f);
        playerSprite = player.AddComponent<SpriteRenderer>();
        Sprite idle = Art("idle");
        playerSprite.sprite = idle;
        Rigidbody2D body = player.AddComponent<Rigidbody2D>();
        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        // Private serialized fields are written directly; a misspelt name makes GetField return
        // null and the call throw.
        Set(movement, "playerSprite", playerSprite);
        Set(movement, "idleSprite", idle);
        Set(movement, "moveSprite", Art("move"));
        Set(movement, "surprisedSprite", Art("surprised"));
        Set(movement, "PlayerRB", body);
        eyes = player.AddComponent<PlayerEyesControl>();
        // The tests read these two masks back from Camera.main.cullingMask: 2 while the eyes are
        // fully closed, 1 once they are open.
        Set(eyes, "EyesOpenLayers", (LayerMask)1);
        Set(eyes, "EyesClosedLayers", (LayerMask)2);
        Set(eyes, "TopEyelid", topEyelid);
        Set(eyes, "BottomEyelid", bottomEyelid);
        Set(eyes, "fade", fade);
        player.AddComponent<PlayerInteraction>();

        // A radius 2 circle around the player's start, so the player begins inside it; the trash
        // and the souls lie four units out along the axes, and a player circle touches one once
        // the centres are less than 1 apart.
        Thing("Safe Space", "SafeSpace", 0, 0, 2);
        Thing("Trash", "Trash", 4, 0, .5f);
        Thing("Trash", "Trash", 0, 4, .5f);
        Thing("Good Soul", "GoodSoul", -4, 0, .5f);
        Thing("Good Soul", "GoodSoul", 0, -4, .5f);

        enemyManager = new GameObject("Enemy Manager").AddComponent<EnemyManager>();
        // Three points for two eyes.
        Set(enemyManager, "eyeSpawnPoints", new List<Transform> { Point(10, 10), Point(-10, 10), Point(10, -10) });
        Set(enemyManager, "eyeAmount", 2);
        Set(enemyManager, "playerTransform", player.transform);
        // The prefab's scripts run only in the copies that Instantiate makes.
        Set(enemyManager, "eyeEnemyPrefab", EyeEnemyPrefab());
    }

    /// <summary>Kept out of the scene, as Unity keeps a prefab asset.</summary>
    static GameObject EyeEnemyPrefab()
    {
        // The root carries the collider, AIPath and destination setter, while the sprite scripts
        // sit on a child, which is why Status and the tests use GetComponentInChildren.
        GameObject root = Thing("Eye Enemy", "Enemy", 0, 0, .5f, false);
        AIPath path = root.AddComponent<AIPath>();
        root.AddComponent<AIDestinationSetter>();
        // Also kept off the scene; only the transform parent link joins it to root, and CopyInto
        // follows that link to copy it.
        var child = new GameObject("Eye Sprite", false);
        child.transform.parent = root.transform;
        SpriteRenderer renderer = child.AddComponent<SpriteRenderer>();
        List<Sprite> sprites = new List<Sprite> { Art("eye 1"), Art("eye 2"), Art("eye 3") };
        renderer.sprite = sprites[0];
        EyeEnemyAnimation animation = child.AddComponent<EyeEnemyAnimation>();
        Set(animation, "sprites", sprites);
        Set(animation, "enemySprite", renderer);
        EnemyGraphics graphics = child.AddComponent<EnemyGraphics>();
        // This points into the prefab's hierarchy, so Instantiate redirects it to the copy's own
        // AIPath.
        graphics.aiPath = path;
        Set(graphics, "enemySprite", renderer);
        return root;
    }

    /// <summary>
    /// Searches only the runtime type, with any visibility; a private field declared in a base
    /// class is not found, and the call then throws.
    /// </summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Each tagged thing gets a CircleCollider2D, the only collider the physics step tests for
    /// overlap.
    /// </summary>
    static GameObject Thing(string name, string tag, float x, float y, float radius, bool inScene = true)
    {
        var thing = new GameObject(name, inScene) { tag = tag };
        thing.transform.position = new Vector2(x, y);
        thing.AddComponent<CircleCollider2D>().radius = radius;
        return thing;
    }

    static GameObject Eyelid(string name)
    {
        var eyelid = new GameObject(name);
        // The lids start flat, with a y scale of 0.
        eyelid.transform.localScale = new Vector3(1, 0, 1);
        return eyelid;
    }

    static Transform Point(float x, float y)
    {
        // These have no collider, so they never take part in triggers.
        var point = new GameObject("Eye Spawn Point");
        point.transform.position = new Vector2(x, y);
        return point.transform;
    }

    /// <summary>
    /// A sprite here carries only a name, which Status prints and the tests compare.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };

    /// <summary>
    /// Counts only live objects, so a destroyed or deactivated object, or one under an inactive
    /// parent, drops out.
    /// </summary>
    public static int Count(string tag) => GameObject.FindGameObjectsWithTag(tag).Length;

    /// <summary>One line: the frame, the player, the eyes, each eye enemy and what is left to pick up.</summary>
    public string Status()
    {
        string enemies = string.Concat(GameObject.FindGameObjectsWithTag("Enemy").Select(enemy =>
        {
            SpriteRenderer sprite = enemy.GetComponentInChildren<SpriteRenderer>();
            // Casting to Vector2 drops z and prints two decimals; an enemy with no SpriteRenderer
            // below it would make this throw.
            return $" | eye {(Vector2)enemy.transform.position} alpha {sprite.color.a:0.00} {sprite.sprite.name} flipX {sprite.flipX}";
        }));
        return $"frame {Time.frameCount} | player {(Vector2)player.transform.position} {playerSprite.sprite.name} flipX {playerSprite.flipX} dead {eyes.isDead}"
            + $" | eyes closed {eyes.eyesFullyClosed} mask {Camera.main.cullingMask} fade {fade.color.a:0.00} lids {topEyelid.activeSelf}"
            + $"{enemies} | trash {Count("Trash")} souls {Count("GoodSoul")}";
    }
}
