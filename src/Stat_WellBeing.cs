using UnityEngine;

/// <summary>
/// Rates the local player's hunger and thirst: Good when both meet WellBeingLimit, Normal when
/// one does, Bad when neither does. Bad slows the player by the speed multipliers.
/// </summary>
public class Stat_WellBeing : MonoBehaviour
{
    public static WellBeing Factor { get; set; } = WellBeing.Good;
    public static float WellBeingLimit = 0.2f;
    public static float groundSpeedMultiplier = 0.5f;
    public static float swimSpeedMultiplier = 0.5f;

    [SerializeField] private PlayerStats playerStats;

    private Network_Player playerNetwork;

    private void Start()
    {
        playerNetwork = GetComponentInParent<Network_Player>();
    }

    private void Update()
    {
        // Creative pins the factor to Good in PlayerStats.
        if (!playerNetwork.IsLocalPlayer || GameManager.GameMode == GameMode.Creative)
            return;

        bool fed = playerStats.stat_hunger.MeetsWellBeing;
        bool watered = playerStats.stat_thirst.MeetsWellBeing;
        Factor = fed && watered ? WellBeing.Good : fed || watered ? WellBeing.Normal : WellBeing.Bad;
    }
}
