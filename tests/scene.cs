using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

// the servers' threads are static and their ports fixed: one scene at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// the start running one scene in a child process, as a user runs it
public class scene : IDisposable
{
    public readonly Process process;

    public scene(string name)
    {
        // The quotes keep an assembly path with spaces as one argument.
        process = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(openRobot).Assembly.Location + "\" " + name)
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        });
    }

    // press a key, a button or a toggle for one frame; the state after it, by the first word of each line
    public Dictionary<string, string[]> press(string line = "")
    {
        process.StandardInput.WriteLine(line);
        Dictionary<string, string[]> state = new Dictionary<string, string[]>();
        for (string read; (read = process.StandardOutput.ReadLine()) != null;)
        {
            string[] words = read.Split(' ');
            // A line starting with running or paused ends the frame and is kept under "game". An
            // earlier line with the same first word is overwritten by a later one.
            if (words[0] == "running" || words[0] == "paused")
            {
                state["game"] = words;
                return state;
            }
            state[words[0]] = words;
        }
        throw new Exception("the scene ended");
    }

    // press after waiting
    public Dictionary<string, string[]> later(double seconds, string line = "")
    {
        Thread.Sleep((int)(seconds * 1000));
        return press(line);
    }

    /// <summary>
    /// Invariant culture so "1.5" parses the same under a comma-decimal locale.
    /// </summary>
    public static float number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    public void Dispose()
    {
        if (!process.HasExited)
        {
            // Closing input lets the scene end itself; it is killed only after 5 seconds.
            process.StandardInput.Close();
            if (!process.WaitForExit(5000)) process.Kill();
        }
        process.WaitForExit();
    }
}

// a team's robot program: commands to port, replies on reply_port
public class team : IDisposable
{
    readonly UdpClient socket;
    readonly int port;

    public team(int port, int reply_port)
    {
        this.port = port;
        socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, reply_port));
        socket.Client.ReceiveTimeout = 300;
    }

    public void send(string command)
    {
        byte[] data = Encoding.ASCII.GetBytes(command);
        socket.Send(data, data.Length, "127.0.0.1", port);
    }

    // asks again until the server, which starts with the scene, answers
    public string ask(string command)
    {
        IPEndPoint from = null;
        // Each try waits up to the 300 ms receive timeout, so 30 tries give the server about 9
        // seconds to start. Replies left over from earlier tries are dropped first, so an answer
        // matches this send.
        for (int i = 0; i < 30; i++)
        {
            while (socket.Available > 0) socket.Receive(ref from);
            send(command);
            try { return Encoding.ASCII.GetString(socket.Receive(ref from)); }
            catch (SocketException) { }
        }
        throw new TimeoutException("no reply to " + command);
    }

    // the signed 3-digit field at pos of a 61-character reply
    public static int signed(string reply, int pos) { return int.Parse(reply.Substring(pos, 4)); }

    public void Dispose() { socket.Close(); }
}
