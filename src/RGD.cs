/*
 * Base save record that stores its type and sorting order under the keys Type and SortingOrder.
 * Subclasses call base in both GetObjectData and the deserializing constructor, and each
 * SetDefaults calls base first. This way every level of the hierarchy reads and writes only its
 * own fields.
 */
using System;
using System.Runtime.Serialization;

/// <summary>
/// A save record that SaveAndLoad restores by type, in the order of its sorting order.
/// </summary>
[Serializable]
public class RGD : SerializableBehaviour
{
	public RGDType type;
	public RGDSortingOrder sortingOrder;

	public RGD(RGDType type, RGDSortingOrder sortingOrder)
	{
		this.type = type;
		this.sortingOrder = sortingOrder;
	}

	public RGD(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		// Keys the switch does not know are ignored, and absent keys leave the field unassigned,
		// so a file lacking a key still loads.
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "Type":
					type = (RGDType)entry.Value;
					break;
				case "SortingOrder":
					sortingOrder = (RGDSortingOrder)entry.Value;
					break;
			}
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("Type", type);
		info.AddValue("SortingOrder", sortingOrder);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		// None and Base are the values a record keeps when its file lacks these keys.
		type = RGDType.None;
		sortingOrder = RGDSortingOrder.Base;
	}
}
