/*
 * Simulates a wheeled robot in a Unity scene and trades its state with an outside controller over
 * local UDP. A background thread takes ASCII datagrams on port 8000. Motor, kick and spin commands
 * are stored into static fields, and a request starting with "a1" is answered with a fixed
 * 61-character packet sent to port 3000 on localhost. Each frame, Update runs sensor to refresh
 * the static readings, then motor to turn the last received motor values into forces, unless play
 * is stopped or the robot is damaged. The receive thread and the frame loop share only these
 * static fields, with no lock between them.
 */
using UnityEngine;
using TMPro;
using System.Net;
using System.Net.Sockets;
using System;
using System.Text;
using System.Threading;

public class open : MonoBehaviour
{
    public Rigidbody rb;
    public Transform robotTransporter;
    public Transform ballTransporter;
    public TextMeshPro timerText;

    /// <summary>
    /// Scale factor shared by the linear and turning terms in motor, so changing it speeds up both
    /// together.
    /// </summary>
    private int speed = 70;
    /// <summary>
    /// The receive loop checks this only between datagrams because Receive blocks; Update also
    /// aborts the thread once it is true.
    /// </summary>
    public static bool break_thread = false;
    public static int cmp;
    public static int shf = 0;
    public static int shb;
    public static int shl;
    public static int shr;
    public static int ldr_r;
    public static int ldr_l;
    public static int ldr_f;
    public static int ldr_b;
    public static int min = 300;
    public static int imin;
    /// <summary>
    /// Heading rescaled from degrees to 0..254 (359 * 255 / 360 = 254 in integer math) so it fits
    /// the three-digit field of the reply.
    /// </summary>
    public static int cmp1 = 0;
    bool gameStarted = true;
    bool damaged = false;
    int v = 0;
    int e = 0;
    int damageSec;
    int damageTime;
    char o;

    
    /// <summary>
    /// Last motor values accepted from an "ma1" packet; motor reads them every active frame until a
    /// new valid packet replaces them.
    /// </summary>
    public static int ml1_a1, ml2_a1, mr1_a1, mr2_a1;
    public static bool spin_back, shoot;

    public static int x_ball, y_ball, x_yellow_goal, y_yellow_goal, x_blue_goal, y_blue_goal;

    /// <summary>
    /// Being static, one thread serves every instance of the class; Start calls Start on it, and
    /// the runtime rejects a second start of the same thread.
    /// </summary>
    static ThreadStart open_socket = new ThreadStart(open_socket_thread);
    static Thread openSocketThread = new Thread(open_socket);

    public static void open_socket_thread()
    {
        UdpClient serverSocket = new UdpClient(8000);
        UdpClient clientSocket = new UdpClient("127.0.0.1", 3000);
        // Receive overwrites this with the sender of each datagram; it is not used to address
        // replies.
        IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, 3000);

        String received_data;

        // Reused for every reply; indices 0..60 are all rewritten each time, so no stale
        // characters leak between replies.
        char[] message_to_send = new char[61];

        // closed when the thread ends or is aborted, so the ports are free again
        using (serverSocket)
        using (clientSocket)
        while (break_thread != true)
        {
            byte[] datagram = serverSocket.Receive(ref remoteEP);

            received_data = Encoding.ASCII.GetString(datagram);

            // Layout is "ma1" followed by four 4-character integers in the order ml1, ml2, mr2,
            // mr1. For example, "ma10100-100 050-050" gives 100, -100, 50, -50, since TryParse
            // accepts a sign and surrounding spaces.
            if (received_data.Length >= 19 && received_data[0] == 'm' && received_data[1] == 'a' && received_data[2] == '1')
            {
                int pml1, pml2, pmr2, pmr1;
                // All four fields must parse before any is stored, so a malformed packet leaves
                // the previous motor values in place.
                if (int.TryParse(received_data.Substring(3, 4), out pml1) &&
                    int.TryParse(received_data.Substring(7, 4), out pml2) &&
                    int.TryParse(received_data.Substring(11, 4), out pmr2) &&
                    int.TryParse(received_data.Substring(15, 4), out pmr1))
                {
                    ml1_a1 = pml1;
                    ml2_a1 = pml2;
                    mr2_a1 = pmr2;
                    mr1_a1 = pmr1;
                }
            }

            else if (received_data.Length >= 4 && received_data[0] == 'k' && received_data[1] == 'a' && received_data[2] == '1')
            {
                // Only the character '1' sets the flag; any other fourth character clears it.
                shoot = received_data[3] == '1';
            }

            else if (received_data.Length >= 4 && received_data[0] == 's' && received_data[1] == 'a' && received_data[2] == '1')
            {
                spin_back = received_data[3] == '1';
            }

            else if (received_data.Length >= 2 && received_data[0] == 'a' && received_data[1] == '1')
            {
                message_to_send[0] = 'a';
                message_to_send[1] = '1';

                // Each digit is (value / 10^k) % 10 + 48, which is its ASCII character. For
                // example, cmp1 = 127 becomes '1','2','7'. Only the low digits survive, so 1234 in
                // a three-digit field would be sent as 234.
                message_to_send[2] = (char)(cmp1 / 100 % 10 + 48);
                message_to_send[3] = (char)(cmp1 / 10 % 10 + 48);
                message_to_send[4] = (char)(cmp1 / 1 % 10 + 48);

                // Four-digit fields follow in a fixed order: light back, front, left, right, then
                // distance back, front, left, right.
                message_to_send[5] = (char)(ldr_b / 1000 % 10 + 48);
                message_to_send[6] = (char)(ldr_b / 100 % 10 + 48);
                message_to_send[7] = (char)(ldr_b / 10 % 10 + 48);
                message_to_send[8] = (char)(ldr_b / 1 % 10 + 48);

                message_to_send[9] = (char)(ldr_f / 1000 % 10 + 48);
                message_to_send[10] = (char)(ldr_f / 100 % 10 + 48);
                message_to_send[11] = (char)(ldr_f / 10 % 10 + 48);
                message_to_send[12] = (char)(ldr_f / 1 % 10 + 48);

                message_to_send[13] = (char)(ldr_l / 1000 % 10 + 48);
                message_to_send[14] = (char)(ldr_l / 100 % 10 + 48);
                message_to_send[15] = (char)(ldr_l / 10 % 10 + 48);
                message_to_send[16] = (char)(ldr_l / 1 % 10 + 48);

                message_to_send[17] = (char)(ldr_r / 1000 % 10 + 48);
                message_to_send[18] = (char)(ldr_r / 100 % 10 + 48);
                message_to_send[19] = (char)(ldr_r / 10 % 10 + 48);
                message_to_send[20] = (char)(ldr_r / 1 % 10 + 48);

                message_to_send[21] = (char)(shb / 1000 % 10 + 48);
                message_to_send[22] = (char)(shb / 100 % 10 + 48);
                message_to_send[23] = (char)(shb / 10 % 10 + 48);
                message_to_send[24] = (char)(shb / 1 % 10 + 48);

                message_to_send[25] = (char)(shf / 1000 % 10 + 48);
                message_to_send[26] = (char)(shf / 100 % 10 + 48);
                message_to_send[27] = (char)(shf / 10 % 10 + 48);
                message_to_send[28] = (char)(shf / 1 % 10 + 48);

                message_to_send[29] = (char)(shl / 1000 % 10 + 48);
                message_to_send[30] = (char)(shl / 100 % 10 + 48);
                message_to_send[31] = (char)(shl / 10 % 10 + 48);
                message_to_send[32] = (char)(shl / 1 % 10 + 48);

                message_to_send[33] = (char)(shr / 1000 % 10 + 48);
                message_to_send[34] = (char)(shr / 100 % 10 + 48);
                message_to_send[35] = (char)(shr / 10 % 10 + 48);
                message_to_send[36] = (char)(shr / 1 % 10 + 48);

                // Positions are sent as a sign character plus three digits of the absolute value,
                // so x_ball = -42 becomes "-042".
                message_to_send[37] = ((x_ball >= 0) ? '+' : '-');
                message_to_send[38] = (char)(Mathf.Abs(x_ball) / 100 % 10 + 48);
                message_to_send[39] = (char)(Mathf.Abs(x_ball) / 10 % 10 + 48);
                message_to_send[40] = (char)(Mathf.Abs(x_ball) / 1 % 10 + 48);

                message_to_send[41] = ((y_ball >= 0) ? '+' : '-');
                message_to_send[42] = (char)(Mathf.Abs(y_ball) / 100 % 10 + 48);
                message_to_send[43] = (char)(Mathf.Abs(y_ball) / 10 % 10 + 48);
                message_to_send[44] = (char)(Mathf.Abs(y_ball) / 1 % 10 + 48);

                message_to_send[45] = ((x_yellow_goal >= 0) ? '+' : '-');
                message_to_send[46] = (char)(Mathf.Abs(x_yellow_goal) / 100 % 10 + 48);
                message_to_send[47] = (char)(Mathf.Abs(x_yellow_goal) / 10 % 10 + 48);
                message_to_send[48] = (char)(Mathf.Abs(x_yellow_goal) / 1 % 10 + 48);

                message_to_send[49] = ((y_yellow_goal >= 0) ? '+' : '-');
                message_to_send[50] = (char)(Mathf.Abs(y_yellow_goal) / 100 % 10 + 48);
                message_to_send[51] = (char)(Mathf.Abs(y_yellow_goal) / 10 % 10 + 48);
                message_to_send[52] = (char)(Mathf.Abs(y_yellow_goal) / 1 % 10 + 48);

                message_to_send[53] = ((x_blue_goal >= 0) ? '+' : '-');
                message_to_send[54] = (char)(Mathf.Abs(x_blue_goal) / 100 % 10 + 48);
                message_to_send[55] = (char)(Mathf.Abs(x_blue_goal) / 10 % 10 + 48);
                message_to_send[56] = (char)(Mathf.Abs(x_blue_goal) / 1 % 10 + 48);

                message_to_send[57] = ((y_blue_goal >= 0) ? '+' : '-');
                message_to_send[58] = (char)(Mathf.Abs(y_blue_goal) / 100 % 10 + 48);
                message_to_send[59] = (char)(Mathf.Abs(y_blue_goal) / 10 % 10 + 48);
                message_to_send[60] = (char)(Mathf.Abs(y_blue_goal) / 1 % 10 + 48);

                // ASCII encoding yields exactly 61 bytes, one per character, sent as a single
                // datagram.
                Byte[] send_buffer = Encoding.ASCII.GetBytes(message_to_send);
                clientSocket.Send(send_buffer, send_buffer.Length);
            }
        }
    }

    void motor(int ml1, int ml2, int mr2, int mr1)
    {
        // Each wheel value is clamped to -255..255 before it is mixed into forces.
        if (ml1 >255) ml1 = 255;
        if (ml2>255) ml2 = 255;
        if (mr1>255) mr1 = 255;
        if (mr2>255) mr2 = 255;

        if (ml1<-255) ml1 = -255;
        if (ml2<-255) ml2 = -255;
        if (mr1<-255) mr1 = -255;
        if (mr2<-255) mr2 = -255;

        float angle = robotTransporter.rotation.eulerAngles.y*Mathf.PI/180; 
        float decelerationSpeed = 0.3f;
        // Scaling velocity by 0.3 each frame before adding force acts as strong damping, and it
        // depends on frame rate. Angular velocity is halved, and its x and z parts are zeroed to
        // keep the body upright.
        rb.velocity = new Vector3(rb.velocity.x*decelerationSpeed, rb.velocity.y*decelerationSpeed, rb.velocity.z*decelerationSpeed);
        rb.angularVelocity = new Vector3(0, rb.angularVelocity.y*0.5f, 0);
        // Wheel mixing: ml1 = ml2 = 100 with mr2 = mr1 = -100 gives x_speed = -400*speed*dt,
        // z_speed = 0 and no turn. All four at 100 give no translation, and the yaw term below
        // becomes 400*speed*2*dt, a pure spin.
        float x_speed = -(ml1 + ml2 - mr2 - mr1)*speed*Time.deltaTime;
        float z_speed = -(ml1 - ml2 - mr2 + mr1)*speed*Time.deltaTime;
        // Rotates the robot-frame speeds by the current heading into world axes.
        float xvelocity = x_speed * Mathf.Cos(angle) - z_speed*Mathf.Sin(angle);
        float zvelocity = z_speed * Mathf.Cos(angle) + x_speed*Mathf.Sin(angle);
        float yAngularVelocity = (ml1 + ml2 + mr2 + mr1)*speed*2*Time.deltaTime;

        // World X receives zvelocity and world Z receives xvelocity, so the order of these
        // arguments defines the robot's forward direction.
        rb.AddForce(zvelocity, 0, xvelocity);
        rb.AddTorque(0, yAngularVelocity, 0);
        // With all four values zero, linear velocity is cleared at once instead of waiting for the
        // damping.
        if (ml1 == 0 && ml2 == 0 && mr2 == 0 && mr1 == 0)
        {
            rb.velocity = Vector3.zero;
        }
    }

    void sensor()
    {
        cmp = (int)(robotTransporter.rotation.eulerAngles.y);
        cmp1 = cmp * 255/360;

        // Robot minus ball, doubled, gives a world-frame offset; Atan2(x, y) below measures its
        // bearing from +Z toward +X.
        x_ball = (int)((robotTransporter.position.x - ballTransporter.position.x)*2);
        y_ball = (int)((robotTransporter.position.z - ballTransporter.position.z)*2);

        float BallAngle = Mathf.Atan2(x_ball, y_ball)*180/Mathf.PI;

        // Subtracting the heading turns the bearing into the robot frame. Sin and cos are
        // periodic, so this one-step wrap is enough for the projection that follows.
        BallAngle -= robotTransporter.rotation.eulerAngles.y;

        if(BallAngle > 360) BallAngle -= 360;
        if(BallAngle <   0) BallAngle += 360;

        // The offset is rebuilt in the robot frame from distance and relative angle. For a robot
        // at the origin with heading 0 and the ball at z = -10, the result is x_ball = 0 and
        // y_ball = 20.
        float BallDistance = Mathf.Sqrt(x_ball*x_ball + y_ball*y_ball);
        x_ball = (int)((Mathf.Sin(BallAngle*Mathf.PI/180)) * BallDistance);
        y_ball = (int)((Mathf.Cos(BallAngle*Mathf.PI/180)) * BallDistance);

        // The yellow goal is treated as a fixed point at world (0, -95) and the blue goal at (0,
        // 95). Both are processed exactly like the ball.
        x_yellow_goal = (int)((robotTransporter.position.x - 0)*2);
        y_yellow_goal = (int)((robotTransporter.position.z + 95)*2);

        float YellowGoalAngle = Mathf.Atan2(x_yellow_goal, y_yellow_goal)*180/Mathf.PI;

        YellowGoalAngle -= robotTransporter.rotation.eulerAngles.y;

        if(YellowGoalAngle > 360) YellowGoalAngle -= 360;
        if(YellowGoalAngle <   0) YellowGoalAngle += 360;

        float YellowGoalDistance = Mathf.Sqrt(x_yellow_goal*x_yellow_goal + y_yellow_goal*y_yellow_goal);
        x_yellow_goal = (int)((Mathf.Sin(YellowGoalAngle*Mathf.PI/180)) * YellowGoalDistance);
        y_yellow_goal = (int)((Mathf.Cos(YellowGoalAngle*Mathf.PI/180)) * YellowGoalDistance);
        
        x_blue_goal = (int)((robotTransporter.position.x - 0)*2);
        y_blue_goal = (int)((robotTransporter.position.z - 95)*2);

        float BlueGoalAngle = Mathf.Atan2(x_blue_goal, y_blue_goal)*180/Mathf.PI;

        BlueGoalAngle -= robotTransporter.rotation.eulerAngles.y;

        if(BlueGoalAngle > 360) BlueGoalAngle -= 360;
        if(BlueGoalAngle <   0) BlueGoalAngle += 360;

        float BlueGoalDistance = Mathf.Sqrt(x_blue_goal*x_blue_goal + y_blue_goal*y_blue_goal);
        x_blue_goal = (int)((Mathf.Sin(BlueGoalAngle*Mathf.PI/180)) * BlueGoalDistance);
        y_blue_goal = (int)((Mathf.Cos(BlueGoalAngle*Mathf.PI/180)) * BlueGoalDistance);
        

        // The walls counted as left, right and back swap with the facing half-circle. Distances
        // are the gaps to x = ±80 or z = ±110, times 10, divided by the cosine of the heading. At
        // heading 0 and x = 0, z = 75, this gives shl = shr = 800 and shb = 350.
        if (robotTransporter.rotation.eulerAngles.y > 270 || robotTransporter.rotation.eulerAngles.y < 90)
        {
            shl = (int)Mathf.Abs((Mathf.Abs(robotTransporter.position.x - 80) * 10) / Mathf.Cos(robotTransporter.rotation.eulerAngles.y * Mathf.PI / 180));
            shr = (int)Mathf.Abs((Mathf.Abs(robotTransporter.position.x + 80) * 10) / Mathf.Cos(robotTransporter.rotation.eulerAngles.y * Mathf.PI / 180));
            shb = (int)Mathf.Abs((Mathf.Abs(robotTransporter.position.z - 110) * 10) / Mathf.Cos(robotTransporter.rotation.eulerAngles.y * Mathf.PI / 180));
        }
        else
        {
            shr = (int)Mathf.Abs((Mathf.Abs(robotTransporter.position.x - 80) * 10) / Mathf.Cos(robotTransporter.rotation.eulerAngles.y * Mathf.PI / 180));
            shl = (int)Mathf.Abs((Mathf.Abs(robotTransporter.position.x + 80) * 10) / Mathf.Cos(robotTransporter.rotation.eulerAngles.y * Mathf.PI / 180));
            shb = (int)Mathf.Abs((Mathf.Abs(robotTransporter.position.z + 110) * 10) / Mathf.Cos(robotTransporter.rotation.eulerAngles.y * Mathf.PI / 180));
        }

        float x = robotTransporter.position.x;
        float z = robotTransporter.position.z;
        
        
        // Light readings are 751..769 inside fixed rectangular strips and 301..349 elsewhere,
        // because Random.Range with integers excludes the upper bound.
        if(x > 52 && x < 60 && z < 100 && z > -80) ldr_l = 750+UnityEngine.Random.Range(1, 20);
        else ldr_l = 300+UnityEngine.Random.Range(1, 50);
        if(x > -55 && x < -47 && z < 100 && z > -80) ldr_r = 750+UnityEngine.Random.Range(1, 20);
        else ldr_r = 300+UnityEngine.Random.Range(1, 50);
        if(x > -50 && x < 60 && z < -70 && z > -80) ldr_f = 750+UnityEngine.Random.Range(1, 20);
        else ldr_f = 300+UnityEngine.Random.Range(1, 50);
        if(x > -50 && x < 60 && z < 95 && z > 85) ldr_b = 750+UnityEngine.Random.Range(1, 20);
        else ldr_b = 300+UnityEngine.Random.Range(1, 50);
    }

    void Start()
    {
        o = 'n';
        timerText.text = "00:00";
        // Starts the shared receive thread once this component becomes active; see the static
        // thread fields for the limit on a repeated start.
        openSocketThread.Start();

    }

    void Update()
    {
        // Abort ends the thread even while it is blocked in Receive, which a plain check of the
        // flag could not do.
        if(break_thread) openSocketThread.Abort();
        

        if(Input.GetKey("z")) gameStarted = true;
        if(Input.GetKey("x")) gameStarted = false;
        // While "c" is held, damageTime is refreshed every frame, so the countdown starts from the
        // moment the key is released.
        if(Input.GetKey("c")) {damaged = true; damageTime = (int)Time.realtimeSinceStartup;}
        // "v" clears damage and puts the robot back at its starting pose (0, 0.5, 75), facing
        // heading 0.
        if(Input.GetKey("v")) {
            damaged = false;
            robotTransporter.position = new Vector3(0f, 0.5f, 75f);
            robotTransporter.rotation = Quaternion.Euler(0f, 0f, 0f);
        }
        // "n" sets min to 1024..1042, and the digit keys set it to 301..319.
        if(Input.GetKey("n")) min = 1023+UnityEngine.Random.Range(1, 20);
        if(Input.GetKey("1") || Input.GetKey("2") || Input.GetKey("3") || Input.GetKey("4")  || Input.GetKey("5")) min = 300+UnityEngine.Random.Range(1, 20);

        // Sensors refresh and motor commands apply only while play is on and the robot is
        // undamaged; otherwise all motion is cleared every frame.
        if (gameStarted && !damaged)
        {
            sensor();
            motor(ml1_a1, ml2_a1, mr2_a1, mr1_a1);
        }
        else
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;

            if(damaged){
            // Elapsed whole seconds drive the display, so 23 seconds shows "00:23". The robot is
            // parked at (285, 4.5, -55) each frame until 30 seconds pass, then it returns to its
            // starting pose.
            damageSec = (int)Time.realtimeSinceStartup - damageTime;
            timerText.text = "00:" + (damageSec/10).ToString() + (damageSec%10).ToString();
            robotTransporter.position = new Vector3(285f, 4.5f, -55f);
            robotTransporter.rotation = Quaternion.Euler(0f, 90f, 0f);
            if(damageSec >= 30){
                o = 'n';
                timerText.text = "00:00";
                damaged = false;
                robotTransporter.position = new Vector3(0f, 0.5f, 75f);
                robotTransporter.rotation = Quaternion.Euler(0f, 0f, 0f);
            } 
            }
        }
    }
}
