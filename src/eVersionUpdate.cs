using UnityEngine;
using System.Collections;

/// <summary>
/// Checks the server at startup and decides between update prompt, cloud data load or starting
/// recognition.
/// </summary>
public class eVersionUpdate : MonoBehaviour {

	//需要更新的数据
	private eService serviceData;

	private eAppManager appManager ;
	private eUiManager uiManager;
	private eImageTargetManager itManager;

	void Start () {
		appManager = GetComponent<eAppManager>();
		uiManager = GetComponent<eUiManager>();
		itManager = FindObjectOfType<eImageTargetManager>();
		CheckAppVersion();
	}
	public void OnClickRestart(){
		CheckAppVersion();
	}
	public void OnClickUpdate(){
		if(serviceData!=null)
		Application.OpenURL(serviceData.AppURL);
	}
	public void OnClickCancel(){
		GoOn();
	}

	// Goes on as an app with no update to take: loads the cloud data set, or starts recognition.
	void GoOn()
	{
		//云端 数据更新
		if(appManager.IsCloudData)
		{
			//显示 更新状态
			uiManager.OnShowLinkTipText("正在更新数据-请稍后");
			// After loading the data set, eDataSetManager gets this component so
			// recognition can be started once loading ends.
			uiManager.OnShowLinkTip(true);
			//加载 数据
			GetComponent<eDataSetManager>().LoadDataSet(serviceData.DataSet,this,uiManager);
		}
		else {
			//本应用 无须更新
			StartCoroutine(StarApp());
		}
	}

	void CheckAppVersion()
	{
        //检查当前网络状
        //1. 无网络 
		if(Application.internetReachability==NetworkReachability.NotReachable)
		{	
			Debug.Log("Net Error");
			// Apps using cloud data cannot run offline, so they stop at the network error tip;
			// others start anyway.
			if(appManager.IsCloudData){
                //无网络链接 显示提示 （不使用云端数据的APP 不显示提示）
				uiManager.OnShowNetErrorTip(true);
			}
			else{
				StartCoroutine(StarApp());
			}
		}
        //2. 有网络
        else{
            Debug.Log ("Link Servis...");
            //检测更新
            StartCoroutine(LoadJson(appManager._serverAddress));
		}
		
	}

    
    IEnumerator LoadJson(string url)
    {
        //创建 www 对象
        WWW www = new WWW(url);
        //www开始下载 text 字符串
        yield return www;
        //检查 www 对象是否链接服务器成功
        if(www.error==null){

            //处理 解析 JSON
            eServiceParser p = new eServiceParser();
            // Assumes the parser returns an object; a null result would throw on CanUse.
            serviceData = p.ParserServiceData(www.text);

            //是否可以使用
            if(serviceData.CanUse)
			{
                //本地应用  小于 服务器应用 提示更新
                if(appManager._currentVersion < serviceData.Version)
				{
				    //显示更新提示
					uiManager.OnShowUpdateTip(true,
					                          serviceData.ForcedToUpdate,
					                          appManager._currentVersion.ToString(),
					                          serviceData.Version.ToString (),
					                          serviceData.AppInfo);
				}
				else {
					GoOn();
				}
                
			}
			else{
                //提示 服务器 应用不可以使用
				uiManager.OnShowCanUseTip(true);
			}
        }
        else{
            // A request error is met as no network is: the network tip (Restart checks again) for
            // cloud data, else recognition starts.
            Debug.Log("Link Servis Error...Jump... " + www.error);
            if(appManager.IsCloudData){
                uiManager.OnShowNetErrorTip(true);
            }
            else{
                StartCoroutine(StarApp());
            }
        }
        www.Dispose();
    }

    //开始应用
	public IEnumerator StarApp()
	{
        //等待0.5秒
        yield return new WaitForSeconds(0.5f);
        //开始识别
        itManager.OneRecognition(true);
    }
}
