/*
 * Runs a talking toaster placed in a house. It plays one of three dialogues when the local player
 * interacts, shows a chat bubble when its animation fires a spawn event, and every so often shows
 * a random line to a nearby player. A toaster placed while the housing GUI is open is flagged
 * through CreatedOutsideOfLoading, which mutes Update and the spawn message. OnHousingGUIExited
 * clears that flag and starts a 30-update countdown to a placement bubble. It also moves the
 * interaction trigger onto the owner cell's centre, so xInteractTrigger and xOwnerItem must be set
 * before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class AmbientHousingToaster : DynamicEnvironment
    {
        public Vector2 v2ChatBubbleOffset = new Vector2(0, 0);
        public AmbientHousingToaster()
        {
            v2ChatBubbleOffset = new Vector2( 7f, 22f );
        }
        int iPhase = 0;

        public HousingItem xOwnerItem;

        public void OnHousingGUIExited()
        {
            if ( bCreatedOutsideOfLoading )
                iJustPlacedCountdown = 30;
            bCreatedOutsideOfLoading = false;
            ( xInteractTrigger.colInteractCollider as BoxCollider ).xMountTransform.v2Pos = xOwnerItem.xOwnerHouse.v2HousingGridOffset + new Vector2( xOwnerItem.pOwnerCell.X * xOwnerItem.xOwnerHouse.v2CellSize.X + xOwnerItem.xOwnerHouse.v2CellSize.X / 2f,
                xOwnerItem.pOwnerCell.Y * xOwnerItem.xOwnerHouse.v2CellSize.Y + xOwnerItem.xOwnerHouse.v2CellSize.Y / 2f );
            xInteractTrigger.xTransform.v2Pos = xInteractTrigger.colInteractCollider.WorldPosition;
        }

        public void OnInteract( PlayerView xView )
        {
            if ( CAS.LocalPlayer == xView )
            {
                // String flags in session data move the dialogue along: the first interaction adds
                // dtdb1 and plays 01, the second adds dtdb2 and plays 02, and any later one plays
                // 03.
                if ( Program.game.xGameSessionData.hsActiveStringFlags.Add( "dtdb1" ) )
                    Program.game._Dialogue_EnterWorldDialogue( "Housing_DeviousToaster01", false, "" );
                else
                    if ( Program.game.xGameSessionData.hsActiveStringFlags.Add( "dtdb2" ) )
                        Program.game._Dialogue_EnterWorldDialogue( "Housing_DeviousToaster02", false, "" );
                    else
                        Program.game._Dialogue_EnterWorldDialogue( "Housing_DeviousToaster03", false, "" );
            }
        }

        public void CreatedOutsideOfLoading()
        {
            bCreatedOutsideOfLoading = true;
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] < 3f)
                iPhase = (int)p_af[0];
        }

        int iCounter = 0;
        int iChatBubbleCooldown = 0;

        int iJustPlacedCountdown = 0;
        bool bCreatedOutsideOfLoading = false;

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // An event value of 0 does nothing, and only 3 produces a message.
            if ( xIns.xEvent.afAlterableValues[ 0 ] == 0 )
                return;
            if (xIns.xEvent.afAlterableValues[ 0 ] == 3) //Spawn message.
            {
                if (bCreatedOutsideOfLoading == true)
                    return;
                // The house's owner sees a random return-home line, 01 to 03; any other local
                // player sees the visitor line.
                if ( xOwnerItem.xOwnerHouse.xHouseBagman.byOwner == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer )
                {
                    int iRand = CAS.RandomInVisual.Next(3) + 1;

                    Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(xTransform.v2Pos + v2ChatBubbleOffset, "Housing_ShiiduChatBubble_ReturnHome0" + iRand, true, 150, 240, false, true), true);
                }
                else
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(xTransform.v2Pos + v2ChatBubbleOffset, "Housing_ShiiduChatBubble_VisitorEntered01", true, 150, 240, false, true), true);
                }
            }
        }

        int iLastChosenBubble = -1;
        #region Update
        public override void Update()
        {
            // Nothing runs while the toaster is still flagged as placed during the GUI.
            if (bCreatedOutsideOfLoading == true)
                return;

            if (iJustPlacedCountdown > 0)
            {
                // Runs once, 30 updates after the GUI is exited, for a toaster placed during that
                // session.
                if (--iJustPlacedCountdown == 0)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(xTransform.v2Pos + v2ChatBubbleOffset + xRenderComponent.v2OffsetRenderPos, "DeviousToaster_PlacedInHouse", true, 140, 240, false, true), true);
                }
            }

            iCounter++;

            if ( iCounter > 180 && iCounter % 600 == 0 && iChatBubbleCooldown <= 0 && Program.game.xDialogueSystem.bInDialogue == false && CAS.LocalPlayer.xEntity.xRenderComponent.fAlpha > 0f)
            {
                // The cooldown grows with iCounter and is capped at 1200. At iCounter 600 it is
                // 150 and has run out long before 1200, so lines come every 600 updates until
                // about 2400. At 3000 it is 750, which blocks 3600, so the next line comes at
                // 4200. Once the cap is reached, lines come every 1200 updates.
                iChatBubbleCooldown = iCounter/4;
                if (iChatBubbleCooldown > 1200)
                    iChatBubbleCooldown = 1200;
                float fClosestDistance = 135;
                PlayerView xPlayer = null;
                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                {
                    float fDistance = Vector2.Distance(xTransform.v2Pos, xView.xEntity.xTransform.v2Pos);
                    if (fDistance < fClosestDistance)
                    {
                        // Only players within 135 and below the toaster on screen (higher Y)
                        // count.
                        if (xView.xEntity.xTransform.v2Pos.Y > xTransform.v2Pos.Y)
                        {
                            fClosestDistance = fDistance;
                            xPlayer = xView;
                        }
                    }
                }

                if (xPlayer != null)
                {
                    List<string> lsBubbles = new List<string>( );
                    lsBubbles.Add( "DeviousToaster_HouseTalk01" );
                    lsBubbles.Add( "DeviousToaster_HouseTalk02" );
                    lsBubbles.Add( "DeviousToaster_HouseTalk03" );
                    lsBubbles.Add( "DeviousToaster_HouseTalk04" );
                    // The cat line and the shield line each join the four base lines at most once,
                    // however many matching items the house holds.
                    foreach ( HousingItem xItem in xOwnerItem.xOwnerHouse.dixLoadedHousingItems.Values )
                    {
                        if ( xItem.enType == ItemCodex.ItemTypes._Furniture_Decoration_CatFoodBowl )
                        {
                            if ( lsBubbles.Contains( "DeviousToaster_Comment_Cat01" ) == false )
                                lsBubbles.Add( "DeviousToaster_Comment_Cat01" );
                        }
                        else if ( xItem.enType == ItemCodex.ItemTypes._Shield_Shiidu )
                        {
                            if ( lsBubbles.Contains( "DeviousToaster_Comment_Shiidu01" ) == false )
                                lsBubbles.Add( "DeviousToaster_Comment_Shiidu01" );
                        }
                    }

                    int iWhich = CAS.RandomInVisual.Next( lsBubbles.Count );
                    // Rerolls until the index differs from the previous pick; this always ends
                    // because the list holds at least four lines.
                    while ( iWhich == iLastChosenBubble )
                        iWhich = CAS.RandomInVisual.Next( lsBubbles.Count );
                    iLastChosenBubble = iWhich;
                    Program.game._EntityMaster_AddWatcher(new Watchers.ArbitraryChatBubble(xTransform.v2Pos + v2ChatBubbleOffset + xRenderComponent.v2OffsetRenderPos, lsBubbles[ iWhich ], true, 150, 240, false, true), true);
                }
            }
            if (iChatBubbleCooldown > 0)
                iChatBubbleCooldown--;
        }
        #endregion
        /// <summary>
        /// Created outside this class; its collider is moved in OnHousingGUIExited and it is
        /// destroyed with the toaster.
        /// </summary>
        public DelegateInteractionTrigger xInteractTrigger;

        public override void OnDestroy()
        {
            xInteractTrigger.bToBeDestroyed = true;
        }
    }
}
