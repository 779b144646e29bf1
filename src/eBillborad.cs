/*
 * Turns the object every frame to face the main camera, keeping only the rotation components
 * chosen by _type. When facing is turned off, it eases its local rotation back to 180 degrees
 * about Y. OnBillborad switches between the two modes, and facing is on from Awake.
 */
using UnityEngine;

public class eBillborad : MonoBehaviour {

    public BillboradType _type = BillboradType.Y;

    private Transform cameraTransform;

    private Quaternion restRotation = Quaternion.identity;

    private bool isBillborad = false;
    private bool isRestRot = false;


    // Use this for initialization
    void Awake()
    {
        cameraTransform = Camera.main.transform;
        // The rest pose is a half turn about Y.
        restRotation.eulerAngles = new Vector3(0, 180, 0);
        isBillborad = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (isRestRot)
        {
            // Slerp with factor deltaTime*5 covers about 8% of the remaining angle per frame at 60
            // fps, so the rotation approaches the rest pose gradually. It snaps once the Euler
            // angles are within 0.01.
            transform.localRotation = Quaternion.Slerp(transform.localRotation, restRotation, Time.deltaTime * 5);
            if (Vector3.Distance(transform.localRotation.eulerAngles, restRotation.eulerAngles) < 0.01f)
            {
                transform.localRotation = restRotation;
                isRestRot = false;
            }
        }

        if (isBillborad)
        {
            // LookAt sets the full rotation, which is then read back in local space and trimmed
            // per type. For Y, the quaternion (x, y, z, w) becomes (0, y, 0, w), a turn about Y
            // only.
            transform.LookAt(cameraTransform.position);
            Quaternion quaternion = transform.localRotation;
            switch (_type)
            {
                case BillboradType.X:
                    quaternion.y = 0;
                    quaternion.z = 0;
                    break;
                case BillboradType.Y:
                    quaternion.x = 0;
                    quaternion.z = 0;
                    break;
                case BillboradType.Z:
                    quaternion.x = 0;
                    quaternion.y = 0;
                    break;
                case BillboradType.XY:
                    quaternion.z = 0;
                    break;
                case BillboradType.YZ:
                    quaternion.x = 0;
                    break;
                case BillboradType.XZ:
                    quaternion.y = 0;
                    break;
                case BillboradType.XYZ:
                    break;
                default:
                    break;
            }
            transform.localRotation = quaternion;
        }
    }

    /// <summary>
    /// Enabling facing cancels any easing; disabling it stops facing and starts easing back to the
    /// rest pose.
    /// </summary>
    public void OnBillborad(bool enable)
    {
        isBillborad = enable;
        isRestRot = !enable;
        Debug.LogError("Enable:" + enable.ToString());
    }

    /// <summary>
    /// Each letter names a quaternion component that is kept; XYZ keeps the full look-at rotation.
    /// </summary>
    public enum BillboradType
    {
        X, Y, Z, XY, YZ, XZ, XYZ
    }

}
