// Plays the engine's part on the stand-in of stubs/: builds the scenes, starts at TitleMenu and
// turns typed commands into slider moves, button presses and contacts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Builds TitleMenu in one frame, so its behaviours have had Awake and Start before the first
// status.
Host.Start();
Console.WriteLine(Host.Status());
// Ends once Engine.quit is set, as Application.Quit does, or when input runs out.
while (!Engine.quit && Console.ReadLine() is string line)
{
    Console.WriteLine(Host.Command(line));
}

public static class Host
{
    static readonly string[] controlNames = { "volume", "direction", "angle", "power", "turn", "start", "exit", "shoot", "hit" };

    // The inspector's wiring: what each control calls with the typed value.
    static readonly Dictionary<GameObject, Action<float>> controls = new();

    public static void Start()
    {
        Engine.scenes["TitleMenu"] = TitleMenu;
        Engine.scenes["Game"] = Game;
        Engine.scenes["Score"] = Score;
        SceneManager.LoadScene("TitleMenu");
        Engine.Frame();
    }

    public static string Command(string line)
    {
        // The appended empty word makes words[1] always exist: shoot gets an empty value, and an
        // empty line falls through to the help text.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append("").ToArray();
        string before = Engine.sceneName;
        Arrow arrow = Engine.All<Arrow>().LastOrDefault();
        try
        {
            if (words[0] == "wait")
            {
                // wait 0.3 runs 15 frames here (t = 0.02 … 0.30), with the 1e-4 absorbing float
                // drift in the sum, and the frame after the command makes 16.
                for (float t = Engine.dt; t < float.Parse(words[1]) + 1e-4f; t += Engine.dt)
                {
                    Engine.Frame();
                }
            }
            else if (words[0] == "hit" && arrow != null)
            {
                // With no arrow yet, hit falls through to the control lookup below.
                Engine.Contact(arrow.gameObject, Struck(words));
            }
            else if (!controlNames.Contains(words[0]))
            {
                return "commands: " + string.Join(", ", controlNames) + ", wait";
            }
            else if (GameObject.Find(words[0]) is GameObject control)
            {
                // A missing value passes 0; buttons ignore it.
                controls[control](words[1] == "" ? 0 : float.Parse(words[1]));
            }
            else
            {
                return words[0] + ": not in this scene";
            }
        }
        catch (Exception e) when (e is FormatException or IndexOutOfRangeException or ArgumentException or InvalidOperationException)
        {
            return Command("help");
        }
        // One more frame, so a scene load and new behaviours' Start and Update show in the report.
        Engine.Frame();
        arrow = Engine.All<Arrow>().LastOrDefault();
        // Targets are listed only when the command began outside the Game scene, such as the start
        // that spawns them.
        List<string> shown = Engine.All<Target>().Where(t => before != "Game").Select(t => $"target at {t.transform.position} worth {t.scoreValue}").ToList();
        if (words[0] is "shoot" or "wait" && arrow != null)
        {
            shown.Add($"arrow at {arrow.transform.position}, velocity {arrow.GetComponent<Rigidbody>().linearVelocity}, facing {arrow.transform.rotation * Vector3.forward}");
        }
        shown.Add(Status());
        return string.Join(Environment.NewLine, shown);
    }

    /// <summary>
    /// hit ground gives Ground; hit target 2 gives the second Target in scene order; hit ring 1 3
    /// gives the multiplier-3 ring under the first target; any other second word throws
    /// FormatException.
    /// </summary>
    static GameObject Struck(string[] words)
    {
        if (words[1] == "ground")
        {
            return GameObject.Find("Ground");
        }
        Transform target = Engine.All<Target>()[int.Parse(words[2]) - 1].transform;
        return words[1] == "target" ? target.gameObject
            : words[1] == "ring" ? Engine.All<TargetRing>().Single(r => r.transform.parent == target && r.multiplier == int.Parse(words[3])).gameObject
            : throw new FormatException();
    }

    /// <summary>
    /// Each label shows - when no object of that name is in the scene; camera on names the main
    /// camera's parent.
    /// </summary>
    public static string Status()
    {
        GameObject bow = GameObject.Find("Bow");
        Transform camera = Camera.main?.transform.parent;
        return $"{Engine.sceneName}: {GameManager.Instance.currentState}, score {GameManager.Instance.TotalScore}, icons on {Engine.All<Image>().Count(i => i.enabled)}, "
            + $"power {Text("PowerLabel")}, angle {Text("AngleLabel")}, label {Text("ScoreLabel")}, bow yaw {(bow == null ? "-" : Yaw(bow.transform.rotation).ToString("0.#"))}, "
            + $"camera on {(camera == null ? "-" : camera.gameObject.name)}, volume {AudioListener.volume}";
    }

    /// <summary>
    /// Heading about Y, measured from +Z toward +X: forward (1, 0, 0) gives atan2(1, 0) = 90°.
    /// </summary>
    public static float Yaw(Quaternion rotation)
    {
        Vector3 forward = rotation * Vector3.forward;
        return MathF.Atan2(forward.x, forward.z) * 180 / MathF.PI;
    }

    static string Text(string name) => GameObject.Find(name)?.GetComponent<TMP_Text>().text ?? "-";

    /// <summary>
    /// The volume listener is attached after AddSlider has set 1, so building the scene calls no
    /// ChangeVolume.
    /// </summary>
    static void TitleMenu()
    {
        Add<GameManager>("GameManager");
        Menu();
        SoundManager sound = Add<SoundManager>("SoundManager");
        Serialize(sound, "volumeSlider", AddSlider("volume", 1)).onValueChanged.AddListener(value => sound.ChangeVolume());
    }

    static void Game()
    {
        PlayerController player = Add<PlayerController>("Player");
        controls[new GameObject("turn")] = player.SetRotation;
        // A child of the player, so turning the player turns the bow.
        ArrowShooter shooter = Add<ArrowShooter>("Bow", player, new Vector3(0.3f, 1.5f, 0));
        controls[new GameObject("shoot")] = value => shooter.Shoot();
        foreach (string slider in new[] { "direction", "angle", "power" })
        {
            Serialize(shooter, slider + "Slider", AddSlider(slider, 100));
        }
        Serialize(shooter, "angleValueText", Add<TMP_Text>("AngleLabel"));
        Serialize(shooter, "powerValueText", Add<TMP_Text>("PowerLabel"));
        shooter.arrowSpawn = Add<Transform>("ArrowSpawn", shooter, new Vector3(0, 0, 0.5f));
        shooter.animator = shooter.gameObject.AddComponent<Animator>();
        // Made an asset before this frame's Wake, like the target below, so these prefabs never
        // get Awake, Start or Update, and All and Find skip them.
        shooter.arrowPrefab = Add<Arrow>("Arrow").gameObject;
        shooter.arrowPrefab.AddComponent<Rigidbody>();
        shooter.arrowPrefab.AddComponent<Collider>();
        Engine.Asset(shooter.arrowPrefab);
        Transform anchor = Add<Transform>("CameraAnchor", player, new Vector3(0, 2, -3));
        Add<Camera>("Main Camera", anchor);
        Serialize(Add<CameraManager>("CameraManager"), "playerCameraAnchor", anchor);
        Target target = Add<Target>("Target");
        target.gameObject.AddComponent<Collider>();
        for (int multiplier = 1; multiplier <= 3; multiplier++)
        {
            // Trigger rings sit toward -z by 0.05 per multiplier (-0.05, -0.10, -0.15); the target
            // keeps a solid collider.
            TargetRing ring = Add<TargetRing>("Ring", target, new Vector3(0, 0, -0.05f * multiplier));
            ring.multiplier = multiplier;
            ring.gameObject.AddComponent<Collider>().isTrigger = true;
        }
        Engine.Asset(target.gameObject);
        TargetSpawnManager spawner = Add<TargetSpawnManager>("TargetSpawnManager");
        spawner.targetPrefab = target.gameObject;
        // One zone at (-4, 0, 20) facing ahead and worth 10, and one at (5, 0, 35) turned 30° and
        // worth 20.
        spawner.zones = new[] { AddZone(new Vector3(-4, 0, 20), 0, 10), AddZone(new Vector3(5, 0, 35), 30, 20) };
        Add<Collider>("Ground");
        Serialize(Add<ArrowUI>("ArrowUI"), "arrowIcons", Enumerable.Range(1, 5).Select(i => Add<Image>("ArrowIcon")).ToArray());
    }

    static void Score() => Serialize(Menu(), "scoreText", Add<TMP_Text>("ScoreLabel"));

    static UIManager Menu()
    {
        UIManager ui = Add<UIManager>("UIManager");
        controls[new GameObject("start")] = value => ui.StartGame();
        controls[new GameObject("exit")] = value => ui.ExitGame();
        return ui;
    }

    static SpawnZone AddZone(Vector3 at, float yaw, int scoreValue)
    {
        SpawnZone zone = Add<SpawnZone>("SpawnZone", null, at);
        zone.transform.localRotation = Quaternion.Euler(0, yaw, 0);
        zone.scoreValue = scoreValue;
        return zone;
    }

    /// <summary>
    /// Registered after the first value is set, so only a later change fires listeners.
    /// </summary>
    static Slider AddSlider(string name, float value)
    {
        Slider slider = Add<Slider>(name);
        slider.value = value;
        controls[slider.gameObject] = moved => slider.value = moved;
        return slider;
    }

    // A new object at a place under parent, with a component T (its Transform where T is one).
    static T Add<T>(string name, Component parent = null, Vector3 at = default) where T : Component, new()
    {
        GameObject added = new GameObject(name);
        added.transform.SetParent(parent?.transform);
        added.transform.localPosition = at;
        return added.GetComponent<T>() ?? added.AddComponent<T>();
    }

    // Sets a private [SerializeField] field, as the engine's scene loading does.
    static T Serialize<T>(Component component, string field, T value)
    {
        // GetField with these flags sees only fields declared on the runtime type itself, not the
        // private fields of its base classes.
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
        return value;
    }
}
