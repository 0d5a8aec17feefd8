/*
 * Adds the nest's egg and feather counts to the block fields, stored under EggCount and
 * FeatherCount. RestoreBirdsNest lays those counts back into a nest.
 */
using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record for a birds nest block: how many eggs and feathers lay in it.
/// </summary>
[Serializable]
public class RGD_Birdsnest : RGD_Block
{
	public int eggCount;
	public int featherCount;

	public RGD_Birdsnest(RGDType type, Block block, BirdsNest nest) : base(type, block)
	{
		eggCount = nest.EggCount;
		featherCount = nest.FeatherCount;
	}

	public RGD_Birdsnest(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "EggCount":
					eggCount = (int)entry.Value;
					break;
				case "FeatherCount":
					featherCount = (int)entry.Value;
					break;
			}
		}
	}

	public void RestoreBirdsNest(BirdsNest nest)
	{
		// A missing nest is skipped, so restoring a block without a nest does nothing here.
		if (nest == null)
			return;

		// Each saved total goes in with a single call, eggs first and then feathers.
		nest.LayEgg(eggCount);
		nest.LayFeather(featherCount);
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("EggCount", eggCount);
		info.AddValue("FeatherCount", featherCount);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		// A file without these keys gives counts of 0.
		eggCount = 0;
		featherCount = 0;
	}
}
