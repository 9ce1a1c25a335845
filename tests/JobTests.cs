// One test a job, through the example's scene, then the rules and branches that the jobs rest on.
// The scene is static state: the tests run one at a time, each from an empty scene.
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Valve.VR;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test begins with Build, Loaded or Engine.Reset. The default catalogue files are read from
/// data/ under the working directory.
/// </summary>
public class JobTests
{
    /// <summary>
    /// A null text falls back to the matching default file, so a test passes only the files it
    /// wants to change.
    /// </summary>
    static void Build(string classText = null, string fitText = null, bool dr6 = false)
    {
        Example.Build(classText ?? File.ReadAllText("data/classdata.csv"), fitText ?? File.ReadAllText("data/fitdata.csv"), dr6);
    }

    // The sample catalogue, loaded and arranged.
    static void Loaded()
    {
        Build();
        // 1.5 s at the default 0.02 is 75 frames. The first test shows that five rows are in after
        // 0.5 s and all ten by 1.5 s.
        Engine.Run(1.5f);
    }

    /// <summary>
    /// These helpers go through Example.Find, so a name not in the scene fails the test with an
    /// ArgumentException instead of returning null.
    /// </summary>
    static T Get<T>(string name) => Example.Find(name).GetComponent<T>();
    /// <summary>
    /// Returns only the direct children, in order, not the whole subtree.
    /// </summary>
    static Transform[] Children(string name) => Example.Find(name).transform.Cast<Transform>().ToArray();
    static Vector3 Position(string name) => Example.Find(name).transform.position;
    /// <summary>
    /// A branch's text sits on the first child of its first child.
    /// </summary>
    static string Text(Transform branch) => branch.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text;

    /// <summary>
    /// Console.Out is restored in finally, even if the action throws. Run ends by flushing the
    /// console's count of repeated frames, so whatever a Run inside the action prints is captured.
    /// </summary>
    static string Printed(Action action)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    [Fact]
    public void LoadsOneObjectARowUnderData()
    {
        Build();
        // 0.5 s is 25 frames, which is enough for half of the ten rows but not for the end of
        // loading.
        Engine.Run(0.5f);
        Assert.Equal(5, Children("Data").Length);
        Assert.False(Get<DataGenerator>("Plotter").detsLoaded);
        Engine.Run(1);
        Assert.True(Get<DataGenerator>("Plotter").detsLoaded);
        Assert.Equal(10, Children("Data").Length);
        dataObject s2 = Get<dataObject>("DetID103");
        Assert.Equal("S2", s2.sourceclass);
        Assert.Equal(1.1f, s2.obsflux, 4);
        Assert.Equal(0.05f, s2.nhgal, 4);
        Color c = Get<MeshRenderer>("DetID103").material.color;
        // Alpha differs by class in these checks: 0.75 for S2 and 0.3 for NA.
        Assert.Equal(new[] { 235f / 255, 172f / 255, 162f / 255, 0.75f }, new[] { c.r, c.g, c.b, c.a });
        Color na = Get<MeshRenderer>("DetID102").material.color;
        Assert.Equal(new[] { 1f, 1f, 1f, 0.3f }, new[] { na.r, na.g, na.b, na.a });
        Assert.False(Example.Find("Logo").activeSelf);
        Assert.False(Example.Find("Loading").activeSelf);
        Assert.True(Example.Find("ClassSound").activeSelf);
    }

    [Fact]
    public void ReadsTheDR6Layout()
    {
        // A one-row class file and fit file, each with a header line. The asserts show that nhgal
        // is kept in units of 1E+22 and obsflux in units of 1E-12: 2E+22 reads as 2 and 3E-12 as
        // 3.
        Build("h\n7;4321;12.5;-3.25;CV;0.6;xgb\n", "h\n7;5000;2E+22;1.5;1.2;1.9;3E-12;2;1;1\n", true);
        Engine.Run(0.1f);
        dataObject d = Get<dataObject>("DetID7");
        Assert.Equal(new[] { 12.5f, -3.25f, 0.6f, 5000f, 2f, 1.5f, 3f }, new[] { d.ra, d.dec, d.confidence, d.exposure, d.nhgal, d.gamma, d.obsflux }.Select(v => (float)Math.Round(v, 4)));
        Assert.Equal("xgb", d.class_method);
    }

    [Fact]
    public void UnknownClassIsBlack_AnUnparsedFieldStaysZero_AlphaIsAtLeastATenth()
    {
        Loaded();
        Color unknown = Get<MeshRenderer>("DetID109").material.color;
        Assert.Equal(new[] { 0f, 0f, 0f, 0.5f }, new[] { unknown.r, unknown.g, unknown.b, unknown.a });
        // A field that cannot be parsed reads 0, and its alpha is raised to the 0.1 floor instead
        // of dropping to 0.
        Assert.Equal(0f, Get<dataObject>("DetID110").confidence);
        Assert.Equal(0.1f, Get<MeshRenderer>("DetID110").material.color.a);
    }

    [Fact]
    public void EachObjectIsSizedPlacedAndDrawnFromItsDetection()
    {
        Build();
        Engine.Run(0.5f);
        Transform t = Example.Find("DetID101").transform;
        Assert.Equal(10f, t.localPosition.magnitude, 4);
        // The size maps 0.001..10 linearly onto 0.02..0.5. At 0.25 this gives 0.02 + 0.249 × 0.48
        // / 9.999 ≈ 0.03195.
        Assert.Equal(0.02f + (0.25f - 0.001f) * 0.48f / 9.999f, t.localScale.x, 4);
        ParticleSystem ps = t.GetComponent<ParticleSystem>();
        Assert.Equal(3f, ps.main.startLifetime);
        Assert.True(ps.emission.enabled && ps.noise.enabled);
        // The emission rate maps 0.001..100 linearly onto 1..5. At 0.8 this gives about 1.032.
        Assert.Equal(1 + (0.8f - 0.001f) * 4 / 99.999f, ps.emission.rateOverTime, 4);
        Assert.Equal(0.5f * 0.4f / 1.8f, ps.noise.strength, 4);
        Assert.Equal(1 + (8f / 255 - 1) * 0.625f, ps.main.startColor.r, 4); // hardness 0.25 of -1..1: five eighths from orange to cyan
    }

    [Fact]
    public void LoadedObjectsLieAtTheirClassDistance_TheParticleRateStopsAtFive()
    {
        Loaded();
        Assert.InRange(Example.Find("DetID105").transform.localPosition.magnitude, 0.5f, 2f);
        Assert.InRange(Example.Find("DetID101").transform.localPosition.magnitude, 2f, 15f);
        // A value past the top of that range gives 5, not more.
        Assert.Equal(5f, Get<ParticleSystem>("DetID106").emission.rateOverTime);
    }

    [Fact]
    public void ATouchedObjectIsTriggeredAndTheHandPulsesWhileInside()
    {
        Loaded();
        TriggerController trigger = Get<TriggerController>("Data");
        // One touch and 0.1 s of frames are enough for the pulse to be sent and printed.
        string printed = Printed(() => { Example.Command("touch DetID103 LeftHand"); Engine.Run(0.1f); });
        Assert.Equal("DetID103", trigger.triggeredObject.name);
        // The frequency maps obsflux 0.001..10 onto 1000 down to 0.001, so brighter means slower.
        // With DetID103's 1.1 this is 1000 − 1.099 × 999.999 / 9.999 ≈ 890.09.
        Assert.Equal(1000 + (1.1f - 0.001f) * (0.001f - 1000) / 9.999f, trigger.frequency, 2);
        Assert.True(Example.Find("TextInfo").activeSelf);
        Assert.Contains("Vibration LeftHand: 2 s, " + trigger.frequency + " Hz", printed);
        // leave sends OnTriggerExit at once, so the text is hidden and the target cleared without
        // running a frame.
        Example.Command("leave DetID103 LeftHand");
        Assert.False(Example.Find("TextInfo").activeSelf);
        Assert.Null(trigger.triggeredObject);
    }

    [Fact]
    public void PulseFrequencyOfAFaintAndABrightObject_TheRightHandShowsTextAttract()
    {
        Loaded();
        TriggerController trigger = Get<TriggerController>("Data");
        Example.Command("touch DetID110 LeftHand");
        // No frame is run: the frequency is set by OnTriggerEnter itself.
        Assert.Equal(1000f, trigger.frequency);
        Example.Command("leave DetID110 LeftHand");
        Example.Command("touch DetID106 RightHand");
        Assert.Equal(0.01f, trigger.frequency);
        Assert.True(Example.Find("TextAttract").activeSelf);
        // A right-hand touch shows the attraction hint instead of the info text.
        Assert.False(Example.Find("TextInfo").activeSelf);
    }

    [Fact]
    public void LeftInteractOpensFiveBranchesWithTextsAndLines()
    {
        Loaded();
        Example.Command("touch DetID103 LeftHand");
        Example.Command("press interact LeftHand");
        // The press counts only from the next frame, so 0.04 s (two frames) gives one frame after
        // it.
        Engine.Run(0.04f);
        Transform[] branches = Children("DetID103");
        Assert.Equal(new[] { "sclass", "coords", "nhgal", "obsflux", "hardness" }, branches.Select(b => b.name));
        Assert.Equal(new[] { "Class\nSpiral Galaxy \nType 2", "Coordinates\nRA: 120.7, DEC: 33.1", "Absorption\n0.050 E+22\nAtome pro cm2",
                             "Intensity\n1.10 E-12\nerg/cm2/s", "Light Hardness\n0.2" }, branches.Select(Text));
        Vector3 before = branches[4].localPosition;
        Material line = branches[4].GetComponent<LineRenderer>().material;
        Engine.Run(0.1f);
        Assert.NotEqual(before, branches[4].localPosition);
        Assert.Same(line, branches[4].GetComponent<LineRenderer>().material); // one material, not a new one every frame
        // The second end of the line follows the branch's world position. The strings are compared
        // so that float noise below two decimals does not matter.
        Assert.Equal(branches[4].position.ToString(), branches[4].GetComponent<LineRenderer>().GetPosition(1).ToString());
        Assert.False(Example.Find("TextInfo").activeSelf);
    }

    [Fact]
    public void AnUnknownClassReadsError_PressingAgainRemovesTheBranches()
    {
        Loaded();
        Example.Command("touch DetID109 LeftHand");
        Example.Command("press interact LeftHand");
        Engine.Run(0.02f);
        Assert.Equal("Class\nError", Text(Children("DetID109")[0]));
        // Press simply sets a new frame for the held button, so pressing again without a release
        // still counts as a fresh press.
        Example.Command("press interact LeftHand");
        Engine.Run(0.02f);
        Assert.Empty(Children("DetID109"));
    }

    [Fact]
    public void TheClassOfTheOpenedObjectPlays()
    {
        Loaded();
        Example.Command("touch DetID103 LeftHand");
        Example.Command("press interact LeftHand");
        Engine.Run(0.04f);
        AudioSource sound = Get<AudioSource>("ClassSound");
        // The class clip chosen for the S2 detection is "s2", and it is playing.
        Assert.Equal("s2", sound.clip.name);
        Assert.True(sound.isPlaying);
    }

    [Fact]
    public void AnUnknownClassPlaysNan_NothingNewStartsWhileTheClassOrIntroSoundPlays()
    {
        Loaded();
        SoundControl control = Get<SoundControl>("ClassSound");
        AudioSource sound = Get<AudioSource>("ClassSound"), intro = Get<AudioSource>("IntroSound");
        // An unknown class plays "nan". While it plays, the CV request that follows is ignored.
        control.PlayClassExplanation("QSO");
        control.PlayClassExplanation("CV");
        Assert.Equal("nan", sound.clip.name);
        // The clips last 3 s, so 150 frames let the nan clip end before CV is asked for again.
        Engine.Run(3);
        control.PlayClassExplanation("CV");
        Assert.Equal("cv", sound.clip.name);
        Engine.Run(3);
        // The intro source playing also blocks a new class clip: BL leaves "cv" in place.
        intro.clip = sound.clip;
        intro.Play();
        control.PlayClassExplanation("BL");
        Assert.Equal("cv", sound.clip.name);
    }

    [Fact]
    public void RightInteractPullsTheTouchedClassTogether()
    {
        Loaded();
        Example.Find("DetID102").transform.position = new Vector3(0, 0, 3);
        Example.Find("DetID110").transform.position = new Vector3(0, 0, 9);
        Example.Command("touch DetID102 RightHand");
        Example.Command("press interact RightHand");
        Engine.Run(2);
        Assert.InRange((Position("DetID110") - new Vector3(0, 0, 3)).magnitude, 1.9f, 2f); // 1 + (1 - confidence 0)
        // The attraction hint is hidden once the pull has started.
        Assert.False(Example.Find("TextAttract").activeSelf);
    }

    [Fact]
    public void OtherClassesWithinFiveArePushedAway_FartherOnesStay()
    {
        Loaded();
        Example.Find("DetID102").transform.position = new Vector3(0, 0, 20);
        Example.Find("DetID101").transform.position = new Vector3(0, 3, 20);
        Example.Find("DetID104").transform.position = new Vector3(0, 8, 20);
        // attracObjects is called directly, without a touch. One frame pushes DetID101, at
        // distance 3, out by 0.1, while DetID104, at distance 8, is beyond five and stays.
        Get<dataObject>("DetID102").attracObjects();
        Engine.Run(0.02f);
        Assert.Equal(3.1f, Position("DetID101").y, 4);
        Assert.Equal(8f, Position("DetID104").y);
    }

    [Fact]
    public void ResetReplacesEveryObjectAndEndsInfoAndAttraction()
    {
        Loaded();
        Example.Command("touch DetID105 LeftHand");
        Example.Command("press interact LeftHand");
        Engine.Run(0.02f);
        Get<dataObject>("DetID105").attracObjects();
        Example.Find("DetID101").transform.localPosition = new Vector3(0, 0, 100);
        Example.Command("press reset RightHand");
        Engine.Run(0.02f);
        // The reset puts DetID101, moved far away, back within its class range. It also removes
        // the info branches and drops the touched object.
        Assert.InRange(Example.Find("DetID101").transform.localPosition.magnitude, 2f, 15f);
        Assert.Empty(Children("DetID105"));
        Assert.Null(Get<TriggerController>("Data").triggeredObject);
        string placed = string.Join(" ", Children("Data").Select(t => t.position));
        // Positions unchanged after five more frames show that the attraction started before the
        // reset no longer acts.
        Engine.Run(0.1f);
        Assert.Equal(placed, string.Join(" ", Children("Data").Select(t => t.position)));
    }

    [Fact]
    public void BothGripsZoomTheWorldAlongTheCameraForward()
    {
        Loaded();
        Example.Command("hand LeftHand -0.6 -0.2 0.3"); // the hands 0.8 apart before the grips: the start is 0.8
        Engine.Run(0.02f);
        Example.Command("touch DetID103 LeftHand");
        Example.Command("press grip LeftHand");
        Example.Command("press grip RightHand");
        Engine.Run(0.02f);
        // Pressing both grips only records the hands' distance; Data has not moved yet.
        Assert.Equal(Vector3.zero.ToString(), Position("Data").ToString());
        Example.Command("hand LeftHand -1.4 -0.2 0.3"); // the hands' distance from 0.8 to 1.6
        Engine.Run(0.02f);
        // Doubling the distance from 0.8 to 1.6 moves Data by 1 along the camera's forward, (0, 0,
        // 1). The touched object is also dropped.
        Assert.Equal(new Vector3(0, 0, 1).ToString(), Position("Data").ToString());
        Assert.Null(Get<TriggerController>("Data").triggeredObject);
    }

    [Fact]
    public void OneGripAloneMovesNothingAndTakesTheDistanceAsTheNewStart()
    {
        Loaded();
        Example.Command("press grip LeftHand");
        Example.Command("hand LeftHand -0.6 -0.2 0.3");
        Engine.Run(0.04f);
        // With one grip held, moving a hand does not move Data.
        Assert.Equal(Vector3.zero.ToString(), Position("Data").ToString());
        Example.Command("press grip RightHand");
        Engine.Run(0.04f);
        // The second grip takes the current 0.8 as its start, so Data does not jump.
        Assert.Equal(Vector3.zero.ToString(), Position("Data").ToString());
    }

    [Fact]
    public void InfoButtonsToggleTheClassAndProbabilityPanels()
    {
        Build();
        // The info panels respond right after Build; they do not wait for the catalogue to load.
        Example.Command("press info LeftHand");
        Engine.Run(0.02f);
        Assert.True(Example.Find("InfoClass").activeSelf);
        Assert.False(Example.Find("InfoProb").activeSelf);
        Example.Command("press info LeftHand");
        Example.Command("press info RightHand");
        Engine.Run(0.02f);
        // A second left press hides InfoClass, and the right press shows InfoProb.
        Assert.False(Example.Find("InfoClass").activeSelf);
        Assert.True(Example.Find("InfoProb").activeSelf);
    }

    [Fact]
    public void TheAxesWalkThePlayerAlongItsOwnAxes()
    {
        Build();
        Example.Command("axis Mouse X 90"); // turned to the right
        Engine.Run(0.02f);
        Example.Command("axis Mouse X 0");
        Example.Command("axis Vertical 1");
        Engine.Run(1);
        // One frame of Mouse X 90 turns the player to face +x. Then 1 s of Vertical 1 walks about
        // 10 along x, with a little slack below 10.
        Assert.InRange(Position("Player").x, 9.7f, 10.01f);
        Assert.Equal(0f, Position("Player").z, 4);
        Example.Command("frame 0.005"); // the same speed at 200 frames a second
        Engine.Run(1);
        // At 0.005 s a frame, the same 1 s covers the same distance again, so the player ends near
        // x 20.
        Assert.InRange(Position("Player").x, 19.7f, 20.01f);
    }

    [Fact]
    public void MouseXTurnsThePlayerAndMouseYTiltsTheCamera()
    {
        Build();
        Example.Command("axis Mouse X 30");
        Example.Command("axis Mouse Y 10");
        Engine.Run(0.02f);
        Example.Command("axis Mouse X 0");
        Example.Command("axis Mouse Y 0");
        Engine.Run(0.1f);
        Assert.Equal("(0.50, 0.00, 0.87)", Example.Find("Player").transform.forward.ToString());
        // A positive Mouse Y raises the camera's forward: its y is sin 10°.
        Assert.Equal(Mathf.Sin(10 * Mathf.Deg2Rad), Example.Find("Camera").transform.forward.y, 4);
        Example.Command("frame 0.005"); // the same move of the mouse at 200 frames a second turns as far
        Example.Command("axis Mouse X 30");
        Engine.Run(0.02f);
        Example.Command("axis Mouse X 0");
        Engine.Run(0.1f);
        // At 0.005 s a frame, Run(0.02) is 4 frames. Each frame reads Mouse X scaled by 0.005 /
        // 0.02 = 0.25, so the turn is 4 × 30 × 0.25 = 30 more degrees, reaching 60°: (0.87, 0.00,
        // 0.50).
        Assert.Equal("(0.87, 0.00, 0.50)", Example.Find("Player").transform.forward.ToString());
    }

    [Fact]
    public void AClickPlaysTheClassOfTheObjectStraightAhead()
    {
        Loaded();
        Example.Command("click 960 540");
        // A click counts in the next frame, so two frames are run.
        Engine.Run(0.04f);
        AudioSource sound = Get<AudioSource>("ClassSound");
        Assert.Equal("s1", sound.clip?.name);
        Assert.True(sound.isPlaying);
    }

    [Fact]
    public void NoSoundWhileTheClickedObjectsInfoIsOpen()
    {
        Loaded();
        Example.Command("touch DetID101 LeftHand");
        Example.Command("press interact LeftHand");
        // 155 frames outlast the 3-second clip, so any sound after the click would have to be new.
        Engine.Run(3.1f); // its class clip has ended; the info stays open
        Example.Command("click 960 540");
        Engine.Run(0.04f);
        Assert.False(Get<AudioSource>("ClassSound").isPlaying);
    }

    [Fact]
    public void PulseVibratesTheGivenHand()
    {
        // Only Engine.Reset is needed, because the haptics script is driven directly instead of
        // through the example's scene.
        Engine.Reset();
        haptics controller = new GameObject("Controller").AddComponent<haptics>();
        controller.hapticAction = new SteamVR_Action_Vibration();
        string printed = Printed(() => controller.Pulse(0.5f, 80, 0.7f, SteamVR_Input_Sources.RightHand));
        Assert.Contains("Vibration RightHand: 0.5 s, 80 Hz, amplitude 0.7", printed);
    }

    [Fact]
    public void TheBranchBreathesBetweenNinetyAndAHundredPercentEveryTwoSeconds()
    {
        Engine.Reset();
        Transform branch = new GameObject("Branch").AddComponent<BranchAnimator>().transform;
        branch.localPosition = new Vector3(0, 0, 2);
        Engine.Run(0.5f);
        Assert.Equal(2f, branch.localPosition.z, 4);
        Engine.Run(1);
        // The branch is at full length after 0.5 s and at 90 percent (2 × 0.9 = 1.8) one second
        // later. Two seconds after that it is at the same point again.
        Assert.Equal(1.8f, branch.localPosition.z, 4);
        Engine.Run(2);
        Assert.Equal(1.8f, branch.localPosition.z, 4);
    }
}
