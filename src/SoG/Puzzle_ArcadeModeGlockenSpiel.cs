/*
 * Runs a three-bell memory challenge for a RogueLikeSimonSaysChallenge bag. The bag supplies a
 * target sequence, and each basic melee hit rings the bell nearest the attacker and appends that
 * bell's index to the recorded input. The server or single player checks the input against the
 * sequence as a prefix. It reports failure to the bag at the first wrong bell and success once the
 * whole sequence matches, and either result makes later hits ignored. A server forwards each
 * counted hit to clients so they replay the bell, but clients never judge the input; FarmSolved is
 * a separate one-shot chicken reward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CAS = Reflexive.Tools.CoreAccessSystem;

namespace SoG
{
    public class Puzzle_ArcadeModeGlockenSpiel : DynamicEnvironment
    {
        public string sSoundOnHit = "";
        /// <summary>
        /// Target order of bell indices (0 left, 1 middle, 2 right). While it is empty, hits only
        /// ring bells and are neither sent nor checked.
        /// </summary>
        public List<int> liSequence = new List<int>();
        /// <summary>
        /// Bells hit since the last SetTargetSequence, in order. It grows by one per counted hit
        /// and is compared with liSequence as a prefix.
        /// </summary>
        public List<int> liInput = new List<int>();

        public bool bSequenceSet = false;

        /// <summary>
        /// Receives GlockenSpielSaysFail and GlockenSpielSaysSuccess, so it must be set before any
        /// counted hit reaches Fail or Solved.
        /// </summary>
        public Bagmen.RogueLikeSimonSaysChallenge xOwnerBag;

        /// <summary>
        /// Cleared by Fail and Solved; while it is false, OnHitByAttack ignores every hit.
        /// </summary>
        public bool bActive = true;

        public SortedAnimated xLeftClock;
        public SortedAnimated xMidClock;
        public SortedAnimated xRightClock;
        private int iCooldown = 0;

        private bool bChickensSpawned = false;

        /// <summary>
        /// Stores the given list itself rather than a copy, so later changes by the caller change
        /// the target. Input restarts from empty.
        /// </summary>
        public void SetTargetSequence(List<int> liNewSequence)
        {
            liSequence = liNewSequence;
            liInput.Clear();
        }

        public void Fail()
        {
            bActive = false;

            xOwnerBag.GlockenSpielSaysFail();
        }

        public override void Update()
        {
            // Counts down by one per update and stops at zero.
            if (iCooldown > 0)
                iCooldown--;
        }

        public override void Setup()
        {
            // Make sure components are registered so the animations play.
            Program.GetTheGame().xRenderMaster.RegisterSortedRenderComponent(xRenderComponent);

            // Registered below the sorted components so the shadow is drawn under the bells.
            StaticRenderComponent xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Bkg/Zone013_Winterland/bells_shadow"), xTransform);
            xShadow.v2Offset = new Vector2(4, 33);
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xShadow);

            // Creates the three bell effects 20 units apart, at X offsets 13, 33 and 53 above the
            // base. ClockHit uses them, so Setup must run before any hit.
            xLeftClock = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(13, -23), SortedAnimated.SortedAnimatedEffects._Unique_Winterland_Bell));
            xMidClock = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(33, -23), SortedAnimated.SortedAnimatedEffects._Unique_Winterland_Bell));
            xRightClock = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos + new Vector2(53, -23), SortedAnimated.SortedAnimatedEffects._Unique_Winterland_Bell));
            // Raises all three bells 23 above the base's virtual height so they sort in front of
            // it.
            xLeftClock.xRenderComponent.fVirtualHeight = xMidClock.xRenderComponent.fVirtualHeight = xRightClock.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight + 23;
        }

        public override void OnNetworkInstruction(params float[] p_af)
        {
            // Only clients act: values 0 to 2 replay a bell hit and 3 calls Solved. On the server
            // or in single player, instructions are ignored.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                if (p_af[0] <= 2)
                    ClockHit((int)p_af[0]);

                else if (p_af[0] == 3)
                    Solved();
            }
        }

        public void Solved()
        {
            xOwnerBag.GlockenSpielSaysSuccess();
            bActive = false;
        }

        public void FarmSolved()
        {
            // Guarded by bChickensSpawned, so it spawns once per instance: 20 chickens from two
            // areas, 15 from three others and 5 from a last area, each group with its own mask and
            // value.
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

            // With no target set, the hit is only cosmetic: nothing is sent or recorded.
            if (liSequence.Count == 0)
                return;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                float[] args = new float[1];
                args[0] = iWhich;
                SendNetworkInstruction(args);
            }

            // Clients stop here; only the authority records input and decides the result.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            liInput.Add(iWhich);

            // Example with target {2,0,1}: hits 2 then 0 give input {2,0}. The prefix matches but
            // the counts differ, so nothing happens. A third hit of 1 makes bSuccess true and
            // Solved runs, while a hit of 1 as the second hit mismatches at index 1 and Fail runs
            // at once.
            bool bSuccess = (liInput.Count == liSequence.Count);
            for (int i = 0; i < liInput.Count && i < liSequence.Count; i++)
            {
                if (liSequence[i] != liInput[i])
                {
                    Fail();
                    return;
                }
            }

            if (bSuccess)
                Solved();
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Only basic one- or two-handed attacks with non-negative breaking power count, and
            // only while active. The bell is chosen by the attacker's X relative to the puzzle's
            // position: under 21 is left, under 45 middle, under 69 right, and nothing rings from
            // 69 on. Example: an attacker 30 units to the right rings the middle bell.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            if ((xAtPhase.xStats.sAttackHandle == "2HBasic" ||
                xAtPhase.xStats.sAttackHandle == "1HBasic") && xAtPhase.xStats.iBreakingPower >= 0)
            {
                if (!bActive)
                    return;

                Vector2 v2Origin = xAtPhase.xOwner.xTransform.v2Pos;
                Vector2 v2Dist = v2Origin - xTransform.v2Pos;
                if (v2Dist.X < 21)
                    ClockHit(0);
                else if (v2Dist.X < 21 + 24)
                    ClockHit(1);
                else if (v2Dist.X < 21 + 48)
                    ClockHit(2);
            }
        }
    }
}
