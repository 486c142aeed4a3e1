/*
 * Animates a diver who dives out of sight at one spot from a list and surfaces at another, over
 * and over. Update runs a three-state loop driven by a counter that climbs from a negative wait to
 * zero. State 0 picks the next spot and starts the dive, state 1 moves the diver and sets the swim
 * time, and state 2 drifts him while hidden, shows snorkel glimpses, then surfaces him. Animation
 * keys of 10 and above are flipped copies, so the active key records his facing. OnAdd must run
 * before Update because it creates the random generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Watchers
{
    public class FunDiverInPortMonnaie : Watcher
    {
        // Variables
        public List<Vector2> lv2PossibleSpots;
        public SortedAnimated xDiver;
        public Vector2 v2DiveDir;
        public Vector2 v2DivedFrom;
        public Vector2 v2NextSpot = new Vector2(1.0f, 0.0f);
        /// <summary>
        /// Total frames of the current swim, kept positive so state 2 can turn the counter back
        /// into progress.
        /// </summary>
        public int iDiveTargetTime;

        public int iState;

        public int iCounter;
        public Random rand;

        // Methods
        public FunDiverInPortMonnaie(List<Vector2> lv2PossibleSpots)
        {
            this.lv2PossibleSpots = lv2PossibleSpots;

            Dictionary<ushort, Animation> xAnims = new Dictionary<ushort, Animation>();
            xAnims.Add(0, new Animation(0, 0,
                CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Port Town/Diver/Diving/Idle"),
                new Vector2(25, 29), 4, 12, 49, 46, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, false, null));
            // Dive clamps on its last frame and then switches to animation 2, which draws the null
            // texture, so the diver is invisible underwater.
            xAnims.Add(1, new Animation(1, 0,
                CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Port Town/Diver/Diving/Dive"),
                new Vector2(11, 29), 4, 26, 62, 46, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2)) }));
            xAnims.Add(2, new Animation(2, 0,
                RenderMaster.txNullTex,
                new Vector2(25, 29), 4, 12, 49, 46, 0, 0, 8, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, false, null));
            // Appear leads into idle 0, and its flipped copy 13 leads into flipped idle 10, so the
            // facing chosen on surfacing carries over to the next dive.
            xAnims.Add(3, new Animation(3, 0,
                CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Port Town/Diver/Diving/Appear"),
                new Vector2(25, 29), 4, 17, 49, 46, 0, 0, 17, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0)) }));
            xAnims.Add(4, new Animation(4, 0,
                CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Port Town/Diver/Diving/Snorkel"),
                new Vector2(10, 12), 4, 21, 20, 18, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2)) }));


            xAnims.Add(10, new Animation(0, 0,
                CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Port Town/Diver/Diving/Idle"),
                new Vector2(24, 29), 4, 12, 49, 46, 0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, true, false, null));
            xAnims[10].enSpriteEffect = SpriteEffects.FlipHorizontally;
            xAnims.Add(11, new Animation(1, 0,
                CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Port Town/Diver/Diving/Dive"),
                new Vector2(51, 29), 4, 26, 62, 46, 0, 0, 13, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2)) }));
            xAnims[11].enSpriteEffect = SpriteEffects.FlipHorizontally;
            xAnims.Add(13, new Animation(3, 0,
                CAS.RegionContent.Load<Texture2D>("Sprites/NPC/Port Town/Diver/Diving/Appear"),
                new Vector2(24, 29), 4, 17, 49, 46, 0, 0, 17, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 10)) }));
            xAnims[13].enSpriteEffect = SpriteEffects.FlipHorizontally;

            // The diver starts at the first listed spot, so the list needs at least one entry.
            xDiver = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(lv2PossibleSpots[0], 0, xAnims));
        }

        public override void OnAdd()
        {
            // A fixed seed makes the spots and waits repeat identically each time the watcher is
            // added.
            rand = new Random(100);
        }

        public override void Update()
        {
            iCounter++;

            // Decide New Position
            if (iState == 0)
            {
                if (iCounter >= 0)
                {
                    iState = 1;

                    Vector2 v2Old = v2NextSpot;
                    do
                    {
                        v2NextSpot = lv2PossibleSpots[rand.Next(lv2PossibleSpots.Count)];

                    } while (v2Old == v2NextSpot);

                    v2DivedFrom = xDiver.xTransform.v2Pos;
                    // Waits 102 to 141 frames before state 1 acts.
                    iCounter = -(rand.Next(40) + 102);
                    // Keys below 10 mean the unflipped facing. The dive origin is shifted 25 units
                    // right for the unflipped dive and left for the flipped one, and later starts
                    // the snorkel path.
                    if (xDiver.xRenderComponent.AsAnimated().iActiveAnimation < 10)
                    {
                        xDiver.xRenderComponent.AsAnimated().SwitchAnimation(1);
                        v2DivedFrom.X += 25;
                    }
                    else
                    {
                        xDiver.xRenderComponent.AsAnimated().SwitchAnimation(11);
                        v2DivedFrom.X -= 25;
                    }
                }
            }
            // Start Going Up, Getting The Diver To His Position
            else if (iState == 1)
            {
                if (iCounter >= 0)
                {
                    Vector2 v = Utility.Normalize(v2NextSpot - xDiver.xTransform.v2Pos);

                    xDiver.xTransform.SetBoth(xDiver.xTransform.v2Pos + (v * 30.0f));

                    v2DiveDir = v;

                    iState = 2;
                    // Swim time is 60 frames plus 1.25 per unit of remaining distance: 200 units
                    // left gives 60 + 250 = 310 frames.
                    iCounter = -(int)(60.0f + (Vector2.Distance(xDiver.xTransform.v2Pos, v2NextSpot) * 1.25f));
                    iDiveTargetTime = -iCounter;
                }
            }
            else if (iState == 2)
            {
                // Over 310 frames this drift covers only 77.5 units, so the glimpses and the final
                // snap place him along the route.
                xDiver.xTransform.v2Pos += (v2DiveDir * 0.25f);

                if (xDiver.xRenderComponent.AsAnimated().iActiveAnimation == 2)
                {
                    // With 310 frames, the glimpses come at 290 frames left (progress about 0.06)
                    // and at 150 left (about 0.52). Each places him on the line from the dive
                    // origin and plays the snorkel, which returns to hidden.
                    if (iCounter < -100 && -iCounter % 140 == 10)
                    {
                        xDiver.xTransform.v2Pos = Vector2.Lerp(v2DivedFrom, v2NextSpot, 1.0f - (-iCounter / (float)iDiveTargetTime));
                        xDiver.xRenderComponent.AsAnimated().SwitchAnimation(4);
                    }
                }

                if (iCounter >= 0)
                {
                    xDiver.xTransform.SetBoth(v2NextSpot);
                    
                    // Rightward swims surface with the unflipped appear and leftward ones with the
                    // flipped one.
                    if (v2DiveDir.X > 0)
                    {
                        xDiver.xRenderComponent.AsAnimated().SwitchAnimation(3);
                    }
                    else
                    {
                        xDiver.xRenderComponent.AsAnimated().SwitchAnimation(13);
                    }

                    iState = 0;
                    // Rests 140 to 299 frames before choosing the next dive.
                    iCounter = -(rand.Next(160) + 140);
                }
            }
        }
    }
}
