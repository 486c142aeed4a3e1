/*
 * Spawns and removes a ghost figure, its dialogue trigger and companion effects around a placed
 * housing item, and now and then shows chat bubbles from the ghost. Leaving the housing GUI starts
 * a 140-update countdown in Update that ends in CreateMiki. Entering the GUI cancels the countdown
 * and tears everything down, and OnDestroy does the same teardown. CreateMiki stores the ghost,
 * the dialogue trigger, the collider and the chameleon effect in fields that both teardown paths
 * read. Until a ghost exists, Update does nothing beyond the countdown.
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
    public class AmbientHousingMiki : DynamicEnvironment
    {
        public Vector2 v2ChatBubbleOffset = new Vector2(0, 0);
        public AmbientHousingMiki()
        {
            v2ChatBubbleOffset = new Vector2(10f, 34f);
        }
        int iPhase = 0;

        /// <summary>
        /// The ghost is created 140 updates after the GUI closes, when Update runs the countdown
        /// down.
        /// </summary>
        public void OnHousingGUIExited()
        {
            iCreateMikiIn = 140;
        }

        public void OnHousingGUIEntered()
        {
            // Zeroing the countdown stops a pending creation, because Update only acts on positive
            // values.
            iCreateMikiIn = 0;

            if (xMiki != null)
            {
                xMiki.bToBeDestroyed = true;
                xMiki = null;
            }
            if (xDialogue != null)
            {
                xDialogue.bToBeDestroyed = true;
                xDialogue = null;
            }
            if (xMikiAsGhost != null)
            {
                xMikiAsGhost.bToBeDestroyed = true;
                xMikiAsGhost = null;
            }
            if (colTwilight != null)
            {
                Program.game.xCollisionMaster.UnregisterStaticCollider(colTwilight);
                colTwilight = null;
            }
        }

        int iCreateMikiIn = 0;
        public void CreateMiki()
        {
            // The event flag is recorded only when the house belongs to the main character; the
            // ghost itself spawns for any owner.
            if (xOwnerItem != null && xOwnerItem.xOwnerHouse != null && xOwnerItem.xOwnerHouse.xOwningPlayer == Program.game.xGameSessionData.xMainCharacter)
            {
                CAS.Flags.Add( FlagCodex.FlagID._Event_MikisGhostSummoned );
            }

            Vector2 v2SpawnSpot = Vector2.Zero;
            Point pCell = xOwnerItem.pOwnerCell;
            Point pTryNewCell = new Point( -1, -1 );
            // Searches squares of growing half-width, 1 to 4, around the owner cell for a grid
            // cell with no furniture; for an owner cell at (3, 3) the first candidates are (4, 4),
            // (4, 3), (4, 2) and (3, 4). Each step rescans the whole square, cells outside the
            // house are skipped, and the pTryNewCell checks end the outer loops once the inner
            // break has found a spot.
            for (int iStep = 1; iStep < 5 && pTryNewCell.X < 0; iStep++)
            {
                for (int iX = iStep; iX >= -iStep && pTryNewCell.X < 0; iX--)
                {
                    for (int iY = iStep; iY >= -iStep; iY--)
                    {
                        Point pWantedSpot = new Point(pCell.X + iX, pCell.Y + iY);
                        if (pWantedSpot.X < 0 || pWantedSpot.Y < 0 ||pWantedSpot.X >= xOwnerItem.xOwnerHouse.byHouseWidth || pWantedSpot.Y >= xOwnerItem.xOwnerHouse.byHouseHeight)
                            continue;
                        if (xOwnerItem.xOwnerHouse.GetFurnitureStack(pWantedSpot).Count == 0)
                        {
                            pTryNewCell = pWantedSpot;
                            break;
                        }
                    }
                }
            }
            // With no free cell within four steps nothing is created and xMiki stays null, so
            // Update keeps returning early.
            if (pTryNewCell.X >= 0)
            {
                // Cell index times cell size, plus half a cell, plus the grid offset gives the
                // world position of the cell centre.
                v2SpawnSpot = Utility.PointToVector2(pTryNewCell) * xOwnerItem.xOwnerHouse.v2CellSize + xOwnerItem.xOwnerHouse.v2CellSize / 2f + xOwnerItem.xOwnerHouse.v2HousingGridOffset;


                SortedAnimated xGhost = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2SpawnSpot, SortedAnimated.SortedAnimatedEffects._Unique_Housing_MikiGhost, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Starts invisible; the proximity watcher registered next sets the alpha from the
                // local player's distance.
                xGhost.xRenderComponent.fAlpha = 0f;
                Watchers.ProximityBasedAlpha_ToggleVersion xProx = (Watchers.ProximityBasedAlpha_ToggleVersion)(Program.game._EntityMaster_AddWatcher(new Watchers.ProximityBasedAlpha_ToggleVersion(xGhost.xRenderComponent, CAS.LocalPlayer.xEntity.xTransform, xGhost.xTransform, 130, true, 40, 0.6f, false),true));
                xProx.bScaleWithPerspective = true;
                xGhost.xRenderComponent.SetEffect(Program.game.dsxEffects[ "SpecialGhostLol" ], 1);
                xGhost.xRenderComponent.dsfFloatShaderParameters["Desaturation"] = 0.6f;
                xGhost.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = 0.3f;
                Watchers.GhostWavyEffect xGWFX = new Watchers.GhostWavyEffect( xGhost.xRenderComponent);
                xGWFX.v2MainDir = new Vector2( 0f, -0.25f );
                Program.game._EntityMaster_AddWatcher(xGWFX, true);

                xMiki = xGhost;

                xDialogue = (DialogueInteractionTrigger)(Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.DialogueTriggerPlate, Vector2.Zero, 0f, 1));
                // The dialogue trigger is a sphere of radius 25 at the ghost's position, and its
                // interaction collider is limited to layer 11.
                xDialogue.SetInfo( new SphereCollider( 25f, xMiki.xTransform.v2Pos, 0f, xMiki ), "Housing_MikiGhost01" );
                xDialogue.bIsPlate = false;
                xDialogue.colInteractCollider.ibitLayers = Utility.CreateIntMask( new int[] { 11 } );
                // The small static collider on layer 11 is registered here and unregistered when
                // the GUI is entered or in OnDestroy.
                colTwilight = new SphereCollider( 6f, xMiki.xTransform.v2Pos, 0f, null );
                colTwilight.ibitLayers = Utility.CreateIntMask( new int[] { 11 } );
                Program.game.xCollisionMaster.RegisterStaticCollider( colTwilight );

                // Animation built on the null texture and given a region ghost sprite as its
                // twilight texture; CreateChameleon places it at the ghost's position, and it is
                // kept in xMikiAsGhost so teardown can remove it.
                Animation xAnimTwilight = new Animation(0, 0, RenderMaster.txNullTex_ForceRender, new Vector2( 0x11, 0x20 ), 4, 6, 0x24, 0x24,
                    0, 0, 12, Animation.LoopSettings.Looping, Animation.CancelOptions.UseAnimationDefault, false, false, new AnimationInstruction[ 0 ] );
                xAnimTwilight.txTwilightTexture = CAS.RegionContent.Load<Texture2D>( "Sprites/NPC/Tai Ming/Zone 2/BounceChild/Ghost/Down" );
                xMikiAsGhost = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xMiki.xTransform.v2Pos, xAnimTwilight));
            }
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Values of 3 and above are ignored; lower values are truncated into the phase.
            if (p_af[ 0 ] < 3f)
                iPhase = ( int )p_af[ 0 ];
        }

        int iCounter = 0;
        int iChatBubbleCooldown = 0;
        #region Update
        public override void Update()
        {
            if (iCreateMikiIn > 0)
            {
                // The pre-decrement makes creation run once, on the update where the countdown
                // goes from 1 to 0.
                if (--iCreateMikiIn == 0)
                {
                    CreateMiki();
                }
            }
            if (xMiki == null)
                return;

            iCounter++;

            // The first 180 updates after the ghost appears stay quiet.
            if (iCounter > 180)
            {
                // Three times in every 250-update cycle, an even animation index between 10 and 41
                // moves on to the next odd index.
                if ( iCounter % 250 == 10 || iCounter % 250 == 60 || iCounter % 250 == 150)
                {
                    if ( Utility.IsWithinRange(xRenderComponent.iActiveAnimation, 10, 41 ) && xRenderComponent.iActiveAnimation % 2 == 0)
                    {
                        xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.iActiveAnimation + 1));
                    }
                }

                // A bubble is considered every 600 updates, only outside dialogue and while the
                // local player is visible.
                if (iCounter % 600 == 0 && iChatBubbleCooldown <= 0 && Program.game.xDialogueSystem.bInDialogue == false && CAS.LocalPlayer.xEntity.xRenderComponent.fAlpha > 0f )
                {
                    // Looks for the nearest player closer than 135 whose Y lies below the top of
                    // the housing grid.
                    float fClosestDistance = 135;
                    PlayerView xPlayer = null;
                    foreach (PlayerView xView in Program.game.dixPlayers.Values)
                    {
                        float fDistance = Vector2.Distance(xMiki.xTransform.v2Pos, xView.xEntity.xTransform.v2Pos);
                        if (fDistance < fClosestDistance)
                        {
                            if (xView.xEntity.xTransform.v2Pos.Y > xOwnerItem.xOwnerHouse.v2HousingGridOffset.Y)
                            {
                                fClosestDistance = fDistance;
                                xPlayer = xView;
                            }
                        }
                    }

                    if (xPlayer != null)
                    {
                        // The ghost's alpha comes from the proximity watcher, so a hidden ghost
                        // shows no bubble.
                        if (xMiki.xRenderComponent.fAlpha > 0f )
                        {
                            // iRand is 1, 2 or 3: 1 picks the line matching the owner's gender,
                            // while 2 and 3 build the Chat02 and Chat03 keys.
                            int iRand = CAS.RandomInVisual.Next(3) + 1;
                            if (iRand == 1)
                            {
                                string sGender = "M";
                                if (xOwnerItem.xOwnerHouse.xOwningPlayer.xViewStats.bIsMale == false)
                                    sGender = "F";

                                Watchers.ArbitraryChatBubble xBuble = new Watchers.ArbitraryChatBubble(xMiki.xTransform.v2Pos, "Housing_MikiChatBubble_Chat01" + sGender, true, 150, 240, false, true);
                                xBuble.fAlpha = 0.85f;
                                Program.game._EntityMaster_AddWatcher(xBuble, true);
                            }
                            else
                            {
                                Watchers.ArbitraryChatBubble xBuble = new Watchers.ArbitraryChatBubble(xMiki.xTransform.v2Pos, "Housing_MikiChatBubble_Chat0" + iRand, true, 150, 240, false, true);
                                xBuble.fAlpha = 0.85f;
                                Program.game._EntityMaster_AddWatcher(xBuble, true);
                            }
                        }
                    }
                }
            }
            if (iChatBubbleCooldown > 0)
                iChatBubbleCooldown--;
        }
        #endregion
        public SortedAnimated xMiki;
        public SortedAnimated xMikiAsGhost;
        public HousingItem xOwnerItem;

        public DialogueInteractionTrigger xDialogue;
        public Collider colTwilight;

        /// <summary>
        /// Same teardown as entering the GUI, except that the fields are not cleared.
        /// </summary>
        public override void OnDestroy()
        {
            if (xMiki != null)
                xMiki.bToBeDestroyed = true;
            if (xDialogue != null)
                xDialogue.bToBeDestroyed = true;
            if (xMikiAsGhost != null)
                xMikiAsGhost.bToBeDestroyed = true;
            if (colTwilight != null)
                Program.game.xCollisionMaster.UnregisterStaticCollider(colTwilight);
        }
    }
}
