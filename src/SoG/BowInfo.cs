/*
 * Describes a bow. The constructor passes the base the "blueish" palette, and for the wooden bow
 * type only it overrides the resource name and fills the four render offsets. Init stores one
 * wooden bow in the static AllBow.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace SoG
{
	public class BowInfo : WeaponInfo
	{
		public static BowInfo AllBow = null;
		public Texture2D[] atxTextures = new Texture2D[4];
		public Vector2[] av2RenderOffsets = new Vector2[4];
		public BowInfo(string p_sResourceName, ItemCodex.ItemTypes p_enItemType, WeaponInfo.WeaponCategory p_enWeaponCategory) : base(p_sResourceName, p_enItemType, p_enWeaponCategory, "blueish")
		{
			// Any other item type keeps all four offsets at Vector2.Zero.
			if (p_enItemType == ItemCodex.ItemTypes._Bow_WoodenBow)
			{
				this.sResourceName = "WoodenBow";
				this.av2RenderOffsets[0] = new Vector2(4f, 3f);
				this.av2RenderOffsets[1] = new Vector2(4f, 3f);
				this.av2RenderOffsets[2] = new Vector2(6f, 4f);
				this.av2RenderOffsets[3] = new Vector2(8f, 5f);
			}
		}
		public static void Init()
		{
			BowInfo.AllBow = new BowInfo("WoodenBow", ItemCodex.ItemTypes._Bow_WoodenBow, WeaponInfo.WeaponCategory.Bow);
		}
	}
}
