using System;
using System.Runtime.Serialization;

/// <summary>
/// The character part of the settings, saved with them and sent to the other players on joining.
/// </summary>
[Serializable]
public class RGD_Settings_Character : SerializableBehaviour
{
	public RGD_Settings_Character()
	{
	}

	public RGD_Settings_Character(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
	}
}
