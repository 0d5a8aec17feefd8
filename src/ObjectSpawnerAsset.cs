/*
 * Chooses spawn settings by player count. GetSettings returns the first non-fallback entry whose
 * inclusive playerCount interval contains the count. Failing that, it returns the first entry
 * marked fallback, or null when there is none. Each entry also carries the batch interval and
 * per-batch amount range edited in the inspector.
 */
using Sirenix.Serialization;
using Sirenix.OdinInspector;
using System.Linq;
using UnityEngine;


[CreateAssetMenu(fileName = "ObjectSpawnerAsset", menuName = "Dravelin/ObjectSpawnerAsset", order = 1)]
public class ObjectSpawnerAsset : ScriptableObject
{
    [SerializeField] ObjectSpawnerAssetSettings[] settings;

    // Get settings for player count -> you can set settings per playerCount ranges
    public ObjectSpawnerAssetSettings GetSettings(int playerCount)
    {
        // First non fallback values
        ObjectSpawnerAssetSettings settings = this.settings.FirstOrDefault(s => !s.fallback && s.PlayerCountWithinRange(playerCount));

        // Return fallback if there are no settings available for player count on this asset
        if (settings == null)
        {
            // The first search skips fallback entries whatever their range, so a fallback entry's
            // playerCount never matters.
            settings = this.settings.FirstOrDefault(s => s.fallback);
        }
        return settings;
    }
}

[System.Serializable]
public class ObjectSpawnerAssetSettings
{
    [TitleAttribute("Fallback setting, will be used when there is no setting for games player count")]
    [Space(50)]
    public bool fallback;


    [DisableIf("fallback")]
    [TitleAttribute("How many players is this setting made for?")]
    public Interval_Int playerCount;

    [MinValue(-1)]
    [TitleAttribute("How often do batches spawn")]
    public float spawnInterval;

    [TitleAttribute("How many items per batch?")]
    public Interval_Int spawnAmount;


    public bool PlayerCountWithinRange(int playerCount)
    {
        // Both bounds are inclusive, so a range of 2 to 4 accepts 2, 3 and 4.
        return playerCount <= this.playerCount.maxValue && playerCount >= this.playerCount.minValue;
    }
}
