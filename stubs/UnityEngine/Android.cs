// Stand-in for UnityEngine's Android bridge (AndroidJavaObject, AndroidJavaClass), for running the scripts outside Unity.
// Behind it sits the stand-in phone (class Phone): the Java classes the scripts reach by name — the GetSdPath plug-in,
// UnityPlayer's activity, and the WeChat and Weibo SDKs, with the members the scripts' public calls reach (WeChat's app is
// installed, supports the API and opens; text, image, web-page and video messages). It stands in for a phone and its
// sign-in services: plain, no real accounts; registration succeeds, and a share request is logged, recorded and accepted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public class AndroidJavaException(string message) : Exception(message) { }

public class AndroidJavaObject
{
    internal readonly Phone.JavaClass javaClass;
    internal readonly bool isClass;
    internal readonly Dictionary<string, object> fields = new();

    internal AndroidJavaObject(Phone.JavaClass c, bool isClass) { javaClass = c; this.isClass = isClass; }

    public AndroidJavaObject(string className, params object[] args) : this(Phone.Find(className), false)
    {
        string[] ctor = javaClass.Ctor;
        if (ctor == null || ctor.Length != args.Length) throw Phone.Missing(javaClass, "<init>");
        for (int i = 0; i < args.Length; i++) fields[ctor[i]] = args[i];
    }

    public void Call(string methodName, params object[] args) => Invoke(methodName, args);
    public T Call<T>(string methodName, params object[] args) => (T)Invoke(methodName, args);
    public void CallStatic(string methodName, params object[] args) => InvokeStatic(methodName, args);
    public T CallStatic<T>(string methodName, params object[] args) => (T)InvokeStatic(methodName, args);

    public T GetStatic<T>(string fieldName) =>
        javaClass.StaticFields.TryGetValue(fieldName, out Func<object> f) ? (T)f() : throw Phone.Missing(javaClass, fieldName);

    public void Set<T>(string fieldName, T val)
    {
        if (isClass || !javaClass.Fields.Contains(fieldName)) throw Phone.Missing(javaClass, fieldName);
        fields[fieldName] = val;
    }

    object Invoke(string methodName, object[] args)
    {
        if (isClass || !javaClass.Methods.TryGetValue(methodName + "/" + args.Length, out var m)) throw Phone.Missing(javaClass, methodName);
        return m(this, args);
    }

    object InvokeStatic(string methodName, object[] args)
    {
        if (!javaClass.Statics.TryGetValue(methodName + "/" + args.Length, out var m)) throw Phone.Missing(javaClass, methodName);
        return m(args);
    }
}

public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className) : base(Phone.Find(className), true) { }
}

public static partial class Host
{
    // The stand-in phone's storage root: its sdcard folder is PhoneRoot/sdcard.
    public static string PhoneRoot = Path.Combine(Path.GetTempPath(), "standin-phone");
    // Each share request the phone accepted, e.g. "WeChat SendMessageToWX$Req{...}".
    public static readonly List<string> SharedRequests = new();
    // Each file the GetSdPath plug-in was asked to add to the photo album.
    public static readonly List<string> RefreshedAlbumPaths = new();
    // The SDKs ("WeChat", "Weibo") whose app registration the phone refuses.
    public static readonly HashSet<string> RefusedRegistrations = new();
}

// The stand-in phone's Java side: class name → constructor, fields, methods, static methods and static fields.
internal static class Phone
{
    internal sealed class JavaClass
    {
        public string Name;
        public string[] Ctor;   // the fields its arguments fill; null: no public constructor
        public string[] Fields;
        public readonly Dictionary<string, Func<AndroidJavaObject, object[], object>> Methods = new();
        public readonly Dictionary<string, Func<object[], object>> Statics = new();
        public readonly Dictionary<string, Func<object>> StaticFields = new();
    }

    static readonly Dictionary<string, JavaClass> classes = new();
    static AndroidJavaObject activity;

    internal static JavaClass Find(string name) =>
        classes.TryGetValue(name, out JavaClass c) ? c : throw new AndroidJavaException("java.lang.ClassNotFoundException: " + name);

    internal static Exception Missing(JavaClass c, string member) => new AndroidJavaException(c.Name + " has no " + member);

    static JavaClass Add(string name, string[] ctor = null, params string[] fields)
    {
        var c = new JavaClass { Name = name, Ctor = ctor, Fields = fields };
        classes[name] = c;
        return c;
    }

    static readonly string[] NoArgs = new string[0];

    static Phone()
    {
        JavaClass sd = Add("com.t.getsdpath.GetSdPath");
        sd.Statics["GetSdcardPath/1"] = a => ReplyPath((string)a[0], "sdcard");
        sd.Statics["GetDCIMPath/1"] = a => ReplyPath((string)a[0], "sdcard/DCIM");
        sd.Statics["RefreshAlbum/1"] = a => { Debug.Log("Phone: album refreshed with " + a[0]); Host.RefreshedAlbumPaths.Add((string)a[0]); return null; };

        Add("com.unity3d.player.UnityPlayer").StaticFields["currentActivity"] =
            () => activity ?? (activity = new AndroidJavaObject(classes["com.unity3d.player.UnityPlayerActivity"], false));
        Add("com.unity3d.player.UnityPlayerActivity");

        // WeChat SDK
        Add("com.tencent.mm.sdk.openapi.WXAPIFactory").Statics["createWXAPI/2"] =
            a => Put(new AndroidJavaObject(classes["com.tencent.mm.sdk.openapi.IWXAPI"], false), "app", a[1]);
        JavaClass wx = Add("com.tencent.mm.sdk.openapi.IWXAPI");
        wx.Methods["registerApp/1"] = (self, a) => Register(self, "WeChat");
        wx.Methods["isWXAppInstalled/0"] = (self, a) => true;
        wx.Methods["isWXAppSupportAPI/0"] = (self, a) => true;
        wx.Methods["openWXApp/0"] = (self, a) => { Debug.Log("Phone: WeChat opened"); return true; };
        wx.Methods["sendReq/1"] = (self, a) => Share(self, "WeChat", a[0]);
        Add("com.tencent.mm.sdk.modelmsg.WXTextObject", new[] { "text" }, "text");
        Add("com.tencent.mm.sdk.modelmsg.WXImageObject", new[] { "imageData" }, "imageData");
        Add("com.tencent.mm.sdk.modelmsg.WXWebpageObject", new[] { "webpageUrl" }, "webpageUrl");
        Add("com.tencent.mm.sdk.modelmsg.WXVideoObject", NoArgs, "videoUrl");
        Add("com.tencent.mm.sdk.modelmsg.WXMediaMessage", new[] { "mediaObject" }, "mediaObject", "title", "description");
        Add("com.tencent.mm.sdk.modelmsg.SendMessageToWX$Req", NoArgs, "transaction", "message", "scene");

        // Weibo SDK
        Add("com.sina.weibo.sdk.api.share.WeiboShareSDK").Statics["createWeiboAPI/2"] =
            a => Put(new AndroidJavaObject(classes["com.sina.weibo.sdk.api.share.IWeiboShareAPI"], false), "app", a[1]);
        JavaClass wb = Add("com.sina.weibo.sdk.api.share.IWeiboShareAPI");
        wb.Methods["registerApp/0"] = (self, a) => Register(self, "Weibo");
        wb.Methods["sendRequest/2"] = (self, a) => Share(self, "Weibo", a[1]);
        Add("com.sina.weibo.sdk.api.TextObject", NoArgs, "text");
        Add("com.sina.weibo.sdk.api.ImageObject", NoArgs, "imageData");
        Add("com.sina.weibo.sdk.api.WeiboMultiMessage", NoArgs, "textObject", "imageObject");
        Add("com.sina.weibo.sdk.api.share.SendMultiMessageToWeiboRequest", NoArgs, "transaction", "multiMessage");
    }

    static AndroidJavaObject Put(AndroidJavaObject o, string key, object value)
    {
        o.fields[key] = value;
        return o;
    }

    // As UnitySendMessage: ReturePath(folder) sent at once to the object named objectName.
    static object ReplyPath(string objectName, string folder)
    {
        string path = Host.PhoneRoot + "/" + folder;
        Directory.CreateDirectory(path);
        GameObject go = GameObject.Find(objectName);
        if (go == null) Debug.LogWarning("Phone: UnitySendMessage: object " + objectName + " not found");
        else go.SendMessage("ReturePath", path);
        return null;
    }

    static object Register(AndroidJavaObject api, string sdk)
    {
        if (Host.RefusedRegistrations.Contains(sdk)) { Debug.Log("Phone: " + sdk + " refused app " + api.fields["app"]); return false; }
        api.fields["registered"] = true;
        Debug.Log("Phone: " + sdk + " registered app " + api.fields["app"]);
        return true;
    }

    // A registered api accepts: the request is logged and recorded in Host.SharedRequests.
    static object Share(AndroidJavaObject api, string sdk, object request)
    {
        bool accepted = api.fields.ContainsKey("registered");
        string text = sdk + " " + Describe(request);
        Debug.Log("Phone: " + (accepted ? "shared " : "refused ") + text);
        if (accepted) Host.SharedRequests.Add(text);
        return accepted;
    }

    static string Describe(object v) => v switch
    {
        null => "null",
        string s => "\"" + s + "\"",
        byte[] b => b.Length + " bytes",
        AndroidJavaObject o => o.javaClass.Name.Substring(o.javaClass.Name.LastIndexOf('.') + 1)
            + "{" + string.Join(", ", o.fields.Select(f => f.Key + "=" + Describe(f.Value))) + "}",
        _ => v.ToString()
    };
}
