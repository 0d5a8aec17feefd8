/*
 * One friend row in the join list: it shows the friend's Steam name and medium avatar and reports
 * clicks to the parent JoinGameBox. Static fields share the last selected row among all rows, so
 * turning one row's highlight on turns the previous one off.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class JoinGame_Selection : MonoBehaviour
{
	[HideInInspector] public CSteamID steamID;

    [SerializeField] Text text_GameName;
    [SerializeField] Image image_Avatar;
    public GameObject image_selection;

    static JoinGame_Selection selectedSelection;
    /// <summary>
    /// Static, so every row's Awake overwrites it with that row's parent box.
    /// </summary>
    static JoinGameBox joinGameBox;

    Texture2D avatarTexture;

    void Awake()
    {
        joinGameBox = GetComponentInParent<JoinGameBox>();
    }

    void OnDestroy()
    {
        // The avatar's texture was made for this row alone
        if (avatarTexture != null)
            Destroy(avatarTexture);
    }

    public void OnSelected()
    {
        joinGameBox.Button_SelectGame(this);
        
        if (selectedSelection != null)
            selectedSelection.image_selection.SetActive(false);

        selectedSelection = this;
        image_selection.SetActive(true);
    }


    public void Set(CSteamID steamID)
    {
        this.steamID = steamID;
        text_GameName.text = SteamFriends.GetFriendPersonaName(steamID);

        StartCoroutine(SetAvatar(image_Avatar, steamID));
    }

    System.Collections.IEnumerator SetAvatar(Image target, CSteamID steamid)
    {
        int friendImage;

        do
        {
            // The Steam API returns -1 while the avatar is still loading, so the loop retries each
            // frame; 0 means no avatar and skips the texture.
            friendImage = SteamFriends.GetMediumFriendAvatar(steamid);

            if (friendImage != -1)
                break;

            yield return null;

        } while (true);

        if (friendImage > 0)
        {
            uint width;
            uint height;
            bool succes = SteamUtils.GetImageSize(friendImage, out width, out height);

            if (succes && width > 0 && height > 0)
            {
                // Make a Texture2D and put the image on it

                byte[] image = new byte[width * height * 4];
                succes = SteamUtils.GetImageRGBA(friendImage, image, (int)(width * height) * 4);

                // Steam's rows run top first, a texture's bottom first
                byte[] flipped = new byte[image.Length];
                int rowBytes = (int)width * 4;
                for (int row = 0; row < height; row++)
                    System.Array.Copy(image, row * rowBytes, flipped, ((int)height - 1 - row) * rowBytes, rowBytes);

                // Built without mipmaps and flagged as linear.
                Texture2D texture = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false, true);
                avatarTexture = texture;
                texture.LoadRawTextureData(flipped);
                texture.Apply();

                // Set sprite
                target.sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            }
        }
    }
}
