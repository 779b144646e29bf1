/*
 * Takes a full-screen screenshot with the UI hidden, then either previews it for sharing or saves
 * it as a PNG. Start creates the Android Java helper and passes it this object's name. ReturePath
 * receives a folder path and builds _androidPath, which SaveImageOnDisk needs on Android.
 * OnScreenShot hides the button UI and runs the ScreenShot coroutine. That coroutine hides uiroot
 * and child Images, waits two frames, and reads the screen into _screenshot before restoring the
 * UI. A save starts a two-second tip timer that Update counts down.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.IO;



public class AppScreenShot : MonoBehaviour {
	public GameObject uiroot;

	public GameObject uiTip;
	public RawImage ri;
	public eButtonManager ebm;
	
	public static AndroidJavaClass PathJavaClass;
	string _androidPath;
	string _fileName;
	SavedIOSPhotosAlbum _iosAlbum;
	bool _screenShotDone;
	float _tipTime;
	Rect _screenShotButtonRect;
	Rect _tipRect;
	string _tipMsg;
	OpenWebView webView;

	eAppManager  appManager;
	Texture2D _screenshot;
	public eUiManager sharePanel;
	public bool bCanShare;
	void Start () 
	{
		webView = FindObjectOfType<OpenWebView>();
		appManager = FindObjectOfType<eAppManager>();

		if(Application.platform == RuntimePlatform.Android){
			PathJavaClass =new AndroidJavaClass("com.t.getsdpath.GetSdPath");
			PathJavaClass.CallStatic("GetDCIMPath",gameObject.name);
		}
		// The component is added only when none is attached; if one already exists, _iosAlbum
		// stays null.
		if( _iosAlbum == null && gameObject.GetComponent<SavedIOSPhotosAlbum>() == null ){
			gameObject.AddComponent<SavedIOSPhotosAlbum>();
			_iosAlbum = gameObject.GetComponent<SavedIOSPhotosAlbum>();
		}
		// Square button, one eighth of the screen width, in the bottom-right corner. At 1080 px
		// wide this is 135 px, placed at x = 945.
		float width = Screen.width * ( 1.0f / 8.0f );
		_screenShotButtonRect = new Rect( Screen.width - width,
		                                 Screen.height - width,
		                                 width,
		                                 width );
		// Tip box is half the screen width and a quarter of that tall, starting a quarter in from
		// the left. At 1080 px wide it is 540 × 135 at x = 270.
		_tipRect = new Rect( Screen.width * 0.25f,
		                    Screen.height * 0.5f,
		                    Screen.width * 0.5f,
		                    Screen.width * 0.5f * 0.25f );
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( _screenShotDone )
		{
			_tipTime += Time.deltaTime;
			if( _tipTime >= 2.0f )
			{
				_screenShotDone = false;
			}
		}
	}
	
	void OnGUI()
	{

	}
	public void OnScreenShot()
	{
	
		// The inspector value is overwritten on every call. showUI is turned back on only by
		// ShowUI.
		ebm = FindObjectOfType<eButtonManager> ();

		if (ebm) {
			ebm.showUI=false;
		}
		StartCoroutine( ScreenShot() );
	}
	IEnumerator ScreenShot()
	{
	
		if(uiroot != null)
		{
			uiroot.SetActive(false);
			Image[] images = gameObject.GetComponentsInChildren<Image>();
			foreach(Image i in images)
			{
				i.enabled = false;
			}
		}
	

		// Two end-of-frame waits let a frame render with uiroot inactive before ReadPixels copies
		// the screen.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		// The leading slash lets the name be appended directly to _androidPath.
		_fileName="/" + GetFileName();
		int width = Screen.width;
		int height = Screen.height;
		// The last shot is released before the next one is taken.
		if (_screenshot) Destroy(_screenshot);
		_screenshot = new Texture2D(width,height,TextureFormat.RGB24,false);
		_screenshot.ReadPixels(new Rect(0,0,width,height),0,0);
		_screenshot.Apply();
	
	// With sharing on, the shot is only previewed and nothing is written. Otherwise it is saved at
	// once and ctrlRoot is shown.
	if (bCanShare) { 
			ri.texture = _screenshot;
			ri.gameObject.SetActive(true);
		}
	else { 
			SaveImageOnDisk();
			FindObjectOfType<eUiManager>().ctrlRoot.SetActive(true);
		}




		if(uiroot != null)
		{
			uiroot.SetActive(true);
			Image[] images = gameObject.GetComponentsInChildren<Image>();
			foreach(Image i in images)
			{
				i.enabled = true;
			}
		
		}
	}
	public void  ShowUI()
	{
		ebm.showUI=true;
	}
	public void SaveImageOnDisk()
	{
		if (!_screenshot)
			return;

		byte[] bytes = _screenshot.EncodeToPNG ();


		if (Application.platform == RuntimePlatform.Android) {
				
			
			_tipMsg="已保存到: " + _androidPath + _fileName;
			// On Android the PNG is written into the folder that ReturePath prepared. RefreshAlbum
			// then receives the full path of the file.
			FileStream fileOne = new FileStream ( _androidPath + _fileName,FileMode.Create);
			fileOne.Write (bytes, 0, bytes.Length);
			fileOne.Close ();
			
			PathJavaClass.CallStatic("RefreshAlbum",_androidPath + _fileName);

		
		} 
		
		if (Application.platform == RuntimePlatform.WindowsEditor) {
			// In the Windows editor, every save overwrites the same test.png under the data path.
			FileStream fileTwo = new FileStream (Application.dataPath + "/test.png", FileMode.Create);
			fileTwo.Write (bytes, 0, bytes.Length);
			fileTwo.Close ();
		}

		
		// Restarts the two-second window that Update clears.
		_tipTime = 0.0f;
		_screenShotDone = true;

		UIController.GetUiController.OnSaveResultTips ();
	}

	string GetFileName()
	{
		string fileName = appManager._probjectName +"_ScreenShot";
		string curTime = System.DateTime.Now.ToString();
		// Only '/', space and ':' are replaced by '_'. Other separators from the current culture's
		// date format stay in the name.
		string[] timeSplit = curTime.Split(new char[] { '/' , ' ' , ':' } );
		for(int i=0; i < timeSplit.Length; ++i)
		{
			fileName = fileName + "_" + timeSplit[i];
		}
		fileName += ".png";
		return fileName;
	}

	void ReturePath(string path)
	{

		// An empty path falls back to persistentDataPath. Either way the project name becomes a
		// subfolder, created if it is missing.
		if (path != string.Empty) {
			_androidPath = path + "/" + appManager._probjectName;
				
		} else {
			_androidPath = Application.persistentDataPath + "/" + appManager._probjectName;
		}

		DirectoryInfo dir = new DirectoryInfo ( _androidPath + "/");
		if (!dir.Exists) // 如果不存在
		{
			dir.Create(); // 创建该文件夹
						
		}
					
			
		
	}
}
