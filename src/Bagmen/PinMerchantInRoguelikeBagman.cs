/*
 * Runs a roguelike pin shop. Each pin for sale is drawn by a palette-swapped PinRender, and its
 * cost, sale state, currency, bought state, interaction trigger and preview watcher sit in
 * parallel lists that share one index. AddItem appends to every list at once, so index i means the
 * same pin everywhere; that index is the byte given to the trigger and later passed to instruction
 * 0. BuyItem, reached through OnInstruction, marks the slot sold, hands over the badge, charges
 * the cost and records the purchase for replays. Update drives one counter that times every pin's
 * gleam.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public class PinMerchantInRoguelikeBagman : Bagman
    {
        /// <summary>
        /// Draws one pin from a shape texture and a symbol texture, recoloured by the ColorReplace
        /// effect using the pin's palette.
        /// </summary>
        public class PinRender
        {
            // Properties.
            public DelegateRenderComponent delRender;
            public PinInfo xPinInfo;
            public Texture2D txShape;
            public Texture2D txSymbol;
            public Vector4[] av4Palette;
            public int iGleamCounter;

            // Constructors.
            public PinRender(PinInfo xPinInfo, Vector2 v2Position)
            {
                this.xPinInfo = xPinInfo;
                this.delRender = new DelegateRenderComponent(this.Render);
                this.delRender.xTransform = new TransformComponent(v2Position);
                // Registering here means the pin is drawn from construction on; SetToSoldOut
                // unregisters it.
                Program.game.xRenderMaster.RegisterSortedRenderComponent(this.delRender);

                txShape = CAS.GlobalContent.Load<Texture2D>("Items/DropAppearance/Badges/Shapes/" + xPinInfo.sShape);
                txSymbol = CAS.GlobalContent.Load<Texture2D>("Items/DropAppearance/Badges/Symbols/" + xPinInfo.sSymbol);
                // The palette texture is turned into colour vectors once, so Render only has to
                // pass them to the shader.
                av4Palette = new PlayerPalette.PaletteData("Standard", CAS.GlobalContent.Load<Texture2D>("Items/DropAppearance/Badges/Palettes/" + this.xPinInfo.sPalette)).av4Palette;
            }

            public void Render(SpriteBatch spriteBatch)
            {
                Vector2 v2RealPos = Utility.Vector2_ToInts(this.delRender.xTransform.v2Pos + this.delRender.v2OffsetRenderPos - CAS.Camera.v2TopLeft);

                // An effect can only be given at Begin, so the batch is ended and restarted with
                // the colour-replace effect. The final End and Begin restore a plain batch for
                // whatever draws next.
                spriteBatch.End();
                RenderMaster.ChangeClothingSetInShader_IncompleteSet(Program.GetTheGame().dsxEffects["ColorReplace"].xEffect, this.av4Palette);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, Program.GetTheGame().dsxEffects["ColorReplace"].xEffect);

                // Gleam.
                int iGleamAnimationFrame = 0;
                // Gleam frames play only in the first 48 ticks of each 300-tick cycle. A remainder
                // of 0 keeps frame 0, and 1 to 47 give frames 1 to 12; for example 9 gives 1 + 2 =
                // 3. At 48 or more the result is 13, which falls back to 0.
                int iLastFrame = iGleamCounter % 300;
                if (iLastFrame > 0)
                {
                    iGleamAnimationFrame = 1 + (iLastFrame / 4);
                    if (iGleamAnimationFrame > 12)
                    {
                        iGleamAnimationFrame = 0;
                    }
                }

                int iFrameWidth = 20;
                int iFrameHeight = 21;

                // The shape sheet holds 20-pixel frames side by side, so the gleam frame selects
                // the column. The origin (10, 21) anchors the sprite at its bottom centre. The
                // symbol is always taken from its first frame.
                spriteBatch.Draw(this.txShape, v2RealPos, new Rectangle(iFrameWidth * iGleamAnimationFrame, 0, iFrameWidth, iFrameHeight), this.delRender.cColor * this.delRender.fAlpha, 0f, new Vector2(10f, 21f), 1f, this.delRender.enSpriteEffect, 0f);
                spriteBatch.Draw(this.txSymbol, v2RealPos, new Rectangle(0, 0, iFrameWidth, iFrameHeight), this.delRender.cColor * this.delRender.fAlpha, 0f, new Vector2(10f, 21f), 1f, this.delRender.enSpriteEffect, 0f);
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }
        }

        /// <summary>
        /// Parallel per-pin lists; each AddItem call appends one entry to every one of them, so
        /// they stay the same length.
        /// </summary>
        public List<PinRender> lxPinsForSale = new List<PinRender>();
        public List<int> liItemCosts = new List<int>();
        public List<bool> lbItemBought = new List<bool>();
        public List<CostType> lenCostType = new List<CostType>();
        public List<bool> lbIsOnSale = new List<bool>();
        public List<FlagInteractionTrigger> lxFlagTriggers = new List<FlagInteractionTrigger>();
        public List<Watchers.ShowFreerangeShopPreviewOnProximityWatcher> lxWatchers = new List<Watchers.ShowFreerangeShopPreviewOnProximityWatcher>();
        public NPC xPinSalesman;

        public int iCounter;
        public byte byCurrentIndex;

        public void AddItem(PinCodex.PinType enType, int iCost, bool bBought, Vector2 v2ItemPos, bool bOnSale = false, CostType enCostType = CostType.MaxHP)
        {
            // The render sits 3 pixels below the item position and is then drawn 20 pixels higher
            // through its render offset.
            PinRender xRender = new PinRender(PinCodex.GetInfo(enType), v2ItemPos + new Vector2(0f, 3f));
            this.lxPinsForSale.Add(xRender);
            this.liItemCosts.Add(iCost);
            this.lbItemBought.Add(bBought);
            this.lbIsOnSale.Add(bOnSale);
            this.lenCostType.Add(enCostType);

            xRender.delRender.v2OffsetRenderPos.Y = -20f;

            // Sale items get a sign drawn below them, with its own static collider.
            if (bOnSale)
            {
                Vector2 v2SignPos = v2ItemPos + new Vector2(0f, 8f);
                Program.game._LoadObject_LoadArbitraryStatic("Bkg/ZoneX_RogueLike/Eventrooms/Shadiermerchant/Salessign", v2SignPos, new Vector2(13f, 22f), 0f);
                Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider((int)v2SignPos.X - 15, (int)v2SignPos.Y - 12, 30, 14));
            }

            // Only unsold pins get an interaction trigger and a proximity preview. The trigger
            // carries the pin's index as a byte, so the index must fit in a byte.
            if (!bBought)
            {
                FlagCodex.FlagID enFlag = FlagCodex.FlagID._RoguelikeRUN_PinMerchant_LookItem;
                FlagInteractionTrigger xTrigger = (FlagInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.FlagInteractionTrigger, v2ItemPos);
                xTrigger.SetInfo(new BoxCollider((int)v2ItemPos.X - 15, (int)v2ItemPos.Y - 10, 30, 45), 0, enFlag, (byte)(this.lxPinsForSale.Count - 1));
                xTrigger.bClientForwardOnly = false;
                this.lxFlagTriggers.Add(xTrigger);

                Watchers.ShowFreerangeShopPreviewOnProximityWatcher xWatcher = (Watchers.ShowFreerangeShopPreviewOnProximityWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.ShowFreerangeShopPreviewOnProximityWatcher(ItemCodex.ItemTypes.Null, new Rectangle((int)v2ItemPos.X - 12, (int)v2ItemPos.Y - 10, 24, 50), v2ItemPos + new Vector2(0f, -121f)), true);
                xWatcher.xPinMerchantExtraInfo = new Watchers.ShowFreerangeShopPreviewOnProximityWatcher.PinMerchantExtraInfo(xRender.xPinInfo, enCostType, iCost, bOnSale);
                this.lxWatchers.Add(xWatcher);
            }
            else
            {
                // Already bought pins keep their slots, with a null trigger, a null watcher and an
                // invisible render, so the indices still line up.
                this.lxWatchers.Add(null);
                this.lxFlagTriggers.Add(null);
                xRender.delRender.fAlpha = 0f;
            }
        }

        public int GetCost(int iIndex)
        {
            // Sale pins multiply the base cost by a discount factor and truncate the result; a
            // factor of 0.75 would turn 250 into 187.
            return (int)(this.liItemCosts[iIndex] * (this.lbIsOnSale[iIndex] ? SpellVariable.Get(SpellVariable.Handle.Misc_ArcadeMode_ShadierMerchantSaleDiscount) : 1f));
        }

        public void SetToSoldOut(int iIndex)
        {
            // Marks the slot sold, stops drawing the pin and shrinks its preview area to nothing
            // so the preview no longer appears. It expects an unsold slot, because bought slots
            // hold a null watcher.
            this.lbItemBought[iIndex] = true;
            this.lxPinsForSale[iIndex].delRender.Unregister();
            this.lxWatchers[iIndex].recCollider = Rectangle.Empty;
        }

        public override void Update()
        {
            // All pins copy the same counter, so their gleams stay in step.
            this.iCounter++;
            foreach (PinRender xItem in this.lxPinsForSale)
            {
                xItem.iGleamCounter = this.iCounter;
            }
        }

        public void BuyItem(int iIndex)
        {
            // A repeated purchase of the same slot does nothing, so duplicate instructions cannot
            // charge twice.
            if (this.lbItemBought[iIndex])
                return;

            this.SetToSoldOut(iIndex);
            int iCost = this.GetCost(iIndex);

            // Give item.
            if (CAS.PlayingReplay == null)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.PlaceBadgeWatcher(this.lxPinsForSale[iIndex].xPinInfo.enType), true);
            }

            // Remove from objectmemory.
            this.lxFlagTriggers[iIndex].colInteractCollider.xLocalTransform.v2Pos = new Vector2(1000, 10000);
            this.lxFlagTriggers[iIndex].bToBeDestroyed = true;

            // Subtract cost.
            ShadierMerchantInRoguelikeBagman.SubtractAppropriateResource(this.lenCostType[iIndex], iCost);

            // The sound plays even during replay playback, unlike the badge hand-out above.
            Program.game.xSoundSystem.PlayInterfaceCue("Buy_item");

            if (CAS.RecordingReplay != null)
            {
                // Recorded as instruction 0 with the index, which OnInstruction turns back into a
                // BuyItem call during playback.
                CAS.RecordingReplay.RecordRunInstructionOnBagman(byID, 0, new float[] { (byte)iIndex});
            }

            // Sets one string flag per slot, numbered from 1; index 0 gives p!m1.
            Program.game.xGameSessionData.hsActiveStringFlags.Add("p!m" + (iIndex + 1));
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // The index arrives as a float and is truncated back to an int.
                this.BuyItem((int)(afParams[0]));
            }
        }
    }
}
