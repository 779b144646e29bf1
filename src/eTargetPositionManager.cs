/*
 * Moves a target object between an overlay slot and its own local origin, easing it a little every
 * frame. Start gathers the three inspector lists into Overlay, so index 0 is vertical, 1
 * horizontal and 2 front, and each (index, pos) pair names one slot GameObject. The Show methods
 * only record the target, the slot and the flags, and Update does the motion. mIsTracking and
 * mIsShowingOverlay remember which state was entered last: ShowTargetTo2D animates only when the
 * previous Show call was ShowTargetTo3D, and ShowTargetTo3D animates only after an overlay was
 * shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class eTargetPositionManager : MonoBehaviour {

	public List<GameObject> OverlayVertical;
	public List<GameObject> OverlayHorizontal;
	public List<GameObject> OverlayFront;

	private GameObject mTargetObject;
	private int OIndex;
	private int OverlayIndex;

	private bool mIsTracking = false;
	private bool mDoShowTargetTo2D = false;

	private bool mDoShowTargetTo3D = false;

	private bool mIsShowingOverlay = false;

	private List<List<GameObject>> Overlay;

	void Start () {

		Overlay = new List<List<GameObject>>();
		Overlay.Add(OverlayVertical);
		Overlay.Add(OverlayHorizontal);
		Overlay.Add(OverlayFront);
	}

	void Update () {

		// Losing the target clears both animations, so they cannot resume on a later target
		// without a new Show call.
		if(mTargetObject==null){mDoShowTargetTo2D = false; mDoShowTargetTo3D = false; return;}

		if(mDoShowTargetTo2D)
		{
			// A factor of Time.deltaTime*5 is about 0.083 at 60 fps, so each frame closes roughly
			// 8% of the remaining gap. This eases out and never arrives exactly, so the snap below
			// finishes the move.
			mTargetObject.transform.position = Vector3.Lerp(mTargetObject.transform.position, Overlay[OIndex][OverlayIndex].transform.position, Time.deltaTime*5);
			mTargetObject.transform.rotation = Quaternion.Slerp(mTargetObject.transform.rotation, Overlay[OIndex][OverlayIndex].transform.rotation, Time.deltaTime*5);

			// The 2D snap threshold is 1 world unit, much coarser than the 0.01 used on the 3D
			// path, so the last unit is covered in a single frame.
			if(Vector3.Distance(  mTargetObject.transform.position , Overlay[OIndex][OverlayIndex].transform.position )<1)
			{
				mDoShowTargetTo2D = false;
				mTargetObject.transform.position = Overlay[OIndex][OverlayIndex].transform.position;
				mTargetObject.transform.rotation = Overlay[OIndex][OverlayIndex].transform.rotation;
			}
		}

		if(mDoShowTargetTo3D)
		{
			// This path works in local space, so "zero" is the parent's origin and the result
			// depends on where the target is parented.
			mTargetObject.transform.localPosition = Vector3.Lerp(mTargetObject.transform.localPosition, new Vector3(0,0,0), Time.deltaTime*5);
			mTargetObject.transform.localRotation = Quaternion.Slerp(mTargetObject.transform.localRotation , Quaternion.identity, Time.deltaTime*5);

			if(Vector3.Distance(  mTargetObject.transform.localPosition , new Vector3(0,0,0) )<0.01f)
			{
				mDoShowTargetTo3D = false;
				mTargetObject.transform.localPosition = new Vector3(0,0,0);
				mTargetObject.transform.localRotation = Quaternion.identity;
			}
		}

	}

	public Vector3 GetPos(int index,int pos)
	{
		return Overlay[index][pos].transform.position;
	}

	public GameObject GetOverlay(int index,int pos)
	{
		return Overlay[index][pos];
	}

	/// <summary>
	/// Unlike ShowTargetTo2D, this always starts the 2D move, whatever the tracking state.
	/// </summary>
	public void ShowTargetFromFavorite(GameObject mtarget, int index, int pos)
	{
		mTargetObject = mtarget;
		OverlayIndex = pos;
		OIndex = index;

		mDoShowTargetTo2D = true;
		mIsShowingOverlay = true;

		mDoShowTargetTo3D = false;
		mIsTracking = false;
	}

	public void ShowTargetTo2D(GameObject mtarget, int index, int pos)
	{
		mTargetObject = mtarget;
		OverlayIndex = pos;
		OIndex = index;
		if (mIsTracking)
		{
			mDoShowTargetTo2D = true;
			mIsShowingOverlay = true;
		}
		
		mDoShowTargetTo3D = false;
		mIsTracking = false;
	}

	public void ShowTargetTo3D(GameObject mtarget, int index, int pos)
	{
		mTargetObject = mtarget;
		OverlayIndex = pos;
		OIndex = index;

		mDoShowTargetTo2D = false;
		if (mIsShowingOverlay)
		{
			mDoShowTargetTo3D = true;
			// Copying the slot's world position first makes the 3D ease start from where the
			// overlay showed the target. Rotation is not copied.
			mtarget.transform.position=Overlay[index][pos].transform.position;
		}
		mIsShowingOverlay = false;

		mIsTracking = true;
	}
}
