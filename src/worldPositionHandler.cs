/*
 * Moves this object along the camera's forward direction by a two-handed pull or push gesture.
 * Each frame it measures the distance between the hands. With only one button or no button held,
 * that distance becomes the new baseline. With both buttons held, the selected data object is
 * dropped and the object moves by the relative change in hand distance. It then takes the current
 * distance as the next baseline.
 */
using UnityEngine;
using Valve.VR;

public class worldPositionHandler : MonoBehaviour {

    public GameObject leftHand;
    public GameObject righthand;
    public Camera VRCam;
    public SteamVR_Action_Boolean controllerButton;
    public SteamVR_Input_Sources Left;
    public SteamVR_Input_Sources Right;

    public float distanceFactor = 1f;

    public GameObject Data;

    GameObject trigObject;

    float initialHandDistance = 0f;
    float currentHandDistance;
    Vector3 direction;
    
    // Start is called before the first frame update
    void Start() {
        init();

    }

    // Update is called once per frame
    void Update() {
        currentHandDistance = getCurrentDistance();

        // Data must also carry the TriggerController, which holds the current selection.
        GameObject obj = Data.GetComponent<TriggerController>().triggeredObject;

        // If an object is selected and only one button is held, control falls through to the final
        // branch, which also just resets the baseline.
        if (obj == null && controllerButton.GetState(Left) && !controllerButton.GetState(Right)) {
            Debug.Log("Left Controller used!");
            initDistance();
        } else if (obj == null && !controllerButton.GetState(Left) && controllerButton.GetState(Right)) {
            Debug.Log("Right Controller used!");
            initDistance();
        } else if (controllerButton.GetState(Left) && controllerButton.GetState(Right)) {
            Debug.Log("BOTH Controller used!");

            if (obj == null) {
                movePositionHandler();
            } else {
                // Clears the selection so the touched object's actions stop while moving.
                Data.GetComponent<TriggerController>().triggeredObject = null;
                movePositionHandler();
            }
        } else {
            initDistance();
        }
    }

    public void init() {
        currentHandDistance = getCurrentDistance();
        initDistance();
    }

    float getCurrentDistance() {
        return (leftHand.transform.position - righthand.transform.position).magnitude;
    }

    void initDistance() {
        initialHandDistance = (leftHand.transform.position - righthand.transform.position).magnitude;
    }

    void setPositionHandler() {
        transform.position = 0.5f * (righthand.transform.position - leftHand.transform.position) + leftHand.transform.position;
    }

    void movePositionHandler() {
        // Moves by relative change: baseline 0.4, current 0.5 and distanceFactor 1 move the object
        // 0.25 along the camera's forward direction. Hands drawing together move it back.
        transform.position += (currentHandDistance - initialHandDistance) / initialHandDistance * distanceFactor * VRCam.transform.forward;
        // Resetting the baseline makes each frame add only its own change, not the total since the
        // grab began.
        initialHandDistance = currentHandDistance;
    }
}
