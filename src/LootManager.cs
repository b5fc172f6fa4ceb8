/*
 * Runs the post-level loot locker flow for one level at a time: SetLevel loads the level's
 * metadata and resets counters, and every other method relies on that state. Each free locker
 * opened claims the next reward slot in order and grants it to the player inventory. When free
 * lockers run out, the level's claimed-reward bits are cleared. Extra free lockers come from a
 * rewarded video or a currency purchase. Both go through a server request whose callback adds the
 * lockers and broadcasts "LockersToOpenChanged" so listeners refresh.
 */
using System.Collections.Generic;
using System.Linq;
using Photon;
using UnityEngine;

#pragma warning disable 29

namespace PrivoTro.DragonFire
{
/// <summary>
/// Holds per-level locker state in fields rather than in LevelMetaData, so calling SetLevel again
/// discards opened-locker results and counts.
/// </summary>
public class LootManager : OnDemandSingletonMonoBehaviour<LootManager>
{

	/// <summary>
	/// Sizes rewardsForOpenedLockers and bounds every locker index, so valid indices are 0 to 9.
	/// </summary>
	public const int NumLockers = 10;
	
	[SerializeField]
	private int activeLevelId;
	private LevelMetaData   activeLevelMetadata;
	
	/// <summary>
	/// A null slot means the locker at that index has not yielded a reward; HasOpenedLocker and
	/// GetRewardForLocker read this array.
	/// </summary>
	private LootManager.RewardInfo[] rewardsForOpenedLockers;

	/// <summary>
	/// Counts calls into the open step, including ones whose reward came back null;
	/// GetRemainingLockers subtracts it from NumLockers.
	/// </summary>
	private int openedLockers;

	
	public int purchasedLockers { get; private set; }
	public int numFreeLockersToOpen { get; private set; }

	public static int AllLockersPrice;

	public LockerAdsData lockerAdsMetadata { get; private set; }
	
	public StoreProduct priceNextLocker;

	protected override bool DestroyOnLoad { get { return false; } }


	/// <summary>
	/// Must run before any other member is used, since the metadata, ad data, price product and
	/// reward array are all null until it does.
	/// </summary>
	public void SetLevel(int levelId)
	{
		activeLevelId = levelId;

		activeLevelMetadata = ClientMetaGame.MetaPlayer.GetLevelData(levelId);

		rewardsForOpenedLockers = new LootManager.RewardInfo[NumLockers];
		
		// We can move this data to level meta data if we change it so it can be different for each level.
		numFreeLockersToOpen = activeLevelMetadata.rewardIndices.Count;
		// Reassigned per level, so an ad reward consumed earlier is tracked on whatever object the
		// meta player currently holds.
		lockerAdsMetadata = ClientMetaGame.MetaPlayer.rewardedAdsData.lockerAdsData;
		// Extra lockers are priced by the store's locker offer, one price step per locker bought.
		priceNextLocker = Store.Instance.products.GetProductByName("LockerUnlock");
		// Both counters restart at zero, so the first purchase is priced from tier 0 again.
		openedLockers = 0;
		purchasedLockers = 0;
	}

	/// <summary>
	/// Goes through the singleton Instance rather than this, and passes the config's IntId rather
	/// than the raw battle id.
	/// </summary>
	public void SetLevelFromActiveBattleData()
	{
		LevelConfig level = LevelConfigs.GetLevel(ClientMetaGame.MetaPlayer.activeBattleData.levelId);
		LootManager.Instance.SetLevel(level.IntId);
	}
	
	/// <summary>
	/// Bit n of lootRewardStatus marks reward n as claimed. With status 5 (binary 101), rewards 0
	/// and 2 report true and reward 1 reports false. Long shifts use only six bits of the count, so
	/// a 65th entry would read bit 0 again.
	/// </summary>
	public List<RewardInfo> GetRewards()
	{
		List<RewardInfo> rewards = new List<RewardInfo>();
		
		int idx = 0;
		
		foreach (LootConfig lootConfig in activeLevelMetadata.lootRewards)
		{
			long bit = 1L << idx;
			idx++;
			rewards.Add(new RewardInfo(lootConfig, ((activeLevelMetadata.lootRewardStatus & bit) != 0)));
		}
		return rewards;
	}

	public bool IsMainReward(LootConfig loot)
	{
		// Compares by reference to the LootConfig objects in the level's list, and builds a fresh
		// list on every call.
		return GetRewards().Exists(x => x.loot == loot);
	}
	
	public int GetNumFreeLockers()
	{
		return numFreeLockersToOpen;
	}
	
	public bool IsLockerOpen( int locker )
	{
		return false;
	}
	
	/// <summary>
	/// Returns false without changing state when no free lockers remain or the slot already holds a
	/// reward. Any other call uses up one free locker and broadcasts the change.
	/// </summary>
	public bool OpenLocker( int locker )
	{
		
		if ( numFreeLockersToOpen <= 0 )
		{
            return false;
		}
		
		if ( HasOpenedLocker( locker ) )
		{
			//Already opened this locker
			return false;
		}

		// The reward slot is derived from numFreeLockersToOpen, so this must run before the
		// decrement. With 3 reward slots and 3 free lockers, slot 0 is claimed and the count drops
		// to 2, so the next open claims slot 1.
		OpenLockerInternal( locker );
		numFreeLockersToOpen -= 1;
		// Reaching exactly zero triggers the end-of-looting bookkeeping once; later calls stop at
		// the first check.
		if (numFreeLockersToOpen == 0)
		{
			FinishLockerOpening();
		}

		Messenger.Broadcast("LockersToOpenChanged");		
		
		return true;
	}
	
	public bool HasOpenedLocker( int lockerIndex )
	{
		return rewardsForOpenedLockers[lockerIndex] != null;
	}

	public bool CanShowVideoAds()
	{
		return lockerAdsMetadata.isEnabled && lockerAdsMetadata.numOfRewardedAdsLockerGiven != 0;
	}
	
	/// <summary>
	/// Re-checks the same conditions as CanShowVideoAds, then needs a live connection before muting
	/// audio. OnRewardedAdClosed later resets it.
	/// </summary>
	public bool ShowVideo()
	{
		if (!lockerAdsMetadata.isEnabled || lockerAdsMetadata.numOfRewardedAdsLockerGiven == 0 )
		{
			return false;
		}
		
		if ( !Online.Instance.CheckNetworkConnection() )
		{
			UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig ( "DF_BASE_ERROR_UNABLE_TO_CONNECT" ));
			return false;
		}
		
		// Music and SFX are muted before the ad and reset in OnRewardedAdClosed whatever the
		// outcome, so every path that shows an ad must reach that callback.
		DragonFireSound.PlaySoundEvent(this, "GameVolume_Music_Mute");
		DragonFireSound.PlaySoundEvent(this, "GameVolume_SFX_Mute");
		RewardedAdsManager.Instance.ShowMoPubRewardedAd(OnRewardedAdClosed);
		return true;
	}

	/// <summary>
	/// Both placeholder handlers feed the same close path as the real ad, with a fixed success
	/// value.
	/// </summary>
	private void OnAdPlaceHolderOkClick()
	{
		OnRewardedAdClosed(true);
	}
	
	private void OnAdPlaceHolderCloseClick()
	{
		OnRewardedAdClosed(false);
	}
	
	private void OnRewardedAdClosed(bool success)
	{
		if (success)
		{
			// A watched ad does not grant lockers by itself. The claim is sent with a checksum
			// built from the ad data's seed, and lockers arrive in OnLootAdRewardReceivedDelegate.
			Online.Instance.rdvLootClient.RequestClaimAdRewards( OnLootAdRewardReceivedDelegate, activeLevelId, OnlineChecksum.GetLootAdRewardCheckSum( lockerAdsMetadata.checkSumSeed) );
			EventTrackingManager.Instance.LogAdvertisementSeenEvent( "LootLocker", "MoPub" );
		}
		else
		{
			// On a skipped ad no count changes, but listeners are still told to refresh.
			Messenger.Broadcast("LockersToOpenChanged");
		}
		DragonFireSound.PlaySoundEvent( this, "GameVolume_Music_Reset");
		DragonFireSound.PlaySoundEvent( this, "GameVolume_SFX_Reset");
	}

	private void OnLootAdRewardReceivedDelegate(RDVService.Error error, int levelId, int lockerCount)
	{
		if ( error == RDVService.Error.NoError )
		{
			//Ads rewarded
			numFreeLockersToOpen += lockerCount;
			// Zeroing this makes CanShowVideoAds and ShowVideo refuse further ads for the current
			// ad data.
			lockerAdsMetadata.numOfRewardedAdsLockerGiven = 0;
		}
		else
		{
			//Error can't get the reward
			UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig ( "DF_BASE_ERROR_UNABLE_TO_CONNECT" ));
		}
		
		// Broadcast on success and failure alike, so the UI leaves its waiting state either way.
		Messenger.Broadcast( "LockersToOpenChanged" );		
	}
	
	/// <summary>
	/// Only checks affordability at the current purchase tier. Currency is taken in
	/// OnLockerUnlocked after the server confirms, so returning true means only that the request
	/// was sent.
	/// </summary>
	public bool PayToOpenAdditionalLocker()
	{
		if( !Store.Instance.HasEnoughCurrency( priceNextLocker.GetActivePrice(purchasedLockers) ) )
		{
			//Not enough money
			Debug.LogWarning("Not enough money to buy lockers");
			return false;
		}

		Online.Instance.rdvLootClient.RequestUnlockLocker( OnLockerUnlocked, activeLevelId );
		
		return true;
	}

	private void OnLockerUnlocked( RDVService.Error error, int levelId, int lockerCount )
	{
		if ( error == RDVService.Error.NoError )
		{
			// The price is read before purchasedLockers grows, so the player pays the tier they
			// were shown. Reading it after would charge the next tier.
			StoreProduct.ProductPrice activePrice = priceNextLocker.GetActivePrice(purchasedLockers);
			numFreeLockersToOpen += lockerCount;
			purchasedLockers += lockerCount;

			// Removes one price's worth of currency, and the store product's purchase count
			// advances by one.
			ClientMetaGame.MetaPlayer.inventory.Remove( activePrice.GetCurrencyItemId(), activePrice.currency.value );
			priceNextLocker.IncrementPurchaseCount(1);

			LogCoinsSpentEvent( activePrice );
		}
		else
		{
			//Error show error
			UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig ( "DF_BASE_ERROR_UNABLE_TO_CONNECT" ));
		}
		Messenger.Broadcast( "LockersToOpenChanged" );
	}

	private void LogCoinsSpentEvent(StoreProduct.ProductPrice activePrice)
	{
		EventTrackingManager.CoinsSpentTarget target = EventTrackingManager.CoinsSpentTarget.LootPvE;
		// Any mode other than MultiPlayer is logged as a PvE spend.
		if(LevelLoader.gameSettings.Mode == GameMode.MultiPlayer)
			target = EventTrackingManager.CoinsSpentTarget.LootPvP;
		
		ItemId itemId = activePrice.GetCurrencyItemId();
		EventTrackingManager.Instance.LogPlayerCoinsSpentEvent( 
			target, 
			EventTrackingManager.CoinSinkType.Lockers, 
			"OpenLockers", 
			Utilities.getCurrencyType(itemId), 
			activePrice.currency.value, 
			ClientMetaGame.MetaPlayer.inventory.GetItemAmount( itemId ));
	}
	
	/// <summary>
	/// Out-of-range or already filled indices return silently, but OpenLocker has already counted
	/// the locker as used.
	/// </summary>
	private void OpenLockerInternal( int lockerIndex )
	{
		if ( lockerIndex < 0 || lockerIndex >= NumLockers )
		{
			return;
		}
		
		// Sanity: Don't open already opened locker (shouldn't really happen...)
		if ( rewardsForOpenedLockers[lockerIndex] != null )
	    {
			return;
	    }
		
		LootConfig rewardLoot = null;
		
		LevelConfig levelConfig = LevelConfigs.GetLevelForId(activeLevelId);
		// If free lockers exceed reward slots, for example 4 free with 3 slots, this gives -1,
		// ParseReward returns null, and only an error is logged.
		int curIndex = activeLevelMetadata.rewardIndices.Count - numFreeLockersToOpen;

        rewardLoot = ParseReward(levelConfig, curIndex);

		// Counted before the null check, so a failed reward still lowers GetRemainingLockers.
		openedLockers++;
		
		Debug.Log("opened lockers: "+openedLockers);

		// Give reward to player inventory (and remove from level metadata)
		if( rewardLoot != null)
		{
	        // The inventory is granted first, then the slot is filled, so HasOpenedLocker turns
	        // true only for lockers that yielded loot.
	        GiveRewardsToInventory( rewardLoot );
		
	        rewardsForOpenedLockers[lockerIndex] = new RewardInfo(rewardLoot, true);

			Messenger<int>.Broadcast("RewardLockerOpened", lockerIndex);
			
			Singleton<PhoneUIData>.Instance.statistics.AddLockerOpened();
		}
		else
		{
			Debug.LogError("Locker reward was null in level " +activeLevelId);
		}
    }

	/// <summary>
	/// Maps a claim slot to a loot reward. A negative id means a pre-rolled random reward taken
	/// from the slot's item list. Otherwise the id indexes the level's lootRewards, and null is
	/// returned when that reward was already claimed or the id is past the list.
	/// </summary>
	private LootConfig ParseReward(LevelConfig levelConfig, int claimIndex)
	{
		// Calculate reward index into level metadata
		LevelMetaData levelMetaData = ClientMetaGame.MetaPlayer.GetLevelData( levelConfig.IntId );

		bool rewardAlreadyClaimed = false;
		LootConfig rewardLoot = null;

		// Sanity check
		if( claimIndex < 0 || claimIndex >= levelMetaData.rewardIndices.Count )
		{
			return null;
		}

		LevelMetaData.RewardData rewardData = levelMetaData.rewardIndices[claimIndex];
		int index = rewardData.id;
		
		// Handle random reward case
		if( index < 0 )
		{
			// Overload resolution picks the LevelMetaData version below, which builds loot from
			// this slot's item list.
			rewardLoot =  ParseReward(levelMetaData, claimIndex);
		}
		else
		{
			// Read before the bit is set on the next line; otherwise every claim would look
			// already claimed.
			rewardAlreadyClaimed = levelMetaData.HasClaimedReward(index);
				
			// Mark reward claimed
			levelMetaData.lootRewardStatus |= 1L << ( index & 0x3F);
				
			// Give reward to player inventory (and remove from level metadata)
			List<LootConfig> lootrewards = activeLevelMetadata.lootRewards;

			if( index < lootrewards.Count && !rewardAlreadyClaimed )
			{
				rewardLoot = lootrewards[index];

				// A random card pack is swapped for a concrete card list from the claim slot,
				// keeping the special index. It is written back so GetRewards then shows the
				// actual cards.
				if(rewardLoot.type == ItemType.RandomCardPack)
				{
					rewardLoot = new LootConfig(levelMetaData.rewardIndices[claimIndex].itemList, rewardLoot.amount);
					rewardLoot.specialIndex = lootrewards[index].specialIndex;
					
					lootrewards[index] = rewardLoot;
				}
					
				Messenger<int>.Broadcast( "LevelRewardsUpdated", levelConfig.IntId);
			}
		}

		return rewardLoot;
	}

	/// <summary>
	/// Currency items log a coins-earned event with the post-grant balance. Every item, currency or
	/// not, also logs an items-earned event.
	/// </summary>
	private void TrackLoot( ItemId item, int amount )
	{
		EventTrackingManager.InventorySource source = GetLootSource();
		
		switch ( item )
		{
			case ItemId.SoftCurrency:
			case ItemId.PVPCurrency:
			case ItemId.HardCurrency:
				EventTrackingManager.CoinType type = EventTrackingManager.CoinType.Coins;
				if( item == ItemId.PVPCurrency )
					type = EventTrackingManager.CoinType.PVP;
				else if( item == ItemId.HardCurrency )
					type = EventTrackingManager.CoinType.Hard;
		
				EventTrackingManager.Instance.LogPlayerCoinsEarnedEvent( source.ToString(), type, amount, ClientMetaGame.MetaPlayer.inventory.GetItemAmount(item) );
				break;
			default:
				break;
		}
		
		EventTrackingManager.Instance.LogPlayerItemsEarnedEvent( source.ToString(), Inventory.GetItemTypeFromId(item), (int)item, amount );
	}
	
	private void TrackLoot( int itemId, int amount, ItemType type )
	{
		EventTrackingManager.Instance.LogPlayerItemsEarnedEvent( GetLootSource().ToString(), type, itemId, amount );
	}

	/// <summary>
	/// The initial Loot value is always replaced: SinglePlayer maps to PvE and every other mode to
	/// PvP.
	/// </summary>
	private EventTrackingManager.InventorySource GetLootSource()
	{
		EventTrackingManager.InventorySource source = EventTrackingManager.InventorySource.Loot;
		if( LevelLoader.gameSettings.Mode == GameMode.SinglePlayer )
		{
			source = EventTrackingManager.InventorySource.LootPvE;
		}
		else
		{
			source = EventTrackingManager.InventorySource.LootPvP;
		}
		
		return source;
	}
	
	// Randomized the rewards beforehand from a list of rewards
	private LootConfig ParseReward( LevelMetaData levelMetaData, int claimIndex )
	{
		// Indexes rewardIndices directly; the only caller has already bounds-checked claimIndex.
		ItemList rewardForClaimElement = levelMetaData.rewardIndices[claimIndex].itemList;
		
		Debug.Log("random reward");
		return LootConfig.GetSimpleLootConfig( rewardForClaimElement );
	}
			
	/// <summary>
	/// Types not listed here, such as Color, grant nothing and log nothing.
	/// </summary>
	private void GiveRewardsToInventory(LootConfig config)
	{
		switch( config.type )
		{
		case ItemType.SoftCurrency:
			ClientMetaGame.MetaPlayer.inventory.Add(ItemId.SoftCurrency, config.amount);
			TrackLoot( ItemId.SoftCurrency, config.amount );
			break;
		case ItemType.HardCurrency:
			ClientMetaGame.MetaPlayer.inventory.Add(ItemId.HardCurrency, config.amount );
			TrackLoot( ItemId.HardCurrency, config.amount );
			break;
		case ItemType.PVPCurrency:
			ClientMetaGame.MetaPlayer.inventory.Add(ItemId.PVPCurrency, config.amount );
			TrackLoot( ItemId.PVPCurrency, config.amount );
			break;
		case ItemType.Card:
		
			foreach ( int cardId in config.itemList )
			{
				CardConfig card = CardConfigs.GetCardById( cardId );
				ClientMetaGame.GiveCard(card);
				TrackLoot( cardId, 1, ItemType.Card );				
			}
			
			// Card events are logged once per reward with the card count, in addition to one
			// items-earned event per card.
			if ( config.itemList.Length > 0 )
			{
				EventTrackingManager.Instance.LogPlayerCardsEarnedEvent(GetLootSource().ToString(), config.itemList.Length );
			}
			
			break;
		case ItemType.CardPiece:
			foreach ( int cardId in config.itemList )
			{
				Card card = ClientMetaGame.MetaPlayer.FindCard( cardId);
				// Each listed card gets config.amount duplicates, while tracking records 1 per
				// card.
				card.AddDuplicates(config.amount);
				TrackLoot( cardId, 1, ItemType.CardPiece );
			}
			break;
			
		case ItemType.HeroExperience:
			ClientMetaGame.MetaPlayer.inventory.Add(ItemId.PlayerXP, config.amount );
			TrackLoot( ItemId.PlayerXP, config.amount );
			break;
		
		case ItemType.Gear:
			foreach ( int itemId in config.itemList )
			{
				ClientMetaGame.MetaPlayer.inventory.Add((ItemId)itemId, 1 );
				TrackLoot( (ItemId)itemId, 1 );				
			}
			break;
		
		case ItemType.Sticker:
		{
			// The loot's star level is used directly as the sticker type, and the same level,
			// theme and amount then give the id used for tracking.
			StickerType level = (StickerType)config.starLevel;
			int themeIndex = config.themeIndex;
			int amount = config.amount;

			ClientMetaGame.MetaPlayer.inventory.ChangeInventoryStickerAmount( level, themeIndex, amount );

			ItemId stickerID = ClientMetaGame.MetaPlayer.inventory.GetStickerItemId(level, themeIndex, amount);
			TrackLoot( stickerID, config.amount );
			break;
		}
		case ItemType.GenericItem:
			foreach ( int itemId in config.itemList )
			{
				ClientMetaGame.MetaPlayer.inventory.Add((ItemId)itemId, 1 );
				TrackLoot( (ItemId)itemId, 1 );				
			}
			break;
		case ItemType.ExperiencePotion:
        case ItemType.GearPart:
        case ItemType.GearBluePrint:
            Debug.LogWarning("Not implemented reward type: " + config.type);
            break;
		}
	}
	
	/// <summary>
	/// Pairs a loot config with whether it is granted and a display tier. The item-based
	/// constructors always set hasReward to true.
	/// </summary>
	public class RewardInfo
	{	
		public LootConfig loot;
		public bool hasReward;
		
		public StoreConstants.ProductTierOverride tier = StoreConstants.ProductTierOverride.ColorNone;

		public RewardInfo(LootConfig loot, bool hasReward)
		{
            this.loot = loot;
			this.hasReward = hasReward;
		}

		public RewardInfo(ItemList itemList)
		{
			loot = LootConfig.GetLootConfig(itemList);
			hasReward = true;
			this.tier = itemList.GetOverrideTier();
		}

		public RewardInfo(ItemPile itemPile, StoreConstants.ProductTierOverride tier = StoreConstants.ProductTierOverride.ColorNone)
		{
			loot = LootConfig.GetSimpleLootConfig(itemPile);
			hasReward = true;
			this.tier = tier;
		}

		public RewardInfo(ItemList.CardPile cardPile, StoreConstants.ProductTierOverride tier = StoreConstants.ProductTierOverride.ColorNone)
		{
			loot = LootConfig.GetSimpleLootConfig(cardPile);
			hasReward = true;
			this.tier = tier;
		}

		/// <summary>
		/// A null argument compares unequal; otherwise equality is delegated to the loot configs.
		/// </summary>
		public bool IsEqual(RewardInfo reward)
		{
			if(reward == null)
				return false;
			return this.loot.IsEqual(reward.loot);
		}
	}

	/// <summary>
	/// Returns null both for an index outside 0 to 9 and for a locker not yet opened.
	/// </summary>
	public LootManager.RewardInfo GetRewardForLocker(int lockerIndex)
	{
		// Sanity check
		if (lockerIndex < 0 || lockerIndex >= NumLockers)
		{
			return null;
		}

		return rewardsForOpenedLockers[lockerIndex];
	}

	public string[] GetNeededAssets(LevelMetaData metdata)
	{
		// A set, so shared names such as "CardItemUI" appear once however many rewards need them.
		HashSet<string> assets = new HashSet<string>();

		foreach(LootConfig config in metdata.lootRewards)
		{
			switch (config.type)
			{
				case ItemType.Card:
				case ItemType.CardPiece:
					foreach ( int cardId in config.itemList )
					{
						CardConfig card = CardConfigs.GetCardById( cardId );
						assets.Add(card.CardUIId);
						assets.Add(card.ImageSimplified);
					}
					break;
				case ItemType.Color:
                    assets.Add(CardItemUtil.GetColorCardName(true));
                    assets.Add("CardItemUI");
					break;
				case ItemType.SoftCurrency:
                    assets.Add(CardItemUtil.GetCoinCardName(config.amount, true));
                    assets.Add("CardItemUI");
					break;
                case ItemType.PVPCurrency:
                    assets.Add(CardItemUtil.GetPVPCoinCardName(true));
                    assets.Add("CardItemUI");
                    break;
				case ItemType.HardCurrency:
                    assets.Add(CardItemUtil.GetHardCurrencyCardName(config.amount, true));
                    assets.Add("CardItemUI");
					break;
				case ItemType.Sticker:
				{
					assets.Add(StickerUtils.GetStickerCardImageName( config.starLevel, config.themeIndex, true));
					assets.Add("CardItemUI");
					break;
				}
                case ItemType.Gear:
                case ItemType.GearPart:
		        case ItemType.GearBluePrint:
		            foreach ( int itemId in config.itemList )
		            {
		                HeroEquippableItemConfig equippable = HeroEquippableItemConfigs.GetEquippableItemConfig( (ItemId)itemId );
		                assets.Add(equippable.AssetId);
		                assets.Add(equippable.ingameId);
                    }
		            // Gear-like rewards also need the customization material, added once per gear
		            // reward before the set removes repeats.
		            assets.Add(GearCustomizer.UICustomizationMaterialAssetName);
		        break;
			}
		}

		return assets.ToArray();
	}
	
	/// <summary>
	/// In single player, the episode's star level rises only if its starLevelUpdated flag is set.
	/// In every mode, the level's claimed bits are cleared for the next session.
	/// </summary>
	private void FinishLockerOpening()
	{
		LevelConfig levelConfig = LevelConfigs.GetLevelForId(activeLevelId);

		if(levelConfig != null)
		{
            if(LevelLoader.gameSettings.Mode == GameMode.SinglePlayer)
			{
				int episodeIndex = levelConfig.episodeIndex;

				// ContainsKey guards the indexer, which would throw for an episode with no node
				// data.
				if(ClientMetaGame.MetaPlayer.EpisodeNodeMetaData.ContainsKey(episodeIndex) &&
					ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[episodeIndex].starLevelUpdated == true )
				{
					ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[episodeIndex].starLevel++;
				}
			}

			LevelMetaData levelMetaData = ClientMetaGame.MetaPlayer.GetLevelData( activeLevelId );
			levelMetaData.lootRewardStatus = 0;
		}
	}
	
	/// <summary>
	/// Looks the product up on each call and uses its parameterless price, independent of
	/// purchasedLockers.
	/// </summary>
	public StoreProduct.ProductPrice GetLockerOpenPrice()
	{
		StoreProduct openLockerProduct = Store.Instance.products.GetProductByName("LockerUnlock");
		return openLockerProduct.GetActivePrice();
	}

	/// <summary>
	/// With all 10 lockers and 3 opened, this returns 7.
	/// </summary>
	public int GetRemainingLockers()
	{
		return NumLockers - openedLockers;
	}
}

}
