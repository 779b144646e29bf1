// The start. Unity can't run here, so this program does the engine's part and no more: it builds
// the main scene and the prefabs the scripts load (in code, inactive, then activated as a loaded
// scene wakes), lays out the server's content where the phone's WWW reaches it, runs frames and
// passes on the camera, touches and button presses typed one a line on standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using UFK;

/// <summary>
/// Main drives SceneBuilder in a fixed order: LayContent sets the Host paths and returns the server
/// URL, then Build uses that URL. After that, each typed command goes through See, Lose, Tap, Drag
/// or PrintState, with Host.Step or Host.Run moving frames.
/// </summary>
public static class SceneBuilder
{
    /// <summary>The objects a caller drives or looks at.</summary>
    public class Scene
    {
        /// <summary>
        /// Build fills every field except webView's partner objects; each refers to an object under
        /// the Scene root, which stays inactive until the last step of Build.
        /// </summary>
        public GameObject appManager, imageTargetManager, localTarget, camera, mediaPlayer, webView, favorites;
    }

    /// <summary>The phone's folders under root, kept as the last start left them, and the server's
    /// content laid afresh in root/server with its {content} token made a file:// URL; returns the
    /// service reply's URL.</summary>
    public static string LayContent(string root)
    {
        // This sets invariant culture on this thread and as the default for new threads, so
        // numbers format and parse with a dot whatever the machine's locale; PrintState's
        // positions are printed that way.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string server = Path.Combine(root, "server");
        // Deleting the server folder first means a file dropped from the content folder doesn't
        // linger from an earlier run. The phone, persistent and data folders below are never
        // cleared, which is how they keep the last start's state.
        if (Directory.Exists(server)) Directory.Delete(server, true);
        Directory.CreateDirectory(server);
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "content")))
        {
            string to = Path.Combine(server, Path.GetFileName(file));
            if (file.EndsWith(".json")) File.WriteAllText(to, File.ReadAllText(file).Replace("{content}", "file://" + server));
            else File.Copy(file, to);
        }
        Host.PersistentDataPath = Path.Combine(root, "persistent");
        Host.DataPath = Path.Combine(root, "data");
        Host.PhoneRoot = Path.Combine(root, "phone");
        // CreateDirectory does nothing for a folder that already exists, so files left from the
        // last run survive.
        foreach (var dir in new[] { Host.PersistentDataPath, Host.DataPath, Host.PhoneRoot }) Directory.CreateDirectory(dir);
        // Build passes this URL to eAppManager as its server address.
        return "file://" + Path.Combine(server, "service.json");
    }

    /// <summary>
    /// Only parentless objects are switched off. A child stays active itself and wakes with its
    /// parent, which is how Build's objects wait under the inactive Scene root and how a prefab
    /// root keeps its children asleep.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        // With worldPositionStays false the child keeps its local transform, so it sits at its
        // parent's origin with no rotation.
        if (parent) go.transform.SetParent(parent, false);
        else go.SetActive(false);   // a prefab's root: built inactive so that nothing wakes
        foreach (var c in components) go.AddComponent(c);
        return go;
    }

    static GameObject Plane(string name, Transform parent, Vector3 scale)
    {
        var go = Make(name, parent, typeof(MeshRenderer));
        // The collider is 10 by 10 like Unity's plane mesh and thin in y, so the scale sets the
        // tappable size: a scale of 0.01 gives a plane 0.1 units a side.
        go.AddComponent<BoxCollider>().size = new Vector3(10, 0.01f, 10);
        go.transform.localScale = scale;
        return go;
    }

    // The hierarchy every target carries: root/Background, root/Loading/msg, root/pos/rotation/{videoRoot, audioRoot, uiRoot, targetAniRoot}.
    static GameObject Root(Transform parent)
    {
        var root = Make("root", parent);
        Make("Background", root.transform, typeof(MeshRenderer));
        var loading = Make("Loading", root.transform);
        Make("msg", loading.transform, typeof(TextMesh));
        // Loading is created active so msg is made under it, then hidden; the root itself stays
        // active because it has a parent unless parent is null.
        loading.SetActive(false);
        // Make returns the new object, so pos is created under root and rotation under pos in one
        // line; the four content roots go under rotation.
        var rotation = Make("rotation", Make("pos", root.transform).transform);
        foreach (var n in new[] { "videoRoot", "audioRoot", "uiRoot", "targetAniRoot" }) Make(n, rotation.transform);
        return root;
    }

    /// <summary>
    /// A null path goes to Host.AsPrefab and any other path to Host.RegisterPrefab. Callers store
    /// the object this returns, not go.
    /// </summary>
    static GameObject Prefab(string path, GameObject go) => path == null ? Host.AsPrefab(go) : Host.RegisterPrefab(path, go);

    static GameObject VideoPrefab()
    {
        var video = Plane("Video", null, new Vector3(0.01f, 1, 0.01f));
        video.AddComponent<VideoPlaybackBehaviour>();
        video.AddComponent<eVideoPlayer>();
        return video;
    }

    static GameObject ButtonPrefab()
    {
        var button = Make("Button", null, typeof(eButtonAnimation));
        Plane("ButtonPlane", button.transform, new Vector3(0.02f, 0.1f, 0.01f)).AddComponent<eButton>();
        return button;
    }

    static GameObject ButtonManagerPrefab(float speed = 8f, float space = 0.2f)
    {
        // This sets the fields as the scene's inspector would: a 3D UI played along XYZ, at speed
        // 8 and spacing 0.2 unless the caller gives others.
        var bm = Make("ButtonManager", null).AddComponent<eButtonManager>();
        bm.useUiMod = UIDATA.UIStyle.Use3DUI;
        bm.uiPlayMod = UIDATA.Player.XYZ;
        bm.uiPlaySpeed = speed;
        bm.uiPlaySpace = space;
        return bm.gameObject;
    }

    /// <summary>
    /// Build calls this first, so every path below is registered before all.SetActive(true) wakes
    /// the scene's scripts.
    /// </summary>
    static void Prefabs()
    {
        Prefab("Prefabs/root", Root(null));
        Prefab("Prefabs/Video", VideoPrefab());
        var audio = Make("Audio", null, typeof(eAudioPlayer));
        Prefab("Prefabs/Audio", audio);
        Prefab("Prefabs/ButtonManager", ButtonManagerPrefab());
        Prefab("Prefabs/Button", ButtonPrefab());
        Prefab("Prefabs/Model", Make("Model", null, typeof(eLoadData)));
        // The four children are found by these names, so FavItem's layout is Image, Frame, Name
        // and Description under one Button.
        var item = Make("FavItem", null, typeof(eFavoriteItem), typeof(Button));
        Make("Image", item.transform, typeof(RawImage));
        Make("Frame", item.transform, typeof(Image));
        Make("Name", item.transform, typeof(Text));
        Make("Description", item.transform, typeof(Text));
        Prefab("Prefabs/FavItem", item);
        // What the server's asset bundles hold: the card's model (a target player with a video
        // inside) and its touch effect.
        var robot = Make("robot", null, typeof(eTargetPlayer));
        // Its video is off until the loader has cached the file and given its path.
        var screen = Plane("screen", robot.transform, new Vector3(0.05f, 1, 0.05f));
        // A disabled behaviour doesn't start until something enables it, so the screen's video
        // stays idle while robot wakes.
        screen.AddComponent<VideoPlaybackBehaviour>().enabled = false;
        // Its sequence: the robot shows itself, then a second later plays the video on its screen.
        var play = new ACTIONDATA.Action { time = 1f };
        // The action calls Play on the screen's eVideoPlayer, which starts the
        // VideoPlaybackBehaviour's player in place from position 0.
        play.monoScript.Add(new ACTIONDATA.MonoScript { gameobject = screen, monos = new MonoBehaviour[] { screen.AddComponent<eVideoPlayer>() }, method = new[] { "Play" } });
        // The list plays once and lasts 2 seconds: the show action comes first, then play at time
        // 1, inside that length.
        robot.GetComponent<eTargetPlayer>().actionList.Add(Sequence(robot, ACTIONDATA.PlayMode.Once, 2f, play));
        // robot and spark are registered under bare names, without Prefabs/, as the contents of an
        // asset bundle rather than of the app.
        Prefab("robot", robot);
        Prefab("spark", TouchEffect());
    }

    // An action list that first shows the player's own renderers, then runs the given actions.
    static ACTIONDATA.ActionList Sequence(GameObject player, ACTIONDATA.PlayMode mode, float length, params ACTIONDATA.Action[] then)
    {
        var show = new ACTIONDATA.Action();
        show.objectEnabled.Add(new ACTIONDATA.ObjectEnabled { objects = player, enabledMode = ACTIONDATA.EnabledMod.Renderer_ON });
        var list = new ACTIONDATA.ActionList { playMode = mode, length = length };
        // Show goes in first, so a list built with no further actions, as LocalTarget's is, only
        // switches the player's renderers on.
        list.action.Add(show);
        list.action.AddRange(then);
        return list;
    }

    static GameObject TouchEffect()
    {
        var spark = Make("spark", null, typeof(MeshRenderer), typeof(ObjectDestroy));
        // A null path makes spark an unregistered prefab. Each target that wants it gets it
        // through a field, as touchPrefab does.
        return Prefab(null, spark);
    }

    // An inactive tip with its text and buttons, each button wired to its handler.
    static GameObject Tip(string name, Transform parent, out Text text, params (string name, UnityEngine.Events.UnityAction click)[] buttons)
    {
        var tip = Make(name, parent);
        text = Make("Text", tip.transform, typeof(Text)).GetComponent<Text>();
        // Each tuple becomes a child with a Button, named by the tuple's first item. Build later
        // finds Cancel by that name.
        foreach (var b in buttons) Make(b.name, tip.transform, typeof(Button)).GetComponent<Button>().onClick.AddListener(b.click);
        // The tip is hidden after its children are made, so they are active themselves and show as
        // soon as the tip is activated.
        tip.SetActive(false);
        return tip;
    }

    static Animator Panel(string name, Transform parent) => Make(name, parent, typeof(Animator)).GetComponent<Animator>();

    /// <summary>Builds the main scene, inactive, then activates it; returns what callers drive.</summary>
    public static Scene Build(string serverAddress, bool cloudData = true, bool exhibition = false)
    {
        Prefabs();
        var s = new Scene();
        var all = new GameObject("Scene");
        // Unity runs no Awake on inactive objects, so no script wakes while the fields below are
        // still unset. all.SetActive(true) at the end wakes them together.
        all.SetActive(false);

        s.camera = Make("Main Camera", all.transform, typeof(Camera), typeof(UnityStandardAssets.ImageEffects.Blur));
        // Host.MainCamera is set before any script wakes, so Camera.main is available to every
        // Awake and to ScreenPoint.
        Host.MainCamera = s.camera.GetComponent<Camera>();
        var canvas = Make("Canvas", all.transform);

        s.appManager = Make("AppManager", all.transform);
        var app = s.appManager.AddComponent<eAppManager>();
        // eAppManager's server address, cloud-data flag and exhibition flag are set before it
        // wakes; by default the data comes from the cloud and exhibition mode is off.
        app._serverAddress = serverAddress;
        app.IsCloudData = cloudData;
        app.IsExhibition = exhibition;
        var version = s.appManager.AddComponent<eVersionUpdate>();
        var ui = s.appManager.AddComponent<eUiManager>();
        s.appManager.AddComponent<eDataSetManager>();
        s.appManager.AddComponent<xml>();
        // Every panel is an Animator on its own child of Canvas; PrintState shows each one's
        // current state.
        ui.menuScreen = Panel("MenuScreen", canvas.transform);
        ui.blackMask = Panel("BlackMask", canvas.transform);
        ui.bottomMenu = Panel("BottomMenu", canvas.transform);
        ui.close = Panel("Close", canvas.transform);
        ui.scanning = Panel("Scanning", canvas.transform);
        ui.collect = Panel("Collect", canvas.transform);
        ui.about = Panel("About", canvas.transform);
        ui.screenshot = Make("ScreenshotButton", canvas.transform, typeof(Button));
        ui.scan = Make("Scan", canvas.transform);
        ui.ctrlRoot = Panel("CtrlRoot", canvas.transform).gameObject;
        var buttons = Make("ModelButtons", ui.ctrlRoot.transform).transform;
        ui.modelPosButton = Make("Pos", buttons, typeof(Button));
        ui.modelPosButton_Push = Make("Pos_Push", buttons, typeof(Button));
        ui.modelRotButton = Make("Rot", buttons, typeof(Button));
        ui.modelRotButton_Push = Make("Rot_Push", buttons, typeof(Button));
        ui.modelScaButton = Make("Sca", buttons, typeof(Button));
        ui.modelScaButton_Push = Make("Sca_Push", buttons, typeof(Button));
        // The tips and the menu button, hidden until the version check or the data-set loader shows them.
        ui.linkTip = Tip("LinkTip", canvas.transform, out ui.linkTipText);
        // Restart and Cancel first hide their own tip; Update hides nothing, so a forced update keeps blocking.
        ui.netErrorTip = Tip("NetErrorTip", canvas.transform, out _, ("Restart", () => { ui.netErrorTip.SetActive(false); version.OnClickRestart(); }));
        ui.canUseTip = Tip("CanUseTip", canvas.transform, out _);
        ui.updateTip = Tip("UpdateTip", canvas.transform, out ui.updateTipText, ("Update", version.OnClickUpdate),
            ("Cancel", () => { ui.updateTip.SetActive(false); version.OnClickCancel(); }));
        // This finds Cancel by the name given in Tip's call above. Renaming it there makes Find
        // return null, and .gameObject then throws.
        ui.updateCancelButton = ui.updateTip.transform.Find("Cancel").gameObject;
        ui.menuButton = Make("MenuButton", canvas.transform, typeof(Button));
        // The menu button starts hidden and stays so until a script shows it.
        ui.menuButton.SetActive(false);

        s.imageTargetManager = Make("ImageTargetManager", all.transform, typeof(eImageTargetManager), typeof(eRecognitionUI),
            typeof(eTouchController), typeof(eTargetController));
        var positions = s.imageTargetManager.AddComponent<eTargetPositionManager>();
        // Each layout gets three anchors as camera children, 0.5 ahead, at x = 0.1 × (i − 1):
        // −0.1, 0 and 0.1 for i = 0, 1 and 2.
        List<GameObject> Anchors(string kind) => Enumerable.Range(0, 3)
            .Select(i => { var a = Make(kind + i, s.camera.transform); a.transform.localPosition = new Vector3(0.1f * (i - 1), 0, 0.5f); return a; }).ToList();
        positions.OverlayVertical = Anchors("Vertical");
        positions.OverlayHorizontal = Anchors("Horizontal");
        positions.OverlayFront = Anchors("Front");

        var shot = Make("AppScreenShot", canvas.transform).AddComponent<AppScreenShot>();
        shot.uiroot = Make("UIRoot", shot.transform, typeof(Image));
        shot.ri = Make("ShareImage", shot.transform, typeof(RawImage)).GetComponent<RawImage>();
        shot.ri.gameObject.SetActive(false);
        // The screenshot component is given the UI manager as its share panel, and sharing is
        // allowed from the start.
        shot.sharePanel = ui;
        shot.bCanShare = true;
        s.webView = Make("WebView", all.transform, typeof(OpenWebView));
        // WebView shares the screenshot's UIRoot, so both work on the same Image object.
        s.webView.GetComponent<OpenWebView>()._uiroot = shot.uiroot;

        var controller = Make("UIController", canvas.transform).AddComponent<UIController>();
        controller.cc = Make("OpenTracking", canvas.transform, typeof(Button));
        controller.ca = Make("CloseTracking", canvas.transform, typeof(Button));
        // Wired as the scene's inspector wires them; tracking starts closed, so CloseTracking starts hidden.
        var targets = s.imageTargetManager.GetComponent<eImageTargetManager>();
        controller.cc.GetComponent<Button>().onClick.AddListener(targets.OnClick_OpenTracking);
        // Close hides itself and shows Open before calling the manager. Open's listener only calls
        // the manager, so nothing here swaps the two buttons back.
        controller.ca.GetComponent<Button>().onClick.AddListener(() => { controller.ca.SetActive(false); controller.cc.SetActive(true); targets.OnClick_CloseTracking(); });
        controller.ca.SetActive(false);
        controller.ri = shot.ri;
        controller.tips = Make("Tips", canvas.transform, typeof(UFKOperatAlpha));
        controller.resultTips = Make("ResultTips", canvas.transform, typeof(UFKOperatAlpha)).GetComponent<UFKOperatAlpha>();
        foreach (var tip in new[] { controller.tips.GetComponent<UFKOperatAlpha>(), controller.resultTips })
        {
            // Both tips fade through a CanvasGroup and hide themselves 1 second after showing.
            tip.alphaSetting = new AlphaSetting { componentType = AlphaSetting.ComponentType.CanvasGroup };
            tip.autoSettings = new AutoHideSettings { autoHide = true, delayTime = 1f };
            tip.GetComponent<CanvasGroup>().alpha = 0f;   // a tip is hidden until shown
            // Each tip is left both transparent and inactive.
            tip.gameObject.SetActive(false);
        }

        Make("Overlay", s.camera.transform, typeof(Change2DOverlay));
        var videoUi = Make("VideoUI", canvas.transform, typeof(VideoPlaybackController));
        var playback = videoUi.GetComponent<VideoPlaybackController>();
        playback.rawimage = Make("FullScreen", videoUi.transform, typeof(RawImage)).GetComponent<RawImage>();
        // Full-screen video is the RawImage's object, hidden until the playback controller shows
        // it.
        playback.mpc_full = playback.rawimage.gameObject;
        playback.mpc_full.SetActive(false);
        var videoRoot = Make("VideoRoot", all.transform, typeof(VideoRoot));
        // VideoRoot's eButtonManager sits on its own child, VideoButtons, which the playback
        // controller reopens through bm.
        videoRoot.GetComponent<VideoRoot>().bm = Make("VideoButtons", videoRoot.transform, typeof(eButtonManager)).GetComponent<eButtonManager>();
        // The 2D video panel: a player the user taps, at the bottom of the view.
        s.mediaPlayer = Plane("MediaPlayer", s.camera.transform, new Vector3(0.01f, 1, 0.005f));
        // The panel is 0.5 ahead of the camera and 0.2 below its centre. Turning −90° about x
        // takes the plane's up, local y (0, 1, 0), to (0, 0, −1), so it faces the camera at the
        // origin.
        s.mediaPlayer.transform.localPosition = new Vector3(0, -0.2f, 0.5f);
        s.mediaPlayer.transform.localRotation = Quaternion.Euler(new Vector3(-90, 0, 0));
        var player = s.mediaPlayer.AddComponent<MediaPlayerCtrl>();
        player.m_strFileName = "file://" + Path.Combine(AppContext.BaseDirectory, "content", "clip.mp4");
        // pasue is the player's pause overlay, hidden at first.
        player.pasue = Make("Pause", s.mediaPlayer.transform);
        player.pasue.SetActive(false);
        Make("UmengAnalytics", all.transform, typeof(UmengAnalytics));

        s.localTarget = LocalTarget(all.transform);
        // Favorites carries its own xml component beside eFavoriteManager, apart from the one on
        // AppManager.
        s.favorites = Make("Favorites", canvas.transform, typeof(xml));
        var favorites = s.favorites.AddComponent<eFavoriteManager>();
        favorites.useSceneTarget = true;
        favorites.uiRoot = Make("FavoriteList", s.favorites.transform);
        // The only favourite at start is the scene's local target, which matches useSceneTarget
        // above.
        favorites.favoriteItems = new List<FavoriteItem> { new FavoriteItem { go = s.localTarget, itemName = "Local", itemDescription = "A picture shipped with the app" } };

        // This wakes everything under Scene at once; prefabs stay asleep because their roots have
        // no parent.
        all.SetActive(true);
        return s;
    }

    // One image target shipped with the app: video, audio, a 3D button, a target player, the
    // model controller and a touch effect.
    static GameObject LocalTarget(Transform parent)
    {
        var go = Make("local", parent, typeof(MeshRenderer));
        // The target is 0.2 by 0.2, so See scales it by Max(0.2, 0.2) = 0.2.
        go.AddComponent<ImageTargetBehaviour>().SetNameAndSize("local", new Vector2(0.2f, 0.2f));
        go.GetComponent<Renderer>().material.mainTexture = new Texture2D(4, 4) { name = "local" };
        // The target carries the same root hierarchy as the Prefabs/root prefab, built again under
        // it.
        Root(go.transform);
        var target = go.AddComponent<eImageTarget>();
        target.targetMode = TARGETDATA.TargetMode.Local;
        target.isShowBackground = true;
        target.playVideo = true;
        target.videoUrl = "file://" + Path.Combine(AppContext.BaseDirectory, "content", "clip.mp4");
        target.playAudio = true;
        // The clip's bytes are read from sound.wav at build time, so the file must be in the
        // content folder or this throws.
        target.audioClip = new AudioClip { name = "sound", data = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "content", "sound.wav")) };
        target.playUi = true;
        var buttons = ButtonManagerPrefab();
        var button = ButtonPrefab();
        // ButtonPrefab returns an inactive root because it has no parent. It is activated before
        // joining the button manager, whose own root stays inactive as a prefab.
        button.SetActive(true);
        button.transform.SetParent(buttons.transform, false);
        // This finds ButtonPlane by the name ButtonPrefab gave it. Its eButton gets the link this
        // target's button opens.
        button.transform.Find("ButtonPlane").GetComponent<eButton>().webUrl = "https://example.com/local";
        target.uiObject = Prefab(null, buttons);
        target.playTargetPlayer = true;
        var player = Make("TargetPlayer", null, typeof(eTargetPlayer), typeof(MeshRenderer));
        // The list loops with a length of 1 second and holds only the show action.
        player.GetComponent<eTargetPlayer>().actionList.Add(Sequence(player, ACTIONDATA.PlayMode.Loop, 1f));
        target.targetPlayerObject = Prefab(null, player);
        target.isController = true;
        target.isTouchEffect = true;
        target.touchPrefab = TouchEffect();
        // The event handler is added last, after eImageTarget and everything it points to are set.
        go.AddComponent<eTrackableEventHandler>();
        return go;
    }

    /// <summary>The camera sees a target: it is placed in front of the camera and tracked.</summary>
    public static bool See(string name)
    {
        // Every trackable with that name is moved; with no match the loop does nothing and
        // SetStatus alone decides the result.
        foreach (var b in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours().Where(b => b.TrackableName == name))
        {
            // Vuforia scales a target by its size; the scripts lay content out with the longer side 1.
            var size = ((ImageTargetBehaviour)b).GetSize();
            // For a target of size (0.2, 0.2) this gives a local scale of (0.2, 0.2, 0.2).
            b.transform.localScale = Vector3.one * Mathf.Max(size.x, size.y);
            // The point is 0.4 straight ahead of the camera, which Build leaves at the origin
            // looking along +z.
            b.transform.position = new Vector3(0, 0, 0.4f);
            // As with MediaPlayer, −90° about x turns the target's local y toward the camera.
            b.transform.rotation = Quaternion.Euler(new Vector3(-90, 0, 0));
        }
        return VuforiaHost.SetStatus(name, TrackableBehaviour.Status.TRACKED);
    }

    /// <summary>
    /// The result of SetStatus is returned, but Main ignores it for lose.
    /// </summary>
    public static bool Lose(string name) => VuforiaHost.SetStatus(name, TrackableBehaviour.Status.NOT_FOUND);

    /// <summary>A one-finger tap: pressed in one frame, lifted in the next.</summary>
    public static void Tap(float x, float y)
    {
        // Each phase lasts one Host.Step, so scripts see Began in one frame and Ended in the next.
        Host.SetTouches(new Touch { position = new Vector2(x, y), phase = TouchPhase.Began });
        Host.Step();
        Host.SetTouches(new Touch { position = new Vector2(x, y), phase = TouchPhase.Ended });
        Host.Step();
    }

    /// <summary>One finger put down at the screen's centre and moved (dx, dy) a frame for n frames.</summary>
    public static void Drag(float dx, float dy, int n)
    {
        // The drag starts at the screen's centre, for example (400, 300) on an 800 by 600 screen.
        var p = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Host.SetTouches(new Touch { position = p, phase = TouchPhase.Began });
        Host.Step();
        for (int i = 0; i < n; i++)
        {
            p = new Vector2(p.x + dx, p.y + dy);
            // Only Moved touches carry a deltaPosition; Began and Ended leave it zero.
            Host.SetTouches(new Touch { position = p, deltaPosition = new Vector2(dx, dy), phase = TouchPhase.Moved });
            Host.Step();
        }
        // Ended is sent at the last position. For drag 10 0 3 from (400, 300), that is (430, 300),
        // after n + 2 frames in all.
        Host.SetTouches(new Touch { position = p, phase = TouchPhase.Ended });
        Host.Step();
    }

    /// <summary>Where a world point shows on the screen (bottom-left origin), for taps.</summary>
    public static Vector2 ScreenPoint(Vector3 world)
    {
        var cam = Camera.main;
        // This puts the point into camera space, where +z is straight ahead.
        var p = Quaternion.Inverse(cam.transform.rotation) * (world - cam.transform.position);
        float tan = Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
        // This is a perspective projection. x/z over tan(fov/2)·aspect runs −1 to 1 across the
        // view and is mapped to 0 to width, and likewise for y. A point on the camera's axis lands
        // at the centre. It holds for points with z > 0.
        return new Vector2((p.x / p.z / (tan * aspect) + 1) / 2 * Screen.width, (p.y / p.z / tan + 1) / 2 * Screen.height);
    }

    /// <summary>The active objects as an indented tree with their components and positions.</summary>
    public static void PrintState(TextWriter o)
    {
        void Print(Transform t, string indent)
        {
            // An inactive object is skipped together with its whole subtree, even active children.
            if (!t.gameObject.activeSelf) return;
            // GetComponents returns the Transform first, and Skip(1) leaves it out. Each other
            // component gets markers for disabled, hidden, player state, playing audio or animator
            // state.
            var parts = t.gameObject.GetComponents<Component>().Skip(1).Select(c => c.GetType().Name
                + (c is Behaviour b && !b.enabled ? "(off)" : "")
                + (c is Renderer r && !r.enabled ? "(hidden)" : "")
                + (c is MediaPlayerCtrl m ? "(" + m.GetCurrentState() + ")" : "")
                + (c is VideoPlaybackBehaviour v ? "(" + v.CurrentState + ")" : "")
                + (c is AudioSource a && a.isPlaying ? "(playing)" : "")
                + (c is Animator an && an.currentState != null ? "(" + an.currentState + ")" : ""));
            // Only objects with a collider get a tap point, which can be typed back as tap X Y.
            var tap = t.gameObject.GetComponent<Collider>() ? " tap " + ScreenPoint(t.position) : "";
            o.WriteLine(indent + t.gameObject.name + " [" + string.Join(", ", parts) + "] " + t.position + tap);
            foreach (Transform child in t) Print(child, indent + "  ");
        }
        // Only root objects start the walk; children are reached through Print.
        foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
            Print(go.transform, "");
        // The phone and persistent folders are listed with file sizes; the data folder is not
        // listed.
        foreach (var root in new[] { Host.PhoneRoot, Host.PersistentDataPath })
            foreach (var f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                o.WriteLine("file " + f + " (" + new FileInfo(f).Length + " bytes)");
    }
}

public static class Program
{
    public static void Main()
    {
        // The same temp folder is used on every run, so the phone's folders carry over between
        // starts.
        string root = Path.Combine(Path.GetTempPath(), "ar-scanner");
        // LayContent must run first. It sets Host's paths and returns the URL that Build gives
        // eAppManager.
        var scene = SceneBuilder.Build(SceneBuilder.LayContent(root));
        // One frame is run before input is read, so the woken scene's scripts have started.
        Host.Step();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Words are split on spaces, and blank lines are skipped without being echoed.
            var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            // F(i) reads word i as an invariant-culture float. A missing or badly formed word
            // throws out of Main.
            float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
            switch (w[0])
            {
                case "wait": Host.Run(F(1)); break;
                // See's result picks the message, and a frame then runs so scripts react to the
                // status.
                case "see": Console.WriteLine(SceneBuilder.See(w[1]) ? "seen " + w[1] : "no tracked target " + w[1]); Host.Step(); break;
                case "lose": SceneBuilder.Lose(w[1]); Host.Step(); break;
                case "tap": SceneBuilder.Tap(F(1), F(2)); break;
                case "drag": SceneBuilder.Drag(F(1), F(2), int.Parse(w[3])); break;
                case "click": Host.Click(F(1), F(2)); Host.Step(); break;
                // Any word after key is ignored; this always presses Escape.
                case "key": Host.PressKey(KeyCode.Escape); Host.Step(); break;
                case "press":
                    var target = GameObject.Find(w[1]);
                    if (target == null) { Console.WriteLine("no object " + w[1]); break; }
                    // The fourth word is tried as a bool, then an int, then passed as a string:
                    // "true" gives true, "3" gives 3, "x" gives "x". With no fourth word the
                    // message is sent with no argument.
                    object arg = w.Length < 4 ? null : bool.TryParse(w[3], out var b) ? b : int.TryParse(w[3], out var n) ? n : (object)w[3];
                    if (arg == null) target.SendMessage(w[2]); else target.SendMessage(w[2], arg);
                    Host.Step();
                    break;
                case "button":
                    var clicked = GameObject.Find(w[1]);
                    // With an index, the button is that child of the named object. An index at or
                    // past childCount gives "no button".
                    if (clicked != null && w.Length > 2) clicked = int.Parse(w[2]) < clicked.transform.childCount ? clicked.transform.GetChild(int.Parse(w[2])).gameObject : null;
                    var button = clicked != null ? clicked.GetComponent<Button>() : null;
                    if (button == null) { Console.WriteLine("no button " + w[1]); break; }
                    Host.ClickButton(button);
                    Host.Step();
                    break;
                case "state": SceneBuilder.PrintState(Console.Out); break;
                case "quit": return;
                default: Console.WriteLine("commands: wait S, see NAME, lose NAME, tap X Y, drag DX DY N, click X Y, press OBJECT METHOD [ARG], button PATH [N], key escape, state, quit"); break;
            }
            // This check runs after every command, so a quit that a script triggers ends Main.
            if (Host.Quitted) { Console.WriteLine("the app quit"); return; }
        }
    }
}
