/*
 * On click, opens webUrl in the scene's OpenWebView if it is set. Then, for each configured entry,
 * it sends a chosen method name to the selected MonoBehaviour, with no argument, a bool or an int.
 * AddMono and RemoveMono grow and shrink that list of entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class eButton : MonoBehaviour {

    public string webUrl;
    public List<ACTIONDATA.MonoScript> monoScript = new List<ACTIONDATA.MonoScript>();
    private OpenWebView webView;

    public void OnClick()
    {
        // An empty URL skips the web view; the OpenWebView is looked up on first use and then
        // cached.
        if (webUrl != string.Empty && webUrl.Length > 0)
        {
            Debug.Log("Open URL :" + webUrl);
            if (webView == null)
            {
                webView = FindObjectOfType<OpenWebView>();
            }
            webView.Open(webUrl, true);
        }

        if (monoScript.Count > 0)
        {
            for (int i = 0; i < monoScript.Count; i++)
            {
                // Entries with no game object or an empty monos array are skipped.
                if (monoScript[i].gameobject != null && monoScript[i].monos.Length > 0)
                {
                    MonoBehaviour mono = monoScript[i].monos[monoScript[i].monoSelect];
                    // The message is sent only when methodSelect is inside the method array; for
                    // example, with three names, methodSelect 3 sends nothing.
                    if (monoScript[i].method.Length > 0 && monoScript[i].method.Length > monoScript[i].methodSelect)
                    {
                        if (monoScript[i].monoMod == ACTIONDATA.MonoMsgMod.No_Parameters)
                        {
                            // SendMessage calls the named method on every MonoBehaviour on the
                            // selected component's GameObject, not only on that component.
                            mono.SendMessage(monoScript[i].method[monoScript[i].methodSelect]);
                        }
                        else if (monoScript[i].monoMod == ACTIONDATA.MonoMsgMod.Boolean)
                        {
                            mono.SendMessage(monoScript[i].method[monoScript[i].methodSelect], monoScript[i].boolParameters);
                        }
                        else if (monoScript[i].monoMod == ACTIONDATA.MonoMsgMod.Integer)
                        {
                            mono.SendMessage(monoScript[i].method[monoScript[i].methodSelect], monoScript[i].intParameters);
                        }
                    }
                }
            }
        }
    }

    public void AddMono()
    {
        monoScript.Add(new ACTIONDATA.MonoScript());
    }

    public void RemoveMono(int index)
    {
        // An index at or past the end of the list is ignored.
        if (monoScript.Count > index)
        {
            monoScript.RemoveAt(index);
        }
    }
}
