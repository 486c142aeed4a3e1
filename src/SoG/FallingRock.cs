/*
 * Animates a rock dropping onto its spot over iTotalTime Update ticks and then exploding. SetInfo
 * hides the sprite 100 units up, creates a shadow and, on clients, fast-forwards by the network
 * delay. SetInfo must precede Update because Update reads the shadow. In the last iFallTime ticks
 * the sprite fades in and falls. Throughout, the shadow grows and darkens. On the tick equal to
 * iTotalTime, HitGround plays effects, removes the shadow and marks the rock for destruction;
 * non-clients also spawn the damaging explosion.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Watchers;

namespace SoG
{
    /// <summary>
    /// A rock that falls from above and explodes on landing
    /// </summary>
    public class FallingRock : DynamicEnvironment
    {
        float fRadius = 10;
        StaticRenderComponent xShadowRC;
        int iCounter;
        int iTotalTime;
        int iFallTime;
         public FallingRock()
         {
         }

         public void SetInfo(int iTotalTime, int iFallTime, float fRadius)
         {
             this.iTotalTime = iTotalTime;
             this.iFallTime = iFallTime;
             this.fRadius = fRadius;

             // The -100 start offset is exactly cancelled by the fall phase in Update.
             xRenderComponent.fAlpha = 0;
             xRenderComponent.v2OffsetRenderPos.Y = -100;

             xShadowRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Temple/Marauder/Jump/Shadow"), xTransform);
             xShadowRC.fAlpha = 0;
             xShadowRC.fScale = 0;
             Program.game.xRenderMaster.RegisterBelowSorted(xShadowRC);

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                int iDelay = CAS.ClientDelayInFrames;
                // Example: a delay of 12 becomes 9, while delays of 8 or less are replayed in
                // full. If the replayed ticks reach iTotalTime, HitGround runs inside SetInfo.
                if (iDelay > 8) { iDelay = (int)(iDelay * 0.75f); } //to let the client catch up a bit


                for (int i = 0; i < iDelay; i++)
                {
                    Update();
                }
            }
         }

         public override void Update()
         {
             iCounter++;
             float fPerc = iCounter / (float)iTotalTime;

             // The fall covers ticks iTotalTime - iFallTime + 1 through iTotalTime, so 100 /
             // iFallTime per tick sums to 100 and lands at offset 0. For example, iFallTime 20
             // moves 5 per tick, and alpha reaches 1 after 20 ticks.
             if (iCounter > iTotalTime - iFallTime)
             {
                 float fVel = 100 / (float)iFallTime;
                 if (xRenderComponent.fAlpha < 1)
                 {
                     xRenderComponent.fAlpha += 0.05f;
                 }
                 xRenderComponent.v2OffsetRenderPos.Y += fVel;                 
             }

             // Alpha is capped at 0.7, reached once 47% of the time has passed. Scale grows from
             // 0.3 to 1.0.
             xShadowRC.fAlpha = Math.Min(0.7f, fPerc * 1.5f);
             xShadowRC.fScale = 0.3f + 0.7f * fPerc;

             if (iCounter == iTotalTime)
             {
                 HitGround();
             }
         }

         public void HitGround()
         {
             CreateEffect();
             Program.game.xSoundSystem.PlayCue("FallingRock", xTransform.v2Pos);
             xShadowRC.Unregister();

             if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
             {
                 Vector2 v2Pos = xTransform.v2Pos;
                 _EnemySpells_ArbitraryCircularExplosion xEffect = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_ArbitraryCircularExplosion, this, v2Pos);
                 // Damage is 35, or 65 when DifficultySetting is above 0. RogueLike mode overrides
                 // it to 10 either way. The first collider's radius is set to fRadius.
                 xEffect.xAttackPhasePlayer.xStats.iBreakingPower = 10; xEffect.xAttackPhasePlayer.xStats.iBaseDamage = 35 + (CAS.DifficultySetting > 0 ? 30 : 0);
                 if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                 {
                     xEffect.xAttackPhasePlayer.xStats.iBaseDamage = 10;
                 }
                 xEffect.xAttackPhasePlayer.xStats.fKnockBack = 25f;
                 (xEffect.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = fRadius;
             }

             bToBeDestroyed = true;
         }

         void CreateEffect()
         {
             SortedAnimated xEff = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.RockBreak2, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
         }
    }
}
