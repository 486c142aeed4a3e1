/*
 * Trigger types that check players and other entities each frame and act when they overlap a
 * region. A pressure plate resets a puzzle while it is stood on, and drives the plate's animation
 * and sounds from a counter that rises while the plate is occupied and falls otherwise. In gather
 * mode, every player inside a gather rectangle must be on the plate. Other triggers rewrite the
 * collider layer bits of whatever overlaps them, set render components' virtual height by ramp, by
 * fixed value or by chained spread, and slide players vertically across a sloped stair region.
 * Each trigger sets bRunOnClients and does its work in Update; only the puzzle plate's OnTrigger
 * does anything.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Pressure plate that calls the puzzle's Reset through OnTrigger on every frame the occupancy
    /// check passes. Only the host or a local game calls it, but the plate's animation and counter
    /// also run on clients.
    /// </summary>
    public class PuzzleResetTrigger : ITrigger
    {
        public Collider colHitbox;
        public IPuzzle lolpuz;

        /// <summary>
        /// Created only in networked games with gather mode on; otherwise it stays null, and Update
        /// skips the popup count.
        /// </summary>
        Watchers.GatherFriendsPopupWatcher xGatherPopup;
        /// <summary>
        /// In gather mode, every player inside this area must be on the plate; if it is left empty,
        /// every player in the game counts.
        /// </summary>
        public Rectangle recGatherInside = Rectangle.Empty;

        /// <summary>
        /// The constructor does not set this, so it must be assigned before the first Update, which
        /// dereferences it.
        /// </summary>
        public AnimatedRenderComponent xPlateRC;

        /// <summary>
        /// Occupancy counter: Update subtracts 2 each frame and adds 3 while the plate is occupied,
        /// so it climbs 1 per occupied frame and falls 2 per empty one.
        /// </summary>
        public int iStandCounter = 0;
        /// <summary>
        /// True only when the previous Update found the plate occupied; it is read early in the
        /// next Update, before being cleared.
        /// </summary>
        bool bLastStand = false;

        public bool bGatherFriends = true;

        /// <summary>
        /// Handle to the mid-spin sound, kept so that the release can stop it.
        /// </summary>
        SoundSystem.CueWrapper xMidSnurr;

        /// <summary>
        /// p_bBroadcast goes to bBroadcastTrigger, and bRunOnClients is forced on so the plate
        /// animates on every peer.
        /// </summary>
        public PuzzleResetTrigger(Collider p_colHitbox, IPuzzle p_lolpuz, bool p_bBroadcast, bool bGatherFriends = true)
        {
            this.colHitbox = p_colHitbox;
            this.bBroadcastTrigger = p_bBroadcast;
            lolpuz = p_lolpuz;
            bRunOnClients = true;
            this.bGatherFriends = bGatherFriends;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.LocalOnly)
            {
                if (bGatherFriends)
                {
                    // Popup placed 20 right of and 20 above the hitbox's world position, then
                    // registered with the entity master.
                    Watchers.GatherFriendsPopupWatcher xPopup = new Watchers.GatherFriendsPopupWatcher(new Vector2(this.colHitbox.WorldPosition.X, this.colHitbox.WorldPosition.Y) + new Vector2(20.0f,-20.0f), this.colHitbox);
                    xPopup.xRC.bDisappearAtFull = true;
                    Program.game._EntityMaster_AddWatcher(xPopup, true);
                    xGatherPopup = xPopup;
                }
            }
        }
        public override void Update()
        {
            this.xPlateRC.Update();

            if (iStandCounter > 0)
            {
                int iCounterStart = iStandCounter;
                iStandCounter -= 2;

                // Plays the cue only on the frame the counter drops from above 40 to 40 or below
                // while nobody stood on the plate last frame, e.g. 42 to 40.
                if (!bLastStand && iCounterStart > 40 && iStandCounter <= 40)
                {
                    Program.game.xSoundSystem.PlayCue("PuzzlePlateSpinEnd", xPlateRC.xTransform.v2Pos);
                }
            }

            if (iStandCounter > 0)
            {
                // Animation index 0 is the resting plate, so the first frame with a positive
                // counter starts pressing it down.
                if (xPlateRC.iActiveAnimation == 0)
                {
                    xPlateRC.SwitchAnimation((ushort)PuzzlePlateAnimations.GetDown, Animation.CancelOptions.IgnoreIfPlaying);
                    Program.game.xSoundSystem.PlayCue("PuzzlePlateDown", xPlateRC.xTransform.v2Pos);
                }
                else
                {
                    // Spin speed and spin sounds are adjusted only while the Stand animation
                    // plays.
                    if (xPlateRC.iActiveAnimation == (ushort)PuzzlePlateAnimations.Stand)
                    {
                        float gStandSpeed = 0.75f;
                        if (xMidSnurr == null && iStandCounter > 10)
                        {
                            xMidSnurr = Program.game.xSoundSystem.PlayCue("PuzzlePlateSpinMid", xPlateRC.xTransform.v2Pos);
                        }
                        if (iStandCounter == 0)
                        {
                            Program.game.xSoundSystem.PlayCue("PuzzlePlateSpinStart", xPlateRC.xTransform.v2Pos);
                        }
                        // Restarts the mid-spin cue every 80 true frames while the counter stays
                        // above 50.
                        if (Program.game.iTrueFrameUpdates % 80 == 0 && iStandCounter > 50)
                        {
                            xMidSnurr = Program.game.xSoundSystem.PlayCue("PuzzlePlateSpinMid", xPlateRC.xTransform.v2Pos);
                        }

                        // The cap of 120 bounds the speed-up at 0.75 + (120 - 50) / 60, about 1.92
                        // times normal animation speed; a counter of 80 gives 1.25.
                        if (iStandCounter > 120)
                        { iStandCounter = 120; }
                        if (iStandCounter > 50)
                        {
                            gStandSpeed = 0.75f + ((iStandCounter - 50) / 60.0f);
                        }
                        
                        if (gStandSpeed < 0.75)
                        { gStandSpeed = 0.75f; }
                        xPlateRC.fAnimationTimeWarp = gStandSpeed;
                    }
                    // Near zero, the plate rises only once its animation reaches rendered frame 0
                    // and nobody stood on it last frame. Otherwise the counter is held at 9, so
                    // this check repeats every frame until the spin lines up.
                    if (iStandCounter <= 10)
                    {
                        if (xPlateRC.GetCurrentAnimation().iRenderedFrame == 0 && !bLastStand)
                        {
                            xPlateRC.SwitchAnimation((ushort)PuzzlePlateAnimations.GetUp, Animation.CancelOptions.IgnoreIfPlaying);
                            Program.game.xSoundSystem.PlayCue("PuzzlePlateReleased", xPlateRC.xTransform.v2Pos);
                            this.iStandCounter = 0;
                            if (xMidSnurr != null)
                            {
                                xMidSnurr.Stop();
                                xMidSnurr = null;
                            }
                        }
                        else
                        {
                            this.iStandCounter = 9;
                        }
                    }
                }
            }

            // Only the players' hitbox colliders are checked for occupancy.
            List<Collider> lxCheckAgainst = Program.GetTheGame().xCollisionMaster.dexHitboxColliders[Collider.ColliderLayers.Players];
            bLastStand = false;
            
            // Without gather mode the count stays 1, so any single player touching the plate is
            // enough.
            int iNumberOnPlate = 1;
            if (bGatherFriends)
            {
                iNumberOnPlate = 0;
                if (xGatherPopup != null)
                {
                    // The popup's target count is rebuilt each frame from the players inside the
                    // gather rectangle; with an empty rectangle it stays 0.
                    xGatherPopup.xRC.iOverrideTargetCount = 0;
                    for (int i = 0; i < lxCheckAgainst.Count; i++)
                    {
                        if (recGatherInside != Rectangle.Empty && recGatherInside.Contains(Utility.Vector2ToPoint(lxCheckAgainst[i].WorldPosition)))
                        {
                            xGatherPopup.xRC.iOverrideTargetCount++;
                        }
                    }
                }

                // Every counted player must overlap the plate, and the first one who does not ends
                // Update early, skipping both the trigger and the counter increase. For example,
                // three players in the rectangle with only two on the plate give no trigger.
                for (int i = 0; i < lxCheckAgainst.Count; i++)
                {
                    if (recGatherInside == Rectangle.Empty || recGatherInside.Contains(Utility.Vector2ToPoint(lxCheckAgainst[i].WorldPosition)))
                    {
                        iNumberOnPlate++;
                        if (!Program.GetTheGame().xCollisionMaster.TryCollision(this.colHitbox, lxCheckAgainst[i]))
                        {
                            return;
                        }
                    }
                }
            }
            else
            {
                bool bDidCollide = false;
                for (int i = 0; i < lxCheckAgainst.Count; i++)
                {
                    if (Program.GetTheGame().xCollisionMaster.TryCollision(this.colHitbox, lxCheckAgainst[i]))
                    { bDidCollide = true; }
                }
                if (!bDidCollide)
                {
                    return;
                }
            }

            // Zero is reached only in gather mode, when no player was inside the rectangle.
            if (iNumberOnPlate == 0)
            { return; }
            bLastStand = true;

            // Clients skip the puzzle reset but still raise the counter, so the plate animates
            // locally.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                OnTrigger();
            }
            
            this.iStandCounter += 3;
        }

        public override void OnTrigger()
        {
            lolpuz.Reset();
        }
    }
    /// <summary>
    /// Moves whatever overlaps its hitbox onto the configured collider layers: players, enemies,
    /// one kind of enemy spell, a fixed range of NPCs, and height-difference intercept colliders.
    /// </summary>
    public class ColliderLayerSwitchTrigger : ITrigger
    {
        /// <summary>
        /// Bit mask written into the layer bits of overlapping colliders.
        /// </summary>
        public int ibitColliderLayers;
        public Collider colHitbox;
        /// <summary>
        /// When true, enemies and enemy spells are left out of the scan.
        /// </summary>
        public bool bIgnoreEnemies;
        public ColliderLayerSwitchTrigger(int p_ibitColliderLayers, Collider p_colHitbox)
        {
            this.ibitColliderLayers = p_ibitColliderLayers;
            this.colHitbox = p_colHitbox;
            this.bRunOnClients = true;

            // Sets every bit except the sign bit on the trigger's own hitbox, then tags it with
            // the static outline special layer.
            this.colHitbox.ibitLayers = int.MaxValue;
            this.colHitbox.AddSpecialLayer(Collider.SpecialLayer.StaticOutlineCollider);
        }
        /// <summary>
        /// Applies the layer switch to a single collider on demand, independently of Update.
        /// </summary>
        public void TrySingle(Collider colToCheck)
        {
            if (Program.GetTheGame().xCollisionMaster.TryCollision(this.colHitbox, colToCheck))
            {
                colToCheck.ibitLayers = ibitColliderLayers;
            }
        }
        public override void Update()
        {
            List<Collider> lxCheckAgainst;
            // Missing layer entries fall back to empty lists, so a map without enemies or
            // intercept colliders simply skips those loops.
            if (!bIgnoreEnemies && Program.GetTheGame().xCollisionMaster.dexHitboxColliders.ContainsKey(Collider.ColliderLayers.Enemies))
            { lxCheckAgainst = Program.GetTheGame().xCollisionMaster.dexHitboxColliders[Collider.ColliderLayers.Enemies]; }
            else
            { lxCheckAgainst = new List<Collider>(); }

            List<Collider> lxInteract;
            if (Program.GetTheGame().xCollisionMaster.dexHitboxColliders.ContainsKey(Collider.ColliderLayers.HeighDifferenceIntercept))
            { lxInteract = Program.GetTheGame().xCollisionMaster.dexHitboxColliders[Collider.ColliderLayers.HeighDifferenceIntercept]; }
            else
            { lxInteract = new List<Collider>(); }

            List<Collider> lxNpcColliders = new List<Collider>();
            // Looks up NPC ids 10000 to 10003 inclusive; ids not in the NPC list are skipped.
            for(ushort i = 10000; i < 10004; i++)
            {
                if (Program.GetTheGame().dixNPCList.ContainsKey(i))
                {
                    lxNpcColliders.Add(Program.GetTheGame().dixNPCList[i].xCollisionComponent.xMovementCollider);
                }
            }

            foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
            {
                // Players in teleport mode keep their current layers.
                if (!xView.xEntity.bInTeleportMode)
                {
                    if (Program.GetTheGame().xCollisionMaster.TryCollision(this.colHitbox, xView.xEntity.xCollisionComponent.xMovementCollider))
                    {
                        xView.xEntity.xCollisionComponent.ChangeColliderLayer(this.ibitColliderLayers);
                    }
                }
            }

            for (int i = 0; i < lxCheckAgainst.Count; i++)
            {
                if (Program.GetTheGame().xCollisionMaster.TryCollision(this.colHitbox, lxCheckAgainst[i]))
                {
                    if (lxCheckAgainst[i].xOwnerObject.enEntityType == IEntity.EntityType.Enemy)
                    {
                        Enemy xEnemy = lxCheckAgainst[i].xOwnerObject as Enemy;
                        xEnemy.xCollisionComponent.ChangeColliderLayer(this.ibitColliderLayers);
                    } else if (lxCheckAgainst[i].xOwnerObject.enEntityType == IEntity.EntityType.Spell)
                    {
                        // Among spells, only the spinning shield type changes layers; other spell
                        // owners fail the as-cast and are skipped.
                        _EnemySpells_SpinningShieldThings xShield = lxCheckAgainst[i].xOwnerObject as _EnemySpells_SpinningShieldThings;
                        if (xShield != null)
                        {
                            xShield.xCollisionComponent.ChangeColliderLayer(this.ibitColliderLayers);
                        }
                    }
                }
            }

            for(int i = 0; i < lxNpcColliders.Count; i++)
            {
                if (Program.GetTheGame().xCollisionMaster.TryCollision(this.colHitbox, lxNpcColliders[i]))
                {
                    // Owners here are cast to Enemy and then to NPC, so both the movement
                    // collision and the interact collider take the new bits.
                    Enemy xNPC = lxNpcColliders[i].xOwnerObject as Enemy;
                    xNPC.xCollisionComponent.ChangeColliderLayer(this.ibitColliderLayers);

                    (xNPC as NPC).colInteractCollider.ibitLayers = this.ibitColliderLayers;
                }
            }

            for (int i = 0; i < lxInteract.Count; i++)
            {
                if (Program.GetTheGame().xCollisionMaster.TryCollision(this.colHitbox, lxInteract[i]))
                {
                    // NPC owners get their interact collider (if any) and their collision
                    // component switched. Dynamic environment owners get both the collider and
                    // their component switched, and any other owner gets only the collider's bits.
                    if (lxInteract[i].xOwnerObject is NPC)
                    {
                        NPC xNPC = lxInteract[i].xOwnerObject as NPC;
                        if (xNPC.colInteractCollider != null)
                        {
                            xNPC.colInteractCollider.ibitLayers = this.ibitColliderLayers;
                        }
                        xNPC.xCollisionComponent.ChangeColliderLayer(this.ibitColliderLayers);
                    } else if (lxInteract[i].xOwnerObject is DynamicEnvironment)
                    {
                        lxInteract[i].ibitLayers = this.ibitColliderLayers;
                        (lxInteract[i].xOwnerObject as DynamicEnvironment).xCollisionComponent.ChangeColliderLayer(this.ibitColliderLayers);
                    }
                    else
                    {
                        lxInteract[i].ibitLayers = this.ibitColliderLayers;
                    }
                }
            }
        }
        /// <summary>
        /// Empty, because all switching happens in Update.
        /// </summary>
        public override void OnTrigger()
        {
        }
    }

    /// <summary>
    /// Sets fVirtualHeight on the render components in the resort-height set, based on their
    /// position and the chosen mode.
    /// </summary>
    public class HeightModifyTrigger : ITrigger
    {
        public Rectangle recHitbox;

        /// <summary>
        /// In ramp mode these are strips above and below the main box; in propagate mode the top
        /// rectangle bounds how far the height may spread.
        /// </summary>
        public Rectangle recHitboxBottom;
        public Rectangle recHitboxTop;
        public float fBottomHeight;
        public float fTopHeight;

        public SwitchType enSwitchType = SwitchType.Vertical;

        public enum SwitchType {Vertical, Horizontal, InstantMax, InstantMin, SetAndPropagate}

        /// <summary>
        /// Propagate mode: p_colHitbox is where a spread starts, recAffectBox bounds how far it
        /// travels, and p_fSetHeight is the height given to every component it reaches.
        /// </summary>
        public HeightModifyTrigger(Rectangle p_colHitbox, Rectangle recAffectBox, float p_fSetHeight)
        {
            this.recHitbox = p_colHitbox;
            fTopHeight = p_fSetHeight;
            recHitboxTop = recAffectBox;
            enSwitchType = SwitchType.SetAndPropagate;
            this.bRunOnClients = true;
        }
        /// <summary>
        /// Ramp mode (the field default, Vertical): heights interpolate across the box, and
        /// 20-pixel strips directly above and below it are pinned to the top and bottom heights.
        /// </summary>
        public HeightModifyTrigger(Rectangle p_colHitbox, float p_fBottomHeight, float p_fTopHeight)
        {
            this.recHitbox = p_colHitbox;
            fTopHeight = p_fTopHeight;
            fBottomHeight = p_fBottomHeight;
            recHitboxTop = new Rectangle(recHitbox.Left, recHitbox.Top - 20, recHitbox.Width, 20);
            recHitboxBottom = new Rectangle(recHitbox.Left, recHitbox.Bottom, recHitbox.Width, 20);
            this.bRunOnClients = true;
        }
        public override void Update()
        {
            HashSet<RenderComponent> lxComps = Program.GetTheGame().xRenderMaster.lxResortHeight;

            foreach (RenderComponent xComp in lxComps)
            {
                if (enSwitchType == SwitchType.Vertical)
                {

                    // Positions are truncated to ints before the containment tests.
                    if (this.recHitbox.Contains((int)xComp.xTransform.v2Pos.X, (int)xComp.xTransform.v2Pos.Y))
                    {
                        // The fraction rises from 0 at the box bottom to 1 at its top. For
                        // example, box Y 100 and height 50 with a position at Y 130 give (150 -
                        // 130) / 50 = 0.4, so heights 0 and 10 yield 4.
                        float fDif = (float)(recHitbox.Bottom - xComp.xTransform.v2Pos.Y) / recHitbox.Height;
                        xComp.fVirtualHeight = fBottomHeight + (fTopHeight - fBottomHeight) * fDif;
                    } else if (recHitboxTop.Contains((int)xComp.xTransform.v2Pos.X, (int)xComp.xTransform.v2Pos.Y))
                    {
                        xComp.fVirtualHeight = fTopHeight;
                    }
                    else if (recHitboxBottom.Contains((int)xComp.xTransform.v2Pos.X, (int)xComp.xTransform.v2Pos.Y))
                    {
                        xComp.fVirtualHeight = fBottomHeight;
                    }
                } else if (enSwitchType == SwitchType.InstantMax)
                {
                    if (this.recHitbox.Contains((int)xComp.xTransform.v2Pos.X, (int)xComp.xTransform.v2Pos.Y))
                    {
                        xComp.fVirtualHeight = fTopHeight;
                    }
                } else if (enSwitchType == SwitchType.InstantMin)
                {
                    if(this.recHitbox.Contains((int)xComp.xTransform.v2Pos.X, (int)xComp.xTransform.v2Pos.Y))
                    {
                        xComp.fVirtualHeight = fBottomHeight;
                    }
                } else if (enSwitchType == SwitchType.SetAndPropagate)
                {
                    // Each starting component gets a fresh visited list, so each one spreads
                    // independently and can revisit components that another start already reached.
                    List<RenderComponent> lxPropagateTest = new List<RenderComponent>();
                    if (this.recHitbox.Contains((int)xComp.xTransform.v2Pos.X, (int)xComp.xTransform.v2Pos.Y))
                    {
                        Propagate(lxPropagateTest, xComp, 0);
                    }
                }
            }
        }
        /// <summary>
        /// Flood fill: sets the source to fTopHeight, then recurses into every height-resorting
        /// component within 40 units that lies in recHitboxTop. Chains of nearby components
        /// therefore carry the height across the affect box, and the visited list stops cycles.
        /// </summary>
        public void Propagate(List<RenderComponent> lxAlreadyTriggered, RenderComponent xSource, int iDepth)
        {
            if (lxAlreadyTriggered.Contains(xSource)) { return; }
            xSource.fVirtualHeight = fTopHeight;
            lxAlreadyTriggered.Add(xSource);

            List<RenderComponent> lxAll = Program.GetTheGame().xRenderMaster.lxSortedRenderComponents;
            for (int i = 0; i < lxAll.Count; i++)
            {
                if (lxAll[i].bReSortHeight && lxAll[i] != xSource && Vector2.Distance(xSource.xTransform.v2Pos, lxAll[i].xTransform.v2Pos) <= 40)
                {
                    if (this.recHitboxTop.Contains((int)lxAll[i].xTransform.v2Pos.X, (int)lxAll[i].xTransform.v2Pos.Y))
                    {
                        Propagate(lxAlreadyTriggered, lxAll[i], iDepth + 1);
                    }
                }
            }
        }
        public override void OnTrigger()
        {
        }
    }

    /// <summary>
    /// Slanted region in which a player's vertical position follows their horizontal movement, as
    /// on a staircase.
    /// </summary>
    public class StairCaseTrigger : ITrigger
    {
        public Vector2 v2RightTop;
        public Vector2 v2RightBot;
        public Vector2 v2LeftTop;
        public Vector2 v2LeftBot;

        /// <summary>
        /// Last X of each player inside the region; the entry is removed when they leave, so
        /// re-entry starts without a jump.
        /// </summary>
        public Dictionary<PlayerView, float> dxiPrevPos = new Dictionary<PlayerView, float>();

        public float fLeftHeight;
        public float fRightHeight;
        private float fSlopePerPixel;
        
        public StairCaseTrigger(Vector2 v2LeftTop, Vector2 v2LeftBot, float fWidth, float fLeftHeight, float fRightHeight)
        {
            this.v2LeftBot = v2LeftBot;
            this.v2LeftTop = v2LeftTop;
            this.fLeftHeight = fLeftHeight;
            this.fRightHeight = fRightHeight;
            int iPosNeg = 1;
            if (fLeftHeight > fRightHeight) { iPosNeg = -1; }
            // Equals (fRightHeight - fLeftHeight) / fWidth: left 0, right 40 and width 80 give
            // 0.5.
            this.fSlopePerPixel = Math.Abs(fLeftHeight - fRightHeight) * iPosNeg / fWidth;
            this.v2RightTop = new Vector2(v2LeftTop.X + fWidth, v2LeftTop.Y + (fRightHeight - fLeftHeight));
            this.v2RightBot = new Vector2(v2LeftBot.X + fWidth, v2LeftBot.Y + (fRightHeight - fLeftHeight));
            bRunOnClients = true;
        }

        /// <summary>
        /// Strict test: X must lie between the left corners' X and v2RightBot.X. Y must lie between
        /// the top and bottom lines, each starting at its left corner's Y and decreasing by
        /// fSlopePerPixel per pixel to the right. With slope 0.5 and left corners at (100,200) and
        /// (100,260), X 140 accepts Y strictly between 180 and 240.
        /// </summary>
        private bool IsWithin(Vector2 v2Pos)
        {
            if (v2Pos.X > v2LeftTop.X && v2Pos.X < v2RightBot.X)
            {
                float fBoundarySolutionBot = v2LeftBot.Y - Math.Abs(v2Pos.X - v2LeftTop.X) * fSlopePerPixel;
                float fBoundarySolutionTop = v2LeftTop.Y - Math.Abs(v2Pos.X - v2LeftTop.X) * fSlopePerPixel;
                if (v2Pos.Y < fBoundarySolutionBot && v2Pos.Y > fBoundarySolutionTop)
                {
                    return true;
                }
            }
            return false;
        }
        public override void Update()
        {
            foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
            {
                if (this.IsWithin(xView.xEntity.xTransform.v2Pos))
                {
                    if (this.dxiPrevPos.ContainsKey(xView))
                    {
                        // Moving right by dx lifts the player by dx * slope on screen, e.g. 4
                        // pixels at 0.5 lowers Y by 2; moving left lowers the player. The first
                        // frame inside only records X.
                        float fMovedHowMuch = xView.xEntity.xTransform.v2Pos.X - this.dxiPrevPos[xView];
                        xView.xEntity.xTransform.v2Pos.Y -= fMovedHowMuch * this.fSlopePerPixel;
                    }
                    this.dxiPrevPos[xView] = xView.xEntity.xTransform.v2Pos.X;
                }
                else
                {
                    this.dxiPrevPos.Remove(xView);
                }
            }
        }
        public override void OnTrigger()
        {
        }
    }
    /// <summary>
    /// Holds no state or behaviour beyond its parameterless constructor.
    /// </summary>
    public class ITriggerCondition
    {
        public ITriggerCondition()
        {

        }
    }
}
