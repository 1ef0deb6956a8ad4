using UnityEngine;

public class player : MonoBehaviour
{
    public CharacterController controller;
    public Transform player1;

    public float speed = 100f;

    // Start is called before the first frame update
    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
    }

    // Update is called once per frame
    void Update()
    {
        float x = Input.GetAxis("Horizontal");
        float z = Input.GetAxis("Vertical");

        Vector3 move = transform.right*x + transform.forward*z;
        controller.Move(move* speed * Time.deltaTime);
    }
}
