/*
 * Builds the description of one wearable hat item on request: given an item type, it returns a
 * newly created HatInfo filled with a sprite folder, four per-direction draw offsets, hair and
 * obstruction flags, stat bonuses, special effects and, for a few hats, alternate looks keyed by
 * hairdo type. GetHatInfo picks the entry in one large switch. Each case appends its own subfolder
 * to a shared sprite root and fills the default visual set. After the switch, a common block loads
 * any of the four default direction textures that a case left null. Textures come from the running
 * game's ContentManager, so the object returned by Program.GetTheGame must be available before the
 * first call. The Null type and any type without a case yield null rather than a HatInfo.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
	/// <summary>
	/// Keeps no state of its own. Every call builds a fresh HatInfo, so two calls for the same hat
	/// give two separate objects that can be changed independently, while the textures inside them
	/// come from the same ContentManager.
	/// </summary>
	public class HatCodex
	{
		/// <summary>
		/// Returns null for Null and for unhandled types; otherwise returns a filled HatInfo.
		/// Worked example for _Hat_Halo: sLocation becomes "Sprites/Equipment/Hats/Halo/", the case
		/// loads no textures, and the null checks after the switch then load
		/// "Sprites/Equipment/Hats/Halo/Up", ".../Right", ".../Down" and ".../Left" into slots 0 to
		/// 3. A content asset that cannot be found makes Content.Load throw, and the exception
		/// leaves this method without a result.
		/// </summary>
		public static HatInfo GetHatInfo( ItemCodex.ItemTypes enType ) {
			// Checked before any object is built or any content is touched, so asking for Null
			// costs nothing and never loads a texture.
			if( enType == ItemCodex.ItemTypes.Null )
				return null;

			// The object is created before the switch, so the default branch discards it and
			// returns null without ever loading a texture.
			HatInfo xInfo = new HatInfo( enType );

			// The type is written here directly as well, so the returned object carries the
			// requested type whatever the constructor does with its argument.
			xInfo.enItemType = enType;

			// Fetched once per call. Every texture load in this method, inside and after the
			// switch, goes through this same ContentManager.
			ContentManager Content = Program.GetTheGame().Content;

			// Each case appends a folder that ends in a slash, so asset names can be joined on
			// directly. Example: "Sprites/Equipment/Hats/" + "Crown/" + "Up" gives
			// "Sprites/Equipment/Hats/Crown/Up".
			String sLocation = "Sprites/Equipment/Hats/";

			// Inside a case, sLocation must be extended before any Content.Load call, because
			// loads read its current value. The default set's textures are also loaded from its
			// final value after the switch.
			switch( enType ) {
				// Offset slots follow the same direction order as the texture loads after the
				// switch: 0 pairs with "Up", 1 with "Right", 2 with "Down" and 3 with "Left". Here
				// Up and Left share (4,8), and Right and Down share (6,6).
				case ItemCodex.ItemTypes._Hat_Strawboater:
					xInfo.sResourceName = "Strawboater";
					sLocation += "Strawboater/";

					// Both obstruction flags are set explicitly. Cases that skip them keep
					// whatever the HatInfo constructor gave the default set.
					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 8.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 6.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 6.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 4.0f, 8.0f );

					// Stats are written through the dictionary indexer, so each stat key holds one
					// value. A second write to the same key replaces the first instead of adding
					// to it.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 4;
				break;
				// The flags are set false explicitly, and two separate stat entries are stored:
				// DEF 2 and MATK 10.
				case ItemCodex.ItemTypes._Hat_Halo:
					xInfo.sResourceName = "Halo";
					sLocation += "Halo/";

					xInfo.xDefaultSet.bObstructsSides = false;
					xInfo.xDefaultSet.bObstructsTop = false;

					// The y values pair up as in most cases: Up and Left share 7, and Right and
					// Down share 5.
					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 1.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 2.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 2.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 1.0f, 7.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 2;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MATK ] = 10;
				break;
				// The folder "Horns/" is unrelated to the enum name. Only sLocation drives the
				// asset paths; sResourceName is stored but not used by any load in this method.
				case ItemCodex.ItemTypes._Hat_BabyDevilHorns:
					xInfo.sResourceName = "Horns";
					sLocation += "Horns/";

					xInfo.xDefaultSet.bObstructsSides = false;
					xInfo.xDefaultSet.bObstructsTop = false;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 1.0f, 3.0f );
					// The Right slot is (-7,1), while the other three slots keep their x between 1
					// and 3. Each slot is an independent value with no mirroring between Right and
					// Left.
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( -7.0f, 1.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 2.0f, 2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 3.0f );

					// ATK 18 is this hat's only stat entry; it sets no DEF.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ATK ] = 18;
				break;
				// The slime hats share one offset layout, (4,7),(5,5),(5,5),(4,7), and differ only
				// in folder and DEF: this one 8, Red 13, Blue 20 and Orange further down 30.
				case ItemCodex.ItemTypes._Hat_SlimeHat:
					xInfo.sResourceName = "Slimehat";
					sLocation += "Slimehat/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 4.0f, 7.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 8;
				break;
				// Same flags and offsets as the plain slime hat. Only the folder and the DEF of 20
				// differ.
				case ItemCodex.ItemTypes._Hat_SlimeHat_Blue:
					xInfo.sResourceName = "SlimehatBlue";
					sLocation += "SlimehatBlue/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 4.0f, 7.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 20;
				break;
				// Same layout again. Its DEF of 13 sits between the plain hat's 8 and the blue
				// one's 20.
				case ItemCodex.ItemTypes._Hat_SlimeHat_Red:
					xInfo.sResourceName = "SlimehatRed";
					sLocation += "SlimehatRed/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 4.0f, 7.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 13;
				break;
				// sResourceName is "Applehat", but textures load from the "Apple/" folder, because
				// only sLocation is used for loading.
				case ItemCodex.ItemTypes._Hat_AppleHat:
					xInfo.sResourceName = "Applehat";
					sLocation += "Apple/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					// Up and Left share (3,9), while Right (5,7) and Down (4,7) differ by one in
					// x.
					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 9.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 9.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 12;
					// Two entries are stored: DEF 12 and MAXHP 10.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MAXHP ] = 10;
				break;
				// Sets both hair and slot flags but never touches the obstruction flags, so those
				// keep their constructed values for this hat.
				case ItemCodex.ItemTypes._Hat_PumpkinMask:
					xInfo.sResourceName = "PumpkinMask";
					sLocation += "PumpkinMask/";

					xInfo.bHideHair = true;
					xInfo.bDoubleSlot = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 4.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 7.0f );

					// Two stat entries are stored: DEF 10 and ATK 20.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 10;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ATK ] = 20;
				break;
				// Negative y offsets are allowed: Up and Left use -1, and Right and Down use -3.
				case ItemCodex.ItemTypes._Hat_Bandana:
					xInfo.sResourceName = "Bandana";
					sLocation += "Bandana/";

					xInfo.xDefaultSet.bObstructsSides = false;
					xInfo.xDefaultSet.bObstructsTop = false;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 2.0f, -1.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 3.0f, -3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 3.0f, -3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, -1.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 1;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ATK ] = 10;
				break;
				// One of the hats with an alternate look. When the hairdo is _Hairdo_Saiya, the
				// set stored below carries its own offsets, under-hair flags and textures; the
				// default set is filled as usual.
				case ItemCodex.ItemTypes._Hat_Can:
					xInfo.sResourceName = "Can";
					sLocation += "Can/";

					xInfo.xDefaultSet.bObstructsSides = false;
					xInfo.xDefaultSet.bObstructsTop = false;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( -3.0f, 14.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 1.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( -1.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( -3.0f, 14.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 1;

					// The chained assignment stores a new VisualSet in the dictionary under
					// _Hairdo_Saiya and keeps a local reference to fill it. The indexer replaces
					// any set already stored for that key.
					HatInfo.VisualSet xSaiyaCanOption = xInfo.denxAlternateVisualSets[ ItemCodex.ItemTypes._Hairdo_Saiya ] = new HatInfo.VisualSet();
					// Same x values as the default set, with every y raised by 3. Example: Up goes
					// from (-3,14) to (-3,17), and Right from (1,12) to (1,15).
					xSaiyaCanOption.av2RenderOffsets = new Vector2[]{
						new Vector2( -3, 17 )
						, new Vector2( 1, 15 )
						, new Vector2( -1, 15 )
						, new Vector2( -3, 17 )
					};
					// All four slots of this alternate set are marked under-hair, whereas the
					// default set marks only slot 0 further down.
					xSaiyaCanOption.abUnderHair = new bool[] { true, true, true, true };
					// These load the same four asset names that the null checks after the switch
					// load for the default set, because sLocation already ends in "Can/". The
					// ContentManager returns its loaded instance when the same asset name is
					// requested again.
					xSaiyaCanOption.atxTextures = new Texture2D[] {
						Content.Load<Texture2D>(sLocation+"Up")
						, Content.Load<Texture2D>(sLocation+"Right")
						, Content.Load<Texture2D>(sLocation+"Down")
						, Content.Load<Texture2D>(sLocation+"Left")
					};
					
					// Only the Up slot of the default set is marked under-hair; Right, Down and
					// Left keep their constructed values.
					xInfo.xDefaultSet.abUnderHair[0] = true;
				break;
				// Left (4,9) differs from Up (2,9) in x only, and Right (4,7) and Down (3,7)
				// differ in x too.
				case ItemCodex.ItemTypes._Hat_GuardHat:
					xInfo.sResourceName = "GuardHat";
					sLocation += "GuardHat/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 2.0f, 9.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 4.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 3.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 4.0f, 9.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 12;
				break;
				// Two entries are stored: DEF 4 and CritChance 5. The Left slot's x of 7 is larger
				// than the other slots' 2 or 3.
				case ItemCodex.ItemTypes._Hat_Keps:
					xInfo.sResourceName = "Keps";
					sLocation += "Keps/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 2.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 3.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 3.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 7.0f, 5.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 4;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.CritChance ] = 5;
				break;
				// bHideHair is set to false explicitly. Both obstruction flags are true.
				case ItemCodex.ItemTypes._Hat_Mossa:
					xInfo.sResourceName = "Mossa";
					sLocation += "Mossa/";

					xInfo.bHideHair = false;

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					// The x values differ between Up (4) and Left (3), while the y values pair as
					// 10 and 8.
					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 8.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 8.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 10.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 6;
				break;
				// The four rosette colours share sResourceName "Rosett", the folder "Rosett/" and
				// identical offsets. They differ only in stats and in the colour prefix of their
				// texture names.
				case ItemCodex.ItemTypes._Hat_Rosett_Blue:
					xInfo.sResourceName = "Rosett";
					sLocation += "Rosett/";

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 0.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( -5.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 1.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 0.0f, 5.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 4;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MATK ] = 15;
					

					// Only the Up slot is drawn under hair for the rosettes, as for the can hat.
					xInfo.xDefaultSet.abUnderHair[0] = true;
					String sBlue = "blue";
					// The colour prefix and a suffix are joined onto the folder. Example:
					// "Sprites/Equipment/Hats/Rosett/" + "blue" + "_updown" gives
					// ".../Rosett/blue_updown". Slots 0 and 2 both receive that one asset.
					xInfo.xDefaultSet.atxTextures[0] = Content.Load< Texture2D >( sLocation + sBlue + "_updown" );
					xInfo.xDefaultSet.atxTextures[1] = Content.Load< Texture2D >( sLocation + sBlue + "_right" );
					// Slots are filled in the order 0, 1, 3, 2. Each index is written once, so the
					// order has no effect. Once all four are non-null, the checks after the switch
					// load nothing for this hat.
					xInfo.xDefaultSet.atxTextures[3] = Content.Load< Texture2D >( sLocation + sBlue + "_left" );
					xInfo.xDefaultSet.atxTextures[2] = Content.Load< Texture2D >( sLocation + sBlue + "_updown" );
				break;
				// Same layout as the blue rosette, using the "green" prefix. Its stats are DEF 6
				// and CritChance 5.
				case ItemCodex.ItemTypes._Hat_Rosett_Green:
					xInfo.sResourceName = "Rosett";
					sLocation += "Rosett/";

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 0.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( -5.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 1.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 0.0f, 5.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 6;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.CritChance ] = 5;
					

					xInfo.xDefaultSet.abUnderHair[0] = true;
					String sGreen = "green";
					// Up and Down again share the "_updown" asset, so this folder needs only three
					// green textures.
					xInfo.xDefaultSet.atxTextures[0] = Content.Load< Texture2D >( sLocation + sGreen + "_updown" );
					xInfo.xDefaultSet.atxTextures[1] = Content.Load< Texture2D >( sLocation + sGreen + "_right" );
					xInfo.xDefaultSet.atxTextures[3] = Content.Load< Texture2D >( sLocation + sGreen + "_left" );
					xInfo.xDefaultSet.atxTextures[2] = Content.Load< Texture2D >( sLocation + sGreen + "_updown" );
				break;
				// Same layout again, using the "pink" prefix. Its stats are DEF 4 and ASPD 15.
				case ItemCodex.ItemTypes._Hat_Rosett_Pink:
					xInfo.sResourceName = "Rosett";
					sLocation += "Rosett/";

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 0.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( -5.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 1.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 0.0f, 5.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 4;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ASPD ] = 15;
					

					xInfo.xDefaultSet.abUnderHair[0] = true;
					String sPink = "pink";
					// As with the other colours, all four slots end up non-null here, so nothing
					// is loaded after the switch.
					xInfo.xDefaultSet.atxTextures[0] = Content.Load< Texture2D >( sLocation + sPink + "_updown" );
					xInfo.xDefaultSet.atxTextures[1] = Content.Load< Texture2D >( sLocation + sPink + "_right" );
					xInfo.xDefaultSet.atxTextures[3] = Content.Load< Texture2D >( sLocation + sPink + "_left" );
					xInfo.xDefaultSet.atxTextures[2] = Content.Load< Texture2D >( sLocation + sPink + "_updown" );
				break;
				// Last rosette colour, using the "red" prefix. Its stats are DEF 6 and ATK 15.
				case ItemCodex.ItemTypes._Hat_Rosett_Red:
					xInfo.sResourceName = "Rosett";
					sLocation += "Rosett/";

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 0.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( -5.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 1.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 0.0f, 5.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 6;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ATK ] = 15;
					

					xInfo.xDefaultSet.abUnderHair[0] = true;
					String sRed = "red";
					// The red textures load from ".../Rosett/red_updown", ".../Rosett/red_right"
					// and ".../Rosett/red_left".
					xInfo.xDefaultSet.atxTextures[0] = Content.Load< Texture2D >( sLocation + sRed + "_updown" );
					xInfo.xDefaultSet.atxTextures[1] = Content.Load< Texture2D >( sLocation + sRed + "_right" );
					xInfo.xDefaultSet.atxTextures[3] = Content.Load< Texture2D >( sLocation + sRed + "_left" );
					xInfo.xDefaultSet.atxTextures[2] = Content.Load< Texture2D >( sLocation + sRed + "_updown" );
				break;
				// The folder is two levels deep, "GarlandofFlowers/Blue/". The later loads,
				// including the alternate sets, all use this extended path.
				case ItemCodex.ItemTypes._Hat_Garland_BluePetals:
					xInfo.sResourceName = "BlueGarland";
					sLocation += "GarlandofFlowers/Blue/";

					xInfo.xDefaultSet.bObstructsSides = false;
					xInfo.xDefaultSet.bObstructsTop = false;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 0f );

					// Four separate entries are stored: DEF 2, ATK 10, MATK 10 and CritDamage 2.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 2;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ATK ] = 10;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MATK ] = 10;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.CritDamage ] = 2;

					// The first of two alternate sets for this hat, stored under
					// _Hairdo_Sidetails.
					HatInfo.VisualSet xSidebunsGarland_Blue = xInfo.denxAlternateVisualSets[ ItemCodex.ItemTypes._Hairdo_Sidetails ] = new HatInfo.VisualSet();
					// A new array that differs from the default offsets only in the Right slot,
					// where x is 6 instead of 5. The other three slots match (4,0), (5,-2) and
					// (3,0).
					xSidebunsGarland_Blue.av2RenderOffsets = new Vector2[]{
						new Vector2( 4, 0 )
						, new Vector2( 6, -2 )
						, new Vector2( 5, -2 )
						, new Vector2( 3, 0 )
					};
					// The alternate textures use lowercase prefixed names inside the same folder.
					// Example: ".../GarlandofFlowers/Blue/sidetails_up".
					xSidebunsGarland_Blue.atxTextures = new Texture2D[] {
						Content.Load<Texture2D>(sLocation+"sidetails_up")
						, Content.Load<Texture2D>(sLocation+"sidetails_right")
						, Content.Load<Texture2D>(sLocation+"sidetails_down")
						, Content.Load<Texture2D>(sLocation+"sidetails_left")
					};
					
					// The second alternate set for this hat, stored under _Hairdo_Buns. Its
					// abUnderHair is never set here, so it keeps whatever VisualSet's constructor
					// gives.
					HatInfo.VisualSet xBunsGarland_Blue = xInfo.denxAlternateVisualSets[ ItemCodex.ItemTypes._Hairdo_Buns ] = new HatInfo.VisualSet();
					// Arrays are reference types, so this assigns the default set's own offset
					// array, not a copy. A later write to one element through either set changes
					// both. Because the default offsets were written above, Buns reads (4,0),
					// (5,-2), (5,-2), (3,0).
					xBunsGarland_Blue.av2RenderOffsets = xInfo.xDefaultSet.av2RenderOffsets;
					// Loads "buns_up", "buns_right", "buns_down" and "buns_left" from the blue
					// garland folder.
					xBunsGarland_Blue.atxTextures = new Texture2D[] {
						Content.Load<Texture2D>(sLocation+"buns_up")
						, Content.Load<Texture2D>(sLocation+"buns_right")
						, Content.Load<Texture2D>(sLocation+"buns_down")
						, Content.Load<Texture2D>(sLocation+"buns_left")
					};
				// The default textures are still null at this point, so the checks after the
				// switch load "Up", "Right", "Down" and "Left" from "GarlandofFlowers/Blue/".
				break;
				// Same structure as the blue garland, reading from "GarlandofFlowers/Purple/".
				// Every stat is doubled: DEF 2→4, ATK 10→20, MATK 10→20 and CritDamage 2→4.
				case ItemCodex.ItemTypes._Hat_Garland_PurplePetals:
					xInfo.sResourceName = "PurpleGarland";
					sLocation += "GarlandofFlowers/Purple/";

					xInfo.xDefaultSet.bObstructsSides = false;
					xInfo.xDefaultSet.bObstructsTop = false;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 4;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ATK ] = 20;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MATK ] = 20;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.CritDamage ] = 4;

					// The Sidetails alternate for purple, keyed by the same hairdo type as the
					// blue garland's.
					HatInfo.VisualSet xSidebunsGarland_Purple = xInfo.denxAlternateVisualSets[ ItemCodex.ItemTypes._Hairdo_Sidetails ] = new HatInfo.VisualSet();
					// Same values as the blue garland's Sidetails offsets. Only the Right slot's x
					// (6) differs from the default.
					xSidebunsGarland_Purple.av2RenderOffsets = new Vector2[]{
						new Vector2( 4, 0 )
						, new Vector2( 6, -2 )
						, new Vector2( 5, -2 )
						, new Vector2( 3, 0 )
					};
					// Each load resolves against the purple folder, for example
					// ".../GarlandofFlowers/Purple/sidetails_left".
					xSidebunsGarland_Purple.atxTextures = new Texture2D[] {
						Content.Load<Texture2D>(sLocation+"sidetails_up")
						, Content.Load<Texture2D>(sLocation+"sidetails_right")
						, Content.Load<Texture2D>(sLocation+"sidetails_down")
						, Content.Load<Texture2D>(sLocation+"sidetails_left")
					};
					
					// The Buns alternate for purple.
					HatInfo.VisualSet xBunsGarland_Purple = xInfo.denxAlternateVisualSets[ ItemCodex.ItemTypes._Hairdo_Buns ] = new HatInfo.VisualSet();
					// Again shares the default set's offset array object rather than copying it,
					// so the two stay identical.
					xBunsGarland_Purple.av2RenderOffsets = xInfo.xDefaultSet.av2RenderOffsets;
					// Loads the purple "buns_" textures from the same folder.
					xBunsGarland_Purple.atxTextures = new Texture2D[] {
						Content.Load<Texture2D>(sLocation+"buns_up")
						, Content.Load<Texture2D>(sLocation+"buns_right")
						, Content.Load<Texture2D>(sLocation+"buns_down")
						, Content.Load<Texture2D>(sLocation+"buns_left")
					};
				break;
				// Right (4,5) and Down (5,5) differ by one in x, and Up (4,7) and Left (3,7) do as
				// well. The only stat is DEF 14.
				case ItemCodex.ItemTypes._Hat_Ushanka:
					xInfo.sResourceName = "Ushanka";
					sLocation += "Ushanka/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 4.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 7.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 14;
				break;
				// Up and Left share (3,12), and Right and Down share (4,10). The only stat is DEF
				// 11.
				case ItemCodex.ItemTypes._Hat_ChickenHat:
					xInfo.sResourceName = "Chicken";
					sLocation += "Chicken/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 4.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 12.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 11;
				break;
				// Never sets the obstruction flags. Unlike the can hat, it marks no default slot
				// as under-hair; only its alternate set does.
				case ItemCodex.ItemTypes._Hat_Chimney:
					xInfo.sResourceName = "Chimney";
					sLocation += "Chimney/";

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( -3.0f, 13.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( -2.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( -2.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( -3.0f, 13.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 5;

					// Stored under _Hairdo_Saiya, the same key the can hat uses, but in this hat's
					// own dictionary.
					HatInfo.VisualSet xSaiyaChimneyOption = xInfo.denxAlternateVisualSets[ ItemCodex.ItemTypes._Hairdo_Saiya ] = new HatInfo.VisualSet();
					// Same x values as the default, with y raised by 3. Example: Up goes from
					// (-3,13) to (-3,16), and Right from (-2,11) to (-2,14).
					xSaiyaChimneyOption.av2RenderOffsets = new Vector2[]{
						new Vector2( -3, 16 )
						, new Vector2( -2, 14 )
						, new Vector2( -2, 14 )
						, new Vector2( -3, 16 )
					};
					// Every slot of this alternate set is marked under-hair.
					xSaiyaChimneyOption.abUnderHair = new bool[] { true, true, true, true };
					// Loads from "Sprites/Equipment/Hats/Chimney/", the same assets the default
					// set receives after the switch.
					xSaiyaChimneyOption.atxTextures = new Texture2D[] {
						Content.Load<Texture2D>(sLocation+"Up")
						, Content.Load<Texture2D>(sLocation+"Right")
						, Content.Load<Texture2D>(sLocation+"Down")
						, Content.Load<Texture2D>(sLocation+"Left")
					};
				break;
				// No obstruction or hair flags are set. The x values differ widely per slot: Up 7,
				// Right 0, Down 6 and Left -2.
				case ItemCodex.ItemTypes._Hat_ArchersApple :
					xInfo.sResourceName = "ArchersApple";
					sLocation += "ArchersApple/";

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 7.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 0.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 6.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( -2.0f, 12.0f );

					// Add appends to the list. Because the HatInfo is new on each call, the list
					// holds this effect once unless the constructor already put entries in it.
					xInfo.lenSpecialEffects.Add( EquipmentInfo.SpecialEffect.Archery_10percent_damage );
					// CritDamage 10 is the only stat entry; there is no DEF.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.CritDamage ] = 10;

					// The third hat with a Saiya alternate.
					HatInfo.VisualSet xSaiyaAppleOption = xInfo.denxAlternateVisualSets[ ItemCodex.ItemTypes._Hairdo_Saiya ] = new HatInfo.VisualSet();
					// The y shift here is 4 rather than 3. Example: Up goes from (7,12) to (7,16),
					// and Right from (0,10) to (0,14).
					xSaiyaAppleOption.av2RenderOffsets = new Vector2[]{
						new Vector2( 7, 16 )
						, new Vector2( 0, 14 )
						, new Vector2( 6, 14 )
						, new Vector2( -2, 16 )
					};
					// As with the other Saiya alternates, all four slots are marked under-hair.
					xSaiyaAppleOption.abUnderHair = new bool[] { true, true, true, true };
					// The textures come from the "ArchersApple/" folder.
					xSaiyaAppleOption.atxTextures = new Texture2D[] {
						Content.Load<Texture2D>(sLocation+"Up")
						, Content.Load<Texture2D>(sLocation+"Right")
						, Content.Load<Texture2D>(sLocation+"Down")
						, Content.Load<Texture2D>(sLocation+"Left")
					};
				break;
				// Only bObstructsSides is set, so bObstructsTop keeps its constructed value. Four
				// stat entries are stored: DEF 8, MATK 15, ATK 15 and ASPD 5.
				case ItemCodex.ItemTypes._Hat_Crown:
					xInfo.sResourceName = "Crown";
					sLocation += "Crown/";

					xInfo.xDefaultSet.bObstructsSides = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 8.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 8.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 8;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MATK ] = 15;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ATK ] = 15;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ASPD ] = 5;
				break;
				// Along with the fish hat, one of only two cases that set bObstructsBottom; all
				// three obstruction flags are true here.
				case ItemCodex.ItemTypes._Hat_PopeHat:
					xInfo.sResourceName = "Pope";
					sLocation += "Pope/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;
					xInfo.xDefaultSet.bObstructsBottom = true;

					// Unlike most cases, no two slots share a value: Up (5,16), Right (8,12), Down
					// (6,14), Left (2,14).
					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 5.0f, 16.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 8.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 6.0f, 14.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 14.0f );

					// MATK 40 is its only stat entry.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MATK ] = 40;
				break;
				// The flags are written in the order bottom, sides, top. They are independent
				// fields, so the order has no effect.
				case ItemCodex.ItemTypes._Hat_Fish:
					xInfo.sResourceName = "Fish";
					sLocation += "Fish/";

					xInfo.xDefaultSet.bObstructsBottom = true;
					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 15.0f );
					// The Right slot's x of 17 is far from the other slots, which lie between 2
					// and 4.
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 17.0f, 13.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, 13.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 15.0f );

					// Two entries are stored: MAXHP 50 and DEF 5.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MAXHP ] = 50;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 5;
				break;
				// The Up/Left and Right/Down pairs match, at (3,7) and (4,5). DEF 14.
				case ItemCodex.ItemTypes._Hat_Eggshell:
					xInfo.sResourceName = "Eggshell";
					sLocation += "Eggshell/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 4.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 7.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 14;
				break;
				// The folder name contains a space. It is joined unchanged, giving paths such as
				// "Sprites/Equipment/Hats/Brawler Helmet/Up".
				case ItemCodex.ItemTypes._Hat_BrawlerHelmet:
					xInfo.sResourceName = "Brawler Helmet";
					sLocation += "Brawler Helmet/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 7.0f );

					// DEF 18 is the only stat entry.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 18;
				break;
				// The iron and leather caps share the hair flag and the offsets (2,6), (3,4),
				// (3,4), (2,6). They differ only in folder and DEF: 7 here and 1 for leather.
				case ItemCodex.ItemTypes._Hat_IronCap:
					xInfo.sResourceName = "Cap Iron";
					sLocation += "Cap Iron/";

					xInfo.bHideHair = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 2.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 3.0f, 4.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 3.0f, 4.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 6.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 7;
				break;
				// Same layout as the iron cap with a different folder. Its only stat is DEF 1.
				case ItemCodex.ItemTypes._Hat_LeatherCap:
					xInfo.sResourceName = "Cap Leather";
					sLocation += "Cap Leather/";

					xInfo.bHideHair = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 2.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 3.0f, 4.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 3.0f, 4.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 6.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 1;
				break;
				// Sets both bHideHair and bDoubleSlot. Its slots are all distinct, with Left at
				// (2,15) and Up at (2,14).
				case ItemCodex.ItemTypes._Hat_Phaseface:
					xInfo.sResourceName = "Phase Face";
					sLocation += "Phase Face/";

					xInfo.bHideHair = true;
					xInfo.bDoubleSlot = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 2.0f, 14.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 7.0f, 13.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 3.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 15.0f );

					// Two entries are stored: DEF 15 and CritDamage 15.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 15;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.CritDamage ] = 15;
				break;
				// MATK 18 is its only stat entry. The offsets have y 13 for Up and Left and 11 for
				// Right and Down.
				case ItemCodex.ItemTypes._Hat_WitchHat:
					xInfo.sResourceName = "Witch Hat";
					sLocation += "Witch Hat/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 7.0f, 13.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 7.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 8.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 6.0f, 13.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MATK ] = 18;
				break;
				// The folder and resource name are "Frostling Hood", not taken from the enum name.
				// The hat is double-slot and hides hair.
				case ItemCodex.ItemTypes._Hat_GoblinHat:
					xInfo.sResourceName = "Frostling Hood";
					sLocation += "Frostling Hood/";

					xInfo.bHideHair = true;
					xInfo.bDoubleSlot = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 2.0f, 4.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 3.0f, 2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 3.0f, 2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 4.0f );

					// DEF 30 is the only stat.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 30;
				break;
				// Sets no obstruction or hair flags. It marks only the Up slot as behind the
				// character.
				case ItemCodex.ItemTypes._Hat_Antlers:
					xInfo.sResourceName = "Antlers";
					sLocation += "Antlers/";

					xInfo.xDefaultSet.abBehindCharacter[0] = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 6.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 2.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 7.0f, 10.0f );
					// The Left slot's x is -4, while Up is 6 and Down is 7.
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( -4.0f, 12.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ATK ] = 20;
				break;
				// The three seasonal wizard hats load the "Down" asset into all four slots. The
				// checks after the switch then find nothing null, so each folder needs only a
				// "Down" texture.
				case ItemCodex.ItemTypes._Hat_SeasonMage_Winter:
					xInfo.sResourceName = "Wizard Winter";
					sLocation += "Wizard Winter/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					// The ContentManager returns the same loaded instance for the repeated name,
					// so the four slots hold one texture.
					xInfo.xDefaultSet.atxTextures[0] = Content.Load< Texture2D >( sLocation + "Down" );
					xInfo.xDefaultSet.atxTextures[1] = Content.Load< Texture2D >( sLocation + "Down" );
					xInfo.xDefaultSet.atxTextures[2] = Content.Load< Texture2D >( sLocation + "Down" );
					xInfo.xDefaultSet.atxTextures[3] = Content.Load< Texture2D >( sLocation + "Down" );

					// The offsets (4,11), (5,9), (5,9), (4,11) are shared by all three wizard
					// hats.
					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 9.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 9.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 4.0f, 11.0f );

					// MATK 40 is the only stat.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MATK ] = 40;
				break;
				// Same structure as the winter wizard, with the folder "Wizard Fall/".
				case ItemCodex.ItemTypes._Hat_SeasonMage_Autumn:
					xInfo.sResourceName = "Wizard Fall";
					sLocation += "Wizard Fall/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.atxTextures[0] = Content.Load< Texture2D >( sLocation + "Down" );
					xInfo.xDefaultSet.atxTextures[1] = Content.Load< Texture2D >( sLocation + "Down" );
					xInfo.xDefaultSet.atxTextures[2] = Content.Load< Texture2D >( sLocation + "Down" );
					xInfo.xDefaultSet.atxTextures[3] = Content.Load< Texture2D >( sLocation + "Down" );

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 9.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 9.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 4.0f, 11.0f );

					// Two entries are stored: MATK 15 and MAGDEF 20.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MATK ] = 15;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MAGDEF ] = 20;
				break;
				// Same structure again, with the folder "Wizard Summer/".
				case ItemCodex.ItemTypes._Hat_SeasonMage_Summer:
					xInfo.sResourceName = "Wizard Summer";
					sLocation += "Wizard Summer/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.atxTextures[0] = Content.Load< Texture2D >( sLocation + "Down" );
					xInfo.xDefaultSet.atxTextures[1] = Content.Load< Texture2D >( sLocation + "Down" );
					xInfo.xDefaultSet.atxTextures[2] = Content.Load< Texture2D >( sLocation + "Down" );
					xInfo.xDefaultSet.atxTextures[3] = Content.Load< Texture2D >( sLocation + "Down" );

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 9.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 9.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 4.0f, 11.0f );

					// Two entries are stored: MATK 25 and ASPD 30.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MATK ] = 25;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ASPD ] = 30;
				break;
				// The three seasonal knight hats share the flags and the offsets (4,6), (5,3),
				// (5,3), (3,5). They differ in folder and stats.
				case ItemCodex.ItemTypes._Hat_SeasonKnight_Winter:
					xInfo.sResourceName = "Knight Winter";
					sLocation += "Knight Winter/";

					xInfo.bDoubleSlot = true;
					xInfo.bHideHair = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 5.0f );

					// DEF 38 is its only stat entry.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 38;
				break;
				// Same layout, with the folder "Knight Fall/".
				case ItemCodex.ItemTypes._Hat_SeasonKnight_Autumn:
					xInfo.sResourceName = "Knight Fall";
					sLocation += "Knight Fall/";

					xInfo.bDoubleSlot = true;
					xInfo.bHideHair = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 5.0f );

					// Two entries are stored: DEF 20 and CritChance 12.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 20;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.CritChance ] = 12;
				break;
				// Same layout, with the folder "Knight Summer/".
				case ItemCodex.ItemTypes._Hat_SeasonKnight_Summer:
					xInfo.sResourceName = "Knight Summer";
					sLocation += "Knight Summer/";

					xInfo.bDoubleSlot = true;
					xInfo.bHideHair = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 5.0f );

					// Two entries are stored: DEF 20 and MAXHP 80.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 20;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MAXHP ] = 80;
				break;
				// Double-slot and hides hair, but adds no stat entries, so its dictionary keeps
				// only what the constructor put there.
				case ItemCodex.ItemTypes._Hat_HoodOfDarkness:
					xInfo.sResourceName = "Hood of Darkness";
					sLocation += "Hood of Darkness/";

					xInfo.bDoubleSlot = true;
					xInfo.bHideHair = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 2.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 7.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 3.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 5.0f );
				break;
				// Both slot and hair flags are set false explicitly, and both obstruction flags
				// true.
				case ItemCodex.ItemTypes._Hat_SantaHat:
					xInfo.sResourceName = "Santa Hat";
					sLocation += "Santa Hat/";

					xInfo.bDoubleSlot = false;
					xInfo.bHideHair = false;
					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 9.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 7.0f );

					// ASPD 20 and MAXHP 80; there is no DEF entry.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ASPD ] = 20;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MAXHP ] = 80;
				break;
				// Hides hair without taking a double slot.
				case ItemCodex.ItemTypes._Hat_Helmet:
					xInfo.sResourceName = "Helmet";
					sLocation += "Helmet/";

					xInfo.bDoubleSlot = false;
					xInfo.bHideHair = true;

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 1.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 3.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 3.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 1.0f, 5.0f );

					// DEF 15 is the only stat.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 15;
				break;
				// Two entries are stored: DEF 25 and CritDamage 13.
				case ItemCodex.ItemTypes._Hat_OrnateHelmet:
					xInfo.sResourceName = "Ornate Helm";
					sLocation += "Ornate Helm/";

					xInfo.bDoubleSlot = false;
					xInfo.bHideHair = false;

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 4.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 7.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 25;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.CritDamage ] = 13;
				break;
				// Two entries are stored: MATK 25 and DEF 15. The Right and Down slots differ only
				// in y, 7 against 6.
				case ItemCodex.ItemTypes._Hat_Mushroom:
					xInfo.sResourceName = "Mushroom Large";
					sLocation += "Mushroom Large/";

					xInfo.bDoubleSlot = false;
					xInfo.bHideHair = false;

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 6.0f, 8.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 7.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 7.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 5.0f, 9.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MATK ] = 25;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 15;
				break;
				// Obstruction flags are false, and no stats are set.
				case ItemCodex.ItemTypes._Hat_MushroomMulti:
					xInfo.sResourceName = "Mushroom Multi";
					sLocation += "Mushroom Multi/";

					xInfo.bDoubleSlot = false;
					xInfo.bHideHair = false;

					xInfo.xDefaultSet.bObstructsSides = false;
					xInfo.xDefaultSet.bObstructsTop = false;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 1.0f, 14.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 2.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 3.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 15.0f );
				break;
				// Two stat entries, MATK 1 and DEF 1. The obstruction flags are false.
				case ItemCodex.ItemTypes._Hat_Crystal:
					xInfo.sResourceName = "Crystal Single";
					sLocation += "Crystal Single/";

					xInfo.bDoubleSlot = false;
					xInfo.bHideHair = false;

					xInfo.xDefaultSet.bObstructsSides = false;
					xInfo.xDefaultSet.bObstructsTop = false;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 1.0f, 14.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 2.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 2.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( -1.0f, 14.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MATK ] = 1;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 1;
				break;
				// Its offsets are larger than most cases, reaching y 21 in the Left slot. DEF 20
				// is the only stat.
				case ItemCodex.ItemTypes._Hat_CrystalMulti:
					xInfo.sResourceName = "Crystal Multi";
					sLocation += "Crystal Multi/";

					xInfo.bDoubleSlot = false;
					xInfo.bHideHair = false;

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 11.0f, 19.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 12.0f, 19.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 11.0f, 18.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 8.0f, 21.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 20;
				break;
				// Stat values can be negative. DEF is stored as -15 next to ATK 30, and this
				// method does no clamping.
				case ItemCodex.ItemTypes._Hat_AnglerFish:
					xInfo.sResourceName = "Anglerfish";
					sLocation += "Anglerfish/";

					xInfo.bDoubleSlot = false;
					xInfo.bHideHair = false;

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 8.0f, 18.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 11.0f, 16.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 9.0f, 18.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 6.0f, 18.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ATK ] = 30;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = -15;
				break;
				// Double-slot and hides hair. Two entries are stored: DEF 40 and MAXHP 40.
				case ItemCodex.ItemTypes._Hat_StatueMask:
					xInfo.sResourceName = "Statue Mask";
					sLocation += "Statue Mask/";

					xInfo.bDoubleSlot = true;
					xInfo.bHideHair = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 8.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 9.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 9.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 5.0f, 9.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 40;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MAXHP ] = 40;
				break;
				// Two entries are stored: MAXHP 30 and MaxHPGain 15.
				case ItemCodex.ItemTypes._Hat_BananaHat:
					xInfo.sResourceName = "Banana Hat";
					sLocation += "Banana Hat/";

					xInfo.bDoubleSlot = false;
					xInfo.bHideHair = false;

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 5.0f, 14.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 7.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 7.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 5.0f, 13.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MAXHP ] = 30;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MaxHPGain ] = 15;
				break;
				// bObstructsTop is true while bObstructsSides is false.
				case ItemCodex.ItemTypes._Hat_SailorHat:
					xInfo.sResourceName = "Sailor Hat";
					sLocation += "Sailor Hat/";

					xInfo.bDoubleSlot = false;
					xInfo.bHideHair = false;

					xInfo.xDefaultSet.bObstructsSides = false;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 9.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 9.0f );

					// Three stat entries, DEF 5, CritChance 5 and MATK 10, plus the YoYo special
					// effect appended below.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 5;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.CritChance ] = 5;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MATK ] = 10;

					xInfo.lenSpecialEffects.Add( EquipmentInfo.SpecialEffect.YoYo_10percent_damage );
				break;

				// The last slime colour. It uses the same offsets as the others and the highest
				// DEF, 30.
				case ItemCodex.ItemTypes._Hat_SlimeHat_Orange:
					xInfo.sResourceName = "SlimehatOrange";
					sLocation += "SlimehatOrange/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 4.0f, 7.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 30;
				break;
				// Like the sailor hat, obstructs the top but not the sides. Two entries are
				// stored: DEF 15 and MaxHPGain 10.
				case ItemCodex.ItemTypes._Hat_Fez:
					xInfo.sResourceName = "Fez";
					sLocation += "Fez/";

					xInfo.xDefaultSet.bObstructsSides = false;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 13.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 1.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 1.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 0.0f, 13.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 15;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MaxHPGain ] = 10;
				break;
				// Adds the Bomb special effect alongside DEF 15.
				case ItemCodex.ItemTypes._Hat_BarrelHat:
					xInfo.sResourceName = "Barrel";
					sLocation += "Barrel/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 9.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 6.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 9.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 15;

					xInfo.lenSpecialEffects.Add( EquipmentInfo.SpecialEffect.Bomb_10percent_damage );
				break;
				// The Up slot's x of 11 and the Left slot's x of 2 are far apart. Two entries are
				// stored: CritChance 10 and CritDamage 10.
				case ItemCodex.ItemTypes._Hat_JesterHat:
					xInfo.sResourceName = "Jester Hat";
					sLocation += "Jester Hat/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 11.0f, 8.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 9.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 12.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 9.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.CritChance ] = 10;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.CritDamage ] = 10;
				break;
				// Loads from the "Kastrull/" folder, which is not taken from the enum name. The
				// Down slot's x is 15.
				case ItemCodex.ItemTypes._Hat_Pan:
					xInfo.sResourceName = "Kastrull";
					sLocation += "Kastrull/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 5.0f, 8.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 7.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 15.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 4.0f, 8.0f );

					// One stat entry, MaxHPGain 10, and one special effect, Clubs.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MaxHPGain ] = 10;
					xInfo.lenSpecialEffects.Add( EquipmentInfo.SpecialEffect.Clubs_10percent_damage );
				break;
				// Two entries are stored: ATK 30 and MATK 30.
				case ItemCodex.ItemTypes._Hat_Pyramid:
					xInfo.sResourceName = "Pyramid";
					sLocation += "Pyramid/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 6.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 8.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 7.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 5.0f, 12.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ATK ] = 30;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MATK ] = 30;
				break;
				// Double-slot and hides hair. DEF 55 is its only stat.
				case ItemCodex.ItemTypes._Hat_CrabHelm:
					xInfo.sResourceName = "CrabHelm";
					sLocation += "CrabHelm/";

					xInfo.bDoubleSlot = true;
					xInfo.bHideHair = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 6.0f, 9.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 7.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 7.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 5.0f, 7.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 55;
				break;
				// Two entries are stored: ATK 25 and CritDamage 4.
				case ItemCodex.ItemTypes._Hat_PirateHat:
					xInfo.sResourceName = "Pirate Hat";
					sLocation += "Pirate Hat/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 10.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 6.0f, 8.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 11.0f, 8.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 10.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ATK ] = 25;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.CritDamage ] = 4;
				break;
				// Obstruction flags are false. Two entries are stored: MaxHPGain 15 and CritDamage
				// 15.
				case ItemCodex.ItemTypes._Hat_RoboticEars:
					xInfo.sResourceName = "RobotEars";
					sLocation += "RobotEars/";

					xInfo.xDefaultSet.bObstructsSides = false;
					xInfo.xDefaultSet.bObstructsTop = false;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 2.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 3.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 3.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 7.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MaxHPGain ] = 15;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.CritDamage ] = 15;
				break;
				// Two item types share this case, so both produce identical HatInfo objects except
				// for enItemType, which was set from the argument before the switch.
				case ItemCodex.ItemTypes._Hat_Promo:
				case ItemCodex.ItemTypes._Hat_PromoLocked:
					xInfo.sResourceName = "Headphones";
					sLocation += "Headphones/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 5.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 4.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 6.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( -2.0f, 5.0f );

					// Two entries are stored: DEF 1 and MaxHPGain 2.
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.DEF ] = 1;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MaxHPGain ] = 2;
				break;
				// Two entries are stored: ASPD 30 and MaxHPGain 10.
				case ItemCodex.ItemTypes._Hat_ArenaHat:
					xInfo.sResourceName = "Arena Hat";
					sLocation += "Arena Hat/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 7.0f, 14.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 9.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 8.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 6.0f, 14.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ASPD ] = 30;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.MaxHPGain ] = 10;
				break;
				// Obstructs the top only. It stores ATK 20 and CritChance 10 and appends the
				// Thrust poison effect.
				case ItemCodex.ItemTypes._Hat_ThornMane:
					xInfo.sResourceName = "ThornWorm Hat";
					sLocation += "ThornWorm Hat/";

					xInfo.xDefaultSet.bObstructsSides = false;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( -2.0f, 15.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 9.0f, 13.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 0.0f, 13.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 5.0f, 15.0f );

					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.ATK ] = 20;
					xInfo.deniStatChanges[ EquipmentInfo.StatEnum.CritChance ] = 10;
					xInfo.lenSpecialEffects.Add( EquipmentInfo.SpecialEffect.Thrust_poison_chance);
				break;
				// The four side-bow colours share sResourceName "Sidebow" and each has its own
				// subfolder. Each marks only the Right slot as behind the character and sets no
				// stats.
				case ItemCodex.ItemTypes._Hat_SideBow_Blue:
					xInfo.sResourceName = "Sidebow";
					sLocation += "Sidebow/Blue/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 5.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 0.0f, 4.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( -3.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 1.0f, 4.0f );
					xInfo.xDefaultSet.abBehindCharacter[1] = true;
				break;
				// Differs from the other side-bow colours in the Left slot: its offset is (0,6)
				// instead of (1,4), and its texture is the folder's "Down" asset.
				case ItemCodex.ItemTypes._Hat_SideBow_Red:
					xInfo.sResourceName = "Sidebow";
					sLocation += "Sidebow/Red/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 5.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 0.0f, 4.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( -3.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 0.0f, 6.0f );
					// Because slot 3 is now non-null, the checks after the switch load only "Up",
					// "Right" and "Down" from "Sidebow/Red/".
					xInfo.xDefaultSet.atxTextures[3] = Content.Load< Texture2D >( sLocation + "Down" );
					xInfo.xDefaultSet.abBehindCharacter[1] = true;
				break;
				// Same offsets and flags as the blue side bow, with the folder "Sidebow/Purple/".
				case ItemCodex.ItemTypes._Hat_SideBow_Purple:
					xInfo.sResourceName = "Sidebow";
					sLocation += "Sidebow/Purple/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 5.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 0.0f, 4.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( -3.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 1.0f, 4.0f );
					xInfo.xDefaultSet.abBehindCharacter[1] = true;
				break;
				// Same again, with the folder "Sidebow/Green/".
				case ItemCodex.ItemTypes._Hat_SideBow_Green:
					xInfo.sResourceName = "Sidebow";
					sLocation += "Sidebow/Green/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 5.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 0.0f, 4.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( -3.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 1.0f, 4.0f );
					xInfo.xDefaultSet.abBehindCharacter[1] = true;
				break;
				// Double-slot and hides hair, with no stats.
				case ItemCodex.ItemTypes._Hat_Wormy:
					xInfo.sResourceName = "Wormy";
					sLocation += "Wormy/";

					xInfo.bDoubleSlot = true;
					xInfo.bHideHair = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 13.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 10.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 13.0f );
				break;
				// Double-slot and hides hair, with no stats. Its slots are all distinct.
				case ItemCodex.ItemTypes._Hat_PowerFlower:
					xInfo.sResourceName = "PowerFlower";
					sLocation += "PowerFlower/";

					xInfo.bDoubleSlot = true;
					xInfo.bHideHair = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 5.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 4.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 6.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 13.0f );
				break;
				// The seven headband colours share sResourceName "Headbands", the offsets (3,0),
				// (6,-2), (4,-2), (3,0) and bObstructsSides only. The numbered subfolder is the
				// only difference between them.
				case ItemCodex.ItemTypes._Hat_DojoHeadbelt_White:
					xInfo.sResourceName = "Headbands";
					sLocation += "Headbands/01 White/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;
					xInfo.xDefaultSet.bObstructsSides = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 6.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 0f );
				break;
				// Loads from "Headbands/02 Yellow/". The folder name contains a space and is used
				// unchanged.
				case ItemCodex.ItemTypes._Hat_DojoHeadbelt_Yellow:
					xInfo.sResourceName = "Headbands";
					sLocation += "Headbands/02 Yellow/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;
					xInfo.xDefaultSet.bObstructsSides = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 6.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 0f );
				break;
				// Loads from "Headbands/03 Blue/"; otherwise identical to the white headband.
				case ItemCodex.ItemTypes._Hat_DojoHeadbelt_Blue:
					xInfo.sResourceName = "Headbands";
					sLocation += "Headbands/03 Blue/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;
					xInfo.xDefaultSet.bObstructsSides = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 6.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 0f );
				break;
				// Loads from "Headbands/04 Purple/".
				case ItemCodex.ItemTypes._Hat_DojoHeadbelt_Purple:
					xInfo.sResourceName = "Headbands";
					sLocation += "Headbands/04 Purple/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;
					xInfo.xDefaultSet.bObstructsSides = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 6.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 0f );
				break;
				// Loads from "Headbands/05 Brown/".
				case ItemCodex.ItemTypes._Hat_DojoHeadbelt_Brown:
					xInfo.sResourceName = "Headbands";
					sLocation += "Headbands/05 Brown/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;
					xInfo.xDefaultSet.bObstructsSides = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 6.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 0f );
				break;
				// Loads from "Headbands/06 Black/".
				case ItemCodex.ItemTypes._Hat_DojoHeadbelt_Black:
					xInfo.sResourceName = "Headbands";
					sLocation += "Headbands/06 Black/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;
					xInfo.xDefaultSet.bObstructsSides = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 6.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 0f );
				break;
				// Loads from "Headbands/07 Red/", the last of the seven headbands.
				case ItemCodex.ItemTypes._Hat_DojoHeadbelt_Red:
					xInfo.sResourceName = "Headbands";
					sLocation += "Headbands/07 Red/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;
					xInfo.xDefaultSet.bObstructsSides = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 6.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, -2.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 0f );
				break;
				// The two wing variants share offsets and flags. They mark only the Down slot
				// (index 2) as under-hair, and the Left slot's x is -8.
				case ItemCodex.ItemTypes._Hat_FaeWings_Autumn:
					xInfo.sResourceName = "Fae Wings";
					sLocation += "Fae Wings/Autumn/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.abUnderHair[2] = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 8.0f, 8.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 7.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 9.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( -8.0f, 8.0f );
				break;
				// Same as the autumn wings, with the folder "Fae Wings/Winter/".
				case ItemCodex.ItemTypes._Hat_FaeWings_Winter:
					xInfo.sResourceName = "Fae Wings";
					sLocation += "Fae Wings/Winter/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.abUnderHair[2] = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 8.0f, 8.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 7.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 9.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( -8.0f, 8.0f );
				break;
				// Both obstruction flags are true and there are no stats. All four slots hold
				// distinct offsets.
				case ItemCodex.ItemTypes._Hat_FancyHat:
					xInfo.sResourceName = "FancyHat";
					sLocation += "FancyHat/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 8.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 6.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 7.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 5.0f, 9.0f );
				break;
				// Loads from "Headscarf/", which is not taken from the enum name. Only
				// bObstructsSides is set.
				case ItemCodex.ItemTypes._Hat_BigBandana:
					xInfo.sResourceName = "Headscarf";
					sLocation += "Headscarf/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;

					xInfo.xDefaultSet.bObstructsSides = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 6.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 4.0f, 0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 3.0f, 1.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 1.0f );
				break;
				// Sets no obstruction flags. The Left slot's x is -2.
				case ItemCodex.ItemTypes._Hat_Earmuffs:
					xInfo.sResourceName = "Earmuffs";
					sLocation += "Earmuffs/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 2.0f, 4.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( -2.0f, 6.0f );
				break;
				// Uses the same offsets as the wizard hats, (4,11), (5,9), (5,9), (4,11), and sets
				// no stats.
				case ItemCodex.ItemTypes._Hat_RedSlimeKingHat:
					xInfo.sResourceName = "SlimehatRedGiga";
					sLocation += "SlimehatRedGiga/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 9.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 9.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 4.0f, 11.0f );
				break;
				// Double-slot and hides hair, with no stats. The Left slot's x of 8 is the largest
				// of its four.
				case ItemCodex.ItemTypes._Hat_BoarHat:
					xInfo.sResourceName = "Boar";
					sLocation += "Boar/";

					xInfo.bHideHair = true;
					xInfo.bDoubleSlot = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 4.0f, 4.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 4.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 8.0f, 5.0f );
				break;
				// Double-slot and hides hair, with no stats.
				case ItemCodex.ItemTypes._Hat_PeckoHat:
					xInfo.sResourceName = "Pecko";
					sLocation += "Pecko/";

					xInfo.bHideHair = true;
					xInfo.bDoubleSlot = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 2.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 3.0f, 8.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 8.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 6.0f, 10.0f );
				break;
				// Obstructs both sides and top, with no stats.
				case ItemCodex.ItemTypes._Hat_SnowbaccaHat:
					xInfo.sResourceName = "Snowbacca";
					sLocation += "Snowbacca/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 4.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 6.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 5.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 4.0f, 8.0f );
				break;
				// Double-slot and hides hair, with no stats.
				case ItemCodex.ItemTypes._Hat_Paperbag:
					xInfo.sResourceName = "Paperbag";
					sLocation += "Paperbag/";

					xInfo.bHideHair = true;
					xInfo.bDoubleSlot = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 2.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 4.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 3.0f, 3.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 5.0f );
				break;
				// Neither double-slot nor hair-hiding. Right is the only slot with a negative x,
				// -2.
				case ItemCodex.ItemTypes._Hat_CatEars:
					xInfo.sResourceName = "Cat Ears";
					sLocation += "Cat Ears/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 8.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( -2.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, 6.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 3.0f, 8.0f );
				break;
				// Loads from the "Rabbit Ears/" folder. The Right slot's x is -5.
				case ItemCodex.ItemTypes._Hat_BunnyEars:
					xInfo.sResourceName = "Rabbit Ears";
					sLocation += "Rabbit Ears/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 13.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( -5.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, 11.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 1.0f, 13.0f );
				break;
				// Obstructs both sides and top, with no stats.
				case ItemCodex.ItemTypes._Hat_ChefHat:
					xInfo.sResourceName = "Chef Hat";
					sLocation += "Chef Hat/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 5.0f, 14.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 8.0f, 13.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 6.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 15.0f );
				break;
				// Obstructs both sides and top, with no stats.
				case ItemCodex.ItemTypes._Hat_Turban:
					xInfo.sResourceName = "Turban";
					sLocation += "Turban/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 3.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 6.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 4.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 7.0f );
				break;
				// Obstructs both sides and top, with no stats. All four slots are distinct.
				case ItemCodex.ItemTypes._Hat_Beret:
					xInfo.sResourceName = "Beret";
					sLocation += "Beret/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 2.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 4.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 6.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 4.0f, 6.0f );
				break;
				// Loads from the "Cap Horned/" folder, with no stats.
				case ItemCodex.ItemTypes._Hat_HornedCap:
					xInfo.sResourceName = "Cap Horned";
					sLocation += "Cap Horned/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 8.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 3.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 9.0f, 5.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 7.0f );
				break;
				// Loads from the "Valkyrie/" folder, with no stats.
				case ItemCodex.ItemTypes._Hat_ValkyrieHat_Neutral:
					xInfo.sResourceName = "Valkyrie";
					sLocation += "Valkyrie/";

					xInfo.xDefaultSet.bObstructsSides = true;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( 7.0f, 9.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 5.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( 8.0f, 7.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( 2.0f, 9.0f );
				break;
				// The three party hats share the offsets (-2,12), (0,10), (-1,10), (-3,12) and
				// obstruct the top only. Their sResourceName contains a slash and matches the
				// subfolder without the trailing slash.
				case ItemCodex.ItemTypes._Hat_Partyhat_Blue:
					xInfo.sResourceName = "Party Hats/Blue";
					sLocation += "Party Hats/Blue/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;

					xInfo.xDefaultSet.bObstructsSides = false;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( -2.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 0.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( -1.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( -3.0f, 12.0f );
				break;
				// Same as the blue party hat, with the folder "Party Hats/Red/".
				case ItemCodex.ItemTypes._Hat_Partyhat_Red:
					xInfo.sResourceName = "Party Hats/Red";
					sLocation += "Party Hats/Red/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;

					xInfo.xDefaultSet.bObstructsSides = false;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( -2.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 0.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( -1.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( -3.0f, 12.0f );
				break;
				// Same as the blue party hat, with the folder "Party Hats/Green/".
				case ItemCodex.ItemTypes._Hat_Partyhat_Green:
					xInfo.sResourceName = "Party Hats/Green";
					sLocation += "Party Hats/Green/";

					xInfo.bHideHair = false;
					xInfo.bDoubleSlot = false;

					xInfo.xDefaultSet.bObstructsSides = false;
					xInfo.xDefaultSet.bObstructsTop = true;

					xInfo.xDefaultSet.av2RenderOffsets[0] = new Vector2( -2.0f, 12.0f );
					xInfo.xDefaultSet.av2RenderOffsets[1] = new Vector2( 0.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[2] = new Vector2( -1.0f, 10.0f );
					xInfo.xDefaultSet.av2RenderOffsets[3] = new Vector2( -3.0f, 12.0f );
				break;

				// Any item type without a case, hat or not, ends here. The HatInfo built before
				// the switch is dropped before any texture is loaded.
				default:
					return null;
			}


			// Fills only the default-set slots a case left empty. Example: the Halo case loads all
			// four here, the rosettes and wizard hats none, and the red side bow three.
			if( xInfo.xDefaultSet.atxTextures[0] == null )
				xInfo.xDefaultSet.atxTextures[0] = Content.Load< Texture2D >( sLocation + "Up" );

			// Slot 1 receives the folder's "Right" asset unless the case already set it, as the
			// rosettes do with their "_right" texture.
			if( xInfo.xDefaultSet.atxTextures[1] == null )
				xInfo.xDefaultSet.atxTextures[1] = Content.Load< Texture2D >( sLocation + "Right" );

			// Slot 2 receives "Down". The rosettes and wizard hats filled it inside their cases,
			// so it is skipped for them.
			if( xInfo.xDefaultSet.atxTextures[2] == null )
				xInfo.xDefaultSet.atxTextures[2] = Content.Load< Texture2D >( sLocation + "Down" );

			// Slot 3 receives "Left" unless it is already set, as for the red side bow, which used
			// its "Down" asset there.
			if( xInfo.xDefaultSet.atxTextures[3] == null )
				xInfo.xDefaultSet.atxTextures[3] = Content.Load< Texture2D >( sLocation + "Left" );

			// At this point all four default texture slots are non-null. Alternate sets are
			// returned as their cases built them and are not passed through these checks.
			return xInfo;
		}
	}
}
