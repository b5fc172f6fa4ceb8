/*
 * Holds the editor-created data for one piece of character gear. It records the gear type, which
 * sprite goes into each drawing slot, two colors, an alternate slot set, mask flags and UI bounds.
 * The static slotsForGearType table lists the slots each gear type may fill, and every GearSlot
 * value appears under exactly one gear type.
 */
using UnityEngine;
using System.Collections.Generic;
using PrivoTro.DragonFire;

/// <summary>
/// Adds a DragonFire/New gear asset entry to the editor's Create menu, and new assets are named New
/// Gear Asset by default.
/// </summary>
[CreateAssetMenuAttribute(menuName = "DragonFire/New gear asset", fileName = "New Gear Asset" )]
public class GearDataAsset : ScriptableObject {
	/// <summary>
	/// The mask constants are distinct powers of two, so they can be ORed together in maskBits and
	/// tested bit by bit. For example, MaskBitA and MaskBitClip give 1 | 8 = 9, and a value of 16
	/// has only MaskBitHideBeard set.
	/// </summary>
	public const int MaskBitA = 1;
	public const int MaskBitB = 2;
	public const int MaskBitC = 4;
	public const int MaskBitClip = 8;
	public const int MaskBitHideBeard = 16;

	/// <summary>
	/// Pairs one drawing slot with its sprite; Unity serializes both fields, and the constructor is
	/// for code that builds items directly.
	/// </summary>
	[System.Serializable]
	public class GearSlotItem {
		[SerializeField]
		public GearSlot slot;
		[SerializeField]
		public Sprite sprite;

		public GearSlotItem( GearSlot _slot, Sprite _sprite ) {
			slot = _slot;
			sprite = _sprite;
		}
	}

	/// <summary>
	/// Unity stores enum fields by their integer value, so changing an existing number would move
	/// sprites to other slots in saved assets. The numbers run from 0 to 74 but are not grouped by
	/// body part, so existing values must stay fixed when slots are added.
	/// </summary>
	public enum GearSlot : int {
		Head_Wear_Front = 0,
		Head_Wear_Side = 1,
		Head_Wear_Back = 2,
		BigHead_Wear_Back = 3,
		BigHead_Wear_Front = 4,
		BigHead_Wear_Side = 5,
		Body_Wear_Front = 6,
		Body_Wear_Side = 7,
		Body_Wear_Back = 8,
		Arm_Left_Wear_FrontBack_1 = 9,
		Arm_Left_Wear_FrontBack_2 = 10,
		Arm_Left_Wear_Side_1 = 11,
		Arm_Left_Wear_Side_2 = 12,
		Arm_Right_Wear_FrontBack_1 = 13,
		Arm_Right_Wear_FrontBack_2 = 14,
		Arm_Right_Wear_Side_1 = 15,
		Arm_Right_Wear_Side_2 = 16,
		Hand_Left_Wear_1 = 17,
		Hand_Left_Wear_2 = 18,
		Hand_Right_Wear_1 = 19,
		Hand_Right_Wear_2 = 20,
		Legs_Wear_FrontBack = 21,
		Legs_Wear_Side = 22,
		Body_Collar_Wear_Front = 23,
		Body_Collar_Wear_Front_OnTop = 24,
		Body_Collar_Wear_Side = 25,
		Body_Collar_Wear_Back = 26,
		Weapon_Right_Front = 27,
		Weapon_Left_Front = 28,
		Weapon_Right_Side = 29,
		Weapon_Left_Side = 30,
		Weapon_Right_Back = 31,
		Weapon_Left_Back = 32,
		Head_Wear_Front_Behind = 33,
		Head_Wear_Side_Behind = 34,
		BigHead_Wear_Front_Behind = 35,
		BigHead_Wear_Side_Behind = 36,
		Body_Collar_Wear_Side_Behind = 37,
		Arm_Left_Wear_FrontBack_3 = 38,
		Hand_Left_Wear_3 = 39,
		Hand_Left_Wear_3_Thumb = 40,
		Hand_Left_Wear_4 = 41,
		Hand_Left_Wear_4_Thumb = 42,
		Arm_Right_Wear_FrontBack_3 = 43,
		Hand_Right_Wear_3 = 44,
		Hand_Right_Wear_3_Thumb = 45,
		Hand_Right_Wear_4 = 46,
		Hand_Right_Wear_4_Thumb = 47,
		Eyebrows_Front = 48,
		Eyebrows_Side = 49,
		Eyes_Front = 50,
		Eyes_Side = 51,
		Mouth_Front = 52,
		Mouth_Side = 53,
		Detail_Front = 54,
		Detail_Side = 55,
		Glasses_Front = 56,
		Glasses_Side = 57,
		Hair_Front = 58,
		Hair_Side = 59,
		Hair_Back = 60,
		FacialHair_Front = 61,
		FacialHair_Side = 62,
		Up_Eyes_Front = 63,
		Side_Eyes_Front = 64,
		Down_Eyes_Front = 65,
		Detail_Side_Left = 66,
		Glasses_Side_Left = 67,
		Hair_Side_Left = 68,
		Hair_Front_Behind = 69,
		Eyes_Front_Closed = 70,
		Eyes_Side_Closed = 71,
		BigHead_Wear_Side_Left = 72,
		Head_Wear_Side_Left = 73,
		Body_Collar_Wear_Back_OnTop = 74,
	}

	/// <summary>
	/// This table is static, so every gear asset shares it and Unity does not serialize it with an
	/// asset. Head has 12 slots and Body has 33, the Body slots covering arms, hands, legs and
	/// collars. Using the indexer on a gear type that is not listed here throws
	/// KeyNotFoundException.
	/// </summary>
	public static Dictionary<GearType, GearSlot[]> slotsForGearType = new Dictionary<GearType, GearSlot[]>() {
		{ GearType.Head, new GearSlot[] { GearSlot.Head_Wear_Front, GearSlot.Head_Wear_Side, GearSlot.Head_Wear_Back, GearSlot.BigHead_Wear_Back, GearSlot.BigHead_Wear_Front, GearSlot.BigHead_Wear_Side, GearSlot.Head_Wear_Front_Behind, GearSlot.Head_Wear_Side_Behind, GearSlot.BigHead_Wear_Front_Behind, GearSlot.BigHead_Wear_Side_Behind, GearSlot.BigHead_Wear_Side_Left, GearSlot.Head_Wear_Side_Left } },
		{ GearType.Body, new GearSlot[] { GearSlot.Body_Wear_Front, GearSlot.Body_Wear_Side, GearSlot.Body_Wear_Back, GearSlot.Arm_Left_Wear_FrontBack_1, GearSlot.Arm_Left_Wear_FrontBack_2, GearSlot.Arm_Left_Wear_Side_1, GearSlot.Arm_Left_Wear_Side_2, GearSlot.Arm_Right_Wear_FrontBack_1, GearSlot.Arm_Right_Wear_FrontBack_2, GearSlot.Arm_Right_Wear_Side_1, GearSlot.Arm_Right_Wear_Side_2, GearSlot.Hand_Left_Wear_1, GearSlot.Hand_Left_Wear_2, GearSlot.Hand_Right_Wear_1, GearSlot.Hand_Right_Wear_2, GearSlot.Legs_Wear_FrontBack, GearSlot.Legs_Wear_Side, GearSlot.Body_Collar_Wear_Front, GearSlot.Body_Collar_Wear_Front_OnTop, GearSlot.Body_Collar_Wear_Side, GearSlot.Body_Collar_Wear_Back, GearSlot.Body_Collar_Wear_Side_Behind, GearSlot.Arm_Left_Wear_FrontBack_3, GearSlot.Hand_Left_Wear_3, GearSlot.Hand_Left_Wear_3_Thumb, GearSlot.Hand_Left_Wear_4, GearSlot.Hand_Left_Wear_4_Thumb, GearSlot.Arm_Right_Wear_FrontBack_3, GearSlot.Hand_Right_Wear_3, GearSlot.Hand_Right_Wear_3_Thumb, GearSlot.Hand_Right_Wear_4, GearSlot.Hand_Right_Wear_4_Thumb, GearSlot.Body_Collar_Wear_Back_OnTop } },
		{ GearType.Weapon, new GearSlot[] { GearSlot.Weapon_Right_Front, GearSlot.Weapon_Left_Front, GearSlot.Weapon_Right_Side, GearSlot.Weapon_Left_Side, GearSlot.Weapon_Right_Back, GearSlot.Weapon_Left_Back } },
		{ GearType.Eyebrows, new GearSlot[] { GearSlot.Eyebrows_Front, GearSlot.Eyebrows_Side } },
		{ GearType.Eyes, new GearSlot[] { GearSlot.Eyes_Front, GearSlot.Eyes_Side, GearSlot.Up_Eyes_Front, GearSlot.Side_Eyes_Front, GearSlot.Down_Eyes_Front, GearSlot.Eyes_Front_Closed, GearSlot.Eyes_Side_Closed } },
		{ GearType.Mouth, new GearSlot[] { GearSlot.Mouth_Front, GearSlot.Mouth_Side } },
		{ GearType.Detail, new GearSlot[] { GearSlot.Detail_Front, GearSlot.Detail_Side, GearSlot.Detail_Side_Left } },
		{ GearType.Glasses, new GearSlot[] { GearSlot.Glasses_Front, GearSlot.Glasses_Side, GearSlot.Glasses_Side_Left } },
		{ GearType.Hair, new GearSlot[] { GearSlot.Hair_Front, GearSlot.Hair_Side, GearSlot.Hair_Back, GearSlot.Hair_Side_Left, GearSlot.Hair_Front_Behind } },
		{ GearType.FacialHair, new GearSlot[] { GearSlot.FacialHair_Front, GearSlot.FacialHair_Side } },
	};

	[SerializeField]
	public GearType gearType;
	[SerializeField]
	public GearSlotItem[] gearSlots;

	[SerializeField]
	public Color colorA;
	[SerializeField]
	public Color colorB;
	[SerializeField]
	public GearSlotItem[] altGearSlots;
	[SerializeField]
	public int maskBits;
	[SerializeField]
	public Rect uiGraphicBounds;
}
