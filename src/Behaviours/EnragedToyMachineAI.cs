/*
 * Runs a toy-factory boss: it keeps a separate funnel effect pinned to the boss sprite, launches
 * enemy packages and bombs from that funnel, and handles death and network sync. The constructor
 * creates the funnel and its per-frame offsets. OnUpdate, which clients also run through
 * OnClientUpdate, moves the funnel each frame and counts down iSpawnIn, which GoPackage or
 * GoScatterBomb set. When the countdown ends it either throws scatter bombs or queues the owner
 * for recall, and Recall then spawns lenSpawnNext through CreateSpawnPackage. Death is decided
 * off-client in OnDeathOverride, which calls Kill and forwards the fling direction to clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class EnragedToyMachineAI : EnemyBehaviour
    {
        public enum Action { Chillin, Walkin, NormalAttack, TakingDamage, SpecialAttack };

        /// <summary>
        /// Frames counted while active; incremented each active update and reset to 0 by network
        /// messages.
        /// </summary>
        int iCounter = 0;
        public float fAggroDistance = 200f;


        /// <summary>
        /// Decremented once per active update; Kill sets it to 20000.
        /// </summary>
        int iNextHardUpdate = 0;

        /// <summary>
        /// Holds the fling direction after Kill; a hit while alive zeroes it.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;

        Item xTargetItem;

        /// <summary>
        /// Set only by Kill; it blocks repeated kills and makes OnUpdate stop after the spawning
        /// section.
        /// </summary>
        bool bGonnaDie = false;

        public SortedAnimated xFunnel;

        /// <summary>
        /// Keyed by the boss's animation ID, with one funnel offset per rendered frame; a list
        /// shorter than its animation's frame count would index out of range in OnUpdate.
        /// </summary>
        public Dictionary<ushort, List<Vector2>> dilv2FunnelOffsets = new Dictionary<ushort, List<Vector2>>();


        int iCurrentSpeed = 0;
        public List<EnemyCodex.EnemyTypes> lenSpawnNext = new List<EnemyCodex.EnemyTypes>();
        /// <summary>
        /// Nonzero means the next finished spawn countdown throws this many bombs instead of
        /// recalling for a package.
        /// </summary>
        public int iScatterBombBlast = 0;

        /// <summary>
        /// Frames left until the funnel delivers; 0 means nothing is pending.
        /// </summary>
        int iSpawnIn = 0;
        /// <summary>
        /// Counts updates spent on frame 5 of funnel animation 2; every second count fires one
        /// bomb.
        /// </summary>
        public int iBombShootCounter = 0;

        /// <summary>
        /// 1 sweeps bomb velocities from left to right; any other value sweeps right to left.
        /// </summary>
        public int iBombShootDirection = 1;

        public Action enCurrentAction = Action.Chillin;
        public bool bInited = false;
        public string sSubAction = "";

        public EnragedToyMachineAI(Enemy xEnemy)
        {
            xOwner = xEnemy;

            // In RogueLike mode the aggro range grows from 200 to 1000.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000f;
            }

            xFunnel = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_ToyFactoryFunnel, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            dilv2FunnelOffsets[0] = new List<Vector2>() 
            { 
                new Vector2(81, 60), 
                new Vector2(81, 59),
                new Vector2(81, 57),
                new Vector2(81, 56),
                new Vector2(81, 59),
                new Vector2(81, 62),
                new Vector2(81, 61),
                new Vector2(81, 60),
                new Vector2(81, 59),
                new Vector2(81, 57),
                new Vector2(81, 56),
                new Vector2(81, 59),
                new Vector2(81, 62),
                new Vector2(81, 61)
            };

            // Uses the animation 0 table whatever animation is active. For example, boss position
            // (100,200) with animation offset (10,20) puts the funnel at (171,240).
            xFunnel.xTransform.v2Pos = xOwner.xTransform.v2Pos - xOwner.xRenderComponent.GetCurrentAnimation().v2PositionOffset + dilv2FunnelOffsets[0][0];
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Points from the killer toward the boss, so the corpse flies away from whoever
                // landed the blow.
                Vector2 v2FlyDir = Vector2.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);


                float fMod = xKillingAP.xStats.fDamageModifier;

                // Only the top is clamped: a modifier of 2.0 becomes 1.5, turning direction (1,0)
                // into (1.5,0).
                if (fMod > 1.5f) fMod = 1.5f;

                v2FlyDir *= fMod;

                Kill(v2FlyDir);
                // Clients get instruction 2 with the same X and Y so that they can play the same
                // fling.
                SendClientInstruction(2, new float[] { v2FlyDir.X, v2FlyDir.Y });
            }        
        }

        public void Kill(Vector2 v2FlyDir)
        {
            if (!bGonnaDie)
            {
                // From here on the steps run once, because bGonnaDie is set below.
                iNextHardUpdate = 20000;

                // Only a negative X picks the Int0 death animation; zero or positive X picks
                // Int45.
                if (v2FlyDir.X < 0)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)AnimationMaster.AnimationIDs.EnemyMedDeathInt0, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)AnimationMaster.AnimationIDs.EnemyMedDeathInt45, Animation.CancelOptions.IgnoreIfPlaying);
                }

                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);


                v2RandMoveDir = v2FlyDir;

                xOwner.xAttackPhase.CancelPhase();
                // Stops following the server's animation and position so the death plays out
                // locally.
                xOwner.bSyncAnimationWithServer = false;
                xOwner.bSyncNetworkPosition = false;
                bGonnaDie = true;
                xOwner.bDefeated = true;

                // Spawns a moving death effect at the boss, in a random direction, with 120 as its
                // last argument.
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.FrostlingRogueDeathStick, Utility.RandomizeVector2Direction(CAS.RandomInVisual), 120));
            }
        }

        void ChangeAction(Action enChangeTo)
        {
            // Clears the sub-action, so a caller that needs one must set it after this call.
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        void SendAction(bool bResetCounter)
        {
            // Only the server sends. The field order (type byte 1, action int, sub-action string,
            // reset flag) must match what OnAdvancedNetworkMessage reads.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage m = CreateMessage(false);
                m.Write((byte)1);
                m.Write((int)enCurrentAction);
                m.Write(sSubAction);
                m.Write(bResetCounter);
                SendMessage(m);
            }
        }

        public override List<RenderComponent> GetAttachedRendercomponents()
        {
            // Exposes the funnel's renderer as attached to the boss.
            return new List<RenderComponent>() { xFunnel.xRenderComponent };
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {

                    IEffect xTemp = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    // Lifts the impact effect to the boss's virtual height.
                    xTemp.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

                    // Shares the attacker's transform, so the spark follows the attacker, drawn 10
                    // units higher.
                    xTemp.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xTemp.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byMessageType = msg.ReadByte();

            if (byMessageType == 0)
            {
                // Type 0 carries a lock-on target; a null target sends the boss back to Chillin
                // with a fresh counter.
                this.xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);

                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (byMessageType == 1)
            {
                Action enNewAction = (Action)msg.ReadInt32();
                // ChangeAction clears the sub-action, so the one from the message is read and
                // applied after it.
                ChangeAction(enNewAction);
                sSubAction = msg.ReadString();
                if (msg.ReadBoolean()) iCounter = 0;
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Drift is zeroed only while alive, so a hit during death keeps the fling direction.
            if(!bGonnaDie)
            v2RandMoveDir = Vector2.Zero;

            AddHitEffect(xAtColData.v2PointOfImpact);

            base.OnHitByAttack(xAtColData, xAtPhase);
        }

        public void AddHitEffect(Vector2 v2Orig)
        {
            if (!Program.GetTheGame().bEffectsOn) return;

            Random r = Program.GetTheGame().randomInVisual;

            // Throws three pieces of debris per hit.
            for (int i = 0; i < 3; i++)
            {
                // A random point in the square from -1 to 1, normalized to give a direction.
                Vector2 v2Random = new Vector2(-1 + (float)(r.NextDouble() * 2), -1 + (float)(r.NextDouble() * 2));
                v2Random = v2Random.SafeNormalized();

                SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_ToyMachineBrass;

                // Next(3) returns 0, 1 or 2, which picks brass, metal or screw with equal odds.
                int iRnd = CAS.RandomInVisual.Next(3);

                if (iRnd == 1)
                {
                    enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_ToyMachineMetal;
                }
                else if (iRnd == 2)
                {
                    enEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_ToyMachineScrew;
                }

                // One random value drives both the lifetime (60 to 85) and the animation speed
                // (0.7 to 1.3).
                float fRnd = (float)r.NextDouble();

                // Speed ranges from 0.5 to 2.5 along the random direction.
                SortedAnimated sgEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Orig, enEffect, v2Random * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f), 60 + (int)(25 * fRnd), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));

                sgEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

                (sgEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fRnd * 0.6f;
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // An animation event whose first value is 0 queues the owner for recall, which spawns
            // a package; clients skip this step.
            if (xIns.xEvent.afAlterableValues[0] == 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Program.game.xEntityMaster.lxToRecall.Add(xOwner);
            }
        }

        public override void Recall()
        {
            CreateSpawnPackage();
        }

        public void CreateSpawnPackage()
        {
            // Enemies appear 30 units above the funnel.
            Vector2 v2Spawned = xFunnel.xTransform.v2Pos + new Vector2(0, -30);

            // A boss Y of 240 with a funnel Y of 200 gives a spawn Y of 170 and an ordering of 70.
            int iOrdering = (int)xOwner.xTransform.v2Pos.Y - (int)v2Spawned.Y;

            Enemy xTemp = null;


            int iBaseSpeedMod = 3;

            if (CAS.DifficultySetting > 0) iBaseSpeedMod += 2;

            // Set around the loop so that every enemy in the package is sent with this flag on; it
            // is reset right after the loop.
            ServerHelper.SendEnemyInstantiationThroughCutscene = true;

            for (int i = 0; i < lenSpawnNext.Count; i++)
            {
                EnemyCodex.EnemyTypes enCur = lenSpawnNext[i];
                float fAirMod = 1;

                // GiftBoxRanged halves the random sideways launch (-2 to 2) and the random part of
                // the upward launch (1 plus up to 2.5).
                if (enCur == EnemyCodex.EnemyTypes.GiftBoxRanged) fAirMod = 0.5f;

                xTemp = Program.game._EntityMaster_AddEnemy_NoLoot(enCur, xOwner.xTransform.v2Pos, 1, 0, false, Enemy.SpawnEffectType.LeapOut, 1, iOrdering, 1, (-2f + (float)CAS.RandomInLogic.NextDouble() * 4) * fAirMod, 1f + (float)CAS.RandomInLogic.NextDouble() * 2.5f * fAirMod, 1);

                // In the boss refight arena each spawned enemy is also scaled.
                if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                {
                    Bagmen.BossRefightBagman.ScaleEnemy(xTemp);
                }
            }

            ServerHelper.SendEnemyInstantiationThroughCutscene = false;
        }

        public void GoPackage(params EnemyCodex.EnemyTypes[] enTypes)
        {
            // Replaces the whole package list; it is spawned 16 frames later, unless a pending
            // scatter-bomb count takes priority.
            lenSpawnNext = enTypes.ToList<EnemyCodex.EnemyTypes>();
            iSpawnIn = 16;
            xFunnel.xRenderComponent.AsAnimated().SwitchAnimation(1);
        }

        public void GoScatterBomb(int iBombs)
        {
            iScatterBombBlast = iBombs;
            iSpawnIn = 16;
            xFunnel.xRenderComponent.AsAnimated().SwitchAnimation(1);
        }

        public override void OnClientUpdate()
        {
            // Clients run the full update, so funnel tracking and bomb effects happen locally,
            // while recalls stay guarded by network role.
            OnUpdate();
        }

        public override void OnUpdate()
        {
            // The funnel is synced before the bActive check, so it follows the boss even when the
            // boss is inactive; animations with no offset table hide the funnel.
            if (dilv2FunnelOffsets.ContainsKey(xOwner.xRenderComponent.iActiveAnimation))
            {
                xFunnel.xTransform.v2Pos = xOwner.xTransform.v2Pos - xOwner.xRenderComponent.GetCurrentAnimation().v2PositionOffset + dilv2FunnelOffsets[xOwner.xRenderComponent.iActiveAnimation][xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame];
                xFunnel.xRenderComponent.fAlpha = xOwner.xRenderComponent.fAlpha;
                xFunnel.xRenderComponent.cColor = xOwner.xRenderComponent.cColor;
                xFunnel.xRenderComponent.SetEffect(xOwner.xRenderComponent.xEffectWrapper, 10);
                // Copies each float shader parameter so that the funnel shares the boss's shader
                // state.
                foreach (KeyValuePair<string, float> kvp in xOwner.xRenderComponent.dsfFloatShaderParameters)
                {
                    xFunnel.xRenderComponent.dsfFloatShaderParameters[kvp.Key] = kvp.Value;
                }
            }
            else
            {
                xFunnel.xRenderComponent.fAlpha = 0;
            }

            if (!bActive) return;

            if (!bInited)
            {
                bInited = true;
                (xOwner as SoG.Boss).EnterBattle();
            }

            iCounter++;

            iNextHardUpdate -= 1;

            #region Spawning Enemies

            if (iSpawnIn > 0)
            {
                iSpawnIn--;

                // When the countdown hits 0, bombs are thrown if any are pending; otherwise the
                // owner is queued for recall, which spawns lenSpawnNext.
                if (iSpawnIn == 0)
                {
                    if (iScatterBombBlast != 0)
                    {
                        for (int i = 0; i < iScatterBombBlast; i++)
                        {
                            Vector2 v2Pos = xFunnel.xTransform.v2Pos + new Vector2(0, -28) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f;

                            // Horizontal speed is random between -2 and 2, and the upward speed is
                            // a fixed 5.
                            Vector2 v2Vel = new Vector2(-2f + 4 * (float)CAS.RandomInVisual.NextDouble(), -5);

                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_ToyFactoryBombAway, v2Vel, 60));
                        }

                        // Cleared so that the next countdown spawns a package instead.
                        iScatterBombBlast = 0;
                    }
                    else
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            Program.game.xEntityMaster.lxToRecall.Add(xOwner);
                        }
                    }

                }
            }



            // Checked on every update, so each update spent on this frame counts once.
            if (xFunnel.xRenderComponent.AsAnimated().iActiveAnimation == 2 && xFunnel.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame == 5)
            {
                iBombShootCounter++;

                if (iBombShootCounter % 2 == 0)
                {
                    int iNo = iBombShootCounter / 2;
                    Vector2 v2Pos = xFunnel.xTransform.v2Pos + new Vector2(0, -28) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2f;

                    // Bomb iNo runs from 1 to 34, so X goes from about -1.41 to 1.5; iNo 17 gives
                    // 0.
                    Vector2 v2Vel = new Vector2(-1.5f + 3f * (iNo / (float)34), -5);

                    if (iBombShootDirection != 1) v2Vel = new Vector2(1.5f - 3f * (iNo / (float)34), -5);

                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_ToyFactoryBombAway, v2Vel, 60));

                    // The 34th bomb ends the sweep by switching the funnel to animation 3.
                    if (iNo == 34)
                    {
                        xFunnel.xRenderComponent.AsAnimated().SwitchAnimation(3);
                    }
                }
            }



            #endregion



            // A dying boss still keeps its funnel and spawns updated but skips all action logic.
            if (bGonnaDie) return;





            #region Idle Action





            else if (sSubAction == "Wait" && iCounter >= 0)
            {
                // A Wait sub-action is cleared on the next live update.
                sSubAction = "";
            }



            #endregion








        }
    }
}
