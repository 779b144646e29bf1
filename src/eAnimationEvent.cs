/*
 * Holds a list of configurable actions that PlayAnimationEvents runs by index. Each action first
 * applies its objectEnabled entries in order: it toggles renderers and colliders under an object,
 * sets the object active or inactive, or instantiates it. It then sends its monoScript entries as
 * SendMessage calls with no argument, a bool or an int. The Add and Remove methods edit the lists
 * by index and do nothing when an index is at or past the count.
 */
using UnityEngine;
using System.Collections.Generic;

public class eAnimationEvent : MonoBehaviour
{
	public List<ACTIONDATA.Action> events = new List<ACTIONDATA.Action>();
	
	public void PlayAnimationEvents(int index)
	{
		if (events.Count > index) {
			if (events [index].objectEnabled.Count > 0) {
				for (int i = 0; i < events [index].objectEnabled.Count; i++) {
					switch (events [index].objectEnabled [i].enabledMode) {
					
					// The Renderer modes only hide or show through RendererObject, whereas the
					// Enabled modes change the GameObject's active state, which also stops its
					// components and children.
					case ACTIONDATA.EnabledMod.Renderer_ON:
						RendererObject (events [index].objectEnabled [i].objects, true);
						break;
					
					case ACTIONDATA.EnabledMod.Renderer_OFF:
						RendererObject (events [index].objectEnabled [i].objects, false);
						break;
					
					case ACTIONDATA.EnabledMod.Enabled_ON:
						events [index].objectEnabled [i].objects.SetActive (true);
						break;
					
					case ACTIONDATA.EnabledMod.Enabled_OFF:
						events [index].objectEnabled [i].objects.SetActive (false);
						break;
					
					case ACTIONDATA.EnabledMod.Instantiate:
						// When enabledPos is null, the copy takes this object's position and
						// rotation instead.
						if (events [index].objectEnabled [i].enabledPos != null) {
							Instantiate (events [index].objectEnabled [i].objects, events [index].objectEnabled [i].enabledPos.position, events [index].objectEnabled [i].enabledPos.rotation);
						} else {
							Instantiate (events [index].objectEnabled [i].objects, gameObject.transform.position, gameObject.transform.rotation);
						}
						break;
					}
				}
			}

			if (events [index].monoScript.Count > 0) {
				for (int i = 0; i < events [index].monoScript.Count; i++) {
					// Entries with no gameobject or an empty monos array are skipped.
					if (events [index].monoScript [i].gameobject != null && events [index].monoScript [i].monos.Length > 0) {
						// monoSelect picks the target component from monos; the next check
						// requires methodSelect to index into method before anything is sent.
						var m = events [index].monoScript [i].monos [events [index].monoScript [i].monoSelect];
						if (events [index].monoScript [i].method.Length > 0 && events [index].monoScript [i].method.Length > events [index].monoScript [i].methodSelect) {
							// A monoMod value other than these three sends nothing.
							if (events [index].monoScript [i].monoMod == ACTIONDATA.MonoMsgMod.No_Parameters) {
								m.SendMessage (events [index].monoScript [i].method [events [index].monoScript [i].methodSelect]);
							} else if (events [index].monoScript [i].monoMod == ACTIONDATA.MonoMsgMod.Boolean) {
								m.SendMessage (events [index].monoScript [i].method [events [index].monoScript [i].methodSelect], events [index].monoScript [i].boolParameters);
							} else if (events [index].monoScript [i].monoMod == ACTIONDATA.MonoMsgMod.Integer) {
								m.SendMessage (events [index].monoScript [i].method [events [index].monoScript [i].methodSelect], events [index].monoScript [i].intParameters);
							}
						}
					}
				}
			}
		}
	}

    #region Event
	public void RemoveMonoScript(int index, int i)
	{
		if (events.Count > index) {
			if (events [index].monoScript.Count > i) {
				events [index].monoScript.RemoveAt (i);
			}
		}
	}

	public void AddMonoScript(int index)
	{
		if (events.Count > index) {
			events[index].monoScript.Add (new ACTIONDATA.MonoScript());
		}
	}

	public void RemoveObjectEnabled(int index, int i)
	{
		if (events.Count > index) {
			if (events [index].objectEnabled.Count > i) {
				events [index].objectEnabled.RemoveAt (i);
			}
		}
	}
	
	public void AddObjectEnabled(int index)
	{
		if (events.Count > index) {
			events[index].objectEnabled.Add (new ACTIONDATA.ObjectEnabled());
		}
	}

	public void RemoveEvents(int index)
	{
		if (events.Count > index) {
			events.RemoveAt (index);
		}
	}

	public void AddEvents()
	{
		events.Add (new ACTIONDATA.Action ());
	}
    #endregion

    /// <summary>
    /// Passing true includes inactive children, and only the Renderer and Collider components are
    /// switched, so the object's active state is left unchanged.
    /// </summary>
    private void RendererObject(GameObject r, bool e) 
    {
        Renderer[] rs = r.GetComponentsInChildren<Renderer>(true);
        Collider[] cs = r.GetComponentsInChildren<Collider>(true);
        foreach (Renderer item in rs)
        {
            item.enabled = e;
        }

        foreach (Collider item in cs)
        {
            item.enabled = e;
        }
    }
}
