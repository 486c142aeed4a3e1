using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    /// <summary>
    /// Builds the animation set of an enemy (EnemyCodex.GetEnemyInstance): blocks of animations
    /// with consecutive ids, one per facing, each iFrames frames of the enemy's blank placeholder
    /// art, with the instructions its behaviour waits for. Four ticks a frame is the default that
    /// BoarAI.Derage puts back.
    /// </summary>
    public class EnemyAnimationSet
    {
        /// <summary> One instruction, made for the facing of each animation of a block. </summary>
        public delegate AnimationInstruction Instruction(byte byDirection);

        /// <summary> Facings of the animations of a block, in id order. </summary>
        public static readonly byte[] Four = { AnimationDirection.Up, AnimationDirection.Right, AnimationDirection.Down, AnimationDirection.Left };
        public static readonly byte[] RightLeft = { AnimationDirection.Right, AnimationDirection.Left };
        public static readonly byte[] LeftRight = { AnimationDirection.Left, AnimationDirection.Right };
        public static readonly byte[] One = { AnimationDirection.Down };
        public static readonly byte[] Right = { AnimationDirection.Right };
        public static readonly byte[] Left = { AnimationDirection.Left };

        /// <summary> Frame arguments of Callback and Push besides a frame number (one-based). </summary>
        public const int AtStart = 0, AtEnd = -1;

        public const int TicksPerFrame = 4;

        public readonly Enemy xEnemy;
        private readonly Texture2D txSprite;
        private readonly int iCell;

        public EnemyAnimationSet(Enemy xEnemy, Texture2D txSprite, int iCell)
        {
            this.xEnemy = xEnemy;
            this.txSprite = txSprite;
            this.iCell = iCell;
        }

        public EnemyAnimationSet Add(ushort iFirst, byte[] abyDirections, int iFrames, Animation.LoopSettings enLoop, bool bMoveCancellable, params Instruction[] axInstructions)
        {
            for (int i = 0; i < abyDirections.Length; i++)
            {
                AnimationInstruction[] axMade = new AnimationInstruction[axInstructions.Length];
                for (int j = 0; j < axInstructions.Length; j++)
                    axMade[j] = axInstructions[j](abyDirections[i]);
                xEnemy.xRenderComponent.dixAnimations[(ushort)(iFirst + i)] = new Animation((ushort)(iFirst + i), abyDirections[i], txSprite, new Vector2(iCell / 2, iCell - 4), TicksPerFrame, iFrames, iCell, iCell, 0, 0, iFrames, enLoop, Animation.CancelOptions.IgnoreIfPlaying, bMoveCancellable, bMoveCancellable, axMade);
            }
            return this;
        }

        /// <summary> Repeats until the behaviour switches away; moving may cut it. </summary>
        public EnemyAnimationSet Loop(ushort iFirst, byte[] abyDirections, int iFrames, params Instruction[] axInstructions)
        {
            return Add(iFirst, abyDirections, iFrames, Animation.LoopSettings.Looping, true, axInstructions);
        }

        /// <summary> Plays once and holds its last frame (an attack, a wind-up); moving does not cut it. </summary>
        public EnemyAnimationSet Once(ushort iFirst, byte[] abyDirections, int iFrames, params Instruction[] axInstructions)
        {
            return Add(iFirst, abyDirections, iFrames, Animation.LoopSettings.Clamp, false, axInstructions);
        }

        /// <summary> The four hit-stun animations (up, right, down, left) that a hit switches to (aiHitAnimation). </summary>
        public EnemyAnimationSet Hit(ushort iFirst, int iFrames, params Instruction[] axInstructions)
        {
            for (int i = 0; i < 4; i++)
                xEnemy.aiHitAnimation[i] = (ushort)(iFirst + i);
            return Once(iFirst, Four, iFrames, axInstructions);
        }

        /// <summary> A death that ends by removing the enemy (KillEnemy). </summary>
        public EnemyAnimationSet Death(ushort iFirst, byte[] abyDirections, int iFrames, params Instruction[] axInstructions)
        {
            Instruction[] ax = new Instruction[axInstructions.Length + 1];
            axInstructions.CopyTo(ax, 0);
            ax[axInstructions.Length] = d => new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.KillEnemy));
            return Once(iFirst, abyDirections, iFrames, ax);
        }

        /// <summary> The effect left where the enemy is removed (_EntityMaster_DestroyEnemy). </summary>
        public EnemyAnimationSet DeathEffect(SortedAnimated.SortedAnimatedEffects enEffect)
        {
            xEnemy.enDeathEffect = enEffect;
            return this;
        }

        /// <summary> The move speed the behaviour reads, where it sets none itself. </summary>
        public EnemyAnimationSet Speed(float fSpeed)
        {
            xEnemy.xBaseStats.fBaseMoveSpeed = fSpeed;
            return this;
        }

        /// <summary>
        /// The AttackPhaseCollection category whose hitboxes _Enemy_EnterAttackAnimation loads; its
        /// animations are the ones with an attack phase, which UpdatePosition lets keep their lunge.
        /// </summary>
        public EnemyAnimationSet Attacks(string sCategory)
        {
            xEnemy.sAttackPhaseCategory = sCategory;
            System.Collections.Generic.Dictionary<ushort, AttackPhaseLoader> dixPhases;
            if (Program.game.xAttackPhaseCollection.xMasterList.TryGetValue(sCategory, out dixPhases))
                xEnemy.liAnimationsWithAttackphase.AddRange(dixPhases.Keys);
            return this;
        }

        /// <summary> A further hitbox like the first, for behaviours that read one by its index. </summary>
        public EnemyAnimationSet Hitbox()
        {
            // The preloader thread adds no hitbox (AddHitboxCollider), so there is no first one to copy.
            if (LevelMaster.IsPreLoaderThread) return this;
            Collider xFirst = xEnemy.xCollisionComponent.lxHitboxColliders[0];
            xEnemy.xCollisionComponent.AddHitboxCollider(new SphereCollider(((SphereCollider)xFirst).fRadius, xEnemy.xEnemyDescription.v2ApproximateOffsetToMid, xEnemy.xTransform, 10f, xEnemy), Collider.ColliderLayers.Enemies);
            return this;
        }

        /// <summary> At the end, switches to animation iID. </summary>
        public static Instruction Then(ushort iID)
        {
            return d => new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.SwitchAnimation, iID));
        }

        /// <summary>
        /// At the end, switches to the animation of the same facing in the block at iFirst (with
        /// abyBlock's facings, four-way when none is given; its first one for a facing it lacks).
        /// </summary>
        public static Instruction ThenFacing(ushort iFirst, byte[] abyBlock = null)
        {
            return d => new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.SwitchAnimation, iFirst + Math.Max(Array.IndexOf(abyBlock ?? Four, d), 0)));
        }

        /// <summary> Calls the behaviour's OnAnimationCallback with afValues at frame iFrame (or AtStart, AtEnd). </summary>
        public static Instruction Callback(int iFrame, params float[] afValues)
        {
            return d => new AnimationInstruction(At(iFrame), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, (float[])afValues.Clone()));
        }

        /// <summary> Calls OnAnimationCallback with fValue and the animation's facing at frame iFrame. </summary>
        public static Instruction CallbackFacing(int iFrame, float fValue)
        {
            return d => new AnimationInstruction(At(iFrame), new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, fValue, d));
        }

        /// <summary> Pushes the enemy fDistance along its facing at frame iFrame (a lunge). </summary>
        public static Instruction Push(int iFrame, float fDistance)
        {
            return d =>
            {
                Vector2 v2Push = Utility.AnimationDirectionToVector2(d) * fDistance;
                return new AnimationInstruction(At(iFrame), new AnimInsEvent(AnimInsEvent.EventType.AddSmoothPush, v2Push.X, v2Push.Y));
            };
        }

        private static AnimInsCriteria At(int iFrame)
        {
            if (iFrame == AtStart)
                return new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart);
            if (iFrame == AtEnd)
                return new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd);
            return new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, iFrame);
        }
    }
}
