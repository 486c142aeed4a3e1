/*
 * Spawns, every 300 frames starting at frame 60, a horizontal row of 20 downward-moving bullets
 * that damage players, as a repeating hazard. Update alone drives it: a frame counter picks the
 * spawn frames, and each bullet is created through the game's spell factory. It is then retuned,
 * registered for collision, given its twilight alpha, scaled in and handed to the twilight
 * control.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Bagmen;

namespace Bagmen
{
    public class DebugZoneDebugBagman:Bagman
    {
        /// <summary>
        /// Frames since the bagman started updating; only its value modulo 300 matters.
        /// </summary>
        private int iCounter;

        public override void OnAdd()
        {
        }

        public override void Update()
        {
            iCounter++;
            // True on frames 60, 360, 660 and so on.
            if (iCounter % 300 == 60)
            {
                // Bullets sit 16 px apart, from x 175 to 175 + 19 * 16 = 479, all at y 88.
                for (int i = 0; i < 20; i++)
                {
                    SoG._EnemySpells_GenericStraightBullet xx =
                        (SoG._EnemySpells_GenericStraightBullet)SoG.Program.game._EntityMaster_AddSpellInstance(SoG.SpellCodex.SpellTypes._Special_PlayerBasicVulcan,
                        null,
                        new Vector2(175 + i * 16, 88));

                    xx.xAttackPhasePlayer.xStats.iBaseDamage = 65;
                    xx.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                    xx.iDestroyAt = 360;
                    // Together with the straight-down direction below, the bullet moves 1.3 units
                    // per update along the Y axis.
                    xx.fVelocity = 1.3f * 1f;
                    xx.v2Direction = new Vector2(0, 1f);


                    xx.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
                    xx.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);

                    xx.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = SoG.Utility.CreateIntMask(
                        (int)SoG.Collider.ColliderLayers.Players);
                    // With the environment collider off, only the player-phase collider set up
                    // above is left active.
                    xx.xAttackPhaseEnvironment.lxCurrentColliders[0].bIsActive = false;
                    xx.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllButPerfectGuard;
                    xx.xAttackPhasePlayer.RegisterCurrent();

                    // Outside twilight mode the bullet starts at the twilight fade-out alpha
                    // instead of fully visible.
                    if (!SoG.CAS.LocalPlayer.xEntity.bInTwilightMode)
                    {
                        xx.xRenderComponent.fAlpha = xx.xRenderComponent.fTwilight_TargetFadeOutAlpha;
                    }

                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xx.xRenderComponent, 30,
                        0, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, 1f), false);

                    SoG.Program.game.xEntityMaster.xTwilightControl.lxAffectedThings.Add(xx);
                }
            }

        }

    }
}
