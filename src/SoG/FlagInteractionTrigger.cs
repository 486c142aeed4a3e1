/*
 * Fires a flag (enFlagID with bySubFlag) when a player interacts, and can first require every
 * player to gather within fPartyRadius of the collider. Update runs each tick and sets bAllHere,
 * and it also chooses one "showman" view whose xGUIStuff.iWaitingForPlayers shows how many players
 * are gathered. SetNewShowman and NumberForShowman write that count and share xCurrentShowMan,
 * which they use to clear the old view's count when the showman changes. InteractedWith reads
 * bAllHere: if it is true, it runs or forwards the flag; if not, it can open a fallback dialogue.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// A dynamic which will trigger a particular Flag (ID and Subflag) when a player interacts with it
    /// </summary>
    public class FlagInteractionTrigger : InteractableDynamic
    {
        public FlagCodex.FlagID enFlagID;
        public byte bySubFlag;
        public bool bHideGatherPopup;
        /// <summary>
        /// Zero or below turns off the gather check, so Update keeps bAllHere true; the same
        /// happens whenever CAS.NumberOfPlayers is 1.
        /// </summary>
        public float fPartyRadius;
        /// <summary>
        /// Recomputed by Update every tick, so values set from outside are overwritten while the
        /// trigger updates.
        /// </summary>
        public bool bAllHere;
        public string sDialogueWhenPartyNotGathered = "";
        /// <summary>
        /// When true and this instance is a network client, InteractedWith sends the flag to the
        /// server instead of handling it locally.
        /// </summary>
        public bool bClientForwardOnly = true;
        /// <summary>
        /// The single view that currently shows the waiting count, or null when none does.
        /// </summary>
        private PlayerView xCurrentShowMan;

        /// <summary>
        /// Chooses the best artificial single player stand-in when multiple players would try to perform the interaction
        /// </summary>
        /// <param name="xView"></param>
        /// <param name="iNumber"></param>
        private void SetNewShowman(PlayerView xView, int iNumber)
        {
            // With the popup hidden, neither the showman nor any GUI counter is touched.
            if (bHideGatherPopup)
                return;

            if (xCurrentShowMan != xView)
            {
                // Clears the previous showman's count before switching, so only one view shows a
                // number at a time.
                if (xCurrentShowMan != null)
                    xCurrentShowMan.xGUIStuff.iWaitingForPlayers = 0;

                xCurrentShowMan = xView;

                if (xCurrentShowMan != null)
                {
                    Program.GetTheGame().xSoundSystem.PlayInterfaceCue("InterfacePop_01");
                    xCurrentShowMan.xGUIStuff.iWaitingForPlayers = iNumber;
                    // Resets the displayed value to 0 while the target value is set to iNumber.
                    xCurrentShowMan.xGUIStuff.iWaitingForPlayersDisplay = 0;
                }
            }
            else
            {
                // Same showman as before: only the count changes, and no sound plays.
                if (xCurrentShowMan != null)
                    xCurrentShowMan.xGUIStuff.iWaitingForPlayers = iNumber;
            }
        }

        private void NumberForShowman(int iNumber)
        {
            if (bHideGatherPopup)
                return;
            if (xCurrentShowMan != null)
                xCurrentShowMan.xGUIStuff.iWaitingForPlayers = iNumber;
        }

        public override void Setup()
        {
            this.bIsPlate = true;
        }

        /// <summary>
        /// Optional, not required if for this object manually gives it (in the constructor) a SemanticStatic
        /// Sets up information based on a Collider and animation direction
        /// </summary>
        /// <param name="colInteractCollider"></param>
        /// <param name="byDir"></param>
        /// <param name="enFlagID"></param>
        /// <param name="bySubFlag"></param>
        public void SetInfo(Collider colInteractCollider, byte byDir, FlagCodex.FlagID enFlagID, byte bySubFlag = 0)
        {
            this.colInteractCollider = colInteractCollider;
            // Uses <, so a value equal to NumberCommonDirections is not passed to
            // SwitchAnimation.
            if (byDir < (byte)Animation.CommonAnimationDirection.NumberCommonDirections)
                this.xRenderComponent.SwitchAnimation(byDir, Animation.CancelOptions.IgnoreIfPlaying); 
            this.enFlagID = enFlagID;
            this.bySubFlag = bySubFlag;
            // Only fills in a position when none was set; a transform already placed away from the
            // origin keeps its spot.
            if (this.xTransform.v2Pos == Vector2.Zero)
                this.xTransform.v2Pos = colInteractCollider.WorldPosition;
        }

        public override void Update()
        {
            bool bNeedParty = fPartyRadius > 0;

            // Example: fPartyRadius 40 with two players gives bNeedParty true and runs the gather
            // logic; fPartyRadius 0 goes to the else branch and leaves bAllHere true.
            if (bNeedParty && CAS.NumberOfPlayers > 1)
            {
                Game1 g = Program.game;
                bool bEnoughPotentialPlayers = false;
                Vector2 v2Center = colInteractCollider.WorldPosition;
                // Looks for at least one living, unlocked player on an overlapping collider layer
                // within the radius; a single such player is enough.
                foreach (PlayerView xView in g.dixPlayers.Values)
                {
                    // if player view is alive and in a valid state
                    if (!xView.xViewStats.bIsDead && !xView.xEntity.bInLockedState
                        && (xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer & this.colInteractCollider.ibitLayers) != 0
                        // and is within party radius
                        && Vector2.Distance(v2Center, xView.xEntity.xTransform.v2Pos) <= this.fPartyRadius)
                    {
                        bEnoughPotentialPlayers = true;
                    }
                }
                // During a cutscene, the gather state is treated as if nobody were nearby, which
                // clears any showman below.
                if (g.xCutsceneMaster.bInCutscene)
                    bEnoughPotentialPlayers = false;

                if (bEnoughPotentialPlayers)
                {
                    bool bMissingPeople = false;
                    bool bThisClientNotInParty = false;
                    bool bCurrentShowmanNotInParty = false;
                    PlayerView xCurrentShowman = xCurrentShowMan;
                    PlayerView xRandomInParty = null;
                    int iPullInParty = 0;
                    foreach (PlayerView xView in g.dixPlayers.Values)
                    {
                        // Counts players differently from the first loop: only death, network
                        // initialization and distance matter here, not lock state or layer.
                        if (xView.xViewStats.bIsDead || !xView.bInitializedToServer || Vector2.Distance(v2Center, xView.xEntity.xTransform.v2Pos) > this.fPartyRadius)
                        {
                            bMissingPeople = true;
                        }
                        else
                        {
                            xRandomInParty = xView;
                            // Despite the name, this is set when the local player is inside the
                            // radius.
                            if (xView == g.xLocalPlayer)
                                bThisClientNotInParty = true;
                            // Despite the name, this is set when the current showman is inside the
                            // radius.
                            if (xView == xCurrentShowman)
                                bCurrentShowmanNotInParty = true;

                            iPullInParty++;
                        }
                    }

                    // Everyone is present: the popup is cleared and interaction is allowed.
                    if (!bMissingPeople)
                    {
                        // party is ready for interaction
                        this.bAllHere = true;
                        SetNewShowman(null, 0);
                    }
                    else if (bThisClientNotInParty)
                    {
                        // indicate on this client that they need more people 
                        this.bAllHere = false;
                        // Example: three players with two in range, one of them local, make the
                        // local view the showman with a count of 2.
                        SetNewShowman(g.xLocalPlayer, iPullInParty);
                    }
                    else if (!bCurrentShowmanNotInParty)
                    {
                        // strip indication of party problems from this client
                        this.bAllHere = false;
                        // xRandomInParty is the last in-range view met while enumerating, not a
                        // random pick.
                        if (xRandomInParty != null)
                            SetNewShowman(xRandomInParty, iPullInParty);
                        g.xLocalPlayer.xGUIStuff.iWaitingForPlayers = 0;
                    }
                    else
                    {
                        this.bAllHere = false;
                        // The current showman is still in range, so only its count is refreshed.
                        NumberForShowman(iPullInParty);
                    }
                }
                else if (xCurrentShowMan != null)
                {
                    // Nobody qualifies, so an active showman is cleared and interaction is
                    // blocked.
                    SetNewShowman(null, 0);
                    this.bAllHere = false;
                }
            }
            else
                this.bAllHere = true;
        }

        public override void InteractedWith(PlayerView xView)
        {
            if (bAllHere)
            {
                // Handled locally on a host or in single player, or when forwarding is turned off;
                // otherwise the client sends it to the server.
                if (!bClientForwardOnly || CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    Program.GetTheGame()._Trigger_HandleTriggerEvent(enFlagID, bySubFlag);
                else
                    Program.game._Trigger_SendFlagToServer(enFlagID, bySubFlag);
            }
            else if (sDialogueWhenPartyNotGathered != "")
            {
                Program.game._Dialogue_EnterWorldDialogue(sDialogueWhenPartyNotGathered, false, "");
            }
        }
    }
}
