using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record for a door block and whether it stood open.
/// </summary>
[Serializable]
public class RGD_Door : RGD_Block
{
	public bool isOpen;

	public RGD_Door(RGDType type, Block block, bool open) : base(type, block)
	{
		isOpen = open;
	}

	public RGD_Door(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "Open":
					isOpen = (bool)entry.Value;
					break;
			}
		}
	}

	public void Restore(Door door)
	{
		// A door is placed closed, so only an open one needs changing.
		if (door != null && isOpen)
			door.Open();
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("Open", isOpen);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		isOpen = false;
	}
}
