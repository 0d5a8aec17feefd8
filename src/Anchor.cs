/*
 * Plays a splash sound and particle effect when the anchor passes the water surface going down,
 * and forwards trigger contacts to a receiver.
 */
using UnityEngine;
using FMODUnity;
using Sirenix.OdinInspector;

public class Anchor : MonoBehaviour
{
    [SerializeField] private Transform reciever;
    [SerializeField] private WaterFloatDravelin2 waterFloat;

    [TitleAttribute("FMOD")]
    [EventRef, SerializeField] private string eventRef_waterSplash;

    private float previousY;

    private void Update()
    {
        float currentWaterHeight = waterFloat.PrevYPos;
        float currentAnchor = transform.position.y;

        // Compares this frame's and last frame's height against the water height, so it fires once
        // per downward crossing. For example, a previous height of 0.2, water at 0, and a current
        // height of -0.1 gives one splash; upward crossings are ignored.
        if(currentAnchor < currentWaterHeight && previousY > currentWaterHeight)
        {
            RuntimeManager.PlayOneShot(eventRef_waterSplash, transform.position);
            ParticleManager.PlaySystem("WaterSplash_Hook", transform.position, true).transform.SetParent(SingletonGeneric<GameManager>.Singleton.lockedPivot);
        }

        previousY = currentAnchor;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Any trigger contact notifies the receiver; DontRequireReceiver avoids an error when it
        // has no OnAnchorHit method.
        if(reciever != null) { reciever.SendMessage("OnAnchorHit", SendMessageOptions.DontRequireReceiver); }
    }

    public void SetReciever(Transform reciever) { this.reciever = reciever; }
}
