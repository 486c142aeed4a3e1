/*
 * Puts the ElmevoAI enemy into a previously queued action and handles its own network messages. On
 * the server, EnterQueuedActionFromRun turns movement collision back on, fills in per-action
 * defaults through EnterQueuedWithDefaultParameters, and lets EnterQueued switch the animation and
 * build any hitbox and warning watcher. It then sends clients a numbered instruction with position
 * data for the overhead and basic attacks. A client runs EnterQueued only for the laser, spirit
 * slash and fire cone actions and then returns. OnAdvancedNetworkMessage reads a leading opcode
 * byte and then that opcode's fields, and shares enQueuedAction, iCounter and xVariables with the
 * methods above.
 */
using System;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
	public partial class ElmevoAI : EnemyBehaviour
	{

		#region Methods

        #region State Change

        
        /// <summary>
        /// Makes enQueuedAction current and picks its animation. Basic attacks add the
        /// GetApproachDirection result to a base id, so Small_AttackB with direction 2 plays
        /// animation 42. Small_FireConeBlast needs xVariables["FlameCorner"] to be set first,
        /// because it is cast to int without a check.
        /// </summary>
        public void EnterQueued()
        {
            // Both forced-action triggers are cleared as the queued action begins.
            iForceActionIn = 0;
            fForceActionAtDistance = 0;

            // iCounter restarts at zero so the new action's timing is measured from entry.
            iCounter = 0;
            enCurrentAction = enQueuedAction;


            byte byAnimDir = GetApproachDirection();
            if (enQueuedAction == Action.Small_AttackA)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + byAnimDir));
            }
            else if (enQueuedAction == Action.Small_AttackB)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(40 + byAnimDir));
            }
            else if (enQueuedAction == Action.Small_AttackC)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(60 + byAnimDir));
            }
            else if (enQueuedAction == Action.Small_Overhead)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(SKYHIGH_CRASHDOWN_LOCK_AT + byAnimDir));
                // The jump end grows with iWorstNetworkDelay, so a delay of 4 gives 32. Progress
                // starts at 0.
                xVariables["OverheadJumpEnd"] = 28 + iWorstNetworkDelay;
                xVariables["OverheadJumpProgress"] = 0;

            }
            else if (enQueuedAction == Action.Small_FireConeBlast)
            {

                int iFlameCorner = (int)xVariables["FlameCorner"];
                // The flame faces the corner opposite FlameCorner. Corner 3 gives (3 + 2) % 4 = 1,
                // which plays animation 121.
                int iDir = (iFlameCorner + 2) % 4;

                xOwner.xRenderComponent.SwitchAnimation((ushort)(120 + iDir));

                // The collider layout comes from the owner's byAnimationDirection, not from iDir.
                // Directions 0 and 2 use a 0.6 vertical scale with 193. Directions 1 and 3 use an
                // unscaled collider with 158, which is 320 - 162.
                byte byDir = xOwner.byAnimationDirection;
                Vector2 v2TriangleAbsolutePos;
                Vector2 v2Scale;
                float fFlameSpot;
                if (byDir == 0)
                {
                    v2TriangleAbsolutePos = new Vector2(320, 144);
                    v2Scale = new Vector2(1, 0.6f);
                    fFlameSpot = 193;
                }
                else if (byDir == 1)
                {
                    v2TriangleAbsolutePos = new Vector2(372, 193);
                    v2Scale = new Vector2(1, 1);
                    fFlameSpot = 320 - 162;
                }
                else if (byDir == 2)
                {
                    v2TriangleAbsolutePos = new Vector2(320, 250);
                    v2Scale = new Vector2(1, 0.6f);
                    fFlameSpot = 193;
                }
                else
                {
                    v2TriangleAbsolutePos = new Vector2(277, 193);
                    v2Scale = new Vector2(1, 1);
                    fFlameSpot = 320 - 162;
                }

                Vector2 v2TriangleFromVector = Utility.AnimationDirectionToVector2(byDir);

                // Create the Collider and set item in variables.
                SphereCollider xBreathCollider = new SphereCollider(fFlameSpot, v2TriangleAbsolutePos, 0, xOwner);
                xBreathCollider.SetWarp(v2Scale);
                // The breath collider is kept in xVariables under FireBreathCollider as shared
                // state for this action.
                xVariables["FireBreathCollider"] = xBreathCollider;

                // Create a warning indicator.
                int collisionID = 6;
                // Adds a red warning indicator for the breath collider on the shadow render layer,
                // using collision id 6.
                Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryHitboxWarningIndicatorEffectWatcher(xBreathCollider, Color.Red, 16, 4.0f, 0.4f, 8f, collisionID, 0.15f, 8.0f, RenderMaster.SubRenderLayer.ShadowLayer), true);
               
            }
            else if (enQueuedAction == Action.Small_DashIntoBIGFromSide)
            {
                // The dash animation depends on which side of x = 320 the owner stands: the left
                // side plays 85, the right side plays 87.
                if (xOwner.xTransform.v2Pos.X < 320)
                {
                    xOwner.xRenderComponent.SwitchAnimation(85);
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(87);
                }

                // The dash box has a fixed rectangle. Its local Y is then set 12 above the owner's
                // Y, truncated to an int.
                BoxCollider xDashCollider = new BoxCollider(new Rectangle(147, 164, 346, 70), 0);
                xDashCollider.xLocalTransform.v2Pos.Y = (int)xOwner.xTransform.v2Pos.Y - 12;
                int collisionID = 4;
                Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryHitboxWarningIndicatorEffectWatcher(xDashCollider, Color.Red, 0, 4.0f, 0.4f, 8f, collisionID, 0.15f, 8.0f, RenderMaster.SubRenderLayer.ShadowLayer), true);
                // The dash collider is stored under DashToBigCollider after its warning watcher,
                // which uses collision id 4, is added.
                xVariables["DashToBigCollider"] = xDashCollider;

            }
            else if (enQueuedAction == Action.Small_CentralLaserBlastPreStartup)
            {
                xOwner.xRenderComponent.SwitchAnimation(160);
            }
            else if (enQueuedAction == Action.Small_SpiritSlash_Startup)
            {
                xOwner.xRenderComponent.SwitchAnimation(224);
            }
        }

        /// <summary>
        /// Enters the queued action when the enemy leaves its run. Movement collision is
        /// reactivated for both the server and the client before the role check.
        /// </summary>
        public void EnterQueuedActionFromRun()
        {
            iForceActionIn = 0;
            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                // Only Client needs to continue on in this method for the time being.  Server should know all of these details, active attack wise.
                if (enQueuedAction == Action.Small_CentralLaserBlastPreStartup || enQueuedAction == Action.Small_SpiritSlash_Startup || enQueuedAction == Action.Small_FireConeBlast)
                {
                    // On a client, only these three actions set up animation and hitboxes here.
                    // Every other action ends without entering.
                    EnterQueued();
                }

                return;
            }

            // The server path applies defaults, such as the overhead target, before EnterQueued so
            // that the values sent below are already set.
            EnterQueuedWithDefaultParameters();

            // Get that info to queued player!
            if (enCurrentAction == Action.Small_Overhead)
                SendClientInstruction(10, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, this.v2RunTarget.X, this.v2RunTarget.Y, (int)xVariables["OverheadJumpEnd"], xOwner.byAnimationDirection });
            else if (enCurrentAction == Action.Small_AttackA)
            {
                // Send up position and die.
                SendClientInstruction(20, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y, xOwner.xRenderComponent.iActiveAnimation });
            }
            else if (enCurrentAction == Action.Small_AttackB)
            {
                // Send up position and die.
                SendClientInstruction(21, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y, xOwner.xRenderComponent.iActiveAnimation });
            }
            else if (enCurrentAction == Action.Small_AttackC)
            {
                // Send up position and die.
                SendClientInstruction(22, new float[] { xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y, xOwner.xRenderComponent.iActiveAnimation });
            }
        }

        /// <summary>
        /// For Small_Overhead, this records the start position and sets v2RunTarget next to the
        /// locked player from the approach direction: direction 0 is 26 below, 1 is 30 left, 2 is
        /// 26 above, and 3 is 30 right. This needs xPlayerLockedOnto to be non-null. EnterQueued
        /// runs afterwards for every action.
        /// </summary>
        private void EnterQueuedWithDefaultParameters()
        {
            if (enQueuedAction == Action.Small_Overhead)
            {
                xVariables["OverheadStart"] = xOwner.xTransform.v2Pos;

                byte byAD = GetApproachDirection();
                if (byAD == 0)
                    v2RunTarget = xPlayerLockedOnto.xTransform.v2Pos + new Vector2(0, 26);
                else if (byAD == 1)
                    v2RunTarget = xPlayerLockedOnto.xTransform.v2Pos + new Vector2(-30, 0);
                else if (byAD == 2)
                    v2RunTarget = xPlayerLockedOnto.xTransform.v2Pos + new Vector2(0, -26);
                else
                    v2RunTarget = xPlayerLockedOnto.xTransform.v2Pos + new Vector2(30, 0);
            }

            EnterQueued();
        }
        #endregion

        #region Client Network Messages

        /// <summary>
        /// The fields after the opcode byte are read in a fixed order that must match the sender.
        /// Opcodes other than 0, 1, 2, 6 and 12 are ignored.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // Overridden method, handles this enemy's own commands.

            byte byOpCode = msg.ReadByte();
            if (byOpCode == 0) // Server Sent.
            {
                // Forces this enemy onto a different player.
                this.xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                // When the actor read back is null, the enemy drops to Chillin with its counter
                // reset.
                if (xPlayerLockedOnto == null)
                {
                    this.ChangeAction(Action.Chillin);
                    iCounter = 0;
                }


            }
            else if (byOpCode == 1) // Server and Client Sent.
            {
                // Trigger this to attempt into the provided stated on next update.
                Action enTravelTo = (Action)msg.ReadInt32();
                // The action changes before the sub-action string and the reset flag are read. If
                // the flag is false, iCounter keeps its current value.
                this.ChangeAction(enTravelTo);
                sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                {
                    iCounter = 0;   // if false, defer to next change. Do this since server always takes prcedence anyway in final choice over the client anyway.
                }
            }
            else if (byOpCode == 2)   // Host Sends homing shots to Clients from Cone attack and Illusion singles.
            {
                byte byTarget = msg.ReadByte();
                PlayerView xTarget = Program.game._Player_GetPlayerViewByNumber(byTarget, true);
                // When the target player is missing, the animation, vectors and floats are left
                // unread.
                if (xTarget != null)
                {
                    ushort usAnimToUse = msg.ReadUInt16();
                    // C# evaluates arguments left to right, so the two vectors and then the two
                    // singles are read in order after the animation id.
                    FireDelayedHomingBullet(xTarget, msg.ReadVector2(), msg.ReadVector2(), msg.ReadSingle(), msg.ReadSingle(), usAnimToUse);
                }
                else
                {
                    // This player is no longer valid target.
                    return;
                }


            }
            else if (byOpCode == 6)
            {
                // Forcing a specific reaction to theoretical enemy blow, that bypasses attack checks and zoila.

                ushort usAnim = msg.ReadUInt16();
                // The forced animation is set before the taunt action begins, and the counter is
                // then reset.
                this.xOwner.xRenderComponent.SwitchAnimation(usAnim);

                this.ChangeAction(Action.Small_LaughingTaunt_PerfectGuarded);
                iCounter = 0;

            }
            else if (byOpCode == 12)
            {
                // A client exclusive message.  Server initiates a counter.
                WorldActor xSluePlayer = Program.game._EntityMaster_ReadActor(msg);

                byte byChoice = msg.ReadByte();

                // The actor is read first and then the choice byte, and both are passed to
                // TriggerCounterStrike.
                TriggerCounterStrike(xSluePlayer, byChoice);
                
            }
        }

        #endregion

        #endregion

    }
}
