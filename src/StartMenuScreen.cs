/*
 * Runs the start menu. Start collects every MenuBox below it, including inactive ones. ShowBox and
 * ToggleOptionsMenu close those boxes and the Settings panel before opening their target.
 */
using UnityEngine;
using UnityEngine.Networking;
using SickDev.CommandSystem;
using UnityEngine.UI;

public class StartMenuScreen : MonoBehaviour
{
	public ConnectingBox connectingBox;
    [SerializeField] CharacterBox characterBox;
    [SerializeField] Text versionText;
    [SerializeField] Transform rotationTransform;

    MenuBox[] menuBoxes;
    Settings settings;

	void Start()
	{
		settings = ComponentManager<Settings>.Value;
		menuBoxes = GetComponentsInChildren<MenuBox>(true);

		//First opening and closing of the character box to avoid the endless loading problem
		characterBox.Open();
		characterBox.Close();

        versionText.text = Settings.VersionNumberText;
	}

    void Update()
    {
        if(rotationTransform != null)
        {
            Vector3 eulerAngles = rotationTransform.localEulerAngles;
            // Only the local yaw is zeroed each frame; the x and z rotation are kept.
            eulerAngles.y = 0;
            rotationTransform.localEulerAngles = eulerAngles;
        }
    }

	public void ExitApplication()
    {
        Application.Quit();
    }

    public void ShowBox(MenuBox box)
    {
        // An already open box is reopened without closing the others.
        if (!box.gameObject.activeInHierarchy)
        {
            HideAllBoxes();
        }

        box.Open();
    }

    public void ToggleGameObject(GameObject obj)
    {
        obj.SetActive(!obj.activeInHierarchy);
    }

    public void ToggleOptionsMenu()
    {
        HideAllBoxes();
        settings.Toggle();
    }

    void HideAllBoxes()
    {
		// Close all open boxes
		for (int i = 0; i < menuBoxes.Length; i++)
        {
            if (menuBoxes[i].IsOpen)
				menuBoxes[i].Close();
        }

        // Settings is closed separately from the collected boxes.
        if (settings.IsOpen)
            settings.Close();

    }

}
