using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A player of an online match. Each device owns the NetworkPlayer of its own side; the other
	/// one is a remote proxy set up from the opponent's profile. What one side does that the other
	/// must see (new units, projectiles, cards played, the match result) goes to both as RPCs.
	/// </summary>
	public class NetworkPlayer : Player
	{
		/// <summary>
		/// Projectiles made from RPCs count down from here, apart from the unit ids.
		/// </summary>
		private static int projectileIdCounter = -1;

		private PhotonView view;

		public PhotonView photonView
		{
			get
			{
				if (view == null)
				{
					view = GetComponent<PhotonView>();
				}
				return view;
			}
		}

		public override bool IsRemoteProxy()
		{
			return photonView != null && !photonView.isMine;
		}

		/// <summary>
		/// Waits for Setup, which a remote proxy gets only when its init RPC arrives.
		/// </summary>
		public override void Update()
		{
			if (Logic != null)
			{
				base.Update();
			}
		}

		/// <summary>
		/// Sent buffered by the owner when its player object is made. The owner is set up already;
		/// the other device sets the proxy up from the opponent's published profile.
		/// </summary>
		[PunRPC]
		public void FirstTimeInitRPC(byte team)
		{
			if (!IsRemoteProxy() || Logic != null)
			{
				return;
			}

			MetaPlayer meta = new MetaPlayer();
			foreach (PhotonPlayer player in PhotonNetwork.playerList)
			{
				if (!player.IsLocal && player.CustomProperties.ContainsKey("meta"))
				{
					meta.FromJSON(player.CustomProperties["meta"] as string);
				}
			}

			Setup(BattleField.Instance.handler.Logic, meta, (Team)team);
		}

		/// <summary>
		/// Makes the units of a card on every device, with the view ids the owner allocated. The
		/// position arrives in the sender's view of the field and is mirrored when the field is.
		/// </summary>
		[PunRPC]
		public void CreateUnitRPC(int cardId, int team, long position, bool hero, int level, int[] viewIds, int parentId, int unitSetupBitmask, int senderTime, double timeStamp)
		{
			Team unitTeam = (Team)team;
			Vector3 castPosition = NetworkUnitHandler.CheckAndFlip(DFSerializer.DecompresVector(position));
			Player owner = Logic.GetPlayerForTeam(unitTeam);
			CardConfig config = CardConfigs.GetCardById(cardId);
			List<Unit> units = owner.InternalCreateUnit(cardId);
			if (units == null || config == null)
			{
				return;
			}

			for (int i = 0; i < units.Count && i < viewIds.Length; i++)
			{
				Unit unit = units[i];
				Vector3 unitPosition = hero ? castPosition : config.GetUnitPlacementPosition(castPosition, i, unitTeam != Logic.LocalTeam);

				PhotonView unitView = unit.gameObject.GetComponent<PhotonView>();
				if (unitView == null)
				{
					unitView = unit.gameObject.AddComponent<PhotonView>();
				}
				unitView.viewID = viewIds[i];

				NetworkUnitHandler handler = unit.gameObject.GetComponent<NetworkUnitHandler>();
				if (handler == null)
				{
					handler = unit.gameObject.AddComponent<NetworkUnitHandler>();
				}
				handler.Init();

				unit.SetupUnit(viewIds[i], cardId, unitPosition, unitTeam, hero, level, handler, parentId, unitSetupBitmask);
				unit.cardCastPosition = castPosition;
				owner.ActivatePlayedUnitCard(cardId, parentId, unitTeam, unit, unitPosition, timeStamp, unitSetupBitmask);
			}
		}

		/// <summary>
		/// Fires a projectile on every device; positions are sent unmirrored.
		/// </summary>
		public void CreateProjectile(int shooterId, int targetId, Vector3 startPosition, Vector3 targetPosition, string configId, int shooterDamage, AOEAttackType AOEType, int AOEDamage, float AOERadius)
		{
			photonView.RPC("CreateProjectileRPC", PhotonTargets.All, shooterId, targetId, DFSerializer.CompresVector(startPosition), DFSerializer.CompresVector(targetPosition), configId, shooterDamage, (int)AOEType, AOEDamage, AOERadius);
		}

		[PunRPC]
		public void CreateProjectileRPC(int shooterId, int targetId, long startPosition, long targetPosition, string configId, int shooterDamage, int AOEType, int AOEDamage, float AOERadius)
		{
			Unit shooter = Logic.GetAnyCharacter(shooterId);
			Unit target = Logic.GetAnyCharacter(targetId);
			ProjectileConfig config = ProjectileConfig.GetProjectileConfig(configId);
			if (shooter == null || config == null)
			{
				return;
			}

			Projectile projectile = Logic.GetPlayerForTeam(shooter.team).InternalCreateProjectile(config.assetId);
			ProjectileHandler handler = projectile.gameObject.AddComponent<ProjectileHandler>();
			handler.Init();
			projectile.SetupProjectile(projectileIdCounter--, shooter, target,
				NetworkUnitHandler.CheckAndFlip(DFSerializer.DecompresVector(startPosition)),
				NetworkUnitHandler.CheckAndFlip(DFSerializer.DecompresVector(targetPosition)),
				shooterDamage, shooter.GetProperty<RevertablePropertyRandomFloat>(Unit.Property.KnockbackImpulse).value.value,
				(AOEAttackType)AOEType, AOEDamage, AOERadius, shooter.GetCurrentAOEKnockback(), handler, config);
		}

		/// <summary>
		/// A card played here runs its powers on both devices; the remote side spawns nothing
		/// itself, as its units arrive by CreateUnitRPC.
		/// </summary>
		public override void ActivateCardEffect(Card card, Vector3 position, Unit unit)
		{
			if (IsRemoteProxy())
			{
				base.ActivateCardEffect(card, position, unit);
				return;
			}

			photonView.RPC("ActivateCardEffectRPC", PhotonTargets.All, card.config.Id, DFSerializer.CompresVector(NetworkUnitHandler.CheckAndFlip(position)), unit != null ? unit.id : -1);
		}

		[PunRPC]
		public void ActivateCardEffectRPC(int cardId, long position, int unitId)
		{
			Card card = FindCardFromDeck(cardId);
			if (card == null)
			{
				Card weaponCard = MetaPlayer.GetHeroWeaponPowerCard();
				card = weaponCard != null && weaponCard.config.Id == cardId ? weaponCard : null;
			}
			if (card == null)
			{
				Debug.LogError("Card " + cardId + " played by " + this + " is not in its deck");
				return;
			}

			base.ActivateCardEffect(card, NetworkUnitHandler.CheckAndFlip(DFSerializer.DecompresVector(position)), Logic.GetAnyCharacter(unitId));
		}

		/// <summary>
		/// Shares the moment the pre-battle screen started, so both devices start the match
		/// together.
		/// </summary>
		public void SyncPreBattleTimeStamp(double timeStamp)
		{
			photonView.RPC("SyncPreBattleTimeStampRPC", PhotonTargets.All, timeStamp);
		}

		[PunRPC]
		public void SyncPreBattleTimeStampRPC(double timeStamp)
		{
			OnlineBattleHandler handler = BattleField.Instance.handler as OnlineBattleHandler;
			if (handler != null && handler.matchStartTime == -1)
			{
				handler.matchStartTime = timeStamp;
			}
		}

		[PunRPC]
		public void WinnerRPC(int winner, bool perfect)
		{
			Messenger<int, bool>.Broadcast("WinnerRPC", winner, perfect);
		}

		[PunRPC]
		public void SuddenDeathRPC()
		{
			Messenger.Broadcast("SuddenDeathRPC");
		}
	}
}
