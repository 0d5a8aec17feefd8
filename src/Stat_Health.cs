using UnityEngine;

public class Stat_Health : Stat
{
    [SerializeField] private float regenPerSecond;

    //Re-generate health over time as long as well being from hunger and thrist is meet
    public void Regenerate()
    {
        // A factor of 3 while below the well-being limit makes recovery 3 times faster when health
        // is low.
        int factor = MeetsWellBeing ? 1 : 3;
        Value += regenPerSecond * factor *  Time.deltaTime;
    }

    public bool IsDead()
    {
        return Value <= 0;
    }

    protected override void ChangeValue(float diff, float newValue)
    {
        base.ChangeValue(diff, newValue);
    }
}
