/*
 * Runs a chest game where each prize item gets a locked chest that opens with a casino chest key.
 * AddItemToPool appends an item and draws its icon on the display object at an offset chosen by
 * the item's 1-based slot, up to five slots. It then creates a chest at the matching entry of the
 * supplied positions. Chests whose session flag is already set are restored as opened.
 * ShuffleChests later redistributes the pooled items across the chests. The static cost helpers
 * scale the entry price with the roguelike floor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using CAS = SoG.CAS;

namespace Bagmen
{
    public class RoguelikeChestGameBagman : Bagman
    {
        public StaticEnvironment xDisplay;

        public List<ItemCodex.ItemTypes> lenItemsToWin = new List<ItemCodex.ItemTypes>();
        public List<LockedChest> lxChests = new List<LockedChest>();

        private List<Vector2> lv2ChestPositions;

        public static int GetGoldCost()
        {
            // Rounds down to a multiple of 50. Floor 0 gives 50. Floor 2 gives 50 + 2^1.25·50 ≈
            // 168.9, which truncates to 168 and rounds down to 150. Floor 4 gives ≈ 332.8, which
            // becomes 300.
            return ((int)(50 + Math.Pow(CAS.RogueLikeSession.iCurrentFloor, 1.25) * 50))/50*50;
        }
        public static int GetEssenceCost()
        {
            // Integer division adds one essence every four floors: floors 0–3 cost 1, floors 4–7
            // cost 2.
            return 1 + CAS.RogueLikeSession.iCurrentFloor / 4;
        }

        public RoguelikeChestGameBagman(StaticEnvironment xDisplay, List<Vector2> lv2ChestPositions)
        {
            this.xDisplay = xDisplay;
            this.lv2ChestPositions = lv2ChestPositions;
        }
        public void AddItemToPool(ItemCodex.ItemTypes enItem)
        {
            lenItemsToWin.Add(enItem);

            // The first item uses this offset, as does any count above five.
            Vector2 v2RenderPos = new Vector2(-5, -30);
            if (lenItemsToWin.Count == 2)
            {
                v2RenderPos = new Vector2(11, -17);
            }
            else if (lenItemsToWin.Count == 3)
            {
                v2RenderPos = new Vector2(-16, -17);
            }
            else if (lenItemsToWin.Count == 4)
            {
                v2RenderPos = new Vector2(-16, -46);
            }
            else if (lenItemsToWin.Count == 5)
            {
                v2RenderPos = new Vector2(11, -46);
            }

            Texture2D txIcon = ItemCodex.GetItemDescription(enItem).txDisplayImage;
            StaticRenderComponent s = new StaticRenderComponent(txIcon, new TransformComponent(xDisplay.xTransform.v2Pos));
            Program.game.xRenderMaster.RegisterSortedRenderComponent(s);
            s.fVirtualHeight = 1;
            s.v2OffsetRenderPos = v2RenderPos;
            Program.game.xRenderMaster.RegisterSortedRenderComponent(s);

            // lv2ChestPositions needs at least as many entries as items added, or this index
            // throws.
            Vector2 v2ChestPos = lv2ChestPositions[lenItemsToWin.Count-1];
            LockedChest lcTemp = (LockedChest)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.LockedChest, v2ChestPos);
            lcTemp.bGrantLocally = true;
            lcTemp.bSendInteraction = false;
            // The tag is the chest's 1-based slot, and it forms the session flag name checked
            // below.
            lcTemp.sTag = lenItemsToWin.Count.ToString();
            lcTemp.enMainDrop = enItem;
            lcTemp.enRequiredKey = ItemCodex.ItemTypes._KeyItem_CasinoChestKey;
            lcTemp.iItemAppearsAfter = 40;

            // An active flag for this slot marks a chest opened earlier in the session, so it is
            // shown opened and recategorized.
            if (Program.game.xGameSessionData.hsActiveStringFlags.Contains("chCas0" + lcTemp.sTag))
            {
                lcTemp.SetToOpened();
                lcTemp.enCategory = DynamicEnvironmentCodex.ObjectCategories.General;
            }

            lxChests.Add(lcTemp);
        }
        public void ShuffleChests()
        {

            List<int> li = new List<int>();
            for (int i = 0; i < lenItemsToWin.Count; i++)
            {
                li.Add(i);
            }

            // Ten draws are consumed per player number before shuffling, so each player number
            // starts the shuffle from a different point in the sequence.
            for (int i = 0; i < CAS.LocalPlayer.xEntity.byPlayerNumberOnServer*10; i++)
            {
                RogueLikeMode.randLevelLoadStuff.Next();
            }

            li = Utility.RandomizeList(li, RogueLikeMode.randLevelLoadStuff);

            // lxChests and lenItemsToWin grow together in AddItemToPool, so the shuffled index
            // list covers every chest. Chest i receives item li[i].
            for (int i = 0; i < lxChests.Count; i++)
            {
                lxChests[i].enMainDrop = lenItemsToWin[li[i]];
            }
        }
        public override void Update()
        {
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
        }
    }
}
