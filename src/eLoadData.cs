/*
 * Downloads or reads one asset for a target and applies it to the object it sits on: a texture,
 * button image, audio clip, video, touch prefab or a 3D model from an asset bundle. Load picks a
 * folder under the project path by type. An existing file is read from disk, and otherwise the URL
 * is fetched and the bytes are saved there for the next run. Progress and completion go to the
 * eLoadTargetData loader by index, with Update forwarding progress each frame. Models finish in
 * Update, which, after LoadInsideVideo, also waits for that video file before reporting both
 * indexes done.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
// 데이터 다운로더, 로드완료 후 타겟 생성.
public class eLoadData : MonoBehaviour {
	
	/// <summary>
	/// Chooses the folder in Load and the apply step in LoadData; every Load call replaces the
	/// default.
	/// </summary>
	private TARGETDATA.TargetLoadType type = TARGETDATA.TargetLoadType.TEXTURE;
	
	/// <summary>
	/// The index.
	/// </summary>
	private int index;					//타겟을 어레이에 인덱스
	private string path;
	
	private WWW targetData;				//다운로드 데이터
	
	private bool _isSave;				//로컬에 저장할 것인지 체크.
	private bool _isLoading;			//데이터 로딩 상태.
	private bool _isLoaddone;			//데이터 Instance 생성 상태.
	
	private eLoadTargetData loadTarget;	//로더

	private eAppManager appManager;
	
	//----------------------------------------  video load
	private string insideVideoPath;
	private int insideVideoIndex;
	private WWW insideVideo;
	private bool _isLoadInsideVideo;
	private bool _isLoaddoneInsideVideo;
	/// <summary>
	/// Makes model completion in Update wait for the inside video as well.
	/// </summary>
	private bool useInside = false;
	/// <summary>
	/// Set by the MODEL branch of LoadData; Update needs it before passing the video path on.
	/// </summary>
	private GameObject model;
	//--------------------------------------------------
	void Update () {
		if(_isLoading){
			//진행율 로딩
			loadTarget.SetProgress (index, targetData.progress);
		}
		if(_isLoadInsideVideo){
			loadTarget.SetProgress (insideVideoIndex, insideVideo.progress);
		}
		// Models finish here and not in LoadData so an inside video still downloading can be
		// waited for; without useInside the model index is reported done at once.
		if(_isLoaddone && type == TARGETDATA.TargetLoadType.MODEL){
			if(useInside){
				if( _isLoaddoneInsideVideo && model != null){
					if(model.GetComponentInChildren<VideoPlaybackBehaviour>() != null){
					
						model.GetComponentInChildren<VideoPlaybackBehaviour>().m_path = "file:///"+insideVideoPath;
						Debug.Log("Set Video URL : file:///"+insideVideoPath);
						model.GetComponentInChildren<VideoPlaybackBehaviour>().enabled = true;
					}
					loadTarget.SetTargetDone (insideVideoIndex);
					loadTarget.SetTargetDone (index);
					
					
					// Removes the whole game object, where the non-model paths remove only this
					// component.
					Destroy(this.gameObject);
				}
			}else{
				loadTarget.SetTargetDone (index);
				Destroy(this.gameObject);
			}
			
		}
	}
	
	/// <summary>
	/// Uses appManager and loadTarget, so Load must run first. The name is what follows the last
	/// slash, so a URL ending in /v/a.mp4 gives a.mp4. A file already on disk counts as finished at
	/// full progress.
	/// </summary>
	public void LoadInsideVideo( string url, int i){
		useInside = true;
		_isLoadInsideVideo = false;
		_isLoaddoneInsideVideo = false;
		insideVideoIndex = i;
		string insideVideoName = url.Substring(url.LastIndexOf('/') + 1);
		insideVideoPath = appManager.GetProbjectPath() + "/DATA/Video/"+insideVideoName;
		
		FileInfo file = new FileInfo(insideVideoPath);
		
		if(file.Exists){
			loadTarget.SetProgress (insideVideoIndex, 1f);
			_isLoadInsideVideo = false;
			_isLoaddoneInsideVideo = true;
		}else{
			StartCoroutine(StartLoadInsideVideo(url));
		}
		
	}
	
	/// <summary>
	/// Writes the whole download to the video folder before setting the done flag that Update waits
	/// for.
	/// </summary>
	private IEnumerator StartLoadInsideVideo(string url){
		Debug.Log(url);
		insideVideo = new WWW (url);
		_isLoadInsideVideo = true;
		_isLoaddoneInsideVideo = false;
		yield return insideVideo;
		
		if (insideVideo.error == null)
        {
			_isLoadInsideVideo = false;
            FileStream fs = File.Create (insideVideoPath);
            fs.Write (insideVideo.bytes, 0, insideVideo.bytes.Length);
            fs.Close ();
			_isLoaddoneInsideVideo = true;
        }
        else
        {
			Debug.Log ("TargetPlayer Inside Video Load Error : "+insideVideo.error);
        }
	}
	
	/// <summary>
	/// Resets the flags and picks a folder by type: TOUCH and MODEL share the model folder, and
	/// TEXTURE and BUTTON share the image folder. The name comes after the last slash, so two URLs
	/// ending in the same name share one cached file.
	/// </summary>
	public void Load(TARGETDATA.TargetLoadType t, string url, int i, eLoadTargetData tar){

		appManager = FindObjectOfType<eAppManager>();
		
		_isSave = false;
		_isLoading = false;
		_isLoaddone = false;
		
		loadTarget = tar;
		
		type = t;
		index = i;

		Debug.Log("URL :::::::::::: "+url);
		string fileName = url.Substring(url.LastIndexOf('/') + 1);

        switch (type) {
		case TARGETDATA.TargetLoadType.TOUCH:
			path = appManager.GetProbjectPath()+"/DATA/Model/"+fileName;
			break;
		case TARGETDATA.TargetLoadType.TEXTURE:
				path = appManager.GetProbjectPath() + "/DATA/Image/" + fileName;
			break;
		case TARGETDATA.TargetLoadType.VIDEO:
				path = appManager.GetProbjectPath() + "/DATA/Video/" + fileName;
			break;
		case TARGETDATA.TargetLoadType.AUDIO:
				path = appManager.GetProbjectPath() + "/DATA/Audio/" + fileName;
			break;
		case TARGETDATA.TargetLoadType.BUTTON:
				path = appManager.GetProbjectPath() + "/DATA/Image/" + fileName;
			break;
		case TARGETDATA.TargetLoadType.MODEL:
				path = appManager.GetProbjectPath() + "/DATA/Model/" + fileName;
			break;
		}
		
		FileInfo file = new FileInfo(path);
		
		// 로컬에 파일이 있으면.
		if(file.Exists){
			_isSave = false;
			
			//비디오는 로컬에서 Vuforia없이 로드해야함.
			if(type == TARGETDATA.TargetLoadType.VIDEO){
				// A cached video needs no download: the player is enabled, progress is set to 1
				// and the index is reported done at once.
				GetComponent<VideoPlaybackBehaviour>().enabled = true;
				loadTarget.SetProgress (index, 1f);
				loadTarget.SetTargetDone (index);
                Destroy(this);
			}else{
				// Cached files still go through LoadData as file URLs so they take the same apply
				// path, and _isSave is false so nothing is rewritten.
				StartCoroutine(LoadData ("file:///"+path));
			}
		}else{
			_isSave = true;
			StartCoroutine(LoadData (url));
		}
		
		
	
	}
	
	/// <summary>
	/// Fetches the URL, saves the bytes when they came from the network, then applies them by type.
	/// Types other than models report done and remove this component here, while models wait for
	/// Update.
	/// </summary>
	private IEnumerator LoadData(string url){
		
		targetData = new WWW (url);
		
		_isLoading = true;
		_isLoaddone = false;
		
        yield return targetData;	//데이터 다운로드.

        if (targetData.error == null)
        {
        	//자원 로드 끝.
        	_isLoading = false;
			
        	if(_isSave){
                FileStream fs = File.Create (path);
                fs.Write (targetData.bytes, 0, targetData.bytes.Length);
                fs.Close ();
        	}
	
        	switch (type) {
			case TARGETDATA.TargetLoadType.TOUCH:
			// The touch prefab is loaded, not instantiated; Unload(false) frees the bundle but
			// keeps the loaded prefab usable.
			string touchname = targetData.assetBundle.mainAsset.name;
			GameObject touchmodel = targetData.assetBundle.LoadAsset(touchname, typeof(GameObject)) as GameObject;
				//3d 모델링 파일일 때,
				yield return touchmodel;
				GetComponent<eImageTarget>().touchPrefab = touchmodel;
				targetData.assetBundle.Unload(false);
				break;
			case TARGETDATA.TargetLoadType.TEXTURE:
				//텍스쳐일 때
				gameObject.GetComponent<Renderer>().material.mainTexture = targetData.texture;
				break;
				
			case TARGETDATA.TargetLoadType.VIDEO:
				//비디오는 로컬에서 Vuforia없이 로드해야함.
               GetComponent<VideoPlaybackBehaviour>().enabled = true;
				break;
				
			// Audio starts playing as soon as its clip is set.
			case TARGETDATA.TargetLoadType.AUDIO:
				//사운드일 때
				gameObject.GetComponent<eAudioPlayer>().SetClip(targetData.audioClip);
				gameObject.GetComponent<eAudioPlayer>().Play();
				break;
				
			case TARGETDATA.TargetLoadType.BUTTON:
				gameObject.GetComponent<Renderer>().material.mainTexture = targetData.texture;
				break;
				
			case TARGETDATA.TargetLoadType.MODEL:
				string name = targetData.assetBundle.mainAsset.name;
				Debug.Log("model:"+name);
			GameObject modeltemp =  targetData.assetBundle.LoadAsset(name, typeof(GameObject)) as GameObject;
				//3d 모델링 파일일 때,
				yield return modeltemp;
				// The model is instantiated, registered as target player and parented beside this
				// object with zero position, identity rotation and unit scale.
				model = (GameObject)Instantiate(modeltemp);

				loadTarget.SetTargetPlayer(model.GetComponent<eTargetPlayer>());
				targetData.assetBundle.Unload(false);
				
				model.transform.parent = this.transform.parent;
				model.transform.localPosition = new Vector3( 0f, 0f, 0f );
				model.transform.localRotation = Quaternion.identity;
				model.transform.localScale = new Vector3(1f,1f,1f);
				
				break;
        	}
		
			if(type == TARGETDATA.TargetLoadType.MODEL){
				_isLoaddone = true;
			}else{
				loadTarget.SetTargetDone (index);
				Destroy(this);
			}
			
        }
        else
        {
			// On error, progress updates stop and nothing is applied or saved.
			Debug.Log ("Target Data Load Error :" + url);
			Debug.Log ("Target Data Load Error :" + targetData.error);
			_isLoading = false;
        }
		// Dispose runs in both cases, after the data has been saved and applied.
		targetData.Dispose();
	}
}
