/*
 * A shark bait block record that saves nothing beyond the base block data; restoring it calls
 * OnHitWater on the bait.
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
public class RGD_Sharkbait : RGD_Block
{
	public RGD_Sharkbait(RGDType type, SharkBait sharkbait) : base(type, sharkbait)
	{
	}

	public RGD_Sharkbait(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
	}

	/// <summary>
	/// A null bait is ignored, so callers can pass the result of a failed lookup.
	/// </summary>
	public void RestoreSharbait(SharkBait sharkbait)
	{
		if (sharkbait == null)
			return;

		sharkbait.OnHitWater();
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
	}
}
