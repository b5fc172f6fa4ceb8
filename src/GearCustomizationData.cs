/*
 * Holds the two tint colors, A and B, chosen for one gear item, each with the color item it came
 * from and a flag saying whether it is set. A color item id of 0 means no color item: Init and the
 * JSON constructor leave such a slot unset, and SetDefaultColors later fills it from a
 * GearDataAsset. An outfit-editor mask can zero the alpha of one color so only the other shows.
 * Every color change reapplies that mask.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class GearCustomizationData
    {
        public ItemId itemId { get; private set; }

        public ItemId colorAItemId { get; private set; }

        private bool initializedA = false;
        private bool initializedB = false;
        /// <summary>
        /// True only once both slots are set, whether from color items, defaults or the
        /// single-color constructor.
        /// </summary>
        public bool initialized { get { return initializedA && initializedB; } }

        public ItemId colorBItemId { get; private set; }

        public Color colorA { get; private set; }
        public Color colorB { get; private set; }

        /// <summary>
        /// Shallow copy: every field, including the mask and the set flags, is copied as it stands.
        /// </summary>
        public GearCustomizationData Clone() { return (GearCustomizationData)this.MemberwiseClone(); }

        /// <summary>
        /// Both colors start white with no color items and count as unset, so SetDefaultColors will
        /// replace them.
        /// </summary>
        public GearCustomizationData(ItemId itemId)
        {
            this.itemId = itemId;
            this.colorA = Color.white;
            this.colorB = Color.white;
            this.colorAItemId = (ItemId)0;
            this.colorBItemId = (ItemId)0;
            this.initializedA = false;
            this.initializedB = false;
            this.alphaMask = MaskType.NoMask;
        }

        /// <summary>
        /// Counts both slots as set, so SetDefaultColors leaves B black with no color item.
        /// </summary>
        public GearCustomizationData(ItemId itemid, Color color, ItemId colorItemId)
        {
            this.itemId = itemid;
            this.initializedA = this.initializedB = true;
            this.colorA = color;
            this.colorB = Color.black;
            this.colorAItemId = colorItemId;
            this.colorBItemId = (ItemId)0;
            this.alphaMask = MaskType.NoMask;
        }

        public GearCustomizationData(System.Collections.Generic.Dictionary<string, FullSerializer.fsData> dict, ItemId itemId)
        {
            // A missing ColorA or ColorB key falls back to 0, which leaves that slot unset.
            ItemId a = (ItemId)JSONUtils.ParseInt("ColorA", dict, 0);
            ItemId b = (ItemId)JSONUtils.ParseInt("ColorB", dict, 0);
            this.Init(itemId, a, b);
        }

        public GearCustomizationData(ItemId itemId, ItemId colA, ItemId colB)
        {
            this.Init(itemId, colA, colB);
        }

        private MaskType alphaMask = MaskType.NoMask;

        public void SetAlphaForOutfitEditorMask(MaskType mask)
        {
            this.alphaMask = mask;
            this.UpdateAlphaMasks();
        }

        /// <summary>
        /// MaskA makes A opaque and B transparent, and MaskB does the reverse. NoMask or any other
        /// value leaves alpha alone, so switching back to NoMask does not restore an alpha that a
        /// mask set to 0.
        /// </summary>
        private void UpdateAlphaMasks()
        {
            switch (this.alphaMask)
            {
                case MaskType.MaskA:
                    this.colorA = new Color(this.colorA.r, this.colorA.g, this.colorA.b, 1);
                    this.colorB = new Color(this.colorB.r, this.colorB.g, this.colorB.b, 0);
                    break;
                case MaskType.MaskB:
                    this.colorA = new Color(this.colorA.r, this.colorA.g, this.colorA.b, 0);
                    this.colorB = new Color(this.colorB.r, this.colorB.g, this.colorB.b, 1);
                    break;
            }
        }

        /// <summary>
        /// Fills only unset slots, so colors taken from color items survive.
        /// </summary>
        public void SetDefaultColors(GearDataAsset fromGear)
        {
            if (!this.initializedA)
            {
                this.SetOneDefaultColor(MaskType.MaskA, fromGear);
            }
            if (!this.initializedB)
            {
                this.SetOneDefaultColor(MaskType.MaskB, fromGear);
            }
        }

        public void SetOneDefaultColor(MaskType mask, GearDataAsset fromGear)
        {
            switch (mask)
            {
                case MaskType.MaskA:
                    // Alpha is forced to 1 here, then the mask is reapplied below.
                    this.colorA = new Color(fromGear.colorA.r, fromGear.colorA.g, fromGear.colorA.b, 1);
                    this.colorAItemId = (ItemId)0;
                    this.initializedA = true;
                    break;
                case MaskType.MaskB:
                    this.colorB = new Color(fromGear.colorB.r, fromGear.colorB.g, fromGear.colorB.b, 1);
                    this.colorBItemId = (ItemId)0;
                    this.initializedB = true;
                    break;
            }
            this.UpdateAlphaMasks();
        }

        /// <summary>
        /// Any mask other than MaskA, including NoMask, sets color B.
        /// </summary>
        public void SetItemColor(MaskType mask, ItemId item)
        {
            if (mask == MaskType.MaskA)
            {
                this.colorAItemId = item;
                this.colorA = ColorConfigs.GetColorConfig(this.colorAItemId).color;
                this.initializedA = true;
            }
            else
            {
                this.colorBItemId = item;
                this.colorB = ColorConfigs.GetColorConfig(this.colorBItemId).color;
                this.initializedB = true;
            }
            this.UpdateAlphaMasks();
        }

        private void Init(ItemId itemId, ItemId colA, ItemId colB)
        {
            this.colorAItemId = colA;
            this.colorBItemId = colB;
            this.itemId = itemId;
            this.initializedA = false;
            this.initializedB = false;
            this.alphaMask = MaskType.NoMask;
            // A slot with id 0 keeps Color's default value until SetDefaultColors runs.
            if (this.colorAItemId != (ItemId)0)
            {
                this.colorA = ColorConfigs.GetColorConfig(this.colorAItemId).color;
                this.initializedA = true;
            }
            if (this.colorBItemId != (ItemId)0)
            {
                this.colorB = ColorConfigs.GetColorConfig(this.colorBItemId).color;
                this.initializedB = true;
            }
        }

        public override int GetHashCode()
        {
            // Hashes only the color item ids, the gear id and the mask, not the colors. For
            // example, two gears with both ids 0 but different default colors hash the same.
            return (this.colorAItemId + "_" + this.colorBItemId + "_" + this.itemId + "_" + alphaMask).GetHashCode();
        }
    }

}
