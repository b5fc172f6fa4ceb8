/*
 * Collects Unity log messages and unhandled AppDomain exceptions as timed, colored entries and
 * draws them newest-first in a debug scroll view. Start subscribes to both sources and OnDestroy
 * unsubscribes. The log callback routes each LogType to static helpers that choose a color and
 * display time, and those helpers add the entry through GetInstance. Update drops expired entries
 * that are not permanent. OnGUI draws a Clear button before the base drawing, and OnScrollViewGUI
 * shows each live entry with an optional toggle for its stack trace.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire {
	public class ErrorMessageView : DebugView {

		class MessageData {
			public string msg;
			public float timeStamp;
			public DateTime realTime;
			public float len;
			public Color col;
			public string callstack;
			public bool permanent;
			public bool expanded;
		}

		/// <summary>
		/// Newest entry first, since AddMessage inserts at index 0.
		/// </summary>
		List<MessageData> messages = new List<MessageData>();
		GUIStyle callstackStyle;
		[SerializeField]
		Texture2D callstackBackgroundTexture;

		public override string ViewName {
			get{ return "Errors"; }
		}

		/// <summary>
		/// An entry expires once more than len seconds of Time.fixedTime have passed since its
		/// timeStamp; with timeStamp 5 and len 3 it is removed when fixedTime exceeds 8, unless it
		/// is permanent.
		/// </summary>
		public override void Update(){
			messages.RemoveAll(
				m=> Time.fixedTime - m.timeStamp > m.len && !m.permanent);
		}
		public override void Start () {
			// One-pixel, dark red, mostly opaque texture used as the background of expanded stack
			// traces.
			callstackBackgroundTexture = new Texture2D(1,1, TextureFormat.RGBA32, false);
			callstackBackgroundTexture.SetPixel (0,0, new Color (0.1f,0,0,.8f));
			callstackBackgroundTexture.Apply ();
			callstackStyle = new GUIStyle () {fontSize=12, 
				normal = new GUIStyleState(){textColor = Color.red, background=callstackBackgroundTexture}
			};
			AppDomain.CurrentDomain.UnhandledException += this.OnHandleUnresolvedException;
			Application.logMessageReceived += this.OnHandleLogCallback;

		}

		/// <summary>
		/// Unsubscribes from both static events so they stop calling into this destroyed object.
		/// </summary>
		void OnDestroy(){
			AppDomain.CurrentDomain.UnhandledException -= this.OnHandleUnresolvedException;
			Application.logMessageReceived -= this.OnHandleLogCallback;
		}

		void HandleException(string logString, string stackTrace){
			FatalMessage (logString, stackTrace);
		}
		void HandleLog(string logString, string stackTrace){
			Message (logString);
		}
		void HandleWarning(string logString, string stackTrace){
			WarningMessage (logString);
		}

		void OnHandleLogCallback(string logString, string stackTrace, LogType type)
		{
			// Error and Assert are shown like exceptions; any other LogType value is ignored.
			switch (type) {
			case LogType.Exception:
			case LogType.Error:
			case LogType.Assert:
				HandleException(logString, stackTrace);
				break;
			case LogType.Warning:
				HandleWarning (logString, stackTrace);
				break;
			case LogType.Log:
				HandleLog (logString, stackTrace);
				break;
			}
		}

		public void OnHandleUnresolvedException(object sender, UnhandledExceptionEventArgs args) {
			if (args == null || args.ExceptionObject == null)
				return;
			// Exception objects that are not Exception instances are dropped.
			if (!(args.ExceptionObject is Exception)) return;
			var ex = (Exception)args.ExceptionObject;
			HandleException(ex.Source, ex.StackTrace);
		}

		void AddMessage(MessageData msg){
			messages.Insert (0, msg);
		}

		public static ErrorMessageView GetInstance(){
			return OnDemandSingletonMonoBehaviour<DebugViewManager>.Instance.GetView<ErrorMessageView>();
		}

		static void Message(string message){
			Message (message, 3f, Color.white);
		}

		static void WarningMessage(string message){;
			Message (message, 3f, Color.yellow);
		}

		static void Message(string message, float showTimeLength, Color col, string callstack = null, bool permanent = false){
			// Messages raised while the manager is disabled are discarded, not queued.
			if (OnDemandSingletonMonoBehaviour<DebugViewManager>.Instance.IsEnabled)
				GetInstance().AddMessage(new MessageData{
					msg = message, 
					timeStamp = Time.fixedTime,
					realTime=System.DateTime.Now,
					len = showTimeLength, 
					col = col, 
					callstack = callstack,
					permanent = permanent,
					expanded = true});
		}

		static void FatalMessage(string message, string callstack){
			// With a stack trace, the zero length is irrelevant because the entry is permanent
			// until Clear; without one, it expires on the first Update after fixedTime advances.
			Message (message, 0, Color.red, callstack, callstack!=null);
		}

		static void ErrorMessage(string message, bool writeToLog=true){
			Message (message, 10, Color.red);
		}

		public override void OnGUI(){
			if(GUILayout.Button("Clear"))
			{
				messages.Clear();
			}
			base.OnGUI ();
		}

		public override void OnScrollViewGUI(){
			GUILayout.BeginVertical ();
			foreach (var m in messages) {
				// Same expiry test as Update, so expired entries that have not yet been removed
				// are still hidden.
				if(!(Time.fixedTime > m.timeStamp + m.len && !m.permanent)){
					GUI.color = m.col;
					GUILayout.Label(m.realTime.ToString());
					if(m.callstack!=null) {
						// A toggle drawn in the "label" style makes the message text itself
						// clickable to show or hide the stack trace.
						m.expanded = GUILayout.Toggle(m.expanded, m.msg + (!m.expanded?" (SHOW MORE)":" (SHOW LESS)"), "label");
						if(m.expanded)
							GUILayout.Label (m.callstack, callstackStyle);
					} else {
						GUILayout.Label (m.msg);
					}
				}
			}
			GUILayout.EndVertical ();
		}
	}
}
