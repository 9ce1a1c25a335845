/*
 * Each frame, a press of the SteamVR InfoAction on the left hand toggles the infoClass object, and
 * a press on the right hand toggles infoProb.
 */
using UnityEngine;
using Valve.VR;

public class InfoMenu : MonoBehaviour
{
    public SteamVR_Action_Boolean InfoAction;
    public GameObject infoClass;
    public GameObject infoProb;
    

    // Update is called once per frame
    void Update()
    {
        // Check for button press 
        if (InfoAction.GetLastStateDown(SteamVR_Input_Sources.LeftHand)) 
        {
            infoClass.SetActive(!infoClass.activeSelf);
            Debug.Log("Activate Canvas");
            
        }
        
        
        if (InfoAction.GetLastStateDown(SteamVR_Input_Sources.RightHand))
        {
            infoProb.SetActive(!infoProb.activeSelf);
            Debug.Log("DeActivate Canvas");
        }
    }
}
