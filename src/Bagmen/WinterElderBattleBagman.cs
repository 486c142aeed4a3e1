/*
 * Drives the scripted effects around a boss fight with a winter fae: cutscene particles, sounds,
 * ice spikes, birds, screen overlays and the defeat sequence. OnInstruction receives numbered
 * instructions, which set iState, reset iCounter, start or stop looping cues, and register
 * colliders or overlays. Update runs once per tick, increments iCounter and branches on iState, so
 * each negative state plays a timeline keyed to tick counts since its instruction. State 1 is the
 * live battle and state 2 the defeat timeline. The spike, freeze-effect and bird lists are filled
 * by one state and emptied by a later state or by instruction 16.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Lidgren.Network;

using Game = Microsoft.Xna.Framework.Game;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Path = System.IO.Path;
using SoG;
using static SoG.SoundSystem;
using System.IO;
using Watchers;


namespace Bagmen
{
	//Handles:
	//Glitter + Sound effect during Naniva spell cast
	//Cutscene: Deactivation and extinguishing of light
	//Cutscene: Sudden Spring, sudden ice age
	//Storm and Leaves during battle
	//Cutscene: Deactivation. Death Animation. Poof + Winter reappear
	public class WinterElderBattleBagman : Bagman
	{
		/// <summary>
		/// Boss whose position anchors most effects; instruction 0 replaces its behaviour with a
		/// fresh WinterFaeAI when the battle starts.
		/// </summary>
		public Boss xWinterFae;
		/// <summary>
		/// Ticks since the last reset. Instructions 8, 9, 12, 14 and 19 and the switch into state 2
		/// set it back to 0, so those timelines start over, while instructions 4, 6 and 10 keep the
		/// running count.
		/// </summary>
		int iCounter;
		/// <summary>
		/// Selects the active Update branch: negative values are cutscene timelines, 0 is idle, 1
		/// waits for the boss to die and 2 runs the defeat sequence.
		/// </summary>
		int iState;
		/// <summary>
		/// Freeze status effects attached to players at tick 200 of state -3; state -4 or
		/// instruction 16 switches them to animation 1 and flags them to be destroyed at its end.
		/// </summary>
		List<SortedAnimated> lxFreezeEffects = new List<SortedAnimated>();
		
		/// <summary>
		/// Ice spikes spawned during state -3, capped at 300; state -4 removes them from the front
		/// of the list, and instruction 16 removes all of them at once.
		/// </summary>
		List<DynamicEnvironment> lxCutsceneIceSpikes = new List<DynamicEnvironment>();

        /// <summary>
        /// Birds spawned in state -5 that instructions 13 and 16 send flying away; the owl spawned
        /// in that state is not added here.
        /// </summary>
        public List<AmbientBird> lxBirds = new List<AmbientBird>();

        //Must be 15 long
        List<Vector2> lv2BirdPositions = new List<Vector2>()
        {
            new Vector2(192,165),
            new Vector2(187,234),
            new Vector2(224,194),
            new Vector2(252,176),
            new Vector2(251,211),
            new Vector2(281,165),
            new Vector2(298,212),
            new Vector2(310,169),
            new Vector2(370,212),
            new Vector2(386,196),
            new Vector2(382,160),
            new Vector2(414,232),
            new Vector2(407,180),
            new Vector2(432,198),
            new Vector2(474,175),
        };
        /// <summary>
        /// Static colliders registered by instruction 0: colBot always, colTop only in RogueLike
        /// mode, so colTop stays null in other modes and only the RogueLike defeat path unregisters
        /// it.
        /// </summary>
        Collider colTop;
        Collider colBot;

		/// <summary>
		/// Screen whiteout from instruction 3; Update lowers its alpha by 0.1 each tick, then
		/// unregisters and nulls it once the alpha reaches 0.
		/// </summary>
		OverlayRenderComponent xWhiteoutRC;

		/// <summary>
		/// Leaf-shooting loop started by instruction 14 and stopped by instructions 7 and 16.
		/// </summary>
		SoundSystem.CueWrapper cueNanivaLeafLoop;
		
		public SoundSystem.CueWrapper xBirdChirpCue;
		public SoundSystem.CueWrapper xWindLoopCue;
		public SoundSystem.CueWrapper xAutumnWindLoopCue;
		public SoundSystem.CueWrapper xFreezingBeamLoopCue;
		public OverlayRenderComponent xOverlayRC;
		
		/// <summary>
		/// When 1, Update spawns Naniva glitter every fifth tick; instruction 10 sets it and
		/// instruction 9 clears it.
		/// </summary>
		int iNanivaGlitterState;
        
		public WinterElderBattleBagman(Boss xWinterFae)
		{
			this.xWinterFae = xWinterFae;
		}
		public override void OnAdd()
		{
		}


		public override void Update()
		{
			// The counter advances before any branch runs, so a timeline reset to 0 by an
			// instruction sees 1 on its first Update, which is why the winter timeline acts at
			// tick 1.
			iCounter++;
            
			// The whiteout fades whatever iState is, so it keeps fading while any timeline runs.
			if (xWhiteoutRC != null)
			{
				xWhiteoutRC.fAlpha -= 0.1f;
				if (xWhiteoutRC.fAlpha <= 0f)
				{
					xWhiteoutRC.Unregister();
					xWhiteoutRC = null;
				}
			}
			// Every fifth tick a glitter effect starts twenty times a random direction back from a
			// point 14 units above Naniva and moves along that direction, so the glitter streams
			// through that point.
			if (iNanivaGlitterState == 1 && iCounter % 5 == 0)
			{
				Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
				Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva].xTransform.v2Pos + new Vector2(0, -14) - v2Dir * 20, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva, v2Dir, 20, 4, 1, RenderMaster.SubRenderLayer.Unregistered));
			}
			// Lightning flash from instruction 19: ticks 1–3 keep the constructor's black at 0.3,
			// ticks 4–7 show white at 0.4, ticks 8–11 black at 0.3 and ticks 12–15 black at 0.1;
			// tick 16 returns to idle and unregisters the overlay.
			if (iState == -7)
			{
				if (iCounter >= 4 && iCounter < 8)
				{
					xOverlayRC.cColor = Color.White * 0.4f;
				}
				if (iCounter >= 8 && iCounter < 12)
				{
					xOverlayRC.cColor = Color.Black * 0.3f;
				}
				if (iCounter >= 12 && iCounter < 16)
				{
					xOverlayRC.cColor = Color.Black * 0.1f;
				}
				if (iCounter == 16)
				{
					iState = 0;
					xOverlayRC.Unregister();
				}
			}
			if (iState == -6)
			{
				// Every fourth tick one tumbling leaf flies from just above Naniva to the
				// GuestOrSign05 entity, with the target moved by a random direction scaled by 5.
				// Both ends are read again each tick, so the leaves follow either entity if it
				// moves.
				int iInterval = 4;
				Vector2 v2Start = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva].xTransform.v2Pos + new Vector2(-4, -9);
				Vector2 v2End = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign05].xTransform.v2Pos + new Vector2(-2,-1);
				if ((iCounter % iInterval) == 0)
				{
					Program.game._EffectMaster_AddEffect(new _Effect_TargetedAnimated(v2Start, v2End + (Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f), SortedAnimated.SortedAnimatedEffects.Leaf_Tumbling, SortedAnimated.SortedAnimatedEffects.NanivaLeafSpellHitEffect, 6));
				}
				
			}
			if (iState == -5)
			{
				// Bird arrivals from instruction 12: on each multiple of 8 the index is iCounter/8
				// - 1, so tick 16 uses index 1 and tick 120 uses index 14. Tick 8 gives index 0,
				// which the check skips, and later indices fall past the list, so 14 birds arrive
				// in all.
				int iInterval = 8;
				if (iCounter % iInterval == 0)
				{
					int iSpawnBirdIndex = iCounter/iInterval - 1;

					if (iSpawnBirdIndex > 0 && iSpawnBirdIndex < lv2BirdPositions.Count)
					{
                        // White, brown and black birds are equally likely.
                        int iWhichBird = CAS.RandomInVisual.Next(3);
                        DynamicEnvironmentCodex.ObjectTypes enType;
                        if (iWhichBird == 0)
                        {
                            enType = DynamicEnvironmentCodex.ObjectTypes.AmbientBird_White;
                        }
                        else if (iWhichBird == 1)
                        {
                            enType = DynamicEnvironmentCodex.ObjectTypes.AmbientBird_Brown;
                        }
                        else
                        {
                            enType = DynamicEnvironmentCodex.ObjectTypes.AmbientBird_Black;
                        }
						Vector2 v2Add;
						// Points with X up to 324 are paired with a point 200 units to their left,
						// all others with one 200 units to their right. SetFlyIn gets that pair
						// and a value from 40 to 59 after the bird is created at (1000,1000).
						if (lv2BirdPositions[iSpawnBirdIndex].X <= (320 + 4))
						{
							v2Add = new Vector2(1,0);
						}
						else
						{
							v2Add = new Vector2(-1,0);
						}

						AmbientBird xBird = Program.game._EntityMaster_AddDynamicEnvironment(enType, new Vector2(1000, 1000)) as AmbientBird;
						xBird.SetFlyIn(lv2BirdPositions[iSpawnBirdIndex], lv2BirdPositions[iSpawnBirdIndex] - v2Add * 200, 40 + CAS.RandomInVisual.Next(20));
						// bDontFlyAway is set before each bird is stored in lxBirds, where
						// instructions 13 and 16 later call FlyAway.
						xBird.bDontFlyAway = true;
						lxBirds.Add(xBird);
                    }
				}
				// At tick 10 an owl gets the same start and end point, (292,173), and is not
				// stored in lxBirds, so the fly-away instructions never move it.
				if (iCounter == 10)
				{
					AmbientBird xBird = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AmbientBird_Owl, new Vector2(1000, 1000)) as AmbientBird;
					xBird.SetFlyIn(new Vector2(300 - 8, 173), new Vector2(300 - 8, 173), 120);
				}
			}
			if (iState == -4) //Cutscene: Spring But Frozen
			{
				// Removes at most 10 spikes per tick from the front of the list, so 300 spikes
				// clear within 30 ticks. Destroy is called on each one as a DamagingCrateArchetype
				// before it is flagged and dropped.
				for (int i = 0; i < 10; i++) //Destroy 10 per frame
				{
					if (lxCutsceneIceSpikes.Count > 0)
					{
						(lxCutsceneIceSpikes[0] as DamagingCrateArchetype).Destroy();
						lxCutsceneIceSpikes[0].bToBeDestroyed = true;
						lxCutsceneIceSpikes.RemoveAt(0);
					}
				}
				// At tick 5 each freeze effect switches to animation 1 and is flagged to be
				// destroyed at its end; at tick 30 every player goes back to animation 0.
				if (iCounter == 5)
				{
					for (int i = 0; i < lxFreezeEffects.Count; i++)
					{
						lxFreezeEffects[i].xRenderComponent.AsAnimated().SwitchAnimation(1);
						lxFreezeEffects[i].bDestroyAtEnd = true;
					}
				}
				if (iCounter == 30)
				{
					foreach (PlayerView xView in Program.game.dixPlayers.Values)
					{
						xView.xEntity.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
					}
				}
			}
			if (iState == -3) //Cutscene: Winter's Pranks (Prepare For Battle)
			{
				// Tick 1 asks the bagman stored under key 0, cast to SeasonChangeBagman, to switch
				// to winter centred 40 units above the boss; ticks 5 and 10 add particle circles
				// at the same point.
				if (iCounter == 1)
				{
					(Program.game.xEntityMaster.dbyxBagmen[0] as SeasonChangeBagman).ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Winter, xWinterFae.xTransform.v2Pos + new Vector2(0,-40));
				}
				if (iCounter == 5 || iCounter == 10)
				{
					Program.game._EffectMaster_AddEffect(new Effect_SeasonChangeParticleCircle("winter", xWinterFae.xTransform.v2Pos + new Vector2(0, -40)));
				}
				// From tick 30 on, every tick spawns wind along a 640-wide line through (320,0),
				// moving at speed 15. Each of the 4 passes adds layer 1 at virtual height -50,
				// layer 2 at 0 on even ticks only, layer 3 at 60, layer 4 at 120 and a snowflake
				// at 200. Layer 4 appears within 10 units of one end of the line, and the end
				// alternates with tick parity.
				if (iCounter >= 30)
				{
					float fWidth = 640;
					float fSpeed = 15;
					float fDist = fWidth / 2;
					Vector2 v2ForwardDir = new Vector2(0, 1);
					// A quarter turn of the downward forward direction gives a horizontal line, so
					// offsets from -fDist to +fDist spread the effects across the screen width.
					Vector2 v2LineDir = Utility.RotateDirectionVector(v2ForwardDir, (float)Math.PI/2);
					Vector2 v2Origin = new Vector2(320,0);
					float fEffectAlpha = 0.6f;
					//Layer 1
					for (int i = 0; i < 4; i++)
					{
						Vector2 v2Spawn = v2Origin + v2LineDir * ((-fDist) + (fWidth * (float)CAS.RandomInVisual.NextDouble()));
						_Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Spawn, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_WinterElder_IceWindEffect_Layer1, v2ForwardDir * fSpeed, 60, 10, 1.0f, RenderMaster.SubRenderLayer.Unregistered));
						// Each effect gets a rotation mod drawn between -0.01 and 0.01.
						xEffect.fRotationMod = -0.01f + 0.02f * (float)CAS.RandomInVisual.NextDouble();
						xEffect.xRenderComponent.fAlpha = fEffectAlpha;
						xEffect.xRenderComponent.fScale = 1.5f;
						xEffect.xRenderComponent.fVirtualHeight = -50;
						if ((iCounter % 2) == 0)
						{
							v2Spawn = v2Origin + v2LineDir * ((-fDist) + (fWidth * (float)CAS.RandomInVisual.NextDouble()));
							xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Spawn, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_WinterElder_IceWindEffect_Layer2, v2ForwardDir * fSpeed, 60, 10, 1.0f, RenderMaster.SubRenderLayer.Unregistered));
							xEffect.fRotationMod = -0.01f + 0.02f * (float)CAS.RandomInVisual.NextDouble();
							xEffect.xRenderComponent.fAlpha = fEffectAlpha;
							xEffect.xRenderComponent.fScale = 1.5f;
							xEffect.xRenderComponent.fVirtualHeight = 0;
						}
						v2Spawn = v2Origin + v2LineDir * ((-fDist) + (fWidth * (float)CAS.RandomInVisual.NextDouble()));
						xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Spawn, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_WinterElder_IceWindEffect_Layer3, v2ForwardDir * fSpeed, 60, 10, 1.0f, RenderMaster.SubRenderLayer.Unregistered));
						xEffect.fRotationMod = -0.01f + 0.02f * (float)CAS.RandomInVisual.NextDouble();
						xEffect.xRenderComponent.fAlpha = fEffectAlpha;
						xEffect.xRenderComponent.fScale = 1.5f;
						xEffect.xRenderComponent.fVirtualHeight = 60;
						if ((iCounter % 2) == 0)
						{
							v2Spawn = v2Origin + v2LineDir * ((-fDist) + (10 * (float)CAS.RandomInVisual.NextDouble()));
						}
						else
						{
							v2Spawn = v2Origin + v2LineDir * ((fDist) - (10 * (float)CAS.RandomInVisual.NextDouble()));
						}
						xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Spawn, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_WinterElder_IceWindEffect_Layer4, v2ForwardDir * fSpeed, 60, 10, 1.0f, RenderMaster.SubRenderLayer.Unregistered));
						xEffect.fRotationMod = -0.01f + 0.02f * (float)CAS.RandomInVisual.NextDouble();
						xEffect.xRenderComponent.fAlpha = fEffectAlpha;
						xEffect.xRenderComponent.fScale = 1.5f;
						xEffect.xRenderComponent.fVirtualHeight = 120;
						v2Spawn = v2Origin + v2LineDir * ((-(fDist * 1.1f)) + fDist * 1.1f * (float)CAS.RandomInVisual.NextDouble());
						xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Spawn, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_SnowFlakeA, v2ForwardDir * fSpeed, 60, 10, 1.0f, RenderMaster.SubRenderLayer.Unregistered));
						xEffect.fRotationMod = -0.01f + 0.02f * (float)CAS.RandomInVisual.NextDouble();
						xEffect.xRenderComponent.fVirtualHeight = 200;
					}
					// Every 10 ticks the camera shake eases off: 30 up to tick 100, 20 for ticks
					// 101–200, 10 for ticks 201–300, then 5.
					if ((iCounter % 10) == 0)
					{
						int iStrength = 30;
						if (iCounter > 300)
						{
							iStrength = 5;
						}
						else if (iCounter > 200)
						{
							iStrength = 10;
						}
						else if (iCounter > 100)
						{
							iStrength = 20;
						}
						Program.game.xCamera.SetShake(iStrength);
					}
					// On even ticks, while fewer than 300 spikes exist, up to 10 random points are
					// tried in the rectangle at (66,160) of size 509 by 206. A point is rejected
					// if it lies within 75 of (320,250) or hits a static collider with the Thrown
					// mask within radius 10.
					if ((iCounter % 2) == 0 && lxCutsceneIceSpikes.Count < 300)
					{
						
						int iStuck = 0;
						Vector2 v2Spawn = Vector2.Zero;
						while (iStuck < 10)
						{
							iStuck += 1;
							Vector2 v2TrySpawn = Utility.RandomizePositionInsideRectangle(new Rectangle(66, 160, (575 - 66), (412 - 206)), CAS.RandomInVisual);
							if (Vector2.Distance(new Vector2(320, 250), v2TrySpawn) < 75)
							{
								continue;
							}
							else if (Program.game._CollisionMaster_CheckVsStatic(v2TrySpawn, 10, (int)Collider.BitMasks.Thrown))
							{
								continue;
							}
							v2Spawn = v2TrySpawn;
							break;
						}

						// If all 10 tries fail, v2Spawn stays at Vector2.Zero and no spike is
						// added on this tick.
						if (v2Spawn != Vector2.Zero)
						{
							// Spikes are created with network messages turned off and are kept for
							// removal by state -4 or instruction 16.
							DynamicEnvironment xDE = Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)49, v2Spawn);
							xDE.bNetworkMessagesEnabled = false;
							lxCutsceneIceSpikes.Add(xDE);
						}
						
					}
				}
				// Tick 35 switches each player to animation 73 unless that animation is already
				// playing.
				if (iCounter == 35)
				{
					foreach (PlayerView xView in Program.game.dixPlayers.Values)
					{
						xView.xEntity.xRenderComponent.SwitchAnimation(73, Animation.CancelOptions.IgnoreIfPlaying);
					}
				}
				// Ticks 100 through 220 move each player down 0.25 per tick, which is 121 ticks or
				// 30.25 units in all.
				if (iCounter >= 100 && iCounter <= 220)
				{
					foreach (PlayerView xView in Program.game.dixPlayers.Values)
					{
						xView.xEntity.xTransform.v2Pos.Y += 0.25f;
					}
				}
				if (iCounter == 200)
				{
					foreach (PlayerView xView in Program.game.dixPlayers.Values)
					{
						// At tick 200 each freeze effect is given the player's own transform
						// object, so it follows that player; it is stored for later removal.
						SortedAnimated xStatusEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._StatusEffects_Freeze_Player, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
						xStatusEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
						xStatusEffect.xRenderComponent.fVirtualHeight = 5;
						lxFreezeEffects.Add(xStatusEffect);
					}
				}
				// Ticks 120, 140, 160, 180 and 200 deal iHP/(10 - p) with p = (iCounter - 120)/20,
				// so p runs from 0 to 4 and the cap at 8 is never reached. With iHP 100 at tick
				// 120 the hit is 10, and later hits divide whatever iHP then holds by 9, 8, 7 and
				// 6. Hits of 1 or less are skipped.
				if (iCounter >= (120) && iCounter < (220) && (iCounter%20) == 0)
				{
					// The flag is raised only around these damage calls and cleared right after
					// the loop.
					PlayerEntity.DontSendPlayerDamage = true;
					int iPercentageOfHP = (iCounter - 120)/20;
					if (iPercentageOfHP > 8)
					{
						iPercentageOfHP = 8;
					}
					foreach (PlayerView xView in Program.game.dixPlayers.Values)
					{
						int iDamageToDeal = (xView.xEntity.xBaseStats.iHP / (10 - iPercentageOfHP));
						if (iDamageToDeal > 1)
						{
							Program.game._Player_TakeDamage(xView, iDamageToDeal, (int)HitArchetype.DamageImmunityReason.NoImmunity);
						}
					}
					PlayerEntity.DontSendPlayerDamage = false;
				}
				else if (iCounter == 220)
				{
					PlayerEntity.DontSendPlayerDamage = true;
					foreach (PlayerView xView in Program.game.dixPlayers.Values)
					{
						int iDamageToDeal = xView.xEntity.xBaseStats.iHP - 1;
						if (iDamageToDeal > 0)
						{
							Program.game._Player_TakeDamage(xView, iDamageToDeal, (int)HitArchetype.DamageImmunityReason.NoImmunity);
						}
					}
					PlayerEntity.DontSendPlayerDamage = false;
				}
			}
			if (iState == -2) //Natural Casting
			{
				// While the boss plays animation 108, rendered frames 22 to 73 map fPartvis from 0
				// to 1, and the spawn interval 5 - (int)(4 * fPartvis) shrinks from 5 ticks to 2.
				// For example, frame 48 gives about 0.51, a modifier of 2 and a pair of orbs every
				// 3 ticks.
				if (xWinterFae.xRenderComponent.iActiveAnimation == 108)
				{
					int iCurrentVFXFrame = xWinterFae.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
					int iVFXStartFrame = 22;
					int iVFXEndFrame = 73;
					float fPartvis = (iCurrentVFXFrame - iVFXStartFrame) / (float)(iVFXEndFrame - iVFXStartFrame);
					if (fPartvis > 0 && fPartvis < 1)
					{
						int iOrbModifier = (int)(4 * fPartvis);
						if ((iCounter % (5 - iOrbModifier)) == 0)
						{
							// Each orb starts 100 times its half-length random vector away from a
							// point 14 units above the boss, opposite the direction it is given,
							// so it moves back toward that point.
							Vector2 v2Random = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 0.5f;
							Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xWinterFae.xTransform.v2Pos + new Vector2(0, -14) - (v2Random * 100), SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall, v2Random, 50, 10, 1.1f, RenderMaster.SubRenderLayer.Unregistered));
							v2Random = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 0.5f;
							Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xWinterFae.xTransform.v2Pos + new Vector2(0, -14) - (v2Random * 100), SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall, v2Random, 50, 10, 1.1f, RenderMaster.SubRenderLayer.Unregistered));
						}
					}
				}
			}
			NPC xNanivaEffect;
			if (iState == -1) //Naniva Casting
			{
				// Every fourth tick a ghost image of Naniva's current render component is left at
				// her position.
				if (iCounter % 4 == 0)
				{
					xNanivaEffect = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva] as NPC;
					Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xNanivaEffect.xTransform.v2Pos, xNanivaEffect.xRenderComponent));
				}
			}
			if (iState == 1)
			{
				// Once WinterFaeAI reports bReallyDead, the defeat timeline starts with the
				// counter reset.
				if ((xWinterFae.xBehaviour as Behaviours.WinterFaeAI).bReallyDead)
				{
					iState = 2;
					iCounter = 0;
				}
			}
			if (iState == 2)
			{
				// 60 ticks after death, story mode outside the refight arena loads the post-battle
				// cutscene and calls OnInstruction(1) to drop colBot. The refight arena and
				// RogueLike mode instead play animation 116 14 units higher, add the de-transform
				// effect and mark the boss defeated. Other game modes do nothing here.
				if (iCounter == 60)
				{

					if (CAS.GameMode == StateMaster.GameModes.Story)
					{
						if (CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
						{
							Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_SeasonTemple_PostWinterBossBattle);
							OnInstruction(1);
							return;
						}
						else
						{
							xWinterFae.bSyncNetworkPosition = false;
							xWinterFae.bSyncAnimationWithServer = false;
							xWinterFae.xRenderComponent.SwitchAnimation(116);
							xWinterFae.xTransform.v2Pos += new Vector2(0,-14);
							Program.game._EffectMaster_AddEffect(new SortedAnimated(xWinterFae.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_WinterElder_DeTransformEnd, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
							xWinterFae.bDefeated = true;
							xWinterFae.xCollisionComponent.UnregisterAll();
						}
					}
					else if (CAS.GameMode == StateMaster.GameModes.RogueLike) //Defeat.
					{
						// RogueLike mode registered both colliders in instruction 0, so both are
						// removed here. The boss collision component stays registered on this
						// path, whereas the refight arena path unregisters it.
						Program.game.xCollisionMaster.UnregisterStaticCollider(colTop);
						Program.game.xCollisionMaster.UnregisterStaticCollider(colBot);
						xWinterFae.bSyncNetworkPosition = false;
						xWinterFae.bSyncAnimationWithServer = false;
						xWinterFae.xRenderComponent.SwitchAnimation(116);
						xWinterFae.xTransform.v2Pos += new Vector2(0,-14);
						Program.game._EffectMaster_AddEffect(new SortedAnimated(xWinterFae.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_WinterElder_DeTransformEnd, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
						xWinterFae.bDefeated = true;
						Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._RogueLike_ReturnCamera);
					}
				}
			}
		}

		/// <summary>
		/// Dispatches on the instruction ID; no branch reads afParams.
		/// </summary>
		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)//Engage Battle!
			{
				// colBot covers (250,369) at 147 by 131 and is always registered; colTop covers
				// (283,97) at 74 by 47 and is registered only in RogueLike mode.
				colBot = new BoxCollider(new Rectangle(250, 369, 147, 131));
                Program.game.xCollisionMaster.RegisterStaticCollider(colBot);
                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                {
                    colTop = new BoxCollider(new Rectangle(283, 97, 74, 47));
                    Program.game.xCollisionMaster.RegisterStaticCollider(colTop);
                }
                
                // The new AI is what state 1 polls for bReallyDead on each tick.
                xWinterFae.xBehaviour = new Behaviours.WinterFaeAI(xWinterFae);
                (xWinterFae.xBehaviour as Behaviours.WinterFaeAI).StartBattle();
				xWinterFae.EnterBattle();

                iState = 1;
                // Stops any freezing-beam loop, as instruction 20 does.
                if (xFreezingBeamLoopCue != null)
                {
                    xFreezingBeamLoopCue.Stop();
                    xFreezingBeamLoopCue = null;
                }
			}
			else if (byInstructionID == 1) //Unregister collision.
			{
				// Removes colBot only; the story defeat path in state 2 reaches this branch.
				Program.game.xCollisionMaster.UnregisterStaticCollider(colBot);
				
			}
			else if (byInstructionID == 2) //Remove Particles
			{
				// Flags falling-particle watchers owned by the boss for destruction; they are not
				// removed from lxWatchers here.
				foreach (Watcher xWatcher in Program.game.xEntityMaster.lxWatchers)
				{
					if (xWatcher is ParticlesFallFrom)
					{
						if ((xWatcher as ParticlesFallFrom).xOwner == xWinterFae)
						{
							xWatcher.bToBeDestroyed = true;
						}
					}
				}
			}
			else if (byInstructionID == 3) //"Whiteout" effect on camera
			{
                // Any earlier whiteout is unregistered first, so only the new overlay is faded by
                // Update.
                if (xWhiteoutRC != null)
                {
                    xWhiteoutRC.Unregister();
                }
				xWhiteoutRC = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.White * 0.6f);
				Program.game.xRenderMaster.RegisterAboveSorted(xWhiteoutRC);
			}
			else if (byInstructionID == 4) //CUTSCENE: Naniva casting
			{
				// The counter is not reset here, so the ghost-image cadence follows the running
				// count.
				iState = -1;
			}
			else if (byInstructionID == 5) //Post-text state 0.
			{
				iState = 0;
				// Ends the timeline and flags Naniva's falling-particle watchers, such as the one
				// added by instruction 11.
				foreach (Watcher xWatcher in Program.game.xEntityMaster.lxWatchers)
				{
					if (xWatcher is ParticlesFallFrom)
					{
						if ((xWatcher as ParticlesFallFrom).xOwner == Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva])
						{
							xWatcher.bToBeDestroyed = true;
						}
					}
				}
			}
			else if (byInstructionID == 6)//CUTSCENE: Winter Fae natural casting
			{
				// Starts the winter orb particles handled in state -2.
				iState = -2;
			}
			else if (byInstructionID == 7) //CUTSCENE: Naniva spell deactivation and leaf extinguishing
			{
				// Ends the leaf stream of state -6 and stops its loop if one was started.
				iState = 0;
				if (cueNanivaLeafLoop != null)
				{
					cueNanivaLeafLoop.Stop();
				}
			}
			else if (byInstructionID == 8) //CUTSCENE: Winter's Pranks
			{
				// Starts the winter timeline of state -3 from tick 0.
				iState = -3;
				iCounter = 0;
			}
			else if (byInstructionID == 9) //CUTSCENE: Spring But Frozen
			{
				// Stops the glitter, starts the spike and freeze-effect removal of state -4 and
				// switches the season to spring, centred on Naniva.
				iNanivaGlitterState = 0;
				iState = -4;
				iCounter = 0;
				(Program.game.xEntityMaster.dbyxBagmen[0] as SeasonChangeBagman).ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Spring, Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva].xTransform.v2Pos);
			}
			else if (byInstructionID == 10) //CUTSCENE: Naniva chants with glitter
			{
				iNanivaGlitterState = 1;
			}
			else if (byInstructionID == 11) //Glitter particles fall from Naniva.
			{
				// Adds a watcher that drops Naniva glitter from a small rectangle above her origin
				// with a downward drift of 0.25; instruction 5 removes it.
				Program.game._EntityMaster_AddWatcher(new ParticlesFallFrom(Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva], SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva, 16, new Rectangle(-5, -13, 10, 6), new Vector2(0, 0.25f), 40, 5, 1.0f, 0f), true);
			}
			else if (byInstructionID == 12) //Birds flying away + bird spawn bagman step 01
			{
				// The chirp bagman is added under key 50, which instructions 13 and 16 look up.
				// Shuffling the positions changes which spot each bird lands on from one run to
				// the next.
				iState = -5;
				iCounter = 0;
				Program.game._EntityMaster_AddBagman(new PlayCueOnIntervals("RandomBirdchirp", 160, 220), 50);
				Utility.ShuffleList<Vector2>(lv2BirdPositions);
			}
			else if (byInstructionID == 13) //Bird flight away from world state.
			{
				// Each bird is pointed away from (252,218) before FlyAway, the list is emptied and
				// the chirp bagman under key 50 gets instruction 0.
				for (int i = 0; i < lxBirds.Count; i++)
				{
					lxBirds[i].v2TravelDirection = Utility.Normalize(lxBirds[i].xTransform.v2Pos - new Vector2(252, 218));
					lxBirds[i].FlyAway();
				}
				lxBirds.Clear();
				if (Program.game.xEntityMaster.dbyxBagmen.ContainsKey(50))
				{
					Program.game.xEntityMaster.dbyxBagmen[50].OnInstruction(0);
				}
			}
			else if (byInstructionID == 14) //Starts when Naniva cast and keeps shooting leaves
			{
				// Starts the leaf stream of state -6 with its sound loop.
				iState = -6;
				iCounter = 0;
				cueNanivaLeafLoop = Program.game.xSoundSystem.PlayTrackableInterfaceCue("NanivaShootsLeaves_Loop");

			}
			else if (byInstructionID == 15) //Sets end of seasons flag, updates quest, disables teleport.
			{
				// Marks the end of the seasons, completes the special quest objective and adds a
				// teleport-disable reason.
				Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._Unique_Winter_EndOfSeasons);
				Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_DefeatSeasonArtifact, true);
				Program.game.xLevelMaster.AddTeleportDisableReason("EndOfSeasonTemple");
			}
			else if (byInstructionID == 16) //Cleanup in a story script cutscene.
			{
				// Undoes every cutscene effect: it stops the leaf loop, sends the birds away,
				// notifies the chirp bagman, removes all spikes at once, ends the freeze effects,
				// resets player animations, restores spring, removes the flash overlay and returns
				// to idle.
				if (cueNanivaLeafLoop != null)
				{
					cueNanivaLeafLoop.Stop();
				}
				for (int i = 0; i < lxBirds.Count; i++)
				{
					lxBirds[i].v2TravelDirection = Utility.Normalize(lxBirds[i].xTransform.v2Pos - new Vector2(252, 218));
					lxBirds[i].FlyAway();
				}
				if (Program.game.xEntityMaster.dbyxBagmen.ContainsKey(50))
				{
					Program.game.xEntityMaster.dbyxBagmen[50].OnInstruction(0);
				}
				while (lxCutsceneIceSpikes.Count > 0)
				{
					(lxCutsceneIceSpikes[0] as DamagingCrateArchetype).Destroy();
					lxCutsceneIceSpikes[0].bToBeDestroyed = true;
					lxCutsceneIceSpikes.RemoveAt(0);
				}
				for (int i = 0; i < lxFreezeEffects.Count; i++)
				{
					lxFreezeEffects[i].xRenderComponent.AsAnimated().SwitchAnimation(1);
					lxFreezeEffects[i].bDestroyAtEnd = true;
				}
				foreach (PlayerView xView in Program.game.dixPlayers.Values)
				{
					xView.xEntity.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
				}

				// The season bagman is found by type here rather than by key 0, and spring is set
				// only when it exists and is not already in spring.
				SeasonChangeBagman xFaeGuardian = Program.game._EntityMaster_GetBagmanOfType<SeasonChangeBagman>();
				if (xFaeGuardian != null && (xFaeGuardian.enCurrentSeason != RenderMaster.PlayfieldRenderPass.Season_Spring))
				{
					xFaeGuardian.ChangeSeason(RenderMaster.PlayfieldRenderPass.Season_Spring, new Vector2(326,215));
				}
				if (xOverlayRC != null)
				{
					xOverlayRC.Unregister();
				}
				iState = 0;
			}
			else if (byInstructionID == 17) //Start playing Winter wind
			{
				// Any running loops are stopped first, so repeated calls leave one of each
				// playing.
				if (xWindLoopCue != null)
				{
					xWindLoopCue.Stop();
					xWindLoopCue = null;
					

				}
				if (xAutumnWindLoopCue != null)
				{
					xAutumnWindLoopCue.Stop();
					xAutumnWindLoopCue = null;
				}
				xWindLoopCue = Program.game.xSoundSystem.PlayTrackableInterfaceCue("Winter_Ultrastorm_Loop");
				xAutumnWindLoopCue = Program.game.xSoundSystem.PlayTrackableInterfaceCue("WindLoop");
			}
			else if (byInstructionID == 18)// Stop playing Winter wind
			{
				// Stops both wind loops started by instruction 17.
				if (xWindLoopCue != null)
				{
					xWindLoopCue.Stop();
					xWindLoopCue = null;
				}
				if (xAutumnWindLoopCue != null)
				{
					xAutumnWindLoopCue.Stop();
					xAutumnWindLoopCue = null;
				}
			}
			else if (byInstructionID == 19) //Lightning strike.
			{
                // The flash overlay is registered above all render components, and state -7 then
                // steps its colour from tick 0.
                iState = -7;
				iCounter = 0;
				xOverlayRC = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black * 0.3f);
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xOverlayRC);
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(290, 189), SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_GauntletLightningStrike, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // The sound plays at (283,189), close to the strike effect at (290,189).
                Program.game.xSoundSystem.PlayCue("Cloud_attack", new Vector2(283, 189));
			}
			else if (byInstructionID == 20)
			{
				// Stops the freezing-beam loop if one is set, and clears the field.
				if (xFreezingBeamLoopCue != null)
				{
					xFreezingBeamLoopCue.Stop();
					xFreezingBeamLoopCue = null;
				}
			}
		}
	}
}
