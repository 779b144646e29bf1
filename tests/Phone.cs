using System.IO;
using UnityEngine;
using Vuforia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh phone for each test: the engine reset, the content laid out, the start's scene built.</summary>
static class Phone
{
    public static string Root => Path.Combine(Path.GetTempPath(), "ar-scanner-tests-" + System.Environment.ProcessId);

    /// <summary>Resets the engine and the tracker and gives the phone fresh folders.</summary>
    public static string Reset()
    {
        Host.Reset();
        VuforiaHost.Reset();
        Host.Quiet = true;
        Host.Platform = RuntimePlatform.Android;
        Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Host.SetScreen(1080, 1920);
        if (Directory.Exists(Root)) Directory.Delete(Root, true);
        return SceneBuilder.LayContent(Root);
    }

    /// <summary>The start's scene, woken and run for the given seconds.</summary>
    public static SceneBuilder.Scene Start(float seconds = 3f, bool cloud = true, bool exhibition = false)
    {
        var scene = SceneBuilder.Build(Reset(), cloud, exhibition);
        Host.Run(seconds);
        return scene;
    }
}
