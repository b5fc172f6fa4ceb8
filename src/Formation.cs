/*
 * Splits units into two balanced sides and orders them so that lower-ranked character types sit
 * toward the middle of one combined line. FormationDefinition gives each CharacterType a fixed
 * rank. Add and Remove sum these ranks into a weight per side, and the comparison sorts by them.
 * Sort rebuilds the formation list from both sides, and CheckIfListsShifted tests whether one
 * ordering is a rotation of another.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace PrivoTro.DragonFire {
    public class FormationDefinition {

        /// <summary>
        /// Ranks run from 1 for Tank to 8 for Flying. A type missing from this map makes Add,
        /// Remove and sorting throw KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, int> priorityClass;

        static FormationDefinition() {
            priorityClass = new Dictionary<int, int>() {
            { (int)CharacterType.Tank,                      1},
            { (int)CharacterType.Ranged,                    2},
            { (int)CharacterType.Healing,                   3},
            { (int)CharacterType.Bruiser,                   4},
            { (int)CharacterType.AreaOfEffect,              5},
            { (int)CharacterType.Swarm,                     6},
            { (int)CharacterType.Melee,                     7},
            { (int)CharacterType.Flying,                    8},
            };
        }
    }

    public class Formation {

        public List<Unit> leftSegment = new List<Unit>();
        public List<Unit> righSegment = new List<Unit>();
        public List<Unit> formation = new List<Unit>();
        public List<Unit> previousFormation = new List<Unit>();
        public List<CharacterType> validType;

        int leftWeight;
        int rightWeight;

        public Formation(List<CharacterType> valid) {
            this.validType = valid;
        }

        Comparison<Unit> _comparisonDelegate;
        /// <summary>
        /// Built once and cached. It compares units by the rank of their character type, in
        /// ascending order.
        /// </summary>
        public Comparison<Unit> comparisonDelegate {
            get {
                if (_comparisonDelegate == null) {
                    _comparisonDelegate = (x, y) => {
                        int val = (FormationDefinition.priorityClass[(int)x.CharacterConfig.CharacterType]).CompareTo(FormationDefinition.priorityClass[(int)y.CharacterConfig.CharacterType]);

                        return val;
                    };
                }

                return _comparisonDelegate;
            }
        }

        public bool IsValidType(CharacterType type) {
            return validType.Contains(type);
        }

        /// <summary>
        /// With equal counts, the unit goes to the lighter side, and ties go right. Otherwise it
        /// joins the shorter side. Example: a Tank goes right, then a Ranged goes left because
        /// right is longer. With counts equal again, left weight 2 is not below right weight 1, so
        /// the next unit goes right.
        /// </summary>
        public void Add(Unit unit) {
            if (leftSegment.Contains(unit) || righSegment.Contains(unit)) {
                return;
            }

            if (leftSegment.Count == righSegment.Count) {
                if (leftWeight < rightWeight) {
                    leftSegment.Add(unit);
                    leftWeight += FormationDefinition.priorityClass[(int)unit.CharacterConfig.CharacterType];
                } else {
                    righSegment.Add(unit);
                    rightWeight += FormationDefinition.priorityClass[(int)unit.CharacterConfig.CharacterType];
                }
            } else {
                if (leftSegment.Count < righSegment.Count) {
                    leftSegment.Add(unit);
                    leftWeight += FormationDefinition.priorityClass[(int)unit.CharacterConfig.CharacterType];
                } else {
                    righSegment.Add(unit);
                    rightWeight += FormationDefinition.priorityClass[(int)unit.CharacterConfig.CharacterType];
                }
            }
        }

        /// <summary>
        /// Units in neither side are ignored, and the weight subtracted is the rank of the unit's
        /// current type.
        /// </summary>
        public void Remove(Unit unit) {
            if (leftSegment.Contains(unit)) {
                leftSegment.Remove(unit);
                leftWeight -= FormationDefinition.priorityClass[(int)unit.CharacterConfig.CharacterType];
            } else if (righSegment.Contains(unit)) {
                righSegment.Remove(unit);
                rightWeight -= FormationDefinition.priorityClass[(int)unit.CharacterConfig.CharacterType];
            }
        }

        public void Sort() {

            // The right side ends up in descending rank and the left in ascending, so ranks rise
            // outward from the middle. Example: right [Ranged, Tank] and left [Tank, Healing] give
            // Ranged, Tank, Tank, Healing. List.Sort is unstable, so units of equal rank may swap
            // between calls.
            leftSegment.Sort(comparisonDelegate);
            righSegment.Sort(comparisonDelegate);
            righSegment.Reverse();

            formation.Clear();
            formation.AddRange(righSegment);
            formation.AddRange(leftSegment);

        }

        /// <summary>
        /// True when the new list equals the previous one rotated by shift, meaning new[i] ==
        /// previous[(i + shift) mod count]. Example: previous [A, B, C] with shift 1 matches [B, C,
        /// A]. Lists of different lengths never match.
        /// </summary>
        bool CheckIfListsShifted(List<Unit> previousFormationList, List<Unit> newFormationList, int shift) {
            int countPrevious = previousFormationList.Count;
            int countNew = newFormationList.Count;

            if (countPrevious != countNew) {
                return false;
            }

            int i = 0;
            // Adding the count keeps j non-negative for negative shifts down to minus the count.
            int j = (i + shift + countPrevious) % countPrevious;

            if (previousFormationList[j] == newFormationList[i]) {
                for (i = 1; i < countPrevious; i++) {
                    j = (i + shift + countPrevious) % countPrevious;
                    if (previousFormationList[j] != newFormationList[i]) {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

    }
}
