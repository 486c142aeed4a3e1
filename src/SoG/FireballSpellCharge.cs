/*
 * Charges and casts the fireball spell. The constructor fills the EP costs, Enter starts the
 * charge animation and a power-ball effect on the caster, and Update raises the charge level
 * through EnterNewLevel, which changes that effect's look. Release starts the cast animation, and
 * ExecuteSpellCallback creates the projectile with damage scaled by the level reached. Host or
 * local copies drive charging and send RELEASE and ENTER_NEW_LEVEL, which remote copies replay in
 * InstructionsFromServer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Charge of the fireball spell: gains a level every 25 charge ticks while the caster has the
    /// EP for it, and on cast launches one fireball in the caster's facing, its power the charge
    /// level reached.
    /// </summary>
    public class FireballSpellCharge : SpellCharge
    {
        public FireballSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Indexed by charge level: Update checks entry n before reaching level n + 1, and the
            // cast spends entry level - 1. The trailing 0 keeps index 4 readable when the level is
            // 4.
            liSPCosts = new List<int>
            {
                SpellVariable.GetInt(SpellVariable.Handle.Spells_FireBall_EPL1),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_FireBall_EPL2),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_FireBall_EPL3),
                SpellVariable.GetInt(SpellVariable.Handle.Spells_FireBall_EPL4),
                0
            };
            enBaseSpell = SpellCodex.SpellTypes._Magic_Fire_Fireball;
            // OnConstructed runs last, after the costs, base spell and flags are set.
            this.iMaxChargeLevel = iMaxChargeLevel;
            bIsMagicSpell = true;
            OnConstructed();
        }

        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            if (iLevel >= 2 && iLevel <= 4)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    // Animations 528-531 are the caster's pose for a higher charge, one per
                    // facing.
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                // The playback position is saved and restored, so the power balls change look
                // without restarting their loop.
                float fPassedTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation((ushort)(iLevel - 1), Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fPassedTicks;
            }
            base.EnterNewLevel(iLevel, bSend);
        }

        public override void Update()
        {
            // Charging stops once casting starts, but the base update still runs first.
            base.Update();
            if (bInCast)
            {
                return;
            }
            // For example, a speed modifier of 0.8 needs a counter above 20 per level. The EP
            // check reads the cost of the level being entered, so a caster who can't pay stays at
            // the current level.
            if (iCounter > 25f * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel && bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
            {
                iChargeLevel++;
                // Resetting the counter makes each level take a full interval.
                iCounter = 0;
                EnterNewLevel(iChargeLevel, true);
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);
            if (byInstructionID == GenericSpellInstruction.RELEASE)
            {
                // The sender has already run these steps, so only remote copies replay them.
                if (!bLocalOrServer)
                {
                    Release();
                }
            }
            else if (byInstructionID == GenericSpellInstruction.ENTER_NEW_LEVEL && !bLocalOrServer)
            {
                // The new level comes as the first parameter. Passing false keeps the replay from
                // being sent again.
                EnterNewLevel((int)afParams[0], false);
            }
        }

        public override void Enter(PlayerView xOwnerView)
        {
            base.Enter(xOwnerView);
            // Animations 520-523 start charging. Their speed rises as the modifier falls: 0.8
            // gives 1.2.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - fChargeSpeedModifier));
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Fire));
            // Sharing the caster's transform makes the balls follow the caster. The extra height
            // draws them above the caster.
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
            // Listing the effect in lxAttachedEffects ties it to this charge.
            lxAttachedEffects.Add(xefPowerBalls);
        }

        public override void Release()
        {
            // bCasted stops a second release after the fireball has gone out.
            if (!bCasted)
            {
                base.Release();
                SendClientInstruction(GenericSpellInstruction.RELEASE);
                // Animations 900-903 cast, and their speed follows the caster's cast speed factor.
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(900 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, xOwnerView.xEntity.xBaseStats.fCastSPDFactor);
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Only charged casts (level 2 or higher) add the front and back flash effects, raised
            // to the caster's height.
            if (iChargeLevel >= 2)
            {
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Fire_Back)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Fire_Front)).xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        /// <summary>
        /// Only the host or a single-player game creates the fireball and spends the EP. Damage is
        /// 80 plus MATK at level 1 and grows by a quarter of that per further level.
        /// </summary>
        public override void ExecuteSpellCallback()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            PlayerEntity xCaster = xOwnerView.xEntity;
            float fVelocity = 4f;
            // The default offset is for facing Up, and also for any value outside 1-3. Right, Down
            // and Left move the spawn point toward that side of the body.
            Vector2 v2Offset = new Vector2(0f, -8f);
            if (xCaster.byAnimationDirection == 1)
            {
                v2Offset = new Vector2(6f, 3f);
            }
            else if (xCaster.byAnimationDirection == 2)
            {
                v2Offset = new Vector2(0f, 4f);
            }
            else if (xCaster.byAnimationDirection == 3)
            {
                v2Offset = new Vector2(-6f, 3f);
            }
            _Spells_FireballInstance xFireball = (_Spells_FireballInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Fire_Fireball, xCaster, xCaster.xTransform.v2Pos + v2Offset, true, fVelocity, xCaster.xRenderComponent.fVirtualHeight, iChargeLevel, 255, xCaster.byPlayerNumberOnServer);
            xFireball.xSpellOwner = xCaster;
            xFireball.iPowerLevel = iChargeLevel;
            xFireball.fVelocity = fVelocity;
            xFireball.v2Direction = Utility.AnimationDirectionToVector2(xCaster.byAnimationDirection);
            // Both attack phases take the caster's movement collision layers, so the fireball
            // moves through the same layers as its caster.
            xFireball.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xFireball.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xCaster.xCollisionComponent.xMovementCollider.ibitLayers;
            xFireball.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xFireball.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
            {
                // Other players are hit only when PvP is on.
                xFireball.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
            }
            xFireball.xAttackPhaseEnemy.xStats.fKnockBack = 12f;
            // For example, MATK 20 at level 3 gives (80 + 20) * 1.5 = 150.
            xFireball.xAttackPhaseEnemy.xStats.iBaseDamage = (int)((80 + xCaster.xBaseStats.iMATK) * (1f + 0.25f * (iChargeLevel - 1)));
            xFireball.xAttackPhaseEnemy.xStats.v2KnockbackDirectionOverride = xFireball.v2Direction;
            xFireball.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Fire;
            xFireball.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
            // The environment phase hits static scenery, and the enemy phase hits enemies and
            // dynamic objects.
            xFireball.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            xFireball.xRenderComponent.fVirtualHeight = xCaster.xRenderComponent.fVirtualHeight;
            xFireball.xRenderComponent.bReSortHeight = true;
            xFireball.xRenderComponent.SwitchAnimation(xCaster.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
            // Level 1 spends the first cost, so the spent EP matches the level that was paid for.
            xCaster.xBaseStats.RemoveEP(liSPCosts[iChargeLevel - 1]);
            bCasted = true;
        }
    }
}
