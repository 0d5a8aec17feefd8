/*
 * One save row: it shows a game's name, last-played time and localized difficulty, and passes
 * clicks to the parent LoadGameBox while moving the single shared highlight.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadGame_Selection : MonoBehaviour
{
    [SerializeField] Text text_GameName;
    [SerializeField] Text text_LastPlayed;
    [SerializeField] Text text_GameMode;
    public GameObject image_selection;

    [HideInInspector] public RGD_Game rgdGame;
    [HideInInspector] public DateTime lastPlayedDate;

    static LoadGame_Selection selectedLoadGame;
    static LoadGameBox loadGameBox;

    void Awake()
    {
        if (loadGameBox == null)
            loadGameBox = GetComponentInParent<LoadGameBox>();
    }

    public void OnSelected()
    {
        loadGameBox.Button_SelectLoad(this);

        if (selectedLoadGame != null)
            selectedLoadGame.image_selection.SetActive(false);

        selectedLoadGame = this;
        image_selection.SetActive(true);
    }

    public void SetInfo(RGD_Game rgdGame)
	{
        this.rgdGame = rgdGame;
		lastPlayedDate = new DateTime(rgdGame.lastPlayedDateTicks);

		text_GameName.text = rgdGame.name;
		text_LastPlayed.text = lastPlayedDate.ToString();
        // The difficulty term key is built from the mode name, e.g. Easy gives Difficulty/Easy.
        text_GameMode.text = Helper.GetTerm("Difficulty/" + rgdGame.mode.ToString(), false);
    }
}
