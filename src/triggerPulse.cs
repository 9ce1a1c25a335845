/*
 * Runs on a data object's trigger collider and reports contact to the TriggerController found
 * among its parents. Entering selects the object, and a tracked hand also sets the hand and shows
 * its label. Staying keeps vibration going, and leaving stops it and clears the selection.
 */
using UnityEngine;

public class triggerPulse : MonoBehaviour {

    TriggerController trigControl;

    // Start is called before the first frame update
    void Start() {
        trigControl = GetComponentInParent<TriggerController>();  
    }

    void OnTriggerEnter(Collider other) {
        if (trigControl != null) {
            // Any entering collider selects this object, not only hands.
            trigControl.triggeredObject = gameObject;
            trigControl.setPulseParameters();
            if (other.GetComponent<Valve.VR.SteamVR_Behaviour_Pose>() != null) {
                trigControl.source = other.GetComponent<Valve.VR.SteamVR_Behaviour_Pose>().inputSource;
                trigControl.showActionLabel(true);
            }
        }
    }

    /// <summary>
    /// Called on each physics step while the hand stays inside, so a new pulse starts on every
    /// step.
    /// </summary>
    void OnTriggerStay(Collider other) {
        if (other.name == "LeftHand" || other.name == "RightHand") {
            if (trigControl != null) {
                trigControl.startVibration();
            }
        }

    }

    void OnTriggerExit(Collider other) {
        if (other.name == "LeftHand" || other.name == "RightHand") {
            if (trigControl != null) {
                trigControl.stopVibration();
                trigControl.showActionLabel(false);
            }
        }
        // Any collider leaving clears the selection, even one that is not a hand.
        if (trigControl != null) {
            trigControl.triggeredObject = null;
        }
    }
}
