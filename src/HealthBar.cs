/*
 * Draws a unit's health bar: its width follows the unit's max health and its fill follows current
 * HP, both set through shader properties on a private copy of the bar material. Awake resets fill
 * and width and subscribes to the static damage event; Init binds a unit, sets the level text and
 * decides whether the bar shows. Each frame, Update recomputes the target fill from HP, eases the
 * width toward its target while pulsing the color, and moves the fill toward its target. Damage
 * starts DOTween "From" color glows, which are completed before any recolor. OffsetHPBar
 * re-centers the rect after any width or visibility change.
 */
using DG.Tweening;
using PrivoTro.DragonFire.PowerSystem;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class HealthBar : MonoBehaviour
	{
		public Unit unit;

		[Header("Prefab references")]
		public RectTransform bar;
		public Image barImage;
		public RectTransform levelBar;
		public TextMeshProUGUI level;

		[Range(0, 100), Header("Bar width")]
		public int minimumWidth;
		public float barWidthChangeSpeed = 1;
		public float maxWidth = 300;
		public float maxHealth = 3000;

		public float barfillChangeSpeed = 1;
		public Image[] damageGlowingImages;

		[Header("General")]
		public Image[] colorizedImages;

		[Header("Color properties")]
		public Color friendlyLightColor;
		public Color opponentLightColor;
		public Color friendlyDarkColor;
		public Color opponentDarkColor;

		[Header("Damage glowing")]
		public float damageGlowChangeTime = 0.5f;
		public Color damageGlowColor;
		public Color maxHealthIncGlowColor;
		public Color maxHealthDecGlowColor;
		public float pulseRate = 5;

		List<Tweener> tweens = new List<Tweener>();

		private RectTransform rt;

		/// <summary>
		/// -1 means the ID has not been looked up yet; the static cache lets every bar share one
		/// PropertyToID call per property.
		/// </summary>
		private static int _fillShaderProp = -1;
		private static int _barColorShaderProp = -1;
		public static int fillShaderProp { get { if(_fillShaderProp < 0) { _fillShaderProp = Shader.PropertyToID("_Fill"); }  return _fillShaderProp; } }
		public static int barColorShaderProp { get { if(_barColorShaderProp < 0) { _barColorShaderProp = Shader.PropertyToID("_BarColor"); } return _barColorShaderProp; } }

		private Material _mat;
		/// <summary>
		/// The image's material is copied once and assigned back, so setting _Fill and _BarColor
		/// changes only this bar; OnDestroy destroys the copy.
		/// </summary>
		private Material material
		{
			get
			{
				if(_mat == null)
				{
					_mat = new Material(barImage.material);
					barImage.material = _mat;
				}

				return _mat;
			}
		}

		private bool initialized;
		private bool _active;
		private float _unitMaxHealth;
		private float _targetBarfill;
		private bool _friendly;

		private Color startPulseColor;
		private Color endPulseColor;
		private bool pulseActive;
		private float pulseTime;

		public bool active
		{
			get { return _active; }
			set
			{
				// The width snaps on a change: to 0 when hidden, or straight to the target when
				// shown, so Update never animates the bar appearing.
				if(_active != value)
				{
					_active = value;
					bar.gameObject.SetActive(value);
					currentWidth = (!value) ? 0 : targetWidth;
					OffsetHPBar();
				}
			}
		}

		/// <summary>
		/// Toggles the Canvas on this object, separately from active, so a bar can stay active yet
		/// be hidden.
		/// </summary>
		public bool forceHidden
		{
			get { return !GetComponent<Canvas>().enabled; }
			set { GetComponent<Canvas>().enabled = !value; }
		}

		public float unitMaxHealth
		{
			get
			{
				if(unit != null)
				{
					return unit.GetProperty<RevertablePropertyInt>(Unit.Property.MaxHealth).value;
				}

				return _unitMaxHealth;
			}

			// When a unit is bound its property is the source, so the value is dropped; the target
			// width is recomputed either way.
			set
			{
				if(unit == null)
				{
					_unitMaxHealth = value;
				}

				UpdateWidth();
			}
		}

		private float _targetWidth = 180;
		private float targetWidth
		{
			get { return _targetWidth; }
			// Quartic ease-out from [0, maxWidth] onto [0, maxWidth]. With maxWidth 300 and value
			// 150: a = 0.5, then -0.5, a⁴ = 0.0625, barValue = -300·(0.0625-1) = 281.25. Values of
			// maxWidth or more give 300, and 0 gives 0. The stored width is that result plus
			// minimumWidth, not the raw value.
			set
			{
				//we need to scale this with an easing function
				//we map min,max to 0,1
				float a = Mathf.Clamp01(value / maxWidth);
				//we define a function that maps 0,maxWidth back to 0,maxWidth, but eased
				float b = 0f;
				float c = maxWidth;
				float d = 1;
				a /= d;
				a--;
				float barValue = -c * (a * a * a * a - 1) + b;
				_targetWidth = minimumWidth + barValue;
			}
		}

		private float currentWidth
		{
			get { return bar.sizeDelta.x; }
			set
			{
				Vector2 temp = bar.sizeDelta;
				temp.x = value;
				bar.sizeDelta = temp;
				OffsetHPBar();
			}
		}

		private float currentBarfill
		{
			get { return material.GetFloat(fillShaderProp); }
			set { material.SetFloat(fillShaderProp, value); }
		}

		public float targetBarfill
		{
			get { return _targetBarfill; }
			set
			{
				// The fill rises at once and falls gradually: an increase is written to the shader
				// immediately, and a decrease is left for Update to animate.
				if(value > currentBarfill)
				{
					//this is some HP regen, setting the values immediately
					currentBarfill = Mathf.Clamp01(value);
				}
				_targetBarfill = Mathf.Clamp01(value);
			}
		}

		public bool friendly
		{
			get
			{
				return _friendly;
			}
			set
			{
				// The !initialized check lets the first assignment recolor even when the value is
				// unchanged; after Init, only real changes recolor.
				if(!initialized || _friendly != value)
				{
					_friendly = value;
					Color lightColor = (value) ? friendlyLightColor : opponentLightColor;
					ColorizeHPBar(lightColor);
				}
			}
		}

		public void Awake()
		{
			rt = GetComponent<RectTransform>();
			// Order matters: rt must be set before currentWidth, because its setter calls
			// OffsetHPBar, which reads rt. Setting currentBarfill also creates the material copy.
			currentBarfill = 1;
			targetBarfill = 1;
			currentWidth = 0;

			friendly = true;

			Unit.OnUnitDamagedCallbacks += OnUnitDamaged;
		}

		public void Init(Unit unit)
		{
			this.unit = unit;
			UpdateWidth(false);
			active = unit.isBossOrHero;
			levelBar.gameObject.SetActive(unit.isBossOrHero || !unit.isFriendly);

			// A remote hero in a scroll battle is treated like a non-hero, so its level comes from
			// its card.
			bool isNeutralHeroInScrollBattle = unit.isHero && !unit.IsLocal && SingletonMonoBehaviour<BattleField>.Instance.handler.Logic is ScrollBattleLogic;

			if(unit.isHero && !isNeutralHeroInScrollBattle)
			{
				if(unit.IsLocal)
				{
					level.text = string.Empty + SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalPlayer.MetaPlayer.Level;
				}
				else
				{
					level.text = string.Empty + SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.OpponentPlayer.MetaPlayer.Level;
				}
			}
			else if(unit.card.techTree == null)
			{
				level.text = "1";
			}
			else
			{
				// starLevel is shown plus one, so star level 0 displays as "1".
				level.text = string.Empty + (unit.card.techTree.starLevel + 1);
			}

			forceHidden = false;

			initialized = true;
			OffsetHPBar();
		}

		//keeps the HP bar at the middle;
		private void OffsetHPBar()
		{
			float temp = 0.0f;

			var temp2 = bar.sizeDelta;
			temp = temp2.x;

			if(active)
			{
				temp += levelBar.sizeDelta.x;
			}
			else
			{
				temp += 0;
			}

			// Moves the rect by half its unused width. Example: rect width 400 at scale 1, bar 200
			// and level bar 50 while active: (400 - 250) · 0.5 = 75.
			temp = ((rt.localScale.x * (rt.sizeDelta.x - temp)) * 0.5f);
			Vector2 newPos = rt.anchoredPosition;
			newPos.x = temp;
			rt.anchoredPosition = newPos;
		}

		public void UpdateWidth(bool smooth = true)
		{
			// Example: max health 1500 of 3000 with maxWidth 300 gives 150, which eases to 281.25
			// plus minimumWidth. A non-smooth update snaps only while the bar is active.
			targetWidth = (unitMaxHealth / maxHealth) * maxWidth;
			if(!smooth && active)
			{
				currentWidth = targetWidth;
			}
		}

		void Update()
		{
			//customization can change max health etc.
			if(unit != null)
			{
				targetBarfill = (float)unit.HitPoints / (float)unit.GetProperty<RevertablePropertyInt>(Unit.Property.MaxHealth).value;
			}

			if(active && Mathf.Abs(currentWidth - targetWidth) > 0.01f)
			{
				// The base color is captured once per width animation. Color.Lerp clamps t, so
				// during the negative half of the sine the color stays at the start color, and the
				// glow appears only on the positive half.
				if(!pulseActive)
				{
					startPulseColor = barImage.color;
					bool increasedMaxHealth = targetWidth > currentWidth;
					endPulseColor = increasedMaxHealth ? maxHealthIncGlowColor : maxHealthDecGlowColor;

					pulseTime = 0.0f;
					pulseActive = true;
				}

				Color color = Color.Lerp(startPulseColor, endPulseColor, Mathf.Sin(pulseTime));
				ColorizeHPBar(color);

				pulseTime += Time.deltaTime * pulseRate;

				currentWidth = FloatUtility.moveValueTowards(currentWidth, targetWidth, barWidthChangeSpeed, true);
			}
			else if(pulseActive)
			{
				// Once the width settles, the captured base color is restored and the next width
				// change starts a new pulse.
				ColorizeHPBar(startPulseColor);
				pulseActive = false;
			}

			if(currentBarfill != targetBarfill)
			{
				currentBarfill = FloatUtility.moveValueTowards(currentBarfill, targetBarfill, barfillChangeSpeed, true);
			}
		}

		private void ColorizeHPBar(Color color)
		{
			// Running glow tweens are completed first so they cannot later overwrite the color set
			// here.
			foreach(var tween in tweens)
			{
				tween.Complete();
			}
			tweens.Clear();

			// Only RGB is replaced, so each image keeps its own alpha.
			for(int i = 0; i < colorizedImages.Length; i++)
			{
				var c = colorizedImages[i].color;
				c.r = color.r;
				c.g = color.g;
				c.b = color.b;
				colorizedImages[i].color = c;
			}
			material.SetColor(barColorShaderProp, color);
		}

		private void Glow(Color color, float time, Image[] glowingObjs)
		{
			if(tweens != null && tweens.Count > 0)
			{
				foreach(var tween in tweens)
				{
					tween.Complete();
				}
				tweens.Clear();
			}

			foreach(var g in glowingObjs)
			{
				var t = g.DOColor(color, time).From();
				tweens.Add(t);
			}

			var t2 = material.DOColor(color, "_BarColor", time).From();
			tweens.Add(t2);
		}

		private void OnUnitDamaged(Unit target, int damageDone)
		{
			// The damage event is static and fires for every unit, so only damage to this bar's
			// unit is handled.
			if(target == unit && damageDone > 0)
			{
				Glow(damageGlowColor, damageGlowChangeTime, damageGlowingImages);
				if(active)
				{
					levelBar.gameObject.SetActive(true);
				}
			}
		}

		void OnDisable()
		{
			// Disabling snaps any glow to its end color instead of leaving it frozen mid-tween.
			foreach(var tween in tweens)
			{
				tween.Complete();
			}
		}

		void OnDestroy()
		{
			if(_mat != null) Destroy(_mat);
			// The static event would otherwise keep calling this destroyed instance.
			Unit.OnUnitDamagedCallbacks -= OnUnitDamaged;
		}
	}
}
