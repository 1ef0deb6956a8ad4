/*
 * Relays commands and sensor data between four openRobot components in the scene and an external
 * controller over local UDP, with one background thread per team. Start caches the robots in
 * static fields and then starts both threads. Each thread blocks on its own receive port and
 * decodes short ASCII commands that set motor values, flag a kick or switch spin back. On an 'a1'
 * or 'a0' request it answers with a fixed 61-character ASCII snapshot of that robot's sensor
 * fields. Update turns held keys into game start, stop and damage calls on all four robots, and
 * OnApplicationQuit raises break_thread and aborts the threads.
 */
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using TMPro;

/// <summary>
/// Meant to sit on a single object in the scene: the two threads below are static, and a Thread can
/// be started only once, so a second instance's Start would throw.
/// </summary>
public class openController : MonoBehaviour
{
    /// <summary>
    /// Each must be assigned, since Start calls GetComponent on it. If an object has no openRobot,
    /// its static field below is null and the first message for that robot throws inside the server
    /// loop.
    /// </summary>
    public GameObject robotA1_object;
    public GameObject robotA2_object;
    public GameObject robotB1_object;
    public GameObject robotB2_object;

    /// <summary>
    /// Static so that the static server loops, which have no instance, can reach the robots. They
    /// are written in Start on the main thread and then read by both the server threads and the
    /// main thread.
    /// </summary>
    public static openRobot orobotA1;
    public static openRobot orobotA2;
    public static openRobot orobotB1;
    public static openRobot orobotB2;

    // set mode
    public static bool ai;
    /// <summary>
    /// Stop flag shared by both server loops. It is tested only after a datagram has been received,
    /// so a loop blocked in Receive sees it only when another packet arrives. It is never reset to
    /// false in this class.
    /// </summary>
    public static bool break_thread = false;

    int direction;
    int ball_direction;
    int ball_distance;
    int v = 200;

    // read the four motor values of a motor command
    public static bool TryParseMotor(string data, out int a, out int b, out int c, out int d)
    {
        // Out parameters must be definitely assigned, and the && chain stops at the first failure
        // without running the later TryParse calls, so all four are zeroed first.
        a = b = c = d = 0;
        // A command is a three-character header followed by four 4-character fields at offsets 3,
        // 7, 11 and 15; the length check keeps Substring(15, 4) in range. int.TryParse accepts a
        // leading sign or padding spaces, so 'ma1' + '0100' + '-100' + '0050' + '0000' yields 100,
        // -100, 50 and 0. Characters past index 18 are ignored, and on any failure the caller
        // drops the whole command.
        return data.Length >= 19
            && int.TryParse(data.Substring(3, 4), out a)
            && int.TryParse(data.Substring(7, 4), out b)
            && int.TryParse(data.Substring(11, 4), out c)
            && int.TryParse(data.Substring(15, 4), out d);
    }


    // robotA connect to server
    public static void ServerOpen()
    {
        // Bound to local port 8000 for incoming commands. Replies go through a separate client
        // whose remote endpoint is fixed by its constructor.
        UdpClient receiving_socket = new UdpClient(8000);
        UdpClient sending_socket = new UdpClient("127.0.0.1",3000); // send to python
        // Receive overwrites this with each sender's address, so its initial value only fills the
        // required ref argument.
        IPEndPoint ep = new IPEndPoint(IPAddress.Any, 3000);


        string received_data;
        // Reply buffer reused for every request. Each reply writes all 61 indexes, so nothing from
        // a previous reply carries over into the next.
        char[] bytedata = new char[61];

        // closed when the thread ends or is aborted, so the ports are free again
        using (receiving_socket)
        using (sending_socket)
        while (!break_thread)
        {
            // Blocks until a datagram arrives. The thread spends its idle time here, which is why
            // break_thread alone cannot end it.
            byte[] receive_byte_array_motor = receiving_socket.Receive(ref ep); //receive data from python
            // Bytes outside ASCII decode to '?', so they can never match a header character.
            received_data = Encoding.ASCII.GetString(receive_byte_array_motor);
            // Branches are tried in order, and each checks the length it needs before indexing, so
            // a short or empty datagram matches none and is ignored. Motor ('m'), kick ('k') and
            // spin back ('s') headers carry 'a' in the second place and the robot digit third. A
            // data request carries the robot digit second.
            if (received_data.Length >= 3 && received_data[0] == 'm' && received_data[1] == 'a' && received_data[2] == '1')  //Robot A1 control
            {
                int a, b, c, d;
                // A malformed motor command is dropped rather than applied with partial values.
                if (TryParseMotor(received_data, out a, out b, out c, out d))
                    orobotA1.set_motor(a, b, c, d);
            }
            else if (received_data.Length >= 3 && received_data[0] == 'm' && received_data[1] == 'a' && received_data[2] == '0')//Robot A2 control
            {
                int a, b, c, d;
                if (TryParseMotor(received_data, out a, out b, out c, out d))
                    orobotA2.set_motor(a, b, c, d);
            }
            else if (received_data.Length >= 3 && received_data[0] == 'k' && received_data[1] == 'a' && received_data[2] == '1')// Robot A1 shoot
            {
                // A kick needs no payload; any characters after the three-character header are
                // ignored.
                orobotA1.shoot = true;
            }
            else if (received_data.Length >= 3 && received_data[0] == 'k' && received_data[1] == 'a' && received_data[2] == '0')// Robot A2 shoot
            {
                orobotA2.shoot = true;
            }
            else if (received_data.Length >= 4 && received_data[0] == 's' && received_data[1] == 'a' && received_data[2] == '1')// Robot A1 spin back
            {
                // The fourth character sets the state: '1' turns spin back on and any other
                // character turns it off, so 'sa11' enables it and 'sa10' disables it.
                orobotA1.spin_back = received_data[3] == '1';
            }
            else if (received_data.Length >= 4 && received_data[0] == 's' && received_data[1] == 'a' && received_data[2] == '0')// Robot A2 spin back
            {
                orobotA2.spin_back = received_data[3] == '1';
            }
            else if (received_data.Length >= 2 && received_data[0] == 'a' && received_data[1] == '1')// send Robot A1 last data
            {
                // Reply layout, 61 characters. Indexes 0 to 1 hold 'a' and the robot digit, and
                // indexes 2 to 4 hold cmp in three places. Indexes 5 to 36 hold ldr_b, ldr_f,
                // ldr_l, ldr_r, shb, shf, shl and shr in four places each. Indexes 37 to 60 hold x
                // and y of the ball, the yellow goal and the blue goal, each as a sign plus three
                // places.
                bytedata[0] = 'a';
                bytedata[1] = '1';

                // Each digit is value / place % 10 plus 48, the character code of '0'. For cmp =
                // 275 this gives '2', '7', '5'. The field has three places, so the value is sent
                // modulo 1000.
                bytedata[2] = (char)(orobotA1.cmp/100%10 + 48);
                bytedata[3] = (char)(orobotA1.cmp/10 % 10 + 48);
                bytedata[4] = (char)(orobotA1.cmp%10 + 48);

                // Four-place fields work the same way: ldr_b = 83 is written as '0', '0', '8',
                // '3'.
                bytedata[5] = (char)(orobotA1.ldr_b/1000%10 + 48);
                bytedata[6] = (char)(orobotA1.ldr_b/100%10 + 48);
                bytedata[7] = (char)(orobotA1.ldr_b/10 %10 + 48);
                bytedata[8] = (char)(orobotA1.ldr_b%10 + 48);

                bytedata[9] = (char)(orobotA1.ldr_f/1000%10 + 48);
                bytedata[10] = (char)(orobotA1.ldr_f/100%10 + 48);
                bytedata[11] = (char)(orobotA1.ldr_f/10 %10 + 48);
                bytedata[12] = (char)(orobotA1.ldr_f%10 + 48);

                bytedata[13] = (char)(orobotA1.ldr_l/1000%10 + 48);
                bytedata[14] = (char)(orobotA1.ldr_l/100%10 + 48);
                bytedata[15] = (char)(orobotA1.ldr_l/10 %10 + 48);
                bytedata[16] = (char)(orobotA1.ldr_l%10 + 48);

                bytedata[17] = (char)(orobotA1.ldr_r/1000%10 + 48);
                bytedata[18] = (char)(orobotA1.ldr_r/100%10 + 48);
                bytedata[19] = (char)(orobotA1.ldr_r/10 %10 + 48);
                bytedata[20] = (char)(orobotA1.ldr_r%10 + 48);

                bytedata[21] = (char)(orobotA1.shb/1000%10 + 48);
                bytedata[22] = (char)(orobotA1.shb/100%10 + 48);
                bytedata[23] = (char)(orobotA1.shb/10 %10 + 48);
                bytedata[24] = (char)(orobotA1.shb%10 + 48);

                bytedata[25] = (char)(orobotA1.shf/1000%10 + 48);
                bytedata[26] = (char)(orobotA1.shf/100%10 + 48);
                bytedata[27] = (char)(orobotA1.shf/10 %10 + 48);
                bytedata[28] = (char)(orobotA1.shf%10 + 48);

                bytedata[29] = (char)(orobotA1.shl/1000%10 + 48);
                bytedata[30] = (char)(orobotA1.shl/100%10 + 48);
                bytedata[31] = (char)(orobotA1.shl/10 %10 + 48);
                bytedata[32] = (char)(orobotA1.shl%10 + 48);

                bytedata[33] = (char)(orobotA1.shr/1000%10 + 48);
                bytedata[34] = (char)(orobotA1.shr/100%10 + 48);
                bytedata[35] = (char)(orobotA1.shr/10 %10 + 48);
                bytedata[36] = (char)(orobotA1.shr%10 + 48);


                // Signed fields write '+' for zero or positive and '-' otherwise, then the
                // magnitude in three places, so x_ball = -42 becomes '-042'.
                bytedata[37] = (orobotA1.x_ball >= 0 ? '+':'-');
                bytedata[38] = (char)(Mathf.Abs(orobotA1.x_ball)/100%10 + 48);
                bytedata[39] = (char)(Mathf.Abs(orobotA1.x_ball)/10 %10 + 48);
                bytedata[40] = (char)(Mathf.Abs(orobotA1.x_ball)%10 + 48);

                bytedata[41] = (orobotA1.y_ball >= 0 ? '+':'-');
                bytedata[42] = (char)(Mathf.Abs(orobotA1.y_ball)/100%10 + 48);
                bytedata[43] = (char)(Mathf.Abs(orobotA1.y_ball)/10 %10 + 48);
                bytedata[44] = (char)(Mathf.Abs(orobotA1.y_ball)%10 + 48);

                bytedata[45] = (orobotA1.x_yellow_goal >= 0 ? '+':'-');
                bytedata[46] = (char)(Mathf.Abs(orobotA1.x_yellow_goal)/100%10 + 48);
                bytedata[47] = (char)(Mathf.Abs(orobotA1.x_yellow_goal)/10 %10 + 48);
                bytedata[48] = (char)(Mathf.Abs(orobotA1.x_yellow_goal)%10 + 48);

                bytedata[49] = (orobotA1.y_yellow_goal >= 0 ? '+':'-');
                bytedata[50] = (char)(Mathf.Abs(orobotA1.y_yellow_goal)/100%10 + 48);
                bytedata[51] = (char)(Mathf.Abs(orobotA1.y_yellow_goal)/10 %10 + 48);
                bytedata[52] = (char)(Mathf.Abs(orobotA1.y_yellow_goal)%10 + 48);

                bytedata[53] = (orobotA1.x_blue_goal >= 0 ? '+':'-');
                bytedata[54] = (char)(Mathf.Abs(orobotA1.x_blue_goal)/100%10 + 48);
                bytedata[55] = (char)(Mathf.Abs(orobotA1.x_blue_goal)/10 %10 + 48);
                bytedata[56] = (char)(Mathf.Abs(orobotA1.x_blue_goal)%10 + 48);

                bytedata[57] = (orobotA1.y_blue_goal >= 0 ? '+':'-');
                bytedata[58] = (char)(Mathf.Abs(orobotA1.y_blue_goal)/100%10 + 48);
                bytedata[59] = (char)(Mathf.Abs(orobotA1.y_blue_goal)/10 %10 + 48);
                bytedata[60] = (char)(Mathf.Abs(orobotA1.y_blue_goal)%10 + 48);


                // ASCII encoding gives one byte per character, so the datagram is 61 bytes.
                byte[] bytedata2 = Encoding.ASCII.GetBytes(bytedata);
                // One datagram per request, sent to the sending socket's fixed remote endpoint. No
                // other command produces a reply.
                sending_socket.Send(bytedata2, bytedata2.Length);

            }
            else if (received_data.Length >= 2 && received_data[0] == 'a' && received_data[1] == '0') // send Robot A2 last data
            {
                // Same layout as the robot 1 reply, filled from orobotA2 under the header 'a0'.
                bytedata[0] = 'a';
                bytedata[1] = '0';

                bytedata[2] = (char)(orobotA2.cmp/100%10 + 48);
                bytedata[3] = (char)(orobotA2.cmp/10 %10 + 48);
                bytedata[4] = (char)(orobotA2.cmp%10 + 48);

                bytedata[5] = (char)(orobotA2.ldr_b/1000%10 + 48);
                bytedata[6] = (char)(orobotA2.ldr_b/100%10 + 48);
                bytedata[7] = (char)(orobotA2.ldr_b/10 %10 + 48);
                bytedata[8] = (char)(orobotA2.ldr_b%10 + 48);

                bytedata[9] = (char)(orobotA2.ldr_f/1000%10 + 48);
                bytedata[10] = (char)(orobotA2.ldr_f/100%10 + 48);
                bytedata[11] = (char)(orobotA2.ldr_f/10 %10 + 48);
                bytedata[12] = (char)(orobotA2.ldr_f%10 + 48);

                bytedata[13] = (char)(orobotA2.ldr_l/1000%10 + 48);
                bytedata[14] = (char)(orobotA2.ldr_l/100%10 + 48);
                bytedata[15] = (char)(orobotA2.ldr_l/10 %10 + 48);
                bytedata[16] = (char)(orobotA2.ldr_l%10 + 48);

                bytedata[17] = (char)(orobotA2.ldr_r/1000%10 + 48);
                bytedata[18] = (char)(orobotA2.ldr_r/100%10 + 48);
                bytedata[19] = (char)(orobotA2.ldr_r/10 %10 + 48);
                bytedata[20] = (char)(orobotA2.ldr_r%10 + 48);

                bytedata[21] = (char)(orobotA2.shb/1000%10 + 48);
                bytedata[22] = (char)(orobotA2.shb/100%10 + 48);
                bytedata[23] = (char)(orobotA2.shb/10 %10 + 48);
                bytedata[24] = (char)(orobotA2.shb%10 + 48);

                bytedata[25] = (char)(orobotA2.shf/1000%10 + 48);
                bytedata[26] = (char)(orobotA2.shf/100%10 + 48);
                bytedata[27] = (char)(orobotA2.shf/10 %10 + 48);
                bytedata[28] = (char)(orobotA2.shf%10 + 48);

                bytedata[29] = (char)(orobotA2.shl/1000%10 + 48);
                bytedata[30] = (char)(orobotA2.shl/100%10 + 48);
                bytedata[31] = (char)(orobotA2.shl/10 %10 + 48);
                bytedata[32] = (char)(orobotA2.shl%10 + 48);

                bytedata[33] = (char)(orobotA2.shr/1000%10 + 48);
                bytedata[34] = (char)(orobotA2.shr/100%10 + 48);
                bytedata[35] = (char)(orobotA2.shr/10 %10 + 48);
                bytedata[36] = (char)(orobotA2.shr%10 + 48);


                bytedata[37] = (orobotA2.x_ball >= 0 ? '+':'-');
                bytedata[38] = (char)(Mathf.Abs(orobotA2.x_ball)/100%10 + 48);
                bytedata[39] = (char)(Mathf.Abs(orobotA2.x_ball)/10 %10 + 48);
                bytedata[40] = (char)(Mathf.Abs(orobotA2.x_ball)%10 + 48);

                bytedata[41] = (orobotA2.y_ball >= 0 ? '+':'-');
                bytedata[42] = (char)(Mathf.Abs(orobotA2.y_ball)/100%10 + 48);
                bytedata[43] = (char)(Mathf.Abs(orobotA2.y_ball)/10 %10 + 48);
                bytedata[44] = (char)(Mathf.Abs(orobotA2.y_ball)%10 + 48);

                bytedata[45] = (orobotA2.x_yellow_goal >= 0 ? '+':'-');
                bytedata[46] = (char)(Mathf.Abs(orobotA2.x_yellow_goal)/100%10 + 48);
                bytedata[47] = (char)(Mathf.Abs(orobotA2.x_yellow_goal)/10 %10 + 48);
                bytedata[48] = (char)(Mathf.Abs(orobotA2.x_yellow_goal)%10 + 48);

                bytedata[49] = (orobotA2.y_yellow_goal >= 0 ? '+':'-');
                bytedata[50] = (char)(Mathf.Abs(orobotA2.y_yellow_goal)/100%10 + 48);
                bytedata[51] = (char)(Mathf.Abs(orobotA2.y_yellow_goal)/10 %10 + 48);
                bytedata[52] = (char)(Mathf.Abs(orobotA2.y_yellow_goal)%10 + 48);

                bytedata[53] = (orobotA2.x_blue_goal >= 0 ? '+':'-');
                bytedata[54] = (char)(Mathf.Abs(orobotA2.x_blue_goal)/100%10 + 48);
                bytedata[55] = (char)(Mathf.Abs(orobotA2.x_blue_goal)/10 %10 + 48);
                bytedata[56] = (char)(Mathf.Abs(orobotA2.x_blue_goal)%10 + 48);

                bytedata[57] = (orobotA2.y_blue_goal >= 0 ? '+':'-');
                bytedata[58] = (char)(Mathf.Abs(orobotA2.y_blue_goal)/100%10 + 48);
                bytedata[59] = (char)(Mathf.Abs(orobotA2.y_blue_goal)/10 %10 + 48);
                bytedata[60] = (char)(Mathf.Abs(orobotA2.y_blue_goal)%10 + 48);


                byte[] bytedata2 = Encoding.ASCII.GetBytes(bytedata);
                sending_socket.Send(bytedata2, bytedata2.Length);
            }
        }     
    }


    // robotB connect to server
    public static void ServerOpen_2()
    {
        UdpClient receiving_socket = new UdpClient(7000);
        UdpClient sending_socket = new UdpClient("127.0.0.1",2000); // send to python
        // As in the team A loop, Receive replaces this with the sender's address.
        IPEndPoint ep = new IPEndPoint(IPAddress.Any, 2000);


        string received_data;
        char[] bytedata = new char[61];

        // closed when the thread ends or is aborted, so the ports are free again
        using (receiving_socket)
        using (sending_socket)
        while (!break_thread)
        {
            byte[] receive_byte_array_motor = receiving_socket.Receive(ref ep); //receive data from python
            received_data = Encoding.ASCII.GetString(receive_byte_array_motor);
            if (received_data.Length >= 3 && received_data[0] == 'm' && received_data[1] == 'a' && received_data[2] == '1')  //Robot B1 control
            {
                int a, b, c, d;
                if (TryParseMotor(received_data, out a, out b, out c, out d))
                    orobotB1.set_motor(a, b, c, d);
            }
            else if (received_data.Length >= 3 && received_data[0] == 'm' && received_data[1] == 'a' && received_data[2] == '0')// Robot B2 control
            {
                int a, b, c, d;
                if (TryParseMotor(received_data, out a, out b, out c, out d))
                    orobotB2.set_motor(a, b, c, d);
            }
            else if (received_data.Length >= 3 && received_data[0] == 'k' && received_data[1] == 'a' && received_data[2] == '1')// Robot B1 shoot
            {
                orobotB1.shoot = true;
            }
            else if (received_data.Length >= 3 && received_data[0] == 'k' && received_data[1] == 'a' && received_data[2] == '0')// Robot B2 shoot
            {
                orobotB2.shoot = true;
            }
            else if (received_data.Length >= 4 && received_data[0] == 's' && received_data[1] == 'a' && received_data[2] == '1')// Robot B1 spin back
            {
                orobotB1.spin_back = received_data[3] == '1';
            }
            else if (received_data.Length >= 4 && received_data[0] == 's' && received_data[1] == 'a' && received_data[2] == '0')// Robot B2 spin back
            {
                orobotB2.spin_back = received_data[3] == '1';
            }
            else if (received_data.Length >= 2 && received_data[0] == 'a' && received_data[1] == '1')// send Robot B1 last data
            {
                // Same 61-character layout as the team A replies, filled from orobotB1.
                bytedata[0] = 'a';
                bytedata[1] = '1';

                bytedata[2] = (char)(orobotB1.cmp/100%10 + 48);
                bytedata[3] = (char)(orobotB1.cmp/10 %10 + 48);
                bytedata[4] = (char)(orobotB1.cmp%10 + 48);

                bytedata[5] = (char)(orobotB1.ldr_b/1000%10 + 48);
                bytedata[6] = (char)(orobotB1.ldr_b/100%10 + 48);
                bytedata[7] = (char)(orobotB1.ldr_b/10 %10 + 48);
                bytedata[8] = (char)(orobotB1.ldr_b%10 + 48);

                bytedata[9] = (char)(orobotB1.ldr_f/1000%10 + 48);
                bytedata[10] = (char)(orobotB1.ldr_f/100%10 + 48);
                bytedata[11] = (char)(orobotB1.ldr_f/10 %10 + 48);
                bytedata[12] = (char)(orobotB1.ldr_f%10 + 48);

                bytedata[13] = (char)(orobotB1.ldr_l/1000%10 + 48);
                bytedata[14] = (char)(orobotB1.ldr_l/100%10 + 48);
                bytedata[15] = (char)(orobotB1.ldr_l/10 %10 + 48);
                bytedata[16] = (char)(orobotB1.ldr_l%10 + 48);

                bytedata[17] = (char)(orobotB1.ldr_r/1000%10 + 48);
                bytedata[18] = (char)(orobotB1.ldr_r/100%10 + 48);
                bytedata[19] = (char)(orobotB1.ldr_r/10 %10 + 48);
                bytedata[20] = (char)(orobotB1.ldr_r%10 + 48);

                bytedata[21] = (char)(orobotB1.shb/1000%10 + 48);
                bytedata[22] = (char)(orobotB1.shb/100%10 + 48);
                bytedata[23] = (char)(orobotB1.shb/10 %10 + 48);
                bytedata[24] = (char)(orobotB1.shb%10 + 48);

                bytedata[25] = (char)(orobotB1.shf/1000%10 + 48);
                bytedata[26] = (char)(orobotB1.shf/100%10 + 48);
                bytedata[27] = (char)(orobotB1.shf/10 %10 + 48);
                bytedata[28] = (char)(orobotB1.shf%10 + 48);

                bytedata[29] = (char)(orobotB1.shl/1000%10 + 48);
                bytedata[30] = (char)(orobotB1.shl/100%10 + 48);
                bytedata[31] = (char)(orobotB1.shl/10 %10 + 48);
                bytedata[32] = (char)(orobotB1.shl%10 + 48);

                bytedata[33] = (char)(orobotB1.shr/1000%10 + 48);
                bytedata[34] = (char)(orobotB1.shr/100%10 + 48);
                bytedata[35] = (char)(orobotB1.shr/10 %10 + 48);
                bytedata[36] = (char)(orobotB1.shr%10 + 48);


                bytedata[37] = (orobotB1.x_ball >= 0 ? '+':'-');
                bytedata[38] = (char)(Mathf.Abs(orobotB1.x_ball)/100%10 + 48);
                bytedata[39] = (char)(Mathf.Abs(orobotB1.x_ball)/10 %10 + 48);
                bytedata[40] = (char)(Mathf.Abs(orobotB1.x_ball)%10 + 48);

                bytedata[41] = (orobotB1.y_ball >= 0 ? '+':'-');
                bytedata[42] = (char)(Mathf.Abs(orobotB1.y_ball)/100%10 + 48);
                bytedata[43] = (char)(Mathf.Abs(orobotB1.y_ball)/10 %10 + 48);
                bytedata[44] = (char)(Mathf.Abs(orobotB1.y_ball)%10 + 48);

                bytedata[45] = (orobotB1.x_yellow_goal >= 0 ? '+':'-');
                bytedata[46] = (char)(Mathf.Abs(orobotB1.x_yellow_goal)/100%10 + 48);
                bytedata[47] = (char)(Mathf.Abs(orobotB1.x_yellow_goal)/10 %10 + 48);
                bytedata[48] = (char)(Mathf.Abs(orobotB1.x_yellow_goal)%10 + 48);

                bytedata[49] = (orobotB1.y_yellow_goal >= 0 ? '+':'-');
                bytedata[50] = (char)(Mathf.Abs(orobotB1.y_yellow_goal)/100%10 + 48);
                bytedata[51] = (char)(Mathf.Abs(orobotB1.y_yellow_goal)/10 %10 + 48);
                bytedata[52] = (char)(Mathf.Abs(orobotB1.y_yellow_goal)%10 + 48);

                bytedata[53] = (orobotB1.x_blue_goal >= 0 ? '+':'-');
                bytedata[54] = (char)(Mathf.Abs(orobotB1.x_blue_goal)/100%10 + 48);
                bytedata[55] = (char)(Mathf.Abs(orobotB1.x_blue_goal)/10 %10 + 48);
                bytedata[56] = (char)(Mathf.Abs(orobotB1.x_blue_goal)%10 + 48);

                bytedata[57] = (orobotB1.y_blue_goal >= 0 ? '+':'-');
                bytedata[58] = (char)(Mathf.Abs(orobotB1.y_blue_goal)/100%10 + 48);
                bytedata[59] = (char)(Mathf.Abs(orobotB1.y_blue_goal)/10 %10 + 48);
                bytedata[60] = (char)(Mathf.Abs(orobotB1.y_blue_goal)%10 + 48);


                byte[] bytedata2 = Encoding.ASCII.GetBytes(bytedata);
                sending_socket.Send(bytedata2, bytedata2.Length);

            }
            else if (received_data.Length >= 2 && received_data[0] == 'a' && received_data[1] == '0') // send Robot B2 last data
            {
                // Same layout again, filled from orobotB2 under the header 'a0'.
                bytedata[0] = 'a';
                bytedata[1] = '0';

                bytedata[2] = (char)(orobotB2.cmp/100%10 + 48);
                bytedata[3] = (char)(orobotB2.cmp/10 %10 + 48);
                bytedata[4] = (char)(orobotB2.cmp%10 + 48);

                bytedata[5] = (char)(orobotB2.ldr_b/1000%10 + 48);
                bytedata[6] = (char)(orobotB2.ldr_b/100%10 + 48);
                bytedata[7] = (char)(orobotB2.ldr_b/10 %10 + 48);
                bytedata[8] = (char)(orobotB2.ldr_b%10 + 48);

                bytedata[9] = (char)(orobotB2.ldr_f/1000%10 + 48);
                bytedata[10] = (char)(orobotB2.ldr_f/100%10 + 48);
                bytedata[11] = (char)(orobotB2.ldr_f/10 %10 + 48);
                bytedata[12] = (char)(orobotB2.ldr_f%10 + 48);

                bytedata[13] = (char)(orobotB2.ldr_l/1000%10 + 48);
                bytedata[14] = (char)(orobotB2.ldr_l/100%10 + 48);
                bytedata[15] = (char)(orobotB2.ldr_l/10 %10 + 48);
                bytedata[16] = (char)(orobotB2.ldr_l%10 + 48);

                bytedata[17] = (char)(orobotB2.ldr_r/1000%10 + 48);
                bytedata[18] = (char)(orobotB2.ldr_r/100%10 + 48);
                bytedata[19] = (char)(orobotB2.ldr_r/10 %10 + 48);
                bytedata[20] = (char)(orobotB2.ldr_r%10 + 48);

                bytedata[21] = (char)(orobotB2.shb/1000%10 + 48);
                bytedata[22] = (char)(orobotB2.shb/100%10 + 48);
                bytedata[23] = (char)(orobotB2.shb/10 %10 + 48);
                bytedata[24] = (char)(orobotB2.shb%10 + 48);

                bytedata[25] = (char)(orobotB2.shf/1000%10 + 48);
                bytedata[26] = (char)(orobotB2.shf/100%10 + 48);
                bytedata[27] = (char)(orobotB2.shf/10 %10 + 48);
                bytedata[28] = (char)(orobotB2.shf%10 + 48);

                bytedata[29] = (char)(orobotB2.shl/1000%10 + 48);
                bytedata[30] = (char)(orobotB2.shl/100%10 + 48);
                bytedata[31] = (char)(orobotB2.shl/10 %10 + 48);
                bytedata[32] = (char)(orobotB2.shl%10 + 48);

                bytedata[33] = (char)(orobotB2.shr/1000%10 + 48);
                bytedata[34] = (char)(orobotB2.shr/100%10 + 48);
                bytedata[35] = (char)(orobotB2.shr/10 %10 + 48);
                bytedata[36] = (char)(orobotB2.shr%10 + 48);


                bytedata[37] = (orobotB2.x_ball >= 0 ? '+':'-');
                bytedata[38] = (char)(Mathf.Abs(orobotB2.x_ball)/100%10 + 48);
                bytedata[39] = (char)(Mathf.Abs(orobotB2.x_ball)/10 %10 + 48);
                bytedata[40] = (char)(Mathf.Abs(orobotB2.x_ball)%10 + 48);

                bytedata[41] = (orobotB2.y_ball >= 0 ? '+':'-');
                bytedata[42] = (char)(Mathf.Abs(orobotB2.y_ball)/100%10 + 48);
                bytedata[43] = (char)(Mathf.Abs(orobotB2.y_ball)/10 %10 + 48);
                bytedata[44] = (char)(Mathf.Abs(orobotB2.y_ball)%10 + 48);

                bytedata[45] = (orobotB2.x_yellow_goal >= 0 ? '+':'-');
                bytedata[46] = (char)(Mathf.Abs(orobotB2.x_yellow_goal)/100%10 + 48);
                bytedata[47] = (char)(Mathf.Abs(orobotB2.x_yellow_goal)/10 %10 + 48);
                bytedata[48] = (char)(Mathf.Abs(orobotB2.x_yellow_goal)%10 + 48);

                bytedata[49] = (orobotB2.y_yellow_goal >= 0 ? '+':'-');
                bytedata[50] = (char)(Mathf.Abs(orobotB2.y_yellow_goal)/100%10 + 48);
                bytedata[51] = (char)(Mathf.Abs(orobotB2.y_yellow_goal)/10 %10 + 48);
                bytedata[52] = (char)(Mathf.Abs(orobotB2.y_yellow_goal)%10 + 48);

                bytedata[53] = (orobotB2.x_blue_goal >= 0 ? '+':'-');
                bytedata[54] = (char)(Mathf.Abs(orobotB2.x_blue_goal)/100%10 + 48);
                bytedata[55] = (char)(Mathf.Abs(orobotB2.x_blue_goal)/10 %10 + 48);
                bytedata[56] = (char)(Mathf.Abs(orobotB2.x_blue_goal)%10 + 48);

                bytedata[57] = (orobotB2.y_blue_goal >= 0 ? '+':'-');
                bytedata[58] = (char)(Mathf.Abs(orobotB2.y_blue_goal)/100%10 + 48);
                bytedata[59] = (char)(Mathf.Abs(orobotB2.y_blue_goal)/10 %10 + 48);
                bytedata[60] = (char)(Mathf.Abs(orobotB2.y_blue_goal)%10 + 48);


                byte[] bytedata2 = Encoding.ASCII.GetBytes(bytedata);
                sending_socket.Send(bytedata2, bytedata2.Length);
            }
        }     
    }


    /// <summary>
    /// Thread objects are built once, when the class is first initialized, and every instance
    /// shares them. Calling Start on an already started Thread throws.
    /// </summary>
    static ThreadStart serverOpen = new ThreadStart(ServerOpen);
    static Thread server_open = new Thread(serverOpen);  

    /// <summary>
    /// The team B thread runs alongside the team A thread. The two share only break_thread and the
    /// static robot fields.
    /// </summary>
    static ThreadStart serverOpen_2 = new ThreadStart(ServerOpen_2);
    static Thread server_open_2 = new Thread(serverOpen_2);



    // Start is called before the first frame update
    void Start()
    {
        // robots object get
        orobotA1 = robotA1_object.GetComponent<openRobot> ();
        orobotA2 = robotA2_object.GetComponent<openRobot> ();
        orobotB1 = robotB1_object.GetComponent<openRobot> ();
        orobotB2 = robotB2_object.GetComponent<openRobot> ();



        // robotA & robotB opening
        server_open.Start();
        // Both threads start only after all four robots are cached above, so an early datagram
        // never meets an unassigned robot field.
        server_open_2.Start();
    }

    // Update is called once per frame
    void Update()
    {
        // break_thread is set in OnApplicationQuit. While it is true, this aborts the team A
        // thread on every frame; the team B thread is aborted only in OnApplicationQuit.
        if (break_thread) 
        {
            server_open.Abort();
        }

        // Game start
        if (Input.GetKey("z"))
        {
            // GetKey is true on every frame the key is held, so these assignments and calls repeat
            // each frame rather than once per press.
            orobotA1.gameStarted = true;
            orobotA2.gameStarted = true;
            orobotB1.gameStarted = true;
            orobotB2.gameStarted = true;
        }
        // Game stop
        if (Input.GetKey("x"))
        {
            // Checked after the start key, so holding z and x together leaves the game stopped for
            // that frame.
            orobotA1.gameStarted = false;
            orobotA2.gameStarted = false;
            orobotB1.gameStarted = false;
            orobotB2.gameStarted = false;
        }
        // start damage
        if (Input.GetKey("c"))
        {
            // Runs once per robot on every frame the key is held. With c and v both held,
            // endDamage runs after startDamage in the same frame.
            orobotA1.startDamage();
            orobotA2.startDamage();
            orobotB1.startDamage();
            orobotB2.startDamage();
        }
        // end damage
        if (Input.GetKey("v"))
        {
            orobotA1.endDamage();
            orobotA2.endDamage();
            orobotB1.endDamage();
            orobotB2.endDamage();
        }
    }

    // Application quit .  call fuction of thread finished
    void OnApplicationQuit()
    {
        // Set first, so a loop that returns from Receive before the abort lands exits by its own
        // check.
        break_thread = true;
        // The abort is still needed because a thread waiting in Receive does not recheck
        // break_thread until another datagram arrives.
        server_open.Abort();
        server_open_2.Abort();
    }
}
