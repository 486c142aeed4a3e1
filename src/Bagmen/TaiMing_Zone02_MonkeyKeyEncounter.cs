/*
 * Runs a scripted encounter: a monkey appears over the player who opened the chest, the key is
 * thrown to a second monkey, and a wave of passive monkeys then spawns while the key is in play. A
 * door also opens once the chest flag is set. Numbered instructions reach OnInstruction, either
 * locally or over the network, and each one sets iCutsceneState, picks players or starts the door
 * counter. Update then advances the chosen state one frame at a time and, on non-clients, tops up
 * the monkey wave using the summed HP of lxMankis. FakeMonkeyLiftTrackingInCutscene keeps the key
 * drawn on whichever monkey xMonkeyWithKey names. Session flags tie the parts together: the chest
 * flag lets players in front of the door trigger instruction 14, and the door flag, set when the
 * door finishes, makes OnAdd show the open door without a collider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using SoG;
using Behaviours;

namespace Bagmen
{
    public class TaiMing_Zone02_MonkeyKeyEncounter : Bagman
    {
        /// <summary>
        /// Instruction IDs 4 to 9 handled by OnInstruction. IDs 0–3, 10–13 and 14 are matched there
        /// as literals, and the first two ranges carry a player number inside the ID.
        /// </summary>
        private const byte KEY_BROUGHT_TO_THE_MONKEYS_INSTRUCTION = 4;
        private const byte MONKEYS_FINISH_THROWING_KEY_INSTRUCTION = 5;
        private const byte PLAYER_IS_OUT_OF_CUTSCENE_INSTRUCTION = 6;
        private const byte START_KEY_THROW_INSTRUCTION = 7;
        private const byte LAST_CUTSCENE_INSTRUCTION = 8;
        private const byte MONKEY_RUN_INSTRUCTION = 9;
        /// <summary>
        /// Key object shared by the cutscene and the wave. Its position and render offset are
        /// written by FakeMonkeyLiftTrackingInCutscene and by the cutscene states, and every
        /// spawned monkey gets it as something it may pick up.
        /// </summary>
        public SoG.MonkeyThrowThing_Key xKey;

        /// <summary>
        /// Wave monkeys still alive. SpawnMonkeyHere fills the list, and Update prunes entries once
        /// their HP is zero or below. The two cutscene monkeys are never added here.
        /// </summary>
        public List<Enemy> lxMankis = new List<Enemy>();

        /// <summary>
        /// Holds a default until OnAdd replaces it with the codex max health of the monkey type.
        /// Update multiplies it by the wave size to get the HP ceiling.
        /// </summary>
        public int iOneMankiMaxHP = 4000;
        /// <summary>
        /// Sums current HP over lxMankis. An empty list gives 0, which pushes the HP part of the
        /// spawn ratio in Update to its lowest value.
        /// </summary>
        public int GetTotalHP()
        {
            int iOut = 0;
            for (int i = 0; i < lxMankis.Count; i++)
                iOut += lxMankis[i].xBaseStats.iHP;
            return iOut;
        }

        /// <summary>
        /// Index of the previous wave spawn point. Because it starts at 0, the first random spawn
        /// never uses (100, 220).
        /// </summary>
        public int iLastSpawnLocation = 0;
        /// <summary>
        /// Filled in OnAdd with four points. Update draws a random index into this list for each
        /// wave spawn.
        /// </summary>
        public List<Vector2> lv2PossibleSpawnLocations = new List<Vector2>();
        /// <summary>
        /// While not null, xMonkeyWithKey is the monkey the key is snapped to at the top of every
        /// Update. The cutscene states switch it between A and B, and it is cleared when the throw
        /// begins and after instruction 7 hands the key to B's AI.
        /// </summary>
        public Behaviours.MonkeyAI xCutsceneMonkeyA;
        public Behaviours.MonkeyAI xCutsceneMonkeyB;
        public Behaviours.MonkeyAI xMonkeyWithKey;
        /// <summary>
        /// Counts every SpawnMonkeyHere call, including the two at the start of the event. Each one
        /// adds 0.025 to the spawn ratio for good, and reaching 4 turns on bStupidKeyTargeting.
        /// </summary>
        private int iMonkisSpawned = 0;
        /// <summary>
        /// Set by instruction 7. While true, non-clients run the spawning block at the end of
        /// Update every frame.
        /// </summary>
        public bool bInEvent = false;
        public override void OnAdd() 
        {
            // Four wave spawn points on the same row, Y 220. Update never picks the same index
            // twice in a row.
            lv2PossibleSpawnLocations.Add(new Vector2(100, 220));
            lv2PossibleSpawnLocations.Add(new Vector2(224, 220));
            lv2PossibleSpawnLocations.Add(new Vector2(416, 220));
            lv2PossibleSpawnLocations.Add(new Vector2(540, 220));

            // Update's wave HP math treats this codex value as one monkey's full health.
            iOneMankiMaxHP = EnemyCodex.GetEnemyDescription(EnemyCodex.EnemyTypes.TimeTemple_Monkey).iMaxHealth;

            // The door visual is created on every add, and its animation and collider then depend
            // on the door flag.
            xDoor= Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(295, 162), SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_PuzzleCaveLockedDoor,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // With the door flag already set, the door shows animation 2 and no collider is
            // registered. Otherwise colDoor blocks the way until Update's door counter completes.
            if (Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Unique_TaiMing_PuzzleCaveDoorLocked))
                xDoor.xRenderComponent.AsAnimated().SwitchAnimation(2);
            else
                Program.game.xCollisionMaster.RegisterStaticCollider(colDoor);
        }

        private SortedAnimated xDoor;

        /// <summary>
        /// Set by instruction 0–3; xChestOpener is also set by 10–13. Instruction 6 uses these to
        /// place the players and skips any that stayed null.
        /// </summary>
        public PlayerView xChestOpener;
        public PlayerView xLeftMost;
        public PlayerView xRightMost;
        public PlayerView xCenter;

        /// <summary>
        /// iCutsceneState picks Update's per-frame branch: 1 fade in, 2 drop, 3 wait, 4 key flight,
        /// 5 catch slide, 100 chest lock timer. 0 and 6 do nothing. iCutsceneCounter counts frames
        /// within the current state, and every transition resets it.
        /// </summary>
        public int iCutsceneState = 0;
        public int iCutsceneCounter = 0;
        /// <summary>
        /// 0 means the door has not started. Instruction 14 sets it to 1, Update counts it up, and
        /// the door finishes at 24.
        /// </summary>
        public int iOpenDoorCounter = 0;

        public void FakeMonkeyLiftTrackingInCutscene()
        {
            // The carrier is read from xMonkeyWithKey, so that field must be set before calling.
            // Update only calls this when it is not null.
            RenderComponent xComp = xKey.xRenderComponent;
            Enemy xCarrier = xMonkeyWithKey.xOwner;
            // Height and position are copied from the carrier on every call, so each ±1 below is
            // relative to the carrier's current height and does not build up across frames.
            xComp.fVirtualHeight = xCarrier.xRenderComponent.fVirtualHeight;
            xComp.xTransform.v2Pos = xCarrier.xTransform.v2Pos;
            Animation xCurAnim = xCarrier.xRenderComponent.GetCurrentAnimation();
            if (xCarrier.xRenderComponent.iActiveAnimation == 16)
            {
                if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.fVirtualHeight--;
                    xComp.v2OffsetRenderPos = new Vector2(0, -14);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -27);
                }
                else if (xCurAnim.iRenderedFrame == 4)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -26);
                }
            }

            else if (xCarrier.xRenderComponent.iActiveAnimation == 17)
            {
                if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(17, -10);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -29);
                }
                else if (xCurAnim.iRenderedFrame == 4)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -28);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 18)
            {
                if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -7);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -28);
                }
                else if (xCurAnim.iRenderedFrame == 4)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -27);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 19)
            {
                if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(-17, -10);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -29);
                }
                else if (xCurAnim.iRenderedFrame == 4)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -28);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 20)
            {
                // Animations 20 to 23 use only two offsets each: one for frames up to 3 and one
                // for later frames.
                xComp.fVirtualHeight++;
                if (xCurAnim.iRenderedFrame <= 3)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -27);
                }
                else
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -26);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 21)
            {
                xComp.fVirtualHeight++;
                if (xCurAnim.iRenderedFrame <= 3)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -28);
                }
                else
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -27);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 22)
            {
                xComp.fVirtualHeight++;
                if (xCurAnim.iRenderedFrame <= 3)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -27);
                }
                else
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -26);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 23)
            {
                xComp.fVirtualHeight++;
                if (xCurAnim.iRenderedFrame <= 3)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -28);
                }
                else
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -27);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 24)
            {
                // Animations 24 to 27 list frames 0 to 9 one by one, bobbing the key a few units
                // up and down. Animation 26 lifts it two height units instead of one.
                xComp.fVirtualHeight++;
                if (xCurAnim.iRenderedFrame == 0)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -25);
                }
                else if (xCurAnim.iRenderedFrame == 1)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -28);
                }
                else if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -29);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -29);
                }
                else if (xCurAnim.iRenderedFrame == 4)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -28);
                }
                else if (xCurAnim.iRenderedFrame == 5)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -25);
                }
                else if (xCurAnim.iRenderedFrame == 6)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -28);
                }
                else if (xCurAnim.iRenderedFrame == 7)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -29);
                }
                else if (xCurAnim.iRenderedFrame == 8)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -29);
                }
                else if (xCurAnim.iRenderedFrame == 9)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -28);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 25)
            {
                xComp.fVirtualHeight++;
                if (xCurAnim.iRenderedFrame == 0)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -27);
                }
                else if (xCurAnim.iRenderedFrame == 1)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -30);
                }
                else if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -31);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -31);
                }
                else if (xCurAnim.iRenderedFrame == 4)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -30);
                }
                else if (xCurAnim.iRenderedFrame == 5)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -27);
                }
                else if (xCurAnim.iRenderedFrame == 6)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -30);
                }
                else if (xCurAnim.iRenderedFrame == 7)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -31);
                }
                else if (xCurAnim.iRenderedFrame == 8)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -31);
                }
                else if (xCurAnim.iRenderedFrame == 9)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -30);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 26)
            {
                xComp.fVirtualHeight++;
                xComp.fVirtualHeight++;
                if (xCurAnim.iRenderedFrame == 0)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -26);
                }
                else if (xCurAnim.iRenderedFrame == 1)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -29);
                }
                else if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -30);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -30);
                }
                else if (xCurAnim.iRenderedFrame == 4)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -29);
                }
                else if (xCurAnim.iRenderedFrame == 5)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -26);
                }
                else if (xCurAnim.iRenderedFrame == 6)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -29);
                }
                else if (xCurAnim.iRenderedFrame == 7)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -30);
                }
                else if (xCurAnim.iRenderedFrame == 8)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -30);
                }
                else if (xCurAnim.iRenderedFrame == 9)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -29);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 27)
            {
                xComp.fVirtualHeight++;
                if (xCurAnim.iRenderedFrame == 0)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -27);
                }
                else if (xCurAnim.iRenderedFrame == 1)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -30);
                }
                else if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -31);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -31);
                }
                else if (xCurAnim.iRenderedFrame == 4)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -30);
                }
                else if (xCurAnim.iRenderedFrame == 5)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -27);
                }
                else if (xCurAnim.iRenderedFrame == 6)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -30);
                }
                else if (xCurAnim.iRenderedFrame == 7)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -31);
                }
                else if (xCurAnim.iRenderedFrame == 8)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -31);
                }
                else if (xCurAnim.iRenderedFrame == 9)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -30);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 28)
            {
                xComp.fVirtualHeight++;
                if (xCurAnim.iRenderedFrame == 0)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -25);
                }
                else if (xCurAnim.iRenderedFrame == 1)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -22);
                }
                else if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -21);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -21);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 29)
            {
                xComp.fVirtualHeight++;
                if (xCurAnim.iRenderedFrame == 0)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -26);
                }
                else if (xCurAnim.iRenderedFrame == 1)
                {
                    xComp.v2OffsetRenderPos = new Vector2(-11, -27);
                }
                else if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.v2OffsetRenderPos = new Vector2(-13, -26);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.v2OffsetRenderPos = new Vector2(-13, -26);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 30)
            {
                // Animation 30 keeps the key one unit above the carrier on frame 0 and one unit
                // below it on frames 1 to 3.
                if (xCurAnim.iRenderedFrame == 0)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -27);
                }
                else if (xCurAnim.iRenderedFrame == 1)
                {
                    xComp.fVirtualHeight--;
                    xComp.v2OffsetRenderPos = new Vector2(0, -25);
                }
                else if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.fVirtualHeight--;
                    xComp.v2OffsetRenderPos = new Vector2(0, -24);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.fVirtualHeight--;
                    xComp.v2OffsetRenderPos = new Vector2(0, -24);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 31)
            {
                xComp.fVirtualHeight++;
                if (xCurAnim.iRenderedFrame == 0)
                {
                    xComp.v2OffsetRenderPos = new Vector2(0, -26);
                }
                else if (xCurAnim.iRenderedFrame == 1)
                {
                    xComp.v2OffsetRenderPos = new Vector2(11, -27);
                }
                else if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.v2OffsetRenderPos = new Vector2(13, -26);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.v2OffsetRenderPos = new Vector2(13, -26);
                }
            }

            // A separate chain for animations 108 to 111 with the same numbers as 16 to 19.
            // Animation IDs never overlap, so at most one chain matches. State 4 switches monkey B
            // to 109.
            if (xCarrier.xRenderComponent.iActiveAnimation == 108)
            {
                if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.fVirtualHeight--;
                    xComp.v2OffsetRenderPos = new Vector2(0, -14);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -27);
                }
                else if (xCurAnim.iRenderedFrame == 4)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -26);
                }
            }

            else if (xCarrier.xRenderComponent.iActiveAnimation == 109)
            {
                if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(17, -10);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -29);
                }
                else if (xCurAnim.iRenderedFrame == 4)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -28);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 110)
            {
                if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -7);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -28);
                }
                else if (xCurAnim.iRenderedFrame == 4)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -27);
                }
            }
            else if (xCarrier.xRenderComponent.iActiveAnimation == 111)
            {
                if (xCurAnim.iRenderedFrame == 2)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(-17, -10);
                }
                else if (xCurAnim.iRenderedFrame == 3)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -29);
                }
                else if (xCurAnim.iRenderedFrame == 4)
                {
                    xComp.fVirtualHeight++;
                    xComp.v2OffsetRenderPos = new Vector2(0, -28);
                }
            }

            // The carrier's own render offset is added last, so the key follows any offset the
            // cutscene puts on the monkey, such as monkey A's raised offset in states 1 and 2.
            xComp.v2OffsetRenderPos += xCarrier.xRenderComponent.v2OffsetRenderPos;
        }
        public override void Update()
        {
            // Runs before the state branches, so those branches can override the tracked key
            // values in the same frame.
            if (xMonkeyWithKey != null)
                FakeMonkeyLiftTrackingInCutscene();

            #region _For_The_Benefit_Of_Relogging_Players_
            // On anything but a client, a player standing in front of the door starts it whenever
            // the chest flag is set and the door flag is not, whatever the cutscene state is.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (!Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Unique_TaiMing_PuzzleCaveDoorLocked))
                {
                    if (Program.game.xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Helper_TaiMing_PuzzleCaveMonkeyChestOpen))
                    {
                        // XNA Rectangle with X from 297 and width 47, Y from 215 and height 9.
                        // Player positions are converted to points before the test.
                        Rectangle area = new Rectangle(297, 215, 47, 9);
                        foreach (PlayerView view in Program.game.dixPlayers.Values)
                        {
                            if (area.Contains(Utility.Vector2ToPoint(view.xEntity.xTransform.v2Pos)))
                            {
                                // Acts locally and also sends the instruction. Since 14 only acts
                                // while iOpenDoorCounter is 0, a player who stays in the area for
                                // many frames, or several players at once, start the door only
                                // once.
                                OnInstruction(14);
                                SendNetworkInstruction(14);
                            }
                        }
                    }
                }
            }
            #endregion

            if (iOpenDoorCounter > 0)
            {
                // Starts at 1 from instruction 14 and rises one step per frame, so the door
                // finishes 23 frames after the instruction.
                iOpenDoorCounter++;
                {
                    // From count 24 on: the server drops the guard string that instruction 0–3
                    // added, the door collider is removed, and the door flag is set so later OnAdd
                    // calls show the open door.
                    if (iOpenDoorCounter >= 24)
                    {
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Remove("apa");
                        Program.game.xCollisionMaster.UnregisterCollider(colDoor);
                        Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._Unique_TaiMing_PuzzleCaveDoorLocked);
                    }
                }
            }

            if (iCutsceneState == 1)
            {
                iCutsceneCounter++;
                // iMod rises by 1/30 per frame and is capped at 1. At counter 15 it is 0.5, giving
                // alpha 0.5 and a vertical offset of -20; the offset runs from -15 toward -25.
                float iMod = iCutsceneCounter / 30f;
                if (iMod > 1)
                    iMod = 1;

                Vector2 v2Pos = xChestOpener.xEntity.xTransform.v2Pos;
                Vector2 v2Offset = new Vector2(0, -15 - iMod * 10);
                // Written after the tracking call at the top of Update, so these heights replace
                // the values tracking copied this frame.
                xKey.xRenderComponent.fVirtualHeight = 2f;
                xCutsceneMonkeyA.xOwner.xRenderComponent.fVirtualHeight = 1f;
                xCutsceneMonkeyA.xOwner.xTransform.v2Pos = v2Pos;
                xCutsceneMonkeyA.xOwner.xRenderComponent.v2OffsetRenderPos = v2Offset;
                xCutsceneMonkeyA.xOwner.xRenderComponent.fAlpha = iMod;
                // From the next frame on, the top of Update snaps the key onto monkey A.
                xMonkeyWithKey = xCutsceneMonkeyA;
                xKey.xRenderComponent.fAlpha = iMod;

                if (iCutsceneCounter >= 30)
                {
                    iCutsceneState = 0;
                    iCutsceneCounter = 0;
                }
            }
            else if (iCutsceneState == 2)
            {
                iCutsceneCounter++;
                // Monkey A moves down 1 unit per frame in world space while its raised offset
                // shrinks by 0.4 + 0.1 × counter. Starting from -25, the offset passes 0 on the
                // 19th frame (0.4·19 + 0.1·190 = 26.6), is clamped to 0, and the state ends.
                float fSpeed = 0.4f + iCutsceneCounter * 0.1f;
                xCutsceneMonkeyA.xOwner.xTransform.v2Pos.Y += 1;
                xCutsceneMonkeyA.xOwner.xRenderComponent.v2OffsetRenderPos.Y += fSpeed;
                if (xCutsceneMonkeyA.xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                {
                    xCutsceneMonkeyA.xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    iCutsceneState = 0;
                    iCutsceneCounter = 0;
                }
            }
            else if (iCutsceneState == 3)
            {
                iCutsceneCounter++;
                // Waits 16 frames, giving monkey A's animation 31 (set by instruction 8) time to
                // play before the key leaves.
                if (iCutsceneCounter == 16)
                {
                    iCutsceneCounter = 0;
                    iCutsceneState = 4;
                    // Clearing the carrier stops tracking, so the key keeps its last position and
                    // its own offset, which is raised to -20, while it flies.
                    xMonkeyWithKey = null;
                    xKey.xRenderComponent.v2OffsetRenderPos.Y = -20;
                }
            }
            else if (iCutsceneState == 4)
            {
                iCutsceneCounter++;
                Vector2 v2Dir = Utility.Normalize(xCutsceneMonkeyB.xOwner.xTransform.v2Pos - xCutsceneMonkeyA.xOwner.xTransform.v2Pos);
                // The key moves 12 units per frame along the direction from monkey A to monkey B,
                // recomputed every frame from the two monkeys. It does not aim at B from the key's
                // own position.
                xKey.xTransform.v2Pos += v2Dir * 12;
                if (iCutsceneCounter % 1 == 0)
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xKey.xTransform.v2Pos, xKey.xRenderComponent, Color.White * 0.5f, 0.03f, 0.7f, 0));

                // Within 120 units, B is switched to animation 109 each frame until the catch. At
                // 12 units per frame that is roughly ten frames of approach.
                if (Vector2.Distance(xKey.xTransform.v2Pos, xCutsceneMonkeyB.xOwner.xTransform.v2Pos) < 120)
                {
                    xCutsceneMonkeyB.xOwner.xRenderComponent.SwitchAnimation(109);
                }
                // Within 7 units B becomes the carrier, so tracking snaps the key onto B from the
                // next frame.
                if (Vector2.Distance(xKey.xTransform.v2Pos, xCutsceneMonkeyB.xOwner.xTransform.v2Pos) < 7)
                {
                    xMonkeyWithKey = xCutsceneMonkeyB;
                    iCutsceneCounter = 0;
                    iCutsceneState = 5;
                }
            }
            else if (iCutsceneState == 5)
            {
                iCutsceneCounter++;
                Vector2 v2Dir = Utility.Normalize(xCutsceneMonkeyB.xOwner.xTransform.v2Pos - xCutsceneMonkeyA.xOwner.xTransform.v2Pos);
                // Speed is 1 − counter/15: about 0.93 on the first frame, dropping by 1/15 each
                // frame to 0 on frame 15. In total B slides 7 units along the A-to-B direction
                // before state 6.
                float fSpeed =  1f- (iCutsceneCounter / 15f) * 1; //15 begins with no speed
                xCutsceneMonkeyB.xOwner.xTransform.v2Pos += v2Dir * fSpeed;
                if (iCutsceneCounter % 1 == 0)
                {
                    // A smoke puff each frame at B's position, offset by up to 5 units in a random
                    // direction.
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xCutsceneMonkeyB.xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5 * (float)CAS.RandomInVisual.NextDouble(),
                        SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }
                if (fSpeed <= 0)
                {
                    iCutsceneCounter = 0;
                    iCutsceneState = 6;
                    // Once the slide stops, the cutscene master's bBreak is cleared and state 6
                    // leaves Update idle until another instruction.
                    Program.game.xCutsceneMaster.bBreak = false;
                }
            }
            // Checked on its own after the chain above. Instruction 10–13 enters this state, and
            // after 30 frames the chest opener leaves the locked state.
            if (iCutsceneState == 100)
            {
                iCutsceneCounter++;
                if (iCutsceneCounter == 30)
                {
                    iCutsceneState = 0;
                    iCutsceneCounter = 0;
                    xChestOpener.xEntity.ExitLockedState();
                }
            }

            #region event goes on
            // Only non-clients spawn and prune wave monkeys.
            if (bInEvent && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Wave size is 3 plus the difficulty modifier. The HP ceiling is that many monkeys
                // at full health.
                int iMaxNumber = 3 + CAS.DifficultyModifier;
                int iMaxHP = iOneMankiMaxHP * iMaxNumber;
                float fMod = GetTotalHP() / (float)iMaxHP;
                // The ratio is the average of the HP fraction and the head-count fraction.
                // Difficulty setting 0 uses the head count alone.
                fMod = (fMod + (lxMankis.Count / (float)iMaxNumber)) / 2f;
                if (CAS.DifficultySetting == 0)
                    fMod = lxMankis.Count / (float)iMaxNumber;
                fMod += iMonkisSpawned * 0.025f;
                
                // With modifier 0 the wave size is 3. Just after the start, two full-HP monkeys
                // give (2/3 + 2/3)/2 + 2·0.025 ≈ 0.72, so a third spawns at once. Three full-HP
                // monkeys give 1 + 0.075, so no spawn follows until HP or head count drops. Since
                // each spawn adds 0.025 for good, after 35 spawns the ratio can no longer reach
                // 0.85 and spawning stops.
                if (fMod <= 0.85f)
                {
                    int iNew = iLastSpawnLocation;
                    // Redraws until the index differs from the last one, so two consecutive spawns
                    // never share a point.
                    while (iNew == iLastSpawnLocation)
                        iNew = CAS.RandomInLogic.Next(lv2PossibleSpawnLocations.Count);
                    Vector2 v2SpawnPos = lv2PossibleSpawnLocations[iNew];
                    iLastSpawnLocation = iNew;
                    // Takes the next ID from the shared pool. After instruction 7 the pool has
                    // been moved to 10, so the wave uses 10, 11 and so on.
                    SpawnMonkeyHere(v2SpawnPos, Enemy.iIDPool++);
                }
                for (int i = 0; i < lxMankis.Count; i++)
                {
                    if (lxMankis[i].xBaseStats.iHP <= 0)
                    {
                        // RemoveAt(i--) steps the index back, so the element that shifted into
                        // slot i is checked next.
                        lxMankis.RemoveAt(i--);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Collider that blocks the door. It is registered in OnAdd only while the door flag is
        /// absent and unregistered when the door counter reaches 24. As a field initializer it
        /// already exists when OnAdd runs, even though it is declared further down.
        /// </summary>
        private Collider colDoor = new BoxCollider(295, 210-7, 51, 10+3);

        /// <summary>
        /// Spawns one monkey of the time-temple type at v2Pos with the given ID and records it in
        /// lxMankis. Its MonkeyAI is set passive, with a 1000 aggro distance and the key added as
        /// something it may pick up.
        /// </summary>
        public void SpawnMonkeyHere(Vector2 v2Pos, ushort iID)
        {
            Enemy newE = Program.game._EntityMaster_AddEnemy(iID, EnemyCodex.EnemyTypes.TimeTemple_Monkey, v2Pos, 1, 0, Enemy.SpawnEffectType.Large,
                false, true, new float[] { 1 });
            lxMankis.Add(newE);
            Behaviours.MonkeyAI xMAI = newE.xBehaviour as Behaviours.MonkeyAI;
            xMAI.bPassiveMonkey = true;
            xMAI.lxDynamicEnvironmentAbleToBePickedUp.Add(xKey);
            xMAI.fAggroDistance = 1000;
            iMonkisSpawned++;

            // From the fourth spawn on, every call sets the flag again on all monkeys still in
            // lxMankis, including the new one.
            if (iMonkisSpawned >= 4)
            {
                for (int i = 0; i < lxMankis.Count; i++)
                {
                    (lxMankis[i].xBehaviour as Behaviours.MonkeyAI).bStupidKeyTargeting = true;
                }
            }
        }

        /// <summary>
        /// Acts both when an instruction is received and when it is called locally. The server
        /// relays 0–3 and 10–13 after acting on them; Update relays 14 itself.
        /// </summary>
        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0 || byInstructionID == 1 || byInstructionID == 2 || byInstructionID == 3)
            {
                // Turns off collision for the key's movement group and for all of monkey A's
                // groups. Instruction 7 turns collision back on for both monkeys.
                xKey.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                xCutsceneMonkeyA.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xCutsceneMonkeyA.xOwner.xRenderComponent.SwitchAnimation(22);
                // The instruction ID is the player number of the one who opened the chest.
                xChestOpener = Program.game._Player_GetPlayerViewByNumber(byInstructionID, true);
                List<PlayerView> views = new List<PlayerView>();
                views.Add(xChestOpener);
                xLeftMost = null;
                xRightMost = null;
                xCenter = null;
                // Leftmost among the other players, counting only those with X below 1000. On
                // equal X, the first one enumerated is kept.
                float fLeftestFound = 1000;
                foreach (PlayerView player in Program.game.dixPlayers.Values)
                {
                    if (!views.Contains(player))
                    { 
                        if (player.xEntity.xTransform.v2Pos.X < fLeftestFound)
                        {
                            fLeftestFound = player.xEntity.xTransform.v2Pos.X;
                            xLeftMost = player;
                        }
                    }
                }
                if (xLeftMost != null)
                {
                    views.Add(xLeftMost);
                    // Rightmost among the players left over, counting only those with X above 0.
                    float fRightestFound = 0;
                    foreach (PlayerView player in Program.game.dixPlayers.Values)
                    {
                        if (!views.Contains(player))
                        {
                            if (player.xEntity.xTransform.v2Pos.X > fRightestFound)
                            {
                                fRightestFound = player.xEntity.xTransform.v2Pos.X;
                                xRightMost = player;
                            }
                        }
                    }
                    if (xRightMost != null)
                    {
                        views.Add(xRightMost);
                        // Any player not yet picked becomes the center; if more than one remains,
                        // the last one enumerated wins. With two players, xRightMost and xCenter
                        // stay null, and with one player all three stay null.
                        foreach (PlayerView player in Program.game.dixPlayers.Values)
                        {
                            if (!views.Contains(player))
                            {
                                xCenter = player;
                            }
                        }
                    }
                }

                Program.game.xCutsceneMaster.LoadCutscene(SoG.CutsceneLibrary.CutsceneID._MainStory_TaiMing_OpenMonkeyChest);
                // On the server, the guard string added here stays in lsTemporaryConnectGuards
                // until the door counter reaches 24 and removes it.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    Program.game.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add("apa");
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    SendNetworkInstruction(byInstructionID);
            }
            else if (byInstructionID == KEY_BROUGHT_TO_THE_MONKEYS_INSTRUCTION)
            {
                iCutsceneCounter = 0;
                iCutsceneState = 1;
            }
            else if (byInstructionID == MONKEYS_FINISH_THROWING_KEY_INSTRUCTION)
            {
                iCutsceneCounter = 0;
                iCutsceneState = 2;
            }
            else if (byInstructionID == PLAYER_IS_OUT_OF_CUTSCENE_INSTRUCTION)
            {
                // Ends the cutscene states and moves the picked players to fixed spots: leftmost
                // to (363, 278), rightmost to (570, 278), center to (473, 343). Each is set to
                // animation 3 unless it is already playing.
                iCutsceneCounter = 0;
                iCutsceneState = 0;
                if (xLeftMost != null)
                {
                    xLeftMost.xEntity.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                    xLeftMost.xEntity.xTransform.SetBoth(new Vector2(363, 278));
                }
                if (xRightMost != null)
                {
                    xRightMost.xEntity.xTransform.SetBoth(new Vector2(570, 278));
                    xRightMost.xEntity.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                }
                if (xCenter != null)
                {
                    xCenter.xEntity.xTransform.SetBoth(new Vector2(473, 343));
                    xCenter.xEntity.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                }
                xChestOpener.xEntity.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
                // Undoes monkey A's cutscene render changes (alpha, offset, height) and stands it
                // 19 units below the chest opener.
                xCutsceneMonkeyA.xOwner.xRenderComponent.SwitchAnimation(3);
                xCutsceneMonkeyA.xOwner.xTransform.SetBoth(xChestOpener.xEntity.xTransform.v2Pos + new Vector2(0, 19));
                xCutsceneMonkeyA.xOwner.xRenderComponent.fAlpha = 1f;
                xCutsceneMonkeyA.xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                xCutsceneMonkeyA.xOwner.xRenderComponent.fVirtualHeight = 0;
                // Monkey B starts at (100, 280) with animation 21 and full alpha.
                xCutsceneMonkeyB.xOwner.xRenderComponent.SwitchAnimation(21);
                xCutsceneMonkeyB.xOwner.xTransform.SetBoth(new Vector2(100, 280));
                xCutsceneMonkeyB.xOwner.xRenderComponent.fAlpha = 1f;
            }
            else if (byInstructionID == START_KEY_THROW_INSTRUCTION)
            {
                // Turns on collision for both monkeys, including the groups that instruction 0–3
                // turned off on A, and activates both AIs.
                xCutsceneMonkeyA.xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                xCutsceneMonkeyB.xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);

                xCutsceneMonkeyA.bActive = true;
                xCutsceneMonkeyB.bActive = true;


                xCutsceneMonkeyB.xLastThrowKeyFrom = xCutsceneMonkeyA;
                xCutsceneMonkeyB.iCounter = -20;
                // Puts the key on B and runs one tracking pass so the key's height and offset
                // match B's current frame. After SetAsCarrier, xMonkeyWithKey is cleared so
                // Update's tracking stops and B's MonkeyAI holds the key.
                xKey.xTransform.v2Pos = xCutsceneMonkeyB.xOwner.xTransform.v2Pos;
                xMonkeyWithKey = xCutsceneMonkeyB;
                FakeMonkeyLiftTrackingInCutscene();
                xCutsceneMonkeyB.SetAsCarrier(xKey);
                xCutsceneMonkeyB.xThisIsTheKey = xKey;
                bInEvent = true;
                xMonkeyWithKey = null;


                // The two opening wave monkeys use the fixed IDs 5 and 6 instead of the pool, and
                // they count toward iMonkisSpawned.
                SpawnMonkeyHere(new Vector2(540, 220), 5);
                SpawnMonkeyHere(new Vector2(224, 220), 6);
                // Moves the shared ID counter to 10, so the next pool spawn in Update gets ID 10.
                Enemy.iIDPool = 10;
            }
            else if (byInstructionID == LAST_CUTSCENE_INSTRUCTION)
            {
                // Monkey A plays animation 31, which the tracking table maps to key offsets up to
                // 13 units to the right. State 3 then waits 16 frames before releasing the key.
                xCutsceneMonkeyA.xOwner.xRenderComponent.SwitchAnimation(31);
                iCutsceneCounter = 0;
                iCutsceneState = 3;
            }
            else if (byInstructionID == MONKEY_RUN_INSTRUCTION)
            {
            }
            else if (byInstructionID == 10 || byInstructionID == 11 || byInstructionID == 12 || byInstructionID == 13)
            {
                iCutsceneState = 100;
                iCutsceneCounter = 0;
                // IDs 10–13 carry player numbers 0–3, so 12 means player 2.
                xChestOpener = Program.game._Player_GetPlayerViewByNumber((byte)(byInstructionID - 10), true);
                // Only non-clients lock the player, but the unlock in state 100 runs wherever this
                // instruction ran.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    xChestOpener.xEntity.EnterLockedState();

                Program.game._Item_CreateItemGetWatcher(xChestOpener, ItemCodex.ItemTypes._KeyItem_PuzzleWorldMonkeyKey, 60, 0, false);
                // Sets the chest flag that lets Update's area check start the door.
                Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._Helper_TaiMing_PuzzleCaveMonkeyChestOpen);
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    SendNetworkInstruction(byInstructionID);
            }
            else if (byInstructionID == 14)
            {
                // Only the first 14 starts the door animation and counter; later ones find the
                // counter above 0 and do nothing.
                if (iOpenDoorCounter == 0)
                {
                    xDoor.xRenderComponent.AsAnimated().SwitchAnimation(1);
                    iOpenDoorCounter++;
                }
            }
        }
    }
}
