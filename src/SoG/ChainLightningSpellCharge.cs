/*
 * Runs the charge-up and release of the wind chain lightning spell for one player view. While the
 * spell is held, it raises the charge level on a counter and an EP budget, and it drives the
 * owner's animation speed, glow and white flash shader. Enter attaches the power-ball effect.
 * Update advances levels through EnterNewLevel. Release plays the cast animation and sends
 * instruction 1 to remote copies. ExecuteSpellCallback spawns the lightning instances and removes
 * EP. The local owner or server decides level changes and releases, and remote copies follow them
 * through InstructionsFromServer. Clients return from ExecuteSpellCallback right after calling
 * _Player_MagicalSpellCast, so spawning and EP removal happen only in non-client roles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Charge state lives in base-class fields such as iChargeLevel, iCounter, bInCast, bCasted and
    /// xOwnerView; this subclass adds only the three flash-pulse fields below.
    /// </summary>
    public class ChainLightningSpellCharge : SpellCharge
    {
        /// <summary>
        /// Value written to the shader's WhiteGrade parameter. While charging at level 3 or higher
        /// it bounces between 0.05 and a level-dependent maximum. Once casting begins it fades by
        /// 0.05 per update.
        /// </summary>
        public float fFlashGrade;
        /// <summary>
        /// Direction of the pulse: 1 raises fFlashGrade and -1 lowers it. Update flips it when a
        /// bound is crossed.
        /// </summary>
        public int iFlashDir = 1;
        /// <summary>
        /// Tint applied to the owner during the pulse. Detach compares the owner's current colour
        /// against it to decide whether to reset the tint.
        /// </summary>
        public Color cFlashCol = Color.Goldenrod;

        /// <summary>
        /// Hands the level range and speed modifier to the base, then fills the cost table and
        /// spell identity before OnConstructed runs.
        /// </summary>
        public ChainLightningSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Entry n is the EP needed to go from level n to level n+1. Update checks that entry
            // before raising the level, and ExecuteSpellCallback removes liSPCosts[level - 1],
            // which is the same entry. The trailing 0 makes reaching level 5 free of the EP check,
            // and a level-5 cast removes nothing.
            liSPCosts = new List<int> { SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_EPL1),
                                        SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_EPL2),
                                        SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_EPL3),
                                        SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_EPL4),
                                        0 };

            // Passed to _Player_MagicalSpellCast when the spell fires.
            enBaseSpell = SpellCodex.SpellTypes._Magic_Wind_ChainLightning;
            this.iMaxChargeLevel = iMaxChargeLevel;
            bIsMagicSpell = true;

            // Called last so that it runs after the costs and base spell above are set.
            OnConstructed();
        }



        /// <summary>
        /// Applies the visual changes for entering iLevel, then passes the level to the base. bSend
        /// is true when Update raises the level and false when a remote copy mirrors instruction 2.
        /// </summary>
        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            if (iLevel == 2)
            {
                // Only the local owner or server restarts the owner's charge animation, and only
                // while the owner's move can be cancelled. The animation id is 528 plus the facing
                // direction.
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

                // Slows the owner's animation to 0.7. Update then adds 0.005 per update until it
                // reaches 1.1, which takes about 80 updates.
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;

                // The power-ball effect's elapsed ticks are saved and restored around the switch,
                // so the new ball animation continues from the same point instead of restarting.
                // The animation index is the level minus one.
                float fTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fTicks;
            }
            else if (iLevel == 3)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

                float fTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fTicks;

                // Levels 3, 4 and 5 each build a stronger glow: the fourth argument rises 1, 2, 3
                // and the extra-info values change per level. The Vector2 works out to 1/150,
                // about 0.0067, on both axes.
                GlowParameters xpar = new GlowParameters(Color.White, new Vector2((1.0f / 6.0f) / 25.0f), 0.0f, 1,
                    new float[] { 1.0f, 0.5f, 0.25f });

                xpar.SetExtraInfo(1.0f, 30, 10, 0.1f, 0.5f, 130);

                // Replaces the stored glow partial with the new one before it is added to the
                // owner.
                xGlowPartial = new GlowPartial(5, Color.Yellow, xpar);

                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            else if (iLevel == 4)
            {
                if (bLocalOrServer && xOwnerView.xEntity.bMoveCancelable)
                {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

                GlowParameters xpar = new GlowParameters(Color.White, new Vector2((1.0f / 6.0f) / 25.0f), 0.0f, 2,
                  new float[] { 1.0f, 0.5f, 0.25f });
                xpar.SetExtraInfo(1.0f, 30, 20, 0.2f, 0.5f, 105);

                xGlowPartial = new GlowPartial(5, Color.Yellow, xpar);

                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                float fTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fTicks;

                // Level 4 adds a red buff effect that is given the owner's transform and drawn one
                // unit of virtual height above the owner. It is kept in lxAttachedEffects
                // alongside the power balls.
                IEffect xefRedBuff = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff_Air, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xefRedBuff.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                xefRedBuff.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;

                lxAttachedEffects.Add(xefRedBuff);
            }
            else if (iLevel == 5)
            {
                // Level 5 only strengthens the glow; the owner and power-ball animations stay as
                // level 4 left them.
                GlowParameters xpar = new GlowParameters(Color.White, new Vector2((1.0f / 6.0f) / 25.0f), 0.0f, 3,
                    new float[] { 1.0f, 0.5f, 0.25f });
                xpar.SetExtraInfo(1.0f, 30, 30, 0.3f, 0.6f, 80);

                xGlowPartial = new GlowPartial(5, Color.Yellow, xpar);

                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }

            // The base call comes after the visuals, with bSend passed through unchanged.
            base.EnterNewLevel(iLevel, bSend);
        }

        /// <summary>
        /// Empty override, so the base idle behaviour never runs for this charge.
        /// </summary>
        public override void PlayIdle()
        {
            //Don't idle
        }

        public override void Update()
        {
            // Base update runs first, before either the post-cast fade or the charge logic below.
            base.Update();

            // While casting, only the flash fade runs and the method returns, so no level is
            // gained and the pulse stops. Example: a grade of 0.4 drops by 0.05 per update and
            // reaches 0 after 8 updates, at which point the effect is cleared.
            if (bInCast)
            {
                if (fFlashGrade > 0)
                {
                    fFlashGrade -= 0.05f;
                    xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;

                    if (fFlashGrade <= 0)
                    {
                        xOwnerView.xEntity.xRenderComponent.ClearEffect();
                    }
                }

                return;
            }



            // Raises the level once iCounter passes 28 times the speed modifier (28 at 1.0, 14 at
            // 0.5). The level must be below the maximum, the code must be running on the local
            // owner or server, and the owner must hold the EP listed for the next level. Remote
            // copies get their levels through instruction 2 instead.
            if (iCounter > 28 * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel && bLocalOrServer && xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])
            {
                iChargeLevel += 1;

                // The counter restarts so that each further level needs a full wait.
                iCounter = 0;

                EnterNewLevel(iChargeLevel, true);
            }

            // Brings the animation speed back up after the 0.7 slowdown from level 2, stopping at
            // 1.1.
            if (iChargeLevel >= 2 && xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
            {
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
            }


            if (iChargeLevel >= 3)
            {

                // Pulse bounds per level: level 3 steps 0.01 between 0.05 and 0.2, level 4 steps
                // 0.015 up to 0.3, and level 5 steps 0.02 up to 0.4. At level 3 a full climb from
                // 0.05 to 0.2 takes about 15 updates.
                float fMax = 0.2f;
                float fMin = 0.05f;
                float fFlashMod = 0.01f;

                if (iChargeLevel == 4)
                {
                    fMax = 0.3f;
                    fFlashMod = 0.015f;
                }
                else if (iChargeLevel == 5)
                {
                    fMax = 0.4f;
                    fFlashMod = 0.02f;
                }


                // When a bound is crossed, the grade is clamped to that bound and the direction
                // flips, so the grade bounces instead of overshooting.
                if (iFlashDir == 1)
                {
                    fFlashGrade += fFlashMod;

                    if (fFlashGrade > fMax)
                    {
                        iFlashDir = -1;
                        fFlashGrade = fMax;
                    }
                }
                else
                {
                    fFlashGrade -= fFlashMod;

                    if (fFlashGrade < fMin)
                    {
                        iFlashDir = 1;
                        fFlashGrade = fMin;
                    }
                }

                // Tint and shader are reapplied every update at level 3 and above. This tint value
                // is what Detach checks.
                xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;

                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);
            // Instruction 1 releases the spell only on remote copies, since the local owner or
            // server has already released. Instruction 2 mirrors a level change on remote copies,
            // with bSend false so the change is not sent back.
            if (byInstructionID == 1)
            {
                if (!bLocalOrServer)
                {
                    Release();
                }
            }
            else if (byInstructionID == 2)
            {
                if (!bLocalOrServer)
                {
                    // The new level arrives as a float in the first parameter and is truncated to
                    // an int.
                    EnterNewLevel((int)afParams[0], false);
                }
            }

        }

        /// <summary>
        /// Adds nothing to the base. Release calls it right after starting the cast animation.
        /// </summary>
        public override void Abort()
        {
            base.Abort();
        }

        /// <summary>
        /// Resets the tint to white and clears the shader only while the owner still carries
        /// cFlashCol. A colour set after the pulse, such as the white set in OnAnimationCallback,
        /// is left in place along with its effect.
        /// </summary>
        public override void Detach()
        {
            base.Detach();

            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }


        /// <summary>
        /// Starts the charge: plays animation 520 plus direction at speed 1 + (1 -
        /// fChargeSpeedModifier), so a modifier of 0.8 gives 1.2. It then creates the power-ball
        /// effect that EnterNewLevel switches later.
        /// </summary>
        public override void Enter(PlayerView xOwnerView)
        {
            base.Enter(xOwnerView);

            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1 + (1 - fChargeSpeedModifier));
            // The balls take the owner's transform and sit one unit of virtual height above the
            // owner. lxAttachedEffects holds them with the other charge effects.
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Air, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;

            lxAttachedEffects.Add(xefPowerBalls);
        }

        /// <summary>
        /// Once ExecuteSpellCallback has set bCasted, Release returns at once. Otherwise it sends
        /// instruction 1 so remote copies run Release themselves, plays animation 532 plus
        /// direction at the owner's cast speed factor, and ends the charge with Abort.
        /// </summary>
        public override void Release()
        {
            if (bCasted) return;

            base.Release();

            SendClientInstruction(1);

            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(532 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, xOwnerView.xEntity.xBaseStats.fCastSPDFactor);

            Abort();
        }


        /// <summary>
        /// From level 2 on, the callback flashes the owner, tints it white and spawns back and
        /// front cast effects at its position. Their virtual height is raised by the owner's height
        /// so they draw relative to it. Level 1 gets none of this.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (iChargeLevel >= 2)
            {
                xOwnerView.xEntity.SetWhateverFlash(10, 5);
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;

                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Air_Back, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight +=
                    xOwnerView.xEntity.xRenderComponent.fVirtualHeight;

                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_ChargeCast_Air_Front, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight +=
                    xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
        }

        /// <summary>
        /// Fires the spell. Visuals and _Player_MagicalSpellCast run in every role, while instance
        /// spawning, damage setup, EP removal and bCasted happen only outside the client role.
        /// </summary>
        public override void ExecuteSpellCallback()
        {
            #region Level 4 Cast Effect

            // Level 4 gets one extra cast effect placed one unit below the owner's position.
            if (iChargeLevel == 4)
            {
                SortedAnimated xBackEffect =
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos + new Vector2(0, 1), SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ChainLightningCast_Level4, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                xBackEffect.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
            }
            #endregion

            Program.game._Player_MagicalSpellCast(xOwnerView, iChargeLevel, enBaseSpell);

            // Clients stop here, so nothing below runs on a client, including setting bCasted.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            int iPowerLevel = iChargeLevel;

            float fCurrentMovementModifier = xOwnerView.xEntity.xBaseStats.fCastSPDFactor;

            // Speed given to spawned instances: 3 at level 1 and 4 from level 2 on.
            float fVelo = 3.0f;


            // Single-instance casts start 8 units above the owner, while level-4 and higher
            // instances start at the owner's position.
            Vector2 v2OriginModifier_Cast = new Vector2(0.0f, -8);
            #region SpawnCastEffect
            OutMessage xOutMessage1;
            // In the server role, sends the caster's connection id and facing on the
            // spawned-effects channel, reliable and ordered.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                xOutMessage1 = Program.game._Network_CreateMessage();
                xOutMessage1.Write(NetworkMessage.MessageTypes.CoopCode);
                xOutMessage1.Write(UserMessageType.PlayerCasts);
                xOutMessage1.Write(xOwnerView.iConnectionIdentifier);
                xOutMessage1.Write(xOwnerView.xEntity.byAnimationDirection);
                Program.game._Network_SendMessage(xOutMessage1, SequenceChannel.SpawnedEffects_9, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
            // Each facing gets its own cast effect placement. Directions 1, 2 and 3 each use their
            // own offset, an animation index equal to the direction, and sit 3 units higher. Any
            // other direction uses animation 0 and offset (4, -11) and sits 2 units lower.
            if (xOwnerView.xEntity.byAnimationDirection == 1)
            {
                SortedAnimated xBackEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ChainLightningCast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xBackEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(3, -7);

                xBackEffect.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                (xBackEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                xBackEffect.xRenderComponent.fVirtualHeight += 3;
            }
            else if (xOwnerView.xEntity.byAnimationDirection == 2)
            {
                SortedAnimated xBackEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ChainLightningCast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xBackEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(-7, -8);

                xBackEffect.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                (xBackEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                xBackEffect.xRenderComponent.fVirtualHeight += 3;
            }
            else if (xOwnerView.xEntity.byAnimationDirection == 3)
            {
                SortedAnimated xBackEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ChainLightningCast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xBackEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(-3, -7);

                xBackEffect.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                (xBackEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                xBackEffect.xRenderComponent.fVirtualHeight += 3;
            }
            else
            {
                SortedAnimated xBackEffect = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwnerView.xEntity.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_ChainLightningCast, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xBackEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(4, -11);
                xBackEffect.xRenderComponent.fVirtualHeight += xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                xBackEffect.xRenderComponent.fVirtualHeight -= 2;
                (xBackEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            }
            #endregion

            if (iChargeLevel >= 2)
            {
                fVelo = 4.0f;
            }

            #region Level3 And Below
            // Base damage from magic attack: 1.4x at levels 1 and 5, 2.25x at 2, 2.9x at 3 and
            // 3.65x at 4. Spell level then adds 2% per level plus 2 flat per level, followed by a
            // final 15%. Example: iMATK 100 at level 1 with iSpellLevel 5 gives 140, then 154 + 10
            // = 164, then 188.
            int iMATKMod = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 1.4f);

            if (iChargeLevel == 2)
            {
                iMATKMod = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 1.5f * 1.5f);
            }
            else if (iChargeLevel == 3)
            {
                iMATKMod = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 2.9f);
            }
            else if (iChargeLevel == 4)
            {
                iMATKMod = (int)(xOwnerView.xEntity.xBaseStats.iMATK * 3.65f);
            }

            iMATKMod = (int)(iMATKMod * (1 + (0.02f * iSpellLevel))) + iSpellLevel * 2;

            iMATKMod = (int)(iMATKMod * 1.15f);

            // Handed to each instance as fReductionPerHit.
            float fVerticalModifier = 0.3f;
            // Decides whether EP is removed at the end.
            bool bCastSuccesful = false;

            // Levels 1 to 3 spawn a single instance that takes the owner's facing and a maximum
            // distance of 160.
            if (iChargeLevel < 4)
            {
                _Spells_ChainLightningInstance xInstance;
                xInstance = (_Spells_ChainLightningInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance((SpellCodex.SpellTypes)(UInt16)SpellCodex.SpellTypes._Magic_Wind_ChainLightning, xOwnerView.xEntity, xOwnerView.xEntity.xTransform.v2Pos + v2OriginModifier_Cast, true, fVelo, xOwnerView.xEntity.xRenderComponent.fVirtualHeight, iChargeLevel);
                xInstance.iPowerLevel = iPowerLevel;
                xInstance.xSpellOwner = xOwnerView.xEntity;
                xInstance.fVelocity = fVelo;
                xInstance.fCSPDFactor = fCurrentMovementModifier;
                xInstance.byDir = xOwnerView.xEntity.byAnimationDirection;

                // Both attack phases copy the owner's movement collider layers. Enemies and
                // dynamic environment are always hit, and players only when PvP is enabled.
                xInstance.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xInstance.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xOwnerView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;
                xInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

                xInstance.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Wind;
                xInstance.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;

                xInstance.fReductionPerHit = fVerticalModifier;

                xInstance.fMaxDistance = 160;

                if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
                {
                    xInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
                }

                xInstance.xAttackPhaseEnemy.xStats.fKnockBack = 2;

                xInstance.iFullDamage = iMATKMod;
                // In this branch the cast counts as successful, and so costs EP, only when
                // PreCheck returns non-null.
                bCastSuccesful = xInstance.PreCheck() != null;

                // Bounce count and extra armour penetration come from per-level spell variables;
                // level 1 gets no extra penetration.
                if (iChargeLevel == 1)
                {
                    xInstance.iMaxHits = SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_BouncesL1);
                }
                else if (iChargeLevel == 2)
                {
                    xInstance.iMaxHits = SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_BouncesL2);

                    xInstance.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level2);
                }
                else if (iChargeLevel == 3)
                {
                    xInstance.iMaxHits = SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_BouncesL3);

                    xInstance.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3);
                }

                // The instance draws at the owner's height with bReSortHeight set.
                xInstance.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                xInstance.xRenderComponent.bReSortHeight = true;
            }
            #endregion
            else
            {
                #region x Instances
                // Level 4 and above: count targets within 13 * 15 = 195 units, then spawn
                // instances limited by both iInstances and that count.
                int iInstances = SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_MaxInstancesL4);

                float fMaxDistance = 13.0f * 15;

                int iCurrentTargetCount = 0;

                // An enemy counts if it is not destroyed or defeated, has HP above 0, is not
                // untargetable and is in range. If it has hitboxes, its combat group must be
                // active and at least one hitbox must pass ComparePrerequisites against the
                // owner's movement collider. An enemy with no hitboxes skips that check.
                foreach (Enemy xEnemy in Program.game.dixEnemyList.Values)
                {
                    if (!xEnemy.bToBeDestroyed && xEnemy.xBaseStats.iHP > 0 && !xEnemy.bDefeated)
                    {
                        bool bActive = false;
                        foreach (Collider col in xEnemy.xCollisionComponent.lxHitboxColliders)
                        {
                            if (col.ComparePrerequisites(xOwnerView.xEntity.xCollisionComponent.xMovementCollider))
                            {
                                bActive = true;
                            }
                        }
                        if (xEnemy.xCollisionComponent.lxHitboxColliders.Count <= 0 || (xEnemy.xCollisionComponent.IsGroupActive(CollisionComponent.ColliderGroup.Combat) && bActive))
                        {
                            if (!xEnemy.xBaseStats.bUntargetable)
                            {
                                float fDistance = Vector2.Distance(xEnemy.xTransform.v2Pos, xOwnerView.xEntity.xTransform.v2Pos);

                                if (fDistance < fMaxDistance)
                                {
                                    iCurrentTargetCount++;
                                }
                            }
                        }
                    }
                }

                // Additional enemy parts are scanned only when no whole enemy qualified. A part
                // counts when its hitbox is null or passes the prerequisite check, and its parent
                // has HP above 0, is not defeated and lacks ultimate guard.
                if (iCurrentTargetCount == 0)
                {
                    foreach (Enemy.EnemyPart xPart in Program.game.xEntityMaster.lxAdditionalEnemyParts)
                    {
                        Enemy xEnemy = xPart.xParentEnemy;

                        if (!xPart.bToBeDestroyed)
                        {
                            if (xPart.colHitbox == null || xPart.colHitbox.ComparePrerequisites(xOwnerView.xEntity.xCollisionComponent.xMovementCollider))
                            {
                                if (!xEnemy.xBaseStats.bUltimateGuard && xEnemy.xBaseStats.iHP > 0 && xEnemy != null && !xEnemy.bDefeated)
                                {
                                    float fDistance = Vector2.Distance(xPart.xTransform.v2Pos, xOwnerView.xEntity.xTransform.v2Pos);

                                    if (fDistance < fMaxDistance && fDistance < fMaxDistance)
                                    {
                                        iCurrentTargetCount++;
                                    }
                                }
                            }
                        }
                    }
                }

                // Collects the instances spawned so far, so each new instance can be given the
                // ones to avoid on its first shot.
                List<_Spells_ChainLightningInstance> lxSpawnedLightning = new List<_Spells_ChainLightningInstance>();

                // iInstances is halved after each spawn, so the limit shrinks as i grows. Example:
                // starting at 4 with 10 targets, i = 0 spawns (the limit becomes 2), i = 1 spawns
                // (the limit becomes 1), and i = 2 stops, giving 2 instances. Starting at 16 gives
                // 3.
                for (int i = 0; i < iInstances && i < iCurrentTargetCount; i++)
                {
                    _Spells_ChainLightningInstance xInstance;

                    // Only the first instance uses the shorter call. Later ones pass an extra 0
                    // and are marked silent.
                    if (i == 0)
                    {
                        xInstance = (_Spells_ChainLightningInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance((SpellCodex.SpellTypes)(UInt16)SpellCodex.SpellTypes._Magic_Wind_ChainLightning, xOwnerView.xEntity, xOwnerView.xEntity.xTransform.v2Pos, true, fVelo, xOwnerView.xEntity.xRenderComponent.fVirtualHeight, iChargeLevel);
                    }
                    else
                    {
                        xInstance = (_Spells_ChainLightningInstance)Program.GetTheGame()._EntityMaster_AddSpellInstance((SpellCodex.SpellTypes)(UInt16)SpellCodex.SpellTypes._Magic_Wind_ChainLightning, xOwnerView.xEntity, xOwnerView.xEntity.xTransform.v2Pos, true, fVelo, xOwnerView.xEntity.xRenderComponent.fVirtualHeight, iChargeLevel, 0);

                        xInstance.bSilent = true;

                    }

                    xInstance.iPowerLevel = iPowerLevel;
                    xInstance.xSpellOwner = xOwnerView.xEntity;
                    xInstance.fCSPDFactor = fCurrentMovementModifier;
                    xInstance.fVelocity = fVelo;
                    xInstance.byDir = xOwnerView.xEntity.byAnimationDirection;

                    xInstance.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers = xInstance.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xOwnerView.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;
                    xInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
                    xInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

                    xInstance.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Wind;
                    xInstance.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Magical;

                    xInstance.fReductionPerHit = fVerticalModifier;

                    xInstance.fMaxDistance = fMaxDistance;
                    // Negative start timers stagger the instances: 0 for the first, -2 for the
                    // second, -4 for the third.
                    xInstance.iExistTimer = -i * 2;

                    // The owner's temporary spell crit bonus goes to the first instance and is
                    // then reset to 1 and 0, so later instances in this loop get 1 and 0.
                    xInstance.fCritMultiplier = xOwnerView.xEntity.xBaseStats.fSpellTemporaryCritChanceBonusModifier;
                    xInstance.iCritBonusFlat = xOwnerView.xEntity.xBaseStats.iSpellTemporaryCritChanceBonus;

                    xOwnerView.xEntity.xBaseStats.fSpellTemporaryCritChanceBonusModifier = 1;
                    xOwnerView.xEntity.xBaseStats.iSpellTemporaryCritChanceBonus = 0;


                    if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
                    {
                        xInstance.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
                    }

                    xInstance.xAttackPhaseEnemy.xStats.fKnockBack = 2;

                    // Each later instance gets a third of the previous damage under integer
                    // division, for example 188, 62, 20.
                    xInstance.iFullDamage = iMATKMod;

                    iMATKMod /= 3;
                    iInstances /= 2;

                    // Bounce count and armour penetration are read per level from spell variables,
                    // as in the single-instance branch.
                    if (iChargeLevel == 1)
                    {
                        xInstance.iMaxHits = SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_BouncesL1);
                    }
                    else if (iChargeLevel == 2)
                    {
                        xInstance.iMaxHits = SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_BouncesL2);

                        xInstance.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level2);
                    }
                    else if (iChargeLevel == 3)
                    {
                        xInstance.iMaxHits = SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_BouncesL3);

                        xInstance.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3);
                    }
                    else if (iChargeLevel == 4)
                    {
                        xInstance.iMaxHits = SpellVariable.GetInt(SpellVariable.Handle.Spells_ChainLightning_BouncesL4);

                        xInstance.xAttackPhaseEnemy.xStats.fArmorPenetration += SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);
                    }

                    xInstance.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight;
                    xInstance.xRenderComponent.bReSortHeight = true;

                    // ToList takes a snapshot, so instance i avoids exactly the i instances
                    // spawned before it and none added later.
                    xInstance.lxAvoidFirstShot = lxSpawnedLightning.ToList();
                    lxSpawnedLightning.Add(xInstance);
                }

                // In this branch success depends only on having found at least one target, not on
                // PreCheck.
                if (iCurrentTargetCount > 0)
                {
                    bCastSuccesful = true;
                }

                #endregion
            }

            // EP is removed only on success, using the same table entry that Update checked before
            // granting this level.
            if (bCastSuccesful)
            {
                xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[iChargeLevel - 1]);
            }

            // Set on every non-client cast, even an unsuccessful one; after this, Release returns
            // immediately.
            bCasted = true;
        }
    }
}
