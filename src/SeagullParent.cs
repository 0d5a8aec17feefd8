/*
 * Keeps seagulls appearing around the raft and gives them hover points to circle. Awake registers
 * this instance in ComponentManager, and Start caches the network and the raft transform before
 * anything reads HoverCenterPoint. If the network entities allow seagulls, Start begins an endless
 * coroutine that rolls a spawn chance at random intervals, and it spawns one seagull at once for a
 * new or quick-started game. SpawnSeagull does nothing except on the host, which builds the
 * seagull through networkEntities. AddSeagullPoint makes hover points as children of this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = UnityEngine.Random;

public class SeagullParent : MonoBehaviour
{
    [SerializeField] private float hoverHeightCenter; //Above block count height
    [SerializeField] private Interval_Float hoverHeightAboveTop; //Above hoverHeightCenter
    [SerializeField] private Interval_Float hoverCircleRadius;

    [SerializeField, Tooltip("In minutes")] private Interval_Float spawnSeagullInterval;

    [SerializeField] private Network_Host_Entities networkEntities;
    [SerializeField] private SeagullPoint seagullPointPrefab;

    private Dravelin_Network network;
    private Transform raftTransform;

    [Range(1, 100), SerializeField] private float spawnChance = 50f;

    /// <summary>
    /// Needs raftTransform, which is only set in Start or SpawnSeagull, so calling this earlier
    /// fails.
    /// </summary>
    public Vector3 HoverCenterPoint => new Vector3(raftTransform.position.x, raftTransform.position.y + BlockCreator.MaxHeight + hoverHeightCenter, raftTransform.position.z);

    [Button("Spawn Seagull", ButtonSizes.Small)]
    private void SpawnSeagullButton()
    {
        SpawnSeagull();
    }

    void Awake()
    {
        ComponentManager<SeagullParent>.Value = this;
    }

    void Start()
    {
        network = ComponentManager<Dravelin_Network>.Value;
        raftTransform = ComponentManager<Raft>.Value.transform;

        if (networkEntities.spawnSeagulls)
        {
            StartCoroutine(CreateSeagulls());
            if (GameManager.IsInNewGame || (GameManager.QuickStartGame && !SingletonGeneric<GameManager>.Singleton.loadGameQuickStart))
            {
                SpawnSeagull();
            }
        }
    }

    void OnDrawGizmosSelected()
    {
    }

    public Transform AddSeagullPoint()
    {
        Vector3 randomDir = Random.insideUnitSphere;
        // Zeroing y keeps the offset horizontal, so the radius applies in the XZ plane and height
        // is added separately.
        randomDir.y = 0;

        Vector3 randomPoint = HoverCenterPoint + randomDir.normalized * hoverCircleRadius.GetRandomValue(); //Around the raft

        randomPoint.y += hoverHeightAboveTop.GetRandomValue();

        Debug.DrawRay(randomPoint, Vector3.up, Color.red, 20);
        // Parenting to this transform makes each SeagullPoint orbit this object's position.
        var point = Instantiate(seagullPointPrefab, randomPoint, Quaternion.identity, transform);

        return point.transform;
    }

    private IEnumerator CreateSeagulls()
    {
        float timer = 0;
        float currentSpawnTime = spawnSeagullInterval.GetRandomValue();
        while (true)
        {
            timer += Time.deltaTime;

            // The interval is in minutes, so a value of 2 needs 120 seconds of accumulated
            // deltaTime.
            if (timer >= currentSpawnTime * 60)
            {
                timer = 0;
                currentSpawnTime = spawnSeagullInterval.GetRandomValue();
                // With spawnChance 50, about half of the elapsed intervals spawn a seagull.
                var spawnValue = Random.Range(0f, 100f);
                if (spawnValue <= spawnChance)
                {
                    SpawnSeagull();
                }
            }

            yield return null;
        }
    }

    private void SpawnSeagull()
    {
        if (!Dravelin_Network.IsHost) return;

        // The button can call this before Start has cached the raft.
        if (raftTransform == null)
        {
            raftTransform = ComponentManager<Raft>.Value.transform;
        }

        int randomSignX = Random.Range(0, 2) == 0 ? -1 : 1;
        int randomSignZ = Random.Range(0, 2) == 0 ? -1 : 1;

        Vector3 spawnPos = raftTransform.position;

        // The offset lands on one of four diagonal corners, such as (+50, 0, -50), about 70.7
        // units away horizontally.
        spawnPos += Vector3.right * 50 * randomSignX;
        spawnPos += Vector3.forward * 50 * randomSignZ;

        // Starts 10 units above the tallest block height so the seagull begins above the raft.
        spawnPos += Vector3.up * 10 + Vector3.up * BlockCreator.MaxHeight;
        networkEntities.CreateSeagull(spawnPos, SaveAndLoad.GetUniqueObjectIndex(), SaveAndLoad.GetUniqueObjectIndex(), NetworkUpdateManager.GetUniqueBehaviourIndex());
    }
}
