/*
 * Runs a bird that can hop to a new spot with a shadow beneath it, idle on its perch, and flee
 * from nearby players, kept in step across the network. FlyToNewSpot and FlyAway change state on
 * the server and send instruction codes 1 and 0. OnNetworkInstruction replays those codes on other
 * machines. Update first plays any pending hop driven by iTransferCounter; otherwise it runs the
 * perched or flight logic keyed on iFlownAway. Setup must run before Update, because the hop
 * writes to xShadow.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class AmbientBird_FeedInRun : DynamicEnvironment
    {
        /// <summary>
        /// Start point of every hop. It is captured on the first Update while still Vector2.Zero
        /// and is not changed afterward.
        /// </summary>
        public Vector2 v2OriginalPosition = Vector2.Zero;
        public Vector2 v2TransferPosition = Vector2.Zero;
        public Vector2 v2TravelDirection = new Vector2(1, 0);

        /// <summary>
        /// Zero when no hop is pending. Otherwise it is a per-frame counter, and the hop motion
        /// starts once it reaches 50.
        /// </summary>
        public int iTransferCounter = 0;
        public int iFlownAway = 0;
        bool bFlyingIn = false;

        /// <summary>
        /// FlyToNewSpot sets this, so a bird that has hopped no longer reacts to players.
        /// </summary>
        public bool bDontFlyAway = false;
        int iHardUpdate = 0;

        public StaticRenderComponent xShadow;

        /// <summary>
        /// Queues a hop to v2NewPos after a random delay and counts it toward the quest counter. On
        /// the server it also tells other machines to do the same.
        /// </summary>
        public void FlyToNewSpot(Vector2 v2NewPos)
        {
            v2TransferPosition = v2NewPos;
            // Next(24) gives 0 to 23, so the counter starts at 1 to 24, and the hop motion begins
            // 26 to 49 frames later.
            iTransferCounter = CAS.RandomInVisual.Next(24) + 1;
            bDontFlyAway = true;
            // Clients that reach this through OnNetworkInstruction update their own local player's
            // quest counter as well.
            CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_GenericCounting(Quests.QuestCodex.QuestID._RogueLikeQuest_WhereAreTheBirds, 0, 1);

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // Code 1 carries the target X and Y, which are read back as p_af[1] and p_af[2].
                SendNetworkInstruction(1, v2NewPos.X, v2NewPos.Y);
            }
        }

        public override void Setup()
        {
            base.Setup();
            // The shadow shares the bird's transform, so it follows every position change. It
            // starts invisible (alpha 0), and only the hop sets its alpha.
            xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Temple/Marauder/Jump/Shadow"), xTransform);
            xShadow.fScale = 0.5f;
            xShadow.fAlpha = 0;
            Program.game.xRenderMaster.RegisterShadowLayer(xShadow, 60);
        }

        public void FlyAway()
        {
            bFlyingIn = false;
            iFlownAway++;
            if (v2TravelDirection.X >= 0)
            {
                xRenderComponent.SwitchAnimation(4, Animation.CancelOptions.RestartIfPlaying);
            }
            else
            {
                xRenderComponent.SwitchAnimation(5, Animation.CancelOptions.RestartIfPlaying);
            }
            // Only the server broadcasts code 0. Clients never run the scare check, so they flee
            // only when this instruction arrives.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendNetworkInstruction(0);
            }
        }

        /// <summary>
        /// p_af[0] is the instruction code: 0 makes the bird flee, and 1 hops it to (p_af[1],
        /// p_af[2]). Other codes are ignored.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                FlyAway();
            }
            else if (p_af[0] == 1)
            {
                FlyToNewSpot(new Vector2(p_af[1], p_af[2]));
            }
        }

        public override void Update()
        {
            if (v2OriginalPosition == Vector2.Zero)
            {
                v2OriginalPosition = xTransform.v2Pos;
            }
            // A pending hop takes priority over idling and fleeing for its whole duration.
            if (iTransferCounter > 0)
            {
                iTransferCounter++;

                float fFlyinDur = 60f;
                float fShadowDrawDelay = 50;
                if (iTransferCounter >= fShadowDrawDelay)
                {
                    // Runs from 0 to 1 over 60 frames after the delay; counter 80 gives 0.5, and
                    // counter 110 ends the hop.
                    float fFlyState = (iTransferCounter - fShadowDrawDelay) * 1f / fFlyinDur;

                    if (v2TransferPosition.X >= v2OriginalPosition.X)
                    {
                        // Animations 6 and 7 match the hop direction, and IgnoreIfPlaying keeps
                        // them from restarting every frame.
                        xRenderComponent.SwitchAnimation(6, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    else
                    {
                        xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                    xTransform.v2Pos = Vector2.Lerp(v2OriginalPosition, v2TransferPosition, fFlyState);
                    // The curve value scales both lift and shadow. A value of 1 draws the bird 30
                    // units up with shadow alpha 0.25. A value of 0 leaves it on the ground with
                    // alpha 0.5.
                    float fHeight = Utility.Percent_RealAndragrad(fFlyState);

                    xRenderComponent.v2OffsetRenderPos.Y = -(fHeight * 30);
                    xShadow.fAlpha = 0.5f - (fHeight * 0.25f);

                    if (fFlyState >= 1)
                    {

                        if (v2TransferPosition.X >= v2OriginalPosition.X)
                        {
                            xRenderComponent.SwitchAnimation(8, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        else
                        {
                            xRenderComponent.SwitchAnimation(9, Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        // Clearing the counter returns Update to the perched branch; the shadow
                        // keeps its last alpha.
                        iTransferCounter = 0;
                    }
                }
            }
            else
            {
                if (iFlownAway == 0)
                {
                    // Here iHardUpdate counts only perched frames, and the perched logic runs once
                    // every 10 of them.
                    iHardUpdate++;
                    if (iHardUpdate >= 10)
                    {
                        iHardUpdate = 0;

                        float fScareDistance = 75f;

                        // 4 of the 20 possible outcomes (20%) trigger the idle animation for the
                        // current facing.
                        if (Program.game.randomInVisual.Next(20) <= 3)
                        {
                            if (xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
                            {
                                xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            else
                            {
                                xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                            }
                        }

                        // Clients skip this check and wait for the server's code 0 instead.
                        if (!bDontFlyAway &&
                            CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            foreach (PlayerView p in Program.game.dixPlayers.Values)
                            {
                                if (Vector2.Distance(xTransform.v2Pos, p.xEntity.xTransform.v2Pos) <= fScareDistance)
                                {
                                    if (xTransform.v2Pos.X < p.xEntity.xTransform.v2Pos.X)
                                    {
                                        v2TravelDirection.X = -1;
                                    }
                                    else
                                    {
                                        v2TravelDirection.X = 1;
                                    }
                                    // Y stays negative before normalizing: -1.6 to -0.6 if the
                                    // bird is above the player, otherwise -0.8 to -0.3.
                                    if (xTransform.v2Pos.Y < p.xEntity.xTransform.v2Pos.Y)
                                    {
                                        v2TravelDirection.Y = -0.6f - (float)Program.game.randomInVisual.NextDouble();
                                    }
                                    else
                                    {
                                        v2TravelDirection.Y = -0.3f - ((float)Program.game.randomInVisual.NextDouble() * 0.5f);
                                    }

                                    v2TravelDirection.Normalize();

                                    FlyAway();
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    iFlownAway++;

                    float fFlySpeed = 2.5f;

                    // Uses the same flight ramp: rising toward 2.5 below frame 35, flat through
                    // frame 40, then 1.5 + n/40 with a faster animation.
                    if (iFlownAway < 35)
                    {
                        fFlySpeed = ((float)iFlownAway / 35) * 2.5f;
                    }
                    else if (iFlownAway > 40)
                    {
                        fFlySpeed = 1.5f + ((float)iFlownAway / 40) * 1f;

                        xRenderComponent.GetCurrentAnimation().fInnateTimeWarp = 0.8f + ((float)iFlownAway / 40) * 0.4f;

                    }
                    if (iFlownAway == 60)
                    {
                        Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xRenderComponent);
                        Program.GetTheGame().xRenderMaster.RegisterAboveSorted(xRenderComponent);
                    }

                    // The bird moves only once the take-off animation is move-cancellable. Because
                    // Y is negative, each step raises the virtual height.
                    if (xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
                    {
                        xTransform.v2Pos += v2TravelDirection * fFlySpeed;
                        xRenderComponent.fVirtualHeight -= v2TravelDirection.Y * fFlySpeed;
                        xTransform.v2ServerPos = xTransform.v2Pos; //doens't really matter since they move predictably and are visual-only
                    }

                    // The raw level bounds are used here with no margin, and leaving them always
                    // destroys this bird.
                    if (!Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.Contains(new Point((int)(xTransform.v2Pos.X), (int)(xTransform.v2Pos.Y))))
                    {
                        bToBeDestroyed = true;
                    }
                }
            }
        }
    }
}
