/*
 * Holds one player's saved data for one world: the Steam ID, the world GUID as a string, and an
 * RGD_Player snapshot that ReSave replaces with a fresh one taken from the live player.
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
public class RGD_User : SerializableBehaviour
{
	public ulong steamID;
	public string worldGuid;
	public RGD_Player rgdPlayer;

	public RGD_User(string worldGuid, Network_Player player)
	{
		steamID = player.steamID.m_SteamID;
		this.worldGuid = worldGuid;

		rgdPlayer = new RGD_Player(player);
	}

	/// <summary>
	/// Calls the parameterless base constructor, so only the three named entries below are read
	/// from the stream.
	/// </summary>
	public RGD_User(SerializationInfo info, StreamingContext sc) : base()
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "SteamID":
					steamID = (ulong)entry.Value;
					break;
				case "WorldGuid":
					worldGuid = (string)entry.Value;
					break;
				case "Player":
					rgdPlayer = (RGD_Player)entry.Value;
					break;
			}
		}
	}

	public void ReSave(Network_Player player)
	{
		rgdPlayer = new RGD_Player(player);
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("SteamID", steamID);
		info.AddValue("WorldGuid", worldGuid);
		info.AddValue("Player", rgdPlayer);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		steamID = 0;
		// "Default Guid" is the world string when the stream lacks WorldGuid; it can never equal a
		// Guid.ToString() result, so RGD_Users lookups will not match it.
		worldGuid = "Default Guid";
		rgdPlayer = null;
	}
}
