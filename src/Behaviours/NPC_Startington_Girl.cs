/*
 * Makes an NPC wander inside recMoveWithin on a tick-based timer. Every 10 ticks, while its
 * animation is move-cancellable, there is a 1-in-15 chance it walks in a random cardinal direction
 * for 70 to 129 ticks; otherwise it stands. Walking stops at the rectangle's edge or when it bumps
 * an entity in the direction it is heading. A player interaction freezes it for 600 ticks. Stop
 * sets bStayStill and increments a counter; OnGenericOutsideInstruction decrements it and only
 * clears bStayStill at zero. Both send their request onward.
 */
using System;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using SoG;

namespace Behaviours
{
  /// <summary>
  /// Startington NPC.
  /// </summary>
  public class NPC_Startington_Girl : EnemyBehaviour
  {
    /// <summary>
    /// Various counters.
    /// </summary>
    private int iCounter, iNextHardUpdate;
    
    /// <summary>
    /// Whether or not to init.
    /// </summary>
    private bool bInited;

    /// <summary>
    /// Area this npc wanders within.
    /// </summary>
    public Rectangle recMoveWithin;

    private int iCycleProgress, iPartialProgress;

    /// <summary>
    /// Direction the thing wants to go in, 0-3: up, right, down, left.
    /// </summary>
    private int iMoveDir;

    /// <summary>
    /// Buffer count for turning back on.
    /// </summary>
    private int iStopCounterLOL;

    /// <summary>
    /// Movement direction.
    /// </summary>
    private Vector2 v2MoveDir = Vector2.Zero;

    /// <summary>
    /// Whether or not to run this stuff at all.
    /// </summary>
    private bool bStayStill;

    /// <summary>
    /// Frames left to stand still after an interaction.
    /// </summary>
    private int iGenericStop;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="xEnemy"></param>
    public NPC_Startington_Girl(Enemy xEnemy)
    {
      this.xOwner = xEnemy;
    }

    /// <summary>
    /// Wander randomly within the area.
    /// </summary>
    public override void OnUpdate()
    {
      if (!bInited)
      {
        xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.UseAnimationDefault);
        bInited = true;
      }

      // 10 * 60 = 600 ticks of freeze after an interaction. While frozen, no counters advance.
      if (iGenericStop > 0)
      {
        iGenericStop--;
        return;
      }
      if (bStayStill)
      {
        return;
      }

      // Walk in the direction
      iCounter++;
      iNextHardUpdate--;

      if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
      {
        if (iNextHardUpdate <= 0)
        {
          iNextHardUpdate = 10;
          Game1 game = Program.GetTheGame();
          Random rand = game.randomInLogic;
          // Next(15) == 1 gives a 1-in-15 chance. Next(60) yields 0 to 59, so a walk lasts 70 to
          // 129 ticks before the next decision.
          if (rand.Next(15) == 1)
          {
            iNextHardUpdate = 70 + rand.Next(60);
            iMoveDir = rand.Next(4);
            v2MoveDir = Utility.AnimationDirectionToVector2((byte)iMoveDir);
            // Walk animation index is the direction plus 4: for example, direction 2 uses
            // animation 6.
            xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + iMoveDir), Animation.CancelOptions.IgnoreIfPlaying); 
          }
          else
          {
            iNextHardUpdate = 10;
            v2MoveDir = Vector2.Zero;
            // Switches to the animation whose index equals the current facing direction, the same
            // indices 0–3 used when stopping at an edge.
            xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
          }
        }
      }

      if (v2MoveDir != Vector2.Zero)
      {
        float fMul = 1f;
        // Only the edge ahead is checked, and only after crossing it. With Top at 100, speed 1 and
        // Y at 100.5, one step reaches 99.5 and the next tick stops, so the NPC can end one step
        // outside.
        if (iMoveDir == 0 && xOwner.xTransform.v2Pos.Y < recMoveWithin.Top)
        {
          xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.UseAnimationDefault);
          v2MoveDir = Vector2.Zero;
        }
        else if (iMoveDir == 1 && xOwner.xTransform.v2Pos.X > recMoveWithin.Right)
        {
          xOwner.xRenderComponent.SwitchAnimation(1, Animation.CancelOptions.UseAnimationDefault);
          v2MoveDir = Vector2.Zero;
        }
        else if (iMoveDir == 2 && xOwner.xTransform.v2Pos.Y > recMoveWithin.Bottom)
        {
          xOwner.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.UseAnimationDefault);
          v2MoveDir = Vector2.Zero;
        }
        else if (iMoveDir == 3 && xOwner.xTransform.v2Pos.X < recMoveWithin.Left)
        {
          xOwner.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.UseAnimationDefault);
          v2MoveDir = Vector2.Zero;
        }
        else
        {
          // Moves by movement speed per tick along the unit direction; fMul is fixed at 1.
          xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2MoveDir * fMul;
        }
      }

      xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
    }

    public override void OnNPCInteraction(PlayerView xView)
    {
      iGenericStop = 10 * 60 ;
      v2MoveDir = Vector2.Zero;

    }


    /// <summary>
    /// Stops only if the other entity's closest cardinal direction matches iMoveDir. For example,
    /// walking right into something on its right stops it, but being brushed from behind does not.
    /// </summary>
    public override void OnMovementCollision(CollisionData xCollisionData)
    {
      IEntity xPlayer = xCollisionData.xOtherEntity;

      if (v2MoveDir == Vector2.Zero)
      {
        return;
      }

      Vector2 v2Diff = xPlayer.xTransform.v2Pos - xOwner.xTransform.v2Pos;
      v2Diff.Normalize();

      byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Diff);
      if (byDir == iMoveDir)
      {
        xOwner.xRenderComponent.SwitchAnimation((ushort)iMoveDir, Animation.CancelOptions.UseAnimationDefault);
        v2MoveDir = Vector2.Zero;
      }
    }

    public override void RequestFromClient(byte byInstructionID, params float[] afParams)
    {
      // Request 0 stops the NPC; any other ID is treated as a resume.
      if (byInstructionID == 0)
      {
        Stop();
        return;
      }
      OnGenericOutsideInstruction(1);
    }
    public override void OnGenericOutsideInstruction(int iID)
    {
      // The counter tracks stops that have not been resumed yet. After two Stop calls it is 2, so
      // the first resume leaves it at 1, and only the second reaches 0 and lets the NPC wander.
      iStopCounterLOL--;
      if (iStopCounterLOL == 0)
      {
        bStayStill = false;
      }
      // Sends request 1 on, but only when this machine's role is Client.
      SendServerRequest(1, new float[0] { });
    }

    /// <summary>
    /// Halts movement and holds it. The counter lets nested Stop calls each need their own resume.
    /// </summary>
    public void Stop()
    {
        v2MoveDir = Vector2.Zero;
        bStayStill = true;
        iStopCounterLOL++;
        SendServerRequest(0, new float[0] { });
    }
  }
}
