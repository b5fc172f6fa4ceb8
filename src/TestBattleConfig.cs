/*
 * Drives the test battle scene. It moves the player's deck aside on Awake and appends it back on
 * destroy. It also registers Messenger handlers for unit selection, spawning, removal, closed
 * menus and boss entrance, and supplies a TestBattleHandler when the battle field asks for one.
 * After the base Start, it builds a hidden spawn entry for each card config, plus buttons for each
 * unit state and direction, and routes the UI toggles and latency field into TestBattleLogic
 * flags. Cards picked in the card list menu collect in requiredUnitsToLoad, and closing a menu
 * loads their assets with the battle paused, then shows the matching spawn entries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PrivoTro.DragonFire;
using PrivoTro.DragonFire.Simulation;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace PrivoTro.DragonFire
{
[RequireComponent(typeof(ScrollBattleLoader))]
public class TestBattleConfig : TestBattleConfigBase
{
	public static readonly Color EvenBg = new Color(0, 0, 0, 0.5f);
	public static readonly Color OddBg = new Color(0.3f, 0.3f, 0.3f, 0.5f);

	[Header("UI references")]
	public Toggle simulateUnitAnimationsToggle;
	public Toggle muteUnitToggle;
	public Toggle onlySelectedActiveToggle;
	public InputField latencySimulationValue;
	/// <summary>
	/// Set while the latency handler rewrites its own field, so the change event raised by that
	/// rewrite skips the parse branch.
	/// </summary>
	bool ignoreTextChange = false;

	public Text selectedUnitText;

	public TestSpawnUnit spawnUnitPrefab;
	public TestUnitState testUnitStatePrefab;
	public TestUnitDirection testUnitDirectionPrefab;
	public RectTransform spawnUnitContainer;
	public RectTransform testStatesContainer;
	public RectTransform testDirectionsContainer;

	private TestBattleHandler handler;
	/// <summary>
	/// Null until OnBattleHandlerCreationRequest has stored a handler. The toggle handlers and
	/// sound filter depend on it.
	/// </summary>
	TestBattleLogic logic { get { return handler.Logic as TestBattleLogic; } }
	List<TestSpawnUnit> spawnUnits = new List<TestSpawnUnit>();
	/// <summary>
	/// Card ids chosen in this session. The set drives both asset loading and which spawn entries
	/// are shown.
	/// </summary>
	private HashSet<int> requiredUnitsToLoad = new HashSet<int>();
	List<Card> originalDeck = new List<Card>();

	protected void Awake()
	{
		// The deck is emptied here and restored in OnDestroy by appending the stashed cards.
		if (ClientMetaGame.MetaPlayer != null)
		{
			originalDeck.AddRange(ClientMetaGame.MetaPlayer.Deck);
			ClientMetaGame.MetaPlayer.Deck.Clear();
		}
		Messenger<Unit>.AddListener("TestBattleUnitSelected", OnUnitSelected);
		Messenger<int>.AddListener("TestBattleUnitRemove", UnloadUnit);
		Messenger<Card, bool, Vector3>.AddListener("TestBattleUnitSpawn", SpawnUnit);
		Messenger<string>.AddListener("ClosedMenuState", OnMenuStateClosed);
		Messenger.AddListener("BossEntranceComplete", OnBossEntranceComplete);
		BattleField.BattleHandlerCreationRequest += OnBattleHandlerCreationRequest;
	}

	protected void OnDestroy()
    {
	    if (ClientMetaGame.MetaPlayer != null)
	    {
		    ClientMetaGame.MetaPlayer.Deck.AddRange(originalDeck);
	    }
	    Messenger<Unit>.RemoveListener("TestBattleUnitSelected", OnUnitSelected);
	    Messenger<int>.RemoveListener("TestBattleUnitRemove", UnloadUnit);
	    Messenger<Card, bool, Vector3>.RemoveListener("TestBattleUnitSpawn", SpawnUnit);
	    Messenger<string>.RemoveListener("ClosedMenuState", OnMenuStateClosed);
		Messenger.RemoveListener("BossEntranceComplete", OnBossEntranceComplete);
		// Removing the sound filter does no harm even if Start never added it.
		DragonFireSound.soundFilterer -= soundFilter;
	    BattleField.BattleHandlerCreationRequest -= OnBattleHandlerCreationRequest;
	}

	protected override IEnumerator Start()
	{
		// Runs the base Start first, so the battle canvas is hidden and the baseline asset lists
		// are recorded before anything below.
		yield return StartCoroutine(base.Start());
		if (GameManagers.Loaded)
		{
			ResetMusic();

			// The toggles are reset before their listeners are attached, so these assignments
			// never reach the logic.
			simulateUnitAnimationsToggle.isOn = false;
			muteUnitToggle.isOn = false;
			onlySelectedActiveToggle.isOn = false;
			simulateUnitAnimationsToggle.onValueChanged.AddListener(OnSimulateUnitsChange);
			muteUnitToggle.onValueChanged.AddListener(OnMuteUnselected);
			onlySelectedActiveToggle.onValueChanged.AddListener(OnOnlySelectedActive);
			latencySimulationValue.onValueChanged.AddListener(OnLatencySimulationChanged);
			
			// The prefab is only a template. Each clone is placed beside it and stays hidden until
			// LoadUnitsAndWait shows it.
			spawnUnitPrefab.gameObject.SetActive(false);
			var cardConfigs = CardConfigs.GetCardConfigs();
			if (cardConfigs != null)
			{
				foreach (var cardConfig in cardConfigs)
				{
					var entry = cardConfig.Value;
					if (entry != null)
					{
						TestSpawnUnit spawnUnit = Instantiate(spawnUnitPrefab);
						spawnUnit.transform.SetParent(spawnUnitPrefab.transform.parent, false);
						spawnUnit.gameObject.SetActive(false);
						spawnUnit.Init(new Card(entry));
						spawnUnits.Add(spawnUnit);
					}
				}
			}
			// Adds one state button per Unit.State value, then two extra buttons for
			// TestUnitState.State values.
			foreach (Unit.State state in System.Enum.GetValues(typeof(Unit.State)))
			{
				TestUnitState unitState = Instantiate(testUnitStatePrefab);
				unitState.transform.SetParent(testStatesContainer.transform, false);
				unitState.gameObject.SetActive(true);
				unitState.Init(state);
			}
			{
				TestUnitState unitState = Instantiate(testUnitStatePrefab);
				unitState.transform.SetParent(testStatesContainer.transform, false);
				unitState.gameObject.SetActive(true);
				unitState.Init(TestUnitState.State.BossEntrance);
			}
			{
				TestUnitState unitState = Instantiate(testUnitStatePrefab);
				unitState.transform.SetParent(testStatesContainer.transform, false);
				unitState.gameObject.SetActive(true);
				unitState.Init(TestUnitState.State.SpawnActivation);
			}
			foreach (Direction direction in System.Enum.GetValues(typeof(Direction)))
			{
				TestUnitDirection unitDirection = Instantiate(testUnitDirectionPrefab);
				unitDirection.transform.SetParent(testDirectionsContainer.transform, false);
				unitDirection.gameObject.SetActive(true);
				unitDirection.Init(direction);
			}
			// Added only when the managers are loaded, but removed unconditionally in OnDestroy.
			DragonFireSound.soundFilterer += soundFilter;
		}
	}

	void OnSimulateUnitsChange(bool simulateAnimations)
	{
		logic.simulateAnimations = simulateAnimations;
	}
	void OnOnlySelectedActive(bool onlySelectedActive)
    {
	    logic.onlySelectedActive = onlySelectedActive;
    }

	void OnMuteUnselected(bool muteUnselected)
	{
		logic.muteUnselected = muteUnselected;
	}
	
	void OnLatencySimulationChanged(string value)
	{
		// An empty field stores -1, the same value used when zero is typed.
		if (string.IsNullOrEmpty(value))
		{
			logic.latencySimulationValue = -1f;
		}
		else if (!ignoreTextChange)
		{
			int latency = -1;
			// When parsing fails, int.TryParse leaves latency at 0, so non-numeric text clears the
			// field below. Values above the poor-connection threshold are cut down to the
			// threshold.
			if (int.TryParse(value, out latency) && latency > PVPConfigs.PVPPoorConnectionThreshold)
			{
				latency = (int)PVPConfigs.PVPPoorConnectionThreshold;
			}
			ignoreTextChange = true;
			if (latency == 0)
			{
				logic.latencySimulationValue = -1f;
				latencySimulationValue.text = string.Empty;
			}
			else
			{
				// Stored divided by 1000: typing 250 stores 0.25 and writes 250 back to the field.
				logic.latencySimulationValue = latency / 1000f;
				latencySimulationValue.text = $"{latency}";
			}
		}
		// Cleared on every path, including the nested call raised by the text write above.
		ignoreTextChange = false;
	}

	void OnBossEntranceComplete()
	{
		ResetMusic();
	}

	void ResetMusic()
	{
		OnDemandSingletonMonoBehaviour<Music>.Instance.SetState("Battle_Adv");
	}

	public void EnableZap(bool value)
	{
		logic.zapEnabled = value;
	}

	public void OnUnitSelected(Unit unit)
	{
		logic.selectedUnit = unit;
		selectedUnitText.text = "Selected unit: " + unit;
	}
	
	private BattleHandler OnBattleHandlerCreationRequest(BattleField battleField)
	{
		// Stores the handler so the logic property can reach the TestBattleLogic that the handler
		// sets up.
		return handler = battleField.GetOrAddComponent<TestBattleHandler>();
	}

	private bool soundFilter(string eventName, GameObject gameObject)
	{
		// With muting on, only sounds from the selected unit's GameObject pass. If no unit is
		// selected, every sound passes.
		if (logic.muteUnselected)
		{
			return logic.selectedUnit == null || logic.selectedUnit.gameObject == gameObject;
		}
		return true;
	}

	public void OpenCardListMenu()
	{
		// The battle stays paused until a menu closes and LoadUnitsAndWait resumes it.
		Pause(true);
		Messenger<string, object>.Broadcast("InSceneMenuState", "CardListMenu", (object)new PrivoTro.DragonFire.Simulation.CardListMenu.Options
		{
			// Adding a card records its id and refreshes the list, so the Filter below hides cards
			// that are already chosen.
			OnCardAdd = (cardList, card) =>
			{
				requiredUnitsToLoad.Add(card.config.Id);
				cardList.UpdateItems();
			},
			Filter = card => !requiredUnitsToLoad.Contains(card.config.Id)
		});
	}

	private Unit hero
	{
		get
		{
			// Returns the first hero not on PlayerA, or null if there is none. Player spawns pass
			// this hero to ActivateCardEffect.
			foreach (KeyValuePair<int, Unit> kvp in SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.units)
			{
				Unit unit = kvp.Value;
				if (unit.team != Team.PlayerA && unit.isHero)
				{
					return unit;
				}
			}
			return null;
		}
	}
	
	public void SpawnUnit(Card card, bool spawnEnemy, Vector3 position)
	{
		// Enemy cards are spawned for PlayerB. Own cards go through PlayerA's card effect, using
		// the hero found above.
		var team = spawnEnemy ? Team.PlayerB : Team.PlayerA;
		Player player = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.GetPlayerForTeam(team);
		if (spawnEnemy)
		{
			player.SpawnCard(card, position, true);
		}
		else
		{
			player.ActivateCardEffect(card, position, hero);
		}
	}

	void OnMenuStateClosed(string arg1)
	{
		// Any closed menu state triggers a reload, because the state name is not checked.
		StartCoroutine(LoadUnitsAndWait());
	}

	IEnumerator LoadUnitsAndWait()
	{
		Pause(true);
		yield return StartCoroutine(LoadUnits(requiredUnitsToLoad));
		var i = 0;

		foreach (TestSpawnUnit spawnUnit in spawnUnits)
		{
			var config = spawnUnit.card.config;
			var show = config != null && requiredUnitsToLoad.Contains(config.Id);
			// The counter advances only for shown entries, so visible rows alternate even, odd,
			// even no matter how many are hidden.
			var even = show && (i++%2 == 0);
			spawnUnit.Show(show, even);
		}

		Pause(false);
	}

	public void DestroyAll()
	{
		foreach (KeyValuePair<int, Unit> kvp in SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.units)
		{
			Unit unit = kvp.Value;
			// Destroys every unit except PlayerA's hero.
			if (unit != null && (!unit.isHero || unit.team != Team.PlayerA))
			{
				SingletonMonoBehaviour<BattleField>.Instance.handler.DestroyUnit(kvp.Value);
			}
		}
	}

	public void UnloadUnit(int cardId)
	{
		// Dropping an id and reloading hides that card's spawn entry and leaves it out of the next
		// asset load.
		requiredUnitsToLoad.Remove(cardId);
		StartCoroutine(LoadUnitsAndWait());
	}

	public void MainMenu()
	{
		LevelLoader.LoadMainMenu(true);
	}
	
	public void Simulation() 
	{
		LevelLoader.LoadScene("SimulationScene", true);
	}
}
}
