/*
 * Drives the content attached to one tracked image. It shows video, audio, UI and target-player
 * children when the image is found, either building them itself in Local mode or receiving them
 * through InitCloudImageTarget in Json mode. It moves the shared root between scene, screen and
 * favorite placements, and tears everything down on close or after a lost-tracking timeout in
 * exhibition mode. The tracking callbacks send most work through the scene's eImageTargetManager,
 * which owns the controller, touch effect and UI. The flags mHasBeenFound, mTargetFound, m3DMode
 * and mLostTracking carry state between the callbacks, Update and DestroyTargetObject, and
 * DestroyTargetObject resets them so the next find rebuilds the content.
 */
using UnityEngine;
using System.Collections;

public class eImageTarget : MonoBehaviour {

	/// <summary>
	/// Selects which branch of OnTrackingFound runs: Json adds an eLoadTargetData loader, while
	/// Local builds the content from the fields below.
	/// </summary>
	public TARGETDATA.TargetMode targetMode;

	//json
	public string jsonUrl = string.Empty;
	
	//Texture Load
	public string targetName = "IxvaLinTarget";
	public string targetTexture;

	public bool isController;
	
	public bool isTouchEffect;
	public bool isTouchMulti;
	public bool isTouchSurface;
	public bool isOnSurface;
	public GameObject touchPrefab;
	
	/// <summary>
	/// tarPose, tar2DMode and tar2DPosition are passed on as plain ints to the target controller
	/// and the position manager, which decide what the values mean.
	/// </summary>
	public TARGETDATA.TargetPose tarPose;
	public TARGETDATA.Target2DMode tar2DMode;
	public int tar2DPosition;
	
	//배경사용
	public bool isShowBackground;
	
	//Video
	public bool playVideo;
	
	public string videoUrl;
	
	//Audio
	public bool playAudio;
	public AudioClip audioClip; 
	
	//Ui
	public bool playUi;
	public GameObject uiObject;
	
	//TargetPlayer
	public bool playTargetPlayer;
	public GameObject targetPlayerObject;
	/// <summary>
	/// Passed to eTargetPlayer.Play after the half-second delay in PlayTargetObject.
	/// </summary>
	public int targetPlayerIndex;
	
	/// <summary>
	/// The child named root is what the position manager moves between placements, and Update reads
	/// its local position.
	/// </summary>
	private GameObject root;
	/// <summary>
	/// Parents for instantiated content, each under root/pos/rotation, so the X scale set by
	/// SetTargetDirection mirrors all four.
	/// </summary>
	private Transform vRoot;
	private Transform aRoot;
	private Transform uRoot;
	private Transform tRoot;
	
	/// <summary>
	/// Content for the current find; DestroyTargetObject destroys their game objects and nulls
	/// these, and PlayTargetObject skips any that are null.
	/// </summary>
	private eVideoPlayer video;
	private eAudioPlayer eaudio;
	private eButtonManager ui;
	private eTargetPlayer targetPlayer; //타겟 플레이어
	
	// 상태 변수 
	private eAppManager appManager;
	private eImageTargetManager imageTargetManager;
	
    /// <summary>
    /// Set when playback starts and cleared by DestroyTargetObject; it keeps PlayTargetObject from
    /// starting twice and gates the lost timer and the close button in OnTrackingLost.
    /// </summary>
    private bool mHasBeenFound = false;
    private bool mLostTracking = false;
    /// <summary>
    /// Reset to zero on each loss in exhibition mode and advanced by Update only while
    /// mHasBeenFound and mLostTracking both hold.
    /// </summary>
    private float mSecondsSinceLost = 0.0f;
	/// <summary>
	/// Makes loading or local building happen once per find cycle until DestroyTargetObject clears
	/// it.
	/// </summary>
	private bool mTargetFound = false;
	/// <summary>
	/// True while content sits on the tracked image; Update hides the background only in that
	/// state.
	/// </summary>
	private bool m3DMode = false;
	/// <summary>
	/// Records whether the last find came from the favorite list, which picks the close path in
	/// CloseTarget.
	/// </summary>
	private bool mFavoriteTarget = false;
	
	/// <summary>
	/// Update compares before adding, so at 2 seconds and 60 fps the content is destroyed a little
	/// over 120 frames after the loss.
	/// </summary>
	public float lostTrackingTime = 2.0f;
	
	// GUI Skin
	private GUISkin gui;
	
	private Renderer backgroundRender;
	
	/// <summary>
	/// Caches the managers and child transforms the other methods use, so the object must have
	/// root, root/Background and the four children under root/pos/rotation.
	/// </summary>
	void Awake(){
		mTargetFound = false;
		appManager = FindObjectOfType<eAppManager>();
		imageTargetManager = FindObjectOfType<eImageTargetManager>();
		GameObject backgroundObj = transform.Find("root/Background").gameObject;
		backgroundRender = backgroundObj.GetComponent<Renderer>();
		
		//배경 크기 타겟 크기에 맞게 설정
		if(isShowBackground){
			Vuforia.ImageTargetBehaviour targetObj = GetComponent<Vuforia.ImageTargetBehaviour>();
			Vector2 objSize = targetObj.GetSize();
			float size_x = 0f;
			float size_z = 0f;
			// Fits the background to the image aspect with the longer side at 0.1: a 200 by 100
			// target gives 0.1 by 0.05, and a 100 by 200 one gives 0.05 by 0.1.
			if(objSize.x > objSize.y){
				size_x = 0.1f;
				size_z = (objSize.y / objSize.x) * 0.1f;
			}else{
				size_x = (objSize.x / objSize.y) * 0.1f;
				size_z = 0.1f;
			}
			backgroundObj.transform.localScale = new Vector3(size_x, 0.1f, size_z);
			// Copies this object's own texture onto the background, so the image itself appears
			// behind screen-mode content.
			backgroundRender.material.mainTexture = transform.GetComponent<Renderer>().material.mainTexture;
		}
		// The background starts hidden; only the favorite and lost-tracking paths turn it on.
		backgroundRender.enabled=false;
		root = transform.Find("root").gameObject;
		vRoot = transform.Find("root/pos/rotation/videoRoot").transform;
		aRoot = transform.Find("root/pos/rotation/audioRoot").transform;
		uRoot = transform.Find("root/pos/rotation/uiRoot").transform;
		tRoot = transform.Find("root/pos/rotation/targetAniRoot").transform;
		
		gui = (GUISkin)Resources.Load("GUI/ImagerTargetGUI");
	}
	
	void OnGUI() {

	}
	
	/// <summary>
	/// DestroyTargetObject clears mLostTracking and mHasBeenFound, so the timeout fires once and
	/// the timer then stops.
	/// </summary>
	void Update(){
		if(appManager.IsExhibition){
			if(mHasBeenFound && mLostTracking){
				if (mSecondsSinceLost > lostTrackingTime) {
					DestroyTargetObject ();
				}
				mSecondsSinceLost += Time.deltaTime;
			}
		}
		
		// Hides the background again once root is back within 0.01 of its local origin while in
		// scene mode.
		if(isShowBackground && (mHasBeenFound && m3DMode) && ( Vector3.Distance(root.transform.localPosition, new Vector3(0f,0f,0f)) < 0.01f)){
			backgroundRender.enabled=false;
		}
	}
	
	/// <summary>
	/// Takes content built elsewhere for a Json target, sets up the touch effect and the
	/// controller, and starts playback once per find. For a favorite it also switches to screen
	/// mode with the background and close button.
	/// </summary>
	public void InitCloudImageTarget(eVideoPlayer v, eAudioPlayer a, eButtonManager u, eTargetPlayer t){
		video = v;
		eaudio = a;
		ui = u;
		targetPlayer = t;
		
		//터치이펙트
		if(isTouchEffect && touchPrefab != null){
			imageTargetManager.OnInitTouchEffectController(touchPrefab, isTouchMulti, isTouchSurface, isOnSurface);				//터치이펙트
		}
		
		//타겟컨트롤
		if(isController){
			imageTargetManager.OnTargetControllerEnabled( true );
			Transform posT = transform.Find ("root/pos").transform;
			Transform rotateT = transform.Find ("root/pos/rotation").transform;
			imageTargetManager.OnInitTargetController(posT, rotateT, (int)tarPose, (int)tar2DMode);
			imageTargetManager.OnImageTargetControllerUI(true);
		}

		// The flag is set before the coroutine starts, so a second call during the same find does
		// not play again.
		if (!mHasBeenFound) {
			mHasBeenFound = true;
			StartCoroutine(PlayTargetObject());
		}
		
		//즐겨찾기 모드
		if(mFavoriteTarget){
			if(isShowBackground) {
				m3DMode = false;
				backgroundRender.enabled=true;
			}
			if(isController){
				imageTargetManager.OnTargetControllerEnabledScreenMode( true );
			}
			imageTargetManager.OnImageTargetCloseButtonUI(true);
		}
	}

	/// <summary>
	/// fav is true when the target is opened from the favorite list. Both modes register as the
	/// current target, load or build once per find, place root for favorite or scene mode and clear
	/// the lost flag.
	/// </summary>
	public void OnTrackingFound(bool fav) {
		//이미지 타겟 상태 갱신
		imageTargetManager.OnSetCurrentTarget(this);
		
		if(targetMode == TARGETDATA.TargetMode.Json){
			mFavoriteTarget = fav;
			if(!mTargetFound){
				mTargetFound = true;
				//서버에서 json 파일을 로드한다.
				if(gameObject.GetComponent<eLoadTargetData>() != null){
					Destroy(gameObject.GetComponent<eLoadTargetData>());
				}
				// The new loader is the one AddComponent returns: the old one stays on the object
				// until the frame ends.
				gameObject.AddComponent<eLoadTargetData>().InitLoadData(jsonUrl, this);
			}
		
			// For Json favorites the background and controller switch happens in
			// InitCloudImageTarget, which reads the mFavoriteTarget set above.
			if(fav){
				imageTargetManager.OnTargetPositionFromFavorite(root, (int)tar2DMode, tar2DPosition);
			}else{
				if(isController){
					imageTargetManager.OnTargetControllerEnabledScreenMode( false );
				}
				m3DMode = true;
				imageTargetManager.OnTargetPositionFromScenes(root, (int)tar2DMode, tar2DPosition);
			}

			mLostTracking = false;

			imageTargetManager.OnImageTargetCloseButtonUI(false);
			OpenTargetUI();
		}else if(targetMode == TARGETDATA.TargetMode.Local){
			mFavoriteTarget = fav;
			if(!mTargetFound){
				mTargetFound = true;
				//로컬에서 데이터를 가져온다.
				InitLocalTargetObject();
			}

			if(fav){
				imageTargetManager.OnTargetPositionFromFavorite(root, (int)tar2DMode, tar2DPosition);
				if(isShowBackground){
					m3DMode = false;
					backgroundRender.enabled=true;
				}
				if(isController){
					imageTargetManager.OnTargetControllerEnabledScreenMode( true );
				}
				if(tRoot.GetComponentInChildren<eBillborad>() != null){
					tRoot.GetComponentInChildren<eBillborad>().OnBillborad(false);
				}
				imageTargetManager.OnImageTargetCloseButtonUI(true);
			}else{
				if(isController){
					imageTargetManager.OnTargetControllerEnabledScreenMode( false );
				}
				m3DMode = true;
				imageTargetManager.OnTargetPositionFromScenes(root, (int)tar2DMode, tar2DPosition);
				imageTargetManager.OnImageTargetCloseButtonUI(false);
			}
			
			// Local content exists by now, so playback starts here; in Json mode it starts from
			// InitCloudImageTarget instead.
			if(!mHasBeenFound){
				StartCoroutine(PlayTargetObject());
			}

			mHasBeenFound = true;
			mLostTracking = false;
			
			if(tRoot.GetComponentInChildren<eBillborad>() != null){
				tRoot.GetComponentInChildren<eBillborad>().OnBillborad(true);
			}
			// Favorite targets skip the found UI and show the close button set above instead.
			if(!mFavoriteTarget){
				OpenTargetUI();
			}
		}
	}

	/// <summary>
	/// In exhibition mode a loss only starts the timer Update checks. In scan mode root moves to a
	/// screen placement at once, and if content was shown, the close button and background appear.
	/// Both modes switch the controller to screen mode and turn billboarding off.
	/// </summary>
	public void OnTrackingLost() {
		if(appManager != null && appManager.IsExhibition){
			//전시모드일때
			mLostTracking = true;
			mSecondsSinceLost = 0.0f;					
		}else if(appManager != null && !appManager.IsExhibition){
			//스캔모드일때
			imageTargetManager.OnTargetPositionFromScreen(root, (int)tar2DMode, tar2DPosition);
			if(mHasBeenFound){
				imageTargetManager.OnImageTargetCloseButtonUI(true);
				if(isShowBackground){
					m3DMode = false;
					backgroundRender.enabled=true;
				}
			}
		}
		if(isController){
			if(imageTargetManager){
				imageTargetManager.OnTargetControllerEnabledScreenMode( true );					//스크린모드 on
			}
		}
		if(tRoot){
			if(tRoot.GetComponentInChildren<eBillborad>() != null){
				tRoot.GetComponentInChildren<eBillborad>().OnBillborad(false);
			}
		}
	}

	/// <summary>
	/// A normal close re-enables tracking on every active target and turns recognition back on. A
	/// favorite close returns to the favorite list and turns tracking off on this target only.
	/// </summary>
	public void CloseTarget(){
		if(!mFavoriteTarget){
			DestroyTargetObject ();
			OnAllTracking();
		}else{
			DestroyTargetObject ();
			imageTargetManager.OnFavoriteListUI();
			gameObject.GetComponent<eTrackableEventHandler>().OnTrackable(false);
			mFavoriteTarget = false;
		}
	}
	//타겟 삭제
	public void DestroyTargetObject(){
		// Each content reference is checked before it is destroyed and nulled after, and the flags
		// return to their start values, so repeated calls have nothing left to act on.
		if(backgroundRender){
			backgroundRender.enabled=false;
		}
		
		CloseTargetUI();
		
		m3DMode = false;
		
		if(video != null){
			Destroy(video.gameObject);
			video = null;
		}
		
		if(eaudio != null){
			Destroy(eaudio.gameObject);
			eaudio = null;
		}
		
		if(ui != null) {
			Destroy(ui.gameObject);
			ui = null;
		}
		
		if(targetPlayer != null) {
			Destroy(targetPlayer.gameObject);
			targetPlayer = null;
		}
		
		//touch effect 제거
		if(imageTargetManager ){
			imageTargetManager.OnCloseTouchEffectController();
		}
		
		mLostTracking = false;
		mHasBeenFound = false;
		mTargetFound = false;
		
		Resources.UnloadUnusedAssets();	
	}
	
	/// <summary>
	/// Mirrors content for the active camera, then waits half a second before starting each piece
	/// whose flag is on and whose instance exists.
	/// </summary>
	private IEnumerator PlayTargetObject(){
		SetTargetDirection();
		
		yield return new WaitForSeconds(0.5f);

		//비디오 플레이
		if(playVideo && video != null){
			// Only video has its renderers and colliders enabled before Play.
			RendererObject(video.gameObject, true);	
			video.Play ();
		}
		
		//UI 플레이
		if(playUi && ui != null){
			ui.OpenUI();			
		}
		
		//TargetPlayer
		if(playTargetPlayer && targetPlayer != null){
			targetPlayer.Play (targetPlayerIndex);
		}
		
		//sound 플레이
		if(playAudio && eaudio != null){
			eaudio.Play();
		}
		
	}
	//로컬에서 타겟 데이터를 로드하여, 스캔히면 바로 보여줌.
	private void InitLocalTargetObject(){
		//터치이펙트
		if(isTouchEffect && touchPrefab != null){
			imageTargetManager.OnInitTouchEffectController(touchPrefab, isTouchMulti, isTouchSurface, isOnSurface);				//터치이펙트
		}
		
		//타겟컨트롤
		if(isController){
			Transform posT = transform.Find ("root/pos").transform;
			Transform rotateT = transform.Find ("root/pos/rotation").transform;
			
			imageTargetManager.OnInitTargetController(posT, rotateT, (int)tarPose, (int)tar2DMode);
			imageTargetManager.OnImageTargetControllerUI(true);
			
		}
		
		//Video 인스턴스 생성, 적용
		if(playVideo && videoUrl.Length>0){
			GameObject v = Instantiate( Resources.Load("Prefabs/Video")) as GameObject;
			
			video = v.GetComponent<eVideoPlayer>();
			
			v.GetComponent<VideoPlaybackBehaviour>().m_path = videoUrl;
			v.transform.parent = vRoot;
			
			v.transform.localPosition = new Vector3(0f, 0f, 0f);
			v.transform.localRotation = Quaternion.identity;
		}
		//audio 인스턴스 생성, 적용
		if(playAudio && audioClip != null){
			GameObject a = Instantiate( Resources.Load("Prefabs/Audio")) as GameObject;
			eaudio = a.GetComponent<eAudioPlayer>();
			eaudio.SetClip(audioClip);
			a.transform.parent = aRoot;
			a.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
		//ui 인스턴스 생성, 적용
		if(playUi && uiObject != null){
			// UI and target-player prefabs spawn at their root's world pose and are then parented
			// so they follow it.
			GameObject u = Instantiate(uiObject, uRoot.position, uRoot.rotation) as GameObject;
			u.transform.parent = uRoot;
			ui = u.GetComponent<eButtonManager>();
		}
		
		//TargetPlayer 인스턴스 생성, 적용
		if(playTargetPlayer && targetPlayerObject != null){
			GameObject t = Instantiate(targetPlayerObject, tRoot.position, tRoot.rotation) as GameObject;
			t.transform.parent = tRoot;
			targetPlayer = t.GetComponent<eTargetPlayer>();
		}
	}
	
	/// <summary>
	/// Re-enables tracking on every active handler and turns the recognition UI back on.
	/// </summary>
	private void OnAllTracking(){
		eTrackableEventHandler[] arTarget = FindObjectsOfType<eTrackableEventHandler>();
		foreach(eTrackableEventHandler tar in arTarget){
			tar.OnTrackable(true);
		}
		imageTargetManager.OneRecognition(true);
	}
	
	/// <summary>
	/// Passing true includes inactive children, so disabled objects are switched too.
	/// </summary>
	private void RendererObject(GameObject r, bool e){
		Renderer[] rendererComponents = r.GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = r.GetComponentsInChildren<Collider>(true);
		
		foreach(Renderer _r in rendererComponents){
			_r.enabled = e;
		}
		
		foreach(Collider _c in colliderComponents){
			_c.enabled = e;
		}
	}
	
	//현재 카메라에 맞게 회전
	private void SetTargetDirection(){
		// The manager stores 1 or -1, and it is written as the X scale of root/pos/rotation, so -1
		// mirrors all content.
		int currentcam = imageTargetManager.OnGetCurrentCamera();
		transform.Find ("root/pos/rotation").transform.localScale = new Vector3(currentcam, 1f, 1f);
		// With camera -1 a background at X 0.1 becomes -0.1, and the next play keeps it at -0.1
		// instead of flipping it back.
		Vector3 size = transform.Find("root/Background").transform.localScale;
		// Sets the sign of the width from the camera, so each play leaves it the same.
		size.x = Mathf.Abs(size.x) * currentcam;
		transform.Find("root/Background").transform.localScale = size;
	}
	
	/// <summary>
	/// Closes the controller and, outside exhibition mode, the found UI; OpenTargetUI below opens
	/// the same pair.
	/// </summary>
	private void CloseTargetUI(){
		if(isController){
			if(imageTargetManager){
				imageTargetManager.OnTargetControllerEnabled( false );					//컨트롤러 닫기
			}
		}
		
		if(appManager && !appManager.IsExhibition){
			imageTargetManager.OnImageTargetUI(false);
		}
	}
	
	private void OpenTargetUI(){
		if(isController){
			imageTargetManager.OnTargetControllerEnabled( true );					//컨트롤러 열기
		}
		
		if(!appManager.IsExhibition){
			imageTargetManager.OnImageTargetUI(true);
		}
	}
	
	
}
