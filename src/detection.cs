/*
 * Serializable record of one detection's parsed table values. DataGenerator.readCSV fills it and
 * dataObject.AssignDetection copies it. mapVal maps x linearly from one range to another,
 * optionally clamping it first.
 */
using System;
using UnityEngine;

[Serializable]
public class detection
{
    public int det_id;
    public float dr6source;
    public float ra;
    public float dec;
    public float exposure;
    public float nhgal;
    public float gamma;
    public float gammaMin;
    public float gammaMax;
    public float obsflux;
    public float fluxTot;
    public float fluxSoft;
    public float fluxHard;
    public string sourceclass;
    public string class_method;
    public float confidence;

    public float mapVal(float x, float in_min, float in_max, float out_min, float out_max, bool clamp = false)
    {
        if (clamp) { x = Mathf.Max(in_min, Mathf.Min(x, in_max)); }
        return (x - in_min) * (out_max - out_min) / (in_max - in_min) + out_min;
    }
}
