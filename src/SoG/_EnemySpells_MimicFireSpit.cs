/*
 * Flies a fire projectile in an arc from v2Origin to v2Target and, on landing, leaves a burning
 * patch. Update advances iCounter each tick, moves the position linearly over iTravelTime ticks,
 * lifts the sprite by a curve scaled by fMaxHeight, resizes the shadow and drops trail puffs. On
 * the tick iCounter equals iTravelTime, Update registers the player attack phase, adds the
 * instance to the entity master's recall list and marks it for destruction. Recall then calls
 * CreateFire: on non-client roles it spawns a damaging spell instance of radius 20, and on every
 * role it scatters burning ground sprites, followed by an explosion effect and sound. iVersion 0
 * or 1 selects between two sets of animations and sound cues, and the server can move the
 * indicators built by CreateTargetIndicator through instruction 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_MimicFireSpit : ISpellInstance
    {
        /// <summary>
        /// Start and end of the flight; Update interpolates between them, and instruction 0 from
        /// the server overwrites v2Target.
        /// </summary>
        public Vector2 v2Origin;
        public Vector2 v2Target;

        /// <summary>
        /// Scales the upward render offset: at curve value 1 the sprite is drawn fMaxHeight above
        /// its position.
        /// </summary>
        public float fMaxHeight;

        /// <summary>
        /// Registered on the landing tick and unregistered in OnDestroy.
        /// </summary>
        public AttackPhase xAttackPhasePlayer;
        /// <summary>
        /// Must be assigned before Update runs, because Update writes its alpha and scale without a
        /// null check; OnDestroy unregisters it only if present.
        /// </summary>
        public StaticRenderComponent xShadow;

        /// <summary>
        /// Set by CreateTargetIndicator; instruction 0 moves whichever of the two is non-null to
        /// the new target.
        /// </summary>
        public SortedAnimated xTargetIndicator;
        public SortedAnimated xTargetIndicator2;

        /// <summary>
        /// Flight length in ticks: Update lands on the tick iCounter equals this value, and the
        /// target indicators live twice as long.
        /// </summary>
        public int iTravelTime = 60;

        /// <summary>
        /// 0 and 1 pick the first and second effect sets; Recall and PlaySound play a sound only
        /// for those two values, while the ground sprites use the second set for any value other
        /// than 0.
        /// </summary>
        public int iVersion;

        public int iCounter;
        /// <summary>
        /// A quarter of this is passed to the spawned cloud as its first parameter, using integer
        /// division, so 30 becomes 7.
        /// </summary>
        public int iBurnDamage = 30;

        public bool bWithSound = true;

        /// <summary>
        /// When above zero, replaces the difficulty-based burn duration computed in CreateFire.
        /// </summary>
        public int iBurnDurationOverride;

        /// <summary>
        /// Thins the effects: ground sprites are spaced 22 apart instead of 13 and switched to
        /// animation 1, and trail puffs appear every 7 ticks instead of 5.
        /// </summary>
        public bool bLowEffect;

        /// <summary>
        /// Spaces ground sprites 17 apart; it is checked after bLowEffect, so it wins when both are
        /// set.
        /// </summary>
        public bool bCreateLessFlames;

        /// <summary>
        /// When true, the server sends the target to clients once during the flight.
        /// </summary>
        public bool bSharePositionToClient;

        /// <summary>
        /// Optional; each burning ground sprite created is also added here.
        /// </summary>
        public List<SortedAnimated> lxAddEffectsToThisList;

        /// <summary>
        /// Optional; receives the spawned cloud and every ground sprite, then its Run is called at
        /// the end of CreateFire.
        /// </summary>
        public _EnemySpells_ZhamlaMeteorInstance.Dependencies xDependencyDeclaration;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }

        public override void Recall()
        {
            // Reached through the recall list that Update joins on landing, so the fire is created
            // at the landed position.
            CreateFire(xTransform.v2Pos);

            SortedAnimated.SortedAnimatedEffects enAnim = SortedAnimated.SortedAnimatedEffects.ExplosionOrange;
            if (iVersion == 1)
            {
                enAnim = SortedAnimated.SortedAnimatedEffects.ExplosionOrange_Bishop;
            }

            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, enAnim));

            if (iVersion == 0)
            {
                Program.game.xSoundSystem.PlayCue("Explode2a", xTransform.v2Pos);
            }
            else if (iVersion == 1)
            {
                Program.game.xSoundSystem.PlayCue("Bishop_FirebombExplode", xTransform.v2Pos);
            }
        }

        public void CreateFire(Vector2 v2Pos)
        {
            float fRadius = 20;
            // Burn length grows by 200 ticks per difficulty step; for example, difficulty 2 gives
            // 1500 + 400 = 1900.
            int iDuration = 1500 + CAS.DifficultySetting*200;
            if (iBurnDurationOverride > 0)
            {
                iDuration = iBurnDurationOverride;
            }



            // Only non-client roles spawn the damaging cloud; clients still get the visual burn
            // below.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                float fDistance = 0;
                float fVelocityDecrease = 0;
                // The spawned instance is cast to _EnemySpells_GasCloud and configured field by
                // field, with Setup called last.
                _EnemySpells_GasCloud xLava = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_Plant_Infestation, xSpellOwner, v2Pos, true, iDuration);
                xLava.DisableNetwork();
                xLava.fVelocity = fDistance;
                xLava.fVelocityMultiplier = fVelocityDecrease;
                xLava.iDestroyAt = iDuration;
                (xLava.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = fRadius;
                // The first parameter is a quarter of iBurnDamage; the second is fixed at 120.
                xLava.afCloudParameters = new float[] { iBurnDamage / 4, 120 };
                xLava.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                xLava.Setup();
                if (xDependencyDeclaration != null)
                {
                    xDependencyDeclaration.xCloud = xLava;
                }
            }

            // The visual patch is 7 units wider than the 20-unit collider, giving a radius of 27,
            // and it lasts as long as the cloud.
            CreateBurningGroundEffect(v2Pos, fRadius + 7, iDuration);
            if (xDependencyDeclaration != null)
            {
                xDependencyDeclaration.Run();
            }
        }

        public void CreateBurningGroundEffect(Vector2 v2Pos, float fRadius, int iExistTime)
        {
            // SCALE is both the grid spacing and the divisor for the sprite count, so a larger
            // value means fewer, sparser flames.
            int SCALE = 13;
            if (bLowEffect)
            {
                SCALE = 22;
            }
            if (bCreateLessFlames)
            {
                SCALE = 17;
            }

            // Worked example with fRadius 27 and SCALE 13: iAbsolute is 54, iNum is 2916 / 13 =
            // 224 and iWidth is 54 / 13 = 4. Callers need fRadius * 2 to be at least SCALE;
            // otherwise iWidth is 0, and the modulo below divides by zero whenever iNum is
            // positive.
            int iAbsolute = (int)(fRadius * 2);
            int iNum = (iAbsolute * iAbsolute) / SCALE;
            int iWidth = iAbsolute / SCALE;
            // Top-left corner of the square that bounds the circle.
            Vector2 v2Upper = v2Pos - (new Vector2(fRadius, fRadius));
            for (int i = 0; i < iNum; i++)
            {
                // Cells run row by row, iWidth per row. Each point sits at its cell index times
                // SCALE, shifted back half a cell, plus a random jitter of 0 to SCALE - 1 on each
                // axis.
                int iXx = i % iWidth;
                int iYy = i / iWidth;
                Vector2 v2FirePos = v2Upper + new Vector2(iXx, iYy) * SCALE - new Vector2(SCALE, SCALE) / 2 + new Vector2(CAS.RandomInVisual.Next(SCALE), CAS.RandomInVisual.Next(SCALE));

                // The loop covers a rectangle and this check trims it to the circle, so fewer than
                // iNum sprites may appear.
                if (Vector2.Distance(v2Pos, v2FirePos) <= fRadius)
                {
                    SortedAnimated.SortedAnimatedEffects enAnim = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnA;

                    // Random pick from 0 to 2. Version 0 keeps A for 0, uses C for 1 and B for 2;
                    // any other version maps 0 to A, 2 to B and 1 to C of its own set.
                    int iIdx = CAS.RandomInVisual.Next(3);
                    if (iVersion == 0)
                    {
                        if (iIdx == 2)
                        {
                            enAnim = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnB;
                        }
                        else if (iIdx == 1)
                        {
                            enAnim = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnC;
                        }
                    }
                    else
                    {
                        if (iIdx == 0)
                        {
                            enAnim = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_MeteorGroundBurnA;
                        }
                        else if (iIdx == 2)
                        {
                            enAnim = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_MeteorGroundBurnB;
                        }
                        else
                        {
                            enAnim = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_MeteorGroundBurnC;
                        }
                    }


                    SortedAnimated xAnim = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2FirePos, enAnim));
                    // A random start point within 200 ticks keeps neighbouring flames from
                    // animating in step.
                    xAnim.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next(200);
                    // The fourth argument grows with distance from the centre, from 0 at the
                    // centre to 14 at the rim; for example, a flame halfway out gets 7.
                    Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xAnim.xRenderComponent, 6, 0, (int)((Vector2.Distance(v2Pos, v2FirePos) / fRadius) * 14),
                         Watchers.ScaleInRenderComponent.DimensionToScale.Both, 1.0f), false);

                    // The fade-out is given iExistTime, the same length given to the cloud.
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(
                        xAnim.xRenderComponent, 15, iExistTime, xAnim, 1, 0), false);

                    if (lxAddEffectsToThisList != null)
                    {
                        lxAddEffectsToThisList.Add(xAnim);
                    }
                    if (xDependencyDeclaration != null)
                    {
                        xDependencyDeclaration.lxEffects.Add(xAnim);
                    }

                    if (bLowEffect)
                    {
                        xAnim.xRenderComponent.AsAnimated().SwitchAnimation(1);
                    }
                }
            }
        }

        /// <summary>
        /// Instruction 0 carries the target as X and Y; other ids are ignored.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                v2Target = new Vector2(afParams[0], afParams[1]);
                if (xTargetIndicator != null)
                {
                    xTargetIndicator.xTransform.SetBoth(v2Target);
                }
                if (xTargetIndicator2 != null)
                {
                    xTargetIndicator2.xTransform.SetBoth(v2Target);
                }
            }
        }

        /// <summary>
        /// Clients run the same flight logic as the server.
        /// </summary>
        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            // Once landed, there is no further movement or trail. While a cutscene is active, the
            // projectile stays in place because iCounter stops advancing.
            if (bToBeDestroyed)
            {
                return;
            }
            if (Program.game.xCutsceneMaster.bInCutscene)
            {
                return;
            }
            // Virtual height drains by 1 per tick until it reaches zero or below.
            if (xRenderComponent.fVirtualHeight > 0)
            {
                xRenderComponent.fVirtualHeight--;
            }

            iCounter++;

            // Sent once, on the tick equal to half the travel time capped at 15: with the default
            // 60 that is tick 15, and with 20 it is tick 10.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && iCounter == Math.Min(iTravelTime / 2, 15) && bSharePositionToClient)
            {
                SendClientInstruction(0, v2Target.X, v2Target.Y);
            }

            // Position is linear in time, so tick 30 of 60 puts it halfway; only the drawn height
            // follows the curved fPerc.
            float fPercent = iCounter / (float)iTravelTime;
            float fPerc = Utility.Percent_RealAndragrad(fPercent);
            xTransform.v2Pos = Vector2.Lerp(v2Origin, v2Target, fPercent);
            xRenderComponent.v2OffsetRenderPos.Y = -fPerc * fMaxHeight;

            xShadow.fAlpha = 1.0f;
            // The shadow shrinks as the sprite rises: 1.4 at curve value 0 and 0.9 at curve value
            // 1.
            xShadow.fScale = (1-fPerc) * 0.5f + 0.9f;

            // Land expression
            if (iCounter == iTravelTime)
            {
                // The exact-equality check makes landing happen on a single tick; bToBeDestroyed
                // then stops any later Update.
                xAttackPhasePlayer.RegisterCurrent();
                Program.game.xEntityMaster.lxToRecall.Add(this);
                bToBeDestroyed = true;
            }
            else
            {
                int iModulo = 5;
                if (bLowEffect)
                {
                    iModulo = 7;
                }
                // Trail puffs copy the projectile's render offset and virtual height so they
                // appear where the sprite is drawn, each with a random rotation.
                if (iCounter % iModulo == 0)
                {
                    SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects.ExplosionMossSpore_Red_NoSound;

                    if (iVersion == 1)
                    {
                        enEffect = SortedAnimated.SortedAnimatedEffects.ExplosionMossSpore_Bishop;
                    }
                    SortedAnimated xTrail = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, enEffect));
                    xTrail.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos;
                    xTrail.xRenderComponent.fRotation = (float)CAS.RandomInVisual.NextDouble() * MathHelper.TwoPi;
                    xTrail.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                    xTrail.xRenderComponent.fScale = 0.8f;
                }
            }
        }

        /// <summary>
        /// Only clients push the transform; other roles return at once.
        /// </summary>
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            xTransform.DoPush(1);
        }

        /// <summary>
        /// Needs v2Target set first. Two indicators are spawned at the target, each living
        /// iTravelTime * 2 ticks; the first scales out over iTravelTime and the second over its
        /// full lifetime. Both are kept so that instruction 0 can move them.
        /// </summary>
        public void CreateTargetIndicator()
        {
            SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects.Targeting_FireWarningA;
            if (iVersion == 1)
            {
                enEffect = SortedAnimated.SortedAnimatedEffects.Targeting_FireWarningBishop;
            }
            _Effect_MovingAnimated xTarget = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Target, enEffect, Vector2.Zero, iTravelTime * 2));
            xTarget.xRenderComponent.fAlpha = 0.7f;
            Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xTarget.xRenderComponent, iTravelTime, 1.0f), false);
            xTargetIndicator2 = xTarget;

            xTarget = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Target, enEffect, Vector2.Zero, iTravelTime * 2));
            xTarget.xRenderComponent.fAlpha = 0.7f;
            Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xTarget.xRenderComponent, iTravelTime * 2, 1.0f), false);
            xTargetIndicator = xTarget;
        }

        public void PlaySound()
        {
            // Version 0 passes the transform, while version 1 passes a fixed position; other
            // versions play nothing.
            if (iVersion == 0)
            {
                Program.game.xSoundSystem.PlayCue("MimicMedium_FireFliesThroughAir", xTransform);
            }
            else if (iVersion == 1)
            {
                Program.game.xSoundSystem.PlayCue("Bishop_FirebombThrow", xTransform.v2Pos);
            }
        }

        /// <summary>
        /// Only records that an entity with stats was hit.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (xShadow != null)
            {
                xShadow.Unregister();
            }
            // Unlike xShadow, the attack phase is not null-checked here, so it must be assigned.
            xAttackPhasePlayer.UnregisterCurrent();
        }
    }
}
