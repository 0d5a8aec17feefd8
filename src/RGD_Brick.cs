using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record for a wet brick and how long it has dried.
/// </summary>
[Serializable]
public class RGD_Brick : RGD_Block
{
	public uint brickObjectIndex;
	public float dryTimer;

	public RGD_Brick(RGDType type, Brick_Wet brick) : base(type, brick)
	{
		brickObjectIndex = brick.ObjectIndex;
		dryTimer = brick.Timer;
	}

	public RGD_Brick(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "BrickObjectIndex":
					brickObjectIndex = (uint)entry.Value;
					break;
				case "DryTimer":
					dryTimer = (float)entry.Value;
					break;
			}
		}
	}

	public void RestoreBrick(Brick_Wet brick)
	{
		if (brick == null)
			return;

		// A dry brick gets its dry mesh at once; a wet one goes on drying from the saved time.
		if (dryTimer >= brick.dryTimeSeconds)
			brick.OnFinishedDrying();
		else
			brick.Timer = dryTimer;
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("BrickObjectIndex", brickObjectIndex);
		info.AddValue("DryTimer", dryTimer);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		brickObjectIndex = 0;
		dryTimer = 0;
	}
}
