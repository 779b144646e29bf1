/*
 * Every half second while enabled, checks whether this particle system or its children are alive;
 * once none are, deactivates or destroys the object and stops checking.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class WFX_AutoDestructShuriken : MonoBehaviour 
{
	public bool OnlyDeactivate;

	void OnEnable()
	{
		StartCoroutine("CheckIfAlive");
	}

    IEnumerator CheckIfAlive ()
    {
		while(true) 
		{
			yield return new WaitForSeconds(0.5f);
			if(!GetComponent<ParticleSystem>().IsAlive(true)) {
				if(OnlyDeactivate) {
                    gameObject.SetActive(false);
                }
				else{
                    Destroy(gameObject);
                }
					
				break;
			}
		} 
	}
}
