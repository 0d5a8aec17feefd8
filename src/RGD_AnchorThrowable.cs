using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record for a throwable anchor stand: whether its anchor was thrown and held the raft, and
/// where the anchor lay.
/// </summary>
[Serializable]
public class RGD_AnchorThrowable : RGD_Block
{
	public bool fullyAnchored;
	public SerializableVector3 anchorPosition;
	public SerializableVector3 anchorRotation;

	public RGD_AnchorThrowable(RGDType type, Block block, Anchor_Throwable_Stand stand) : base(type, block)
	{
		fullyAnchored = stand.FullyAnchored;

		if (fullyAnchored)
		{
			anchorPosition = new SerializableVector3(stand.GetThrownAnchor().position);
			anchorRotation = new SerializableVector3(stand.GetThrownAnchor().eulerAngles);
		}
		else
		{
			anchorPosition = new SerializableVector3();
			anchorRotation = new SerializableVector3();
		}
	}

	public RGD_AnchorThrowable(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "FullyAnchored":
					fullyAnchored = (bool)entry.Value;
					break;
				case "AnchorPosition":
					anchorPosition = (SerializableVector3)entry.Value;
					break;
				case "AnchorRotation":
					anchorRotation = (SerializableVector3)entry.Value;
					break;
			}
		}
	}

	/// <summary>
	/// An anchor that was in hand or in the air comes back on its stand; one that held the raft
	/// lies at its spot again, shown by the stand's pickup model, and the stand can only be removed.
	/// </summary>
	public void RestoreAnchorThrowable(Anchor_Throwable_Stand stand)
	{
		if (stand == null || !fullyAnchored)
			return;

		stand.PickupModel.SetActive(true);
		stand.PickupModel.transform.SetParent(null);
		stand.PickupModel.transform.position = anchorPosition.Value;
		stand.PickupModel.transform.eulerAngles = anchorRotation.Value;
		stand.HasThrownAnchor = true;
		stand.FullyAnchored = true;
		stand.Rope.SetPosition(0, stand.RopeConnectionTransform);
		stand.Rope.SetPosition(1, stand.PickupModel.transform);

		// As after a throw: the anchor is gone from the stand, so removing it returns nothing.
		Block block = stand.GetComponent<Block>();
		if (block != null)
		{
			block.itemToReturnOnDestroy = null;
			block.canBeRemoved = false;
		}

		Raft raft = ComponentManager<Raft>.Value;
		if (raft != null)
			raft.AddAnchor(stand.PickupModel.transform, false);
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("FullyAnchored", fullyAnchored);
		info.AddValue("AnchorPosition", anchorPosition);
		info.AddValue("AnchorRotation", anchorRotation);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		fullyAnchored = false;
		anchorPosition = new SerializableVector3();
		anchorRotation = new SerializableVector3();
	}
}
