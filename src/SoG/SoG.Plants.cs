/*
 * Drives a plant spore spell. The spore drifts by v2DirSpeed each frame while a render offset
 * lifts it and then lowers it, timed to touch down near iTimeBeforePlant frames; on landing it
 * snaps to v2TargetPlace and switches to its landing animations. Animation callbacks carry a value
 * that destroys the spore, queues it for recall, or turns its attack colliders on or off outside
 * client role. Recall replaces the spore with a thorn of type enToSpawn and hands it to any
 * SeasonChangeBagman in the spore's place. Server instructions remove or explode the spore, and
 * clients run extra updates to catch up.
 */
using System; //Required for basic operations.
using System.Collections.Generic; //Required for some collections.
using Microsoft.Xna.Framework; //Required for basic math superstructures.
using Microsoft.Xna.Framework.Graphics; //Required for sprites.
namespace SoG {
    public class _EnemySpells_ThornSpore : ISpellInstance {
        public enum State : int { Spore, Landed }
        public _EnemySpells_ThornSpore.State enState;
        /// <summary>
        /// Counts Update calls while in the Spore state, starting at 0, and is reset to 0 on
        /// landing so the Landed state can time its next animation switch.
        /// </summary>
        public int iCounter;
        public ushort iDynamicID;
        /// <summary>
        /// Only passed on through SetReplicationInfo when Recall spawns a DamagingThorn_Spawner.
        /// </summary>
        public int iReplicatingThorn_Amount, iReplicatingThorn_SpawnTime;
        /** <summary> The location of the Spore when it arrives into the ground.</summary>. */
        public Vector2 v2TargetPlace;
        /** <summary> The starter speed applied to the Spore as it is summoned (can be diagonal).</summary>. */
        public Vector2 v2DirSpeed;
        /** <summary> The status multiplied to health. DEFAULT: 1.0 = 1.0x </summary>. */
        public float fHPMultiplier = 1.0f;
        /** <summary> The status multiplied to damage. DEFAULT: 1.0 = 1.0x </summary>. */
        public float fATKMultiplier = 1.0f;
        
        /** <summary> Time in frames the Spore takes from being summoned until it lands on the ground.</summary>. */
        public int iTimeBeforePlant = 120;
        /// <summary>
        /// Its base damage is copied into the spawned thorn and its colliders are toggled by
        /// animation callbacks, so outside client role it must be set before either happens.
        /// </summary>
        public AttackPhase xAttackPhasePlayer;
        public StaticRenderComponent rcShadow;
        private bool bDying = false;
        /// <summary>
        /// Frames left until self-destruction; 0 means no countdown is running, and Kill sets it to
        /// 10.
        /// </summary>
        public int iAutoDeath = 0;
        private int iExistTimer;
        /// <summary>
        /// Vertical speed of the render offset: negative values lift the spore, and decay pulls the
        /// speed through zero before the descent begins.
        /// </summary>
        public float fYSpeed = -2.0f;
        /// <summary>
        /// Latched once the descent speed catches up with the rate needed to land on time; after
        /// that the speed stays fixed.
        /// </summary>
        public bool bReachedRequiredSpeed = false;
        public int iAttackCooldown = 0;

        /** <summary> The entity type that gets spawned from this Spore.</summary>. */
        public DynamicEnvironmentCodex.ObjectTypes enToSpawn = DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_Spawner;
        public float fVirtualHeightOverride = -18477f;
        /** <summary> The default collisional-bits layer of a spawned entity from a spore.</summary>. */
        public int iBitLayers = 1;
        public int iThornAppearDelay = 60;
        /// <summary>
        /// Extra Update calls the client still owes; ClientUpdate spends one per frame.
        /// </summary>
        public int iClientDelayToCover = 0;
        public override void Init(InMessage msg, params float[] p_afInitFloats) {
            new Vector2(p_afInitFloats[0], p_afInitFloats[1]);
            enState = State.Spore;
        }
        /// <summary>
        /// Dispatches on the first alterable value: 0 destroys, 10 queues a recall, 1 registers the
        /// attack phase and 2 unregisters it; any other value does nothing.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns) {

            if (xIns.xEvent.afAlterableValues[0] == 0.0f) {
                this.bToBeDestroyed = true; //Self-destroy.
            }
            else if (xIns.xEvent.afAlterableValues[0] == 10.0f) {
                Program.game.xEntityMaster.lxToRecall.Add(this); //Recall from entity-master.
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1.0f) {
                if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) {
                    this.xAttackPhasePlayer.RegisterCurrent();

                    // The collider offsets are mirrored on x by the active animation: with
                    // animation 3 both colliders sit at x −7, otherwise at x 10. Colliders 0 and 1
                    // are indexed directly, so the registered phase must hold at least two.
                    if (this.xRenderComponent.iActiveAnimation == 3) {
                        this.xAttackPhasePlayer.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(-7.0f, -6.0f);
                        this.xAttackPhasePlayer.lxCurrentColliders[1].xLocalTransform.v2Pos = new Vector2(-7.0f, 9.0f);
                    }
                    else {
                        this.xAttackPhasePlayer.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(10.0f, -5.0f);
                        this.xAttackPhasePlayer.lxCurrentColliders[1].xLocalTransform.v2Pos = new Vector2(10.0f, 9.0f);
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2.0f) {
                if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) {
                    this.xAttackPhasePlayer.UnregisterCurrent();
                    // Clearing the hit list after unregistering lets the next registration hit the
                    // same entities again.
                    this.xAttackPhasePlayer.lxHitEntities.Clear();
                }
            }
        }

        /// <summary>
        /// Instruction 0 removes the spore with a poof effect at its position and forwards the same
        /// instruction id to clients; instruction 1 switches to the exploding animation.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams) {
            if (byInstructionID == 0) {
                this.bToBeDestroyed = true; //Self-destroy.
                Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectA, RenderMaster.SubRenderLayer.Sorted, Level.WorldRegion.NotLoaded));
                SendClientInstruction(0);
            }
            else if (byInstructionID == 1) {
                this.Explode();
            }

        }
        public override void Recall() {
            // Because bToBeDestroyed is set first, a second call returns here, so the thorn is
            // spawned only once.
            if (this.bToBeDestroyed) { return; }
            this.bToBeDestroyed = true;
            // Client-side creation is switched off while the thorn is spawned; neither branch
            // returns early, so the flag is re-enabled after either one.
            DynamicEnvironmentCodex.bClientCreationEnabled = false;
            if (this.enToSpawn == DynamicEnvironmentCodex.ObjectTypes.DamagingThorn_Spawner) {
                // The thorn takes the spore's dynamic ID, position, virtual height and bit layers;
                // for spawner thorns the replication count and spawn time are applied next.
                ReplicatingThorn xSpawned = (ReplicatingThorn)Program.game._EntityMaster_AddDynamicEnvironment(this.iDynamicID, this.enToSpawn, this.xTransform.v2Pos, this.xRenderComponent.fVirtualHeight, this.iBitLayers);
                xSpawned.SetReplicationInfo(this.iReplicatingThorn_Amount, this.iReplicatingThorn_SpawnTime);
                // Damage is copied only outside client role, the only case where
                // xAttackPhasePlayer is read here.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) { xSpawned.xAttackPhase.xStats.iBaseDamage = this.xAttackPhasePlayer.xStats.iBaseDamage; }
                xSpawned.SetDelay(this.iThornAppearDelay);
                // If a SeasonChangeBagman exists, the spore's entry in its affected list is
                // swapped for the new thorn.
                var xBag = Program.game._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();
                if (xBag != null) {
                    xBag.dxenAffectedEntities.Remove(this); //Remove Spore from active list.
                    xBag.AddAffectedEntity(xSpawned); //Add spawn in instead.
                }
            }
            else if (this.enToSpawn == DynamicEnvironmentCodex.ObjectTypes.DamagingThorn) {
                // Same steps as the spawner branch but without replication info. Any other
                // enToSpawn value spawns nothing, though the spore is still marked destroyed.
                DamagingCrateArchetype xSpawned = (DamagingCrateArchetype)Program.game._EntityMaster_AddDynamicEnvironment(this.iDynamicID, this.enToSpawn, this.xTransform.v2Pos, this.xRenderComponent.fVirtualHeight, this.iBitLayers);
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) { xSpawned.xAttackPhase.xStats.iBaseDamage = this.xAttackPhasePlayer.xStats.iBaseDamage; }
                xSpawned.SetDelay(this.iThornAppearDelay);
                var xBag = Program.game._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();
                if (xBag != null) {
                    xBag.dxenAffectedEntities.Remove(this); //Remove Spore from active list.
                    xBag.AddAffectedEntity(xSpawned); //Add spawn in instead.
                }
            }
            DynamicEnvironmentCodex.bClientCreationEnabled = true;
        }
        public override void ClientUpdate() {
            this.Update();
            // With iClientDelayToCover at 3, the next three client frames each run two updates,
            // and later frames run one.
            if (this.iClientDelayToCover > 0) { this.iClientDelayToCover--; this.Update(); } //Cover additional ticks to catch up with the server.
        }
        /// <summary>
        /// The fade and the countdown both last 10 frames, so the spore is flagged for destruction
        /// as its alpha reaches 0.
        /// </summary>
        public void Kill() {
            this.iAutoDeath = 10;
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.xRenderComponent, 10, 1.0f, 0.0f), false);
        }
        private void Explode() {
            this.xRenderComponent.SwitchAnimation(104);
        }
        public override void Update() {

            // The countdown runs before the bDying and bToBeDestroyed checks, so a killed spore
            // keeps counting down.
            if (this.iAutoDeath > 0) {
                this.iAutoDeath--;
                if (this.iAutoDeath == 0) { this.bToBeDestroyed = true; }
            }
            if (this.bDying) { return; }
            if (this.bToBeDestroyed) { return; }
            ++this.iExistTimer;
            if (this.enState == State.Spore) {

                // The shadow is created on the first spore-state update and follows the same
                // transform; OnDestroy unregisters it.
                if (this.rcShadow == null) { this.rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Moss/Attack/Spore/Shadow"), this.xTransform); Program.game.xRenderMaster.RegisterShadowLayer(this.rcShadow, 60); }
                this.xTransform.v2Pos += this.v2DirSpeed;
                this.xTransform.v2ServerPos = this.xTransform.v2Pos;

                if (this.fYSpeed < 0.0f) {
                    // Rising phase: each frame the speed decays by 3% and gains 0.01, so −2.0
                    // becomes −1.93 and then about −1.862, until it is no longer negative.
                    this.fYSpeed *= 0.97f;
                    this.fYSpeed += 0.01f;
                    this.xRenderComponent.v2OffsetRenderPos.Y += this.fYSpeed;
                }
                else if (this.xRenderComponent.v2OffsetRenderPos.Y < (float)0.0f) {
                    if (!this.bReachedRequiredSpeed) {
                        // Falling phase: the remaining height is divided by the frames left. For
                        // example, an offset of −40 with iTimeBeforePlant 120 and iCounter 80
                        // needs 1.0 per frame; the speed eases toward that by a 0.1 lerp plus 0.01
                        // and is clamped once it gets there.
                        int iActualEstimatedTime = this.iTimeBeforePlant - iCounter;
                        float fSpeedRequired = (float)(-this.xRenderComponent.v2OffsetRenderPos.Y) / iActualEstimatedTime;
                        if (this.fYSpeed < fSpeedRequired) {
                            this.fYSpeed = MathHelper.Lerp(this.fYSpeed, fSpeedRequired, (float)0.1f);
                            this.fYSpeed += 0.01f;
                            if (this.fYSpeed >= fSpeedRequired) { this.fYSpeed = fSpeedRequired; this.bReachedRequiredSpeed = true; }
                        }
                    }
                    this.xRenderComponent.v2OffsetRenderPos.Y += this.fYSpeed;
                    if (this.xRenderComponent.v2OffsetRenderPos.Y >= (float)0.0f) {
                        // On reaching the ground the spore snaps to v2TargetPlace instead of its
                        // drifted position, clears the offset and restarts iCounter for the Landed
                        // state.
                        this.xTransform.v2Pos = this.v2TargetPlace; this.xRenderComponent.v2OffsetRenderPos.Y = 0;
                        this.enState = State.Landed;
                        this.iCounter = 0;
                        this.xRenderComponent.SwitchAnimation(101);
                    }
                }
                
            
            }
            else if (this.enState == State.Landed) {
                // iCounter was reset to 0 on landing and incremented at the end of that frame, so
                // this fires on the fourth update after the landing frame.
                if (this.iCounter == 4) {
                    this.xRenderComponent.SwitchAnimation(104);
                }
            }
            this.iCounter++;


        }
        public override void UpdatePosition() {
            // Only clients push the transform here; other roles return at once.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) { return; }
            this.xTransform.DoPush(1.0f);
        }
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) {
            // A hit on anything with stats sets bDidHitMonster; a null xBaseStats leaves it
            // unchanged.
            if (xBaseStats != null) { this.bDidHitMonster = true; }
        }
        public override void OnDestroy() {
            base.OnDestroy();
            // The shadow is still null if the spore was destroyed before its first spore-state
            // update.
            if (this.rcShadow != null) { this.rcShadow.Unregister(); }
        }
    }
}
