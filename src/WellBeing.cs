/// <summary>
/// Well-being levels run from Bad 1 to Good 3; zero is no member.
/// </summary>
public enum WellBeing
{
	Bad = 1,
	Normal,
	Good
}
