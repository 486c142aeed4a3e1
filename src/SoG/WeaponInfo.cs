/*
 * Extends equipment with weapon data: the category and its text name, an element, a damage type, a
 * damage multiplier starting at 100, an auto-attack spell and a four-entry palette. The
 * constructor loads the palette texture through Program.game's content manager, so that content
 * must be available when a weapon is built.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
namespace SoG
{
	public class WeaponInfo : EquipmentInfo
	{
		/// <summary>
		/// Shared by every weapon: four fixed offsets for one-handed weapons, with a matching set
		/// of four for two-handed weapons below.
		/// </summary>
		public static Vector2[] av2OneHandedOffsets = new Vector2[]
		{
			new Vector2(9f, 8f),
			new Vector2(13f, 8f),
			new Vector2(9f, 3f),
			new Vector2(7f, 10f)
		};
		public static Vector2[] av2TwoHandedOffsets = new Vector2[]
		{
			new Vector2(39f, 8f),
			new Vector2(36f, 8f),
			new Vector2(15f, 10f),
			new Vector2(3f, 10f)
		};
		public WeaponInfo.WeaponCategory enWeaponCategory;
		public string sWeaponCategory;
		public AttackStats.Element enInherentElement;
		public AttackStats.Type enInherentDamageType;
		public int iDamageMultiplier = 100;
		public WeaponInfo.AutoAttackSpell enAutoAttackSpell;
		public Vector4[] av4WeaponPalette = new Vector4[4];
		public WeaponInfo(string p_sResourceName, ItemCodex.ItemTypes p_enItemType, WeaponInfo.WeaponCategory p_enWeaponCategory, string sPalette = "blueish") : base(p_sResourceName, p_enItemType)
		{
			// The path is "Items/WeaponPalettes/" plus sPalette, so the name has to match an
			// existing content asset.
			PlayerPalette.PaletteData paletteData = new PlayerPalette.PaletteData("Standard", Program.game.Content.Load<Texture2D>("Items/WeaponPalettes/" + sPalette));
			this.av4WeaponPalette = paletteData.av4Palette;
			this.enWeaponCategory = p_enWeaponCategory;
			WeaponInfo.WeaponCategory weaponCategory = this.enWeaponCategory;
			// Only OneHanded, TwoHanded and Bow get a text name; Melee, Unarmed and Undefined
			// leave sWeaponCategory null.
			if (weaponCategory != WeaponInfo.WeaponCategory.OneHanded)
			{
				if (weaponCategory != WeaponInfo.WeaponCategory.TwoHanded)
				{
					if (weaponCategory == WeaponInfo.WeaponCategory.Bow)
					{
						this.sWeaponCategory = "Bow";
					}
				}
				else
				{
					this.sWeaponCategory = "TwoHanded";
				}
			}
			else
			{
				this.sWeaponCategory = "OneHanded";
			}
		}
		public enum WeaponCategory
		{
			OneHanded,
			TwoHanded,
			Bow,
			Melee,
			Unarmed,
			Undefined
		}
		public enum AutoAttackSpell
		{
			None,
			Generic1H,
			Generic2H,
			NONE = None
		}
	}
}
