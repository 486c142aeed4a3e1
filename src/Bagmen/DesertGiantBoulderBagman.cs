/*
 * Scripts a desert ruin encounter in which a giant boulder drops onto a ledge, waits, then rolls
 * down the level until it smashes an arch, while a gem descends onto a podium area, a roof
 * collapses and a boss fight is fenced in and later released. OnAdd builds every sprite, collider
 * and attack used later, or, when the fight-completed flag is already set, only places the boulder
 * in its final resting spot with the blocking collider. OnInstruction receives numbered scripted
 * steps (0 to 10) that set state fields and register colliders. Update advances those states once
 * per frame. The boulder and gem each run through a numbered state field, and iFallingRocksCounter
 * times the roof collapse; Update reads each of these fields and OnInstruction sets them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Bagmen
{
    /// <summary>
    /// Holds the whole boulder event for one level; OnAdd must run before Update or OnInstruction,
    /// since almost every field they touch is created there.
    /// </summary>
    public class DesertGiantBoulderBagman : Bagman
    {
        /// <summary>
        /// Gem sprite; OnAdd also registers it as a named level entity so it can be addressed as
        /// GuestOrSign01.
        /// </summary>
        public SortedAnimated xGem = null;
        /// <summary>
        /// Boulder sprite with three animations: 0 still, 1 start-up that chains into 2 at its end,
        /// 2 looping roll. Its transform position is the logical spot, while the render offset
        /// lifts it visually during the drop.
        /// </summary>
        public SortedAnimated xBoulder = null;
        /// <summary>
        /// Damaging attack riding on the boulder; only created when the fight-completed flag is
        /// absent, and registered only from instruction 1.
        /// </summary>
        public AttackPhase xBoulderAP = null;
        /// <summary>
        /// Heavy (weight 10000) pushing collider that follows the boulder transform, so entities in
        /// its path are shoved rather than passed through.
        /// </summary>
        public Collider colBoulderMovementCollider = null;
        /// <summary>
        /// Boss entity used by instructions 5 and 6; no method here assigns it.
        /// </summary>
        public Enemy xSolGem = null;

        /// <summary>
        /// Transitions: instruction 0 sets 1, Update moves 1 to 2 on landing, instruction 1 sets 3,
        /// Update moves 3 to 4 on reaching Y 851; instruction 4 forces 2.
        /// </summary>
        public int iBoulderState = 0; //0 = nothing, 1 = falling, 2 = waiting, 3 = rolling, 4 = done
        /// <summary>
        /// Frame counter shared by boulder states 3 (acceleration) and 4 (shake timing); reset to 0
        /// at each of those transitions.
        /// </summary>
        public int iCounter = 0;
        public int iGemState = 0; //0 = nothing, 1 = falling, 2 = lifting, 3 = stationary
        /// <summary>
        /// Frames spent in the current gem state; reset when the gem enters state 1 or 2.
        /// </summary>
        public int iGemCounter = 0;

        /// <summary>
        /// Frame counter for the roof collapse timeline in Update; starts at 1 from instruction 8
        /// and is never reset here.
        /// </summary>
        public int iFallingRocksCounter = 0;

        public SortedAnimated xLargeRock = null;
        public SortedAnimated xMediumRock = null;
        public SortedAnimated xSmallRock = null;
        /// <summary>
        /// Ground shadow of the boulder, sharing its transform; invisible (alpha 0) until
        /// instruction 9 gives it a small alpha, which starts its growth in Update.
        /// </summary>
        public StaticRenderComponent rcRockShadow = null;

        /// <summary>
        /// Arch drawing that Update unregisters on boulder impact; no method here assigns it.
        /// </summary>
        public StaticEnvironment xWholeArc = null;
        public StaticEnvironment xPodium = null;

        /// <summary>
        /// Spear fence sprites placed when the fight area closes, kept so instruction 7 can switch
        /// them all to their open animation.
        /// </summary>
        public List<SortedAnimated> lxSpears = new List<SortedAnimated>();

        /// <summary>
        /// Box outlined as static walls to fence the fight area; instruction 7 deactivates it to
        /// reopen it.
        /// </summary>
        public BoxCollider colFightColliders = new BoxCollider(252, 1026, 137, 55);

        /// <summary>
        /// Handle to the rolling sound; null until instruction 1 plays it, and checked for null
        /// before being stopped.
        /// </summary>
        public SoundSystem.CueWrapper cueBoulder = null;
        /// <summary>
        /// Small block registered by instruction 3 at the crystal; null before that, so
        /// instructions 6 and 10 assume instruction 3 has already run.
        /// </summary>
        public BoxCollider colGroundCrystalCollider = null;

        #region Basic
        /// <summary>
        /// Creates the podium, gem, boulder, shadow and three roof rocks, all placed at fixed level
        /// coordinates, then chooses between the finished layout and the full attack setup based on
        /// the fight-completed flag.
        /// </summary>
        public override void OnAdd()
        {
            this.xPodium = Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone017_Desert/Stuff/Ruin/podium", new Vector2(318f, 193f), new Vector2(11, 25), 0f);

            Dictionary<ushort, Animation> dicAnimations = new Dictionary<ushort, Animation>();

            //0
            this.xGem = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(319f, 175f), SortedAnimated.SortedAnimatedEffects._Unique_Desert_BouncingGem, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // Raises the gem's virtual height so it sorts as sitting on top of the podium.
            this.xGem.xRenderComponent.fVirtualHeight = 25;
            Program.game.xLevelMaster.denxNamedEntities[SoG.NPCCodex.NPCTypes.GuestOrSign01] = this.xGem;

            // Single still frame, used again as the resting pose after the boulder hits the arch.
            Animation animation = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Ruin/Boulder/Boulder"), new Vector2(80f, 152f), 4, 1, 163, 159);
            dicAnimations.Add(0, animation);
            //1
            animation = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Ruin/Boulder/Start"), new Vector2(102f, 182f), 4, 20, 211, 198, 0, 0, 5, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2)));
            // Start-up animation; its end-of-animation instruction plays animation 2, so the roll
            // loops without Update having to switch it.
            dicAnimations.Add(1, animation);
            //2
            animation = new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Ruin/Boulder/Rolling"), new Vector2(102f, 182f), 4, 3, 211, 198, 0, 0, 8, Animation.LoopSettings.Looping);
            dicAnimations.Add(2, animation);

            // Boulder starts at Y 150 logically but is drawn 220 units higher through the render
            // offset; the drop in Update only moves that offset back to 0.
            this.xBoulder = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(317f, 150f), 0, dicAnimations));
            this.xBoulder.xRenderComponent.v2OffsetRenderPos.Y = -220f;
            // Kept alive after its animation ends, since the boulder stays on screen as a resting
            // object.
            this.xBoulder.bDestroyAtEnd = false;
            this.rcRockShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Ruin/Boulder/Shadow"), this.xBoulder.xTransform);
            // Alpha 0 keeps the shadow hidden and also keeps Update's growth block from running
            // until instruction 9.
            this.rcRockShadow.fAlpha = 0f;
            this.rcRockShadow.fScale = 0.1f;
            Program.game.xRenderMaster.RegisterBelowSorted(this.rcRockShadow);

            this.xLargeRock = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(321f, 141f), SortedAnimated.SortedAnimatedEffects._Unique_Desert_RoofRockLarge, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            this.xMediumRock = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(285f, 158f), SortedAnimated.SortedAnimatedEffects._Unique_Desert_RoofRockMedium, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            this.xSmallRock = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(339f, 152f), SortedAnimated.SortedAnimatedEffects._Unique_Desert_RoofRockSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // Each rock is drawn high above its resting spot; the collapse timeline lowers each
            // offset to 0 at its own speed.
            this.xLargeRock.xRenderComponent.v2OffsetRenderPos.Y = -250f;
            this.xMediumRock.xRenderComponent.v2OffsetRenderPos.Y = -240f;
            this.xSmallRock.xRenderComponent.v2OffsetRenderPos.Y = -210f;

            // Already-won branch: registers the same blocking box that the impact in Update
            // registers, and places the boulder at its final Y 851 with no offset, so the level
            // looks post-impact.
            if (CAS.Flags.Contains(FlagCodex.FlagID._TempTrigger_DesertSolemFightCompleted) == true)
            {
                Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(197, 564, 260, 295));
                this.xBoulder.xTransform.v2Pos.Y = 851;
                this.xBoulder.xRenderComponent.v2OffsetRenderPos.Y = 0;
            }
            else
            {
                // Attack hits players, neutrals and dynamic environment objects, using a 210 by 44
                // box that follows the boulder transform.
                this.xBoulderAP = new AttackPhase(this);
                this.xBoulderAP.lenLayers.Add(Collider.ColliderLayers.Players);
                this.xBoulderAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                this.xBoulderAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);

                BoxCollider col = new BoxCollider(210, 44, 0f, new Vector2(0f, -12f), this.xBoulder.xTransform, 0f, this.xBoulder);
                col.xAttackPhase = this.xBoulderAP;
                col.bIsLarge = true;
                this.xBoulderAP.lxCurrentColliders.Add(col);

                // Heavy hit: 350 base damage, crushes every guard including perfect guard, and
                // always knocks straight down the screen (direction 0,1) with force 140.
                this.xBoulderAP.xStats.iBreakingPower = 10;
                this.xBoulderAP.xStats.fKnockBack = 140f;
                this.xBoulderAP.xStats.v2KnockbackDirectionOverride = new Vector2(0, 1);
                this.xBoulderAP.xStats.iBaseDamage = 350;
                this.xBoulderAP.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                this.xBoulderAP.xStats.enAttackElement = SoG.AttackStats.Element.Neutral;
                this.xBoulderAP.xStats.enAttackType = SoG.AttackStats.Type.Physical;
                this.xBoulderAP.xStats.bKnockbackShieldRedistribution = false;

                // Two units lower than the attack box, it has no owner and is only registered once
                // instruction 1 starts the roll.
                this.colBoulderMovementCollider = new BoxCollider(210, 44, 0f, new Vector2(0f, -14f), this.xBoulder.xTransform, 0f, null);
                this.colBoulderMovementCollider.bIsLarge = true;
                this.colBoulderMovementCollider.fWeight = 10000;
            }
        }

        /// <summary>
        /// Runs once per frame. Advances the shadow, gem, boulder and roof timelines in that order;
        /// several of them can be active in the same frame.
        /// </summary>
        public override void Update()
        {
            //Circle shadow
            if (this.rcRockShadow.fAlpha > 0f && this.rcRockShadow.fScale < 1f)
            {
                // Growth is additive then multiplicative, so it speeds up: from 0.1 the next scale
                // is (0.1 + 0.005) × 1.022 ≈ 0.107. It stops once scale reaches 1.
                this.rcRockShadow.fScale += 0.005f;
                this.rcRockShadow.fScale *= 1.022f;
                // Adds 18/800 = 0.0225 per frame, so from instruction 9's 0.1 the alpha reaches 1
                // after about 40 frames.
                if (this.rcRockShadow.fAlpha < 1f) this.rcRockShadow.fAlpha += (1f / (800f / 18f));
            }

            // Gem falls in screen Y with speed counter/34 held between 0.5 and 2.5: 0.5 for the
            // first 17 frames, 1 at frame 34, 2.5 from frame 85 on.
            if (this.iGemState == 1)
            {
                this.iGemCounter++;
                float fMove = this.iGemCounter / 34f;
                fMove = Math.Min(Math.Max(0.5f, fMove), 2.5f);
                this.xGem.xTransform.v2Pos.Y += fMove;
                // Needs both the Y threshold and rendered frame 5 of the current animation, so the
                // switch to animation 2 lines up with that frame even if the gem passed Y 850
                // earlier.
                if (this.xGem.xTransform.v2Pos.Y >= 850f && this.xGem.xRenderComponent.AsAnimated().GetCurrentAnimation().iRenderedFrame == 5) 
                {
                    this.xGem.xRenderComponent.AsAnimated().SwitchAnimation(2);
                    this.iGemState = 2;
                    this.iGemCounter = 0;
                }
            }
            else if (this.iGemState == 2)
            {
                // Settling step: 1 unit per frame for the first 31 frames, then 0.5, until
                // animation 2 ends.
                this.iGemCounter++;
                if (this.iGemCounter >= 32)
                {
                    this.xGem.xTransform.v2Pos.Y += 0.5f;
                }
                else
                {
                    this.xGem.xTransform.v2Pos.Y += 1f;
                }
                if (this.xGem.xRenderComponent.AsAnimated().GetCurrentAnimation().bAtEnd == true)
                {
                    // Animation end hands off to instruction 3, which moves gemState to 3 so this
                    // branch stops running; instruction 3 ignores later calls.
                    this.OnInstruction(3);
                }
            }

            // Boulder drop: leaves a ghost image each frame and lowers the render offset 15 per
            // frame, so from -220 it lands on the 15th frame (-220 + 15 × 15 = 5, clamped to 0).
            if (this.iBoulderState == 1)
            {
                //Ghost
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xBoulder.xTransform.v2Pos, this.xBoulder.xRenderComponent));

                //Movement
                this.xBoulder.xRenderComponent.v2OffsetRenderPos.Y += 15f;
                if (this.xBoulder.xRenderComponent.v2OffsetRenderPos.Y > 0)
                {
                    this.xBoulder.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    this.iCounter = 0;
                    this.iBoulderState = 2; //Waiting

                    // Landing shake plus three sand bursts below and to each side, sorted just
                    // above the boulder's virtual height.
                    CAS.Camera.SetShake(65);

                    Animation sandAnim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Grab/SandEffectAppear"), new Vector2(48, 60), 4, 16, 99, 80, 0, 0, 8, Animation.LoopSettings.Clamp);
                    SortedAnimated sandBoom = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xBoulder.xTransform.v2Pos + new Vector2(0f, 9f), sandAnim));
                    sandBoom.xRenderComponent.fVirtualHeight = this.xBoulder.xRenderComponent.fVirtualHeight + 2f;
                    sandBoom = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xBoulder.xTransform.v2Pos + new Vector2(-40f, -5f), sandAnim));
                    sandBoom.xRenderComponent.fVirtualHeight = this.xBoulder.xRenderComponent.fVirtualHeight + 7f;
                    sandBoom = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xBoulder.xTransform.v2Pos + new Vector2(40f, -5f), sandAnim));
                    sandBoom.xRenderComponent.fVirtualHeight = this.xBoulder.xRenderComponent.fVirtualHeight + 7f;
                }
            }
            else if (this.iBoulderState == 2)
            {
                //Updates in OnInstruction, this.xBoulderAP is waiting for : 1
            }
            else if (this.iBoulderState == 3)
            {
                //Acceleration
                this.iCounter++;
                // Linear acceleration: fRate = 4 × counter / 80, so 2 at frame 40 and capped at 4
                // from frame 80 on.
                float speedMax = 4f;
                float fRate = speedMax * (this.iCounter / (80f));
                if (fRate > speedMax)
                {
                    fRate = speedMax;
                }

                //Hit again?
                this.xBoulderAP.lxHitEntities.Clear();

                //Podium breaks
                if (this.xPodium.xRenderComponent.fAlpha == 1.0f && this.xBoulder.xTransform.v2Pos.Y >= 179)
                {
                    this.xPodium.xRenderComponent.fAlpha = 0.0f;
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xPodium.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.RockBreak3, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight -= 7f;
                }

                //Sticky
                if (fRate > 2)
                {
                    foreach (PlayerView p in Program.game.dixPlayers.Values)
                    {
                        //Boulder speed within 20 units of it, base speed from 120 units away
                        float fPosDiff = (MathHelper.Distance(p.xEntity.xTransform.v2Pos.Y, this.xBoulder.xTransform.v2Pos.Y) - 20f) / 100f;
                        if (fPosDiff > 1f)
                        {
                            fPosDiff = 1f;
                        }
                        if (fPosDiff < 0f)
                        {
                            fPosDiff = 0f;
                        }
                        p.xEntity.xBaseStats.fBaseMoveSpeed = 2f + (fRate - 2f) * (1f - fPosDiff);
                        // While the player plays animation 6 their combat colliders are turned
                        // off; otherwise living players get them back on each frame.
                        if (p.xEntity.xRenderComponent.iActiveAnimation == 6)
                        {
                            p.xEntity.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Combat, CollisionComponent.ColliderProperty.Inactive);
                        }
                        else if (p.xViewStats.bIsDead == false)
                        {
                            p.xEntity.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Combat, CollisionComponent.ColliderProperty.Active);
                        }
                    }
                }

                //Movement
                this.xBoulder.xTransform.v2Pos.Y += fRate;
                // Impact with the arch at Y 851: every step from here to the end of the block runs
                // once, because the state becomes 4.
                if (this.xBoulder.xTransform.v2Pos.Y >= 851f)
                {
                    //Sounds
                    Program.game.xSoundSystem.StopSong(true);
                    // The rolling cue is only stopped when it exists and is still playing.
                    if (this.cueBoulder != null && this.cueBoulder.IsPlaying == true) this.cueBoulder.Stop();
                    Program.game.xSoundSystem.PlayInterfaceCue("BoulderHitArch");

                    //Positionings
                    this.xBoulder.xTransform.v2Pos.Y = 851f;
                    // State 4 only drives the follow-up shakes at frames 20 and 40.
                    this.iBoulderState = 4;
                    this.iCounter = 0;
                    CAS.Camera.SetShake(50);
                    this.xBoulder.xRenderComponent.AsAnimated().SwitchAnimation(0);
                    //Trigger arch collapse
                    IEffect pFX = Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xBoulder.xTransform.v2Pos + new Vector2(0f, 1f), this.xBoulder.xRenderComponent, 0.04f, 0.95f, 0.008f));
                    // Long-fading ghost at the impact point, sorted low at virtual height 2.
                    pFX.xRenderComponent.fVirtualHeight = 2f;
                    Animation sandAnim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Grab/SandEffectAppear"), new Vector2(48f, 60f), 4, 16, 99, 80, 0, 0, 8, Animation.LoopSettings.Clamp);
                    SortedAnimated sandBoom = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(262f, 857f), sandAnim));
                    sandBoom.xRenderComponent.fVirtualHeight = this.xBoulder.xRenderComponent.fVirtualHeight + 15f;
                    sandBoom = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(376f, 857f), sandAnim));
                    sandBoom.xRenderComponent.fVirtualHeight = this.xBoulder.xRenderComponent.fVirtualHeight + 15f;
                    sandBoom = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(new Vector2(319f, 862f), sandAnim));
                    sandBoom.xRenderComponent.fVirtualHeight = this.xBoulder.xRenderComponent.fVirtualHeight + 15f;
                    // Swaps the arch: loads the broken arch drawing and hides the whole one, then
                    // adds the same blocking box the already-won branch of OnAdd registers.
                    Program.game._LoadObject_LoadArbitraryStatic("Bkg/Zone017_Desert/Stuff/Ruin/dragonarch_paj", new Vector2(250f, 855f), new Vector2(16f, 139f), 1f);
                    this.xWholeArc.xRenderComponent.Unregister();
                    Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(197, 564, 260, 295));

                    //No more push
                    this.colBoulderMovementCollider.bIsActive = false;
                    this.xBoulderAP.UnregisterCurrent();

                    //Create chippings
                    Dictionary<ushort, Animation> dicRock = new Dictionary<ushort, Animation>();
                    // Debris animations: 0 is a still frame, 1 plays five frames and at frame 5
                    // fires the frame swaps and the -0.025 alpha step listed with it.
                    dicRock[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Ruin/ArchBreak/Rock"), new Vector2(9f, 8f), 4, 1, 18, 12, 0, 0, 8, Animation.LoopSettings.Looping);
                    dicRock[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Ruin/ArchBreak/Rock"), new Vector2(9f, 8f), 4, 5, 18, 12, 18, 0, 8, Animation.LoopSettings.PauseOne, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5f), new AnimInsEvent(AnimInsEvent.EventType.SwapAnimationFrame, 300f, 0f)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5f), new AnimInsEvent(AnimInsEvent.EventType.AdjustAlpha, -0.025f)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5f), new AnimInsEvent(AnimInsEvent.EventType.SwapAnimationFrame, 40f, 0f)));
                    Dictionary<ushort, Animation> dicRockSmall = new Dictionary<ushort, Animation>();
                    dicRockSmall[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Ruin/ArchBreak/RockSmall"), new Vector2(7f, 5f), 4, 1, 13, 9, 0, 0, 8, Animation.LoopSettings.Looping);
                    dicRockSmall[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Ruin/ArchBreak/RockSmall"), new Vector2(7f, 5f), 4, 5, 13, 9, 13, 0, 8, Animation.LoopSettings.PauseOne, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5f), new AnimInsEvent(AnimInsEvent.EventType.SwapAnimationFrame, 300f, 0f)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5f), new AnimInsEvent(AnimInsEvent.EventType.AdjustAlpha, -0.025f)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5f), new AnimInsEvent(AnimInsEvent.EventType.SwapAnimationFrame, 40f, 0f)));
                    List<Vector2> v2Positions = new List<Vector2>()
                    {
                        new Vector2(238, 818),
                        new Vector2(260, 800),
                        new Vector2(259, 797),
                        new Vector2(277, 759),
                        new Vector2(282, 756),
                        new Vector2(296, 753),
                        new Vector2(338, 752),
                        new Vector2(378, 794),
                        new Vector2(402, 796)
                    };
                    foreach (Vector2 v2Pos in v2Positions)
                    {
                        // Each piece lands at Y 857 and falls from its listed spot, so the drop
                        // height is 857 minus its Y; for (238, 818) that is 39.
                        Vector2 v2Final = new Vector2(v2Pos.X, 857);
                        ushort iType = 1;
                        // Large or small debris is chosen by whether the current effect count is
                        // even; adding each piece raises that count, so the choice can differ from
                        // piece to piece.
                        SortedAnimated sortRock = SortedAnimated.CreateChameleon(v2Final, 0, (Program.game.lxEffects.Count % 2 == 0) ? dicRock : dicRockSmall);
                        // The fourth argument becomes 0.1, 0.15 or 0.2 depending on the effect
                        // count modulo 3.
                        FallingThing fallRock = Program.game._EffectMaster_AddEffect(new FallingThing(sortRock, v2Final, v2Final.Y - v2Pos.Y, 0.1f + (Program.game.lxEffects.Count % 3) * 0.05f, 0.08f, 1.05f, iType));

                        StaticRenderComponent shadowRock = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Echo Spirit/Death/Shadow"));
                        shadowRock.v2Offset = new Vector2(6f, 4f);
                        fallRock.SetShadow(shadowRock, 1f, 100f, 40f, 0.1f, 0.5f);
                        // Each piece then drifts down the screen at a random 0.5 to 1.5,
                        // multiplied by 0.96 per step.
                        fallRock.v2SurfaceMovement = new Vector2(0, 0.5f + (float)CAS.RandomInVisual.NextDouble() * 1f);
                        fallRock.fSurfaceMovementAcceleration = 0.96f;
                    }

                    Animation smokeAnim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Bkg/Zone017_Desert/Stuff/Ruin/ArchBreak/Smoke"), new Vector2(12f, 1f), 4, 13, 24, 21, 0, 0, 13, Animation.LoopSettings.Clamp);
                    List<Vector2> v2Puffs = new List<Vector2>()
                    {
                        new Vector2(272, 772),
                        new Vector2(280, 757),
                        new Vector2(296, 752),
                        new Vector2(339, 751),
                        new Vector2(261, 794)
                    };
                    foreach (Vector2 v2Target in v2Puffs)
                    {
                        SortedAnimated smoke = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Target, smokeAnim));
                        // Virtual height 860 minus Y sorts each puff by its height above the
                        // ground; (272, 772) gets 88.
                        smoke.xRenderComponent.fVirtualHeight = 860 - v2Target.Y;
                    }

                    //Speed back to normal
                    foreach (PlayerView p in Program.game.dixPlayers.Values)
                    {
                        p.xEntity.xBaseStats.fBaseMoveSpeed = 2f;
                        p.xEntity.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Combat, CollisionComponent.ColliderProperty.Active);
                    }
                }
            }
            else if (this.iBoulderState == 4)
            {
                // Follow-up shakes 20 and 40 frames after impact, each weaker than the last.
                this.iCounter++;
                if (this.iCounter == 20)
                {
                    CAS.Camera.SetShake(40);
                }
                else if (this.iCounter == 40)
                {
                    CAS.Camera.SetShake(30);
                }
            }

            // Zero means idle. Instruction 8 starts it at 1, so frame numbers here are counted
            // from the start of the collapse.
            if (this.iFallingRocksCounter > 0)
            {
                // Timeline from instruction 8: sound at frame 30, three small rocks falling from
                // the top at frames 58, 64 and 70, then the small, medium and large roof rocks
                // starting their drop at frames 60, 80 and 125.
                this.iFallingRocksCounter++;
                if (this.iFallingRocksCounter == 30)
                {
                    Program.game.xSoundSystem.PlayInterfaceCue("roof_collapse");
                }
                if (this.iFallingRocksCounter == 58)
                {
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(284, -10), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMini, new Vector2(0, 3), 75, 20, 1f, RenderMaster.SubRenderLayer.Unregistered));
                }
                if (this.iFallingRocksCounter == 64)
                {
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(360, -10), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMini, new Vector2(0, 3), 75, 20, 1f, RenderMaster.SubRenderLayer.Unregistered));
                }
                if (this.iFallingRocksCounter == 70)
                {
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(370, -10), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMini, new Vector2(0, 3), 75, 20, 1f, RenderMaster.SubRenderLayer.Unregistered));
                }
                // Large rock falls 4 per frame, plus an extra (counter - 130) / 20 × 2 after frame
                // 135; at frame 150 that is 4 + 2 = 6 per frame.
                if (this.iFallingRocksCounter >= 125 && this.xLargeRock.xRenderComponent.v2OffsetRenderPos.Y < 0)
                {
                    this.xLargeRock.xRenderComponent.v2OffsetRenderPos.Y += 4;
                    if (this.iFallingRocksCounter > 135) this.xLargeRock.xRenderComponent.v2OffsetRenderPos.Y += ((this.iFallingRocksCounter - 130) / 20f) * 2f;
                    // On landing the offset is clamped to 0, the landing animation starts, and the
                    // sprite is moved to the below-sorted layer so later objects draw over it; the
                    // offset is then no longer below 0, so this runs once.
                    if (this.xLargeRock.xRenderComponent.v2OffsetRenderPos.Y >= 0f)
                    {
                        this.xLargeRock.xRenderComponent.v2OffsetRenderPos.Y = 0f;
                        (this.xLargeRock.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        Program.game.xRenderMaster.UnregisterRenderComponenent(this.xLargeRock.xRenderComponent);
                        Program.game.xRenderMaster.RegisterBelowSorted(this.xLargeRock.xRenderComponent);
                    }
                }
                // Medium rock falls 5 per frame from -240, landing after 48 frames.
                if (this.iFallingRocksCounter >= 80 && this.xMediumRock.xRenderComponent.v2OffsetRenderPos.Y < 0)
                {
                    this.xMediumRock.xRenderComponent.v2OffsetRenderPos.Y += 5f;
                    if (this.xMediumRock.xRenderComponent.v2OffsetRenderPos.Y >= 0f)
                    {
                        this.xMediumRock.xRenderComponent.v2OffsetRenderPos.Y = 0f;
                        (this.xMediumRock.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        Program.game.xRenderMaster.UnregisterRenderComponenent(this.xMediumRock.xRenderComponent);
                        Program.game.xRenderMaster.RegisterBelowSorted(this.xMediumRock.xRenderComponent);
                    }
                }
                // Small rock falls 5 per frame from -210, landing after 42 frames.
                if (this.iFallingRocksCounter >= 60 && this.xSmallRock.xRenderComponent.v2OffsetRenderPos.Y < 0)
                {
                    this.xSmallRock.xRenderComponent.v2OffsetRenderPos.Y += 5f;
                    if (this.xSmallRock.xRenderComponent.v2OffsetRenderPos.Y >= 0f)
                    {
                        this.xSmallRock.xRenderComponent.v2OffsetRenderPos.Y = 0f;
                        (this.xSmallRock.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                        Program.game.xRenderMaster.UnregisterRenderComponenent(this.xSmallRock.xRenderComponent);
                        Program.game.xRenderMaster.RegisterBelowSorted(this.xSmallRock.xRenderComponent);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the scripted steps of the boulder event
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Step 0 fences the fight area with the outline box and eight spears spaced 7 apart,
            // then starts the boulder drop.
            if (byInstructionID == 0) //Close
            {
                Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colFightColliders);
                for (int i = 0; i < 8; i++)
                {
                    this.lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(296 + i * 7, 1026), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered)));
                }

                this.iBoulderState = 1; //Falling

                //Don't let people check sol gem until fight ready
                foreach (ITrigger trig in Program.game.xLevelMaster.lxSceneTriggers)
                {
                    // Shrinks every examine-icon trigger in the scene to a 1 by 1 box at the
                    // origin, not only the gem's.
                    if (trig is ShowExamineIconTrigger)
                    {
                        (trig as ShowExamineIconTrigger).colHitbox = new BoxCollider(new Rectangle(0, 0, 1, 1));
                    }
                }
            }
            else if (byInstructionID == 1) //Start boulder
            {
                // The cue is kept so impact can stop it. Instruction 4 stops it when it is
                // already set.
                this.cueBoulder = Program.game.xSoundSystem.PlayTrackableInterfaceCue("BoulderRolling");

                // Rolling starts from counter 0, so acceleration begins at 4/80 per frame.
                this.iCounter = 0;
                this.iBoulderState = 3;
                this.xBoulder.xRenderComponent.AsAnimated().SwitchAnimation(1); //boulder begin frames

                //Move around invis
                this.xBoulder.xRenderComponent.fVirtualHeight = -10f;
                // Registers the pushing collider and the attack together; both are turned off
                // again on impact.
                Program.game.xCollisionMaster.RegisterStaticCollider(this.colBoulderMovementCollider);
                this.xBoulderAP.RegisterCurrent();
            }
            else if (byInstructionID == 2) //Gem starting rising
            {
                // Gem starts falling, jumping 24 units down at once as its animation begins.
                this.iGemState = 1;
                this.xGem.xRenderComponent.AsAnimated().SwitchAnimation(1); //Rising gem
                this.xGem.xTransform.v2Pos.Y += 24;
            }
            else if (byInstructionID == 3) //Gem gotten
            {
                // Guard keeps the crystal block and the flag trigger from being created twice when
                // Update keeps calling this step.
                if (this.iGemState != 3) //Only once
                {
                    this.iGemState = 3;
                    this.colGroundCrystalCollider = new BoxCollider(309, 906, 23, 12);
                    Program.game.xCollisionMaster.RegisterStaticCollider(this.colGroundCrystalCollider); //Register crystal block
                    // Spawns the anchor object and configures it as a player-only pressure plate
                    // at the crystal, tied to the found-treasure flag; the cast assumes the
                    // spawned object is a FlagInteractionTrigger.
                    FlagInteractionTrigger xFlag = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.LODesertFlyingTempleAnchor, new Vector2(319f, 197f)) as FlagInteractionTrigger; //Flip the key switch
                    xFlag.SetInfo(new BoxCollider(new Rectangle(301, 895, 39, 28)), 2, SoG.FlagCodex.FlagID._MainStory_Desert_FoundMainRuinTreasure, 0);
                    xFlag.colInteractCollider.ibitLayers = Utility.CreateIntMask(new int[] { (int)Collider.ColliderLayers.Players });
                    xFlag.bIsPlate = true;
                    xFlag.bEnforceDirection = false;
                    xFlag.bClientForwardOnly = true;
                }
            }
            else if (byInstructionID == 4) //Skip intro
            {
                // Skip jumps straight to the waiting layout: restarts the gem fall from (320,
                // 199), then advances the class by 120 frames.
                if (this.cueBoulder != null && this.cueBoulder.IsPlaying == true) this.cueBoulder.Stop();
                this.iGemState = 1;
                this.iGemCounter = 0;
                this.xGem.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                this.xGem.xTransform.v2Pos.X = 320;
                this.xGem.xTransform.v2Pos.Y = 199;
                // Each loop pass runs the whole Update, so any active boulder, shadow or roof
                // timeline also moves 120 frames, and updates the gem animation by hand alongside
                // it.
                for (int i = 0; i < 120; i++)
                {
                    this.Update();
                    this.xGem.xRenderComponent.AsAnimated().Update();
                }
                // When step 0 never ran, its fence setup is repeated here, though its
                // examine-trigger change is not.
                if (iBoulderState == 0)
                {
                    Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colFightColliders);
                    for (int i = 0; i < 8; i++)
                    {
                        this.lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(296 + i * 7, 1026), SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence_Small, RenderMaster.SubRenderLayer.Unregistered)));
                    }
                }

                // Whatever the boulder was doing, it is placed landed and waiting for instruction
                // 1.
                this.xBoulder.xRenderComponent.v2OffsetRenderPos.Y = 0;
                this.iCounter = 0;
                this.iBoulderState = 2; //Waiting state
            }
            else if (byInstructionID == 5) //Show sol gem
            {
                // Places the boss at the crystal area and starts its get-up animation.
                this.xSolGem.xTransform.SetBoth(new Vector2(320f, 879f)); //Moves the boss
                this.xSolGem.xRenderComponent.SwitchAnimation(1); //He gets up from boss defeated
            }
            else if (byInstructionID == 6) //ENGAGE!
            {
                (this.xSolGem as SoG.Boss).EnterBattle(); //Starts bosses behaviour
                // Reactivating behaviour and dropping the crystal block let the boss move and
                // fight.
                this.xSolGem.xBehaviour.bActive = true; //Set it back active from when it boss got locked by battle=false
                this.colGroundCrystalCollider.bIsActive = false;
            }
            else if (byInstructionID == 7) //Defeat
            {
                // Switches every spear to animation 2 and lifts the fence box, reopening the area.
                foreach (SortedAnimated spear in this.lxSpears)
                {
                    spear.xRenderComponent.AsAnimated().SwitchAnimation(2); //Green spear fetish
                }

                this.colFightColliders.bIsActive = false;

                CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Quests.Objective_SpecialObjective.UniqueID._DoStuff_GetRedSun);
                // Adding this flag makes a later OnAdd take the already-won branch.
                CAS.Flags.Add(FlagCodex.FlagID._TempTrigger_DesertSolemFightCompleted);
            }
            else if (byInstructionID == 8) //Start collapsing roof
            {
                // Starts at 1, so the collapse sound and every rock frame in Update are reached.
                this.iFallingRocksCounter = 1;
            }
            else if (byInstructionID == 9) //Show boulder shadow
            {
                // Any alpha above 0 lets Update grow and fade in the shadow.
                this.rcRockShadow.fAlpha = 0.1f;
            }
            else if (byInstructionID == 10) //Boulder rolling, so unblock door
            {
                // Same collider that step 6 turns off; requires step 3 to have created it.
                this.colGroundCrystalCollider.bIsActive = false;
            }
        }
        #endregion
    }
}
