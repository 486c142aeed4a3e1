/*
 * Dims and restores arena fires for wind attacks, plays boss startup and shot effects, spawns dirt
 * particles, clears the fight for the boss's death and runs client-side updates. Muting and
 * reviving share state through dsoVariables: each wind reason stores the render components it
 * scaled out under the key "Fires_" plus that reason. A wind end later reads that list, scales the
 * fires back in, and removes the key. Fires come back only when the battle bagman has no fire-dim
 * reasons left.
 */
#region

using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using SoG;
using Bagmen;
using Watchers;

using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Behaviours
{
    public partial class ZhamlaFinalAI : EnemyBehaviour
    {
        /// <summary>
        /// Animation 411 switches to 220 and 611 switches to 230. Any other animation picks 220
        /// when byAnimationDirection is 1 and 230 for every other value.
        /// </summary>
        void HandleFirebloomStartupAnimation()
        {
            SoG.CAS.SoundSystem.PlayCue("Zhamla_FireOrbsPrepare", xOwner.xTransform.v2Pos);
            if (xOwner.xRenderComponent.iActiveAnimation == 411)
            {
                xOwner.xRenderComponent.SwitchAnimation(220);
                return;
            }
            else if (xOwner.xRenderComponent.iActiveAnimation == 611)
            {
                xOwner.xRenderComponent.SwitchAnimation(230);
                return;
            }
            else
            {
                if (xOwner.byAnimationDirection == 1)
                {
                    xOwner.xRenderComponent.SwitchAnimation(220);
                    return;
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(230);
                    return;
                }
            }
        }

        /// <summary>
        /// Restores the fires stored for "TopWind" after a delay of 12.
        /// </summary>
        public void TopWindEnd()
        {
            ReviveFiresForReason("TopWind", 12);
        }

        public void BotWindEnd()
        {
            ReviveFiresForReason("BottomWind", 12);
        }

        /// <summary>
        /// Reasons other than "TopWind" and "BottomWind" have no area and do nothing. Rain blocks
        /// muting entirely, so no list is stored and a later revive for that reason finds no key.
        /// </summary>
        void MuteFiresForReason(string sReason, int iDelay = 0)
        {
            if (bItIsRaining) { return; }

            string sDictKey = "Fires_" + sReason;

            List<RenderComponent> lxPrevFires = new List<RenderComponent>();
            if (dsoVariables.ContainsKey(sDictKey))
            {
                lxPrevFires = (List<RenderComponent>)dsoVariables[sDictKey];
            }

            Rectangle rAreaToSnuff = Rectangle.Empty;
            if (sReason == "TopWind")
            {
                // The two bands touch at y 370. Rectangle.Contains excludes the bottom edge, so a
                // fire exactly at 370 falls only in the bottom band.
                rAreaToSnuff = new Rectangle(0, 245, 640, 125);
            }
            else if (sReason == "BottomWind")
            {
                rAreaToSnuff = new Rectangle(0, 370, 640, 140);
            }
            else
            {
                return;
            }

            EndGame_ZhamlaBattle gambler = Program.game._EntityMaster_GetBagmanOfType<EndGame_ZhamlaBattle>();

            List<SortedAnimated> lxAllFires = gambler.lxAllFires;
            List<RenderComponent> lxFiresToDim = new List<RenderComponent>();

            foreach (SortedAnimated fire in lxAllFires)
            {
                if (rAreaToSnuff.Contains(Utility.Vector2ToPoint(fire.xTransform.v2Pos)))
                {
                    lxFiresToDim.Add(fire.xRenderComponent);
                }
            }

            // Only fires currently inside the area are scaled out. The previous list is merged in
            // afterwards, so fires that are already dimmed are not scaled out a second time.
            Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent_Multiple(lxFiresToDim, 20, 1f, false, iDelay, null), true);

            foreach (RenderComponent prevFire in lxPrevFires)
            {
                if (!lxFiresToDim.Contains(prevFire))
                {
                    lxFiresToDim.Add(prevFire);
                }
            }

            // The stored list holds old and new fires without duplicates, so one revive restores
            // every fire muted for this reason.
            dsoVariables[sDictKey] = lxFiresToDim;
        }

        /// <summary>
        /// The key is removed even when the fires stay dark. If other dim reasons are still listed,
        /// the fires stored under this reason are never scaled back in.
        /// </summary>
        void ReviveFiresForReason(string sReason, int iDelay = 0)
        {
            string sDictKey = "Fires_" + sReason;

            if (dsoVariables.ContainsKey(sDictKey))
            {
                EndGame_ZhamlaBattle gambler = Program.game._EntityMaster_GetBagmanOfType<EndGame_ZhamlaBattle>();

                if (gambler == null || gambler.lsFireDimReasons.Count == 0)
                {
                    List<RenderComponent> lxFiresToRevive = (List<RenderComponent>)dsoVariables[sDictKey];
                    // Scales each stored fire from 0 back to full size on both axes over 40, after
                    // the given delay.
                    Program.game._EntityMaster_AddWatcher(new ScaleInRenderComponent_Multiple(lxFiresToRevive, 40, 0f, iDelay, ScaleInRenderComponent_Multiple.DimensionToScale.Both, 1f), true);
                }

                dsoVariables.Remove(sDictKey);
            }
        }

        void SpawnEarthParticle(Vector2 v2Pos, float fTravelSpeedMod = 1f)
        {
            Random random = Program.GetTheGame().randomInVisual;

            // Each component lies in [-1, 1). The zero check keeps Normalize from dividing by a
            // zero length.
            Vector2 v2Dir = new Vector2(-1f + (float)random.NextDouble() * 2, -1f + (float)random.NextDouble() * 2);
            if (v2Dir == Vector2.Zero) { v2Dir = new Vector2(1f, 0f); }

            // The start is offset by the raw direction before it is normalized, so particles begin
            // up to about 4 units from v2Pos at varying distances.
            v2Pos += 4f * v2Dir;
            v2Dir.Normalize();

            // One random value sets both lifetime and animation speed. For example, 0.5 gives a
            // lifetime of 35 + 12 = 47 (the cast truncates 12.5) and a time warp of 1.0.
            float fDecayingPart = (float)random.NextDouble();

            var p = (Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid, v2Dir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2f) * fTravelSpeedMod, 35 + (int)(25f * fDecayingPart), 10, 0.92f, RenderMaster.SubRenderLayer.Unregistered)) as SortedAnimated);
            (p.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = (0.7f + fDecayingPart * 0.6f);
        }


        /// <summary>
        /// Flags the boss's five lingering spell types for destruction, destroys all crates and
        /// turns off combat collision for every player.
        /// </summary>
        void PrepareDeath()
        {
            foreach (ISpellInstance si in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (si.enType == SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt)
                {
                    si.bToBeDestroyed = true;
                }
                if (si.enType == SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_Meteor)
                {
                    si.bToBeDestroyed = true;
                }
                if (si.enType == SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_MeteorBurnedGround)
                {
                    si.bToBeDestroyed = true;
                }
                if (si.enType == SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_MeteorRain)
                {
                    si.bToBeDestroyed = true;
                }
                if (si.enType == SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_SwordThrow)
                {
                    si.bToBeDestroyed = true;
                }
            }

            foreach (DynamicEnvironment qrateDE in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
            {
                if (qrateDE is CrateArchetype)
                {
                    (qrateDE as CrateArchetype).Destroy();
                }
            }

            foreach (PlayerView xPlayerView in Program.game.dixPlayers.Values)
            {
                xPlayerView.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            }
        }
        /// <summary>
        /// Sound and effect both sit 22 units above the owner. Instruction 32 is sent with an empty
        /// payload.
        /// </summary>
        void BulletPangEffect()
        {
            Program.game.xSoundSystem.PlayCue("Gund4m_BulletHellFire", xOwner.xTransform.v2Pos + new Vector2(0f, -22f));
		    Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(0f, -22f), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_AmuletShootEffect, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
		    SendClientInstruction(32, new float[0]);
		}

        /// <summary>
        /// Each call runs one normal update plus at most one catch-up step, so a delay of 3 takes
        /// three client updates to clear. The flag stops a catch-up from starting inside another
        /// catch-up.
        /// </summary>
        public override void OnClientUpdate()
        {
            OnUpdate();

            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;

                xOwner.xRenderComponent.Update();
                OnUpdate();

                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }
    }
}
