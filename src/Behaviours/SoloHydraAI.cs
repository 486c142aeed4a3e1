/*
 * Drives a boss enemy built from a head (the owner enemy) and a column of neck segments that rise
 * from a fixed root point. OnUpdate runs every tick as a state machine over Action, using iCounter
 * to count ticks in the current phase. From Chillin the server picks a headbutt or a
 * season-specific breath attack, and each one runs through prepare, attack and stun phases back to
 * Chillin. The server makes these decisions and sends action changes and the locked-on target to
 * clients, which run the same OnUpdate through OnClientUpdate. InitBallzAndStuff must run after
 * lxBalls is filled and before any update, because OnUpdate reads lxBalls[0]. When the current
 * playfield season matches the hydra's own season, the head uses the animation IDs shifted by 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Behaviours
{
    public class SoloHydraAI : EnemyBehaviour
    {
        /// <summary>
        /// One neck segment: an animated render component loaded with twelve animations keyed 0 to
        /// 11 from the season's sprite folder. Keys 0 to 3 are turn frames; 2 and 3 hand off to 0
        /// and 1 when they end. Keys 4 to 7 are bend animations played in reverse. Keys 8 to 11 are
        /// bend frames starting at a later source column. The odd-side variants (1, 3, 6, 7, 10,
        /// 11) are mirrored horizontally. OnUpdate picks 2/3 while turning, 4 to 7 when a headbutt
        /// starts and 8 to 11 for the idle pose afterwards.
        /// </summary>
        public class HydraBall
        {
            public AnimatedRenderComponent xRC;
            public HydraBall(string sSeason)
            {
                // The shell entity only gives the component a transform for now; InitBallzAndStuff
                // replaces xTransform with a real position at the neck root.
                xRC = new AnimatedRenderComponent(new EntityShell(Vector2.Zero));
                xRC.v2ReflectionOffset = new Vector2(0, 15);

                // sSeason picks the subfolder under the hydra's sprite path, so each season
                // variant loads its own body textures for the same animation layout.
                String sSpriteBasePath = "Sprites/Monster/Bosses/Season Hydra/" + sSeason + "/";

                xRC.dixAnimations.Add(0, new Animation(0, 1, CAS.RegionContent.Load<Texture2D>(sSpriteBasePath+"Body/Turn/Right"), new Vector2(13, 13), 4, 1, 27, 27, 27 * 3, 0 * 14, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                xRC.dixAnimations.Add(1, new Animation(1, 3, CAS.RegionContent.Load<Texture2D>(sSpriteBasePath+"Body/Turn/Right"), new Vector2(13, 13), 4, 1, 27, 27, 27 * 3, 0 * 14, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                xRC.dixAnimations[1].enSpriteEffect = SpriteEffects.FlipHorizontally;
                // When this turn animation finishes, its instruction switches the segment to
                // animation 0, so a turn settles into the matching still pose.
                xRC.dixAnimations.Add(2, new Animation(2, 1, CAS.RegionContent.Load<Texture2D>(sSpriteBasePath+"Body/Turn/Right"), new Vector2(13, 13), 4, 3, 27, 27, 0 * 27, 0 * 14, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 0))));
                xRC.dixAnimations.Add(3, new Animation(3, 3, CAS.RegionContent.Load<Texture2D>(sSpriteBasePath+"Body/Turn/Right"), new Vector2(13, 13), 4, 3, 27, 27, 0 * 27, 0 * 14, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))));
                xRC.dixAnimations[3].enSpriteEffect = SpriteEffects.FlipHorizontally;
                
                xRC.dixAnimations.Add(4, new Animation(4, 1, CAS.RegionContent.Load<Texture2D>(sSpriteBasePath+"Body/Bend/Right"), new Vector2(15, 14), 4, 6, 30, 29, 30 * 0, 0 * 14, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                // Reverse playback makes the bend run from its last frame back to its first.
                xRC.dixAnimations[4].bReversePlayback = true;

                xRC.dixAnimations.Add(5, new Animation(5, 2, CAS.RegionContent.Load<Texture2D>(sSpriteBasePath+"Body/Bend/Down"), new Vector2(15, 14), 4, 6, 30, 29, 30 * 0, 0 * 14, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                xRC.dixAnimations[5].bReversePlayback = true;

                xRC.dixAnimations.Add(6, new Animation(6, 2, CAS.RegionContent.Load<Texture2D>(sSpriteBasePath+"Body/Bend/Down"), new Vector2(15, 14), 4, 6, 30, 29, 30 * 0, 0 * 14, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                xRC.dixAnimations[6].bReversePlayback = true;
                xRC.dixAnimations[6].enSpriteEffect = SpriteEffects.FlipHorizontally;

                xRC.dixAnimations.Add(7, new Animation(7, 3, CAS.RegionContent.Load<Texture2D>(sSpriteBasePath+"Body/Bend/Right"), new Vector2(15, 14), 4, 6, 30, 29, 30 * 0, 0 * 14, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                xRC.dixAnimations[7].bReversePlayback = true;
                xRC.dixAnimations[7].enSpriteEffect = SpriteEffects.FlipHorizontally;

                
                xRC.dixAnimations.Add(8, new Animation(8, 1, CAS.RegionContent.Load<Texture2D>(sSpriteBasePath+"Body/Bend/Right"), new Vector2(15, 14), 4, 3, 30, 29, 30 * 3, 0 * 14, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                xRC.dixAnimations.Add(9, new Animation(9, 2, CAS.RegionContent.Load<Texture2D>(sSpriteBasePath+"Body/Bend/Down"), new Vector2(15, 14), 4, 3, 30, 29, 30 * 3, 0 * 14, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                xRC.dixAnimations.Add(10, new Animation(10, 2, CAS.RegionContent.Load<Texture2D>(sSpriteBasePath+"Body/Bend/Down"), new Vector2(15, 14), 4, 3, 30, 29, 30 * 3, 0 * 14, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                xRC.dixAnimations[10].enSpriteEffect = SpriteEffects.FlipHorizontally;
                xRC.dixAnimations.Add(11, new Animation(11, 3, CAS.RegionContent.Load<Texture2D>(sSpriteBasePath+"Body/Bend/Right"), new Vector2(15, 14), 4, 3, 30, 29, 30 * 3, 0 * 14, 14, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true));
                xRC.dixAnimations[11].enSpriteEffect = SpriteEffects.FlipHorizontally;

                // Segments start in the still, right-facing turn pose until the turning or attack
                // logic in OnUpdate changes them.
                xRC.SwitchAnimation(0);
            }

            /// <summary>
            /// Only advances the segment's animation; SoloHydraAI.OnUpdate sets its position, depth
            /// and sway offsets every tick.
            /// </summary>
            public void Update()
            {
                xRC.Update();
            }
        }

        /// <summary>
        /// Ticks since the current action or sub-action began. Most transitions set it back to 0,
        /// and Underwater can make it negative so that the spawn sequence waits.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// Ticks since creation; nothing here resets it. It sets the sway phase, the timing of the
        /// water rings and the cadence of the Chillin decisions.
        /// </summary>
        private int iExistCounter = 0;
        /// <summary>
        /// The numeric values go over the network as Int32 (SendAction and the sync message), so
        /// server and client must agree on them.
        /// </summary>
        public enum Action
        {
            Chillin = 0, Walkin = 1, PrepareForAttack = 2, NormalAttack = 3, AttackToStun = 4, Stunned = 5, StunToNormal = 6, TakingDamage = 7, BreathAttack_Prepare = 8, BreathAttack_During = 9, BreathAttack_Recover = 10, SpawnStart = 11
        };
        public Action enCurrentAction = Action.Chillin;
        /// <summary>
        /// Names the sub-phase inside an action: "Breath", "Recover", "AlmostGo", "Going" or
        /// "Done". ChangeAction clears it, so callers that need a sub-action set it afterwards.
        /// </summary>
        public string sSubAction = "";
        /// <summary>
        /// Neck segments, with index 0 at the root and the last one just below the head. OnUpdate
        /// reads lxBalls[0] and lxBalls[Count-1], so the list must not be empty once updates run.
        /// </summary>
        public List<HydraBall> lxBalls = new List<HydraBall>();

        /// <summary>
        /// Kill stores the death fling vector here, and OnHitByAttack zeroes it only while the
        /// hydra is not dying.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;

        private int iNextHardUpdate = 0;
        /// <summary>
        /// The constructor raises this to 1000 in RogueLike mode; target pickup in OnUpdate uses
        /// its own 500-pixel radius.
        /// </summary>
        public float fAggroDistance = 200;

        /// <summary>
        /// Forces every decision to a breath; bOnlyHeadButts is checked later in the same decision,
        /// so it wins if both are set.
        /// </summary>
        public bool bAlwaysBreath = false;
        public bool bOnlyHeadButts = false;

        /// <summary>
        /// Turn state: 0 means no turn in progress, -1 means turning to face left and 1 means
        /// turning to face right. iTurnCounter counts ticks since the turn began.
        /// </summary>
        public int iTurning = 0;
        public int iTurnCounter = 0;
        /// <summary>
        /// 1 means facing right and -1 means facing left; most animation pairs pick the first ID
        /// when this is 1.
        /// </summary>
        public int iDirection = 1;
        /// <summary>
        /// Ticks since the last season evolve; the Chillin decision compares it with a limit to
        /// hold off breath attacks right after a season change.
        /// </summary>
        public int iTimeInSeason = 0;

        /// <summary>
        /// While above zero every decision becomes a headbutt; OnUpdate lowers it by one each tick.
        /// </summary>
        public int iCannotBreathFor = 0;

        /// <summary>
        /// When false, the player's side no longer starts a new turn; attacks clear it so the head
        /// keeps its facing while it lunges or breathes.
        /// </summary>
        public bool bTurningAllowed = true;

        /// <summary>
        /// Both hold iExistCounter snapshots: the time of the last Chillin decision and of the last
        /// breath. They give the 300-tick forced action and the breath bonus.
        /// </summary>
        public int iLastActionAt = 0;
        public int iLastBreathAt = 0;
        /// <summary>
        /// Breaths since the last evolve. Its parity also picks which ice-breath waypoint list the
        /// winter beam follows, so the server and the client each increment it the same way.
        /// </summary>
        public int iBreathsDone = 0;
        /// <summary>
        /// While above zero it drives the season-change flash in OnUpdate. It goes up by one each
        /// tick, is read in stages of four ticks, and goes back to 0 when it reaches 6.
        /// </summary>
        public int iEvolveCounter = 0;


        /// <summary>
        /// The direction of the current lunge or breath, set when the prepare phase ends.
        /// HeadbuttCollide rescales it, and the stun phase uses its negation to slide the head
        /// back.
        /// </summary>
        public Vector2 v2AttackDirection;
        public Vector2 v2AttackSourcePosition;
        /// <summary>
        /// Set by Kill. It makes a second Kill do nothing, and it switches OnUpdate to the death
        /// sequence only.
        /// </summary>
        private bool bGonnaDie = false;
        /// <summary>
        /// The winter beam and its floor effect. They are created on the first Breath tick and let
        /// go (faded or marked for destruction, then nulled) when the breath ends or AbortBreath
        /// runs.
        /// </summary>
        public Effect_Beam xBeamEffect = null;
        public SortedAnimated xBeamGroundEffect = null;

        private int iCurrentSpeed;

        public bool bAloneInRoom = false;

        public int iCannotBreathiness = 0;
        public int iNeckPostHeadbuttWobbleCycle = 0;

        public List<Vector2> lv2IceBreathTargetsFirstGo = new List<Vector2>();
        public List<Vector2> lv2IceBreathTargetsSecondGo = new List<Vector2>();
        public Vector2 v2IceBreathDirection = Vector2.Zero;
        public Vector2 v2IceBreathTarget = Vector2.Zero;
        public int iIceBreathPart = 0;

        /// <summary>
        /// v2RootPosition is where the neck meets the ground. v2HeadRoot is the head's resting
        /// point, 14 pixels per segment above the root; the head returns there after each attack.
        /// </summary>
        public Vector2 v2RootPosition = Vector2.Zero;
        public Vector2 v2HeadRoot = Vector2.Zero;

        /// <summary>
        /// A flat collider of radius 17. It becomes a static obstacle where the head lies on the
        /// ground during the stun, and is removed at the end of the stun or on death.
        /// </summary>
        public SphereCollider colHeadOnGround = new SphereCollider(17, Vector2.Zero);

        /// <summary>
        /// Scales the ±6 pixel sideways sway of the head and segments. Prepare phases lower it to
        /// 0, and recovery phases raise it back over 30 ticks.
        /// </summary>
        public float fWiggleGrade = 1;

        /// <summary>
        /// True from the start of headbutt preparation until partway through the stun; see the
        /// AttackToStun branch for when it clears.
        /// </summary>
        public bool bInHeadbutt = false;

        /// <summary>
        /// When false, the first OnUpdate sends a type-2 message and sets it back to true; with the
        /// default of true, no request is sent.
        /// </summary>
        public bool bInitRequestSent = true;

        /// <summary>
        /// The headbutt hitbox. The server creates it when the lunge starts, and it is unregistered
        /// and set to null on impact; OnDeathOverride and Kill also unregister it.
        /// </summary>
        private AttackPhase xHeadbuttAP;

        #region Constructors

        /// <summary>
        /// The hydra starts inactive, untargetable and without combat colliders; only the
        /// NormalAttack branch turns combat collision and targeting on, and StunToNormal turns them
        /// off again.
        /// </summary>
        public SoloHydraAI(Enemy xEnemy) : base()
        {
            base.bActive = false;
            this.xOwner = xEnemy;
            
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000;
            }

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xBaseStats.bUntargetable = true;
            // Lets stasis effects still apply while bUntargetable hides the hydra from normal
            // targeting.
            xOwner.xBaseStats.bCanStasisDespiteUntargetable = true;
            colHeadOnGround.bIsFlatCollider = true;
        }
        #endregion


        /// <summary>
        /// Stacks the segments 14 pixels apart going up from the root, registers their render
        /// components for sorted drawing and puts the head one step above the top segment. For
        /// example, with 5 segments and root (100, 200) the segments sit at Y 200, 186, 172, 158
        /// and 144, and the head rests at Y 130.
        /// </summary>
        public void InitBallzAndStuff(Vector2 v2RootPosition)
        {
            this.v2RootPosition = v2RootPosition;

            for(int i = 0; i < lxBalls.Count; i++)
            {
                lxBalls[i].xRC.xTransform = new TransformComponent( v2RootPosition + new Vector2(0, -14) * i);
                Program.game.xRenderMaster.RegisterSortedRenderComponent(lxBalls[i].xRC);
            }

            // v2HeadRoot is kept as the head's home point; the prepare, breath and recovery phases
            // all measure from it.
            v2HeadRoot = lxBalls.Count * new Vector2(0, -14) + v2RootPosition;
            xOwner.xTransform.v2Pos = v2HeadRoot;

            // If the current playfield season matches this hydra's type, the head starts on
            // animation 100. This is the same +100 split used for the matched and unmatched
            // variants elsewhere.
            if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Winter && RenderMaster.enCurrentPass == RenderMaster.PlayfieldRenderPass.Season_Winter ||
                xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn && RenderMaster.enCurrentPass == RenderMaster.PlayfieldRenderPass.Season_Fall ||
                xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Summer && RenderMaster.enCurrentPass == RenderMaster.PlayfieldRenderPass.Season_Summer)
            {
                xOwner.xRenderComponent.SwitchAnimation(100);
            }
        }

        /// <summary>
        /// Builds a new list of the segment render components on each call.
        /// </summary>
        public override List<RenderComponent> GetAttachedRendercomponents()
        {
            List<RenderComponent> lRC = new List<RenderComponent>();
            for (int i = 0; i < lxBalls.Count; i++)
            {
                lRC.Add(lxBalls[i].xRC);
            }
            return lRC;
        }

        /// <summary>
        /// Only the server or a single-player game works out the death fling: a unit vector from
        /// the killer to the hydra, scaled by the killing attack's damage modifier capped at 1.5. A
        /// modifier of 2.0 gives a vector of length 1.5. It then runs Kill locally and sends
        /// instruction 0 so clients run Kill with the same vector.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (xHeadbuttAP != null)
                {
                    xHeadbuttAP.UnregisterCurrent();
                }
                Vector2 v2FlyDir = Vector2.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fKillingDamage = xKillingAP.xStats.fDamageModifier;
                if (fKillingDamage > 1.5f)
                {
                    fKillingDamage = 1.5f;
                }
                v2FlyDir *= fKillingDamage;
                this.Kill(v2FlyDir);
                this.SendClientInstruction(0, v2FlyDir.X, v2FlyDir.Y);
            }
        }

        /// <summary>
        /// Starts the death sequence that OnUpdate plays while bGonnaDie is set. The early return
        /// makes a repeat call do nothing, so the server's instruction and local death handling
        /// cannot start it twice.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie)
            {
                return;
            }
            // The head may die while lying on the ground in the stun, so its static collider is
            // removed here as well.
            Program.game.xCollisionMaster.UnregisterStaticCollider(colHeadOnGround);

            // The death sequence in OnUpdate times its pull, explosion and segment removal from
            // iCounter, so it must start at 0.
            iCounter = 0;
            bInHeadbutt = false;
            Program.game.xSoundSystem.PlayCue("Hydra_Death", xOwner.xTransform);
            StopBreathSound();
            iNextHardUpdate = 20000;
            // Animation 27 is used for animation direction 1 and 28 otherwise; IgnoreIfPlaying
            // keeps a death animation that is already running from restarting.
            if (xOwner.byAnimationDirection == 1)
            {
                xOwner.xRenderComponent.SwitchAnimation(27, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation(28, Animation.CancelOptions.IgnoreIfPlaying);
            }
            if (xHeadbuttAP != null)
            {
                xHeadbuttAP.UnregisterCurrent();
            }
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            // The ghost movement colliders let the dying head pass through things while OnUpdate
            // pulls it back toward the root.
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            v2RandMoveDir = v2FlyDir;
            xOwner.xAttackPhase.CancelPhase();

            // Turning off animation and position sync keeps server updates from overwriting the
            // local death motion on clients.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;        
        }


        /// <summary>
        /// Setting an action always clears sSubAction, so any sub-action for the new action must be
        /// assigned after this call.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            this.enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Message type 1 layout: byte 1, the action as Int32, the sub-action string and the
        /// counter-reset flag. OnAdvancedNetworkMessage reads them back in the same order. Only the
        /// server sends it.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xOut = CreateMessage(false);
                xOut.Write((byte)1);
                xOut.Write((Int32)this.enCurrentAction);
                xOut.Write(sSubAction);
                xOut.Write(bResetCounter);
                SendMessage(xOut);
            }
        }

        /// <summary>
        /// Clients run the full OnUpdate; the decision and damage-spawning steps inside it check
        /// the network role themselves.
        /// </summary>
        public override void OnClientUpdate()
        {
            this.OnUpdate();
        }

        public override void PlayerRemovedFromPlay(WorldActor xActor)
        {
        }
        /// <summary>
        /// On an unshielded hit it spawns an impact effect that follows the victim's transform, 10
        /// pixels up and drawn at the head's height. On a shielded hit with a perfect-guard bonus,
        /// the headbutt stops at once and clients get instruction 1 with the head position so they
        /// stop it at the same place.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
            else
            {
                if (xBaseStats.iPerfectGuardBonus > 0)
                {
                    SendClientInstruction(1, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
                    HeadbuttCollide();
                }
            }
        }

        /// <summary>
        /// Instruction 0 runs Kill with the fling vector, 1 snaps to the server's head position and
        /// then runs the impact, and 2 spawns one summer flame visual toward the given point.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.Kill(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 1)
            {
                this.xOwner.xTransform.v2Pos = this.xOwner.xTransform.v2ServerPos = new Vector2(afParams[0], afParams[1]);
                this.HeadbuttCollide();
            }
            else if (byInstructionID == 2)
            {
                this.SpawnFlameBreathEffect(new Vector2(afParams[0], afParams[1]));
            }
        }

        /// <summary>
        /// Base max HP becomes the current max HP times 0.2 + 0.8 per player, truncated to an
        /// integer. One player keeps it at 1.0×, and three players give 2.6×, so 1000 becomes 2600.
        /// HP is then refilled from iMaxHP.
        /// </summary>
        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iMaxHP * (0.2f + 0.8f*iNumberOfPlayers));
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // Message types: 0 exchanges the locked-on target, 1 carries an action change from the
            // server and 2 is a full state sync, or a request for one when the server receives it.
            Byte bType = msg.ReadByte();

            if (bType == 0)
            {
                // Receives a player that all clients should attack
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    // A client takes the server's target; if there is none it falls back to
                    // Chillin with a fresh counter, so it does not run attack phases against a
                    // null target.
                    xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                    if (xPlayerLockedOnto == null)
                    {
                        ChangeAction(Action.Chillin);
                        iCounter = 0;
                    }
                }
                else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    // A type 0 message reaching the server is a target request, so it broadcasts
                    // its current target.
                    SendTarget();
                }
            }
            else if (bType == 1)    // general info for attack info and animations in client
            {
                // Reads the fields in the order SendAction writes them; ChangeAction clears
                // sSubAction, so the sub-action is read after it.
                Action enNow = (Action)msg.ReadInt32();
                ChangeAction(enNow);
                this.sSubAction = msg.ReadString();
                bool bResetCounter = msg.ReadBoolean();
                if (bResetCounter)
                {
                    iCounter = 0;
                }

                // A client with no target yet uses its own local player so the attack phases have
                // something to aim at, and sends a type 0 request so the server replies with the
                // real target.
                if (xPlayerLockedOnto == null)
                {
                    xPlayerLockedOnto = CAS.LocalPlayer.xEntity;

                    OutMessage xOut = this.CreateMessage(false);
                    xOut.Write((Byte)0);
                    this.SendMessage(xOut);
                }

                // Only the action value arrives, so the client repeats the server's breath setup
                // here: the winter waypoint choice and the start animation for each season.
                if (enNow == Action.BreathAttack_Prepare)
                {
                    if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Winter)
                    {
                        // The server increments iBreathsDone before it picks a list, so doing the
                        // same here keeps the parity the same. The first breath gives 1, which is
                        // odd, and picks the first list.
                        this.iBreathsDone++;
                        xOwner.xRenderComponent.SwitchAnimation(12);
                        List<Vector2> lxTargets = lv2IceBreathTargetsFirstGo;
                        if (this.iBreathsDone % 2 == 1)
                        {
                            lxTargets = lv2IceBreathTargetsFirstGo;
                        }
                        else
                        {
                            lxTargets = lv2IceBreathTargetsSecondGo;
                        }

                        this.v2IceBreathTarget = lxTargets[0];
                        this.iIceBreathPart = 1;
                        this.v2IceBreathDirection = Utility.Normalize(lxTargets[1] - lxTargets[0]);
                    }
                    else if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Summer)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 12: 13));
                    }
                    else if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 25 : 26));
                        this.bTurningAllowed = false;
                    }
                }
            }
            else if(bType == 2) // receiving a networking synch
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    // Fields are read in the order the server block below writes them: position,
                    // action, counter, sub-action, breath count, HP values, target and active
                    // flag.
                    this.xOwner.xTransform.v2Pos = this.xOwner.xTransform.v2ServerPos = new Vector2(msg.ReadSingle(), msg.ReadSingle());
                    this.enCurrentAction = (Action)msg.ReadInt32();
                    this.iCounter = msg.ReadInt32();
                    this.sSubAction = msg.ReadString();
                    this.iBreathsDone = msg.ReadInt32();
                    this.xOwner.xBaseStats.iBaseMaxHP = msg.ReadInt32();
                    this.xOwner.xBaseStats.iHP = msg.ReadInt32();
                    this.xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                    this.bActive = msg.ReadBoolean();
                    // A client that syncs in after the spawn sequence would still have hidden
                    // sprites, so an active, living hydra is made fully visible here.
                    if (this.bActive && this.xOwner.xBaseStats.iHP > 0)
                    {
                        this.xOwner.xRenderComponent.fAlpha = 1.0f;
                        for (int i = 0; i < this.lxBalls.Count;i++)
                        {
                            this.lxBalls[i].xRC.fAlpha = 1.0f;
                        }

                    }
                    
                }
                else
                {
                    // The server answers a sync request by writing its full state in the order the
                    // client branch above reads it. A null sub-action is written as an empty
                    // string.
                    OutMessage xOut = CreateMessage(false);
                    xOut.Write((Byte)2);
                    xOut.Write(xOwner.xTransform.v2Pos.X);
                    xOut.Write(xOwner.xTransform.v2Pos.Y);
                    xOut.Write((Int32)this.enCurrentAction);
                    xOut.Write(iCounter);
                    xOut.Write(this.sSubAction ?? "");
                    xOut.Write(this.iBreathsDone);
                    xOut.Write(this.xOwner.xBaseStats.iBaseMaxHP);
                    xOut.Write(this.xOwner.xBaseStats.iHP);

                    Program.game._EntityMaster_WriteActor(xOut, this.xPlayerLockedOnto);
                    xOut.Write(this.bActive);

                    SendMessage(xOut);
                }
                
            }
        }

        #region Event Subscriptions

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // A hit normally cancels the stored move vector, but once Kill has stored the death
            // fling it is kept.
            if (!bGonnaDie)
            {
                v2RandMoveDir = Vector2.Zero;
            }

            base.OnHitByAttack(xAtColData,xAtPhase);
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // An animation instruction whose first alterable value is 0 ends the breath cue
            // started by PlayBreathSound.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                StopBreathSound();
            }
        }


        #endregion

        /// <summary>
        /// Spawns an effect that flies from the hydra toward v2Target
        /// </summary>
        /// <param name="v2Target">Where the flame-like effect should be flying</param>
        public void SpawnFlameBreathEffect(Vector2 v2Target)
        {
            // Visual-only jitter comes from the visual random source, so these effects do not
            // change the logic random sequence that decides attacks.
            float fRandA = (float)CAS.RandomInVisual.NextDouble();
            float fRandB = (float)CAS.RandomInVisual.NextDouble();

            // Flames come from 8 pixels below the head position, and 5 pixels further right when
            // the current animation's direction is 1, to meet the mouth.
            Vector2 v2Source = xOwner.xTransform.v2Pos + new Vector2(0, 8);

            if (xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 1)
            {
                v2Source.X += 5;
            }

            // Each call scatters the aim by up to 10 pixels in a random direction, so repeated
            // bolts spread over an area.
            v2Target += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10 * (float)CAS.RandomInVisual.NextDouble();

            Vector2 v2Diff = Utility.Normalize(v2Target - v2Source);
            // The first bolt carries an impact effect at its target; the two bolts from the loop
            // below have none and only add to the stream.
            _Effect_TargetedAnimated xEffect = Program.game._EffectMaster_AddEffect( new _Effect_TargetedAnimated(
                    v2Source,
                    v2Target,
                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_SummerFlameBreath,
                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_SummerFlameBreath_Impact01,
                    5.0f
                ));

            xEffect.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight + 8;

            // Each extra bolt moves its source by up to 8 pixels and its target by up to 10 from
            // the previous one, so the three bolts fan out.
            for (int i = 0; i < 2; i++)
            {
                v2Source += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 8 * (float)CAS.RandomInVisual.NextDouble();
                v2Target += Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 10 * (float)CAS.RandomInVisual.NextDouble();

                v2Diff = Utility.Normalize(v2Target - v2Source);
                xEffect = Program.game._EffectMaster_AddEffect(new _Effect_TargetedAnimated(
                    v2Source,
                    v2Target,
                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_SummerFlameBreath,
                    SortedAnimated.SortedAnimatedEffects.None,
                    5.0f
                ));

                xEffect.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight + 8;

            }
            
            // On even iCounter ticks a grey smoke puff drifts along the last bolt's direction at 2
            // pixels per tick, drawn 60 units above the head.
            if (iCounter % 2 == 0)
            {
                _Effect_MovingAnimated xParticle = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                    v2Source,
                    SortedAnimated.SortedAnimatedEffects.Particle_SoftSmokeWhite,
                    v2Diff * 2,
                    30,
                    5,
                    new Vector2(0.98f, 1.0f),
                    RenderMaster.SubRenderLayer.Unregistered
                ));

                xParticle.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight + 60;
                xParticle.xRenderComponent.fAlpha = 0.7f;
                xParticle.xRenderComponent.cColor = Color.DarkSlateGray;
            }
        }

        /// <summary>
        /// Sends one flame sprite out from the mouth along v2Direction, turned by -π/50 + 0.03π ×
        /// fSpeedMod radians, where fSpeedMod is in [0.5, 1.4). At 0.5 the turn is about -0.016 rad
        /// and at 1.4 about +0.069 rad. It moves at 3 × fSpeedMod pixels per tick with a 0.99
        /// factor and lives for 60 ticks.
        /// </summary>
        public void CreateSubEffect(Vector2 v2Direction)
        {
            float fRandA = (float)CAS.RandomInVisual.NextDouble();
            float fSpeedMod = (float)CAS.RandomInVisual.NextDouble() * 0.9f + 0.5f;
            Vector2 v2Source = xOwner.xTransform.v2Pos + new Vector2(0, 8);

            Vector2 v2DirectionToTurnTo = v2Direction;
            v2DirectionToTurnTo = Utility.RotateDirectionVector(v2DirectionToTurnTo, -MathHelper.Pi / 50f + MathHelper.Pi * 0.03f * fSpeedMod);

            _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                    v2Source,
                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_SummerFlameBreath,
                    v2DirectionToTurnTo * fSpeedMod * 3,
                    60,
                    0,
                    0.99f,
                    RenderMaster.SubRenderLayer.Unregistered
                ));

            xEffect.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight + 8;

        }

        /// <summary>
        /// Only acts during one of the three breath actions. It sends the head back to its root
        /// through StunToNormal; an empty sub-action there means "move back", not "Recover". Summer
        /// and winter also switch to animation 20 or 21, and winter removes its beam and floor
        /// effect.
        /// </summary>
        public void AbortBreath()
        {
            if (enCurrentAction == Action.BreathAttack_Prepare || 
                enCurrentAction == Action.BreathAttack_During || 
                enCurrentAction == Action.BreathAttack_Recover)
            {
                if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Summer)
                {
                    ChangeAction(Action.StunToNormal);
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 20 : 21));
                }
                else if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Winter)
                {
                    ChangeAction(Action.StunToNormal);
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 20 : 21));
                    if (xBeamEffect != null)
                    {
                        xBeamEffect.Fade();
                        xBeamEffect = null;
                    }
                    if (xBeamGroundEffect != null)
                    {
                        xBeamGroundEffect.bToBeDestroyed = true;
                        xBeamGroundEffect = null;
                    }
                }
                else if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn)
                {
                    ChangeAction(Action.StunToNormal);
                    iCounter = 0;
                }
            }
        }
        /// <summary>
        /// Ends a lunge and starts the stun. Three callers reach it: a wall hit in NormalAttack, a
        /// perfect guard in OnAttackHit, and server instruction 1 on clients. It also works out how
        /// far the head slides back and spawns a burst of debris.
        /// </summary>
        public void HeadbuttCollide()
        {
            Boolean bRegularActive = xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Winter && RenderMaster.enCurrentPass == RenderMaster.PlayfieldRenderPass.Season_Winter ||
                xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn && RenderMaster.enCurrentPass == RenderMaster.PlayfieldRenderPass.Season_Fall ||
                xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Summer && RenderMaster.enCurrentPass == RenderMaster.PlayfieldRenderPass.Season_Summer;

            // In the dark-world pass the season-matched variant is never used, even for a matching
            // hydra.
            if (RenderMaster.enCurrentPass == RenderMaster.PlayfieldRenderPass.Season_Darkworld)
            {
                bRegularActive = false;
            }

            // Unregistering the hitbox here stops the headbutt from dealing more damage once it
            // has hit something.
            if (xHeadbuttAP != null)
            {
                xHeadbuttAP.UnregisterCurrent();
                xHeadbuttAP = null;
            }
            Program.game.xSoundSystem.PlayCue("Hydra_AttackImpact", xOwner.xTransform);
            iNeckPostHeadbuttWobbleCycle = 1;
            Program.game.xCamera.SetShake(30);
            iCounter = 0;
            ChangeAction(Action.AttackToStun);
            UInt16 uiAnimation = (UInt16)(iDirection == 1 ? 10 : 11);

            if (bRegularActive)
            {
                uiAnimation += 100;
            }

            xOwner.xRenderComponent.SwitchAnimation(uiAnimation);

            // By default the slide ends 60 pixels back along the lunge. AttackToStun moves the
            // head by 5 × (1 - k/30) × v2AttackDirection over ticks 1 to 29, about 72 pixels for a
            // unit direction. Rescaling v2AttackDirection below therefore sets the slide distance.
            Vector2 v2ReceivingEnd = xOwner.xTransform.v2Pos - v2AttackDirection * 60;

            // Near the root, the end point is fixed 50 pixels from the root along the lunge. The
            // direction becomes head-minus-end scaled by distance/60, so the head still slides
            // toward that point but shorter.
            if (Vector2.Distance(xOwner.xTransform.v2Pos, v2RootPosition) <= 70)
            {
                v2ReceivingEnd = v2AttackDirection * 50 + v2RootPosition;
                v2AttackDirection = Utility.Normalize(xOwner.xTransform.v2Pos - v2ReceivingEnd);

                float fDistToReceivingEnd = Vector2.Distance(v2ReceivingEnd, xOwner.xTransform.v2Pos);
                fDistToReceivingEnd /= 60;
                v2AttackDirection *= fDistToReceivingEnd;
            }


            if (v2ReceivingEnd.Y < v2RootPosition.Y + 10)
            {
                v2ReceivingEnd.Y = v2RootPosition.Y + 10;
                float fFactor = MathHelper.Distance(v2ReceivingEnd.Y, xOwner.xTransform.v2Pos.Y);
                fFactor /= 60;
                v2AttackDirection.Y *= fFactor;

                if (xOwner.xTransform.v2Pos.Y < v2RootPosition.Y)
                {
                    v2AttackDirection.Y *= -1;
                }
            }


            // Spawns 40 debris pieces. Odd indexes spread around in π/4 steps with up to π/4 of
            // random offset. Even indexes land within ±π/2 of the angle that
            // Utility.Vector2ToRadiansReverse gives for -v2AttackDirection. Winter throws
            // snowflakes, autumn picks one of three leaf colours per piece and other seasons use
            // tumbling leaves.
            Random r = Program.GetTheGame().randomInVisual;
            SortedAnimated.SortedAnimatedEffects enEffectToSpawn = SortedAnimated.SortedAnimatedEffects.Leaf_Tumbling_AboveSorted;
            if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Winter)
            {
                enEffectToSpawn = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_SnowFlakeA;
            }
            // Bigger Chucks
            for (int i = 0; i < 40; i++)
            {
                float fAngle = 0.25f * MathHelper.Pi * i + (float)r.NextDouble() * 0.25f * MathHelper.Pi;
                if (i % 2 == 0)
                {
                    fAngle = Utility.Vector2ToRadiansReverse(-v2AttackDirection);
                    fAngle += -MathHelper.PiOver2 + (float)r.NextDouble() * MathHelper.Pi;
                }

                if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn)
                {
                    int iLeaf = CAS.RandomInVisual.Next(3);
                    if (iLeaf == 0)
                    {
                        enEffectToSpawn =
                            SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafOrange;
                    }
                    else if (iLeaf == 1)
                    {
                        enEffectToSpawn =
                            SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafRed;
                    }
                    else
                    {
                        enEffectToSpawn =
                            SortedAnimated.SortedAnimatedEffects._GUIEffects_SeasonChange_AutumnLeafYellow;
                    }
                }

                Vector2 v2ChuckDir = Utility.RadiansToVector2(fAngle);
                float fRandomSpeed = ((float)r.NextDouble());
                // Each piece moves at 1.5 to 3.5 pixels per tick with a 0.975 factor, lives 40 to
                // 44 ticks and spins slightly one way or the other.
                _Effect_MovingAnimated xChuckEffect = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                    xOwner.xTransform.v2Pos,
                    enEffectToSpawn,
                    v2ChuckDir * (1.5f + ((float)Program.GetTheGame().randomInVisual.NextDouble()) * 2 ),
                    40 + (int)(5 * fRandomSpeed),
                    25,
                    0.975f,
                    RenderMaster.SubRenderLayer.Unregistered
                ));
                ((AnimatedRenderComponent)xChuckEffect.xRenderComponent).fAnimationTimeWarp = 1.3f;

                xChuckEffect.fRotationMod = (float)r.NextDouble() * 0.5f - 0.25f;
            }
        }

        /// <summary>
        /// Server-only broadcast of the locked-on target as a type 0 message; clients read it in
        /// OnAdvancedNetworkMessage.
        /// </summary>
        public void SendTarget()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xOut = CreateMessage(false);
                xOut.Write((byte)0);
                Program.game._EntityMaster_WriteActor(xOut, this.xPlayerLockedOnto);
                SendMessage(xOut);
            }
        }

        private SoundSystem.CueWrapper xBreathCue = null;
        /// <summary>
        /// Stopping the cue does not clear the reference, so calling this twice asks the same cue
        /// to stop again.
        /// </summary>
        public void StopBreathSound()
        {
            if (xBreathCue != null)
            {
                xBreathCue.Stop();
            }
        }
        /// <summary>
        /// Any running breath cue is stopped first so cues do not stack. Only summer and winter
        /// have a breath cue; autumn plays none.
        /// </summary>
        public void PlayBreathSound()
        {
            StopBreathSound();

            if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Summer)
            {
                xBreathCue = Program.game.xSoundSystem.PlayCue( "Hydra_FireBreath_Breathe" , xOwner.xTransform);
            }
            else if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Winter)
            {
                xBreathCue = Program.game.xSoundSystem.PlayCue("Hydra_IceBreath_Breathe", xOwner.xTransform);
            }
        }


        public override void OnUpdate()
        {
            // Sends a type-2 message, which the server answers with a full state sync.
            if (!bInitRequestSent)
            {
                OutMessage xOut = this.CreateMessage(false);
                xOut.Write((Byte)2);
                this.SendMessage(xOut);
                bInitRequestSent = true;
            }

            // An inactive or doomed hydra does nothing else, including the death sequence, so the
            // death sequence relies on bActive staying true.
            if (xOwner.bToBeDestroyed || !bActive)
            {
                return;
            }

            // True when this hydra's season is the current playfield pass. It selects the +100
            // animation set, and during the Chillin decision it skips the breath choice so a
            // matched hydra's decision starts as a headbutt.
            Boolean bRegularActive = xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Winter && RenderMaster.enCurrentPass == RenderMaster.PlayfieldRenderPass.Season_Winter ||
                xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn && RenderMaster.enCurrentPass == RenderMaster.PlayfieldRenderPass.Season_Fall ||
                xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Summer && RenderMaster.enCurrentPass == RenderMaster.PlayfieldRenderPass.Season_Summer;

            if (RenderMaster.enCurrentPass == RenderMaster.PlayfieldRenderPass.Season_Darkworld)
            {
                bRegularActive = false;
            }

            // iMaxBreaths is fixed at 2 here. The cadence formulas below use it: decisions are
            // checked every 100/3 = 33 ticks, season offsets become 0, 6 and 13, and iActionChance
            // works out to 1.
            int iMaxBreaths = 2;
            iCounter++;
            iExistCounter++;

            iTimeInSeason++;

            iNextHardUpdate--;

            if (iCannotBreathFor > 0)
            {
                iCannotBreathFor--;
            }

            // Season change: both evolve stages and the animation-set swap are read from
            // iEvolveCounter.
            if (iEvolveCounter > 0)
            {
                float fWhiteGrade = 1;
                // Stage is the counter divided by 4. Stage 1 resets the season timer and breath
                // count and plays the evolve effect, only when the hydra is moving out of its
                // matched season.
                int iEvolveStage = iEvolveCounter / 4;
                if (iEvolveStage == 1 && !bRegularActive)
                {
                    Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_EvolveEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.xTransform = xOwner.xTransform;

                    iTimeInSeason = 0;
                    iBreathsDone = 0;
                }
                // On counter 4 the head moves between the base and the +100 animation set while
                // keeping fPassedTicks. The new animation continues from the same point, and the
                // extra Update shows it in the same tick.
                if (iEvolveCounter == 4)
                {
                    float fPassed = xOwner.xRenderComponent.fPassedTicks;

                    if (!bRegularActive)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xRenderComponent.iActiveAnimation - 100));
                        xOwner.xRenderComponent.fPassedTicks = fPassed;
                        xOwner.xRenderComponent.Update();
                    }
                    else
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xRenderComponent.iActiveAnimation + 100));
                        xOwner.xRenderComponent.fPassedTicks = fPassed;
                        xOwner.xRenderComponent.Update();
                    }
                }

                if (iEvolveStage == 5)
                {
                    fWhiteGrade = 0.5f;
                }

                // The white flash and cream tint are shown only when leaving the matched season;
                // counter value 6 clears them and ends the evolve.
                if (!bRegularActive)
                {
                    xOwner.xRenderComponent.SetEffect(Program.game.dsxEffects["FlashWhite"], 10);
                    xOwner.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fWhiteGrade;
                    xOwner.xRenderComponent.cColor = new Color(255, 255, 207);
                }
                
                iEvolveCounter++;
                if (iEvolveCounter == 6)
                {
                    iEvolveCounter = 0;
                    xOwner.xRenderComponent.ClearEffect();
                    xOwner.xRenderComponent.cColor = Color.White;
                }
            }

            // The server, or a single-player game, locks onto the first PlayerEntity in the target
            // list within 500 pixels and tells clients at once.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && this.xPlayerLockedOnto == null)
            {
                List<WorldActor> lxTargets = Program.game._Enemy_GetTargetList(this, true);

                foreach(WorldActor xActor in lxTargets)
                {
                    if (Vector2.Distance(xActor.xTransform.v2Pos, xOwner.xTransform.v2Pos) > 500)
                    {
                        continue;
                    }
                    if (xActor is PlayerEntity)
                    {
                        xPlayerLockedOnto = xActor as PlayerEntity;
                        SendTarget();
                        break;
                    }
                }
            }

            // The point the neck is stretched toward. It is raised 13 pixels for animations 27 to
            // 30, and by 9, 5 and 2 pixels on rendered frames 7, 8 and 9 of animations 31 and 32,
            // so the top segment meets the drawn head.
            Vector2 v2SpriteSretch = xOwner.xTransform.v2Pos;

            if ((xOwner.xRenderComponent.iActiveAnimation >= 27 && xOwner.xRenderComponent.iActiveAnimation <= 30))
            {
                v2SpriteSretch.Y -= 13;
            }

            if ((xOwner.xRenderComponent.iActiveAnimation >= 31 && xOwner.xRenderComponent.iActiveAnimation <= 32))
            {
                if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 7)
                {
                    v2SpriteSretch.Y -= 9;
                }
                else if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 8)
                {
                    v2SpriteSretch.Y -= 5;
                }
                else if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 9)
                {
                    v2SpriteSretch.Y -= 2;
                }
            }

            // Depth uses last tick's segment positions, because they are moved by the lerp loop
            // further down. A segment above ball 0 gets its height gap plus its index, so higher
            // segments draw in front.
            for (int i = 0; i < lxBalls.Count; i++)
            {
                lxBalls[i].Update();
                if (i > 0)
                {
                    lxBalls[i].xRC.fVirtualHeight = lxBalls[0].xRC.xTransform.v2Pos.Y - lxBalls[i].xRC.xTransform.v2Pos.Y + i;
                }
                // Segments at least 10 pixels below the root get -(Count - i); those between the
                // root and that line get four times that. With 5 segments, segment 2 gets -3 or
                // -12.
                if (lxBalls[i].xRC.xTransform.v2Pos.Y >= v2RootPosition.Y + 10)
                {
                    lxBalls[i].xRC.fVirtualHeight = -(lxBalls.Count - i);
                }
                else if (lxBalls[i].xRC.xTransform.v2Pos.Y >= v2RootPosition.Y)
                {
                    lxBalls[i].xRC.fVirtualHeight = -(lxBalls.Count - i) * 4;
                }
            }

            // The head draws above the whole neck: its height is ball 0's Y minus the stretch
            // point's Y, plus the segment count, plus 10. It drops to 0 once the head is below the
            // root, as it is when lying on the ground.
            xOwner.xRenderComponent.fVirtualHeight = lxBalls[0].xRC.xTransform.v2Pos.Y - v2SpriteSretch.Y + lxBalls.Count + 10;

            if (xOwner.xTransform.v2Pos.Y > v2RootPosition.Y)
            {
                xOwner.xRenderComponent.fVirtualHeight = 0;
            }

            bool bSpreadAniming = false;

            // Segments 1 to Count-1 are spaced evenly on the line from the root to the stretch
            // point, while ball 0 stays where InitBallzAndStuff put it. With 5 segments, segment 2
            // sits 40% of the way up.
            for (int i = 1; i < lxBalls.Count;i++ )
            {
                float fFactor = i / (float)lxBalls.Count;
                lxBalls[i].xRC.xTransform.v2Pos = Vector2.Lerp(v2RootPosition, v2SpriteSretch, fFactor);
            }

            // Sideways sway: each segment is offset by i/Count of a full cycle, plus a phase that
            // repeats every 90 ticks and is shifted by the root's X. That X shift puts two hydras
            // at different roots out of step. The amplitude is 6 pixels times fWiggleGrade.
            for (int i = 0; i < lxBalls.Count; i++)
            {
                float fNowAngle = i / (float)lxBalls.Count;
                fNowAngle *= MathHelper.TwoPi;
                float fInactiveAngleMod = ((iExistCounter + (int)v2RootPosition.X) % 90) / 90f;
                fNowAngle += MathHelper.TwoPi * fInactiveAngleMod;

                float fCos = (float)Math.Sin((double)fNowAngle);
                lxBalls[i].xRC.v2OffsetRenderPos.X = fCos * 6 * fWiggleGrade;

                // After an impact, each segment lifts vertically. The lift starts (Count - i) × 15
                // counts after the impact, so the top segment goes first. It runs for 160 counts
                // and peaks at i × 6 + 3 pixels. The counter goes up once per segment on each
                // tick, so with 5 segments it advances 5 per tick.
                if (iNeckPostHeadbuttWobbleCycle > 0)
                {
                    int iStartAt = (lxBalls.Count - i) * 15;
                    const int c_iOnTicks = 160;
                    int iDoneTicksMax = c_iOnTicks;
                    if (iNeckPostHeadbuttWobbleCycle >= iStartAt && iNeckPostHeadbuttWobbleCycle <= iStartAt + iDoneTicksMax)
                    {
                        float fFlang = (iNeckPostHeadbuttWobbleCycle - iStartAt)
                            / (float)iDoneTicksMax;
                        fFlang = Utility.Float_PauseInMiddleFrang(fFlang);

                        fFlang = (float)Math.Sin((double)fFlang * MathHelper.Pi);

                        float fMax = i * 6 + 3;
                        lxBalls[i].xRC.v2OffsetRenderPos.Y = -fMax * fFlang;
                    }

                    iNeckPostHeadbuttWobbleCycle++;
                }
            }

            {
                // The head's angle is 2π plus the same phase, so its sway matches ball 0 exactly.
                float fNowAngle = 1;
                fNowAngle *= MathHelper.TwoPi;
                float fInactiveAngleMod = ((iExistCounter + (int)v2RootPosition.X) % 90) / 90f;
                fNowAngle += MathHelper.TwoPi * fInactiveAngleMod;

                float fCos = (float)Math.Sin((double)fNowAngle);
                if (!bSpreadAniming)
                {
                    xOwner.xRenderComponent.v2OffsetRenderPos.X = fCos * 6 * fWiggleGrade;
                }
            }

            // A turn begins only when the target's believed position is more than 20 pixels past
            // the head on the other side. That gap keeps the head from turning back and forth
            // while the target stands in front of it.
            if (bTurningAllowed && xPlayerLockedOnto != null)
            {
                if (iDirection == 1 && iTurning == 0 && xPlayerLockedOnto.GetBelievedPosition(0.4f).X < xOwner.xTransform.v2Pos.X - 20)
                {
                    iTurning = -1;
                    iTurnCounter = 0;
                }
                else if (iDirection == -1 && iTurning == 0 && xPlayerLockedOnto.GetBelievedPosition(0.4f).X > xOwner.xTransform.v2Pos.X + 20)
                {
                    iTurning = 1;
                    iTurnCounter = 0;
                }
            }

            // Gotta alter idle animations depending on attack direction:
            if (this.enCurrentAction != Action.NormalAttack && Utility.IsWithinRange(lxBalls[lxBalls.Count-1].xRC.iActiveAnimation, 4, 7))
            {
                // Thresholds: X above 0.2 gives hold 8, below -0.2 gives 11, between -0.2 and 0
                // gives 10, and 0 to 0.2 gives 9. Segments that the loop below would place at or
                // below the root keep their current animation.
                byte byAnim;
                if (v2AttackDirection.X > 0.2f)
                {
                    byAnim = 0; // right
                }
                else if (v2AttackDirection.X < -0.2f)
                {
                    byAnim = 3;
                }
                else if (v2AttackDirection.X < 0)
                {
                    byAnim = 2;
                }
                else
                {
                    byAnim = 1;
                }
                for (int i = 0; i < this.lxBalls.Count; i++)
                {
                    if (xOwner.xTransform.v2Pos.Y + 7 * i >= v2RootPosition.Y)
                    {
                        continue;
                    }

                    lxBalls[i].xRC.SwitchAnimation((UInt16)(byAnim + 8));
                }

            }

            // Turns run up the neck: every 2 ticks the next segment, starting at ball 0, plays
            // turn animation 2 (to the right) or 3 (to the left). After the last segment the head
            // turns: 2 or 3, plus 4 while preparing a headbutt, plus 100 if the season matches.
            // With 5 segments the head turns on tick 10, and iDirection flips then.
            if (iTurning != 0)
            {
                if (iTurning == -1 || iTurning == 1)
                {
                    int iDelay = 2;
                    int iIndex = iTurnCounter / iDelay;
                    if (iTurnCounter % iDelay == 0)
                    {
                        if (iIndex < lxBalls.Count)
                        {
                            lxBalls[iIndex].xRC.SwitchAnimation((UInt16)(iTurning == 1 ? 2 : 3), Animation.CancelOptions.IgnoreIfPlaying);
                        }
                        else
                        {
                            int iOffset = this.enCurrentAction == Action.PrepareForAttack ? 4 : 0;
                            UInt16 uiAnimation = (UInt16)(iTurning == 1 ? 2+iOffset : 3+iOffset);

                            if (bRegularActive)
                            {
                                uiAnimation += 100;
                            }
                            xOwner.xRenderComponent.SwitchAnimation(uiAnimation, Animation.CancelOptions.IgnoreIfPlaying);
                        }


                        int iMax = iDelay * lxBalls.Count;
                        if (iTurnCounter == iMax)
                        {
                            iTurning = 0;
                            iDirection *= -1;
                        }
                    }
                    iTurnCounter++;
                }
            }

            // Death sequence: for 30 ticks the head is pulled toward the root at up to 2 pixels
            // per tick, slowing in a straight line. At tick 60 the head explodes and vanishes.
            // From tick 70 a segment explodes every 10 ticks, top first. With 5 segments they go
            // at ticks 70 to 110, and the owner is marked for destruction at 120.
            if (bGonnaDie)
            {
                Vector2 v2ToRoot = Utility.Normalize(v2RootPosition - xOwner.xTransform.v2Pos);
                float fPullFactor = 1f - iCounter / 30f;
                if (fPullFactor > 0)
                {
                    xOwner.xTransform.v2Pos += v2ToRoot * 2 * fPullFactor;
                }

                if (iCounter == 60)
                {
                    xOwner.xRenderComponent.Unregister();
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }

                if (iCounter > 60 && iCounter % 10 == 0)
                {
                    int iBallIndex = (iCounter - 70) / 10;
                    iBallIndex = lxBalls.Count - iBallIndex - 1;
                    if (iBallIndex >= 0)
                    {
                        lxBalls[iBallIndex].xRC.Unregister();
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(lxBalls[iBallIndex].xRC.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = 120;
                        Program.game.xSoundSystem.PlayCue("Puzzle_reset_poof", lxBalls[iBallIndex].xRC.xTransform.v2Pos);
                    }
                    else
                    {
                        xOwner.bToBeDestroyed = true;
                    }
                }
                // While dying, none of the movement, decision or attack logic below runs.
                return;
            }

            // Every 40 ticks a ripple spawns at the root while the neck is visible. It takes ball
            // 0's sway offset so it lines up with the base.
            if (lxBalls[0].xRC.fAlpha != 0 && iExistCounter % 40 == 0)
            {
                IEffect xWaterRing = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2RootPosition + new Vector2(0, 8), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_WaterRingBeneath, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xWaterRing.xRenderComponent.v2OffsetRenderPos = lxBalls[0].xRC.v2OffsetRenderPos;
            }

            if (enCurrentAction == Action.Walkin && iCounter == 90)
            {
                // Set directly, so any sub-action left from the spawn sequence stays in place.
                enCurrentAction = Action.Chillin;
            }

            // Attack decisions are made only on the server or in a single-player game, only from
            // Chillin, and only with a target; clients follow through SendAction.
            if (enCurrentAction == Action.Chillin && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xPlayerLockedOnto != null)
            {
                // The season offsets (0, 20 or 40, divided by 3 into 0, 6 and 13) put each
                // season's decision on a different tick of the 33-tick cycle. Returning on other
                // ticks skips the rest of OnUpdate, which has no Chillin work anyway.
                int iActionOffset = 0;
                if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn)
                {
                    iActionOffset = 20;
                }
                if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Summer)
                {
                    iActionOffset = 40;
                }
                iActionOffset /= iMaxBreaths + 1;

                if (iExistCounter % (100 / (iMaxBreaths + 1)) != iActionOffset)
                {
                    return;
                }

                int iActionChance = 3;
                iActionChance -= iMaxBreaths;
                bool bDoAction = CAS.RandomInLogic.Next(iActionChance) == 0;

                // More than 300 ticks since the last decision forces an action whatever the random
                // roll gave.
                if (iExistCounter - iLastActionAt > 300)
                {
                    bDoAction = true;
                }

                if (Program.game.xStateMaster.enPlayingState == StateMaster.GameplayStates.GameOverScreen)
                {
                    bDoAction = false;
                }

                if (bDoAction)
                {
                    // Each of the following rules can override the ones above it, so their order
                    // decides the result.
                    bool bHeadbutt = true;
                    if (!bRegularActive)
                    {
                        // Out of season, the breath interval is 320 ticks (240 for autumn, 400 for
                        // summer). Passing 2× and 3× that interval since the last breath each add
                        // one to iBreathBonus. If Next(3) returns 0 to 2, a headbutt has odds of
                        // 2/3, then 1/3, then 0 as the bonus rises.
                        int iBreathBonus = 0;
                        int iBreathInterval = 320;
                        if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn)
                        {
                            iBreathInterval = 240;
                        }
                        else if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Summer)
                        {
                            iBreathInterval = 400;
                        }

                        if (iMaxBreaths < 2)
                        {
                            // This scales the interval by season time, using a divisor of at least
                            // 5 that shrinks with difficulty.
                            iBreathInterval -= iTimeInSeason / Math.Max(5, 20 - (CAS.DifficultySetting + 1) - iMaxBreaths * 5);
                        }

                        if (iExistCounter - iLastBreathAt > iBreathInterval * 2)
                        {
                            iBreathBonus++;
                        }
                        if (iExistCounter - iLastBreathAt > iBreathInterval * 3)
                        {
                            iBreathBonus++;
                        }

                        bHeadbutt = CAS.RandomInLogic.Next(3) > iBreathBonus;
                    }

                    // Summer with two breaths allowed switches to headbutts once it has done 6
                    // breaths (4 at difficulty 0).
                    if (iMaxBreaths == 2 && xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Summer)
                    {
                        if (iBreathsDone >= (CAS.DifficultySetting > 0 ? 6 : 4))
                        {
                            bHeadbutt = true;
                        }
                    }

                    // Out of season, autumn turns one in three headbutts back into breaths.
                    if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn && !bRegularActive)
                    {
                        if (bHeadbutt)
                        {
                            bHeadbutt = CAS.RandomInLogic.Next(3) != 0;
                        }
                    }

                    // Out of season, no breath happens until iTimeInSeason reaches 400 - 60 ×
                    // difficulty ticks (280 at difficulty 2). After that a breath is forced until
                    // the season's minimum is met: autumn 3, summer 1 (2 above difficulty 0),
                    // winter 2. Once the minimum is met, the earlier random result stands.
                    if (!bRegularActive)
                    {
                        int iSeasonTimeLimit = 400 - CAS.DifficultySetting * 60;
                        if (iTimeInSeason >= iSeasonTimeLimit)
                        {
                            if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn && iBreathsDone < 3)
                            {
                                bHeadbutt = false;
                            }
                            else if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Summer && iBreathsDone < (CAS.DifficultySetting > 0 ? 2 : 1))
                            {
                                bHeadbutt = false;
                            }
                            else if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Winter && iBreathsDone < 2)
                            {
                                bHeadbutt = false;
                            }
                        }
                        else
                        {
                            bHeadbutt = true;
                        }
                    }

                    // Summer does at most three breaths in a row before this forces a headbutt.
                    if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Summer && iBreathsDone >= 3)
                    {
                        bHeadbutt = true;
                    }

                    // The breath cooldown overrides everything above.
                    if (iCannotBreathFor > 0)
                    {
                        bHeadbutt = true;
                    }

                    iLastActionAt = iExistCounter;

                    // If every other active enemy is defeated or at 0 HP, the hydra only
                    // headbutts.
                    bool bOtherEnemiesAlive = false;
                    for (int i = 0; i < Program.game.xEntityMaster.lxActiveEnemies.Count; i++)
                    {
                        if (Program.game.xEntityMaster.lxActiveEnemies[i] != xOwner && !Program.game.xEntityMaster.lxActiveEnemies[i].bDefeated && Program.game.xEntityMaster.lxActiveEnemies[i].xBaseStats.iHP > 0)
                        {
                            bOtherEnemiesAlive = true;
                            break;
                        }
                    }

                    if (!bOtherEnemiesAlive)
                    {
                        bHeadbutt = true;
                    }
                    bAloneInRoom = true;

                    // The two test-style flags come last so they override all earlier rules; with
                    // both set, bOnlyHeadButts wins.
                    if (bAlwaysBreath)
                    {
                        bHeadbutt = false;
                    }
                    if (bOnlyHeadButts)
                    {
                        bHeadbutt = true;
                    }

                    // Starts the headbutt wind-up with animation 4 or 5 (plus 100 if the season
                    // matches). It tells clients with a counter reset, so both sides time the
                    // 90-tick prepare phase from 0.
                    if (bHeadbutt)
                    {
                        bInHeadbutt = true;
                        ChangeAction(Action.PrepareForAttack);
                        UInt16 uiAnimation = (UInt16)(iDirection == 1 ? 4 : 5);
                        if (bRegularActive)
                        {
                            uiAnimation += 100;
                        }
                        xOwner.xRenderComponent.SwitchAnimation(uiAnimation);
                        iCounter = 0;
                        SendAction(true);
                        return;
                    }

                    // The breath is recorded before the season setup. The winter branch reads the
                    // new count, so the first breath after an evolve (count 1, odd) uses the first
                    // waypoint list.
                    iLastBreathAt = iExistCounter;
                    iBreathsDone++;

                    if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Summer)
                    {
                        ChangeAction(Action.BreathAttack_Prepare);
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 12 : 13));
                        iCounter = 0;
                        SendAction(true);
                        return;
                    }
                    if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn)
                    {
                        ChangeAction(Action.BreathAttack_Prepare);
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 25 : 26));
                        iCounter = 0;
                        // Autumn locks its facing from the moment it starts preparing; the other
                        // seasons lock it when prepare ends.
                        bTurningAllowed = false;
                        SendAction(true);
                        return;
                    }
                    if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Winter)
                    {
                        ChangeAction(Action.BreathAttack_Prepare);
                        List<Vector2> lxBreathTargets;
                        if (iBreathsDone % 2 == 1)
                        {
                            lxBreathTargets = lv2IceBreathTargetsFirstGo;
                        }
                        else
                        {
                            lxBreathTargets = lv2IceBreathTargetsSecondGo;
                        }

                        // The beam starts at waypoint 0 and heads toward waypoint 1, so each list
                        // needs at least two points. The head faces right (12) or left (13)
                        // depending on where the first waypoint lies.
                        v2IceBreathTarget = lxBreathTargets[0];
                        iIceBreathPart = 1;
                        v2IceBreathDirection = Utility.Normalize(lxBreathTargets[1] - lxBreathTargets[0]);

                        if (v2IceBreathTarget.X >= xOwner.xTransform.v2Pos.X)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(12);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(13);
                        }
                        iCounter = 0;
                        SendAction(true);
                        return;
                    }
                }
            }

            // Headbutt wind-up: over 60 ticks the head pulls back up to 30 pixels from its home
            // point, away from the target, while the sway fades. It holds for 30 more ticks and
            // lunges at tick 90. At tick 30 the factor is 0.5, giving 15 pixels back and sway 0.5.
            if (enCurrentAction == Action.PrepareForAttack)
            {
                int iPrepareTime = 60;
                float fPrepDistMax = 30;
                float fRecoilFactor = iCounter / (float)iPrepareTime;

                if (fRecoilFactor > 1.0f)
                {
                    fRecoilFactor = 1.0f;
                }
                else
                {
                    fWiggleGrade = 1.0f - fRecoilFactor;
                }

                // The direction is worked out again every tick from the target's believed
                // position, so the wind-up follows a moving target until the lunge locks it.
                Vector2 v2ThisAttackDirection = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - v2HeadRoot);

                Vector2 v2RecoilMod = v2ThisAttackDirection * fRecoilFactor * fPrepDistMax;

                xOwner.xTransform.v2Pos = v2HeadRoot - v2RecoilMod;

                if (iCounter == iPrepareTime + 30)
                {
                    iCounter = 0;
                    ChangeAction(Action.NormalAttack);
                    // The lunge direction and start point are fixed here and do not change during
                    // NormalAttack.
                    v2AttackDirection = v2ThisAttackDirection;
                    v2AttackSourcePosition = xOwner.xTransform.v2Pos;
                    bTurningAllowed = false;

                    UInt16 uiAnimation = (UInt16)(iDirection == 1 ? 8 : 9);
                    
                    if (bRegularActive)
                    {
                        uiAnimation += 100;
                    }
                    
                    xOwner.xRenderComponent.SwitchAnimation(uiAnimation);

                    // The neck bends to match the lunge: 4 for mostly right, 7 for mostly left, 6
                    // for slightly left and 5 otherwise.
                    if (v2AttackDirection.X > 0.2f)
                    {
                        for (int i = 0; i < lxBalls.Count; i++)
                        {
                            lxBalls[i].xRC.SwitchAnimation(4);
                        }
                    }
                    else if (v2AttackDirection.X < -0.2f)
                    {
                        for (int i = 0; i < lxBalls.Count; i++)
                        {
                            lxBalls[i].xRC.SwitchAnimation(7);
                        }                        
                    }
                    else if (v2AttackDirection.X < -0.0f)
                    {
                        for (int i = 0; i < lxBalls.Count; i++)
                        {
                            lxBalls[i].xRC.SwitchAnimation(6);
                        }     
                    }
                    else
                    {
                        for (int i = 0; i < lxBalls.Count; i++)
                        {
                            lxBalls[i].xRC.SwitchAnimation(5);
                        }     
                    }
                    // Only the server, or a single-player game, builds the hitbox, and only when
                    // none exists. It is a radius-18 sphere on the head's transform that can hit
                    // players, dynamic environment and neutrals. It remembers entities it has hit
                    // so each is struck once per lunge.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xHeadbuttAP == null)
                    {
                        xHeadbuttAP = new AttackPhase(this.xOwner);
                        xHeadbuttAP.lenLayers.Add(Collider.ColliderLayers.Players);
                        xHeadbuttAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                        xHeadbuttAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);


                        SphereCollider xCol;
                        xCol = new SphereCollider(18, new Vector2(0, 0), xOwner.xTransform, 10000, xOwner);

                        xHeadbuttAP.lxCurrentColliders.Add(xCol);
                        xCol.xAttackPhase = xHeadbuttAP;
                        xHeadbuttAP.xStats.bRememberHitEntities = true;
                        xHeadbuttAP.xStats.iBreakingPower = 9;        // wow.
                        xHeadbuttAP.xStats.fKnockBack = 35;
                        xHeadbuttAP.xStats.v2AttackDirectionOverride = v2AttackDirection;
                        xHeadbuttAP.xStats.v2SideKnockbackOverride = v2AttackDirection * 0.7f;
                        // Damage is 50 plus the hydra's base attack plus 4 per difficulty modifier
                        // step. With base attack 20 and modifier 2 that is 78.
                        xHeadbuttAP.xStats.iBaseDamage = 50 + xOwner.xBaseStats.iBaseATK + Program.GetTheGame()._Enemy_GetDifficultyModifier() * 4;
                        // Any block except a perfect guard is broken; a perfect guard instead ends
                        // the lunge through OnAttackHit.
                        xHeadbuttAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                        xHeadbuttAP.xStats.enAttackElement = AttackStats.Element.Neutral;
                        xHeadbuttAP.xStats.enAttackType = AttackStats.Type.Physical;
                        xHeadbuttAP.xStats.bKnockBackOwner = false;
                        xHeadbuttAP.xStats.sAttackHandle = "HydraHeadbutt";
                        xHeadbuttAP.RegisterCurrent();

                        // The hitbox's collision layer bits are copied from the owner's current
                        // collider layer.
                        xHeadbuttAP.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                   }
                }
            }
            else if (enCurrentAction == Action.NormalAttack)
            {
                // The head can be hit only while lunging and lying stunned; StunToNormal turns
                // this off again once the head is home.
                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                xOwner.xBaseStats.bUntargetable = false;

                // The lunge moves 9 pixels per tick plus the difficulty setting, with a ghost
                // trail every other tick for the first 20 ticks. It has no time limit and ends
                // only when HeadbuttCollide runs.
                float fSpeedBoost = 9 + CAS.DifficultySetting;
                xOwner.xTransform.v2Pos += v2AttackDirection * fSpeedBoost;
                if (iExistCounter % 2 == 0 && iCounter < 20)
                {
                    Program.game._EffectMaster_AddEffect(
                        new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent)
                    );
                }

                // A static-collision check with radius 20, using the mask from
                // Utility.CreateIntMask(5), detects the wall or ground that ends the lunge.
                if (Program.game._CollisionMaster_CheckVsStatic(xOwner.xTransform.v2Pos, 20, Utility.CreateIntMask(5)))
                {
                    HeadbuttCollide();
                }
            }
            else if (enCurrentAction == Action.AttackToStun)
            {
                // The stun lasts 200 ticks, or 300 at difficulty 0, measured from the impact.
                int iMaxRecoveryTime = 200 + (CAS.DifficultySetting == 0 ? 100 : 0);

                // Lying on the ground, the head draws at height 10 and every segment at 0; this
                // replaces the depths set earlier in the tick.
                xOwner.xRenderComponent.fVirtualHeight = 10;
                foreach (var ball in lxBalls)
                    ball.xRC.fVirtualHeight = 0;

                float fGroundForgivenessFactor = 5;
                // During ticks 1 to 29 the head slides back along the rescaled v2AttackDirection,
                // slowing in a straight line. That slide is what HeadbuttCollide's end-point maths
                // sets up.
                if (iCounter < 30)
                {
                    float fGroundApprochValue = 1 - (iCounter / 30f);
                    xOwner.xTransform.v2Pos += fGroundForgivenessFactor * -v2AttackDirection * fGroundApprochValue;
                }

                // Once the slide ends, the head becomes a static obstacle where it rests.
                if (iCounter == 30)
                {
                    colHeadOnGround.xLocalTransform.v2Pos = xOwner.xTransform.v2Pos;
                    Program.game.xCollisionMaster.RegisterStaticCollider(colHeadOnGround);
                }

                // bInHeadbutt clears when iCounter equals min(130 - 15d - 5a, stun length - 60),
                // where d is difficulty and a = d + 21. At d = 0 that is tick 25, and at d = 1
                // tick 5. At d = 2 the value is negative, so the flag clears only at the
                // tick-60-before-end step below.
                int iAggression = CAS.DifficultySetting + 1 + iMaxBreaths * 10;
                if (iCounter == Math.Min(130 - CAS.DifficultySetting * 15 - iAggression * 5, iMaxRecoveryTime - 60))
                {
                    bInHeadbutt = false;
                }
                
                // Sixty ticks before the stun ends, the head plays its rise animation, 22 or 23
                // plus 100 in season.
                if (iCounter == iMaxRecoveryTime - 60)
                {
                    UInt16 uiAnimation = (UInt16)(iDirection == 1 ? 22 : 23);
                    if (bRegularActive)
                    {
                        uiAnimation += 100;
                    }

                    xOwner.xRenderComponent.SwitchAnimation(uiAnimation);
                    bInHeadbutt = false;
                }

                // When the stun ends, the ground collider is removed and the head starts home. The
                // server drops its target so the next Chillin tick picks the nearest player again.
                if (iCounter >= iMaxRecoveryTime)
                {
                    Program.game.xCollisionMaster.UnregisterStaticCollider(colHeadOnGround);
                    ChangeAction(Action.StunToNormal);
                    iCounter = 0;
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xPlayerLockedOnto = null;
                    }
                }
            }
            else if (enCurrentAction == Action.StunToNormal)
            {
                // "Recover" brings the sway back over 30 ticks and then returns to Chillin;
                // ChangeAction also clears the sub-action.
                if (sSubAction == "Recover")
                {
                    fWiggleGrade = iCounter / 30f;

                    if (iCounter > 30)
                    {
                        enCurrentAction = Action.Chillin;
                        iCounter = 0;
                        ChangeAction(Action.Chillin);
                    }
                }
                else
                {
                    // With an empty sub-action, the head moves 3 pixels per tick toward its home
                    // point and snaps to it once within 3 pixels. Only then does it become
                    // untargetable again, with combat colliders off and turning allowed.
                    Vector2 v2ThisAttackDirection = Utility.Normalize(v2HeadRoot - xOwner.xTransform.v2Pos);
                    float fRecoveryFactor = 3;

                    if (Vector2.Distance(xOwner.xTransform.v2Pos, v2HeadRoot) < fRecoveryFactor)
                    {
                        xOwner.xTransform.v2Pos = v2HeadRoot;
                        sSubAction = "Recover";
                        iCounter = 0;
                        bTurningAllowed = true;
                        xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                        xOwner.xBaseStats.bUntargetable = true;
                    }
                    else
                    {
                        xOwner.xTransform.v2Pos += v2ThisAttackDirection * fRecoveryFactor;
                    }
                }
            }

            // Summer breath prepare: 20 ticks of pulling back up to 10 pixels from the target,
            // then a 30-tick hold, so the breath starts 50 ticks after the decision.
            if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Summer)
            {
                if (enCurrentAction == Action.BreathAttack_Prepare)
                {
                    int iPrepareTime = 20;
                    float fPrepDistMax = 10;
                    float fRecoilFactor = iCounter / (float)iPrepareTime;

                    if (fRecoilFactor > 1.0f)
                    {
                        fRecoilFactor = 1.0f;
                    }
                    else
                    {
                        fWiggleGrade = 1.0f - fRecoilFactor;
                    }

                    Vector2 v2ThisAttackDirection = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - v2HeadRoot);

                    Vector2 v2RecoilMod = v2ThisAttackDirection * fRecoilFactor * fPrepDistMax;

                    xOwner.xTransform.v2Pos = v2HeadRoot - v2RecoilMod;

                    if (iCounter == iPrepareTime + 30)
                    {
                        iCounter = 0;
                        ChangeAction(Action.BreathAttack_During);
                        v2AttackDirection = v2ThisAttackDirection;
                        v2AttackSourcePosition = xOwner.xTransform.v2Pos;
                        bTurningAllowed = false;
                    }

                }
                else if (enCurrentAction == Action.BreathAttack_During)
                {
                    float fMaxDist = 30;
                    // On tick 10 of the push forward the head switches to breath animation 16 or
                    // 17, chosen by the owner's animation direction.
                    if (iCounter == 10 && sSubAction != "Breath")
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 16 : 17));
                    }

                    if (sSubAction == "Breath")
                    {
                        // The flame lasts 120 ticks, 240 - 120. On the server, a hidden damage
                        // fireball spawns on every tick where iCounter % 4 == 1, aimed 4 pixels
                        // short of the target's believed position, with its own network updates
                        // off. The visible flames come from SpawnFlameBreathEffect, which every
                        // machine runs each tick.
                        int iDelay = 4;
                        int iMaxCounter = 240 - 120;
                        int iLinger = iMaxCounter;

                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            if (iCounter % iDelay == 1)
                            {
                                float fFireBallSpeed = 6;
                                Vector2 v2Forward = xPlayerLockedOnto.GetBelievedPosition(0.4f) - Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos) * 4;
                                _EnemySpells_SummerHydraFire xEffect = (_EnemySpells_SummerHydraFire)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_SummerHydraFire, xOwner, xOwner.xTransform.v2Pos, false, v2Forward.X, v2Forward.Y, fFireBallSpeed);
                                xEffect.DisableNetwork();
                                xEffect.fSpeed = fFireBallSpeed;
                                xEffect.v2Target = v2Forward;

                                xEffect.xRenderComponent.fAlpha = 0;

                                xEffect.xAttackPhase.xStats.iBaseDamage = 40;
                                xEffect.bSendNetworkUpdates = false;
                            }
                        }

                        SpawnFlameBreathEffect(xPlayerLockedOnto.GetBelievedPosition(0.4f));

                        Vector2 v2DirToTargetable = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                        // While breathing, the head stays 30 pixels from its home point, pointed
                        // at the target. It uses animation 18 (right), 24 (middle, between X
                        // ±0.35) or 19 (left), and updates iDirection to match.
                        xOwner.xTransform.v2Pos = v2HeadRoot + v2DirToTargetable * fMaxDist;

                        if (v2DirToTargetable.X >= 0.35f)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(18);
                            iDirection = 1;
                        }
                        else if (v2DirToTargetable.X >= -0.35f)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(24);
                            iDirection = 1;
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(19);
                            iDirection = -1;
                        }


                        // When the flame ends the head goes back through StunToNormal with
                        // animation 20 or 21, and the server drops its target.
                        if (iCounter >= iLinger)
                        {
                            ChangeAction(Action.StunToNormal);
                            iCounter = 0;
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                xPlayerLockedOnto = null;
                            }
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 20 : 21));
                        }
                    }
                    else
                    {
                        // The head pushes out at 3 pixels per tick. Once it is more than 27 pixels
                        // from home, the cue starts and the "Breath" sub-phase begins from counter
                        // 0.
                        float fSpeed = 3;
                        xOwner.xTransform.v2Pos += v2AttackDirection * fSpeed;
                        if (Vector2.Distance(xOwner.xTransform.v2Pos, v2HeadRoot) > fMaxDist - fSpeed)
                        {
                            PlayBreathSound();
                            sSubAction = "Breath";
                            iCounter = 0;
                        }
                    }
                }
            }

            else if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Winter)
            {
                if (enCurrentAction == Action.BreathAttack_Prepare)
                {
                    int iPrepareTime = 20;
                    float fPrepDistMax = 10;
                    float fRecoilFactor = iCounter / (float)iPrepareTime;

                    if (fRecoilFactor > 1.0f)
                    {
                        fRecoilFactor = 1.0f;
                    }
                    else
                    {
                        fWiggleGrade = 1.0f - fRecoilFactor;
                    }

                    // Unlike summer and autumn, winter aims the wind-up at the first beam waypoint
                    // rather than at the player.
                    Vector2 v2ThisAttackDirection = Utility.Normalize(v2IceBreathTarget - v2HeadRoot);
                    Vector2 v2RecoilMod = v2ThisAttackDirection * fRecoilFactor * fPrepDistMax;

                    xOwner.xTransform.v2Pos = v2HeadRoot - v2RecoilMod;

                    if (iCounter == iPrepareTime + 30)
                    {
                        iCounter = 0;
                        ChangeAction(Action.BreathAttack_During);
                        v2AttackDirection = v2ThisAttackDirection;
                        v2AttackSourcePosition = xOwner.xTransform.v2Pos;
                        bTurningAllowed = false;
                    }
                }
                else if (enCurrentAction == Action.BreathAttack_During)
                {
                    float fMaxDist = 30;
                    if (iCounter == 10 && sSubAction != "Breath")
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 16 : 17));
                    }

                    if (sSubAction == "Breath")
                    {
                        int iDelay = 4;

                        Vector2 v2Target = v2IceBreathTarget;

                        // On server ticks where iCounter % 4 == 1, a hidden damage spell lands at
                        // the beam's current point. Its ID comes from DynamicEnvironment.iIDPool,
                        // which goes up by one per spell.
                        if (iCounter % iDelay == 1)
                        {
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                float fFireBallSpeed = 100;
                                Vector2 v2Forward = v2Target;

                                UInt16 usiReservedIndex = DynamicEnvironment.iIDPool++;
                                _EnemySpells_WinterHydraBreath xEffect = (_EnemySpells_WinterHydraBreath)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_WinterHydraBreath, xOwner, xOwner.xTransform.v2Pos, true, v2Forward.X, v2Forward.Y, usiReservedIndex);
                                xEffect.fSpeed = fFireBallSpeed;
                                xEffect.v2Target = v2Forward;
                                xEffect.iReservedID = usiReservedIndex;
                                xEffect.DisableNetwork();
                                xEffect.xRenderComponent.fAlpha = 0;
                                xEffect.xAttackPhase.xStats.iBaseDamage = 40;
                            }
                        }

                        Vector2 v2DirToTargetable = Utility.Normalize(v2Target - xOwner.xTransform.v2Pos);

                        // The beam and floor effect are created on the first Breath tick; after
                        // that only their positions change each tick.
                        if (this.xBeamEffect == null)
                        {
                            this.xBeamEffect = Program.GetTheGame()._EffectMaster_AddEffect(new Effect_Beam(this.xOwner, null, this.xOwner.xRenderComponent.fVirtualHeight, 6, "Sprites/Monster/Bosses/Season Hydra/Winter/Beam/", false));
                            this.xBeamEffect.v2OverrideTarget = this.v2IceBreathTarget;

                            this.xBeamGroundEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_WinterFrostBreath_BeamFloorEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            this.xBeamGroundEffect.xTransform.v2Pos = v2IceBreathTarget + new Vector2(0, 4);
                        }

                        this.xBeamEffect.v2OverrideSource = xOwner.xTransform.v2Pos;
                        this.xBeamEffect.v2OverrideTarget = v2Target;

                        this.xBeamGroundEffect.xTransform.v2Pos = v2Target + new Vector2(0, 4);

                        // Each tick a snowflake spawns at the beam point, drifting at 0.5 pixels
                        // per tick in a random direction.
                        Vector2 v2RandomClear = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        _Effect_MovingAnimated xIceCube = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                            v2Target,
                            SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_SnowFlakeA,
                            v2RandomClear * 0.5f,
                            30,
                            15,
                            new Vector2(0.99f, 0.99f),
                            RenderMaster.SubRenderLayer.Unregistered));
                        xIceCube.xRenderComponent.fAlpha = 1;
                        xIceCube.xRenderComponent.fVirtualHeight = -20;


                        // For side-facing animations the beam source moves 10 pixels sideways and
                        // 4 down to meet the mouth; the middle animation uses the head position as
                        // it is.
                        if (v2DirToTargetable.X >= 0.35f)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(18);
                            iDirection = 1;
                            this.xBeamEffect.v2OverrideSource.X += 10;
                            this.xBeamEffect.v2OverrideSource.Y += 4;
                        }
                        else if (v2DirToTargetable.X >= -0.35f)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(24);
                            iDirection = 1;
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(19);
                            iDirection = -1;
                            this.xBeamEffect.v2OverrideSource.X -= 10;
                            this.xBeamEffect.v2OverrideSource.Y += 4;
                        }

                        xOwner.xTransform.v2Pos = v2HeadRoot + v2DirToTargetable * fMaxDist;

                        bool bAdvanceBreath = false;
                        float fBeamMoveSpeed = 3;
                        // The beam point moves 3 pixels per tick, and its direction turns 10% per
                        // tick toward the current waypoint, so the sweep curves between points. A
                        // waypoint counts as reached within 3 pixels. The same parity rule as the
                        // decision picks the list.
                        List<Vector2>xTargets = iBreathsDone % 2 == 1 ? lv2IceBreathTargetsFirstGo : lv2IceBreathTargetsSecondGo;

                        Vector2 v2NowTarget = xTargets[iIceBreathPart];

                        this.v2IceBreathTarget += this.v2IceBreathDirection * fBeamMoveSpeed;
                        this.v2IceBreathDirection = Vector2.Lerp(v2IceBreathDirection, Utility.Normalize(v2NowTarget - this.v2IceBreathTarget), 0.1f);

                        // arrived at next node
                        if (Vector2.Distance(v2IceBreathTarget, v2NowTarget) < fBeamMoveSpeed)
                        {
                            iIceBreathPart++;
                        }

                        if(iIceBreathPart >= xTargets.Count)
                        {
                            bAdvanceBreath = true;
                        }

                        // After the last waypoint the breath ends: the head returns home, the
                        // server drops its target, the beam fades and the floor effect is marked
                        // for destruction.
                        if (bAdvanceBreath)
                        {
                            ChangeAction(Action.StunToNormal);
                            iCounter = 0;
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                xPlayerLockedOnto = null;
                            }
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(iDirection == 1 ? 20 : 21));
                            this.xBeamEffect.Fade();
                            this.xBeamEffect = null;
                            this.xBeamGroundEffect.bToBeDestroyed = true;
                            this.xBeamGroundEffect = null;
                        }
                    }
                    else
                    {
                        float fSpeed = 3;
                        xOwner.xTransform.v2Pos += v2AttackDirection * fSpeed;
                        if (Vector2.Distance(xOwner.xTransform.v2Pos, v2HeadRoot) > fMaxDist - fSpeed)
                        {
                            PlayBreathSound();
                            sSubAction = "Breath";
                            iCounter = 0;

                            // Starting the sweep resets the beam's heading to straight down and
                            // the waypoint index to 0, so the beam first steers back to waypoint 0
                            // from its current point.
                            v2IceBreathDirection = new Vector2(0, 1);
                            iIceBreathPart = 0;
                        }
                    }
                }
            }

            else if (xOwner.enType == EnemyCodex.EnemyTypes.SoloHydra_Autumn)
            {
                if (enCurrentAction == Action.BreathAttack_Prepare)
                {
                    // Autumn's prepare holds for only 10 ticks after pulling back, so its shot
                    // starts 30 ticks after the decision.
                    int iPrepareTime = 20;
                    float fPrepDistMax = 10;
                    float fRecoilFactor = iCounter / (float)iPrepareTime;

                    if (fRecoilFactor > 1.0f)
                    {
                        fRecoilFactor = 1.0f;
                    }
                    else
                    {
                        fWiggleGrade = 1.0f - fRecoilFactor;
                    }

                    Vector2 v2ThisAttackDirection = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - v2HeadRoot);

                    Vector2 v2RecoilMod = v2ThisAttackDirection * fRecoilFactor * fPrepDistMax;

                    xOwner.xTransform.v2Pos = v2HeadRoot - v2RecoilMod;

                    if (iCounter == iPrepareTime + 10)
                    {
                        iCounter = 0;
                        ChangeAction(Action.BreathAttack_During);
                        v2AttackDirection = v2ThisAttackDirection;
                        v2AttackSourcePosition = xOwner.xTransform.v2Pos;
                        bTurningAllowed = false;
                    }
                }
                else if (enCurrentAction == Action.BreathAttack_During)
                {
                    float fMaxDist = 30;

                    if (sSubAction == "Breath")
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            // On tick 4 of the breath, the server fires one homing shot at 1.4 +
                            // 0.25 × base difficulty pixels per tick. It leaves 8 pixels to the
                            // right and 4 down from the head, mirrored to the left when the
                            // animation direction is 3. It lives for 300 + 15 × difficulty
                            // modifier ticks.
                            if (iCounter == 4)
                            {
                                float fFireBallSpeed = 1.4f + GameSessionData.iBaseDifficulty * 0.25f;
                                Vector2 v2Offset = new Vector2(8, 4);
                                if (this.xOwner.byAnimationDirection == 3)
                                    v2Offset.X *= -1;
                                Vector2 v2FireBallDir = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                                _EnemySpells_AutumnHydraHomingShot xEffect = (_EnemySpells_AutumnHydraHomingShot)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_AutumnHydraHomingShot, xOwner, xOwner.xTransform.v2Pos + v2Offset, true, fFireBallSpeed);

                                xEffect.xSpellOwner = xOwner;
                                xEffect.fVelocity = fFireBallSpeed;
                                xEffect.v2Direction = v2FireBallDir;
                                xEffect.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                                xEffect.xAttackPhasePlayer.xStats.fKnockBack = 10; // less than headbutt
                                xEffect.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                                xEffect.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
                                xEffect.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
                                xEffect.xAttackPhasePlayer.RegisterCurrent();
                                xEffect.iDestroyAt = 300 + Program.GetTheGame()._Enemy_GetDifficultyModifier() * 15;
                                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                                xEffect.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                                xEffect.xTargetActor = xPlayerLockedOnto;

                                // If a season-change bagman exists, the shot is registered with
                                // it.
                                Bagmen.SeasonChangeBagman xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.SeasonChangeBagman>();
                                if (xBagman != null)
                                {
                                    xBagman.AddAffectedEntity(xEffect);
                                }                            
                            }
                        }

                        // Autumn's breath phase ends 20 ticks after it begins, whether or not the
                        // shot was fired.
                        if (iCounter == 20)
                        {
                            ChangeAction(Action.StunToNormal);
                            iCounter = 0;
                            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                            {
                                xPlayerLockedOnto = null;
                            }
                        }
                    }
                    else
                    {
                        // Autumn pushes out the same way as the other seasons but plays no breath
                        // cue.
                        float fSpeed = 3;
                        xOwner.xTransform.v2Pos += v2AttackDirection * fSpeed;
                        if (Vector2.Distance(xOwner.xTransform.v2Pos, v2HeadRoot) > fMaxDist - fSpeed)
                        {
                            sSubAction = "Breath";
                            iCounter = 0;
                        }
                    }
                }
            }

            // Emergence sequence entered through Underwater. The empty sub-action shows bubbles
            // for 110 ticks, and "AlmostGo" plays the water-front splash and waits 80 ticks.
            // "Going" raises the hidden head 4 pixels per tick and reveals segments, and "Done"
            // brings back the sway over 30 ticks before Walkin.
            if (enCurrentAction == Action.SpawnStart)
            {
                if (sSubAction == "Done")
                {
                    fWiggleGrade = iCounter / 30f;

                    if (iCounter == 30)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(31);
                        enCurrentAction = Action.Walkin;
                        bTurningAllowed = true;
                        iCounter = 0;
                    }
                }
                else if (sSubAction == "Going")
                {
                    // The head's drawn offset drops from 86 by 4 each tick: 86, 82, ... 2, then -2
                    // after 22 ticks, when the sub-phase moves on. Segments copy the offset so the
                    // whole neck rises together.
                    if (xOwner.xRenderComponent.v2OffsetRenderPos.Y > 0)
                    {
                        xOwner.xRenderComponent.v2OffsetRenderPos.Y -= 4;
                        for (int i = 0; i < lxBalls.Count; i++)
                        {
                            lxBalls[i].xRC.v2OffsetRenderPos = xOwner.xRenderComponent.v2OffsetRenderPos;
                        }
                    }
                    else
                    {
                        sSubAction = "Done";
                        iCounter = 0;
                    }

                    // Segments appear top first, at most one per tick. Counting down from the top,
                    // the k-th segment becomes visible once the head's drawn position is more than
                    // k × 13 pixels from the root. The loop stops at the first segment that is
                    // still hidden.
                    float fDistTo = Vector2.Distance(this.v2RootPosition, xOwner.xTransform.v2Pos + xOwner.xRenderComponent.v2OffsetRenderPos);
                    int iNowBallIndex = 0;
                    for (int i = lxBalls.Count - 1; i >= 0; i--)
                    {
                        iNowBallIndex++;
                        if (lxBalls[i].xRC.fAlpha != 1)
                        {
                            if (fDistTo > iNowBallIndex * 13)
                            {
                                lxBalls[i].xRC.fAlpha = 1;
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                else if (sSubAction == "AlmostGo")
                {
                    if (iCounter == 4)
                    {
                        Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2RootPosition + new Vector2(0, 4), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_HeadAppearWaterFront, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }
                    if (iCounter == 80)
                    {
                        sSubAction = "Going";
                        iCounter = 0;
                        fWiggleGrade = 0;
                        Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2RootPosition + new Vector2(0, 4), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_HeadAppearWaterBack, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        xOwner.xRenderComponent.SwitchAnimation(27);
                        xOwner.xRenderComponent.fAlpha = 1;

                    }
                }
                else
                {
                    // A negative counter from Underwater's delay holds everything until it climbs
                    // back to 0.
                    if (iCounter < 0)
                    {
                        return;
                    }
                    // Bubbles spawn within 23 pixels of a point 4 pixels below the root: small
                    // ones every 30 ticks, large ones every 14 ticks after tick 60, and extra
                    // small ones every 8 ticks after tick 80.
                    if (iCounter % 30 == 0)
                    {
                        Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2RootPosition + new Vector2(0, 4) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 23 * (float)CAS.RandomInVisual.NextDouble(), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_PreAppearBubbleSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }
                    if (iCounter > 60 && iCounter % 14 == 3)
                    {
                        Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2RootPosition + new Vector2(0, 4) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 23 * (float)CAS.RandomInVisual.NextDouble(), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_PreAppearBubbleBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }

                    if (iCounter > 80 && iCounter % 8 == 5)
                    {
                        Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2RootPosition + new Vector2(0, 4) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 23 * (float)CAS.RandomInVisual.NextDouble(), SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_PreAppearBubbleSmall, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    }
                    if (iCounter == 110)
                    {
                        sSubAction = "AlmostGo";
                        iCounter = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Hides the head and every segment, moves the head's drawn offset 86 pixels down and
        /// restarts the emergence sequence. iDelay postpones the bubbles: a delay of 50 starts
        /// iCounter at -50, so bubbling begins 50 ticks later.
        /// </summary>
        public void Underwater(int iDelay = 0)
        {
            iCounter = -iDelay;
            xOwner.xRenderComponent.fAlpha = 0;
            for (int i = 0; i < lxBalls.Count; i++)
            {
                lxBalls[i].xRC.fAlpha = 0;
            }
            xOwner.xRenderComponent.v2OffsetRenderPos = new Vector2(0, 86);
            // Turning stays off until the "Done" step of SpawnStart turns it back on.
            bTurningAllowed = false;
            this.enCurrentAction = Action.SpawnStart;
        }

    }
}
