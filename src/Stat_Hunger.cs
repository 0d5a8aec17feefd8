using UnityEngine;

/// <summary>
/// Drains over time for the living local player, except in Creative. Eating raises the target,
/// stat_targetHunger, and the value fills towards it; any other change moves the target along.
/// </summary>
public class Stat_Hunger : Stat
{
    public Stat stat_targetHunger;
    [FMODUnity.EventRef] public string FMOD_Event_Chew;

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
        Value = Mathf.MoveTowards(Value, stat_targetHunger.Value, fillPerSecond * Time.deltaTime);
        filling = false;
    }

    public void Eat(Item_Base item)
    {
        stat_targetHunger.Value += item.settings_consumeable.HungerYield;
    }

    protected override void ChangeValue(float diff, float newValue)
    {
        base.ChangeValue(diff, newValue);

        if (!filling)
            stat_targetHunger.Value += diff;
    }
}
