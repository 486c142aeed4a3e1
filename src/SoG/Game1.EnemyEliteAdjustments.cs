/*
 * Three routines on the game class tune enemies for the roguelike arcade mode.
 * _Enemy_ArcadeModeStandardEliteAdjustements makes an enemy elite. It attaches a buff effect
 * through a watcher, forces its loot chances, may upgrade it to a hyper elite using the room's
 * budget, applies badge-based starting damage and adds three levels. _Enemy_UnDoElite reverses
 * part of that: it flags the matching watchers and clears the flag, and in roguelike mode it
 * lowers loot, name and level. _Enemy_MakeArcademodeNormalRoomAdjustments handles per-room setup
 * such as home area, gate bagman links and statue wake-up timing.
 */
#define VIRTUAL_2

#region USINGZ
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SoG.Lighting;
using SoG.Network;

#endregion

namespace SoG
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Returns at once for non-elite enemies, so calling it twice has no further effect.
        /// </summary>
        public void _Enemy_UnDoElite(Enemy xEn)
        {
            if (!xEn.xBehaviour.bIsElite)
            {
                return;
            }
            // Every watcher linking this enemy to an elite buff animation is flagged with
            // bOverrideDestroy, so any duplicate watchers are all flagged.
            foreach (Watchers.Watcher lxElWatcher in this.xEntityMaster.lxWatchers)
            {
                Watchers.EnemyAttachedEffectWatcher k = lxElWatcher as Watchers.EnemyAttachedEffectWatcher;
                if (k != null && k.xEn == xEn && k.xEffect is SortedAnimated && (k.xEffect as SortedAnimated).enEffectType == SortedAnimated.SortedAnimatedEffects.BuffEffectEliteEnemy)
                {
                    k.bOverrideDestroy = true;
                }
            }
            if (xEn.enType == EnemyCodex.EnemyTypes.SeasonKnight_Summer)
            {
                xEn.xBaseStats.SetDefaulKnockbackResistance(0);
            }
            xEn.xBehaviour.bIsElite = false;
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                // Bonus money is computed from the level before the level drops by three, e.g.
                // level 13 gives 26 money, then the level becomes 10.
                xEn.iBonusMoney = xEn.xBaseStats.iLevel * 2;
                foreach (DropChance chance2 in xEn.lxLootTable)
                {
                    // Integer division, e.g. the elite value 50000 becomes 10000.
                    chance2.iChance /= 5;
                }
                xEn.sOverrideName = "";
                xEn.xBaseStats.iLevel -= 3;
            }
            if (xEn.enType == EnemyCodex.EnemyTypes.TimeTemple_Statue)
            {
                // Truncating division, e.g. ATK 30 becomes 20.
                xEn.xBaseStats.iBaseATK = (int)(xEn.xBaseStats.iBaseATK / 1.5f);
                xEn.xBaseStats.fMaxHPMultiplier = 1f;
                // Resetting the multiplier can leave current HP above the new maximum, so it is
                // clamped.
                if (xEn.xBaseStats.iHP > xEn.xBaseStats.iMaxHP)
                {
                    xEn.xBaseStats.iHP = xEn.xBaseStats.iMaxHP;
                }
            }
        }
        public void _Enemy_MakeArcademodeNormalRoomAdjustments(Enemy xThis, RogueLikeMode.Room xRoom, Bagmen.OpenGatesAtEnemyClear xBag)
        {
            EnemyCodex.EnemyTypes enType = xThis.enType;
            // Every enemy's home area is first set to the whole room; some types below replace it.
            xThis.xBehaviour.recHomeRectangle = xRoom.recBounds;
            if (enType == EnemyCodex.EnemyTypes.BeeHive)
            {
                (xThis.xBehaviour as Behaviours.BeeHiveAI).xBagMan = xBag;
            }
            else if (enType == EnemyCodex.EnemyTypes.RiftCrystal)
            {
                (xThis.xBehaviour as Behaviours.RiftCrystalAI).xBagMan = xBag;
                (xThis.xBehaviour as Behaviours.RiftCrystalAI).iCounter = 120;
            }
            else if (enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower)
            {
                // The remainder picks one of five fixed areas: 0–1, 2–3, 4–6, 7–8 and 9–11. A
                // negative seed gives a negative remainder, which falls into the first case. The
                // seed comes from the session's current room, not from xRoom.
                int iMod = this.xGameSessionData.xRogueLikeSession.xCurrentRoom.iRandSeed % 12;
                if (iMod <= 1)
                {
                    xThis.xBehaviour.recHomeRectangle = new Microsoft.Xna.Framework.Rectangle(0x5e, 0x70, 0x1c3, 0xcf);
                }
                else if (iMod <= 3)
                {
                    xThis.xBehaviour.recHomeRectangle = new Microsoft.Xna.Framework.Rectangle(0xb5, 0x6d, 0x10f, 200);
                }
                else if (iMod <= 6)
                {
                    xThis.xBehaviour.recHomeRectangle = new Microsoft.Xna.Framework.Rectangle(90, 0x8f, 0x1d1, 140);
                }
                else if (iMod <= 8)
                {
                    xThis.xBehaviour.recHomeRectangle = new Microsoft.Xna.Framework.Rectangle(0xcc, 0x52, 0xd5, 240);
                }
                else
                {
                    xThis.xBehaviour.recHomeRectangle = new Microsoft.Xna.Framework.Rectangle(160, 0x6f, 0x13e, 0xc1);
                }
            }
            else if (enType == EnemyCodex.EnemyTypes.TimeTemple_Statue)
            {
                // When more than one statue exists, the inactive statue wakes only after a delay;
                // a lone statue wakes at once.
                if (this.GetEnemiesOfType(EnemyCodex.EnemyTypes.TimeTemple_Statue, true).Count > 1)
                {
                    (xThis.xBehaviour as Behaviours.BasicStatueAI).SpawnAsInactive();
                    (xThis.xBehaviour as Behaviours.BasicStatueAI).WakeUpSoon(0x2d);
                }
                else
                {
                    (xThis.xBehaviour as Behaviours.BasicStatueAI).SpawnAsInactive();
                    (xThis.xBehaviour as Behaviours.BasicStatueAI).WakeUp();
                }
            }
        }
        public void _Enemy_ArcadeModeStandardEliteAdjustements(Enemy xThis, RogueLikeMode.Room xRoom, Bagmen.OpenGatesAtEnemyClear xBag, bool bCreateEffect = true)
        {
            SortedAnimated animated;
            EnemyCodex.EnemyTypes enType = xThis.enType;
            float fHealthMod = 1f;
            // Counts players wearing the badge that makes elites spawn already damaged.
            int iNumPlayersWithAntiHyper = 0;
            foreach (PlayerView view in this.dixPlayers.Values)
            {
                if (view.xEquipment.HasBadge(PinCodex.PinType.ElitesSpawnAlreadyDamaged))
                {
                    iNumPlayersWithAntiHyper++;
                }
            }
            if (iNumPlayersWithAntiHyper > 0)
            {
                float fStartAmount = 0.5f;
                if (CAS.NumberOfPlayers == 2)
                {
                    fStartAmount = 0.325f;
                }
                else if (CAS.NumberOfPlayers == 3)
                {
                    fStartAmount = 0.25f;
                }
                else if (CAS.NumberOfPlayers == 4)
                {
                    fStartAmount = 0.2f;
                }
                // Each badge holder removes a share that shrinks with player count. With one
                // player that is 0.5, giving half HP. With two players both holding the badge, 1 −
                // 2×0.325 = 0.35.
                fHealthMod -= fStartAmount * iNumPlayersWithAntiHyper;
            }
            if (bCreateEffect)
            {
                animated = this._EffectMaster_AddEffect(new SortedAnimated(xThis.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BuffEffectEliteEnemy, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                animated.xRenderComponent.xTransform = xThis.xRenderComponent.xTransform;
                xThis.xEliteEffect = animated;
            }
            else
            {
                // With bCreateEffect false the existing xEliteEffect is reused, so it must already
                // be set; a watcher is added in either case.
                animated = xThis.xEliteEffect;
            }
            this._EntityMaster_AddWatcher(new Watchers.EnemyAttachedEffectWatcher(xThis, animated), true);
            xThis.sOverrideName = RogueLikeMode.GetSuperSuffix(xThis.xEnemyDescription.sFullName, enType);
            foreach (DropChance chance in xThis.lxLootTable)
            {
                chance.iChance = 50000;
            }
            // A hyper elite needs budget left on the bagman and at least one player still lacking
            // this enemy's card; each upgrade uses one unit of budget.
            if ((xBag.iHyperElitesCanSpawn > 0) && !this._Player_AllPlayersHaveCard(xThis.xEnemyDescription.DroppedCard))
            {
                xBag.iHyperElitesCanSpawn--;
                animated.xRenderComponent.cColor = Microsoft.Xna.Framework.Color.PaleVioletRed;
                animated.xRenderComponent.AsAnimated().fAnimationTimeWarp = 2f;
                xThis.bHyperElite = true;
                xThis.iBonusMoney *= 2;
                xThis.xBaseStats.fMaxHPMultiplier *= 1.5f;
                xThis.xBaseStats.iBaseDEF += 0x28;
                // HP is refilled to the enlarged maximum before the badge reduction below, so that
                // reduction is taken from the hyper-elite maximum.
                xThis.xBaseStats.iHP = xThis.xBaseStats.iMaxHP;
                // Truncating multiply, e.g. ATK 25 becomes 45.
                xThis.xBaseStats.iBaseATK = (int)(xThis.xBaseStats.iBaseATK * 1.8f);
            }
            // Enemies with bSuppressEliteDropBonus keep full HP regardless of badges.
            if ((fHealthMod < 1f) && !xThis.bSuppressEliteDropBonus)
            {
                xThis.xBaseStats.iHP = (int)(xThis.xBaseStats.iMaxHP * fHealthMod);
            }
            xThis.xBaseStats.iLevel += 3;
        }
    }
}
