// One test a job of ../shared/JOBS.md, through the example's scene, then the rules and branches that the jobs rest on.
// The scene is static state: the tests run one at a time, each from an empty scene.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    static void Build(string classText = null, string fitText = null, bool dr6 = false)
    {
        Example.Build(classText ?? File.ReadAllText("data/classdata.csv"), fitText ?? File.ReadAllText("data/fitdata.csv"), dr6);
    }

    // The sample catalogue, loaded and arranged.
    static void Loaded()
    {
        Build();
        Engine.Run(1.5f);
    }

    static T Get<T>(string name) => Example.Find(name).GetComponent<T>();

    static int DataObjects() => Example.Find("Data").transform.Cast<Transform>().Count();

    [Fact]
    public void J1_LoadsOneObjectARowUnderData()
    {
        Build();
        Engine.Run(0.5f);
        Assert.Equal(5, DataObjects());
        Assert.False(Get<DataGenerator>("Plotter").detsLoaded);
        Engine.Run(1);
        Assert.True(Get<DataGenerator>("Plotter").detsLoaded);
        Assert.Equal(10, DataObjects());
        dataObject s2 = Get<dataObject>("DetID103");
        Assert.Equal("S2", s2.sourceclass);
        Assert.Equal(1.1f, s2.obsflux, 4);
        Assert.Equal(0.05f, s2.nhgal, 4);
        Color c = Get<MeshRenderer>("DetID103").material.color;
        Assert.Equal(new[] { 235f / 255, 172f / 255, 162f / 255, 0.75f }, new[] { c.r, c.g, c.b, c.a });
        Color na = Get<MeshRenderer>("DetID102").material.color;
        Assert.Equal(new[] { 1f, 1f, 1f, 0.3f }, new[] { na.r, na.g, na.b, na.a });
        Assert.False(Example.Find("Logo").activeSelf);
        Assert.False(Example.Find("Loading").activeSelf);
        Assert.True(Example.Find("ClassSound").activeSelf);
    }

    [Fact]
    public void J5_TheClassOfTheOpenedObjectPlays()
    {
        Loaded();
        Example.Command("touch DetID103 LeftHand");
        Example.Command("press interact LeftHand");
        Engine.Run(0.04f);
        AudioSource sound = Get<AudioSource>("ClassSound");
        Assert.Equal("s2", sound.clip.name);
        Assert.True(sound.isPlaying);
    }

    [Fact]
    public void J12_AClickPlaysTheClassOfTheObjectStraightAhead()
    {
        Loaded();
        Example.Command("click 960 540");
        Engine.Run(0.04f);
        AudioSource sound = Get<AudioSource>("ClassSound");
        Assert.Equal("s1", sound.clip?.name);
        Assert.True(sound.isPlaying);
    }
}
