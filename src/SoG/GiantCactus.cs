/*
 * Runs a desert cactus prop that reacts to hits with shaking or pushback and sprays ice-shard
 * particles. OnHitByAttack adds hits, plus breaking-power bonuses, and calls Destroy at the
 * threshold; below it, it plays hit feedback. Destroy and the hit path send network instructions
 * that OnNetworkInstruction replays on other machines: 0 for destruction visuals, 1 for shake and
 * particles, 2 for pushing one player back. Both particle kinds pick a random point in the
 * lower-right 80% of the current frame and launch a moving ice effect carried by a knockup
 * watcher. MakeFreezable registers a frozen texture and animation chosen by the enType range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;

namespace SoG
{
    /// <summary>
    /// A giant cactus that sheds ice particles when hit
    /// </summary>
    public class GiantCactus : CrateArchetype
    {
        public bool bIsFrozen;

        public int iDeathParticles = 14;
        public int iHitParticles = 3;

        /// <summary>
        /// Passes 100000 to the base constructor. The initializer's 14 death particles is then
        /// overridden to 24.
        /// </summary>
        public GiantCactus() : base(100000) //its never going to be destroyed :)
        {
            iDeathParticles = 24;
        }

        public void MakeFreezable()
        {
            // These range checks depend on the declaration order of the ObjectTypes values. Three
            // ranges each select a frozen texture; enType values outside all three add nothing.
            // The same texture is used for the FreezeEffect render pass at key 0 and for the
            // looping animation 2.
            if (enType >= DynamicEnvironmentCodex.ObjectTypes.BigCactusHealth1 && enType <= DynamicEnvironmentCodex.ObjectTypes.BigCactusHealth3)
            {
                this.xRenderComponent.dditxAlternateTextures[RenderMaster.PlayfieldRenderPass.FreezeEffect] = new Dictionary<ushort, Texture2D>();
                xRenderComponent.dditxAlternateTextures[RenderMaster.PlayfieldRenderPass.FreezeEffect][0] = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Desert/BigCacti/BigFrozen");
                //Frozen Animation
                this.xRenderComponent.dixAnimations.Add(2, new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Desert/BigCacti/BigFrozen"),
                    new Vector2(17f, 44),
                    4, //frames
                    8, //framespeed
                    34, //cell height
                    50, //cellwidth
                    34,//cellrenderheight
                    0, //cell size extra
                    10, //no of cells
                    Animation.LoopSettings.LoopForever, Animation.CancelOptions.IgnoreIfPlaying));
            }
            if (this.enType >= DynamicEnvironmentCodex.ObjectTypes.BigCactusHealth4 && this.enType <= DynamicEnvironmentCodex.ObjectTypes.BigCactusHealth6)
            {
                this.xRenderComponent.dditxAlternateTextures[RenderMaster.PlayfieldRenderPass.FreezeEffect] = new Dictionary<ushort, Texture2D>();
                this.xRenderComponent.dditxAlternateTextures[RenderMaster.PlayfieldRenderPass.FreezeEffect][0] = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Desert/BigCacti/ArmsFrozen");
                //Frozen Animation
                this.xRenderComponent.dixAnimations.Add(2, new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Desert/BigCacti/ArmsFrozen"),
                    new Vector2(20f, 44),
                    4, //frames
                    8, //framespeed
                    43, //cell height
                    50, //cellwidth
                    43,//cellrenderheight
                    0, //cell size extra
                    10, //no of cells
                    Animation.LoopSettings.LoopForever, Animation.CancelOptions.IgnoreIfPlaying));
            }
            if (this.enType >= DynamicEnvironmentCodex.ObjectTypes.BigCactusHealth7 && this.enType <= DynamicEnvironmentCodex.ObjectTypes.BigCactusHealth9)
            {
                this.xRenderComponent.dditxAlternateTextures[RenderMaster.PlayfieldRenderPass.FreezeEffect] = new Dictionary<ushort, Texture2D>();
                this.xRenderComponent.dditxAlternateTextures[RenderMaster.PlayfieldRenderPass.FreezeEffect][0] = CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Desert/BigCacti/SmallFrozen");
                //Frozen Animation
                this.xRenderComponent.dixAnimations.Add(2, new Animation(2, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Environment/Desert/BigCacti/SmallFrozen"),
                    new Vector2(16f, 25),
                    4, //frames
                    7, //framespeed
                    33, //cell height
                    34, //cellwidth
                    33,//cellrenderheight
                    0, //cell size extra
                    10, //no of cells
                    Animation.LoopSettings.LoopForever, Animation.CancelOptions.IgnoreIfPlaying));
            }
        }

        /// <summary>
        /// Destroys this cactus
        /// </summary>
        public override void Destroy()
        {
            // Collision is unregistered first, so no further hits reach this cactus.
            xCollisionComponent.UnregisterAll();
            Game1 theGame = Program.GetTheGame();
            // Particles
            for (int i = 0; i < iDeathParticles; i++)
            {
                // Example with 24 particles: i = 1, 4, ..., 22 gives 8 large particles and 16
                // small ones.
                if ((i % 3) == 1)
                {
                    CreateParticle();
                }
                else
                {
                    CreateSmallParticle();
                }
            }

            // The cactus is removed only when bDestroyOnHit is set. Otherwise it stays after
            // spawning particles and loot.
            if (bDestroyOnHit)
            {
                bToBeDestroyed = true;
            }

            theGame._DynamicEnvironment_DropLoot(this);
            if (sOnDestroySound != "")
            {
                Program.GetTheGame().xSoundSystem.PlayCue(sOnDestroySound, xTransform.v2Pos);
            }
            // Instruction 0 makes remote copies replay the removal, sound and particles. That
            // replay does not drop loot or unregister collision.
            SendNetworkInstruction(0);
        }

        public void HitEffect()
        {
            // Without bShakeOnHit, a hit spawns no particles, even when received as network
            // instruction 1.
            if (!bShakeOnHit)
            {
                return;
            }
            // Example with the default 3 particles: i = 0 and 2 are large and i = 1 is small.
            for (int i = 0; i < iHitParticles; i++)
            {
                if ((i % 2) == 0)
                {
                    CreateParticle();
                }
                else
                {
                    CreateSmallParticle();
                }
            }
        }

        /// <summary>
        /// Called when an attack collider owned by a player hits this entity
        /// </summary>
        /// <param name="xAtColData">The collision data object of the colliding attack of the owner</param>
        /// <param name="xAtPhase">The attack parent instance for more in-depth data on the attacker.</param>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Attacks whose handle contains "ShadowClone" are ignored completely and do not count
            // as hits.
            if (xAtPhase != null && xAtPhase.xStats.sAttackHandle.Contains("ShadowClone"))
            {
                return;
            }
            // Each hit adds 1, plus the truncated first value of any BreakingPower special effect,
            // plus half of iBreakingPower using integer division. For example, iBreakingPower 10
            // with no special effect adds 1 + 5 = 6.
            iTimesHit++;

            {
                if (xAtPhase != null)
                {
                    if (xAtPhase.xStats.denxSpecialEffects.ContainsKey(AttackStats.SpecialEffect.EffectType.BreakingPower))
                    {
                        iTimesHit += (int)xAtPhase.xStats.denxSpecialEffects[AttackStats.SpecialEffect.EffectType.BreakingPower].afAlterableValues[0];
                    }

                    iTimesHit += xAtPhase.xStats.iBreakingPower / 2;
                    // Non-shaking cacti push the attacking player away with a smooth push of
                    // length 27 along the normalized direction. The player number is sent so that
                    // the push also runs on that player's own machine.
                    if (!bShakeOnHit && xAtPhase.xOwner != null && xAtPhase.xOwner is PlayerEntity)
                    {
                        xAtPhase.xOwner.xTransform.v2SmoothPush = Utility.Normalize(xAtPhase.xOwner.xTransform.v2Pos - this.xTransform.v2Pos) * 27;
                        SendNetworkInstruction(2, (xAtPhase.xOwner as PlayerEntity).byPlayerNumberOnServer);
                    }
                }
            }

            if (iTimesHit >= iTimesToHitBeforeDestroy)
            {
                Destroy();
            }
            else
            {
                if (!bShakeOnHit)
                {
                    // RestartIfPlaying replays the hit animation on each hit.
                    xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                }
                Game1 theGame = Program.GetTheGame();
                theGame._DynamicEnvironment_SendOnHit(iID);
                if (sOnHitSound != "")
                {
                    theGame.xSoundSystem.PlayCue(sOnHitSound, xTransform.v2Pos);
                }
                HitEffect();
                if (bShakeOnHit)
                {
                    Shake();
                }
            }
        }

        /// <summary>
        /// A network instruction has arrived.
        /// </summary>
        /// <param name="p_af"></param>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            // p_af[0] selects the instruction, and unknown codes are ignored.
            switch ((int)p_af[0])
            {
                case 0:
                    {
                        Game1 theGame = Program.GetTheGame();
                        if (bDestroyOnHit)
                        {
                            bToBeDestroyed = true;
                        }
                        if (sOnDestroySound != "")
                        {
                            theGame.xSoundSystem.PlayCue(sOnDestroySound, xTransform.v2Pos);
                        }
                        for (int i = 0; i < iDeathParticles; i++)
                        {
                            if ((i % 3) == 1)
                            {
                                CreateParticle();
                            }
                            else
                            {
                                CreateSmallParticle();
                            }
                        }
                    }
                    break;
                case 1:
                    {
                        Shake();
                        HitEffect();
                    }
                    break;
                case 2:
                    {
                        // p_af[1] carries the player number sent by OnHitByAttack. Only the local
                        // player with that number is pushed.
                        if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == (byte)p_af[1])
                        {
                            CAS.LocalPlayer.xEntity.xTransform.v2SmoothPush = Utility.Normalize(CAS.LocalPlayer.xEntity.xTransform.v2Pos - xTransform.v2Pos) * 27;
                        }
                    }
                    break;
                default:
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// Creates an ice particle in a random position on the cactus
        /// </summary>
        public void CreateParticle()
        {
            // Rectangle is a struct, so this edits a copy and leaves the animation's frame
            // unchanged.
            Rectangle recFrame = xRenderComponent.GetCurrentAnimation().recCurrentFrame;
            recFrame.X = (int)(recFrame.Width * 0.2f);
            // The rectangle is in frame-local coordinates. It spans from 20% of the width and
            // height to the far edges. Example: a 50 x 34 frame gives X 10, Y 6, Width 40, Height
            // 28, covering x 10 to 50 and y 6 to 34.
            recFrame.Y = (int)(recFrame.Height * 0.2f);
            recFrame.Width = recFrame.Width - recFrame.X;
            recFrame.Height = recFrame.Height - recFrame.Y;
            // Subtracting the animation's position offset turns the random point into an offset
            // from the entity's position.
            CreateParticle(-xRenderComponent.GetCurrentAnimation().v2PositionOffset + Utility.RandomizePositionInsideRectangle(recFrame, CAS.RandomInVisual), recFrame);
        }

        /// <summary>
        /// The effect sits at the entity's ground Y, shifted by v2Pos.X. v2Pos.Y becomes its render
        /// height offset, so it starts where it was picked on the sprite.
        /// </summary>
        public void CreateParticle(Vector2 v2Pos, Rectangle rec)
        {
            float fHeight = v2Pos.Y;
            Vector2 v2Delta = Utility.Normalize(v2Pos - Utility.PointToVector2(rec.Center));
            // The Y component is replaced so that more sideways shards drift less vertically. For
            // example, X = 0.6 gives Y = 0.4.
            v2Delta.Y = 1 - Math.Abs(v2Delta.X);

            // Speed is the direction scaled by a random factor between 0.3 and 0.9.
            _Effect_MovingAnimated xEff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(xTransform.v2Pos.X + v2Pos.X, xTransform.v2Pos.Y), SortedAnimated.SortedAnimatedEffects._HitEffect_IceParticle, v2Delta * (0.3f + 0.6f * (float)CAS.RandomInVisual.NextDouble()), 100));
            xEff.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 1;
            if (v2Delta.X < 0)
            {
                // Shards moving left are mirrored.
                xEff.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
            }
            // Playback speed is randomized between 0.8 and 1.1 so shards do not animate in step.
            xEff.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.8f + 0.3f * (float)CAS.RandomInVisual.NextDouble();
            if (v2Delta.Y < 0)
            {
                xEff.xTransform.v2Pos.Y -= 1;
            }
            xEff.xRenderComponent.v2OffsetRenderPos.Y = fHeight;

            // The watcher gets a random first value between -2 and -1 and draws the ShardCShadow
            // sprite.
            Watchers.ArbitraryRenderComponentKnockup xW = new Watchers.ArbitraryRenderComponentKnockup(xEff.xRenderComponent, -1 - (float)CAS.RandomInVisual.NextDouble() * 1, 0.1f, 0, 0, "Effects/Freeze/Particles/ShardCShadow");
            // On landing the watcher switches the shard to animation 1, and no trails are spawned.
            xW.iAnimationOnLanding = 1;
            xW.bSpawnTrails = false;
            Program.game._EntityMaster_AddWatcher(xW, true);
        }
        /// <summary>
        /// Uses the same frame sub-rectangle as CreateParticle but launches the smaller shard.
        /// </summary>
        public void CreateSmallParticle()
        {
            Rectangle recFrame = xRenderComponent.GetCurrentAnimation().recCurrentFrame;
            recFrame.X = (int)(recFrame.Width * 0.2f);
            recFrame.Y = (int)(recFrame.Height * 0.2f);
            recFrame.Width = recFrame.Width - recFrame.X;
            recFrame.Height = recFrame.Height - recFrame.Y;
            CreateSmallParticle(-xRenderComponent.GetCurrentAnimation().v2PositionOffset + Utility.RandomizePositionInsideRectangle(recFrame, CAS.RandomInVisual), recFrame);
        }

        public void CreateSmallParticle(Vector2 v2Pos, Rectangle rec)
        {
            float fHeight = v2Pos.Y;
            Vector2 v2Delta = Utility.Normalize(v2Pos - Utility.PointToVector2(rec.Center));
            v2Delta.Y = 1 - Math.Abs(v2Delta.X);
            // Unlike large shards, half of the small shards have their vertical direction flipped.
            if (CAS.RandomInVisual.Next(2) == 0)
            {
                v2Delta.Y *= -1;
            }
            _Effect_MovingAnimated xEff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(new Vector2(xTransform.v2Pos.X + v2Pos.X, xTransform.v2Pos.Y), SortedAnimated.SortedAnimatedEffects._HitEffect_IceParticle_Small, v2Delta * (0.3f + 0.6f * (float)CAS.RandomInVisual.NextDouble()), 100));
            xEff.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 1;
            if (v2Delta.X < 0)
            {
                xEff.xRenderComponent.enSpriteEffect = SpriteEffects.FlipHorizontally;
            }
            xEff.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.8f + 0.3f * (float)CAS.RandomInVisual.NextDouble();
            if (v2Delta.Y < 0)
            {
                // Shards heading up-screen have their world Y moved up by 1.
                xEff.xTransform.v2Pos.Y -= 1;
            }
            xEff.xRenderComponent.v2OffsetRenderPos.Y = fHeight;

            Watchers.ArbitraryRenderComponentKnockup xW = new Watchers.ArbitraryRenderComponentKnockup(xEff.xRenderComponent, -1 - (float)CAS.RandomInVisual.NextDouble() * 1, 0.1f, 0, 0, "Effects/Freeze/Particles/ShardCShadow");
            xW.iAnimationOnLanding = 1;
            xW.bSpawnTrails = false;
            Program.game._EntityMaster_AddWatcher(xW, true);
        }
    }
}
