using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A marker in a scroll level: the camera centre stays right of every LEFT bound and left of
	/// every RIGHT bound that is enabled.
	/// </summary>
	public class CameraBound : MonoBehaviour
	{
		public enum Type
		{
			LEFT,
			RIGHT
		}

		public static List<CameraBound> positions = new List<CameraBound>();

		public Type type;

		void OnEnable()
		{
			if (!positions.Contains(this))
			{
				positions.Add(this);
			}
		}

		void OnDisable()
		{
			positions.Remove(this);
		}

		public static float ClampPosition(float position)
		{
			foreach (CameraBound bound in positions)
			{
				float x = bound.transform.position.x;
				position = bound.type == Type.LEFT ? Mathf.Max(position, x) : Mathf.Min(position, x);
			}
			return position;
		}
	}
}
