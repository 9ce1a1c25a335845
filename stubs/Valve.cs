// Stand-in for SteamVR's plugin (Valve.VR): the controllers' actions and the hands' poses, with only the members that
// src/ and the example call. No headset or controller is driven: the example presses and releases the buttons, and
// a vibration prints what the controller would do. Written from the callers; not Valve's code.
using System.Collections.Generic;
using UnityEngine;

namespace Valve.VR
{
    public enum SteamVR_Input_Sources { Any, LeftHand, RightHand }

    public class SteamVR_Action_Boolean
    {
        readonly Dictionary<SteamVR_Input_Sources, int> pressedInFrame = new Dictionary<SteamVR_Input_Sources, int>();
        public bool GetState(SteamVR_Input_Sources inputSource) => pressedInFrame.ContainsKey(inputSource);
        public bool GetStateDown(SteamVR_Input_Sources inputSource) => pressedInFrame.TryGetValue(inputSource, out int f) && f == Engine.frame;
        public bool GetLastStateDown(SteamVR_Input_Sources inputSource) => GetStateDown(inputSource);

        // The controller's side: a press is down in the next frame and held until it is released.
        public void Press(SteamVR_Input_Sources inputSource) { pressedInFrame[inputSource] = Engine.frame + 1; }
        public void Release(SteamVR_Input_Sources inputSource) { pressedInFrame.Remove(inputSource); }
    }

    public class SteamVR_Action_Vibration
    {
        public void Execute(float secondsFromNow, float durationSeconds, float frequency, float amplitude, SteamVR_Input_Sources inputSource)
        {
            Debug.Log("Vibration " + inputSource + ": " + durationSeconds + " s, " + frequency + " Hz, amplitude " + amplitude);
        }
    }

    public class SteamVR_Behaviour_Pose : MonoBehaviour { public SteamVR_Input_Sources inputSource; }
}
