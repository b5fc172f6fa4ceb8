// Stand-in for DOTween's path tweens: a Transform moved at constant speed along Linear or CatmullRom waypoints, reporting each waypoint reached.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	internal sealed class PathTweener : Tweener
	{
		private readonly Transform transform;
		private readonly Vector3[] waypoints;
		private readonly PathType pathType;
		private readonly int resolution;
		private Vector3[] points;
		private float[] sampleDistance;
		private float[] sampleParam;
		private int waypoint = -1;

		internal PathTweener(Transform transform, Vector3[] waypoints, PathType pathType, int resolution)
		{
			this.transform = transform;
			this.waypoints = waypoints;
			this.pathType = pathType;
			this.resolution = Math.Max(1, resolution);
			target = transform;
			easeType = Ease.OutQuad;
		}

		/// The path starts at the current position, which becomes waypoint 0 unless the first waypoint already is that position.
		internal override void Startup()
		{
			Vector3 start = transform.position;
			List<Vector3> list = new List<Vector3>(waypoints);
			if (list.Count == 0 || list[0] != start)
			{
				list.Insert(0, start);
			}
			points = list.ToArray();
			int steps = pathType == PathType.Linear ? 1 : resolution;
			int segments = points.Length - 1;
			sampleDistance = new float[segments * steps + 1];
			sampleParam = new float[segments * steps + 1];
			Vector3 previous = points[0];
			for (int i = 1; i < sampleParam.Length; i++)
			{
				sampleParam[i] = (float)i / steps;
				Vector3 p = PointAt(sampleParam[i]);
				sampleDistance[i] = sampleDistance[i - 1] + (p - previous).magnitude;
				previous = p;
			}
		}

		internal override void Apply(float eased, int loop)
		{
			float param = ParamAtDistance(eased * sampleDistance[sampleDistance.Length - 1]);
			transform.position = PointAt(param);
			int reached = eased >= 1f ? points.Length - 1 : Math.Max(0, Math.Min(points.Length - 1, (int)param));
			while (waypoint != reached && active)
			{
				waypoint += waypoint < reached ? 1 : -1;
				Fire(onWaypointChange, waypoint);
			}
		}

		private float ParamAtDistance(float distance)
		{
			int last = sampleDistance.Length - 1;
			if (last == 0 || distance <= 0f)
			{
				return 0f;
			}
			if (distance >= sampleDistance[last])
			{
				return sampleParam[last];
			}
			int i = Array.BinarySearch(sampleDistance, distance);
			if (i >= 0)
			{
				return sampleParam[i];
			}
			i = ~i;
			float span = sampleDistance[i] - sampleDistance[i - 1];
			float f = span <= 0f ? 0f : (distance - sampleDistance[i - 1]) / span;
			return sampleParam[i - 1] + (sampleParam[i] - sampleParam[i - 1]) * f;
		}

		private Vector3 PointAt(float param)
		{
			int last = points.Length - 1;
			if (last == 0)
			{
				return points[0];
			}
			int i = Math.Min(last - 1, (int)param);
			float u = param - i;
			Vector3 p1 = points[i], p2 = points[i + 1];
			if (pathType == PathType.Linear)
			{
				return p1 + (p2 - p1) * u;
			}
			Vector3 p0 = i > 0 ? points[i - 1] : p1;
			Vector3 p3 = i + 2 <= last ? points[i + 2] : p2;
			float u2 = u * u, u3 = u2 * u;
			return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
		}
	}
}
