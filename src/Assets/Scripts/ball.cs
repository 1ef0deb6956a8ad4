using UnityEngine;

public class ball : MonoBehaviour
{
    //Reference to Rigidbody component
    public Rigidbody rb;

    // put the ball back on the centre spot, at rest
    public void goToCenter()
    {
        transform.position = new Vector3(0, transform.position.y, 0);
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
    }
}
