/*
 * Moves a RectTransform's anchored position toward direct by a Lerp fraction of deltaTime times
 * moveSpeed each call.
 */
using System;
using UnityEngine;

[Serializable]
public class UIMoveData
{
    public Vector2 direct;
    public RectTransform trans;
    public float moveSpeed;
    public Action method;
}

public class UITools
{
    public static void UIMoveTo(ref UIMoveData umd)  
    {
        var cur = Vector2.Lerp(umd.trans.anchoredPosition, umd.direct, Time.deltaTime * umd.moveSpeed);
        umd.trans.anchoredPosition = cur;
    }
}
