/*
 * Runs one small slime enemy as a frame-counted state machine, with iCounter incremented on each
 * OnUpdate and compared against fixed thresholds to pick between idling, walking and a shockwave
 * special attack. Only the non-client side makes decisions, using CAS.RandomInLogic. It mirrors
 * each decision to clients through numbered instructions handled in InstructionsFromServer, or
 * through advanced messages read in OnAdvancedNetworkMessage. The special attack reserves a block
 * of spell IDs from the shared ISpellInstance.iIDPool and sends the first one to clients, so both
 * sides create shockwaves with matching IDs when animation callback 5 fires. Death goes through
 * Kill, and removal of an elite also spawns fire bombs on the non-client side.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Lidgren.Network;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace Behaviours
{
    /// <summary>
    /// Each instance drives one Enemy through xOwner; ISpellInstance.iIDPool is the only state here
    /// shared across instances, and this class advances it.
    /// </summary>
    public class SmallShadowSlimeAI : EnemyBehaviour
    {
        /// <summary>
        /// The class's own transitions enter only Chillin, Walkin and SpecialAttack; NormalAttack
        /// is only checked when hit.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            SpecialAttack,
        }

        #region Fields

        /// <summary>
        /// Frames since the current action started. Setting it negative adds delay: after a special
        /// attack it is set to -60, so 140 updates pass before Chillin's threshold of 80.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Set once by Kill; it makes Kill run only once and stops OnUpdate right after the counter
        /// step.
        /// </summary>
        private bool bGonnaDie;

        /// <summary>
        /// Search radius for FindTarget; a lock is dropped beyond twice this. It is raised to 1000
        /// in RogueLike or by MakeAgressive, and to at least 500 after a hit.
        /// </summary>
        public float fAggroDistance = 200;

        private int iCurrentSpeed;
        /// <summary>
        /// First of the spell IDs reserved for the current special attack; SpawnShockwaves
        /// post-increments it once per shockwave.
        /// </summary>
        private ushort iShockwaveSpellID;
        /// <summary>
        /// Set on clients by instruction 5; until then callback 5 spawns nothing on a client.
        /// </summary>
        private bool bHasReceivedSpellID;

        /// <summary>
        /// Unit step direction for Walkin. The server picks it at random and copies it to clients
        /// with instruction 6; a shielded hit sets it to point away from the player.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Looping sound started by animation callback 3 and stopped by callback 4 or
        /// OnDestruction.
        /// </summary>
        private SoundSystem.CueWrapper cueSawLoop;     

        public Action enCurrentAction;

        public float fTrueMoveSpeed;

        /// <summary>
        /// "Wait" pauses OnUpdate while iCounter is negative; ChangeAction clears it and message
        /// type 1 can set it.
        /// </summary>
        public string sSubAction = "";

        /// <summary>
        /// Counts Chillin decisions without a special attack; the higher it is, the likelier the
        /// next one (worked at the check in OnUpdate).
        /// </summary>
        public int iCyclesWithoutSpecialAttack = 0;

        /// <summary>
        /// Attack phase released on destruction, on removal, and when a NormalAttack is
        /// interrupted.
        /// </summary>
        public AttackPhase xAP;
        #endregion

        #region Constructors

        public SmallShadowSlimeAI(Enemy xEnemy)
        {
            xOwner = xEnemy;

            // Roguelike mode starts with the wide radius that MakeAgressive also sets.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000f;
            }
        }

        #endregion

        #region Methods 

        /// <summary>
        /// Animation sync starts off; the end of a special attack turns it on, and instruction 5
        /// turns it off again on clients.
        /// </summary>
        public override void OnCreation()
        {
            fTrueMoveSpeed = xOwner.xBaseStats.fBaseMoveSpeed;
            xOwner.bSyncAnimationWithServer = false;
        }

        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        /// <summary>
        /// Only the non-client side handles death: it runs Kill, then sends instruction 0 so
        /// clients run Kill as well.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2 = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);

                float fMod = xKillingAP.xStats.fDamageModifier;
                if (fMod > 1.5f)
                {
                    fMod = 1.5f;
                }
                v2 *= fMod;

                Kill();

                this.SendClientInstruction(0);
            }
        }

        /// <summary>
        /// Stopping the loop here keeps its sound from outliving the enemy.
        /// </summary>
        public override void OnDestruction(AttackPhase xKillingAP)
        {
            if (xAP != null)
            {
                xAP.UnregisterCurrent();
            }

            if (cueSawLoop != null && cueSawLoop.IsPlaying)
            {
                cueSawLoop.Stop();
            }

            cueSawLoop = null;
        }

        /// <summary>
        /// An elite on the non-client side drops one fire bomb on itself, plus three more at random
        /// nearby spots when difficulty is above zero; each bomb takes a fresh ID from the shared
        /// pool.
        /// </summary>
        public override void OnRemoval()
        {
            if (bIsElite && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Game1 game = Program.game;
                ushort iID = ISpellInstance.iIDPool++;
                game._Spells_CreateFireBomb(null, iID, xOwner.xTransform.v2Pos, xOwner.xTransform.v2Pos, 50, xOwner.xBaseStats.iATK * 2, true);

                if (CAS.DifficultySetting > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        Vector2 v2Pos = xOwner.xTransform.v2Pos;

                        // Up to 41 random points 10 to 40 units away are tried until one is clear
                        // of static colliders within radius 5; if all collide, the last point
                        // tried is still used.
                        for (int j = 0; j <= 40; j++)
                        {
                            v2Pos = xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (10 + 30 * (float)CAS.RandomInLogic.NextDouble());
                            if (!Program.game._CollisionMaster_CheckVsStatic(v2Pos, 5, xOwner.xCollisionComponent.ibitCurrentColliderLayer))
                            {
                                break;
                            }
                        }

                        iID = ISpellInstance.iIDPool++;
                        // The fifth argument grows by 10 per bomb (60, 70, 80), so the three bombs
                        // differ in that value.
                        game._Spells_CreateFireBomb(null, iID, xOwner.xTransform.v2Pos, v2Pos, 60 + 10 * i, xOwner.xBaseStats.iATK * 2, true);
                    }
                }
            }

            if (xAP != null)
            {
                xAP.UnregisterCurrent();
            }
        }

        /// <summary>
        /// Strips the enemy of combat colliders, ghosts its movement collider, cancels its attack
        /// phase and stops position and animation sync. It runs on the server from OnDeathOverride
        /// and on clients from instruction 0.
        /// </summary>
        public void Kill()
        {
            if (bGonnaDie)
            {
                return;
            }

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;
            // It goes at once, as OrangeSlimeAI's Kill does: nothing else removes a defeated enemy
            // whose behaviour has its own death.
            xOwner.bToBeDestroyed = true;
        }

        /// <summary>
        /// Unlike direct writes to enCurrentAction elsewhere, this also clears sSubAction.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Server only. The payload order (byte 1, action as int, sub action string, reset flag)
        /// must match the reader for type 1 in OnAdvancedNetworkMessage.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage();
                msg.Write((byte)1);
                msg.Write((int)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);

                SendMessage(msg);
            }
        }

        /// <summary>
        /// Called with the stats of whatever this enemy's attack struck; only players matter. A
        /// clean hit forces an early decision, a perfect guard stuns the slime, and a plain block
        /// turns its walking direction away from the player.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!(xBaseStats.xOwner is PlayerEntity))
            {
                return;
            }

            if (!xAtColData.bShielded)
            {          
                if (Program.game.bEffectsOn)
                {
                    IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                    // The effect is layered above the slime's own height, and it borrows the
                    // player's transform so it follows them 10 units above their position.
                    xEffect.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }

                // 280 is already past Chillin's threshold of 80, so an idle slime decides again on
                // its next update.
                this.iCounter = 280;
            }
            else
            {
                if (xBaseStats.PerfectGuardDeflectionActive)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation(12);

                    // From -40 it takes 120 updates to reach 80; instruction 2 plays the same stun
                    // on clients.
                    this.iCounter = -40;
                    this.enCurrentAction = Action.Chillin;
                    this.SendClientInstruction(2);
                }
                else
                {
                    v2RandMoveDir = Utility.Normalize((xOwner.xTransform.v2Pos - xBaseStats.xOwner.xTransform.v2Pos));
                }
            }
        }

        /// <summary>
        /// Attacks with negative breaking power change nothing, not even aggro. Any other hit
        /// interrupts a special or normal attack back to Chillin with counter 0, which is 80
        /// updates until the next decision, and tells clients with instruction 3.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            if (xAtPhase.xStats.iBreakingPower < 0)
            {
                return;
            }

            if (enCurrentAction == Action.SpecialAttack)
            {
                enCurrentAction = Action.Chillin;
                iCounter = 0;

                this.SendClientInstruction(3);
            }
            else if (enCurrentAction == Action.NormalAttack)
            {
                this.enCurrentAction = Action.Chillin;
                this.iCounter = 0;

                this.SendClientInstruction(3);

                if (xAP != null)
                {
                    xAP.UnregisterCurrent();
                    xAP = null;
                }
            }

            fAggroDistance = Math.Max(fAggroDistance, 500);
        }

        /// <summary>
        /// Sends instruction 4 so clients run the same call, then adds 10 purely visual ground-burn
        /// effects scattered up to 10 units around v2Pos. They use the visual random source, so
        /// positions differ per machine.
        /// </summary>
        public void CreateFireEffect(Vector2 v2Pos, int iExistTime)
        {
            SendClientInstruction(4, v2Pos.X, v2Pos.Y, iExistTime);

            float fDelayMod = 10;
            for (int i = 0; i < 10; i++)
            {
                SortedAnimated.SortedAnimatedEffects enType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnA;

                // Next(3) gives 0, 1 or 2, so variants A, C and B each have a one-in-three chance.
                int iRand = CAS.RandomInVisual.Next(3);
                if (iRand == 2)
                {
                    enType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnB;
                }
                else if (iRand == 1)
                {
                    enType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnC;
                }

                Vector2 v2 = v2Pos + (Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * fDelayMod);
                SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2, enType));

                Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xEffect.xRenderComponent, 8, 0, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both));
                // Each effect scales in over 8 frames and fades starting at iExistTime - 5 plus 0
                // to 19 frames, so the burns vanish out of step.
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xEffect.xRenderComponent, 15, iExistTime - 5 + CAS.RandomInVisual.Next(20), xEffect, 1, 0));

                xEffect.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight;
            }
        }

        /// <summary>
        /// Type 0 replaces the lock target and idles the slime if none is read; type 1 mirrors
        /// SendAction.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byType = msg.ReadByte();

            if (byType == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    this.ChangeAction(Action.Chillin);
                    this.iCounter = 0;
                }
            }
            else if (byType == 1)
            {
                Action enNewAction = (Action)msg.ReadInt32();
                // ChangeAction clears the sub action first, and the string read next then replaces
                // it.
                ChangeAction(enNewAction);
                sSubAction = msg.ReadString();
                bool bReset = msg.ReadBoolean();
                if (bReset)
                {
                    iCounter = 0;
                }
            }
        }

        /// <summary>
        /// Client side of the numbered instructions; each ID must match what the server sends. 0
        /// kills, 1 creates a slow slime, 2 stuns, 3 interrupts, 4 makes fire effects, 5 starts the
        /// special attack and 6 starts a walk.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill();
            }
            else if (byInstructionID == 1)
            {
                // The server sends the slime's ushort ID as a float; every ushort value fits a
                // float exactly, so the cast recovers it.
                ushort iID = (ushort)afParams[0];

                int iX = 420;

                SlowSlime xSlime = Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(iID, 
                    DynamicEnvironmentCodex.ObjectTypes.EnvSlowSlime, this.xOwner.xTransform.v2Pos) as SlowSlime;
               
                if (bIsElite)
                {
                    // Same formula as on the server: difficulty 0 gives 0.13 and difficulty 2
                    // gives 0.09; from difficulty 3 up the 0.07 floor applies.
                    xSlime.fMoveSpeedDebuff = Math.Max(0.15f - (CAS.DifficultySetting + 1) * 0.02f, 0.07f);
                }

                xSlime.iDeath = iX;
            }
            else if (byInstructionID == 2)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(12);
                this.enCurrentAction = Action.Chillin;
            }
            else if (byInstructionID == 3)
            {
                this.enCurrentAction = Action.Chillin;
            }
            else if (byInstructionID == 4)
            {
                this.CreateFireEffect(new Vector2(afParams[0], afParams[1]), (int)afParams[2]);
            }
            else if (byInstructionID == 5)
            {
                this.enCurrentAction = Action.SpecialAttack;
                this.iCounter = 0;

                xOwner.bSyncAnimationWithServer = false;

                this.iShockwaveSpellID = (ushort)afParams[0];
                this.bHasReceivedSpellID = true;
                // Snapping to the server's position makes the shockwaves start from the same point
                // on both sides.
                this.xOwner.xTransform.SetBoth(new Vector2(afParams[1], afParams[2]));

                this.xOwner.xRenderComponent.SwitchAnimation(10);
            }
            else if (byInstructionID == 6)
            {
                this.v2RandMoveDir = new Vector2(afParams[0], afParams[1]);
                this.enCurrentAction = Action.Walkin;
                this.iCounter = 0;

                this.xOwner.xRenderComponent.SwitchAnimation(1);
            }
        }

        /// <summary>
        /// Dispatches on the first alterable value of the animation event, so the animation data
        /// decides when slime drops, sound changes and shockwaves happen.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Only ShadowSlime drops a slow slime; other enemy types using this behaviour
                    // skip it.
                    if (xOwner.enType == EnemyCodex.EnemyTypes.ShadowSlime)
                    {
                        int iID = 420;

                        SlowSlime xSlime = Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.EnvSlowSlime, this.xOwner.xTransform.v2Pos) as SlowSlime;

                        if (bIsElite)
                        {
                            xSlime.fMoveSpeedDebuff = Math.Max(0.15f - (CAS.DifficultySetting + 1) * 0.02f, 0.07f);
                        }

                        xSlime.iDeath = iID;

                        // The new slime's ID goes to clients so instruction 1 creates the object
                        // under the same ID.
                        this.SendClientInstruction(1, xSlime.iID);
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                this.enCurrentAction = Action.Chillin;
                // Counter 50 leaves 30 updates before Chillin's next decision at 80.
                this.iCounter = 50;
                this.xOwner.xRenderComponent.SwitchAnimation(0);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                cueSawLoop = Program.game.xSoundSystem.PlayCue("OrangeSlimeSawLoop", this.xOwner, true);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                if (cueSawLoop != null && cueSawLoop.IsPlaying)
                {
                    cueSawLoop.Stop();
                }

                cueSawLoop = null;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                // A client without instruction 5 would create spells from an ID that is not the
                // server's reserved range.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && !bHasReceivedSpellID)
                {
                    return;
                }

                // Must equal the warning count in OnUpdate and never exceed the 8 IDs reserved
                // there.
                int iSawAmt = 4;

                if (CAS.DifficultySetting >= 3)
                {
                    iSawAmt = 8;
                }

                SpawnShockwaves(iSawAmt);

                CAS.SoundSystem.PlayCue("ShadowSlimeMini_SpikesAppear", this.xOwner.xTransform.v2Pos);
            }
        }

        /// <summary>
        /// Runs the normal update, then while iClientDelayToCover is positive one extra catch-up
        /// update per call, advancing the render component first so the animation keeps pace. With
        /// a delay of 3, the next three calls each run two updates; the flag stops the nested call
        /// from catching up again.
        /// </summary>
        public override void OnClientUpdate()
        {
            this.OnUpdate();
            if (this.iClientDelayToCover > 0 && !this.bInCatchUpUpdate)
            {
                this.bInCatchUpUpdate = true;
                this.xOwner.xRenderComponent.Update();
                this.OnUpdate();
                this.iClientDelayToCover--;
                this.bInCatchUpUpdate = false;
            }    
        }

        public override void OnUpdate()
        {
            if (!bActive)
            {
                return;
            }

            // The counter advances before the death check, so it keeps counting while dying.
            iCounter++;

            if (bGonnaDie)
            {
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

            if (enCurrentAction == Action.Chillin && iCounter >= 80)
            {
                if (xPlayerLockedOnto != null)
                {
                    // A lock beyond twice the aggro radius is dropped, and a taunt source within
                    // that range beats the closest target; an empty search keeps the existing
                    // lock.
                    if (Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos) > fAggroDistance * 2)
                    {
                        xPlayerLockedOnto = null;
                    }
                }

                float fDist;
                WorldActor xTarget = FindTarget(TargetSearchParameters.Closest, fAggroDistance, out fDist);

                if (xTauntSource != null && xTarget != xTauntSource && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance * 2)
                {
                    xTarget = xTauntSource;
                }

                if (xTarget != null)
                {
                    xPlayerLockedOnto = xTarget;
                }

                // Only the non-client side decides; clients follow through instructions 5 and 6.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // With n cycles, the roll Next(12) + 1 lies in 1 to 12 and must be below n:
                    // for n = 4, rolls 1 to 3 pass, a 3/12 chance; from n = 13 it always passes.
                    bool bCanSpecialAttack = iCyclesWithoutSpecialAttack > 1 && CAS.RandomInLogic.Next(12) + 1 < iCyclesWithoutSpecialAttack;

                    if (bCanSpecialAttack)
                    {
                        // Integer division gives -2 at difficulty 0 or 1, -1 at 2 and 0 at 4, so
                        // higher difficulty needs fewer idle cycles before the next special.
                        iCyclesWithoutSpecialAttack = -2 + (CAS.DifficultySetting) / 2;

                        enCurrentAction = Action.SpecialAttack;
                        iCounter = 0;
                        // Eight IDs are reserved whatever the shockwave count, which covers the
                        // largest count; clients receive the first ID and the position.
                        iShockwaveSpellID = ISpellInstance.iIDPool;
                        ISpellInstance.iIDPool = (ushort)(ISpellInstance.iIDPool + 8);
                        xOwner.xRenderComponent.SwitchAnimation(10);

                        SendClientInstruction(5, iShockwaveSpellID, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
                    }
                    else
                    {
                        iCyclesWithoutSpecialAttack++;

                        if (CAS.RandomInLogic.Next(2) == 0)
                        {
                            v2RandMoveDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                            enCurrentAction = Action.Walkin;
                            iCounter = 0;
                            xOwner.xRenderComponent.SwitchAnimation(1);

                            this.SendClientInstruction(6, v2RandMoveDir.X, v2RandMoveDir.Y);
                        }
                        else
                        {
                            // Idling instead: from 80 back to 50 means a new decision 30 updates
                            // later.
                            iCounter -= 30;
                        }
                    }
                }
            }

            // Warnings appear at frame 50 and the attack ends at frame 90; the shockwaves come
            // from animation callback 5, not from this counter.
            if (enCurrentAction == Action.SpecialAttack)
            {
                int iSawAmt = 4;

                if (CAS.DifficultySetting >= 3)
                {
                    iSawAmt = 8;
                }

                if (iCounter == 50)
                {
                    for (int iIdx = 0; iIdx < iSawAmt; iIdx++)
                    {
                        // Same direction table as SpawnShockwaves, so each warning lies on a
                        // shockwave's path: the four axes first, then the four diagonals.
                        Vector2 v2Direction = new Vector2(-1, 0);
                        if (iIdx == 0)
                        {
                            v2Direction = new Vector2(0, -1);
                        }
                        else if (iIdx == 1)
                        {
                            v2Direction = new Vector2(1, 0);
                        }
                        else if (iIdx == 2)
                        {
                            v2Direction = new Vector2(0, 1);
                        }
                        else if (iIdx == 3)
                        {
                            v2Direction = new Vector2(-1, 0);
                        }
                        else if (iIdx == 4)
                        {
                            v2Direction = Utility.Normalize(new Vector2(0.5f, 0.5f));
                        }
                        else if (iIdx == 5)
                        {
                            v2Direction = Utility.Normalize(new Vector2(-0.5f, 0.5f));
                        }
                        else if (iIdx == 6)
                        {
                            v2Direction = Utility.Normalize(new Vector2(0.5f, -0.5f));
                        }
                        else
                        {
                            v2Direction = Utility.Normalize(new Vector2(-0.5f, -0.5f));
                        }

                        int iRectHeight = 500;
                        int iRectWidth = 16;
                        // The 500 by 16 rectangle is centred 250 units along the direction and
                        // rotated to it; facing (1, 0) from (100, 100) gives centre (350, 100) and
                        // top-left (100, 92).
                        Vector2 v2 = xOwner.xTransform.v2Pos + ((float)iRectHeight / 2) * v2Direction;
                        Point ptCenter = new Point((int)(v2.X - iRectHeight / 2f), (int)(v2.Y - iRectWidth / 2f));
                        Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryHitboxWarningIndicatorEffectWatcher(new BoxCollider(new Rectangle(ptCenter.X, ptCenter.Y, iRectHeight, iRectWidth), Utility.Vector2ToRadiansReverse(v2Direction)), Color.Red, 0, 4f, 0.4f, 8f, 4, 0.15f, 8f, RenderMaster.SubRenderLayer.ShadowLayer), true);
                    }
                }

                // Frame 90 restores animation sync and idles with counter -60, which is 140
                // updates until the next decision.
                if (iCounter == 90)
                {
                    xOwner.bSyncAnimationWithServer = true;

                    enCurrentAction = Action.Chillin;
                    iCounter = -60;
                    xOwner.xRenderComponent.SwitchAnimation(11);
                }
            }

            if (enCurrentAction == Action.Walkin)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) 
                {
                    // The walk ends once animation 1 is no longer playing; the frame check below
                    // still runs on that update.
                    if (xOwner.xRenderComponent.GetCurrentAnimation().iID != 1)
                    {
                        enCurrentAction = Action.Chillin;
                        iCounter = 0;
                    }

                    int iCurrentFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                    // The slime moves one speed-scaled step per update only on the rendered frames
                    // from 2 to 6, as Utility.IsWithinRange counts them.
                    if (Utility.IsWithinRange(iCurrentFrame, 2, 6))
                    {
                        xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                    }
                }
            }
        }

        /// <summary>
        /// Creates iAmount linear shockwaves from the slime's position, one per direction index,
        /// each taking the next reserved ID. The server and clients both run this from callback 5
        /// with the same starting ID.
        /// </summary>
        public void SpawnShockwaves(int iAmount)
        {
            for (int iIdx = 0; iIdx < iAmount; iIdx++)
            {
                // Speed is 3, or 4 on any difficulty above zero.
                float fVelocity = 3 + (CAS.DifficultySetting > 0 ? 1 : 0);

                Vector2 v2Direction = new Vector2(-1, 0);
                if (iIdx == 0)
                {
                    v2Direction = new Vector2(0, -1);
                }
                else if (iIdx == 1)
                {
                    v2Direction = new Vector2(1, 0);
                }
                else if (iIdx == 2)
                {
                    v2Direction = new Vector2(0, 1);
                }
                else if (iIdx == 3)
                {
                    v2Direction = new Vector2(-1, 0);
                }
                else if (iIdx == 4)
                {
                    v2Direction = Utility.Normalize(new Vector2(0.5f, 0.5f));
                }
                else if (iIdx == 5)
                {
                    v2Direction = Utility.Normalize(new Vector2(-0.5f, 0.5f));
                }
                else if (iIdx == 6)
                {
                    v2Direction = Utility.Normalize(new Vector2(0.5f, -0.5f));
                }
                else
                {
                    v2Direction = Utility.Normalize(new Vector2(-0.5f, -0.5f));
                }


                // The post-increment gives consecutive IDs in index order, which matches the order
                // clients create them in.
                _EnemySpells_LinearShockwave xSaw = Program.game._EntityMaster_AddSpellInstance(
                    iShockwaveSpellID++, SpellCodex.SpellTypes._EnemySpells_LinearShockwave, this.xOwner, this.xOwner.xTransform.v2Pos, false, fVelocity, v2Direction.X, v2Direction.Y) as _EnemySpells_LinearShockwave;

                xSaw.enEffectToSpawn = SortedAnimated.SortedAnimatedEffects._EnemyEffects_SmallShadowSlime_Spike;

                xSaw.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xSaw.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                xSaw.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iBaseATK;
                xSaw.xAttackPhasePlayer.xStats.fKnockBack = 30;
                xSaw.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
                (xSaw.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius -= 2;
                xSaw.iDestroyAt = 200;
                xSaw.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Direction;
                // Blocks are crushed except a perfect guard, which ties in with the stun handled
                // in OnAttackHit.
                xSaw.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                xSaw.xAttackPhaseEnvironment.lxCurrentColliders[0].bCollideWithFlat = true;

                xSaw.v2Direction = v2Direction;
                xSaw.fVelocity = fVelocity;

                // No per-frame network updates are sent for these; each side simulates its own
                // copy from the same ID, start point and direction.
                xSaw.bSendNetworkUpdates = false;
            }
        }

        #endregion
    }
}
