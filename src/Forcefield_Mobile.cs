/*
 * Draws hit ripples on a shield material by keeping up to six hit points, in the shield mesh's
 * local space, in a ring buffer and passing them to the shader as _Pos_0 to _Pos_5, with w as
 * strength. OnHit fills the next slot, but only if at least ReactSpeed seconds have passed since
 * the last accepted hit. Update adds a hit at a random offset every 0.2 seconds, and FadeMask
 * eases every slot's w toward zero each frame. Start must run first, since it takes the material
 * and mesh from shield.
 */
using UnityEngine;

[AddComponentMenu("Forge3D/Force Field/Force Field")]
public class Forcefield_Mobile : MonoBehaviour {
	
	Material mat;
	MeshFilter mesh;

	const int interpolators = 6;
	int[] shaderPropsID;
	Vector4[] shaderProps;
	int curProp;

	public float DecaySpeed = 2f;
	public float ReactSpeed = 0.1f;
	float curTime;
	//浅框
	public GameObject shield;

	//是否开启触摸
	public bool CollisionEnter;

	void Start () {
		mat = shield.GetComponent<Renderer>().material;
		mesh = shield.GetComponent<MeshFilter>();

		shaderPropsID = new int[interpolators];
		for (int i = 0; i < interpolators; i++) 
			shaderPropsID[i] = Shader.PropertyToID("_Pos_" + i.ToString());
		
		shaderProps = new Vector4[interpolators];

	}
	
	private void OnCollisionEnter (Collision collisionInfo) {
        if (CollisionEnter)
        {
            foreach (ContactPoint hit in collisionInfo.contacts)
                OnHit(hit.point);
        }
	}
	
	public void OnHit (Vector3 hitPoint, float hitAlpha = 1f) {	
		if (curTime >= ReactSpeed) {
			// The point is stored in the mesh's local space, so a ripple stays in place on the
			// shield when the shield moves.
			Vector4 point = mesh.transform.InverseTransformPoint(hitPoint);
			point.w = Mathf.Clamp(hitAlpha, 0f, 1f);
			shaderProps[curProp] = point;
			
			curTime = 0f;
			curProp++;
			
			if (curProp == interpolators) 
				curProp = 0;
		}
	}
	
	void FadeMask () {
		for (int i = 0; i < interpolators; i++) {
			Vector4 target = shaderProps[i];
			target.w = 0f;
			// The target keeps xyz and has w at 0, so only the strength decays. With DecaySpeed 2
			// at 60 fps, w loses about 3.3% of its value each frame.
			shaderProps[i] = Vector4.Lerp(shaderProps[i], target, Time.deltaTime * DecaySpeed);		
			mat.SetVector(shaderPropsID[i], shaderProps[i]);
		}
	}
	float autoTime = 0;
    private void Update()
    {
        curTime += Time.deltaTime;
        autoTime += Time.deltaTime;
        if (autoTime >= 0.2f)
        {
            autoTime = 0f;
            Vector3 v = transform.position;
            // With int bounds the upper value is exclusive, so each axis is offset by -80 to 79.
            v.x += Random.Range(-80, 80);
            v.y += Random.Range(-80, 80);
            v.z += Random.Range(-80, 80);
            OnHit(v);
        }
        FadeMask();
    }
}
