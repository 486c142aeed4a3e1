/*
 * Runs a chicken enemy that wanders, plays idle animations, flees from whatever hit it, clucks on
 * random timers and can be set to explode. The server drives movement and fleeing in OnUpdate and
 * OnAnimationCallback. It sends ChickenMessages bytes that InstructionsFromServer replays on
 * clients as speed changes, feather bursts, the explosion or quest credit. OnHitByAttack records
 * the entity to flee from, and a later animation callback starts the flee. A quest variant credits
 * the save-chicken objective once when it enters a fixed rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class ChickenAI : EnemyBehaviour
    {
        /// <summary>
        /// Tick counter for clucks, advanced by both update methods. OnClientUpdate resets it after
        /// each cluck, while OnUpdate schedules the next cluck relative to it.
        /// </summary>
        int iCounter;
        /// <summary>
        /// Ticks until the next idle decision. While the chicken is scared it also times the flee,
        /// which ends when it counts down to exactly 0.
        /// </summary>
        int iNextHardUpdate;
        bool bInited;

        Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Ticks until Explode on non-client roles; 0 means no countdown is running.
        /// </summary>
        public int iExplodeIn;
        public int iExplodeDamage;

        bool bScared = false;

        /// <summary>
        /// Entity to flee from, taken from the true owner of the last attack that hit.
        /// </summary>
        SoG.IEntity xWhatHitMe = null;

        /// <summary>
        /// Prevents random walking; the first hit clears it.
        /// </summary>
        public bool bStayPut = false;
        public bool bPlayClucks = true;
        public bool bIsQuestChickenWest = false;

        /// <summary>
        /// Byte values sent to clients; SaveChicken sits apart at 100.
        /// </summary>
        enum ChickenMessages : byte
        {
            Scared = 0,
            CalmDown = 1,
            Hit = 2,
            Boom = 3,

            SaveChicken = 100,
        }

        public ChickenAI(SoG.Enemy xEnemy)
        {
            xOwner = xEnemy;
            bRunClientUpdate = true;

            // The first client cluck comes 30–129 ticks after creation. This replaces the field's
            // initial 40, because initializers run before the constructor body.
            iNextSound = 30 + SoG.Program.GetTheGame().randomInVisual.Next(100);
        }

        public override void OnCreation()
        {
            // Hides the regular health bar.
            xOwner.rcRegularHPRenderComponent.Unregister();
        }

        /// <summary>
        /// Called on the server when the countdown ends and on clients via Boom. It spawns a
        /// circular explosion with iExplodeDamage, plays the bomb effect, marks the chicken for
        /// destruction, removes it from world-actor tracking and NPC targets, and spawns 7 feather
        /// bursts (21 particles when effects are on).
        /// </summary>
        public void Explode()
        {
            SoG._EnemySpells_ArbitraryCircularExplosion xBoom = SoG.Program.game._Spells_CreateArbitraryCircularExplosion(xOwner.xTransform.v2Pos, 20, iExplodeDamage, 10, null, xOwner.xCollisionComponent.ibitCurrentColliderLayer, true);
            xBoom.xAttackPhasePlayer.UnregisterCurrent();
            // The explosion's player-facing phase is retargeted from the Players layer to the
            // Enemies layer, with the swap made between unregistering and re-registering the
            // phase.
            xBoom.xAttackPhasePlayer.lenLayers.Remove(SoG.Collider.ColliderLayers.Players);
            xBoom.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Enemies);
            xBoom.xAttackPhasePlayer.RegisterCurrent();

            SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xOwner.xTransform.v2Pos,
                SoG.SortedAnimated.SortedAnimatedEffects.ExplosionBombA,
                SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));

            xOwner.bToBeDestroyed = true;

            SendClientInstruction((byte)ChickenMessages.Boom);

            SoG.Program.game._Enemies_ReportWorldActorRemoval(xOwner);

            SoG.Program.game.xEntityMaster.lxNPCTargets.Remove(xOwner);

            for (int i = 0; i < 7; i++)
                AddHitEffect();
        }

        int iNextSound = 40;

        /// <summary>
        /// Client cluck timer: when the counter reaches iNextSound it plays the cue, restarts the
        /// counter at 0 and draws a new delay of 30–129 ticks.
        /// </summary>
        public override void OnClientUpdate()
        {
            iCounter++;
            if (iCounter == iNextSound)
            {
                SoG.Program.GetTheGame().xSoundSystem.PlayCue("Chicken_idle1", xOwner, true);
                iNextSound = 30 + SoG.Program.GetTheGame().randomInVisual.Next(100);
                iCounter = 0;
            }
        }

        public override void OnUpdate()
        {
            if (!bInited)
            {
                // Sets contact damage and knockback to 15 and starts animation 0 or 1.
                xOwner.xAttackPhase.xStats.iBaseDamage = 15;
                xOwner.xAttackPhase.xStats.fKnockBack = 15;
                xOwner.xRenderComponent.SwitchAnimation((byte)SoG.Program.GetTheGame().randomInLogic.Next(2), SoG.Animation.CancelOptions.RestartIfPlaying);
                bInited = true;
            }


            // Only non-client roles count down the explosion; clients explode through the Boom
            // instruction.
            if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client && iExplodeIn > 0)
            {
                iExplodeIn--;

                if (iExplodeIn == 0)
                    Explode();
            }

            if (bIsQuestChickenWest)
            {

                // Covers x 659–985 and y 419–630. Clearing the flag makes the credit happen once,
                // and clients are told to credit it too.
                Rectangle recDoor = new Rectangle(659, 419, 326, 211);
                if (recDoor.Contains(SoG.Utility.Vector2ToPoint(xOwner.xTransform.v2Pos)))
                {
                    bIsQuestChickenWest = false;

                    SoG.Program.GetTheGame().xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_SaveChicken, true);
                    SendClientInstruction((byte)ChickenMessages.SaveChicken);
                }
            }

            // Moves at 1.1 times movement speed, only while the animation allows moving.
            if (v2RandMoveDir != Vector2.Zero && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                float fSpeed = 1.1f;
                xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir * fSpeed;
            }

            iCounter++;

            // The counter is not reset here, so the next cluck is set relative to it; a counter of
            // 200 gives the next cluck at 230–329.
            if (iCounter == iNextSound)
            {
                if (bPlayClucks)
                {
                    SoG.Program.GetTheGame().xSoundSystem.PlayCue("Chicken_idle1", xOwner, true);
                }
                {

                    // Rescheduled even when clucks are muted, so the timer keeps running.
                    iNextSound = iCounter + 30 + SoG.Program.GetTheGame().randomInVisual.Next(100);
                }

            }


            iNextHardUpdate--;

            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                // While scared, the chicken turns directly away from the attacker whenever the
                // countdown is a multiple of 5, using animation 8, or 9 when heading left. When
                // the countdown reaches 0 the flee ends, speed returns to 0.5 and clients are told
                // to calm down.
                if (bScared && iNextHardUpdate % 5 == 0)
                {
                    Vector2 v2Dir = xWhatHitMe.xTransform.v2Pos - xOwner.xTransform.v2Pos;

                    v2Dir = v2Dir.SafeNormalized();
                    v2RandMoveDir = -v2Dir;

                    if (iNextHardUpdate == 0)
                    {
                        bScared = false;
                        xOwner.xBaseStats.fMovementSpeed = 0.5f;
                        SendClientInstruction((byte)ChickenMessages.CalmDown);
                    }

                    byte byNewAnim = 8;

                    if (v2RandMoveDir.X < 0)
                        byNewAnim = 9;

                    xOwner.xRenderComponent.SwitchAnimation(byNewAnim, SoG.Animation.CancelOptions.IgnoreIfPlaying);
                }
                else if (iNextHardUpdate <= 0)
                {
                    // A default of 10 ticks applies unless a branch below sets its own duration.
                    iNextHardUpdate = 10;

                    SoG.Game1 game = SoG.Program.GetTheGame();
                    Random random = SoG.Program.GetTheGame().randomInLogic;
                    Rectangle recBounds = SoG.Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

                    v2RandMoveDir = Vector2.Zero;


                    // 1 in 20 decisions, unless bStayPut is set, walk in a random direction for
                    // 32, 64 or 96 ticks with animation 2, or 3 when heading left.
                    if (random.Next(20) == 1 && !bStayPut)
                    {
                        int iTiles = 2;

                        iTiles = random.Next(3) + 1;

                        iNextHardUpdate = 32 * iTiles;
                        v2RandMoveDir = new Vector2(-1 + (float)random.NextDouble() * 2, -1 + (float)random.NextDouble() * 2);
                        v2RandMoveDir = v2RandMoveDir.SafeNormalized();

                        byte byNewAnim = 2;

                        if (v2RandMoveDir.X < 0)
                        {
                            byNewAnim = 3;
                        }

                        xOwner.xRenderComponent.SwitchAnimation(byNewAnim, SoG.Animation.CancelOptions.UseAnimationDefault);
                    }
                    else if (random.Next(16) == 1)
                    {
                        // Otherwise 1 in 16 decisions play animation 4 or 5 for 36 ticks without
                        // moving, because the heading was cleared above.
                        iNextHardUpdate = 36;


                        byte byNewAnim = 4;
                        if (random.Next(2) == 1)
                            byNewAnim = 5;

                        xOwner.xRenderComponent.SwitchAnimation(byNewAnim, SoG.Animation.CancelOptions.UseAnimationDefault);
                    }
                    else
                    {
                        // Default: stand still for 30 ticks in animation 0, or 1 when facing left.
                        iNextHardUpdate = 30;
                        v2RandMoveDir = Vector2.Zero;

                        byte byNewAnim = 0;

                        if (xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection == (byte)SoG.Utility.AnimationDirection.Left)
                            byNewAnim = 1;

                        xOwner.xRenderComponent.SwitchAnimation(byNewAnim, SoG.Animation.CancelOptions.UseAnimationDefault);

                    }
                }
            }

            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            // An event value of 1 only pushes the next cluck 60–109 ticks later and skips the flee
            // logic.
            if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                iNextSound = iCounter + 60 + SoG.Program.GetTheGame().randomInVisual.Next(50);
                return;
            }

            if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            // Other events, on non-clients, start a 160-tick flee directly away from xWhatHitMe at
            // speed 1; clients receive Scared, which sets their speed to 1.2.
            Vector2 v2Dir = xWhatHitMe.xTransform.v2Pos - xOwner.xTransform.v2Pos;

            v2Dir = v2Dir.SafeNormalized();
            v2RandMoveDir = -v2Dir;

            iNextHardUpdate = 160;

            byte byNewAnim = 8;

            if (v2RandMoveDir.X < 0)
                byNewAnim = 9;

            xOwner.xRenderComponent.SwitchAnimation(byNewAnim, SoG.Animation.CancelOptions.UseAnimationDefault);
            bScared = true;
            xOwner.xBaseStats.fMovementSpeed = 1f;
            SendClientInstruction((byte)ChickenMessages.Scared);
        }


        public void AddHitEffect()
        {
            // Spawns three feather particles 3 units above the chicken, each with a random
            // normalized direction and a speed of 0.5–2.5. A random factor from 0 to 1 gives an
            // argument of 35–60 and an animation warp of 0.7–1.3.
            if (!SoG.Program.GetTheGame().bEffectsOn)
                return;

            Random random = SoG.Program.GetTheGame().randomInVisual;

            Vector2 v2Pos = xOwner.xTransform.v2Pos + new Vector2(0, -3);

            for (int k = 0; k < 3; k++)
            {
                Vector2 v2Dir = new Vector2(-1 + (float)random.NextDouble() * 2, -1 + (float)random.NextDouble() * 2);
                v2Dir = v2Dir.SafeNormalized();

                SoG.SortedAnimated.SortedAnimatedEffects enEffect = SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_WhiteFeatherParticle;
                float fBirdiness = (float)random.NextDouble();

                SoG.SortedAnimated xSndEffect = SoG.Program.GetTheGame()._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(
                    v2Pos, enEffect, v2Dir * (0.5f + (float)SoG.Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25 * fBirdiness), 25,
                    0.9f, SoG.RenderMaster.SubRenderLayer.Unregistered));

                // Particles start at the chicken's current virtual height.
                xSndEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

                (xSndEffect.xRenderComponent as SoG.AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fBirdiness * 0.6f;
            }
        }


        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Bytes that match no ChickenMessages case are ignored.
            switch ((ChickenMessages)byInstructionID)
            {
                case ChickenMessages.Scared:
                    xOwner.xBaseStats.fMovementSpeed = 1.2f;
                    break;
                case ChickenMessages.CalmDown:
                    xOwner.xBaseStats.fMovementSpeed = 0.5f;
                    break;
                case ChickenMessages.Hit:
                    AddHitEffect();
                    break;
                case ChickenMessages.Boom:
                    Explode();
                    break;
                case ChickenMessages.SaveChicken:
                    SoG.Program.GetTheGame().xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_SaveChicken, true);
                    break;
            }
        }

        public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            AddHitEffect();
            // Flee target for the next animation callback; the first hit also releases bStayPut.
            xWhatHitMe = xAtPhase.xOwner.GetTrueOwner();

            bStayPut = false;

            // Only the server forwards the hit, so clients show the same feathers.
            if (SoG.Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction((byte)ChickenMessages.Hit);
            }
        }

        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            // Do Nothing
        }
    }
}
