using UltimateWater;
using UnityEngine;

/// <summary>
/// Drops while the living local player's head is fully under water and refills above it; Creative
/// never changes it.
/// </summary>
public class Stat_Oxygen : Stat
{
    [SerializeField] private float oxygenLostPerSecond = 5f;
    [SerializeField] private float oxygenGainedPerSecond = 20f;

    private Network_Player playerNetwork;

    private void Start()
    {
        playerNetwork = GetComponentInParent<Network_Player>();
    }

    private void Update()
    {
        if (!playerNetwork.IsLocalPlayer || playerNetwork.PlayerScript.IsDead || GameManager.GameMode == GameMode.Creative)
            return;

        if (playerNetwork.Controller.SubmersionState == SubmersionState.Full)
            Value -= oxygenLostPerSecond * Time.deltaTime;
        else
            Value += oxygenGainedPerSecond * Time.deltaTime;
    }

    public float GetOxygenLostPerSecond()
    {
        return oxygenLostPerSecond;
    }

    public void SetOxygenLostPerSecond(float oxygenLostPerSecond)
    {
        this.oxygenLostPerSecond = oxygenLostPerSecond;
    }
}
