// The Unity player's part: builds the scene named by the argument (open, light or single) in code
// and runs its frames, about 50 a second. Each line on standard input is pressed for one frame:
// a key name, or the name of a button (clicked) or of a toggle (flipped); then the state is printed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class example
{
    // the robots with their timers, the ball and the free camera
    static List<KeyValuePair<GameObject, TextMeshPro>> robots = new List<KeyValuePair<GameObject, TextMeshPro>>();
    /// <summary>
    /// camera_object is set only by league, so in the single scene it stays null and print skips
    /// its line.
    /// </summary>
    static GameObject ball_object;
    static GameObject camera_object;
    // buttons and toggles by name
    static Dictionary<string, Action> controls = new Dictionary<string, Action>();

    static void Main(string[] args)
    {
        // No argument builds the open league; an unknown name exits with code 2 before input is
        // read.
        string scene = args.Length > 0 ? args[0] : "open";
        if (scene == "single") single();
        else if (scene == "open" || scene == "light") league(scene == "open");
        else { Console.Error.WriteLine("scenes: open, light, single"); Environment.Exit(2); }

        BlockingCollection<string> lines = new BlockingCollection<string>();
        // ReadLine blocks, so input is read on its own thread and frames never wait for a line.
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) lines.Add(line.Trim());
            // IsCompleted turns true only once the queue is also empty, so queued lines still play
            // before the loop ends.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        for (long frame = 1; !Application.quitting && !lines.IsCompleted; frame++)
        {
            string line;
            // TryTake takes at most one line without blocking, so a burst of input is spread one
            // line per frame.
            bool pressed = lines.TryTake(out line);
            Action control;
            // The control runs before the frame, so the frame sees the click or flip; the line
            // also reaches the frame as a key name.
            if (pressed && controls.TryGetValue(line, out control)) control();
            PlayerLoop.Frame(0.02f, pressed ? line : null);
            if (pressed) print();
            // Frames are due on a fixed 20 ms grid: frame 3 is due at 60 ms, so at 45 ms it sleeps
            // 15; a late frame gets no sleep, letting later ones catch up instead of drifting.
            long wait = frame * 20 - clock.ElapsedMilliseconds;
            if (wait > 0) Thread.Sleep((int)wait);
        }
        PlayerLoop.Quit();
        Environment.Exit(0);
    }

    static void print()
    {
        foreach (KeyValuePair<GameObject, TextMeshPro> r in robots)
        {
            Transform t = r.Key.transform;
            // Invariant formatting keeps a dot as decimal separator; fields are name, x, z, yaw in
            // whole degrees, timer text and active state.
            Console.WriteLine(FormattableString.Invariant($"{r.Key.name} {t.position.x:0.00} {t.position.z:0.00} {t.rotation.eulerAngles.y:0} {r.Value.text} {(r.Key.activeSelf ? "active" : "inactive")}"));
        }
        Console.WriteLine(FormattableString.Invariant($"ball {ball_object.transform.position.x:0.00} {ball_object.transform.position.z:0.00}"));
        if (camera_object != null)
            Console.WriteLine(FormattableString.Invariant($"camera {camera_object.transform.position.x:0.00} {camera_object.transform.position.z:0.00}"));
        Console.WriteLine((Time.timeScale == 0 ? "paused " : "running ") + (Cursor.lockState == CursorLockMode.Locked ? "locked" : "unlocked"));
    }

    static GameObject place(string name, float x, float y, float z)
    {
        GameObject o = new GameObject(name);
        o.transform.position = new Vector3(x, y, z);
        return o;
    }

    // set a script's public fields, as the Unity editor wires a scene
    static void wire(object script, params object[] fields)
    {
        // Arguments are name/value pairs; GetField sees public fields only and gives null for an
        // unknown name, so SetValue then throws.
        for (int i = 0; i < fields.Length; i += 2)
            script.GetType().GetField((string)fields[i]).SetValue(script, fields[i + 1]);
    }

    static Button button(string name)
    {
        Button b = new GameObject(name).AddComponent<Button>();
        // Pressing the name invokes the button's event, so listeners added later, such as
        // pauseGame below, run too.
        controls[name] = b.onClick.Invoke;
        return b;
    }

    static Toggle toggle(string name)
    {
        Toggle t = new GameObject(name).AddComponent<Toggle>();
        t.isOn = true;
        // Every toggle starts on; each press of its name flips it.
        controls[name] = () => t.isOn = !t.isOn;
        return t;
    }

    // open league (openController, openRobot) or light league (light3DController, robot)
    static void league(bool open_league)
    {
        // the field's walls, at x = ±80 and z = ±110
        place("wall", 81, 20, 0).AddComponent<BoxCollider>().size = new Vector3(2, 40, 224);
        // Centres at ±81 and ±111 with thickness 2 put the inner faces on ±80 and ±110; lengths
        // 224 and 164 overlap at the corners.
        place("wall", -81, 20, 0).AddComponent<BoxCollider>().size = new Vector3(2, 40, 224);
        place("wall", 0, 20, 111).AddComponent<BoxCollider>().size = new Vector3(164, 40, 2);
        place("wall", 0, 20, -111).AddComponent<BoxCollider>().size = new Vector3(164, 40, 2);

        ball_object = place("ball", 0, 1, 0);
        Rigidbody ball_rb = ball_object.AddComponent<Rigidbody>();
        // The ball script shares this Rigidbody, so goToCenter stops this body.
        ball_object.AddComponent<ball>().rb = ball_rb;

        // start x z, kick-off x z, bench x z; team B (z < 0) faces the other way
        string[] names = { "A1", "A2", "B1", "B2" };
        // One row per robot in names order: A1 starts at (20, 40), kicks off from (0, 11) and is
        // benched at (100, 20).
        float[,] spots = { { 20, 40, 0, 11, 100, 20 }, { 0, 70, 0, 40, 100, 40 }, { -20, -40, 0, -11, 100, -20 }, { 0, -70, 0, -40, 100, -40 } };
        GameObject[] robot_objects = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            string name = names[i];
            // Rows 2 and 3 are B1 and B2, turned 180 degrees about y.
            bool other_side = i >= 2;
            GameObject r = place(name, spots[i, 0], 0.5f, spots[i, 1]);
            r.transform.rotation = Quaternion.Euler(0, other_side ? 180 : 0, 0);
            Rigidbody rb = r.AddComponent<Rigidbody>();
            TextMeshPro timer = new GameObject(name + " timer").AddComponent<TextMeshPro>();
            MonoBehaviour script = open_league ? (MonoBehaviour)r.AddComponent<openRobot>() : r.AddComponent<robot>();
            // The light league's robot takes its Rigidbody as rb1, openRobot as rb; the three
            // positions are new empty objects, the bench 4 units higher.
            wire(script, open_league ? "rb" : "rb1", rb, "ball", ball_object, "ballTransporter", ball_object.transform,
                "timerText", timer, "otherSide", other_side,
                "startPos", place(name + " start", spots[i, 0], 0.5f, spots[i, 1]),
                "kickOffPos", place(name + " kick-off", spots[i, 2], 0.5f, spots[i, 3]),
                "damagePos", place(name + " bench", spots[i, 4], 4.5f, spots[i, 5]));
            if (open_league) wire(script, "ballRb", ball_rb);
            // print reports robots in this order, A1 to B2.
            robots.Add(new KeyValuePair<GameObject, TextMeshPro>(r, timer));
            robot_objects[i] = r;
        }

        GameObject controller = new GameObject("controller");
        MonoBehaviour control = open_league ? (MonoBehaviour)controller.AddComponent<openController>() : controller.AddComponent<light3DController>();
        wire(control, "robotA1_object", robot_objects[0], "robotA2_object", robot_objects[1],
            "robotB1_object", robot_objects[2], "robotB2_object", robot_objects[3]);

        pause menu = new GameObject("pause").AddComponent<pause>();
        menu.isOpen = open_league;
        menu.pauseScreen = new GameObject("pause screen");
        menu.gameController = controller;
        menu.rButton = button("resume");
        menu.quitButton = button("quit");
        menu.robot1 = toggle("robot1");
        menu.robot2 = toggle("robot2");
        menu.AI = toggle("AI");
        menu.Damage = toggle("Damage");
        menu.Sound = toggle("Sound");
        menu.crowdSound = new GameObject("crowd").AddComponent<AudioSource>();

        camera_object = place("camera", 0, 60, -160);
        player p = camera_object.AddComponent<player>();
        p.controller = camera_object.AddComponent<CharacterController>();
        p.player1 = camera_object.transform;

        // Its own control: pressing resumeButton runs pauseGame through the same onClick event.
        Button b = button("resumeButton");
        resumeButton resume = b.gameObject.AddComponent<resumeButton>();
        resume.rButton = b;
        resume.pauseScreen = menu.pauseScreen;
        b.onClick.AddListener(resume.pauseGame);
    }

    // one robot alone, measuring the walls by itself
    static void single()
    {
        // No controls are registered here, so every input line reaches the frame only as a key
        // name.
        ball_object = place("ball", 0, 1, 0);
        GameObject r = place("robot", 0, 0.5f, 75);
        open script = r.AddComponent<open>();
        script.rb = r.AddComponent<Rigidbody>();
        script.robotTransporter = r.transform;
        script.ballTransporter = ball_object.transform;
        script.timerText = new GameObject("timer").AddComponent<TextMeshPro>();
        // print reads the timer object the script itself holds.
        robots.Add(new KeyValuePair<GameObject, TextMeshPro>(r, script.timerText));
    }
}
