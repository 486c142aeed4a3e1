/*
 * Earth spike obstacle built on the crate archetype. The server decides when a hit breaks it and
 * tells clients by network instruction; an animation event then launches a spinning broken tip.
 * Only attacks with the SliceSpike handle can start the break animation, index 10. Animation
 * events whose first value is 5 make the tip effect, which flies on a random arc and then fades
 * out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using SoG;

namespace SoG
{
    public class ZhamlaEarthSpike : CrateArchetype
    {
        public int iVariant;

        public ZhamlaEarthSpike(int iHits) : base(iHits)
        {

        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // The base crate handling runs on every role before the client early return.
            base.OnHitByAttack(xAtColData, xAtPhase);

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            if (xAtPhase.xStats.sAttackHandle == "SliceSpike")
            {
                // Breaking needs a one-in-three roll from the visual random source, and an active
                // animation below 10, so a spike already at 10 or above is not switched again.
                if ((CAS.RandomInVisual.Next(3) == 0) && xRenderComponent.iActiveAnimation < 10)
                {
                    xRenderComponent.SwitchAnimation(10);
                    // Instruction 2 is the value OnNetworkInstruction checks, so receivers switch
                    // to animation 10 as well.
                    SendNetworkInstruction(2);
                }
            }
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Only the first value is read; every other instruction goes to the base handler.
            if (p_af[0] == 2)
            {
                xRenderComponent.SwitchAnimation(10);
                return;
            }
            base.OnNetworkInstruction(p_af);
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            base.OnAnimationCallback(xIns);

            // Only the event's first value is checked; other events pass through with just the
            // base callback.
            if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                const string SPIKE_PATH = "Sprites/Monster/";

                Dictionary<ushort, Animation> axAnims = new Dictionary<ushort, Animation>();

                // Both animations jump to frame 4 when they start. Animation 0 loops, while
                // animation 1 plays once, stops and plays the tip-landing sound.
                axAnims[0] = new Animation(
                    0, 0, CAS.RegionContent.Load<Texture2D>(SPIKE_PATH + "Bosses/Zhamla/Gauntlet/EarthSpike/Break/Spin"),
                    new Vector2(13, 11), 4, 9, 25, 20, 0, 0, 9, Animation.LoopSettings.Looping,
                    Animation.CancelOptions.IgnoreIfPlaying, true, true,
                    new AnimationInstruction(
                        new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart),
                        new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 4)));
                axAnims[1] = new Animation(1, 0, CAS.RegionContent.Load<Texture2D>(SPIKE_PATH + "Bosses/Zhamla/Gauntlet/EarthSpike/Break/Spin"),
                        new Vector2(13, 11), 4, 9, 25, 20, 0, 0, 9, Animation.LoopSettings.PlayOnceThenStop, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 4)),
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.SoundThatMustBePlayedOftenForGame, "Zhamla_EarthPillarTipLand")));

                SortedAnimated xSpike = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xTransform.v2Pos, 0, axAnims));
                // The effect is kept after its animation ends; the fade watcher below is given the
                // effect along with its render component.
                xSpike.bDestroyAtEnd = false;

                // The landing point is in a random direction, 15 to just under 45 units from the
                // spike.
                Vector2 v2Target = xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (15 + 30 * (float)CAS.RandomInVisual.NextDouble());

                // Arc height from 40 to 69, and flight duration from 50 to 79.
                float fFlyHeight = 40 + CAS.RandomInVisual.Next(30);
                int iFlyDur = 50 + CAS.RandomInVisual.Next(30);

                Program.game._EntityMaster_AddWatcher(
                    new Watchers.WhateverFlyingInArcWatcher(xSpike, xTransform.v2Pos, v2Target, fFlyHeight, iFlyDur, 1, 1, 14));

                // The fade values are tied to the flight: 30, and the flight duration plus 40.
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xSpike.xRenderComponent, 30, iFlyDur + 40, xSpike));
            }
        }
    }
}
