/*
 * Handles the spear's attack events. OnSpearStart plays the swing sound. OnSpearHit, for the local
 * player only, casts from the cursor within attackRange against attackMask, damages any
 * Network_Entity it finds through the host network and wears the spear by one. If that entity is a
 * dead or sinking shark with stomach yield left, the host collects the yield and relays a
 * Shark_Yield message on success, while a client sends the message instead.
 */
using Steamworks;
using UnityEngine;
using Sirenix.OdinInspector;

public class Spear : UsableTool
{
    /// <summary>
    /// Spear settings
    /// </summary>
    [SerializeField]
    private float attackRange = 3f;
    [SerializeField]
    private int damage = 5;
    [Title("Spear settings")]
    public LayerMask attackMask;

    [SerializeField]
    [Title("FMOD")]
    [FMODUnity.EventRef]
    private string eventRef_swing;

    private Network_Host hostNetwork = null;

    protected override void Start()
    {
        base.Start();

        hostNetwork = ComponentManager<Network_Host>.Value;
    }

    public void OnSpearStart()
    {
        FMODUnity.RuntimeManager.PlayOneShotAttached(eventRef_swing, this.gameObject);
    }
    public void OnSpearHit()
    {
        if (playerNetwork.IsLocalPlayer)
        {
            if (Helper.HitAtCursor(out RaycastHit hit, attackRange, attackMask))
            {
                // Searched through the parents because the collider hit can sit on a child of the
                // entity.
                Network_Entity entity = hit.collider.transform.GetComponentInParent<Network_Entity>();
                if (entity != null)
                {
                    // The hit is reported with the player as the damage source type.
                    hostNetwork.DamageEntity(entity, hit.transform, damage, hit.point, hit.normal, EntityType.Player);
                    playerNetwork.Inventory.RemoveDurabillityFromHotSlot(1);

                    // If it is a dead shark then collect from stomach
                    Shark shark = entity.GetComponent<Shark>();
                    if (shark != null)
                    {
                        // Only dead or sinking sharks give yield, and only while their yield list
                        // is not empty.
                        if (shark.state == SharkState.Dead || shark.state == SharkState.DeadSink)
                        {
                            if (shark.yield.Count > 0)
                            {
                                var msg = new Message_NetworkBehaviour_SteamID(Messages.Shark_Yield, shark, playerNetwork.steamID);
                                if (Dravelin_Network.IsHost)
                                {
                                    // Peers are told only of a yield the host actually collected.
                                    if (shark.CollectYield(playerNetwork))
                                        playerNetwork.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliableWithBuffering, NetworkChannel.Channel_Game);
                                }
                                else
                                    playerNetwork.SendP2P(msg, EP2PSend.k_EP2PSendReliableWithBuffering, NetworkChannel.Channel_Game);
                            }
                        }
                    }
                }
            }
        }
    }
}
