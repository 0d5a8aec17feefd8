/// <summary>
/// Three chase types numbered 0 to 2, Move first and default.
/// </summary>
public enum ChaseType
{
	Move,
	MoveLook,
	MoveLookObstacle
}
