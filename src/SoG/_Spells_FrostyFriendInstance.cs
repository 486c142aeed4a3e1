/*
 * Manages a summoned ice golem pet NPC for one player. Init reads the power level and starting HP
 * fraction, resolves the owner from the message, and CreateSummon spawns one of three golem types,
 * wiring collisions, stats, AI and the owner's HUD fields. Update recomputes the pet's attack from
 * the owner each tick and desummons it when the owner dies. Once dying, it waits for the pet NPC
 * to be destroyed, then sends instruction 0 and flags itself; InstructionsFromServer handles that
 * instruction. RefreshPersistent rebuilds the pet at full health.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_FrostyFriendInstance:ISummonInstance
    {
        public int iExistTimer;
        public int iOwnerMATK;
        public int iSpellLvl;
        /// <summary>
        /// Set by Desummon; from then on Update only waits for the pet to be destroyed, and
        /// RefreshPersistent flags the instance instead of rebuilding.
        /// </summary>
        public bool bDying;
        public ushort iAnimPlus;
        /// <summary>
        /// Fraction of max HP the next spawned pet starts with; 1 means full.
        /// </summary>
        public float fHPPercentage = 1f;
        public NPC xPet;//only valid for lvl 1-4
        public PlayerView xOwnerView;

        /// <summary>
        /// p_afInitFloats[0] is truncated to the power level and p_afInitFloats[1] is the HP
        /// fraction. The skill level is read here only for the local player; Update refreshes it
        /// every tick while xOwnerView is set.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            iPowerLevel = (int)p_afInitFloats[0];
            fHPPercentage = p_afInitFloats[1];

            long lOwnerKey = msg.ReadInt64();
            if (Program.GetTheGame().dixPlayers.ContainsKey(lOwnerKey))
            {
                xSpellOwner = Program.GetTheGame().dixPlayers[lOwnerKey].xEntity;
                xOwnerView = Program.GetTheGame().dixPlayers[lOwnerKey];
                if (xOwnerView == CAS.LocalPlayer)
                {
                    iSpellLvl = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Ice_FrostyFriend);
                }
            }
            CreateSummon();
        }
        
        public override void RefreshPersistent()
        {
            // In the branch that is not dying, this value is overwritten with 1 straight after, so
            // the pet's fraction is kept only when the instance is being destroyed.
            if (xPet != null)
            {
                //carry over health percentage
                fHPPercentage = xPet.xBaseStats.iHP / (float)xPet.xBaseStats.iMaxHP;
            }

            if (!bDying)
            {
                iExistTimer = 0;

                //explicit, but also, we want the fetch to cause a new summon with 100% hp.
                fHPPercentage = 1f;
                // CreateSummon reuses the existing NPC if its ID is still registered, so a fresh
                // pet is built only once the old one has left the NPC list.
                CreateSummon(true);
            }
            else
            {
                bToBeDestroyed = true;
            }

            //retoggle ghost mode if we're in a cutscene again
            if (xPet != null && Program.game.xCutsceneMaster.bInCutscene)
            {
                xPet.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            }
        }

        /// <summary>
        /// Sums a flat amount by charge level (25 below 3, 100 at 3, 200 above), 25 per charge
        /// level below 3, 10 per spell level and MATK, then adds MATK again, halved and truncated
        /// at charge 3. With MATK 40 and spell level 5: charge 2 gives 25+50+40+50+40 = 205, charge
        /// 3 gives 100+40+50+20 = 210, charge 4 gives 200+40+50+40 = 330.
        /// </summary>
        public static int GetMaxHP(int iChargeLevel, int iPlayerLevel, int iPlayerMATK, int iSpellLevel)
        {
            int r = 0;
            Program.game._Player_CalculateBaseMaxHPOfLevel(iPlayerLevel);
            int iFlatHP = 0;
            if (iChargeLevel < 3)
            {
                iFlatHP = 25;
            }
            else if (iChargeLevel == 3)
            {
                iFlatHP = 100;
            }
            else
            {
                iFlatHP = 200;
            }
            int iHPPlayerScaling = 0;
            if (iChargeLevel < 3)
            {
                iHPPlayerScaling = 25;
            }
            int iHPSpellScaling = 10;

            r = iFlatHP + iHPPlayerScaling * iChargeLevel + iPlayerMATK + iHPSpellScaling * iSpellLevel;
            if (iChargeLevel == 3) r += iPlayerMATK/2;
            else r += iPlayerMATK;

            return r;
        }

        /// <summary>
        /// The pet takes NPC ID 11000 plus the owner's server player number, one ID per player.
        /// Power level below 3 builds the first golem type, 3 the second and 4 the third. Each
        /// copies the owner's virtual height and collider layer, and gets max HP from GetMaxHP
        /// scaled by fHPPercentage. All its collider groups are switched off before its movement
        /// and first hitbox colliders are registered on HeighDifferenceIntercept.
        /// </summary>
        public void CreateSummon(bool bFromPersistent = false)
        {
            //there's a fringe chance that the owner is quickswitching forms and comes back to us before
            //we've been actually destroyed. don't blow up on ID space.
            Game1 g = Program.game;
            // An NPC with this ID still exists, so it is reused as is, and the event hookup,
            // teleport and HUD updates below are skipped.
            if (Program.game.dixNPCList.ContainsKey((ushort)(11000 + ((PlayerEntity)xSpellOwner).byPlayerNumberOnServer)))
            {
                xPet = Program.game.dixNPCList[(ushort)(11000 + ((PlayerEntity)xSpellOwner).byPlayerNumberOnServer)];
                return;
            }

            // Unhooks the previous pet's relocate handler before xPet is replaced, so no stale
            // handler stays on the owner's event.
            if (xSpellOwner != null && xPet != null)
                ((PlayerEntity)xSpellOwner).HardRelocateEvent -= ((Behaviours.FrostyFriendBaseAI)xPet.xBehaviour).OnOwnerHardRelocate;

            if (iPowerLevel < 3)
            {
                xPet = g._EntityMaster_AddNPC((ushort)(11000 + ((PlayerEntity)xSpellOwner).byPlayerNumberOnServer), NPCCodex.NPCTypes.CombatPet_IceGolemLv1, xTransform.v2Pos);
                xPet.xRenderComponent.SwitchAnimation(100);
                xPet.xRenderComponent.fVirtualHeight = ((PlayerEntity)xSpellOwner).xRenderComponent.fVirtualHeight;
                xPet.xCollisionComponent.ChangeColliderLayer(((WorldActor)xSpellOwner).xCollisionComponent.ibitCurrentColliderLayer);

                // Knockback resistance rises with level: 0 here, 3 for the second type, 11 for the
                // third.
                xPet.xBaseStats.SetDefaulKnockbackResistance(0);
                xPet.xBaseStats.iBaseMaxHP = GetMaxHP(iPowerLevel, xOwnerView.xViewStats.iLevel, xOwnerView.xEntity.xBaseStats.iMATK, iSpellLvl);
                // Truncating cast: a max HP of 205 at fraction 0.5 starts the pet at 102 HP.
                xPet.xBaseStats.iHP = (int)(xPet.xBaseStats.iBaseMaxHP * fHPPercentage);

                xPet.xRenderComponent.bReSortHeight = true;
                xPet.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xPet.xReturnThisAsTrueOwner = (PlayerEntity)xSpellOwner;
                g.xEntityMaster.lxNPCTargets.Add(xPet);

                if (!bFromPersistent)
                    Program.game.xSoundSystem.PlayCue("frosty_lvl1_summon", xPet);

                ((Behaviours.FrostyFriendLevelOneAI)xPet.xBehaviour).SetOwner((WorldActor)xSpellOwner);

                g.xCollisionMaster.RegisterHitboxCollider(xPet.xCollisionComponent.xMovementCollider, Collider.ColliderLayers.HeighDifferenceIntercept, false);
                g.xCollisionMaster.RegisterHitboxCollider(xPet.xCollisionComponent.lxHitboxColliders[0], Collider.ColliderLayers.HeighDifferenceIntercept, false);
            }
            else if (iPowerLevel == 3)
            {
                xPet = g._EntityMaster_AddNPC((ushort)(11000 + ((PlayerEntity)xSpellOwner).byPlayerNumberOnServer), NPCCodex.NPCTypes.CombatPet_IceGolemLv2, xTransform.v2Pos);
                xPet.xRenderComponent.SwitchAnimation(100);
                xPet.xRenderComponent.fVirtualHeight = ((PlayerEntity)xSpellOwner).xRenderComponent.fVirtualHeight;
                xPet.xCollisionComponent.ChangeColliderLayer(((WorldActor)xSpellOwner).xCollisionComponent.ibitCurrentColliderLayer);

                xPet.xBaseStats.SetDefaulKnockbackResistance(3);
                xPet.xBaseStats.iBaseMaxHP = GetMaxHP(iPowerLevel, xOwnerView.xViewStats.iLevel, xOwnerView.xEntity.xBaseStats.iMATK, iSpellLvl);
                xPet.xBaseStats.iHP = (int)(xPet.xBaseStats.iBaseMaxHP * fHPPercentage);

                xPet.xRenderComponent.bReSortHeight = true;
                xPet.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xPet.xReturnThisAsTrueOwner = (PlayerEntity)xSpellOwner;
                g.xEntityMaster.lxNPCTargets.Add(xPet);
                if (!bFromPersistent)
                    Program.game.xSoundSystem.PlayCue("frosty_lvl1_summon", xPet);
                ((Behaviours.FrostyFriendLevelTwoAI)xPet.xBehaviour).SetOwner((WorldActor)xSpellOwner);

                g.xCollisionMaster.RegisterHitboxCollider(xPet.xCollisionComponent.xMovementCollider, Collider.ColliderLayers.HeighDifferenceIntercept, false);
                g.xCollisionMaster.RegisterHitboxCollider(xPet.xCollisionComponent.lxHitboxColliders[0], Collider.ColliderLayers.HeighDifferenceIntercept, false);
            }
            else if (iPowerLevel == 4)
            {
                xPet = g._EntityMaster_AddNPC((ushort)(11000 + ((PlayerEntity)xSpellOwner).byPlayerNumberOnServer), NPCCodex.NPCTypes.CombatPet_IceGolemLv3, xTransform.v2Pos);
                xPet.xRenderComponent.SwitchAnimation(100);
                xPet.xRenderComponent.fVirtualHeight = ((PlayerEntity)xSpellOwner).xRenderComponent.fVirtualHeight;
                xPet.xCollisionComponent.ChangeColliderLayer(((WorldActor)xSpellOwner).xCollisionComponent.ibitCurrentColliderLayer);

                xPet.xBaseStats.SetDefaulKnockbackResistance(11);
                xPet.xBaseStats.iBaseMaxHP = GetMaxHP(iPowerLevel, xOwnerView.xViewStats.iLevel, xOwnerView.xEntity.xBaseStats.iMATK, iSpellLvl);
                xPet.xBaseStats.iHP = (int)(xPet.xBaseStats.iBaseMaxHP * fHPPercentage);

                xPet.xRenderComponent.bReSortHeight = true;
                xPet.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xPet.xReturnThisAsTrueOwner = (PlayerEntity)xSpellOwner;

                Behaviours.FrostyFriendLevelThreeAI aiThree = (Behaviours.FrostyFriendLevelThreeAI)xPet.xBehaviour;

                // Only the third golem gets a trample attack on the dynamic environment layer,
                // with 1 damage and 1 breaking power, that remembers what it has hit; its collider
                // follows the pet's transform.
                aiThree.xAttackPhaseEnvironmentTrample = new AttackPhase(xPet);
                aiThree.xAttackPhaseEnvironmentTrample.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                SphereCollider s = new SphereCollider(16f, new Vector2(0, 0), xPet.xTransform, 10000f, xPet);
                aiThree.xAttackPhaseEnvironmentTrample.lxCurrentColliders.Add(s);
                s.xAttackPhase = aiThree.xAttackPhaseEnvironmentTrample;
                aiThree.xAttackPhaseEnvironmentTrample.xStats.bRememberHitEntities = true;
                aiThree.xAttackPhaseEnvironmentTrample.xStats.iBreakingPower = 1;
                aiThree.xAttackPhaseEnvironmentTrample.xStats.fKnockBack = 1f;
                aiThree.xAttackPhaseEnvironmentTrample.xStats.iBaseDamage = 1;
                aiThree.xAttackPhaseEnvironmentTrample.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                aiThree.xAttackPhaseEnvironmentTrample.xStats.enAttackElement = AttackStats.Element.Ice;
                aiThree.xAttackPhaseEnvironmentTrample.xStats.enAttackType = AttackStats.Type.Magical;
                aiThree.xAttackPhaseEnvironmentTrample.xStats.bKnockBackOwner = false;
                // The trample collider uses the movement collider's layer bits as they are at this
                // point.
                aiThree.xAttackPhaseEnvironmentTrample.lxCurrentColliders[0].ibitLayers = xPet.xCollisionComponent.xMovementCollider.ibitLayers;

                g.xEntityMaster.lxNPCTargets.Add(xPet);
                if (!bFromPersistent)
                    Program.game.xSoundSystem.PlayCue("frosty_lvl3_summon", xPet);
                ((Behaviours.FrostyFriendLevelThreeAI)xPet.xBehaviour).SetOwner((WorldActor)xSpellOwner);
                g.xCollisionMaster.RegisterHitboxCollider(xPet.xCollisionComponent.xMovementCollider, Collider.ColliderLayers.HeighDifferenceIntercept, false);
                g.xCollisionMaster.RegisterHitboxCollider(xPet.xCollisionComponent.lxHitboxColliders[0], Collider.ColliderLayers.HeighDifferenceIntercept, false);
            }
            ((PlayerEntity)xSpellOwner).HardRelocateEvent += ((Behaviours.FrostyFriendBaseAI)xPet.xBehaviour).OnOwnerHardRelocate;

            // A rebuilt pet starts beside its owner rather than at this instance's position.
            if (bFromPersistent)
            {
                ((Behaviours.FrostyFriendBaseAI)xPet.xBehaviour).TeleportToOwner();
            }
            // Desummon and instruction 0 reset these HUD fields to null and 0.
            xOwnerView.xGUIStuff.xFrostyFriend = xPet;
            xOwnerView.xGUIStuff.iFrostySummonLevel = iPowerLevel;
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            //done with desummon animation
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// 0 is also the ID Update passes to SendClientInstruction once the dying pet is gone. It
        /// plays animation 90, removes the NPC if it is still listed, clears the HUD fields and
        /// flags this instance.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                xPet.xRenderComponent.SwitchAnimation(90);
                if (Program.game.dixNPCList.ContainsKey(xPet.iID))
                {
                    Program.game._EntityMaster_DestroyNPC(xPet.iID);
                }
                xOwnerView.xGUIStuff.xFrostyFriend = null;
                xOwnerView.xGUIStuff.iFrostySummonLevel = 0;
                bToBeDestroyed = true;
            }
        }

        public override void ClientUpdate()
        {
        }

        /// <summary>
        /// Starts the desummon without destroying anything: the pet stops being a target, plays an
        /// animation offset by its facing direction, and its AI is marked desummoned. Returns false
        /// on a later call, so the handler is not unhooked or the HUD cleared twice.
        /// </summary>
        public bool Desummon()
        {
            if (bDying)
                return false;

            //don't target it anymore
            Program.game._Enemies_ReportWorldActorRemoval(xPet);
            Program.game.xEntityMaster.lxNPCTargets.Remove(xPet);

            bDying = true;
            xPet.xRenderComponent.SwitchAnimation((ushort)(20 + xPet.byAnimationDirection));
            ((Behaviours.FrostyFriendBaseAI)xPet.xBehaviour).bDesummoned = true;
            xOwnerView.xGUIStuff.xFrostyFriend = null;
            xOwnerView.xGUIStuff.iFrostySummonLevel = 0;

            ((PlayerEntity)xSpellOwner).HardRelocateEvent -= ((Behaviours.FrostyFriendBaseAI)xPet.xBehaviour).OnOwnerHardRelocate;
            // Any dizzy-star effect on the pet is flagged and released so it does not outlive the
            // pet.
            if (((Behaviours.FrostyFriendBaseAI)xPet.xBehaviour).xDizzyStars != null)
            {
                ((Behaviours.FrostyFriendBaseAI)xPet.xBehaviour).xDizzyStars.bToBeDestroyed = true;
                ((Behaviours.FrostyFriendBaseAI)xPet.xBehaviour).xDizzyStars = null;
            }
            return true;
        }

        /// <summary>
        /// Layer bitfields are compared exactly; any difference teleports the pet to its owner.
        /// </summary>
        public void ForceTeleportIfDifferentLayers()
        {
            if (xPet != null && xPet.xCollisionComponent.ibitCurrentColliderLayer != xOwnerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer)
            {
                ((Behaviours.FrostyFriendBaseAI)xPet.xBehaviour).TeleportToOwner();
            }
        }

        public override void Update()
        {
            // While dying, nothing else runs; the instance ends only after the pet NPC is flagged
            // for destruction, then notifies with instruction 0.
            if (bDying)
            {
                if (xPet.bToBeDestroyed) {
                    SendClientInstruction(0);
                    bToBeDestroyed = true;
                }
                return;
            }

            // A dead owner or an owner max EP below zero ends the summon. The pet's HP fraction is
            // registered for the owner first, then Desummon runs and the SP block is lifted; the
            // local fHPPercentage shadows the field, which stays unchanged.
            if (((PlayerEntity)xSpellOwner).Owner.xViewStats.bIsDead || ((PlayerEntity)xSpellOwner).xBaseStats.iMaxEP < 0)
            {
                //grab HP before dying
                PlayerView pv = (((PlayerEntity)xSpellOwner)).Owner;
                float fHPPercentage = xPet.xBaseStats.iHP / (float)xPet.xBaseStats.iMaxHP;
                RegisterSummonHP(pv, SpellCodex.SpellTypes._Magic_Ice_FrostyFriend, fHPPercentage, true);

                Desummon();
                ((WorldActor)xSpellOwner).xBaseStats.RemoveSPBlock(SpellCodex.SpellTypes._Magic_Ice_FrostyFriend);
                return;
            }

            Game1 g = Program.GetTheGame();
            if (xOwnerView != null)
            {
                iSpellLvl = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Magic_Ice_FrostyFriend);
            }

            // MATK × (1.1 + 0.01 × spell level) + 4 + spell level, truncated: MATK 50 at spell
            // level 10 gives 50 × 1.2 + 4 + 10 = 74.
            xPet.xBaseStats.iBaseATK = (int)(((WorldActor)xSpellOwner).xBaseStats.iMATK * (1.1f + iSpellLvl * 0.01f) + 4f + iSpellLvl);
            xPet.xBaseStats.iCritChanceBonus = ((WorldActor)xSpellOwner).xBaseStats.iCritChanceBonus;
            xPet.xBaseStats.iCritDamageModifier = ((WorldActor)xSpellOwner).xBaseStats.iCritDamageModifier;

            // Power levels 3 and 4 then replace the base ATK with the pet's iATK scaled by 1.15 or
            // 1.20.
            if (iPowerLevel == 3)
            {
                xPet.xBaseStats.iBaseATK = (int)(xPet.xBaseStats.iATK * 1.15f);
            }
            else if (iPowerLevel == 4)
            {
                xPet.xBaseStats.iBaseATK = (int)(xPet.xBaseStats.iATK * 1.20f);
            }

            //equipment passives
            if (xOwnerView != null &&
                xOwnerView.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.IcePassiveEnhanceIceSpell))
            {
                // With the ice-enhancing equipment effect active, the result is multiplied by 1
                // plus the pendant's spell variable.
                xPet.xBaseStats.iBaseATK = (int)(xPet.xBaseStats.iBaseATK * (1 + SpellVariable.Get(SpellVariable.Handle.Equipment_IcePendant_StrongerIceSpells)));
            }

            
            bool isPassive = bPassive || (xSpellOwner.enEntityType == IEntity.EntityType.Player && ((PlayerEntity)xSpellOwner).enTargetable != PlayerEntity.Targetable.Full);

            xTransform.v2ServerPos = xTransform.v2Pos;
        }
        public override void UpdatePosition()
        {
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
