/// <summary>
/// Serializable game modes; RGD_Game defaults to Normal when no mode is saved.
/// </summary>
[System.Serializable]
public enum GameMode
{
	Creative,
	Easy,
	Normal,
	Hardcore
}
