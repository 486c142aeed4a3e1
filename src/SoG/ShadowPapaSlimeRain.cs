/*
 * Drops a falling shadow blob that turns into a ShadowSlime enemy after 100 updates. Each update
 * fades in a separate shadow and moves the blob's drawn sprite 5 pixels further along Y. On update
 * 100 the object marks itself for destruction, removes the shadow and plays an impact cue. On a
 * non-client it also spawns the loot-free boss, and it scatters six particles. Recall swaps the
 * object for a different environment object chosen by a session flag.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Bagmen;

namespace SoG
{
    public class ShadowPapaSlimeRain : DynamicEnvironment
    {
        public StaticRenderComponent xShadowRC;
        private int iCounter;

        public override void Update()
        {            
            iCounter++;
            // Over the 100 updates this adds 0.7 to the shadow's alpha and 500 to the sprite's Y
            // offset, so the shadow fills in while the blob closes the distance.
            xShadowRC.fAlpha += 0.007f;
            xRenderComponent.v2OffsetRenderPos.Y += 5;
            // The equality test fires exactly once, because the counter only grows and the object
            // is marked for destruction in the same update.
            if (iCounter == 100)
            {
                bToBeDestroyed = true;

                Program.GetTheGame().xRenderMaster.UnregisterRenderComponenent(xShadowRC);

                Enemy xBoss;

                var xGame = Program.GetTheGame();
                // Clients skip spawning; only the host or single-player side creates the enemy.
                if (xGame.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xBoss = Program.GetTheGame()._EntityMaster_AddEnemy_NoLoot(EnemyCodex.EnemyTypes.ShadowSlime, xTransform.v2Pos, 1, 0, false);
                    xBoss.xRenderComponent.SwitchAnimation(8, Animation.CancelOptions.IgnoreIfPlaying);
                    xBoss.lxLootTable.Clear();
                    xBoss.bDropsAnyLoot = false;

                    if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                    {
                        Bagmen.BossRefightBagman.ScaleEnemy(xBoss);
                    }

                    // Assigned after the refight scaling, so zero is the final level whatever the
                    // scaling step did.
                    xBoss.xBaseStats.iLevel = 0;
                }

                Program.GetTheGame().xSoundSystem.PlayCue("GigaSlime_PrisonDestroyed", xTransform.v2Pos);

                var random = Program.GetTheGame().randomInVisual;
                Vector2 v2Pos = xTransform.v2Pos;
                for (int i = 0; i < 6; i++)
                {
                    // Each component lies in [-1, 1). The zero check keeps Normalize from dividing
                    // by zero.
                    Vector2 v2Vel = new Vector2((-1 + 2 * (float)random.NextDouble()), (-1 + 2 * (float)random.NextDouble()));
                    if (v2Vel == Vector2.Zero)
                    {
                        v2Vel = new Vector2(1, 0);
                    }
                    v2Vel.Normalize();
                    float fMod = (float)random.NextDouble();

                    // Speed is 0.5 to 2.5 and lifetime 35 to 59. The same fMod sets the animation
                    // warp to 0.7 to 1.3, so longer-lived particles animate faster.
                    SortedAnimated xHitAnim = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos,
                         SortedAnimated.SortedAnimatedEffects._HitEffect_ShadowSlimeParticle, v2Vel * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2),
                    35 + (int)(25f * fMod), 25, 0.9f));

                    xHitAnim.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                    ((AnimatedRenderComponent)xHitAnim.xRenderComponent).fAnimationTimeWarp = 0.7f + (fMod * 0.6f);
                }
            }
        }
        public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
        {
            bToBeDestroyed = true;
        }
        public override void Recall()
        {
            if (!Program.GetTheGame().xGameSessionData.hsActiveStringFlags.Contains("LolFightPapa"))
            {
                Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.AboardMainShip, xTransform.v2Pos);
            }
            else
            {
                Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.ShadowSlimePrisonPapa, xTransform.v2Pos);
            }        
        }
        public override void OnDestroy()
        {
            if (xShadowRC != null)
            {
                xShadowRC.Unregister();
            }

            base.OnDestroy();
        }
    }
}
