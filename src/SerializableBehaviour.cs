using System;
using System.Runtime.Serialization;

/// <summary>
/// Base of every record written with the BinaryFormatter. Subclasses write named entries in
/// GetObjectData, read them back by name in their deserializing constructor, and reset their fields
/// in SetDefaults, which runs before that constructor so entries missing from old files keep it.
/// </summary>
[Serializable]
public class SerializableBehaviour : ISerializable
{
	public SerializableBehaviour()
	{
	}

	public SerializableBehaviour(SerializationInfo info, StreamingContext sc)
	{
	}

	public virtual void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
	}

	protected virtual void SetDefaults(StreamingContext sc)
	{
	}
}
