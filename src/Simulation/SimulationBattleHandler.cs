/*
 * Builds the two-sided simulation battle. It installs SimulationBattleLogic and spawns two AI
 * players from one prefab. Each player gets a meta player filled from the client's own. It also
 * swaps in hands and unit handlers that read the simulation settings. Setup fills the logic's meta
 * player fields, which StartSimulationIteration later refills from the chosen decks.
 */
using UnityEngine;

namespace PrivoTro.DragonFire.Simulation
{
	public class SimulationBattleHandler : LocalBattleHandler
	{
		private SimulationBattleLogic simulationBattleLogic;
		
		protected override void SetBattleLogic ()
		{
			// Kept in a typed field as well, so Setup and InitializeUnit reach simulation members
			// without casting Logic.
			Logic = simulationBattleLogic = gameObject.GetOrAddComponent<SimulationBattleLogic>();
			base.SetBattleLogic ();
		}

		public override void Setup ()
		{
			GameObject aiPlayerPrefab = Resources.Load<GameObject>("AIPlayerPrefab");
			GameObject playerAObject = Instantiate(aiPlayerPrefab) as GameObject;
			GameObject playerBObject = Instantiate(aiPlayerPrefab) as GameObject;
			// Both players come from the AI prefab. The logic later casts both to AIPlayer, so the
			// prefab must carry that component.
			Player playerA = playerAObject.GetComponent<Player>();
			AIPlayer playerB = playerBObject.GetComponent<AIPlayer>();
			
			simulationBattleLogic.playerAMetaPlayer = new MetaPlayer();
			simulationBattleLogic.playerBMetaPlayer = new MetaPlayer();
			
			// Both meta players are filled from one JSON string of the client's MetaPlayer rather
			// than referring to it.
			string jsonPlayer = ClientMetaGame.MetaPlayer.ToJSONString();
			simulationBattleLogic.playerAMetaPlayer.FromJSON(jsonPlayer);
			simulationBattleLogic.playerBMetaPlayer.FromJSON(jsonPlayer);
			
			// Deck and collection keep only cards whose config Id is 1.
			simulationBattleLogic.playerAMetaPlayer.Deck.RemoveAll(card => card.config.Id != 1);
			simulationBattleLogic.playerBMetaPlayer.Deck.RemoveAll(card => card.config.Id != 1);
			
			simulationBattleLogic.playerAMetaPlayer.Cards.RemoveAll(card => card.config.Id != 1);
			simulationBattleLogic.playerBMetaPlayer.Cards.RemoveAll(card => card.config.Id != 1);
			// The JSON copy holds the deck only; the hero card comes from the player's cards.
			simulationBattleLogic.playerAMetaPlayer.Cards.Add(ClientMetaGame.MetaPlayer.FindCardByNameKey("Hero"));
			simulationBattleLogic.playerBMetaPlayer.Cards.Add(ClientMetaGame.MetaPlayer.FindCardByNameKey("Hero"));
			
			playerA.Setup(Logic, simulationBattleLogic.playerAMetaPlayer, Team.PlayerA);
			playerB.Setup(Logic, simulationBattleLogic.playerBMetaPlayer, Team.PlayerB);

			// Replaces the hand set up by Player.Setup, so hand size follows the simulation
			// settings.
			playerA.Hand = new SimulationHand(playerA, simulationBattleLogic);
			playerB.Hand = new SimulationHand(playerB, simulationBattleLogic);
		}

		protected override UnitHandler InitializeUnit (Unit unit)
		{
			SimulationUnitHandler unitHandler = unit.gameObject.GetOrAddComponent<SimulationUnitHandler>();
			// Assigned before Init so the handler starts with the current run's data.
			unitHandler.simulationData = simulationBattleLogic.simulationData;
			unitHandler.Init();
			return unitHandler;
		}
		
        public class SimulationHand : Hand
        {
			private SimulationBattleLogic simulationBattleLogic;
			
			public SimulationHand(Player player, SimulationBattleLogic simulationBattleLogic) : base(player)
			{
				this.simulationBattleLogic = simulationBattleLogic;
			}
			
            public override int HandSize
            {
                get
                {
                    // Read on each access, so a new simulationData or an edited hand size applies
                    // at once; with the defaults this returns 5.
                    return simulationBattleLogic.simulationData.globalData.handSize;
                }
            }
        }
	}
}
