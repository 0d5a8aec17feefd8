/*
 * Text sign on a Block that opens the text writer menu when the local player places it. It
 * subscribes to BlockCreator.PlaceBlockCallStack in Awake and unsubscribes in OnDestroy, and it
 * ignores events for other blocks. OnBlockPlaced takes the block's ObjectIndex and registers with
 * TextWriterManager. The canvas and manager are static, so all signs share them.
 */
using UnityEngine;
using UnityEngine.Networking;
using Steamworks;
using TMPro;

public class TextWriterObject : MonoBehaviour_ID {

	public int maxLineCount = 1;
	public int maxLineCharacterCount = 10;
	[SerializeField]
	private Block block;
	[SerializeField]
	private TextMeshPro textMesh;

	private static CanvasHelper canvas;
	private static TextWriterManager textWriterMenu;
	#region Unity
	private void Awake() {
		this.SetText(string.Empty, false);

		if (this.block == null) {
			this.block = GetComponent<Block>();
		}

		BlockCreator.PlaceBlockCallStack += this.OnPlacedBlockCallStack;
	}

	private void OnDestroy() {
		BlockCreator.PlaceBlockCallStack -= this.OnPlacedBlockCallStack;

		if (textWriterMenu != null) {
			textWriterMenu.UnTrack(this);
		}
	}
	#endregion

	#region Network
	public void OnBlockPlaced() {
		// Giving the sign the block's ObjectIndex lets both be addressed by one index.
		base.ObjectIndex = this.block.ObjectIndex;

		canvas = ComponentManager<CanvasHelper>.Value;
		textWriterMenu = ComponentManager<TextWriterManager>.Value;
		textWriterMenu.Track(this);
	}

	public void OnPlacedBlockCallStack(Block block, Network_Player playerNetwork, bool replicating) {
		if (this.block != block) {
			return;
		}

		// Only the local placer gets the menu; canvas and manager are fetched here if
		// OnBlockPlaced has not run yet.
		if (playerNetwork.IsLocalPlayer) {
			if (canvas == null) {
				canvas = ComponentManager<CanvasHelper>.Value;
			}
			if (textWriterMenu == null) {
				textWriterMenu = ComponentManager<TextWriterManager>.Value;
			}
			canvas.OpenMenu(MenuType.TextWriter, false);
			textWriterMenu.StartWriting(this);
		}
	}

	#endregion

	#region SetGet

	public void SetText(string text, bool playSound = true) {
		this.textMesh.text = text;
	}

	public string GetText() {
		return this.textMesh.text;
	}
	#endregion

	public override RGD Serialize_Save() {
		return new RGD_TextWriterObject(RGDType.ID_TextWriterObject, this);
	}
}
