/// <summary>
/// What a damaged entity is, and what dealt the damage.
/// </summary>
public enum EntityType
{
	Player,
	Enemy,
	Shark
}
