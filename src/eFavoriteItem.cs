/*
 * Turns a button into a favorite entry: InitLocalItem stores an id and manager and wires the
 * click, and each click leaves the AR view, swaps UI panels and hands the id to the manager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class eFavoriteItem : MonoBehaviour
{
    private int id;                            //아이템 고유번호
    private eFavoriteManager manager;   //즐겨찾기 매니저 스크립트
    private UnityStandardAssets.ImageEffects.Blur blur;     //카메라에 블러 이펙트

    private eUiManager uiManager;
    private void Awake()
    {
        blur = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Blur>();
    }
    /// <summary>
    /// Each call adds one more click listener, so calling it twice runs OnClick twice per click.
    /// </summary>
    public void InitLocalItem(int _id, eFavoriteManager m)
    {
        id = _id;
        manager = m;
        GetComponent<Button>().onClick.AddListener(() => { OnClick(); }); //클릭
    }
    //아이템 클릭
    public void OnClick()
    {
        // Clicks before InitLocalItem are ignored, since manager is still null.
        if (manager != null)
        {
            blur.enabled = false;       //블러 끄고

            eImageTargetManager target = FindObjectOfType<eImageTargetManager>();
            uiManager = FindObjectOfType<eUiManager>();

            uiManager.CollectToInstance(true);
            UIController.GetUiController.ca.SetActive(false);
            UIController.GetUiController.cc.SetActive(true);
            uiManager.screenshot.SetActive(true);

            target.OnClick_CloseTracking();     //AR 카메라 종료 

            FindObjectOfType<eTargetController>().mIsController = true;

            manager.OnFavoriteItem(id);//id값 넘기기
        }
    }
}
