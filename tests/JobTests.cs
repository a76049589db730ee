/*
 * Runs the example host under xUnit, each fact on a fresh TitleMenu. The constructor captures
 * console output and errors, deletes the prefs file, resets the listener volume and restarts,
 * because Engine's scene lists and the host's control map are static and outlive each fact. Facts
 * send the same typed commands as the console through Do and Round. They then check the scene,
 * game state, score, labels, rigidbody velocities, camera parent and printed output.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class JobTests
{
    readonly StringWriter output = new(), errors = new();

    public JobTests()
    {
        Console.SetOut(output);
        Console.SetError(errors);
        // Without the file PlayerPrefs reads as empty, which MusicVolume relies on.
        File.Delete(PlayerPrefs.path);
        AudioListener.volume = 1;
        Restart();
    }

    static void Restart()
    {
        // Destroy ignores the kept flag, so objects meant to outlive scene loads go too; routines
        // of destroyed owners are then skipped.
        Engine.scene.ToList().ForEach(UnityEngine.Object.Destroy);
        Host.Start();
    }

    static void Do(params string[] commands) => Array.ForEach(commands, command => Host.Command(command));
    /// <summary>
    /// Starts a game and spends five shots, each followed by the given hit.
    /// </summary>
    static void Round(string hit) => Do("start", "shoot", hit, "shoot", hit, "shoot", hit, "shoot", hit, "shoot", hit);
    static Arrow Newest() => Engine.All<Arrow>().Last();
    static Rigidbody Body() => Newest().GetComponent<Rigidbody>();
    static string Label(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;
    static GameManager Game => GameManager.Instance;

    [Fact]
    public void StartUp()
    {
        GameManager first = Game;
        Assert.Equal(GameManager.GameState.Title, first.currentState);
        Do("start", "shoot", "hit target 1");
        SceneManager.LoadScene("TitleMenu");
        Engine.Frame();
        // Returning to the title menu keeps the same single GameManager with its 10 points.
        Assert.Same(first, Assert.Single(Engine.All<GameManager>()));
        Assert.Equal(10, first.TotalScore);
    }

    [Fact]
    public void MusicVolume()
    {
        Slider volume() => GameObject.Find("volume").GetComponent<Slider>();
        // On the first run the title menu stores 0.5 in prefs but leaves the slider and listener
        // at 1; the next load applies 0.5.
        Assert.Equal((0.5f, 1f, 1f), (PlayerPrefs.GetFloat("musicVolume"), volume().value, AudioListener.volume));
        Restart();
        Assert.Equal((0.5f, 0.5f), (volume().value, AudioListener.volume));
        Do("volume 0.3");
        Assert.Equal((0.3f, 0.3f), (AudioListener.volume, PlayerPrefs.GetFloat("musicVolume")));
    }

    [Fact]
    public void StartAGame()
    {
        Round("hit target 1");
        Do("start");
        // A new game after a finished round is Playing, with the score back at 0.
        Assert.Equal(("Game", GameManager.GameState.Playing, 0), (Engine.sceneName, Game.currentState, Game.TotalScore));
        Assert.True(Game.CanShoot());
    }

    [Fact]
    public void Quit()
    {
        Do("exit");
        Assert.True(Engine.quit);
        Assert.Contains("Quitting game", output.ToString());
    }

    [Fact]
    public void Aim()
    {
        Do("start", "direction 75");
        Assert.Equal(22.5f, Host.Yaw(ArrowShooter.Instance.transform.localRotation), 3);
    }

    [Fact]
    public void Elevation()
    {
        Do("start", "angle 50");
        Assert.Equal("45°", Label("AngleLabel"));
    }

    [Fact]
    public void Power()
    {
        Do("start", "power 40", "shoot");
        Assert.Equal("40%", Label("PowerLabel"));
        Assert.Equal(12.6f, Body().linearVelocity.z, 3);
    }

    [Fact]
    public void ShootOnlyWhilePlaying()
    {
        Do("start");
        Game.currentState = GameManager.GameState.GameOver;
        Do("shoot");
        Assert.Empty(Engine.All<Arrow>());
        Game.currentState = GameManager.GameState.Playing;
        Do("direction 75", "angle 50", "power 100", "shoot");
        Assert.Contains("Shoot", ArrowShooter.Instance.animator.triggers);
        // X and z speeds of 8.118 and 19.598 point atan(0.414) = 22.5° to the right, the yaw that
        // direction 75 gave in Aim.
        Assert.Equal(8.118f, Body().linearVelocity.x, 3);
        Assert.Equal(19.598f, Body().linearVelocity.z, 3);
        Do("wait 0.3");
        // After 0.3 s the main camera rides the newest arrow, 4 behind it.
        Assert.Same(Newest().transform, Camera.main.transform.parent);
        Assert.Equal(-4f, Camera.main.transform.localPosition.z);
        // Six shots while playing leave five arrows.
        Do("shoot", "shoot", "shoot", "shoot", "shoot");
        Assert.Equal(5, Engine.All<Arrow>().Count);
    }

    [Fact]
    public void Flight()
    {
        Do("start", "angle 30", "power 50", "shoot", "wait 1");
        Vector3 velocity = Body().linearVelocity, facing = Newest().transform.rotation * Vector3.forward;
        // After a second the arrow points along its velocity.
        Assert.Equal(velocity.y / velocity.z, facing.y / facing.z, 3);
    }

    [Fact]
    public void RingHitAndLooseRing()
    {
        Do("start", "shoot", "wait 0.3", "hit ring 1 3", "hit ring 1 3", "wait 0.5");
        // Two contacts with the 3 ring under the 10-point target score 10 × 3 = 30 once; the arrow
        // then stops (kinematic) and the camera returns to its anchor.
        Assert.Equal(30, Game.TotalScore);
        Assert.True(Body().isKinematic);
        Assert.Equal("CameraAnchor", Camera.main.transform.parent.gameObject.name);

        GameObject looseRing = new GameObject("Loose ring");
        looseRing.AddComponent<TargetRing>().multiplier = 3;
        looseRing.AddComponent<Collider>().isTrigger = true;
        Do("shoot");
        // A ring under no Target adds nothing.
        Engine.Contact(Newest().gameObject, looseRing);
        Assert.Equal(30, Game.TotalScore);
    }

    [Fact]
    public void SolidHitSkipsRings()
    {
        Do("start", "shoot", "hit target 2", "hit target 2", "shoot");
        GameObject ring = Engine.All<TargetRing>()[0].gameObject;
        ring.GetComponent<Collider>().isTrigger = false;
        Engine.Contact(Newest().gameObject, ring);
        // A solid contact with a ring leaves the arrow moving, and the ground hit after it adds
        // nothing to the 20.
        Assert.False(Body().isKinematic);
        Do("hit ground");
        Assert.Equal(20, Game.TotalScore);
    }

    [Fact]
    public void ArrowsLeftAndNoGameManager()
    {
        Do("start", "shoot", "hit ground", "shoot", "hit ground");
        // Two spent arrows of five leave three icons on.
        Assert.Equal(new[] { true, true, true, false, false }, Engine.All<Image>().Select(i => i.enabled));

        UnityEngine.Object.Destroy(Game.gameObject);
        SceneManager.LoadScene("Game");
        Engine.Frame();
        // Loading Game without a GameManager writes this to the error stream.
        Assert.Contains("GameManager instance not found!", errors.ToString());
    }

    [Fact]
    public void RoundEnd()
    {
        bool finished = false;
        Game.OnRoundFinished += () => finished = true;
        Round("hit target 1");
        Assert.True(finished);
        Assert.Equal(GameManager.GameState.GameOver, Game.currentState);
        // Five 10-point hits end the round with the label Score : 50.
        Assert.Equal("Score : 50", Label("ScoreLabel"));
    }

    [Fact]
    public void Targets()
    {
        Do("start");
        Assert.Equal(2, Engine.All<Target>().Count);
        foreach ((SpawnZone zone, Target target) in Engine.All<SpawnZone>().Zip(Engine.All<Target>()))
        {
            Vector3 at = zone.transform.position, spawned = target.transform.position;
            Assert.InRange(MathF.Abs(spawned.x - at.x), 0, zone.size.x / 2);
            Assert.InRange(MathF.Abs(spawned.z - at.z), 0, zone.size.y / 2);
            // Each target lies in its zone's footprint, 2 above it, with the zone's rotation and
            // value.
            Assert.Equal((at.y + 2, zone.transform.rotation, zone.scoreValue), (spawned.y, target.transform.rotation, target.scoreValue));
        }
    }

    [Fact]
    public void PlayerTurn()
    {
        Do("start", "turn 90");
        Assert.Equal(90, Host.Yaw(Engine.All<PlayerController>()[0].transform.rotation), 3);
    }

    [Fact]
    public void ZoneOutline()
    {
        Do("start");
        // Building Game prints the first zone's outline through the stubbed gizmo.
        Assert.Contains("Color { r = 0, g = 1, b = 0, a = 1 } wire cube at (-4.00, 0.00, 20.00), size (5.00, 0.10, 5.00)", output.ToString());
    }
}
