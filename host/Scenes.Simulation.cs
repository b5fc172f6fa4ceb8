using PrivoTro.DragonFire;
using PrivoTro.DragonFire.Simulation;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterSimulation()
		{
			EngineHost.RegisterScene("TestUnits", BuildTestUnits);
			EngineHost.RegisterScene("SimulationScene", BuildSimulationScene);
		}

		/// <summary>
		/// The developers' unit test scene: its loader adds BattleScene; the panel lists the
		/// units chosen from the card list, each dragged onto the field (left side friend, right
		/// side enemy), the unit states and directions to try, and its switches.
		/// </summary>
		private static void BuildTestUnits()
		{
			GameObject canvas = Canvas("TestUnitsCanvas");
			TestBattleConfig config = canvas.AddComponent<TestBattleConfig>();
			config.simulateUnitAnimationsToggle = Child<Toggle>(canvas, "SimulateAnimationsToggle");
			config.muteUnitToggle = Child<Toggle>(canvas, "MuteUnselectedToggle");
			config.onlySelectedActiveToggle = Child<Toggle>(canvas, "OnlySelectedActiveToggle");
			// The zap toggle is the only one not kept on the config; its value goes straight to
			// EnableZap on each change.
			Child<Toggle>(canvas, "ZapToggle").onValueChanged.AddListener(config.EnableZap);
			config.latencySimulationValue = Child<InputField>(canvas, "LatencySimulation");
			config.selectedUnitText = Child<Text>(canvas, "SelectedUnitText");

			config.spawnUnitContainer = (RectTransform)Child(canvas, "SpawnUnits").transform;
			GameObject row = Child(config.spawnUnitContainer.gameObject, "SpawnUnit");
			config.spawnUnitPrefab = row.AddComponent<TestSpawnUnit>();
			config.spawnUnitPrefab.background = row.AddComponent<Image>();
			config.spawnUnitPrefab.cardName = Child<Text>(row, "CardName");
			// A null target adds no persistent call, so the spawn button does nothing until a
			// listener is added through spawnButton.
			config.spawnUnitPrefab.spawnButton = RowButton(row, "SpawnButton", null, null);
			// The row is the template that copies are made from. Persistent calls aimed at its own
			// component are rebound to each copy's component when it is instantiated, so Stickers
			// and Remove act on the row that was pressed.
			RowButton(row, "StickersButton", config.spawnUnitPrefab, "Stickers");
			RowButton(row, "RemoveButton", config.spawnUnitPrefab, "Remove");

			config.testStatesContainer = (RectTransform)Child(canvas, "UnitStates").transform;
			config.testUnitStatePrefab = Child<TestUnitState>(canvas, "UnitState");
			config.testUnitStatePrefab.stateText = Child<Text>(config.testUnitStatePrefab.gameObject, "StateText");
			config.testUnitStatePrefab.gameObject.SetActive(false);
			config.testDirectionsContainer = (RectTransform)Child(canvas, "UnitDirections").transform;
			config.testUnitDirectionPrefab = Child<TestUnitDirection>(canvas, "UnitDirection");
			config.testUnitDirectionPrefab.stateText = Child<Text>(config.testUnitDirectionPrefab.gameObject, "StateText");
			config.testUnitDirectionPrefab.gameObject.SetActive(false);

			Button(canvas, "AddUnitsButton", config.OpenCardListMenu);
			Button(canvas, "DestroyAllButton", config.DestroyAll);
			Button(canvas, "SimulationButton", config.Simulation);
			Button(canvas, "MainMenuButton", config.MainMenu);
			GameObject menus = InSceneMenus(canvas);
			BuildCardListMenu(menus);
			BuildTechTreeMenu(menus);
		}

		/// <summary>
		/// The battle simulator: its loader adds BattleScene, where two AI decks fight round
		/// after round; the menus edit a simulation (both decks, the global settings, its name),
		/// list the stored ones and show their results.
		/// </summary>
		private static void BuildSimulationScene()
		{
			GameObject canvas = Canvas("SimulationCanvas");
			SimulationBattleConfig config = canvas.AddComponent<SimulationBattleConfig>();
			Button(canvas, "NewSimulationButton", config.NewSimulation);
			Button(canvas, "SimulationsButton", config.ShowSimulations);
			Button(canvas, "GlobalsButton", config.EditGlobals);
			Button(canvas, "StopSimulationButton", config.StopSimulation);
			Button(canvas, "TestUnitsButton", config.GoToTestUnits);
			Button(canvas, "MainMenuButton", config.MainMenu);
			GameObject menus = InSceneMenus(canvas);

			SimulationMenu simulation = InSceneMenu<SimulationMenu>(menus, "SimulationMenu");
			simulation.simulationNameInput = Child<InputField>(simulation.gameObject, "SimulationName");
			// Every keystroke in the name field is passed straight to SetSimulationName, not only
			// the final value.
			simulation.simulationNameInput.onValueChanged.AddListener(simulation.SetSimulationName);
			// DeckA and DeckB are built alike; the menu tells them apart only by which field holds
			// them.
			simulation.handListViewA = DeckList(simulation.gameObject, "DeckA");
			simulation.handListViewB = DeckList(simulation.gameObject, "DeckB");
			simulation.globalDataView = GlobalView(simulation.gameObject);
			GameObject results = Child(simulation.gameObject, "Results");
			simulation.resultsView = results.AddComponent<SimulationResultListView>();
			// One result row is built as the template of the results list; its seven texts are
			// bound by field.
			SimulationResultItemView result = Child<SimulationResultItemView>(results, "Result");
			result.iterationText = Child<Text>(result.gameObject, "Iteration");
			result.outcomeText = Child<Text>(result.gameObject, "Outcome");
			result.durationText = Child<Text>(result.gameObject, "Duration");
			result.player1HPText = Child<Text>(result.gameObject, "Player1HP");
			result.player2HPText = Child<Text>(result.gameObject, "Player2HP");
			result.player1DMGText = Child<Text>(result.gameObject, "Player1DMG");
			result.player2DMGText = Child<Text>(result.gameObject, "Player2DMG");
			simulation.resultsView.itemTemplate = result;
			Button(simulation.gameObject, "SimulateButton", simulation.Simulate);
			Button(simulation.gameObject, "SaveResultsButton", simulation.SaveResults);
			Button(simulation.gameObject, "CopyResultsButton", simulation.CopyResults);
			Button(simulation.gameObject, "CloseButton", simulation.OnBackKeyPressed);

			SimulationsMenu simulations = InSceneMenu<SimulationsMenu>(menus, "SimulationsMenu");
			GameObject list = Child(simulations.gameObject, "Simulations");
			simulations.simulationView = list.AddComponent<SimulationListView>();
			SimulationItemView item = Child<SimulationItemView>(list, "Simulation");
			item.text = Child<Text>(item.gameObject, "Text");
			// Persistent calls on the item, as in RowButton, so each copy of the row opens, reruns
			// or removes its own simulation.
			RowButton(item.gameObject, "OpenButton", item, "OpenSimulation");
			RowButton(item.gameObject, "SimulateAgainButton", item, "SimulateAgain");
			RowButton(item.gameObject, "RemoveButton", item, "Remove");
			simulations.simulationView.itemTemplate = item;
			Button(simulations.gameObject, "CloseButton", simulations.OnBackKeyPressed);

			SimulationGlobalMenu globals = InSceneMenu<SimulationGlobalMenu>(menus, "SimulationGlobalMenu");
			globals.simulationGlobalView = GlobalView(globals.gameObject);
			Button(globals.gameObject, "CloseButton", globals.OnBackKeyPressed);

			// Each scene builds its own card list and tech tree menus; TestUnits builds the same
			// two.
			BuildCardListMenu(menus);
			BuildTechTreeMenu(menus);
		}

		/// <summary>
		/// The holder of a scene's own menus, pushed over the topmost menu by name.
		/// </summary>
		private static GameObject InSceneMenus(GameObject canvas)
		{
			GameObject menus = Child(canvas, "InSceneMenuStates");
			menus.AddComponent<InSceneMenuStates>();
			return menus;
		}

		private static T InSceneMenu<T>(GameObject menus, string name) where T : MenuState
		{
			GameObject canvas = Canvas(name);
			// Passing false keeps the canvas's local position, rotation and scale instead of
			// preserving its world placement under the new parent.
			canvas.transform.SetParent(menus.transform, false);
			// Every in-scene menu starts inactive until it is pushed.
			canvas.SetActive(false);
			T state = canvas.AddComponent<T>();
			// The id is the name the menu was built under, so a push by that name finds it.
			state.id = name;
			state.parentStatesVisible = true;
			return state;
		}

		/// <summary>
		/// The card picker: every card, a row each with its add and remove buttons, and a filter
		/// by id or name.
		/// </summary>
		private static void BuildCardListMenu(GameObject menus)
		{
			CardListMenu menu = InSceneMenu<CardListMenu>(menus, "CardListMenu");
			menu.cardListView = CardList<CardListView>(menu.gameObject, "Cards");
			// The filter is applied on every change of the text, not on submit.
			Child<InputField>(menu.gameObject, "Filter").onValueChanged.AddListener(menu.cardListView.FilterBy);
			Button(menu.gameObject, "CloseButton", menu.OnBackKeyPressed);
		}

		/// <summary>
		/// A card's tech tree: its sticker grid (a toggle per cell), the star level buttons, the
		/// duplicates, the evolve button, and the card's stats.
		/// </summary>
		private static void BuildTechTreeMenu(GameObject menus)
		{
			SimpleTechTreeMenu menu = InSceneMenu<SimpleTechTreeMenu>(menus, "SimpleTechTreeMenu");
			menu.techtreeText = Child<Text>(menu.gameObject, "TechTreeText");
			GameObject list = Child(menu.gameObject, "Stickers");
			TechTreeStickerListView stickers = menu.stickerListView = list.AddComponent<TechTreeStickerListView>();
			TechTreeStickerItemView sticker = Child<TechTreeStickerItemView>(list, "Sticker");
			Toggle toggle = Child<Toggle>(sticker.gameObject, "Toggle");
			// The toggle's image is the new Image, which the toggle uses as its target graphic.
			toggle.image = toggle.gameObject.AddComponent<Image>();
			sticker.effectNameText = Child<Text>(sticker.gameObject, "EffectName");
			sticker.effectValueText = Child<Text>(sticker.gameObject, "EffectValue");
			sticker.stateNameText = Child<Text>(sticker.gameObject, "StatName");
			sticker.statText = Child<Text>(sticker.gameObject, "Stat");
			stickers.itemTemplate = sticker;
			// Six level buttons, Level0 to Level5; the array's length sets how many are looked up.
			stickers.levelButtons = new Toggle[6];
			for (int i = 0; i < stickers.levelButtons.Length; i++)
			{
				stickers.levelButtons[i] = Child<Toggle>(menu.gameObject, "Level" + i);
			}
			stickers.duplicatesInput = Child<InputField>(menu.gameObject, "Duplicates");
			stickers.duplicatesRequired = Child<Text>(menu.gameObject, "DuplicatesRequired");
			Button(menu.gameObject, "EvolveButton", stickers.Evolve);
			Button(menu.gameObject, "CardPopupButton", stickers.OpenCardPopup);
			GameObject stats = Child(menu.gameObject, "Stats");
			menu.statListView = stats.AddComponent<CardStatListView>();
			CardStatItemView stat = Child<CardStatItemView>(stats, "Stat");
			Child<Text>(stat.gameObject, "Text");
			menu.statListView.itemTemplate = stat;
			Button(menu.gameObject, "CloseButton", menu.OnBackKeyPressed);
		}

		private static T CardList<T>(GameObject parent, string name) where T : CardListView
		{
			GameObject list = Child(parent, name);
			T view = list.AddComponent<T>();
			CardItemView card = Child<CardItemView>(list, "Card");
			card.background = card.gameObject.AddComponent<Image>();
			card.cardName = Child<Text>(card.gameObject, "CardName");
			card.info = Child<Text>(card.gameObject, "Info");
			RowButton(card.gameObject, "AddButton", card, "Add");
			RowButton(card.gameObject, "RemoveButton", card, "Remove");
			RowButton(card.gameObject, "TechTreeButton", card, "OpenTechTree");
			view.itemTemplate = card;
			return view;
		}

		/// <summary>
		/// A simulated player's deck: its cards, average mana and stickers, the kid's level and
		/// experience, and the buttons that add cards and set every card's stickers and level.
		/// </summary>
		private static DeckListView DeckList(GameObject parent, string name)
		{
			DeckListView deck = CardList<DeckListView>(parent, name);
			deck.stickerText = Child<Text>(deck.gameObject, "Stickers");
			deck.manaText = Child<Text>(deck.gameObject, "Mana");
			deck.stickerAmount = Child<InputField>(deck.gameObject, "StickerAmount");
			// Three level toggles, Level0 to Level2, per deck; both decks use the same names under
			// their own parents.
			deck.levelToggles = new Toggle[3];
			for (int i = 0; i < deck.levelToggles.Length; i++)
			{
				deck.levelToggles[i] = Child<Toggle>(deck.gameObject, "Level" + i);
			}
			deck.ExperienceInputField = Child<InputField>(deck.gameObject, "Experience");
			deck.kidLevelInputField = Child<InputField>(deck.gameObject, "KidLevel");
			deck.kidLevelAuto = Button(deck.gameObject, "KidLevelAutoButton", () => { });
			Button(deck.gameObject, "AddCardButton", deck.AddCard);
			return deck;
		}

		private static SimulationGlobalView GlobalView(GameObject parent)
		{
			GameObject go = Child(parent, "Globals");
			// Kept inactive while the view is added and filled; see the activation at the end.
			go.SetActive(false);
			SimulationGlobalView view = go.AddComponent<SimulationGlobalView>();
			view.cycleCardsToggle = Child<Toggle>(go, "CycleCards");
			view.UsePowersToggle = Child<Toggle>(go, "UsePowers");
			view.handSizeField = Child<InputField>(go, "HandSize");
			view.iterationsField = Child<InputField>(go, "Iterations");
			view.timeScaleField = Child<InputField>(go, "TimeScale");
			// Activated only after every field is set. A component added to an inactive object
			// runs Awake and OnEnable when the object is activated, so the view starts with its
			// toggles and fields in place.
			go.SetActive(true);
			return view;
		}

		/// <summary>
		/// A button of a list row whose click the inspector sends to a method of the row, so that
		/// each copy of the row calls its own copy.
		/// </summary>
		private static Button RowButton(GameObject row, string name, MonoBehaviour target, string method)
		{
			Button button = Button(row, name, () => { });
			// Without a target, the button keeps only the empty listener added above.
			if (target != null)
			{
				button.onClick.AddPersistentListener(target, method);
			}
			return button;
		}
	}
}
