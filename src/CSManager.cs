/*
 * Plays queued character dialogs over an overlay. A single instance is built from a loaded prefab,
 * a cut scene definition asset is parsed into a queue of dialogs, and a coroutine shows them one
 * at a time. Init prepares the prefab's bundle and subscribes to scene changes, and Instance
 * creates the component on demand when the prefab asset can be found. ShowCutScene enables the
 * camera and runs Co_ShowCutScene, which fills Dialogs through Co_CreateCutScene and waits for
 * each dialog to reach Hide before dequeuing the next. Button clicks call OnNext, and
 * UpdateDialogState moves the current dialog between Show, FillText, Pause and Hide; hiding the
 * last one calls FinishCutScene, which resets everything.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;
using System.Linq;
using System.Collections.Generic;
using FullSerializer;
using PrivoTro.DragonFire;

public class CSManager : MonoBehaviour
{
	/// <summary>
	/// Root objects for the two character-to-character dialogs and the character-to-player dialog;
	/// GetCurrentCsPrefabFieldsObject picks one set by dialog type and position, and FinishCutScene
	/// deactivates all three.
	/// </summary>
	public GameObject DialogOnePrefabCharToChar;
	public GameObject DialogTwoPrefabCharToChar;
	public GameObject DialogPrefabCharToCharToPlayer;

	public DragonFireText DialogOneTextCharToChar;
	public DragonFireText DialogTwoTextCharToChar;
	public DragonFireText DialogTextCharToPlayer;

	public CSSkeletonAnimation DialogOneAnimCharToChar;
	public CSSkeletonAnimation DialogTwoAnimCharToChar;
	public CSSkeletonAnimation DialogAnimCharToPlayer;

	/// <summary>
	/// Each button's onClick is wired to OnNext when CreatePrefabAndInstance builds the instance.
	/// </summary>
	public Button DialogOneButtonCharToChar;
	public Button DialogTwoButtonCharToChar;
	public Button DialogButtonCharToPlayer;

	public Image CutSceneOverlay;
	/// <summary>
	/// Disabled at Start and by FinishCutScene, enabled by ShowCutScene.
	/// </summary>
	public Camera activeCamera;

	/// <summary>
	/// Set only by CreatePrefabAndInstance and cleared by DestroyCutScene.
	/// </summary>
	private static CSManager _mInstance;
	/// <summary>
	/// Replaced with a new queue by Co_CreateCutScene and drained by Co_ShowCutScene; an empty
	/// queue does not by itself count as active.
	/// </summary>
	public Queue<CSDialog> Dialogs;
	private CSDialog _currentDialog = null;
	/// <summary>
	/// Stops CreatePrefabAndInstance and Init from loading the prefab twice; DestroyCutScene resets
	/// it.
	/// </summary>
	private static bool _isCutScenePrefabLoaded;
	/// <summary>
	/// Set when Co_ShowCutScene claims the run, cleared when its queue loop ends or by
	/// FinishCutScene.
	/// </summary>
	private bool _isRunning;
	private static GameObject _cutSceneGameObject = null;

	/// <summary>
	/// True while dialogs remain queued, while the current dialog's panel is active, or while a
	/// show coroutine runs; ShowCutScene refuses to start another while this holds, and
	/// FinishCutScene does nothing when it is false.
	/// </summary>
	public bool IsCutSceneActive
	{
		get
		{
			return ((this.Dialogs != null && this.Dialogs.Count > 0)
				|| (_currentDialog != null && _currentDialog.PrefabFields != null && _currentDialog.PrefabFields.DialogGo.activeSelf)
				|| _isRunning);
		}
	}

	/// <summary>
	/// Can still return null if the prefab asset is not available, which is why OnSceneChange
	/// checks the result.
	/// </summary>
	public static CSManager Instance
	{
		get
		{
			if (_mInstance == null)
			{
				CreatePrefabAndInstance();
			}

			return _mInstance;
		}
	}

	/// <summary>
	/// Schedules loading only while the prefab is not yet instantiated; the coroutine runs on the
	/// asset manager's object and creates the instance once the bundle is prepared.
	/// </summary>
	public static void Init()
	{
		if (!_isCutScenePrefabLoaded)
		{
			OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.StartCoroutine(Co_PrepareCutSceneManager());
			Messenger.AddListener("OnSceneChange", OnSceneChange);
		}
	}

	/// <summary>
	/// Accessing Instance may build the instance first; FinishCutScene then returns early unless a
	/// cut scene is active.
	/// </summary>
	static void OnSceneChange()
	{
		if(Instance != null)
			Instance.FinishCutScene();
	}

	void Start() {
		activeCamera.enabled = false;
	}

	/// <summary>
	/// From Pause it shows the message if it has not been displayed yet and otherwise hides the
	/// dialog; from any other state it requests FillText.
	/// </summary>
	public void UpdateCutsceneState()
	{
		if (IsCutSceneActive)
		{
			if (_currentDialog.State == CSDialog.EState.Pause)
			{
				if (!_currentDialog.Message.IsDisplayed)
				{
					UpdateDialogState(CSDialog.EState.Show);
				}
				else
				{
					UpdateDialogState(CSDialog.EState.Hide);
				}
			}
			else
			{
				UpdateDialogState(CSDialog.EState.FillText);
			}
		}
	}

	/// <summary>
	/// Casts a 2D ray downward from the raw mouse screen position and reports whether the hit
	/// object is named Next.
	/// </summary>
	bool IsNextButtonHit() {
		RaycastHit2D hit = Physics2D.Raycast(Input.mousePosition, Vector2.down);
		if (hit.collider != null && hit.transform.gameObject.name.Equals("Next"))
			return true;
		return false;
	}

	public void OnNext() {
		// Example: in Pause with a displayed message this requests FillText, which
		// UpdateDialogState ignores while paused, so the click changes nothing.
		UpdateDialogState( (_currentDialog.State == CSDialog.EState.Pause && !_currentDialog.Message.IsDisplayed) ? CSDialog.EState.Show : CSDialog.EState.FillText );
	}

	/// <summary>
	/// Returns the manager to idle: clears the queue, hides every panel, the overlay and the
	/// camera, marks the current dialog hidden, stops this component's coroutines and broadcasts
	/// TutorialCutSceneExit.
	/// </summary>
	void FinishCutScene()
	{
		if (!this.IsCutSceneActive) return;
		if (this.Dialogs != null)
		{
			this.Dialogs.Clear();
		}
		DialogOnePrefabCharToChar.SetActive(false);
		DialogTwoPrefabCharToChar.SetActive(false);
		DialogPrefabCharToCharToPlayer.SetActive(false);
		this.CutSceneOverlay.gameObject.SetActive(false);
		this.activeCamera.enabled = false;
		if (_currentDialog != null)
		{
			// Set directly rather than through UpdateDialogState, so no text clearing or panel
			// toggling happens here.
			_currentDialog.State = CSDialog.EState.Hide;
		}
		// This also ends a running Co_ShowCutScene in the middle of its loop, so _isRunning has to
		// be cleared by hand next.
		this.StopAllCoroutines();
		this._isRunning = false;
		Messenger.Broadcast("TutorialCutSceneExit");
	}

	/// <summary>
	/// Ignores the request when there is no current dialog, when the state is unchanged, or when
	/// FillText is asked for during Pause. On Hide the text is cleared first and, if the queue is
	/// empty, FinishCutScene runs before the panel is switched off; SwitchState records the new
	/// state last.
	/// </summary>
	public void UpdateDialogState(CSDialog.EState state)
	{
		if (_currentDialog != null)
		{
			if (state == this._currentDialog.State ||
				(state == CSDialog.EState.FillText && this._currentDialog.State == CSDialog.EState.Pause))
				return;

			if (state == CSDialog.EState.Hide)
			{
				_currentDialog.Message.IsTextAnimating = false;
				_currentDialog.ClearText(_currentDialog.PrefabFields.DfText);
				if (Dialogs.Count == 0)
				{
					FinishCutScene();
				}
			}
			// The panel stays visible for every state except Hide.
			_currentDialog.PrefabFields.SetActive(state != CSDialog.EState.Hide, _currentDialog);

			//Toggle Next Button
			_currentDialog.PrefabFields.NextButton.gameObject.SetActive(state == CSDialog.EState.Pause);

			//Play Animation on Dialog Show state
			if (state == CSDialog.EState.Show && _currentDialog.CharacterAnimation.PauseOnDialogPause)
			{
				_currentDialog.PrefabFields.PlayAnimation();
			}

			// Tests the old state before SwitchState, so the text is cleared whenever the dialog
			// leaves Pause.
			if (_currentDialog.State == CSDialog.EState.Pause)
			{
				_currentDialog.ClearText(_currentDialog.PrefabFields.DfText);
			}
			_currentDialog.SwitchState(state);
		}
	}

	/// <summary>
	/// CharToPlayer uses the single player panel; CharToChar uses panel one for BottomRight and
	/// panel two for any other position. The choice reads _currentDialog rather than the parameter,
	/// so the current dialog must be assigned first, as Co_ShowCutScene does. The dialog's skeleton
	/// data, animation and loop flag are then loaded into the chosen animation component.
	/// </summary>
	public CSDialogPrefabFields GetCurrentCsPrefabFieldsObject(CSDialog dialog)
	{
		CSDialogPrefabFields fields = new CSDialogPrefabFields();
		if (_currentDialog.Type == CSDialog.EType.CharToPlayer)
		{
			fields.DialogGo = DialogPrefabCharToCharToPlayer;
			fields.DfText = DialogTextCharToPlayer;
			fields.NextButton = DialogButtonCharToPlayer;
			fields.SkeletonAnim = DialogAnimCharToPlayer;
		}
		else if (_currentDialog.Type == CSDialog.EType.CharToChar)
		{
			if (_currentDialog.Position == CSDialog.EPosition.BottomRight)
			{
				fields.DialogGo = DialogOnePrefabCharToChar;
				fields.DfText = DialogOneTextCharToChar;
				fields.NextButton = DialogOneButtonCharToChar;
				fields.SkeletonAnim = DialogOneAnimCharToChar;

			}
			else
			{
				fields.DialogGo = DialogTwoPrefabCharToChar;
				fields.DfText = DialogTwoTextCharToChar;
				fields.NextButton = DialogTwoButtonCharToChar;
				fields.SkeletonAnim = DialogTwoAnimCharToChar;
			}
		}

		fields.SkeletonAnim.skeletonDataAsset = dialog.CharacterAnimation.SkeletonData;
		// Called after the data asset is swapped, so the skeleton that FindAnimation searches
		// below comes from the new data.
		fields.SkeletonAnim.Reset();
		Spine.Animation animation = fields.SkeletonAnim.skeleton.Data.FindAnimation(dialog.CharacterAnimation.AnimationName);
		// The configured name is applied only if the skeleton has that animation; otherwise the
		// component keeps its previous AnimationName.
		if (animation != null)
		{
			fields.SkeletonAnim.AnimationName = dialog.CharacterAnimation.AnimationName;
		}
		fields.SkeletonAnim.loop = dialog.CharacterAnimation.LoopAnimation;

		if (_currentDialog.Position == CSDialog.EPosition.TopLeft)
		{
			RectTransform rt = fields.SkeletonAnim.gameObject.GetComponent<RectTransform>();
			// Scales the reference Y by this skeleton's height over the reference height; e.g.
			// height 400, ReferencePosY 50 and ReferenceHeight 200 give posY 100. A
			// ReferenceHeight of 0 yields an infinite or NaN position.
			float posY = ((fields.SkeletonAnim.skeleton.Data.Height * dialog.CharacterAnimation.ReferencePosY) / dialog.CharacterAnimation.ReferenceHeight);
			rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, posY);
		}

		animation = fields.SkeletonAnim.skeleton.Data.FindAnimation(fields.SkeletonAnim.AnimationName);
		if (animation != null)
		{
			fields.SkeletonAnim.AnimationName = fields.SkeletonAnim.AnimationName;
		}

		fields.SkeletonAnim.Update();
		fields.SkeletonAnim.Reset();

		return fields;
	}

	/// <summary>
	/// Loads the definition through its asset config and parses it as JSON, enqueuing one dialog
	/// per top-level key. Missing fields fall back to defaults such as position 1, type 1, typing
	/// delay 2 and animation Idle_Down, and each dialog starts in Hide.
	/// </summary>
	public IEnumerator Co_CreateCutScene(string assetName)
	{
		TextAsset cutSceneDefiniton = null;

		// The bundle has to be prepared before GetAsset below can return the text.
		yield return Instance.StartCoroutine(OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.PrepareBundlesForAssets(new string[] { assetName }));
		string orgText = null;
		AssetConfig ac = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(assetName);
		cutSceneDefiniton = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<TextAsset>(ac.Bundle, ac.Name);

		if (cutSceneDefiniton != null || orgText != null)
		{
			// A fresh queue replaces any earlier one, so dialogs left over from a previous run are
			// dropped.
			this.Dialogs = new Queue<CSDialog>();
			CSDialog dialog = null;
			fsData json = fsJsonParser.Parse(cutSceneDefiniton.ToString());
			Dictionary<string, fsData> dict = json.AsDictionary;
			for (int i = 0; i < dict.Count; i++)
			{
				// Dialogs are queued in the order in which the dictionary enumerates its keys.
				string key = dict.Keys.ElementAt(i);
				Dictionary<string, fsData> cutSceneData = JSONUtils.ParseObject(key, dict);
				for (int j = 0; j < cutSceneData.Count; j++)
				{
					int position = JSONUtils.ParseInt(CSDefiniton.Position, cutSceneData, 1);
					float typingDelay = JSONUtils.ParseFloat(CSDefiniton.TypingDelay, cutSceneData, 2.0f);
					int type = JSONUtils.ParseInt(CSDefiniton.Type, cutSceneData, 1);
					string dialogId = JSONUtils.ParseString(CSDefiniton.LocalizationKey, cutSceneData, null);
					string skeletonData = JSONUtils.ParseString(CSDefiniton.SkeletonData, cutSceneData, null);
					bool loop = JSONUtils.ParseBool(CSDefiniton.LoopAnimation, cutSceneData, false);
					string animName = JSONUtils.ParseString(CSDefiniton.AnimationName, cutSceneData, "Idle_Down");
					bool characterActiveAfterDialogEnd =
						JSONUtils.ParseBool(CSDefiniton.CharacterActiveAfterDialogEnd, cutSceneData, false);
					bool pauseOnDialogPause = JSONUtils.ParseBool(CSDefiniton.PauseOnDialogPause, cutSceneData, true);
					bool animateAfterDialogEnd = JSONUtils.ParseBool(CSDefiniton.AnimateAfterDialogEnd, cutSceneData, false);
					string animationNameAfterDialogEnd = JSONUtils.ParseString(CSDefiniton.AnimationNameAfterDialogEnd, cutSceneData, "Idle_Down");
					bool loopAnimationAfterDialogEnd = JSONUtils.ParseBool(CSDefiniton.LoopAnimationAfterDialogEnd, cutSceneData, false);

					// Prefers a HighRes variant of the character asset when one is configured.
					string skeletonAssetName = GetAssetNameForSkeleton(skeletonData);
					yield return Instance.StartCoroutine(OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.PrepareBundlesForAssets(new string[] { skeletonAssetName }));
					GameObject skeletonGo = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>(skeletonAssetName, false);
					if (skeletonGo == null)
					{
						Debug.LogError("CSManager :: Character Prefab not found... ");

						// When this runs inside Co_ShowCutScene, FinishCutScene stops that
						// coroutine too, so the overlay is never shown.
						FinishCutScene();
						yield break;
					}

					// The text is localized now, so the queued dialog holds its final text; its
					// skeleton data comes from the character prefab's animation handler.
					dialog = new CSDialog()
					{
						Message = new CSText() { Text = LocalizationManager.Instance.GetText(dialogId, false),TypingDelay = typingDelay },
						State = CSDialog.EState.Hide,
						Type = (CSDialog.EType)type,
						Position = (CSDialog.EPosition)position,
						CharacterAnimation =
							new CSCharacterAnimation()
							{
								SkeletonData = skeletonGo.GetComponent<CharacterAnimationHandler>().skeletonAnimation.skeletonDataAsset,
								LoopAnimation = loop,
								AnimationName = animName,
								PauseOnDialogPause = pauseOnDialogPause,
								CharacterActiveAfterDialogEnd = characterActiveAfterDialogEnd,
								AnimateAfterDialogEnd = animateAfterDialogEnd,
								AnimationNameAfterDialogEnd = animationNameAfterDialogEnd,
								LoopAnimationAfterDialogEnd = loopAnimationAfterDialogEnd
							}
					};

				}
				Dialogs.Enqueue(dialog);
			}
		}
		else
		{
			Debug.LogError("Cut Scene Definitions Asset Not Found");
			FinishCutScene();
			yield break;
		}
	}

	/// <summary>
	/// Example: Hero becomes HeroHighRes when a config exists under that name and stays Hero
	/// otherwise, and HeroHighRes is returned unchanged. A null name throws at Contains.
	/// </summary>
	private string GetAssetNameForSkeleton(string skeletonData)
	{
		string subst = "HighRes";
		if (!skeletonData.Contains(subst))
		{
			if (OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(skeletonData + subst) !=
				null)
			{
				return skeletonData+subst;
			}
		}
		return skeletonData;
	}

	/// <summary>
	/// Tries the HighRes config first and falls back to the plain name; a name that already
	/// contains HighRes is tried only once, and null means neither config exists.
	/// </summary>
	private AssetConfig FindAssetConfigForCharacter(string skeletonData)
	{
		AssetConfig config = null;

		string assetKey = skeletonData;
		if (!assetKey.Contains("HighRes"))
		{
			assetKey = skeletonData + "HighRes";
		}

		config = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(assetKey);
		if (config == null && assetKey != skeletonData)
		{
			//try asset of skeleton data
			config = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(skeletonData);
		}
		return config;
	}

	public void ShowCutScene(string assetName)
	{
		if (IsCutSceneActive)
		{
			Debug.Log("CSManager::ShowCutSceneDialogs: A CutScene is Aleady Active, Wait for it to finish..");
			return;
		}

		activeCamera.enabled = true;
		StartCoroutine(Co_ShowCutScene(assetName));
	}

	/// <summary>
	/// Waits for any running sequence, claims _isRunning, builds the queue, then shows the overlay
	/// and broadcasts TutorialCutSceneDisplayed. The loop ends as soon as the last dialog is shown,
	/// so the cut scene stays active after _isRunning clears, through that dialog's visible panel,
	/// until it is hidden.
	/// </summary>
	private IEnumerator Co_ShowCutScene(string assetName)
	{
		while (_isRunning)
		{
			yield return null;
		}

		this._isRunning = true;

		yield return StartCoroutine(Co_CreateCutScene(assetName));

		this.CutSceneOverlay.gameObject.SetActive(true);
		Messenger.Broadcast("TutorialCutSceneDisplayed");
		while (this.Dialogs.Count > 0)
		{
			// The dialog reaches Hide only through UpdateDialogState, driven by button clicks or
			// UpdateCutsceneState.
			while (_currentDialog != null && _currentDialog.State != CSDialog.EState.Hide)
			{
				yield return null;
			}
			if (_currentDialog != null && _currentDialog.PrefabFields != null)
			{
				// Two dialogs can share the same panel objects, so the old panel is switched off
				// before the next dialog's fields are built.
				_currentDialog.PrefabFields.SetActive(false, _currentDialog);
			}
			_currentDialog = this.Dialogs.Dequeue();
			_currentDialog.PrefabFields = GetCurrentCsPrefabFieldsObject(_currentDialog);
			UpdateDialogState(CSDialog.EState.Show);
		}
		this._isRunning = false;
	}

	private static IEnumerator Co_PrepareCutSceneManager()
	{
		// Yields the preparation enumerator directly, so it runs nested within the asset manager's
		// coroutine before the instance is created.
		yield return OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.PrepareBundlesForAssets(new string[] { "CutSceneManager" });
		CreatePrefabAndInstance();
	}

	/// <summary>
	/// Instantiates the configured prefab, keeps the copy across scene loads and wires the three
	/// Next buttons. A missing config or asset changes nothing, so Instance stays null and the next
	/// access tries again.
	/// </summary>
	private static void CreatePrefabAndInstance()
	{
		if (!_isCutScenePrefabLoaded)
		{
			PrivoTro.DragonFire.AssetConfig ac = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig("CutSceneManager");
			if (ac != null)
			{
				_cutSceneGameObject = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>(ac.Bundle, ac.Name);

				if (_cutSceneGameObject != null)
				{
					_cutSceneGameObject = Instantiate(_cutSceneGameObject);
					_mInstance = _cutSceneGameObject.GetComponent<CSManager>();

					DontDestroyOnLoad(_cutSceneGameObject);

					// The lambdas read the static field at click time rather than capturing the
					// instance.
					_mInstance.DialogOneButtonCharToChar.onClick.AddListener(() => { _mInstance.OnNext(); });
					_mInstance.DialogTwoButtonCharToChar.onClick.AddListener(() => { _mInstance.OnNext(); });
					_mInstance.DialogButtonCharToPlayer.onClick.AddListener(() => { _mInstance.OnNext(); });

					_isCutScenePrefabLoaded = true;
				}
			}
		}
	}

	/// <summary>
	/// Clears the static state so that a later Init or Instance access builds the object again, and
	/// removes the scene-change listener added by Init.
	/// </summary>
	public void DestroyCutScene()
	{
		Destroy(_cutSceneGameObject);
		_isCutScenePrefabLoaded = false;
		_mInstance = null;
		Messenger.RemoveListener("OnSceneChange", OnSceneChange);
	}
}
