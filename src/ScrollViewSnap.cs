/*
 * Snaps a horizontal ScrollRect to the nearest of a set of child targets after a drag, or steps to
 * the next, previous or an indexed target on request. Targets are turned into horizontal
 * normalized positions sorted left to right, at Start or from the context menu. Each snap picks a
 * value from that list and runs a coroutine that eases the scroll position there, toggles the end
 * arrows and broadcasts the reached target. Only one snap coroutine runs at a time; it is stopped
 * when a drag begins or another snap starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	[RequireComponent(typeof(ScrollRect))]
	public class ScrollViewSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
	{
		/// <summary>
		/// next, prev and GoTo do nothing unless this component, the ScrollRect and its object are
		/// all active.
		/// </summary>
		private bool isEnabled { get { return enabled && scrollRect.enabled && scrollRect.gameObject.activeInHierarchy; } }

		public float snapSpeed = 1.0f;
		public float swipeSpeedMultiplier = 0.4f;

		public Transform ScrollTargets;
		public Transform initialTarget;
		public GameObject nextButton;
		public GameObject prewButton;
		
		private ScrollRect scrollRect;
		private float normalizedInitPos;
		private Coroutine updater;
		/// <summary>
		/// Holds each target's normalized position with its transform, in left-to-right order; the
		/// other methods match targets by exact float equality against these values.
		/// </summary>
		private List<Pair<float, Transform>> normalizedSnapTargets = new List<Pair<float, Transform>>();

		private void Start()
		{
			scrollRect = GetComponent<ScrollRect>();
			UpdateNormalizedSnapTargets();
		}

		[ContextMenu("UpdateScrollTargets")]
		private void UpdateNormalizedSnapTargets()
		{
			normalizedSnapTargets.Clear();

			List<Pair<Vector2, Transform>> temp = new List<Pair<Vector2, Transform>>();
			foreach (Transform t in ScrollTargets)
			{
				if (t.gameObject.activeInHierarchy)
				{
					temp.Add(new Pair<Vector2, Transform>(t.transform.position, t));
				}
			}
			// Sorting by world x makes index order match screen order, which stepping by index
			// relies on.
			temp.Sort((a, b) => a.first.x < b.first.x ? -1 : 1);

			Vector3[] viewportCorners = new Vector3[4];
			scrollRect.viewport.GetWorldCorners(viewportCorners);
			float viewportWidth = viewportCorners[2].x - viewportCorners[0].x;

			Vector3[] contentCorners = new Vector3[4];
			scrollRect.content.GetWorldCorners(contentCorners);
			// Position 0 puts the viewport centre at the content's left edge plus half a viewport,
			// and 1 at the right edge minus half. Example: content spanning x 0..1000 with a
			// 200-wide viewport gives min 100 and max 900, so a target at x 500 maps to 0.5.
			float min = contentCorners[0].x + 0.5f * viewportWidth;
			float max = contentCorners[2].x - 0.5f * viewportWidth;

			float normalized = 0.0f;
			foreach (Pair<Vector2, Transform> t in temp)
			{
				normalized = (t.first.x - min) / (max - min);
				normalizedSnapTargets.Add(new Pair<float, Transform>(normalized, t.second));
			}

			float targetPos = (initialTarget.position.x - min) / (max - min);
			scrollRect.horizontalNormalizedPosition = targetPos;

			float current = findClosestTarget(targetPos);
			UpdateArrowButtons(current);
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			if (updater != null)
			{
				StopCoroutine(updater);
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			float current = scrollRect.horizontalNormalizedPosition;
			// Dividing by content width puts velocity in normalized units. Subtracting a share of
			// it moves the snap point ahead in the swipe direction: a leftward fling has negative
			// x velocity and raises the position.
			float velocity = scrollRect.velocity.x / scrollRect.content.rect.width;
			current -= swipeSpeedMultiplier * velocity;

			float target = findClosestTarget(current);

			// Zeroing velocity keeps ScrollRect inertia from fighting the snap coroutine.
			scrollRect.velocity = Vector2.zero;

			if (updater != null)
			{
				StopCoroutine(updater);
			}

			updater = StartCoroutine(snapUpdater(target, snapSpeed));
		}

		private IEnumerator snapUpdater(float target, float speed, Action onEnd = null)
		{
			UpdateArrowButtons(target);

			while (Mathf.Abs(scrollRect.horizontalNormalizedPosition - target) > 0.001f)
			{
				scrollRect.horizontalNormalizedPosition = FloatUtility.moveValueTowards(scrollRect.horizontalNormalizedPosition, target, speed, true);
				yield return null;
			}

			for (int i = 0; i < normalizedSnapTargets.Count; i++)
			{
				var item = normalizedSnapTargets[i];

				// Exact comparison matches because the target came from this same list.
				if (item.first == target)
				{
					Messenger<Transform>.Broadcast("OnScrollViewSnap", normalizedSnapTargets[i].second);
					break;
				}
			}

			if (onEnd != null)
				onEnd();
		}

		private void UpdateArrowButtons(float current)
		{
			if (prewButton != null)
				prewButton.SetActive(normalizedSnapTargets[0].first == current ? false : true);

			if (nextButton != null)
				nextButton.SetActive(normalizedSnapTargets[normalizedSnapTargets.Count - 1].first == current ? false : true);
		}

		public void next()
		{				
			if ( !isEnabled )
				return;

			if ( updater != null )
			{
				StopCoroutine(updater);
			}

			updater = StartCoroutine(snapUpdater(getNextTarget(), snapSpeed));

			Messenger.Broadcast("OnScrollViewNext");
		}

		public void prev()
		{				
			if ( !isEnabled )
				return;
			
			if (updater != null)
			{
				StopCoroutine(updater);
			}
			updater = StartCoroutine(snapUpdater(getPrevTarget(), snapSpeed));

		   Messenger.Broadcast("OnScrollViewPrev");
		}

		public void GoTo(int index, Action onEnd = null)
		{
			if ( !isEnabled )
				return;
			
			if (updater != null)
			{
				StopCoroutine(updater);
			}
			updater = StartCoroutine(snapUpdater(normalizedSnapTargets[index].first, snapSpeed, onEnd));
		}

		private float findClosestTarget(float arg)
		{
			float mindif = float.MaxValue;
			float dif = 0.0f;
			float target = 0.0f;

			foreach (Pair<float, Transform> item in normalizedSnapTargets)
			{
				dif = Mathf.Abs(arg - item.first);
				if (dif < mindif)
				{
					mindif = dif;
					target = item.first;
				}
			}
			return target;
		}

		private float getNextTarget()
		{
			return getTargetRelativeToCurrent(1);
		}

		private float getPrevTarget()
		{
			return getTargetRelativeToCurrent(-1);
		}

		private float getTargetRelativeToCurrent(int dSteps)
		{
			float current = scrollRect.horizontalNormalizedPosition;
			current = findClosestTarget(current);

			int i = normalizedSnapTargets.FindIndex(x => x.first == current);
			// Clamping keeps a step past either end on the first or last target rather than
			// wrapping.
			i = Mathf.Clamp(i + dSteps, 0, normalizedSnapTargets.Count - 1);

			return normalizedSnapTargets[i].first;
		}
	}
}
