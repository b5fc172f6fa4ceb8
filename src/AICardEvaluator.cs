/*
 * Chooses which card in the AI player's hand to play and where to aim it. ComputeCardWithHighScore
 * runs only once both heroes can be found. It rebuilds the shared scores list by scoring each card
 * in hand, then lets every registered strategy adjust those scores in place, then returns the
 * highest-scoring card with its position. Character cards get a flat base score. Spells are scored
 * by simulating their selection through the power handler: area spells pick a spot by greedily
 * grouping unit positions, and single-target spells pick the unit with the best heuristic value.
 * The scores list and pSet are instance state that each call rebuilds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class AICardEvaluator
    {
        private Player player;

        private Unit _enemyHero = null;
        private Unit _friendlyHero = null;

        /// <summary>
        /// Rebuilt by UpdateScores on every evaluation; strategies then edit its entries in place,
        /// so the entries belong to this evaluator only for the duration of one call.
        /// </summary>
        private List<CardScore> scores = new List<CardScore>();

        public struct CardResult
        {
            public Card card;
            public Vector3 position;
        }

        public struct CardScore
        {
            public int cardId;
            public int score;
            public Vector3 position;
        }

        /// <summary>
        /// Implementations run after the base scores exist and may overwrite any entry. The unit
        /// lists they receive can be null, because GetUnitsForTeam returns null rather than an
        /// empty list.
        /// </summary>
        public interface IStrategy
        {
            void RunStrategy(Player player, Card[] hand, List<Unit> friendlyUnits, List<Unit> enemyUnits, List<CardScore> scores);
        }

        private List<IStrategy> strategies = new List<IStrategy>();

        /// <summary>
        /// Working set of the positions grouped so far by CustomSphereCoverageAlogrithm; it is
        /// cleared for each seed unit.
        /// </summary>
        private List<Vector3> pSet = new List<Vector3>();


        public AICardEvaluator(Player player)
        {
            this.player = player;

            // This is the only strategy registered, so it is the only adjustment applied after
            // base scoring.
            strategies.Add(new UnitBalanceStrategy());
        }

        public CardResult ComputeCardWithHighScore()
        {
            // A default CardResult has a null card and a zero position, which tells the caller
            // that nothing should be played.
            if (friendlyHero == null || enemyHero == null)
                return new CardResult();

            // Scores must be refreshed before the maximum is taken, otherwise the entries left
            // from the previous call would be reused.
            UpdateScores();
            var result = GetResultForHighestScore();
            return result;
        }

        #region Helpers

        /// <summary>
        /// Read live from the battlefield on every access, so each helper sees the current units.
        /// </summary>
        private IEnumerable<Unit> allUnits
        {
            get
            {
                return SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.units.Values;
            }
        }
        private Team enemyTeam
        {
            get
            {
                // Any team value other than PlayerA is treated as having PlayerA as its enemy.
                return player.Team == Team.PlayerA ? Team.PlayerB : Team.PlayerA;
            }
        }
        private Team friendlyTeam
        {
            get
            {
                return player.Team;
            }
        }
        private Unit enemyHero
        {
            get
            {
                // Once a hero is found, the reference is kept for the evaluator's lifetime. A null
                // result is searched for again on the next access.
                if (_enemyHero == null)
                {
                    _enemyHero = GetHeroForTeam(enemyTeam);
                }
                return _enemyHero;
            }
        }
        private Unit friendlyHero
        {
            get
            {
                if (_friendlyHero == null)
                {
                    _friendlyHero = GetHeroForTeam(friendlyTeam);
                }
                return _friendlyHero;
            }
        }
        /// <summary>
        /// Each access builds a new list, so removing entries from it (as GetFavorablePosition
        /// does) never touches the battlefield's own collection.
        /// </summary>
        private List<Unit> friendlyUnits
        {
            get
            {
                return GetUnitsForTeam(player.Team);
            }
        }
        private List<Unit> enemyUnits
        {
            get
            {
                return GetUnitsForTeam(enemyTeam);
            }
        }
        private List<Unit> GetUnitsForTeam(Team team)
        {
            List<Unit> units = new List<Unit>();
            foreach (Unit unit in allUnits)
            {
                if (unit.team == team)
                {
                    units.Add(unit);
                }
            }
            // Returns null instead of an empty list when the team has no units.
            return units.Count > 0 ? units : null;
        }
        /// <summary>
        /// Returns the first hero found for the team, or null if there is none.
        /// </summary>
        private Unit GetHeroForTeam(Team team)
        {
            foreach (Unit unit in allUnits)
            {
                if (unit.team == team && unit.isHero)
                {
                    return unit;
                }
            }
            return null;
        }
        /// <summary>
        /// Matches on config Id, so when the hand holds duplicate cards the first one in hand is
        /// returned; returns null when no card matches.
        /// </summary>
        public static Card GetCardWithIdForPlayer(Player player, int cardId)
        {
            foreach (Card card in player.Hand.GetCards())
            {
                if (card.config.Id == cardId)
                    return card;
            }
            return null;
    }
    #endregion

    #region Algorithm main functions

    /// <summary>
    /// The comparison is strict, so ties keep the earlier entry; for example, scores 2, 2, 1 select
    /// the first card. A score of -1000 or lower is never chosen, and in that case card id 0 is
    /// looked up.
    /// </summary>
    private CardResult GetResultForHighestScore()
        {
            int id = 0;
            int score = -1000;
            Vector3 position = Vector3.zero;
            foreach (var cs in scores)
            {
                if (cs.score > score)
                {
                    id = cs.cardId;
                    score = cs.score;
                    position = cs.position;
                }
            }

            return new CardResult { card = GetCardWithIdForPlayer(player, id), position = position };
        }

        /// <summary>
        /// Null cards are logged and skipped, but strategies still receive the full hand array,
        /// nulls included.
        /// </summary>
        private void UpdateScores()
        {
            scores.Clear();
            var handCards = player.Hand.GetCards();
            foreach (var card in handCards)
            {
                if (card == null)
                {
                    Debug.LogError("Empty card");
                    continue;
                }
                var score = GetScore(card);
                // GetScore never fills in cardId, so it has to be set here for the later lookup by
                // id.
                score.cardId = card.config.Id;
                scores.Add(score);
            }

            foreach (IStrategy strategy in strategies)
                strategy.RunStrategy(player, handCards, friendlyUnits, enemyUnits, scores);
        }

        /// <summary>
        /// Card types other than Character and Spell score 0 at the zero position. Character cards
        /// also keep the zero position.
        /// </summary>
        public CardScore GetScore(Card card)
        {
            CardScore result = new CardScore();
            switch (card.config.Type)
            {
                case CardType.Character:
                    result.score = 1;

                    var onPlayPower = card.GetPowerOfType(PowerSystem.TriggerType.EnteredBattleField);
                    if (onPlayPower != null)
                    {
                        result.score += GetOnPlayPowerScore(onPlayPower);

                    }
                    break;
                case CardType.Spell:
                    var spellPower = card.GetPowerOfType(PowerSystem.TriggerType.CardPlayed);
                    result = GetSpellScore(card, spellPower);
                    break;
            }
            return result;
        }

        private PowerSystem.PowerHandler powerHandler
        {
            get
            {
                return SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.powerHandler;
            }
        }

        /// <summary>
        /// The first simulation, at the origin, only reveals the spell's radius and general impact.
        /// For area spells the selection is simulated again at the chosen position, so the count
        /// reflects who would actually be hit.
        /// </summary>
        private CardScore GetSpellScore(Card card, PowerSystem.Power spellPower)
        {
            PowerSystem.SimulatedSelections resultselections = powerHandler.GetSelectionForSpell(card, spellPower, Vector3.zero, player.Team);

            Vector3 position = Vector3.zero;
            int score = 0;

            if (resultselections.radius > 0) //if AOE spell
            {
                int effectsAgainstUnits = 0;
                position = GetFavorablePosition(resultselections.generalImpact, resultselections.radius);
                resultselections = powerHandler.GetSelectionForSpell(card, spellPower, position, player.Team);

                // Each unit the spell affects in the AI's favour (an enemy harmed or a friend
                // helped) adds 1, and each unit affected against it subtracts 1.
                if (resultselections.generalImpact != PowerSystem.Effect.Impact.Neutral)
                {
                    foreach (var Selection in resultselections.selections)
                    {
                        if (Selection.selection.type == PowerSystem.Selectable.Type.Unit)
                        {
                            foreach (PowerSystem.Selectable select in Selection.selection)
                            {
                                Unit affectedUnit = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.GetCharacter(select.unitId);
                                if (affectedUnit != null)
                                {
                                    Team unitTeam = affectedUnit.team;
                                    if (Selection.impact == PowerSystem.Effect.Impact.Negative && unitTeam == enemyTeam)
                                        effectsAgainstUnits++;
                                    else if (Selection.impact == PowerSystem.Effect.Impact.Negative && unitTeam == friendlyTeam)
                                        effectsAgainstUnits--;
                                    else if (Selection.impact == PowerSystem.Effect.Impact.Positive && unitTeam == friendlyTeam)
                                        effectsAgainstUnits++;
                                    else if (Selection.impact == PowerSystem.Effect.Impact.Positive && unitTeam == enemyTeam)
                                        effectsAgainstUnits--;
                                }
                            }
                        }
                    }

                }
                else if (resultselections.generalImpact == PowerSystem.Effect.Impact.Neutral) //can influence both enemies and friendlies
                {
                    // A neutral spell counts every selected unit regardless of team.
                    foreach (var Selection in resultselections.selections)
                    {
                        if (Selection.selection.type == PowerSystem.Selectable.Type.Unit)
                        {
                            effectsAgainstUnits += Selection.selection.Count;
                        }
                    }
                }

                // For example, a net of 3 favourable units gives -2 + 6 = 4, a net of 1 gives 0,
                // and nobody hit gives -2.
                score = -2 + effectsAgainstUnits * 2;
            }
            else //is a single target spell
            {
                if (resultselections.generalImpact == PowerSystem.Effect.Impact.Negative)
                {
                    Unit target = null;
                    float value = 0;

                    // The heuristic value is rounded to an int. For example, an enemy with 260 HP
                    // attacking the AI's hero gives 1.3 + 5 = 6.3, which rounds to 6.
                    target = FindBestSingleTargetCandidate(enemyUnits, SingleEnemyTargetHeuristicsScore, out value);
                    if (target != null)
                    {
                        score = Mathf.RoundToInt(value);
                        position = target.position;
                    }
                }
                else if (resultselections.generalImpact == PowerSystem.Effect.Impact.Positive)
                {
                    Unit target = null;
                    float value = 0;

                    target = FindBestSingleTargetCandidate(friendlyUnits, SingleFriendlyTargetHeuristicsScore, out value);
                    if (target != null)
                    {
                        score = Mathf.RoundToInt(value);
                        position = target.position;
                    }
                }
                else if (resultselections.generalImpact == PowerSystem.Effect.Impact.Neutral)
                {
                    // A neutral single-target spell gets a small fixed score and is aimed at the
                    // origin.
                    score = 1;
                    position = Vector3.zero;

                }
            }

            return new CardScore { score = score, position = position };
        }

        private delegate float heuristcsDelegate(Unit unit);
        /// <summary>
        /// The first candidate is accepted whatever its value, and later ones replace it only with
        /// a strictly higher value, so ties keep the earlier unit. An empty list yields null with a
        /// score of 0.
        /// </summary>
        private Unit FindBestSingleTargetCandidate(List<Unit> candidates, heuristcsDelegate heuristicFunction, out float score)
        {
            Unit bestCandidateUnit = null;
            float bestScore = 0;
            foreach (Unit candidate in candidates)
            {
                float scoreValue = heuristicFunction(candidate);
                if (bestCandidateUnit == null)
                {
                    bestCandidateUnit = candidate;
                    bestScore = scoreValue;
                }
                else if (scoreValue > bestScore)
                {

                    bestCandidateUnit = candidate;
                    bestScore = scoreValue;
                }
            }
            score = bestScore;
            return bestCandidateUnit;
        }

        /// <summary>
        /// Heroes score 0. Any other unit scores HitPoints/200, plus 5 when it is attacking a hero;
        /// for example, 400 HP while attacking a hero gives 2 + 5 = 7.
        /// </summary>
        private float SingleFriendlyTargetHeuristicsScore(Unit unit)
        {
            float multiplier = 0;
            if (!unit.isHero)
            {
                multiplier = unit.HitPoints / 200f;
                if (unit.target.unit != null && unit.target.unit.isHero)
                {
                    multiplier += 5;
                    return multiplier;
                }
            }

            return multiplier;

        }

        /// <summary>
        /// A non-hero enemy scores HitPoints/200, plus 5 if it targets a hero, plus 2 if its target
        /// has fewer hit points than it does. Heroes score 0.
        /// </summary>
        private float SingleEnemyTargetHeuristicsScore(Unit unit)
        {
            float multiplier = 0;
            if (!unit.isHero)
            {
                multiplier = unit.HitPoints / 200f;
                if (unit.target.unit != null)
                {
                    if (unit.target.unit.isHero)
                        multiplier += 5;
                    if (unit.target.unit.HitPoints < unit.HitPoints)
                        multiplier += 2;
                }
            }

            return multiplier;

        }

        /// <summary>
        /// For harmful spells the enemy hero is dropped only when other enemy units remain. Helpful
        /// spells always drop the friendly hero, and neutral spells drop both heroes. Any other
        /// impact value leaves the list null.
        /// </summary>
        private Vector3 GetFavorablePosition(PowerSystem.Effect.Impact generalImpact, float radius) //we find the unit that we can hit with the biggest subset of our targeted units
        {
            List<Unit> candidateList = null;
            switch (generalImpact)
            {
                case PowerSystem.Effect.Impact.Negative:
                    candidateList = enemyUnits;
                    if (candidateList.Count > 1)
                        candidateList.Remove(enemyHero);
                    break;

                case PowerSystem.Effect.Impact.Positive:
                    candidateList = friendlyUnits;
                    candidateList.Remove(friendlyHero);
                    break;

                case PowerSystem.Effect.Impact.Neutral:
                    candidateList = allUnits.ToList();
                    candidateList.Remove(enemyHero);
                    candidateList.Remove(friendlyHero);
                    break;
            }

            Vector3 result = CustomSphereCoverageAlogrithm(candidateList, radius);

            return result;

        }
        #endregion

        #region Algorithm auxiliary functions

        List<Unit> sortedUnits = new List<Unit>();
        /// <summary>
        /// Each unit in turn seeds a group. The other units are sorted by distance to the seed and
        /// walked outward until one is more than 2*radius from the current centre. Each unit is
        /// added tentatively, the centroid is recomputed, and the unit stays only if every grouped
        /// point lies within radius of that centroid; the centre then moves to the centroid. For
        /// example, with radius 2 and units at x=0 and x=2, the centroid x=1 is 1 from each, so
        /// both are kept. The largest group wins, with ties going to the earlier seed; an empty
        /// list gives the zero vector.
        /// </summary>
        private Vector3 CustomSphereCoverageAlogrithm(List<Unit> units, float radius)
        {
            Vector3 bestPosition = Vector3.zero;
            int bestHitCount = 0;

            Vector3 p1 = Vector3.zero;
            Vector3 center = Vector3.zero; //center of element P-set;

            // A separate copy is sorted, because sorting the list being enumerated by the outer
            // loop would invalidate that enumeration.
            sortedUnits = new List<Unit>(units); //copy of the list

            foreach (var checkedunit in units)
            {
                pSet.Clear();
                pSet.Add(checkedunit.position);
                p1 = checkedunit.position;

                sortedUnits.Sort((Unit a1, Unit a2) =>
                {
                    return compareFunction(a1, a2, p1);
                });

                foreach (var unit in sortedUnits)
                {
                    if (unit == checkedunit)
                        continue;
                    if (Vector3.Distance(p1, unit.position) > 2 * radius)
                        break;
                    pSet.Add(unit.position);

                    center = CenterOf(pSet);

                    if (CircleContainsPositions(center, radius, pSet) == false)
                        pSet.Remove(unit.position);
                    else
                        p1 = center;
                }

                if (pSet.Count > bestHitCount)
                {
                    bestPosition = p1;
                    bestHitCount = pSet.Count;
                }
            }

            return bestPosition;
        }

        /// <summary>
        /// Orders units by ascending distance from pos.
        /// </summary>
        public int compareFunction(Unit u1, Unit u2, Vector3 pos)
        {
            // Equal distances return 0.
            return Vector3.Distance(u1.position, pos).CompareTo(Vector3.Distance(u2.position, pos));
        }

        bool CircleContainsPositions(Vector3 pos, float radius, List<Vector3> pSet)
        {
            bool hitsAll = true;

            foreach (var p in pSet)
            {
                // The test is strict: a point exactly at radius counts as outside.
                if (Vector3.Distance(pos, p) >= radius)
                    hitsAll = false;
            }

            return hitsAll;
        }

        private Vector3 CenterOf(List<Vector3> pSet)
        {
            Vector3 center = Vector3.zero;
            int count = 0;
            foreach (var p in pSet)
            {
                center = center + p;
                count++;
            }
            // Callers always pass a set that already holds the seed, so count is at least 1 here.
            center = center / count;

            return center;
        }
        #endregion


        #region PowerScores

        private int GetOnPlayPowerScore(PowerSystem.Power onPlayPower)
        {
            return 0;
        }

        #endregion


    }
}
