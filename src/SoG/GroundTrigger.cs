/*
 * Fires OnTrigger when a hitbox overlaps any collider from a list and, optionally, players. In
 * gather mode it fires only on a non-client, and only when every living, server-initialized player
 * is inside. Until then one player inside, the showman, gets a waiting-for-players count in their
 * GUI state. xCurrentShowMan persists between frames so that a change of showman can be detected.
 * OnTrigger is empty here, and subclasses supply the action.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace SoG {
    public class GroundTrigger : ITrigger {
        public Collider colHitbox;

        /// <summary>
        /// Never null after construction: a null argument becomes an empty list.
        /// </summary>
        public List<Collider> lcolCollidersToCheckAgainst;

        public bool bHasTriggered;

        public bool bCheckVsPlayers;

        /// <summary>
        /// When set, player checks use the all-players gather rule in Update instead of firing for
        /// each player.
        /// </summary>
        public bool bGatherFriends;

        public bool bHideGatherPopup;

        public bool bDisableOnTrigger = true;

        /// <summary>
        /// The player currently showing the waiting count; null when no popup is active.
        /// </summary>
        private PlayerView xCurrentShowMan;

        public GroundTrigger(Collider p_colHitbox, List<Collider> p_lcolCollidersToCheckAgainst, bool p_bBroadcast) {
            this.colHitbox = p_colHitbox;
            this.lcolCollidersToCheckAgainst = p_lcolCollidersToCheckAgainst;
            if (this.lcolCollidersToCheckAgainst == null) {
                this.lcolCollidersToCheckAgainst = new List<Collider>();
            }
            this.bBroadcastTrigger = p_bBroadcast;
        }

        /// <summary>
        /// Moving the popup to another player zeroes the old showman's count, plays an interface
        /// cue, and restarts the new showman's display counter at 0. The same player only receives
        /// the new count, and passing null clears the popup. While bHideGatherPopup is set nothing
        /// changes, so the showman stays null.
        /// </summary>
        private void SetNewShowman(PlayerView xView, int iNumber) {
            if (this.bHideGatherPopup) {
                return;
            }
            if (this.xCurrentShowMan != xView) {
                if (this.xCurrentShowMan != null) {
                    this.xCurrentShowMan.xGUIStuff.iWaitingForPlayers = 0;
                }
                this.xCurrentShowMan = xView;
                if (this.xCurrentShowMan != null) {
                    Program.GetTheGame().xSoundSystem.PlayInterfaceCue("InterfacePop_01");
                    this.xCurrentShowMan.xGUIStuff.iWaitingForPlayers = iNumber;
                    this.xCurrentShowMan.xGUIStuff.iWaitingForPlayersDisplay = 0;
                    return;
                }
            } else if (this.xCurrentShowMan != null) {
                this.xCurrentShowMan.xGUIStuff.iWaitingForPlayers = iNumber;
            }
        }

        private void NumberForShowman(int iNumber) {
            if (this.bHideGatherPopup) {
                return;
            }
            if (this.xCurrentShowMan != null) {
                this.xCurrentShowMan.xGUIStuff.iWaitingForPlayers = iNumber;
            }
        }

        public override void Update() {
            // This class never sets the flag; GroundFlagTrigger does in its OnTrigger.
            if (this.bHasTriggered) {
                return;
            }
            // Each overlapping collider calls OnTrigger, so several overlaps fire several times in
            // one frame.
            for (int i = 0; i < this.lcolCollidersToCheckAgainst.Count; i++) {
                if (Program.GetTheGame().xCollisionMaster.TryCollision(this.colHitbox, this.lcolCollidersToCheckAgainst[i])) {
                    this.OnTrigger();
                }
            }
            if (!this.bCheckVsPlayers) {
                return;
            }
            if (!this.bGatherFriends) {
                foreach (PlayerView current in Program.GetTheGame().dixPlayers.Values) {
                    if (Program.GetTheGame().xCollisionMaster.TryCollision(this.colHitbox, current.xEntity.xCollisionComponent.xMovementCollider)) {
                        this.OnTrigger();
                    }
                }
                return;
            }
            Game1 xGame = SoG.Program.game;
            bool bAnyoneInside = false;
            // The first pass only asks whether any living, unlocked player overlaps; if none does,
            // the popup is cleared below.
            foreach (PlayerView current in xGame.dixPlayers.Values) {
                if (!current.xViewStats.bIsDead && !current.xEntity.bInLockedState && Program.GetTheGame().xCollisionMaster.TryCollision(this.colHitbox, current.xEntity.xCollisionComponent.xMovementCollider)) {
                    bAnyoneInside = true;
                }
            }
            if (bAnyoneInside) {
                bool bSomeoneMissing = false;
                bool bLocalInside = false;
                bool bShowmanInside = false;
                PlayerView xPreviousShowMan = this.xCurrentShowMan;
                PlayerView xNewShowMan = null;
                int iNumber = 0;
                // The second pass counts present players and marks anyone dead, not yet
                // initialized to the server, or outside as missing. Example: with three players
                // and two inside, one of them local, iNumber is 2 and both bSomeoneMissing and
                // bLocalInside are true.
                foreach (PlayerView current in xGame.dixPlayers.Values) {
                    if (current.xViewStats.bIsDead || !current.bInitializedToServer || !Program.GetTheGame().xCollisionMaster.TryCollision(this.colHitbox, current.xEntity.xCollisionComponent.xMovementCollider)) {
                        bSomeoneMissing = true;
                    } else {
                        // Ends as the last present player in dictionary order.
                        xNewShowMan = current;
                        if (current == xGame.xLocalPlayer) {
                            bLocalInside = true;
                        }
                        if (current == xPreviousShowMan) {
                            bShowmanInside = true;
                        }
                        iNumber++;
                    }
                }
                // Clients never fire here; they only show the count.
                if (!bSomeoneMissing && xGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) {
                    this.OnTrigger();
                    this.SetNewShowman(null, 0);
                    return;
                }
                // When the local player is inside, it takes the popup, so its own screen shows the
                // count.
                if (bLocalInside) {
                    this.SetNewShowman(xGame.xLocalPlayer, iNumber);
                    return;
                }
                if (!bShowmanInside) {
                    if (xNewShowMan != null) {
                        this.SetNewShowman(xNewShowMan, iNumber);
                    }
                    // The local player is outside in this branch, so its own count is cleared.
                    xGame.xLocalPlayer.xGUIStuff.iWaitingForPlayers = 0;
                    return;
                }
                this.NumberForShowman(iNumber);
                return;
            } else if (this.xCurrentShowMan != null) {
                this.SetNewShowman(null, 0);
            }
        }

        public override void OnTrigger() {
        }
    }
}
