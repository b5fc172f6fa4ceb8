using UnityEngine;
using System.Collections.Generic;
using System;

using PrivoTro.DragonFire;
using System.Linq;

namespace PrivoTro.DragonFire {

///<summary>
/// The Player class handles the state of a player in the game.
/// 
/// It keeps track of decks, cards, mana, etc.
///</summary>
public class Player : MonoBehaviour   
{
	/// <summary>
	/// Shared by every Player instance; Setup pre-increments it, so the first uid is 1.
	/// </summary>
	private static int idCounter = 0;
	public int uid;

	private bool registered = false;
	public Mana Mana; // Mana reserve for player
	public Team Team; // Which team (player) is this?

	public Unit Hero; // The players hero (King unit)
	
	public PlayerRandom PRandom; // Random data for unit spawns, etc.

	public String Name; // Human-readable name of player.

	// Has this player card decks
	
	///<summary>
	/// Cards in players 'deck'. Cycles in with cards killed.
	///</summary>
	public Deck Deck;

	///<summary>
	/// Hand consisting of X cards, where X is the max size of hand for player.
	///</summary>
	public Hand Hand;

	///<summary>
	/// Cards currently in battle or on their way to it.
	///
	/// For every card that is played, add it to this pile, and remove it only when it has
	/// been dead for a few seconds. Use this to determine when a card should cycle back to player deck.
	///</summary>
	public DiscardPile cardsInBattle { get; private set; }
	
	///<summary>
	/// Cards that have been played from this hand.
	/// 
	/// For every card that is played, add it to this pile and remove it immediately. This is 
	/// to keep track of cards that have been played, beloning to this player profile (MetaPlayer).
	///</summary>
	public DiscardPile discardPile { get; private set; }
	


	///<summary>
	/// The battle logic.
	///</summary>
	public BattleLogic Logic { get; protected set; }

	private float cardInBattleCheckDelay = 0f;
	
	///<summary>
	/// Interval for ticking the logic to determine whether it is time to cycle cards back to player deck.
	///</summary>
	public const float CardInBattleTickCheckInterval = 0.25f; // 4x per second

	/// <summary>
	/// Cards that are played.
	/// </summary>
	public CardList playedCards { get; private set; }

	public bool shuffleDeck = true;
	public bool cycleCards = true;



	public MetaPlayer MetaPlayer
	{
		get;
		protected set;
	}

	// MemInt == Memorizing immutable int
	private MemInt _totalManaSpend;
	public int totalManaSpend { get { return _totalManaSpend; } }

	// general purpose properties
	public enum Property { 
		CurrentMana,
		CurrentMaxMana,
		CurrentManaSpeed,
		Count
	}
	
	/// <summary>
	/// Sized by the Count sentinel. Slots stay null until SetProperty stores a value, so
	/// GetPropertyType needs Setup to have run first.
	/// </summary>
	private object[] properties = new object[(int)Property.Count];
	
	private Property PropertyNameToIndex( string name ) {
		// Enum.Parse is case-sensitive and throws ArgumentException for a name that isn't a
		// Property member.
		Property propertyEnumValue = (Player.Property)System.Enum.Parse(typeof(Player.Property), name);
		return propertyEnumValue;
	}

	public float GetPropertyFloatValue( Property name ) {
		switch(name) {			
		case Player.Property.CurrentMana:
			return Mana.CurrentMana;
		case Player.Property.CurrentManaSpeed:
			return (float)Mana.currentSpeed.value;
		case Player.Property.CurrentMaxMana:
			return Mana.CurrentMaxMana;
		default:
			return 0;
		}
	}

	public float GetPropertyFloatValue( string name ) {
		return GetPropertyFloatValue(PropertyNameToIndex(name));
	}

	public Type GetPropertyType( Player.Property name ) {
		return properties[(int)name].GetType();
	}
	public Type GetPropertyType( string name ) {
		return GetPropertyType(PropertyNameToIndex(name));
	}
	
	public T GetProperty<T>( string name ) {
		return GetProperty<T>(PropertyNameToIndex(name));
	}
	/// <summary>
	/// The value is boxed and then unboxed, so T must be the exact stored type (float for the mana
	/// values, RevertablePropertyFloat for speed). Any other T throws InvalidCastException.
	/// </summary>
	public T GetProperty<T>( Player.Property name ) {
		switch(name) {
		case Player.Property.CurrentMana:
			return (T)(object)Mana.CurrentMana;
		case Player.Property.CurrentManaSpeed:
			return (T)(object)Mana.currentSpeed;
		case Player.Property.CurrentMaxMana:
			return (T)(object)Mana.CurrentMaxMana;			
		default:
			return default(T);
		}
	}
	public void SetProperty<T>(string name, T value) {
		SetProperty<T>(PropertyNameToIndex(name), value);
	}
	/// <summary>
	/// The value is cached for GetPropertyType and also written through to Mana. For Count, only
	/// the cache is written.
	/// </summary>
	public void SetProperty<T>(Player.Property name, T value) {
		properties[(int)name] = value;
		switch(name) {
		case Player.Property.CurrentMana:
			Mana.CurrentMana = (float)(object)value;
			break;
		case Player.Property.CurrentManaSpeed:
			Mana.currentSpeed = (RevertablePropertyFloat)(object)value;
			break;
		case Player.Property.CurrentMaxMana:
			Mana.CurrentMaxMana = (float)(object)value;
			break;			
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	virtual public void Awake()
	{
	}

	virtual public void Start()
	{
	}

	/// <summary>
	/// Order matters here. Hand must exist before SetMetaPlayer, because SetupDeck clears it. Logic
	/// must be set before EnsurePlayerPrepared registers this player. Mana must exist before the
	/// SetProperty calls below.
	/// </summary>
	virtual public void Setup(BattleLogic logic, MetaPlayer meta, Team team) {
		this.uid = ++idCounter;
		Name = null;
		this.Team = team;
		Mana = new Mana(PlayerConfig.ManaConfig);
		Hand = new Hand(this);
		this.Logic = logic;
		SetMetaPlayer(meta, setupDeck: true);
		discardPile = new DiscardPile(this);
		playedCards = new CardList(this);
		cardsInBattle = new DiscardPile(this);

		EnsurePlayerPrepared();
		
		SetProperty<float>(Player.Property.CurrentMana, Mana.CurrentMana);
		SetProperty<float>(Player.Property.CurrentMaxMana, Mana.CurrentMaxMana);
		// Wraps a fresh RevertablePropertyFloat that copies the current speed, then assigns it
		// back to Mana.currentSpeed.
		SetProperty<RevertablePropertyFloat>(Player.Property.CurrentManaSpeed, new RevertablePropertyFloat(Mana.currentSpeed.value));

		// The seed is whole seconds since startup, e.g. 12.7 s gives 12.
		PRandom = new PlayerRandom((int)Time.realtimeSinceStartup, -1);
	}

	public Player GetPlayerForSide(Side side)
	{
		// Any side other than Friendly resolves to the opposing team's player.
		return side == Side.Friendly ? this : Logic.GetPlayerForTeam(TeamUtil.Opponent(this.Team));
	}
	
	public Side GetSideForTeam(Team team)
	{
		return team == this.Team ? Side.Friendly : Side.Enemy;
	}

	/// <summary>
	/// Both Setup and every Update call this, so registration and reparenting happen only once per
	/// instance.
	/// </summary>
	protected void EnsurePlayerPrepared()
	{
		if(!registered) {
			PreparePlayer();
			registered = true;	
		}
	}

	protected virtual void PreparePlayer() {
		Debug.Log("First time initialization of " + this);
		Logic.RegisterPlayer(this);

		// Reparent in gameobject hierarchy
		transform.parent = BattleField.Instance.playersRoot;
	}

	public void CheatMana() {
		Mana.CurrentMaxMana += 1;
		Mana.AdjustMana(1);
	}

	/// <summary>
	/// The previous Deck object is replaced. Excluded cards are set only in PvE mode.
	/// </summary>
	protected void SetupDeck() {
		Hand.Clear();
		Deck = new Deck(this);
		
		Deck.AddCards(GetDeck());
		
		if(shuffleDeck)
			Deck.Shuffle();

		if(LevelLoader.gameSettings.Mode == GameMode.SinglePlayer) {
			Deck.excludedCards = GetExcludedCards();
		}
	}

	/// <summary>
	/// Collects deck card ids whose image matches the last stage's boss card. A duplicated id is
	/// added once per copy. With no level config, the list is empty. Last() throws if the level has
	/// no stages.
	/// </summary>
	List<int> GetExcludedCards()
	{
		List<int> excludedCards = new List<int>();

		LevelConfig levelConfig = LevelConfigs.GetLevel(LevelLoader.gameSettings.Level);
		if(levelConfig != null)
		{
			LevelStage lastStage = levelConfig.Stages.Last();
			CardConfig cardConfig = CardConfigs.GetCardById(lastStage.Boss);

			for (int i = 0; i < Deck.cards.Count; i++)
			{
				CardConfig currentCard = CardConfigs.GetCardById(Deck.cards[i]);
				if(currentCard.Image == cardConfig.Image)
				{
					excludedCards.Add(currentCard.Id);
				}
			}
		}		

		return excludedCards;
	}

	///<summary>
	///	Called when initializing this human player, overrideable.
	///
	/// This can be used to setup GPGS deck or server deck for example.
	///</summary>
	virtual public List<Card> GetDeck() {
		return MetaPlayer.Deck;
	}





	public void RegisterHero(Unit hero)
	{
		Debug.Log("Register hero " + hero + " for player " + this);
		this.Hero = hero;
	}




	public Card FindCardFromDeck(int cardId)
	{
		// The hero card is checked before the deck list. Returns null if neither matches.
		if(Hero != null && cardId == Hero.card.config.Id) {
			return Hero.card;
		}
		
		return GetDeck().FirstOrDefault(card => card.config.Id == cardId);
	}

	public void SetMetaPlayer(MetaPlayer meta, bool setupDeck = false)
	{
		this.MetaPlayer = meta;
		// A null meta still clears MetaPlayer, but the deck is left untouched.
		if(meta != null) {
			if(setupDeck) {
				SetupDeck();
			}
		}
	}

	///<summary>
	///	Set up hero and decks according to meta player info.
	///</summary>
	virtual public void PrepareForLevel() {
		Vector3 unitPosition = Logic.Level.GetInitialHeroPositionWithScroll(Team);
		Logic.AddUnit(GetBossCard(), unitPosition, Team, hero: true);
		ClearBattleData();
	}

	virtual protected Card GetBossCard() {
		Card card = MetaPlayer.FindCardByNameKey("Hero");
		card.ApplyPlayerLevelToHero(MetaPlayer);
		return card;
	}

	virtual public bool IsRemoteProxy() {
		return false;
	}

	///<summary>
	///	Clear player units and battle related data.
	///</summary>
	public void ClearBattleData() {
		GetDeck().ForEach( c => c.ClearBattleData() );
	}

	///<summary>
	///	Tick the players battle logic, time that has passed in seconds as parameter.
	///</summary>
	virtual public void Tick(float delta) {
		Mana.Tick(delta);

		// The counter resets to 0 and drops any overshoot. With 0.1 s ticks the check runs every
		// third tick (0.3 s), not every 0.25 s.
		cardInBattleCheckDelay += delta;
		if(cardInBattleCheckDelay > CardInBattleTickCheckInterval) {
			cardInBattleCheckDelay = 0f;
			
			// A card stays in battle while any unit counts for it. Such a unit is of that card, or
			// its direct parent is. It must also be controlled by this player: same team and not
			// mind controlled, or other team and mind controlled.
			cardsInBattle.cards.RemoveAll( cardId => {
				int units = Logic.units.Values.Count( unit => {
					if(unit.card.config.Id != cardId) {
						if(unit.parentId == -1)
							return false;
						Unit parent = Logic.GetCharacter(unit.parentId);
						if(parent == null)
							return false;
						if(parent.card.config.Id != cardId)
							return false;
					}
						
					bool sameTeam = unit.team == Team;
					bool mindControlled = unit.HasTag(StringHash.MindControlled);
					
					return (sameTeam && !mindControlled) || (!sameTeam && mindControlled);
				});
				
				if(units > 0)
					return false;

				// A card moves to the discard pile only once none of its units remain.
				discardPile.Add(cardId);
				return true;
			});
		}
		
		if(Deck.isEmpty) {
			if(shuffleDeck)
				discardPile.Shuffle();
			
			// while discard pile is not empty, take cards from the pile
			// and add those that are original cards in the deck back to player deck
			
			while(discardPile.cards.Count > 0) {
				int card = discardPile.GetFromTopAndRemove();
				if(card != -1 && MetaPlayer.HasCardInDeck(card)) {					
					Deck.Add(card);
					Debug.Log ("Add after reshuffle " + card + ", deck: " + string.Join(",", Deck.cards.Select(x => string.Empty + x).ToArray()));
				}
			}
		}

		// Dealing stops at hand size, at an empty deck, or when DealCard reports nothing dealt.
		while(Hand.cards.Count < Hand.HandSize && !Deck.isEmpty && cycleCards == true) {
			Debug.Log ("Dealing, deck before: " + string.Join(",", Deck.cards.Select(x => string.Empty + x).ToArray()));
			bool dealt = DealCard();
			if(!dealt) break;
		}
	}
	
	///<summary>
	///	Update Player state, call this per frame.
	///</summary>
	virtual public void Update() {
		EnsurePlayerPrepared();
	}

	
	override public string ToString() {
		return "Player team " + Team;
	}

	///<summary>
	///	Get the weapon the player has equipped.
	///</summary>
	public Weapon GetHeroWeapon()
	{
		GearConfig weaponGear = MetaPlayer.ActiveGear.Find( g => g.slot == GearType.Weapon );
		return weaponGear != null ? weaponGear.weapon : null;
	}


	public void PlayCard(int cardId, Vector3 position)
	{
		Card card = FindCardFromDeck(cardId);

		Card heroWeaponCard = MetaPlayer.GetHeroWeaponPowerCard();

		// The hero weapon power card is used only when the id isn't found in the deck. It is
		// played through the Hero and never cycled.
		if(card == null && heroWeaponCard != null && cardId == heroWeaponCard.config.Id) {
			PlayCard(card: heroWeaponCard, position: position, unit: Hero, cycleCard: false);
			return;
		}

		PlayCard(card: card, position: position);
	}

	private void PlayCard(Card card, Vector3 position, Unit unit = null, bool cycleCard = true)
	{
		// Without enough mana, nothing changes except the warning. Mana is deducted before the
		// effect is activated.
		if(Mana.HasMana(card.config.ManaCost)) {
			Mana.AdjustMana(-card.config.ManaCost);
			card.exp.session.AddPlayCount();
			
			ActivateCardEffect(card, position, unit );

			Hand.RemoveCard(card.config.Id);
			playedCards.Add(card.config.Id);
			// A card kept out of cardsInBattle never reaches the discard pile, so it never returns
			// to the deck.
			if(cycleCard) {
				cardsInBattle.Add(card.config.Id);
			}

			Messenger<int, Player>.Broadcast("CardPlayed", card.config.Id, this);

			// Only the local team's hand UI is notified.
			if(Team == BattleField.Instance.handler.Logic.LocalTeam) {
				Messenger<int>.Broadcast("RemoveCardFromHand", card.config.Id, MessengerMode.REQUIRE_LISTENER);
			}

		} else {
			Debug.LogWarning("Trying to play a card without enough mana, card ID: " + card.config.NameKey + " current mana: " + Mana.CurrentMana + " cost: " + card.config.ManaCost);
		}
	}

	virtual public void ActivateCardEffect( Card card, Vector3 position, Unit unit )
	{
		UpdateTotalManaSpend(card.config.ManaCost);
		
		if(card.config.Type == CardType.Spell && Hero.handler != null) {
			Hero.heroHandler.PlaySpellCard(card.config.NameKey);
		}
		
		var powerHandler = BattleField.Instance.handler.Logic.powerHandler;
		powerHandler.ActivatePlayCard( card, position, unit, this );
	}
	
	/// <summary>
	/// The hero handler plays the unit only for a top-level (parentId -1), non-hero unit card with
	/// no setup bits. Every other case activates the unit directly.
	/// </summary>
	public void ActivatePlayedUnitCard(int cardId, int parentId, Team team, Unit unit, Vector3 position, double timeStamp = -1d, int setupBitMask = 0)
	{
		CardConfig cfg = CardConfigs.GetCardById(cardId);
		bool cardPlayed = 	parentId == -1 &&										
							(Logic.GetPlayerForTeam(team).Hero != null) && 
							(Logic.GetPlayerForTeam(team).Hero.heroHandler != null);

		bool cardIsUnit = (cfg.Type == CardType.Character) && (!unit.isHero);
		// True only when setupBitMask is 0; any set bit counts as a setup command.
		bool notSetupCommand = (setupBitMask & -1) == 0;
	
		if(cardPlayed && cardIsUnit && notSetupCommand) {
			Logic.GetPlayerForTeam(team).Hero.heroHandler.PlayUnitCard(unit, position, timeStamp);
		}
		else {
			unit.Activate();
		}
	}
	
	/// <summary>
	/// Spells never enter cardsInBattle. Units enter only when recycleToDeck is true.
	/// </summary>
	public void SpawnCard(Card card, Vector3 position, bool grounded = true, bool recycleToDeck = true )
	{
		if(Debug.isDebugBuild || AutoBuilderVersion.EnableCheats) {
			if(ScrollBattleConfig.Instance != null && ScrollBattleConfig.Instance.onlyBosses && card.config.CharacterConfig != null && !card.config.CharacterConfig.Tags.Contains("Boss")) {
				// Skip non-boss units if we bring in onlyBosses cheat.
				return;
			}
		}

		if(card.config.Type == CardType.Spell) {
			SpawnSpell( card );
			return;
		}

		if(recycleToDeck)
			cardsInBattle.Add(card.config.Id);
		SpawnUnit( card, position, grounded );
	}
	
	private void SpawnUnit( Card card, Vector3 position, bool grounded) {
		if(grounded) {
			// The caller's y is replaced by a height that avoids overlapping existing units.
			position.y = PowerSystem.SpawnEffect.GetNonOverlappingSpawnHeight(position, card.isFlying);
		}

		BattleField.Instance.handler.Logic.AddUnit( card, position, Team, false, -1, -2);
	}
	
	virtual protected void SpawnSpell( Card card ) {
		//	Activate spell cards immediately.
		var position = GetRandomPositionInsidePlayBounds( card );
		
		var powerHandler = BattleField.Instance.handler.Logic.powerHandler;
		powerHandler.ActivatePlayCard( card, position, null, this );
	}

	/// <summary>
	/// Deal a card from the players deck to hand.
	/// </summary>
	public bool DealCard() {

		// -1 means the deck is empty; the hand is then left unchanged.
		int cardId = Deck.GetFromTopAndRemove();
		if(cardId != -1) {
			Hand.Add(cardId);
			if(Team == BattleField.Instance.handler.Logic.LocalTeam) {
				Debug.Log("Dealing card " + cardId);
				Messenger<int>.Broadcast("AddCardToHand", cardId, MessengerMode.REQUIRE_LISTENER);
			}
			return true;
		}

		return false;
	}




	/// <summary>
	/// Rebuilds the existing Deck from name keys. Unlike the parameterless overload, it does not
	/// set excludedCards.
	/// </summary>
	public void SetupDeck(string[] deck) {
		Deck.Clear();
		Hand.Clear();

		List<Card> cards = new List<Card>();
		foreach(string cardConfigName in deck) {
			Card card = MetaPlayer.FindCardByNameKey(cardConfigName);
			cards.Add(card);
			Debug.Log("Add card " + cardConfigName + "(" + card + ") to " + this + "(" + Team + ")");
		}
		
		Deck.AddCards(cards);

		if(shuffleDeck)
			Deck.Shuffle();
	}



	
	/// <summary>
	/// Internal the create unit, called only on handler's logic owner.
	/// </summary>
	/// <returns>The create unit.</returns>
	public List<Unit> InternalCreateUnit(int cardId) {
		List<Unit> units = new List<Unit>();
		CardConfig config = CardConfigs.GetCardById(cardId);

		for(int i = 0; i < config.unitCount; ++i) {
			string ingameAsset = config.GetIngameAsset(i);
			
			AssetConfig assetConfig = GameManagers.Instance.AssetConfigs.FindAssetConfig(ingameAsset);
			if(assetConfig == null) {
				Debug.LogError("Ingame asset " + ingameAsset + " not found for card " + cardId);
				return null;
			}
			
			GameObject unitPrefab = AssetManagement.Instance.AssetCache.GetAsset<GameObject>(assetConfig.Bundle, assetConfig.Name);
			GameObject unitGameObject = GameObject.Instantiate(unitPrefab) as GameObject;
			unitGameObject.transform.parent = BattleField.Instance.unitsRoot;
				
			Unit unit = null;
			UnitData unitData = unitGameObject.GetComponent<UnitData>();
			// UnitData prefabs get a Unit added and have their visual references copied onto it.
			// Other prefabs must already carry a Unit.
			if(unitData == null) {
				unit = unitGameObject.GetComponent<Unit>();
				if(unit == null) {
					throw new System.Exception(assetConfig.Name + " lacks both Unit/UnitData");
				}
				units.Add(unit);
			} else {
				unit = unitGameObject.AddComponent<Unit>();
				unit.shadow = unitData.shadow;
				unit.sourceHeight = unitData.data.sourceHeight;
				unit.body = unitData.body;
				unit.visualRoot = unitData.visualRoot;
				units.Add(unit);
			}
		}
		
		return units;
	}
	
	/// <summary>
	/// Gets a position that can be used for spawning a unit or a spell.
	/// 
	/// Prewarm of spell effect uses this too.
	/// </summary>
	protected Vector3 GetRandomPositionInsidePlayBounds(Card card) {
		float padding = 0f;
		float divider = 1f;
		if(card.config.Type == CardType.Spell) {
			padding = 0f;
			divider = 1f;
		} else if(card.config.Type == CardType.Character) {
			padding = 0.5f + card.config.GetCardPlacementRadius();
			divider = 0.33f;
		}
		
		BattleAreaBounds bounds = BattleAreaBounds.Instance;
		float z = UnityEngine.Random.Range(bounds.frontBound + padding, bounds.backBound - padding);
		
		Vector2 xBounds = bounds.GetBattleAreaBounds(z);
		
		float x = UnityEngine.Random.Range(divider * (xBounds.y - xBounds.x), padding);
		
		if(Team == Logic.LocalTeam) {
			x += xBounds.x;
		} else {
			x = xBounds.y - x;
		}
		
		Vector3 pos = new Vector3(x, 0, z);
		
		return pos;
	}
	
	/// <summary>
	/// Internal the create projectile.
	/// </summary>
	/// <returns>The create projectile.</returns>
	/// <param name="projectileAssetId">Projectile asset identifier.</param>
	public Projectile InternalCreateProjectile(string projectileAssetId) {
		AssetConfig assetConfig = GameManagers.Instance.AssetConfigs.FindAssetConfig(projectileAssetId);
		if(assetConfig == null) Debug.LogError("Asset " + projectileAssetId + " not found!");
		GameObject projectilePrefab = AssetManagement.Instance.AssetCache.GetAsset<GameObject>(assetConfig.Bundle, assetConfig.Name);
		GameObject projectileGameObject = GameObject.Instantiate(projectilePrefab) as GameObject;
		projectileGameObject.transform.parent = BattleField.Instance.unitsRoot;
		Projectile projectile = projectileGameObject.GetComponent<Projectile>();

		return projectile;
	}

	/// <summary>
	/// The base player only logs. Multiplayer effect activation relies on an override.
	/// </summary>
	virtual public void ActivateEffect( PrivoTro.DragonFire.PowerSystem.ActiveEffectData data )
	{
		Debug.LogError("Tried to invoke Player.ActivateEffect in non-MP mode!");
	}

	public void DeactivateEffects(PrivoTro.DragonFire.PowerSystem.ActiveEffectData.DeactivateEffectData[] data)
	{
		Logic.powerHandler.DeactivateEffects( data );
	}
	
	/// <summary>
	/// Every card whose effect is activated is counted here, including the hero weapon card.
	/// </summary>
	protected void UpdateTotalManaSpend(int manaCost)
	{
		_totalManaSpend = _totalManaSpend + manaCost;
	}
}

}
