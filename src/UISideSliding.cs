/*
 * Cycles a list of UIFade items through one slot, one item at a time. Start creates start, center
 * and end marker transforms as children, 512 units on either side of the origin along ToEndDirect,
 * moves every item after the first to the start marker, and queues the distinct items in list
 * order. For each step, the NextItemPop coroutine waits timeInterval and calls OnFade(true) on the
 * queue head with the end position. After 0.025 s it calls OnRealseFade on that item with the
 * start position and disables it, then dequeues it and calls OnFade(false) on the new head with
 * the center position. With loop set, each dequeued item rejoins the tail so the cycle repeats;
 * otherwise the coroutine ends when the queue empties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;

/// <summary>
/// 內部若沒有得到UIFade元件則Start無效果^^"
/// </summary>
public class UISideSliding : MonoBehaviour
{
    #region Define Enum

    public enum DirectType
    {
        Left, 
        Right, 
        Top, 
        Bottom
    }
    #endregion

    public List<UIFade> ufList;
    public Queue<UIFade> uiQueue;
    public float timeInterval;
    public bool loop;

    private Transform center;
    private Transform end;
    private Transform start;
    [SerializeField] public DirectType ToEndDirect;


    private UIFade uiFade;

    // Use this for initialization
    void Start()
    {        
        CreateSCEPoints();

        uiQueue = new Queue<UIFade>();
        // The Contains check keeps an item listed twice in ufList from being queued twice.
        ufList.ForEach(uifade => 
        {
            if (!uiQueue.Contains(uifade))
            {
                uiQueue.Enqueue(uifade);
            }
        });

        StartCoroutine(NextItemPop());
    }

    private void OnEnable()
    {
        if (uiQueue != null)
        {
            if(uiQueue.Count > 0)
                StartCoroutine(NextItemPop());
        }        
        
    }

    private void OnDisable()
    {
        
    }

    IEnumerator NextItemPop()
    {
        while (uiQueue.Count > 0)
        {
            yield return new WaitForSeconds(timeInterval);
            var uf = GetCurrent();
            uf.enabled = true;
            uf.OnFade(true, end.localPosition);

            yield return new WaitForSeconds(0.025f);
            uf.OnRealseFade(start.localPosition);
            uf.enabled = false;


            uf = null;
            uf = GetNext();

            // Null means the queue has emptied, which can only happen without loop, and it ends
            // the cycle.
            if (uf == null)
                yield break;

            uf.enabled = true;
            uf.gameObject.SetActive(true);
            uf.OnFade(false, center.localPosition);
        }
    }

    /// <summary>
    /// 創建陣列前端 中間 陣列底部
    /// </summary>
    void CreateSCEPoints()
    {
        start = new GameObject("Start Point").transform;
        start.transform.SetParent(this.transform);
        start.localPosition = Vector3.zero;
        center = new GameObject("Center Point").transform;
        center.transform.SetParent(this.transform);
        center.localPosition = Vector3.zero;
        end = new GameObject("End Point").transform;
        end.transform.SetParent(this.transform);
        end.localPosition = Vector3.zero;
        switch (ToEndDirect)
        {
            case DirectType.Left:
                // For Left, start is (512,0,0) and end is (-512,0,0), while center stays at the
                // origin.
                start.localPosition = Vector2.right * 512;
                end.localPosition = Vector3.left * 512;
                break;
            case DirectType.Right:
                start.localPosition = Vector2.left * 512;
                end.localPosition = Vector3.right * 512;
                break;
            case DirectType.Top:
                start.localPosition = -Vector2.up * 512;
                end.localPosition = Vector3.up * 512;
                break;
            case DirectType.Bottom:
                start.localPosition = Vector2.up * 512;
                end.localPosition = -Vector3.up * 512;
                break;
            default:
                break;
        }

        SetElementToS();
    }

    void SetElementToS()
    {
        // Index 0 is skipped, so the first item keeps its own position while all the others wait
        // at the start marker.
        for (int i = 1; i < ufList.Count; i++)
        {
            ufList[i].transform.localPosition = start.localPosition;
        }
    }

    UIFade GetCurrent()
    {
        return uiQueue.Peek();
    }


    UIFade GetNext()
    {
        uiFade = uiQueue.Dequeue();

        if (loop)
            uiQueue.Enqueue(uiFade);
        return uiQueue.Count.Equals(0) ? null : uiQueue.Peek();
    }
}
