using System;
using System.Runtime.Serialization;

/// <summary>
/// Save record for a drifting raft landmark: the landmark's pickups and whether it was sinking.
/// </summary>
[Serializable]
public class RGD_Landmark_Raft : RGD_Landmark
{
	public bool sinking;

	public RGD_Landmark_Raft(RaftLandmark raftLandmark, Landmark landmark) : base(landmark)
	{
		sinking = raftLandmark.sinkScript.Sinking;
	}

	public RGD_Landmark_Raft(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "Sinking":
					sinking = (bool)entry.Value;
					break;
			}
		}
	}

	public override void RestoreLandmark(Landmark landmark, bool host)
	{
		base.RestoreLandmark(landmark, host);

		// Sinking is run by the host; clients follow the poses it sends.
		RaftLandmark raftLandmark = landmark == null ? null : landmark.GetComponent<RaftLandmark>();
		if (raftLandmark != null && sinking && host)
			raftLandmark.StartSinking(false);
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("Sinking", sinking);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		sinking = false;
	}
}
