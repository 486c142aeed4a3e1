/*
 * A falling slime drop that lands after 100 updates and becomes a green slime enemy that drops no
 * loot. Each update fades its shadow in and moves its sprite offset down by 5. On the hundredth
 * update it removes itself and its shadow, spawns the enemy on anything but a client (or on a
 * client too when bClientSpawnThemselves is set), plays a sound and scatters six particles. Recall
 * places a new rain at the same spot, green or red depending on a session flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class PapaSlimeRain : DynamicEnvironment
    {
        public StaticRenderComponent xShadowRC;
        /// <summary>
        /// Counts updates. The landing runs only when the count equals exactly 100.
        /// </summary>
        int iCounter = 0;

        /// <summary>
        /// 65535 marks an id not yet chosen, and Update then takes one from Enemy.iIDPool. A value
        /// set beforehand is used as is.
        /// </summary>
        public ushort iEnemyID = 65535;
        /// <summary>
        /// When true, the enemy is also spawned on clients, and SendEnemyInstantiation is turned
        /// off for that spawn.
        /// </summary>
        public bool bClientSpawnThemselves = false;

        public override void Update()
        {
            iCounter++;

            // Over 100 updates the shadow alpha rises by 0.7 and the sprite offset moves 500 in Y.
            xShadowRC.fAlpha += 0.007f;
            xRenderComponent.v2OffsetRenderPos.Y += 5f;

            if (iCounter == 100)
            {
                bToBeDestroyed = true;
                Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xShadowRC);
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client || bClientSpawnThemselves)
                {
                    if (iEnemyID == 65535)
                    {
                        iEnemyID = Enemy.iIDPool++;
                    }

                    // SendEnemyInstantiation is a static switch read during the add call. It is
                    // put back to true straight afterwards, so later spawns are unaffected.
                    ServerHelper.SendEnemyInstantiation = !bClientSpawnThemselves;
                    Enemy xNewEnemy = Program.GetTheGame()._EntityMaster_AddEnemy_NoLoot(iEnemyID, EnemyCodex.EnemyTypes.GreenSlime, xTransform.v2Pos, 1, 0f, false, Enemy.SpawnEffectType.None);
                    ServerHelper.SendEnemyInstantiation = true;
                    xNewEnemy.xRenderComponent.SwitchAnimation(8);
                    xNewEnemy.lxLootTable.Clear();
                    xNewEnemy.bDropsAnyLoot = false;
                    ((Behaviours.SlimeAI)xNewEnemy.xBehaviour).fFurthestAllowedDistance = 600f;
                    if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                    {
                        Bagmen.BossRefightBagman.ScaleEnemy(xNewEnemy);
                    }
                    // The level is forced to 0 after any boss-refight scaling.
                    xNewEnemy.xBaseStats.iLevel = 0;

                    if (CAS.CurrentZone == Level.ZoneEnum.GhostShip_FXTopLeftHouse)
                    {
                        xNewEnemy.enDeathEffect = SortedAnimated.SortedAnimatedEffects.SlimeDeath_RemainOnGround;
                        Bagmen.Ghostship_FX_SlimeMurderBagman xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.Ghostship_FX_SlimeMurderBagman>();
                        if (xBagman != null)
                        {
                            if (xBagman.lsNPCNames.Count > 0)
                            {
                                // Picks a random remaining name and removes it, so each name is
                                // used once. Once the list is empty, slimes keep their default
                                // name.
                                string thename = xBagman.lsNPCNames[CAS.RandomInVisual.Next(xBagman.lsNPCNames.Count)];
                                xNewEnemy.sOverrideName = CAS.GetLibraryText("NPCNames", thename);
                                xBagman.lsNPCNames.Remove(thename);
                            }
                        }
                    }
                }

                // The sound and particles below play on every role, whether or not this machine
                // spawned the enemy.
                Program.GetTheGame().xSoundSystem.PlayCue("GigaSlime_PrisonDestroyed", xTransform.v2Pos);

                System.Random ran = Program.GetTheGame().randomInVisual;
                Vector2 spawnpos = xTransform.v2Pos;

                for (int i = 0; i < 6; i++)
                {
                    Vector2 dir = new Vector2(-1 + ((float)ran.NextDouble() * 2), -1 + ((float)ran.NextDouble() * 2));
                    if (dir == Vector2.Zero)
                    {
                        dir = new Vector2(1, 0);
                    }
                    dir.Normalize();
                    float nextdouble = (float)ran.NextDouble();

                    SortedAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(
                        new _Effect_MovingAnimated(spawnpos, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, dir * (0.5f + ((float)Program.GetTheGame().randomInVisual.NextDouble() * 2f)), 35 + (int)(25 * nextdouble), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                    xEffect.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                    ((AnimatedRenderComponent)xEffect.xRenderComponent).fAnimationTimeWarp = 0.7f + (nextdouble * 0.6f);
                }
            }
        }

        public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
        {
            bToBeDestroyed = true;
        }

        /// <summary>
        /// Respawns rain at this position. The LolFightPapa session flag selects the red type;
        /// otherwise the green type is used.
        /// </summary>
        public override void Recall()
        {
            if (!Program.GetTheGame().xGameSessionData.hsActiveStringFlags.Contains("LolFightPapa"))
            {
                SlowSlime S = (SlowSlime)Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PapaRainOfDoom_Green, xTransform.v2Pos);
            }
            else
            {
                Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PapaRainOfDoom_Red, xTransform.v2Pos);
            }
        }
    }
}
