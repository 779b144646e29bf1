/*
 * Sends URLs to Application.OpenURL and keeps a browser-like history list, with an OnGUI bar of
 * back, forward, reload and close buttons. Open records a URL and sets _isOpen. OnGUI draws the
 * bar each frame, using the loaded GUISkin's custom styles if the skin loaded and plain labelled
 * buttons if not. Back, Forward and Reload reopen entries from the history. Start computes the
 * button rects from the screen size, so it must run before OnGUI draws.
 */
using UnityEngine;
using System.Collections.Generic;

public class OpenWebView : MonoBehaviour
{
    public GameObject _uiroot;
    /// <summary>
    /// The style path reads customStyles 0 to 5, so the skin needs at least six custom styles.
    /// </summary>
    private GUISkin _gui;
    
    private bool _isOpen = false;
    private Rect _backButtonRect;
    private Rect _forwardButtonRect;
    private Rect _reloadButtonRect;
    private Rect _closeButtonRect;

    private Rect _backgroundRect;
    private Rect _buttonBackgroundRect;

    private bool _allButton = true;
    // The pages opened, in order, and the index of the one shown.
    private List<string> _pages = new List<string>();
    /// <summary>
    /// -1 means no page has been opened yet.
    /// </summary>
    private int _page = -1;

    // Use this for initialization
    void Start()
    {
        _gui = (GUISkin)Resources.Load("GUI/WebViewGUI");

        // Buttons are an eighth of the screen width and sit in each quarter, offset by half a
        // button. At a width of 800 they are 100 wide at x 50, 250, 450 and 650.
        float buttonSize = Screen.width * 0.125f;
        _backButtonRect = new Rect(buttonSize * 0.5f, Screen.height - buttonSize, buttonSize, buttonSize);
        _forwardButtonRect = new Rect(Screen.width * 0.25f + buttonSize * 0.5f, Screen.height - buttonSize, buttonSize, buttonSize);
        _reloadButtonRect = new Rect(Screen.width * 0.5f + buttonSize * 0.5f, Screen.height - buttonSize, buttonSize, buttonSize);
        _closeButtonRect = new Rect(Screen.width * 0.75f + buttonSize * 0.5f, Screen.height - buttonSize, buttonSize, buttonSize);

        // The background reaches 10 pixels past each side edge.
        _backgroundRect = new Rect(-10, 0, Screen.width + 20, Screen.height - buttonSize);
        _buttonBackgroundRect = new Rect(0, Screen.height - buttonSize, Screen.width, buttonSize);
    }

    void OnGUI()
    {
        if (_isOpen)
        {
            if (_gui != null)
            {
                GUI.Box(_backgroundRect, string.Empty, _gui.customStyles[0]);
                GUI.Box(_buttonBackgroundRect, string.Empty, _gui.customStyles[1]);
                if (GUI.Button(_closeButtonRect, string.Empty, _gui.customStyles[5]))
                {
                    if (_uiroot != null)
                    {
                        // The UI root is shown again, as on the plain-text fallback below.
                        _uiroot.gameObject.SetActive(true);
                    }
                    // Clearing the flag stops OnGUI from drawing the bar from the next frame on.
                    _isOpen = false;
                    Close();
                }
                if (_allButton)
                {
                    // GUI.Button returns true only on the frame it is clicked.
                    if (GUI.Button(_backButtonRect, string.Empty, _gui.customStyles[2]))
                    { Back(); }
                    if (GUI.Button(_forwardButtonRect, string.Empty, _gui.customStyles[3]))
                    { Forward(); }
                    if (GUI.Button(_reloadButtonRect, string.Empty, _gui.customStyles[4]))
                    { Reload(); }
                }
            }
            else
            {
                if (GUI.Button(_closeButtonRect, "close"))
                {
                    if (_uiroot != null)
                    {
                        _uiroot.gameObject.SetActive(true);
                    }
                    _isOpen = false;
                    Close();
                }
                if (_allButton)
                {
                    if (GUI.Button(_backButtonRect, "back"))
                    { Back(); }
                    if (GUI.Button(_forwardButtonRect, "forward"))
                    { Forward(); }
                    if (GUI.Button(_reloadButtonRect, "reload"))
                    { Reload(); }
                }
            }
        }
    }

    public bool IsWebOpen()
    {
        return _isOpen;
    }

	/// <summary>
	/// Opens the page after the current one, dropping any pages ahead of it, and shows OnGUI's
	/// button bar, with all buttons or only close.
	/// </summary>
	public void Open(string url, bool allbutton)
	{
        _allButton = allbutton;
        _isOpen = true;
        // For example, pages [a, b, c] at index 0 become [a], then adding d gives [a, d] at index
        // 1. On the first call, RemoveRange(0, 0) removes nothing.
        _pages.RemoveRange(_page + 1, _pages.Count - _page - 1);
        _pages.Add(url);
        _page++;
        Application.OpenURL(url);
	}

	public void Hide()
	{
	}
	
	public void Close()
	{
	}
	
	public void Back()
	{
		if(_page > 0)
		{
			// The index moves back before the URL is read, so the current position follows the
			// page opened.
			Application.OpenURL(_pages[--_page]);
		}
	}
	
	public void Forward()
	{
		if(_page < _pages.Count - 1)
		{
			Application.OpenURL(_pages[++_page]);
		}
	}
	
	public void Reload()
	{
		// Reopens the current history entry without changing the index.
		Application.OpenURL(_pages[_page]);
	}
	
	public void Stop()
	{
	}

	public void ShowAlertInWebview(float time, bool first)
	{
		if(first)
		{
		}
	}
}
