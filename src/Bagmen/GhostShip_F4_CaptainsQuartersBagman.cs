/*
 * Runs Captain Bones' spell sequence as a per-frame timeline, and adds an optional pass that draws
 * tinted ghost copies of several sprites. Cutscene instructions arrive through OnInstruction.
 * Instruction 1 sets iBonesState and zeroes its counter. Update then advances that counter one
 * frame at a time: it fades in a full-screen black rectangle, shakes the camera, spawns particles,
 * plays Bones' lines and finally clears the cutscene's bBreak flag. Instruction 2 puts Bones and
 * the blackness back at rest, and instruction 5 queues an animation switch that Update applies on
 * a frame boundary. When iRenderState is positive, Render draws jittered, tinted copies of the
 * moon, Bones and every player.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Bagmen
{
    public class GhostShip_F4_CaptainsQuartersBagman : Bagman
    {
        /// <summary>
        /// Counts frames since the current Bones state began; each state starts it again from 0.
        /// </summary>
        public int iBonesSpellCastCounter = 0;
        /// <summary>
        /// 0 is idle, 1 is the blackening and shaking phase, and 2 is the speaking and fade-back
        /// phase; instruction 2 sets 10, which no branch of Update handles, so only the counter
        /// moves.
        /// </summary>
        public int iBonesState = 0;
        /// <summary>
        /// Holds an animation id that Update has yet to apply; 0 means nothing is pending.
        /// </summary>
        public ushort iTurnBones;
        public Enemy xBones;

        public StaticRenderComponent rcMoon;
        public RectangleRenderComponent rcBlackness;
        public DelegateRenderComponent rcDelegate;
        /// <summary>
        /// A value above 0 turns on the ghost pass in Render, picks the Random seed there and sets
        /// how often the jitter changes; Update clears it when iRenderCounter reaches 30.
        /// </summary>
        public int iRenderState = 0;
        public int iRenderCounter = 0;
        public bool bWannaLookUp;

        public override void OnAdd()
        {
            // Builds a screen-sized black overlay at alpha 0 without registering it; the spell
            // timeline registers it at frame 10 and then raises its alpha.
            rcBlackness = new RectangleRenderComponent(
            new Rectangle(0, 0, 640, 360), Color.Black);
            rcBlackness.xTransform = new TransformComponent(CAS.Camera.v2TopLeft);
            rcBlackness.fVirtualHeight = 1000f;
            rcBlackness.fAlpha = 0f;
        }

        public void Render(SpriteBatch spriteBatch)
        {
            if (iRenderState == 0)
            {
                return;
            }
            if (iRenderState > 0)
            {
                // Seeding with the state and then discarding iRenderCounter / (4 - iRenderState)
                // values keeps the jitter still for (4 - iRenderState) frames at a time. For
                // example, with state 2 the counters 8 and 9 both skip 4 values and draw identical
                // copies, while counter 10 skips 5.
                Random rand = new System.Random(iRenderState);
                int iTimes = iRenderCounter / (4 - iRenderState);
                for (int i = 0; i < iTimes; i++)
                {
                    rand.Next();
                }
                Color xColor = RandomColor(rand);
                // Each component's alpha is saved, overwritten for the half-transparent copy and
                // put back afterwards, while colour is reset to white and the offset to zero.
                // rand.Next(20) gives 0 to 19, so each copy shifts by -10 to 9 pixels on each
                // axis.
                float fAlpha = this.rcMoon.fAlpha;
                this.rcMoon.cColor = xColor;
                this.rcMoon.fAlpha = 0.5f;
                this.rcMoon.v2OffsetRenderPos = new Vector2(-10 + rand.Next(20), -10 + rand.Next(20));
                rcMoon.Render(spriteBatch);
                this.rcMoon.cColor = Color.White;
                this.rcMoon.fAlpha = fAlpha;
                this.rcMoon.v2OffsetRenderPos = Vector2.Zero;

                xColor = RandomColor(rand);
                fAlpha = this.xBones.xRenderComponent.fAlpha;
                this.xBones.xRenderComponent.cColor = xColor;
                this.xBones.xRenderComponent.fAlpha = 0.5f;
                this.xBones.xRenderComponent.v2OffsetRenderPos = new Vector2(-10 + rand.Next(20), -10 + rand.Next(20));
                xBones.xRenderComponent.Render(spriteBatch);
                this.xBones.xRenderComponent.cColor = Color.White;
                this.xBones.xRenderComponent.fAlpha = fAlpha;
                this.xBones.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;

                // Players draw their colours and offsets from the same sequence after the moon and
                // Bones, so the enumeration order of dixPlayers decides which player gets which
                // values.
                foreach (PlayerView view in Program.game.dixPlayers.Values)
                {
                    xColor = RandomColor(rand);
                    fAlpha = view.xEntity.xRenderComponent.fAlpha;
                    view.xEntity.xRenderComponent.cColor = xColor;
                    view.xEntity.xRenderComponent.fAlpha = 0.5f;
                    view.xEntity.xRenderComponent.v2OffsetRenderPos = new Vector2(-10 + rand.Next(20), -10 + rand.Next(20));
                    view.xEntity.xRenderComponent.Render(spriteBatch);
                    // Player colour is reset to white after the ghost copy is
                    // drawn.
                    view.xEntity.xRenderComponent.cColor = Color.White;
                    view.xEntity.xRenderComponent.fAlpha = fAlpha;
                    view.xEntity.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                }
            }
        }

        /// <summary>
        /// Maps one rand.Next(3) draw to red for 0, blue for 1 and green for 2, so each colour is
        /// equally likely and the caller's sequence advances by exactly one.
        /// </summary>
        public Color RandomColor(Random rand)
        {
            int iColor = rand.Next(3);
            if (iColor == 0)
                return Color.Red;
            if (iColor == 1)
                return Color.Blue;
            return Color.Green;
        }

        public override void Update()
        {
            // Instruction 5 only stores the id; the switch waits until Bones' current animation
            // shows frame 1, then goes to every part through CaptainBonesAI and clears the
            // request.
            if (iTurnBones > 0)
            {
                if (this.xBones.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 1)
                {
                    ((((xBones.xBehaviour as Behaviours.CaptainBonesAI))))
                        .SwitchAnimationInAll(iTurnBones, false);
                    iTurnBones = 0;
                }
            }
            
            if (iRenderState > 0)
            {
                // Counts frames of the ghost pass; at exactly 30 it clears iRenderState, which
                // stops both this counting and Render.
                this.iRenderCounter++;
                if (iRenderCounter == 30)
                {
                    iRenderState = 0;

                }
            }
            if (iBonesState > 0)
            {
                iBonesSpellCastCounter++;

                if (iBonesState == 1)
                {
                    // Timeline in frames since instruction 1: the blackness and sounds start at
                    // 10, the screen fades to full black over 10–100, shaking and particles run
                    // over 100–205, Bones' animation 500 starts at 225, and state 2 takes over at
                    // 253.
                    int iStartEffectTime = 10;
                    int iTimeToBlacken = 90;

                    if (iBonesSpellCastCounter == iStartEffectTime)
                    {

                        // The blackness is registered on this one frame only and stays registered
                        // afterwards; every later fade works through its alpha.
                        Program.game.xRenderMaster.RegisterSortedRenderComponent(rcBlackness);
                        CAS.SoundSystem.PlayInterfaceCue("CaptainBonesBlackFade");
                        CAS.SoundSystem.StopSong(60);
                    }

                    if (iBonesSpellCastCounter == iStartEffectTime + 100)
                    {
                        CAS.SoundSystem.PlayInterfaceCue("EchoOfMadness_DuoAppear");
                    }


                    
                    if (iBonesSpellCastCounter >= iStartEffectTime && iBonesSpellCastCounter <= iStartEffectTime + iTimeToBlacken)
                    {
                        // Alpha rises linearly from 0 at frame 10 to 1 at frame 100; for example,
                        // frame 55 gives 45 / 90 = 0.5.
                        int iCounter = iBonesSpellCastCounter - iStartEffectTime;
                        rcBlackness.fAlpha = iCounter / (float)(iTimeToBlacken);
                    }

                    

                    int iStartShakingTime = iStartEffectTime + iTimeToBlacken;
                    int iTimeToShake = 105;
                    // This window opens on the frame the fade completes, so frame 100 writes both
                    // alpha 1 and a shake of 0.
                    if (iBonesSpellCastCounter >= iStartEffectTime + iTimeToBlacken && iBonesSpellCastCounter <= iStartShakingTime + iTimeToShake)
                    {
                        int iCounter = iBonesSpellCastCounter - (iStartEffectTime + iTimeToBlacken);

                        // The shake grows linearly to 40 and is truncated to an int; frame 152
                        // gives (int)(40 * 52 / 105) = 19.
                        CAS.Camera.SetShake((int)(40f * (iCounter / (float)(iTimeToShake))));


                        // Every sixth frame in the window spawns one particle. It starts 50 pixels
                        // out from a point 40 pixels above Bones, on the side opposite its random
                        // direction, and its velocity is that direction times 2, so it moves back
                        // toward the point.
                        if (iBonesSpellCastCounter % 6 == 0)
                        {
                            Vector2 v2Rand = Utility.RandomizeVector2Direction(CAS.RandomInVisual);

                            IEffect xEffect = Program.game._EffectMaster_AddEffect(
                                new _Effect_MovingAnimated(xBones.xTransform.v2Pos + new Vector2(0f, -40f) + (-v2Rand * 50f),
                                SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig,
                                v2Rand * 2f, 25, 2, 1f, RenderMaster.SubRenderLayer.Sorted));

                            // Virtual height 1700 is above the blackness's 1000, just as
                            // instruction 1 lifts Bones to 2000.
                            xEffect.xRenderComponent.fVirtualHeight = 1700f;
                        }
                    }

                    int iBringBonesBackTime = iStartEffectTime + iTimeToBlacken + iTimeToShake + 20;
                    if (iBonesSpellCastCounter == iBringBonesBackTime)
                    {
                        ((xBones.xBehaviour as Behaviours.CaptainBonesAI))
                               .SwitchAnimationInAll(500, true);

                              CAS.SoundSystem.PlayInterfaceCue("Ghost_Angry");
                    }

                    // At frame 253 the sequence switches to state 2 and restarts the counter from
                    // 0.
                    if (iBonesSpellCastCounter == iBringBonesBackTime + 28)
                    {
                        iBonesState = 2;
                        iBonesSpellCastCounter = 0;
                  
                    }
                }
                else if (iBonesState == 2)
                {
                    // State 2, counted from 0: the first line and a sound play at 8. At 100 come
                    // animation 502 and a 30-frame fade of the blackness from its current alpha.
                    // The second line appears at 120. At 200 come animation 503, bBreak cleared
                    // and Bones back at virtual height 0, after which state 2 holds with no
                    // further events.
                    if (iBonesSpellCastCounter == 8)
                    {
                         Program.game._EntityMaster_AddWatcher(
                new Watchers.ArbitraryChatBubble(
                    xBones.xTransform.v2Pos + new Vector2(3, -17),
                    "CaptainBones_Please01", true, 120, -1, false, false,
                    ChatbubbleRendercomponent.ChatTileSet.Regular,
                    "DialogueSnippets"), true);

                        CAS.SoundSystem.PlayInterfaceCue("Ghost_Rezz");
                    }

                    int iTime = 100;
                    if (iBonesSpellCastCounter == iTime)
                    {
                         xBones.xRenderComponent.SwitchAnimation(502);
                         Program.game._EntityMaster_AddWatcher(
                        new Watchers.FadeOutRenderComponent(rcBlackness,30, rcBlackness.fAlpha, 0f), true);
                    }

                    if (iBonesSpellCastCounter == iTime + 20)
                    {
                        Program.game._EntityMaster_AddWatcher(
                new Watchers.ArbitraryChatBubble(
                    xBones.xTransform.v2Pos + new Vector2(3, -21),
                    "CaptainBones_Please02", true, 120, -1, false, false,
                    ChatbubbleRendercomponent.ChatTileSet.Regular,
                    "DialogueSnippets"), true);
                    }


                    if (iBonesSpellCastCounter == iTime + 20 + 80)
                    {
                        xBones.xRenderComponent.SwitchAnimation(503);

                        Program.game.xCutsceneMaster.bBreak = false;
                        xBones.xRenderComponent.fVirtualHeight = 0f;
                    }
                }
            }
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            // Switches every part of Bones to the animation id in afParams[0] at once, then
            // refreshes head and sword.
            if (byInstructionID == 0)
            {
                ((xBones.xBehaviour as Behaviours.CaptainBonesAI))
                    .SwitchAnimationInAll((ushort)afParams[0], false);
                ((xBones.xBehaviour as Behaviours.CaptainBonesAI))
                    .UpdateHeadAndSword();
                return;
            }

            if (byInstructionID == 1)
            {
                // Starts the spell timeline at frame 0 and lifts Bones to virtual height 2000; the
                // behaviour's OnUpdate runs once straight away.
                iBonesState = 1;
                iBonesSpellCastCounter = 0;

                xBones.xRenderComponent.fVirtualHeight = 2000f;
                xBones.xBehaviour.OnUpdate();
                return;
            }

            if (byInstructionID == 2)
            {
                // Resets Bones' height, the blackness alpha and the state (state 10 runs no
                // timeline), then reuses instruction 0 to switch to animation 0; the blackness
                // stays registered but is invisible.
                xBones.xRenderComponent.fVirtualHeight = 0f;
                rcBlackness.fAlpha = 0f;
                iBonesState = 10;
                iBonesSpellCastCounter = 0;
                OnInstruction(0, 0f);

                return;
            }

            if (byInstructionID == 5)
            {
                // Deferred form of instruction 0, which Update applies when Bones' animation
                // reaches frame 1.
                iTurnBones = (ushort)afParams[0];
            }

            if (byInstructionID == 11)
            {
                Program.game._SpecialConditions_AddExamineIcon(
                       new Vector2(257, 283),
                       new Rectangle(202, 260, 265, 95), 1);
            }
        }
    }
}
