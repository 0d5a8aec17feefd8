using UnityEngine;

/// <summary>
/// Something that can be damaged over the network: the host finds it by ObjectIndex.
/// </summary>
public class Network_Entity : MonoBehaviour_ID
{
    public delegate void DamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType);
    public event DamageTaken OnDamageTakenEvent;

    public EntityType entityType;
    public Stat_Health stat_health;

    public bool IsDead => stat_health.IsDead();

    public virtual void Damage(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        stat_health.Value -= damage;

        if (OnDamageTakenEvent != null)
            OnDamageTakenEvent(damage, hitPoint, hitNormal, damageType);
    }
}
