/*
 * Serializable pair of a UI button and its text label.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class KeyConnection
{
    public Button button;
    public Text text;
}
