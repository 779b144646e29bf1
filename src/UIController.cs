/*
 * Registers the app with Weibo and WeChat on Awake, quitting if either registration fails. Public
 * handlers share the texture held by ri as an image to Weibo, a WeChat contact or the WeChat
 * timeline. Other handlers call UFKFuncInvoke on the UFKOperatAlpha of the result-tips and tips
 * objects. A lazily found static instance gives other code access to this component.
 */
using UnityEngine;
using UnityEngine.UI;

using UFK;
using IxvaLin.Core;
using IxvaLin.Core.Weibo;
using IxvaLin.Core.WeChat;

public class UIController : MonoBehaviour
{
    public UFKOperatAlpha resultTips;
    static UIController Instance;

    public static UIController GetUiController
    {
        get
        {
            // Unity's bool check treats a destroyed component as missing, so the lookup runs again
            // after destruction; it still returns null if no UIController exists.
            if (!Instance)
            {
                Instance = FindObjectOfType<UIController>();
            }
            return Instance;
        }
    }

    public GameObject cc, ca;

    public RawImage ri;

    public GameObject tips;

    // You should register your own appKey and appSecret in weibo or wechat platform.
    public string weiboKey = "YOUR_WEIBO_APP_KEY";
    public string wechatKey = "YOUR_WECHAT_APP_ID";

    void Awake()
    {
        // Register the application from SNS.
        if (!WeiboWrapper.Instance.Register(weiboKey, false))
        {
            // Quit does not end this method, so the WeChat registration below still runs.
            Application.Quit();
        }

        if (!WeChatWrapper.Instance.Register(wechatKey, null))
        {
            Application.Quit();
        }
    }

    public void OnSaveResultTips()
    {
        resultTips.UFKFuncInvoke(resultTips.gameObject);
    }

    /// <summary>
    /// Sina 微博分享
    /// </summary>
    public void SinaShare()
    {
        // The as cast yields null when ri holds a texture that is not a Texture2D.
        Texture2D texture = ri.texture as Texture2D;
        WeiboWrapper.Instance.SendImage(texture, string.Empty, "#SW1960#", WeiBoCallBack);
        Debug.Log("Sina Send");
    }

    private string str = "Test GUILabel: ";

    private void WeiBoCallBack(WeiboWrapper.WeiboCode code)
    {
        // Each callback appends its code, so str keeps growing across repeated shares.
        str += code.ToString();
        Debug.Log("The code is : "+ code);
    }

    /// <summary>
    /// 好友分享
    /// </summary>
    public void WeChatFriendsShare()
    {
        Texture2D texture = ri.texture as Texture2D;
       // When the cast gives null, nothing is sent and nothing is logged.
       if(texture) WeChatWrapper.Instance.SendImage(texture, string.Empty, string.Empty, WeChatWrapper.Scene.Contact, null);
    }

    /// <summary>
    /// 朋友圈分享
    /// </summary>
    public void WeChatTimelineShare()
    {
        Texture2D texture = ri.texture as Texture2D;
        if(texture) WeChatWrapper.Instance.SendImage(texture, string.Empty, string.Empty, WeChatWrapper.Scene.Timeline, null);
    }

    public void ShowTips()
    {
        tips.GetComponent<UFKOperatAlpha>().UFKFuncInvoke(tips);
    }
}
