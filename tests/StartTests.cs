/*
 * Checks the folders created at start-up and two timed input behaviours. On Android the project
 * path sits under the phone's sdcard, with the data kind folders in DATA and Favorite under the
 * persistent path. An iPhone keeps everything under the persistent path and the editor under the
 * data path. An empty path reported later falls back to the persistent path. Focus turns
 * continuous after 2 s, and Escape quits.
 */
using System.IO;
using UnityEngine;
using Vuforia;
using Xunit;

public class StartTests
{
    static readonly string[] Kinds = { "Target", "Video", "Audio", "Image", "Model" };

    [Fact]
    public void StartUpMakesTheDataFoldersUnderThePhonesPath()
    {
        var scene = Phone.Start(0.1f);
        string project = Path.Combine(Host.PhoneRoot, "sdcard", "IxvaLin");
        Assert.Equal(project, Path.GetFullPath(scene.appManager.GetComponent<eAppManager>().GetProbjectPath()));
        foreach (var dir in Kinds)
            Assert.True(Directory.Exists(Path.Combine(project, "DATA", dir)), dir);
        Assert.True(Directory.Exists(Path.Combine(Host.PersistentDataPath, "Favorite")));
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(RuntimePlatform.IPhonePlayer, false)]
    [InlineData(RuntimePlatform.WindowsEditor, true)]
    public void OtherPlatformsKeepTheDataUnderTheirOwnFolder(RuntimePlatform platform, bool editor)
    {
        // The platform is changed after the reset and before the build, so start-up sees it. The
        // sdcard folder must then never be created.
        string url = Phone.Reset();
        Host.Platform = platform;
        var scene = SceneBuilder.Build(url, false);
        Host.Step();
        string root = editor ? Host.DataPath : Host.PersistentDataPath;
        Assert.Equal(root, scene.appManager.GetComponent<eAppManager>().GetProbjectPath());
        foreach (var dir in Kinds)
            Assert.True(Directory.Exists(Path.Combine(root, "DATA", dir)), dir);
        // The editor puts Favorite inside DATA, while the iPhone puts it directly under the root.
        Assert.True(Directory.Exists(editor ? Path.Combine(root, "DATA", "Favorite") : Path.Combine(root, "Favorite")));
        Assert.False(Directory.Exists(Path.Combine(Host.PhoneRoot, "sdcard", "IxvaLin")));
    }

    [Fact]
    public void AnEmptyPhonePathFallsBackToThePersistentFolder()
    {
        var scene = Phone.Start(0.1f);
        // An empty path reported back after start makes the manager switch to the persistent path
        // and create the data folders there too.
        scene.appManager.SendMessage("ReturePath", "");
        Assert.Equal(Host.PersistentDataPath, scene.appManager.GetComponent<eAppManager>().GetProbjectPath());
        Assert.True(Directory.Exists(Path.Combine(Host.PersistentDataPath, "DATA", "Model")));
    }

    [Fact]
    public void FocusTurnsContinuousAfterTwoSecondsAndTheBackKeyQuits()
    {
        Phone.Start(1.9f);
        // At 1.9 s focus is still trigger-auto. By 2.1 s it is continuous.
        Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO, CameraDevice.Instance.CurrentFocusMode);
        Host.Run(0.2f);
        Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.CurrentFocusMode);
        Assert.False(Host.Quitted);
        Host.PressKey(KeyCode.Escape);
        Host.Step();
        Assert.True(Host.Quitted);
    }
}
