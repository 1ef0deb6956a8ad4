using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class light3DController : MonoBehaviour
{
    public GameObject robotA1_object;
    public GameObject robotA2_object;
    public GameObject robotB1_object;
    public GameObject robotB2_object;

    public static robot robotA1;
    public static robot robotA2;
    public static robot robotB1;
    public static robot robotB2;

    // set mode
    public static bool ai;
    public static bool break_thread = false;

    // one team's robots connect to server: motors and data requests in on port, data out to reply_port
    public static void ServerLight(int port, int reply_port, robot robot1, robot robot2)
    {
        UdpClient receiving_socket = new UdpClient(port);
        UdpClient sending_socket = new UdpClient("127.0.0.1", reply_port); // send to python
        // Only a starting value: Receive overwrites ep with the sender's address and port.
        IPEndPoint ep = new IPEndPoint(IPAddress.Any, reply_port);

        // closed when the thread ends or is aborted, so the ports are free again
        using (receiving_socket)
        using (sending_socket)
        while (!break_thread)
        {
            // Receive blocks until a datagram comes, so a waiting thread does not recheck
            // break_thread; the Abort calls end it.
            byte[] receive_byte_array_motor = receiving_socket.Receive(ref ep); //receive data from python
            string received_data = Encoding.ASCII.GetString(receive_byte_array_motor);
            int a, b, c, d;
            // A motor command that fails to parse matches none of the later prefixes and is
            // dropped; ma1 drives robot1, ma0 robot2.
            if (received_data.StartsWith("ma1") && openController.TryParseMotor(received_data, out a, out b, out c, out d)) //Robot 1 control
                robot1.set_motor(a, b, c, d);
            else if (received_data.StartsWith("ma0") && openController.TryParseMotor(received_data, out a, out b, out c, out d)) //Robot 2 control
                robot2.set_motor(a, b, c, d);
            else if (received_data.StartsWith("a1")) // send Robot 1 last data
                sendData(sending_socket, "a1", robot1);
            else if (received_data.StartsWith("a0")) // send Robot 2 last data
                sendData(sending_socket, "a0", robot2);
        }
    }

    // id, cmp, ldr_b ldr_f ldr_l ldr_r, shb shf shl shr, imin, min, ball_distance: 46 characters
    static void sendData(UdpClient sending_socket, string id, robot r)
    {
        // Layout: id at 0–1, cmp 2–4, eight sensors of 4 characters at 5–36, imin 37–38, min
        // 39–42, ball_distance 43–45.
        char[] bytedata = new char[46];
        bytedata[0] = id[0];
        bytedata[1] = id[1];
        digits(bytedata, 2, 3, r.cmp);
        int[] sensors = { r.ldr_b, r.ldr_f, r.ldr_l, r.ldr_r, r.shb, r.shf, r.shl, r.shr };
        for (int i = 0; i < sensors.Length; i++)
            digits(bytedata, 5 + i * 4, 4, sensors[i]);
        digits(bytedata, 37, 2, r.imin);
        digits(bytedata, 39, 4, r.min);
        digits(bytedata, 43, 3, r.ball_distance);

        byte[] bytedata2 = Encoding.ASCII.GetBytes(bytedata);
        sending_socket.Send(bytedata2, bytedata2.Length);
    }

    // the last n decimal digits of value, from pos on
    static void digits(char[] bytedata, int pos, int n, int value)
    {
        // Fills right to left and pads with zeros: value 63 with n 3 gives "063", and 1234 with n
        // 3 gives "234".
        for (int i = pos + n - 1; i >= pos; i--, value /= 10)
            bytedata[i] = (char)(value % 10 + 48);
    }

    /// <summary>
    /// The lambdas read the robot fields only when the thread runs, so Start assigns them first. A
    /// Thread can be started once, so a second Start in one process throws.
    /// </summary>
    static Thread server_light = new Thread(() => ServerLight(8000, 3000, robotA1, robotA2));
    static Thread server_light_2 = new Thread(() => ServerLight(7000, 2000, robotB1, robotB2));

    // Start is called before the first frame update
    void Start()
    {
        // robots object get
        robotA1 = robotA1_object.GetComponent<robot>();
        robotA2 = robotA2_object.GetComponent<robot>();
        robotB1 = robotB1_object.GetComponent<robot>();
        robotB2 = robotB2_object.GetComponent<robot>();

        // robotA & robotB opening
        server_light.Start();
        server_light_2.Start();
    }

    // Update is called once per frame
    void Update()
    {
        if (break_thread)
        {
            server_light.Abort();
            server_light_2.Abort();
        }

        robot[] robots = { robotA1, robotA2, robotB1, robotB2 };
        // GetKey is true on every frame the key is held, so these calls can repeat frame after
        // frame.
        foreach (robot r in robots)
        {
            // Game start
            if (Input.GetKey("z")) r.gameStarted = true;
            // Game stop
            if (Input.GetKey("x")) r.gameStarted = false;
            // start damage
            if (Input.GetKey("c")) r.startDamage();
            // end damage
            if (Input.GetKey("v")) r.endDamage();
        }
    }

    // Application quit .  call fuction of thread finished
    void OnApplicationQuit()
    {
        break_thread = true;
        server_light.Abort();
        server_light_2.Abort();
    }
}
