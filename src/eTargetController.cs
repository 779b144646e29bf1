/*
 * Turns one-finger drags into moving, rotating or uniformly scaling a model held by two
 * transforms. positionObject receives translation and scale, and rotationObject receives rotation.
 * One mode is active at a time, chosen through the OnSet…State methods, and nothing happens until
 * EnabledController(true). How drag axes map onto transform axes depends on the front-camera flag,
 * the screen-mode flag, and the screenState and scenesState values given to InitController. Start
 * resets all of these, so InitController and the switches must be called after Start or their
 * values are overwritten.
 */
using UnityEngine;

/// <summary>
/// 识别后自定义控制
/// </summary>
public class eTargetController : MonoBehaviour {
    /// <summary>
    /// 是否启用Custom操作
    /// </summary>
    [SerializeField]
    public bool mIsController = false;
    /// <summary>
    /// Per-second multipliers on the drag axes, for translation units, degrees and scale units
    /// respectively.
    /// </summary>
    private float moveSpeed = 150f;
    private float rotateSpeed = 50f;
    private float scaleSpeed = 0.5f;
    /// <summary>
    /// Latest drag deltas: x is the negated horizontal axis and y the vertical axis.
    /// </summary>
    private float x, y;
    /// <summary>
    /// The OnSet…State setters keep exactly one of these true.
    /// </summary>
    private bool mIsMove = false, mIsRotate = false, mIsScale = false;
    //模型缩放最小最大值
    private float minSize = 0.2f, maxSize = 8f;
    /// <summary>
    /// 位置*子物体
    /// </summary>
    private Transform positionObject; 
    /// <summary>
    /// 旋转*空物体
    /// </summary>
    private Transform rotationObject;
    /// <summary>
    /// Switches read every frame by DefaultController.
    /// </summary>
    private bool frontCameraMode = false;
    private bool screenMode = false;
    /// <summary>
    /// screenState chooses among 0, 1 and 2 only when screenMode is on. scenesState chooses 0 or 1
    /// for rotation only when screenMode is off. Other values skip those move and rotate branches.
    /// </summary>
    private int screenState = 0;
    private int scenesState = 0;
    /// <summary>
    /// 初始化模型的父物体和子物体
    /// </summary>
    /// <param name="p">子物体</param>
    /// <param name="r">父物体</param>
    /// <param name="scenes">场景状态 0室内 - 1室外</param>
    /// <param name="screen">屏幕状态 0横 - 1左 - 2竖</param>
    public void InitController(Transform p,Transform r,int scenes,int screen)
    {
        // Puts the model at the parent's origin with no local rotation and unit scale. p and r
        // must be non-null, since they are used here and on every drag afterwards.
        positionObject = p;
        rotationObject = r;
        screenState = screen;
        scenesState = scenes;

        positionObject.localPosition = new Vector3(0f,0f,0f);
        rotationObject.localRotation = Quaternion.identity;
        positionObject.localScale = new Vector3(1f,1f,1f);
    }

    /// <summary>
    /// 设置模型位置归原点
    /// </summary>
    public void OnSetRestState()
    {
        // Only the transform that belongs to the current mode is reset; if no mode is set, nothing
        // changes.
        if(mIsMove)
        {
            positionObject.localPosition = new Vector3(0f, 0f, 0f);
        }
        else if(mIsRotate)
        {
            rotationObject.localRotation = Quaternion.identity;
        }
        else if(mIsScale)
        {
            positionObject.localScale = new Vector3(1f, 1f, 1f);
        }
    }
    /// <summary>
    /// 设置移动状态
    /// </summary>
    public void OnSetPositionState()
    {
        mIsMove = true;
        mIsRotate = false;
        mIsScale = false;
    }
    /// <summary>
    /// 设置旋转状态
    /// </summary>
    public void OnSetRotationState()
    {
        mIsMove = false;
        mIsRotate = true;
        mIsScale = false;
    }
    /// <summary>
    /// 设置缩放状态
    /// </summary>
    public void OnSetScaleState()
    {
        mIsMove = false;
        mIsRotate = false;
        mIsScale = true;
    }
    /// <summary>
    /// 获取当前状态
    /// </summary>
    /// <returns>控制器状态</returns>
    public int GetControllerState()
    {
        // Returns 0 for move, 1 for rotate and 2 for scale. If no flag or more than one flag is
        // set it falls back to 0, so 0 also covers "no mode".
        if(mIsMove && !mIsRotate && !mIsScale)
        {
            return 0;//移动
        }
        else if(mIsRotate && !mIsMove && !mIsScale)
        {
            return 1;//旋转
        }
        else if(mIsScale && !mIsMove && !mIsRotate)
        {
            return 2;//缩放
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// 改变前置摄像头开关
    /// </summary>
    /// <param name="e"></param>
    public void EnabledFrontCamrea(bool e)
    {
        frontCameraMode = e;
    }
    /// <summary>
    /// 改变横屏模式开关
    /// </summary>
    /// <param name="e"></param>
    public void EnabledScreenMode(bool e)
    {
        screenMode = e;
    }
    /// <summary>
    /// 改变开关
    /// </summary>
    /// <param name="e"></param>
    public void EnabledController(bool e)
    {
        mIsController = e;
    }

    /// <summary>
    /// Runs before the first Update and overwrites anything set earlier. Rotate becomes the default
    /// mode, and every switch, including mIsController, is turned off.
    /// </summary>
    void Start () {
        frontCameraMode = false;
        screenMode = false;
        screenState = 0;
        scenesState = 0;
        mIsMove = false;
        mIsRotate = true;
        mIsScale = false;
        mIsController = false;
    }
	
	void Update () {
        DefaultController();
    }

    /// <summary>
    /// 自定义控制
    /// </summary>
    private void DefaultController()
    {
        if(mIsController)
        {
            // Only a single finger that is moving counts; two fingers, a resting finger, or no
            // touch input at all leave the model unchanged.
            if(Input.touchCount == 1)
            {
                if(Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    // The delta comes from the Mouse X/Mouse Y axes rather than the touch itself,
                    // so it relies on touches being reported as mouse movement and on the axes'
                    // sensitivity.
                    x = -Input.GetAxis("Mouse X");
                    y = Input.GetAxis("Mouse Y");
                    if (mIsMove)
                    {
                        if(!frontCameraMode)
						{
							//普通模式 横屏左移
							if(!screenMode)
							{
								// Translate uses positionObject's own axes: horizontal drag maps
								// to X and vertical drag to Z. Example: Mouse X 0.5, Mouse Y 0.2
								// and a 0.02 s frame give x = -0.5 and a move of (0.5, 0,
								// 0.2)*150*0.02 = (1.5, 0, 0.6).
								positionObject.transform.Translate(new Vector3(-x, 0f, y) * moveSpeed * Time.deltaTime);
							}
							else
							{
								//竖屏左移
								if(screenState == 0)
									positionObject.transform.Translate(new Vector3(-x, 0f, y) * moveSpeed * Time.deltaTime);

								//横屏左移
								if(screenState == 1)
									positionObject.transform.Translate(new Vector3(-y, 0f, -x) * moveSpeed * Time.deltaTime);

								//竖屏反转左移
								if(screenState == 2)
									positionObject.transform.Translate(new Vector3(-x, y, 0f) * moveSpeed * Time.deltaTime);
							}
						}
						else
						{
							//前置模式 横屏左移
							if(!screenMode)
							{
								// Front-camera movement uses x instead of -x, reversing the
								// horizontal component compared with the rear-camera case.
								positionObject.transform.Translate(new Vector3(x, 0f, y) * moveSpeed * Time.deltaTime);
							}
							else
							{
								//竖屏左移
								if(screenState == 0)
									positionObject.transform.Translate(new Vector3(x, 0f, y) * moveSpeed * Time.deltaTime);

								 //横屏左移
                                if (screenState == 1)
                                    positionObject.transform.Translate(new Vector3(-y, 0f, x) * moveSpeed * Time.deltaTime);

								//竖屏反转左移
								if(screenState == 2)
									positionObject.transform.Translate(new Vector3(x, y, 0f) * moveSpeed * Time.deltaTime);
							}
						}
                    }
                    // These mode checks are separate ifs, but the setters leave only one flag
                    // true, so only one block runs.
                    if (mIsRotate)
                    {
                        if(!frontCameraMode)
						{
							//普通模式 横屏旋转
							if(!screenMode)
							{
								//室内竖屏旋转
								if(scenesState == 0)
								{
									// Vertical drag pitches around the world X axis. Horizontal
									// drag turns the object about its own Z axis for scenesState 0
									// or its own Y axis for scenesState 1. With y = 0.2, a 0.02 s
									// frame and rotateSpeed 50, the pitch is 0.2*0.02*50 = 0.2
									// degrees.
									rotationObject.Rotate(new Vector3(y, 0f, 0f) * Time.deltaTime * rotateSpeed, Space.World);
									rotationObject.Rotate(new Vector3(0f, 0f, x) * Time.deltaTime * rotateSpeed, Space.Self);
								}
								//室外横屏旋转
								else if(scenesState == 1)
								{
									rotationObject.Rotate(new Vector3(y, 0f, 0f) * Time.deltaTime * rotateSpeed, Space.World);
									rotationObject.Rotate(new Vector3(0f, x, 0f) * Time.deltaTime * rotateSpeed, Space.Self);
								}
							}
							else
							{
								//竖屏旋转
								if(screenState == 0)
								{
									rotationObject.Rotate(new Vector3(y, 0f, 0f) * Time.deltaTime * rotateSpeed, Space.World);
									rotationObject.Rotate(new Vector3(0f, 0f, x) * Time.deltaTime * rotateSpeed, Space.Self);
								}

								//横屏旋转
								if(screenState == 1)
								{
									rotationObject.Rotate(new Vector3(y, 0f, 0f) * Time.deltaTime * rotateSpeed, Space.World);
									rotationObject.Rotate(new Vector3(0f, x, 0f) * Time.deltaTime * rotateSpeed, Space.Self);
								}

								//竖屏反转旋转
								if(screenState == 2)
								{
									rotationObject.Rotate(new Vector3(y, 0f, 0f) * Time.deltaTime * rotateSpeed, Space.World);
									rotationObject.Rotate(new Vector3(0f, x, 0f) * Time.deltaTime * rotateSpeed, Space.Self);
								}
							}
						}
						else
						{
							//前置模式 横屏旋转
							if(!screenMode)
							{
								//室内竖屏旋转
								if(scenesState == 0)
								{
									rotationObject.Rotate(new Vector3(y, 0f, 0f) * Time.deltaTime * rotateSpeed, Space.World);
									// Front-camera rotation negates only the horizontal turn; the
									// pitch from vertical drag stays the same.
									rotationObject.Rotate(new Vector3(0f, 0f, -x) * Time.deltaTime * rotateSpeed, Space.Self);
								}
								//室外横屏旋转
								else if(scenesState == 1)
								{
									rotationObject.Rotate(new Vector3(y, 0f, 0f) * Time.deltaTime * rotateSpeed, Space.World);
									rotationObject.Rotate(new Vector3(0f, -x, 0f) * Time.deltaTime * rotateSpeed, Space.Self);
								}
							}
							else
							{
								//竖屏旋转
								if(screenState == 0)
								{
									rotationObject.Rotate(new Vector3(y, 0f, 0f) * Time.deltaTime * rotateSpeed, Space.World);
									rotationObject.Rotate(new Vector3(0f, 0f, -x) * Time.deltaTime * rotateSpeed, Space.Self);
								}

								//横屏旋转
								if(screenState == 1)
								{
									rotationObject.Rotate(new Vector3(y, 0f, 0f) * Time.deltaTime * rotateSpeed, Space.World);
									rotationObject.Rotate(new Vector3(0f, -x, 0f) * Time.deltaTime * rotateSpeed, Space.Self);
								}

								//竖屏反转旋转
								if(screenState == 2)
								{
									rotationObject.Rotate(new Vector3(y, 0f, 0f) * Time.deltaTime * rotateSpeed, Space.World);
									rotationObject.Rotate(new Vector3(0f, -x, 0f) * Time.deltaTime * rotateSpeed, Space.Self);
								}
							}
						}
                    }
                    if (mIsScale)
                    {
                        if(!frontCameraMode)
						{
							//普通模式 横屏缩放
							if(!screenMode)
							{
								// Upward drag grows the scale equally on all axes. From scale 1
								// with y = 0.5 and a 0.02 s frame, each axis becomes 1 +
								// 0.5*0.5*0.02 = 1.005.
								positionObject.transform.localScale += new Vector3(y, y, y) * scaleSpeed * Time.deltaTime;
							}
							else
							{
								//横屏缩放
								if(screenState == 1)
									positionObject.transform.localScale += new Vector3(-x, -x, -x) * scaleSpeed * Time.deltaTime;
								else
									positionObject.transform.localScale += new Vector3(y, y, y) * scaleSpeed * Time.deltaTime;
							}

							// The clamp checks only x and then rewrites all three axes. The scale
							// therefore stays uniform within [0.2, 8] as long as it started
							// uniform, which InitController ensures.
							if (positionObject.transform.localScale.x <= minSize)
							{
								positionObject.transform.localScale = new Vector3(minSize, minSize, minSize);
							}
							if (positionObject.transform.localScale.x >= maxSize)
							{
								positionObject.transform.localScale = new Vector3(maxSize, maxSize, maxSize);
							}
						}
						else
						{
							//前置模式 横屏缩放
							if(!screenMode)
							{
								// The front-camera scale path does exactly what the rear-camera
								// path does.
								positionObject.transform.localScale += new Vector3(y, y, y) * scaleSpeed * Time.deltaTime;
							}
							else
							{
								//横屏缩放
								if(screenState == 1)
									positionObject.transform.localScale += new Vector3(-x, -x, -x) * scaleSpeed * Time.deltaTime;
								else
									positionObject.transform.localScale += new Vector3(y, y, y) * scaleSpeed * Time.deltaTime;
							}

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
    }

}
