/*
 * Pulls data objects of a chosen class toward a target point and pushes the others away. Once
 * Plotter reports detsLoaded, Update maps every direct child by name, a single time. After
 * setAttractionControl(true), every frame moves the mapped objects with attract2Class, using the
 * target and class from setTarget.
 */
using System.Collections.Generic;
using UnityEngine;

public class attractor : MonoBehaviour
{
    public bool isTest = false;
    public DataGenerator Plotter;
    /// <summary>
    /// Keyed by child name; Dictionary.Add throws on a repeated name.
    /// </summary>
    private Dictionary<string, Transform> dets = new Dictionary<string, Transform>();
    private Vector3 target = Vector3.zero;
    public float acceleration = 0.1f;
    public string refclass = "NA";
    private bool fillDets = true;
    private bool attractObjects = false;


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Plotter.detsLoaded && fillDets) { MapDets(); }
        if (attractObjects) { attract2Class(target, acceleration, refclass);  }
    }

    void MapDets() 
    {
        foreach(Transform dd in transform) 
        { 
            dets.Add(dd.name, dd);
        }
        Debug.Log("Number of DataObjects mapped: "+dets.Count);
        // Flips fillDets to false so mapping runs once; children added afterwards are not mapped.
        fillDets = !fillDets;
    }

    public void setTarget(Vector3 _target, string _refclass)
    {
        Debug.Log("New Target set!");
        target   = _target;
        refclass = _refclass;
    }

    public void setAttractionControl(bool _control)
    {
        attractObjects = _control;
    }

    

    public void attract2Class(Vector3 target, float strength, string refclass) 
    {
        Debug.Log("Attract to Target="+target +" Class="+refclass);
        foreach(string key in dets.Keys) 
        {
            Transform dd = dets[key];
            Vector3 dir = target - dd.position;
            Vector3 pos = dd.position;
            string dclass = dd.gameObject.GetComponent<dataObject>().sourceclass;
            float dconf   = dd.gameObject.GetComponent <dataObject>().confidence;
            // The stop distance is 2 − confidence, so confidence 0.8 stops at 1.2 units. Moves are
            // per frame and not time-scaled: at strength 0.1 and 60 fps, that is 6 units per
            // second.
            float offset  = 1f + (1f - dconf);
            if (dclass == refclass) 
            { 
                if (dir.magnitude > offset) { pos = dd.position + strength * dir.normalized; }
            }
            else 
            {
                // Objects of other classes are pushed away only while they are within 5 units of
                // the target.
                if (dir.magnitude < 5f) { pos = dd.position - strength * dir.normalized; }
            }
            dd.position = pos;
        }
    }


     
}
