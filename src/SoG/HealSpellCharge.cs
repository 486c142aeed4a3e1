/*
 * Runs a chargeable heal spell for one player. While the button is held, Update raises the charge
 * level once the counter, the level cap and the owner's EP allow it, and EnterNewLevel changes the
 * owner and ball animations, glows and effects for each level; from level 3 Update also pulses a
 * white flash shader. Release plays the cast animation, tells the other side through instruction 1
 * and aborts the charge. ExecuteSpellCallback does nothing on clients; elsewhere it heals the
 * caster and nearby living players and from level 3 starts a regen instance. A server also sends
 * the healed players to every remote player, and the EP cost for the reached level is then
 * removed.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace SoG
{
    /// <summary>
    /// Charge state for the light heal spell; the level, counter and cost fields it reads come from
    /// SpellCharge.
    /// </summary>
    public class HealSpellCharge : SpellCharge
    {
        // Charge related fields
        public float fFlashGrade = 0;                   ///< Used to handle flashing during full charge
        /// <summary>
        /// +1 while fFlashGrade rises toward the level's top value and -1 while it falls; Update
        /// flips it at each bound.
        /// </summary>
        public int iFlashDir = 1;                       ///< Used to handle flashing direction during fully charged
        /// <summary>
        /// Update sets the render color to this value while flashing, and Detach compares against
        /// it to decide whether the flash must be undone.
        /// </summary>
        public Color cFlashCol = Color.Azure;           ///< Used to color the entity when flashing

        /// <summary>
        /// The start level, cap and speed modifier go to the base class; only the spell type and
        /// per-level EP costs are set here.
        /// </summary>
        public HealSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Update indexes this list by the current level before leveling up, and the cast by
            // level minus one, so the five entries cover levels 0 to 4 as the step source; every
            // step costs 3 EP.
            liSPCosts = new List<int> { 3, 3, 3, 3, 3 };
            enBaseSpell = SpellCodex.SpellTypes._Magic_Light_Heal;

            this.iMaxChargeLevel = iMaxChargeLevel;
        }

        /// <summary>
        /// Only levels 2 to 5 add anything here; any other level just runs the base behaviour.
        /// bSend is true on the local or server side and false when replaying a server instruction.
        /// </summary>
        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            base.EnterNewLevel(iLevel, bSend);

            if (iLevel == 2)
            {
                // Start shimmer animation, as well as start rotating faster and faster
                if (bLocalOrServer) xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(528 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                // Starts the owner's animation slowed to 0.7; Update then adds 0.005 per tick
                // while it is below 1.1, so it takes about 80 updates to reach full speed.
                xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp = 0.7f;

                // The tick count is saved and restored around SwitchAnimation so the balls keep
                // their current phase instead of jumping when the animation changes.
                float fTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fTicks;
            }
            else if (iLevel == 3)
            {
                // Start full rotation of the balls
                float fTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fTicks;

                // Add glow
                GlowParameters gpParams = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0, 1,
                            new float[3] { 1f, 0.5f, 0.25f });
                // Levels 4 and 5 repeat this glow with the fourth GlowParameters argument and the
                // extra info values stepped up, so the glow grows with each level.
                gpParams.SetExtraInfo(1.0f, 30, 10, 0.10f, 0.5f, 130);

                // A new GlowPartial is made at each of levels 3, 4 and 5, and xGlowPartial then
                // refers to the newest one.
                xGlowPartial = new GlowPartial(5, Color.LimeGreen, gpParams);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);
            }
            else if (iLevel == 4)
            {
                // Change Glow
                GlowParameters gpParams = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0, 2,
                            new float[3] { 1f, 0.5f, 0.25f });
                gpParams.SetExtraInfo(1.0f, 30, 20, 0.2f, 0.5f, 105);

                xGlowPartial = new GlowPartial(5, Color.LimeGreen, gpParams);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                // Change ball animation appearance
                float fTicks = (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks;
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2 + 1, Animation.CancelOptions.IgnoreIfPlaying);
                (xefPowerBalls.xRenderComponent as AnimatedRenderComponent).fPassedTicks = fTicks;
            }
            else if (iLevel == 5)
            {
                // Change Glow
                GlowParameters gpParams = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0, 3,
                            new float[3] { 1f, 0.5f, 0.25f });
                gpParams.SetExtraInfo(1.0f, 30, 30, 0.30f, 0.6f, 80);

                xGlowPartial = new GlowPartial(5, Color.LimeGreen, gpParams);
                xOwnerView.xEntity.AddSmallGlow(xGlowPartial);

                // Add red ball effect
                SortedAnimated sef = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero,
                    SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff, 
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Sharing the owner's transform makes the red effect follow the player, and one
                // unit of extra virtual height draws it just above the owner; adding it to
                // lxAttachedEffects ties it to the charge like the balls.
                sef.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                sef.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
                lxAttachedEffects.Add(sef);
            }
        }

        /// <summary>
        /// Runs every tick: after the cast it only fades the flash out; before it, it handles
        /// level-ups, animation speed and the flash pulse.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (bInCast)
            {
                // Update fade to white effect
                if (fFlashGrade > 0)
                {
                    // Fades 0.05 per tick, so a grade of 0.4 at release needs about eight ticks
                    // before the effect is cleared.
                    fFlashGrade -= 0.05f;
                    xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;

                    // Done flashing back
                    if (fFlashGrade <= 0) xOwnerView.xEntity.xRenderComponent.ClearEffect();
                }

                // Returning here stops any level-up or new flash pulse once the spell is being
                // cast.
                return;
            }   // End if (bInCast)

            // Should we level up?
            if (iCounter > 25 * fChargeSpeedModifier && iChargeLevel < iMaxChargeLevel && bLocalOrServer &&
                xOwnerView.xEntity.xBaseStats.iEP >= liSPCosts[iChargeLevel])   // End conditions, enough mana to charge
            {
                // Levels up when the counter passes 25 times the speed modifier (25 at 1.0, 20 at
                // 0.8), the cap is not reached, this side is local or server, and the owner has EP
                // for liSPCosts at the current level; the counter restarts so each level waits the
                // full threshold.
                ++iChargeLevel;
                iCounter = 0;

                // bSend is true here; the other side enters the same level through instruction 2
                // with bSend false, so it does not send it back.
                EnterNewLevel(iChargeLevel, true);
            }

            // Change animation speed according to level
            if (iChargeLevel >= 2)
            {
                // Keeps raising the speed set at level 2 until it passes 1.1, then leaves it
                // there.
                if (xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp < 1.1f)
                    xOwnerView.xEntity.xRenderComponent.fAnimationTimeWarp += 0.005f;
            }

            // Do flashing if level is appropriate
            if (iChargeLevel >= 3)
            {
                // The flash swings between a bottom of 0.05 and a top set by the level: 0.2 with
                // step 0.01 at level 3, so a rise from 0.05 takes 15 ticks; 0.3 with step 0.015 at
                // level 4; 0.4 with step 0.02 at level 5.
                float flashTop = 0.2f, flashBottom = 0.05f, fGrade = 0.01f;
                
                // Determine flashing according to level
                if (iChargeLevel == 4)
                {
                    flashTop = 0.3f;
                    fGrade = 0.015f;
                }

                else if (iChargeLevel == 5)
                {
                    flashTop = 0.4f;
                    fGrade = 0.02f;
                }

                // Handle flashing according to direction
                if (iFlashDir == 1)
                {
                    fFlashGrade += fGrade;

                    // Clamping to the top keeps an overshoot from carrying into the next half of
                    // the pulse.
                    if (fFlashGrade > flashTop)
                    {
                        iFlashDir = -1;
                        fFlashGrade = flashTop;
                    }
                }

                else
                {
                    fFlashGrade -= fGrade;

                    if (fFlashGrade < flashBottom)
                    {
                        iFlashDir = 1;
                        fFlashGrade = flashBottom;
                    }
                }

                // Writing cFlashCol every tick marks the render component as flashing, which
                // Detach relies on.
                xOwnerView.xEntity.xRenderComponent.cColor = cFlashCol;
                xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            // Instruction 1 (release) and instruction 2 (new level) both run only where
            // bLocalOrServer does not hold. Each side thus acts on the message the other side
            // sent.
            if (byInstructionID == 1)
            {
                // Release
                if (!bLocalOrServer) Release();
            }

            else if (byInstructionID == 2)
            {
                // Enter new level
                if (!bLocalOrServer) EnterNewLevel((int)afParams[0], false);
            }
        }

        /// <summary>
        /// Adds nothing to the base abort; Release calls it right after starting the cast
        /// animation.
        /// </summary>
        public override void Abort()
        {
            base.Abort();
        }

        public override void Detach()
        {
            base.Detach();

            // Only when the flash color is still set is the color reset to white and the shader
            // cleared, so a charge that never reached level 3 leaves the render state untouched.
            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        /// <summary>
        /// Starts the charge: the owner plays the ball-appearing animation and the power-ball
        /// effect is spawned and attached.
        /// </summary>
        public override void Enter(PlayerView xOwnerView)
        {
            base.Enter(xOwnerView);

            // Start balls appearing
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying
                , 1.0f + (1.0f - fChargeSpeedModifier));
            // The speed argument 1 + (1 - fChargeSpeedModifier) is 1.0 at modifier 1 and 1.2 at
            // 0.8, so faster charging also plays faster.
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            
            // The balls share the owner's transform and draw one unit higher so they move with and
            // over the player.
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
            lxAttachedEffects.Add(xefPowerBalls);
        }

        public override void Release()
        {
            // bCasted is set at the end of the cast callback, so a Release after that does
            // nothing.
            if (bCasted) return;

            base.Release();
            // Instruction 1 is what InstructionsFromServer answers with Release on the other side.
            SendClientInstruction(1);

            // Play Animation, and cast Callback
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(900 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

            // Abort follows the cast animation switch, ending the charge state while the cast
            // plays.
            Abort();
        }

        public override void ExecuteSpellCallback()
        {
            // On a client nothing happens here, so healing, regen and the EP cost stay with the
            // server or single player.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client) return;

            // Every affected player gets 12 HP within a 50-unit circle around the caster's
            // position.
            float fHealRadius = 50f;
            ushort usHealAmount = 12;
            Game1 xGame = Program.GetTheGame();

            // Play casted sound
            xGame.xSoundSystem.PlayCue("Spells_Heal", xOwnerView.xEntity.xTransform);

            // Handle pillar effect
            // Add to caster
            SortedAnimated saf = xGame._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealPillarFront,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // Each healed player gets a front and back pillar pair bound to that player's
            // transform and render component; the caster's pair is made here, before the loop.
            saf.xParentRC = xOwnerView.xEntity.xRenderComponent;
            saf.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;

            SortedAnimated saf2 = xGame._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealPillarBack,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            saf2.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            saf2.xParentRC = xOwnerView.xEntity.xRenderComponent;
            
            // Players affected by heal spell
            List<PlayerView> lPlayersAffected = new List<PlayerView>();
            
            // Add to affected players
            foreach (PlayerView pViewPlayer in xGame.dixPlayers.Values)
            {
                // If dead, skip
                if (pViewPlayer.xViewStats.bIsDead) continue;

                // Add to caster special
                if (pViewPlayer == xOwnerView)
                {
                    // The caster is healed whenever alive, without the distance check, and skips
                    // the loop's pillar code since it already has its pair.
                    lPlayersAffected.Add(pViewPlayer);
                    xGame._Player_Heal(pViewPlayer, usHealAmount);
                    continue;
                }

                // If inside region, add
                if (Vector2.Distance(pViewPlayer.xEntity.xTransform.v2Pos, xOwnerView.xEntity.xTransform.v2Pos) <= fHealRadius)
                {
                    // Players within the radius, inclusive, are healed and stored in the list the
                    // regen instance and network message use.
                    lPlayersAffected.Add(pViewPlayer);
                    xGame._Player_Heal(pViewPlayer, usHealAmount);

                    // Handle pillar effect
                    saf = xGame._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealPillarFront,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    saf.xParentRC = pViewPlayer.xEntity.xRenderComponent;
                    saf.xRenderComponent.xTransform = pViewPlayer.xEntity.xTransform;

                    saf2 = xGame._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealPillarBack,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    saf2.xRenderComponent.xTransform = pViewPlayer.xEntity.xTransform;
                    saf2.xParentRC = pViewPlayer.xEntity.xRenderComponent;
                }
            }

            // Handle heal regen part
            if (iChargeLevel >= 3)
            {
                // From charge level 3, a HealRegen spell instance is added on the caster and the
                // cast type is assumed to be _Spells_HealInstance.
                _Spells_HealInstance shInstance = 
                    (_Spells_HealInstance)xGame._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Light_HealRegen, xOwnerView.xEntity, Vector2.Zero, false);

                // Set necessary info
                shInstance.xCastedPlayer = xOwnerView;
                // Integer division gives 12 / 5 = 2 per regen heal.
                shInstance.iHealAmount = (ushort)(usHealAmount / 5);
                shInstance.iTimeToLive = 300;
                shInstance.iHealInterval = 60;
                // The instance receives this same list object, so it acts on exactly the players
                // healed above.
                shInstance.lxAffectedPlayers = lPlayersAffected;

                // Add healing glimmer effect and glow to all players affected
                foreach (PlayerView pViewPlayer in lPlayersAffected)
                {
                    SortedAnimated saf3x = xGame._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Light_HealRegenGlimmer,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    saf3x.xRenderComponent.xTransform = pViewPlayer.xEntity.xTransform;
                    saf3x.xParentRC = pViewPlayer.xEntity.xRenderComponent;

                    // Glow
                    GlowParameters gpParams = new GlowParameters(Color.White, new Vector2(0.006666667f, 0.006666667f), 0, 2,
                        new float[3] { 1f, 0.5f, 0.25f });
                    gpParams.SetExtraInfo(1.0f, 30, 30, 0.5f, 1.0f, 60);

                    // The glow's duration is the instance's iTimeToLive, 300, so it lasts as long
                    // as the regen is set to.
                    pViewPlayer.xEntity.AddSmallGlow(new GlowPartial(shInstance.iTimeToLive, Color.LightGreen, gpParams));
                }
            }

            // Send server info if needed
            if (xGame.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // Only a server sends; the local player is skipped since this side already ran the
                // heal.
                foreach (PlayerView pView in xGame.dixPlayers.Values)
                {
                    // Skip self
                    if (pView == xGame.xLocalPlayer) continue;

                    // Message layout: byte 255, byte 0 for a heal message, the affected count as a
                    // byte, then each affected player's connection identifier.
                    OutMessage om = xGame._Network_CreateMessage();

                    // Write ID in all messages
                    om.Write((byte)255);

                    // This is a healspell message, write player identifiers
                    om.Write((byte)0);
                    om.Write((byte) lPlayersAffected.Count);

                    foreach (PlayerView pViewAffected in lPlayersAffected)
                    {
                        om.Write(pViewAffected.iConnectionIdentifier);
                    }

                    // Sent on channel 18 as reliable ordered, so each heal message arrives and in
                    // sequence.
                    xGame._Network_SendMessage(om, pView, 18, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                }
            }

            // Set necessary info
            xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[iChargeLevel - 1]);

            // The EP removed just above is liSPCosts at level minus one, so level 3 charges
            // liSPCosts[2]; after bCasted is set, Release returns at once.
            bCasted = true;
        }
    }
}
