/*
 * Rebuilds the list from all Steam friends when the box opens or Refresh is pressed, and adjusts
 * single rows as presence events arrive while the box is active. Both paths end in
 * HandleFriendInfo, which adds a row for a hosting friend that has none, removes that friend's row
 * otherwise, and shows the empty-list text when no rows remain. Rows receive their Steam ID a
 * frame or more later through SetIDToSelection. A row click sets the selected ID, which gates the
 * Join button each frame.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists friends whose "status" rich presence reports hosting. The list follows presence updates,
/// and Join uses the chosen friend.
/// </summary>
public class JoinGameBox : MenuBox
{
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] JoinGame_Selection gameSelectionPrefab;
    [SerializeField] Button joinGameButton;
    [SerializeField] GameObject noGamesFoundsText;

    Dravelin_Network network;
    CSteamID selectedSteamID;

    List<JoinGame_Selection> joinGameSelections = new List<JoinGame_Selection>();

    void Start()
    {
        network = ComponentManager<Dravelin_Network>.Value;
        // Subscribed in Start and removed in OnDestroy, so the static event holds no reference to
        // a destroyed box.
        Dravelin_Network.OnFriendPresenceEvent += OnFriendInfo;
    }

    void OnDestroy()
    {
        Dravelin_Network.OnFriendPresenceEvent -= OnFriendInfo;
    }

    public override void Update()
    {
        base.Update();
        // A cleared or never-set CSteamID is not valid, which keeps Join disabled until a row is
        // picked.
        joinGameButton.interactable = selectedSteamID.IsValid();
    }

    public override void Open()
    {
        base.Open();
        RefreshGames();
    }

	void RefreshGames ()
	{
        int friendCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagAll);

        for (int i = 0; i < joinGameSelections.Count; i++)
        {
            Destroy(joinGameSelections[i].gameObject);
        }
        joinGameSelections.Clear();

		for (int i = 0; i < friendCount; i++)
		{
			CSteamID id = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagAll);
			string status = SteamFriends.GetFriendRichPresence(id, "status");
			HandleFriendInfo(id, status);
		}
    }

    void OnFriendInfo(CSteamID steamID)
    {
        // Updates are dropped while the box is hidden; Open rebuilds the whole list anyway.
        if (!gameObject.activeSelf)
            return;

        string status = SteamFriends.GetFriendRichPresence(steamID, "status");
        HandleFriendInfo(steamID, status);
    }

    void HandleFriendInfo(CSteamID steamID, string status)
    {
        if (status == Dravelin_Network.STATUS_Hosting)
        {
            // Rows are matched by the steamID stored on the row, which Set fills in only once the
            // row is active.
            JoinGame_Selection selection = joinGameSelections.Find(s => s.steamID == steamID);
            if (selection == null)
            {
                JoinGame_Selection newSelection = Instantiate(gameSelectionPrefab, scrollRect.content);
                StartCoroutine(SetIDToSelection(steamID, newSelection));
                joinGameSelections.Add(newSelection);
            }
        }
        else
        {
            // If it's the selected one ... remove the 'Selected'
            // (before the row is looked for: a refresh drops every row first)
            if (selectedSteamID == steamID)
                selectedSteamID.Clear();

            for (int i = 0; i < joinGameSelections.Count; i++)
            {
                JoinGame_Selection selection = joinGameSelections[i];


                if (selection.steamID == steamID)
                {
                    // This is the one we want to unlist
                    
                    Destroy(selection.gameObject);
                    joinGameSelections.RemoveAt(i);
                    break;
                }
            }
        }

        // The empty-list text is only flipped when its state disagrees with the row count, e.g.
        // the last removal shows it and the first addition hides it.
        if (noGamesFoundsText.activeSelf && joinGameSelections.Count > 0)
        {
            noGamesFoundsText.SetActive(false);
        }
        else if (!noGamesFoundsText.activeSelf && joinGameSelections.Count == 0)
        {
            noGamesFoundsText.SetActive(true);
        }
    }

    // This is used due to a small bug where the component sometimes didn't exist because of layout group weirdness
    System.Collections.IEnumerator SetIDToSelection(CSteamID steamID, JoinGame_Selection selection)
    {
        // Polls once per frame while the row is inactive in the hierarchy, such as while the box
        // is closed.
        while (!selection.gameObject.activeInHierarchy)
            yield return null;

        selection.Set(steamID);
    }

    public void Button_SelectGame(JoinGame_Selection gameSelection)
    {
        selectedSteamID = gameSelection.steamID;
    }

    public void Button_Close()
	{
		Close();
	}

	public void Button_Join()
	{
        if (selectedSteamID.IsValid())
        {
            network.TryToJoinGame(selectedSteamID);
        }
	}

	public void Button_Refresh()
	{
		RefreshGames();
	}
}
