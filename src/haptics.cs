/*
 * Sends an immediate vibration pulse through a SteamVR vibration action to the given input source,
 * then prints that source.
 */
using UnityEngine;
using Valve.VR;

public class haptics : MonoBehaviour
{
    public SteamVR_Action_Vibration hapticAction;

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Pulse(float duration, float frequency, float amplitude, SteamVR_Input_Sources source) 
    {
        hapticAction.Execute(0, duration, frequency, amplitude, source);
        print("Pulse " + source);
    }
}
