using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Lidgren.Network;
using Steam = Steamworks.SteamAPI;
using Steamworks;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Picks a greeting from HP fraction and a random A/B/C variant, then opens the shop UI in
        /// nurse-heal mode with the selection starting at current HP.
        /// </summary>
        public void _NPCInteraction_NurseMenu()
        {
            // Placeholder only; always overwritten by the text lookup below.
            string Dialogue = "Lalala I am a nurse and I heal people for moneeeey~!";

            // Casts to float so the division is not integer division; an iMaxHP of zero gives
            // infinity or NaN here.
            float HPFraction = xLocalPlayer.xEntity.xBaseStats.iHP / (float)xLocalPlayer.xEntity.xBaseStats.iMaxHP;

            // Next(3) yields 0, 1 or 2, mapped to variants A, B, C.
            int RandomDialogue = CAS.RandomInVisual.Next(3);

            string DialogueCode = "Dialogue";
            string SubDialogue = "A";

            if (RandomDialogue == 1)
                SubDialogue = "B";

            if (RandomDialogue == 2)
                SubDialogue = "C";

            // Above 90% HP uses the healthy line; from 30% to 90% keeps plain "Dialogue".
            if (HPFraction > 0.9f)
                    DialogueCode = "DialogueHealthy";

            else if (HPFraction < 0.3f)
            {
                // Treated as poor when the affordable heal target is under 10 HP above current HP.
                if (ShopMenu.NurseMenu.GetMaxHeal(xLocalPlayer.xInventory.GetMoney(), xGameSessionData.xRogueLikeSession.iHealedFromNurse, xLocalPlayer.xEntity.xBaseStats.iHP, xLocalPlayer.xEntity.xBaseStats.iMaxHP) - xLocalPlayer.xEntity.xBaseStats.iHP < 10)
                    DialogueCode = "DialogueWoundedPoor";
                else
                    DialogueCode = "DialogueWounded";
            }

            // Key is built as Shop_ElmevoHealthcare_ + code + variant, e.g.
            // "Shop_ElmevoHealthcare_DialogueWoundedB".
            Dialogue = MiscTextLibrary_GetText("NoticesAndTips", "Shop_ElmevoHealthcare_" + DialogueCode + SubDialogue);

            bool bFakedDialogue = false;

            // The flag is set only when the looked-up key exists, and it is passed to OpenShop.
            if(CAS.TranslationExists("NoticesAndTips", "Shop_ElmevoHealthcare_" + DialogueCode + SubDialogue))
            {
                bFakedDialogue = true;
            }

            this.xShopMenu.OpenShop(new List<ItemDescription>(), new List<Crafting.CraftSystem.DisplayRecipe>(), false, 
                NPCCodex.NPCTypes.Halloween_Bishop, "Nurse", "Neutral", Dialogue, "Carpenter_ClientCheer", "shoptitle_perks", bFakedDialogue);
            // These state flags are set after OpenShop, so they override anything it set.
            this.xShopMenu.bInMenu = true;
            this.xShopMenu.bInContentWindow = true;
            this.xShopMenu.enCurrentMenu = ShopMenu.ShopType.NurseHeal;
            this.xShopMenu.xNurseMenu.iSelectedHP = xLocalPlayer.xEntity.xBaseStats.iHP;
        }

        /// <summary>
        /// In Arcadia, the NPC whose service it is opens the shop with the pre-menu entries of
        /// that service, before the talk entry, whose dialogue is the one the NPC would have
        /// opened; the arena's receptionist opens the arena practice menu. Which NPC offers which
        /// entries is read from the pages and their callers: the Bishop (named by the challenge
        /// and catalyst pages, owner of every perk shop opened) the perks, his challenges and the catalysts, the
        /// candy witch the treats and curses, Master Ji the dojo, the rich mayor at the bank's
        /// counter the bank, Oak the pet lures and pets (the Oak_ dialogues of 30 and 33), the
        /// cinema's receptionist the replays, the pin collector the pins, the carpenter the lumber
        /// (the lumber page speaks his Shop_Carpenter lines) and the bulletin board's signs the
        /// run stats, trophies and high scores (xBulletinBoard). False for any other NPC.
        /// </summary>
        public bool _NPCInteraction_OpenArcadiaService(NPC xNPC)
        {
            if (CAS.GameMode != StateMaster.GameModes.RogueLike || _EntityMaster_GetBagmanOfType<Bagmen.ArcadiaBagman>() == null)
            {
                return false;
            }
            if (xNPC.enType == NPCCodex.NPCTypes.TaiMing_ReceptionistA)
            {
                _State_EnterNewGenericMenu(new ArcadeModeArenaMenu());
                return true;
            }
            string sPortrait = "None";
            int[] aiEntries = null;
            switch (xNPC.enType)
            {
                case NPCCodex.NPCTypes.Halloween_Bishop: sPortrait = "Nurse"; aiEntries = new int[] { 12, 13, 27, 41 }; break;
                case NPCCodex.NPCTypes.Halloween_CandyWitch: sPortrait = "Candy"; aiEntries = new int[] { 24, 25 }; break;
                case NPCCodex.NPCTypes.Evergrind_MasterJi: sPortrait = "Master Ji"; aiEntries = new int[] { 26 }; break;
                case NPCCodex.NPCTypes.RogueLike_MayorRich: sPortrait = "Richie"; aiEntries = new int[] { 28, 29 }; break;
                case NPCCodex.NPCTypes.Fields_FarmerOak: sPortrait = "Oak"; aiEntries = new int[] { 30, 31, 32, 33 }; break;
                case NPCCodex.NPCTypes.TaiMing_ReceptionistB: sPortrait = "Receptionist"; aiEntries = new int[] { 34, 35, 36, 37, 38, 39 }; break;
                case NPCCodex.NPCTypes.RogueLike_PinMaster: sPortrait = "Traveller"; aiEntries = new int[] { 40 }; break;
                case NPCCodex.NPCTypes.Evergrind_Carpenter: sPortrait = "Carpenter"; aiEntries = new int[] { 22 }; break;
                case NPCCodex.NPCTypes.GuestOrSign01: aiEntries = new int[] { 14, 15, 17 }; break;
            }
            if (aiEntries == null)
            {
                return false;
            }
            // The title box is picked: "shoptitle_perks" is the one title the Arcadia shops name.
            xShopMenu.OpenShop(new List<ItemDescription>(), new List<Crafting.CraftSystem.DisplayRecipe>(), false, xNPC.enType, sPortrait, sPortrait == "None" ? "" : "Neutral", "", xNPC.enType.ToString(), "shoptitle_perks", false);
            xShopMenu.liEntries.InsertRange(0, aiEntries);
            xShopMenu.iPreMenuSelection = xShopMenu.liEntries[0];
            return true;
        }

        /// <summary>
        /// Bets not listed below start no dialogue.
        /// </summary>
        public void _NPCInteraction_EnterBetmanDialogue()
        {
            if (xGameSessionData.xRogueLikeSession.xCurrentFloor.enProposedBet == RogueLikeMode.RoomBaseBets.SlowPlayers)
            {
                _Dialogue_EnterWorldDialogue("AMBet_SlowPlayers", false, "");
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentFloor.enProposedBet == RogueLikeMode.RoomBaseBets.ThirtySecClear)
            {
                _Dialogue_EnterWorldDialogue("AMBet_30secClear", false, "");
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentFloor.enProposedBet == RogueLikeMode.RoomBaseBets.NoDamageClear)
            {
                _Dialogue_EnterWorldDialogue("AMBet_NoDamageClear", false, "");
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentFloor.enProposedBet == RogueLikeMode.RoomBaseBets.MonstersRegenerate)
            {
                _Dialogue_EnterWorldDialogue("AMBet_MonstersRegenerate", false, "");
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentFloor.enProposedBet == RogueLikeMode.RoomBaseBets.DoubleMonsters)
            {
                _Dialogue_EnterWorldDialogue("AMBet_DoubleMonsters", false, "");
            }
            else if (xGameSessionData.xRogueLikeSession.xCurrentFloor.enProposedBet == RogueLikeMode.RoomBaseBets.DoubleDamage)
            {
                _Dialogue_EnterWorldDialogue("AMBet_MonsterDoubleDamage", false, "");
            }
        }
    }
}
