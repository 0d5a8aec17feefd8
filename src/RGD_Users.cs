/*
 * Keeps the list of saved users across worlds, keyed by world GUID string and Steam ID, and is
 * sorted First among records. AddUser either appends a new user or refreshes the existing user's
 * player snapshot, so each pair appears once when added this way.
 */
using Steamworks;
using System;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

[System.Serializable]
public class RGD_Users : RGD
{
	public List<RGD_User> users = new List<RGD_User>();

	public RGD_Users() : base(RGDType.Users, RGDSortingOrder.First)
	{
	}

	public RGD_Users(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "Users":
					users = (List<RGD_User>)entry.Value;
					break;
			}
		}
	}

	public void AddUser(Guid worldGuid, Network_Player player)
	{
		if (users == null)
			users = new List<RGD_User>();

		// The lookup uses the GUID's default string form, the same form stored by RGD_User, so
		// both sides must keep using ToString().
		RGD_User existingUser = GetUser(worldGuid, player.steamID.m_SteamID);

		if (existingUser == null)
		{
			users.Add(new RGD_User(worldGuid.ToString(), player));
		}
		else
			existingUser.ReSave(player);
	}

	/// <summary>
	/// Returns the first user saved for the world, whatever their Steam ID, in list order.
	/// </summary>
	public RGD_User GetUser(Guid worldGuid)
	{
		for (int i = 0; i < users.Count; i++)
		{
			RGD_User user = users[i];

			if (user.worldGuid == worldGuid.ToString())
				return user;
		}

		return null;
	}

	public RGD_User GetUser(Guid worldGuid, ulong steamID)
	{
		for (int i = 0; i < users.Count; i++)
		{
			RGD_User user = users[i];

			if (user.worldGuid == worldGuid.ToString() && user.steamID == steamID)
				return user;
		}

		return null;
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("Users", users);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		users = null;
	}
}
