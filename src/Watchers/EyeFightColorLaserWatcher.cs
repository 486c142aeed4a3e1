/*
 * Spawns one colored laser beam for the evil-eye boss fight: a damaging box collider plus up to
 * four layered sprite effects (beam head, stretched beam body, end impact and an optional ball at
 * the origin). OnAdd does all setup, creating the AttackPhase and collider and then each effect
 * from a fresh three-animation dictionary. Animation 0 chains into 1, which replays itself, and 2
 * is the closing animation. Update counts ticks, registers the collider on tick 4 and clears the
 * hit list every 20 ticks. TurnOff switches every effect to animation 2, unregisters the collider
 * and flags the watcher for destruction, so it relies on OnAdd having run first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;

namespace Watchers
{
    public class EyeFightColorLaserWatcher : Watcher
    {
        /// <summary>
        /// World position the beam starts from; the collider, every effect position and the ball
        /// offset are derived from it.
        /// </summary>
        public Vector2 v2Origin;

        /// <summary>
        /// Texture-name fragment appended to the laser, "Bot" and impact asset paths, so it must
        /// match an existing asset name.
        /// </summary>
        public string sColor;

        /// <summary>
        /// Beam head sprite at the origin, rotated for sideways beams.
        /// </summary>
        public SortedAnimated xMainEffect;

        /// <summary>
        /// One-pixel-tall beam body sprite whose Y scale stretches it to the beam length (143 or
        /// 312).
        /// </summary>
        public SortedAnimated xBotEffect;

        /// <summary>
        /// Only created when sBall is non-empty; TurnOff null-checks it for that reason.
        /// </summary>
        public SortedAnimated xBallEffect;

        /// <summary>
        /// Sprite placed near the far end of the beam.
        /// </summary>
        public SortedAnimated xImpactEffect;

        /// <summary>
        /// Holds the collider and damage stats; created in OnAdd and registered only from Update.
        /// </summary>
        public AttackPhase xAP;

        /// <summary>
        /// Number of Update calls so far; drives the registration delay and the hit-list reset
        /// period.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// Horizontal scale of the beam; widens the downward collider and, with a ball, the
        /// sprites. OnAdd overrides it to 0.65 for sideways beams.
        /// </summary>
        public float fXScale = 1;

        /// <summary>
        /// Empty means no ball effect and the normal colored graphics; non-empty adds the ball and
        /// switches to the "BigLaser" and "ImpactBig" assets.
        /// </summary>
        public string sBall = "";

        /// <summary>
        /// 2 fires toward positive Y, 1 toward positive X; any other value takes the negative-X
        /// branches, though sprites are only rotated for 3.
        /// </summary>
        public int iDirection = 2;



        /// <summary>
        /// Only stores the arguments; nothing is created until OnAdd runs.
        /// </summary>
        public EyeFightColorLaserWatcher(Vector2 v2Origin, string sColor, float fXScale=1, string sBall="", int iDirection=2)
        {
            this.iDirection = iDirection;
            this.v2Origin = v2Origin;
            this.sColor = sColor;
            this.fXScale = fXScale;
            this.sBall = sBall;
        }

        /// <summary>
        /// Builds the attack and all visuals in one pass. fXScale is final before it is first used,
        /// and v2Offset and fImpactBarScale are computed before the end point that depends on them.
        /// </summary>
        public override void OnAdd()
        {
            // The collider is not registered here; Update registers it on the fourth tick.
            xAP = new AttackPhase(this);

            // Players and neutrals are the layers this attack phase targets.
            xAP.lenLayers.Add(Collider.ColliderLayers.Players);
            xAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);

            if (iDirection != 2)
            {
                // Sideways beams always use 0.65 no matter what was passed, which only matters for
                // the big-graphics scaling further down.
                fXScale = 0.65f;
            }

            // Example: fXScale 1 gives 56, fXScale 1.5 gives 84; the cast truncates toward zero.
            int iCollWidth = (int)(56 * fXScale);

            BoxCollider bcNew;

            if (iDirection == 2)
            {
                // Centered on origin X (56 wide spans X-28 to X+28) and reaching 220 units toward
                // positive Y from origin Y.
                bcNew = new BoxCollider((int)(v2Origin.X - iCollWidth / 2), (int)(v2Origin.Y), iCollWidth, 220);
            }
            else if(iDirection == 1)
            {
                // Sideways beams use a fixed 28-unit thickness, so the width computed above is
                // discarded here.
                iCollWidth = 28;
                // Spans 600 units toward positive X; vertically Y-14+4, i.e. from Y-10 to Y+18.
                bcNew = new BoxCollider((int)(v2Origin.X), (int)v2Origin.Y - iCollWidth / 2 + 4, 600, iCollWidth);
            }
            else
            {
                iCollWidth = 28;
                // Mirror of the rightward box: it starts 600 units left of the origin and ends at
                // origin X.
                bcNew = new BoxCollider((int)v2Origin.X - 600, (int)v2Origin.Y - iCollWidth / 2 + 4, 600, iCollWidth);
            }

            // Added to the phase's current colliders so RegisterCurrent and UnregisterCurrent act
            // on it.
            xAP.lxCurrentColliders.Add(bcNew);

            bcNew.xAttackPhase = xAP;
            bcNew.bIsLarge = false;
            bcNew.bIsFlying = false;
            bcNew.ibitLayers = Utility.CreateIntMask(new int[] { 1 });

            // Both knockback and attack direction are forced to the beam's direction, so hits push
            // targets along the beam.
            xAP.xStats.v2KnockbackDirectionOverride = xAP.xStats.v2AttackDirectionOverride = Utility.AnimationDirectionToVector2(iDirection);
            xAP.xStats.iBreakingPower = 9;
            xAP.xStats.fKnockBack = 50;
            // Damage grows by 50 per difficulty step, e.g. setting 2 gives 150 + 100 = 250.
            xAP.xStats.iBaseDamage = (150 + CAS.DifficultySetting * 50);
            xAP.xStats.enAttackElement = AttackStats.Element.Neutral;
            xAP.xStats.enAttackType = AttackStats.Type.Physical;
            xAP.xStats.bIgnoreShield = true;
            // Update also clears the hit list every 20 ticks, which lets one target be hit again
            // while it stays in the beam.
            xAP.xStats.bRememberHitEntities = false;

            string sBigGfx = "";
            // The big beam texture is chosen by the ball option, not by a separate flag.
            if (sBall != "")
            {
                sBigGfx = "BigLaser";
            }

            // Reused variable: reassigned to a fresh dictionary before each effect, since each
            // effect is created from its own dictionary.
            Dictionary<ushort, Animation> xAnims5 = new Dictionary<ushort, Animation>();


            if (iDirection == 2)
            {
                // Animation 0 plays through once and then hands off to animation 1 at its end.
                xAnims5[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/" + sColor + sBigGfx),
                   new Vector2(30, 0),
                   4, 2, 61, 51, 0, 0, 5,
                   Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {
                   
                   new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                });

                // Animation 1 starts at frame 3 and restarts itself at its end, so the beam stays
                // in this state until TurnOff.
                xAnims5[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/" + sColor + sBigGfx),
                   new Vector2(30, 0),
                   4, 4, 61, 51, 0, 0, 5,
                   Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {

                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), 
                                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 3)),                   
                   new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                });

                // Animation 2 starts at frame 5 and has no chaining instruction; TurnOff switches
                // to it to end the beam.
                xAnims5[2] = new Animation(2, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/" + sColor + sBigGfx),
                  new Vector2(30, 0),
                  4, 10, 61, 51, 0, 0, 5,
                  Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {
                   new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 5))
                });
            }
            else
            {
                // Sideways variant of the same three-state chain, loaded from the Side folder with
                // its own origin and frame values.
                xAnims5[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser/" + sColor + sBigGfx),
                   new Vector2(23, 0),
                   4, 2, 46, 46, 0, 0, 10,
                   Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {
                   
                   new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                });

                xAnims5[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser/" + sColor + sBigGfx),
                   new Vector2(23, 0),
                   4, 4, 46, 46, 0, 0, 10,
                   Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {

                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), 
                                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 3)),                   
                   new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                });

                xAnims5[2] = new Animation(2, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser/" + sColor + sBigGfx),
                  new Vector2(23, 0),
                  4, 10, 46, 46, 0, 0, 10,
                  Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {
                   new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 5))
                });
            }

            // The chameleon effect is built from the dictionary and starts on animation 0.
            xMainEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Origin, 0, xAnims5));
            xMainEffect.xRenderComponent.fVirtualHeight = 130;
            // Reset to unit scale here; the big-graphics branch later rescales X.
            xMainEffect.xRenderComponent.v2Scale = new Vector2(1, 1);

            if (iDirection == 1)
            {
                // A quarter-turn counterclockwise so the downward-drawn art points along positive
                // X; the 2-unit nudge is applied together with it.
                xMainEffect.xRenderComponent.fRotation = (float)-Math.PI / 2;
                xMainEffect.xRenderComponent.xTransform.v2Pos.X -= 2;
            }
            else if (iDirection == 3)
            {
                // Opposite quarter-turn for the negative-X beam, with the nudge mirrored.
                xMainEffect.xRenderComponent.fRotation = (float)Math.PI / 2;
                xMainEffect.xRenderComponent.xTransform.v2Pos.X += 2;
            }

            xAnims5 = new Dictionary<ushort, Animation>();

            if (iDirection == 2)
            {
                // Body sprites always use the colored "Bot" texture, even when the big graphics
                // are active.
                xAnims5[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/" + sColor + "Bot"),
                new Vector2(30, 0),
                4, 2, 61, 1, 0, 0, 10,
                Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {
               
               new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                        new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                });

                xAnims5[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/" + sColor + "Bot"),
                   new Vector2(30, 0),
                   4, 4, 61, 1, 0, 0, 10,
                   Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {

                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), 
                                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 3)),                   
                   new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                });

                xAnims5[2] = new Animation(2, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/" + sColor + "Bot"),
                  new Vector2(30, 0),
                  4, 10, 61, 1, 0, 0, 10,
                  Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {
                   new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 5))
                });
            }
            else
            {
                xAnims5[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser/" + sColor + "Bot"),
                   new Vector2(23, 0),
                   4, 2, 46, 1, 0, 0, 10,
                   Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {
                   
                   new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                });

                xAnims5[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser/" + sColor + "Bot"),
                   new Vector2(23, 0),
                   4, 4, 46, 1, 0, 0, 10,
                   Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {

                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), 
                                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 3)),                   
                   new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                });

                xAnims5[2] = new Animation(2, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Side/Laser/" + sColor + "Bot"),
                  new Vector2(23, 0),
                  4, 10, 46, 1, 0, 0, 10,
                  Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {
                   new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 5))
                });
            }

            // Stretch factor for the body: 143 downward, 312 sideways, applied as the Y scale of a
            // sprite built from one-pixel-high frames.
            float fImpactBarScale = 143;
            if (iDirection != 2)
            {
                fImpactBarScale = 312;
            }

            // Body start point, 51 units along the beam when downward and 46 sideways, scaled by
            // the direction vector from the same utility used for knockback.
            Vector2 v2Offset = v2Origin + Utility.AnimationDirectionToVector2(iDirection) * ((iDirection == 2) ? 51 : 46);

            // The body sprite is placed at v2Offset rather than the origin, so it begins beyond
            // the head sprite.
            xBotEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Offset, 0, xAnims5));
            xBotEffect.xRenderComponent.fVirtualHeight = 100;
            xBotEffect.xRenderComponent.v2Scale = new Vector2(1, fImpactBarScale);

            if (iDirection == 1)
            {
                // Sideways bodies are drawn 40 higher in virtual height (140 instead of 100).
                xBotEffect.xRenderComponent.fVirtualHeight += 40;
                xBotEffect.xRenderComponent.fRotation = (float)-Math.PI / 2;
                xBotEffect.xRenderComponent.xTransform.v2Pos.X -= 2;
            }
            else if (iDirection == 3)
            {
                xBotEffect.xRenderComponent.fVirtualHeight += 40;
                xBotEffect.xRenderComponent.fRotation = (float)Math.PI / 2;
                xBotEffect.xRenderComponent.xTransform.v2Pos.X += 2;
            }

            // A fresh dictionary for the impact effect.
            xAnims5 = new Dictionary<ushort, Animation>();

            if (sBigGfx != "")
            {
                // Both beam sprites get the X scale only in big mode; sideways this is always
                // 0.65.
                xBotEffect.xRenderComponent.v2Scale = new Vector2(fXScale, fImpactBarScale);
                xMainEffect.xRenderComponent.v2Scale = new Vector2(fXScale, 1);
                // Big mode uses one shared ImpactBig texture with no color fragment.
                xAnims5[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/ImpactBig"),
                  new Vector2(45, 45),
                  4, 3, 91, 91, 0, 0, 10,
                  Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {

                       new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                                new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                    });

                xAnims5[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/ImpactBig"),
                   new Vector2(45, 45),
                   4, 5, 91, 91, 0, 0, 10,
                   Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {

                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), 
                                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 4)),                      
                   new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                    });

                xAnims5[2] = new Animation(2, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/ImpactBig"),
                  new Vector2(45, 45),
                  4, 8, 91, 91, 0, 0, 10,
                  Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {

                                 new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 6))
                    });
            }
            else
            {
                // Normal mode uses the colored impact texture; its frame chain has the same shape
                // as the big one (0 into 1, 1 looping from frame 4, 2 from frame 6).
                xAnims5[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/Impact" + sColor),
                   new Vector2(34, 34),
                   4, 3, 69, 69, 0, 0, 10,
                   Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {

                       new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                                new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                    });

                xAnims5[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/Impact" + sColor),
                   new Vector2(34, 34),
                   4, 5, 69, 69, 0, 0, 10,
                   Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {

                   new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), 
                                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 4)),                      
                   new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                    });

                xAnims5[2] = new Animation(2, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/Impact" + sColor),
                  new Vector2(34, 34),
                  4, 8, 69, 69, 0, 0, 10,
                  Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {

                                 new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 6))
                    });
            }

            Vector2 v2OffsetEnd;

            if (iDirection == 2)
            {
                // The impact sits 10 units short of the body's stretched length, e.g. 143 - 10 =
                // 133 units past v2Offset when downward.
                v2OffsetEnd = v2Offset + new Vector2(0, fImpactBarScale - 10);
            }
            else if (iDirection == 1)
            {
                // Sideways: 312 - 10 = 302 units toward positive X.
                v2OffsetEnd = v2Offset + new Vector2(fImpactBarScale - 10, 0);
            }
            else
            {
                // Same 302 distance mirrored toward negative X; every direction other than 1 and 2
                // lands here.
                v2OffsetEnd = v2Offset + new Vector2(-(fImpactBarScale - 10), 0);
            }

            // Impact is created last among the three always-present effects, after its position is
            // known.
            xImpactEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2OffsetEnd, 0, xAnims5));
            xImpactEffect.xRenderComponent.fVirtualHeight = 150;

            if (sBigGfx != "")
            {
                // A Vector2 built from one float scales both axes by fXScale.
                xImpactEffect.xRenderComponent.v2Scale = new Vector2(fXScale);
            }
            xImpactEffect.xRenderComponent.fAlpha = 1;
            if (iDirection == 1)
            {
                // The impact is rotated like the beam, but unlike the beam sprites it gets no
                // 2-unit shift.
                xImpactEffect.xRenderComponent.fRotation = (float)-Math.PI / 2;
            }
            else if (iDirection == 3)
            {
                xImpactEffect.xRenderComponent.fRotation = (float)Math.PI / 2;
            }

            // The ball exists only with a ball texture name, the same condition that selected the
            // big graphics above.
            if (sBall != "")
            {
                xAnims5 = new Dictionary<ushort, Animation>();

                // Same three-state chain as the other effects, using 67-unit frames centered at
                // 33,33.
                xAnims5[0] = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/" + sBall),
                  new Vector2(33, 33),
                  4, 3, 67, 67, 0, 0, 11,
                  Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {

                       new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                                new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                    });

                xAnims5[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/" + sBall),
                   new Vector2(33, 33),
                   4, 5, 67, 67, 0, 0, 11,
                   Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {

                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), 
                                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 4)),                      
                   new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                    });

                xAnims5[2] = new Animation(2, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/SmallEyes/Laser/" + sBall),
                  new Vector2(33, 33),
                  4, 11, 67, 67, 0, 0, 11,
                  Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] {

                                 new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                                            new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 6))
                    });

                // Ball sits 7 units below the origin on Y, with a very large virtual height so it
                // sorts above the beam layers.
                xBallEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Origin + new Vector2(0, 7), 0, xAnims5));
                xBallEffect.xRenderComponent.fVirtualHeight = 1100;
            }
        }

        /// <summary>
        /// Closing sequence; it dereferences the three main effects without null checks, so it must
        /// only be called after OnAdd.
        /// </summary>
        public void TurnOff()
        {
            // Animation 2 has no chaining instruction, so each effect plays its closing frames and
            // then stays clamped.
            xMainEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
            xBotEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
            xImpactEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);

            if (xBallEffect != null)
            {
                xBallEffect.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }

            if (xAP != null)
            {
                // Removes the collider so the beam stops dealing damage right away, even while the
                // closing animations still play.
                xAP.UnregisterCurrent();
            }

            // Only the watcher is flagged; the effects are left to finish their closing
            // animations.
            bToBeDestroyed = true;
        }

        /// <summary>
        /// Called once per tick while the watcher lives; it drives both the damage delay and repeat
        /// hits.
        /// </summary>
        public override void Update()
        {
            iCounter++;
            // Damage begins on the fourth update, giving a short window where the beam is visible
            // but harmless.
            if (iCounter == 4)
            {
                xAP.RegisterCurrent();
            }

            // Every 20 ticks (20, 40, 60...) the remembered targets are forgotten, so anyone still
            // in the beam can be hit again about every 20 ticks.
            if (iCounter % 20 == 0 && xAP != null)
            {
                xAP.lxHitEntities.Clear();
            }
        }
    }
}
