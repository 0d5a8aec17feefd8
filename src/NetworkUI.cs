using Steamworks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class NetworkUI : MonoBehaviour, SceneEventInterface {
	public static NetworkUI Singleton;
	public Dravelin_Network network;
	public Text console;
	public Text infoText;
	public Text updateManagerText;
	int textColorCount = 0;
	[HideInInspector] public GameObject canvas;

	/// <summary>
	/// Keeps a single instance; the canvas starts hidden, so nothing is drawn until it is toggled
	/// or SetActiveState is called.
	/// </summary>
	void Awake () {
		if (Singleton != null) {
			Destroy(gameObject);
			return;
		}
		Singleton = this;
		canvas = transform.Find("Canvas").gameObject;
		canvas.SetActive(false);
	}

	void Update () {
		if (GameManager.UseCheats) {
			if (Input.GetKeyDown(KeyCode.I) && Input.GetKey(KeyCode.LeftControl)) {
				if (SceneManager.GetActiveScene().name != network.lobbySceneName)
					canvas.SetActive(!canvas.gameObject.activeInHierarchy);
			}
			if (canvas.gameObject.activeInHierarchy) {
				UpdateUI();
				GUI();
			}
		}
	}

	void SceneEventInterface.OnSceneEvent (SceneEvent sceneEvent) {
		if (sceneEvent == SceneEvent.OnStart)
			updateManagerText.text = string.Empty;
	}

	void UpdateUI () {
		updateManagerText.text = string.Empty;
		for (int i = 0; i < NetworkUpdateManager.NetworkedBehaviours.Count; i++) {
			// ElementAt enumerates the sorted dictionary from its start for each index, so lines
			// come out in ascending key order.
			KeyValuePair<uint, MonoBehaviour_Network> keyvaluepair = NetworkUpdateManager.NetworkedBehaviours.ElementAt(i);
			MonoBehaviour_Network behaviour = keyvaluepair.Value;
			if (canvas.gameObject.activeInHierarchy && behaviour != null && behaviour.transform != null) {
				// Behaviours whose parent's name contains "Reef" are left out of the listing.
				if (behaviour.transform.parent != null && behaviour.transform.parent.name.Contains("Reef"))
					continue;
				string name = behaviour.transform.name;
				// For a name such as "A,B,42", endPart is "42" and the label becomes the
				// behaviour's type name plus "-42"; a name without a comma is shown unchanged.
				string endPart = name.Contains(",") ? name.Split(',').Last() : string.Empty;
				name = endPart == string.Empty ? behaviour.transform.name : behaviour.GetType() + "-" + endPart;
				// Entries whose dictionary key differs from the behaviour's current BehaviourIndex
				// are wrapped in red rich-text tags.
				bool keyValueMismatch = (keyvaluepair.Key != behaviour.BehaviourIndex);
				string text = string.Empty;
				if (keyValueMismatch)
					text += "<color=red>";
				text += "\nKey/B=" + keyvaluepair.Key;
				text += ", O=" + behaviour.ObjectIndex;
				text += " | " + name;
				if (keyValueMismatch)
					text += "</color>";
				updateManagerText.text += text;
			}
		}
	}

	public void SetActiveState (bool state) {
		canvas.SetActive(state);
	}

	/// <summary>
	/// Text logged while the canvas is hidden is dropped, not buffered.
	/// </summary>
	public void Console (string text) {
		if (!canvas.gameObject.activeInHierarchy)
			return;
		textColorCount++;
		// The counter alternates colours: odd counts give grey, even counts give white, so
		// neighbouring lines differ.
		string textColor = textColorCount % 2 == 0 ? "<color=#FFFFFFFF>" : "<color=#B4B4B4FF>";
		console.text += "\n" + textColor + text + "</color>";
	}

	public void ClearConsole () {
		console.text = string.Empty;
	}

	public void ClearDebug () {
		ClearConsole();
	}

	void GUI () {
		if (!SteamManager.Initialized) return;
		infoText.text = string.Empty;
		infoText.text += Settings.VersionNumberText;
		infoText.text += "\nMode = " + GameManager.GameMode;
		infoText.text += "\nLocalUser = " + network.PersonaName + "_" + network.LocalSteamID.m_SteamID;
		// Host details appear only when HostID is non-zero; world and water time also need
		// hostNetwork to be set.
		if (network.HostID.m_SteamID != 0) {
			infoText.text += "\nHostUser = " + SteamFriends.GetFriendPersonaName(network.HostID) + "_" + network.HostID;
			infoText.text += "\nIs host = " + Dravelin_Network.IsHost;
			if (network.hostNetwork != null) {
				infoText.text += "\nWorld = " + SaveAndLoad.WorldGuid;
				infoText.text += "\nWaterTime " + network.hostNetwork.water.WaterTime;
			}
		}
	}
}
