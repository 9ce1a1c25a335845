/*
 * Mouse look for a camera whose parent is the character body. Update accumulates raw mouse deltas
 * scaled by sensitivity×smoothing. FixedUpdate lerps toward that total, adds it to the running
 * look angles, pitches this transform about X and yaws the parent, then clears the accumulator.
 */
using UnityEngine;

public class camMouseLook : MonoBehaviour
{
    public float sensitivity = 1f;
    public float smoothing = 1f;

    Vector2 mouseLook;
    Vector2 smoothV;
    Vector2 md;
    GameObject character;

    // Start is called before the first frame update
    void Start()
    {
        character = transform.parent.gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 delta = new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));
        md += Vector2.Scale(delta, new Vector2(sensitivity * smoothing, sensitivity * smoothing));
    }

    void FixedUpdate()
    {
        // With smoothing 1 the lerp factor is 1, so smoothV equals md with no lag.
        smoothV.x = Mathf.Lerp(smoothV.x, md.x, 1f / smoothing);
        smoothV.y = Mathf.Lerp(smoothV.y, md.y, 1f / smoothing);
        mouseLook += smoothV;

        transform.localRotation = Quaternion.AngleAxis(-mouseLook.y, Vector3.right);
        character.transform.localRotation = Quaternion.AngleAxis(mouseLook.x, character.transform.up);
        md = Vector2.zero;
     }
}
