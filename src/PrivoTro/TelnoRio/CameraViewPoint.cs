using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.TelnoRio
{
	/// <summary>
	/// A place the map camera can move to: the object's position and rotation with the lens values
	/// the camera takes there. Points sort by their number, which starts at 1.
	/// </summary>
	public class CameraViewPoint : MonoBehaviour, IComparable<CameraViewPoint>
	{
		/// <summary>
		/// The camera values a move interpolates.
		/// </summary>
		[Serializable]
		public class ModificableParameters
		{
			public Vector3 position;
			public Quaternion rotation;
			public float fieldOfView;
			public float farClipPlane;
			public float nearClipPlane;
		}

		/// <summary>
		/// A curve that replaces the camera's default curve for one kind of value during a move.
		/// </summary>
		[Serializable]
		public class CameraAnimationCurve
		{
			public enum CameraParams
			{
				Position,
				Rotation,
				CameraProperties
			}

			public CameraParams type;
			public AnimationCurve curve;
		}

		public int number;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float transitionTime = 1.5f;
		public List<CameraAnimationCurve> overridenAnimationCurves = new List<CameraAnimationCurve>();

		public ModificableParameters GetModificableParameters()
		{
			ModificableParameters parameters = new ModificableParameters();
			parameters.position = transform.position;
			parameters.rotation = transform.rotation;
			parameters.fieldOfView = fieldOfView;
			parameters.farClipPlane = farClipPlane;
			parameters.nearClipPlane = nearClipPlane;
			return parameters;
		}

		public int CompareTo(CameraViewPoint other)
		{
			return number.CompareTo(other.number);
		}
	}
}
