/*
 * Runs a timed open-and-close animation of stone blocks on two sides of a room, and adds static
 * colliders that block passage while it is sealed. OnInstruction is the only entry point that
 * changes state: it registers or removes the colliders, picks a phase and resets the tick counter.
 * Update then advances the chosen phase one tick per call, spawning block effects or switching
 * their animations at fixed counter values. Both block lists are filled during sealing and later
 * read by index, so every later step relies on the order and count left by that spawn sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    /// <summary>
    /// Controls the animation for the blockade in the boss room, and spawns the section that blocks off the room from the rest of the world.
    /// </summary>
    public class JalneLinFirstBattleBlockade : Bagman
    {
        /// <summary>
        /// Counts Update calls since the current phase began. Instructions 0, 1 and 2 reset it to
        /// 0, while instruction 3 does not. Each step compares it with ==, so each step fires
        /// exactly once.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Phase values are 0 idle before sealing, 1 sealing, 2 sealed and idle, 3 unsealing, 4
        /// finished and 5 short close sequence. Only instruction 0 leaves 0, and nothing in this
        /// class leaves 4.
        /// </summary>
        public int iPhase;

        /// <summary>
        /// Left-side block effects in spawn order, from top (y 319) to bottom (y 413). Unsealing
        /// indexes this list by position, so its order and nine-entry count must be kept.
        /// </summary>
        public List<SortedAnimated> lxBlocksLeft = new List<SortedAnimated>();
        /// <summary>
        /// Right-side block effects in spawn order, from bottom (y 413) to top (y 319). Indices 1
        /// and 2 (y 403 and 391) are the entries that instructions 2 and 3 and phase 5 animate.
        /// </summary>
        public List<SortedAnimated> lxBlocksRight = new List<SortedAnimated>();

        /// <summary>
        /// Stored so that unsealing can unregister the same collider instances that sealing
        /// registered. They stay null until instruction 0 runs.
        /// </summary>
        Collider left, right;

        /// <summary>
        /// Nothing to set up, since all state starts from field defaults with iPhase at 0.
        /// </summary>
        public override void OnAdd()
        {
        }

        /// <summary>
        /// At most one phase branch does work per call. Each branch only ever moves to a phase (2
        /// or 4) that no later branch in this method tests.
        /// </summary>
        public override void Update()
        {
            if (iPhase == 1) //sealing
            {
                // The counter is incremented before the tests, so the first Update after
                // instruction 0 sees 1 and the first pair appears on the sixth call.
                iCounter++;
                // Pairs appear at ticks 6, 12, … 54, so the whole spawn sequence lasts 9 × iDelay
                // calls.
                int iDelay = 6;
                int iShakeAmount = 12;

                // Each step plays the rock sound, shakes the camera and adds one block per side.
                // It keeps the effect returned by _EffectMaster_AddEffect so that its render
                // component can be animated later.
                if (iCounter == iDelay)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    // Left blocks step down by 12 in y while x wobbles between 1058 and 1068.
                    // Right blocks step up by 12 from 413, so the two walls build in opposite
                    // directions.
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1065, 319), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1535, 413), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }

                if (iCounter == iDelay * 2)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1058, 331), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1537, 403), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }

                if (iCounter == iDelay * 3)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1067, 343), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1544, 391), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }

                if (iCounter == iDelay * 4)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1060, 355), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1539, 379), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }

                if (iCounter == iDelay * 5)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1068, 367), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1543, 367), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }

                if (iCounter == iDelay * 6)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1063, 379), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1540, 355), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }

                if (iCounter == iDelay * 7)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1061, 391), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1537, 343), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }

                if (iCounter == iDelay * 8)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1068, 403), SortedAnimated.SortedAnimatedEffects._Blocks_StoneBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1542, 331), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmallVariant, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                }

                if (iCounter == iDelay * 9)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    lxBlocksLeft.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1065, 413), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    lxBlocksRight.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(1535, 319), SortedAnimated.SortedAnimatedEffects._Blocks_StoneSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // After the ninth pair at tick 54, phase 2 stops the counting. Both lists now
                    // hold nine entries each, which the unsealing indices 0–8 rely on.
                    iPhase = 2;
                }
            }

            // Unsealing replays the sealing timing. Block index i on both sides switches to
            // animation 2 at tick 6 × (i + 1), so blocks open in the same order they were placed.
            if (iPhase == 3) //unsealing
            {
                iCounter++;
                int iDelay = 6;
                // The shake here is 8, smaller than the 12 used while sealing.
                int iShakeAmount = 8;

                if (iCounter == iDelay)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    
                    (lxBlocksLeft[0].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[0].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
                if (iCounter == iDelay * 2)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    
                    (lxBlocksLeft[1].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[1].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
                if (iCounter == iDelay * 3)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    
                    (lxBlocksLeft[2].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[2].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
                if (iCounter == iDelay * 4)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    
                    (lxBlocksLeft[3].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[3].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
                if (iCounter == iDelay * 5)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    
                    (lxBlocksLeft[4].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[4].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
                if (iCounter == iDelay * 6)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    
                    (lxBlocksLeft[5].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[5].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
                if (iCounter == iDelay * 7)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    
                    (lxBlocksLeft[6].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[6].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
                if (iCounter == iDelay * 8)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    
                    (lxBlocksLeft[7].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[7].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
                // Tick 54 opens the last pair, index 8, which is the ninth block spawned on each
                // side.
                if (iCounter == iDelay * 9)
                {
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    Program.game.xCamera.SetShake(iShakeAmount);
                    
                    (lxBlocksLeft[8].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[8].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);

                    // Phase 4 is terminal here. Instruction 0 needs phase 0 and instruction 1
                    // needs phase 2 or less, so neither can run again.
                    iPhase = 4;
                }
            }

            // Instruction 2 has already switched right blocks 1 and 2 to animation 2. This branch
            // shakes at tick 5, and at tick 70 it switches those two blocks to animation 0 and
            // returns to phase 2, unless instruction 3 ends the phase first.
            if (iPhase == 5) //seal close short
            {
                iCounter++;

                if (iCounter == 5)
                {
                    Program.game.xCamera.SetShake(8);
                }
                // Instruction 2 resets the counter to 0, so this fires on the 70th Update call
                // after it.
                if (iCounter == 70)
                {
                    Program.game.xCamera.SetShake(12);
                    Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                    (lxBlocksRight[1].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                    (lxBlocksRight[2].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);

                    // Returning to 2 rather than 4 keeps the room sealed, so instruction 1 can
                    // still unseal it later.
                    iPhase = 2;
                }
            }
        }

        /// <summary>
        /// Handles ids 0–3, and afParams is not read. The branches are separate ifs, but since
        /// byInstructionID never changes inside the method, at most one branch runs.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0) //seal entrance
            {
                // Sealing only starts from phase 0. A repeated instruction 0 does nothing, so the
                // colliders are registered only once.
                if (iPhase != 0)
                    return;

                Game1 g = Program.game;

                // The rectangle spans x 1043–1086 and y 283–431 (origin plus 43 by 148). This
                // covers the left block positions at x 1058–1068 and y 319–413.
                Collider g_left = new BoxCollider(new Rectangle(1043, 283, 43, 148));
                g_left.ibitLayers = Utility.CreateIntMask(1);
                g.xCollisionMaster.RegisterStaticCollider(g_left);
                left = g_left;

                // Spans x 1520–1563 and y 283–431, covering the right block positions at x
                // 1535–1544.
                Collider g_right = new BoxCollider(new Rectangle(1520, 283, 43, 148));
                g_right.ibitLayers = Utility.CreateIntMask(1);
                g.xCollisionMaster.RegisterStaticCollider(g_right);
                right = g_right;

                // Collision blocks passage at once, while the visible blocks arrive over the next
                // 54 Update calls.
                iPhase = 1;
                iCounter = 0;
            }

            if (byInstructionID == 1) //unseal entrance
            {
                // Unsealing is accepted in phases 0, 1 and 2. It is ignored during unsealing,
                // after it, and during the short close sequence (phase 5).
                if (iPhase > 2)
                    return;

                Game1 g = Program.game;

                // Both colliders are removed immediately, before the opening animation plays, so
                // passage reopens at the start of phase 3.
                g.xCollisionMaster.UnregisterCollider(left);
                g.xCollisionMaster.UnregisterCollider(right);

                iPhase = 3;
                // The counter restarts so that block index 0 opens six calls from now.
                iCounter = 0;
            }

            if (byInstructionID == 2) //fake boss battle
            {
                // There is no phase check here. The code indexes right entries 1 and 2, so the
                // right list needs at least three blocks, which exist once sealing has passed tick
                // 18.
                Program.game.xCamera.SetShake(8);
                Program.game.xSoundSystem.PlayCue("GravelRockMove", Program.game.xLocalPlayer.xEntity.xTransform);
                (lxBlocksRight[1].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                (lxBlocksRight[2].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);

                // Handing over to phase 5 with the counter at 0 lets Update time the shake at tick
                // 5 and the close at tick 70.
                iPhase = 5;
                iCounter = 0;
            }

            if (byInstructionID == 3) //fake boss battle done
            {
                // Ignored unless the short close sequence is running, so it can't change the
                // animation of blocks in any other phase.
                if (iPhase != 5)
                    return;

                (lxBlocksRight[1].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                (lxBlocksRight[2].xRenderComponent as AnimatedRenderComponent).SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                // Moving to phase 2 before tick 70 stops the phase 5 branch. The two blocks
                // therefore keep animation 1 and never get the animation 0 switch. The counter is
                // left as is because phase 2 does not read it.
                iPhase = 2;
            }
        }
    }
}
