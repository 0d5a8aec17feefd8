/// <summary>
/// Why a player left: by choice, because the host went away, or because the connection timed out.
/// </summary>
public enum DisconnectReason
{
	SelfDisconnected,
	HostDisconnected,
	Timeout
}
