using UnityEngine;

/// <summary>
/// Fills from 0 to 1 while Charge is called each frame; chargeTime seconds give a full charge.
/// </summary>
[System.Serializable]
public class ChargeMeter
{
    [SerializeField] private float chargeTime = 1f;
    private float chargeNormal;

    public float ChargeNormal => chargeNormal;

    public void Charge()
    {
        chargeNormal = Mathf.Clamp01(chargeNormal + Time.deltaTime / chargeTime);
    }

    public void Reset()
    {
        chargeNormal = 0f;
    }
}
