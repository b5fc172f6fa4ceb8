using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.TelnoRio
{
	/// <summary>
	/// The camera view of a whole episode, with the waypoints a move from the previous episode's
	/// view passes on its way here.
	/// </summary>
	public class EpisodeViewPoint : CameraViewPoint
	{
		public Transform[] transitionPath = new Transform[0];

		/// <summary>
		/// The waypoints in order, ending at this view.
		/// </summary>
		public Transform[] GetTransitionPath()
		{
			List<Transform> path = new List<Transform>(transitionPath);
			path.Add(transform);
			return path.ToArray();
		}

		/// <summary>
		/// The waypoints walked backwards, away from this view, ending at the target.
		/// </summary>
		public Transform[] GetReversePathTo(Transform target)
		{
			List<Transform> path = new List<Transform>(transitionPath);
			path.Reverse();
			path.Add(target);
			return path.ToArray();
		}
	}
}
