/*
 * Applies numbered cutscene and boss-fight instructions to the entities, effects, sound cues and
 * render components that this bagman holds in shared fields. A single if/else chain on
 * byInstructionID picks one branch per call. Most branches set iState and reset iCounter to 0, so
 * that per-state timing starts over from zero in the new phase. Several branches depend on earlier
 * ones: instruction 3 creates the Braazlet charge orb that 1, 4 and 9 flag for destruction, 6
 * starts the charge loop cue that 1 and 5 stop, 30 sets up the window used by 31 and 32, and 35
 * starts the time freeze that 44 and 45 can end.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
	public partial class EndGame_ZhamlaTombBagman : Bagman
	{
		/// <summary>
		/// Only instructions 31 and 32 read afParams. Callers sending 31 must pass at least two
		/// values, and callers sending 32 at least three; every other ID ignores the array.
		/// </summary>
		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			// IDs with no branch here, such as 7, 8, 13 to 19, 28, 29 or anything above 49, fall
			// through the chain and do nothing, and 27 has an empty body.
			if (byInstructionID == 0)  //Visuals for Dad's Defeat
			{
				// Dad is dropped to a virtual height of 0 and his behaviour is switched off, so
				// the cutscene action and the slowed artifact speed factors below are set by hand
				// rather than chosen by the AI.
				xDad.xRenderComponent.fVirtualHeight = 0;
				xDad.xBehaviour.bActive = false;
				((xDad.xBehaviour as Behaviours.DadBossAI).enCurrentAction) = Behaviours.DadBossAI.Action.Cutscene_OpenForDamage;
				((xDad.xBehaviour as Behaviours.DadBossAI).xBraazletFlyW.fSpeedFactor) = 0.05f;
				((xDad.xBehaviour as Behaviours.DadBossAI).xBrandFlyW.fSpeedFactor) = 0.05f;
				((xDad.xBehaviour as Behaviours.DadBossAI).xCrownFlyW.fSpeedFactor) = 0.05f;
				((xDad.xBehaviour as Behaviours.DadBossAI).xGaantletFlyW.fSpeedFactor) = 0.05f;
				((xDad.xBehaviour as Behaviours.DadBossAI).xAmaletFlyW.fSpeedFactor) = 0.05f;

				// These immunities keep Dad from being chilled, stunned or killed during the
				// cutscene. Instruction 10 turns chill and death immunity back off and keeps stun
				// immunity on.
				xDad.bSubtleHitEffects = true;
				xDad.xBaseStats.bChillImmunity = true;
				xDad.xBaseStats.bStunImmune = true;
				xDad.xBaseStats.bDeathImmune = true;
			}
			else if (byInstructionID == 1)  //Actual Fight Start
			{
				// The loop cue is started by instruction 6; setting the field to null after Stop
				// lets instruction 5 or a repeated 1 skip it.
				if (cueDadChargeArtifactLoop != null) { cueDadChargeArtifactLoop.Stop(); cueDadChargeArtifactLoop = null; }
				// The charge orb only exists if instruction 3 has run, hence the null check. The
				// field is not cleared, so later branches may flag the same effect again.
				if (xBraazletChargeEffect != null) { xBraazletChargeEffect.bToBeDestroyed = true; }
				// Unlike the orb, these two summon charges are flagged with no null check, so both
				// must exist when instruction 1 runs.
				xPapaSummonCharge.bToBeDestroyed = true;
				xSarkofagSummonCharge.bToBeDestroyed = true;

				(xDad.xBehaviour as Behaviours.DadBossAI).xBraazletFlyW.v2CurrentOffsetFromDad = (xDad.xBehaviour as Behaviours.DadBossAI).xBraazletFlyW.v2DefaultOffset;
				(xDad.xBehaviour as Behaviours.DadBossAI).xBrandFlyW.v2CurrentOffsetFromDad = (xDad.xBehaviour as Behaviours.DadBossAI).xBrandFlyW.v2DefaultOffset;
				(xDad.xBehaviour as Behaviours.DadBossAI).xCrownFlyW.v2CurrentOffsetFromDad = new Vector2(0, 0);
				(xDad.xBehaviour as Behaviours.DadBossAI).xGaantletFlyW.v2CurrentOffsetFromDad = (xDad.xBehaviour as Behaviours.DadBossAI).xGaantletFlyW.v2DefaultOffset;
				(xDad.xBehaviour as Behaviours.DadBossAI).xAmaletFlyW.v2CurrentOffsetFromDad = new Vector2(-17, 0);
				(xDad.xBehaviour as Behaviours.DadBossAI).xBraazletFlyW.bBobbing = true;
				(xDad.xBehaviour as Behaviours.DadBossAI).xBrandFlyW.bBobbing = true;
				(xDad.xBehaviour as Behaviours.DadBossAI).xCrownFlyW.bBobbing = true;
				(xDad.xBehaviour as Behaviours.DadBossAI).xGaantletFlyW.bBobbing = true;
				(xDad.xBehaviour as Behaviours.DadBossAI).xAmaletFlyW.bBobbing = true;

				// Each summon effect's render component is handed to a ScaleOutRenderComponent
				// watcher with a length of 30. The effects themselves are not flagged here, and
				// clearing the list afterwards leaves it empty for any later summon.
				for (int j = 0; j < lxPapaSummonEffects.Count; j++)
					SoG.Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(lxPapaSummonEffects[j].xRenderComponent, 30, 1f, false));
				lxPapaSummonEffects.Clear();

				// The fight restarts from state 0 with full HP, so damage Dad took while in
				// Cutscene_OpenForDamage does not carry over.
				iState = 0;
				iCounter = 0;
				xDad.xBaseStats.iHP = xDad.xBaseStats.iMaxHP;
			}
			else if (byInstructionID == 2)  //Start Dialogue for Dad's Defeat
			{
				// The bubble text is looked up by key in the "DialogueSnippets" set and placed at
				// Dad's position at the moment of creation. Instruction 9 later closes every
				// ArbitraryChatBubble watcher, including this one.
				SoG.Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(xDad.xTransform.v2Pos, "FinalTower_DadFight_Dad01", true, 120, -1, false, false, SoG.ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets"));
				// Clearing v2ShakeAdd on all five artifact wings stops any shake while Dad plays
				// the dazed animation.
				xDad.xRenderComponent.SwitchAnimation((ushort)(Papa.Animations.None_Dazed));
				(xDad.xBehaviour as Behaviours.DadBossAI).xBraazletFlyW.v2ShakeAdd = Vector2.Zero;
				(xDad.xBehaviour as Behaviours.DadBossAI).xAmaletFlyW.v2ShakeAdd = Vector2.Zero;
				(xDad.xBehaviour as Behaviours.DadBossAI).xGaantletFlyW.v2ShakeAdd = Vector2.Zero;
				(xDad.xBehaviour as Behaviours.DadBossAI).xCrownFlyW.v2ShakeAdd = Vector2.Zero;
				(xDad.xBehaviour as Behaviours.DadBossAI).xBrandFlyW.v2ShakeAdd = Vector2.Zero;

				// Negative states are used only by these cutscene holds: -1 here, and -2 and -3 in
				// instructions 5 and 6.
				iState = -1;
				iCounter = 0;
			}
			else if (byInstructionID == 3)  //Pray Prepare
			{
				// The Braazlet offset is set absolutely, while the Amulet and Gauntlet offsets are
				// shifted relative to where they are. For example, after instruction 1 the Amulet
				// sits at (-17, 0), and one run of this branch moves it to (-25, 0); each repeat
				// moves it another 8 to the left.
				xDad.xRenderComponent.SwitchAnimation((ushort)(Papa.Animations.None_Prayer));
				
				(xDad.xBehaviour as Behaviours.DadBossAI).xBraazletFlyW.v2CurrentOffsetFromDad = new Vector2(-11f, 7f);
				(xDad.xBehaviour as Behaviours.DadBossAI).xBraazletFlyW.fSpeedFactor = 0.025f;

				(xDad.xBehaviour as Behaviours.DadBossAI).xAmaletFlyW.v2CurrentOffsetFromDad += new Vector2(-8f, 0);
				(xDad.xBehaviour as Behaviours.DadBossAI).xAmaletFlyW.fSpeedFactor = 0.02f;

				(xDad.xBehaviour as Behaviours.DadBossAI).xGaantletFlyW.v2CurrentOffsetFromDad += new Vector2(-8f, 0f);
				(xDad.xBehaviour as Behaviours.DadBossAI).xGaantletFlyW.fSpeedFactor = 0.02f;

				// State 10 is the prayer setup, and instruction 4 moves on to state 11.
				iState = 10;
				iCounter = 0;

				// The orb animation is built in code as a single-entry dictionary keyed 0, which
				// CreateChameleon uses as the effect's animation set.
				Dictionary<ushort, Animation> dixTestAnimation = new Dictionary<ushort, Animation>();  //Creating animation from scratch
				dixTestAnimation[0] = new Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/StartingTon/Papa New/Boss/Braazlet/Orb"), new Vector2(10, 10), 4, 8, 21, 21, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false);

				// The orb is spawned at the bracelet's current position and kept in
				// xBraazletChargeEffect, so instructions 1, 4 and 9 can flag it.
				xBraazletChargeEffect = SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon((xDad.xBehaviour as Behaviours.DadBossAI).xArtifact_Bracelet.xTransform.v2Pos, 0, dixTestAnimation));
				// Both the effect and its render component are given the bracelet's own transform
				// object, so the orb moves with the bracelet instead of staying at its spawn
				// point.
				xBraazletChargeEffect.xTransform = xBraazletChargeEffect.xRenderComponent.xTransform = (xDad.xBehaviour as Behaviours.DadBossAI).xArtifact_Bracelet.xTransform;
				// The bracelet's render offset is copied once here, and the
				// MatchRenderOffsetWatcher added below keeps the two offsets in step afterwards.
				xBraazletChargeEffect.xRenderComponent.v2OffsetRenderPos = (xDad.xBehaviour as Behaviours.DadBossAI).xArtifact_Bracelet.xRenderComponent.v2OffsetRenderPos;
				// A virtual height of -1 is applied to the orb's render component.
				xBraazletChargeEffect.xRenderComponent.fVirtualHeight = -1;
				SoG.Program.game._EntityMaster_AddWatcher(new Watchers.MatchRenderOffsetWatcher((xDad.xBehaviour as Behaviours.DadBossAI).xArtifact_Bracelet.xRenderComponent, xBraazletChargeEffect.xRenderComponent));
				// The orb scales in from 0 to 1 in both dimensions over a length of 12.
				SoG.Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xBraazletChargeEffect.xRenderComponent, 12, 0f, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, 1f));
			}
			else if (byInstructionID == 4)  //Braazlet gathers energy
			{
				xDad.xRenderComponent.SwitchAnimation((ushort)(Papa.Animations.Papa__Pray));

				// The burst centre is read once from where the Braazlet wing is rendered, so all
				// 14 particles start at the same point.
				Vector2 v2Center = (xDad.xBehaviour as Behaviours.DadBossAI).xBraazletFlyW.RenderedPosition;

				int iRandSelector;
				SortedAnimated.SortedAnimatedEffects enRandEffect;
				// Next(3) returns 0, 1 or 2, picking one of three particle effects. Each particle
				// gets a random unit direction times Next(2) + 1, so its speed is either 1 or 2.
				for (int i = 0; i < 14; i++)
				{
					iRandSelector = SoG.CAS.RandomInVisual.Next(3);
					if (iRandSelector == 0) { enRandEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium; }
					else if (iRandSelector == 1) { enRandEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleBig; }
					else { enRandEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium; }

					SoG.Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Center, enRandEffect, SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * (SoG.CAS.RandomInVisual.Next(2) + 1), 40, 0, 0.98f, RenderMaster.SubRenderLayer.AboveSorted));
				}

				// The charge orb from instruction 3 is flagged in the same call as the particle
				// burst.
				if (xBraazletChargeEffect != null) { xBraazletChargeEffect.bToBeDestroyed = true; }

				iState = 11;
				iCounter = 0;
			}

			else if (byInstructionID == 5)  //P SARK CHARGING - PAUSE
			{
				// Pausing switches both summon charges to animation 1 and stops the loop cue,
				// which instruction 6 restarts.
				iState = -2;
				iCounter = 0;

				this.xPapaSummonCharge.xRenderComponent.AsAnimated().SwitchAnimation(1);
				this.xSarkofagSummonCharge.xRenderComponent.AsAnimated().SwitchAnimation(1);
				if (cueDadChargeArtifactLoop != null) { cueDadChargeArtifactLoop.Stop(); cueDadChargeArtifactLoop = null; }
			}
			else if (byInstructionID == 6)  //P SARK CHARGING - RESUME
			{
				iState = -3;
				iCounter = 0;

				// The handle is kept in cueDadChargeArtifactLoop so that instruction 5 or 1 can
				// stop the loop.
				cueDadChargeArtifactLoop = SoG.CAS.SoundSystem.PlayTrackableInterfaceCue("DadChargingArtifactsLoop");
			}

			else if (byInstructionID == 9)  //Dad from Party Marino Reveal Sequence
			{
				// The charge orb is flagged, and the bracelet and Marino are hidden through alpha
				// 0 before the bracelet and the Braazlet wing are destroyed below.
				if (xBraazletChargeEffect != null) { xBraazletChargeEffect.bToBeDestroyed = true; }

				(xDad.xBehaviour as Behaviours.DadBossAI).xArtifact_Bracelet.xRenderComponent.fAlpha = 0;
				xMarino.xRenderComponent.fAlpha = 0;

				// rcRec is unregistered only if it is set, so this branch also runs when it was
				// never created.
				if (rcRec != null) { rcRec.Unregister(); }

				iState = 0;
				iCounter = 0;
				(xDad.xBehaviour as Behaviours.DadBossAI).xArtifact_Bracelet.bToBeDestroyed = true;
				(xDad.xBehaviour as Behaviours.DadBossAI).xBraazletFlyW.bAutoCreateTrails = false;
				(xDad.xBehaviour as Behaviours.DadBossAI).xBraazletFlyW.bToBeDestroyed = true;

				// The matching watchers are copied into a list first, so each bubble is closed
				// without enumerating lxWatchers itself.
				List<Watchers.ArbitraryChatBubble> lxAllWatchers = SoG.Program.game.xEntityMaster.lxWatchers.OfType<Watchers.ArbitraryChatBubble>().ToList();
				foreach (Watchers.ArbitraryChatBubble w in lxAllWatchers)
					w.Close();
			}
			else if (byInstructionID == 10)  //Dad from Party Marino Battle Turn-On
			{
				(xDad.xBehaviour as Behaviours.DadBossAI).xArtifact_Bracelet.bToBeDestroyed = true;
				(xDad.xBehaviour as Behaviours.DadBossAI).xBraazletFlyW.bAutoCreateTrails = false;
				(xDad.xBehaviour as Behaviours.DadBossAI).xBraazletFlyW.bToBeDestroyed = true;
				(xDad as SoG.Boss).EnterBattle();
				// The bracelet and wing destruction just above matches instruction 9, so both are
				// gone whether or not 9 ran first. Reactivating the behaviour undoes instruction
				// 0.
				xDad.xBehaviour.bActive = true;

				// These flags undo instruction 0: hit effects become normal again and Dad can be
				// chilled and killed, but stun immunity stays on.
				xDad.bSubtleHitEffects = false;
				xDad.xBaseStats.bChillImmunity = false;
				xDad.xBaseStats.bStunImmune = true;
				xDad.xBaseStats.bDeathImmune = false;
				// The "instapapa" string flag is added to the session's active string flags when
				// the battle starts.
				SoG.Program.game.xGameSessionData.hsActiveStringFlags.Add("instapapa");

				// IgnoreIfPlaying leaves the prayer animation alone if it is already playing
				// instead of restarting it.
				xDad.xRenderComponent.SwitchAnimation((ushort)(Papa.Animations.None_Prayer), Animation.CancelOptions.IgnoreIfPlaying);
				this.xDad.xBaseStats.iHP = this.xDad.xBaseStats.iMaxHP;
				(xDad.xBehaviour as Behaviours.DadBossAI).enCurrentAction = Behaviours.DadBossAI.Action.Chillin;
				(xDad.xBehaviour as Behaviours.DadBossAI).RegisterArtifactsAsSorted();

				// Dad and Marino are each unregistered and then registered as sorted components,
				// so they are depth-sorted together with the artifacts that
				// RegisterArtifactsAsSorted registered.
				xDad.xRenderComponent.Unregister();
				SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(xDad.xRenderComponent);
				xMarino.xRenderComponent.Unregister();
				SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(xMarino.xRenderComponent);
				(xDad.xBehaviour as Behaviours.DadBossAI).xArtifact_Bracelet.xRenderComponent.Unregister();
			}
			else if (byInstructionID == 11)  //Dad Battle - Crown Suddenly Flies Off
			{
				// The crown transition starts only from 0. A repeated 11, or a call while the
				// value is -1 after instruction 48 or any other non-zero value, is ignored.
				if (iDadCrownTransition == 0)
					iDadCrownTransition = 1;
			}
			else if (byInstructionID == 12)  //Dad Battle - Marino Reveal Sequence
			{
				// Five ghost images of Marino are spawned. The first has a last argument of 0, and
				// the other four use -0.005 × 0.5 = -0.0025 or -0.0075 × 0.5 = -0.00375, which
				// sets the first value each chaser passes to the ghost image.
				float fSpeedMult = 0.03f;
				float fMarinoBlurLinearBase = 0.5f;

				SoG.Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xMarino.xTransform.v2Pos, xMarino.xRenderComponent, Color.White, fSpeedMult, 0.7f, 0f));

				// The render component of each returned chaser is pushed sideways by a
				// _Effect_GenericMoving at -2, -4, +2 or +4 in X, with iSlowDownAfter set to 4.
				// The two local variables are reused for each pair.
				IEffect effectChaser = SoG.Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xMarino.xTransform.v2Pos, xMarino.xRenderComponent, Color.White, fSpeedMult, 0.7f, -0.005f * fMarinoBlurLinearBase));
				_Effect_GenericMoving effectDrift = SoG.Program.game._EffectMaster_AddEffect(new _Effect_GenericMoving(effectChaser.xRenderComponent, new Vector2(-2f, 0f)));
				effectDrift.iSlowDownAfter = 4;


				effectChaser = SoG.Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xMarino.xTransform.v2Pos, xMarino.xRenderComponent, Color.White, fSpeedMult, 0.7f, -0.0075f * fMarinoBlurLinearBase));
				effectDrift = SoG.Program.game._EffectMaster_AddEffect(new _Effect_GenericMoving(effectChaser.xRenderComponent, new Vector2(-4f, 0f)));
				effectDrift.iSlowDownAfter = 4;


				effectChaser = SoG.Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xMarino.xTransform.v2Pos, xMarino.xRenderComponent, Color.White, fSpeedMult, 0.7f, -0.005f * fMarinoBlurLinearBase));
				effectDrift = SoG.Program.game._EffectMaster_AddEffect(new _Effect_GenericMoving(effectChaser.xRenderComponent, new Vector2(2f, 0f)));
				effectDrift.iSlowDownAfter = 4;

				effectChaser = SoG.Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xMarino.xTransform.v2Pos, xMarino.xRenderComponent, Color.White, fSpeedMult, 0.7f, -0.0075f * fMarinoBlurLinearBase));
				effectDrift = SoG.Program.game._EffectMaster_AddEffect(new _Effect_GenericMoving(effectChaser.xRenderComponent, new Vector2(4f, 0f)));
				effectDrift.iSlowDownAfter = 4;


				// Marino is moved off screen only after every ghost has copied his position, so
				// the ghosts appear where he stood.
				xMarino.xTransform.v2Pos = new Vector2(-1000f, 0f);
				// A camera shake of 40 is applied when Marino vanishes.
				SoG.CAS.Camera.SetShake(40);


				// State 2 is entered with a fresh counter.
				iState = 2;
				iCounter = 0;
			}
			else if (byInstructionID == 20)  //End Game: Pre-Action (Dialogue 0, Jump up into second phase funny bits)
			{
				// In ArenaBossRefightBaseLevel this instruction does nothing. Anywhere else, every
				// player's combat collider group is activated and death immunity is cleared before
				// the defeat cutscene loads.
				if (SoG.CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
				{
					foreach (var pair in SoG.Program.game.dixPlayers)
					{
						pair.Value.xEntity.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
						pair.Value.xEntity.xBaseStats.bDeathImmune = false;
					}

					SoG.Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_EndGame_Tower_DefeatDad);
				}
			}
			else if (byInstructionID == 21)  //End Game: Jump up into second phase funny bits
			{
				// The state value comes from the EndGameStates enum cast to int.
				iState = (int)(EndGameStates.DadRiseUpTransition);
				iCounter = 0;
			}
			else if (byInstructionID == 22)  //End Game: Dialogue 1 (Right after Dad toe-jam Amulet Story)
			{
				// The counter is reset so the dialogue state starts its timing from zero.
				iState = (int)(EndGameStates.DadRiseUpDialogue1);
				iCounter = 0;
			}


			else if (byInstructionID == 23)  //End Game: Bishop A Creation
			{ iCounter = 0; iState = (int)(EndGameStates.BishopA_Idle); cueBishopAmbienceLoop = SoG.CAS.SoundSystem.PlayTrackableInterfaceCue("BishopAbsorbArticaftLoop");
				// Bishop A enters state BishopA_Idle and starts the bishop ambience loop, which
				// instruction 44 stops. The smoke effect and the positional cue both use the
				// position set here.
				xBishopA.xTransform.v2Pos = new Vector2(206f, 318f);
				SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xBishopA.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fVirtualHeight = 2;
				CAS.SoundSystem.PlayCue("Bishop_Appear", xBishopA.xTransform.v2Pos);
			}
			else if (byInstructionID == 24)  //End Game: Bishop B Creation
			{ iCounter = 0; iState = (int)(EndGameStates.BishopB_Idle);
				// Bishop B is placed at (251, 298), and its smoke and cue use that position.
				xBishopB.xTransform.v2Pos = new Vector2(251f, 298f);
				SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xBishopB.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fVirtualHeight = 2;
				CAS.SoundSystem.PlayCue("Bishop_Appear", xBishopB.xTransform.v2Pos);
			}
			else if (byInstructionID == 25)  //End Game: Bishop C Creation
			{ iCounter = 0; iState = (int)(EndGameStates.BishopC_Idle);
				// Bishop C is placed at (393, 298), mirroring B's height.
				xBishopC.xTransform.v2Pos = new Vector2(393f, 298f);
				SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xBishopC.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fVirtualHeight = 2;
				CAS.SoundSystem.PlayCue("Bishop_Appear", xBishopC.xTransform.v2Pos);
			}
			else if (byInstructionID == 26)  //End Game: Bishop D Creation
			{ iCounter = 0; iState = (int)(EndGameStates.BishopD_Idle);
				// Bishop D is placed at (441, 318), mirroring A's height.
				xBishopD.xTransform.v2Pos = new Vector2(441f, 318f);
				SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xBishopD.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fVirtualHeight = 2;
				CAS.SoundSystem.PlayCue("Bishop_Appear", xBishopD.xTransform.v2Pos);
			}
			else if (byInstructionID == 27)  //Bishop Battle start (Treat each individually, for now)
			{
			}


			else if (byInstructionID == 30)  //Cam Shift to Computer Screen: Preparation Step
			{
				// The window delegate registered above sorted here is unregistered again by
				// instruction 44.
				iState = (int)(EndGameStates.CamShiftComputerScreen_Part1a);
				iCounter = 0;

				SoG.Program.game.xRenderMaster.RegisterAboveSorted(delRCHQWindow);
				// Marino is unregistered and made fully transparent before being moved into the
				// window.
				xMarino.xRenderComponent.Unregister();
				xMarino.xRenderComponent.fAlpha = 0f;

				// The characters are placed relative to v2TLOfPIPWindow. For example, with a
				// corner at (100, 50) the boy would stand at (234, 282), the girl at (214, 298)
				// and Marino at (181, 248).
				xChildBoy.xTransform.v2Pos = v2TLOfPIPWindow + new Vector2(134, 232);
				xChildGirl.xTransform.v2Pos = v2TLOfPIPWindow + new Vector2(114, 248);
				xMarino.xTransform.v2Pos = v2TLOfPIPWindow + new Vector2(81, 198);
			}
			else if (byInstructionID == 31)  //Cam Shift to Computer Screen: Movement Step (takes absolute numerical params, NOT DELTAS)
			{
				MovePictureInPictureCamera(new Vector2(afParams[0], afParams[1]));  //Horizontal Offset (0) and Vertical Offset (1) from the TL anchor cached on PART1_;
			}
			else if (byInstructionID == 32)  //Cam Shift to Computer Screen: Movement Step (offset, and agility)
			{
				// Only the target distance and speed are stored here; nothing moves in this
				// branch.
				v2PIPWindowCameraMoveDistance = new Vector2(afParams[0], afParams[1]);  //0, 1 are X and Y offsets, respecitvely.
				fPIPWindowCameraMoveSpeed = afParams[2];
			}
			else if (byInstructionID == 33)  //Cam Shift to Computer Screen: Confirmed Blue Screen
			{
				// The counter is reset so the confirm state starts its timing from zero.
				iState = (int)(EndGameStates.CamShiftComputerScreen_Confirm);
				iCounter = 0;
			}
			else if (byInstructionID == 34)  //Cam Shift to Computer Screen: White out screen and drop camera
			{
				// rcWhiteScreen is moved into the above-all list, turned black, and set to alpha
				// 0. It then fades in to alpha 1 over a length of 400, and instruction 44 sets its
				// alpha back to 0.
				rcWhiteScreen.Unregister();
				SoG.Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcWhiteScreen);
				rcWhiteScreen.cColor = Color.Black;
				rcWhiteScreen.fAlpha = 0;

				SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(rcWhiteScreen, 400, 1f, 0f, 0));

				// The viewport target is the current viewport moved 200 upward on screen.
				CAS.Camera.OverrideViewPort(CAS.Camera.v2ViewPort + new Vector2(0f, -200f), 0.33333f);
			}
			else if (byInstructionID == 35)  //Elmevo Beam: Start freeze
			{
				// Dad is added to lxForcedUpdateList right after StartTimeFreeze. Instruction 45
				// later reads xEntityMaster.bHaltRegularUpdates to tell whether the freeze is
				// still active.
				iState = (int)(EndGameStates.ElmevoBeam_Preparation_TimeFreeze);
				iCounter = 0;
				StartTimeFreeze();
				SoG.Program.game.xEntityMaster.lxForcedUpdateList.Add(xDad);

				int iFreezeFrame = 8;
				// Six effects are laid along y = 317 at x = i × 134 - 13, which gives -13, 121,
				// 255, 389, 523 and 657. Each plays once and, when it reaches frame 11, triggers a
				// FreezeFrame event with iFreezeFrame (8).
				for (int i = 0; i < 6; i++)
				{
					Vector2 v2Point = new Vector2(((i * 134) - 13), 317f);

					SoG.Animation anim = new SoG.Animation(0, 0, SoG.CAS.RegionContent.Load<Texture2D>(@"Sprites/NPC/StartingTon/Papa New/FinalBattle/BadEnding/Effect"), Vector2.Zero, 4, 20, 147, 45, 0, 0, 5, Animation.LoopSettings.Playonce, Animation.CancelOptions.IgnoreIfPlaying, false, false,
						new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 11), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, iFreezeFrame)));
					SortedAnimated spawnAtRandom = SoG.Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Point, anim));
					// Each effect is unregistered and registered above sorted, so it draws over
					// the sorted scene.
					spawnAtRandom.xRenderComponent.Unregister();
					SoG.Program.game.xRenderMaster.RegisterAboveSorted(spawnAtRandom.xRenderComponent);
				}

				// Dad is allowed to change colour, his animation time warp is set to 1, and his
				// render component is moved above sorted.
				xDad.bAllowColorChange = true;
				xDad.xRenderComponent.Unregister();
				xDad.xRenderComponent.fAnimationTimeWarp = 1f;
				SoG.Program.game.xRenderMaster.RegisterAboveSorted(xDad.xRenderComponent);
			}
			else if (byInstructionID == 36)  //Elmevo Beam: Start anim
			{
				iState = (int)(EndGameStates.ElmevoBeam_PreparationAnim);
				iCounter = 0;
			}
			else if (byInstructionID == 37)  //Elmevo Beam: Release Bishops, their orbs, and the Artifacts to form the beam
			{
				iState = (int)(EndGameStates.ElmevoBeam_OrbsFormBeam);
				iCounter = 0;

				#region Register Relevant Entity Lists (bishop orbs will require manual positional transfers)
				// The camera is set to (320, 150), and all four bishops switch to animation 155.
				SoG.CAS.Camera.OverrideViewPort(new Vector2(320, 150f), 1f);
				xBishopA.xRenderComponent.SwitchAnimation(155);
				xBishopB.xRenderComponent.SwitchAnimation(155);
				xBishopC.xRenderComponent.SwitchAnimation(155);
				xBishopD.xRenderComponent.SwitchAnimation(155);

				// The list order decides the pairing with the loop below: Sword, Crown, Amulet,
				// Marino's Braazlet and Gauntlet are joined to bishop orbs D, C, B, E and A in
				// that order.
				lxArtifactsAsList.Add((xDad.xBehaviour as Behaviours.DadBossAI).xArtifact_Sword);
				lxArtifactsAsList.Add((xDad.xBehaviour as Behaviours.DadBossAI).xArtifact_Crown);
				lxArtifactsAsList.Add((xDad.xBehaviour as Behaviours.DadBossAI).xArtifact_Amulet);
				lxArtifactsAsList.Add(xMarinoBraazlet);
				lxArtifactsAsList.Add((xDad.xBehaviour as Behaviours.DadBossAI).xArtifact_Gauntlet);

				// The loop reads the first five entries of lxArtifactsAsList, which the Add calls
				// above append to.
				for (int i = 0; i < 5; i++)
				{
					string strBishopToDig;
					if (i == 0) { strBishopToDig = "D"; }
					else if (i == 1) { strBishopToDig = "C"; }
					else if (i == 2) { strBishopToDig = "B"; }
					else if (i == 3) { strBishopToDig = "E"; }
					else { strBishopToDig = "A"; }  //i == 4

					// The orb is looked up with the indexer, so a missing "Bishop?BKBall" name
					// throws rather than returning null.
					SortedAnimated bishopOrb = SoG.Program.game.xLevelMaster.dsxNamedEntities[@"Bishop" + strBishopToDig + @"BKBall"] as SortedAnimated;
					SortedAnimated artifact = lxArtifactsAsList[i];
					// The render offset is folded into the position and then zeroed, so the
					// artifact is drawn in the same spot while its transform now holds the full
					// position.
					artifact.xTransform.v2Pos = artifact.xTransform.v2Pos + artifact.xRenderComponent.v2OffsetRenderPos;
					artifact.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;

					// Sharing the artifact's transform object makes the orb follow the artifact
					// from here on.
					bishopOrb.xTransform = bishopOrb.xRenderComponent.xTransform = artifact.xTransform;
				}
				#endregion
			}
			else if (byInstructionID == 38)  //Elmevo Beam: Activate Beams (timer now loaded from data)
			{
				// Setting both beam values to 2 with a fresh luminosity counter turns the beams
				// on, and instruction 44 sets all of them back to 0.
				iElmevoRotatingBeams = 2;
				iElmevoLuminosityState = 2;
				iElmevoLuminosityCounter = 0;
			}
			else if (byInstructionID == 39)  //Elmevo Beam: End Game (transition off of GameBeatenEvent())
			{
				// The game-beaten state is entered with false, and then every absolute GUI render
				// component is removed.
				SoG.Program.game._State_GameBeatenEvent(false);

				SoG.Program.game.xRenderMaster.lxAbsoluteGUIRenderComponents.Clear();
			}
			else if (byInstructionID == 40)  //Bad Ending, artifacts
			{
				// The bad ending state starts with its counter at zero.
				iState = (int)(EndGameStates.BadEnding);
				iCounter = 0;
			}
			else if (byInstructionID == 41)  //Zhamla Appears sequence, Part 1
			{
				// The fake Zhamla switches to its idle animation while the interface cue plays.
				xFakeZhamla.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(Zhamla.Animations.None_Idle));
				SoG.CAS.SoundSystem.PlayInterfaceCue("ZhamlaLooksAtPlayer");
			}
			else if (byInstructionID == 42)  //Zhamla Appears sequence, Part 2
			{
				// Instruction 2 is forwarded to the bagman stored under key 1 in dbyxBagmen, and
				// then the fake Zhamla is flagged.
				Program.game.xEntityMaster.dbyxBagmen[1].OnInstruction(2);
				this.xFakeZhamla.bToBeDestroyed = true;
			}
			else if (byInstructionID == 43)  //Characters Unfreeze
			{
				// Every player's render component, and then Zhamla's, is unregistered and
				// registered as sorted.
				foreach (PlayerView p in Program.game.dixPlayers.Values)
				{
					p.xEntity.xRenderComponent.Unregister();
					Program.game.xRenderMaster.RegisterSortedRenderComponent(p.xEntity.xRenderComponent);
				}
				Enemy zhamla = CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaAdult) as SoG.Enemy;
				zhamla.xRenderComponent.Unregister();
				Program.game.xRenderMaster.RegisterSortedRenderComponent(zhamla.xRenderComponent);
			}
			else if (byInstructionID == 44)  //Forced Exit of final cutscene
			{
				// Once iZhamlaSummonCutsceneProgress reaches 34, the forced exit returns at once
				// and none of the cleanup below runs.
				if (iZhamlaSummonCutsceneProgress >= 34) { return; }

				// Both ambience loops are stopped and their fields set to null, so a later forced
				// exit skips them.
				if (cueElmevoAmbienceLoop != null) { cueElmevoAmbienceLoop.Stop(); cueElmevoAmbienceLoop = null; }
				if (cueBishopAmbienceLoop != null) { cueBishopAmbienceLoop.Stop(); cueBishopAmbienceLoop = null; }
				// Both kinds of camera-move watcher are copied to a list before each is flagged.
				foreach (Watchers.MoveCameraToPosition w in Program.game.xEntityMaster.lxWatchers.OfType<Watchers.MoveCameraToPosition>().ToList())
				{ w.bToBeDestroyed = true; }
				foreach (Watchers.MoveCameraToPositionV2 w in Program.game.xEntityMaster.lxWatchers.OfType<Watchers.MoveCameraToPositionV2>().ToList())
				{ w.bToBeDestroyed = true; }
				// These counters are reset so the following battle starts from zero.
				iState = 0;
				iCounter = 0;
				iRocksFallCounter = 0;
				iWindowBlowOutCounter = 0;

				// Every candle is blown out with an argument of 0.
				foreach (CandlePrefab c in lxCandles)
					c.BlowOut(0);
				if (xFakeZhamla != null) { xFakeZhamla.bToBeDestroyed = true; }

				// The Dad battle background is swapped for the Zhamla battle background below the
				// sorted layer.
				rcBkgDadBattle.Unregister();
				SoG.Program.game.xRenderMaster.RegisterBelowSorted(rcBkgZhamlaBattle);

				// Dad, Elmevo and the bag character are parked off screen at x = -1000 instead of
				// being destroyed.
				xDad.xTransform.v2Pos = new Vector2(-1000f, 0f);
				// Dad's behaviour is switched off as well as moved away, the same way instruction
				// 0 switches it off.
				xDad.xBehaviour.bActive = false;
				xElmevo.xTransform.v2Pos = new Vector2(-1000f, 0f);
				xElmevo.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
				// Only the X coordinate of the MrBag entity is changed, so its Y stays as it was.
				CAS.GetNamedEntity(NPCCodex.NPCTypes.MrBag).xTransform.v2Pos.X = -1000f;

				CAS.SoundSystem.QueueSong("FinalBattle_Intro");

				// These reset the Elmevo values, including the beam and luminosity values that
				// instruction 38 sets to 2.
				iElmevoLuminosityState = 0;
				iElmevoHeartBeatCounter = 0;
				iElmevoLuminosityCounter = 0;
				iElmevoGlowSizeIncrease = 0;
				iElmevoRotatingBeams = 0;
				// The screen overlay's alpha goes back to 0, undoing the fade from instruction 34.
				if (rcWhiteScreen != null) { rcWhiteScreen.fAlpha = 0f; }
				if (rcRecZhamlaTransitionOverlay != null) { rcRecZhamlaTransitionOverlay.Unregister(); }
				if (rcSarkoShadow != null) { rcSarkoShadow.Unregister(); }

				// Each named beam or orb is flagged only if it is present in dsxNamedEntities, so
				// missing names are skipped.
				List<string> lstAllBeams = new List<string>() { "LineS", "GCracks", "BishopABKBall", "BishopBBKBall", "BishopCBKBall", "BishopDBKBall", "BishopEBKBall" };
				foreach (string str in lstAllBeams)
				{
					if (SoG.Program.game.xLevelMaster.dsxNamedEntities.ContainsKey(str))
						(SoG.Program.game.xLevelMaster.dsxNamedEntities[str] as SortedAnimated).bToBeDestroyed = true;
				}


				(xDad.xBehaviour as Behaviours.DadBossAI).RemoveAllArtifacts();
				// Unlike the loop above, this lookup has no ContainsKey check, so "BrandSW" must
				// be present. The cast yields null for a different type, and the null check covers
				// that case.
				Watchers.AttachedShadow brandShadow = SoG.Program.game.xLevelMaster.dsxNamedEntities[@"BrandSW"] as Watchers.AttachedShadow;
				if (brandShadow != null)
					brandShadow.xShadow.Unregister();


				// Each bishop is flagged only if its field is set.
				if (xBishopA != null) { xBishopA.bToBeDestroyed = true; }
				if (xBishopB != null) { xBishopB.bToBeDestroyed = true; }
				if (xBishopC != null) { xBishopC.bToBeDestroyed = true; }
				if (xBishopD != null) { xBishopD.bToBeDestroyed = true; }

				if (xSarkofagSummonCharge != null) { xSarkofagSummonCharge.bToBeDestroyed = true; }
				if (xSarkofag != null) { xSarkofag.bToBeDestroyed = true; }


				// The freeze cleanup runs only when the progress is 5 to 14. A value of 4 or 15
				// skips it.
				if ((iZhamlaSummonCutsceneProgress > 4) && (iZhamlaSummonCutsceneProgress < 15))
				{
					FinishTimeFreeze();
					for (int i = 0; i < lxCatalysts.Count; i++)
						lxCatalysts[i].CleanUpInstantly();
					if (xCatalystWings != null) { xCatalystWings.bToBeDestroyed = true; }
				}


				// The window delegate from instruction 30 is unregistered before the scene shift
				// cleanup and the sky change run.
				if (delRCHQWindow != null) { delRCHQWindow.Unregister(); }
				CleanUpAfterSceneShift();

				this.ChangeSkyType(2, 2);
			}
			else if (byInstructionID == 45)  //Reset to prior from TimeFreeze (should have been handled by the handed cue, but I need this for native behaviour purposes)
			{
				// FinishTimeFreeze is called only while regular updates are halted, so sending 45
				// when no freeze is active does nothing.
				if (SoG.Program.game.xEntityMaster.bHaltRegularUpdates)
					FinishTimeFreeze();
			}

			else if (byInstructionID == 46)  //Just kill Majesty
			{
				// The current song is stopped with an argument of 180.
				SoG.CAS.SoundSystem.StopSong(180);
			}
			else if (byInstructionID == 47)  //Stop Cream BKG Overlay TensionRiser
			{
				// The riser is stopped and its field nulled, so sending this again does nothing.
				if (cueTensionRiser != null) { cueTensionRiser.Stop(); cueTensionRiser = null; }
			}
			else if (byInstructionID == 48)  //Return Dad to Crown
			{
				// Because instruction 11 only starts a transition from 0, after this it has no
				// effect until the value returns to 0.
				this.iDadCrownTransition = -1;
			}

			else if (byInstructionID == 49)  //CLEAR_EVERYTHING
			{
				// Only the active spell instances are cleared; entities and effects are left as
				// they are.
				SoG.Program.game.xEntityMaster.dixActiveSpellInstances.Clear();
			}
		}
	}
}
