/*
 * Turns the object half a turn about Z for -1, and resets its local rotation for any other value.
 */
using UnityEngine;

public class Change2DOverlay : MonoBehaviour
{
    public void ChangeOverlay(int i)
    {
        Quaternion q = Quaternion.identity;
        if (i == -1)
        {
            q.eulerAngles = new Vector3(0, 0, -180);
        }
        transform.localRotation = q;
    }
}
