/*
 * Keeps a waypoint graph and finds routes through it between two world positions. AddNode and
 * ConnectNodes build the graph as PFNode objects holding Connection lists, indexed both in a list
 * and by ID. FindPath snaps each end to the nearest node with a clear ray against static
 * colliders. It then grows a chain from the start, always stepping to the unvisited neighbour
 * nearest the goal and backtracking when a node runs out of neighbours. WorkNode records the
 * cheapest known predecessor of each visited node, and the route is read back along those
 * predecessors once the goal node is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class PathFindingSystem
    {
        public class PFNode
        {
            /// <summary>
            /// Shared counter for automatic IDs across every graph; AddNode post-increments it, and
            /// as a ushort it wraps from 65535 back to 0.
            /// </summary>
            public static ushort IDPool;
            public ushort iID;
            public Vector2 v2Position;
            public List<Connection> lxConnectedNodes = new List<Connection>();

            public PFNode(Vector2 v2Position, ushort iID)
            {
                this.v2Position = v2Position;
                this.iID = iID;
            }
            /// <summary>
            /// Removes the connection to xTo if this node has one, otherwise adds it. Only this
            /// node's list changes, so the link in the other direction is left as it was, unlike
            /// ConnectNodes which links both ways.
            /// </summary>
            public void ToggleConnection(PFNode xTo)
            {
                for (int i = 0; i < lxConnectedNodes.Count; i++)
                {
                    if (lxConnectedNodes[i].xTo == xTo)
                    {
                        lxConnectedNodes.RemoveAt(i);
                        i -= 1;
                        return;
                    }
                }
                lxConnectedNodes.Add(new Connection(this, xTo));
            }
        }
        public class Connection
        {
            public PFNode xTo;
            /// <summary>
            /// Measured once when the connection is made; moving either node afterwards does not
            /// update it.
            /// </summary>
            public float fDistance;
            public Connection(PFNode xFrom, PFNode xTo)
            {
                this.xTo = xTo;
                fDistance = Vector2.Distance(xFrom.v2Position, xTo.v2Position);
            }
        }
        /// <summary>
        /// Search-time wrapper for a PFNode: fShortestPath is the route length from the start along
        /// the xShortestPathNode chain, and the start's WorkNode keeps a null predecessor and a
        /// length of 0.
        /// </summary>
        public class WorkNode
        {
            public PFNode xOwnedNode;
            public WorkNode xShortestPathNode;
            public float fShortestPath;

            public WorkNode(PFNode xNode)
            {
                this.xOwnedNode = xNode;
            }

            /// <summary>
            /// Offers xNewNode as predecessor. The first offer is always taken, later ones only
            /// when strictly shorter. Example: with 15 recorded, a neighbour at length 8 and
            /// distance 4 gives 12 and replaces it, while one giving exactly 15 does not.
            /// </summary>
            public void CompareNode(WorkNode xNewNode)
            {
                if (xShortestPathNode == null)
                {
                    xShortestPathNode = xNewNode;
                    fShortestPath = xNewNode.fShortestPath + Vector2.Distance(xNewNode.xOwnedNode.v2Position, xOwnedNode.v2Position);
                }
                else
                {
                    float fDistanceToNew = Vector2.Distance(xNewNode.xOwnedNode.v2Position, xOwnedNode.v2Position);
                    if (xNewNode.fShortestPath + fDistanceToNew < fShortestPath)
                    {
                        fShortestPath = xNewNode.fShortestPath + fDistanceToNew;
                        xShortestPathNode = xNewNode;
                    }
                }
            }
        }

        /// <summary>
        /// Assigning through the indexer means a repeated ID replaces the earlier entry here, while
        /// lxNodes keeps both nodes.
        /// </summary>
        public Dictionary<ushort, PFNode> dixNodeDictionary = new Dictionary<ushort, PFNode>();
        public List<PFNode> lxNodes = new List<PFNode>(); 

        /// <summary>
        /// Adds the squared length of each segment, not the square of the total: segments of 3 and
        /// 4 give 9 + 16 = 25 rather than 49. Lists with fewer than two nodes give 0.
        /// </summary>
        public static float PathLengthSquared(List<PFNode> lx)
        {
            float fDist = 0;
            for (int i = 1; i < lx.Count; i++)
            {
                fDist += Vector2.DistanceSquared(lx[i - 1].v2Position, lx[i].v2Position);
            }
            return fDist;
        }

        public PFNode AddNode(Vector2 v2Pos, PFNode xConnectTo)
        {
            return AddNode(v2Pos, xConnectTo, PathFindingSystem.PFNode.IDPool++);
        }

        /// <summary>
        /// Links both ways when xConnectTo is given, then registers the node in the list and the
        /// dictionary.
        /// </summary>
        public PFNode AddNode(Vector2 v2Pos, PFNode xConnectTo, ushort iID)
        {
            PFNode xNew = new PFNode(v2Pos, iID);

            if (xConnectTo != null)
            {
                ConnectNodes(xNew, xConnectTo);
            }
            lxNodes.Add(xNew);
            dixNodeDictionary[xNew.iID] = xNew;
            return xNew;
        }

        public void ConnectNodes(PFNode xNode1, PFNode xNode2)
        {
            xNode1.lxConnectedNodes.Add(new Connection(xNode1, xNode2));
            xNode2.lxConnectedNodes.Add(new Connection(xNode2, xNode1));
        }

        /// <summary>
        /// Candidates are nodes within 250 units, nearest first. Only the nearest four are
        /// ray-tested, so if those four are all blocked the result is null even when a farther node
        /// in range is visible.
        /// </summary>
        public PFNode FindClosestWithVision(Vector2 v2SearchPos)
        {
            float fMaxDistance = 250;
            IEnumerable<PFNode> decesning = from entry in lxNodes
                                              where Vector2.Distance(entry.v2Position, v2SearchPos) <= fMaxDistance
                                              orderby Vector2.DistanceSquared(entry.v2Position, v2SearchPos) ascending
                                              select entry;

            var lxPossibles = decesning.ToList();
            for (int i = 0; i < lxPossibles.Count && i < 4; i++) //4 try
            {
                // A hit means static geometry on the BlockFlying layer blocks the line, so the
                // next candidate is tried.
                if (!(Program.game._CollisionMaster_RayCastVsStatic(lxPossibles[i].v2Position, v2SearchPos, 2f, 3, Utility.CreateIntMask((int)Collider.ColliderLayers.BlockFlying))))
                {
                    return lxPossibles[i];
                }
            }
            return null;
        }

        public bool HasNodes()
        {
            return (lxNodes.Count > 0);
        }

        /// <summary>
        /// Returns null when the graph is empty, when either end has no visible node, or when the
        /// open list empties without reaching the end node.
        /// </summary>
        public List<PFNode> FindPath(Vector2 v2StartPos, Vector2 v2EndPos)
        {
            if (lxNodes.Count == 0)
                return null;

            PFNode xStart = FindClosestWithVision(v2StartPos);
            PFNode xEnd = FindClosestWithVision(v2EndPos);

            if (xStart == null || xEnd == null)
                return null;

            bool bDone = false;

            // The open list works as a stack: index 0 is always the current node, so removing
            // index 0 backtracks to the node it branched from.
            List<WorkNode> lxOpenSetNodes = new List<WorkNode>();
            List<WorkNode> lxClosedSetNodes = new List<WorkNode>();

            List<PFNode>    lxResult = new List<PFNode>();

            lxOpenSetNodes.Add(new WorkNode(xStart));

            while (!bDone)
            {
                WorkNode xCurrent = lxOpenSetNodes[0];
                
                // Walks predecessors from the end node back to the start, collecting nodes
                // end-first; the loop leaves only through the return once the start is met.
                if (xCurrent.xOwnedNode == xEnd)
                {
                    PFNode xLooper = xCurrent.xOwnedNode;
                    while (xLooper != null)
                    {
                        lxResult.Add(xCurrent.xOwnedNode);
                        if (xCurrent.xOwnedNode == xStart)
                        {
                            lxResult.Reverse();
                            if (lxResult.Count > 1)
                            {
                                // If the second node is visible from the actual start position,
                                // the first node is dropped so the route heads straight to the
                                // second.
                                if (!(Program.game._CollisionMaster_RayCastVsStatic(lxResult[1].v2Position, v2StartPos, 2f, 3, Utility.CreateIntMask((int)Collider.ColliderLayers.BlockFlying))))
                                {
                                    lxResult.RemoveAt(0);
                                }
                            }
                                
                            return lxResult;
                        }
                        xCurrent = xCurrent.xShortestPathNode;
                    }
                }

                // Picks, among neighbours in neither list, the one whose squared distance to
                // v2EndPos is smallest; ties keep the earlier connection. Neighbours already open
                // only get their predecessor re-checked against the current node.
                PFNode decideOnSelf = null;
                float fBestPathLength = 0;
                for (int i = 0; i < xCurrent.xOwnedNode.lxConnectedNodes.Count; i++)
                {
                    if (GetNodeFromList(lxClosedSetNodes, xCurrent.xOwnedNode.lxConnectedNodes[i].xTo) != null)
                        continue;

                    WorkNode wn;
                    if ((wn = GetNodeFromList(lxOpenSetNodes, xCurrent.xOwnedNode.lxConnectedNodes[i].xTo)) != null)
                    {
                        wn.CompareNode(xCurrent);
                        continue;
                    }

                    if (decideOnSelf == null)
                    {
                        decideOnSelf = xCurrent.xOwnedNode.lxConnectedNodes[i].xTo;
                        fBestPathLength = Vector2.DistanceSquared(v2EndPos, decideOnSelf.v2Position);
                        continue;
                    }

                    float fPossibleLength = Vector2.DistanceSquared(v2EndPos, xCurrent.xOwnedNode.lxConnectedNodes[i].xTo.v2Position);
                    if (fBestPathLength > fPossibleLength)
                    {
                        fBestPathLength = fPossibleLength;
                        decideOnSelf = xCurrent.xOwnedNode.lxConnectedNodes[i].xTo;
                    }
                }

                if (decideOnSelf != null)
                {
                    // The chosen neighbour takes the current node as predecessor and goes to the
                    // front, becoming the next current node, so the search follows one branch deep
                    // before trying others.
                    WorkNode wt = new WorkNode(decideOnSelf);
                    wt.CompareNode(xCurrent);
                    lxOpenSetNodes.Insert(0, wt);
                }
                else
                {
                    // No unvisited neighbour is left, so the current node is closed and popped. An
                    // empty open list means the end cannot be reached from the start.
                    lxClosedSetNodes.Add(xCurrent);
                    lxOpenSetNodes.RemoveAt(0);
                    if (lxOpenSetNodes.Count == 0)
                    {
                        return null;
                    }
                }
            }

            return lxResult;
        }

        /// <summary>
        /// Linear scan by owned node that returns null when absent; every neighbour check in
        /// FindPath costs time proportional to the list's size.
        /// </summary>
        public WorkNode GetNodeFromList(List<WorkNode> list, PFNode node)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].xOwnedNode == node)
                    return list[i];
            }
            return null;
        }
    }
}
