using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Save record for a stationary anchor block: whether the anchor lay on the sea bottom, where, and
/// the rope length.
/// </summary>
[Serializable]
public class RGD_AnchorStationary : RGD_Block
{
	public bool atBottom;
	public SerializableVector3 anchorPosition;
	public SerializableVector3 anchorRotation;
	public float jointDistance;

	public RGD_AnchorStationary(RGDType type, Block block, Anchor_Stationary anchor) : base(type, block)
	{
		atBottom = anchor.AtBottom;
		anchorPosition = new SerializableVector3(anchor.GetAnchorTransform().position);
		anchorRotation = new SerializableVector3(anchor.GetAnchorTransform().eulerAngles);
		jointDistance = anchor.JointDistance;
	}

	public RGD_AnchorStationary(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "AtBottom":
					atBottom = (bool)entry.Value;
					break;
				case "AnchorPosition":
					anchorPosition = (SerializableVector3)entry.Value;
					break;
				case "AnchorRotation":
					anchorRotation = (SerializableVector3)entry.Value;
					break;
				case "JointDistance":
					jointDistance = (float)entry.Value;
					break;
			}
		}
	}

	/// <summary>
	/// A raised or moving anchor comes back raised; a dropped one lies where it lay and holds the
	/// raft again.
	/// </summary>
	public void RestoreAnchor(Anchor_Stationary anchor)
	{
		if (anchor == null || !atBottom)
			return;

		anchor.AtBottom = true;
		anchor.CanUse = true;
		anchor.DroppingAnchor = false;

		Rigidbody body = anchor.GetAnchorBody();
		body.isKinematic = true;
		body.transform.SetParent(null);
		body.transform.position = anchorPosition.Value;
		body.transform.eulerAngles = anchorRotation.Value;
		anchor.JointDistance = jointDistance;

		anchor.Rope.SetPosition(0, body.transform);
		anchor.Rope.SetPosition(1, anchor.RopeConnectionPoint);

		// Registered under the transform that weighing and removal take off the raft again.
		Raft raft = ComponentManager<Raft>.Value;
		if (raft != null)
			raft.AddAnchor(anchor.GetAnchor().transform, false);
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("AtBottom", atBottom);
		info.AddValue("AnchorPosition", anchorPosition);
		info.AddValue("AnchorRotation", anchorRotation);
		info.AddValue("JointDistance", jointDistance);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		atBottom = false;
		anchorPosition = new SerializableVector3();
		anchorRotation = new SerializableVector3();
		jointDistance = 0;
	}
}
