/*
 * Runs a moss-clump spell as a small state machine. It can be an airborne spore arcing onto a
 * target spot, a glowing pre-vine that blows up near players or after a delay, or a rooted vine
 * that lashes at nearby targets. Update drives it every frame, but only the non-client side makes
 * proximity, targeting and recall decisions. Clients follow through SendClientInstruction and
 * InstructionsFromServer. Animation callbacks carry the timing: they toggle the lash colliders,
 * destroy the instance, or queue Recall, which spawns a circular explosion carrying this spell's
 * damage.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Behaviours;

namespace SoG {
   public class _EnemySpells_MossClumpSporeVine : ISpellInstance {
        /// <summary>
        /// Animation ids of the vine. The lashes follow the facing order, 1 right and 3 left.
        /// </summary>
        public enum SporeVineAnimations : ushort
        {
            AttackRight = 1,
            Die = 2,
            AttackLeft = 3,
            Frozen = 4,
            Glow = 5,
            Carnivore = 6,
        }

        public enum State { Spore, PreVine, Vine, Exploding }
        /// <summary>
        /// Public so the creator can set another start state; Init overwrites it with Vine.
        /// </summary>
        public State enState = State.Vine;
        /// <summary>
        /// Frames spent in the current Spore or PreVine phase; reset to 0 on landing and
        /// incremented at the end of each Update.
        /// </summary>
        public int iCounter;
        public Vector2 v2TargetPlace;
        public Vector2 v2DirSpeed;
        /// <summary>
        /// Vertical render-offset speed per frame; negative lifts the sprite, so a spore starts by
        /// rising.
        /// </summary>
        public float fYSpeed = -2.0f;
        /// <summary>
        /// Frame by which a falling spore should touch the ground; used to pace the descent.
        /// </summary>
        public int iTimeBeforePlant = 120;

        public AttackPhase xAttackPhasePlayer;
        public StaticRenderComponent rcShadow;
        public MossClumpAI xOwnerBehaviour;
        private bool bDying;
        public int iAutoDeath;
        public bool bReachedRequiredSpeed;

        private int iRemoveAPCountDown;
        /// <summary>
        /// Collision layers copied onto the collider of the explosion spawned in Recall.
        /// </summary>
        public int iBitLayers = 1;

        private bool bPassive;
        private int iCounterAtLastAttack;
        /// <summary>
        /// Minimum number of frames between two vine lashes, measured against iExistTimer.
        /// </summary>
        public int iAttackCooldown;
        private int iExistTimer;
        public WorldActor xOverrideTarget;

        public SphereCollider colDisarmCollider;

        /// <summary>
        /// Needs at least two floats, because indices 0 and 1 are read; the spell always starts as
        /// a rooted vine whatever is passed.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            Vector2 direction = new Vector2(p_afInitFloats[0], p_afInitFloats[1]);
            enState = State.Vine;
        }

        /// <summary>
        /// Dispatches on the first alterable value of the animation event: 0 destroys, 10 ends an
        /// explosion, and 1 and 2 open and close a lash hit window (server or host only).
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                bToBeDestroyed = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 10)
            {
                // The visual spore burst; damage comes from the explosion spawned in Recall, which
                // only the non-client side queues.
                SortedAnimated xEff = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionMossSpore,
                    RenderMaster.SubRenderLayer.Sorted, Level.WorldRegion.NotLoaded));
                bToBeDestroyed = true;
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) Program.game.xEntityMaster.lxToRecall.Add(this);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1 && Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Collider offsets depend on facing: animation 3 (AttackLeft) puts both hit
                // spheres 7 units left of the vine, the other lash puts them 10 units right, at
                // two heights.
                xAttackPhasePlayer.RegisterCurrent();
                if (xRenderComponent.iActiveAnimation == 3) //left
                {
                    xAttackPhasePlayer.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(-7, -6);
                    xAttackPhasePlayer.lxCurrentColliders[1].xLocalTransform.v2Pos = new Vector2(-7, 9);
                }
                else
                {
                    xAttackPhasePlayer.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(10, -5);
                    xAttackPhasePlayer.lxCurrentColliders[1].xLocalTransform.v2Pos = new Vector2(10, 9);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2 && Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xAttackPhasePlayer.UnregisterCurrent();
                // Clearing the hit list lets the next lash hit the same entities again.
                xAttackPhasePlayer.lxHitEntities.Clear();
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 mirrors OnHitByAttack (poof and removal); 1 mirrors Explode.
            if (byInstructionID == 0)
            {
                bToBeDestroyed = true;
                SortedAnimated xEff = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectA,
                    RenderMaster.SubRenderLayer.Sorted, Level.WorldRegion.NotLoaded));
                this.SendClientInstruction(0);
            }
            else if (byInstructionID == 1)
            {
                Explode();
            }
        }

        /// <summary>
        /// Spawns a circular explosion at the vine's position with this spell's base damage,
        /// breaking power 2, knockback 20 and radius 20. It then removes v2TargetPlace from the
        /// owner's occupied vine spots.
        /// </summary>
        public override void Recall()
        {
            _EnemySpells_ArbitraryCircularExplosion spell = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularExplosion, GetTrueOwner(), xTransform.v2Pos);
            spell.xAttackPhasePlayer.xStats.iBaseDamage = this.xAttackPhasePlayer.xStats.iBaseDamage;
            spell.xAttackPhasePlayer.xStats.iBreakingPower = 2;
            spell.xAttackPhasePlayer.xStats.fKnockBack = 20.0f;
            spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = this.iBitLayers;
            (spell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 20.0f;
            if (xOwnerBehaviour != null)
            {
                xOwnerBehaviour.lv2OccupiedVineSpots.Remove(this.v2TargetPlace);
            }
        }

        public override void ClientUpdate() { Update(); }

        /// <summary>
        /// A rooted vine plays its Die animation and freezes Update through bDying. Any other state
        /// fades out over 10 frames, matching the 10-frame iAutoDeath countdown that then destroys
        /// it.
        /// </summary>
        public void Kill()
        {
            if (enState == State.Vine)
            {
                xRenderComponent.SwitchAnimation((ushort)SporeVineAnimations.Die);
                bDying = true;
                return;
            }
            iAutoDeath = 10;
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xRenderComponent, 10, 1.0f, 0), false);
        }

        /// <summary>
        /// Server-side lash logic for the rooted vine: picks a random target within 40 units and
        /// lashes toward its side if the target's hitbox is closer than 20 units.
        /// </summary>
        public void UpdateBronze()
        {
            Game1 xGame = Program.GetTheGame();
            
            if (iRemoveAPCountDown > 0)
            {
                iRemoveAPCountDown--;
                if (iRemoveAPCountDown == 0)
                {
                    xAttackPhasePlayer.UnregisterCurrent();
                    xAttackPhasePlayer.lxHitEntities.Clear();
                }
            }
            float fDist = Vector2.Distance(xTransform.v2Pos, xSpellOwner.xTransform.v2Pos);
            // The vine stays idle while passive or while a player owner is not fully targetable.
            bool bBurried = bPassive || (xSpellOwner.enEntityType == EntityType.Player && (xSpellOwner as PlayerEntity).enTargetable != PlayerEntity.Targetable.Full);
            // Cooldown example: last lash at frame 100 with a 60-frame cooldown allows the next
            // one from iExistTimer 161.
            if (bBurried == false && bPassive == false && iCounterAtLastAttack + iAttackCooldown < iExistTimer)
            {
                {
                    List<WorldActor> lxPotential = Program.game._Enemy_GetTargetList(null, true);
                    for (int i = 0; i < lxPotential.Count; i++)
                    {
                        if (Vector2.Distance(lxPotential[i].xTransform.v2Pos, xTransform.v2Pos) > 40.0f)
                        {
                            // Decrementing i after RemoveAt keeps the loop from skipping the
                            // element that shifts into the freed slot.
                            lxPotential.RemoveAt(i--);
                        }
                    }
                    // Leaving before the cooldown stamp means the search is retried on the next
                    // frame.
                    if (lxPotential.Count == 0) return; //return has to come before iCounterAtLastAttack being updated.
                    WorldActor xSelected = lxPotential[CAS.RandomInLogic.Next(lxPotential.Count)];
                    if (xSelected != null)
                    {
                        xOverrideTarget = xSelected;
                        Vector2 v2OverridenTargetsPosition = Vector2.Zero;
                        if (xOverrideTarget.enEntityType == EntityType.Player)
                        {
                            // If the player's hitbox fails the prerequisite check against the lash
                            // collider, the target is dropped and the cooldown is not consumed.
                            if ((xOverrideTarget as PlayerEntity).xCollisionComponent.lxHitboxColliders[0].ComparePrerequisites(xAttackPhasePlayer.lxCurrentColliders[0]) == false)
                            {
                                xOverrideTarget = null;
                                return;
                            }
                            v2OverridenTargetsPosition = (xOverrideTarget as PlayerEntity).xCollisionComponent.GetClosestPositionToHitbox(xTransform.v2Pos);
                        }
                        else if (xOverrideTarget.enEntityType == EntityType.NPC)
                        {
                            // Entity types other than Player and NPC leave the point at
                            // Vector2.Zero, so the distance check then uses the world origin.
                            v2OverridenTargetsPosition = (xOverrideTarget as Enemy).xCollisionComponent.GetClosestPositionToHitbox(xTransform.v2Pos);
                        }
                        float fDistToT = Vector2.Distance(v2OverridenTargetsPosition, xTransform.v2Pos);
                        if (fDistToT < 20.0f)
                        {
                            // Facing is chosen from the target's centre, not from the closest
                            // hitbox point.
                            bool bRight = xOverrideTarget.xTransform.v2Pos.X > xTransform.v2Pos.X;
                            if (bRight)
                            {
                                // IgnoreIfPlaying keeps an ongoing lash from restarting.
                                xRenderComponent.SwitchAnimation((ushort)SporeVineAnimations.AttackRight, Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            else
                            {
                                xRenderComponent.SwitchAnimation((ushort)SporeVineAnimations.AttackLeft, Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            iCounterAtLastAttack = iExistTimer;
                            xOverrideTarget = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Guarded so repeated calls, such as several players in range during one frame, switch the
        /// animation and notify clients only once.
        /// </summary>
        private void Explode()
        {
            if (enState == State.Exploding) return;
            enState = State.Exploding;
            xRenderComponent.SwitchAnimation((ushort)SporeVineAnimations.Frozen);
            SendClientInstruction(1);
        }

        public override void Update()
        {
            int iVersionControl = 1;
            // Created lazily on the first Update, so the collider is attached to the transform
            // that exists by then.
            if (colDisarmCollider == null)
            {
                colDisarmCollider = new SphereCollider(10.0f, Vector2.Zero, xTransform, 0, this);
                colDisarmCollider.xBaseStats = new BaseStats(this);
            }
            if (iAutoDeath > 0)
            {
                // The countdown still runs while dying, so a Kill on a non-vine state finishes
                // even though the rest of Update is skipped.
                iAutoDeath--;
                if (iAutoDeath == 0) bToBeDestroyed = true;
            }

            if (bDying)
            {
                return;
            }
            if (this.bToBeDestroyed) return;

            // Lifetime in live frames; the lash cooldown compares against it.
            iExistTimer++;
            if (enState == State.Spore)
            {
                if (rcShadow == null)
                {
                    // The shadow follows the same transform but stays on the ground, because only
                    // the sprite's render offset moves vertically.
                    rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Moss/Attack/Spore/Shadow"), xTransform);
                    Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);
                }
                // Horizontal travel; mirroring v2ServerPos keeps the transform's server position
                // equal to the local one.
                xTransform.v2Pos += v2DirSpeed;
                xTransform.v2ServerPos = xTransform.v2Pos;

                if (fYSpeed < 0)
                {
                    // Rise phase: a speed of -2 becomes -1.93 after one frame, and so on, until it
                    // turns non-negative at the apex.
                    fYSpeed *= 0.97f;
                    fYSpeed += 0.01f;
                    xRenderComponent.v2OffsetRenderPos.Y += fYSpeed;
                }
                else if (xRenderComponent.v2OffsetRenderPos.Y < 0)
                {
                    if (bReachedRequiredSpeed == false)
                    {
                        // Descent is paced to land at iTimeBeforePlant. For example, a height of
                        // 30 with 50 frames left needs 0.6 per frame; the speed eases toward that
                        // by 10 percent plus 0.01 each frame, then locks once reached.
                        int iTimeLeft = iTimeBeforePlant - iCounter;
                        float fRequiredYSpeed = -xRenderComponent.v2OffsetRenderPos.Y / iTimeLeft;
                        if (fYSpeed < fRequiredYSpeed)
                        {
                            fYSpeed = MathHelper.Lerp(fYSpeed, fRequiredYSpeed, 0.1f);
                            fYSpeed += 0.01f;
                            if (fYSpeed >= fRequiredYSpeed)
                            {
                                fYSpeed = fRequiredYSpeed;
                                bReachedRequiredSpeed = true;
                            }
                        }
                    }
                    xRenderComponent.v2OffsetRenderPos.Y += fYSpeed;
                    if (xRenderComponent.v2OffsetRenderPos.Y >= 0)
                    {
                        if (iVersionControl == 0)
                        {
                            this.bToBeDestroyed = true;
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) Program.game.xEntityMaster.lxToRecall.Add(this);
                            SortedAnimated xEff = Program.game._EffectMaster_AddEffect(
                                new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionRed,
                                RenderMaster.SubRenderLayer.Sorted, Level.WorldRegion.NotLoaded));
                            xEff.xRenderComponent.fScale = 1.5f;
                        }
                        else
                        {
                            // On touchdown the spore snaps to its target spot, so drift from
                            // v2DirSpeed does not offset where the vine appears.
                            xTransform.v2Pos = v2TargetPlace;
                            xRenderComponent.v2OffsetRenderPos.Y = 0;
                            enState = State.PreVine;
                            iCounter = 0;
                            xRenderComponent.SwitchAnimation((ushort)SporeVineAnimations.Glow);
                            if (iVersionControl == 2)
                            {
                                Program.game.xCollisionMaster.RegisterHitboxCollider(colDisarmCollider, Collider.ColliderLayers.Enemies, false);
                            }
                        }
                    }
                }
            }
            else if (enState == State.PreVine)
            {
                if (iVersionControl == 1)
                {
                    // From frame 20 the server blows up the pre-vine as soon as any player stands
                    // within 15 units of its spot.
                    if (iCounter >= 20)
                    {
                        float fMaxDist = 15.0f;
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            foreach (PlayerView xPlayerView in Program.game.dixPlayers.Values)
                            {
                                if (Vector2.Distance(xPlayerView.xEntity.xTransform.v2Pos, v2TargetPlace) <= fMaxDist)
                                {
                                    this.Explode();
                                }
                            }
                        }
                    }
                    if (iCounter == 40)
                    {
                        xRenderComponent.SwitchAnimation((ushort)SporeVineAnimations.Carnivore);
                    }
                }
                // With iVersionControl at 1, the pre-vine explodes at frame 60 at the latest.
                if (iCounter >= 60)
                {
                    if (iVersionControl == 1)
                    {
                        this.Explode();
                    }
                    else
                    {
                        float fMaxDist = 15.0f;
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            foreach (PlayerView xPlayerView in Program.game.dixPlayers.Values)
                            {
                                if (Vector2.Distance(xPlayerView.xEntity.xTransform.v2Pos, v2TargetPlace) <= fMaxDist)
                                {
                                    this.bToBeDestroyed = true;
                                    Program.game.xEntityMaster.lxToRecall.Add(this);
                                    SortedAnimated xEffe = Program.game._EffectMaster_AddEffect(
                                        new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionRed,
                                        RenderMaster.SubRenderLayer.Sorted, Level.WorldRegion.NotLoaded));
                                    xEffe.xRenderComponent.fScale = 1.5f;
                                    this.SendClientInstruction(1);
                                    return;
                                }
                            }
                        }                        
                        if (iCounter >= 270)
                        {
                            this.xRenderComponent.v2OffsetRenderPos.X = 1.0f;
                            // Shakes the sprite by alternating the offset every two frames:
                            // counters 270 and 271 give +1, 272 and 273 give -1.
                            if (iCounter / 2 % 2 == 0) this.xRenderComponent.v2OffsetRenderPos.X = -1.0f;
                        }
                        if (iCounter >= 300)
                        {
                            this.bToBeDestroyed = true;
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) Program.game.xEntityMaster.lxToRecall.Add(this);
                            SortedAnimated xEff = Program.game._EffectMaster_AddEffect(
                                new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionRed,
                                RenderMaster.SubRenderLayer.Sorted, Level.WorldRegion.NotLoaded));
                            xEff.xRenderComponent.fScale = 1.5f;
                        }
                    }
                }
            }
            else if (enState == State.Vine && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Clients never run the lash logic; they follow it through animation changes.
                UpdateBronze();
            }
            iCounter++;
        }

        /// <summary>
        /// Any hit removes the spell with a poof and tells clients to do the same through
        /// instruction 0.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            this.bToBeDestroyed = true;
            SortedAnimated xEff = Program.game._EffectMaster_AddEffect(
                new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectA,
                RenderMaster.SubRenderLayer.Sorted, Level.WorldRegion.NotLoaded));
            this.SendClientInstruction(0);
        }

        public override void UpdatePosition()
        {
            // Only clients push the transform; the server and host return without moving it.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) return;
            xTransform.DoPush(1f);
        }

        /// <summary>
        /// Only hits on something with base stats set bDidHitMonster.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats) { if (xBaseStats != null) bDidHitMonster = true; }

        /// <summary>
        /// Releases the lazily created disarm collider and spore shadow, if they were ever made.
        /// </summary>
        public override void OnDestroy()
        {
             base.OnDestroy();
             if (colDisarmCollider != null) Program.game.xCollisionMaster.UnregisterCollider(colDisarmCollider);
             if (rcShadow != null) rcShadow.Unregister();
        }
   }
}
