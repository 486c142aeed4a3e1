/*
 * A skeleton-wizard projectile that waits, slows down, then homes in on a target actor. When it
 * gets within 7 units it promotes that enemy to elite, keeping the same HP fraction. Non-client
 * roles cancel it when the target or owner dies and notify the owner's WizardAI. Clients run the
 * same Update through ClientUpdate and repeat MakeElite when the server sends
 * ELITE_PROJECTILE__BECOME_ELITE. The timing thresholds shrink by 5 frames per base difficulty
 * level.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_EliteProjectile : ISpellInstance
    {
        public WorldActor xTargetActor;
        float fMaximumAllowedLocalDistance = 5;
        public Vector2 v2Direction = new Vector2();
        public int iExistTimer;
        public float fCurDir;
        public float fVelocity = 3;
        /// <summary>
        /// Lifetime in frames; once iExistTimer reaches it, the projectile is destroyed even if it
        /// hasn't arrived.
        /// </summary>
        public int iDestroyAt = 1000;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // The first init float overrides the default speed of 3, so callers must pass at least
            // one.
            this.fVelocity = p_afInitFloats[0];
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == (byte)SpellEventTypes.ELITE_PROJECTILE__BECOME_ELITE)
            {
                MakeElite();
            }
        }

        public void MakeElite()
        {
            // This guard makes promotion happen once, even though the distance check and the
            // server instruction can both reach this method.
            if (this.bToBeDestroyed)
                return;

            Program.game.xSoundSystem.PlayCue("SkeletonWizard_TurnIntoElite", xTransform.v2Pos);

            this.bToBeDestroyed = true;
            // The target is expected to be an Enemy.
            Enemy e = xTargetActor as Enemy;
            e.bSuppressEliteDropBonus = true;
            int iHP = e.xBaseStats.iHP;
            // The HP fraction is read before _Enemy_MakeElite and reapplied to the new maximum,
            // floored at 1. Example: 30 of 100 HP is 0.3; with a new max of 200 the enemy gets 60.
            float fPercentageHP = e.xBaseStats.HPAsPercentage;
            Program.game._Enemy_MakeElite(e, true);
            e.xBaseStats.iHP = (int)Math.Max(1, (e.xBaseStats.iMaxHP * fPercentageHP));

            // Both effects take the target's own transform so they follow it. Virtual heights of
            // +1 and +2 draw them above the enemy, and the level-up text sits 20 above the enemy's
            // damage number offset.
            SortedAnimated sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTargetActor.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            sa.xRenderComponent.xTransform = xTargetActor.xTransform;
            sa.xRenderComponent.fVirtualHeight = e.xRenderComponent.fVirtualHeight + 1;

            sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTargetActor.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._GUIEffects_LevelupText, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            sa.xRenderComponent.xTransform = xTargetActor.xTransform;
            sa.xRenderComponent.fVirtualHeight = e.xRenderComponent.fVirtualHeight + 2;
            sa.xRenderComponent.v2OffsetRenderPos.Y = e.v2DamageNumberPosOffset.Y - 20;

            // Receivers handle this in InstructionsFromServer by calling MakeElite locally.
            SendClientInstruction((byte)SpellEventTypes.ELITE_PROJECTILE__BECOME_ELITE);
        }

        public override void ClientUpdate()
        {
            base.ClientUpdate();
            Update();
        }

        public override void Update()
        {
            // Only non-client roles decide cancellation. This assumes the owner is an Enemy whose
            // behaviour is a WizardAI.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                bool bStopTracking = false;
                if (xTargetActor != null && xTargetActor.xBaseStats.iHP <= 0)
                    bStopTracking = true;
                else if (xSpellOwner.bToBeDestroyed == true || (xSpellOwner as Enemy).xBaseStats.iHP <= 0)
                    bStopTracking = true;

                if (bStopTracking)
                {
                    ((xSpellOwner as Enemy).xBehaviour as Behaviours.WizardAI).EliteProjectileCancelled();
                    this.bToBeDestroyed = true;
                    return;
                }
            }


            this.iExistTimer++;

            // Example at difficulty 1: for frames up to 24 the projectile neither moves nor
            // steers. From 25 to 39 it loses 0.4 speed per frame while above 0.5. The cue plays at
            // frame 40, and from 41 it accelerates and homes in.
            if (iExistTimer < 30 - GameSessionData.iBaseDifficulty * 5)
            {
                // This early return also skips steering and the arrival check below.
                return;
            }
            else
            {
                if (iExistTimer < 45 - GameSessionData.iBaseDifficulty * 5 && fVelocity > 0.5f)
                {
                    fVelocity -= 0.4f;
                }
                else
                {
                    if (iExistTimer == 45 - GameSessionData.iBaseDifficulty * 5)
                    {
                        Program.game.xSoundSystem.PlayCue("Guardian_ShieldLaunchEnd", xSpellOwner, false, false);
                    }
                }

                if (iExistTimer > 45 - GameSessionData.iBaseDifficulty * 5) //Then go towards its target.
                {
                    // Speed grows 0.75 per frame while under 10, so it tops out below 10.75. A
                    // ghost-image trail is spawned every frame of this phase.
                    if (fVelocity < 10)
                    {
                        fVelocity += 0.75f;
                    }
                    Program.GetTheGame()._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent, 0.06f, 0.5f, 0));
                }

                this.xTransform.v2Pos += this.v2Direction * fVelocity;
                // The server position is kept equal to the local one after each move.
                xTransform.v2ServerPos = xTransform.v2Pos;
            }

            float fTrackSpeedFactor = 0.05f * GameSessionData.iBaseDifficulty;
            // The blend weight is 0.5 * fAngleToTurn. At frame 60 the weight is 0.025; at frame 45
            // it is 0.
            float fAngleToTurn = 0.2f * ((float)(iExistTimer - 60) / 60) + 0.05f;

            Vector2 v2DirToTarget = Vector2.Normalize(this.xTargetActor.xTransform.v2Pos - this.xTransform.v2Pos);
            this.v2Direction = Vector2.Lerp(this.v2Direction, v2DirToTarget, 0.5f * fAngleToTurn);

            // This check uses a fixed 45 with no difficulty term. Past it, the direction snaps
            // straight at the target and the blend above no longer matters.
            if (iExistTimer > 45)
                this.v2Direction = v2DirToTarget;



            // No role check applies here, so every role may trigger promotion on arrival.
            if (Vector2.Distance(this.xTransform.v2Pos, this.xTargetActor.xTransform.v2Pos) < 7)
                MakeElite();


            if (iExistTimer >= this.iDestroyAt)
            {
                this.bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
            // Only clients call DoPush(1) on the transform.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                this.xTransform.DoPush(1);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Any attack hit ends the projectile without promoting anyone.
            this.bToBeDestroyed = true;
        }

        public override void OnDestroy()
        {
            this.bToBeDestroyed = true;
            base.OnDestroy();
        }
    }
}
