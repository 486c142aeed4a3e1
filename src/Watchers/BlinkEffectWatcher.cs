/*
 * Plays the visual side of a blink. While the watcher runs, the player's entity is hidden, and
 * over four updates a trail of small and medium particles is laid from the origin to the target,
 * one quarter of the path per update. On the last update the entity is shown again with a flash
 * and the watcher marks itself for removal. Outside a network client, a frost-nova badge also
 * spawns a nova at the entity's current position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoG;

namespace Watchers
{
    public class BlinkEffectWatcher : Watcher
    {
        public PlayerView xView;
        public Vector2 v2Origin;
        public Vector2 v2Target;
        /// <summary>
        /// Number of updates the trail is split over. The constructor sets it to 4, and Update ends
        /// the effect when the counter reaches it.
        /// </summary>
        public int iDuration;
        int iCounter = 0;

        public BlinkEffectWatcher(PlayerView xView, Vector2 v2Origin, Vector2 v2Target)
        {
            this.xView = xView;
            this.v2Origin = v2Origin;
            this.v2Target = v2Target;
            iDuration = 4;
        }

        public override void OnAdd()
        {
            xView.xEntity.xRenderComponent.fAlpha = 0;
        }

        public override void Update()
        {
            iCounter++;

            float fStepSize = 10;
            // Each update covers one segment of the path, sampled every 10 units. Example: a
            // 200-unit blink gives 50-unit segments and 5 particles per update, at 0, 10, 20, 30
            // and 40 units into the segment. A path under 40 units gives zero steps and so no
            // particles, though the effect still ends on the fourth update.
            float fSegmentSize = (v2Target - v2Origin).Length() / iDuration;
            int iStepsPerSegment = (int)(fSegmentSize / fStepSize);

            Vector2 v2Normalized = Utility.Normalize(v2Target - v2Origin);

            for (int i = 0; i < iStepsPerSegment; i++)
            {
                // iCounter has already been incremented, so update 1 starts at the origin and
                // update 4 starts three segments along.
                Vector2 v2BasePos = v2Origin + v2Normalized * fSegmentSize * (iCounter - 1);
                Vector2 v2CurrentPos = v2BasePos + v2Normalized * i * fStepSize;

                // About one particle in five uses the medium sprite and the rest use the small
                // one. Each is raised 13 units and sent in a random direction.
                if (CAS.RandomInVisual.Next(5) == 0)
                {
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2CurrentPos + new Vector2(0, -13), SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_BlinkParticleMedium, Utility.RandomizeVector2Direction(CAS.RandomInVisual), 30, 5, 0.97f, RenderMaster.SubRenderLayer.Unregistered));
                }
                else
                {
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2CurrentPos + new Vector2(0, -13), SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_BlinkParticleSmall, Utility.RandomizeVector2Direction(CAS.RandomInVisual), 30, 5, 0.97f, RenderMaster.SubRenderLayer.Unregistered));
                }
            }

            if (iCounter == iDuration)
            {
                xView.xEntity.xRenderComponent.fAlpha = 1;
                xView.xEntity.SetWhateverFlash(10, 10);

                bToBeDestroyed = true;

                // Damage is the entity's iHybridATK50 times its count of subsequent blink casts,
                // so a count of 0 deals 0. Counts above 2 raise the nova to tier 2. Example: 3
                // casts with iHybridATK50 20 gives 60 damage at tier 2.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xView.xEquipment.HasBadge(PinCodex.PinType.FrostNovaOnBlinkArrive))
                {
                    int iBlinkCasts = xView.xEntity.iSubsequentBlinkCasts;
                    int iTier = 1;
                    if (iBlinkCasts > 2)
                    {
                        iTier = 2;
                    }
                    int iInflictedDamage = xView.xEntity.xBaseStats.iHybridATK50 * iBlinkCasts;

                    _Spells_IceNovaInstance.CreateArbitraryFrostNova(xView.xEntity, xView.xEntity.xTransform.v2Pos, iInflictedDamage, xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer, ISpellInstance.iIDPool++, iTier, 1f);
                }
            }
        }

        public override void OnRemove()
        {
            // Restores visibility also when the watcher is removed before its last update.
            xView.xEntity.xRenderComponent.fAlpha = 1;
        }
    }
}
