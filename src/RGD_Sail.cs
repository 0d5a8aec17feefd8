/*
 * Saves a sail block's open flag and local rotation and applies them back to a Sail.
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
public class RGD_Sail : RGD_Block
{
	public bool isOpen;
	public float rotation;

	public RGD_Sail(RGDType type, Sail sail) : base(type, sail.GetComponent<Block>())
	{
		isOpen = sail.open;
		rotation = sail.LocalRotation;
	}

	public RGD_Sail(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "Open":
					isOpen = (bool)entry.Value;
					break;
				case "Rotation":
					rotation = (float)entry.Value;
					break;
			}
		}
	}

	/// <summary>
	/// Can only open a sail: a record saved as closed leaves the current open state untouched. The
	/// rotation is applied in both cases, so a record with isOpen true and rotation 90 opens the
	/// sail and then sets it to 90.
	/// </summary>
	public void RestoreSail(Sail sail)
	{
		if (isOpen)
			sail.Open();

		sail.SetRotation(rotation);
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("Open", isOpen);
		info.AddValue("Rotation", rotation);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		isOpen = false;
		rotation = 0;
	}
}
