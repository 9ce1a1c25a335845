using UnityEngine;

/// <summary>
/// Scales the start position by a factor between 0.9 and 1, so the object pulses along the line to
/// its parent's origin.
/// </summary>
public class BranchAnimator : MonoBehaviour
{
    float offset;
    Vector3 cPos;
    // Start is called before the first frame update
    void Start()
    {
        cPos = this.transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        // Sin(PI*t) repeats every 2 s; sin=0 gives 0.95, so the offset swings between 90% and 100%
        // of the start position.
        offset = mapVal( Mathf.Sin(Mathf.PI * Time.time), -1, 1, 0.9f, 1);
        this.transform.localPosition = offset*cPos;
    }

    public float mapVal(float x, float in_min, float in_max, float out_min, float out_max)
    {
        x = Mathf.Max(in_min, Mathf.Min(x, in_max));
        return (x-in_min) * (out_max - out_min) / (in_max - in_min) + out_min;
    }
}
