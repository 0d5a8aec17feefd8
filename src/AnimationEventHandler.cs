/*
 * Fires a named SendMessage call on a receiver object at a set normalized time inside a given
 * Animator state, once per pass through that state. Each connection is checked every frame by
 * layer and state name; a connection armed but not yet fired when the state is left fires anyway
 * on exit. OnValidate builds the inspector label from the state and function names.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

[System.Serializable]
public class AnimationConnection
{
	[HideInInspector]
	public string name;

	public string layerName;
	public string stateName;
	public string functionName;
	public GameObject objectReciever;
	public float timeOfEvent;

	[HideInInspector]
	public bool active;

	[HideInInspector]
	public bool calledEvent;

	[HideInInspector]
	public float lastNormalizedTime;
}

public class AnimationEventCaller : MonoBehaviour
{
	[SerializeField]
	Animator anim;
	[SerializeField]
	List<AnimationConnection> connections = new List<AnimationConnection>();

	void Update()
	{
		if (anim == null)
			return;

		foreach (AnimationConnection conn in connections)
		{
			//Check if within animationlayer and inside a certain state
			int index = anim.GetLayerIndex(conn.layerName);
			AnimatorStateInfo animStateInfo = anim.GetCurrentAnimatorStateInfo(index);

			if (animStateInfo.IsName(conn.stateName))
			{
				if (conn.objectReciever.activeInHierarchy)
				{
					if (!conn.calledEvent)
					{
						conn.active = true;

						//Check if within normalizedTime, and then call function
						if (animStateInfo.normalizedTime >= conn.timeOfEvent) //Reached our event time, call function
						{
							conn.objectReciever.SendMessage(conn.functionName, SendMessageOptions.DontRequireReceiver);
							conn.calledEvent = true;
							conn.active = false;
						}
					}
					else if (!conn.active && animStateInfo.normalizedTime < conn.lastNormalizedTime)
					{
						conn.calledEvent = false;
						conn.active = false;
					}

					conn.lastNormalizedTime = animStateInfo.normalizedTime;
				}
			}
			else
			{
				if (conn.active) //Call function even if we left the animation
				{
					conn.objectReciever.SendMessage(conn.functionName, SendMessageOptions.DontRequireReceiver);
					conn.calledEvent = true;
					conn.active = false;
				}

				if (conn.calledEvent && !conn.active)
					conn.calledEvent = false;
			}
		}
	}

	void OnValidate()
	{
		foreach (AnimationConnection conn in connections)
		{
			if (string.IsNullOrEmpty(conn.functionName))
				conn.name = "Set a function name";
			else
				conn.name = conn.stateName + " | " + conn.functionName;
		}
	}
}
