/*
 * Saves a scarecrow's health; on restore, it lowers a placed scarecrow to that health by
 * destroying parts.
 */
using Steamworks;
using TMPro;
using Sirenix.OdinInspector;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class RGD_Scarecrow : RGD_Block
{
	public int scarecrowHealth;

	public RGD_Scarecrow(RGDType type, Block block, Scarecrow scarecrow) : base(type, block)
	{
		scarecrowHealth = scarecrow.Health;
	}

	public RGD_Scarecrow(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "ScarecrowHealth":
					scarecrowHealth = (int)entry.Value;
					break;
			}
		}
	}

	/// <summary>
	/// -1 means no health was read, so nothing changes. Otherwise DestroyPartInstantly is called
	/// until Health is no longer above the saved value, which ends only if each call lowers Health;
	/// the record can lower health but never raise it.
	/// </summary>
	public void RestoreScarecrow(Scarecrow scarecrow)
	{
		if (scarecrowHealth != -1)
		{
			while (scarecrow.Health > scarecrowHealth)
				scarecrow.DestroyPartInstantly();
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("ScarecrowHealth", scarecrowHealth);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		scarecrowHealth = -1;
	}
}
