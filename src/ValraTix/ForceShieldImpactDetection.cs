/*
 * Records collision points on the shield's material and counts a hit timer down from 500 to 0 for
 * the shader.
 */
using UnityEngine;

namespace ValraTix
{
public class ForceShieldImpactDetection : MonoBehaviour {

	private float hitTime;
	private Material mat;

	void Start () {
	
		mat = GetComponent<Renderer>().material;

	}
	
	void Update () {

		if (hitTime > 0) {
			
			// Drops 1000 per second, so the 500 start reaches zero after half a second.
			hitTime-=1000*Time.deltaTime;
			if(hitTime < 0)
			{
				hitTime = 0;
			}
			mat.SetFloat("_HitTime",hitTime);


		}

	}

	//when hit it then sets up the needed properties
	void OnCollisionEnter(Collision collision) {
		
		foreach(ContactPoint hit in collision.contacts) {
			
			mat.SetVector("_HitPosition",transform.InverseTransformPoint(hit.point));			
			hitTime = 500;
			mat.SetFloat("_HitTime",hitTime);

		}

	}
	
}
}
