/*
 * Base behaviour for a menu screen that lives on a Canvas and works through the shared
 * MenuManager. It opens child menus, switches to other menus and pops itself by forwarding to
 * MenuManager.instance with itself as the parent. Awake and OnDestroy report the state's lifetime
 * to the manager. Update pushes queued children and turns an Escape release into OnBackKeyPressed.
 * Input is gated through the GraphicRaycaster and the isNotInTransition flag, which OnFocus,
 * DisableInput and EnableInput all write, and subclasses override the virtual hooks to react.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

namespace PrivoTro.DragonFire
{
    [RequireComponent(typeof(Canvas))]
    public class MenuState : MonoBehaviour
    {
        public string id;
        public bool orthographic;
        public float cameraFov;
        public bool parentStatesVisible;
        public bool clearDepthBuffer;
        public string sceneName;
        public bool setLayerOfAllChildObjects;
        /// <summary>
        /// Cleared while the state is unfocused or while DisableInput's timer runs. It is set again
        /// on focus or when that timer runs out.
        /// </summary>
        public bool isNotInTransition = true;
        /// <summary>
        /// Set in Awake, so it becomes true only once Unity has awoken this component.
        /// </summary>
        public bool initialized { get; private set; }
        public virtual OnPopAction onPopAction { get; set; }
        public enum OnPopAction
        {
            Disable,
            Destroy,
            Hide
        };

        private Canvas _canvas;
        /// <summary>
        /// Looked up once and then cached. The RequireComponent attribute ensures a Canvas sits on
        /// the same object.
        /// </summary>
        public Canvas canvas
        {
            get
            {
                if (_canvas == null)
                    _canvas = GetComponent<Canvas>();

                return _canvas;
            }
        }
        /// <summary>
        /// Handle of the running DisableInputCoroutine, kept so a later DisableInput or EnableInput
        /// can stop it. The coroutine sets it back to null when it finishes.
        /// </summary>
        private Coroutine renableInputCoroutine;
        private GraphicRaycaster _raycaster;
        public GraphicRaycaster raycaster
        {
            get
            {
                return _raycaster ?? (_raycaster = GetComponent<GraphicRaycaster>());
            }
        }
        public MenuManager menuMan { get { return MenuManager.instance; } }
        /// <summary>
        /// Children pushed with queueChild wait here as a name plus prepared push data. They stay
        /// until Update finds this state on top with no transition running.
        /// </summary>
        private Queue<Pair<string, MenuManager.PushData>> popupQueue = new Queue<Pair<string, MenuManager.PushData>>();

    	public Camera GetCamera()
    	{
    		return canvas.worldCamera;
    	}

        public void PushChild(string stateAssetName)
        {
            menuMan.Push(stateAssetName, this);
        }

        /// <summary>
        /// With queueChild the push data is built now but the push itself is deferred to Update.
        /// Otherwise the child is pushed at once.
        /// </summary>
        public void PushChild(string stateAssetName, object param, bool queueChild = false)
        {
            if (queueChild)
            {
                popupQueue.Enqueue(new Pair<string, MenuManager.PushData>(stateAssetName, menuMan.CreatePushData(stateAssetName, this, param, false)));
                return;
            }
            menuMan.Push(stateAssetName, this, param);
        }

        /// <summary>
        /// Returns a yield instruction that finishes once the child's onLoad callback has set the
        /// captured flag. With queueChild this happens only after Update has dequeued and pushed
        /// the child, so a coroutine doing yield return PushChildAndWait(name, p) resumes only
        /// after the child reports loaded.
        /// </summary>
        public CustomYieldInstruction PushChildAndWait(string stateAssetName, object param, bool queueChild = false)
        {
            bool loaded = false;
            var menuMan = MenuManager.instance;
            var data = menuMan.CreatePushData(stateAssetName, this, param, false, onLoad: state => loaded = true);
            if (queueChild)
            {
                popupQueue.Enqueue(new Pair<string, MenuManager.PushData>(stateAssetName, data));
            }
            else
            {
                menuMan.Push(stateAssetName, this, param, false, onLoad: state => loaded = true);
            }
            return new WaitUntil(() => loaded);
        }

        public void PushChild(MenuState state)
        {
            var menuMan = MenuManager.instance;
            menuMan.Push(state, this);
        }

        public void PushChild(MenuState state, object param)
        {
            var menuMan = MenuManager.instance;
            menuMan.Push(state, this, param);
        }

        /// <summary>
        /// Unlike PushChild, this passes true as the fourth argument to MenuManager.Push.
        /// </summary>
        public void SwitchTo(string stateAssetName)
        {
            var menuMan = MenuManager.instance;
            menuMan.Push(stateAssetName, this, null, true);
        }

        public void SwitchTo(string stateAssetName, object param)
        {
            var menuMan = MenuManager.instance;
            menuMan.Push(stateAssetName, this, param, true);
        }

        /// <summary>
        /// Marks the state initialized and registers it with the manager if one exists. It then
        /// records the name of the scene this object belongs to.
        /// </summary>
        public virtual void Awake()
        {
            initialized = true;

            var menuMan = MenuManager.instance;
            if (menuMan != null)
                menuMan.OnMenuStateLoaded(this);

            sceneName = gameObject.scene.name;
        }

        public virtual bool ReadyToFadeIn()
        {
            return true;
        }

        public virtual void OnDestroy()
        {
            var menuMan = MenuManager.instance;
            if (menuMan != null)
                menuMan.OnMenuStateDestroyed(this);
        }

        public virtual void OnChildClosed(object param) { }

        public virtual void Pop(object param)
        {
            MenuManager.instance.Pop(this, param);
        }

        public virtual void Pop()
        {
            this.Pop(null);
        }

        public virtual void OnClosed() { }

        public virtual void OnActivate(object param) { }

        public GameObject ShowParticleEffect(string effect, Transform parent)
        {
            // If VFX is not allowed, don't do anything
            //  NOTE! This should also be checked in MenuManager.ShowParticleEffect so that potential non-menu VFX's also get properly hidden
            if (CheatSceneHandler.IsVFXDisabled())
                return null;

            return MenuManager.instance.ShowParticleEffect(effect, parent, this);
        }

        /// <summary>
        /// At most one queued child is pushed per frame, and only while this state is topmost and
        /// no transition runs. A queued child therefore waits while any other state is on top.
        /// </summary>
        public virtual void Update()
        {
            if (popupQueue.Count > 0)
            {
                if (!MenuManager.IsDoingTransition(false) && MenuManager.instance.GetTopmostState() == this )
                {
                    var popup = popupQueue.Dequeue();
                    menuMan.Push(popup.second);
                }
            }

            // Escape counts only on key release and only when this state's id is the topmost id.
            // It is also ignored while a tutorial pointer, overlay highlight, tooltip, in-game
            // message, cutscene, tutorial input lock or transition is active.
            if (Input.GetKeyUp(KeyCode.Escape) && MenuManager.instance.GetTopmostId() == id && !SingletonMonoBehaviour<TutorialPointerManager>.Instance.isTutorialPointerActive && !SingletonMonoBehaviour<TutorialOverlayHighlightManager>.Instance.isTutorialOverlayHighlightActive 
                && !GameManagers.Instance.tooltipManager.currentlyRunning && !GameManagers.Instance.InGameMessageManager.currentlyRunning)
            {
                if (ClientMetaGame.MetaPlayer == null || !ClientMetaGame.MetaPlayer.ingameMessages.isIngameMessageActive)
                {
                    if (!(CSManager.Instance && CSManager.Instance.IsCutSceneActive))
                    {
                        if (!TutorialInputLock.inputLocked && !MenuManager.IsDoingTransition(false))
                        {
                            OnBackKeyPressed();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// The default back handling pops this state. OnHomePressed and OnClosePressed route here
        /// too, so overriding this changes all three unless they are overridden as well.
        /// </summary>
        public virtual void OnBackKeyPressed()
        {
            Pop();
        }

        public virtual void OnHomePressed()
        {
            OnBackKeyPressed();
        }

        public virtual void OnClosePressed()
        {
            OnBackKeyPressed();
        }

        /// <summary>
        /// Focus also toggles the canvas's GraphicRaycaster, so an unfocused state ignores UI
        /// pointer input.
        /// </summary>
        public virtual void OnFocus(bool focus)
        {			
            isNotInTransition = focus;

            var raycaster = this.canvas.gameObject.GetComponent<GraphicRaycaster>();
            if(raycaster != null)
                raycaster.enabled = focus;
        }

        /// <summary>
        /// Waits while this object still exists and is active and enabled. Destroying, disabling or
        /// deactivating the state ends the wait.
        /// </summary>
        public CustomYieldInstruction YieldUntilClosed()
        {
            MenuState popup = this;
            return new WaitWhile(() => popup != null && popup.isActiveAndEnabled);
        }

        /// <summary>
        /// Blocks input for duration seconds of scaled game time by yielding one frame at a time
        /// until Time.time passes the start plus duration. For example, started at 10.0 with a
        /// duration of 1.5, it restores input on the first frame after 11.5.
        /// </summary>
        protected virtual IEnumerator DisableInputCoroutine(float duration = 1.5f)
        {
            isNotInTransition = false;
            raycaster.enabled = false;
            float initialTime = Time.time;
            
            while (initialTime + duration >= Time.time)
            {
                yield return null;
            }
            raycaster.enabled = true;
            isNotInTransition = true;
            renableInputCoroutine = null;
        }
        
        /// <summary>
        /// Restarts the timer: any running disable coroutine is stopped first, so the latest call's
        /// duration counts from now. This method's 2.5 second default is always passed on, so the
        /// coroutine's own default never applies here.
        /// </summary>
        public void DisableInput(float duration = 2.5f)
        {
            if (renableInputCoroutine != null)
            {
                StopCoroutine(renableInputCoroutine);
            }
            
            renableInputCoroutine = StartCoroutine(DisableInputCoroutine(duration));
        }

        /// <summary>
        /// Stops any pending timer and turns the raycaster back on at once.
        /// </summary>
        public void EnableInput()
        {
            if (renableInputCoroutine != null)
            {
                StopCoroutine(renableInputCoroutine);
            }

            raycaster.enabled = true;
        }
    }
}
