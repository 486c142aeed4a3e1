/*
 * Runs a vine slam attack that is driven almost entirely by animation callbacks, with SetInfo
 * needing to be called first because it creates both static colliders and the attack phase the
 * callbacks use. On the server, callback 5 picks a slam direction, builds the attack collider and
 * sends that direction to clients, whose InstructionsFromServer builds the same collider. Callback
 * 0 then registers the attack for two Update calls, shakes the camera, spawns a crack and dust,
 * and starts a smoke sweep along a per-direction point table that Update continues. The other
 * callbacks loop the idle animation, reshape or disable the colliders, queue the instance for
 * recall, or mark it destroyed and leave a hole. Recall spawns a circular explosion on
 * non-clients, and OnDestroy unregisters both colliders and the attack phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_GiantVineSlam : ISpellInstance
    {
        /// <summary>
        /// Read and reassigned by callback 5 when byOverrideDirection is 4, so it must be non-null
        /// by then because its position is read without a check.
        /// </summary>
        public WorldActor xPriorityTarget = null;
        /// <summary>
        /// The value 4 means the direction is chosen from target positions in callback 5; any other
        /// value is used directly as the slam direction.
        /// </summary>
        public byte byOverrideDirection = 4;
        /// <summary>
        /// When not None, callback 0 spawns this effect at the slam, offset by the per-direction
        /// look offset.
        /// </summary>
        public SortedAnimated.SortedAnimatedEffects enCrackEffect = SortedAnimated.SortedAnimatedEffects.None;
        /// <summary>
        /// Registered but inactive from SetInfo; callback 4 resizes and activates it, and callback
        /// 3 deactivates it.
        /// </summary>
        public BoxCollider colMovementCollider = null;
        /// <summary>
        /// Active from SetInfo until callback 3, on the single layer built by CreateIntMask(14).
        /// </summary>
        public BoxCollider colProvisoryCollider = null;
        public int iDespawnAt = 60;

        /// <summary>
        /// Owns the directional box collider that ChangeDirectionForColliders appends; callback 0
        /// and Recall both read lxCurrentColliders[0] from it.
        /// </summary>
        public AttackPhase xAttackPhasePlayer = null;

        /// <summary>
        /// Frame count from Update, used to spawn ground dirt on every third frame.
        /// </summary>
        int iCounter = 0;
        /// <summary>
        /// Counts idle loops in callback 1 so the idle animation restarts only once.
        /// </summary>
        int iIdleLoops = 0;
        /// <summary>
        /// Set to 2 when the attack registers; Update unregisters the attack when it reaches zero.
        /// </summary>
        int iAttackPhaseRegisterCounter = 0;
        /// <summary>
        /// Extra frames a client replays in ClientUpdate to catch up after a server instruction.
        /// </summary>
        int iClientDelay = 0;
        /// <summary>
        /// Point table kept from callback 0 so Update can reveal smoke along it over later frames.
        /// </summary>
        List<Vector2> lv2SavedSmokePositions = null;
        /// <summary>
        /// Zero means no smoke sweep; callback 0 sets it to 1 and Update then raises it by 10 per
        /// call.
        /// </summary>
        int iSmokeSpawnCounter = 0;

        /// <summary>
        /// Copied into the movement collider when SetInfo runs, so it has to be set before SetInfo;
        /// ChangeDirectionForColliders and Recall read it again and add bit 19.
        /// </summary>
        public int iBitColliderLayer;
        public int iDamage;
        public Vector2 v2ScaleMod;

        /// <summary>
        /// When true, callback 6 adds this instance to the entity master's recall list.
        /// </summary>
        public bool bDamageAtAppear = true;

        /// <summary>
        /// Same as the three-argument overload with a scale of (1, 1).
        /// </summary>
        public void SetInfo(int iDamage, byte byDirection = 4)
        {
            SetInfo(iDamage, byDirection, new Vector2(1.0f, 1.0f));
        }

        public void SetInfo(int iDamage, byte byDirection, Vector2 v2Scale)
        {
            this.iDamage = iDamage;
            v2ScaleMod = v2Scale;
            this.byOverrideDirection = byDirection;

            int x = 0;
            // Base box is 50 by 23 scaled per axis, so a scale of (2, 1) gives 100 by 23; the int
            // casts truncate fractional sizes.
            colMovementCollider = new BoxCollider((int)(50.0f * this.v2ScaleMod.X), (int)(23.0f * this.v2ScaleMod.Y), 0.0f, new Vector2(x, 0.0f), this.xTransform, 10000, this);
            Program.game.xCollisionMaster.RegisterStaticCollider(colMovementCollider);
            // Registered before it is deactivated, so the collision master already tracks it when
            // callback 4 switches it on.
            colMovementCollider.bIsActive = false;
            colMovementCollider.ibitLayers = iBitColliderLayer;

            colProvisoryCollider = new BoxCollider((int)(50.0f * this.v2ScaleMod.X), (int)(23.0f * this.v2ScaleMod.Y), 0.0f, new Vector2(x, 0.0f), this.xTransform, 10000, this);
            colProvisoryCollider.ibitLayers = Utility.CreateIntMask(14);
            // Unlike the movement collider, this one stays active as soon as it is registered.
            Program.game.xCollisionMaster.RegisterStaticCollider(colProvisoryCollider);

            // ATTACK
            this.xAttackPhasePlayer = new AttackPhase(this);
            // Base damage is the SetInfo value, and Recall copies it onto the explosion it spawns.
            this.xAttackPhasePlayer.xStats.fKnockBack = 20.0f;
            this.xAttackPhasePlayer.xStats.iBaseDamage = iDamage;
            this.xAttackPhasePlayer.xStats.fDamageModifier = 1.35f;
            this.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
            this.xAttackPhasePlayer.xStats.iBreakingPower = 5;
            this.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            this.xAttackPhasePlayer.xStats.bKnockbackShieldRedistribution = false;
            // The attack phase affects only the players and dynamic environment layers.
            this.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            this.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
        }

        public override void Recall()
        {
            // Clients return early, so only the server or a single-player game spawns the
            // explosion.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            // The spawned spell gets this instance as its parent and is placed at the slam's
            // current position.
            _EnemySpells_ArbitraryCircularExplosion xExplosion = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_HiveEvolved_VineSlamHole, this, this.xTransform.v2Pos);
            (xExplosion.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 11 * v2ScaleMod.Length();
            xExplosion.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.AddIntFlag(iBitColliderLayer, 19);
            xExplosion.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
            xExplosion.xAttackPhasePlayer.xStats.iBaseDamage = this.xAttackPhasePlayer.xStats.iBaseDamage;
            xExplosion.xAttackPhasePlayer.xStats.fKnockBack = 50.0f;
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // The first alterable value of the event picks which step of the slam runs; callbacks
            // 0 to 6 are handled below.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                xAttackPhasePlayer.RegisterCurrent();
                // Update decrements this before it checks it, so the attack stays registered for
                // two Update calls and is unregistered on the second.
                iAttackPhaseRegisterCounter = 2;

                // Reuses callback 4 with type 5, which copies the attack box onto the movement
                // collider; the attack box must already exist, so callback 5 or a server
                // instruction has to come before callback 0.
                OnAnimationCallback(new AnimationInstruction(null, new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, new float[] { 4f, 5f })));

                Program.game.xCamera.SetShake(35);

                // Centre of the attack box, used as the origin from which dust and smoke are
                // pushed outward.
                Vector2 v2Center = xAttackPhasePlayer.lxCurrentColliders[0].WorldPosition;
                List<Vector2> lv2Positions = null;
                byte byDir = this.xRenderComponent.GetCurrentAnimation().byAnimationDirection;
                // Subtracted from each table point to place it relative to the spell's position;
                // only Right flips its X.
                Vector2 v2Offset = new Vector2(50.0f, 68.0f);
                Vector2 v2LookOffset = new Vector2(-2.0f, -30.0f);
                // Each direction has its own point table and look offset for the crack; directions
                // outside the four leave the table null and skip dust and smoke.
                if (byDir == AnimationDirection.Down)
                {
                    lv2Positions = new List<Vector2> {
                        new Vector2( 28, 57), new Vector2( 28, 54), new Vector2( 29, 50),
                        new Vector2( 32, 44), new Vector2( 34, 38), new Vector2( 36, 32),
                        new Vector2( 39, 26), new Vector2( 44, 20), new Vector2( 49, 17),
                        new Vector2( 53, 18), new Vector2( 58, 24), new Vector2( 61, 29),
                        new Vector2( 63, 35), new Vector2( 65, 41), new Vector2( 67, 46),
                        new Vector2( 69, 51), new Vector2( 70, 57)
                    };
                }
                else if (byDir == AnimationDirection.Left)
                {
                    v2LookOffset = new Vector2(50.0f, 2.0f);
                    lv2Positions = new List<Vector2> {
                        new Vector2( 55, 60), new Vector2( 62, 60), new Vector2( 67, 60),
                        new Vector2( 72, 60), new Vector2( 81, 60), new Vector2( 88, 60),
                        new Vector2( 99, 60), new Vector2(109, 61), new Vector2(118, 62),
                        new Vector2(125, 64), new Vector2(120, 70), new Vector2(113, 72),
                        new Vector2(107, 73), new Vector2(101, 73), new Vector2( 93, 73),
                        new Vector2( 85, 73), new Vector2( 79, 73), new Vector2( 73, 73),
                        new Vector2( 63, 73)
                    };
                }
                else if (byDir == AnimationDirection.Up)
                {
                    v2LookOffset = new Vector2(-3.0f, 30.0f);
                    lv2Positions = new List<Vector2> {
                        new Vector2( 34, 81), new Vector2( 34, 86), new Vector2( 34, 91),
                        new Vector2( 35, 99), new Vector2( 36,107), new Vector2( 38,113),
                        new Vector2( 42,119), new Vector2( 47,124), new Vector2( 51,124),
                        new Vector2( 53,121), new Vector2( 56,115), new Vector2( 59,110),
                        new Vector2( 60,104), new Vector2( 61, 98), new Vector2( 62, 91),
                        new Vector2( 63, 83), new Vector2( 64, 78)
                    };
                }
                else if (byDir == AnimationDirection.Right)
                {
                    v2LookOffset = new Vector2(-50.0f, 2.0f);
                    lv2Positions = new List<Vector2> {
                        new Vector2( 55, 60), new Vector2( 62, 60), new Vector2( 67, 60),
                        new Vector2( 72, 60), new Vector2( 81, 60), new Vector2( 88, 60),
                        new Vector2( 99, 60), new Vector2(109, 61), new Vector2(118, 62),
                        new Vector2(125, 64), new Vector2(120, 70), new Vector2(113, 72),
                        new Vector2(107, 73), new Vector2(101, 73), new Vector2( 93, 73),
                        new Vector2( 85, 73), new Vector2( 79, 73), new Vector2( 73, 73),
                        new Vector2( 63, 73)
                    };
                    // Right mirrors the Left table: (55, 60) becomes (-55, 60), and with the
                    // offset X flipped to -50 it lands at (-5, -8), the mirror of Left's (5, -8).
                    for (int i = 0; i < lv2Positions.Count; i++)
                        lv2Positions[i] = new Vector2(lv2Positions[i].X * -1, lv2Positions[i].Y);
                    v2Offset.X *= -1;
                }

                if (enCrackEffect != SortedAnimated.SortedAnimatedEffects.None)
                {
                    // The crack is placed at the spell position plus the scaled look offset, and a
                    // watcher fades its render component.
                    SortedAnimated xCrack = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos + v2LookOffset * v2ScaleMod, enCrackEffect, RenderMaster.SubRenderLayer.Unregistered));
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xCrack.xRenderComponent, 30, 80, xCrack, 1.0f, 0.0f), true);
                }

                if (lv2Positions != null)
                {
                    // Stores the table for the smoke sweep; a counter of 1 starts the sweep on the
                    // next Update.
                    lv2SavedSmokePositions = lv2Positions;
                    iSmokeSpawnCounter = 1;

                    foreach (Vector2 v2Dist in lv2Positions)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            Vector2 v2Pos = v2Dist * v2ScaleMod - v2Offset + xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5;
                            Vector2 v2Dir = Utility.Normalize(v2Pos - v2Center);
                        }
                        // Each table point also spawns one dirt particle, jittered by up to 5
                        // units and moving away from the attack box centre.
                        Vector2 v2SplashPos = v2Dist * v2ScaleMod - v2Offset * v2ScaleMod + xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5;
                        Vector2 v2SplashDir = Utility.Normalize(v2SplashPos - v2Center);

                        // The fourth argument is 35 plus a random 0 to 24, so it ranges from 35 to
                        // 59.
                        _Effect_MovingAnimated xDustBelow = Program.game._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(v2SplashPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid,
                                v2SplashDir * 2.4f, 35 + (int)(25 * (float)CAS.RandomInVisual.NextDouble()), 10, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                //Loop
                if (iIdleLoops++ < 1)
                {
                    xRenderComponent.SwitchAnimation(xRenderComponent.iActiveAnimation, Animation.CancelOptions.RestartIfPlaying);
                    return;
                }

                // Switches to the animation at 12 plus the current direction.
                xRenderComponent.SwitchAnimation((ushort)(12 + xRenderComponent.GetCurrentAnimation().byAnimationDirection));
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // Marks the instance for removal and leaves a hole effect at its position.
                bToBeDestroyed = true;

                SortedAnimated xHole = Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos,
                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Dad_VineSlamHole, RenderMaster.SubRenderLayer.Unregistered));

                // The Right slam uses the hole's second animation, at index 1.
                if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == AnimationDirection.Right)
                    xHole.xRenderComponent.AsAnimated().SwitchAnimation(1);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                // Callback 3 turns off both colliders; callback 4 can turn the movement collider
                // on again.
                colProvisoryCollider.bIsActive = false;
                colMovementCollider.bIsActive = false;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                // The second alterable value picks the collider shape: Down, Up, 4 for the base
                // box, or 5 to copy the attack box.
                float fType = xIns.xEvent.afAlterableValues[1];

                if (fType == AnimationDirection.Down)
                {
                    // Down box at scale (1, 1) is 45 by 39, shifted 20 units up.
                    colMovementCollider.iWidth = (int)(45.0f * this.v2ScaleMod.X);
                    colMovementCollider.iHeight = (int)(39.0f * this.v2ScaleMod.Y);
                    colMovementCollider.xLocalTransform.v2Pos = new Vector2(0.0f, -20.0f) * this.v2ScaleMod;
                }
                else if (fType == AnimationDirection.Up)
                {
                    colMovementCollider.iWidth = (int)(40.0f * this.v2ScaleMod.X);
                    colMovementCollider.iHeight = (int)(50.0f * this.v2ScaleMod.Y);
                    colMovementCollider.xLocalTransform.v2Pos = new Vector2(0.0f, 18.0f) * this.v2ScaleMod;
                }
                else if (fType == 4)
                {
                    colMovementCollider.iWidth = (int)(50.0f * this.v2ScaleMod.X);
                    colMovementCollider.iHeight = (int)(23.0f * this.v2ScaleMod.Y);
                    colMovementCollider.xLocalTransform.v2Pos = new Vector2(0.0f, 0.0f) * this.v2ScaleMod;
                }
                else if (fType == 5)
                {
                    // Needs the first attack collider to be a BoxCollider, which
                    // ChangeDirectionForColliders provides.
                    colMovementCollider.iWidth = (xAttackPhasePlayer.lxCurrentColliders[0] as BoxCollider).iWidth;
                    colMovementCollider.iHeight = (xAttackPhasePlayer.lxCurrentColliders[0] as BoxCollider).iHeight;
                    colMovementCollider.xLocalTransform.v2Pos = (xAttackPhasePlayer.lxCurrentColliders[0] as BoxCollider).xLocalTransform.v2Pos;
                }

                // Activated for every shape value; an unmatched value keeps the previous size and
                // offset.
                colMovementCollider.bIsActive = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                // Burst of 30 particles; Next(5) gives Fade for 0, Big for 1, and Mid for 2 to 4,
                // so Mid is picked three times in five.
                for (int i = 0; i < 30; i++)
                {
                    SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                    switch (CAS.RandomInVisual.Next(5))
                    {
                        case 0: enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade; break;
                        case 1: enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Big; break;
                        default: enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid; break;
                    }

                    // Random direction scaled by a random 0 to 1 length, so particles spawn within
                    // 15 units of the spell.
                    Vector2 v2Mod = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();
                    Vector2 v2Spawn = this.xTransform.v2Pos + v2Mod * 15.0f;
                    float fMod = (float)CAS.RandomInVisual.NextDouble();
                    // Velocity is that offset times a factor from 1 to 4, so particles that start
                    // farther out also move faster.
                    SortedAnimated xAnim = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Spawn, enEffect, v2Mod * (1.0f + ((float)Program.GetTheGame().randomInVisual.NextDouble()) * 3.0f),
                        35 + (int)(25 * fMod), 10, 0.93f, RenderMaster.SubRenderLayer.BelowSorted));
                    // Adds the spell's virtual height so particles start at its height; the time
                    // warp ranges from 0.7 to 1.3.
                    xAnim.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                    (xAnim.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fMod * 0.6f;
                }

                // Clients stop after the visuals and get their direction later through
                // InstructionsFromServer.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                byte byChosenDir = byOverrideDirection;
                if (byOverrideDirection == 4)
                {
                    // Default choice: the closest animation direction toward the priority target,
                    // kept if no target passes the line test.
                    byChosenDir = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(xPriorityTarget.xTransform.v2Pos - xTransform.v2Pos));
                    // The cast requires the spell owner to be an Enemy; the priority target is
                    // removed so it is not tested twice.
                    List<WorldActor> lxToRaycast = Program.game._Enemy_GetTargetList((this.xSpellOwner as Enemy).xBehaviour, true);
                    lxToRaycast.Remove(this.xPriorityTarget);
                    bool bHas = false;
                    Vector2 v2TempDir = Utility.Normalize(xPriorityTarget.xTransform.v2Pos - xTransform.v2Pos);
                    float fTempLength = 0.0f;
                    Utility.FindClosestStraightLine(xPriorityTarget.xTransform.v2Pos, xTransform.v2Pos, out fTempLength);

                    // A target is accepted when the out length from FindClosestStraightLine is
                    // under 20 and the target is closer than 40 units.
                    if (fTempLength < 20.0f && Vector2.Distance(xTransform.v2Pos, xPriorityTarget.xTransform.v2Pos) < 40.0f)
                    {
                        bHas = true;
                        byChosenDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2TempDir);
                    }

                    if (!bHas)
                    {
                        for (int i = 0; i < lxToRaycast.Count; i++)
                        {
                            // xPriorityTarget is overwritten on every pass, so afterwards it holds
                            // the matching target, or the last one tested if none matched.
                            xPriorityTarget = lxToRaycast[i];
                            Vector2 v2De = Utility.Normalize(xPriorityTarget.xTransform.v2Pos - xTransform.v2Pos);
                            Utility.FindClosestStraightLine(xPriorityTarget.xTransform.v2Pos, xTransform.v2Pos, out fTempLength);
                            if (fTempLength < 20.0f && Vector2.Distance(xTransform.v2Pos, xPriorityTarget.xTransform.v2Pos) < 40.0f)
                            {
                                bHas = true;
                                byChosenDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2De);
                                break;
                            }
                        }
                    }
                }
                else
                    byChosenDir = byOverrideDirection;

                //Colliders
                ChangeDirectionForColliders(byChosenDir);

                // The direction byte goes to clients, whose InstructionsFromServer passes values
                // up to 3 to ChangeDirectionForColliders.
                SendClientInstruction(byChosenDir);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 6)
            {
                // Only queues this instance in the entity master's recall list.
                if (bDamageAtAppear == true)
                    Program.game.xEntityMaster.lxToRecall.Add(this);
            }
        }

        /// <summary>
        /// Builds the directional attack box and appends it to the attack phase, then plays
        /// animation 4 plus the direction. At scale (1, 1), Left gives 75 by 28 at (40, -4) and
        /// Down gives 31 by 50 at (0, -25). Each call adds another collider, and
        /// lxCurrentColliders[0] stays the first one added.
        /// </summary>
        void ChangeDirectionForColliders(byte byChosenDir)
        {
            int iWidth = 0;
            int iHeight = 0;
            Vector2 v2Offset;

            // Horizontal slams use a wide, short box placed on the side opposite the direction; Up
            // and Down use a tall, narrow one.
            if (byChosenDir == AnimationDirection.Left || byChosenDir == AnimationDirection.Right)
            {
                if (byChosenDir == AnimationDirection.Left)
                    v2Offset = new Vector2(40.0f, -4.0f) * v2ScaleMod;
                else
                    v2Offset = new Vector2(-40.0f, -4.0f) * v2ScaleMod;
                iWidth = (int)(75.0f * v2ScaleMod.X);
                iHeight = (int)(28.0f * v2ScaleMod.Y);
            }
            else
            {
                if (byChosenDir == AnimationDirection.Down)
                    v2Offset = new Vector2(0.0f, -25.0f) * v2ScaleMod;
                else
                    v2Offset = new Vector2(0.0f, 25.0f) * v2ScaleMod;
                iWidth = (int)(31.0f * v2ScaleMod.X);
                iHeight = (int)(50.0f * v2ScaleMod.Y);
            }


            BoxCollider xCollider = new BoxCollider(iWidth, iHeight, 0, v2Offset, this.xTransform, 0, this);
            xCollider.xOwnerObject = this;
            // Links the box to the attack phase so hits are handled with its stats.
            xCollider.xAttackPhase = this.xAttackPhasePlayer;
            // Hits the spell's own layers plus bit 19, the same flag added to the explosion in
            // Recall.
            xCollider.ibitLayers = Utility.AddIntFlag(iBitColliderLayer, 19);
            this.xAttackPhasePlayer.lxCurrentColliders.Add(xCollider);

            xRenderComponent.SwitchAnimation((ushort)(4 + byChosenDir));
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // Catch-up frames are 85 percent of the client delay, capped at 10: a delay of 8
                // frames gives (int)6.8, which is 6.
                iClientDelay = Math.Min(10, (int)(CAS.ClientDelayInFrames * 0.85f));
            }

            // Only IDs up to 3 are handled, and they are treated as directions.
            if (byInstructionID <= 3)
                ChangeDirectionForColliders(byInstructionID);
        }

        public override void ClientUpdate()
        {
            // Every client frame runs one normal Update.
            Update();

            // While catch-up frames remain, the client runs an extra render update and another
            // Update, so it plays at double speed until it catches up.
            if (iClientDelay > 0)
            {
                iClientDelay--;
                this.xRenderComponent.Update();
                Update();
            }
        }

        public override void Update()
        {
            iCounter++;

            // Each call advances the counter by 10 steps, and at each step smoke appears at table
            // points whose coordinate equals the counter plus the base frame. For Left with base
            // 54, the first call checks X from 56 to 65 and matches 62 and 63.
            if (iSmokeSpawnCounter > 0)
            {
                Vector2 v2Center = xAttackPhasePlayer.lxCurrentColliders[0].WorldPosition;
                byte byDir = this.xRenderComponent.GetCurrentAnimation().byAnimationDirection;
                // Unlike the offset in callback 0, this one is scaled, and Right flips its X to
                // match the mirrored table.
                Vector2 v2Offset = new Vector2(50.0f, 68.0f) * v2ScaleMod;
                if (byDir == AnimationDirection.Right)
                    v2Offset.X *= -1;

                // Base value per direction: 54 for Left and Right, 60 for Down, 80 for Up.
                int iFrame = 54;
                if (byDir == AnimationDirection.Down)
                    iFrame = 60;
                else if (byDir == AnimationDirection.Up)
                    iFrame = 80;

                for (int iGoThroughDistances = 0; iGoThroughDistances < 10; iGoThroughDistances++)
                {
                    iSmokeSpawnCounter++;
                    foreach (Vector2 v2DistI in this.lv2SavedSmokePositions)
                    {
                        Vector2 v2Dist = v2DistI * v2ScaleMod;
                        bool bFrame = false;
                        if (byDir == AnimationDirection.Left)
                        {
                            if (v2DistI.X == iSmokeSpawnCounter + iFrame)
                                bFrame = true;
                        }
                        if (byDir == AnimationDirection.Right)
                        {
                            // Right table X values are negated, so the test negates them back.
                            if (-v2DistI.X == iSmokeSpawnCounter + iFrame)
                                bFrame = true;
                        }
                        if (byDir == AnimationDirection.Down)
                        {
                            // Down moves toward smaller Y: with base 60 the first call checks Y
                            // from 58 down to 49.
                            if (v2DistI.Y == iFrame - iSmokeSpawnCounter)
                                bFrame = true;
                        }
                        if (byDir == AnimationDirection.Up)
                        {
                            if (v2DistI.Y == iSmokeSpawnCounter + iFrame)
                                bFrame = true;
                        }

                        if (bFrame)
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                Vector2 v2Pos = v2Dist - v2Offset + xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5;
                                Vector2 v2Dir = Utility.Normalize(v2Pos - v2Center);
                                _Effect_MovingAnimated xDust = Program.game._EffectMaster_AddEffect(
                                    new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_TailWhipSmoke,
                                        v2Dir * 2.0f, 25, 15, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                                // Random spin from 0.1 to 0.3 for each smoke puff.
                                xDust.fRotationMod = 0.1f + 0.2f * (float)CAS.RandomInVisual.NextDouble();
                            }
                            Vector2 v2SplashPos = v2Dist - v2Offset + xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 1;
                            Vector2 v2SplashDir = Utility.Normalize(v2SplashPos - v2Center);
                            int iOffsetInc = 4;
                            if (byDir == AnimationDirection.Down)
                                iOffsetInc = 2;
                            // The splash is pushed outward from the attack centre, by 4 units or
                            // by 2 for Down.
                            v2SplashPos += v2SplashDir * iOffsetInc;

                            SortedAnimated xSplash = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                                    v2SplashPos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_TailWhipSplash,
                                        RenderMaster.SubRenderLayer.Unregistered));
                            if (byDir == AnimationDirection.Left || byDir == AnimationDirection.Right)
                            {
                                // On horizontal slams, splashes above the spell's position are
                                // tinted light gray.
                                if (xSplash.xTransform.v2Pos.Y < this.xTransform.v2Pos.Y)
                                    xSplash.xRenderComponent.cColor = Microsoft.Xna.Framework.Color.LightGray;
                            }
                        }
                    }
                }
            }

            // During animation 0, dirt spawns every third frame while the rendered frame is below
            // 7.
            if (xRenderComponent.iActiveAnimation == 0 && iCounter % 3 == 0
                    && xRenderComponent.GetCurrentAnimation().iRenderedFrame < 7)
            {
                SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                // Next(2) returns only 0 or 1, so Mid and Fade are picked evenly.
                switch (CAS.RandomInVisual.Next(2))
                {
                    case 0: enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid; break;
                    case 1: enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade; break;
                    default: enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Big; break;
                }

                Vector2 v2Mod = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();
                // Spawns 5 units below the spell, within 15 units of that point.
                Vector2 v2Spawn = this.xTransform.v2Pos + new Vector2(0.0f, 5.0f) + v2Mod * 15.0f;
                float fMod = (float)CAS.RandomInVisual.NextDouble();
                // Slower than the callback 5 burst: a speed factor from 0.5 to 1.5.
                SortedAnimated xAnim = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Spawn, enEffect, v2Mod * (0.5f + ((float)Program.GetTheGame().randomInVisual.NextDouble()) * 1.0f),
                    35 + (int)(25 * fMod), 10, 0.93f, RenderMaster.SubRenderLayer.BelowSorted));
                xAnim.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                (xAnim.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fMod * 0.6f;
            }

            if (iAttackPhaseRegisterCounter > 0)
            {
                if (--iAttackPhaseRegisterCounter == 0)
                {
                    // Ends the two-call hit window that callback 0 opened.
                    xAttackPhasePlayer.UnregisterCurrent();
                }
            }
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }

        public override void UpdatePosition()
        {
            // Non-clients return early; only clients call DoPush on the transform with 1.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Marks bDidHitMonster only when the hit carries base stats.
            if (xBaseStats != null)
                bDidHitMonster = true;
        }

        public override void OnDestroy()
        {
            // Both static colliders and the attack phase are released before the base OnDestroy
            // runs.
            Program.game.xCollisionMaster.UnregisterCollider(colMovementCollider);
            Program.game.xCollisionMaster.UnregisterCollider(colProvisoryCollider);
            xAttackPhasePlayer.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}
