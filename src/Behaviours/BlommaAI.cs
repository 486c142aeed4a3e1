/*
 * Drives a stationary enemy that stays hidden until something comes close enough, then shows
 * itself and attacks from where it stands. The first update turns on aggro and, in RogueLike mode,
 * makes it appear at once. After that, whenever the current animation is move-cancellable and the
 * countdown iNextHardUpdate has run out, it looks for the closest target within
 * fFurthestAllowedDistance; a taunt source in range takes priority. With a target, the first
 * search calls Appear and picks a facing animation, and later searches start an attack toward the
 * target's side. Appear goes out to clients as instruction 10, which InstructionsFromServer turns
 * back into Appear.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using SoG;

namespace Behaviours
{
  /// <summary>
  /// Blomma enemy that appears near targets and shoots at them.
  /// </summary>
  public class BlommaAI : EnemyBehaviour
  {
    /// <summary>
    /// A multi-purpose counter.
    /// </summary>
    private int iCounter, iNextHardUpdate;
    
    

    /// <summary>
    /// Only compared for change in animation. 
    /// </summary>
    private SoG.WorldActor xLastPlayerLookat;

    /// <summary>
    /// Whether initialization has run.
    /// </summary>
    private bool bInited;

    /// <summary>
    /// Whether or not the Blomma has appeared.
    /// </summary>
    public bool bAppeared;

    /// <summary>
    /// Range for both the player search and the taunt check, compared with strict less-than, so a
    /// target exactly 55 units away is not picked.
    /// </summary>
    float fFurthestAllowedDistance = 55;

    /// <summary>
    /// The Blomma's random movement vector, if it has one.
    /// </summary>
    Vector2 v2RandMoveDir = Vector2.Zero;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="xEnemy"></param>
    public BlommaAI(Enemy xEnemy)
    {
      this.xOwner = xEnemy;
    }

    /// <summary>
    /// Look for targets and attack them.
    /// </summary>
    public override void OnUpdate()
    {
      // Runs once. In RogueLike mode, Appear sets iNextHardUpdate to 76, so the first search waits
      // 75 more ticks after this update's decrement.
      if (!bInited)
      {
        bInited = true;
        bAggro = true;

        if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
        {
          Appear();
          // Fifty-fifty choice between animations 10 and 11.
          if (CAS.RandomInLogic.Next(2) == 0)
          {
            xOwner.xRenderComponent.SwitchAnimation(10, Animation.CancelOptions.IgnoreIfPlaying);
          }
          else
          {
            xOwner.xRenderComponent.SwitchAnimation(11, Animation.CancelOptions.IgnoreIfPlaying);
          }
        }
      }
      
      // Walk in a direction or shoot at a player
      iCounter++;
      // Starts at 0, so outside RogueLike the first update leaves it at -1, and the first
      // move-cancellable tick searches at once.
      iNextHardUpdate--;

      if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
      {
        if (iNextHardUpdate <= 0)
        {
          // Default of 10 ticks between searches when nothing is found; a found target replaces it
          // below.
          iNextHardUpdate = 10;
          Game1 game = Program.GetTheGame();
          Random rand = Program.GetTheGame().randomInLogic;
          Rectangle recBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

          // Any target inside the 55-unit range beats this start value.
          float fClosestD = 50000;
          SoG.WorldActor xTarget = null;

          if (bAggro)
          {
            List<SoG.WorldActor> stor_xPlayers1 = game._Enemy_GetTargetList(this, true);
            foreach (SoG.WorldActor player in stor_xPlayers1)
            {
              float fD = Vector2.Distance(player.xTransform.v2Pos, xOwner.xTransform.v2Pos);
              if (fD < fFurthestAllowedDistance)
              {
                if (fD < fClosestD)
                {
                  xTarget = player;
                  fClosestD = fD;
                }
              }
            }
          }

          // The taunt source wins whenever it is in range, even over a closer player and even when
          // bAggro is false.
          if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fFurthestAllowedDistance)
          {
            xTarget = xTauntSource;
          }

          if (xTarget == null)
          {
            xPlayerLockedOnto = null;
          }

          if (xTarget != null)
          {
            // On first contact, Appear then overwrites this 10 with 76; once appeared, it becomes
            // 160 before the attack starts.
            xPlayerLockedOnto = xLastPlayerLookat = xTarget;
            iNextHardUpdate = 10;
            if (!bAppeared)
            {
              Appear();

              // The side is judged only on X: a target at the same X counts as right and gets
              // animation 10.
              if (xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
              {
                xOwner.xRenderComponent.SwitchAnimation(11, Animation.CancelOptions.IgnoreIfPlaying);
              }
              else
              {
                xOwner.xRenderComponent.SwitchAnimation(10, Animation.CancelOptions.IgnoreIfPlaying);
              }
            }
            else
            {
              iNextHardUpdate = 160;
              if (xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
              {
                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 15);
              }
              else
              {
                Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 14);
              }
            }
          }
        }
        else
        {
          // Between searches, only animations 6 and 7 are checked against the remembered target's
          // side, switching to 22 or 23 when the target has crossed over.
          if (xLastPlayerLookat != null)
          {
            // 6    Idle Right
            // 7    Idle Left
            if (xLastPlayerLookat.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X &&
              xOwner.xRenderComponent.iActiveAnimation == 6)
            {
              xOwner.xRenderComponent.SwitchAnimation(22, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else if (xLastPlayerLookat.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X &&
              xOwner.xRenderComponent.iActiveAnimation == 7)
            {
              xOwner.xRenderComponent.SwitchAnimation(23, Animation.CancelOptions.IgnoreIfPlaying);
            }
          }
        }
      }
      // Copied every tick, whether or not a search ran.
      xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
    }


    public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
    {
      // Replays the server's Appear on this machine. The SendClientInstruction inside Appear only
      // sends when the role is Server, so no further message goes out.
      if (byInstructionID == 10)
      {
        Appear();
      }
    }


    /// <summary>
    /// Makes the enemy targetable and adds a radius-8 sphere hitbox that uses the movement
    /// collider's layer bits. It also delays the next search by 76 ticks.
    /// </summary>
    public void Appear()
    {
      SendClientInstruction(10, new float[0] { });
      xOwner.xBaseStats.bUntargetable = false;
      bAppeared = true;
      SphereCollider xHitbox = new SphereCollider(8, new Vector2(0, 0), xOwner.xTransform, 0, xOwner);
      xHitbox.ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
      xOwner.xCollisionComponent.AddHitboxCollider(xHitbox, Collider.ColliderLayers.Enemies);
      iNextHardUpdate = 76;
    }

    public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
    {
      // The base call runs first so bHasBeenAttacked and xLastAttackedBy are recorded. Fire hits
      // then restart the hit animation for the current direction, unless the active animation is 8
      // through 11.
      base.OnHitByAttack(xAtColData, xAtPhase);
      if (xAtPhase.xStats.enAttackElement == AttackStats.Element.Fire)
      {
        if (xOwner.xRenderComponent.iActiveAnimation < 8 || 
          xOwner.xRenderComponent.iActiveAnimation > 11)
        {
          xOwner.xRenderComponent.SwitchAnimation(xOwner.aiHitAnimation[xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection], Animation.CancelOptions.RestartIfPlaying);
        }
      }
    }
  }
}
