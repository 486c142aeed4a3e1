/*
 * Runs a toy-train minigame: trains move in straight lines across a field, turn when they reach a
 * rail switch, and explode when they collide, leave the play area or run into a switch's center.
 * Update is the per-frame driver. It animates every switch, then for each train it counts down any
 * running turn, lets every switch steer it, moves it by speed times direction and culls it at the
 * bounds. Finally it destroys colliding trains and spawns debris effects. Trains and switches
 * share their position math through Train.iInTurn, the end-turn fields and the switch entry
 * points, which ManipulateTrain writes and Update applies when the countdown runs out.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace Bagmen {
	/// <summary>
	/// Holds the live trains and switches in two public lists; nothing here adds to them, so
	/// callers fill the lists and Update owns removal and Destroy calls for trains.
	/// </summary>
	public class ToyFactoryTrainStuffBagman : Bagman {
		
		/// <summary>
		/// Per-frame step, and the order matters: the turn countdown runs before switches inspect a
		/// train, so a train that finishes a turn this frame can be caught by another switch in the
		/// same frame. Movement then happens after any snapping, and crash detection runs last on
		/// the final positions.
		/// </summary>
		public override void Update()
        {

            // switch animations on physical switches
            for (int i = 0; i < lxSwitches.Count; i++) {
                // Only the render component is ticked here; switch state changes only through
                // SwitchRail.Switch.
                lxSwitches[i].xRenderComponent.Update();
            }

            // update existing trains
            for (int i = 0; i < lxTrains.Count; i++) {
                Train xTrain = lxTrains[i];

                // update turn time
                if (xTrain.iInTurn >= 0) {
                    // iInTurn is -1 when the train is not turning. A turn set to N by
                    // ManipulateTrain moves diagonally for N+1 updates before the snap: with
                    // fSpeed 2, N is 2 and the counts go 2, 1, 0, then -1.
                    xTrain.iInTurn--;
                    if(xTrain.iInTurn == -1) {
                        // Snapping to the stored end position removes the drift from the diagonal
                        // leg, whose length is only roughly the true distance between the two
                        // entry points.
                        xTrain.v2Direction = xTrain.v2EndTurnDirection;
                        xTrain.xTransform.v2Pos = xTrain.v2EndTurnPosition;
                        // Cardinal headings 0–3 map to the even animation keys 0, 2, 4 and 6; the
                        // odd keys are the diagonals used while turning.
                        xTrain.xRenderComponent.SwitchAnimation((ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(xTrain.v2Direction) * 2));
                    }
                }

                // manipulate train if on switch
                for (int j = 0; j < lxSwitches.Count; j++) {
                    // Every switch is offered every train; ManipulateTrain itself ignores trains
                    // already turning and trains not close enough to its entry points.
                    lxSwitches[j].ManipulateTrain(xTrain);
                }


                // update render component
                xTrain.xRenderComponent.Update();



                // move
                xTrain.xTransform.v2Pos += xTrain.fSpeed * xTrain.v2Direction;

                // destroy in case of out of bounds
                if (xTrain.v2Direction.Y == -1f && xTrain.xTransform.v2Pos.Y < 80f) {
                    // The bounds test compares exact direction components, so a train on a
                    // diagonal leg of a turn is never culled here.
                    xTrain.Destroy();
                    // Post-decrement keeps the index on the element that slid into slot i, so the
                    // next train is not skipped.
                    lxTrains.RemoveAt(i--);
                } else if (xTrain.v2Direction.Y == 1f && xTrain.xTransform.v2Pos.Y > 640f) {
                    xTrain.Destroy();
                    lxTrains.RemoveAt(i--);
                } else if (xTrain.v2Direction.X == -1f && xTrain.xTransform.v2Pos.X < 0f) {
                    xTrain.Destroy();
                    lxTrains.RemoveAt(i--);
                }
            }

            
            // check for trains crashes
            HashSet<Train> lxToDestroy = new HashSet<Train>();
            
            // Pairwise O(n²) check over the trains that survived the bounds culling; each pair is
            // tested once because j starts after i.
            for (int i = 0; i < lxTrains.Count; i++) {
                Train xTrain1 = lxTrains[i];

                // Trains flagged by a switch center hit skip the pair test themselves, but can
                // still be matched as the partner of an earlier train.
                if(xTrain1.bToBeDestroyed) {
                    lxToDestroy.Add(xTrain1);
                    continue;
                }

                // Any two trains whose positions are under 10 units apart both go into the set,
                // and the HashSet keeps a train that crashes with several others from being
                // destroyed twice.
                for (int j = i + 1; j < lxTrains.Count; j++) {
                    Train xTrain2 = lxTrains[j];
                    if (Vector2.Distance(xTrain1.xTransform.v2Pos, xTrain2.xTransform.v2Pos) < 10f) {
                        lxToDestroy.Add(xTrain1);
                        lxToDestroy.Add(xTrain2);
                    }
                }
            }

            // Removal and effects run after the scan so the list is not changed while it is being
            // iterated.
            foreach (Train xTrain in lxToDestroy) {
                lxTrains.Remove(xTrain);
                // The position is still read after Destroy to place the explosion and debris, so
                // Destroy must not reset the transform.
                xTrain.Destroy();
                
                // The returned effect is not used further; the explosion is spawned for both
                // engines and carts.
                SortedAnimated anim = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                    xTrain.xTransform.v2Pos,
                    SortedAnimated.SortedAnimatedEffects.ExplosionMeteorLike,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded
                ));

				// Each debris piece gets a random launch direction with x in [-1, 1) and y in
				// [-0.25, 1.75), so pieces mostly fly with a positive y component.
				System.Random cRandom = CAS.RandomInVisual;
                // Engines break into three pieces (body, chimney, wheel); every other graphic type
                // yields one cart body.
                if (xTrain.enGraphicType == Train.GraphicType.Engine01) {
                    SortedAnimated.SortedAnimatedEffects enType = SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_TrainEngineDeath_Body;
                    Vector2 v2Dir = new Vector2((float)(-1f + (float)cRandom.NextDouble() * 2), (float)(-0.25f + (float)cRandom.NextDouble() * 2));
                    // An exact zero vector cannot be normalized into a heading, so it falls back
                    // to +X before normalizing.
                    if (v2Dir == Vector2.Zero) {
                        v2Dir = new Vector2(1f, 0f);
                    }
                    v2Dir = v2Dir.SafeNormalized();
                    // m1 drives both lifetime and playback speed together. For m1 = 0.4 the
                    // lifetime is 60 + (int)10 = 70 and the time warp is 0.7 + 0.24 = 0.94, so
                    // longer-lived pieces also animate faster.
                    float m1 = (float)CAS.RandomInVisual.NextDouble();
                    // Launch speed is 0.5 plus up to 2 units times the unit direction, drawn from
                    // a separate random source.
                    SortedAnimated xSortedAnim = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        xTrain.xTransform.v2Pos, enType,
                        v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f),
                        60 + (int)(25 * m1), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered
                    ));
                    (xSortedAnim.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + m1 * 0.6f;

                    // The chimney repeats the body's random launch recipe with fresh draws.
                    enType = SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_TrainEngineDeath_Chimney;
                    v2Dir = new Vector2((float)(-1f + (float)cRandom.NextDouble() * 2), (float)(-0.25f + (float)cRandom.NextDouble() * 2));
                    if (v2Dir == Vector2.Zero) {
                        v2Dir = new Vector2(1f, 0f);
                    }
                    v2Dir = v2Dir.SafeNormalized();
                    m1 = (float)CAS.RandomInVisual.NextDouble();
                    xSortedAnim = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        xTrain.xTransform.v2Pos, enType,
                        v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f),
                        60 + (int)(25 * m1), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered
                    ));
                    (xSortedAnim.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + m1 * 0.6f;

                    // The wheel is the third engine piece and uses the same launch recipe.
                    enType = SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_TrainEngineDeath_Wheel;
                    v2Dir = new Vector2((float)(-1f + (float)cRandom.NextDouble() * 2), (float)(-0.25f + (float)cRandom.NextDouble() * 2));
                    if (v2Dir == Vector2.Zero) {
                        v2Dir = new Vector2(1f, 0f);
                    }
                    v2Dir = v2Dir.SafeNormalized();
                    m1 = (float)CAS.RandomInVisual.NextDouble();
                    xSortedAnim = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        xTrain.xTransform.v2Pos, enType,
                        v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f),
                        60 + (int)(25 * m1), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered
                    ));
                    (xSortedAnim.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + m1 * 0.6f;
				} else {
					SortedAnimated.SortedAnimatedEffects enType = SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_TrainCartDeath_BodyA;
					// Next(2) returns 0 or 1, so carts pick body sprite A or B with equal odds.
					int m0 = CAS.RandomInVisual.Next(2);
					if (m0 == 1) {
						enType = SortedAnimated.SortedAnimatedEffects._Unique_ToyFactory_TrainCartDeath_BodyB;
					}

                    // Carts launch their single body piece with the same direction, speed,
                    // lifetime and time-warp ranges as engine pieces.
                    Vector2 v2Dir = new Vector2((float)(-1f + (float)cRandom.NextDouble() * 2), (float)(-0.25f + (float)cRandom.NextDouble() * 2));
                    if (v2Dir == Vector2.Zero) {
                        v2Dir = new Vector2(1f, 0f);
                    }
                    v2Dir = v2Dir.SafeNormalized();
                    float m1 = (float)CAS.RandomInVisual.NextDouble();
                    SortedAnimated xSortedAnim = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        xTrain.xTransform.v2Pos, enType,
                        v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f),
                        60 + (int)(25 * m1), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered
                    ));
                    (xSortedAnim.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + m1 * 0.6f;
                }
            }
		}

        /// <summary>
        /// Trains in play; Update removes entries and calls Destroy on them, so a train dropped
        /// from this list any other way keeps its render, collider and sound registrations.
        /// </summary>
        public List<Train> lxTrains = new List<Train>();
        /// <summary>
        /// Switches in play; every train is tested against each one every frame.
        /// </summary>
        public List<SwitchRail> lxSwitches = new List<SwitchRail>();

        public class TrainPayload {
            public TrainPayload() {
            }
        }
		/// <summary>
		/// A moving train piece: transform, 8-way animated sprite, a damaging collider and, for
		/// engines, a looping sound. It also carries the turn state that ManipulateTrain writes and
		/// Update consumes.
		/// </summary>
		public class Train : IEntity {
            public TransformComponent xTransform;
            public AnimatedRenderComponent xRenderComponent;
            /// <summary>
            /// Expected to be a cardinal unit vector outside turns; the bounds culling and the
            /// switch heading match both depend on that.
            /// </summary>
            public Vector2 v2Direction;
            public float fSpeed;
            public AttackPhase xAttackPhase;

            public SoundSystem.CueWrapper xCue;
			public GraphicType enGraphicType;

            /// <summary>
            /// -1 means the train is not turning; 0 or more is the number of remaining diagonal
            /// frames.
            /// </summary>
            public int iInTurn = -1;
            /// <summary>
            /// Position and heading applied when the turn countdown hits -1.
            /// </summary>
            public Vector2 v2EndTurnPosition = Vector2.Zero;
            public Vector2 v2EndTurnDirection = Vector2.Zero;

            public enum GraphicType {
                Engine01,
                Cart01
            }

			/// <summary>
			/// LoadGraphics must run before SwitchAnimation because it creates xRenderComponent;
			/// the starting animation is the cardinal key for the given direction.
			/// </summary>
			public Train(Vector2 v2Position, Vector2 v2Direction, float fSpeed, GraphicType enType) {
				this.xTransform = new TransformComponent(v2Position);
                this.v2Direction = v2Direction;
                this.fSpeed = fSpeed;
				this.enGraphicType = enType;
				LoadGraphics(enType);
				xRenderComponent.SwitchAnimation((ushort)(Utility.ConvertV2DirectionToClosestAnimationDirection(v2Direction) * 2));

                xAttackPhase = new AttackPhase(this);
                // A radius-10 sphere collider follows the train's transform and belongs to the
                // attack phase, so the train hurts whatever it touches on the listed layers.
                SphereCollider xCollider = new SphereCollider(10f, Vector2.Zero, xTransform, 0f, this);
                xCollider.xAttackPhase = xAttackPhase;
                xAttackPhase.lxCurrentColliders.Add(xCollider);
                // The phase is registered before its layers and stats are filled in, and Destroy
                // undoes the registration with UnregisterCurrent.
                xAttackPhase.RegisterCurrent();
                xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                xAttackPhase.xStats.iBaseDamage = 50;
                xAttackPhase.xStats.fKnockBack = 25f;

				// Only engines get the looping sound, and none starts while the level is zoning.
				if(enType == GraphicType.Engine01 && !Program.game.xLevelMaster.xZoningHelper.IsZoning) {
					if(xCue != null) {
						xCue.Stop();
						xCue = null;
					}
					xCue = Program.game.xSoundSystem.PlayCue("TrainLoop", xTransform);
				}
			}
			/// <summary>
			/// Builds an 8-key animation set, keys 0–7 going clockwise from Up. The left-facing
			/// keys 5, 6 and 7 reuse the DownRight, Right and UpRight sheets flipped horizontally,
			/// so every heading needs only five sprite sheets.
			/// </summary>
			public void LoadGraphics(GraphicType enType) {
				ContentManager xContent = CAS.RegionContent;
				xRenderComponent = new AnimatedRenderComponent(this);
				xRenderComponent.xTransform = this.xTransform;

                // Engines load from the "Train" folder and carts from the "Cart" folder, each with
                // its own offsets and frame sizes.
                bool bFull = true;
                string sName = "Train";
                if (enType == GraphicType.Cart01) {
                    sName = "Cart";
                    bFull = false;
                }

                if (bFull) {
                    xRenderComponent.dixAnimations.Add(0, new Animation(
                       0, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/" + sName + "/Idle/Up"),
                       new Vector2(11f, 16f), 4, 4, 23, 30, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(1, new Animation(
                        1, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/" + sName + "/Idle/UpRight"),
                        new Vector2(13f, 15f), 4, 1, 23, 30, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(2, new Animation(
                       2, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/" + sName + "/Idle/Right"),
                       new Vector2(12f, 17f), 4, 4, 23, 30, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(3, new Animation(
                        3, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/" + sName + "/Idle/DownRight"),
                        new Vector2(10f, 16f), 4, 1, 23, 30, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(4, new Animation(
                       4, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/"  + sName + "/Idle/Down"),
                       new Vector2(11f, 16f), 4, 4, 23, 30, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(5, new Animation(
                        5, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/" + sName + "/Idle/DownRight"),
                        new Vector2(10f, 16f), 4, 1, 23, 30, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations[5].enSpriteEffect = SpriteEffects.FlipHorizontally;
                    xRenderComponent.dixAnimations.Add(6, new Animation(
                        6, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/" + sName + "/Idle/Right"),
                        new Vector2(10f, 17f), 4, 4, 23, 30, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations[6].enSpriteEffect = SpriteEffects.FlipHorizontally;
                    xRenderComponent.dixAnimations.Add(7, new Animation(
                        7, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/" + sName + "/Idle/UpRight"),
                        new Vector2(9f, 15f), 4, 1, 23, 30, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations[7].enSpriteEffect = SpriteEffects.FlipHorizontally;
                } else {
                    xRenderComponent.dixAnimations.Add(0, new Animation(
                       0, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/" + sName + "/Idle/Down"),
                       new Vector2(9f, 12f), 4, 4, 19, 23, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(1, new Animation(
                        1, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/" + sName + "/Idle/UpRight"),
                        new Vector2(10f, 12f), 4, 1, 19, 23, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(2, new Animation(
                       2, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/" + sName + "/Idle/Right"),
                       new Vector2(9f, 12f), 4, 4, 19, 23, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(3, new Animation(
                        3, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/" + sName + "/Idle/DownRight"),
                        new Vector2(10f, 12f), 4, 1, 19, 23, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(4, new Animation(
                       4, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/"  + sName + "/Idle/Down"),
                       new Vector2(9f, 12f), 4, 4, 19, 23, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(5, new Animation(
                        5, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/" + sName + "/Idle/DownRight"),
                        new Vector2(10f, 12f), 4, 1, 19, 23, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations[5].enSpriteEffect = SpriteEffects.FlipHorizontally;
                    xRenderComponent.dixAnimations.Add(6, new Animation(
                        6, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/" + sName + "/Idle/Right"),
                        new Vector2(9f, 12f), 4, 4, 19, 23, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations[6].enSpriteEffect = SpriteEffects.FlipHorizontally;
                    xRenderComponent.dixAnimations.Add(7, new Animation(
                        7, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/" + sName + "/Idle/UpRight"),
                        new Vector2(10f, 12f), 4, 1, 19, 23, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations[7].enSpriteEffect = SpriteEffects.FlipHorizontally;
                }

                // Registration happens after every key is added, so the renderer sees the full
                // animation set.
                Program.game.xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);
			}
            /// <summary>
            /// Undoes everything the constructor registered; Update calls it once for each train it
            /// removes.
            /// </summary>
            public void Destroy() {
                xRenderComponent.Unregister();
                xAttackPhase.UnregisterCurrent();
                if (xCue != null) {
                    xCue.Stop();
                    xCue = null;
                }
            }
        }
        /// <summary>
        /// A 14×14 rail switch tile facing one of four directions. A train entering at one point is
        /// steered out through the other, and the exit side depends on bSwitchedState.
        /// </summary>
        public class SwitchRail : IEntity{
            public Vector2 v2Position;
            public AnimatedRenderComponent xRenderComponent;

            /// <summary>
            /// When set, Switch does nothing and the switch keeps its current state.
            /// </summary>
            public bool bIsStatic;
            public bool bSwitchedState; // false is straight, true is curved
            public int iDirection; // 0 up, 1 right, 2 down, 3 left

            public SwitchRail(Vector2 v2Position, int iDirection) {
                this.v2Position = v2Position;
                this.iDirection = iDirection;
				LoadGraphics();
			}
            /// <summary>
            /// Plays the transition animation for the state change and flips the flag. Animation 1
            /// chains to 2 and animation 3 chains to 0, so 0 and 2 are the resting poses for the
            /// false and true states.
            /// </summary>
            public void Switch() {
                if (bIsStatic) {
                    return;
                }
                if (!bSwitchedState) {
                    xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                } else {
                    xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
                }
                bSwitchedState = !bSwitchedState;
            }
			public void LoadGraphics() {
				ContentManager xContent = CAS.RegionContent;
                xRenderComponent = new AnimatedRenderComponent(this);
                // The render transform is built from the stored position; it is a separate
                // component, so changing v2Position later does not move the sprite.
                xRenderComponent.xTransform = new TransformComponent(v2Position);

                // For direction 0 the false-state pose (0) and its transition (1) use one set of
                // sheet offsets, while the true-state pose (2) and its transition (3) use another;
                // the down and right branches follow the same pattern.
                if (iDirection == 0) { // up
                    xRenderComponent.dixAnimations.Add(0, new Animation(
                        0, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Up"),
                        new Vector2(0f, 0f), 4, 1, 15, 14, 60, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(1, new Animation(
                        1, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Up"),
                        new Vector2(0f, 0f), 4, 4, 15, 14, 60, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                        new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2f))
                       ));
                    xRenderComponent.dixAnimations.Add(2, new Animation(
                        2, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Up"),
                        new Vector2(0f, 0f), 4, 1, 15, 14, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(3, new Animation(
                        3, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Up"),
                        new Vector2(0f, 0f), 4, 4, 15, 14, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                        new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0f))
                       ));
                } else if (iDirection == 1) { // right
                    xRenderComponent.dixAnimations.Add(0, new Animation(
                        0, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Right"),
                        new Vector2(0f, 0f), 4, 1, 14, 14, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(1, new Animation(
                        1, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Right"),
                        new Vector2(0f, 0f), 4, 4, 14, 14, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2f))
                       ));
                    xRenderComponent.dixAnimations.Add(2, new Animation(
                        2, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Right"),
                        new Vector2(0f, 0f), 4, 1, 14, 14, 56, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(3, new Animation(
                        3, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Right"),
                        new Vector2(0f, 0f), 4, 4, 14, 14, 56, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0f))
                       ));
                } else if (iDirection == 2) { // down
                    xRenderComponent.dixAnimations.Add(0, new Animation(
                        0, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Down"),
                        new Vector2(0f, 0f), 4, 1, 15, 14, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(1, new Animation(
                        1, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Down"),
                        new Vector2(0f, 0f), 4, 4, 15, 14, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2f))
                       ));
                    xRenderComponent.dixAnimations.Add(2, new Animation(
                        2, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Down"),
                        new Vector2(0f, 0f), 4, 1, 15, 14, 60, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations.Add(3, new Animation(
                        3, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Down"),
                        new Vector2(0f, 0f), 4, 4, 15, 14, 60, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0f))
                       ));
                } else if (iDirection == 3) { // left
                    // Left reuses the Right sheet flipped horizontally, with the offsets swapped
                    // between the state pairs compared with the right-facing branch.
                    xRenderComponent.dixAnimations.Add(0, new Animation(
                        0, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Right"),
                        new Vector2(0f, 0f), 4, 1, 14, 14, 56, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations[0].enSpriteEffect = SpriteEffects.FlipHorizontally;
                    xRenderComponent.dixAnimations.Add(1, new Animation(
                        1, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Right"),
                        new Vector2(0f, 0f), 4, 4, 14, 14, 56, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 2f))
                       ));
                    xRenderComponent.dixAnimations[1].enSpriteEffect = SpriteEffects.FlipHorizontally;
                    xRenderComponent.dixAnimations.Add(2, new Animation(
                        2, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Right"),
                        new Vector2(0f, 0f), 4, 1, 14, 14, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true
                       ));
                    xRenderComponent.dixAnimations[2].enSpriteEffect = SpriteEffects.FlipHorizontally;
                    xRenderComponent.dixAnimations.Add(3, new Animation(
                        3, 0, xContent.Load<Texture2D>("Sprites/Monster/Winterland/Toy Machine/Rail/Right"),
                        new Vector2(0f, 0f), 4, 4, 14, 14, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd),
                            new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0f))
                       ));
                    xRenderComponent.dixAnimations[3].enSpriteEffect = SpriteEffects.FlipHorizontally;
                }

                // Starts in the false-state pose, which matches bSwitchedState's default of false.
                xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);

                Program.game.xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);
            }

            /// <summary>
            /// Where a train travelling in iDirection enters the tile: the edge midpoint it arrives
            /// from, for example bottom-middle (7, 14) for direction 0 and left-middle (0, 7) for
            /// direction 1.
            /// </summary>
            public Vector2 GetEntryPoint() {
                if (iDirection == 0) {
                    return v2Position + new Vector2(7f, 14f);
                } else if (iDirection == 1) {
                    return v2Position + new Vector2(0f, 7f);
                } else if (iDirection == 2) {
                    return v2Position + new Vector2(7f, 0f);
                } else {
                    return v2Position + new Vector2(14f, 7f);
                }
            }
            /// <summary>
            /// The other opening, which depends on state. For direction 0, false gives the right
            /// edge (14, 6) and true gives the left edge (0, 7), so both states lead out through a
            /// side and the flag picks which one.
            /// </summary>
            public Vector2 GetInverseEntryPoint() {
                if (iDirection == 0) {
                    if (!bSwitchedState) {
                        return v2Position + new Vector2(14f, 6f);
                    } else {
                        return v2Position + new Vector2(0f, 7f);
                    }
                } else if (iDirection == 1) {
                    if (!bSwitchedState) {
                        return v2Position + new Vector2(7f, 14f);
                    } else {
                        return v2Position + new Vector2(7f, 0f);
                    }
                } else if (iDirection == 2) {
                    if (!bSwitchedState) {
                        return v2Position + new Vector2(0f, 7f);
                    } else {
                        return v2Position + new Vector2(14f, 7f);
                    }
                } else {
                    if (!bSwitchedState) {
                        return v2Position + new Vector2(7f, 0f);
                    } else {
                        return v2Position + new Vector2(6f, 14f);
                    }
                }
            }

            /// <summary>
            /// Steers a train through the switch in either direction. A train heading iDirection
            /// near the entry point leaves through the inverse point, and a train heading
            /// iExtraDirection0 near the inverse point leaves through the entry point. It also
            /// flags trains that reach the tile center without turning.
            /// </summary>
            public void ManipulateTrain(Train xTrain) {
                // A train already turning is left alone, which stops a switch from restarting a
                // turn it just began.
                if(xTrain.iInTurn >= 0) {
                    return;
                }

                // iExtraDirection0 is the heading of a train that arrives through the inverse
                // point. For direction 0 with false, (0 - 1 + 4) % 4 = 3, meaning a leftward train
                // entering at the right edge (14, 6).
                int iExtraDirection0 = (iDirection + (!bSwitchedState ? -1 : 1));
                iExtraDirection0 = (iExtraDirection0 + 4) % 4;

                // Always 5, the diagonal length used to size the turn: (int)(5 / fSpeed) frames,
                // for example 2 at speed 2 or 0 when fSpeed is above 5.
                float m0 = new Vector2(4f, 3f).Length();

                
                if (Utility.ConvertV2DirectionToClosestAnimationDirection(xTrain.v2Direction) == this.iDirection) {
                    // Being within fSpeed counts as arriving, because the train moves fSpeed per
                    // frame and so cannot step past the point unseen.
                    if(Vector2.Distance(xTrain.xTransform.v2Pos, GetEntryPoint()) < xTrain.fSpeed) {
                        // For direction 0 with false, (0 + 1 + 4) % 4 = 1, so a train going up
                        // through the bottom turns to leave heading right.
                        int enNewDirection = (iDirection + (!bSwitchedState ? 1 : -1) + 4) % 4;

                        xTrain.xTransform.v2Pos = GetEntryPoint();
                        xTrain.iInTurn = (int)(m0 / xTrain.fSpeed);
                        xTrain.v2EndTurnDirection = Utility.AnimationDirectionToVector2(enNewDirection);
                        xTrain.v2EndTurnPosition = GetInverseEntryPoint();
                        // During the turn the train moves along the normalized sum of the old and
                        // new headings, a diagonal.
                        xTrain.v2Direction = Utility.Normalize(Utility.AnimationDirectionToVector2(this.iDirection) + Utility.AnimationDirectionToVector2(enNewDirection));
                        // This picks the odd diagonal key between the two headings. For direction
                        // 0 with false, (0 + 1 + 8) % 8 = 1, the UpRight key; +8 keeps the index
                        // non-negative for the -1 case.
                        xTrain.xRenderComponent.SwitchAnimation((ushort)((iDirection * 2 + (!bSwitchedState ? 1 : -1) + 8) % 8));
                    }
                } else if (Utility.ConvertV2DirectionToClosestAnimationDirection(xTrain.v2Direction) == iExtraDirection0) {
                    if (Vector2.Distance(xTrain.xTransform.v2Pos, GetInverseEntryPoint()) < xTrain.fSpeed) {
                        // Reverse traversal. For direction 0 with false, iExtraDirection0 is 3 and
                        // (3 - 1 + 4) % 4 = 2, so the leftward train turns down and leaves through
                        // the bottom entry point.
                        int enNewDirection = (iExtraDirection0 + (bSwitchedState ? 1 : -1) + 4) % 4;

                        xTrain.xTransform.v2Pos = GetInverseEntryPoint();
                        xTrain.iInTurn = (int)(m0 / xTrain.fSpeed);
                        xTrain.v2EndTurnDirection = Utility.AnimationDirectionToVector2(enNewDirection);
                        xTrain.v2EndTurnPosition = GetEntryPoint();
                        xTrain.v2Direction = Utility.Normalize(Utility.AnimationDirectionToVector2(iExtraDirection0) + Utility.AnimationDirectionToVector2(enNewDirection));
                        xTrain.xRenderComponent.SwitchAnimation((ushort)((iExtraDirection0 * 2 + (bSwitchedState ? 1 : -1) + 8) % 8));
                    }
                }

                // destroy if center position reached
                Vector2 v2Center = v2Position + new Vector2(7f, 7f);
                // A train that got this close to the center without starting a turn came in
                // through neither opening. It is only flagged here, and Update destroys it in the
                // crash pass; a train whose turn was just set is exempt because iInTurn is now at
                // least 0.
                if(xTrain.iInTurn < 0 && Vector2.Distance(xTrain.xTransform.v2Pos, v2Center) < xTrain.fSpeed + 1f) {
                    xTrain.bToBeDestroyed = true;
                }
            }
        }
	}
}
