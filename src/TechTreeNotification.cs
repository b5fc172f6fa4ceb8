/*
 * Slides a text notification in whenever a TechTreeNotification message arrives. Start records the
 * rest position and the offset, then hides the object. Each message restarts one coroutine, which
 * hides the object again when the curve ends.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class TechTreeNotification : MonoBehaviour
	{
		public DragonFireText descText;
		public AnimationCurve transitionAnim;
		public Transform displayTrans;

		private Vector3 startPos;
		private Coroutine coroutine;
		private Vector3 moveBy = Vector3.zero;

		void Start()
		{
			startPos = gameObject.transform.localPosition;
			// Only the y component of this offset is used.
			moveBy = displayTrans.localPosition;

			Messenger<string>.AddListener( "TechTreeNotification", ShowNotification );

			gameObject.SetActive( false );
		}

		void OnDestroy()
		{
			Messenger<string>.RemoveListener( "TechTreeNotification", ShowNotification );
		}

		void ShowNotification( String message )
		{
			if ( coroutine != null )
			{
				// A new message cuts off the running slide and restarts it with the new text.
				StopCoroutine( coroutine );
			}

			if ( !gameObject.activeInHierarchy )
			{
				gameObject.SetActive( true );
			}

			coroutine = StartCoroutine( ShowCoroutine( message ) );
		}

		IEnumerator ShowCoroutine( String message )
		{
			descText.Text = message;

			// The duration is the time of the curve's last key.
			float animDuration = transitionAnim.keys[ transitionAnim.length - 1 ].time;
			float animTime = 0;

			while ( animTime < animDuration )
			{
				animTime += Time.deltaTime;
				float t = transitionAnim.Evaluate( animTime );

				// y = startPos.y - moveBy.y*(t-1): at t=0 the object sits at startPos.y +
				// moveBy.y, and at t=1 it is at startPos.y. X is forced to 0.
				gameObject.transform.localPosition = new Vector3( 0, startPos.y - ( moveBy.y * ( t - 1 ) ) );
				yield return null;
			}

			gameObject.SetActive( false );
		}
	}
}
