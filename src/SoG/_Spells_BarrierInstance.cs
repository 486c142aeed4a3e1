/*
 * Runs a per-player barrier spell: it attaches a bubble effect to the player's entity, writes the
 * barrier strength into the entity's iBarrierHP, and each frame compares that HP with the last
 * seen value to count hits, fade the bubble, flash near expiry and end the spell. Init reads its
 * settings from the init floats and calls Spawn, or flags itself for destruction when no player
 * view is found. Refresh, Break and PerfectGuard send instructions 0, 1 and 2 to clients, and
 * InstructionsFromServer maps those ids back to the same methods. OnDestroy zeroes the player's
 * barrier HP and flags any bubble still held.
 */
using Microsoft.Xna.Framework;
using Lidgren.Network;
using Microsoft.Xna.Framework.Graphics;
using SoG.Lighting;
namespace SoG
{
    public class _Spells_BarrierInstance : ISpellInstance
    {
        #region Spell Instance Var

        public PlayerView xPlayer;
        public int iExistTimer;
        public SortedAnimated xBubble;
        public int iGuardAmount;
        public int iTimesHit;
        /// <summary>
        /// Countdown between expiry warning flashes; it drops every frame, and a flash fires once
        /// it reaches zero or below.
        /// </summary>
        public int iNextFlash;
        /// <summary>
        /// Barrier HP seen after the last processed hit; a lower current value in Update counts as
        /// a new hit.
        /// </summary>
        private int iBarrierStrengthLastFrame;
        /// <summary>
        /// Frames left of the brighter alpha after a hit, counted down only once the bubble has
        /// reached its steady transparency.
        /// </summary>
        private int iHitMos;
        public int iGotYouCoveredPoints;
        #endregion

        #region Utility

        /// <summary>
        /// Scans every active spell instance and returns the first barrier bound to this view that
        /// is not already flagged for destruction, or null when there is none.
        /// </summary>
        public static _Spells_BarrierInstance GetActiveInstanceOfPlayer(PlayerView xView)
        {
            foreach (var inst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if(inst is _Spells_BarrierInstance && (inst as _Spells_BarrierInstance).xPlayer == xView && !inst.bToBeDestroyed)
                {
                    return inst as _Spells_BarrierInstance;
                }
            }

            return null;
        }
        #endregion
        /// <summary>
        /// Starts true, so PerfectGuard can restore strength only after a Refresh clears it, and
        /// then only once per refresh.
        /// </summary>
        public bool bPerfectGuardBreakGuardUsed = true;
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Init floats in order: guard amount, player number, power level, talent points, each
            // truncated by the cast.
            iGuardAmount = (int)p_afInitFloats[0];
            iBarrierStrengthLastFrame = iGuardAmount;
            byte playerNumber = (byte)p_afInitFloats[1];
            iPowerLevel = (int)p_afInitFloats[2];
            iGotYouCoveredPoints = (int)p_afInitFloats[3];
            xPlayer = Program.game._Player_GetPlayerViewByNumber(playerNumber, true);

            if (xPlayer != null)
            {
                Spawn();
            }
            else
            {
                // Flagged without a bubble; Update returns at once for flagged instances.
                bToBeDestroyed = true;
            }
        }

        public void Spawn()
        {
            xBubble = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_BarrierBubble));
            // The bubble shares the entity's transform object, so it follows the player without
            // any work in UpdatePosition.
            xBubble.xTransform = xBubble.xRenderComponent.xTransform = xPlayer.xEntity.xTransform;
            xBubble.xParentRC = xPlayer.xEntity.xRenderComponent;
            xBubble.fVirtualHeightMod = 2f;

            // Cooldown is in frames at 60 per second, e.g. 2.5 seconds gives 150.
            xPlayer.xEntity.iBarrierCastCooldown = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BarrierCooldownInSeconds) * 60);

            xPlayer.xEntity.xBaseStats.iBarrierHP = iGuardAmount;

            xPlayer.xEntity.xBaseStats.iBarrierPerfectGuardCountdown = SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BarrierFramesWithPerfectGuardEffect);
        }
        public void Refresh(int iNewStrength)
        {
            
            if (bToBeDestroyed)
                return;
            xPlayer.xEntity.xBaseStats.iBarrierHP = iNewStrength;
            iGuardAmount = iNewStrength;
            iBarrierStrengthLastFrame = iGuardAmount;
            iTimesHit = 0;
            // Setting 60 makes the next Update start the 30-frame fade at once, and the refreshed
            // barrier ends 60 frames sooner than a fresh one, since expiry compares this timer
            // with the full duration.
            iExistTimer = 60;
            if(xBubble == null)
            {
                xBubble = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_BarrierBubble));
                xBubble.xTransform = xBubble.xRenderComponent.xTransform = xPlayer.xEntity.xTransform;
                xBubble.xParentRC = xPlayer.xEntity.xRenderComponent;
                xBubble.fVirtualHeightMod = 2f;
            }
            
            xBubble.xRenderComponent.AsAnimated().SwitchAnimation(1);
            xPlayer.xEntity.xBaseStats.iBarrierPerfectGuardCountdown = SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BarrierFramesWithPerfectGuardEffect);

            bPerfectGuardBreakGuardUsed = false;

            xPlayer.xEntity.iBarrierCastCooldown = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BarrierCooldownInSeconds) * 60);
            // Sends the new strength so clients run the same Refresh.
            SendClientInstruction(0, iNewStrength);
        }
        /// <summary>
        /// Drops the bubble reference after switching it to animation 4, so OnDestroy leaves it to
        /// play out instead of flagging it.
        /// </summary>
        public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
        {
            if(xBubble != null)
            {
                xBubble.xRenderComponent.AsAnimated().SwitchAnimation(4);
                xBubble = null;
                bToBeDestroyed = true;
            }
        }
        public void PerfectGuard()
        {
            Program.game.xSoundSystem.PlayCue("PerfectGuard", xPlayer.xEntity.xTransform.v2Pos);
            float white = 0.03F;
            float body = 0.025F;
            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xBubble.xRenderComponent.xTransform.v2Pos, xBubble.xRenderComponent, Color.White, white, 0.7f, body));
            SendClientInstruction(2);
            // Restores full strength and clears the hit count, once per refresh.
            if (!bPerfectGuardBreakGuardUsed)
            {
                xPlayer.xEntity.xBaseStats.iBarrierHP = iGuardAmount;
                iBarrierStrengthLastFrame = iGuardAmount;
                iTimesHit = 0;
                bPerfectGuardBreakGuardUsed = true;
            }
        }
        public override void ClientUpdate()
        {
            base.ClientUpdate();
            // Clients run the same per-frame logic, but the break at zero HP is skipped for them;
            // they wait for instruction 1.
            Update();
        }
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            switch (byInstructionID)
            {
                case 0:{Refresh((int)afParams[0]);break;}
                case 1:{Break();break;}
                case 2:{PerfectGuard(); break;}
                default:break;
            }
        }
        public override void Update()
        {
            if (bToBeDestroyed)
                return;
            // A stored strength of zero is reset to the guard amount before the hit check.
            if(iBarrierStrengthLastFrame == 0)
                iBarrierStrengthLastFrame = iGuardAmount;
            iExistTimer++;
            if (xPlayer != null)
            {
                float transparentAlpha = 0.35f;
                if (iExistTimer > 60)
                {
                    if (iExistTimer < 90)
                    {
                        // Fades from opaque to 0.35 over frames 61 to 89; at frame 75 alpha is 1 -
                        // 0.65 * 0.5 = 0.675.
                        xBubble.xRenderComponent.fAlpha = 1f - (1f - transparentAlpha) * ((iExistTimer - 60) / 30f);
                        iHitMos = 0;
                    }
                    else
                    {
                        xBubble.xRenderComponent.fAlpha = transparentAlpha;
                        if (iHitMos > 0)
                        {
                            iHitMos--;
                            // After a hit iHitMos is 10, so the next steady frame gives 0.65 +
                            // 0.35 * 9/20 = 0.8075, easing back toward 0.65.
                            xBubble.xRenderComponent.fAlpha = 1f - transparentAlpha + transparentAlpha * (iHitMos / 20f);
                        }
                    }
                }
                // Lifetime in frames: (base seconds + extra seconds per talent point * points) *
                // 60; e.g. 10 + 2 * 3 = 16 seconds gives 960 frames.
                int duration = (int)((SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BarrierDurationInSeconds) + SpellVariable.Get(SpellVariable.Handle.Talent_GotYouCovered_ExtraTimeInSeconds) * iGotYouCoveredPoints) * 60);
                int fadeTimer = duration - iExistTimer;
                // In the last 125 frames the bubble flashes every 10 frames with an 8-frame fade,
                // then every 5 frames with a 4-frame fade once 50 or fewer remain.
                if (iNextFlash-- <= 0 && fadeTimer < 125)
                {
                    if (fadeTimer > 50)
                    {
                        iNextFlash = 10;
                        Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xBubble.xRenderComponent, 8), true);
                    }
                    else
                    {
                        iNextFlash = 5;
                        Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xBubble.xRenderComponent, 4), true);
                    }
                }
                if (iExistTimer >= duration)
                {
                    xBubble.xRenderComponent.AsAnimated().SwitchAnimation(4);
                    xBubble = null;
                    bToBeDestroyed = true;
                    return;
                }
                if(xPlayer.xEntity.xBaseStats.iBarrierHP <= 0)
                {
                    // Only the server or a local game breaks the barrier here.
                    if(CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        Break();
                    }
                }  
                else
                if(xPlayer.xEntity.xBaseStats.iBarrierHP < iBarrierStrengthLastFrame)
                {
                    // A hit of any size also removes a fixed share, guard amount divided by the
                    // max hit count with integer division; with 100 and 3, a 10-damage hit leaves
                    // 90, then 90 - 33 = 57.
                    iTimesHit++;

                    xPlayer.xEntity.xBaseStats.iBarrierHP -= iGuardAmount / SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BarrierMaxTimesHitBeforeBreak);
                    iBarrierStrengthLastFrame = xPlayer.xEntity.xBaseStats.iBarrierHP;
                    iHitMos = 10;
                    xBubble.xRenderComponent.AsAnimated().SwitchAnimation(3);
                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xBubble.xRenderComponent, 10), true);
                    Program.game.xSoundSystem.PlayCue("BarrierDamage", xBubble.xTransform);
                }
            }
            else
            {
                bToBeDestroyed = true;
            }
        }
        public void Wobble()
        {
            if(xBubble != null)
            {
                // Restarts animation 3 even if it is already playing.
                xBubble.xRenderComponent.AsAnimated().SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
            }
        }
        public void Break()
        {
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                xPlayer.xEntity.iBarrierCastCooldown = 5400;
            xBubble.xRenderComponent.AsAnimated().SwitchAnimation(5);
            // A new transform at the current position leaves the breaking bubble where it was
            // instead of following the player.
            xBubble.xRenderComponent.xTransform = new TransformComponent(xBubble.xRenderComponent.xTransform.v2Pos);
            xBubble = null;
            bToBeDestroyed = true;
            SendClientInstruction_ThroughCutscene(1);
        }
        public override void UpdatePosition()
        {
          
        }
        /// <summary>
        /// Zeroing barrier HP removes any guard left on the entity; a bubble still held is flagged
        /// so it does not outlive the spell.
        /// </summary>
        public override void OnDestroy()
        {
            if (xPlayer != null)
            {
                xPlayer.xEntity.xBaseStats.iBarrierHP = 0;
            }
            if (xBubble != null)
            {
                xBubble.bToBeDestroyed = true;
            }

            
            base.OnDestroy();
        }

    }
}
