/*
 * Handles animation callback events for the ElmevoAI enemy behaviour. OnAnimationCallback reads
 * the instruction's afAlterableValues: slot 0 picks the action (called case N below), and slots 1
 * and 2 carry a parameter such as a direction, a variant or an offset. Case 0 spawns one of
 * several one-shot visual effects at the owner. The other cases spawn attack phases, spells and
 * projectiles, set state flags, switch wing and sickle overlay animations, change shaders or play
 * sound cues. The cases share state through the xVariables store and the fields iCounter,
 * iRemoveAPIn and enCurrentAction, and some need earlier entries: cases 17 to 20 read the
 * "WingEffect" that case 16 stores, case 21 with slot 1 one reads what slot 0 stored, and case 22
 * needs SwipeSpaceRC1 and SwipeSpaceRC2 already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    public partial class ElmevoAI : EnemyBehaviour
    {
        #region General Animation Callbacks

        /// <summary>
        /// Dispatches on afAlterableValues[0] through one long if/else chain. Exact float equality
        /// is used, so the animation data must carry whole values such as 5.0f, and a value that
        /// matches no branch (for example 10.0f) does nothing at all.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Every callback is dropped while the "IsDying" key is present, so no attack, effect
            // or state change can start during that phase.
            if (xVariables.ContainsKey("IsDying"))
            {
                return;
            }

            // Case 0 is the one-shot effect family; slot 1 then chooses which effect to spawn at
            // the owner's current position.
            if (xIns.xEvent.afAlterableValues[0] == 0.0f)
            {
                // The cast truncates toward zero, so 2.7f would pick branch 2; values outside 0 to
                // 15 match no branch and spawn nothing.
                int iDir = (int)xIns.xEvent.afAlterableValues[1];
                Animation pxlVisual;

                if (iDir == 0)
                {
                    // Each branch of this family builds a clamped Animation and spawns it as a
                    // SortedAnimated at the owner's position. Unlike branches 12 to 15, the render
                    // transform is not replaced by the owner's.
                    pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Attack/Behind/Up"), new Vector2(42, 64), 4, 4, 79, 71, 0, 0, 19, Animation.LoopSettings.Clamp);
                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    Program.game._EffectMaster_AddEffect(xEffect); 
                }
                else if (iDir == 1)
                {
                    // Branch 1 uses the Right sheet unflipped; branch 3 repeats exactly these
                    // arguments and adds a horizontal flip, so left-facing reuses the right-facing
                    // art.
                    pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Attack/Behind/Right"), new Vector2(48, 57), 4, 4, 104, 82, 0, 0, 19, Animation.LoopSettings.Clamp);
                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    Program.game._EffectMaster_AddEffect(xEffect); 
                }
                else if (iDir == 2)
                {
                    pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Attack/Behind/Down"), new Vector2(50, 39), 4, 4, 99, 83, 0, 0, 19, Animation.LoopSettings.Clamp);
                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    Program.game._EffectMaster_AddEffect(xEffect); 
                }
                else if (iDir == 3)
                {
                    // Mirror of branch 1: identical constructor arguments plus FlipHorizontally.
                    pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Attack/Behind/Right"), new Vector2(48, 57), 4, 4, 104, 82, 0, 0, 19, Animation.LoopSettings.Clamp);
                    pxlVisual.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    Program.game._EffectMaster_AddEffect(xEffect); 
                }
                else if (iDir == 4)
                {
                    // Branches 4 to 8 repeat the Up, Right and Down sheets of branches 0 to 2 but
                    // pass a non-zero value in the slot that the spear case below names
                    // iXTexOffset; here it is 395 instead of 0.
                    pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Attack/Behind/Up"), new Vector2(42, 64), 4, 4, 79, 71, 395, 0, 19, Animation.LoopSettings.Clamp);
                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    Program.game._EffectMaster_AddEffect(xEffect); 
                }
                else if (iDir == 5)
                {
                    // Same as branch 1 except iXTexOffset 416; branch 7 repeats this with a
                    // horizontal flip.
                    pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Attack/Behind/Right"), new Vector2(48, 57), 4, 4, 104, 82, 416, 0, 19, Animation.LoopSettings.Clamp);
                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    Program.game._EffectMaster_AddEffect(xEffect); 
                }
                else if (iDir == 6)
                {
                    // Down sheet again, this time with iXTexOffset 594.
                    pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Attack/Behind/Down"), new Vector2(50, 39), 4, 4, 99, 83, 594, 0, 19, Animation.LoopSettings.Clamp);
                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    Program.game._EffectMaster_AddEffect(xEffect); 
                }
                else if (iDir == 7)
                {
                    // Branch 5's animation mirrored horizontally, the same way branch 3 mirrors
                    // branch 1.
                    pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Attack/Behind/Right"), new Vector2(48, 57), 4, 4, 104, 82, 416, 0, 19, Animation.LoopSettings.Clamp);
                    pxlVisual.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    Program.game._EffectMaster_AddEffect(xEffect); 
                }
                else if (iDir == 8)
                {
                    // Up sheet with iXTexOffset 1106, the largest offset of the family.
                    pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/Attack/Behind/Up"), new Vector2(42, 64), 4, 4, 79, 71, 1106, 0, 19, Animation.LoopSettings.Clamp);
                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    Program.game._EffectMaster_AddEffect(xEffect);
                }
                else if (iDir == 9)
                {
                    // Wing effect. The effect is added first, then its render component is swapped
                    // for a GoddessRenderComponent and registered as sorted, and finally the
                    // owner's current palette is copied onto it.
                    pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Spear/WingEffect"), new Vector2(84, 115), 4, 7, 169, 116, 0, 0, 19, Animation.LoopSettings.Clamp);
                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    Program.game._EffectMaster_AddEffect(xEffect);
                    xEffect.xRenderComponent.Unregister();
                    // The right-hand side reads the old component before the field is overwritten,
                    // so the wrapper is built around the original animated component.
                    xEffect.xRenderComponent = new GoddessRenderComponent(xEffect.xRenderComponent.AsAnimated());
                    // Virtual height 3 here, against -2 for the ball in branch 10.
                    xEffect.xRenderComponent.fVirtualHeight = 3.0f;
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(xEffect.xRenderComponent);
                    (xEffect.xRenderComponent as GoddessRenderComponent).SetCurrentPalette((xOwner.xRenderComponent as GoddessRenderComponent).lcolCurrentPalette);
                }
                else if (iDir == 10)
                {
                    // Wing ball effect; the same Goddess swap and palette copy as branch 9, with
                    // virtual height -2.
                    pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Spear/WingEffectBall"), new Vector2(41, 89), 4, 5, 84, 84, 0, 0, 19, Animation.LoopSettings.Clamp);
                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    Program.game._EffectMaster_AddEffect(xEffect);
                    xEffect.xRenderComponent.Unregister();
                    xEffect.xRenderComponent = new GoddessRenderComponent(xEffect.xRenderComponent.AsAnimated());
                    xEffect.xRenderComponent.fVirtualHeight = -2.0f;
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(xEffect.xRenderComponent);
                    (xEffect.xRenderComponent as GoddessRenderComponent).SetCurrentPalette((xOwner.xRenderComponent as GoddessRenderComponent).lcolCurrentPalette);
                }
                else if (iDir == 11)
                {
                    //This one does nothing but exist for my version of book keeping.
                }
                else if (iDir == 12)
                {
                    // Branches 12 to 15 are sickle swings. Branches 13 and 15 mirror 12 and 14 by
                    // flipping, moving the center from (38,65) to (68,65) and the render offset
                    // from (-9,-22) to (9,-22). Branches 14 and 15 use the Fire/Swing sheet.
                    pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Swing"), new Vector2(38, 65), 4, 3, 106, 65, 0, 0, 19, Animation.LoopSettings.Clamp);
                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    // Only the render component is given the owner's transform object, so the
                    // drawn swing follows the owner's position rather than the spawn point.
                    xEffect.xRenderComponent.xTransform = xOwner.xRenderComponent.xTransform;
                    xEffect.xRenderComponent.fVirtualHeight = -2.0f;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(-9, -22);
                    Program.game._EffectMaster_AddEffect(xEffect);
                    xEffect.xRenderComponent.AsAnimated().fPassedTicks = -1.0f;
                }
                else if (iDir == 13)
                {
                    pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Swing"), new Vector2(68, 65), 4, 3, 106, 65, 0, 0, 19, Animation.LoopSettings.Clamp);
                    pxlVisual.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    xEffect.xRenderComponent.xTransform = xOwner.xRenderComponent.xTransform;
                    xEffect.xRenderComponent.fVirtualHeight = -2.0f;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(9, -22);
                    Program.game._EffectMaster_AddEffect(xEffect);
                    xEffect.xRenderComponent.AsAnimated().fPassedTicks = -1.0f;
                }
                else if (iDir == 14)
                {
                    pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Fire/Swing"), new Vector2(38, 65), 4, 3, 106, 65, 0, 0, 19, Animation.LoopSettings.Clamp);
                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    xEffect.xRenderComponent.xTransform = xOwner.xRenderComponent.xTransform;
                    xEffect.xRenderComponent.fVirtualHeight = -2.0f;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(-9, -22);
                    Program.game._EffectMaster_AddEffect(xEffect);
                    xEffect.xRenderComponent.AsAnimated().fPassedTicks = -1.0f;
                }
                else if (iDir == 15)
                {
                    pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Fire/Swing"), new Vector2(68, 65), 4, 3, 106, 65, 0, 0, 19, Animation.LoopSettings.Clamp);
                    pxlVisual.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    xEffect.xRenderComponent.xTransform = xOwner.xRenderComponent.xTransform;
                    xEffect.xRenderComponent.fVirtualHeight = -2.0f;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(9, -22);
                    Program.game._EffectMaster_AddEffect(xEffect);
                    xEffect.xRenderComponent.AsAnimated().fPassedTicks = -1.0f;
                }
            }
            else
            {
                //Handling AttackA (Spear Attack)
                if (xIns.xEvent.afAlterableValues[0] == 1.0f)
                {
                    // Spear attack: a damaging fire breath phase, a camera shake and a moving
                    // projectile, all aimed along the owner's current animation direction.
                    byte byDirection = xOwner.byAnimationDirection;
                    Vector2 v2Direction = Utility.AnimationDirectionToVector2(byDirection);
                    // Expects a SphereCollider already stored under "FireBreathCollider"; the cast
                    // throws if the entry has another type.
                    SphereCollider xAttackSphere = (SphereCollider)xVariables["FireBreathCollider"];

                    // The indicator spell is placed at the collider's world position, and its
                    // player attack phase is then rewired to use that same collider.
                    _EnemySpells_ArbitraryCircularExplosion xIndicator = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.NONE + 40014, xOwner, xAttackSphere.WorldPosition);

                    xIndicator.iDelay = 4;
                    // The link is set both ways: the phase's first collider slot points at the
                    // sphere and the sphere points back at the phase. The phase's collider list
                    // must therefore already hold at least one entry.
                    xIndicator.xAttackPhasePlayer.lxCurrentColliders[0] = xAttackSphere;
                    xAttackSphere.xAttackPhase = xIndicator.xAttackPhasePlayer;
                    xIndicator.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                    // Double damage: an iATK of 30 gives a base damage of 60.
                    xIndicator.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK * 2;
                    xIndicator.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
                    xIndicator.xAttackPhasePlayer.xStats.fStrengthVersusShields = 0.5f;
                    xIndicator.xAttackPhasePlayer.xStats.fKnockBack = 50.0f;
                    // This hit crushes every shield including a perfect guard and breaks barriers.
                    // The wing swipe below uses AllButPerfectGuard, and the small melee hits leave
                    // shield crush unset.
                    xIndicator.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                    xIndicator.xAttackPhasePlayer.xStats.bBreakBarrier = true;
                    // Attack and knockback directions are both forced to the facing vector, so
                    // knockback follows the spear line.
                    xIndicator.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Direction;
                    xIndicator.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2Direction;

                    CAS.Camera.SetShake(40);

                    int iLength = 0;
                    int iLengthBehind = 0;
                    Texture2D texSpriteSheet = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Small/FireBreath/Projectile");
                    Vector2 v2FrameSize = new Vector2(160, 160);
                    int iFrameCount = 4;
                    int iTicksPerFrame = 15;
                    int iFrameX, iFrameY;
                    iFrameX = iFrameY = 319;
                    int iXTexOffset, iYTexOffset;
                    iXTexOffset = iYTexOffset = 0;
                    int iFps = 6;
                    bool bDieAtEnd = true;
                    bool bFade = true;
                    AnimationInstruction[] cacheOfValues = new AnimationInstruction[]
                    {
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.FrameAndSequence, 1.0f, 2.0f), new AnimInsEvent(AnimInsEvent.EventType.ChangeAnimation, 1.0f)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.FrameAndSequence, 1.0f, 3.0f), new AnimInsEvent(AnimInsEvent.EventType.ChangeAnimation, 1.0f)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.SequenceOnly, 4.0f), new AnimInsEvent(AnimInsEvent.EventType.CreateParticle, 0.0f))
                    };

                    // Full constructor form. Besides the twelve-argument form used elsewhere in
                    // this method, it takes cancel options, the die-at-end and fade flags and the
                    // instruction array; the named locals above show which slot each positional
                    // argument fills.
                    Animation pxlVisual = new Animation((ushort)iLength, (byte)iLengthBehind, texSpriteSheet, v2FrameSize, iFrameCount, iTicksPerFrame, iFrameX, iFrameY, iXTexOffset, iYTexOffset, iFps, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, bDieAtEnd, bFade, cacheOfValues);

                    // Velocity is the facing vector scaled by 32. The effect is created with
                    // SubRenderLayer.Unregistered and is given a Goddess render component below.
                    _Effect_MovingAnimated pxlEffect = _Effect_MovingAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual, v2Direction * 32.0f, 60, 4, new Vector2(0.85f), RenderMaster.SubRenderLayer.Unregistered);
                    pxlEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -12);
                    Program.game._EffectMaster_AddEffect(pxlEffect);

                    // Same Goddess swap as the case 0 effects, so the projectile can carry the
                    // owner's palette.
                    pxlEffect.xRenderComponent.Unregister();
                    pxlEffect.xRenderComponent = new GoddessRenderComponent(pxlEffect.xRenderComponent.AsAnimated());
                    // The owner's current palette is read for the projectile before
                    // ReturnToDefaultPalette is called on the owner, so these two calls must stay
                    // in this order.
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(pxlEffect.xRenderComponent);
                    (pxlEffect.xRenderComponent as GoddessRenderComponent).SetCurrentPalette((xOwner.xRenderComponent as GoddessRenderComponent).lcolCurrentPalette);
                    (xOwner.xRenderComponent as GoddessRenderComponent).ReturnToDefaultPalette(60);
                }

                //Handling AttackB (Sickle attack)
                else if (xIns.xEvent.afAlterableValues[0] == 2.0f)
                {
                    // Sickle attack: the shockwave pivot starts 38 units ahead of the owner along
                    // its facing vector.
                    Vector2 v2Dir = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);

                    Vector2 v2Pivot = xOwner.xTransform.v2Pos + 38 * v2Dir;

                    // Vertical nudge: a negative-Y facing moves the pivot back by 20 and a
                    // positive-Y facing by 10. With the owner at (100,100) and facing (0,-1), the
                    // pivot is (100,62) and then (100,82); with facing (0,1) it is (100,138) and
                    // then (100,128). Pure horizontal facings are left as computed.
                    if (v2Dir.Y < 0)
                    {
                        v2Pivot.Y += 20;
                    }
                    else if (v2Dir.Y > 0)
                    {
                        v2Pivot.Y -= 10;
                    }

                    this.DalbedexShockwaves(v2Pivot, true);
                }

                //Handling Air Sickle & Air Spear time
                else if (xIns.xEvent.afAlterableValues[0] == 3.0f)
                {
                    // Stores a boxed int 0, so any reader of "OverheadJumpProgress" must unbox it
                    // as int.
                    xVariables["OverheadJumpProgress"] = 0;
                }

                //handling sky blast
                else if (xIns.xEvent.afAlterableValues[0] == 4.0f)
                {
                    // Acts only while the current action is Big_Flying_SkyHigh_BlastIntoAir; the
                    // same callback under any other action is ignored.
                    if (this.enCurrentAction == Action.Big_Flying_SkyHigh_BlastIntoAir)
                    {
                        xVariables["GoAirBlast"] = true;
                        this.MakeUntargetable();
                        xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                    }
                }
                //handling visual effects for the wings
                else if (xIns.xEvent.afAlterableValues[0] == 5.0f)
                {
                    // Wing swipe: slot 1 equal to zero picks the unflipped swipe (iDir 1), and any
                    // other value picks the flipped one (iDir 3).
                    int iDir;
                    Animation pxlVisual;

                    if (xIns.xEvent.afAlterableValues[1] == 0.0f)
                    {
                        iDir = 1;
                    }
                    else
                    {
                        iDir = 3;
                    }

                    if (iDir == 1)
                    {
                        pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/WingSwipe/Swipe"), new Vector2(204, 132), 4, 6, 451, 282, 0, 0, 3, Animation.LoopSettings.Clamp);
                    }
                    else
                    {
                        // The flipped swipe moves the center X from 204 to 247; the other
                        // arguments match the unflipped one apart from the flip.
                        pxlVisual = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/WingSwipe/Swipe"), new Vector2(247, 132), 4, 6, 451, 282, 0, 0, 3, Animation.LoopSettings.Clamp);
                        pxlVisual.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                    }

                    SortedAnimated xEffect = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, pxlVisual);
                    // Both the effect's transform and its render transform become the owner's, so
                    // the swipe moves with the owner.
                    xEffect.xRenderComponent.xTransform = xEffect.xTransform = xOwner.xTransform;
                    Program.game._EffectMaster_AddEffect(xEffect);

                    // A fresh melee phase is stored under "MeleeAP"; case 11 unregisters whatever
                    // phase it finds under this key before it builds its own.
                    AttackPhase xAttackPhase = new AttackPhase(xOwner);
                    xVariables["MeleeAP"] = xAttackPhase;
                    xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                    xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    xAttackPhase.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                    xAttackPhase.xStats.fKnockBack = 20;
                    xAttackPhase.xStats.fKnockBackOnPerfectGuard = 10;
                    xAttackPhase.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                    xAttackPhase.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
                    xAttackPhase.xStats.bKnockBackOwner = false;
                    // A single 320 by 215 box, offset 60 along Y from the owner's transform,
                    // covers the swipe.
                    xAttackPhase.AddCollider(new BoxCollider(320, 215, 0, new Vector2(0, 60), xOwner.xTransform, 0, xOwner));

                    if (iDir == 1)
                    {
                        // The attack direction points diagonally toward positive X for the
                        // unflipped swipe and toward negative X for the flipped one, with Y 1 in
                        // both.
                        xAttackPhase.xStats.v2AttackDirectionOverride = new Vector2(1, 1);
                    }
                    else
                    {
                        xAttackPhase.xStats.v2AttackDirectionOverride = new Vector2(-1, 1);
                    }

                    // Registered only after the layers, stats, collider and direction are all set.
                    xAttackPhase.RegisterCurrent();
                    // iRemoveAPIn is 12 for the swipe, against 2 for the small melee hits in case
                    // 11.
                    this.iRemoveAPIn = 12;
                }
                //handling Range attacks
                else if (xIns.xEvent.afAlterableValues[0] == 6.0f)
                {
                    // Fan paths end 50 units outside the home rectangle: with Left 100 and Right
                    // 500, the edges are 50 and 550.
                    int byLeft = recHomeRectangle.Left - 50;
                    int byRight = recHomeRectangle.Right + 50;

                    //handling computation of spellID to use
                    ushort byID = (ushort)xVariables["FanSpellIdStart"];

                    // The easy flag is consumed by every range callback, even by the single-side
                    // branches that never read it, so it applies to at most one throw.
                    bool bEasy =  false;

                    if(xVariables.ContainsKey("EasyModifyNext"))
                    {
                        bEasy = true;
                        xVariables.Remove("EasyModifyNext");
                    }

                    // From the left, four fans start 38 left and 42 up from the owner. Each path
                    // runs to the left edge at origin height (listed twice), then to the left edge
                    // at the fan's row (twice), then to the right edge on that row. The waypoint
                    // list and the int list both hold five entries.
                    if (enCurrentAction == Action.Big_FanThrow_StraightFromLeft)
                    {
                        int iFanCount = 4;
                        Vector2 v2Origin = xOwner.xTransform.v2Pos + new Vector2(-38, -42);
                        Vector2 XYEnd = new Vector2(byLeft, v2Origin.Y);
                        // 176 / 4 = 44, so the rows sit at Top, Top+44, Top+88 and Top+132.
                        int iGap = 176 / iFanCount;
                        int iY = recHomeRectangle.Top;
                        for(int i = 0; i < iFanCount; i++)
                        {
                            // Each fan takes the current ID and advances it by one, so four fans
                            // starting at ID 500 leave byID at 504.
                            this.CreateSideFan(byID++, v2Origin, new List<Vector2>(new Vector2[] { XYEnd, XYEnd, new Vector2(byLeft, iY), new Vector2(byLeft, iY), new Vector2(byRight, iY) }), new List<int>(new int[] { 30, 20, 60, 50, 120 }));

                            iY += iGap;
                        }
                    }
                    else if (enCurrentAction == Action.Big_FanThrow_StraightFromRight)
                    {
                        int iFanCount = 4;
                        Vector2 v2Origin = xOwner.xTransform.v2Pos + new Vector2(38, -42);
                        Vector2 XYEnd = new Vector2(byRight, v2Origin.Y);
                        int iGap = 176 / iFanCount;
                        // The rows start half a gap lower, at Top+22, Top+66, Top+110 and Top+154,
                        // so they fall between the rows of the left-side throw.
                        int iY = recHomeRectangle.Top + iGap / 2;
                        for (int i = 0; i < iFanCount; i++)
                        {
                            
                            this.CreateSideFan(byID++, v2Origin, new List<Vector2>(new Vector2[] { XYEnd, XYEnd, new Vector2(byRight, iY), new Vector2(byRight, iY), new Vector2(byLeft, iY) }), new List<int>(new int[] { 30, 20, 60, 50, 120 }));

                            iY += iGap;
                        }
                    }
                    else if (enCurrentAction == Action.Big_FanThrow_StraightFromBothSides_NoGap || enCurrentAction == Action.Big_FanThrow_StraightFromBothSides_NoGap_Slow)
                    {
                        // Eight fans, or six when the easy flag was taken. Integer division gives
                        // a gap of 22 for eight fans, or 29 for six (176 / 6 = 29.33 truncated).
                        int iFanCount = 8;
                        if (bEasy)
                        {
                            iFanCount = 6;
                        }
                        Vector2 v2Origin = xOwner.xTransform.v2Pos + new Vector2(38, -42);
                        int iGap = 176 / iFanCount;
                        int iY = recHomeRectangle.Top;

                        // The last entry of the int list is 120, or 300 for the slow variant; the
                        // other four entries stay 30, 20, 60 and 50.
                        int iWait = 120;

                        if (enCurrentAction == Action.Big_FanThrow_StraightFromBothSides_NoGap_Slow)
                        {
                            iWait = 300;
                        }

                        for (int i = 0; i < iFanCount; i++)
                        {
                            // Even indices start right of the owner, run to the right edge and
                            // then cross to the left; odd indices do the mirror. With eight fans
                            // the sides alternate row by row from Top to Top+154.
                            if (i % 2 == 0)
                            {
                                v2Origin = xOwner.xTransform.v2Pos + new Vector2(38, -42);
                                Vector2 XYEnd = new Vector2(byRight, v2Origin.Y);
                                this.CreateSideFan(byID++, v2Origin, new List<Vector2>(new Vector2[] { XYEnd, XYEnd, new Vector2(byRight, iY), new Vector2(byRight, iY), new Vector2(byLeft, iY) }), new List<int>(new int[] { 30, 20, 60, 50, iWait }));
                            }
                            else
                            {
                                v2Origin = xOwner.xTransform.v2Pos + new Vector2(-38, -42);
                                Vector2 XYEnd = new Vector2(byLeft, v2Origin.Y);
                                this.CreateSideFan(byID++, v2Origin, new List<Vector2>(new Vector2[] { XYEnd, XYEnd, new Vector2(byLeft, iY), new Vector2(byLeft, iY), new Vector2(byRight, iY) }), new List<int>(new int[] { 30, 20, 60, 50, iWait }));
                            }


                            iY += iGap;
                        }
                    }

                    // Writes back the advanced ID as a ushort, the type the earlier read unboxes.
                    // Storing an int here would make that unboxing cast throw on the next range
                    // callback.
                    xVariables["FanSpellIdStart"] = byID;
                }
                else if (xIns.xEvent.afAlterableValues[0] == 7.0f)
                {
                    // Ends the current action by returning to Chillin with the counter reset.
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                }
                else if (xIns.xEvent.afAlterableValues[0] == 8.0f)
                {
                    //handling throwing the weapon 
                    ushort spellIDstart = (ushort)xVariables["WeaponThrowSpellIdStart"];

                    // The spawn point is 50 above the owner and then pushed 40 toward the
                    // locked-on player. An owner at (100,200) and a player at (100,400) give
                    // (100,150) and then (100,190).
                    Vector2 v2In = xOwner.xTransform.v2Pos + new Vector2(0, -50);
                    v2In += Utility.Normalize(this.xPlayerLockedOnto.xTransform.v2Pos - v2In) * 40;
                    _EnemySpells_ElmevoReboundWeaponThrow xWeapon = (_EnemySpells_ElmevoReboundWeaponThrow)Program.game._EntityMaster_AddSpellInstance(spellIDstart++, SpellCodex.SpellTypes.NONE + 40090, xOwner, v2In);
                    xWeapon.iRebounds = 1;

                    // The fire modifier is one-shot: the weapon is marked fiery, switched to
                    // animation 1, and the key is removed.
                    if(xVariables.ContainsKey("FireModifyNext"))
                    {
                        xWeapon.bFiery = true;
                        xWeapon.xRenderComponent.SwitchAnimation(1);
                        xVariables.Remove("FireModifyNext");
                        xWeapon.iRebounds = 1;
                    }

                    xWeapon.StartSound();

                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Clients store their delay capped at 8 frames: a delay of 12 becomes 8,
                        // and a delay of 5 stays 5.
                        xWeapon.iClientDelayCompensation = Math.Min(CAS.ClientDelayInFrames, 8);
                    }
                    xWeapon.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                    xWeapon.xAttackPhasePlayer.RegisterCurrent();
                    xWeapon.xTargetPlayer = xPlayerLockedOnto;
                    xWeapon.fVelocity = 5.5f;
                    xWeapon.recOwnerHomeRec = recHomeRectangle;
                    // The starting heading is the unit vector from the spawn point to the player,
                    // the same direction used to offset the spawn point.
                    xWeapon.v2CurrentDir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - v2In);
                }
                else if (xIns.xEvent.afAlterableValues[0] == 9.0f)
                {
                    // With slot 1 zero: state 2, counter reset, movement colliders off and
                    // untargetable. With slot 1 one: state 4 with only the counter reset. Any
                    // other slot 1 value does nothing; the states are stored as boxed ints.
                    if (xIns.xEvent.afAlterableValues[1] == 0.0f)
                    {
                        xVariables["State"] = 2;
                        this.iCounter = 0;
                        xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                        this.MakeUntargetable();
                    }
                    else if (xIns.xEvent.afAlterableValues[1] == 1.0f)
                    {

                        xVariables["State"] = 4;
                        this.iCounter = 0;
                    }
                }
                else if (xIns.xEvent.afAlterableValues[0] == 11.0f)
                {
                    //Small Elmevo attack Spot
                    List<IEntity> lxMemory = new List<IEntity>();

                    // Small melee hit: the previous phase under "MeleeAP", if any, is unregistered
                    // and its hit list kept in lxMemory so that a follow-up hit can adopt it.
                    AttackPhase xAP;

                    if (!xVariables.TryGet<AttackPhase>("MeleeAP", out xAP))
                    {
                        xAP = null;
                    }

                    if (xAP != null)
                    {
                        xAP.UnregisterCurrent();
                        lxMemory = xAP.lxHitEntities;
                    }

                    // The new phase replaces the stored one before any collider is chosen.
                    xAP = new AttackPhase(xOwner);
                    xVariables["MeleeAP"] = xAP;
                    // Slot 1 is cut to int: 0 is the first hit, and any other value is the
                    // follow-up that reuses the remembered hit list.
                    int ID = (int)xIns.xEvent.afAlterableValues[1];

                    xAP.lenLayers.Add(Collider.ColliderLayers.Players);
                    xAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);

                    // enKind starts as Small_AttackA and is changed only to Small_AttackC by the C
                    // branches, so it is always one of those two when the stats are set below.
                    Action enKind = Action.Small_AttackA;
                    // The owner's current animation ID picks the hitbox; each group pairs its IDs
                    // with the direction named in its comment.
                    Animation xAnim = xOwner.xRenderComponent.GetCurrentAnimation();
                    if (xAnim.iID == 28 || xAnim.iID == 504)
                    {
                        //DOWN
                        if (ID == 0)
                        {
                            // A hits: a sphere of size 20 at (6,-20) for the first hit and at
                            // (-6,-20) for the follow-up, so the two hits mirror across X.
                            xAP.AddCollider(new SphereCollider(20, new Vector2(6, -20), xOwner.xTransform, 0, xOwner));
                        }
                        else
                        {
                            xAP.AddCollider(new SphereCollider(20, new Vector2(-6, -20), xOwner.xTransform, 0, xOwner));
                            // Only follow-up hits adopt the remembered hit list; a first hit keeps
                            // the new phase's own list.
                            xAP.lxHitEntities = lxMemory;
                        }
                    }
                    else if (xAnim.iID == 29 || xAnim.iID == 105 || xAnim.iID == 505)
                    {
                        //RIGHT
                        if (ID == 0)
                        {
                            // Right-facing A moves Y from 4 on the first hit to -4 on the
                            // follow-up; the left-facing group below uses the same Y values at X
                            // -20.
                            xAP.AddCollider(new SphereCollider(20, new Vector2(20, 4), xOwner.xTransform, 0, xOwner));
                        }
                        else
                        {
                            xAP.AddCollider(new SphereCollider(20, new Vector2(20, -4), xOwner.xTransform, 0, xOwner));
                            xAP.lxHitEntities = lxMemory;
                        }
                    }
                    else if (xAnim.iID == 30 || xAnim.iID == 506)
                    {
                        //UP
                        if (ID == 0)
                        {
                            xAP.AddCollider(new SphereCollider(20, new Vector2(6, 20), xOwner.xTransform, 0, xOwner));
                        }
                        else
                        {
                            xAP.AddCollider(new SphereCollider(20, new Vector2(-6, 20), xOwner.xTransform, 0, xOwner));
                            xAP.lxHitEntities = lxMemory;
                        }
                    }
                    else if (xAnim.iID == 31 || xAnim.iID == 107 || xAnim.iID == 507)
                    {
                        //LEFT
                        if (ID == 0)
                        {
                            xAP.AddCollider(new SphereCollider(20, new Vector2(-20, 4), xOwner.xTransform, 0, xOwner));
                        }
                        else
                        {
                            xAP.AddCollider(new SphereCollider(20, new Vector2(-20, -4), xOwner.xTransform, 0, xOwner));
                            xAP.lxHitEntities = lxMemory;
                        }
                    }

                    //B
                    else if ((xAnim.iID == 48) || (xAnim.iID == 516))
                    {
                        //DOWN
                        if (ID == 0)
                        {
                            // B hits reverse A's order: the first DOWN hit uses (-6,-20) and the
                            // follow-up (6,-20), and the other directions swap the same way.
                            xAP.AddCollider(new SphereCollider(20, new Vector2(-6, -20), xOwner.xTransform, 0, xOwner));
                        }
                        else
                        {
                            xAP.AddCollider(new SphereCollider(20, new Vector2(6, -20), xOwner.xTransform, 0, xOwner));
                            xAP.lxHitEntities = lxMemory;
                        }

                    }
                    else if ((xAnim.iID == 49) || (xAnim.iID == 109) || (xAnim.iID == 517))
                    {
                        //RIGHT
                        if (ID == 0)
                        {
                            xAP.AddCollider(new SphereCollider(20, new Vector2(20, -4), xOwner.xTransform, 0, xOwner));
                        }
                        else
                        {
                            xAP.AddCollider(new SphereCollider(20, new Vector2(20, 4), xOwner.xTransform, 0, xOwner));
                            xAP.lxHitEntities = lxMemory;
                        }
                    }
                    else if ((xAnim.iID == 50) || (xAnim.iID == 518))
                    {
                        //UP
                        if (ID == 0)
                        {
                            xAP.AddCollider(new SphereCollider(20, new Vector2(-6, 20), xOwner.xTransform, 0, xOwner));
                        }
                        else
                        {
                            xAP.AddCollider(new SphereCollider(20, new Vector2(6, 20), xOwner.xTransform, 0, xOwner));
                            xAP.lxHitEntities = lxMemory;
                        }
                    }
                    else if ((xAnim.iID == 51) || (xAnim.iID == 111) || (xAnim.iID == 519))
                    {
                        //LEFT
                        if (ID == 0)
                        {
                            xAP.AddCollider(new SphereCollider(20, new Vector2(-20, -4), xOwner.xTransform, 0, xOwner));
                        }
                        else
                        {
                            xAP.AddCollider(new SphereCollider(20, new Vector2(-20, 4), xOwner.xTransform, 0, xOwner));
                            xAP.lxHitEntities = lxMemory;
                        }
                    }

                    //C
                    else if ((xAnim.iID == 68) || (xAnim.iID == 516))
                    {
                        //DOWN
                        enKind = Action.Small_AttackC;
                        if (ID == 0)
                        {
                            // C uses one box, 24 by 70 or 70 by 24, offset 33 along the facing
                            // axis, and only on the first hit; other IDs add no collider in the C
                            // branches.
                            xAP.AddCollider(new BoxCollider(24, 70, 0, new Vector2(0, -33), xOwner.xTransform, 0, xOwner));
                        }

                    }
                    else if ((xAnim.iID == 69) || (xAnim.iID == 109) || (xAnim.iID == 517))
                    {
                        //RIGHT
                        enKind = Action.Small_AttackC;
                        if (ID == 0)
                        {
                            xAP.AddCollider(new BoxCollider(70, 24, 0, new Vector2(33, 0), xOwner.xTransform, 0, xOwner));
                        }
                    }
                    else if ((xAnim.iID == 70) || (xAnim.iID == 518))
                    {
                        //UP
                        enKind = Action.Small_AttackC;
                        if (ID == 0)
                        {
                            xAP.AddCollider(new BoxCollider(24, 70, 0, new Vector2(0, 33), xOwner.xTransform, 0, xOwner));
                        }
                    }
                    else if ((xAnim.iID == 71) || (xAnim.iID == 111) || (xAnim.iID == 519))
                    {
                        //LEFT
                        enKind = Action.Small_AttackC;
                        if (ID == 0)
                        {
                            xAP.AddCollider(new BoxCollider(70, 24, 0, new Vector2(-33, 0), xOwner.xTransform, 0, xOwner));
                        }
                    }

                    //COUNTER
                    if (xAnim.iID == 144 || xAnim.iID == 162)
                    {
                        //DOWN
                        if (ID == 0)
                        {
                            // The counter checks form a separate if chain, so they are tested even
                            // after an A, B or C branch matched. Their boxes are 20 by 40 or 48 by
                            // 20, offset 20 or 24 from the owner, and are added on the first hit
                            // only.
                            xAP.AddCollider(new BoxCollider(20, 40, 0, new Vector2(0, -20), xOwner.xTransform, 0, xOwner));
                        }
                    }
                    else if (xAnim.iID == 145 || xAnim.iID == 155 || xAnim.iID == 163)
                    {
                        //RIGHT
                        if (ID == 0)
                        {
                            xAP.AddCollider(new BoxCollider(48, 20, 0, new Vector2(24, 0), xOwner.xTransform, 0, xOwner));
                        }
                    }
                    else if (xAnim.iID == 146 || xAnim.iID == 164)
                    {
                        //UP
                        if (ID == 0)
                        {
                            xAP.AddCollider(new BoxCollider(20, 40, 0, new Vector2(0, 20), xOwner.xTransform, 0, xOwner));
                        }
                    }
                    else if (xAnim.iID == 147 || xAnim.iID == 157 || xAnim.iID == 165)
                    {
                        //LEFT
                        if (ID == 0)
                        {
                            xAP.AddCollider(new BoxCollider(48, 20, 0, new Vector2(-24, 0), xOwner.xTransform, 0, xOwner));
                        }
                    }

                    // iRemoveAPIn is set to 2 for these hits, against 12 for the wing swipe.
                    this.iRemoveAPIn = 2;

                    // The attack direction follows the owner's facing at the moment of the hit.
                    xAP.xStats.v2AttackDirectionOverride = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);

                    if (enKind == Action.Small_AttackA || enKind == Action.Small_AttackC)
                    {
                        // Base damage equals iATK, and the strength versus shields is 1.5, against
                        // 0.5 for the spear.
                        xAP.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                        xAP.xStats.fKnockBack = 20.0f;
                        xAP.xStats.fKnockBackOnPerfectGuard = 10.0f;
                        xAP.xStats.fStrengthVersusShields = 1.5f;
                        xAP.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
                        xAP.xStats.bKnockBackOwner = false;
                    }

                    // Registered last, after colliders and stats are in place.
                    xAP.RegisterCurrent();

                }

                else if (xIns.xEvent.afAlterableValues[0] == 12.0f)
                {
                    //Replicating Small Elmevo's ThrowSword
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Clients return here, so only roles other than Client prepare the throws.
                        return;
                    }

                    // xView stays null when the locked-on entity is not a PlayerEntity, and it is
                    // passed on as is.
                    PlayerView xView = null;
                    if (xPlayerLockedOnto is PlayerEntity)
                    {
                        xView = (xPlayerLockedOnto as PlayerEntity).Owner;
                    }
                    List<Vector2> lv2Targets = new List<Vector2>();
                    // Unit vector toward the player. The throw target is the last non-colliding
                    // point of a static ray cast from 10 to 600 units along it.
                    Vector2 normalized = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                    lv2Targets.Add(Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(xOwner.xTransform.v2Pos + normalized * 10.0f, xOwner.xTransform.v2Pos + normalized * 600.0f, 7.0f, 7, 1));
                    // One target is collected and turned into an array for Elmevo_PrepareThrows.
                    xBishopRuler.Elmevo_PrepareThrows(this, xView, lv2Targets.ToArray());
                }
                else if (xIns.xEvent.afAlterableValues[0] == 13.0f)
                {
                    // As in case 12, only roles other than Client run this call.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xBishopRuler.Elmevo_ThrowPreparedSwords();
                    }
                }

                else if (xIns.xEvent.afAlterableValues[0] == 14.0f)
                {
                    // Startup of the central laser: combat colliders off, untargetable, damage
                    // ineffective, action set with the counter at 0, then a shadow at alpha 0.45
                    // is added.
                    xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                    xOwner.xBaseStats.bUntargetable = true;
                    xOwner.xBaseStats.bDamageIneffective = true;
                    enCurrentAction = ElmevoAI.Action.Small_CentralLaserBlastStartup;
                    iCounter = 0;
                    StaticRenderComponent xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Temple/Marauder/Jump/Shadow"), xOwner.xTransform);
                    Program.game.xRenderMaster.RegisterShadowLayer(xShadow, 60);
                    xShadow.fAlpha = 0.45f;
                    // Case 15 stores another shadow under the same "Shadow" key, replacing this
                    // reference.
                    xVariables["Shadow"] = xShadow;
                }
                else if (xIns.xEvent.afAlterableValues[0] == 15.0f)
                {
                    // The effect sprite sits 37 up from the owner, and its v2Offset Y becomes 115
                    // - 37 = 78, so the v2Offset is (26,78).
                    float yOffsetEffect = -37.0f;
                    StaticRenderComponent effect = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/BigToSmall/Hehe"), new TransformComponent(xOwner.xTransform.v2Pos + new Vector2(0, yOffsetEffect)));
                    effect.v2Offset = new Vector2(26, 115 + yOffsetEffect);
                    effect.fVirtualHeight = 40.0f;
                    // The effect is handed to a FadeAwayInPixelExplosion watcher instead of being
                    // registered directly.
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeAwayInPixelExplosion(effect, 0, 3f, 0.95f, 5, 15, false), true);
                    // The owner switches to animation 162, one of the IDs that case 11 treats as a
                    // DOWN counter hitbox.
                    xOwner.xRenderComponent.SwitchAnimation(162, Animation.CancelOptions.IgnoreIfPlaying);
                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOwner.xRenderComponent, 12, 0), true);
                    // The owner is drawn 40 up from its transform.
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = -40.0f;

                    StaticRenderComponent xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Temple/Marauder/Jump/Shadow"), xOwner.xTransform);
                    Program.game.xRenderMaster.RegisterShadowLayer(xShadow, 60);
                    xShadow.fAlpha = 0.45f;
                    xVariables["Shadow"] = xShadow;


                    // State 2 with the counter reset, as in case 9 with slot 1 zero, but without
                    // touching collisions or targetability.
                    this.xVariables["State"] = 2;
                    this.iCounter = 0;

                    // The shockwave appears at the same point as the effect sprite.
                    Program.game._EntityMaster_AddWatcher(new Watchers.CreateVisualShockwave(xOwner.xTransform.v2Pos + new Vector2(0.0f, yOffsetEffect), 40), true);
                }
                //Handling the wings
                else if (xIns.xEvent.afAlterableValues[0] == 16.0f)
                {
                    // Wing overlay: keys 0 to 4 are unflipped poses and keys 10 to 14 their
                    // horizontally flipped twins. Adding or removing 10 swaps the side and keeps
                    // the pose, and case 18 relies on this pairing.
                    Dictionary<ushort, Animation> Anims = new Dictionary<ushort, Animation>();
                    // The center is (86,63)+(4,65) = (90,128), and the flipped keys use
                    // (71,63)+(-4,65) = (67,128). Keys 0 and 2 end with a Callback of 1, and their
                    // twins 10 and 12 with 11.
                    Anims[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Fly/Wings"), new Vector2(86, 63) + new Vector2(4, 65), 4, 3, 157, 124, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.Callback, 1.0f)) });
                    Anims[1] = new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Fly/Wings"), new Vector2(86, 63) + new Vector2(4, 65), 4, 11, 157, 124, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySFX, 4.0f)) });
                    Anims[2] = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Fly/Wings"), new Vector2(86, 63) + new Vector2(4, 65), 4, 13, 157, 124, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.Callback, 1.0f)), new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySFX, 12.0f)) });

                    // Sickle wings: the center is (87,63)+(4,65) = (91,128), and the flipped keys
                    // use (63,63)+(-4,65) = (59,128). Key 3 has no instructions, and key 4 raises
                    // ChangeFrame 8 at sequence 3.
                    Anims[3] = new Animation(3, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Wings"), new Vector2(87, 63) + new Vector2(4, 65), 4, 1, 150, 89, 0, 0, 6, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { });

                    Anims[4] = new Animation(4, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Wings"), new Vector2(87, 63) + new Vector2(4, 65), 4, 12, 150, 89, 0, 0, 6, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] 
                    {
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySFX, 2.0f)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.SequenceOnly, 3.0f), new AnimInsEvent(AnimInsEvent.EventType.ChangeFrame, 8.0f))
                    });

                    Anims[10] = new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Fly/Wings"), new Vector2(71, 63) + new Vector2(-4, 65), 4, 3, 157, 124, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.Callback, 11.0f)) });
                    Anims[10].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                    Anims[11] = new Animation(11, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Fly/Wings"), new Vector2(71, 63) + new Vector2(-4, 65), 4, 11, 157, 124, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySFX, 4.0f)) });
                    Anims[11].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                    Anims[12] = new Animation(12, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Fly/Wings"), new Vector2(71, 63) + new Vector2(-4, 65), 4, 13, 157, 124, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]
                    {
                         new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.Callback, 11.0f)),
                         new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySFX, 12.0f))
                    });
                    Anims[12].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;

                    Anims[13] = new Animation(13, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Wings"), new Vector2(63, 63) + new Vector2(-4, 65), 4, 1, 150, 89, 0, 0, 7, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { });
                    Anims[13].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;

                    Anims[14] = new Animation(14, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Wings"), new Vector2(63, 63) + new Vector2(-4, 65), 4, 12, 150, 89, 0, 0, 6, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]
                    {
                         new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySFX, 2.0f)),
                         new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.SequenceOnly, 3.0f), new AnimInsEvent(AnimInsEvent.EventType.ChangeFrame, 8.0f))
                    });
                    Anims[14].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;


                    Vector2 v2PosE = xOwner.xTransform.v2Pos;
                    // Starts on key 0. The SortedAnimated returned by AddEffect is the instance
                    // that gets the Goddess swap and is stored under "WingEffect".
                    SortedAnimated xAnimatedWing = Program.game._EffectMaster_AddEffect((SortedAnimated.CreateChameleon(v2PosE, 0, Anims)));
                    xAnimatedWing.xRenderComponent.Unregister();
                    xAnimatedWing.xRenderComponent = new GoddessRenderComponent(xAnimatedWing.xRenderComponent.AsAnimated());
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(xAnimatedWing.xRenderComponent);
                    (xAnimatedWing.xRenderComponent as GoddessRenderComponent).SetCurrentPalette((xOwner.xRenderComponent as GoddessRenderComponent).lcolCurrentPalette);
                    // Kept false here, unlike the burning sickle, which sets it true; cases 17 to
                    // 20 keep reading this instance from "WingEffect".
                    xAnimatedWing.bDestroyAtEnd = false;
                    xAnimatedWing.xRenderComponent.fVirtualHeight = -1;
                    // The render transform is the owner's, so the offsets set by case 17 are taken
                    // from the owner's position.
                    xAnimatedWing.xRenderComponent.xTransform = xOwner.xTransform;
                    xAnimatedWing.xRenderComponent.fScale = 1;
                    xVariables["WingEffect"] = xAnimatedWing;
                    // The flap counter is reset to a boxed int 0 whenever a new wing overlay is
                    // made.
                    xVariables["WingFlapCounter"] = 0;


                }
                //handling the wing offsets adjustment
                else if (xIns.xEvent.afAlterableValues[0] == 17.0f)
                {
                    // Slots 1 and 2 give the X and Y render offset, so 10 and -20 give (10,-20).
                    Vector2 v2Offset = new Vector2(xIns.xEvent.afAlterableValues[1], xIns.xEvent.afAlterableValues[2]);

                    SortedAnimated xWing = (SortedAnimated)xVariables["WingEffect"];
                    xWing.xRenderComponent.v2OffsetRenderPos = v2Offset;
                }
                //handling the wing switch
                else if(xIns.xEvent.afAlterableValues[0] == 18.0f)
                {
                    // Needs the "WingEffect" stored by case 16; the cast throws if that entry
                    // holds another type.
                    SortedAnimated xWing = (SortedAnimated)xVariables["WingEffect"];

                    // Restores full alpha, undoing case 19.
                    xWing.xRenderComponent.fAlpha = 1.0f;

                    if (xIns.xEvent.afAlterableValues[1] == 0.0f)
                    {
                        // iActiveAnimation % 10 recovers the pose: an active key of 12 gives 2.
                        // Slot 1 zero then picks key 2 (unflipped), and any other value picks key
                        // 12 (flipped). From keys 0 to 4 and 10 to 14, the result always lands
                        // back in those sets.
                        xWing.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(xWing.xRenderComponent.AsAnimated().iActiveAnimation % 10));
                    }
                    else
                    {
                        xWing.xRenderComponent.AsAnimated().SwitchAnimation((ushort)((xWing.xRenderComponent.AsAnimated().iActiveAnimation % 10) + 10));
                    }
                }
                else if (xIns.xEvent.afAlterableValues[0] == 19.0f)
                {
                    SortedAnimated xWing = (SortedAnimated)xVariables["WingEffect"];
                    // Hides the wing without removing it; case 18 sets alpha back to 1.
                    xWing.xRenderComponent.fAlpha = 0.0f;
                }
                else if (xIns.xEvent.afAlterableValues[0] == 20.0f)
                {
                    SortedAnimated xWing = (SortedAnimated)xVariables["WingEffect"];
                    // Switches straight to the key given in slot 1, which must be one of the keys
                    // case 16 created, then pulls the passed-tick counter back by one.
                    xWing.xRenderComponent.AsAnimated().SwitchAnimation((ushort)xIns.xEvent.afAlterableValues[1]);
                    xWing.xRenderComponent.AsAnimated().fPassedTicks--;
                }
                else if (xIns.xEvent.afAlterableValues[0] == 21.0f)
                {
                    // Burning sickle: slot 1 zero creates the fire overlay, slot 1 one moves it to
                    // its last pose, and other values do nothing.
                    if (xIns.xEvent.afAlterableValues[1] == 0.0f)
                    {
                        //create the burning sickel effect
                        Dictionary<ushort, Animation> v2Anims = new Dictionary<ushort, Animation>();
                        // Same keying as the wings: keys 0 to 2 are unflipped with center (0,32),
                        // and keys 10 to 12 are flipped with center (78,32), 78 being the value in
                        // the iFrameX slot. Keys 0, 1, 10 and 11 end with a Callback of 1 or 11.
                        v2Anims[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Fire/Fire"), new Vector2(0, 32), 4, 3, 78, 32, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.Callback, 1.0f)) });
                        v2Anims[1] = new Animation(1, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Fire/Fire"), new Vector2(0, 32), 4, 8, 78, 32, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] 
                        {
                             new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySFX, 4.0f)),
                             new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.Callback, 1.0f))
                        });
                        v2Anims[2] = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Fire/Fire"), new Vector2(0, 32), 4, 12, 78, 32, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] 
                        { 
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySFX, 9.0f)),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.FrameOnly, 12.0f), new AnimInsEvent(AnimInsEvent.EventType.PlaySFX, 10.0f))
                        });
                        v2Anims[10] = new Animation(10, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Fire/Fire"), new Vector2(78, 32), 4, 3, 78, 32, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.Callback, 11.0f)) });
                        v2Anims[10].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                        v2Anims[11] = new Animation(11, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Fire/Fire"), new Vector2(78, 32), 4, 8, 78, 32, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] 
                        {
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySFX, 4.0f)),
                            new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.Callback, 11.0f))
                        });
                        
                        v2Anims[11].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                        v2Anims[12] = new Animation(12, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Sickle/Fire/Fire"), new Vector2(78, 32), 4, 12, 78, 32, 0, 0, 15, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[] 
                        {
                             new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySFX, 9.0f)),
                             new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.FrameOnly, 12.0f), new AnimInsEvent(AnimInsEvent.EventType.PlaySFX, 10.0f))
                        });
                         v2Anims[12].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;

                        Vector2 v2PosE = xOwner.xTransform.v2Pos;
                       
                        SortedAnimated xAnimatedWing = Program.game._EffectMaster_AddEffect((SortedAnimated.CreateChameleon(v2PosE, 0, v2Anims)));
                        // Destroyed at the end, unlike the wing overlay.
                        xAnimatedWing.bDestroyAtEnd = true;
                        xAnimatedWing.xRenderComponent.fVirtualHeight = 1.0f;
                        xAnimatedWing.xRenderComponent.xTransform = xOwner.xTransform;
                        // Drawn at (-56,-100) from the owner; facing 3 switches to the flipped key
                        // 10 and mirrors X to 56.
                        xAnimatedWing.xRenderComponent.v2OffsetRenderPos = new Vector2(-56, -100);
                        if (xOwner.byAnimationDirection == 3)
                        {
                            xAnimatedWing.xRenderComponent.AsAnimated().SwitchAnimation(10);
                            xAnimatedWing.xRenderComponent.v2OffsetRenderPos.X = 56;
                        }

                        xVariables["BurningSickleEffect"] = xAnimatedWing;

                        // A red ghost image of the owner and a fire particle burst 30 above it
                        // accompany the overlay.
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.Red, 0.03f, 0.7f, 0.02f));
                        Program.game._EffectMaster_CreateParticleExplosion(xOwner.xTransform.v2Pos + new Vector2(0, -30), new List<SortedAnimated.SortedAnimatedEffects>() { SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FlamethrowerParticleMediumMoving_NonSpell, SortedAnimated.SortedAnimatedEffects._SpellEffects_Fire_FlamethrowerParticleSmallMoving_NonSpell }, 80, 0, 0f, 3f, 5f, 0.95f, 45, 8, RenderMaster.SubRenderLayer.Unregistered);
                    }
                    else if(xIns.xEvent.afAlterableValues[1] == 1.0f)
                    {
                        // Needs the "BurningSickleEffect" stored by slot 0; facing 1 picks key 2,
                        // and any other facing picks key 12.
                        SortedAnimated xSickleFire = (SortedAnimated)xVariables["BurningSickleEffect"];
                        if (xOwner.byAnimationDirection == 1)
                        {
                            xSickleFire.xRenderComponent.AsAnimated().SwitchAnimation(2);
                        }
                        else
                        {
                            xSickleFire.xRenderComponent.AsAnimated().SwitchAnimation(12);
                        }
                    }
                }

                //controlling the space overlays
                else if(xIns.xEvent.afAlterableValues[0] == 22.0f)
                {
                    // Space overlays: both entries must already be stored with these exact types,
                    // or the casts throw.
                    ReplacedTextureAnimatedRC xStencil = (ReplacedTextureAnimatedRC)xVariables["SwipeSpaceRC1"];
                    GoddessAdvancedRiftRC xRift = (GoddessAdvancedRiftRC)xVariables["SwipeSpaceRC2"];

                    if (xIns.xEvent.afAlterableValues[1] == 0.0f)
                    {
                        // Slot 1 zero only swaps the stencil's texture. Slot 1 one swaps it to a
                        // second stencil and adds a back wing, a back-wing stencil and a rift
                        // drawn from that stencil.
                        xStencil.txToUse = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/WingSwipe/FinishStencil");
                    }
                    else if(xIns.xEvent.afAlterableValues[1] == 1.0f)
                    {
                        xStencil.txToUse = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/WingSwipe/Finish2Stencil");

                        ReplacedTextureAnimatedRC xBackwing;
                        // The back wing is built from the owner's render component with a replaced
                        // texture, at virtual height -3, and stored as SwipeSpaceRC5.
                        xBackwing = new ReplacedTextureAnimatedRC(xOwner.xRenderComponent, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/WingSwipe/Finish2Backwing"));
                        Program.game.xRenderMaster.RegisterSortedRenderComponent(xBackwing);
                        xBackwing.fVirtualHeight = -3;

                        xVariables["SwipeSpaceRC5"] = xBackwing;


                        ReplacedTextureAnimatedRC xBackwingStencil = new ReplacedTextureAnimatedRC(xOwner.xRenderComponent, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/WingSwipe/Finish2BackwingStencil"));
                        // The back-wing stencil itself is not registered; only the rift built from
                        // it, at its position and with the Sky4 texture, is registered at virtual
                        // height -2.
                        GoddessAdvancedRiftRC xBackwingRift = new GoddessAdvancedRiftRC(xBackwingStencil.xTransform.v2Pos, xBackwingStencil, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Tessen/Sky4"));
                        xBackwingRift.fVirtualHeight = -2;

                        Program.game.xRenderMaster.RegisterSortedRenderComponent(xBackwingRift);

                        xVariables["SwipeSpaceRC3"] = xBackwingStencil;
                        xVariables["SwipeSpaceRC4"] = xBackwingRift;
                    }

                }
                else if(xIns.xEvent.afAlterableValues[0] == 23.0f)
                {
                    //cleaning up those two overlays

                    CleanUpSpaceOverlays();
                }

                else if(xIns.xEvent.afAlterableValues[0] == 24.0f)
                {
                    // Same zoom call, with the same arguments, as case 100.
                    Program.game.xRenderMaster.xCoolZoomControls.Enter(xOwner.xTransform.v2Pos, 30, 5, 50, 2, 0.3f, 0.1f);
                }
                else if(xIns.xEvent.afAlterableValues[0] == 25.0f)
                {
                    //La spear
                    Animation aniWings = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Elmevo/Big/Spear/WingBehind"),new Vector2(66, 152), 4, 2, 164, 172, 0, 0, 19, Animation.LoopSettings.Clamp);
                    // Wing remnant behind the spear: kept at the end of its animation, drawn at
                    // virtual height -3 with the owner's palette, and stored under "WingRemnant".
                    SortedAnimated pAnimation = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, aniWings);
                    pAnimation.bDestroyAtEnd = false;
                    Program.game._EffectMaster_AddEffect(pAnimation);
                    pAnimation.xRenderComponent.Unregister();
                    pAnimation.xRenderComponent = new GoddessRenderComponent(pAnimation.xRenderComponent.AsAnimated());
                    pAnimation.xRenderComponent.fVirtualHeight = -3;

                    Program.game.xRenderMaster.RegisterSortedRenderComponent(pAnimation.xRenderComponent);
                    (pAnimation.xRenderComponent as GoddessRenderComponent).SetCurrentPalette((xOwner.xRenderComponent as GoddessRenderComponent).lcolCurrentPalette);    
                        
                    xVariables["WingRemnant"] = pAnimation;

                }
                else if (xIns.xEvent.afAlterableValues[0] == 26.0f)
                {
                    //Flashing White Shader
                    if (xIns.xEvent.afAlterableValues[1] == 0.0f)
                    {
                        // Slot 1 zero clears the shader. Any other value enables FlashWhite with
                        // WhiteGrade equal to slot 1, so 0.5 gives a grade of 0.5.
                        xOwner.xRenderComponent.ClearEffect();
                    }
                    else
                    {
                        xOwner.xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 10);
                        xOwner.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = xIns.xEvent.afAlterableValues[1];
                    }
                }

                else if (xIns.xEvent.afAlterableValues[0] == 27.0f)
                {
                    // Cases 27 to 30 each play one named interface cue and change no other state.
                    CAS.SoundSystem.PlayInterfaceCue("Elmevo_DoubleLaser_Burst");
                }

                else if (xIns.xEvent.afAlterableValues[0] == 28.0f)
                {
                    CAS.SoundSystem.PlayInterfaceCue("Elmevo_BigBlast_Charge");
                }

                else if (xIns.xEvent.afAlterableValues[0] == 29.0f)
                {
                    CAS.SoundSystem.PlayInterfaceCue("Elmevo_BigBlast_Explosion");
                }

                else if (xIns.xEvent.afAlterableValues[0] == 30.0f)
                {
                    CAS.SoundSystem.PlayInterfaceCue("Elmevo_SpaceWingsEnd");
                }

                else if(xIns.xEvent.afAlterableValues[0] == 100.0f)
                {
                    // Zooms the same way as case 24, then sends instruction 102 to entry 3 of
                    // dbyxBagmen.
                    Program.game.xRenderMaster.xCoolZoomControls.Enter(xOwner.xTransform.v2Pos, 30, 5, 50, 2, 0.3f, 0.1f);
                    Program.game.xEntityMaster.dbyxBagmen[3].OnInstruction(102);
                }
            }
        }
        #endregion
    }
}
