/*
 * Drives short-lived, per-update behaviours for enemies, spells and roguelike room events. The
 * knockup watcher moves an enemy's render offset up and back down under a constant deceleration,
 * switches its colliders to flying and back as it crosses a height threshold, and fades a shadow
 * by height. The two attached-effect watchers copy a host's alpha onto an effect and fade the
 * effect out over 20 updates once the host is destroyed. The bet and challenge watchers run
 * frame-counted timelines: they spawn a non-interactable NPC or HUD letters, act on fixed counter
 * values, then flag themselves destroyed. The punish watcher defers its elite conversion by adding
 * itself to the entity master's recall list, so that work runs in Recall rather than in Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

// Watchers 
namespace Watchers
{
    /// <summary>
    /// Simulates an enemy being knocked into the air. The vertical render offset is negative while
    /// airborne and is clamped back to 0 on landing.
    /// </summary>
    public class EnemyKnockupWatcher : Watcher
    {
        public Enemy xEn;

        /// <summary>
        /// Upward speed in offset units per update, reduced by fSpeedModifier every update until it
        /// turns negative and the enemy falls. Example with 3 and 0.1: the offset peaks at -46.5
        /// after 30 updates and is back at or below 0 after about 61.
        /// </summary>
        public float fKnockupSpeed = 0;
        public float fSpeedModifier = 0.1f;

        public StaticRenderComponent xShadowRC;
        /// <summary>
        /// Starting speed, kept because the landing dust is only spawned when it is at least 3.
        /// </summary>
        public float fInitialKnockup = 0; 

        /// <summary>
        /// Set in OnAdd on client machines, where it stops the landing from switching the hit
        /// animation.
        /// </summary>
        public bool bClient = false; 
        /// <summary>
        /// Tracks whether the colliders are currently set to Flying, so SetPropertyInGroup is only
        /// called when the -10 threshold is crossed.
        /// </summary>
        public bool bChangedFly = false; 

        public EnemyKnockupWatcher(Enemy xEn, float fKnockupSpeed, float fSpeedModifier)
        {
            this.xEn = xEn;
            this.fKnockupSpeed = fKnockupSpeed;
            this.fSpeedModifier = fSpeedModifier;

            this.enWatcherType = WatcherType.KnockUp;
            fInitialKnockup = fKnockupSpeed; 
            // Marks this watcher for conflict checks, handled in CheckConflict.
            bCheckConflicts = true; 
        }

        public override void OnAdd()
        {                
            // Shadow 
            xShadowRC = new StaticRenderComponent(Program.GetTheGame().Content.Load<Texture2D>("Sprites/Monster/Bosses/Papa Slime/Spawn/smallshadow"), xEn.xTransform);
            // Offsets the shadow by the texture's centre point so the texture is centred on the
            // enemy's transform.
            xShadowRC.v2Offset = Utility.PointToVector2(xShadowRC.txTexture.Bounds.Center);
            xShadowRC.fAlpha = 1.0f; 

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                bClient = true; 
            }
            // Register 
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xShadowRC);
        }

        public override void OnRemove()
        {
            Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xShadowRC);
        }

        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            // A new knockup on the same enemy flags this one for destruction, so only the newest
            // knockup moves the offset. Knockups on other enemies do not interact.
            if (xWatcherToAdd.enWatcherType == WatcherType.KnockUp)
            {
                if ((xWatcherToAdd as EnemyKnockupWatcher).xEn == xEn)
                {
                    bToBeDestroyed = true;
                }
            }
        }

        public override void Update()
        {
            // While in stasis nothing advances: the offset, speed and shadow alpha stay frozen
            // until stasis ends.
            if (xEn.bInStasis == true)
            {
                return;
            }

            // Decrease position 
            xEn.xRenderComponent.v2OffsetRenderPos.Y -= fKnockupSpeed;
            // Constant deceleration: the offset traces a parabola with a falling speed that keeps
            // growing until landing.
            fKnockupSpeed -= fSpeedModifier;

            // Fall like a rock  
            if (xEn.xRenderComponent.v2OffsetRenderPos.Y < -10 && bChangedFly == false)
            {
                bChangedFly = true; 
                xEn.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Flying);
            }
            else if (xEn.xRenderComponent.v2OffsetRenderPos.Y >= -10 && bChangedFly == true)
            {
                bChangedFly = false; 
                xEn.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.NonFlying);
            }

            // Change position 
            if (xEn.xRenderComponent.v2OffsetRenderPos.Y > 0)
            {
                xEn.xRenderComponent.v2OffsetRenderPos.Y = 0; 

                // Add dust 
                if (xEn.bFrozen == false)
                {
                    bToBeDestroyed = true;
                    if (fInitialKnockup >= 3)
                    {
                        Random randomb = Program.GetTheGame().randomInVisual;

                        // Three puffs, with puff i aimed at a random angle in [i·π/4, (i+1)·π/4).
                        // Together they cover 0 to 3π/4. Example: i = 2 picks an angle between π/2
                        // and 3π/4.
                        for (int i = 0; i < 3; ++i)
                        {
                            float fDir = (MathHelper.PiOver4 * i) + ((float)randomb.NextDouble() * (MathHelper.PiOver4));

                            Vector2 v2Vel = Utility.RadiansToVector2(fDir);
                            float fRand = (float)randomb.NextDouble();

                            // The speed is scaled by 1 to 1.75. The lifetime is 30 +
                            // (int)(5·fRand), so 30 to 34 frames because fRand is below 1.
                            _Effect_MovingAnimated x1 = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xEn.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01, v2Vel * (1 + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.75f), 30 + (int)(5 * fRand), 10, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                            // Adds the enemy's virtual height so the dust starts at the enemy's
                            // render height.
                            x1.xRenderComponent.fVirtualHeight += xEn.xRenderComponent.fVirtualHeight;
                            (x1.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                            x1.fRotationMod = (float)randomb.NextDouble() * 0.5f - 0.25f;
                        }

                        // A second set of three puffs with the other dust sprite, using the same
                        // angle, speed and lifetime spread.
                        for (int i = 0; i < 3; ++i)
                        {
                            float fDir = (MathHelper.PiOver4 * i) + ((float)randomb.NextDouble() * (MathHelper.PiOver4));

                            Vector2 v2Vel = Utility.RadiansToVector2(fDir);
                            float fRand = (float)randomb.NextDouble();

                            _Effect_MovingAnimated x1 = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xEn.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall02, v2Vel * (1 + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.75f), 30 + (int)(5 * fRand), 10, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                            x1.xRenderComponent.fVirtualHeight += xEn.xRenderComponent.fVirtualHeight;
                            (x1.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                            x1.fRotationMod = (float)randomb.NextDouble() * 0.5f - 0.25f;
                        }
                    }
                    // Only the host or a single player changes the animation. It uses the hit
                    // animation for the enemy's current facing, played at double speed.
                    if (bClient == false && Utility.IsWithinRange(xEn.xRenderComponent.iActiveAnimation, 40000, 40003)) // Hurt animation 
                    {
                        xEn.xRenderComponent.SwitchAnimation(xEn.aiHitAnimation[xEn.byAnimationDirection], Animation.CancelOptions.IgnoreIfPlaying);
                        xEn.xRenderComponent.fAnimationTimeWarp = 2.0f;
                    }
                }
            }

            // Shadow 
            float fAlpha = 1.0f - ((-xEn.xRenderComponent.v2OffsetRenderPos.Y) / 100.0f);
            if (fAlpha < 0.25f) fAlpha = 0.25f;
            xShadowRC.fAlpha = fAlpha * 0.6f;
        }
    }

    /// <summary>
    /// Keeps an effect visually tied to an enemy's alpha and fades the effect out when the enemy is
    /// gone.
    /// </summary>
    public class EnemyAttachedEffectWatcher : Watcher
    {
        public Enemy xEn;
        public IEffect xEffect;

        /// <summary>
        /// Updates spent fading. The effect and watcher are destroyed when it reaches 20.
        /// </summary>
        int iFadeOut = 0;
        /// <summary>
        /// Lets the owner start the fade without the enemy being destroyed.
        /// </summary>
        public bool bOverrideDestroy = false;
        /// <summary>
        /// When false, the effect keeps its own alpha and only the fade applies.
        /// </summary>
        public bool bFollowAlpha = true;

        public EnemyAttachedEffectWatcher(Enemy xEn, IEffect xEffect)
        {
            this.xEn = xEn;
            this.xEffect = xEffect;
        }

        public override void Update()
        {
            // Follow alpha 
            if (bFollowAlpha == true)
            {
                xEffect.xRenderComponent.fAlpha = xEn.xRenderComponent.fAlpha;

                // If null sprite -> alpha is 0 
                if (xEn.xRenderComponent.GetCurrentAnimation().txTexture == RenderMaster.txNullTex)
                {
                    xEffect.xRenderComponent.fAlpha = 0.0f;
                }
            }

            // If the enemy died, fade out as well 
            if (xEn.bToBeDestroyed || bOverrideDestroy == true)
            {
                iFadeOut++;
                // Each fade update multiplies alpha by (1 − n/20), where n is iFadeOut, so it is
                // exactly 0 at n = 20. While following alpha the value is reset first, so the
                // result is a linear ramp of the enemy's alpha (0.95, 0.90, …). Without following,
                // the factors compound.
                xEffect.xRenderComponent.fAlpha -= xEffect.xRenderComponent.fAlpha * ((float)iFadeOut / 20);

                if (iFadeOut == 20)
                {
                    xEffect.bToBeDestroyed = true;
                    bToBeDestroyed = true;
                }
            }
        }
    }

    /// <summary>
    /// Links two enemies so that defeating either makes the other an elite.
    /// </summary>
    public class EnemyPairMakeOtherEliteOnDefeat : Watcher
    {
        public Enemy xEn1;
        public Enemy xEn2; 

        public EnemyPairMakeOtherEliteOnDefeat(Enemy xEn1, Enemy xEn2)
        {
            this.xEn1 = xEn1;
            this.xEn2 = xEn2;

            bCheckConflicts = false;                 
        }

        /// <summary>
        /// Both checks run in the same update. If both enemies are defeated together, each is
        /// passed to _Enemy_MakeElite before the watcher goes away.
        /// </summary>
        public override void Update()
        {
            // If this guy dies... make the current one an elite 
            if (xEn1.bDefeated == true)
            {
                Program.game._Enemy_MakeElite(xEn2, true);
                bToBeDestroyed = true;
            }

            if (xEn2.bDefeated == true)
            {
                Program.game._Enemy_MakeElite(xEn1, true);
                bToBeDestroyed = true;
            }
        }
    }

    /// <summary>
    /// Same alpha following and 20-update fade as the enemy version, but hosted on a spell
    /// instance, with the effect also shrinking as it fades.
    /// </summary>
    public class SpellAttachedEffectWatcher : Watcher
    {
        public ISpellInstance xEn;
        public IEffect xEffect;

        int iFadeOut = 0;
        public bool bOverrideDestroy = false;
        public bool bFollowAlpha = true;

        public SpellAttachedEffectWatcher(ISpellInstance xEn, IEffect xEffect)
        {
            this.xEn = xEn;
            this.xEffect = xEffect;

            bCheckConflicts = false; 
        }

        public override void Update()
        {
            // Follow alpha 
            if (bFollowAlpha == true)
            {
                xEffect.xRenderComponent.fAlpha = xEn.xRenderComponent.fAlpha;

                // If null sprite -> alpha is 0 
                if (xEn.xRenderComponent.GetCurrentAnimation().txTexture == RenderMaster.txNullTex)
                {
                    xEffect.xRenderComponent.fAlpha = 0.0f;
                }
            }

            // If the enemy died, fade out as well 
            if (xEn.bToBeDestroyed || bOverrideDestroy == true)
            {
                iFadeOut++;
                xEffect.xRenderComponent.fAlpha -= xEffect.xRenderComponent.fAlpha * ((float)iFadeOut / 20);
                // Scale is set equal to the faded alpha. Example: an alpha of 1 falls to 0.95
                // after the first fade update, and the scale becomes 0.95.
                xEffect.xRenderComponent.fScale = xEffect.xRenderComponent.fAlpha;

                if (iFadeOut == 20)
                {
                    xEffect.bToBeDestroyed = true;
                    bToBeDestroyed = true;
                }
            }
        }
    }

    // Attaches collision component 
    public class AttachCollisionComponentWatcher : Watcher
    {
        /// <summary>
        /// Entity whose destruction ends this component's lifetime.
        /// </summary>
        public IEntity xAttachTo; 
        public CollisionComponent xCollisionComponent; 

        public AttachCollisionComponentWatcher(IEntity xAttachTo)
        {
            this.xAttachTo = xAttachTo;
            // The component starts empty. Colliders are added through this public field by whoever
            // creates the watcher.
            xCollisionComponent = new CollisionComponent(); 
        }

        public override void Update()
        {
            // Checked every update. On the first update after the entity is flagged, every
            // collider is unregistered and the watcher removes itself.
            if (xAttachTo.bToBeDestroyed == true)
            {
                xCollisionComponent.UnregisterAll(); 
                bToBeDestroyed = true; 
            }
        }
    }

    // Gives reward after a successful bet in a rogue mode room 
    public class RogueLikeBetManReward : Watcher
    {
        /// <summary>
        /// Updates since the watcher started. The reward is decided at 68 and the NPC leaves at
        /// 120.
        /// </summary>
        int iCounter;
        NPC xShadowDude;
        Vector2 v2SpawnPos; 

        public RogueLikeBetManReward(Vector2 v2SpawnPos)
        {
            // The bet is cleared when the watcher is constructed, before OnAdd spawns anything.
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor.enActiveBet = RogueLikeMode.RoomBaseBets.None;
            this.v2SpawnPos = v2SpawnPos; 
        }

        public override void OnAdd()
        {
            // Spawns the NPC in a cloud puff, then makes it non-interactable with all colliders
            // off, so players can neither talk to it nor collide with it.
            xShadowDude = Program.game._EntityMaster_AddNPC(50000, NPCCodex.NPCTypes.Halloween_Bishop, v2SpawnPos);
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xShadowDude.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xShadowDude.bIsInteractable = false;
            xShadowDude.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
        }

        public override void Update()
        {
            iCounter++;
                
            if (iCounter == 40)
            {
                xShadowDude.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
            }
            if (iCounter == 68)
            {
                float fPercent = 0.0f; 
                // Fraction of the local player's health. Example: 45 of 60 HP gives 0.75.
                fPercent = CAS.LocalPlayer.xEntity.xBaseStats.iHP / (float)CAS.LocalPlayer.xEntity.xBaseStats.iMaxHP;

                // Above 80% health the treasure is guaranteed. Otherwise the chance equals the
                // health fraction, so 0.75 gives a 75% chance and 0 HP always falls through to the
                // health orb.
                bool bSpawnTreasure = fPercent > 0.8f || (CAS.RandomInLogic.NextDouble() < fPercent);

                // Spawn treasure 
                if (bSpawnTreasure)
                {
                    ItemCodex.ItemTypes enType = Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();
                    Program.game._EntityMaster_AddItem(enType, xShadowDude.xTransform.v2Pos, 0, 1, new Vector2(1.0f, -0.6f));
                    Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor.enActiveBet = RogueLikeMode.RoomBaseBets.None;
                }
                else
                {
                    // On a failed roll, a medium health orb is dropped 30 units to the right of
                    // the NPC instead of treasure.
                    Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Orb_Health_Medium, xShadowDude.xTransform.v2Pos + new Vector2(30, 0), 0, 1, new Vector2(1.0f, -0.6f));
                }
            }
            if (iCounter == 120)
            {
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xShadowDude.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xShadowDude.bToBeDestroyed = true;
                bToBeDestroyed = true;

                // Clients also remove the NPC directly through the entity master, in addition to
                // setting the destroy flag.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.game._EntityMaster_DestroyNPC(xShadowDude.iID, false, false); 
                }
            }
        }
    }

    // Gives punishment when you lose 
    public class RogueLikeBetManPunish : Watcher
    {
        /// <summary>
        /// Same timeline as the reward: animation at 40, effect at 68, exit at 120.
        /// </summary>
        int iCounter;
        NPC xShadowDude;
        Vector2 v2SpawnPos;

        public RogueLikeBetManPunish(Vector2 v2SpawnPos)
        {
            this.v2SpawnPos = v2SpawnPos;
        }

        public override void OnAdd()
        {
            // Clears the bet in OnAdd, whereas the reward watcher does this in its constructor.
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentFloor.enActiveBet = RogueLikeMode.RoomBaseBets.None;
            xShadowDude = Program.game._EntityMaster_AddNPC(50000, NPCCodex.NPCTypes.Halloween_Bishop, v2SpawnPos);
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xShadowDude.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xShadowDude.bIsInteractable = false;
            xShadowDude.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
        }

        /// <summary>
        /// Runs after Update has put this watcher in lxToRecall. Every living enemy that is not
        /// elite is made elite, given a glow effect and a renamed title, and healed up to its new
        /// maximum.
        /// </summary>
        public override void Recall()
        {
            foreach (Enemy xEn in Program.game.dixEnemyList.Values)
            {
                if (xEn.xBaseStats.iHP > 0 && !xEn.xBehaviour.bIsElite)
                {
                    // HP is saved before the elite conversion so the heal can be computed
                    // afterwards.
                    int iOldHP = xEn.xBaseStats.iHP;
                    Program.game._Enemy_MakeElite(xEn, false);

                    SortedAnimated x = Program.game._EffectMaster_AddEffect(new SortedAnimated(xEn.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BuffEffectEliteEnemy, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    // Sharing the enemy's transform makes the glow follow the enemy without any
                    // per-update copying.
                    x.xRenderComponent.xTransform = xEn.xRenderComponent.xTransform;
                    // The attached watcher fades and destroys the glow once the enemy is
                    // destroyed.
                    Program.game._EntityMaster_AddWatcher(new EnemyAttachedEffectWatcher(xEn, x), true);

                    xEn.sOverrideName = RogueLikeMode.GetSuperSuffix(xEn.xEnemyDescription.sFullName, xEn.enType);

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Heals by the new maximum minus the old current HP, leaving the enemy at
                        // full health. Example: old HP 30 and elite max 90 gives a heal of 60.
                        // Only non-clients apply it.
                        Program.game._Enemy_Heal(xEn, (ushort)(xEn.xBaseStats.iMaxHP - iOldHP)); 
                    }
                }
            }
        }

        public override void Update()
        {
            iCounter++;

            // Frames are counted from iStart: the animation at 40, the recall at 68 and the exit
            // at 120.
            int iStart = 40;
            if (iCounter == iStart)
            {
                xShadowDude.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            }
            if (iCounter == iStart + 28)
            {
                // Recall the enemies in the room and make them all elite! 
                Program.game.xEntityMaster.lxToRecall.Add(this); 
            }
            if (iCounter == iStart + 80)
            {
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xShadowDude.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShadowClone_CloudLv1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xShadowDude.bToBeDestroyed = true;
                bToBeDestroyed = true;

                // As in the reward watcher, clients also destroy the NPC explicitly.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.game._EntityMaster_DestroyNPC(xShadowDude.iID, false, false); 
                }
            }
        }
    }

    /// <summary>
    /// Drops the letters of the failure banner one at a time, then removes itself.
    /// </summary>
    public class RogueLikeChallengeFailWatcher : Watcher 
    {
        int iCounter = 0; 
        public RogueLikeChallengeFailWatcher()
        {

        }

        public override void OnAdd()
        {
            // Marks the room completed as soon as the watcher is added, before any letter appears.
            Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted = true; 
        }

        public override void Update()
        {
            iCounter++;


            // One piece every 5 updates: six letters at 5 to 30, three dots at 35 to 45, and the
            // watcher ends at 50.
            int iTimeBetween = 5;
            // Horizontal start of the first letter. Each later piece is placed at a fixed extra
            // offset from it, and all start at y = -100.
            int iStartX = 225;

            if (iCounter == iTimeBetween)
            {
                // The sound plays once, together with the first letter.
                Program.GetTheGame().xSoundSystem.PlayInterfaceCue("challenge_fail");
                Program.game._EffectMaster_AddEffect(new ChallengeFailYoyo(new Vector2(iStartX, -100), "GUI/HUD/Roguelike/challenge_failed_f"));
            }

            if (iCounter == iTimeBetween * 2)
            {
                Program.game._EffectMaster_AddEffect(new ChallengeFailYoyo(new Vector2(iStartX + 30, -100), "GUI/HUD/Roguelike/challenge_failed_a"));
            }

            if (iCounter == iTimeBetween * 3)
            {
                Program.game._EffectMaster_AddEffect(new ChallengeFailYoyo(new Vector2(iStartX + 55, -100), "GUI/HUD/Roguelike/challenge_failed_i"));
            }

            if (iCounter == iTimeBetween * 4)
            {
                Program.game._EffectMaster_AddEffect(new ChallengeFailYoyo(new Vector2(iStartX + 75, -100), "GUI/HUD/Roguelike/challenge_failed_l"));
            }

            if (iCounter == iTimeBetween * 5)
            {
                Program.game._EffectMaster_AddEffect(new ChallengeFailYoyo(new Vector2(iStartX + 100, -100), "GUI/HUD/Roguelike/challenge_failed_e"));
            }

            if (iCounter == iTimeBetween * 6)
            {
                Program.game._EffectMaster_AddEffect(new ChallengeFailYoyo(new Vector2(iStartX + 130, -100), "GUI/HUD/Roguelike/challenge_failed_d"));
            }

            if (iCounter == iTimeBetween * 7)
            {
                // The dots use a constructor overload with an extra argument of 20 that the
                // letters do not pass.
                Program.game._EffectMaster_AddEffect(new ChallengeFailYoyo(new Vector2(iStartX + 150, -100), 20, "GUI/HUD/Roguelike/challenge_failed_dot"));
            }

            if (iCounter == iTimeBetween * 8)
            {
                Program.game._EffectMaster_AddEffect(new ChallengeFailYoyo(new Vector2(iStartX + 160, -100), 20, "GUI/HUD/Roguelike/challenge_failed_dot"));
            }

            if (iCounter == iTimeBetween * 9)
            {
                Program.game._EffectMaster_AddEffect(new ChallengeFailYoyo(new Vector2(iStartX + 170, -100), 20, "GUI/HUD/Roguelike/challenge_failed_dot"));
            }

            if (iCounter == iTimeBetween * 10)
            {
                bToBeDestroyed = true; 
            }
        }
    }
}
