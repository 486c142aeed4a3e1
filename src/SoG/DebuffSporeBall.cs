/*
 * Spore projectile that arcs from where it was placed to a target, lands, rolls a short way and,
 * when recalled, bursts into a hazard chosen by its SporeType: one stationary acid cloud with
 * ground acid animations, three drifting blind or poison clouds, or a slowing slime patch. SetInfo
 * must run first, since it fixes the flight speed, creates the shadow and picks the tint. Update
 * then steps through three timed phases (flight, roll-in, resting on the ground) and finally
 * queues the ball for recall. Recall reads afParams in the layout the Create*Params helpers build,
 * and Poison clouds go into the shared ActiveGasClouds list that CheckForPoisonConflict scans.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System;
namespace SoG
{
    public class DebuffSporeBall : DynamicEnvironment
    {
        /// <summary>
        /// Chooses what Recall spawns and the tint SetInfo applies; Poison keeps the render
        /// component's existing color.
        /// </summary>
        public enum SporeType
        {
            Blind,
            Poison,
            Acid,       //Yellow
            Slime,
        }
        /// <summary>
        /// Shared by every spore ball; Recall's Poison branch appends each of its three clouds here
        /// and CheckForPoisonConflict reads it.
        /// </summary>
        public static List<_EnemySpells_GasCloud> ActiveGasClouds = new List<_EnemySpells_GasCloud>();
        /// <summary>
        /// Returns true once three clouds in ActiveGasClouds lie closer than 11 units to v2Pos, and
        /// the loop stops at the third match. For example, clouds at distances 5, 9 and 12 give a
        /// count of two, so the result is false.
        /// </summary>
        public static bool CheckForPoisonConflict(Vector2 v2Pos)
        {
            int iConflictCount = 0;
            foreach (_EnemySpells_GasCloud xCloud in ActiveGasClouds)
            {
                if (Vector2.Distance(xCloud.xTransform.v2Pos, v2Pos) < 11)
                {
                    iConflictCount++;
                    if (iConflictCount >= 3)
                        break;
                }
            }
            return (iConflictCount >= 3);
        }
        /// <summary>
        /// Shadow under the ball during flight; created in SetInfo and unregistered as soon as the
        /// roll-in phase starts.
        /// </summary>
        public StaticRenderComponent xShadowRC;
        public SporeType enSporeType;
        /// <summary>
        /// Frames elapsed in flight and roll-in, running from 0 to iTraveltime + 20; after that
        /// iOnGroundCounter takes over.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Peak lift of the arc: the sprite is raised by the eased flight percentage times this
        /// value.
        /// </summary>
        public float fTargetHeight;
        public Vector2 v2TargetPos = Vector2.Zero;
        public int iTraveltime = 60;
        public Vector2 v2Direction;
        /// <summary>
        /// Distance moved per frame along v2Direction; SetInfo sizes it for the flight and Update
        /// replaces it with 2 during the roll-in.
        /// </summary>
        public float fVelocity;
        /// <summary>
        /// Cleared by SetInfo for short throws, so the ball does not roll past a target it has
        /// already reached.
        /// </summary>
        public bool bMoveInBounce = true;
        /// <summary>
        /// First network ID for the Poison clouds; Recall increments it once per cloud, so the
        /// three clouds take consecutive IDs.
        /// </summary>
        public ushort iReservedID;

        /// <summary>
        /// Used by Recall's Acid, Blind and Poison branches for cloud directions and speeds, so it
        /// must be assigned before the ball is recalled; this class never assigns it.
        /// </summary>
        public Random randLocal;

        /// <summary>
        /// Frames spent resting after the roll-in; the settle animation starts at 18 and the recall
        /// request at 30.
        /// </summary>
        public int iOnGroundCounter;
        public float[] afParams;    //Depends on the effect.
        /// <summary>
        /// Must run before Update and Recall, which rely on the xShadowRC, fVelocity and afParams
        /// set here. Direction and speed are measured from the current position, so the ball must
        /// already be placed.
        /// </summary>
        public void SetInfo(SporeType enSporeType, float fTargetHeight, Vector2 v2TargetPos, int iTraveltime, ushort iReservedID, params float[] afParams)
        {
            this.enSporeType = enSporeType;
            this.fTargetHeight = fTargetHeight;
            this.v2TargetPos = v2TargetPos;
            this.iTraveltime = iTraveltime;
            this.afParams = afParams;
            this.iReservedID = iReservedID;

            // The shadow starts invisible and at zero scale, and Update fades and grows it during
            // flight. Its transform is replaced with the ball's render transform so that it
            // follows the ball.
            xShadowRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Temple/Marauder/Jump/Shadow"), xTransform);
            xShadowRC.fAlpha = 0;
            xShadowRC.fScale = 0;
            xShadowRC.xTransform = xRenderComponent.xTransform;
            Program.game.xRenderMaster.RegisterBelowSorted(xShadowRC);
            

            v2Direction = Utility.Normalize(v2TargetPos - xTransform.v2Pos);
            float fDistance = Vector2.Distance(xTransform.v2Pos, v2TargetPos);
            // Long throws stop 8 units short and cover the rest in the roll-in, which moves 0.2 *
            // 2 = 0.4 units a frame for 20 frames, exactly 8 units. With a distance of 100 and a
            // travel time of 60, fVelocity is 92 / 60 ≈ 1.53, so the ball lands 8 short and then
            // rolls onto the target.
            if (fDistance > 20)
            {
                fVelocity = (fDistance - 8) / iTraveltime;
            }
            else
            {
                // Throws of 20 units or less fly the whole distance and skip the roll movement.
                fVelocity = fDistance / iTraveltime;
                this.bMoveInBounce = false;
            }

            if (enSporeType == SporeType.Acid)
            {
                xRenderComponent.cColor = Color.Yellow;
            }
            else if (enSporeType == SporeType.Blind)
            {
                xRenderComponent.cColor = Color.Aqua;
            }
            else if (enSporeType == SporeType.Slime)
            {
                xRenderComponent.cColor = Color.LightGreen;
            }
        }
        /// <summary>
        /// These helpers build the afParams layout that Recall reads. Index 0 is always the
        /// duration; Acid puts its attack value at index 1 and Slime puts its slow strength at
        /// index 1.
        /// </summary>
        public static float[] CreateAcidParams(int iDuration, int iAtk)
        {
            return new float[] { iDuration, iAtk };
        }
        public static float[] CreateSlimeParams(int iDuration, float fSlowStrength)
        {
            return new float[] { iDuration, fSlowStrength };
        }
        public static float[] CreateBlindParams(int iDuration)
        {
            return new float[] { iDuration };
        }
        public static float[] CreatePoisonParams(int iDuration)
        {
            return new float[] { iDuration };
        }
        /// <summary>
        /// Reached after Update has queued the ball in lxToRecall. It marks the ball for
        /// destruction, shows a poof, then spawns the payload for its type; each branch returns, so
        /// only one payload is created.
        /// </summary>
        public override void Recall()
        {
            bToBeDestroyed = true;
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectF_PoisonSpore,
                 RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            if (enSporeType == SporeType.Acid)
            {
                int iDuration = (int)afParams[0];
                Vector2 v2Pos = this.xTransform.v2Pos;
                _EnemySpells_GasCloud xCloud = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_GasCloudAcid, this, v2Pos, false, iDuration);
                xCloud.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xCollisionComponent.ibitCurrentColliderLayer;
                xCloud.DisableNetwork();
                // A velocity and multiplier of zero keep the acid cloud where the ball landed. Its
                // cloud parameters are the attack from afParams[1] and a fixed 120.
                xCloud.fVelocity = 0;
                xCloud.fVelocityMultiplier = 0;
                xCloud.iDestroyAt = iDuration;
                xCloud.afCloudParameters = new float[] { afParams[1], 120 };

                xCloud.v2Direction = Utility.RandomizeVector2Direction(randLocal);

                // The Above and Below ground acid animations sit 2 right and 4 down from the
                // cloud. Watchers keep them switching for the same duration the cloud lives.
                Vector2 v2AnimationPos = v2Pos + new Vector2(2, 4);
                Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(v2AnimationPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Larva_GroundAcidSmallAbove,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated(), 2, iDuration), true);
                Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(v2AnimationPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Larva_GroundAcidSmallBelow,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated(), 2, iDuration), true);

                return;
            }
            if (enSporeType == SporeType.Blind)
            {
                // Three clouds burst out, each with a random speed from 0.3 to 1.0, a 0.95
                // velocity multiplier and a random direction. The same values are passed to the
                // spell instance and also written onto the cloud's fields.
                for (int i = 0; i < 3; ++i)
                {
                    int iDuration = (int)afParams[0];

                    float fVelocity = 0.3f + 0.7f * (float)randLocal.NextDouble();
                    float velocityMult = 0.95f;
                    Vector2 v2Direction = Utility.RandomizeVector2Direction(randLocal);
                    _EnemySpells_GasCloud xCloud = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_GasCloudBlind, this,
                        xTransform.v2Pos, false, fVelocity, velocityMult, iDuration, v2Direction.X, v2Direction.Y);
                    xCloud.fVelocity = fVelocity;
                    xCloud.fVelocityMultiplier = velocityMult;
                    xCloud.iDestroyAt = iDuration;
                    xCloud.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xCollisionComponent.ibitCurrentColliderLayer;
                    xCloud.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
                    // The starting alpha falls with difficulty and floors at 80: difficulty 0
                    // gives 140 - 15 = 125, difficulty 2 gives 95, and 3 or higher gives 80.
                    xCloud.afCloudParameters = new float[] { 60 /*DPS */, Math.Max(80, 140 - (CAS.DifficultySetting+1) * 15) /*StartAt Alpha */};

                    xCloud.v2Direction = v2Direction;
                    xCloud.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xCollisionComponent.ibitCurrentColliderLayer;
                    // This later assignment wins, leaving the cloud 4 units above the ball's
                    // virtual height.
                    xCloud.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight + 4;
                }
                return;
            }
            if (enSporeType == SporeType.Poison)
            {
                // Only balls whose ID is a multiple of ten play the burst cue, so not every ball
                // in a volley makes a sound.
                if ((iID % 10) == 0)
                {
                    Program.game.xSoundSystem.PlayCue("Flower_PoisonSporeExplode", this, false, false);
                }
                for (int i = 0; i < 3; ++i)
                {
                    int iDuration = (int)afParams[0];

                    float fVelocity = 0.3f + 0.7f * (float)randLocal.NextDouble();
                    float velocityMult = 0.95f;
                    Vector2 v2Direction = Utility.RandomizeVector2Direction(randLocal);
                    _EnemySpells_GasCloud xCloud = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(this.iReservedID++, SpellCodex.SpellTypes._EnemySpells_GasCloudPoison, this,
                        xTransform.v2Pos, false, fVelocity, velocityMult, iDuration, v2Direction.X, v2Direction.Y);
                    xCloud.fVelocity = fVelocity;
                    xCloud.fVelocityMultiplier = velocityMult;
                    xCloud.iDestroyAt = iDuration;
                    xCloud.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xCollisionComponent.ibitCurrentColliderLayer;
                    xCloud.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight;
                    xCloud.afCloudParameters = new float[] { 60 /*DPS */, Math.Max(80, 140 - (CAS.DifficultySetting + 1) * 15) /*StartAt Alpha */};

                    xCloud.v2Direction = v2Direction;
                    xCloud.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.xCollisionComponent.ibitCurrentColliderLayer;
                    xCloud.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight + 4;
                    // Registered so CheckForPoisonConflict can count the poison clouds near a
                    // position.
                    ActiveGasClouds.Add(xCloud);
                }
                return;
            }
            if (enSporeType == SporeType.Slime)
            {
                // The slime takes iDeath from afParams[0] and its move speed debuff from
                // afParams[1], the layout CreateSlimeParams builds.
                SlowSlime xSlime = Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.EnemyRelated_SlowSlime, 
                    xTransform.v2Pos, xRenderComponent.fVirtualHeight, xCollisionComponent.ibitCurrentColliderLayer) as SlowSlime;
                xSlime.iDeath = (int)afParams[0];
                xSlime.fMoveSpeedDebuff = afParams[1];
            }
        }
        /// <summary>
        /// Advances one frame of the three-phase life, and does nothing once the ball is marked for
        /// destruction.
        /// </summary>
        public override void Update()
        {
            if (bToBeDestroyed)
            {
                return;
            }
            int iRollInTime = 20;
            // Flight: for iTraveltime frames the ball moves fVelocity along v2Direction while an
            // eased percentage lifts the sprite by up to fTargetHeight.
            if (iCounter < iTraveltime)
            {
                ++iCounter;
                float fPercent = iCounter / (float)iTraveltime;
                fPercent = Utility.Percent_RealAndragrad(fPercent);
                this.xTransform.v2Pos += this.fVelocity * this.v2Direction;
                xRenderComponent.v2OffsetRenderPos.Y = -fPercent * fTargetHeight;
                // The shadow shrinks as the ball travels: 1 - 0.7 * percent is capped at 0.5, so a
                // percent of 0.5 gives 0.65, which is capped to 0.5, and a percent of 1 gives 0.3.
                // Alpha is 0.9 times that value and scale is 1.05 times it.
                float fScale = 1 - fPercent * 0.7f;
                if (fScale > 0.5f)
                    fScale = 0.5f;
                xShadowRC.fAlpha = fScale * 0.9f;
                xShadowRC.fScale = fScale * 1.05f;
                // The sprite is never drawn below ground; any positive offset, which a negative
                // height or eased percentage would produce, is clamped to zero.
                if (xRenderComponent.v2OffsetRenderPos.Y > 0)
                {
                    xRenderComponent.v2OffsetRenderPos.Y = 0;
                }
                return;
            }
            else if (iCounter < (iTraveltime+iRollInTime))
            {
                // Roll-in: for 20 frames the ball plays the landing animation with its shadow
                // removed, and a long throw creeps 0.4 units a frame to cover the 8 units held
                // back in SetInfo.
                ++iCounter;
                this.xRenderComponent.SwitchAnimation(1);
                float fBounce = 1;
                xShadowRC.Unregister();

                fBounce = 0.2f;
                this.fVelocity = 2;
                if (bMoveInBounce)
                {
                    xTransform.v2Pos += fVelocity * v2Direction * fBounce;
                }
            
               
                return;
            }
            else
            {
                // On the ground, the ball switches animation at frame 18 and asks for recall from
                // frame 30 onward, until Recall sets bToBeDestroyed and Update starts returning
                // early.
                ++iOnGroundCounter;
                if (iOnGroundCounter == 18)
                {
                    xRenderComponent.SwitchAnimation(2);
                }
                if (iOnGroundCounter >= 30)
                {
                    Program.game.xEntityMaster.lxToRecall.Add(this);
                }
            }
        }
       
    }
}
