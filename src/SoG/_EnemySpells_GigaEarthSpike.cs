/*
 * A boss spell that tracks a target, slams the ground twice, throws rocks and sends out radial
 * shockwaves, then leaves a blocking collider behind until it disappears. Init reads a packed
 * float array and adds the client delay to the frame counter. Update runs a state machine on
 * iState and iCounter, and every state change resets the counter to zero. Animation events reach
 * OnAnimationCallback, which registers the hitbox, sets state 1 or 4 and queues the instance on
 * the entity master's recall list. Recall spawns the rocks and then the shockwaves. The server
 * pins the locked position on clients through instruction 1.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_GigaEarthSpike : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        public Enemy xZhamla;
        public BoxCollider colMovement;
        public WorldActor xTarget;
        public int iCounter;
        public int iState;
        public int iShockwaveAmount;
        public UInt16 iShockwaveIDStart;
        /// <summary>
        /// Until iCounter reaches this frame, the spell follows its target. On exactly this frame
        /// the server sends the frozen position to clients.
        /// </summary>
        private int iLockTime = 80;
        /// <summary>
        /// Frame in state 0 on which the cast is triggered and animation 1 starts.
        /// </summary>
        private int iGoTime = 100;

        /// <summary>
        /// Rocks land inside this rectangle. Init copies it from the Zhamla enemy's home rectangle.
        /// </summary>
        public Rectangle recToSpawnRocksIn;
        /// <summary>
        /// Seeded from the first init float, so the same seed gives the same sequence of landing
        /// spots and fly times.
        /// </summary>
        public Random randRocks;
        /// <summary>
        /// Frame within state 10 on which the disappear sound and animation 2 start.
        /// </summary>
        public int iDisappear = 600;
        public int iRocksToSpawn = 3;


        /// <summary>
        /// Float layout: [0] rock seed, [1] rock count, [2] target type, [3] player number for type
        /// 0 or a frame offset for type 1, optional [4] disappear frame, and [5] and [6] shockwave
        /// ID start and count, which are read together whenever Length is above 5. A target type
        /// other than 0 or 1 leaves xTarget null and the counter at zero.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            this.randRocks = new Random((int)p_afInitFloats[0]);
            this.iRocksToSpawn = (int)p_afInitFloats[1];

            byte byTargetType = (byte)p_afInitFloats[2];
            if (byTargetType == 0)
            {
                byte byTarget = (byte)p_afInitFloats[3];
                PlayerView xView = Program.game._Player_GetPlayerViewByNumber(byTarget, true);
                if (xView != null)
                {
                    this.xTarget = xView.xEntity;
                }
                else
                {
                    // When no view exists for that player number, the spell falls back to a fresh
                    // WorldActor instead of null, so state 0 still takes the tracking branch.
                    this.xTarget = new WorldActor();
                }

                if (p_afInitFloats.Length > 4)
                {
                    this.iDisappear = (int)p_afInitFloats[4];
                }

                if (p_afInitFloats.Length > 5)
                {
                    this.iShockwaveIDStart = (UInt16)p_afInitFloats[5];
                    this.iShockwaveAmount = (int)p_afInitFloats[6];
                }
            }
            else if (byTargetType == 1)
            {
                this.xTarget = null;
                // Type 1 has no target and starts the counter negative. For example, [3] = 30 with
                // a client delay of 10 gives -30 + 10 = -20, so iGoTime (100) is reached after 120
                // Updates.
                this.iCounter = -(int)p_afInitFloats[3];

                if (p_afInitFloats.Length > 4)
                {
                    this.iDisappear = (int)p_afInitFloats[4];
                }

                if (p_afInitFloats.Length > 5)
                {
                    this.iShockwaveIDStart = (UInt16)p_afInitFloats[5];
                    this.iShockwaveAmount = (int)p_afInitFloats[6];
                }
            }

            this.xZhamla = CAS.GetNamedEntity(NPCCodex.NPCTypes.TaiMing_ZhamlaAdult) as Enemy;
            recToSpawnRocksIn = xZhamla.xBehaviour.recHomeRectangle;

            // Moves every state 0 deadline earlier by the client delay in frames.
            this.iCounter += CAS.ClientDelayInFrames;
        }

        public override void Recall()
        {
            List<Vector2> v2Did = new List<Vector2>();
            // The increase is written back to the field, so each Recall made while iState is 4 or
            // more adds two more rocks to the count.
            if (iState >= 4)
            {
                iRocksToSpawn += 2;
            }
            for (int i = 0; i < iRocksToSpawn; i++)
            {
                //Where to land
                Vector2 v2LandOn;
                bool bTooClose = false;
                int iIteration = 0;
                // Retries up to 100 times to find a spot at least 40 from every earlier landing
                // point. After the 100th try, the last candidate is kept even if it is too close.
                do
                {
                    iIteration++;
                    bTooClose = false;
                    v2LandOn = Utility.RandomizePositionInsideRectangle(recToSpawnRocksIn, randRocks);
                    float fMaxDis = 150;
                    // A candidate further than 150 from the spell is pulled back along the same
                    // direction to a random distance of 75 to 150. For example, a candidate 300
                    // away ends up somewhere between 75 and 150 away.
                    if (Vector2.Distance(v2LandOn, xTransform.v2Pos) > fMaxDis)
                    {
                        v2LandOn = this.xTransform.v2Pos + Utility.Normalize(v2LandOn - xTransform.v2Pos) * (fMaxDis / 2 + ((float)randRocks.NextDouble() * (fMaxDis / 2)));
                    }
                    foreach (Vector2 v2R in v2Did)
                    {
                        if (Vector2.Distance(v2R, v2LandOn) < 40)
                        {
                            bTooClose = true;
                        }
                    }
                } while (bTooClose && iIteration < 100);

                v2Did.Add(v2LandOn);
                Vector2 v2Direction = Utility.Normalize(v2LandOn - xTransform.v2Pos);

                float fHeight = 13;
                // The rock starts 13 units out along its direction, with Y squashed by 0.7. A
                // straight-down direction gives an offset of (0, 9.1).
                Vector2 v2Start = xTransform.v2Pos + v2Direction * fHeight * new Vector2(1, 0.7f);

                _EnemySpells_GenericObjectFlyingInArc flying = Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_Zhamla_GigaEarthSpike_FlyingRock,
                    this.xSpellOwner, v2Start) as _EnemySpells_GenericObjectFlyingInArc;

                // If there is no player attack phase, the rocks keep their own base damage.
                if (xAttackPhasePlayer != null)
                {
                    flying.xAttackPhasePlayer.xStats.iBaseDamage = this.xAttackPhasePlayer.xStats.iBaseDamage;
                }

                flying.v2Origin = flying.xTransform.v2Pos;
                flying.v2Target = v2LandOn;
                flying.fShadowScale = 1f;
                // Height comes from the shared visual random, giving 120 to 149, so the seed does
                // not reproduce it. Fly time comes from randRocks and gives 60 to 79 frames.
                flying.fMaxHeight = 120 + CAS.RandomInVisual.Next(30);
                flying.iFlyTime = 60 + this.randRocks.Next(20);


                // Copies the rock's first collider to the landing point and makes it 20% larger.
                // The copy is only used to draw the red warning indicator under the landing spot.
                SphereCollider xCloned = flying.xAttackPhasePlayer.lxCurrentColliders[0].Clone(new TransformComponent(v2LandOn)) as SphereCollider;
                xCloned.fRadius *= 1.2f;

                Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryHitboxWarningIndicatorEffectWatcher(xCloned, Color.Red, 8, 4, 0.4f, 8, 4, 0.15f, 8, RenderMaster.SubRenderLayer.ShadowLayer), true);
            }
            this.SpawnShockwaves();
        }

        /// <summary>
        /// Spreads iShockwaveAmount shockwaves evenly around a full circle, so 8 shockwaves are 45
        /// degrees apart. Each one gets a consecutive spell ID starting at iShockwaveIDStart. With
        /// an amount of zero the loop does not run.
        /// </summary>
        public void SpawnShockwaves()
        {
            UInt16 iCurrentID = this.iShockwaveIDStart;
            Vector2 v2Start = xTransform.v2Pos;
            float fRoundSliceRadians = (MathHelper.TwoPi) / iShockwaveAmount;

            for (int iI = 0; iI < iShockwaveAmount; iI++)
            {
                float fShockwaveSpeed = 3;
                float fThisRadians = fRoundSliceRadians * iI;
                Vector2 v2ThisShockDir = Utility.RadiansToVector2(fThisRadians);

                // The UInt16 cast wraps around, so a start ID of 65535 plus 1 gives ID 0.
                _EnemySpells_LinearShockwave xShockwave = Program.game._EntityMaster_AddSpellInstance((UInt16)(iCurrentID + iI), SpellCodex.SpellTypes._EnemySkill_Zhamla_GigaEarthSpike_LinearShockwave,
                    this.xSpellOwner, v2Start, false, fShockwaveSpeed, v2ThisShockDir.X, v2ThisShockDir.Y) as _EnemySpells_LinearShockwave;

                xShockwave.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xShockwave.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                xShockwave.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                xShockwave.xAttackPhasePlayer.xStats.bCanHitDynamicButDealsNoDamage = true;
                xShockwave.xAttackPhasePlayer.xStats.iBaseDamage = this.xAttackPhasePlayer.xStats.iBaseDamage;
                xShockwave.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                xShockwave.xAttackPhasePlayer.xStats.fKnockBack = 30;
                xShockwave.iDestroyAt = 300;
                xShockwave.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2ThisShockDir;
                xShockwave.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                xShockwave.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
                xShockwave.bRandomizeEffectStartFrame = true;
                xShockwave.v2Direction = v2ThisShockDir;
                xShockwave.fVelocity = fShockwaveSpeed;
                xShockwave.xAttackPhaseEnvironment.lxCurrentColliders[0].bCollideWithFlat = true;
                xShockwave.bSendNetworkUpdates = false;
            }
        }

        /// <summary>
        /// Clients run the same state machine as the server.
        /// </summary>
        public override void ClientUpdate()
        {
            this.Update();
        }

        /// <summary>
        /// The null guard means only the first call creates the collider. States 2 and 5 both call
        /// this method, so the second call does nothing.
        /// </summary>
        private void SpawnCollider()
        {
            if (this.colMovement != null)
            {
                return;
            }
            int iColWidth = 58;
            int iColHeight = 30;
            // A 58 by 30 box centred on X and shifted 4 up from a centred Y. A position of (100,
            // 200) gives a top-left corner of (71, 181). OnDestroy unregisters it.
            colMovement = new BoxCollider((int)xTransform.v2Pos.X - iColWidth / 2, (int)xTransform.v2Pos.Y - (iColHeight / 2) - 4, iColWidth, iColHeight);
            colMovement.ibitLayers = Utility.CreateIntMask(new int[] { 1, 3 });
            Program.game.xCollisionMaster.RegisterStaticCollider(colMovement);
        }
        
        /// <summary>
        /// The counter is incremented before any check, so the "== 4" tests fire on the fourth
        /// Update after a reset. States 1 to 2 and 4 to 5 remove the hitbox. States 2 to 3 and 5 to
        /// 10 add the collider. State 3 waits for the second animation event.
        /// </summary>
        public override void Update()
        {
            if (this.bToBeDestroyed)
            {
                return;
            }
            iCounter += 1;
            if (iState == 0)
            {
                if (xTarget != null)
                {
                    if (iCounter < iLockTime)
                    {
                        // Follows the target only before iLockTime, and after that the position
                        // stays frozen.
                        xTransform.v2Pos = xTarget.xTransform.v2Pos;
                    }
                    else if (iCounter == iLockTime && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        this.SendClientInstruction(1, this.xTransform.v2Pos.X, this.xTransform.v2Pos.Y);
                    }
                }

                if (iCounter == this.iGoTime)
                {
                    if (xZhamla != null)
                    {
                        (this.xZhamla.xBehaviour as Behaviours.ZhamlaFinalAI).GigaEarthSpikeCast();
                    }
                    // Animation 1 carries the events that OnAnimationCallback acts on.
                    xRenderComponent.SwitchAnimation(1);
                }

                //Release some dust
                if (iCounter%2 == 0)
                {
                    SortedAnimated s = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 
                        ((float)CAS.RandomInVisual.NextDouble()) * 15 * new Vector2(1,0.8f), SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke));
                    // Dust grows with the counter: 1.5 at frame 0, 1.875 at frame 50, 2.25 at
                    // iGoTime. It keeps growing for as long as state 0 lasts.
                    s.xRenderComponent.fScale = 1.5f + (0.75f * (iCounter / (float)iGoTime));
                    s.xRenderComponent.cColor = Color.SandyBrown;
                }

                // State 0 returns here. The other states fall through to the end of the method.
                return;
            }
            else if (iState == 1)
            {
                if (iCounter == 4)
                {
                    xAttackPhasePlayer.UnregisterCurrent();
                    this.iState = 2;
                    this.iCounter = 0;
                    return;
                }
            }
            else if (iState == 2)
            {
                if (this.iCounter == 8)
                {
                    this.SpawnCollider();
                    this.iState = 3;
                    this.iCounter = 0;
                    return;
                }
            }
            else if (iState == 4)
            {
                if (iCounter == 4)
                {
                    xAttackPhasePlayer.UnregisterCurrent();
                    this.iState = 5;
                    this.iCounter = 0;
                    return;
                }
            }
            else if (iState == 5)
            {
                if (this.iCounter == 8)
                {
                    this.SpawnCollider();
                    this.iState = 10;
                    this.iCounter = 0;
                    return;
                }
            }
            //Disappears
            else if (iState == 10)
            {
                // Fires once, when the counter equals iDisappear. The counter keeps rising
                // afterwards.
                if (this.iCounter == this.iDisappear)
                {
                    CAS.SoundSystem.PlayCue("Zhamla_EarthFistDisappear", this.xTransform);
                    this.xRenderComponent.SwitchAnimation(2);
                }
            }
        }

        /// <summary>
        /// Jumps to state 10 with the counter 8 frames short of iDisappear. With 600, the counter
        /// becomes 592 and the disappear cue plays 8 Updates later. The hitbox and collider are
        /// left as they are.
        /// </summary>
        public void DisappearImmediately()
        {
            if (iState != 10)
            {
                iState = 10;
            }
            iCounter = iDisappear - 8;
        }

        /// <summary>
        /// Event value 0 is the first slam and value 1 is the second. Each one shakes the camera,
        /// registers the hitbox, resets the counter and queues the instance for Recall.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                CAS.Camera.SetShake(35);
                xAttackPhasePlayer.RegisterCurrent();
                this.iState = 1;
                this.iCounter = 0;
                Program.game.xEntityMaster.lxToRecall.Add(this);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                //Shake camera harder if its the final one
                CAS.Camera.SetShake(45);
                // Clearing the hit list lets entities struck by the first slam be hit again by the
                // second.
                xAttackPhasePlayer.lxHitEntities.Clear();
                xAttackPhasePlayer.RegisterCurrent();
                this.iState = 4;
                this.iCounter = 0;
                Program.game.xEntityMaster.lxToRecall.Add(this);
            }

        }
        
        /// <summary>
        /// Instruction 1 sets the locked position and advances the counter past iLockTime by 80% of
        /// the client delay. A delay of 10 gives 88. A delay of 30 gives 104, which is capped to 99
        /// so the next Update still lands exactly on iGoTime and fires the cast.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 1)
            {
                this.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                this.iCounter = this.iLockTime + (int)(CAS.ClientDelayInFrames* 0.8f);
                if(iCounter >= this.iGoTime)
                {
                    this.iCounter = this.iGoTime - 1;
                }
            }
        }

        public override void UpdatePosition()
        {
            // Only the client role pushes the transform; every other role returns.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            this.xTransform.DoPush(1);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            // The base cleanup runs first. The movement collider exists only if state 2 or 5 was
            // reached.
            base.OnDestroy();
            if (this.colMovement != null)
            {
                Program.game.xCollisionMaster.UnregisterStaticCollider(this.colMovement);
            }
        }
    }
}
