using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record for a scene-wide networked behaviour (host, entities, beds, spawners, pickups): the
/// indexes it is known by on every peer.
/// </summary>
[Serializable]
public class RGD_NetworkBehaviour : RGD
{
	public uint objectIndex;
	public uint behaviourIndex;

	public RGD_NetworkBehaviour(RGDType type, MonoBehaviour_Network behaviour) : base(type, RGDSortingOrder.NetworkBehaviour)
	{
		objectIndex = behaviour.ObjectIndex;
		behaviourIndex = behaviour.BehaviourIndex;
	}

	public RGD_NetworkBehaviour(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "ObjectIndex":
					objectIndex = (uint)entry.Value;
					break;
				case "BehaviourIndex":
					behaviourIndex = (uint)entry.Value;
					break;
			}
		}
	}

	/// <summary>
	/// A loaded game registers these behaviours here instead of taking new indexes as a new game
	/// does.
	/// </summary>
	public void RestoreBehaviour(MonoBehaviour_Network behaviour)
	{
		if (behaviour == null)
			return;

		behaviour.ObjectIndex = objectIndex;
		behaviour.BehaviourIndex = behaviourIndex;
		NetworkUpdateManager.AddBehaviour(behaviour);
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("ObjectIndex", objectIndex);
		info.AddValue("BehaviourIndex", behaviourIndex);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		objectIndex = 0;
		behaviourIndex = 0;
	}
}
