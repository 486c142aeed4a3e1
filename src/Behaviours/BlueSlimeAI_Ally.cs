/*
 * Drives a player-summoned blue slime that fights for its owner. Each frame OnUpdate continues any
 * queued move and, on the server, despawns the slime when it strays too far, has no target for too
 * long, or a cutscene starts. Otherwise it chases a locked target, lines up with it on one axis
 * and enters one of four directional attack animations. Moves are queued by setting v2RandMoveDir
 * with an iNextHardUpdate frame budget, Move only displaces the slime on certain frames of
 * animation 1, and a new decision (waypoints, nearest enemy, wander) is made only when that budget
 * runs out. Death and hit effects start on the server, which mirrors them to clients with
 * instructions 1 and 0, and the owner is synced through the instance info.
 */
namespace Behaviours
{
    using Bagmen;
    using Microsoft.Xna.Framework;
    using SoG;
    using System;

    public class BlueSlimeAI_Ally : EnemyBehaviour
    {
        /// <summary>
        /// Frame counter, incremented in every OnUpdate that gets past the despawn checks.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Frames left on the current queued move. OnUpdate decrements it each frame and makes a
        /// new decision only once it is zero or below. TryMove sets it to 56, waypoints set 40, and
        /// idle or wander choices set 10 to 120.
        /// </summary>
        private int iNextHardUpdate;
        private Item xItemLockedOnto;
        private bool bInited;
        /// <summary>
        /// When true and a target is locked, OnUpdate chases and attacks. It is cleared each time
        /// an attack starts, so a later decision must make the slime mad again.
        /// </summary>
        private bool bTotallyMad;
        /// <summary>
        /// Counts decisions made with no enemy in range. It is reset to 0 when one is found, and at
        /// 10 the server despawns the slime.
        /// </summary>
        private int iTimeWithoutTarget;
        /// <summary>
        /// Owning player. OnUpdate reads this player's position, input idleness and twilight state
        /// every frame, so it must be set before updates run; on clients ReadNetworkInstanceInfo
        /// sets it.
        /// </summary>
        public PlayerView xPlayerOwner;
        /// <summary>
        /// Leash: a locked target farther than this is dropped. It is 180 by default, 1000 in
        /// RogueLike or after MakeAgressive, and at least 500 once the slime is hit.
        /// </summary>
        public float fFurthestAllowedDistance = 180f;
        /// <summary>
        /// Base range for the chase bands. Beyond 88 (×2.2) the slime approaches directly, beyond
        /// 50 (×1.25) it blends its approach, and it attacks at 52 or less (×1.3).
        /// </summary>
        private float fAttackDistance = 40f;
        /// <summary>
        /// Direction of the queued move, applied by Move while iNextHardUpdate is positive;
        /// Vector2.Zero means standing still.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;

        public BlueSlimeAI_Ally(Enemy xEnemy)
        {
            // RogueLike slimes get the wide leash from the start.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                this.fFurthestAllowedDistance = 1000f;
            }
            base.xOwner = xEnemy;
        }

        public override void MakeAgressive()
        {
            this.fFurthestAllowedDistance = 1000f;
        }

        /// <summary>
        /// Moves the slime by one step of fMovementSpeed along the normalized direction, but only
        /// while animation 1 shows rendered frames in the 2 to 6 range checked by
        /// Utility.IsWithinRange. On other frames or animations the call does nothing, so movement
        /// happens in hops.
        /// </summary>
        public void Move(Vector2 v2MoveDir)
        {
            if (base.xOwner.xRenderComponent.GetCurrentAnimation().iID == 1)
            {
                int iRenderedFrame = base.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                if (Utility.IsWithinRange(iRenderedFrame, 2, 6))
                {
                    v2MoveDir = Utility.Normalize(v2MoveDir);
                    base.xOwner.xTransform.v2Pos += v2MoveDir * base.xOwner.xBaseStats.fMovementSpeed;
                }
            }
        }
        /// <summary>
        /// Server-side death. It tells clients with instruction 1 to run their own destruction path
        /// in InstructionsFromServer, then flags the owner, plays the effect locally and
        /// unregisters any running attack phase. Clients return at once and wait for that
        /// instruction instead.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            this.SendClientInstruction(1);

            this.xOwner.bToBeDestroyed = true;
            this.SpawnDeathEffect();
            if (this.xOwner.xAttackPhase != null)
            {
                this.xOwner.xAttackPhase.UnregisterCurrent();
            }
        }

        /// <summary>
        /// Queues a move rather than moving now: OnUpdate applies the direction through Move for up
        /// to 56 frames while the current animation is move-cancellable.
        /// </summary>
        public void TryMove(Vector2 v2MoveDir)
        {
            this.iNextHardUpdate = 0x38;
            this.v2RandMoveDir = v2MoveDir;
        }

        /// <summary>
        /// Removes the NPC from the entity master only if it was already flagged for destruction,
        /// which both death paths set.
        /// </summary>
        public override void Recall()
        {
            if (this.xOwner.bToBeDestroyed)
            {
                Program.game._EntityMaster_DestroyNPC(this.xOwner.iID, false, false);
            }
        }

        /// <summary>
        /// Shows an exclamation emote that follows the slime by sharing its transform, drawn 20
        /// units above it.
        /// </summary>
        public override void ToBeCaught()
        {
            IEffect item = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            item.xRenderComponent.xTransform = this.xOwner.xTransform;
            item.xRenderComponent.v2OffsetRenderPos.Y = -20f;
        }

        /// <summary>
        /// Sends the owner's server player number; ReadNetworkInstanceInfo reads the same single
        /// byte.
        /// </summary>
        public override void WriteNetworkInstanceInfo(OutMessage om)
        {
            om.Write(this.xPlayerOwner.xEntity.byPlayerNumberOnServer);
        }

        /// <summary>
        /// Resolves the owner from that byte, falling back to the local player when the lookup
        /// returns null.
        /// </summary>
        public override void ReadNetworkInstanceInfo(InMessage msg)
        {
            byte playerNumber = msg.ReadByte();
            PlayerView view = Program.game._Player_GetPlayerViewByNumber(playerNumber, true);
            if (view == null)
            {
                view = CAS.LocalPlayer;
            }
            this.xPlayerOwner = view;
        }
        public override void EndCatch()
        {
        }

        /// <summary>
        /// Spawns the blue slime death animation at the current position, half desaturated through
        /// the Desaturate shader, and plays the slime damage cue there. The server reaches it
        /// through OnDeathOverride and clients through instruction 1.
        /// </summary>
        public void SpawnDeathEffect()
        {
            SortedAnimated xDeathEffect = null;
            xDeathEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.SlimeDeathBlue, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            xDeathEffect.xRenderComponent.SetEffect(Program.game.dsxEffects["Desaturate"], 0xa);
            xDeathEffect.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.5f;
            CAS.SoundSystem.PlayCue("Slime_DamageSolo", this.xOwner.xTransform.v2Pos);
        }

        /// <summary>
        /// When the slime's attack lands unshielded and effects are on, attaches a hit spark to the
        /// victim's transform rather than the slime's, lifted by the slime's virtual height and
        /// drawn 10 units up.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded && Program.game.bEffectsOn)
            {
                IEffect item = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                item.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                item.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                item.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
            }
        }

        /// <summary>
        /// Bursts six slime particles from 3 units above the slime in random directions. It picks
        /// the red or blue particle sprite by enemy type and the generic sprite otherwise.
        /// </summary>
        public void AddHitEffect()
        {
            if (Program.game.bEffectsOn)
            {
                Random randVisually = Program.game.randomInVisual;
                Vector2 v2Pos = this.xOwner.xTransform.v2Pos + new Vector2(0f, -3f);
                for (int i = 0; i < 6; i++)
                {
                    // A random point in the square from -1 to 1 on each axis. The zero case is
                    // replaced by (1,0) because normalizing a zero vector would divide by a zero
                    // length.
                    Vector2 v2Dir = new Vector2(-1f + (((float)randVisually.NextDouble()) * 2f), -1f + (((float)randVisually.NextDouble()) * 2f));
                    if (v2Dir == Vector2.Zero)
                    {
                        v2Dir = new Vector2(1f, 0f);
                    }
                    v2Dir.Normalize();
                    SortedAnimated.SortedAnimatedEffects _HitEffect_SlimeParticle = SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle;

                    if (this.xOwner .enType ==  EnemyCodex .EnemyTypes .RedSlime )
                    {
                        _HitEffect_SlimeParticle = SortedAnimated.SortedAnimatedEffects._HitEffect_RedSlimeParticle;
                    }
                    else if (this.xOwner.enType == EnemyCodex.EnemyTypes.BlueSlime)
                    {
                        _HitEffect_SlimeParticle = SortedAnimated.SortedAnimatedEffects._HitEffect_BlueSlimeParticle;
                    }

                    // f4 feeds both the 0x23 + (int)(25·f4) argument (35 to 59) and the time warp
                    // 0.7 + 0.6·f4 (0.7 to 1.3), so the two vary together; for example f4 = 0.5
                    // gives 47 and a warp of 1.0. The speed factor of 0.5 to 2.5 comes from a
                    // separate draw.
                    float f4 = (float)randVisually.NextDouble();
                    SortedAnimated item = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, _HitEffect_SlimeParticle, v2Dir * (0.5f + (((float)Program.game.randomInVisual.NextDouble()) * 2f)), 0x23 + ((int)(25f * f4)), 0x19, 0.9f, RenderMaster.SubRenderLayer.Unregistered));

                    item.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                    (item.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + (f4 * 0.6f);
                }
            }
        }

        /// <summary>
        /// Client-side handlers for server instructions. Instruction 0 replays hit particles (sent
        /// from OnHitByAttack), and 1 runs the death effects and queues the slime in lxToRecall
        /// (sent from OnDeathOverride).
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.AddHitEffect();
            }
            else if (byInstructionID == 1)
            {
                this.xOwner.bToBeDestroyed = true;
                Program.game.xEntityMaster.lxToRecall.Add(this.xOwner);
                this.SpawnDeathEffect();
            }
        }

        /// <summary>
        /// Once hit, the leash widens to at least 500, and the server mirrors the particles to
        /// clients with instruction 0.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            this.fFurthestAllowedDistance = Math.Max(this.fFurthestAllowedDistance, 500f);
            this.AddHitEffect();
            if (Program.game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                this.SendClientInstruction(0);
            }
        }

        /// <summary>
        /// An event value of 1 restarts animation 1 and sets iNextHardUpdate to -1. The next
        /// OnUpdate that finds the animation cancellable then makes a fresh decision instead of
        /// continuing a queued move.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] != 0f)
            {
                if (xIns.xEvent.afAlterableValues[0] == 1f)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                    this.iNextHardUpdate = -1;
                    // Elite slimes leave frost: four paired above and below decals, each within 12
                    // units of the slime and each switched by a watcher over 900 frames. Outside
                    // clients, one networked frost patch is also created.
                    if (this.bIsElite)
                    {
                        const int iFrostLife = 900;
                        Vector2 v2Pos = this.xOwner.xTransform.v2Pos;
                        for (int i = 0; i < 4; i++)
                        {
                            Vector2 vector2_2 = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 12f * (float)CAS.RandomInVisual.NextDouble() + v2Pos;
                            Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(new SortedAnimated(vector2_2, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated(), 2, iFrostLife, new ushort[0]), true);
                            Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(new SortedAnimated(vector2_2, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated(), 2, iFrostLife, new ushort[0]), true);
                        }
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            // The patch's 20-unit debuff collider copies the slime's current
                            // collider layers, and the patch ends after the same 900 frames as the
                            // decals.
                            SlipperySurface s = (SlipperySurface)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.FrostPatch, v2Pos);
                            s.colDebuffCollider = new SphereCollider(20f, Vector2.Zero, s.xTransform, 0f, s);
                            s.colDebuffCollider.ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                            s.iDeath = iFrostLife;
                            s.CreateInNetwork();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Per-frame logic, in order: apply the queued move, run the server-side despawn checks,
        /// sync the twilight layer and tick the timers. Only when no move is running and the
        /// animation is cancellable does it chase and attack, plus make a new decision once the
        /// timer expires. v2ServerPos is synced at the end.
        /// </summary>
        public override void OnUpdate()
        {
            if (!this.bInited)
            {
                this.bInited = true;
            }
            // Continues a queued move each frame; Move itself ignores frames outside the hop.
            if ((this.v2RandMoveDir != Vector2.Zero && this.iNextHardUpdate > 0) && (this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable))
            {
                this.Move(this.v2RandMoveDir);
            }
            // Despawn rules run only outside clients, which learn of the death through instruction
            // 1. Each rule returns at once so no more logic runs on the dying slime.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (Vector2.Distance(this.xOwner.xTransform.v2Pos, this.xPlayerOwner.xEntity.xTransform.v2Pos) > SlimeAI_Ally.AutoKillDistance)
                {
                    this.OnDeathOverride(null);
                    return;
                }
                else if (this.iTimeWithoutTarget >= 10f)
                {
                    this.OnDeathOverride(null);
                    return;
                }
                else if ((Program.game.xCutsceneMaster.bInCutscene) || (this.xPlayerOwner.xEntity.iFramesWithoutInput > 0x708))
                {
                    this.OnDeathOverride(null);
                    return;
                }
            }
            // Every frame, sets collider layer flag 11 while the owner is in twilight mode and
            // clears it otherwise.
            if (this.xPlayerOwner.xEntity.bInTwilightMode)
            {
                this.xOwner.xCollisionComponent.ChangeColliderLayer(Utility.AddIntFlag(this.xOwner.xCollisionComponent.ibitCurrentColliderLayer, 11));
            }
            else
            {
                this.xOwner.xCollisionComponent.ChangeColliderLayer(Utility.RemoveIntFlag(this.xOwner.xCollisionComponent.ibitCurrentColliderLayer, 11));
            }
            this.iCounter++;
            this.iNextHardUpdate--;
            // Forgets a target whose HP has reached zero.
            if ((this.xPlayerLockedOnto != null) && (this.xPlayerLockedOnto.xBaseStats.iHP <= 0))
            {
                this.xPlayerLockedOnto = null;
            }
            // Everything below is skipped while a queued move is running and cancellable, so
            // decisions are not remade in the middle of a hop.
            if (!((this.v2RandMoveDir != Vector2.Zero) && ((this.iNextHardUpdate > 0f) && this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)))
            {
                if (this.xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                {
                    int iNextUpdate;
                    // Chase branch; distances use the target's GetBelievedPosition(0.4f). With
                    // fAttackDistance at 40, over 88 the slime heads straight at the target, over
                    // 50 it blends that heading with the closest axis-aligned line, and at 50 or
                    // less it follows that line alone.
                    if ((this.xPlayerLockedOnto != null) && this.bTotallyMad)
                    {
                        float fDistance = Vector2.Distance(this.xPlayerLockedOnto.GetBelievedPosition(0.4f), this.xOwner.xTransform.v2Pos);
                        Vector2 v2Direction = this.xPlayerLockedOnto.GetBelievedPosition(0.4f) - this.xOwner.xTransform.v2Pos;
                        v2Direction.Normalize();

                        xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.UseAnimationDefault);
                        if (fDistance > (fAttackDistance * 2.2f) )
                        {
                            this.TryMove(v2Direction);

                            xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.UseAnimationDefault);
                        }
                        else if (fDistance > (fAttackDistance * 1.25f))
                        {
                            Vector2 v2StraightLine = Utility.FindClosestStraightLine(this.xOwner.xTransform.v2Pos, this.xPlayerLockedOnto.GetBelievedPosition(0.4f));

                            if (v2StraightLine != Vector2.Zero)
                            {
                                v2StraightLine.Normalize();
                            }
                            // Adding two unit vectors and renormalizing gives their bisector:
                            // (0.6,0.8) + (0,1) = (0.6,1.8), which becomes about (0.32,0.95).
                            v2Direction += v2StraightLine;

                            if (v2Direction != Vector2.Zero)
                            {
                                v2Direction.Normalize();
                            }

                            this.TryMove(v2Direction);

                            xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.UseAnimationDefault);
                        }
                        else
                        {
                            v2Direction = Utility.FindClosestStraightLine(this.xOwner.xTransform.v2Pos, this.xPlayerLockedOnto.GetBelievedPosition(0.4f));

                            if (v2Direction != Vector2.Zero)
                            {
                                v2Direction.Normalize();
                            }

                            // The direction is scaled by gap/(fMovementSpeed·24) when the gap on
                            // its axis is smaller than that. For example, speed 1 and a gap of 12
                            // give 0.5, and a gap of 0 gives a zero vector, which leaves the slime
                            // standing.
                            if (v2Direction != Vector2.Zero)
                            {
                                if (v2Direction.X != 0f)
                                {
                                    float fGapX = MathHelper.Distance(this.xOwner.xTransform.v2Pos.X, this.xPlayerLockedOnto.GetBelievedPosition(0.4f).X);
                                    if (fGapX < (((this.xOwner.xBaseStats.fMovementSpeed * 6f) * 4f)))
                                    {
                                        v2Direction *= (fGapX / (((this.xOwner.xBaseStats.fMovementSpeed * 6f) * 4f)));
                                    }
                                }
                                else
                                {
                                    float fGapY = MathHelper.Distance(this.xOwner.xTransform.v2Pos.Y, this.xPlayerLockedOnto.GetBelievedPosition(0.4f).Y);
                                    if (fGapY < ((this.xOwner.xBaseStats.fMovementSpeed * 6f) * 4f))
                                    {
                                        v2Direction *= fGapY / ((this.xOwner.xBaseStats.fMovementSpeed * 6f) * 4f);
                                    }
                                }
                            }

                            this.TryMove(v2Direction);
                        }
                        // Attacks once within 52 units and within 8 units of alignment on one
                        // axis. When aligned on X it picks attack 6 or 4 by whether the slime's Y
                        // is smaller than the target's; when aligned on Y it picks 5 or 7 by X.
                        // Each attack clears bTotallyMad and the queued move and sets the timer to
                        // 1, so a new decision follows once the animation allows it.
                        if (fDistance <= (this.fAttackDistance * 1.3f))
                        {
                            if (MathHelper.Distance(this.xOwner.xTransform.v2Pos.X, this.xPlayerLockedOnto.GetBelievedPosition(0.4f).X) < 8f)
                            {
                                if (this.xOwner.xTransform.v2Pos.Y < this.xPlayerLockedOnto.GetBelievedPosition(0.4f).Y)
                                {
                                    Program.game._Enemy_EnterAttackAnimation(this.xOwner, 6);
                                    this.bTotallyMad = false;
                                    this.v2RandMoveDir = Vector2.Zero;
                                    iNextUpdate = 1;
                                    this.iNextHardUpdate = iNextUpdate;
                                }
                                else
                                {
                                    Program.game._Enemy_EnterAttackAnimation(this.xOwner, 4);
                                    this.bTotallyMad = false;
                                    this.v2RandMoveDir = Vector2.Zero;
                                    iNextUpdate = 1;
                                    this.iNextHardUpdate = iNextUpdate;
                                }
                            }
                            else if (MathHelper.Distance(this.xOwner.xTransform.v2Pos.Y, this.xPlayerLockedOnto.GetBelievedPosition(0.4f).Y) < 8f)
                            {
                                if (this.xOwner.xTransform.v2Pos.X < this.xPlayerLockedOnto.GetBelievedPosition(0.4f).X)
                                {
                                    Program.game._Enemy_EnterAttackAnimation(this.xOwner, 5);
                                    this.bTotallyMad = false;
                                    this.v2RandMoveDir = Vector2.Zero;
                                    iNextUpdate = 1;
                                    this.iNextHardUpdate = iNextUpdate;
                                }
                                else
                                {
                                    Program.game._Enemy_EnterAttackAnimation(this.xOwner, 7);
                                    this.bTotallyMad = false;
                                    this.v2RandMoveDir = Vector2.Zero;
                                    iNextUpdate = 1;
                                    this.iNextHardUpdate = iNextUpdate;
                                }
                            }
                        }
                        // Beyond the leash the target is dropped, which ends the chase on the next
                        // frame.
                        if (fDistance > this.fFurthestAllowedDistance)
                        {
                            this.xPlayerLockedOnto = null;
                        }
                    }
                    else
                    {
                        // Not chasing: shows idle animation 0.
                        this.xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.UseAnimationDefault);
                    }

                    // Decision point, reached when the queued move's timer has run out.
                    if (this.iNextHardUpdate <= 0)
                    {
                        // Waypoints within 15 units count as reached and are removed. The first
                        // farther one becomes a 40-frame move, and the method returns at once,
                        // before the enemy search and the v2ServerPos sync.
                        while (this.lv2PathFindingPositions.Count > 0)
                        {
                            if (Vector2.Distance(this.lv2PathFindingPositions[0], this.xOwner.xTransform.v2Pos) < 15f)
                            {
                                this.lv2PathFindingPositions.RemoveAt(0);
                            }
                            else
                            {
                                this.iNextHardUpdate = 40;
                                this.v2RandMoveDir = this.lv2PathFindingPositions[0] - this.xOwner.xTransform.v2Pos;
                                this.v2RandMoveDir.Normalize();
                                this.xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                                return;
                            }
                        }
                        this.iNextHardUpdate = 10;
                        Program .GetTheGame();
                        Item item = null;
                        WorldActor actor = null;
                        // Finds the nearest enemy within 200 units of the slime, measured to
                        // hitboxes. It is rejected if it is more than 300 units from the owner or
                        // is a Chicken.
                        WorldActor actor2 = Program.GetTheGame()._Enemies_GetClosestEnemyByDistanceToHitbox(this.xOwner.xTransform.v2Pos, 200f, this.xOwner.xCollisionComponent.xMovementCollider);
                        float fEnemyDistance = 9999f;
                        if (actor2 != null)
                        {
                            fEnemyDistance = Vector2.Distance(actor2.xTransform.v2Pos, this.xPlayerOwner.xEntity.xTransform.v2Pos);
                            if ((fEnemyDistance > 300f) || ((actor2 as Enemy).enType == EnemyCodex.EnemyTypes.Chicken))
                            {
                                actor2 = null;
                            }
                        }
                        actor = actor2;
                        Random randomInLogic = Program.game.randomInLogic;
                        // A slime with no current target becomes mad at once on finding one; one
                        // that already had a target has a 1-in-4 chance per decision.
                        if ((this.xPlayerLockedOnto == null) && (actor != null))
                        {
                            this.bTotallyMad = true;
                        }
                        else if ((actor != null) && (randomInLogic.Next(4) == 0))
                        {
                            this.bTotallyMad = true;
                        }
                        if (actor != null)
                        {
                            this.iTimeWithoutTarget = 0;
                            this.xPlayerLockedOnto = actor;
                            this.xItemLockedOnto = null;
                            float fTargetDistance = Vector2.Distance(this.xPlayerLockedOnto.GetBelievedPosition(0.4f), this.xOwner.xTransform.v2Pos);

                            // A calm slime turns mad within 30 units. Otherwise a 1-in-3 chance
                            // drifts it toward the target for 56 frames, and failing that it
                            // idles.
                            if (!this.bTotallyMad)
                            {
                                if (fTargetDistance <= 30f)
                                {
                                    this.bTotallyMad = true;
                                }
                                else if (randomInLogic.Next(3) == 0)
                                {
                                    this.iNextHardUpdate = 0x38;
                                    Vector2 v2ToTarget = this.xPlayerLockedOnto.GetBelievedPosition(0.4f) - this.xOwner.xTransform.v2Pos;
                                    v2ToTarget.Normalize();
                                    // Each component of the target heading is scaled by a random
                                    // 0.5 to 1, then the result is normalized. For example,
                                    // heading (0.6,0.8) with factors 1 and 0.5 gives (0.6,0.4),
                                    // which becomes about (0.83,0.55), a skewed approach that
                                    // never flips sign.
                                    this.v2RandMoveDir = new Vector2((((float)randomInLogic.NextDouble()) / 2f) + 0.5f, (((float)randomInLogic.NextDouble()) / 2f) + 0.5f);
                                    this.v2RandMoveDir.X *= v2ToTarget.X;
                                    this.v2RandMoveDir.Y *= v2ToTarget.Y;
                                    this.v2RandMoveDir.Normalize();
                                    this.xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                                }
                                else
                                {
                                    this.xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                                    this.v2RandMoveDir = Vector2.Zero;
                                }
                            }
                        }
                        else if (item != null)
                        {
                            this.xItemLockedOnto = item;
                            this.xPlayerLockedOnto = null;
                        }
                        else
                        {
                            // No target: count toward the despawn limit, then pick an idle
                            // behaviour.
                            this.iTimeWithoutTarget++;
                            Rectangle recCurrentBounds = Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds;
                            // Outside the level bounds the slime heads for their centre for 70 to
                            // 109 frames.
                            if (!recCurrentBounds.Contains((int)this.xOwner.xTransform.v2Pos.X, (int)this.xOwner.xTransform.v2Pos.Y))
                            {
                                this.iNextHardUpdate = 70 + randomInLogic.Next(40);
                                this.v2RandMoveDir = new Vector2(recCurrentBounds.Center.X, recCurrentBounds.Center.Y) - this.xOwner.xTransform.v2Pos;
                                this.v2RandMoveDir.Normalize();
                            }
                            else if (randomInLogic.Next(20) == 1)
                            {
                                // A 1-in-20 chance starts a 120-frame wander in a random
                                // direction; otherwise the slime stands for 10 frames before
                                // deciding again.
                                this.iNextHardUpdate = 120;
                                if (actor != null)
                                {
                                    this.iNextHardUpdate = 40;
                                }
                                this.v2RandMoveDir = new Vector2(-1f + (((float)randomInLogic.NextDouble()) * 2f), -1f + (((float)randomInLogic.NextDouble()) * 2f));
                                this.v2RandMoveDir.Normalize();
                            }
                            else
                            {
                                this.iNextHardUpdate = 10;
                                this.v2RandMoveDir = Vector2.Zero;
                            }
                        }
                    }
                }
            }
            // Copies the position into v2ServerPos at the end of every update that gets this far.
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }
    }
}
