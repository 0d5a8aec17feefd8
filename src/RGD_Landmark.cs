using System;
using System.Runtime.Serialization;

/// <summary>
/// Save and network record for a landmark: per pickup on it, found again by its position under the
/// landmark, whether it is still there, its network index and how much yield it has left.
/// </summary>
[Serializable]
public class RGD_Landmark : SerializableBehaviour
{
	public uint uniqueLandmarkIndex;
	public SerializableVector3[] itemPositions;
	public bool[] itemsActive;
	public uint[] itemObjectIndexes;
	public int[] itemYieldCounts;

	public RGD_Landmark(Landmark landmark)
	{
		uniqueLandmarkIndex = landmark.uniqueLandmarkIndex;

		PickupItem[] items = landmark.items ?? new PickupItem[0];
		itemPositions = new SerializableVector3[items.Length];
		itemsActive = new bool[items.Length];
		itemObjectIndexes = new uint[items.Length];
		itemYieldCounts = new int[items.Length];

		for (int i = 0; i < items.Length; i++)
		{
			PickupItem item = items[i];
			if (item == null)
			{
				itemPositions[i] = new SerializableVector3();
				continue;
			}

			itemPositions[i] = new SerializableVector3(Helper.GetLocalPositionComparedToRoot(landmark.transform, item.transform));
			itemsActive[i] = item.gameObject.activeSelf;
			itemObjectIndexes[i] = item.networkID != null ? item.networkID.ObjectIndex : 0;
			itemYieldCounts[i] = item.yield.Count;
		}
	}

	public RGD_Landmark(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "UniqueLandmarkIndex":
					uniqueLandmarkIndex = (uint)entry.Value;
					break;
				case "ItemPositions":
					itemPositions = (SerializableVector3[])entry.Value;
					break;
				case "ItemsActive":
					itemsActive = (bool[])entry.Value;
					break;
				case "ItemObjectIndexes":
					itemObjectIndexes = (uint[])entry.Value;
					break;
				case "ItemYieldCounts":
					itemYieldCounts = (int[])entry.Value;
					break;
			}
		}
	}

	/// <summary>
	/// host is true where this peer runs the landmark (the host loading its save), false on a
	/// client taking the host's state.
	/// </summary>
	public virtual void RestoreLandmark(Landmark landmark, bool host)
	{
		if (landmark == null || itemPositions == null || itemsActive == null || itemObjectIndexes == null || itemYieldCounts == null)
			return;

		for (int i = 0; i < itemPositions.Length && i < itemsActive.Length && i < itemObjectIndexes.Length && i < itemYieldCounts.Length; i++)
		{
			PickupItem item = landmark.GetLandmarkItemByLocalPosition(itemPositions[i].Value);
			if (item == null)
				continue;

			item.gameObject.SetActive(itemsActive[i]);

			// Harvesting takes yield from the end, so the rest is what stayed.
			while (item.yield.Count > itemYieldCounts[i] && itemYieldCounts[i] >= 0)
				item.yield.RemoveAt(item.yield.Count - 1);

			// Every peer must know a pickup by the same index; a client tracks it from here on.
			if (item.networkID != null && itemObjectIndexes[i] != 0)
			{
				item.networkID.ObjectIndex = itemObjectIndexes[i];
				PickupObjectManager.StartTrackingPickup(item.networkID);
			}
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("UniqueLandmarkIndex", uniqueLandmarkIndex);
		info.AddValue("ItemPositions", itemPositions);
		info.AddValue("ItemsActive", itemsActive);
		info.AddValue("ItemObjectIndexes", itemObjectIndexes);
		info.AddValue("ItemYieldCounts", itemYieldCounts);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		uniqueLandmarkIndex = 0;
		itemPositions = null;
		itemsActive = null;
		itemObjectIndexes = null;
		itemYieldCounts = null;
	}
}
