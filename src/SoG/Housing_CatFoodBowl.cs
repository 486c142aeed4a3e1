/*
 * Manages a decorative cat that appears near a furniture item inside a house. When the housing GUI
 * closes, a frame countdown in Update runs SpawnCat(), which picks a spot and a pose.
 * SpawnCat(position, color, animation, offset) then builds the animated effect, an optional
 * collider and an optional interaction box, and broadcasts what it built. OnNetworkInstruction
 * replays that creation, or the removal, on other clients. xCatEffect, colStaticCol and
 * xInteractTrigger are the shared state that RemoveCat and OnDestroy tear down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace SoG
{
    public class Housing_CatFoodBowl : DynamicEnvironment
    {
        /// <summary>
        /// Registered only for a cat placed at zero Y offset. It is unregistered in RemoveCat and
        /// OnDestroy.
        /// </summary>
        public Collider colStaticCol;
        /// <summary>
        /// Created only for sitting cats (animation 0 or 1). Its callback is OnInteractedWith.
        /// </summary>
        public DelegateInteractionTrigger xInteractTrigger;
        /// <summary>
        /// The current cat, or null when there is none. It is tagged "cat" so that spawn checks can
        /// see occupied spots in the global effect list.
        /// </summary>
        public SortedAnimated xCatEffect;
        public HousingItem xOwnerItem;
        /// <summary>
        /// Frames left before the owner's client spawns a cat. 0 means no spawn is pending.
        /// </summary>
        private int iCreateCatIn = 0;

        public void OnHousingGUIExited()
        {
            // Update counts this down on the owning player's client, and SpawnCat() runs when it
            // reaches 0.
            iCreateCatIn = 60;
        }

        public void OnHousingGUIEntered()
        {
            // Cancels a pending countdown so a cat cannot reappear while the GUI is open.
            iCreateCatIn = 0;
            RemoveCat();
        }

        public void OnInteractedWith(PlayerView xPlayer)
        {
            if (xCatEffect != null)
            {
                // Only sitting animations react: 0 becomes meow 100 and 1 becomes 101. Each meow
                // returns to its idle animation at its end. Sleeping (102, 103) and meowing cats
                // are ignored.
                if (xCatEffect.xRenderComponent.AsAnimated().iActiveAnimation <= 1)
                {
                    xCatEffect.xRenderComponent.AsAnimated().SwitchAnimation((ushort)(100 + xCatEffect.xRenderComponent.AsAnimated().iActiveAnimation));
                }
            }
        }

        /// <summary>
        /// Picks a position and pose. Vector2.Zero means "no spot found yet", and every later step
        /// tests for that value.
        /// </summary>
        public void SpawnCat()
        {
            Vector2 v2Position = Vector2.Zero;
            float fYOffset = 0;
            bool bOnRight = false;

            // With a 1-in-2 chance, a free bed is tried before the general surface search.
            if (CAS.RandomInVisual.Next(2) == 0)
            {
                foreach (House.HousingSlot xSlot in xOwnerItem.xOwnerHouse.axHousingGrid)
                {
                    // Only grid slots holding exactly one furniture item are inspected.
                    if (xSlot.liFurniture.Count == 1)
                    {
                        if ((xOwnerItem.xOwnerHouse.dixLoadedHousingItems[xSlot.liFurniture[0]].enType >= ItemCodex.ItemTypes._Furniture_BigStuff_Bed_DesertReg
                        && xOwnerItem.xOwnerHouse.dixLoadedHousingItems[xSlot.liFurniture[0]].enType <= ItemCodex.ItemTypes._Furniture_BigStuff_Bed_DesertBou)
                            || xOwnerItem.xOwnerHouse.dixLoadedHousingItems[xSlot.liFurniture[0]].enType == ItemCodex.ItemTypes._Furniture_BigStuff_DesertBed)
                        {
                            HousingItem xItem = xOwnerItem.xOwnerHouse.dixLoadedHousingItems[xSlot.liFurniture[0]];

                            // Rotation 2 places the cat at +(20,15) from the bed; any other
                            // rotation uses +(27,10).
                            if (xItem.byRotation == 2)
                            {
                                v2Position = xItem.xRenderComponent.xTransform.v2Pos + new Vector2(20, 15);
                            }
                            else
                            {
                                v2Position = xItem.xRenderComponent.xTransform.v2Pos + new Vector2(27, 10);
                            }

                            bool bCatHere = false;

                            foreach (IEffect iEffect in Program.game.lxEffects)
                            {
                                // Exact position equality is checked, so a cat already on this bed
                                // spot blocks it and the scan moves on to the next slot.
                                if (iEffect.sTag == "cat" && iEffect.xTransform.v2Pos == v2Position)
                                {
                                    bCatHere = true;
                                    break;
                                }
                            }
                            if (bCatHere)
                            {
                                v2Position = Vector2.Zero;
                            }
                            else
                            {
                                // A bed cat is raised 7 units. Setting bOnRight makes the final
                                // animation 102 or 103, so it sleeps.
                                fYOffset = 7;
                                bOnRight = true;
                                break;
                            }
                        }
                    }
                }
            }
            
            // Reached when the bed attempt was skipped or every matching bed was taken.
            if ( v2Position == Vector2.Zero)
            {
                // bOnRight now selects the sleeping pose, which needs two side-by-side cells, over
                // the sitting pose, which needs one.
                bOnRight = (CAS.RandomInVisual.Next(2) == 0);
                List<Point> liValidPoints = new List<Point>();

                if (bOnRight)
                {
                    // Columns start at 1 and stop one short of the last, so iTownLoop + 1 stays
                    // inside the grid. Both loops are capped at 50.
                    for (int iTownLoop = 1; iTownLoop < xOwnerItem.xOwnerHouse.axHousingGrid.GetLength(0) - 1 && iTownLoop < 50; iTownLoop++)
                    {
                        for (int iTownLoop2 = 0; iTownLoop2 < xOwnerItem.xOwnerHouse.axHousingGrid.GetLength(1) && iTownLoop2 < 50; iTownLoop2++)
                        {
                            // Both cells must be surfaces at the same height so the wide sleeping
                            // sprite lies flat.
                            if (xOwnerItem.xOwnerHouse.TopIsSurface(new Point(iTownLoop, iTownLoop2)) && xOwnerItem.xOwnerHouse.TopIsSurface(new Point(iTownLoop + 1, iTownLoop2)) && xOwnerItem.xOwnerHouse.GetHeight(new Point(iTownLoop, iTownLoop2)) == xOwnerItem.xOwnerHouse.GetHeight(new Point(iTownLoop + 1, iTownLoop2)))
                            {
                                liValidPoints.Add(new Point(iTownLoop, iTownLoop2));
                            }
                        }
                    }
                }
                else
                {
                    // Uses the same column range as the sleeping branch, without the 50 cap on
                    // columns. Rows are still capped at 50.
                    for (int iTownLoop = 1; iTownLoop < xOwnerItem.xOwnerHouse.axHousingGrid.GetLength(0) - 1; iTownLoop++)
                    {
                        for (int iTownLoop2 = 0; iTownLoop2 < xOwnerItem.xOwnerHouse.axHousingGrid.GetLength(1) && iTownLoop2 < 50; iTownLoop2++)
                        {
                            if (xOwnerItem.xOwnerHouse.TopIsSurface(new Point(iTownLoop, iTownLoop2)))
                            {
                                liValidPoints.Add(new Point(iTownLoop, iTownLoop2));
                            }
                        }
                    }
                }

                // Candidates are drawn at random without replacement. Each rejected candidate is
                // removed, so the loop ends on an accepted cell or an empty list.
                while (liValidPoints.Count > 0)
                {
                    int iPointIndex = CAS.RandomInVisual.Next(liValidPoints.Count);
                    Point v2Point = liValidPoints[iPointIndex];
                    float fHeight = xOwnerItem.xOwnerHouse.GetHeight(v2Point);

                    // Cells taller than 12 are never used.
                    if (fHeight > 12)
                    {
                        liValidPoints.RemoveAt(iPointIndex);
                        continue;
                    }

                    // Cell (x,y) maps to grid offset + (20x+10, 15y+8). For example, cell (3,2)
                    // gives offset + (70,38).
                    v2Position = xOwnerItem.xOwnerHouse.v2HousingGridOffset + Utility.PointToVector2(v2Point) * new Vector2(20, 15)
                        + new Vector2(10, 8);

                    if (bOnRight)
                    {
                        // Shifts a sleeping cat half a cell to the right so it spans both cells.
                        // Cell (3,2) then gives offset + (80,38).
                        v2Position += new Vector2(10, 0);
                    }

                    bool bCatHere = false;

                    foreach (IEffect iEffect in Program.game.lxEffects)
                    {
                        // Looser than the bed check: another cat counts as blocking if it is on
                        // the same Y and less than 15 units away horizontally.
                        if (iEffect.sTag == "cat" && iEffect.xTransform.v2Pos.Y == v2Position.Y && MathHelper.Distance(iEffect.xTransform.v2Pos.X, v2Position.X) < 15)
                        {
                            bCatHere = true;
                            break;
                        }
                    }
                    if (bCatHere)
                    {
                        v2Position = Vector2.Zero;
                        liValidPoints.RemoveAt(iPointIndex);
                        continue ;
                    }

                    // The cell height becomes the render lift, placing the cat on top of the
                    // surface.
                    fYOffset = fHeight;
                    break;
                }
            }
            
            // If no spot was found, no cat is made and xCatEffect keeps its previous value.
            if (v2Position != Vector2.Zero)
            {
                // Color is 0 to 2. Animation is 0 or 1 for sitting, or 102 or 103 for sleeping.
                SpawnCat(v2Position, CAS.RandomInVisual.Next(3), (ushort)(CAS.RandomInVisual.Next(2) + (bOnRight ? 102 : 0)), fYOffset);
            }
        }

        /// <summary>
        /// Builds the cat from explicit values. It is called locally by SpawnCat() and remotely
        /// from OnNetworkInstruction with the received numbers.
        /// </summary>
        public void SpawnCat(Vector2 v2Position, int iColor, ushort iAnimation, float fYOffset)
        {
            // Any color other than 1 or 2 gives Orange.
            string sColor = "Orange";

            if (iColor == 1)
            {
                sColor = "Brown";
            }
            else if (iColor == 2)
            {
                sColor = "Grey";
            }

            // Keys are 0/1 idle, 100/101 meow and 102/103 sleep. Each odd key is a horizontally
            // flipped copy with its own origin.
            Dictionary<ushort, Animation> dixAnimations = new Dictionary<ushort, Animation>();
            String sPath = "Sprites/NPC/";
            ContentManager xContent = CAS.RegionContent;

            dixAnimations[0] = new Animation(0, 1, xContent.Load<Texture2D>(sPath + "Port Town/Cats/" + sColor + "/Idle/Right"), new Vector2(18, 20), 4, 13, 28, 25, 0, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.Anything, true, true, new AnimationInstruction(
                        new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 50, 70)));
            dixAnimations[1] = new Animation(1, 1, xContent.Load<Texture2D>(sPath + "Port Town/Cats/" + sColor + "/Idle/Right"), new Vector2(10, 20), 4, 13, 28, 25, 0, 0, 19, Animation.LoopSettings.Looping, Animation.CancelOptions.Anything, true, true, new AnimationInstruction(
                        new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 50, 70)));
            dixAnimations[1].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
            // Meow plays once (Clamp), plays the meow sound at its start and switches back to idle
            // 0 at its end. Key 101 returns to 1, so the cat keeps facing the same way.
            dixAnimations[100] = new Animation(100, 1, xContent.Load<Texture2D>(sPath + "Port Town/Cats/" + sColor + "/Meow/Right"), new Vector2(13, 22), 4, 20, 24, 27, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.Anything, true, true, new AnimationInstruction(
                        new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySoundEffect, "CatMeow", 0)),
                        new AnimationInstruction(
                        new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0)));
            dixAnimations[101] = new Animation(101, 3, xContent.Load<Texture2D>(sPath + "Port Town/Cats/" + sColor + "/Meow/Right"), new Vector2(11, 22), 4, 20, 24, 27, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.Anything, true, true, new AnimationInstruction(
                        new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.PlaySoundEffect, "CatMeow", 0)),
                        new AnimationInstruction(
                        new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)));
            dixAnimations[101].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
            //sleep
            dixAnimations[102] = new Animation(102, 1, xContent.Load<Texture2D>(sPath + "Port Town/Cats/" + sColor + "/Sleeping/Right"), new Vector2(18, 14), 4, 14, 31, 19, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.Anything, true, true, new AnimationInstruction(
                        new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 40, 50)),
                        new AnimationInstruction(
                        new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 8), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 26, 34)));
            dixAnimations[103] = new Animation(103, 3, xContent.Load<Texture2D>(sPath + "Port Town/Cats/" + sColor + "/Sleeping/Right"), new Vector2(13, 14), 4, 14, 31, 19, 0, 0, 20, Animation.LoopSettings.Looping, Animation.CancelOptions.Anything, true, true, new AnimationInstruction(
                        new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 40, 50)),
                        new AnimationInstruction(
                        new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 8), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrameRandomly, 26, 34)));
            dixAnimations[103].enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;

            // The effect starts in iAnimation.
            SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Position, iAnimation, dixAnimations));
            xEffect.sTag = "cat";
            xCatEffect = xEffect;
            // Fades the cat in rather than showing it at once.
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xCatEffect.xRenderComponent, 20, 1, 0, 0), true);
            // Lifts the sprite by fYOffset, plus one extra unit for sitting poses.
            xCatEffect.xRenderComponent.v2OffsetRenderPos.Y = -fYOffset + (iAnimation <= 1 ? -1 : 0);

            // Only a cat at zero offset gets a collider: a radius-4 sphere when sitting, or a 24x6
            // box when sleeping. Raised cats get +2 virtual height instead.
            if (fYOffset == 0)
            {
                if (iAnimation <= 1)
                {
                    colStaticCol = new SphereCollider(4, Vector2.Zero, xEffect.xTransform, 0, null);
                }
                else
                {
                    colStaticCol = new BoxCollider(24, 6, 0, Vector2.Zero, xCatEffect.xTransform, 0, null);
                }
                Program.game.xCollisionMaster.RegisterStaticCollider(colStaticCol);
            }
            else
            {
                xCatEffect.xRenderComponent.fVirtualHeight += 2;
            }
            // Adds a random amount in [0,1) to the virtual height.
            xCatEffect.xRenderComponent.fVirtualHeight += (float)(CAS.RandomInVisual.NextDouble()) * 1;

            if (iAnimation <= 1)
            {
                // The interaction box is a 36x40 collider that follows the cat's transform and
                // calls OnInteractedWith.
                xInteractTrigger = (DelegateInteractionTrigger)Program.game._EntityMaster_AddNonReferentialDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes._Housing_CatFoodBowlInteractionBox, Vector2.Zero, 0, Utility.CreateIntMask(1));
                BoxCollider col = new BoxCollider(36, 40, 0, Vector2.Zero, xCatEffect.xTransform, 0, xInteractTrigger);
                col.ibitLayers = Utility.CreateIntMask(1);
                xInteractTrigger.SetInfo(col, OnInteractedWith, 4, false);
                xInteractTrigger.xRenderComponent.SwitchAnimation(4);
                xInteractTrigger.bIsPlate = false;
            }

            // Only the server or the house owner broadcasts. Values go out in the order
            // OnNetworkInstruction reads them: type 0, X, Y, color, animation, offset.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server || CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer)
            {
                SendNetworkInstruction(0, v2Position.X, v2Position.Y, iColor, iAnimation, fYOffset);
            }
        }

        /// <summary>
        /// Also called when the GUI opens. The effect and the trigger are flagged for destruction
        /// rather than removed at once.
        /// </summary>
        public void RemoveCat()
        {
            if (xCatEffect != null)
            {
                xCatEffect.bToBeDestroyed = true;
                xCatEffect = null;
            }

            if (colStaticCol != null)
            {
                Program.game.xCollisionMaster.UnregisterStaticCollider(colStaticCol);
            }

            if (xInteractTrigger != null)
            {
                xInteractTrigger.bToBeDestroyed = true;
            }

            // Type 1 tells other clients to remove their copy.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server || CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer)
            {
                SendNetworkInstruction(1);
            }
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            // The owner's client ignores echoes, because it already created or removed the cat
            // itself.
            if (CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer)
            {
                return;
            }

            // The first value selects the action. The rest follow the order that SpawnCat sends
            // them in.
            byte byType = (byte)p_af[0];
            //0 = created cat
            //1 = destroyed

            if (byType == 0)
            {
                SpawnCat(new Vector2(p_af[1], p_af[2]), (int)p_af[3], (ushort)p_af[4], p_af[5]);
            }
            else if (byType == 1)
            {
                RemoveCat();
            }
        }

        public override void Update()
        {
            // Update returns early whenever byOwner is 4, so no countdown or spawn happens.
            if (xOwnerItem.xOwnerHouse.xHouseBagman.byOwner == 4)
            {
                return;
            }

            // Only the owning player's client counts down. The spawn fires once, on the tick that
            // reaches 0.
            if (CAS.LocalPlayer == xOwnerItem.xOwnerHouse.xOwningPlayer && iCreateCatIn > 0)
            {
                iCreateCatIn--;

                if (iCreateCatIn == 0)
                {
                    SpawnCat();
                }
            }
        }

        /// <summary>
        /// Releases the same three objects as RemoveCat, but sends no network instruction.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            if (xCatEffect != null)
            {
                xCatEffect.bToBeDestroyed = true;
            }

            if (colStaticCol != null)
            {
                Program.game.xCollisionMaster.UnregisterStaticCollider(colStaticCol);
            }

            if (xInteractTrigger != null)
            {
                xInteractTrigger.bToBeDestroyed = true;
            }
        }
    }
}
