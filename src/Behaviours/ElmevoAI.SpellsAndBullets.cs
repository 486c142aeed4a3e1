/*
 * Spawns the attacks of a boss behaviour and sets them up. Each method creates a spell instance or
 * effect through Program.game, then writes over its colliders, attack stats, lifetime, render
 * height and owner. The methods share owner state. xOwner supplies damage, palette, collision
 * layers and virtual height. recHomeRectangle limits where fire sprites appear and where bullets
 * activate. CAS supplies two random sources (RandomInLogic for gameplay values, RandomInVisual for
 * cosmetics), the network role and content loading. The delayed homing bullet is fired through a
 * pair of overloads: on the server the first one writes a network message, and then both roles
 * build the bullet locally through the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using System.Diagnostics;


namespace Behaviours
{
    public partial class ElmevoAI : EnemyBehaviour
    {

        /// <summary>
        /// Creates a stationary damage cloud at v2Pos that lasts iDuration frames and has a hit
        /// radius of fRadius. It then scatters cosmetic burn sprites around the cloud. For fRadius
        /// 30, the sprite loop runs (int)(30 * 1.2) = 36 times, placing each sprite up to 36 units
        /// from the center. Only sprites that land inside recHomeRectangle are created, so fewer
        /// than 36 may appear.
        /// </summary>
        public void CreateFire(Vector2 v2Pos, float fRadius, int iDuration)
        {
            float fVelocity = 0, fVelocityMultiplier = 0; //Because of how the spell responds, please scale this accordingly. Setting both to 1.0f should give identical coverage to the sprite.
            // The same frame count is used three times: as the creation argument, as iDestroyAt,
            // and as the basis for the sprite fade timing below. This keeps the visuals in step
            // with the cloud.
            int iEffectKillTimes = iDuration;
            // The hard cast requires that this spell type creates an _EnemySpells_GasCloud; any
            // other type would throw InvalidCastException.
            _EnemySpells_GasCloud xSpell
                = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_GasCloudA_NoAnim, xOwner, v2Pos, true, iEffectKillTimes);

            xSpell.DisableNetwork();

            xSpell.fVelocity = fVelocity;
            xSpell.fVelocityMultiplier = fVelocityMultiplier;
            xSpell.iDestroyAt = iEffectKillTimes;
            (xSpell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = fRadius;
            
            xSpell.afCloudParameters = new float[2] {20f, 120f};
            // The drift direction comes from RandomInLogic, the gameplay random source. The purely
            // visual picks below use RandomInVisual instead, so cosmetic sprites never consume the
            // logic sequence.
            xSpell.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
            // Setup runs last, so it sees the radius, direction and cloud parameters assigned
            // above.
            xSpell.Setup();


            // The 20% enlargement affects only the cosmetic spread. The collider radius was
            // already set from the unscaled value.
            fRadius *= 1.2f;
            // The truncated, enlarged radius sets the sprite count, so any fRadius below about
            // 0.84 produces no sprites at all.
            for (int i = 0; i < (int)fRadius; ++i)
            {
                SortedAnimated.SortedAnimatedEffects enPick = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnA;
                // Next(3) returns 0, 1 or 2. A result of 0 keeps variant A, 1 picks C and 2 picks
                // B, so each variant has roughly a one-in-three chance.
                int iRandomWhich = CAS.RandomInVisual.Next(3);
                if (iRandomWhich == 2)
                {
                    enPick = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnB;
                }
                else if (iRandomWhich == 1)
                {
                    enPick = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnC;
                }

                // A random unit direction times a uniform fraction in [0,1) of the radius gives a
                // point inside the disc. Because the fraction is not square-rooted, points cluster
                // toward the center. For example, a fraction of 0.5 with radius 36 lands 18 units
                // out.
                Vector2 v2EffectPos = v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * fRadius;
                // Points outside the home rectangle are dropped, not retried, so clouds near an
                // edge get fewer sprites.
                if (this.recHomeRectangle.Contains(Utility.Vector2ToPoint(v2EffectPos)))
                {
                    SortedAnimated FireEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectPos, enPick, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                    // The scale-in length is 8 + Next(6), which is 8 to 13 frames, so neighbouring
                    // sprites do not pop in together.
                    Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(FireEffect.xRenderComponent, 8 + CAS.RandomInVisual.Next(6), 0f, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, 1f), false);
                    // The third argument ranges from iDuration - 5 to iDuration + 14. For a
                    // 120-frame cloud that is 115 to 134, which staggers each sprite's fade around
                    // the moment the cloud ends.
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(FireEffect.xRenderComponent, 15, iEffectKillTimes - 5 + CAS.RandomInVisual.Next(20), FireEffect, 1f, 0f), false);
                }
            }
        }

        /// <summary>
        /// Creates a side fan that travels toward fTargetY and bends at a fixed x. The fan
        /// recolours itself with the boss's palette and shows a spawn flash where it appears. The
        /// spell is returned so the caller can adjust it further.
        /// </summary>
        public _EnemySpells_BendingSideFans CreateBendingSideFan(Vector2 v2CreateAt, int iDir, float fTargetY, ushort iSpellID)
        {
            // The caller supplies the instance ID, and the creation call is told not to send, so
            // each side creates the instance with the ID it is given.
            _EnemySpells_BendingSideFans xSpell
                = (_EnemySpells_BendingSideFans)Program.GetTheGame()._EntityMaster_AddSpellInstance(iSpellID, SpellCodex.SpellTypes._EnemySkill_Elmevo_SpawningOmoriFan, this.xOwner, v2CreateAt, false);

            // The old render component must be unregistered before the field is overwritten,
            // because afterwards nothing holds a reference that could unregister it.
            xSpell.xRenderComponent.Unregister();
            // Wrapping the animated component lets the fan take a palette. The next line registers
            // the wrapper in its place. The palette copy below requires the owner's render
            // component to be a GoddessRenderComponent; otherwise the as-cast gives null and the
            // call throws.
            xSpell.xRenderComponent = new GoddessRenderComponent(xSpell.xRenderComponent.AsAnimated());
            Program.game.xRenderMaster.RegisterSortedRenderComponent(xSpell.xRenderComponent);

            (xSpell.xRenderComponent as GoddessRenderComponent).SetCurrentPalette((xOwner.xRenderComponent as GoddessRenderComponent).lcolCurrentPalette);


            xSpell.xSpellOwner = this.xOwner;
            // iDir == 1 turns at x 525 and is destroyed at x 130. Any other value gets the
            // mirrored pair, so only 1 selects the first branch.
            xSpell.iByteDir = iDir;
            xSpell.fTargetY = fTargetY;
            if (iDir == 1)
            {
                xSpell.fTurnAtX = 525;
                xSpell.fDestroyOnX = 130;
            }
            else
            {
                xSpell.fTurnAtX = 130;
                xSpell.fDestroyOnX = 525;
            }

            // The flash texture is loaded through CAS.RegionContent each call. It is a clamped
            // animation, so it stops on its last frame.
            Animation ProjectileSpawn = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Elmevo/Big/Tessen/ProjectileSpawn"),
                new Vector2(12, 12), 4, 5, 25, 25, 0, 0, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
            // The flash sits at the spawn point as a separate effect and is not tied to the
            // spell's lifetime.
            SortedAnimated sprProjectileSpawn = SortedAnimated.CreateChameleon(v2CreateAt, ProjectileSpawn);
            Program.game._EffectMaster_AddEffect(sprProjectileSpawn);
            sprProjectileSpawn.xRenderComponent.fVirtualHeight = 100;

          

            xSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1; //Players
            // Players and Neutrals are added to whatever layers the spell already lists, so
            // repeated setup on the same instance would add duplicates.
            xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            xSpell.xAttackPhasePlayer.xStats.fKnockBack = 30;
            // Damage follows the owner's current iATK, so the fan scales with the boss's stats at
            // the moment it is fired.
            xSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            // Unlike CreateSideFan, a perfect guard still blocks this fan without being crushed.
            xSpell.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            xSpell.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xSpell.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            xSpell.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;

            // Adding the owner's virtual height lifts the fan to the boss's height at spawn time.
            // Later changes in the boss's height are not followed.
            xSpell.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xSpell.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            return xSpell;
            
        }

        /// <summary>
        /// Creates a side fan that visits each position in lv2Pos in turn, using the matching entry
        /// of liTimings as that leg's travel time. The lists are stored by reference, not copied,
        /// so a caller that changes them afterwards also changes the fan's path. The two lists are
        /// expected to pair up index by index.
        /// </summary>
        public _EnemySpells_SideFans CreateSideFan(ushort iSpellID, Vector2 v2SpawnPos, List<Vector2> lv2Pos, List<int> liTimings)
        {
            _EnemySpells_SideFans xSpell
                = (_EnemySpells_SideFans)Program.GetTheGame()._EntityMaster_AddSpellInstance(iSpellID, SpellCodex.SpellTypes._EnemySkill_Elmevo_SpawningSideFan, this.xOwner, v2SpawnPos, false);

            xSpell.xRenderComponent.Unregister();
            xSpell.xRenderComponent = new GoddessRenderComponent(xSpell.xRenderComponent.AsAnimated());
            Program.game.xRenderMaster.RegisterSortedRenderComponent(xSpell.xRenderComponent);

            (xSpell.xRenderComponent as GoddessRenderComponent).SetCurrentPalette((xOwner.xRenderComponent as GoddessRenderComponent).lcolCurrentPalette);

            Animation ProjectileSpawn = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Elmevo/Big/Tessen/ProjectileSpawn"),
                new Vector2(12, 12), 4, 5, 25, 25, 0, 0, 19, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false);
            SortedAnimated sprProjectileSpawn = SortedAnimated.CreateChameleon(v2SpawnPos, ProjectileSpawn);
            Program.game._EffectMaster_AddEffect(sprProjectileSpawn);
            sprProjectileSpawn.xRenderComponent.fVirtualHeight = 100;

            xSpell.xSpellOwner = this.xOwner;
            xSpell.lv2TargetPos = lv2Pos;
            xSpell.liTimeInEachTravel = liTimings;
            // Only clients get a covering delay, capped at 10 frames. A client delay of 4 gives 4,
            // and a delay of 25 gives 10. The server and offline play keep the spell's default.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                xSpell.iDelayToCover = Math.Min(CAS.ClientDelayInFrames, 10);
            }

            xSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1; //Players
            xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            xSpell.xAttackPhasePlayer.xStats.fKnockBack = 10;
            xSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            // This fan crushes every guard, including a perfect guard, unlike the bending fan and
            // the bullets.
            xSpell.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
            xSpell.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xSpell.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            xSpell.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;

            xSpell.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xSpell.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            return xSpell;
        }

        /// <summary>
        /// Holds the state of one spear strike: where it lands, a counter and state for whoever
        /// steps it, the base spell ID and how many shockwaves to release. Constructing it
        /// immediately puts the spear sprite into the world.
        /// </summary>
        public class SpearFromSpace
        {
            public Vector2 v2TargetPosition;

            /// <summary>
            /// Both start at zero, and nothing in this class advances them; the code that holds the
            /// instance drives them.
            /// </summary>
            public int iCounter = 0, iState = 0;

            public SortedAnimated xSpearEffect;

            /// <summary>
            /// Base ID for spells launched by this strike, handed in by the creator so the IDs are
            /// decided up front.
            /// </summary>
            public ushort iSpellIDStart;

            public int iShockwavesOnImpact = 0;

            public SpearFromSpace(Vector2 v2TargetPosition, int iShockwavesOnImpact, ushort iSpellIDStart)
            {
                this.v2TargetPosition = v2TargetPosition;
                this.iShockwavesOnImpact = iShockwavesOnImpact;
                this.iSpellIDStart = iSpellIDStart;
                
                // Animation 0 uses the Spear texture and animation 1 the SpearGround texture. The
                // chameleon starts on animation 0.
                Dictionary<ushort, Animation> dicAnims = new Dictionary<ushort, Animation>();
                dicAnims[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Elmevo/Big/Spear/Spear"),
                    new Vector2(13f, 110f), 4, 1, 27, 119, 0, 0, 3, Animation.LoopSettings.Clamp);
                dicAnims[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>(@"Sprites/Monster/Bosses/Elmevo/Big/Spear/SpearGround"),
                    new Vector2(15f, 111f), 4, 5, 31, 114, 0, 0, 5, Animation.LoopSettings.Clamp);

                xSpearEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2TargetPosition, 0, dicAnims));
                // With bDestroyAtEnd false, the clamped sprite stays after its animation finishes.
                // It remains until it is removed through xSpearEffect.
                xSpearEffect.bDestroyAtEnd = false;
                // The -360 Y offset draws the sprite that far above the target point while its
                // sorting position stays at the target.
                xSpearEffect.xRenderComponent.v2OffsetRenderPos.Y = -360;

            }
     
        }

     
        public partial class SwordSpawningDalbedexWaves
        {
            public Vector2 v2TargetPosition;

            /// <summary>
            /// iActivateAt has no initializer, so it starts at 0 until someone assigns it.
            /// </summary>
            public int iCounter = 0, iState = 0, iActivateAt;

            public SortedAnimated xSwordEffect;

            /// <summary>
            /// The shadow is kept as its own render component next to the sword sprite, so the two
            /// can be handled separately.
            /// </summary>
            public StaticRenderComponent rcShadow;

        }

       

        /// <summary>
        /// Drops one bolt in front of the boss and then rings of delayed bolts around it. Rings are
        /// 40 units apart, for radii 40 to 240, and each ring holds one bolt per 32 units of
        /// circumference. Radius 40 gives 2π·40/32 ≈ 7.85, truncated to 7 bolts; radius 240 gives
        /// about 47.1, so 47 bolts. Ring x waits x * 4 frames, so the rings spread outward from 4
        /// to 24 frames.
        /// </summary>
        public void DalbedexShockwaves(Vector2 v2Mid, bool bUseSound = true)
        {
            Vector2 v2Dir = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);

            Vector2 v2LookingAt = v2Mid;
            // The center moves 20 down when the boss faces up and 10 up when it faces down.
            // Sideways facing leaves it unchanged.
            if (v2Dir.Y < 0)
            {
                v2LookingAt.Y += 20;
            }
            else if (v2Dir.Y > 0)
            {
                v2LookingAt.Y -= 10;
            }

            // The ring loop starts at 1 and stops before this value, so six rings are built.
            int iMaxRings = 7;

            List<int> li = new List<int>();
            float fR = 40;
            float fStartR = 0;

            int iDalbedexVersion = 4;

            // The center bolt is created through the non-referential add. It is configured by this
            // variable only here and is never stored.
            var lsGrind = (_EnemySpells_ZhamlaDelayedLightningBolt)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt, xOwner, v2LookingAt);
            lsGrind.iDalbedexVersion = iDalbedexVersion;
            lsGrind.xAttackPhasePlayer.xStats.iBaseDamage = 150;
            lsGrind.xAttackPhasePlayer.xStats.bIgnoreShield = true;
            lsGrind.xAttackPhasePlayer.xStats.fKnockBack = 14f;
            lsGrind.iDelayBeforeCreation = 0;
            lsGrind.iDelayBeforeGo = 42;
            // An empty name is used when bUseSound is false. Only the center bolt is given a
            // sound, so the rings explode silently either way.
            lsGrind.sSoundOnBlow = bUseSound ? "Elmevo_OverheadAttackExplode" : "";
            lsGrind.bSoundIsInterface = true;
            // Rectangle(x, y, width, height) covers x 177 to 469 and y 114 to 285. Ring points
            // outside it are skipped.
            var rxLegalArea = new Rectangle(177, 114, 292, 171);
            for (int x = 1; x < iMaxRings; ++x)
            {
                float r = x * fR + fStartR;

                float travelrange = 32f;
                float traveldistance = 2 * (float)Math.PI * r;
                Vector2 v2SelectDir = v2Dir;
                float fTheta = Utility.Vector2ToRadiansReverse(v2SelectDir);

                int travelparts = (int)(traveldistance / travelrange);
                for (int j = 0; j < travelparts; ++j)
                {
                    if(!li.Contains(j))
                    {
                        // The points are spaced evenly from angle 0, so every ring starts at the
                        // same angle whatever the facing.
                        float travelanglepart = 2 * (float)Math.PI / travelparts;
                        float fJAngle = j * travelanglepart;
                        Vector2 lsPoint = v2LookingAt + Utility.RadiansToVector2(fJAngle) * r;
                        // A point is used only if it is inside the legal area and the
                        // static-collision check at that point returns false. Skipped points are
                        // not moved elsewhere, so rings near walls have gaps.
                        if (rxLegalArea.Contains(Utility.Vector2ToPoint(lsPoint)) && !Program.game._CollisionMaster_CheckVsStatic(lsPoint, 5, 1))
                        {
                            var lsGrind2 = (_EnemySpells_ZhamlaDelayedLightningBolt)Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt, xOwner, lsPoint);
                            lsGrind2.iDalbedexVersion = iDalbedexVersion;
                            lsGrind2.xAttackPhasePlayer.xStats.iBaseDamage = 150;
                            lsGrind2.xAttackPhasePlayer.xStats.bIgnoreShield = true;
                            lsGrind2.xAttackPhasePlayer.xStats.fKnockBack = 14f;
                            // Ring bolts get 0.7 armor penetration; the center bolt keeps its
                            // default.
                            lsGrind2.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;

                            // iDelayBeforeGo is the same for every bolt, so outer rings also fire
                            // later by the same x * 4 offset.
                            lsGrind2.iDelayBeforeCreation = x * 4;
                            lsGrind2.iDelayBeforeGo = 42;
                        }
                    }
                }
            }
        }

       

     

        

        /// <summary>
        /// Fires iAmount linear shockwaves from the owner's position, evenly spaced around a full
        /// circle. With the default of 8 they are π/4 (45°) apart, starting at angle 0. Their IDs
        /// run from the stored ShockwaveSpellIDStart up to start + iAmount - 1. Both asserts only
        /// run in debug builds.
        /// </summary>
        public void SpawnShockwaves(int iAmount = 8)
        {
            Debug.Assert(xVariables.hasVariable("ShockwaveSpellIDStart"));
            // The stored value must be convertible to ushort. Each ID is cast back to ushort, so
            // starts near 65535 wrap to low values.
            ushort iLSStart = (ushort)xVariables["ShockwaveSpellIDStart"];

            Debug.Assert(iAmount >= 4);
            int iLs = iAmount;
            Vector2 v2Pos = xOwner.xTransform.v2Pos;
            float fAngleRadius = (float)(Math.PI * 2) / iLs;
            for (int i = 0; i < iLs; ++i)
            {

                float fVelocity = 3;
                float fStartAngle = (fAngleRadius) * i;
                Vector2 v2Dir = Utility.RadiansToVector2(fStartAngle);
                var lsSpell = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance((ushort)(iLSStart + i), SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_LinearShockwave, xOwner, v2Pos, false, fVelocity, v2Dir.X, v2Dir.Y);
                lsSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                lsSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                // Damage comes from iBaseATK here, while the other attacks use iATK, and it is
                // then scaled by 1.5.
                lsSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
                lsSpell.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f; //Hard  around normal
                lsSpell.xAttackPhasePlayer.xStats.fKnockBack = 30f;
                lsSpell.iDestroyAt = 300;
                // Knockback pushes along the shockwave's own ray instead of away from the point of
                // impact.
                lsSpell.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Dir;
                lsSpell.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                lsSpell.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
                lsSpell.bRandomizeEffectStartFrame = true;

                lsSpell.v2Direction = v2Dir;
                lsSpell.fVelocity = fVelocity;
                // The environment collider also collides with flat geometry.
                lsSpell.xAttackPhaseEnvironment.lxCurrentColliders[0].bCollideWithFlat = true;
                // After creation no further network updates are sent for these shockwaves. Their
                // fixed IDs, velocity and direction are all given at creation.
                lsSpell.bSendNetworkUpdates = false;
            }
           
        }

        /// <summary>
        /// Fires a straight bullet that can accelerate and lives for iSurviveTime frames. It hits
        /// on the owner's movement-collider layer bits, reacts only inside recHomeRectangle, and
        /// homes in when it is reflected. Velocity and direction are both passed at creation and
        /// assigned again afterwards.
        /// </summary>
        public void FireGenericBullet(Vector2 v2Origin, Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime, bool bSendToClients = true)
        {
            _EnemySpells_GenericStraightBullet Projectile = (_EnemySpells_GenericStraightBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_LinearBullet, xOwner, v2Origin, bSendToClients, fVelocity, fAcceleration, v2Direction.X, v2Direction.Y, iSurviveTime, 1f);
            Projectile.bRunRegularUpdateOnClient = !bSendToClients; //If not sending to clients it does not execute locally; This is a small hack.
            Projectile.bSendNetworkUpdates = false;
            Projectile.bSendNetworkUpdates = false; //Used to be unique.

            Projectile.bHomeInOnReflect = true;
            Projectile.xSpellOwner = xOwner;
            Projectile.fVelocity = fVelocity;
            Projectile.v2Direction = v2Direction; //0.7f, -0.7f
            (Projectile.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 3f;

            // Copying the owner's movement-collider bits makes the bullet hit on whatever layers
            // the boss itself moves on.
            Projectile.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            Projectile.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            Projectile.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            Projectile.xAttackPhasePlayer.xStats.fKnockBack = 20;
            // Uses the owner's current iATK, so damage follows the boss's stats at the moment of
            // firing.
            Projectile.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK; 
            Projectile.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            Projectile.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            Projectile.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            Projectile.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;



            Projectile.iDestroyAt = iSurviveTime;
            Projectile.fAcceleration = fAcceleration;
            // The bullet only activates inside the boss's home rectangle.
            Projectile.recOnlyActivateWithin = this.recHomeRectangle;

            // The bullet starts 200 units high, and a watcher is registered to change that height
            // over time.
            Projectile.xRenderComponent.fVirtualHeight = 200f;
            Program.game._EntityMaster_AddWatcher(new Watchers.AdjustVirtualHeight(Projectile.xRenderComponent, 10, 200, 0, 20), true);
            Projectile.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Same setup as FireGenericBullet, but it uses the stopping bullet type and passes
        /// fStopAtY both at creation and in fStopWhenOverY. Both receive the same value, so they
        /// cannot disagree.
        /// </summary>
        public void FireGenericBullet_StopVersion(Vector2 v2Origin, Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime, float fStopAtY, bool bSendToClients = true)
        {
            _EnemySpells_GenericStraightBullet Projectile = (_EnemySpells_GenericStraightBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_LinearBullet_StopDown, xOwner, v2Origin, bSendToClients, fVelocity, fAcceleration, v2Direction.X, v2Direction.Y, iSurviveTime, 1f, fStopAtY);
            Projectile.bRunRegularUpdateOnClient = !bSendToClients; //If not sending to clients it does not execute locally; This is a small hack.
            Projectile.bSendNetworkUpdates = false;
            Projectile.bSendNetworkUpdates = false; //Used to be unique.

            Projectile.bHomeInOnReflect = true;
            Projectile.xSpellOwner = xOwner;
            Projectile.fVelocity = fVelocity;
            Projectile.v2Direction = v2Direction; //0.7f, -0.7f
            (Projectile.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 3f;

            Projectile.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            Projectile.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            Projectile.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            Projectile.xAttackPhasePlayer.xStats.fKnockBack = 20;
            Projectile.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            Projectile.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            Projectile.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            Projectile.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            Projectile.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
            Projectile.iDestroyAt = iSurviveTime;
            Projectile.fAcceleration = fAcceleration;
            Projectile.recOnlyActivateWithin = this.recHomeRectangle;
            Projectile.fStopWhenOverY = fStopAtY;

            Projectile.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            Projectile.xRenderComponent.fVirtualHeight = 200f;
            Program.game._EntityMaster_AddWatcher(new Watchers.AdjustVirtualHeight(Projectile.xRenderComponent, 10, 200, 0, 20), true);
        }

        /// <summary>
        /// Fires a large bullet that hits for four times the owner's iATK and spawns smaller
        /// bullets that each deal one iATK. For iATK 50, that is 200 on a direct hit and 50 per
        /// spawned bullet. It is always sent to clients, and here the survive time comes before the
        /// direction in the creation arguments.
        /// </summary>
        public void FireMegaBullet(Vector2 v2Origin, Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime)
        {
            _EnemySpells_PhasemanMegabullet Projectile = (_EnemySpells_PhasemanMegabullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_Elmevo_MegaBullet, xOwner, v2Origin, true, fVelocity, fAcceleration, iSurviveTime, 1f, v2Direction.X, v2Direction.Y);
            Projectile.bSendNetworkUpdates = false; //Used to be unique.

            Projectile.xSpellOwner = xOwner;
            // Difficulty override 0 is set explicitly rather than left to the spell's own value.
            Projectile.iOverrideDifficulty = 0;
            Projectile.fVelocity = fVelocity;
            Projectile.v2Direction = v2Direction; //0.7f, -0.7f
            (Projectile.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 3f;

            Projectile.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            Projectile.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            Projectile.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            Projectile.xAttackPhasePlayer.xStats.fKnockBack = 50;
            Projectile.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK * 4;
            Projectile.iDamageOfSpawnedBullets = xOwner.xBaseStats.iATK; //Moderate
            Projectile.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            Projectile.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            Projectile.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            Projectile.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
            // The spawned bullets take their shield properties from this bullet.
            Projectile.bInheritShieldProperties = true;


            Projectile.iDestroyAt = iSurviveTime;
            Projectile.fAcceleration = fAcceleration;
            Projectile.recOnlyActivateWithin = this.recHomeRectangle;




            Projectile.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            Projectile.xRenderComponent.fVirtualHeight = 200f;
            Program.game._EntityMaster_AddWatcher(new Watchers.AdjustVirtualHeight(Projectile.xRenderComponent, 10, 200, 0, 20), true);
        }

        /// <summary>
        /// Entry point for a homing bullet aimed at a player. Passing the default 65535 takes the
        /// next ID from ISpellInstance.iIDPool, so 65535 itself can never be requested as an
        /// explicit ID. On the server, a message of kind 2 carries the target's server player
        /// number, the ID, the origin, the direction and both velocities, in that order. The reader
        /// must take them in the same order. The bullet is then created locally on every role.
        /// </summary>
        public void FireDelayedHomingBullet(SoG.PlayerView xTarget, Vector2 v2Origin, Vector2 v2Dir, float fStartVelocity, float fAfterAimVelocity, ushort iID = 65535)
        {
            // The post-increment hands out the current pool value and then advances the pool for
            // the next spell.
            if (iID == 65535)
                iID = ISpellInstance.iIDPool++;


            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                var msg = CreateMessage(false);
                msg.Write((byte)2);
                msg.Write(xTarget.xEntity.byPlayerNumberOnServer);
                msg.Write(iID);
                msg.Write(v2Origin);
                msg.Write(v2Dir);
                msg.Write(fStartVelocity);
                msg.Write(fAfterAimVelocity);
                SendMessage(msg);
            }

       
            // Passes the target entity's transform component rather than a fixed position.
            FireDelayedHomingBullet(v2Origin, v2Dir, fStartVelocity, fAfterAimVelocity, xTarget.xEntity.xTransform, iID);
        }

        /// <summary>
        /// Builds the homing bullet with the given ID and does not send it again. It stays still
        /// for 10 frames, aims for 50 and is destroyed at frame 600. Its damage and layers match
        /// the fan and straight-bullet setup.
        /// </summary>
        public void FireDelayedHomingBullet(Vector2 v2Origin, Vector2 v2Dir, float fMaxVelocity, float fAfterAimVelocity, TransformComponent xAimTowards, ushort iID)
        {
            Vector2 v2Pos = v2Origin;
            _EnemySpells_DelayedHomingBullet dhbAntiMagic = (_EnemySpells_DelayedHomingBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(iID, SpellCodex.SpellTypes._EnemySkill_Elmevo_DelayedHomingBullet, this.xOwner, v2Pos, false);
            dhbAntiMagic.xSpellOwner = xOwner;
            dhbAntiMagic.fVelocityAfterAim = fAfterAimVelocity;
            // The parameter named fMaxVelocity becomes the starting velocity. fAfterAimVelocity
            // applies once the aim phase is over.
            dhbAntiMagic.fVelocityAtStart = fMaxVelocity;
            dhbAntiMagic.v2MoveDir = v2Dir;
            dhbAntiMagic.xAimTowards = xAimTowards;

            dhbAntiMagic.iFreezeTime = 10;
            dhbAntiMagic.iAimTime = 50;

            (dhbAntiMagic.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 3f;

            dhbAntiMagic.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            dhbAntiMagic.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            dhbAntiMagic.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            dhbAntiMagic.xAttackPhasePlayer.xStats.fKnockBack = 10;
            dhbAntiMagic.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            dhbAntiMagic.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            dhbAntiMagic.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            dhbAntiMagic.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            dhbAntiMagic.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
            dhbAntiMagic.iDestroyAt = 600;
            dhbAntiMagic.recOnlyActivateWithin = this.recHomeRectangle;

            // Only in RogueLike mode is the environment attack phase's current registration
            // removed.
            if (CAS.GameMode == SoG.StateMaster.GameModes.RogueLike)
            {
                dhbAntiMagic.xAttackPhaseEnvironment.UnregisterCurrent();   
            }
         
            dhbAntiMagic.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            dhbAntiMagic.xRenderComponent.fVirtualHeight = 200f;
            // The height watcher's last argument is 180 here, where the other bullets use 20.
            Program.game._EntityMaster_AddWatcher(new Watchers.AdjustVirtualHeight(dhbAntiMagic.xRenderComponent, 10, 200, 0, 180), true);
        }
    }

}
