/*
 * Builds and returns the LevelBlueprint for the first village's storage cave: a single 640 by 360
 * room whose world origin sits at x 16400. Zone metadata, bounds, one exit field and a spawn point
 * are set first. Then the shared static Loader fields (lxCurrentSC, afCurrentHeightLayers,
 * v2CurrentColliderOffset) are filled before any AddAdvancedCollider call, so that order must be
 * kept. Placed objects go into separate static and dynamic lists, which are attached to the
 * blueprint only at the end.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;
using System.Collections.Generic;

namespace LevelLoading
{
    public partial class Loader
    {
		public static LevelBlueprint GetZone_FirstVillage_Cave()
		{
			// Clears the shared static height layers before anything else, so no values from an
			// earlier call remain while this zone is being built. This zone's own layers replace
			// them once its array is ready below.
			afCurrentHeightLayers = null;
			LevelBlueprint bp = new LevelBlueprint();
			List<LevelBlueprint.LevelObjectBlueprint> lxstaticobjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<LevelBlueprint.LevelObjectBlueprint> lxdynamicobjects = new List<LevelBlueprint.LevelObjectBlueprint>();
			List<Collider> lxcolliders = new List<Collider>();
			// lxCurrentSC and bp.lxInvisibleWalls end up as the same list object. Any collider
			// added through either reference therefore lands in the returned blueprint.
			lxCurrentSC = lxcolliders;
					bp.enZone = Level.ZoneEnum.FirstVillage_Cave;
			bp.sDialogueFiles="PillarMountains";
			bp.enRegion = Level.WorldRegion.PillarMountains;
			bp.sMenuBackground="bg01_mountainvillage";
			bp.sDefaultMusic="Startington";

					bp.lxBackgroundSprites = new List<LevelBlueprint.BackgroundSpriteBP>();
					
					// The background is drawn at 16400,0, the same top-left corner as the level
					// bounds.
					bp.lxBackgroundSprites.Add(new LevelBlueprint.BackgroundSpriteBP("Bkg/StartVillage/Storagecave/storagecave",new Vector2(16400,0)));
									bp.lxInvisibleWalls = lxcolliders;
			// The bounds span x 16400 to 17040 and y 0 to 360. The single partition below covers
			// the same rectangle, so the whole room gets cave reverb.
			bp.recLevelBounds = new Rectangle(16400,0,640,360);
			bp.lxLevelPartitions.Add(new Level.LevelPartition(new Rectangle(16400,0,640,360),true,Level.LevelPartition.ReverbSetting.Cave));
			// This is the exit to FirstVillage_Outside. The first rectangle covers x 16681 to
			// 16737 and y 348 to 360, the bottom 12 pixels of the room. The second covers y 328 to
			// 358 over the same width.
			bp.lxZoningFields.Add(new Level.ZoningField(new Rectangle(16681,348,56,12),new Rectangle(16681,328,56,30),Level.ZoneEnum.FirstVillage_Outside,2));
			// Both spawn arrays hold one entry, so index 0 below is the only spawn.
			bp.av2SpawnPoint  = new Vector2[1];
			bp.aiSpawnColliderLayer  = new int[1];
			int [] intlayers = {0,40};
			bp.aiLayerDefaultHeight = intlayers;
					// Copies the integer heights {0, 40} into a float array {0f, 40f} for the
					// shared static field, while the blueprint keeps the integer array.
					float [] afclayers = new float[intlayers.Length];
					for (int i=0;i<intlayers.Length;i++)
			afclayers[i] = intlayers[i];
			afCurrentHeightLayers = afclayers;
			// The collider rectangles below use x values from 0 to 640, relative to the room,
			// while object and spawn positions are absolute. This field records the room origin
			// 16400,0 that relates the two.
			v2CurrentColliderOffset = new Vector2(16400,0);
			
			// The spawn point resolves to 16708,318, in absolute coordinates like the objects.
			bp.av2SpawnPoint[0] = new Vector2(16400,0)+new Vector2(308,318);
			// Layer 1 is the same layer that every collider below is registered on.
			bp.aiSpawnColliderLayer[0] = 1;
			
					// Sixteen shapes are added, all on layer 1 with the same two flags: plain
					// boxes, then rotated boxes, then two circular shells. The first two floor
					// boxes leave an opening from relative x 279 to 341. The exit field sits
					// there: 16681 minus 16400 is 281, and its width of 56 ends it at 337. The
					// thin box at x 264 to 369, y 355 to 360 runs along the very bottom edge under
					// that opening.
					AddAdvancedCollider(new BoxCollider(new Rectangle(0,331,279,29)),1,false,true);
			AddAdvancedCollider(new BoxCollider(new Rectangle(341,331,299,29)),1,false,true);
			AddAdvancedCollider(new BoxCollider(new Rectangle(264,355,105,5)),1,false,true);
			AddAdvancedCollider(new BoxCollider(new Rectangle(109,252,46,84)),1,false,true);
			AddAdvancedCollider(new BoxCollider(new Rectangle(94,185,38,77)),1,false,true);
			AddAdvancedCollider(new BoxCollider(new Rectangle(121,176,66,60)),1,false,true);
			AddAdvancedCollider(new BoxCollider(new Rectangle(173,149,32,64)),1,false,true);
			AddAdvancedCollider(new BoxCollider(new Rectangle(418,136,41,29)),1,false,true);
			AddAdvancedCollider(new BoxCollider(new Rectangle(492,194,63,149)),1,false,true);
			// The rotated boxes tilt by -45, -42, -16, 11 and 45 degrees. MathHelper.ToRadians
			// converts each angle before it is passed to BoxCollider.
			AddAdvancedCollider(new BoxCollider(new Rectangle(141,296,33,62),MathHelper.ToRadians(-45)),1,false,true);
			AddAdvancedCollider(new BoxCollider(new Rectangle(172,194,31,35),MathHelper.ToRadians(-42)),1,false,true);
			AddAdvancedCollider(new BoxCollider(new Rectangle(169,121,156,50),MathHelper.ToRadians(-16)),1,false,true);
			AddAdvancedCollider(new BoxCollider(new Rectangle(276,115,152,54),MathHelper.ToRadians(11)),1,false,true);
			AddAdvancedCollider(new BoxCollider(new Rectangle(452,258,51,118),MathHelper.ToRadians(45)),1,false,true);
			// The shells are centred at 466,162 with radius 31 and at 477,184 with radius 25, in
			// room-relative coordinates like the boxes.
			AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(466,162),31),1,false,true);
			AddAdvancedCollider(SphereCollider.CreateShell(new Vector2(477,184),25),1,false,true);
			// Fifteen static objects follow, each at an absolute position with the flag true. Some
			// kinds repeat at different points: ScrollPile01 three times, Bordsdeko_Scroll01 twice
			// and WoodenChairDown twice.
			lxstaticobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._UniqueShit_FirstVillage_Storage_Skitnere,new Vector2(16508,354),true));
			lxstaticobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Pall,new Vector2(16572,280),true));
			lxstaticobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Misc_ScrollPile01,new Vector2(16599,265),true));
			lxstaticobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_Scroll01,new Vector2(16618,264),true));
			lxstaticobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_Bench01,new Vector2(16638,227),true));
			lxstaticobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairRight,new Vector2(16646,208),true));
			lxstaticobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Misc_ScrollPile01,new Vector2(16671,201),true));
			lxstaticobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Misc_ScrollPile01,new Vector2(16667,193),true));
			lxstaticobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_Bordsdeko_Scroll01,new Vector2(16656,176),true));
			lxstaticobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_TDD_Chess,new Vector2(16758,204),true));
			lxstaticobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairDown,new Vector2(16783,234),true));
			lxstaticobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_SitStuff_WoodenChairDown,new Vector2(16804,240),true));
			lxstaticobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_TDD_Workdesk_small,new Vector2(16792,248),true));
			lxstaticobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Indoors_TDD_Drawer_small,new Vector2(16764,178),true));
			lxstaticobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Cave_Sign,new Vector2(16711,264),true));
			// Twenty-seven dynamic objects follow: seven crates, ten barrels and ten jars. They
			// are kept in a list of their own and end up in lxDynamicLevelObjects, not with the
			// static ones.
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate,new Vector2(16611,242),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate,new Vector2(16710,165),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate,new Vector2(16722,185),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate,new Vector2(16745,189),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate,new Vector2(16729,198),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate,new Vector2(16790,203),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Crate,new Vector2(16799,180),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel,new Vector2(16572,261),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel,new Vector2(16575,244),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel,new Vector2(16622,214),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel,new Vector2(16635,188),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel,new Vector2(16700,176),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel,new Vector2(16710,222),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel,new Vector2(16811,298),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel,new Vector2(16848,237),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel,new Vector2(16834,221),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Barrel,new Vector2(16858,222),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar,new Vector2(16591,294),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar,new Vector2(16614,305),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar,new Vector2(16638,298),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar,new Vector2(16752,291),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar,new Vector2(16757,270),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar,new Vector2(16823,237),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar,new Vector2(16789,224),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar,new Vector2(16830,191),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar,new Vector2(16736,225),true));
			lxdynamicobjects.Add(new LevelBlueprint.LevelObjectBlueprint(LevelBlueprint.StaticObject._Dynamic_Jar,new Vector2(16614,190),true));
			// Both object lists are attached only after they are filled. The collider list was
			// attached earlier and filled through the shared reference.
			bp.lxStaticLevelObjects = lxstaticobjects;
			bp.lxDynamicLevelObjects = lxdynamicobjects;
					
			return bp;
		}
    }
}
