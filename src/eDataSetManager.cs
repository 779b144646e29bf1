/*
 * Downloads and activates Vuforia image-target data sets listed in a remote JSON description.
 * LoadDataSet fetches and parses that description, while Start loads the saved user.xml record of
 * data sets already held. Once both are ready, Update calls LoadData, which starts one
 * eLoadDataSet loader per download; the loaders report back through SetDataJson, SetDataProgress
 * and SetDataProgressDone. When every loader has finished, the record is saved, and
 * ActivateDataSet loads each stored data set into the object tracker, gives each of its trackables
 * content components and a JSON link, and hands over to the app start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Vuforia;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using static DATASET;


public class eDataSetManager : MonoBehaviour
{
    public eDataSetManager()
    {
    }

    private void Start()
    {
        // In the Windows editor, files go under the project's Assets folder.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            this.dataSetPath = Application.dataPath + "/";
        }
        else
        {
            // On other platforms the files go in a DataSet folder under persistent data, which is
            // created below if missing.
            this.dataSetPath = Application.persistentDataPath + "/DataSet/";
        }

        this.userDataPath = this.dataSetPath + "user.xml";
        DirectoryInfo dir = new DirectoryInfo(this.dataSetPath);
        if (!dir.Exists)
        {
            dir.Create();
        }

        this._xml = base.GetComponent<xml>();
        FileInfo updateFile = new FileInfo(this.userDataPath);
        // With no saved record, userData stays null and LoadData treats every listed data set as
        // new.
        if (updateFile.Exists)
        {
            this.userData = (this._xml.Load(this.userDataPath, typeof(DATASET.DATA)) as DATASET.DATA);
        }

        // Set even when no record was found, so only the JSON download holds back LoadData.
        this.userDataDone = true;
    }

    private void Update()
    {
        // LoadData clears both flags first, so it runs once per pair of loads rather than on every
        // frame.
        if (this.userDataDone && this.userJsonDone)//Json解析完毕并且UserXML解析完毕
        {
            this.LoadData();//加载数据文件
        }
        // loadData stays true until every loader is done, and the percentage is recomputed each
        // frame.
        if (this.loadData)//是否开始加载数据文件
        {
            this.uiManager.OnShowLinkTipText("正在更新数据-" + this.GetProgress() + "%");
        }
        if (this.loadDone)
        {
            // ActivateDataSet clears loadDone before its first yield, so this starts it only once.
            base.StartCoroutine(this.ActivateDataSet());
        }
    }

    /// <summary>
    /// Stores the content JSON links for node i, which AttachContentToTrackables later hands out
    /// one per trackable.
    /// </summary>
    public void SetDataJson(int i, List<string> j)
    {
        this.userData.node[i].json = j;
    }

    /// <summary>
    /// i is the progress slot a loader was given, not a node index. GetProgress treats val as a
    /// fraction, averaging the slots and scaling by 100.
    /// </summary>
    public void SetDataProgress(int i, float val)
    {
        this.dataProgress[i] = val;
    }

    /// <summary>
    /// Each loader reports its slot here. The call that completes the set saves user.xml, with the
    /// new versions and JSON links, before activation begins.
    /// </summary>
    public void SetDataProgressDone(int i)
    {
        this.dataProgressDone[i] = true;
        this.loadDone = this.GetDataLoadDone();
        if (this.loadDone)
        {
            this.loadData = false;
            this._xml.Save(this.userDataPath, this.userData, typeof(DATASET.DATA));
        }
    }

    /// <summary>
    /// Stores the version updater and UI manager used later, then fetches the description at url.
    /// uiManager is set only here, and Update and LoadJson use it.
    /// </summary>
    public void LoadDataSet(string url, eVersionUpdate u, eUiManager m)
    {
        this.eUpdate = u;
        this.uiManager = m;
        base.StartCoroutine(this.LoadJson(url));
    }

    /// <summary>
    /// Returns false while no download is running, so loadDone cannot become true from stale flags.
    /// </summary>
    private bool GetDataLoadDone()
    {
        if (this.loadData)
        {
            for (int i = 0; i < this.dataProgressDone.Count; i++)
            {
                if (!this.dataProgressDone[i])
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Queues loads for data sets that are new or whose listed ver is above the stored one, and
    /// leaves current ones untouched. Each queued data set takes one slot for its content JSON and,
    /// in the loop at the end, two more for its xml and dat files. Two new data sets therefore make
    /// six slots, and each slot counts as a sixth of the bar.
    /// </summary>
    private void LoadData()
    {
        this.userDataDone = false;
        this.userJsonDone = false;
        this.dataUrl = new List<string>();
        this.dataProgress = new List<float>();
        this.dataProgressDone = new List<bool>();
        if (this.userData == null)
        {
            this.userData = new DATASET.DATA();
            this.userData.node = new List<DATASET.Node>();
            for (int i = 0; i < this.dataset.xml.Length; i++)
            {
                this.dataProgress.Add(0f);
                this.dataProgressDone.Add(false);
                // The data set name is the text after the last '/', so a URL ending in
                // /targets.xml gives targets.xml, which ActivateDataSet later looks for under
                // dataSetPath.
                string dname = (this.dataset.xml[i]).Substring(this.dataset.xml[i].LastIndexOf('/') + 1);
                DATASET.Node node = new DATASET.Node();
                node.dataset = dname;
                node.ver = this.dataset.ver[i];
                node.json = new List<string>();
                this.userData.node.Add(node);
                this.dataUrl.Add(this.dataset.xml[i]); //数据文件xml
                this.dataUrl.Add(this.dataset.data[i]); //数据文件dat
                GameObject lo = new GameObject();
                lo.AddComponent<eLoadDataSet>();
                // The loader gets the index of the slot just added, true to mark a JSON load, and
                // the node index that SetDataJson should fill.
                lo.GetComponent<eLoadDataSet>().LoadDataSet(this.dataset.json[i], this.dataProgress.Count - 1, true, i, this);
            }
        }
        else
        {
            for (int j = 0; j < this.dataset.xml.Length; j++)
            {
                string dname = (this.dataset.xml[j]).Substring(this.dataset.xml[j].LastIndexOf('/') + 1);
                int nver = this.dataset.ver[j];
                // Matches by name against the saved record; -1 means this data set has not been
                // downloaded before.
                int u = this.GetUserDataNode(dname);
                if (u == -1)
                {
                    this.dataProgress.Add(0f);
                    this.dataProgressDone.Add(false);
                    DATASET.Node node = new DATASET.Node();
                    node.dataset = dname;
                    node.ver = nver;
                    node.json = new List<string>();
                    this.userData.node.Add(node);
                    this.dataUrl.Add(this.dataset.xml[j]); //数据文件xml
                    this.dataUrl.Add(this.dataset.data[j]); //数据文件dat
                    GameObject lo = new GameObject();
                    lo.AddComponent<eLoadDataSet>();
                    lo.GetComponent<eLoadDataSet>().LoadDataSet(this.dataset.json[j], this.dataProgress.Count - 1, true, this.userData.node.Count - 1, this);
                }
                else
                {
                    int ver = this.userData.node[u].ver;
                    if (ver < nver)
                    {
                        this.dataProgress.Add(0f);
                        this.dataProgressDone.Add(false);
                        // The stored version is raised before the download completes, and it is
                        // saved only once all loaders report done.
                        this.userData.node[u].ver = nver;
                        this.dataUrl.Add(this.dataset.xml[j]); //数据文件xml
                        this.dataUrl.Add(this.dataset.data[j]); //数据文件dat
                        GameObject lo = new GameObject();
                        lo.AddComponent<eLoadDataSet>();
                        lo.GetComponent<eLoadDataSet>().LoadDataSet(this.dataset.json[j], this.dataProgress.Count - 1, true, u, this);
                    }
                }
            }
        }
        if (this.dataUrl.Count > 0)
        {
            for (int k = 0; k < this.dataUrl.Count; k++)
            {
                this.dataProgress.Add(0f);
                this.dataProgressDone.Add(false);
                GameObject lo = new GameObject();
                lo.AddComponent<eLoadDataSet>();
                // File loads pass false and node 0.
                lo.GetComponent<eLoadDataSet>().LoadDataSet(this.dataUrl[k], this.dataProgress.Count - 1, false, 0, this);
            }
            this.loadData = true;
        }
        else
        {
            // With nothing to download, Update goes straight to ActivateDataSet.
            this.loadDone = true;
        }
    }

    private int GetProgress()
    {
        float p = 0f;
        for (int i = 0; i < this.dataProgress.Count; i++)
        {
            p += this.dataProgress[i];
        }
        // Average of all slots as a whole percent: three slots at 1, 0.5 and 0 give 50. The value
        // is shown only while loadData is true, and LoadData sets that only after adding slots, so
        // the count is not zero here.
        return (int)((p / this.dataProgress.Count) * 100f);
    }

    private IEnumerator LoadJson(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        // On a request error the link tip gives way to the network tip, whose Restart checks again.
        if (www.error == null)
        {
            eDataSetParser parser = new eDataSetParser();
            // Once the description is parsed, Update runs LoadData on its next frame if user.xml
            // is also done.
            this.dataset = parser.ParserDataSet(www.text);
            this.userJsonDone = true;
        }
        else
        {
            this.uiManager.OnShowLinkTip(false);
            this.uiManager.OnShowNetErrorTip(true);
        }
    }

    private IEnumerator ActivateDataSet()
    {
        this.uiManager.OnShowLinkTipText("-正在初始化数据-");
        this.loadDone = false;
        yield return new WaitForSeconds(1f);
        // The tracker is stopped while data sets are created and activated, then restarted. Data
        // sets whose files are missing under dataSetPath are skipped.
        ObjectTracker imageTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        imageTracker.Stop();
        for (int i = 0; i < this.userData.node.Count; i++)
        {
            if (DataSet.Exists(this.dataSetPath + this.userData.node[i].dataset, VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
            {
                DataSet dataSet = imageTracker.CreateDataSet();
                dataSet.Load(this.dataSetPath + this.userData.node[i].dataset, VuforiaUnity.StorageType.STORAGE_ABSOLUTE);
                // Content is attached before activation, so each trackable already has its
                // components when tracking resumes.
                this.AttachContentToTrackables(dataSet, i);
                imageTracker.ActivateDataSet(dataSet);
            }
        }
        imageTracker.Start();
        this.uiManager.OnShowLinkTip(false);
        base.StartCoroutine(this.eUpdate.StarApp());
        base.StartCoroutine(this.StarApp());
    }

    /// <summary>
    /// Walks every trackable behaviour known to the state manager and sets up only those contained
    /// in dataSet. The nth matching trackable takes node i's nth JSON link, so the node's json list
    /// needs an entry for each matching trackable, in enumeration order.
    /// </summary>
    private void AttachContentToTrackables(DataSet dataSet, int i)
    {
        int count = 0;
        IEnumerable<TrackableBehaviour> behaviourList = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();
        foreach (TrackableBehaviour behaviour in behaviourList)
        {
            if (dataSet.Contains(behaviour.Trackable))
            {
                GameObject container = behaviour.gameObject;
                container.name = behaviour.TrackableName;
                container.AddComponent<TurnOffBehaviour>();

                // Each trackable gets its own copy of the Prefabs/root resource, reset to the
                // container's local origin, as the parent for content.
                GameObject root = Instantiate(Resources.Load("Prefabs/root")) as GameObject;
                root.name = "root";
                root.transform.parent = container.transform;
                root.transform.localPosition = new Vector3(0f, 0f, 0f);
                root.transform.localRotation = Quaternion.identity;
                root.transform.localScale = new Vector3(1f, 1f, 1f);

                container.AddComponent<eImageTarget>();
                container.GetComponent<eImageTarget>().targetMode = TARGETDATA.TargetMode.Json;
                container.GetComponent<eImageTarget>().jsonUrl = this.userData.node[i].json[count];
                container.AddComponent<eTrackableEventHandler>();
                behaviour.gameObject.active = true;
                count++;
            }
        }
    }

    /// <summary>
    /// Linear search by exact name that returns the first match.
    /// </summary>
    private int GetUserDataNode(string name)
    {
        for (int i = 0; i < this.userData.node.Count; i++)
        {
            if (this.userData.node[i].dataset.Equals(name))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Started by ActivateDataSet beside the one on eVersionUpdate, which starts recognition.
    /// </summary>
    private IEnumerator StarApp()
    {
        // Hides the update tip, then shows the menu button half a second later.
        this.uiManager.OnShowUpdateTip(false, false, string.Empty, string.Empty, string.Empty);
        yield return new WaitForSeconds(0.5f);
        this.uiManager.OnMenuButton(true);
    }

    // xml
    private eDataSet dataset;

    /// <summary>
    /// Saved record of downloaded data sets with their versions and JSON links; null until it is
    /// loaded or built.
    /// </summary>
    private DATASET.DATA userData;

    private string userDataPath;

    private string dataSetPath;

    private xml _xml;

    /// <summary>
    /// xml and dat URLs queued by LoadData, two per data set.
    /// </summary>
    private List<string> dataUrl;

    /// <summary>
    /// One fraction per loader slot, averaged by GetProgress.
    /// </summary>
    private List<float> dataProgress;

    private List<bool> dataProgressDone;

    /// <summary>
    /// Set by Start and LoadJson; when both are true, Update triggers LoadData.
    /// </summary>
    private bool userDataDone;

    private bool userJsonDone;

    /// <summary>
    /// True while downloads run; loadDone is raised once every slot is done.
    /// </summary>
    private bool loadData;

    private bool loadDone;

    // Version update
    private eVersionUpdate eUpdate;

    // MessageBox
    private eUiManager uiManager;
}
