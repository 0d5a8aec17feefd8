/// <summary>
/// Names ordering tiers from Base up to Entities, numbered zero to five.
/// </summary>
public enum RGDSortingOrder
{
	Base,
	First,
	NetworkBehaviour,
	Block,
	Block_Late,
	Entities
}
