/*
 * Simulates a four-motor robot on a Unity rigidbody. Each frame while the game runs and the robot
 * is undamaged, Update refreshes a set of integer readings (heading, ball sector and distance,
 * four ray distances, four position-based values). It then drives with the last four motor values
 * stored by set_motor. Leaving the field bounds or calling startDamage sets the damaged flag; the
 * robot is then parked at damagePos with its readings zeroed until 30 seconds pass. Keys 0 and 9
 * stop the game, reposition the robot through endDamage and send the ball to the center.
 */
using UnityEngine;
using TMPro;
public class robot : MonoBehaviour
{
    public Rigidbody rb1;
    public GameObject ball;
    public Transform ballTransporter;
    private int speed = 100;
    private char o = 'n';
    public TextMeshPro timerText;
    public bool damaged;
    public bool gameStarted;

    private int damageSec;
    private int damageTime;
    private int aiSpeed = 150;
    public int cmp;
    public int min = 300;
    public int shb;
    public int shl;
    public int shr;
    public int ldr_r;
    public int ldr_l;
    public int ldr_f;
    public int ldr_b;
    public int shf;
    public int imin;
    public int ball_distance;
    public int ml1_a1;
    public int ml2_a1;
    public int mr1_a1;
    public int mr2_a1;
    public GameObject damagePos;
    public GameObject startPos;
    public GameObject kickOffPos;
    public bool otherSide;
    public bool goalKeeper;
    public bool inKickOff;
    public bool damageActive = true;
    public bool printAngle;
    /// <summary>
    /// Arguments come in the order ml1, ml2, mr2, mr1, matching set_motor. Each is clamped to
    /// [-255, 255] before mixing.
    /// </summary>
    public void motor(int ml1, int ml2, int mr2, int mr1)
    {
        if (ml1 > 255) { ml1 = 255; }
        if (ml2 > 255) { ml2 = 255; }
        if (mr1 > 255) { mr1 = 255; }
        if (mr2 > 255) { mr2 = 255; }

        if (ml1 < -255) { ml1 = -255; }
        if (ml2 < -255) { ml2 = -255; }
        if (mr1 < -255) { mr1 = -255; }
        if (mr2 < -255) { mr2 = -255; }

        float angle = transform.rotation.eulerAngles.y * Mathf.PI / 180;

        // Scaling velocity by 0.3 on every call makes earlier pushes decay quickly. Angular
        // velocity keeps only half its yaw part and loses x and z, so the body only spins about
        // the vertical axis.
        float friction = 0.3f;
        rb1.velocity = new Vector3(rb1.velocity.x * friction, rb1.velocity.y * friction, rb1.velocity.z * friction);
        rb1.angularVelocity = new Vector3(0, rb1.angularVelocity.y * 0.5f, 0);

        // Example: all four at 100 gives forceZ = 0, forceX = 0 and rot = 400*100*2*dt, a pure
        // spin. ml1 = ml2 = 100 with mr2 = mr1 = -100 gives forceZ = -40000, forceX = 0 and rot =
        // 0, a straight push.
        float forceZ = -(ml1 + ml2 - mr2 - mr1) * speed;
        float forceX = -(ml1 - ml2 - mr2 + mr1) * speed;

        // Rotates the local force by the yaw angle into world axes. AddForce receives newZ as its
        // x component and newX as its z component.
        float newX = forceZ * Mathf.Cos(angle) - forceX * Mathf.Sin(angle);
        float newZ = forceX * Mathf.Cos(angle) + forceZ * Mathf.Sin(angle);
        float rot = (ml1 + ml2 + mr2 + mr1) * speed * 2 * Time.deltaTime;
        rb1.AddForce(newZ * Time.deltaTime, 0, newX * Time.deltaTime);
        rb1.AddTorque(0, rot, 0);

        // With every motor at zero, velocity is zeroed so the robot stops at once instead of
        // coasting.
        if (ml1 == 0 && ml2 == 0 && mr2 == 0 && mr1 == 0)
        {
            rb1.velocity = Vector3.zero;
        }
    }

    public void sensor()
    {
        // Yaw in whole degrees is scaled to 0..255, so 90° gives 90*255/360 = 63. On the other
        // side 180° is added first: 270 becomes 450, then 90, then 63.
        cmp = (int)transform.rotation.eulerAngles.y;
        if (otherSide)
        {
            cmp += 180;
            if (cmp > 360) { cmp -= 360; }
            cmp = cmp * 255 / 360;
        }
        else
        {
            cmp = cmp * 255 / 360;
        }

        // The vector runs from the ball carrier to the robot. Atan2 of it gives a bearing in
        // degrees, and ball_distance is its length truncated to an integer.
        float bx = transform.position.x - ballTransporter.position.x;
        float bz = transform.position.z - ballTransporter.position.z;
        float ang = Mathf.Atan2(bx, bz) * 180 / Mathf.PI;

        ball_distance = (int)Mathf.Sqrt(bx * bx + bz * bz);
        if (ang < 0) { ang = ang + 360; }
        // Makes the bearing relative to the robot's own heading and wraps it into 0..360.
        ang = ang - transform.rotation.eulerAngles.y;
        if (ang > 360) { ang = ang - 360; }
        if (ang < 0) { ang = ang + 360; }
        // imin numbers 22.5° sectors from 0 to 15. Example: ang 30 matches k = 0 (11.5 < 30 <=
        // 34), so imin = 1. ang 200 matches k = 8 (191.5 < 200 <= 214), so imin = 9.
        if (ang <= 11.25 || ang > 348.75) { imin = 0; }
        for (int k = 0; k < 15; k++)
        {
            if (ang > 11.5 + (22.5 * k) && ang <= 11.5 + ((k + 1) * 22.5))
            {
                imin = k + 1;
            }
        }

        if (printAngle)
        {
            Debug.Log(imin);
        }

        RaycastHit hit;
        // Each ray starts 6 units back and 12 up from the robot, then 10 units out along its own
        // direction. The rays feed shb (forward), shf (backward), shl (right) and shr (left). The
        // distance is truncated before multiplying by 10, so 4.7 gives 40. On a miss, the field
        // keeps its previous value.
        if (Physics.Raycast(-transform.forward * 6 + transform.position + transform.up * 12 + transform.forward * 10, transform.forward, out hit))
        {
            shb = (int)hit.distance * 10;
            Debug.DrawRay(-transform.forward * 6 + transform.position + transform.up * 12 + transform.forward * 10, transform.forward * hit.distance, Color.yellow);
        }

        if (Physics.Raycast(-transform.forward * 6 + transform.position + transform.up * 12 - transform.forward * 10, -transform.forward, out hit))
        {
            shf = (int)hit.distance * 10;
            Debug.DrawRay(-transform.forward * 6 + transform.position + transform.up * 12 - transform.forward * 10, -transform.forward * hit.distance, Color.yellow);
        }

        if (Physics.Raycast(-transform.forward * 6 + transform.position + transform.up * 12 + transform.right * 10, transform.right, out hit))
        {
            shl = (int)hit.distance * 10;
            Debug.DrawRay(-transform.forward * 6 + transform.position + transform.up * 12 + transform.right * 10, transform.right * hit.distance, Color.yellow);
        }

        if (Physics.Raycast(-transform.forward * 6 + transform.position + transform.up * 12 - transform.right * 10, -transform.right, out hit))
        {
            shr = (int)hit.distance * 10;
            Debug.DrawRay(-transform.forward * 6 + transform.position + transform.up * 12 - transform.right * 10, -transform.right * hit.distance, Color.yellow);
        }

        float carX = transform.position.x;
        float carZ = transform.position.z;
        // Inside each strip of the field the value is 751..769; elsewhere it is 301..349, because
        // Random.Range with ints excludes its upper bound. The other side swaps which field
        // receives each strip: left with right, and front with back.
        if (otherSide)
        {
            if (carX > 52 && carX < 60 && carZ < 100 && carZ > -80)
            {
                ldr_r = 750 + Random.Range(1, 20);
            }
            else
            {
                ldr_r = 300 + Random.Range(1, 50);
            }

            if (carX > -55 && carX < -47 && carZ < 100 && carZ > -80)
            {
                ldr_l = 750 + Random.Range(1, 20);
            }
            else
            {
                ldr_l = 300 + Random.Range(1, 50);
            }

            if (carX > -50 && carX < 60 && carZ < -70 && carZ > -80)
            {
                ldr_b = 750 + Random.Range(1, 20);
            }
            else
            {
                ldr_b = 300 + Random.Range(1, 50);
            }

            if (carX > -50 && carX < 60 && carZ < 95 && carZ > 85)
            {
                ldr_f = 750 + Random.Range(1, 20);
            }
            else
            {
                ldr_f = 300 + Random.Range(1, 50);
            }
        }
        else
        {
            if (carX > 52 && carX < 60 && carZ < 100 && carZ > -80)
            {
                ldr_l = 750 + Random.Range(1, 20);
            }
            else
            {
                ldr_l = 300 + Random.Range(1, 50);
            }

            if (carX > -55 && carX < -47 && carZ < 100 && carZ > -80)
            {
                ldr_r = 750 + Random.Range(1, 20);
            }
            else
            {
                ldr_r = 300 + Random.Range(1, 50);
            }

            if (carX > -50 && carX < 60 && carZ < -70 && carZ > -80)
            {
                ldr_f = 750 + Random.Range(1, 20);
            }
            else
            {
                ldr_f = 300 + Random.Range(1, 50);
            }

            if (carX > -50 && carX < 60 && carZ < 95 && carZ > 85)
            {
                ldr_b = 750 + Random.Range(1, 20);
            }
            else
            {
                ldr_b = 300 + Random.Range(1, 50);
            }
        }

        if (damageActive)
        {
            // Crossing these bounds flags damage and records the start time. Because Update stops
            // calling sensor once damaged, the time is not overwritten afterwards.
            if(carX <= -68 || carX > 72 || carZ > 100 || carZ < -97)
            {
                damaged = true;
                damageTime = (int)Time.realtimeSinceStartup;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Key 0 toggles kick-off placement only for the other-side robot, and key 9 only for this
        // side.
        if(Input.GetKeyDown("0")&&otherSide)
        {
            inKickOff = !inKickOff;
        }
        if (Input.GetKeyDown("9") && !otherSide)
        {
           inKickOff = !inKickOff;
        }
        // While either key is held, this repeats every frame: the game stops, damage is cleared
        // and the robot is repositioned.
        if (Input.GetKey("0") || Input.GetKey("9"))
        {
            gameStarted = false;
            endDamage();
            ball.GetComponent<ball>().goToCenter();
        }
        // Holding n sets min to 1023; holding 1 to 5 sets it to 301..319.
        if (Input.GetKey("n"))
        {
            min = 1023;
        }
        if (Input.GetKey("1")||Input.GetKey("2")||Input.GetKey("3")||Input.GetKey("4")||Input.GetKey("5"))
        {
            min = 300+Random.Range(1,20);
        }

        if (gameStarted && !damaged)
        {
            sensor();
            motor(ml1_a1, ml2_a1, mr2_a1, mr1_a1);
        }
        else
        {
            // When not running, both velocities are zeroed every frame so physics cannot drift the
            // robot.
            rb1.velocity = Vector3.zero;
            rb1.angularVelocity = Vector3.zero;
            if (damaged)
            {
                // Readings are zeroed on every frame while damaged, so anything reading these
                // fields sees zeros during the penalty.
                min = 0;
                imin = 0;
                cmp = 0;
                ldr_b = 0;
                ldr_r = 0;
                ldr_l = 0;
                ldr_f = 0;
                shr = 0;
                shl = 0;
                shb = 0;
                shf = 0;
                ball_distance = 0;
                // damageSec counts whole seconds since damage began. For example, 17 shows
                // "00:17"; the two-digit split is enough because the count ends at 30.
                damageSec = (int)Time.realtimeSinceStartup - damageTime;
                timerText.text = "00:" + (damageSec / 10).ToString() + (damageSec % 10).ToString();
                transform.position = damagePos.transform.position;
                transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                // After 30 seconds, the robot returns to startPos facing 180° on the other side or
                // 0° otherwise. Unlike endDamage, this does not check inKickOff.
                if (damageSec >= 30)
                {
                    timerText.text = "00:00";
                    damaged = false;
                    transform.position = startPos.transform.position;
                    if (otherSide)
                    {
                        transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                    }
                    else
                    {
                        transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only stores the commands. They take effect when Update next calls motor, and only while the
    /// game runs undamaged.
    /// </summary>
    public void set_motor(int ml1, int ml2, int mr2, int mr1)
    {
        ml1_a1 = ml1;
        ml2_a1 = ml2;
        mr1_a1 = mr1;
        mr2_a1 = mr2;
    }

    /// <summary>
    /// Has the same effect as leaving the bounds in sensor: the robot is flagged and the penalty
    /// timer starts.
    /// </summary>
    public void startDamage()
    {
        damaged = true;
        damageTime = (int)Time.realtimeSinceStartup;
    }
    /// <summary>
    /// Clears damage immediately and places the robot at kickOffPos or startPos with its side's
    /// heading. The timer text is left as it was.
    /// </summary>
    public void endDamage()
    {
        damaged = false;
        if(inKickOff)
        {
            transform.position = kickOffPos.transform.position;
        }
        else
        {
            transform.position = startPos.transform.position;
        }
        if (otherSide)
        {
            transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        }
        else
        {
            transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }
    }
    /// <summary>
    /// Resets the timer display and places the robot at startPos. The rotation is left unchanged
    /// until endDamage or the end of a penalty sets it.
    /// </summary>
    void Start()
    {
        timerText.text = "00:00";
        transform.position = startPos.transform.position;
    }
}
