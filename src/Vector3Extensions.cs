/*
 * Distance helpers for points in the world; two of them look over the players listed in
 * Dravelin_Network's remoteUsers and skip null entries.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Vector3Extensions
{
    public static bool WithinDistance(this Vector3 point, Vector3 other, float distance)
    {
        // Comparing squared lengths avoids a square root, and a point on the edge counts as
        // inside: points 3 apart with distance 3 give 9 <= 9, which is true.
        return (point - other).sqrMagnitude <= distance * distance;
    }

    /// <summary>
    /// The player nearest to the point, or null when there is none.
    /// </summary>
    public static Network_Player ClosestPlayerToPoint(this Vector3 point)
    {
        Network_Player closest = null;
        float closestDistance = float.MaxValue;

        foreach (Network_Player player in ComponentManager<Dravelin_Network>.Value.remoteUsers.Values)
        {
            if (player == null)
                continue;

            float distance = (player.transform.position - point).sqrMagnitude;
            // Strict less-than keeps the first player found when two are equally far.
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closest = player;
            }
        }

        return closest;
    }

    /// <summary>
    /// Returns an empty list, not null, when no player is in range.
    /// </summary>
    public static List<Network_Player> PlayersWithinRadius(this Vector3 point, float radius)
    {
        List<Network_Player> players = new List<Network_Player>();

        foreach (Network_Player player in ComponentManager<Dravelin_Network>.Value.remoteUsers.Values)
        {
            if (player != null && player.transform.position.WithinDistance(point, radius))
                players.Add(player);
        }

        return players;
    }
}
