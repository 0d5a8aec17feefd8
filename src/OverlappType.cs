/// <summary>
/// Names three overlap outcomes, None, Overlapp and Overlapp_Same, numbered from zero.
/// </summary>
public enum OverlappType
{
	None,
	Overlapp,
	Overlapp_Same
}
