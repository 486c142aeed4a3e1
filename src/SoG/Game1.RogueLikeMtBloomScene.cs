/*
 * Builds the Mt Bloom rogue-like scene for the session's current room. It loads a background, wall
 * and door props, static colliders, zoning fields toward neighbouring rooms, and the objects of
 * whichever encounter the room holds. Control goes through three steps. Two phasing challenge
 * rooms first get a shared door layout. Then a boss encounter, one of those two challenges, or the
 * plain-room layout picked by iVariant 0–11 fills in the rest. Plain rooms also get seeded corner
 * sprite files, a stencil handed to the shadow layer, and a wall set grouped by room shape. All
 * results are written into shared game state: the level's zoning fields and scene triggers, the
 * collision, render, effect and entity masters, and the room's spawn rectangle and bounds.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG {
    public partial class Game1 : Microsoft.Xna.Framework.Game {
		/// <summary>
		/// iVariant is read only on the plain-room path, where neither a boss nor one of the two
		/// phasing challenges applies. Values 0–11 each pick a background. A negative value matches
		/// no background branch, yet still passes the iVariant &lt;= 1 test below and gets the
		/// large wall set. A value above 11 gets no background, stencil or walls at all.
		/// </summary>
		public void _RogueLike_SetupMtBloomScene(int iVariant)
		{
			// looot of variables incoming
			#region Variable Inits
			RogueLikeMode.Room xRoom = xGameSessionData.xRogueLikeSession.xCurrentRoom;
			RogueLikeMode.Floor xFloor = xGameSessionData.xRogueLikeSession.xCurrentFloor;
			// Receives the out value of every sprite file load. Each call overwrites it, and
			// nothing below reads it.
			int iTemp;

			// Prefix for most assets here. The boss flower arena and the phasing challenge decor
			// load from the Zone015_MountBloom folders instead.
			string szDecorationDir = "Bkg/ZoneX_RogueLike/MtBloom/";
			// Seeded from the room, so the same iRandSeed gives the same sequence of corner sprite
			// picks. The draws are consumed strictly in call order. Reordering, adding or skipping
			// a Next call shifts which file every later corner gets.
			Random xRandom = new Random(xRoom.iRandSeed);

			// Sets the shared static ID pool to 10000 before this method adds any dynamic
			// environment objects.
			DynamicEnvironment.iIDPool = 10000;
			#endregion

			// Both phasing challenge rooms take this door layout, which sits lower in the map (y
			// roughly 540–720) than the plain-room layouts. It runs before the boss check and does
			// not stop the later challenge branches, which add the room contents on top. These
			// rooms never set recSpawnRectangle or recBounds here.
			if (xRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival02_SurviveInTheElectricBarrel
				|| xRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomOpenChest01_SpinBarrels)
            {
                // The third and fourth arguments are passed as in every other prop load in this
                // method: an origin vector and a float. The float varies per prop, for example 148
                // here and 300 on side anti-door props.
                _LoadObject_LoadArbitraryStatic(szDecorationDir + "BotWall_Small", new Vector2(0, 611), new Vector2(0, 0), 148f);

                // Throughout this method the trailing number of a ZoningField pairs with one
                // direction: 0 Transfer, 1 south, 2 west, 3 north, 4 east. New fields should keep
                // that pairing.
                if (xRoom.xEast != null) //Joining Room
                {
                    xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(462, 585, 9, 63), Level.ZoneEnum.RogueLike_ZoneEast, 4));
                }
                else //Barricaded Room
                {
                    // Unlike the plain-room layouts, where a closed east side gets only a prop,
                    // this layout adds a blocking collider as well as the AntiDoorRight prop.
                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(450, 561, 98, 127));
                    _LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorRight", new Vector2(454, 543), new Vector2(0, 0), 300f);
                }

                // The south opening is a thin strip (Rectangle 287,715,62,7, covering y 715–721)
                // at the lower edge of the room.
                if (xRoom.xSouth != null) //Joining Room
                {
                    xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(287, 715, 62, 7), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
                }
                else //Barricaded Room
                {
                    // A closed south side here gets both a collider and the AntiDoorDown prop, the
                    // same pattern the plain layouts use for south.
                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(261, 713, 127, 34));
                    _LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorDown", new Vector2(266, 696), new Vector2(0, 0), 120f);
                }

                // The west field here is much taller than the other openings (118 high, y
                // 555–672).
                if (xRoom.xWest != null) //Joining Room
                {
                    xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(121, 555, 64, 118), Level.ZoneEnum.RogueLike_ZoneWest, 2));
                }
                else //Barricaded Room
                {
                    // A closed west side here gets both a collider and the AntiDoorLeft prop.
                    xCollisionMaster.RegisterStaticCollider(new BoxCollider(52, 558, 47, 94));
                    _LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorLeft", new Vector2(84, 547), new Vector2(0, 0), 300f);
                }
            }

			// Boss encounters take priority over challenge rooms in this else-if chain. A room
			// with a boss never reaches the challenge or plain-room code, so the crate loot
			// clearing and the spawn and bounds assignment below are skipped for it.
			if (xRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.BlackFerrets)
			{
				//Bkg Image
				StaticRenderComponent xTemp = new StaticRenderComponent(xLevelMaster.contRegionContent.Load<Texture2D>(szDecorationDir + "Bkg_FerretRoom"), new TransformComponent(Vector2.Zero));
				// A zero offset draws the background from the world origin. Every background load
				// in this method follows the same construct, zero the offset,
				// register-below-sorted order.
				xTemp.v2Offset = Vector2.Zero;
				xRenderMaster.RegisterBelowSorted(xTemp);

				// Boss rooms leave north through a RogueLike_Transfer field with index 0 rather
				// than ZoneNorth. Only the south field leads back to a neighbour, and both fields
				// are added regardless of xNorth or xSouth.
				xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(375, 105, 29, 9), Level.ZoneEnum.RogueLike_Transfer, 0));	//north
				xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(361, 238, 52, 12), Level.ZoneEnum.RogueLike_ZoneSouth, 1));	//south

				// Rock props all use a fixed origin per rock type: (6,12) for RockA, (6,7) for
				// RockB, (5,8) for RockC. A 0 float is used for each.
				_LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockA", new Vector2(222, 162), new Vector2(6, 12), 0f);
				StaticEnvironment xLoaded;
				// The returned StaticEnvironment is kept only when the prop must be mirrored. Its
				// render component's sprite effect is changed right after loading.
				xLoaded = _LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockA", new Vector2(341, 238), new Vector2(6, 12), 0f);
				xLoaded.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
				_LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockA", new Vector2(430, 238), new Vector2(6, 12), 0f);
				_LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockA", new Vector2(551, 216), new Vector2(6, 12), 0f);
				_LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockA", new Vector2(551, 216), new Vector2(6, 12), 0f);

				_LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockB", new Vector2(222, 187), new Vector2(6, 7), 0f);
				_LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockB", new Vector2(228, 240), new Vector2(6, 7), 0f);
				_LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockB", new Vector2(298, 240), new Vector2(6, 7), 0f);
				_LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockB", new Vector2(472, 238), new Vector2(6, 7), 0f);
				_LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockB", new Vector2(544, 238), new Vector2(6, 7), 0f);
				_LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockB", new Vector2(550, 163), new Vector2(6, 7), 0f);
				_LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockB", new Vector2(550, 163), new Vector2(6, 7), 0f);
				xLoaded = _LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockB", new Vector2(457, 130), new Vector2(6, 7), 0f);
				xLoaded.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;

				_LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockC", new Vector2(220, 213), new Vector2(5, 8), 0f);
				_LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockC", new Vector2(261, 240), new Vector2(5, 8), 0f);
				xLoaded = _LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockC", new Vector2(514, 239), new Vector2(5, 8), 0f);
				xLoaded.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
				_LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockC", new Vector2(549, 189), new Vector2(5, 8), 0f);
				_LoadObject_LoadArbitraryStatic(szDecorationDir + "FerretRoom_RockC", new Vector2(346, 130), new Vector2(5, 8), 0f);



				// One variable is reused for each animated effect. Each effect is created with
				// SubRenderLayer.Unregistered and WorldRegion.NotLoaded and then handed to the
				// effect master.
				SortedAnimated xTestlol;
				//Below sorted background shit
				xTestlol = new SortedAnimated(new Vector2(160, 113), SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BlackFerretsWater_Left, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
				// Water pieces at y 113, left at x 160 and right at x 420.
				_EffectMaster_AddEffect(xTestlol);

				xTestlol = new SortedAnimated(new Vector2(420, 113), SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BlackFerretsWater_Right, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
				_EffectMaster_AddEffect(xTestlol);

				// Six solo waterfalls follow along y 65, at x 197, 304, 333, 422, 452 and 556.
				xTestlol = new SortedAnimated(new Vector2(197, 65), SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_WaterfallSolo, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
				_EffectMaster_AddEffect(xTestlol);

				xTestlol = new SortedAnimated(new Vector2(304, 65), SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_WaterfallSolo, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
				_EffectMaster_AddEffect(xTestlol);

				xTestlol = new SortedAnimated(new Vector2(333, 65), SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_WaterfallSolo, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
				_EffectMaster_AddEffect(xTestlol);

				xTestlol = new SortedAnimated(new Vector2(422, 65), SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_WaterfallSolo, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
				_EffectMaster_AddEffect(xTestlol);

				xTestlol = new SortedAnimated(new Vector2(452, 65), SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_WaterfallSolo, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
				_EffectMaster_AddEffect(xTestlol);

				xTestlol = new SortedAnimated(new Vector2(556, 65), SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_WaterfallSolo, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded);
				_EffectMaster_AddEffect(xTestlol);

				// Pins the camera to (389, 188) for this room. The second argument -1 is passed as
				// is.
				xCamera.OverrideViewPort(new Vector2(389, 188), -1);


			}
			else if (xRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.PowerFlower)
			{
				// The arena background is loaded from the Zone015_MountBloom folder, not from
				// szDecorationDir.
				StaticRenderComponent xTemp = new StaticRenderComponent(
					xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/FlowerChallenge"), new TransformComponent(Vector2.Zero));
				xTemp.v2Offset = Vector2.Zero;
				xRenderMaster.RegisterBelowSorted(xTemp);

				StaticEnvironment xEnvTemp;
				// The darkened wall overlay sits at (82, 539) with a float of 1000. Its render
				// component is then explicitly registered with the sorted render list.
				xEnvTemp = _LoadObject_LoadArbitraryStatic("Bkg/Zone015_MountBloom/Walls/FlowerChallenge_darklol", new Vector2(82, 539), new Vector2(0, 0), 1000);
				xRenderMaster.RegisterSortedRenderComponent(xEnvTemp.xRenderComponent);

				// The box and the two radius-10 spheres at x 274 and 365 line the south exit. The
				// south zoning field spans x 277–357 and y 615–622, and the spheres sit just
				// outside its left and right ends at y 624.
				xCollisionMaster.RegisterStaticCollider(new BoxCollider(240, 623, 160, 33));
				xCollisionMaster.RegisterStaticCollider(new SphereCollider(10, new Vector2(274, 624), 1000, null));
				xCollisionMaster.RegisterStaticCollider(new SphereCollider(10, new Vector2(365, 624), 1000, null));

				// North uses the Transfer field with index 0, as in the ferret room.
				xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(306, 413, 26, 8), Level.ZoneEnum.RogueLike_Transfer, 0));	//north
				xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(277, 615, 81, 8), Level.ZoneEnum.RogueLike_ZoneSouth, 1));	//south

				StaticRenderComponent xZoneWalls;
				// The stencil is loaded as a static prop only to get its render component.
				xZoneWalls = _LoadObject_LoadArbitraryStatic(szDecorationDir + "Bkg_PowerFlower_Stencil", new Vector2(150,411), Vector2.Zero, 0).xRenderComponent;
				// Taking the stencil out of the render master's normal drawing leaves it
				// referenced only by the shadow layer control built next.
				xRenderMaster.UnregisterRenderComponenent(xZoneWalls);
				// The control is sized to the current level bounds' width and height and replaces
				// whatever control the render master held before. The same three-step load,
				// unregister, assign pattern appears in every plain-room variant below.
				xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xZoneWalls);
			}
			else if (xRoom.enBossEncounter == RogueLikeMode.Room.BossEncounters.QueenBee)
			{
				StaticRenderComponent xTemp = new StaticRenderComponent(
					xLevelMaster.contRegionContent.Load<Texture2D>("Bkg/Zone015_MountBloom/FlowerChallenge"), new TransformComponent(Vector2.Zero));
				xTemp.v2Offset = Vector2.Zero;
				xRenderMaster.RegisterBelowSorted(xTemp);

				StaticEnvironment xEnvTemp;
				xEnvTemp = _LoadObject_LoadArbitraryStatic("Bkg/Zone015_MountBloom/Walls/FlowerChallenge_darklol", new Vector2(82, 539), new Vector2(0, 0), 1000);
				xRenderMaster.RegisterSortedRenderComponent(xEnvTemp.xRenderComponent);

				xCollisionMaster.RegisterStaticCollider(new BoxCollider(240, 623, 160, 33));
				xCollisionMaster.RegisterStaticCollider(new SphereCollider(10, new Vector2(274, 624), 1000, null));
				xCollisionMaster.RegisterStaticCollider(new SphereCollider(10, new Vector2(365, 624), 1000, null));

				xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(306, 413, 26, 8), Level.ZoneEnum.RogueLike_Transfer, 0));	//north
				xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(277, 615, 81, 8), Level.ZoneEnum.RogueLike_ZoneSouth, 1));	//south

				StaticRenderComponent xZoneWalls;
				xZoneWalls = _LoadObject_LoadArbitraryStatic(szDecorationDir + "Bkg_PowerFlower_Stencil", new Vector2(150, 411), Vector2.Zero, 0).xRenderComponent;
				xRenderMaster.UnregisterRenderComponenent(xZoneWalls);
				xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xZoneWalls);
			}
			else
			{
				// The contents of the SpinBarrels challenge. Its door layout was already built by
				// the shared block at the top of the method.
				if (xRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomOpenChest01_SpinBarrels)
				{
					
					// Both phasing challenge branches add this flag to CAS.Flags before building
					// anything else.
					CAS.Flags.Add(FlagCodex.FlagID.Global_Matchstick);

					StaticRenderComponent xTemp = new StaticRenderComponent(
						xLevelMaster.contRegionContent.Load<Texture2D>(szDecorationDir + "Bkg_PhasingChallenge01"), new TransformComponent(Vector2.Zero));
					xTemp.v2Offset = Vector2.Zero;
					xRenderMaster.RegisterBelowSorted(xTemp);

					StaticEnvironment xEnvTemp;
					// Static wall overlay at (459, 466) with a float of 200. The returned object
					// is not used further.
					xEnvTemp = _LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/MtBloom/Bkg_PhasingChallenge01_Wall", new Vector2(459, 466), new Vector2(0, 0), 200f);

					//Switch One
					PhaseShiftPlate xPlate = (PhaseShiftPlate)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._PhaseShiftPlate, new Vector2(312, 471));
					// The hard cast throws if the codex returns something other than a
					// PhaseShiftPlate. This first plate (y 471) uses animation 0 and overrides the
					// landing direction.
					xPlate.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
					xPlate.bOverrideLandingDirection = true;
					// The second plate sits higher at (311, 211), plays animation 1 and keeps the
					// default landing direction.
					xPlate = (PhaseShiftPlate)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._PhaseShiftPlate, new Vector2(311, 211));
					xPlate.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);


					// The same list object is passed to the trail effect before it holds anything.
					// Three block transforms are appended to it further down.
					List<TransformComponent> xTaggedTransforms = new List<TransformComponent>();
					IEffect xEffecttemp = _EffectMaster_AddEffect(new _Effect_GenericFadingTrail(new Rectangle(98, 276, 329, 128), xTaggedTransforms, 0.98f));
					// The trail covers Rectangle(98,276,329,128) with 0.98 as its float argument,
					// and its render component is tinted (205,255,225).
					xEffecttemp.xRenderComponent.cColor = new Color(205, 255, 225);


					//Camera Movement
					SetCameraPositionTrigger xCAS;
					// The trigger fires from a box at Rectangle(18,207,47,74) and targets camera
					// position (320, 275), with 10 and 2 as its last arguments. xCAS is kept so
					// the next barrel can reference it.
					xCAS = new SetCameraPositionTrigger(new Vector2(320, 275), false, new BoxCollider(new Rectangle(18, 207, 47, 74)), 10, 2);
					xLevelMaster.lxSceneTriggers.Add(xCAS);

					// Every object in this room is read through `as
					// PhaseBlockingRock_BackAndForth`. Each codex type used here, including
					// CrateIcy, Spikeball and BoulderPushable, must produce that class. Otherwise
					// `as` yields null and the next member access throws.
					PhaseBlockingRock_BackAndForth xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BarrelOpenChest,
						new Vector2(311, 393)) as PhaseBlockingRock_BackAndForth;
					// Chained assignment sets both path ends to the spawn position, so this
					// barrel's back-and-forth path has zero length. The same idiom pins every
					// stationary block below.
					xBlock.v2PointA = xBlock.v2PointB = xBlock.xTransform.v2Pos;
					xBlock.SetBarrelDirection(1);
					xBlock.iRotationSpeed = 15;
					// Only this first barrel is linked to a camera trigger, the one at (320, 275).
					// The later xCAS assignments are added to the scene but attached to no block.
					xBlock.xCameraAdjustment = xCAS;
					xBlock.bBobbing = false;

					xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BarrelOpenChest,
						new Vector2(364, 393)) as PhaseBlockingRock_BackAndForth;
					xBlock.v2PointA = xBlock.v2PointB = xBlock.xTransform.v2Pos;
					xBlock.SetBarrelDirection(1);
					xBlock.iRotationSpeed = 15;
					// Multiplying by -1 reverses the object's default spin direction relative to
					// the barrel at x 311, which spins at the same speed 15.
					xBlock.iRotationDirection *= -1;
					xBlock.bBobbing = false;

					xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BarrelOpenChest,
						new Vector2(234, 356)) as PhaseBlockingRock_BackAndForth;
					xBlock.v2PointA = xBlock.v2PointB = xBlock.xTransform.v2Pos;
					xBlock.SetBarrelDirection(2);
					xBlock.iRotationSpeed = 10;
					// Multiplying by 1 leaves the default direction unchanged. The last spinning
					// barrel at 194 flips it with -1.
					xBlock.iRotationDirection *= 1;
					xBlock.bBobbing = false;

					xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BarrelOpenChest,
						new Vector2(194, 327)) as PhaseBlockingRock_BackAndForth;
					xBlock.v2PointA = xBlock.v2PointB = xBlock.xTransform.v2Pos;
					xBlock.SetBarrelDirection(0);
					xBlock.iRotationSpeed = 10;
					xBlock.iRotationDirection *= -1;
					xBlock.bBobbing = false;


					// A second trigger, from a box at (284,442,64,62), aims the camera at (320,
					// 354).
					xCAS = new SetCameraPositionTrigger(new Vector2(320, 354), false, new BoxCollider(new Rectangle(284, 442, 64, 62)), 10, 2);
					xLevelMaster.lxSceneTriggers.Add(xCAS);
					// A third trigger, from a box at (217,498,182,67), passes Vector2.Zero as its
					// position, with 40 instead of 10.
					xCAS = new SetCameraPositionTrigger(Vector2.Zero, false, new BoxCollider(new Rectangle(217, 498, 182, 67)), 40, 2);
					xLevelMaster.lxSceneTriggers.Add(xCAS);

					// Linear barrels only get a fixed position and a direction, with no rotation
					// speed or bobbing settings.
					xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BarrelOpenChestLinear,
						new Vector2(404, 356)) as PhaseBlockingRock_BackAndForth;
					xBlock.v2PointA = xBlock.v2PointB = xBlock.xTransform.v2Pos;
					xBlock.SetBarrelDirection(3);

					xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BarrelOpenChestLinear,
						new Vector2(194, 281)) as PhaseBlockingRock_BackAndForth;
					xBlock.v2PointA = xBlock.v2PointB = xBlock.xTransform.v2Pos;
					xBlock.SetBarrelDirection(1);

					xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BarrelOpenChestLinear,
						new Vector2(311, 356)) as PhaseBlockingRock_BackAndForth;
					// The only moving barrel. It travels between (311, 356) and (311, 326), 30
					// pixels up. iTravelTime 18 and iWaitTime 8 set the pace.
					xBlock.v2PointA = xBlock.xTransform.v2Pos;
					xBlock.v2PointB = xBlock.xTransform.v2Pos + new Vector2(0, -30);
					xBlock.iTravelTime = 18;
					xBlock.iWaitTime = 8;
					xBlock.SetBarrelDirection(2);
					xBlock.bBobbing = false;

					// The first of three transforms fed to the fading trail.
					xTaggedTransforms.Add(xBlock.xTransform);


					xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.CrateIcy,
						new Vector2(142, 330)) as PhaseBlockingRock_BackAndForth;
					// The icy crate slides between (142, 330) and (194, 330). It starts with
					// iState 0 and iCounter 13 and uses iTravelTime 40.
					xBlock.v2PointA = xBlock.xTransform.v2Pos;
					xBlock.v2PointB = xBlock.xTransform.v2Pos + new Vector2(52, 0);
					xBlock.iState = 0;
					xBlock.iCounter = 13;
					xBlock.iTravelTime = 40;

					// The second trail transform.
					xTaggedTransforms.Add(xBlock.xTransform);


					//DECORATION
					string szBlockDecorDir = "Bkg/Zone015_MountBloom/Phasing Challenge/BlockDecor/";
					string szMirrorDecorDir = "Bkg/Zone015_MountBloom/Phasing Challenge/MirrorDecor/";
					// v2Origin is used for the six big block sprites and v2Origin_SmallBlock for
					// the three-piece mirror sprites on spikeballs.
					Vector2 v2Origin = new Vector2(28, 67);
					Vector2 v2Origin_SmallBlock = new Vector2(26, 61);

					//top right corner
					xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Spikeball,
						new Vector2(483, 203)) as PhaseBlockingRock_BackAndForth;
					// Stationary mirror block in the top-right corner. It gets a Left, Top and
					// Right sprite, as every mirror block here does.
					xBlock.v2PointA = xBlock.v2PointB = xBlock.xTransform.v2Pos;
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szMirrorDecorDir + "Left01", v2Origin_SmallBlock);
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szMirrorDecorDir + "Top04", v2Origin_SmallBlock);
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szMirrorDecorDir + "Right04", v2Origin_SmallBlock);

					xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Spikeball,
						new Vector2(483, 476)) as PhaseBlockingRock_BackAndForth;
					// Stationary mirror block at (483, 476) with its own sprite trio.
					xBlock.v2PointA = xBlock.v2PointB = xBlock.xTransform.v2Pos;
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szMirrorDecorDir + "Left05", v2Origin_SmallBlock);
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szMirrorDecorDir + "Top03", v2Origin_SmallBlock);
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szMirrorDecorDir + "Right05", v2Origin_SmallBlock);

					//center - movable platform is easy to see cause giant moving platform
						xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Spikeball,
						new Vector2(319, 288)) as PhaseBlockingRock_BackAndForth;
					// The ends are set in reverse order compared with the other movers. v2PointB
					// is the spawn point (319, 288) and v2PointA is 60 pixels right at (379, 288).
					// travel 30 and wait 30 set the pace.
					xBlock.v2PointB = xBlock.xTransform.v2Pos;
					xBlock.v2PointA = xBlock.xTransform.v2Pos + new Vector2(60, 0);
					xBlock.iTravelTime = 30;
					xBlock.iWaitTime = 30;
					xBlock.bBobbing = false;
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szMirrorDecorDir + "Left06", v2Origin_SmallBlock);
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szMirrorDecorDir + "Top05", v2Origin_SmallBlock);
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szMirrorDecorDir + "Right03", v2Origin_SmallBlock);


					// The third trail transform: the moving central platform.
					xTaggedTransforms.Add(xBlock.xTransform);


						//Big Pieces
					xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BoulderPushable,
						new Vector2(152, 251)) as PhaseBlockingRock_BackAndForth;
					// Each big block is stationary and gets one Top and one Bot sprite at the
					// shared v2Origin.
					xBlock.v2PointA = xBlock.v2PointB = xBlock.xTransform.v2Pos;
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szBlockDecorDir + "Top03", v2Origin);
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szBlockDecorDir + "Bot05", v2Origin);

					xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BoulderPushable,
						new Vector2(241, 324)) as PhaseBlockingRock_BackAndForth;
					// Big block at (241, 324).
					xBlock.v2PointA = xBlock.v2PointB = xBlock.xTransform.v2Pos;
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szBlockDecorDir + "Top10", v2Origin);
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szBlockDecorDir + "Bot06", v2Origin);

					xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BoulderPushable,
						new Vector2(437, 278)) as PhaseBlockingRock_BackAndForth;
					// Big block at (437, 278).
					xBlock.v2PointA = xBlock.v2PointB = xBlock.xTransform.v2Pos;
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szBlockDecorDir + "Top09", v2Origin);
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szBlockDecorDir + "Bot04", v2Origin);

					xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BoulderPushable,
						new Vector2(440, 418)) as PhaseBlockingRock_BackAndForth;
					// Big block at (440, 418).
					xBlock.v2PointA = xBlock.v2PointB = xBlock.xTransform.v2Pos;
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szBlockDecorDir + "Top07", v2Origin);
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szBlockDecorDir + "Bot01", v2Origin);

					xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BoulderPushable,
						new Vector2(201, 434)) as PhaseBlockingRock_BackAndForth;
					// Big block at (201, 434).
					xBlock.v2PointA = xBlock.v2PointB = xBlock.xTransform.v2Pos;
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szBlockDecorDir + "Top06", v2Origin);
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szBlockDecorDir + "Bot03", v2Origin);

					xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BoulderPushable,
						new Vector2(265, 250)) as PhaseBlockingRock_BackAndForth;
					// Big block at (265, 250), the sixth and last piece of this room.
					xBlock.v2PointA = xBlock.v2PointB = xBlock.xTransform.v2Pos;
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szBlockDecorDir + "Top04", v2Origin);
					_SpecialConditions_AttachSprite(xBlock.xRenderComponent, szBlockDecorDir + "Bot02", v2Origin);
				}
				else if (xRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.MtBloomSurvival02_SurviveInTheElectricBarrel)
				{

					// The same flag as the SpinBarrels room.
					CAS.Flags.Add(FlagCodex.FlagID.Global_Matchstick);

					StaticRenderComponent xTemp = new StaticRenderComponent(
						xLevelMaster.contRegionContent.Load<Texture2D>(szDecorationDir + "Bkg_PhasingChallenge02"), new TransformComponent(Vector2.Zero));
					xTemp.v2Offset = Vector2.Zero;
					xRenderMaster.RegisterBelowSorted(xTemp);

					//Switch One
					PhaseShiftPlate xPlate = (PhaseShiftPlate)_EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._PhaseShiftPlate, new Vector2(312, 589));
					xPlate.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
					xPlate.bOverrideLandingDirection = true;


					List<TransformComponent> xTaggedTransforms = new List<TransformComponent>();
					// The trail area is a wide, short band, Rectangle(151,477,307,51), with the
					// same 0.98 factor and tint as the other challenge.
					IEffect xEffecttemp = _EffectMaster_AddEffect(new _Effect_GenericFadingTrail(new Rectangle(151, 477, 307, 51), xTaggedTransforms, 0.98f));
					xEffecttemp.xRenderComponent.cColor = new Color(205, 255, 225);


					//Camera Movement
					SetCameraPositionTrigger xCAS;
					// Two triggers stacked vertically. A band at y 571–601 aims the camera at
					// (320, 503). A deeper band at y 613–694 aims it at (320, 580) with 40 instead
					// of 10.
					xCAS = new SetCameraPositionTrigger(new Vector2(320, 503), false, new BoxCollider(new Rectangle(178, 571, 276, 31)), 10, 2);
					xLevelMaster.lxSceneTriggers.Add(xCAS);
					xCAS = new SetCameraPositionTrigger(new Vector2(320, 580), false, new BoxCollider(new Rectangle(178, 613, 276, 82)), 40, 2);
					xLevelMaster.lxSceneTriggers.Add(xCAS);



					#region Barrel Game, at direction 102
					// A vertical shift applied to most pieces of this room. For example, the
					// barrel's y becomes 501 + (-30) = 471 and the upper spikeballs' y becomes 455
					// - 30 = 425.
					float fBigEnvY = -30f;
					PhaseBlockingRock_BackAndForth xBlock = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BarrelOpenChest,
						new Vector2(310, 501 + fBigEnvY)) as PhaseBlockingRock_BackAndForth;
					// The barrel direction here is 102, while the other room uses 0 to 3. The
					// speed is 30, the rotation counter starts at 11, and bobbing is on.
					xBlock.SetBarrelDirection(102);
					xBlock.iRotationSpeed = 30;
					xBlock.iRotationCounter = 11;
					xBlock.bBobbing = true;


					//My mechanic
					PhaseBlockingRock_BackAndForth xBlock_2 = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.CrateIcy,
						new Vector2(202, 505 + fBigEnvY)) as PhaseBlockingRock_BackAndForth;
					// The icy crate slides between (202, 475) and (306, 475), 104 pixels right,
					// with iTravelTime 30. It starts at state 0 with counter 13, like the crate in
					// the other challenge.
					xBlock_2.v2PointA = xBlock_2.xTransform.v2Pos;
					xBlock_2.v2PointB = xBlock_2.xTransform.v2Pos + new Vector2(104, 0);
					xBlock_2.iState = 0;
					xBlock_2.iCounter = 13;
					xBlock_2.iTravelTime = 30;

					// The only transform fed to this room's fading trail.
					xTaggedTransforms.Add(xBlock_2.xTransform);

					#endregion

					//DECORATION
					string szBlockDecorDir = "Bkg/Zone015_MountBloom/Phasing Challenge/BlockDecor/";
					string szMirrorDecorDir = "Bkg/Zone015_MountBloom/Phasing Challenge/MirrorDecor/";
					Vector2 v2Origin = new Vector2(28, 67);
					Vector2 v2Origin_SmallBlock = new Vector2(26, 61);

					// Four mirror spikeballs frame the barrel at x 265 and 357, at y 425 and 507
					// after the shift. No path points are set for them.
					PhaseBlockingRock_BackAndForth xBlock1 = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Spikeball,
						new Vector2(265, 455 + fBigEnvY)) as PhaseBlockingRock_BackAndForth;
					_SpecialConditions_AttachSprite(xBlock1.xRenderComponent, szMirrorDecorDir + "Left04", v2Origin_SmallBlock);
					_SpecialConditions_AttachSprite(xBlock1.xRenderComponent, szMirrorDecorDir + "Top05", v2Origin_SmallBlock);
					_SpecialConditions_AttachSprite(xBlock1.xRenderComponent, szMirrorDecorDir + "Right01", v2Origin_SmallBlock);
					xBlock1 = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Spikeball,
						new Vector2(357, 455 + fBigEnvY)) as PhaseBlockingRock_BackAndForth;
					_SpecialConditions_AttachSprite(xBlock1.xRenderComponent, szMirrorDecorDir + "Left01", v2Origin_SmallBlock);
					_SpecialConditions_AttachSprite(xBlock1.xRenderComponent, szMirrorDecorDir + "Top03", v2Origin_SmallBlock);
					_SpecialConditions_AttachSprite(xBlock1.xRenderComponent, szMirrorDecorDir + "Right05", v2Origin_SmallBlock);
					PhaseBlockingRock_BackAndForth xBlock2 = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Spikeball,
						new Vector2(265, 537 + fBigEnvY)) as PhaseBlockingRock_BackAndForth;
					_SpecialConditions_AttachSprite(xBlock2.xRenderComponent, szMirrorDecorDir + "Left05", v2Origin_SmallBlock);
					_SpecialConditions_AttachSprite(xBlock2.xRenderComponent, szMirrorDecorDir + "Top04", v2Origin_SmallBlock);
					_SpecialConditions_AttachSprite(xBlock2.xRenderComponent, szMirrorDecorDir + "Right03", v2Origin_SmallBlock);
					xBlock2 = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Spikeball,
						new Vector2(357, 537 + fBigEnvY)) as PhaseBlockingRock_BackAndForth;
					_SpecialConditions_AttachSprite(xBlock2.xRenderComponent, szMirrorDecorDir + "Left06", v2Origin_SmallBlock);
					_SpecialConditions_AttachSprite(xBlock2.xRenderComponent, szMirrorDecorDir + "Top07", v2Origin_SmallBlock);
					_SpecialConditions_AttachSprite(xBlock2.xRenderComponent, szMirrorDecorDir + "Right04", v2Origin_SmallBlock);




					//Big Pieces
					PhaseBlockingRock_BackAndForth xBlock4 = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BoulderPushable,
					new Vector2(309, 438 + fBigEnvY)) as PhaseBlockingRock_BackAndForth;
					// The upper big block sits at (309, 408) after the shift and is pinned to its
					// spawn point.
					xBlock4.v2PointA = xBlock4.v2PointB = xBlock4.xTransform.v2Pos;
					_SpecialConditions_AttachSprite(xBlock4.xRenderComponent, szBlockDecorDir + "Top05", v2Origin);
					_SpecialConditions_AttachSprite(xBlock4.xRenderComponent, szBlockDecorDir + "Bot05", v2Origin);

					// This block uses an absolute y of 560 without fBigEnvY. It also turns bobbing
					// off after its sprites are attached.
					PhaseBlockingRock_BackAndForth xBlock5 = _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.BoulderPushable,
					new Vector2(210, 560)) as PhaseBlockingRock_BackAndForth;
					xBlock5.v2PointA = xBlock5.v2PointB = xBlock5.xTransform.v2Pos;
					_SpecialConditions_AttachSprite(xBlock5.xRenderComponent, szBlockDecorDir + "Top01", v2Origin);
					_SpecialConditions_AttachSprite(xBlock5.xRenderComponent, szBlockDecorDir + "Bot06", v2Origin);
					xBlock5.bBobbing = false;
				}
				else
				{
					// Assigned only in variants 0 and 4–8. The other variants keep the stencil in
					// a local xZoneWalls instead.
					StaticRenderComponent xLevelBoundary;

					// Variant 0, large room. Each corner file name is the prefix plus
					// NumberToLetter(xRandom.Next(2) + 1, true) plus ".gsf". Next(2) returns 0 or
					// 1, so the argument is 1 or 2, giving two choices per corner. The four
					// corners draw in the fixed order TopRight, BotRight, TopLeft, BotLeft.
					if (iVariant == 0)
					{
						#region FINAL TRUE CHECK OVERLAY FACTORY OVERWRITE HOLY
						StaticRenderComponent xTemp = new StaticRenderComponent(
							xLevelMaster.contRegionContent.Load<Texture2D>(szDecorationDir + "Bkg_Large01"), new TransformComponent(Vector2.Zero));
						xTemp.v2Offset = Vector2.Zero;
						xRenderMaster.RegisterBelowSorted(xTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Large01TopRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Large01BotRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Large01TopLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Large01BotLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);


						//stupid thing
						xLevelBoundary = _LoadObject_LoadArbitraryStatic(szDecorationDir + "Bkg_Large01_Stencil", new Vector2(36, 102), Vector2.Zero, 0).xRenderComponent;
						xRenderMaster.UnregisterRenderComponenent(xLevelBoundary);
						xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xLevelBoundary);

						#endregion
					}
					else if (iVariant == 1)
					{
						// Variant 1, second large room.
						StaticRenderComponent xTemp = new StaticRenderComponent(
							xLevelMaster.contRegionContent.Load<Texture2D>(szDecorationDir + "Bkg_Large02"), new TransformComponent(Vector2.Zero));
						xTemp.v2Offset = Vector2.Zero;
						xRenderMaster.RegisterBelowSorted(xTemp);

						// Corner sprite files load only when the room has no challenge encounter.
						// Otherwise none of the four random draws are made.
						if (xRoom.enChallengeEncounter == RogueLikeMode.Room.ChallengeRooms.None)
						{
							Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Large02TopRight"
								+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
							Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Large02BotRight"
								+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
							Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Large02TopLeft"
								+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
							Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Large02BotLeft"
								+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						}

						//stupid thing
						StaticRenderComponent xZoneWalls;
						// Reuses the Large01 stencil at the same (36, 102) position rather than a
						// Large02 one.
						xZoneWalls = _LoadObject_LoadArbitraryStatic(szDecorationDir + "Bkg_Large01_Stencil", new Vector2(36, 102), Vector2.Zero, 0).xRenderComponent;
						xRenderMaster.UnregisterRenderComponenent(xZoneWalls);
						xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xZoneWalls);
					}
					else if (iVariant == 2)//Small 01
					{
						#region
						// Variant 2, first small room, with four seeded corner files like the
						// others.
						StaticRenderComponent xMb = new StaticRenderComponent(
							xLevelMaster.contRegionContent.Load<Texture2D>(szDecorationDir + "Bkg_Small01"), new TransformComponent(Vector2.Zero));
						xMb.v2Offset = Vector2.Zero;
						xRenderMaster.RegisterBelowSorted(xMb);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Small01TopRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Small01BotRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Small01TopLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Small01BotLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);


						//stupid thing
						StaticRenderComponent xZoneWalls;
						// Small rooms place their stencil at (125, 102).
						xZoneWalls = _LoadObject_LoadArbitraryStatic(szDecorationDir + "Bkg_Small01_Stencil", new Vector2(125, 102), Vector2.Zero, 0).xRenderComponent;
						xRenderMaster.UnregisterRenderComponenent(xZoneWalls);
						xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xZoneWalls);

						#endregion
					}
					else if (iVariant == 3) //Small 02
					{
						// Variant 3, second small room.
						StaticRenderComponent xMb = new StaticRenderComponent(
							xLevelMaster.contRegionContent.Load<Texture2D>(szDecorationDir + "Bkg_Small02"), new TransformComponent(Vector2.Zero));
						xMb.v2Offset = Vector2.Zero;
						xRenderMaster.RegisterBelowSorted(xMb);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Small02TopRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Small02BotRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Small02TopLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Small02BotLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);


						//stupid thing
						StaticRenderComponent xZoneWalls;
						// Reuses the Small01 stencil.
						xZoneWalls = _LoadObject_LoadArbitraryStatic(szDecorationDir + "Bkg_Small01_Stencil", new Vector2(125, 102), Vector2.Zero, 0).xRenderComponent;
						xRenderMaster.UnregisterRenderComponenent(xZoneWalls);
						xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xZoneWalls);
					}
					else if (iVariant == 4) //Long 01
					{
						// Variant 4, first long room.
						StaticRenderComponent xTemp = new StaticRenderComponent(
							xLevelMaster.contRegionContent.Load<Texture2D>(szDecorationDir + "Bkg_Long01"), new TransformComponent(Vector2.Zero));
						xTemp.v2Offset = Vector2.Zero;
						xRenderMaster.RegisterBelowSorted(xTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Long01TopRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Long01BotRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Long01TopLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Long01BotLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);


						//stupid thing
						xLevelBoundary = _LoadObject_LoadArbitraryStatic(szDecorationDir + "Bkg_Long01_Stencil", new Vector2(36, 132), Vector2.Zero, 0).xRenderComponent;
						xRenderMaster.UnregisterRenderComponenent(xLevelBoundary);
						xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xLevelBoundary);
					}
					else if (iVariant == 5) //long 02
					{
						// Variant 5, second long room.
						StaticRenderComponent xTemp = new StaticRenderComponent(
							xLevelMaster.contRegionContent.Load<Texture2D>(szDecorationDir + "Bkg_Long02"), new TransformComponent(Vector2.Zero));
						xTemp.v2Offset = Vector2.Zero;
						xRenderMaster.RegisterBelowSorted(xTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Long02TopRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Long02BotRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Long02TopLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Long02BotLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);


						//stupid thing
						xLevelBoundary = _LoadObject_LoadArbitraryStatic(szDecorationDir + "Bkg_Long01_Stencil", new Vector2(36, 132), Vector2.Zero, 0).xRenderComponent;
						xRenderMaster.UnregisterRenderComponenent(xLevelBoundary);
						xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xLevelBoundary);
					}
					else if (iVariant == 6)
					{
						// Variant 6, third long room, with its own Long03 stencil.
						StaticRenderComponent xTemp = new StaticRenderComponent(
							xLevelMaster.contRegionContent.Load<Texture2D>(szDecorationDir + "Bkg_Long03"), new TransformComponent(Vector2.Zero));
						xTemp.v2Offset = Vector2.Zero;
						xRenderMaster.RegisterBelowSorted(xTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Long03TopRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Long03BotRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Long03TopLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Long03BotLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);


						//stupid thing
						xLevelBoundary = _LoadObject_LoadArbitraryStatic(szDecorationDir + "Bkg_Long03_Stencil", new Vector2(36, 132), Vector2.Zero, 0).xRenderComponent;
						xRenderMaster.UnregisterRenderComponenent(xLevelBoundary);
						xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xLevelBoundary);
					}
					else if (iVariant == 7) //Tall 01
					{
						// Variant 7. The background asset is High01 while the corner files are
						// named Tall01.
						StaticRenderComponent xTemp = new StaticRenderComponent(
							xLevelMaster.contRegionContent.Load<Texture2D>(szDecorationDir + "Bkg_High01"), new TransformComponent(Vector2.Zero));
						xTemp.v2Offset = Vector2.Zero;
						xRenderMaster.RegisterBelowSorted(xTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Tall01TopRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Tall01BotRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Tall01TopLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Tall01BotLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);


						//stupid thing
						xLevelBoundary = _LoadObject_LoadArbitraryStatic(szDecorationDir + "Bkg_High01_Stencil", new Vector2(160, 81), Vector2.Zero, 0).xRenderComponent;
						xRenderMaster.UnregisterRenderComponenent(xLevelBoundary);
						xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xLevelBoundary);
					}
					else if (iVariant == 8) //Tall 02
					{
						// Variant 8. Its background is High02 and its corner files are Tall02.
						StaticRenderComponent xTemp = new StaticRenderComponent(
							xLevelMaster.contRegionContent.Load<Texture2D>(szDecorationDir + "Bkg_High02"), new TransformComponent(Vector2.Zero));
						xTemp.v2Offset = Vector2.Zero;
						xRenderMaster.RegisterBelowSorted(xTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Tall02TopRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Tall02BotRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Tall02TopLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Tall02BotLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);


						//stupid thing
						xLevelBoundary = _LoadObject_LoadArbitraryStatic(szDecorationDir + "Bkg_High01_Stencil", new Vector2(160, 81), Vector2.Zero, 0).xRenderComponent;
						xRenderMaster.UnregisterRenderComponenent(xLevelBoundary);
						xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xLevelBoundary);
					}
					else if (iVariant == 9) //round 01
					{
						// Variant 9, first round room.
						StaticRenderComponent xTemp = new StaticRenderComponent(
							xLevelMaster.contRegionContent.Load<Texture2D>(szDecorationDir + "Bkg_Round01"), new TransformComponent(Vector2.Zero));
						xTemp.v2Offset = Vector2.Zero;
						xRenderMaster.RegisterBelowSorted(xTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Round01TopRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Round01BotRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Round01TopLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Round01BotLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);


						//stupid thing
						StaticRenderComponent xZoneWalls;
						// Round rooms place their stencil at (101, 100).
						xZoneWalls = _LoadObject_LoadArbitraryStatic(szDecorationDir + "Bkg_Round01_Stencil", new Vector2(101, 100), Vector2.Zero, 0).xRenderComponent;
						xRenderMaster.UnregisterRenderComponenent(xZoneWalls);
						xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xZoneWalls);
					}
					else if (iVariant == 10) //round 02
					{
						// Variant 10, second round room.
						StaticRenderComponent xTemp = new StaticRenderComponent(
							xLevelMaster.contRegionContent.Load<Texture2D>(szDecorationDir + "Bkg_Round02"), new TransformComponent(Vector2.Zero));
						xTemp.v2Offset = Vector2.Zero;
						xRenderMaster.RegisterBelowSorted(xTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Round02TopRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Round02BotRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Round02TopLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Round02BotLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);


						//stupid thing
						//stupid thing
						StaticRenderComponent xZoneWalls;
						// Reuses the Round01 stencil.
						xZoneWalls = _LoadObject_LoadArbitraryStatic(szDecorationDir + "Bkg_Round01_Stencil", new Vector2(101, 100), Vector2.Zero, 0).xRenderComponent;
						xRenderMaster.UnregisterRenderComponenent(xZoneWalls);
						xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xZoneWalls);
					}
					else if (iVariant == 11) //round 03
					{
						// Variant 11, third round room, with its own Round03 stencil.
						StaticRenderComponent xTemp = new StaticRenderComponent(
							xLevelMaster.contRegionContent.Load<Texture2D>(szDecorationDir + "Bkg_Round03"), new TransformComponent(Vector2.Zero));
						xTemp.v2Offset = Vector2.Zero;
						xRenderMaster.RegisterBelowSorted(xTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Round03TopRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Round03BotRight"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Round03TopLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);
						Program.game._LevelLoading_LoadElmevoSpriteFile(szDecorationDir + "GSFs/Round03BotLeft"
							+ Utility.NumberToLetter(xRandom.Next(2) + 1, true) + ".gsf", false, Vector2.Zero, out iTemp);


						//stupid thing
						//stupid thing
						StaticRenderComponent xZoneWalls;
						// Same position as the other round stencils.
						xZoneWalls = _LoadObject_LoadArbitraryStatic(szDecorationDir + "Bkg_Round03_Stencil", new Vector2(101, 100), Vector2.Zero, 0).xRenderComponent;
						xRenderMaster.UnregisterRenderComponenent(xZoneWalls);
						xRenderMaster.xShadowLayerControl = new RenderMaster.ShadowLayerControl(xLevelMaster.xCurrentLevel.recCurrentBounds.Width, xLevelMaster.xCurrentLevel.recCurrentBounds.Height, xZoneWalls);
					}

					// Runs only on the plain-room path, after the corner sprite files have loaded.
					// It covers every dynamic environment registered so far and empties the loot
					// table of each crate-type object. Only each crate's list is changed, not the
					// dictionary being enumerated.
					foreach (DynamicEnvironment xDynamic in xEntityMaster.dixDynamicEnvironment.Values)
					{
						if (xDynamic is CrateArchetype)
							(xDynamic as CrateArchetype).lxLootTable.Clear();
					}

					#region Zone Walls

					// Wall sets are grouped by variant range: 0–1 large (negatives too), 2–3
					// small, 4–6 long, 7–8 tall, 9–11 round, and nothing above 11. For example,
					// iVariant 5 fails the <= 1 and <= 3 tests and takes the long set.
					if (iVariant <= 1)
					{
						// The spawn rectangle lies inside the bounds: x 197–438 within 102–531,
						// and y 168–257 within 120–297. Each group overwrites both room fields
						// with its own pair.
						xRoom.recSpawnRectangle = new Rectangle(197, 168, 242, 90);
						xRoom.recBounds = new Rectangle(102, 120, 430, 178);

						_LoadObject_LoadArbitraryStatic(szDecorationDir + "BotWall_Large", new Vector2(0, 199), new Vector2(0, 0), 161);

						// An open north side gets a zoning field plus a DoorUp prop. A closed one
						// gets only a collider, with no prop.
						if (xRoom.xNorth != null)
						{
							// The field sits just outside the bounds: y 97–104 against a bounds
							// top of 120.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(305, 97, 31, 8), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "DoorUp", new Vector2(295, 59), new Vector2(0, 0), 0f);
						}
						else
						{
							xCollisionMaster.RegisterStaticCollider(new BoxCollider(295, 76, 92, 32));
						}


						// East and west are closed with a prop only, with no collider. South is
						// closed with both a collider and a prop.
						if (xRoom.xEast != null)
						{
							// Starts at x 546, just right of the bounds' right edge at 531.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(546, 182, 11, 57), Level.ZoneEnum.RogueLike_ZoneEast, 4));
						}
						else
						{
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorRight", new Vector2(554, 145), new Vector2(0, 0), 300f);
						}


						// South field at y 322–330, below the bounds' bottom edge at 297.
						if (xRoom.xSouth != null)
						{
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(280, 322, 81, 9), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
						}
						else
						{
							xCollisionMaster.RegisterStaticCollider(new BoxCollider(275, 321, 89, 33));
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorDown", new Vector2(265, 307), new Vector2(0, 0), 120f);
						}

						// West field at x 87–96, just left of the bounds' left edge at 102.
						if (xRoom.xWest != null)
						{
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(87, 189, 10, 65), Level.ZoneEnum.RogueLike_ZoneWest, 2));
						}
						else
						{
							// The prop's x of -9 puts part of it left of the world origin.
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorLeft", new Vector2(-9, 147), new Vector2(0, 0), 300f);
						}
					}

					else if (iVariant <= 3)
					{
						// Small rooms use a 148 float for the bottom wall, like the challenge
						// layout.
						_LoadObject_LoadArbitraryStatic(szDecorationDir + "BotWall_Small", new Vector2(0, 212), new Vector2(0, 0), 148f);

						// The spawn rectangle lies inside the bounds: x 247–394 within 191–434,
						// and y 165–249 within 119–297.
						xRoom.recSpawnRectangle = new Rectangle(247, 165, 148, 85);
						xRoom.recBounds = new Rectangle(191, 119, 244, 179);
						if (xRoom.xNorth != null)
						{
							// Narrower north field (25 wide) than the large rooms. The DoorUp
							// position matches the large rooms at (295, 59).
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(308, 95, 25, 8), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "DoorUp", new Vector2(295, 59), new Vector2(0, 0), 0f);
						}
						else
						{
							xCollisionMaster.RegisterStaticCollider(new BoxCollider(297, 81, 48, 26));
						}


						if (xRoom.xEast != null)
						{
							// East field at x 456–463, just right of the bounds' right edge at
							// 434.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(456, 193, 8, 53), Level.ZoneEnum.RogueLike_ZoneEast, 4));
						}
						else
						{
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorRight", new Vector2(456, 145), new Vector2(0, 0), 300f);
						}


						if (xRoom.xSouth != null)
						{
							// South field at y 318–326, below the bounds' bottom at 297.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(280, 318, 81, 9), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
						}
						else
						{
							xCollisionMaster.RegisterStaticCollider(new BoxCollider(279, 313, 86, 33));
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorDown", new Vector2(267, 298), new Vector2(0, 0), 120f);
						}

						if (xRoom.xWest != null)
						{
							// West field at x 168–176, just left of the bounds' left edge at 191.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(168, 187, 9, 66), Level.ZoneEnum.RogueLike_ZoneWest, 2));
						}
						else
						{
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorLeft", new Vector2(79, 147), new Vector2(0, 0), 300f);
						}
					}
					else if (iVariant <= 6)
					{
						// The long wall uses a 122 float and sits lower at y 238, matching the
						// shallower room.
						_LoadObject_LoadArbitraryStatic(szDecorationDir + "BotWall_Long", new Vector2(0, 238), new Vector2(0, 0), 122f);

						// The spawn rectangle lies inside the bounds: x 182–439 within 106–531,
						// and y 174–235 within 153–262.
						xRoom.recSpawnRectangle = new Rectangle(182, 174, 258, 62);
						xRoom.recBounds = new Rectangle(106, 153, 426, 110);
						if (xRoom.xNorth != null)
						{
							// The north field and door sit about 30 pixels lower than in the large
							// and small rooms, at y 126 and 89.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(307, 126, 28, 12), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "DoorUp", new Vector2(295, 89), new Vector2(0, 0), 0f);
						}
						else
						{
							xCollisionMaster.RegisterStaticCollider(new BoxCollider(295, 109, 65, 28));
						}


						if (xRoom.xEast != null)
						{
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(548, 219, 8, 59), Level.ZoneEnum.RogueLike_ZoneEast, 4));
						}
						else
						{
							// Long rooms use 200 rather than 300 for the side anti-door props, on
							// both east and west.
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorRight", new Vector2(554, 175), new Vector2(0, 0), 200f);
						}


						if (xRoom.xSouth != null)
						{
							// South field at y 288–295, below the bounds' bottom at 262.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(285, 288, 68, 8), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
						}
						else
						{
							xCollisionMaster.RegisterStaticCollider(new BoxCollider(280, 286, 84, 21));
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorDown", new Vector2(267, 268), new Vector2(0, 0), 120f);
						}

						if (xRoom.xWest != null)
						{
							// West field at x 79–86, left of the bounds' left edge at 106.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(79, 218, 8, 64), Level.ZoneEnum.RogueLike_ZoneWest, 2));
						}
						else
						{
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorLeft", new Vector2(-6, 178), new Vector2(0, 0), 200f);
						}
					}
					else if (iVariant <= 8)
					{
						// Tall rooms offset the bottom wall to x 20, unlike the other groups,
						// which place it at x 0.
						_LoadObject_LoadArbitraryStatic(szDecorationDir + "BotWall_High", new Vector2(20, 212), new Vector2(0, 0), 148f);

						// The spawn rectangle lies inside the bounds: x 272–357 within 227–394,
						// and y 140–256 within 98–295.
						xRoom.recSpawnRectangle = new Rectangle(272, 140, 86, 117);
						xRoom.recBounds = new Rectangle(227, 98, 168, 198);
						if (xRoom.xNorth != null)
						{
							// The north field and door sit highest here, at y 77 and 38, to match
							// the taller room.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(311, 77, 21, 8), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "DoorUp", new Vector2(295, 38), new Vector2(0, 0), 0f);
						}
						else
						{
							xCollisionMaster.RegisterStaticCollider(new BoxCollider(291, 51, 59, 36));
						}


						if (xRoom.xEast != null)
						{
							// East field at x 406–413, right of the bounds' right edge at 394.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(406, 188, 8, 60), Level.ZoneEnum.RogueLike_ZoneEast, 4));
						}
						else
						{
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorRight", new Vector2(415, 145), new Vector2(0, 0), 300f);
						}


						if (xRoom.xSouth != null)
						{
							// South field at y 326–333, below the bounds' bottom at 295.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(293, 326, 56, 8), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
						}
						else
						{
							xCollisionMaster.RegisterStaticCollider(new BoxCollider(274, 323, 109, 28));
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorDown", new Vector2(266, 305), new Vector2(0, 0), 120f);
						}

						if (xRoom.xWest != null)
						{
							// West field at x 210–217, just left of the bounds' left edge at 227.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(210, 186, 8, 63), Level.ZoneEnum.RogueLike_ZoneWest, 2));
						}
						else
						{
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorLeft", new Vector2(114, 148), new Vector2(0, 0), 300f);
						}
					}
					else if (iVariant <= 11)
					{
						// Round rooms use a 131 float for the bottom wall at y 229.
						_LoadObject_LoadArbitraryStatic(szDecorationDir + "BotWall_Round", new Vector2(0, 229), new Vector2(0, 0), 131f);

						// The spawn rectangle lies inside the bounds: x 239–405 within 192–436,
						// and y 166–256 within 130–284.
						xRoom.recSpawnRectangle = new Rectangle(239, 166, 167, 91);
						xRoom.recBounds = new Rectangle(192, 130, 245, 155);
						if (xRoom.xNorth != null)
						{
							// The north door is shifted to x 289, left of the 295 used by the
							// other shapes.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(303, 99, 24, 8), Level.ZoneEnum.RogueLike_ZoneNorth, 3));
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "DoorUp", new Vector2(289, 62), new Vector2(0, 0), 0f);
						}
						else
						{
							xCollisionMaster.RegisterStaticCollider(new BoxCollider(282, 71, 69, 39));
						}

						if (xRoom.xEast != null)
						{
							// East field at x 490–498, right of the bounds' right edge at 436.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(490, 211, 9, 56), Level.ZoneEnum.RogueLike_ZoneEast, 4));
						}
						else
						{
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorRight", new Vector2(480, 166), new Vector2(0, 0), 300f);
						}


						if (xRoom.xSouth != null)
						{
							// South field at y 309–316, below the bounds' bottom at 284.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(292, 309, 58, 8), Level.ZoneEnum.RogueLike_ZoneSouth, 1));
						}
						else
						{
							xCollisionMaster.RegisterStaticCollider(new BoxCollider(269, 307, 117, 41));
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorDown", new Vector2(265, 294), new Vector2(0, 0), 120f);
						}

						if (xRoom.xWest != null)
						{
							// West field at x 142–149, left of the bounds' left edge at 192. The
							// round set is the last group, so iVariant above 11 gets none of these
							// walls or fields.
							xLevelMaster.xCurrentLevel.lxZoningFields.Add(new Level.ZoningField(new Rectangle(142, 211, 8, 56), Level.ZoneEnum.RogueLike_ZoneWest, 2));
						}
						else
						{
							_LoadObject_LoadArbitraryStatic(szDecorationDir + "AntiDoorLeft", new Vector2(57, 169), new Vector2(0, 0), 300f);
						}
					}
					#endregion
				}
			}
		}
    }
}
