/*
 * Runs scripted Winterland events: a grave examine trigger, a wall of animated trees that blocks a
 * path and later moves aside, and a staged glowing fade-out of the Winterland_Dabi NPC.
 * OnInstruction receives numeric IDs and mostly just sets state and counters, and Update advances
 * that state once per call. The trees use iState and iCounter, and the Dabi sequence uses
 * iGhostBranDiState and iGhostBranDiCounter. Tree instructions act only on whatever
 * AddBlockingTrees put into lxThemTrees. Other IDs swap Naniva's behaviour, complete quest
 * objectives, damage a named enemy and remove the tree collider.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Behaviours;
using Quests;

namespace Bagmen
{
	public class WinterLandBagman : Bagman
	{
		/// <summary>
		/// Builds an examine trigger over the grave box (760,83 to 774,116) that sets
		/// _Event_GotTriskele for the local player, and adds an examine emote icon at its top.
		/// </summary>
		public void AddGraveInspect()
		{
			FlagInteractionTrigger xGraveTrigger = (SoG.Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Special_FlagInteractionTrigger, Vector2.Zero) as FlagInteractionTrigger);
			xGraveTrigger.SetInfo(new BoxCollider(new Rectangle(760, 83, 14, 33)), 0, FlagCodex.FlagID._Event_GotTriskele, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
			// Only collision layer 2 can interact. RemoveGraveInspect turns the trigger off by
			// clearing this mask to 0.
			xGraveTrigger.colInteractCollider.ibitLayers = Utility.CreateIntMask(new int[]
			{
				2
			});
			xGraveTrigger.bIsPlate = true;
			xGraveTrigger.bEnforceDirection = true;
			xGraveTrigger.bClientForwardOnly = true;
			this.xGraveTrigger = xGraveTrigger;
			// Animation 1 is selected right after the emote effect is created, so it does not
			// begin on its default animation.
			this.xGraveInspectIcon = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(767f, 83f), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Examine, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
			this.xGraveInspectIcon.xRenderComponent.AsAnimated().SwitchAnimation(1);
		}

		/// <summary>
		/// Both null checks let this run even if AddGraveInspect never did. The fields keep their
		/// references afterwards.
		/// </summary>
		public void RemoveGraveInspect()
		{
			if (this.xGraveTrigger != null)
			{
				this.xGraveTrigger.colInteractCollider.ibitLayers = 0;
			}
			if (this.xGraveInspectIcon != null)
			{
				this.xGraveInspectIcon.bToBeDestroyed = true;
			}
		}

		public override void OnAdd()
		{
			// The grave is offered only in WinterLand_Left, after _Unique_Winterland_DabiKilled is
			// set and before _Event_GotTriskele is set.
			if (CAS.CurrentZone != Level.ZoneEnum.WinterLand_Left || !CAS.Flags.Contains(FlagCodex.FlagID._Unique_Winterland_DabiKilled) || CAS.Flags.Contains(FlagCodex.FlagID._Event_GotTriskele))
			{
				return;
			}
			this.AddGraveInspect();
		}

		public void AddBlockingTrees()
		{
			// The fixed seed 5 gives the same tree layout every time.
			Random rand = new Random(5);
			Rectangle rec = new Rectangle(45, 0, 120, 330);
			// Rows at y offsets 0 to 330 and columns at x offsets 0 to 120, both in steps of 30,
			// give 12 by 5, which is 60 trees. Each is jittered by -15 to +14 on both axes. For
			// example, the first tree's X is 45 + 0 - 15 + Next(30), so it falls between 30 and
			// 59.
			for (int i = 0; i <= rec.Height; i += 30)
			{
				for (int j = 0; j <= rec.Width; j += 30)
				{
					this.AddBlockingTreeLol(new Vector2(rec.X + j - 15 + rand.Next(30), rec.Y + i - 15 + rand.Next(30)));
				}
			}
			this.AddBlockingTreeLol(new Vector2(180f, 336f));
			this.AddBlockingTreeLol(new Vector2(157f, 331f));
			// The trees are only effects, so this layer-1 static box is what physically blocks the
			// path. Instruction 30 unregisters it.
			this.colTreeBlockadeCollider = new BoxCollider(new Rectangle(47, 287, 204, 58));
			this.colTreeBlockadeCollider.ibitLayers = 1;
			Program.game.xCollisionMaster.RegisterStaticCollider(this.colTreeBlockadeCollider);
		}

		private void AddBlockingTreeLol(Vector2 v2Pos)
		{
			// iType only counts the trees added and is not read anywhere else.
			this.iType++;
			this.lxThemTrees.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_Winterland_WalkingTree01, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
		}

		public override void Update()
		{
			// The Dabi sequence is updated only while its scene flag is set and the zone is
			// WinterLand_Left.
			if (CAS.Flags.Contains(FlagCodex.FlagID._Unique_Winterland_DabiDisappearsScene) && CAS.CurrentZone == Level.ZoneEnum.WinterLand_Left)
			{
				this.UpdateDabiDisappears();
			}
			// In state 1, each frame switches to animation 1 every tree whose index mod 20 equals
			// iCounter. That wakes all trees in 20 groups over frames 0 to 19. The counter then
			// idles until 120, and the trees rest in state 2.
			if (this.iState == 1)
			{
				for (int i = 0; i < this.lxThemTrees.Count; i++)
				{
					if (i % 20 == this.iCounter)
					{
						this.lxThemTrees[i].xRenderComponent.AsAnimated().SwitchAnimation(1);
					}
				}
				this.iCounter++;
				if (this.iCounter >= 120)
				{
					this.iCounter = 0;
					this.iState = 2;
					return;
				}
			}
			else if (this.iState == 3)
			{
				// In state 3 the counter is incremented first, so the trees move 1 px left on
				// counts 1 through 99. At count 100 they switch to animation 3 and stop in state
				// 4.
				this.iCounter++;
				if (this.iCounter < 100)
				{
					for (int j = 0; j < this.lxThemTrees.Count; j++)
					{
						this.lxThemTrees[j].xTransform.v2Pos.X -= 1f;
					}
				}
				if (this.iCounter == 100)
				{
					this.iState = 4;
					for (int k = 0; k < this.lxThemTrees.Count; k++)
					{
						this.lxThemTrees[k].xRenderComponent.AsAnimated().SwitchAnimation(3);
					}
				}
			}
		}

		public void UpdateDabiDisappears()
		{
			// The method does nothing while no Winterland_Dabi named entity exists. Later states
			// read npc without a further check.
			if (!Program.game.xLevelMaster.denxNamedEntities.ContainsKey(NPCCodex.NPCTypes.Winterland_Dabi))
			{
				return;
			}
			SoG.NPC npc = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Winterland_Dabi] as SoG.NPC;
			// State 4 is checked before state 3. This way the 3-to-4 switch below starts counting
			// on the next call rather than the same one. After 30 frames, it clears the cutscene
			// bBreak flag and returns to idle state 0.
			if (this.iGhostBranDiState == 4)
			{
				this.iGhostBranDiCounter++;
				if (this.iGhostBranDiCounter == 30)
				{
					Program.game.xCutsceneMaster.bBreak = false;
					this.iGhostBranDiState = 0;
				}
			}
			if (this.iGhostBranDiState == 3)
			{
				this.iGhostBranDiCounter++;
				// State 3 is reached when the fade ends, and it waits 40 frames before state 4.
				if (this.iGhostBranDiCounter == 40)
				{
					this.iGhostBranDiState = 4;
					this.iGhostBranDiCounter = 0;
				}
			}
			// State 2 waits until the NPC's current animation is rendering frame 0 or lower, then
			// switches it to animation 210 and goes idle.
			if (this.iGhostBranDiState == 2 && npc.xRenderComponent.GetCurrentAnimation().iRenderedFrame <= 0)
			{
				npc.xRenderComponent.SwitchAnimation(210);
				this.iGhostBranDiState = 0;
			}
			// States 10 to 15 are glow steps. As the step rises, particles come more often, each
			// pulse is shorter and the white grade is stronger. For example, step 2 gives an
			// interval of 24, a duration of 26 and a grade that eases from 0.2 to 0.5.
			if (this.iGhostBranDiState >= 10)
			{
				this.iGhostBranDiCounter++;
				int iStep = this.iGhostBranDiState - 10;
				int iInterval = 30 - iStep * 3;
				float fDuration = 30 - iStep * 2;
				float fMaxGrade = 0.3f + iStep * 0.1f;
				// The interval never exceeds the duration and the counter resets at the duration,
				// so exactly one particle burst fires per pulse, at counter == iInterval.
				if (this.iGhostBranDiCounter % iInterval == 0)
				{
					Vector2 v2Pos = new Vector2(npc.xTransform.v2Pos.X - 10f + CAS.RandomInVisual.Next(20), npc.xTransform.v2Pos.Y - 25f + CAS.RandomInVisual.Next(25));
					for (int i = 0; i < 1; i++)
					{
						_Effect_MovingAnimated xGlitter = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter, new Vector2(0.1f + (float)CAS.RandomInVisual.NextDouble() * 0.1f, -1f), 30, 20, new Vector2(1.07f, 0.93f), RenderMaster.SubRenderLayer.Unregistered));
						xGlitter.bMoveOffsetNotPosition = true;
						xGlitter.xRenderComponent.fAlpha = 0.5f + (float)CAS.RandomInVisual.NextDouble() * 0.3f;
						xGlitter.xRenderComponent.fVirtualHeight = 200f;
						Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_GhostDisappearTrail, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
					}
					v2Pos = new Vector2(npc.xTransform.v2Pos.X - 10f + CAS.RandomInVisual.Next(20), npc.xTransform.v2Pos.Y - 25f + CAS.RandomInVisual.Next(25));
					SoG._Effect_MovingAnimated xOrbParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos + new Vector2(0f, -6f), SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall, new Vector2(0f, -0.5f), 100, 0, 0.94f, RenderMaster.SubRenderLayer.AboveSorted));
					xOrbParticle.xRenderComponent.fAlpha = 0.2f * npc.xRenderComponent.fAlpha;
				}
				float fMinGrade = iStep * 0.1f;
				float fWhiteGrade = Utility.Percent_RealAndragrad(this.iGhostBranDiCounter / fDuration) * (fMaxGrade - fMinGrade) + fMinGrade;
				// WhiteGrade is written only if FlashWhite really became the active effect.
				npc.xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 2);
				if (npc.xRenderComponent.xEffectWrapper == Program.game.dsxEffects["FlashWhite"])
				{
					npc.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fWhiteGrade;
				}
				// At the end of each pulse, the same step repeats until instruction 51 sets
				// bNowDisappear. After that, each pulse advances one step, and step 5 hands over
				// to the fade in state 1.
				if (iGhostBranDiCounter >= fDuration)
				{
					if (!this.bNowDisappear)
					{
						this.iGhostBranDiCounter = 0;
					}
					else if (iStep < 5)
					{
						this.iGhostBranDiState++;
						this.iGhostBranDiCounter = 0;
					}
					else
					{
						this.iGhostBranDiState = 1;
						this.iGhostBranDiCounter = 0;
					}
				}
			}
			if (this.iGhostBranDiState == 1)
			{
				// The fade lasts 200 frames. When the counter reaches 200, state 3 begins and the
				// method returns before drawing, so the last frame keeps the alpha from frame 199.
				float fFadeDuration = 200f;
				this.iGhostBranDiCounter++;
				if (iGhostBranDiCounter >= fFadeDuration)
				{
					this.iGhostBranDiState = 3;
					this.iGhostBranDiCounter = 0;
					return;
				}
				float fFadeProgress = iGhostBranDiCounter / fFadeDuration;
				npc.xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 2);
				if (npc.xRenderComponent.xEffectWrapper == Program.game.dsxEffects["FlashWhite"])
				{
					float fPulseGrade = 1f;
					int iPulseFrame = this.iGhostBranDiCounter % 20;
					// The white grade pulses on a 20-frame cycle. The eased value is capped at 1
					// and then mapped into the upper half, so it never exceeds 1.
					fPulseGrade = Math.Min(1f, Utility.Percent_RealAndragrad(iPulseFrame / 20f)) * 0.5f + 0.5f;
					npc.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fPulseGrade;
				}
				npc.xRenderComponent.fAlpha = 1f - fFadeProgress;
				if (this.iGhostBranDiCounter % 12 == 0)
				{
					// Every 12 frames a trail particle appears up to 16 px from the NPC in a
					// random direction.
					Vector2 v2TrailPos = npc.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 16f;
					Program.game._EffectMaster_AddEffect(new SortedAnimated(v2TrailPos, SortedAnimated.SortedAnimatedEffects.Particle_GhostDisappearTrail, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
				}
				// The visible cell height shrinks with fade progress. The source offset and the
				// render offset are both shifted by the lost height, so the sprite is cut down
				// from the top while the bottom stays in place. For example, a 40 px cell at 25%
				// progress keeps 30 px, shifting the source by cellRenderHeight - 30 and setting
				// the render offset Y to 22.
				int iCellHeight = (int)(npc.xRenderComponent.GetCurrentAnimation().iCellHeight * (1f - fFadeProgress));
				npc.xRenderComponent.GetCurrentAnimation().iOffsetYOverride = npc.xRenderComponent.GetCurrentAnimation().iCellRenderHeight - iCellHeight;
				npc.xRenderComponent.v2OffsetRenderPos.Y = 48 - iCellHeight + 4;
				// Particles follow the shrinking top edge only while more than 10 px remain.
				if (iCellHeight > 10)
				{
					float fTopY = npc.xTransform.v2Pos.Y - iCellHeight + 11f;
					if (this.iGhostBranDiCounter % 12 == 0)
					{
						Vector2 v2Pos = new Vector2(npc.xTransform.v2Pos.X - 10f + CAS.RandomInVisual.Next(20), npc.xTransform.v2Pos.Y - 25f + CAS.RandomInVisual.Next(25));
						Vector2 v2TopPos = new Vector2(npc.xTransform.v2Pos.X - 10f + CAS.RandomInVisual.Next(20), fTopY);
						SoG._Effect_MovingAnimated xGlitterTop = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2TopPos, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter, new Vector2(0.1f + (float)CAS.RandomInVisual.NextDouble() * 0.1f, -1f), 30, 20, new Vector2(1.07f, 0.93f), RenderMaster.SubRenderLayer.Unregistered));
						xGlitterTop.bMoveOffsetNotPosition = true;
						xGlitterTop.xRenderComponent.fAlpha = 0.5f + (float)CAS.RandomInVisual.NextDouble() * 0.3f;
						xGlitterTop.xRenderComponent.fVirtualHeight = 200f;
						Program.game._EffectMaster_AddEffect(new SortedAnimated(v2TopPos, SortedAnimated.SortedAnimatedEffects.Particle_GhostDisappearTrail, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
						SoG.SortedAnimated xOrbTop = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2TopPos + new Vector2(0f, -6f), SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
						xOrbTop.xRenderComponent.fAlpha = 0.2f;
					}
					for (int j = 0; j < 1; j++)
					{
						Vector2 v2ParticlePos = new Vector2(npc.xTransform.v2Pos.X - 10f + CAS.RandomInVisual.Next(20), fTopY);
						SoG._Effect_MovingAnimated xTopParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2ParticlePos + new Vector2(0f, -6f), SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall, new Vector2(0f, -0.5f), 100, 0, 0.94f, RenderMaster.SubRenderLayer.AboveSorted));
						xTopParticle.xRenderComponent.fAlpha = 0.2f * npc.xRenderComponent.fAlpha;
					}
				}
				// The frame rectangle is rebuilt here so that the offset override just set takes
				// effect.
				npc.xRenderComponent.GetCurrentAnimation().UpdateRecCurrentFrame();
			}
		}

		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			// ID 0 calls OnLevelUnload on Naniva when she has an NPC_Naniva behaviour, then
			// replaces it with StaticBehaviour. ID 5 gives her back a following NPC_Naniva.
			if (byInstructionID == 0)
			{
				SoG.NPC xNaniva = (SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva] as SoG.NPC);
				if (xNaniva.xBehaviour is NPC_Naniva)
				{
					(xNaniva.xBehaviour as NPC_Naniva).OnLevelUnload();
				}
				xNaniva.xBehaviour = new StaticBehaviour();
				return;
			}
			if (byInstructionID == 1)
			{
				// Starts the staggered tree wake-up handled by state 1 in Update.
				this.iState = 1;
				this.iCounter = 0;
				return;
			}
			if (byInstructionID == 2)
			{
				// Switches trees to animation 2 and starts the 100-frame slide of state 3.
				for (int i = 0; i < this.lxThemTrees.Count; i++)
				{
					this.lxThemTrees[i].xRenderComponent.AsAnimated().SwitchAnimation(2);
				}
				this.iState = 3;
				this.iCounter = 0;
				return;
			}
			if (byInstructionID == 3)
			{
				// Skips to the end of the slide. During a slide, trees jump the distance left (100
				// - iCounter) and the slide is marked done. After a finished slide they do not
				// move. From any other state they jump the full 100 px.
				int iDistance = 100;
				if (this.iState == 3)
				{
					iDistance = 100 - this.iCounter;
					this.iState = 4;
				}
				else if (this.iState == 4)
				{
					iDistance = 0;
				}
				for (int j = 0; j < this.lxThemTrees.Count; j++)
				{
					this.lxThemTrees[j].xRenderComponent.xTransform.v2Pos.X -= iDistance;
					this.lxThemTrees[j].xRenderComponent.AsAnimated().SwitchAnimation(3);
				}
				return;
			}
			else if (byInstructionID == 4)
			{
				// ID 4 behaves exactly like ID 5.
				this.OnInstruction(5, new float[0]);
				return;
			}
			else
			{
				if (byInstructionID == 5)
				{
					SoG.NPC xNaniva = (SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva] as SoG.NPC);
					xNaniva.xBehaviour = new NPC_Naniva(xNaniva);
					(xNaniva.xBehaviour as NPC_Naniva).xFollowView = CAS.LocalPlayer;
					return;
				}
				if (byInstructionID == 6)
				{
					SoG.Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._DoStuff_FindSantaFaeEntrance, true);
					return;
				}
				if (byInstructionID == 10)
				{
					return;
				}
				if (byInstructionID == 11)
				{
					// ID 11 deals 2667 damage to the GuestOrSign01 entity, cast to Enemy, using a
					// hit built from a blank EntityShell with breaking power 10.
					SoG.Enemy enemy = (SoG.Enemy)SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01];
					enemy.iHitEffect = 10;
					AttackPhase xHitInfo = new AttackPhase(new EntityShell());
					xHitInfo.xStats.iBreakingPower = 10;
					Program.game._Enemy_TakeDamage(enemy, 2667, 0, xHitInfo);
					return;
				}
				if (byInstructionID == 20)
				{
					SoG.Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._TalkTo_MrsClaus, true);
					SoG.Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._DoStuff_FindEssenceOfSpring, true);
					return;
				}
				if (byInstructionID == 30)
				{
					// ID 30 opens the path: it removes the blockade collider, completes the path
					// objective and adds the _Global_EssenceOfSpring session flag.
					SoG.Program.game.xCollisionMaster.UnregisterStaticCollider(this.colTreeBlockadeCollider);
					SoG.Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._DoStuff_OpenSantaFaePath, true);
					SoG.Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._Global_EssenceOfSpring);
					return;
				}
				if (byInstructionID == 50)
				{
					// ID 50 starts the glow loop at step 0. It repeats until ID 51.
					this.iGhostBranDiState = 10;
					this.iGhostBranDiCounter = 0;
					return;
				}
				if (byInstructionID == 51)
				{
					this.bNowDisappear = true;
					return;
				}
				if (byInstructionID == 52)
				{
					SoG.NPC xDabi = (SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Winterland_Dabi] as SoG.NPC);
					// ID 52 moves Dabi to (0,-1000) and offers the grave. ID 54 does the same move
					// without the grave.
					xDabi.xTransform.SetBoth(new Vector2(0f, -1000f));
					this.AddGraveInspect();
					return;
				}
				if (byInstructionID == 53)
				{
					this.RemoveGraveInspect();
					return;
				}
				// Any ID not handled above is ignored.
				if (byInstructionID != 54)
				{
					return;
				}
				SoG.NPC xHiddenDabi = (SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Winterland_Dabi] as SoG.NPC);
				xHiddenDabi.xTransform.SetBoth(new Vector2(0f, -1000f));
				return;
			}
		}

		/// <summary>
		/// Frame counter for the tree state machine, reset by instructions 1 and 2.
		/// </summary>
		public int iCounter;

		/// <summary>
		/// Tree phase: 0 before any instruction, 1 waking, 2 awake, 3 sliding, 4 moved.
		/// </summary>
		private int iState;

		public SoG.Collider colTreeBlockadeCollider;

		private int iType;

		public List<SoG.SortedAnimated> lxThemTrees = new List<SoG.SortedAnimated>();

		/// <summary>
		/// Dabi phase: 0 idle, 1 fading, 2 waiting to switch animation, 3 and 4 timed waits, 10 to
		/// 15 glow steps.
		/// </summary>
		private int iGhostBranDiState;

		private int iGhostBranDiCounter;

		/// <summary>
		/// Once set by instruction 51, it lets the glow steps advance instead of looping.
		/// </summary>
		private bool bNowDisappear;

		private SoG.SortedAnimated xGraveInspectIcon;

		private FlagInteractionTrigger xGraveTrigger;
	}
}
