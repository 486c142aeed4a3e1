/*
 * Runs the Winterland bell puzzle: basic melee hits ring one of three bells, and outside the Fae
 * Village zone each hit is pushed into a fixed-length window of the latest bells. After every hit
 * the window is compared with liSequence, which starts a scripted solve, and with liFarmSequence,
 * which spawns chickens once. A solve sets iSolveCounter, which Update advances once per frame.
 * The counter plays a timed bell melody, raises Winterland_SolvedFriendBells at frame 300 and
 * unlocks hitting again at 340. Hits from the server and every Solved call are sent as network
 * instructions so clients replay the same effects.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using CAS = Reflexive.Tools.CoreAccessSystem;

namespace SoG
{
    public class Puzzle_WinterlandGlockenSpiel : DynamicEnvironment
    {
        public string sSoundOnHit = "";
        /// <summary>
        /// Default target, oldest hit first. Its length must not exceed liInput's, since ClockHit
        /// reads liInput at each of its positions.
        /// </summary>
        public List<int> liSequence = new List<int> { 1, 0, 1, 2, 1, 1 };
        /// <summary>
        /// Sliding window of the latest hits, oldest first. Its length stays fixed, and the zeros
        /// it starts with match as left-bell hits.
        /// </summary>
        public List<int> liInput = new List<int> { 0, 0, 0, 0, 0, 0 };

        /// <summary>
        /// Alternative window pattern that calls FarmSolved instead of Solved.
        /// </summary>
        public List<int> liFarmSequence = new List<int> { 2, 2, 0, 1, 1, 0 }; /* Doesn't count as solved */

        public SortedAnimated xLeftClock;
        public SortedAnimated xMidClock;
        public SortedAnimated xRightClock;
        private int iCooldown = 0;
        /// <summary>
        /// Zero when idle. Solved sets it to 1, and Update counts up to 340 and back to zero; while
        /// it is nonzero, OnHitByAttack ignores hits.
        /// </summary>
        private int iSolveCounter = 0;

        private bool bChickensSpawned = false;

        /// <summary>
        /// Takes the given list itself as the target and refills both liInput and liFarmSequence
        /// with -1 to the new length. ClockHit only writes 0 to 2 into the last window slot, so an
        /// all -1 farm pattern cannot match after this call. The -1 slots also keep the input from
        /// matching a 0-to-2 target until that many real hits have arrived.
        /// </summary>
        public void SetTargetSequence(List<int> liNewSequence)
        {
            liSequence = liNewSequence;

            liFarmSequence.Clear();
            liInput.Clear();

            for (int i = 0; i < liNewSequence.Count; i++)
            {
                liInput.Add(-1);
                liFarmSequence.Add(-1);
            }
        }

        public override void Update()
        {
            if (iCooldown > 0)
                iCooldown--;

            // Melody timeline in frames after Solved: the sound and the middle bell at 40, then
            // one bell every 15 frames, with 30-frame pauses from 100 to 130, 130 to 160 and 235
            // to 265. The flag is raised at 300 and the timeline ends at 340.
            if (iSolveCounter > 0)
            {
                iSolveCounter++;

                if (iSolveCounter == 40)
                    Program.game.xSoundSystem.PlayCue("Bell_Full", xLeftClock.xTransform.v2Pos);

                if (iSolveCounter == 40)
                    xMidClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);

                if (iSolveCounter == 55)
                    xLeftClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);

                if (iSolveCounter == 70)
                    xMidClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);

                if (iSolveCounter == 85)
                    xRightClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                if (iSolveCounter == 100)
                    xMidClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);

                if (iSolveCounter == 130)
                    xRightClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);

                if (iSolveCounter == 160)
                    xLeftClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                if (iSolveCounter == 175)
                    xRightClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                if (iSolveCounter == 190)
                    xLeftClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                if (iSolveCounter == 205)
                    xMidClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);

                if (iSolveCounter == 220)
                    xLeftClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                if (iSolveCounter == 235)
                    xMidClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                if (iSolveCounter == 265)
                    xRightClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);


                if (iSolveCounter == 300)
                {
                    // Fanfare and camera shake happen only when the trigger handler returns true
                    // for the flag.
                    if (Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.Winterland_SolvedFriendBells))
                    {
                        // Solve!
                        Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");
                        Program.game.xCamera.SetShake(60);
                    }
                }

                // Back to idle, so hits are accepted again; another solve calls the trigger
                // handler again.
                if (iSolveCounter == 340)
                    iSolveCounter = 0;

            }
        }

        public override void Setup()
        {
            // Make sure components are registered so the animations play.
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);

            StaticRenderComponent xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone013_Winterland/bells_shadow"), xTransform);
            xShadow.v2Offset = new Vector2(4, 33);
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xShadow);

            // Bells sit 20 units apart at X offsets 13, 33 and 53. ClockHit and Update use these
            // effects, so Setup must run first.
            xLeftClock = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(13, -23), SortedAnimated.SortedAnimatedEffects._Unique_Winterland_Bell));
            xMidClock = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(33, -23), SortedAnimated.SortedAnimatedEffects._Unique_Winterland_Bell));
            xRightClock = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(53, -23), SortedAnimated.SortedAnimatedEffects._Unique_Winterland_Bell));
            xLeftClock.xRenderComponent.fVirtualHeight = xMidClock.xRenderComponent.fVirtualHeight = xRightClock.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 23;
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Clients replay hits 0 to 2 through ClockHit and start the melody for 3. Other roles
            // ignore instructions.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                if (p_af[0] <= 2)
                    ClockHit((int)p_af[0]);

                else if (p_af[0] == 3)
                    Solved();
            }
        }

        /// <summary>
        /// Starts the melody timeline and sends instruction 3 so receiving clients start theirs
        /// too.
        /// </summary>
        public void Solved()
        {
            iSolveCounter = 1;

            float[] args = new float[1];
            args[0] = 3;
            SendNetworkInstruction(args);
        }

        public void FarmSolved()
        {
            // Runs once per instance via bChickensSpawned. It plays the fanfare locally and for
            // clients, then spawns 20 chickens from two areas, 15 from three others and 5 from a
            // last area, each group with its own mask and value.
            if (bChickensSpawned)
                return;

            bChickensSpawned = true;

            Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");
            Program.game._SoundSystem_SendSoundToClients(SoundSystem.SendableSound.Puzzle_Solved);

            List<Vector2> offsets = new List<Vector2>();
            List<Vector2> offsets_Fae = new List<Vector2>();
            List<Vector2> offsets_Bonuses = new List<Vector2>();

            for (int i = 0; i < 15; i++)
                offsets.Add(Utility.RandomizePositionInsideRectangle(new Rectangle(65, 440, 886, 300), CAS.RandomInLogic));
            for (int i = 0; i < 5; i++)
            {
                offsets.Add(Utility.RandomizePositionInsideRectangle(new Rectangle(763, 592, 584, 265), CAS.RandomInLogic));
                offsets_Fae.Add(Utility.RandomizePositionInsideRectangle(new Rectangle(80, 811, 649, 112), CAS.RandomInLogic));
                offsets_Fae.Add(Utility.RandomizePositionInsideRectangle(new Rectangle(794, 938, 577, 132), CAS.RandomInLogic));
                offsets_Fae.Add(Utility.RandomizePositionInsideRectangle(new Rectangle(1373, 746, 424, 313), CAS.RandomInLogic));
                offsets_Bonuses.Add(Utility.RandomizePositionInsideRectangle(new Rectangle(86, 994, 483, 82), CAS.RandomInLogic));
            }

            foreach (Vector2 vOffset in offsets)
                Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, vOffset, Utility.CreateIntMask(3), 120);
            foreach (Vector2 vOffset in offsets_Fae)
                Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, vOffset, Utility.CreateIntMask(2), 60);
            foreach (Vector2 vOffset in offsets_Bonuses)
                Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.Chicken, vOffset, Utility.CreateIntMask(1), 0);
        }

        public void ClockHit(int iWhich)
        {
            if (iWhich == 0)
            {
                xLeftClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                Program.game.xSoundSystem.PlayCue("bell_low", xLeftClock.xTransform.v2Pos);
            }
            else if (iWhich == 1)
            {
                xMidClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                Program.game.xSoundSystem.PlayCue("bell_mid", xLeftClock.xTransform.v2Pos);
            }
            else if (iWhich == 2)
            {
                xRightClock.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.RestartIfPlaying);
                Program.game.xSoundSystem.PlayCue("bell_hi", xLeftClock.xTransform.v2Pos);
            }

            // In the Fae Village zone, hits only ring bells: no window update, no matching and no
            // forwarding.
            if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.WinterLand_FaeVillage)
                return;

            // Shifts every entry one slot toward the front, dropping the oldest, and puts this hit
            // last. Example: window {1,0,1,2,1,0} followed by a hit of 1 gives {0,1,2,1,0,1}.
            for (int i = 0; i < liInput.Count - 1; i++)
                liInput[i] = liInput[i + 1];
            liInput[liInput.Count-1] = iWhich;

            // Every position must match. With the default target, the window must read middle,
            // left, middle, right, middle, middle, oldest first.
            bool bSuccess = true;
            for (int i = 0; i < liSequence.Count; i++)
            {
                if (liSequence[i] != liInput[i])
                    bSuccess = false;
            }

            if (bSuccess)
                Solved();

            // Secret farm sequence (spawns chickens, doesn't trigger a FlagID)
            bSuccess = true;
            // With the default farm pattern, the last six hits must be right, right, left, middle,
            // middle, left.
            for (int i = 0; i < liFarmSequence.Count; i++)
            {
                if (liFarmSequence[i] != liInput[i])
                    bSuccess = false;
            }

            if (bSuccess)
                FarmSolved();

            // Forwarded after local handling; clients run the same ClockHit when the instruction
            // arrives.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                float[] args = new float[1];
                args[0] = iWhich;
                SendNetworkInstruction(args);
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Only the server or single player handles hits, and only basic one- or two-handed
            // attacks with non-negative breaking power, never during the solve melody. The bell is
            // picked by the attacker's X offset from the puzzle: under 21 left, under 45 middle,
            // under 69 right, otherwise none. The extra SwitchAnimation call after ClockHit uses
            // the default cancel option.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            if ((xAtPhase.xStats.sAttackHandle == "2HBasic" ||
                xAtPhase.xStats.sAttackHandle == "1HBasic") && xAtPhase.xStats.iBreakingPower >= 0)
            {
                if (iSolveCounter > 0)
                    return;

                Vector2 v2Origin = xAtPhase.xOwner.xTransform.v2Pos;
                Vector2 v2Dist = v2Origin - xTransform.v2Pos;
                if (v2Dist.X < 21)
                {
                    ClockHit(0);
                    xLeftClock.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
                else if (v2Dist.X < 21 + 24)
                {
                    ClockHit(1);
                    xMidClock.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
                else if (v2Dist.X < 21 + 48)
                {
                    ClockHit(2);
                    xRightClock.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
            }
                
        }
    }
}
