using UnityEngine;

/// <summary>
/// Drains over time for the living local player, except in Creative. Drinking raises the target,
/// stat_targetThirst, and the value fills towards it; any other change moves the target along.
/// </summary>
public class Stat_Thirst : Stat
{
    public Stat stat_targetThirst;
    [FMODUnity.EventRef] public string FMOD_Event_Drink;

    [SerializeField] private float lostPerSecond = 0.1f;
    [SerializeField] private float fillPerSecond = 10f;

    private Network_Player playerNetwork;
    private bool filling;

    private void Start()
    {
        playerNetwork = GetComponentInParent<Network_Player>();
    }

    private void Update()
    {
        if (!playerNetwork.IsLocalPlayer || playerNetwork.PlayerScript.IsDead)
            return;

        if (GameManager.GameMode != GameMode.Creative)
            Value -= lostPerSecond * Time.deltaTime;

        filling = true;
        Value = Mathf.MoveTowards(Value, stat_targetThirst.Value, fillPerSecond * Time.deltaTime);
        filling = false;
    }

    public void Drink(Item_Base item)
    {
        stat_targetThirst.Value += item.settings_consumeable.ThirstYield;
    }

    protected override void ChangeValue(float diff, float newValue)
    {
        base.ChangeValue(diff, newValue);

        if (!filling)
            stat_targetThirst.Value += diff;
    }
}
