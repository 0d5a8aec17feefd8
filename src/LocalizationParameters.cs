using Steamworks;

/// <summary>
/// Values put into translated texts by Helper.GetTerm(term, true), where a text holds {[itemX]},
/// {[itemCount]} or {[remoteSteamID]} (written as that player's name).
/// </summary>
public static class LocalizationParameters
{
    public static string itemX = string.Empty;
    public static int itemCount;
    public static CSteamID remoteSteamID;
}
