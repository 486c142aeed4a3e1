/*
 * Moves a spell along an orbit around a fixed centre. Each update turns the angle by the rotation
 * speed times the direction, changes the radius by the distance speed, and places the transform at
 * the centre plus the angle's direction vector times the radius. Init unpacks the orbit parameters
 * from seven floats. On the host, Update also registers the attack phases at set ticks, switches
 * the player attack on and off against a rectangle, and steers knockback. Scale grows in during
 * the first ticks and pulses out before iDestroyAt, and an optional shrink-and-sparkle sequence
 * starts when the spell closes on its centre. ClientUpdate runs extra updates to catch up with
 * network delay.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_OrbitFans : ISpellInstance
    {
        /// <summary>
        /// Multiplies fRotSpeed each tick to set which way the orbit turns.
        /// </summary>
        public int iRotDir = 1;
        public bool bDontDestroyOnHit = true;
        private float fMaximumAllowedLocalDistance = 5f;
        /// <summary>
        /// Values of -1 or less turn the radius clamp off.
        /// </summary>
        public float fMaximumAllowedDistance = -1f;
        /// <summary>
        /// An empty rectangle turns the area check in Update off.
        /// </summary>
        public Rectangle recOnlyActivateWithin = Rectangle.Empty;

        /// <summary>
        /// Lifetime in updates. The player attack is dropped 10 ticks before this point.
        /// </summary>
        public int iDestroyAt = 800;
        public AttackPhase xAttackPhasePlayer,
            xAttackPhaseEnvironment;
        public BoxCollider colCollider;
        public bool bHitStatic = true;
        public int iRegisterAttackPhaseAt = 20;

        public float fCurRot;
        public float fRotSpeed;

        public float fCurDistance;
        public float fDistanceSpeed;

        public bool bIncreasedTrailDuration = false;

        public int iTrailSpawnInterval = 2;

        /// <summary>
        /// State 1 decays the distance speed until tick 60, then sets it to fSpecialAttack4EndSpeed
        /// and returns to 0.
        /// </summary>
        public int iSpecialAttack4State = 0;
        public float fSpecialAttack4EndSpeed = 0f;

        public bool bIsSpecialFan = false;

        public TransformComponent xOrbitTransform;

        public int iExistTimer;

        public bool bReflectableOnPerfectGuard;
        public bool bHomeInOnReflect;

        public bool bDestroyIfTouchesOrbitTransform;
        /// <summary>
        /// 0 means the closing sequence has not started. Once it starts, the value counts up to 40,
        /// where the spell is destroyed.
        /// </summary>
        public int iDestroyCounter;

        public _EnemySpells_OrbitFans()
        {
            bAutoDestructInNetwork = false;
            bSendNetworkUpdates = false;
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Float order: rotation direction, angle, angular speed, radius, radial speed, then
            // the orbit centre's X and Y.
            this.iRotDir = (int)p_afInitFloats[0];
            this.fCurRot = p_afInitFloats[1];
            this.fRotSpeed = p_afInitFloats[2];
            this.fCurDistance = p_afInitFloats[3];
            this.fDistanceSpeed = p_afInitFloats[4];
            this.xOrbitTransform = new TransformComponent(new Vector2(p_afInitFloats[5], p_afInitFloats[6]));
            // Truncated: a delay of 10 frames gives 8, not 8.5.
            this.iDelayToCover = (int)(CAS.ClientDelayInFrames * 0.85f);
        }

        public int iDelayToCover;
        private bool bInDelayUpdate;
        /// <summary>
        /// While delay remains, the bInDelayUpdate guard lets the nested call skip this branch.
        /// Each client tick then runs Update twice and uses up one delay frame. With 8 frames, the
        /// first 8 ticks each advance the spell twice.
        /// </summary>
        public override void ClientUpdate()
        {
            if (this.iDelayToCover > 0 && !this.bInDelayUpdate)
            {
                this.bInDelayUpdate = true;
                this.iDelayToCover--;
                this.ClientUpdate();
                this.bInDelayUpdate = false;
            }

            Update();
        }

        private void CreateTrailFan()
        {
            // A fully transparent fan leaves no trail.
            if (this.xRenderComponent.fAlpha <= 0f)
                return;

            int iAnimationTime = 10;

            if (this.bIncreasedTrailDuration)
                iAnimationTime = 30;

            _Effect_MovingAnimated xTrailEffect =
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_Statue_FanTrail, Vector2.Zero, iAnimationTime, iAnimationTime, Vector2.Zero, RenderMaster.SubRenderLayer.Unregistered));
            xTrailEffect.xRenderComponent.fVirtualHeight -= 20f;
            // Sets the trail's animation ticks one behind this fan's and then updates it once, so
            // its frame lines up with the fan's current pose.
            xTrailEffect.xRenderComponent.AsAnimated().fPassedTicks = this.xRenderComponent.fPassedTicks - 1f;
            xTrailEffect.xRenderComponent.AsAnimated().Update();
            xTrailEffect.xRenderComponent.fAlpha = this.xRenderComponent.fAlpha;
            xTrailEffect.xRenderComponent.fScale = this.xRenderComponent.fScale;
        }

        public override void Update()
        {
            if (bDontDestroyOnHit && xAttackPhasePlayer != null)
                xAttackPhasePlayer.lxHitEntities.Clear();

            int iToUseTrailSpawn = iTrailSpawnInterval;

            // Low effects mode quadruples the interval, so the default of 2 becomes 8.
            if (Program.game.LowEffects)
                iToUseTrailSpawn *= 4;

            // Runs before iExistTimer is incremented, so a trail also spawns on the very first
            // update.
            if ((this.iExistTimer % iToUseTrailSpawn) == 0)
                CreateTrailFan();

            Vector2 v2Origin = xTransform.v2Pos;

            xTransform.v2ServerPos = xTransform.v2Pos;

            iExistTimer++;

            int iDifficulty = GameSessionData.iBaseDifficulty;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Registered only once, at tick 20, and only if it is not already active.
                if (iExistTimer == iRegisterAttackPhaseAt && !xAttackPhasePlayer.bRegistered)
                {
                    xAttackPhasePlayer.RegisterCurrent();
                }

                // From tick 15 the environment attack also collides with static environment.
                // Clearing bHitStatic keeps the layer from being added again.
                if (iExistTimer == 15 && bHitStatic)
                {
                    xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
                    bHitStatic = false;
                }
            }

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && this.recOnlyActivateWithin != Rectangle.Empty)
            {
                // Re-evaluated every tick, so the player attack switches on and off as the fan
                // enters and leaves the rectangle.
                if (xAttackPhasePlayer.bRegistered)
                {
                    if (!this.recOnlyActivateWithin.Contains((int)this.xTransform.v2Pos.X, (int)this.xTransform.v2Pos.Y))
                        xAttackPhasePlayer.UnregisterCurrent();
                }
                else
                {
                    if (this.recOnlyActivateWithin.Contains((int)this.xTransform.v2Pos.X, (int)this.xTransform.v2Pos.Y))
                        xAttackPhasePlayer.RegisterCurrent();
                }
            }

            // The radius freezes once the closing sequence has begun.
            if (!bDestroyIfTouchesOrbitTransform || iDestroyCounter == 0)
                this.fCurDistance += this.fDistanceSpeed;

            if (this.iSpecialAttack4State == 1)
            {
                // Decays by 5% per tick: a speed of 4 becomes 3.8, then 3.61.
                this.fDistanceSpeed *= 0.95f;

                if (this.iExistTimer >= 60)
                {
                    this.fDistanceSpeed = this.fSpecialAttack4EndSpeed;
                    this.iSpecialAttack4State = 0;
                    Program.game.xSoundSystem.PlayInterfaceCue("Priestess_FanSofterSwoosh");
                }
            }

            if (this.fMaximumAllowedDistance > -1 && this.fCurDistance > this.fMaximumAllowedDistance)
                this.fCurDistance = this.fMaximumAllowedDistance;

            this.fCurRot += this.fRotSpeed * iRotDir;
            if (this.colCollider != null)
            {
                // The collider turns a quarter turn ahead of the orbit angle and sits 10 units out
                // along it.
                colCollider.fRotation = fCurRot + MathHelper.PiOver2;
                colCollider.xLocalTransform.v2Pos = Utility.RadiansToVector2(this.fCurRot) * 10f;
            }

            Vector2 v2Result = this.xOrbitTransform.v2Pos + Utility.RadiansToVector2(this.fCurRot) * this.fCurDistance;
            this.xTransform.v2Pos = v2Result;
            this.xTransform.v2ServerPos = this.xTransform.v2Pos;

            if (this.fDistanceSpeed < 0)
            {
                this.xTransform.v2Pos = v2Result;
            }

            // Fires once the radius falls below speed + 4. For example, with speed -3 that means a
            // radius below 1.
            if (bDestroyIfTouchesOrbitTransform && this.fCurDistance < (fDistanceSpeed + 4) && iDestroyCounter == 0)
            {
                this.iDestroyCounter = 1;
                xAttackPhasePlayer.UnregisterCurrent();
            }

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && bIsSpecialFan)
                xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = Utility.Normalize(xOrbitTransform.v2Pos - xTransform.v2Pos);

            if (this.xTransform.v2Pos.Y < -50f)
                bToBeDestroyed = true;

            if (iDestroyCounter > 0)
            {
                iDestroyCounter++;

                if (iDestroyCounter == 20)
                {
                    xAttackPhasePlayer.UnregisterCurrent();
                }

                // Every even count spawns a blue particle that follows this transform at a random
                // offset of up to 15 units.
                if ((iDestroyCounter % 2) == 0)
                {
                    SortedAnimated xShatterEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BurningParticle_Blue, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xShatterEffect.xRenderComponent.xTransform = this.xTransform;
                    xShatterEffect.xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 15f;
                }

                // Shrinks from 1.0 toward 0.3: count 20 gives 0.65 and count 40 gives 0.3. The
                // schedule below runs later, so inside its windows it overrides this value.
                xRenderComponent.fScale = 0.3f + 0.7f * (1f - (iDestroyCounter / 40f));

                if (iDestroyCounter >= 40)
                    bToBeDestroyed = true;
            }

            if (iExistTimer == iDestroyAt - 10)
            {
                xAttackPhasePlayer.UnregisterCurrent();
            }

            // With iDestroyAt 800, ticks 770–789 grow the scale from 1.0 to 1.19, ticks 790–799
            // shrink it from 1.2 to 0.12, and ticks 1–14 grow it from about 0.54 to 1.0.
            if (iExistTimer >= (iDestroyAt - 10))
                xRenderComponent.fScale = 1.2f * (1f - ((iExistTimer - (float)(iDestroyAt - 10)) / 10f));
            else if (iExistTimer >= (iDestroyAt - 30))
                xRenderComponent.fScale = 1f + (((iExistTimer - (float)(iDestroyAt - 30)) / 20f) * 0.2f);
            else if (iExistTimer <= 14)
                xRenderComponent.fScale = iExistTimer / 14f * 0.5f + 0.5f;

            if (iExistTimer >= iDestroyAt)
                bToBeDestroyed = true;
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 matches the one OnAttackHit sends when the fan is destroyed on hit.
            if (byInstructionID == 0)
                bToBeDestroyed = true;
        }

        public override void UpdatePosition()
        {
            NetworkHelperInterface.NetworkRole enNetworkRole = Program.GetTheGame().xNetworkInfo.enCurrentRole;

            // Only clients apply pushes here; the host places the fan in Update.
            if (enNetworkRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
                bDidHitMonster = true;

            // Fans that survive hits only record bDidHitMonster. Other fans are destroyed, and
            // clients are told through instruction 0.
            if (!bDontDestroyOnHit)
            {
                bToBeDestroyed = true;
                SendClientInstruction(0);
            }
        }

        public override void OnDestroy()
        {
            // Unregisters the collider and both attack phases before the base cleanup runs.
            if (colCollider != null)
                Program.game.xCollisionMaster.UnregisterCollider(colCollider);

            xAttackPhasePlayer.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}
