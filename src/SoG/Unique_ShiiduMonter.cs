/*
 * Drives the glass shell Shiidu sits in: it wakes, turns toward the nearest player, cracks through
 * phases when hit by the rock attack, and breaks at phase 3. An overlay and a crack effect are
 * created off-screen, then pinned to this object in Setup. Break, FastForwardToFloor or
 * InstaComplete tears both down. iPhase is the shared state: it travels in instance info and as
 * instruction codes 0 to 3, while code 4 replays a plain player hit. Breaking hands over to the
 * fight controller bagman by creating its talk and step triggers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Shiidu's glass monter on which he sits in the Tai Ming second fight. Uses a static render component as a glass overlay.
    /// </summary>
    public class Unique_ShiiduMonter : DynamicEnvironment
    {
        /// <summary>
        /// Gates attack handling, facing and the wake timer in Update. It starts false, and code in
        /// this class only ever clears it.
        /// </summary>
        public bool bEnabled = false;
        public Rectangle recCheckForPlayers;
        public StaticRenderComponent rcGlassOverlay;
        public SortedAnimated xCrackEffect;
        public bool bDoClientSynch;

        /// <summary>
        /// Crack stage, from 0 (intact) to 3 (broken). The same number is sent as the network
        /// instruction code for phase changes.
        /// </summary>
        private int iPhase = 0;
        private int iCounter = 0;
        /// <summary>
        /// Remaining shake ticks. A hit sets it to 8 and Update counts it down to 0.
        /// </summary>
        private int iShakeCounter = 0;
        public int iShakeX = 0;
        private int iRegularAttackHits = 0;
        /// <summary>
        /// Update ticks before another break-attempt bubble may show; each bubble sets it to 240.
        /// </summary>
        private int iChatBubbleCooldown = 0;

        /// <summary>
        /// Instatiate DynamicEnvironment.
        /// </summary>
        public Unique_ShiiduMonter()
        {
            // Both visuals start at (-100, -100) and are moved onto this object in Setup, which
            // reads its transform.
            xCrackEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(-100, -100), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ShiiduMonterGlassCracks, RenderMaster.SubRenderLayer.Unregistered));
            rcGlassOverlay = new StaticRenderComponent(CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/NPC/Tai Ming/Zone 3/Shield/Overlay"), new TransformComponent(new Vector2(-100f, -100f)));
            rcGlassOverlay.v2Offset = new Vector2(36, 42);
        }

        public override void Setup()
        {
            base.Setup();


            // The crack effect takes this object's transform, so the cracks are drawn where the
            // shell is.
            xCrackEffect.xRenderComponent.xTransform = this.xTransform;
            xCrackEffect.xRenderComponent.fVirtualHeight = 2.0f;

            rcGlassOverlay.xTransform.v2Pos = this.xTransform.v2Pos;
            // The overlay uses virtual height 1 and the cracks use 2. The break effect and Shiidu
            // use 4 and 5.
            rcGlassOverlay.fVirtualHeight = 1.0f;
            // The overlay is registered by hand, so each path that ends the shell unregisters it:
            // Break, FastForwardToFloor and InstaComplete all do.
            Program.game.xRenderMaster.RegisterSortedRenderComponent(rcGlassOverlay);
        }


        public override void WriteNetworkInstanceInfo(OutMessage om)
        {
            // Only the phase travels in instance info, and a byte holds 0..3.
            om.Write((byte)iPhase);
        }

        public override void ReadNetworkInstanceInfo(InMessage msg)
        {
            iPhase = msg.ReadByte();
            // Phase 3 skips the crack and transition animation, and Break is not rerun here.
            if (iPhase < 3)
            {
                SetNewAnimationBasedOnPhase();
            }
        }

        /// <summary>
        /// Animation callback.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // The first alterable value of the animation event selects the action.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                RefreshLook(true);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1) //show shiidu
            {
                Bagmen.TaiMing_Zone03_SecondFightController xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.TaiMing_Zone03_SecondFightController>();
                if (xBagman != null)
                {
                    // Shiidu is spawned at the shell position as a stationary effect and stored on
                    // the bagman. Without a fight controller, nothing is spawned.
                    xBagman.xShiidu = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Shiidu, new Vector2(0, 0),
                        10000000, 0, 0.88f, RenderMaster.SubRenderLayer.Unregistered
                        ));
                    xBagman.xShiidu.xRenderComponent.fVirtualHeight = 5f;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2) //shakes
            {
                // The second value is an x offset from the shell; 2 places the overlay 2 units
                // right of it. This is separate from the iShakeX render offset.
                float fXOff = xIns.xEvent.afAlterableValues[1];
                rcGlassOverlay.xTransform.v2Pos.X = xTransform.v2Pos.X + fXOff;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3) //Shiidu chat
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(xTransform.v2Pos,
                    "TaiMing_Shiidu_WakesUp01", true, 150));

                // Break later removes this flag and sets the talk flag in its place.
                CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone03GlassBreak);
            }
        }


        /// <summary>
        /// Recalculates direction, and changes animation.
        /// </summary>
        /// <param name="bRestart">If true, will restart animation from start.</param>
        public void RefreshLook(bool bRestart = false)
        {
            // The search starts at 10000, so if every player is at least that far away,
            // xBestPlayer stays null and the look is left unchanged.
            float fDist = 10000;
            PlayerView xBestPlayer = null;
            foreach (PlayerView xView in Program.game.dixPlayers.Values)
            {
                float fNewDist = Vector2.Distance(xTransform.v2Pos, xView.xEntity.xTransform.v2Pos);
                if (fNewDist < fDist)
                {
                    fDist = fNewDist;
                    xBestPlayer = xView;
                }
            }

            if (xBestPlayer != null)
            {
                ushort iNewAnim = 0;
                Vector2 v2Direction = Utility.Normalize(xBestPlayer.xEntity.xTransform.v2Pos - this.xTransform.v2Pos);
                fDist = 10000;
                // Steps 0 and 1 rotate (1,0) by 0 and π/4; steps 2 and 3 add an extra π/4, giving
                // 3π/4 and π. The closest of these four directions picks animation 10, 20, 30 or
                // 40. A player straight along -X matches step 3 and gives 40.
                for (int i = 0; i < 4; i++)
                {
                    Vector2 vTestDir = new Vector2(1, 0);
                    vTestDir = Utility.RotateDirectionVector(vTestDir, MathHelper.PiOver4 * i); //the four cardinals
                    if (i > 1)
                        vTestDir = Utility.RotateDirectionVector(vTestDir, MathHelper.PiOver4);

                    float fNewDist = Vector2.Distance(vTestDir, v2Direction);
                    if (fNewDist < fDist)
                    {
                        fDist = fNewDist;
                        iNewAnim = (ushort)(10 + ((i) * 10));
                    }
                }

                if (bRestart) //Frame recalc
                    xRenderComponent.SwitchAnimation(iNewAnim);
                else
                {
                    float fFrame = xRenderComponent.fPassedTicks;
                    // Odd numbers are the variants Update switches to, and keeping the parity
                    // carries the variant across a turn: active 21 with new base 30 gives 31.
                    ushort iActualAnim = xRenderComponent.iActiveAnimation % 2 == 1 ? (ushort)(iNewAnim + 1) : iNewAnim;
                    xRenderComponent.SwitchAnimation(iActualAnim);
                    // The saved tick count less one is restored before Update, so turning does not
                    // restart the animation from its first frame.
                    xRenderComponent.fPassedTicks = fFrame - 1;
                    xRenderComponent.Update();
                }
            }
        }

        /// <summary>
        /// Final break: lays the shell down, stops network instantiation and hit handling, swaps
        /// the glass-break flag for the talk flag and builds the bagman's triggers.
        /// </summary>
        public void Break()
        {
            xRenderComponent.SwitchAnimation(DynEnvUAni._Unique_TaiMing_Zone03_ShiiduMonter.Laying);
            bInstantiateInNetwork = false;
            bEnabled = false;

            CAS.Flags.Remove(FlagCodex.FlagID._MainStory_TimeTemple_Zone03GlassBreak);
            CAS.Flags.Add(FlagCodex.FlagID._MainStory_TimeTemple_Zone03TalkToShiidu);




            //Make contact trigger for Shiidu to check
            Bagmen.TaiMing_Zone03_SecondFightController xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.TaiMing_Zone03_SecondFightController>();
            if (xBagman != null)
            {
                xBagman.xTalkToShiiduTrigger = (FlagInteractionTrigger)
                    Program.game._EntityMaster_AddDynamicEnvironment(
                        DynamicEnvironmentCodex.ObjectTypes._Unique_TaiMing_Zone03_TalkToShiiduTrigger,
                    xTransform.v2Pos);


                // This talk box is 174, 144, 52, 37, narrower than the 170, 144, 60, 40 box that
                // FastForwardToFloor uses.
                xBagman.xTalkToShiiduTrigger.SetInfo(new BoxCollider(170 + 4, 144, 52, 37), 4, 
                    FlagCodex.FlagID._MainStory_TimeTemple_Zone03TalkToShiidu);
                xBagman.xTalkToShiiduTrigger.bClientForwardOnly = true; //Serverside is pretty much useless so... yes
                xBagman.OnInstruction(3);
                xBagman.iShiiduStepCooldown = 120; //2 seconds until poor girl can get up

                xBagman.xStepOnShiiduTrigger = new GroundFlagTrigger(FlagCodex.FlagID._MainStory_TimeTemple_Zone03StepOnShiidu,
                        new BoxCollider(197, 152, 5, 8));
                xBagman.xStepOnShiiduTrigger.bCheckVsPlayers = true;
                xBagman.xStepOnShiiduTrigger.bForwardFlagAsClient = true;
                xBagman.xStepOnShiiduTrigger.bBroadcastTrigger = false;
                xBagman.xStepOnShiiduTrigger.bDisableOnTrigger = false;
                Program.game.xLevelMaster.lxSceneTriggers.Add(xBagman.xStepOnShiiduTrigger);
            }

            SortedAnimated xGlassBreakEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos,
                SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ShiiduMonterGlassBreak,
                RenderMaster.SubRenderLayer.Unregistered));
            xGlassBreakEffect.xRenderComponent.fVirtualHeight = 4;

            // The overlay and cracks are removed last; the shell stays, now in the Laying
            // animation.
            rcGlassOverlay.Unregister();
            xCrackEffect.bToBeDestroyed = true;
        }

        /// <summary>
        /// Ff host isn't even close to meant playthrough, move to the lad immediately
        /// </summary>
        public void FastForwardToFloor()
        {
            // Skips the break. There are no flag changes and no break effect, and
            // bInstantiateInNetwork is untouched. The shell fades out and Shiidu is spawned
            // directly in BeingCaught with no step cooldown.
            bEnabled = false;
            xRenderComponent.SwitchAnimation(DynEnvUAni._Unique_TaiMing_Zone03_ShiiduMonter.FadeOut);

            Bagmen.TaiMing_Zone03_SecondFightController xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.TaiMing_Zone03_SecondFightController>();
            if (xBagman != null)
            {
                xBagman.xTalkToShiiduTrigger = (FlagInteractionTrigger)
                    Program.game._EntityMaster_AddDynamicEnvironment(
                        DynamicEnvironmentCodex.ObjectTypes._Unique_TaiMing_Zone03_TalkToShiiduTrigger,
                    xTransform.v2Pos);


                xBagman.xTalkToShiiduTrigger.SetInfo(new BoxCollider(170, 144, 60, 40), 4,
                    FlagCodex.FlagID._MainStory_TimeTemple_Zone03TalkToShiidu);
                xBagman.xTalkToShiiduTrigger.bClientForwardOnly = true; //Serverside is pretty much useless so... yes
                xBagman.OnInstruction(3);
                xBagman.iShiiduStepCooldown = 0;

                xBagman.xStepOnShiiduTrigger = new GroundFlagTrigger(FlagCodex.FlagID._MainStory_TimeTemple_Zone03StepOnShiidu,
                        new BoxCollider(197, 152, 5, 8));
                xBagman.xStepOnShiiduTrigger.bCheckVsPlayers = true;
                xBagman.xStepOnShiiduTrigger.bForwardFlagAsClient = true;
                xBagman.xStepOnShiiduTrigger.bBroadcastTrigger = false;
                xBagman.xStepOnShiiduTrigger.bDisableOnTrigger = false;
                Program.game.xLevelMaster.lxSceneTriggers.Add(xBagman.xStepOnShiiduTrigger);


                xBagman.xShiidu = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_Shiidu, new Vector2(0, 0),
                        10000000, 0, 0.88f, RenderMaster.SubRenderLayer.Unregistered
                        ));
                xBagman.xShiidu.xRenderComponent.fVirtualHeight = 5f;
                xBagman.xShiidu.xRenderComponent.AsAnimated().SwitchAnimation(DynEnvUAni._Unique_TaiMing_Shiidu.BeingCaught);
            }

            rcGlassOverlay.Unregister();
            xCrackEffect.bToBeDestroyed = true;
        }

        /// <summary>
        /// The crack animation number is the phase itself, so phase 2 selects crack animation 2.
        /// </summary>
        public void SetNewAnimationBasedOnPhase()
        {
            xCrackEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)iPhase);
            xRenderComponent.SwitchAnimation(DynEnvUAni._Unique_TaiMing_Zone03_ShiiduMonter.PhaseTransition);
        }

        /// <summary>
        /// Ends the shell without the bagman handoff or flag changes; only the visuals are cleaned
        /// up.
        /// </summary>
        public void InstaComplete()
        {
            bEnabled = false;
            xRenderComponent.SwitchAnimation(DynEnvUAni._Unique_TaiMing_Zone03_ShiiduMonter.FadeOut);

            rcGlassOverlay.Unregister();
            xCrackEffect.bToBeDestroyed = true;
        }

        /// <summary>
        /// Broken already, but still shakes because it was hit and notices the player.
        /// </summary>
        public void HitByRegularAttack()
        {
            // Animation 0 is also the state that Update leaves at tick 180; a hit leaves it at
            // once.
            if (xRenderComponent.iActiveAnimation == 0)
            {
                xRenderComponent.SwitchAnimation(DynEnvUAni._Unique_TaiMing_Zone03_ShiiduMonter.Intact_Awake);
            }
            iShakeCounter = 8;

            if (iChatBubbleCooldown <= 0 && iPhase == 0 && xRenderComponent.iActiveAnimation > 3)
            {
                iChatBubbleCooldown = 240;
                if (iRegularAttackHits == 0)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(xTransform.v2Pos,
                    "TaiMing_Shiidu_BreakAttempt01", true, 150));
                }
                else
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(xTransform.v2Pos,
                    "TaiMing_Shiidu_BreakAttempt02", true, 150));
                }
                iRegularAttackHits++;
            }
        }

        /// <summary>
        /// Hit by an attack.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (!bEnabled)
                return;

            if (xAtPhase != null)
            {
                // Only the rock attack advances the phase, and only while the shell is in a facing
                // animation from 10 up to IntactPhase2_AwakeSleep.
                if (xAtPhase.xStats.sAttackHandle == "MonkeyRock") //ONLY via Dis Rock - MUST NOT be silverized.
                {
                    if (bEnabled && Utility.IsWithinRange(xRenderComponent.iActiveAnimation, 10,
                        DynEnvUAni._Unique_TaiMing_Zone03_ShiiduMonter.IntactPhase2_AwakeSleep))
                    {
                        iPhase++;

                        // iPhase itself is the instruction code, so receivers replay 1 and 2 as
                        // cracks and 3 as the break.
                        SendNetworkInstruction(iPhase);

                        if (iPhase < 3) //Only continues to break once.
                        {
                            iShakeCounter = 8;
                            SetNewAnimationBasedOnPhase();
                        }
                        else
                        {
                            Break();
                        }
                    }
                }
                else if (xAtPhase.xOwner.GetTrueOwner() is PlayerEntity)
                {
                    HitByRegularAttack();
                    SendNetworkInstruction(4);
                }
            }
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Codes below 3 set the phase directly, so a receiver follows the sender's phase
            // instead of counting hits.
            if (p_af[0] < 3)
            {
                iPhase = (int)p_af[0];
                iShakeCounter = 8;
                SetNewAnimationBasedOnPhase();
            }
            else if (p_af[0] == 3)
            {
                Break();
            }
            else if (p_af[0] == 4)
            {
                HitByRegularAttack();
            }
        }

        /// <summary>
        /// Updates the DynamicEnvironment.
        /// </summary>
        public override void Update()
        {
            if (bEnabled)
            {
                // Facing updates every tick while the shell is in a facing animation, using the
                // path that keeps the current frame.
                if (Utility.IsWithinRange(xRenderComponent.iActiveAnimation, 10,
                     DynEnvUAni._Unique_TaiMing_Zone03_ShiiduMonter.IntactPhase2_AwakeSleep))
                    RefreshLook(false);

                iCounter++;
                // At tick 30, a shell already out of animation 0 greets with Back01.
                if (iCounter == 30 && xRenderComponent.iActiveAnimation != 0)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(xTransform.v2Pos,
                        "TaiMing_Shiidu_Back01", true, 150));
                }
                if (iCounter == 180 && xRenderComponent.iActiveAnimation == 0)
                {
                    xRenderComponent.SwitchAnimation(DynEnvUAni._Unique_TaiMing_Zone03_ShiiduMonter.Lift_Awake);
                }

                if (iCounter > 180)
                {
                    // After tick 180, at remainders 10, 60 and 150 of 250, an even facing
                    // animation moves to its odd partner.
                    if (iCounter % 250 == 10 || iCounter % 250 == 60 || iCounter % 250 == 150)
                    {
                        if (Utility.IsWithinRange(xRenderComponent.iActiveAnimation, 10,
                         DynEnvUAni._Unique_TaiMing_Zone03_ShiiduMonter.IntactPhase2_AwakeSleep) &&
                         xRenderComponent.iActiveAnimation % 2 == 0)
                        {
                            xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.iActiveAnimation + 1));
                        }
                    }
                }
            }



            // The cooldown and shake run even while disabled, so a shake started by the breaking
            // hit still finishes.
            if (iChatBubbleCooldown > 0)
            {
                iChatBubbleCooldown--;
            }


            //Shake
            if (iShakeCounter > 0)
            {
                iShakeCounter--;
                if (iShakeCounter == 0)
                {
                    iShakeX = 0;
                }
                else
                {
                    // Counting down from 8 gives offsets +1, +1, -1, -1, +1, +1, -1 and then 0.
                    // The same offset is applied to the shell and the overlay.
                    iShakeX = iShakeCounter % 4 < 2 ? -1 : 1;
                }
                xRenderComponent.v2OffsetRenderPos.X = iShakeX;
                rcGlassOverlay.v2OffsetRenderPos.X = iShakeX;
            }
        }

        /// <summary>
        /// Called when the entity gets removed from the level.
        /// </summary>
        public override void OnDestroy()
        {
        }
    }
}
