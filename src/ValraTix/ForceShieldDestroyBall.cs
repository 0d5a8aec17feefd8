using UnityEngine;

namespace ValraTix
{
public class ForceShieldDestroyBall : MonoBehaviour {

	/// <summary>
	/// Seconds from Start until this ball is destroyed.
	/// </summary>
	public float lifetime = 5.0f;

	void Start () {

		//destroy after x seconds
		Destroy(gameObject, lifetime);

	}
}
}
