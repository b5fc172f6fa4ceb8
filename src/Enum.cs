/*
 * Declares shared value sets as enums. Most number their members from zero by position, so
 * default(T) is the first member, such as Currency.Soft or ItemType.SoftCurrency. GameValueId and
 * ItemId instead pin explicit numbers, leave gaps and give some numbers two names.
 */
namespace PrivoTro.DragonFire
{
	public enum Currency
	{
		Soft,
		Hard,
		Cash
	}	
	
	public enum Direction
	{
		Up,
		Down,
		Left,
		Right
	}	
	public enum GearType
	{
		Head,
		Body,
		Weapon,
		Eyebrows,
		Eyes,
        Mouth,
        Detail,
        Glasses,
        Hair,
        FacialHair
	}

    public enum GameMode
    {
        SinglePlayer,
        MultiPlayer,
        AsyncPVP,
        Event,
        LocalPvp
    }

    public enum GameValueId
    {
        // Episodic values
        ActiveEpisode       = 100,

        // Tutorial values
        TutorialValues0     = 200,
        TutorialValues1     = 201,
        TutorialValues2     = 202,
        TutorialValues3     = 203,
        TutorialValues4     = 204,
        /// <summary>
        /// TutorialValuesLast repeats 204, so iterating TutorialValues0 through TutorialValuesLast
        /// inclusive covers five values. StoryValuesLast and CutscenesValuesLast repeat their final
        /// member in the same way.
        /// </summary>
        TutorialValuesLast  = 204,

        // Story values
        StoryValues0        = 300,
        StoryValues1        = 301,
        StoryValues2        = 302,
        StoryValues3        = 303,
        StoryValues4        = 304,
        StoryValuesLast     = 304,

        // Cutscene values
        CutscenesValues0     = 400,
        CutscenesValues1     = 401,
        CutscenesValues2     = 402,
        CutscenesValues3     = 403,
        CutscenesValuesLast  = 403,

        // Non episodic values
        DeckBuilderCheat = 101,
        ActiveDeckIndex = 102,
        InGameNewsTimeStamp = 103,

        TopMenuShortcutsAvailable = 104,

        // Hard value Building Statuses - from 1000 to 2000

        BuildingStatusUnlock = 1000,

        // Hard values user specific data

        MiscData = 2000,
    }

    public enum Gender {
		Unknown = 0,
		Male = 1,
		Female = 2
	}

    public enum ItemId
    {
        /// <summary>
        /// No item, for example no colour chosen; default(ItemId).
        /// </summary>
        None = 0,

        SoftCurrency = 213,
        HardCurrency,

        StickersZeroStarsColor0,
        StickersOneStarColor0,
        StickersTwoStarsColor0,
        StickersThreeStarsColor0,

        StickersZeroStarsColor1,
        /// <summary>
        /// Counting on from SoftCurrency = 213, HardCurrency is 214 and the Color0 stickers are 215
        /// to 218. Each colour then takes four consecutive ids for zero to three stars, so Color1
        /// starts at 219 and Color2 at 223.
        /// </summary>
        StickersZeroStarsColor2 = StickersZeroStarsColor1 + 4,
        StickersZeroStarsColor3 = StickersZeroStarsColor2 + 4,
        StickersZeroStarsColor5 = StickersZeroStarsColor3 + 4,
        StickersZeroStarsColor6 = StickersZeroStarsColor5 + 4,
        StickersZeroStarsColor7 = StickersZeroStarsColor6 + 4,
        StickersZeroStarsColor8 = StickersZeroStarsColor7 + 4,
        StickersZeroStarsColor9 = StickersZeroStarsColor8 + 4,
        StickersThreeStarsColor9 = StickersZeroStarsColor9 + 3,

        /// <summary>
        /// StickersThreeStarsColor9 is 250, so PlayerXP is 251 and the next three run 252 to 254.
        /// </summary>
        PlayerXP = StickersZeroStarsColor9 + 4,
        USDCentCurrency,
        PVPCurrency,
        RandomCardPack,

        EventTicket1 = 256,
        EventTicket2,
        EventTicket3,
        EventToken,

        /// <summary>
        /// OutFitColor36 equals 1381, the last of 37 ids starting at 1346.
        /// </summary>
        OutFitColor0 = 1346,
        OutFitColor36 = OutFitColor0 + 35
    }

	public enum ItemType
	{
		SoftCurrency,
		HardCurrency,
		Card,
		CardPiece,
		HeroExperience,
		ExperiencePotion,
		Gear,
		GearPart,
		GearBluePrint,
		Sticker,
        PVPCurrency,
        GenericItem,
        RandomCardPack,
        Color,
		AvatarPiece,
		Unknown,
	}
}
