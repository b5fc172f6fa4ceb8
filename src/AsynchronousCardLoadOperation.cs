using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Loads card popup bundles, the card UI prefab and the low-res image; yield it from a
	/// coroutine to wait until all three finish.
	/// </summary>
	public class AsynchronousCardLoadOperation : CustomYieldInstruction, IAsyncLoadOperation
	{
		/// <summary>
		/// Card that has been loaded or need to be loaded.
		/// </summary>
		public Card card { get; protected set; }
		/// <summary>
		/// Scene in which card is used.
		/// </summary>
		public string scene { get; protected set; }
		/// <summary>
		/// AssetBundle loader for CardConfiguration
		/// </summary>
		public CustomYieldInstruction bundleLoad { get; protected set; }
		/// <summary>
		/// Prefab for card UI loader.
		/// </summary>
		public AssetBundleLoadAssetOperation bundlePrefabAssetLoad { get; protected set; }
		/// <summary>
		/// Card image loader.
		/// </summary>
		public AssetBundleLoadAssetOperation bundleImageAssetLoad { get; protected set; }
		/// <summary>
		/// Need to wait completion of asynchronous loading (implementation of CustomYieldInstruction.keepWaiting).
		/// <seealso cref="UnityEngine.CustomYieldInstruction.keepWaiting"/>
		/// </summary>
		public override bool keepWaiting {
			get {
				// The started check must come first: before Start runs the loaders are null, so
				// reading keepWaiting on them would throw.
				return !started || bundleLoad.keepWaiting || bundlePrefabAssetLoad.keepWaiting || bundleImageAssetLoad.keepWaiting;
			}
		}
		/// <summary>
		/// Instruction that loading has started.
		/// </summary>
		public bool started {
			get {
				// The image load is not checked, so a subclass that fills only these two counts as
				// started while the image loader is still null.
				return bundleLoad != null && bundlePrefabAssetLoad != null;
			}
		}
		/// <param name="card">Card to load.</param>
		/// <param name="scene">In which scene card is used, default null (any scene).</param>
		public AsynchronousCardLoadOperation( Card card, string scene = null ) {
			this.scene = scene;
			this.card = card;
		}
		/// <summary>
		/// Asynchronous load start.
		/// </summary>
		public virtual void Start() {
			// Each loader is created only if missing, so calling Start again does not restart
			// loads and keeps any loader set beforehand.
			if ( bundleLoad == null )
				bundleLoad = CardPopupUtility.LoadCardPopupAssetBundles( card, false, scene );
			if ( bundlePrefabAssetLoad == null )
				bundlePrefabAssetLoad = AssetManagement.Instance.AssetCache.LoadAssetAsync( card.config.CardUIId, scene );
			if ( bundleImageAssetLoad == null )
				bundleImageAssetLoad = AssetManagement.Instance.AssetCache.LoadAssetAsync( card.config.ImageLowRes, scene );
		}
		/// <summary>
		/// Asynchronous load complete.
		/// </summary>
		public virtual void OnLoad() {
			// Listeners subscribe under the "CardLoadedAsync" key; renaming it silently
			// disconnects them.
			Messenger<AsynchronousCardLoadOperation>.Broadcast( "CardLoadedAsync", this );
		}
		/// <summary>
		/// Create new CardUI and set loaded data there.
		/// </summary>
		public CardUI InstantiateCardUI() {
			// Expects the prefab loaded through CardUIId to be ready, so call this only after
			// keepWaiting turns false.
			var cardUI = CardUIPrefabPool.Instance.GetCardUI( card.config.CardUIId );
			cardUI.SetCardData( card, card.config, true, false );
			return cardUI;
		}
	}
}
