/*
 * Shows one side's health bar with a portrait of the unit that owns it. Init claims the bar for a
 * unit and sets up the health bar. It then instantiates the unit's in-game prefab from the asset
 * cache and turns it into a sprite. Heroes are dressed in a player's gear and rendered at the end
 * of the frame, while bosses take their sprite from the battlefield's sprite cache. SetUIPosition
 * then scales and offsets the portrait so the Spine head sits inside the mask. The temporary
 * prefab is destroyed after rendering or when the component is disabled, and Update hides the bar
 * once its unit is gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace PrivoTro.DragonFire
{
	public class BattleHealthBarUI : MonoBehaviour
	{
		/// <summary>
		/// Pixel width passed to both sprite sources; the portrait's height comes from the
		/// resulting sprite rect.
		/// </summary>
		private const int textureWidth = 128;
		public bool isPlayer;
		public BattleHealthBar healthBar;
		public DragonFireText playerName;
		public DragonFireText opponentName;
		public Image character;
		public Image mask;
		private string lastAssetId;
		private GameObject bossGO;
		private Unit unit;
		/// <summary>
		/// Reused buffer that the head RegionAttachment fills with its four world-space corners as
		/// x,y pairs.
		/// </summary>
		private float[] headAttachementWorldVertices = new float[8];
		
		private void Awake()
		{
			// Starts hidden; Init shows the bar, and the portrait and names wait for
			// DisplayBattleHealthBar.
			gameObject.SetActive(false);
			character.gameObject.SetActive(false);
			Messenger.AddListener("DisplayBattleHealthBar", DisplayBattleHealthBar);
		}

		private void OnDestroy()
		{
			Messenger.RemoveListener("DisplayBattleHealthBar", DisplayBattleHealthBar);
		    // The player side's portrait always comes from RenderToSprite in SetupHeroPrefab's
		    // coroutine, so that sprite is destroyed along with this component.
		    if (isPlayer && character.sprite != null)
		    {
		        Destroy(character.sprite);
		    }
		}

		private void OnDisable()
		{
			// If the bar is disabled before the end-of-frame coroutine runs, the coroutine stops
			// with the object and the prefab copy is removed here instead.
			if (bossGO != null)
			{
				Destroy(bossGO);
				bossGO = null;
			}
		}
		
		public void Init(Unit unit)
		{
			// A second unit is turned away only while the bar is active; after Update has hidden
			// it because its owner was destroyed, another unit may take it over.
			if (this.unit != null && gameObject.activeInHierarchy)
            {
                Debug.LogError("There are multible bosses / heroes in the level! Unit: " + this.unit.name + " owns the healtbar. Unit: " + unit.name + " tried to take ower it!");

                return;
            }

            this.unit = unit;

            gameObject.SetActive(true);

            // Listeners receive (active, side); Update sends the matching false when the owner
            // disappears.
            Messenger<bool, bool>.Broadcast("ActivateBattleHealthBar", true, isPlayer);

            healthBar.Init(isPlayer, unit);

			string assetId = unit.CharacterConfig.Ingame;
			var config = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(assetId);

            var prefab = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<GameObject>(config.Bundle, config.Name, null);

            bossGO = Instantiate(prefab);

            var animationHandler = bossGO.GetComponent<CharacterAnimationHandler>();
            var skeletonAnimation = bossGO.GetComponentInChildren<SkeletonAnimation>();

			// Outside scrolling battles both sides are rendered as heroes from their player's
			// MetaPlayer. In scrolling battles only the local side is a hero; the opponent is a
			// boss named by its localized card name.
			if (!SingletonMonoBehaviour<BattleField>.Instance.isScrollingBattle)
			{
				Player player;

				if (isPlayer)
				{
					player = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalPlayer;
					playerName.Text = player.Name;
				}
				else
				{
					player = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.OpponentPlayer;
					opponentName.Text = player.Name;

					// On the opponent side the portrait's parent moves to sibling index 1,
					// changing its draw order among its siblings.
					character.transform.parent.SetSiblingIndex(1);
				}

				SetupHeroPrefab(player.MetaPlayer, skeletonAnimation, animationHandler);
			}
			else
			{
				if (isPlayer)
				{
					playerName.Text = ClientMetaGame.MetaPlayer.name;
                    SetupHeroPrefab(ClientMetaGame.MetaPlayer, skeletonAnimation, animationHandler);
				}
				else
				{
					SetupBossPrefab(skeletonAnimation, assetId);

					opponentName.Text = LocalizationManager.Instance.GetCardNameText(unit.card.config);

					character.transform.parent.SetSiblingIndex(1);
				}

			    // Only scrolling battles reveal the portrait and name immediately; otherwise they
			    // wait for the DisplayBattleHealthBar message.
			    DisplayBattleHealthBar();
			}
		}

	    /// <summary>
	    /// Sets the layer on root and then recursively on every descendant.
	    /// </summary>
	    private void MoveToLayer(Transform root, int layer) {
			root.gameObject.layer = layer;
			foreach (Transform t in root) {
				MoveToLayer(t, layer);
			}
		}

	    private void SetupBossPrefab(SkeletonAnimation skeletonAnimation, string assetId)
	    {
            
	        // The sprite is the first item of the pair returned by the cache, which is asked for
	        // the standing pose facing down at textureWidth.
	        var result = SingletonMonoBehaviour<BattleField>.Instance.characterSpriteCache.GetSprite(bossGO, assetId, textureWidth, Unit.State.Standing, Direction.Down, isPlayer);

            character.sprite = result.first;
	        
	        // Placement is recomputed only when the asset id changes, so a repeated Init with the
	        // same boss keeps the previous position.
	        if (lastAssetId != assetId)
	        {
	            SetUIPosition(skeletonAnimation);
	            lastAssetId = assetId;
	        }

            bossGO.SetActive(false);
            Destroy(bossGO);
        }

        private void SetupHeroPrefab(MetaPlayer metaPlayer, SkeletonAnimation skeletonAnimation, CharacterAnimationHandler animationHandler)
        {
            // Destroying a component is deferred to the end of the frame, which is still before
            // the coroutine below renders the copy.
            var unitComponent = bossGO.GetComponent<Unit>();
            Destroy(unitComponent);

			var heroGearHandler = bossGO.GetComponent<HeroGearHandler>();

			// The BaseViewHero carrying the given MetaPlayer becomes both the gear source and the
			// animated object, so the render shows that player's gear and skin.
			var playerView = bossGO.AddComponent<BaseViewHero>();
			playerView.metaPlayer = metaPlayer;

			if (heroGearHandler != null)
			{
				heroGearHandler.SetOverrideGearDataSource(playerView);
				heroGearHandler.Reset();
			}

            animationHandler.OverrideAnimatedObject(playerView);
            animationHandler.SetSkinColor();

            animationHandler.RequestAnimationRestart(true);

            animationHandler.UpdateAnimation();

            // Rendering waits for the end of the frame so the restarted animation and reset gear
            // are applied first.
            StartCoroutine(WaitForEndOfFrame(skeletonAnimation));            
		}

		private IEnumerator WaitForEndOfFrame(SkeletonAnimation skeletonAnimation)
		{
			yield return new WaitForEndOfFrame();

            // SetUIPosition reads this sprite's rect, so it must run after the sprite is assigned.
            character.sprite = RenderUtils.RenderToSprite(bossGO, textureWidth, Unit.State.Standing, Direction.Down, true);

            SetUIPosition(skeletonAnimation);

            bossGO.SetActive(false);
            Destroy(bossGO);
		}


        /// <summary>
        /// The portrait is scaled to 0.9 of the mesh width and then shifted so the head centre maps
        /// onto the mask. Example: bounds 2 by 4 centred at x 0, a 128 by 256 sprite, and a head
        /// with x 0.2 to 0.6 and y 3 to 3.4 with bodyPositionY 0.2. That gives scale 1.8, xPos 0.4
        /// and yPos 3.0. With a 100-high mask, x becomes -0.4*128*1.8/2 = -46.08 and y becomes
        /// -3*256*1.8/4 + 50 = -295.6.
        /// </summary>
        private void SetUIPosition(SkeletonAnimation skeletonAnimation)
	    {
            var bounds = MeshUtils.GetMeshBounds(skeletonAnimation.gameObject);

	        float scale = bounds.size.x * 0.9f;

            float width = character.sprite.rect.width;
            float height = character.sprite.rect.height;

            character.rectTransform.localScale = new Vector3(scale, scale, scale);
            character.rectTransform.sizeDelta = new Vector2(width, height);

            var bone = skeletonAnimation.skeleton.FindBone("Head");
            var slot = skeletonAnimation.skeleton.FindSlot("Head");

            // Falls back to a slot named Head_Top, while the bone is still looked up as Head.
            if (slot == null)
            {
                slot = skeletonAnimation.skeleton.FindSlot("Head_Top");
            }

            var attachment = slot.Attachment as Spine.RegionAttachment;
            attachment.ComputeWorldVertices(bone, headAttachementWorldVertices);

            // y is the midpoint of the y values at indices 1 and 3, and x the midpoint of the x
            // values at indices 0 and 4, shifted to the mesh centre.
            float yPos = headAttachementWorldVertices[1] + (headAttachementWorldVertices[3] - headAttachementWorldVertices[1])/2f;
            // Units without data get no body offset.
            yPos -= (unit.data == null) ? 0f : unit.data.data.bodyPositionY;

            float xPos = headAttachementWorldVertices[0] + (headAttachementWorldVertices[4] - headAttachementWorldVertices[0])/2f;
            xPos -= bounds.center.x;

            Vector2 newPos = character.rectTransform.anchoredPosition;
            newPos.y = -yPos*height*scale/bounds.size.y + mask.rectTransform.sizeDelta.y/2f;
            newPos.x = -xPos*width*scale/bounds.size.x;
            character.rectTransform.anchoredPosition = newPos;
        }

        private void DisplayBattleHealthBar()
		{
			character.gameObject.SetActive(true);
            playerName.gameObject.SetActive(isPlayer);
            opponentName.gameObject.SetActive(!isPlayer);

            AnimationUtility.MoveLocalToFromDelta(transform, new Vector3(0f, 100f, 0f), transform.localPosition, 0f, 0.5f);
		}

		private void Update()
		{
			if (gameObject.activeInHierarchy)
			{
				// Unity's overloaded null makes a destroyed unit compare equal to null, so the bar
				// hides itself and broadcasts false when its owner is destroyed.
				if (unit == null)
				{
					gameObject.SetActive(false);
					Messenger<bool, bool>.Broadcast("ActivateBattleHealthBar", false, isPlayer);
				}
			}
		}
	}
}
