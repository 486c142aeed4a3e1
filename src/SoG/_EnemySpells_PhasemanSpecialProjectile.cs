/*
 * Drives a projectile that flies straight, swells in over 20 frames, then slows and flashes green
 * in its last stretch. Ten frames before iDestroyAt the server queues it for recall, and Recall
 * bursts it into a ring of faster bullets. Their starting ID and parameters go to clients through
 * instruction 0, so both sides spawn matching bullets. A shielded hit with a perfect-guard bonus,
 * before phase 1, reverses it against enemies with triple damage and tells clients through
 * instruction 1. Any other hit alerts a RoguePhasemanAI owner and destroys it. Clients run extra
 * updates to catch up with the network delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_PhasemanSpecialProjectile : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        public Vector2 v2Direction = Vector2.Zero;
        private float fMaximumAllowedLocalDistance = 5;

        public int iExistTimer = 0;

        public float fVelocity = 3f;
        public int iDestroyAt = 100;


        public float fCurDir = 0;
        public int iPhase = 0; //0 normal, 1 reflect
        /// <summary>
        /// Frames still to catch up on this client, set in Init to 85% of the client delay in
        /// frames; a delay of 10 frames gives 8.
        /// </summary>
        public int iDelayToCover = 0;
        /// <summary>
        /// Guards ClientUpdate's self-call so each frame adds at most one extra Update.
        /// </summary>
        private bool bInDelayUpdate = false;

        public _EnemySpells_PhasemanSpecialProjectile()
        {
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            this.fVelocity = p_afInitFloats[0];
            this.iDestroyAt = (int)p_afInitFloats[1];
            this.v2Direction = new Vector2(p_afInitFloats[2], p_afInitFloats[3]);
            // The first three values set speed, lifetime and direction; the direction is used as
            // given.
            iDelayToCover = (int)(CAS.ClientDelayInFrames * 0.85f);
        }

        /// <summary>
        /// While iDelayToCover is above zero, each frame runs Update twice (once in the nested call
        /// and once here). A delay of 8 is therefore covered over 8 frames.
        /// </summary>
        public override void ClientUpdate()
        {
            if (iDelayToCover > 0 && !bInDelayUpdate)
            {
                bInDelayUpdate = true;
                iDelayToCover--;
                ClientUpdate();
                bInDelayUpdate = false;
            }
            Update();
        }

        /// <summary>
        /// With iDestroyAt 100, frames 1–19 scale up from 0.05 to 0.95. Frames 60–89 lose 10% of
        /// speed per frame and raise WhiteGrade from about 0.33 to 0.82. From frame 90 the scale
        /// shrinks from 1.2 to 0 at frame 100.
        /// </summary>
        public override void Update()
        {
            xTransform.v2Pos += v2Direction * fVelocity;
            xTransform.v2ServerPos = xTransform.v2Pos;
            iExistTimer += 1;

            // Phase 1 starts one frame before the end stage, so a shielded hit from then on
            // destroys the projectile instead of reflecting it.
            if (iExistTimer == iDestroyAt - 11)
            {
                iPhase = 1;
            }

            // At the end stage the server removes the hitbox and queues the recall, while clients
            // only stop the projectile and wait for the server's burst.
            if (iExistTimer == iDestroyAt - 10)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xAttackPhasePlayer.UnregisterCurrent();
                    Program.GetTheGame().xEntityMaster.lxToRecall.Add(this);
                }
                else
                {
                    fVelocity = 0;
                }
            }
            if (iExistTimer >= (iDestroyAt - 10))
            {
                float fGrade = 1.0f - (((iExistTimer - (iDestroyAt - 10)) / 10f));
                xRenderComponent.fScale = 1.2f * fGrade;
            }
            else if (iExistTimer >= iDestroyAt - 40)
            {
                fVelocity *= 0.90f;
                xRenderComponent.cColor = Color.LightGreen;
                xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 6);
                xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 1 - (iDestroyAt - iExistTimer) / 60f;
            }
            else if (iExistTimer < 20)
            {
                xRenderComponent.fScale = iExistTimer / 20f;
            }

            // Destruction is decided only off the client; clients wait for instruction 0 or 2.
            if (iExistTimer >= iDestroyAt)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    bToBeDestroyed = true;
                }
            }
        }

        public override void UpdatePosition()
        {
        }

        /// <summary>
        /// Reflection also needs the hit to be shielded and the target's perfect-guard bonus to be
        /// positive.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
            if (iPhase == 0 && xAtColData.bShielded && xBaseStats.iPerfectGuardBonus > 0)
            {
                // The shooter's own stats decide this; when it is set, base damage becomes 0 and
                // stays 0 after the tripling.
                if ((xSpellOwner as WorldActor).xBaseStats.bDisableUltimateGuardOnPerfectGuard)
                {
                    (xSpellOwner as WorldActor).xBaseStats.bUltimateGuard = false;
                    xAttackPhasePlayer.xStats.iBaseDamage = 0;
                }
                Reflect();
                xAttackPhasePlayer.xStats.sAttackHandle = "SupahPhase";
                // Switching the layers from players and neutrals to enemies turns the projectile
                // against its original side.
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xAttackPhasePlayer.xStats.iBaseDamage *= 3;
                // The guarder's owner becomes the spell owner. The position sent to clients lets
                // them snap into place before they reflect too.
                xSpellOwner = xBaseStats.xOwner;
                SendClientInstruction(1, new float[] { xTransform.v2Pos.X, xTransform.v2Pos.Y });
                if (xBaseStats.xOwner.enEntityType == IEntity.EntityType.Player &&
                    (xBaseStats.xOwner as PlayerEntity).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.MagicReflect))
                {
                    // If the guarding player has MagicReflect, the tripled damage is scaled again
                    // by a tuned modifier and truncated to an int.
                    xAttackPhasePlayer.xStats.iBaseDamage = (int)(xAttackPhasePlayer.xStats.iBaseDamage * SpellVariable.Get(SpellVariable.Handle.Equipment_WispShield_ProjectileReflectDamageModifier));
                }
            }
            else
            {
                IEntity xTrue = xSpellOwner.GetTrueOwner();
                if (xTrue.enEntityType == IEntity.EntityType.Enemy)
                {
                    if ((xTrue as Enemy).xBehaviour is Behaviours.RoguePhasemanAI)
                    {
                        ((xTrue as Enemy).xBehaviour as Behaviours.RoguePhasemanAI).BulletShieldedNotPG();
                    }
                }
                bToBeDestroyed = true;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 replays the server's burst at the sent position using the sent bullet
            // IDs; instruction 2 mirrors destruction.
            if (byInstructionID == 0)
            {
                float fVelo = afParams[0];
                float fBullets = afParams[1];
                UInt16 iStartAt = (UInt16)afParams[2];
                this.xTransform.SetBoth(new Vector2(afParams[3], afParams[4]));
                ExplodeLol(fBullets, fVelo, iStartAt);
            }
            else if (byInstructionID == 1)
            {
                this.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                Reflect();
                // Clients repeat Reflect and keep the velocity at 5, so their speed
                // matches the server's 5.
                iDestroyAt = 140;
                fVelocity = 5;
            }
            else if (byInstructionID == 2)
            {
                bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// Resets the lifetime to 140 frames, speeds up to 5 and reverses direction. The frame
        /// timer keeps counting, so a projectile reflected at frame 30 still has 110 frames to
        /// live.
        /// </summary>
        private void Reflect()
        {
            iDestroyAt = 140;
            fVelocity = 5;
            v2Direction *= -1;
        }

        /// <summary>
        /// Spaces fAmount bullets evenly around a full turn: 3 bullets are 120° apart, at 0, 2π/3
        /// and 4π/3. IDs are handed out from iStartAt one after another, so the server and clients
        /// create bullets with the same IDs. Each bullet lives 60 frames and has an acceleration of
        /// 0.95.
        /// </summary>
        private void ExplodeLol(float fAmount, float fVelo, UInt16 iStartAt)
        {
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanGreenShotExplode, RenderMaster.SubRenderLayer.Unregistered));

            Program.game.xSoundSystem.PlayCue("Phaseman_BigShotExplode", xTransform.v2Pos);

            this.bToBeDestroyed = true;
            float fAcceleration = 0.95f;
            float fAngleFilled = (MathHelper.TwoPi / fAmount);
            UInt16 iCurrentIDs = iStartAt;
            for (int i = 0; i < fAmount; i++)
            {
                Vector2 v2Dir = Utility.RadiansToVector2(fAngleFilled * i);
                _EnemySpells_PhasemanMegabullet xInst = Program.GetTheGame()._EntityMaster_AddSpellInstance(iCurrentIDs++, SpellCodex.SpellTypes._Enemy_Pheasant_BigShotMegabullet, this.xSpellOwner, this.xTransform.v2Pos + new Vector2(0, 0),
                    false, fVelo, fAcceleration, v2Dir.X, v2Dir.Y) as _EnemySpells_PhasemanMegabullet;
                xInst.bRunRegularUpdateOnClient = true;
                xInst.bSendNetworkUpdates = false;
                xInst.xSpellOwner = xSpellOwner;
                xInst.fVelocity = fVelo;
                xInst.v2Direction = v2Dir;
                xInst.iDestroyAt = 60;
                xInst.fAcceleration = fAcceleration;
                // Only non-client instances set up the hitboxes: radius 3, this projectile's
                // collider layers plus players and neutrals, and fixed damage and knockback.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    (xInst.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 3;
                    xInst.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers;
                    xInst.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                    xInst.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    xInst.xAttackPhasePlayer.xStats.fKnockBack = 20;
                    xInst.xAttackPhasePlayer.xStats.iBaseDamage = 80;
                    xInst.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
                    xInst.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
                }

                xInst.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                xInst.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        /// <summary>
        /// The bullet count is 3, or 5 when the base difficulty is above 0.
        /// </summary>
        public override void Recall()
        {
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_PhasemanGreenShotExplode, RenderMaster.SubRenderLayer.Unregistered));

            Program.game.xSoundSystem.PlayCue("Phaseman_BigShotExplode", xTransform.v2Pos);

            this.bToBeDestroyed = true;
            float fAmount = 3;
            int iDifficulty = GameSessionData.iBaseDifficulty;
            if (iDifficulty > 0)
            {
                fAmount = 5;
            }
            float fVelo = 2;
            // The start ID is read from the pool before ExplodeLol draws IDs from it and is sent
            // first, so clients build the same ID range.
            UInt16 iStartAt = ISpellInstance.iIDPool;
            SendClientInstruction(0, new float[] { fVelo, fAmount, iStartAt, xTransform.v2Pos.X, xTransform.v2Pos.Y });
            this.ExplodeLol(fAmount, fVelo, iStartAt);
        }




        /// <summary>
        /// Tells clients to destroy their copy (instruction 2) and removes the hitbox before base
        /// cleanup.
        /// </summary>
        public override void OnDestroy()
        {
            SendClientInstruction(2);
            xAttackPhasePlayer.UnregisterCurrent();
            base.OnDestroy();
        }
    }
}
