/*
 * Saves and restores the single item slot of a research table through an RGD_Slot snapshot, using
 * the same named-value serialization as the other block records.
 */
using System;
using Steamworks;
using Sirenix.OdinInspector;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

[System.Serializable]
public class RGD_ResearchTable : RGD_Block
{
	public RGD_Slot rgdSlot;

	public RGD_ResearchTable(RGDType type, Block block, ResearchTable table) : base(type, block)
	{
		this.rgdSlot = new RGD_Slot(table.Slot, 0);
	}

	public RGD_ResearchTable(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "Slot":
					rgdSlot = (RGD_Slot)entry.Value;
					break;
			}
		}
	}

	/// <summary>
	/// rgdSlot is null when the stream had no Slot entry, since SetDefaults clears it; in that case
	/// the table's slot is left as it is.
	/// </summary>
	public void RestoreResearchTable(ResearchTable table)
	{
		if (rgdSlot != null)
			rgdSlot.RestoreSlot(table.Slot);
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("Slot", rgdSlot);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		rgdSlot = null;
	}
}
