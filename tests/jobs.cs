/*
 * Drives the running program from outside: each test opens a scene by name, links team A through
 * ports 8000/3000 or team B through 7000/2000, sends the text commands a team program would send,
 * and presses keys one frame at a time. Each press or wait gives back a table of rows keyed by
 * object name, and the asserts read position, timer, activity and pause state from its columns.
 * Scenes and links are made in using blocks, so they are disposed when each test ends.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;

// one test a job of ../shared/jobs.md, through the start's scenes
// open and light: A1 (20, 40), A2 (0, 70), B1 (-20, -40), B2 (0, -70); kick-off A1 (0, 11), B1 (0, -11); benches at x = 100
public class jobs
{
    /// <summary>
    /// Columns 1 and 2 of a row are x and z, as in the row { "A1", "20.00", "40.00", "0", ... }
    /// checked after damage ends.
    /// </summary>
    static float x(Dictionary<string, string[]> state, string name) { return scene.number(state[name][1]); }
    static float z(Dictionary<string, string[]> state, string name) { return scene.number(state[name][2]); }

    // A1's data once the game is started: id, compass facing the yellow goal, LDRs off the lines
    static string a1_data(scene s, team a, int length)
    {
        s.press("z");
        s.press(); // the robots' sensors run from the frame after z
        string a1 = a.ask("a1");
        // Both leagues open the reply with the two-character id and a three-digit compass, and
        // "000" is the compass expected here.
        Assert.Equal(length, a1.Length);
        Assert.Equal("a1000", a1.Substring(0, 5));
        // The four-character LDR fields start at 5, 9, 13 and 17, and 301 to 349 is the band an
        // LDR reads off the lines.
        for (int i = 5; i < 21; i += 4)
            Assert.InRange(int.Parse(a1.Substring(i, 4)), 301, 349);
        return a1;
    }

    [Fact]
    public void team_a_link_drives_a1_and_a2()
    {
        using (scene s = new scene("open"))
        using (team a = new team(8000, 3000))
        {
            s.press("z");
            // The reply shows that the team A link is up before the motor commands are sent.
            a.ask("a1");
            // The four values are 100, 100, -100 and -100; within 0.5 s A1 leaves z = 40 towards
            // the centre and A2 leaves z = 70, while B1 stays at -40, so this link reaches only
            // team A.
            a.send("ma1 100 100-100-100");
            a.send("ma0 100 100-100-100");
            Dictionary<string, string[]> state = s.later(0.5);
            Assert.True(z(state, "A1") < 35);
            Assert.True(z(state, "A2") < 65);
            Assert.Equal(-40, z(state, "B1"));
        }
    }

    [Fact]
    public void team_b_link_drives_b1_and_b2()
    {
        using (scene s = new scene("open"))
        using (team b = new team(7000, 2000))
        {
            s.press("z");
            b.ask("a1");
            b.send("ma1 100 100-100-100");
            b.send("ma0 100 100-100-100");
            Dictionary<string, string[]> state = s.later(0.5);
            // Team B starts at negative z, and the same command moves its robots towards the
            // centre as well, so their motors are mirrored; A1 stays at 40.
            Assert.True(z(state, "B1") > -35);
            Assert.True(z(state, "B2") > -65);
            Assert.Equal(40, z(state, "A1"));
        }
    }

    [Fact]
    public void sensor_request_answers_61_characters_and_team_b_sees_the_field_turned_round()
    {
        using (scene s = new scene("open"))
        using (team a = new team(8000, 3000))
        using (team b = new team(7000, 2000))
        {
            string a1 = a1_data(s, a, 61);
            // Characters 21 to 36 hold four more four-digit fields.
            Assert.Equal("0600140005000900", a1.Substring(21, 16));
            int[] expected = { 40, 80, 40, 270, 40, -110 };
            string b1 = b.ask("a1");
            Assert.Equal("a1", b1.Substring(0, 2));
            for (int i = 0; i < 6; i++)
            {
                // The six signed four-character fields start at 37, 41, 45, 49, 53 and 57, and
                // each may read one below what is expected. B1 must read the same values as A1
                // because it sees the field turned round.
                Assert.InRange(team.signed(a1, 37 + i * 4), expected[i] - 1, expected[i]);
                Assert.InRange(team.signed(b1, 37 + i * 4), expected[i] - 1, expected[i]);
            }
        }
    }

    [Fact]
    public void kick_sends_the_ball_in_front_away()
    {
        using (scene s = new scene("open"))
        using (team a = new team(8000, 3000))
        {
            s.press("9");
            s.press("z");
            a.ask("a1");
            Thread.Sleep(2500); // more than 100 frames since the start
            a.send("ka1");
            // Once the kick is taken the ball ends more than 0.5 below the centre on z.
            Assert.True(z(s.later(0.3), "ball") < -0.5);
        }
    }

    [Fact]
    public void dribbler_pulls_the_ball_in_front()
    {
        using (scene s = new scene("open"))
        using (team a = new team(8000, 3000))
        {
            s.press("9");
            s.press("z");
            a.ask("a1");
            a.send("sa11");
            // The dribbler pulls the ball towards A1, which stands on the positive z side.
            Assert.True(z(s.later(0.3), "ball") > 0.5);
        }
    }

    [Fact]
    public void referee_keys_start_stop_damage_and_end_it()
    {
        using (scene s = new scene("open"))
        using (team a = new team(8000, 3000))
        {
            s.press("z");
            a.ask("a1");
            a.send("ma1 100 100-100-100");
            // the robots' scripts run before the controller's: a key shows a frame later
            s.later(0.3, "x");
            // A1 has moved under the motor command, and it must stay where it is for the next 0.3
            // s.
            float stopped = z(s.press(), "A1");
            Assert.True(stopped < 40);
            Assert.Equal(stopped, z(s.later(0.3), "A1"));
            // The c key benches all four robots at x = 100 a frame later.
            s.press("c");
            Dictionary<string, string[]> state = s.press();
            foreach (string name in new[] { "A1", "A2", "B1", "B2" })
                Assert.Equal(100, x(state, name));
            // Column 4 is the damage timer; one or two seconds both pass, to allow for frame
            // timing.
            Assert.Contains(s.later(1.05)["B2"][4], new[] { "00:01", "00:02" });
            // The v key ends damage, and each robot goes back to its start with yaw 0 for team A
            // and 180 for team B.
            state = s.press("v");
            Assert.Equal(new[] { "A1", "20.00", "40.00", "0" }, new List<string>(state["A1"]).GetRange(0, 4));
            Assert.Equal(new[] { "B1", "-20.00", "-40.00", "180" }, new List<string>(state["B1"]).GetRange(0, 4));
        }
    }

    [Fact]
    public void a_robot_out_of_the_field_is_damaged()
    {
        using (scene s = new scene("open"))
        using (team a = new team(8000, 3000))
        {
            s.press("z");
            a.ask("a0");
            // Full power, -255, -255, 255 and 255, drives A2 off the field within 1.5 s, and it is
            // benched at (100, 40).
            a.send("ma0-255-255 255 255");
            Dictionary<string, string[]> state = s.later(1.5);
            Assert.Equal(100, x(state, "A2"));
            Assert.Equal(40, z(state, "A2"));
        }
    }

    [Fact]
    public void kick_off_keys_put_the_robots_and_the_ball_back()
    {
        using (scene s = new scene("open"))
        using (team a = new team(8000, 3000))
        {
            s.press("9");
            s.press("z");
            a.ask("a1");
            a.send("sa11");
            Assert.NotEqual(0, z(s.later(0.3), "ball"));
            Dictionary<string, string[]> state = s.press("0");
            Assert.Equal(0, z(state, "ball"));
            Assert.Equal(-11, z(state, "B1"));
            Assert.Equal(11, z(state, "A1"));
            state = s.later(0.2, "9");
            Assert.Equal(0, z(state, "ball"));
            Assert.Equal(40, z(state, "A1"));
        }
    }

    [Fact]
    public void pause_menu_stops_time_resumes_hides_a_robot_and_quits()
    {
        using (scene s = new scene("open"))
        using (team a = new team(8000, 3000))
        {
            s.press("z");
            a.ask("a1");
            a.send("ma1 100 100-100-100");
            // The escape key pauses; column 0 of the game row says paused, and A1 must not move
            // while it lasts.
            Dictionary<string, string[]> state = s.later(0.2, "escape");
            Assert.Equal("paused", state["game"][0]);
            Assert.Equal(z(state, "A1"), z(s.later(0.3), "A1"));
            state = s.press("resume");
            Assert.Equal("running", state["game"][0]);
            // After resume A1 goes on moving towards lower z under the earlier command.
            Assert.True(z(s.later(0.2), "A1") < z(state, "A1"));
            // Column 5 shows whether a robot is active, and each robot1 press flips A1.
            Assert.Equal("inactive", s.press("robot1")["A1"][5]);
            Assert.Equal("active", s.press("robot1")["A1"][5]);
            s.press("quit");
            // The quit key must end the process with exit code 0 within 5 s.
            Assert.True(s.process.WaitForExit(5000));
            Assert.Equal(0, s.process.ExitCode);
        }
    }

    [Fact]
    public void player_keys_move_the_camera_with_the_cursor_locked()
    {
        using (scene s = new scene("open"))
        {
            Dictionary<string, string[]> state = s.press();
            Assert.Equal("locked", state["game"][1]);
            // One frame of w moves the camera 2 along z and one frame of a moves it -2 along x,
            // compared to 3 decimal places.
            Assert.Equal(z(state, "camera") + 2, z(s.press("w"), "camera"), 3);
            Assert.Equal(x(state, "camera") - 2, x(s.press("a"), "camera"), 3);
        }
    }

    [Fact]
    public void resume_button_pauses_and_resumes_with_the_cursor()
    {
        using (scene s = new scene("open"))
        {
            s.press();
            // Each resumeButton press flips pause and cursor lock together.
            Assert.Equal(new[] { "paused", "unlocked" }, s.press("resumeButton")["game"]);
            Assert.Equal(new[] { "running", "locked" }, s.press("resumeButton")["game"]);
        }
    }

    [Fact]
    public void light_links_drive_and_answer_46_characters()
    {
        using (scene s = new scene("light"))
        using (team a = new team(8000, 3000))
        using (team b = new team(7000, 2000))
        {
            // then shb shf shl shr, imin, min, ball_distance
            string a1 = a1_data(s, a, 46);
            // Position 21 on holds shb shf shl shr as four digits each, imin in two, min in four
            // and ball_distance in three, which makes 46 characters.
            Assert.Equal("0660134005000900" + "01" + "0300" + "044", a1.Substring(21));
            a.send("ma1 100 100-100-100");
            Assert.True(z(s.later(0.5), "A1") < 35);
            string b2 = b.ask("a0");
            Assert.Equal(46, b2.Length);
            Assert.Equal("a0", b2.Substring(0, 2));
        }
    }

    [Fact]
    public void light_keys_set_min_kick_off_damage_and_the_pause_menu()
    {
        using (scene s = new scene("light"))
        using (team a = new team(8000, 3000))
        {
            s.press("z");
            s.press("n");
            // After n the min field at 39 to 42 reads 1023; after 3 it falls back into the 301 to
            // 319 band.
            Assert.Equal("1023", a.ask("a1").Substring(39, 4));
            s.press("3");
            Assert.InRange(int.Parse(a.ask("a1").Substring(39, 4)), 301, 319);
            a.send("ma0-255-255 255 255");
            Assert.Equal(100, x(s.later(1.5), "A2"));
            s.press("c");
            Assert.Equal(100, x(s.press(), "A1"));
            Assert.Equal(20, x(s.press("v"), "A1"));
            // In the light scene 9 moves A1 to z = 11 while B1 stays at -40.
            Dictionary<string, string[]> state = s.press("9");
            Assert.Equal(11, z(state, "A1"));
            Assert.Equal(-40, z(state, "B1"));
            Assert.Equal("inactive", s.press("robot1")["A1"][5]);
        }
    }

    [Fact]
    public void single_robot_answers_drives_and_is_benched()
    {
        using (scene s = new scene("single"))
        using (team a = new team(8000, 3000))
        {
            s.press();
            // at (0, 75) facing the ball: walls at z = 110 behind and x = ±80 aside
            string reply = a.ask("a1");
            Assert.Equal(61, reply.Length);
            Assert.Equal("a1000", reply.Substring(0, 5));
            // After the four LDR fields come six signed fields, each with an explicit sign
            // character and three digits.
            Assert.Equal("0350000008000800" + "+000+150+000+340+000-040", reply.Substring(21));
            a.send("ma1 100 100-100-100");
            float stopped = z(s.later(0.5, "x"), "robot");
            Assert.True(stopped < 70);
            Assert.Equal(stopped, z(s.later(0.3), "robot"));
            Dictionary<string, string[]> state = s.press("c");
            // The single scene benches its robot at x = 285, and v brings it back to z = 75.
            Assert.Equal(285, x(state, "robot"));
            Assert.Contains(s.later(1.05)["robot"][4], new[] { "00:01", "00:02" });
            Assert.Equal(75, z(s.press("v"), "robot"));
        }
    }
}
