/*
 * Runs a burrowing plant boss through a repeating cycle. It appears at a spot, idles while it
 * winds up one special attack, then hides, picks a new spot and attack, and reappears. The host
 * side (any role other than Client) makes these choices in OnUpdate and mirrors them to clients
 * through numbered SendClientInstruction calls, which clients replay in InstructionsFromServer.
 * Animation callbacks then toggle vulnerability, launch the stored attack in enAppearAttack and
 * finish the death. iCounter is the shared frame clock for every phase. A seeded Random and a
 * reserved ID block let host and clients build identical thorn lines.
 */
using System;




using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;
namespace Behaviours
{
    /// <summary>
    /// Behaviour attached to one boss enemy; xOwner is that enemy, whose transform, render,
    /// collision and stats the methods below drive directly.
    /// </summary>
    public class MotherPlantAI : EnemyBehaviour
    {
        /// <summary>
        /// Serves both as the current phase in enCurrentAction and as the queued special in
        /// enAppearAttack, where Appear means no attack has been chosen yet and Chillin skips the
        /// wind-up.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            TonsOfBloomosSpawnAttack,
            GreenThornAttack,
            ThornLineAttack,
            Hiding,
            Appear
        }

        Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Starts at 200. It is raised to 1000 in RogueLike mode or by MakeAgressive, and to at
        /// least 500 once the boss is hit.
        /// </summary>
        public float fAggroDistance = 200.0f;
        /// <summary>
        /// Incremented once per active OnUpdate; phase logic tests exact values, so every phase
        /// change (Kill, Appear, hiding) resets it to 0.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Set once by Kill. Afterwards OnUpdate only plays the death effects, and further Kill
        /// calls return at once.
        /// </summary>
        bool bGonnaDie = false;
        /// <summary>
        /// While this is "Wait" and iCounter is negative, OnUpdate returns early; ChangeAction
        /// clears it.
        /// </summary>
        public string sSubAction = "";

        int iCurrentSpeed;
        public Bagmen.BarnSpawnerBagman xBag;

        public Action enCurrentAction;

        /// <summary>
        /// HP fraction stored at each reappearance; falling more than 0.3 below it after the
        /// special has fired cuts the idle phase short.
        /// </summary>
        public float fHPPercentageAtLastCheck = 1.0f;
        public Action enAppearAttack;
        /// <summary>
        /// Specials are drawn from this list without replacement and it is refilled with all three
        /// when empty, so each one is used once per three cycles.
        /// </summary>
        public List<Action> lenSpecialAttacksAvailable = new List<Action>();
        /// <summary>
        /// First of a block of 200 dynamic-environment IDs reserved for one thorn line; it is
        /// incremented for each thorn created.
        /// </summary>
        public ushort iThornAttackIDStart;
        /// <summary>
        /// Seeded from a value that is also sent to clients in instruction 10, so every machine
        /// draws the same jitter sequence.
        /// </summary>
        public Random randThornAttackRand;
        /// <summary>
        /// Set by animation event 13 and cleared whenever a new special is chosen.
        /// </summary>
        public bool bDoneSpecial;

        /// <summary>
        /// Each completed hide adds 30 frames to the idle phase length.
        /// </summary>
        public int iCyclesCompleted;

        public MotherPlantAI(Enemy xEnemy)
        {
            enAppearAttack = Action.Appear;
            xOwner = xEnemy;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000.0f;
            }
        }
        #region Regular Class methods
        public override void MakeAgressive()
        {
            // Uses the same 1000 value the constructor applies in RogueLike mode.
            fAggroDistance = 1000.0f;
        }
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only the host runs the kill, then sends instruction 0 so that clients run Kill as
            // well.
            if (Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Dir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fKillStrength = xKillingAP.xStats.fDamageModifier;
                if (fKillStrength > 1.5f) { fKillStrength = 1.5f; }
                v2Dir *= fKillStrength;
                
                Kill();
                SendClientInstruction(0);
            }
        }
        /// <summary>
        /// Disables combat colliders, makes the movement colliders ghosts and cancels any attack.
        /// It stops syncing animation and position with the server, so the death animation 40 plays
        /// out locally.
        /// </summary>
        public void Kill()
        {
            if (bGonnaDie == true)
            {
                return;
            }
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;
            Program.game.xSoundSystem.PlayCue("BushBossDeath", xOwner.xTransform);
            xOwner.xRenderComponent.SwitchAnimation(40);
            // Restarts the clock so the death timeline in OnUpdate counts from 0.
            iCounter = 0;
        }
        
        private void RefillSpecials()
        {
            // Order only affects list indices; the pick in OnUpdate is random.
            lenSpecialAttacksAvailable.Add(Action.GreenThornAttack);
            lenSpecialAttacksAvailable.Add(Action.ThornLineAttack);
            lenSpecialAttacksAvailable.Add(Action.TonsOfBloomosSpawnAttack);
        }
        /// <summary>
        /// Clears the sub-action so that a leftover "Wait" cannot carry over into the new phase.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }
        /// <summary>
        /// Message layout is byte 1, int action, string sub-action, bool reset, and it must match
        /// the read order in OnAdvancedNetworkMessage.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = this.CreateMessage(false);
                msg.Write((byte)1);
                msg.Write((int)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);
                this.SendMessage(msg);
            }
        }
        

        /// <summary>
        /// Unshielded hits spawn a spark at the impact point. It is raised by the boss's virtual
        /// height, drawn 10 units up, and made to follow the transform of the stats owner passed
        /// in.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xAtColData.bShielded == false)
            {
                if (Program.game.bEffectsOn)
                {
                    IEffect xNewEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xNewEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xNewEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xNewEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Max keeps a larger existing value, such as the 1000 from RogueLike mode, instead of
            // lowering it.
            fAggroDistance = Math.Max(fAggroDistance, 500f);
        }

        /// <summary>
        /// Spawns minions in a 160 by 160 square centred on the boss. For example, 2 living players
        /// on difficulty 1 give 3+2+1 = 6 spawn attempts.
        /// </summary>
        public override void Recall()
        {
            int iAmount = 3 + CAS.NumberOfLivingPlayers + CAS.DifficultySetting;
            List<Vector2> v2List = new List<Vector2>();
            Rectangle recCenter = new Rectangle((int)xOwner.xTransform.v2Pos.X - 80, (int)xOwner.xTransform.v2Pos.Y - 80, 160, 160);
            for (int i = 0; i < iAmount; i++)
            {
                int iTry = 0;
                Vector2 v2;
                bool bBlocked = false;
                // Up to 21 random points are tried. A point is rejected if it hits static
                // collision, lies outside the home rectangle, or is within 10 units of an earlier
                // spawn.
                do
                {
                    v2 = Utility.RandomizePositionInsideRectangle(recCenter, CAS.RandomInLogic);
                    bBlocked = Program.game._CollisionMaster_CheckVsStatic(v2, 5.0f,1);
                    if (recHomeRectangle.Contains(Utility.Vector2ToPoint(v2)) == false)
                    {
                        bBlocked = true;
                    }
                    for (int k = 0; k < v2List.Count; k++)
                    {
                        if (Vector2.Distance(v2, v2List[k]) < 10.0f)
                        {
                            bBlocked = true;
                        }
                    }
                    iTry++;

                } while (iTry <= 20 && (bBlocked == true));
                // If all 21 tries fail, this spawn is skipped, so fewer than iAmount minions can
                // appear.
                if (bBlocked == false)
                {
                    v2List.Add(v2);
                    // The spawn type depends on how many tries were needed: 4, 8, 12, 16 or 20
                    // give a Halloweed, and any other count (including a first-try success, iTry
                    // 1) gives a Blomma.
                    if (iTry % 4 == 0)
                    {
                        xBag.SpawnEnemy(EnemyCodex.EnemyTypes.Halloweed, v2, 65535);
                    }
                    else
                    {
                        xBag.SpawnEnemy(EnemyCodex.EnemyTypes.Blomma, v2, 65535);
                    }
                }
            }
        }

        /// <summary>
        /// Teleports the boss, restarts its emerge animation and the frame clock, and makes it
        /// fully visible. Both the host and clients (through instruction 1) call this.
        /// </summary>
        public void Appear(Vector2 v2NewPos)
        {
            xOwner.xTransform.SetBoth(v2NewPos);
            xOwner.xRenderComponent.SwitchAnimation(0);
            enCurrentAction = Action.Appear;
            iCounter = 0;
            xOwner.xRenderComponent.fAlpha = 1.0f;
            if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                foreach (DynamicEnvironment xDyn in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                {
                    // Distances are compared after dividing Y by 0.6, which stretches vertical
                    // gaps. A crate 15 units straight below counts as 25 and is destroyed, while
                    // one 20 below counts as about 33 and survives.
                    if (xDyn is DamagingCrateArchetype && Vector2.Distance(xDyn.xTransform.v2Pos / new Vector2(1.0f, 0.6f), xOwner.xTransform.v2Pos  / new Vector2(1.0f, 0.6f)) < 30)
                    {
                        DamagingCrateArchetype dd = xDyn as DamagingCrateArchetype;
                        dd.Destroy();
                    }
                }
            }
        }
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte id = msg.ReadByte();
            // Id 0 sets the lock-on target; a null target drops the boss back to Chillin with a
            // fresh clock.
            if (id == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                    return;
                }
            }
            else if (id == 1)
            {
                Action enAction = (Action)msg.ReadInt32();
                ChangeAction(enAction);
                // Read after ChangeAction, because ChangeAction blanks sSubAction.
                sSubAction = msg.ReadString();
                bool bResetCounter = msg.ReadBoolean();
                if (bResetCounter == true)
                {
                    iCounter = 0;
                }
            }
        }
        /// <summary>
        /// Instruction ids: 0 kill, 1 appear at (x, y), 2 wind-up animation, 3 start hiding, 4 set
        /// queued attack, 5 replay a thorn spore, 10 seed a thorn line.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)//dead
            {
                Kill();
            }
            else if (byInstructionID == 1)//appear
            {
                Appear(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 2)
            {
                xOwner.xRenderComponent.SwitchAnimation(31);
                // Skips ahead by the client's known delay, capped at 12 frames, so the wind-up
                // does not visibly lag behind the host.
                xOwner.xRenderComponent.iClientSkipFrames = Math.Min(12, CAS.ClientDelayInFrames);
            }
            else if (byInstructionID == 3)
            {
                enCurrentAction = Action.Hiding;
                xOwner.xRenderComponent.SwitchAnimation(20);
                iCounter = 0;
            }
            else if (byInstructionID == 4)
            {
                // The attack arrives as a float, so it is cast to int first and then to Action.
                enAppearAttack = (Action)(int)afParams[0];
            }
            else if (byInstructionID == 5)
            {
                Vector2 v2 = new Vector2(afParams[0], afParams[1]);
                ushort iID = (ushort)afParams[2];
                ushort iDynamicID = (ushort)afParams[3];
                int iTime = (int)afParams[4];
                // The host's spell ID, dynamic ID and flight time are reused so that the client's
                // spore matches the host's.
                ShootThornSpore(v2, iID, iTime, iDynamicID);
            }
            else if (byInstructionID == 10)
            {
                // Also forces the thorn line as the queued attack, so event 12 on this client
                // builds the same line as the host.
                randThornAttackRand = new Random((int)afParams[0]);
                iThornAttackIDStart = (ushort)afParams[1];
                enAppearAttack = Action.ThornLineAttack;
                bDoneSpecial = false;
            }
        }

        /// <summary>
        /// The first alterable value of the animation event selects the action: 0 does nothing, 10
        /// and 11 toggle vulnerability, 12 launches enAppearAttack, 13 marks the special done, and
        /// 20 removes the boss after death.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                return;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 10)//become killable
            {
                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                xOwner.xBaseStats.bUntargetable = false;
                xOwner.xBaseStats.bDeathImmune = false;
                SpawnLeafParticleEffect(8);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 11)
            {
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xOwner.xBaseStats.bUntargetable = true;
                xOwner.xBaseStats.bDeathImmune = true;
                // Pending status effects are cleared while the boss is hidden and untouchable.
                xOwner.xBaseStats.deniStatusChangeDuration.Clear();
                SpawnLeafParticleEffect(4);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 12)
            {
                SpawnLeafParticleEffect(16);
                if (enAppearAttack == Action.ThornLineAttack)
                {
                    // One thorn line goes in each of four directions, starting 40 units out with
                    // the vertical part halved, plus up to 6 units of random jitter.
                    for (int i = 0; i < 4; i++)
                    {
                        Vector2 v2StartDir = Utility.AnimationDirectionToVector2(i);
                        Vector2 v2Infinite = xOwner.xTransform.v2Pos + v2StartDir * new Vector2(1.0f, 0.5f) * 40 + (float)randThornAttackRand.NextDouble() * Utility.RandomizeVector2Direction(randThornAttackRand) * 6;
                        int iID = 0;
                        Collider xTempCol = new SphereCollider(5, Vector2.Zero, new TransformComponent(v2Infinite));
                        xTempCol.ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                        // The line advances until the probe collider hits a static spell target. A
                        // thorn is only placed where nothing static lies within 7 units, but the
                        // walk continues past blocked spots.
                        while (Program.game._CollisionMaster_CheckVsStatic_SpellTarget(xTempCol) == false)
                        {
                            if (Program.game._CollisionMaster_CheckVsStatic(v2Infinite, 7.0f, xOwner.xCollisionComponent.ibitCurrentColliderLayer) == false)
                            {
                                // The flag is turned off only around this creation and restored
                                // right after, so its usual state is unchanged for other code.
                                DynamicEnvironmentCodex.bClientCreationEnabled = false;
                                DamagingCrateArchetype xThorn = Program.game._EntityMaster_AddDynamicEnvironment(iThornAttackIDStart++, DynamicEnvironmentCodex.ObjectTypes.DelayedThornAttack, v2Infinite, 0f, xOwner.xCollisionComponent.ibitCurrentColliderLayer) as DamagingCrateArchetype;
                                // Fuse length is 90 minus 10 per difficulty level, floored at 40:
                                // difficulty 3 gives 60, and difficulty 6 gives 40. The pre-delay
                                // grows by 3 per step, so thorns further out start later (step 10
                                // gives 34).
                                xThorn.SetDelay(Math.Max(40, 90 - CAS.DifficultySetting * 10));
                                xThorn.SetPreDelay(4 + iID * 3);
                                if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                                {
                                    xThorn.xAttackPhase.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                                }
                                xThorn.bRunRegularUpdateOnClient = true;
                                DynamicEnvironmentCodex.bClientCreationEnabled = true;
                            }
                            // Random draws happen on every step whether or not a thorn was placed,
                            // keeping the seeded sequence aligned across machines.
                            v2Infinite += v2StartDir * 20 + (float)randThornAttackRand.NextDouble() * Utility.RandomizeVector2Direction(randThornAttackRand) * 6;
                            xTempCol.xMountTransform.v2Pos = v2Infinite;

                            iID++;
                            // A cap of 49 steps per line across 4 lines allows at most 196 thorns,
                            // which fits inside the 200 IDs reserved for iThornAttackIDStart.
                            if (iID == 49) { break; }
                            //Update the direction
                            float fMaxAngle = 0.6f;
                            // Turns by a random angle in [-0.1, 0.1). The turn is kept only if the
                            // direction stays inside a cone around its axis (|component| beyond
                            // 0.6); otherwise the old direction is kept.
                            Vector2 v2Maybe = Utility.RotateDirectionVector(v2StartDir, -0.1f + 0.2f * (float)(randThornAttackRand.NextDouble()));
                            if (i == 0 && v2Maybe.Y < -fMaxAngle || i == 2 && v2Maybe.Y > fMaxAngle || i == 1 && v2Maybe.X > fMaxAngle || i == 3 && v2Maybe.X < -fMaxAngle) { v2StartDir = v2Maybe; }
                        }
                    }
                }
                else if (enAppearAttack == Action.TonsOfBloomosSpawnAttack)
                {
                    if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        // The host queues the boss on the entity master's recall list.
                        Program.game.xEntityMaster.lxToRecall.Add(xOwner);
                    }
                }
                else if (enAppearAttack == Action.GreenThornAttack)
                {
                    if (CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        return;
                    }

                    bool bUseSpores = true;

                    // Counts 1 plus living players plus difficulty, with one extra for spores. For
                    // example, 2 players on difficulty 1 give 5 spores.
                    int iThornCreations = 1 + CAS.NumberOfLivingPlayers + CAS.DifficultySetting;
                    
                    if(bUseSpores == true)
                        iThornCreations ++;



                    List<Vector2> v2List = new List<Vector2>();
                    for (int i = 0; i < iThornCreations; i++)
                    {
                                              
                        bool bBlocked ;
                        int iTry = 0;
                        Vector2 v2;
                        
                        // Same retry scheme as Recall: up to 21 points inside the home rectangle,
                        // rejected on static collision or within 10 units of an earlier target.
                        do
                        {
                            v2 = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);

                            bBlocked = Program.game._CollisionMaster_CheckVsStatic(v2, 5.0f,1);
                           
                            for (int k = 0; k < v2List.Count; k++)
                            {
                                if (Vector2.Distance(v2, v2List[k]) < 10.0f)
                                {
                                    bBlocked = true;
                                }
                            }
                            iTry++;

                        } while (iTry <= 20 && (bBlocked == true));

                        if (bBlocked == false)
                        {
                            v2List.Add(v2);

                            if (bUseSpores) //use spores if the flag is set
                            {
                                if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                                {
                                    Vector2 v2_target = v2;
                                    // Takes the next spell instance ID from the shared pool.
                                    ShootThornSpore(v2_target, ISpellInstance.iIDPool++);
                                }
                            }
                            else //Use regular thorn-growing method if spores are not to be used 
                            {
                                ReplicatingThorn xNewThorn = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.FutureThorn, v2) as ReplicatingThorn;
                                xNewThorn.SetReplicationInfo(3, 180 - CAS.DifficultySetting * 15);
                            }
                        }
                    }
                }
            }
            else
            {
                if (xIns.xEvent.afAlterableValues[0] == 13)
                {
                    bDoneSpecial = true;
                }
                else if(xIns.xEvent.afAlterableValues[0] == 20)
                {
                    xOwner.bToBeDestroyed = true;
                    SpawnLeafParticleEffect_Big(8);
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectJ_MotherPlant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }
            }
        }
        /// <summary>
        /// Launches a spore from the boss toward v2, then sends instruction 5 with the chosen
        /// values so clients create a matching spell.
        /// </summary>
        public void ShootThornSpore(Vector2 v2, ushort iID, int iTime = -1, ushort iDynamicID = 65535)
        {
            _EnemySpells_ReplicatingThornSpore enSpell = Program.game._EntityMaster_AddSpellInstance(iID, SpellCodex.SpellTypes._EnemySpell_BossGrowRandomThorn, xOwner, xOwner.xTransform.v2Pos, false, new float[] { v2.X, v2.Y }) as _EnemySpells_ReplicatingThornSpore;
            enSpell.v2TargetPlace = v2;
            if (iTime == -1)
            {
                // A default flight time of 140 to 184 frames is chosen with the logic random, so
                // the host picks it and clients receive it.
                iTime = 140 + CAS.RandomInLogic.Next(45);
            }
            enSpell.iTimeBeforePlant = iTime;
            enSpell.iAttackCooldown = 100;
            enSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            enSpell.iReplicatingThorn_Amount = 3;
            // Replication time is 180 minus 15 per difficulty level; difficulty 2 gives 150.
            enSpell.iReplicatingThorn_SpawnTime = 180 - CAS.DifficultySetting * 15;
            // 65535 means no ID was supplied, so a new one is taken from the pool; a client replay
            // passes the host's ID instead.
            if (iDynamicID == 65535)
            {
                enSpell.iDynamicID = DynamicEnvironment.iIDPool++;
            }
            else
            {
                enSpell.iDynamicID = iDynamicID;
            }
            enSpell.iBitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
            enSpell.iClientDelayToCover = CAS.ClientDelayInFrames;
            enSpell.v2DirSpeed = Utility.Normalize(enSpell.v2TargetPlace - enSpell.xTransform.v2Pos);
            // Speed is distance divided by flight time, so the spore lands after exactly iTime
            // frames. For example, 200 units over 160 frames moves 1.25 units per frame.
            enSpell.v2DirSpeed *= Vector2.Distance(enSpell.v2TargetPlace, enSpell.xTransform.v2Pos) / iTime;
            SendClientInstruction(5, new float[] { v2.X, v2.Y, iID,enSpell.iDynamicID, iTime });
        }

        /// <summary>
        /// Spawns large leaf particles for the death poof, using only the visual random so game
        /// logic is unaffected.
        /// </summary>
        public void SpawnLeafParticleEffect_Big(int iAmount)
        {
            for (int i = 0; i < iAmount; i++)
            {
                // The horizontal offset is -21 to 20 units with no vertical offset, so the
                // direction from the boss below points straight left or right.
                Vector2 v2 = xOwner.xTransform.v2Pos + new Vector2(-21 + CAS.RandomInVisual.Next(42), 0);
                float fHeight = -(CAS.RandomInVisual.Next(26));
                string sLeleoLight = "A";
                if (CAS.RandomInVisual.Next(2) == 0)
                {
                    sLeleoLight = "B";
                }
                // The sprite randomly uses LeafA or LeafB.
                Animation xNew = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Mama Plant/Death/Particles/Leaf" + sLeleoLight), new Vector2(12, 22), 4, 21, 23, 25, 0, 0, 30, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying,
                    true, true);
                if (CAS.RandomInVisual.Next(2) == 0)
                {
                    xNew.enSpriteEffect = SpriteEffects.FlipHorizontally;
                }
                xNew.fInnateTimeWarp = 0.85f + 0.3f * (float)CAS.RandomInVisual.NextDouble();

                Vector2 v2Dir = Utility.Normalize(v2 - xOwner.xTransform.v2Pos);
                // Each leaf drifts outward at speed 1 to 3, damped by 0.935.
                _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2, xNew, v2Dir * (1 + 2 * (float)CAS.RandomInVisual.NextDouble()), 100, 0, new Vector2(0.935f)));
                xEffect.bMoveOffsetNotPosition = true;
                xEffect.xRenderComponent.v2OffsetRenderPos.Y = fHeight;
                xEffect.xRenderComponent.fVirtualHeight = 4;
            }
        }
        /// <summary>
        /// Spawns small falling leaves around the boss, randomly spring green or green.
        /// </summary>
        public void SpawnLeafParticleEffect(int iAmount)
        {
            for (int i = 0; i < iAmount; i++)
            {
                Vector2 v2 = xOwner.xTransform.v2Pos + new Vector2(-21 + CAS.RandomInVisual.Next(42), 0);
                float fHeight = -(CAS.RandomInVisual.Next(26)) + 7;
                SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects.FallingLeaf_SpringGreen;
                if (CAS.RandomInVisual.Next(2) == 0)
                {
                    enEffect = SortedAnimated.SortedAnimatedEffects.FallingLeaf_Green;
                }
                // Velocity is the sign of the horizontal offset, with a downward part of 0 to 0.5,
                // all scaled by a random factor of up to 1.5.
                _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2, enEffect, new Vector2(Utility.Normalize(v2 - xOwner.xTransform.v2Pos).X, 0.5f * (float)CAS.RandomInVisual.NextDouble()) * 1.5f * (float)CAS.RandomInVisual.NextDouble() , 140, 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered));
                (xEffect.xRenderComponent as AnimatedRenderComponent).GetCurrentAnimation().bIsMoveCancellable = true;
                xEffect.xRenderComponent.fVirtualHeight = 2;
                xEffect.bMoveOffsetNotPosition = true;
                xEffect.xRenderComponent.v2OffsetRenderPos.Y = fHeight;
                xEffect.iSlowFallVersion = 1;
                if (CAS.RandomInVisual.Next(2) == 0)
                {
                    (xEffect.xRenderComponent as AnimatedRenderComponent).enSpriteEffect = SpriteEffects.FlipHorizontally;
                }
                (xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.85f + 0.3f * (float)CAS.RandomInVisual.NextDouble();
            }
        }
        /// <summary>
        /// Spawns one dirt particle while the boss emerges.
        /// </summary>
        public void SpawnRandomDigParticle()
        {
               
            // This initial value is always replaced by the switch below.
            SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
            switch (CAS.RandomInVisual.Next(3))
            {
                case 0: enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid;
                    break;
                case 1: enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                    break;
                default:
                    enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Big;
                    break;
            }
            Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();
            // The particle starts within 20 units of the boss, with the vertical spread squashed
            // to 0.6.
            Vector2 v2 = xOwner.xTransform.v2Pos + v2Dir * 20 * (float)CAS.RandomInVisual.NextDouble() * new Vector2(1,0.6f);
            float time = (float)CAS.RandomInVisual.NextDouble();
            // One random value sets both lifetime and animation speed: time 0 gives 35 frames at
            // warp 0.7, and time 1 gives 60 frames at warp 1.3.
            SortedAnimated thing = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2, enEffect, v2Dir  * (1 + (float)Program.GetTheGame().randomInVisual.NextDouble() * 3), 35 + (int)(25 * time), 10, 0.93f, RenderMaster.SubRenderLayer.Unregistered));
            thing.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            (thing.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + time * 0.6f;
        }
       

        public override void OnClientUpdate()
        {
            //If we're a client, and the known delay suggests that we should wait a few frames before making judgements, then do so, but on the client only!
            OnUpdate();
            // bInCatchUpUpdate guards against re-entry, so the catch-up pass runs a single extra update per
            // frame and uses up iClientDelayToCover one frame at a time.
            if (iClientDelayToCover > 0 && bInCatchUpUpdate == false)
            {
                bInCatchUpUpdate = true;
                // The animation also advances one extra frame, so visuals keep pace with the extra
                // logic frame.
                xOwner.xRenderComponent.Update();
                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }
        
        /// <summary>
        /// Advances the frame clock and runs the current phase. Only the Appear phase and the death
        /// timeline run on clients; Chillin and hiding decisions are made by the host.
        /// </summary>
        public override void OnUpdate()
        {
            if(bActive == false)
                return;



            iCounter++;

            
            if (bGonnaDie == true)
            {
                if (iCounter == 30)
                {
                    Program.game.xSoundSystem.StopSong(120);
                }
                // Explosions fire every 20 frames before frame 120 (20, 40, ... 100), then every 7
                // frames (126, 133, ...) until the boss is removed by event 20.
                if (iCounter < 120 && iCounter % 20 == 0 || iCounter >= 120 && iCounter % 7 == 0)
                {
                    Vector2 v2 = xOwner.xTransform.v2Pos + xOwner.xEnemyDescription.RandomPositionOnSize(CAS.RandomInVisual);
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(v2, SortedAnimated.SortedAnimatedEffects.ExplosionGreen, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
                    SpawnLeafParticleEffect(6);
                }
                return;
            }

            if (sSubAction == "Wait")
            {
                if (iCounter < 0)
                {
                    return;
                }
                else
                {
                    sSubAction = "";
                }
            }

            if (enCurrentAction == Action.Chillin)
            {
                if (CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }
                #region Chillin
                // On the first appearance no attack has been drawn yet, so a thorn line is forced.
                // A seed and 200 IDs are reserved for it and sent to clients.
                if (iCounter == 15 && enAppearAttack == Action.Appear)
                {
                    enAppearAttack = Action.ThornLineAttack;
                    int iRand = CAS.RandomInLogic.Next(1000);
                    randThornAttackRand = new Random(iRand);
                    iThornAttackIDStart = DynamicEnvironment.iIDPool;
                    DynamicEnvironment.iIDPool += 200;
                    SendClientInstruction(10, iRand,iThornAttackIDStart);
                }
                // The wind-up starts at frame 60, using the spore sound only for the green thorn
                // attack.
                if (iCounter == 60 && enAppearAttack != Action.Chillin)
                {
                    SendClientInstruction(2);
                    xOwner.xRenderComponent.SwitchAnimation(31);
                    if (enAppearAttack == Action.GreenThornAttack)
                    {
                        Program.game.xSoundSystem.PlayCue("BushBossAttack_Spores", xOwner.xTransform);
                    }
                    else
                    {
                        Program.game.xSoundSystem.PlayCue("BushBossAttack", xOwner.xTransform);
                    }
                }
                
                // Idle length is 400 + 30 per completed cycle + 180 times the HP fraction. For
                // example, 2 cycles at 50% HP give 400 + 60 + 90 = 550 frames.
                int iNeededCounter = 400 + iCyclesCompleted * 30 + (int)(xOwner.xBaseStats.HPAsPercentage * 180);
                // After the special has fired, losing more than 30% HP since the last reappearance
                // makes the boss hide immediately.
                if (bDoneSpecial == true && xOwner.xBaseStats.HPAsPercentage < fHPPercentageAtLastCheck - 0.3f)
                {
                    iCounter = iNeededCounter;
                }
                if (iCounter == iNeededCounter)
                {
                    SendClientInstruction(3);
                    enCurrentAction = Action.Hiding;
                    xOwner.xRenderComponent.SwitchAnimation(20);
                    iCounter = 0;
                }
                #endregion
            }
            else if (enCurrentAction == Action.Appear)
            {
                // Emerging lasts 40 frames: dirt every third frame and the sound at frame 8, then
                // the idle animation 2 begins.
                if (iCounter % 3 == 0)
                {
                    SpawnRandomDigParticle();
                }
                if (iCounter == 8)
                {
                    Program.game.xSoundSystem.PlayCue("BushBossAppear", xOwner.xTransform);
                }
                if (iCounter == 40)
                {
                    iCounter = 0;
                    enCurrentAction = Action.Chillin;
                    xOwner.xRenderComponent.SwitchAnimation(2);
                }
            }
            else if (enCurrentAction == Action.Hiding)
            {
                if (CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }
                // After 130 frames hidden, the host picks a new spot and attack.
                if (iCounter == 130)
                {
                    iCyclesCompleted++;

                    fHPPercentageAtLastCheck = xOwner.xBaseStats.HPAsPercentage;

                    Vector2 v2Check;
                    Collider xLocCol;
                    // Retries with no limit until a 10-radius collider clears every static
                    // outline.
                    do
                    {
                        v2Check = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);
                        xLocCol = new SphereCollider(10, v2Check, 0, xOwner);
                        xLocCol.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
                    } while (Program.game._CollisionMaster_CheckVsStatic_SpellTarget(xLocCol) == true);

                    // The spot is pulled 20 units toward the centre of the home rectangle.
                    v2Check += Utility.Normalize(Utility.PointToVector2( recHomeRectangle.Center) - v2Check) *20;
                    
                    Appear(v2Check);
                    // Clients receive the same position through instruction 1.
                    SendClientInstruction(1, v2Check.X, v2Check.Y);


                    if (lenSpecialAttacksAvailable.Count == 0)
                    {
                        RefillSpecials();
                    }
                    int iRandom = CAS.RandomInLogic.Next(lenSpecialAttacksAvailable.Count);
                    Action enAction = lenSpecialAttacksAvailable[iRandom];
                    lenSpecialAttacksAvailable.RemoveAt(iRandom);
                    enAppearAttack = enAction;
                    bDoneSpecial = false;
                    // Instruction 10 must go before 4. It reseeds the thorn Random and sets the
                    // queued attack, which instruction 4 then confirms.
                    if (enAppearAttack == Action.ThornLineAttack)
                    {
                        iThornAttackIDStart = DynamicEnvironment.iIDPool;
                        DynamicEnvironment.iIDPool += 200;
                        int iRand = CAS.RandomInLogic.Next(1000);
                        randThornAttackRand = new Random(iRand);
                        SendClientInstruction(10, iRand, iThornAttackIDStart);
                    }
                    SendClientInstruction(4, (int)enAppearAttack);
                }
            }
        }
        #endregion
    }
}
