/*
 * Drives a travelling line of ice spikes: an effect object walks from its start point in one of
 * four directions and leaves short-lived animated spike and frost-path effects behind it. The
 * constructor sets the direction, step length, spike budget, render height and charge level, and
 * attaches a cloned sphere collider to the effect's transform. Update counts calls, and on every
 * third call it takes three steps. Each step spends one unit of the budget and spawns either a
 * regular spike plus trail, or a single end spike when the budget hits zero. It flags the effect
 * for destruction once the budget goes negative. A movement collision with nothing, or with an
 * EntityShell, ends the effect early.
 */
using System;
using Microsoft.Xna.Framework;
namespace SoG
{
    /// <summary>
    /// One instance is one moving spike emitter. Its counters persist across Update calls and feed
    /// every sprite choice, so the order in which they are advanced inside a step decides which
    /// sprite, offset and animation each spike gets.
    /// </summary>
    public class SpellEffect_IceSpikes : IEffect
    {
        public string sAsset;
        public int iFrameCount;
        public float fTargetYOffset;
        public bool bEnded;
        public int iEndCounter;
        /// <summary>
        /// Distance moved per step, not per Update. Three steps run back to back on every third
        /// call, so a velocity of 4 moves the emitter 12 units per burst and nothing in between.
        /// </summary>
        public float fVelocity;
        /// <summary>
        /// Step vector built from byDir in the constructor. The spike layout itself is chosen by
        /// comparing byDir, not by this vector.
        /// </summary>
        public Vector2 v2Direction;
        /// <summary>
        /// Compared against the four AnimationDirection values with separate ifs. A value matching
        /// none of them still moves and spends budget each step but spawns nothing and leaves
        /// iCreatedSpikes unchanged.
        /// </summary>
        public byte byDir;

        /// <summary>
        /// Counts Update calls since the last burst. Reaching 3 triggers a burst and resets it to
        /// 0.
        /// </summary>
        public int iBetweenSpikes;
        /// <summary>
        /// Counts regular steps taken in one of the four directions; the end spike does not add to
        /// it. In Up and Down its parity picks animation 3 (even) or 1 (odd). In Right and Left a
        /// value of 3 mod 4 switches that step to the C/E/G sprite set.
        /// </summary>
        public int iCreatedSpikes;
        /// <summary>
        /// Advanced modulo 3 before each step, so from 0 it runs 1, 2, 0, 1, ... It staggers the
        /// spike and trail sideways across the path, and each time it comes back to 0 an extra
        /// FrostPathB is added.
        /// </summary>
        public int iSpikeLolThingy;

        /// <summary>
        /// Clone of the caller's collider, bound to this effect's transform and owned by this
        /// effect. The constructor registers it as a ghost collider; Destroy and the out-of-budget
        /// branch of Update pass it to UnregisterMovementCollider.
        /// </summary>
        public SphereCollider colMovemenet;

        /// <summary>
        /// Remaining spike budget; the constructor replaces the default of 10. Each step decrements
        /// it before testing, so a value of N gives N-1 regular steps, one end step at 0 and
        /// destruction at -1. With 0, the first step already destroys and nothing spawns.
        /// </summary>
        public int iNumberOfSpikes = 10;

        /// <summary>
        /// Spike size tier; the constructor replaces this default. Above 2 it enables the Big
        /// sprites. Exactly 4 enables Biggest sprites, and in Right and Left it makes the steps
        /// with 1 or 2 spikes left spawn no spike sprite.
        /// </summary>
        public int iChargeLevel = 1;
        /// <summary>
        /// Counts only A and B picks from the three-way roll; D and C/E/G picks leave it alone.
        /// Big() and Bigger() read it right after the increment.
        /// </summary>
        public int iBigies;

        /// <summary>
        /// When false, the step that brings the budget to 0 still moves but spawns nothing. No code
        /// in this class sets it.
        /// </summary>
        public bool bSpawnEndSpike = true;

        /// <summary>
        /// Copied to fVirtualHeight of every spike sprite. Frost path effects are added without
        /// keeping a reference and do not receive it.
        /// </summary>
        public float fHeightLol;


        public override IEffect Clone()
        {
            return null;
        }

        /// <summary>
        /// Builds the emitter at v2Position. The collider passed in must clone to a SphereCollider,
        /// or the cast throws InvalidCastException before anything is registered.
        /// </summary>
        public SpellEffect_IceSpikes(Vector2 v2Position, byte byDirection, float p_fVelocity, int p_iNumberOfSpikes, Collider colLol,float p_fHeight,int iChargeLevel)
        {
            xTransform = new TransformComponent(v2Position);
            fVelocity = p_fVelocity;
            byDir = byDirection;
            // The direction byte is kept as well, because Update and LolBoll branch on byDir while
            // only movement uses this vector.
            v2Direction = Utility.AnimationDirectionToVector2(byDir);
            iNumberOfSpikes = p_iNumberOfSpikes;

            // The clone is tied to the new transform, so it has to be made after xTransform
            // exists.
            colMovemenet = (SphereCollider)colLol.Clone(xTransform);
            // Marks this effect as owner so collisions on the clone are routed to
            // OnMovementCollision.
            colMovemenet.xOwnerObject = this;

            // Registered as a ghost collider here, while teardown goes through
            // UnregisterMovementCollider.
            Program.GetTheGame().xCollisionMaster.RegisterGhostCollider(colMovemenet);

            fHeightLol = p_fHeight;

            this.iChargeLevel = iChargeLevel;
        }

        /// <summary>
        /// True when iBigies is even, including 0. After increments 1, 2, 3, 4 it answers false,
        /// true, false, true.
        /// </summary>
        bool Big()
        {
            if(iBigies %2 == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when iBigies is a multiple of 3. Callers test it after Big, so at iBigies 6 both
        /// hold and the Biggest sprite wins.
        /// </summary>
        bool Bigger()
        {
            if (iBigies % 3 == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Releases the movement collider. Spawned spike and frost sprites are separate effects and
        /// are not touched here.
        /// </summary>
        public override void Destroy()
        {
            Program.game.xCollisionMaster.UnregisterMovementCollider(colMovemenet);
        }

        /// <summary>
        /// Emits nothing on two of every three calls. On the third call it runs three steps in a
        /// row, so per burst the emitter moves three times and the budget drops by 3. For a budget
        /// of 10 the counts per step are 9,8,7 / 6,5,4 / 3,2,1 / 0,-1,-2: nine regular spikes, one
        /// end spike, then destruction on the twelfth call.
        /// </summary>
        public override void Update()
        {
            // Records the position from before this call's movement, so v2ServerPos trails v2Pos
            // by whatever the burst below adds.
            xTransform.v2ServerPos = xTransform.v2Pos;

            iBetweenSpikes++;
            // Reached on calls 3, 6, 9 and so on, because the counter is reset inside the loop.
            if (iBetweenSpikes >= 3)
            {
                // Three steps per burst; each one moves, spends budget, may spawn, and may end the
                // effect.
                for (int i = 0; i < 3; i++)
                {
                    // Movement comes before spawning, so the first spike already appears one step
                    // away from the start position.
                    xTransform.v2Pos += v2Direction * fVelocity;

                    iBetweenSpikes = 0;
                    // Decremented first; the tests below see the count left after this step.
                    iNumberOfSpikes--;
                    if (iNumberOfSpikes >= 0)
                    {
                        // All random choices in this step draw from the game's shared
                        // randomInVisual generator.
                        Random rand = Program.GetTheGame().randomInVisual;
                        // Advanced before any use, so the very first step uses 1 and the sideways
                        // stagger is +0, -2 or +2 depending on the direction formula.
                        iSpikeLolThingy = (iSpikeLolThingy + 1) % 3;

                        bool bIsBar = false;

                        // With charge 4 and remaining count 1 or 2, Right and Left spawn no spike
                        // sprite but still run LolBoll and count the step. Up and Down never read
                        // this flag.
                        if (iChargeLevel == 4)
                        {
                            if (iNumberOfSpikes > 0 && iNumberOfSpikes < 3)
                            {
                                bIsBar = true;
                            }
                        }

                        // Budget still positive after this step means a regular spike. Exactly 0
                        // falls to the end-spike branch below. Negative counts skip both and only
                        // reach the destroy check.
                        if (iNumberOfSpikes >= 1)
                        {
                            if (byDir == AnimationDirection.Up)
                            {
                                // Three-way roll: 0 gives an A-family sprite, 1 gives a B-family
                                // sprite, 2 gives D.
                                int ay = rand.Next(3);

                                // Animation index 3 on even created counts, 1 on odd. The count is
                                // read before this step's increment, so the first Up spike uses 3.
                                ushort swag = 1;
                                if (iCreatedSpikes % 2 == 0)
                                {
                                    swag = 3;
                                }

                                if (ay == 0)
                                {
                                    // Only A and B picks advance the size counter, and they do so
                                    // before Big and Bigger read it.
                                    iBigies++;

                                    SortedAnimated.SortedAnimatedEffects typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeA;

                                    // Charge 3 or 4 can swap to Big on even counts. Example:
                                    // charge 3 with iBigies 4 gives IceSpikeBigA; with iBigies 5
                                    // it stays IceSpikeA.
                                    if (iChargeLevel > 2)
                                    {
                                        if (Big())
                                        {
                                            typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBigA;
                                        }
                                    }

                                    // Charge 4 checks Bigger after Big, so a multiple of 3
                                    // overrides any Big choice. Both A and B picks then become
                                    // IceSpikeBiggestA.
                                    if (iChargeLevel == 4)
                                    {
                                        if (Bigger())
                                        {
                                            typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBiggestA;
                                        }
                                    }

                                    //AddSpike
                                    SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(-2 + iSpikeLolThingy * 2, 0), typeLol, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                    ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(swag, Animation.CancelOptions.RestartIfPlaying);
                                    // Every spike sprite gets the caster's height so it renders at
                                    // the same virtual elevation.
                                    lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                }
                                else if (ay == 1)
                                {
                                    iBigies++;

                                    SortedAnimated.SortedAnimatedEffects typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeB;

                                    if (iChargeLevel > 2)
                                    {
                                        if (Big())
                                        {
                                            typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBigB;
                                        }
                                    }

                                    if (iChargeLevel == 4)
                                    {
                                        if (Bigger())
                                        {
                                            typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBiggestA;
                                        }
                                    }

                                    //AddSpike
                                    SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(-2 + iSpikeLolThingy * 2, 0), typeLol, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                    ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(swag, Animation.CancelOptions.RestartIfPlaying);
                                    lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                }
                                else if (ay == 2)
                                {
                                    //AddSpike
                                    SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(-2 + iSpikeLolThingy * 2, 0), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeD, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                    ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(swag, Animation.CancelOptions.RestartIfPlaying);
                                    lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                }

                                // Adds one trail sprite for this step. It draws two more random
                                // numbers, so it runs after the spike roll to keep the draw order
                                // fixed.
                                LolBoll(rand);

                                // Counted after the sprite is chosen, so the next step's parity
                                // and mod-4 tests see the new value.
                                iCreatedSpikes++;
                                // Every third step, when the stagger wraps to 0, adds an extra
                                // FrostPathB at x-2, y+8 from the emitter.
                                if (iSpikeLolThingy == 0)
                                {
                                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(2, -8), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathB, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                }
                            }
                            // Horizontal paths stagger spikes along y instead of x: offsets are 0,
                            // -3 or -6 in y for stagger 0, 1, 2.
                            if (byDir == AnimationDirection.Right)
                            {
                                // Skips only the spike sprite; the trail and the step count below
                                // still happen for this step.
                                if (bIsBar == false)
                                {
                                    // One step in four (created counts 3, 7, 11, ...) uses the
                                    // C/E/G set, placed 3 units ahead in x. Example: stagger 2
                                    // puts it at x+3, y-6.
                                    if (iCreatedSpikes % 4 == 3)
                                    {
                                        int ay = rand.Next(3);

                                        if (ay == 0)
                                        {
                                            //AddSpike
                                            SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(-3, iSpikeLolThingy * 3), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                            ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                                            lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                        }
                                        else if (ay == 1)
                                        {
                                            //AddSpike
                                            SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(-3, iSpikeLolThingy * 3), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeE, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                            ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                                            lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                        }
                                        else if (ay == 2)
                                        {
                                            //AddSpike
                                            SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(-3, iSpikeLolThingy * 3), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeG, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                            ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                                            lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                        }
                                    }
                                    else
                                    {
                                        // The other three steps in four use the same A/B/D and
                                        // Big/Biggest rules as the vertical paths, without the x
                                        // shift.
                                        int ay = rand.Next(3);

                                        if (ay == 0)
                                        {
                                            iBigies++;

                                            SortedAnimated.SortedAnimatedEffects typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeA;

                                            if (iChargeLevel > 2)
                                            {
                                                if (Big())
                                                {
                                                    typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBigA;
                                                }
                                            }

                                            if (iChargeLevel == 4)
                                            {
                                                if (Bigger())
                                                {
                                                    typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBiggestA;
                                                }
                                            }

                                            //AddSpike
                                            SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(0, iSpikeLolThingy * 3), typeLol, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                            ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                                            lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                        }
                                        else if (ay == 1)
                                        {
                                            iBigies++;

                                            SortedAnimated.SortedAnimatedEffects typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeB;

                                            if (iChargeLevel > 2)
                                            {
                                                if (Big())
                                                {
                                                    typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBigB;
                                                }
                                            }

                                            if (iChargeLevel == 4)
                                            {
                                                if (Bigger())
                                                {
                                                    typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBiggestA;
                                                }
                                            }

                                            //AddSpike
                                            SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(0, iSpikeLolThingy * 3), typeLol, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                            ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                                            lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                        }
                                        else if (ay == 2)
                                        {
                                            //AddSpike
                                            SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(0, iSpikeLolThingy * 3), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeD, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                            ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                                            lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                        }
                                    }
                                }

                                // Runs even when bIsBar suppressed the spike, so a charge-4 path
                                // keeps its trail to the end.
                                LolBoll(rand);

                                iCreatedSpikes++;
                                if (iSpikeLolThingy == 0)
                                {
                                    // The wrap-around extra trail sits 8 units ahead in x and 6 up
                                    // in y.
                                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(-8, 6), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathB, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                }
                            }
                            // Same layout as Up, except the extra FrostPathB lands at y-8 instead
                            // of y+8.
                            if (byDir == AnimationDirection.Down)
                            {
                                int ay = rand.Next(3);

                                ushort swag = 1;
                                if (iCreatedSpikes % 2 == 0)
                                {
                                    swag = 3;
                                }

                                if (ay == 0)
                                {
                                    iBigies++;

                                    SortedAnimated.SortedAnimatedEffects typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeA;

                                    if (iChargeLevel > 2)
                                    {
                                        if (Big())
                                        {
                                            typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBigA;
                                        }
                                    }

                                    if (iChargeLevel == 4)
                                    {
                                        if (Bigger())
                                        {
                                            typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBiggestA;
                                        }
                                    }

                                    //AddSpike
                                    SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(-2 + iSpikeLolThingy * 2, 0), typeLol, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                    ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(swag, Animation.CancelOptions.RestartIfPlaying);
                                    lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                }
                                else if (ay == 1)
                                {
                                    iBigies++;

                                    SortedAnimated.SortedAnimatedEffects typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeB;

                                    if (iChargeLevel > 2)
                                    {
                                        if (Big())
                                        {
                                            typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBigB;
                                        }
                                    }

                                    if (iChargeLevel == 4)
                                    {
                                        if (Bigger())
                                        {
                                            typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBiggestA;
                                        }
                                    }

                                    //AddSpike
                                    SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(-2 + iSpikeLolThingy * 2, 0), typeLol, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                    ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(swag, Animation.CancelOptions.RestartIfPlaying);
                                    lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                }
                                else if (ay == 2)
                                {
                                    //AddSpike
                                    SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(-2 + iSpikeLolThingy * 2, 0), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeD, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                    ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(swag, Animation.CancelOptions.RestartIfPlaying);
                                    lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                }

                                LolBoll(rand);

                                iCreatedSpikes++;
                                if (iSpikeLolThingy == 0)
                                {
                                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(2, 8), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathB, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                }
                            }
                            // Mirror of Right: C/E/G sprites are shifted 3 units back in x, the
                            // extra trail sits at x-8, and every sprite plays animation 3 instead
                            // of 1.
                            if (byDir == AnimationDirection.Left)
                            {
                                if (bIsBar == false)
                                {
                                    // The same mod-4 rule as Right, read from the shared created
                                    // count.
                                    if (iCreatedSpikes % 4 == 3)
                                    {
                                        int ay = rand.Next(3);

                                        if (ay == 0)
                                        {
                                            //AddSpike
                                            SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(3, iSpikeLolThingy * 3), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeC, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                            ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
                                            lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                        }
                                        else if (ay == 1)
                                        {
                                            //AddSpike
                                            SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(3, iSpikeLolThingy * 3), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeE, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                            ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
                                            lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                        }
                                        else if (ay == 2)
                                        {
                                            //AddSpike
                                            SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(3, iSpikeLolThingy * 3), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeG, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                            ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
                                            lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                        }
                                    }
                                    else
                                    {
                                        int ay = rand.Next(3);

                                        if (ay == 0)
                                        {
                                            iBigies++;

                                            SortedAnimated.SortedAnimatedEffects typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeA;

                                            if (iChargeLevel > 2)
                                            {
                                                if (Big())
                                                {
                                                    typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBigA;
                                                }
                                            }

                                            if (iChargeLevel == 4)
                                            {
                                                if (Bigger())
                                                {
                                                    typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBiggestA;
                                                }
                                            }

                                            //AddSpike
                                            SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(0, iSpikeLolThingy * 3), typeLol, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                            ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
                                            lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                        }
                                        else if (ay == 1)
                                        {
                                            iBigies++;

                                            SortedAnimated.SortedAnimatedEffects typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeB;

                                            if (iChargeLevel > 2)
                                            {
                                                if (Big())
                                                {
                                                    typeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBigB;
                                                }
                                            }

                                            if (iChargeLevel == 4)
                                            {
                                                if (Bigger())
                                                {
                                                    typeLol= SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBiggestA;                                               
                                                }
                                            }

                                            //AddSpike
                                            SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(0, iSpikeLolThingy * 3), typeLol, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                            ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
                                            lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                        }
                                        else if (ay == 2)
                                        {
                                            //AddSpike
                                            SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(0, iSpikeLolThingy * 3), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeD, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                            ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
                                            lol.xRenderComponent.fVirtualHeight = fHeightLol;
                                        }
                                    }
                                }

                                LolBoll(rand);

                                iCreatedSpikes++;
                                if (iSpikeLolThingy == 0)
                                {
                                    Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(8, 6), SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathB, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                }
                            }
                        }
                        else
                        {
                            // The end step spawns exactly one sprite with a fixed type; it does
                            // not roll, call LolBoll or advance iCreatedSpikes.
                            if (bSpawnEndSpike)
                            {
                                // Sprite is IceSpikeA, or IceSpikeBigA for charge above 2, placed
                                // at the emitter with no stagger. The animation still follows the
                                // parity of the created count.
                                if (byDir == AnimationDirection.Up)
                                {
                                    ushort swag = 1;
                                    if (iCreatedSpikes % 2 == 0)
                                    {
                                        swag = 3;
                                    }

                                    SortedAnimated.SortedAnimatedEffects TypeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeA;

                                    if (iChargeLevel > 2)
                                    {
                                        TypeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBigA;
                                    }

                                    //AddSpike
                                    SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(0, 0), TypeLol, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                    ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(swag, Animation.CancelOptions.RestartIfPlaying);
                                    lol.xRenderComponent.fVirtualHeight = fHeightLol;

                                }
                                // For Right the order matters: charge 4 is tested first, so it
                                // gets IceSpikeBiggestB and charge 3 falls through to
                                // IceSpikeBigF.
                                if (byDir == AnimationDirection.Right)
                                {
                                    SortedAnimated.SortedAnimatedEffects TypeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeF;

                                    if(iChargeLevel == 4)
                                    {
                                        // This moves the emitter itself, not just the sprite, so
                                        // the shift stays on xTransform for any later step in this
                                        // burst. The sprite lands at y+6 from the pre-shift
                                        // position.
                                        xTransform.v2Pos += new Vector2(0, 8);
                                        TypeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBiggestB;
                                    }
                                    else if (iChargeLevel > 2)
                                    {
                                        TypeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBigF;
                                    }

                                    //AddSpike
                                    SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(0, 2), TypeLol, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                    ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                                    lol.xRenderComponent.fVirtualHeight = fHeightLol;

                                }
                                // Same end-spike rule as Up.
                                if (byDir == AnimationDirection.Down)
                                {
                                    ushort swag = 1;
                                    if (iCreatedSpikes % 2 == 0)
                                    {
                                        swag = 3;
                                    }

                                    SortedAnimated.SortedAnimatedEffects TypeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeA;

                                    if (iChargeLevel > 2)
                                    {
                                        TypeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBigA;
                                    }

                                    //AddSpike
                                    SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(0, 0), TypeLol, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                    ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(swag, Animation.CancelOptions.RestartIfPlaying);
                                    lol.xRenderComponent.fVirtualHeight = fHeightLol;

                                }
                                // Mirror of Right with animation 3. Here the charge-4 shift is 4
                                // units up, so the sprite lands at y-6.
                                if (byDir == AnimationDirection.Left)
                                {
                                    SortedAnimated.SortedAnimatedEffects TypeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeF;

                                    if (iChargeLevel == 4)
                                    {
                                        xTransform.v2Pos -= new Vector2(0, 4);
                                        TypeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBiggestB;
                                    }
                                    else if (iChargeLevel > 2)
                                    {
                                        TypeLol = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_IceSpikeBigF;
                                    }

                                    //AddSpike
                                    SortedAnimated lol = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(0, 2), TypeLol, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                                    ((AnimatedRenderComponent)lol.xRenderComponent).SwitchAnimation(3, Animation.CancelOptions.RestartIfPlaying);
                                    lol.xRenderComponent.fVirtualHeight = fHeightLol;

                                }
                            }                        
                        }
                    }

                    // Tested after every step, so a burst can end partway through. With a budget
                    // of 10, the fourth burst spawns the end spike on step one, flags on step two,
                    // and step three still moves the transform.
                    if (iNumberOfSpikes < 0)
                    {
                        // Only flags the effect for removal. The loop keeps running until the
                        // burst's three steps are done.
                        bToBeDestroyed = true;
                        Program.game.xCollisionMaster.UnregisterMovementCollider(colMovemenet);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one frost trail sprite beside the current position. A coin flip picks FrostPathA or
        /// FrostPathB, then a 0..2 jitter is added to the stagger offset. For Up with stagger 1 and
        /// jitter 2, the x offset is -3+2+2 = 1, so the trail sits at x-1, y+8.
        /// </summary>
        public void LolBoll(Random Kaktus)
        {
            SortedAnimated.SortedAnimatedEffects ar = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathB;

            // This draw always happens before the jitter draw, whatever the direction, so each
            // call takes two numbers from the shared generator when byDir matches a direction.
            if(Kaktus.Next(2) == 0)
            {
                ar = SortedAnimated.SortedAnimatedEffects._SpellEffects_Ice_FrostPathA;
            }

            // Vertical paths put the trail 8 units behind in y and spread it from x+3 to x-3.
            if (byDir == AnimationDirection.Up)
            {
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(-3 + iSpikeLolThingy * 2 + Kaktus.Next(3), 8),
                ar, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                return;
            }
            // Horizontal paths put the trail 8 units along x and spread it from y down to y-6.
            if (byDir == AnimationDirection.Right)
            {
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(-8, (iSpikeLolThingy * 2 + Kaktus.Next(3))),
                ar, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                return;
            }
            if (byDir == AnimationDirection.Down)
            {
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(-3 + iSpikeLolThingy * 2 + Kaktus.Next(3), -8),
                ar, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                return;
            }
            if (byDir == AnimationDirection.Left)
            {
                Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos - new Vector2(8, (iSpikeLolThingy * 2 + Kaktus.Next(3))),
                ar, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                return;
            }
        }

        /// <summary>
        /// Ends the effect only when the other side has no entity or is an EntityShell. Hits on
        /// other entity types let the spikes keep going.
        /// </summary>
        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            IEntity lol = xCollisionData.xOtherEntity;
            if (lol == null || lol.enEntityType == IEntity.EntityType.EntityShell)
            {
                // Only sets the flag; the collider is not unregistered here.
                bToBeDestroyed = true;
            }
        }
    }
}
