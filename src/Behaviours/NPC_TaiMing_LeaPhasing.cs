/*
 * Runs a scripted NPC loop through iState. The NPC waits, phases left into a barrel, is fired back
 * out by it, dashes right onto a plate, waits there, and starts over. The counter iCounter times
 * each step, and the loop is replayed on every machine because animation and position sync are
 * off. The host restarts the loop and sends the barrel's rotation and fire direction to clients
 * through instruction 0. A player talking to the NPC puts it in state 5, which OnUpdate doesn't
 * handle, so the loop holds until the last player stops talking.
 */
using SoG;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Behaviours
{
    public class NPC_TaiMing_LeaPhasing : EnemyBehaviour
    {
        /// <summary>
        /// 0 idle, 1 moving to the barrel, 2 inside the barrel, 3 moving to the plate, 4 standing
        /// on the plate, 5 talking.
        /// </summary>
        public int iState;
        public int iCounter;
        public PhaseBlockingRock_BackAndForth xBarrel;
        public PhaseShiftPlate xPlate;
        public NPC xTannie;
        public bool bClientWaiting;
        /// <summary>
        /// Player numbers currently talking to the NPC. The loop restarts when the set becomes
        /// empty.
        /// </summary>
        public HashSet<byte> lbyCurrentlyTalkingTo = new HashSet<byte>();

        public NPC_TaiMing_LeaPhasing(Enemy xEnemy, PhaseBlockingRock_BackAndForth xBarrel, PhaseShiftPlate xPlate, NPC xTannie)
        {
            this.xOwner = xEnemy;
            this.xBarrel = xBarrel;
            this.xPlate = xPlate;
            this.xTannie = xTannie;
            this.xBarrel.bPlayLowerSoundEffects = true;
            // Position and animation are run locally by this script on each machine, not synced.
            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;
        }

        public override void OnClientUpdate()
        {
            // While this flag is set the client doesn't run the loop; instruction 0 clears it.
            if (bClientWaiting)
                return;
            OnUpdate();
        }

        public override void OnUpdate()
        {
            iCounter++;
            // While anyone is talking, Tannie moves on to animation 103 once animation 102 has
            // played to its end.
            if (lbyCurrentlyTalkingTo.Count > 0 && xTannie.xRenderComponent.iActiveAnimation == 102
                 && xTannie.xRenderComponent.GetCurrentAnimation().bAtEnd == true)
            {
                xTannie.xRenderComponent.SwitchAnimation(103);
            }

            if (iState == 0)
            {
                // During a cutscene the idle step is held at counter 0, so the timed steps below
                // start over afterwards.
                if (Program.game.xCutsceneMaster.bInCutscene)
                {
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(2);
                    return;
                }
                if (iCounter == 1)
                    xTannie.xRenderComponent.SwitchAnimation(102);
                if (iCounter == 4)
                    xOwner.xRenderComponent.SwitchAnimation(3);


                // After 40 idle ticks the NPC phases out: its interact collider goes off, the
                // plate animates, an effect and a sound play, and it rises to virtual height 30.
                if (iCounter == 40)
                {
                    iState = 1;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(100);
                    (xOwner as NPC).colInteractCollider.bIsActive = false;
                    xPlate.xRenderComponent.SwitchAnimation(103);
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xPlate.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PhaseShiftStartv2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.game.xSoundSystem.PlayCue("PhaseShift", xOwner.xTransform.v2Pos, 1.6f);

                    xOwner.xRenderComponent.fVirtualHeight = 30;
                }
            }

            else if (iState == 1)
            {
                // Moves 4 units left per tick and leaves a ghost image each tick until it is
                // within 15 units of the barrel.
                xOwner.xTransform.v2Pos.X -= 4;
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));

                if (xOwner.xTransform.v2Pos.X < xBarrel.xTransform.v2Pos.X + 15)
                {
                    // The barrel is hit as if a local player were inside, the NPC is hidden, and
                    // the barrel animation ID is raised by 10. State 2 lowers it by 10 again.
                    xBarrel.xBarrelInfo.bPretendThereIsLocalPlayerInBarrel = true;
                    xBarrel.BarrelHit();
                    xOwner.xRenderComponent.fAlpha = 0;

                    iState = 2;
                    iCounter = 0;
                    xBarrel.xRenderComponent.SwitchAnimation((ushort)(xBarrel.xRenderComponent.iActiveAnimation + 10));
                }
            }

            else if (iState == 2)
            {
                // After at least 60 ticks, the barrel fires only when its animation is 21 and its
                // rotation counter modulo its rotation speed is 8, which ties the exit to one
                // point in the rotation.
                if (iCounter >= 60)
                {
                    if (xBarrel.xRenderComponent.iActiveAnimation == 21)
                    {
                        if (xBarrel.iRotationCounter % xBarrel.iRotationSpeed == 8)
                        {
                            iState = 3;
                            iCounter = 0;
                            xBarrel.BarrelFire(1, 100);
                            xOwner.xRenderComponent.fAlpha = 1;
                            xBarrel.xRenderComponent.SwitchAnimation((ushort)(xBarrel.xRenderComponent.iActiveAnimation - 10));
                            xBarrel.xBarrelInfo.bPretendThereIsLocalPlayerInBarrel = false;
                        }
                    }
                }
            }

            else if (iState == 3)
            {
                // Moves 4 units right per tick until past the plate's X minus 3, then snaps onto
                // the plate, turns the interact collider back on and fades in from white.
                xOwner.xTransform.v2Pos.X += 4;
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));

                if (xOwner.xTransform.v2Pos.X > xPlate.xTransform.v2Pos.X - 3)
                {
                    xTannie.xRenderComponent.SwitchAnimation(103, Animation.CancelOptions.IgnoreIfPlaying);
                    xOwner.xTransform.v2Pos = xPlate.xTransform.v2Pos;
                    xOwner.xRenderComponent.SwitchAnimation(102);

                    iState = 4;
                    iCounter = 0;

                    (xOwner as NPC).colInteractCollider.bIsActive = true;

                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOwner.xRenderComponent, 4), true);
                    xOwner.xRenderComponent.fVirtualHeight = 0;
                }
            }

            else if (iState == 4)
            {
                // Animation switches at tick 156. At tick 160 only the host restarts the loop, so
                // a client stays in state 4 with its counter rising until instruction 0 arrives.
                if (iCounter == 156)
                {
                    xOwner.xRenderComponent.SwitchAnimation(2);
                }
                if (iCounter == 160)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        iState = 0;
                        iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation(3);

                        // Rotation counter first and fire direction second; InstructionsFromServer
                        // reads them back in that order.
                        SendClientInstruction(0, xBarrel.iRotationCounter, xBarrel.xBarrelInfo.byFireDir);


                    }
                }
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            float fDir = xIns.xEvent.afAlterableValues[0];
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Brings a client back in line with the host: idle state, counter 0, the barrel's
            // direction and rotation taken from the host, and no talkers.
            if (byInstructionID == 0)
            {
                bClientWaiting = false;
                iCounter = 0;
                xOwner.xRenderComponent.SwitchAnimation(2);
                iState = 0;
                xBarrel.SetBarrelDirection((byte)afParams[1]);
                xBarrel.iRotationCounter = (int)afParams[0];
                lbyCurrentlyTalkingTo.Clear();
            }
            else if (byInstructionID == 1)
            {
                // Client side of StartTalkTo: it enters the talking state, turns toward the
                // player, snaps onto the plate and opens dialogue only for the matching local
                // player.
                iState = 5;
                byte byPlNumberThatItsTalkingTo = (byte)afParams[0];
                PlayerView xTempPlayerView = Program.game._Player_GetPlayerViewByNumber(byPlNumberThatItsTalkingTo);
                xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(xTempPlayerView.xEntity.xTransform.v2Pos
                    - xOwner.xTransform.v2Pos));

                xOwner.xTransform.v2Pos = xPlate.xTransform.v2Pos;

                lbyCurrentlyTalkingTo.Add(0);

                if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == byPlNumberThatItsTalkingTo)
                {
                    // Adding the session flag returns true only the first time, so the first talk
                    // gets the first dialogue key and later talks get the second.
                    if (Program.game.xGameSessionData.hsActiveStringFlags.Add("lea0"))
                    {
                        Program.game._Dialogue_EnterWorldDialogue("Nolea01");
                    }
                    else
                    {
                        Program.game._Dialogue_EnterWorldDialogue("Nolea02");
                    }
                }
            }
        }

        /// <summary>
        /// Host side. Talks begin only in the idle or on-plate states, and a player already in the
        /// set is ignored. The player is recorded and clients are told through instruction 1.
        /// </summary>
        public void StartTalkTo(byte byPlayerNumber)
        {
            if (this.lbyCurrentlyTalkingTo.Contains(byPlayerNumber))
                return;

            if (this.iState == 0 || this.iState == 4)
            {
                this.lbyCurrentlyTalkingTo.Add(byPlayerNumber);
                this.SendClientInstruction(1, byPlayerNumber);

                iState = 5;
                PlayerView xTempPlayerView = Program.game._Player_GetPlayerViewByNumber(byPlayerNumber);
                xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(xTempPlayerView.xEntity.xTransform.v2Pos
                    - xOwner.xTransform.v2Pos));

                if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == byPlayerNumber)
                {
                    if (Program.game.xGameSessionData.hsActiveStringFlags.Add("lea0"))
                    {
                        Program.game._Dialogue_EnterWorldDialogue("Nolea01");
                    }
                    else
                    {
                        Program.game._Dialogue_EnterWorldDialogue("Nolea02");
                    }
                }
            }
        }

        public void StopTalkTo(byte byPlayerNumber)
        {
            // Only players in the set count. When the last one leaves, the loop restarts at state
            // 0 and the barrel state is sent to clients again.
            if (!this.lbyCurrentlyTalkingTo.Contains(byPlayerNumber))
                return;

            this.lbyCurrentlyTalkingTo.Remove(byPlayerNumber);
            if (this.lbyCurrentlyTalkingTo.Count == 0)
            {
                iState = 0;
                iCounter = 0;
                xOwner.xRenderComponent.SwitchAnimation(3);

                this.SendClientInstruction(0, xBarrel.iRotationCounter, xBarrel.xBarrelInfo.byFireDir);
            }
        }

        /// <summary>
        /// Client requests: 0 starts talking and 1 stops talking, with the player number in the
        /// first parameter.
        /// </summary>
        public override void RequestFromClient(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                byte byPlayerNumber = (byte)afParams[0];
                StartTalkTo(byPlayerNumber);
            }
            else if (byInstructionID == 1)
            {
                byte byPlayerNumber = (byte)afParams[0];
                StopTalkTo(byPlayerNumber);
            }
        }

        public override void OnGenericOutsideInstruction(int iID)
        {
            // The host acts directly for its local player, while a client sends the same player
            // number to the host as a request.
            if (iID == 0)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    StartTalkTo(CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
                else
                    this.SendServerRequest(0, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
            }
            if (iID == 1)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    StopTalkTo(CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
                else
                    this.SendServerRequest(1, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
            }
        }
    }
}
