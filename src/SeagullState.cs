/// <summary>
/// Names seagull behaviour states, from Hover and Dive to Dead and Ruva.
/// </summary>
public enum SeagullState
{
	None,
	Hover,
	Dive,
	Peck,
	FlyAway,
	Dead,
	Ruva
}
