/*
 * Drives a scripted chase in which the owner NPC waits for a player, reacts, then runs along a
 * fixed route, pushing players aside, before waiting again. OnUpdate runs a two-level state
 * machine: iCycleProgress picks the leg of the route and iPartialProgress picks the step within
 * that leg. Which route runs depends on the current zone, with one route for EvergrindCity_Main
 * and another for EvergrindFields_South. Movement is done by adding fixed amounts to the position
 * each update and comparing it against hard-coded coordinates. Effects that clients must also show
 * are sent with SendClientInstruction, and InstructionsFromServer maps each instruction ID back to
 * the same local method.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Watchers;

namespace Behaviours
{
    public class NPC_Marino_Chasing : EnemyBehaviour
    {
        /// <summary>
        /// Incremented every update and reset to 0 when the NPC is caught, starts running, or
        /// stops.
        /// </summary>
        private int iCounter;

        private int iNextHardUpdate;

        /// <summary>
        /// Index of the current leg of the route; a value that matches no branch in OnUpdate leaves
        /// the NPC standing still.
        /// </summary>
        private int iCycleProgress;

        /// <summary>
        /// Step within the current leg: 0 waits for a player, 1 plays the caught animation, 2 and
        /// up move along the route.
        /// </summary>
        private int iPartialProgress;

        private int iMoveDir;

        private List<SortedAnimated> lxBarricadePieces = new List<SortedAnimated>();

        private Vector2 v2MoveDir = Vector2.Zero;

        /// <summary>
        /// Static collider created by CreateBarricades and registered with the collision master.
        /// </summary>
        private BoxCollider xBarricadeCollider;

        /// <summary>
        /// Push attack built the first time OnUpdate runs; it is registered while the NPC runs and
        /// unregistered by Stop.
        /// </summary>
        private AttackPhase xPushAttackPhase;

        public NPC_Marino_Chasing(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            // The route steps move the position directly by fixed amounts, so they do not read
            // this speed stat.
            this.xOwner.xBaseStats.fBaseMoveSpeed = 3f;
        }

        /// <summary>
        /// Plays animation 1 on the entity stored under GuestOrSign02 and turns off every collider
        /// group of the entity under GuestOrSign01, then tells clients to do the same through
        /// instruction 2. Both lookups use the as-cast, so each entity must be of the expected
        /// type.
        /// </summary>
        private void OpenGate()
        {
            SortedAnimated xGate = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] as SortedAnimated;
            xGate.xRenderComponent.AsAnimated().SwitchAnimation(1);
            StaticEnvironment xGateCollider = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] as StaticEnvironment;
            xGateCollider.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            base.SendClientInstruction(2, new float[0]);
        }

        /// <summary>
        /// Reverses OpenGate by playing animation 2 and turning the colliders back on; unlike
        /// OpenGate, it sends no client instruction itself.
        /// </summary>
        private void CloseGate()
        {
            SortedAnimated xGate = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] as SortedAnimated;
            xGate.xRenderComponent.AsAnimated().SwitchAnimation(2);
            StaticEnvironment xGateCollider = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign01] as StaticEnvironment;
            xGateCollider.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
        }

        /// <summary>
        /// Registers a new 68 by 26 box at (989, 429) as a static collider and keeps a reference so
        /// RemoveBarricades can unregister the same object.
        /// </summary>
        private void CreateBarricades()
        {
            this.xBarricadeCollider = new BoxCollider(new Rectangle(989, 429, 68, 26));
            Program.game.xCollisionMaster.RegisterStaticCollider(this.xBarricadeCollider);
        }

        private void RemoveBarricades()
        {
            Program.game.xCollisionMaster.UnregisterStaticCollider(this.xBarricadeCollider);
        }

        private void FadeOut()
        {
            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(this.xOwner.xRenderComponent, 10, 1f, 0f), true);
        }

        /// <summary>
        /// The emote shares the owner's transform, so it follows the NPC, drawn 5 units right and
        /// 29 units up and at the owner's current virtual height. Instruction 0 makes clients spawn
        /// it too.
        /// </summary>
        private void Exclamation()
        {
            SortedAnimated xClientSideEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xClientSideEffect.xRenderComponent.xTransform = this.xOwner.xTransform;
            xClientSideEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(5f, -29f);
            xClientSideEffect.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight;
            base.SendClientInstruction(0, new float[0]);
        }

        /// <summary>
        /// Returns true as soon as any player entity is strictly closer than 110 units; with no
        /// players it returns false. For example, a player 109.9 units away counts, one at exactly
        /// 110 does not.
        /// </summary>
        private bool SomeOneClose()
        {
            foreach (PlayerView xView in Program.game.dixPlayers.Values)
            {
                if (Vector2.Distance(this.xOwner.xTransform.v2Pos, xView.xEntity.xTransform.v2Pos) < 110f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the leg to step 1 and starts animation 5006; step 1 then waits for that animation
        /// to reach its end before running starts.
        /// </summary>
        private void Caught()
        {
            this.iPartialProgress = 1;
            this.xOwner.xRenderComponent.SwitchAnimation(5006);
            this.iCounter = 0;
            this.Exclamation();
        }

        /// <summary>
        /// Ends a leg. Clearing lxHitEntities lets the push hit the same players again on the next
        /// leg. It needs xPushAttackPhase, which OnUpdate creates before any step can call this.
        /// </summary>
        private void Stop()
        {
            this.xOwner.xRenderComponent.SwitchAnimation(5004);
            this.iCounter = 0;
            this.iPartialProgress = 0;
            this.xPushAttackPhase.UnregisterCurrent();
            this.xPushAttackPhase.lxHitEntities.Clear();
        }

        /// <summary>
        /// Client side of the instruction IDs sent by this class: 0 exclamation, 1 fade out, 2 open
        /// gate, 3 close gate and build barricades.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.Exclamation();
                return;
            }
            if (byInstructionID == 1)
            {
                this.FadeOut();
                return;
            }
            if (byInstructionID == 2)
            {
                this.OpenGate();
                return;
            }
            if (byInstructionID == 3)
            {
                this.CloseGate();
                this.CreateBarricades();
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
        }

        public override void OnUpdate()
        {
            // iNextHardUpdate is only decremented here.
            this.iCounter++;
            this.iNextHardUpdate--;
            // Built lazily on the first update because it needs the owner's transform. The 8-unit
            // sphere follows the owner and hits only the Players layer, with hit stun, knockback
            // 35 and breaking power 9.
            if (this.xPushAttackPhase == null)
            {
                this.xPushAttackPhase = new AttackPhase(this.xOwner);
                this.xPushAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                SphereCollider xCol = new SphereCollider(8f, Vector2.Zero, this.xOwner.xTransform, 10000f, this.xOwner);
                this.xPushAttackPhase.lxCurrentColliders.Add(xCol);
                xCol.xAttackPhase = this.xPushAttackPhase;
                xCol.bIsLarge = false;
                xCol.bIsFlying = false;
                this.xPushAttackPhase.xStats.iBreakingPower = 9;
                this.xPushAttackPhase.xStats.fKnockBack = 35f;
                this.xPushAttackPhase.xStats.enNonDamaging = AttackStats.NonDamaging.True_WithHitStun;
                this.xPushAttackPhase.xStats.bKnockBackOwner = false;
                this.xPushAttackPhase.xStats.iBaseDamage = 50;
                this.xPushAttackPhase.xStats.enShieldCrush = AttackStats.ShieldCrush.None;
                this.xPushAttackPhase.xStats.bKnockbackShieldRedistribution = false;
            }
            // Refreshed every update so the sideways knockback points along the current facing at
            // 0.7 strength.
            this.xPushAttackPhase.xStats.v2SideKnockbackOverride = Utility.AnimationDirectionToVector2(this.xOwner.byAnimationDirection) * 0.7f;
            // Copies the owner's collider layer to the push so it hits players on the same layer.
            // This line runs before the zone code below may change that layer.
            this.xPushAttackPhase.lxCurrentColliders[0].ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
            if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Main)
            {
                // South of Y 450 the NPC is drawn at height 0 on collider layer 1, and otherwise
                // at height 45 on layer 2. For example, at Y 476, where leg 0 ends, it is at
                // height 0 on layer 1.
                if (this.xOwner.xTransform.v2Pos.Y > 450f)
                {
                    this.xOwner.xRenderComponent.fVirtualHeight = 0f;
                    this.xOwner.xCollisionComponent.ibitCurrentColliderLayer = 1;
                }
                else
                {
                    this.xOwner.xRenderComponent.fVirtualHeight = 45f;
                    this.xOwner.xCollisionComponent.ibitCurrentColliderLayer = 2;
                }
                // City leg 0 goes left by 3 per update until X is below 132, then down until Y
                // reaches 476.
                if (this.iCycleProgress == 0)
                {
                    if (this.iPartialProgress == 0)
                    {
                        if (this.SomeOneClose())
                        {
                            this.Caught();
                        }
                    }
                    else if (this.iPartialProgress == 1)
                    {
                        // Waits until the caught animation has finished, then starts running with
                        // the push attack active.
                        if (this.xOwner.xRenderComponent.GetCurrentAnimation().bAtEnd)
                        {
                            this.iPartialProgress = 2;
                            this.iCounter = 0;
                            this.xPushAttackPhase.RegisterCurrent();
                        }
                    }
                    else if (this.iPartialProgress == 2)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(13);
                        this.xOwner.xTransform.v2Pos.X -= 3f;
                        if (this.xOwner.xTransform.v2Pos.X < 132f)
                        {
                            this.iPartialProgress = 3;
                        }
                    }
                    else if (this.iPartialProgress == 3)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(12);
                        this.xOwner.xTransform.v2Pos.Y += 3f;
                        if (this.xOwner.xTransform.v2Pos.Y >= 476f)
                        {
                            this.iPartialProgress = 0;
                            this.iCycleProgress = 1;
                            this.Stop();
                        }
                    }
                }
                else if (this.iCycleProgress == 1)
                {
                    if (this.iPartialProgress == 0)
                    {
                        if (this.SomeOneClose())
                        {
                            this.Caught();
                        }
                    }
                    else if (this.iPartialProgress == 1)
                    {
                        if (this.xOwner.xRenderComponent.GetCurrentAnimation().bAtEnd)
                        {
                            this.iPartialProgress = 2;
                            this.iCounter = 0;
                            this.xPushAttackPhase.RegisterCurrent();
                        }
                    }
                    else if (this.iPartialProgress == 2)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(11);
                        this.xOwner.xTransform.v2Pos.X += 3f;
                        if (this.xOwner.xTransform.v2Pos.X >= 1245f)
                        {
                            this.iPartialProgress = 3;
                        }
                    }
                    else if (this.iPartialProgress == 3)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(12);
                        this.xOwner.xTransform.v2Pos.Y += 3f;
                        if (this.xOwner.xTransform.v2Pos.Y >= 668f)
                        {
                            this.iPartialProgress = 0;
                            this.iCycleProgress = 2;
                            this.Stop();
                        }
                    }
                }
                else if (this.iCycleProgress == 2)
                {
                    if (this.iPartialProgress == 0)
                    {
                        if (this.SomeOneClose())
                        {
                            this.Caught();
                        }
                    }
                    else if (this.iPartialProgress == 1)
                    {
                        if (this.xOwner.xRenderComponent.GetCurrentAnimation().bAtEnd)
                        {
                            this.iPartialProgress = 2;
                            this.iCounter = 0;
                            this.xPushAttackPhase.RegisterCurrent();
                        }
                    }
                    else if (this.iPartialProgress == 2)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(13);
                        this.xOwner.xTransform.v2Pos.X -= 3f;
                        if (this.xOwner.xTransform.v2Pos.X <= 785f)
                        {
                            this.iPartialProgress = 3;
                        }
                    }
                    else if (this.iPartialProgress == 3)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(12);
                        this.xOwner.xTransform.v2Pos.Y += 3f;
                        if (this.xOwner.xTransform.v2Pos.Y >= 908f)
                        {
                            this.iPartialProgress = 0;
                            this.iCycleProgress = 3;
                            this.Stop();
                        }
                    }
                }
                else if (this.iCycleProgress == 3)
                {
                    if (this.iPartialProgress == 0)
                    {
                        if (this.SomeOneClose())
                        {
                            this.Caught();
                        }
                    }
                    else if (this.iPartialProgress == 1)
                    {
                        if (this.xOwner.xRenderComponent.GetCurrentAnimation().bAtEnd)
                        {
                            this.iPartialProgress = 2;
                            this.iCounter = 0;
                            this.xPushAttackPhase.RegisterCurrent();
                        }
                    }
                    else if (this.iPartialProgress == 2)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(12);
                        this.xOwner.xTransform.v2Pos.Y += 3f;
                        if (this.xOwner.xTransform.v2Pos.Y >= 1022f)
                        {
                            this.FadeOut();
                            base.SendClientInstruction(1, new float[0]);
                            this.iPartialProgress = 3;
                            Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_PostFlyingTemple_MarinoChase, 0);
                        }
                    }
                    else if (this.iPartialProgress == 3)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(12);
                        this.xOwner.xTransform.v2Pos.Y += 3f;
                        if (this.xOwner.xTransform.v2Pos.Y >= 1050f)
                        {
                            // Leaves iCycleProgress at 10, which matches no branch, so the city
                            // chase stops there.
                            this.iPartialProgress = 10;
                            this.iCycleProgress = 10;
                            this.Stop();
                        }
                    }
                }
            }
            else if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindFields_South)
            {
                // Fields leg 0 goes down to Y 336, then diagonally down-left at 2.5 per axis to Y
                // 454, then down to Y 644. It then goes diagonally down-right to X 756 and right
                // to X 1022.
                if (this.iCycleProgress == 0)
                {
                    if (this.iPartialProgress == 0)
                    {
                        if (this.SomeOneClose())
                        {
                            this.Caught();
                        }
                    }
                    else if (this.iPartialProgress == 1)
                    {
                        if (this.xOwner.xRenderComponent.GetCurrentAnimation().bAtEnd)
                        {
                            this.iPartialProgress = 2;
                            this.iCounter = 0;
                            this.xPushAttackPhase.RegisterCurrent();
                        }
                    }
                    else if (this.iPartialProgress == 2)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(12);
                        this.xOwner.xTransform.v2Pos.Y += 3f;
                        if (this.xOwner.xTransform.v2Pos.Y >= 336f)
                        {
                            this.iPartialProgress = 3;
                        }
                    }
                    else if (this.iPartialProgress == 3)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(12);
                        this.xOwner.xTransform.v2Pos.Y += 2.5f;
                        this.xOwner.xTransform.v2Pos.X -= 2.5f;
                        if (this.xOwner.xTransform.v2Pos.Y >= 454f)
                        {
                            this.iPartialProgress = 4;
                        }
                    }
                    else if (this.iPartialProgress == 4)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(12);
                        this.xOwner.xTransform.v2Pos.Y += 3f;
                        if (this.xOwner.xTransform.v2Pos.Y >= 644f)
                        {
                            this.iPartialProgress = 5;
                        }
                    }
                    else if (this.iPartialProgress == 5)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(12);
                        this.xOwner.xTransform.v2Pos.Y += 2.5f;
                        this.xOwner.xTransform.v2Pos.X += 2.5f;
                        if (this.xOwner.xTransform.v2Pos.X >= 756f)
                        {
                            this.iPartialProgress = 6;
                        }
                    }
                    else if (this.iPartialProgress == 6)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(11);
                        this.xOwner.xTransform.v2Pos.X += 3f;
                        if (this.xOwner.xTransform.v2Pos.X >= 1022f)
                        {
                            // Stop sets iPartialProgress back to 0 here, so this leg does not set
                            // it itself.
                            this.iCycleProgress = 1;
                            this.Stop();
                        }
                    }
                }
                else if (this.iCycleProgress == 1)
                {
                    if (this.iPartialProgress == 0)
                    {
                        if (this.SomeOneClose())
                        {
                            this.Caught();
                        }
                    }
                    else if (this.iPartialProgress == 1)
                    {
                        if (this.xOwner.xRenderComponent.GetCurrentAnimation().bAtEnd)
                        {
                            this.iPartialProgress = 2;
                            this.iCounter = 0;
                            this.xPushAttackPhase.RegisterCurrent();
                        }
                    }
                    else if (this.iPartialProgress == 2)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(10);
                        this.xOwner.xTransform.v2Pos.Y -= 3f;
                        if (this.xOwner.xTransform.v2Pos.Y <= 635f)
                        {
                            this.iPartialProgress = 3;
                            this.OpenGate();
                        }
                    }
                    else if (this.iPartialProgress == 3)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(10);
                        this.xOwner.xTransform.v2Pos.Y -= 3f;
                        if (this.xOwner.xTransform.v2Pos.Y <= 500f)
                        {
                            this.iPartialProgress = 4;
                            // Adds a one-time ground trigger over the box at (854, 392), 338 by
                            // 198 in size. It checks players on collider layer 2 only and raises
                            // the same story flag with value 5. The event with value 3 is fired at
                            // once.
                            GroundFlagTrigger xtrig = new GroundFlagTrigger(FlagCodex.FlagID._MainStory_PostFlyingTemple_MarinoChase, 5, new BoxCollider(new Rectangle(854, 392, 338, 198)), new List<Collider>(), false);
                            xtrig.bCheckVsPlayers = true;
                            xtrig.bDisableOnTrigger = true;
                            xtrig.colHitbox.ibitLayers = Utility.CreateIntMask(new int[]
                            {
                                2
                            });
                            Program.game.xLevelMaster.lxSceneTriggers.Add(xtrig);
                            Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID._MainStory_PostFlyingTemple_MarinoChase, 3);
                        }
                    }
                    else if (this.iPartialProgress == 4)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(2);
                        this.xPushAttackPhase.UnregisterCurrent();
                    }
                }
            }
            // Keeps v2ServerPos equal to the position reached after this update's scripted
            // movement.
            this.xOwner.xTransform.v2ServerPos = this.xOwner.xTransform.v2Pos;
        }
    }
}
