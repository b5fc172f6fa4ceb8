/*
 * Stores one PvP season's id, name key and start and end times. An id of -1 marks the season
 * invalid. The remaining time is read against the online clock.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class PVPSeason
	{
        public string       seasonNameKey;
        public int          seasondId;
        public uint         startTime;
        public uint         endTime;

        public PVPSeason()
		{	
		}

        public void Invalidate()
        {
            seasondId   = -1;
        }

        public bool IsValid()
        {
            return seasondId != -1;
        }

        public UInt32 GetRemainingTime()
        {
            uint curTime    = Online.Instance.GetTime();
            uint res        = 0;
            // Without this check the unsigned subtraction would wrap; with end 500 and now 600 the
            // result is 0.
            if (curTime < endTime)
            {
                res         = endTime - curTime;
            }

            return res;
        }
	}
}
