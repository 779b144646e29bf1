/*
 * Lets a one-finger drag move, rotate or scale target transforms, depending on which mode flag is
 * set. The OnSet*State methods pick exactly one mode. InitController assigns the transforms and
 * resets them. EnabledController(true) must be called before any drag has effect, because Start
 * turns the controller off and selects rotation. screenMode with screenState, or scenesState,
 * chooses how the drag axes map to the target's axes, and frontCameraMode turns off every mode.
 */
using UnityEngine;

public class TargetController : MonoBehaviour
{
    /// <summary>
    /// The drag delta of the current frame. x is stored negated, so -x is the raw horizontal delta.
    /// </summary>
    private float x;
    private float y;
    public bool mIsMove;
    public bool mIsRotate;
    public bool mIsScale;
    public Transform positionObject;
    public Transform rotationObject;
    public bool frontCameraMode;
    public bool screenMode;
    public int screenState;
    public int scenesState;
    private bool mIsController;

    /// <summary>
    /// These rates multiply the per-frame drag delta. Scale is held between minSize and maxSize.
    /// </summary>
    private float moveSpeed = 50;
    private float rotateSpeed = 350;
    private float scaleSpeed = 2;
    private float minSize = 0.2f;
    private float maxSize = 8;

    /// <summary>
    /// Only the first set flag, checked in the order move, rotate, scale, has its transform reset.
    /// </summary>
    public void OnSetRestState()
    {
        if(mIsMove)
        {
            positionObject.localPosition = new Vector3(0, 0, 0);
        }
        else if(mIsRotate)
        {
            rotationObject.localRotation = Quaternion.identity;
        }
        else if(mIsScale)
        {
            positionObject.localScale = new Vector3(1, 1, 1);
        }
    }

    public void OnSetPositionState()
    {
        mIsMove = true;
        mIsRotate = false;
        mIsScale = false;
    }

    public void OnSetRotationState()
    {
        mIsMove = false;
        mIsRotate = true;
        mIsScale = false;
    }

    public void OnSetScaleState()
    {
        mIsMove = false;
        mIsRotate = false;
        mIsScale = true;
    }

    /// <summary>
    /// Returns 0 for move, 1 for rotate and 2 for scale. No flag or several flags also return 0.
    /// </summary>
    public int GetControllerState()
    {
        if(mIsMove && !mIsRotate && !mIsScale)
        {
            return 0;
        }
        else if (mIsRotate && !mIsMove && !mIsScale)
        {
            return 1;
        }
        else if (mIsScale && !mIsMove && !mIsRotate)
        {
            return 2;
        }
        return 0;
    }

    public void EnabledScreenMode(bool e)
    {
        screenMode = e;
    }

    public void EnabledController(bool e)
    {
        mIsController = e;
    }

    /// <summary>
    /// positionObject carries position and scale, while rotationObject carries rotation. They may
    /// be the same transform.
    /// </summary>
    public void InitController(Transform p, Transform r, int scenes, int screen)
    {
        positionObject = p;
        rotationObject = r;
        screenState = screen;
        scenesState = scenes;

        //Default Nature State
        positionObject.localPosition = new Vector3(0, 0, 0);
        rotationObject.localRotation = Quaternion.identity;
        positionObject.localScale = new Vector3(1, 1, 1);
    }

    public void RestTarget()
    {
        positionObject.localPosition = new Vector3(0, 0, 0);
        rotationObject.localRotation = Quaternion.identity;
        positionObject.localScale = new Vector3(1, 1, 1);
    }

    void DefaultController()
    {
        if(mIsController)
        {
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    // Horizontal delta is negated here and negated again in the move and scale
                    // formulas.
                    x = -Input.GetAxis("Mouse X");
                    y = Input.GetAxis("Mouse Y");

                    if (mIsMove && !frontCameraMode)
                    {
                        if (!screenMode)
                        {
                            // Translate works in positionObject's local space. Horizontal drag
                            // moves along local X and vertical drag along local Z.
                            positionObject.transform.Translate(new Vector3(-x, 0, y) * moveSpeed * Time.deltaTime);
                        }
                        else
                        {
                            if (screenState == 0)
                            {
                                positionObject.transform.Translate(new Vector3(-x, 0, y) * moveSpeed * Time.deltaTime);
                            }
                            else if (screenState == 1)
                            {
                                // Vertical drag moves along -X and horizontal drag along +Z,
                                // because -x is the raw horizontal delta.
                                positionObject.transform.Translate(new Vector3(-y, 0, -x) * moveSpeed * Time.deltaTime);
                            }
                            else if (screenState == 2)
                            {
                                // Moves in the local XY plane instead of the ground plane. Other
                                // screenState values do not move the target.
                                positionObject.transform.Translate(new Vector3(-x, y, 0) * moveSpeed * Time.deltaTime);
                            }
                        }
                    }
                    if (mIsRotate && !frontCameraMode)
                    {
                        if (!screenMode)
                        {
                            if (scenesState == 0)
                            {
                                // Pitches around the object's own X axis by vertical drag, then
                                // turns around world Z by horizontal drag. At 350 degrees per
                                // second, y 0.1 and deltaTime 0.016, that pitch is 0.56 degrees.
                                rotationObject.Rotate(new Vector3(y, 0, 0) * Time.deltaTime * rotateSpeed, Space.Self);
                                rotationObject.Rotate(new Vector3(0, 0, x) * Time.deltaTime * rotateSpeed, Space.World);
                            }
                            else if (scenesState == 1)
                            {
                                // scenesState 1 turns around world Y instead of world Z. Other
                                // scenesState values do not rotate.
                                rotationObject.Rotate(new Vector3(y, 0, 0) * Time.deltaTime * rotateSpeed, Space.Self);
                                rotationObject.Rotate(new Vector3(0, x, 0) * Time.deltaTime * rotateSpeed, Space.World);
                            }
                        }
                        else
                        {
                            if (screenState == 0)
                            {
                                rotationObject.Rotate(new Vector3(y, 0, 0) * Time.deltaTime * rotateSpeed, Space.Self);
                                rotationObject.Rotate(new Vector3(0, 0, x) * Time.deltaTime * rotateSpeed, Space.World);
                            }
                            else if (screenState == 1)
                            {
                                // In screen mode, states 1 and 2 rotate the same way, and both
                                // match scenesState 1.
                                rotationObject.Rotate(new Vector3(y, 0, 0) * Time.deltaTime * rotateSpeed, Space.Self);
                                rotationObject.Rotate(new Vector3(0, x, 0) * Time.deltaTime * rotateSpeed, Space.World);
                            }
                            else if (screenState == 2)
                            {
                                rotationObject.Rotate(new Vector3(y, 0, 0) * Time.deltaTime * rotateSpeed, Space.Self);
                                rotationObject.Rotate(new Vector3(0, x, 0) * Time.deltaTime * rotateSpeed, Space.World);
                            }
                        }
                    }
                    if (mIsScale && !frontCameraMode)
                    {
                        if (!screenMode)
                        {
                            // Vertical drag scales all axes equally. With y 0.5, scaleSpeed 2 and
                            // deltaTime 0.02, each axis grows by 0.02.
                            positionObject.transform.localScale += new Vector3(y, y, y) * scaleSpeed * Time.deltaTime;
                        }
                        else
                        {
                            if (screenState == 1)
                            {
                                // In screenState 1, -x is the raw horizontal delta, so horizontal
                                // drag scales instead.
                                positionObject.transform.localScale += new Vector3(-x, -x, -x) * scaleSpeed * Time.deltaTime;
                            }
                            else
                            {
                                positionObject.transform.localScale += new Vector3(y, y, y) * scaleSpeed * Time.deltaTime;
                            }
                        }
                        // Only x is checked, but all three axes are set, so the scale is forced
                        // uniform between 0.2 and 8.
                        if (positionObject.transform.localScale.x <= minSize)
                        {
                            positionObject.transform.localScale = new Vector3(minSize, minSize, minSize);
                        }
                        if (positionObject.transform.localScale.x >= maxSize)
                        {
                            positionObject.transform.localScale = new Vector3(maxSize, maxSize, maxSize);
                        }
                    }
                }
            }
        }
    }
    // Use this for initialization
    void Start() 
    {
        // Overrides any inspector values: rotation mode, no screen mapping and the controller off.
        frontCameraMode = false;
        screenMode = false;
        screenState = 0;
        scenesState = 0;

        mIsMove = false;
        mIsRotate = true;
        mIsScale = false;
        mIsController = false;
    }

    // Update is called once per frame
    void Update()
    {
        DefaultController();
    }
}
