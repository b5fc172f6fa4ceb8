/*
 * Holds hash codes for a set of flag names, computed once when the class is first used. It also
 * builds a test panel for animated buttons. At start the panel reads the parameters of the first
 * Animator found on a child DragonFireButtonTemplate. It then makes one button per trigger
 * parameter and one toggle per bool parameter. Each control forwards its parameter to every child
 * Animator.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace PrivoTro.DragonFire
{
	public static class StringHash
	{
		/// <summary>
		/// Each value is the string's GetHashCode result, computed once when the class is first
		/// used, so lookups compare ints instead of strings.
		/// </summary>
		public static readonly int Confused = "Confused".GetHashCode();
		public static readonly int HasProjectile = "HasProjectile".GetHashCode();
		public static readonly int EnteredBattleFieldOnce = "EnteredBattleFieldOnce".GetHashCode();
		public static readonly int Hero = "Hero".GetHashCode();
		public static readonly int Invincible = "Invincible".GetHashCode();
		public static readonly int HasShield = "HasShield".GetHashCode();
		public static readonly int FocusOnDeath = "FocusOnDeath".GetHashCode();
		public static readonly int MindControlled = "MindControlled".GetHashCode();
		public static readonly int Flying = "Flying".GetHashCode();
		/// <summary>
		/// This field holds the hash of the text "CutsceneActor", not of its own field name.
		/// </summary>
		public static readonly int NotValidForTargeting = "CutsceneActor".GetHashCode();
	}

	public class TestTemplateButtons : MonoBehaviour
	{
		public RectTransform container;
		public Button buttonPrefab;
		public Toggle togglePrefab;
		
		DragonFireButtonTemplate[] buttonTemplates;
		Animator[] animators;
		
		RuntimeAnimatorController baseAnimator;
		AnimatorControllerParameter[] parameters; 
		
		void Start()
		{
			buttonTemplates = GetComponentsInChildren<DragonFireButtonTemplate>();
			// The array keeps one slot per template, in the same order; a template without an
			// Animator leaves a null slot, which the setter methods skip.
			animators = buttonTemplates.Select(button => button.GetComponent<Animator>()).ToArray();
			
			if (baseAnimator == null)
			{
				// The parameter list comes only from the first non-null Animator, so every other
				// Animator is driven by that controller's parameter names.
				Animator firstAnimator = animators.Where(a => a != null).FirstOrDefault();
				
				baseAnimator = firstAnimator.runtimeAnimatorController;
				parameters = firstAnimator.parameters;
			}
			foreach (var parameter in parameters)
			{
				switch (parameter.type)
				{
					case AnimatorControllerParameterType.Trigger:
						// Copying the name into a local fixes it when the control is created, so
						// each click handler sends its own parameter.
						string parameterName = parameter.name;
						Button clone = GameObject.Instantiate(buttonPrefab, container, false) as Button;
						// The prefabs are deactivated at the end of each loop pass, and clones of
						// an inactive prefab start inactive, so every clone must be switched on
						// here.
						clone.gameObject.SetActive(true);
						clone.GetComponentInChildren<Text>().text = parameter.name;
						clone.onClick.AddListener(					
							delegate() { Trigger(parameterName); }
							);
					break;
					case AnimatorControllerParameterType.Bool:
						string parameterName2 = parameter.name;
						Toggle toggle = GameObject.Instantiate(togglePrefab, container, false) as Toggle;
						toggle.gameObject.SetActive(true);
						toggle.GetComponentInChildren<Text>().text = parameter.name;
						toggle.onValueChanged.AddListener((value) => {SetBool(parameterName2, value);});
					break;
					default:
						// Only trigger and bool parameters get a control; int and float parameters
						// are just logged, although SetInteger and SetFloat exist for calling
						// directly.
						Debug.LogError("Parameter type not implemented yet! " + parameter.type);
						break;
				}
				
				buttonPrefab.gameObject.SetActive(false);
				togglePrefab.gameObject.SetActive(false);
			}
			
		}
		
		
		/// <summary>
		/// Sets the named trigger on every non-null Animator found at start; called by the
		/// generated buttons.
		/// </summary>
		public void Trigger(string name)
		{
			foreach (var anim in animators)
			{
				if (anim != null)
				{
					anim.SetTrigger(name);
				}
			}
		}
		
		public void SetBool(string name, bool value)
		{
			foreach (var anim in animators)
			{
				if (anim != null)
				{
					anim.SetBool(name, value);
				}
			}
		}
		
		public void SetInteger(string name, int value)
		{
			foreach (var anim in animators)
			{
				if (anim != null)
				{
					anim.SetInteger(name, value);
				}
			}
		}
		
		public void SetFloat(string name, float value)
		{
			foreach (var anim in animators)
			{
				if (anim != null)
				{
					anim.SetFloat(name, value);
				}			
			}
		}
	}
}
