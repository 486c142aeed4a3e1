/*
 * Runs a per-player archery challenge room. Targets are registered through AddTarget, each shot
 * spends an arrow through RemoveArrow, and the host's Update decides the outcome. When every
 * tracked target is flagged for destruction the challenge succeeds, and when the arrows run out a
 * 20-tick countdown ends it as a failure. The GlockenSpielSays methods act directly for the local
 * owner, or send instruction 0 or 1 so the owner's machine runs Victory or Defeat. Once every
 * player view is in lxPlayersDone, the host opens the blockades, disables the cage colliders and
 * sends instruction 2.
 */
using System.Collections.Generic;
using SoG;

namespace Bagmen {

    public class RogueLikeArcheryChallenge : OpenGatesAtRoomClear {
        /// <summary>
        /// Player views whose challenge has finished, won or lost. Update opens the room only once
        /// every entry of dixPlayers is in this list.
        /// </summary>
        public List<SoG.PlayerView> lxPlayersDone = new List<SoG.PlayerView>();
        public int iCounter;
        public int iState = -1;
        public List<Collider> lcolCageColliders = new List<Collider>();
        public Microsoft.Xna.Framework.Vector2 v2SpawnItemAt = new Microsoft.Xna.Framework.Vector2(324, 157);
        public int iArrowsLeft = 1;
        public List<DE_BowgameTarget_Arbitrary> lxTargets = new List<DE_BowgameTarget_Arbitrary>();
        /// <summary>
        /// Set the first time Victory or Defeat acts, so the reward, stats and fail watcher are
        /// applied at most once.
        /// </summary>
        private bool bHasSeenVictoryOrDefeat;
        public SoG.PlayerView xOwnerView;
        /// <summary>
        /// Victory and Defeat only act when this is true. Otherwise the result is sent as a network
        /// instruction.
        /// </summary>
        public bool bIsForLocalPlayer { get { return xOwnerView == SoG.CAS.LocalPlayer; } }
        /// <summary>
        /// Ticks left before a forced failure; 0 means no countdown is running. RemoveArrow starts
        /// it at 20 when the last arrow is spent.
        /// </summary>
        public int iForceEndGameIn;

        /// <summary>
        /// Each cage collider takes the layer bits of the player's current collision layer and is
        /// registered as a flat static outline. It is stored so it can be switched off when the
        /// room opens.
        /// </summary>
        public void RegisterCageCollider(Collider col, SoG.PlayerView xView) {
            col.ibitLayers = xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            col.bIsFlatCollider = true;
            SoG.Program.game.xCollisionMaster.RegisterStaticCollider_Outline(col);

            this.lcolCageColliders.Add(col);
        }
        #region Archery
        public void Victory(SoG.GameSessionData.ArcadeGrade enGrade) {
            if (!this.bIsForLocalPlayer || this.bOpened || this.bHasSeenVictoryOrDefeat)
                return;
            this.bHasSeenVictoryOrDefeat = true;
            // The incoming grade is replaced, so every clear is recorded and scored as grade S.
            enGrade = SoG.GameSessionData.ArcadeGrade.S;

            SoG.RogueLikeMode.Room rogueLikeRoomBlueprint = SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom;

            SoG.Program.game.xGlobalData.xLocalRoguelikeData.xStats.iChallengesCleared++;

            SoG.ItemCodex.ItemTypes enType;
            // When Next(10) returns 0, which is one draw in ten, the reward is a roguelike essence
            // key item instead of a random treasure.
            if (SoG.RogueLikeMode.randNonSynched.Next(10) == 0)
                enType = SoG.ItemCodex.ItemTypes._KeyItem_RoguelikeEssence;
            else
                enType = SoG.Program.game.xGameSessionData.xRogueLikeSession.GetRandomNiceTreasure();

            SoG.Program.game._EntityMaster_AddItem(enType, this.v2SpawnItemAt, 0f, 1, new Microsoft.Xna.Framework.Vector2(0.2f, 0.8f) * 3);

            this.iTimeSinceClear = 1;

            SoG.Game1 game = SoG.Program.game;
            game._RogueLike_OnChallengeClear();

            int iRank = 1 + (int)enGrade;
            game.xLocalPlayer.xGUIStuff.iRoomClearCounter = 1;
            // The expression 1 + (floor - 1) is the floor itself, so the score is floor * 125 *
            // iRank; on floor 3 that is 375 * iRank.
            SoG.Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = (1 + (game.xGameSessionData.xRogueLikeSession.iCurrentFloor - 1)) * 125 * iRank;
            game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enRoomGrade = enGrade;

            game.xLocalPlayer.xGUIStuff.xRoomCleared = game.xGameSessionData.xRogueLikeSession.xCurrentRoom;
        }

        public void Defeat() {
            if (!this.bIsForLocalPlayer || this.bHasSeenVictoryOrDefeat)
                return;
            this.bHasSeenVictoryOrDefeat = true;

            SoG.Program.game._EntityMaster_AddWatcher(new Watchers.RogueLikeChallengeFailWatcher(), true);
            this.bFailed = true;
        }

        /// <summary>
        /// Instruction 0 runs Victory and falls through the remaining checks, 1 runs Defeat, 2
        /// opens the room and disables the cages, and 3 sets iState from afParams[0] and restarts
        /// the counter. Instruction 3 needs at least one parameter.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams) {
            if (byInstructionID == 0)
                this.Victory(SoG.GameSessionData.ArcadeGrade.S);
            if (byInstructionID == 1) {
                this.Defeat();
                return;
            }
            if (byInstructionID == 2) {
                this.OpenBlockades();
                foreach (Collider col in this.lcolCageColliders)
                    col.bIsActive = false;
                return;
            }
            if (byInstructionID == 3) {
                this.iState = (int)afParams[0];
                this.iCounter = 0;
            }
        }

        public void HideArcheryStuff() {
        }

        public override void OnAdd() {
        }

        public void AddTarget(DE_BowgameTarget_Arbitrary x)
        {
            lxTargets.Add(x);
        }

        /// <summary>
        /// Does nothing once the arrows are at zero, so extra calls never restart the countdown.
        /// With the default of one arrow, the first call starts the 20-tick countdown.
        /// </summary>
        public void RemoveArrow()
        {
            if (iArrowsLeft <= 0)
                return;

            iArrowsLeft--;
            if (iArrowsLeft <= 0)
            {
                iForceEndGameIn = 20;
            }
        }

        /// <summary>
        /// Every remaining target is flagged for destruction with a green explosion. The owner is
        /// marked done even when the result was only sent over the network.
        /// </summary>
        public void GlockenSpielSaysFail()
        {
            if(this.bHasSeenVictoryOrDefeat)
                return;
            if (this.bIsForLocalPlayer)
                this.Defeat();
            else
                this.SendNetworkInstruction(1);

            foreach (var x in lxTargets)
            {
                x.bToBeDestroyed = true;
                SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(x.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects.ExplosionGreen, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
            }

            this.lxPlayersDone.Add(this.xOwnerView);
        }

        public void GlockenSpielSaysSuccess()
        {
            // The lxPlayersDone check keeps the success path from repeating, because Update calls
            // this on every tick while the target list is empty.
            if (this.bHasSeenVictoryOrDefeat || this.lxPlayersDone.Contains(this.xOwnerView))
                return;
            if (this.bIsForLocalPlayer)
                this.Victory(SoG.GameSessionData.ArcadeGrade.S);
            else
                this.SendNetworkInstruction(0);

            this.lxPlayersDone.Add(this.xOwnerView);
        }
        #endregion

        public override void Update()
        {
            // Nothing advances during cutscenes, including the fail countdown and the room timer.
            if (SoG.Program.game.xCutsceneMaster.bInCutscene)
                return;

            base.Update();
            if (this.bOpened)
                return;
            SoG.Game1 game = SoG.Program.game;
            game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iActiveTimeInRoom++;
            
            // Clients stop here, so only the host evaluates targets and arrows and decides when
            // the room opens.
            if (SoG.Program.game.xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                return;
            bool bForceOpen = true;
            foreach (SoG.PlayerView xView in SoG.Program.game.dixPlayers.Values)
                if (!this.lxPlayersDone.Contains(xView))
                    bForceOpen = false;
            if (bForceOpen)
            {
                this.OpenBlockades();
                foreach (Collider cols in this.lcolCageColliders)
                    cols.bIsActive = false;
                this.SendNetworkInstruction(2);
            }
            else
            {
                // Decrementing i after RemoveAt stops the loop from skipping the element that
                // moves into the freed slot.
                for (int i = 0; i < lxTargets.Count; i++)
                {
                    if(lxTargets[i].iToDestroy > 0)
                    {
                        lxTargets.RemoveAt(i--);
                    }
                }
                // Success is checked before the countdown. For a local owner it sets
                // bHasSeenVictoryOrDefeat, so a countdown that expires on the same tick has no
                // effect.
                if (lxTargets.Count == 0)
                {
                    GlockenSpielSaysSuccess();
                }

                if (iForceEndGameIn > 0)
                {
                    // Because of the pre-decrement, a countdown started at 20 fails the challenge
                    // on the 20th tick after the last arrow.
                    if (--iForceEndGameIn == 0)
                    {
                        GlockenSpielSaysFail();
                    }
                }
            }
        }
    }
}
