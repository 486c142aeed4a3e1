/*
 * Spawns the player's basic wand projectiles and runs the light-shift mode, along with the locked
 * state that light shift switches on and off. FireWandProjectile builds a one-hand or two-hand
 * projectile. On a server or in singleplayer the instance is authoritative; on a client it is a
 * temporary local instance. The projectile then gets the player's colors, collision layers, hit
 * list and equipment-driven damage rules. EnterLightShift and ExitLightShift toggle ghost
 * collision, render height, pet visibility and, when not a client, the locked state. For the local
 * player they send a PlayerPhaseshiftActions message whose sub-code is 0 (enter), 1 (direction), 3
 * (exit) or 6 (plate change); a server adds the owner's connection identifier and uses channel 7,
 * while a client omits it and uses Input_2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using SoG.Network;
using SoG.Triggers;
using SoG.Magic;
using SoG.Modding;
namespace SoG
{
    public partial class PlayerEntity : WorldActor
    {
        /// <summary>
        /// Creates one basic wand projectile of the given kind at v2OriginPoint; any enSpell other
        /// than Generic1H or Generic2H creates nothing. Passing 255 for the client ID or 200 for
        /// the direction means "use the player's own value". fDamageMultiplier scales the base
        /// damage only after every other modifier, so 1.0 leaves damage unchanged.
        /// </summary>
        public void FireWandProjectile(Vector2 v2OriginPoint, WeaponInfo.AutoAttackSpell enSpell, float fDamageMultiplier = 1.0f, byte byClientIDOverride = 255, byte byAnimationDirectionOverride = 200)
        {
            byte byAnimDir = byAnimationDirection;
            if (byAnimationDirectionOverride != 200)  // 200 will mean "not set." if set, this is the animdir we want to use when this wand projectile is created.
            {
                byAnimDir = byAnimationDirectionOverride;
            }

            // The buffered client spell ID tags the projectile so client and server can match
            // their copies; an explicit override replaces it.
            byte byUseClientID = byBufferedClientSpellIDForWand;
            if (byClientIDOverride != 255)
            {
                byUseClientID = byClientIDOverride;
            }

            if (enSpell == WeaponInfo.AutoAttackSpell.Generic1H)
            {
                float fSpeed = 4.0f;
                _Spells_Wand_OneHandBasicInstance xProj;
                // Authoritative path: the spawn parameters are the client ID, the player's server
                // number and the speed, all packed as floats.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // we ARE NOT client, we're either server in multiplayer or singleplayer
                    xProj = (_Spells_Wand_OneHandBasicInstance)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_OneHandProjectile_Basic, this, v2OriginPoint, true, new float[] { byUseClientID, byPlayerNumberOnServer, fSpeed });
                }
                else // just clientside player sending wand projectile
                {
                    // A client holding ID 220 returns before any instance exists, so none of the
                    // setup below runs for that shot.
                    if (byUseClientID == 220) // determined server receieved, don't shoot 
                    {
                        return;
                    }
                    // A client gets only a temporary local projectile, flagged as client-owned on
                    // the next line.
                    xProj = (_Spells_Wand_OneHandBasicInstance)Program.game._EntityMaster_AddTemporarySpellInstance(SpellCodex.SpellTypes._Magic_OneHandProjectile_Basic, this, v2OriginPoint);
                    xProj.bClientIsOwner = true;
                }

                // The spawn parameters above already captured 4.0, so this 1.4 boost reaches only
                // fVelocity below: 4.0 × 1.4 = 5.6.
                if (Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.Desert_Cacute))//Keeping a journal in hand!
                {
                    fSpeed *= 1.4f;
                }

                xProj.byTemporaryClientID = byUseClientID;

                // A fresh array is allocated and filled element by element, so later changes to
                // the player's clothing colors do not recolor a projectile already in flight.
                var av4Colors = this.xRenderComponent.av4ClothingColors;
                xProj.xRenderComponent.av4ColorReplace = new Vector4[av4Colors.Length];
                for (int i = 0; i < av4Colors.Length; i++)
                {
                    xProj.xRenderComponent.av4ColorReplace[i] = av4Colors[i];
                }

                xProj.iPowerLevel = 1;
                xProj.xSpellOwner = this;
                xProj.fVelocity = fSpeed;
                xProj.v2Direction = Utility.AnimationDirectionToVector2(byAnimDir);
                // The chained assignment gives the first collider of both the enemy and the
                // environment attack phase the player's movement-collider layer mask. Both lists
                // need at least one collider.
                xProj.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = (xProj.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xCollisionComponent.xMovementCollider.ibitLayers);
                xProj.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xProj.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                // Other players become valid targets only while the session has PvP enabled.
                if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
                {
                    xProj.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
                }
                xProj.xAttackPhaseEnemy.xStats.fKnockBack = 12;
                // The WandMaster bonus is linear in skill level. With a talent value of 10 and
                // skill level 3, the modifier is multiplied by 1 + 30/100 = 1.3; at level 0 it
                // stays unchanged.
                xProj.xAttackPhaseEnemy.xStats.fDamageModifier *= 1.0f + SpellVariable.Get(SpellVariable.Handle.Talent_WandMaster_DamageIncreaseInPCT) * Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Magic_WandMaster) / 100.0f;
                xProj.xAttackPhaseEnemy.xStats.v2KnockbackDirectionOverride = xProj.v2Direction;
                xProj.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Neutral;
                xProj.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
                xProj.xAttackPhaseEnemy.xStats.v2AttackDirectionOverride = xProj.v2Direction;
                // Base damage is 40% of magic attack, truncated toward zero: an iMATK of 25 gives
                // 10, and an iMATK of 2 gives 0.
                xProj.xAttackPhaseEnemy.xStats.iBaseDamage = (int)(xBaseStats.iMATK * 0.4f);

                // The projectile's hit list starts with the entities already recorded by the
                // player's current attack phase.
                foreach (IEntity xEntity in xAttackPhase.lxHitEntities)
                {
                    xProj.xAttackPhaseEnemy.lxHitEntities.Add(xEntity);
                }

                xProj.xAttackPhaseEnemy.xStats.sAttackHandle = "WandProjectile";

                // With this badge the projectile picks up the basic-attack effects, becomes
                // physical and takes the "1HBasic" handle in place of "WandProjectile".
                if (Owner.xEquipment.HasBadge(PinCodex.PinType.WandProjectilesCountAsMeleeAttacks))
                {
                    Program.game._Player_EmpowerAttackStatsWithBasicAttackEffects(Owner, xProj.xAttackPhaseEnemy.xStats, false);
                    xProj.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Physical;
                    xProj.xAttackPhaseEnemy.xStats.sAttackHandle = "1HBasic";
                }
                if (Owner.xEquipment.HasBadge(PinCodex.PinType.CastingSpellDoublesNextBasicAttackDamage))
                {
                    // The stored flag is removed before it is applied, so only the first
                    // projectile fired after it was set gets the bonus. A value of 200 percent
                    // turns into a ×2.0 multiplier.
                    if (dsfArbitraryTemporaryValues.ContainsKey("PinDoubleWPDMGAfterSpell"))
                    {
                        dsfArbitraryTemporaryValues.Remove("PinDoubleWPDMGAfterSpell");
                        float DoubleWPDMG = SpellVariable.Get(SpellVariable.Handle.Pin_IncreasedBasicAttackAfterSpell_DamageMultiplierInPCT) / 100f;
                        xProj.xAttackPhaseEnemy.xStats.fDamageModifier *= DoubleWPDMG;
                    }
                }

                // Truncation happens again here. Base 10 with a multiplier of 1.5 gives 15, and
                // base 10 with 0.25 gives 2.
                xProj.xAttackPhaseEnemy.xStats.iBaseDamage = (int)(xProj.xAttackPhaseEnemy.xStats.iBaseDamage * fDamageMultiplier);

                // On the one-hand projectile this badge stops it from being destroyed on hit; the
                // two-hand branch adds damage instead.
                if (Owner.xEquipment.HasBadge(PinCodex.PinType.WandProjectilesEmpowered))
                {
                    xProj.bDestroyOnHit = false;
                }

                // Only the environment phase collides with static environment; the enemy phase was
                // given enemies and dynamic environment above.
                xProj.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

                // The projectile starts at the player's render height and re-sorts as it moves.
                xProj.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                xProj.xRenderComponent.bReSortHeight = true;
            }
            else if (enSpell == WeaponInfo.AutoAttackSpell.Generic2H)
            {
                // Mirrors the one-hand setup. The differences are: no 220 early return, an extra
                // movement collider, a directional animation, an additive empowered bonus and an
                // optional burn effect.
                float fSpeed = 4.0f;
                _Spells_Wand_TwoHandBasicInstance xProj;
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // we ARE NOT client, we're either server in multiplayer or singleplayer
                    xProj = (_Spells_Wand_TwoHandBasicInstance)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_TwoHandProjectile_Basic, this, v2OriginPoint, true, new float[] { byUseClientID, byPlayerNumberOnServer, fSpeed });
                }
                else // just clientside player sending wand projectile
                {
                    xProj = (_Spells_Wand_TwoHandBasicInstance)Program.game._EntityMaster_AddTemporarySpellInstance(SpellCodex.SpellTypes._Magic_TwoHandProjectile_Basic, this, v2OriginPoint);
                    xProj.bClientIsOwner = true;
                }

                if (Owner.xJournalInfo.henCardAlbum.Contains(EnemyCodex.EnemyTypes.Desert_Cacute))//Keeping a journal in hand!
                {
                    fSpeed *= 1.4f;
                }

                xProj.byTemporaryClientID = byUseClientID;

                var av4Colors = this.xRenderComponent.av4ClothingColors;
                xProj.xRenderComponent.av4ColorReplace = new Vector4[av4Colors.Length];
                for (int i = 0; i < av4Colors.Length; i++)
                {
                    xProj.xRenderComponent.av4ColorReplace[i] = av4Colors[i];
                }

                // Adds a ghost movement collider registered with the collision master. It uses the
                // player's current collider layer and receives only the StaticOutlineCollider
                // special layer.
                xProj.colMovementCol = new SphereCollider(3f, Vector2.Zero, xProj.xTransform, 0f, xProj);
                xProj.colMovementCol.ibitLayers = this.xCollisionComponent.ibitCurrentColliderLayer;
                Program.game.xCollisionMaster.RegisterGhostCollider(xProj.colMovementCol);
                xProj.colMovementCol.bReceiveSpecialOnly = true;
                xProj.colMovementCol.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);


                // The animation is chosen by the same direction as the flight vector, so sprite
                // and movement agree.
                xProj.xRenderComponent.SwitchAnimation(byAnimDir, Animation.CancelOptions.RestartIfPlaying);

                xProj.iPowerLevel = 1;
                xProj.xSpellOwner = this;
                xProj.fVelocity = fSpeed;
                xProj.v2Direction = Utility.AnimationDirectionToVector2(byAnimDir);
                xProj.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = (xProj.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xCollisionComponent.xMovementCollider.ibitLayers);
                xProj.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xProj.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
                {
                    xProj.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
                }
                xProj.xAttackPhaseEnemy.xStats.fKnockBack = 12;
                xProj.xAttackPhaseEnemy.xStats.fDamageModifier *= 1.0f + SpellVariable.Get(SpellVariable.Handle.Talent_WandMaster_DamageIncreaseInPCT) * Owner.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_Magic_WandMaster) / 100.0f;
                xProj.xAttackPhaseEnemy.xStats.v2KnockbackDirectionOverride = xProj.v2Direction;
                xProj.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Neutral;
                xProj.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;
                xProj.xAttackPhaseEnemy.xStats.v2AttackDirectionOverride = xProj.v2Direction;
                xProj.xAttackPhaseEnemy.xStats.iBaseDamage = (int)(xBaseStats.iMATK * 0.4f);

                foreach (IEntity xEntity in xAttackPhase.lxHitEntities)
                {
                    xProj.xAttackPhaseEnemy.lxHitEntities.Add(xEntity);
                }

                xProj.xAttackPhaseEnemy.xStats.sAttackHandle = "WandProjectile";

                if (Owner.xEquipment.HasBadge(PinCodex.PinType.WandProjectilesCountAsMeleeAttacks))
                {
                    Program.game._Player_EmpowerAttackStatsWithBasicAttackEffects(Owner, xProj.xAttackPhaseEnemy.xStats, false);
                    xProj.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Physical;
                    // The melee-conversion badge relabels this projectile as "2HBasic", matching
                    // the one-hand branch's "1HBasic".
                    xProj.xAttackPhaseEnemy.xStats.sAttackHandle = "2HBasic";
                }
                if (Owner.xEquipment.HasBadge(PinCodex.PinType.CastingSpellDoublesNextBasicAttackDamage))
                {
                    if (dsfArbitraryTemporaryValues.ContainsKey("PinDoubleWPDMGAfterSpell"))
                    {
                        dsfArbitraryTemporaryValues.Remove("PinDoubleWPDMGAfterSpell");
                        float DoubleWPDMG = SpellVariable.Get(SpellVariable.Handle.Pin_IncreasedBasicAttackAfterSpell_DamageMultiplierInPCT) / 100f;
                        xProj.xAttackPhaseEnemy.xStats.fDamageModifier *= DoubleWPDMG;
                    }
                }

                if (Owner.xEquipment.HasBadge(PinCodex.PinType.WandProjectilesEmpowered))
                {
                    // This adds to the modifier after the multiplications, so order matters. A
                    // modifier of 1.3 doubled by the spell pin gives 2.6, and this makes it 3.1.
                    xProj.xAttackPhaseEnemy.xStats.fDamageModifier += 0.5f;
                }
                xProj.xAttackPhaseEnemy.xStats.iBaseDamage = (int)(xProj.xAttackPhaseEnemy.xStats.iBaseDamage * fDamageMultiplier);

                // Burning applies only when the equipped weapon lists the Burning special effect;
                // it then overwrites any Burn entry already in the stats.
                if (Owner.xEquipment.xWeapon.lenSpecialEffects.Contains(EquipmentInfo.SpecialEffect.Burning))
                {
                    float fBurnChance = SpellVariable.Get(SpellVariable.Handle.Equipment_SmashLight_BurnChance);
                    // Total burn damage is MATK times a percentage, then spread by the division
                    // below. With iMATK 50 and 200 percent, the total is 100.
                    float fBurnPotency = xBaseStats.iMATK * (SpellVariable.Get(SpellVariable.Handle.Talent_BurningWeapon_BurningDamagePercent) / 100.0f); // pretty big burst damage, divide total cumulative damage down to fit reasonable parameters
                    int iBurnDuration = 300;
                    // Integer division 300 / 30 = 10, so the 100 total from the example becomes a
                    // potency of 10 over a duration of 300.
                    fBurnPotency /= (iBurnDuration / 30); // 30 damage max expected
                    xProj.xAttackPhaseEnemy.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.Burn] = new AttackStats.SpecialEffect(AttackStats.SpecialEffect.EffectType.Burn, fBurnChance, iBurnDuration, fBurnPotency);
                }

                xProj.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

                xProj.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                xProj.xRenderComponent.bReSortHeight = true;
            }
        }

        /// <summary>
        /// Stores the flash duration every time. The white flash effect replaces the current effect
        /// only when no effect is set or the current priority is at or below iPriority, so an equal
        /// priority also wins.
        /// </summary>
        public void SetWhateverFlash(int iDuration, int iPriority)
        {
            this.iWhateverFlash = iDuration;

            if (xRenderComponent.xEffectWrapper == null || xRenderComponent.iEffectPriority <= iPriority)
            {
                xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], iPriority);
            }
        }

        /// <summary>
        /// Direction change with no extra phasing movement.
        /// </summary>
        public void ChangeLightShiftDir(byte byNewDir)
        {
            this.ChangeLightShiftDir(byNewDir, Vector2.Zero);
        }

        // This will tell the server our new direction, and adjust any owning client already "in" the light shift to the new direction
        public void ChangeLightShiftDir(byte byNewDir, Vector2 v2AdditionalMovement)
        {
            // Outside teleport mode the call is ignored: no state changes and no message is sent.
            if (!this.bInTeleportMode)
            {
                return;
            }

            this.v2ExtraPhasingMovement = v2AdditionalMovement;
            this.byLightShiftDir = byNewDir;

            // Only the local owner reports the change. Peers must read the fields in this order:
            // sub-code 1, [connection id on server only], X, Y, direction, extra movement.
            if (this.Owner == Program.game.xLocalPlayer)
            {
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage xMessage = Program.game._Network_CreateMessage();
                    xMessage.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                    xMessage.Write((byte)1);    // tell them to change lightshift dir. if we used the exit/enter methods it would count as 2x budget
                    xMessage.Write(Owner.iConnectionIdentifier);
                    xMessage.Write(xTransform.v2Pos.X);
                    xMessage.Write(xTransform.v2Pos.Y);
                    xMessage.Write(byLightShiftDir);
                    xMessage.Write(v2AdditionalMovement);
                    Program.game._Network_SendMessage(xMessage, 7, NetDeliveryMethod.ReliableOrdered);
                }
                else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {

                    OutMessage xMessage = Program.game._Network_CreateMessage();
                    xMessage.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                    xMessage.Write((byte)1);    // tell them to change lightshift dir. if we used the exit methods it would count as 2x budget
                    xMessage.Write(xTransform.v2Pos.X);
                    xMessage.Write(xTransform.v2Pos.Y);
                    xMessage.Write(byLightShiftDir);
                    xMessage.Write(v2AdditionalMovement);
                    Program.game._Network_SendMessage(xMessage, SequenceChannel.Input_2, NetDeliveryMethod.ReliableOrdered);
                }
            }
        }

        /// <summary>
        /// Puts the player into light shift on the given plate. Locking happens only on a server or
        /// in singleplayer; clients get their lock from the server's LockingState message.
        /// </summary>
        public void EnterLightShift(PhaseShiftPlate xShiftPlate)
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                this.EnterLockedState();
            }

            // A running spell charge is aborted before the charge and activation references are
            // cleared below; otherwise the charge would be dropped without being ended.
            if (this.xCurrentSpellCharge != null)
                this.xCurrentSpellCharge.Abort();
            this.v2ExtraPhasingMovement = Vector2.Zero; // this will be used to amp up the "pool" player movement in lightshift mode, to smooth out the collision push out of mirrors (and other things)
            // The player's light-shift direction comes from the plate's current animation
            // direction, and InLightShift reads this value.
            this.byLightShiftDir = xShiftPlate.xRenderComponent.GetCurrentAnimation().byAnimationDirection;
            this.xLightPlate = xShiftPlate;

            // Movement colliders become ghosts and ignore flat colliders. ExitLightShift reverses
            // both settings.
            this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            this.xCollisionComponent.xMovementCollider.bCollideWithFlat = false;

            // aligns the player with the current platform on entry
            this.xTransform.v2Pos = xShiftPlate.xTransform.v2Pos;
            // Clearing the smooth push keeps any leftover push from moving the player off the
            // plate position just assigned.
            this.xTransform.v2SmoothPush = Vector2.Zero;

            this.xCurrentSpellCharge = null;
            this.xCurrentSpellActivation = null;

            xRenderComponent.fScale = 1.0f;
            xRenderComponent.fAlpha = 1.0f;
            xRenderComponent.bReSortHeight = false;

            NPC xPetInstance = Program.game._Pet_FindPetInstanceOfOwner(this.Owner);
            // The owner's pet, if any, is hidden while the player is shifted.
            if (xPetInstance != null)
                ((Behaviours.PetAI)xPetInstance.xBehaviour).TurnInvisible(false);

            xRenderComponent.SwitchAnimation(5001, Animation.CancelOptions.IgnoreIfPlaying);    // done here so retoggling of lightshift doesn't roll anim back to 0, it will remain like so until the next dir change instead

            // This +7 pairs with the -7 in ExitLightShift. An unmatched enter or exit leaves the
            // player's render height off by 7.
            xRenderComponent.fVirtualHeight += 7;

            this.bBowReady = false;
            this.bShieldUp = false;

            // Clears buffered input so held actions don't carry into light shift.
            xInput.Reset();

            // With gamepad controls, a replay being recorded is forced to record at this point.
            if (CAS.RecordingReplay != null && Program.game.xInput_Game.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
            {
                CAS.RecordingReplay.ForceRecord();
            }

            // The entry effect is picked by offset: shape 0 gives effect value 102, and shape 1
            // gives 103.
            SortedAnimated.SortedAnimatedEffects enShiftVFXType = (SortedAnimated.SortedAnimatedEffects)(102 + this.byCurrentPhaseShiftShape);
            // The effect's height is raised by the player's already-raised height, so it draws at
            // the player's level.
            Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, enShiftVFXType, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;

            // Enter message: sub-code 0, [connection id on server only], then the plate's iID so
            // the receiver can find the same plate.
            if (this.Owner == CAS.LocalPlayer)
            {
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage xMessage = Program.game._Network_CreateMessage();
                    xMessage.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                    // enter
                    xMessage.Write((byte)0);
                    xMessage.Write(Owner.iConnectionIdentifier);
                    xMessage.Write(xShiftPlate.iID);
                    Program.game._Network_SendMessage(xMessage, 7, NetDeliveryMethod.ReliableOrdered);
                }
                else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {

                    OutMessage xMessage = Program.game._Network_CreateMessage();
                    xMessage.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                    // enter
                    xMessage.Write((byte)0);
                    xMessage.Write(xShiftPlate.iID);
                    Program.game._Network_SendMessage(xMessage, SequenceChannel.Input_2, NetDeliveryMethod.ReliableOrdered);
                }
            }
        }

        /// <summary>
        /// Leaves light shift. With bFromCrash set, the exit animation, the flash and the outgoing
        /// message are skipped, but the sound plays and collision, height, pet and locked state are
        /// still restored.
        /// </summary>
        public void ExitLightShift(bool bFromCrash = false)
        {
            // Mirrors EnterLightShift: only a server or singleplayer unlocks here.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                this.ExitLockedState();
            }

            if (!bFromCrash)
            {
                if (this.xLightPlate != null && this.InLightShift)
                {
                    // Exit animation IDs are the plate direction plus 5005, so direction 2 gives
                    // 5007.
                    this.xRenderComponent.SwitchAnimation((ushort)(this.xLightPlate.xRenderComponent.GetCurrentAnimation().byAnimationDirection + 5005), Animation.CancelOptions.IgnoreIfPlaying);
                    SetWhateverFlash(10, 10);
                }
                else
                {
                    SetWhateverFlash(10, 10);
                }
                Program.game.xSoundSystem.PlayCue("PhaseShift_Rebuild", this.xTransform.v2Pos);
            }
            else
            {
                Program.game.xSoundSystem.PlayCue("PhaseShift_Rebuild", this.xTransform.v2Pos);
            }

            // Setting 4 makes InLightShift false, since it accepts only values below 4 or from 100
            // up.
            if (this.InLightShift)
            {
                this.byLightShiftDir = 4;
            }

            NPC xPetInstance = Program.game._Pet_FindPetInstanceOfOwner(this.Owner);
            if (xPetInstance != null)
            {
                ((Behaviours.PetAI)xPetInstance.xBehaviour).TurnVisible();
                // The pet is shown again and placed on the player's position, since it stayed
                // hidden while the player moved.
                xPetInstance.xTransform.SetBoth(this.xTransform.v2Pos);
            }

            // Relocation listeners are notified, since the player may now be far from where the
            // shift began.
            if (this.HardRelocateEvent != null)
                this.HardRelocateEvent(this, this.e);

            xRenderComponent.bReSortHeight = true;
            // Undoes the +7 added on entry.
            xRenderComponent.fVirtualHeight -= 7;

            this.xLightPlate = null;
            this.xLastMirror = null;

            // Movement colliders go back to solid, the movement group is reactivated and flat
            // collision resumes.
            this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
            this.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
            this.xCollisionComponent.xMovementCollider.bCollideWithFlat = true;

            if (this.Owner == Program.GetTheGame().xLocalPlayer)
            {
                // The local player's input state is rechecked, since input was reset on entry.
                Program.GetTheGame().xInput_Game.RecheckAll();
            }

            // Exit message: sub-code 3, [connection id on server only], then the final X and Y so
            // peers can place the player.
            if (!bFromCrash && this.Owner == CAS.LocalPlayer)
            {
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage xMessage = Program.game._Network_CreateMessage();
                    xMessage.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                    xMessage.Write((byte)3);
                    xMessage.Write(Owner.iConnectionIdentifier);
                    xMessage.Write(xTransform.v2Pos.X);
                    xMessage.Write(xTransform.v2Pos.Y);
                    Program.game._Network_SendMessage(xMessage, 7, NetDeliveryMethod.ReliableOrdered);
                }
                else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    OutMessage xMessage = Program.game._Network_CreateMessage();
                    xMessage.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                    xMessage.Write((byte)3);
                    xMessage.Write(xTransform.v2Pos.X);
                    xMessage.Write(xTransform.v2Pos.Y);
                    Program.game._Network_SendMessage(xMessage, SequenceChannel.Input_2, NetDeliveryMethod.ReliableOrdered);
                }
            }


        }

        /// <summary>
        /// True while the post-hit invincibility counter is above zero.
        /// </summary>
        public bool IsInvincible()
        {
            if (this.iPostHitInvincibility > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Locks the player. A movement weight of 10000 (10 when unlocked) makes the player hard to
        /// push, the combat colliders are switched off and enemies are told to stop treating the
        /// player as a target. On a server, each remote player that is initialized to the server
        /// receives a LockingState message of true; the local player and uninitialized players are
        /// skipped.
        /// </summary>
        public void EnterLockedState()
        {
            this.bInLockedState = true;
            this.xCollisionComponent.xMovementCollider.fWeight = 10000;
            this.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            this.enTargetable = Targetable.Untargetable;
            Game1 xGame = Program.GetTheGame();
            xGame._Enemies_ReportWorldActorRemoval(this);

            // tell clients to lock this guy
            if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                byte msg = NetworkMessage.MessageTypes.LockingState;
                foreach (var p in xGame.dixPlayers.Values)
                {
                    if (p == xGame.xLocalPlayer || !p.bInitializedToServer)
                        continue;

                    OutMessage xMessage = Program.game._Network_CreateMessage();
                    xMessage.Write(msg);
                    xMessage.Write(this.Owner.iConnectionIdentifier);
                    xMessage.Write(true);
                    Program.game._Network_SendMessage(xMessage, p, 7, NetDeliveryMethod.ReliableOrdered);
                }
            }
        }

        /// <summary>
        /// Reverses EnterLockedState and also clears the dialogue lock. Combat colliders come back
        /// only if the owner is alive. A server broadcasts LockingState false with the same skip
        /// rules.
        /// </summary>
        public void ExitLockedState()
        {
            this.bLockedDueToDialogue = false;
            this.bInLockedState = false;
            this.xCollisionComponent.xMovementCollider.fWeight = 10;
            if (!this.Owner.xViewStats.bIsDead)
            {
                this.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
            }
            this.enTargetable = Targetable.Full;

            Game1 xGame = Program.GetTheGame();
            // tell clients to unlock this guy
            if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                byte msg = NetworkMessage.MessageTypes.LockingState;
                foreach (var p in xGame.dixPlayers.Values)
                {
                    if (p == xGame.xLocalPlayer || !p.bInitializedToServer)
                        continue;

                    OutMessage xMessage = Program.game._Network_CreateMessage();
                    xMessage.Write(msg);
                    xMessage.Write(this.Owner.iConnectionIdentifier);
                    xMessage.Write(false);
                    Program.game._Network_SendMessage(xMessage, p, 7, NetDeliveryMethod.ReliableOrdered);
                }
            }
        }

        public bool InLightShift
        {
            get
            {
                // Values 0–3 and 100–255 mean shifted; 4–99 do not. For example, 3 returns true, 4
                // returns false and 100 returns true.
                return this.byLightShiftDir < 4 || this.byLightShiftDir >= 100;
            }
        }

        /// <summary>
        /// Swaps the current plate without touching direction, collision or locking. A local owner
        /// sends sub-code 6 with the new plate's iID, and a server also includes the connection
        /// identifier.
        /// </summary>
        public void ForceChangePhaseShiftPlate(PhaseShiftPlate xNewPlate)
        {
            this.xLightPlate = xNewPlate;
            if (this.Owner == CAS.LocalPlayer)
            {
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    OutMessage xMessage = Program.game._Network_CreateMessage();
                    xMessage.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                    xMessage.Write((byte)6);
                    xMessage.Write(Owner.iConnectionIdentifier);
                    xMessage.Write(xNewPlate.iID);
                    Program.game._Network_SendMessage(xMessage, 7, NetDeliveryMethod.ReliableOrdered);
                }
                else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {

                    OutMessage xMessage = Program.game._Network_CreateMessage();
                    xMessage.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                    xMessage.Write((byte)6);
                    xMessage.Write(xNewPlate.iID);
                    Program.game._Network_SendMessage(xMessage, SequenceChannel.Input_2, NetDeliveryMethod.ReliableOrdered);
                }
            }
        }
    }
}
