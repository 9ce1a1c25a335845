/*
 * Builds the scene's detection objects from two semicolon-separated text tables. Start first runs
 * readCSV, which reads the class table and the fit table row by row in parallel into detection
 * records. It then starts a coroutine that spawns one prefab per record, one at a time, coloured
 * by class and faded by confidence. When the last object exists, the coroutine sets detsLoaded,
 * which dataObject and attractor poll every frame. It also hides the logo and loading objects and
 * enables the sound control.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataGenerator : MonoBehaviour
{
    public TextAsset classdata;
    public TextAsset fitdata;
    public GameObject dataPrefab;
    public GameObject dataPrefab2;
    public GameObject dataHolder;
    public GameObject logo;
    public GameObject loading;
    public GameObject soundcontrol;
    public Material dataMat;
    /// <summary>
    /// readCSV starts at Max(startLine, 1), so row 0 of both tables is always skipped; with
    /// startLine 0 reading begins at row 1.
    /// </summary>
    [Range(0, 4999)] 
    public int startLine = 0;
    /// <summary>
    /// The upper bound is exclusive and capped at 4999, so stopLine 999 reads rows 1 to 998.
    /// </summary>
    [Range(1, 5000)]
    public int stopLine = 999;
    /// <summary>
    /// Becomes true only after every object has been spawned; other components wait on it before
    /// rearranging or mapping objects.
    /// </summary>
    public bool detsLoaded = false;
    /// <summary>
    /// Selects the column layout. When true, the class table has an extra column at index 1 and the
    /// fit table has exposure at index 1, which shifts every later index up by one.
    /// </summary>
    public bool DR6_Included = false;

    private List<detection> dets = new List<detection>();
    public float secs = 0.1f;
    // Start is called before the first frame update
    void Start()
    {
        readCSV();
        Debug.Log("Number of new detections: "+dets.Count);
        StartCoroutine(generateDataObjects(secs));

    }

    void readCSV()
    {

        string[] tableClass = classdata.text.Split('\n');
        string[] tableFit   = fitdata.text.Split('\n');
        // Both tables use the same index i, so row i of fitdata must describe the same detection
        // as row i of classdata.
        for (int i = Mathf.Max(startLine, 1); i < Mathf.Min(stopLine, 4999); i++)
        {
            string[] cRow = tableClass[i].Split(';');
            string[] cRow2 = tableFit[i].Split(';');
            // TryParse writes 0 into its target when a field fails to parse, so bad cells become
            // zeros rather than errors.
            detection det = new detection();

            float nh;
            float flux;

            if (DR6_Included)
            {
                int.TryParse(cRow[0], out det.det_id);
                float.TryParse(cRow[1], out det.dr6source);
                float.TryParse(cRow[2], out det.ra);
                float.TryParse(cRow[3], out det.dec);
                det.sourceclass = cRow[4];
                float.TryParse(cRow[5], out det.confidence);
                det.class_method = cRow[6];
                float.TryParse(cRow2[1], out det.exposure);
                float.TryParse(cRow2[2], out nh);
                float.TryParse(cRow2[3], out det.gamma);
                float.TryParse(cRow2[4], out det.gammaMin);
                float.TryParse(cRow2[5], out det.gammaMax);
                float.TryParse(cRow2[6], out flux);
                float.TryParse(cRow2[7], out det.fluxTot);
                float.TryParse(cRow2[8], out det.fluxSoft);
                float.TryParse(cRow2[9], out det.fluxHard);
            }
            else
            {
                int.TryParse(cRow[0], out det.det_id);
                // This layout has no DR6 column, so dr6source gets a fixed constant, and
                // class_method and exposure are blanked.
                det.dr6source = 1653904500;
                float.TryParse(cRow[1], out det.ra);
                float.TryParse(cRow[2], out det.dec);
                det.sourceclass = cRow[3];
                float.TryParse(cRow[4], out det.confidence);
                det.class_method = "";
                det.exposure = 0;
                float.TryParse(cRow2[1], out nh);
                float.TryParse(cRow2[2], out det.gamma);
                float.TryParse(cRow2[3], out det.gammaMin);
                float.TryParse(cRow2[4], out det.gammaMax);
                float.TryParse(cRow2[5], out flux);
                float.TryParse(cRow2[6], out det.fluxTot);
                float.TryParse(cRow2[7], out det.fluxSoft);
                float.TryParse(cRow2[8], out det.fluxHard);
            }
              // Rescales to the units the labels in dataObject show: a flux of 3.5e-13 becomes
              // 0.35 ("E-12"), and an nh of 2e20 becomes 0.02 ("E+22").
              det.obsflux = flux * 1e12f;
              det.nhgal = nh / 1e22f;
              
              dets.Add(det);
        }
    }

    /// <summary>
    /// Yields a WaitForSeconds after each object, so 998 rows at 0.1 s take about 100 s to load.
    /// </summary>
    System.Collections.IEnumerator generateDataObjects(float _secs) 
    {
        int numberOfObjectsLoaded = 0;

        foreach (detection det in dets)
        {
            string kat = det.sourceclass;

            // The default Color is all zeros, so a class not listed below keeps black RGB; only
            // its alpha is set afterwards.
            Color cc = new Color();
            if (kat == "NA")
            {
                cc = Color.white;
            }
            else if (kat == "S1")
            {
                cc = new Vector4((float)206 / 255, (float)106 / 255, (float)107 / 255, 1);
            }
            else if (kat == "S2")
            {
                cc = new Vector4((float)235 / 255, (float)172 / 255, (float)162 / 255, 1);
            }
            else if (kat == "BL")
            {
                cc = new Vector4((float)190 / 255, (float)211 / 255, (float)195 / 255, 1);
            }
            else if (kat == "STAR")
            {
                cc = new Vector4((float)74 / 255, (float)145 / 255, (float)158 / 255, 1);
            }
            else if ((kat == "LMXRB") || (kat == "HMXRB"))
            {
                cc = new Vector4((float)58 / 255, (float)78 / 255, (float)122 / 255, 1);
            }
            else if (kat == "CV")
            {
                cc = new Vector4((float)30 / 255, (float)78 / 255, (float)200 / 255, 1);
            }

            // A floor of 0.1 keeps zero-confidence objects faintly visible; a confidence of 0.8
            // gives alpha 0.8.
            cc.a = Mathf.Max(0.1f, det.confidence);

            GameObject cDO = Instantiate(dataPrefab, Vector3.zero, Quaternion.identity);
            cDO.transform.parent = dataHolder.transform;
            cDO.transform.name = "DetID" + det.det_id;
            cDO.GetComponent<dataObject>().AssignDetection(det,cDO.GetComponent<ParticleSystem>());
            // Passing false places the object at a fixed distance of 10. dataObject.Update
            // rearranges it by class once detsLoaded turns true.
            cDO.GetComponent<dataObject>().ArrangeObject(false);
            cDO.GetComponent<Rigidbody>().drag = 100;
            
            cDO.GetComponent<Renderer>().material.color = cc;
            SphereCollider co = cDO.GetComponent<SphereCollider>();
            co.isTrigger = true;
            // This overrides the 0.8·f radius that ArrangeObject just set; ArrangeObject(true)
            // sets 0.8·f again later.
            co.radius = 0.2f;
            Debug.Log("Object No. " + numberOfObjectsLoaded);
            numberOfObjectsLoaded++;
            yield return new WaitForSeconds(_secs);
        }
        Debug.Log("Detections loaded!");
        detsLoaded = true;
        logo.SetActive(false);
        loading.SetActive(false);

        // The sound control is only enabled once loading has finished.
        soundcontrol.SetActive(true);
    }
}
