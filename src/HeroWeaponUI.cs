
/*
 * Shows the local player's hero weapon: a button, activation and usage costs, a charge meter, and
 * a glow while the special power can be used. Messenger events drive it: player registration binds
 * the player and weapon, StartGame turns on per-frame updates, and playing the weapon's power card
 * resets the charge. Charge builds over time unless the hero is frozen, and reaching full requests
 * that the power card be added to the hand. The object starts inactive and is shown only when the
 * local player has a weapon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class HeroWeaponUI : MonoBehaviour
	{
		public GameObject button;
		public TextMeshPro activationCost;
		public TextMeshPro usageCost;
		public GameObject glow;
		public Image chargeAmountImage;
		public float glowPulseAmount;
		public float glowPulseSpeed;
		public float glowMaxScale;

		private Player player;
		private Weapon weapon;
		private bool gameStarted;

		private float chargedWeaponCharge;

		private bool isWeaponCharged
		{
			get
			{
				return chargedWeaponCharge >= 1;
			}
		}
	
		/// <summary>
		/// All three conditions must hold: enough mana, a hero that is not frozen, and a full
		/// charge.
		/// </summary>
		private bool CanUseSpecialPower()
		{
			if(player.Mana.CurrentMana < weapon.specialPower.manaCost)
			{
				return false;
			}

			if(player.Hero.speedMultiplier.frozen)
			{
				return false;
			}

			if(!isWeaponCharged)
			{
				return false;
			}

			return true;
		}

		private void Awake()
		{
			// Listeners are added before the object deactivates itself, so registration messages
			// still arrive and can switch it back on.
			Messenger<Player>.AddListener("RegisteredPlayer", OnPlayerRegistered);
			Messenger<int>.AddListener("StartGame", OnGameStarted);
			Messenger<int, Player>.AddListener("CardPlayed", OnCardPlayedHandler);

			gameObject.SetActive(false);
		}

		private void OnCardPlayedHandler(int cardId, Player player)
		{
			// CardPlayed fires for both players, so cards from any other player are ignored.
			if(player != this.player) return;
			Card card = player.MetaPlayer.GetHeroWeaponPowerCard();
			if(cardId == card.config.Id)
			{
				chargedWeaponCharge = 0;
			}
		}

		private void OnDestroy()
		{
			Messenger<Player>.RemoveListener("RegisteredPlayer", OnPlayerRegistered);
			Messenger<int>.RemoveListener("StartGame", OnGameStarted);
			Messenger<int, Player>.RemoveListener("CardPlayed", OnCardPlayedHandler);
		}

		/// <summary>
		/// Start runs on first activation, which happens after registration has enabled the object.
		/// </summary>
		void Start()
		{
			chargedWeaponCharge = 0;

			button.transform.FindChild("WeaponButton").GetComponent<MeshRenderer>().material.color = Color.gray;
			glow.transform.localScale = Vector3.zero;
		}

		private void OnGameStarted(int gameId)
		{
			gameStarted = true;
		}

		private void OnPlayerRegistered(Player p)
		{
			BattleField bs = SingletonMonoBehaviour<BattleField>.Instance;
			if(bs == null)
			{
				gameObject.SetActive(false);
				return;
			}

			BattleLogic bl = bs.handler.Logic;
			if(bl == null)
			{
				gameObject.SetActive(false);
				return;
			}

			// Registrations for the opposing team are ignored, so player and weapon always belong
			// to the local side.
			if(p.Team == bl.LocalTeam)
			{
				player = p;
				weapon = p.GetHeroWeapon();

				gameObject.SetActive(weapon != null);

				if(weapon != null)
				{
					activationCost.text = string.Empty + weapon.activationCost;
					usageCost.text = string.Empty + weapon.specialPower.manaCost;
				}
			}
		}

		void Update()
		{
			if(gameStarted)
			{
				UpdateGlow();
				UpdateChargeAmount();
			}
		}

		private void UpdateChargeAmount()
		{
			if(!isWeaponCharged)
			{
				// Example: with a regen rate of 0.2 per second, the charge fills in 5 seconds;
				// while the hero is frozen it does not change.
				float wpnRegen = !player.Hero.speedMultiplier.frozen ? Time.deltaTime * weapon.specialPower.chargedPowerRegenRate.value : 0.0f;
				chargedWeaponCharge = Mathf.Min(1.0f, chargedWeaponCharge + wpnRegen);
				// The broadcast happens once per cycle, because this block is skipped until
				// CardPlayed resets the charge.
				if(isWeaponCharged)
				{
					Messenger.Broadcast("AddHeroPowerCardToHand", MessengerMode.REQUIRE_LISTENER);
				}
			}

			chargeAmountImage.fillAmount = chargedWeaponCharge;
		}

		private void UpdateGlow()
		{
			bool isActive = CanUseSpecialPower();
			if(isActive)
			{
				float scale = !isActive ? 0.0f : glowMaxScale;
				float pulse = Mathf.Sin(Time.unscaledTime * glowPulseSpeed);
				// The squared sine stays in [0, 1], so the scale pulses between glowMaxScale and
				// glowMaxScale·(1 + glowPulseAmount).
				scale *= 1.0f + glowPulseAmount * pulse * pulse;

				// Example: a Y angle of 0 or 180 gives factor 1, while 90 gives (0)² = 0, so the
				// glow vanishes when the button is edge-on. Angles above 180 clamp to 180.
				float angle = Mathf.Clamp(button.transform.rotation.eulerAngles.y, 0.0f, 180.0f);
				float temp = (angle - 90.0f) / 90.0f;
				float scalingAmount = temp * temp;
				glow.transform.localScale = Vector3.one * scale * scalingAmount;

				if(!glow.activeSelf) glow.SetActive(true);
			}
			else if(glow.activeSelf)
			{
				glow.SetActive(false);
			}
		}
	}
}
