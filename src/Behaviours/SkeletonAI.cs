using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Watchers;

namespace Behaviours
{
    /// <summary>
    /// Weapon and weapon handle take turns being visible: OnCreation and OnTwilightShift show
    /// xWeapon in twilight and xWeaponHandle outside it, while Turn hides both until the turn
    /// finishes. All durations below are counts of UpdateLogic calls held in iCounter.
    /// </summary>
    public class SkeletonAI : EnemyBehaviour
    {
        /// <summary>
        /// States of UpdateLogic. It has branches only for Chillin, TurningRight/TurningLeft,
        /// NormalAttack, HeadFlyingOff and Spawning; the other members have no branch there, so
        /// they only stop the idle logic. Values go over the network as int (SendAction and message
        /// id 1), so reordering members changes what clients decode.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            SpecialAttack,
            TurningLeft,
            TurningRight,
            HeadFlyingOff,
            Spawning,
        }

        /// <summary>
        /// Ticks since the current action began. Every transition resets it to 0, and the states
        /// end on exact matches (11 and 12 for turns, 60 for an attack, 90 for head loss, 72 during
        /// spawn), so code that jumps it past a threshold skips that step.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// Only the value "Wait" is checked, in UpdateLogic. ChangeAction clears it, and network
        /// message id 1 sends it as a string.
        /// </summary>
        public string sSubAction = "";

        /// <summary>
        /// Current state; besides UpdateLogic it is also set directly by the hit, callback and
        /// network handlers.
        /// </summary>
        public Action enCurrentAction;

        /// <summary>
        /// xWeaponTurn only exists while a turn is playing: Turn creates it and UpdateLogic
        /// destroys it at iCounter 11.
        /// </summary>
        public AnimatedRenderComponent xWeapon;
        public SortedAnimated xWeaponTurn;
        public AnimatedRenderComponent xWeaponHandle;

        /// <summary>
        /// xShadow shares the owner's transform, so it follows the body without updates;
        /// xSwordShadow has its own transform, which OnUpdate moves every frame.
        /// </summary>
        public StaticRenderComponent xShadow;
        public StaticRenderComponent xSwordShadow;

        /// <summary>
        /// Ownership of head and hat moves from xHead/xHat to xFlyingHead/xFlyingHat when they
        /// detach, and the old field becomes null. Null checks on xHead and xHat are therefore the
        /// test for whether the piece is still worn.
        /// </summary>
        public SortedAnimated xFlyingHat;
        public SortedAnimated xFlyingHead;
        public SortedAnimated xHead;
        public SortedAnimated xHat;

        /// <summary>
        /// Separate entity that carries only the sword hitbox, so hits on the sword go to
        /// OnSwordHitByAttack rather than the body's damage handling. Its collider layer is also
        /// borrowed by UpdateLogic's target search and by the head's flight raycast.
        /// </summary>
        public DeligateEntity xSwordSlaveEntity;

        /// <summary>
        /// Set by Kill. It makes Kill run once and stops UpdateLogic right after the counter
        /// increment.
        /// </summary>
        bool bGonnaDie;

        int iCurrentSpeed;

        /// <summary>
        /// Signed follow timer. Positive means ticks of following left, and UpdateLogic decrements
        /// it while following. Negative is a cooldown that the Chillin branch counts up. Zero is
        /// replaced by a new negative cooldown. Trace: 0 becomes -(20..59), or 140 lower without
        /// the ghost-ship spawn flag. It climbs to 0, becomes 180..299, then counts down while
        /// chasing.
        /// </summary>
        public int iAutoFollowFor;

        public int iAttackCooldown;

        /// <summary>
        /// Directions follow the code's mapping: 0 up, 1 right, 2 down, 3 left. Turning right adds
        /// 1 modulo 4 and turning left adds 3 modulo 4. The default 2 is down.
        /// </summary>
        public byte byTurnTargetDirection = 2;

        /// <summary>
        /// Guards HeadFlyOff and instruction 5 so the head can detach only once per skeleton.
        /// </summary>
        public bool bHeadFlownAway;

        /// <summary>
        /// Head flight data shared with clients through instruction 5. A nonzero iEnemyIDForHead
        /// means an enemy ID is already reserved for the skull, and Kill tests it. The seed
        /// (0..199) makes every peer compute the same flight. A fly direction of 3 selects flip
        /// animation 7; any other value selects 5.
        /// </summary>
        public ushort iEnemyIDForHead;
        public byte byRanSeedForHead;
        public byte byHeadMainFlyDir;

        /// <summary>
        /// Set only by SpecialConditionsOnSpawn. It is scaled out and nulled by callback value 6 on
        /// the server and by instruction 7 on clients.
        /// </summary>
        public SortedAnimated xSpawnCircle;

        /// <summary>
        /// Follow direction kept between ticks, because the near-range branch blends from last
        /// tick's value instead of replacing it. It is cleared when the head starts flying off.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Set by hits (one chance in three) and by the slash callback. It is consumed only in the
        /// server's Chillin branch, which then calls UpdateTarget.
        /// </summary>
        bool bUpdateTargetNextOpportunity;

        /// <summary>
        /// Vertical bob in pixels for idle animations 0 to 3, indexed by rendered frame (17
        /// entries). OnUpdate negates it so the body rises. For example, frame 7 gives 5, so the
        /// body, weapon and handle sit 5 pixels up. Frames past the end leave the last offset in
        /// place.
        /// </summary>
        List<int> liIdleGupp = new List<int>
        {
            0,
            1,
            1,
            2,
            3,
            4,
            4,
            5,
            5,
            4,
            4,
            3,
            2,
            1,
            1,
            0,
            0
        };

        /// <summary>
        /// Head and hat offsets keyed by the owner's animation ID, one Vector2 per rendered frame
        /// (18 per list here). OnUpdate indexes them with the current rendered frame, so a list
        /// must be at least as long as its animation's frame count. Animations with no key leave
        /// head and hat where they were last placed.
        /// </summary>
        public Dictionary<ushort, List<Vector2>> dilv2HatOffsets = new Dictionary<ushort, List<Vector2>>();

        /// <summary>
        /// Optional collector for the skull enemy spawned from the head; it stays null unless
        /// outside code assigns it, and then nothing is added.
        /// </summary>
        public List<Enemy> lxToAddHeadToOnSpawn;

        /// <summary>
        /// Registers no components here; everything that needs the scene waits for OnCreation.
        /// </summary>
        public SkeletonAI( Enemy xEnemy )
        {
            xOwner = xEnemy;


            // clever @ rogue

            if( Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike )
            {
                // Same radius MakeAgressive sets, so roguelike skeletons start aggressive.
                this.fAggroDistance = 1000;
            }
            // standing animations
            this.dilv2HatOffsets[0] = new List<Vector2>()
            {
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
            };

            // Keys 0 to 3 hold identical standing offsets; only the key count per direction
            // matters for the ContainsKey check in OnUpdate.
            this.dilv2HatOffsets[1] = new List<Vector2>()
            {
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
            };

            this.dilv2HatOffsets[2] = new List<Vector2>()
            {
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
            };

            this.dilv2HatOffsets[3] = new List<Vector2>()
            {
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
                new Vector2(36, 21 ),
            };


			// attack animations
			this.dilv2HatOffsets[4] = new List<Vector2>()
			{
                    new Vector2(45, 17 ),
                    new Vector2(44, 19 ),
                    new Vector2(44, 20 ),
                    new Vector2(44, 20 ),
                    new Vector2(48, 17 ),
                    new Vector2(49, 17 ),
                    new Vector2(49, 17 ),
                    new Vector2(49, 17 ),
                    new Vector2(50, 16 ),
                    new Vector2(50, 16 ),
                    new Vector2(51, 18 ),
                    new Vector2(43, 20 ),
                    new Vector2(44, 19 ),
                    new Vector2(44, 19 ),
                    new Vector2(44, 19 ),
                    new Vector2(44, 19 ),
                    new Vector2(44, 20 ),
                    new Vector2(44, 18 ),
            };

			// Shifts the listed attack offsets after the fact, e.g. the first entry (45,21 is not
			// it) (45,17) becomes (23,9). The += works on the struct because the list indexer
			// reads a copy and then writes the sum back.
			for (int i = 0; i < this.dilv2HatOffsets[4].Count; i++)
			{
				this.dilv2HatOffsets[4][i] += new Vector2(-22, -8);
			}

            this.dilv2HatOffsets[5] = new List<Vector2>()
			{
                    new Vector2(22, 16 ),
                    new Vector2(23, 18 ),
                    new Vector2(23, 19 ),
                    new Vector2(23, 19 ),
                    new Vector2(21, 15 ),
                    new Vector2(20, 15 ),
                    new Vector2(20, 15 ),
                    new Vector2(20, 15 ),
                    new Vector2(19, 14 ),
                    new Vector2(18, 14 ),
                    new Vector2(20, 14 ),
                    new Vector2(28, 19 ),
                    new Vector2(27, 20 ),
                    new Vector2(27, 19 ),
                    new Vector2(27, 19 ),
                    new Vector2(27, 19 ),
                    new Vector2(27, 20 ),
                    new Vector2(25, 18 ),
            };

			// Same post-shift for key 5, e.g. (22,16) + (-5,-7) = (17,9). Key 6 below gets no
			// shift.
			for (int i = 0; i < this.dilv2HatOffsets[5].Count; i++)
			{
				this.dilv2HatOffsets[5][i] += new Vector2(-5, -7);
			}


            this.dilv2HatOffsets[6] = new List<Vector2>()
			{
                    new Vector2(25, 10 ),
                    new Vector2(25, 12 ),
                    new Vector2(25, 13 ),
                    new Vector2(24, 13 ),
                    new Vector2(27, 10 ),
                    new Vector2(28, 9 ),
                    new Vector2(28, 9 ),
                    new Vector2(28, 9 ),
                    new Vector2(27, 8 ),
                    new Vector2(26, 8 ),
                    new Vector2(28, 7 ),
                    new Vector2(27, 14 ),
                    new Vector2(25, 16 ),
                    new Vector2(25, 15 ),
                    new Vector2(25, 15 ),
                    new Vector2(25, 15 ),
                    new Vector2(25, 16 ),
                    new Vector2(25, 12 ),
            };

			this.dilv2HatOffsets[7] = new List<Vector2>()
			{
                    new Vector2(38, 19 ),
                    new Vector2(37, 21 ),
                    new Vector2(37, 22 ),
                    new Vector2(37, 22 ),
                    new Vector2(39, 18 ),
                    new Vector2(40, 18 ),
                    new Vector2(40, 18 ),
                    new Vector2(40, 18 ),
                    new Vector2(41, 17 ),
                    new Vector2(42, 17 ),
                    new Vector2(44, 18 ),
                    new Vector2(31, 22 ),
                    new Vector2(32, 23 ),
                    new Vector2(32, 22 ),
                    new Vector2(32, 22 ),
                    new Vector2(32, 22 ),
                    new Vector2(32, 23 ),
                    new Vector2(35, 21 ),
            };

			// Key 7 shift, e.g. (38,19) + (-19,-8) = (19,11). All shifts must finish before the
			// first OnUpdate reads the table.
			for (int i = 0; i < this.dilv2HatOffsets[7].Count; i++)
			{
				this.dilv2HatOffsets[7][i] += new Vector2(-19, -8);
			}
        }

        /// <summary>
        /// Enters the spawn sequence only when the first value is exactly 0; an empty or different
        /// array leaves a normal spawn. Colliders stay off and the body stays untargetable until
        /// animation callback value 6 turns them back on.
        /// </summary>
        public override void SpecialConditionsOnSpawn(float[] afValues)
        {
            if (
                afValues.Length > 0
                &&
                afValues[0] == 0)
            {
                enCurrentAction = Action.Spawning;
                iCounter = 0;

                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xOwner.xBaseStats.bUntargetable = true;

                // Animation 0 plays the portal sound at frame 5 and chains into 1 at its end;
                // animation 1 jumps to frame 25 on start and replays itself, so the circle loops
                // until removed.
                Dictionary<ushort, Animation> dilxAnims = new Dictionary<ushort, Animation>();

                dilxAnims[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Spawn/SpawnCircle"), new Vector2(13, 6), 4, 24, 26, 13, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, true,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, "Skeleton_SpawnFromPortal", 0)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)));

                dilxAnims[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Spawn/SpawnCircle"), new Vector2(13, 6), 4, 42, 26, 13, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 25)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)));

                // Moves the real texture to the twilight slot and puts the force-render null
                // texture in the normal slot, the same swap OnCreation applies to xShadow.
                dilxAnims[0].txTwilightTexture = dilxAnims[0].txTexture;
                dilxAnims[1].txTwilightTexture = dilxAnims[1].txTexture;

                dilxAnims[0].txTexture = dilxAnims[1].txTexture = RenderMaster.txNullTex_ForceRender;

                xSpawnCircle = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 2, dilxAnims));
                // Kept alive after its animation ends; only the ScaleOutRenderComponent watcher
                // started by callback 6 or instruction 7 removes it.
                xSpawnCircle.bDestroyAtEnd = false;
				xSpawnCircle.xRenderComponent.v2OffsetRenderPos.Y = 3;
				xSpawnCircle.xRenderComponent.fVirtualHeight = -20;

                // Each switch is also broadcast as instruction 1, and the later one (202) is the
                // animation left playing. At iCounter 72 UpdateLogic switches to 200 again.
                SwitchAnimationInAll(200);
                SwitchAnimationInAll(202);
            }
        }

        /// <summary>
        /// Precondition: xWeapon and xWeaponHandle must already be assigned, since one of their
        /// alphas is written here and OnUpdate uses both.
        /// </summary>
        public override void OnCreation()
        {
            // Put into the twilight list so the twilight system handles the body itself; head and
            // hat are added separately below.
            Program.game.xEntityMaster.xTwilightControl.lxAffectedThings.Add(this.xOwner);

            // The sword hitbox is created before the body moves to its own layer below; the sword
            // uses the Enemies layer.
            AddSwordCollider(xOwner.xCollisionComponent.ibitCurrentColliderLayer);

            xOwner.xCollisionComponent.ChangeColliderLayer(Utility.CreateIntMask(11));


            // Texture swap as for the spawn circle: the body shadow renders through its twilight
            // texture.
            xShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"));
            xShadow.txTwilightRender = xShadow.txTexture;
            xShadow.txTexture = RenderMaster.txNullTex_ForceRender;

            Program.game.xRenderMaster.RegisterBelowSorted(xShadow);

            xShadow.xTransform = this.xOwner.xTransform;
            xShadow.v2Offset = new Vector2(8, 3);

            xSwordShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"));
            // The sword shadow keeps its normal texture on the shadow layer and is the one faded
            // out in twilight.
            Program.game.xRenderMaster.RegisterShadowLayer(xSwordShadow, 60 );

            // Starts 12 pixels left of the body, the same offset OnUpdate and the sword collider's
            // side use.
            xSwordShadow.xTransform = new TransformComponent(xOwner.xTransform.v2Pos + new Vector2( -12, 0) );
            xSwordShadow.v2Offset = new Vector2(8, 3);
            xSwordShadow.v2Scale = new Vector2(0.6f, 1.0f);


            // Keys 0 to 3 are the worn head per direction. Flip animations chain 5 to 9 to 1 and 7
            // to 11 to 3, so a flying head ends resting facing right or left.
            Dictionary<ushort, Animation> dilxHeadAnims = new Dictionary<ushort, Animation>();

            dilxHeadAnims[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Head/Up"), new Vector2(13, 20), 4, 1, 26, 26, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dilxHeadAnims[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Head/Right"), new Vector2(13, 20), 4, 1, 26, 26, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dilxHeadAnims[2] = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Head/Down"), new Vector2(13, 20), 4, 1, 26, 26, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dilxHeadAnims[3] = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Head/Right"), new Vector2(13, 20), 4, 1, 26, 26, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dilxHeadAnims[3].enSpriteEffect = SpriteEffects.FlipHorizontally;

            dilxHeadAnims[5] = new Animation(5, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Head/Flip/Right"), new Vector2(17, 22), 4, 6, 34, 30, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 9)));
            dilxHeadAnims[7] = new Animation(7, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Head/Flip/Right"), new Vector2(17, 22), 4, 6, 34, 30, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 11)));
            dilxHeadAnims[7].enSpriteEffect = SpriteEffects.FlipHorizontally;

            dilxHeadAnims[9] = new Animation(9, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Head/Flip/Right"), new Vector2(17, 22), 4, 6, 34, 30, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1)));
            dilxHeadAnims[11] = new Animation(11, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Head/Flip/Right"), new Vector2(17, 22), 4, 6, 34, 30, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 3)));
            dilxHeadAnims[11].enSpriteEffect = SpriteEffects.FlipHorizontally;

            // empty falldown
            dilxHeadAnims[1234] = new Animation(1234, 3, RenderMaster.txNullTex, new Vector2(13, 20), 4, 1, 26, 26, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);

            // Not destroyed at animation end, because OnUpdate keeps switching its animation while
            // worn and HeadFlyOff reuses the same effect for the flight.
            xHead = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 2, dilxHeadAnims));
            xHead.bDestroyAtEnd = false;

            xHead.xRenderComponent.AsAnimated().TurnToTwilightOnly();

            Dictionary<ushort, Animation> dilxHatAnims = new Dictionary<ushort, Animation>();

            // Hat keys 0 and 2 share the down texture and 3 mirrors 1, so there is no separate
            // up-facing hat sprite.
            dilxHatAnims[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Hat/Down"), new Vector2(13, 20), 4, 1, 26, 26, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dilxHatAnims[1] = new Animation(1, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Hat/Right"), new Vector2(13, 20), 4, 1, 26, 26, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dilxHatAnims[2] = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Hat/Down"), new Vector2(13, 20), 4, 1, 26, 26, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dilxHatAnims[3] = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Hat/Right"), new Vector2(13, 20), 4, 1, 26, 26, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
            dilxHatAnims[3].enSpriteEffect = SpriteEffects.FlipHorizontally;

            // empty falldown
            dilxHatAnims[1234] = new Animation(1234, 3, RenderMaster.txNullTex, new Vector2(13, 20), 4, 1, 26, 26, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);


            xHat = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, 2, dilxHatAnims));
            xHat.bDestroyAtEnd = false;

            // Registered for twilight toggling while worn; HatFlyOff and HeadFlyOff remove them
            // again when they leave the body.
            Program.game.xEntityMaster.xTwilightControl.AddRenderComponent(xHat.xRenderComponent);
            Program.game.xEntityMaster.xTwilightControl.AddRenderComponent(xHead.xRenderComponent);


            // Hidden with the empty animation 1234 while spawning. They stay hidden until the body
            // plays an animation keyed in dilv2HatOffsets (0 to 7), because only then does
            // OnUpdate switch them to the body's direction, e.g. after callback 5 switches to
            // animation 2.
            if (enCurrentAction == Action.Spawning)
            {
                xHat.xRenderComponent.AsAnimated().SwitchAnimation(1234);
                xHead.xRenderComponent.AsAnimated().SwitchAnimation(1234);
            }

            // Initial visibility follows the local player's mode, matching what OnTwilightShift
            // later fades between.
            if (!CAS.LocalPlayer.xEntity.bInTwilightMode)
            {
                xWeapon.fAlpha = 0;
                xHat.xRenderComponent.fAlpha = 0;
                xHead.xRenderComponent.fAlpha = 0;
            }
            else
            {
                xWeaponHandle.fAlpha = 0;
                xSwordShadow.fAlpha = 0;
            }
        }

        /// <summary>
        /// Collects only pieces still attached and non-null. The hat is not included, and a
        /// detached head or hat is absent because its field has already been nulled.
        /// </summary>
        public override List<RenderComponent> GetAttachedRendercomponents()
        {
            List<RenderComponent> lxReturn = new List<RenderComponent>();
            if (xHead != null)
            {
                lxReturn.Add(xHead.xRenderComponent);
            }
            if (xWeapon != null)
            {
                lxReturn.Add(xWeapon);
            }
            if (xWeaponHandle != null)
            {
                lxReturn.Add(xWeaponHandle);
            }
            if (xWeaponTurn != null)
            {
                lxReturn.Add(xWeaponTurn.xRenderComponent);
            }

            return lxReturn;
        }

        /// <summary>
        /// A radius-7 sphere 13 pixels to the left, on the owner's transform so it moves with the
        /// body. Hits on it go through the slave entity's delegate. bAllowOnlyExactLayer restricts
        /// it to exact layer matches.
        /// </summary>
        public void AddSwordCollider(int ibitLayer)
        {
            xSwordSlaveEntity = new DeligateEntity();
            xSwordSlaveEntity.lxOnHitByAttackDelegates.Add(OnSwordHitByAttack);

            SphereCollider xSword = new SphereCollider(7, new Vector2(-13, 0), xOwner.xTransform, 0, xSwordSlaveEntity);
            xSword.bAllowOnlyExactLayer = true;
            xSwordSlaveEntity.xCollisionComponent.AddHitboxCollider(xSword, Collider.ColliderLayers.Enemies);
        }

        /// <summary>
        /// Fades over 10 ticks. Entering twilight shows the weapon and hides the handle and sword
        /// shadow; leaving reverses all three, matching OnCreation's initial alphas.
        /// </summary>
        public override void OnTwilightShift(bool bIntoTwilight)
        {
            if (bIntoTwilight)
            {
                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xWeapon, 10));
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xWeaponHandle, 10));
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xSwordShadow, 10));
            }
            else
            {
                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xWeaponHandle, 10));
                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xWeapon, 10));
                Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xSwordShadow, 10));
            }
        }

        /// <summary>
        /// Locks on immediately rather than waiting for UpdateTarget's taunt check.
        /// </summary>
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);

            this.xPlayerLockedOnto = xTauntSource;
        }

        /// <summary>
        /// Sets the radius to exactly 1000 instead of taking a maximum, unlike OnHitByAttack.
        /// </summary>
        public override void MakeAgressive()
        {
            this.fAggroDistance = 1000;
        }

        /// <summary>
        /// Clients skip this, and the server's Kill is mirrored to them through instruction 0.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Throw = xKillingAP.xOwner != null ? Utility.Normalize(this.xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos) : Vector2.Zero;
                float fDamageMult = xKillingAP.xStats.fDamageModifier;

                // clamping to 1.5f, if we're above that to begin with we don't do anything
                if (fDamageMult > 1.5f)
                {
                    fDamageMult = 1.5f;
                }
                v2Throw *= fDamageMult;

                // Kill runs before instruction 0 is sent, so instruction 5 (sent inside Kill) goes
                // out first.
                this.Kill();

                SendClientInstruction(0);
            }
        }

        /// <summary>
        /// Safe to call repeatedly: the bGonnaDie guard makes the second call return.
        /// </summary>
        public void Kill()
        {
            if (bGonnaDie)
            {
                return;
            }

            // The head ID is reserved only if the below-50% hit has not reserved one already, and
            // only off-client. Clients get the seed, ID and direction through instruction 5.
            if (this.iEnemyIDForHead == 0 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                byRanSeedForHead = (byte)CAS.RandomInLogic.Next(200);
                this.iEnemyIDForHead = Enemy.iIDPool++;

                // The fly direction is 3 when the last attacker stands left of the skeleton,
                // otherwise 1, including when there is no known attacker.
                byHeadMainFlyDir = 1;
                if (this.xLastAttackedBy != null)
                {
                    if (this.xLastAttackedBy.xTransform.v2Pos.X < this.xOwner.xTransform.v2Pos.X)
                    {
                        byHeadMainFlyDir = 3;
                    }
                    else
                    {
                        this.byHeadMainFlyDir = 1;
                    }
                }

                SendClientInstruction(5, byRanSeedForHead, this.iEnemyIDForHead, this.byHeadMainFlyDir);
            }

            // Uses the seed just chosen, or the one received through instruction 5 on clients, so
            // every peer computes the same flight.
            this.HeadFlyOff();

            // The body stops taking combat hits and becomes a ghost for movement, but stays in the
            // scene until callback value 1 destroys it.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

            xOwner.xAttackPhase.CancelPhase();

            // The dying animation and position are no longer synced, so each peer plays its own
            // death locally.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            // Set after the work above. UpdateLogic checks it on the next tick and stops all state
            // logic.
            bGonnaDie = true;

            this.xOwner.xRenderComponent.SwitchAnimation(100);

            this.xShadow.Unregister();
            // The sword hitbox is torn down with the body; the object stays referenced, so reads
            // of its collider layer still work.
            this.xSwordSlaveEntity.bToBeDestroyed = true;
            this.xSwordSlaveEntity.xCollisionComponent.UnregisterAll();
        }

        /// <summary>
        /// Precondition: either xHead is still attached or xFlyingHead has already been moved there
        /// by the hit handler or instruction 5; otherwise there is no head to fly.
        /// </summary>
        public void HeadFlyOff()
        {
            if (bHeadFlownAway)
            {
                return;
            }

            this.bHeadFlownAway = true;

            if (xHead != null)
            {
                xFlyingHead = xHead;
                xHead = null;
            }

            // Animation 5 flips via the right-facing sprite; 7 is its horizontally mirrored copy.
            ushort iAnimNumber = 5;
            if (byHeadMainFlyDir == 3)
            {
                iAnimNumber = 7;
            }

            Vector2 hatFlyTarget = this.xOwner.xTransform.v2Pos;

            // A local Random seeded with the shared byte, so direction and distance (50 to 80
            // pixels) are identical on every peer with the same seed, unlike HatFlyOff's shared
            // random source.
            Random ranFlyDir = new Random(byRanSeedForHead);

            Vector2 headFlyRand = Utility.RandomizeVector2Direction(ranFlyDir);
            Vector2 headFlyDir = this.xOwner.xTransform.v2Pos + headFlyRand * (50 + ((float)ranFlyDir.NextDouble() * 30));
            // The landing point is the last position along the ray from the body that is clear of
            // static geometry, so walls shorten the flight instead of letting the head pass
            // through.
            hatFlyTarget = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(this.xOwner.xTransform.v2Pos, headFlyDir, 6.0f, 5, this.xSwordSlaveEntity.xCollisionComponent.ibitCurrentColliderLayer);

            xFlyingHead.xRenderComponent.AsAnimated().SwitchAnimation(iAnimNumber);

            // Starts the arc one pixel to the side of the body, left for animation 5 and right for
            // 7.
            Vector2 v2Push = new Vector2(-1, 0);
            if (iAnimNumber == 7)
            {
                v2Push = new Vector2(1, 0);
            }

            // Registered again because the hit handler and instruction 5 unregistered it while it
            // was worn.
            Program.game.xRenderMaster.RegisterSortedRenderComponent(xFlyingHead.xRenderComponent);

            WhateverFlyingInArcWatcher xWatcher = (WhateverFlyingInArcWatcher)Program.game._EntityMaster_AddWatcher(new WhateverFlyingInArcWatcher(xFlyingHead, xOwner.xTransform.v2Pos + v2Push, hatFlyTarget, 80, 60, 65535, 1f, -xFlyingHead.xRenderComponent.v2OffsetRenderPos.Y - 0));
            // The watcher calls SpawnJumpkinFromHead when the arc ends, which spawns the skull and
            // destroys the flying head.
            xWatcher.delRunOnEnd = SpawnJumpkinFromHead;

            Program.game.xEntityMaster.xTwilightControl.RemoveRenderComponent(xFlyingHead.xRenderComponent);
        }

        /// <summary>
        /// Turns ServerHelper.SendEnemyInstantiation off for this spawn and back on at the end.
        /// Each peer reaches this from its own head landing and uses the same reserved
        /// iEnemyIDForHead.
        /// </summary>
        public void SpawnJumpkinFromHead()
        {
            ServerHelper.SendEnemyInstantiation = false;

            if (xFlyingHead != null)
            {
                // Setting the "skullspawn" debug flag skips the enemy, but the head is still
                // destroyed.
                if (!CAS.IsDebugFlagSet("skullspawn"))
                {
                    Enemy xNew = Program.game._EntityMaster_AddEnemy(this.iEnemyIDForHead, EnemyCodex.EnemyTypes.GhostShip_LivingSkull, xFlyingHead.xTransform.v2Pos, 1, 0f, Enemy.SpawnEffectType.Standard);

                    // A head resting in direction 3 (the mirrored flip chain ends there) starts
                    // the skull on animation 13; any other direction uses 12.
                    if (xFlyingHead.xRenderComponent.AsAnimated().GetCurrentAnimation().byAnimationDirection == 3)
                    {
                        xNew.xRenderComponent.SwitchAnimation(13);
                    }
                    else
                    {
                        xNew.xRenderComponent.SwitchAnimation(12);
                    }

                    if (lxToAddHeadToOnSpawn != null)
                    {
                        lxToAddHeadToOnSpawn.Add(xNew);
                    }
                }
                // The head effect ends here; xFlyingHead becomes null, so a second landing call
                // does nothing.
                xFlyingHead.bToBeDestroyed = true;
                xFlyingHead = null;
            }

            ServerHelper.SendEnemyInstantiation = true;
        }

        /// <summary>
        /// The telekinetic hat object is created only when the "hatspawn" debug flag is set. In
        /// every case the flying hat fades from its current alpha to 0 over 12 ticks, and
        /// xFlyingHat is cleared.
        /// </summary>
        public void SpawnHatTelekinesis()
        {
            if (xFlyingHat != null)
            {
                if (CAS.IsDebugFlagSet("hatspawn"))
                {
                    TelekineticThing xThing = (TelekineticThing)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.SkeletonHat, xFlyingHat.xTransform.v2Pos);

                    // Set up telekinetic watchers on the player.
                    Watchers.WizardTelekineticPoltergeistEffect xTelekineticHat = new Watchers.WizardTelekineticPoltergeistEffect(Program.game.xLocalPlayer.xEntity, xThing, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Telekinesis);
                    Program.game._EntityMaster_AddWatcher(xTelekineticHat);

                    xThing.bSurvivesImpact = false;
                }

                Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(xFlyingHat.xRenderComponent, 12, xFlyingHat, xFlyingHat.xRenderComponent.fAlpha, 0f));

                xFlyingHat = null;
            }
        }

        /// <summary>
        /// Clears the sub-action along with the state; the direct assignments elsewhere in this
        /// class leave sSubAction untouched.
        /// </summary>
        void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Layout: byte 1, int state, string sub-action, bool reset-counter.
        /// OnAdvancedNetworkMessage reads message id 1 in the same order, so both must change
        /// together.
        /// </summary>
        void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xWrite = CreateMessage(false);
                xWrite.Write((byte)1);
                xWrite.Write((int)enCurrentAction);
                xWrite.Write(sSubAction);
                xWrite.Write(bResetCounter);

                SendMessage(xWrite);
            }
        }

        /// <summary>
        /// v2Dir is rotated by a random amount in [-2, 2) and flown 50 to 80 pixels. It uses
        /// CAS.RandomInVisual, so each peer lands the hat in its own spot; only the base direction
        /// is shared through instruction 4. Precondition: xHat is still worn.
        /// </summary>
        void HatFlyOff( Vector2 v2Dir)
        {
            Vector2 hatFlyTarget = this.xOwner.xTransform.v2Pos;

            v2Dir = Utility.RotateDirectionVector(v2Dir, (-2 + 4.0f * (float)CAS.RandomInVisual.NextDouble()) );

            Vector2 hatFlyDir = this.xOwner.xTransform.v2Pos + v2Dir * (50 + ((float)CAS.RandomInVisual.NextDouble() * 30));

            // The ray here uses the body's own collider layer, while the head flight uses the
            // sword entity's layer.
            hatFlyTarget = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(this.xOwner.xTransform.v2Pos, hatFlyDir, 6.0f, 5, this.xOwner.xCollisionComponent.ibitCurrentColliderLayer);


            WhateverFlyingInArcWatcher xWatcher = (WhateverFlyingInArcWatcher)Program.game._EntityMaster_AddWatcher(new WhateverFlyingInArcWatcher(xHat, xOwner.xTransform.v2Pos, hatFlyTarget, 80, 60, 65535, 1f, -xHat.xRenderComponent.v2OffsetRenderPos.Y));

            xWatcher.delRunOnEnd = SpawnHatTelekinesis;

            // The hat changes owner only after the watcher is created with it, so the watcher and
            // xFlyingHat refer to the same effect.
            this.xFlyingHat = this.xHat;
            this.xHat = null;


            Program.game.xEntityMaster.xTwilightControl.RemoveRenderComponent(xFlyingHat.xRenderComponent);
        }

        /// <summary>
        /// Spawns a hit spark only for unshielded hits with effects enabled. The spark rides on the
        /// hit actor's transform 10 pixels up and stacks the skeleton's virtual height onto its
        /// own.
        /// </summary>
        public override void OnAttackHit( AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded && Program.game.bEffectsOn)
            {
                IEffect hit = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                hit.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                hit.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                hit.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }

        /// <summary>
        /// Runs the base damage handling first, so HPAsPercentage below already reflects this hit.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // Raises the aggro radius to at least 500 and never lowers it.
            this.fAggroDistance = Math.Max(this.fAggroDistance, 500);

            if (CAS.RandomInLogic.Next(3) == 0)
            {
                this.bUpdateTargetNextOpportunity = true;
            }

            // Below 75% HP with the hat on, the hat flies away from the attacker. Example: a hit
            // from 80% to 60% removes the hat but keeps the head. A single hit that drops the HP
            // below 50% with the hat still on triggers both branches in the same call.
            if (xHat != null && xOwner.xBaseStats.HPAsPercentage < .75f)
            {
                Vector2 v2Dir = Utility.Normalize(this.xOwner.xTransform.v2Pos - xAtPhase.xOwner.xTransform.v2Pos);
                

                HatFlyOff( v2Dir);

                // Sends the unrotated direction; each client adds its own random rotation in
                // HatFlyOff.
                SendClientInstruction(4, v2Dir.X, v2Dir.Y);
            }

            // Below 50% the head starts detaching: animation 10 plays and the head moves to
            // xFlyingHead, but HeadFlyOff itself runs later, from callback value 3 or from Kill.
            if (xHead != null && xOwner.xBaseStats.HPAsPercentage < .5f)
            {
                SwitchAnimationInAll(10);

                xHead.xRenderComponent.Unregister();

                // Following and any stored move direction are cleared, so the skeleton stands
                // still for the 90-tick HeadFlyingOff state.
                this.enCurrentAction = Action.HeadFlyingOff;
                iCounter = 0;
                this.iAutoFollowFor = 0;
                this.v2RandMoveDir = Vector2.Zero;

                this.xFlyingHead = this.xHead;
                this.xHead = null;

                // Reserves the skull's enemy ID now, so Kill's later check finds it nonzero and
                // reuses it.
                this.byRanSeedForHead = (byte)CAS.RandomInLogic.Next(200);
                this.iEnemyIDForHead = Enemy.iIDPool++;

                if (this.xLastAttackedBy != null)
                {
                    if (this.xLastAttackedBy.xTransform.v2Pos.X < this.xOwner.xTransform.v2Pos.X)
                    {
                        byHeadMainFlyDir = 3;
                    }
                    else
                    {
                        this.byHeadMainFlyDir = 1;
                    }
                }
                
                // Mirrors the same seed, ID and direction to clients, which apply them in
                // instruction 5.
                SendClientInstruction(5, byRanSeedForHead, this.iEnemyIDForHead, this.byHeadMainFlyDir);
            }
        }

        /// <summary>
        /// Hitting the sword flashes a ghost image of the handle and nudges the body away. The
        /// direction is measured from a point 12 pixels left of the body, which is the sword side.
        /// Example: body at (100,100), attacker at (150,100): (88,100) - (150,100) normalizes to
        /// (-1,0), so the push is (-5,0).
        /// </summary>
        public void OnSwordHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (this.xWeaponHandle != null)
            {
                IEffect xWeaponImage = Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xWeaponHandle.xTransform.v2Pos,xWeaponHandle, Color.White, .10f, .7f, 0));
                xWeaponImage.xRenderComponent.fVirtualHeight = 10;

            }

            // Falls back to the impact point when the attack has no owning actor.
            Vector2 v2Dir = xAtColData.v2PointOfImpact;
            if (xAtPhase.xOwner != null)
            {
                v2Dir = xAtPhase.xOwner.xTransform.v2Pos;
            }

            v2Dir = Utility.Normalize(xOwner.xTransform.v2Pos - new Vector2(12, 0) - v2Dir);

            // A new push is added only while the current smooth push is shorter than 5, so rapid
            // sword hits stack to about 5 pixels of length at most.
            if (xOwner.xTransform.v2SmoothPush.Length() < 5)
            {
                xOwner.xTransform.v2SmoothPush += v2Dir * 5;
            }
        }

        /// <summary>
        /// Message id 0 sets the locked target; a null actor drops the skeleton back to idle with a
        /// fresh counter. Message id 1 is the state update written by SendAction.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte msg_id = msg.ReadByte();
            if (msg_id == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);

                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (msg_id == 1)
            {
                Action enNewAction = (Action)msg.ReadInt32();
                ChangeAction(enNewAction);
                // Overwrites the empty sub-action that ChangeAction just set with the received
                // one.
                sSubAction = msg.ReadString();

                if (msg.ReadBoolean())
                {
                    iCounter = 0;
                }
            }
        }

        /// <summary>
        /// Client-side replay of server instructions: 0 kill, 1 switch all animations, 2/3 turn
        /// left/right, 4 hat flight direction, 5 head flight data, 6 catch-up frames, 7 remove the
        /// spawn circle. Parameters arrive as floats and are cast back; the whole ushort range fits
        /// a float exactly, so IDs up to 65535 round-trip.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill();
            }
            else if (byInstructionID == 1)
            {
                SwitchAnimationInAll((ushort)afParams[0]);
            }
            else if (byInstructionID == 2 || byInstructionID == 3)
            {
                if (byInstructionID == 2)
                {
                    // The state is set before calling Turn because Turn reads it to choose the
                    // left or right turn sprites.
                    enCurrentAction = Action.TurningLeft;
                }
                else
                {
                    enCurrentAction = Action.TurningRight;
                }
                iCounter = 0;
                Turn((byte)afParams[0], (byte)afParams[1]);
            }
            else if (byInstructionID == 4)
            {
                HatFlyOff( new Vector2( afParams[0], afParams[1]));
            }
            else if (byInstructionID == 5)
            {
                // Ignored once the head has already flown, matching the server-side guard in
                // HeadFlyOff.
                if (this.bHeadFlownAway)
                {
                    return;
                }

                // Precondition: the head is still worn on this client. It is unregistered and
                // moved to xFlyingHead so HeadFlyOff, called later from Kill or callback 3, uses
                // it.
                this.xHead.xRenderComponent.Unregister(); 

                this.byRanSeedForHead = (byte)afParams[0];
                this.iEnemyIDForHead = (ushort)afParams[1];
                this.byHeadMainFlyDir = (byte)afParams[2];
                this.enCurrentAction = Action.HeadFlyingOff;

                iCounter = 0;
                this.iAutoFollowFor = 0;
                this.v2RandMoveDir = Vector2.Zero;

                this.xFlyingHead = xHead;
                this.xHead = null;
            }
            else if (byInstructionID == 6)
            {
                // Number of extra updates OnClientUpdate runs: 80% of the client delay in frames,
                // truncated and capped at 6. Example: a delay of 5 gives 4; a delay of 10 gives 8,
                // which the cap reduces to 6.
                this.iClientDelayToCover = (int)Math.Min(6, CAS.ClientDelayInFrames * 0.8f);
            }
            else if(byInstructionID == 7)
            {
                if (this.xSpawnCircle != null)
                {
                    // Same 12-tick scale-out the server starts in callback value 6.
                    Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(xSpawnCircle.xRenderComponent, 12, 1, false, 16, xSpawnCircle), false);
                    this.xSpawnCircle = null;
                }
            }
        }

        /// <summary>
        /// Dispatches on the first alterable value of the animation event: 0 slash, 1 final death,
        /// 2 sword drop, 3 head flight, 4 head-drop effect, 5 back to idle, 6 end of spawn, 7
        /// head-loss sound.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // Retargets after each swing, on the server's next idle tick.
                this.bUpdateTargetNextOpportunity = true;

                // The damage area is a circle of radius 20 centred 35 pixels ahead in the facing
                // direction, using the skeleton's ATK. Knockback and attack direction are both
                // forced to that facing, and shields redistribute knockback only on a perfect
                // guard.
                _EnemySpells_ArbitraryCircularExplosion xSpell = Program.game._Spells_CreateArbitraryCircularExplosion(xOwner.xTransform.v2Pos + Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 35, 20, xOwner.xBaseStats.iATK);

                xSpell.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = xSpell.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                xSpell.xAttackPhasePlayer.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.OnlyOnPerfectGuard;


                Animation xAnimation = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Attack/Sword/Slash"), new Vector2(31, 25), 4, 4, 63, 51, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false);
                SortedAnimated xSlash = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnimation));

                xSlash.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 2;

                xSlash.xRenderComponent.v2OffsetRenderPos = xOwner.xRenderComponent.v2OffsetRenderPos;
                xSlash.xRenderComponent.xTransform = xOwner.xTransform;

                // Rotates and offsets the slash sprite per facing: up is turned by pi and drawn 4
                // lower in virtual height, right by -pi/2, left by +pi/2, and down is unrotated.
                if (xOwner.byAnimationDirection == 0)
                {
                    xSlash.xRenderComponent.fRotation = (float)Math.PI;
                    xSlash.xRenderComponent.fVirtualHeight -= 4;
                    xSlash.xRenderComponent.v2OffsetRenderPos += new Vector2(7, -33); //up 
                }
                else if (xOwner.byAnimationDirection == 1)
                {
                    xSlash.xRenderComponent.fRotation = -(float)Math.PI / 2;
                    xSlash.xRenderComponent.v2OffsetRenderPos += new Vector2(20, -15); // right 
                }
                else if (xOwner.byAnimationDirection == 3)
                {
                    xSlash.xRenderComponent.fRotation = (float)Math.PI / 2;
                    xSlash.xRenderComponent.v2OffsetRenderPos += new Vector2(-19, -16); // left 
                }
                else
                {
                    xSlash.xRenderComponent.v2OffsetRenderPos += new Vector2(-3, 1); //down 
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // Marks the body for removal, then spawns a standalone death animation at its
                // position.
                xOwner.bToBeDestroyed = true;

                Animation xAnimation = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Death/Down"), new Vector2(25, 68), 4, 20, 49, 69, 0, 0, 10, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 4)));
                SortedAnimated xParticle = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnimation));

                xParticle.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;

                xParticle.xRenderComponent.v2OffsetRenderPos = xOwner.xRenderComponent.v2OffsetRenderPos;

                Program.game.xSoundSystem.PlayCue("Skeleton_Death", xOwner, true, false);

                // Scatters 4 bones with random directions at speeds from 0.25 to 0.45; each turns
                // invisible at frame 18.
                for (int i = 0; i < 4; i++)
                {
                    xAnimation = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Death/Bone"), new Vector2(9, 44), 4, 20, 18, 48, 0, 0, 20, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 18), new AnimInsEvent(AnimInsEvent.EventType.BecomeInvisible)));
                    _Effect_MovingAnimated xBone = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnimation, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (.25f + ((float)CAS.RandomInVisual.NextDouble() * .2f))));
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // The sword effect starts 14 pixels from the weapon in a random direction and
                // travels to the weapon's position. Its last argument is distance / 32, here
                // always 14 / 32 = 0.4375.
                Vector2 v2Start = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 14 + this.xWeapon.xTransform.v2Pos;
                Vector2 v2Target = this.xWeapon.xTransform.v2Pos;

                _Effect_TargetedAnimated xSword = new _Effect_TargetedAnimated(v2Target, v2Start, SortedAnimated.SortedAnimatedEffects.SkeletonSwordPostDeath, SortedAnimated.SortedAnimatedEffects.SkeletonSwordPostDeath_Still, Vector2.Distance(v2Start, v2Target) / 32);

                xSword.fLobStartHeight = this.xWeapon.v2OffsetRenderPos.Y;
                xSword.fLobPeakHeight = 30;

                Program.game._EffectMaster_AddEffect(xSword);

                // The weapon layers and sword shadow leave rendering, but the fields stay
                // non-null, so SwitchAnimationInAll and OnUpdate can still reach them.
                xWeaponHandle.Unregister();
                xWeapon.Unregister();

                xSwordShadow.Unregister();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                this.HeadFlyOff();
            }
            else if(xIns.xEvent.afAlterableValues[0] == 4)
            {
                Animation xAnimation = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/DropHead/Down"), new Vector2(43, 59), 4, 18, 73, 60, 0, 0, 9, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, 16)));
                SortedAnimated xParticle = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xAnimation));

                xParticle.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;

                xParticle.xRenderComponent.v2OffsetRenderPos = xOwner.xRenderComponent.v2OffsetRenderPos;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                // Ends an action by returning to idle animation 2 and the Chillin state.
                this.SwitchAnimationInAll(2);

                this.enCurrentAction = Action.Chillin;
                this.iCounter = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 6)
            {
                // Completes the spawn: colliders and targetability come back and the counter
                // restarts. The state stays Spawning, since this branch does not change
                // enCurrentAction.
                this.SwitchAnimationInAll(201);

                this.xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                this.xOwner.xBaseStats.bUntargetable = false;

                iCounter = 0;


                // Outside twilight the handle fades in over 20 ticks; inside twilight the weapon's
                // alpha is left as it was.
                if (!CAS.LocalPlayer.xEntity.bInTwilightMode)
                {
                    Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(this.xWeaponHandle, 20));
                }

                if (this.xSpawnCircle != null)
                {
                    Program.game._EntityMaster_AddWatcher(new ScaleOutRenderComponent(xSpawnCircle.xRenderComponent, 12, 1, false, 16 ,xSpawnCircle));
                    this.xSpawnCircle = null;
                }


                // Tells clients to scale out their own spawn circle.
                this.SendClientInstruction(7);
            }
            else if(xIns.xEvent.afAlterableValues[0] == 7)
            {
                // The sound plays at the head while worn, otherwise at the flying head, and not at
                // all once both are gone.
                if (this.xHead != null)
                {
                    Program.game.xSoundSystem.PlayCue( "Skeleton_LoseHead", this.xHead.xTransform);

                }
                else if(this.xFlyingHead != null)
                {
                    Program.game.xSoundSystem.PlayCue("Skeleton_LoseHead", this.xFlyingHead.xTransform);
                }
            }
        }

        /// <summary>
        /// Starts a one-step turn toward byNewDir. Each weapon layer keeps its elapsed animation
        /// time across the switch, so the new direction's animation stays at the same point instead
        /// of restarting. Both layers are hidden while a single turn sprite plays, and UpdateLogic
        /// shows the right layer again at tick 11. Precondition: xWeaponHandle is set whenever
        /// xWeapon is.
        /// </summary>
        public void Turn(byte byOldDir, byte byNewDir)
        {
            this.byTurnTargetDirection = byNewDir;

            // Sends instruction 2 for left turns and 3 otherwise, with both directions, so clients
            // rebuild the same turn.
            if (this.enCurrentAction == Action.TurningLeft)
            {
                SendClientInstruction(2, byOldDir, byNewDir);
            }
            else
            {
                SendClientInstruction(3, byOldDir, byNewDir);
            }

            float fPassedTicks = xOwner.xRenderComponent.fPassedTicks;
            xOwner.xRenderComponent.SwitchAnimation(this.byTurnTargetDirection);
            xOwner.xRenderComponent.fPassedTicks = fPassedTicks;
            xOwner.xRenderComponent.AsAnimated().GetCurrentAnimation().Update(fPassedTicks);

            if (xWeapon != null)
            {
                xWeapon.SwitchAnimation(this.byTurnTargetDirection);
                xWeapon.fPassedTicks = fPassedTicks;
                xWeapon.GetCurrentAnimation().Update(fPassedTicks);
                xWeapon.fAlpha = 0;

                xWeaponHandle.SwitchAnimation(this.byTurnTargetDirection);
                xWeaponHandle.fPassedTicks = fPassedTicks;
                xWeaponHandle.GetCurrentAnimation().Update(fPassedTicks);
                xWeaponHandle.fAlpha = 0;

                Animation xTurnAnim;

                // The turn sprite set depends on the viewer's mode (sword sprites in twilight,
                // handle sprites outside), then on turn direction and target. For example, turning
                // right to 0 comes from 3, so it uses LeftToUp.
                if (CAS.LocalPlayer.xEntity.bInTwilightMode)
                {
                    if (this.enCurrentAction == Action.TurningRight)
                    {
                        if (this.byTurnTargetDirection == 0)
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordTurn/LeftToUp"), new Vector2(39, 38), 4, 3, 28, 28, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                        else if (this.byTurnTargetDirection == 1)
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordTurn/UpToRight"), new Vector2(16, 33), 4, 3, 35, 32, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                        else if (this.byTurnTargetDirection == 2)
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordTurn/RightToDown"), new Vector2(33, 21), 4, 3, 39, 24, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                        else
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordTurn/DownToLeft"), new Vector2(39, 24), 4, 3, 30, 21, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                    }
                    else
                    {
                        if (this.byTurnTargetDirection == 0)
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordTurn/RightToUp"), new Vector2(32, 37), 4, 3, 49, 31, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                        else if (this.byTurnTargetDirection == 1)
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordTurn/DownToRight"), new Vector2(30, 20), 4, 3, 41, 22, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                        else if (this.byTurnTargetDirection == 2)
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordTurn/LeftToDown"), new Vector2(43, 23), 4, 3, 34, 20, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                        else
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordTurn/UpToLeft"), new Vector2(42, 33), 4, 3, 32, 22, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                    }
                }
                else
                {
                    if (this.enCurrentAction == Action.TurningRight)
                    {
                        if (this.byTurnTargetDirection == 0)
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordHandleTurn/LeftToUp"), new Vector2(39, 35), 4, 3, 33, 28, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                        else if (this.byTurnTargetDirection == 1)
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordHandleTurn/UpToRight"), new Vector2(20, 31), 4, 3, 40, 32, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                        else if (this.byTurnTargetDirection == 2)
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordHandleTurn/RightToDown"), new Vector2(34, 25), 4, 3, 40, 27, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                        else
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordHandleTurn/DownToLeft"), new Vector2(39, 24), 4, 3, 35, 22, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                    }
                    else
                    {
                        if (this.byTurnTargetDirection == 0)
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordHandleTurn/RightToUp"), new Vector2(33, 35), 4, 3, 49, 31, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                        else if (this.byTurnTargetDirection == 1)
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordHandleTurn/DownToRight"), new Vector2(30, 20), 4, 3, 41, 22, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                        else if (this.byTurnTargetDirection == 2)
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordHandleTurn/LeftToDown"), new Vector2(43, 23), 4, 3, 37, 22, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                        else
                        {
                            xTurnAnim = new Animation(2, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/SwordHandleTurn/UpToLeft"), new Vector2(42, 33), 4, 3, 38, 22, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                        }
                    }
                }

                // The turn effect follows the body's transform and copies its current vertical
                // offset; OnUpdate keeps applying the idle bob to it.
                xWeaponTurn = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, xTurnAnim));
                
                xWeaponTurn.xRenderComponent.xTransform = xOwner.xTransform;
                xWeaponTurn.xRenderComponent.v2OffsetRenderPos.Y = xOwner.xRenderComponent.v2OffsetRenderPos.Y;

                // A turn between up (0) and left (3), in either direction, is drawn 4 below the
                // body's virtual height; every other turn is drawn 4 above it.
                if ((this.byTurnTargetDirection == 0 && byOldDir == 3) || (byTurnTargetDirection == 3 && byOldDir == 0))
                {
                    xWeaponTurn.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight - 4;
                }
                else
                {
                    xWeaponTurn.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 4;
                }
            }
        }

        /// <summary>
        /// FindTarget runs while the body's collider layer is temporarily the sword entity's layer,
        /// and the original layer is restored before returning. Searches for the closest target
        /// within 200; a null result keeps the previous lock.
        /// </summary>
        public void UpdateTarget()
        {
            float fTargetSearch;
            int iBaseLayer = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
            xOwner.xCollisionComponent.ibitCurrentColliderLayer = xSwordSlaveEntity.xCollisionComponent.ibitCurrentColliderLayer;

            WorldActor xNew = FindTarget( TargetSearchParameters.Closest, 200, out fTargetSearch );

            if( xNew != null )
            {
                this.xPlayerLockedOnto = xNew;
            }

            // if there was a taunt, and that taunt source is close enough, this overrides
            if( this.xTauntSource != null
                && Vector2.Distance( this.xTauntSource.xTransform.v2Pos, this.xOwner.xTransform.v2Pos ) < this.fAggroDistance * 2.0f )
            {
                this.xPlayerLockedOnto = this.xTauntSource;
            }


            xOwner.xCollisionComponent.ibitCurrentColliderLayer = iBaseLayer;
        }

        /// <summary>
        /// Switches body, weapon and handle together and broadcasts instruction 1 with the same ID.
        /// Requires xWeapon and xWeaponHandle to be set.
        /// </summary>
        public void SwitchAnimationInAll(ushort iAnimation)
        {
            this.xOwner.xRenderComponent.SwitchAnimation(iAnimation);
            this.xWeapon.SwitchAnimation(iAnimation);
            this.xWeaponHandle.SwitchAnimation(iAnimation);

            SendClientInstruction(1, iAnimation);
        }

        public override void OnClientUpdate()
        {
            OnUpdate();

            // This runs one extra update per client frame to catch up with the host's lead. bInCatchUpUpdate
            // blocks re-entry, because OnUpdate can reach this method again. Each pass uses up one
            // frame of iClientDelayToCover.
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;

                // The body's animation is advanced too, so the doubled logic and the body's frames
                // stay in step during catch-up.
                xOwner.xRenderComponent.Update();
                OnUpdate();

                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }

        /// <summary>
        /// One logic tick. The counter increments even for a dying skeleton, and state handling
        /// then stops there.
        /// </summary>
        public void UpdateLogic()
        {
            if (!bActive)
            {
                return;
            }

            iCounter++;

            if (bGonnaDie)
            {
                return;
            }

            #region CrashPrevention
            // While the sub-action is "Wait", ticks with a negative counter are skipped entirely.
            // Setting iCounter to -30 with "Wait" pauses logic for 30 ticks, after which the
            // sub-action clears and normal handling resumes.
            if (sSubAction == "Wait")
            {
                if (iCounter >= 0)
                {
                    sSubAction = "";
                }
                else
                {
                    return;
                }
            }
            #endregion

            // Only the server picks targets; clients receive the lock through message id 0.
            if (xPlayerLockedOnto == null && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                UpdateTarget();
            }

            // Following runs in every state except NormalAttack, so a skeleton still moves while
            // turning or spawning if the timer is positive.
            if (xPlayerLockedOnto != null && iAutoFollowFor > 0 && enCurrentAction != Action.NormalAttack && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (Vector2.Distance(this.xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos) > 60)
                {
                    // Far from the target (over 60), the move direction is the average of the
                    // straight-axis line and the direct line. The average is not renormalized, so
                    // it moves slower when they differ: (1,0) and (0.6,0.8) give (0.8,0.4), about
                    // 0.89 of full speed.
                    Vector2 v2ShortestDir = Utility.Normalize(Utility.FindClosestStraightLine(xOwner.xTransform.v2Pos, xPlayerLockedOnto.xTransform.v2Pos));
                    Vector2 v2Direct = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);

                    Vector2 v2Union = Vector2.Lerp(v2ShortestDir, v2Direct, .5f);


                    v2RandMoveDir = v2Union;
                }
                else
                {
                    // Near the target, it aims for a spot 30 pixels short of the target along the
                    // nearest cardinal axis, and the direction eases 10% per tick toward that aim.
                    Vector2 dir = Utility.AnimationDirectionToVector2(Utility.ConvertV2DirectionToClosestAnimationDirection(this.xPlayerLockedOnto.xTransform.v2Pos - this.xOwner.xTransform.v2Pos));

                    Vector2 dest = xPlayerLockedOnto.xTransform.v2Pos - dir * 30;

                    Vector2 v2Direction = Utility.Normalize(dest - xOwner.xTransform.v2Pos);


                    v2RandMoveDir = Vector2.Lerp(v2RandMoveDir, v2Direction, .1f);
                }

                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                iAutoFollowFor--;
            }

            #region LogicIdleAction

            // Idle logic is server-only; clients follow through instructions.
            if (enCurrentAction == Action.Chillin)
            {
                #region ServerOnly
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }
                #endregion


                if (bUpdateTargetNextOpportunity)
                {
                    UpdateTarget();
                    bUpdateTargetNextOpportunity = false;
                }

                // Counts the cooldown up; reaching 0 starts a follow phase of 180 to 299 ticks.
                if (iAutoFollowFor < 0)
                {
                    iAutoFollowFor++;
                    if (iAutoFollowFor == 0)
                    {
                        iAutoFollowFor = (iAutoFollowFor = 180 + CAS.RandomInLogic.Next(120));

                    }
                }

                // After a follow phase ends, a new cooldown of 20 to 59 ticks starts, or 160 to
                // 199 ticks while the ghost-ship spawn flag is unset.
                if (iAutoFollowFor == 0)
                {
                    iAutoFollowFor = -(CAS.RandomInLogic.Next(40) + 20);

                    if (!CAS.Flags.Contains(FlagCodex.FlagID.Island2_GhostShip_SkeletonSpawn))
                    {
                        iAutoFollowFor -= 140;
                    }
                }

                if (xPlayerLockedOnto == null)
                {
                    return;
                }

                bool bAbletoTurn = true;
                // Turning is blocked from rendered frame 8 onward, so turns start only early in
                // the idle cycle.
                if (this.xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame >= 8)
                {
                    bAbletoTurn = false;
                }

                bool bMustTurn = false;
                Vector2 v2Dir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                Vector2 v2AnimDir = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                byte byLookDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir);
                // Both vectors are unit length, so a distance above 1 means the target is more
                // than 60 degrees off the facing (2·sin(30°) = 1).
                if (Vector2.Distance(v2Dir, v2AnimDir) > 1)
                {
                    bMustTurn = true;
                }


                // Attacks when following and the target stands within 15 pixels of the point 30
                // pixels ahead of the skeleton.
                Vector2 v2RelPos = xOwner.xTransform.v2Pos + Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 30;

                if (iAutoFollowFor > 0 && Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, v2RelPos) < 15)
                {
                    enCurrentAction = Action.NormalAttack;
                    // Attack animations are 4 plus facing, e.g. facing left (3) gives 7. These
                    // match keys 4 to 7 of dilv2HatOffsets, so head and hat keep tracking during
                    // the swing.
                    ushort iNewAnimation = (ushort)(4 + xOwner.byAnimationDirection);
                    SwitchAnimationInAll(iNewAnimation);
                    // Clients also get instruction 6 to set up catch-up frames for the swing.
                    SendClientInstruction(6);
                    iCounter = 0;
                    // After an attack, following stops for 90 to 129 ticks; elites scale that by
                    // 0.7, truncated toward zero, e.g. -100 becomes -70.
                    iAutoFollowFor = -CAS.RandomInLogic.Next(40) - 90;

                    if (this.bIsElite)
                    {
                        iAutoFollowFor = (int)(iAutoFollowFor * 0.7f);
                    }
                    return;
                }



                if (bAbletoTurn && bMustTurn)
                {
                    if (byLookDir == xOwner.byAnimationDirection)
                    {
                        return;
                    }
                    else if (
                        (byLookDir == 0 && xOwner.byAnimationDirection == 3)
                        ||
                        (byLookDir == 1 && xOwner.byAnimationDirection == 0)
                        ||
                        (byLookDir == 2 && xOwner.byAnimationDirection == 1)
                        ||
                        (byLookDir == 3 && xOwner.byAnimationDirection == 2)
                        )
                    {
                        enCurrentAction = Action.TurningRight;
                    }
                    else if (byLookDir == 1 && xOwner.byAnimationDirection == 3)
                    {
                        enCurrentAction = Action.TurningLeft;
                    }
                    else if (byLookDir == 3 && xOwner.byAnimationDirection == 1)
                    {
                        enCurrentAction = Action.TurningRight;
                    }
                    else
                    {
                        enCurrentAction = Action.TurningLeft;
                    }

                    iCounter = 0;
                    // Only one 90-degree step is taken; a reversal finishes over two turns,
                    // because Chillin re-checks after each 12-tick turn.
                    if (enCurrentAction == Action.TurningRight)
                    {
                        byTurnTargetDirection = (byte)((xOwner.byAnimationDirection + 1) % 4);
                    }
                    else
                    {
                        byTurnTargetDirection = (byte)((xOwner.byAnimationDirection + 3) % 4);
                    }


                    byte byOldDir = xOwner.byAnimationDirection;

                    Turn(byOldDir, this.byTurnTargetDirection);
                    return;
                }

                return;


            }

            #endregion
            else if (enCurrentAction == Action.TurningRight || enCurrentAction == Action.TurningLeft)
            {
                // At tick 11 the turn sprite is destroyed and the layer for the viewer's mode
                // becomes visible again. At tick 12 the skeleton returns to idle.
                if (this.iCounter == 11)
                {
                    if (this.xWeaponTurn != null)
                    {
                        xWeaponTurn.bToBeDestroyed = true;
                        xWeaponTurn = null;
                    }

                    if(CAS.LocalPlayer.xEntity.bInTwilightMode)
                    {
                        xWeapon.fAlpha = 1;
                    }
                    else
                    {
                        xWeaponHandle.fAlpha = 1;
                    }
                }

                if (iCounter == 12)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                }

                return;
            }

            else if (enCurrentAction == Action.NormalAttack)
            {
                // The attack state lasts 60 ticks; the damage itself comes from callback value 0.
                if (iCounter == 60)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                }

                return;
            }

            else if (enCurrentAction == Action.HeadFlyingOff)
            {
                // The head-loss state lasts 90 ticks before idle resumes.
                if (iCounter == 90)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.Spawning)
            {
                // This branch never leaves Spawning itself. At tick 72 it switches back to
                // animation 200; callback value 6 later resets the counter, and callback value 5
                // is one path that returns to Chillin.
                if (iCounter == 72)
                {
                    SwitchAnimationInAll(200);
                }
            }
        }

        /// <summary>
        /// Order matters: weapon layers advance first, then the logic, then head, hat and shadows
        /// are placed from the body's state after this tick's changes.
        /// </summary>
        public override void OnUpdate()
        {
            if (xWeapon != null)
            {
                xWeapon.Update();
                xWeaponHandle.Update();

                // Weapon layers sit one virtual-height step above the body, except when facing up
                // (0), where they sit one step below.
                xWeapon.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + (xOwner.byAnimationDirection != 0 ? 1 : -1);
                xWeaponHandle.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + (xOwner.byAnimationDirection != 0 ? 1 : -1);
            }

            UpdateLogic();

            // switch to head anims
            if (xHead != null && this.dilv2HatOffsets.ContainsKey(xOwner.xRenderComponent.iActiveAnimation))
            {
                // Offset example for a standing frame: (36,21) + (5,2) = (41,23), minus the body
                // animation's position offset, plus the body's current vertical bob. The head sits
                // 1 virtual-height step above the body.
                Vector2 offsetHead = this.dilv2HatOffsets[xOwner.xRenderComponent.iActiveAnimation][xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame];
                xHead.xTransform.v2Pos = xOwner.xTransform.v2Pos;
                xHead.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1;
                xHead.xRenderComponent.v2OffsetRenderPos = -xOwner.xRenderComponent.GetCurrentAnimation().v2PositionOffset;
                xHead.xRenderComponent.v2OffsetRenderPos += offsetHead + new Vector2(5, 2);
                xHead.xRenderComponent.v2OffsetRenderPos.Y += xOwner.xRenderComponent.v2OffsetRenderPos.Y;
                xHead.xRenderComponent.AsAnimated().SwitchAnimation(xOwner.byAnimationDirection);
            }

            // switch to hat anims
            if (xHat != null && this.dilv2HatOffsets.ContainsKey(xOwner.xRenderComponent.iActiveAnimation))
            {
                // Same placement as the head, but 2 steps above the body, so the hat is drawn over
                // the head.
                Vector2 offsetHat = this.dilv2HatOffsets[xOwner.xRenderComponent.iActiveAnimation][xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame];
                xHat.xTransform.v2Pos = xOwner.xTransform.v2Pos;
                xHat.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 2;
                xHat.xRenderComponent.v2OffsetRenderPos = -xOwner.xRenderComponent.GetCurrentAnimation().v2PositionOffset;
                xHat.xRenderComponent.v2OffsetRenderPos += offsetHat + new Vector2(5, 2);
                xHat.xRenderComponent.v2OffsetRenderPos.Y += xOwner.xRenderComponent.v2OffsetRenderPos.Y;
                xHat.xRenderComponent.AsAnimated().SwitchAnimation(xOwner.byAnimationDirection);
            }



            // The body shadow mirrors the body's alpha each frame; during spawning the check at
            // the end may override it to 0.
            xShadow.fAlpha = xOwner.xRenderComponent.fAlpha;


            if (xOwner.xRenderComponent.iActiveAnimation <= 3)
            {
                int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;

                // Frames past the bob table's 17 entries leave all offsets unchanged.
                if (this.liIdleGupp.Count > iFrame)
                {
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = -this.liIdleGupp[iFrame];
                    if (xWeapon != null)
                    {
                        xWeapon.v2OffsetRenderPos.Y = -this.liIdleGupp[iFrame];
                    }

                    if (xWeaponHandle != null)
                    {
                        xWeaponHandle.v2OffsetRenderPos.Y = -this.liIdleGupp[iFrame];
                    }

                    if(xWeaponTurn != null)
                    {
                        xWeaponTurn.xRenderComponent.v2OffsetRenderPos.Y = -this.liIdleGupp[iFrame];
                    }
                }
            }

            else if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 4, 7) || xOwner.xRenderComponent.iActiveAnimation == 10)
            {
                // During attack animations and animation 10, any leftover lift eases back toward 0
                // by 1 pixel every 4 ticks, e.g. from -5 it settles in about 20 ticks. Weapon and
                // handle copy the body's offset.
                if (iCounter % 4 == 0 && xOwner.xRenderComponent.v2OffsetRenderPos.Y < 0)
                {
                    xOwner.xRenderComponent.v2OffsetRenderPos.Y += 1;
                }

                xWeapon.v2OffsetRenderPos.Y = xWeaponHandle.v2OffsetRenderPos.Y = xOwner.xRenderComponent.v2OffsetRenderPos.Y;
            }

            this.xSwordShadow.xTransform.v2Pos = this.xOwner.xTransform.v2Pos + new Vector2(-12, 0);

            // Lift measured in bob units: 0 at rest and 1.25 at the peak of -5. At the peak the
            // sword shadow's width scale is 0.7 - 0.25 = 0.45 and the body shadow's is 1 - 0.375 =
            // 0.625.
            float fAmount = xOwner.xRenderComponent.v2OffsetRenderPos.Y / -4.0f;

            this.xSwordShadow.v2Scale = new Vector2(0.7f - (0.2f * fAmount), 1.0f);
            this.xShadow.v2Scale = new Vector2(1f - (0.3f * fAmount), 1.0f);

            // Both shadows stay invisible during spawning except while animation 201 plays.
            if (enCurrentAction == Action.Spawning)
            {
                if (xOwner.xRenderComponent.iActiveAnimation != 201)
                {
                    xShadow.fAlpha = 0;
                    xSwordShadow.fAlpha = 0;
                }
            }
        }
    }
}
