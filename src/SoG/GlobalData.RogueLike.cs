using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class GlobalData
    {
        public partial class MainMenu
        {
            public partial class CharacterDisplay
            {
                /// <summary>A display showing how the hero of a replay looked at the end of the run.</summary>
                public CharacterDisplay(Replay xReplay)
                    : this('B', xReplay.xArcadeRunData.enEndOfRecord_VisibleHat, xReplay.xArcadeRunData.enEndOfRecord_VisibleFacegear, xReplay.xArcadeRunData.enHair)
                {
                    if (xReplay.xArcadeRunData.xClothingSet != null)
                        xClothingSet = xReplay.xArcadeRunData.xClothingSet;
                    RefreshShaderValues();
                }
            }
        }

        public partial class RogueLikePersistentData
        {
            public partial class HighScoreEntry
            {
                /// <summary>Text gradients of the top three places; the rest use the last one.</summary>
                static readonly string[] asPlacementGradients = { "Fonts/gradients/goldie_bold8", "Fonts/gradients/superlightbrownie_bold8", "Fonts/gradients/lightbrownie_bold8", "Fonts/gradients/brownie_bold8" };

                /// <summary>The entry of the run a replay recorded, with that run's hero as its portrait.</summary>
                public HighScoreEntry(Replay xReplay)
                    : this(xReplay.sCharacterName, xReplay.xArcadeRunData.iEndOfRecord_Score, xReplay.xArcadeRunData.byEndOfRecord_Floor)
                {
                    enMainSpell = xReplay.xArcadeRunData.enEndOfRecord_MainSpell;
                    enSecondarySpell = xReplay.xArcadeRunData.enEndOfRecord_SecondarySpell;
                    iSteamUGC = xReplay.iSteamUGCHandle;
                    xDisplay = new MainMenu.CharacterDisplay(xReplay);
                }

                /// <summary>
                /// An entry of a downloaded leaderboard. The first detail int is the floor reached.
                /// </summary>
                public static HighScoreEntry ReadFromSteamLeaderboard(SteamworksMan.CSteamData.ExtendedSteamLeaderboardEntry xEntry)
                {
                    HighScoreEntry xNew = new HighScoreEntry(xEntry.sPersonaName, xEntry.iScore, xEntry.aiDetails[0]);
                    xNew.iPlacement = xEntry.iRank;
                    xNew.byFriendOrLocal = xEntry.byFriendOrLocal;
                    xNew.iSteamUGC = xEntry.xUGCHandle.m_UGCHandle;
                    return xNew;
                }

                /// <summary>The portrait of the entry; entries keep no appearance, so it shows the default hero.</summary>
                public void CreateDisplay()
                {
                    xDisplay = MainMenu.CharacterDisplay.CreateEmpty();
                    xDisplay.RefreshShaderValues();
                }

                /// <summary>Makes the name, score and floor texts, coloured by the entry's place (0 is first).</summary>
                public void StylizeTexts(int iPlace)
                {
                    Texture2D txGradient = Program.game.Content.Load<Texture2D>(asPlacementGradients[Math.Min(Math.Max(iPlace, 0), asPlacementGradients.Length - 1)]);
                    Color colLine = new Color(40, 22, 8);
                    txName = new StaticTextAsTexture(FontManager.FontType.Bold8Spacing1, txGradient, sCharacterName, StaticTextAsTexture.TextType.Outlined, colLine, 1f);
                    txScore = new StaticTextAsTexture(FontManager.FontType.Bold8Spacing1, txGradient, iScore.ToString(), StaticTextAsTexture.TextType.Outlined, colLine, 1f);
                    txFloor = new StaticTextAsTexture(FontManager.FontType.Bold8Spacing1, txGradient, iFloorProgress.ToString(), StaticTextAsTexture.TextType.Outlined, colLine, 1f);
                }
            }

            /// <summary>The first total-score reward not yet acquired, or the last one once all are.</summary>
            public RogueLikeMode.TotalScoreReward GetNextTotalScoreReward()
            {
                foreach (RogueLikeMode.TotalScoreReward xReward in RogueLikeMode.lxPossibleRewards)
                    if (!lenAquiredScoreRewards.Contains(xReward.enReward))
                        return xReward;
                return RogueLikeMode.lxPossibleRewards[RogueLikeMode.lxPossibleRewards.Count - 1];
            }

            /// <summary>Accumulated score still missing for the next reward; int.MaxValue when every reward is acquired.</summary>
            public int GetScoreToNextReward()
            {
                foreach (RogueLikeMode.TotalScoreReward xReward in RogueLikeMode.lxPossibleRewards)
                    if (!lenAquiredScoreRewards.Contains(xReward.enReward))
                        return (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, (long)xReward.iScoreToReach - (long)iAccumulatedScore));
                return int.MaxValue;
            }

            /// <summary>byPreferredSpot if no hatching egg sits there, else the lowest of the three spots that is free.</summary>
            public byte GetFreeEggSpot(byte byPreferredSpot)
            {
                Func<byte, bool> bTaken = bySpot => CAS.RogueLikeSession.lxCurrentlyHatchingEggs.Exists(xEgg => xEgg.byCurrentSpot == bySpot);
                if (!bTaken(byPreferredSpot))
                    return byPreferredSpot;
                for (byte by = 0; by < 3; by++)
                    if (!bTaken(by))
                        return by;
                return byPreferredSpot;
            }

            /// <summary>True if one of the recently levelled skills or talents can be raised again with the points the player has.</summary>
            public bool CanQuickLevel(PlayerView xView)
            {
                foreach (SpellCodex.SpellTypes enSpell in lenRecentSkills)
                    if (_CanLevel(xView, enSpell))
                        return true;
                foreach (SpellCodex.SpellTypes enSpell in lenRecentTalents)
                    if (_CanLevel(xView, enSpell))
                        return true;
                return false;
            }

            static bool _CanLevel(PlayerView xView, SpellCodex.SpellTypes enSpell)
            {
                SpellDescription xDesc = SpellCodex.GetSpellDescription(enSpell);
                return !xDesc.IsMaxed(xView) && xView.xViewStats.CanLevelSkill(xDesc);
            }

            /// <summary>Moves the local player's maxed recent skills and talents out of the quick level lists.</summary>
            public void PurgeQuickLevel()
            {
                foreach (SpellCodex.SpellTypes enSpell in lenRecentSkills.FindAll(en => SpellCodex.GetSpellDescription(en).IsMaxed(CAS.LocalPlayer)))
                {
                    lenRecentSkills.Remove(enSpell);
                    lenRecentMaxedSkills.Add(enSpell);
                }
                foreach (SpellCodex.SpellTypes enSpell in lenRecentTalents.FindAll(en => SpellCodex.GetSpellDescription(en).IsMaxed(CAS.LocalPlayer)))
                {
                    lenRecentTalents.Remove(enSpell);
                    lenRecentMaxedTalents.Add(enSpell);
                }
            }

            /// <summary>True when the owned pets fill the pet house (allowed pets per level times its level).</summary>
            public bool IsOwnedPetsAtMaximum
            {
                get
                {
                    int iOwned = 0;
                    foreach (ushort iAmount in deniPetsOwned.Values)
                        iOwned += iAmount;
                    return iOwned >= byPetSizeLevel * SpellVariable.GetInt(SpellVariable.Handle.Misc_ArcadiaPetMaxIncrease_AllowedPetsPerLevel);
                }
            }
        }
    }
}
