/*
 * Runs crop planting, harvesting and watering for one player, and keeps the shared list of crop
 * plots that network messages find by object index. Each frame the local player can harvest a
 * grown plant at the cursor. The host applies the harvest and relays it, while a client only sends
 * the request. Incoming messages go through Deserialize, which finds plots by object index and
 * plants by item unique index before calling PlantSeed, Harvest, WaterCropplot or the plot's
 * completion handler. A create message snapshots every registered plot so the receiving side can
 * restore them.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using FMODUnity;

public class PlantManager :  MonoBehaviour_Network, SceneEventInterface
{
    /// <summary>
    /// Static, so all instances share one registry. It is emptied on the Save_Load_Create scene
    /// event, and GetCropplotByIndex, ForwardTime and the create message read it.
    /// </summary>
    public static List<Cropplot> allCropplots = new List<Cropplot>();
    [SerializeField, EventRef] string FMOD_Event_Plant;
    [SerializeField, EventRef] string FMOD_Event_Harvest;
    [SerializeField, EventRef] string FMOD_Event_WaterCropplot;

    Network_Player playerNetwork;
    PlayerInventory playerInventory;
    PlayerAnimator playerAnimator;
    CanvasHelper canvas;
    /// <summary>
    /// Plant prefabs searched by item unique index in GetPlantByIndex.
    /// </summary>
    [SerializeField] List<Plant> allPlants = new List<Plant>();

    void Start()
    {
        playerNetwork = GetComponentInParent<Network_Player>();
        playerAnimator = playerNetwork.Animator;
        playerInventory = ComponentManager<PlayerInventory>.Value;
        canvas = ComponentManager<CanvasHelper>.Value;

    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.Save_Load_Create)
        {
            allCropplots.Clear();
        }
    }

    void Update()
    {
        HarvestPlants();

		//GM cheat
	    if (GameManager.UseCheats && Input.GetKeyDown(KeyCode.G) && Input.GetKey(KeyCode.LeftControl))
	    {
			// With cheats on, Ctrl+G waters every occupied slot and sets its grow timer to
			// float.MaxValue.
			foreach (var cropplot in allCropplots)
			{
				foreach (var slot in cropplot.plantationSlots)
				{
					if (slot != null && slot.plant != null)
					{
						slot.AddWater(playEffects: true);
						slot.plant.SetGrowTimer(float.MaxValue);
					}
				}
			}
		}
	}

    void HarvestPlants()
    {
        // Only the local player with no menu open can harvest.
        if (CanvasHelper.ActiveMenu != MenuType.None || !playerNetwork.IsLocalPlayer)
            return;
        
        if (Helper.HitAtCursor(out RaycastHit hit, Player.UseDistance, LayerMasks.MASK_Item))
        {
            if (hit.transform.tag == "Plant")
            {
                Plant plant = hit.transform.GetComponent<Plant>();
                // The prompt appears only for a fully grown, harvestable plant, and the Interact
                // press is read in the same frame.
                if (plant.FullyGrown() && plant.harvestable)
                {
                    canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Harvest"), MyInput.Keybinds["Interact"].MainKey, 0);

                    if (MyInput.GetButtonDown("Interact"))
                    {
                        canvas.displayTextManager.HideDisplayTexts();

                        Message_HarvestPlant message = new Message_HarvestPlant(Messages.PlantManager_HarvestPlant, this, plant, true);

                        // The host relays the harvest to the other peers and applies it with
                        // yield; a client only sends the request to the host.
                        if (Dravelin_Network.IsHost)
                        {
                            playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                            Harvest(plant, true);
                        }
                        else
                        {
                            playerNetwork.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                        }
                    }
                }
            }
        }
    }

    public void ForwardTime(float secondsToForward)
    {

        foreach (var cropplot in allCropplots)
        {
            foreach(var slot in cropplot.plantationSlots)
            {
                // Only slots that can grow advance, each by the same number of seconds.
                if (slot.CanGrow)
                {
                    slot.plant.IncrementGrowTimer(secondsToForward);
                }
            }
        }
    }

    public Plant GetPlantByIndex(int uniqueItemIndex)
    {
        // Returns the first prefab with a matching item index, or null.
        foreach (var plant in allPlants)
        {
            if (plant.item.UniqueIndex == uniqueItemIndex)
                return plant;
        }
        return null;
    }

    public bool PlantSeed(Cropplot cropplot, Plant plantPrefab, uint plantObjectIndex)
    {
        // A null result from the plot means nothing was planted: there is no sound and no item
        // removal, and false is returned.
        Plant plant = cropplot.PlantSeed(plantPrefab, plantObjectIndex);
        if (plant != null)
        {
            /*  Play plant FMOD sound  */
            RuntimeManager.PlayOneShot(FMOD_Event_Plant, plant.transform.position);

            // Only the local player pays the seed and plays the plant animation; other peers only
            // get the plant and the sound.
            if (playerNetwork.IsLocalPlayer)
            {
                playerNetwork.Inventory.RemoveItem(plantPrefab.item.UniqueName, 1);
                playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_Plant, true);
            }
        }

        return plant != null;
    }

    public void Harvest(Plant plant, bool giveYield)
    {
        // Looked up again here when Start has not yet cached it.
        if (playerNetwork == null)
        {
            playerNetwork = GetComponentInParent<Network_Player>();
        }

        if (plant == null)
            return;

        /*  Play plant harvest FMOD sound  */
        RuntimeManager.PlayOneShot(FMOD_Event_Harvest, plant.transform.position);

        plant.PullRoots();

        // The local player with yield picks the plant up into the inventory; in every other case
        // the pickup item is only removed through PickupObjectManager.
        if (playerNetwork.IsLocalPlayer && giveYield)
        {
            playerNetwork.PickupScript.PickupItem(plant.pickupComponent, true);
        }
        else
        {
            PickupObjectManager.RemovePickupItem(plant.pickupComponent.networkID);
        }
    }

    public void WaterCropplot(Cropplot cropplot)
    {
        if (cropplot == null)
            return;

        // Water is added, and the sound played, only while some slot of the plot still needs it.
        if (cropplot.SlotsNeedWater())
        {
            cropplot.AddWater();

            /*  FMOD water cropplot  */
            RuntimeManager.PlayOneShot(FMOD_Event_WaterCropplot, cropplot.transform.position);
        }

    }

    /// <summary>
    /// Linear search over the shared registry; returns null when no plot has that object index.
    /// </summary>
    static Cropplot GetCropplotByIndex(uint objectIndex)
    {
        foreach (var cropplot in allCropplots)
        {
            if (cropplot.ObjectIndex == objectIndex)
                return cropplot;
        }
        return null;
    }

    public override void Serialize_Create()
    {
        AddMessage(new Message_PlantManagerCreate(Messages.PlantManagerCreate, this));
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.PlantManagerCreate:
                Message_PlantManagerCreate plantCreateMessage = msg as Message_PlantManagerCreate;
                // Each saved plot is matched to a registered plot by its object index before it is
                // restored onto that plot.
                for (int i = 0; i < plantCreateMessage.rgdCropplots.Count; i++)
                {
                    RGD_Cropplot rgdCropplot = plantCreateMessage.rgdCropplots[i];
                    Cropplot cropplot = GetCropplotByIndex(rgdCropplot.cropplotObjectIndex);
                    rgdCropplot.RestoreCropplot(cropplot, this);
                }
                return false;
            case Messages.PlantManager_PlantSeed:
                Message_PlantSeed plantSeedMsg = msg as Message_PlantSeed;
                Plant plant = GetPlantByIndex(plantSeedMsg.plantUniqueIndex);
                if (plant != null)
                {
                    Cropplot cropplot = GetCropplotByIndex(plantSeedMsg.cropplotObjectIndex);
                    if (cropplot != null)
                    {
                        // The host replaces the message's object index with a fresh one, so the
                        // plant's index always comes from the host.
                        if (Dravelin_Network.IsHost)
                        {
                            plantSeedMsg.plantObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
                        }

                        return PlantSeed(cropplot, plant, plantSeedMsg.plantObjectIndex);
                    }
                }
                break;
            case Messages.PlantManager_HarvestPlant:
                Message_HarvestPlant harvestPlant = msg as Message_HarvestPlant;
                // The plant is found through its tracked pickup by object index, so a harvest
                // message needs no plot lookup.
                PickupItem_Networked pickupTracked = PickupObjectManager.GetTrackedItemFromIndex(harvestPlant.plantObjectIndex);
                if (pickupTracked != null)
                {
                    Plant plantHarvest = pickupTracked.GetComponent<Plant>();
                    if (plantHarvest != null)
                    {
                        Harvest(plantHarvest, harvestPlant.giveYield);
                        return true;
                    }
                }
                break;
            case Messages.PlantManager_WaterPlant:
                Message_WaterCrop waterCropMsg = msg as Message_WaterCrop;
                Cropplot waterCropplot = GetCropplotByIndex(waterCropMsg.cropplotObjectIndex);
                if (waterCropplot != null)
                {
                    WaterCropplot(waterCropplot);
                    return true;
                }
                else
                {
                    return false;
                }
            case Messages.PlantManager_PlantComplete:
                Message_Plant_Complete plantCompleteMsg = msg as Message_Plant_Complete;
                Cropplot completeCropplot = GetCropplotByIndex(plantCompleteMsg.cropplotObjectIndex);
                if (completeCropplot != null)
                {
                    // The plot handles the slot index itself, and its result is returned.
                    return completeCropplot.SetPlantComplete(plantCompleteMsg.plantationSlotIndex);
                }
                break;
        }
        return false;
    }
}

[System.Serializable]
public class Message_PlantManagerCreate : Message_NetworkBehaviour
{
    public List<RGD_Cropplot> rgdCropplots = new List<RGD_Cropplot>();

    /// <summary>
    /// Snapshots every registered plot into save data when the message is built.
    /// </summary>
    public Message_PlantManagerCreate(Messages type, PlantManager plantManager) : base(type, plantManager)
    {
        for (int i = 0; i < PlantManager.allCropplots.Count; i++)
        {
            Cropplot cropplot = PlantManager.allCropplots[i];
            rgdCropplots.Add(new RGD_Cropplot(RGDType.Block_Cropplot, cropplot));
        }
    }
}

[System.Serializable]
public class Message_Plant_Complete : Message_NetworkBehaviour
{
    /// <summary>
    /// The plot's object index plus the slot index within that plot identify the completed plant.
    /// </summary>
    public uint cropplotObjectIndex;
    public int plantationSlotIndex;

    public Message_Plant_Complete(Messages type, MonoBehaviour_Network behaviour, Cropplot cropplot, Plant plant) : base(type, behaviour)
    {
        this.cropplotObjectIndex = cropplot.ObjectIndex;
        this.plantationSlotIndex = plant.plantationSlotIndex;
    }
}

[System.Serializable]
public class Message_PlantSeed : Message_NetworkBehaviour
{
    public uint cropplotObjectIndex;
    public int plantUniqueIndex;
    /// <summary>
    /// Left at 0 by the constructor; the host fills it in when handling the message.
    /// </summary>
    public uint plantObjectIndex;

    public Message_PlantSeed(Messages type, MonoBehaviour_Network behaviour, Cropplot cropplot, Plant plant) : base(type, behaviour)
    {
        this.plantUniqueIndex = plant.item.UniqueIndex;
        this.cropplotObjectIndex = cropplot.ObjectIndex;
    }
}

[System.Serializable]
public class Message_WaterCrop : Message_NetworkBehaviour
{
    public uint cropplotObjectIndex;

    public Message_WaterCrop(Messages type, MonoBehaviour_Network behaviour, Cropplot cropplot) : base(type, behaviour)
    {
        this.cropplotObjectIndex = cropplot.ObjectIndex;
    }
}

[System.Serializable]
public class Message_HarvestPlant : Message_NetworkBehaviour
{
    public bool giveYield;
    /// <summary>
    /// Object index of the plant's networked pickup, used to find the plant again through
    /// PickupObjectManager.
    /// </summary>
    public uint plantObjectIndex;

    public Message_HarvestPlant(Messages type, MonoBehaviour_Network behaviour, Plant plant, bool giveYield) : base(type, behaviour)
    {
        this.plantObjectIndex = plant.pickupComponent.networkID.ObjectIndex;
        this.giveYield = giveYield;
    }
}
