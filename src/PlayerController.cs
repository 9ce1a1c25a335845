/*
 * Update turns the Horizontal and Vertical input axes into a per-step displacement scaled by
 * walkSpeed and the fixed timestep. FixedUpdate then applies it with a local-space Translate.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{

    public float walkSpeed = 10f;

    private Rigidbody rb;
    private Vector3 moveDirection;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        float xMov = Input.GetAxis("Horizontal") * walkSpeed;
        float zMov = Input.GetAxis("Vertical") * walkSpeed;
        xMov *= Time.fixedDeltaTime;
        zMov *= Time.fixedDeltaTime;

        moveDirection = new Vector3(xMov, 0f, zMov);
    }

    void FixedUpdate()
    {
        transform.Translate(moveDirection);
    }
}
