/// <summary>
/// Tags world, user, block, entity and network object kinds; Block_Reciever is pinned to 25 and
/// Entity_Shark to 17, so the members after Entity_Shark take 18 through 24 and no values clash.
/// </summary>
public enum RGDType
{
	None,
	World,
	Users,
	Block,
	Block_Door,
	Block_Cropplot,
	Block_CookingStand,
	Block_Storage,
	Block_AnchorStationary,
	Block_AnchorThrowable,
	Block_ItemCollector,
	Block_Scarecrow,
	Block_Brick,
	Block_BirdsNest,
	Block_ResearchTable,
	Block_Sail,
	Block_Sharkbait,
	Block_Reciever = 25,
	Entity_Shark = 17,
	Entity_Seagull,
	NetworkBehaviour_NetworkHost,
	NetworkBehaviour_PickupObjectManager,
	NetworkBehaviour_BedManager,
	NetworkBehaviour_NetworkEntities,
	NetworkBehaviour_ObjectSpawnerManager,
	ID_TextWriterObject
}
