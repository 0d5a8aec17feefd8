/*
 * Runs a peer-to-peer game session over Steam networking, either as host or as a client of one
 * host, and keeps a single instance alive across scene loads. Outgoing messages are wrapped in
 * Packet_Single or Packet_Multiple, binary-serialized and sent on a channel, and unreliable
 * multi-message packets are split into pieces under MaxUnreliableSize. Each Update reads the
 * session channel for the join handshake, world requests, player joins and disconnect notices,
 * then drains the game channel for ping, world info and manager setup before passing each packet
 * to NetworkUpdateManager. A join runs InitiateSession, the host's CanUserJoinMe check,
 * InitiateResult, a scene load, then PlayerJoined plus RequestWorld, which the host answers with
 * GetWorld. remoteUsers holds every player in the game, the local one included, and is the
 * recipient list for every RPC.
 */
using Sirenix.OdinInspector;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Implements SceneEventInterface so the LeaveGame scene event can reset the static events and host
/// flags kept on this type.
/// </summary>
public class Dravelin_Network : MonoBehaviour, SceneEventInterface
{
    /// <summary>
    /// Raised from ReadP2P_Channel_Connecting for every InitiateResult that arrives while not yet
    /// connected, before the result is matched against the awaited host, so subscribers also see
    /// results from other ids.
    /// </summary>
    public delegate void JoinResult(CSteamID remoteID, InitiateResult result);
    public static event JoinResult OnJoinResult;
    public delegate void PlayerAction(Network_Player playerNetwork);
    /// <summary>
    /// Raised by both AddPlayer overloads after the player is in remoteUsers and OnPlayerCreated
    /// has run.
    /// </summary>
    public static event PlayerAction OnPlayerInitialized;
    public delegate void OnFriendPresence(CSteamID steamIDFriend);
    /// <summary>
    /// Raised from the Steam rich presence update callback with the friend whose presence changed.
    /// </summary>
    public static event OnFriendPresence OnFriendPresenceEvent;
    public delegate void OnDisconnectCallback(CSteamID steamID, DisconnectReason disconnectReason);
    /// <summary>
    /// Raised by OnDisconnect before the host check and before the player is removed, so
    /// subscribers can still look the id up in remoteUsers.
    /// </summary>
    public static event OnDisconnectCallback OnDisconnectEvent;
    /// <summary>
    /// Invoked by WorldHasBeenLoaded once gameManagerStartCalled is true; OnWorldReceivedLate
    /// follows 0.25 seconds later. Both are plain delegates that the LeaveGame scene event sets
    /// back to null.
    /// </summary>
    public static System.Action OnWorldReceived;
    public static System.Action OnWorldReceivedLate;

    /// <summary>
    /// True only for a host that does not let friends join; a client is never in this mode because
    /// isHost is false there.
    /// </summary>
    public static bool InSinglePlayerMode { get { return !AllowFriendsToJoin && IsHost; } }
    public static bool IsHost { get { return isHost; } }
    /// <summary>
    /// Assigned by HostGame; while false, CanUserJoinMe answers every join with Fail_AllowFriends.
    /// </summary>
    public static bool AllowFriendsToJoin;
    public static bool InLobbyScene;

    /// <summary>
    /// Static copies of the inspector scene names, written in OnEnable before the duplicate check,
    /// so any enabled copy overwrites them.
    /// </summary>
    public static string GameSceneName;
    public static string LobbySceneName;
    public string gameSceneName;
    public string lobbySceneName;

    public Network_Player playerPrefab;
    /// <summary>
    /// Filled by GetLocalPlayer on its first successful lookup and returned from then on.
    /// </summary>
    private Network_Player localPlayer;

    /// <summary>
    /// Needs both a valid hostID and the connectedToHost flag. TryToJoinGame sets hostID first, so
    /// a client still waiting for InitiateResult reads false.
    /// </summary>
    public bool IsConnectedToHost { get { return HostID.IsValid() && connectedToHost; } }
    /// <summary>
    /// ping holds seconds from Time.time differences; exposed in milliseconds, so 0.045 becomes 45.
    /// </summary>
    public float Ping { get { return ping * 1000f; } }
    public float BytesSentPerSecond { get { return bytesSentPerSecond; } }
    public float TotalBytesSent { get { return totalBytesSent; } }
    /// <summary>
    /// Largest single serialized send, in bytes, since this instance started.
    /// </summary>
    public float MaxBytePackage { get { return maxBytePackage; } }
    public CSteamID HostID { get { return hostID; } }
    public CSteamID LocalSteamID { get { return localSteamID; } }
    public string PersonaName { get { return SteamFriends.GetPersonaName(); } }
    /// <summary>
    /// Counts every entry in remoteUsers; on the host this includes its own entry, added with
    /// HostID.
    /// </summary>
    public int PlayerCount { get { return remoteUsers.Count; } }
    /// <summary>
    /// Static so a second copy enabled after a scene load sees it and destroys itself.
    /// </summary>
    private static bool initialized;
    private bool connectedToHost;
    private static bool isHost;
    private CSteamID localSteamID;
    private CSteamID lobbyID;
    private CSteamID hostID;
    /// <summary>
    /// Host a join request was sent to. Only an InitiateResult from this id can connect; it is
    /// cleared after any result from it or by CancelTryingToConnect.
    /// </summary>
    private CSteamID awaitingConnectionResponseUser;
    /// <summary>
    /// Keyed by Steam id and holding the local player too; all RPC overloads iterate it as the
    /// recipient list.
    /// </summary>
    public Dictionary<CSteamID, Network_Player> remoteUsers = new Dictionary<CSteamID, Network_Player>();
    /// <summary>
    /// Ids that passed CanUserJoinMe but have not sent PlayerJoined yet; OnIncommingConnection
    /// removes them on join, RemoveConnectingUser after 20 seconds.
    /// </summary>
    private List<CSteamID> connectingUsers = new List<CSteamID>();
    [HideInInspector]
    public Network_Host hostNetwork;

    // Stats
    private float ping;
    /// <summary>
    /// Sum of all serialized bytes handed to Steam.
    /// </summary>
    private float totalBytesSent;
    /// <summary>
    /// Bytes since the last CalculateBytes tick; zeroed each second.
    /// </summary>
    private float lastSecondBytes;
    /// <summary>
    /// Snapshot of lastSecondBytes taken once per second.
    /// </summary>
    private float bytesSentPerSecond;
    private float maxBytePackage;

    /// <summary>
    /// Written into the "status" rich presence key by OnSceneLoaded (host) or on a successful join
    /// (client).
    /// </summary>
    public static string STATUS_Hosting = "Hosting game";
    public static string STATUS_RemoteClient = "In game as client";
    /// <summary>
    /// Prefix of the rich presence "connect" value, followed by the host's numeric Steam id.
    /// HandleConnectArgument splits on ':', so "Con:" plus an id gives exactly two parts.
    /// </summary>
    public static string CONNECT = "Con:";

    public float connectTimeoutTime;
    [HideInInspector]
    public bool gameManagerStartCalled;

    Settings settings;

    /// <summary>
    /// Spawn position for every new player; looked up again on each scene load.
    /// </summary>
    UnityEngine.GameObject bedRespawnPoint;

    /// <summary>
    /// Active scene at the first enable. HostGame compares it, not the current scene, to decide
    /// whether to load the game scene.
    /// </summary>
    private Scene startScene;

    /// <summary>
    /// Byte limit for a serialized unreliable packet: a Packet_Single above it is dropped with an
    /// error, a Packet_Multiple above it is split.
    /// </summary>
    private const int MaxUnreliableSize = 1196;

    LoadSceneManager loadSceneManager;

    /// <summary>
    /// Non-null once WorldHasBeenLoaded started for this session, so a client starts it only on the
    /// first WorldGuid message it receives.
    /// </summary>
    Coroutine worldLoadedCoroutine;

    // Callbacks
    private Callback<P2PSessionRequest_t> OnP2PSessionRequestCallback;
    /// <summary>
    /// The Callback objects are held in fields so the Steam handlers stay registered for the life
    /// of this instance.
    /// </summary>
    private Callback<P2PSessionConnectFail_t> OnP2PSessionConnectFailCallback;
    private Callback<FriendRichPresenceUpdate_t> OnFriendPresenceUpdateCallback;
    private Callback<GameRichPresenceJoinRequested_t> OnGameRichPresenceJoinRequestCallback;
    private Callback<UserStatsReceived_t> OnUserStatsRecievedCallback;

    /// <summary>
    /// Order matters: scene names are copied, a duplicate destroys itself before registering
    /// anything, then the singleton, Steam callbacks, timers and scene hook are set up. If the
    /// first scene is already the game scene, a host game without friends starts at once.
    /// </summary>
    private void OnEnable()
    {
        GameSceneName = gameSceneName;
        LobbySceneName = lobbySceneName;

        // Prevents multiple instances of this script
        if (initialized)
        {
            Destroy(gameObject);
            return;
        }

        initialized = true;

        // Registers this instance for the ComponentManager lookup.
        ComponentManager<Dravelin_Network>.Value = this;
        SetupCallbacks();

        // Timers call the methods by name: SendPing every 2 seconds starting after 2,
        // CalculateBytes every second starting after 1.
        InvokeRepeating("SendPing", 2f, 2f);
        InvokeRepeating("CalculateBytes", 1f, 1f);

        // Do not destroy singleton instance
        DontDestroyOnLoadManager.AddGameObject(gameObject);

        // Get user's steam id
        localSteamID = SteamUser.GetSteamID();

        // Allow sharing through steam network
        SteamNetworking.AllowP2PPacketRelay(true);

        // OnSceneLoaded drives everything that happens after a scene change, for host and client
        // alike.
        SceneManager.sceneLoaded += OnSceneLoaded;

        // cache RespawnPointBed gameObject
        bedRespawnPoint = UnityEngine.GameObject.FindWithTag("RespawnPointBed");

        loadSceneManager = GetComponent<LoadSceneManager>();

        // startScene is a default Scene until set, so its name is empty only before the first
        // assignment; later it is kept.
        if (string.IsNullOrEmpty(startScene.name))
        {
            startScene = SceneManager.GetActiveScene();
        }

        if (startScene.name == gameSceneName)
        {
            // HostGame fetches Settings itself because Start has not run yet; since startScene is
            // the game scene, it adds the local player directly instead of loading a scene.
            HostGame(false);
        }
    }

    /// <summary>
    /// Closes the session with each player for whom Steam still reports session state, then clears
    /// rich presence.
    /// </summary>
    private void OnApplicationQuit()
    {
        P2PSessionState_t sessionState;

        foreach (KeyValuePair<CSteamID, Network_Player> pair in remoteUsers)
        {
            // GetP2PSessionState returns true only when Steam knows a session with that id.
            if (SteamNetworking.GetP2PSessionState(pair.Key, out sessionState))
            {
                SteamNetworking.CloseP2PSessionWithUser(pair.Key);
            }
        }

        // Clear the rich presence menu
        SteamFriends.ClearRichPresence();
    }

    /// <summary>
    /// Settings are read here rather than in OnEnable. The stats request is answered through
    /// UserStatsRecieved, and any launch argument holding the connect prefix starts a join.
    /// </summary>
    private void Start()
    {
        settings = ComponentManager<Settings>.Value;
        SteamUserStats.RequestCurrentStats();

        // Initialize a joining connection if you launch the game through Steam
        foreach (string launchArg in Environment.GetCommandLineArgs())
        {
            if (launchArg.Contains(CONNECT))
            {
                HandleConnectArgument(launchArg);
            }
        }
    }

    /// <summary>
    /// The session channel is read before the game channel every frame.
    /// </summary>
    private void Update()
    {
        ReadP2P_Channel_Connecting();
        ReadP2P_Channel_Game();
    }

    /// <summary>
    /// The host reports zero ping. A client sends its Time.time on the game channel; the host
    /// echoes it back as Pong and the Pong handler computes the round trip.
    /// </summary>
    private void SendPing()
    {
        if (IsConnectedToHost)
        {
            if (IsHost)
            {
                ping = 0f;
            }
            else
            {
                SendP2P(HostID, new Message_PingPong(Messages.Ping, Time.time), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }

    private void CalculateBytes()
    {
        // The interval is one second, so the byte count is already per second; 3000 bytes counted
        // in the last second gives 3000.
        bytesSentPerSecond = lastSecondBytes / 1f;
        lastSecondBytes = 0f;
    }

    /// <summary>
    /// Used specifically for C# events which occur on certain scenes
    /// </summary>
    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        // JoinGame only notifies achievements; LeaveGame resets all static events, friend joining,
        // rich presence and per-session flags.
        if (sceneEvent == SceneEvent.JoinGame)
        {
            AchievementHandler.OnJoinGame();
        }
        else if (sceneEvent == SceneEvent.LeaveGame)
        {
            // Subscribers from the left scene are dropped so they are not invoked in the next
            // session.
            OnJoinResult = null;
            OnPlayerInitialized = null;
            OnDisconnectEvent = null;
            OnWorldReceived = null;
            OnWorldReceivedLate = null;
            AllowFriendsToJoin = false;
            SteamFriends.ClearRichPresence();
            AchievementHandler.OnLeaveGame();

            isHost = false;
            gameManagerStartCalled = false;
            worldLoadedCoroutine = null;
        }
    }

    /// <summary>
    /// Sending a message to steamID, the packet's send type determines the sending method (unreliable is faster, reliable guarantees packet arrival)
    /// </summary>
    public void SendP2P(CSteamID steamID, Packet_Single packetSingle, NetworkChannel channel)
    {
        if (!steamID.IsValid())
        {
            return;
        }

        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream ms = new MemoryStream();

        bf.Serialize(ms, packetSingle);

        // Reliable packets pass at any size; an unreliable one of 1300 bytes exceeds 1196, is
        // logged and not sent.
        if (packetSingle.sendType == EP2PSend.k_EP2PSendUnreliable && (ms.Length > MaxUnreliableSize))
        {
            Debug.LogError("Sending a packet single of type unreliable with to much bytes: " + ms.Length + "/" + MaxUnreliableSize);
            return;
        }

        // The channel enum is cast to Steam's integer channel; the receiver reads the same number
        // in ReadP2P_Channel_Connecting or ReadP2P_Channel_Game.
        bool sent = SteamNetworking.SendP2PPacket(steamID, ms.ToArray(), (uint)ms.Length, packetSingle.sendType, (int)channel);

        if (!sent && Application.isEditor)
        {
            Debug.LogError("Failed to send message: " + packetSingle.message);
        }

        totalBytesSent += ms.Length;
        lastSecondBytes += ms.Length;

        if (ms.Length > maxBytePackage)
        {
            maxBytePackage = ms.Length;
        }
    }

    /// <summary>
    /// Sends a multi-message packet whole when it is reliable or fits the unreliable limit.
    /// Otherwise it regroups the messages into batches under the limit, sending batches of several
    /// messages through this method again and single messages as Packet_Single.
    /// </summary>
    public void SendP2P(CSteamID steamID, Packet_Multiple packet, NetworkChannel channel)
    {
        if (!steamID.IsValid())
        {
            return;
        }

        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream ms = new MemoryStream();

        bf.Serialize(ms, packet);

        if (packet.sendType == EP2PSend.k_EP2PSendUnreliable && (ms.Length > MaxUnreliableSize))
        {
            // Batch being filled; packetMessages mirrors its contents so messages can be rebuilt
            // as an array after each addition.
            Packet_Multiple sendPacket = new Packet_Multiple(packet.sendType);

            int currentBytes = 0;
            List<Message> packetMessages = new List<Message>();

            for (int i = 0; i < packet.messages.Length; i++)
            {
                Message message = packet.messages[i];

                // The same stream is reused, so it is emptied before every measurement.
                ms.SetLength(0);
                bf.Serialize(ms, message);
                // Size of this message serialized on its own, used as an estimate of what it adds
                // to the batch.
                int messageBytes = ms.ToArray().Length;

                // Estimated size must stay strictly below the limit; with the batch at 900 bytes
                // and a message of 400, 1300 does not fit and the batch is flushed.
                if ((currentBytes + messageBytes) < MaxUnreliableSize)
                {
                    packetMessages.Add(message);
                    sendPacket.messages = packetMessages.ToArray();

                    ms.SetLength(0);
                    bf.Serialize(ms, sendPacket);

                    // After adding, currentBytes becomes the real serialized size of the whole
                    // batch, not the running estimate.
                    currentBytes = ms.ToArray().Length;
                }
                else
                {
                    // The full batch goes out before the current message; a one-message batch is
                    // sent as Packet_Single, and a single message over the limit is then dropped
                    // by that overload.
                    if (sendPacket.messages.Length > 1)
                    {
                        // The recursive call measures the batch again and splits it further if it
                        // still exceeds the limit.
                        SendP2P(steamID, sendPacket, channel);
                    }
                    else if (sendPacket.messages.Length == 1)
                    {
                        Packet_Single singleSend = new Packet_Single(packet.sendType);
                        singleSend.message = sendPacket.messages[0];
                        SendP2P(steamID, singleSend, channel);
                    }

                    // The message that did not fit opens the next batch and its size becomes the
                    // new currentBytes.
                    sendPacket = new Packet_Multiple(packet.sendType);
                    packetMessages.Clear();
                    packetMessages.Add(message);
                    sendPacket.messages = packetMessages.ToArray();

                    ms.SetLength(0);
                    bf.Serialize(ms, sendPacket);

                    currentBytes = ms.ToArray().Length;
                }
            }

            // Flushes the last batch left after the loop, by the same rule.
            if (sendPacket.messages.Length > 1)
            {
                SendP2P(steamID, sendPacket, channel);
            }
            else if (sendPacket.messages.Length == 1)
            {
                Packet_Single singleSend = new Packet_Single(packet.sendType);
                singleSend.message = sendPacket.messages[0];
                SendP2P(steamID, singleSend, channel);
            }
        }
        else
        {
            // Whole-packet path: reliable, or unreliable within the limit.
            SteamNetworking.SendP2PPacket(steamID, ms.ToArray(), (uint)ms.Length, packet.sendType, (int)channel);

            totalBytesSent += ms.Length;
            lastSecondBytes += ms.Length;

            if (ms.Length > maxBytePackage)
            {
                maxBytePackage = ms.Length;
            }
        }
    }

    /// <summary>
    /// Wraps one message in a Packet_Single with the given send type.
    /// </summary>
    public void SendP2P(CSteamID steamID, Message message, EP2PSend sendType, NetworkChannel channel)
    {
        if (!steamID.IsValid())
        {
            return;
        }

        Packet_Single packetSingle = new Packet_Single(sendType);
        packetSingle.message = message;
        SendP2P(steamID, packetSingle, channel);
    }

    /// <summary>
    /// Sending multiple messages to steamID, SendType determines packet sending method (unreliable is faster, reliable guarantees packet arrival)
    /// </summary>
    public void SendP2P(CSteamID steamID, List<Message> messages, EP2PSend sendType, NetworkChannel channel)
    {
        if (!steamID.IsValid())
        {
            return;
        }

        Packet_Multiple packetMulti = new Packet_Multiple(sendType);
        packetMulti.messages = messages.ToArray();

        SendP2P(steamID, packetMulti,  channel);
    }

    // Target.All for all connected users, 
    // Target.Other for all users but yourself, for when the host needs to send to all clients
    public void RPC(Message message, Target target, EP2PSend sendType, NetworkChannel channel)
    {
        List<Message> messages = new List<Message>();
        messages.Add(message);
        RPC(messages, target, sendType, channel);
    }

    // used to send multiple messages while calling the RPC method only once
    public void RPC(List<Message> messages, Target target, EP2PSend sendType, NetworkChannel channel)
    {
        // Target.All sends to every valid id in remoteUsers, including LocalSteamID; Target.Other
        // skips only LocalSteamID. Any other target value sends nothing. The same loop runs on a
        // client, which then sends directly to every player it knows.
        foreach (KeyValuePair<CSteamID, Network_Player> pair in remoteUsers)
        {
            if (!pair.Key.IsValid())
            {
                continue;
            }

            if (target == Target.All)
            {
                SendP2P(pair.Key, messages, sendType, channel);
            }
            else if (target == Target.Other && pair.Key != LocalSteamID)
            {
                SendP2P(pair.Key, messages, sendType, channel);
            }
        }
    }

    // used to send multiple messages while calling the RPC method only once
    public void RPC(Packet_Multiple packetMulti, Target target, NetworkChannel channel)
    {
        foreach (KeyValuePair<CSteamID, Network_Player> pair in remoteUsers)
        {
            if (!pair.Key.IsValid())
            {
                continue;
            }

            if (target == Target.All)
            {
                SendP2P(pair.Key, packetMulti, channel);
            }
            else if (target == Target.Other && pair.Key != LocalSteamID)
            {
                SendP2P(pair.Key, packetMulti, channel);
            }
        }
    }

    /// <summary>
    /// Like RPC but also skips excludeID; AddPlayer uses this so a new player is not told about its
    /// own creation.
    /// </summary>
    public void RPCExclude(Packet_Multiple packetMulti, Target target, CSteamID excludeID, NetworkChannel channel)
    {
        foreach (KeyValuePair<CSteamID, Network_Player> pair in remoteUsers)
        {
            if (!pair.Key.IsValid())
            {
                continue;
            }

            if (target == Target.All && pair.Key != excludeID)
            {
                SendP2P(pair.Key, packetMulti, channel);
            }
            else if (target == Target.Other && pair.Key != excludeID && pair.Key != LocalSteamID)
            {
                SendP2P(pair.Key, packetMulti, channel);
            }
        }
    }

    /// <summary>
    /// Single-message variant; a new Packet_Single is built for each recipient.
    /// </summary>
    public void RPCExclude(Message message, Target target, CSteamID excludeID, EP2PSend sendType, NetworkChannel channel)
    {
        foreach (KeyValuePair<CSteamID, Network_Player> pair in remoteUsers)
        {
            if (!pair.Key.IsValid())
            {
                continue;
            }

            if (target == Target.All && pair.Key != excludeID)
            {
                SendP2P(pair.Key, new Packet_Single(sendType, message), channel);
            }
            else if (target == Target.Other && pair.Key != excludeID && pair.Key != LocalSteamID)
            {
                SendP2P(pair.Key, new Packet_Single(sendType, message), channel);
            }
        }
    }

    /// <summary>
    /// Reads a packet with the game's own types alone; null for bytes that are no packet of the game's messages
    /// </summary>
    private Packet DeserializePacket(byte[] bytes)
    {
        MemoryStream ms = new MemoryStream(bytes);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new GameTypesBinder();

        try
        {
            return bf.Deserialize(ms) as Packet;
        }
        catch (Exception e)
        {
            Debug.Log(e);
            return null;
        }
    }

    /// <summary>
    /// Reads at most one session packet per call, so a burst of handshake packets is handled one
    /// per frame.
    /// </summary>
    private void ReadP2P_Channel_Connecting()
    {
        // Get the size of the packet
        UInt32 bytesSized;

        // bytesSized gives the size of the pending packet, used to size the read buffer.
        if (SteamNetworking.IsP2PPacketAvailable(out bytesSized, (int)NetworkChannel.Channel_Session))
        {
            // Access the data incoming
            byte[] bytes = new byte[bytesSized];

            UInt32 messageSize;
            CSteamID remoteID;

            // Read the actual packet using SteamNetworks's ReadP2PPacket method
            if (SteamNetworking.ReadP2PPacket(bytes, bytesSized, out messageSize, out remoteID, (int)NetworkChannel.Channel_Session))
            {
                // Deserialize the packet; bytes that are no packet of the game's messages are dropped
                Packet packet = DeserializePacket(bytes);
                if (packet == null)
                {
                    return;
                }

                Packet_Single packetSingle = null;
                Packet_Multiple packetMulti = null;

                // A single packet is wrapped as a one-message multiple so both kinds pass through
                // the same message loop.
                if (packet.packetType == PacketType.Single)
                {
                    packetSingle = packet as Packet_Single;
                    packetMulti = new Packet_Multiple(packetSingle.sendType);
                    packetMulti.messages = new Message[] { packetSingle.message };
                }
                else
                {
                    packetMulti = packet as Packet_Multiple;
                }

                // Messages are handled in order; the return in the InitiateResult case skips any
                // messages after it in the packet.
                foreach (Message msg in packetMulti.messages)
                {
                    switch (msg.type)
                    {
                        // Answers RequestNewInitiate, which the host sends from
                        // OnP2PSessionRequest, with InitiateSession and this build's id, the same
                        // message TryToJoinGame sends.
                        case Messages.RequestNewInitiate:
                            SendP2P(remoteID, new Message_InitiateConnection(Messages.InitiateSession, Settings.AppBuildID), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Session);
                            break;
                        // OnSessionRequest replies only when this side is hosting.
                        case Messages.InitiateSession:
                            Message_InitiateConnection initialize = msg as Message_InitiateConnection;
                            OnSessionRequest(remoteID, initialize.appBuildID);
                            break;
                        case Messages.InitiateResult:
                            {
                                Message_InitiateConnectionResult result = msg as Message_InitiateConnectionResult;

                                Helper.LogBuild("Dravelin_Network: InitiateResult recieved = " + result.result);

                                // already connected to another host
                                if (connectedToHost)
                                {
                                    return;
                                }

                                if (OnJoinResult != null)
                                {
                                    OnJoinResult(remoteID, result.result);
                                }

                                // Only the awaited host's result can connect. On Success the
                                // client records the host, sets rich presence, accepts the
                                // session, copies the game mode and loads the game scene;
                                // OnSceneLoaded then sends PlayerJoined and RequestWorld.
                                if (awaitingConnectionResponseUser.IsValid() && awaitingConnectionResponseUser == remoteID)
                                {
                                    if (!IsConnectedToHost && result.result == InitiateResult.Success)
                                    {
                                        Helper.LogBuild("Dravelin_Network: Connecting to host " + SteamFriends.GetFriendPersonaName(remoteID));
                                        connectedToHost = true;
                                        hostID = remoteID;
                                        SteamFriends.SetRichPresence("status", STATUS_RemoteClient);
                                        SteamFriends.SetRichPresence("connect", CONNECT + HostID.ToString());
                                        SteamNetworking.AcceptP2PSessionWithUser(remoteID);
                                        GameManager.GameMode = result.gameMode;
                                        LoadScene(gameSceneName);
                                    }
                                    else if (result.result != InitiateResult.Fail_AlreadyConnecting && 
                                        result.result != InitiateResult.Fail_AlreadyOnServer && 
                                        result.result != InitiateResult.Success)
                                    {
                                        SteamNetworking.CloseP2PSessionWithUser(remoteID);
                                    }

                                    awaitingConnectionResponseUser.Clear();
                                }
                                else
                                {
                                    // A result from an id that was not asked is answered by
                                    // closing its session.
                                    SteamNetworking.CloseP2PSessionWithUser(remoteID);
                                }

                                break;
                            }
                        // The host serves the world only to ids already in remoteUsers. The client
                        // packs PlayerJoined before RequestWorld in one packet, so the player is
                        // added earlier in this same loop.
                        case Messages.RequestWorld:
                            if (IsHost && remoteUsers.ContainsKey(remoteID))
                            {
                                List<Message> worldMessages = GetWorld();
                                SendP2P(remoteID, worldMessages, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game); 
                            }
                            break;
                        case Messages.PlayerJoined:
                            Message_PlayerJoined playerJoined = msg as Message_PlayerJoined;
                            // Joins are taken only by a host whose active scene is the game scene;
                            // OnIncommingConnection further requires the id to be pending in
                            // connectingUsers.
                            if (IsHost && SceneManager.GetActiveScene().name == gameSceneName)
                            {
                                OnIncommingConnection(remoteID, playerJoined.characterSettings);
                            }
                            break;
                        case Messages.Disconnect_Notify:
                            Message_DisconnectNotify disconnectNotify = msg as Message_DisconnectNotify;

                            // A peer tells only of itself; the host tells of anyone
                            if (remoteID != disconnectNotify.GetCSteamID() && remoteID != hostID)
                            {
                                break;
                            }

                            if (IsHost)
                            {
                                // The host relays the notice to every other id in remoteUsers
                                // before handling it itself.
                                RPC(disconnectNotify, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Session);
                            }

                            OnDisconnect(disconnectNotify.GetCSteamID(), disconnectNotify.disconnectReason);
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drains every pending game packet each frame. Packets from ids that are neither the host nor
    /// a known player are dropped before deserialization.
    /// </summary>
    private void ReadP2P_Channel_Game()
    {
        UInt32 bytesSized;

        while (SteamNetworking.IsP2PPacketAvailable(out bytesSized, (int)NetworkChannel.Channel_Game))
        {
            // Access the data incoming
            byte[] bytes = new byte[bytesSized];

            UInt32 messageSize;
            CSteamID remoteID;

            // Read the actual packet using SteamNetworks's ReadP2PPacket method
            if (SteamNetworking.ReadP2PPacket(bytes, bytesSized, out messageSize, out remoteID, (int)NetworkChannel.Channel_Game))
            {
                // Game messages are read only from the host and the players in this game
                if (remoteID != hostID && !remoteUsers.ContainsKey(remoteID))
                {
                    continue;
                }

                // Deserialize the packet; bytes that are no packet of the game's messages are dropped
                Packet packet = DeserializePacket(bytes);
                if (packet == null)
                {
                    continue;
                }

                Packet_Single packetSingle = null;
                Packet_Multiple packetMulti = null;

                if (packet.packetType == PacketType.Single)
                {
                    packetSingle = packet as Packet_Single;
                    packetMulti = new Packet_Multiple(packetSingle.sendType);
                    packetMulti.messages = new Message[] { packetSingle.message };
                }
                else
                {
                    packetMulti = packet as Packet_Multiple;
                }

                // Set when the packet carries world info, the first message of the host's GetWorld
                // reply.
                bool hasWorldGuid = false;

                // The messages go to NetworkUpdateManager after this loop, including the ones
                // handled here.
                List<Message> messages = packetMulti.messages.ToList();

                for (int i = 0; i < messages.Count; i++)
                {
                    Message msg = messages[i];

                    // GetWorld can insert null entries for manager messages that were not found;
                    // they are skipped.
                    if (msg == null)
                    {
                        continue;
                    }

                    switch (msg.type)
                    {
                        // The host flips the type of the received message to Pong and sends it
                        // back, so the client's original timeSent returns unchanged.
                        case Messages.Ping:
                            if (IsHost)
                            {
                                Message_PingPong ping = msg as Message_PingPong;
                                ping.type = Messages.Pong;
                                SendP2P(remoteID, ping, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                            }
                            break;
                        case Messages.Pong:
                            Message_PingPong pong = msg as Message_PingPong;
                            // Round trip in seconds: sent at 10.00 and received back at 10.08
                            // gives 0.08, shown by Ping as 80.
                            ping = Time.time - pong.timeSent;
                            break;
                        case Messages.WorldGuid:
                            Message_WorlInfo worldinfo = msg as Message_WorlInfo;
                            // Sets the world guid and friendly fire setting from the host before
                            // the packet's other messages are handled.
                            SaveAndLoad.WorldGuid = new System.Guid(worldinfo.worldGuid);
                            GameManager.FriendlyFire = worldinfo.friendlyFire;
                            hasWorldGuid = true;
                            break;

                        case Messages.CreatePlayer:
                            // The host creates its players in AddPlayer(CSteamID, ...), so only
                            // clients build players from this message.
                            if (!IsHost)
                            {
                                Message_Player_Create player = msg as Message_Player_Create;
                                AddPlayer(player);
                            }
                            break;
                        // Each manager case takes the single instance already in the scene and
                        // gives it the host's indices, so both sides address the same behaviour,
                        // then registers it with NetworkUpdateManager.
                        case Messages.CreateHostNetwork:
                            {
                                Message_NetworkBehaviour networkBehaviour = msg as Message_NetworkBehaviour;
                                Network_Host networkHost = FindObjectOfType<Network_Host>();
                                networkHost.BehaviourIndex = networkBehaviour.behaviourIndex;
                                networkHost.ObjectIndex = networkBehaviour.objectIndex;
                                NetworkUpdateManager.AddBehaviour(networkHost);
                                break;
                            }
                        case Messages.CreateHostNetworkEntities:
                            {
                                Message_NetworkBehaviour networkBehaviour = msg as Message_NetworkBehaviour;
                                Network_Host_Entities networkHostEntities = FindObjectOfType<Network_Host_Entities>();
                                networkHostEntities.BehaviourIndex = networkBehaviour.behaviourIndex;
                                networkHostEntities.ObjectIndex = networkBehaviour.objectIndex;
                                NetworkUpdateManager.AddBehaviour(networkHostEntities);
                                break;
                            }
                        case Messages.ObjectSpawner_Create:
                            {
                                Message_NetworkBehaviour networkBehaviour = msg as Message_NetworkBehaviour;
                                ObjectSpawnerManager spawnerManager = FindObjectOfType<ObjectSpawnerManager>();
                                spawnerManager.BehaviourIndex = networkBehaviour.behaviourIndex;
                                spawnerManager.ObjectIndex = networkBehaviour.objectIndex;
                                NetworkUpdateManager.AddBehaviour(spawnerManager);
                                break;
                            }
                        case Messages.CreateBedManager:
                            {
                                Message_NetworkBehaviour networkBehaviour = msg as Message_NetworkBehaviour;
                                BedManager bedManager = FindObjectOfType<BedManager>();
                                bedManager.BehaviourIndex = networkBehaviour.behaviourIndex;
                                bedManager.ObjectIndex = networkBehaviour.objectIndex;
                                NetworkUpdateManager.AddBehaviour(bedManager);
                                break;
                            }
                        case Messages.CreateNetworkPickupManager:
                            {
                                Message_PickupManager_Create pickupManagerCreate = msg as Message_PickupManager_Create;
                                PickupObjectManager pickupObjectManager = FindObjectOfType<PickupObjectManager>();
                                pickupObjectManager.BehaviourIndex = pickupManagerCreate.behaviourIndex;
                                pickupObjectManager.ObjectIndex = pickupManagerCreate.objectIndex;
                                NetworkUpdateManager.AddBehaviour(pickupObjectManager);
                                break;
                            }
                    }
                }

                // Puts the list back into the packet before it is forwarded.
                packetMulti.messages = messages.ToArray();

                // The whole packet, with its sender, goes on to NetworkUpdateManager after the
                // local handling above.
                NetworkUpdateManager.Deserialize(packetMulti, remoteID);

                // A client starts the world-loaded wait once per session, on the first packet
                // carrying world info.
                if (!IsHost && hasWorldGuid && worldLoadedCoroutine == null)
                {
                    worldLoadedCoroutine = StartCoroutine(WorldHasBeenLoaded());
                }
            }
        }
    }

    /// <summary>
    /// AllowFriendsToJoin is assigned before the already-hosting check, so a refused call still
    /// changes whether friends may join.
    /// </summary>
    public void HostGame(bool allowFriendsToJoin)
    {
        if (settings == null)
        {
            settings = ComponentManager<Settings>.Value;
        }

        AllowFriendsToJoin = allowFriendsToJoin;

        if (IsHost || IsConnectedToHost)
        {
            NetworkUI.Singleton.Console("Can't host a game, you are already a host");
            return;
        }

        // The host is its own host: connectedToHost and hostID equal to the local id make
        // IsConnectedToHost true.
        isHost = true;

        connectedToHost = true;
        hostID = LocalSteamID;

        gameManagerStartCalled = false;
        worldLoadedCoroutine = null;

        // If the first scene was not the game scene, OnSceneLoaded adds the local player after the
        // load; otherwise the player is added here.
        if (startScene.name != gameSceneName)
        {
            LoadScene(gameSceneName);
        }
        else
        {
            OnIncommingConnection(LocalSteamID, settings.Current.character);
        }
    }

    /// <summary>
    /// Only one pending request at a time. hostID is set now, but IsConnectedToHost stays false
    /// until a Success result sets connectedToHost.
    /// </summary>
    public void TryToJoinGame(CSteamID hostID)
    {
        if (IsConnectedToHost)
        {
            NetworkUI.Singleton.Console("Can't join game, you are already connected to a host");
            return;
        }

        if (awaitingConnectionResponseUser.IsValid())
        {
            return;
        }

        this.hostID = hostID;
        awaitingConnectionResponseUser = hostID;

        gameManagerStartCalled = false;
        worldLoadedCoroutine = null;

        NetworkUI.Singleton.Console("Sending request to join " + SteamFriends.GetFriendPersonaName(hostID) + "'s game");

        // Sent on the session channel; the host answers in OnSessionRequest with InitiateResult.
        SendP2P(hostID, new Message_InitiateConnection(Messages.InitiateSession, Settings.AppBuildID), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Session);
    }

    /// <summary>
    /// Saves the user for a self or host disconnect even when not connected, then stops if there is
    /// no session. A self disconnect is announced to the host by a client, or to everyone else by
    /// the host, before scene events and stats storage; sessions close 0.1 seconds later in
    /// Disconnect.
    /// </summary>
    public void LeaveGame(DisconnectReason reason, SceneName sceneName)
    {
        if (reason == DisconnectReason.SelfDisconnected || reason == DisconnectReason.HostDisconnected)
        {
            ComponentManager<SaveAndLoad>.Value.SaveUser();
        }

        if (!IsConnectedToHost)
        {
            return;
        }

        if (reason == DisconnectReason.SelfDisconnected)
        {
            Message_DisconnectNotify message = new Message_DisconnectNotify(Messages.Disconnect_Notify, LocalSteamID, reason);

            if (!IsHost)
            {
                SendP2P(HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Session);
            }
            else
            {
                RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Session);
            }
        }

        Helper.BroadCastToScene(SceneEvent.LeaveGame);
        Helper.BroadCastToScene(SceneEvent.OnSceneLeave);
        Helper.BroadCastToScene(SceneEvent.Leave_Server);
        Helper.BroadCastToScene(SceneEvent.DisconnectFromServer);

        SteamUserStats.StoreStats(); // stores achievements

        StartCoroutine(Disconnect(reason, sceneName, 0.1f));
    }

    /// <summary>
    /// Only while a request is pending: closes the session with the awaited host and clears both
    /// ids, so a late InitiateResult from it takes the closing branch.
    /// </summary>
    public void CancelTryingToConnect()
    {
        if (awaitingConnectionResponseUser.IsValid())
        {
            SteamNetworking.CloseP2PSessionWithUser(HostID);
            awaitingConnectionResponseUser.Clear();
            hostID.Clear();
        }
    }

    /// <summary>
    /// Linear search over remoteUsers; returns CSteamID(0) when no entry holds this player.
    /// </summary>
    public CSteamID GetIDFromPlayer(Network_Player player)
    {
        foreach (KeyValuePair<CSteamID, Network_Player> pair in remoteUsers)
        {
            if (pair.Value == player)
            {
                return pair.Key;
            }
        }

        return new CSteamID(0);
    }

    /// <summary>
    /// Returns null for an invalid id or one not in remoteUsers.
    /// </summary>
    public Network_Player GetPlayerFromID(CSteamID id)
    {
        if (id.IsValid())
        {
            if (remoteUsers.ContainsKey(id))
            {
                return remoteUsers[id];
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Any entry may be chosen, the local player included; ElementAt walks the dictionary to the
    /// index.
    /// </summary>
    public Network_Player GetRandomPlayer()
    {
        if (remoteUsers == null || remoteUsers.Count == 0)
        {
            return null;
        }
        int index = UnityEngine.Random.Range(0, remoteUsers.Count);
        return remoteUsers.ElementAt(index).Value;
    }

    /// <summary>
    /// Caches the network player script
    /// </summary>
    public Network_Player GetLocalPlayer()
    {
        if (remoteUsers ==  null || remoteUsers.Count == 0)
        {
            return null;
        }

        if (localPlayer != null)
        {
            return localPlayer;
        }

        foreach (var user in remoteUsers)
        {
            if (user.Value.IsLocalPlayer)
            {
                localPlayer = user.Value;
                return localPlayer;
            }
        }

        return null;
    }

    /// <summary>
    /// Determine if a user can join my game based on the server state
    /// </summary>
    private InitiateResult CanUserJoinMe(CSteamID remoteID, int appBuildID)
    {
        if (!IsHost)
        {
            return InitiateResult.Fail_NotHost;
        }

        if (appBuildID != Settings.AppBuildID)
        {
            return InitiateResult.Fail_MissmatchAppBuildID;
        }

        if (!AllowFriendsToJoin)
        {
            Debug.Log(SteamFriends.GetFriendPersonaName(remoteID) + " tried to join but you are not allowing friends to join");
            return InitiateResult.Fail_AllowFriends;
        }

        if (remoteUsers.ContainsKey(remoteID))
        {
            return InitiateResult.Fail_AlreadyOnServer;
        }

        if (connectingUsers.Contains(remoteID))
        {
            return InitiateResult.Fail_AlreadyConnecting;
        }

        return InitiateResult.Success;
    }

    /// <summary>
    /// Called on scene load
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
    {
        if (settings == null)
        {
            settings = ComponentManager<Settings>.Value;
        }

        // re-cache as scene is reloaded
        bedRespawnPoint = UnityEngine.GameObject.FindWithTag("RespawnPointBed");

        if (scene.name == lobbySceneName)
        {
            InLobbyScene = true;
            Helper.SetCursorVisibleAndLockState(true, UnityEngine.CursorLockMode.None);
        }
        else
        {
            InLobbyScene = false;

            // The new scene's objects have woken but not started: static state is reset here.
            Helper.BroadCastToScene(SceneEvent.SceneLoaded);
            Helper.BroadCastToScene(SceneEvent.GameSceneLoaded);
            Helper.BroadCastToScene(SceneEvent.OnStart);
            Helper.BroadCastToScene(SceneEvent.LOAD);
            if (IsHost && GameManager.IsInNewGame)
            {
                Helper.BroadCastToScene(SceneEvent.NewSave);
            }

            if (IsHost)
            {
                Helper.LogBuild("Dravelin_Network: GameScene loaded as host... Initiating connection to self");
                OnIncommingConnection(LocalSteamID, settings.Current.character);
                SteamFriends.SetRichPresence("status", STATUS_Hosting);
                SteamFriends.SetRichPresence("connect", CONNECT + LocalSteamID.ToString());
                worldLoadedCoroutine = StartCoroutine(WorldHasBeenLoaded());
            }
            else
            {
                Packet_Multiple packet = new Packet_Multiple(EP2PSend.k_EP2PSendReliable);
                packet.messages = new Message[2];
                packet.messages[0] = new Message_PlayerJoined(Messages.PlayerJoined, settings.Current.character);
                packet.messages[1] = new Message(Messages.RequestWorld);
                SendP2P(hostID, packet, NetworkChannel.Channel_Session);

                Helper.LogBuild("Dravelin_Network: GameScene loaded as client... Requesting world");
            }

            Helper.BroadCastToScene(SceneEvent.JoinGame);
        }
    }

    /// <summary>
    /// Started by the host when its game scene loads and by a client on the first world info. It
    /// waits frame by frame for gameManagerStartCalled, raises OnWorldReceived and WorldLoadDone,
    /// then OnWorldReceivedLate 0.25 seconds later.
    /// </summary>
    public IEnumerator WorldHasBeenLoaded()
    {
        Helper.LogBuild("World has been loaded");

        while (!gameManagerStartCalled)
        {
            yield return null;
        }

        Helper.LogBuild("Start has been called on GameManager. Calling OnWorldReceivedEvent");

        if (OnWorldReceived != null)
        {
            OnWorldReceived();
        }

        Helper.BroadCastToScene(SceneEvent.WorldLoadDone);

        Helper.LogBuild("Waiting 0.25 seconds to call OnWorldReceivedLateEvent");

        yield return new WaitForSeconds(0.25f);

        Helper.LogBuild("Calling OnWorldReceivedLateEvent");

        if (OnWorldReceivedLate != null)
        {
            OnWorldReceivedLate();
        }
    }

    /// <summary>
    /// Builds the world snapshot for a joining client. Each networked behaviour is cleaned, fills
    /// MessagesStack with its create messages and is cleaned again. The result starts with
    /// WorldGuid, then players, then block creator, object spawner, cooking stand, plant, storage
    /// and player network manager messages, then everything else.
    /// </summary>
    private List<Message> GetWorld()
    {
        List<Message> worldMessages = new List<Message>();
        List<Message> playerMessages = new List<Message>();

        Message objectSpawnerCreate = null;
        Message blockCreatorCreate = null;
        Message cookingStandCreate = null;
        Message plantManagerCreate = null;
        Message storageManagerCreate = null;
        Message playerNetworkManagerCreate = null;

        foreach (KeyValuePair<uint, MonoBehaviour_Network> pair in NetworkUpdateManager.NetworkedBehaviours)
        {
            MonoBehaviour_Network monoBehaviourNetwork = pair.Value;

            monoBehaviourNetwork.Clean();

            monoBehaviourNetwork.Serialize_Create();

            if (monoBehaviourNetwork.MessagesStack.Count == 0)
            {
                continue;
            }

            for (int i = 0; i < monoBehaviourNetwork.MessagesStack.Count; i++)
            {
                Message message = monoBehaviourNetwork.MessagesStack[i];

                if (message.type == Messages.CreatePlayer)
                {
                    // Inserting at the front leaves players in reverse order of discovery.
                    playerMessages.Insert(0, message);
                }
                else if (message.type == Messages.ObjectSpawner_Create)
                {
                    // Each manager slot keeps only the last message of its type; a slot never
                    // filled stays null and is still inserted, which the receiver skips.
                    objectSpawnerCreate = message;
                }
                else if (message.type == Messages.BlockCreator_Create)
                {
                    blockCreatorCreate = message;
                }
                else if (message.type == Messages.CookingStandManager_Create)
                {
                    cookingStandCreate = message;
                }
                else if (message.type == Messages.PlantManagerCreate)
                {
                    plantManagerCreate = message;
                }
                else if (message.type == Messages.StorageManager_Create)
                {
                    storageManagerCreate = message;
                }
                else if (message.type == Messages.PlayerNetworkManager_Create)
                {
                    playerNetworkManagerCreate = message;
                }
                else
                {
                    worldMessages.Add(message);
                }
            }

            monoBehaviourNetwork.Clean();
        }

        // Insert the important messages into front of list
        worldMessages.Insert(0, playerNetworkManagerCreate);
        worldMessages.Insert(0, storageManagerCreate);
        worldMessages.Insert(0, plantManagerCreate);
        worldMessages.Insert(0, cookingStandCreate);
        worldMessages.Insert(0, objectSpawnerCreate);
        worldMessages.Insert(0, blockCreatorCreate);

        // Insert player messages into the front of lists
        worldMessages.InsertRange(0, playerMessages);

        // world guid
        worldMessages.Insert(0, new Message_WorlInfo(Messages.WorldGuid, SaveAndLoad.WorldGuid));

        return worldMessages;
    }

    /// <summary>
    /// Broadcasts the leaving events to the current scene, then loads through LoadSceneManager when
    /// this object has one, otherwise through Unity's SceneManager.
    /// </summary>
    private void LoadScene(string sceneName)
    {
        // The scene's objects hear that it is going, so the lists they fill are emptied.
        Helper.BroadCastToScene(SceneEvent.LoadingSceneStarted);
        Helper.BroadCastToScene(SceneEvent.SceneOne_Changing);
        Helper.BroadCastToScene(SceneEvent.OnLoading);
        Helper.BroadCastToScene(SceneEvent.Load);
        Helper.BroadCastToScene(SceneEvent.Game_Load);
        Helper.BroadCastToScene(SceneEvent.Save_Load_Create);

        if (loadSceneManager == null)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        }
        else
        {
            loadSceneManager.LoadScene(sceneName);
        }
    }

    /// <summary>
    /// Ignored while connected. The argument must split on ':' into exactly two parts, the second
    /// parsed as the host's numeric Steam id; a valid id starts a join and shows the connecting box
    /// with its timeout when the start menu is present.
    /// </summary>
    private void HandleConnectArgument(string argument)
    {
        if (IsConnectedToHost)
        {
            return;
        }

        string[] connect = argument.Split(':');

        // there should be only 2 items otherwise something is incorrectly setup
        if (connect.Length == 2)
        {
            // ulong.Parse throws for a second part that is not a plain number.
            CSteamID remoteHostID = new CSteamID(ulong.Parse(connect[1]));

            if (remoteHostID.IsValid())
            {
                TryToJoinGame(remoteHostID);

                StartMenuScreen menuScreen = FindObjectOfType<StartMenuScreen>();

                if (menuScreen != null && menuScreen.connectingBox != null)
                {
                    menuScreen.connectingBox.gameObject.SetActive(true);
                    menuScreen.connectingBox.StartConnectTimeoutTimer();
                }
            }
        }
    }

    // Callbacks
    private void SetupCallbacks()
    {
        OnP2PSessionRequestCallback = Callback<P2PSessionRequest_t>.Create(OnP2PSessionRequest);
        OnP2PSessionConnectFailCallback = Callback<P2PSessionConnectFail_t>.Create(OnP2PSessionConnectFail);
        OnFriendPresenceUpdateCallback = Callback<FriendRichPresenceUpdate_t>.Create(OnFriendPresenceUpdate);
        OnGameRichPresenceJoinRequestCallback = Callback<GameRichPresenceJoinRequested_t>.Create(OnGameRichPresenceJoinRequest);
        OnUserStatsRecievedCallback = Callback<UserStatsReceived_t>.Create(UserStatsRecieved);
    }

    /// <summary>
    /// Someone has initiated a connection, ask them to initiate a new session
    /// </summary>
    private void OnP2PSessionRequest(P2PSessionRequest_t callback)
    {
        SendP2P(callback.m_steamIDRemote, new Message(Messages.RequestNewInitiate), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Session);
    }

    /// <summary>
    /// A negative build id is ignored. Only a host answers, always sending the result with its game
    /// mode; on Success the id stays pending in connectingUsers for 20 seconds.
    /// </summary>
    private void OnSessionRequest(CSteamID remoteID, int appBuildID)
    {
        if (appBuildID < 0)
        {
            return;
        }

        if (IsHost)
        {
            InitiateResult result = CanUserJoinMe(remoteID, appBuildID);
            if (result == InitiateResult.Success)
            {
                connectingUsers.Add(remoteID);
                StartCoroutine(RemoveConnectingUser(remoteID, 20f));
            }

            SendP2P(remoteID, new Message_InitiateConnectionResult(Messages.InitiateResult, result, GameManager.GameMode), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Session);
        }
    }

    /// <summary>
    /// Used for host to accept incoming connections from remote users
    /// </summary>
    private void OnIncommingConnection(CSteamID remoteID, RGD_Settings_Character characterSettings)
    {
        if (IsHost)
        {
            // when the host initializes
            if (remoteID == HostID)
            {
                Helper.LogBuild("Dravelin_Network: OnIncommingConnection = Adding host (yourself) " + SteamFriends.GetPersonaName());
                AddPlayer(remoteID, characterSettings);
            }
            // accept an incoming remote users connection
            else
            {
                // Only a user whose join the host accepted (CanUserJoinMe) is added
                if (!connectingUsers.Contains(remoteID))
                {
                    return;
                }

                connectingUsers.Remove(remoteID);

                bool connected = SteamNetworking.AcceptP2PSessionWithUser(remoteID);

                if (connected)
                {
                    Helper.LogBuild("Dravelin_Network: OnIncommingConnection = Adding client " + SteamFriends.GetFriendPersonaName(remoteID));
                    AddPlayer(remoteID, characterSettings);
                }
            }
        }
    }

    /// <summary>
    /// A second add for the same id is only logged. The player is spawned at the bed respawn point;
    /// the host then tells every other player about it, the new player excluded.
    /// </summary>
    private void AddPlayer(CSteamID steamID, RGD_Settings_Character characterSettings)
    {
        if (remoteUsers.ContainsKey(steamID))
        {
            Helper.LogBuild("Dravelin_Network: AddPlayer(CSteamID, RGD_Settings_Character) = Could not add " + SteamFriends.GetFriendPersonaName(steamID) + " already exists in dictionary");
            return;
        }

        Helper.LogBuild("Dravelin_Network: AddPlayer(CSteamID, RGD_Settings_Character) = Adding " + SteamFriends.GetFriendPersonaName(steamID) + " to your game");

        Network_Player playerNetwork = Instantiate(playerPrefab, bedRespawnPoint.transform.position, Quaternion.identity);
        remoteUsers.Add(steamID, playerNetwork);
        playerNetwork.OnPlayerCreated(this, steamID, characterSettings);

        if (IsHost)
        {
            RPCExclude(new Message_Player_Create(
                Messages.CreatePlayer, 
                playerNetwork, 
                steamID, 
                characterSettings,
                false), 
                Target.Other, steamID, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game
            );
        }

        // Invoke event
        if (OnPlayerInitialized != null)
        {
            OnPlayerInitialized(playerNetwork);
        }

        // More than one entry means at least one other player is present.
        if (remoteUsers.Count > 1)
        {
            AchievementHandler.UnlockAchievement(AchievementType.ach_playwithfriend);
        }
    }

    /// <summary>
    /// Client side: builds a player announced by the host, using the host's indices so this copy
    /// matches the host's. A player reported dead is killed one second later.
    /// </summary>
    private void AddPlayer(Message_Player_Create msg)
    {
        if (remoteUsers.ContainsKey(msg.SteamID))
        {
            Helper.LogBuild("Dravelin_Network: AddPlayer(Message_Player_Create) = Could not add " + SteamFriends.GetFriendPersonaName(msg.SteamID) + " already exists in dictionary");
            return;
        }

        Helper.LogBuild("Dravelin_Network: AddPlayer(Message_Player_Create) = Adding " + SteamFriends.GetFriendPersonaName(msg.SteamID) + " to your game");

        Network_Player playerNetwork = Instantiate(playerPrefab, bedRespawnPoint.transform.position, Quaternion.identity);
        remoteUsers.Add(msg.SteamID, playerNetwork);
        playerNetwork.OnPlayerCreated(this, msg.SteamID, msg.characterSettings);

        playerNetwork.SetIndexRemotePlayer(msg.objectIndex, msg.behaviourIndex);

        // Invoke event
        if (OnPlayerInitialized != null)
        {
            OnPlayerInitialized(playerNetwork);
        }

        if (msg.dead)
        {
            StartCoroutine(KillLater(1f, playerNetwork));
        }

        if (remoteUsers.Count > 1)
        {
            AchievementHandler.UnlockAchievement(AchievementType.ach_playwithfriend);
        }
    }

    /// <summary>
    /// Kills the player after the delay through its PlayerScript.
    /// </summary>
    private IEnumerator KillLater(float timeDelay, Network_Player player)
    {
        yield return new WaitForSeconds(timeDelay);

        player.PlayerScript.Kill(true);
    }

    /// <summary>
    /// Called when something fails when attempting to open P2P connection
    /// </summary>
    private void OnP2PSessionConnectFail(P2PSessionConnectFail_t callback)
    {
        EP2PSessionError error = (EP2PSessionError)callback.m_eP2PSessionError;
        NetworkUI.Singleton.Console("P2PSessionFail Error | " + error);

        if (!IsHost)
        {
            return;
        }

        if (error == EP2PSessionError.k_EP2PSessionErrorTimeout)
        {
            if (IsHost)
            {
                Message_DisconnectNotify message = new Message_DisconnectNotify(Messages.Disconnect_Notify, callback.m_steamIDRemote, DisconnectReason.Timeout);
                RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Session);
            }

            OnDisconnect(callback.m_steamIDRemote, DisconnectReason.Timeout);
        }
    }

    /// <summary>
    /// Called when the steam friend presence is updated (e.g games playing ect)
    /// </summary>
    private void OnFriendPresenceUpdate(FriendRichPresenceUpdate_t callback)
    {
        if (OnFriendPresenceEvent != null)
        {
            OnFriendPresenceEvent(callback.m_steamIDFriend);
        }
    }

    /// <summary>
    /// A join request from Steam carries the same connect string as a launch argument and goes
    /// through the same parser.
    /// </summary>
    private void OnGameRichPresenceJoinRequest(GameRichPresenceJoinRequested_t callback)
    {
        if (callback.m_rgchConnect.Contains(CONNECT))
        {
            HandleConnectArgument(callback.m_rgchConnect);
        }
    }

    /// <summary>
    /// Records whether stats arrived with an OK result, then initializes achievements.
    /// </summary>
    private void UserStatsRecieved(UserStatsReceived_t callback)
    {
        AchievementHandler.UserStatsRecieved = callback.m_eResult == EResult.k_EResultOK;
        AchievementHandler.Initialize();
    }

    /// <summary>
    /// Called when host or client leaves game or connection times out
    /// </summary>
    private void OnDisconnect(CSteamID remoteID, DisconnectReason disconnectReason)
    {
        if (!remoteID.IsValid())
        {
            return;
        }

        if (OnDisconnectEvent != null)
        {
            OnDisconnectEvent(remoteID, disconnectReason);
        }

        if (remoteID == hostID)
        {
            LeaveGame(DisconnectReason.HostDisconnected, SceneName.Lobby);
            return;
        }

        if (remoteUsers.ContainsKey(remoteID))
        {
            RemovePlayer(remoteID);
            NetworkUI.Singleton.Console(SteamFriends.GetFriendPersonaName(remoteID) + " has disconnected");
            SteamNetworking.CloseP2PSessionWithUser(remoteID);
        }
    }

    /// <summary>
    /// Make sure all connections are closed before disconnecting
    /// </summary>
    private IEnumerator Disconnect(DisconnectReason reason, SceneName sceneName, float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);

        foreach (KeyValuePair<CSteamID, Network_Player> pair in remoteUsers)
        {
            SteamNetworking.CloseP2PSessionWithUser(pair.Key);
        }

        remoteUsers.Clear();

        isHost = false;

        connectedToHost = false;
        hostID = new CSteamID(0);

        if (sceneName == SceneName.Exit)
        {
            Application.Quit();
        }
        else if (sceneName != SceneName.Current)
        {
            string sceneString = sceneName == SceneName.Lobby ? lobbySceneName : gameSceneName;
            LoadScene(sceneString);
        }
    }

    /// <summary>
    /// Remove remote user from game world
    /// </summary>
    private void RemovePlayer(CSteamID id)
    {
        if (remoteUsers.ContainsKey(id))
        {
            NetworkUI.Singleton.Console(SteamFriends.GetFriendPersonaName(id) + " has disconnected");
            Network_Player playerNetwork = remoteUsers[id];
            Destroy(playerNetwork.gameObject);
            remoteUsers.Remove(id);
        }
    }

    /// <summary>
    /// Expires a pending join after the delay, so a client whose PlayerJoined arrives later is not
    /// added.
    /// </summary>
    private IEnumerator RemoveConnectingUser(CSteamID id, float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);

        if (connectingUsers.Contains(id))
        {
            connectingUsers.Remove(id);
        }
    }


}
