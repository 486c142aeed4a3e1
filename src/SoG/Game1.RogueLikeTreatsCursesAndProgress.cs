/*
 * Supplies Game1's roguelike-mode helpers: icons and info for treats and curses, a score
 * multiplier built from those choices and from equipped catalysts, and the network messages that
 * share the chosen slots and the time crystal. _RogueLike_ChangeScoreMultiplier sums the modifiers
 * returned by _RogueLike_GetTreatCurseInfo and stores the total.
 * _RogueLike_DoTreatCurseChangeCheck reacts to the stored multiplier and, on the server,
 * broadcasts the three slots. Other methods compute par-time additions per enemy type,
 * fast-forward characters to a later starting floor, handle challenge-room clears, compare stats
 * with their shadow check values, and build per-run session state from saved roguelike data. Most
 * of them read and write shared state on xGameSessionData.xRogueLikeSession, xGlobalData and CAS
 * rather than returning values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.IO.Compression;
using Lidgren.Network;
using Steamworks;
using SoG;
using static SoG.NetworkHelperInterface;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// <para>Returns the associated texture for a treat/curse found in HUD/Roguelike/TreatsCurses</para>
        /// <para>Returns RenderMaster.txNullTex if no texture is assigned for the given treat/curse</para>
        /// </summary>
        public Texture2D _RogueLike_GetTreatCurseTexture(RogueLikeMode.TreatsCurses enTreat)
		{
			// This is the result for TreatsCurses.None and for any value without a branch below,
			// so callers get RenderMaster.txNullTex instead of a loaded icon.
			Texture2D txTexture = RenderMaster.txNullTex;
			// Each branch loads by asset path through the XNA ContentManager, which caches assets
			// by name, so repeated calls for the same value return the texture already loaded.
			if(enTreat == RogueLikeMode.TreatsCurses.Curse_MoreElites) 
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/curse01");
			}
			else if (enTreat == RogueLikeMode.TreatsCurses.Curse_NoHealthOrbs)
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/curse02");
			}
			else if (enTreat == RogueLikeMode.TreatsCurses.Curse_DefeatedEnemiesLeaveShit) 
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/curse03");
			}
			else if (enTreat == RogueLikeMode.TreatsCurses.Curse_TakeDoubleDamage)
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/curse04");
			}
			else if (enTreat == RogueLikeMode.TreatsCurses.Curse_StartRoomBlind)
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/curse05");
			}
			else if (enTreat == RogueLikeMode.TreatsCurses.Curse_EnemiesFromHigherFloors)
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/curse06");
			}
			else if (enTreat == RogueLikeMode.TreatsCurses.Curse_FireAtEdges)
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/curse07");
			}
			else if (enTreat == RogueLikeMode.TreatsCurses.Curse_IceyFloors)
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/curse08");
			}
			else if (enTreat == RogueLikeMode.TreatsCurses.Curse_Hard)
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/curse09");
			}
			else if (enTreat == RogueLikeMode.TreatsCurses.Curse_RandomMushroomPatches)
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/curse10");
			}

			else if (enTreat == RogueLikeMode.TreatsCurses.Treat_BetterHealing)
			{
				// Treat icon numbers do not follow the order of these branches: BetterHealing uses
				// treat03, MoreTreasureRooms treat01 and NoElites treat02, so check the mapping
				// when adding art.
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/treat03");
			}
			else if (enTreat == RogueLikeMode.TreatsCurses.Treat_FreeTimeCrystal)
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/treat04");
			}
			else if (enTreat == RogueLikeMode.TreatsCurses.Treat_MoreTreasureRooms)
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/treat01");
			}
			else if (enTreat == RogueLikeMode.TreatsCurses.Treat_NoElites)
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/treat02");
			}
			else if (enTreat == RogueLikeMode.TreatsCurses.Treat_Easy)
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/treat05");
			}
			else if (enTreat == RogueLikeMode.TreatsCurses.Treat_MoreLoods)
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/treat06");
			}
			else if (enTreat == RogueLikeMode.TreatsCurses.Treat_CheaperStores)
			{
				txTexture = Content.Load<Texture2D>("GUI/HUD/Roguelike/TreatsCurses/Icons/treat07");
			}
			return txTexture;
		}

        /// <summary>
        /// Returns the name and description handle, as well as the score multiplier, determined by the given treat or curse
        /// </summary>
        public void _RogueLike_GetTreatCurseInfo(RogueLikeMode.TreatsCurses enTreatCurse, out string sNameHandle, out string sDescriptionHandle, out float fScoreModifier)
		{
			// None gets empty handles and a zero modifier, the same as the final else, so it adds
			// nothing when _RogueLike_ChangeScoreMultiplier sums modifiers.
			if(enTreatCurse == RogueLikeMode.TreatsCurses.None)
			{
				sNameHandle = "";
				sDescriptionHandle = "";
				fScoreModifier = 0.0f;
			}
			else if(enTreatCurse == RogueLikeMode.TreatsCurses.Treat_NoElites)
			{
				// Treats carry negative modifiers, from -0.1 to -0.35, and lower the score
				// multiplier; the curses below carry positive ones, from 0.2 to 0.35.
				sNameHandle = "TreatCurse_NoElites_Name";
				sDescriptionHandle = "TreatCurse_NoElites_Description";
				fScoreModifier = -0.2f;
			}
			else if (enTreatCurse == RogueLikeMode.TreatsCurses.Treat_MoreTreasureRooms) 
			{
				sNameHandle = "TreatCurse_MoreTreasures_Name";
				sDescriptionHandle = "TreatCurse_MoreTreasures_Description";
				fScoreModifier = -0.15f;
			}
			else if (enTreatCurse == RogueLikeMode.TreatsCurses.Treat_FreeTimeCrystal)
			{
				sNameHandle = "TreatCurse_FreeTimeCrystal_Name";
				sDescriptionHandle = "TreatCurse_FreeTimeCrystal_Description";
				fScoreModifier = -0.15f;
			}
			else if (enTreatCurse == RogueLikeMode.TreatsCurses.Treat_BetterHealing)
			{
				sNameHandle = "TreatCurse_BetterHealing_Name";
				sDescriptionHandle = "TreatCurse_BetterHealing_Description";
				fScoreModifier = -0.2f;
			}
			else if (enTreatCurse == RogueLikeMode.TreatsCurses.Treat_Easy)
			{
				sNameHandle = "TreatCurse_Easy_Name";
				sDescriptionHandle = "TreatCurse_Easy_Description";
				fScoreModifier = -0.35f;
			}
			else if(enTreatCurse == RogueLikeMode.TreatsCurses.Treat_CheaperStores)
			{
				sNameHandle = "TreatCurse_CheaperShops_Name";
				sDescriptionHandle = "TreatCurse_CheaperShops_Description";
				fScoreModifier = -0.1f;
			}
			else if (enTreatCurse == RogueLikeMode.TreatsCurses.Treat_MoreLoods)
			{
				sNameHandle = "TreatCurse_MoreLoods_Name";
				sDescriptionHandle = "TreatCurse_MoreLoods_Description";
				fScoreModifier = -0.1f;
			}
			else if (enTreatCurse == RogueLikeMode.TreatsCurses.Curse_DefeatedEnemiesLeaveShit)
			{
				// Several handles differ from their enum member names (BoobyTrap, Blindness,
				// Mushrooms, DoubleDamage, CheaperShops, MoreTreasures), so search by the handle
				// text when looking for their strings.
				sNameHandle = "TreatCurse_BoobyTrap_Name";
				sDescriptionHandle = "TreatCurse_BoobyTrap_Description";
				fScoreModifier = 0.2f;
			}
			else if (enTreatCurse == RogueLikeMode.TreatsCurses.Curse_EnemiesFromHigherFloors)
			{
				sNameHandle = "TreatCurse_EnemiesFromHigherFloors_Name";
				sDescriptionHandle = "TreatCurse_EnemiesFromHigherFloors_Description";
				fScoreModifier = 0.2f;
			}
			else if (enTreatCurse == RogueLikeMode.TreatsCurses.Curse_FireAtEdges)
			{
				sNameHandle = "TreatCurse_FireAtEdges_Name";
				sDescriptionHandle = "TreatCurse_FireAtEdges_Description";
				fScoreModifier = 0.2f;
			}
			else if (enTreatCurse == RogueLikeMode.TreatsCurses.Curse_Hard)
			{
				sNameHandle = "TreatCurse_Hard_Name";
				sDescriptionHandle = "TreatCurse_Hard_Description";
				// Curse_Hard has the largest positive modifier and mirrors Treat_Easy at -0.35, so
				// enabling both nets zero.
				fScoreModifier = 0.35f;
			}
			else if (enTreatCurse == RogueLikeMode.TreatsCurses.Curse_IceyFloors)
			{
				sNameHandle = "TreatCurse_IceyFloors_Name";
				sDescriptionHandle = "TreatCurse_IceyFloors_Description";
				fScoreModifier = 0.2f;
			}
			else if (enTreatCurse == RogueLikeMode.TreatsCurses.Curse_MoreElites)
			{
				sNameHandle = "TreatCurse_MoreElites_Name";
				sDescriptionHandle = "TreatCurse_MoreElites_Description";
				fScoreModifier = 0.25f;
			}
			else if (enTreatCurse == RogueLikeMode.TreatsCurses.Curse_NoHealthOrbs)
			{
				sNameHandle = "TreatCurse_NoHealthOrbs_Name";
				sDescriptionHandle = "TreatCurse_NoHealthOrbs_Description";
				fScoreModifier = 0.2f;
			}
			else if(enTreatCurse == RogueLikeMode.TreatsCurses.Curse_RandomMushroomPatches)
			{
				sNameHandle = "TreatCurse_Mushrooms_Name";
				sDescriptionHandle = "TreatCurse_Mushrooms_Description";
				fScoreModifier = 0.2f;
			}
			else if (enTreatCurse == RogueLikeMode.TreatsCurses.Curse_StartRoomBlind)
			{
				sNameHandle = "TreatCurse_Blindness_Name";
				sDescriptionHandle = "TreatCurse_Blindness_Description";
				fScoreModifier = 0.2f;
			}
			else if (enTreatCurse == RogueLikeMode.TreatsCurses.Curse_TakeDoubleDamage)
			{
				sNameHandle = "TreatCurse_DoubleDamage_Name";
				sDescriptionHandle = "TreatCurse_DoubleDamage_Description";
				fScoreModifier = 0.25f;
			}

			else
			{
				// Any enum value without its own branch ends here with empty handles and no effect
				// on the multiplier.
				sNameHandle = "";
				sDescriptionHandle = "";
				fScoreModifier = 0.0f;
				return;
			}
		}

        /// <summary>
        /// Cancels the active quest if the score multiplier is below its minimum, and shows a tip if the multiplier is low enough to disable achievements.
        /// When hosting, this method sends the new treat/curses to all players
        /// </summary>
        public void _RogueLike_DoTreatCurseChangeCheck()
		{
			// Only the first active quest, at index 0, is compared with the multiplier; testing
			// Count > 0 first keeps an empty quest log from being indexed.
			if(xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Count > 0 
					   && CAS.WorldRogueLikeData.fScoreMultiplier < xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[0].fMinMultiplier )
			{
				// The cancellation notice is not shown at once: it is queued on the shop menu as
				// talk dialogue, with bTalkOnExit set so it plays when that menu is left.
				xShopMenu.sTalkDialogue = "Prompt_QuestScoreMultiplierTooLow_QuestCanceled";
                xShopMenu.bTalkOnExit = true;
			}
			// The threshold comes from SpellVariable. Only a multiplier strictly below it shows
			// the achievements-disabled tip, and whether a translation exists for that tip is
			// passed along with the text.
			if(CAS.WorldRogueLikeData.fScoreMultiplier < SpellVariable.Get(SpellVariable.Handle.Misc_Treat_AchievementDisabledThreshold))
			{
				Program.game.xLocalPlayer.xGUIStuff.SetTrunkOfTricks(CAS.GetLibraryText("NoticesAndTips", "TrunkTips_AchievementsDisabled"), 
															CAS.TranslationExists("NoticesAndTips", "TrunkTips_AchievementsDisabled"));
			}

			// The pending-change flag is cleared on every network role, before the server-only
			// broadcast below.
			xGameSessionData.xRogueLikeSession.bTreatsChanged = false;

			// Message layout: message type byte, quick type byte, then slots 01, 02 and 03 as
			// ushorts in that order; the receiving side must read the same order and widths.
			if(CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
			{
				OutMessage toServer = _Network_CreateMessage();
				toServer.Write((byte)NetworkMessageType.Quick);
				toServer.Write((byte)NetQuickMessageType.MultiplierChanged);
				toServer.Write((ushort)CAS.WorldRogueLikeData.enCurseTreatSlot01);
				toServer.Write((ushort)CAS.WorldRogueLikeData.enCurseTreatSlot02);
				toServer.Write((ushort)CAS.WorldRogueLikeData.enCurseTreatSlot03);
				_Network_SendMessage(toServer, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
			}
		}

		/// <summary>
		/// Recalculates score multiplier from what treats and curses are currently active, as well as equipped catalysts
		/// </summary>
		public void _RogueLike_ChangeScoreMultiplier()
		{
			// Each active treat or curse adds its modifier from _RogueLike_GetTreatCurseInfo to a
			// base of 1.0; only fModifier is used here.
			List<RogueLikeMode.TreatsCurses> lTreatsCurses = CAS.WorldRogueLikeData.GetTreatsAndCursesAsList();
			float fMultiplier = 1.0f;
			string sName;
			string sDescription;
			float fModifier;
			foreach(RogueLikeMode.TreatsCurses enCurseOrTreat in lTreatsCurses)
			{
				_RogueLike_GetTreatCurseInfo(enCurseOrTreat, out sName, out sDescription, out fModifier);
				fMultiplier += fModifier;
			}
			// Each equipped catalyst adds 0.1, and exactly three add a further 0.1. Example:
			// Treat_Easy plus Curse_MoreElites with three catalysts gives 1.0 - 0.35 + 0.25 + 0.3
			// + 0.1 = 1.3.
			fMultiplier += CAS.WorldRogueLikeData.byCatalystsEquipped * 0.1f;
			if(CAS.WorldRogueLikeData.byCatalystsEquipped == 3)
			{
				fMultiplier += 0.1f;
			}
			// Rounding to two decimals removes float error from summing steps such as 0.1 and
			// 0.15. The result goes to xGlobalData.WorldRelevantData, while
			// _RogueLike_DoTreatCurseChangeCheck reads CAS.WorldRogueLikeData.
			fMultiplier = (float)Math.Round(fMultiplier, 2);
			xGlobalData.WorldRelevantData.fScoreMultiplier = fMultiplier;
		}

        /// <summary>
        ///Arms the free timeslip crystal treat. Sends the arming to all players if <paramref name="bAndSend">bAndSend</paramref> is true and this is the server.
        /// </summary>
        public void _RogueLike_ArmTimeCrystal(bool bAndSend = false)
		{
			// The flag is set locally on every call, whatever the network role or bAndSend.
			xGameSessionData.xRogueLikeSession.bHasTimeShiftCrystal = true;
			if(bAndSend && CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
			{
				// With the default bAndSend of false only local state changes, so the crystal can
				// be armed without sending anything. The broadcast has the same layout as the
				// client request: quick type RequestTimeCrystal followed by a zero byte.
				OutMessage toServer = _Network_CreateMessage(NetworkMessageType.Quick, true);
				toServer.Write((byte)NetQuickMessageType.RequestTimeCrystal);
				toServer.Write((byte)0);
				_Network_SendMessage(toServer, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
			}
		}

        /// <summary>
        ///Client asks server for arming the time crystal for everyone.
        /// </summary>
        public void _RogueLike_ClientRequestTimeCrystal()
		{
			// Nothing is armed locally here; the client only sends the RequestTimeCrystal quick
			// type and a zero byte on the same channel and delivery method as the server
			// broadcast.
			OutMessage toServer = _Network_CreateMessage(NetworkMessageType.Quick, true);
			toServer.Write((byte)NetQuickMessageType.RequestTimeCrystal);
			toServer.Write((byte)0);
			_Network_SendMessage(toServer, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);
		}

        /// <summary>
        ///Returns a parTime addition, based on enemy type
        /// </summary>
        public int _RogueLike_AddParTimeForEnemy(Enemy xEnemy)
		{
			// Delegates to the type-based overload, so both overloads return the same value for a
			// given enemy type.
			return _RogueLike_AddParTimeForEnemy(xEnemy.enType);
		}

        /// <summary>
        /// Returns a parTime addition, based on enemy type
        /// </summary>
        public int _RogueLike_AddParTimeForEnemy(EnemyCodex.EnemyTypes enType)
		{
			// Every enemy starts at 120, and listed types add a fixed extra. Example: Yeti gives
			// 120 + 360 = 480, any SoloHydra 920, and any unlisted type only 120.
			int iBaseAdd = 120;

			// The branches form one else-if chain, so at most one extra is added per call.
			if(enType == EnemyCodex.EnemyTypes.Bee)					      {iBaseAdd += 60;}
			else if(enType == EnemyCodex.EnemyTypes.Scarecrow)            {iBaseAdd += 80;}
			else if(enType == EnemyCodex.EnemyTypes.Boar)			      {iBaseAdd += 180;}

			else if(enType == EnemyCodex.EnemyTypes.Blomma)				  {iBaseAdd += 120;}
			else if(enType == EnemyCodex.EnemyTypes.Halloweed)			  {iBaseAdd += 200;}
			else if(enType == EnemyCodex.EnemyTypes.BeeHive)			  {iBaseAdd += 100;}

			else if(enType == EnemyCodex.EnemyTypes.Wisp)				  {iBaseAdd += 60;}
			else if(enType == EnemyCodex.EnemyTypes.RiftCrystal)		  {iBaseAdd += 240;}
			else if(enType == EnemyCodex.EnemyTypes.Pecko)				  {iBaseAdd += 360;}

			else if(enType == EnemyCodex.EnemyTypes.FrostlingScoundrel)   {iBaseAdd += 60;}
			else if(enType == EnemyCodex.EnemyTypes.Yeti)				  {iBaseAdd += 360;}

			else if(enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn)     {iBaseAdd += 800;}
			else if(enType == EnemyCodex.EnemyTypes.SoloHydra_Summer)     {iBaseAdd += 800;}
			else if(enType == EnemyCodex.EnemyTypes.SoloHydra_Winter)     {iBaseAdd += 800;}

			else if(enType == EnemyCodex.EnemyTypes.MtBloom_Larva)        {iBaseAdd += 300;}
			else if(enType == EnemyCodex.EnemyTypes.MtBloom_CrystalBeetle){iBaseAdd += 200;}

			else if(enType == EnemyCodex.EnemyTypes.TimeTemple_Statue)    {iBaseAdd += 400;}
			else if(enType == EnemyCodex.EnemyTypes.TimeTemple_Echo)      {iBaseAdd += 600;}
			else if(enType == EnemyCodex.EnemyTypes.TimeTemple_Worm)      {iBaseAdd += 250;}
			else if(enType == EnemyCodex.EnemyTypes.TimeTemple_Moss)      {iBaseAdd += 300;}
			else if(enType == EnemyCodex.EnemyTypes.TimeTemple_Monkey)    {iBaseAdd += 250;}

			return iBaseAdd;
		}

        /// <summary>
        /// <para>Progresses the characters in r.o.g.u.e.-like mode as if starting at a given floor.</para>
        /// <para>Gives extra points, money and items to make up for skipped floors, and sets health to half.</para>
        /// <para>Increments the floor counter by <paramref name="iFloor">iFloor</paramref> - 1.</para>
        /// </summary>
        public void _RogueLike_ProgressCharacters(int iFloor)
		{
			// For iFloor = 4, three floors are skipped and each gets grade D. A starting floor of
			// 1 or less runs no iterations here or in the player loop, and only the HP halving
			// still happens.
			for(int i = 0; i < iFloor - 1; ++i)
			{
				xGameSessionData.xRogueLikeSession.NextFloor();
				xGameSessionData.xRogueLikeSession.lenFloorGrades.Add(GameSessionData.ArcadeGrade.D);
			}

			foreach(PlayerView xPlayer in dixPlayers.Values)
			{
				for(int i = 0; i < iFloor - 1; ++i)
				{
					// Each skipped floor gives one talent point and one skill point: silver below
					// level 6 or when the level is not a multiple of 3, gold at levels 6, 9, 12
					// and so on. The level is read from xViewStats.iLevel as it stands on that
					// pass.
					xPlayer.xViewStats.iTalentPoints++;
					
					if(xPlayer.xViewStats.iLevel < 6 || xPlayer.xViewStats.iLevel % 3 > 0)
					{xPlayer.xViewStats.iSkillPointsSilver++;}
					else
					{xPlayer.xViewStats.iSkillPointsGold++;}
					_Player_ApplyLvUpBonus(xPlayer);

					xPlayer.xInventory.AddItem(xGameSessionData.xRogueLikeSession.GetRandomNormalTreasure(), 1);
					xPlayer.xInventory.AddItem(xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1);
					// Money per skipped floor scales with the target floor, not the loop index:
					// iFloor = 4 gives 400 three times, 1200 in total.
					xPlayer.xInventory.AddMoney(100 * iFloor);
					// The third treasure alternates between nice on even passes and normal on odd
					// ones, so for iFloor = 4 each player ends with 4 normal and 5 nice treasures.
					if(i % 2 == 0)
					{
						xPlayer.xInventory.AddItem(xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure(), 1);
					}
					else
					{
						xPlayer.xInventory.AddItem(xGameSessionData.xRogueLikeSession.GetRandomNormalTreasure(), 1);
					}
				}
				// Integer division rounds down, so a max HP of 125 leaves 62. This is applied to
				// every player even when no floors are skipped.
				xPlayer.xEntity.xBaseStats.iHP = xPlayer.xEntity.xBaseStats.iMaxHP / 2;
			}
		}

        /// <summary>
        ///Called when a challenge room is successfully cleared in roguelike mode
        /// </summary>
        public void _RogueLike_OnChallengeClear()
		{
			// A pin is spawned only while the Challenges flag is active; marking the room
			// completed below happens either way.
			if(CAS.WorldRogueLikeData.henActiveFlags.Contains(FlagCodex.FlagID.Challenges))
			{
				// Spawn position priority: the player's position, replaced by the bagman's
				// override when that is non-zero, then by the light plate's position when the
				// player has one; the last assignment wins.
				Vector2 v2Center = CAS.LocalPlayer.xEntity.xTransform.v2Pos;

				Bagmen.OpenGatesAtRoomClear xBagman = _EntityMaster_GetBagmanOfType<Bagmen.OpenGatesAtRoomClear>();
				if(xBagman != null)
				{
					if(xBagman.v2PinSpawnOverride != Vector2.Zero)
					{
						v2Center = xBagman.v2PinSpawnOverride;
					}
				}

				if(CAS.LocalPlayer.xEntity.xLightPlate != null)
				{
					v2Center = CAS.LocalPlayer.xEntity.xLightPlate.xTransform.v2Pos;
				}

				_EntityMaster_AddWatcher(new Watchers.PinSpawned(_RogueLike_GetRandomPin(), new Vector2(330, 324), v2Center), true);
			}

			// The room is marked completed before the early return, so it counts in forced-seed,
			// replay and trophy-disabled runs, while the stats and trophies below are skipped for
			// them.
			xGameSessionData.xRogueLikeSession.xCurrentRoom.bCompleted = true;

			if(xGameSessionData.xRogueLikeSession.bForceSeed || xGameSessionData.xRogueLikeSession.bInReplay || xGameSessionData.xRogueLikeSession.TrophiesDisabled)
			{return;}
			// The clear is recorded in the local roguelike stats before any trophy check below is
			// made.
			xGlobalData.xLocalRoguelikeData.xStats.lenChallengesCleared.Add(xGameSessionData.xRogueLikeSession.xCurrentRoom.enChallengeEncounter);

			// Only the region in enCurrentRegion gets its every-challenge trophy checked, and a
			// region not listed checks none. The two chicken-herding trophies are then checked on
			// every clear that gets this far.
			if(xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.PillarMountains)
			{
				_Trophies_CheckTrophy(Trophies.TrophyTypes.EveryChallengePillar);
			}
			else if(xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.EverelmeVost)
			{
				_Trophies_CheckTrophy(Trophies.TrophyTypes.EveryChallengeEvergrind);
			}
			else if(xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.HalloweenForest)
			{
				_Trophies_CheckTrophy(Trophies.TrophyTypes.EveryChallengeHalloween);
			}
			else if(xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.FlyingFortress)
			{
				_Trophies_CheckTrophy(Trophies.TrophyTypes.EveryChallengeFlying);
			}
			else if(xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.Winterland)
			{
				_Trophies_CheckTrophy(Trophies.TrophyTypes.EveryChallengeSnowland);
			}
			else if(xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.SeasonTemple)
			{
				_Trophies_CheckTrophy(Trophies.TrophyTypes.EveryChallengeTempleOfSeasons);
			}
			else if(xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.MtBloom)
			{
				_Trophies_CheckTrophy(Trophies.TrophyTypes.EveryChallengeMtBloom);
			}
			else if(xGameSessionData.xRogueLikeSession.enCurrentRegion == Level.WorldRegion.TimeTemple)
			{
				_Trophies_CheckTrophy(Trophies.TrophyTypes.EveryChallengeTaiMing);
			}
			_Trophies_CheckTrophy(Trophies.TrophyTypes.HerdChickens5);
			_Trophies_CheckTrophy(Trophies.TrophyTypes.HerdChickens10);
		}
		#region Anticheat 2
		public byte _RogueLike_CheckForMemEd()
		{
			// Each check recomputes a stat as value * 2 plus its stored random addition and
			// compares the result with the stored check value. A mismatch adds a distinct number
			// through Utility.AddByteToMask. A result of 0 means all checks matched and the debug
			// flag was off.
			byte byResult = 0;
			//Check for memory editing
			if (xLocalPlayer.xEntity.xBaseStats.iBaseATK * 2 + xLocalPlayer.xEntity.xBaseStats._ichkBaseATKRandomAdd != xLocalPlayer.xEntity.xBaseStats._ichkBaseATK)
			{
				byResult = Utility.AddByteToMask(byResult, 1);
			}
			if (xLocalPlayer.xEntity.xBaseStats.iBaseMATK * 2 + xLocalPlayer.xEntity.xBaseStats._ichkBaseMATKRandomAdd != xLocalPlayer.xEntity.xBaseStats._ichkBaseMATK)
			{
				byResult = Utility.AddByteToMask(byResult, 2);
			}
			if (xLocalPlayer.xEntity.xBaseStats.iBaseDEF * 2 + xLocalPlayer.xEntity.xBaseStats._ichkBaseDEFRandomAdd != xLocalPlayer.xEntity.xBaseStats._ichkBaseDEF)
			{
				byResult = Utility.AddByteToMask(byResult, 3);
			}
			// HP is checked as iHP plus its random addition, without doubling, and is skipped
			// entirely when this machine is a client.
			if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client && xLocalPlayer.xEntity.xBaseStats.iHP + xLocalPlayer.xEntity.xBaseStats._ichkHPBalanceRandomAdd != xLocalPlayer.xEntity.xBaseStats._ichkHPBalance)
			{
				byResult = Utility.AddByteToMask(byResult, 4);
			}
			// bUseDebugInRelease adds 7 no matter what the stats hold.
			if (bUseDebugInRelease)
			{
				byResult = Utility.AddByteToMask(byResult, 7);
			}
			return byResult;
		}

		/// <summary>
		/// Returns a flag combination indicating anticheat trigger
		/// </summary>
		public byte _RogueLike_CheckForMemEd2()
		{
			// Uses the same doubled-value scheme as _RogueLike_CheckForMemEd for EP and MaxEP,
			// plus an arrow count test.
			byte byResult = 0;
			//Check for memory editing
			// 1: EP
			if (xLocalPlayer.xEntity.xBaseStats.iEP * 2 + xLocalPlayer.xEntity.xBaseStats._ichkBaseEPRandomAdd != xLocalPlayer.xEntity.xBaseStats._ichkBaseEP)
			{
				byResult = Utility.AddByteToMask(byResult, 1);
			}
			// 2: MaxEP
			if (xLocalPlayer.xEntity.xBaseStats.iMaxEP * 2 + xLocalPlayer.xEntity.xBaseStats._ichkBaseMaxEPRandomAdd != xLocalPlayer.xEntity.xBaseStats._ichkBaseMaxEP)
			{
				byResult = Utility.AddByteToMask(byResult, 2);
			}
			// 3: Temp Creation Arrows
			if (xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.iArrowsPickedUp - xGameSessionData.xRogueLikeSession.xCurrentRunMetaData.iArrowsFiredTemp < -20)
			{
				byResult = Utility.AddByteToMask(byResult, 3);
			}
			// The result is printed to chat only in debug-in-release mode, and only when at least
			// one check tripped.
			if (bUseDebugInRelease && byResult > 0)
			{
				CAS.AddChatMessage("Memed2: " + byResult);
			}
			return byResult;
		}
		#endregion

        /// <summary>
        /// Copies the local player's trophies, clears pending npc presentations, sets the pets in town and map state for hatching eggs in r.o.g.u.e.-like.<para/>
        /// Contains map state for fishing aquarium and the red slime pet flag
        /// </summary>
        public void _RogueLike_InitializeRoguelike()
		{
			// Trophies from the persistent local roguelike stats are added to the local player's
			// awarded trophies for this run.
			foreach(Trophies.TrophyTypes enTrophy in xGlobalData.xLocalRoguelikeData.xStats.lenTrophies)
			{
				xLocalPlayer.xJournalInfo.henAwardedTrophies.Add(enTrophy);
			}

			xHUD.lenNPCPresentationsPending.Clear();
			xGameSessionData.xRogueLikeSession.dxdPetsInTown.Clear();
			// The pets-in-town table is rebuilt with the local player as its only key. A client
			// keeps every saved pet type but with count 0, while other roles get the saved counts.
			xGameSessionData.xRogueLikeSession.dxdPetsInTown.Add(xLocalPlayer, new Dictionary<NPCCodex.NPCTypes, ushort>());
			foreach(KeyValuePair<NPCCodex.NPCTypes, ushort> tbtPet in xGlobalData.xLocalRoguelikeData.deniPetsInTown)
			{
				xGameSessionData.xRogueLikeSession.dxdPetsInTown[xLocalPlayer][tbtPet.Key] = 
					(ushort)(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client ? 0 : tbtPet.Value);
			}

			#region ArcadeStuff
			xGameSessionData.xRogueLikeSession.xSavedQuest = null;
			xGameSessionData.xRogueLikeSession.dibyPetAmountLevel.Clear();
			// The pet size level table is rebuilt the same way, keyed by the local connection
			// identifier.
			xGameSessionData.xRogueLikeSession.dibyPetAmountLevel.Add(xLocalPlayer.iConnectionIdentifier, CAS.LocalRogueLikeData.byPetSizeLevel);
			//Eggs left to hatch
			CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Clear();
			// At most the first three saved eggs are copied, in saved order.
			for(int i = 0; i < xGlobalData.xLocalRoguelikeData.lxPersonallyHatchingEggs.Count && i < 3; ++i)
			{
				CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Add(xGlobalData.xLocalRoguelikeData.lxPersonallyHatchingEggs[i]);
				// On every outer pass the inner loop reassigns spots to all eggs copied so far,
				// starting again with all three spots vacant, so only the final pass's assignment
				// stays.
				List<byte> lVacantSpots = new List<byte>(){ 0, 1, 2 }; //all spots at the start
				//If several eggs want the same spot, 
				// all but the first will have to shuffle to one of the other slots
				for(int j = 0; j < CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Count; ++j)
				{
					byte byGoingTo = CAS.RogueLikeSession.lxCurrentlyHatchingEggs[j].byPreferredSpot;
					// An egg keeps its preferred spot unless an earlier egg took it, in which case
					// it gets the lowest vacant spot. Example: preferences 1, 1, 0 give spots 1,
					// 0, 2.
					if(!lVacantSpots.Contains(byGoingTo))
					{
						byGoingTo = lVacantSpots[0];
					}
					CAS.RogueLikeSession.lxCurrentlyHatchingEggs[j].byCurrentSpot = byGoingTo;
					lVacantSpots.Remove(byGoingTo);

					// The loop stops once all three spots are used; with at most three eggs this
					// only ends the last iteration.
					if(lVacantSpots.Count == 0)
					{
						break;
					}
				}
			}
			//Aquarium
			xGameSessionData.xRogueLikeSession.dxhenFishesInAquarium.Clear();
			// The aquarium table is rebuilt with the local player as its only key and filled from
			// the fish caught while the aquarium was built.
			xGameSessionData.xRogueLikeSession.dxhenFishesInAquarium.Add(xLocalPlayer, new HashSet<ItemCodex.ItemTypes>());
			foreach(ItemCodex.ItemTypes enFish in xGlobalData.xLocalRoguelikeData.henFishesCaughtWithAquariumBuilt)
			{
				xGameSessionData.xRogueLikeSession.dxhenFishesInAquarium[xLocalPlayer].Add(enFish);
			}
            // The red slime flag is added when that pet is owned; nothing here removes it when the
            // pet is not owned.
            if (CAS.LocalRogueLikeData.deniPetsOwned.ContainsKey(NPCCodex.NPCTypes.Pet_Arcadia_RedSlime))
            {
                CAS.LocalRogueLikeData.henActiveFlags.Add(FlagCodex.FlagID.Arcadia_RedSlimeGivingMoneyForEggs);
            }
            #endregion
        }

		/// <summary>
		/// Sets all consumable taming items to have an amount of 0 in the player inventory
		/// </summary>
		public void _RogueLike_ResetTamingItems()
		{
			// Every type in lenAllTamingItems is set to 0, whether or not the player holds any.
			foreach(ItemCodex.ItemTypes enType in xShopMenu.xArcadiaPetLureBuyAndSwitchMenu.lenAllTamingItems)
			{
				xLocalPlayer.xInventory.SetItemAmount(enType, 0);
			}
		}

		/// <summary>
		/// Returns true if the player's inventory contains any taming items
		/// </summary>
		public bool _RogueLike_HasTamingItem()
		{
			foreach(Inventory.DisplayItem xItem in xLocalPlayer.xInventory.denxInventory.Values)
			{
				// Only items in the PetLure category with a positive amount count, so entries at
				// amount 0 are ignored.
				if(xItem.iAmount > 0 && xItem.xItemDescription.lenCategory.Contains(ItemCodex.ItemCategories.PetLure))
				{
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// <para>Moves all furniture items in the local player inventory into a dictionary of owned furniture, and sets a flag (bFurnitureInBox) to true to indicate this.</para>
        /// </summary>
        public void _RogueLike_PutFurnitureInBox()
		{
			// Does nothing outside roguelike mode, or once bFurnitureInBox is set. Setting the
			// flag first means items are boxed only once until something else clears it.
			if(CAS.GameMode != StateMaster.GameModes.RogueLike)
			{return;}
			if(!xGlobalData.xLocalRoguelikeData.bFurnitureInBox)
			{
				xGlobalData.xLocalRoguelikeData.bFurnitureInBox = true;
				List<ItemCodex.ItemTypes> lIns = new List<ItemCodex.ItemTypes>();
				ItemDescription xDesc;
				foreach(KeyValuePair<ItemCodex.ItemTypes, Inventory.DisplayItem> tPair in xLocalPlayer.xInventory.denxInventory)
				{
					xDesc = ItemCodex.GetItemDescription(tPair.Key);
					// Items in the Furniture or KeepInRoguelike category are recorded with their
					// current amounts. Pet lures among them are recorded too, but they are left in
					// the inventory.
					if(xDesc.lenCategory.Contains(ItemCodex.ItemCategories.Furniture) || xDesc.lenCategory.Contains(ItemCodex.ItemCategories.KeepInRoguelike))
					{
						xGlobalData.xLocalRoguelikeData.deniOwnedFurniture.Add(tPair.Key, tPair.Value.iAmount);
						if(!xDesc.lenCategory.Contains(ItemCodex.ItemCategories.PetLure))
						{
							lIns.Add(tPair.Key);
						}
					}
				}
				// Amounts are zeroed only after the foreach has ended, so any change SetItemAmount
				// makes to denxInventory cannot disturb that enumeration.
				for(int i = 0; i < lIns.Count; ++i)
				{
					xLocalPlayer.xInventory.SetItemAmount(lIns[i], 0);
				}
			}
		}

        /// <summary>
        /// Shows a popup for a newly arrived NPC in town.
        /// Pets that hatch from eggs get the egg hatching popup instead
        /// </summary>
        public void _RogueLike_ShowNewNPCNotice(NPCCodex.NPCTypes enNPCType)
        {
            // The eight listed pet types share the egg-hatching popup; every other NPC type,
            // including any unlisted pet, gets the new-NPC popup.
            switch (enNPCType)
            {
                case NPCCodex.NPCTypes.Pet_Chicken:
                case NPCCodex.NPCTypes.Pet_Arcadia_MiniChicken:
                case NPCCodex.NPCTypes.Pet_Arcadia_FluffyFeathers:
                case NPCCodex.NPCTypes.Pet_Arcadia_HealthLood:
                case NPCCodex.NPCTypes.Pet_Arcadia_GoldenLood:
                case NPCCodex.NPCTypes.Pet_Arcadia_TalentLood:
				case NPCCodex.NPCTypes.Pet_Arcadia_TreasureLood:
                case NPCCodex.NPCTypes.Pet_Arcadia_PinLood:
                    _EntityMaster_AddWatcher(new Watchers.EggHatchingInArcadiaPopupWatcher(enNPCType), true);
                    break;

                default:
                    _EntityMaster_AddWatcher(new Watchers.NewNPCInArcadiaPopupWatcher(enNPCType), true);
                    break;
            }
        }
    }
}
