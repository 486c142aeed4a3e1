/*
 * Red counterpart of the slime rain. After 100 updates it removes itself and its shadow, spawns a
 * red slime that drops no loot on anything but a client, plays a sound and scatters six red
 * particles. Recall respawns a red rain variant chosen by a session flag.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class RedPapaSlimeRain : DynamicEnvironment
    {
        public StaticRenderComponent xShadowRC;
        /// <summary>
        /// Counts updates. The landing fires only when the count equals exactly 100.
        /// </summary>
        int iCounter = 0;

        public override void Update()
        {
            iCounter++;

            xShadowRC.fAlpha += 0.007f;
            xRenderComponent.v2OffsetRenderPos.Y += 5f;

            if (iCounter == 100)
            {
                bToBeDestroyed = true;
                Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xShadowRC);
                // Unlike the green rain, there is no client-spawn option and no preset enemy id;
                // the add call overload takes no id.
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Enemy xNewEnemy = Program.GetTheGame()._EntityMaster_AddEnemy_NoLoot(EnemyCodex.EnemyTypes.RedSlime, xTransform.v2Pos, 1, 0f, false, Enemy.SpawnEffectType.None);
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
                }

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
                        new _Effect_MovingAnimated(spawnpos, SortedAnimated.SortedAnimatedEffects._HitEffect_RedSlimeParticle, dir * (0.5f + ((float)Program.GetTheGame().randomInVisual.NextDouble() * 2f)), 35 + (int)(25 * nextdouble), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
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
        /// Without the LolFightPapa flag this respawns as PapaRainOfDoom_RedInsta; with the flag,
        /// as PapaRainOfDoom_Red.
        /// </summary>
        public override void Recall()
        {
            if (!Program.GetTheGame().xGameSessionData.hsActiveStringFlags.Contains("LolFightPapa"))
            {
                Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PapaRainOfDoom_RedInsta, xTransform.v2Pos);
            }
            else
            {
                Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.PapaRainOfDoom_Red, xTransform.v2Pos);
            }
        }
    }
}
