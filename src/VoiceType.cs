/// <summary>
/// Voice options start at 1, so the default zero matches no member.
/// </summary>
public enum VoiceType
{
	Female = 1,
	Male
}
