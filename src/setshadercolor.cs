/*
 * Open makes both renderers' tint semi-transparent by setting the _TintColor alpha to 0.3 while
 * keeping each material's existing red, green and blue.
 */
using UnityEngine;

public class setshadercolor : MonoBehaviour {
	public MeshRenderer mat_1;
	public MeshRenderer mat_2;

	public void Open(){
		mat_1.material.SetColor("_TintColor",new Color (mat_1.material.GetColor ("_TintColor").r,mat_1.material.GetColor("_TintColor").g ,mat_1.material.GetColor("_TintColor").b ,0.3f));
		mat_2.material.SetColor("_TintColor",new Color (mat_2.material.GetColor ("_TintColor").r,mat_2.material.GetColor("_TintColor").g ,mat_2.material.GetColor("_TintColor").b ,0.3f));
	}

}
