/*
 * Moves a light-carrying wisp between random spots, either inside its own housing cell or, when
 * roaming, across the whole house grid. Update picks each move on every side except a client with
 * network messages enabled, and broadcasts it as instruction 0; such clients only replay
 * instructions in OnNetworkInstruction. The movement step itself runs on every side. The owner
 * toggles roaming by interacting, which also switches the movement collider and shows a bubble,
 * mirrored to clients as instructions 1 to 3. The housing GUI parks the wisp at its cell, and
 * moves resume 60 updates after the GUI closes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;

namespace SoG
{
    #region Interface

    #endregion
    public class AmbientHousingWisp : DynamicEnvironment
    {
        public HousingItem xOwnerItem;
        public Vector2 v2TargetSpot;
        public float fSpeed;
        public float fTargetY;
        public float fYSpeed;
        public int iMoveTime;
        public DynamicLight xLight;
        public StaticRenderComponent xShadow;
        public DelegateInteractionTrigger xInteractTrigger;

        private int iNextAction = 0;

        public void OnHousingGUIEntered()
        {
            // Parks the wisp 2 pixels right of and 1 pixel below the owner cell's corner,
            // truncated to whole pixels, and clears any move in progress.
            xTransform.v2Pos = new Vector2((int)(xOwnerItem.xOwnerHouse.v2HousingGridOffset.X + xOwnerItem.pOwnerCell.X * xOwnerItem.xOwnerHouse.v2CellSize.X + 2f),
                (int)( xOwnerItem.xOwnerHouse.v2HousingGridOffset.Y + xOwnerItem.pOwnerCell.Y * xOwnerItem.xOwnerHouse.v2CellSize.Y + 1f ));
            iNextAction = 0;
            v2TargetSpot = Vector2.Zero;
            fTargetY = 0f;
            xRenderComponent.v2OffsetRenderPos.Y = 0f;
            iMoveTime = 0;
        }

        public void OnHousingGUIExited()
        {
            iNextAction = 60;
        }

        public bool bRoaming = false;
        private int iInteractionDelay = 0;
        public bool bFirstSinceSwitch = false;
        public void OnInteractedWith(PlayerView xPlayer)
        {
            // Clients ignore interaction; the side that decides broadcasts the result.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            if (iInteractionDelay > 0)
                return;
            // Further interactions are ignored for 50 updates.
            iInteractionDelay = 50;

            // Anyone other than the house's owning player only gets the not-owner bubble, shown on
            // all sides through instruction 3.
            if (xPlayer != xOwnerItem.xOwnerHouse.xOwningPlayer)
            {
                SpawnChatBubble(2);
                SendNetworkInstruction(3);
                return;
            }

            bRoaming = !bRoaming;

            // Leaving roaming disables the movement collider and schedules a move in 15 updates;
            // entering roaming enables it and waits 45. Both mark the next move as the first since
            // the switch.
            if (!bRoaming)
            {
                SpawnChatBubble(1);
                SendNetworkInstruction(2);

                xCollisionComponent.xMovementCollider.bIsActive = false;
                iNextAction = 15;

                bFirstSinceSwitch = true;
            }
            else
            {
                SpawnChatBubble(0);
                SendNetworkInstruction(1);
                xCollisionComponent.xMovementCollider.bIsActive = true;
                iNextAction = 45;

                bFirstSinceSwitch = true;
            }
        }

        /// <summary>
        /// 0 picks the patrol line, 1 the patrol-exit line, and any other value the not-owner line.
        /// </summary>
        public void SpawnChatBubble( int iVersion )
        {
            string sString = "Housing_WispChatBubbleNotOwner01";
            if (iVersion == 0)
                sString = "Housing_WispChatBubblePatrol01";
            else if (iVersion == 1)
                sString = "Housing_WispChatBubblePatrolExit01";

            Watchers.ArbitraryChatBubble xBubble;
            int iMaxDuration = 300;
            int iMinDuration = 100;
            bool bUseDialogueString = true;
            ChatbubbleRendercomponent.ChatTileSet enChatTileSet = ChatbubbleRendercomponent.ChatTileSet.FlyingFortressSign;
            xBubble = new Watchers.ArbitraryChatBubble(Vector2.Zero, sString, true, iMaxDuration, iMinDuration, false, bUseDialogueString, enChatTileSet, "DialogueSnippets" );
            xBubble.xAttachToThis = xTransform;
            Program.game._EntityMaster_AddWatcher(xBubble, true);
            // The bubble follows the transform and is shifted by the wisp's current height offset,
            // plus 16 on Y.
            xBubble.xChatRC.v2OffsetRenderPos += xRenderComponent.v2OffsetRenderPos;
            xBubble.xChatRC.v2OffsetRenderPos.Y += 16;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (xLight != null)
                xLight.bToBeDestroyed = true;
            if (xShadow != null)
                xShadow.Unregister();
            if (xInteractTrigger != null)
                xInteractTrigger.bToBeDestroyed = true;
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Instruction numbers match what the deciding side sends: 0 is a move, 1 and 2 turn
            // roaming on and off, and 3 is the not-owner bubble.
            byte bySwitch = (byte)p_af[0];
            if (bySwitch == 0)
            {
                v2TargetSpot = new Vector2(p_af[1], p_af[2]);
                fTargetY = p_af[3];

                float fLength = p_af[4];
                // Same speed derivation as in Update, using this side's own current position and
                // height.
                fSpeed = Vector2.Distance(v2TargetSpot, xTransform.v2Pos) / fLength;
                fYSpeed = MathHelper.Distance(fTargetY, xRenderComponent.v2OffsetRenderPos.Y) / fLength;
                iMoveTime = (int)fLength;
                if (fTargetY < xRenderComponent.v2OffsetRenderPos.Y)
                    fYSpeed *= -1f;

                if (xTransform.v2Pos.X < v2TargetSpot.X)
                {
                    xRenderComponent.SwitchAnimation(0);
                }
                else
                {
                    xRenderComponent.SwitchAnimation(1);
                }

                return;
            }
            if (bySwitch == 1)
            {
                SpawnChatBubble(0);
                xCollisionComponent.xMovementCollider.bIsActive = true;
                return;
            }
            if (bySwitch == 2)
            {
                SpawnChatBubble(1);
                xCollisionComponent.xMovementCollider.bIsActive = false;
                return;
            }
            if (bySwitch == 3)
            {
                SpawnChatBubble(2);
                return;
            }
        }

        #region Update

        public override void Update()
        {
            // A house owner value of 4 turns off network messages for this wisp.
            if (xOwnerItem.xOwnerHouse.xHouseBagman.byOwner == 4)
            {
                DisableNetwork();
            }

            if (iInteractionDelay > 0)
                iInteractionDelay--;
            // Post-decrement: a move of length n steps n times, after which the counter keeps
            // going negative and movement stays stopped.
            if (iMoveTime-- > 0)
            {
                // Within one step of the target it snaps to the target position and height instead
                // of overshooting.
                if (Vector2.Distance(v2TargetSpot, xTransform.v2Pos) < fSpeed)
                {
                    xTransform.v2Pos = v2TargetSpot;
                    xRenderComponent.v2OffsetRenderPos.Y = fTargetY;
                }
                else
                {
                    xTransform.v2Pos += Utility.Normalize(v2TargetSpot - xTransform.v2Pos) * fSpeed;
                    xRenderComponent.v2OffsetRenderPos.Y += fYSpeed;
                }
            }

            // The light offset follows the target height, not the current one.
            if (xLight != null)
                xLight.v2Offset = new Vector2(0, fTargetY);
            // Clients that receive network messages stop here and move only by instruction.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && bNetworkMessagesEnabled )
            {
                return;
            }
            if (iNextAction > 0)
            {
                if ( --iNextAction == 0 )
                {
                    float fClampDistanceToCell = 60f;
                    Rectangle recArea;
                    // Non-roaming area is a rectangle that starts half a cell left of and above
                    // the owner cell's origin, sized one cell less 4 by 2 pixels; the roaming area
                    // is the whole grid inset by 4 pixels horizontally and 2 vertically.
                    if (bRoaming == false)
                        recArea = new Rectangle( ( int )( xOwnerItem.xOwnerHouse.v2HousingGridOffset.X + xOwnerItem.pOwnerCell.X * xOwnerItem.xOwnerHouse.v2CellSize.X - xOwnerItem.xOwnerHouse.v2CellSize.X / 2f ),
                            ( int )( xOwnerItem.xOwnerHouse.v2HousingGridOffset.Y + xOwnerItem.pOwnerCell.Y * xOwnerItem.xOwnerHouse.v2CellSize.Y - xOwnerItem.xOwnerHouse.v2CellSize.Y / 2f ),
                            ( int )( xOwnerItem.xOwnerHouse.v2CellSize.X - 4f ), 
                            ( int )( xOwnerItem.xOwnerHouse.v2CellSize.Y - 2f ) );
                    else
                        recArea = new Rectangle( ( int )xOwnerItem.xOwnerHouse.v2HousingGridOffset.X + 4,
                            ( int )xOwnerItem.xOwnerHouse.v2HousingGridOffset.Y + 2,
                            ( int )( xOwnerItem.xOwnerHouse.v2CellSize.X * xOwnerItem.xOwnerHouse.byHouseWidth - 8f ),
                            ( int )( xOwnerItem.xOwnerHouse.v2CellSize.Y * xOwnerItem.xOwnerHouse.byHouseHeight - 4f ) );

                    Vector2 v2Target = Utility.RandomizePositionInsideRectangle( recArea, CAS.RandomInLogic );
                    // A roaming target farther than 60 away is pulled back along the same line to
                    // 60 from the current position.
                    if ( bRoaming && Vector2.Distance( v2Target, xTransform.v2Pos ) > fClampDistanceToCell )
                        v2Target = xTransform.v2Pos + Utility.Normalize( v2Target - xTransform.v2Pos ) * fClampDistanceToCell;

                    // Target height ranges from -10 to -29.
                    float fTargetYValue = -( 10 + CAS.RandomInVisual.Next( 20 ) );
                    v2TargetSpot = v2Target;
                    fTargetY = fTargetYValue;

                    // Minimum move time is 15 updates, 20 when roaming, and 40 for the first move
                    // after leaving roaming; the first move after either switch keeps the current
                    // height.
                    int iMoveTimeMin = 15 + ( bRoaming?5:0 );
                    bool bWasAFirstOneSinceSwitch = ( ( bRoaming == false ) && ( bFirstSinceSwitch == true ) );
                    if (bWasAFirstOneSinceSwitch)
                        iMoveTimeMin = 40;

                    if ( bFirstSinceSwitch )
                        fTargetY = xRenderComponent.v2OffsetRenderPos.Y;

                    // Length falls between the minimum and twice the minimum less one: with a
                    // minimum of 20 and a roll of 7 it is 27, and the next pick comes 57 to 146
                    // updates later.
                    float fLength = CAS.RandomInLogic.Next( iMoveTimeMin ) + iMoveTimeMin;
                    iNextAction = ( int )fLength + 30 + CAS.RandomInLogic.Next( 90 );
                    iMoveTime = ( int )fLength;
                    // Speed spreads the distance evenly, so 54 units over 27 updates gives 2 per
                    // update; the Y speed takes the sign of the height change.
                    fSpeed = Vector2.Distance(v2TargetSpot, xTransform.v2Pos) / fLength;
                    fYSpeed = MathHelper.Distance(fTargetY, xRenderComponent.v2OffsetRenderPos.Y) / fLength;
                    if (fTargetY < xRenderComponent.v2OffsetRenderPos.Y)
                        fYSpeed *= -1f;

                    // Animation 0 when heading right, 1 otherwise.
                    if ( xTransform.v2Pos.X < v2TargetSpot.X)
                    {
                        xRenderComponent.SwitchAnimation(0);
                    }
                    else
                    {
                        xRenderComponent.SwitchAnimation(1);
                    }

                    bFirstSinceSwitch = false;
                    // Sends the chosen target, height and length so that clients replay the same
                    // move.
                    SendNetworkInstruction(0, v2TargetSpot.X, v2TargetSpot.Y, fTargetY, fLength);
                }
            }
        }
        #endregion
    }
}
