/*
 * Serializable store of the five audio volume fractions, read and written through named entries.
 * New instances and defaults start every volume at 1.0.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
public class RGD_Settings_Audio : SerializableBehaviour
{
	public float masterVolume;
	public float musicVolume;
	public float ambienceVolume;
	public float sfxVolume;
	public float uiVolume;

	//-------------------
	//  Constructors
	//-------------------
	public RGD_Settings_Audio()
	{
		SetDefaults(default(StreamingContext));
	}

	/// <summary>
	/// Only the five names written by GetObjectData are read; other entries are ignored, and each
	/// value must be a boxed float or the cast throws.
	/// </summary>
	public RGD_Settings_Audio(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (var entry in info)
		{
			switch (entry.Name)
			{
				case "MasterVolume": masterVolume = (float)entry.Value; break;
				case "MusicVolume": musicVolume = (float)entry.Value; break;
				case "AmbienceVolume": ambienceVolume = (float)entry.Value; break;
				case "SFXVolume": sfxVolume = (float)entry.Value; break;
				case "UIVolume": uiVolume = (float)entry.Value; break;
			}
		}
	}

	//-------------------
	//  Serialization
	//-------------------
	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		// These names must match the cases in the deserializing constructor, or saved volumes are
		// not read back.
		info.AddValue("MasterVolume", masterVolume);
		info.AddValue("MusicVolume", musicVolume);
		info.AddValue("AmbienceVolume", ambienceVolume);
		info.AddValue("SFXVolume", sfxVolume);
		info.AddValue("UIVolume", uiVolume);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		this.masterVolume = 1.0f;
		this.musicVolume = 1.0f;
		this.ambienceVolume = 1.0f;
		this.sfxVolume = 1.0f;
		this.uiVolume = 1.0f;
	}
}
