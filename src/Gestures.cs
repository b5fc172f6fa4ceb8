/*
 * Base for pointer gesture recognisers over items of type T. It holds the press state and a
 * coroutine body that calls GesturesUpdate once a frame while pointerDown is true. Events go out
 * through static delegates, which every instance with the same T shares. Each starts with an empty
 * handler, so invoking one without subscribers does nothing.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public abstract class Gestures<T>
	{
		public delegate void GestureDelegate(T data);

		public static Gestures<T>.GestureDelegate LongPressStartCallbacks = delegate(T a)
		{
		};

		public static Gestures<T>.GestureDelegate LongPressEndCallbacks = delegate(T a)
		{
		};

		public static Gestures<T>.GestureDelegate DragStartCallbacks = delegate(T a)
		{
		};

		public static Gestures<T>.GestureDelegate DragEndCallbacks = delegate(T a)
		{
		};

		public static Gestures<T>.GestureDelegate LeaveHandCallbacks = delegate(T a)
		{
		};

		public static Gestures<T>.GestureDelegate ReleaseOnFieldCallbacks = delegate(T a)
		{
		};

		public static Gestures<T>.GestureDelegate ReEnterHandCallbacks = delegate(T a)
		{
		};

		public static Gestures<T>.GestureDelegate ClickCallback = delegate(T a)
		{
		};

		public bool canceledInput;

		protected T currentlySelectedItem;

		protected float longPressTimer;

		protected bool pointerDown;

		protected bool dragging;

		protected float longPressThreshold = 0.4f;

		protected Coroutine currentGestureUpdater;

		/// <summary>
		/// Strictly greater than the threshold; with the default 0.4, a press must be held longer
		/// than 0.4 s.
		/// </summary>
		protected bool longPressing
		{
			get
			{
				return this.longPressTimer > this.longPressThreshold;
			}
		}

		public abstract void PointerUp(T data);

		public abstract void PointerDown(T data);

		public abstract void PointerEnter(T data);

		public abstract void CancelInput();

		protected System.Collections.IEnumerator GesturesUpdater()
		{
			// pointerDown is checked before each update, so clearing it stops the loop after the
			// current frame. A MonoBehaviour supplied by the subclass must start this coroutine,
			// since this class is not one.
			while (this.pointerDown)
			{
				this.GesturesUpdate();
				yield return null;
			}
			yield break;
		}

		protected abstract void GesturesUpdate();
	}
}
