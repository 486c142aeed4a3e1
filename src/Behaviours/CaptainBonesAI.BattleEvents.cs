/*
 * Handles the boss's battle events: the reset at battle start, the mid-fight telekinetic spawns,
 * the death sequence, the loss of its head, and the network messages that keep every peer in step.
 * The host decides what happens (random seeds, dynamic IDs, positions, the killing blow) and sends
 * it as a numbered instruction with float parameters. InstructionsFromServer reads each number on
 * the client and either calls the same method or sets the same fields. The shared state
 * (enCurrentAction, iCounter, the random generators, xPlayerLockedOnto, the head and weapon render
 * components) must end up the same on both sides.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Watchers;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    public partial class CaptainBonesAI : EnemyBehaviour
    {
        /// <summary>
        /// Resets the fight flags, counters and action each time a battle starts, so no state
        /// carries over from an earlier attempt.
        /// </summary>
        public void OnBattleStart()
        {
            bHarassOnly = false;
            bStandWithSheet = false;
            iSheetCutsceneCounter = 0;
            iCounter = 0;
            enCurrentAction = Action.Chillin;
            // The first real action is chosen only after this countdown runs out; until then the
            // captain stays in Chillin.
            iNextActionIn = 60;

            // Health scales with the player count: 1 player gives 0.3 + 0.7 = 1.0, 2 players give
            // 1.7, and 4 players give 3.1.
            xOwner.xBaseStats.fMaxHPMultiplier = 0.3f + 0.7f * CAS.NumberOfPlayers;
            // Fills health to the maximum after the multiplier is set.
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
        }

        public void AddSwordCollider(int ibitLayer)
        {
            xSwordSlaveEntity = new DeligateEntity();
            xSwordSlaveEntity.lxOnHitByAttackDelegates.Add(OnSwordHitByAttack);

            // The sphere sits on the owner's transform with a zero offset, so it moves with the
            // captain.
            SphereCollider xSC = new SphereCollider(7, new Vector2(0, 0), xOwner.xTransform, 0, xSwordSlaveEntity);
            // Only attacks on exactly the Enemies layer set below are checked against this
            // collider.
            xSC.bAllowOnlyExactLayer = true;

            xSwordSlaveEntity.xCollisionComponent.AddHitboxCollider(xSC, Collider.ColliderLayers.Enemies);
        }

        /// <summary>
        /// Fades the sword's shadow over 10 steps: out when entering twilight, back in when leaving
        /// it.
        /// </summary>
        public override void OnTwilightShift(bool bIntoTwilight)
        {
            // The early return keeps the fade-in watcher from also being added when entering
            // twilight.
            if(bIntoTwilight)
            {
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xSwordShadow, 10, 1f, 0f), true);
                return;
            }
            Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xSwordShadow, 10, 1f, 0, 0), true);
        }

        /// <summary>
        /// OnHitByAttack only raises the aggro range to at least 500 with Math.Max, so this value
        /// of 1000 is never lowered there.
        /// </summary>
        public override void MakeAgressive()
        {
            fAggroDistance = 1000f;
        }

        /// <summary>
        /// Sets up the mid-fight attack. It marks it as done, moves the home rectangle and target
        /// point into the mid area, and shows a dialogue bubble for 120. It then seeds
        /// randMidAttack and sends the seed as instruction 3, so clients can draw the same
        /// sequence.
        /// </summary>
        public void StartMidAttack()
        {
            bHasDoneMidAttack = true;
            enCurrentAction = Action.SetupMidAttack;
            iCounter = 0;
            v2TargetOst = new Vector2(450, 425);

            recHomeRectangle = new Rectangle(169, 209, 303, 355);

            ArbitraryChatBubble xBubble = new ArbitraryChatBubble(Vector2.Zero, "GhostShip_CaptainBones_MidBreak01", true, 120, -1, false, 
                false, ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
            xBubble.xAttachToThis = xOwner.xTransform;
            Program.game._EntityMaster_AddWatcher(xBubble, true);
            // The render offset is set on the bubble's chat component after the watcher is
            // registered, which places the bubble above the captain's head.
            xBubble.xChatRC.v2OffsetRenderPos = new Vector2(10, -60f);

            // The seed lies in 0..9999. A float holds every such integer exactly, so the cast back
            // to int on the client gives the same value.
            int x = CAS.RandomInLogic.Next(10000);
            randMidAttack = new Random(x);

            SendClientInstruction(3, new float[] { x });
        }

        /// <summary>
        /// Spawns the bridge object with the given dynamic ID at the fixed point (285, 388), fully
        /// transparent. A poltergeist effect is launched from the captain's hand to carry it. The
        /// client runs this same method through instruction 11.
        /// </summary>
        public void MidAttackBridgeSpawn(ushort iDynamicID)
        {
            // The X of 285 matches the gap that SpawnBridge cuts between the two anti-collision
            // rectangles.
            TelekineticThing xTK_Bridge = (TelekineticThing)Program.game._EntityMaster_AddDynamicEnvironment(iDynamicID, DynamicEnvironmentCodex.ObjectTypes.GhostShip_TelekineticThing_Bridge, new Vector2(285f, 388f), 0f, 1);
            xTK_Bridge.xRenderComponent.fAlpha = 0f;
            xTK_Bridge.xShadow.fAlpha = 0f;

            Vector2 v2OverrideLaunchDir = new Vector2(0, -1);
            PlayerEntity xPlayerClosest = CAS.LocalPlayer.xEntity;
            TelekineticThing xTK_Chosen = xTK_Bridge;

            // The effect's launch direction is (0, 1), and its override direction is set to (0,
            // -1) further down.
            Vector2 v2LaunchDir = -v2OverrideLaunchDir;
            // Hand offset: with the captain at (300, 200), the spawn point is (320, 131), or (280,
            // 131) when the animation direction is 3.
            Vector2 v2SpawnedPos = (xOwner.xTransform.v2Pos + new Vector2(20, -69));
            if (xOwner.byAnimationDirection == 3)
            {
                v2SpawnedPos = (xOwner.xTransform.v2Pos + new Vector2(-20, -69));
            }
            WizardTelekineticPoltergeistEffect TKProjectile = new WizardTelekineticPoltergeistEffect(
                            v2SpawnedPos,
                            v2LaunchDir,
                            null,
                            xTK_Chosen,
                            SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis);

            TKProjectile.iDamage = xOwner.xBaseStats.iATK;
            TKProjectile.bOutOfWater = true;
            TKProjectile.v2OverrideLaunchDir = v2OverrideLaunchDir;
            Program.game._EntityMaster_AddWatcher(TKProjectile, true);

            SendClientInstruction(11, new float[] { iDynamicID });
        }

        /// <summary>
        /// Same launch pattern as the bridge, for a random-thing object at a chosen position.
        /// Instruction 10 carries X, Y and the dynamic ID so clients create the identical object.
        /// </summary>
        public void MidAttackRandomThingSpawn(Vector2 v2Pos, ushort iDynamicID)
        {
            TelekineticThing xTK_Bridge = (TelekineticThing)Program.game._EntityMaster_AddDynamicEnvironment(iDynamicID, DynamicEnvironmentCodex.ObjectTypes.GhostShip_CaptainBones_RandomThing, v2Pos, 0f, 1);
            xTK_Bridge.xRenderComponent.fAlpha = 0f;

            Vector2 v2OverrideLaunchDir = new Vector2(0, -1);
            if(xTK_Bridge != null)
            {
                TelekineticThing xTK_Chosen = xTK_Bridge;

                Vector2 v2LaunchDir = -v2OverrideLaunchDir;
                Vector2 v2SpawnedPos = (xOwner.xTransform.v2Pos + new Vector2(20, -69));
                if (xOwner.byAnimationDirection == 3)
                {
                    v2SpawnedPos = (xOwner.xTransform.v2Pos + new Vector2(-20, -69));
                }
                WizardTelekineticPoltergeistEffect TKProjectile = new WizardTelekineticPoltergeistEffect(
                                v2SpawnedPos,
                                v2LaunchDir,
                                null,
                                xTK_Chosen,
                                SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis);

                TKProjectile.iDamage = xOwner.xBaseStats.iATK;
                TKProjectile.bOutOfWater = true;
                TKProjectile.v2OverrideLaunchDir = v2OverrideLaunchDir;
                Program.game._EntityMaster_AddWatcher(TKProjectile, true);

                SendClientInstruction(10, new float[] { v2Pos.X, v2Pos.Y, iDynamicID });
            }
        }

        /// <summary>
        /// Same launch pattern for a big bubble. iSpellIDStart is passed on so the spells the
        /// bubble starts get the same IDs on every peer. Instruction 9 carries X, Y, the dynamic ID
        /// and the spell ID, in that order.
        /// </summary>
        public void MidAttackBubbleSpawn(Vector2 v2Pos, ushort iDynamicID, ushort iSpellID)
        {
            TelekineticThing xTK_Bridge = (TelekineticThing)Program.game._EntityMaster_AddDynamicEnvironment(iDynamicID, DynamicEnvironmentCodex.ObjectTypes.GhostShip_CaptainBones_BigBubble, v2Pos, 0f, 1);
            xTK_Bridge.xRenderComponent.fAlpha = 0f;
            xTK_Bridge.xShadow.fAlpha = 0f;

            Vector2 v2OverrideLaunchDir = new Vector2(0, -1);
            xTK_Bridge.iSpellIDStart = iSpellID;

            TelekineticThing xTK_Chosen = xTK_Bridge;

            Vector2 v2LaunchDir = -v2OverrideLaunchDir;
            Vector2 v2SpawnedPos = (xOwner.xTransform.v2Pos + new Vector2(20, -69));
            if (xOwner.byAnimationDirection == 3)
            {
                v2SpawnedPos = (xOwner.xTransform.v2Pos + new Vector2(-20, -69)); 
            }
            WizardTelekineticPoltergeistEffect TKProjectile = new WizardTelekineticPoltergeistEffect(
                            v2SpawnedPos,
                            v2LaunchDir,
                            null,
                            xTK_Chosen,
                            SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis);

            TKProjectile.bOutOfWater = true;
            TKProjectile.iDamage = xOwner.xBaseStats.iATK;
            TKProjectile.v2OverrideLaunchDir = v2OverrideLaunchDir;
            Program.game._EntityMaster_AddWatcher(TKProjectile, true);

            SendClientInstruction(9, new float[] { v2Pos.X, v2Pos.Y, iDynamicID, iSpellID});
        }

        /// <summary>
        /// Only the host and offline play run the death here. Clients reach Kill through
        /// instruction 0, which is sent after the local Kill.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Dir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fLaunchSpeed = xKillingAP.xStats.fDamageModifier;
                if (fLaunchSpeed > 1.5f)
                {
                    fLaunchSpeed = 1.5f;
                }
                v2Dir *= fLaunchSpeed;

                Kill();

                SendClientInstruction(0);
            }
        }

        /// <summary>
        /// Starts the defeat sequence. The bGonnaDie guard makes later calls do nothing, so the
        /// host path and a repeated instruction 0 cannot run it twice.
        /// </summary>
        public void Kill()
        {
            if (bGonnaDie)
            {
                return;
            }

            // Combat colliders go off and the movement colliders become Ghost, so the dying
            // captain can no longer be hit or block anyone.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

            xOwner.xAttackPhase.CancelPhase();
            // Stops taking animation and position from the server, so the local defeat sequence is
            // not overwritten by network updates.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            bGonnaDie = true;

            // Clears any pending ghost-summon points left from instruction 15, so no more summons
            // follow after death.
            lv2GhostSummonsRemaining.Clear();

            // If the boss bagman exists, it gets instruction 7; with no bagman present this step
            // is skipped.
            Bagmen.GhostShip_F1_BossBagman xBoss = Program.game._EntityMaster_GetBagmanOfType<Bagmen.GhostShip_F1_BossBagman>();
            if (xBoss != null)
            {
                xBoss.OnInstruction(7, new float[0]);
            }

            if (xChannelEffect != null)
            {
                xChannelEffect.bToBeDestroyed = true;
            }
            // The charge loop cue is stopped and cleared here, as in the head-loss path, so the
            // sound does not keep playing.
            if (cueChargeLoop != null)
            {
                cueChargeLoop.Stop();
                cueChargeLoop = null;
            }

            // Facing direction 1 picks animation 202; any other direction picks 203. Passing false
            // leaves fPassedTicks untouched.
            SwitchAnimationInAll((ushort)(xOwner.byAnimationDirection == 1 ? 202 : 203), false);

            // Removes the sword's colliders, so OnSwordHitByAttack no longer fires.
            xSwordSlaveEntity.xCollisionComponent.UnregisterAll();

            // Story mode outside the boss-refight base level goes to the walk-to-middle defeat
            // cutscene. Every other case uses the roguelike defeat action.
            if (CAS.GameMode == StateMaster.GameModes.Story && CAS.CurrentZone != Level.ZoneEnum.ArenaBossRefightBaseLevel)
            {
                enCurrentAction = Action.DefeatCutscene_GoingToMid;
            }
            else
            {
                enCurrentAction = Action.DefeatCutscene_InRogueLike;
            }
            iCounter = 0;
        }

        /// <summary>
        /// Replaces the flying head with a Pumpkin enemy at the head's position. The head is
        /// destroyed and the field set to null, so a second call does nothing.
        /// </summary>
        public void SpawnJumpkinFromHead()
        {
            if (xFlyingHead != null)
            {
                Enemy x_Jump = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Pumpkin, xFlyingHead.xTransform.v2Pos, 1, 0f, false, Enemy.SpawnEffectType.Poof);
                xFlyingHead.bToBeDestroyed = true;
                xFlyingHead = null;

                PumpkinAI xPAI = x_Jump.xBehaviour as PumpkinAI;
                // Restarts the new pumpkin's AI counter from zero.
                xPAI.iCounter = 0;

                Program.game._EffectMaster_AddEffect(new SortedAnimated(x_Jump.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectD, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
            }
        }

        /// <summary>
        /// Changing the action always clears the sub-action string. Callers that need a sub-action
        /// must set it after calling this.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Only the server sends this. The write order is byte 1, action as int, sub-action string,
        /// reset flag. It must match the branch for message type 1 in OnAdvancedNetworkMessage,
        /// which reads the fields in that order.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xOut = CreateMessage(false);
                xOut.Write((byte)1);
                xOut.Write((int)enCurrentAction);
                xOut.Write(sSubAction);
                xOut.Write(bResetCounter);
                SendMessage(xOut);
            }
        }

        /// <summary>
        /// Switches the body, the weapon and, while it is still attached, the head to the same
        /// animation index so they stay in step.
        /// </summary>
        public void SwitchAnimationInAll(ushort iAnimation, bool bFromBehavior = true)
        {
            if (!bHeadSeparated)
            {
                xHead.xRenderComponent.AsAnimated().SwitchAnimation(iAnimation);
            }
            xWeapon.SwitchAnimation(iAnimation);
            xOwner.xRenderComponent.SwitchAnimation(iAnimation);
            // Calls from the behaviour advance the body's animation by one passed tick right after
            // the switch. Calls with false, as in Kill, do not.
            if (bFromBehavior)
            {
                xOwner.xRenderComponent.fPassedTicks += 1;
            }
        }

        /// <summary>
        /// The head and weapon are reported as attached render components so they are handled
        /// together with the body.
        /// </summary>
        public override List<RenderComponent> GetAttachedRendercomponents()
        {
            return new List<RenderComponent>() { xHead.xRenderComponent, xWeapon };
        }

        /// <summary>
        /// Only unshielded hits show the Pang effect, and only when effects are on. The effect
        /// follows the hit target's transform, is lifted by the captain's virtual height, and is
        /// drawn 10 units higher.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xAtColData.bShielded == false && Program.game.bEffectsOn)
            {
                IEffect xHitEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact,
                    SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xHitEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xHitEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xHitEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }

        /// <summary>
        /// Runs the base hit handling first, then the boss-specific reactions.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // While standing with the sheet, the first hit sends instruction 2 to the first bagman
            // and turns off combat colliders. Setting the counter to 1 keeps this from happening
            // again.
            if(bStandWithSheet && iSheetCutsceneCounter == 0)
            {
                iSheetCutsceneCounter = 1;
                Program.game.xEntityMaster.dbyxBagmen[0].OnInstruction(2, new float[0]);
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            }

            fAggroDistance = Math.Max(fAggroDistance, 500f);

            // A hit during the mid attack, once iCounter has reached 600, ends it. The captain
            // loses his head, and the queued actions are dropped.
            if (enCurrentAction == Action.DuringMidAttack && iCounter >= 600)
            {
                enCurrentAction = Action.LosingHead_GoingMid;
                iNextActionIn = 120;
                lenImmediateActionQueue.Clear();
                iCounter = 0;

                // These steps match the client handler for instruction 19. A change to one should
                // be made to the other, or host and clients will drift apart.
                SwitchAnimationInAll(203, true);
                xOwner.xBaseStats.bDamageIneffective = true;
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xOwner.xBaseStats.bUntargetable = true;

                if (cueChargeLoop != null)
                {
                    cueChargeLoop.Stop();
                    cueChargeLoop = null;
                }

                SendClientInstruction(19); // head separated

                if(xChannelEffect != null)
                {
                    xChannelEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
                    xChannelEffect = null;
                }
            }
        }

        /// <summary>
        /// Attacks with negative breaking power leave no mark on the sword. Other attacks spawn a
        /// white ghost image of the weapon, drawn 10 above the weapon's virtual height.
        /// </summary>
        public void OnSwordHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (xAtPhase.xStats.iBreakingPower < 0)
            {
                return;
            }
            if (xWeapon != null)
            {
                Game1 xGM = Program.game;
                float fInterval = 0.1f;

                VFX_GenericGhostImage x_GenericGhost = new VFX_GenericGhostImage(xWeapon.xTransform.v2Pos,
                    xWeapon,
                    Color.White, fInterval, 0.7f, 0f);
                xGM._EffectMaster_AddEffect(x_GenericGhost).xRenderComponent.fVirtualHeight = xWeapon.fVirtualHeight + 10f;
            }
        }

        /// <summary>
        /// Shrinks the two anti-collision rectangles so a 20-unit gap opens around x = 285, where
        /// the bridge is spawned. Example: with a left edge of 169, the left width becomes 285 - 10
        /// - 169 = 106 and ends at 275. The right rectangle starts at 295 and keeps its right edge.
        /// The captain then becomes targetable again.
        /// </summary>
        public void SpawnBridge()
        {
            int iBridgeWidth = 285;

            colLeftAntiCol.SetAsRectangle(new Rectangle((int)colLeftAntiCol.Left, (int)colLeftAntiCol.Top, iBridgeWidth - 10 - (int)colLeftAntiCol.Left, colLeftAntiCol.iHeight));
            colRightAntiCol.SetAsRectangle(new Rectangle(iBridgeWidth + 10, (int)colRightAntiCol.Top, (int)colRightAntiCol.Right - iBridgeWidth - 10, colRightAntiCol.iHeight));

            xOwner.xBaseStats.bUntargetable = false;
            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
        }

        /// <summary>
        /// Needs xPlayerLockedOnto to be set first, by message type 0 or instruction 17. The
        /// indicator follows that player's transform while a fade-in and a scale-in watcher run
        /// over 4 steps.
        /// </summary>
        public void FadeInTargetIndicator()
        {
            xTargetIndicator.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;
            Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xTargetIndicator.xRenderComponent, 4, 1f, 0f, 0), false);
            Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(xTargetIndicator.xRenderComponent, 4, 1.4f, 0, ScaleInRenderComponent.DimensionToScale.Both, 1f), false);

        }

        /// <summary>
        /// Fades the indicator out over 4 steps. Its transform is left attached to the last target.
        /// </summary>
        public void FadeOutTargetIndicator()
        {
            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xTargetIndicator.xRenderComponent, 4, 1f, 0f), true);

        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // The first byte picks the message kind: 0 means lock-on target, 1 means an action
            // change from SendAction.
            byte iSwitch = msg.ReadByte();
            if (iSwitch == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                // If the actor cannot be read, the lock-on falls back to the local player, so the
                // indicator always has a target.
                if(xPlayerLockedOnto == null)
                {
                    xPlayerLockedOnto = CAS.LocalPlayer.xEntity;
                }
            }
            else if (iSwitch == 1)
            {
                Action enActionBuffer = (Action)msg.ReadInt32();
                // ChangeAction clears sSubAction, and the next line sets it to the value that was
                // sent.
                ChangeAction(enActionBuffer);
                sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                {
                    iCounter = 0;
                }
            }
        }

        /// <summary>
        /// Runs on clients for every SendClientInstruction call. The parameters come as floats and
        /// are cast back to IDs, bytes and ints. Each branch expects the exact layout its sender
        /// wrote.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill();
            }
            else if(byInstructionID == 1) // spawning of things
            {
                // Instruction 1 layout: [0] dynamic ID, [1..2] spawn point, [3..4] launch
                // direction, [5] player number, [6] optional out-of-water flag.
                ushort iDynamicID = (ushort)afParams[0];
                Vector2 v2SpawnedPos = new Vector2(afParams[1], afParams[2]);
                Vector2 v2OverrideLaunchDir = new Vector2(afParams[3], afParams[4]);
                byte byTargetedPlayer = (byte)afParams[5];
                bool bOW = false;
                // A message with only six values leaves bOW false; a seventh value of exactly 1
                // sets it.
                if(afParams.Length >= 7)
                {
                    bOW = (afParams[6] == 1);
                }

                PlayerView xTargetedView = Program.game._Player_GetPlayerViewByNumber(byTargetedPlayer, true);
                PlayerEntity xPlayerClosest = xTargetedView != null ? xTargetedView.xEntity : null;

                TelekineticThing xTK_Chosen = Program.game.xEntityMaster.dixDynamicEnvironment[iDynamicID] as TelekineticThing;

                // The projectile is created only when both the targeted player and the telekinetic
                // object are found on this client.
                if (xPlayerClosest != null && xTK_Chosen != null)
                {
                    WizardTelekineticPoltergeistEffect TKProjectile = new WizardTelekineticPoltergeistEffect(
                                   v2SpawnedPos,
                                   v2OverrideLaunchDir,
                                    xPlayerClosest,
                                   xTK_Chosen,
                                   SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis);

                    TKProjectile.iDamage = xOwner.xBaseStats.iATK;
                    TKProjectile.bOutOfWater = bOW;
                    Program.game._EntityMaster_AddWatcher(TKProjectile, true);
                }
            }
            else if (byInstructionID == 2)
            {
                // A value of 0 turns left with animation 100; any other value turns right with
                // 101.
                if(afParams[0] == 0)
                {
                    enCurrentAction = Action.TurningLeft;
                    SwitchAnimationInAll(100, true);
                    return;
                }
                else
                {
                    enCurrentAction = Action.TurningRight;
                    SwitchAnimationInAll(101, true);
                    return;
                }
            }
            else if (byInstructionID == 3) // start mid attack
            {
                // StartMidAttack draws its own seed locally. The next line then replaces the
                // generator with the server's seed, so both sides draw the same numbers.
                StartMidAttack();
                randMidAttack = new Random((int)afParams[0]);
            }
            else if (byInstructionID == 4) // dash attack
            {
                // Instruction 4 layout: [0] facing code, [1..2] snap position, [3..4] start
                // target, [5..6] end target, [7] go time. The position is snapped before
                // v2RandMoveDir is worked out, so the direction starts from the host's position.
                iCounter = 0;
                enCurrentAction = Action.DashAttack;
                v2DashAttackStartTarget = new Vector2(afParams[3], afParams[4]);
                xOwner.xTransform.SetBoth(new Vector2(afParams[1], afParams[2]));
                v2DashAttackEndTarget = new Vector2(afParams[5], afParams[6]);
                iDashAttackGoTime = (int)afParams[7];
                v2RandMoveDir = Utility.Normalize(v2DashAttackStartTarget - xOwner.xTransform.v2Pos);

                // Only codes 1 and 3 switch to animation 100 or 101; any other code keeps the
                // current animations.
                if (afParams[0] == 1)
                {
                    xOwner.xRenderComponent.SwitchAnimation(100);
                    xWeapon.AsAnimated().SwitchAnimation(100);
                    if (!bHeadSeparated)
                    {
                        xHead.xRenderComponent.AsAnimated().SwitchAnimation(100);
                    }
                }
                else if (afParams[0] == 3)
                {
                    xOwner.xRenderComponent.SwitchAnimation(101);
                    xWeapon.AsAnimated().SwitchAnimation(101);
                    if (!bHeadSeparated)
                    {
                        xHead.xRenderComponent.AsAnimated().SwitchAnimation(101);
                    }
                }
            }
            else if (byInstructionID == 5) // normal attack
            {
                enCurrentAction = Action.NormalAttack;
                FadeInTargetIndicator();

                // Instruction 5 layout: [0] direction (1 picks animation 2, anything else picks
                // 3), [1..2] snap position, [3..4] target point.
                float fDir = afParams[0];

                xOwner.xTransform.SetBoth( new Vector2(afParams[1], afParams[2]));
                v2TargetOst = new Vector2(afParams[3], afParams[4]);

                if (fDir == 1)
                {
                    xOwner.xRenderComponent.SwitchAnimation(2);
                    xWeapon.AsAnimated().SwitchAnimation(2);
                    if (!bHeadSeparated)
                    {
                        xHead.xRenderComponent.AsAnimated().SwitchAnimation(2);
                    }
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(3);
                    xWeapon.AsAnimated().SwitchAnimation(3);
                    if (!bHeadSeparated)
                    {
                        xHead.xRenderComponent.AsAnimated().SwitchAnimation(3);
                    }
                }

                // Adds enough speed that base plus bonus equals the distance divided by 28.
                // Example: a distance of 140 with base 2 gives a bonus of 3. A distance of 28 with
                // base 2 gives -1, which is clamped to 0.
                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = Vector2.Distance(v2TargetOst, xOwner.xTransform.v2Pos) / 28 - xOwner.xBaseStats.fBaseMoveSpeed;
                if (xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd < 0f)
                {
                    xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0f;
                }
            }
            else if (byInstructionID == 6) // magic cast
            {
                enCurrentAction = Action.MagicCast;

                iCounter = 0;
                // Only spell 1 sends a seed in [1]. The skull generator is reseeded from it and
                // both skull counters are reset, so the skull pattern plays out the same
                // everywhere.
                iSpellChosen = (int)afParams[0];
                if (iSpellChosen == 1)
                {
                    int iSeed = (int)afParams[1];
                    randGhostSkullParty = new Random(iSeed);

                    iTopSkullsInRealWorld = 0;
                    iBotSkullsInRealWorld = 0;
                }

                // The cast animation follows the current facing: direction 1 uses 4, anything else
                // uses 5.
                if (xOwner.byAnimationDirection == 1)
                {
                    xOwner.xRenderComponent.SwitchAnimation(4);
                    xWeapon.AsAnimated().SwitchAnimation(4);
                    if (!bHeadSeparated)
                    {
                        xHead.xRenderComponent.AsAnimated().SwitchAnimation(4);
                    }
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(5);
                    xWeapon.AsAnimated().SwitchAnimation(5);
                    if (!bHeadSeparated)
                    {
                        xHead.xRenderComponent.AsAnimated().SwitchAnimation(5);
                    }
                }
            }
            else if (byInstructionID == 7) // kill
            {
                // Instruction 7 starts the defeat cutscene. The head flag is reset, and animation
                // 310 is started only if it is not already playing, so it does not restart.
                bHeadSeparated = false;

                if(xOwner.xRenderComponent.iActiveAnimation != 310)
                {
                    SwitchAnimationInAll(310, true);
                }
                enCurrentAction = Action.DefeatCutscene_InCutscene;

                Program.game.xCutsceneMaster.LoadCutscene(CutsceneLibrary.CutsceneID._MainStory_GhostShip_CaptainBonesDefeated);
            }
            else if(byInstructionID == 8)
            {
                // Instruction 8 layout: [0] seed, [1..4] arena rectangle, [5] dynamic ID, [6]
                // sabotage flag, [7] bubble spell ID start. Drawing in the same order as the host
                // (18 NextDouble, then the hole, then the bubble slot) gives the same plan.
                randMidAttack = new Random((int)afParams[0]);
                Rectangle recArena = new Rectangle((int)afParams[1], (int)afParams[2], (int)afParams[3], (int)afParams[4]);

                float fRows = 18;
                bool bIsArenaASabotageArea = afParams[6] == 1;

				for (int r = 0; r < fRows; r++)
				{
					// Column r sits at X + Width / 18 * r with a random Y. For example, an arena
					// at X 169 and width 306 places the columns 17 apart.
					lv2MidAttackPlannedSpawns.Add(new Vector2(recArena.X + (recArena.Width / fRows) * r, recArena.Y + (float)randMidAttack.NextDouble() * recArena.Height));
				}

                // Next(12) gives 0..11, so iPopHole is 3..14. Removing three times at the same
                // index deletes three neighbouring columns, so with an empty list on entry, 18
                // planned spawns become 15. The first three columns and the last one are always
                // kept.
                int iPopHole = 3 + randMidAttack.Next((int)fRows - 6);
                for (int i = 0; i < 3; i++)
                {
                    lv2MidAttackPlannedSpawns.RemoveAt(iPopHole);
                }

                iStuffSpawnedThisRow = 0;
                iMidAttackDynamicID = (ushort)afParams[5];

                if (bIsArenaASabotageArea)
                {
                    // With 15 spawns left, Next(7) puts the bubble at index 4..10.
                    iSpawnBubbleInMidAttack = 4 + randMidAttack.Next(lv2MidAttackPlannedSpawns.Count - 8);
                    iMidAttackBubbleSpellIDStart = (ushort)afParams[7];
                }
            }
            else if (byInstructionID == 9) // bubble
            {
                MidAttackBubbleSpawn(new Vector2(afParams[0], afParams[1]), (ushort)afParams[2], (ushort)afParams[3]);
            }
            else if (byInstructionID == 10) // randomThing
            {
                MidAttackRandomThingSpawn(new Vector2(afParams[0], afParams[1]), (ushort)afParams[2]);
            }
            else if(byInstructionID == 11) // telebrigde
            {
                MidAttackBridgeSpawn((ushort)afParams[0]);
            }
            else if(byInstructionID == 12) // spawn water
            {
                // Creates an invisible water pit with the given ID at [2..3] and registers a water
                // rectangle.
                ushort iDynamicID = (ushort)afParams[0];
                int bToBeWatchered = (int)afParams[1];
                Vector2 v2PosToSpawn = new Vector2(afParams[2], afParams[3]);

                TelekineticThing xTK = (TelekineticThing)Program.game._EntityMaster_AddDynamicEnvironment(iDynamicID, DynamicEnvironmentCodex.ObjectTypes.GhostShip_CaptainBones_WaterPit, v2PosToSpawn, 0f, 1);
                xTK.xRenderComponent.fAlpha = 0f;
                xTK.xShadow.fAlpha = 0f;

                xTK.lrecHereIsWater.Add(new Rectangle(169, 365, 305, 49));
            }
            else if (byInstructionID == 13) // spawn bubbles in mid
            {
                // Creates an invisible big bubble at a given point and sets its spell ID start,
                // without launching any projectile.
                ushort iDynamicID = (ushort)afParams[0];
                Vector2 v2PosToSpawn = new Vector2(afParams[1], afParams[2]);
                ushort iSpellID = (ushort)afParams[3];

                TelekineticThing xTK = (TelekineticThing)Program.game._EntityMaster_AddDynamicEnvironment(iDynamicID, DynamicEnvironmentCodex.ObjectTypes.GhostShip_CaptainBones_BigBubble, v2PosToSpawn, 0f, 1);
                xTK.xRenderComponent.fAlpha = 0f;
                xTK.xShadow.fAlpha = 0f;
                xTK.iSpellIDStart = iSpellID;
            }
            else if (byInstructionID == 14) // spawn randomthings in mid
            {
                // Same as instruction 13 but for the random-thing platform, which also starts at
                // zero virtual height.
                ushort iDynamicID = (ushort)afParams[0];
                Vector2 v2PosToSpawn = new Vector2(afParams[1], afParams[2]);
                ushort iSpellID = (ushort)afParams[3];

                TelekineticThing xTK = (TelekineticThing)Program.game._EntityMaster_AddDynamicEnvironment(iDynamicID, DynamicEnvironmentCodex.ObjectTypes.GhostShip_CaptainBones_RandomThingPlatform, v2PosToSpawn, 0f, 1);
                xTK.xRenderComponent.fAlpha = 0f;
                xTK.xShadow.fAlpha = 0f;
                xTK.xRenderComponent.fVirtualHeight = 0;
                xTK.iSpellIDStart = iSpellID;
            }
            else if(byInstructionID == 15)
            {
                // Queues 20 summon points along y = 88, from x = 175 up to x = 479 in steps of 16.
                // Kill clears this list.
                for (int i = 0; i < 20; i++)
                {
                    lv2GhostSummonsRemaining.Add(new Vector2(175 + i * 16, 88));
                }
                iGhostSummonHelpCountdown = 90;
                iGhostSkullSpellID = (ushort)afParams[0];
            }
            else if(byInstructionID == 16) // update dash attack target if late
            {
                // Corrects the dash end point when the update arrives late, and records the
                // client's frame delay.
                v2DashAttackEndTarget = new Vector2(afParams[0], afParams[1]);

                iClientDelayToCover = CAS.ClientDelayInFrames;
            }
            else if(byInstructionID == 17)
            {
                byte byTargetedPlayer = (byte)afParams[0];
                PlayerView xPV = Program.game._Player_GetPlayerViewByNumber(byTargetedPlayer, true);
                // An unknown player number falls back to the local player, so the lock-on is never
                // null here.
                if (xPV == null)
                {
                    xPV = CAS.LocalPlayer;
                }
                xPlayerLockedOnto = xPV.xEntity;
            }
            else if (byInstructionID == 18)
            {
                v2TargetOst = new Vector2(afParams[0], afParams[1]);
            }
            else if (byInstructionID == 19) // head is gone
            {
                // Mirrors the host's head-loss branch in OnHitByAttack, step for step, apart from
                // sending the instruction on.
                enCurrentAction = Action.LosingHead_GoingMid;
                iNextActionIn = 120;
                lenImmediateActionQueue.Clear();
                iCounter = 0;

                if (cueChargeLoop != null)
                {
                    cueChargeLoop.Stop();
                    cueChargeLoop = null;
                }

                SwitchAnimationInAll(203, true);
                xOwner.xBaseStats.bDamageIneffective = true;
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xOwner.xBaseStats.bUntargetable = true;

                if (xChannelEffect != null)
                {
                    xChannelEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
                    xChannelEffect = null;
                }
            }
            else if (byInstructionID == 20) // direct spell cast
            {
                // Takes the same seed as instruction 6 but switches no animation. It goes straight
                // to OnAnimationCallback with a CallBackAnimation event that carries 1.
                iSpellChosen = (int)afParams[0];
                if (iSpellChosen == 1)
                {
                    int iSeed = (int)afParams[1];
                    randGhostSkullParty = new Random(iSeed);

                    iTopSkullsInRealWorld = 0;
                    iBotSkullsInRealWorld = 0;
                }

                OnAnimationCallback(new AnimationInstruction(null, new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, new float[] { 1f })));
            }
            else if(byInstructionID == 21) // attach skull to head
            {
                // Instruction 21: [0..1] head position on the host, [2..3] skull direction.
                Vector2 v2Pos = new Vector2(afParams[0], afParams[1]);
                v2SkullBoiDir = new Vector2(afParams[2], afParams[3]);

                // The head is moved only when it is more than 4 units from the host's position, so
                // small differences do not make it jump.
                if(Vector2.Distance(xHead.xTransform.v2Pos, v2Pos) > 4f)
                {
                    xHead.xTransform.SetBoth(v2Pos);
                }
            }
        }
    }
}
