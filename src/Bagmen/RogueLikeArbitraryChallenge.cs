/*
 * Runs a room challenge in roguelike mode that ends once every player has finished it. Each
 * player's outcome comes in through RegisterSuccess or RegisterFail. These apply Victory or Defeat
 * locally and add the player to lxPlayersDone, either directly on the host or through network
 * instruction 4 from a client. Each Update, the non-client side checks whether every entry in
 * dixPlayers is in lxPlayersDone. When all are, it opens the blockades, turns off the cage
 * colliders and sends instruction 2 so clients open theirs too.
 */
using System;
using System.Collections.Generic;

namespace Bagmen
{
	public class RogueLikeArbitraryChallenge : OpenGatesAtRoomClear
	{
		public List<SoG.PlayerView> lxPlayersDone = new List<SoG.PlayerView>();

		/// <summary>
		/// Set together with iCounter through instruction 3, which takes the new value from
		/// afParams[0] and resets iCounter to zero.
		/// </summary>
		public int iState = -1;

		public int iCounter;

		public List<SoG.Collider> lcolCageColliders = new List<SoG.Collider>();

		/// <summary>
		/// Fallback reward position, used when the Evergrind_Smugface NPC isn't found; otherwise
		/// Victory overwrites it with that NPC's position.
		/// </summary>
		public Microsoft.Xna.Framework.Vector2 v2SpawnItemAt = new Microsoft.Xna.Framework.Vector2(324f, 157f);

        /// <summary>
        /// One-shot guard so that only the first Victory or Defeat on this instance takes effect.
        /// </summary>
        public bool bHasSeenVictoryOrDefeat;

        public void Victory(SoG.GameSessionData.ArcadeGrade enGrade)
        {
            if (bOpened || bHasSeenVictoryOrDefeat)
            {
                return;
            }
            bHasSeenVictoryOrDefeat = true;
            // The passed grade is ignored, so every victory is graded S.
            enGrade = SoG.GameSessionData.ArcadeGrade.S;
            SoG.Program.game.xGlobalData.xLocalRoguelikeData.xStats.iChallengesCleared++;
            // Because && binds tighter than ||, a reward drops when pins are not unlocked, or when
            // Restocker is not active and floor plus run seed is odd.
            if (!SoG.CAS.WorldRogueLikeData.henActiveFlags.Contains(SoG.FlagCodex.FlagID._Roguelike_PinsUnlocked) || !SoG.CAS.LocalPlayer.xViewStats.lenActivatedPerks.Contains(SoG.RogueLikeMode.Perks.Restocker) && (SoG.CAS.RogueLikeSession.iCurrentFloor + SoG.CAS.RogueLikeSession.iRunSeed) % 2 != 0)
            {
                // One roll in ten gives an essence key item; otherwise a random treasure from the
                // session.
                SoG.ItemCodex.ItemTypes enP = SoG.RogueLikeMode.randNonSynched.Next(10) == 0 ? SoG.ItemCodex.ItemTypes._KeyItem_RoguelikeEssence : SoG.Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();
                SoG.NPC npc = SoG.CAS.GetNamedEntity(SoG.NPCCodex.NPCTypes.Evergrind_Smugface) as SoG.NPC;
                if (npc != null)
                {
                    v2SpawnItemAt = npc.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(0f, 5f);
                }
                SoG.Program.game._EntityMaster_AddItem(enP, v2SpawnItemAt, 0f, 1, new Microsoft.Xna.Framework.Vector2(0.2f, 0.8f) * 3f);
            }
            iTimeSinceClear = 1;
            SoG.Game1 xGame = SoG.Program.game;
            xGame._RogueLike_OnChallengeClear();
            // (1 + (floor - 1)) reduces to the floor number, so on floor 3 the reserved score is 3
            // * 125 * num = 375 * num.
            int num = 1 + (byte)enGrade;
            xGame.xLocalPlayer.xGUIStuff.iRoomClearCounter = 1;
            SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = (1 + (xGame.xGameSessionData.xRogueLikeSession.iCurrentFloor - 1)) * 125 * num;
            xGame.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomGrade = enGrade;
            xGame.xLocalPlayer.xGUIStuff.xRoomCleared = xGame.xGameSessionData.xRogueLikeSession.xCurrentRoom;
        }

		public void Defeat()
		{
            if (bHasSeenVictoryOrDefeat)
            {
                return;
            }
            bHasSeenVictoryOrDefeat = true;
            SoG.Program.game._EntityMaster_AddWatcher(new Watchers.RogueLikeChallengeFailWatcher(), true);
			bFailed = true;
		}

		/// <summary>
		/// The IDs match those passed to SendNetworkInstruction in this class: 0 victory, 1 defeat,
		/// 2 open, 3 set state, 4 player done.
		/// </summary>
		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				Victory(SoG.GameSessionData.ArcadeGrade.S);
			}
			if (byInstructionID == 1)
			{
				Defeat();
			}
			if (byInstructionID == 2)
			{
				OpenBlockades();
			}
			if (byInstructionID == 3)
			{
				iState = (int)afParams[0];
				iCounter = 0;
			}
			if (byInstructionID == 4)
			{
                // afParams[0] carries the player's server-side number, which RegisterFail and
                // RegisterSuccess send from a client.
                lxPlayersDone.Add(SoG.Program.game._Player_GetPlayerViewByNumber((byte)afParams[0],true));
			}   
		}

		public override void OnAdd()
		{
		}

        public void RegisterFail()
        {
            if (bHasSeenVictoryOrDefeat)
            {
                return;
            }
            Defeat();
            // A client can't update the host's list, so it reports its own player number through
            // instruction 4.
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                SendNetworkInstruction(4, SoG.CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
            }
            else
            {
                lxPlayersDone.Add(SoG.CAS.LocalPlayer);
            }
        }

        public void RegisterSuccess()
        {
            if (bHasSeenVictoryOrDefeat)
            {
                return;
            }
            Victory(SoG.GameSessionData.ArcadeGrade.S);
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                SendNetworkInstruction(4, SoG.CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
            }
            else
            {
                lxPlayersDone.Add(SoG.CAS.LocalPlayer);
            }
        }

        public override void Update()
        {
            // During cutscenes nothing advances, including the base update and the room timer.
            if (SoG.Program.game.xCutsceneMaster.bInCutscene)
            {
                return;
            }
            base.Update();
            // Once the gates are open, the completion check and the time count stop.
            if (bOpened)
                return;
            var g = SoG.Program.game;
            g.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom++;
            if (SoG.Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                // If any player is missing from lxPlayersDone, the gates stay closed.
                bool bFinished = true;
                foreach (SoG.PlayerView item in SoG.Program.game.dixPlayers.Values)
                {
                    if (!lxPlayersDone.Contains(item))
                        bFinished = false;
                }
                if (bFinished)
                {
                    OpenBlockades();
                    foreach(SoG.Collider item in lcolCageColliders)
                        item.bIsActive = false;
                    SendNetworkInstruction(2);
                }
            }
        }
    }
}
