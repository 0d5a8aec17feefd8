/*
 * Counts in-game days and keeps the raft near the world origin. Each frame it compares the sky
 * timeline with the previous frame's value to spot midnight; on the host, once the raft's
 * horizontal distance from the origin reaches shiftDistanceFromCenter, it sends a shift message to
 * the other peers and raises OnWorldOriginShiftEvent locally. Leaving a game resets the day count
 * and clears the static callbacks and landmark list.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using Sirenix.OdinInspector;
using UnityEngine;

public class WorldManager : MonoBehaviour, SceneEventInterface
{
    public static event OnWorldOriginShift OnWorldOriginShiftEvent;
    public delegate void OnWorldOriginShift(Vector3 shift);

    public static List<Landmark> AllLandmarks = new List<Landmark>();

    public static Action<int> DayCounterChange;
    private static int dayCounter;
    public static int DayCounter 
    {
        get { return dayCounter; }
        set 
        { 
            dayCounter = value;
            // Every assignment raises DayCounterChange with the new value, even when it is
            // unchanged.
            if(DayCounterChange != null) { DayCounterChange(dayCounter); }
        }
    }

    [SerializeField] private Transform raft;

    [ReadOnly] public int shiftCounter;
    [ReadOnly] public int recievedShiftCount;

    private Network_Host network_host;
    private Dravelin_Network network;

    [SerializeField]
    private float shiftDistanceFromCenter = 2000;

    /// <summary>
    /// Squared so it can be compared with sqrMagnitude without a square root; the default 2000
    /// gives 4,000,000.
    /// </summary>
    public float MaxDistanceFromCenter { get { return shiftDistanceFromCenter * shiftDistanceFromCenter; } }

    /// <summary>
    /// Called when the player has returned home and set their continue point there
    /// </summary>
    [ReadOnly] public RecieverInfo recieverInfo = new RecieverInfo();

    private void Start()
    {
        network = ComponentManager<Dravelin_Network>.Value;
        network_host = ComponentManager<Network_Host>.Value;
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.LeaveGame)
        {
            // Setting the day to 0 still notifies DayCounterChange subscribers, because the
            // callback is cleared only on the next line.
            DayCounter = 0;
            DayCounterChange = null;
            OnWorldOriginShiftEvent = null;
            AllLandmarks.Clear();
        }
    }

    private float previousTime;

    private void Update()
    {
        float timeOfDay = network_host.skyController.Azure_Timeline;
        // A day is counted only when the previous frame was between 23 and 24 and this one is in
        // [0, 1); e.g. 23.95 then 0.02 adds one.
        if (previousTime > 23f && previousTime < 24f && timeOfDay < 1f && timeOfDay >= 0f)
        {
            DayCounter += 1;
        }
        previousTime = network_host.skyController.Azure_Timeline;

        if (Dravelin_Network.IsHost)
        {
            Vector3 offset = raft.transform.position;
            // Height is ignored: a raft at (1500, 5, 1400) gives 2,250,000 + 1,960,000 =
            // 4,210,000, past 4,000,000, so the world shifts.
            offset.y = 0f;

            float xzSqrMagnitude = (offset).sqrMagnitude;
            if (xzSqrMagnitude >= MaxDistanceFromCenter)
            {
                // The message carries shiftCounter + 1, which matches the host's counter after the
                // ResetToCenter call below increments it.
                network.RPC(new Message_WorldManager_Shift(Messages.WorldManager_ResetWorldToCenter, network_host, raft.transform.position, shiftCounter + 1), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                ResetToCenter(raft.transform.position);
            }
        }
    }

    public void ResetToCenter(float xOffset, float zOffset)
    {
        ResetToCenter(new Vector3(xOffset, 0f, zOffset));
    }

    public void ResetToCenter(Vector3 shift)
    {
        // Cap this, just in case
        shift.y = 0f;

        // Only the host counts shifts here; clients leave shiftCounter unchanged in this method.
        if (Dravelin_Network.IsHost)
        {
            shiftCounter++;
        }

        // Called once per local client
        if (OnWorldOriginShiftEvent != null)
        {
            OnWorldOriginShiftEvent(shift);
        }
    }

    /// <summary>
    /// Same send-and-shift as the host branch of Update, but with no host or distance check.
    /// </summary>
    public void ResetToCenter()
    {
        network.RPC(new Message_WorldManager_Shift(Messages.WorldManager_ResetWorldToCenter, network_host, raft.transform.position, shiftCounter + 1), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        ResetToCenter(raft.transform.position);
    }

    public void RestoreLandmarks(Message_WorldManager_CreateLandmarks msg)
    {
        //build list of landmarks. This will always be valid because world managers are all consistent 
        for (int i = 0; i < msg.rgdLandmarks.Length; i++)
        {
            RGD_Landmark rgdLandmark = msg.rgdLandmarks[i];

            // Records with no local landmark of the same unique index are skipped.
            Landmark foundLandmark = AllLandmarks.Find(l => l.uniqueLandmarkIndex == rgdLandmark.uniqueLandmarkIndex);

            if (foundLandmark != null)
            {
                rgdLandmark.RestoreLandmark(foundLandmark, Dravelin_Network.IsHost);
            }
        }
    }
}
