/*
 * Drives the app's screen transitions by playing named states on a set of Animators and then
 * deactivating the panels that the transition hides, after a short delay. Most transition methods
 * follow the same order: activate every panel they animate, play an "_E" or "_B" state chosen by
 * the enter flag, and pass the panels to hide to WaitToClose. WaitToClose deactivates them after
 * 0.55 seconds, or 0.5 when a target is found. Other members toggle tip panels, fill the update
 * text, and mark the selected model-control button using the state from the eTargetController
 * found in Awake.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class eUiManager : MonoBehaviour
{
	public Animator menuScreen;
	public Animator blackMask;
	public Animator bottomMenu;
	public Animator close;
	public Animator scanning;
	public Animator collect;
	public Animator about;

	public GameObject screenshot;
	/// <summary>
	/// Only OnFavoriteList and OffFavoriteList use this flag, so repeated calls in the same
	/// direction change it just once.
	/// </summary>
	bool isOpenFavoriteList = false;

	public GameObject scan;
    eImageTargetManager manager;
	eFavoriteManager favorite;
	eTargetController controller = null;
	eAppManager appManager = null;
	
	public GameObject ctrlRoot = null;
	
	public GameObject modelPosButton = null;
	public GameObject modelPosButton_Push = null;
	public GameObject modelRotButton = null;
	public GameObject modelRotButton_Push = null;
	public GameObject modelScaButton = null;
	public GameObject modelScaButton_Push = null;

	public GameObject linkTip = null;
	public Text linkTipText = null;
	public GameObject netErrorTip = null;
	public GameObject canUseTip = null;
	public GameObject updateTip = null;
	public Text updateTipText = null;
	public GameObject updateCancelButton = null;
	public GameObject menuButton = null;

	/// <summary>
	/// FindObjectOfType returns null when no such object is in the scene. Later calls on controller
	/// or favorite would then throw, and eAppManager must sit on this same GameObject.
	/// </summary>
	void Awake()
	{
		manager = FindObjectOfType<eImageTargetManager>();
		favorite = FindObjectOfType<eFavoriteManager>();
		controller = FindObjectOfType<eTargetController>();
		appManager = GetComponent<eAppManager>();
	}
	
	/// <summary>
	/// Both panels are activated first, because an Animator on an inactive object does not play.
	/// Entering keeps the scanning panel and hides the menu screen after the clip. Leaving does the
	/// opposite.
	/// </summary>
	public void IntoScanner(bool enter)
	{
		scan.SetActive(enter);
		menuScreen.gameObject.SetActive(true);
		scanning.gameObject.SetActive(true);
		List<GameObject> o = new List<GameObject>();
		if (enter)
		{
			o.Add(menuScreen.gameObject);
			menuScreen.Play("MenuScreen_E");
			scanning.Play("Scanning_E");
			StartCoroutine(WaitToClose(0.55f, o));
		}
		else
		{
			o.Add(scanning.gameObject);
			menuScreen.Play("MenuScreen_B");
			scanning.Play("Scanning_B");
			StartCoroutine(WaitToClose(0.55f, o));
		}
	}
	/// <summary>
	/// Scanner entry or exit from the game view animates only the scanning panel. Entering still
	/// deactivates the menu screen after the delay, even though it is neither activated nor played
	/// here.
	/// </summary>
	public void GameToScanner(bool enter)
	{
		scanning.gameObject.SetActive(true);
		List<GameObject> o = new List<GameObject>();
		if (enter)
		{
			o.Add(menuScreen.gameObject);
			scanning.Play("Scanning_E");
			StartCoroutine(WaitToClose(0.55f, o));
		}
		else
		{
			o.Add(scanning.gameObject);
			scanning.Play("Scanning_B");
			StartCoroutine(WaitToClose(0.55f, o));
		}
	}
    /// <summary>
    /// Entering keeps the collect panel and removes the mask and menu screen after the delay.
    /// Leaving removes only the collect panel, so the mask and menu screen stay active.
    /// </summary>
    public void IntoCollect(bool enter)
    {
		collect.gameObject.SetActive(true);
		blackMask.gameObject.SetActive(true);
		menuScreen.gameObject.SetActive(true);
		List<GameObject> o = new List<GameObject>();
		if (enter)
		{
			collect.Play("Collect_E");
			blackMask.Play("BlackMask_B");
			menuScreen.Play("MenuScreen_E");
			o.Add(blackMask.gameObject);
			o.Add(menuScreen.gameObject);
			StartCoroutine(WaitToClose(0.55f, o));
		}
		else
		{
			collect.Play("Collect_B");
			blackMask.Play("BlackMask_E");
			menuScreen.Play("MenuScreen_B");
			o.Add(collect.gameObject);
			StartCoroutine(WaitToClose(0.55f, o));
		}
    }
	/// <summary>
	/// GameToCollect matches IntoCollect but never activates or plays the menu screen. Entering
	/// still schedules it for deactivation.
	/// </summary>
	public void GameToCollect(bool enter)
	{
		collect.gameObject.SetActive(true);
		blackMask.gameObject.SetActive(true);
 		List<GameObject> o = new List<GameObject>();
		if (enter)
		{
			collect.Play("Collect_E");
			blackMask.Play("BlackMask_B");
			o.Add(blackMask.gameObject);
			o.Add(menuScreen.gameObject);
			StartCoroutine(WaitToClose(0.55f, o));
		}
		else
		{
			collect.Play("Collect_B");
			blackMask.Play("BlackMask_E");
			o.Add(collect.gameObject);
			StartCoroutine(WaitToClose(0.55f, o));
		}
	}
	/// <summary>
	/// Entering leaves the mask active with nothing scheduled. Only leaving hides it after the
	/// delay.
	/// </summary>
	public void IntoMenu(bool enter)
	{
		blackMask.gameObject.SetActive(true);
		List<GameObject> o = new List<GameObject>();
		o.Add(blackMask.gameObject);
		if (enter)
		{
			blackMask.Play("BlackMask_E");
		}
		else
		{
			blackMask.Play("BlackMask_B");
			StartCoroutine(WaitToClose(0.55f, o));
		}
	}
    /// <summary>
    /// The exit path passes null, so WaitToClose only waits and deactivates nothing. The mask is
    /// also played here without being activated first.
    /// </summary>
    public void IntoMainScreen(bool enter)
    {
		menuScreen.gameObject.SetActive(true);
		if (enter)
		{
			menuScreen.Play("MenuScreen_E");
		}
		else
		{
			blackMask.Play("BlackMask_B");
			StartCoroutine(WaitToClose(0.55f, null));
		}
    }

    /// <summary>
    /// Entering keeps only the about panel visible after the delay. Leaving removes the about panel
    /// and leaves the mask and menu screen active for their "_E" and "_B" clips.
    /// </summary>
    public void IntoAbout(bool enter)
    {
        about.gameObject.SetActive(true);
        menuScreen.gameObject.SetActive(true);
		blackMask.gameObject.SetActive(true);
		List<GameObject> o = new List<GameObject>();
        if (enter)
        {
            blackMask.Play("BlackMask_B");
            menuScreen.Play("MenuScreen_E");
            about.Play("About_E");
			o.Add(menuScreen.gameObject);
			o.Add(blackMask.gameObject);
            StartCoroutine(WaitToClose(0.55f, o));
        }
        else
        {
			about.Play("About_B");
            menuScreen.Play("MenuScreen_B");
            blackMask.Play("BlackMask_E");
			o.Add(about.gameObject);
			StartCoroutine(WaitToClose(0.55f, o));
        }
    }
	
	/// <summary>
	/// Going into an instance hides the collect panel after its clip. Coming back replays Collect_E
	/// and leaves the panel active.
	/// </summary>
	public void CollectToInstance(bool enter)
    {
        collect.gameObject.SetActive(true);
		List<GameObject> o = new List<GameObject>();
        if (enter)
        {
			collect.Play("Collect_B");
			o.Add(collect.gameObject);
			StartCoroutine(WaitToClose(0.55f, o));
        }
        else
        {
			collect.Play("Collect_E");
        }
    }
	/// <summary>
	/// Nothing happens, in either direction, while AppScreenShot reports that sharing is not
	/// allowed. On exit, the ebm UI is shown again before the bottom menu slides out and is
	/// deactivated.
	/// </summary>
	public void IntoShare(bool enter)
	{
        if (!FindObjectOfType<AppScreenShot>().bCanShare)
        {
            return;
        }
		List<GameObject> o = new List<GameObject>();
		Debug.Log(bottomMenu.gameObject.name);
		if (enter)
		{
			bottomMenu.gameObject.SetActive(true);
			bottomMenu.Play("BottomMenu_B");
		}
		else
		{
            AppScreenShot appScreenShot = FindObjectOfType<AppScreenShot>();
            if (appScreenShot.ebm)
            {
                appScreenShot.ebm.showUI = true;
            }
			o.Add(bottomMenu.gameObject);
			bottomMenu.Play("BottomMenu_E");
			StartCoroutine(WaitToClose(0.55f, o));
		}
	}
	
	/// <summary>
	/// ctrlRoot must carry an Animator. With sure set, it plays the OUT clip and is deactivated
	/// after 0.55 seconds. Otherwise it plays the IN clip and stays active.
	/// </summary>
	public void RecoverCtr(bool sure)
	{
		ctrlRoot.SetActive(true);
		if (sure)
		{
			ctrlRoot.GetComponent<Animator>().Play("ModelCol_OUT");
			List<GameObject> o = new List<GameObject>();
			o.Add(ctrlRoot);
			StartCoroutine(WaitToClose(0.55f, o));
		}
		else
		{
			ctrlRoot.GetComponent<Animator>().Play("ModelCol_IN");
		}
	}
    /// <summary>
    /// WaitForSeconds counts scaled time, so Time.timeScale stretches the delay. The objects are
    /// deactivated even if another transition reactivated them during the wait, and a null list is
    /// allowed.
    /// </summary>
    IEnumerator WaitToClose(float time, List<GameObject> go)
    {
        yield return new WaitForSeconds(time);
		if (go != null)
		{
			go.ForEach(a =>
			{
				a.SetActive(false);
			});
			go = null;
		}
    }
    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }
	public void OnShowLinkTipText(string text)
	{
		linkTipText.text = text;
	}
	public void OnShowLinkTip(bool show)
	{
		linkTip.SetActive(show);
	}
    public void OnShowNetErrorTip(bool show)
    {
        netErrorTip.SetActive(show);
    }

	public void OnShowCanUseTip(bool show)
	{
		canUseTip.SetActive(show);
	}

    /// <summary>
    /// A forced update hides the Cancel button, so the app can't be started without updating.
    /// </summary>
    public void OnShowUpdateTip(bool show, bool forced, string currentVer, string newVer, string updateInfo)
    {
        // The message is three lines: the current version, the latest version, then the update
        // notes. While hidden, the text and Cancel button keep their previous state.
        updateTip.SetActive(show);
        if (show)
        {
            updateTipText.text = "当前版本: " + currentVer + "\n最新版本: " + newVer + "\n" + updateInfo;
            updateCancelButton.SetActive(!forced);
        }
    }

	public void OnMenuButton(bool show)
	{
		menuButton.SetActive(show);
	}

	public void OnChangeFavoriteButtonState(bool open)
	{
		if (open)
		{

		}
	}

	/// <summary>
	/// The buttons are refreshed before ctrlRoot is activated, so the panel opens showing the
	/// current mode.
	/// </summary>
	public void OnTargetController(bool open)
	{
		OnUpdateTargetControllerState();
		ctrlRoot.SetActive(open);
	}
	
	/// <summary>
	/// State 0 pushes the position button, 1 the rotation button and 2 the scale button, and shows
	/// the other two unpushed. Any other value leaves all six unchanged, but the position button's
	/// parent is still activated.
	/// </summary>
	public void OnUpdateTargetControllerState()
	{
		int state = controller.GetControllerState();
		modelPosButton.transform.parent.gameObject.SetActive(true);
		if (state == 0)
		{
			modelPosButton.SetActive(false);
			modelPosButton_Push.SetActive(true);
			
			modelRotButton.SetActive(true);
			modelRotButton_Push.SetActive(false);
			
			modelScaButton.SetActive(true);
			modelScaButton_Push.SetActive(false);
		}
		else if (state == 1)
		{
			modelPosButton.SetActive(true);
			modelPosButton_Push.SetActive(false);
			
			modelRotButton.SetActive(false);
			modelRotButton_Push.SetActive(true);
			
			modelScaButton.SetActive(true);
			modelScaButton_Push.SetActive(false);
		}
		else if (state == 2)
		{
			modelPosButton.SetActive(true);
			modelPosButton_Push.SetActive(false);
			
			modelRotButton.SetActive(true);
			modelRotButton_Push.SetActive(false);
			
			modelScaButton.SetActive(false);
			modelScaButton_Push.SetActive(true);
		}
	}

	/// <summary>
	/// The scan object is hidden either way. When closing, the object is deactivated in the same
	/// call that plays CloseHide_B, not after a delay.
	/// </summary>
	public void OnImageTargetCloseButton(bool open)
	{
		scan.SetActive(false);
		if (open)
		{
			close.gameObject.SetActive(true);
			close.Play("CloseHide_E");
		}
		else
		{
            close.Play("CloseHide_B");
            close.gameObject.SetActive(false);
		}
	}

	public void OnLostTarget()
	{

	}

	/// <summary>
	/// The scanning panel is hidden 0.5 seconds after a target is found, and no clip is played
	/// first.
	/// </summary>
	public void OnFoundTarget()
	{
		List<GameObject> o = new List<GameObject>();
		o.Add(scanning.gameObject);
        StartCoroutine(WaitToClose(0.5f, o));
	}

	/// <summary>
	/// Every active eButtonManager in the scene receives the call, and OffMenu below sends false
	/// the same way.
	/// </summary>
	public void OnMenu()
	{
		eButtonManager[] btns = FindObjectsOfType<eButtonManager>();
		foreach (eButtonManager btn in btns)
		{
			btn.OnMenu(true);
		}
	}
	public void OffMenu()
	{
		eButtonManager[] btns = FindObjectsOfType<eButtonManager>();
		foreach (eButtonManager btn in btns)
		{
			btn.OnMenu(false);
		}

	}

	public void OnFavoriteList()
	{
		if (!isOpenFavoriteList)
		{
			isOpenFavoriteList = true;
			if (favorite.GetFavoriteNum() > 0)
			{

			}
		}
	}
	public void OffFavoriteList()
	{
		if (isOpenFavoriteList)
		{
			isOpenFavoriteList = false;
		}
	}
	/// <summary>
	/// Restarting here only closes the menu through OffMenu.
	/// </summary>
	public void OnRestart()
	{
		OffMenu();	
	}
	/// <summary>
	/// This single-object form of WaitToClose uses a fixed 0.55-second delay and needs t to be
	/// non-null.
	/// </summary>
	IEnumerator CloseTargetUI(GameObject t)
	{
		yield return new WaitForSeconds(0.55f);
		t.SetActive(false);
	}
}
