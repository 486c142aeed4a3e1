/*
 * Moves a player entity each update and fires the stored badge charges. UpdatePositionLocal and
 * UpdatePosition both build a per-frame direction from directional input, then scale or replace it
 * for shield or bow, spell charge, chicken form, slipping and light shift. The local path pulls
 * the drawn position toward the server position when they drift apart. The other path either
 * glides a remotely trusted player toward its reported position or steps the server position and
 * eases the drawn one after it. The three Detonate methods run only off clients, consume a named
 * charge value and spawn a damaging spell instance from it.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class PlayerEntity : WorldActor
    {
        /// <summary>
        /// Runs the movement pipeline for the locally controlled entity, then corrects toward
        /// v2ServerPos. While bSynchUp is set, the frame's own movement is skipped and only the
        /// correction moves the entity.
        /// </summary>
        public void UpdatePositionLocal()
        {
            // Any positive iPhasing freezes movement entirely, including the frame-without-input
            // counter and the slipping state.
            if (iPhasing > 0)
                return;

            Vector2 v2Dir = new Vector2(0.0f, 0.0f);

            if (bMoveCancelable == true)
            {
                // If up and down are both held, up wins, unless the input facing is Down without
                // strafe lock; then down is taken. Left and right below follow the same rule.
                if (xInput.bMoveUp == true && !(byInputDirection == AnimationDirection.Down && xInput.bLockStrafe == false))
                {
                    v2Dir -= new Vector2(0.0f, 1.0f);
                }
                else if (xInput.bMoveDown == true)
                {
                    v2Dir += new Vector2(0.0f, 1.0f);
                }
                if (xInput.bMoveLeft == true && !(byInputDirection == AnimationDirection.Right && xInput.bLockStrafe == false))
                {
                    v2Dir -= new Vector2(1.0f, 0.0f);
                }
                else if (xInput.bMoveRight == true)
                {
                    v2Dir += new Vector2(1.0f, 0.0f);
                }
            }

            // With the "Diagonal" flag, a diagonal such as (1, -1) is rescaled so that moving on
            // two axes is no faster than moving on one.
            if (CAS.IsDebugFlagSet_Release("Diagonal") && v2Dir != Vector2.Zero)
            {
                v2Dir = v2Dir.SafeNormalized();
            }

            if (v2Dir == Vector2.Zero)
            {
                iFramesWithoutInput++;
            }
            else
            {
                iFramesWithoutInput = 0;
            }

            // Sum of the absolute axes: 1 for straight input, 2 for an unnormalized diagonal,
            // about 1.41 for a normalized one. Zero input is lifted to 1 so the sync tolerance
            // below never collapses to nothing.
            float fCardinalMagnitude = Math.Abs(v2Dir.X) + Math.Abs(v2Dir.Y);
            if (fCardinalMagnitude == 0.0f) { fCardinalMagnitude = 1.0f; }

            float fMovementSpeedFactor = 1.0f;
            // Shield or bow takes precedence over a spell charge; the two factors never stack.
            if (bShieldUp == true || bBowReady == true)
            {
                fMovementSpeedFactor = MovementModInShield;
            }
            else if (xCurrentSpellCharge != null)
            {
                fMovementSpeedFactor = MovementModInCharge;
            }
            v2Dir *= fMovementSpeedFactor;

            if (iChickenTransformCounter > 0)
            {
                //Feather fly animation
                if (iChickenFleeCounter > 0 && Utility.IsWithinRange(xRenderComponent.iActiveAnimation, 2628, 2629))
                {
                    // While fleeing in the feather animation, the input direction and the shield
                    // factor are discarded and the stored flee direction is used instead.
                    v2Dir = v2ChickenFleeDirection * SpellVariable.Get(SpellVariable.Handle.Misc_PotionChicken_FleeingMovementSpeedBonusMultiplier);
                }
                else
                {
                    v2Dir *= SpellVariable.Get(SpellVariable.Handle.Misc_PotionChicken_MovementSpeedBonusMultiplier);
                }
            }

            // Slipping keeps its own velocity in world units across frames, so input only steers
            // it gradually.
            if (xBaseStats.IsBuffActive(BaseStats.StatusEffectSource.Slipping) == true)
            {
                // Seeds the slide from the current input once the render component has passed 4
                // ticks, so a slide starts with the speed the player already had.
                if (v2Slipping == Vector2.Zero && xRenderComponent.fPassedTicks > 4.0f)
                {
                    v2Slipping = v2Dir * xBaseStats.fMovementSpeed;
                }

                float fDecline = 0.98f;
                if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.ShieldMovesFaster))
                {
                    fDecline = 0.97f;
                }

                // Decay per frame: 2%, or 3% with ShieldMovesFaster. For example, an X slide of
                // 1.0 becomes 0.98 and then 1.03 after a 0.05 push from held input.
                v2Slipping *= fDecline;

                float fAcceleration = 0.05f;
                if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.ShieldMovesFaster))
                {
                    fAcceleration = 0.15f;
                }

                // Each axis only accelerates while its magnitude is under the movement speed,
                // which caps the slide per axis. The decay can still let it shrink below.
                if (Math.Abs(v2Slipping.X) < xBaseStats.fMovementSpeed)
                {
                    v2Slipping.X += v2Dir.X * fAcceleration;
                }
                if (Math.Abs(v2Slipping.Y) < xBaseStats.fMovementSpeed)
                {
                    v2Slipping.Y += v2Dir.Y * fAcceleration;
                }

                // A small share of the transform's smooth push leaks into the slide, so knockback
                // carries into the sliding motion.
                v2Slipping += xTransform.v2SmoothPush * 0.01f;
            }
            else
            {
                v2Slipping = Vector2.Zero;
            }

            if (InLightShift == true)
            {
                if (iLightShiftPause > 0)
                {
                    iLightShiftPause--;
                }
                else
                {
                    // The light-shift push is divided by movement speed because it is multiplied
                    // back later. With speed 2, 5/2 = 2.5 becomes exactly 5 units per frame.
                    v2Dir += (((Utility.AnimationDirectionToVector2(byLightShiftDir)) * 5.0f) / xBaseStats.fMovementSpeed) + (v2ExtraPhasingMovement / xBaseStats.fMovementSpeed);
                }
            }

            if (v2Slipping != Vector2.Zero)
            {
                // Dividing by speed here means the later multiplication moves by exactly
                // v2Slipping. This replaces the input, chicken and light-shift direction for the
                // frame.
                v2Dir = v2Slipping / xBaseStats.fMovementSpeed;
            }

            // Correction only applies when the client is not trusted with its position and forced
            // syncing is on.
            if (xTransform.v2ServerPos != xTransform.v2Pos && bFullyTrustClientLocation == false && UseForceSynching == true)
            {
                float fDistance = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);

                // Tolerance grows with time since the last update and with input strength. For
                // example, 3 frames, speed 2 and diagonal magnitude 2 give (3 + 2) * 2 * 2 = 20
                // extra units before any threshold applies.
                float fOffset = (iTimeSinceLatestNetworkUpdate + 2) * xBaseStats.fMovementSpeed * fCardinalMagnitude;

                // The largest gap jumps 40% of the way and enters synch-up, which blocks normal
                // movement until the gap closes.
                if (fDistance > fMaximumAllowedLocalDistance + (float)fOffset)
                {
                    bSynchUp = true;

                    xTransform.bInSynchUp = true;
                    xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, 0.4f);
                }
                else if (fDistance > fDistanceModifierHeavy + (float)fOffset)
                {
                    // Lerp by step / distance moves a fixed length. For example, speed 2 and
                    // distance 30 give 1.5 / 30, which moves 1.5 units.
                    xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, (xBaseStats.fMovementSpeed * 0.75f) / fDistance);
                }
                else if (fDistance > fDistanceModifierStart + (float)fOffset)
                {
                    xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, (xBaseStats.fMovementSpeed / 2.0f) / fDistance);

                    // During synch-up an extra 35% jump is layered on the half-speed step to close
                    // the gap faster.
                    if (bSynchUp == true)
                    {
                        xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, 0.35f);
                    }
                }
                else
                {
                    if (bSynchUp == true)
                    {
                        // Synch-up ends only here, by snapping once within three movement steps.
                        // Until then it keeps closing by 1.5 steps per frame.
                        if (fDistance <= xBaseStats.fMovementSpeed * 3.0f)
                        {
                            xTransform.v2Pos = xTransform.v2ServerPos;
                            bSynchUp = false;
                            xTransform.bInSynchUp = false;
                        }
                        else
                        {
                            xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, (xBaseStats.fMovementSpeed * 1.5f) / fDistance);
                        }
                    }
                }

            }

            if (bSynchUp == false)
            {
                // The move is applied before the collision push, so the push resolves against the
                // new position.
                xTransform.v2Pos += v2Dir * xBaseStats.fMovementSpeed;
                xTransform.DoPushWithCollision(xBaseStats.fCurrentMoveSpeedMod, 6.0f, xCollisionComponent.xMovementCollider);

                // Only the local player's own entity, when trusted and networked, announces its
                // position. The receiver must read type, player number, X and Y in this order.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.LocalOnly && CAS.LocalPlayer.xEntity == this && bFullyTrustClientLocation == true)
                {
                    OutMessage xOutMessage = Program.game._Network_CreateMessage();				//Create a message using the protocol

                    xOutMessage.Write(NetworkMessage.MessageTypes.PlayerAnnouncesPosition);
                    xOutMessage.Write(byPlayerNumberOnServer);
                    xOutMessage.Write(xTransform.v2Pos.X);
                    xOutMessage.Write(xTransform.v2Pos.Y);

                    Program.game._Network_SendMessage(xOutMessage, SequenceChannel.Input_2, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                }
            }
        }

        /// <summary>
        /// For a remote trusted player this glides toward the last reported position. Otherwise it
        /// runs the input pipeline, with enRole choosing whether the step goes to v2ServerPos or to
        /// v2Pos.
        /// </summary>
        public void UpdatePosition(NetworkHelperInterface.NetworkRole enRole)
        {
            if (iPhasing > 0)
                return;

            if (bFullyTrustClientLocation == true && Owner != CAS.LocalPlayer)
            {
                // Locked remote players keep their current position instead of gliding.
                if (bInLockedState == true)
                    return;
                float speed = 2;
                // Fixed glide of 2 units per call. From 5 units away it moves 2, then 2, then
                // snaps at the remaining 1.
                if (Vector2.Distance(xTransform.v2Pos, xTransform.v2ServerPos) < speed)
                {
                    xTransform.v2Pos = xTransform.v2ServerPos;
                }
                else
                {
                    xTransform.v2Pos = xTransform.v2Pos + (Utility.Normalize(this.xTransform.v2ServerPos - this.xTransform.v2Pos) * speed);
                }
            }
            else
            {
                Vector2 v2Dir = new Vector2(0.0f, 0.0f);

                if (bMoveCancelable == true)
                {
                    if (xInput.bMoveUp == true && !(byInputDirection == AnimationDirection.Down && xInput.bLockStrafe == false))
                    {
                        v2Dir -= new Vector2(0.0f, 1.0f);
                    }
                    else if (xInput.bMoveDown == true)
                    {
                        v2Dir += new Vector2(0.0f, 1.0f);
                    }
                    if (xInput.bMoveLeft == true && !(byInputDirection == AnimationDirection.Right && xInput.bLockStrafe == false))
                    {
                        v2Dir -= new Vector2(1.0f, 0.0f);
                    }
                    else if (xInput.bMoveRight == true)
                    {
                        v2Dir += new Vector2(1.0f, 0.0f);
                    }
                }

                // Unlike the local path, both spellings of the flag are accepted here.
                if (CAS.IsDebugFlagSet_Release("Diagonal") || CAS.IsDebugFlagSet_Release("diagonal"))
                {
                    if (v2Dir != Vector2.Zero)
                    {
                        v2Dir = v2Dir.SafeNormalized();
                    }
                }

                if (v2Dir == Vector2.Zero)
                {
                    iFramesWithoutInput++;
                }
                else
                {
                    iFramesWithoutInput = 0;
                }

                float fMovementSpeedFactor = 1.0f;
                if (bShieldUp == true || bBowReady == true)
                {
                    fMovementSpeedFactor = MovementModInShield;
                }
                else if (xCurrentSpellCharge != null)
                {
                    fMovementSpeedFactor = MovementModInCharge;
                }
                v2Dir *= fMovementSpeedFactor;

                if (iChickenTransformCounter > 0)
                {
                    // The flee override is additionally suppressed while a jump or climb is in
                    // progress, so then the normal chicken speed multiplier applies.
                    if (iChickenFleeCounter > 0 && Utility.IsWithinRange(xRenderComponent.iActiveAnimation, 2628, 2629) //Feather fly animation
                        && this.iJumpOrClimbProgress == 0)
                    {
                        v2Dir = v2ChickenFleeDirection * SpellVariable.Get(SpellVariable.Handle.Misc_PotionChicken_FleeingMovementSpeedBonusMultiplier);
                    }
                    else
                    {
                        v2Dir *= SpellVariable.Get(SpellVariable.Handle.Misc_PotionChicken_MovementSpeedBonusMultiplier);
                    }
                }

                if (xBaseStats.IsBuffActive(BaseStats.StatusEffectSource.Slipping) == true)
                {
                    if (v2Slipping == Vector2.Zero && xRenderComponent.fPassedTicks > 4.0f)
                    {
                        v2Slipping = v2Dir * xBaseStats.fMovementSpeed;
                    }

                    float fDecline = 0.98f;

                    if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.ShieldMovesFaster))
                    {
                        fDecline = 0.97f;
                    }

                    v2Slipping *= fDecline;


                    float fAcceleration = 0.05f;

                    if (Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.ShieldMovesFaster))
                    {
                        fAcceleration = 0.15f;
                    }
                    if (Math.Abs(v2Slipping.X) < xBaseStats.fMovementSpeed)
                    {
                        v2Slipping.X += v2Dir.X * fAcceleration;
                    }

                    if (Math.Abs(v2Slipping.Y) < xBaseStats.fMovementSpeed)
                    {
                        v2Slipping.Y += v2Dir.Y * fAcceleration;
                    }

                    v2Slipping += xTransform.v2SmoothPush * 0.01f;
                }
                else
                {
                    v2Slipping = Vector2.Zero;
                }

                if (InLightShift == true)
                {
                    if (iLightShiftPause > 0)
                    {
                        iLightShiftPause--;
                    }
                    else
                    {
                        v2Dir += (((Utility.AnimationDirectionToVector2(byLightShiftDir)) * 5.0f) / xBaseStats.fMovementSpeed) + (v2ExtraPhasingMovement / xBaseStats.fMovementSpeed);
                    }
                }

                // Here the push is resolved with a fixed factor of 1 and before the step, not
                // after it as in UpdatePositionLocal.
                this.xTransform.DoPushWithCollision(1.0f, 6.0f, xCollisionComponent.xMovementCollider);

                if (v2Slipping != Vector2.Zero)
                {
                    v2Dir = v2Slipping / xBaseStats.fMovementSpeed;
                }

                if (bFullyTrustClientLocation == false || Owner == CAS.LocalPlayer)
                {
                    // Off-client, the step is applied to v2ServerPos, based on the current v2Pos.
                    // On a client the step goes straight to v2Pos, and v2ServerPos stays as last
                    // received.
                    if (enRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xTransform.v2ServerPos = xTransform.v2Pos;
                        xTransform.v2ServerPos += v2Dir * xBaseStats.fMovementSpeed;
                    }
                    else
                    {
                        xTransform.v2Pos += v2Dir * xBaseStats.fMovementSpeed;
                    }
                }

                if (xTransform.v2ServerPos != xTransform.v2Pos)
                {
                    // Eases v2Pos toward v2ServerPos by one movement step, snapping when the
                    // remaining gap is smaller than a step.
                    float fDistance = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);
                    float fIncrement = xBaseStats.fMovementSpeed;
                    Vector2 v2Direction = xTransform.v2ServerPos - xTransform.v2Pos;
                    v2Direction.Normalize();
                    // This is the absolute X of the unit direction. Between 0.2 and 0.8 the
                    // direction is diagonal-ish, for example (0.6, 0.8), and the step doubles.
                    float fDirectionRange = MathHelper.Distance(v2Direction.X, 0);
                    if (fDirectionRange < 0.8f && fDirectionRange > 0.2f)
                        fIncrement *= 2;
                    if (fDistance < fIncrement)
                        xTransform.v2Pos = xTransform.v2ServerPos;
                    else
                        xTransform.v2Pos = Vector2.Lerp(xTransform.v2Pos, xTransform.v2ServerPos, fIncrement / fDistance);
                }
                // Off-client, the drawn position always ends the frame exactly at v2ServerPos,
                // whatever the easing above did.
                if (enRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xTransform.v2Pos = xTransform.v2ServerPos;

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.LocalOnly && CAS.LocalPlayer.xEntity == this && bFullyTrustClientLocation == true)
                    {
                        OutMessage xOutMessage = Program.game._Network_CreateMessage();				//Create a message using the protocol

                        xOutMessage.Write(NetworkMessage.MessageTypes.PlayerAnnouncesPosition);
                        xOutMessage.Write(byPlayerNumberOnServer);
                        xOutMessage.Write(xTransform.v2Pos.X);
                        xOutMessage.Write(xTransform.v2Pos.Y);

                        Program.game._Network_SendMessage(xOutMessage, SequenceChannel.Input_2, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        /// <summary>
        /// Fires a beam along the facing, with damage scaled by the stored windup charges. It does
        /// nothing without a "WindupCharges" entry.
        /// </summary>
        public void DetonateWindupCharges()
        {
            // Clients never spawn the detonation.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            float fCharges;
            // The value is read through Owner.xEntity but removed from this entity's table. When
            // both are this player, a second call finds nothing until charges are stored again.
            if (Owner.xEntity.dsfArbitraryTemporaryValues.TryGetValue("WindupCharges", out fCharges))
            {
                dsfArbitraryTemporaryValues.Remove("WindupCharges");

                // Truncated to int. For example, iHybridATK50 100 with 3 charges gives 100 * 0.4 *
                // 3 = 120.
                int iDamage = (int)((xBaseStats.iHybridATK50 * 0.4f) * fCharges);

                Vector2 v2Origin, v2Start, v2End;

                v2Origin = this.xTransform.v2Pos;
                // The beam runs from 15 to 130 units ahead of the player along the facing.
                v2Start = this.xTransform.v2Pos + (Utility.AnimationDirectionToVector2(byAnimationDirection) * 15);
                v2End = this.xTransform.v2Pos + (Utility.AnimationDirectionToVector2(byAnimationDirection) * 130);

                // Origin offsets per facing place the beam's source relative to the player sprite.
                // Facings other than these four get no offset.
                if (byAnimationDirection == AnimationDirection.Up)
                {
                    v2Origin += new Vector2(0.0f, -9.0f);
                }
                else if (byAnimationDirection == AnimationDirection.Right)
                {
                    v2Origin += new Vector2(10.0f, -4.0f);
                }
                else if (byAnimationDirection == AnimationDirection.Down)
                {
                    v2Origin += new Vector2(4.0f, 1.0f);
                }
                else if (byAnimationDirection == AnimationDirection.Left)
                {
                    v2Origin += new Vector2(-10.0f, -4.0f);
                }

                Watchers.BadgeOrbitParticleEffectWatcher.Detonate(Owner, PinCodex.PinType.MagicSack);

                // The float array passes origin, start, end, facing and height at creation. The
                // same values are then also set directly on the instance.
                _Spells_SolemShieldBeam xSpellInstance = (_Spells_SolemShieldBeam)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Spells_SolemShieldBeam, this, v2Start, true, new float[]
					{v2Origin.X, v2Origin.Y, 
					v2Start.X,v2Start.Y, 
					v2End.X, v2End.Y,
					byAnimationDirection,
					xRenderComponent.fVirtualHeight});
                xSpellInstance.v2BeamOrigin = v2Origin;
                xSpellInstance.v2TargetEnd = v2End;
                xSpellInstance.v2TargetStart = v2Start;
                xSpellInstance.v2CurrentTarget = v2Start;
                xSpellInstance.byDir = byAnimationDirection;
                xSpellInstance.xAttackPhaseEnemy.xStats.v2KnockbackDirectionOverride = Utility.AnimationDirectionToVector2(xSpellInstance.byDir);
                // Side knockback is 35% of the forward vector, so hit enemies are pushed mainly
                // along the beam.
                xSpellInstance.xAttackPhaseEnemy.xStats.v2SideKnockbackOverride = Utility.AnimationDirectionToVector2(xSpellInstance.byDir) * 0.35f;
                xSpellInstance.xAttackPhaseEnemy.xStats.iBaseDamage = iDamage;
                xSpellInstance.xAttackPhaseEnemy.xStats.fKnockBack = 5.0f;
                // Copies the player's current collider layer bits onto the beam's first collider,
                // which decides what the beam can hit.
                xSpellInstance.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xCollisionComponent.ibitCurrentColliderLayer;

                xSpellInstance.cueBlastSound = Program.game.xSoundSystem.PlayCue("SolemLaserBlast", xSpellInstance.xTransform);

                xSpellInstance.delRender = new DelegateRenderComponent(xSpellInstance.RenderLine);

                // For Up, the line is drawn in depth-sorted order using a transform fixed at the
                // origin. Otherwise it is registered above the sorted layer.
                if (byAnimationDirection != AnimationDirection.Up)
                {
                    Program.game.xRenderMaster.RegisterAboveSorted(xSpellInstance.delRender);
                }
                else
                {
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(xSpellInstance.delRender);
                    xSpellInstance.delRender.xTransform = new TransformComponent(v2Origin);
                }
                // The movement collider is added only after every beam field above is set.
                xSpellInstance.AddMovementCol();
            }
        }

        /// <summary>
        /// Spends the "KineticCharges" value as a badge nova at the player's position.
        /// bFromShieldBreak is not read in this method.
        /// </summary>
        public void DetonateKineticCharges(bool bFromShieldBreak)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            float fCharges;
            if (Owner.xEntity.dsfArbitraryTemporaryValues.TryGetValue("KineticCharges", out fCharges))
            {
                dsfArbitraryTemporaryValues.Remove("KineticCharges");

                Watchers.BadgeOrbitParticleEffectWatcher.Detonate(Owner, PinCodex.PinType.WarriorBelt);

                // The charge value is the damage itself, truncated, so 37.8 gives 37.
                int iDamage = (int)fCharges;

                // ISpellInstance.iIDPool++ hands this nova the current shared id and advances the
                // counter for the next spell.
                _Spells_BadgeNovaInstance.CreateArbitraryBadgeNova(this, this.xTransform.v2Pos, iDamage, xCollisionComponent.ibitCurrentColliderLayer, ISpellInstance.iIDPool++, 1, 1f, 0, 0);
            }
        }

        /// <summary>
        /// Spends the "SwiftCharges" value as a three-slash spirit slash along the facing.
        /// </summary>
        public void DetonateSwiftCharges()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            float fCharges;
            if (Owner.xEntity.dsfArbitraryTemporaryValues.TryGetValue("SwiftCharges", out fCharges))
            {
                dsfArbitraryTemporaryValues.Remove("SwiftCharges");

                Watchers.BadgeOrbitParticleEffectWatcher.Detonate(Owner, PinCodex.PinType.Sleipnir);

                int iSlashes = 3, iRange = 55;
                // Truncated to int. For example, iHybridATK50 100 with 2 charges gives 100 * 0.26
                // * 2 = 52.
                int iDamage = (int)((xBaseStats.iHybridATK50 * 0.26f) * fCharges);

                // The instance is spawned at Vector2.Zero with no arguments. Its real origin comes
                // from v2OverrideOrigin, set next.
                _Skills_SpiritSlashInstance xInstance = (_Skills_SpiritSlashInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Skills_SpiritSlashInstance, this, Vector2.Zero, true, new float[0]);
                xInstance.v2OverrideOrigin = xTransform.v2Pos;
                xInstance.xPlayer = this.Owner;
                xInstance.v2Dir = Utility.AnimationDirectionToVector2(byAnimationDirection);
                xInstance.iLevel = 1;
                xInstance.iPowerLevel = 1;
                xInstance.iBaseDamage = iDamage;
                xInstance.iSlashes = (sbyte)iSlashes;
                xInstance.iRange = iRange;
                xInstance.fASPDFactor = 1.0f;
                xInstance.bCastFromPerfectStance = false;

                // The attack phase is built last, after damage, slashes and range are in place.
                xInstance.xAttackPhase = new AttackPhase(this);
            }
        }
    }
}
