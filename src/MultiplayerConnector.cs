/*
 * Runs two-player Photon matchmaking as a Unity component that polls its progress every frame.
 * Update first gates on a once-per-second network check, then steps the inner RoomSearchState loop
 * (RunMatchmaking), then the outer MatchMakingState flow; PUN callbacks only set states that the
 * next Update acts on. The inner loop alternates between creating a rank-tagged room and joining
 * one through an SQL lobby filter whose rank window widens over time. Once a room holds two
 * players, HandleJoinedRoom reads the other player's custom properties, collects both decks for
 * asset loading, logs one tracking event, closes the room and loads the battle level.
 * Cancellation, focus loss and connection errors disconnect and log a failed outcome.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using MatchmakingProperties = ExitGames.Client.Photon.Hashtable;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

namespace PrivoTro.DragonFire {

    public class MultiplayerConnector : MonoBehaviour 
    {
        /// <summary>
        /// PlayerPrefs key holding the region setting used last time, so Reset can tell when
        /// PVPConfigs.RegionSetting has changed.
        /// </summary>
        private const string RegionPickSetting = "RegionPickSetting";
        /// <summary>
        /// Part of matchmakingVersion, which is passed to ConnectUsingSettings as the game version;
        /// PUN keeps clients with different version strings apart.
        /// </summary>
        private const int PvPDataVersion = 10;

        public static string matchmakingVersion;
        public static string regionInfo;

        /// <summary>
        /// When non-empty, AttemptJoiningRoom joins this room by name and CreateOwnRoom makes it
        /// hidden from the lobby, so only clients that know the name can meet there.
        /// </summary>
        public static string preSelecetedRoomName = string.Empty;
        /// <summary>
        /// When non-empty, the master client uses this level instead of a random entry from
        /// PVPConfigs.PVPLevels.
        /// </summary>
        public static string preSelectedLevel = string.Empty;
        public static string username = "none";

        /// <summary>
        /// The integer value is sent as the "outcome" field of the tracking event.
        /// </summary>
        private enum MatchMakingResult
        {
            FailedPhotonConnection = -1,
            Failed = 0,
            Success = 1
        }

        /// <summary>
        /// Outer flow advanced by Update; the waiting states are left only when a PUN callback
        /// calls SetState.
        /// </summary>
        public enum MatchMakingState
        {
            Disconnected = 0,
            ConnectingToMaster = 1,
            ConnectedToMaster = 2,
            JoiningLobby = 3,
            JoinedLobby = 4,
            RunRoomSearch = 5,
            JoinedOwnRoom = 6,
            JoinedGuestRoom = 7,
            MatchFound = 8,
            Canceled = 9
        }

        /// <summary>
        /// Inner search loop stepped by RunMatchmaking. WaitForPhotonResponse has no case there and
        /// holds until OnRoomJoinFailed or SetState moves it on.
        /// </summary>
        public enum RoomSearchState
        {
            Stop = 0,
            WaitForPhotonResponse = 1,
            Run = 2,
            CreateRoom = 3,
            CreatingRoom = 4,
            InOwnRoom = 5,
            JoinRoom = 6,
            JoinRoomFailed = 7,
            RoomLeft = 8
        }

        /// <summary>
        /// An SQL lobby lets JoinRandomRoom filter rooms on the "C0" property that CreateOwnRoom
        /// exposes.
        /// </summary>
        private TypedLobby lobby = new TypedLobby("dfLobby", LobbyType.SqlLobby);
        /// <summary>
        /// -1 means no join attempt has been made in this connection; the first JoinRoom step
        /// raises it to 0, an exact-rank match.
        /// </summary>
        private int roomRankDeviation = -1;
        private int myRank { get { return OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data.rank; } }
        private int maxRank { get { return 50; } }

        /// <summary>
        /// Session statistics reported by TrackMatchmaking; cleared only when Reset gets true.
        /// </summary>
        private TimeSpan connectionTime;
        private TimeSpan matchMakingTime;
        private DateTime matchMakingStartTime;
        private int totalJoinRoomCount;
        private int totalCreateRoomCount;
        private bool levelLoadStarted;
        /// <summary>
        /// Whole second of Time.fixedTime at the last network check, used to run that check at most
        /// once per second.
        /// </summary>
        private uint previousTick;
        /// <summary>
        /// Once set, IsConnectionPossible returns false and Update does nothing until Reset clears
        /// it.
        /// </summary>
        private bool connectionError;
        /// <summary>
        /// resetTrackingValues false keeps the timing and request counts, so a restart within one
        /// session still reports totals for the whole session. Example: BuildStream 7, pool 2,
        /// bundle version 15 and four levels in a release build give "7.2.15.10.4.L".
        /// </summary>
        private void Reset(bool resetTrackingValues)
        {
            if (resetTrackingValues)
            {
                this.connectionTime = new TimeSpan();
                this.matchMakingTime = new TimeSpan();
                this.matchMakingStartTime = new DateTime();
                this.totalJoinRoomCount = 0;
                this.totalCreateRoomCount = 0;
                this.matchMakingEventLogged = false;
            }
            connectionError = false;
            this.levelLoadStarted = false;
            string buildType = AutoBuilderVersion.IsDistributionBuild && !AutoBuilderVersion.EnableCheats ? "L" : "D";
            matchmakingVersion = AutoBuilderVersion.BuildStream + "." +
                                 PVPConfigs.MatchMakingPool + "." +
                                 OnlineConfiguration.assetBundleVersion + "." +
                                 MultiplayerConnector.PvPDataVersion + "." +
                                 PVPConfigs.PVPLevels.Length + "." +
                                 buildType;

            // After the region setting changes, the stored best-region pick is set back to none so
            // it is not reused.
            if (PlayerPrefs.HasKey(RegionPickSetting) && PlayerPrefs.GetInt(RegionPickSetting) != PVPConfigs.RegionSetting)
            {
                PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.none);
            }

            PlayerPrefs.SetInt(RegionPickSetting, PVPConfigs.RegionSetting);
            // -1 selects best-region hosting; any other value is cast directly to a
            // CloudRegionCode.
            if (PVPConfigs.RegionSetting == -1)
            {
                PhotonNetwork.PhotonServerSettings.HostType = ServerSettings.HostingOption.BestRegion;
                regionInfo = "Best Region: " + PhotonHandler.BestRegionCodeInPreferences;
            }
            else
            {
                PhotonNetwork.PhotonServerSettings.HostType = ServerSettings.HostingOption.PhotonCloud;
                PhotonNetwork.PhotonServerSettings.PreferredRegion = (CloudRegionCode)PVPConfigs.RegionSetting;
                regionInfo = "Server: " + PhotonNetwork.PhotonServerSettings.PreferredRegion;
            }
        }
        // Use this for initialization
        void Start() 
        {
            // Resets tracking, builds the version string and applies the region before Update can
            // connect.
            Reset(true);
            // Seeded with whole seconds since startup; drives both the create-or-join roll and the
            // random level choice.
            rand = new System.Random((int)Time.realtimeSinceStartup);

			Messenger.AddListener("MatchMakingCanceled", CancelMatchmaking);

            // The lobby is joined explicitly from Update's ConnectedToMaster step, because the SQL
            // lobby must be named.
            PhotonNetwork.autoJoinLobby = false; // we join randomly. always.

            Debug.Log("Current sendRate: " + PhotonNetwork.sendRate);
            Debug.Log("Current sendRateOnSerialize: " + PhotonNetwork.sendRateOnSerialize);

            if (PhotonNetwork.room == null) 
            {
				PhotonNetwork.autoCleanUpPlayerObjects = false;
            } 

            if (!UnityEngine.Debug.isDebugBuild)
            {
                PhotonNetwork.networkingPeer.DebugOut = ExitGames.Client.Photon.DebugLevel.OFF;
            }

            // Clears properties from an earlier match, since HandleJoinedRoom waits for every
            // player, the local one included, to carry "meta".
            PhotonNetwork.player.CustomProperties = new MatchmakingProperties();
            // Dropping any live connection makes Update's Disconnected case start a fresh one with
            // the new version and region.
            if (PhotonNetwork.connected) 
            {
				PhotonNetwork.Disconnect();
            }

            CustomTypes.Register();
            SetState(MatchMakingState.Disconnected);
        }

        private void OnDestroy()
        {
			Messenger.RemoveListener("MatchMakingCanceled", CancelMatchmaking);
        }

        [SerializeField]
        private MatchMakingState state = MatchMakingState.Disconnected;

        [SerializeField]
        private RoomSearchState roomSearchState = RoomSearchState.Run;

		/// <summary>
		/// Broadcasts each change to listeners. Entering RunRoomSearch restarts the inner loop at
		/// Run; entering Disconnected stops it. Other states leave roomSearchState untouched.
		/// </summary>
		private void SetState(MatchMakingState newState)
		{
			state = newState;
			Messenger<MatchMakingState>.Broadcast("MatchMakingStatusChanged", newState);

			if (state == MatchMakingState.RunRoomSearch)
			{
				roomSearchState = RoomSearchState.Run;
			}
			if (state == MatchMakingState.Disconnected)
			{
				roomSearchState = RoomSearchState.Stop;
			}
		}

        /// <summary>
        /// Losing focus disconnects and parks in Canceled, which Update never leaves. Regaining
        /// focus resets, keeping tracking totals, and returns to Disconnected so Update reconnects.
        /// </summary>
        public void OnApplicationFocus(bool focusStatus)
        {
            if (!focusStatus)
            {
                if (PhotonNetwork.connected)
                {
                    PhotonNetwork.Disconnect();
                }
                SetState(MatchMakingState.Canceled);
            }
            else
            {
                Reset(false);
                SetState(MatchMakingState.Disconnected);
            }
        }

        /// <summary>
        /// RunMatchmaking runs before the outer switch, so a roomSearchState set by SetState here
        /// is first acted on in the next frame.
        /// </summary>
        void Update()
        {
            if (!IsConnectionPossible())
            {
                return;
            }
            RunMatchmaking();

            switch (this.state) 
            {
                case MatchMakingState.Disconnected:
                    if (!PhotonNetwork.connected || PhotonNetwork.connectionState == ConnectionState.Disconnected) 
                    {
                        // Restarts rank widening from an exact match for each new connection.
                        roomRankDeviation = -1;
                        // Start of the session clock that connectionTime and matchMakingTime are
                        // measured from.
                        this.matchMakingStartTime = DateTime.Now;
                        PhotonNetwork.ConnectUsingSettings(matchmakingVersion);
                        SetState(MatchMakingState.ConnectingToMaster);
                    }
                    break;

                case MatchMakingState.ConnectingToMaster:
                    break;

                case MatchMakingState.ConnectedToMaster:
                    Debug.Log("OnConnectedToMaster() was called by PUN. Now joining SQL lobby.");
                    PhotonNetwork.JoinLobby(lobby);
                    SetState(MatchMakingState.JoiningLobby);
                    break;

                case MatchMakingState.JoiningLobby:
                    break;

                // Moving to RunRoomSearch sets the inner loop to Run, which starts the search.
                case MatchMakingState.JoinedLobby:
                    SetState(MatchMakingState.RunRoomSearch);
                    break;

                case MatchMakingState.RunRoomSearch:
                    break;

                // Host and guest both wait for the second player; two is the MaxPlayers set for
                // every room made here.
                case MatchMakingState.JoinedOwnRoom:
                case MatchMakingState.JoinedGuestRoom:
                    if (PhotonNetwork.inRoom && PhotonNetwork.room.PlayerCount == 2)
                    {
                        // Stopping the inner loop keeps its leave-room and retry timers from
                        // acting on a filled room.
                        roomSearchState = RoomSearchState.Stop;
                        matchMakingTime = System.DateTime.Now.Subtract(matchMakingStartTime);
                        Debug.Log("Matchmaking time: " + matchMakingTime.TotalSeconds);
                        SetState(MatchMakingState.MatchFound);
                    }
                    break;

                // HandleJoinedRoom is called every frame while both players are present; it starts
                // the level load only once, after both have published "meta". If the opponent
                // leaves, this state stays put and does nothing.
                case MatchMakingState.MatchFound:
                    if (PhotonNetwork.inRoom && PhotonNetwork.room.PlayerCount == 2) 
                    {
                        HandleJoinedRoom();
                    }
                    break;

                case MatchMakingState.Canceled:
                    break;
            }
        }

        private System.Random rand;
        /// <summary>
        /// Seconds since the last join attempt or since entering the own room; compared with
        /// WaitInRoomTime and MinTimeBetweenConnectionAtemps.
        /// </summary>
        double roomSearchTimer = 0.0f;
        /// <summary>
        /// Join attempts at the current rank deviation; reset at every Run step.
        /// </summary>
        int roomConnectAttempts = 0;
        /// <summary>
        /// Rooms created in a row without choosing to join; caps repeated create choices.
        /// </summary>
        int createRoomCounter = 0;
        /// <summary>
        /// Seconds spent in the current join phase; compared with MaxTimeForRoomJoin.
        /// </summary>
        float joinRoomTimer = 0.0f;

        /// <summary>
        /// The SQL bounds are exclusive, so rooms within rankDeviation of the own rank match.
        /// Example: rank 10 and deviation 2 give "C0 &gt; 7 AND C0 &lt; 13", matching ranks 8 to
        /// 12; deviation 0 matches only 10.
        /// </summary>
        private void AttemptJoiningRoom(int rankDeviation)
        {
            Debug.Log("Joining a room: rank deviation: " + rankDeviation);
            string sqlQuery = string.Empty;

            if (PVPConfigs.EnableRankedMatchMaking) 
            {
                int rankRange = (myRank - 1) - rankDeviation;
                int rankRange2 = (myRank + 1) + rankDeviation;
                sqlQuery = "C0 > " + (rankRange) + " AND C0 < " + (rankRange2);
            }

            // A named room is joined directly and the rank filter is not used.
            if (preSelecetedRoomName == string.Empty)
            {
                PhotonNetwork.JoinRandomRoom(null, 2, MatchmakingMode.FillRoom, lobby, sqlQuery, null);
            }
            else
            {
                PhotonNetwork.JoinRoom(preSelecetedRoomName);
            }
            totalJoinRoomCount++;
        }

        private void CreateOwnRoom()
        {
            string createdRoomName = preSelecetedRoomName != string.Empty ? preSelecetedRoomName : string.Empty;
            // A named room is hidden from the lobby, so random joins do not pick it up.
            RoomOptions ro = new RoomOptions() { IsOpen = true, IsVisible = preSelecetedRoomName == string.Empty, MaxPlayers = 2 };

            // Stores the creator's rank as "C0" and exposes it to the lobby, which the SQL filter
            // in AttemptJoiningRoom compares against.
            if (PVPConfigs.EnableRankedMatchMaking) 
            {
				ro.CustomRoomProperties = new MatchmakingProperties() { { "C0", myRank } };
				ro.CustomRoomPropertiesForLobby = new string[] { "C0" };
            }

            PhotonNetwork.CreateRoom(createdRoomName, ro, lobby);
            totalCreateRoomCount++;
        }

        float createRoomTimer = 0.0f;

        /// <summary>
        /// First pass copies the opponent's identity, rank and stars into battleData and reads the
        /// level from the master client's "level" property, defaulting to "MultiplayerLevel".
        /// metaExist turns false if any player has not yet published "meta"; the call then does
        /// nothing further and is retried next frame.
        /// </summary>
        private void HandleJoinedRoom()
        {
            bool metaExist = true;
            string level = "MultiplayerLevel";
            foreach (PhotonPlayer player in PhotonNetwork.playerList) 
            {
                if (!player.CustomProperties.ContainsKey("meta"))
                {
                    metaExist = false;
                }

                if (player.IsMasterClient) 
                {
                    if (player.CustomProperties.ContainsKey("level"))
                    {
                        level = player.CustomProperties["level"] as string;
                    }
                }
                 
                if (!player.IsLocal) 
                {
                    OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.battleData.opponenProfileId = player.CustomProperties["profileId"] as string;
                    System.Object playerId = player.CustomProperties["playerId"];
                    // OnJoinedRoom stores playerId as a long, so it is unboxed as long before
                    // narrowing to uint; a missing value gives 0.
                    OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.battleData.opponentPlayerId = playerId == null ? 0 : (uint)(long)playerId;
                    int opponentRank = -1;
                    if (player.CustomProperties.ContainsKey("rank"))
                    {
                        opponentRank = (int)player.CustomProperties["rank"];
                    }
                    OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.battleData.opponentPlayerRank = opponentRank;
                    if (player.CustomProperties.ContainsKey("stars"))
                    {
                        OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.battleData.opponentPlayerStars = (int)player.CustomProperties["stars"];
                    }
                }
            }

            if (metaExist && !levelLoadStarted) // 2 nd condition to ensure we only call this code path once.
            {
                // Second pass gathers the card ids of both decks plus the opponent's hero weapon
                // power card for asset loading. With two players, mp ends up holding the
                // opponent's meta data.
                HashSet<int> additionalCards = new HashSet<int>();
                MetaPlayer mp = new MetaPlayer();
                int playerRank = -1;
                foreach (PhotonPlayer player in PhotonNetwork.playerList) 
                {
                    List<Card> deck;
                    if (!player.IsLocal) 
                    {
                        string metaData = player.CustomProperties["meta"] as string;
                        mp.FromJSON(metaData);
                        deck = mp.Deck;
                        Card weaponBasePowerCard = mp.GetHeroWeaponPowerCard();
                        if (weaponBasePowerCard != null)
                        {
                            additionalCards.Add(weaponBasePowerCard.config.Id);
                        }
                        string version = "unknown";
                        if (player.CustomProperties.ContainsKey("version"))
                        {
                            version = player.CustomProperties["version"] as string;
                        }

                        if (player.CustomProperties.ContainsKey("rank"))
                        {
                            playerRank = (int)player.CustomProperties["rank"];
                        }

                        // "unknown" is used when the opponent sent no version, which shows the
                        // warning on non-distribution builds as well.
                        BattleMenuState.ShowVersionWarning = !AutoBuilderVersion.IsDistributionBuild && AutoBuilderVersion.BuildVersion != version;
                    } else {
                        deck = ClientMetaGame.MetaPlayer.Deck;
                    }

                    int[] opponentCards = deck.Select(c => c.config.Id).ToArray();
                    Debug.Log("Player " + player + " cards are [" + string.Join(",", opponentCards.Select(x => x.ToString()).ToArray()) + "]");
                    foreach (int opponentCard in opponentCards) 
                    {
                        additionalCards.Add(opponentCard);
                    }
                }
                TrackMatchmaking(MatchMakingResult.Success, PhotonNetwork.room.Name, myRank, playerRank);
                AssetBundleLoader.SetAdditionalCards(additionalCards);
                AssetBundleLoader.SetAdditionalAssetsFromMetaPlayer(mp);
                // Closing and hiding the room keeps it out of later searches once the battle
                // starts.
                PhotonNetwork.room.IsOpen = false;
                PhotonNetwork.room.IsVisible = false;
                LevelLoader.gameSettings.Mode = GameMode.MultiPlayer;
                LevelLoader.LoadBattleLevel(level, null);
                levelLoadStarted = true; // this method can happen many times. we wan to lauch battle only once.
            }
        }

		/// <summary>
		/// Reached from the "MatchMakingCanceled" message or through ConnectionLost. The outcome is
		/// FailedPhotonConnection after a connection error and Failed otherwise; TrackMatchmaking
		/// skips both if the success event was already logged.
		/// </summary>
		private void CancelMatchmaking()
		{
			SetState(MatchMakingState.Canceled);
			roomSearchState = RoomSearchState.Stop;
			if (PhotonNetwork.connected)
			{
				PhotonNetwork.Disconnect();
			}
            matchMakingTime = System.DateTime.Now.Subtract(matchMakingStartTime);
            if (connectionError) 
            {
                TrackMatchmaking(MatchMakingResult.FailedPhotonConnection, string.Empty, this.myRank, -1);
            } else 
            {
                TrackMatchmaking(MatchMakingResult.Failed, string.Empty, this.myRank, -1);
            }
			MenuManager.instance.GetTopmostState().Pop();
		}

        /// <summary>
        /// PUN also calls this after leaving a room. Update then rejoins the lobby and restarts the
        /// search without resetting roomRankDeviation, so widening continues.
        /// </summary>
        public virtual void OnConnectedToMaster()
        {
            if (PhotonNetwork.networkingPeer.AvailableRegions != null) 
            {
                Debug.LogWarning("List of available regions counts " + PhotonNetwork.networkingPeer.AvailableRegions.Count + ". First: " + PhotonNetwork.networkingPeer.AvailableRegions[0] + " \t Current Region: " + PhotonNetwork.networkingPeer.CloudRegion);
            }
            SetState(MatchMakingState.ConnectedToMaster);
        }

        public virtual void OnJoinedLobby()
        {
            Debug.Log("OnJoinedLobby() was called by PUN. Now this client is connected and could join a room. Calling: PhotonNetwork.JoinRandomRoom();");
            Debug.Log("Lobby is: " + PhotonNetwork.lobby.Name + " type " + PhotonNetwork.lobby.Type);
            SetState(MatchMakingState.JoinedLobby);
            // Recorded only once per session; it stays zero until first set and is cleared again
            // only by Reset(true).
            if (connectionTime.TotalSeconds == 0) 
            {
                connectionTime = System.DateTime.Now.Subtract(matchMakingStartTime);
            }
            Debug.Log("Master connection time: " + connectionTime.TotalSeconds);
        }

        /// <summary>
        /// All three failure callbacks funnel into OnRoomJoinFailed, so a failed create is retried
        /// like a failed join.
        /// </summary>
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            Debug.Log("Failed: " + string.Join(",", codeAndMsg.ToList().Select(x => x.ToString()).ToArray()));
            Debug.Log("OnPhotonJoinRoomFailed() was called by PUN. No room available, so we create one.");
            OnRoomJoinFailed();
        }

        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            Debug.Log("Failed: " + string.Join(",", codeAndMsg.ToList().Select(x => x.ToString()).ToArray()));
            Debug.Log("OnPhotonRandomJoinFailed() was called by PUN. No random room available, so we create one.");
            OnRoomJoinFailed();
        }

        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            Debug.Log("Failed: " + string.Join(",", codeAndMsg.ToList().Select(x => x.ToString()).ToArray()));
            Debug.Log("OnPhotonCreateRoomFailed() was called by PUN.");
            OnRoomJoinFailed();
        }

        public virtual void OnCreatedRoom()
        {
            Debug.Log("ROOM CREATED!");
        }

        /// <summary>
        /// Failures arriving after the search stopped, such as after cancel or a found match, are
        /// ignored.
        /// </summary>
        private void OnRoomJoinFailed()
        {
            if (roomSearchState != RoomSearchState.Stop) 
            {
                roomSearchState = RoomSearchState.JoinRoomFailed;
            }
        }

        /// <summary>
        /// Sets Disconnected, but connectionError blocks Update, so no reconnect happens; the
        /// popup's buttons call ConnectionLost, which cancels with the FailedPhotonConnection
        /// outcome.
        /// </summary>
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            Debug.LogWarning("Cause: " + cause);
            SetState(MatchMakingState.Disconnected);
            connectionError = true;
            UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_PVP_ERR_MATCHMAKING", true, "DF_COMMON_OK", ConnectionLost, ConnectionLost));
        }

        /// <summary>
        /// Publishes the properties HandleJoinedRoom reads on the other client; only the master
        /// client adds "level", so both sides load the same one. Being master client decides
        /// between the own-room and guest-room states.
        /// </summary>
        public void OnJoinedRoom()
        {
            Debug.Log("OnJoinedRoom() called by PUN. Now this client is in a room. From here on, your game would be running. For reference, all callbacks are listed in enum: PhotonNetworkingMessage");
            ClientMetaPlayer mp = ClientMetaGame.MetaPlayer;
            MatchmakingProperties props = new MatchmakingProperties();
            props.Add("meta", mp.ToJSONString());
            props.Add("name", username);
            props.Add("version", AutoBuilderVersion.BuildVersion);
            props.Add("profileId", OnlineConfiguration.vallaraProfileId);
            props.Add("playerId", (long)OnlineConfiguration.playerId);
            props.Add("rank", myRank);
            props.Add("stars", OnDemandSingletonMonoBehaviour<PVP>.Instance.player.data.stars);
            if (PhotonNetwork.isMasterClient)
            {
                props.Add("level", GetRandomMultiplayerLevel());
            }
            PhotonNetwork.player.SetCustomProperties(props, null, false);
            SetState(PhotonNetwork.isMasterClient ? MatchMakingState.JoinedOwnRoom : MatchMakingState.JoinedGuestRoom);
        }

        /// <summary>
        /// rand.Next(Length) returns an index from 0 to Length - 1.
        /// </summary>
        private string GetRandomMultiplayerLevel()
        {
            if (preSelectedLevel != string.Empty) 
            {
                return preSelectedLevel;
            }
            int levelIndex = rand.Next(PVPConfigs.PVPLevels.Length);
            return PVPConfigs.PVPLevels[levelIndex];
        }

        /// <summary>
        /// Both timers advance every frame unless the loop is stopped, including while waiting for
        /// a Photon response.
        /// </summary>
        private void RunMatchmaking()
        {
            if (roomSearchState == RoomSearchState.Stop) 
            {
                return;
            }

            roomSearchTimer += Time.deltaTime;
            joinRoomTimer += Time.deltaTime;

            switch(roomSearchState) 
            {
                case RoomSearchState.Run:
                    roomConnectAttempts = 0;
                    // Rolls 0 to 99, so with OpenOrJoinPercentage 30 the values 0 to 30 (31 of
                    // 100) choose creating a room, as long as fewer than
                    // MaxContinousCreateRoomRequests rooms were created in a row. Reaching
                    // MaxRankDeviation forces creation. Otherwise a join phase starts with a fresh
                    // timer and the create counter cleared.
                    if ((rand.Next(0, 100) <= PVPConfigs.OpenOrJoinPercentage && createRoomCounter < PVPConfigs.MaxContinousCreateRoomRequests) || roomRankDeviation == PVPConfigs.MaxRankDeviation)
                    {
                        roomSearchState = RoomSearchState.CreateRoom;
                    }
                    else 
                    {
                        joinRoomTimer = 0.0f;
                        createRoomCounter = 0;
                        roomSearchState = RoomSearchState.JoinRoom;
                    }
                    break;

                case RoomSearchState.CreateRoom:
                    CreateOwnRoom();
                    roomSearchState = RoomSearchState.CreatingRoom;
                    createRoomTimer = 0.0f;
                    break;

                // Being in a room marks success. With WaitForRoomCreated above zero, a missing
                // response past that time disconnects and restarts from Disconnected with tracking
                // kept; zero waits indefinitely.
                case RoomSearchState.CreatingRoom:
                    if (PhotonNetwork.inRoom) 
                    {
                        createRoomCounter++;
                        roomSearchTimer = 0.0f;
                        roomSearchState = RoomSearchState.InOwnRoom;
                    }
                    else if (PVPConfigs.WaitForRoomCreated > 0.0f) 
                    {
                        createRoomTimer += Time.deltaTime;
                        if (createRoomTimer > PVPConfigs.WaitForRoomCreated) 
                        {
                            Debug.LogWarning("Create room, no response after: " + createRoomTimer + " seconds. Restart matchmaking.");
                            if (PhotonNetwork.connected) 
                            {
                                PhotonNetwork.Disconnect();
                            }
                            Reset(false);
                            SetState(MatchMakingState.Disconnected);
                        }
                    }
                    break;

                case RoomSearchState.InOwnRoom:
                    // After WaitInRoomTime without a second player, leaves the room to search
                    // again through OnConnectedToMaster. At MaxRankDeviation, or with
                    // WaitInRoomTime 0, the client stays and waits.
                    if (PVPConfigs.WaitInRoomTime != 0.0f && (roomRankDeviation < PVPConfigs.MaxRankDeviation) && roomSearchTimer > PVPConfigs.WaitInRoomTime) 
                    {
                        PhotonNetwork.LeaveRoom();
                        roomSearchState = RoomSearchState.WaitForPhotonResponse;
                    }
                    break;

                case RoomSearchState.JoinRoom:
                    // Past MaxTimeForRoomJoin the loop goes back to Run for a new create-or-join
                    // roll.
                    if (joinRoomTimer > PVPConfigs.MaxTimeForRoomJoin) 
                    {
                        SetState(MatchMakingState.RunRoomSearch);
                        break;
                    }
                    
                    // The first attempt of a phase goes out at once; retries wait
                    // MinTimeBetweenConnectionAtemps. Deviation grows only on a phase's first
                    // attempt, capped at MaxRankDeviation: -1 becomes 0, then 1 in the next join
                    // phase.
                    if (roomConnectAttempts == 0 || roomSearchTimer > PVPConfigs.MinTimeBetweenConnectionAtemps) 
                    {
                        if (roomRankDeviation < PVPConfigs.MaxRankDeviation && roomConnectAttempts == 0) 
                        {
                            roomRankDeviation++;
                        }
                        roomSearchTimer = 0.0f;
                        roomSearchState = RoomSearchState.WaitForPhotonResponse;
                        roomConnectAttempts++;
                        AttemptJoiningRoom(roomRankDeviation);
                    }
                    break;

                case RoomSearchState.JoinRoomFailed:
                    // Retries at the same deviation until ReconnectAttemptsPerRank attempts are
                    // used, then returns to Run, which clears the count so the next join phase
                    // widens the range.
                    if (roomConnectAttempts < PVPConfigs.ReconnectAttemptsPerRank) 
                    {
                        roomSearchState = RoomSearchState.JoinRoom;
                    }
                    else 
                    {
                        SetState(MatchMakingState.RunRoomSearch);
                    }
                    break;
            }
        }

        /// <summary>
        /// Limits tracking to one event per session; cleared only by Reset(true).
        /// </summary>
        private bool matchMakingEventLogged;

        /// <summary>
        /// A deviation of -1, meaning no join attempt was made, is reported as 0.
        /// </summary>
        private void TrackMatchmaking(MatchMakingResult status, string matchID = "", int ownRank = -1, int opponentRank = -1)
        {
            if (!matchMakingEventLogged)
            {
                Dictionary<string, object> eventParams = new Dictionary<string, object>();
                eventParams.Add("matchID", matchID);
                eventParams.Add("outcome", ((int)status).ToString());
                eventParams.Add("playerRank", ownRank);
                eventParams.Add("opponentRank", opponentRank);
                eventParams.Add("rankDeviation", roomRankDeviation != -1 ? roomRankDeviation : 0);
                eventParams.Add("totalJoinRoomCount", totalJoinRoomCount);
                eventParams.Add("totalCreateRoomCount", totalCreateRoomCount);
                eventParams.Add("masterClient", PhotonNetwork.isMasterClient ? 1 : 0);
                eventParams.Add("duration", (float)matchMakingTime.TotalSeconds);
                eventParams.Add("connectToMaster", (float)connectionTime.TotalSeconds);
                eventParams.Add("region", PhotonNetwork.networkingPeer.CloudRegion.ToString());
                OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogCustomEvent("custom.game.matchmaking", eventParams);
                matchMakingEventLogged = true;
            }
        }

        /// <summary>
        /// Checks the network only when the whole second of fixedTime changes. Once it fails,
        /// connectionError keeps returning false until Reset runs.
        /// </summary>
        private bool IsConnectionPossible()
        {
            if (connectionError) 
            {
                return false;
            }
            uint unixTime = (uint)Time.fixedTime;
            if (unixTime != previousTick)
            {
                previousTick = unixTime;
                if (!OnDemandSingletonMonoBehaviour<Online>.Instance.CheckNetworkConnection() && !connectionError) 
                {
                    SetState(MatchMakingState.Canceled);
                    if (PhotonNetwork.connected)
                    {
                        PhotonNetwork.Disconnect();
                    }
                    connectionError = true;
                    UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_UNABLE_TO_CONNECT", false, "DF_COMMON_OK", ConnectionLost, null));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Popup callback: closes the error popup if it is topmost, then CancelMatchmaking pops the
        /// next topmost state.
        /// </summary>
        private void ConnectionLost(ErrorScenePopup popup)
        {
            var topState = MenuManager.instance.GetTopmostState();
            if (topState != null && topState.sceneName == "ErrorScenePopup")
            {
                topState.Pop();
            }
            CancelMatchmaking();
        }
    }
}
