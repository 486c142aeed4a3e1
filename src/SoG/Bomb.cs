/*
 * Drives a timed bomb that is launched in one of three ways and then explodes. SetInfo_Bounce
 * slides it along the ground, SetInfo_Fall drops it from above with a growing shadow, and
 * SetInfo_ArcFall lobs it along a height curve. Update moves it according to the flags those
 * setters leave and advances iCounter toward iExplodeAt. Near the end it switches to a warning
 * animation, and at the mark it calls Destroy. Destroy runs once: it plays the blast visuals,
 * spawns the damaging circle on non-client roles and tells peers to show the same visuals through
 * OnNetworkInstruction.
 */
using System;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG.Modding;

namespace SoG
{
    public class Bomb : CrateArchetype
    {
        /// <summary>
        /// Ground shadow used only by the fall and arc-fall modes. It is null once the bomb has
        /// landed, or when neither mode was set up.
        /// </summary>
        private StaticRenderComponent xShadowRC;
        /// <summary>
        /// Frames spent while animation 0 or 1 is active. Update uses it to step the ground slide
        /// down.
        /// </summary>
        private int iPreCounter;
        /// <summary>
        /// Fuse frames. They advance only while the active animation index is above 1, and the bomb
        /// explodes when this equals iExplodeAt.
        /// </summary>
        private int iCounter;
        private int iExplodeAt;
        /// <summary>
        /// Per-frame movement chosen at launch. Update scales it down in stages for the slide.
        /// </summary>
        private Vector2 v2StartMoveDir;
        /// <summary>
        /// Frames over which the fall-mode shadow grows to full size. The sprite starts dropping
        /// once the shadow is about 86% grown.
        /// </summary>
        private int iFallAppearDelay;
        private bool bFall;
        private bool bSilent;
        private bool bArcFall;
        private Vector2 v2ArcFall_StartPos;
        private Vector2 v2ArcFall_EndPos;
        private int iArcFall_TravelTime;
        private int iArcFall_Counter;
        /// <summary>
        /// Added to the explosion's base damage in both the normal and the roguelike formula.
        /// </summary>
        public int iExtraDamage;
        /// <summary>
        /// When set, a server sends the arc end position to peers halfway through the flight.
        /// </summary>
        public bool bShareArcFallPos;
        private Vector2 v2MoveDir = Vector2.Zero;
        public float fExplosionRadius = 40f;
        private float fArcFall_MaxHeight = 10f;
        /// <summary>
        /// Guards Destroy so the blast, the damage spell and the network message happen only once.
        /// </summary>
        private bool bExploded;

        public Bomb(int p_iTimesToHitBeforeDestroy)
            : base(p_iTimesToHitBeforeDestroy)
        {
            xBaseStats = new BaseStats(this);
            xBaseStats.bAllowKnockback = false;
        }

        /// <summary>
        /// Peers mirror a server bomb here. Code 1 plays the blast visuals and calls the base
        /// Destroy directly, so no damage spell is spawned and no further message is sent. Code 2
        /// replaces the arc end point, which the Lerp in Update uses from the next frame on. Any
        /// other code is ignored.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 1f)
            {
                CreateEffect();
                base.Destroy();
            }
            else
            {
                if (p_af[0] != 2.0)
                    return;
                this.v2ArcFall_EndPos = new Vector2(p_af[1], p_af[2]);
            }
        }

        private void CreateEffect()
        {
            Random randomInVisual = CAS.RandomInVisual;
            SortedAnimated xEffect1 = (SortedAnimated)Program.game._EffectMaster_AddEffect((IEffect)new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            if (!this.bSilent)
                Program.game.xSoundSystem.PlayCue("BombAxploda", this.xTransform.v2Pos);
            for (int index = 0; index < 16; ++index)
            {
                // Sixteen particles are spaced 2π/16 apart. Their speeds zigzag between 0.8 and
                // 1.0 of the base in four ramps; for example, index 2 gets 1 − 0.2·0.5 = 0.9, so
                // its speed is 1.6·0.9 = 1.44.
                float f = 6.2831855f * (index / 16f);
                Vector2 direction = Utility.RadiansToVector2(f);
                float fSpeedFactor = 2f;
                float fVariation = 0.2f;
                float fLowFactor = 1f - fVariation;
                if (index < 4)
                    fSpeedFactor = 1f - fVariation * (index / 4f);
                else if (index < 8)
                    fSpeedFactor = fLowFactor + fVariation * ((index - 4) / 4f);
                else if (index < 12)
                    fSpeedFactor = 1f - fVariation * ((index - 8) / 4f);
                else if (index < 16)
                    fSpeedFactor = fLowFactor + fVariation * ((index - 12) / 4f);
                randomInVisual.NextDouble();
                _Effect_MovingAnimated effect = (Program.GetTheGame()._EffectMaster_AddEffect((IEffect)new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01, direction * 1.6f * fSpeedFactor, 40, 20, 0.93f, RenderMaster.SubRenderLayer.Unregistered)) as _Effect_MovingAnimated);
                // Particles start at the bomb's own virtual height.
                effect.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                (effect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                // Each particle gets a random spin in [-0.25, 0.25).
                effect.fRotationMod = (float)randomInVisual.NextDouble() * 0.5f - 0.25f;
                effect.xRenderComponent.cColor = Color.Brown;
            }
        }

        public override void Destroy()
        {
            // A second call, such as the fuse firing after another trigger, returns here without a
            // second blast.
            if (this.bExploded)
                return;
            this.bExploded = true;
            // If the bomb is still mid-fall or mid-arc, the shadow would otherwise stay
            // registered.
            if (this.xShadowRC != null)
                this.xShadowRC.Unregister();
            base.Destroy();
            this.CreateEffect();
            // Clients skip the damage spell and run only the visuals from CreateEffect.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                _EnemySpells_ArbitraryCircularExplosion instanceSpell = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularDamage, this, this.xTransform.v2Pos, false, new float[0]);
                instanceSpell.xAttackPhasePlayer.xStats.sAttackHandle = "Bomb";
                instanceSpell.xAttackPhasePlayer.xStats.iBreakingPower = 10;
                // Damage is 35, plus 30 when DifficultySetting is above 0, plus iExtraDamage.
                // Roguelike mode replaces this with 15 + 10 per floor + iExtraDamage; for example,
                // floor 3 with no extra gives 45.
                instanceSpell.xAttackPhasePlayer.xStats.iBaseDamage = 35 + (CAS.DifficultySetting > 0 ? 30 : 0) + this.iExtraDamage;
                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    instanceSpell.xAttackPhasePlayer.xStats.iBaseDamage = 15 + (CAS.RogueLikeSession.iCurrentFloor * 10 + this.iExtraDamage);
                instanceSpell.xAttackPhasePlayer.xStats.fKnockBack = 40f;
                ((SphereCollider)instanceSpell.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = this.fExplosionRadius;
            }
            // Sent on every role; receivers handle it as code 1 in OnNetworkInstruction.
            this.SendNetworkInstruction(1f);
        }

        /// <summary>
        /// Sets up a ground slide. The bomb is ghosted with combat colliders off until the
        /// pre-counter in Update reaches 20. The closest animation direction picks animation 0 or
        /// 1, and the fuse does not tick while either of them plays.
        /// </summary>
        public void SetInfo_Bounce(Vector2 v2DirSpeed, int iExplodeAt)
        {
            this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Ghost);
            this.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            this.v2MoveDir = this.v2StartMoveDir = v2DirSpeed;
            this.iExplodeAt = iExplodeAt;
            if (Utility.ConvertV2DirectionToClosestAnimationDirection(v2DirSpeed) < 2)
                this.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            else
                this.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server)
                return;
            // A server broadcasts the launch. The third header byte 0 marks the bounce layout,
            // followed by id, position, direction, virtual height, collider layer and fuse length.
            OutMessage instanceMessage = Program.game._Network_CreateMessage();
            instanceMessage.Write(byte.MaxValue);
            instanceMessage.Write((byte)14);
            instanceMessage.Write((byte)0);
            instanceMessage.Write(this.iID);
            instanceMessage.Write(this.xTransform.v2Pos.X);
            instanceMessage.Write(this.xTransform.v2Pos.Y);
            instanceMessage.Write(v2DirSpeed.X);
            instanceMessage.Write(v2DirSpeed.Y);
            instanceMessage.Write(this.xRenderComponent.fVirtualHeight);
            instanceMessage.Write(this.xCollisionComponent.ibitCurrentColliderLayer);
            instanceMessage.Write(this.iExplodeAt);
            Program.game._Network_SendMessage(instanceMessage, 13, NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Sets up a drop from 100 units above. Sprite and shadow start invisible, and the random
        /// animation 2 or 3 is above 1, so the fuse counts from the first frame. With the default
        /// iStartFall of 100, the shadow passes 0.6 alpha near frame 86; the sprite then falls 4
        /// units per frame and lands 25 frames later.
        /// </summary>
        public void SetInfo_Fall(int iExplodeAt, int iStartFall = 100)
        {
            this.bFall = true;
            this.xShadowRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Temple/Marauder/Jump/Shadow"), this.xTransform);
            this.xShadowRC.fAlpha = 0.0f;
            this.xShadowRC.fScale = 0.0f;
            Program.game.xRenderMaster.RegisterBelowSorted(xShadowRC);
            this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Ghost);
            this.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            this.xRenderComponent.v2OffsetRenderPos.Y -= 100f;
            this.xRenderComponent.fAlpha = 0.0f;
            this.iFallAppearDelay = iStartFall;
            this.iExplodeAt = iExplodeAt;
            if (CAS.RandomInVisual.Next(2) == 0)
                this.xRenderComponent.SwitchAnimation(2);
            else
                this.xRenderComponent.SwitchAnimation(3);
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server)
                return;
            // Same broadcast as the bounce setup, but with layout byte 1 and no direction.
            OutMessage instanceMessage = Program.game._Network_CreateMessage();
            instanceMessage.Write(byte.MaxValue);
            instanceMessage.Write((byte)14);
            instanceMessage.Write((byte)1);
            instanceMessage.Write(this.iID);
            instanceMessage.Write(this.xTransform.v2Pos.X);
            instanceMessage.Write(this.xTransform.v2Pos.Y);
            instanceMessage.Write(this.xRenderComponent.fVirtualHeight);
            instanceMessage.Write(this.xCollisionComponent.ibitCurrentColliderLayer);
            instanceMessage.Write(this.iExplodeAt);
            Program.game._Network_SendMessage(instanceMessage, 13, NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Sets up a lobbed throw tracked locally, with network synch off. The per-frame speed is
        /// distance over travel time. The end point is then pulled back toward the start by 29.2
        /// frames of travel and the flight is shortened by 29 frames, leaving the last stretch to
        /// the slide that Update starts on landing. Example: 120 units over 60 frames gives speed
        /// 2, the end moves 58.4 units back and the flight lasts 31 frames.
        /// </summary>
        public void SetInfo_ArcFall(Vector2 p_v2StartPos, Vector2 p_v2EndPos, float p_fMaxHeight, int p_iTravelTime, int iExplodeAt)
        {
            this.bNetworkSynchEnabled = false;
            this.iExplodeAt = iExplodeAt;
            this.bArcFall = true;
            this.v2ArcFall_StartPos = p_v2StartPos;
            this.v2ArcFall_EndPos = p_v2EndPos;
            this.fArcFall_MaxHeight = p_fMaxHeight;
            this.iArcFall_TravelTime = p_iTravelTime;
            this.xShadowRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Temple/Marauder/Jump/Shadow"), this.xTransform);
            this.xShadowRC.fAlpha = 0.0f;
            this.xShadowRC.fScale = 0.0f;
            Program.game.xRenderMaster.RegisterBelowSorted(xShadowRC);
            this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Ghost);
            this.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            double dShortenBy = 29.2000007629395;
            float fSpeed = Vector2.Distance(this.v2ArcFall_StartPos, this.v2ArcFall_EndPos) / iArcFall_TravelTime;
            this.v2StartMoveDir = Utility.Normalize(this.v2ArcFall_EndPos - this.v2ArcFall_StartPos) * fSpeed;
            // Direction picks animation 6 or 7 in flight, matching the 0 or 1 choice made on
            // landing.
            if (Utility.ConvertV2DirectionToClosestAnimationDirection(this.v2StartMoveDir) < 2)
                this.xRenderComponent.SwitchAnimation(6);
            else
                this.xRenderComponent.SwitchAnimation(7);
            this.v2ArcFall_EndPos += Utility.Normalize(this.v2ArcFall_StartPos - this.v2ArcFall_EndPos) * fSpeed * (float)dShortenBy;
            this.iArcFall_TravelTime -= (int)dShortenBy;
        }

        public override void Update()
        {
            base.Update();
            if (this.bArcFall)
            {
                // The arc branch replaces the slide and fuse logic until landing, so iCounter does
                // not advance in flight.
                ++this.iArcFall_Counter;
                // At the midpoint frame the server shares its end point once; clients apply it
                // through instruction code 2.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && this.iArcFall_Counter == this.iArcFall_TravelTime / 2 && this.bShareArcFallPos)
                    this.SendNetworkInstruction(2f, this.v2ArcFall_EndPos.X, this.v2ArcFall_EndPos.Y);
                float fProgress = iArcFall_Counter / (float)this.iArcFall_TravelTime;
                // Height is Utility.Percent_RealAndragrad of the progress times the max height. It
                // is applied as a negative render offset, so the sprite rises while the transform
                // moves along the ground line.
                float percentRealAndragrad = Utility.Percent_RealAndragrad(fProgress) * this.fArcFall_MaxHeight;
                this.xTransform.v2Pos = Vector2.Lerp(this.v2ArcFall_StartPos, this.v2ArcFall_EndPos, fProgress);
                this.xRenderComponent.v2OffsetRenderPos.Y = -percentRealAndragrad;
                // Virtual height drains by 1 per frame down to 0.
                if (xRenderComponent.fVirtualHeight > 0.0)
                    --this.xRenderComponent.fVirtualHeight;
                this.xShadowRC.fAlpha = 0.4f;
                // The shadow shrinks with height. At 39 units up it scales to 1 − 39/130 = 0.7,
                // and anything above 78 units clamps to 0.4.
                this.xShadowRC.fScale = 1f - -this.xRenderComponent.v2OffsetRenderPos.Y / 130f;
                if ((double)this.xShadowRC.fScale < 0.400000005960464)
                    this.xShadowRC.fScale = 0.4f;
                // Landing happens only on the exact frame the counter equals the shortened travel
                // time.
                if (this.iArcFall_Counter != this.iArcFall_TravelTime)
                    return;
                this.bArcFall = false;
                this.xRenderComponent.fVirtualHeight = 0.0f;
                Program.game.xSoundSystem.PlayCue("MimicMedium_BombLand", this.xTransform);
                if (Utility.ConvertV2DirectionToClosestAnimationDirection(this.v2StartMoveDir) < 2)
                    this.xRenderComponent.SwitchAnimation(0);
                else
                    this.xRenderComponent.SwitchAnimation(1);
                this.xRenderComponent.v2OffsetRenderPos.Y = 0.0f;
                // Collisions return on landing and the remaining speed feeds the slide. The slide
                // starts from iPreCounter 0 because animation 0 or 1 is now active.
                this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.NonGhost);
                this.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                this.xShadowRC.Unregister();
                this.xShadowRC = null;
                this.v2MoveDir = this.v2StartMoveDir;
            }
            else
            {
                if (this.bFall)
                {
                    // In fall mode the sprite waits until the shadow is above 0.6 alpha (fAppear
                    // above about 0.857). The check reads the alpha set on the previous frame.
                    if (this.xShadowRC == null || xShadowRC.fAlpha > 0.600000023841858)
                    {
                        if (xRenderComponent.v2OffsetRenderPos.Y < 0.0)
                        {
                            // The sprite drops 4 units per frame. On reaching the ground the bomb
                            // becomes solid, enables its colliders, removes the shadow and leaves
                            // fall mode.
                            this.xRenderComponent.v2OffsetRenderPos.Y += 4f;
                            if (xRenderComponent.v2OffsetRenderPos.Y >= 0.0)
                            {
                                this.xRenderComponent.v2OffsetRenderPos.Y = 0.0f;
                                this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.NonGhost);
                                this.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                                this.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                                this.xShadowRC.Unregister();
                                this.xShadowRC = null;
                                this.bFall = false;
                            }
                        }
                        if (xRenderComponent.fAlpha < 1.0)
                        {
                            // The sprite fades in alongside the drop, taking 25 frames to go from
                            // 0 to 1.
                            this.xRenderComponent.fAlpha += 0.04f;
                            if (xRenderComponent.fAlpha > 1.0)
                                this.xRenderComponent.fAlpha = 1f;
                        }
                    }
                    if (this.xShadowRC != null)
                    {
                        // The shadow grows with the fuse counter over iFallAppearDelay frames. The
                        // ratio is clamped to 0..1, and alpha is capped at 0.7.
                        float fAppear = iCounter / (float)this.iFallAppearDelay;
                        if ((double)fAppear > 1.0)
                            fAppear = 1f;
                        if ((double)fAppear < 0.0)
                            fAppear = 0.0f;
                        this.xShadowRC.fAlpha = fAppear * 0.7f;
                        this.xShadowRC.fScale = fAppear;
                    }
                }
                // The fuse ticks only while an animation above index 1 plays; otherwise the
                // pre-counter runs the slide.
                if (xRenderComponent.iActiveAnimation > 1)
                {
                    ++this.iCounter;
                }
                else
                {
                    ++this.iPreCounter;
                    if (this.iPreCounter == 20)
                    {
                        // Slide speed steps down every 8 frames from full to 0.6, 0.3, 0.15, 0.1
                        // and finally 0. For example, a start speed of 2 moves 1.2 per frame from
                        // pre-counter 20 to 27. Frame 20 also makes the movement colliders solid
                        // and turns combat colliders on.
                        this.v2MoveDir = this.v2StartMoveDir * 0.6f;
                        this.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
                        this.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                    }
                    else if (this.iPreCounter == 28)
                        this.v2MoveDir = this.v2StartMoveDir * 0.3f;
                    else if (this.iPreCounter == 36)
                        this.v2MoveDir = this.v2StartMoveDir * 0.15f;
                    else if (this.iPreCounter == 44)
                        this.v2MoveDir = this.v2StartMoveDir * 0.1f;
                    else if (this.iPreCounter == 52)
                        this.v2MoveDir = this.v2StartMoveDir * 0.0f;
                }
                this.xTransform.v2Pos += this.v2MoveDir;
                // Within 90 frames of the fuse end, and never before frame 52, the bomb switches
                // to the warning animation four indices above the current direction.
                if (this.iCounter >= this.iExplodeAt - 90 && this.iCounter >= 52)
                {
                    this.xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.GetCurrentAnimation().byAnimationDirection + 4U), Animation.CancelOptions.IgnoreIfPlaying);
                    // Both bounds hold only at iCounter 52, so the warp is set once, to 1 + 52/93
                    // ≈ 1.56. This happens only when iExplodeAt is at most 142.
                    if (this.iCounter <= 52)
                    {
                        int iWarpDivisor = 93;
                        this.xRenderComponent.fAnimationTimeWarp = 1f + iCounter / (float)iWarpDivisor;
                    }
                }
                // Destroy is called only when the counter equals iExplodeAt exactly.
                if (this.iCounter != this.iExplodeAt)
                    return;
                this.Destroy();
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a hit returns early unless it comes from a
        /// Bomb blast or DifficultySetting is 3 or more. It also returns early while the fuse is
        /// under 30. Otherwise the fuse jumps to five frames before the end; for example, 40 of 180
        /// becomes 175. Base hit handling is not invoked.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (xAtPhase.xStats.sAttackHandle != "Bomb" && CAS.DifficultySetting < 3 || this.iCounter < 30)
                return;
            if (this.iCounter < this.iExplodeAt - 5)
                this.iCounter = this.iExplodeAt - 5;
        }
    }
}
