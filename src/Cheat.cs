/*
 * Runs a text command console for the local player. Initialize caches the player, canvas, weather
 * manager and raft, and Update does nothing until it has run. In Update, Shift+Return opens the
 * input field, Escape closes it, Up arrow recalls the last command, and Return submits the text to
 * HandleCheatCode. The text is split on spaces, and the first word picks a handler that reads the
 * remaining words as arguments. SetCheatInputState opens and closes the console, and it blocks
 * player movement and mouse look while the player is typing.
 */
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
	/// <summary>
	/// Must run before Update does anything. It reads cheatInput from the canvas, so the
	/// CanvasHelper component must already be registered.
	/// </summary>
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


		// Return both opens and submits. The else-if makes one keypress do only one of these, so
		// the field can't open and submit in the same frame.
		if (Input.GetKeyDown(KeyCode.Return)) {
			if (!this.cheatInput.gameObject.activeInHierarchy && Input.GetKey(KeyCode.LeftShift)) {
				SetCheatInputState(true);

			}
			else if (this.cheatInput.gameObject.activeInHierarchy) {
				// The command is handled before the field is closed, because SetCheatInputState
				// clears the text.
				HandleCheatCode(this.cheatInput.text);
				SetCheatInputState(false);
			}
		}
	}
	#endregion
	private void HandleCheatCode(string cheatCode) {
		// An empty input gives a single empty entry, which matches no command.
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

		// Stored even when no command matched, so Up arrow also recalls text that was not
		// recognised.
		previousCheatCode = cheatCode;
	}

	/// <summary>
	/// Handles "give &lt;item&gt; [amount]". An all-digit item is looked up by index, and anything
	/// else by partial name. The amount stays 1 unless the third word is all digits. For example,
	/// "give 12 5" adds five of the item at index 12.
	/// </summary>
	private void Give(string[] entries) {
		string itemText = entries[1];

		bool numberIndex = !string.IsNullOrEmpty(itemText) && itemText.All(char.IsDigit);
		int amount = 1;
		if (entries.Length >= 3) {
			string amountText = entries[2];
			if (!string.IsNullOrEmpty(amountText) && amountText.All(char.IsDigit)) {
				amount = int.Parse(amountText);
			}
		}

		if (numberIndex) {
			Item_Base item = ItemManager.GetItemByIndex(int.Parse(itemText));
			if (item != null) {
				this.player.Inventory.AddItem(item.UniqueName, amount);
			}
		}
		else {
			Item_Base item = ItemManager.GetItemByNameContains(itemText);
			if (item != null) {
				this.player.Inventory.AddItem(item.UniqueName, amount);
			}
		}
	}
	private void Spawn(string[] entries) {
		string objectName = entries[1];

		// Tests whether "landmark" contains the argument, so partial words such as "land" or
		// "mark" also match. The new landmark is placed 40 units ahead of the spawner along the
		// raft's direction.
		if ("landmark".Contains(objectName, StringComparison.OrdinalIgnoreCase)) {
			ObjectSpawner landmarkSpawner = ComponentManager<ObjectSpawnerManager>.Value.landmarkSpawner;

			landmarkSpawner.ClearItems(true);
			landmarkSpawner.SpawnItemNetwork(landmarkSpawner.transform.position + (Raft.direction.normalized * 40f));
		}
	}

	/// <summary>
	/// Handles "set &lt;setting&gt; &lt;value&gt; [flag]". An all-digit setting name is ignored,
	/// and a value that fails to parse falls back to 1. For example, "set hunger 0.5" sets the
	/// hunger NormalValue to 0.5.
	/// </summary>
	private void Set(string[] entries) {
		string setting = entries[1];

		if (setting.All(char.IsDigit)) {
			return;
		}
		float value = 1f;
		string valueText = entries[2];
		if (!string.IsNullOrEmpty(valueText)) {
			try {
				value = float.Parse(valueText);
			}
			catch (Exception) { }
		}

		switch (setting) {
			case "thirst":
				this.player.Stats.stat_thirst.NormalValue = value;
				break;
			case "hunger":
				this.player.Stats.stat_hunger.NormalValue = value;
				break;
			case "health":
				// A health of exactly zero kills the player. The host broadcasts PlayerKilled and
				// kills locally, while a client only sends the message to the host. In both cases
				// the stat is still set afterwards.
				if (value == 0f) {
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
				this.player.Stats.stat_health.NormalValue = value;
				break;
			case "oxygen":
				this.player.Stats.stat_oxygen.NormalValue = value;
				break;
			case "weather":
				bool lerpWeather = true;
				// A fourth word containing "lerp" turns the lerp flag off; the raw value text is
				// passed as the weather name.
				if (entries.Length > 3 && entries[3].Contains("lerp", StringComparison.OrdinalIgnoreCase)) {
					lerpWeather = false;
				}
				this.weatherManager.SetWeather(valueText, lerpWeather);
				break;
			case "blockhealth":
				SetBlockHealth(value);
				break;
			case "gamemode":
				// The value is rounded before the cast, so 1.6 selects the enum member with value
				// 2.
				GameManager.GameMode = (GameMode)Mathf.RoundToInt(value);
				break;
			case "anchor":
				// "true" is checked first, so text containing both words adds the anchor.
				if (valueText.Contains("true", StringComparison.OrdinalIgnoreCase)) {
					this.raft.AddAnchor(raft.transform, false, null);
				}
				else if (valueText.Contains("false", StringComparison.OrdinalIgnoreCase)) {
					this.raft.RemoveAnchor(raft.transform);
				}
				break;
			case "fps":
				// The cast truncates, so 59.9 gives 59.
				GameManager.targetFrameRate = (int)value;
				Application.targetFrameRate = (int)value;
				break;
		}
	}

	void Reset(string[] entries) {
		string resetName = entries[1];

		// Uses the same reversed containment as Spawn, so "ach" also resets achievements.
		if ("achievements".Contains(resetName, StringComparison.OrdinalIgnoreCase)) {
			AchievementHandler.ResetAchievements();
		}
	}

	/// <summary>
	/// The text is cleared in both directions. While the console is open, the controller and mouse
	/// look are off so keys go only to the field, and the field is selected and activated so typing
	/// starts immediately.
	/// </summary>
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

	/// <summary>
	/// The amount is a fraction of max health: 0.5 on a block with MaxHealth 100 gives 50. The
	/// block is looked up in parents because the ray may hit a child collider, and the new health
	/// is then sent to the network.
	/// </summary>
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

	/// <summary>
	/// Does nothing if no WorldManager exists in the scene.
	/// </summary>
	private void WorldShift() {
		WorldManager world = UnityEngine.Object.FindObjectOfType<WorldManager>();

		if (world != null) {
			world.ResetToCenter();
		}
	}
}
