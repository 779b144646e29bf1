/*
 * Links the image targets to the scene-wide controllers and UI: most methods forward a request to
 * the target controller, position manager, touch controller, UI manager, favorite manager or
 * recognition UI found in Awake. It also holds the current target and the active camera sign,
 * which targets read back through OnGetCurrentTarget and OnGetCurrentCamera. Awake ends with
 * OnClick_CloseTracking, so at startup every active handler gets OnTrackable(false) and every
 * target's content is destroyed until OnClick_OpenTracking turns tracking back on.
 */
using UnityEngine;

public class eImageTargetManager : MonoBehaviour {
	
	private eAppManager appManager;
	
	private eTargetPositionManager posManager;
	private eTargetController tarController;
	private eTouchController touchController;
	private AppScreenShot screenShot;
	private OpenWebView webView;
	private eUiManager uiManager;
	private eFavoriteManager favoriteManager;
	private eRecognitionUI recognition;
	
	private eImageTarget currentTarget = null;
	
	/// <summary>
	/// Sign of the active camera; eImageTarget uses it as a mirror factor on X.
	/// </summary>
	private int currentCamera = 1;
	void Awake(){
		appManager = FindObjectOfType<eAppManager>();
		favoriteManager = FindObjectOfType<eFavoriteManager>();
		posManager = FindObjectOfType<eTargetPositionManager>();
		touchController = FindObjectOfType<eTouchController>();
		tarController = FindObjectOfType<eTargetController>();
		uiManager = FindObjectOfType<eUiManager>();
		screenShot = FindObjectOfType<AppScreenShot>();
		webView = FindObjectOfType<OpenWebView>();
		
		recognition = this.GetComponent<eRecognitionUI>();

		OnClick_CloseTracking();
	}
	
	public void OneRecognition(bool val){
		recognition.OnRecognition(val);
	}

	/// <summary>
    /// 현재 카메라 1로 전면, -1로 후면. // Front : 1, Back : -1
    /// </summary>
    public int OnGetCurrentCamera(){
		return currentCamera;	
	}
	
	/// <summary>
	/// Values other than 1 or -1 are stored but leave the controller unchanged.
	/// </summary>
	public void OnSetCurrentCamera(int i){
		currentCamera = i;
		if(i == 1){
			tarController.EnabledFrontCamrea(false);
		}else if(i == -1){
			tarController.EnabledFrontCamrea(true);
		}
	}
	
	/// <summary>
	/// In exhibition mode the stored target stays as it was, so the close and favorite buttons act
	/// on the earlier one; recognition is turned off in both modes.
	/// </summary>
	public void OnSetCurrentTarget(eImageTarget imgTarget){
		//전시모드가 아닐때, 타겟을 현재 타겟으로 변경.
		if(!appManager.IsExhibition){
			currentTarget = imgTarget;		
		}
		
		OneRecognition(false);
	}
	/// <summary>
	/// 현재 타겟을 모드에서 가져옴.
	/// </summary>
	public GameObject OnGetCurrentTarget(){
		if(currentTarget != null){
			return currentTarget.gameObject;	
		}
		return null;
	}
	
	//["즐겨찾기 보기" 버튼에 함수 호출 시
	public void OnClick_AddFavoriteItem(){
		
		if(currentTarget != null){
			favoriteManager.AddFavoriteItem(currentTarget.gameObject);
		}
	}
	
	//이전으로 버튼에 함수 호출 시
	public void OnClick_CloseCurrentTarget(){

		if(currentTarget != null) {
			OnImageTargetUI(false);
			currentTarget.CloseTarget();
			currentTarget = null;

			FindObjectOfType<eUiManager>().RecoverCtr(true);
		}

	}
	
	/// <summary>
	/// Switches the two UI objects before turning tracking on for every active target.
	/// </summary>
	public void OnClick_OpenTracking(){
		UIController.GetUiController.ca.SetActive(true);
		UIController.GetUiController.cc.SetActive(false);
		OnImageTargetTracking(true);
	}
	//["추적 종료 버튼"에 함수 호출 시
	public void OnClick_CloseTracking(){
		OnImageTargetTracking(false);
	}
	
	//즐겨찾기 버튼 누르면 오는 함수
	public void OnFavoriteListUI(){
		uiManager.CollectToInstance(false);
	}
	//타겟 컨트롤러
	public void OnImageTargetControllerUI(bool open){
		uiManager.OnTargetController(open);
	}
	
	//이전으로 버튼
	public void OnImageTargetCloseButtonUI(bool open){
		uiManager.OnImageTargetCloseButton(open);
	}
	
	/// <summary>
	/// Found shows the found UI and the screenshot object; lost only calls OnLostTarget and leaves
	/// the screenshot object as it is.
	/// </summary>
	public void OnImageTargetUI(bool find){
		if (find) {
			uiManager.OnFoundTarget ();
		} else {
			uiManager.OnLostTarget ();
		}
		
		if(find){
			uiManager.screenshot.SetActive(true);
		}
	}
	
	public void OnCloseTouchEffectController(){
		touchController.OffTouchEffect();
	}
	
	public void OnInitTouchEffectController(GameObject prefab, bool multi, bool surface, bool onsurface){
		touchController.OnTouchEffect(prefab, multi, surface, onsurface);
	}

	public void OnTargetControllerEnabledScreenMode( bool enabled ){
		if(tarController) {
			tarController.EnabledScreenMode( enabled );
		}
	}
	//타겟 커트롤러 닫기
	public void OnTargetControllerEnabled( bool enabled ){
		// Opening first calls RecoverCtr(false) on the UI manager; closing goes straight to the
		// controller.
		if (enabled) {
			uiManager.RecoverCtr (false);
		}
		tarController.EnabledController( enabled );
	}
	//타겟 커트롤러 초기화
	public void OnInitTargetController(Transform positionObj, Transform rotationObj, int scenes, int screen){
		tarController.InitController(positionObj, rotationObj, scenes, screen);
	}
	//스크린모드 위치 조절
	public void OnTargetPositionFromScreen(GameObject root, int index, int position){
		// Returns without moving anything when root or the position manager is missing.
		if(!root || !posManager) {
			return;	
		}
		posManager.ShowTargetTo2D(root, index, position);
	}
	//씬모드 위치조절
	public void OnTargetPositionFromScenes(GameObject root, int index, int position){
		posManager.ShowTargetTo3D(root, index, position);
	}
	//즐겨찾기 모드 위치 조절
	public void OnTargetPositionFromFavorite(GameObject root, int index, int position){
		posManager.ShowTargetFromFavorite(root, index, position);
	}
	
	//전체 타겟 검색.
	public void OnOpenAllImageTarget(bool open){
		eTrackableEventHandler[] arTarget = FindObjectsOfType<eTrackableEventHandler>();
		foreach(eTrackableEventHandler tar in arTarget){
			tar.gameObject.SetActive(open);
		}
	}
	
	//타겟이 있다면 인식시킴.
	private void OnImageTargetTracking(bool open){
		eTrackableEventHandler[] arTarget = FindObjectsOfType<eTrackableEventHandler>();
		foreach(eTrackableEventHandler tar in arTarget){
			tar.OnTrackable(open);
		}
		//remove all target
		eImageTarget[] arImageTarget = FindObjectsOfType<eImageTarget>();
		foreach(eImageTarget target in arImageTarget){
			target.DestroyTargetObject();	
		}
	}
	
	/// <summary>
	/// Enables or disables the Vuforia behaviour on each active image target.
	/// </summary>
	public void OnCloseTracker(bool state){
		Vuforia.ImageTargetBehaviour[] arTargetBehaviour = FindObjectsOfType<Vuforia.ImageTargetBehaviour>();
		foreach(Vuforia.ImageTargetBehaviour tar in arTargetBehaviour){
			tar.enabled = state;
		}
	}
}
