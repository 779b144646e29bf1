/*
 * Starts analytics with an app key and channel when the scene starts, then opens a level event
 * named after the scene.
 */
using UnityEngine;

public class UmengAnalytics : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
         Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "AppStore");
         Umeng.GA.StartLevel("IxvaLinScene_New");
    }
}
