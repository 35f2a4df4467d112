/*
 * Xunit tests that play a GameScene frame by frame through Engine.Frame with held keys. They check
 * the player, the lids, the pickups and the eye enemies through scene objects, tags, sprite names
 * and the captured console. Xunit builds a new JobTests for each test, so the constructor
 * redirects Console into log and builds a fresh scene, which resets the engine's static state.
 * Settings are changed through GameScene.Set or SpawnList before the first Run, because the first
 * frame is when the engine sends Start. At 50 frames a second, 50 frames are one second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>Each test plays the example's scene frame by frame with held keys (50 frames a second).</summary>
public class JobTests
{
    /// <summary>
    /// The three points that GameScene gives the enemy manager.
    /// </summary>
    static readonly Vector2[] spawnPoints = { new Vector2(10, 10), new Vector2(-10, 10), new Vector2(10, -10) };
    readonly StringWriter log = new StringWriter();
    readonly GameScene scene;

    public JobTests()
    {
        // Debug.Log writes to Console, so every logged message lands in log.
        Console.SetOut(log);
        scene = new GameScene();
    }

    /// <summary>
    /// Holds the same keys on every frame. Zero frames does nothing, and a Run with no keys
    /// releases them all, so a key held next counts as newly pressed.
    /// </summary>
    static void Run(int frames, params KeyCode[] keys)
    {
        for (int i = 0; i < frames; i++)
            Engine.Frame(keys);
    }

    /// <summary>Fails, rather than hangs, when the frames never end.</summary>
    static void RunWithin(int frames, params KeyCode[] keys) =>
        Assert.True(Task.Run(() => Run(frames, keys)).Wait(TimeSpan.FromSeconds(10)), "The frames never ended");

    /// <summary>
    /// Returns the manager's own list, so an InsertRange on it changes what the manager reads.
    /// </summary>
    List<Transform> SpawnList => (List<Transform>)typeof(EnemyManager).GetField("eyeSpawnPoints", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scene.enemyManager);

    static GameObject[] Enemies() => GameObject.FindGameObjectsWithTag("Enemy");

    /// <summary>
    /// Goes through Vector3 because Vector2 has no subtraction here; z is 0 on both sides.
    /// </summary>
    static float Distance(Vector2 a, Vector2 b) => ((Vector3)a - b).magnitude;

    static SpriteRenderer Renderer(GameObject enemy) => enemy.GetComponentInChildren<SpriteRenderer>();

    Vector2 PlayerPosition => scene.player.transform.position;

    [Fact]
    public void ArrowKeysMoveThePlayerAndTurnItsSprite()
    {
        Run(11, KeyCode.RightArrow);
        Assert.Equal(1, PlayerPosition.x, 3);
        // Moving right is expected to show the move sprite with flipX set; moving left clears
        // flipX, and one frame with no keys brings back idle.
        Assert.Equal(("move", true), (scene.playerSprite.sprite.name, scene.playerSprite.flipX));
        Run(3, KeyCode.LeftArrow);
        Assert.False(scene.playerSprite.flipX);
        Run(1);
        Assert.Equal("idle", scene.playerSprite.sprite.name);
    }

    [Fact]
    public void EscapeQuits()
    {
        Run(1, KeyCode.Escape);
        // The message reaches log through Debug.Log, and quit proves that Application.quitting
        // fired.
        Assert.Contains("Quitting...", log.ToString());
        Assert.True(scene.quit);
    }

    [Fact]
    public void HoldingSpaceClosesTheEyesAndReleasingOpensThem()
    {
        Run(30, KeyCode.Space);
        // While the lids close, the fade's alpha is expected to track the top lid's y scale.
        Assert.Equal(scene.topEyelid.transform.localScale.y, scene.fade.color.a);
        Run(60, KeyCode.Space);
        // After 90 held frames the eyes are fully shut, with mask 2, lids hidden and fade at half.
        Assert.Equal((true, 2, false, .5f), (scene.eyes.eyesFullyClosed, Camera.main.cullingMask, scene.topEyelid.activeSelf, scene.fade.color.a));
        Run(10);
        // Ten frames after release the closed view still holds.
        Assert.Equal(2, Camera.main.cullingMask);
        Run(80);
        // After 80 more frames the open mask 1 and the lids are back, and the lid scale rests at
        // Mathf.Epsilon, not 0.
        Assert.Equal((false, 1, true, Mathf.Epsilon), (scene.eyes.eyesFullyClosed, Camera.main.cullingMask, scene.topEyelid.activeSelf, scene.topEyelid.transform.localScale.y));
    }

    [Fact]
    public void ReleasingSpaceBeforeTheLidsAreShutNeverSwitchesTheView()
    {
        Run(25, KeyCode.Space);
        // Space is released after 25 frames, and each of the next 60 frames is checked, so even
        // one frame of the closed view fails the test.
        for (int i = 0; i < 60; i++)
        {
            Run(1);
            Assert.Equal((1, false, true), (Camera.main.cullingMask, scene.eyes.eyesFullyClosed, scene.topEyelid.activeSelf));
        }
        Assert.Equal(Mathf.Epsilon, scene.topEyelid.transform.localScale.y);
    }

    [Fact]
    public void TouchingTrashWithEyesOpenCleansItUp()
    {
        // The trash at (4, 0) is touched once the player's x passes 3, with both radii at .5.
        Run(32, KeyCode.RightArrow);
        Assert.Contains("Cleaned up trash!", log.ToString());
        Assert.Equal(1, GameScene.Count("Trash"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TrashTouchedWithEyesClosedIsCleanedOnReopeningUnlessLeftFirst(bool leaveFirst)
    {
        // The eyes are shut first, then the player walks into the trash at (4, 0) with them shut;
        // with leaveFirst it walks back left for 20 frames before Space is released.
        Run(90, KeyCode.Space);
        Run(32, KeyCode.Space, KeyCode.RightArrow);
        Run(leaveFirst ? 20 : 0, KeyCode.Space, KeyCode.LeftArrow);
        Assert.Equal(2, GameScene.Count("Trash"));
        // After 100 released frames the eyes are open, and only trash still touched then is
        // expected to be gone.
        Run(100);
        Assert.False(scene.eyes.eyesFullyClosed);
        Assert.Equal(leaveFirst ? 2 : 1, GameScene.Count("Trash"));
    }

    [Fact]
    public void TouchingASoulWithEyesClosedCollectsIt()
    {
        Run(90, KeyCode.Space);
        // Walking down from the origin reaches the soul at (0, -4) with the eyes shut.
        Run(41, KeyCode.Space, KeyCode.DownArrow);
        Assert.Contains("Collected soul", log.ToString());
        Assert.Equal(1, GameScene.Count("GoodSoul"));
    }

    [Fact]
    public void ASoulTouchedWhileTheLidsCloseIsCollectedOnceTheyAreShut()
    {
        // The soul is reached while the lids are still closing, and it must survive until they are
        // shut.
        Run(36, KeyCode.Space, KeyCode.DownArrow);
        Assert.Equal((false, 2), (scene.eyes.eyesFullyClosed, GameScene.Count("GoodSoul")));
        Run(30, KeyCode.Space);
        Assert.Equal((true, 1), (scene.eyes.eyesFullyClosed, GameScene.Count("GoodSoul")));
    }

    [Fact]
    public void AnEnemyKillsThePlayerWhoThenNoLongerMovesButCanStillQuit()
    {
        // 760 idle frames are 15.2 seconds.
        Run(760);
        Assert.Contains("YOU DIED", log.ToString());
        Assert.Equal(("surprised", true, 1f), (scene.playerSprite.sprite.name, scene.eyes.isDead, scene.fade.color.a));
        Vector2 deathPlace = PlayerPosition;
        Run(60, KeyCode.RightArrow, KeyCode.Space);
        // After death, held keys must neither move the player nor move the lids, whose scale stays
        // 0.
        Assert.Equal((deathPlace, 0f), (PlayerPosition, scene.topEyelid.transform.localScale.y));
        Run(1, KeyCode.Escape);
        Assert.True(scene.quit);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(100)]
    public void EnemiesSpawnAtDistinctPointsAndChaseThePlayer(int emptyEntries)
    {
        // Prepends null entries; with 100 of them the frame must still end in time, and both eyes
        // must land on two different real points.
        SpawnList.InsertRange(0, new Transform[emptyEntries]);
        RunWithin(1);
        GameObject[] enemies = Enemies();
        Assert.Equal(2, enemies.Length);
        Assert.Equal(2, enemies.Select(e => (Vector2)e.transform.position).Intersect(spawnPoints).Count());
        Assert.All(enemies, e => Assert.Same(scene.player.transform, e.GetComponent<AIDestinationSetter>().target));
        Run(50);
        // Each spawn point is about 14.14 from the origin; after one second at AIPath's speed of
        // 1, each eye is expected one unit nearer to the player, who has not moved.
        Assert.All(enemies, e => Assert.Equal(Distance(spawnPoints[0], default) - 1, Distance(e.transform.position, PlayerPosition), 3));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(2)]
    public void TooFewSpawnPointsSpawnNone(int emptyEntries)
    {
        // Four eyes for three usable points; with two nulls the list has five entries, yet no eye
        // may spawn.
        GameScene.Set(scene.enemyManager, "eyeAmount", 4);
        SpawnList.InsertRange(0, new Transform[emptyEntries]);
        RunWithin(1);
        Assert.Contains("Not enough eye spawn locations.", log.ToString());
        Assert.Empty(Enemies());
        // 35 frames right take the player out of the radius 2 safe space even with no enemies
        // present.
        RunWithin(35, KeyCode.RightArrow);
        Assert.False(PlayerInteraction.playerInteractInstance.isSafe);
    }

    [Fact]
    public void WithoutAPlayerTransformTheEnemiesStayPut()
    {
        GameScene.Set(scene.enemyManager, "playerTransform", null);
        Run(10);
        Assert.Contains("Player transform not assigned", log.ToString());
        // With no player transform, each eye must still sit exactly on a spawn point after 10
        // frames.
        Assert.All(Enemies(), e => Assert.Contains((Vector2)e.transform.position, spawnPoints));
    }

    [Fact]
    public void APrefabWithoutADestinationSetterIsReported()
    {
        // The root has no AIDestinationSetter, only a child with the animation script and its
        // sprite renderer.
        var prefab = new GameObject("Eye Enemy", false);
        var child = new GameObject("Eye Sprite", false);
        child.transform.parent = prefab.transform;
        GameScene.Set(child.AddComponent<EyeEnemyAnimation>(), "enemySprite", child.AddComponent<SpriteRenderer>());
        GameScene.Set(scene.enemyManager, "eyeEnemyPrefab", prefab);
        Run(1);
        Assert.Contains("Couldn't find destination setter on enemy", log.ToString());
    }

    [Fact]
    public void SafeSpacesFadeEnemiesOutAndLeavingBringsThemBackAtSpawnPoints()
    {
        Run(60);
        Assert.All(Enemies(), e => Assert.Equal(0, Renderer(e).color.a));
        Run(35, KeyCode.RightArrow);
        // Single throws unless each eye lies within .3 of exactly one spawn point, and Distinct
        // needs the two eyes on different points.
        Assert.Equal(2, Enemies().Select(e => spawnPoints.Single(p => Distance(p, e.transform.position) < .3f)).Distinct().Count());
        Run(60);
        Assert.All(Enemies(), e => Assert.Equal(1, Renderer(e).color.a));
    }

    [Fact]
    public void LeavingASafeSpaceBeforeTheFadeOutEndsFadesBackInWithoutMoving()
    {
        Run(30, KeyCode.RightArrow);
        Run(8, KeyCode.LeftArrow);
        // Right then left keeps the player inside the safe space while the fade is still running.
        Assert.True(PlayerInteraction.playerInteractInstance.isSafe);
        for (int i = 0; i < 8; i++)
        {
            Vector3[] before = Enemies().Select(e => e.transform.position).ToArray();
            Run(1, KeyCode.RightArrow);
            // AIPath moves at most .02 a frame at speed 1, so a step above .021 would mean an eye
            // jumped rather than kept chasing.
            Assert.All(Enemies().Select((e, n) => Distance(e.transform.position, before[n])), step => Assert.True(step < .021f));
        }
        Assert.False(PlayerInteraction.playerInteractInstance.isSafe);
        Run(60);
        Assert.All(Enemies(), e => Assert.Equal(1, Renderer(e).color.a));
    }

    [Fact]
    public void EyesFlickerUntilTheSpriteRoutineEnds()
    {
        Run(1);
        SpriteRenderer eye = Renderer(Enemies()[0]);
        // Over 100 frames the eye's sprite must change at least once; after EndSpriteRoutine it
        // must keep one sprite.
        Assert.True(Enumerable.Range(0, 100).Select(_ => { Run(1); return eye.sprite.name; }).Distinct().Count() > 1);
        Enemies()[0].GetComponentInChildren<EyeEnemyAnimation>().EndSpriteRoutine();
        Assert.Single(Enumerable.Range(0, 100).Select(_ => { Run(1); return eye.sprite.name; }).Distinct());
    }

    [Fact]
    public void EnemiesFaceTheirPathAndKeepTheLastFacingWhenStill()
    {
        Run(2);
        GameObject[] enemies = Enemies();
        bool[] facing = enemies.Select(e => Renderer(e).flipX).ToArray();
        // After two frames an eye is expected to have flipX set exactly when its x is positive,
        // that is, when it must move left toward the player at the origin.
        Assert.Equal(enemies.Select(e => e.transform.position.x > 0), facing);
        Run(900);
        // 900 frames are 18 seconds, enough for every eye to reach the player and stop; stopping
        // must leave its facing unchanged.
        Assert.All(enemies, e => Assert.Equal(0, Distance(e.transform.position, PlayerPosition), 3));
        Assert.Equal(facing, enemies.Select(e => Renderer(e).flipX));
    }
}
