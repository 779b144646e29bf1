/*
 * Turns the first touch, or the left mouse button when test is on, into button clicks and optional
 * spawned effects. A press calls HandleTap, which places an effect when OnTouchEffect has enabled
 * one and then clicks the first eButton whose collider the screen ray hits. While the press is
 * held or moving, the current effect follows the pointer through MoveEffect, or TapEffect creates
 * one if none exists. World points come from a physics raycast of up to 10000 units, otherwise
 * from a point 400 units along the ray. With the surface flag set, a miss yields Vector3.zero,
 * which is read as "no point".
 */
using UnityEngine;

public class eTouchController : MonoBehaviour {

	public  bool test = false;

	private  GameObject _touchPrefab = null;

	private Vector3 mTouchPosition;

	private bool mIsTouchEffect = false;
	private bool mIsMultiEffect = false;
	private bool mIsSurface = false;
	private bool mOnSurface = false;

	private GameObject _currentEffect = null;

	void Update () {
		if(test)
		{
			if (Input.GetMouseButtonDown (0)) {
				mTouchPosition = Input.mousePosition;
				HandleTap ();
			}
			
			
			// GetMouseButton is also true on the frame the button goes down, so right after
			// HandleTap the new effect is moved to the pointer in the same frame.
			if (Input.GetMouseButton (0) && mIsTouchEffect) {
				// Unity's overloaded null check also treats a destroyed effect as null, so once
				// the current effect is destroyed a new one is created here.
				if (_currentEffect != null) {
					MoveEffect (Input.mousePosition);
				} else if (_touchPrefab != null) {
					TapEffect (Input.mousePosition);
				}
			}
		}
		
		// Only touches[0] is read. Stationary and Ended phases do nothing.
		if (Input.touchCount > 0) {
			Touch touch = Input.touches[0];

			if (touch.phase == TouchPhase.Began){
				mTouchPosition = touch.position;
				HandleTap ();
			}
			else if (touch.phase == TouchPhase.Moved){
				if(mIsTouchEffect){
						if (_currentEffect != null){
							MoveEffect (touch.position);
						}else if(_touchPrefab!=null){
							TapEffect (touch.position);
						}
				}
			}
			
		}
	}
	
	void HandleTap () {
		if (mIsTouchEffect && _touchPrefab != null) {
			TapEffect (mTouchPosition);
		}
		
		// The button pick runs even when an effect was just placed, so a single tap can do both.
		eButton button = PickButton (mTouchPosition);
		
		if (button != null) {
			button.OnClick();
		}
	}

	void TapEffect (Vector3 screenPoint)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPoint);
		RaycastHit hitInfo = new RaycastHit();

		Vector3 mpos = ray.GetPoint (400f);
		Vector3 surfaceNormal = Camera.main.transform.forward;
		GameObject hitObj=null;

		if (Physics.Raycast(ray, out hitInfo, 10000)){
			mpos = hitInfo.point;
			// The effect faces into the hit surface along the negated normal. On a miss it faces
			// along the camera's forward.
			surfaceNormal = -hitInfo.normal;
			hitObj = hitInfo.transform.gameObject;
		}else if(mIsSurface){
			mpos = Vector3.zero ;
		}

		// Because zero means "nothing", a hit exactly at the world origin also places nothing.
		if (mpos!=Vector3.zero) {
			// Random.Range with ints excludes the maximum, so the roll is -180 to 179 degrees. The
			// float range 0.6 to 1.5 gives one uniform scale for all three axes.
			int oAngle=Random.Range(-180,180);
			float oScales=Random.Range(0.6f,1.5f);
			
			// Multi mode instantiates on every call and overwrites _currentEffect. Earlier
			// instances stay where they are, and only the newest follows MoveEffect.
			if (mIsMultiEffect) {
				_currentEffect =(GameObject)Instantiate(_touchPrefab,mpos,Quaternion.identity) ;
				_currentEffect.transform.forward = surfaceNormal;
				Vector3 angle=_currentEffect.transform.rotation.eulerAngles;
				angle.z=oAngle;
				_currentEffect.transform.rotation=Quaternion.Euler(angle);
				_currentEffect.transform.localScale = new Vector3(oScales,oScales,oScales);
				
				if(mOnSurface && hitObj != null){
					_currentEffect.transform.parent =hitObj.transform;
				}
			}
			else if(_currentEffect==null)  {
				_currentEffect =(GameObject)Instantiate(_touchPrefab,mpos,Quaternion.identity) ;
				_currentEffect.transform.forward = surfaceNormal;
				Vector3 angle=_currentEffect.transform.rotation.eulerAngles;
				angle.z=oAngle;
				_currentEffect.transform.rotation=Quaternion.Euler(angle);
				_currentEffect.transform.localScale = new Vector3(oScales,oScales,oScales);
				
				if(mOnSurface && hitObj != null){
					_currentEffect.transform.parent =hitObj.transform;
				}
			}else{
				// Single mode reuses the existing instance, re-posing it and re-rolling angle and
				// scale on each tap.
				_currentEffect.transform.position = mpos;
				_currentEffect.transform.forward = surfaceNormal;
				Vector3 angle=_currentEffect.transform.rotation.eulerAngles;
				angle.z=oAngle;
				_currentEffect.transform.rotation=Quaternion.Euler(angle);
				_currentEffect.transform.localScale = new Vector3(oScales,oScales,oScales);
			}
		}
	}
	
	void MoveEffect (Vector3 screenPoint)
	{
		Vector3 tmpPos = GetTouchWorldPos (screenPoint);
		
		if (tmpPos != Vector3.zero) {
			_currentEffect.transform.position=tmpPos;
			// The prefab must carry an ObjectDestroy component, whose RestTime is called on every
			// successful move.
			_currentEffect.GetComponent<ObjectDestroy>().RestTime();
		}
	}
	

	Vector3 GetTouchWorldPos (Vector3 screenPoint)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPoint);
		RaycastHit hitInfo = new RaycastHit();
		Vector3 tmpPos = ray.GetPoint (400f);
		
		if (Physics.Raycast(ray, out hitInfo, 10000f)){
			tmpPos = hitInfo.point;
		}else if(mIsSurface){
			tmpPos = Vector3.zero ;
		}
		return tmpPos;
	}
	
	Quaternion GetTouchWorldQuaternion(Vector3 screenPoint)	{
		Ray ray = Camera.main.ScreenPointToRay(screenPoint);
		RaycastHit hitInfo = new RaycastHit();
		Vector3 tmpPos = ray.GetPoint (400f);
		Quaternion tmpQua= new Quaternion();
		Transform ma = Camera.main.gameObject.transform;
		// FromToRotation treats both points as direction vectors from the world origin.
		tmpQua = Quaternion.FromToRotation(tmpPos,ma.position);
		if (Physics.Raycast(ray, out hitInfo, 10000)){
			tmpPos = hitInfo.point;
			Debug.Log(hitInfo.transform.name);
			tmpQua = Quaternion.FromToRotation(tmpPos,hitInfo.transform.position);
		}else if(mIsSurface){
			tmpPos = Vector3.zero ;
			tmpQua = Quaternion.FromToRotation(tmpPos,ma.position);
		}
		return tmpQua;
	}
	
	eButton PickButton (Vector3 screenPoint)
	{
		// Every tap searches the whole scene and tests colliders in FindObjectsOfType order. The
		// first hit wins, not the nearest. Each eButton needs a Collider.
		eButton[] btns = FindObjectsOfType<eButton>();
		
		Ray ray = Camera.main.ScreenPointToRay(screenPoint);
		RaycastHit hitInfo = new RaycastHit();
		
		foreach (eButton b in btns)
		{
			if ( b.GetComponent<Collider>().Raycast(ray, out hitInfo,10000))
			{
				return b;
			}
		}
		return null;
	}
	
	/// <summary>
	/// OffTouchEffect leaves mOnSurface as it is; the flag only matters again after this call sets
	/// it.
	/// </summary>
	public void OnTouchEffect(GameObject prefab,bool multi,bool surface,bool onsurface)
	{
		_touchPrefab = prefab;
		mIsMultiEffect = multi;
		mIsSurface = surface;
		mOnSurface = onsurface;
		mIsTouchEffect = true;
	}

	public void OffTouchEffect()
	{
		_touchPrefab = null;
		_currentEffect = null;
		mIsMultiEffect = false;
		mIsSurface = false;
		mIsTouchEffect = false;
	}

}
