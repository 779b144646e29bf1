/*
 * Downloads remote files and assembles the content shown on a tracked image target, and also runs
 * the model and product animations shown there. eLoadDataSet and eLoadFavoriteItemImage each fetch
 * one URL with WWW, then store the bytes on disk or hand the parsed result on, and destroy their
 * own GameObject when they succeed. eLoadTargetData fetches a JSON record for a target and copies
 * its settings into eImageTarget. It then starts one eLoadData per asset and tracks them in two
 * parallel lists, indexed by the number each loader is given. Once every entry is reported done,
 * it hides the loading overlay and passes the built players to InitCloudImageTarget.
 * eModelAnimation, eModelShadow, eProducts and eProductsAnimation drive per-frame motion: clip
 * playback, a shadow held at a fixed height, and a staggered fade-in, hold and fade-out of product
 * objects.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using Vuforia;

/// <summary>
/// Downloads one URL and reports to an eDataSetManager under slot ind. A JSON download is parsed
/// and handed over under jsonId; any other download is saved to disk. Either way, success marks the
/// slot done and removes the hosting GameObject.
/// </summary>
public class eLoadDataSet : MonoBehaviour
{
    private eDataSetManager manager;
    private WWW www;
    private int ind;
    private int jsonId;
    private bool isJson = false;
    private bool loading = false;
    void Update()
    {
        if(loading)
        {
            manager.SetDataProgress(ind , www.progress);
        }
    }
    /// <summary>
    /// All fields are set before the coroutine starts, because Load reads isJson, jsonId, ind and
    /// manager after its yield and Update reads manager once loading is true.
    /// </summary>
    public void LoadDataSet(string url , int index , bool json , int jsonindex , eDataSetManager dataSetManager)
    {
        isJson = json;
        jsonId = jsonindex;
        ind = index;
        manager = dataSetManager;
        StartCoroutine(Load(url));
    }
    IEnumerator Load(string url)
    {
        www = new WWW(url);
        loading = true;
        // Suspends until the download finishes, whether it succeeded or failed; the error check
        // below tells the two apart.
        yield return www;
        if(www.error == null)
        {
            if(isJson)
            {
                eDataJsonParser mp = new eDataJsonParser();
                eDataJson md = mp.ParserDataJson(www.text);
                manager.SetDataJson(jsonId , md.Json);
            }
            else
            {
                // The file name is the last URL segment, so a URL ending in /sets/a.dat gives
                // a.dat. With no '/', LastIndexOf gives -1 and the whole URL is used.
                string f = url.Substring(url.LastIndexOf('/') + 1);
                string path;
                // The Windows editor writes to a fixed local folder, and every other platform
                // writes under persistentDataPath/DataSet/. File.Create needs the folder to exist
                // and overwrites any file of the same name.
                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    path = "e:/TestData/DataSet/";
                }
                else
                {
                    path = Application.persistentDataPath + "/DataSet/";
                }
                FileStream fs = File.Create(path + f);
                fs.Write(www.bytes, 0, www.bytes.Length);
                fs.Close();
            }
            // Progress is forced to 1 before the done call, so the manager's last figure is full
            // even if the final Update polled a smaller value.
            manager.SetDataProgress(ind , 1f);
            manager.SetDataProgressDone(ind);
            // This destroys the whole GameObject, not only this component, so the loader should
            // sit on an object of its own.
            Destroy(gameObject);
        }
    }
}

/// <summary>
/// Shows an image on a RawImage, reading it from a local cache when present and downloading and
/// caching it otherwise.
/// </summary>
public class eLoadFavoriteItemImage : MonoBehaviour
{
    private string localFile;
    private WWW imgData;
    private GameObject imgObject;
    public void Load(string url , string localurl , GameObject obj)
    {
        imgObject = obj;
        // The cache path is localurl/DATA/Image/ plus the URL's last segment, so the same remote
        // name always maps to the same local file.
        string imgfile = url.Substring(url.LastIndexOf('/') + 1);
        localFile = localurl + "/DATA/Image/" + imgfile;
        FileInfo localfile = new FileInfo(localFile);
        if(localfile.Exists)
        {
            StartCoroutine(LoadImg("file:///" + localFile , false));
        }
        else
        {
            StartCoroutine(LoadImg(url , true));
        }
    }
    IEnumerator LoadImg(string url , bool save)
    {
        imgData = new WWW(url);
        yield return imgData;
        if(imgData.error == null)
        {
            if(save)
            {
                // localFile was set in Load before the coroutine started. The DATA/Image folder
                // must already exist for File.Create to succeed.
                FileStream fs = File.Create(localFile);
                fs.Write(imgData.bytes , 0 , imgData.bytes.Length);
                fs.Close();
            }

            // The target object may have been destroyed during the download; Unity's null check
            // then skips the texture but still cleans up this loader. The texture goes to the
            // first RawImage found on obj or its children.
            if(imgObject != null)
            {
                imgObject.GetComponentInChildren<RawImage>().texture = imgData.texture;
            }
            Destroy(gameObject);
        }
        else
        {
            // On failure the error is only logged, and this loader's GameObject is left in place.
            Debug.Log(imgData.error);
        }
    }
}

/// <summary>
/// Builds a target's content from its JSON record. Each asset download gets a slot in
/// targetProgress and targetProgressDone, and the overlay text shows the average progress until
/// every slot is done.
/// </summary>
public class eLoadTargetData : MonoBehaviour
{
    private GameObject loadObject;
    private TextMesh loadText;
    private GameObject root;
    private Transform vRoot;
    private Transform aRoot;
    private Transform uRoot;
    private Transform tRoot;
    private string jsonURL;
    private WWW jsonData;
    private eData targetData;
    /// <summary>
    /// isJsonLoad is true while the record downloads, and isTargetLoad while assets download.
    /// isTargetDone is a one-shot signal that Update consumes to finish.
    /// </summary>
    private bool isJsonLoad = false;
    private bool isJsonDone = false;
    private bool isTargetLoad = false;
    private bool isTargetDone = false;
    /// <summary>
    /// Parallel lists with one entry per asset download. An entry's position is the index handed to
    /// its loader and passed back to SetProgress and SetTargetDone.
    /// </summary>
    private List<float> targetProgress;
    private List<bool> targetProgressDone;
    private eImageTarget imageTarget;
    private eAppManager appManager;
    private eVideoPlayer video;
    private eAudioPlayer eaudio;
    private eButtonManager ui;
    private eTargetPlayer targetPlayer;

    /// <summary>
    /// appManager supplies the project path that LoadTarget builds the local video path from.
    /// </summary>
    void Start()
    {
        appManager = FindObjectOfType<eAppManager>();
    }
    void Update()
    {
        if (isJsonLoad)
        {
            Debug.Log(jsonData.progress);
        }
        if (isTargetLoad)
        {
            loadText.text = GetLoadProgress();
        }
        // Finishing happens here, not in SetTargetDone, so it runs once on the frame loop. The
        // flag is cleared first so it cannot fire twice. Destroy(this) removes only this
        // component, and because isTargetLoad is already false, OnDestroy leaves the players in
        // place.
        if (isTargetDone)
        {
            isTargetDone = false;
            loadObject.SetActive(false);
            imageTarget.InitCloudImageTarget(video, eaudio, ui, targetPlayer);
            Debug.Log("Target Done");
            Destroy(this);
        }
    }
    // A loader dropped before its target is done takes the players it has built with it.
    void OnDestroy()
    {
        if (isTargetLoad)
        {
            if (video != null) Destroy(video.gameObject);
            if (eaudio != null) Destroy(eaudio.gameObject);
            if (ui != null) Destroy(ui.gameObject);
            if (targetPlayer != null) Destroy(targetPlayer.gameObject);
        }
    }
    /// <summary>
    /// Must be called before anything else, since it sets imageTarget and the child roots that
    /// LoadTarget uses. The named child paths must exist under this transform, or Find returns null
    /// and the chained calls throw.
    /// </summary>
    public void InitLoadData(string json, eImageTarget e)
    {
        imageTarget = e;
        loadObject = transform.Find("root/Loading").gameObject;
        loadText = loadObject.transform.Find ("msg").gameObject.GetComponent<TextMesh>();
        root = transform.Find("root").gameObject;
        vRoot = transform.Find("root/pos/rotation/videoRoot").transform;
        aRoot = transform.Find("root/pos/rotation/audioRoot").transform;
        uRoot = transform.Find("root/pos/rotation/uiRoot").transform;
        tRoot = transform.Find("root/pos/rotation/targetAniRoot").transform;
        jsonURL = json;
        loadObject.SetActive(true);
        StartCoroutine(LoadJson());
    }
    public void SetTargetPlayer(eTargetPlayer tarplayer)
    {
        targetPlayer = tarplayer;
    }
    /// <summary>
    /// i must be an index already handed out by LoadTarget; any other value makes the list indexer
    /// throw.
    /// </summary>
    public void SetProgress(int i, float f)
    {
        targetProgress[i] = f;
    }
    /// <summary>
    /// IsLoadDone stays false while isTargetLoad is false. A completion reported while LoadTarget
    /// is still registering downloads only marks its entry.
    /// </summary>
    public void SetTargetDone(int i)
    {
        targetProgressDone[i] = true;
        if (IsLoadDone())
        {
            isTargetLoad = false;
            isTargetDone = true;
        }
        Debug.Log("LoadDone : >>>>>" + targetProgressDone.Count + " <<<< " + isTargetDone);
    }
    /// <summary>
    /// Each download first appends one entry to both lists and then takes Count - 1 as its index.
    /// The order of the blocks below therefore fixes the indices: with no Android touch effect, a
    /// texture and a video get 0 and 1.
    /// </summary>
    private void LoadTarget()
    {
        if (targetData != null)
        {
            targetProgress = new List<float>();
            targetProgressDone = new List<bool>();
            imageTarget.targetName = targetData.Title;
            imageTarget.targetTexture = targetData.TargetTexture;
            imageTarget.lostTrackingTime = targetData.LostTracking;
            imageTarget.tar2DPosition = targetData.Target2DPosition;
            // Codes 0 and 1 map to the two poses; any other code leaves tarPose as it was. The 2D
            // mode codes 0 to 2 below work the same way.
            if (targetData.TargetPose == 0)
            {
                imageTarget.tarPose = TARGETDATA.TargetPose.Stay;
            }
            else if (targetData.TargetPose == 1)
            {
                imageTarget.tarPose = TARGETDATA.TargetPose.Stood;
            }
            if (targetData.Target2DMode == 0)
            {
                imageTarget.tar2DMode = TARGETDATA.Target2DMode.Vertical;
            }
            else if (targetData.Target2DMode == 1)
            {
                imageTarget.tar2DMode = TARGETDATA.Target2DMode.Horizonta;
            }
            else if (targetData.Target2DMode == 2)
            {
                imageTarget.tar2DMode = TARGETDATA.Target2DMode.Front;
            }
            // Any nonzero value counts as true, here and for ShowBackground.
            if (targetData.IsController == 0)
            {
                imageTarget.isController = false;
            }
            else
            {
                imageTarget.isController = true;
            }
            if (targetData.ShowBackground == 0)
            {
                imageTarget.isShowBackground = false;
            }
            else
            {
                imageTarget.isShowBackground = true;
            }
            // Normalises the target size so its longer side is 1. A 0.2 by 0.1 target gives sx = 1
            // and sy = 0.5, and positions and sizes below are scaled by these.
            Vector2 scale = GetComponent<ImageTargetBehaviour>().GetSize();
            float sx = 0f;
            float sy = 0f;
            if (scale.x > scale.y)
            {
                sx = 1f;
                sy = scale.y / scale.x;
            }
            else
            {
                sx = scale.x / scale.y;
                sy = 1f;
            }
            GameObject bg = transform.Find("root/Background").gameObject;
            // The background's x and z scales follow the target's aspect, while y stays at 0.1.
            bg.transform.localScale = new Vector3(sx * 0.1f, 0.1f, sy * 0.1f);
            // Touch settings are applied only on Android; on other platforms the touch flags on
            // imageTarget are left untouched.
            if (Application.platform == RuntimePlatform.Android)
            {
                if (!targetData.TouchAndroidEffect.Equals("none"))
                {
                    imageTarget.isTouchEffect = true;
                    // Here 0 maps to true and 1 to false, the reverse of the flags above; other
                    // codes leave the flag unchanged. The same holds for the two surface flags.
                    if (targetData.TouchMulti == 0)
                    {
                        imageTarget.isTouchMulti = true;
                    }
                    else if (targetData.TouchMulti == 1)
                    {
                        imageTarget.isTouchMulti = false;
                    }
                    if (targetData.TouchInSurface == 0)
                    {
                        imageTarget.isTouchSurface = true;
                    }
                    else if (targetData.TouchInSurface == 1)
                    {
                        imageTarget.isTouchSurface = false;
                    }
                    if (targetData.TouchOnSurface == 0)
                    {
                        imageTarget.isOnSurface = true;
                    }
                    else if (targetData.TouchOnSurface == 1)
                    {
                        imageTarget.isOnSurface = false;
                    }
                    targetProgress.Add(0);
                    targetProgressDone.Add(false);
                    // The touch loader goes on this GameObject itself, unlike the other assets,
                    // whose loaders sit on their own objects.
                    gameObject.AddComponent<eLoadData>();
                    GetComponent<eLoadData>().Load(TARGETDATA.TargetLoadType.TOUCH, targetData.TouchAndroidEffect, targetProgress.Count - 1, this);
                }
                else
                {
                    imageTarget.isTouchEffect = false;
                    imageTarget.isTouchMulti = false;
                    imageTarget.isTouchSurface = false;
                    imageTarget.isOnSurface = false;
                }
            }
            // The string none marks a field with no asset, so that asset gets no slot and no
            // loader.
            if (!targetData.TargetTexture.Equals("none"))
            {
                targetProgress.Add(0);
                targetProgressDone.Add(false);
                bg.AddComponent<eLoadData>();
                bg.GetComponent<eLoadData>().Load(TARGETDATA.TargetLoadType.TEXTURE, targetData.TargetTexture, targetProgress.Count - 1, this);
            }
            if (!targetData.Video.Equals("none"))
            {
                targetProgress.Add(0);
                targetProgressDone.Add(false);
                // Maps 0 to 1 record coordinates onto a centred span of one side length. With sx =
                // 1, VideoPosX = 0.5 gives x = 0 and VideoPosX = 0.25 gives x = -0.25.
                vRoot.transform.localPosition = new Vector3((0.5f - targetData.VideoPosX) * -sx, 0f, (0.5f - targetData.VideoPosY) * -sy);
                // The scale is uniform and based on sx only, so the video's own aspect comes from
                // the prefab, not from the target.
                vRoot.transform.localScale = new Vector3(targetData.VideoSize * sx, targetData.VideoSize * sx, targetData.VideoSize * sx);
                imageTarget.playVideo = true;
                GameObject videoTemp = Instantiate(Resources.Load("Prefabs/Video")) as GameObject;
                // Renderers and colliders are switched off, and playback is disabled just below.
                // The video stays hidden and inert until InitCloudImageTarget takes over.
                RendererObject(videoTemp, false);
                // Playback reads a local file: the project path plus DATA/Video/ plus the URL's
                // last segment, so a URL ending in /v/clip.mp4 plays clip.mp4 from that folder.
                videoTemp.GetComponent<VideoPlaybackBehaviour>().m_path = "file:///" + appManager.GetProbjectPath () + "/DATA/Video/" + targetData.Video.Substring(targetData.Video.LastIndexOf('/') + 1);
                videoTemp.GetComponent<VideoPlaybackBehaviour>().enabled = false;
                // Kept in a field so that InitCloudImageTarget receives it and OnDestroy can
                // remove it if loading is abandoned.
                video = videoTemp.GetComponent<eVideoPlayer>();
                videoTemp.transform.parent = vRoot;
                videoTemp.transform.localPosition = new Vector3(0f, 0f, 0f);
                videoTemp.transform.localRotation = Quaternion.identity;
                videoTemp.AddComponent<eLoadData>();
                videoTemp.GetComponent<eLoadData>().Load(TARGETDATA.TargetLoadType.VIDEO, targetData.Video, targetProgress.Count - 1, this);
            }
            else
            {
                imageTarget.playVideo = false;
            }
            if (!targetData.Audio.Equals("none"))
            {
                targetProgress.Add(0);
                targetProgressDone.Add(false);
                imageTarget.playAudio = true;
                GameObject audioTemp = Instantiate(Resources.Load("Prefabs/Audio")) as GameObject;
                eaudio = audioTemp.GetComponent<eAudioPlayer>();
                audioTemp.transform.parent = aRoot;
                audioTemp.transform.localPosition = new Vector3(0f, 0f, 0f);
                audioTemp.AddComponent<eLoadData>();
                audioTemp.GetComponent<eLoadData>().Load(TARGETDATA.TargetLoadType.AUDIO, targetData.Audio, targetProgress.Count - 1, this);
            }
            else
            {
                imageTarget.playAudio = false;
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                if (!targetData.AndroidModel.Equals("none"))
                {
                    targetProgress.Add(0);
                    targetProgressDone.Add(false);
                    imageTarget.playTargetPlayer = true;
                    // Unlike the other assets, the Model prefab must already carry an eLoadData,
                    // since it is fetched with GetComponent rather than added.
                    GameObject modelTemp = Instantiate(Resources.Load("Prefabs/Model")) as GameObject;
                    modelTemp.transform.parent = tRoot.transform;
                    modelTemp.GetComponent<eLoadData>().Load(TARGETDATA.TargetLoadType.MODEL, targetData.AndroidModel, targetProgress.Count - 1, this);
                    if (!targetData.InsideVideo.Equals("none"))
                    {
                        // The inside video gets its own slot, numbered right after the model's,
                        // and is loaded through the same eLoadData as the model.
                        targetProgress.Add(0);
                        targetProgressDone.Add(false);
                        modelTemp.GetComponent<eLoadData>().LoadInsideVideo(targetData.InsideVideo, targetProgress.Count - 1);
                    }
                }
                else
                {
                    imageTarget.playTargetPlayer = false;
                }
            }
            if(targetData.Button.Length > 0)
            {
                imageTarget.playUi = true;
                GameObject bm = Instantiate(Resources.Load("Prefabs/ButtonManager")) as GameObject;
                bm.transform.parent = uRoot;
                bm.transform.localPosition = new Vector3(0f,0f,0f);
                bm.transform.localRotation = Quaternion.identity;
                bm.transform.localScale = new Vector3(1f , 1f , 1f);
                ui = bm.GetComponent<eButtonManager>();
                // ButtonPosX, ButtonPosY, ButtonWidth, ButtonHeight and ButtonLink are read at the
                // same index as Button, so each must be at least as long as Button. Every button
                // gets its own progress slot.
                for(int i = 0 ; i < targetData.Button.Length ; i++)
                {
                    targetProgress.Add(0);
                    targetProgressDone.Add(false);
                    GameObject buttonTemp = Instantiate(Resources.Load("Prefabs/Button")) as GameObject;
                    buttonTemp.transform.parent = bm.transform;
                    buttonTemp.transform.localRotation = Quaternion.identity;
                    // Uses the same centred mapping as the video. Width and height are fractions
                    // of the target's sides, times 0.1.
                    buttonTemp.transform.localPosition = new Vector3((0.5f - targetData.ButtonPosX[i]) * -sx , 0 , (0.5f-targetData.ButtonPosY[i]) * -sy);
                    buttonTemp.transform.Find("ButtonPlane").transform.localScale = new Vector3(targetData.ButtonWidth[i] * sx * 0.1f , 0.1f , targetData.ButtonHeight[i] * sy * 0.1f);
                    buttonTemp.transform.Find("ButtonPlane").transform.GetComponent<eButton>().webUrl = targetData.ButtonLink[i];
                    buttonTemp.transform.Find("ButtonPlane").gameObject.AddComponent<eLoadData>();
                    buttonTemp.transform.Find("ButtonPlane").gameObject.GetComponent<eLoadData>().Load(TARGETDATA.TargetLoadType.BUTTON , targetData.Button[i] , targetProgress.Count - 1 , this);
                    // The button is registered with the manager only after its transform, link and
                    // loader are set.
                    ui.InitCloudButton(buttonTemp);
                }
            }
            else
            {
                imageTarget.playUi = false;
            }
            Debug.Log("TargetURL : >>> " + targetProgress.Count);
        }
    }
    
    private IEnumerator LoadJson()
    {
        jsonData = new WWW(jsonURL);
        isJsonLoad = true;
        isJsonDone = false;
        yield return jsonData;
        // A parsed record leads into LoadTarget, which registers every download before the
        // completion check that follows it.
        if (jsonData.error == null)
        {
            eDataParser mp = new eDataParser();
            targetData = mp.ParserTargetData(jsonData.text);
            isJsonLoad = false;
            isJsonDone = true;
            LoadTarget();
            Debug.Log("Json is DonwLoad Done");
            // Set only after LoadTarget has registered all downloads, so GetLoadProgress averages
            // over the full list. A download done inside LoadTarget (a cached video) could not
            // complete the target, so it completes here when every entry is already done.
            isTargetLoad = true;
            isTargetDone = IsLoadDone();
            isTargetLoad = !isTargetDone;
        }
        else
        {
            // No record: the overlay goes and the target is closed, as its close button does.
            loadObject.SetActive(false);
            imageTarget.CloseTarget();
        }
    }
    /// <summary>
    /// True only when isTargetLoad is set and no entry is still false. With an empty list it
    /// returns true, so a record with no assets completes right away in LoadJson.
    /// </summary>
    private bool IsLoadDone()
    {
        if (isTargetLoad)
        {
            for (int i = 0; i < targetProgressDone.Count; i++)
            {
                if (!targetProgressDone[i])
                {
                    return false;
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Averages the entries and truncates to a whole percent: 1.0, 0.5 and 0.0 sum to 1.5, and 1.5
    /// / 3 * 100 gives "50". Update calls this only while isTargetLoad is true, which an empty list
    /// never leaves set, so the division by zero does not arise there.
    /// </summary>
    private string GetLoadProgress()
    {
        float sum = 0;
        for (int i = 0; i < targetProgress.Count; i++)
        {
            sum += targetProgress[i];
        }
        return ((int)(sum / targetProgress.Count * 100f)).ToString();
    }
    private void RendererObject(GameObject r, bool e)
    {
        // Passing true includes inactive children, so components on disabled objects are switched
        // as well.
        Renderer[] re = r.GetComponentsInChildren<Renderer>(true);
        Collider[] ce = r.GetComponentsInChildren<Collider>(true);
        foreach (var rec in re)
        {
            rec.enabled = e;
        }
        foreach (var cec in ce)
        {
            cec.enabled = e;
        }
    }
}

/// <summary>
/// Plays the named clips of animationClip on animationObject's Animation component. currentIndex
/// records the last clip started by Play or PlayBack, and Pause and Continue act on that clip; it
/// starts at 0.
/// </summary>
public class eModelAnimation : MonoBehaviour
{
    public GameObject animationObject;
    public AnimationClip[] animationClip;
    private int currentIndex;
    public void Play(int index)
    {
        if (animationObject != null && animationClip.Length > index)
        {
            currentIndex = index;
            // Stop ends every playing clip, and speed and time are then reset so a clip left
            // paused or reversed restarts forward from its start.
            animationObject.GetComponent<Animation>().Stop();
            animationObject.GetComponent<Animation>()[animationClip[index].name].speed = 1f;
            animationObject.GetComponent<Animation>()[animationClip[index].name].time = 0f;
            animationObject.GetComponent<Animation>().Play(animationClip[index].name);
        }
    }
    public void Pause()
    {
        // A clip paused by setting its speed to 0 still counts as playing, which is why Continue
        // can find it and restore speed 1.
        if (animationObject.GetComponent<Animation>().IsPlaying(animationClip[currentIndex].name))
        {
            animationObject.GetComponent<Animation>()[animationClip[currentIndex].name].speed = 0f;
        }
    }
    public void Continue()
    {
        if (animationObject.GetComponent<Animation>().IsPlaying(animationClip[currentIndex].name))
        {
            animationObject.GetComponent<Animation>()[animationClip[currentIndex].name].speed = 1f;
        }
    }
    public void PlayBack(int index)
    {
        if (animationObject != null && animationClip.Length > index)
        {
            currentIndex = index;
            // Negative speed with time set to the clip's length plays it from its end back to its
            // start.
            animationObject.GetComponent<Animation>()[animationClip[index].name].speed = -1f;
            animationObject.GetComponent<Animation>()[animationClip[index].name].time = animationClip[index].length;
            animationObject.GetComponent<Animation>().Play(animationClip[index].name);
        }
    }
}
/// <summary>
/// Holds this object at its starting local height while it tracks followTransform's position in the
/// parent's space, for example a shadow under a moving model.
/// </summary>
public class eModelShadow : MonoBehaviour
{
    public Transform followTransform;
    private Vector3 pos;
    private float y;
    private GameObject shadowHelp;
    void Start()
    {
        // An empty helper under the same parent converts followTransform's world position into
        // parent-local coordinates through its localPosition.
        shadowHelp = new GameObject();
        shadowHelp.transform.parent = transform.parent;
        shadowHelp.transform.rotation = transform.rotation;
        pos = transform.localPosition;
        y = pos.y;
    }
    void Update()
    {
        if (followTransform != null)
        {
            shadowHelp.transform.position = followTransform.position;
            pos = shadowHelp.transform.localPosition;
            // Only y is replaced by the stored height. When followTransform is null, the last
            // computed position is reapplied each frame.
            pos.y = y;
        }
        transform.localPosition = pos;
    }
}

/// <summary>
/// Moves one product from the in point to the show point while it fades in, holds it for outtime
/// seconds, and then moves it to the out point while it fades out.
/// </summary>
public class eProducts : MonoBehaviour
{
    private bool mIsIn;
    private bool mIsOut;
    private float speed;
    private float outtime;
    private float inLength;
    private float outLength;
    private GameObject inPosition;
    private GameObject showPosition;
    private GameObject outPosition;
    private Renderer[] productsRender;
    private Color productsColor;
    public void InitProducts(GameObject pos1 , GameObject pos2 , GameObject pos3 , float sp , float ot)
    {
        mIsIn = false;
        mIsOut = false;
        productsRender = gameObject.GetComponentsInChildren<Renderer>();
        // The colour comes from the first renderer's material, and every renderer gets that colour
        // with only alpha changed. At least one Renderer is needed under this object.
        productsColor = productsRender[0].material.color;
        productsColor.a = 0;
        foreach (var product in productsRender)
        {
            product.material.color = productsColor;
        }
        inPosition = pos1;
        showPosition = pos2;
        outPosition = pos3;
        speed = sp;
        outtime = ot;
        // These distances set the fade scale: alpha follows how much of the path remains.
        inLength = Vector3.Distance(inPosition.transform.localPosition , showPosition.transform.localPosition);
        outLength = Vector3.Distance(showPosition.transform.localPosition , outPosition.transform.localPosition);
    }
    public void Play()
    {
        productsColor.a = 0;
        foreach(var product in productsRender)
        {
            product.material.color = productsColor;
            transform.localPosition = inPosition.transform.localPosition;
            transform.localRotation = inPosition.transform.localRotation;
        }
        mIsIn = true;
    }
    private IEnumerator PlayToOut()
    {
        yield return new WaitForSeconds(outtime);
        mIsOut = true;
    }
	void Update ()
    {
        if(mIsIn)
        {
            // Lerp with deltaTime * speed closes a fixed fraction of the remaining gap each frame,
            // so motion slows near the target. The phase ends by snapping once the gap is under
            // 0.025 units.
            transform.localPosition = Vector3.Lerp(transform.localPosition, showPosition.transform.localPosition, Time.deltaTime * speed);
            transform.localRotation = Quaternion.Slerp(transform.localRotation, showPosition.transform.localRotation, Time.deltaTime * speed);
            float d = Vector3.Distance(transform.localPosition , showPosition.transform.localPosition);
            // Alpha starts at 0 at the in point and rises as the gap shrinks. With inLength 1 and
            // d 0.4, alpha is 0.6.
            productsColor.a = 1.0f - d / inLength;
            foreach(var product in productsRender)
            {
                product.material.color = productsColor;
            }
            if(d < 0.025f)
            {
                mIsIn = false;
                transform.localPosition = showPosition.transform.localPosition;
                transform.localRotation = showPosition.transform.localRotation;
                productsColor.a = 1f;
                foreach (var product in productsRender)
                {
                    product.material.color = productsColor;
                }
                // The hold before moving out is timed by the coroutine, which sets mIsOut after
                // outtime seconds.
                StartCoroutine(PlayToOut());
            }
        }
        if(mIsOut)
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, outPosition.transform.localPosition, Time.deltaTime * speed);
            transform.localRotation = Quaternion.Slerp(transform.localRotation, outPosition.transform.localRotation, Time.deltaTime * speed);
            float d = Vector3.Distance(transform.localPosition, outPosition.transform.localPosition);
            // At the start of this phase d equals outLength, so alpha is 1, and it falls toward 0
            // as the product nears the out point.
            productsColor.a = d / outLength;
            foreach (var product in productsRender)
            {
                product.material.color = productsColor;
            }
            if (d < 0.025f)
            {
                mIsOut = false;
                transform.localPosition = outPosition.transform.localPosition;
                transform.localRotation = outPosition.transform.localRotation;
                productsColor.a = 0f;
                foreach (var product in productsRender)
                {
                    product.material.color = productsColor;
                }
            }
        }
	}
}
/// <summary>
/// Starts its products one after another from the begin, show and end children. Each product is
/// revealed and played inTime seconds after the previous one.
/// </summary>
public class eProductsAnimation : MonoBehaviour
{
    public float inTime;
    public float outTime;
    public float showSpeed;
    public eProducts[] productsObject;
    private GameObject beginPosition;
    private GameObject showPosition;
    private GameObject endPosition;
    private bool mIsPlay;
    void Start()
    {
        // Child objects named begin, show and end must exist, since they are the shared path
        // points for every product.
        beginPosition = transform.Find("begin").gameObject;
        showPosition = transform.Find("show").gameObject;
        endPosition = transform.Find("end").gameObject;
        for (int i = 0; i < productsObject.Length; i++)
        {
            productsObject[i].InitProducts(beginPosition, showPosition, endPosition, showSpeed,outTime);
            // Products stay hidden, with renderers and colliders off, until Show reveals them.
            EnabledObject(productsObject[i].gameObject , false);
        }
        mIsPlay = false;
    }
    public void Play()
    {
        // mIsPlay blocks a new sequence until the last wait ends. With 3 products and inTime 2,
        // they start at 0, 2 and 4 seconds, and Play is accepted again after 6 seconds.
        if (!mIsPlay)
        {
            StartCoroutine(Show());
        }
    }
    private IEnumerator Show()
    {
        mIsPlay = true;
        for (int i = 0; i < productsObject.Length; i++)
        {
            EnabledObject(productsObject[i].gameObject , true);
            productsObject[i].Play();
            yield return new WaitForSeconds(inTime);
        }
        mIsPlay = false;
    }
    private void EnabledObject(GameObject r, bool e)
    {
        // Passing true includes inactive children, so the whole product is hidden or shown.
        Renderer[] re = r.GetComponentsInChildren<Renderer>(true);
        Collider[] ce = r.GetComponentsInChildren<Collider>(true);
        foreach (var rec in re)
        {
            rec.enabled = e;
        }
        foreach (var cec in ce)
        {
            cec.enabled = e;
        }
    }
}
