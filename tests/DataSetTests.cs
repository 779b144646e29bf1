using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Vuforia;
using Xunit;

public class DataSetTests
{
    /// <summary>
    /// Folder under the phone root that stands in as the server. Url and Serve both build on it, so
    /// a file written here is what the next download reads.
    /// </summary>
    static string server = Path.Combine(Phone.Root, "server");
    static string Url(string file) => "file://" + Path.Combine(server, file);
    static string Saved(string file) => Path.Combine(Host.PersistentDataPath, "DataSet", file);

    static void Serve(string file, string text) => File.WriteAllText(Path.Combine(server, file), text);

    // A later start of the app: the engine and tracker fresh, the phone's folders kept.
    static void Restart(string url)
    {
        // Both hosts are reset, but the persistent folder is not touched, so whatever the earlier
        // start saved is what this start finds. The caller asserts only after the three-second
        // run.
        Host.Reset();
        VuforiaHost.Reset();
        SceneBuilder.Build(url);
        Host.Run(3f);
    }

    static DATASET.Node Node(string name)
    {
        // Single throws unless exactly one node names the set, so a duplicate entry in user.xml
        // fails the test just as a missing one does.
        using (var reader = new StreamReader(Saved("user.xml")))
            return ((DATASET.DATA)new XmlSerializer(typeof(DATASET.DATA)).Deserialize(reader)).node.Single(n => n.dataset == name);
    }

    static string RecordOf(string target)
    {
        // Single on the trackable name makes a target that appears twice, or not at all, fail
        // here.
        var behaviour = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours().Single(b => b.TrackableName == target);
        Assert.True(behaviour.gameObject.activeInHierarchy);
        Assert.NotNull(behaviour.GetComponent<eTrackableEventHandler>());
        Assert.Equal(TARGETDATA.TargetMode.Json, behaviour.GetComponent<eImageTarget>().targetMode);
        return behaviour.GetComponent<eImageTarget>().jsonUrl;
    }

    [Fact]
    public void TheFirstRunDownloadsTheSetsAndGivesEachTargetItsRecord()
    {
        // A first start: the .dat must arrive byte for byte, and the catalogue must record version
        // 1 with the two record addresses in served order, poster first.
        Phone.Start(3f);
        Assert.Equal(File.ReadAllBytes(Path.Combine(server, "scanner.dat")), File.ReadAllBytes(Saved("scanner.dat")));
        Assert.True(File.Exists(Saved("scanner.xml")));
        var node = Node("scanner.xml");
        Assert.Equal(1, node.ver);
        Assert.Equal(new List<string> { Url("poster.json"), Url("card.json") }, node.json);
        Assert.Equal(Url("poster.json"), RecordOf("poster"));
        Assert.Equal(Url("card.json"), RecordOf("card"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ASetIsDownloadedAgainOnlyWhenItsVersionRises()
    {
        string url = Url("service.json");
        Phone.Start(3f);
        // The target list is served reversed and scanner.dat is changed, but the version is still
        // 1, so the restart must keep the old assignment and the old .dat.
        Serve("targets.json", "[\"" + Url("card.json") + "\", \"" + Url("poster.json") + "\"]");
        Serve("scanner.dat", "new");
        Restart(url);
        Assert.Equal(Url("poster.json"), RecordOf("poster"));
        Assert.NotEqual("new", File.ReadAllText(Saved("scanner.dat")));
        // Raising v0 from 1 to 2 triggers a fresh download. After it, poster takes the first entry
        // of the new list, which is card.json.
        Serve("datasets.json", File.ReadAllText(Path.Combine(server, "datasets.json")).Replace("\"v0\": \"1\"", "\"v0\": \"2\""));
        Restart(url);
        Assert.Equal(Url("card.json"), RecordOf("poster"));
        Assert.Equal("new", File.ReadAllText(Saved("scanner.dat")));
        Assert.Equal(2, Node("scanner.xml").ver);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ANewSetListedBeforeAKnownOneGetsItsOwnTargetList()
    {
        string url = Url("service.json");
        Phone.Start(3f);
        Serve("extra.xml", "<QCARConfig><Tracking><ImageTarget name=\"flyer\" size=\"0.1 0.1\" /></Tracking></QCARConfig>");
        Serve("extra.dat", "dat");
        Serve("extra.json", "[\"" + Url("flyer.json") + "\"]");
        // The new set sits at index 0 and scanner at index 1, so each target list must be matched
        // to its set by index in this file.
        Serve("datasets.json", "{\"number\": \"2\", \"x0\": \"" + Url("extra.xml") + "\", \"d0\": \"" + Url("extra.dat") + "\", \"j0\": \"" + Url("extra.json")
            + "\", \"v0\": \"1\", \"x1\": \"" + Url("scanner.xml") + "\", \"d1\": \"" + Url("scanner.dat") + "\", \"j1\": \"" + Url("targets.json") + "\", \"v1\": \"1\"}");
        Restart(url);
        Assert.Equal(Url("flyer.json"), RecordOf("flyer"));
        Assert.Equal(Url("poster.json"), RecordOf("poster"));
        Assert.Equal(Url("card.json"), RecordOf("card"));
        Assert.Empty(Host.Errors);
    }
}
