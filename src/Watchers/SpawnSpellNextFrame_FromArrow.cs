/*
 * Spawns one spell instance on its first Update, configures it from the player's stats, then sets
 * bToBeDestroyed. If a spell with iSpellIDToUse is already active, it stops without spawning, so
 * the ID guards against a duplicate. Ice Nova gets freeze and chill effects, nova and frost path
 * visuals and a sound cue. Meteor gets separate enemy and environment attack phases, and Spirit
 * Slash a fixed slash count and range. Other types spawn nothing. All three handled branches read
 * xPlayer, so it must be set even though it defaults to null.
 */
using System;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;

namespace Watchers
{
    public class SpawnSpellNextFrame_FromArrow : Watcher
    {
        public ushort iSpellIDToUse;

        // Carrier data
        public IEntity xSpellOwner;
        public PlayerView xPlayer;
        public SpellCodex.SpellTypes enSpellType;
        public Vector2 v2Position;

        public _Spells_ArrowInstance xArrow;

        public SpawnSpellNextFrame_FromArrow(SpellCodex.SpellTypes enSpellType, Vector2 v2Position, IEntity xSpellOwner, _Spells_ArrowInstance xArrow, PlayerView xPlayer = null, ushort iSpellIDToUse = 0)
        {
            this.enSpellType = enSpellType;
            this.v2Position = v2Position;
            this.xSpellOwner = xSpellOwner;
            this.xPlayer = xPlayer;
            this.xArrow = xArrow;

            // 0 draws a fresh ID from ISpellInstance.iIDPool and advances the pool, so 0 can't be
            // requested as an explicit ID.
            if (iSpellIDToUse == 0) this.iSpellIDToUse = ISpellInstance.iIDPool++; else this.iSpellIDToUse = iSpellIDToUse;
        }

        public override void Update()
        {
            if (Program.game.xEntityMaster.dixActiveSpellInstances.ContainsKey(this.iSpellIDToUse))
            {
                this.bToBeDestroyed = true; return;
            }

            if (this.enSpellType == SpellCodex.SpellTypes._Magic_Ice_IceNova)
            {
                // Both are fixed at 1, so the iChargeLevel < 4 and < 3 branches below always run.
                int iChargeLevel = 1;
                int iTalentPointsTransferred = 1;

                float fCSPDFactor = this.xPlayer.xEntity.xBaseStats.fCastSPDFactor;

                // A quarter of iHybridATK50, truncated: 103 gives 25.
                int iAttack = (int)(this.xPlayer.xEntity.xBaseStats.iHybridATK50 * 0.25f);

                // Placed three units below the arrow's position, with player number, charge level,
                // cast speed and 255 passed in the array.
                _Spells_IceNovaInstance sIN = (_Spells_IceNovaInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(iSpellIDToUse, SpellCodex.SpellTypes._Magic_Ice_IceNova, this.xPlayer.xEntity, v2Position + new Vector2(0f, 3f), true, new float[] { xPlayer.xEntity.byPlayerNumberOnServer, iChargeLevel,
                        this.xPlayer.xEntity.xBaseStats.fCastSPDFactor, 255});
                sIN.xSpellOwner = this.xPlayer.xEntity;

                sIN.fCSPDFactor = fCSPDFactor;
                // The enemy phase's first collider takes the caster's movement collider layers.
                sIN.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = this.xPlayer.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;
                sIN.xAttackPhaseEnemy.xStats.fKnockBack = 20;
                sIN.xAttackPhaseEnemy.xStats.iBaseDamage = iAttack;

                sIN.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
                sIN.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

                // Players become a target layer only when PvP is enabled; the same rule applies to
                // Meteor.
                if (Program.GetTheGame().xGameSessionData.bPvPEnabled) sIN.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);

                sIN.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Ice;
                sIN.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
                sIN.xAttackPhaseEnemy.xStats.fBonusCritMultiplier = -1f;

                sIN.iChargeLevel = iChargeLevel;

                float fCardBonus = 1f;
                // Owning the BlueSlime card scales both the freeze and chill durations below by 1
                // plus the card variable over 100.
                if (this.xPlayer.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.BlueSlime))
                {
                    fCardBonus = 1f + SpellVariable.Get(SpellVariable.Handle.Card_BlueSlime_FreezeAndChillProlongedDuration) / 100;
                }

                float fFreezeChance = SpellVariable.Get(SpellVariable.Handle.Spells_IceNova_FreezeChanceBase);
                float fFreezeDuration = SpellVariable.Get(SpellVariable.Handle.Spells_IceNova_FreezeDurationBase);
                // Each CripplingBlast level raises the freeze chance by a further slice of the
                // talent variable, as a percentage of the base chance.
                if (this.xPlayer.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast) > 0) fFreezeChance *= 1 + this.xPlayer.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_CripplingBlast) * SpellVariable.Get(SpellVariable.Handle.Talent_CripplingBlast_DebuffChanceIncrease) / 100;
                // The freeze duration is the base value times 60 and the card bonus.
                if (iChargeLevel < 4) sIN.xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Freeze] =
                 new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Freeze, new float[] { fFreezeChance, fFreezeDuration * 60 * fCardBonus });
                // Chill array with charge 1 and talent 1: duration 300 times the card bonus, and
                // last value 1.65 + 0.1 + 0.25 = 2.0.
                sIN.xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Chill] =
                 new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Chill, new float[] { 1f, 60 * (4 + iChargeLevel) * fCardBonus, 0.8f, 1.65f + 0.1f * iTalentPointsTransferred + 0.25f * iChargeLevel });

                if (iChargeLevel < 3)
                {
                    // The top and bottom nova effects, like the nova itself below, are raised by
                    // the player's fVirtualHeight.
                    SortedAnimated sa = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(sIN.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNova_Top, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    sa.xRenderComponent.fVirtualHeight += this.xPlayer.xEntity.xRenderComponent.fVirtualHeight;

                    sa = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(sIN.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostNova_Bot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    sa.xRenderComponent.fVirtualHeight += this.xPlayer.xEntity.xRenderComponent.fVirtualHeight;
                }

                sIN.xRenderComponent.fVirtualHeight += this.xPlayer.xEntity.xRenderComponent.fVirtualHeight;

                // Decoration: Frost Path Spikes
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(sIN.xTransform.v2Pos + new Vector2(3, 1), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Together with the line above, seven frost path spikes at fixed offsets around
                // the nova.
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(sIN.xTransform.v2Pos + new Vector2(-5, -1), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(sIN.xTransform.v2Pos + new Vector2(-1, -6), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(sIN.xTransform.v2Pos + new Vector2(4, -6), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(sIN.xTransform.v2Pos + new Vector2(7, -1), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(sIN.xTransform.v2Pos + new Vector2(-1, 4), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(sIN.xTransform.v2Pos + new Vector2(3, -9), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathNova, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                // The cue is tied to the nova instance.
                Program.GetTheGame().xSoundSystem.PlayCue("IceSpikesCast", sIN, false, false);
            }
            else if (this.enSpellType == SpellCodex.SpellTypes._Magic_Fire_Meteor)
            {
                // Spawned at the arrow's position, with the player's virtual height passed in the
                // array.
                _Spells_MeteorInstance sMeteor = (_Spells_MeteorInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(iSpellIDToUse, SpellCodex.SpellTypes._Magic_Fire_Meteor, this.xPlayer.xEntity, this.v2Position, true, new float[] {
                1f, this.xPlayer.xEntity.xRenderComponent.fVirtualHeight, 1});

                // ------------------- Damage -----------------------
                int iATK_Magical = (int)((this.xPlayer.xEntity.xBaseStats.iHybridATK50) * (1f));

                sMeteor.xSpellOwner = this.xPlayer.xEntity;
                sMeteor.fCSPDFactor = 1f;
                sMeteor.v2Direction = Utility.AnimationDirectionToVector2(this.xPlayer.xEntity.byAnimationDirection);
                // A chained assignment gives both phases' first colliders the caster's current
                // collider layer.
                sMeteor.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = (sMeteor.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = this.xPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer);

                sMeteor.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
                sMeteor.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

                if (Program.GetTheGame().xGameSessionData.bPvPEnabled) sMeteor.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);

                sMeteor.xAttackPhaseEnemy.xStats.fKnockBack = 34;
                sMeteor.xAttackPhaseEnemy.xStats.iBaseDamage = iATK_Magical;
                sMeteor.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Fire;
                sMeteor.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
                sMeteor.xAttackPhaseEnemy.xStats.iBreakingPower = 2;

                // Only the environment phase hits static environment, and with breaking power 5
                // against the enemy phase's 2.
                sMeteor.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
                sMeteor.xAttackPhaseEnvironment.xStats.iBreakingPower = 5;

                sMeteor.xRenderComponent.fVirtualHeight = this.xPlayer.xEntity.xRenderComponent.fVirtualHeight;
                sMeteor.xRenderComponent.bReSortHeight = true;
                sMeteor.iChargeLevel = 1;
            }
            else if (this.enSpellType == SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash)
            {
                // Three slashes over range 55; base damage is 0.4 of iHybridATK50, so 103 gives
                // 41.
                int iSlashes = 3;
                int iRange = 55;

                int iBaseDamage = (int)(this.xPlayer.xEntity.xBaseStats.iHybridATK50 * 0.4f);

                // Spawned at Vector2.Zero, since the real origin is supplied through
                // v2OverrideOrigin.
                _Skills_SpiritSlashInstance sSS = (_Skills_SpiritSlashInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(iSpellIDToUse, SpellCodex.SpellTypes._Skill_OneHanded_SpiritSlash, xPlayer.xEntity, Vector2.Zero, true);
                sSS.v2OverrideOrigin = v2Position;
                sSS.xPlayer = this.xPlayer;
                sSS.v2Dir = Utility.AnimationDirectionToVector2(this.xPlayer.xEntity.byAnimationDirection);
                sSS.iLevel = 1;
                sSS.iPowerLevel = 1;
                sSS.iBaseDamage = iBaseDamage;
                sSS.iSlashes = iSlashes;
                sSS.iRange = iRange;
                sSS.fASPDFactor = 1;
                sSS.bCastFromPerfectStance = false;

                // A fresh attack phase owned by the player's entity.
                sSS.xAttackPhase = new AttackPhase(this.xPlayer.xEntity);
            }
            // Every path ends here, including unhandled spell types, so the spawn is attempted
            // only once.
            this.bToBeDestroyed = true;
        }
    }
}
