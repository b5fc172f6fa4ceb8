/*
 * Keeps a networked unit in step between peers: the owning peer packs its unit's state each fixed
 * step and streams it, and every other peer runs a local copy that it checks against that stream.
 * The proxy records its own state and XZ position into two ring buffers each fixed step; when a
 * snapshot arrives, it searches them for a match near the snapshot's timestamp. On a mismatch it
 * overwrites only the wrong fields, then re-simulates up to ten fixed steps to catch up to the
 * present. Damage is reported to all peers by RPC, and each peer pairs its own reports with the
 * others' reports, resolving unpaired remote damage once it is outdated.
 */
namespace PrivoTro.DragonFire {
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Acts as its own validator for both history buffers. Each CheckUnitHistory overload also
    /// leaves its result in a flag field that ResetUnitState reads afterwards.
    /// </summary>
    public class NetworkUnitHandler : UnitHandler, IHistoryValidation<Vector2>, IHistoryValidation<NetworkUnitUtil.UnitHistory>
    {
        /// <summary>
        /// Scratch entries reused for every history write. Entry is a struct, so Add stores a copy
        /// and the scratch value can be refilled safely.
        /// </summary>
        private HistoryList<Vector2>.Entry posHistoryTmp = default(HistoryList<Vector2>.Entry);
        private HistoryList<NetworkUnitUtil.UnitHistory>.Entry historyTmp = default(HistoryList<NetworkUnitUtil.UnitHistory>.Entry);
        /// <summary>
        /// Timestamp of the newest snapshot passed to VerifyPrediction. -1 means none yet, and
        /// older snapshots are then ignored.
        /// </summary>
        private double lastCheckedTimeStamp = -1;
        private const int maxPredictionUpdates = 10;
        /// <summary>
        /// A proxy keeps simulating until its last message is older than the connection-lost
        /// threshold plus 0.2 seconds.
        /// </summary>
        private double maxPredictionTime = PVPConfigs.PVPConnectionLostTimeThreshold + 0.2f;
        private double lastMessageTimeStamp = -1;
        /// <summary>
        /// Time of the first valid snapshot since the owner last wrote or since ownership was last
        /// requested. It is used to time the ownership-transfer margin.
        /// </summary>
        private double firstMessageTime = -1;
        public double GetLastMessageReceived()
        {
            return lastMessageTimeStamp;
        }
        public PhotonView photonView;
        private PhysicsHandler physicsHandler;
        public Vector3 targetPosition;
        private HistoryList<Vector2> unitPosHistory;
        private HistoryList<NetworkUnitUtil.UnitHistory> unitHistory;

        public override void Init() {
            base.Init();
            lastMessageTimeStamp = -1f;
            photonView = GetComponent<PhotonView>();
            // One history slot per fixed step. For example, 1 second of history at a 0.02 s fixed
            // step gives 50 slots.
            int size = (int)(PVPConfigs.PVPUnitMaxHistorySize / Time.fixedDeltaTime);
            unitPosHistory = new HistoryList<Vector2>(size);
            unitHistory = new HistoryList<NetworkUnitUtil.UnitHistory>(size);
        }
        
        public override void AfterSetup() {
            if (!photonView.isMine) {
                // Starts the proxy's message clock at setup, so CanContinuePrediction lets it
                // simulate before its first snapshot arrives.
                lastMessageTimeStamp = NetworkTime.time;
            }

            physicsHandler = SingletonMonoBehaviour<BattleField>.Instance.gameObject.GetComponent<PhysicsHandler>() ;
            base.AfterSetup();
        }

        public override bool IsRemoteProxy() {
            return photonView.isMine == false;
        }
        
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
            if (stream.isWriting) {
                // The owner sends nothing while the remote is unreachable, while the body is
                // inactive, or when no fixed step has refreshed dataToSend since the last send.
                if (PvPConnectionState.Instance.isRemoteUnreachable || !unit.body.activeInHierarchy || !dataIsDirty)
                    return;
                // The write order and types here (short, three vectors, the float pack, two ints,
                // then the trailer byte) must match the read order below exactly. Otherwise every
                // later ReceiveNext cast fails or misreads.
                short packedUnitVitaal = DFSerializer.CompressUnitData(dataToSend.isActivated, dataToSend.direction, dataToSend.team, dataToSend.mindControlled, dataToSend.state);
                stream.SendNext(packedUnitVitaal);
                stream.SendNext(DFSerializer.CompresVector(dataToSend.targetPosition));
                stream.SendNext(DFSerializer.CompresVector(dataToSend.positionAtFrameEnd));
                stream.SendNext(DFSerializer.CompresVector(dataToSend.positionAtFrameStart));
                
                stream.SendNext(DFSerializer.CompressUnitDataFloats(dataToSend.lastFrameTimeDelta, dataToSend.speedMultiplier, dataToSend.chargedPowerCharge));
                stream.SendNext(dataToSend.hitPoints);
                
                stream.SendNext(dataToSend.targetId);

                // Trailer byte. The reader applies the snapshot only when it reads back this same
                // value.
                stream.SendNext((byte)160);
                dataIsDirty = false;
                // Owner side resets the transfer timer, so a peer that holds ownership does not
                // carry a stale first-message time.
                firstMessageTime = -1;

            } else {
                //A message with newer time stamp might have already arrived. Skip this package if that is the case.
                if (OnlineBattleHandler.LastTimeNetworkQueuePaused != -1 && NetworkTime.IsGreaterThan(info.timestamp)) {
                    return;
                }

                NetworkUnitUtil.SerializeViewData receivedData;
                // Receive shared unit vitaal
                short packedUnitVitaal = (short) stream.ReceiveNext();
                receivedData.isActivated = DFSerializer.DecompressUnitDataIsActive(packedUnitVitaal);
                // Vectors and direction were mirrored by the sender according to its own
                // WorldFlipped flag. They are mirrored again here according to this peer's flag.
                receivedData.direction = CheckAndFlip(DFSerializer.DecompressUnitDataDirection(packedUnitVitaal));
                receivedData.team = DFSerializer.DecompressUnitDataTeam(packedUnitVitaal);
                receivedData.mindControlled = DFSerializer.DecompressUnitDataMindControlled(packedUnitVitaal);
                receivedData.state = DFSerializer.DecompressUnitDataState(packedUnitVitaal); 

                receivedData.targetPosition = CheckAndFlip(DFSerializer.DecompresVector((long)stream.ReceiveNext()));
                receivedData.positionAtFrameEnd = CheckAndFlip(DFSerializer.DecompresVector((long)stream.ReceiveNext()));
                receivedData.positionAtFrameStart = CheckAndFlip(DFSerializer.DecompresVector((long)stream.ReceiveNext()));
                long unitDataFloats = (long) stream.ReceiveNext();
                receivedData.lastFrameTimeDelta = DFSerializer.DecompressLastFrameTimeDelta(unitDataFloats);
                receivedData.speedMultiplier = DFSerializer.DecompressSpeedMultiplier(unitDataFloats);
                receivedData.chargedPowerCharge = DFSerializer.DecompressChargedPowerCharge(unitDataFloats);

                receivedData.hitPoints = (int) stream.ReceiveNext();

                receivedData.targetId = (int) stream.ReceiveNext();

                byte b = (byte) stream.ReceiveNext();

                if (b == 160) {
                    lastMessageTimeStamp = info.timestamp;
                    if (firstMessageTime == -1)
                        firstMessageTime = info.timestamp;
                    CheckPrediction(receivedData, info.timestamp);
                    // A grounded proxy whose body is still inactive is switched on as soon as the
                    // owner reports it activated.
                    if (unit.grounded && !unit.body.activeInHierarchy && receivedData.isActivated)
                        unit.Activate(false);
                }
            }

        }

        /// <summary>
        /// Mirrors the x axis when the battlefield is flipped. Applying it twice returns the
        /// original value.
        /// </summary>
        public static Vector3 CheckAndFlip(Vector3 vec) {
            if (BattleField.WorldFlipped) {
                return new Vector3(-vec.x, vec.y, vec.z);
            }
            return vec;
        }

        public static Quaternion CheckAndFlip(Quaternion quat) {
            if (BattleField.WorldFlipped) {
                
                // Negating only x mirrors the rotation consistently with the position flip.
                return new Quaternion(-quat.x, quat.y, quat.z, quat.w);
            }
            return quat;
        }

        /// <summary>
        /// Only Left and Right swap. Any other direction passes through unchanged.
        /// </summary>
        public static Direction CheckAndFlip(Direction dir) {
            if (BattleField.WorldFlipped) {
                if (dir == Direction.Left) {
                    return Direction.Right;
                }else if(dir == Direction.Right) {
                    return Direction.Left;
                }
            }
            return dir;
        }

        [PunRPC]
        public void DestroyRPC() {
            unit.logic.UnregisterUnit(unit);
            unit.OnBeforeDestroy();
            Destroy(gameObject);
            if (photonView.isMine) {
                // Only the owner frees the view ID once the object is gone.
                PhotonNetwork.UnAllocateViewID(photonView.viewID);
            }
        }

        /// <summary>
        /// Owners and offline play always simulate. A proxy stops simulating when the remote is
        /// flagged poor, when it has had no message, or when its last message is older than
        /// maxPredictionTime, so it freezes instead of drifting.
        /// </summary>
        private bool CanContinuePrediction() {
            if (photonView.isMine || !PhotonNetwork.connected)
                return true;
            if (PvPConnectionState.Instance.state == PvPConnectionState.ConnectionState.RemotePoor) {
                return false;
            }
            return lastMessageTimeStamp != -1 && NetworkTime.GetTimePassedSince(lastMessageTimeStamp) <= maxPredictionTime;
        }

        public override void HandleUpdate() {
            if (CanContinuePrediction()) {
                base.HandleUpdate();
            }
            
            GameObject visualRootObj = unit.visualRoot;
            // Eases the visual root toward its rest offset each frame. With a multiplier of 0.2,
            // an offset gap of 1 shrinks to 0.8 after one frame and to 0.64 after two.
            visualRootObj.transform.localPosition += (unit.visualRootOffset - visualRootObj.transform.localPosition) * PVPConfigs.PVPUnitPositionInterpolationMultip;

            if (!photonView.isMine && PhotonNetwork.connected && !unit.speedMultiplier.frozen) {
                //Ownership transfer upon disconnect or low FPS
                if (PvPConnectionState.Instance.isRemoteUnreachable || (unit.originalTeam == unit.logic.LocalTeam && (firstMessageTime != -1) && (PVPConfigs.PVPOwnershipTransferMargin != -1) && NetworkTime.GetTimePassedSince(firstMessageTime) > PVPConfigs.PVPOwnershipTransferMargin)) {
                    photonView.RequestOwnership();
                    firstMessageTime = -1;
                }
            }
               
            // A destroy requested while this peer was not the owner runs here, once ownership has
            // arrived.
            if (photonView.isMine && shouldDestroyIfOwner) {
                shouldDestroyIfOwner = false;
                HandleDestroy();
            }
        }

        public override void HandleFixedUpdate()
        {
            if (CanContinuePrediction()) {
                HandleFixedUpdatePrediction(true);
            }
            // Damage pairing runs every fixed step, even when prediction is paused.
            CheckDamageVerifications();
        }

        private void HandleFixedUpdatePrediction(bool updateHistory) {
            base.HandleFixedUpdate();
            //This order of if is a must
            if (!photonView.isMine && updateHistory == true) {
                double timeStamp = NetworkTime.time;
                UpdateHistoy(timeStamp);
                UpdatePosHistory(timeStamp);
                        
            }else if (photonView.isMine) {
                // The owner refreshes the outgoing snapshot every fixed step and marks it dirty.
                // OnPhotonSerializeView then sends the latest one.
                dataToSend.isActivated = unit.body.activeInHierarchy;
                dataToSend.direction = CheckAndFlip(unit.direction);
                dataToSend.team = unit.team;
                dataToSend.mindControlled = unit.HasTag(StringHash.MindControlled);
                dataToSend.state = unit.CurrentState;
                dataToSend.targetPosition = CheckAndFlip(unit.transform.position);
                dataToSend.positionAtFrameEnd = CheckAndFlip(unit.unitBody.internals.frame.positionAtFrameEnd);
                dataToSend.positionAtFrameStart = CheckAndFlip(unit.unitBody.internals.frame.positionAtFrameStart);
                dataToSend.lastFrameTimeDelta = unit.unitBody.internals.frame.lastFrameTimeDelta;
                dataToSend.speedMultiplier = unit.speedMultiplier.multiplier;
                dataToSend.chargedPowerCharge = unit.chargedPowerCharge;
                
                dataToSend.hitPoints = unit.HitPoints;
                dataToSend.targetId = unit.target.GetTargetId();
                dataIsDirty = true;
            }
        }

        public override bool CanApplyDamage() {
            return !unit.isHero;
        }

        public override double TimeSinceHeroDamaged()
        {
            // The owner reports zero. A proxy reports the time since the newest owner-confirmed
            // damage message.
            return photonView.isMine ? 0 : NetworkTime.GetTimePassedSince(verifiedDamageReceiveTime);
        }

        public override void HandleDamageKickback(int attackerId, int amount, Vector3 direction, float impulse, bool hideDamage, bool showBlood = true) {
            if (PhotonNetwork.connected) {
                // Negative amounts are reported as zero. The reported hit points are taken before
                // base applies the damage.
                int clampedAmount = Mathf.Clamp(amount, 0, int.MaxValue);
                // Hero damage is buffered, so players who join later also receive it.
                PhotonTargets target = unit.isHero ? PhotonTargets.AllBuffered : PhotonTargets.All;
                // The RPC also reaches the sender. The sender files its own copy under
                // localDmgHistory, and every other peer files it under remoteDmgHistory.
                photonView.RPC("TakeDamageVerificationRPC", target, PhotonNetwork.player.ID, attackerId, clampedAmount, unit.HitPoints, photonView.isMine, NetworkTime.time);
                base.HandleDamageKickback(attackerId, amount, direction, impulse, hideDamage, showBlood);
            }
        }

        [PunRPC]
        void TakeDamageVerificationRPC(int senderId, int attackerId, int amount, int hitPoints, bool sendByOwner, double timeStamp) {
            TimeDriftUtils.CheckTimeDriftAndTrySyncWithServer(photonView, senderId, timeStamp);

            if (unit.isHero) {
                //Owner will sync the actual hitpoints
                if (sendByOwner) {
                    // For heroes, only the owner's report sets hit points: the pre-damage value
                    // minus the amount.
                    unit.HitPoints = hitPoints;
                    unit.HitPoints -= amount;
                    // verifiedDamageReceiveTime only moves forward, given the same difference sign
                    // that CheckPrediction relies on.
                    if (NetworkTime.GetTimeDifference(verifiedDamageReceiveTime, timeStamp) > 0)
                        verifiedDamageReceiveTime = timeStamp;
                }
            }
            
            var uvd = new NetworkUnitUtil.UnitDmgVerif {
                timeStamp = timeStamp,
                attackerId = attackerId,
                amount = amount,
                hitpoints = hitPoints
            };
            if (senderId == PhotonNetwork.player.ID) {
                localDmgHistory.Add(uvd);
            } else {
                remoteDmgHistory.Add(uvd);
            }
        }

        /// <summary>
        /// Damage reports sent by this peer versus those sent by others. CheckDamageVerifications
        /// pairs and expires them.
        /// </summary>
        private List<NetworkUnitUtil.UnitDmgVerif> localDmgHistory = new List<NetworkUnitUtil.UnitDmgVerif>();
        private List<NetworkUnitUtil.UnitDmgVerif> remoteDmgHistory = new List<NetworkUnitUtil.UnitDmgVerif>();

        protected override bool HandleClickSuperpower(Team originatorTeam, int randomSeed1, int randomSeed2, double timeStamp = -1) {
            // The local charge is set full first. ResetUnitState keeps a full charge instead of
            // taking the snapshot's value.
            unit.chargedPowerCharge = 1;
            // Goes to every peer including this one, so the base superpower runs everywhere with
            // the sender's timestamp and random seeds.
            photonView.RPC("ClickSuperPowerRPC", PhotonTargets.All, (byte)originatorTeam, randomSeed1, randomSeed2, NetworkTime.time);
            return CanClick();
        }

        [PunRPC]
        void ClickSuperPowerRPC(byte originatorTeam, int randomSeed1, int randomSeed2, double timeStamp) {
            base.HandleClickSuperpower((Team)originatorTeam, randomSeed1, randomSeed2, timeStamp);
        }

        protected override void HandleClickZap(Team originatorTeam) {
            photonView.RPC("ClickZapRPC", PhotonTargets.All, (byte)originatorTeam);
        }

        [PunRPC]
        void ClickZapRPC(byte originatorTeam) {
            base.HandleClickZap((Team)originatorTeam);
        }

        public override void HandleDeath() {
            if (!photonView.isMine) {
                // A dead proxy becomes a totem with collisions and its collider turned off before
                // the base death logic runs.
                unit.unitBody.totem = true;
                unit.unitBody.enableUnitCollisions = false;
                unit.unitCollider.enabled = false;
            }
            base.HandleDeath();
        }

        public override void HandleDestroy() {
            if (photonView.isMine || !PhotonNetwork.connected) {
                base.HandleDestroy();
            } else  {
                // A proxy defers the destroy. HandleUpdate performs it after this peer gains
                // ownership.
                shouldDestroyIfOwner = true;
            }
        }

        public override void DetermineWhetherWalkingOrStanding(bool force = false) {
            // Proxies skip this, because their walking state comes from the owner's snapshots.
            if (photonView.isMine || !PhotonNetwork.connected) {
                base.DetermineWhetherWalkingOrStanding(force);
            }
        }

        private bool shouldDestroyIfOwner;

        private NetworkUnitUtil.SerializeViewData dataToSend;
        private bool dataIsDirty;
        private double verifiedDamageReceiveTime;
        /// <summary>
        /// Per-field results of the latest history check. ResetUnitState and UpdatePredictedHistory
        /// use them to touch only the fields that failed.
        /// </summary>
        private bool teamOK;
        private bool stateOK;
        private bool targetOK;
        private bool hpOK;
        private bool positionOK;

        void CheckPrediction(NetworkUnitUtil.SerializeViewData data, double timeStamp) {
            // No corrections are made while the remote connection is flagged poor.
            if (PvPConnectionState.Instance.state == PvPConnectionState.ConnectionState.RemotePoor) {
                return;
            }

            // Snapshots arriving out of order, older than the last checked one, are dropped.
            if (lastCheckedTimeStamp != -1 && NetworkTime.GetTimeDifference(lastCheckedTimeStamp, timeStamp) < 0) {
                return;
            }

            lastCheckedTimeStamp = timeStamp;
            VerifyPrediction(data, timeStamp);
        }

        public override void SimulateHeroKnockback(double timeDifference) {
            base.SimulateHeroKnockback(timeDifference);
            if (photonView.isMine) {
                // The owner replays up to ten physics steps to cover the knockback's time
                // difference.
                int numUpdates = GetPredictionUpdatesFromDifference(timeDifference);
                for (int i = 0; i < numUpdates; i++) {
                    physicsHandler.UpdatePhysics(unit.unitBody, i == numUpdates);
                }
            }
        }


        private void UpdateHistoy(double timeStamp) {
            historyTmp.timeStamp = timeStamp;
            historyTmp.data.state = unit.GetState();
            historyTmp.data.hitPoints = unit.HitPoints;
            historyTmp.data.targetId = unit.target.GetTargetId();
            historyTmp.data.team = unit.team;

            unitHistory.Add(historyTmp);
        }

        private void UpdatePosHistory(double timeStamp) {
            posHistoryTmp.timeStamp = timeStamp;
            // Stores XZ, so the vector's y component holds world z.
            posHistoryTmp.data = transform.position.XZ(); 

            unitPosHistory.Add(posHistoryTmp);
        }

        private bool IsHistoryValid<T>(HistoryList<T> history, double timeStamp, double timeMargin, IHistoryValidation<T> validationCheck, NetworkUnitUtil.SerializeViewData receivedData) {

            // Walks back from the newest entry. Entries that fall short of the snapshot time by
            // more than the margin are skipped. An entry within the margin is tested, and the
            // first passing entry ends the search with true. An entry beyond the margin on the
            // other side clears the whole buffer and stops. An entry exactly at the margin is
            // neither tested nor cleared. An empty buffer returns false, which forces a full
            // correction.
            history.ResetIterator();
            while (history.Count > 0 && history.MoveToNext()) {
                var entry = history.Current;
                var difference = (float) NetworkTime.GetTimeDifference(entry.timeStamp, timeStamp);
                if (difference < -timeMargin)
                    continue;
                var differenceAbs = Mathf.Abs(difference);
                if (differenceAbs < timeMargin) {
                    if (validationCheck.CheckUnitHistory(entry.data, receivedData) == true) {
                        return true;
                    }
                } else if (differenceAbs > timeMargin) {
                    history.Clear();
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// All flags start false, so if a history has no entries in range, every field it covers
        /// counts as wrong and is reset.
        /// </summary>
        private void ResetPredictionValues() {
            teamOK = false;
            stateOK = false;
            targetOK = false;
            hpOK = false;
            positionOK = false;
        }

        public bool CheckUnitHistory(NetworkUnitUtil.UnitHistory h, NetworkUnitUtil.SerializeViewData data)
        {
            // Each test leaves the flags from the last entry it checked. After a successful search
            // they hold the matching entry's results.
            teamOK = h.team == data.team;
            stateOK = h.state == data.state;
            targetOK = h.targetId == data.targetId;
            // Hero hit points are excluded here because the owner sets them through damage RPCs.
            hpOK = unit.isHero ? true : h.hitPoints == data.hitPoints;
            return teamOK && stateOK && targetOK && hpOK;
        }

        public bool CheckUnitHistory(Vector2 hPos, NetworkUnitUtil.SerializeViewData data)
        {
            // After a hero knockback the position check always passes, so the position is not
            // snapped back.
            if (heroKnockbackReceived) {
                positionOK = true;
            } else {
                // Accepts an axis-aligned box of half-width PVPUnitPositionHistoryMargin around
                // the received x and z.
                positionOK = hPos.x <= data.targetPosition.x + PVPConfigs.PVPUnitPositionHistoryMargin && hPos.x >= data.targetPosition.x - PVPConfigs.PVPUnitPositionHistoryMargin && hPos.y <= data.targetPosition.z + PVPConfigs.PVPUnitPositionHistoryMargin && hPos.y >= data.targetPosition.z - PVPConfigs.PVPUnitPositionHistoryMargin;
            }
            return positionOK;
        }

        private void VerifyPrediction(NetworkUnitUtil.SerializeViewData data, double timeStamp) {
            ResetPredictionValues();

            // Both searches always run, with no short-circuit, so every flag is filled before any
            // correction.
            bool predictionOk = IsHistoryValid(unitHistory, timeStamp, PVPConfigs.PVPUnitTimeHistoryMargin, this, data);
            bool predictionPosOk = IsHistoryValid(unitPosHistory, timeStamp, PVPConfigs.PVPUnitTimeHistoryMargin, this, data);
            if (predictionOk && predictionPosOk)
                return;
            // The visual root's world position is kept across the snap and the replay, then
            // restored. The visual then eases to the corrected body through HandleUpdate instead
            // of jumping.
            Vector3 visualRootPos = unit.visualRoot.transform.position;
            ResetUnitState(data);
            // Steps needed to bring the snapshot up to now. A snapshot 0.05 s old at a 0.02 s
            // fixed step gives 3.
            int predictionUpdates = GetPredictionUpdates(timeStamp);

            // Re-records the corrected values at the snapshot time, then at each replayed step.
            // With 3 steps from time t, entries are stamped t, t+0.02, t+0.04 and t+0.06.
            UpdatePredictedHistory(timeStamp);

            for (int i = 0; i < predictionUpdates; i++) {
                base.HandleUpdate();
                HandleFixedUpdatePrediction(false);
                // Physics is replayed only when the position was corrected.
                if (!positionOK)
                    physicsHandler.UpdatePhysics(unit.unitBody, i == predictionUpdates);
                timeStamp = NetworkTime.AddTo(timeStamp, Time.fixedDeltaTime);
                UpdatePredictedHistory(timeStamp);
            }
            unit.visualRoot.transform.position = visualRootPos;
        }

        private void ResetUnitState(NetworkUnitUtil.SerializeViewData data) {
            if (!positionOK)
            {
                transform.position = data.targetPosition;
                unit.unitBody.internals.frame.positionAtFrameEnd = data.positionAtFrameEnd;
                unit.unitBody.internals.frame.positionAtFrameStart = data.positionAtFrameStart;
                unit.unitBody.internals.frame.lastFrameTimeDelta = data.lastFrameTimeDelta;
            }

            if (!hpOK) {
                unit.HitPoints = data.hitPoints;
            }

            if (!targetOK) {
                unit.target.SetTargetById(data.targetId);
            }

            if (!stateOK) {
                unit.SetState(data.state, true);
                unit.SetDirection(data.direction, true);
            }

            // The team is only overwritten when both sides agree on mind control.
            if (!teamOK && data.mindControlled == unit.HasTag(StringHash.MindControlled)) {
                unit.team = data.team;
            }

            if (unit.chargedPowerCharge < 1)
                unit.chargedPowerCharge = data.chargedPowerCharge;

            // The speed multiplier is always taken from the snapshot, whatever the check found.
            unit.speedMultiplier.OverrideMultiplier(data.speedMultiplier);
        }

        private void UpdatePredictedHistory(double timeStamp) {
            if (!positionOK)
                UpdatePosHistory(timeStamp);
            if (!targetOK || !hpOK || !stateOK || !teamOK)
                UpdateHistoy(timeStamp);
        }

        private int GetPredictionUpdates(double timeStamp) {
            double deltaTime = NetworkTime.GetTimePassedSince(timeStamp);
            return Mathf.Min(GetPredictionUpdatesFromDifference(deltaTime), maxPredictionUpdates);
        }

        private int GetPredictionUpdatesFromDifference(double difference)
        {
            // Rounds up to whole fixed steps: 0.05 / 0.02 truncates to 2, the remainder is
            // nonzero, so the result is 3. Zero or negative differences give no steps. The result
            // is capped at maxPredictionUpdates.
            int tmp = (int)(difference / Time.fixedDeltaTime);
            if (difference % Time.fixedDeltaTime != 0) {
                tmp += 1;
            }

            return Mathf.Min(tmp, maxPredictionUpdates);
        }

        private void CheckDamageVerifications() {
            if (localDmgHistory.Count == 0 && remoteDmgHistory.Count == 0) {
                return;
            }
            // Local entries are walked backwards, so RemoveAt(i) leaves the unvisited indices
            // intact. The inner loop breaks right after RemoveAt(j) because its indices have
            // shifted. A pair needs the same attacker, the same amount, and timestamps within the
            // verification margin.
            for (int i = localDmgHistory.Count - 1; i >= 0; i--) {
                var l = localDmgHistory[i];
                for (int j = 0; j < remoteDmgHistory.Count; j++) {
                    var r = remoteDmgHistory[j];
                    if (l.attackerId == r.attackerId && l.amount == r.amount) {
                        var difference = (float)NetworkTime.GetTimeDifference(l.timeStamp, r.timeStamp);
                        if (Mathf.Abs(difference) < PVPConfigs.PVPAttackVerificationMargin) {
                            localDmgHistory.RemoveAt(i);
                            remoteDmgHistory.RemoveAt(j);
                            break;
                        }
                    }
                }
            }

            //Remove outdated local values
            for (int i = localDmgHistory.Count - 1; i >= 0; i--) {
                var l = localDmgHistory[i];
                if ((float)NetworkTime.GetTimePassedSince(l.timeStamp) > PVPConfigs.PVPAttackVerificationOutDatedTime) {
                    localDmgHistory.RemoveAt(i);
                }
            }

            //Remove and resolve in case of outdated remote values
            for (int i = remoteDmgHistory.Count - 1; i >= 0; i--) {
                var r = remoteDmgHistory[i];
                if ((float)NetworkTime.GetTimePassedSince(r.timeStamp) > PVPConfigs.PVPAttackVerificationOutDatedTime) {
                    // && binds tighter than ||. The condition is therefore: the unit is alive, and
                    // either local poor quality was seen within the problem window or the network
                    // queue has been paused at some point.
                    if (unit.alive && (
                        PvPConnectionState.LastTimeLocalPoor != -1 &&
                        (float) NetworkTime.GetTimePassedSince(PvPConnectionState.LastTimeLocalPoor) <
                        PVPConfigs.PVPAttackVerificationNetworkProblemTime ||
                        OnlineBattleHandler.LastTimeNetworkQueuePaused != -1)) 
                    {
                        var dmg = remoteDmgHistory[i];
                        //Don't deal damage if current HP is smaller than in the message you received
                        //That means someone has already dealt that damage locally and there is no need to resolve it again
                        if (unit.HitPoints >= dmg.hitpoints) {
                            // Clearing the state history makes the next snapshot fail its state
                            // check. That resets hit points, target, state and team to the owner's
                            // values.
                            unitHistory.Clear();
                            unit.HitPoints = dmg.hitpoints;
                            HandleDamage(dmg.attackerId, dmg.amount, true, true);
                        }
                    }
                    // Outdated remote reports are dropped whether or not they were applied.
                    remoteDmgHistory.RemoveAt(i);
                }
            }
        }


    }

    /// <summary>
    /// Fixed-size ring buffer of timestamped entries. Add overwrites the oldest slot once the
    /// buffer is full, and the cursor reads from the newest entry backwards.
    /// </summary>
    public class HistoryList<T> {

        public struct Entry
        {
            public double timeStamp;
            public T data;
        }
        private Entry[] data;

        /// <summary>
        /// Number of filled slots, capped at the array length.
        /// </summary>
        private int validData;

        /// <summary>
        /// Slot of the newest entry. -1 before any Add or after Clear.
        /// </summary>
        private int currentIndex = -1;

        private int iteratorIndex;
        private int iteratorCount = -1;

        public HistoryList(int size) {
            data = new Entry[size];
        }

        /// <summary>
        /// With 3 slots, four Adds fill slots 0, 1, 2, then 0 again. Count stays at 3.
        /// </summary>
        public void Add(Entry i) {
            currentIndex++;
            if (currentIndex >= data.Length) {
                currentIndex = 0;
            }
            data[currentIndex] = i;
            if (validData < data.Length) {
                validData++;
            }
        }

        /// <summary>
        /// Only the counters are reset. The old entries stay in the array and are overwritten by
        /// later Adds.
        /// </summary>
        public void Clear() {
            currentIndex = -1;
            validData = 0;
            iteratorIndex = 0;
            iteratorCount = -1;
        }

        public int Count {
            get { return validData; }
        }

        /// <summary>
        /// Points the cursor at the newest entry. The first MoveToNext stays there.
        /// </summary>
        public void ResetIterator()
        {
            iteratorIndex = currentIndex;
            iteratorCount = -1;
        }

        /// <summary>
        /// Each later call steps back one slot, wrapping from 0 to the last slot. With 5 slots and
        /// newest at 1, the visit order is 1, 0, 4, 3 and so on.
        /// </summary>
        public bool MoveToNext()
        {
            if (iteratorCount >= validData)
                return false;

            if (iteratorCount >= 0)
                iteratorIndex--;

            iteratorCount++;
            if (iteratorIndex < 0) {
                iteratorIndex = data.Length - 1;
            }
            return true;
        }

        public Entry Current {
            get { return data[iteratorIndex]; }
        }

    }
}
