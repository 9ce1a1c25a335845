/*
 * Represents one detection as a sphere in the scene. DataGenerator calls AssignDetection, which
 * copies the record, derives size, hardness and particle settings and fills pars, then calls
 * ArrangeObject(false). Once detsLoaded is set, Update calls ArrangeObject(true) once to scatter
 * the object by class. A click asks SoundControl for the class explanation, and showInfo toggles
 * labelled branch children built from pars; while triggered, they oscillate between each
 * parameter's bounds and are joined to the centre by lines. attracObjects hands this position and
 * class to the parent's attractor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class dataObject : MonoBehaviour
{
    public Material infoMaterial;
    public int id;
    public string sourceclass      = "NA";
    public string class_method     = "NA";
    public float ra;
    public float dec;
    public float rdist;
    public float theta;
    public float phi;
    /// <summary>
    /// Size factor from obsflux, used for both localScale and the collider radius.
    /// </summary>
    public float f;
    public float confidence;
    public float exposure;
    public float nhgal;
    public float gamma;
    public float gammaMin;
    public float gammaMax;
    public float obsflux;
    public float fluxTot;
    public float fluxSoft = 0.0001f;
    public float fluxHard = 0.0001f;
    public float hr       = 0f;
    public float hr_err   = 0.1f;
    /// <summary>
    /// When set, Start fills pars from the fields as already set, using ±5% bounds for nhgal where
    /// AssignDetection uses ±10%.
    /// </summary>
    public bool testObject;
    bool triggered;
    bool alldetsLoaded;
    bool initPosition = false;
    /// <summary>
    /// Maps key to (value, lower bound, upper bound). AddBranches reads x, and moveBranches reads y
    /// and z. Add throws on an existing key, so pars is filled only once per object.
    /// </summary>
    private Dictionary<string, Vector3> pars = new Dictionary<string, Vector3>();
    GameObject valueContainer;
    LineRenderer lrChild = new LineRenderer();
    Material lineMaterial;
    ParticleSystem ps;
    GameObject dataLoader;
    GameObject dataParent;
    
    
    // Start is called before the first frame update
    public void Start()
    {

        // Looked up by name. Update reads a DataGenerator from this object every frame, so one
        // named Plotter must exist.
        dataLoader = GameObject.Find("Plotter");
        dataParent = GameObject.Find("Data");
        if (testObject) {
            pars.Add("sclass", new Vector3(1f, 1f, 1f));
            pars.Add("coords", new Vector3(1f, ra, dec));
            pars.Add("nhgal", new Vector3(nhgal, 0.95f * nhgal, 1.05f * nhgal));
            pars.Add("obsflux", new Vector3(obsflux, 0.9f * obsflux, 1.1f * obsflux));
            pars.Add("hardness", new Vector3(hr, hr - hr_err, hr + hr_err));
        }
        ps = GetComponentInParent<ParticleSystem>();
    }

    // Update is called once per frame
    public void Update()
    {
        alldetsLoaded = dataLoader.GetComponent<DataGenerator>().detsLoaded;
        // initPosition makes the class-based rearrangement happen only once, on the first frame
        // after loading ends.
        if (alldetsLoaded && !initPosition) { ArrangeObject(true); initPosition = true; }
        // Every dataObject runs this check, each with its own raycast; only the one whose name
        // matches the hit reacts.
        TestMouseClick();
        if (triggered) {
            moveBranches();
            DrawBranchLines();
         }
    }

    //Map all detection parameters to the DataObject
    public void AssignDetection(detection d, ParticleSystem ps)
    {
        id              = d.det_id;
        ra              = d.ra;
        dec             = d.dec;
        rdist           = mapVal(d.obsflux, 0.01f, 1000f, 0.1f, 10f, true);
        // phi is the polar angle taken from dec, and theta the azimuth taken from ra, each
        // jittered by ±5% and converted to radians; dec 30 gives a polar angle between 57° and
        // 63°.
        phi             = (90 - dec) * Random.Range(0.95f, 1.05f) * Mathf.Deg2Rad;
        theta           = ra * Random.Range(0.95f, 1.05f) * Mathf.Deg2Rad;
        exposure        = d.exposure;
        nhgal           = d.nhgal;
        gamma           = d.gamma;
        gammaMin        = d.gammaMin;
        gammaMax        = d.gammaMax;
        obsflux         = d.obsflux;
        fluxTot         = d.fluxTot;
        fluxSoft        = d.fluxSoft;
        fluxHard        = d.fluxHard;
        // obsflux is clamped to [0.001, 10] and mapped to [0.02, 0.5]; obsflux 5 gives about 0.26.
        f               = mapVal(obsflux, 0.001f, 10f, 0.02f, 0.5f, true); 
        // With hard 0.3, soft 0.1 and total 0.4, hr = 0.5 and hr_err = 0.08. The 1e-6 floor avoids
        // dividing by a zero total.
        hr              = (fluxHard - fluxSoft) / Mathf.Max(fluxTot, 0.000001f);
        hr_err          = 0.1f * fluxHard + 0.1f * fluxSoft + 0.1f * fluxTot;
        sourceclass     = d.sourceclass;
        confidence      = d.confidence;
        class_method    = d.class_method;

        pars.Add("sclass", new Vector3(1f, 1f, 1f));
        pars.Add("coords", new Vector3(1f, ra, dec));
        pars.Add("nhgal", new Vector3(nhgal, 0.9f * nhgal, 1.1f * nhgal));
        pars.Add("obsflux", new Vector3(obsflux, 0.9f * obsflux, 1.1f * obsflux));
        pars.Add("hardness", new Vector3(hr, hr - hr_err, hr + hr_err));

        // Must come after pars is filled, because setParticles reads pars["hardness"].
        setParticles(ps);
    }

    public void SetTrigger(bool _trigger) { triggered = _trigger; }
    public bool GetTrigger() { return triggered; }

    //Arrange object on initialization
    public void ArrangeObject(bool alldetsLoaded) {

        float rdist;
        string c = sourceclass;

        // If all detections are loaded, each DataObject is set to a random distance to the Player 
        if (alldetsLoaded)
        {
            if (c == "NA") { rdist = Random.Range(0.1f, 15f); }
            else if (c == "S1"){ rdist = Random.Range(2f, 15f); }
            else if (c == "S2"){ rdist = Random.Range(2f, 15f); }
            else if (c == "BL"){ rdist = Random.Range(2f, 15f);}
            else if (c == "STAR"){ rdist = Random.Range(0.5f, 2f); }
            else if ((c == "LMXRB") || (c == "HMXRB")){ rdist = Random.Range(0.5f, 2f); }
            else if (c == "CV"){ rdist = Random.Range(0.5f, 2f); }
            else { rdist = Random.Range(0.1f, 10f); }
        }
        // Else set it to a fixed distance. Change here if initial arranagement should look different.
        else { rdist = 10; }

        // The polar angle comes first: r 10, polar 90° and azimuth 0 give (10, 0, 0).
        transform.localPosition = sphericalPos(rdist, phi, theta);
        //Set collider so that mouse clicking works properly
        gameObject.GetComponent<SphereCollider>().radius = 0.8f * f;
        // The collider radius is in local units, so it scales with f as well.
        transform.localScale = new Vector3(f, f, f);
    }
    //Map function
    public float mapVal(float x, float in_min, float in_max, float out_min, float out_max, bool clamp=false)
    {
        // Without clamp, values outside the input range extrapolate linearly; mapVal(0, -1, 1, 0,
        // 1) = 0.5.
        if (clamp) { x = Mathf.Max(in_min, Mathf.Min(x, in_max)); }
        return (x - in_min) * (out_max - out_min) / (in_max - in_min) + out_min;
    }

    //Create vector3 for Object position from distance, theta and phi
    public Vector3 sphericalPos(float _r, float _theta, float _phi)
    {
        // z is the polar axis, and the azimuth is measured in the x–y plane.
        return new Vector3(_r * Mathf.Sin(_theta) * Mathf.Cos(_phi), _r * Mathf.Sin(_theta) * Mathf.Sin(_phi), _r * Mathf.Cos(_theta));
    }

//Set particles according to emission, flux etc.
    public void setParticles(ParticleSystem _ps)
    {

        var main = _ps.main;
        var e = _ps.emission;
        var n = _ps.noise;

        main.startLifetime = 3;
        e.enabled = true;
        n.enabled = true;

        Color cStart = new Color((float)255/255, (float)191/255, (float)102/255, 1);
        Color cEnd   = new Color((float)8/255, (float)197/255, (float)209/255, 1);
 
        // Hardness −1 maps to 0 and +1 maps to 1, and Color.Lerp clamps t; hr 0.5 gives a colour
        // three quarters of the way from cStart to cEnd.
        float cInt = mapVal(pars["hardness"].x, -1f, 1f, 0f, 1f);
        main.startColor = Color.Lerp(cStart, cEnd, cInt);
        //No. Particles: fluxTot, 0.001f-100f, 1-5
        e.rateOverTime = mapVal(fluxTot, 0.001f, 100f, 1, 5, true);
        //Noise: Spectral Shape
        n.strength = 0.5f*(gammaMax-gammaMin)/gamma;
    }

    //Create branches and text objects with the detection information
    public void AddBranches()
    {
        // For each pars key, this builds a child named after the key, with a LineRenderer and a
        // copy of this mesh. Under it go a world-space canvas named infoCanvas and a text object,
        // also named after the key. The child is then placed at a per-key angle and distance.
        float nr, ptheta, pphi;
        foreach (string key in pars.Keys)
        {
            GameObject child = new GameObject(key);
            GameObject child2 = new GameObject("infoCanvas");
            TextMeshProUGUI childText;

            // The camera is taken as the third child of the object named Player.
            Camera cam = (GameObject.Find("Player").transform.GetChild(2)).GetComponent<Camera>();
            child.transform.parent = this.transform;
            child.AddComponent<LineRenderer>();
            child.AddComponent<MeshFilter>().mesh = gameObject.GetComponent<MeshFilter>().mesh;
            child.AddComponent<MeshRenderer>().material = infoMaterial;

            child2.transform.parent = child.transform;
            child2.AddComponent<Canvas>();
            
            child2.AddComponent<CanvasScaler>();
            child2.AddComponent<GraphicRaycaster>();
            child2.GetComponent<RectTransform>().position = child.transform.position;
            child2.GetComponent<RectTransform>().localScale = new Vector3(0.1f, 0.1f, 0.1f);

            // The forward axis points from the camera to this object, and the label's local
            // rotation is set to it.
            Quaternion lookRot = Quaternion.LookRotation(((gameObject.transform.position) - cam.transform.position));
       
            Canvas childCanv = child2.GetComponent<Canvas>();
            childCanv.renderMode = RenderMode.WorldSpace;
            childCanv.worldCamera = cam;

            GameObject child3 = new GameObject(key);
            child3.transform.parent = child2.transform;
            child3.AddComponent<RectTransform>();
            child3.GetComponent<RectTransform>().localPosition = new Vector3(0f, 0.1f, 0f);
            child3.GetComponent<RectTransform>().localScale = new Vector3(1.0f, 1.0f, 1.0f);
            child3.GetComponent<RectTransform>().localRotation = lookRot;

            childText = child3.AddComponent<TextMeshProUGUI>();
            childText.fontSize = 14;
            TMP_FontAsset font = Resources.Load("RobotoCondensed SDF", typeof(TMP_FontAsset)) as TMP_FontAsset;
            childText.font = font;
            if (key =="hardness")
            {
                ptheta = 0;
                pphi = 0;
                // Hardness maps from [-1, 1] to a branch length of 1–3; hr 0 gives 2.
                nr = mapVal(pars[key].x, -1f, 1f, 1f, 3f, true);
                childText.text = "Light Hardness\n" + (pars[key].x).ToString("0.0");
            }
            else if (key == "nhgal")
            {
                ptheta = 45;
                pphi = 90;
                // nhgal is clamped to [0.001, 100] and mapped to 1–5, so a typical 0.02 gives
                // about 1.0.
                nr = mapVal(pars[key].x, 0.001f, 100f, 1f, 5f, true);
                childText.text = "Absorption\n" + (pars["nhgal"].x).ToString("0.000") + " E+22" + "\nAtome pro cm2";
            }
            else if (key == "obsflux")
            {
                ptheta = 90;
                pphi = 180;
                nr = mapVal(pars[key].x, 0.001f, 100f, 1f, 3f, true);
                childText.text = "Intensity\n" + (pars["obsflux"].x).ToString("0.00") +" E-12" + "\nerg/cm2/s";
            }
            else if (key == "sclass")
            {
                ptheta = 135;
                pphi = 270;
                nr = 1;
                if (sourceclass == "NA"){ childText.text = "Class\nUnknown"; }
                else if ((sourceclass == "LMXRB") || (sourceclass == "HMXRB")){ childText.text = "Class\nBinary Star System"; }
                else if (sourceclass == "S1"){ childText.text = "Class\nSpiral Galaxy \nType 1"; }
                else if (sourceclass == "S2") { childText.text = "Class\nSpiral Galaxy \nType 2"; }
                else if (sourceclass == "BL") { childText.text = "Class\nBlazar"; }
                else if (sourceclass == "STAR") { childText.text = "Class\nStar"; }
                else if (sourceclass == "CV") { childText.text = "Class\nCataclysmic Variable"; }
                else{ childText.text = "Class\nError"; }
            }
            else
            {
                // Only the coords key reaches this branch.
                ptheta = 180;
                pphi = 360;
                nr = 1;
                childText.text = "Coordinates\nRA: " + ra + ", DEC: " + dec;
            }
            Debug.Log("Assign Position");

            // The fixed angles spread the five branches; hardness, at polar 0, points straight
            // along local +z.
            child.transform.localPosition = sphericalPos(nr, ptheta * Mathf.Deg2Rad, pphi * Mathf.Deg2Rad);
            child.transform.localScale = new Vector3(0.1f * nr, 0.1f * nr, 0.1f * nr);
        }
        
    }
    public void DrawBranchLines()
    {
        
        foreach (Transform child in this.transform)
        {
            // Only direct children are visited, and these are the branch objects. Each line runs
            // in world space from this centre to the branch.
            if (child.name != "infoCanvas")
            {
                lrChild = child.gameObject.GetComponent<LineRenderer>();
                // The line material is created on first use and then reused for every branch.
                if (lineMaterial == null) { lineMaterial = new Material(Shader.Find("Sprites/Default")); }
                lrChild.material = lineMaterial;
                lrChild.widthMultiplier = 0.001f;
                lrChild.positionCount = 2;
                lrChild.SetPosition(0, transform.position);
                lrChild.SetPosition(1, child.position);
            }
        }
    }
    
    public void moveBranches()
    {
        foreach (Transform child in this.transform)
        {
            if (child.name != "infoCanvas")
            {
                // The direction is kept and only the distance changes.
                Vector3 dir = child.localPosition.normalized;
                string key = child.name;

                float dist1;
                float dist2;

                // coords swings in a fixed narrow band, hardness uses its [-1, 1] scale, and all
                // other keys map their bounds from [0.001, 100] to 1–5; sclass, with bounds 1,
                // stays near 1.04.
                if (key == "coords") { dist1 = 1.29f; dist2 = 1.31f; }
                else if (key == "hardness") { dist1 = mapVal(pars[key].y, -1f, 1f, 1f, 3f, true); dist2 = mapVal(pars[key].z, -1f, 1f, 1f, 3f, true); }
                else
                {
                    dist1 = mapVal(pars[key].y, 0.001f, 100f, 1f, 5f, true);
                    dist2 = mapVal(pars[key].z, 0.001f, 100f, 1f, 5f, true);
                }

                // sin(πt) has a 2 s period, so the branch moves from dist1 to dist2 and back every
                // 2 seconds.
                float dists = mapVal(Mathf.Sin(Time.time * Mathf.PI), -1, 1, dist1, dist2, true);
                child.localPosition = dists * dir;
            }
        }
    }

    public void DestroyBranches()
    {
        foreach (Transform child in transform)
        {
            // Destroy takes effect at the end of the frame, so the children are still present for
            // the rest of this frame.
            Destroy(child.gameObject);
        }
    }

    public void TestMouseClick()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
            {
                Debug.Log("Detected Mouse Click on " + hit.transform.name);
                // Objects are matched by name ("DetID" plus id), and no sound is played while this
                // object's info branches are shown.
                if ((hit.transform.name == this.transform.name) && !GetTrigger())
                {
                    GameObject.Find("ClassSound").GetComponent<SoundControl>().PlayClassExplanation(sourceclass);
                }
            }
        }
    }

    public void attracObjects()
    {
        // attract2Class moves only objects the attractor has already mapped.
        GetComponentInParent<attractor>().setTarget(this.transform.position, this.sourceclass);
        GetComponentInParent<attractor>().setAttractionControl(true);
    }
    public void showInfo()
    {
        // Branches are built, positioned and drawn at once so they appear on the same frame; a
        // second call destroys them.
        if (!GetTrigger())
        {
            AddBranches();
            moveBranches();
            DrawBranchLines();
            SetTrigger(true);
        }
        else
        {
            DestroyBranches();
            SetTrigger(false);
        }
    }


}
