/*
 * Manages the water puzzle blocks of a season-changing area and the static walls spawned around
 * them outside winter. AddWaterPuzzleBlock tracks each block, hands it to the season bagman stored
 * under key 0 and collects its collider pieces; OnAdd fills a set of shore cells. Outside winter
 * SimulateSeasonSwitch turns off push mode and spawns 24x24 static boxes on free cells beside the
 * pieces and on shore cells; in winter it removes those boxes and restores push mode. Block
 * positions go from server to a newly connected client, and are appended to session data on zone
 * exit.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Bagmen
{
    public class WaterPuzzleBagman : Bagman
    {
        public List<SoG.SeasonChangeWaterPuzzleBlock> lxWaterPuzzleBlocks = new List<SoG.SeasonChangeWaterPuzzleBlock>();
        /// <summary>
        /// Flat copy of every block's collider pieces; their world positions define the bridge
        /// cells in SimulateSeasonSwitch.
        /// </summary>
        public List<SoG.Collider> lxAllBoxColliders = new List<SoG.Collider>();
        public bool bNewClientConnect = false;

        /// <summary>
        /// Add a WaterPuzzleBlock and do it's Seasonchange handling for it. Call this immediately after creating the WaterPuzzleBlock
        /// </summary>
        public void AddWaterPuzzleBlock(SoG.SeasonChangeWaterPuzzleBlock x)
        {
            // If key 0 is missing or holds something other than a SeasonChangeBagman, the block is
            // still tracked here but gets no handling from that bagman.
            if (SoG.Program.game.xEntityMaster.dbyxBagmen.ContainsKey(0))
            {
                SeasonChangeBagman xBagman = SoG.Program.game.xEntityMaster.dbyxBagmen[0] as SeasonChangeBagman;
                if (xBagman != null)
                {
                    xBagman.AddAffectedEntity(x);
                }
            }
            lxWaterPuzzleBlocks.Add(x);
            foreach (SoG.Collider c in x.lxColliderPieces)
            {
                lxAllBoxColliders.Add(c);
            }
        }

        public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
        {
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                // The reply is X then Y for each block in list order with no count, so the client
                // must hold the same blocks in the same order to read it.
                SoG.OutMessage om = this.CreateMessage(false);
                //just send all water blocks lol
                for (int i = 0; i < lxWaterPuzzleBlocks.Count; i++)
                {
                    om.Write(lxWaterPuzzleBlocks[i].xTransform.v2Pos.X);
                    om.Write(lxWaterPuzzleBlocks[i].xTransform.v2Pos.Y);
                }

                this.SendMessage(om);
            }
            else if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                // Only the first reply after bNewClientConnect is set gets applied; clearing the
                // flag before reading also stops Update from resending.
                if (bNewClientConnect == false)
                {
                    return;
                }
                bNewClientConnect = false;
                for (int i = 0; i < lxWaterPuzzleBlocks.Count; i++)
                {
                    lxWaterPuzzleBlocks[i].xTransform.SetBoth(new Microsoft.Xna.Framework.Vector2(msg.ReadSingle(), msg.ReadSingle()));
                }

                //sync the usual crap.
                if (SoG.RenderMaster.enPlayfieldPassOne != SoG.RenderMaster.PlayfieldRenderPass.Season_Winter)
                {
                    // Rebuilding the walls after the positions are set makes them match the
                    // server's layout; every block then switches to animation 2.
                    this.SimulateSeasonSwitch();

                    ///also set all water stuff to be in flowing mode
                    foreach (SoG.DynamicEnvironment de in lxWaterPuzzleBlocks)
                    {
                        de.xRenderComponent.SwitchAnimation(2);
                    }
                }
            }
        }

        /// <summary>
        /// Cells are matched by exact Vector2 equality, so pieces, probe points and shores must
        /// land on identical float coordinates to count as the same cell.
        /// </summary>
        HashSet<Vector2> hv2PositionsWithColliders = new HashSet<Vector2>();
        HashSet<Vector2> hv2PositionsWithBridge = new HashSet<Vector2>();
        /// <summary>
        /// Shore cell centres from AddShore, filled in OnAdd and read only by SimulateSeasonSwitch.
        /// </summary>
        HashSet<Vector2> hv2Shores = new HashSet<Vector2>();
        /// <summary>
        /// Every box spawned outside winter, kept so the winter branch can unregister them.
        /// </summary>
        List<SoG.Collider> lxSpawnedColliders = new List<SoG.Collider>();
        public void SimulateSeasonSwitch()
        {
            // A radius-5 probe on layer 22 is moved to each candidate cell to test whether a
            // static collider already sits there.
            SoG.SphereCollider xQueryCollider = new SoG.SphereCollider(5.0f, Vector2.Zero, 0.0f, null);
            xQueryCollider.ibitLayers = SoG.Utility.CreateIntMask(22);


            if (SoG.RenderMaster.enPlayfieldPassOne != SoG.RenderMaster.PlayfieldRenderPass.Season_Winter)
            {
                hv2PositionsWithBridge.Clear();
                hv2PositionsWithColliders.Clear();


                // Filling the bridge set before any search keeps cells held by other pieces from
                // being walled.
                foreach (SoG.Collider boxCollider in lxAllBoxColliders)
                {
                    hv2PositionsWithBridge.Add(boxCollider.WorldPosition);
                }

                List<Vector2> lv2SearchDirection = new List<Vector2>() { new Vector2(0, 1), new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, -1) };

                for (int i = 0; i < lxWaterPuzzleBlocks.Count; i++)
                {
                    // Outside winter blocks leave push mode and drop layer 1, keeping only 20 and
                    // 21.
                    lxWaterPuzzleBlocks[i].xCollisionComponent.ChangeColliderLayer(SoG.Utility.CreateIntMask(20, 21));
                    lxWaterPuzzleBlocks[i].bIsInPushMode = false;
                }

                foreach (SoG.Collider boxCollider in lxAllBoxColliders)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // Each piece is probed one 20-unit cell away in four directions: a piece
                        // at (230, 130) checks (230, 150), (250, 130), (210, 130) and (230, 110).
                        Vector2 v2QueryPos = lv2SearchDirection[i] * 20f + boxCollider.WorldPosition;
                        xQueryCollider.xMountTransform.v2Pos = v2QueryPos;

                        if (SoG.Program.game._CollisionMaster_CheckVsStatic(xQueryCollider) == false)
                        {
                            // A free cell gets a box only if it is neither a piece nor already
                            // walled, so a cell next to two pieces is walled once.
                            if (hv2PositionsWithBridge.Contains(v2QueryPos) == false && hv2PositionsWithColliders.Contains(v2QueryPos) == false)
                            {
                                hv2PositionsWithColliders.Add(v2QueryPos);

                                SoG.BoxCollider xSpawnedCollider = new SoG.BoxCollider(24, 24, 0, Vector2.Zero, new SoG.TransformComponent(v2QueryPos), 10000, null);
                                SoG.Program.game.xCollisionMaster.RegisterStaticCollider(xSpawnedCollider);
                                lxSpawnedColliders.Add(xSpawnedCollider);
                            }
                        }
                    }
                }

                // Shores follow the same rules, so a shore cell holding a piece stays open.
                foreach (Vector2 v2 in hv2Shores)
                {
                    if (hv2PositionsWithBridge.Contains(v2) == false && hv2PositionsWithColliders.Contains(v2) == false)
                    {
                        hv2PositionsWithColliders.Add(v2);

                        SoG.BoxCollider xSpawnedCollider = new SoG.BoxCollider(24, 24, 0, Vector2.Zero, new SoG.TransformComponent(v2), 10000, null);
                        SoG.Program.game.xCollisionMaster.RegisterStaticCollider(xSpawnedCollider);
                        lxSpawnedColliders.Add(xSpawnedCollider);
                    }
                }
            }
            else
            {
                // The spawned-collider list is cleared here, so a later non-winter switch starts
                // from an empty list.
                for (int i = 0; i < lxSpawnedColliders.Count; i++)
                {
                    SoG.Program.game.xCollisionMaster.UnregisterStaticCollider(lxSpawnedColliders[i]);
                }
                lxSpawnedColliders.Clear();

                for (int i = 0; i < lxWaterPuzzleBlocks.Count; i++)
                {
                    // Winter adds layer 1 back alongside 20 and 21 and turns push mode on again.
                    lxWaterPuzzleBlocks[i].xCollisionComponent.ChangeColliderLayer(SoG.Utility.CreateIntMask(new int[] { 1, 20, 21 }));
                    lxWaterPuzzleBlocks[i].bIsInPushMode = true;
                }
            }
        }

        public void AddShore(Vector2 v2TopLeft)
        {
            // Stores the cell centre: top-left (60, 320) becomes (70, 330), matching the 20-unit
            // grid of the neighbour search; duplicates collapse in the set.
            hv2Shores.Add(v2TopLeft + new Vector2(10, 10));
        }

        public override void OnAdd()
        {
            //add the shores to the area
            for (int i = 0; i < 6; i++)
            {
                // Each call passes a 20x20 cell's top-left corner; rows and columns step by 20.
                AddShore(new Vector2(60 + i * 20, 320));
                AddShore(new Vector2(60 + i * 20, 420));
                AddShore(new Vector2(180, 340 + i * 20));
            }


            for (int i = 0; i < 3; i++)
            {
                AddShore(new Vector2(220, 120 + i * 20));
                AddShore(new Vector2(380, 120 + i * 20));
            }
            for (int i = 0; i < 7; i++)
            {
                AddShore(new Vector2(240 + i * 20, 180));
            }
            for (int i = 0; i < 6; i++)
            {
                AddShore(new Vector2(400 + i * 20, 280));
            }
            for (int i = 0; i < 3; i++)
            {
                AddShore(new Vector2(400 + i * 20, 320));
            }
            for (int i = 0; i < 3; i++)
            {
                AddShore(new Vector2(460 + i * 20, 360));
            }
            for (int i = 0; i < 3; i++)
            {
                AddShore(new Vector2(520, 300 + i * 20));
            }

            AddShore(new Vector2(380, 300));
            AddShore(new Vector2(440, 340));

            AddShore(new Vector2(520, 200));
            AddShore(new Vector2(500, 220));
            AddShore(new Vector2(500, 240));
            AddShore(new Vector2(540, 180));
            AddShore(new Vector2(560, 200));
            AddShore(new Vector2(580, 220));
            AddShore(new Vector2(580, 240));
            for (int i = 0; i < 3; i++)
            {
                AddShore(new Vector2(520 + i * 20, 260));
            }

            AddShore(new Vector2(640, 120));
            AddShore(new Vector2(640, 140));
            AddShore(new Vector2(660, 160));
            for (int i = 0; i < 3; i++)
            {
                AddShore(new Vector2(680, 160 + i * 20));
            }

            for (int i = 0; i < 7; i++)
            {
                AddShore(new Vector2(700 + i * 20, 220));
            }

            for (int i = 0; i < 5; i++)
            {
                AddShore(new Vector2(840, 120 + i * 20));
            }


            for (int i = 0; i < 6; i++)
            {
                AddShore(new Vector2(760 + i * 20, 320));
            }

            AddShore(new Vector2(740, 340));
            AddShore(new Vector2(740, 360));
            AddShore(new Vector2(720, 360));
            AddShore(new Vector2(700, 380));
            AddShore(new Vector2(700, 400));
            AddShore(new Vector2(680, 400));
            AddShore(new Vector2(660, 400));
            AddShore(new Vector2(640, 420));
            AddShore(new Vector2(640, 440));

        }

        /// <summary>
        /// When exitting this screen to another, save the water puzzle block positions
        /// </summary>
        public override void OnZoneOut()
        {
            // Positions are appended to the session list in lxWaterPuzzleBlocks order.
            List<Vector2> lv2Positions = SoG.Program.game.xGameSessionData.lv2SeasonChangeWaterPuzzlePositions;
            for (int i = 0; i < lxWaterPuzzleBlocks.Count; i++)
            {
                lv2Positions.Add(lxWaterPuzzleBlocks[i].xTransform.v2Pos);
            }
        }

        public override void Update()
        {
            // While the flag stays set an empty message goes out every frame; the flag is cleared
            // only when the client branch of OnAdvancedNetworkMessage handles a reply.
            if (bNewClientConnect)
            {
                SoG.OutMessage om = this.CreateMessage(false);
                this.SendMessage(om);
            }
        }
    }
}
