using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Interaction prompts by index. A prompt shown with showUntilTargetLost stays until it is hidden;
/// any other prompt disappears at the end of a frame in which it was not shown again.
/// </summary>
public class DisplayTextManager : MonoBehaviour
{
    private class DisplayText
    {
        public string text;
        public bool showUntilTargetLost;
        public bool shownThisFrame;
    }

    private readonly List<DisplayText> displayTexts = new List<DisplayText>();

    private void Awake()
    {
        ComponentManager<DisplayTextManager>.Value = this;
    }

    private void LateUpdate()
    {
        for (int i = 0; i < displayTexts.Count; i++)
        {
            DisplayText displayText = displayTexts[i];
            if (displayText == null)
                continue;

            if (!displayText.shownThisFrame && !displayText.showUntilTargetLost)
                displayTexts[i] = null;
            else
                displayText.shownThisFrame = false;
        }
    }

    public void ShowText(string text, KeyCode key, int index = 0, bool showUntilTargetLost = false)
    {
        ShowText("[" + key + "] " + text, index, showUntilTargetLost);
    }

    public void ShowText(string text, int index = 0, bool showUntilTargetLost = false)
    {
        while (displayTexts.Count <= index)
            displayTexts.Add(null);

        displayTexts[index] = new DisplayText { text = text, showUntilTargetLost = showUntilTargetLost, shownThisFrame = true };
    }

    public void HideDisplayTexts()
    {
        displayTexts.Clear();
    }

    public void HideDisplayTexts(int index)
    {
        if (index < displayTexts.Count)
            displayTexts[index] = null;
    }
}
