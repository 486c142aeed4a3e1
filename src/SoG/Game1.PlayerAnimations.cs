using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Builds the player's weapon animations, four per set in the order up, right, down, left,
        /// so every key that the weapon layer writes (_Animations_EquipBowAnimations,
        /// WeaponContentManager.InsertIntoPRC, WeaponAssetLoader.SetPRCWeaponToNullTex) exists.
        /// Frame counts of the swings follow their attack phases (AttackPhaseCollection). Swings end
        /// in standing (0-3); the basic swings (100-107, 200-203) can be attacked out of once the
        /// blade has passed. Charge starts (550, 650) end the start-up and go on to their loops,
        /// the bow's draw (300) to the bow stance (320) and its shot (304) back to standing. The
        /// Overhead's level 4 spins (232: three spins, the stamp at frame 6) go on to its end
        /// section (236: two spins, the finisher at frame 4; _Spells_OverheadInstance), whose
        /// frame count is a pick.
        /// </summary>
        public void _Animations_SetWeaponAnimations(PlayerView xPlayerView, PlayerRenderComponent xAnimlol)
        {
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 100, "OneHanded/AttackA", 8, 6, 0, false, true);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 104, "OneHanded/AttackB", 8, 6, 0, false, true);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 132, "OneHanded/MillionStab/Finish", 6, 0, 0, false, true);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 144, "OneHanded/MillionStab/Level 4/Finish", 15, 0, 0, false, true);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 578, "OneHanded/Samurai Slash", 6, 0, 0, false, true);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 550, "Charge/OneHand/Start", 6, 0, 554, false, true);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 554, "Charge/OneHand/Fladder", 6, 0, -1, false, true);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 558, "Charge/OneHand/Fladder", 6, 0, -1, false, true);

            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 200, "TwoHanded/AttackA", 15, 9, 0, false, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 204, "TwoHanded/Overhead", 15, 0, 0, false, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 208, "TwoHanded/Spin/Level 1-2", 15, 0, 0, true, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 212, "TwoHanded/AttackB", 15, 0, 0, false, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 216, "TwoHanded/Overhead", 18, 0, 0, false, false);
            for (ushort iSet = 220; iSet <= 228; iSet += 4)
                _Animations_AddWeaponSet(xPlayerView, xAnimlol, iSet, "TwoHanded/Overhead", 6, 0, 0, false, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 232, "TwoHanded/Overhead", 6, 0, 236, false, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 236, "TwoHanded/Overhead", 6, 0, 0, false, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 260, "TwoHanded/Smash", 6, 0, 0, false, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 280, "TwoHanded/Spin/Level 3", 18, 0, 0, true, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 284, "TwoHanded/Spin/Level 3", 18, 0, 0, true, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 650, "Charge/TwoHand/Start", 6, 0, 654, false, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 654, "Charge/TwoHand/Fladder", 6, 0, -1, false, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 658, "Charge/TwoHand/Fladder", 6, 0, -1, false, false);

            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 300, "BowNew/Charge", 6, 0, 320, true, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 304, "BowNew/Release", 6, 0, 0, true, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 320, "BowNew/Idle", 1, 0, -1, true, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 324, "BowNew/Walk", 10, 0, -1, true, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 330, "BowNew/FullCharge", 1, 0, -1, true, false);
            _Animations_AddWeaponSet(xPlayerView, xAnimlol, 334, "BowNew/WalkCharge", 10, 0, -1, true, false);
            xAnimlol.dixAnimations[328] = _Animations_CreateWeaponAnimation(xPlayerView, 328, 1, "BowNew/Walk", "Right", 10, 0, -1, false);
            xAnimlol.dixAnimations[329] = _Animations_CreateWeaponAnimation(xPlayerView, 329, 3, "BowNew/Walk", "Left", 10, 0, -1, false);
            xAnimlol.dixAnimations[338] = _Animations_CreateWeaponAnimation(xPlayerView, 338, 1, "BowNew/WalkCharge", "Right", 10, 0, -1, false);
            xAnimlol.dixAnimations[339] = _Animations_CreateWeaponAnimation(xPlayerView, 339, 3, "BowNew/WalkCharge", "Left", 10, 0, -1, false);

            _Animations_AddSkillSets(xPlayerView, xAnimlol);

            // The weapon skills' charge starts end the start-up like the spells' do
            // (_Animations_AddSpellSet), and may be walked or attacked out of.
            foreach (ushort iID in new ushort[] { 550, 551, 552, 553, 650, 651, 652, 653 })
            {
                List<AnimationInstruction> lxInstructions = xAnimlol.dixAnimations[iID].lxAnimationInstructions;
                lxInstructions.Insert(0, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 3, 0)));
                lxInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.SetMoveCancel, 2)));
            }
        }

        /// <summary>
        /// The weapon skills' own animations that their charges and instances switch to. One-handed:
        /// the releases (562: Million Stabs, Spirit Slash; 566: Stinger, Quick Counter; 574: Shadow
        /// Clone) cast the skill (3, 1: ExecuteSpellCallback), which goes on to the skill's move; Quick Counter's
        /// hop back (582) starts its charge, ends the start-up (3, 0) and holds (554). Stinger's
        /// dashes (112; from charge level 3, 156) and Million Stabs' stabs (124; level 4, 136) go
        /// on until their instance ends them with the wind-downs (116, 160; 128, or the finishers
        /// 132 and 144); Quick Counter's strike (152) plays once. Two-handed: Throw's release (240)
        /// shows the cast effect (3, 2) and throws (3, 1). Frame counts of the moves follow their
        /// attack phases; the others are plain picks, as no file gives them.
        /// </summary>
        private void _Animations_AddSkillSets(PlayerView xPlayerView, PlayerRenderComponent xAnimlol)
        {
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 562, "Charge/OneHand/Release", 4, 0, false, true, true, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 566, "Charge/OneHand/Lunge", 4, 0, false, true, true, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 574, "OneHanded/Shadow Clone", 6, 0, false, true, true, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 582, "OneHanded/Quick Counter/Hop", 6, 554, true, false, true, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 112, "OneHanded/Stinger", 5, -1, false, false, true, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 116, "OneHanded/Stinger/End", 4, 0, false, false, true, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 156, "OneHanded/Stinger/Level 3", 5, -1, false, false, true, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 160, "OneHanded/Stinger/Level 3/End", 4, 0, false, false, true, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 124, "OneHanded/MillionStab/Stab", 6, -1, false, false, true, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 128, "OneHanded/MillionStab/End", 4, 0, false, false, true, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 136, "OneHanded/MillionStab/Level 4/Stab", 6, -1, false, false, true, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 152, "OneHanded/Quick Counter/Strike", 6, 0, false, false, true, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 240, "TwoHanded/Throw", 6, 0, false, true, true, false);
            // Each new loop of a Million Stabs stab (its first frame, entered from its last) clears the
            // attack's hit list, so every stab may hit once; the first's is cleared as its phase loads.
            foreach (ushort iID in new ushort[] { 124, 125, 126, 127, 136, 137, 138, 139 })
                xAnimlol.dixAnimations[iID].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFramesXtoY, 1, 1), new AnimInsEvent(AnimInsEvent.EventType.ClearAttackphaseHitlist)));
        }

        /// <summary>
        /// The catch poses (CatchMode), facing right, and left (odd IDs) as the right sheet
        /// mirrored: the start (2100, 2101: the enemy to the right, or not) goes on to the held
        /// lure (2102, 2103), which lasts until the catch ends; the end (2104, 2105) goes back to
        /// standing that way. The start and the lure have the render-on-top slot in which
        /// EnterMiniGame puts the bait, laid out like their sheets. Sheets and frame counts are
        /// plain picks: no file gives them.
        /// </summary>
        public void _Animations_AddCatchPoses(PlayerView xPlayerView, PlayerRenderComponent xAnimlol)
        {
            string[] asSheets = { "PetFeed/Start", "PetFeed/Lure", "PetFeed/End" };
            int[] aiFrames = { 6, 4, 4 };
            for (ushort iID = 2100; iID <= 2105; iID++)
            {
                int iStage = (iID - 2100) / 2;
                byte byDirection = (byte)(iID % 2 == 0 ? 1 : 3);
                PlayerAnimationTextureSet xSet = _Animations_GetAnimationSet(xPlayerView, asSheets[iStage], "Right", false, false, false, false);
                if (iStage < 2)
                    xSet.ltxRenderOnTop.Add(RenderMaster.txNullTex);
                AnimationInstruction[] axInstructions = new AnimationInstruction[0];
                if (iStage != 1)
                    axInstructions = new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, iStage == 0 ? iID + 2 : byDirection)) };
                PlayerAnimation xAnim = new PlayerAnimation(iID, byDirection, xSet, new Vector2(12f, 30f), 4, aiFrames[iStage], 24, 32, 0, 0, aiFrames[iStage],
                    iStage == 1 ? Animation.LoopSettings.Looping : Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false, axInstructions);
                if (byDirection == 3)
                    xAnim.enSpriteEffect = SpriteEffects.FlipHorizontally;
                xAnimlol.dixAnimations[iID] = xAnim;
            }
        }

        /// <summary>
        /// The item-get poses and the fishing poses (FishingPlate), which the player is switched to
        /// and waited on. Item get, facing down: the raised item (81; 83 the same, as no file tells
        /// them apart) holds its last frame until SpecialItemGetWatcher, the plate or a dialogue
        /// lowers it (82; 84), which ends standing the way the player is to look. Fishing, four per
        /// set in the order up, right, down, left (the left one the right sheet mirrored): the cast
        /// (2000, 24 frames, as the plate throws the float at its 24th) goes on to the wait with the
        /// rod out (2004), as does a false nibble (2032); the bite (2012) to its hold (2016); the
        /// hook (2020) to the reeling (2024), as does the tug every 300 frames of it (2028); the
        /// reel-in (2036, 32 frames, past the splash at the plate's 24th) and putting the rod away
        /// (2008) end standing, which the plate waits for before it pays the catch. Sheets and
        /// frame counts are plain picks: no file gives them.
        /// </summary>
        public void _Animations_AddFishingPoses(PlayerView xPlayerView, PlayerRenderComponent xAnimlol)
        {
            for (ushort iID = 81; iID <= 84; iID++)
            {
                bool bRaise = iID % 2 == 1;
                AnimationInstruction[] axInstructions = bRaise ? new AnimationInstruction[0] : new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimationOfWantedQuad, 0)) };
                xAnimlol.dixAnimations[iID] = new PlayerAnimation(iID, 2, _Animations_GetAnimationSet(xPlayerView, bRaise ? "ItemGet/Raise" : "ItemGet/Lower", "Down", false, false, false, false),
                    new Vector2(12f, 30f), 4, 3, 24, 32, 0, 0, 3, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false, axInstructions);
            }
            // The reading of a treasure map (69; the journal's map details start it, and the host
            // for a client's reading), facing down: at its sixth frame it digs up the zone's map
            // buried where the player stands (callback 1: _TreasureMap_UncoverTreasure), and it
            // ends standing. Sheet and frame count are plain picks: no file gives them.
            xAnimlol.dixAnimations[69] = new PlayerAnimation(69, 2, _Animations_GetAnimationSet(xPlayerView, "TreasureMap/Read", "Down", false, false, false, false),
                new Vector2(12f, 30f), 4, 8, 24, 32, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 6), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 1)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimationOfWantedQuad, 0)));
            string[] asDirections = { "Up", "Right", "Down", "Left" };
            string[] asSheets = { "Cast", "Wait", "End", "Bite", "Bite/Hold", "Reel/Start", "Reel", "Reel/Tug", "Nibble", "ReelIn" };
            int[] aiFrames = { 6, 4, 4, 4, 4, 4, 4, 6, 4, 8 };
            // The set each goes on to: -1 loops, 0 is standing.
            int[] aiNext = { 2004, -1, 0, 2016, -1, 2024, -1, 2024, 2004, 0 };
            for (int iSet = 0; iSet < asSheets.Length; iSet++)
            {
                for (byte by = 0; by < 4; by++)
                {
                    ushort iID = (ushort)(2000 + iSet * 4 + by);
                    AnimationInstruction[] axInstructions = new AnimationInstruction[0];
                    if (aiNext[iSet] >= 0)
                        axInstructions = new AnimationInstruction[] { new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, aiNext[iSet] + by)) };
                    PlayerAnimation xAnim = new PlayerAnimation(iID, by, _Animations_GetAnimationSet(xPlayerView, "Fishing/" + asSheets[iSet], by == 3 ? "Right" : asDirections[by], false, false, false, false),
                        new Vector2(12f, 30f), 4, aiFrames[iSet], 24, 32, 0, 0, aiFrames[iSet], aiNext[iSet] < 0 ? Animation.LoopSettings.Looping : Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false, axInstructions);
                    if (by == 3)
                        xAnim.enSpriteEffect = SpriteEffects.FlipHorizontally;
                    xAnimlol.dixAnimations[iID] = xAnim;
                }
            }
        }

        /// <summary>
        /// One set of four (iFirst + direction) from Sprites/Heroes/sAnimation/&lt;direction&gt;.
        /// Without bOwnLeftSheet the left one is the right sheet mirrored, as in the shield set.
        /// </summary>
        private void _Animations_AddWeaponSet(PlayerView xPlayerView, PlayerRenderComponent xAnimlol, ushort iFirst, string sAnimation, int iFrames, int iAttackCancelFrame, int iNext, bool bOwnLeftSheet, bool bWithShield)
        {
            string[] asDirections = { "Up", "Right", "Down", "Left" };
            for (byte by = 0; by < 4; by++)
            {
                bool bMirror = by == 3 && !bOwnLeftSheet;
                PlayerAnimation xAnim = _Animations_CreateWeaponAnimation(xPlayerView, (ushort)(iFirst + by), by, sAnimation, bMirror ? "Right" : asDirections[by], iFrames, iAttackCancelFrame, iNext, bWithShield);
                if (bMirror)
                    xAnim.enSpriteEffect = SpriteEffects.FlipHorizontally;
                xAnimlol.dixAnimations[(ushort)(iFirst + by)] = xAnim;
            }
        }

        /// <summary>
        /// A looping stance when iNext is negative; else it plays once and then plays iNext plus its
        /// direction, and from frame iAttackCancelFrame (1-based; 0 for never) it may be attacked
        /// out of.
        /// </summary>
        private PlayerAnimation _Animations_CreateWeaponAnimation(PlayerView xPlayerView, ushort iID, byte byDirection, string sAnimation, string sSheetDirection, int iFrames, int iAttackCancelFrame, int iNext, bool bWithShield)
        {
            PlayerAnimationTextureSet xSet = _Animations_GetAnimationSet(xPlayerView, sAnimation, sSheetDirection, true, false, bWithShield, false);
            bool bLoop = iNext < 0;
            AnimationInstruction[] axInstructions;
            if (bLoop)
                axInstructions = new AnimationInstruction[0];
            else if (iAttackCancelFrame > 0)
                axInstructions = new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, iAttackCancelFrame), new AnimInsEvent(AnimInsEvent.EventType.AttackCancelTrue)),
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, iNext + byDirection)),
                };
            else
                axInstructions = new AnimationInstruction[] {
                    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, iNext + byDirection)),
                };
            return new PlayerAnimation(iID, byDirection, xSet, new Vector2(24f, 40f), 4, iFrames, 48, 48, 0, 0, iFrames,
                bLoop ? Animation.LoopSettings.Looping : Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, bLoop, bLoop, bLoop, axInstructions);
        }

        /// <summary>
        /// Builds the player's spell animations that the spell charges switch to, four per set in
        /// the order up, right, down, left (the left one the right sheet mirrored). A charge starts
        /// (520; Focus 700), holds (524; 704) and flashes at each new charge level (528) back into
        /// the hold; the start-up ends with the callback that lets a released button cast
        /// (PlayerRenderComponent, CallBackAnimation 3, 0). The casts (532, 900, 920; Focus 708)
        /// show the cast effect (3, 2: OnAnimationCallback) and then cast the spell (3, 1:
        /// ExecuteSpellCallback); buffs (904) and the flamethrower (1000-1023: start, flames, end,
        /// for power 3 and up from 1012) cast from their own code. Every cast ends in standing.
        /// Frame counts are plain picks: no file gives them.
        /// </summary>
        public void _Animations_SetSpellAnimations(PlayerView xPlayerView, PlayerRenderComponent xAnimlol)
        {
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 520, "Spells/Charge/Start", 4, 524, true, false);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 524, "Spells/Charge/Hold", 4, -1, false, false);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 528, "Spells/Charge/LevelUp", 4, 524, false, false);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 532, "Spells/Cast/Summon", 6, 0, false, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 700, "Spells/Focus/Start", 4, 704, true, false);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 704, "Spells/Focus/Hold", 4, -1, false, false);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 708, "Spells/Focus/Release", 6, 0, false, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 900, "Spells/Cast/Shoot", 6, 0, false, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 904, "Spells/Cast/Buff", 6, 0, false, false);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 920, "Spells/Cast/Taunt", 6, 0, false, true);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 1000, "Spells/Flamethrower/Start", 4, 1004, false, false);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 1004, "Spells/Flamethrower/Flames", 4, -1, false, false);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 1008, "Spells/Flamethrower/End", 4, 0, false, false);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 1012, "Spells/Flamethrower/BigStart", 6, 1016, false, false);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 1016, "Spells/Flamethrower/BigFlames", 4, -1, false, false);
            _Animations_AddSpellSet(xPlayerView, xAnimlol, 1020, "Spells/Flamethrower/BigEnd", 4, 0, false, false);
        }

        /// <summary>
        /// One spell set of four (iFirst + direction). A looping stance when iNext is negative;
        /// else it plays once and then plays iNext plus its direction. A charge's own animations
        /// may be walked in when its spell lets the caster turn, else attacked out of
        /// (SetMoveCancel 2). The callbacks come before the next animation, which a cast they start
        /// replaces. A weapon skill's set (bWeaponSkill) has the weapon layer, the shield where
        /// bWithShield, and can't be walked or attacked out of.
        /// </summary>
        private void _Animations_AddSpellSet(PlayerView xPlayerView, PlayerRenderComponent xAnimlol, ushort iFirst, string sAnimation, int iFrames, int iNext, bool bStartup, bool bCast, bool bWeaponSkill = false, bool bWithShield = true)
        {
            string[] asDirections = { "Up", "Right", "Down", "Left" };
            for (byte by = 0; by < 4; by++)
            {
                List<AnimationInstruction> lxInstructions = new List<AnimationInstruction>();
                if (!bWeaponSkill && iFirst < 900 && !bCast)
                    lxInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.SetMoveCancel, 2)));
                if (bStartup)
                    lxInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 3, 0)));
                if (bCast)
                {
                    lxInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 2), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 3, 2)));
                    lxInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 3), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, 3, 1)));
                }
                if (iNext >= 0)
                    lxInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, iNext + by)));
                PlayerAnimationTextureSet xSet = _Animations_GetAnimationSet(xPlayerView, sAnimation, by == 3 ? "Right" : asDirections[by], bWeaponSkill, false, bWithShield, false);
                PlayerAnimation xAnim = new PlayerAnimation((ushort)(iFirst + by), by, xSet, new Vector2(24f, 40f), 4, iFrames, 48, 48, 0, 0, iFrames,
                    iNext < 0 ? Animation.LoopSettings.Looping : Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, false, false, false, lxInstructions.ToArray());
                if (by == 3)
                    xAnim.enSpriteEffect = SpriteEffects.FlipHorizontally;
                xAnimlol.dixAnimations[(ushort)(iFirst + by)] = xAnim;
            }
        }
    }
}
