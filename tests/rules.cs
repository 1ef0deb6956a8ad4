/*
 * Tests single rules of the robot, controller and pause scripts in the same process, on the engine
 * stub, by building robots and calling their members directly, often private ones through
 * reflection. robot_at builds a robot wired the way the start wires it, and most tests call
 * sensor() on it and then check the readings. pushed reads the force a robot gave the ball by
 * stepping physics for one second. The port tests start the server threads, check that ports 8000
 * and 7000 are bound, and then check that they are freed after quit or abort.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// the rules that the jobs rest on, on robots made here with the ball at the centre
public class rules
{
    /// <summary>
    /// Private instance members, which is how Start, Update, CheckSpin and the like are reached.
    /// </summary>
    const BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;

    // frames of 0.02 s, as the start runs them
    static rules() { PlayerLoop.Frame(0.02f, null); }

    // an openRobot or a light robot, wired as the start wires it; start (1, 2), bench (100, 0)
    static T robot_at<T>(float x, float z, float yaw, bool other_side = false) where T : MonoBehaviour, new()
    {
        // Each call adds new objects to the stub's scene list, which is never emptied, so every
        // later Physics.Simulate also steps the robots and balls of earlier calls.
        GameObject o = new GameObject("robot");
        o.transform.position = new Vector3(x, 0.5f, z);
        o.transform.rotation = Quaternion.Euler(0, yaw, 0);
        T r = o.AddComponent<T>();
        GameObject b = new GameObject("ball");
        GameObject start = new GameObject("start"), bench = new GameObject("bench");
        start.transform.position = new Vector3(1, 0.5f, 2);
        bench.transform.position = new Vector3(100, 4.5f, 0);
        Rigidbody rb = o.AddComponent<Rigidbody>();
        // Pairs of field name and value. rb and rb1 get the same Rigidbody, and the ball starts at
        // the origin, which is the centre spot.
        object[] fields = { "rb", rb, "rb1", rb, "ball", b, "ballRb", b.AddComponent<Rigidbody>(), "ballTransporter", b.transform,
            "timerText", new GameObject("timer").AddComponent<TextMeshPro>(), "startPos", start, "kickOffPos", start, "damagePos", bench, "otherSide", other_side };
        for (int i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i])?.SetValue(r, fields[i + 1]);
        return r;
    }

    [Fact]
    public void find_direction_sectors_at_their_edges()
    {
        MethodInfo find = typeof(openRobot).GetMethod("findDirection", hidden);
        openRobot r = robot_at<openRobot>(0, 11, 0);
        // Pairs of angle and sector: sector 0 covers -11 to 11, 12 and 33 fall in sector 1, 34 in
        // sector 2, -12 in sector 15, and both 180 and -180 in sector 8.
        int[,] cases = { { 11, 0 }, { 12, 1 }, { -11, 0 }, { -12, 15 }, { 33, 1 }, { 34, 2 }, { 180, 8 }, { -180, 8 } };
        for (int i = 0; i < cases.GetLength(0); i++)
            Assert.Equal(cases[i, 1], find.Invoke(r, new object[] { cases[i, 0] }));
    }

    [Fact]
    public void a_malformed_motor_command_is_refused()
    {
        int a, b, c, d;
        // The values are four fields of four characters, a sign or space followed by three digits:
        // " 100", " 100", "-100", "-255".
        Assert.True(openController.TryParseMotor("ma1 100 100-100-255", out a, out b, out c, out d));
        Assert.Equal(new[] { 100, 100, -100, -255 }, new[] { a, b, c, d });
        // One non-digit, or a missing field, makes the parse return false.
        Assert.False(openController.TryParseMotor("ma1 100 1x0-100-100", out a, out b, out c, out d));
        Assert.False(openController.TryParseMotor("ma1 100 100-100", out a, out b, out c, out d));
    }

    [Fact]
    public void an_other_side_robot_reads_compass_and_goals_turned_round()
    {
        // b stands at the point opposite a with the opposite facing and is on the other side, so
        // it should read what a reads.
        openRobot a = robot_at<openRobot>(10, 30, 90), b = robot_at<openRobot>(-10, -30, 270, true);
        a.sensor();
        b.sensor();
        // Both compasses must read 63, and every ball and goal value may differ by at most 1.
        Assert.Equal(63, a.cmp);
        Assert.Equal(63, b.cmp);
        int[] seen_a = { a.x_ball, a.y_ball, a.x_yellow_goal, a.y_yellow_goal, a.x_blue_goal, a.y_blue_goal };
        int[] seen_b = { b.x_ball, b.y_ball, b.x_yellow_goal, b.y_yellow_goal, b.x_blue_goal, b.y_blue_goal };
        for (int i = 0; i < 6; i++)
            Assert.InRange(seen_b[i] - seen_a[i], -1, 1);
        robot light = robot_at<robot>(-10, -30, 270, true);
        light.sensor();
        Assert.Equal(63, light.cmp);
    }

    [Fact]
    public void ldr_bands_swap_sides_for_team_b()
    {
        // on the lines an LDR reads 751 to 769, elsewhere 301 to 349
        foreach (bool other_side in new[] { false, true })
        {
            // At x = 56 a team A robot reads the line on its left LDR and a team B robot on its
            // right; at z = -75 it is the front LDR for A and the back LDR for B.
            openRobot r = robot_at<openRobot>(56, 0, 0, other_side);
            r.sensor();
            Assert.InRange(other_side ? r.ldr_r : r.ldr_l, 751, 769);
            Assert.InRange(other_side ? r.ldr_l : r.ldr_r, 301, 349);
            r = robot_at<openRobot>(0, -75, 0, other_side);
            r.sensor();
            Assert.InRange(other_side ? r.ldr_b : r.ldr_f, 751, 769);
            robot light = robot_at<robot>(0, 90, 0, other_side);
            light.sensor();
            Assert.InRange(other_side ? light.ldr_f : light.ldr_b, 751, 769);
        }
    }

    [Fact]
    public void out_of_field_bounds_damage_only_while_damage_is_on()
    {
        // The open field's bounds are uneven: x = -67.9 is inside and -68 outside, x = 72 inside
        // and 72.1 outside, and on z 105 and -93 are the last points inside.
        float[,] inside = { { -67.9f, 0 }, { 72, 0 }, { 0, 105 }, { 0, -93 } }, outside = { { -68, 0 }, { 72.1f, 0 }, { 0, 105.1f }, { 0, -93.1f } };
        for (int i = 0; i < 4; i++)
        {
            openRobot r = robot_at<openRobot>(inside[i, 0], inside[i, 1], 0);
            r.sensor();
            Assert.False(r.damaged);
            r = robot_at<openRobot>(outside[i, 0], outside[i, 1], 0);
            r.sensor();
            Assert.True(r.damaged);
        }
        openRobot off = robot_at<openRobot>(-68, 0, 0);
        // With damageActive off, the same out-of-field spot leaves damaged false.
        off.damageActive = false;
        off.sensor();
        Assert.False(off.damaged);
        // The light robot's field runs on z from -97 to 100, both ends counted as inside.
        float[] light_inside = { 100, -97 }, light_outside = { 100.1f, -97.1f };
        for (int i = 0; i < 2; i++)
        {
            robot light = robot_at<robot>(0, light_inside[i], 0);
            light.sensor();
            Assert.False(light.damaged);
            light = robot_at<robot>(0, light_outside[i], 0);
            light.sensor();
            Assert.True(light.damaged);
        }
    }

    // the force the ball got since the last look
    static float pushed(openRobot r)
    {
        // With zero velocity and mass 1, a 1 s step leaves velocity equal to the force added since
        // the last step, and step clears that force: a push of (0, 0, -5) gives -5 here.
        r.ballRb.velocity = Vector3.zero;
        Physics.Simulate(1);
        return r.ballRb.velocity.z;
    }

    [Fact]
    public void kick_needs_the_ball_right_in_front_and_100_frames_since_the_last()
    {
        openRobot r = robot_at<openRobot>(0, 11, 0);
        r.gameStarted = true;
        r.sensor();
        // From (0, 11) facing yaw 0, the ball at the centre is dead ahead and reads y_ball 22.
        Assert.Equal(22, r.y_ball);
        // Ninety-nine calls without shoot plus this hundredth one are not enough: the hundredth
        // pushes nothing but still clears shoot, and only the 101st kicks, towards negative z.
        for (int i = 0; i < 99; i++) r.kick();
        r.shoot = true;
        r.kick();
        Assert.Equal(0, pushed(r));
        Assert.False(r.shoot);
        r.shoot = true;
        r.kick();
        Assert.True(pushed(r) < 0);
        // Fifty-one calls after a kick are too few; after a further hundred the kick is refused
        // only because x_ball = 5 puts the ball off centre.
        for (int i = 0; i < 50; i++) r.kick();
        r.shoot = true;
        r.kick();
        Assert.Equal(0, pushed(r));
        for (int i = 0; i < 100; i++) r.kick();
        r.x_ball = 5;
        r.shoot = true;
        r.kick();
        Assert.Equal(0, pushed(r));
    }

    [Fact]
    public void dribbler_holds_only_the_ball_in_front_and_only_when_on()
    {
        MethodInfo check_spin = typeof(openRobot).GetMethod("CheckSpin", hidden);
        openRobot r = robot_at<openRobot>(0, 11, 0);
        r.gameStarted = true;
        r.sensor();
        check_spin.Invoke(r, null);
        // With spin_back off, CheckSpin neither catches nor pulls the ball.
        Assert.Equal(0, pushed(r));
        r.spin_back = true;
        check_spin.Invoke(r, null);
        Assert.True(r.catched);
        Assert.True(pushed(r) > 0);
        // At y_ball 26 the ball is too far for the dribbler, so catched turns false and the pull
        // stops.
        r.y_ball = 26;
        check_spin.Invoke(r, null);
        Assert.False(r.catched);
        Assert.Equal(0, pushed(r));
    }

    [Fact]
    public void a_damaged_robot_comes_back_facing_its_side_after_30_seconds()
    {
        foreach (bool other_side in new[] { false, true })
        {
            MonoBehaviour[] both = { robot_at<openRobot>(0, 0, 0, other_side), robot_at<robot>(0, 0, 0, other_side) };
            foreach (MonoBehaviour r in both)
            {
                r.GetType().GetMethod("startDamage").Invoke(r, null);
                FieldInfo damage_time = r.GetType().GetField("damageTime", hidden);
                MethodInfo update = r.GetType().GetMethod("Update", hidden);
                // damageTime holds whole seconds, hence the int. Twenty-eight seconds after the
                // start of damage the robot is still on the bench at x = 100, and at 30 it is back
                // at the start (1, 2) facing yaw 0, or 180 on the other side.
                damage_time.SetValue(r, (int)Time.realtimeSinceStartup - 28);
                update.Invoke(r, null);
                Assert.Equal(100, r.transform.position.x);
                damage_time.SetValue(r, (int)Time.realtimeSinceStartup - 30);
                update.Invoke(r, null);
                Assert.Equal(1, r.transform.position.x);
                Assert.Equal(other_side ? 180 : 0, r.transform.rotation.eulerAngles.y);
            }
        }
    }

    static Toggle toggle(bool on)
    {
        Toggle t = new GameObject("toggle").AddComponent<Toggle>();
        t.isOn = on;
        return t;
    }

    [Fact]
    public void pause_toggles_act_on_the_league_of_the_scene()
    {
        pause p = new GameObject("pause").AddComponent<pause>();
        p.pauseScreen = new GameObject("pause screen");
        p.rButton = new GameObject("resume").AddComponent<Button>();
        p.quitButton = new GameObject("quit").AddComponent<Button>();
        p.crowdSound = new GameObject("crowd").AddComponent<AudioSource>();
        // Start has to run once before Update, as the player loop would run it.
        typeof(pause).GetMethod("Start", hidden).Invoke(p, null);
        MethodInfo update = typeof(pause).GetMethod("Update", hidden);
        // Both leagues' robots are set, because the asserts check that the toggles reach only the
        // league of the scene.
        openController.orobotA1 = robot_at<openRobot>(0, 0, 0);
        openController.orobotA2 = robot_at<openRobot>(0, 0, 0);
        openController.orobotB1 = robot_at<openRobot>(0, 0, 0);
        openController.orobotB2 = robot_at<openRobot>(0, 0, 0);
        light3DController.robotA1 = robot_at<robot>(0, 0, 0);
        light3DController.robotA2 = robot_at<robot>(0, 0, 0);
        light3DController.robotB1 = robot_at<robot>(0, 0, 0);
        light3DController.robotB2 = robot_at<robot>(0, 0, 0);
        foreach (bool open_league in new[] { true, false })
        {
            p.isOpen = open_league;
            p.robot1 = toggle(true);
            p.robot2 = toggle(false);
            p.AI = toggle(!open_league);
            p.Damage = toggle(false);
            p.Sound = toggle(open_league);
            update.Invoke(p, null);
            // The crowd is muted when the Sound toggle is off.
            Assert.Equal(!open_league, p.crowdSound.mute);
            if (open_league)
            {
                // In the open league the AI, Damage and robot2 toggles reach the open robots,
                // while light B2 keeps damageActive true; in the light league the same toggles
                // reach the light robots.
                Assert.False(openController.ai);
                Assert.False(openController.orobotB2.damageActive);
                Assert.False(openController.orobotA2.gameObject.activeSelf);
                Assert.True(light3DController.robotB2.damageActive);
            }
            else
            {
                Assert.True(light3DController.ai);
                Assert.False(light3DController.robotB2.damageActive);
                Assert.False(light3DController.robotA2.gameObject.activeSelf);
                Assert.True(light3DController.robotA1.gameObject.activeSelf);
            }
        }
        // a click runs resume and quit once, however many frames went by
        FieldInfo listeners = typeof(UnityEngine.Events.UnityEvent).GetField("listeners", hidden);
        // Update ran twice, yet each button holds exactly one listener.
        Assert.Single((IEnumerable)listeners.GetValue(p.rButton.onClick));
        Assert.Single((IEnumerable)listeners.GetValue(p.quitButton.onClick));
    }

    // whether a socket holds the port: a bind that doesn't share it fails
    static bool held(int port)
    {
        using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
        {
            // With ReuseAddress off, Bind throws SocketException while another socket holds the
            // port, and the using block releases the probe socket either way.
            s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
            try { s.Bind(new IPEndPoint(IPAddress.Any, port)); return false; }
            catch (SocketException) { return true; }
        }
    }

    // true once the server threads, aborted, have let go of both ports
    static bool freed()
    {
        // Polls up to 50 times at 20 ms, about one second, for the sockets to close.
        for (int i = 0; i < 50 && (held(8000) || held(7000)); i++) Thread.Sleep(20);
        return !held(8000) && !held(7000);
    }

    [Fact]
    public void controllers_free_their_ports_at_quit()
    {
        MonoBehaviour[] controllers = { new GameObject("open").AddComponent<openController>(), new GameObject("light").AddComponent<light3DController>() };
        foreach (MonoBehaviour c in controllers)
        {
            foreach (string field in new[] { "robotA1_object", "robotA2_object", "robotB1_object", "robotB2_object" })
                c.GetType().GetField(field).SetValue(c, c is openController ? robot_at<openRobot>(0, 0, 0).gameObject : robot_at<robot>(0, 0, 0).gameObject);
            c.GetType().GetMethod("Start", hidden).Invoke(c, null);
            // Gives both server threads time to bind their receiving ports.
            Thread.Sleep(500);
            Assert.True(held(8000) && held(7000));
            c.GetType().GetMethod("OnApplicationQuit", hidden).Invoke(c, null);
            Assert.True(freed());
        }
    }

    [Fact]
    public void single_robot_takes_sa1_for_spin_back_and_frees_its_port_once_aborted()
    {
        Thread server = new Thread(open.open_socket_thread);
        server.Start();
        using (team a = new team(8000, 3000))
        {
            a.ask("a1");
            a.send("sa11");
            a.ask("a1"); // datagrams are served in order
            // sa11 sets spin_back and leaves shoot alone.
            Assert.True(open.spin_back);
            Assert.False(open.shoot);
        }
        // After the abort the port must be free again within the polling time of freed.
        server.Abort();
        Assert.True(freed());
    }
}
