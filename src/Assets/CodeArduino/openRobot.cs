/*
 * Simulates one robot of a ball game on a Unity Rigidbody. sensor() turns the world positions of
 * the robot, the ball transporter and two goals into robot-relative readings: compass, ball and
 * goal coordinates, four ray distances, four line sensors and a 16-sector ball direction.
 * set_motor() stores four motor commands, and Update() applies them through motor(). kick() and
 * CheckSpin() push the ball when it sits just ahead of the robot. Sensing and driving run only
 * while gameStarted is set and damaged is clear, and a damaged robot waits 30 seconds at
 * damagePos. otherSide mirrors the compass, goal and line-sensor readings.
 */
using UnityEngine;
using TMPro;

public class openRobot : MonoBehaviour
{
    //Reference to Rigidbody component
    public Rigidbody rb;

    /// <summary>
    /// Rigidbody that kick() and CheckSpin() push, while all ball positions are read from
    /// ballTransporter instead.
    /// </summary>
    public Rigidbody ballRb;
    //reference to 3d ball
    public GameObject ball;
    //reference to ball transporter
    public Transform ballTransporter;
    //speed
    private int speed = 70;
    //damaged status
    public bool damageActive = true;
    //strength
    private float kickStrength = 10000f;
    /// <summary>
    /// Base force of CheckSpin()'s pull on the ball; its sideways correction uses a third of it,
    /// and the robot gets half of the total in the opposite direction.
    /// </summary>
    private float spinStrength = 3000f;

    //open or close
    char o = 'n';

    //timer
    public TextMeshPro timerText;

    /// <summary>
    /// Compass reading: yaw in degrees scaled onto 0..255 by sensor(), e.g. yaw 180 gives
    /// 180*255/360 = 127.
    /// </summary>
    public int cmp = 0;
    /// <summary>
    /// Ray distances from sensor(); each is the hit distance truncated to an integer and then
    /// multiplied by 10, so 3.7 becomes 30, and a ray that hits nothing leaves the previous value.
    /// </summary>
    public int shb = 0;
    public int shl = 0;
    public int shr = 0;
    /// <summary>
    /// Line-sensor readings: 751..769 while the robot's position lies inside the matching strip,
    /// otherwise 301..349.
    /// </summary>
    public int ldr_r = 0;
    public int ldr_l = 0;
    public int ldr_f = 0;
    public int ldr_b = 0;
    public int shf = 0;
    /// <summary>
    /// While false, Update() skips sensing and driving and holds the robot still; holding key 0 or
    /// 9 clears it.
    /// </summary>
    public bool gameStarted = false;
    /// <summary>
    /// Set by sensor() when the robot leaves the field bounds or by startDamage(); Update() then
    /// parks the robot until 30 seconds of real time have passed.
    /// </summary>
    public bool damaged = false;
    int v = 0;
    int e = 0;
    int damageSec = 0;
    /// <summary>
    /// Whole seconds of Time.realtimeSinceStartup when damage began; the countdown is measured from
    /// it.
    /// </summary>
    int damageTime = 0;

    /// <summary>
    /// Commands last passed to set_motor(); Update() reapplies them every frame while the game
    /// runs, so a command lasts until it is replaced.
    /// </summary>
    int ml1_a1 = 0;//D4
    int ml2_a1 = 0;//D5
    int mr1_a1 = 0;//D6
    int mr2_a1 = 0;//D7
    int aiSpeed = 200;

    /// <summary>
    /// Ball position in the robot's frame at twice world scale: y_ball is positive in the direction
    /// kick() pushes the ball, and x_ball is positive toward the side the shr ray faces. The goal
    /// pairs below use the same frame.
    /// </summary>
    public int x_ball = 0;
    public int y_ball = 0;
    public int x_yellow_goal = 0;
    public int y_yellow_goal = 0;
    public int x_blue_goal = 0;
    public int y_blue_goal = 0;

    /// <summary>
    /// Enables CheckSpin(); catched changes only while this is set and otherwise keeps its last
    /// value.
    /// </summary>
    public bool spin_back = false;
    public bool catched = false;

    /// <summary>
    /// Spot where a damaged robot is parked; startPos is used at Start() and after damage, and
    /// endDamage() uses kickOffPos instead when inKickOff is set.
    /// </summary>
    public GameObject damagePos;
    public GameObject startPos;
    public GameObject kickOffPos;

    //true = robot in other side
    public bool otherSide = false;

    //true = robot is goal keeper => copy other robot od return to middle
    public bool goalKeeper = false;

    //true = shoot
    public bool shoot = false;
    /// <summary>
    /// Written by findDirection() as well as returned by it, so kick() and CheckSpin() also
    /// overwrite it.
    /// </summary>
    int direction = 0;

    //kick off
    int kickTime = 0;
    /// <summary>
    /// Toggled by key 0 for otherSide robots and by key 9 for the others; it decides where
    /// endDamage() puts the robot.
    /// </summary>
    public bool inKickOff = false;

    /// <summary>
    /// Clamps each command to -255..255 and cuts the current velocity to 30% and the spin to 50%.
    /// It then adds a translation force rotated by the yaw, plus a torque. The four commands
    /// combine differently for each output: all four at 100 give no translation and a torque of
    /// 400*70*2*dt. ml1=ml2=100 with mr2=mr1=-100 give no torque and a pure push along one axis.
    /// </summary>
    public void motor(int ml1, int ml2, int mr2, int mr1)//right is opposite side of left
    {
        if (ml1 > 255) { ml1 = 255; }
        if (ml2 > 255) { ml2 = 255; }
        if (mr1 > 255) { mr1 = 255; }
        if (mr2 > 255) { mr2 = 255; }
        if (ml1 < -255) { ml1 = -255; }
        if (ml2 < -255) { ml2 = -255; }
        if (mr1 < -255) { mr1 = -255; }
        if (mr2 < -255) { mr2 = -255; }

        float angle = transform.rotation.eulerAngles.y * Mathf.PI / 180; // convert angle to radian

        float slow = 0.3f; //decrease velocity
        rb.velocity = new Vector3(rb.velocity.x * slow, rb.velocity.y * slow, rb.velocity.z * slow); // decrease velocity
        rb.angularVelocity = new Vector3(0, (rb.angularVelocity.y * 0.5f), 0); // decrease angular velocity

        float vy = -(ml1 + ml2 - mr2 - mr1) * speed * Time.deltaTime; // calculate velocity in y direction
        float vx = -(ml1 - ml2 - mr2 + mr1) * speed * Time.deltaTime; // calculate velocity in x direction
        float vx_new = vy * Mathf.Cos(angle) - vx * Mathf.Sin(angle); // calculate velocity in x direction after applied rotation
        float vz_new = vx * Mathf.Cos(angle)+ vy * Mathf.Sin(angle); // calculate velocity in z direction after applied rotation

        float torque = (ml1 + ml2 + mr2 + mr1) * speed * 2 * Time.deltaTime; // calculate torque

        // The rotated pair is passed crosswise: vz_new becomes the world x force and vx_new the
        // world z force.
        rb.AddForce(vz_new, 0, vx_new); // add force to robot
        rb.AddTorque(0, torque, 0); // add torque to robot

        // With all commands zero, the force and torque above are zero too, so this halts the robot
        // instead of letting it coast at 30% speed.
        if (ml1 == 0 && ml2 == 0 && mr2 == 0 && mr1 == 0) // if all motors are stopped
        {
            rb.velocity = Vector3.zero; // stop robot
        }
    }

    /// <summary>
    /// Refreshes every reading field from the current transforms. Update() calls it only while the
    /// game runs, and after kick() and CheckSpin(), so those two see readings from the previous
    /// frame.
    /// </summary>
    public void sensor()
    {
        //compass
        cmp = (int)transform.rotation.eulerAngles.y;
        // On the far side the yaw is turned by 180 degrees and wrapped before scaling, e.g. 270
        // becomes 450-360=90 and then 90*255/360=63.
        if(otherSide)
        {
            cmp += 180;
            if(cmp >360)
            {
                cmp -= 360;
            }
            cmp = cmp * 255 / 360;
        }
        else
        {
            cmp = cmp * 255 / 360;
        }
        
        //ball positioners
        int nx = (int)((transform.position.x - ballTransporter.position.x) * 2);
        // Offsets are robot minus ball, doubled and truncated to integers.
        int ny = (int)((transform.position.z - ballTransporter.position.z) * 2);

        //calculate angle between robot and ball
        float angle = Mathf.Atan2(nx, ny) * 180 / Mathf.PI;
        // Subtracting the yaw makes the bearing relative to the robot. The wrap below adds at most
        // one turn, which sin and cos ignore anyway.
        angle -= transform.rotation.eulerAngles.y;

        //limit angle
        if (angle > 360)
        {
            angle = angle - 360;
        }
        if (angle < 0)
        {
            angle = angle + 360;
        }

        // For a robot with yaw 0 and the ball 10 units toward world -z: nx=0 and ny=20, so
        // x_ball=0 and y_ball=20.
        x_ball = (int)(Mathf.Sin(angle * Mathf.PI / 180) * Mathf.Sqrt(nx*nx+ny*ny));
        y_ball = (int)(Mathf.Cos(angle * Mathf.PI / 180) * Mathf.Sqrt(nx * nx + ny * ny));

        
        // Goals sit at world (0,-95) and (0,95). On the near side the first is reported as yellow
        // and the second as blue; otherSide swaps the names.
        if(!otherSide)
        {
            //goal positioners
            nx = (int)((transform.position.x - 0) * 2);
            ny = (int)((transform.position.z + 95) * 2);

            //calculate angle between robot and goal
            angle = Mathf.Atan2(nx, ny) * 180 / Mathf.PI;
            angle -= transform.rotation.eulerAngles.y;

            //limit angle
            if (angle > 360)
            {
                angle = angle - 360;
            }
            if (angle < 0)
            {
                angle = angle + 360;
            }
            x_yellow_goal = (int)(Mathf.Sin(angle * Mathf.PI / 180) * Mathf.Sqrt(nx * nx + ny * ny));
            y_yellow_goal = (int)(Mathf.Cos(angle * Mathf.PI / 180) * Mathf.Sqrt(nx * nx + ny * ny));

            //goal positioners
            nx = (int)((transform.position.x - 0) * 2);
            ny = (int)((transform.position.z - 95) * 2);

            //calculate angle between robot and goal
            angle = Mathf.Atan2(nx, ny) * 180 / Mathf.PI;
            angle -= transform.rotation.eulerAngles.y;

            //limit angle
            if (angle > 360)
            {
                angle = angle - 360;
            }
            if (angle < 0)
            {
                angle = angle + 360;
            }
            x_blue_goal = (int)(Mathf.Sin(angle * Mathf.PI / 180) * Mathf.Sqrt(nx * nx + ny * ny));
            y_blue_goal = (int)(Mathf.Cos(angle * Mathf.PI / 180) * Mathf.Sqrt(nx * nx + ny * ny));
        }
        else
        {
            //goal positioners
            nx = (int)((transform.position.x - 0) * 2);
            ny = (int)((transform.position.z + 95) * 2);

            //calculate angle between robot and goal
            angle = Mathf.Atan2(nx, ny) * 180 / Mathf.PI;
            angle -= transform.rotation.eulerAngles.y;

            //limit angle
            if (angle > 360)
            {
                angle = angle - 360;
            }
            if (angle < 0)
            {
                angle = angle + 360;
            }
            x_blue_goal = (int)(Mathf.Sin(angle * Mathf.PI / 180) * Mathf.Sqrt(nx * nx + ny * ny));
            y_blue_goal = (int)(Mathf.Cos(angle * Mathf.PI / 180) * Mathf.Sqrt(nx * nx + ny * ny));

            //goal positioners
            nx = (int)((transform.position.x - 0) * 2);
            ny = (int)((transform.position.z - 95) * 2);

            //calculate angle between robot and goal
            angle = Mathf.Atan2(nx, ny) * 180 / Mathf.PI;
            angle -= transform.rotation.eulerAngles.y;

            //limit angle
            if (angle > 360)
            {
                angle = angle - 360;
            }
            if (angle < 0)
            {
                angle = angle + 360;
            }
            x_yellow_goal = (int)(Mathf.Sin(angle * Mathf.PI / 180) * Mathf.Sqrt(nx * nx + ny * ny));
            y_yellow_goal = (int)(Mathf.Cos(angle * Mathf.PI / 180) * Mathf.Sqrt(nx * nx + ny * ny));
        }




        // Each ray starts 12 units up and 10 units out along its own axis: shb looks along
        // +forward, shf along -forward, shl along +right and shr along -right.
        RaycastHit hit;
        
        
        //ultrasonic
        if (Physics.Raycast(transform.position + transform.up*12 + transform.forward * 10, transform.forward, out hit))
        {
            shb = (int)hit.distance * 10;
        }

        
        if (Physics.Raycast(transform.position + transform.up * 12 - transform.forward * 10, -transform.forward, out hit))
        {
            shf = (int)hit.distance * 10;
        }
        
        if (Physics.Raycast(transform.position + transform.up * 12 + transform.right * 10, transform.right, out hit))
        {
            shl = (int)hit.distance * 10;
        }
        
        if (Physics.Raycast(transform.position + transform.up * 12 - transform.right * 10, -transform.right, out hit))
        {
            shr = (int)hit.distance * 10;
        }


        
        //ldr
        float x = transform.position.x;
        float z = transform.position.z;

        // The strips are fixed world rectangles, so on the far side the same rectangle feeds the
        // mirrored sensor: left with right and front with back.
        if(!otherSide)
        {
            //if ldr is in red area assume high value else assume low value

            if (x > 52 && x < 60 && z < 100 && z > -80)
            {
                // Integer Random.Range excludes its upper bound, so the high reading is 751..769
                // and the low one is 301..349.
                ldr_l = 750 + UnityEngine.Random.Range(1, 20);
            }
            else
            {
                ldr_l = 300 + UnityEngine.Random.Range(1, 50);
            }

            if (x > -55 && x < -47 && z < 100 && z > -80)
            {
                ldr_r = 750 + UnityEngine.Random.Range(1, 20);
            }
            else
            {
                ldr_r = 300 + UnityEngine.Random.Range(1, 50);
            }

            if (x > -50 && x < 60 && z < -70 && z > -80)
            {
                ldr_f = 750 + UnityEngine.Random.Range(1, 20);
            }
            else
            {
                ldr_f = 300 + UnityEngine.Random.Range(1, 50);
            }
            if (x > -50 && x < 60 && z < 95 && z > 85)
            {
                ldr_b = 750 + UnityEngine.Random.Range(1, 20);
            }
            else
            {
                ldr_b = 300 + UnityEngine.Random.Range(1, 50);
            }
        }
        else
        {
            //if ldr is in red area assume high value else assume low value

            if (x > 52 && x < 60 && z < 100 && z > -80)
            {
                ldr_r = 750 + UnityEngine.Random.Range(1, 20);
            }
            else
            {
                ldr_r = 300 + UnityEngine.Random.Range(1, 50);
            }

            if (x > -55 && x < -47 && z < 100 && z > -80)
            {
                ldr_l = 750 + UnityEngine.Random.Range(1, 20);
            }
            else
            {
                ldr_l = 300 + UnityEngine.Random.Range(1, 50);
            }

            if (x > -50 && x < 60 && z < -70 && z > -80)
            {
                ldr_b = 750 + UnityEngine.Random.Range(1, 20);
            }
            else
            {
                ldr_b = 300 + UnityEngine.Random.Range(1, 50);
            }
            if (x > -50 && x < 60 && z < 95 && z > 85)
            {
                ldr_f = 750 + UnityEngine.Random.Range(1, 20);
            }
            else
            {
                ldr_f = 300 + UnityEngine.Random.Range(1, 50);
            }
        }


        // A position outside x in (-68,72] or z in [-93,105] marks the robot damaged and restarts
        // its countdown.
        if(damageActive)
        {
            if (x <= -68 || x > 72 || z > 105 || z < -93)
            {
                damaged = true;
                damageTime = (int)Time.realtimeSinceStartup;
            }
        }
        

        direction = findDirection(this.angle(x_ball, y_ball));
    }
    /// <summary>
    /// Bearing in whole degrees from Atan2(x, y), in -180..180 and positive when x is positive.
    /// </summary>
    int angle(int x, int y)
    {
        return (int)(Mathf.Atan2(x, y) * 180 / Mathf.PI);
    }
    
    /// <summary>
    /// Maps a bearing onto 16 sectors of 22.5 degrees, with sector 0 centred on bearing 0.
    /// Negating, wrapping and subtracting from 360 brings it to 1..360: -45 becomes 315 and 0
    /// becomes 360. Then 45 gives 45-11.25=33.75, inside [22.5,45), so sector 2. Values at or below
    /// 11.25, or at or above 348.75, are sector 0. Every integer input hits one branch, so the
    /// result is 0..15.
    /// </summary>
    int findDirection(int angle)
    {
        angle *= -1;

        if (angle < 0)
        {
            angle += 360;
        }

        angle = 360 - angle; 
        for (int a = 0; a < 16; a++)
        {

            if (angle <= 11.25)
            {
                direction = 0;
            }
            else if (angle >= (360 - 11.25))
            {
                direction = 0;
            }
            else if ((angle - 11.25) >= a * 22.5 && (angle - 11.25) < (a + 1) * 22.5)
            {
                direction = a + 1;
            }

        }
        return direction;
    }
    /// <summary>
    /// Only records the commands; motor() applies them from Update() while the game runs and the
    /// robot is not damaged.
    /// </summary>
    public void set_motor(int ml1, int ml2, int mr2, int mr1)
    {
        ml1_a1 = ml1;
        ml2_a1 = ml2;
        mr1_a1 = mr1;
        mr2_a1 = mr2;
    }
    /// <summary>
    /// Same effect as leaving the field in sensor(), but regardless of damageActive.
    /// </summary>
    public void startDamage()
    {
        damaged = true;
        damageTime = (int)Time.realtimeSinceStartup;
    }
    /// <summary>
    /// Ends damage at once, skipping the 30-second wait. It places the robot at kickOffPos or
    /// startPos, facing 180 degrees on the far side and 0 otherwise. Update() calls it on every
    /// frame a reset key is held.
    /// </summary>
    public void endDamage()
    {
        damaged = false;
        if(inKickOff)
        {
            this.transform.position = kickOffPos.transform.position;
        }
        else
        {
            this.transform.position = startPos.transform.position;
        }
        
        if (otherSide)
        {
            this.transform.rotation = Quaternion.Euler(0, 180, 0);
        }
        else
        {
            this.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
        
    }
    /// <summary>
    /// Update() calls this every frame, so kickTime counts frames, and a kick needs more than 100
    /// frames since the last one. The ball must be in sector 0 with y_ball 21..24 and x_ball -4..4.
    /// shoot is cleared on every call, kicked or not, so each request lasts for one call only.
    /// </summary>
    public void kick()
    {
        kickTime += 1;
        int d = findDirection(angle(x_ball, y_ball));

        if (d == 0 && y_ball<25 && y_ball >20 && x_ball > -5 && x_ball < 5 && kickTime >100 && shoot == true && gameStarted && damaged == false)
        {
            float angle = transform.rotation.eulerAngles.y;
            // With yaw 0 this gives kickx=0 and kicky=-kickStrength*dt, a push toward world -z,
            // the direction y_ball is measured in.
            float kickx = -kickStrength * Mathf.Sin(angle * Mathf.PI / 180) * Time.deltaTime;
            float kicky = -kickStrength * Mathf.Cos(angle * Mathf.PI / 180) * Time.deltaTime;
            kickTime = 0;
            ballRb.AddForce(kickx, 0, kicky);

            shoot = false;
        }
        else
        {
            shoot = false;
        }
    }

    /// <summary>
    /// While spin_back is set, this holds the ball in kick()'s window, without the shoot and
    /// frame-count checks. Each frame it pulls the ball toward the robot with spinStrength and
    /// pushes the robot back with half the total force. When |x_ball| exceeds 1, it adds a third of
    /// spinStrength sideways toward the robot's centre line. catched reports whether the ball was
    /// in the window this frame.
    /// </summary>
    private void CheckSpin()
    {
        if(spin_back)
        {
            int d = findDirection(angle(x_ball, y_ball));

            if (d == 0 && y_ball < 25 && y_ball > 20 && x_ball > -5 && x_ball < 5 && gameStarted && damaged == false)
            {
                float angle;
                if (x_ball > 1 || x_ball < -1)
                {
                    if (x_ball < 0)
                    {
                        angle = transform.rotation.eulerAngles.y - 90;
                    }
                    else
                    {
                        angle = transform.rotation.eulerAngles.y + 90;
                    }

                    

                    if (angle > 360)
                    {
                        angle = angle - 360;
                    }
                    if (angle < 0)
                    {
                        angle = angle + 360;
                    }

                    float spinx = (spinStrength / 3) * Mathf.Sin(angle * Mathf.PI / 180);
                    float spiny = (spinStrength / 3) * Mathf.Cos(angle * Mathf.PI / 180);

                    // Bearing from ball to robot in world terms, unlike the robot-relative
                    // bearings in sensor(); the offsets are truncated to integers before Atan2.
                    angle = this.angle((int)(transform.position.x - ballTransporter.position.x), (int)(transform.position.z - ballTransporter.position.z));
                    float x = (spinStrength * Mathf.Sin(angle * Mathf.PI / 180) + spinx) * Time.deltaTime;
                    float z = (spinStrength * Mathf.Cos(angle * Mathf.PI / 180) + spiny) * Time.deltaTime;
                    ballRb.AddForce(x, 0, z);
                    rb.AddForce(-x / 2, 0,-z / 2);
                }
                else
                {
                    angle = this.angle((int)(transform.position.x - ballTransporter.position.x), (int)(transform.position.z - ballTransporter.position.z));
                    float x = spinStrength * Mathf.Sin(angle * Mathf.PI / 180) * Time.deltaTime;
                    float z = spinStrength * Mathf.Cos(angle * Mathf.PI / 180) * Time.deltaTime;
                    ballRb.AddForce(x, 0, z);
                    rb.AddForce(-x / 2, 0, -z / 2);
                }

                catched = true;
            }
            else
            {
                catched = false;
            }

        }
    }

    // Start is called before the first frame update
    void Start()
    {
        timerText.text = "00:00";
        this.transform.position = startPos.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // kick() and CheckSpin() run even while the game is stopped; their own gameStarted and
        // damaged checks keep them from acting.
        kick();
        CheckSpin();
        // GetKeyDown fires once per press, so each press of 0 flips inKickOff for far-side robots
        // and each press of 9 for near-side ones.
        if(Input.GetKeyDown("0")&&otherSide)
        {
            inKickOff = !inKickOff;
        }
        if (Input.GetKeyDown("9") && !otherSide)
        {
            inKickOff = !inKickOff;
        }
        // GetKey is true on every frame the key is held, so holding either key keeps the game
        // stopped, the robot at its start or kick-off spot and the ball centred.
        if (Input.GetKey("0") || Input.GetKey("9"))
        {
            gameStarted = false;
            endDamage();
            this.ball.GetComponent<ball>().goToCenter();
        }
        
        if (gameStarted == true && damaged == false)
        {
            sensor();
            motor(ml1_a1, ml2_a1, mr2_a1, mr1_a1);
        }
        else
        {
            // Zeroing both velocities every frame holds a stopped or damaged robot in place.
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;

            if (damaged ==true)
            {
                // realtimeSinceStartup ignores Time.timeScale, so the countdown keeps running
                // while paused. The text has two digits, e.g. 7 seconds shows 00:07 and 25 shows
                // 00:25.
                damageSec = (int)Time.realtimeSinceStartup - damageTime;
                timerText.text = "00:" + (damageSec / 10).ToString() + ((damageSec) % 10).ToString();

                // The robot is put back at damagePos every frame, so nothing can move it while
                // damaged.
                this.transform.position = damagePos.transform.position;
                this.transform.rotation = Quaternion.Euler(0, 90, 0);

                // After 30 seconds the robot returns to startPos even if inKickOff is set, unlike
                // in endDamage().
                if (damageSec >= 30)
                {

                    timerText.text = "00:00";
                    damaged = false;
                    this.transform.position = startPos.transform.position;
                    this.transform.rotation = Quaternion.Euler(0, otherSide ? 180 : 0, 0);
                }

            }

        }
    }
}
