/*
 * Declares three plain value-type structs nested in an otherwise empty class; they group per-unit
 * fields such as state, hit points, target id and team, and hold data only, with no logic.
 */
namespace PrivoTro.DragonFire
{
    using UnityEngine;

    public class NetworkUnitUtil
    {
        /// <summary>
        /// As a struct it is copied on assignment, so changing a field of a copy leaves the
        /// original unchanged.
        /// </summary>
        public struct SerializeViewData
        {
            public bool isActivated;
            public Vector3 targetPosition;
            public Vector3 positionAtFrameEnd;
            public Vector3 positionAtFrameStart;
            public float lastFrameTimeDelta;
            public Unit.State state;
            public int targetId;
            public int hitPoints;
            public Direction direction;
            public float speedMultiplier;
            public Team team;
            public bool mindControlled;
            public float chargedPowerCharge;
        }
        
        public struct UnitDmgVerif {
            public double timeStamp;
            public int attackerId;
            public int amount;
            public int hitpoints;
        }

        /// <summary>
        /// Holds a subset of SerializeViewData's fields: state, hit points, target id and team.
        /// </summary>
        public struct UnitHistory {
            public Unit.State state;
            public int hitPoints;
            public int targetId;
            public Team team;
        }
    }
}
