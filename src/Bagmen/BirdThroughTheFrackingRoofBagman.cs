/*
 * Stages a one-time roof collapse: three roof rocks either start in their fallen state or drop in
 * over successive Update calls. OnAdd creates the rocks and, by checking whether the session
 * already holds the roof-collapse flag, decides which path applies and sets bActive. Update then
 * advances iCounter once per call and acts at fixed counter values: it drops small debris, plays
 * the collapse sound, shows the light beam, lowers each rock to rest and finally spawns a Pecko
 * enemy. Update reads the rock fields, so OnAdd must run first.
 */
using System;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;

namespace Bagmen
{
    public class BirdThroughTheFrackingRoofBagman : Bagman
    {
        /// <summary>
        /// Counts Update calls since the collapse began. It advances only while bActive is true,
        /// and every scripted event is keyed to its value.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// These three effects are created in OnAdd and moved by Update. The falling animation
        /// works by changing their Y render offset toward zero.
        /// </summary>
        public SortedAnimated xLargeRock;
        public SortedAnimated xMediumRock;
        public SortedAnimated xSmallRock;

        /// <summary>
        /// Set only in OnAdd, and only when the collapse has not yet happened. Nothing here clears
        /// it again, so the counter keeps running after the script finishes.
        /// </summary>
        bool bActive;

        public override void OnAdd()
        {
            xLargeRock =
                Program.game._EffectMaster_AddEffect(
                new SortedAnimated(
                    new Vector2(277f, 227f),
                    SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockLarge,
                    RenderMaster.SubRenderLayer.Unregistered,
                    Level.WorldRegion.NotLoaded));

            xMediumRock =
                Program.game._EffectMaster_AddEffect(
                new SortedAnimated(
                    new Vector2(357f, 216f),
                    SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMedium,
                    RenderMaster.SubRenderLayer.Unregistered,
                    Level.WorldRegion.NotLoaded));

            xSmallRock =
                Program.game._EffectMaster_AddEffect(
                new SortedAnimated(
                    new Vector2(308f, 184f),
                    SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockSmall,
                    RenderMaster.SubRenderLayer.Unregistered,
                    Level.WorldRegion.NotLoaded));

            // Without the flag, the rocks are lifted off-screen by a negative Y offset for Update
            // to lower. With it, they are placed straight into their landed look, matching what
            // Update leaves behind after a fall.
            if (!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._1_ROOFCOLLAPSE))
            {
                bActive = true;
                // These start offsets, together with each rock's fall speed, set when each rock
                // lands. The small rock, for example, needs 210 / 5 = 42 steps.
                xLargeRock.xRenderComponent.v2OffsetRenderPos.Y = -250f;
                xMediumRock.xRenderComponent.v2OffsetRenderPos.Y = -240f;
                xSmallRock.xRenderComponent.v2OffsetRenderPos.Y = -210f;
            }
            else
            {
                (xLargeRock.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2);
                (xMediumRock.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2);
                (xSmallRock.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2);

                // Each rock is unregistered before RegisterBelowSorted so it is held in a single
                // registration. Update does the same when a falling rock lands.
                Program.game.xRenderMaster.UnregisterRenderComponenent(xLargeRock.xRenderComponent);
                Program.game.xRenderMaster.RegisterBelowSorted(xLargeRock.xRenderComponent);

                Program.game.xRenderMaster.UnregisterRenderComponenent(xMediumRock.xRenderComponent);
                Program.game.xRenderMaster.RegisterBelowSorted(xMediumRock.xRenderComponent);

                Program.game.xRenderMaster.UnregisterRenderComponenent(xSmallRock.xRenderComponent);
                Program.game.xRenderMaster.RegisterBelowSorted(xSmallRock.xRenderComponent);

                (Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(267f, 0f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofLightBeam, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1);
                (Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(337f, 212f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofLightSpot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1);
            }
        }

        /// <summary>
        /// Does nothing until OnAdd has chosen the falling path. The checks below test distinct
        /// counter values or separate rocks, so their order in the method does not change the
        /// result.
        /// </summary>
        public override void Update()
        {
            if (!bActive)
                return;

            // The first active call sees 1, so an event at value 15 fires on the fifteenth call.
            iCounter++;

            // Each debris piece starts at Y = -10 with velocity (0, 3), which moves it along
            // increasing Y, the same direction the big rocks fall. Only the X start differs
            // between the six spawns.
            if (iCounter == 15)
            {
                Program.game._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(new Vector2(263f, -10f),
                        SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMini,
                        new Vector2(0f, 3f),
                        75,
                        20,
                        1f,
                        RenderMaster.SubRenderLayer.Unregistered));
            }

            if (iCounter == 20)
            {
                Program.game._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(new Vector2(315f, -10f),
                        SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMini,
                        new Vector2(0f, 3f),
                        75,
                        20,
                        1f,
                        RenderMaster.SubRenderLayer.Unregistered));
            }

            if (iCounter == 30)
            {
                // The collapse sound plays together with the third debris piece, once, on call 30.
                Program.game.xSoundSystem.PlayInterfaceCue("roof_collapse");
                Program.game._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(new Vector2(270f, -10f),
                        SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMini,
                        new Vector2(0f, 3f),
                        75,
                        20,
                        1f,
                        RenderMaster.SubRenderLayer.Unregistered));
            }

            if (iCounter == 58)
            {
                Program.game._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(new Vector2(284f, -10f),
                        SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMini,
                        new Vector2(0f, 3f),
                        75,
                        20,
                        1f,
                        RenderMaster.SubRenderLayer.Unregistered));
            }

            if (iCounter == 64)
            {
                Program.game._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(new Vector2(360f, -10f),
                        SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMini,
                        new Vector2(0f, 3f),
                        75,
                        20,
                        1f,
                        RenderMaster.SubRenderLayer.Unregistered));
            }

            if (iCounter == 70)
            {
                Program.game._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(new Vector2(370f, -10f),
                        SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofRockMini,
                        new Vector2(0f, 3f),
                        75,
                        20,
                        1f,
                        RenderMaster.SubRenderLayer.Unregistered));
            }

            // The beam and spot are added here with their default animation. The already-collapsed
            // branch in OnAdd instead switches them to animation 1.
            if (iCounter == 60)
            {
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(267f, 0f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofLightBeam, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(337f, 212f), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_RoofLightSpot, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }

            // Once it starts at 125, the large rock falls 4 per call. After 135 an extra (iCounter
            // - 130) / 20 * 2 is added, so the fall speeds up over time. By the end of call 135 it
            // has fallen 11 × 4 = 44, reaching Y = -206. Call 136 then adds 4 + 6 / 20 * 2 = 4.6.
            if (iCounter >= 125)
            {
                if (xLargeRock.xRenderComponent.v2OffsetRenderPos.Y < 0f)
                {
                    xLargeRock.xRenderComponent.v2OffsetRenderPos.Y += 4f;

                    if (iCounter > 135)
                        xLargeRock.xRenderComponent.v2OffsetRenderPos.Y += (((iCounter - 130f) / 20f) * 2f);

                    // The step can overshoot past zero, so the offset is clamped to exactly 0. The
                    // landing work runs once, because the outer `< 0` test fails on every later
                    // call.
                    if (xLargeRock.xRenderComponent.v2OffsetRenderPos.Y >= 0f)
                    {
                        xLargeRock.xRenderComponent.v2OffsetRenderPos.Y = 0f;

                        (xLargeRock.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1);

                        // Re-registering through RegisterBelowSorted on landing gives the rock the
                        // same render registration as the already-collapsed setup in OnAdd.
                        Program.game.xRenderMaster.UnregisterRenderComponenent(xLargeRock.xRenderComponent);
                        Program.game.xRenderMaster.RegisterBelowSorted(xLargeRock.xRenderComponent);
                    }
                }
            }

            // The medium rock starts at call 80 and falls 5 per call, so -240 reaches 0 after 48
            // steps, on call 127.
            if (iCounter >= 80)
            {
                if (xMediumRock.xRenderComponent.v2OffsetRenderPos.Y < 0f)
                {
                    xMediumRock.xRenderComponent.v2OffsetRenderPos.Y += 5f;

                    if (xMediumRock.xRenderComponent.v2OffsetRenderPos.Y >= 0f)
                    {
                        xMediumRock.xRenderComponent.v2OffsetRenderPos.Y = 0f;

                        (xMediumRock.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1);

                        Program.game.xRenderMaster.UnregisterRenderComponenent(xMediumRock.xRenderComponent);
                        Program.game.xRenderMaster.RegisterBelowSorted(xMediumRock.xRenderComponent);
                    }
                }
            }

            // The small rock starts at call 60, when the light appears, and falls 5 per call. It
            // goes from -210 to 0 on call 101.
            if (iCounter >= 60)
            {
                if (xSmallRock.xRenderComponent.v2OffsetRenderPos.Y < 0f)
                {
                    xSmallRock.xRenderComponent.v2OffsetRenderPos.Y += 5f;

                    if (xSmallRock.xRenderComponent.v2OffsetRenderPos.Y >= 0f)
                    {
                        xSmallRock.xRenderComponent.v2OffsetRenderPos.Y = 0f;

                        (xSmallRock.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1);

                        Program.game.xRenderMaster.UnregisterRenderComponenent(xSmallRock.xRenderComponent);
                        Program.game.xRenderMaster.RegisterBelowSorted(xSmallRock.xRenderComponent);
                    }
                }
            }

            // By call 150 all three rocks have landed, so the bird enters after the collapse
            // settles. This block runs only once, because iCounter only increases.
            if (iCounter == 150)
            {
                // The static flag is turned off only around this single spawn and restored
                // straight after, so later spawns elsewhere are unaffected.
                ServerHelper.SendEnemyInstantiation = false;

                Enemy xBird =
                    Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Pecko, new Vector2(283f, 0f), 1, 0f, false, Enemy.SpawnEffectType.None);

                (xBird.xBehaviour as Behaviours.BirdieAI).FlyingSpawn(new Vector2(337f, 209f));

                ServerHelper.SendEnemyInstantiation = true;
            }
        }

        /// <summary>
        /// Takes no instructions: every call is ignored, whatever the ID or parameters.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
        }
    }
}
