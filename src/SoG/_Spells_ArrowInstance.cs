/*
 * Drives an arrow projectile. Update moves it by its speed each frame, leaves a fading shadow
 * every 40 units and ends it at 260 units. UpdatePosition pulls a receiving copy toward the server
 * position, and OnAttackHit decides whether the arrow pierces. OnDestroy spawns a break effect on
 * a miss, finishes the trail and sends instruction 0 with progress and hit flag, which
 * InstructionsFromServer applies. Charge 2 or more adds particles and piercing.
 */
using Microsoft.Xna.Framework;

namespace SoG {
    public class _Spells_ArrowInstance : ISpellInstance {
        public AttackPhase xAttackPhaseEnemy;

        public AttackPhase xAttackPhaseEnvironment;

        public Vector2 v2Direction = Vector2.Zero;

        public Effect_ArrowTrail xEffect;

        /// <summary>
        /// Gap to the server position beyond which the local copy catches up at 1.25 times its
        /// speed.
        /// </summary>
        private float fMaximumAllowedLocalDistance = 10f;

        public int iCharge;

        public float fVelocity = 3f;

        public int iExistTimer;

        /// <summary>
        /// Distance left until the next shadow; reset to 40 after each one.
        /// </summary>
        private float fDistanceToNextShadow = 40f;

        public float fDistanceTraveled;

        public int iHits;

        public override void Init(InMessage msg, params float[] p_afInitFloats) {
            // Float 0 is the speed, float 1 goes to the trail as a byte, and the optional float 2
            // is the charge, defaulting to 1.
            this.fVelocity = p_afInitFloats[0];
            if (p_afInitFloats.Length > 2) {
                this.iCharge = (int)p_afInitFloats[2];
            } else {
                this.iCharge = 1;
            }
            this.xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new Effect_ArrowTrail(this, (byte)p_afInitFloats[1], this.iCharge));
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams) {
            switch (byInstructionID) {
                // Matches what OnDestroy sends: afParams[0] is the trail progress, and afParams[1]
                // is 1 for a hit and 0 otherwise.
                case 0:
                    this.xEffect.SetProgress(afParams[0]);
                    this.xEffect.Finish();
                    if (afParams[1] == 1f) {
                        this.bDidHitMonster = true;
                    }
                    this.bToBeDestroyed = true;
                    this.OnDestroy();
                    break;
            }
        }

        private void CreateParticle() {
            // Next(2) gives 0 or 1, choosing the medium or the small particle with even odds.
            int num = CAS.RandomInVisual.Next(2);
            SortedAnimated.SortedAnimatedEffects type = SortedAnimated.SortedAnimatedEffects._SkillEffects_Bow_ChargedTrailParticleA_Small;
            if (num == 0) {
                type = SortedAnimated.SortedAnimatedEffects._SkillEffects_Bow_ChargedTrailParticleA_Medium;
            }
            // Spawns 10 units behind the arrow, raised 11 units on horizontal flight, then pushed
            // 0 to 9 units along the flight direction.
            Vector2 position = this.xTransform.v2Pos - this.v2Direction * 10f;
            if (this.v2Direction.X != 0f) {
                position += new Vector2(0f, -11f);
            }
            position += this.v2Direction * CAS.RandomInVisual.Next(10);
            Program.game._EffectMaster_AddEffect(new SortedAnimated(position, type, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
        }

        public override void ClientUpdate() {
            base.ClientUpdate();
            if (this.iCharge >= 2) {
                for (int i = 0; i < 2; i++) {
                    this.CreateParticle();
                }
            }
        }

        public override void Update() {
            this.xTransform.v2Pos += this.v2Direction * this.fVelocity;
            this.fDistanceTraveled += this.fVelocity;
            this.fDistanceToNextShadow -= this.fVelocity;
            if (this.fDistanceToNextShadow <= 0f) {
                // The shadow takes the arrow's render component at its current drawn position and
                // passes it to a fade-out effect.
                Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_GenericFadeOut(new SnatchRenderComponent(this.xRenderComponent, new TransformComponent(this.xTransform.v2Pos + this.xRenderComponent.v2OffsetRenderPos)), 0, 0.05f, 0.8f));
                this.fDistanceToNextShadow = 40f;
            }
            this.xTransform.v2ServerPos = this.xTransform.v2Pos;
            this.iExistTimer++;
            if (this.iCharge >= 2) {
                for (int i = 0; i < 2; i++) {
                    this.CreateParticle();
                }
            }
            // The trail starts fading 30 frames of travel before the range ends: at speed 3 that
            // is at 170 units.
            if (this.fDistanceTraveled >= 260f - 30f * this.fVelocity) {
                this.xEffect.Fade();
            }
            if (this.fDistanceTraveled >= 260f) {
                this.bToBeDestroyed = true;
                // Running out of range counts as a hit, so OnDestroy skips the break effect and
                // the combo drop.
                this.bDidHitMonster = true;
            }
        }

        public override void UpdatePosition() {
            // The direction is read from the animation's facing each time.
            this.v2Direction = Utility.AnimationDirectionToVector2(this.xRenderComponent.GetCurrentAnimation().byAnimationDirection);
            this.xEffect.SetProgress(Vector2.Distance(this.xTransform.v2Pos, this.xEffect.v2Start));
            // Corrects only when no smooth push is active, and moves along the facing, not toward
            // the server point. Example at speed 3: a gap up to 3.15 snaps, a gap under 10 moves
            // 3, and a larger gap moves 3.75.
            if (this.xTransform.v2ServerPos != this.xTransform.v2Pos && this.xTransform.v2SmoothPush == Vector2.Zero) {
                float num = Vector2.Distance(this.xTransform.v2ServerPos, this.xTransform.v2Pos);
                if (num <= this.fVelocity * 1.05f) {
                    this.xTransform.v2Pos = this.xTransform.v2ServerPos;
                } else if (num < this.fMaximumAllowedLocalDistance) {
                    this.xTransform.v2Pos += this.v2Direction * this.fVelocity;
                } else {
                    this.xTransform.v2Pos += this.v2Direction * this.fVelocity * 1.25f;
                }
            }
            this.xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) {
            if (xBaseStats != null) {
                this.iHits++;
                this.bDidHitMonster = true;
                if (xBaseStats.xOwner is Enemy) {
                    this.xAttackPhaseEnemy.lxHitEntities.Add(xBaseStats.xOwner);
                }
            }
            // Uncharged arrows, and any hit without stats, end on contact. A charged arrow
            // continues until more than two enemies are listed, so it stops on the third.
            if (this.iCharge < 2 || xBaseStats == null || this.xAttackPhaseEnemy.lxHitEntities.Count > 2) {
                this.bToBeDestroyed = true;
            }
        }

        public override void OnDestroy() {
            if (!this.bDidHitMonster) {
                byte byAnimationDirection = this.xRenderComponent.GetCurrentAnimation().byAnimationDirection;
                // The default has y 1 with a random x in [-0.5, 0.5). Directions 1, 2 and 3 use x
                // -1, y -1 and x 1, with the random part on the other axis. The result is
                // normalized and scaled by 3.
                Vector2 vector = new Vector2(-0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble(), 1f);
                if (byAnimationDirection == 1) {
                    vector = new Vector2(-1f, -0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble());
                } else if (byAnimationDirection == 2) {
                    vector = new Vector2(-0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble(), -1f);
                } else if (byAnimationDirection == 3) {
                    vector = new Vector2(1f, -0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble());
                }
                vector.Normalize();
                _Effect_MovingAnimated xBreakEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xTransform.v2Pos + new Vector2(0f, -10f), SortedAnimated.SortedAnimatedEffects._SkillEffects_Bow_ArrowBreak, vector * 3f, 10));
                xBreakEffect.iFadeBeforeEnd = 10;
                // On a non-client in EvergrindFields_South with x between 3000 and 4000, a miss
                // makes the ArcherGameBagman in slot 0 drop its combo if its game is active.
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client && Program.GetTheGame().xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindFields_South && this.xTransform.v2Pos.X > 3000f && this.xTransform.v2Pos.X < 4000f) {
                    Bagmen.ArcherGameBagman xBagman = Program.GetTheGame().xEntityMaster.dbyxBagmen[0] as Bagmen.ArcherGameBagman;
                    if (xBagman.bGameActive) {
                        xBagman.DropCombo();
                    }
                }
            }
            this.xEffect.SetProgress(Vector2.Distance(this.xTransform.v2Pos, this.xEffect.v2Start));
            this.xEffect.Finish();
            this.xAttackPhaseEnemy.UnregisterCurrent();
            this.xAttackPhaseEnvironment.UnregisterCurrent();
            base.OnDestroy();
            float num = 0f;
            if (this.bDidHitMonster) {
                num = 1f;
            }
            // Sends instruction 0 so receivers finish their copy with the same trail progress and
            // hit flag.
            this.SendClientInstruction(0, new float[] {
                (this.xEffect.xRenderComponent as RC_ArrowTrail).fProgress,
                num
            });
        }
    }
}
