/*
 * Applies numbered instructions, each with a float array of arguments, to the state of the Zhamla
 * boss behaviour. A single if-else chain matches the id. Most branches set enCurrentAction, reset
 * iCounter, switch the owner's animation and record enMetaAction. Arguments go into fields or the
 * dsoVariables dictionary, where other steps of the behaviour read them later. Player numbers,
 * spell ids, directions, seeds and counts all arrive as floats and are cast back to byte, ushort
 * or int. Some instructions depend on earlier ones: 1 finishes the jump begun by 0, 13 fades the
 * mark made by 11, 37 refills the dash keys cleared by 36, and 61 supplies what 60 removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
	public partial class ZhamlaFinalAI : EnemyBehaviour
    {
        /// <summary>
        /// Ids without a branch, such as 6 to 9, 57 to 59, 62 to 64 or anything above 74, match
        /// nothing and leave the state untouched. Each branch reads afParams at fixed indexes, so
        /// the array must reach the highest index that branch uses; the length is not checked here.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // Both arguments are floats truncated to bytes, so 2.0 becomes player 2 and 1.0
                // becomes direction 1.
                byte byTarget = (byte)afParams[0]; byte byDirectionTowardsJumpTarget = (byte)afParams[1];
                this.xTargetForJump = Program.game._Player_GetPlayerViewByNumber(byTarget, true).xEntity;
                this.byDirectionTowardsJumpTarget = byDirectionTowardsJumpTarget;
                // Cleared here and set again by instruction 1 or 2, so the flag shows whether the
                // landing spot for this jump has arrived yet.
                this.bGottenTrueFinalJumpTargetAsClient = false;

                // Direction 1 picks animation 1 and any other value picks 11; instructions 2 and 3
                // use the same test with their own pairs.
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(
                    byDirectionTowardsJumpTarget == 1 ? 1 : 11));
                this.enCurrentAction = Action.PrepareForSwordStrike_StartJump;
                this.iCounter = 0;
                // Caps the delay to cover at 8 frames: a ClientDelayInFrames of 12 gives 8, one of
                // 5 gives 5. Other branches use the same cap, a cap of 4, or the uncapped delay.
                this.iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8);

                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 1)
            {
                this.v2FinalJumpTarget = new Vector2(afParams[0], afParams[1]);
                // The owner is snapped to the target only when already in the waiting step;
                // otherwise the target is just stored for the jump steps to use.
                if (this.enCurrentAction == Action.PrepareForSwordStrike_Waiting)
                {
                    this.xOwner.xTransform.SetBoth(this.v2FinalJumpTarget);
                }
                this.bGottenTrueFinalJumpTargetAsClient = true;
            }
            else if (byInstructionID == 2)
            {
                byte byDirectionTowardsJumpTarget = (byte)afParams[0];
                this.byDirectionTowardsJumpTarget = byDirectionTowardsJumpTarget;
                this.bGottenTrueFinalJumpTargetAsClient = true;
                // The current position is taken as the jump start, so the jump runs from wherever
                // the owner stands when this arrives.
                this.v2JumpStartLocation = this.xOwner.xTransform.v2Pos;
                // Unlike instruction 0, direction and landing spot come together as direction, X,
                // Y, and the behaviour goes straight to the jump step.
                this.v2FinalJumpTarget = new Vector2(afParams[1], afParams[2]);
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(
                    byDirectionTowardsJumpTarget == 1 ? 2 : 12));
                this.enCurrentAction = Action.PrepareForSwordStrike_Jump;
                this.iCounter = 0;
                this.iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8);

                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 3)
            {
                // Uses the direction stored by instruction 0 or 2: 5 for direction 1, 15
                // otherwise.
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(
                    this.byDirectionTowardsJumpTarget == 1 ? 5 : 15));
                this.iCounter = 0;

                // Returns to the idle action with the counter at zero; enMetaAction is left as it
                // was.
                this.enCurrentAction = Action.Chillin;
            }
            else if (byInstructionID == 4)
            {
                // The single argument is truncated to an int before being passed on.
                this.SetWorstClientDelay((int)afParams[0]);
            }
            else if (byInstructionID == 5)
            {
                // The position handed to Kill comes from arguments 0 and 1.
                this.Kill(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 10)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(50);
                this.enCurrentAction = Action.Meta_Heal;
                // Clears the sub-action and counter so the heal starts from its first step.
                this.sSubAction = ""; this.iCounter = 0;

                this.enMetaAction = Action.Meta_Heal;
            }
            else if (byInstructionID == 11)
            {
                byte byTarget = (byte)afParams[0];
                // The spell id travels as a float and is cast back to ushort.
                this.iSwordThrowSpellID = (ushort)afParams[1];
                this.xPlayerLockedOnto = Program.game._Player_GetPlayerViewByNumber(byTarget, true).xEntity;
                // Left of the home rectangle's centre gives animation 70; at or right of it gives
                // 75. Instruction 13 uses the same test with 72 and 77.
                if (this.xOwner.xTransform.v2Pos.X < this.recHomeRectangle.Center.X)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation(70);
                }
                else
                {
                    this.xOwner.xRenderComponent.SwitchAnimation(75);
                }
                this.enCurrentAction = Action.SwordThrow_Prepare;
                this.sSubAction = ""; this.iCounter = 0;

                // secondary marking animation
                if (this.xMarkForSwordThrow != null)
                {
                    // Any mark from an earlier throw is flagged for destruction before being
                    // replaced, so this behaviour keeps at most one mark.
                    this.xMarkForSwordThrow.bToBeDestroyed = true;
                }
                this.xMarkForSwordThrow = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShortSwingMarkedDebuff,
                        RenderMaster.SubRenderLayer.AboveSorted));
                // Raises the mark 27 units above its anchor.
                this.xMarkForSwordThrow.xRenderComponent.v2OffsetRenderPos.Y = -27;
                // The mark and its render component are given the locked-on player's transform, so
                // the mark is placed by that player instead of at the Vector2.Zero it was created
                // with.
                this.xMarkForSwordThrow.xTransform = this.xMarkForSwordThrow.xRenderComponent.xTransform = this.xPlayerLockedOnto.xTransform;

                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 12)
            {
                // Arguments 0 and 1 are the throw position, where a timing circle is spawned.
                this.v2SwordThrowPos = new Vector2(afParams[0], afParams[1]);
                var sTargetingCircle = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.v2SwordThrowPos,
                    SortedAnimated.SortedAnimatedEffects.Targeting_TimingCircle_BlueBig, RenderMaster.SubRenderLayer.Unregistered));
                // Sets the circle animation's time-warp factor to 9.
                sTargetingCircle.xRenderComponent.AsAnimated().GetCurrentAnimation().fInnateTimeWarp = 9f;
            }
            else if (byInstructionID == 13)
            {
                this.iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8);

                if (this.xOwner.xTransform.v2Pos.X < this.recHomeRectangle.Center.X)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation(72);
                }
                else
                {
                    this.xOwner.xRenderComponent.SwitchAnimation(77);
                }
                this.enCurrentAction = Action.Meta_SwordThrow_Throw;

                this.iCounter = 0;

                // Fades out, with 10 as the duration argument, the mark made by instruction 11,
                // which must have run first for xMarkForSwordThrow to be set.
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.xMarkForSwordThrow.xRenderComponent, 
                    10, this.xMarkForSwordThrow), true);

                this.enMetaAction = Action.Meta_LightningStorm;

            }
            else if (byInstructionID == 14)
            {
                this.v2TargetTeleportLocation = new Vector2(afParams[0], afParams[1]);

                // The light green ghost image is left at the old position before the owner moves,
                // so these two steps must stay in this order.
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xOwner.xTransform.v2Pos,
                    this.xOwner.xRenderComponent,
                    Color.LightGreen, 0.05f, 1f, 0f));
                this.xOwner.xTransform.v2Pos = this.v2TargetTeleportLocation;
                // A white fade-in then runs on the owner's render component at the new spot.
                Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(this.xOwner.xRenderComponent, 20, 0), true);

                this.enCurrentAction = Action.SwordThrow_RecoverSword;
                this.iCounter = 0;
                this.iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8);

                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 15)
            {
                this.enMetaAction = Action.Meta_LightningStorm;
                this.enCurrentAction = Action.SpaceJump_Go;

                this.iCounter = 0;
                // The animation id is 300 plus 100 per direction step: a byAnimationDirection of 2
                // gives 500.
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(300 + this.xOwner.byAnimationDirection * 100));

                // A ground effect is spawned at the take-off position, using a texture loaded from
                // RegionContent at this point.
                var sprDecal = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos,
                    new Animation(0, 0,
                        CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/JumpSlam/Effect"),
                        new Vector2(58f, 51f), 4, 8, 118, 105, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false)));
                sprDecal.xRenderComponent.fVirtualHeight = -50f;

                // afParams[0] is the first shockwave spell id, kept in dsoVariables for the later
                // steps.
                this.dsoVariables["ShockwaveSpellIDStart"] = (ushort)afParams[0];

                var pvTarget = Program.game._Player_GetPlayerViewByNumber((byte)afParams[1], true);
                // If no player view comes back for afParams[1], the earlier lock-on target is
                // kept.
                if (pvTarget != null) { this.xPlayerLockedOnto = pvTarget.xEntity; }
            }
            else if (byInstructionID == 16)
            {
                this.enMetaAction = Action.Meta_LightningStorm;
                // Differs from instruction 15 by setting bCrashDownAfterSummon and using the fixed
                // animation 90 instead of a direction-based one.
                this.bCrashDownAfterSummon = true;
                this.enCurrentAction = Action.SpaceJump_Go;

                this.iCounter = 0;
                this.xOwner.xRenderComponent.SwitchAnimation(90);

                var sprDecal = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos,
                    new Animation(0, 0,
                        CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/JumpSlam/Effect"),
                        new Vector2(58f, 51f), 4, 8, 118, 105, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, false, false)));
                sprDecal.xRenderComponent.fVirtualHeight = -50f;

                this.dsoVariables["ShockwaveSpellIDStart"] = (ushort)afParams[0];

                var pvTarget = Program.game._Player_GetPlayerViewByNumber((byte)afParams[1], true);
                if (pvTarget != null) { this.xPlayerLockedOnto = pvTarget.xEntity; }
            }
            else if (byInstructionID == 17)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(20);
                // Instructions 17 to 22, 33 and 56 all enter Magic_Prepare with animation 20 and
                // differ mainly in the sSubAction string, which names the spell for the later
                // steps.
                this.enCurrentAction = Action.Magic_Prepare;
                this.iCounter = 0;
                this.sSubAction = "helixLightning";
                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 18)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(20);
                this.enCurrentAction = Action.Magic_Prepare;
                this.iCounter = 0;
                this.sSubAction = "fireWind";
                // The inferno sound is played through a watcher with 7 as its delay argument,
                // while instruction 19 plays its charging sound at once.
                Program.game._EntityMaster_AddWatcher(new Watchers.PlaySoundCueAfterDelay("Zhamla_InfernoCast", 7, this.xOwner), true);
                // A Random built from the sent seed yields the same sequence as any other Random
                // built from that seed, so the fire wind pattern follows from the seed alone.
                this.randFireWind = new Random((int)afParams[0]);

                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 19)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(20);
                this.enCurrentAction = Action.Magic_Prepare;
                this.iCounter = 0;
                this.sSubAction = "gigaThorn";
                CAS.SoundSystem.PlayCue("Zhamla_EarthFistCharging", this.xOwner.xTransform);

                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 20)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(20);
                this.enCurrentAction = Action.Magic_Prepare;
                this.iCounter = 0;
                this.sSubAction = "meteor";

                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 21)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(20);
                this.enCurrentAction = Action.Magic_Prepare;
                this.iCounter = 0;
                this.sSubAction = "thorns";
                // This spell caps the delay to cover at 4 frames instead of 8.
                this.iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 4);

                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 22)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(20);
                this.enCurrentAction = Action.Magic_Prepare;
                this.iCounter = 0;
                this.sSubAction = "lightning";
                // Arguments in order: the creation seed, the starting spell id, iLightningToCreate
                // and iLightningFiestasLeft.
                this.iLightningCreationSeed = (int)afParams[0];
                this.iLightningStartID = (ushort)afParams[1];
                this.iLightningToCreate = (int)afParams[2];
                this.iLightningFiestasLeft = (int)afParams[3];
                this.iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 4);

                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 23)
            {
                // The teleport target is the centre of the home rectangle, not an argument.
                this.v2TargetTeleportLocation = Utility.PointToVector2(this.recHomeRectangle.Center);

                this.xOwner.xRenderComponent.SwitchAnimation(20);
                this.enCurrentAction = Action.Meta_TeleportRandomly;
                this.iCounter = 0;
                this.sSubAction = "preicenova";
                ushort iIceDynID = (ushort)afParams[0];
                this.dsoVariables["IceDynID"] = iIceDynID;
                // afParams[1] is an angle in radians, turned into a direction vector before it is
                // stored.
                var fRotation = afParams[1]; var v2SpikeDir = Utility.RadiansToVector2(fRotation);
                this.dsoVariables["IceSpikeDir"] = v2SpikeDir;
                this.iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8);

                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 24)
            {
                // Plays the warning through the interface cue path rather than at the owner's
                // position.
                Program.game.xSoundSystem.PlayInterfaceCue("ZhamlaBattle_EarthSpikesPrepare");

                this.bThornSpawnMadeEarthSpikeSound = false;
                this.iThornsGonnaSpawnCounter = 1;
                // The two lists are parallel by index and are cleared first, so thorns from an
                // earlier call never mix with this batch.
                this.liThornSpawnDelays.Clear();
                this.lv2ThornsGonnaSpawn.Clear();

                ushort iStartID = (ushort)afParams[0];
                this.iThornSpawnStartID = iStartID;

                // Arguments after the first come in triples of delay, X, Y. With 10 floats, (10 -
                // 1) / 3 gives 3 thorns read from indexes 1-3, 4-6 and 7-9. With 11 floats the
                // integer division still gives 3 and the last float is ignored.
                int iThornsToCreate = (afParams.Length - 1) / 3;
                for (int i = 0; i < iThornsToCreate; i++)
                {
                    int iDelay = (int)afParams[1 + i * 3];
                    // With a sent delay of 30 and ClientDelayInFrames of 10, the stored delay is
                    // 30 - 8 = 22. A delay of 5 with the same latency becomes -3 and is stored as
                    // it is.
                    iDelay -= (int)(CAS.ClientDelayInFrames * 0.8f); // 0.8f to make server more ahead than client to accurately account for latency
                    Vector2 v2Location = new Vector2(afParams[2 + i * 3], afParams[3 + i * 3]);
                    this.liThornSpawnDelays.Add(iDelay);
                    this.lv2ThornsGonnaSpawn.Add(v2Location);

                    // The buildup is placed one unit below the thorn and given iDelay + 3, so a
                    // stored delay of 22 passes 25.
                    Program.game._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(v2Location + new Vector2(0, 1f),
                            SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_EarthSpikeBuildup, Vector2.Zero, iDelay + 3));
                }

                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 25)
            {
                // clone vanishing animation
                this.xOwner.xRenderComponent.SwitchAnimation(710);
                this.enCurrentAction = Action.Meta_TransitionToSummonPhase;
                // Clears the counter and sub-action so the transition starts at its first step.
                this.iCounter = 0;
                this.sSubAction = "";

                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 26)
            {
                // Summoning mode is exited before the shockwave spell id from afParams[0] is
                // stored and the return transition starts.
                this.ExitSummoningMode();

                ushort iShockwaveSpell = (ushort)afParams[0];
                this.dsoVariables["ShockwaveSpellIDStart"] = iShockwaveSpell;

                this.enCurrentAction = Action.Meta_TransitionFromSummonPhase;
                this.iCounter = 0;
            }
            else if (byInstructionID == 27)
            {
                this.enCurrentAction = Action.BlinkSlash_Go; this.iCounter = 0;
                // The blink target comes from arguments 0 and 1, and the meta action becomes
                // Meta_BlinkSlash rather than Meta_LightningStorm.
                this.EnterBlinkSlash(new Vector2(afParams[0], afParams[1]));
                this.enMetaAction = Action.Meta_BlinkSlash;
                this.iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
            }
            else if (byInstructionID == 28)
            {
                this.enCurrentAction = Action.EliteEchoAttack_Prepare;
                this.iCounter = 0;
                this.xOwner.xRenderComponent.SwitchAnimation(250);

                // data
                int iCount = (int)afParams[0];
                // Layout: count, real clone, slashes to do, then one direction byte per clone. For
                // {3, 1, 2, 0, 1, 2} this gives 3 clones, real clone 1, 2 slashes and directions
                // 0, 1, 2.
                this.byRealClone = (byte)afParams[1];
                this.iCloneSlashesToDo = (int)afParams[2];
                // A fresh list replaces the old one each time, so directions never carry over.
                this.lbyZhamlaEliteCloneDirs = new List<byte>();
                for (int i = 0; i < iCount; i++)
                {
                    this.lbyZhamlaEliteCloneDirs.Add((byte)afParams[3 + i]);
                }

                this.enMetaAction = Action.Meta_EliteEchoAttack;
                // The full client delay is used here, with no cap.
                this.iClientDelayToCover = CAS.ClientDelayInFrames;
            }
            else if (byInstructionID == 29)
            {
                this.enCurrentAction = Action.EliteEchoAttack_SwingImminent;
                this.iCounter = 0;
                // Turns on every collider group of the owner for the imminent swing.
                this.xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                this.iClientDelayToCover = CAS.ClientDelayInFrames;

                // Moves the owner toward arguments 0 and 1 through a watcher with 8 as its
                // duration argument, instead of snapping.
                Program.game._EntityMaster_AddWatcher(new Watchers.MoveOrLerpTransformTo(this.xOwner.xTransform, new Vector2(afParams[0], afParams[1]), 8), true);

                // data
                int iCount = (int)afParams[2];
                // Same clone layout as instruction 28, shifted: count at index 2, real clone at 3,
                // directions from 4; no slash count is sent.
                this.byRealClone = (byte)afParams[3];
                this.lbyZhamlaEliteCloneDirs = new List<byte>();
                for (int i = 0; i < iCount; i++)
                {
                    this.lbyZhamlaEliteCloneDirs.Add((byte)afParams[4 + i]);
                }
            }
            else if (byInstructionID == 30)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(80);
                this.enCurrentAction = Action.Meta_TeleportRandomly;
                this.iCounter = 0;
                this.sSubAction = "";
                // Instruction 31 is the same teleport but tags the sub-action "prebullet" and also
                // carries the bullet spell id and a seed.
                this.v2TargetTeleportLocation = new Vector2(afParams[0], afParams[1]);

                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 31)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(80);
                this.enCurrentAction = Action.Meta_TeleportRandomly;
                this.iCounter = 0;
                this.sSubAction = "prebullet";
                this.v2TargetTeleportLocation = new Vector2(afParams[0], afParams[1]);
                this.iBulletHellSpellID = (ushort)afParams[2];
                // The bullet pattern Random is rebuilt from the sent seed on each call.
                this.randBulletHell = new Random((int)afParams[3]);

                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 32)
            {
                this.BulletPangEffect();
            }
            else if (byInstructionID == 33)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(20);
                this.enCurrentAction = Action.Magic_Prepare;
                this.iCounter = 0;
                this.sSubAction = "lightningStorm";
                this.enMetaAction = Action.Meta_LightningStorm;
            }
            else if (byInstructionID == 34)
            {
                this.enCurrentAction = Action.FireWind_Prepare;
                this.iCounter = 0;
                // The fire wind direction is truncated to an int.
                this.iFireWindDirection = (int)afParams[0];
            }
            else if (byInstructionID == 35)
            {
                // Snaps the owner to the crash position and sets the ClientCrashPos flag, which
                // instruction 54 also sets.
                this.xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                // Covers the smaller of iWorstNetworkDelay and ClientDelayInFrames.
                this.iClientDelayToCover = Math.Min(this.iWorstNetworkDelay, CAS.ClientDelayInFrames);
                this.dsoVariables["ClientCrashPos"] = true;
            }
            else if (byInstructionID == 36)
            {
                // dash
                this.dsoVariables.Remove("DashOrigin"); this.dsoVariables.Remove("DashTarget"); this.dsoVariables.Remove("DashDir");
                // All four dash keys are removed so that the dash data from instruction 37 always
                // belongs to the current dash.
                this.dsoVariables.Remove("DashIndicator");
                var v2TargetLocation = new Vector2(afParams[0], afParams[1]);
                this.enCurrentAction = Action.AttackDash_Prepare;
                this.iCounter = 0;
                // enMetaAction is tested before the end of this branch overwrites it. From any
                // other meta action the animation turns toward the target; when already in a dash,
                // blink slash or fire bloom chain, the animation stays and the counter jumps
                // ahead.
                if (this.enMetaAction != Action.Meta_AttackDash && this.enMetaAction != Action.Meta_BlinkSlash &&
                    this.enMetaAction != Action.Meta_ThrowFireBloom)
                {
                    var byDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(v2TargetLocation);
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(300 + byDirection * 100));
                }
                else
                {
                    // The counter skips to 12, or to 24 when DifficultySetting is above 0.
                    this.iCounter = 12 + (CAS.DifficultySetting > 0 ? 12 : 0);
                }
                this.enMetaAction = Action.Meta_AttackDash;
            }
            else if (byInstructionID == 37)
            {
                var v2DashOrigin = new Vector2(afParams[0], afParams[1]);
                var v2DashTarget = new Vector2(afParams[2], afParams[3]);
                // The owner is placed at the dash origin first, so DashOrigin stores the position
                // after this snap.
                this.xOwner.xTransform.SetBoth(v2DashOrigin);
                // Unit vector from origin to target: origin (0, 0) and target (30, 40) give (0.6,
                // 0.8).
                var v2DashDir = Utility.Normalize(v2DashTarget - v2DashOrigin);
                this.dsoVariables["DashOrigin"] = this.xOwner.xTransform.v2Pos;
                this.dsoVariables["DashTarget"] = v2DashTarget;
                this.dsoVariables["DashDir"] = v2DashDir;
                this.iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
            }
            else if (byInstructionID == 38)
            {
                this.enCurrentAction = Action.SideAirDash_Prepare;
                this.iCounter = 0;

                // Left of the home centre gives 200, otherwise 210.
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(
                    this.xOwner.xTransform.v2Pos.X < this.recHomeRectangle.Center.X ? 200 : 210));

                // roll the shadow
                this.rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>(
                    "Sprites/Monster/Bosses/Papa Slime/Jump/Shadow"), this.xOwner.xTransform);
                // The shadow is drawn on the owner's transform at shadow layer 60 and starts fully
                // transparent at a tenth of its size.
                Program.game.xRenderMaster.RegisterShadowLayer(this.rcShadow, 60);
                this.rcShadow.fAlpha = 0f;
                this.rcShadow.fScale = 0.1f;

                this.enMetaAction = Action.Meta_SideAirDash;
            }
            else if (byInstructionID == 39)
            {
                var v2DashTarget = new Vector2(afParams[0], afParams[1]);
                // The source is where the owner stands when this arrives; the target comes from
                // the arguments.
                this.dsoVariables["AirDashSource"] = this.xOwner.xTransform.v2Pos;
                this.dsoVariables["AirDashTarget"] = v2DashTarget;
                var sTargetingCircle = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2DashTarget,
                    SortedAnimated.SortedAnimatedEffects.Targeting_TimingCircle_BlueBig, RenderMaster.SubRenderLayer.Unregistered));
                // This circle's time-warp is 3.6, against 9 for the sword throw circle of
                // instruction 12.
                sTargetingCircle.xRenderComponent.AsAnimated().GetCurrentAnimation().fInnateTimeWarp = 3.6f;

                // throw indicator
                this.CreateThrowIndicatorEffect(v2DashTarget, Utility.Normalize(v2DashTarget - this.xOwner.xTransform.v2Pos));
            }
            else if (byInstructionID == 40)
            {
                this.enCurrentAction = Action.Chillin;
                // The counter starts below zero: -90 normally, or -76 when DifficultySetting is
                // above 0, so the harder setting starts 14 steps closer to zero.
                this.iCounter = -90;
                if (CAS.DifficultySetting > 0)
                {
                    this.iCounter = -76;
                }
                this.xOwner.xRenderComponent.SwitchAnimation(62);

                // Sets the owner's virtual height back to 0.
                this.xOwner.xRenderComponent.fVirtualHeight = 0;
            }
            else if (byInstructionID == 41)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(
                    (ushort)(this.xOwner.byAnimationDirection == 1 ? 203 : 213));
                this.iClientDelayToCover = CAS.ClientDelayInFrames;
            }
            else if (byInstructionID == 42)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(150);

                this.enMetaAction = Action.Meta_IceWind;
                // The slot is kept as an int and the ice wind spell id as a ushort, both in
                // dsoVariables for the ice wind steps.
                this.dsoVariables["IceWindSlot"] = (int)afParams[0];
                this.dsoVariables["IceWindID"] = (ushort)afParams[1];
                this.enCurrentAction = Action.IceWind_Prepare;
                this.iCounter = 0;
            }
            else if (byInstructionID == 43)
            {
                ushort iSpellID = (ushort)afParams[0];
                // The cloud spell id is kept in dsoVariables for the summon steps.
                this.dsoVariables["CloudSpellID"] = iSpellID;
                this.enCurrentAction = Action.SummonCloud_Prepare;
                this.iCounter = 0;

                this.xOwner.xRenderComponent.SwitchAnimation(150);

                this.enMetaAction = Action.Meta_SummonCloud;
            }
            else if (byInstructionID == 44)
            {
                this.enCurrentAction = Action.SummonFrostyFAKE_Recover;
                this.iCounter = 0;
                // data
                ushort iSpellID = (ushort)afParams[0];
                var v2SpellTarget = new Vector2(afParams[1], afParams[2]);
                // Arguments in order: spell id, target X, target Y and crash-down timer.
                int iCrashDownTimer = (int)afParams[3];

                // spawn frosty
                _EnemySpells_ZhamlaFrostySlam sFrosty = (_EnemySpells_ZhamlaFrostySlam)Program.game._EntityMaster_AddSpellInstance(iSpellID,
                    SpellCodex.SpellTypes._EnemySkill_Zhamla_FrostySlam_Weapon, this.xOwner, v2SpellTarget, false);
                // The crash timer is set before Warn is called.
                sFrosty.iCrashDownAt = iCrashDownTimer; sFrosty.Warn();
                // Damage is 1.5 times the owner's ATK, truncated: an ATK of 45 gives 67.
                sFrosty.xAttackPhase.xStats.iBaseDamage = (int)(this.xOwner.xBaseStats.iATK * 1.5f);
                sFrosty.xAttackPhase.xStats.fArmorPenetration = this.ArmorPenetration;
                // The frosty uses iSpellID itself and the spells it spawns start at the next id,
                // so the two ranges do not overlap.
                sFrosty.iSpawningSpellIDStart = (ushort)(iSpellID + 1);
                // Counter and skipped animation frames both start at the smaller delay: a worst
                // network delay of 6 and a client delay of 9 give 6 for both.
                sFrosty.iCounter = Math.Min(this.iWorstNetworkDelay, CAS.ClientDelayInFrames);
                sFrosty.xRenderComponent.AsAnimated().iClientSkipFrames = sFrosty.iCounter;
            }
            else if (byInstructionID == 45)
            {
                // IsAmaletAction is checked on the old meta action before afParams[0] replaces it.
                // If not already in one, the start-up animation plays; otherwise QuickStartAmalet
                // is set instead.
                if (!this.IsAmaletAction(this.enMetaAction))
                {
                    this.xOwner.xRenderComponent.SwitchAnimation(160);
                }
                else 
                {
                    this.dsoVariables["QuickStartAmalet"] = true; 
                }

                // The next meta action arrives as a float holding an Action value and is cast back
                // to the enum.
                this.enMetaAction = (Action)afParams[0];
                Random rand = new Random((int)afParams[1]);
                ushort iSpellIDStart = (ushort)afParams[2];
                // The seeded Random and first spell id are read later under LaserRand and
                // SpellIDStart.
                this.dsoVariables["LaserRand"] = rand;
                this.dsoVariables["SpellIDStart"] = iSpellIDStart;
                this.enCurrentAction = Action.QuickAmalet_Prepare;
                this.iCounter = 0;
                this.iClientDelayToCover = Math.Min(this.iWorstNetworkDelay, CAS.ClientDelayInFrames);
            }
            else if (byInstructionID == 46)
            {
                if (!this.IsAmaletAction(this.enMetaAction))
                {
                    // The only difference from instruction 45 is that this animation switch passes
                    // IgnoreIfPlaying and 1.25.
                    this.xOwner.xRenderComponent.SwitchAnimation(160, Animation.CancelOptions.IgnoreIfPlaying, 1.25f);
                }
                else
                {
                    this.dsoVariables["QuickStartAmalet"] = true;
                }

                this.enMetaAction = (Action)afParams[0];
                Random rand = new Random((int)afParams[1]);
                ushort iSpellIDStart = (ushort)afParams[2];
                this.dsoVariables["LaserRand"] = rand;
                this.dsoVariables["SpellIDStart"] = iSpellIDStart;
                this.enCurrentAction = Action.QuickAmalet_Prepare;
                this.iCounter = 0;
                this.iClientDelayToCover = Math.Min(this.iWorstNetworkDelay, CAS.ClientDelayInFrames);
            }
            else if (byInstructionID == 47)
            {
                Vector2 v2SpinTarget = new Vector2(afParams[0], afParams[1]);
                // The spin target is stored in dsoVariables for the spin steps.
                this.dsoVariables["SpinTarget"] = v2SpinTarget;
                this.enCurrentAction = Action.SpinMoveTo_Prepare;
                this.iCounter = 0;
                this.xOwner.xRenderComponent.SwitchAnimation(86);
            }
            else if (byInstructionID == 48)
            {
                this.enMetaAction = (Action)afParams[0];
                // A second argument of exactly 1 picks the quick recovery; any other value picks
                // the normal one.
                Action enRecoverType = (afParams[1] == 1f) ? Action.Meta_RecoverFromAction_Quickly : Action.Meta_RecoverFromAction;
                this.PerformAction(enRecoverType);
            }
            else if (byInstructionID == 49)
            {
                // shutdown other bag
                var bagIntro = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_ZhamlaBattle>();
                // When the bagman is found it gets instruction 0 and then 23, in that order; when
                // it is not, this part is skipped.
                if (bagIntro != null)
                {
                    bagIntro.OnInstruction(0);
                    bagIntro.OnInstruction(23); // server-start bagman
                }

                // Instruction 51 later removes OpeningWait along with OpeningWaitEffects and sends
                // instruction 1 to the same bagman.
                this.dsoVariables["OpeningWait"] = true;
                this.enCurrentAction = Action.Chillin;
                this.iCounter = -240;
            }
            else if (byInstructionID == 50)
            {
                this.PrepareDeath();
            }
            else if (byInstructionID == 51)
            {
                var bagIntro = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_ZhamlaBattle>();
                if (bagIntro != null)
                {
                    bagIntro.OnInstruction(1);
                }

                this.dsoVariables.Remove("OpeningWait");
                this.dsoVariables.Remove("OpeningWaitEffects");
            }
            else if (byInstructionID == 52)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutDistortions(0.001f), true);
                // Relies on OrangeOverlay having been stored earlier as a
                // RectangleRenderComponent; it fades from its current alpha to 0 and the key is
                // then removed.
                var rOrangeOverlay = (RectangleRenderComponent)this.dsoVariables["OrangeOverlay"];
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(rOrangeOverlay, 30, 20, null,
                    rOrangeOverlay.fAlpha, 0), true);
                // Starts a countdown of 120 for the later cleanup.
                this.iCleanUpAfterInfernoIn = 120;

                this.dsoVariables.Remove("OrangeOverlay");

                this.enCurrentAction = Action.FireWind_Recover;
                this.iCounter = 0;
            }
            else if (byInstructionID == 53)
            {
                var iSpellID = (ushort)afParams[0];
                var v2VineSource = new Vector2(afParams[1], afParams[2]);
                var byDir = (byte)afParams[3];
                // Arguments are the vine spell id, the source X and Y, and a direction byte.
                this.SpawnVine(iSpellID, v2VineSource, byDir);
            }
            else if (byInstructionID == 54)
            {
                this.dsoVariables.Remove("PreviousActions");
                this.dsoVariables["ClientCrashPos"] = true;
                // The old shadow field is unregistered, but the new shadow is kept under Shadow in
                // dsoVariables, not in rcShadow.
                if (this.rcShadow != null) { this.rcShadow.Unregister(); }
                this.bCrashDownAfterSummon = true;
                this.xOwner.xBaseStats.bDamageIneffective = false;
                this.enCurrentAction = Action.SpaceJump_Land_DontMove;
                this.iCounter = 0;

                var rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Papa Slime/Jump/Shadow"),
                    this.xOwner.xTransform);
                this.dsoVariables["Shadow"] = rcShadow;
                Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);
                rcShadow.fAlpha = 0.1f; rcShadow.fScale = 0.1f;
                // The owner is moved to a fixed position rather than one from the arguments, and
                // the full client delay is covered.
                this.xOwner.xTransform.v2Pos = new Vector2(320f, 367f);
                this.iClientDelayToCover = CAS.ClientDelayInFrames;
            }
            else if (byInstructionID == 55)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(150);

                // Only the animation and meta action change; the action, counter and stored ice
                // wind data stay as they were, unlike instruction 42.
                this.enMetaAction = Action.Meta_IceWind;
            }
            else if (byInstructionID == 56)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(20);
                this.enCurrentAction = Action.Magic_Prepare;
                this.iCounter = 0;
                // Unlike the other Magic_Prepare instructions, this one leaves enMetaAction
                // unchanged.
                this.sSubAction = "summonPlant";
            }
            else if (byInstructionID == 60)
            {
                this.enCurrentAction = Action.ThrowFireBloom_Prepare;
                this.iCounter = 0;
                // FireBloomDir is removed so that the direction and seeded Random sent by
                // instruction 61 are the ones used for this throw.
                this.dsoVariables.Remove("FireBloomDir");

                this.HandleFirebloomStartupAnimation();

                this.enMetaAction = Action.Meta_ThrowFireBloom;
            }
            else if (byInstructionID == 61)
            {
                Vector2 v2FireBloomDir = new Vector2(afParams[0], afParams[1]);
                this.dsoVariables["FireBloomDir"] = v2FireBloomDir;
                this.dsoVariables["FireBloomRand"] = new Random((int)afParams[2]);
            }
            else if (byInstructionID == 65)
            {
                this.enCurrentAction = Action.ScreenWideFireBloom_Prepare;
                this.iCounter = 0;

                // Three cases by active animation: 722 keeps the pose and picks a throw animation
                // matching the target; 0 first adds the sword disappear effect and then switches
                // to 720; any other animation switches to 720 directly.
                if (this.xOwner.xRenderComponent.iActiveAnimation == 722)
                {
                    // already on sword, just select animation that matches target for throw
                    this.SelectScreenwideFireorbAnimation();
                }
                else
                {
                    if (this.xOwner.xRenderComponent.iActiveAnimation == 0)
                    {
                        // it is the first throw - add effect for when the wedding ring on her dow appears
                        this.CreateSwordDisappearEffect();
                    }
                    this.xOwner.xRenderComponent.SwitchAnimation(720);
                }

                int iRandSeed = (int)afParams[0];
                // The Random for the screen-wide fire bloom is rebuilt from the sent seed.
                this.randScreenWideFireBloom = new Random(iRandSeed);

                this.enMetaAction = Action.Meta_ScreenWideFireBloom;
            }
            else if (byInstructionID == 66)
            {
                this.enCurrentAction = Action.AttackDash_Recover;
                // Unlike most branches, the counter starts at the sent value rather than 0.
                this.iCounter = (int)afParams[0];
                this.iClientDelayToCover = Math.Min(10, CAS.ClientDelayInFrames);
            }
            else if (byInstructionID == 67)
            {
                // Keeps a running count in dsoVariables: the first call finds no key and stores 1,
                // the next stores 2, and so on.
                int iIceWindDurationIncrease;
                if (this.dsoVariables.ContainsKey("IceWindDurationIncrease"))
                {
                    iIceWindDurationIncrease = (int)this.dsoVariables["IceWindDurationIncrease"];
                }
                else
                {
                    iIceWindDurationIncrease = 0;
                }
                iIceWindDurationIncrease++;
                this.dsoVariables["IceWindDurationIncrease"] = iIceWindDurationIncrease;
            }
            else if (byInstructionID == 68)
            {
                // Ignored once bGonnaDie is set; instruction 69 has the same guard.
                if (this.bGonnaDie) { return; }

                this.enCurrentAction = Action.StealHealthPot_Prepare;
                this.iCounter = 0;
                var pvTarget = Program.game._Player_GetPlayerViewByNumber((byte)afParams[0], true);
                this.dsoVariables["PotionStealTarget"] = pvTarget;
                // The refresh check starts at 41.
                this.dsoVariables["PotionStealRefreshCheck"] = 41;
            }
            else if (byInstructionID == 69)
            {
                if (this.bGonnaDie) { return; }

                var pvTarget = Program.game._Player_GetPlayerViewByNumber((byte)afParams[0], true);
                var hpHPPotBreak = (_EnemySpells_ZhamlaCloneHealthPotSmash)Program.game._EntityMaster_AddNonReferentialSpellInstance(
                    SpellCodex.SpellTypes._EnemySkill_Zhamla_ShadowHealthPotionBreak, this.xOwner, Vector2.Zero);
                // The target player and the home rectangle are given to the potion break spell
                // after it is created.
                hpHPPotBreak.xTarget = pvTarget;
                hpHPPotBreak.recHomeRectangle = this.recHomeRectangle;
            }
            else if (byInstructionID == 70)
            {
                var pvTarget = Program.game._Player_GetPlayerViewByNumber((byte)afParams[0], true);
                _Spells_BarrierInstance sBarrier = null;
                sBarrier = _Spells_BarrierInstance.GetActiveInstanceOfPlayer(pvTarget);
                // If the target player has no active barrier, the instruction does nothing else.
                if (sBarrier != null)
                {
                    sBarrier.iExistTimer = 10; // easy
                    sBarrier.iGuardAmount = 10000; // high enough
                    this.dsoVariables["TargetBarrier"] = sBarrier;
                    this.enCurrentAction = Action.StealBarrier_Prepare;
                    this.iCounter = 0;
                    this.xOwner.xRenderComponent.SwitchAnimation(25, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            else if (byInstructionID == 71)
            {
                this.ShieldCrushed();
            }
            else if (byInstructionID == 72)
            {
                int iShieldBreak = (int)afParams[0];
                // The shield damage is truncated to an int, and iHitEffect is set to 15.
                this.xOwner.xBaseStats.TakeShieldDamage(iShieldBreak);
                this.xOwner.iHitEffect = 15;
            }
            else if (byInstructionID == 73)
            {
                // Switches to the post-game-over action with the counter at zero.
                this.enCurrentAction = Action.PostGameOver;
                this.iCounter = 0;
            }
            else if (byInstructionID == 74)
            {
                // Plays animation 28 and returns to the idle action.
                this.xOwner.xRenderComponent.SwitchAnimation(28);
                this.enCurrentAction = Action.Chillin;
                this.iCounter = 0;
            }
        }
    }
}
