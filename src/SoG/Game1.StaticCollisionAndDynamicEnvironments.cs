/*
 * Resolves movement colliders against the static colliders registered in xCollisionMaster, samples
 * lines against static geometry, and creates, finds, networks and removes DynamicEnvironment
 * objects. A moving collider is pushed out of each static collider it overlaps, in list order, and
 * the owners on both sides get OnMovementCollision callbacks. The ray casts step along the segment
 * and probe with _CollisionMaster_CheckVsStatic at each point. Created environments register their
 * movement colliders as static colliders, so the resolution methods collide against them. On the
 * server, creation, events and hits are sent reliably to each remote player.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Tests col1 against every static collider, in list order. Each correction is applied
        /// before the next test, so later tests see the already-corrected position.
        /// </summary>
        public void _CollisionMaster_HandleStaticCollisions_SingleCollider(Collider col1)
        {
            Vector2 v2Normal;
            for (int i = 0; i < xCollisionMaster.lxStaticColliders.Count; i++)
            {
                // v2Normal comes from TryCollision. The other collider's owner receives its
                // negation, so each side gets a normal that points from its own frame.
                if (xCollisionMaster.TryCollision(col1, xCollisionMaster.lxStaticColliders[i], out v2Normal))
                {
                    Vector2 v2Resolution = xCollisionMaster.ResolveMovementCollision(col1, xCollisionMaster.lxStaticColliders[i]);
                    // While the mount transform is being synched, the correction is still computed
                    // and the callbacks still fire, but the position is not moved.
                    if (!col1.xMountTransform.bInSynchUp)
                        col1.xMountTransform.v2Pos += v2Resolution;
                    // On the server or in single player, the server position is kept equal to the
                    // corrected local position.
                    if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                        // Because the cleint does not write its v2ServerPos..
                        col1.xMountTransform.v2ServerPos = col1.xMountTransform.v2Pos;
                    // Callbacks only fire when col1 has an owner. If col1 has none, the static
                    // owner is not notified either.
                    if (col1.xOwnerObject != null)
                    {
                        // When the static collider has an owner, that owner is notified before
                        // col1's owner.
                        if (xCollisionMaster.lxStaticColliders[i].xOwnerObject != null)
                        {
                            // Static object is owned by a player or enemy. Give it an OnCollision consciousness!
                            xCollisionMaster.lxStaticColliders[i].xOwnerObject.OnMovementCollision(
                                new CollisionData(col1.xOwnerObject, xCollisionMaster.lxStaticColliders[i], col1, -v2Normal));
                            // Then give this a consciousness!
                            col1.xOwnerObject.OnMovementCollision(
                                new CollisionData(xCollisionMaster.lxStaticColliders[i].xOwnerObject, col1, xCollisionMaster.lxStaticColliders[i], v2Normal));
                        }
                        else
                        {
                            // With no owner on the static side, an EntityShell at the static
                            // collider's world position stands in as the other party.
                            col1.xOwnerObject.OnMovementCollision(
                                new CollisionData(new EntityShell(xCollisionMaster.lxStaticColliders[i].WorldPosition),
                                col1, xCollisionMaster.lxStaticColliders[i], v2Normal));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Works the same as the overload above, and also reports a normal through v2LastNormal.
        /// </summary>
        public void _CollisionMaster_HandleStaticCollisions_SingleCollider(Collider col1, out Vector2 v2LastNormal)
        {
            // v2LastNormal stays Vector2.Zero when nothing is hit. A zero result therefore means
            // no collision this call.
            Vector2 v2Normal = Vector2.Zero;
            v2LastNormal = v2Normal;
            for (int i = 0; i < xCollisionMaster.lxStaticColliders.Count; i++)
            {
                if (xCollisionMaster.TryCollision(col1, xCollisionMaster.lxStaticColliders[i], out v2Normal))
                {
                    Vector2 v2Resolution = xCollisionMaster.ResolveMovementCollision(col1, xCollisionMaster.lxStaticColliders[i]);
                    if (!col1.xMountTransform.bInSynchUp)
                        col1.xMountTransform.v2Pos += v2Resolution;
                    // This is overwritten on each hit, so the result is the normal of the last
                    // colliding static collider in list order, not of the largest correction.
                    v2LastNormal = v2Normal;
                    if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                        // Because the cleint does not write its v2ServerPos..
                        col1.xMountTransform.v2ServerPos = col1.xMountTransform.v2Pos;
                    if (col1.xOwnerObject != null)
                    {
                        if (xCollisionMaster.lxStaticColliders[i].xOwnerObject != null)
                        {
                            // Static object is owned by a player or enemy. Give it an OnCollision consciousness!
                            xCollisionMaster.lxStaticColliders[i].xOwnerObject.OnMovementCollision(
                                new CollisionData(col1.xOwnerObject, xCollisionMaster.lxStaticColliders[i], col1, -v2Normal));
                            // Then give this a consciousness!
                            col1.xOwnerObject.OnMovementCollision(
                                new CollisionData(xCollisionMaster.lxStaticColliders[i].xOwnerObject, col1, xCollisionMaster.lxStaticColliders[i], v2Normal));
                        }
                        else
                        {
                            col1.xOwnerObject.OnMovementCollision(
                                new CollisionData(new EntityShell(xCollisionMaster.lxStaticColliders[i].WorldPosition),
                                col1, xCollisionMaster.lxStaticColliders[i], v2Normal));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a new list each call, holding the movement collider of each entry in dixPlayers,
        /// including the local player.
        /// </summary>
        public List<Collider> _CollisionMaster_GetAllPlayerColliders()
        {
            List<Collider> lxColliders = new List<Collider>();
            foreach (PlayerView xPlayer in dixPlayers.Values)
                lxColliders.Add(xPlayer.xEntity.xCollisionComponent.xMovementCollider);
            return lxColliders;
        }
        /// <summary>
        /// Returns true if any probe point along the segment hits a static collider on the given
        /// layers. Probes are spaced iIntervals units apart, starting at v2Source.
        /// </summary>
        public bool _CollisionMaster_RayCastVsStatic(Vector2 v2Source, Vector2 v2Target, float fRadius, int iIntervals = 3, int ibitColliderLayer = 1)
        {
            // Leaving early avoids normalizing a zero-length vector.
            if (v2Source == v2Target)
                return false;
            Vector2 v2Increment = Vector2.Normalize(v2Target - v2Source);
            // iSteps truncates distance / iIntervals, and the loop starts at 1, so it makes iSteps
            // - 1 probes. Example: distance 10 and iIntervals 3 give iSteps 3, so it probes at 0
            // and 3 units and never at the target. Any distance under 2 * iIntervals makes no
            // probes and returns false.
            for (int iSteps = (int)(Vector2.Distance(v2Source, v2Target) / iIntervals), i = 1; i < iSteps; i++)
            {
                if (_CollisionMaster_CheckVsStatic(v2Source, fRadius, ibitColliderLayer))
                    return true;
                // v2Source is a by-value copy, so advancing it does not affect the caller's
                // vector.
                v2Source += v2Increment * iIntervals;
            }
            return false;
        }
        /// <summary>
        /// Uses the same probe sequence as _CollisionMaster_RayCastVsStatic. Instead of a bool, it
        /// returns the last probe point that was clear.
        /// </summary>
        public Vector2 _CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(Vector2 v2Source, Vector2 v2Target, float fRadius, int iIntervals = 3, int ibitColliderLayer = 1)
        {
            if (v2Source == v2Target)
                return v2Source;
            // If the first probe collides, or no probes run, the result is v2Source itself, even
            // when v2Source is blocked.
            Vector2 v2ReturnContent = v2Source;
            Vector2 v2Increment = Vector2.Normalize(v2Target - v2Source);
            for (int iSteps = (int)(Vector2.Distance(v2Source, v2Target) / iIntervals), i = 1; i < iSteps; i++)
            {
                if (_CollisionMaster_CheckVsStatic(v2Source, fRadius, ibitColliderLayer))
                    return v2ReturnContent;
                // Records the point just tested as clear before advancing. With no hit, the result
                // is the last probed point, which is short of v2Target.
                v2ReturnContent = v2Source;
                v2Source += v2Increment * iIntervals;
            }
            return v2ReturnContent;
        }
        /// <summary>
        /// Creates a DynamicEnvironment. Field "virtual height" determines the layer of rendering. Collision default 1.
        /// </summary>
        /// <param name="enType">An enum describing the type of the environment.</param>
        /// <param name="p_v2Pos">The position of the entity.</param>
        /// <returns>The DynamicEnvironment entity that was created.</returns>
        public DynamicEnvironment _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes enType, Vector2 p_v2Pos)
        {
            // Post-increment uses the pool's current value as the ID, then advances it. The height
            // bonus is 0 and the collision layer is 1.
            return _EntityMaster_AddDynamicEnvironment(DynamicEnvironment.iIDPool++, enType, p_v2Pos, 0f, 1);
        }
        /// <summary>
        /// Creates a DynamicEnvironment. Field "virtual height" determines the layer of rendering.
        /// </summary>
        /// <param name="enType">An enum describing the type of the environment.</param>
        /// <param name="p_v2Pos">The position of the entity.</param>
        /// <param name="p_fHeightBonus">The virtual height above or below zero. Exactly analogous to an Entity's virtual height.</param>
        /// <param name="p_iCollisionLayer">What layer it collides with. Specify collision layers you want it to collide with.</param>
        /// <returns>The DynamicEnvironment entity that was created.</returns>
        public DynamicEnvironment _EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes enType, Vector2 p_v2Pos, float p_fHeightBonus, int p_iCollisionLayer)
        {
            // Takes its ID from the same pool as the overload above, so locally created objects
            // get consecutive IDs.
            return _EntityMaster_AddDynamicEnvironment(DynamicEnvironment.iIDPool++, enType, p_v2Pos, p_fHeightBonus, p_iCollisionLayer);
        }
        /// <summary>
        /// Creating with an ID that is already in use replaces the existing object. The old object
        /// gets OnDestroy and is unregistered before the new one is built.
        /// </summary>
        public DynamicEnvironment _EntityMaster_AddDynamicEnvironment(ushort iObjectID, DynamicEnvironmentCodex.ObjectTypes enType, Vector2 p_v2Pos = default, float p_fHeightBonus = 0f, int p_ibitCollisionLayer = 1)
        {
            // The replacement is reported in chat only when the debug assert check passes.
            if (xEntityMaster.dixDynamicEnvironment.ContainsKey(iObjectID))
            {
                if (SoG.CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("DynamicEnvironment Duplicate Destroyed (" + iObjectID + "): " +
                        xEntityMaster.dixDynamicEnvironment[iObjectID].enType.ToString());
                }
                // OnDestroy is called here because _EntityMaster_DestroyDynamicEnvironment only
                // unregisters and removes the object.
                xEntityMaster.dixDynamicEnvironment[iObjectID].OnDestroy();
                _EntityMaster_DestroyDynamicEnvironment(iObjectID);
                if (SoG.CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Replaced With: " + enType.ToString());
                }
            }
            // The instance is created with WorldRegion.NotLoaded. Position, ID, height and layer
            // are all set afterwards.
            DynamicEnvironment xNewDE = DynamicEnvironmentCodex.GetObjectInstance(enType, Level.WorldRegion.NotLoaded);
            // Setting v2ServerPos to the same point keeps the networked position from starting out
            // of step with the local one.
            xNewDE.xTransform.v2Pos = xNewDE.xTransform.v2ServerPos = p_v2Pos;
            xNewDE.iID = iObjectID;
            // The bonus is added to the codex default rather than replacing it.
            xNewDE.xRenderComponent.fVirtualHeight += p_fHeightBonus;
            // The object is stored under the ID before the network message and before Setup, so
            // both can already find it by ID.
            xEntityMaster.dixDynamicEnvironment[iObjectID] = xNewDE;
            xNewDE.xCollisionComponent.ChangeColliderLayer(p_ibitCollisionLayer);
            // The list is registered only when the primary movement collider exists and is not yet
            // registered. Each movement collider then counts as static for the resolution methods
            // above.
            if (xNewDE.xCollisionComponent.xMovementCollider != null && !xNewDE.xCollisionComponent.xMovementCollider.bIsRegistered)
            {
                for (int i = 0; i < xNewDE.xCollisionComponent.lxMovementColliders.Count; i++)
                    xCollisionMaster.RegisterStaticCollider(xNewDE.xCollisionComponent.lxMovementColliders[i]);
            }
            // Only a server broadcasts, and only when client creation is enabled and the object is
            // flagged for the network.
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server &&
                DynamicEnvironmentCodex.bClientCreationEnabled && xNewDE.bInstantiateInNetwork)
            {
                // Write to all clients.
                foreach (PlayerView xPlayer in dixPlayers.Values)
                {
                    // The local player is the server itself, so it gets no message.
                    if (xPlayer != xLocalPlayer)
                    {
                        OutMessage xMessage = _Network_CreateMessage();
                        // The packet layout is: type byte, ushort ID, ushort type, X and Y floats,
                        // float height bonus, then int layer.
                        xMessage.Write((byte)PacketType.WriteDynamicEnvironment);
                        xMessage.Write(iObjectID);
                        xMessage.Write((ushort)enType);
                        xMessage.Write(xNewDE.xTransform.v2Pos.X);
                        xMessage.Write(xNewDE.xTransform.v2Pos.Y);
                        // Only the bonus is sent, not the resulting virtual height, so the
                        // receiver adds it to its own codex default.
                        xMessage.Write(p_fHeightBonus);
                        xMessage.Write(p_ibitCollisionLayer);
                        _Network_SendMessage(xMessage, xPlayer, SequenceChannel.SignificantEvents_5, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
            // Setup runs last, after registration and the broadcast.
            xNewDE.Setup();
            return xNewDE;
        }
        /// <summary>
        /// Creates an environment with no ID and with networking disabled. It is kept only in
        /// lxNonReferentialDynamicEnvironments, never in dixDynamicEnvironment, so
        /// _EntityMaster_DestroyDynamicEnvironment cannot remove it by ID.
        /// </summary>
        public DynamicEnvironment _EntityMaster_AddNonReferentialDynamicEnvironment(
            DynamicEnvironmentCodex.ObjectTypes enType, Vector2 p_v2Pos,
            float p_fHeightBonus = 0f, int p_iCollisionLayer = 1)
        {
            DynamicEnvironment xNewDE = DynamicEnvironmentCodex.GetObjectInstance(enType, Level.WorldRegion.NotLoaded);
            xNewDE.xTransform.v2Pos = xNewDE.xTransform.v2ServerPos = p_v2Pos;
            xNewDE.xRenderComponent.fVirtualHeight += p_fHeightBonus;
            xNewDE.DisableNetwork();
            xNewDE.xCollisionComponent.ChangeColliderLayer(p_iCollisionLayer);
            if (xNewDE.xCollisionComponent.xMovementCollider != null && !xNewDE.xCollisionComponent.xMovementCollider.bIsRegistered)
            {
                for (int i = 0; i < xNewDE.xCollisionComponent.lxMovementColliders.Count; i++)
                    xCollisionMaster.RegisterStaticCollider(xNewDE.xCollisionComponent.lxMovementColliders[i]);
            }
            // Unlike the ID-keyed path, Setup runs here before the object is stored.
            xNewDE.Setup();
            xEntityMaster.lxNonReferentialDynamicEnvironments.Add(xNewDE);
            return xNewDE;
        }
        /// <summary>
        /// Returns a new list. Objects from dixDynamicEnvironment come first, then the
        /// non-referential ones if bNonReferentialAsWell is set.
        /// </summary>
        public List<DynamicEnvironment> _DynamicEnvironment_FindDynamicEnvironmentsOfType(DynamicEnvironmentCodex.ObjectTypes enType, bool bNonReferentialAsWell = false)
        {
            List<DynamicEnvironment> foundStuff = new List<DynamicEnvironment>();
            foreach (DynamicEnvironment xDE in xEntityMaster.dixDynamicEnvironment.Values)
            {
                if (xDE.enType == enType)
                    foundStuff.Add(xDE);
            }
            if (bNonReferentialAsWell)
            {
                foreach (DynamicEnvironment xDE in xEntityMaster.lxNonReferentialDynamicEnvironments)
                {
                    if (xDE.enType == enType)
                        foundStuff.Add(xDE);
                }
            }
            return foundStuff;
        }
        /// <summary>
        /// Server only: each remote player gets the ID and the float arguments, sent reliably and
        /// in order.
        /// </summary>
        public void _DynamicEnvironment_SendOnNetworkEvent(ushort iID, bool bThroughCutscene, params float[] p_af)
        {
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server)
                return;
            foreach (PlayerView xPlayer in dixPlayers.Values)
            {
                if (xPlayer != xLocalPlayer)
                {
                    OutMessage xOutMessage = _Network_CreateMessage();
                    // When bThroughCutscene is set, a ThroughCutscene byte is written before the
                    // event packet type.
                    if (bThroughCutscene)
                        xOutMessage.Write((byte)PacketType.ThroughCutscene);
                    xOutMessage.Write((byte)PacketType.DynamicEnvironmentAnOeventOccured);
                    xOutMessage.Write(iID);
                    // The float count is written as one byte ahead of the floats, so the receiver
                    // knows how many to read.
                    xOutMessage.Write((byte)p_af.Length);
                    for (int i = 0; i < p_af.Length; i++)
                    {
                        xOutMessage.Write(p_af[i]);
                    }
                    _Network_SendMessage(xOutMessage, xPlayer, SequenceChannel.SignificantEvents_5, NetDeliveryMethod.ReliableOrdered);
                }
            }
        }
        /// <summary>
        /// Server only: sends each remote player just the packet type and the ID of the object that
        /// was hit.
        /// </summary>
        public void _DynamicEnvironment_SendOnHit(ushort iID)
        {
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Server)
                return;
            foreach (PlayerView xPlayer in dixPlayers.Values)
            {
                if (xPlayer != xLocalPlayer)
                {
                    OutMessage xOutMessage = _Network_CreateMessage();
                    xOutMessage.Write((byte)PacketType.DynamicEnvironmentOnHitCommand);
                    xOutMessage.Write(iID);
                    _Network_SendMessage(xOutMessage, xPlayer, SequenceChannel.SignificantEvents_5, NetDeliveryMethod.ReliableOrdered);
                }
            }
        }
        /// <summary>
        /// Loot is rolled on the server or in single player, never on a client.
        /// </summary>
        public void _DynamicEnvironment_DropLoot(DynamicEnvironment xDE)
        {
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                return;
            bool bItemDropped = false;
            for (int i = 0; i < xDE.lxLootTable.Count; i++)
            {
                // Each entry is rolled on its own, so several items can drop at once. Next(100000)
                // returns 0 to 99999, so iChance is parts per 100000. Example: iChance 2500 drops
                // 2.5% of the time.
                if (randomInLogic.Next(100000) < xDE.lxLootTable[i].iChance)
                {
                    bItemDropped = true;
                    // The item appears at the object's position, height and movement collider
                    // layers. Its vector has each component drawn from the range -1 to 1.
                    _EntityMaster_AddItem(xDE.lxLootTable[i].enItemToDrop, xDE.xTransform.v2Pos,
                        xDE.xRenderComponent.fVirtualHeight, xDE.xCollisionComponent.xMovementCollider.ibitLayers,
                        new Vector2((float)randomInLogic.NextDouble() * 2f - 1f, (float)randomInLogic.NextDouble() * 2f - 1f));
                }
            }
            // The sound plays once, however many items dropped.
            if (bItemDropped)
                xSoundSystem.PlayCue("Itemdrop", xDE.xTransform.v2Pos);
        }
        /// <summary>
        /// CLIENT-SAFE, SERVER-SAFE!!
        /// </summary>
        /// <param name="iObjectID">The ObjectID, PRIMARY KEY.</param>
        public void _EntityMaster_DestroyDynamicEnvironment(ushort iObjectID)
        {
            // An unknown ID is ignored, so calling this twice or with a stale ID does nothing.
            if (!xEntityMaster.dixDynamicEnvironment.ContainsKey(iObjectID))
                return;
            xRenderMaster.UnregisterRenderComponenent(xEntityMaster.dixDynamicEnvironment[iObjectID].xRenderComponent);
            // Unregisters all of the object's colliders, including the static ones registered at
            // creation, before the entry is removed.
            xEntityMaster.dixDynamicEnvironment[iObjectID].xCollisionComponent.UnregisterAll();
            xEntityMaster.dixDynamicEnvironment.Remove(iObjectID);
        }
    }
}
