/*
 * Runs part of the boss AI: it moves from a run into the queued action, jumps to the final death
 * stage, and spawns visual effects. On a client, only a fixed set of queued actions is entered
 * locally. The host enters every queued action and, for the overhead and the three basic attacks,
 * sends a numbered client instruction with position data. CreateDebris and
 * CreateBurningGroundEffect draw all their randomness from CAS.RandomInVisual. CreateFire spawns
 * its damaging gas cloud only off the client, but draws the burning ground on every role.
 * PatternAction pairs an Action with a cooldown, and the Action enum lists every state the AI can
 * hold.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Watchers;

namespace Behaviours
{
    public partial class DalbedexBattleAI : EnemyBehaviour
    {
        public void EnterQueuedActionFromRun()
        {
            // The movement collider group is switched on before the role check, so both the client
            // path and the host path leave it active.
            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
            // On a client, any queued action outside this list is not entered here at all; the
            // method returns either way.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                if (enQueuedAction == Action.WeaponThrow_WeaponThrown_GoingForCallback
                    || enQueuedAction == Action.WeaponThrow_WeaponThrown_GoingForPickup
                    || enQueuedAction == Action.GameOverSequence
                    || enQueuedAction == Action.DeadSmash
                    || enQueuedAction == Action.SmashBall_SideFiesta
                    || enQueuedAction == Action.SmashBall_Electric_A
                    || enQueuedAction == Action.Whirlslash_Pattern)
                {
                    // The client enters through EnterQueued, while the host path below uses
                    // EnterQueuedWithDefaultParameters.
                    EnterQueued();
                }
                return;
            }

            // The branches below test enCurrentAction only after this call, so the instruction
            // they send reflects the state that entering leaves behind.
            EnterQueuedWithDefaultParameters();
            if (enCurrentAction == Action.Overhead || enCurrentAction == Action.Overhead_RegularWithCooldown)
            {
                // Instructions 11 and 12 carry the same six floats and differ only by
                // bAddCooldownToCurrentAttack. The floats are the owner position, v2RunTarget,
                // iOverheadJumpEnd and the animation direction.
                if (!bAddCooldownToCurrentAttack)
                    SendClientInstruction(11, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RunTarget.X, v2RunTarget.Y, iOverheadJumpEnd, xOwner.byAnimationDirection });
                else
                    SendClientInstruction(12, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RunTarget.X, v2RunTarget.Y, iOverheadJumpEnd, xOwner.byAnimationDirection });
            }
            else if (enCurrentAction == Action.AttackA)
            {
                // AttackA, AttackB and AttackC each send their own id (35, 36, 37) with five
                // floats: position, v2RandMoveDir and the active animation index. Any other action
                // sends nothing from here.
                SendClientInstruction(35, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y, xOwner.xRenderComponent.iActiveAnimation });
            }
            else if (enCurrentAction == Action.AttackB)
            {
                SendClientInstruction(36, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y, xOwner.xRenderComponent.iActiveAnimation });
            }
            else if (enCurrentAction == Action.AttackC)
            {
                SendClientInstruction(37, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y, xOwner.xRenderComponent.iActiveAnimation });
            }
        }

        /// <summary>
        /// Resets iCounter, switches to DeadSmashPartTwo, and places the owner at a fixed world
        /// position with SetBoth before switching to animation 15.
        /// </summary>
        public void EnterLastStageOfDeath()
        {
            iCounter = 0;
            enCurrentAction = Action.DeadSmashPartTwo;
            xOwner.xTransform.SetBoth(new Vector2(1150f, 277f));
            xOwner.xRenderComponent.SwitchAnimation(15);
        }

        /// <summary>
        /// Static and uses no instance state. Variant -1 rolls 0 to 3. Variants 0 and 1 make
        /// tumbling debris that arcs and fades, and variants 2 and 3 make spinning debris that
        /// moves along a direction.
        /// </summary>
        public static void CreateDebris(Vector2 v2Position, int iVariant = -1)
        {
            if (iVariant == -1)
                iVariant = CAS.RandomInVisual.Next(4);

            Animation xAnim;
            SortedAnimated xDebris;
            // One random direction serves both paths: it offsets the start by 3 units and, in the
            // arcing path, also sets the landing point.
            Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);

            if (iVariant == 0 || iVariant == 1)
            {
                // Variant 1 uses the small texture and frame size (12x10 with a 6,5 origin);
                // variant 0 uses the larger one (20x15 with a 10,8 origin).
                if (iVariant == 1)
                    xAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/WoodDebris/DebrisSmall"), new Vector2(6f, 5f), 4, 1, 12, 10, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
                else
                    xAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/WoodDebris/Debris"), new Vector2(10f, 8f), 4, 1, 20, 15, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);

                xDebris = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Position + v2Dir * 3f, xAnim));
                // Set on the returned effect so that the looping animation does not remove it when
                // it ends.
                xDebris.bDestroyAtEnd = false;

                // The arc runs from the effect's current position to a point 8 to 20 units along
                // v2Dir. For example, NextDouble 0.5 gives 8 + 6 = 14 units. The two integer
                // arguments are randomized in the ranges 30–44 and 40–59.
                WhateverFlyingInArcWatcher xArc = (WhateverFlyingInArcWatcher)Program.game._EntityMaster_AddWatcher(new WhateverFlyingInArcWatcher(xDebris, xDebris.xTransform.v2Pos, v2Position + v2Dir * (8f + (float)CAS.RandomInVisual.NextDouble() * 12f), 30 + CAS.RandomInVisual.Next(15), 40 + CAS.RandomInVisual.Next(20), 65535, 0.5f, 0f), true);
                xArc.fSecondLoopFraction = 0.5f;
                // A fade-out watcher is attached to the same render component and effect, with
                // arguments 12 and 200.
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xDebris.xRenderComponent, 12, 200, xDebris, 1f, 0f), false);

                // Roll 0 keeps +90 degrees, roll 1 gives -90 degrees, and roll 2 gives 180
                // degrees. The rotation is applied in 4 or 5 steps.
                int iRotationRoll = CAS.RandomInVisual.Next(3);
                float fRotation = MathHelper.PiOver2;
                if (iRotationRoll == 1)
                    fRotation = -MathHelper.PiOver2;
                else if (iRotationRoll == 2)
                    fRotation = MathHelper.Pi;
                Program.game._EntityMaster_AddWatcher(new RotateInSteps(xDebris.xRenderComponent, fRotation, 4 + CAS.RandomInVisual.Next(2), 75, true), true);
                return;
            }

            Vector2 v2Start = v2Position + v2Dir * 3f;
            if (iVariant == 2)
            {
                // Clamp-looping spin animation; its single instruction freezes the frame once
                // frame 14 is reached. Variant 3 below is the same but uses the smaller sprite.
                xAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/WoodDebris/DebrisSpin"), new Vector2(10f, 46f), 4, 16, 20, 49, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.RestartIfPlaying, true, true, new AnimationInstruction[]
                {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 14f }), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, new float[] { 0f }))
                });
            }
            else
            {
                xAnim = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/WoodDebris/DebrisSpinSmall"), new Vector2(6f, 32f), 4, 15, 12, 35, 0, 0, 16, Animation.LoopSettings.Clamp, Animation.CancelOptions.RestartIfPlaying, true, true, new AnimationInstruction[]
                {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 14f }), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, new float[] { 0f }))
                });
            }
            // Unlike variants 0 and 1, the spinning debris gets no arc, fade or rotate watchers;
            // the moving effect itself carries it along v2Dir with the given arguments.
            xDebris = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Start, xAnim, v2Dir, 180, 12, new Vector2(0.98f, 0.98f), RenderMaster.SubRenderLayer.Unregistered));
            xDebris.bDestroyAtEnd = false;
        }

        /// <summary>
        /// Uses a fixed radius of 8 and a duration of 200. The damaging cloud exists only off the
        /// client, while the ground decals are created on every role.
        /// </summary>
        public void CreateFire(Vector2 v2Pos)
        {
            float fRadius = 8f;
            int iDuration = 200;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // iDuration is passed as the spell's float parameter and is also written to
                // iDestroyAt below.
                _EnemySpells_GasCloud xFire = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_GasCloud, xOwner, v2Pos, false, new float[] { iDuration });
                xFire.DisableNetwork();
                // Zeroing both the velocity and its multiplier keeps the cloud at v2Pos.
                xFire.fVelocity = 0f;
                xFire.fVelocityMultiplier = 0f;
                // The collider radius becomes 8 and its layer mask is built from layer 1 alone.
                xFire.iDestroyAt = iDuration;
                (xFire.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = fRadius;
                (xFire.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).ibitLayers = Utility.CreateIntMask(new int[] { 1 });
                xFire.afCloudParameters = new float[] { 50f, 120f };
                // Setup runs only after every field above has been assigned.
                xFire.Setup();
            }
            // The visual area is 7 units wider than the hit radius: 8 + 7 = 15.
            CreateBurningGroundEffect(v2Pos, fRadius + 7f, iDuration);
        }

        /// <summary>
        /// Scatters burn decals on a jittered 13-unit grid and keeps only the spots inside the
        /// circle. For fRadius 15: iDiameter is 30, iCount is 900/13 = 69 and iPerRow is 30/13 = 2,
        /// so i runs over columns 0–1 and rows 0–34.
        /// </summary>
        public void CreateBurningGroundEffect(Vector2 v2Pos, float fRadius, int iExistTime)
        {
            int iSpacing = 13;
            int iDiameter = (int)(fRadius * 2f);
            int iCount = iDiameter * iDiameter / iSpacing;
            int iPerRow = iDiameter / iSpacing;
            Vector2 v2TopLeft = v2Pos - new Vector2(fRadius, fRadius);
            for (int i = 0; i < iCount; i++)
            {
                int iX = i % iPerRow;
                int iY = i / iPerRow;
                // Each cell origin is shifted back by half a cell and then jittered by 0 to 12
                // units on each axis.
                Vector2 v2Spot = v2TopLeft + new Vector2(iX, iY) * iSpacing - new Vector2(iSpacing, iSpacing) / 2f + new Vector2(CAS.RandomInVisual.Next(iSpacing), CAS.RandomInVisual.Next(iSpacing));
                // The distance test turns the square grid into a disc. Grid rows that fall past
                // the circle are simply skipped.
                if (Vector2.Distance(v2Pos, v2Spot) > fRadius)
                    continue;

                // Roll 0 keeps variant A, roll 1 gives C and roll 2 gives B.
                SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_GhostShip_MaskGroundBurnA;
                int iRoll = CAS.RandomInVisual.Next(3);
                if (iRoll == 2)
                    enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_GhostShip_MaskGroundBurnB;
                else if (iRoll == 1)
                    enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_GhostShip_MaskGroundBurnC;

                SortedAnimated xBurn = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Spot, enEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // A random start of 0 to 199 ticks keeps neighbouring decals from animating in
                // step.
                xBurn.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next(200);
                // Scales out after iExistTime, so the decals last as long as the cloud when called
                // from CreateFire.
                Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(xBurn.xRenderComponent, 15, 1f, false, iExistTime, xBurn), false);
                // The scale-in delay grows with distance: the centre starts at 0 and the rim at
                // 14. For example, a spot 7.5 from the centre with radius 15 gives a delay of 7.
                Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent(xBurn.xRenderComponent, 6, 0f, (int)(Vector2.Distance(v2Pos, v2Spot) / fRadius * 14f), ScaleInRenderComponent.DimensionToScale.Both, 1f), false);
                xBurn.xRenderComponent.fTwilight_TargetFadeOutAlpha = 1f;
                // The fade-out alpha is set before the component is registered with the twilight
                // control.
                Program.game.xEntityMaster.xTwilightControl.AddRenderComponent(xBurn.xRenderComponent);
            }
        }

        /// <summary>
        /// Pairs an action with the cooldown to apply. iCooldownLeft is not set by the constructor,
        /// so it starts at 0.
        /// </summary>
        public class PatternAction
        {
            public Action enAction;
            public int iCooldownToSet;
            public int iCooldownLeft;

            public PatternAction(Action enAction, int iCooldownToSet)
            {
                this.enAction = enAction;
                this.iCooldownToSet = iCooldownToSet;
            }
        }

        /// <summary>
        /// States held by enCurrentAction and enQueuedAction; the client branch of
        /// EnterQueuedActionFromRun matches against several of them.
        /// </summary>
        public enum Action
        {
            Chillin,
            Run,
            RunFast,
            AttackA,
            AttackB,
            AttackC,
            Overhead,
            Overhead_RunFirst_ActionOnly,
            Overhead_RegularWithCooldown,
            Overhead_RegularWithCooldown_RunFirst_ActionOnly,
            Overhead_SuperCharged,
            Overhead_SuperCharged_DoneInPlace,
            Overhead_SuperCharged_WithCooldown,
            Overhead_SuperCharged_DoneInPlace_WithCooldown,
            Overhead_SuperChargedRecovery,
            Overhead_InstaOppositeDirection,
            Overhead_InstaOppositeDirection_WithCooldown,
            Overhead_QuadrupleOppositeDirection_DONTUSE,
            Overhead_QuadrupleOppositeDirection_WithCooldown_DONTUSE,
            OverheadDuringCooldown,
            OverheadDuringCooldown_Short,
            Whirlslash,
            WhirlslashWithCooldown,
            WhirlslashCooldown,
            WhirlslashQuickSmall,
            Whirlslash_Pattern,
            Whirlslash_Pattern_RandomFromRightMid,
            Whirlslash_Pattern_RandomFromRightMidWithCooldown,
            Whirlslash_Pattern_RandomFromRightMidElectric,
            Whirlslash_Pattern_RandomFromRightMidElectricWithCooldown,
            TakingDamage,
            SpecialAttack,
            SmashBall_SideFiesta,
            SmashBall_Impromptu,
            SmashBall_Impromptu_Fire,
            SmashBall_Impromptu_WithCooldown,
            SmashBall_Cooldown,
            SmashBall_Electric_A,
            WeaponThrow_Startup,
            WeaponThrow_Execute,
            WeaponThrow_WeaponThrown_GoingForPickup,
            WeaponThrow_WeaponThrown_GoingForCallback,
            WeaponThrow_CallingBack,
            GameOverSequence,
            WaitingForBerserk,
            BerserkGO,
            DeadSmash,
            DeadSmashPartTwo
        }
    }
}
