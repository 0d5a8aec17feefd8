/*
 * Snapshots a receiver block for saving: its spawn position, whether its battery is on, the
 * battery's remaining uses, and the object indexes of the antenna blocks attached to it. The first
 * constructor reads a live receiver. GetObjectData writes the fields under fixed names, and the
 * stream constructor reads them back. Restore, or the delayed RestoreLate, pushes the values onto
 * a receiver and reconnects the antennas. A value of -1 marks an empty battery slot or an empty
 * antenna position.
 */
using System;
using Steamworks;
using System.Collections;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

[System.Serializable]
public class RGD_Reciever : RGD_Block
{
	public SerializableVector3 spawnPosition;
	public bool batteryOn;
	public int batteryUses;
	public int[] antennaBlockIndexes;

	public RGD_Reciever(RGDType type, Reciever reciever, RecieverInfo recieverInfo) : base(type, reciever.GetComponent<Block>())
	{
		spawnPosition = new SerializableVector3(recieverInfo.spawnPosition);

		Battery battery = reciever.battery;

		batteryOn = battery.On;

		// -1 stands for an empty slot; Restore inserts a battery only for counts of zero or more.
		if (!battery.BatterySlotIsEmpty)
			batteryUses = battery.BatteryUses;
		else
			batteryUses = -1;

		// Keeps one entry per antenna position, so positions line up on restore; for antennas
		// [block 12, none] the array is [12, -1].
		antennaBlockIndexes = new int[reciever.antennas.Length];
		for (int i = 0; i < reciever.antennas.Length; i++)
		{
			if (reciever.antennas[i] != null)
				antennaBlockIndexes[i] = (int)reciever.antennas[i].GetComponent<Block>().ObjectIndex;
			else
				antennaBlockIndexes[i] = -1;
		}
	}

	public RGD_Reciever(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry entry in info)
		{
			switch (entry.Name)
			{
				case "BatteryOn":
					batteryOn = (bool)entry.Value;
					break;
				case "BatteryUses":
					batteryUses = (int)entry.Value;
					break;
				case "AntennaIndexes":
					antennaBlockIndexes = (int[])entry.Value;
					break;
				case "SpawnPosition":
					spawnPosition = (SerializableVector3)entry.Value;
					break;
			}
		}
	}

	public void Restore(Reciever reciever, RecieverInfo recieverInfo)
	{
		recieverInfo.spawnPosition = spawnPosition.Value;

		if (batteryUses >= 0)
			reciever.battery.Insert(null, batteryUses);

		reciever.battery.On = batteryOn;

		if (antennaBlockIndexes != null)
		{
			for (int i = 0; i < antennaBlockIndexes.Length; i++)
			{
				int index = antennaBlockIndexes[i];

				if (index == -1)
					continue;

				// An index whose block or Reciever_Antenna component cannot be found is skipped
				// with no retry.
				Block block = BlockCreator.GetBlockByObjectIndex((uint)index);

				if (block != null)
				{
					Reciever_Antenna antenna = block.GetComponent<Reciever_Antenna>();

					if (antenna != null)
						antenna.ConnectToReciever(reciever);
				}
			}
		}
	}

	/// <summary>
	/// A coroutine that has to be started from a MonoBehaviour; it waits timeDelay seconds of
	/// scaled game time and then runs Restore once.
	/// </summary>
	public IEnumerator RestoreLate(float timeDelay, Reciever reciever, RecieverInfo recieverInfo)
	{
		yield return new WaitForSeconds(timeDelay);

		Restore(reciever, recieverInfo);
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("BatteryOn", batteryOn);
		info.AddValue("BatteryUses", batteryUses);
		info.AddValue("AntennaIndexes", antennaBlockIndexes);
		info.AddValue("SpawnPosition", spawnPosition);
	}

	[OnDeserializing]
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		batteryOn = false;
		batteryUses = -1;
		antennaBlockIndexes = null;
		spawnPosition = new SerializableVector3(Vector3.zero);
	}
}
