/*
 * Moves this object steadily downward while sinking is on and tumbles it around a random axis.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class Sink : MonoBehaviour
{
	[SerializeField, SuffixLabel("m/s", Overlay = false)] private float sinkSpeed;
	[SerializeField] private float rotationSped;
	[SerializeField, ReadOnly] private bool sinking;

	private Vector3 randomRotationValues;

	public bool Sinking { 
		get {

			return sinking;

		} set {

			if(!sinking && value == true)
			{
				// A new random tumble vector is picked only when sinking changes from off to on.
				// Setting true again keeps the current one.
				randomRotationValues = Random.insideUnitSphere;
			}

            sinking = value;
		} 
	}

	void Update()
	{
		if(sinking)
		{
			transform.position += Vector3.down * sinkSpeed * Time.deltaTime;

			// Each angle changes by its random component times rotationSped per second.
			transform.eulerAngles += randomRotationValues * Time.deltaTime * rotationSped;
		}
	}
}
