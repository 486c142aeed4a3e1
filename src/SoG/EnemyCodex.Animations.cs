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
            // frames), lunging 20 (a pick) from as far as 48 and back, and flies off dying to the left
            // (10002) or right (10003): MoveInDeath slows on frames 8 to 11 and stops after.
            // 1.4 is its calm speed (server instruction 1); MakeAggro raises it to 1.8.
            { typeof(BunnyAI), s => s.Loop(0, Four, 4).Loop(4, Four, 10)
                .Once(8, Four, 15, Push(8, 20), Push(13, -20), ThenFacing(0)).Hit(12, 4, ThenFacing(0))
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
        };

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
