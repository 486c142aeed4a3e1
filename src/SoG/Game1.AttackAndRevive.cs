using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The basic attack: a one-handed or two-handed weapon swings in the facing direction
        /// (animations 100-103, a second one-handed swing 104-107 follows the first, 200-203 for
        /// two-handed) with the matching attack phase. A press while the player can't attack is
        /// buffered for a few frames. When Attack shares its key with Action, a fresh press is
        /// first offered to what the player stands at (an NPC, an interactable), as the spell and
        /// shield keys do, and does not swing if taken.
        /// </summary>
        public void _Input_AttackButtonPressed(PlayerView xPlayer, bool bBuffered)
        {
            if (!bBuffered && xPlayer == xLocalPlayer && xInput_Game.Action.bPressed && xInput_Game.CheckConflict(xInput_Game.Attack, xInput_Game.Action) && _Interaction_CheckActionOverrides(xPlayer))
                return;
            PlayerEntity xEntity = xPlayer.xEntity;
            WeaponInfo xWeapon = xPlayer.xEquipment.xWeapon;
            if (xWeapon == null)
                return;
            if (!xEntity.bAttackCancelable)
            {
                if (!bBuffered)
                    xEntity.iAttackBufferFrames = 10;
                return;
            }
            string sCategory;
            ushort iAnimation;
            if (xWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.OneHanded)
            {
                sCategory = "OneHanded";
                iAnimation = (ushort)(Utility.IsWithinRange(xEntity.xRenderComponent.iActiveAnimation, 100, 103) ? 104 : 100);
            }
            else if (xWeapon.enWeaponCategory == WeaponInfo.WeaponCategory.TwoHanded)
            {
                sCategory = "TwoHanded";
                iAnimation = (ushort)UberCode.two_handed_base1;
            }
            else
                return;
            iAnimation += xEntity.byAnimationDirection;
            xEntity.iAttackBufferFrames = 0;
            xEntity.bShieldUp = false;
            xEntity.xRenderComponent.SwitchAnimation(iAnimation, Animation.CancelOptions.RestartIfPlaying);
            xEntity.xAttackPhase.LoadAttackPhase(sCategory, iAnimation);
            AttackStats xStats = xEntity.xAttackPhase.xStats;
            xStats.iBaseDamage = xEntity.xBaseStats.iATK;
            xStats.fDamageModifier = xWeapon.iDamageMultiplier / 100f;
            _Player_EmpowerAttackStatsWithBasicAttackEffects(xPlayer, xStats, false);
        }

        /// <summary>
        /// Once the twilight shift has been gained, L1 moves the player into twilight or back.
        /// </summary>
        public void _IngameInput_CheckTwilight(LocalInputHelper xInput)
        {
            if (!xInput.L1.bPressed || !CAS.Flags.Contains(FlagCodex.FlagID._MainStory_GhostShip_GotTwilightShift))
                return;
            if (xLocalPlayer.xEntity.bInTwilightMode)
                ExitTwilightMode(xLocalPlayer);
            else
                EnterTwilightMode(xLocalPlayer);
        }

        /// <summary>
        /// Debug keys (only called with bUseDebugInRelease): F1 shows hitboxes and entity counts,
        /// F2 opens the editor of the debug values.
        /// </summary>
        public void _IngameInput_DebugKeys(LocalInputHelper xInput)
        {
            if (xInput.KeyPressed(Keys.F1))
                bRenderHitboxesInDebug = !bRenderHitboxesInDebug;
            if (xInput.KeyPressed(Keys.F2) && xStolenInput == null)
                xStolenInput = new AlterableValueChanger();
        }

        /// <summary>
        /// An enemy's weight in a roguelike gauntlet: each counts 1, with no cap per type.
        /// </summary>
        public RogueLikeMode.EnemyThreatAndMax _RogueLike_GetEnemyThreatValueAndMaxOf(EnemyCodex.EnemyTypes enType)
        {
            return new RogueLikeMode.EnemyThreatAndMax(1, int.MaxValue);
        }

        /// <summary>
        /// Coop revive: a living player standing still within 20 units of a dead one becomes the
        /// resurrector and fills the dead player's meter (shown by the HUD) while kneeling
        /// (animations 512-515); leaving, moving or dying stops it (516-519). A full meter revives
        /// the dead player (by the host, which tells the clients).
        /// </summary>
        public void _Player_UpdateResurrectAid(PlayerView xDead)
        {
            PlayerEntity.ResurrectAid xAid = xDead.xEntity.xResurrectAid;
            if (!xDead.xViewStats.bIsDead || CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                xAid.Reset();
                return;
            }
            float fMaxDist = 20f;
            Func<PlayerView, bool> funcCanHelp = xView => !xView.xViewStats.bIsDead
                && (Utility.IsWithinRange(xView.xEntity.xRenderComponent.iActiveAnimation, 0, 3) || Utility.IsWithinRange(xView.xEntity.xRenderComponent.iActiveAnimation, 512, 515))
                && Vector2.Distance(xView.xEntity.xTransform.v2Pos, xDead.xEntity.xTransform.v2Pos) <= fMaxDist;
            PlayerView xHelper = xAid.xCurrentResurrector;
            if (xHelper == null)
            {
                foreach (PlayerView xView in dixPlayers.Values)
                {
                    if (xView != xDead && funcCanHelp(xView))
                    {
                        xAid.xCurrentResurrector = xView;
                        break;
                    }
                }
                return;
            }
            if (!funcCanHelp(xHelper))
            {
                if (!xHelper.xViewStats.bIsDead)
                    xHelper.xEntity.xRenderComponent.SwitchAnimation((ushort)(516 + xHelper.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                xAid.Reset();
                return;
            }
            xHelper.xEntity.xRenderComponent.SwitchAnimation((ushort)(512 + xHelper.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            if (++xAid.iCounter >= xAid.iResurrectTick && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xAid.Reset();
                __Player_CombatRevivePlayerServerLogic(xDead, xHelper);
                xHelper.xEntity.xRenderComponent.SwitchAnimation((ushort)(508 + xHelper.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            }
        }
    }
}
