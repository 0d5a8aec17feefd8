/*
 * Top-level save record with type World and sorting order Base. It nests the other records as
 * lists and sub-objects, and each of them writes its own keys. The parameterless constructor
 * starts with empty lists for building a new save, while a loaded file supplies its lists from the
 * stream.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// One world save file: its name, when it was last played, game mode, index counters, time played,
/// floating objects, landmarks, every saved behaviour, the world state and the research progress.
/// </summary>
[Serializable]
public class RGD_Game : RGD
{
	public string name;
	public long lastPlayedDateTicks;
	public GameMode mode;
	public int biggestNetworkIndex;
	public int biggestObjectIndex;
	public float timePlayedSeconds;
	/// <summary>
	/// Floating items are plain SerializableBehaviour records, not RGD, so they are kept apart from
	/// behaviours.
	/// </summary>
	public List<RGD_FloatingItem> floatingItems = new List<RGD_FloatingItem>();
	public List<RGD_Landmark> landmarks = new List<RGD_Landmark>();
	/// <summary>
	/// Declared as base RGD so it can hold RGD_Block, RGD_Cropplot and other subclasses. Each entry
	/// keeps its own runtime type through serialization, and its sorting order decides when it is
	/// restored.
	/// </summary>
	public List<RGD> behaviours = new List<RGD>();
	public RGD_World world;
	public RGD_ResearchTableWorld researchTableWorld;

	public RGD_Game() : base(RGDType.World, RGDSortingOrder.Base)
	{
	}

	public RGD_Game(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "Name":
					name = (string)entry.Value;
					break;
				case "LastPlayedDateTicks":
					lastPlayedDateTicks = (long)entry.Value;
					break;
				case "Mode":
					mode = (GameMode)entry.Value;
					break;
				case "BiggestNetworkIndex":
					biggestNetworkIndex = (int)entry.Value;
					break;
				case "BiggestObjectIndex":
					biggestObjectIndex = (int)entry.Value;
					break;
				case "TimePlayedSeconds":
					timePlayedSeconds = (float)entry.Value;
					break;
				case "FloatingItems":
					floatingItems = (List<RGD_FloatingItem>)entry.Value;
					break;
				case "Landmarks":
					landmarks = (List<RGD_Landmark>)entry.Value;
					break;
				case "Behaviours":
					behaviours = (List<RGD>)entry.Value;
					break;
				case "World":
					world = (RGD_World)entry.Value;
					break;
				case "ResearchTableWorld":
					researchTableWorld = (RGD_ResearchTableWorld)entry.Value;
					break;
			}
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		// Every field is written even when null, so the keys match what the deserializing
		// constructor reads.
		info.AddValue("Name", name);
		info.AddValue("LastPlayedDateTicks", lastPlayedDateTicks);
		info.AddValue("Mode", mode);
		info.AddValue("BiggestNetworkIndex", biggestNetworkIndex);
		info.AddValue("BiggestObjectIndex", biggestObjectIndex);
		info.AddValue("TimePlayedSeconds", timePlayedSeconds);
		info.AddValue("FloatingItems", floatingItems);
		info.AddValue("Landmarks", landmarks);
		info.AddValue("Behaviours", behaviours);
		info.AddValue("World", world);
		info.AddValue("ResearchTableWorld", researchTableWorld);
	}

	/// <summary>
	/// Parts missing from a file stay null, which RestoreRGDGame skips.
	/// </summary>
	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		// A save without a name key gets an empty name rather than null.
		name = string.Empty;
		lastPlayedDateTicks = 0;
		// Normal is used when the file holds no mode.
		mode = GameMode.Normal;
		biggestNetworkIndex = 0;
		biggestObjectIndex = 0;
		timePlayedSeconds = 0;
		floatingItems = null;
		landmarks = null;
		behaviours = null;
		world = null;
		researchTableWorld = null;
	}
}
