/// <summary>
/// A higher value means a higher resolution; the default zero is EightRes.
/// </summary>
public enum TextureQuality
{
	FullRes = 3,
	HalfRes = 2,
	QuaterRes = 1,
	EightRes = 0
}
