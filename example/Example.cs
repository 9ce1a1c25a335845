// The start: plays Unity's part for the scripts in src/. It builds the scene in code, with the fields set as the
// Inspector would set them, runs the frame loop, and takes the user's input from standard input, one command a line
// (README.md lists them). Usage: Example [classdata.csv fitdata.csv] [dr6]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Valve.VR;

public static class Example
{
    /// <summary>
    /// The four SteamVR button actions, keyed by the names that the press and release commands use.
    /// Build makes fresh actions and hands these same instances to the scripts, so a command
    /// reaches exactly the action a script reads.
    /// </summary>
    static readonly Dictionary<string, SteamVR_Action_Boolean> buttons = new Dictionary<string, SteamVR_Action_Boolean>();
    /// <summary>
    /// The open trigger contacts. touch adds one and sends OnTriggerEnter, and leave removes one
    /// and sends OnTriggerExit. The physics hook that Build installs sends OnTriggerStay for every
    /// entry at each fixed step.
    /// </summary>
    static readonly List<(GameObject obj, Collider hand)> contacts = new List<(GameObject, Collider)>();

    public static void Main(string[] args)
    {
        // dr6 counts as a flag wherever it appears. The remaining arguments are taken in order,
        // first as the class file and then as the fit file, and each falls back to its path under
        // data/ when not given.
        string[] files = args.Where(a => a != "dr6").ToArray();
        Build(File.ReadAllText(files.Length > 0 ? files[0] : "data/classdata.csv"),
              File.ReadAllText(files.Length > 1 ? files[1] : "data/fitdata.csv"), args.Contains("dr6"));
        // Reads one command a line until standard input ends. A command that throws (a bad number,
        // an unknown object or button, too few words) is logged, and the loop goes on to the next
        // line.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            try { Command(line); }
            catch (Exception e) { Debug.Log("Cannot do '" + line + "': " + e.Message); }
        }
    }

    public static void Build(string classText, string fitText, bool dr6)
    {
        // Engine.Reset clears the scene and the clock but not this class's contact list. Clearing
        // the list on the next line stops old contacts from messaging objects of the previous
        // scene.
        Engine.Reset();
        contacts.Clear();
        foreach (string b in new[] { "interact", "reset", "grip", "info" }) { buttons[b] = new SteamVR_Action_Boolean(); }
        // Engine calls this hook once per fixed step, before FixedUpdate, so each open contact
        // gets one OnTriggerStay per fixed step rather than one per frame. The loop runs over a
        // copy of the list.
        Engine.physics = () => { foreach (var c in contacts.ToArray()) { c.obj.SendMessage("OnTriggerStay", c.hand); } };

        GameObject player = new GameObject("Player");
        player.AddComponent<Rigidbody>();
        player.AddComponent<PlayerController>();
        // The hands are children of the player and start 0.4 apart, at x -0.2 and 0.2.
        GameObject left = Hand("LeftHand", SteamVR_Input_Sources.LeftHand, -0.2f, player);
        GameObject right = Hand("RightHand", SteamVR_Input_Sources.RightHand, 0.2f, player);
        GameObject cam = new GameObject("Camera");
        cam.transform.parent = player.transform;
        Camera camera = cam.AddComponent<Camera>();
        cam.AddComponent<camMouseLook>();

        AudioSource intro = new GameObject("IntroSound").AddComponent<AudioSource>();
        GameObject classSound = new GameObject("ClassSound");
        classSound.AddComponent<AudioSource>();
        SoundControl sound = classSound.AddComponent<SoundControl>();
        sound.naClip = Clip("na");
        sound.s1Clip = Clip("s1");
        sound.s2Clip = Clip("s2");
        sound.blClip = Clip("bl");
        sound.xrbClip = Clip("xrb");
        sound.starClip = Clip("star");
        sound.cvClip = Clip("cv");
        sound.nanClip = Clip("nan");
        sound.introAudioSource = intro;
        // The class sound object starts inactive; the loading test expects it to be active once
        // the catalogue has loaded.
        classSound.SetActive(false);

        GameObject logo = new GameObject("Logo"), loading = new GameObject("Loading");
        GameObject textInfo = Hidden("TextInfo"), textAttract = Hidden("TextAttract");
        InfoMenu menu = new GameObject("InfoMenu").AddComponent<InfoMenu>();
        menu.InfoAction = buttons["info"];
        menu.infoClass = Hidden("InfoClass");
        menu.infoProb = Hidden("InfoProb");

        GameObject prefab = new GameObject("DataObject");
        // Frame only runs scripts of objects in Engine.objects. Taking the template out of that
        // list means its own scripts are never called; only the objects made from it act.
        Engine.objects.Remove(prefab);
        prefab.AddComponent<dataObject>().infoMaterial = new Material();
        prefab.AddComponent<triggerPulse>();
        prefab.AddComponent<ParticleSystem>();
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<MeshRenderer>();
        prefab.AddComponent<MeshFilter>().mesh = new Mesh { name = "Sphere" };
        prefab.AddComponent<SphereCollider>();

        GameObject plotter = new GameObject("Plotter");
        GameObject data = new GameObject("Data");
        DataGenerator generator = plotter.AddComponent<DataGenerator>();
        generator.classdata = new TextAsset(classText);
        generator.fitdata = new TextAsset(fitText);
        generator.dataPrefab = prefab;
        generator.dataHolder = data;
        generator.logo = logo;
        generator.loading = loading;
        generator.soundcontrol = classSound;
        // Counts the class file's lines after trailing newlines are dropped, header included. For
        // example, "h\n7;...\n" trims to one newline and splits into 2 lines, so stopLine is 2.
        generator.stopLine = classText.TrimEnd('\n').Split('\n').Length;
        generator.DR6_Included = dr6;

        // The attraction, trigger and world-moving scripts all sit on Data, the object that the
        // loaded detections are placed under.
        data.AddComponent<attractor>().Plotter = generator;
        TriggerController trigger = data.AddComponent<TriggerController>();
        trigger.Data = data;
        trigger.TextAttract = textAttract;
        trigger.TextInfo = textInfo;
        trigger.Plotter = plotter;
        // A vibration only logs its duration, frequency and amplitude; the tests read that line
        // from the console.
        trigger.hapticAction = new SteamVR_Action_Vibration();
        trigger.InterAction = buttons["interact"];
        trigger.ResetAction = buttons["reset"];
        trigger.Left = SteamVR_Input_Sources.LeftHand;
        trigger.Right = SteamVR_Input_Sources.RightHand;
        trigger.classSoundControl = classSound;
        worldPositionHandler world = data.AddComponent<worldPositionHandler>();
        world.leftHand = left;
        world.righthand = right;
        world.VRCam = camera;
        world.controllerButton = buttons["grip"];
        world.Left = SteamVR_Input_Sources.LeftHand;
        world.Right = SteamVR_Input_Sources.RightHand;
        world.Data = data;
    }

    /// <summary>
    /// Gives the hand a small sphere collider, so the hand can serve as the second word of touch.
    /// It also gives the hand a pose tied to the named controller.
    /// </summary>
    static GameObject Hand(string name, SteamVR_Input_Sources source, float x, GameObject player)
    {
        GameObject hand = new GameObject(name);
        hand.transform.parent = player.transform;
        hand.transform.localPosition = new Vector3(x, -0.2f, 0.3f);
        hand.AddComponent<SphereCollider>().radius = 0.05f;
        hand.AddComponent<SteamVR_Behaviour_Pose>().inputSource = source;
        return hand;
    }

    /// <summary>
    /// Each clip list holds a single 3-second clip. The tests wait three seconds for a class sound
    /// to finish.
    /// </summary>
    static AudioClip[] Clip(string name) => new[] { new AudioClip { name = name, length = 3 } };

    static GameObject Hidden(string name)
    {
        GameObject o = new GameObject(name);
        o.SetActive(false);
        return o;
    }

    /// <summary>
    /// Takes the first scene object with the given name, so the earliest made wins when names
    /// repeat. An unknown name throws, and Main reports the throw as a failed line.
    /// </summary>
    public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name) ?? throw new ArgumentException("no object " + name);

    public static void Command(string line)
    {
        // Empty entries are removed, so runs of spaces between words do no harm.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are skipped before the echo, so they never appear
        // in the log.
        if (w.Length == 0 || w[0].StartsWith("#")) { return; }
        Debug.Log("> " + line);
        switch (w[0])
        {
            // Run rounds seconds / frameTime to whole frames; for example, wait 0.1 at the default
            // 0.02 runs 5 frames.
            case "wait": Engine.Run(float.Parse(w[1])); break;
            // Only later waits use the new frame time. Mouse axes are scaled by it as well.
            case "frame": Engine.frameTime = float.Parse(w[1]); break;
            case "touch":
                // The contact is recorded before OnTriggerEnter is sent. The second word must name
                // an object that has a collider, such as a hand.
                contacts.Add((Find(w[1]), Find(w[2]).GetComponent<Collider>()));
                contacts[^1].obj.SendMessage("OnTriggerEnter", contacts[^1].hand);
                break;
            case "leave":
                // Only the first contact matching both names is removed, so a pair touched twice
                // needs two leaves.
                var contact = contacts.Find(c => c.obj.name == w[1] && c.hand.name == w[2]);
                contacts.Remove(contact);
                contact.obj.SendMessage("OnTriggerExit", contact.hand);
                break;
            // The source name is parsed case-sensitively: LeftHand, RightHand or Any. A button
            // name not in the dictionary throws.
            case "press": buttons[w[1]].Press(Enum.Parse<SteamVR_Input_Sources>(w[2])); break;
            case "release": buttons[w[1]].Release(Enum.Parse<SteamVR_Input_Sources>(w[2])); break;
            case "hand": Find(w[1]).transform.position = new Vector3(float.Parse(w[2]), float.Parse(w[3]), float.Parse(w[4])); break;
            // Every word between the first and the last forms the axis name, so "axis Mouse X 90"
            // sets "Mouse X" to 90.
            case "axis": Input.SetAxis(string.Join(" ", w[1..^1]), float.Parse(w[^1])); break;
            case "click": Input.Click(new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0)); break;
            case "show": Show(Find(w[1]).transform, ""); break;
            default: Debug.Log("Unknown command: " + w[0]); break;
        }
    }

    // What the headset would show of the object and all below it.
    static void Show(Transform t, string indent)
    {
        GameObject o = t.gameObject;
        // Shown or hidden comes from activeInHierarchy, so an active child of a hidden parent
        // prints as hidden.
        string line = indent + o.name + (o.activeInHierarchy ? " shown" : " hidden") + " at " + t.position + " facing " + t.forward + " scale " + t.localScale;
        MeshRenderer mesh = o.GetComponent<MeshRenderer>();
        TextMeshProUGUI text = o.GetComponent<TextMeshProUGUI>();
        LineRenderer lineRenderer = o.GetComponent<LineRenderer>();
        if (mesh != null) { line += " colour " + mesh.material.color; }
        if (text != null) { line += " text \"" + text.text.Replace("\n", " / ") + "\""; }
        // A line is printed only when it has exactly two points.
        if (lineRenderer != null && lineRenderer.positionCount == 2) { line += " line " + lineRenderer.GetPosition(0) + " to " + lineRenderer.GetPosition(1); }
        Debug.Log(line);
        // Each level down is indented by two more spaces.
        foreach (Transform child in t) { Show(child, indent + "  "); }
    }
}
