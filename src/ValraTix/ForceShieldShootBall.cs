/*
 * On Fire1, spawns a bullet here and pushes it toward the world point under the mouse, ten units
 * from the main camera.
 */
using UnityEngine;

namespace ValraTix
{
public class ForceShieldShootBall : MonoBehaviour {

	public Rigidbody bullet;
	public Transform origshoot;
	private float distance = 10;
	public float speed = 1000;


	void Update () {
		if (Input.GetButtonDown("Fire1")) {
			
			// The z value is the depth ScreenToWorldPoint uses, measured from the camera.
			Vector3 target = new Vector3(Input.mousePosition.x,Input.mousePosition.y,distance);
			target  = Camera.main.ScreenToWorldPoint( target);
			
			Rigidbody newbullet = Instantiate(bullet, transform.position  , Quaternion.identity);
			newbullet.transform.LookAt(target);
            newbullet.AddForce(newbullet.transform.forward * speed);

		}
        }
		

	}
}
