// Stand-in for the other player's device in a match: it runs the same game on the same battle, so it makes its own player object, places its hero, plays the cards of its hand as its mana pays for them, sends its objects' state, confirms the hits its units take and removes its fallen units, all through the game's own RPCs and serialized views.
using System.Collections.Generic;
using System.Linq;
using PrivoTro.DragonFire;
using UnityEngine;

internal sealed class Opponent
{
	private const float SecondsBeforeRemovingTheFallen = 1.5f;
	private const float CardDistanceFromHero = 3f;

	private readonly PhotonPlayer player;
	private readonly Dictionary<int, float> fallenSince = new Dictionary<int, float>();
	private PhotonView playerView;
	private Team team;
	private int lastSubId;
	private Vector3? heroPosition;

	internal Opponent(PhotonPlayer player)
	{
		this.player = player;
	}

	internal int ID { get { return player.ID; } }

	/// <summary>
	/// What the player's device sends arrives here a frame later: the player's side being made
	/// starts this side's battle, the player's hero tells where this hero stands (the same place on
	/// the other half of the field), and a hit the player saw on this side's units is taken here
	/// too, off the hit points the unit has by then.
	/// </summary>
	internal void Receive(PhotonView view, string method, object[] args)
	{
		if (method == "FirstTimeInitRPC" && playerView == null)
		{
			MakePlayer();
		}
		else if (method == "CreateUnitRPC" && (bool)args[3] && heroPosition == null && playerView != null)
		{
			Vector3 position = DFSerializer.DecompresVector((long)args[2]);
			heroPosition = new Vector3(-position.x, position.y, position.z);
			Send("CreateUnitRPC", args[0], (int)team, DFSerializer.CompresVector(heroPosition.Value), true, args[4], new[] { AllocateViewID() }, args[6], args[7], (int)Time.realtimeSinceStartup, NetworkTime.time);
		}
		else if (method == "TakeDamageVerificationRPC" && view != null && view.ownerId == player.ID && !(bool)args[4])
		{
			PhotonNetwork.RemoteRpc(view.viewID, method, new object[] { player.ID, args[1], args[2], view.GetComponent<Unit>().HitPoints, true, NetworkTime.time });
		}
	}

	/// <summary>
	/// Each frame: once its match runs, this side plays the first card of its hand in front of
	/// its hero as soon as its mana pays for it, and removes the units of its own that fell. Its
	/// player is the one this device holds for it: the battle fills its mana, deals its hand
	/// and takes back the cards whose units fell, and a card played is paid and kept out of the
	/// hand as the game's own players do.
	/// </summary>
	internal void Tick()
	{
		BattleField field = BattleField.Instance;
		if (playerView == null || heroPosition == null || field == null || field.handler == null || field.handler.Logic.CurrentState != GameState.State.Battle)
		{
			return;
		}
		Player self = field.handler.Logic.GetPlayerForTeam(team);
		CardConfig next = self.Hand.cards.Count > 0 ? CardConfigs.GetCardById(self.Hand.cards[0]) : null;
		if (next != null && self.Mana.HasMana(next.ManaCost))
		{
			self.Mana.AdjustMana(-next.ManaCost);
			self.Hand.RemoveCard(next.Id);
			self.cardsInBattle.Add(next.Id);
			PlayCard(next);
		}
		foreach (PhotonView view in Object.FindObjectsOfType<PhotonView>().Where(v => v.ownerId == player.ID))
		{
			Unit unit = view.GetComponent<Unit>();
			if (unit == null || unit.alive)
			{
				continue;
			}
			int viewId = view.viewID;
			if (!fallenSince.ContainsKey(viewId))
			{
				fallenSince[viewId] = Time.time;
			}
			else if (Time.time - fallenSince[viewId] >= SecondsBeforeRemovingTheFallen)
			{
				fallenSince.Remove(viewId);
				PhotonNetwork.RemoteRpc(viewId, "DestroyRPC", new object[0]);
			}
		}
	}

	/// <summary>
	/// The state of this side's objects as its device sends them: a unit's vitals, positions,
	/// health and target as the battle holds them; anything else writes itself.
	/// </summary>
	internal void Write(PhotonView view, PhotonStream stream, PhotonMessageInfo info)
	{
		Unit unit = view.GetComponent<Unit>();
		if (unit == null)
		{
			view.Serialize(stream, info);
			return;
		}
		if (unit.body == null || !unit.body.activeInHierarchy || unit.unitBody == null)
		{
			return;
		}
		stream.SendNext(DFSerializer.CompressUnitData(true, unit.direction, unit.team, unit.HasTag(StringHash.MindControlled), unit.CurrentState));
		stream.SendNext(DFSerializer.CompresVector(unit.transform.position));
		stream.SendNext(DFSerializer.CompresVector(unit.unitBody.internals.frame.positionAtFrameEnd));
		stream.SendNext(DFSerializer.CompresVector(unit.unitBody.internals.frame.positionAtFrameStart));
		stream.SendNext(DFSerializer.CompressUnitDataFloats(unit.unitBody.internals.frame.lastFrameTimeDelta, unit.speedMultiplier.multiplier, unit.chargedPowerCharge));
		stream.SendNext(unit.HitPoints);
		stream.SendNext(unit.target.GetTargetId());
		stream.SendNext((byte)160);
	}

	/// <summary>
	/// Its own player object, made on every device with the view id its device allocated, and
	/// its init call; each device sets it up from the profile it published on joining.
	/// </summary>
	private void MakePlayer()
	{
		team = TeamUtil.GetTeamForActor(player.ID);
		playerView = PhotonNetwork.RemoteInstantiate("NetworkPlayerPrefab", AllocateViewID());
		Send("FirstTimeInitRPC", (byte)team);
	}

	private void PlayCard(CardConfig config)
	{
		float towardsTheMiddle = heroPosition.Value.x > 0f ? -1f : 1f;
		Vector3 position = heroPosition.Value + new Vector3(towardsTheMiddle * CardDistanceFromHero, 0f, 0f);
		int[] viewIds = Enumerable.Range(0, config.unitCount).Select(i => AllocateViewID()).ToArray();
		Send("CreateUnitRPC", config.Id, (int)team, DFSerializer.CompresVector(position), false, -1, viewIds, -1, 0, (int)Time.realtimeSinceStartup, NetworkTime.time);
	}

	private void Send(string method, params object[] args)
	{
		PhotonNetwork.RemoteRpc(playerView.viewID, method, args);
	}

	private int AllocateViewID()
	{
		return player.ID * 1000 + ++lastSubId;
	}
}
