using UnityEngine;

/// <summary>
/// Asks before the world selected in the load box is deleted.
/// </summary>
public class DeleteGameBox : MenuBox
{
    [SerializeField] LoadGameBox loadGameBox;

    public void Button_Delete()
    {
        loadGameBox.DeleteSave();
        Close();
    }

    public void Button_Cancel()
    {
        Close();
    }
}
