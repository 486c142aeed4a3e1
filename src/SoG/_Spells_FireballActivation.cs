/*
 * Fireball spell activation. It checks the caster's EP against a cost-modified SP cost, then
 * starts a FireballSpellCharge whose rank rises with the Fireball skill level. When the cast
 * animation reaches its callback, it spawns the fireball instance and sets its collision layers,
 * damage, knockback and rendering from the caster.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _Spells_FireballActivation : ISpellActivation
    {
        public _Spells_FireballActivation()
        {
        }

        public override ISpellActivation.PrereqConditionsMet ComparePrerequisites(PlayerView xView)
        {
            // A throwaway charge is built only to read the adjusted cost. For example, a base cost
            // of 20 with a modifier of 0.8 stores 16, truncated to int.
            SpellCharge spellCharge = new FireballSpellCharge(0, 0, 0f);
            spellCharge.AdjustBaseCosts(xView);
            this.iSPCost = (int)(spellCharge.liSPCosts[0] * spellCharge.GetCostMod(xView));
            // EP equal to the cost is enough to cast.
            if (xView.xEntity.xBaseStats.iEP < this.iSPCost)
            {
                return ISpellActivation.PrereqConditionsMet.NotEnoughMana;
            }
            return ISpellActivation.PrereqConditionsMet.Eligible;
        }

        public override void SuccessfulActivation()
        {
            byte byLevel = 1;
            int skillLevel = this.xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Fire_Fireball);
            byte byRank = 2;
            // Skill levels below 5 give rank 2, 5 to 9 give rank 3, 10 to 14 give rank 4, and 15
            // or more give rank 5. The level is always 1.
            if (skillLevel >= 15)
            {
                byRank = 5;
            }
            else if (skillLevel >= 10)
            {
                byRank = 4;
            }
            else if (skillLevel >= 5)
            {
                byRank = 3;
            }
            float fChargeMod = 1f;
            Program.GetTheGame();
            this.xOwnerView.xEntity.xCurrentSpellCharge = new FireballSpellCharge(byLevel, byRank, fChargeMod);
            this.xOwnerView.xEntity.xCurrentSpellCharge.Enter(this.xOwnerView);
        }

        public override void AnimationActivationCallback(string leString)
        {
            // Clients return here, so only the non-client side spawns and configures the fireball.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            float fVelocity = 4f;
            Vector2 v2Offset = new Vector2(0f, -8f);
            // Direction 1 gives (6,3), 2 gives (0,4), 3 gives (-6,3), and any other value keeps
            // (0,-8) as the spawn offset from the caster.
            if (this.xOwnerView.xEntity.byAnimationDirection == 1)
            {
                v2Offset = new Vector2(6f, 3f);
            }
            else if (this.xOwnerView.xEntity.byAnimationDirection == 2)
            {
                v2Offset = new Vector2(0f, 4f);
            }
            else if (this.xOwnerView.xEntity.byAnimationDirection == 3)
            {
                v2Offset = new Vector2(-6f, 3f);
            }
            _Spells_FireballInstance xFireball = (_Spells_FireballInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Fire_Fireball, this.xOwnerView.xEntity, this.xOwnerView.xEntity.xTransform.v2Pos + v2Offset, true, new float[]
            {
                fVelocity
            });
            Program.GetTheGame().xSoundSystem.PlayCue("Fireball", xFireball, false, false);
            xFireball.xSpellOwner = this.xOwnerView.xEntity;
            xFireball.fVelocity = fVelocity;
            xFireball.v2Direction = Utility.AnimationDirectionToVector2(xOwnerView.xEntity.byAnimationDirection);
            // The chained assignment gives both attack phases the caster's movement-collider layer
            // bits.
            xFireball.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = (xFireball.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = this.xOwnerView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers);
            xFireball.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xFireball.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
            {
                // With PvP enabled, the enemy phase can also hit players.
                xFireball.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
            }
            xFireball.xAttackPhaseEnemy.xStats.fKnockBack = 12f;
            // For example, a caster with iMATK 25 deals a base of 105.
            xFireball.xAttackPhaseEnemy.xStats.iBaseDamage = 80 + this.xOwnerView.xEntity.xBaseStats.iMATK;
            xFireball.xAttackPhaseEnemy.xStats.v2KnockbackDirectionOverride = xFireball.v2Direction;
            xFireball.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Fire;
            xFireball.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
            xFireball.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            // The caster's virtual height is copied so the projectile sorts at the same height.
            xFireball.xRenderComponent.fVirtualHeight = this.xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            xFireball.xRenderComponent.bReSortHeight = true;
            xFireball.xRenderComponent.SwitchAnimation(xOwnerView.xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
        }
    }
}
