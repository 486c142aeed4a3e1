using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Codex record for one enemy type: names, level, health, size, category, loot and card.
    /// </summary>
    public class EnemyDescription
    {
        public enum Category : byte
        {
            Normal,
            Miniboss,
            Boss
        }

        public EnemyCodex.EnemyTypes enType;
        public string sFullName;
        public string sNameLibraryHandle;
        public string sFlavorText = "";
        public string sFlavorLibraryHandle;
        public string sDetailedDescription = "";
        public string sDetailedDescriptionLibraryHandle;
        public string sCardDescription = "";
        public string sCardDescriptionLibraryHandle;
        public int iLevel;
        public int iMaxHealth;
        public Category enCategory = Category.Normal;
        public Vector2 v2ApproximateSize = new Vector2(16, 16);
        public Vector2 v2ApproximateOffsetToMid = new Vector2(0, -8);
        public List<DropChance> lxLootTable = new List<DropChance>();
        /// <summary>
        /// Kill count needed on average for the card; 0 means the enemy has no card.
        /// </summary>
        public int iCardDropChance;
        public EnemyCodex.EnemyTypes enCardTypeOverride = EnemyCodex.EnemyTypes.Null;
        public bool bNoFadeIn;
        public bool bFilthyRich;
        public bool bDropsSeed;

        public EnemyDescription(EnemyCodex.EnemyTypes p_enType, string p_sFullName, int p_iLevel, int p_iMaxHealth)
        {
            enType = p_enType;
            sFullName = p_sFullName;
            iLevel = p_iLevel;
            iMaxHealth = p_iMaxHealth;
            string sHandle = p_enType.ToString();
            sNameLibraryHandle = sHandle + "_Name";
            sFlavorLibraryHandle = sHandle + "_Flavor";
            sDetailedDescriptionLibraryHandle = sHandle + "_Description";
            sCardDescriptionLibraryHandle = sHandle + "_Card";
        }

        /// <summary>
        /// The card this enemy gives: its own type unless the card is shared with another entry.
        /// </summary>
        public EnemyCodex.EnemyTypes DroppedCard
        {
            get { return enCardTypeOverride == EnemyCodex.EnemyTypes.Null ? enType : enCardTypeOverride; }
        }

        /// <summary>
        /// A random offset from the enemy's position that lies within its approximate body box.
        /// </summary>
        public Vector2 RandomPositionOnSize(Random xRandom)
        {
            return v2ApproximateOffsetToMid + new Vector2((float)(xRandom.NextDouble() - 0.5) * v2ApproximateSize.X, (float)(xRandom.NextDouble() - 0.5) * v2ApproximateSize.Y);
        }
    }
}
