/*
 * Relays Vuforia tracking changes for one image target to its eImageTarget component. DETECTED,
 * TRACKED and EXTENDED_TRACKED count as found, and any other status counts as lost; both are
 * ignored while IsTrackable is false. Outside exhibition mode, a found target calls
 * OnTrackable(false) on every other handler, which also disables their TrackableBehaviour. That
 * target then stays the only one recognizable until something calls OnTrackable(true).
 */
using UnityEngine;
using Vuforia;

public class eTrackableEventHandler : MonoBehaviour, ITrackableEventHandler 
{
    TrackableBehaviour mTrackableBehaviour;
	private bool IsExhibition; 
	private bool IsTrackable = true;
	
	#region UNTIY_MONOBEHAVIOUR_METHODS
	void Awake()
	{
        //判断是否在展会
		eAppManager Appmanager=FindObjectOfType<eAppManager>();
		// An eAppManager must exist in the scene. The flag is read once, so later changes are not
		// seen.
		IsExhibition= Appmanager.IsExhibition;
        //获取当前识别对象的可触发对象
		mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        //为  可触发对象注册 事件处理器
		if (mTrackableBehaviour) {
			// Registering first and then calling OnTrackingLost puts the eImageTarget in its lost
			// state before any status arrives.
			mTrackableBehaviour.RegisterTrackableEventHandler(this);
		}
		//主动触发  OnTrackingLost
		OnTrackingLost();
	}
	#endregion // UNTIY_MONOBEHAVIOUR_METHODS
	
	#region PUBLIC_METHODS
	public void OnTrackable(bool e)
	{
		IsTrackable = e;
		if(mTrackableBehaviour)
		{
			mTrackableBehaviour.enabled=e;
		}
	}

    //Vuforia监听到图片追踪状态发生改变
    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        //图片丢失或 新识别
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
        newStatus == TrackableBehaviour.Status.TRACKED ||
        newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
          OnTrackingFound();
        }
        else
        {
           OnTrackingLost();
        }
    }
	#endregion // PUBLIC_METHODS
	
	#region PRIVATE_METHODS
	private void OnTrackingFound()
	{
		if(IsTrackable)
		{
            //识别到图片
			GetComponent<eImageTarget>().OnTrackingFound(false);
			//展会不需关闭其它识别
			if(!IsExhibition)OffOtherTracking();

		}
	}
	
	
	private void OnTrackingLost()
	{
		if(IsTrackable)
		{
            //图片识别 丢失
			GetComponent<eImageTarget>().OnTrackingLost();
		}
		
	}
	
	
	#endregion //PRIVATE_METHODS
	public void Start(){}
	
	void OffOtherTracking()
	{
        //查找场景内所有  图像识别事件触发对象的 代码
		eTrackableEventHandler[] handlers=FindObjectsOfType<eTrackableEventHandler>();
		foreach(eTrackableEventHandler eTrackable in handlers)
		{
			// Skipping itself keeps the found target's own tracking enabled.
			if(eTrackable!=this)
			{
                //关闭其它对象的识别
				eTrackable.OnTrackable(false);
			}
		}
	}
}
