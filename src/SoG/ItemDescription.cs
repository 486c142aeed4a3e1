/*
 * Holds one item's catalogue data: type, display text, library handles, categories, level, image
 * and price. Reading iValue in RogueLike mode scales the stored base price by
 * fArcadeModeCostModifier, and the stored base never changes. IsEquippable decides from the
 * category set and writes its answer back into that set, so later calls return at one of the first
 * two checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public class ItemDescription
	{
		public void SetNameHandle(string s)
		{
			this.sNameLibraryHandle = s;
		}

		public void SetDescHandle(string s)
		{
			this.sDescriptionLibraryHandle = s;
		}

		public int iValue
		{
			get
			{
				// The product is truncated toward zero: a base of 10 reads as 15 with modifier
				// 1.5, and as 2 with modifier 0.25 (2.5 cut down).
				if (CAS.GameMode == StateMaster.GameModes.RogueLike)
				{
					return (int)(_iValue * this.fArcadeModeCostModifier);
				}
				return this._iValue;
			}
			set
			{
				this._iValue = value;
			}
		}

		public bool IsEquippable()
		{
			// An explicit Equipable or NonEquipable tag is checked first and wins over any slot
			// category below.
			if (this.lenCategory.Contains(ItemCodex.ItemCategories.Equipable))
			{
				return true;
			}
			if (this.lenCategory.Contains(ItemCodex.ItemCategories.NonEquipable))
			{
				return false;
			}
			// Any of these seven slot categories counts as equippable.
			if (this.lenCategory.Contains(ItemCodex.ItemCategories.Weapon) || this.lenCategory.Contains(ItemCodex.ItemCategories.Shoes) || this.lenCategory.Contains(ItemCodex.ItemCategories.Shield) || this.lenCategory.Contains(ItemCodex.ItemCategories.Hat) || this.lenCategory.Contains(ItemCodex.ItemCategories.Facegear) || this.lenCategory.Contains(ItemCodex.ItemCategories.Armor) || this.lenCategory.Contains(ItemCodex.ItemCategories.Accessory))
			{
				this.lenCategory.Add(ItemCodex.ItemCategories.Equipable);
				return true;
			}
			this.lenCategory.Add(ItemCodex.ItemCategories.NonEquipable);
			return false;
		}

		public ItemCodex.ItemTypes enType;

		// Blank where neither a branch of the catalogue nor a library handle gives the text (the
		// text content is missing), as the crafting page draws both.
		public string sFullName = "";

		public string sDescription = "";

		public string sCategory;

		public HashSet<ItemCodex.ItemCategories> lenCategory = new HashSet<ItemCodex.ItemCategories>();

		public string sNameLibraryHandle = "";

		public string sDescriptionLibraryHandle = "";

		public ushort iInternalLevel;

		public byte byFancyness = 1;

		public Texture2D txDisplayImage;

		private int _iValue = 1;

		public float fArcadeModeCostModifier = 1f;

		public int iOverrideBloodValue;

		public static RenderTarget2D rt2dPotionIcon;

		public static bool ReRenderPotionIcon = false;
	}
}
