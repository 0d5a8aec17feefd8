/*
 * Holds a vector's three components so it can go through ISerializable saving. The Vector3
 * constructor copies them, GetObjectData writes them as X, Y and Z, the SerializationInfo
 * constructor reads those names back, and SetDefaults sets them to zero.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// A Vector3 that can be written by the BinaryFormatter, stored as three named floats.
/// </summary>
[Serializable]
public class SerializableVector3 : SerializableBehaviour
{
	public float x;
	public float y;
	public float z;

	/// <summary>
	/// Builds a new Vector3 on each read, so changing the result leaves the fields unchanged.
	/// </summary>
	public Vector3 Value => new Vector3(x, y, z);

	public SerializableVector3()
	{
	}

	public SerializableVector3(Vector3 vector)
	{
		x = vector.x;
		y = vector.y;
		z = vector.z;
	}

	public SerializableVector3(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "X":
					x = (float)entry.Value;
					break;
				case "Y":
					y = (float)entry.Value;
					break;
				case "Z":
					z = (float)entry.Value;
					break;
			}
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("X", x);
		info.AddValue("Y", y);
		info.AddValue("Z", z);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		x = 0;
		y = 0;
		z = 0;
	}
}
