/*
 * Keeps one sound manager for the game: the first instance registers itself and hands its object
 * to DontDestroyOnLoadManager, while later ones destroy themselves in Awake. It drives two FMOD
 * snapshots, a pause snapshot toggled by pause-menu events and re-checked each frame against
 * single-player and lobby state, and an underwater snapshot that follows the local player's full
 * submersion, plus one-shot sound helpers and clamped ocean parameters.
 */
using FMODUnity;
using Sirenix.OdinInspector;
using UnityEngine;

public class SoundManager : MonoBehaviour, SceneEventInterface {

    [SerializeField] [Title("FMOD Emitters")] private StudioEventEmitter eventEmitter_Ocean;
    [SerializeField] private StudioEventEmitter eventEmitter_Music;
    public StudioEventEmitter eventEmitter_Rain;

    [SerializeField] [Title("FMOD Event refs")] [EventRef] private string eventRef_Underwater = string.Empty;
    [SerializeField]                            [EventRef] private string eventRef_Pause = string.Empty;

    #region Events

    //Block events
    [EventRef] [SerializeField] private string eventRef_BlockBreak = string.Empty;
    [EventRef] [SerializeField] private string eventRef_ToolBreak = string.Empty;

    [SerializeField] [EventRef] private string eventRef_UI_Click = string.Empty;
    [SerializeField] [EventRef] private string eventRef_UI_Click_Fail = string.Empty;
    [SerializeField] [EventRef] private string eventRef_UI_Hightlight = string.Empty;
    [EventRef] [SerializeField] private string eventRef_UI_MoveItem = string.Empty;
    [SerializeField] [EventRef] private string eventRef_UI_Drop = string.Empty;
    [EventRef] [SerializeField] private string eventRef_UI_OpenMenu = string.Empty;
    #endregion

    private FMOD.Studio.EventInstance eventInstance_snapshot_UnderWater;
    private FMOD.Studio.EventInstance eventInstance_snapshot_Pause;

    /// <summary>
    /// Static, so it stays true across scene loads and any later SoundManager is destroyed before
    /// it registers or subscribes.
    /// </summary>
    static bool initialized = false;
    bool underwaterFilter = false;

    private Network_Player player;

    private void Awake()
    {
        if (initialized)
        {
            Destroy(gameObject);
            return;
        }

        initialized = true;
        DontDestroyOnLoadManager.AddGameObject(gameObject);
        ComponentManager<SoundManager>.Value = this;

        CanvasHelper.MenuOpenEvent += OnMenuOpen;
        CanvasHelper.MenuCloseEvent += OnMenuClose;
    }

    private void Start()
    {
        // Snapshot instances are created once here and only started or stopped afterwards;
        // OnDestroy stops both immediately.
        eventInstance_snapshot_UnderWater = FMODUnity.RuntimeManager.CreateInstance(eventRef_Underwater);
        eventInstance_snapshot_Pause = FMODUnity.RuntimeManager.CreateInstance(eventRef_Pause);

        eventEmitter_Music.Play();
    }

    private void OnDestroy()
    {
        underwaterFilter = false;
        eventInstance_snapshot_UnderWater.stopReleaseClear(FMOD.Studio.STOP_MODE.IMMEDIATE);
        eventInstance_snapshot_Pause.stopReleaseClear(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    private void OnMenuOpen(MenuType menu)
    {
        if (menu == MenuType.PauseMenu)
        {
            eventInstance_snapshot_Pause.start();
        }
    }

    private void OnMenuClose(MenuType menu)
    {
        if (menu == MenuType.PauseMenu)
        {
            eventInstance_snapshot_Pause.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    void Update()
	{
        // Nothing below runs until a local player is registered, so both snapshots keep their
        // state until then.
        if (player == null)
        {
            player = ComponentManager<Network_Player>.Value;

            if (player == null)
            {
                return;
            }
        }

        FMOD.Studio.PLAYBACK_STATE state;
        // Reading the playback state lets start and stop be issued only on a change, not every
        // frame.
        eventInstance_snapshot_Pause.getPlaybackState(out state);

        // The pause snapshot plays with the pause menu only in single-player, or in the lobby; in
        // a multiplayer pause, a start from OnMenuOpen is faded out again by this check.
        if ((CanvasHelper.ActiveMenu == MenuType.PauseMenu && Dravelin_Network.InSinglePlayerMode) || Dravelin_Network.InLobbyScene)
        {
            if (state == FMOD.Studio.PLAYBACK_STATE.STOPPED)
            {
                eventInstance_snapshot_Pause.start();
            }
        }
        else
        {
            if (state == FMOD.Studio.PLAYBACK_STATE.PLAYING)
            {
                eventInstance_snapshot_Pause.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
        }

		// underwaterFilter remembers whether the snapshot was started, so the start and the
		// fade-out each run once per change of submersion.
		if (player.Controller.SubmersionState == UltimateWater.SubmersionState.Full)
		{
			if (!underwaterFilter)
			{
				underwaterFilter = true;
				eventInstance_snapshot_UnderWater.start();
			}
		}
		else
		{
			if (underwaterFilter)
			{
				underwaterFilter = false;
				eventInstance_snapshot_UnderWater.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			}
		}
	}

    public void PlayBlockBreak(Vector3 position, bool withWaterSound = false)
    {
        // The height parameter is 0 when the water sound is wanted and 3 otherwise.
        RuntimeManager.PlayOneShot(eventRef_BlockBreak, "height", withWaterSound ? 0f : 3f, position);
    }

    public void PlayToolBreak(Transform parent)
    {
        // Attached to the parent's GameObject so the sound follows it.
        RuntimeManager.PlayOneShotAttached(eventRef_ToolBreak, parent.gameObject);
    }

    public void PlayUI_Click()
    {
        RuntimeManager.PlayOneShot(eventRef_UI_Click);
    }

    public void PlayUI_Click_Fail()
    {
        RuntimeManager.PlayOneShot(eventRef_UI_Click_Fail);
    }

    public void PlayUI_Highlight()
    {
        RuntimeManager.PlayOneShot(eventRef_UI_Hightlight);
    }

    public void PlayUI_Drop()
    {
        RuntimeManager.PlayOneShot(eventRef_UI_Drop);
    }

    public void PlayUI_MoveItem()
    {
        RuntimeManager.PlayOneShot(eventRef_UI_MoveItem);
    }

    public void PlayUI_OpenMenu()
    {
        RuntimeManager.PlayOneShot(eventRef_UI_OpenMenu);
    }

    public void SetOceanRoughness(float roughness)
    {
        // Roughness is clamped to 0..1, the range GetOceanRoughness documents; without an ocean
        // emitter the call does nothing.
        if(eventEmitter_Ocean != null) { eventEmitter_Ocean.SetParameter("roughness", Mathf.Clamp(roughness, 0f, 1f)); }
    }

    /// <summary>
    /// Returns the ocean roughness between 0 & 1
    /// </summary>
    /// <returns></returns>
    public float GetOceanRoughness()
    {
        if (eventEmitter_Ocean != null) 
        {
            return eventEmitter_Ocean.GetParameter("roughness");
        }

        return 0f;
    }

    public void SetOceanPlayerHeight(float height)
    {
        // Height is clamped to 0..15 before it reaches the emitter.
        if (eventEmitter_Ocean != null) { eventEmitter_Ocean.SetParameter("height", Mathf.Clamp(height, 0, 15)); }
    }

    #region ISceneEvent

    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        // Leaving stops ocean and rain and starts the pause snapshot; joining restarts only the
        // ocean and fades the pause snapshot out.
        if (sceneEvent == SceneEvent.LeaveGame)
        {
            //Stop sound emitters
            eventEmitter_Ocean.Stop();
            eventEmitter_Rain.Stop();
            eventInstance_snapshot_Pause.start();
        }
        else if (sceneEvent == SceneEvent.JoinGame)
        {
            eventEmitter_Ocean.Play();
            eventInstance_snapshot_Pause.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
    }

    #endregion
}
