/*
 * Drives the four text parsers: service data, data-set lists, JSON URL lists and per-target
 * records. Each value is a quoted string that is read into a string, float, bool or int. These
 * tests check that colons and commas inside the quotes stay part of the value and that floats
 * parse with a dot under a culture whose decimal separator is a comma. They also check that button
 * and data-set entries are placed by index whatever the key order, and that an unquoted value
 * throws.
 */
using System;
using System.Globalization;
using Xunit;

public class ParserTests
{
    [Fact]
    public void TheServiceAndListParsersKeepTheColonOfAUrl()
    {
        // Keys contain spaces, and the URL values contain "://". The colon after the scheme must
        // not be taken for a key separator.
        var service = new eServiceParser().ParserServiceData(
            "{\"android version\": \"1.5\", \"android url\": \"https://a.com/app.apk\", \"can use\": \"true\", \"dataset\": \"file:///srv/sets.json\"}");
        Assert.Equal(1.5f, service.Version);
        Assert.Equal("https://a.com/app.apk", service.AppURL);
        Assert.True(service.CanUse);
        Assert.Equal("file:///srv/sets.json", service.DataSet);

        // "number" is 2, so only indexes 0 and 1 are filled. "x10" is dropped and "x0" still lands
        // first although it comes after "x1". The version array has two slots: "v0" gives 3, and
        // the missing "v1" stays 0.
        var sets = new eDataSetParser().ParserDataSet(
            "{\"x1\": \"http://h/b.xml\", \"x10\": \"http://h/j.xml\", \"number\": \"2\", \"x0\": \"http://h/a.xml\", \"d0\": \"http://h/a.dat\", \"j0\": \"http://h/a.json\", \"v0\": \"3\"}");
        Assert.Equal(new[] { "http://h/a.xml", "http://h/b.xml" }, sets.xml);
        Assert.Equal("http://h/a.dat", sets.data[0]);
        Assert.Equal("http://h/a.json", sets.json[0]);
        Assert.Equal(new[] { 3, 0 }, sets.ver);
        // Without a "number" key no xml array is created at all, even though "x0" is present.
        Assert.Null(new eDataSetParser().ParserDataSet("{\"x0\": \"http://h/a.xml\"}").xml);

        // The JSON list parser takes a bare array of quoted URLs and keeps them in order.
        Assert.Equal(new[] { "http://h/a.json", "file:///b.json" }, new eDataJsonParser().ParserDataJson("[\"http://h/a.json\", \"file:///b.json\"]").Json);
    }

    [Fact]
    public void ValuesKeepTheirCommasAndColonsAndNumbersTheirDotWhateverTheCulture()
    {
        // The current culture is swapped for a copy of the invariant one with comma decimals and
        // dot grouping. The finally block restores it so later tests see the original culture.
        var culture = CultureInfo.CurrentCulture;
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        (comma.NumberFormat.NumberDecimalSeparator, comma.NumberFormat.NumberGroupSeparator) = (",", ".");
        CultureInfo.CurrentCulture = comma;
        try
        {
            Assert.Equal(1.5f, new eServiceParser().ParserServiceData("{\"android version\": \"1.5\"}").Version);
            // The title holds a comma and the video URL holds both a port colon and a comma. Each
            // must survive whole, while "2.5" and "0.3" must still parse as 2.5 and 0.3.
            var data = new eDataParser().ParserTargetData("{\"title\": \"Sale, 50%\", \"lost tracking\": \"2.5\", \"video url\": \"http://h:8080/a,b.mp4\", " +
                "\"button num\": \"1\", \"button 0 link\": \"http://h:8080/x\", \"button 0 x\": \"0.3\"}");
            Assert.Equal(("Sale, 50%", 2.5f, "http://h:8080/a,b.mp4"), (data.Title, data.LostTracking, data.Video));
            Assert.Equal(("http://h:8080/x", 0.3f), (data.ButtonLink[0], data.ButtonPosX[0]));
            Assert.Equal("http://h:8080/s.xml", new eDataSetParser().ParserDataSet("{\"number\": \"1\", \"x0\": \"http://h:8080/s.xml\"}").xml[0]);
            Assert.Equal(new[] { "http://h/a,b.json", "http://h/c.json" }, new eDataJsonParser().ParserDataJson("[\"http://h/a,b.json\", \"http://h/c.json\"]").Json);
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Theory]
    [InlineData("touch android effect", "TouchAndroidEffect")]
    [InlineData("touch ios effect", "TouchIOSEffect")]
    [InlineData("target texture", "TargetTexture")]
    [InlineData("video url", "Video")]
    [InlineData("android model", "AndroidModel")]
    [InlineData("ios model", "IOSModel")]
    [InlineData("inside video", "InsideVideo")]
    [InlineData("audio url", "Audio")]
    public void ARecordsItemIsAUrlOrNone(string key, string property)
    {
        // Builds a record holding only the title and the given key, then reads the mapped property
        // by reflection. Every listed item must come back verbatim, whether it is a file URL or
        // the word "none".
        object Parse(string value) => typeof(eData).GetProperty(property)
            .GetValue(new eDataParser().ParserTargetData("{\"title\": \"T\", \"" + key + "\": \"" + value + "\"}"));
        Assert.Equal("file:///srv/a.x", Parse("file:///srv/a.x"));
        Assert.Equal("none", Parse("none"));
    }

    [Fact]
    public void ButtonsAreFilledInASecondPassWhateverTheKeyOrder()
    {
        // Button keys appear before "button num", so they can only be placed after the count is
        // known. With a count of 2, "button 2 x" is ignored and unset slots stay null or 0.
        var data = new eDataParser().ParserTargetData("{\"button 1 link\": \"https://b.com/\", \"button 0 url\": \"http://h/0.png\", " +
            "\"button num\": \"2\", \"button 0 x\": \"0.3\", \"button 1 height\": \"0.1\", \"button 2 x\": \"9\"}");
        Assert.Equal(new[] { "http://h/0.png", null }, data.Button);
        Assert.Equal(new[] { null, "https://b.com/" }, data.ButtonLink);
        Assert.Equal(new[] { 0.3f, 0f }, data.ButtonPosX);
        Assert.Equal(0.1f, data.ButtonHeight[1]);
        // A count of 0 gives an empty button array, and the stray "button 0 x" is dropped.
        Assert.Empty(new eDataParser().ParserTargetData("{\"button num\": \"0\", \"button 0 x\": \"1\"}").Button);
    }

    [Fact]
    public void AValueWithoutQuotesThrows()
    {
        // Each parser fails with ArgumentOutOfRangeException when a value is not wrapped in
        // quotes, whether it is a number or bare text.
        Assert.Throws<ArgumentOutOfRangeException>(() => new eDataSetParser().ParserDataSet("{\"number\": 1}"));
        Assert.Throws<ArgumentOutOfRangeException>(() => new eDataJsonParser().ParserDataJson("[\"http://h/a.json\", http://h/b.json]"));
        Assert.Throws<ArgumentOutOfRangeException>(() => new eDataParser().ParserTargetData("{\"lost tracking\": 2}"));
        Assert.Throws<ArgumentOutOfRangeException>(() => new eServiceParser().ParserServiceData("{\"android info\": Scanner}"));
    }
}
