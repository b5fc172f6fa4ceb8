/*
 * Keeps a stack of menu states on top of Unity scenes and draws each state with its own pooled
 * camera and layer. It also drives a fade-based transition screen for scene loads. Push calls only
 * queue PushData entries. Update pushes at most one entry per frame once its parent is the topmost
 * state and no state is still loading; SetupCameras then reassigns cameras, layers, clear flags
 * and blur for the whole stack. Scene loads go through LoadScene or BackToPreviousLevel, which
 * record history in the static levelStack and start a transition. Fader callbacks in
 * OnStateChanged and UpdateTransition calls on scene activation step transitionState through
 * EnterLoading, Visible, LeaveLoading or NoLoading back to Hidden; the single persistent manager
 * is reached through the static instance property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public partial class MenuManager : MonoBehaviour, IFaderControl
	{
		/// <summary>
		/// Fader callback that advances transitionState. In EnterLoading, a fully faded screen
		/// starts the actual scene load: it goes back one level when no options were stored, or
		/// loads EnterMenuOptions.scene otherwise. Reaching Idle there moves the state to Visible.
		/// The next FadingIn marks the leave phase, and Idle after LeaveLoading or NoLoading ends
		/// the transition and broadcasts TransitionFromMenu.
		/// </summary>
		void IFaderControl.OnStateChanged(MenuFader.State newState)
		{
			Debug.Log(string.Concat(new object[]
			{
				"OnStateChanged ",
				this.transitionState,
				" ",
				this.fader.state
			}));
			switch (this.transitionState)
			{
			case MenuManager.TransitionState.EnterLoading:
				if (newState == MenuFader.State.Faded)
				{
					if (this.transitionOptions == null)
					{
						MenuManager.BackToPreviousLevelInternal();
					}
					else
					{
						MenuManager.LoadSceneFromTransition(this.transitionOptions as MenuManager.EnterMenuOptions);
					}
				}
				else if (newState == MenuFader.State.Idle)
				{
					this.transitionState = MenuManager.TransitionState.Visible;
				}
				break;
			case MenuManager.TransitionState.Visible:
				if (newState == MenuFader.State.FadingIn)
				{
					this.transitionState = MenuManager.TransitionState.LeaveLoading;
				}
				break;
			case MenuManager.TransitionState.LeaveLoading:
				if (newState == MenuFader.State.Idle)
				{
					this.transitionState = MenuManager.TransitionState.Hidden;
					Messenger.Broadcast("TransitionFromMenu");
				}
				break;
			case MenuManager.TransitionState.NoLoading:
				if (newState == MenuFader.State.Idle)
				{
					this.transitionState = MenuManager.TransitionState.Hidden;
					Messenger.Broadcast("TransitionFromMenu");
				}
				break;
			}
			// The transition canvas is switched on whenever a fade-in starts and switched off on
			// Idle; the switch above runs first, so by then the state is usually Hidden or
			// Visible, which HideTransitionCanvas requires.
			if (newState != MenuFader.State.Idle)
			{
				if (newState == MenuFader.State.FadingIn)
				{
					this.EnableTransitionCanvas();
				}
			}
			else
			{
				this.HideTransitionCanvas();
			}
		}

		public Sprite activeTransitionImage { get; private set; }

		public ThemeUtil.Themes activeTheme { get; private set; }

		/// <summary>
		/// Camera 0 is the one GetCameraIndexForMenuStateIndex gives to the topmost state.
		/// </summary>
		public Camera topCamera
		{
			get
			{
				return this.cameras[0];
			}
		}

		/// <summary>
		/// True while pushes are queued or a state is still loading; transitionOngoing looks only
		/// at loading entries, and that is what holds back the queue in Update.
		/// </summary>
		public bool isBusy
		{
			get
			{
				return this.pushData.Count > 0 || this.loadingData.Count > 0;
			}
		}

		private bool transitionOngoing
		{
			get
			{
				return this.loadingData.Count > 0;
			}
		}

		/// <summary>
		/// Looks up the GameObject named MenuManager on first use and initialises it, so access
		/// works even before its Awake has run; the initialized flag keeps the later Awake from
		/// repeating setup. InstantiatePrefabs is called on every access, not only the first.
		/// Returns null when no such object exists.
		/// </summary>
		public static MenuManager instance
		{
			get
			{
				if (MenuManager._instance == null)
				{
					GameObject managerObject = GameObject.Find("MenuManager");
					if (managerObject != null)
					{
						MenuManager._instance = managerObject.GetComponent<MenuManager>();
						MenuManager._instance.InitInstance();
					}
				}
				GameObjectManager.Instance.InstantiatePrefabs();
				return MenuManager._instance;
			}
		}

		public bool IsStateInMenuStack(string sceneName)
		{
			for (int i = 0; i < this.menuStack.Count; i++)
			{
				if (this.menuStack[i].sceneName == sceneName)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsStateInMenuStack(MenuState state)
		{
			for (int i = 0; i < this.menuStack.Count; i++)
			{
				if (this.menuStack[i] == state)
				{
					return true;
				}
			}
			return false;
		}

		public static void ClearLevelStack()
		{
			MenuManager.levelStack.Clear();
		}

		/// <summary>
		/// Empty string when the stack is empty.
		/// </summary>
		public string GetTopmostId()
		{
			MenuState topmostState = this.GetTopmostState();
			return (!(topmostState == null)) ? topmostState.id : string.Empty;
		}

		public MenuState GetTopmostState()
		{
			if (this.menuStack.Count == 0)
			{
				return null;
			}
			return this.menuStack[this.menuStack.Count - 1];
		}

		/// <summary>
		/// Falls back to Unity's active scene when the stack is empty or the topmost state has no
		/// sceneName.
		/// </summary>
		public string GetActiveScene()
		{
			MenuState topmostState = this.GetTopmostState();
			if (topmostState == null || string.IsNullOrEmpty(topmostState.sceneName))
			{
				return SceneManager.GetActiveScene().name;
			}
			return topmostState.sceneName;
		}

		public MenuState GetLoadedMenuState(string id)
		{
			for (int i = 0; i < this.menuStack.Count; i++)
			{
				MenuState menuState = this.menuStack[i];
				if (menuState.id == id)
				{
					return menuState;
				}
			}
			return null;
		}

		public MenuState GetMenuStateBySceneName(string sceneName)
		{
			for (int i = 0; i < this.menuStack.Count; i++)
			{
				MenuState menuState = this.menuStack[i];
				if (menuState.sceneName == sceneName)
				{
					return menuState;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the lowest matching state in the stack, not the topmost one.
		/// </summary>
		public T GetLoadedMenuState<T>() where T : MenuState
		{
			for (int i = 0; i < this.menuStack.Count; i++)
			{
				MenuState menuState = this.menuStack[i];
				if (menuState is T)
				{
					return menuState as T;
				}
			}
			return null;
		}

		/// <summary>
		/// Handles at most one queued push per frame, and none while any state is loading. The
		/// first entry whose parent is the topmost state is pushed. Entries scanned before it are
		/// dropped if their parent was destroyed or left the stack, or if they would load the scene
		/// the topmost state already shows. Entries whose parent is still on the stack but not
		/// topmost stay queued. Example: stack [Map, Shop], queue [{parent Map}, {parent Shop}]
		/// keeps the first and pushes the second. With an empty stack only entries with a null
		/// parent can be pushed.
		/// </summary>
		private void Update()
		{
			if (this.pushData.Count > 0 && !this.transitionOngoing)
			{
				MenuState topmostState = this.GetTopmostState();
				for (int i = 0; i < this.pushData.Count; i++)
				{
					bool parentRemoved = this.parentHasBeenRemoved(this.pushData[i].parent);
					if (!parentRemoved && this.pushData[i].parent == topmostState)
					{
						this.PushNow(this.pushData[i]);
						this.pushData.RemoveAt(i);
						break;
					}
					if (parentRemoved || !this.menuStack.Contains(this.pushData[i].parent) || topmostState.sceneName.Equals(this.pushData[i].stateAssetName))
					{
						this.pushData.RemoveAt(i);
						i--;
					}
				}
			}
			// A fade-out armed by UpdateTransitionFadeOut waits for a menu on the stack or the
			// loading scene to be active. It also waits until the topmost state reports
			// ReadyToFadeIn.
			if (this.lateFadeOut && (this.menuStack.Count > 0 || this.activeScene == "LoadAssetsScene"))
			{
				bool readyToFadeOut = true;
				if (this.menuStack.Count > 0 && !this.GetTopmostState().ReadyToFadeIn())
				{
					readyToFadeOut = false;
				}
				if (readyToFadeOut)
				{
					this.lateFadeOut = false;
					this.fader.StartFadeOut();
				}
			}
		}

		/// <summary>
		/// Unity's overloaded == reports a destroyed object as null while the C# reference is still
		/// set; this tells a destroyed parent apart from one never given, since a real null returns
		/// false.
		/// </summary>
		private bool parentHasBeenRemoved(MenuState parent)
		{
			return parent == null && !object.ReferenceEquals(parent, null);
		}

		/// <summary>
		/// Only the topmost state receives value; all others are told they have no focus.
		/// </summary>
		private void SetInputEnabled(bool value)
		{
			for (int i = 0; i < this.menuStack.Count; i++)
			{
				MenuState menuState = this.menuStack[i];
				menuState.OnFocus((i != this.menuStack.Count - 1) ? false : value);
			}
		}

		/// <summary>
		/// A ready state goes on the stack at once. Cameras are rebuilt before OnActivate runs, so
		/// the state already has its camera and layer. The state is marked to be disabled, not
		/// destroyed, when popped. An entry with only an asset name starts an asynchronous load
		/// instead.
		/// </summary>
		private void PushNow(MenuManager.PushData data)
		{
			if (data.state != null)
			{
				MenuState state = data.state;
				this.AddToStack(state, data.parent, data.isSwitch);
				this.SetupCameras();
				state.onPopAction = MenuState.OnPopAction.Disable;
				state.gameObject.SetActive(true);
				this.ActivateState(state, data.param);
				Messenger<string>.Broadcast("EnteredMenuState", state.id);
			}
			else if (!string.IsNullOrEmpty(data.stateAssetName))
			{
				base.StartCoroutine(this.LoadStateAsync(data));
			}
			else
			{
				Debug.LogError("Pushing menu without menustate nor stateAssetName");
			}
		}

		private void Awake()
		{
			this.InitInstance();
			SceneManager.activeSceneChanged += this.OnActiveSceneChanged;
		}

		/// <summary>
		/// Idempotent through initialized. Creates menuStack if the serialized list is absent and
		/// instantiates the transition prefab under transitionCanvas. The fader gets the
		/// transition's canvas group and this manager as its IFaderControl, so fader changes come
		/// back through OnStateChanged. A MenuFader and a MenuTransition must exist under
		/// transitionCanvas after the prefab is added.
		/// </summary>
		private void InitInstance()
		{
			if (this.initialized)
			{
				return;
			}
			UnityEngine.Object.DontDestroyOnLoad(this);
			MenuManager._instance = this;
			if (this.menuStack == null)
			{
				this.menuStack = new List<MenuState>();
			}
			GameObject transitionObject = UnityEngine.Object.Instantiate<GameObject>(this.menuTransitionPrefab);
			transitionObject.transform.SetParent(this.transitionCanvas.transform, false);
			this.fader = this.transitionCanvas.GetComponentInChildren<MenuFader>();
			this.transition = this.transitionCanvas.GetComponentInChildren<MenuTransition>();
			this.fader.Init(this.transition.canvasGroup, this);
			this.transitionState = MenuManager.TransitionState.Hidden;
			this.HideTransitionCanvas();
			this.initialized = true;
		}

		/// <summary>
		/// Clearing _instance lets the instance getter search again.
		/// </summary>
		private void OnDestroy()
		{
			MenuManager._instance = null;
			SceneManager.activeSceneChanged -= this.OnActiveSceneChanged;
		}

		/// <summary>
		/// Every active-scene change counts as a finished load of a scene switch, so
		/// UpdateTransition may arm lateFadeOut here.
		/// </summary>
		private void OnActiveSceneChanged(Scene arg0, Scene arg1)
		{
			Debug.Log(string.Concat(new object[]
			{
				"OnActiveSceneChanged ",
				this.transitionState,
				" ",
				this.fader.state
			}));
			Messenger.Broadcast("OnSceneChange");
			this.activeScene = arg1.name;
			this.UpdateTransition(true, false, true);
		}

		/// <summary>
		/// Popups bypass the transition and always get true. In Hidden it only waits for an idle
		/// fader. In Visible, a finished load with an idle fader starts the fade-in but still
		/// returns false, so the caller must ask again. The loading phases return true once loading
		/// is done and the screen is Faded.
		/// </summary>
		public bool UpdateTransition(bool loadingDone, bool isPopup, bool sceneSwitch = false)
		{
			if (isPopup)
			{
				return true;
			}
			Debug.Log(string.Concat(new object[]
			{
				"Update transition ",
				this.transitionState,
				" ",
				this.fader.state
			}));
			switch (this.transitionState)
			{
			case MenuManager.TransitionState.Hidden:
				if (loadingDone && this.fader.state == MenuFader.State.Idle)
				{
					return true;
				}
				return false;
			case MenuManager.TransitionState.EnterLoading:
				return this.UpdateTransitionFadeOut(loadingDone, sceneSwitch);
			case MenuManager.TransitionState.Visible:
				if (loadingDone && this.fader.state == MenuFader.State.Idle)
				{
					this.fader.StartFadeIn();
				}
				return false;
			case MenuManager.TransitionState.LeaveLoading:
				return this.UpdateTransitionFadeOut(loadingDone, sceneSwitch);
			case MenuManager.TransitionState.NoLoading:
				return this.UpdateTransitionFadeOut(loadingDone, sceneSwitch);
			default:
				return false;
			}
		}

		/// <summary>
		/// With sceneSwitch the fade-out is not started here but deferred to Update through
		/// lateFadeOut, so it can wait for the new topmost state.
		/// </summary>
		private bool UpdateTransitionFadeOut(bool loadingDone, bool sceneSwitch)
		{
			if (loadingDone && this.fader.state == MenuFader.State.Faded)
			{
				if (sceneSwitch)
				{
					this.lateFadeOut = true;
				}
				return true;
			}
			return false;
		}

		private bool UpdateTranstionEditor(bool sceneSwitch)
		{
			if (this.fader.state == MenuFader.State.Faded || this.fader.state == MenuFader.State.FadingIn)
			{
				if (sceneSwitch)
				{
					this.lateFadeOut = true;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Scene activation is allowed for popups only.
		/// </summary>
		public bool AllowSceneActivation(bool isPopup)
		{
			return isPopup;
		}

		/// <summary>
		/// A newly loaded state starts inactive. It is matched to the first loading entry still
		/// without a state whose asset name equals the state's scene name or is a prefix of its
		/// GameObject name; for example ShopPopup matches ShopPopup(Clone). That entry then carries
		/// the state. A state matching no entry and not already on the stack is pushed at once with
		/// no parent, bypassing the queue and the override checks.
		/// </summary>
		public void OnMenuStateLoaded(MenuState state)
		{
			state.gameObject.SetActive(false);
			for (int i = 0; i < this.loadingData.Count; i++)
			{
				MenuManager.PushData pushData = this.loadingData[i];
				if (!(pushData.state != null) && !string.IsNullOrEmpty(pushData.stateAssetName))
				{
					if (pushData.stateAssetName == state.gameObject.scene.name || state.name.StartsWith(pushData.stateAssetName))
					{
						pushData.state = state;
						return;
					}
				}
			}
			for (int j = 0; j < this.menuStack.Count; j++)
			{
				if (this.menuStack[j] == state)
				{
					return;
				}
			}
			MenuManager.PushData data = new MenuManager.PushData
			{
				state = state,
				parent = null,
				isSwitch = false,
				param = null
			};
			this.PushNow(data);
		}

		/// <summary>
		/// Drops a state destroyed by other means without running OnClosed or the pop action, then
		/// rebuilds cameras.
		/// </summary>
		public void OnMenuStateDestroyed(MenuState state)
		{
			if (this.menuStack.Contains(state))
			{
				this.menuStack.Remove(state);
			}
			this.SetupCameras();
		}

		/// <summary>
		/// Any state on the stack can be popped, not only the topmost. The new topmost state is
		/// told it has focus again through EnteredMenuState and OnChildClosed(param). An empty
		/// stack afterwards leaves the menu level through BackToPreviousLevel. Otherwise, when the
		/// new topmost state has no scene of its own, the asset bundle loader checks its memory
		/// limit.
		/// </summary>
		public void Pop(MenuState state, object param = null)
		{
			if (state == null)
			{
				throw new MenuException("Trying to pop null from popup stack.");
			}
			Messenger<string>.Broadcast("ClosedMenuState", state.id);
			if (this.menuStack.Count > 0)
			{
				this.RemoveStateFromStack(state);
				MenuState topmostState = this.GetTopmostState();
				if (topmostState != null)
				{
					Messenger<string>.Broadcast("EnteredMenuState", topmostState.id);
					topmostState.OnChildClosed(param);
				}
				this.SetupCameras();
			}
			if (this.menuStack.Count == 0)
			{
				MenuManager.BackToPreviousLevel(true);
			}
			else if (string.IsNullOrEmpty(this.GetTopmostState().sceneName))
			{
				this.assetBundleLoader.CheckMemoryLimitAfterPopupWasUnloaded(this.GetActiveScene(), state.id);
			}
		}

		/// <summary>
		/// Calls made during EnterLoading, LeaveLoading or NoLoading leave the canvas active.
		/// </summary>
		public void HideTransitionCanvas()
		{
			if (this.transitionState == MenuManager.TransitionState.Hidden || this.transitionState == MenuManager.TransitionState.Visible)
			{
				this.transitionCanvas.gameObject.SetActive(false);
			}
		}

		public void EnableTransitionCanvas()
		{
			this.transitionCanvas.gameObject.SetActive(true);
		}

		/// <summary>
		/// Options are kept for OnStateChanged; null options in EnterLoading mean going back one
		/// level. For the three loading phases the image is refreshed after transitionState is set,
		/// because UpdateSprite is given that state, and then the fade-in starts.
		/// </summary>
		private void StartTransition(MenuManager.TransitionState newState, MenuManager.TransitionOptions options = null)
		{
			this.transitionState = newState;
			this.transitionOptions = options;
			if (newState == MenuManager.TransitionState.EnterLoading || newState == MenuManager.TransitionState.LeaveLoading || newState == MenuManager.TransitionState.NoLoading)
			{
				this.SetActiveTransitionImage();
				this.fader.StartFadeIn();
			}
		}

		/// <summary>
		/// OnClosed runs after removal from the stack. The state's camera is reparented under the
		/// persistent manager and detached from the canvas before teardown. onPopAction picks the
		/// teardown: Disable deactivates the object, Hide turns off canvas and raycaster, and
		/// Destroy unloads the state's scene, or destroys the object when it has none.
		/// </summary>
		private void RemoveStateFromStack(MenuState state)
		{
			this.menuStack.Remove(state);
			state.OnClosed();
			if (state.canvas.worldCamera != null)
			{
				state.canvas.worldCamera.transform.parent = base.transform;
				state.canvas.worldCamera = null;
			}
			switch (state.onPopAction)
			{
			case MenuState.OnPopAction.Disable:
				state.gameObject.SetActive(false);
				break;
			case MenuState.OnPopAction.Hide:
				state.canvas.enabled = false;
				state.raycaster.enabled = false;
				break;
			case MenuState.OnPopAction.Destroy:
				if (!string.IsNullOrEmpty(state.sceneName))
				{
					SceneManager.UnloadScene(state.sceneName);
				}
				else
				{
					UnityEngine.Object.Destroy(state.gameObject);
				}
				break;
			}
		}

		/// <summary>
		/// Builds an entry for an existing state; stateAssetName stays null so PushNow uses the
		/// state directly.
		/// </summary>
		public MenuManager.PushData CreatePushData(MenuState state, MenuState parent, object param, bool isSwitch, IOverridePopupLoading context = null)
		{
			return new MenuManager.PushData
			{
				state = state,
				stateAssetName = null,
				parent = parent,
				isSwitch = isSwitch,
				param = param,
				context = context
			};
		}

		/// <summary>
		/// Builds an entry to be loaded by name; state is filled in later by OnMenuStateLoaded, and
		/// onLoad is stored on the entry.
		/// </summary>
		public MenuManager.PushData CreatePushData(string popupSceneName, MenuState parent, object param, bool isSwitch, IOverridePopupLoading context = null, Action<MenuState> onLoad = null)
		{
			return new MenuManager.PushData
			{
				stateAssetName = popupSceneName,
				parent = parent,
				state = null,
				isSwitch = isSwitch,
				param = param,
				onLoad = onLoad,
				context = context
			};
		}

		/// <summary>
		/// All Push overloads only queue, and nothing reaches the stack until Update processes the
		/// entry. A push is silently ignored when IsValidMenu rejects it, or when a popup override
		/// is set and the caller's context differs. This overload also throws for a state already
		/// on the stack.
		/// </summary>
		public void Push(MenuState state, MenuState parent, object param = null, bool isSwitch = false, IOverridePopupLoading context = null)
		{
			if (!MenuManager.IsValidMenu(state.sceneName))
			{
				return;
			}
			if (MenuManager.currentPopupOverride != null && MenuManager.currentPopupOverride != context)
			{
				return;
			}
			if (this.IsStateInMenuStack(state))
			{
				throw new MenuException("Trying to push a menu state which is already in the menu stack.");
			}
			this.pushData.Add(this.CreatePushData(state, parent, param, isSwitch, context));
		}

		public void Push(string popupSceneName, MenuState parent, object param = null, bool isSwitch = false, IOverridePopupLoading context = null, Action<MenuState> onLoad = null)
		{
			if (!MenuManager.IsValidMenu(popupSceneName))
			{
				return;
			}
			if (MenuManager.currentPopupOverride != null && MenuManager.currentPopupOverride != context)
			{
				return;
			}
			this.pushData.Add(this.CreatePushData(popupSceneName, parent, param, isSwitch, context, onLoad));
		}

		/// <summary>
		/// Validity is checked on stateAssetName only. An entry carrying just a state has a null
		/// name, which IsValidMenu accepts.
		/// </summary>
		public void Push(MenuManager.PushData data)
		{
			if (!MenuManager.IsValidMenu(data.stateAssetName))
			{
				return;
			}
			if (MenuManager.currentPopupOverride != null && MenuManager.currentPopupOverride != data.context)
			{
				return;
			}
			this.pushData.Add(data);
		}

		/// <summary>
		/// Exceptions from OnActivate are logged, not rethrown, so PushNow still broadcasts
		/// EnteredMenuState afterwards.
		/// </summary>
		private void ActivateState(MenuState state, object param)
		{
			if (!state.initialized)
			{
				throw new MenuException("A MenuState has overridden Awake but not called Base.Awake().");
			}
			try
			{
				state.gameObject.SetActive(true);
				state.OnActivate(param);
			}
			catch (Exception exception)
			{
				Debug.LogError("Exception during menu activation: " + exception);
			}
		}

		/// <summary>
		/// With isSwitch the parent is replaced in place: it is removed with its pop action and the
		/// new state takes its index. Example: [A, B, C] switching B for D gives [A, D, C]. The
		/// parent must be on the stack.
		/// </summary>
		private void AddToStack(MenuState state, MenuState parent, bool isSwitch)
		{
			if (isSwitch)
			{
				int index = this.menuStack.FindIndex((MenuState s) => s == parent);
				MenuState replacedState = this.menuStack[index];
				this.RemoveStateFromStack(replacedState);
				this.menuStack.Insert(index, state);
			}
			else
			{
				this.menuStack.Add(state);
			}
		}

		/// <summary>
		/// Returns the highest index whose state hides its parents, with index 0 always counted as
		/// hiding; returns -1 only for an empty stack. Example: parentStatesVisible [false, true,
		/// false, true] gives 2, so states 0 and 1 are not rendered.
		/// </summary>
		private int GetDeepestStateWithParentsHiddenIndex()
		{
			int result = -1;
			for (int i = 0; i < this.menuStack.Count; i++)
			{
				if (!this.menuStack[i].parentStatesVisible || i == 0)
				{
					result = i;
				}
			}
			return result;
		}

		/// <summary>
		/// Disables every camera except camera 0, which is the camera mapped to the topmost state.
		/// </summary>
		public void DisableNotRenderingCameras()
		{
			for (int i = 0; i < this.cameras.Count; i++)
			{
				if (i != this.GetCameraIndexForMenuStateIndex(this.menuStack.Count - 1))
				{
					this.cameras[i].enabled = false;
				}
			}
		}

		/// <summary>
		/// Rebuilds rendering for the whole stack. Dead pooled cameras are removed, and new ones
		/// are cloned from menuCamera until there is one per state. All cameras are disabled first.
		/// Camera j serves state Count-1-j and gets depth Count-j, so the topmost state's TopCamera
		/// draws last. Example: three states give camera 0 depth 3 for state 2 and camera 2 depth 1
		/// for state 0. Pooled cameras beyond the stack size stay disabled.
		/// </summary>
		private void SetupCameras()
		{
			this.CleanDeadCameras();
			if (this.menuStack.Count == 0)
			{
				for (int i = 0; i < this.cameras.Count; i++)
				{
					this.cameras[i].enabled = false;
				}
				this.DisableBlur();
			}
			else
			{
				int deepestHiddenIndex = this.GetDeepestStateWithParentsHiddenIndex();
				while (this.cameras.Count < this.menuStack.Count)
				{
					Camera camera = UnityEngine.Object.Instantiate<Camera>(this.menuCamera);
					camera.transform.parent = base.transform;
					if (this.cameras.Count == 0)
					{
						camera.name = "TopCamera";
					}
					else
					{
						camera.name = "BgrCamera" + this.cameras.Count;
					}
					camera.transform.localPosition = new Vector3(0f, 0f, 100f);
					this.cameras.Add(camera);
				}
				for (int j = 0; j < this.cameras.Count; j++)
				{
					Camera pooledCamera = this.cameras[j];
					pooledCamera.depth = this.menuStack.Count - j;
					pooledCamera.enabled = false;
					BlurToTexture component = pooledCamera.gameObject.GetComponent<BlurToTexture>();
					if (component != null)
					{
						component.enabled = false;
					}
				}
				for (int k = 0; k < this.menuStack.Count; k++)
				{
					MenuState menuState = this.menuStack[k];
					Canvas canvas = menuState.canvas;
					int cameraIndexForMenuStateIndex = this.GetCameraIndexForMenuStateIndex(k);
					Camera stateCamera = this.cameras[cameraIndexForMenuStateIndex];
					// Each state draws on its own layer, 26 to 31, counted from the deepest state
					// that hides its parents and clamped at 31. Example: deepestHiddenIndex = 1,
					// k = 3 gives layer 28. States below deepestHiddenIndex have their cameras
					// disabled further down.
					int layer = 26 + Mathf.Min(5, k - deepestHiddenIndex);
					canvas.gameObject.layer = layer;
					if (menuState.setLayerOfAllChildObjects)
					{
						MenuManager.MoveToLayer(menuState.transform, layer);
					}
					canvas.renderMode = RenderMode.ScreenSpaceCamera;
					canvas.worldCamera = stateCamera;
					stateCamera.enabled = (k >= deepestHiddenIndex);
					// Each camera sees only its state's layer, so one state's objects are not
					// drawn by another state's camera.
					stateCamera.cullingMask = 1 << layer;
					stateCamera.orthographic = menuState.orthographic;
					if (menuState.orthographic)
					{
						// A cameraFov of 1 or less counts as unset and becomes 90, used as
						// orthographic size or field of view.
						stateCamera.orthographicSize = ((menuState.cameraFov <= 1f) ? 90f : menuState.cameraFov);
					}
					else
					{
						stateCamera.fieldOfView = ((menuState.cameraFov <= 1f) ? 90f : menuState.cameraFov);
					}
					// A state that hides its parents clears to a solid colour. One that shows them
					// keeps their image, clearing only depth when clearDepthBuffer is set and
					// nothing otherwise.
					stateCamera.clearFlags = ((!menuState.parentStatesVisible) ? CameraClearFlags.SolidColor : ((!menuState.clearDepthBuffer) ? CameraClearFlags.Nothing : CameraClearFlags.Depth));
					menuState.OnFocus(k == this.menuStack.Count - 1);
				}
				MenuState topmostState = this.GetTopmostState();
				// Blur is used only when more than one state is stacked and the topmost lets its
				// parents show through.
				if (this.menuStack.Count > 1 && topmostState.parentStatesVisible)
				{
					this.EnableBlur(deepestHiddenIndex);
				}
				else
				{
					this.DisableBlur();
				}
				this.setupCameraPositions = true;
			}
			Messenger.Broadcast("MenuStateCameraSetup");
		}

		/// <summary>
		/// The blur canvas goes on the top camera at the topmost state's layer, using the same
		/// formula as SetupCameras with k = Count-1. Example: four states with deepestVisible 1
		/// give layer 28. The camera of the state just below the top gets a BlurToTexture that
		/// feeds the controller.
		/// </summary>
		private void EnableBlur(int deepestVisible)
		{
			int layer = 26 + Mathf.Min(5, this.menuStack.Count - 1 - deepestVisible);
			this.bluredBackgroundController.SetupCanvas(this.topCamera, layer);
			int cameraIndexForMenuStateIndex = this.GetCameraIndexForMenuStateIndex(this.menuStack.Count - 2);
			if (this.cameras.Count > cameraIndexForMenuStateIndex)
			{
				BlurToTexture blur = this.cameras[cameraIndexForMenuStateIndex].GetOrAddComponent<BlurToTexture>();
				blur.blurController = this.bluredBackgroundController;
				blur.enabled = true;
			}
		}

		/// <summary>
		/// EnableBlur only ever targets camera 1, so camera 0 is skipped here.
		/// </summary>
		private void DisableBlur()
		{
			for (int i = 1; i < this.cameras.Count; i++)
			{
				BlurToTexture component = this.cameras[i].GetComponent<BlurToTexture>();
				if (component != null)
				{
					component.enabled = false;
				}
			}
			this.bluredBackgroundController.DisableCanvas();
		}

		/// <summary>
		/// Sets the layer recursively on the whole subtree.
		/// </summary>
		public static void MoveToLayer(Transform root, int layer)
		{
			root.gameObject.layer = layer;
			foreach (Transform child in root)
			{
				MenuManager.MoveToLayer(child, layer);
			}
		}

		public void OnApplicationWillLoadLevel()
		{
		}

		/// <summary>
		/// Removes pooled cameras that Unity has destroyed, since they compare equal to null.
		/// </summary>
		private void CleanDeadCameras()
		{
			this.cameras.RemoveAll((Camera camera) => camera == null);
		}

		/// <summary>
		/// Returns null when effects are disabled or the asset is not in the cache. The instance
		/// goes on the layer of the given or topmost state's canvas, because that state's camera
		/// culls every other layer.
		/// </summary>
		public GameObject ShowParticleEffect(string effectName, Transform parent, MenuState state = null)
		{
			if (CheatSceneHandler.IsVFXDisabled())
			{
				return null;
			}
			if (state == null)
			{
				state = this.GetTopmostState();
			}
			AssetConfig assetConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(effectName);
			GameObject asset = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>(assetConfig.Bundle, assetConfig.Name, null);
			if (asset == null)
			{
				Debug.LogError("Faild to create " + effectName + " - check if asset bundle is loaded");
				return null;
			}
			GameObject effect = UnityEngine.Object.Instantiate<GameObject>(asset);
			effect.transform.SetParent(parent, true);
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localScale = Vector3.one;
			MenuManager.MoveToLayer(effect.transform, state.canvas.gameObject.layer);
			return effect;
		}

		/// <summary>
		/// Reverses the order so the topmost state maps to camera 0; with 3 states, state 0 maps to
		/// camera 2.
		/// </summary>
		private int GetCameraIndexForMenuStateIndex(int stateIndex)
		{
			return this.menuStack.Count - 1 - stateIndex;
		}

		/// <summary>
		/// Runs once after each SetupCameras. A canvas without a CanvasScaler gets one scaling to
		/// the 1920x1080 reference and matching width only, since matchWidthOrHeight is 0. Toggling
		/// the scaler off and on makes it apply its scaling again after the camera and render mode
		/// changed.
		/// </summary>
		private void LateUpdate()
		{
			if (this.setupCameraPositions)
			{
				for (int i = 0; i < this.menuStack.Count; i++)
				{
					Canvas canvas = this.menuStack[i].canvas;
					if (canvas != null)
					{
						CanvasScaler canvasScaler = canvas.GetComponent<CanvasScaler>();
						if (canvasScaler == null)
						{
							canvasScaler = canvas.GetOrAddComponent<CanvasScaler>();
							canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
							canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
							canvasScaler.matchWidthOrHeight = 0f;
							canvasScaler.referencePixelsPerUnit = 100f;
							canvasScaler.referenceResolution = MenuManager.defaultScreenSize;
						}
						canvasScaler.enabled = false;
						canvasScaler.enabled = true;
					}
				}
				this.setupCameraPositions = false;
			}
		}

		/// <summary>
		/// Ignored, with an error logged, while a transition runs. With doTransition the previous
		/// level is loaded only once the fader reports Faded, through the null-options path in
		/// OnStateChanged.
		/// </summary>
		public static void BackToPreviousLevel(bool doTransition = true)
		{
			if (MenuManager.IsDoingTransition(true))
			{
				return;
			}
			if (doTransition)
			{
				MenuManager.instance.StartTransition(MenuManager.TransitionState.EnterLoading, null);
			}
			else
			{
				MenuManager.BackToPreviousLevelInternal();
			}
		}

		/// <summary>
		/// Only Hidden and Visible count as idle; every other state counts as transitioning.
		/// </summary>
		public static bool IsDoingTransition(bool displayError = false)
		{
			if (MenuManager.instance.transitionState == MenuManager.TransitionState.Visible || MenuManager.instance.transitionState == MenuManager.TransitionState.Hidden)
			{
				return false;
			}
			if (displayError)
			{
				Debug.LogError("Already doing menu transition!");
			}
			return true;
		}

		/// <summary>
		/// Drops the current level and loads the one below it, or MapScene when none is left.
		/// Example: [MapScene, Shop] removes Shop and loads MapScene, which LoadSceneInternal does
		/// not add again since it is on top. [Shop] empties the stack and ends as [MapScene].
		/// </summary>
		private static void BackToPreviousLevelInternal()
		{
			if (MenuManager.levelStack != null && MenuManager.levelStack.Count > 0)
			{
				MenuManager.levelStack.RemoveAt(MenuManager.levelStack.Count - 1);
			}
			if (MenuManager.levelStack.Count == 0)
			{
				MenuManager.LoadSceneInternal("MapScene", true, false);
			}
			else
			{
				MenuManager.LoadSceneInternal(MenuManager.levelStack[MenuManager.levelStack.Count - 1], true, false);
			}
		}

		/// <summary>
		/// Disabled PVP store and daily shop scenes are refused with an error popup. Scenes
		/// rejected by IsValidMenu are refused silently.
		/// </summary>
		private static bool IsSceneAvailable(string name)
		{
			bool result;
			if (!MenuManager.IsValidMenu(name))
			{
				result = false;
			}
			else if (name == "BoardGameStoreScene" && !OnDemandSingletonMonoBehaviour<PVP>.Instance.IsAvailable())
			{
				UIUtils.ShowErrorPopup(ErrorScenePopup.GetAttentionConfig("DF_ONLINE_ERR_PVP_DISABLED", false, "DF_COMMON_OK", null, false));
				result = false;
			}
			else if (name == "DailyShopScene" && !CatalogManager.IsCategoryAvailable(StoreConstants.Category.DailyShop))
			{
				UIUtils.ShowErrorPopup(ErrorScenePopup.GetAttentionConfig("DF_ONLINE_ERR_DAILYSHOP_DISABLED", false, "DF_COMMON_OK", null, false));
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Guards run in order: a running transition, availability, a level override the context
		/// does not match, and a load already in progress, which throws instead of returning. With
		/// showLoadingScene the load waits until the fader reports Faded; OnStateChanged then calls
		/// LoadSceneFromTransition.
		/// </summary>
		public static void LoadScene(string scene, bool showLoadingScene, bool switchTopmostLevel = false, IOverrideLevelLoading context = null)
		{
			if (MenuManager.IsDoingTransition(true))
			{
				return;
			}
			if (!MenuManager.IsSceneAvailable(scene))
			{
				return;
			}
			Debug.Log(string.Concat(new object[]
			{
				MenuManager.currentLevelOverride,
				" ",
				context
			}));
			if (MenuManager.currentLevelOverride != null && context != MenuManager.currentLevelOverride)
			{
				return;
			}
			if (MenuManager.isLevelLoadingActive)
			{
				throw new Exception("You are trying to load " + scene + " when a level loading process is currently active.");
			}
			if (showLoadingScene)
			{
				MenuManager.instance.StartTransition(MenuManager.TransitionState.EnterLoading, new MenuManager.EnterMenuOptions
				{
					scene = scene,
					switchTopmostLevel = switchTopmostLevel
				});
			}
			else
			{
				MenuManager.LoadSceneInternal(scene, false, switchTopmostLevel);
			}
		}

		private static void LoadSceneFromTransition(MenuManager.EnterMenuOptions options)
		{
			MenuManager.LoadSceneInternal(options.scene, true, options.switchTopmostLevel);
		}

		/// <summary>
		/// A new scene is pushed onto levelStack unless it is already on top. switchTopmostLevel
		/// replaces the top entry instead, and records nothing on an empty stack. Example:
		/// [MapScene, Shop] loading Inventory with switchTopmostLevel gives [MapScene, Inventory].
		/// The scene is queued for AssetBundleLoader as a single non-additive entry. With
		/// showLoading, LoadAssetsScene is loaded first; otherwise a NoLoading transition starts
		/// and a new AssetBundleLoader object is created.
		/// </summary>
		private static void LoadSceneInternal(string scene, bool showLoading = true, bool switchTopmostLevel = false)
		{
			if (!switchTopmostLevel)
			{
				if (MenuManager.levelStack.Count == 0 || MenuManager.levelStack[MenuManager.levelStack.Count - 1] != scene)
				{
					MenuManager.levelStack.Add(scene);
				}
			}
			else if (MenuManager.levelStack.Count > 0)
			{
				MenuManager.levelStack[MenuManager.levelStack.Count - 1] = scene;
			}
			MenuManager.isLevelLoadingActive = true;
			AssetBundleLoader.nextScenes.Clear();
			AssetBundleLoader.nextScenes.Add(new AssetBundleLoader.SceneInfo
			{
				scene = scene,
				additive = false
			});
			MenuManager.instance.OnApplicationWillLoadLevel();
			if (showLoading)
			{
				MenuManager.instance.StartCoroutine(MenuManager.instance.LoadLoadingAssetSceneAsync(SceneManager.LoadSceneAsync("LoadAssetsScene")));
			}
			else
			{
				MenuManager.instance.StartTransition(MenuManager.TransitionState.NoLoading, null);
				new GameObject("AssetBundleLoader").AddComponent<AssetBundleLoader>();
			}
			Messenger.Broadcast("OnSceneChangeStart");
		}

		/// <summary>
		/// Holds activation until the load reaches 0.9, where Unity pauses a load with activation
		/// disabled. During EnterLoading it also waits for the screen to be fully faded. Only then
		/// is activation allowed and isLevelLoadingActive cleared.
		/// </summary>
		public IEnumerator LoadLoadingAssetSceneAsync(AsyncOperation async)
		{
			async.allowSceneActivation = false;
			while (async.progress < 0.9f || (this.transitionState == MenuManager.TransitionState.EnterLoading && this.fader.state != MenuFader.State.Faded))
			{
				yield return null;
			}
			async.allowSceneActivation = true;
			MenuManager.isLevelLoadingActive = false;
			Messenger.Broadcast("OnSceneChange");
			yield break;
		}

		/// <summary>
		/// Queues the scene as additive without touching levelStack or transitionState, so it adds
		/// no history and starts no fade. It still throws while another level load is active.
		/// </summary>
		public static void LoadSceneAdditive(string scene, bool showLoadingScene = true)
		{
			if (!MenuManager.IsSceneAvailable(scene))
			{
				return;
			}
			if (MenuManager.isLevelLoadingActive)
			{
				throw new Exception("You are trying to load " + scene + " when a level loading process is currently active.");
			}
			MenuManager.isLevelLoadingActive = true;
			AssetBundleLoader.nextScenes.Clear();
			AssetBundleLoader.nextScenes.Add(new AssetBundleLoader.SceneInfo
			{
				scene = scene,
				additive = true
			});
			MenuManager.instance.OnApplicationWillLoadLevel();
			if (showLoadingScene)
			{
				LevelLoader.LoadAssetLoaderInBackground();
			}
			else
			{
				new GameObject("AssetBundleLoader").AddComponent<AssetBundleLoader>();
			}
			Messenger.Broadcast("OnSceneChange");
		}

		/// <summary>
		/// The path comes from the theme of the player's active episode, using the SD folder when
		/// the sd asset variant is active. A sprite is loaded only when the path changes, after the
		/// previous one is unloaded. Repeated transitions within one theme therefore reuse the same
		/// sprite.
		/// </summary>
		public void SetActiveTransitionImage()
		{
			ThemeUtil.Themes themeFromEpisodeIndex = ThemeUtil.GetThemeFromEpisodeIndex(ClientMetaGame.MetaPlayer.ActiveEpisode);
			string themeName = themeFromEpisodeIndex.ToString();
			string imagePath = "Loading/Backgrounds/HD/LoadScreen" + themeName;
			if (AssetBundleManager.ActiveVariants.Contains("sd"))
			{
				imagePath = "Loading/Backgrounds/SD/LoadScreen" + themeName;
			}
			if (this.activeTransitionImageName != imagePath)
			{
				if (this.activeTransitionImage != null)
				{
					Resources.UnloadAsset(this.activeTransitionImage);
				}
				this.activeTransitionImage = Resources.Load<Sprite>(imagePath);
				this.activeTransitionImageName = imagePath;
				this.activeTheme = themeFromEpisodeIndex;
			}
			this.transition.UpdateSprite(this.transitionState);
		}

		/// <summary>
		/// Does nothing when no image is loaded; otherwise detaches it from the transition before
		/// unloading it.
		/// </summary>
		private void RemoveActiveTransitionImage()
		{
			if (this.activeTransitionImage != null)
			{
				this.transition.RemoveSprite();
				Resources.UnloadAsset(this.activeTransitionImage);
				this.activeTransitionImage = null;
				this.activeTransitionImageName = null;
			}
		}

		/// <summary>
		/// Only CardPackStoreScene can be rejected, and only while the card pack store is disabled;
		/// any other name, including null, is valid.
		/// </summary>
		public static bool IsValidMenu(string name)
		{
			return !("CardPackStoreScene".Equals(name) && !AutoBuilderVersion.EnableCardPackStore);
		}

		static MenuManager()
		{
			MenuManager.defaultScreenSize = new Vector2(MenuManager.Width, MenuManager.Height);
			// levelStack is static, so level history outlives the manager instance and scene
			// changes.
			MenuManager.levelStack = new List<string>();
		}

		private string activeScene = string.Empty;

		/// <summary>
		/// Pushes waiting for Update; an entry stays until its parent is topmost or it is dropped.
		/// </summary>
		private List<MenuManager.PushData> pushData = new List<MenuManager.PushData>();

		/// <summary>
		/// Entries whose state is being loaded; OnMenuStateLoaded fills their state, and while any
		/// exist Update pushes nothing.
		/// </summary>
		private List<MenuManager.PushData> loadingData = new List<MenuManager.PushData>();

		public GameObject menuTransitionPrefab;

		public Canvas transitionCanvas;

		private MenuFader fader = null;

		private MenuTransition transition = null;

		public static MenuManager _instance;

		private bool initialized;

		public Camera menuCamera = null;

		public BlurBackgroundController bluredBackgroundController;

		/// <summary>
		/// Set when a scene switch finished with the screen faded; Update clears it when it starts
		/// the fade-out.
		/// </summary>
		private bool lateFadeOut;

		private string activeTransitionImageName;

		/// <summary>
		/// Index 0 is the bottom; the last element is the topmost, focused state.
		/// </summary>
		public List<MenuState> menuStack;

		/// <summary>
		/// When set, only pushes carrying this same context are accepted.
		/// </summary>
		public static IOverridePopupLoading currentPopupOverride;

		/// <summary>
		/// When set, LoadScene accepts only calls carrying this same context.
		/// </summary>
		public static IOverrideLevelLoading currentLevelOverride;

		/// <summary>
		/// Set by LoadSceneInternal and LoadSceneAdditive; LoadScene and LoadSceneAdditive throw
		/// while it is set.
		/// </summary>
		public static bool isLevelLoadingActive;

		/// <summary>
		/// Loaded scene names; the last entry is the current level.
		/// </summary>
		private static List<string> levelStack;

		public MenuManager.TransitionState transitionState;

		/// <summary>
		/// Null during EnterLoading means going back one level; an EnterMenuOptions names the scene
		/// to load.
		/// </summary>
		private MenuManager.TransitionOptions transitionOptions;

		/// <summary>
		/// Camera pool; camera 0 renders the topmost state.
		/// </summary>
		public List<Camera> cameras;

		public AssetBundleLoader assetBundleLoader;

		/// <summary>
		/// Set by SetupCameras so LateUpdate refreshes canvas scalers once.
		/// </summary>
		private bool setupCameraPositions;

		private static readonly Vector2 defaultScreenSize;

		private const int Width = 1920;

		private const int Height = 1080;

		private abstract class TransitionOptions
		{
		}

		private class EnterMenuOptions : MenuManager.TransitionOptions
		{
			public string scene;

			public bool switchTopmostLevel;
		}

		/// <summary>
		/// A pending push: either state is set, or stateAssetName names a menu to load, and PushNow
		/// logs an error when both are missing. With isSwitch the state replaces parent instead of
		/// going above it.
		/// </summary>
		public class PushData
		{
			public MenuState state;

			public bool isSwitch;

			public string stateAssetName;

			public MenuState parent;

			public object param;

			public Action<MenuState> onLoad;

			public IOverridePopupLoading context;
		}

		/// <summary>
		/// Hidden and Visible are the resting states; EnterLoading, LeaveLoading and NoLoading are
		/// fade phases during which IsDoingTransition reports true.
		/// </summary>
		public enum TransitionState
		{
			Hidden,
			EnterMenu,
			Visible,
			EnterLoading,
			LeaveLoading,
			NoLoading
		}
	}
}
