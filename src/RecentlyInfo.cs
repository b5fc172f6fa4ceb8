/*
 * Small value records of a card that just died or was just played, with its team; RecentlyDied
 * also keeps a position and tags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
public struct RecentlyDied
{
    public int                  cardId;
    public Team                 team;
    public HashSet<int>         tags;
    public Vector3              position;

	public RecentlyDied(int cardId, Team team, Vector3 position, IEnumerable<string> tags)
	{
		this.cardId = cardId;
		this.team = team;
        this.position = position;

        this.tags = new HashSet<int>();
        foreach (string tag in tags)
        {
            // Tags are stored as string hash codes, so duplicates collapse and any lookup must
            // hash the tag the same way.
            this.tags.Add(tag.GetHashCode());
        }
    }
}

public struct RecentlyPlayed
{
	public string cardId;
	public Team team;

    public RecentlyPlayed ( string cardId, Team team )
    {
        this.cardId = cardId;
        this.team = team;
    }
}
}
