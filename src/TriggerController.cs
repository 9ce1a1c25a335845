/*
 * Links VR controller input on the data object a hand is touching to actions. A child collider
 * script stores that object in triggeredObject, sets the haptic frequency from its flux and
 * records which hand touched it. Update then acts on the stored object. A left interaction press
 * shows its info and plays its class explanation. A right interaction press sends its position and
 * class to the attractor. A reset press on either hand puts every data child back in place and
 * clears the selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;
using TMPro;

public class TriggerController : MonoBehaviour {

    public GameObject triggeredObject;
    public GameObject Data;
    public GameObject TextAttract;
    public GameObject TextInfo;
    public GameObject Plotter;

    public SteamVR_Action_Vibration hapticAction;
    public SteamVR_Action_Boolean InterAction;
    public SteamVR_Action_Boolean ResetAction;
    public SteamVR_Input_Sources Left;
    public SteamVR_Input_Sources Right;

    public float duration = 2f;
    public float frequency = 150f;
    public float amplitude = 150f;
    public SteamVR_Input_Sources source;
    public bool testObj;

    public GameObject classSoundControl;

    void Update() {
        // Logs every frame, including when nothing is selected.
        Debug.Log("Triggered Object: " + triggeredObject);

        if (triggeredObject != null) {
            
            // A left press counts only while the right reset button is not held, so holding reset
            // on the other hand blocks it.
            if (InterAction.GetStateDown(Left) && !ResetAction.GetState(Right)) {
                triggeredObject.GetComponent<dataObject>().showInfo();

                Debug.Log("Trigger Sound for " + triggeredObject.GetComponent<dataObject>().sourceclass);
                classSoundControl.GetComponent<SoundControl>().PlayClassExplanation(triggeredObject.GetComponent<dataObject>().sourceclass);
                // Hides the hint label once the action has been used.
                TextInfo.SetActive(false);
            }

            // Mirrors the left-hand case: a right press attracts while the left reset button is
            // not held.
            if (InterAction.GetStateDown(Right) && !ResetAction.GetState(Left)) {
                Data.GetComponent<attractor>().setTarget(triggeredObject.transform.position,
                                            triggeredObject.GetComponent<dataObject>().sourceclass);
                Data.GetComponent<attractor>().setAttractionControl(true);
                TextAttract.SetActive(false);
            }

        }

        // The reset checks run even when no object is selected, after the interaction checks in
        // the same frame.
        if (ResetAction.GetStateDown(Left)) {
            resetLocation();
            triggeredObject = null;
        }
        if (ResetAction.GetStateDown(Right)) {
            resetLocation();
            triggeredObject = null;
        }

    }

    /// <summary>
    /// Needs triggeredObject to be set first. Flux below 0.001 is raised to 0.001 so the mapping
    /// input stays inside its lower bound.
    /// </summary>
    public void setPulseParameters() {
        float flux = triggeredObject.GetComponent<dataObject>().obsflux;
        if (flux < 0.001) {
            flux = 0.001f;
        }

        frequency = triggeredObject.GetComponent<dataObject>().mapVal(flux, 0.001f, 10f, 1000f, 0.001f, false);
        // A negative mapped value is replaced by 0.01.
        if (frequency < 0) {
            frequency = 0.01f;
        }
    }

    /// <summary>
    /// Starts one haptic pulse right away, lasting duration seconds, on the hand stored in source,
    /// then ends after one frame.
    /// </summary>
    IEnumerator LongVibration() {
        hapticAction.Execute(0, duration, frequency, amplitude, source);
        print("Pulse " + source);
        yield return null;
    }

    public void startVibration() {
        StartCoroutine(LongVibration());
    }

    public void stopVibration() {
        setPulseParameters();
        StopCoroutine(LongVibration());
    }

    /// <summary>
    /// Every child of Data must carry a dataObject component; each is rearranged and its branches
    /// removed before attraction is turned off.
    /// </summary>
    public void resetLocation() {
        foreach (Transform child in Data.transform) {
            GameObject childObj = child.gameObject;
            childObj.GetComponent<dataObject>().ArrangeObject(true);
            childObj.GetComponent<dataObject>().DestroyBranches();
        }

        Data.GetComponent<attractor>().setAttractionControl(false);

    }

    /// <summary>
    /// Relies on source, which the collider script sets. The left hand gets the info label and the
    /// right hand the attract label. Each branch hides the other label. Any other source leaves
    /// both labels unchanged.
    /// </summary>
    public void showActionLabel(bool toggle) {
        if (source == SteamVR_Input_Sources.LeftHand) {
            TextInfo.SetActive(toggle);
            TextAttract.SetActive(false);
        }

        if (source == SteamVR_Input_Sources.RightHand) {
            TextAttract.SetActive(toggle);
            TextInfo.SetActive(false);
        }
    }

}
