namespace Behaviours
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using SoG;

    /// <summary>
    /// Provides movement and projectile behaviours for the Terrorweed enemy.
    /// </summary>
    public class TerrorweedAI : EnemyBehaviour
    {
        /// <summary>
        /// Builds the TerrorweedAI.
        /// </summary>
        /// <param name="xEnemy"></param>
        public TerrorweedAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            this.bRunClientUpdate = true;
            // Roguelike mode widens both the tracking range and the emerge range over the defaults
            // set in the field initialisers.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fFurthestAllowedDistance = 1000;
            }
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fActivationDistance = 200;
            }
        }

        /// <summary>
        /// We call this function when an attack hits the parent enemy.
        /// Used to enrage terrorweed if parried.
        /// </summary>
        /// <param name="xAtColData"></param>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats.PerfectGuardDeflectionActive)
            {
                // A perfect-guard deflection delays the next decision by 30 ticks, on top of
                // whatever wait is already pending.
                this.iNextHardUpdate = this.iNextHardUpdate + 30;
            }
        }

        private int iCounter = 0; // used by fairly much everything.
        private int iNextHardUpdate = 0; // counts until we can execute a hard update.
        private float fUnburrowDistance = 22.0f; // how close we have to get to the player to unburrow.
        public float fFurthestAllowedDistance = 300f; // farthest distance to the player we're allowed to have.
        public float fActivationDistance = 180.0f; // Distance within which the terrorweed will emerge.
        WorldActor xLastPlayerLookat; // used to look at the player for orientation, even if we lost him.
        int iCounterAtBury = -10000; // used while Mergo'ing away.
        bool bInited = false;
        public bool bAppeared = false;
        private int iAppearAtTarget = -1;
        private Vector2 v2TargetToAppearAt = Vector2.Zero;
        private float fAttackDistance = 40.0f;
        private int iCounterAtLastAgressiveAction = -10000; // to estimate aggressivity level of this monster.
        private int iCounterAtLastDive = -10000; // to prevent farsps.
        private int iCounterAtLastThornSpawn = -10000; // so that they don't spam out thorns.
        private Vector2 v2RandMoveDir = Vector2.Zero; // Moving around.
        private _EnemySpells_HalloweedRoot xRootInstance = null; // the root we currently control.
        private int iThornsToSpawn = 0; // Counts how many thorns will be spawned still.
        private int iDiveTime = 0;
        public int iMeriGoRoundLogic;
        public int iSubMeri;
        /// <summary>
        /// The mirror version keeps its dives inside its home rectangle.
        /// </summary>
        public bool bMirrorVersion = false;

        /// <summary>
        /// With bSkip the first update does not bury the weed; it stays as placed.
        /// </summary>
        public void SkipInit(bool bSkip)
        {
            this.bInited = bSkip;
            this.bAggro = bSkip || this.bAggro;
        }

        /// <summary>
        /// Used by the client to update terrorweed behaviours
        /// </summary>
        public override void OnClientUpdate()
        {
            // Clients only need the aggro flag; burying and animation setup are left to the host's
            // OnUpdate.
            if (!this.bInited)
            {
                this.bInited = true;
                this.bAggro = true;
            }
            this.iCounter++;

            // Diving with delay.
            if (this.iMeriGoRoundLogic == 5)
            {
                this.iAppearAtTarget -= 1;

                // Interpolates from the target back toward the current position: at the start the
                // ratio is 1 and the dig mark sits on the enemy; as iAppearAtTarget counts down to
                // 0 it reaches the target. With iDiveTime 14, after 7 ticks the mark is halfway.
                Vector2 v2Interpolated = Vector2.Lerp(v2TargetToAppearAt, this.xOwner.xTransform.v2Pos, iAppearAtTarget / (float)this.iDiveTime);
                this.AddDigEffect(v2Interpolated);
                
                if (this.iAppearAtTarget <= 0)
                {
                    this.Appear();
                    this.xOwner.xTransform.SetBoth(this.v2TargetToAppearAt);
                    ushort uiDirection = 0;
                    if (this.xPlayerLockedOnto != null && this.xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
                    {
                        uiDirection = 1;
                    }
                    // Animation 10 or 11 is the unbury in the facing given by uiDirection; 1 means
                    // the locked player is to the west.
                    Program.game._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(10 + uiDirection)); // Unbury. The animation counter on the server will take care of the exact timing.
                    this.iMeriGoRoundLogic = 2; // go back to normality here.
                    // Hands animation control back to the server after the client-side dive has
                    // finished.
                    this.xOwner.bSyncAnimationWithServer = true;
                }
            }
            
        }

        /// <summary>
        /// run a singular instruction sent by the server through the visible syncVars.
        /// </summary>
        /// <param name="byInstructionID">num: 0 = makeappear, 1 = makedisappear, 2 = dive to the given target</param>
        /// <param name="afParams"></param>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.Appear();
            }
            else if (byInstructionID == 1)
            {
                this.Disappear();
            }
            else if (byInstructionID == 2)
            {
                v2TargetToAppearAt = new Vector2(afParams[0], afParams[1]);
                iDiveTime = (int)afParams[2];
                this.iAppearAtTarget = iDiveTime;
                this.iMeriGoRoundLogic = 5;
                // While diving, the client drives the animation itself. Sync is turned back on
                // once the dive ends in OnClientUpdate.
                this.xOwner.bSyncAnimationWithServer = false;
            }
        }

        /// <summary>
        /// Call corresponding functions when an animation called back.
        /// </summary>
        /// <param name="xIns"></param>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Burrowing out - particle effect.
            if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                // These burrowing particles are visual only. They use randomInVisual so that logic
                // randomness stays in step between machines.
                for (int i = 0; i < 10; i++)
                {
                    Random rand = Program.GetTheGame().randomInVisual;
                    Vector2 v2Offset = new Vector2(-1f + (float)rand.NextDouble() * 2.0f,
                                                   -1f + (float)rand.NextDouble() * 2.0f);
                    // Guards against Normalize on a zero vector, which would give NaN components.
                    if (v2Offset == Vector2.Zero)
                        v2Offset = new Vector2(1f, 0f);
                    v2Offset.Normalize();
                    v2Offset *= 8.0f;
                    Vector2 v2Start = xOwner.xTransform.v2Pos + v2Offset;

                    Vector2 v2Velocity = v2Offset;
                    v2Velocity.Normalize();
                    v2Velocity *= 0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2.0f;

                    float fRandomExtraLife = (float)rand.NextDouble();
                    SortedAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Start,
                                                                                                                     SortedAnimated.SortedAnimatedEffects._EnemyEffects_Halloweed_UnburrowParticle,
                                                                                                                     v2Velocity,
                                                                                                                     35 + (int)(25 * fRandomExtraLife),
                                                                                                                     10,
                                                                                                                     0.92f,
                                                                                                                     RenderMaster.SubRenderLayer.Unregistered));
                    // Raises the particles to the enemy's own height so they appear from its body
                    // rather than from the floor.
                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    (xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + (float)(fRandomExtraLife) * 0.6f;
                }
            }

            // Everything below changes game state, so only the host or a single player runs it.
            // Clients receive the results through SendClientInstruction.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            // Appear/Disappear.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                this.Appear();
                this.SendClientInstruction(0);
            }
            if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                this.Disappear();
                this.SendClientInstruction(1);
            }

            // Double root attack.
            if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // Moves the hitbox 18 units toward the facing side. It is reset to 0 when the
                // thorn phase ends.
                this.xOwner.xCollisionComponent.lxHitboxColliders[0].xLocalTransform.v2Pos.X = 18 * (this.xOwner.byAnimationDirection == 1 ? 1 : -1);
            }

            // Set Pos to player position and Appear.
            if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                if (xPlayerLockedOnto != null)
                {
                    // The dive targets where the player stands now; later movement by the player
                    // does not change it.
                    v2TargetToAppearAt = xPlayerLockedOnto.xTransform.v2Pos;
                }
                else
                {
                    v2TargetToAppearAt = xOwner.xTransform.v2Pos;
                }
                if (bMirrorVersion && recHomeRectangle != Rectangle.Empty)
                {
                    v2TargetToAppearAt = Vector2.Clamp(v2TargetToAppearAt, new Vector2(recHomeRectangle.Left, recHomeRectangle.Top), new Vector2(recHomeRectangle.Right, recHomeRectangle.Bottom));
                }

                this.iMeriGoRoundLogic = 5;
                this.iNextHardUpdate = 80;
                // Dive length shrinks with difficulty but never drops below 12 ticks.
                // DifficultySetting 0 gives 18, 1 gives 16, 3 gives 12, and anything higher stays
                // at 12.
                iDiveTime = Math.Max(20 - (CAS.DifficultySetting + 1) * 2, 12);
                this.iAppearAtTarget = iDiveTime;

                // Clients get the target and the dive length so they can run the same countdown in
                // OnClientUpdate and emerge at the same spot.
                this.SendClientInstruction(2, v2TargetToAppearAt.X, v2TargetToAppearAt.Y, iDiveTime);
            }
        }

        /// <summary>
        /// Fires the Root at its default location, with the inverse direction. automatically appends the required hooks.
        /// </summary>
        /// <param name="v2Dir"></param>
        /// <param name="v2Offset">Use this if you don't want your whoot at default location.</param>
        public void FireRootProjectile(Vector2 v2Dir, Vector2 v2Offset)
        {
            float fVelocity = 3.5f; // Base velocity.
            _EnemySpells_HalloweedRoot xWhoot = (_EnemySpells_HalloweedRoot)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Enemy_Halloweed_Root,
                                                                          this.xOwner,
                                                                          xOwner.xTransform.v2Pos + v2Offset,
                                                                          true,
                                                                          fVelocity,
                                                                          xOwner.byAnimationDirection);
            xWhoot.xSpellOwner = xOwner;
            xWhoot.fVelocity = fVelocity;
            xWhoot.v2Direction = v2Dir;
            (xWhoot.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 10f;
            xWhoot.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            xWhoot.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xWhoot.xAttackPhasePlayer.xStats.fKnockBack = 0f;
            xWhoot.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
            xWhoot.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            xWhoot.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
            xWhoot.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            if (xOwner.byAnimationDirection == 1)
            {
                xWhoot.v2Offset1 = new Vector2(-8f,  3f);
                xWhoot.v2Offset2 = new Vector2(6f,  -2f);
            }
            else
            {
                xWhoot.v2Offset1 = new Vector2(8f,  3f);
                xWhoot.v2Offset2 = new Vector2(-6f, -2f);
            }
            // While a root is set, OnUpdate returns early and does nothing else until the root is
            // destroyed.
            this.xRootInstance = xWhoot; // set instance.
        }

        /// <summary>
        /// Add the dig effect at the current position.
        /// </summary>
        public void AddDigEffect()
        {
            // These use randomInLogic, not randomInVisual, so each call advances the logic random
            // sequence.
            Random rand = Program.GetTheGame().randomInLogic;
            Vector2 v2Offset = new Vector2(-2f + (float)rand.NextDouble() * 4.0f,
                                           -2f + (float)rand.NextDouble() * 4.0f);
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + v2Offset,
                                                                            SortedAnimated.SortedAnimatedEffects._EnemyEffects_Halloweed_Dig,
                                                                            RenderMaster.SubRenderLayer.Unregistered,
                                                                            Level.WorldRegion.NotLoaded));
        }

        /// <summary>
        /// Add the dig effect at the specified position.
        /// </summary>
        public void AddDigEffect(Vector2 v2Pos)
        {
            Random rand = Program.GetTheGame().randomInLogic;
            Vector2 v2Offset = new Vector2(-2f + (float)rand.NextDouble() * 4.0f,
                                           -2f + (float)rand.NextDouble() * 4.0f);
            Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(v2Pos + v2Offset,
                                                                            SortedAnimated.SortedAnimatedEffects._EnemyEffects_Halloweed_Dig,
                                                                            RenderMaster.SubRenderLayer.Unregistered,
                                                                            Level.WorldRegion.NotLoaded));
        }

        /// <summary>
        /// Called when the enemy spawns by a single client or server.
        /// </summary>
        /// <param name="iNumberOfPlayers">Specifies how many players we want to scale up to (including yourself).</param>
        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            // Scales from the current iMaxHP: one player keeps 100%, two get 175%, four get 325%.
            // HP is then refilled to the new maximum so the enemy spawns at full health.
            this.xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iMaxHP * (0.25f + 0.75f * iNumberOfPlayers));
            this.xOwner.xBaseStats.iHP = this.xOwner.xBaseStats.iMaxHP;
        }

        /// <summary>
        /// Called every standard AI Update.
        /// </summary>
        public override void OnUpdate()
        {
            Random rand = Program.GetTheGame().randomInLogic;

            // Initialize the behaviour.
            if (!this.bInited)
            {
                this.bInited = true;
                this.bAggro = true;

                // On any base difficulty above zero, the enemy must get much closer before it
                // unburrows: 7 instead of 22.
                if(global::SoG.GameSessionData.iBaseDifficulty > 0)
                    this.fUnburrowDistance = 7.0f; 

                // Since it's an underground monster, always initialize it as disappeared.
                this.Disappear();

                // Add quick randomness to animation
                if (rand.Next(2) == 0)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    this.xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            // Stays frozen while a root is alive. Once the root is flagged for destruction, one of
            // the recovery animations 30 or 31 plays, chosen by facing, and control returns on the
            // next update.
            if (xRootInstance != null)
            {
                if (xRootInstance.bToBeDestroyed)
                {
                    if (this.xOwner.byAnimationDirection == 1)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(30, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(31, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    xRootInstance = null;
                }
                return;
            }

            // Increment counters.
            this.iCounter = this.iCounter + 1;
            // The counter may go negative; any value of 0 or below allows a hard update.
            this.iNextHardUpdate = this.iNextHardUpdate - 1;

            // Diving with delay.
            if (this.iMeriGoRoundLogic == 5)
            {
                this.iAppearAtTarget -= 1;

                // Same interpolation as on the client. iDiveTime is set to at least 12 on the host
                // before this state is entered, so the division never divides by zero here.
                Vector2 v2Interpolated = Vector2.Lerp(v2TargetToAppearAt, this.xOwner.xTransform.v2Pos, iAppearAtTarget / (float)this.iDiveTime);
                this.AddDigEffect(v2Interpolated);
                
                if (this.iAppearAtTarget <= 0)
                {
                    this.Appear();
                    this.xOwner.xTransform.SetBoth(this.v2TargetToAppearAt);
                    ushort uiDirection = 0;
                    if (this.xPlayerLockedOnto != null && this.xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
                    {
                        uiDirection = 1;
                    }
                    Program.game._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(10 + uiDirection)); // Unbury. The animation counter on the server will take care of the exact timing.
                    this.iMeriGoRoundLogic = 2; // go back to normality here.
                }
            }
            else if (this.iMeriGoRoundLogic == 6)
            {
                // Thorn spawning goes one every 5 ticks, and only while a thorn-casting animation,
                // 32 or 33, is active.
                if (this.iCounter % 5 == 0)
                {
                    if (this.xOwner.xRenderComponent.iActiveAnimation == 32 || this.xOwner.xRenderComponent.iActiveAnimation == 33)
                    {
                        Vector2 v2Pos = Vector2.Zero;
                        int iTries = 0;
                        bool bFoundPos = false;
                        do
                        {
                            // First tries a spot within ±150 x ±100 of the enemy. In roguelike
                            // mode it is replaced by any point in the current room.
                            v2Pos = xOwner.xTransform.v2Pos + new Vector2(-150 + CAS.RandomInLogic.Next(300), -100 + CAS.RandomInLogic.Next(200));
                           
                            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                            {
                                Rectangle recRoomBounds = Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.recBounds;
                                v2Pos = new Vector2(recRoomBounds.Left + CAS.RandomInLogic.Next(recRoomBounds.Width),
                                                    recRoomBounds.Top + CAS.RandomInLogic.Next(recRoomBounds.Height));
                            }
                            if (!Program.game._CollisionMaster_CheckVsStatic(v2Pos, 8, 1))
                            {
                                bFoundPos = true;
                            }
                            iTries++;
                        } while (!bFoundPos && iTries < 30);
                        if (!bFoundPos)
                        {
                            v2Pos = xOwner.xTransform.v2Pos;
                        }

                        DamagingCrateArchetype thornCrate = Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Crate_Damaging_WindsweptDiscus, v2Pos) as DamagingCrateArchetype;
                        thornCrate.SetDelay(30);
                        thornCrate.xAttackPhase.xStats.iBaseDamage = 40;

                        this.iThornsToSpawn = this.iThornsToSpawn - 1;
                        // The total is set to 16 + 3 × DifficultyModifier when this phase starts,
                        // so it counts down to exactly 0. A non-positive start would never equal 0
                        // here.
                        if (this.iThornsToSpawn == 0)
                        {
                            this.iMeriGoRoundLogic = 2;
                            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(30 + (this.xOwner.byAnimationDirection == 3 ? 1 : 0)));
                            // Pause after the thorns: 170 ticks at DifficultySetting 0, 10 fewer
                            // per step, never below 80.
                            this.iNextHardUpdate = Math.Max(180 - (CAS.DifficultySetting + 1)*10,80);
                            xOwner.xCollisionComponent.lxHitboxColliders[0].xLocalTransform.v2Pos.X = 0f;
                        }
                    }
                }
            }

            // Decisions are made only when the current animation allows cancelling, so attacks and
            // burrowing are never cut off.
            if (!this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                // Mid-animation. We just let this slide.
            }
            else if (this.iNextHardUpdate <= 0)
            {
                Game1 xGame = Program.GetTheGame();
                Rectangle recLevelBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

                // Very loose aggro management. No jump changing targets.
                float fClosestDist = 50000;
                WorldActor xLuckyFriend = null;
                List<WorldActor> lxTargetList = xGame._Enemy_GetTargetList(this, true);

                // We have aggro.
                if (bAggro)
                {                    
                    float fTempDist;
                    foreach (WorldActor xTarget in lxTargetList)
                    {
                        fTempDist = Vector2.Distance(xTarget.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                        // Only targets within fFurthestAllowedDistance count. Being hit raises
                        // this to 700, so an engaged enemy tracks from farther away.
                        if (fTempDist < this.fFurthestAllowedDistance && fTempDist < fClosestDist)
                        {
                            xLuckyFriend = xTarget;
                            fClosestDist = fTempDist;
                        }
                    }
                }
                
                if (xLuckyFriend == null)
                {
                    xPlayerLockedOnto = null;
                }
                else
                {
                    xLastPlayerLookat = xPlayerLockedOnto = xLuckyFriend; // This one tells us what direction the enemy has to face to execute the attack properly.
                }

                // Mergo round 1.
                if (this.iMeriGoRoundLogic == 0)
                {
                    // Waits 60 ticks after spawn before the first emergence is possible.
                    if (iCounter > 60 && xLuckyFriend != null && fClosestDist < fActivationDistance)
                    {
                        int iStartDirection = CAS.RandomInLogic.Next(2);
                        xGame._Enemy_EnterAttackAnimation(xOwner, (ushort)(10 + iStartDirection)); // Unbury. The animation counter on the server will take care of the exact timing.
                        this.iMeriGoRoundLogic = 2;
                    }
                }
                // Mergo round 2. Buried, waiting to come up near the player.
                else if (this.iMeriGoRoundLogic == 1)
                {
                    if (xPlayerLockedOnto == null)
                    {
                        // Lost player.
                        this.xOwner.xRenderComponent.SwitchAnimation(11, Animation.CancelOptions.IgnoreIfPlaying); // immediately move out of the ground.
                        this.iMeriGoRoundLogic = 2;
                    }
                    else if (fClosestDist < fUnburrowDistance || iCounter > (iCounterAtBury + 300 + lxTargetList.Count * 60))
                    {
                        // Next player is close enough or time is up.
                        // Move
                        this.iMeriGoRoundLogic = 2;
                        if (xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
                        {
                            xGame._Enemy_EnterAttackAnimation(xOwner, 11); // go back to normality here.
                        }
                        else
                        {
                            xGame._Enemy_EnterAttackAnimation(xOwner, 10); // go back to normality here.
                        }
                    }
                    else
                    {
                        // Tweak direction slightly.
                        this.iNextHardUpdate = 4;
                        // Recomputed every 4 ticks while buried. If the player stands exactly on
                        // the enemy, normalising the zero vector gives NaN.
                        v2RandMoveDir = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                    }
                }
                // Normal 'thinking'. Occasional farsp is a feature; use it.
                else if (this.iMeriGoRoundLogic == 2)
                {
                    this.iNextHardUpdate = 30;
                    // if its been a while since we've issued thorns check lets switch into 'throwing thorns mode'
                    if ((iCounterAtLastThornSpawn + 800) < iCounter)
                    {
                        // Spawn the thornplants here.
                        this.iMeriGoRoundLogic = 6;
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(28 + (this.xOwner.byAnimationDirection == 3 ? 1 : 0)));
                        this.iThornsToSpawn = 16 + CAS.DifficultyModifier * 3;
                        this.iCounterAtLastThornSpawn = this.iCounter;
                        return; // don't update when I'm already done
                    }

                    if (xLastPlayerLookat != null)
                    {
                        // Animations 6 and 7 face east and west. If the remembered player has
                        // crossed to the other side, a turn animation plays and this decision
                        // ends.
                        if (xLastPlayerLookat.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X && this.xOwner.xRenderComponent.iActiveAnimation == 6)
                        {
                            this.xOwner.xRenderComponent.SwitchAnimation(22, Animation.CancelOptions.IgnoreIfPlaying);
                            return;
                        }
                        if (xLastPlayerLookat.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X && this.xOwner.xRenderComponent.iActiveAnimation == 7)
                        {
                            this.xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
                            return;
                        }
                    }

                    if (xPlayerLockedOnto != null)
                    {
                        // A melee attack needs the player in range and a dive within the last 600
                        // ticks.
                        if (fClosestDist < fAttackDistance && iCounterAtLastDive + 600 >= iCounter)
                        {
                            // Use a staggered attack pattern.
                            // The more players and the higher the difficulty,
                            // the sooner we attack again.
                            this.iNextHardUpdate = 160 - 25 * xGame.dixPlayers.Count - 10 * GameSessionData.iBaseDifficulty;
                            this.iCounterAtLastAgressiveAction = iCounter;
                            if (xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
                            {
                                xGame._Enemy_EnterAttackAnimation(xOwner, 15); // Roots to the west.
                            }
                            else
                            {
                                xGame._Enemy_EnterAttackAnimation(xOwner, 14); // Roots to the east.
                            }
                        }

                        // Acts only when 300 ticks have passed since the last aggressive action.
                        // Appear backdates that time by 150 ticks, and each hit takes off 100
                        // more.
                        if (this.iCounterAtLastAgressiveAction + 300 < this.iCounter && (fClosestDist > fAttackDistance || iCounterAtLastDive + 600 < this.iCounter))
                        {
                            // Don't attack. Either go disappear or fire projectiles.
                            this.iCounterAtLastDive = this.iCounter;
                            List<Enemy> lxAttackingThis = xGame._Enemies_GetEnemiesByTarget(xPlayerLockedOnto);
                            // Burrows when the target is not a player, nobody else targets it, or
                            // the game is solo. With 2 or 3 players it is a coin flip; with 4 or
                            // more it always casts instead.
                            if (xPlayerLockedOnto.enEntityType != IEntity.EntityType.Player || lxAttackingThis.Count <= 1 ||
                                xGame.dixPlayers.Count < 2 || ((xGame.dixPlayers.Count < 4) && rand.Next(2) == 0))
                            {
                                // Move out.
                                this.iMeriGoRoundLogic = 1;
                                this.iCounterAtBury = this.iCounter;
                                if (this.xOwner.byAnimationDirection == 1)
                                {
                                    this.xOwner.xRenderComponent.SwitchAnimation(26, Animation.CancelOptions.IgnoreIfPlaying);
                                }
                                else
                                {
                                    this.xOwner.xRenderComponent.SwitchAnimation(27, Animation.CancelOptions.IgnoreIfPlaying);
                                }
                            }
                            else
                            {
                                // Spawn a second thing.
                                if (this.xOwner.byAnimationDirection == 1)
                                {
                                    this.xOwner.xRenderComponent.SwitchAnimation(28, Animation.CancelOptions.IgnoreIfPlaying);
                                }
                                else
                                {
                                    this.xOwner.xRenderComponent.SwitchAnimation(29, Animation.CancelOptions.IgnoreIfPlaying);
                                }
                                this.iNextHardUpdate = 120;
                            }
                        }
                    }
                }
                // Alternating between two animations; not entered by this behaviour itself.
                else if (this.iMeriGoRoundLogic == 100)
                {
                    this.iNextHardUpdate = 120;

                    if (this.iSubMeri == 0)
                    {
                        this.iSubMeri++;
                        this.xOwner.xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        this.iSubMeri = 0;
                        this.xOwner.xRenderComponent.SwitchAnimation(29, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
            }

            // Records the position each frame so movement can be copied to clients.
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos; // track my per-frame movements so I can (indirectly) replicate it.
        }

        /// <summary>
        /// Give the Terrorweed the ability to move and attack.
        /// </summary>
        public void Appear()
        {
            this.bAppeared = true;
            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
            // After surfacing, waits 76 ticks before the next decision.
            iNextHardUpdate = 76;
            // Lets the first aggressive action come 150 ticks sooner than a full 300-tick wait.
            iCounterAtLastAgressiveAction = iCounter - 150;
            xOwner.xBaseStats.bUntargetable = false;
        }

        /// <summary>
        /// Disable the Terrorweed's movement and attack.
        /// </summary>
        public void Disappear()
        {
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xBaseStats.bUntargetable = true;
        }

        /// <summary>
        /// burns roots
        /// </summary>
        /// <param name="xAtColData"></param>
        /// <param name="xAtPhase"></param>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Each hit shortens the wait before the next aggressive action by 100 ticks.
            iCounterAtLastAgressiveAction = iCounterAtLastAgressiveAction - 100; // hits activate aggro faster.
            fFurthestAllowedDistance = Math.Max(fFurthestAllowedDistance, 700f);
            bEngaged = true;

            // Burns handling.
            if (xAtPhase.xStats.enAttackElement == AttackStats.Element.Fire && xOwner.xRenderComponent.iActiveAnimation >= 6 && xOwner.xRenderComponent.iActiveAnimation <= 7)
            {
                this.xOwner.xRenderComponent.SwitchAnimation(xOwner.aiHitAnimation[xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection], Animation.CancelOptions.RestartIfPlaying);
                if (xRootInstance != null)
                {
                    this.xRootInstance.Free();
                }
            }
            else if (xRootInstance != null)
            {
                this.xRootInstance.IncrementForceCancel();
            }
        }
    }
}
