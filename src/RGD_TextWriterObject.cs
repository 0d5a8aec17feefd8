/*
 * Saves the text of a text-writing object together with its block object index, sorted as
 * Block_Late, and writes the text back onto an object on restore.
 */
using Steamworks;
using System;
using Sirenix.OdinInspector;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

[System.Serializable]
public class RGD_TextWriterObject : RGD
{
	public string text;
	public uint blockObjectIndex;

	public RGD_TextWriterObject(RGDType type, TextWriterObject textWriterObj) : base(type, RGDSortingOrder.Block_Late)
	{
		text = textWriterObj.GetText();
		blockObjectIndex = textWriterObj.ObjectIndex;
	}

	public RGD_TextWriterObject(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "Text":
					text = (string)entry.Value;
					break;
				case "BlockObjectIndex":
					blockObjectIndex = (uint)entry.Value;
					break;
			}
		}
	}

	public void RestoreTextWriterObject(TextWriterObject textWriterObject)
	{
		// With no object passed in, the saved text is dropped without error.
		if (textWriterObject != null)
			textWriterObject.SetText(text, false);

	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("Text", text);
		info.AddValue("BlockObjectIndex", blockObjectIndex);

	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		// An absent Text entry restores as an empty string rather than null.
		text = string.Empty;
		blockObjectIndex = 0;
	}
}
