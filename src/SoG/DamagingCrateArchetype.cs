/*
 * Implements a thorn-like crate that damages players and environmental hazards through one
 * AttackPhase tied to a single collider, and that steps through timed stages: hidden until a
 * pre-delay ends, unarmed until an active delay ends, and destroyed after an optional countdown.
 * Update runs these countdowns on the host or offline. On a client it runs them only for the
 * season-change auto type or when bRunRegularUpdateOnClient is set. Otherwise clients follow
 * network instructions: 10 arms the thorn, and 20 replays the arena version's debris burst.
 * SetAttackPhase must be called before SetDelay or SetPreDelay, which use xAttackPhase without a
 * null check. A separate white-flash countdown fades a shader parameter each frame.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class DamagingCrateArchetype : CrateArchetype
    {
        public enum Animations : ushort { Active, Hit, Spawning, Dying, Retract, Still, Idle, Really_Hit }
        public enum AnimationTypes : ushort { Debris }
        public enum Spritesheets : byte { Debris }

        /// <summary>
        /// Countdown in frames until the thorn sprouts; -1 (or 0) means nothing is pending. Update
        /// only decrements positive values, and on reaching 0 it plays Spawning and restores full
        /// alpha.
        /// </summary>
        public int iDelayBeforeSproutSpawn = -1;
        /// <summary>
        /// Countdown until the thorn arms, with the same -1/positive convention. It ticks in the
        /// same Update as the sprout countdown, so it must be the larger value if arming should
        /// follow sprouting.
        /// </summary>
        public int iDelayBeforeActive = -1;
        /// <summary>
        /// Frames until Destroy. Update tests &gt;= 0 and then post-decrements, so a value of 2
        /// destroys on the third eligible Update (2→1, 1→0, then 0 fires and leaves -1). A value of
        /// -1 disables it.
        /// </summary>
        public int iDestroyAt = -1;


        public Collider colDamagingCollider;




        /// <summary>
        /// Null until SetAttackPhase runs. Its hit list is emptied at the end of every Update.
        /// </summary>
        public AttackPhase xAttackPhase;

        /// <summary>
        /// Lets a client run the countdowns itself. Like the auto type, it stops the instructions
        /// 10 and 11 from being sent.
        /// </summary>
        public bool bRunRegularUpdateOnClient = false;




        public static int ThornDamage
        {
            get { return 15; }
        }

        public DamagingCrateArchetype(int p_iTimesToHitBeforeDestroy)
            : base( p_iTimesToHitBeforeDestroy)
        {
            // Gives the crate its own stats with knockback off, so hits do not push it.
            this.xBaseStats = new BaseStats(this);
            this.xBaseStats.bAllowKnockback = false;
        }
        /// <summary>
        /// Replaces any earlier phase, unregistering it first so it stops dealing damage. It then
        /// links the phase and the collider both ways and registers the new phase at once, so the
        /// crate is dangerous immediately unless SetDelay or SetPreDelay follows.
        /// </summary>
        public void SetAttackPhase(Collider col, int iDamage)
        {
            if (this.xAttackPhase != null)
                this.xAttackPhase.UnregisterCurrent();


            this.xAttackPhase = new AttackPhase(this);
            this.xAttackPhase.lxCurrentColliders.Add(col);
            this.xAttackPhase.xStats.iBaseDamage = iDamage;
            this.xAttackPhase.xStats.iBreakingPower = 1;
            this.xAttackPhase.xStats.fKnockBack = 20f;

            col.xAttackPhase = this.xAttackPhase;
            this.xAttackPhase.RegisterCurrent();

            // Targets are players and environmental hazards. The layers are added after
            // registration, on the same phase object.
            this.xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
            this.xAttackPhase.lenLayers.Add(Collider.ColliderLayers.EnivonmentalHazards);


        }
        /// <summary>
        /// Disarms the crate and turns off all its colliders until the countdown in Update reaches
        /// 0. At that point the phase is re-registered and the colliders are reactivated.
        /// </summary>
        public void SetDelay(int iDelay)
        {
            this.iDelayBeforeActive = iDelay;


            this.xAttackPhase.UnregisterCurrent();
            this.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

        }
        /// <summary>
        /// Also hides the crate (alpha 0). Sprouting only brings back visibility and the Spawning
        /// animation. Arming still depends on iDelayBeforeActive, because nothing else here
        /// re-registers the phase.
        /// </summary>
        public void SetPreDelay(int iPreDelay)
        {
            this.iDelayBeforeSproutSpawn = iPreDelay;

            this.xAttackPhase.UnregisterCurrent();
            this.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            this.xRenderComponent.fAlpha = 0f;
        }






        /// <summary>
        /// iWhiteFlashStart holds the full flash length in frames, and iWhiteFlashCurrent counts
        /// down from it in Update.
        /// </summary>
        public int iWhiteFlashStart;
        public int iWhiteFlashCurrent;

        /// <summary>
        /// Starts the flash at full strength (WhiteGrade 1). Update then lowers it to current/start
        /// × 0.2: for a flash time of 10, that gives 0.2, 0.18, … 0.02, after which the effect is
        /// cleared.
        /// </summary>
        public void SetWhiteFlash(int iFlashTime)
        {
            this.iWhiteFlashStart = this.iWhiteFlashCurrent = iFlashTime;
            this.xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 10);
            this.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 1f;
        }




        /// <summary>
        /// When this crate's own attack lands, it switches to Dying. IgnoreIfPlaying keeps repeated
        /// hits from restarting that animation. Destruction itself is not triggered here.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {


            this.xRenderComponent.AsAnimated().SwitchAnimation((ushort)Animations.Dying, Animation.CancelOptions.IgnoreIfPlaying);
        }
        /// <summary>
        /// Runs the base destruction first. Only the arena version adds the camera shake, the
        /// debris burst, the network instruction and the sound.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();


            if (this.enType == DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_ArenaVersion)
            {

                CAS.Camera.SetShake(35);

                Animation xAnim;
                SortedAnimated xSort;
                Watchers.WhateverFlyingInArcWatcher WhateParentWatcher;


                // Builds a 26×14 box centred on the crate (13 left, 7 up). Integer division gives
                // column step 26/5 = 5, row step 14/5 = 2, x jitter Next(26/6 = 4) → 0–3, and y
                // jitter Next(14/6 = 2) → 0–1.
                Rectangle r = new Rectangle((int)this.xTransform.v2Pos.X - 13, (int)this.xTransform.v2Pos.Y - 7, 26, 14);

                // Each of the five passes spawns two pieces: a small or medium chunk that flies in
                // an arc, and a tall animated piece that moves outward.
                for (int i = 0; i < 5; i++)
                {
                    // iLayi equals i because i < 5, giving columns 0–4. iLayj = i/2 gives rows
                    // 0,0,1,1,2. For example, i = 3 lands at x = Left+15..18 and y = Top+2..3. No
                    // point reaches the box centre (y offset 7), so the outward direction is never
                    // a zero vector.
                    int iLayi = i % 5;
                    int iLayj = i / 2;

                    // Odd passes use the small sprite, even passes the larger one.
                    if (i % 2 == 1)
                        xAnim = new Animation((ushort)AnimationTypes.Debris, (byte)Spritesheets.Debris, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Traps/ArenaSpike/Debris/DebrisSmall"), new Vector2(6f, 5f), 4, 1, 12, 10, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
                    else
                            xAnim = new Animation((ushort)AnimationTypes.Debris, (byte)Spritesheets.Debris, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Traps/ArenaSpike/Debris/Debris"), new Vector2(10f, 8f), 4, 1, 20, 15, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
                    

                    Vector2 v2Pos = new Vector2(r.Left + iLayi * (r.Width / 5) + CAS.RandomInVisual.Next(r.Width / 6), r.Top + iLayj * (r.Height / 5) + CAS.RandomInVisual.Next(r.Height / 6));
                    xSort = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, xAnim));
                    xSort.bDestroyAtEnd = false;

                    // The arc runs from the spawn point outward, along the direction away from the
                    // box centre, for 20–49 pixels. The next two arguments are randomized in 30–44
                    // and 40–59.
                    WhateParentWatcher = (Watchers.WhateverFlyingInArcWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(xSort, xSort.xTransform.v2Pos,  v2Pos + Utility.Normalize(v2Pos - Utility.PointToVector2(r.Center)) * (20 + CAS.RandomInVisual.Next(30)), 30 + CAS.RandomInVisual.Next(15), 40 + CAS.RandomInVisual.Next(20), ushort.MaxValue, 0.5f, 0f), true);
                    WhateParentWatcher.fSecondLoopFraction = 0.5f;

                    // The target rotation is chosen by i % 3. Passes 0–4 get π/2, −π/2, π, π/2,
                    // −π/2.
                    float fRot = MathHelper.PiOver2;
                    if (i % 3 == 1)
                        fRot = -MathHelper.PiOver2;
                    else if (i % 3 == 2)
                        fRot = MathHelper.Pi;
                    
                    // Rotates the chunk toward fRot in 4 or 5 steps.
                    Program.game._EntityMaster_AddWatcher(new Watchers.RotateInSteps(xSort.xRenderComponent, fRot, 4 + CAS.RandomInVisual.Next(2), 75, true), true);




                    // Draws a fresh position with the same grid formula for the second piece of
                    // this pass.
                    v2Pos = new Vector2(r.Left + iLayi * (r.Width / 5) + CAS.RandomInVisual.Next(r.Width / 6), r.Top + iLayj * (r.Height / 5) + CAS.RandomInVisual.Next(r.Height / 6));

                    if (i % 2 == 1)
                    {
                        // Unlike the arcing chunks, these tall pieces remove themselves: the
                        // instruction destroys the parent effect at frame 14. They move along the
                        // same outward direction from the box centre.
                        xAnim = new Animation((ushort)AnimationTypes.Debris, (byte)Spritesheets.Debris, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Traps/ArenaSpike/Debris/DebrisSpin"), new Vector2(10f, 46f), 4, 16, 20, 49, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 14), new AnimInsEvent(AnimInsEvent.EventType.DestroyParent, 0)));
                        xSort = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Pos, xAnim, Utility.Normalize(v2Pos - Utility.PointToVector2(r.Center)), 100000, 0, new Vector2(0.98f, 0.98f), RenderMaster.SubRenderLayer.Unregistered));
                        xSort.bDestroyAtEnd = false;
                    }
                    else
                    {
                        xAnim = new Animation((ushort)AnimationTypes.Debris, (byte)Spritesheets.Debris, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Traps/ArenaSpike/Debris/Big"), new Vector2(15f, 49f), 4, 16, 30, 51, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 14), new AnimInsEvent(AnimInsEvent.EventType.DestroyParent, 0)));
                        xSort = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Pos, xAnim, Utility.Normalize(v2Pos - Utility.PointToVector2(r.Center)), 100000, 0, new Vector2(0.98f, 0.98f), RenderMaster.SubRenderLayer.Unregistered));
                        xSort.bDestroyAtEnd = false;
                    }
                }


                
                // Instruction 20 makes clients replay this burst in OnNetworkInstruction. Their
                // offsets are drawn again from CAS.RandomInVisual there.
                this.SendNetworkInstruction(new float[] { 20f });
                Program.game.xSoundSystem.PlayCue("Fridge_DestroyTable", xTransform.v2Pos);


                
            }
        }
        public override void Update()
        {

            base.Update();

            // bAuto is true for the season-change auto type, or when the client-update flag is
            // set.
            bool bAuto = this.enType == DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_AutoDelayed_SeasonChangeSpecal || this.bRunRegularUpdateOnClient;


            if (iWhiteFlashCurrent > 0)
            {
                // Fades linearly from 0.2 toward 0 as the countdown falls. The effect is cleared
                // on the frame the counter reaches 0.
                this.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = iWhiteFlashCurrent / (float)this.iWhiteFlashStart * 0.2f;
                this.iWhiteFlashCurrent--;

                if (this.iWhiteFlashCurrent == 0)
                    this.xRenderComponent.ClearEffect();
            }
            // Plain clients skip the countdowns and wait for instructions 10 and 20 instead.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || bAuto)
            {
                if (this.iDelayBeforeSproutSpawn > 0)
                {
                    this.iDelayBeforeSproutSpawn--;
                    if (this.iDelayBeforeSproutSpawn == 0)
                    {
                        // Auto objects count down on every machine, so the instruction is only
                        // sent for non-auto ones.
                        if (!bAuto)
                            this.SendNetworkInstruction(new float[] { 11f });
                        this.xRenderComponent.SwitchAnimation((ushort)Animations.Spawning, Animation.CancelOptions.RestartIfPlaying);
                        this.xRenderComponent.fAlpha = 1f;
                    }
                }
                if (iDelayBeforeActive > 0)
                {
                    this.iDelayBeforeActive--;
                    if (iDelayBeforeActive == 0)
                    {
                        if (!bAuto)
                            SendNetworkInstruction(new float[] { 10f });
                        this.xRenderComponent.SwitchAnimation((ushort)Animations.Active);
                        // Arms the thorn only if SetAttackPhase has run. The colliders are
                        // reactivated either way.
                        if (this.xAttackPhase != null)
                            this.xAttackPhase.RegisterCurrent();
                        xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                    }
                }
                if (iDestroyAt >= 0)
                {
                    // Post-decrement: 0 fires Destroy this frame, and the counter then rests at
                    // -1, which stops further checks.
                    if (iDestroyAt-- == 0)
                    {
                        Destroy();
                    }
                }
            }


            // Clearing this every frame means earlier hits never exclude an entity from being hit
            // again by this crate.
            if (this.xAttackPhase != null)
                this.xAttackPhase.lxHitEntities.Clear();
        }
        /// <summary>
        /// Attacks whose handle contains "ShadowClone" get only the base handling. Any other attack
        /// plays Hit and may disarm the crate.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            if (xAtPhase != null && xAtPhase.xStats.sAttackHandle.Contains("ShadowClone"))
            {
                return;
            }

            xRenderComponent.AsAnimated().SwitchAnimation((ushort)Animations.Hit, Animation.CancelOptions.IgnoreIfPlaying);

            // Once the hit count reaches the limit, the crate stops dealing damage, even before it
            // is removed.
            if (this.iTimesHit >= this.iTimesToHitBeforeDestroy && this.xAttackPhase != null)
                this.xAttackPhase.UnregisterCurrent();
        }

        /// <summary>
        /// Instruction 10 mirrors Update's activation (animation plus colliders) but does not
        /// register the attack phase. Instruction 20 replays the arena debris burst and sound
        /// without sending anything further. Instruction 9999 switches to the animation id carried
        /// in p_af[1]. Any other code goes to the base class.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 10f)
            {
                this.xRenderComponent.SwitchAnimation((ushort)Animations.Active);
                this.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
            }
            else if(p_af[0] == 20f)
            {

                CAS.Camera.SetShake(35);

                Animation xAnim;
                SortedAnimated xSort;
                Watchers.WhateverFlyingInArcWatcher WhateParentWatcher;


                Rectangle r = new Rectangle((int)this.xTransform.v2Pos.X - 13, (int)this.xTransform.v2Pos.Y - 7, 26, 14);

                for (int i = 0; i < 5; i++)
                {
                    int iLayi = i % 5;
                    int iLayj = i / 2;

                    if (i % 2 == 1)
                        xAnim = new Animation((ushort)AnimationTypes.Debris, (byte)Spritesheets.Debris, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Traps/ArenaSpike/Debris/DebrisSmall"), new Vector2(6f, 5f), 4, 1, 12, 10, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
                    else
                        xAnim = new Animation((ushort)AnimationTypes.Debris, (byte)Spritesheets.Debris, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Traps/ArenaSpike/Debris/Debris"), new Vector2(10f, 8f), 4, 1, 20, 15, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);


                    Vector2 v2Pos = new Vector2(r.Left + iLayi * (r.Width / 5) + CAS.RandomInVisual.Next(r.Width / 6), r.Top + iLayj * (r.Height / 5) + CAS.RandomInVisual.Next(r.Height / 6));
                    xSort = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, xAnim));
                    xSort.bDestroyAtEnd = false;

                    WhateParentWatcher = (Watchers.WhateverFlyingInArcWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(xSort, xSort.xTransform.v2Pos, v2Pos + Utility.Normalize(v2Pos - Utility.PointToVector2(r.Center)) * (20 + CAS.RandomInVisual.Next(30)), 30 + CAS.RandomInVisual.Next(15), 40 + CAS.RandomInVisual.Next(20), ushort.MaxValue, 0.5f, 0f), true);
                    WhateParentWatcher.fSecondLoopFraction = 0.5f;

                    float fRot = MathHelper.PiOver2;
                    if (i % 3 == 1)
                        fRot = -MathHelper.PiOver2;
                    else if (i % 3 == 2)
                        fRot = MathHelper.Pi;

                    Program.game._EntityMaster_AddWatcher(new Watchers.RotateInSteps(xSort.xRenderComponent, fRot, 4 + CAS.RandomInVisual.Next(2), 75, true), true);




                    v2Pos = new Vector2(r.Left + iLayi * (r.Width / 5) + CAS.RandomInVisual.Next(r.Width / 6), r.Top + iLayj * (r.Height / 5) + CAS.RandomInVisual.Next(r.Height / 6));

                    if (i % 2 == 1)
                    {
                        xAnim = new Animation((ushort)AnimationTypes.Debris, (byte)Spritesheets.Debris, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Traps/ArenaSpike/Debris/DebrisSpin"), new Vector2(10f, 46f), 4, 16, 20, 49, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 14), new AnimInsEvent(AnimInsEvent.EventType.DestroyParent, 0)));
                        xSort = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Pos, xAnim, Utility.Normalize(v2Pos - Utility.PointToVector2(r.Center)), 100000, 0, new Vector2(0.98f, 0.98f), RenderMaster.SubRenderLayer.Unregistered));
                        xSort.bDestroyAtEnd = false;
                    }
                    else
                    {
                        xAnim = new Animation((ushort)AnimationTypes.Debris, (byte)Spritesheets.Debris, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Traps/ArenaSpike/Debris/Big"), new Vector2(15f, 49f), 4, 16, 30, 51, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 14), new AnimInsEvent(AnimInsEvent.EventType.DestroyParent, 0)));
                        xSort = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Pos, xAnim, Utility.Normalize(v2Pos - Utility.PointToVector2(r.Center)), 100000, 0, new Vector2(0.98f, 0.98f), RenderMaster.SubRenderLayer.Unregistered));
                        xSort.bDestroyAtEnd = false;
                    }
                }

                Program.game.xSoundSystem.PlayCue("Fridge_DestroyTable", xTransform.v2Pos);


            }
            else if (p_af[0] == 9999f)
            {
                this.xRenderComponent.SwitchAnimation((ushort)p_af[1]);
            }
            else
                base.OnNetworkInstruction(p_af);
        }
        /// <summary>
        /// A callback whose first alterable value is 0 arms the attack phase at that animation
        /// frame. A value of 287 spawns a red ghost image raised by 2 virtual height.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {

            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                if (this.xAttackPhase != null)
                    this.xAttackPhase.RegisterCurrent();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 287f)
            {
                VFX_GenericGhostImage eff = Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent, Color.Red, 0.15f, 1f, 0.2f));
                eff.xRenderComponent.fVirtualHeight += 2;
            }
        }
        /// <summary>
        /// Unregisters the phase, so a destroyed crate no longer deals damage.
        /// </summary>
        public override void OnDestroy()
        {
            if (this.xAttackPhase != null)
                this.xAttackPhase.UnregisterCurrent();
        }
    }
}
