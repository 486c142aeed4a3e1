/*
 * Runs a boss that stays hidden until EnterPause makes it hittable. It then gives the players a
 * timed window to lower its health, or its bonk count, before it switches to DoHeal, or dies once
 * Kill runs. OnUpdate advances iCounter each tick and drives that window. It moves a darkening
 * overlay, spawns particles, shakes the camera, slides the boss HP bar between positions chosen by
 * iHPBarState and raises the HP floor. OnHitByAttack reacts to hits during the window. On a
 * server, SendAction writes the action that OnAdvancedNetworkMessage reads on clients.
 * OnDeathOverride and InstructionsFromServer both funnel into Kill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.Windows.Forms;

namespace Behaviours
{
    public class ZhamlaBraazletAI : EnemyBehaviour
    {
        public enum Action
        {
            Hidden,
            Vulnerable,
            DoHeal,
            PopOffReady
        }

        /// <summary>
        /// Ticks spent in the current action; OnUpdate adds one per update, and EnterPause, Kill
        /// and the end of the vulnerable window reset it to 0.
        /// </summary>
        public int iCounter = 0;

        Vector2 v2RandMoveDir = Vector2.Zero;
        public ZhamlaBraazletAI.Action enCurrentAction = ZhamlaBraazletAI.Action.Hidden;

        public string sSubAction = "";

        /// <summary>
        /// Fraction of full HP that one vulnerable window may remove: starting a pause at 0.9 sets
        /// the floor target to 0.9 - 0.6 = 0.3.
        /// </summary>
        public float fMaxDamagePerHealPause = 0.6f;

        public float fTargetHealthMinimum = 0.0f;
        public float fTargetHealthMinimum_Progress = 0.0f;
        public float fHealthPercentageAtStartOfPause = 1.0f;

        /// <summary>
        /// Holds at most two recent indices of the hit quips, so a new quip never repeats either of
        /// the two before it.
        /// </summary>
        public List<int> liLastTwoOws = new List<int>();
        public int iOwOwCooldown = 0;

        public int iBonkBonkCount = 0;
        /// <summary>
        /// In bonk mode, a window ends early once iBonkBonkCount reaches iBonksAtStartOfPhase plus
        /// this value.
        /// </summary>
        public int iMaxBonkPerPhase = 5;
        public int iBonksAtStartOfPhase = 0;
        public int iBonksBeforeDeath = 10;
        public int iBonkCooldown = 0;

        int iStarCooldown = 0;

        private SoG.RectangleRenderComponent rcDarkOverlay;

        private bool bGonnaDie = false;

        private bool bBagSaid = false;

        Watchers.ArbitraryChatBubble xCurrentChatBubble;

        private int iCurrentSpeed = 0;
        private int iHitAnimationsPlayed = 0;

        // State of the health bar. If -1, we're in transition. If 0, it's lowered. If 1, it's raised.
        public int iHPBarState = 0;

        /// <summary>
        /// When true, hits add to iBonkBonkCount and the boss dies at iBonksBeforeDeath, while
        /// EnterPause leaves damage ineffective.
        /// </summary>
        public bool bBonkInsteadOfHP = false;

        public ZhamlaBraazletAI(SoG.Enemy xEnemy)
        {
            this.xOwner = xEnemy;

            // In RogueLike mode the aggro range is widened to 1000 from the start, the same value
            // MakeAgressive sets.
            if (SoG.Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
            {
                this.fAggroDistance = 1000.0f;
            }
        }

        public override void OnCreation()
        {
            // Full-screen 640x360 black rectangle with its own camera, kept at alpha 0 until a
            // vulnerable window darkens it.
            this.rcDarkOverlay = new SoG.RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.Black);
            this.rcDarkOverlay.fAlpha = 0.0f;
            this.rcDarkOverlay.xTransform = new SoG.TransformComponent(new Vector2(0.0f, 0.0f));
            this.rcDarkOverlay.xCamera = new SoG.Camera();
            SoG.Program.game.xRenderMaster.RegisterSortedRenderComponent(this.rcDarkOverlay);

            // The boss HP bar is moved to the GUI layer and starts lowered at Y offset 50, the
            // position that iHPBarState 0 slides back to.
            this.xOwner.rcRegularHPRenderComponent.Unregister();
            (this.xOwner as SoG.Boss).xHPRenderComponent.v2OffsetRenderPos.Y = 50.0f;

            (this.xOwner as SoG.Boss).xHPRenderComponent.Unregister();
            SoG.Program.game.xRenderMaster.RegisterGUIRenderComponent((this.xOwner as SoG.Boss).xHPRenderComponent, true);
        }

        public override void MakeAgressive()
        {
            this.fAggroDistance = 1000.0f;
        }

        public override void OnDeathOverride(SoG.AttackPhase xKillingAP)
        {
            // Only a non-client kills directly; clients wait for instruction 0, which
            // InstructionsFromServer turns into the same Kill call.
            if (SoG.Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                this.Kill();
                SendClientInstruction(0);
            }
        }

        public void Kill()
        {
            // bGonnaDie makes Kill run once even if both the death override and a bonk total reach
            // it.
            if (this.bGonnaDie)
            {
                return;
            }

            foreach (var x in SoG.Program.game.xEntityMaster.lxWatchers.OfType<Watchers.ArbitraryChatBubble>())
            {
                x.Close();
            }

            // A white flash at alpha 0.8, above everything, that the FadeOutRenderComponent
            // watcher fades to 0.
            SoG.RectangleRenderComponent rcBlackOverlay = new SoG.RectangleRenderComponent(new Rectangle(0, 0, 640, 360), Color.White);
            SoG.Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcBlackOverlay);
            rcBlackOverlay.fAlpha = 1.0f * 0.8f;
            rcBlackOverlay.xCamera = new SoG.Camera();

            Watchers.FadeOutRenderComponent xFadeBlackOut = new Watchers.FadeOutRenderComponent(rcBlackOverlay, 6, rcBlackOverlay.fAlpha, 0.0f);
            SoG.Program.game._EntityMaster_AddWatcher(xFadeBlackOut, true);

            // Combat colliders are turned off and movement colliders set to Ghost, so the dying
            // boss can neither hit nor block anyone.
            xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();

            // Network sync of animation and position stops so each machine plays the death
            // locally.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            this.bGonnaDie = true;

            xOwner.bUpdateInCutscene = true;

            enCurrentAction = ZhamlaBraazletAI.Action.PopOffReady;
            iCounter = 0;
            // A state of -1 sends the HP bar off screen, with a speed that grows from the iCounter
            // reset just above.
            this.iHPBarState = -1;

            this.xOwner.rcRegularHPRenderComponent.Unregister();
        }

        void ChangeAction(ZhamlaBraazletAI.Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Only the server writes; the field order (byte 1, action, sub action, counter-reset flag)
        /// must match what OnAdvancedNetworkMessage reads.
        /// </summary>
        void SendAction(bool bResetCounter)
        {
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SoG.OutMessage xOut = CreateMessage(false);
                xOut.Write((Byte)1);
                xOut.Write((int)this.enCurrentAction);
                xOut.Write(this.sSubAction);
                xOut.Write(bResetCounter);
                SendMessage(xOut);
            }
        }

        public void EnterPause()
        {
            // Clears the playfield through the battle bagman when one exists; without it the pause
            // still starts.
            var xCleaner = SoG.Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_ZhamlaBattle>();
            if(xCleaner != null)
            {
                xCleaner.ClearPlayfield(false);
            }

            // Records the bonk count so OnUpdate can limit bonks gained in this window to
            // iMaxBonkPerPhase.
            this.iBonksAtStartOfPhase = this.iBonkBonkCount;
            xOwner.xBaseStats.bUntargetable = false;
            if (!bBonkInsteadOfHP)
            {
                xOwner.xBaseStats.bDamageIneffective = false;
            }
            xOwner.bDisplayDamageNumbers = true;
            enCurrentAction = ZhamlaBraazletAI.Action.Vulnerable;
            iCounter = 0;
            fHealthPercentageAtStartOfPause = xOwner.xBaseStats.HPAsPercentage;
            // The HP floor starts 33% of the way from the current HP to the target: from 0.9 with
            // target 0.3 it is 0.9 - 0.6 × 0.33 = 0.702. OnUpdate then raises the progress.
            fTargetHealthMinimum = fHealthPercentageAtStartOfPause - fMaxDamagePerHealPause;
            fTargetHealthMinimum_Progress = 0.33f;
            if (SoG.CAS.IsDebugFlagSet("quickbraazlet"))
            {
                // With the debug flag set, the floor target drops to 0, so one window can take all
                // HP.
                fTargetHealthMinimum = 0.0f;
            }
            xOwner.xBaseStats.fHPCantGoBelow = MathHelper.Lerp(fHealthPercentageAtStartOfPause, fTargetHealthMinimum, fTargetHealthMinimum_Progress);

            // bBagSaid makes this bubble, attached to the local player, appear only on the first
            // pause.
            if (!bBagSaid)
            {
                bBagSaid = true;
                var x = new Watchers.ArbitraryChatBubble(Vector2.Zero, "FinalTower_BraceletSequence01", true, 120, -1, false, true, SoG.ChatbubbleRendercomponent.ChatTileSet.Bag, "DialogueSnippets");
                x.xAttachToThis = SoG.CAS.LocalPlayer.xEntity.xTransform;
                SoG.Program.game._EntityMaster_AddWatcher(x, true);
            }
        }

        /// <summary>
        /// Tells the Braazlet AI behaviour to hide the actual Braazlet
        /// </summary>
        public void ExitPause()
        {
            var xCleaner = SoG.Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_ZhamlaBattle>();
            if(xCleaner != null)
            {
                xCleaner.OnInstruction(1);
            }

            // Moving the boss to (-1000, 0) together with untargetable hides it; the counter and
            // sub action are left as they are.
            xOwner.xTransform.v2Pos = new Vector2(-1000, 0);

            xOwner.xBaseStats.bUntargetable = true;
            enCurrentAction = ZhamlaBraazletAI.Action.Hidden;
        }

        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            // The hit spark is skipped for shielded hits or when effects are off; it is attached
            // to the struck entity's transform, not left at the impact point.
            if (!xAtColData.bShielded && SoG.Program.game.bEffectsOn)
            {
                SoG.IEffect xEffect = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xAtColData.v2PointOfImpact, SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
            }
        }

        public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // Any hit widens aggro to at least 500 but never narrows a larger range.
            fAggroDistance = Math.Max(fAggroDistance, 500.0f);

            if (this.enCurrentAction == ZhamlaBraazletAI.Action.Vulnerable)
            {
                // The pain animation alternates between two poses on successive hits, and only
                // starts from idle_down_left, so a pain animation already playing is not
                // restarted.
                if (this.xOwner.xRenderComponent.iActiveAnimation == (int)SoG.EnemyRenderComponent.ZhamyAnimations.idle_down_left)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation(iHitAnimationsPlayed % 2 == 0 ? (ushort)SoG.EnemyRenderComponent.ZhamyAnimations.pain_down_left : (ushort)SoG.EnemyRenderComponent.ZhamyAnimations.pain_up_left);
                    ++iHitAnimationsPlayed;
                }

                if (iStarCooldown <= 0)
                {
                    // Breaking power 12 gives 1 + 12/5 + 1 = 4 tries. Each try has a 1 in 2
                    // chance, and any success sets the 24-tick cooldown.
                    int iEffectCount = 1 + xAtPhase.xStats.iBreakingPower / 5 + 1;

                    for (int i = 0; i < iEffectCount; ++i)
                    {
                        if (SoG.CAS.RandomInVisual.Next(2) == 0)
                        {
                            this.iStarCooldown = 24;
                            SoG.Program.game._EffectMaster_AddEffect
                                (
                                new SoG._Effect_MovingAnimated(this.xOwner.xTransform.v2Pos, (SoG.SortedAnimated.SortedAnimatedEffects)(SoG.CAS.RandomInVisual.Next(2) == 0 ? 2029 : 2028),
                                                               SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual), 30)
                                );
                        }
                    }


                }

                if(this.bBonkInsteadOfHP && iBonkCooldown <= 0)
                {
                    // Integer division gives breaking power 12 three bonks and a cooldown of 30 +
                    // 30 × 3 = 120 ticks, so strong hits count more but lock bonking longer.
                    int iBonkAdd = xAtPhase.xStats.iBreakingPower / 5 + 1;

                    this.iBonkBonkCount += iBonkAdd;
                    this.iBonkCooldown = 30 + 30 * iBonkAdd;

                    if (iBonkBonkCount >= iBonksBeforeDeath)
                    {
                        this.Kill();
                    }

                }

                // Quips only play in the first 400 ticks of a window and at most once every 180
                // ticks.
                if (iOwOwCooldown <= 0 && this.iCounter < 400)
                {
                    // pick a new random ow
                    int iOW = SoG.CAS.RandomInVisual.Next(5);
                    // Loops until it draws an index outside the list; with five choices and at
                    // most two excluded, one always remains.
                    while (this.liLastTwoOws.Contains(iOW))
                    {
                        // don't pick one of the last two ows
                        iOW = SoG.CAS.RandomInVisual.Next(5);
                    }
                    this.liLastTwoOws.Add(iOW);
                    if (this.liLastTwoOws.Count > 2)
                    {
                        this.liLastTwoOws.RemoveAt(0);
                    }

                    string sOW_ID;
                    if (iOW == 0) sOW_ID = "FinalTower_BraceletSequence02a";
                    else if (iOW == 1) sOW_ID = "FinalTower_BraceletSequence02b";
                    else if (iOW == 2) sOW_ID = "FinalTower_BraceletSequence02c";
                    else if (iOW == 3) sOW_ID = "FinalTower_BraceletSequence02d";
                    else sOW_ID = "FinalTower_BraceletSequence02e";

                    // The bubble is kept so OnUpdate can close it when the window stops animating.
                    this.xCurrentChatBubble = (Watchers.ArbitraryChatBubble)(SoG.Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(this.xOwner.xTransform.v2Pos + new Vector2(-5.0f, 19.0f), sOW_ID,
                                true, 120, -1, false, true, SoG.ChatbubbleRendercomponent.ChatTileSet.Braazlet, "DialogueSnippets"), true));

                    this.iOwOwCooldown = 180;
                }
            }
        }

        public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
        {
            byte type = msg.ReadByte();
            if (type == 0)
            {
                // Type 0 sets the locked-on player; a null actor sends the boss back to Hidden
                // with the counter reset.
                this.xPlayerLockedOnto = SoG.Program.game._EntityMaster_ReadActor(msg);
                if (this.xPlayerLockedOnto == null)
                {
                    ChangeAction(ZhamlaBraazletAI.Action.Hidden);
                    this.iCounter = 0;
                }
                return;
            }
            if (type == 1)
            {
                ZhamlaBraazletAI.Action actChange = (ZhamlaBraazletAI.Action)msg.ReadInt32();
                ChangeAction(actChange);
                this.sSubAction = msg.ReadString();
                // The flag tells the client whether to reset the counter alongside the new action.
                if (msg.ReadBoolean())
                {
                    this.iCounter = 0;
                }
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.Kill();
            }
        }

        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            int num = (int)xIns.xEvent.afAlterableValues[0];
        }

        public override void OnClientUpdate()
        {
            this.OnUpdate();
            // When a client lags, one extra update per call runs after the render component
            // updates. bInCatchUpUpdate stops that catch-up from nesting, and iClientDelayToCover
            // counts down to zero.
            if (this.iClientDelayToCover > 0 && !this.bInCatchUpUpdate)
            {
                this.bInCatchUpUpdate = true;
                this.xOwner.xRenderComponent.Update();
                this.OnUpdate();
                this.iClientDelayToCover--;
                this.bInCatchUpUpdate = false;
            }
        }


        public override void OnUpdate()
        {
            if (!this.bActive)
            {
                return;
            }

            this.iCounter++;

            // State 1 eases the bar 2% toward -17, then nudges it up 0.5 per tick so it arrives
            // instead of only approaching; once at or past -17 it snaps there.
            if (this.iHPBarState == 1)
            {
                SoG.RenderComponent rcHPBar = (this.xOwner as SoG.Boss).xHPRenderComponent;

                rcHPBar.v2OffsetRenderPos.Y = MathHelper.Lerp(rcHPBar.v2OffsetRenderPos.Y, -17.0f, 0.02f);

                if (rcHPBar.v2OffsetRenderPos.Y > -17.0f)
                {
                    rcHPBar.v2OffsetRenderPos.Y -= 0.5f;
                }
                else
                {
                    rcHPBar.v2OffsetRenderPos.Y = -17.0f;
                }
            }
            else if (iHPBarState == 0)
            {
                float fSpeed = 2.0f;

                SoG.RenderComponent rcHPBar = (this.xOwner as SoG.Boss).xHPRenderComponent;

                if (rcHPBar.v2OffsetRenderPos.Y < 50.0f)
                {
                    rcHPBar.v2OffsetRenderPos.Y += fSpeed;
                }
            }
            else
            {
                // In the death state the speed starts at -1.5 after Kill resets the counter. The
                // bar rises for the first 15 ticks, then falls faster each tick until it passes
                // 100.
                float fSpeed = -1.5f + iCounter / 10.0f;

                SoG.RenderComponent rcHPBar = (this.xOwner as SoG.Boss).xHPRenderComponent;

                if (rcHPBar.v2OffsetRenderPos.Y < 100.0f)
                {
                    rcHPBar.v2OffsetRenderPos.Y += fSpeed;
                }
            }

            // Cooldowns count down every tick without a floor, so any value of 0 or below means
            // ready.
            iBonkCooldown--;
            iStarCooldown--;
            iOwOwCooldown--;

            if (this.enCurrentAction == ZhamlaBraazletAI.Action.Vulnerable)
            {
                float fChargeTime = 2.0f;

                float fHardcap = 0.67f;

                // 0.67 / 120 ≈ 0.0056 per tick, so progress climbs from 0.33 to about 1.0 in 120
                // ticks (two seconds at 60 updates), moving the HP floor to its target.
                var fAddProg = (fHardcap / (fChargeTime * 60.0f));
                if(this.fTargetHealthMinimum_Progress < 1.0f)
                {
                    this.fTargetHealthMinimum_Progress += fAddProg;
                    xOwner.xBaseStats.fHPCantGoBelow = MathHelper.Lerp(fHealthPercentageAtStartOfPause, fTargetHealthMinimum, fTargetHealthMinimum_Progress);
                }

                // Timeline: particles stop at 530, a faster burst runs until 590, and the window
                // ends at 600.
                int iWaitNeeded = 600;

                int iMoveBack = iWaitNeeded - 10;
                int iStopAnimating = iMoveBack - 60;

                // Magic numbers allowed! :D
                float fDarkener = 0.10f + (iCounter / ((float)iStopAnimating));
                // The darkening target reaches its 0.7 cap at tick 318, since 0.1 + 318/530 = 0.7;
                // the overlay eases toward it at 7% per tick.
                fDarkener = Math.Min(.7f, fDarkener);

                this.rcDarkOverlay.fAlpha = MathHelper.Lerp(rcDarkOverlay.fAlpha, fDarkener, 0.07f);

                if (this.iCounter == iStopAnimating)
                {
                    this.xOwner.bDisplayDamageNumbers = false;

                    // Damage numbers are held on screen for at least 120 more ticks after new ones
                    // are turned off.
                    if (xOwner.iDamageNumberMainLoop < 120)
                    {
                        xOwner.iDamageNumberMainLoop = 120;
                    }

                    if (xCurrentChatBubble != null && !xCurrentChatBubble.bToBeDestroyed)
                        xCurrentChatBubble.Close();
                }

                if ((this.iCounter > 45) && (iCounter < iStopAnimating))
                {
                    // The heal-orb interval shrinks from one every 16 ticks at tick 45 to its
                    // floor of 6 at tick 245.
                    int iStarFrequency = Math.Max(6, 16 - (this.iCounter - 45) / 20);

                    if (this.iCounter % iStarFrequency == 0)
                    {
                        Vector2 v2Dir = SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual);

                        SoG.SortedAnimated.SortedAnimatedEffects enEffectType = SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_HealParticleA;

                        if (SoG.CAS.RandomInVisual.Next(2) == 0)
                        {
                            enEffectType = SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_HealParticleB;
                        }

                        var v2Pos = this.xOwner.xTransform.v2Pos + new Vector2(-6.0f, -10.0f) + (SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * (6.0f + 20.0f * (float)(SoG.CAS.RandomInVisual.NextDouble())));

                        SoG.SortedAnimated xOrb = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated
                            (
                                v2Pos,
                                enEffectType,
                                SoG.RenderMaster.SubRenderLayer.Unregistered,
                                SoG.Level.WorldRegion.NotLoaded
                            ));

                        xOrb.xRenderComponent.fVirtualHeight = 60.0f;

                    }
                }

                if ((this.iCounter > 90) && (iCounter < iStopAnimating))
                {
                    // The small-particle interval shrinks from 16 ticks at tick 90 to its floor of
                    // 4 at tick 330.
                    int iParticleFrequency = Math.Max(4, 16 - (this.iCounter - 90) / 20);

                    if (this.iCounter % iParticleFrequency == 0)
                    {
                        Vector2 v2Dir = SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual);

                        SoG.SortedAnimated.SortedAnimatedEffects enEffectType = SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall;

                        if (SoG.CAS.RandomInVisual.Next(2) == 0)
                        {
                            enEffectType = SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium;
                        }

                        var _ = SoG.Program.game._EffectMaster_AddEffect
                        (
                            new SoG._Effect_MovingAnimated(xOwner.xTransform.v2Pos - (v2Dir * 20.0f), enEffectType, v2Dir, 30, 4, 0.98f, SoG.RenderMaster.SubRenderLayer.AboveSorted)
                        );
                    }
                }
                else if ((this.iCounter >= iStopAnimating) && this.iCounter < iMoveBack)
                {
                    // Between 530 and 590, particles spawn every other tick, start farther out and
                    // move 1.5 times faster.
                    if (iCounter % 2 == 0)
                    {
                        Vector2 v2Dir = SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual);

                        SoG.SortedAnimated.SortedAnimatedEffects enEffectType = SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall;

                        if (SoG.CAS.RandomInVisual.Next(2) == 0)
                        {
                            enEffectType = SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium;
                        }

                        var _ = SoG.Program.game._EffectMaster_AddEffect
                        (
                            new SoG._Effect_MovingAnimated(xOwner.xTransform.v2Pos - (v2Dir * 30.0f), enEffectType, v2Dir * 1.5f, 30, 4, 0.98f, SoG.RenderMaster.SubRenderLayer.AboveSorted)
                        );                       
                    }
                }

                if (this.iCounter >= (iStopAnimating - 30))
                {
                    // Shake starts at tick 500 and rises by one every four ticks under integer
                    // division: 0 at 506, 6 at 530 and 21 at 590.
                    SoG.CAS.Camera.SetShake((iCounter - iStopAnimating) / 4 + 6);
                }

                if (!this.bBonkInsteadOfHP)
                {
                    // When HP comes within 0.02 of the target, the counter jumps to 529. The next
                    // increment lands exactly on 530, so the stop-animating step still runs once.
                    if ((iCounter < iStopAnimating) && (MathHelper.Distance(xOwner.xBaseStats.HPAsPercentage, fTargetHealthMinimum) <= 0.02f))
                    {
                        this.iCounter = iStopAnimating - 1;
                    }
                }
                else
                {
                    // In bonk mode the same jump happens once this window's bonk quota is met.
                    if ((iCounter < iStopAnimating) && (iBonkBonkCount >= (iBonksAtStartOfPhase + this.iMaxBonkPerPhase)))
                    {
                        this.iCounter = iStopAnimating - 1;
                    }
                }


                if (this.iCounter >= iWaitNeeded)
                {
                    this.iHPBarState = 0;

                    // When the window ends, the bar is lowered, the action becomes DoHeal and
                    // damage becomes ineffective again.
                    this.enCurrentAction = ZhamlaBraazletAI.Action.DoHeal;

                    this.iCounter = 0;
                    xOwner.xBaseStats.bDamageIneffective = true;
                }
            }
            else
            {
                // Outside the vulnerable window the overlay fades at 7% per tick and snaps to 0
                // below 0.02, so it never stays faintly visible.
                this.rcDarkOverlay.fAlpha = MathHelper.Lerp(rcDarkOverlay.fAlpha, 0.0f, 0.07f);
                if (this.rcDarkOverlay.fAlpha < 0.02f)
                {
                    this.rcDarkOverlay.fAlpha = 0.0f;
                }
            }
         
            // A "Wait" sub action is cleared on the first update where the counter is not
            // negative.
            if(this.sSubAction == "Wait" && this.iCounter >= 0)
            {
                this.sSubAction = "";
            }
        }
    }
}
