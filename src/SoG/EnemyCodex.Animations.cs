using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Behaviours;
using static SoG.EnemyAnimationSet;

namespace SoG
{
    public partial class EnemyCodex
    {
        /// <summary>
        /// The animations each behaviour switches to, by id, with the ends, callbacks and attack
        /// hitboxes it waits for, and the move speed it reads where it sets none. Lengths the
        /// code does not give (idles, walks, hits, deaths, wind-ups) are plain picks: idles 4
        /// frames, walks 8, hit stuns 4, deaths 8.
        /// </summary>
        private static readonly Dictionary<Type, Action<EnemyAnimationSet>> denxBehaviourAnimations = new Dictionary<Type, Action<EnemyAnimationSet>>
        {
            // Sits (0) or hops (1) toward its target and strikes at it (4 to 7, up, right, down,
            // left, 18 frames as the attack category has them), lunging 16 (a pick) so its small
            // hitbox reaches, and back. Its hop speed, 0.8, is a pick.
            { typeof(SlimeAI), s => s.Loop(0, One, 4).Loop(1, One, 8)
                .Once(4, Four, 18, Push(8, 16), Push(13, -16), Then(0)).Hit(8, 4, Then(0))
                .Attacks(s.xEnemy.enType == EnemyTypes.BlueSlime ? "BlueSlime" : "GreenSlime").Speed(0.8f) },
            // Idles (0 to 3), hops (4 to 7: it moves on frames 4 to 8), bites (8 to 11, 15
            // frames), lunging 32 (a pick) from as far as 48 and half back, and flies off dying to the left
            // (10002) or right (10003): MoveInDeath slows on frames 8 to 11 and stops after.
            // 1.4 is its calm speed (server instruction 1); MakeAggro raises it to 1.8.
            { typeof(BunnyAI), s => s.Loop(0, Four, 4).Loop(4, Four, 10)
                .Once(8, Four, 15, Push(8, 32), Push(13, -16), ThenFacing(0)).Hit(12, 4, ThenFacing(0))
                .Death(10002, LeftRight, 16).Attacks("Rabbi").Speed(1.4f) },
            // Flies (0 to 3) and dives sideways (4 right, 5 left, 27 frames), 45 far (a pick,
            // its dive range is 25 to 70); a blocked dive downs it (8, 9: callback 0 lands its
            // hitbox) until it gets up (12, 13: callback 1 lifts it); a bee out of a hive starts
            // in 14, which hands animation sync back (callback 2). Its speed, 1.2, is a pick.
            { typeof(BeeAI), s => s.Loop(0, Four, 4)
                .Once(4, RightLeft, 27, Push(10, 45), ThenFacing(0))
                .Add(8, RightLeft, 4, Animation.LoopSettings.Looping, false, Callback(AtStart, 0))
                .Once(12, RightLeft, 6, Callback(4, 1), ThenFacing(0)).Once(14, One, 12, Callback(AtEnd, 2), ThenFacing(0))
                .Hit(16, 4, ThenFacing(0)).Attacks(s.xEnemy.enType == EnemyTypes.QueenBee ? "QueenBee" : "Bee").Speed(1.2f) },
            // Idles (0), walks (4), stops a charge (8), winds up (12: callback 0 at its end
            // starts the run), reels after a bounce (16, its recoil stops at callback 1), bites
            // (24, 15 frames), is hit (28: the animations in which a hit cancels the charge),
            // dies (32), comes to (36), runs (40) and turns in a run (44); its code sets every
            // speed.
            { typeof(BoarAI), s => s.Loop(0, Four, 4).Loop(4, Four, 8).Once(8, Four, 6, ThenFacing(0))
                .Once(12, Four, 10, Callback(AtEnd, 0)).Loop(16, Four, 4, Callback(4, 1))
                .Once(24, Four, 15, ThenFacing(0)).Hit(28, 4, ThenFacing(0)).Death(32, Four, 8)
                .Once(36, Four, 6, ThenFacing(0)).Loop(40, Four, 4).Loop(44, Four, 4).Attacks("Boar") },
            // The rabbit's set (its bites use the rabbit's hitboxes), with callback 0 at a bite's
            // end to decide again at once and a crouch (20 left, 21 right) to be caught in; it
            // reads a speed it never sets: 1.8, the rabbit's angry one.
            { typeof(WhiteBunnyAI), s => s.Loop(0, Four, 4).Loop(4, Four, 10)
                .Once(8, Four, 15, Push(8, 32), Push(13, -16), Callback(AtEnd, 0), ThenFacing(0)).Hit(12, 4, ThenFacing(0))
                .Loop(20, LeftRight, 4).Death(10002, LeftRight, 16).Attacks("Rabbi").Speed(1.8f) },
            // Stands (0 right, 1 left), walks (2, 3), pecks (4, 5: callback 1 puts off its next
            // cluck) and flees (8, 9); a hit stun ends in callback 0, which starts the flight.
            // 0.5 is its calm speed (CalmDown).
            { typeof(ChickenAI), s => s.Loop(0, RightLeft, 4).Loop(2, RightLeft, 8).Loop(4, RightLeft, 9, Callback(AtStart, 1))
                .Loop(8, RightLeft, 6).Hit(10, 4, Callback(AtEnd, 0)).Speed(0.5f) },
            // Sits (0) and shakes out a bee (2).
            { typeof(BeeHiveAI), s => s.Loop(0, One, 4).Once(2, One, 8, Then(0)) },
            // Hidden (0), springs up striking (10 right, 11 left, 20 frames), watches (6 right, 7
            // left), turns (22 to the left, 23 to the right), bites (14 right, 15 left, 14
            // frames), is hit (16 to 19, picked ids: its fire check keeps hits off 8 to 11,
            // which hold its rising).
            { typeof(BlommaAI), s => s.Loop(0, One, 4).Once(10, RightLeft, 20, ThenFacing(6, RightLeft)).Loop(6, RightLeft, 4)
                .Once(22, Left, 4, Then(7)).Once(23, Right, 4, Then(6)).Once(14, RightLeft, 14, ThenFacing(6, RightLeft))
                .Hit(16, 4, ThenFacing(6, RightLeft)).Attacks("Blomma") },
            // Floats (0 to 3), shoots (4 to 7: callback 1 fires the flame), reels from a shield (12
            // to 15), is hit (8 to 11) and bursts (10002). It counts no time itself: callback 0,
            // at the end of a float's loop and of a shot, lets it decide again. Its speed, 1, is a
            // pick.
            { typeof(JackLanternAI), s => s.Loop(0, Four, 4, Callback(4, 0)).Once(4, Four, 10, Callback(6, 1), Callback(AtEnd, 0), ThenFacing(0))
                .Once(12, Four, 6, ThenFacing(0)).Hit(8, 4, ThenFacing(0)).Death(10002, One, 8).Speed(1f) },
            // Stands (0 to 3), hops (4 to 7, moving on frames 3 to 7), swings (8 to 11, 16 frames,
            // stepping 10 in, a pick) and floats (15). It counts no time itself: callback 0, as a
            // stand's loop ends and as it lands, lets it decide again. Its speed, 1.5, is a pick.
            { typeof(ScarecrowAI), s => s.Loop(0, Four, 4, Callback(4, 0)).Loop(4, Four, 8, Callback(8, 0)).Once(8, Four, 16, Push(9, 10), ThenFacing(0))
                .Loop(15, One, 4).Hit(16, 4, ThenFacing(0)).Attacks("Scarecrow").Speed(1.5f) },
            // Floats (0 to 3), winds up (5 right, 7 left: callback 1 at the end starts the swoop),
            // swoops (9 right, 11 left, two frames while it lasts, dashing 60, a pick), pulls up
            // (12 right, 13 left, 14 and 15 turning), is hit (16 to 19) and rises from a portal
            // (205 waiting, 200 rising: callback 6 makes it targetable, 7 ends the spawn). It reads
            // a second hitbox, which it keeps on the barrier layer. UpdateFade sets its speeds.
            { typeof(HauntieAI), s => s.Hitbox().Loop(0, Four, 4).Once(4, Four, 8, Callback(AtEnd, 1))
                .Add(8, Four, 2, Animation.LoopSettings.Looping, false, Push(AtStart, 60))
                .Once(12, new byte[] { AnimationDirection.Right, AnimationDirection.Left, AnimationDirection.Left, AnimationDirection.Right }, 6, ThenFacing(0))
                .Hit(16, 4, ThenFacing(0)).Loop(205, One, 4).Once(200, One, 10, Callback(5, 6), Callback(AtEnd, 7), ThenFacing(0))
                .Attacks("Ghosty").Speed(0.5f) },
            // Floats (0 right, 1 left), charges (2 right, 3 left, held until it fires), fires (8
            // right, 9 left) and dies (6 right, 7 left: its callback at the end bursts it).
            { typeof(BallSparkAI), s => s.Loop(0, RightLeft, 4).Add(2, RightLeft, 4, Animation.LoopSettings.Looping, false)
                .Once(8, RightLeft, 6, ThenFacing(0, RightLeft)).Once(6, RightLeft, 8, Callback(AtEnd, 0)).Hit(12, 4, ThenFacing(0, RightLeft)) },
            // Stands and glows (1).
            { typeof(RiftCrystalAI), s => s.Loop(0, One, 4).Once(1, One, 8, Then(0)) },
            // Stands (0 to 3), walks (4 to 7), strikes (8 to 11, 13 frames, stepping 16 in from the
            // 40 it keeps: a pick), is hit (12 to 15)
            // and flies off dying (10002 left, 10003 right: slower on frames 6 to 8, still after).
            // Its speed, 1.2, is a pick.
            { typeof(FrostlingRogueAI), s => s.Loop(0, Four, 4).Loop(4, Four, 8).Once(8, Four, 13, Push(4, 16), ThenFacing(0))
                .Hit(12, 4, ThenFacing(0)).Death(10002, LeftRight, 12).Attacks("FrostlingRogue").Speed(1.2f) },
            // Stands with a snowball (0 to 3), without (16 to 19) or with a big one (20 to 23),
            // walks (4 to 7), gathers snow (24 to 27: callback 1 readies a snowball; 28 to 31:
            // callback 2 a big one), throws (8 to 11: callback 0; 32 to 35, big: callback 3), is
            // hit (12 to 15) and flies off dying (10002, 10003). Its speed, 1, is a pick.
            { typeof(FrostlingScoundrelAI), s => s.Loop(0, Four, 4).Loop(4, Four, 8).Loop(16, Four, 4).Loop(20, Four, 4)
                .Once(24, Four, 12, Callback(AtEnd, 1), ThenFacing(0)).Once(28, Four, 16, Callback(AtEnd, 2), ThenFacing(20))
                .Once(8, Four, 10, Callback(6, 0), ThenFacing(16)).Once(32, Four, 12, Callback(8, 3), ThenFacing(16))
                .Hit(12, 4, ThenFacing(0)).Death(10002, LeftRight, 12).Speed(1f) },
            // Stands (0 to 3), hops (4 to 7, moving on frames 3 to 7), leaps at its target from as
            // far as 64 (8 to 11, 18 frames, 40 in and 16 back: picks;
            // callback 0 as it strikes), is hit (12 to 15), sails in (100 right, 101 left) and
            // lands (104, 105: callback 1 stands it up). Its speed, 1.5, is a pick.
            { typeof(GiftBoxMeleeAI), s => s.Loop(0, Four, 4).Loop(4, Four, 8).Once(8, Four, 18, Push(5, 40), Push(10, -16), Callback(8, 0), ThenFacing(0))
                .Hit(12, 4, ThenFacing(0)).Loop(100, RightLeft, 4).Once(104, RightLeft, 8, Callback(AtEnd, 1))
                .Attacks("MeleeGiftBox").Speed(1.5f) },
            // As the melee box, but shoots (8 to 11: callback 0 fires) and stands up after landing.
            { typeof(GiftBoxRangedAI), s => s.Loop(0, Four, 4).Loop(4, Four, 8).Once(8, Four, 12, Callback(7, 0), ThenFacing(0))
                .Hit(12, 4, ThenFacing(0)).Loop(100, RightLeft, 4).Once(104, RightLeft, 8, ThenFacing(0, RightLeft)).Speed(1.5f) },
            // Crawls (4 to 7; angry 8 to 11, calming 12 to 15), scooting 10 or 12 a cycle (a
            // pick: its code moves it no other way), and callback 0 at each crawl's end picks the
            // next; rears up angry (16 to 19: callback 10 spills acid), is hit (20 to 23) and
            // flies off dying (100 left, 101 right; angry 102, 103: callback 11 spills more).
            { typeof(MtBloomLarvaAI), s => s.Once(4, Four, 8, Push(3, 10), Callback(AtEnd, 0)).Once(8, Four, 6, Push(3, 12), Callback(AtEnd, 0))
                .Once(12, Four, 8, Push(3, 10), Callback(AtEnd, 0)).Once(16, Four, 12, Callback(8, 10), Callback(AtEnd, 0))
                .Hit(20, 4, Callback(AtEnd, 0)).Death(100, LeftRight, 12).Death(102, LeftRight, 12, Callback(4, 11)) },
            // The crystal beetle stands (0 to 3), walks (4 to 7: callback 5 its sound), winds up
            // (8 to 11: callback 0 at the end starts the spin), spins (16 to 19, three frames, the
            // frames its category has hitboxes on: callback 1 at each end spins again while spins
            // are left), reels as the spin ends (20 to 23) and slides off dying (100: slower on
            // frames 7 and 8, still after; callback 10 throws its shards). Hits take it to 12 to
            // 15 (picked ids). Its speed, 1.4, is the one its spin's bonus is reckoned from; the
            // lengths but the spin's are picks.
            { typeof(CrystalBeetleAI), s => s.Loop(0, Four, 4).Loop(4, Four, 8, Callback(AtStart, 5)).Once(8, Four, 10, Callback(AtEnd, 0))
                .Once(16, Four, 3, Callback(AtEnd, 1)).Once(20, Four, 15, ThenFacing(0)).Hit(12, 4, ThenFacing(0))
                .Death(100, One, 12, Callback(9, 10)).Attacks("CrystalBeetle").Speed(1.4f) },
            // The red beetle as the crystal beetle, but it rises as its challenge spawns it (100,
            // particles to frame 12), spins on until a perfect guard jolts it (200) and winds up
            // again (201: callback 0) once its pause is out, and dies in 101 (callback 10 its
            // shells). Its code refills its health; only a room's end kills it.
            { typeof(RedCrystalBeetleAI), s => s.Loop(0, Four, 4).Loop(4, Four, 8, Callback(AtStart, 5)).Once(8, Four, 10, Callback(AtEnd, 0))
                .Once(16, Four, 3, Callback(AtEnd, 1)).Hit(12, 4, ThenFacing(0)).Once(100, One, 16, Then(0)).Once(200, One, 8, Then(0))
                .Once(201, One, 10, Callback(AtEnd, 0)).Death(101, One, 12, Callback(6, 10)).Attacks("RedCrystalBeetle").Speed(1.4f) },
            // The poison flower grows through its stages, resting in 1, 3, 5, 7 and 8 (the huge one
            // also shut, in 14), going up one by 0 (from 14), 2, 4 and 6 and down one by 13 (to
            // 14), 12, 11 and 10 (7 or 8 to 5); full grown in 8 it opens (9: callback 0 spits its
            // spores) and rests full again, or, the huge one, blesses the others (20: callback 1)
            // until a hit closes it (21, to 7). A small flower made a bomb swells (30, held while
            // its code counts) and bursts (31: callback 0); the huge one swells from a rest (40 to
            // 44) into its special (30: callback 3 its light, 2 the lasers, 4 shows its face; held
            // while they sweep). It dies shut (50), from a stage (51, 52, 53, 60) or open (55).
            // Lengths are picks.
            { typeof(PoisonFlowerAI), s => s.Loop(14, One, 4).Loop(1, One, 4).Loop(3, One, 4).Loop(5, One, 4).Loop(7, One, 4).Loop(8, One, 4)
                .Once(0, One, 6, Then(1)).Once(2, One, 6, Then(3)).Once(4, One, 6, Then(5)).Once(6, One, 6, Then(7))
                .Once(13, One, 6, Then(14)).Once(12, One, 6, Then(1)).Once(11, One, 6, Then(3)).Once(10, One, 6, Then(5))
                .Once(9, One, 12, Callback(6, 0), Then(s.xEnemy.enType == EnemyTypes.MtBloom_PoisonFlower_Huge ? (ushort)20 : (ushort)8))
                .Once(20, One, 16, Callback(AtStart, 1)).Once(21, One, 8, Then(7)).Once(31, One, 8, Callback(AtEnd, 0))
                .Once(40, One, 8, Then(30)).Once(41, One, 8, Then(30)).Once(42, One, 8, Then(30)).Once(43, One, 8, Then(30)).Once(44, One, 8, Then(30))
                .Death(50, One, 8).Death(51, One, 8).Death(52, One, 8).Death(53, One, 8).Death(55, One, 8).Death(60, One, 8)
                .Once(30, One, 16, s.xEnemy.enType == EnemyTypes.MtBloom_PoisonFlower_Huge ? new[] { Callback(AtStart, 3), Callback(8, 2), Callback(12, 4) } : new Instruction[0]) },
            // The solem rises as it comes (22 right, 23 left), stands (0, 1) and walks (2, 3),
            // punches (4, 5, 17 frames as the Solem category has them), digs in (10 right, 11 left:
            // callback 2 at the end takes it under, into 20, 21), bursts up by its target (6, 7:
            // callback 0 at the end strikes, 8, 9, which give callback 1 as it surfaces), aims its
            // laser (34, 35), fires (38, 39, then 42, 43 as it ends, all timed by its code) and
            // crumbles (50, 51). Hits take it to 12 to 15 (picked ids). Its walk, 1, and the
            // lengths but the strikes' are picks; the SolGem boss's own moves are added by
            // SolGemAnimations.
            { typeof(SolemAI), s => SolGemAnimations(s.Once(22, RightLeft, 12, ThenFacing(0, RightLeft)).Loop(0, RightLeft, 4).Loop(2, RightLeft, 8)
                .Once(4, RightLeft, 17, ThenFacing(0, RightLeft)).Once(10, RightLeft, 8, Callback(AtEnd, 2)).Loop(20, RightLeft, 4)
                .Once(6, RightLeft, 6, Callback(AtEnd, 0)).Once(8, RightLeft, 17, Callback(AtStart, 1), ThenFacing(0, RightLeft))
                .Loop(34, RightLeft, 4).Loop(38, RightLeft, 4).Once(42, RightLeft, 4, ThenFacing(0, RightLeft))
                .Hit(12, 4, ThenFacing(0, RightLeft)).Death(50, RightLeft, 12).Attacks("Solem").Speed(1f)) },
            // The frostling boss stands (0 to 3), walks (4 to 7), strikes (8 to 11, 13 frames as the
            // FrostlingBoss category has them, held as its code counts), winds up a dash (16 to 19:
            // callback 0 at the end sends it), dashes (20 to 23, 13 frames, its code moving it),
            // crouches to jump (24 to 27: callback 1 at the end), readies its snowballs (28 to 31)
            // and throws one (32 to 35), each ending in callback 2, which picks the next throw,
            // dash or rest, and flies off dying (10002 left, 10003 right: slower on frames 6 to 8,
            // still after). Hits that stagger it take it to 12 to 15 (picked ids, about the 34
            // ticks its code holds it). Its walk, 1, and the lengths but the strikes' are picks.
            { typeof(FrostlingBossAI), s => s.Loop(0, Four, 4).Loop(4, Four, 8).Once(8, Four, 13, ThenFacing(0))
                .Once(16, Four, 10, Callback(AtEnd, 0)).Once(20, Four, 13, ThenFacing(0)).Once(24, Four, 6, Callback(AtEnd, 1))
                .Once(28, Four, 8, Callback(AtEnd, 2)).Once(32, Four, 4, Callback(AtEnd, 2)).Hit(12, 8, ThenFacing(0))
                .Death(10002, LeftRight, 12).Attacks("FrostlingBoss").Speed(1f) },
            // The living puzzle block sleeps (0), wakes (1, held while its code waits), stands (2),
            // crouches to jump (3: callback 0, 0 at the end sends it off in 4, which gives 0, 1 as
            // it lands; its code moves it over 24 ticks), slams (5, 8 frames as the
            // LivingPuzzleBlock category has them: callback 0, 2 on the hitbox frame), crouches for
            // its super jump (6: callback 1, 0 into 7, which gives 1, 1), slams (8, 30 frames: 1, 2
            // on the hitbox frame makes the shockwaves) and, beaten, is a block (9) that may fall
            // into a hole (10). Lengths but the slams' are picks.
            { typeof(LivingPuzzleBlockAI), s => s.Loop(0, One, 4).Once(1, One, 15).Loop(2, One, 4)
                .Once(3, One, 6, Callback(AtEnd, 0, 0)).Once(4, One, 6, Callback(AtEnd, 0, 1)).Once(5, One, 8, Callback(4, 0, 2), Then(2))
                .Once(6, One, 10, Callback(AtEnd, 1, 0)).Once(7, One, 6, Callback(AtEnd, 1, 1)).Once(8, One, 30, Callback(21, 1, 2), Then(2))
                .Loop(9, One, 4).Once(10, One, 8).Attacks("LivingPuzzleBlock") },
            // The desert bird stands and walks (0 right, 1 left), swoops (2 right, 3 left, 28
            // frames as the Birdy category has them, its beak's hitbox 15 ahead on frames 12 to
            // 16; the first 24 ticks take it to its start, 70 beside its target, and it dives 55,
            // a pick, so the beak meets it), lies downed after a blocked swoop (8 right, 9 left,
            // held while its count runs: callback 2 grounds its hitbox), gets up (12, 13: callback
            // 3 lifts it) and lays an egg (14, 15 elite; 16, 17: callback 0 lays it, 1 its dust).
            // Hits take it to 4 to 7 (picked ids); its speed, 1.5, and the lengths but the swoop's
            // are picks.
            { typeof(DesertBirdAI), s => s.Loop(0, RightLeft, 8).Once(2, RightLeft, 28, Push(8, 55), ThenFacing(0, RightLeft))
                .Once(8, RightLeft, 6, Callback(AtStart, 2)).Once(12, RightLeft, 8, Callback(4, 3), ThenFacing(0, RightLeft))
                .Once(14, RightLeft, 12, Callback(6, 0), Callback(6, 1), ThenFacing(0, RightLeft)).Once(16, RightLeft, 12, Callback(6, 0), Callback(6, 1), ThenFacing(0, RightLeft))
                .Hit(4, 4, ThenFacing(0, RightLeft)).Attacks("Birdy").Speed(1.5f) },
            // Hops about (0 to 3) and at its target (4 to 7, 8 frames, its attack category);
            // callback 0 as each hop ends picks the next; reels from a shield or a hit (8 to 11:
            // callback 1 on frame 3, a pick within its shortest rest of 20 ticks, is its special
            // attack, mushrooms or a burning cloud; its rest's end hops again) and dies (16).
            { typeof(ShroomAI), s => s.Once(0, Four, 8, Callback(AtEnd, 0)).Once(4, Four, 8, Callback(AtEnd, 0))
                .Once(8, Four, 6, Callback(3, 1)).Death(16, One, 8).Attacks("Shroom") },
            // Sits (0), swells (1), spits spores (3: callback 0 at the spit), hangs from a monkey
            // (4), flies thrown (5) and lands into the room (100: callback 1 makes it targetable,
            // 2 at the end settles it).
            { typeof(MossClumpAI), s => s.Loop(0, One, 4).Once(1, One, 10).Once(3, One, 12, Callback(6, 0), Then(0))
                .Loop(4, One, 4).Loop(5, One, 4).Once(100, One, 12, Callback(6, 1), Callback(AtEnd, 2), Then(0)) },
            // Comes up (0 right, 1 left: callback 5 fills its hole, 2 makes it targetable, 0 at
            // the end decides), waits (2 right, 4 left: callback 0 as each loop ends decides again),
            // rears (6, 7: callback 3 takes it under, 1 at the end digs in), burrows (10, 11),
            // reels from a hit (8, 9: callback 4 at the end digs in), hangs from a monkey (12,
            // 13), flies thrown (16, 17), lands (18, 19: callback 7 the impact, 6 digs in), rises
            // into the room (102) and dies (100 right, 101 left). Its burrowing speed, 1.5, is a
            // pick.
            { typeof(BurroWormAI), s => s.Once(0, RightLeft, 8, Callback(2, 5), Callback(5, 2), Callback(AtEnd, 0))
                .Loop(2, Right, 8, Callback(8, 0)).Loop(4, Left, 8, Callback(8, 0))
                .Once(6, RightLeft, 10, Callback(6, 3), Callback(AtEnd, 1)).Loop(10, RightLeft, 4).Once(8, RightLeft, 8, Callback(AtEnd, 4))
                .Loop(12, RightLeft, 4).Loop(16, RightLeft, 4).Once(18, RightLeft, 8, Callback(2, 7), Callback(AtEnd, 6))
                .Once(102, One, 10, Callback(AtEnd, 2), Callback(AtEnd, 0)).Death(100, RightLeft, 8).Speed(1.5f) },
            // Stands (0 to 3), jumps (4 to 7, moving on frames 2 to 5: callback 0 as it lands picks
            // the next jump or action), grabs (8 to 11, 18 frames as the Monkey category has them:
            // callback 3 at the end starts the shot), shoots (32 to 35, 12 frames) and rests (36 to
            // 39), both back to standing, which ends its attack; is hit (12 to 15), lifts (16 to 19:
            // callback 1 at the end; its frames 2 to 4 place what it lifts), carries (20 to 23) and walks with
            // it (24 to 27, 10 frames), throws (28 to 31: callback 2 lets go), waits for a key (111
            // right, 113 left) and slides off dying (10001 left, 10003 right: slower on frames 6 to
            // 8, still after). It walks only carrying a barrel: 1, its speed then, is a pick.
            { typeof(MonkeyAI), s => s.Loop(0, Four, 4).Once(4, Four, 6, Callback(AtEnd, 0))
                .Once(8, Four, 18, Callback(AtEnd, 3)).Once(32, Four, 12, ThenFacing(0)).Once(36, Four, 6, ThenFacing(0))
                .Hit(12, 4, ThenFacing(0)).Once(16, Four, 6, Callback(AtEnd, 1), ThenFacing(20)).Loop(20, Four, 4).Loop(24, Four, 10)
                .Once(28, Four, 6, Callback(5, 2), ThenFacing(36)).Loop(111, Right, 4).Loop(113, Left, 4)
                .Death(10001, Left, 12).Death(10003, Right, 12).Attacks("Monkey").Speed(1f) },
            // The giant worm, right (even ids) or left (odd): rises as it spawns (0, 1, dust to
            // frame 11: callback 5 starts the battle), stands (2, 3: callback 8 its idle sound),
            // sleeps until a story scene wakes it (100), spits minions (16, 17: callback 4 readies
            // them, 3 at the end sends them and lets it decide), dives (6, 7: callback 0 at the end
            // makes it the ostkrok) and moves under the ground (8, 9) until it comes up (12, 13),
            // gathers itself to teleport (18, 19), sinks (10, 11: callback 6 the hole, 7 at the end
            // takes it under), waits under the ground (14, 15, the 60 ticks its code counts),
            // emerges (4, 5) and dies (20, 21; 22, 23 as it comes up), its code counting the death
            // and removing it. Coming up gives callback 1, the blast, and 2 at the end. Lengths are
            // picks.
            { typeof(GiantThornWormAI), s => s.Once(0, RightLeft, 12, Callback(8, 5), ThenFacing(2, RightLeft)).Loop(2, RightLeft, 4, Callback(AtStart, 8))
                .Loop(100, One, 4).Once(16, RightLeft, 16, Callback(8, 4), Callback(AtEnd, 3), ThenFacing(2, RightLeft))
                .Once(6, RightLeft, 8, Callback(AtEnd, 0), ThenFacing(8, RightLeft)).Loop(8, RightLeft, 4)
                .Once(12, RightLeft, 10, Callback(6, 1), Callback(AtEnd, 2), ThenFacing(2, RightLeft))
                .Once(18, RightLeft, 6, ThenFacing(10, RightLeft)).Once(10, RightLeft, 10, Callback(2, 6), Callback(AtEnd, 7), ThenFacing(14, RightLeft))
                .Loop(14, RightLeft, 4).Once(4, RightLeft, 12, Callback(8, 1), Callback(AtEnd, 2), ThenFacing(2, RightLeft))
                .Once(20, RightLeft, 12).Once(22, RightLeft, 12) },
            // Stands (0 to 3), leaps and shoots (4 to 7, moving on frames 0 to 4: callback 2 its
            // sound, 1 the needles), is hit (8 to 11) and puffs away (100: callback 0 at the end
            // removes it).
            { typeof(CacuteAI), s => s.Loop(0, Four, 4).Once(4, Four, 10, Callback(AtStart, 2), Callback(7, 1), ThenFacing(0))
                .Hit(8, 4, ThenFacing(0)).Once(100, One, 8, Callback(AtEnd, 0)) },
            // Sits (0), hops (1, moving on frames 2 to 6), winds up (10: callback 0 at the end
            // starts the saw), spins (11: callback 3 its sound) and stops (12: callback 4 stops the
            // sound, 2 at the end sits it down). It reads a walking speed it never sets: 1, a pick.
            { typeof(OrangeSlimeAI), s => s.Loop(0, One, 4).Loop(1, One, 8).Once(10, One, 8, Callback(AtEnd, 0))
                .Add(11, One, 4, Animation.LoopSettings.Looping, false, Callback(AtStart, 3)).Once(12, One, 6, Callback(AtStart, 4), Callback(AtEnd, 2))
                .Speed(1f).DeathEffect(SortedAnimated.SortedAnimatedEffects.SlimeDeathOrange) },
            // Waits underground (100: callback 0 at the end brings it up), comes up (101), hops
            // (0 to 3, moving from frame 3; callback 1 at each end picks the next hop), is hit (8
            // to 11) and dies (200: callback 2 at the end leaves its corpse). Its speed, 1, a pick,
            // is read only when it is lured to be caught.
            { typeof(VegetableAI), s => s.Once(100, One, 8, Callback(AtEnd, 0)).Once(101, One, 8, Callback(AtEnd, 1))
                .Once(0, Four, 8, Callback(AtEnd, 1)).Hit(8, 4, Callback(AtEnd, 1)).Once(200, One, 8, Callback(AtEnd, 2)).Speed(1f) },
            // Lies in the ground (0 right, 1 left), digs in (3 right, 2 left: callback 1 hides it),
            // tunnels (4, moving), springs up biting (10 right, 11 left, 20 frames as the Blomma
            // category has them, which Halloweed shares for want of its own: callback 3 throws
            // dirt, 0 at its hitbox frame brings it up), watches (6 right, 7 left), turns (22 to
            // the left, 23 to the right), bites (14 right, 15 left, 14 frames), digs back in
            // (26 right, 27 left: callback 1), throws its root (28 right, 29 left: callback 2),
            // pulls it back (30 right, 31 left) and is hit (16 to 19, picked ids: 8 to 11 hold
            // its rising, which its fire check skips). It tunnels at 1.5, the speed the arcade
            // room gives it.
            { typeof(HalloweedAI), s => s.Loop(0, RightLeft, 4).Once(2, LeftRight, 8, Callback(AtEnd, 1), Then(4)).Loop(4, One, 4)
                .Once(10, RightLeft, 20, Callback(AtStart, 3), Callback(3, 0), ThenFacing(6, RightLeft)).Loop(6, RightLeft, 4)
                .Once(22, Left, 4, Then(7)).Once(23, Right, 4, Then(6)).Once(14, RightLeft, 14, ThenFacing(6, RightLeft))
                .Once(26, RightLeft, 8, Callback(AtEnd, 1), Then(4)).Once(28, RightLeft, 10, Callback(6, 2), ThenFacing(6, RightLeft))
                .Once(30, RightLeft, 6, ThenFacing(6, RightLeft)).Hit(16, 4, ThenFacing(6, RightLeft)).Attacks("Blomma").Speed(1.5f) },
            // The Halloweed's set with its own category (10, 11, 14, 15), but it dives: digging
            // back in (26 right, 27 left) ends in callback 1 and then 4, which sends it under its
            // target to come up there; it sows thorns (28 right, 29 left, then 32, 33 while they
            // fall: callback 2 moves its hitbox to its side) and pulls back (30, 31).
            { typeof(TerrorweedAI), s => s.Loop(0, RightLeft, 4).Loop(4, One, 4)
                .Once(10, RightLeft, 20, Callback(AtStart, 3), Callback(3, 0), ThenFacing(6, RightLeft)).Loop(6, RightLeft, 4)
                .Once(22, Left, 4, Then(7)).Once(23, Right, 4, Then(6)).Once(14, RightLeft, 14, ThenFacing(6, RightLeft))
                .Once(26, RightLeft, 8, Callback(AtEnd, 1), Callback(AtEnd, 4), Then(4)).Once(28, RightLeft, 8, ThenFacing(32, RightLeft))
                .Loop(32, RightLeft, 4, Callback(AtStart, 2)).Once(30, RightLeft, 6, ThenFacing(6, RightLeft))
                .Hit(16, 4, ThenFacing(6, RightLeft)).Attacks("Terrorweed") },
            // Waits (4 to 7; 0 to 3 the same), runs (8 to 11), crouches to spring (12 to 15, held
            // while it aims), dashes (16 to 19), strikes (24 to 27, 10 frames as its category has
            // them: callback 0 at the end makes a missed dash strike leave it dizzy), spins (42,
            // 30 frames), winds up a single strike (44 to 47: callback 2 at the end strikes), is
            // dizzy (28 to 31: callback 3 its sound, 1 as each loop ends wakes it once its dizzy
            // time is out), shakes it off (38) and falls (50), and lies there: its own death drops
            // its loot, and its body stays (a ghost collider, faded out by the arena's gauntlet)
            // rather than being removed, which would drop the loot again. It runs at 1 (a pick)
            // and hits take it to 32 to 35 (picked ids).
            { typeof(VilyaTheFirst), s => s.Loop(0, Four, 4).Loop(4, Four, 4).Loop(8, Four, 8).Loop(12, Four, 4).Loop(16, Four, 4)
                .Once(24, Four, 10, ThenFacing(4), Callback(AtEnd, 0)).Once(42, One, 30, Then(6)).Once(44, Four, 10, Callback(AtEnd, 2))
                .Loop(28, Four, 8, Callback(AtStart, 3), Callback(8, 1)).Once(38, One, 10, Then(6)).Hit(32, 4, ThenFacing(4))
                .Once(50, One, 16).Attacks("VilyaFirst").Speed(1f) },
            // Hops (0 to 3 toward a spot, 4 to 7 at its target with its bite, 8 frames as the
            // Pumpkin category has them; it moves on ticks 4 to 24 of a hop): callback 0 at each
            // hop's end picks the next. It reels from a hit or a block (8 to 11, held while its
            // count runs), comes up out of the ground when spawned so (12, a pick: it waits while
            // in it) and, as the salad, falls apart (200: callback 7 leaves its remains); a
            // pumpkin leaves its PumpkinDeath effect. Its code sets its speeds.
            { typeof(PumpkinAI), s => s.Once(0, Four, 8, Callback(AtEnd, 0)).Once(4, Four, 8, Callback(AtEnd, 0)).Hit(8, 6)
                .Once(12, One, 12, Then(2)).Once(200, One, 12, Callback(AtEnd, 7)).Attacks("Pumpkin")
                .DeathEffect(s.xEnemy.enType == EnemyTypes.Pumpkin ? SortedAnimated.SortedAnimatedEffects.PumpkinDeath : s.xEnemy.enDeathEffect) },
            // The pumpkin's hops, bites (4 to 7 in the LivingSkull category), reels and wait in
            // the ground (12); out of a portal it rises (202, 16 frames, a pick: callback 6 at
            // frame 12 makes it solid, 0 at the end ends its spawning), or in 200 when the rising
            // is still not over 100 ticks in. It goes at once when killed, leaving its
            // LivingSkullDeath effect. Its code sets its speeds.
            { typeof(LivingSkullAI), s => s.Once(0, Four, 8, Callback(AtEnd, 0)).Once(4, Four, 8, Callback(AtEnd, 0)).Hit(8, 6)
                .Once(12, One, 12, Then(2)).Once(202, One, 16, Callback(12, 6), Callback(AtEnd, 0), Then(2))
                .Once(200, One, 8, Callback(AtStart, 6), Callback(AtEnd, 0), Then(2)).Attacks("LivingSkull")
                .DeathEffect(SortedAnimated.SortedAnimatedEffects.LivingSkullDeath) },
            // Stands (0 to 3; 2 as the fight starts), hops about (4 to 7: it moves on frames 4 to
            // 8), strikes (8 to 11, 25 frames as the TrickTreat category has them: its own is not
            // in the collection, and the trick-or-treat strike is the closest), calls its crows
            // (16 to 19: callback 2 sends them), crouches to leap (20 to 23: callback 3 takes it
            // up), flies (32 to 35: callback 4 aims the leap), comes down (28 to 31) and lands
            // (36 to 39: callback 5 drops its shadow, 0 lets it decide at once); 3 and 15 are its
            // taunts. It counts no time itself: callback 0, as a stand's loop ends and as a hop
            // ends, lets it decide again. It hops at 1.5 (a pick); hits take it to 24 to 27
            // (picked ids).
            { typeof(PumpkingAI), s => s.Loop(0, Four, 4, Callback(4, 0)).Loop(4, Four, 8, Callback(8, 0)).Once(8, Four, 25, ThenFacing(0))
                .Once(16, Four, 16, Callback(8, 2), ThenFacing(0)).Once(20, Four, 8, Callback(AtEnd, 3)).Once(32, Four, 4, Callback(2, 4))
                .Once(28, Four, 4).Once(36, Four, 8, Callback(AtStart, 5), ThenFacing(0), Callback(AtEnd, 0)).Loop(15, One, 4)
                .Hit(24, 4, ThenFacing(0)).Attacks("TrickTreat").Speed(1.5f) },
            // Stands (0 to 3), prances (4 to 7), circles (8 to 11), gets up (12 right, 13 left),
            // strikes (16 up, 17 right, 18 down, 19 left, 25 frames as the FreddiFirst category
            // has them), falls (20) and reels from a shield (22 to 25). Its walk, 1.2, is the one
            // the arcade room gives it; hits take it to 52 to 55 (picked ids). The arcade room
            // swaps in TediBrawler, which switches to the same ids.
            { typeof(TediBrawler_MK2), s => s.Loop(0, Four, 4).Loop(4, Four, 4).Loop(8, Four, 8).Once(12, RightLeft, 8, ThenFacing(0))
                .Once(16, Four, 25, ThenFacing(0)).Death(20, One, 16).Once(22, Four, 8, ThenFacing(0)).Hit(52, 4, ThenFacing(0))
                .Attacks("FreddiFirst").Speed(1.2f) },
            // Flies (0 to 3), stings (4 right, 5 left, 27 frames as the QueenBee category has
            // them, diving 45 as the bee does: she stings from 25 to 70 away), lies downed after a blocked sting (8 right, 9 left, held while her count
            // runs: callback 0 grounds her hitbox) and gets up (12 right, 13 left: callback 1
            // lifts it), comes in (14: callback 2 hands animation sync back), fires stingers (25
            // right, 26 left, again in 17, 18: callback 3 shoots, 4 at the end picks the next;
            // 19, 20 end the volley), spews honey (21 right, 22 left: callback 5) and calls her
            // guards (23 right, 24 left: callback 6). Hits take her to 32 to 35 (picked ids:
            // 15 to 20 and 25 to 30 hold her decisions). Lengths but the sting's and her speed,
            // 1.2 (the bee's), are picks.
            { typeof(QueenBeeAI), s => s.Loop(0, Four, 4).Once(4, RightLeft, 27, Push(10, 45), ThenFacing(0))
                .Add(8, RightLeft, 4, Animation.LoopSettings.Looping, false, Callback(AtStart, 0)).Once(12, RightLeft, 6, Callback(4, 1), ThenFacing(0))
                .Once(14, One, 12, Callback(AtEnd, 2), ThenFacing(0)).Once(25, RightLeft, 8, Callback(4, 3), Callback(AtEnd, 4))
                .Once(17, RightLeft, 8, Callback(4, 3), Callback(AtEnd, 4)).Once(19, RightLeft, 6, ThenFacing(0))
                .Once(21, RightLeft, 16, Callback(8, 5), ThenFacing(0)).Once(23, RightLeft, 12, Callback(8, 6), ThenFacing(0))
                .Hit(32, 4, ThenFacing(0)).Attacks("QueenBee").Speed(1.2f) },
            // Comes up (0, the 40 ticks its code holds it: callback 10 makes it killable), stands
            // (2), strikes with its special (31, 16 frames: callback 12 at frame 8 sends it, 13 at
            // the end marks it done), sinks (20: callback 11 hides it, held while hidden) and dies
            // (40, 40 frames, over its 120 ticks of explosions: callback 20 removes it). Hits take
            // it to 32 to 35 (picked ids); lengths are picks.
            { typeof(MotherPlantAI), s => s.Once(0, One, 10, Callback(AtStart, 10)).Loop(2, One, 4)
                .Once(31, One, 16, Callback(8, 12), Callback(AtEnd, 13), Then(2)).Once(20, One, 8, Callback(4, 11))
                .Once(40, One, 40, Callback(AtEnd, 20)).Hit(32, 4, Then(2)) },
            // The season hydra's head, right (even ids) or left (odd), its code timing and moving
            // it: idles (0), turns (2: to the right, 3: to the left, back to the idle), winds up a
            // headbutt (4; turning in it, 6), lunges (8, until it hits the ground), lies stunned
            // (10) and gets up (22, the 60 ticks its code gives it), readies its breath (12, 25
            // the autumn head's shot), leans out (16) and breathes (18 right, 19 left, 24 down),
            // ends it (20: callback 0 stops the breath's sound), rises out of the water or falls
            // dying (27, held: its code removes it) and settles (31, its frames 7 to 9 read). Out
            // of its season it plays the same 100 ids higher. Its neck is six balls (the count its
            // comments reckon with), which InitBallzAndStuff places; its code moves the head by
            // position past its room's blockers, which keep the players out of the water, and
            // makes a head lying on the ground an obstacle with a collider of its own, so its
            // movement collider is off. Lengths are picks.
            { typeof(SeasonHydraAI), SeasonHydraAnimations },
            // The solo hydra (the arcade's season survival challenge, the season rooms of floor 6,
            // the dojo's season fight) is the season hydra's head on its own, with the same ids
            // played the same way (its breaths for its season, its headbutt, stunned, getting up,
            // rising and dying). Its neck is five balls (the count its comments reckon with: head
            // root 70 px up, balls turning on ticks 0 to 8, exploding on ticks 70 to 110), which
            // InitBallzAndStuff places; its movement collider is off as the season hydra's is (its
            // pit's blocker lies right under its head). Lengths are picks.
            { typeof(SoloHydraAI), SoloHydraAnimations },
            { typeof(PapaSlime), PapaSlimeAnimations },
            { typeof(RedPapaSlime), PapaSlimeAnimations },
            // Pecko stands (0 right, 1 left), winds up a peck (2, 3: callback 0 at the end
            // strikes), turns to the left (4) or right (5), looks back (6, 7), walks on (8, 9)
            // and back (10, 11), takes off (12, 13: callback 2 lifts it) into its flight (14, 15,
            // whose frame 4 starts a landing), lands (16, 17: callback 4 sets it down, 3 at the
            // end ends the flight) and kicks sand behind it (18, 19: callback 5 with 0, 1 for the
            // two kicks and 2 to end them). 1 is the walk speed its turns set (at difficulty 0);
            // lengths are picks.
            { typeof(BirdieAI), s => s.Loop(0, RightLeft, 4).Once(2, RightLeft, 6, Callback(AtEnd, 0), ThenFacing(0, RightLeft))
                .Once(4, Right, 6, Then(1)).Once(5, Left, 6, Then(0)).Once(6, RightLeft, 4, ThenFacing(0, RightLeft))
                .Loop(8, RightLeft, 8).Loop(10, RightLeft, 8).Once(12, RightLeft, 4, Callback(AtEnd, 2), ThenFacing(14, RightLeft))
                .Loop(14, RightLeft, 6).Once(16, RightLeft, 8, Callback(7, 4), Callback(AtEnd, 3))
                .Once(18, RightLeft, 12, Callback(3, 5, 0), Callback(6, 5, 1), Callback(9, 5, 2), ThenFacing(0, RightLeft)).Speed(1f) },
            // The echo floats (0 right, 1 left), dashes (2, 3), swings after a dash (6, 7) or from
            // close by (10, 11: callback 1 puts its sword behind, 0 at the end cuts) and dies
            // (1000, 1001: callback 200 at the end leaves its remains and loot). Its speed, 1, and
            // the lengths are picks.
            { typeof(EchoOfMadnessAI), s => s.Loop(0, RightLeft, 4).Loop(2, RightLeft, 4).Loop(4, RightLeft, 4)
                .Once(6, RightLeft, 8, Callback(3, 1), Callback(AtEnd, 0), ThenFacing(0, RightLeft))
                .Once(10, RightLeft, 8, Callback(3, 1), Callback(AtEnd, 0), ThenFacing(0, RightLeft))
                .Once(1000, RightLeft, 8, Callback(AtEnd, 200)).Speed(1f) },
            // The robot stands and walks (0 to 3), strikes (4 to 7, 12 frames as its category has
            // them, stepping 16 in, a pick, so its reach meets a target 35 away), is hit (8 to 11, picked ids), reels from a shield (12 to 15), winds up a dash
            // (16 to 19) and dashes (20 to 23: callback 2 its sound), brakes sliding (24 to 27:
            // callback 3 at the start slows it over 24 ticks, 0 at the end stops the sound and lets
            // it decide), crouches to jump down (28 to 31), stands up after landing (36 to 39) and
            // flies off dying (10002 left, 10003 right: slower on frames 7 to 10, still after 11).
            // 1.2 is the walk speed SetFastMode gives at difficulty 0; lengths are picks.
            { typeof(BrawlerBotAI), s => s.Loop(0, Four, 8).Once(4, Four, 12, Push(4, 16), ThenFacing(0)).Hit(8, 4, ThenFacing(0)).Once(12, Four, 6, ThenFacing(0))
                .Once(16, Four, 6, ThenFacing(20)).Loop(20, Four, 4, Callback(AtStart, 2))
                .Add(24, Four, 6, Animation.LoopSettings.Clamp, true, Callback(AtStart, 3), Callback(AtEnd, 0), ThenFacing(0))
                .Once(28, Four, 6).Once(36, Four, 6, ThenFacing(0)).Death(10002, LeftRight, 16).Attacks("BrawlerBot").Speed(1.2f) },
            // The bishop (BishopAI, ruler and pool copies alike) stands (0 to 3; 1 right and 3 left
            // before a javelin; 2 when he appears or is parked), walks (4 to 7), swings (8 to 11,
            // the 15 frames of the Bishop category, held until his code recovers at 60 ticks),
            // recovers (12 to 15, back to his stand, from which his waiting turns him), dashes
            // before a strike (21 right, 23 left: callback 13 at the end sends him in) and leaps to
            // throw (25, 27). The scythe: he readies it (100), slashes (102 left to right, 108
            // right to left: callback 0 its sweep, 1 the blow), readies again (105, 106) and puts
            // it away (104: callback 4 its blast, a pick). The spear waits under ground (200) and
            // thrusts (202: callback 2 the stab, 3 makes him targetable). The sword throw: winds up
            // (300), throws (301: callback 5 picks the catchers, 6 sends the swords), follows
            // through (302), catches to throw on (303) or for the last time (304: callback 7 at the
            // end takes him away); roaming, he throws (305: callback 10 picks, 11 sends), follows
            // through (306), ends (309) and a catcher catches (308: callback 7). The javelin: aims
            // (401 right, 403 left), throws (405, 407: callback 9) and recovers (409, 411, to his stand). He
            // tosses fire (500: callback 14 its sound, 12 the fire) and casts the multi-slash
            // (600). His code times every step and moves him itself; his walk speed, 2, and the
            // lengths are picks.
            { typeof(BishopAI), s => s.Loop(0, Four, 4).Loop(4, Four, 8).Once(8, Four, 15).Once(12, Four, 8, ThenFacing(0))
                .Once(21, Right, 6, Callback(AtEnd, 13)).Once(23, Left, 6, Callback(AtEnd, 13)).Loop(25, Right, 4).Loop(27, Left, 4)
                .Loop(100, One, 4).Once(102, One, 7, Callback(AtStart, 0), Callback(2, 1)).Once(108, One, 7, Callback(AtStart, 0), Callback(2, 1))
                .Once(105, One, 4, Then(100)).Once(106, One, 4, Then(100)).Once(104, One, 8, Callback(2, 4))
                .Loop(200, One, 4).Once(202, One, 12, Callback(2, 2), Callback(6, 3))
                .Loop(300, One, 4).Once(301, One, 6, Callback(1, 5), Callback(3, 6)).Once(302, One, 6).Once(303, One, 6, Then(300))
                .Once(304, One, 8, Callback(AtEnd, 7)).Once(305, One, 10, Callback(1, 10), Callback(3, 11)).Once(306, One, 8)
                .Once(308, One, 8, Callback(AtEnd, 7)).Once(309, One, 6, Then(2))
                .Loop(401, Right, 4).Loop(403, Left, 4).Once(405, Right, 6, Callback(AtStart, 9)).Once(407, Left, 6, Callback(AtStart, 9))
                .Once(409, Right, 8, Then(1)).Once(411, Left, 8, Then(3)).Once(500, One, 10, Callback(AtStart, 14), Callback(6, 12), Then(2)).Once(600, One, 12)
                .Attacks("Bishop").Speed(2f) },
            // The guardian crystal idles green (0), blue (100) or purple (200); green, it starts a
            // beam (1: callback 0 at the end fires it) and beams or is beamed at (2); blue, it
            // readies its shield (101: callback 1 throws it) and shields (102); purple, it lays its
            // slowing field (201) and ends it (203). Hits take it to 4 to 7 (picked ids), which
            // end in callback 2, back to the idle of its colour; it dies in 10002. 1 is the speed
            // SetFastMode gives out of a beam; lengths are picks.
            { typeof(CrystalAI), s => s.Loop(0, One, 4).Once(1, One, 8, Callback(AtEnd, 0), Then(2)).Loop(2, One, 4)
                .Loop(100, One, 4).Once(101, One, 8, Callback(AtEnd, 1)).Loop(102, One, 4).Loop(200, One, 4).Once(201, One, 8)
                .Once(203, One, 8, Callback(AtEnd, 2)).Hit(4, 4, Callback(AtEnd, 2)).Death(10002, One, 8).Speed(1f) },
            // The temple guardian stands (0: its idle count runs only in it, and it glides to its
            // spots at its move speed, 1, a pick), throws fans to the right (1: callback 2) or left
            // (6: callback 3) or homing, side or trail fans (2: callback 4), raises its special (3,
            // then 4 again and again: callback 0 at each end, its code going on to 5 on the
            // eighth; 5: callback 1 raises its shield and the ring; its special waits for 0),
            // starts its fan rain or pendulum to the right (10: callback 5), left (13: 6) or both
            // sides (16: 7), throws on (11, 14, 17: callback 8 at each end throws again or, once
            // its code is done, goes on to 12, 15, 18, back to standing) and lies broken (110).
            // Nothing in its code switches back to 0: each attack's end does. Lengths are picks.
            { typeof(TempleGuardianAI), s => s.Loop(0, One, 4).Once(1, One, 12, Callback(8, 2), Then(0)).Once(6, One, 12, Callback(8, 3), Then(0))
                .Once(2, One, 12, Callback(8, 4), Then(0)).Once(3, One, 8, Callback(AtEnd, 0)).Once(4, One, 4, Callback(AtEnd, 0))
                .Once(5, One, 8, Callback(4, 1), Then(0)).Once(10, One, 8, Callback(AtEnd, 5), Then(11)).Once(13, One, 8, Callback(AtEnd, 6), Then(14))
                .Once(16, One, 8, Callback(AtEnd, 7), Then(17)).Once(11, One, 6, Callback(AtEnd, 8)).Once(14, One, 6, Callback(AtEnd, 8))
                .Once(17, One, 6, Callback(AtEnd, 8)).Once(12, One, 6, Then(0)).Once(15, One, 6, Then(0)).Once(18, One, 6, Then(0))
                .Once(110, One, 12).Speed(1f) },
            // The mimic's first stage stands (0 to 3: it starts in 2, as its floor sets it), hops at
            // its target (4 to 7, 8 frames as its MimicA category has them, the bite on the sixth:
            // callback 6 its sound at the start, 4 the bite's look with the bite, 0 at the end
            // picks the next hop, its rage or its jump fiesta), reels from a blow or a perfect
            // guard (8 to 11, also its hit animations), crouches for its fiesta (12 to 15, held the
            // 100 ticks its code gives it), leaps (20 to 23: callback 1 at the end sends it
            // flying), lands and bashes (28 to 31: callback 2 the landing's shockwaves, 3 at the
            // end takes the next spot and leaps again in 24 to 27: callback 1 at the end), rages
            // (32: callback 5 at the end) and shakes before its last bash (102 right, 103 left).
            // A hop reaches 20 times its speed: 2 is a pick, as are the lengths but the hop's.
            { typeof(MimicStageA_AI), s => s.Loop(0, Four, 4).Once(4, Four, 8, Callback(AtStart, 6), Callback(6, 4), Callback(AtEnd, 0)).Hit(8, 6)
                .Loop(12, Four, 4).Once(20, Four, 6, Callback(AtEnd, 1)).Once(24, Four, 6, Callback(AtEnd, 1)).Once(28, Four, 8, Callback(2, 2), Callback(AtEnd, 3))
                .Once(32, One, 16, Callback(AtEnd, 5)).Once(102, RightLeft, 4).Attacks("MimicA").Speed(2f) },
            // The mimic's second stage sleeps (100) until a blow or a taunt wakes it (101, held the
            // 120 ticks its code gives it), stands (2 down, 50 up, 51 right, 53 left: callback 7 at
            // each loop's last frame lets it decide, once its count allows, on a coin shower, a jump or
            // its finale), opens for a shower (30: callback 8 at the end starts the spew, which its
            // code ends in 32: callback 7 at the end starts its eating), makes its first eating hop
            // (20 to 23) and hops on to each next coin (8 to 11: callback 3 with 3 and 1 as it takes
            // off, 10 the sound, 2 eats the coin, 0 lands and knocks up the next, 3 with 0 and 2 as
            // it lands, 1 at the end hops on or stands; its code moves it over the frames 1 to 5
            // its code reads, at 4 ticks a frame as its 20 ticks at its speed-up of 1.25 give),
            // starts a jump (40: callback 5 picks the spot, 4 at the end flies; again in a chain
            // 41: callback 4), flies (42, 15 frames as its code reads them: callback 6 lands it
            // on its eighth, the 28 ticks its code gives the flight) and lands (43: callback 7 at
            // the end). Its spew of the rest of its mouth (24 to 27, callback 9) is left out: no
            // animation of its code sends that callback. Its landings strike with a box like its
            // movement collider, which its code reads as a box: it gets one (28 by 14, as the
            // fridge's, a pick). Lengths but the flight's are picks.
            { typeof(MimicStageB_AI), MimicStageBAnimations },
            // The mimic's third stage sleeps (100) until blows of breaking power 4 or a taunt wake
            // it (101, held the 120 ticks its code gives its waking, then 0), sits (0: only in 0
            // does its code pick its next spit), readies a small spit (10, held the 60 ticks its
            // code gives it) and spits (12: callback 0 on its sixth frame sends the spit and sets
            // it sitting, then 0), readies a coin shower (20, 22, held 40 ticks each by its code),
            // opens (24: callback 2 at the end, the burst, then 25), spews (25: its shower counts
            // only the ticks of 25) and closes (26, then 0). Its death is timed by its code alone:
            // it flickers (220, 222, 224), grows (226, 227) and beams (200, 202, 203, 206, 207,
            // 211), each held till the next. It does not walk: its code moves it nowhere, and
            // its attacks are the things it spits. Lengths are picks but the waking's.
            { typeof(MimicStageC_AI), s => s.Loop(100, One, 4).Once(101, One, 30, Then(0)).Loop(0, One, 4).Loop(10, One, 4)
                .Once(12, One, 8, Callback(6, 0), Then(0)).Loop(20, One, 4).Loop(22, One, 4).Once(24, One, 6, Callback(AtEnd, 2), Then(25))
                .Loop(25, One, 4).Once(26, One, 6, Then(0)).Loop(220, One, 2).Loop(222, One, 2).Loop(224, One, 2).Once(226, One, 6)
                .Loop(227, One, 4).Once(200, One, 4).Once(202, One, 6).Once(203, One, 6).Once(206, One, 6).Once(207, One, 6).Once(211, One, 2) },
            // The yeti stands (0 to 3), walks (4 to 7), swipes (8 to 11, 16 frames as its category
            // has them), draws breath (12 to 15, the 30 ticks its code holds it), blows (20 to 23:
            // callback 0 as the breath lands, 1 drops an elite's crate), gets its breath back (24
            // to 27) and dies (28 to 31). Its code moves it; lengths but the swipe's are picks.
            { typeof(YetiAI), s => s.Loop(0, Four, 4).Loop(4, Four, 8).Once(8, Four, 16, ThenFacing(0)).Once(12, Four, 8)
                .Once(20, Four, 15, Callback(5, 0), Callback(AtEnd, 1)).Once(24, Four, 8, ThenFacing(0)).Death(28, Four, 16).Attacks("Yeti") },
            // The statue sleeps still (18, a picked id, in which it starts: waking switches to 0 or
            // 1, which a statue already in 0 would skip), wakes (0 right, 1 left, as the ids below:
            // callback 0 at the end stands it up in 10), crouches to leap (2: callback 2 with 0 sends it), flies (4), falls (6),
            // slams (8, 20 frames as the RegularStatue category has them: callback 2 with 2 and 20 as
            // it lands), crumbles (16) into rubble (14, a picked id: a blow counts on rubble only
            // below 16), breaks (100) and comes back to life (104: callback 3 with 0 and 1). Hits
            // take it to 20 to 23 (picked ids). Its code moves it; lengths are picks.
            { typeof(BasicStatueAI), s => s.Loop(18, One, 4).Once(0, RightLeft, 8, Callback(AtEnd, 0)).Loop(10, RightLeft, 4).Once(2, RightLeft, 6, Callback(AtEnd, 2, 0))
                .Loop(4, RightLeft, 4).Loop(6, RightLeft, 4).Once(8, RightLeft, 20, Callback(AtStart, 2, 2), Callback(AtStart, 20), ThenFacing(10, RightLeft))
                .Once(16, RightLeft, 8, ThenFacing(14, RightLeft)).Loop(14, RightLeft, 4).Once(100, RightLeft, 8)
                .Once(104, RightLeft, 8, Callback(AtStart, 3, 0), Callback(AtEnd, 3, 1), ThenFacing(10, RightLeft)).Hit(20, 4, ThenFacing(10, RightLeft)).Attacks("RegularStatue").xEnemy.xRenderComponent.iActiveAnimation = 18 },
            // PhaseMan stands (0 to 3), fades out (4 to 7: callback 0 at the end takes its
            // colliders away) into its phase (8 to 11, moving) and back in (12 to 15: callback 1
            // gives them back), charges and fires its stun shot (18: callback 2 with 0 charges, 2
            // with 1 fires; its end back to a stand ends the attack), reels stunned (20 to 23, held
            // while its count runs) and gets up (28 to 31), readies its bullets (32 to 35: callback
            // 3 at the end lets them fly), fires (36 to 39, 44 to 47) and stops (40 to 43), readies
            // its zap (50, held while it marks the route), sets off on it (54, then the phase of
            // 10) and dies (100 right, 101 left). Its code moves it along its last heading in any
            // animation that moving may cut: only its phase (8 to 11) is so, its stand, volley and
            // zap wind-up loops hold it where it is. The arcade's phase man (RoguePhasemanAI) is
            // made as this one and keeps this set. Its phase speed, 3, and the lengths are picks.
            { typeof(PhasemanAI), s => s.Add(0, Four, 4, Animation.LoopSettings.Looping, false).Once(4, Four, 6, Callback(AtEnd, 0), ThenFacing(8)).Loop(8, Four, 4)
                .Once(12, Four, 6, Callback(AtStart, 1), ThenFacing(0)).Once(18, One, 16, Callback(4, 2, 0), Callback(10, 2, 1), Then(2))
                .Once(20, Four, 4).Once(28, Four, 8, ThenFacing(0)).Once(32, Four, 8, Callback(AtEnd, 3)).Add(36, Four, 4, Animation.LoopSettings.Looping, false)
                .Once(40, Four, 6, ThenFacing(0)).Once(44, Four, 6, ThenFacing(36)).Add(50, One, 4, Animation.LoopSettings.Looping, false).Once(54, One, 4, Callback(AtEnd, 0), Then(10))
                .Death(100, RightLeft, 16).Speed(3f) },
            // The Lood runs (0, in place: its code moves it nowhere), warns as its time runs out
            // (101 right, 103 left, held over the 60 ticks its code gives them) and leaves (109
            // right, 111 left: callback 2 as it starts begins its natural death, which its code
            // ends once it has risen out of sight). Lengths are picks.
            { typeof(LoodAI), s => s.Loop(0, One, 4).Loop(101, Right, 4).Loop(103, Left, 4).Once(109, Right, 8, Callback(AtStart, 2)).Once(111, Left, 8, Callback(AtStart, 2)) },
            // Marino stands (0) and walks (4) toward its target at a speed it never sets: 1, a pick,
            // and swipes (16 to 19, 12 frames as the Marino category has them).
            { typeof(MarinoOneAI), s => s.Loop(0, One, 4).Loop(4, One, 8).Once(16, Four, 12, Then(0)).Attacks("Marino").Speed(1f) },
            // The gundam's head stands (0) and looks about (100 to 106, left to right, as it turns
            // to its target: callback 1 as it first looks shows its parts), readies the smash
            // (14), is knocked down (15) and lies open to blows (20), flinching (18, 19), braces
            // (21) and shocks (16), rises again (6), holds its bullet hells (7, 12; 22, 23 as it
            // turns) until they end (9), is downed beaten (4), flickers and counts down in its
            // overheat (10, 11), bursts (5) and lies wrecked (17). Its code times all of it and
            // moves it not at all; lengths are picks.
            { typeof(GundamHeadAI), s => s.Loop(0, One, 4).Loop(100, One, 4, Callback(AtStart, 1)).Loop(101, One, 4, Callback(AtStart, 1))
                .Loop(102, One, 4, Callback(AtStart, 1)).Loop(103, One, 4, Callback(AtStart, 1)).Loop(104, One, 4, Callback(AtStart, 1))
                .Loop(105, One, 4, Callback(AtStart, 1)).Loop(106, One, 4, Callback(AtStart, 1)).Once(14, One, 8).Once(15, One, 8, Then(20))
                .Loop(20, One, 4).Once(18, One, 4, Then(20)).Once(19, One, 4, Then(20)).Once(21, One, 6).Once(16, One, 8).Once(6, One, 8, Then(103))
                .Loop(7, One, 4).Loop(12, One, 4).Loop(22, One, 4).Loop(23, One, 4).Once(9, One, 8, Then(103)).Once(4, One, 8)
                .Loop(10, One, 4).Loop(11, One, 4).Once(5, One, 12).Once(17, One, 8) },
            // The gundam's hands, right (even ids) or left (odd): rest (0, 1), aim and punch (2, 3,
            // its code moving it and making the punch's hitbox), lie where the punch landed (18,
            // 19) and go back (4, 5, into their rest), rise for the smash (6 right, 7 left), slam
            // (8, 9: callback 0 as they land, 7 ticks from where they rise to, makes the slam's
            // hitbox and downs the head), shake on the ground (10, 11) and lift (12, 13: callback 1
            // as they leave the ground, after the three frames their code holds them), go back
            // after the smash (16, 17) or, the head beaten, slam once more (20, 21: callback 2 as
            // they land from as high as 210 above) and twitch (22 to 27), flex at rest (28, 29),
            // sink as the head dies (30, 31) and rise and drop as the fight starts (32 to 35).
            // Lengths are picks.
            { typeof(GundamHandAI), s => s.Loop(0, RightLeft, 4).Loop(2, RightLeft, 4).Once(18, RightLeft, 6).Once(4, RightLeft, 8, ThenFacing(0, RightLeft))
                .Loop(6, Right, 4).Loop(7, Left, 4).Once(8, RightLeft, 8, Callback(3, 0)).Loop(10, RightLeft, 4).Once(12, RightLeft, 8, Callback(4, 1))
                .Once(16, RightLeft, 8, ThenFacing(0, RightLeft)).Once(20, RightLeft, 8, Callback(5, 2)).Loop(22, RightLeft, 4).Loop(24, RightLeft, 4)
                .Loop(26, RightLeft, 4).Once(28, RightLeft, 8, ThenFacing(0, RightLeft)).Once(30, RightLeft, 8).Loop(32, RightLeft, 4).Loop(34, RightLeft, 4) },
            // The toy machine stands (0, 14 frames: its funnel has a place for each), its room's
            // bagman spawning and bombing for it, flies off beaten (16 left, 17 right) and lies
            // broken once the room's bagman has the victory (1); it is not removed. Lengths but
            // the stand's are picks.
            { typeof(EnragedToyMachineAI), s => s.Loop(0, One, 14).Once(16, Left, 12).Once(17, Right, 12).Once(1, One, 8) },
            // The skeleton wizard rises as it comes (100: callback 2 picks its first spell, 1 makes
            // its hand's glow, 5 at the end stands it in 2), or out of a portal (202 waiting, 200
            // rising: callback 4 its dark burst, 6 at the end makes it solid in 201, which picks
            // and glows the same and ends in 5), floats (2), channels its skull wave (10, 12 from
            // half way), telekinesis (20, 22) or elite-making bolt (30, 32), each held while its
            // code counts, casts (14, 24, 34: callback 0 lets the spell go) and lowers its hands
            // (101: callback 1 glows them again for the next spell). Hits take it to 4 to 7
            // (picked ids; its hat has places for 4 to 6), whose end picks a spell (2), glows
            // its hand (1) and lets it cast again (3), as a hit may cut a cast before it lets
            // go. Lengths are picks.
            { typeof(WizardAI), s => s.Once(100, One, 12, Callback(AtStart, 2), Callback(6, 1), Callback(AtEnd, 5)).Loop(202, One, 4)
                .Once(200, One, 12, Callback(6, 4), Callback(AtEnd, 6)).Once(201, One, 8, Callback(AtStart, 2), Callback(AtStart, 1), Callback(AtEnd, 5))
                .Loop(2, One, 4).Once(10, One, 8).Loop(12, One, 4).Once(20, One, 8).Loop(22, One, 4).Once(30, One, 8).Loop(32, One, 4)
                .Once(14, One, 10, Callback(6, 0), Then(101)).Once(24, One, 10, Callback(6, 0), Then(101)).Once(34, One, 10, Callback(6, 0), Then(101))
                .Once(101, One, 8, Callback(AtStart, 1), Then(2)).Hit(4, 4, Callback(AtEnd, 2), Callback(AtEnd, 1), Callback(AtEnd, 3), Then(2)) },
            // The challenge's crystal stands (0) and shatters (1: each callback bursts two
            // explosions about it), its challenge's bagman spawning the fighters. Lengths are picks.
            { typeof(ChallengeCrystalAI), s => s.Loop(0, One, 4).Death(1, One, 12, Callback(3, 0), Callback(7, 0), Callback(11, 0)) },
            // The living fridge sleeps (0) and nods off (1, into its stand), stands (2), crouches
            // to jump (3: callback 0, 0 at the end sends it off in 4, which gives 0, 1 as it lands;
            // its code moves it over 24 ticks), slams (5, 8 frames as the LivingPuzzleBlock
            // category has them, which the fridge, its like, shares for want of its own: callback
            // 0, 2 on the hitbox frame), crouches for its super jump (6: callback 1, 0 into 7,
            // which gives 1, 1), slams (8, 30 frames: 1, 2 on the hitbox frame makes the
            // shockwaves), reels from a burn (10: callback 2 at the end lets it decide again, as a
            // burn may cut a crouch), lies in its kitchen's intro (201, 202), falls (9, 99) and
            // lies beaten (300, 301). Lengths but the slams' are picks.
            { typeof(LivingFridgeAI), s => s.Loop(0, One, 4).Once(1, One, 15, Then(2)).Loop(2, One, 4)
                .Once(3, One, 6, Callback(AtEnd, 0, 0)).Once(4, One, 6, Callback(AtEnd, 0, 1)).Once(5, One, 8, Callback(4, 0, 2), Then(2))
                .Once(6, One, 10, Callback(AtEnd, 1, 0)).Once(7, One, 6, Callback(AtEnd, 1, 1)).Once(8, One, 30, Callback(21, 1, 2), Then(2))
                .Once(10, One, 8, Callback(AtEnd, 2), Then(2)).Loop(201, One, 4).Loop(202, One, 4).Once(9, One, 8).Once(99, One, 8)
                .Once(300, One, 12).Once(301, One, 8).Attacks("LivingPuzzleBlock") },
            { typeof(AutumnKnightAI), SeasonKnightAnimations },
            { typeof(SummerKnightAI), SeasonKnightAnimations },
            { typeof(WinterKnightAI), SeasonKnightAnimations },
            { typeof(AutumnMageAI), SeasonMageAnimations },
            { typeof(SummerMageAI), SeasonMageAnimations },
            { typeof(WinterMageAI), SeasonMageAnimations },
            // The summer fae circles facing the middle (0 to 3), sends a root at the first player
            // (8 to 11: callback 0) or casts thorns (12 to 15: callback 1), each held over the 100
            // ticks its code gives it, leaves a blow (20 to 23, as a client is told), falls (24,
            // held) or is caught in a bottle (35: callback 10 breaks the bottle, 11 its upset
            // look). Hits, once a dash has put its knockback resistance down, take it to 28 to 31
            // (picked ids) over its 40 ticks of taking damage. It flies: its code sets its place, so
            // its movement collider is off, as the autumn fae's. Lengths are picks.
            { typeof(SummerFaeAI), s => s.Loop(0, Four, 4).Once(8, Four, 16, Callback(8, 0)).Once(12, Four, 16, Callback(8, 1))
                .Once(20, Four, 8, ThenFacing(0)).Once(24, One, 16).Once(35, One, 16, Callback(4, 10), Callback(10, 11)).Hit(28, 4)
                .xEnemy.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement) },
            // The autumn fae circles facing the middle (0 to 3), calls the tornadoes (10: callback
            // 0, held over the 100 ticks its code gives it), starts its blow at the edge (13 right,
            // 14 down, 15 left, by its wind; 24 frames: its leaves fly in the first 20) and
            // swirls (16 to 19, the ids in which its battle's bagman pushes the players) until
            // the bagman ends the wind (20 to 23, back to circling), falls (24, held) or is caught
            // in a bottle (35: callback 10, 11). Hits take it to 28 to 31 (picked ids). Its blow
            // spots lie 180 from the middle, outside the bagman's ring of thorns (140), which it
            // must cross to come within the 20 its code waits for: its movement collider is off
            // (with it on, the thorns held it at the ring, in its blow for good). Lengths are picks.
            { typeof(AutumnFaeAI), s => s.Loop(0, Four, 4).Once(10, One, 16, Callback(8, 0)).Once(12, Four, 24, ThenFacing(16)).Loop(16, Four, 4)
                .Once(20, Four, 8, ThenFacing(0)).Once(24, One, 16).Once(35, One, 16, Callback(4, 10), Callback(10, 11)).Hit(28, 4)
                .xEnemy.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement) },
            { typeof(WinterFaeAI), WinterFaeAnimations },
            // The skeleton idles (0 to 3, 18 frames: its hat and head offsets have 18 a facing,
            // and it turns only before frame 8), slashes (4 to 7, 15 frames, the 60 ticks its code
            // holds it: callback 0 at frame 9 the slash), loses its head (10: callback 7 its
            // sound, 4 the drop, 3 sends the head off, 5 at the end back to idle), collapses
            // (100: callback 2 drops its sword, 1 at the end bursts it and removes it) and comes
            // out of a portal (202 waiting, 200 rising: callback 6 makes it solid in 201, whose
            // end, callback 5, lets it act). Hits take it to 12 to 15 (picked ids). Its follow
            // speed, 1, and the lengths but the idle's and the slash's are picks.
            { typeof(SkeletonAI), s => s.Loop(0, Four, 18).Once(4, Four, 15, Callback(9, 0), ThenFacing(0))
                .Once(10, One, 18, Callback(3, 7), Callback(6, 4), Callback(10, 3), Callback(AtEnd, 5)).Hit(12, 4, ThenFacing(0))
                .Once(100, One, 12, Callback(4, 2), Callback(AtEnd, 1)).Loop(202, One, 4).Once(200, One, 12, Callback(AtEnd, 6))
                .Once(201, One, 8, Callback(AtEnd, 5)).Speed(1f) },
            // The crab idles (0 to 3), walks (4 to 7), snaps (8 to 11, 15 frames as the Crabby
            // category has them, its code moving it on frames 3 to 9: callback 0 at the end back
            // to idle), winds up a charge (12 to 15: callback 10 its sound; held in 16 to 19,
            // where it turns), runs (20 to 23), recoils off a wall (24 to 27, moving on frames 0
            // to 8), lies flipped (28 to 31) until it gets up (38: callback 1 at the end gives its
            // defence back), slows after a run (40 to 43: callback 2 at the end), jumps out of
            // the water (85 right, 86 left: its spawn ends at frame 10), falls from the ceiling
            // (80) and lands (81: callback 0) and dies (100). Hits take it to 32 to 35 (picked
            // ids), whose end, callback 1, lets it decide again. Its walk, 1, and the lengths but
            // the snap's are picks.
            { typeof(CrabbyAI), s => s.Loop(0, Four, 4).Loop(4, Four, 8).Once(8, Four, 15, Callback(AtEnd, 0))
                .Once(12, Four, 6, Callback(AtStart, 10), ThenFacing(16)).Loop(16, Four, 4).Loop(20, Four, 4)
                .Once(24, Four, 10, ThenFacing(0)).Once(28, Four, 8).Once(38, One, 10, Callback(AtEnd, 1))
                .Once(40, Four, 8, Callback(AtEnd, 2)).Once(85, RightLeft, 12, ThenFacing(0)).Loop(80, One, 4)
                .Once(81, One, 8, Callback(AtEnd, 0)).Death(100, One, 8).Hit(32, 4, Callback(AtEnd, 1)).Attacks("Crabby").Speed(1f) },
            // The troll, right (even ids) or left (odd): stands (0), walks (2), slams (4, 20 frames
            // as the Troll category has them: callback 6 its sound and 1 the impact at the blow,
            // frame 10; its end back to a stand ends the attack), crouches to jump (10; 22 for a
            // quick jump attack, 28 after winding up in 26: callback 0 at the end takes it up),
            // flies (12), comes down (16, held while it falls), lands (18: callback 2 at the end
            // stands it up in 20 or slams in 24, as the ground slam), dashes (34, its code counting
            // the dash), drinks a potion (40 red, 42 blue, 44 green, 46 white: callback 4 starts the
            // drinking, 3 at the end takes its effect) and falls (50, held: its code hands the
            // defeat to its battle's bagman, which keeps it). It walks at 1, a pick; lengths but
            // the slams' are picks.
            { typeof(TrollBossAI), s => s.Loop(0, RightLeft, 4).Loop(2, RightLeft, 8)
                .Once(4, RightLeft, 20, Callback(10, 6), Callback(10, 1), ThenFacing(0, RightLeft))
                .Once(10, RightLeft, 8, Callback(AtEnd, 0)).Loop(12, RightLeft, 4).Once(16, RightLeft, 6)
                .Once(18, RightLeft, 4, Callback(AtEnd, 2)).Once(20, RightLeft, 8, ThenFacing(0, RightLeft))
                .Once(22, RightLeft, 6, Callback(AtEnd, 0)).Once(24, RightLeft, 20, Callback(10, 6), Callback(10, 1), ThenFacing(0, RightLeft))
                .Loop(26, RightLeft, 4).Once(28, RightLeft, 8, Callback(AtEnd, 0)).Loop(34, RightLeft, 4)
                .Once(40, RightLeft, 24, Callback(AtStart, 4), Callback(AtEnd, 3), ThenFacing(0, RightLeft))
                .Once(42, RightLeft, 24, Callback(AtStart, 4), Callback(AtEnd, 3), ThenFacing(0, RightLeft))
                .Once(44, RightLeft, 24, Callback(AtStart, 4), Callback(AtEnd, 3), ThenFacing(0, RightLeft))
                .Once(46, RightLeft, 24, Callback(AtStart, 4), Callback(AtEnd, 3), ThenFacing(0, RightLeft))
                .Once(50, RightLeft, 16).Attacks("Troll").Speed(1f) },
            { typeof(DalbedexBattleAI), DalbedexAnimations },
            // The small shadow slime sits (0), hops (1, moving on frames 2 to 6: callback 0 leaves
            // its slowing goo, 2 at the end sits it down), calls its spikes (10, 20 frames within
            // the 90 ticks its code holds it, the warning at tick 50: callback 3 starts the saw
            // sound, 5 at frame 16 sends the spikes, 4 stops the sound), settles after them (11)
            // and reels from a perfect guard (12, the 120 ticks it waits). Hits take it to its
            // sit (0), which ends a hop. Its hop speed, 1, and the lengths are picks.
            { typeof(SmallShadowSlimeAI), s => s.Loop(0, One, 4).Once(1, One, 8, Callback(3, 0), Callback(AtEnd, 2))
                .Once(10, One, 20, Callback(2, 3), Callback(16, 5), Callback(18, 4)).Once(11, One, 8, Then(0)).Once(12, One, 30, Then(0)).Speed(1f) },
            // Captain Bones, right (even ids) or left (odd), as his head's animations in
            // OnCreation: idles (0, 1, 18 frames: his hat offsets have 18), slashes (2, 3, the
            // head's 23 frames: callback 0 the blow, at frame 10, after the 28 ticks of his run
            // in), casts (4, 5, 40 frames: callback 1 the charge, 2 the spell), channels the mid
            // attack (6, 7), winds up a dash (12, 13, then held in 16, 17 until his go time),
            // leaps (14, 15, the 12 ticks before his dash's hitbox) and flies (18, 19), lands
            // (20, 21, 11 frames), turns left (100) or right (101), reels and falls (202, 203, 14
            // frames: his code removes him), opens his skull's eyes (30: callback 4 its light, 3
            // takes the head off) and stands headless (31). He walks at 2, a pick; the lengths
            // the head does not give are picks. He hovers over the water that his room's flat
            // colliders keep the players out of: his mid attack and his head's loss send him into
            // it.
            { typeof(CaptainBonesAI), s => s.Loop(0, RightLeft, 18).Once(2, RightLeft, 23, Callback(10, 0), ThenFacing(0, RightLeft))
                .Once(4, RightLeft, 40, Callback(4, 1), Callback(32, 2), ThenFacing(0, RightLeft)).Loop(6, RightLeft, 4)
                .Once(12, RightLeft, 8, ThenFacing(16, RightLeft)).Loop(16, RightLeft, 6).Once(14, RightLeft, 3, ThenFacing(18, RightLeft))
                .Loop(18, RightLeft, 1).Once(20, RightLeft, 11, ThenFacing(0, RightLeft)).Once(100, Right, 4, Then(1)).Once(101, Left, 4, Then(0))
                .Once(202, RightLeft, 14).Once(30, Right, 12, Callback(4, 4), Callback(AtEnd, 3)).Once(31, Right, 8, Then(0)).Speed(2f)
                .xEnemy.xCollisionComponent.xMovementCollider.bCollideWithFlat = false },
            // The evil eye's rolling eye sits (0), rolls (4 to 7, by the facing of its roll:
            // callback 1 at each cycle's end rolls on or starts the slow-down), slows down (8 to
            // 11: callback 2 at the end sits it) and pops out of the wall (100: callback 3 at the
            // end drops it, rolling down in 6). Its code moves it; the lengths are picks.
            { typeof(MiniEyeRollingAI), s => s.Loop(0, One, 4).Once(4, Four, 8, Callback(AtEnd, 1)).Once(8, Four, 8, Callback(AtEnd, 2))
                .Once(100, One, 12, Callback(AtEnd, 3)) },
            // The evil eye: looks (0) or shuts its eye (1: its socket, the end of a return), jumps
            // in its eye open (2: callback 1 the landing at frame 3, where its code stops the arc)
            // after winding up (4, 40 ticks, so that frame 3 falls at the arc's end, tick 52 of
            // its code) and hops shut (3, looping over its code's 32-tick hop: callback 1, its
            // landing blast, at each hop's start, the last hop's landing). For its colour laser it readies (20, the next ones 27: callback 2 at the
            // end splits the pupil and starts the charge), spreads the pupils (5: callback 4 with
            // their places 0 to 3), blasts (7: callback 3 brings the wall's eyes) and pulses (6:
            // callback 5 takes the pupils off at its start, as the bagman cuts it at once). It
            // leaves the wall (40, the 90 ticks its bagman gives: callback 6 at the end shows the
            // rest of the leap) and comes down (42: its code reads frames 0 to 10; callback 8 at
            // frame 10 makes it solid with its body's attack, 7 at the end sends it dashing), hops
            // shut after; it waits hidden in the wall (100) and stands by (101: callback 0 at the
            // end ends the intro's hold). Its code moves it; it is a ghost in the wall (no movement
            // collider) until callback 8 makes it solid, and passes its own flat body collider, which
            // its code mounts on it and turns on with it. Its hitbox is a box, as its landing
            // blast clones it (60 wide as its body colliders, 48 high as the codex's bosses; a
            // pick). Its hop's twilight art is the stencil its pupil takes after the jump-out (its
            // room is in twilight): its placeholder art. Callback 9 no id of its code gives. The
            // lengths are picks.
            { typeof(EvilEyeAI), EvilEyeAnimations },
            // The darkness floor eye opens (0, 12 frames, a pick: callback 0 at the end counts it
            // with the bagman's darkness and starts its pulse) and stays open.
            { typeof(FloorEyeDarknessAI), s => s.Once(0, One, 12, Callback(AtEnd, 0)) },
        };

        private static void EvilEyeAnimations(EnemyAnimationSet s)
        {
            CollisionComponent xCol = s.xEnemy.xCollisionComponent;
            Program.game.xCollisionMaster.UnregisterCombatCollider(xCol.lxHitboxColliders[0]);
            xCol.lxHitboxColliders.Clear();
            xCol.AddHitboxCollider(new BoxCollider(60, 48, 0f, s.xEnemy.xEnemyDescription.v2ApproximateOffsetToMid, s.xEnemy.xTransform, 10f, s.xEnemy), Collider.ColliderLayers.Enemies);
            xCol.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
            xCol.xMovementCollider.bCollideWithFlat = false;
            s.Loop(0, One, 4).Loop(1, One, 4).Once(4, One, 10, Then(2)).Once(2, One, 6, Callback(3, 1), Then(0))
                .Loop(3, One, 8, Callback(1, 1)).Once(20, One, 12, Callback(AtEnd, 2)).Once(27, One, 12, Callback(AtEnd, 2))
                .Once(5, One, 8, Callback(2, 4, 0), Callback(4, 4, 1), Callback(6, 4, 2), Callback(8, 4, 3))
                .Once(7, One, 6, Callback(AtStart, 3)).Once(6, One, 8, Callback(AtStart, 5))
                .Once(40, One, 18, Callback(AtEnd, 6)).Once(42, One, 12, Callback(10, 8), Callback(AtEnd, 7), Then(3))
                .Loop(100, One, 4).Once(101, One, 8, Callback(AtEnd, 0));
            s.xEnemy.xRenderComponent.dixAnimations[3].txTwilightTexture = s.xEnemy.xRenderComponent.dixAnimations[3].txTexture;
        }

        /// <summary>
        /// The season knights: stand (0 to 3), walk (4), strike (8, 16 frames, the hitboxes of
        /// their knight's category on frames 5 to 7), reel from a hit (12), stand (16), turn
        /// (20) and walk (24) behind the shield, strike from it (28), flinch on it (32), have it
        /// broken (40, over the 100 ticks they wait) and lower it (50). The winter knight slams
        /// (36, 16 frames) and the autumn knight winds up its spin there (callback 2 at the end
        /// starts the spin, or sends the others back to stand), spins (44: callback 3 at each
        /// end counts the turns) and stops (45). Their speed, 1, and the lengths but the
        /// strikes' are picks.
        /// </summary>
        private static void SeasonKnightAnimations(EnemyAnimationSet s)
        {
            s.Loop(0, Four, 4).Loop(4, Four, 8).Once(8, Four, 16, ThenFacing(0)).Once(12, Four, 6, ThenFacing(0))
                .Loop(16, Four, 4).Loop(20, Four, 4).Loop(24, Four, 8).Once(28, Four, 16, ThenFacing(16))
                .Once(32, Four, 5, ThenFacing(16)).Once(40, Four, 25, ThenFacing(0)).Once(50, Four, 3, ThenFacing(0))
                .Once(36, Four, 16, Callback(AtEnd, 2)).Once(44, One, 4, Callback(AtEnd, 3)).Once(45, One, 6, Then(2))
                .Attacks(s.xEnemy.xBehaviour is AutumnKnightAI ? "AutumnKnight" : (s.xEnemy.xBehaviour is SummerKnightAI ? "SummerKnight" : "WinterKnight")).Speed(1f);
        }

        /// <summary>
        /// Dalbedex (DalbedexBattleAI), by his code's ids, four-way blocks up, right, down, left:
        /// stands (0 to 3; 1 right and 3 left as he smashes, ends a game or waits), runs (5 right,
        /// 7 left; fast 9, 11; without his axe 13, 15). Attack A steps in (20), raises (24) and
        /// swings (28), attack B the same (40, 44, 48), the berserk's attack C (500, then 504 and
        /// 516 in turn: callback 18 at each end switches between them three times, then his
        /// quick spin): callback 11 at frames 2 and 3 makes the swing's two arcs by the ids its
        /// code reads, and his code ends A and B at the swing's end. The overhead leaps (60, or
        /// 158 when a cool-down follows, its lerp 28 ticks) and lands at frame 10 of 64 (162; the
        /// sprite offsets of OnCreation have him down there): callback 11 the blow, 5 the crack,
        /// 12 four splinters; 64 ends in callback 0 (the next action, or the flipped second
        /// swing), 162 in none (his code times the cool-down: stuck 350, 358, pulls free 366,
        /// or gets up 370). The super-charged one leaps 40 ticks (151 right, 153 left) and lands
        /// in 155, 157 as 64. The spin winds up (81 right, 83 left: callback 4 picks its target, 1
        /// at the end spins) and holds while his code moves him, stops (92), and gets up (96:
        /// callback 0 at the end) or, with a cool-down, falls (300), lies (308), stirs (316) and
        /// rises (320), or pants (324 right, 325 left) and recovers (326, 327); the quick spin
        /// is 89. The smash (121 right, 123 left; picking his axe up, 125, 127) primes its balls
        /// (callback 7), smashes them (6) and ends in his stand (1, 3), so that a smash that
        /// follows starts anew; the side barrage smashes in 103, 107 and 111
        /// (callback 6; 107 and 111 swing left, callback 11). The throw winds up (201, 203),
        /// throws (205, 207: callback 9) and calls the axe back (209, 211). The electric smash
        /// raises (140 right, 141 left: callback 14 the lightning), smashes (144, 145: callback
        /// 6), raises again (148, 149) and ends (137, 139). The berserk starts (1102, then 1104:
        /// callback 16 at the end primes his actions), he falls (1000 left, 1001 right: lying there,
        /// callback 17 at the end starts the berserk, whose code stands him up 80 ticks later) and
        /// breathes last (1221). His code moves him itself; the lengths are picks.
        /// </summary>
        private static void DalbedexAnimations(EnemyAnimationSet s)
        {
            s.Loop(0, Four, 4).Loop(5, Right, 8).Loop(7, Left, 8).Loop(9, Right, 6).Loop(11, Left, 6).Loop(13, Right, 8).Loop(15, Left, 8)
                .Once(20, Four, 3, ThenFacing(24)).Once(24, Four, 4, ThenFacing(28)).Once(28, Four, 6, Callback(2, 11, 0), Callback(3, 11, 1))
                .Once(40, Four, 3, ThenFacing(44)).Once(44, Four, 6, ThenFacing(48)).Once(48, Four, 6, Callback(2, 11, 0), Callback(3, 11, 1))
                .Once(500, Four, 6, ThenFacing(504)).Once(504, Four, 6, Callback(2, 11, 0), Callback(3, 11, 1), Callback(AtEnd, 18, 0))
                .Once(516, Four, 6, Callback(2, 11, 0), Callback(3, 11, 1), Callback(AtEnd, 18, 1))
                .Once(60, Four, 6, ThenFacing(64)).Once(64, Four, 14, Callback(10, 11, 0), Callback(10, 5), Callback(10, 12, 4), Callback(AtEnd, 0))
                .Once(158, Four, 6, ThenFacing(162)).Once(162, Four, 14, Callback(10, 11, 0), Callback(10, 5), Callback(10, 12, 4))
                .Loop(350, Four, 4).Loop(358, Four, 4).Once(366, Four, 15).Once(370, Four, 6)
                .Once(151, Right, 10).Once(153, Left, 10).Once(155, Right, 14, Callback(10, 11, 0), Callback(10, 5), Callback(10, 12, 4))
                .Once(157, Left, 14, Callback(10, 11, 0), Callback(10, 5), Callback(10, 12, 4))
                .Once(81, Right, 10, Callback(3, 4), Callback(AtEnd, 1)).Once(83, Left, 10, Callback(3, 4), Callback(AtEnd, 1)).Loop(89, One, 4)
                .Once(92, Four, 5).Once(96, Four, 8, Callback(AtEnd, 0)).Once(300, Four, 12).Loop(308, Four, 4).Once(316, Four, 10).Once(320, Four, 6)
                .Loop(324, RightLeft, 4).Once(326, RightLeft, 6)
                .Once(121, Right, 12, Callback(3, 7), Callback(9, 6), Then(1)).Once(123, Left, 12, Callback(3, 7), Callback(9, 6), Then(3))
                .Once(125, Right, 12, Callback(3, 7), Callback(9, 6), Then(1)).Once(127, Left, 12, Callback(3, 7), Callback(9, 6), Then(3))
                .Once(103, Left, 12, Callback(8, 6)).Once(107, Left, 12, Callback(7, 11, 0), Callback(8, 11, 1), Callback(8, 6))
                .Once(111, Left, 12, Callback(7, 11, 0), Callback(8, 11, 1), Callback(8, 6))
                .Once(201, Right, 6).Once(203, Left, 6).Once(205, Right, 8, Callback(3, 9)).Once(207, Left, 8, Callback(3, 9)).Loop(209, Right, 4).Loop(211, Left, 4)
                .Once(140, Right, 10, Callback(6, 14)).Once(141, Left, 10, Callback(6, 14)).Once(144, RightLeft, 12, Callback(6, 6))
                .Once(148, RightLeft, 8).Once(137, Right, 8).Once(139, Left, 8)
                .Once(1102, One, 16).Once(1104, One, 12, Callback(AtEnd, 16)).Once(1000, Left, 8, Callback(AtEnd, 17)).Once(1001, Right, 8, Callback(AtEnd, 17)).Once(1221, One, 30);
        }

        /// <summary>
        /// The season mages: stand (0 to 3), call their season's special (4 to 7: callback 0),
        /// shoot (8 to 11: callback 1 at frame 6 fires), are hit (12 to 15) and die (16:
        /// callback 2). Their speed, 0.8, and the lengths are picks.
        /// </summary>
        private static void SeasonMageAnimations(EnemyAnimationSet s)
        {
            s.Loop(0, Four, 4).Once(4, Four, 12, Callback(8, 0), ThenFacing(0)).Once(8, Four, 10, Callback(6, 1), ThenFacing(0))
                .Once(12, Four, 4, ThenFacing(0)).Death(16, One, 8, Callback(AtStart, 2)).Speed(0.8f);
        }

        /// <summary>
        /// The winter fae stands (4, the id her fight's spawn gives her; 13, 8 and 19 end in
        /// it), charges her ice spikes (9, held over the cast time her code gives it) and casts
        /// them (11: callback 1 throws the fist seeds at the player, held until her recovery
        /// ends in 13), gathers her ring of spikes (5, held 120 ticks), smites with it (7, also
        /// her floor of ice) and ends it (8), starts her tremors (14, then 16 at 60 ticks and 18
        /// at 120: callback 0 at 18's end starts the first), lands from a tremor's teleport (20:
        /// callback 0 at its end starts the next), casts one tremor (21: callback 0, 1, the
        /// second value making it a single one), ends her tremors (19), calls her winds (36, or
        /// 38 from the right), sinks dying (111, held; her bagman then switches her to 116,
        /// beaten). Her code moves her only by teleports. Lengths are picks.
        /// </summary>
        private static void WinterFaeAnimations(EnemyAnimationSet s)
        {
            s.Loop(4, One, 4).Once(9, One, 8).Once(11, One, 6, Callback(2, 1)).Once(13, One, 6, Then(4))
                .Once(5, One, 8).Once(7, One, 8).Once(8, One, 8, Then(4))
                .Once(14, One, 8).Once(16, One, 8).Once(18, One, 8, Callback(AtEnd, 0)).Once(20, One, 6, Callback(AtEnd, 0))
                .Once(21, One, 10, Callback(AtEnd, 0, 1)).Once(19, One, 12, Then(4)).Once(36, One, 20, Then(4)).Once(38, One, 20, Then(4))
                .Once(111, One, 16).Once(116, One, 8);
        }

        /// <summary>
        /// The giga slimes (PapaSlime, RedPapaSlime): sits (0), crouches to hop (1, held until
        /// it leaps), flies (2), lands with a slam (3, 10 frames as the PapaSlime category has
        /// them: callback 5 leaves its slowing slime, which the next chained hop waits for),
        /// hammers (4 up, 5 right, 6 down, 7 left, 18 frames: callback 2 with the side at the
        /// blow), starts its spin (8) and spins (9) until it stops (10), throws up the slime rain
        /// (11: callback 0), crouches for the high leap (12, held while it rises and falls),
        /// lands from it (14, 11 frames) and dies (15). Lengths of the unattacking ones are
        /// picks.
        /// </summary>
        private static void PapaSlimeAnimations(EnemyAnimationSet s)
        {
            s.Loop(0, One, 4).Loop(1, One, 8).Add(2, One, 4, Animation.LoopSettings.Looping, false)
                .Once(3, One, 10, Callback(4, 5), Then(0)).Once(4, Four, 18, CallbackFacing(10, 2), Then(0))
                .Once(8, One, 8, Then(9)).Add(9, One, 4, Animation.LoopSettings.Looping, false).Once(10, One, 8, Then(0))
                .Once(11, One, 16, Callback(8, 0), Then(0)).Loop(12, One, 8)
                .Once(14, One, 11, Then(0)).Death(15, One, 40).Attacks("PapaSlime");
        }

        private static void MimicStageBAnimations(EnemyAnimationSet s)
        {
            s.xEnemy.xCollisionComponent.xMovementCollider = new BoxCollider(28, 14, 0f, Vector2.Zero, s.xEnemy.xTransform, 10f, s.xEnemy);
            s.Loop(100, One, 4).Once(101, One, 16).Loop(2, One, 4, Callback(4, 7)).Loop(50, Four, 4, Callback(4, 7))
                .Once(30, One, 12, Callback(AtEnd, 8)).Once(32, One, 8, Callback(AtEnd, 7))
                .Once(20, Four, 8, Callback(2, 3, 3), Callback(2, 3, 1), Callback(6, 10), Callback(7, 2), Callback(7, 0), Callback(7, 3, 0), Callback(7, 3, 2), Callback(AtEnd, 1))
                .Once(8, Four, 8, Callback(2, 3, 3), Callback(2, 3, 1), Callback(6, 10), Callback(7, 2), Callback(7, 0), Callback(7, 3, 0), Callback(7, 3, 2), Callback(AtEnd, 1))
                .Once(40, One, 8, Callback(4, 5), Callback(AtEnd, 4)).Once(41, One, 6, Callback(AtEnd, 4)).Once(42, One, 15, Callback(8, 6))
                .Once(43, One, 8, Callback(AtEnd, 7));
        }

        private static void SeasonHydraAnimations(EnemyAnimationSet s)
        {
            for (int i = 0; i < 6; i++)
                (s.xEnemy.xBehaviour as SeasonHydraAI).lxBalls.Add(new SeasonHydraAI.HydraBall(s.xEnemy.enType.ToString().Substring("SeasonHydra_".Length)));
            s.xEnemy.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
            HydraHeadAnimations(s);
        }

        private static void HydraHeadAnimations(EnemyAnimationSet s)
        {
            for (ushort i = 0; i <= 100; i += 100)
                s.Loop(i, RightLeft, 4).Once((ushort)(i + 2), RightLeft, 4, ThenFacing(i, RightLeft)).Loop((ushort)(i + 4), RightLeft, 4)
                    .Once((ushort)(i + 6), RightLeft, 4, ThenFacing((ushort)(i + 4), RightLeft)).Loop((ushort)(i + 8), RightLeft, 4)
                    .Loop((ushort)(i + 10), RightLeft, 4).Once((ushort)(i + 22), RightLeft, 15, ThenFacing(i, RightLeft));
            s.Once(12, RightLeft, 8).Once(16, RightLeft, 4).Loop(18, RightLeft, 4).Loop(24, One, 4)
                .Once(20, RightLeft, 8, Callback(AtStart, 0), ThenFacing(0, RightLeft)).Once(25, RightLeft, 15, ThenFacing(0, RightLeft))
                .Once(27, RightLeft, 10).Once(31, RightLeft, 10, ThenFacing(0, RightLeft));
        }

        private static void SoloHydraAnimations(EnemyAnimationSet s)
        {
            for (int i = 0; i < 5; i++)
                (s.xEnemy.xBehaviour as SoloHydraAI).lxBalls.Add(new SoloHydraAI.HydraBall(s.xEnemy.enType.ToString().Substring("SoloHydra_".Length)));
            s.xEnemy.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
            HydraHeadAnimations(s);
        }

        /// <summary>
        /// The SolGem boss's own moves (SolemAI, Desert_SolemBossSolgem). Its strike on surfacing
        /// (8, 9) ends in callback 6, which dives it again, up to three times (the switch to the
        /// stand comes first, so the dive's switch underground holds). Its side smash rises at the
        /// arena's side (80 right, 81 left: callback 1 as it surfaces, 7 as it slams) and slams
        /// again (84 right, 85 left: callback 7, which restarts it until the last slam, then the
        /// stand; its ghost trail is drawn on frame 4). Its ultra laser surfaces (6, callback 0)
        /// into two slams (110 right, 111 left, as 8 and 9), aims (34), charges (60: callback 17
        /// at the end fires the beam, 21 its sound) and sweeps through poses 61 to 71 (one each,
        /// picked by the beam's angle), ending in 75. Lengths are picks.
        /// </summary>
        private static EnemyAnimationSet SolGemAnimations(EnemyAnimationSet s)
        {
            if (s.xEnemy.enType != EnemyTypes.Desert_SolemBossSolgem)
                return s;
            s.Once(8, RightLeft, 17, Callback(AtStart, 1), ThenFacing(0, RightLeft), Callback(AtEnd, 6))
                .Once(80, RightLeft, 12, Callback(AtStart, 1), Callback(8, 7), ThenFacing(0, RightLeft))
                .Once(84, RightLeft, 8, Callback(6, 7), ThenFacing(0, RightLeft))
                .Once(110, RightLeft, 17, Callback(AtStart, 1), ThenFacing(0, RightLeft))
                .Once(60, One, 8, Callback(AtEnd, 17), Callback(AtEnd, 21)).Once(75, One, 8, Then(0));
            for (ushort i = 61; i <= 71; i++)
                s.Loop(i, One, 4);
            return s;
        }

        /// <summary>
        /// Gives a new enemy, its behaviour made, the animation set of its behaviour; a behaviour
        /// with none listed gets forty short animations (ids 0 to 39, facing by id modulo 4).
        /// </summary>
        private static void AddAnimations(Enemy xEnemy, Texture2D txSprite, int iCell)
        {
            Action<EnemyAnimationSet> delAnimations;
            if (denxBehaviourAnimations.TryGetValue(xEnemy.xBehaviour.GetType(), out delAnimations))
            {
                delAnimations(new EnemyAnimationSet(xEnemy, txSprite, iCell));
                return;
            }
            for (ushort i = 0; i < 40; i++)
            {
                xEnemy.xRenderComponent.dixAnimations[i] = new Animation(i, (byte)(i % 4), txSprite, new Vector2(iCell / 2, iCell - 4), 6, 3, iCell, iCell, 0, 0, 4, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            }
        }
    }
}
