/*
 * Runs the text editing session for a TextWriterObject and keeps the set of tracked objects.
 * StartWriting binds an object and locks player control. While the TextWriter menu is active,
 * Update clamps the input to the object's line limits and copies it into the object each frame.
 * Button_Finished commits the text, restores control and sends it over the network. RestoreTexts
 * reapplies texts from a create message, matched by object index.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class TextWriterManager : MonoBehaviour
{
    [SerializeField]
    private InputField inputField;

    private TextWriterObject currentTextWriterObj;
    private CanvasHelper canvas;
    private Network_Player localPlayer;

    private List<TextWriterObject> textWriterObjects = new List<TextWriterObject>();

    /// <summary>
    /// Needs both a bound object and the TextWriter menu being active, so StartWriting alone does
    /// not make this true.
    /// </summary>
    public bool IsWriting => currentTextWriterObj != null && CanvasHelper.ActiveMenu == MenuType.TextWriter;

    private void Awake()
    {
        ComponentManager<TextWriterManager>.Value = this;
    }

    private void Start()
    {
        canvas = ComponentManager<CanvasHelper>.Value;
        localPlayer = ComponentManager<Network_Player>.Value;
    }

    private void Update()
    {
        if (IsWriting)
        {
            if (!inputField.isFocused)
                inputField.ActivateInputField();

            var lines = inputField.text.Split('\n');
            var lineCount = lines.Length;

            // Once the line count reaches maxLineCount, Enter submits instead of adding a line.
            inputField.lineType = (lineCount < currentTextWriterObj.maxLineCount)
                ? InputField.LineType.MultiLineNewline
                : InputField.LineType.MultiLineSubmit;

            string newText = string.Empty;

            bool textWasLimited = false;

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];

                // Lines longer than maxLineCharacterCount are cut; with a limit of 10,
                // "abcdefghijkl" becomes "abcdefghij".
                if (line.Length > currentTextWriterObj.maxLineCharacterCount)
                {
                    line = line.Substring(0, currentTextWriterObj.maxLineCharacterCount);
                    textWasLimited = true;
                }

                if (i != 0)
                    newText += "\n" + line;
                else
                    newText += line;
            }

            // The field is rewritten only when something was cut, so normal typing is not
            // disturbed.
            if (textWasLimited)
                inputField.text = newText;

            currentTextWriterObj.SetText(inputField.text);
        }
    }

    public void RestoreTexts(Message_TextWriter_Create msgCreate)
    {
        if (msgCreate == null)
            return;

        for (int i = 0; i < msgCreate.rgdTextWriterObjects.Count; i++)
        {
            var rgdTextWriterObject = msgCreate.rgdTextWriterObjects[i];
            TextWriterObject textWriterObj = GetTextWriterObjectFromObjectIndex(rgdTextWriterObject.blockObjectIndex);

            // Entries whose index matches no tracked object are skipped.
            if (textWriterObj != null)
                rgdTextWriterObject.RestoreTextWriterObject(textWriterObj);
        }
    }

    public List<TextWriterObject> GetTrackedObjects()
    {
        return textWriterObjects;
    }

    public void Track(TextWriterObject textWriterObj)
    {
        // Tracking is idempotent, so an object is held at most once.
        if (!textWriterObjects.Contains(textWriterObj))
            textWriterObjects.Add(textWriterObj);
    }

    public void UnTrack(TextWriterObject textWriterObj)
    {
        if (textWriterObjects.Contains(textWriterObj))
            textWriterObjects.Remove(textWriterObj);
    }

    public TextWriterObject GetTextWriterObjectFromObjectIndex(uint objectIndex)
    {
        // Returns null when no tracked object has that index.
        return textWriterObjects.Find(o => o.ObjectIndex == objectIndex);
    }

    #region Menu
    public void Button_Finished()
    {
        PlayerItemManager.IsBusy = false;
        currentTextWriterObj.SetText(inputField.text, true);
        canvas.CloseMenu(MenuType.TextWriter);

        localPlayer.Controller.enabled = true;

        // Built before currentTextWriterObj is cleared, so it captures the final text and index;
        // the host relays it to the other players and a client sends it to the host.
        Message_TextWriter_Write msgWrite = new Message_TextWriter_Write(
            Messages.TextWriter_Write,
            localPlayer,
            currentTextWriterObj);

        if (Dravelin_Network.IsHost)
            localPlayer.Network.RPC(msgWrite, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        else localPlayer.SendP2P(msgWrite, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

        currentTextWriterObj = null;
    }

    public void StartWriting(TextWriterObject textWriterObj)
    {
        // A second call while a session is active is ignored.
        if (IsWriting)
            return;

        if (localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }

        PlayerItemManager.IsBusy = true;
        currentTextWriterObj = textWriterObj;

        localPlayer.Controller.enabled = false;

        inputField.text = textWriterObj.GetText();
        inputField.ActivateInputField();
    }
    #endregion
}
