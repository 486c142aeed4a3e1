/*
 * Networked spell instance in which a flock of crows spirals out from a center point and then
 * keeps flying through random targets near that point, trailing damaging hit spheres. Init reads
 * the center, start angle, random seed and startup length from the spawn floats and passes the
 * center to SetOwner, which fixes the timing constants and queues every bird of the trail effect.
 * Each Update moves the head, records its position into the trail and runs a state machine: a
 * startup spiral, then FlyingFromTarget, RecalibratingAim and FlyingToTarget in a loop. Hit
 * spheres are created and moved only off the Client role, each placed at a delayed point of the
 * recorded trail. Clients pace their Update calls from tick reports the server sends, and a die
 * instruction fades the flock out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using SoG;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public class _EnemySpells_CrowSwarm_OBSOLETE : ISpellInstance
    {
        #region Enums

        /// <summary>
        /// Flight states used after startup, in the cycle FlyingFromTarget, RecalibratingAim,
        /// FlyingToTarget. OriginCircling is the default value held during the startup spiral,
        /// which Update handles before it looks at the state.
        /// </summary>
        public enum State
        {
            OriginCircling = 0,
            FlyingToTarget,
            FlyingFromTarget,
            RecalibratingAim
        }


        #endregion

        #region public properties

        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseEnvironment;


        public WorldActor xCenterActor;

        /// <summary>
        /// Point the swarm turns toward in RecalibratingAim and flies at in FlyingToTarget. It
        /// starts at the spawn center and is later re-rolled as v2Origin plus 50 times a random
        /// direction.
        /// </summary>
        public Vector2 v2Target;

        public float fCurDir = 0;

        public float fStartRotation = 0f;

        /// <summary>
        /// Counts ticks of straight flight. Hit spheres are added only after it passes
        /// iHurtBoxDelay, and startup seeds it at iHurtBoxDelay so spheres begin at once.
        /// </summary>
        public int iInAttackFlightCounter = 0;

		public State enState;

        /// <summary>
        /// Heading of the swarm's head; each Update adds it, scaled by fVelocity, to the position.
        /// </summary>
        public Vector2 v2Direction = Vector2.Zero;

        private float fMaximumAllowedLocalDistance = 5f;

        /// <summary>
        /// Speed per tick. SetOwner starts it at 1, startup raises it by .1, FlyingToTarget by .5,
        /// and RecalibratingAim clamps it to 2..fFastVelocity.
        /// </summary>
        public float fVelocity = 6f;
        public float fFastVelocity = 6f;

        public int iDestroyAt = 100;

        public int iCrossedTarget = -1;
        /// <summary>
        /// Ticks of the startup spiral; Init overwrites it from the fifth init float.
        /// </summary>
        public int iStartup = 60;

        public int iTailHurtboxes = 5;
        public int iTailHurtboxDelay = 6;

        #endregion

        #region private human utilities

        /// <summary>
        /// Set by SetToDie. It stops new hit spheres and new target rolls, so the swarm drifts away
        /// while its trail fades.
        /// </summary>
        public bool bToDie = false;
        public bool bRecalibrateAim = false;
        int iCounter = 0;

        Vector2 v2Origin = Vector2.Zero;

		/// <summary>
		/// SetOwner overwrites this with 40. It is the trail delay of the first hit sphere and the
		/// wait before spheres are added or removed.
		/// </summary>
		public int iHurtBoxDelay = 15;
        /// <summary>
        /// Ticks the swarm keeps flying past a target before it re-aims.
        /// </summary>
        public int iRubberBand = 40;
        /// <summary>
        /// Live hit spheres, each holding one SphereCollider; index 0 has the shortest trail delay.
        /// </summary>
        private List<AttackPhase> lxAttackPhases = new List<AttackPhase>();
        /// <summary>
        /// Spheres dropped from index 0 since the last reset. It is added to each index when
        /// spheres are placed, so the survivors keep their trail slots.
        /// </summary>
        int iRemovedPhases = 0;

        /// <summary>
        /// Ticks of trail behind the first hit sphere that carry the dense birds and the hit
        /// spheres.
        /// </summary>
        private int iTrailLengthOffensive = 60;
        public int iDelayBetweenPhases = 10;
        public float fAttackPhaseRadius = 16f;
        private int iAttackPhases = 1;

        /// <summary>
        /// Highest server tick reported, plus 40. A client runs Update while iExistTimer is below
        /// it, and the start value of 60 lets a client run before the first report arrives.
        /// </summary>
        private int iServerReportedTimer = 60;
        private Effect_CrowTrail xTrailEffect = new Effect_CrowTrail();

        /// <summary>
        /// Ticks this instance has run Update; the value is sent out every 30 ticks.
        /// </summary>
        private int iExistTimer = 0;

        /// <summary>
        /// Seeded from the init floats, so instances given the same floats pick the same target
        /// sequence. Visual jitter uses CAS.RandomInVisual instead and does not advance this
        /// generator.
        /// </summary>
        public Random localRand;

        #endregion 

        #region initialisation

        /// <summary>
        /// Expects at least five floats: center X, center Y, start angle in radians, random seed
        /// and startup ticks. fStartRotation must be set before SetOwner, which turns it into
        /// v2Direction.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            fStartRotation = p_afInitFloats[2];
            localRand = new Random((int)p_afInitFloats[3]);
            iStartup = (int)p_afInitFloats[4];
            Vector2 v2CenterTarget = new Vector2(p_afInitFloats[0], p_afInitFloats[1]);
			SetOwner(v2CenterTarget);
        }

        /// <summary>
        /// With the values set here, iDelayBetweenPhases = (int)(16 / 6) = 2 and iAttackPhases =
        /// (int)((60 + 20) * 6 / 16) = 30. The tail therefore holds up to 30 spheres, two trail
        /// ticks apart.
        /// </summary>
        public void SetOwner(Vector2 v2CenterTarget)
        {
            v2Origin = v2CenterTarget;
            v2Target = v2CenterTarget;
            fVelocity = 1f;
            fFastVelocity = 6f;
            iRubberBand = 40;
            iHurtBoxDelay = 40;
            iDelayBetweenPhases = (int)(fAttackPhaseRadius / fFastVelocity);
            iAttackPhases = (int)((this.iTrailLengthOffensive + 20) * fFastVelocity / fAttackPhaseRadius);

            v2Direction = Utility.RadiansToVector2(fStartRotation);

            // Hides the instance's own render component.
            xRenderComponent.fAlpha = 0f;

            // Each AddDelayedBird call queues one crow with an integer that grows along the list
            // and a position offset. The first crow has no offset; later ones get random offsets
            // from CAS.RandomInVisual.
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, 0, Vector2.Zero);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, 7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3);
            
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, 10, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, 13, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5);
            
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, 15, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, 17, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7);
            
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, 20, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, 20, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3);
            
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, 23, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, 23, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, 23, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, 26, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, 26, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3);


            // With iHurtBoxDelay at 40, these batches sit at 28, 32, 35 and 38, just below the
            // first hit sphere's delay of 40.
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, this.iHurtBoxDelay - 12, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, this.iHurtBoxDelay - 12, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, this.iHurtBoxDelay - 12, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5);


            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, this.iHurtBoxDelay - 8, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, this.iHurtBoxDelay - 8, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, this.iHurtBoxDelay - 8, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8);


            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, this.iHurtBoxDelay - 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2);
            
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, this.iHurtBoxDelay - 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4);
            
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, this.iHurtBoxDelay - 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 6);
            
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, this.iHurtBoxDelay - 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8);


            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, this.iHurtBoxDelay - 2, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4);
            
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, this.iHurtBoxDelay - 2, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5);
            
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, this.iHurtBoxDelay - 2, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, this.iHurtBoxDelay - 2, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 9);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, this.iHurtBoxDelay - 2, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10);

            int iAdd = 0;
            // Runs for iAdd = 40, 44, ..., 96, which is 15 passes of 11 birds each, 165 in all,
            // across the stretch of trail that carries hit spheres.
            for (iAdd = this.iHurtBoxDelay; iAdd < this.iHurtBoxDelay + this.iTrailLengthOffensive; iAdd += 4)
            {
                xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2);

                xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3);

                xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4);

                xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5);

                xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8);

                xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 9);

                xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10);

                xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 12);

                xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 14);

                xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 15);

                xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 15);
            }
            // The loop already ends at 100. The closing batches sit at 101 to 120 with shrinking
            // counts, and the last bird, at 120, has a zero offset.
            iAdd = this.iHurtBoxDelay + this.iTrailLengthOffensive;

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 1, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 12);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 3, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 1);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 6);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 5, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 4);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 7, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 10, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 10, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 10, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10);

            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 13, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 12);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 15, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 7);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 18, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3);
            xTrailEffect.AddDelayedBird(SortedAnimated.SortedAnimatedEffects.Crow, iAdd + 20, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 0);
            // Start is called only after every bird has been queued.
            xTrailEffect.Start();
        }

        #endregion

        #region updateadasdadasd

        /// <summary>
        /// Server ticks arrive through instruction 1 and are stored as the server tick plus 40. The
        /// first Update runs while the client is under that value; a second Update catches up when
        /// the client lags the server by more than 6 ticks. Example: a report of 90 stores 130. At
        /// iExistTimer 80, 90 &gt; 86, so there are two updates; at 100 there is one; at 130 there
        /// are none.
        /// </summary>
        public override void ClientUpdate()
        {
            if (iExistTimer < iServerReportedTimer)
            {
                this.Update();
            }

            if (iServerReportedTimer - 40 > iExistTimer + 6)
            {
                Update();
            }
        }

        public override void Update()
        {
            iExistTimer++;
            // Every 30th tick sends instruction 1 with the current tick, which feeds
            // iServerReportedTimer on the receiving side.
            if (iExistTimer % 30 == 0)
            {
                SendClientInstruction(1, iExistTimer);
            }

            // The position moves first and is then recorded into the trail. Sphere placement below
            // reads those recorded positions back by delay.
            xTransform.v2Pos += v2Direction * fVelocity;
            xTransform.v2ServerPos = xTransform.v2Pos;

            // Progress markers are written to the game's error-output string at stages of Update.
            Program.game.sErrorOutputAddon = "Staht! ";

            xTrailEffect.RegisterPositionAndAnimation(xTransform.v2Pos, 0);
            xTrailEffect.Update();

            // Startup spiral: the heading turns .2 rad per tick, about 31 ticks per full circle,
            // while speed climbs from 1 by .1 per tick and reaches 6 after 50 ticks. The early
            // return keeps sphere spawning and the state logic out of this stretch.
            if (iStartup > 0)
            {
                iCounter++;
                if (iCounter < 60 && fVelocity < fFastVelocity)
                {
                    fVelocity += .1f;
                }

                float fRad = Utility.Vector2ToRadiansReverse(v2Direction);
                float fMagix = .2f;
                fRad += fMagix;
                v2Direction = Utility.RadiansToVector2(fRad);
                
                iStartup--;

                // On the last startup tick the swarm goes straight to FlyingFromTarget with
                // iInAttackFlightCounter at iHurtBoxDelay. Spheres therefore start on the next
                // tick, and the swarm re-aims after iRubberBand ticks.
                if (iStartup == 0)
                {
                    iCounter = 0;
                    enState = _EnemySpells_CrowSwarm_OBSOLETE.State.FlyingFromTarget;
                    iInAttackFlightCounter = this.iHurtBoxDelay;
                }
                return;
            }

            if (enState == _EnemySpells_CrowSwarm_OBSOLETE.State.FlyingToTarget || enState == _EnemySpells_CrowSwarm_OBSOLETE.State.FlyingFromTarget)
            {
                Program.game.sErrorOutputAddon = "Attaka! ";
                iInAttackFlightCounter++;
                // Adds at most one sphere per tick, once flight time passes iHurtBoxDelay and
                // while fewer than iAttackPhases exist. The last test keeps the count no higher
                // than the ticks elapsed since then. Example: counter 41 adds the first sphere, 42
                // the second, and counter 70 adds the 30th.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client &&
                    bToDie == false && 

                        iInAttackFlightCounter > this.iHurtBoxDelay &&
                        lxAttackPhases.Count < this.iAttackPhases &&
                            iInAttackFlightCounter - this.iHurtBoxDelay >= lxAttackPhases.Count)
                {
                    AttackPhase xPhase = new AttackPhase(this);
                    // Radius is fAttackPhaseRadius (16) with offset (0, 8); the collider's own
                    // transform is moved along the trail below.
                    SphereCollider xCol = new SphereCollider(
                                    fAttackPhaseRadius,
                                    new Vector2(0, 8),
                                    new TransformComponent(Vector2.Zero),
                                    0f,
                                    this);
                    xCol.xAttackPhase = xPhase;
                    xCol.bIsLarge = false; 
                    xPhase.lxCurrentColliders.Add(xCol);

                    xPhase.xOwner = this;

                    // 5 base damage, no knockback, flat armor penetration and
                    // bDontTriggerPlayerInvincibility set; it targets the Players and Neutrals
                    // layers.
                    AttackStats xStats = new AttackStats();
                    xStats.fKnockBack = 0;
                    xStats.iBreakingPower = -1;
                    xStats.iBaseDamage = 5;
                    xStats.bDontTriggerPlayerInvincibility = true;
                    xStats.bFlatArmorPenetration = true;
                    xPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                    xPhase.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    xPhase.xStats = xStats;

                    // Registered on creation. It is unregistered when removed during recalibration
                    // or at a target crossing, and by SetToDie.
                    xPhase.RegisterCurrent();

                    lxAttackPhases.Add(xPhase);
                }
            }

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Sphere i sits at trail delay iHurtBoxDelay + (i + iRemovedPhases) *
                // iDelayBetweenPhases. Example: after 3 removals, the sphere now at index 0 keeps
                // delay 40 + 3 * 2 = 46, the slot it had at index 3.
                for (int i = 0; i < lxAttackPhases.Count; ++i)
                {
                    lxAttackPhases[i].lxCurrentColliders[0].xLocalTransform.v2Pos = xTrailEffect.GetRegisteredDelay(this.iHurtBoxDelay + (i + iRemovedPhases) * this.iDelayBetweenPhases);
                }
            }
            Program.game.sErrorOutputAddon = "Adastaff! ";

            // Accelerates by .5 per tick up to fFastVelocity. The arrival window is twice the
            // current speed, for example 12 units at speed 6, so a straight approach cannot step
            // over it.
            if (enState == _EnemySpells_CrowSwarm_OBSOLETE.State.FlyingToTarget)
            {
                if (fVelocity < fFastVelocity)
                {
                    fVelocity += .5f;
                }
                else 
                {
                    fVelocity = fFastVelocity;
                }

                if (Vector2.Distance(v2Target, xTransform.v2Pos) < fVelocity * 2f)
                {
                    enState = _EnemySpells_CrowSwarm_OBSOLETE.State.FlyingFromTarget;
                    iCounter = 0;
                }
            }
            else if (enState == _EnemySpells_CrowSwarm_OBSOLETE.State.FlyingFromTarget)
            {
                // Keeps flying past the target for iRubberBand ticks, then rolls a new target and
                // starts turning. A non-dying swarm leaves this state at count 41, so once bToDie
                // is set the count is still below the fade check (100) and destroy check (160) and
                // reaches both.
                iCounter++;
                if (iCounter > iRubberBand && bToDie == false)
                {
                    enState = _EnemySpells_CrowSwarm_OBSOLETE.State.RecalibratingAim;
                    // Resetting the counter makes the next straight flight wait iHurtBoxDelay
                    // ticks before spawning spheres again.
                    v2Target = v2Origin + 50 * Utility.RandomizeVector2Direction(localRand);
                    iCounter = 0;
                    iInAttackFlightCounter = 0;
                }

                if (bToDie == true)
                {
                    if (iCounter == iRubberBand + 60)
                    {
                        this.xTrailEffect.FadeOut();
                    }

                    if (iCounter == iRubberBand + 120)
                    {
                        this.xTrailEffect.Destroy();
                    }
                }
            }
            else if (enState == _EnemySpells_CrowSwarm_OBSOLETE.State.RecalibratingAim)
            {
                Program.game.sErrorOutputAddon = "Recalibrata! ";
                // Both angles are shifted into 0..2π so their plain difference can be compared
                // with the turn step.
                Vector2 v2NormDiff = ((v2Target - xTransform.v2Pos).SafeNormalized());
                float fAimRad = Utility.Vector2ToRadiansReverse(v2NormDiff);
                float fCurRad = Utility.Vector2ToRadiansReverse(v2Direction);

                float fAimPos = fAimRad; if (fAimPos < 0) { fAimPos += MathHelper.TwoPi; } 
                float fVirPos = fCurRad; if (fVirPos < 0) { fVirPos += MathHelper.TwoPi; } 

                iCounter++;
                // After iHurtBoxDelay ticks of turning, the tail shrinks from index 0 by about one
                // sphere per iDelayBetweenPhases ticks. Example with 30 spheres: at iCounter 41,
                // 30 - 0 - 1 = 29 < 30, so one is removed; at 42, 28 < 29, removed; at 43, 28 <
                // 28, kept; at 44, 27 < 28, removed.
                if (iCounter > iHurtBoxDelay && lxAttackPhases.Count > 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    int iCounterDelay = iCounter - iHurtBoxDelay;

                    if (this.iAttackPhases - (iCounterDelay / this.iDelayBetweenPhases) - 1 < lxAttackPhases.Count)
                    {
                        lxAttackPhases[0].UnregisterCurrent();
                        lxAttackPhases.RemoveAt(0);
                        this.iRemovedPhases++;
                    }
                }

                // Turn step in radians per tick. Past 120 ticks it grows by 1/300 per tick (at 180
                // it is .035 + .2 = .235), so it eventually exceeds any difference and the heading
                // snaps.
                float fMagix = .035f;
                if (iCounter > 120)
                {
                    fMagix += (iCounter - 120) / 300f;
                }
                bool bCrossedPosition = false;
                // This is the plain difference of the two 0..2π angles, not the shorter arc.
                // Within one step the heading snaps to the aim; otherwise it turns by +fMagix and
                // wraps above π by subtracting 2π.
                float fAngleRealDiff = MathHelper.Distance(fAimPos, fVirPos);
                if (fAngleRealDiff <= fMagix)
                {
                    bCrossedPosition = true;
                    fCurRad = fAimRad;
                }
                else
                {
                    fCurRad += fMagix;
                    if (fCurRad > MathHelper.Pi)
                    {
                        fCurRad -= MathHelper.TwoPi;
                    }
                }

                v2Direction = Utility.RadiansToVector2(fCurRad);


                // Slows by .1 while more than π/4 off aim and speeds up by .2 otherwise, then
                // clamps to 2..fFastVelocity.
                if (fAngleRealDiff > MathHelper.Pi / 4)
                {
                    fVelocity -= .1f;
                }
                else
                {
                    fVelocity += .2f;
                }
                if (fVelocity < 2)
                {
                    fVelocity = 2;
                }
                else if (fVelocity > fFastVelocity)
                {
                    fVelocity = fFastVelocity;
                }

                // On reaching the aim, the swarm heads exactly at the target, switches to
                // FlyingToTarget, drops every sphere and resets iRemovedPhases. The i-- re-reads
                // the index that each removal shifted.
                if (bCrossedPosition)
                {
                    v2Direction = v2NormDiff;
                    enState = SoG._EnemySpells_CrowSwarm_OBSOLETE.State.FlyingToTarget;
                    this.iRemovedPhases = 0;
                    for (int i = 0; i < lxAttackPhases.Count; ++i)
                    {
                        this.lxAttackPhases[i].UnregisterCurrent();
                        this.lxAttackPhases.RemoveAt(i--);
                    }
                }
            }
            Program.game.sErrorOutputAddon = "End! ";
        }

        /// <summary>
        /// Instruction 0 starts dying. Instruction 1 carries the sender's iExistTimer, stored plus
        /// 40 and only ever raised, so a late or repeated report cannot pull the timer back.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                SetToDie();
            }
            else if (byInstructionID == 1)
            {
                int iRealPosDelay = (int)afParams[0] + 40;
                if (iServerReportedTimer < iRealPosDelay)
                {
                    iServerReportedTimer = iRealPosDelay;
                }
            }
        }

        /// <summary>
        /// Forwards instruction 0 and unregisters every sphere while leaving them in
        /// lxAttackPhases. bToDie then blocks new spheres and the next target roll, and the
        /// FlyingFromTarget branch fades out and destroys the trail.
        /// </summary>
        public void SetToDie()
        {
            SendClientInstruction(0);
            bToDie = true;
            for (int i = 0; i < lxAttackPhases.Count; ++i)
            {
                this.lxAttackPhases[i].UnregisterCurrent();
            }
        }

        /// <summary>
        /// Left empty; the position moves inside Update.
        /// </summary>
        public override void UpdatePosition()
        {
        }
        #endregion

        #region collisionResolution

        /// <summary>
        /// Applies a move-speed debuff built from BuffFloat(4, .4f) to the struck stats. It then
        /// spawns a hit effect at the impact point, offset by a random direction from the visual
        /// generator, and forwards that effect to clients.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            xBaseStats.AddPercentageMoveSpeedDeBuff(new BaseStats.BuffFloat(4, .4f));

            Vector2 v2Sum = (xAtColData.v2PointOfImpact + Utility.RandomizeVector2Direction(CAS.RandomInVisual));
            SortedAnimated xAnim = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                v2Sum,
                SortedAnimated.SortedAnimatedEffects._HitEffect_BatChew));
            Program.game._EffectMaster_SendSortedAnimatedEffectToClient(xAnim);
        }

        /// <summary>
        /// Unregisters xAttackPhasePlayer when it is set, then xAttackPhaseEnvironment, and only
        /// then runs the base cleanup.
        /// </summary>
        public override void OnDestroy()
        {
            if (xAttackPhasePlayer != null)
            {
                xAttackPhasePlayer.UnregisterCurrent();
            }
            xAttackPhaseEnvironment.UnregisterCurrent();

            base.OnDestroy();
        }
        #endregion
    }
}
