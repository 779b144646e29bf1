/*
 * Flies a ball from pointA to pointB and back along a curved path, then lets it drop and removes
 * it. Update runs a small state machine on baseballStatus. In VotedOut the ball moves toward B
 * only while entry is set; once within one unit of B it reverses the sideways acceleration,
 * recomputes the start velocity from B to A and switches to HittingBall. HittingBall moves the
 * ball back until it is within one unit of A, and then OnTheScreen starts the fall coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Rigidbody))]
public class Baseball : MonoBehaviour
{
	public bool entry;
	public AxisType axisType;
	public float movementSpeed = 10;
	public float gravityVelocity = -10;
	public float endDist = 1;
	public float screenDist = 1;
	public BaseBallStatus baseballStatus;
	public Transform pointA;
	public Transform pointB;

	private float totalTime = 1;
	private Vector3 currentSpeed;
	private Vector3 currentGravityVelocity;
	private Vector3 currentAngle;
	private float dTime;
	private Vector3 nextPoint;
	private Vector3 next;
	private void Start()
	{
		CalculateTargetTime(pointA.position, pointB.position);
	}
	// Update is called once per frame
	void Update()
	{
		switch (baseballStatus)
		{
			case BaseBallStatus.VotedOut:
				VotedOut();
				break;
			case BaseBallStatus.HittingBall:
				entry = true;
				HittingBall();
				break;
			case BaseBallStatus.OnTheScreen:
				// Switching to Destroy in the same frame stops the coroutine from being started
				// again on later frames.
				StartCoroutine(SlideDownTo());
				baseballStatus = BaseBallStatus.Destroy;
				break;
			case BaseBallStatus.Destroy:
				break;
			default:
				break;
		}
	}

	void CalculateTargetTime(Vector3 pointA,Vector3 pointB)
	{
		// Example: A at the origin, B ten units along x, speed 10 and gravity -10 give totalTime 1
		// and an x velocity of 15. With acceleration -10 along x, Motion moves the ball about 15 -
		// 5 = 10 units in that second.
		totalTime = Vector3.Distance(pointA, pointB) / movementSpeed;
		float x = ((pointB.x - pointA.x) / totalTime) - 0.5f * gravityVelocity * totalTime;
		float y = ((pointB.y - pointA.y) / totalTime);
		float z = ((pointB.z - pointA.z) / totalTime);
		currentSpeed = new Vector3(x, y, z);
		currentGravityVelocity = Vector3.zero;
	}
	void VotedOut()
	{
		if (!entry)
		{
			return;
		}
		var dis = Vector3.Distance(transform.position, pointB.position);
		if (dis <= 1)
		{
			dTime = 0;
			gravityVelocity *= -1;
			CalculateTargetTime(pointB.position, pointA.position);
			entry = false;
			baseballStatus = BaseBallStatus.HittingBall;
		}
		else
		{
			Motion();
		}
	}
	void HittingBall()
	{
		if (!entry)
		{
			return;
		}
		var dis = Vector3.Distance(transform.position, pointA.position);
		if (dis <= 1)
		{
			entry = false;
			baseballStatus = BaseBallStatus.OnTheScreen;
		}
		else
		{
			Motion();
		}
	}

	IEnumerator SlideDownTo()
	{
		yield return new WaitForSeconds(2);
		GetComponent<Rigidbody>().useGravity = true;
		Destroy(this.gameObject, 2);
	}
	
	void Motion()
	{
		currentGravityVelocity.x = gravityVelocity * (dTime += Time.deltaTime);
		nextPoint = (currentSpeed + currentGravityVelocity) * Time.deltaTime;
		next = transform.position + nextPoint;
		transform.position = next;
		// If currentSpeed.z is 0, the division gives infinity or NaN.
		currentAngle.y = -Mathf.Atan((currentSpeed.y + currentGravityVelocity.y) / (currentSpeed.z)) * Mathf.Rad2Deg;
		transform.eulerAngles = currentAngle;
	}
}
