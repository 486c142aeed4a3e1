/*
 * Runs the scripted cutscenes for a headquarters level. OnInstruction takes a numbered instruction
 * with optional float parameters. It spawns effects, edits the level's phasing fields, zoning
 * fields and scene triggers, updates flags and quests, and selects an animation state through
 * iState. Update runs each frame and advances the active iState together with four timers that run
 * on their own: the woosh slide, the dragon damage flash, the fake spell orbs and the wall fire.
 * An instruction that starts a state resets iCounter to zero, and Update counts it up from there.
 * Some instructions rely on state left by earlier ones: 17, 46 and 47 use the overlay made by 16,
 * 51 uses the marker from 50, state 6 uses the NPC fetched by 20, and 4 and 8 undo field edits
 * made by 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

using SoG;
using Game1 = SoG.Game1;
using RenderMaster = SoG.RenderMaster;
using DynamicEnvironmentCodex = SoG.DynamicEnvironmentCodex;
using System.Windows.Forms;
using System.Xml.Serialization;
using Quests;

namespace Bagmen
{
    public class HQBagman : Bagman
    {
        /// <summary>
        /// Frame counter for the active iState, set back to 0 whenever an instruction or a
        /// finishing state changes iState. Instructions 33 and 35 leave it at 0 for the flame
        /// states.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Selects the scripted animation Update runs. 0 is idle, and -1 and 1 to 10 each have a
        /// branch. States 3, 8, 9 and 10 end only when an instruction sets another value.
        /// </summary>
        int iState;
        /// <summary>
        /// Holds whichever prop was spawned last by instructions 0, 5, 13, 15, 43, 60 or 61. States
        /// 1 and 5 lift this prop.
        /// </summary>
        SortedAnimated xAmulet;

        /// <summary>
        /// Position of the rising leaf trail in state 2. Instruction 10 seeds it at 15 units above
        /// Naniva.
        /// </summary>
        Vector2 v2NaviSpellProjectile = Vector2.Zero;
        /// <summary>
        /// Fake orbs launched by instruction 40. Update steps each one and drops it once it reports
        /// damage.
        /// </summary>
        List<_Spells_StaticTouchFake> lxFakeStaticBalls = new List<_Spells_StaticTouchFake>();
        /// <summary>
        /// iWooshState is the slide direction (1 or -1, 0 for off) and iWooshCounter counts its
        /// frames. iDragonDamageCounter counts down the frames left in the red flash.
        /// </summary>
        int iWooshState, iWooshCounter, iDragonDamageCounter;
        /// <summary>
        /// Zero means the wall fire is off. Instruction 48 sets it to 1, after which Update adds
        /// one each frame and emits a burst every 8 frames.
        /// </summary>
        int iSpawnTheFireBlazeCounter;
        /// <summary>
        /// Fire spawn points relative to the level. Update adds (3000, 1000) to each one before
        /// spawning.
        /// </summary>
        List<Vector2> lv2WallBurnSpots;

        /// <summary>
        /// Created lazily by instruction 16 and registered only once. Instructions 17, 42, 46 and
        /// 47 reuse it.
        /// </summary>
        OverlayRenderComponent rcDarkOverlay;
        /// <summary>
        /// Created on the first use of instruction 23. Instruction 24 returns early while it is
        /// still null.
        /// </summary>
        StaticRenderComponent rcManyYearsEarlier;
        /// <summary>
        /// Created by whichever of instructions 29 or 30 runs first, then reused for both slide
        /// directions.
        /// </summary>
        StaticRenderComponent rcFatWooshEffect;
        /// <summary>
        /// Instruction 53 saves each entry's active animation as a persistent value keyed "hqa"
        /// plus its index.
        /// </summary>
        public List<MultiDestructi> lxTheDestructibles = new List<MultiDestructi>();
        public SortedAnimated xQuestMarker;
        public StaticEnvironment xBakingSoda;
        /// <summary>
        /// Keyed by dialogue ID. CreateLinkedExamineIcon adds entries and UnlockExamineIcon removes
        /// them. Update calls OnTrigger on every value each frame.
        /// </summary>
        public Dictionary<string, ShowExamineIconTrigger> dsxExamineIcons = new Dictionary<string, ShowExamineIconTrigger>();
        /// <summary>
        /// The three cues are kept so instruction 56 can stop the one it started. Starting the same
        /// sound again replaces the stored reference.
        /// </summary>
        public SoundSystem.CueWrapper cueGoldDigSound;
        public SoundSystem.CueWrapper cueLoopingRoar;
        public SoundSystem.CueWrapper cueAfterburn;

        /// <summary>
        /// Fetched by instruction 20 and moved by state 6.
        /// </summary>
        NPC xBag;

        /// <summary>
        /// Set by CreateLinkedExamineIcon when the dialogue ID is
        /// "InsideIvysOffice_InspectCorrect01".
        /// </summary>
        public FlagInteractionTrigger xCorrectFlagInteract;

        public HQBagman()
        {
            // Eleven points that the wall fire burns at together. Each one gets random jitter per
            // burst.
            lv2WallBurnSpots = new List<Vector2>()
            {
            #region Locations
                new Vector2(0x0166,0x0169), //358,361
	            new Vector2(0x0161,0x015b), // 353,347
	            new Vector2(0x0167,0x0153), // 359,339
	            new Vector2(0x0185,0x0143), // 389,323
	            new Vector2(0x0190,0x0139), // 400,313
	            new Vector2(0x0199,0x00f5), // 409,245
	            new Vector2(0x01a6,0x00f2), // 422,242
	            new Vector2(0x01b3,0x00ef), // 435,239
	            new Vector2(0x01c4,0x00eb), // 452,235
	            new Vector2(0x01cd,0x00e6), // 461,230
	            new Vector2(0x01d3,0x00df), // 467,223
            #endregion
            };

        }

        public override void Update()
        {
            // Re-runs OnTrigger each frame for every icon still in the dictionary. After
            // UnlockExamineIcon removes an entry, that icon is no longer refreshed here.
            foreach(ShowExamineIconTrigger tr in dsxExamineIcons.Values)
            {
                tr.OnTrigger();
            }

            // State -1 comes from instruction 3. It is a separate if, so once it sets iState to 0
            // the else-if chain below sees the idle value in the same frame.
            if (iState == -1)
            {
                // The counter is advanced here but not read. The walk ends on position alone.
                iCounter++;
                // Father walks left 2 units per frame. For example, starting at X 3200 the check
                // passes on frame 26, when X reaches 3148.
                Vector2 v2Pos = SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Father].xTransform.v2Pos;
                v2Pos.X -= 2f;
                SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Father].xTransform.v2Pos = v2Pos;
                // v2ServerPos is copied from the new v2Pos so both positions stay equal while
                // Father walks.
                SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Father].xTransform.v2ServerPos = SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Father].xTransform.v2Pos;

                if (SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Father].xTransform.v2Pos.X <= 3148)
                {
                    // Fades Father's render component out with a length argument of 10 and returns
                    // the cutscene to idle.
                    SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent((SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Father] as NPC).xRenderComponent, 10, 1f, 0f));
                    iState = 0;
                    iCounter = 0;
                }
            }

            #region Clayton State 1
            // State 1 comes from instruction 0. It lifts the amulet 0.5 per frame for 24 frames,
            // which is 12 units. The spawn Y of 150 therefore ends at 138, the Y that instructions
            // 5 and 43 use.
            if (iState == 1)
            {
                iCounter++;
                Vector2 v2Pos = xAmulet.xRenderComponent.xTransform.v2Pos;
                v2Pos.Y -= .5f;
                xAmulet.xRenderComponent.xTransform.v2Pos = v2Pos;
                if (iCounter >= 24)
                {
                    iState = 0;
                    iCounter = 0;
                }
            }
            #endregion
            #region Naniva unveil State2
            else if (iState == 2)
            {
                // State 2 comes from instruction 10. The trail point rises 4 units per frame and
                // drops a fading leaf with an offset of -3 to +2 on each axis.
                Vector2 v2Pos = v2NaviSpellProjectile;
                v2Pos.Y -= 4f;
                v2NaviSpellProjectile = v2Pos;

                SortedAnimated sFade = SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(v2NaviSpellProjectile + new Vector2(-3 + CAS.RandomInVisual.Next(6), -3 + CAS.RandomInVisual.Next(6)), SortedAnimated.SortedAnimatedEffects.Leaf_Tumbling));
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(sFade.xRenderComponent, 30, sFade, 1f, 0f), true);
                iCounter++;

                // For example, with Naniva at Y 200 the point starts at 185 and first reaches 111
                // or less on frame 19 (185 - 76 = 109). The gate then plays animation 4 and state
                // 3 begins.
                if (v2NaviSpellProjectile.Y <= 111)
                {
                    iCounter = 0;
                    iState = 3;
                    SortedAnimated xGate = SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign09] as SortedAnimated;
                    xGate.xRenderComponent.AsAnimated().SwitchAnimation(4);
                    SoG.Program.game.xSoundSystem.PlayInterfaceCue("bridge_retract");
                }

            }
            #endregion
            #region Gate Retraction3
            else if (iState == 3)
            {
                // State 3 has no exit branch. After frame 34 it only advances the counter until an
                // instruction changes iState.
                iCounter++;
                int iCounterCopy = iCounter;

                Vector2 v2Start = new Vector2(387f, 110f);
                // Frames 1 to 20 spawn leaves moving down the gate, at Y offsets from -5 to +14
                // (counter - 6).
                if (iCounterCopy <= 20)
                {
                    Vector2 v2Spawn = v2Start + new Vector2(0, (iCounterCopy - 6));

                    Vector2 v2Move = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    // Both leaves share the spawn point and direction, with different values in
                    // the later arguments, so each frame gives a pair.
                    SoG.Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                    v2Spawn,
                    SortedAnimated.SortedAnimatedEffects.Leaf_Tumbling,
                    v2Move,
                    40,
                    5, .98f));
                    SoG.Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                    v2Spawn,
                    SortedAnimated.SortedAnimatedEffects.Leaf_Tumbling,
                    v2Move,
                    45,
                    10, .98f));
                }
                else if (iCounterCopy <= 34)
                {
                    Vector2 v2Spawn = v2Start + new Vector2(0, (-iCounterCopy + 12));
                    Vector2 v2Move = Utility.RandomizeVector2Direction(CAS.RandomInVisual);

                    SoG.Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                    v2Spawn,
                    SortedAnimated.SortedAnimatedEffects.Leaf_Tumbling,
                    v2Move,
                    40,
                    5, .98f));
                    SoG.Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                    v2Spawn,
                    SortedAnimated.SortedAnimatedEffects.Leaf_Tumbling,
                    v2Move,
                    45,
                    10, .98f));
                }

                // Frame 18 falls inside the downward sweep. This is when the gate switches to
                // animation 5 and the opening sound plays.
                if (iCounter == 18)
                {
                    SortedAnimated xGate = SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign09] as SortedAnimated;
                    xGate.xRenderComponent.AsAnimated().SwitchAnimation(5);
                    SoG.Program.game.xSoundSystem.PlayInterfaceCue("Gates_open");
                }
            }
            #endregion
            #region GrayScale4
            else if (iState == 4)
            {

                iCounter++;

                float fMax = .3f;
                // The multiplication happens first and in float, so the division is not an integer
                // division. Desaturation ramps linearly from 0.3 toward 1.0: frame 30 gives 0.3 +
                // 0.7 × 30 / 60 = 0.65, and frame 60 gives 1.0 and ends the state.
                SoG.Program.game.xRenderMaster.fDesaturatePostProcess = fMax + (1f - fMax) * iCounter  / 60;

                if (iCounter == 60)
                {
                    iState = 0;
                    iCounter = 0;
                }

            }
            #endregion
            #region Clayton State 5
            else if (iState == 5)
            {
                // State 5 comes from instructions 13, 60 or 61. It lifts the prop 0.5 per frame
                // for 20 frames, which is 10 units. The gauntlet moves from 150 to 140 and the
                // crown from 162 to 152.
                iCounter++;
                Vector2 v2Pos = xAmulet.xRenderComponent.xTransform.v2Pos;
                v2Pos.Y -= .5f;
                xAmulet.xRenderComponent.xTransform.v2Pos = v2Pos;
                if (iCounter >= 20)
                {
                    iState = 0;
                    iCounter = 0;
                }
            }
            #endregion
            #region Bag Bit6
            else if (iState == 6)
            {
                // State 6 runs 50-frame hop cycles. The stop check happens only at the start of a
                // cycle, before any movement, and iCounter is advanced at the end. The first check
                // therefore runs on the first frame, with iCounter at 0.
                if (iCounter % 50 == 0)
                {
                    // Example: a bag at X 3400 hops to 3372, hops again to 3344, and stops at the
                    // third cycle start because 3344 is below 3360.
                    if (xBag.xTransform.v2Pos.X < 3360f)
                    {
                        iState = 0;
                        iCounter = 0;
                        return;
                    }
                    SoG.Program.game.xSoundSystem.PlayInterfaceCue("Pumpkin_Jump");
                    xBag.xRenderComponent.SwitchAnimation(7, Animation.CancelOptions.RestartIfPlaying);
                }

                // Frames 0 to 27 of each cycle move the bag left 1 unit each, so one hop covers 28
                // units. Frame 28 switches to animation 3 for the rest of the cycle.
                if (iCounter % 50 < 28)
                {
                    Vector2 v2Pos = xBag.xTransform.v2Pos;
                    v2Pos.X -= 1f;
                    xBag.xTransform.v2Pos = v2Pos;
                }
                else if (iCounter % 50 == 28)
                {
                    xBag.xRenderComponent.SwitchAnimation(3);
                }

                iCounter++;
            }
            #endregion
            #region Father Talk7
            else if (iState == 7)
            {
                // State 7 comes from instruction 27. Counter values below 2000 are the arc, 2000
                // to 2019 the landing slide, and anything after that returns to idle.
                NPC xCharlotte = SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Charlotte] as NPC;

                if (iCounter < 2000)
                {
                    float fMaxY = 1330f;
                    float fShakeStop = 1f * 15f;

                    // During frames 0 to 14 Charlotte rises by 5 × (1 - counter / 15) per frame: 5
                    // on frame 0, then about 4.67 on frame 1, shrinking toward 0. Frame 16 neither
                    // rises nor falls.
                    if (iCounter < fShakeStop)
                    {
                        float fPercent = 1f - (iCounter / fShakeStop);
                        fPercent *= 5f;
                        Vector2 v2Pos4 = xCharlotte.xTransform.v2Pos;
                        v2Pos4.Y -= fPercent;
                        xCharlotte.xTransform.v2Pos = v2Pos4;
                    }
                    else
                    {
                        // From frame 17 she falls at 5 × (counter - 16) / 12 per frame, about 0.42
                        // on frame 17 and 5 on frame 28, until Y reaches 1330.
                        if (iCounter > 4 * 4 && xCharlotte.xTransform.v2Pos.Y < fMaxY)
                        {
                            float fPercent = (iCounter - 16) / 12f;
                            fPercent *= 5f;
                            Vector2 v2Pos4 = xCharlotte.xTransform.v2Pos;
                            v2Pos4.Y += fPercent;
                            xCharlotte.xTransform.v2Pos = v2Pos4;

                            // The landing clamps Y to 1330 and jumps the counter to 2000. This
                            // frame's left move and the increment at the bottom still run, so the
                            // slide begins at 2001.
                            if (xCharlotte.xTransform.v2Pos.Y >= fMaxY)
                            {
                                xCharlotte.xTransform.v2Pos.Y = fMaxY;
                                iCounter = 2000;      
                            }
                        }
                    }

                    // Frames 2, 6, 10, 14 and 18 each launch a fake orb through instruction 40,
                    // five in all while she is airborne.
                    if (iCounter < 20 && iCounter >= 0 && iCounter % 4 == 2)
                    {
                        OnInstruction(40);
                    }

                    // The arc moves her 3 units left on every frame.
                    Vector2 v2Pos2 = xCharlotte.xTransform.v2Pos;
                    v2Pos2.X -= 3f;
                    xCharlotte.xTransform.v2Pos = v2Pos2;
                }
                else if (iCounter < 2000 + 20)
                {
                    // Each slide frame puffs ground smoke near her. Her speed decays as 3 × (1 -
                    // (counter - 2000) / 20): 2.85 at 2001, down to 0.15 at 2019.
                    SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(xCharlotte.xTransform.v2Pos + new Vector2(4, 0) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke));
                    Vector2 v2Pos2 = xCharlotte.xTransform.v2Pos;
                    v2Pos2.X -= 3f * (1f - ((iCounter - 2000) / 20f));
                    xCharlotte.xTransform.v2Pos = v2Pos2;
                }
                else
                {
                    iState = 0;
                    iCounter = 0;
                }

                iCounter++;
            }
            #endregion
            #region DragonState
            else if (iState == 8 || iState == 9)
            {
                // This branch does not change iCounter, and instructions 33 and 35 leave it at 0.
                // The condition therefore holds on each frame these states run.
                if (iCounter % 20 == 0)
                {
                    float fMaxLength = 9;
                    float fHalfWay = fMaxLength / 2;

                    // Nine flames, fcounter 0 to 8, stacked one unit apart from Y offset -5 to +3
                    // around (4598, 1346).
                    for (int fcounter = 0; fcounter < fMaxLength; fcounter++)
                    {


                        Vector2 v2Pos = new Vector2(3000, 1000) + new Vector2(1598, 346) + new Vector2(0, -5 + fcounter);
                        float fback = 1;
                        
                        // The vertical drift is (fcounter - 4.5) times a random 0.5 to 0.8. For
                        // example, fcounter 0 drifts between -2.25 and -3.6, and fcounter 8
                        // between 1.75 and 2.8, so the column fans out.
                        fback *= fcounter - fHalfWay;
                        fback *= .5f + (float)CAS.RandomInVisual.NextDouble() * .3f;
                        float fshiftback = 0f;
                        // The pendulum value of fcounter / 9 shifts each flame's start left by up
                        // to 30 units. It also adds up to 1 to its leftward speed of 10.
                        float fPercent = Utility.Percent_GetPendulum(fcounter / fMaxLength);
                        fshiftback = fPercent * 30;

                        float _fxrand = -3 + CAS.RandomInVisual.Next(7);
                        int _iduration = 40;
                        // State 9 lifts the column 16 units and lets flames live 130 instead of
                        // 40.
                        if (iState == 9)
                        {
                            v2Pos.Y -= 16;
                            _iduration = 130;
                        }

                        _Effect_MovingAnimatedWithCollision xFlamebreath = SoG.Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(
                        v2Pos
                        + new Vector2(-fshiftback, _fxrand),
                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Slankerz_FlameBreath,
                        new Vector2(-10 - 1f * fPercent, fback), _iduration, 0, new Vector2(1f, .97f)));
                        // Each flame starts at scale 0.05 and can grow to 1.0. A random start tick
                        // of 0 to 99 keeps the animations from pulsing in step.
                        xFlamebreath.xRenderComponent.fScale = .05f;
                        xFlamebreath.fMaxScale = 1.0f;
                        xFlamebreath.fScaleMod = 2;
                        xFlamebreath.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next(100);

                        // (int)4.5 is 4, so only flames 4 and 5 get a radius-10 collider. It is
                        // set to Ghost in the movement group and moved to layer 1.
                        if(fcounter == (int)fHalfWay || fcounter == (int)fHalfWay+1 )
                        {
                            xFlamebreath.xCollisionComponent.AddMovementCollider((new SphereCollider(10f, Vector2.Zero, xFlamebreath.xRenderComponent.xTransform, 0f, xFlamebreath)) );
                            xFlamebreath.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
                            xFlamebreath.xCollisionComponent.ChangeColliderLayer(1);
                        }


                    }

                }
            }
            else if (iState == 10)
            {
                // State 10 comes from instruction 39. Each frame, while the fat dragon's active
                // animation is 0, its time warp is held at 0. Other animations play on untouched.
                NPC xFatDragon = SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_FatDragon] as NPC;

                if (xFatDragon.xRenderComponent.iActiveAnimation == 0)
                {
                    xFatDragon.xRenderComponent.fAnimationTimeWarp = 0f;
                }
            }
            #endregion

            #region FatDragonWoosh
            // iWooshState is only set nonzero by instructions 29 and 30, and both create
            // rcFatWooshEffect first. The slide moves one texture width per 25 frames against
            // iWooshState and stops after 50 frames. With a 640-wide texture and state 1, the
            // offset is -640 at frame 25 and -1280 at frame 50. The last offset stays in place
            // afterwards.
            if (iWooshState != 0)
            {
                int iCounterMax = 25;
                iWooshCounter++;
                float fPercent = iWooshCounter / ((float)iCounterMax);
                rcFatWooshEffect.v2OffsetRenderPos = new Vector2( (int)(fPercent * -iWooshState * rcFatWooshEffect.txTexture.Width), 0f);
                if(iWooshCounter == iCounterMax * 2)
                {
                    iWooshState = 0;
                }
            }
            #endregion

            #region DragonDamageHurble

            // The flash effect is applied only when no effect wrapper is present. Later frames
            // only adjust WhiteGrade and keep the red tint.
            if (iDragonDamageCounter > 0)
            {
                NPC xFatDragonJunk = SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_FatDragon] as NPC;
                if (xFatDragonJunk.xRenderComponent.xEffectWrapper == null)
                {
                    xFatDragonJunk.xRenderComponent.SetEffect(SoG.Program.GetTheGame().dsxEffects["FlashWhite"], 3);
                    xFatDragonJunk.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = .5f;
                }
                // WhiteGrade is the remaining frames divided by 12, capped at 0.75. Starting from
                // 15 (instruction 28), counts 15 to 9 give 0.75, 6 gives 0.5 and 1 gives about
                // 0.083.
                float fPercentage = iDragonDamageCounter / 12f;
                if (fPercentage > .75f){
                    fPercentage = .75f;
                }
                xFatDragonJunk.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fPercentage;
                xFatDragonJunk.xRenderComponent.cColor = Color.Red;
                iDragonDamageCounter--;

                // When the countdown reaches zero, the shader effect is cleared and the tint is
                // reset to white.
                if (iDragonDamageCounter == 0)
                {
                    xFatDragonJunk.xRenderComponent.ClearEffect();
                    xFatDragonJunk.xRenderComponent.cColor = Color.White;
                }
            }
            #endregion

            #region FakeSpellBalls

            // Index-based loop because items are removed while iterating. The i-- after RemoveAt
            // makes the element that shifted into slot i get checked next.
            for (int i = 0; i < lxFakeStaticBalls.Count; i++)
            {
                lxFakeStaticBalls[i].Update();
                if (lxFakeStaticBalls[i].iDamageReady > 0)
                {
                    // The damage number appears 15 units above the orb's target. A 3-frame flash
                    // then starts, replacing any longer countdown still running.
                    SoG.Program.game._EffectMaster_AddEffect(new DamageNumbers(lxFakeStaticBalls[i].v2EndTarget + new Vector2(0, -15), lxFakeStaticBalls[i].iDamageReady, false, SoG.NoticeNumbers.NumberTileset.RedNumbers, true));
                    iDragonDamageCounter = 3;
                    lxFakeStaticBalls.RemoveAt(i--);
                }
            }

            #endregion

            #region FireBlaze!

            if (iSpawnTheFireBlazeCounter > 0)
            {
                // The counter is advanced before the check, so from a start of 1 the bursts fall
                // on values 8, 16, 24 and so on.
                iSpawnTheFireBlazeCounter++;
                if (iSpawnTheFireBlazeCounter % 8 == 0)
                {
                    Vector2 v2Pos = lv2WallBurnSpots[CAS.RandomInVisual.Next(lv2WallBurnSpots.Count)] + new Vector2(3000, 1000);
                    // Every burst places one impact at each of the 11 spots, offset by (3000,
                    // 1000) plus random jitter scaled by 3.
                    for (int i = 0; i < lv2WallBurnSpots.Count; i++)
                    {
                        v2Pos = lv2WallBurnSpots[i];
                        v2Pos += new Vector2(3000, 1000);
                        v2Pos += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 3f;
                        IEffect xBurnImpact = SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_DragonCutscene_FireImpact, RenderMaster.SubRenderLayer.AboveSorted));
                        // Only the first burst, at 8, has a value below 10. It spawns at 0.8 scale
                        // and alpha, and later bursts use the defaults.
                        if (iSpawnTheFireBlazeCounter < 10)
                        {
                            xBurnImpact.xRenderComponent.fScale = ((float)iSpawnTheFireBlazeCounter) / 10;
                            xBurnImpact.xRenderComponent.fAlpha = ((float)iSpawnTheFireBlazeCounter) / 10;
                        }
                    }
                }
            }
            #endregion
        }



        /// <summary>
        /// Dispatches on byInstructionID through one else-if chain. IDs with no branch do nothing.
        /// Instruction 17 handles an empty afParams, while 26, 45, 48 and 56 index it directly, so
        /// callers must pass those values.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            #region Entry
            if (byInstructionID == 0)
            {
                // Instruction 0 fades in a new amulet at (3442, 150) and starts state 1, which
                // lifts it 12 units.
                xAmulet = SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(3442, 150), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_BossAmulet));
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent((xAmulet.xRenderComponent), 20, 1f, 0f));
                iState = 1;
                iCounter = 0;
            }
            #region Clayton_State1
            else if (byInstructionID == 1)
            {
                // Instructions 1 and 2 switch animations on whatever prop xAmulet holds. A
                // spawning instruction must have run first.
                xAmulet.xRenderComponent.AsAnimated().SwitchAnimation(1);
            }
            #endregion
            #region Clayton_State2
            else if (byInstructionID == 2)
            {
                xAmulet.xRenderComponent.AsAnimated().SwitchAnimation(0);
            }
            #endregion
            #region FatherTalk
            else if (byInstructionID == 3)
            {
                // Instruction 3 clears the quest update on Quintus here and on Father further
                // down, so neither shows a marker.
                LevelMaster xLev = Program.game.xLevelMaster;
                (xLev.denxNamedEntities[NPCCodex.NPCTypes.Main_Collector_Quintus] as NPC).enQuestUpdate = QuestCodex.QuestID.None;

                Level.PhasingField xP = null;
                
                // Finds the phasing field whose bounds start at (3136, 210) and puts a
                // TalkedWithLeader ground trigger in its place. Emptying the field's bounds lets
                // instruction 4 find it again by its Rectangle.Empty bounds.
                for (int i = 0; i < xLev.xCurrentLevel.lxPhasingFields.Count; i++)
                {
                    if (xLev.xCurrentLevel.lxPhasingFields[i].recAreaBounds.X == 3136 && xLev.xCurrentLevel.lxPhasingFields[i].recAreaBounds.Y == 210)
                    {
                        xP = xLev.xCurrentLevel.lxPhasingFields[i];
                        break;
                    }
                }
                if (xP != null)
                {
                    GroundFlagTrigger newworkingscene = new GroundFlagTrigger(FlagCodex.FlagID._MainStory_PostFlyingTemple_TalkedWithLeader, 1, new BoxCollider(xP.recAreaBounds));
                    newworkingscene.bCheckVsPlayers = true;
                    newworkingscene.bGatherFriends = true;
                    newworkingscene.bRunOnClients = true;
                    newworkingscene.bDisableOnTrigger = true;
                    xLev.lxSceneTriggers.Add(newworkingscene);

                    xP.recAreaBounds = Rectangle.Empty;
                }

                // Moves the field at (66, 157) down to Y 2000.
                for (int i = 0; i < xLev.xCurrentLevel.lxPhasingFields.Count; i++)
                {
                    if (xLev.xCurrentLevel.lxPhasingFields[i].recAreaBounds.X == 66 && xLev.xCurrentLevel.lxPhasingFields[i].recAreaBounds.Y == 157)
                    {
                        xLev.xCurrentLevel.lxPhasingFields[i].recAreaBounds.Y = 2000;
                        break;
                    }
                }

                Level.ZoningField xZone = null;
                // No break, so if several zoning fields load EvergrindCity_Main, the last one
                // wins. Instruction 8 searches the same way, so the same field gets the matching
                // -10000.
                for (int i = 0; i < xLev.xCurrentLevel.lxZoningFields.Count; i++)
                {
                    if(xLev.xCurrentLevel.lxZoningFields[i].enZoneToLoad == Level.ZoneEnum.EvergrindCity_Main)
                    {
                        xZone = xLev.xCurrentLevel.lxZoningFields[i];
                    }
                }

                if (xZone != null)
                {
                    xZone.recAreaLeaderBounds.Y += 10000;
                }

                ((xLev.denxNamedEntities[NPCCodex.NPCTypes.Father] as NPC)).enQuestUpdate = QuestCodex.QuestID.None;

                // Starts state -1, which walks Father left until he fades out.
                iState = -1;
                iCounter = 0;
            }
            #endregion
            #endregion
            #region Clickables
            else if (byInstructionID == 4)
            {
                LevelMaster xLev = Program.game.xLevelMaster;
                Level.PhasingField xP = null;
                
                // Restores the first phasing field with empty bounds to (3136, 210, 9, 53). This
                // relies on the field that instruction 3 emptied being the first empty one in the
                // list.
                for (int i = 0; i < xLev.xCurrentLevel.lxPhasingFields.Count; i++)
                {
                    if (xLev.xCurrentLevel.lxPhasingFields[i].recAreaBounds == Rectangle.Empty)
                    {
                        xP = xLev.xCurrentLevel.lxPhasingFields[i];
                        break;
                    }
                }
                if (xP != null)
                {
                    xP.recAreaBounds = new Rectangle(3136, 210, 9, 53);
                }

                // Both triggers pass 0 as the second argument and are disabled once they fire. The
                // water box is (360, 125, 54, 12) and the door box is (10258, 443, 126, 13).
                GroundFlagTrigger xWater = new GroundFlagTrigger(FlagCodex.FlagID._MainStory_PostSeasonChange_WaterFlag, 0, new BoxCollider(new Rectangle(0x168, 0x7d, 0x36, 12)));
                xWater.bCheckVsPlayers = true;
                xWater.bGatherFriends = true;
                xWater.bRunOnClients = true;
                xWater.bDisableOnTrigger = true;
                xLev.lxSceneTriggers.Add(xWater);

                GroundFlagTrigger xDoor = new GroundFlagTrigger(FlagCodex.FlagID._MainStory_PostSeasonChange_DoorFlag, 0, new BoxCollider(new Rectangle(0x2812, 0x1bb, 0x7e, 13)));
                xDoor.bCheckVsPlayers = true;
                xDoor.bGatherFriends = true;
                xDoor.bRunOnClients = true;
                xDoor.bDisableOnTrigger = true;
                xLev.lxSceneTriggers.Add(xDoor);
            }

            else if (byInstructionID == 5) //Gauntlet walks up
            {
                // Instruction 5 spawns the amulet only if no prop exists, then pins Y to 138,
                // where state 1 would leave it.
                if (xAmulet == null)
                {
                    xAmulet = SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(3442, 138), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_BossAmulet));
                }
                xAmulet.xTransform.v2Pos.Y = 138;
            }
            #endregion
            #region CameraControls
            else if (byInstructionID == 7)
            {
                // Instruction 7 resets the state machine. On clients it also stops the TalkWithDad
                // ground trigger from running locally.
                iState = 0;
                iCounter = 0;
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    foreach (ITrigger xTrig in Program.game.xLevelMaster.lxSceneTriggers)
                    {
                        if (xTrig is GroundFlagTrigger && (xTrig as GroundFlagTrigger).enFlagToTrigger == FlagCodex.FlagID._MainStory_PostFlyingTemple_TalkWithDad)
                        {
                            xTrig.bRunOnClients = false;
                        }
                    }
                }
            }
            else if (byInstructionID == 8) //These two prohibit the party from going to the city
            {
                // Instruction 8 covers the same rectangle as instruction 4's water trigger with a
                // phasing field to (10322, 428). It also undoes the +10000 shift that instruction
                // 3 applied to the city zoning field.
                Program.game.xLevelMaster.xCurrentLevel.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(0x168, 0x7d, 0x36, 12), new Vector2(10000, 0) + new Vector2(0x142, 0x1ac), 1));
                Level.ZoningField xZone = null;
                for (int i = 0; i < Program.game.xLevelMaster.xCurrentLevel.lxZoningFields.Count; i++)
                {
                    if (Program.game.xLevelMaster.xCurrentLevel.lxZoningFields[i].enZoneToLoad == Level.ZoneEnum.EvergrindCity_Main)
                    {
                        xZone = Program.game.xLevelMaster.xCurrentLevel.lxZoningFields[i];
                    }
                }

                if (xZone != null)
                {
                    xZone.recAreaLeaderBounds.Y -= 10000;
                }
            }
            else if (byInstructionID == 9) //Naniva going inside
            {
                // Instruction 9 switches the gate entity to animation 2.
                SortedAnimated xGate = SoG.Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign09] as SortedAnimated;
                xGate.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            #endregion
            #region Naniva Unveil
            else if (byInstructionID == 10)
            {
                // Instruction 10 starts state 2 from 15 units above Naniva.
                iState = 2;
                iCounter = 0;
                v2NaviSpellProjectile = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva].xTransform.v2Pos + new Vector2(0, -15);
            }
            #endregion
            #region Winged
            else if (byInstructionID == 11) 
            {
                
                // Instruction 11 stops, on clients, the TalkedWithLeader trigger that instruction
                // 3 created.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    foreach (ITrigger xTrig in Program.game.xLevelMaster.lxSceneTriggers)
                    {
                        if (xTrig is GroundFlagTrigger && (xTrig as GroundFlagTrigger).enFlagToTrigger == FlagCodex.FlagID._MainStory_PostFlyingTemple_TalkedWithLeader)
                        {
                            xTrig.bRunOnClients = false;
                        }
                    }
                }
            }
            #endregion
            #region HQ JUnk
            else if (byInstructionID == 12)//Cutscene Ready
            {
                // Instruction 12 adds a phasing field from (10258, 441, 124, 14) to (389, 152) and
                // marks the Quinton objective.
                Program.game.xLevelMaster.xCurrentLevel.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10258, 441, 124, 14), new Vector2(0x185, 0x98), 1));


                Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._TalkTo_Quinton, true);


                // Naniva gets a fresh NPC_Naniva behaviour that follows the local player. With all
                // collision groups off and interaction disabled, she no longer blocks or can be
                // talked to.
                NPC xNaniva = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Fae_Naniva] as NPC;
                Behaviours.NPC_Naniva xFutureBehaviour = new Behaviours.NPC_Naniva(xNaniva);
                xNaniva.xBehaviour = xFutureBehaviour;
                xFutureBehaviour.xFollowView = Program.game.xLocalPlayer;

                
                xNaniva.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xNaniva.bIsInteractable = false;
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    foreach (ITrigger xTrig in Program.game.xLevelMaster.lxSceneTriggers)
                    {
                        if (xTrig is GroundFlagTrigger && (xTrig as GroundFlagTrigger).enFlagToTrigger == FlagCodex.FlagID._MainStory_PostFlyingTemple_TalkWithDad)
                        {
                            xTrig.bRunOnClients = false;
                        }
                    }
                }

                // Sets the door flag and the HQ-ready flag in the session.
                Program.game.xGameSessionData.henActiveFlags.Add( FlagCodex.FlagID._MainStory_PostSeasonChange_DoorFlag );
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_PostSeasonChange_HQReadyFlag);
            }
            #endregion
            #region Into the executioner's
            else if (byInstructionID == 13)
            {
                // Instruction 13 fades in the gauntlet at (3460, 150) and starts state 5, which
                // lifts it to 140.
                xAmulet = SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(3460, 150), SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_Gauntlet));
                xAmulet.xRenderComponent.AsAnimated().SwitchAnimation(0);
                SoG.Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent((xAmulet.xRenderComponent), 20, 1f, 0f));

                iState = 5;
                iCounter = 0;
            }
            else if (byInstructionID == 14) //bit for ivy
            {
                // Instruction 14 sets camera bounds to (3000, -1000, 2500, 3000). 0xbb8 is 3000,
                // the same rectangle instruction 15 writes in decimal.
                Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = new Rectangle(0xbb8, -1000, 2500, 0xbb8);
            }
            #endregion
            #region father talk
            else if (byInstructionID == 15)
            {
                Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = new Rectangle(0xbb8, -1000, 2500, 3000);
                // Instruction 15 sets the HUD fade counter to -40 and places the gauntlet at
                // (3460, 141). It creates the gauntlet only when no prop exists, and otherwise
                // moves the existing one.
                Program.game.xHUD.iHUDFadeCounter = -40;
                if (xAmulet == null)
                {
                    xAmulet = SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(3460, 141), SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_Gauntlet));
                }
                else
                {
                    xAmulet.xRenderComponent.xTransform.SetBoth(new Vector2(3460, 141));
                }
            }
            #endregion
            #region fade overlay
            else if (byInstructionID == 16)
            {
                // Instruction 16 creates a 640 by 360 overlay in a dark tint. Later calls find it
                // non-null and do nothing.
                if (rcDarkOverlay == null)
                {
                    rcDarkOverlay = new OverlayRenderComponent(new Rectangle(0, 0, 640, 360), new Color(33, 35,30));
                    Program.game.xRenderMaster.RegisterAboveSorted(rcDarkOverlay);
                }
            }
            else if (byInstructionID == 17)
            {
                // Instruction 17 fades the overlay out when the first parameter is missing or 0,
                // and fades it in otherwise, with a length argument of 120. It needs instruction
                // 16 first.
                if (afParams.Length == 0 || afParams[0] == 0)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent((rcDarkOverlay), 2 * 60, 1f, 0f));
                }
                else
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent((rcDarkOverlay), 2 * 60, 1f, 0f));
                }
            }
            #endregion
            #region grayscale
            else if (byInstructionID == 18)
            {
                // Instruction 18 jumps desaturation to 0.3. Instruction 19 ramps it from there to
                // 1.0 through state 4.
                float fMax = .3f;
                Program.game.xRenderMaster.fDesaturatePostProcess = fMax;
            }
            else if (byInstructionID == 19)
            {
                iState = 4;
                iCounter = 0;
            }
            #endregion
            #region Zoom cam
            else if (byInstructionID == 20)
            {
                // Instruction 20 caches MrBag for state 6 and starts the hop cycle.
                xBag = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.MrBag] as NPC;

                iState = 6;
                iCounter = 0;
            }
            #endregion
            #region Boss Cutscene
            else if (byInstructionID == 21) //From father talk up to boss cutscene
            {
                // Instructions 21 and 22 set the HUD fade counter to -1 and 1.
                Program.game.xHUD.iHUDFadeCounter = -1;
            }
            else if (byInstructionID == 22) //From boss cutscene back
            {
                Program.game.xHUD.iHUDFadeCounter = 1;
            }
            else if (byInstructionID == 23)
            {
                if (rcManyYearsEarlier == null)
                {
                    // Instruction 23 places the notice at (4112, 1288) and registers it only on
                    // the first call. Every call adds a fade-in with length 60.
                    rcManyYearsEarlier = new StaticRenderComponent(RenderMaster.xLocalizedTextures.txNotices_XYearsAgo, new TransformComponent(new Vector2(3000,1000) + new Vector2( 278 * 4, 72 * 4 )));
                    Program.game.xRenderMaster.RegisterAboveSorted(rcManyYearsEarlier);
                }

                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(rcManyYearsEarlier, 60, 1f, 0f));
            }
            else if (byInstructionID == 24) //fade it out
            {
                if(rcManyYearsEarlier == null){
                    return;
                }

                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent((rcManyYearsEarlier), 60, 1f, 0f));
            }
            else if (byInstructionID == 25) //fat young dragon
            {
                // Instruction 25 freezes the young dragon's animation by setting its time warp to
                // 0.
                NPC xYoungDragon = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_YoungFather] as NPC;
                xYoungDragon.xRenderComponent.fAnimationTimeWarp = 0f;
            }
            else if (byInstructionID == 26)//rgb 
            {
                // Instruction 26 spawns three ghost images of the young dragon, tinted green, red
                // and blue. Each is offset in a random direction scaled by afParams[0] truncated
                // to an int.
                int iShaking = (int)afParams[0];
                NPC xYoungDragon = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_YoungFather] as NPC;
                
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xYoungDragon.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * iShaking, xYoungDragon.xRenderComponent, .2f, .7f, Color.Green));
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xYoungDragon.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * iShaking, xYoungDragon.xRenderComponent, .2f, .7f, Color.Red));
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xYoungDragon.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * iShaking, xYoungDragon.xRenderComponent, .2f, .7f, Color.Blue));
            }
            else if (byInstructionID == 27)
            {
                iState = 7;
                iCounter = 0;
            }
            else if (byInstructionID == 28)//fat dragon hit
            {
                // Instruction 28 starts a 15-frame flash in Update. It shows 49223 as red damage
                // at (4564, 1292) and a lightning strike at (4564, 1322).
                NPC xFatDragon = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_FatDragon] as NPC;
                iDragonDamageCounter = 15;
                int _damage = 49223;

                Program.game._EffectMaster_AddEffect(new DamageNumbers(new Vector2(3000, 1000) + new Vector2(391 * 4, 73 * 4), _damage,false, NoticeNumbers.NumberTileset.RedNumbers));
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(3000, 1000) + new Vector2(391 * 4, 322), SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_GauntletLightningStrike, RenderMaster.SubRenderLayer.AboveSorted));
            }
            else if (byInstructionID == 29) //Dragon Woosh!
            {
                // Instruction 29 loads the woosh texture on first use with its own Camera and zero
                // offset, and registers it once. It then starts a leftward slide from X 640.
                if (rcFatWooshEffect == null)
                {
                    rcFatWooshEffect = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone010_CollectorsHQ/DragonCutscene/woosheffect"), new TransformComponent(new Vector2(0,0)));
                    rcFatWooshEffect.xCamera = new Camera();
                    rcFatWooshEffect.v2Offset = Vector2.Zero;
                    Program.game.xRenderMaster.RegisterAboveSorted(rcFatWooshEffect);
                }

                rcFatWooshEffect.xTransform.v2Pos = new Vector2(640, 0);
                // This offset is replaced on the next Update by the slide formula.
                rcFatWooshEffect.v2OffsetRenderPos.X = 1000;

                iWooshState = 1;
                iWooshCounter = 0;

            }
            else if (byInstructionID == 30)
            {
                // Instruction 30 builds the component the same way as instruction 29 if needed. It
                // starts one texture width to the left and slides right (state -1).
                if (rcFatWooshEffect == null)
                {
                    rcFatWooshEffect = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone010_CollectorsHQ/DragonCutscene/woosheffect"), new TransformComponent(new Vector2(0, 0)));
                    rcFatWooshEffect.xCamera = new Camera();
                    rcFatWooshEffect.v2Offset = Vector2.Zero;
                    Program.game.xRenderMaster.RegisterAboveSorted(rcFatWooshEffect);
                }

                rcFatWooshEffect.xTransform.v2Pos = new Vector2(-rcFatWooshEffect.txTexture.Width, 0);
                rcFatWooshEffect.v2OffsetRenderPos.X = -1000;

                iWooshState = -1;
                iWooshCounter = 0;

            }
            else if (byInstructionID == 31) //fade in back
            {
                // Instructions 31 and 32 fade the GuestOrSign02 environment piece in and out, each
                // with length 30.
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent( (Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] as StaticEnvironment).xRenderComponent, 30, 1f, 0f));
            }
            else if (byInstructionID == 32)//Door closing.
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent((Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.GuestOrSign02] as StaticEnvironment).xRenderComponent, 30, 1f, 0f));
            }
            else if (byInstructionID == 33) //Going back up again
            {
                // Instruction 33 starts the lower flame column (state 8), and instruction 35 the
                // raised, longer-lived one (state 9). Instruction 36 returns to idle, which stops
                // new flames.
                iState = 8;
                iCounter = 0;
            }
            else if (byInstructionID == 34) //Fat dragon collider formation
            {
                // Instruction 34 registers a radius-25 static collider at Charlotte's position
                // plus (-9, -4), owned by this object.
                Program.game.xCollisionMaster.RegisterStaticCollider(new SphereCollider(25, Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Charlotte].xTransform.v2Pos + new Vector2(-3* 3, -4), 10000, this));
            }
            else if (byInstructionID == 35) //Fatty roars
            {
                iState = 9;
                iCounter = 0;
            }
            else if (byInstructionID == 36) //ok!
            {
                iState = 0;
                iCounter = 0;
            }
            else if (byInstructionID == 37) //Fire breath ends
            {
                // Instructions 37 and 41 clear effects through the effect master with false.
                Program.game._EffectMaster_ClearEffects(false);
            }
            else if (byInstructionID == 38) //flame circle time
            {
                Vector2 v2BreathCenter = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Charlotte].xTransform.v2Pos;

                // Instruction 38 makes 60 attempts, each at a random point in (3413, 1285, 552,
                // 118). Points within 30 units of Charlotte or inside (3239, 1325, 296, 40) are
                // skipped, so at most 60 fires appear.
                for (int i = 0; i < 60; i++)
                {
                    Vector2 v2SpawnHere = Utility.RandomizePositionInsideRectangle(new Rectangle(0xD55, 0x505, 23 * 3 * 8, 118), CAS.RandomInVisual);

                    if (Vector2.Distance(v2SpawnHere, v2BreathCenter) <= 30f)
                    {
                        continue;
                    }

                    if(new Rectangle( 3000 + 239, 1000 + 325, 74*4, 10* 4 ).Contains(new Point((int)v2SpawnHere.X, (int)v2SpawnHere.Y)))
                    {
                        continue;
                    }

                    IEffect xFloorFire = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2SpawnHere, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_SummerFlameBreath_FloorFire01));
                    // Each floor fire fades in with length 20 and starts at a random tick below
                    // 1000, so the fires flicker out of step.
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xFloorFire.xRenderComponent, 20, 1f, 0f), false);
                    (xFloorFire.xRenderComponent as AnimatedRenderComponent).fPassedTicks = CAS.RandomInVisual.Next(1000);
                }
            }
            #endregion
            #region finalburst
            else if (byInstructionID == 39)
            {
                iState = 10;
                iCounter = 0;
            }
            #endregion
            #region groundFireEntrance
            else if (byInstructionID == 40)//throw a normal ball to the ground
            {
                // Instruction 40 aims at (4582, 1200) plus up to 30 units of random jitter. The
                // orb starts 9 units left of and 20 units above Charlotte, with 5 units of jitter.
                NPC xFatDragon = Program.game.xLevelMaster.denxNamedEntities[NPCCodex.NPCTypes.Main_Charlotte] as NPC;
                Vector2 v2Target = new Vector2(3000, 1000) + new Vector2(0x62E, 200);
                v2Target += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 30f * (float)(CAS.RandomInVisual.NextDouble());
               
                Vector2 v2Start = xFatDragon.xTransform.v2Pos + new Vector2(-3 * 3, -4 * 5);
                v2Start += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5;

                _Spells_StaticTouchFake xFake = new _Spells_StaticTouchFake();
                xFake.xTransform = new TransformComponent(v2Start);
                xFake.xCubeEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xFake.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SpellEffects_Wind_StaticTouchOrb));
                // The launch direction is the unit vector from target back to start, rotated 67.5
                // degrees and scaled to 4. The orb therefore leaves at an angle instead of
                // straight toward its target.
                xFake.v2StartDirection = Utility.RotateDirectionVector(Utility.Normalize(v2Start - v2Target), MathHelper.ToRadians(67.5f)) * 4;
                xFake.v2EndTarget = v2Target;
                // The orb gets a virtual height of 10000 and animation 21, scales in over 8, and
                // is queued for Update to step and resolve.
                xFake.xCubeEffect.xRenderComponent.fVirtualHeight = 10000;
                (xFake.xCubeEffect.xRenderComponent as AnimatedRenderComponent).SwitchAnimation(21);

                Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xFake.xCubeEffect.xRenderComponent, 8, 0f, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both), false);
                lxFakeStaticBalls.Add(xFake);
            }
            #endregion
            #region FadeBoth
            else if (byInstructionID == 41)
            {
                // Instruction 41 sets desaturation fully to 1.
                Program.game.xRenderMaster.fDesaturatePostProcess = 1f;
                Program.game._EffectMaster_ClearEffects(false);
            }
            #endregion
            #region Clearfadeoverlay
            else if (byInstructionID == 42)
            {
                // Instruction 42 hides the overlay at once if it has been created.
                if (rcDarkOverlay != null)
                {
                    rcDarkOverlay.fAlpha = 0f;
                }
            }
            #endregion
            #region ZhamlaCandles
            else if (byInstructionID == 43)
            {
                // Instruction 43 places six candle flames at virtual height 24, then the lab floor
                // light, two screens and an amulet.
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(291,536), SortedAnimated.SortedAnimatedEffects._Stuff_Candle_Flame, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fVirtualHeight = 24;
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(475,536), SortedAnimated.SortedAnimatedEffects._Stuff_Candle_Flame, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fVirtualHeight = 24;
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(169,113), SortedAnimated.SortedAnimatedEffects._Stuff_Candle_Flame, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fVirtualHeight = 24;
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(265,113), SortedAnimated.SortedAnimatedEffects._Stuff_Candle_Flame, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fVirtualHeight = 24;
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(510,113), SortedAnimated.SortedAnimatedEffects._Stuff_Candle_Flame, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fVirtualHeight = 24;
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(606,113), SortedAnimated.SortedAnimatedEffects._Stuff_Candle_Flame, RenderMaster.SubRenderLayer.Unregistered)).xRenderComponent.fVirtualHeight = 24;

                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(3268, 155), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindHQLab_FloorLight, RenderMaster.SubRenderLayer.Unregistered));
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(3313, 112), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindHQLab_ScreenA, RenderMaster.SubRenderLayer.Unregistered));
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(3143, 165), SortedAnimated.SortedAnimatedEffects._Unique_EvergrindHQLab_ScreenB, RenderMaster.SubRenderLayer.Unregistered));
                Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(3442, 138), SortedAnimated.SortedAnimatedEffects._Unique_FlyingTemple_BossAmulet, RenderMaster.SubRenderLayer.Unregistered));

                // Only the gauntlet is kept in xAmulet, with its animation advanced 200 ticks so
                // it does not start from the first frame.
                xAmulet =Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(3460, 141), SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_Gauntlet, RenderMaster.SubRenderLayer.Unregistered));
                xAmulet.xRenderComponent.AsAnimated().SwitchAnimation(0);

                xAmulet.xRenderComponent.AsAnimated().fPassedTicks = 200;
            }
            #endregion
            #region MarkTheMap
            else if (byInstructionID == 44)
            {
                // Instruction 44 limits the camera to one 640 by 360 screen at (3000, 0).
                Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds = new Rectangle(0xbb8, 0, 640, 360);
            }
            #endregion
            #region QuestForFest

            else if (byInstructionID == 45)
            {
                Quest xAny = null;
                // Parameter 0 adds the festival quest only if it is not already active, then
                // tracks the active instance on the HUD. Parameter 1 completes the honey
                // objective, and parameter 2 sets the "festskip" string flag.
                if (afParams[0] == 0)
                {
                    if ((xAny = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_PostSeasonTemple_FestivalPreparations)) == null)
                    {
                        xAny = QuestCodex.GetQuestInstance(QuestCodex.QuestID._MainQuest_PostSeasonTemple_FestivalPreparations);
                        CAS.LocalPlayer.xJournalInfo.xQuestLog.AddQuest(xAny);
                    }
                    Program.game.xHUD.xTrackedQuest = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_PostSeasonTemple_FestivalPreparations);
                }
                else if (afParams[0] == 1)
                {
                    CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._Find_ThousandHoney, true);
                }
                else if(afParams[0] == 2)
                {
                    Program.game.xGameSessionData.hsActiveStringFlags.Add("festskip");
                }
            }
            #endregion
            #region Update Map!
            else if (byInstructionID == 46)
            {

                // Instructions 46 and 47 need the overlay from instruction 16. They move it to the
                // above-all layer and turn it black. Instruction 46 fades it in with length 130,
                // and 47 makes it opaque at once.
                rcDarkOverlay.Unregister();
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcDarkOverlay);
                rcDarkOverlay.cColor = Color.Black;
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent((rcDarkOverlay), 2 * 65, 1f, 0f));
            }
            else if (byInstructionID == 47)
            {
                rcDarkOverlay.Unregister();
                Program.game.xRenderMaster.RegisterAboveAllRenderComponent(rcDarkOverlay);
                rcDarkOverlay.cColor = Color.Black;
                rcDarkOverlay.fAlpha = 1f;
            }
            #endregion
            #region FireFire
            else if (byInstructionID == 48)
            {
                // Instruction 48 turns the wall fire off when the parameter is 0, and on with any
                // other value.
                if(afParams[0] == 0)
                {
                    iSpawnTheFireBlazeCounter = 0;
                }
                else
                {
                    iSpawnTheFireBlazeCounter = 1;
                }
            }
            #endregion
            #region SwordSparkles
            else if (byInstructionID == 49)
            {
                Random xRand = CAS.RandomInVisual;
                float fRotationAmount = 3;

                // Instruction 49 shoots three particles at -90, 30 and 150 degrees, from 4 units
                // right of and 10 above GuestOrSign01. Each moves at 2.1 (0.7 × 3) and lives 60 to
                // 64.
                for (byte i = 0; i < 3; i++)
                {
                    SortedAnimated.SortedAnimatedEffects enToShoot = (SortedAnimated.SortedAnimatedEffects._Unique_DragonCutscene_SwordParticle);
                    float fDirection = MathHelper.TwoPi * i / 3 - (float)(Math.PI / 2f);
                    Vector2 v2Direction = Utility.RadiansToVector2(fDirection);

                    float fRand1 = (float)xRand.NextDouble();

                    _Effect_MovingAnimated xSwordSparkle = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        CAS.GetNamedEntity(NPCCodex.NPCTypes.GuestOrSign01).xTransform.v2Pos + new Vector2(4,-10),
                        enToShoot,
                        v2Direction * .7f * fRotationAmount,
                        60 + (int)(5 * fRand1),10, .95f));

                    // Each sparkle is raised 25 in virtual height and plays at 1.3 times speed.
                    xSwordSparkle.xRenderComponent.fVirtualHeight += 25f;
                    (xSwordSparkle.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                }
            }
            #endregion
            #region bag quest mark
            else if (byInstructionID == 50)
            {
                // Instruction 50 fades a quest marker in at (3350, 152). Instruction 51 fades it
                // out again.
                xQuestMarker = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(0x15e, 0x98) + new Vector2(3000, 0), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_QuestUpdate));
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent((xQuestMarker.xRenderComponent), 30, 1f, 0f));

            }
            #endregion
            #region add soda to log and put it in her hands
            else if (byInstructionID == 51)
            {
                // Instruction 51 gives the baking soda item, completes the chemicals objective and
                // sets GotSodaAtHQ. xBakingSoda must already be assigned, and xQuestMarker must
                // come from instruction 50.
                Program.game._Item_CreateItemGetWatcher(Program.game.xGameSessionData.xMainCharacter, ItemCodex.ItemTypes._Special_BakingSoda, 60, 0, false);
                Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._DoStuff_GetChemicals, true);
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._MainStory_PreFatherFight_GotSodaAtHQ);
                
                xBakingSoda.xRenderComponent.Unregister();
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent((xQuestMarker.xRenderComponent), 30, xQuestMarker, 1f, 0f));
            
                // This trigger uses the two-argument constructor with the GotSodaAtHQ flag over
                // (3136, 210, 12, 53), and its hitbox is limited to layer mask 1. Instruction 55
                // later removes the same flag from the session.
                GroundFlagTrigger xWater = new GroundFlagTrigger(FlagCodex.FlagID._MainStory_PreFatherFight_GotSodaAtHQ, new BoxCollider(new Rectangle(3136, 210, 12, 53)));
                xWater.bCheckVsPlayers = true;
                xWater.bGatherFriends = true;
                xWater.bRunOnClients = true;
                xWater.bDisableOnTrigger = true;
                xWater.colHitbox.ibitLayers = Utility.CreateIntMask(1);
                Program.game.xLevelMaster.lxSceneTriggers.Add(xWater);
            }
            #endregion
            #region Block off that one path
            else if (byInstructionID == 52)
            {
                // Instruction 52 registers a static box at (352, 115, 13, 26).
                Program.game.xCollisionMaster.RegisterStaticCollider(new BoxCollider(new Rectangle(0x160, 0x73, 0x0d, 26)));
            }
            #endregion
            #region BrokenThings
            else if (byInstructionID == 53)
            {
                // Instruction 53 saves each destructible's active animation under "hqa0", "hqa1"
                // and so on.
                for (int i = 0; i < lxTheDestructibles.Count; i++)
                {
                    CAS.SetPersistentValue("hqa" + i, lxTheDestructibles[i].xRenderComponent.iActiveAnimation);
                }

                // Turns off the first zoning field. Instruction 55 turns it back on.
                Program.game.xLevelMaster.xCurrentLevel.lxZoningFields[0].bActive = false;

                Quest xQ = CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum(QuestCodex.QuestID._MainQuest_PostSeasonTemple_FestivalPreparations);
                if (xQ != null)
                {
                    // Renames objective index 8 of the festival quest and flags the quest for a
                    // HUD update, but only if that quest is active.
                    xQ.lxObjectives[8].SetNewDescription("FestivalQuestObjective09", "FestivalQuestObjective09");

                    Program.game.xHUD.SetQuestForUpdate(xQ);
                }

                //move some stuff out
                GroundFlagTrigger xWater = new GroundFlagTrigger(FlagCodex.FlagID._MainStory_PreFatherFight_WaterFlaggedFromHQ, 3, new BoxCollider(new Rectangle(0x169, 0x7d, 0x34, 12)));
                xWater.bCheckVsPlayers = true;
                xWater.bGatherFriends = true;
                xWater.bRunOnClients = true;
                xWater.bDisableOnTrigger = true;
                xWater.colHitbox.ibitLayers = Utility.CreateIntMask(1);
                Program.game.xLevelMaster.lxSceneTriggers.Add(xWater);

                // Phasing fields are matched by their target position. The field leading to (3158,
                // 234) gets bounds (701, 157, 9, 54), and the one leading to (690, 184) moves to
                // (3136, 210, 9, 53).
                foreach (Level.PhasingField xPhasey in Program.game.xLevelMaster.xCurrentLevel.lxPhasingFields)
                {
                    if (xPhasey.v2TargetPosition == new Vector2(3000, 0) + new Vector2(0x9e, 0xea))
                    {
                        xPhasey.recAreaBounds = new Rectangle(0x2bd, 0x9d, 0x09, 0x36);
                    }
                    else if (xPhasey.v2TargetPosition == new Vector2(0x2b2, 0xb8))
                    {
                        xPhasey.recAreaBounds = new Rectangle(3136, 210, 0x09, 0x35);
                    }
                }

                Program.game.xGameSessionData.hsActiveStringFlags.Add("lSi");
            }
            #endregion
            #region Examine known clickables
            else if(byInstructionID == 54)//Examine each known clickable in the office
            {
                // Instruction 54 creates six examine points with sub-flags 1, 2, 5, 6, 7 and 8
                // that run on clients. The icon positions are offset by 10000 on X.
                CreateLinkedExamineIcon("InsideIvysOffice_InspectBook01", new Rectangle(10100, 0x170, 52, 42), 1, new Vector2(0x2710, 0) + new Vector2(130, 380), true);
                CreateLinkedExamineIcon("InsideIvysOffice_InspectBook02", new Rectangle(10245, 0x12f, 52, 47), 2, new Vector2(0x2710, 0) + new Vector2(278, 315), true);
                CreateLinkedExamineIcon("InsideIvysOffice_InspectCrystals", new Rectangle(10193, 0xb2, 52, 47), 5, new Vector2(0x2710, 0) + new Vector2(228, 182), true);
                CreateLinkedExamineIcon("InsideIvysOffice_InspectDocument", new Rectangle(10138, 0x119, 52, 47), 6, new Vector2(0x2710, 0) + new Vector2(170, 293), true);
                CreateLinkedExamineIcon("InsideIvysOffice_InspectLetter", new Rectangle(10422, 0x11d, 52, 47), 7, new Vector2(0x2710, 0) + new Vector2(453, 299), true);
                CreateLinkedExamineIcon("InsideIvysOffice_InspectSkull", new Rectangle(10448, 0x16b, 52, 47), 8, new Vector2(0x2710, 0) + new Vector2(482, 367), true);
                
                // The correct item uses sub-flag 0 and passes false, so its interaction is
                // client-forward-only. It is also stored in xCorrectFlagInteract.
                CreateLinkedExamineIcon("InsideIvysOffice_InspectCorrect01", new Rectangle(10371, 0xbb, 52, 47), 0, new Vector2(0x2710, 0) + new Vector2(401, 202), false);
            }
            else if(byInstructionID == 55) //Allow interactions with subobjects
            {
                // Instruction 55 marks the office objective and adds phasing fields in both
                // directions between the office and (364, 127). It also re-enables the first
                // zoning field and clears GotSodaAtHQ.
                CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition(Objective_SpecialObjective.UniqueID._DoStuff_LookAroundIvysOffice, true);
                Program.game.xLevelMaster.xCurrentLevel.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(10259, 447, 0x7b, 8), new Vector2(0x185, 0x8e), 1));
                Program.game.xLevelMaster.xCurrentLevel.lxPhasingFields.Add(new Level.PhasingField(new Rectangle(364, 127, 0x33, 8), new Vector2(10323, 438), 1));

                Program.game.xLevelMaster.xCurrentLevel.lxZoningFields[0].bActive = true;

                Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID._MainStory_PreFatherFight_GotSodaAtHQ);
            }
            else if(byInstructionID == 56) //shovel holer
            {
                // Instruction 56 takes afParams[0] to pick a sound (0 gold dig, 1 roar loop, 2
                // afterburn) and afParams[1] to start it (1) or stop it (0). A stop does nothing
                // if that sound was never started.
                if(afParams[0] == 0)
                {
                    if (afParams[1] == 1)
                    {
                        cueGoldDigSound = Program.game.xSoundSystem.PlayTrackableInterfaceCue("DigThroughGold");
                    }
                    else if(afParams[1] == 0 && cueGoldDigSound != null)
                    {
                        cueGoldDigSound.Stop();
                    }
                }
                else if (afParams[0] == 1)
                {
                    if (afParams[1] == 1)
                    {
                        // The roar is placed at (4597, 1344), next to the (4598, 1346) origin of
                        // the state 8 and 9 flame column.
                        cueLoopingRoar = Program.game.xSoundSystem.PlayCue("DragonRoar_Loop", new Vector2(3000, 1000) + new Vector2(1597, 344));
                    }
                    else if (afParams[1] == 0 && cueLoopingRoar != null)
                    {
                        cueLoopingRoar.Stop();
                    }
                }
                else if (afParams[0] == 2)
                {
                    if (afParams[1] == 1)
                    {
                        cueAfterburn = Program.game.xSoundSystem.PlayTrackableInterfaceCue("DragonFireAfterburn");
                    }
                    else if (afParams[1] == 0 && cueAfterburn != null)
                    {
                        cueAfterburn.Stop();
                    }
                }
            }
            #endregion
            #region HQCrown
            else if (byInstructionID == 60)//put crown in
            {
                // Instruction 60 fades in the crown at (3482, 162), and state 5 lifts it 10 units
                // to 152.
                xAmulet = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(3482, 162), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaCrownOnPodium, RenderMaster.SubRenderLayer.Unregistered));
                xAmulet.xRenderComponent.AsAnimated().SwitchAnimation(0);
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xAmulet.xRenderComponent, 20, 1f, 0f));

                iState = 5;
                iCounter = 0;
            }
            else if(byInstructionID == 61)//take crown out
            {
                // Instruction 61 sets the crown count to zero. It spawns and lifts the crown only
                // when xAmulet is null, so a prop left over from an earlier instruction blocks the
                // spawn.
                CAS.LocalPlayer.xInventory.SetItemAmount(ItemCodex.ItemTypes._KeyItem_ZhamlaCrown, 0);
                if (xAmulet == null)
                {
                    xAmulet = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(3482, 162), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_ZhamlaCrownOnPodium, RenderMaster.SubRenderLayer.Unregistered));
                    xAmulet.xRenderComponent.AsAnimated().SwitchAnimation(0);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xAmulet.xRenderComponent, 20, 1f, 0f));

                    iState = 5;
                    iCounter = 0;
                }
            }
            #endregion
        }

        public void CreateLinkedExamineIcon(string sDialogueID, Rectangle recInteractCollider, byte bySubFlag, Vector2 v2ExamineIconPos, bool bRunOnClients = true)
        {
            // Spawns the dynamic object at the collider's center and casts it to
            // FlagInteractionTrigger. It is then configured with the IvyInspection flag and
            // bySubFlag, so interacting sets that sub-flag.
            FlagInteractionTrigger xFlippy = (FlagInteractionTrigger)Program.game._EntityMaster_AddDynamicEnvironment( DynamicEnvironmentCodex.ObjectTypes._Unique_Damistrum_BIGWALLPAPER, Utility.PointToVector2(recInteractCollider.Center));
            xFlippy.SetInfo(new BoxCollider(recInteractCollider), 4, FlagCodex.FlagID._MainStory_PostSeasonChange_IvyInspectionFlag, bySubFlag);
            // bRunOnClients is inverted here, so passing false makes the interaction
            // client-forward-only.
            xFlippy.bClientForwardOnly = !bRunOnClients;
            xFlippy.bIsPlate = false;

            if(sDialogueID == "InsideIvysOffice_InspectCorrect01")
            {
                xCorrectFlagInteract = xFlippy;
            }

            // The icon trigger uses the same collider as the interaction and is added to the scene
            // triggers. It is fired once here and then each frame from Update while it stays in
            // the dictionary.
            ShowExamineIconTrigger xTrig = new ShowExamineIconTrigger(v2ExamineIconPos, new BoxCollider(recInteractCollider), SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Examine);
            Program.game.xLevelMaster.lxSceneTriggers.Add(xTrig);
            xTrig.OnTrigger(); //create it immediately

            // A repeated dialogue ID replaces the dictionary entry. The earlier trigger stays in
            // lxSceneTriggers but is no longer refreshed by Update.
            dsxExamineIcons[sDialogueID] = xTrig;
        }

        public void UnlockExamineIcon(string sDialogueID)
        {
            // Removes only the dictionary entry, so Update stops calling OnTrigger for it. The
            // trigger itself stays in lxSceneTriggers, and an unknown ID changes nothing.
            dsxExamineIcons.Remove(sDialogueID);
        }
    }
}
