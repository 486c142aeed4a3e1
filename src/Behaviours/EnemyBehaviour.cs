using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using SoG;

namespace Behaviours
{
  /// <summary>
  /// Base class for enemy behaviours, running on either client or server.
  /// </summary>
  public abstract class EnemyBehaviour
  {
    /// <summary>
    /// The enemy this behaviour controls.
    /// </summary>
    public Enemy xOwner;

    /// <summary>
    /// If true, will have Client/Server ticking. Beware of animation state bugs.
    /// </summary>
    public bool bRunClientUpdate;

    /// <summary>
    /// Only true if this Enemy has actually gotten hit.
    /// </summary>
    public bool bHasBeenAttacked;

    /// <summary>
    /// Aggro state.
    /// </summary>
    public bool bAggro;

    /// <summary>
    /// Whether or not this creature is fighting something.
    /// </summary>
    public bool bEngaged;

    /// <summary>
    /// Rank modifier for this enemy.
    /// </summary>
    public bool bDojoVersion, bIsElite;

    /// <summary>
    /// Whether or not this is peaceful.
    /// </summary>
    public bool bPacified;

    /// <summary>
    /// Uses smart tracking for targeting.
    /// </summary>
    public bool bUsesSmartTracking;

    /// <summary>
    /// Not used by the code in this class.
    /// </summary>
    public int iClientDelayToCover;

    protected bool bInCatchUpUpdate;

    /// <summary>
    /// Whether pets are skipped when searching for targets.
    /// </summary>
    public bool bIgnorePetsDuringTargetSearch;


    /// <summary>
    /// Taunt object.
    /// </summary>
    public SoG.WorldActor xTauntSource;

    /// <summary>
    /// The player the enemy is locked onto.
    /// </summary>
    public SoG.WorldActor xPlayerLockedOnto;


    /// <summary>
    /// Field for recording whoever last hit.
    /// </summary>
    public SoG.IEntity xLastAttackedBy;

    /// <summary>
    /// Catch mode for this enemy.
    /// </summary>
    public SoG.CatchMode xCatchMode;

    public List<SoG.PathFindingSystem.PFNode> lxPath;

    /// <summary>
    /// A rectangle that this enemy has set, or will be hooked up later. 
    /// </summary>
    public Rectangle recHomeRectangle = Rectangle.Empty;

    /// <summary>
    /// Listing of points to move to.
    /// </summary>
    public List<Vector2> lv2PathFindingPositions = new List<Vector2>();

    /// <summary>
    /// Whether or not this thing should process behaviours. 
    /// </summary>
    public bool bActive = true;

    /// <summary>
    /// The distance someone can be at to be considered aggro'd.
    /// </summary>
    public float fAggroDistance = 200;

    public enum TargetSearchParameters
    {
      /// <summary>
      /// Hunts down the closest player. 
      /// </summary>
      Closest,
      /// <summary>
      /// Hunts down the farthest target within range.
      /// </summary>
      Farthest,
      /// <summary>
      /// Picks a random target within range.
      /// </summary>
      Random,
    }

    /// <summary>
    /// Whether or not this thing is currently taunted.
    /// </summary>
    public bool IsTaunted
    {
      get
      {
        return (xTauntSource != null);
      }
    }

    public abstract void OnUpdate();

    /// <summary>
    /// Server-only methods.
    /// </summary>
    public virtual void OnCreation()
    {

    }

    public virtual List<SoG.RenderComponent> GetAttachedRendercomponents()
    {
      return new List<SoG.RenderComponent>();
    }

    public virtual void OnClientUpdate()
    {

    }

    public virtual void ToBeCaught()
    {

    }

    public virtual void EndCatch()
    {

    }

    public virtual void OnRemoval()
    {

    }

    public virtual void OnNPCInteraction(SoG.PlayerView xView)
    {

    }

    public virtual void ScaleForMultiplayer(int iNumberOfPlayers)
    {

    }

    public virtual void SpecialConditionsOnSpawn(float[] afValues)
    {

    }

    public virtual void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
    {
      bHasBeenAttacked = true;
      // An attack with no owner leaves the previous xLastAttackedBy in place.
      if (xAtPhase.xOwner != null)
      {
        this.xLastAttackedBy = xAtPhase.xOwner;
      }
    }

    public virtual void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
    {

    }

    /// <summary>
    /// Client and server.
    /// </summary>
    public virtual void OnAnimationCallback(SoG.AnimationInstruction xIns)
    {

    }

    public virtual void OnGenericOutsideInstruction(int iID)
    {

    }

    public virtual void OnMovementCollision(SoG.CollisionData xCollisionData)
    {

    }

    public virtual void InstructionsFromServer(byte byInstructionID, params float[] afParams)
    {

    }

    public virtual void RequestFromClient(byte byInstructionID, params float[] afParams)
    {

    }

    /// <summary>
    /// Server-only methods.
    /// </summary>
    public virtual void OnKnockupStart()
    {

    }

    /// <summary>
    /// Boilerplate for message creation 
    /// </summary>
    public SoG.OutMessage CreateMessage(bool bThroughCutscene = false)
    {
      SoG.OutMessage om = null;
      // Type 2 marks an enemy and 4 an NPC. The header is an optional 253 marker for sending
      // through cutscenes, then 86, the type byte and the owner ID.
      byte byEnemyType = 2;
      if (this.xOwner is SoG.NPC)
      {
        byEnemyType = 4;
      }

      om = SoG.Program.game._Network_CreateMessage();
      if (bThroughCutscene)
      { 
        om.Write((byte)253);
      }
      om.Write((byte)86);
      om.Write(byEnemyType);
      om.Write(this.xOwner.iID);
      return om;
    }

    public void SendMessage(SoG.OutMessage om)
    {
      SoG.Game1 game = SoG.Program.GetTheGame();
      game._Network_SendMessage(om, 5, NetDeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Used from server and client.
    /// </summary>
    public virtual void OnAdvancedNetworkMessage(SoG.InMessage msg)
    {

    }

    public virtual void OnDestruction(SoG.AttackPhase xKillingAP)
    {

    }

    public virtual void OnDeathOverride(SoG.AttackPhase xKillingAP)
    {

    }

    public virtual void MakeAgressive()
    {

    }

    public virtual void WriteNetworkInstanceInfo(SoG.OutMessage om)
    {

    }

    public virtual void Recall()
    {

    }

    public virtual void OnStasisEnter()
    {

    }

    public virtual void OnStasisExit()
    {

    }

    public virtual void UpdateInStasis()
    {

    }

    public virtual void OnTaunted(SoG.WorldActor xTauntSource)
    {
        this.xTauntSource = xTauntSource;
        this.bAggro = true;
    }

    public virtual void ReadNetworkInstanceInfo(SoG.InMessage msg)
    {

    }

    public virtual void PlayerRemovedFromPlay(SoG.WorldActor xActor)
    {
      if (xPlayerLockedOnto == xActor)
      {
        xPlayerLockedOnto = null;
      }
      if (xTauntSource == xActor)
      {
        xTauntSource = null;
      }

    }

    public virtual void OnPlayerGameover()
    {

    }

    #region Pathfinding
    /// <summary>
    /// Returns whether or not the enemy is allowed to move to a clientside position. By default you can move to any position.
    /// </summary>
    public virtual bool TryClientMove()
    {
      return true;
    }
    #endregion

    public virtual void OnTwilightShift(bool bIntoTwilight)
    {

    }

    /// <summary>
    /// Searches for a target within the given range, without raycasting.
    /// </summary>
    public SoG.WorldActor FindTarget(TargetSearchParameters enSearchType, float fMaxDistance, out float fDistance)
    {
      return this.FindTarget(enSearchType, fMaxDistance, false, out fDistance);
    }

    protected bool Raycast(Vector2 v2Target)
    {
      // Returns true when a static wall blocks the line; callers treat true as "no line of sight".
      return Program.game._CollisionMaster_RayCastVsStatic(this.xOwner.xTransform.v2Pos, v2Target, 3f, 3, Utility.CreateIntMask(new int[] { 30 }));
    }

    /// <summary>
    /// Searches for a target withing the given range. The targeting type should be the highest abstraction level. 
    /// </summary>
    public SoG.WorldActor FindTarget(TargetSearchParameters enSearchType, float fMaxDistance, bool bRayCast, out float fDistance)
    {
      SoG.Game1 game = Program.GetTheGame();
      SoG.WorldActor xTarget = null;
      float fClosestD = 99999;
      // This list is edited in place below when pets are ignored.
      List<SoG.WorldActor> stor_xPlayers1 = game._Enemy_GetTargetList(this, true);

      if (bIgnorePetsDuringTargetSearch)
      {
        for (int i = 0; i < stor_xPlayers1.Count; i++)
        {
          if (!(stor_xPlayers1[i] is SoG.PlayerEntity))
          {
            // The index steps back after RemoveAt so the element shifted into slot i is still
            // checked.
            stor_xPlayers1.RemoveAt(i--);
          }
        }
      }

      // Farthest begins at 0 so any target in range beats it. fDistance stays at 99999 or 0 when
      // nothing is found.
      if (enSearchType == TargetSearchParameters.Farthest) fClosestD = 0;
      fDistance = fClosestD;
      List<SoG.WorldActor> lxPossibs = new List<SoG.WorldActor>();
      List<float> Dists = new List<float>();
      foreach (SoG.WorldActor player in stor_xPlayers1)
      {
          // Each enemy already on this target adds 40, capped at 3 (120). For example, a player
          // 100 away with 5 pursuers scores 220, so attackers spread out. fMaxDistance applies to
          // this score.
          float fD = Microsoft.Xna.Framework.Vector2.Distance(player.xTransform.v2Pos, xOwner.xTransform.v2Pos) + Math.Min(Program.GetTheGame()._Enemies_GetEnemiesByTarget(player).Count, 3)*40;

          // Target has to at least share the same layer for engagement... That just makes sense.
          if ((player.xCollisionComponent.ibitCurrentColliderLayer & this.xOwner.xCollisionComponent.ibitCurrentColliderLayer) != 0)
          {
            if (enSearchType == TargetSearchParameters.Closest)
            {
              if (fD < fMaxDistance)
              {
                if (fD < fClosestD)
                {
                  if (!bRayCast || !Raycast(player.xTransform.v2Pos))
                  {
                    xTarget = player;
                    fClosestD = fD;
                  }
                }
              }
            }
            else if (enSearchType == TargetSearchParameters.Farthest)
            {
              if (fD < fMaxDistance)
              {
                if (fD > fClosestD)
                {
                  if (!bRayCast || !Raycast(player.xTransform.v2Pos))
                  {
                    xTarget = player;
                    fClosestD = fD;
                  }
                }
              }
            }
            else if (enSearchType == TargetSearchParameters.Random)
            {
              if (fD < fMaxDistance)
              {
                if (!bRayCast || !Raycast(player.xTransform.v2Pos))
                {
                  lxPossibs.Add(player);
                  Dists.Add(fD);
                }
              }
            }
          }
      }

      // lxPossibs is filled only in Random mode, so Closest and Farthest always take the first
      // branch.
      if (lxPossibs.Count == 0)
      {
        if (xTarget != null)
        {
          // The distance returned is the true distance, without the crowding penalty used for
          // ranking.
          fDistance = Microsoft.Xna.Framework.Vector2.Distance(xTarget.xTransform.v2Pos, xOwner.xTransform.v2Pos);
        }
        return xTarget;
      }
      else
      {
        if (enSearchType == TargetSearchParameters.Random)
        {
            int iPick = Program.GetTheGame().randomInLogic.Next(lxPossibs.Count);
            if (lxPossibs[iPick] != null)
            {
                fDistance = Microsoft.Xna.Framework.Vector2.Distance(lxPossibs[iPick].xTransform.v2Pos, xOwner.xTransform.v2Pos);
            }
            return lxPossibs[iPick];
        }
        else
        {
          if (xTarget != null)
          {
            fDistance = Microsoft.Xna.Framework.Vector2.Distance(xTarget.xTransform.v2Pos, xOwner.xTransform.v2Pos);
          }
          return xTarget;
        }
      }

    }

    /// <summary>
    /// Sends a message to the client. Includes the character ID, and the ID & the (int) value + parameters as 
    /// floats (it might be slightly easier to write either way, but this sync could be expanded later with a second method)
    /// </summary>
    /// <param name="byInstructionID"></param>
    /// <param name="afParams"></param>
    protected void SendClientInstruction(byte byInstructionID, params float[] afParams)
    {
      Game1 game = Program.GetTheGame();
      // Only the server sends, and only to remote players that have finished joining. Clients
      // calling this send nothing.
      if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
      {
        byte byMessageV = 44;

        // 44 is used for enemies and 71 for NPCs. The receiver reads an ID, an instruction byte, a
        // count and then that many floats.
        if (this.xOwner.enEntityType == SoG.IEntity.EntityType.NPC)
          byMessageV = 71;

        foreach (PlayerView player in game.dixPlayers.Values)
        {
          if (player != game.xLocalPlayer)
          {
            if (player.bInitializedToServer)
            {
              OutMessage output = game._Network_CreateMessage();
              output.Write(byMessageV);
              output.Write(xOwner.iID);
              output.Write(byInstructionID);
              // The count is written as a byte, so more than 255 parameters would be cut off.
              output.Write((byte)afParams.Length);
              for (int i = 0; i < afParams.Length; i++)
              {
                output.Write(afParams[i]);
              }
              game._Network_SendMessage(output, player, SoG.SequenceChannel.MonsterStuff_5, NetDeliveryMethod.ReliableOrdered);
            }
          }
        }
      }
    }
    /// <summary>
    /// Sends a message to the server. Includes the character ID, and the ID & the (int) value + parameters as 
    /// floats (it might be slightly easier to write either way, but this sync could be expanded later with a second method)
    /// </summary>
    /// <param name="byRequestID"></param>
    /// <param name="afParams"></param>
    protected void SendServerRequest(byte byRequestID, params float[] afParams)
    {
      Game1 game = Program.GetTheGame();
      // Only a client sends this. On the server or offline the call does nothing, so callers must
      // also act locally.
      if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
      {
        byte byMessageV = 44;

        if (this.xOwner.enEntityType == SoG.IEntity.EntityType.NPC)
          byMessageV = 71;

        OutMessage output = game._Network_CreateMessage();
        output.Write(byMessageV);
        output.Write(xOwner.iID);
        output.Write(byRequestID);
        output.Write((byte)afParams.Length);
        for (int i = 0; i < afParams.Length; i++)
        {
          output.Write(afParams[i]);
        }

        game._Network_SendMessage(output, 5, NetDeliveryMethod.ReliableOrdered);

      }
    }

  }
}
