using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// This script manages any tooltips and tutorials that wish to use it.
	/// 
	/// Initialization:
	/// The Tooltip root should have canvas that is initially disabled.
	/// A display target and a hidden target (outside of the screen boundaries) are used to animate the tooltip in/out.
	/// A script handling the displaying and dismissal of tooltips should inherets from TooltipDataView.
	/// 
	/// Usage:
	/// Tooltips are basically messages passed through The Messenger. Their two public events, DisplayTooltip and HideTooltip
	/// are defined in the TooltipData class. DisplayTooltip sets any given TooltipDataView script into the tooltipview data,
	/// animates it in with defined settings from this script, and waits a given duration. This duration can be infinite if need be.
	/// Upon display end, the available HideTooltip routine is activated. This is also available to be used externally, if the implementation requires more control, e.g. in tutorials.
	/// 
	/// Any setup is handled through TooltipDataView inheritance, as they are members of the prefab tooltip root.
	/// The same script should handle both displaying the and hiding it, or by supporting multiple scripts at once - not recommended, though.
	/// </summary>
	public class TooltipManager : MonoBehaviour, IMessageQueueHandler
	{
		public Canvas canvas;
		public Transform tooltipRoot;
		public Transform displayTarget;
		public Transform hideTarget;
		public TooltipDataView dataView;

		string currentId;
		TooltipData currentTooltip;

		Tween currentTween;

		bool _currentlyRunning;

		[Header("Calibration for animations")]
		public float showTime = 0.5f;
		public float hideTime = 0.3f;
		public float minimumDisplayTime = .2f;
		public Ease displayEasing = Ease.OutBounce;
		public Ease hideEasing = Ease.InBack;


		#region Messages
		public abstract class TooltipDataView : MonoBehaviour
		{
			public abstract void SetMessageData(TooltipData data);
			public abstract bool ValidFor(TooltipData data);

			public virtual void OnPreDisplay() { }
			public virtual void OnDisplay() { }
			public virtual void OnPreHide() { }
			public virtual void OnHide() { }
		}

		[System.Serializable]
		public class TooltipData
		{
			public string tooltipIdOptional;
			public float duration;
			public string activeInMenuStateOptional;
		}
		#endregion
		#region Queue and queue waiter
		/// <summary>
		/// Drops entries that Unity has already set to null once their coroutine finished.
		/// </summary>
		static System.Predicate<Coroutine> ars = (routine) => routine == null;
		Queue<TooltipData> tooltipQueue = new Queue<TooltipData>();
		List<Coroutine> ongoingRoutines = new List<Coroutine>();

		public bool currentlyRunning
		{
			get
			{
				ongoingRoutines.RemoveAll(ars);
				// Running only while the flag is set and some tracked coroutine is still alive.
				return ongoingRoutines.Count > 0 && _currentlyRunning;
			}
			private set
			{
				_currentlyRunning = value;
			}
		}
		public bool emptyQueue
		{
			get
			{
				return !currentlyRunning && tooltipQueue.Count == 0;
			}
		}
		/// <summary>
		/// Waits at least the minimum display time, then until the duration ends or another tooltip
		/// is queued, whichever comes first; all on unscaled time so a paused game does not stall
		/// it.
		/// </summary>
		class TooltipDurationOrNextEnqueued : CustomYieldInstruction
		{
			float waitUntil;
			float waitAtleastUntil;
			Queue<TooltipData> queue;
			public TooltipDurationOrNextEnqueued(float duration, ref Queue<TooltipData> queue, float minimumDisplayTime = 0)
			{
				waitUntil = Time.unscaledTime + duration;
				waitAtleastUntil = Time.unscaledTime + minimumDisplayTime;
				this.queue = queue;
			}

			public override bool keepWaiting
			{
				get
				{
					return Time.unscaledTime < waitAtleastUntil || (Time.unscaledTime < waitUntil && queue.Count == 0);
				}
			}
		}
		#endregion
		#region Public interface
		bool currentlyTweening
		{
			get
			{
				return currentTween != null && currentTween.IsActive();
			}
		}
		#endregion
		#region Unity methods

		private void Awake()
		{
			canvas.enabled = false;
			// Persists across scene loads so queued tooltips survive menu and scene changes.
			DontDestroyOnLoad(gameObject);
		}

		private void OnEnable()
		{
			Messenger<TooltipData>.AddListener(MessageType.DisplayTooltip, DisplayTooltip);
			Messenger<TooltipData>.AddListener(MessageType.HideTooltip, HideTooltip);
		}
		private void OnDisable()
		{
			Messenger<TooltipData>.RemoveListener(MessageType.DisplayTooltip, DisplayTooltip);
			Messenger<TooltipData>.RemoveListener(MessageType.HideTooltip, HideTooltip);
		}
		#endregion
		#region Core implementation

		/// <summary>
		/// Handles message input, enqueues if needed, and begins the target display sequence.
		/// </summary>
		/// <param name="data"></param>
		private void DisplayTooltip(TooltipData data)
		{
			if (!dataView.ValidFor(data))
			{
				return;
			}

			// Tooltips without a menu state are tied to whichever menu is topmost when they
			// arrive.
			AssignMenuState(ref data);

			// Only one tooltip is shown at a time; later ones wait in the queue and LateUpdate
			// feeds them in.
			if (currentTooltip != null)
			{
				tooltipQueue.Enqueue(data);
				return;
			}
			else
			{
				currentTooltip = data;
				ongoingRoutines.Add(StartCoroutine(DisplayTooltipSequence(data)));
			}
		}

		public static void AssignMenuState(ref TooltipData data)
		{
			if (string.IsNullOrEmpty(data.activeInMenuStateOptional))
			{
				data.activeInMenuStateOptional = MenuManager.instance.GetTopmostId();
			}
		}

		/// <summary>
		/// Hides current tooltip automatically if id of this event is same as that of the target.
		/// 
		/// Thus it does not stop and restart the tooltips enqueueing every time.
		/// </summary>
		/// <param name="data"></param>
		private void HideTooltip(TooltipData data)
		{
			if (!dataView.ValidFor(data))
			{
				return;
			}
			ongoingRoutines.Add(StartCoroutine(HideTooltipSequence(data.tooltipIdOptional)));
		}

		private void Update()
		{
			if (currentTooltip != null)
			{
				// Hides the canvas object while another menu is on top, and shows it again once
				// the owning menu returns; the tooltip stays current and its timer keeps running
				// meanwhile.
				if (canvas.gameObject.activeInHierarchy && MenuManager.instance.GetTopmostId() != currentTooltip.activeInMenuStateOptional)
				{
					canvas.gameObject.SetActive(false);
				}
				else if (!canvas.gameObject.activeInHierarchy)
				{
					if ((MenuManager.instance.GetTopmostId() == currentTooltip.activeInMenuStateOptional) || (currentTooltip == null && tooltipQueue.Count > 0))
					{
						canvas.gameObject.SetActive(true);
					}
				}
			}
		}


		/// <summary>
		/// LateUpdate makes sure the Display has, incase it instantiated the tooltip, a chance to set any data after instantiation.
		/// 
		/// If our Display is not running and has a tooltip ->HideTooltip
		/// If we have no tooltip							->DisplayTooltip+Dequeue
		/// </summary>
		private void LateUpdate()
		{
			if (tooltipQueue.Count > 0)
			{
				// A queued tooltip pushes out a current one that is no longer running, such as an
				// infinite-duration tooltip waiting on screen.
				if (currentTooltip != null && !currentlyRunning)
				{
					HideTooltip(currentTooltip);
				}
				else if (currentTooltip == null)
				{
					DisplayTooltip(tooltipQueue.Dequeue());
				}
			}
		}

		/// <summary>
		/// Coroutine that handles all tooltip displaying sequences.
		/// </summary>
		IEnumerator DisplayTooltipSequence(TooltipData data)
		{
			// A tooltip still on screen is animated out before the new one comes in.
			if (currentId != null)
			{
				Coroutine r = StartCoroutine(HideTooltipSequence(currentId));
				ongoingRoutines.Add(r);
				yield return r;
			}

			currentlyRunning = true;
			currentTooltip = data;
			currentId = data.tooltipIdOptional;

			canvas.enabled = true;
			// One frame passes after enabling the canvas so the view can finish layout before data
			// is set.
			yield return null;
			dataView.SetMessageData(data);
			dataView.OnPreDisplay();

			currentTween = tooltipRoot.DOMoveY(displayTarget.transform.position.y, showTime).SetEase(displayEasing).SetUpdate(true);
			yield return currentTween.WaitForCompletion();

			dataView.OnDisplay();
			// A duration of zero or less keeps the tooltip up until HideTooltip is raised or
			// another tooltip is queued.
			if (data.duration > 0)
			{
				yield return new TooltipDurationOrNextEnqueued(data.duration, ref tooltipQueue, minimumDisplayTime);
				if (currentTooltip != data)
				{
					yield break;
				}

				Coroutine r = StartCoroutine(HideTooltipSequence(data.tooltipIdOptional));
				ongoingRoutines.Add(r);
				yield return r;
			}
			currentlyRunning = false;
		}

		/// <summary>
		/// Hides the tooltip automatically, if id match.
		/// 
		/// Prevents resetting display time if required by implementation.
		/// </summary>
		IEnumerator HideTooltipSequence(string id)
		{
			// A hide aimed at a different id only clears currentTooltip after a frame, leaving the
			// visible tooltip and its timer untouched; a null id always hides the current one.
			if (id != null && id != currentId)
			{
				yield return null;
				currentTooltip = null;
				yield break;
			}
			currentlyRunning = true;
			// Waits for the show animation to finish so the two tweens do not fight over the
			// position.
			while (currentlyTweening)
			{
				yield return null;
			}
			yield return null;

			dataView.OnPreHide();
			currentTween = tooltipRoot.DOMoveY(hideTarget.transform.position.y, hideTime).SetEase(hideEasing).SetUpdate(true);
			yield return currentTween.WaitForCompletion();
			dataView.OnHide();

			// State is cleared only after the hide tween ends, so LateUpdate does not start the
			// next tooltip mid-animation.
			canvas.enabled = false;
			currentId = null;
			currentlyRunning = false;
			currentTooltip = null;
		}
		#endregion
	}
}
