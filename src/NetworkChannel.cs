/// <summary>
/// Names the two network channels, game and session, numbered 0 and 1.
/// </summary>
public enum NetworkChannel
{
	Channel_Game,
	Channel_Session
}
