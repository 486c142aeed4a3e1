using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using Behaviours;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Pet Methods
        /// <summary>
        /// Spawns the player's active pet beside the player, replacing the pet that followed before.
        /// </summary>
        public void _Pet_InstantiatePlayerPet(PlayerView xView)
        {
            NPC xOld = _Pet_FindPetInstanceOfOwner(xView);
            if (xOld != null)
            {
                _EntityMaster_DestroyNPC(xOld.iID, false, false);
            }
            if (xView.xEquipment.xActivePet == null)
            {
                return;
            }
            NPC xPet = _EntityMaster_AddNPC(xView.xEquipment.xActivePet.enNPCType, xView.xEntity.xTransform.v2Pos);
            PetAI xAI = xPet.xBehaviour as PetAI;
            xAI.xPlayerOwner = xView.xEntity;
            xAI.BringPet();
            xPet.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Ghost);
            xAI.HardRelocate();
            if (xView.xEquipment.bHidePet)
            {
                xAI.TurnInvisible(true);
            }
        }

        public void _EntityMaster_DestroyNPC(ushort iNPCID, bool bWithEffect)
        {
            _EntityMaster_DestroyNPC(iNPCID, bWithEffect, true);
        }

        public void _Pet_AddPetBonuses(PetInfo xInfo)
        {
            _Pet_ApplyPetBonuses(xInfo, 1);
        }

        public void _Pet_RemovePetBonuses(PetInfo xInfo)
        {
            _Pet_ApplyPetBonuses(xInfo, -1);
        }

        /// <summary>
        /// HP and damage bonuses are percentages of the owner's values; SP, crit and speed are flat.
        /// </summary>
        private void _Pet_ApplyPetBonuses(PetInfo xInfo, int iSign)
        {
            if (xInfo == null || xInfo.xOwnerView == null)
            {
                return;
            }
            BaseStats xStats = xInfo.xOwnerView.xEntity.xBaseStats;
            xStats.fMaxHPMultiplier += iSign * xInfo.deniStatBonuses[PetInfo.PetBonus.HP] / 100f;
            xStats.iMaxEP += iSign * xInfo.deniStatBonuses[PetInfo.PetBonus.SP];
            xStats._ichkBaseMaxEP += iSign * xInfo.deniStatBonuses[PetInfo.PetBonus.SP] * 2;
            xStats.CalculateEffectChange(EquipmentInfo.StatEnum.ATKMultiplier, iSign * xInfo.deniStatBonuses[PetInfo.PetBonus.Damage] / 100f, false);
            xStats.CalculateEffectChange(EquipmentInfo.StatEnum.MATKMultiplier, iSign * xInfo.deniStatBonuses[PetInfo.PetBonus.Damage] / 100f, false);
            xStats.CalculateEffectChange(EquipmentInfo.StatEnum.Crit, iSign * xInfo.deniStatBonuses[PetInfo.PetBonus.Crit], false);
            xStats.CalculateEffectChange(EquipmentInfo.StatEnum.ASPD, iSign * xInfo.deniStatBonuses[PetInfo.PetBonus.Speed], false);
            xStats.CalculateEffectChange(EquipmentInfo.StatEnum.CSPD, iSign * xInfo.deniStatBonuses[PetInfo.PetBonus.Speed], false);
        }

        /// <summary>
        /// Adds the food's points to the stat's progress; every (level + 1) * 10 points raise that
        /// stat, and the pet, one level.
        /// </summary>
        public void _Pet_Feed(PetCodex.FoodInfo xFood, PetInfo xPet)
        {
            bool bEquipped = xPet.xOwnerView != null && xPet.xOwnerView.xEquipment.xActivePet == xPet;
            if (bEquipped)
            {
                _Pet_RemovePetBonuses(xPet);
            }
            int iProgress = xPet.deniStatLevelProgress[xFood.enBonusType] + xFood.iBonusValue;
            int iLevel = xPet.deniStatLevels[xFood.enBonusType];
            while (iProgress >= (iLevel + 1) * 10)
            {
                iProgress -= (iLevel + 1) * 10;
                iLevel++;
                xPet.iLevel++;
            }
            xPet.deniStatLevelProgress[xFood.enBonusType] = (ushort)iProgress;
            xPet.deniStatLevels[xFood.enBonusType] = (ushort)iLevel;
            xPet.CalculateBonusValues();
            if (bEquipped)
            {
                _Pet_AddPetBonuses(xPet);
            }
        }

        /// <summary>
        /// Records the chosen skin on the owner's pet data for the pet's type.
        /// </summary>
        public void _Pet_ReSkin(NPC xPet, byte bySkin)
        {
            if (xPet == null)
            {
                return;
            }
            PlayerView xOwner = (xPet.xBehaviour as PetAI).xPlayerOwner.Owner;
            PetInfo xInfo;
            if (xOwner.xEquipment.xActivePet != null && xOwner.xEquipment.xActivePet.enNPCType == xPet.enType)
            {
                xOwner.xEquipment.xActivePet.bySkin = bySkin;
            }
            if (xOwner.xJournalInfo.denxOwnedPets.TryGetValue(xPet.enType, out xInfo))
            {
                xInfo.bySkin = bySkin;
            }
        }

        /// <summary>
        /// A client switched its pet locally: the new active pet replaces the old follower.
        /// </summary>
        public void _Pet_SwitchClientPet(PlayerView xView)
        {
            _Pet_InstantiatePlayerPet(xView);
        }

        public void _Pet_SwitchMainCharacterPet_FromMenu(NPCCodex.NPCTypes enPetType)
        {
            PlayerView xView = xGameSessionData.xMainCharacter;
            _Player_EquipPet(xView, xView.xJournalInfo.denxOwnedPets[enPetType], true);
            _Pet_InstantiatePlayerPet(xView);
        }

        /// <summary>
        /// The chosen farm pet starts following the main character; the one that followed stays on
        /// the farm.
        /// </summary>
        public void _Pet_SwitchMainCharacterPet_FromFarm(NPC xFarmPet)
        {
            PlayerView xView = xGameSessionData.xMainCharacter;
            NPC xOld = _Pet_FindPetInstanceOfOwner(xView);
            if (xOld != null)
            {
                (xOld.xBehaviour as PetAI).LeavePet();
            }
            _Player_EquipPet(xView, xView.xJournalInfo.denxOwnedPets[xFarmPet.enType], true);
            (xFarmPet.xBehaviour as PetAI).BringPet();
        }

        public void _Pet_UnEquipMainCharacterPet_OnFarm()
        {
            PlayerView xView = xGameSessionData.xMainCharacter;
            NPC xOld = _Pet_FindPetInstanceOfOwner(xView);
            if (xOld != null)
            {
                (xOld.xBehaviour as PetAI).LeavePet();
            }
            _Pet_RemovePetBonuses(xView.xEquipment.xActivePet);
            xView.xEquipment.xActivePet = null;
        }

        /// <summary>
        /// Out of story mode a lure is thrown by the host, which calls the lured enemy.
        /// </summary>
        public void _Pet_TryLureInRoguelike(PlayerView xView, ItemCodex.ItemTypes enItem)
        {
            if (xView == xLocalPlayer && xInGameMenu.bInGameMenu)
            {
                xInGameMenu.Exit();
            }
            if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                _Enemies_CallFromFeedingPlayer(xView, enItem);
            }
        }

        /// <summary>
        /// The closest living enemy near the player that answers to this lure is baited and starts
        /// walking to the player. Returns how long the lure is held up, or 0 when no enemy came.
        /// </summary>
        public int _Enemies_CallFromFeedingPlayer(PlayerView xView, ItemCodex.ItemTypes enItemType)
        {
            Enemy xBaited = null;
            float fClosest = 250f;
            foreach (Enemy xEnemy in xEntityMaster.lxActiveEnemies)
            {
                if (xEnemy.bDefeated || xEnemy.xBehaviour == null || xEnemy.xBehaviour.xCatchMode != null || PetCodex.EnemyTypeToNPC(xEnemy.enType) == NPCCodex.NPCTypes.NULL || PetCodex.EnemyTypeToItem(xEnemy.enType) != enItemType)
                {
                    continue;
                }
                float fDist = Vector2.Distance(xEnemy.xTransform.v2Pos, xView.xEntity.xTransform.v2Pos);
                if (fDist < fClosest)
                {
                    xBaited = xEnemy;
                    fClosest = fDist;
                }
            }
            if (xBaited == null)
            {
                return 0;
            }
            int iTime = 60;
            xView.xEntity.xCatchMode.bCatchAnimationOverride = true;
            xView.xEntity.xCatchMode.TryCatch(xBaited.xBehaviour);
            if (xView == xLocalPlayer)
            {
                _Item_CreateItemGetWatcher(xView, enItemType == ItemCodex.ItemTypes._KeyItem_GiftBand ? ItemCodex.ItemTypes._KeyItem_GiftBand_Display : enItemType, iTime, 1, false);
            }
            return iTime;
        }

        /// <summary>
        /// Ends a won catch. With bTame the enemy leaves play and becomes the player's pet (followed
        /// at once when the player has none); otherwise it is let go as an enemy. The host passes the
        /// outcome on to the clients (message 90).
        /// </summary>
        public void _Enemy_TurnEnemyIntoPet(PlayerView xView, Enemy xEnemy, bool bTame)
        {
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xOut = _Network_CreateMessage();
                xOut.Write((byte)90);
                xOut.Write(xView.iConnectionIdentifier);
                xOut.Write(xEnemy.iID);
                xOut.Write(bTame);
                _Network_SendMessage(xOut, SequenceChannel.Pets_10, NetDeliveryMethod.ReliableOrdered);
            }
            NPCCodex.NPCTypes enPet = PetCodex.EnemyTypeToNPC(xEnemy.enType);
            if (!bTame || enPet == NPCCodex.NPCTypes.NULL)
            {
                return;
            }
            PetInfo xInfo;
            if (!xView.xJournalInfo.denxOwnedPets.TryGetValue(enPet, out xInfo))
            {
                xInfo = new PetInfo(xView);
                xInfo.CreateNew(xEnemy.enType);
                xView.xJournalInfo.denxOwnedPets[enPet] = xInfo;
            }
            if (enPet == NPCCodex.NPCTypes.Pet_Rabby && CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                xGlobalData.WorldRelevantData.henActiveFlags.Add(FlagCodex.FlagID.Tamed_Pet_Rabby);
            }
            // The arcade keeps its pets as a count per kind, saved with the arcade data.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike && xView == xLocalPlayer)
            {
                ushort iOwned;
                xGlobalData.xLocalRoguelikeData.deniPetsOwned.TryGetValue(enPet, out iOwned);
                xGlobalData.xLocalRoguelikeData.deniPetsOwned[enPet] = (ushort)(iOwned + 1);
            }
            // Taken off the active enemies as _EntityMaster_DestroyAllEnemies does: the destroy
            // alone leaves the tamed enemy updated there.
            xEnemy.bToBeDestroyed = true;
            _EntityMaster_DestroyEnemy(xEnemy.iID, true, false);
            xEntityMaster.lxActiveEnemies.Remove(xEnemy);
            if (xView.xEquipment.xActivePet == null)
            {
                _Player_EquipPet(xView, xInfo, false);
                _Pet_InstantiatePlayerPet(xView);
            }
        }
        #endregion
    }
}
