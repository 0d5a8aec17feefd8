using System;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class Cheat {
	private CanvasHelper canvas;
	private Network_Player player;
	private WeatherManager weatherManager;
	private Raft raft;
	private InputField cheatInput;
	private bool initialized;
	private string previousCheatCode;
	#region Unity
	public void Initialize() {
		this.initialized = true;
		this.player = ComponentManager<Network_Player>.Value;
		this.canvas = ComponentManager<CanvasHelper>.Value;
		this.weatherManager = UnityEngine.Object.FindObjectOfType<WeatherManager>();
		this.raft = ComponentManager<Raft>.Value;

		this.cheatInput = canvas.cheatInput;
	}

	public void Update() {
		if (!initialized) {
			return;
		}

		if (this.cheatInput.gameObject.activeInHierarchy) {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				SetCheatInputState(false);

			}
			else if (Input.GetKeyDown(KeyCode.UpArrow)) {
				this.cheatInput.text = previousCheatCode;
			}
		}


		if (Input.GetKeyDown(KeyCode.Return)) {
			if (!this.cheatInput.gameObject.activeInHierarchy && Input.GetKey(KeyCode.LeftShift)) {
				SetCheatInputState(true);

			}
			else if (this.cheatInput.gameObject.activeInHierarchy) {
				HandleCheatCode(this.cheatInput.text);
				SetCheatInputState(false);
			}
		}
	}
	#endregion
	private void HandleCheatCode(string cheatCode) {
		string[] entries = cheatCode.Split(' ');

		if (entries.Length <= 0) {
			return;
		}

		if (entries[0] == "give" && entries.Length >= 2) {
			Give(entries);
		} else if (entries[0] == "set" && entries.Length >= 3) {
			Set(entries);
		} else if (entries[0] == "shift") {
			WorldShift();
		} else if (entries[0].Contains("reset") && entries.Length >= 2) {
			Reset(entries);
		} else if (entries[0] == "spawn" && entries.Length >= 2) {
			Spawn(entries);
		}

		previousCheatCode = cheatCode;
	}

	private void Give(string[] entries) {
		string valueOne = entries[1];

		bool numberIndex = !string.IsNullOrEmpty(valueOne) && valueOne.All(char.IsDigit);
		int amount = 1;
		if (entries.Length >= 3) {
			string valueTwo = entries[2];
			if (!string.IsNullOrEmpty(valueTwo) && valueTwo.All(char.IsDigit)) {
				amount = int.Parse(valueTwo);
			}
		}

		if (numberIndex) {
			int index = int.Parse(valueOne);
			Item_Base item = ItemManager.GetItemByIndex(index);
			if (item != null) {
				this.player.Inventory.AddItem(item.UniqueName, amount);
			}
		}
		else {
			Item_Base item = ItemManager.GetItemByNameContains(valueOne);
			if (item != null) {
				this.player.Inventory.AddItem(item.UniqueName, amount);
			}
		}
	}
	private void Spawn(string[] entries) {
		string valueOne = entries[1];

		if ("landmark".Contains(valueOne, StringComparison.OrdinalIgnoreCase)) {
			ObjectSpawner landmarkSpawner = ComponentManager<ObjectSpawnerManager>.Value.landmarkSpawner;

			landmarkSpawner.ClearItems(true);
			landmarkSpawner.SpawnItemNetwork(landmarkSpawner.transform.position + (Raft.direction.normalized * 40f));
		}
	}

	private void Set(string[] entries) {
		string valueOne = entries[1];

		if (valueOne.All(char.IsDigit)) {
			return;
		}
		float valueTwoFloat = 1f;
		string valueTwo = entries[2];
		if (!string.IsNullOrEmpty(valueTwo)) {
			try {
				valueTwoFloat = float.Parse(valueTwo);
			}
			catch (Exception) { }
		}

		switch (valueOne) {
			case "thirst":
				this.player.Stats.stat_thirst.NormalValue = valueTwoFloat;
				break;
			case "hunger":
				this.player.Stats.stat_hunger.NormalValue = valueTwoFloat;
				break;
			case "health":
				if (valueTwoFloat == 0f) {
					Message_NetworkBehaviour msg = new Message_NetworkBehaviour(Messages.PlayerKilled, this.player);
					// RPC / P2P
					if (Dravelin_Network.IsHost) {
						this.player.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

						// Kill
						this.player.PlayerScript.Kill(false);
					} else {
						this.player.SendP2P(msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					}
				}
				this.player.Stats.stat_health.NormalValue = valueTwoFloat;
				break;
			case "oxygen":
				this.player.Stats.stat_oxygen.NormalValue = valueTwoFloat;
				break;
			case "weather":
				bool lerpWeather = true;
				if (entries.Length > 3 && entries[3].Contains("lerp", StringComparison.OrdinalIgnoreCase)) {
					lerpWeather = false;
				}
				this.weatherManager.SetWeather(valueTwo, lerpWeather);
				break;
			case "blockhealth":
				SetBlockHealth(valueTwoFloat);
				break;
			case "gamemode":
				GameManager.GameMode = (GameMode)Mathf.RoundToInt(valueTwoFloat);
				break;
			case "anchor":
				if (valueTwo.Contains("true", StringComparison.OrdinalIgnoreCase)) {
					this.raft.AddAnchor(raft.transform, false, null);
				}
				else if (valueTwo.Contains("false", StringComparison.OrdinalIgnoreCase)) {
					this.raft.RemoveAnchor(raft.transform);
				}
				break;
			case "fps":
				GameManager.targetFrameRate = (int)valueTwoFloat;
				Application.targetFrameRate = (int)valueTwoFloat;
				break;
		}
	}

	void Reset(string[] entries) {
		string valueOne = entries[1];

		string achievements = "achievements";
		if (achievements.Contains(valueOne, StringComparison.OrdinalIgnoreCase)) {
			AchievementHandler.ResetAchievements();
		}
	}

	private void SetCheatInputState(bool state) {
		this.cheatInput.text = string.Empty;

		if (this.player.Controller != null) {
			this.player.Controller.enabled = !state;
		}

		if (this.player.PlayerScript != null) {
			this.player.PlayerScript.SetMouseLookScripts(!state);
		}

		if (state) {
			this.canvas.OpenMenu(MenuType.Cheat, false);
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(this.cheatInput.gameObject, null);
			this.cheatInput.ActivateInputField();
		} else {
			this.canvas.CloseMenu(MenuType.Cheat);
		}
	}

	private void SetBlockHealth(float amount) {
		RaycastHit hit;
		if (Helper.HitAtCursor(out hit, Player.UseDistance, LayerMasks.MASK_Block)) {
			Block block = hit.transform.GetComponentInParent<Block>();

			if (block != null) {
				block.SetHealth((int)(block.MaxHealth * amount));
				BlockCreator.UpdateHealthNetwork(block);
			}
		}
	}

	private void WorldShift() {
		WorldManager world = UnityEngine.Object.FindObjectOfType<WorldManager>();

		if (world != null) {
			world.ResetToCenter();
		}
	}
}
