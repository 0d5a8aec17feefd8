using System;
using System.Runtime.Serialization;

/// <summary>
/// Save and network record for an item stack: the item by UniqueIndex, its amount and the uses of
/// the top item.
/// </summary>
[Serializable]
public class RGD_ItemInstance : SerializableBehaviour
{
	public int uniqueIndex;
	public int amount;
	public int uses;

	public RGD_ItemInstance(ItemInstance instance)
	{
		uniqueIndex = instance.UniqueIndex;
		amount = instance.Amount;
		uses = instance.Uses;
	}

	public RGD_ItemInstance(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "UniqueIndex":
					uniqueIndex = (int)entry.Value;
					break;
				case "Amount":
					amount = (int)entry.Value;
					break;
				case "Uses":
					uses = (int)entry.Value;
					break;
			}
		}
	}

	/// <summary>
	/// A new instance of the stored item, or null when no item has that index.
	/// </summary>
	public ItemInstance GetRealInstance()
	{
		Item_Base item = ItemManager.GetItemByIndex(uniqueIndex);

		if (item == null)
			return null;

		return new ItemInstance(item, amount, uses);
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("UniqueIndex", uniqueIndex);
		info.AddValue("Amount", amount);
		info.AddValue("Uses", uses);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		uniqueIndex = -1;
		amount = 0;
		uses = 0;
	}
}
