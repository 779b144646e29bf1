/*
 * Every frame copies the main camera's projection matrix, clip planes and field of view onto
 * oCamera; Start replaces any assigned mCamera with Camera.main.
 */
using UnityEngine;

public class synCamera : MonoBehaviour {
	public Camera mCamera;
	public Camera oCamera;
	void Start (){
		mCamera = Camera.main;
	}
	void Update() {
		oCamera.projectionMatrix = mCamera.projectionMatrix;
		oCamera.farClipPlane = mCamera.farClipPlane;
		oCamera.nearClipPlane = mCamera.nearClipPlane;
		oCamera.fieldOfView = mCamera.fieldOfView;
	}
}
