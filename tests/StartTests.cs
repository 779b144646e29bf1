using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartUpMakesTheDataFoldersUnderThePhonesPath()
    {
        Phone.Start(0.1f);
        foreach (var dir in new[] { "Target", "Video", "Audio", "Image", "Model" })
            Assert.True(Directory.Exists(Path.Combine(Host.PhoneRoot, "sdcard", "IxvaLin", "DATA", dir)), dir);
        Assert.True(Directory.Exists(Path.Combine(Host.PersistentDataPath, "Favorite")));
        Assert.Empty(Host.Errors);
    }
}
