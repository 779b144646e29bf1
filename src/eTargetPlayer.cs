/*
 * Plays timed sequences described by ActionList entries, each holding time-stamped actions, a
 * total length and a play mode. Play turns the chosen entry's times into a list of waits. The
 * PlayTarget coroutine walks those waits, and at each step it toggles renderers, colliders or
 * active state, spawns objects, or sends a message to a chosen component. After the final wait the
 * sequence ends, restarts, or jumps to another entry. The Add and Remove methods edit the nested
 * lists by index and skip the edit when an index is too large.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class eTargetPlayer : MonoBehaviour {
    /// <summary>
    /// Index of the entry being played. PlayTarget reads it at every step, so it must stay valid
    /// while a sequence runs.
    /// </summary>
    public int currentActionIndex = 0;
    public List<ACTIONDATA.ActionList> actionList = new List<ACTIONDATA.ActionList>(); 

    /// <summary>
    /// One wait before each action plus a trailing wait, rebuilt by Play, so it always holds one
    /// more element than the entry's action list.
    /// </summary>
    public List<float> currentActionTime = new List<float>();

    void Start()
    {
        // Starts hidden: renderers and colliders on this object and on all children, active or
        // not, are disabled until an action shows them.
        RendererObject(this.gameObject, false);
    }

    public void Play(int index)
    {
        // Any running sequence is stopped first, even if index is invalid. In that case nothing
        // restarts, and currentActionTime keeps its old contents.
        StopAllCoroutines();
        currentActionIndex = index;
        if(currentActionIndex < actionList.Count && actionList[currentActionIndex].action.Count > 0)
        {
            currentActionTime.Clear();
            // Times become gaps between consecutive actions, which assumes they ascend. Example:
            // action times 1, 3, 4 with length 6 give waits 1, 2, 1 and a trailing 2.
            currentActionTime.Add(actionList[currentActionIndex].action[0].time);

            for(int i = 1; i < actionList[currentActionIndex].action.Count;i++)
            {
                float p = actionList[currentActionIndex].action[i].time - actionList[currentActionIndex].action[i - 1].time;
                currentActionTime.Add(p);
            }

            // The trailing wait covers the span from the last action to the entry's length, after
            // which the play mode is applied.
            currentActionTime.Add(actionList[currentActionIndex].length - actionList[currentActionIndex].action[actionList[currentActionIndex].action.Count - 1].time);

            StartCoroutine(PlayTarget());
        }
    }

    public void Stop()
    {
        StopAllCoroutines();
        RendererObject(this.gameObject,false);
    }

    IEnumerator PlayTarget()
    {
        // Count-1 iterations equals the number of actions. Step i waits currentActionTime[i] and
        // then fires action i, leaving the last wait for after the loop.
        for(int i=0;i<currentActionTime.Count-1;i++)
        {
            yield return new WaitForSeconds(currentActionTime[i]);
            if(actionList[currentActionIndex].action[i].objectEnabled.Count > 0)
            {
                for(int j=0;j<actionList[currentActionIndex].action[i].objectEnabled.Count;j++)
                {
                    switch(actionList[currentActionIndex].action[i].objectEnabled[j].enabledMode)
                    {
                        // The Renderer modes hide or show through renderers and colliders while
                        // the object stays active. The Enabled modes switch the whole GameObject
                        // with SetActive.
                        case ACTIONDATA.EnabledMod.Renderer_ON:
                            RendererObject(actionList[currentActionIndex].action[i].objectEnabled[j].objects, true);
                            break;
                        case ACTIONDATA.EnabledMod.Renderer_OFF:
                            RendererObject(actionList[currentActionIndex].action[i].objectEnabled[j].objects, false);
                            break;
                        case ACTIONDATA.EnabledMod.Enabled_ON:
                            actionList[currentActionIndex].action[i].objectEnabled[j].objects.SetActive(true);
                            break;
                        case ACTIONDATA.EnabledMod.Enabled_OFF:
                            actionList[currentActionIndex].action[i].objectEnabled[j].objects.SetActive(false); 
                            break;
                        // Spawns a copy at enabledPos when one is assigned, otherwise at this
                        // object's position and rotation. Spawned copies are not tracked or
                        // removed by the player.
                        case ACTIONDATA.EnabledMod.Instantiate:
                            if (actionList[currentActionIndex].action[i].objectEnabled[j].enabledPos != null)
                            {
                                Instantiate(actionList[currentActionIndex].action[i].objectEnabled[j].objects, actionList[currentActionIndex].action[i].objectEnabled[j].enabledPos.position, actionList[currentActionIndex].action[i].objectEnabled[j].enabledPos.rotation);
                            }
                            else
                            {
                                Instantiate(actionList[currentActionIndex].action[i].objectEnabled[j].objects, this.gameObject.transform.position, this.gameObject.transform.rotation);
                            }
                            break;
                    }
                }
            }
            if(actionList[currentActionIndex].action[i].monoScript.Count > 0)
            {
                for(int j=0;j<actionList[currentActionIndex].action[i].monoScript.Count;j++)
                {
                    // A target is only messaged when a GameObject is assigned and at least one
                    // component is listed. The method index is range-checked against the method
                    // names before sending.
                    if(actionList[currentActionIndex].action[i].monoScript[j].gameobject != null && actionList[currentActionIndex].action[i].monoScript[j].monos.Length > 0)
                    {
                        MonoBehaviour monos = actionList[currentActionIndex].action[i].monoScript[j].monos[actionList[currentActionIndex].action[i].monoScript[j].monoSelect];
                        if(actionList[currentActionIndex].action[i].monoScript[j].method.Length > 0 && actionList[currentActionIndex].action[i].monoScript[j].method.Length > actionList[currentActionIndex].action[i].monoScript[j].methodSelect)
                        {
                            // SendMessage invokes the named method on every MonoBehaviour of the
                            // selected component's GameObject, passing nothing, the bool or the
                            // int. Any other mode sends nothing.
                            switch (actionList[currentActionIndex].action[i].monoScript[j].monoMod)
                            {
                                case ACTIONDATA.MonoMsgMod.No_Parameters:
                                    monos.SendMessage(actionList[currentActionIndex].action[i].monoScript[j].method[actionList[currentActionIndex].action[i].monoScript[j].methodSelect]);
                                    break;
                                case ACTIONDATA.MonoMsgMod.Boolean:
                                    monos.SendMessage(actionList[currentActionIndex].action[i].monoScript[j].method[actionList[currentActionIndex].action[i].monoScript[j].methodSelect], actionList[currentActionIndex].action[i].monoScript[j].boolParameters);
                                    break;
                                case ACTIONDATA.MonoMsgMod.Integer:
                                    monos.SendMessage(actionList[currentActionIndex].action[i].monoScript[j].method[actionList[currentActionIndex].action[i].monoScript[j].methodSelect], actionList[currentActionIndex].action[i].monoScript[j].intParameters);
                                    break;
                            }
                        }
                    }
                }
            }
        }
        // Loop starts a fresh run over the same waits while this run ends. Custom goes through
        // Play, which rebuilds the waits for loopIndex. Any other mode ends the sequence with
        // objects left as the last action set them.
        yield return new WaitForSeconds(currentActionTime[currentActionTime.Count-1]);
        switch(actionList[currentActionIndex].playMode)
        {
            case ACTIONDATA.PlayMode.Loop:
                StartCoroutine(PlayTarget());
                break;
            case ACTIONDATA.PlayMode.Custom:
                Play(actionList[currentActionIndex].loopIndex);
                break;
        }
    }

    private void RendererObject(GameObject r, bool e)
    {
        // Passing true includes inactive children, so a renderer disabled here stays disabled even
        // after its object is later activated.
        Renderer[] renderers = r.GetComponentsInChildren<Renderer>(true);
        Collider[] colliders = r.GetComponentsInChildren<Collider>(true);

        //获取当前Renderer组件，设置其显示状态。

        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = e;
        }

        foreach(Collider c in colliders)
        {
            c.enabled = e;
        }
    }

    public void RemoveMonoScript(int index,int i,int b)
    {
        // index picks the entry, i the timed action and b the item in that action's monoScript
        // list.
        if(actionList.Count > index && actionList[index].action.Count > i && actionList[index].action[i].monoScript.Count > b)
        {
            actionList[index].action[i].monoScript.RemoveAt(b);
        }
    }

    public void AddMonoScript(int index,int i)
    {
        if(actionList.Count > index && actionList[index].action.Count > i)
        {
            actionList[index].action[i].monoScript.Add(new ACTIONDATA.MonoScript());
        }
    }

    public void RemoveObjectEnabled(int index,int i,int b)
    {
        if(actionList.Count > index && actionList[index].action.Count > i && actionList[index].action[i].objectEnabled.Count > b)
        {
            actionList[index].action[i].objectEnabled.RemoveAt(b);
        }
    }

    public void AddObjectEnabled(int index ,int i)
    {
        if(actionList.Count > index && actionList[index].action.Count > i)
        {
            actionList[index].action[i].objectEnabled.Add(new ACTIONDATA.ObjectEnabled());
        }
    }

    /// <summary>
    /// The new action is appended at the end; Play's gap calculation expects its time to be no
    /// earlier than the previous action's.
    /// </summary>
    public void AddTime(int index)
    {
        if(actionList.Count > index)
        {
            actionList[index].action.Add(new ACTIONDATA.Action());
        }
    }

    public void RemoveTime(int index,int i)
    {
        if(actionList.Count > index && actionList[index].action.Count >  i)
        {
            actionList[index].action.RemoveAt(i);
        }
    }

    public void AddAction()
    {
        actionList.Add(new ACTIONDATA.ActionList());
    }

    /// <summary>
    /// Removing an entry shifts later entries down by one, so currentActionIndex and any loopIndex
    /// values beyond it then point at different entries.
    /// </summary>
    public void RemoveAction(int index)
    {
        if(index < actionList.Count)
        {
            actionList.RemoveAt(index);
        }
    }
}
