/*
 * Runs one timed, animation-driven spell instance owned by a parent Enemy: a body that rises out
 * of the ground, blocks movement and hurts players. SetInfo must run first; it builds four box
 * colliders and a player attack phase, all on the parent's current collider layer or the players'
 * layer. Animation callbacks then step the object through its phases: a dirt burst with a recall
 * that spawns a ground explosion, activation of the blocking collider and attack phase, hitbox on
 * and off, and destruction. Each Update spawns dirt particles, mirrors the parent's chill and hit
 * tints, and starts the exit animation when its frame counter reaches iDespawnAt. OnDestroy undoes
 * the registrations SetInfo and the callbacks made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_GiantWormOstkrok : ISpellInstance
    {
        #region Variables

        //0 - initial dig into the ground animation
        //1 - head spawn
        public int iAttackNumber;
        /// <summary>
        /// Source of the damage value, collider layers and status effects; SetInfo assigns it and
        /// Update and OnDestroy read it without a null check, so SetInfo must be called before
        /// either runs.
        /// </summary>
        public Enemy xParentWorm;
        /// <summary>
        /// Frame count after which Update starts the exit animation; SetInfo replaces the default
        /// 60 with the existence time it is given.
        /// </summary>
        public int iDespawnAt = 60;
        /// <summary>
        /// Hitbox added to the parent's collision component, so hits on this body count against the
        /// parent; it is only active between animation events 2 and 3.
        /// </summary>
        public BoxCollider colHitBox;
        /// <summary>
        /// Cached damage number watcher, reused across hits until it is flagged for destruction.
        /// </summary>
        public Watchers.FakeCompositeDamageNumber xDamageNumbers;
        /// <summary>
        /// Heavy static collider that physically blocks movement; it is registered inactive in
        /// SetInfo and switched on by animation event 1.
        /// </summary>
        public BoxCollider colMovementCollider;
        /// <summary>
        /// Static collider on the IgnoreProvisoryEnemies layer, present from SetInfo until
        /// animation event 1 unregisters it.
        /// </summary>
        public BoxCollider colProvisoryCollider;
        /// <summary>
        /// Optional part linked to this object; it is destroyed both at animation event 3 and in
        /// OnDestroy, and each call checks for null first.
        /// </summary>
        public Enemy.EnemyPart xPartThatIsThis;
        /// <summary>
        /// Attack phase that damages players and the dynamic environment; it is registered at
        /// animation event 1 and unregistered at despawn and in OnDestroy.
        /// </summary>
        public AttackPhase xAttackPhasePlayer;
        /// <summary>
        /// Set and cleared only through the stasis methods; while true, Update and ClientUpdate
        /// return at once.
        /// </summary>
        public bool bOwnerInStasis;
        /// <summary>
        /// Frames this object has been updated; it drives particle cadence, hit list resets and the
        /// despawn check.
        /// </summary>
        int iCounter = 0;
        //For status changes
        bool bChillRecolorActive = false; 

        /// <summary>
        /// Number of extra catch-up updates a client still has to run, set once in SetInfo.
        /// </summary>
        int iClientDelay; 

        #endregion


        private int GetDebugVersion()
        {
            int iVersion = 1;

            return iVersion;
        }



        #region Instantiation

        /// <summary>
        /// Builds the colliders and attack phase around a horizontal offset of 19, mirrored to -19
        /// with animation 1 when byDirection is 3. All bodies are 80 by 21 at that offset and 5
        /// units up, while the player attack box is 82 by 23, one unit larger on each side, so it
        /// overlaps a little past the blocking body.
        /// </summary>
        public void SetInfo(Enemy xParentWorm, byte byDirection, int iExistTime)
        {
            this.iDespawnAt = iExistTime;
            this.xParentWorm = xParentWorm;

            int iMove = 19;
            if (byDirection == 3)
            {
                iMove = -1*19;
                xRenderComponent.SwitchAnimation(1);
            }
            // Zero mass, unlike the movement and provisory colliders, which are created with
            // 10000.
            colHitBox = new BoxCollider(80, 21, 0f, new Vector2(iMove, -5), xTransform, 0f, xParentWorm);
            xParentWorm.xCollisionComponent.AddHitboxCollider(colHitBox, Collider.ColliderLayers.Enemies);
            colHitBox.bIsActive = false;
            // The hitbox is added disabled and given the parent's current layer, so it only starts
            // taking hits once animation event 2 turns it on.
            colHitBox.ibitLayers = xParentWorm.xCollisionComponent.ibitCurrentColliderLayer;
            
            //For actual physical blocking of the enemy
            colMovementCollider = new BoxCollider(80, 21, 0f, new Vector2(iMove, -5), xTransform, 10000f, xParentWorm);
            Program.game.xCollisionMaster.RegisterStaticCollider(colMovementCollider);
            colMovementCollider.bIsActive = false;
            colMovementCollider.ibitLayers = xParentWorm.xCollisionComponent.ibitCurrentColliderLayer;

            //For squashing provisory fake bodies
            colProvisoryCollider = new BoxCollider(80, 21, 0f, new Vector2(iMove, -5), xTransform, 10000f, xParentWorm);
            colProvisoryCollider.ibitLayers = Utility.CreateIntMask((int)Collider.ColliderLayers.IgnoreProvisoryEnemies);
            Program.game.xCollisionMaster.RegisterStaticCollider(colProvisoryCollider);

            //Player attack phase (for hurting the player)
            xAttackPhasePlayer = new AttackPhase(this);
            BoxCollider colTemp = new BoxCollider(82, 23, 0f, new Vector2(iMove, -5), xTransform, 0f, xParentWorm);
            colTemp.xOwnerObject = this;
            colTemp.xAttackPhase = xAttackPhasePlayer;
            // The attack collider keeps the parent's layer and adds the Players flag so it can
            // overlap player bodies.
            colTemp.ibitLayers = Utility.AddIntFlag(xParentWorm.xCollisionComponent.ibitCurrentColliderLayer, (int)(Collider.ColliderLayers.Players));
            this.xAttackPhasePlayer.xStats.fKnockBack = 40f;
            // Damage is copied from the parent's attack stat now, so later changes to the parent's
            // iATK do not reach this attack.
            this.xAttackPhasePlayer.xStats.iBaseDamage = this.xParentWorm.xBaseStats.iATK;
            this.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            this.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            this.xAttackPhasePlayer.lxCurrentColliders.Add(colTemp);

            // Clients start behind the server, so they queue up to 10 catch-up frames; for example
            // a delay of 8 frames gives (int)(6.8) = 6, while 20 frames gives 17 and is capped at
            // 10.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                iClientDelay = Math.Min(10, (int)(CAS.ClientDelayInFrames * 0.85f));


        }



        /// <summary>
        /// Reached through the recall list filled by animation events 0 and 1; this override only
        /// does anything when iAttackNumber is 0.
        /// </summary>
        public override void Recall()
        {
            //Only the server can recall for now
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            if (iAttackNumber == 0)
            {
                // Spawns a ground explosion at this position and reshapes its first collider into
                // a radius 13 circle on the parent's layer plus Players.
                _EnemySpells_ArbitraryCircularExplosion xSpawnExp = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.GiantWormBossGroundExplosion, this, xTransform.v2Pos);
                (xSpawnExp.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 13f;
                xSpawnExp.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.AddIntFlag(xParentWorm.xCollisionComponent.ibitCurrentColliderLayer, (int)( Collider.ColliderLayers.Players));
                xSpawnExp.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                // The explosion reuses this object's player damage but knocks back harder, 50
                // against 40, and does not push its owner.
                xSpawnExp.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                xSpawnExp.xAttackPhasePlayer.xStats.iBaseDamage = this.xAttackPhasePlayer.xStats.iBaseDamage;
                xSpawnExp.xAttackPhasePlayer.xStats.fKnockBack = 50f;
            }
        }

        #endregion Instantiation
        #region Stasis

        /// <summary>
        /// The guard keeps repeated calls from pausing sound cues twice; a time warp of zero
        /// freezes both the persistent and the animation clock.
        /// </summary>
        public void OwnerEntersStasis()
        {
            if (bOwnerInStasis) //Guard
                return;

            Program.game.xSoundSystem.PauseCuesOfEntity(this);

            this.bOwnerInStasis = true;
            xRenderComponent.fPersistentTimeWarp = 0f;
            xRenderComponent.fAnimationTimeWarp = 0f;
        }

        /// <summary>
        /// Restores both warps to 1, which also drops any chill slowdown until the next Update
        /// applies 0.8 again.
        /// </summary>
        public void OwnerExitsStasis()
        {
            if (!bOwnerInStasis) //Guard
                return;

            Program.game.xSoundSystem.ResumeCuesOfEntity(this);

            this.bOwnerInStasis = false;
            xRenderComponent.fPersistentTimeWarp = 1f;
            xRenderComponent.fAnimationTimeWarp = 1f;
        }

        #endregion Stasis

        #region Upwelling and Downwelling

        
        /// <summary>
        /// The first alterable value of the animation event chooses the phase: 0 bursts dirt and
        /// queues a recall, 1 makes the body solid and dangerous, 2 and 3 turn the hitbox on and
        /// off, and 4 ends the object.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                this.iAttackNumber = 0;
                Program.game.xEntityMaster.lxToRecall.Add(this);
                // Thirty particles land within 20 units of the position, move at a random 1 to
                // just under 4 times their direction vector, and live 35 to 59 frames, since
                // NextDouble stays below 1.
                for (int i = 0; i < 30; i++)
                {
                    SortedAnimated.SortedAnimatedEffects xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                    switch (CAS.RandomInVisual.Next(3))
                    {
                        case 0: xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid; break;
                        case 1: xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade; break;
                        case 2: xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Big; break;
                    }

                    Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();
                    Vector2 v2Pos = this.xTransform.v2Pos + v2Dir * 20f;
                    float fTimeRnd = (float)CAS.RandomInVisual.NextDouble();
                    SortedAnimated xAnim = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, xEffect, v2Dir * (1 + (float)Program.GetTheGame().randomInVisual.NextDouble() * 3), (int)(35 + 25 * fTimeRnd), 10, 0.93f, RenderMaster.SubRenderLayer.Unregistered));
                    // Adding this object's virtual height makes the particles start at the same
                    // height as the body.
                    xAnim.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                    (xAnim.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fTimeRnd * 0.6f;
                }

            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                this.iAttackNumber = 1;
                Program.game.xEntityMaster.lxToRecall.Add(this);
                // Ordering matters here: the blocking collider turns on in the same step that the
                // provisory collider goes away, so there is no frame with neither present.
                colMovementCollider.bIsActive = true;
                Program.game.xCollisionMaster.UnregisterCollider(colProvisoryCollider);
                this.xAttackPhasePlayer.RegisterCurrent();

            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                colHitBox.bIsActive = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                if (xPartThatIsThis != null)
                {
                    // Ends the linked part as the hitbox turns off, so both stop taking damage
                    // together.
                    xPartThatIsThis.Destroy();
                }
                colHitBox.bIsActive = false;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                // Once this flag is set, Update returns early every frame and no further particles
                // or tint changes happen.
                this.bToBeDestroyed = true;
            }
        }

        #endregion Upwelling and Downwelling

        #region DamageInflicting

        /// <summary>
        /// Shows damage in the style chosen by the damage number option, then forwards the same
        /// values to clients as instruction 10.
        /// </summary>
        public void DealDamage(int iDamage, bool bCrit)
        {
            // Option values 0 and 2 share one composite watcher, while value 1 spawns a standalone
            // number per hit.
            if (Program.game.xOptions.byDamageNumbers == 0 || Program.game.xOptions.byDamageNumbers == 2)
            {
                if (xDamageNumbers == null || xDamageNumbers.bToBeDestroyed == true)
                { xDamageNumbers = Program.game._EntityMaster_AddWatcher(new Watchers.FakeCompositeDamageNumber(xTransform, xRenderComponent), true) as Watchers.FakeCompositeDamageNumber; }

                Vector2 v2PosOffset = new Vector2(19, -49);
                
                // Offsets follow the facing: direction 1 places the number 19 units right, any
                // other direction 18 units left, both 49 units up.
                if (xRenderComponent.GetCurrentAnimation().byAnimationDirection != 1)
                { v2PosOffset = new Vector2(-1 * 18, -49); }

                xDamageNumbers.v2DamageNumberPosOffset = v2PosOffset;

                // A critical hit is passed as style 5, any other hit as 0.
                xDamageNumbers.DamageDealt((byte)(bCrit ? 5 : 0), iDamage);
            }
            else if (Program.game.xOptions.byDamageNumbers == 1)
            {
                if (bCrit == true)
                { Program.game._EffectMaster_AddEffect(new DamageNumbers(xTransform.v2Pos + new Vector2(-6 + CAS.RandomInVisual.Next(12), -12), iDamage, false, NoticeNumbers.NumberTileset.OldCritNumbers)); }
                else
                {
                    // Next(12) yields 0 to 11, so the number lands between 6 units left and 5
                    // units right of the position.
                    Program.game._EffectMaster_AddEffect(new DamageNumbers(xTransform.v2Pos + new Vector2(-6 + CAS.RandomInVisual.Next(12), -12), iDamage, false, NoticeNumbers.NumberTileset.OldGrayNumbers));
                }
            }

            // The crit flag travels as a float, 1 or 0, because instructions only carry float
            // parameters.
            SendClientInstruction(10, iDamage, bCrit == true ? 1 : 0);
        }

        /// <summary>
        /// Instruction 10 replays a server hit: the first parameter is the damage, and any positive
        /// second parameter means a crit.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 10)
            {
                this.DealDamage((int)afParams[0], afParams[1] > 0 ? true : false);
            }
        }

        #endregion DamageInflicting

        #region Network

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }

        /// <summary>
        /// Runs one normal Update and then, while catch-up frames remain, an extra render update
        /// and Update, so a client with a delay of 6 runs two updates per frame for six frames.
        /// </summary>
        public override void ClientUpdate()
        {
            if (bOwnerInStasis)
                return;

            Update();
            if(iClientDelay > 0)
            {
                iClientDelay--;
                xRenderComponent.Update();
                Update();
            }
        }

        #endregion Network
        #region Updates

        /// <summary>
        /// Particle density, hit list resets, chill and hit tints, and the despawn check all hang
        /// on iCounter, which only advances while the object is neither in stasis nor flagged for
        /// destruction.
        /// </summary>
        public override void Update()
        {
            if (bOwnerInStasis)
                return;

            if (bToBeDestroyed)
                return;
            
            iCounter++;
            // Animations 0 and 1 are the dig-in poses; every second frame they add one dirt
            // particle near the base and shake the camera.
            if (xRenderComponent.iActiveAnimation < 2)
            {
                if (iCounter % 2 == 0)
                {
                    SortedAnimated.SortedAnimatedEffects xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                    switch (CAS.RandomInVisual.Next(3))
                    {
                        case 0: xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid; break;
                        case 1: xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade; break;
                        case 2: xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Big; break;
                    }

                    //Shake while spawning
                    Program.game.xCamera.SetShake(10);

                    //Add digging Animation
                    Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();
                    // Dig-in particles start 5 units lower, within 15 units, and move at 0.5 to
                    // just under 1.5 times their direction, slower than the event 0 burst.
                    Vector2 v2Pos = this.xTransform.v2Pos + new Vector2(0, 5) + v2Dir * 15;
                    float fTimeRnd = (float)CAS.RandomInVisual.NextDouble();
                    SortedAnimated xAnim = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, xEffect, v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 1), (int)(35 + 25 * fTimeRnd), 10, 0.93f, RenderMaster.SubRenderLayer.Unregistered));
                    xAnim.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                    (xAnim.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fTimeRnd * 0.6f;
                }

            }
            else if (Utility.IsWithinRange(xRenderComponent.iActiveAnimation, 2, 3))
            {
                // iCounter % 1 is always 0, so in animations 2 and 3 both particle blocks run on
                // every frame.
                if (iCounter % 1 == 0)
                {
                    SortedAnimated.SortedAnimatedEffects xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                    // Next(5) returns 0 to 4; values 3 and 4 keep the default Fade, so Mid comes
                    // out two times in five and Fade three times in five.
                    switch (CAS.RandomInVisual.Next(5))
                    {
                        case 0: xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid; break;
                        case 1: xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid; break;
                        case 2: xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade; break;
                    }

                    Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();
                    Vector2 v2Pos = this.xTransform.v2Pos + v2Dir * 20;
                    float fTimeRnd = (float)CAS.RandomInVisual.NextDouble();
                    SortedAnimated xAnim = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, xEffect, v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 1), (int)(35 + 25 * fTimeRnd), 10, 0.93f, RenderMaster.SubRenderLayer.Unregistered));
                    xAnim.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                    (xAnim.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fTimeRnd * 0.6f;
                }

                // Animation 2 puts the second stream 40 units right of the position and animation
                // 3 puts it 40 units left.
                float fSide = xRenderComponent.iActiveAnimation == 2 ? 1 : -1;
                //Piercing hole in the ground
                if (iCounter % 1 == 0)
                {
                    SortedAnimated.SortedAnimatedEffects xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                    switch (CAS.RandomInVisual.Next(5))
                    {
                        case 0: xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid; break;
                        case 1: xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid; break;
                        case 2: xEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade; break;
                    }

                    Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();
                    Vector2 v2Pos = this.xTransform.v2Pos + v2Dir * 20 + new Vector2(40*fSide, 0);
                    float fTimeRnd = (float)CAS.RandomInVisual.NextDouble();
                    SortedAnimated xAnim = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, xEffect, v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 1), (int)(35 + 25 * fTimeRnd), 10, 0.93f, RenderMaster.SubRenderLayer.Unregistered));
                    xAnim.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                    (xAnim.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fTimeRnd * 0.6f;
                }
            }

            // Clearing the hit list every 10 frames lets the same player be hit again, at most
            // once per 10 updates while they stay in contact.
            if (iCounter % 10 == 0)
            {
                this.xAttackPhasePlayer.lxHitEntities.Clear();
            }
            #region Chill
            // If the parent's chill has ended since the last frame, the tint, shader and slowdown
            // are reset once.
            if (bChillRecolorActive &&
                !xParentWorm.xBaseStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.ChillRecolor))
            {
                this.bChillRecolorActive = false;
                xRenderComponent.ClearEffect();
                xRenderComponent.cColor = Color.White;
                xRenderComponent.fPersistentTimeWarp = 1f;
            }

            // The chill look needs both effects enabled and an active chill on the parent; with
            // effects off, control falls through to the ordinary hit tint branch below.
            if (Program.GetTheGame().bEffectsOn &&
                xParentWorm.xBaseStats.deniStatusChangeDuration.ContainsKey(BaseStats.StatusEffectSource.ChillRecolor))
            {
                Color xRecolor = new Color(135, 230, 236);
                float fWhiteGrade = 0.35f;

                if (xRenderComponent.xEffectWrapper == null)
                {
                    xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["ColorOverlay_IgnoreShadows"], 3);
                    xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fWhiteGrade;
                }

                if (xParentWorm.iHitEffect > 0)
                {
                    // The color blends from the chill blue toward red by the unclamped ratio, but
                    // the shader grade is held between 0.35 and 0.75, so a ratio of 0.9 gives 0.75
                    // and a ratio of 0.2 gives 0.35.
                    float fHitEffectPower = xParentWorm.iHitEffect / Enemy.kfHitEffectTimer;
                    xRenderComponent.cColor = Color.Lerp(xRecolor, Color.Red, fHitEffectPower);
                    if (fHitEffectPower > 0.75f)
                    { fHitEffectPower = 0.75f; }
                    if (fHitEffectPower < fWhiteGrade)
                    { fHitEffectPower = fWhiteGrade; }
                    xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fHitEffectPower;
                }
                else { xRenderComponent.cColor = xRecolor; }

                this.bChillRecolorActive = true;
                // The effect timer is reset to 3 every chilled frame, which keeps the overlay
                // alive while the chill lasts.
                xRenderComponent.iEffectTimer = 3;

                //Slow down animation
                if (!xParentWorm.xBaseStats.bSlowImmunity)
                {
                    xRenderComponent.fPersistentTimeWarp = 0.8f;
                }

                //Add effects
                if (xParentWorm.iFrameUpdates % 20 == 0 &&
                    xRenderComponent.iActiveAnimation >= 2)
                {
                    // The 80 by 45 snowflake area sits above the position and spans from 20 left
                    // to 60 right when facing direction 1, otherwise from 80 left to the position
                    // itself.
                    Rectangle xPartialHurtBox = new Rectangle((int)(xTransform.v2Pos.X - 20 - (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1 ? 0 : 60)), (int)xTransform.v2Pos.Y - 45, 80, 45);
                    _Effect_SnowFlakeAnimated xAnim =
                            Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_SnowFlakeAnimated(xTransform.v2Pos + Utility.RandomizePositionInsideRectangle(xPartialHurtBox, CAS.RandomInVisual),
                                                                                                SortedAnimated.SortedAnimatedEffects._StatusEffects_Chilled_SnowFlake,
                                                                                                -20, 0.25f, 75, 0.2f, 30));

                    xAnim.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                    xAnim.iFadeBeforeEnd = 25;
                }
            }
            #endregion Chill
            else if (xParentWorm.iHitEffect > 0)//Hit effect
            {
                if (xParentWorm.enHitEffectType == Enemy.HitEffectType.Normal)
                {
                    if (this.xRenderComponent.xEffectWrapper == null)
                    {
                        xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                        xRenderComponent.cColor = Color.Red;
                    }

                    // Dividing by the timer plus 2 keeps the grade below 1 even at a full hit
                    // timer, and the cap holds it at 0.75 at most.
                    float fWhiteGrade = xParentWorm.iHitEffect / (float)(Enemy.kfHitEffectTimer + 2);
                    if (fWhiteGrade > 0.75f)
                    { fWhiteGrade = 0.75f; }

                    xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fWhiteGrade;
                }
                else if (this.xParentWorm.enHitEffectType == Enemy.HitEffectType.Electro)
                {
                    // The electro flash alternates every two frames: remainders 0 and 1 draw
                    // black, 2 and 3 draw white.
                    if (this.xParentWorm.iHitEffect % 4 < 2)
                    { this.xRenderComponent.cColor = Color.Black; }
                    else { this.xRenderComponent.cColor = Color.White; }
                }
            }
            else
            {
                this.xRenderComponent.cColor = Color.White;
                this.xRenderComponent.ClearEffect();
            }



            // An equality test, so the exit animation starts exactly once; direction 1 uses
            // animation 4, any other direction 5, and the attack phase stops hurting players at
            // the same time.
            if (iCounter == iDespawnAt)
            {
                this.xRenderComponent.SwitchAnimation((UInt16)(this.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1 ? 4 : 5));
                this.xAttackPhasePlayer.UnregisterCurrent();

            }
        }

        /// <summary>
        /// Only clients push the transform each frame; the server and single player return without
        /// moving it.
        /// </summary>
        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            this.xTransform.DoPush(1f);

        }

        /// <summary>
        /// Records a hit only when the target has stats, so collisions with objects that have no
        /// stats leave the flag unchanged.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
        }

        /// <summary>
        /// Removes the hitbox from both the collision master and the parent's list, so the parent
        /// no longer takes damage through it, then drops the blocking collider, the linked part and
        /// the attack phase before the base cleanup.
        /// </summary>
        public override void OnDestroy()
        {
            Program.game.xCollisionMaster.UnregisterCombatCollider(this.colHitBox);
            xParentWorm.xCollisionComponent.lxHitboxColliders.Remove(colHitBox);
            Program.game.xCollisionMaster.UnregisterCollider(colMovementCollider);

            if (xPartThatIsThis != null)
            {
                xPartThatIsThis.Destroy();
            }

            xAttackPhasePlayer.UnregisterCurrent();

            base.OnDestroy();
        }

        #endregion Updates
    }
}
