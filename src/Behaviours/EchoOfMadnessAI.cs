/*
 * Runs one sword-wielding enemy as a frame-driven state machine keyed on enCurrentAction and the
 * frame counter iCounter. OnUpdate makes the host-side decisions (idle, approach, dash, minidash,
 * swipe, and an elite-only chain of blink-slashes), then moves the owner by v2RandMoveDir and
 * keeps the separately drawn sword in step through UpdateSword. The host passes its decisions to
 * clients in two ways: advanced messages with ids 0 to 2, read by OnAdvancedNetworkMessage, and
 * numbered instructions, handled by InstructionsFromServer, which replay the same state changes
 * locally. Kill is reached from OnDeathOverride on the host and from instruction 0 on clients, and
 * starts a one-way death sequence that ends with the owner destroyed. Animation events call
 * OnAnimationCallback, which spawns the real slash hitbox, drops loot and switches the sword's
 * draw order, while CheckAttackConflict reads other echoes' recent-swipe fields so their swipes do
 * not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Members used below but not declared here, such as xOwner, xPlayerLockedOnto, xTauntSource,
    /// bIsElite, bPacified, iClientDelayToCover and the message helpers, are inherited from the
    /// base behaviour.
    /// </summary>
    public class EchoOfMadnessAI : EnemyBehaviour
    {
        /// <summary>
        /// Frame counter, raised by one in every OnUpdate. Most state changes reset it to 0, so it
        /// usually means frames spent in the current action. It can also be set negative (-45 after
        /// a perfect guard) to stretch the idle phase, or preset so that a threshold is hit on the
        /// next frame.
        /// </summary>
        private int iCounter;
        private int iNextHardUpdate;
        /// <summary>
        /// Set only by Kill. It stops Kill from running twice and sends every later OnUpdate into
        /// the death branch, which returns before any movement or sword update.
        /// </summary>
        private bool bGonnaDie;
        /// <summary>
        /// Per-frame displacement scale. The end of OnUpdate adds v2RandMoveDir * fMovementSpeed to
        /// the position. It is not always unit length: the blink-slash preparation uses length 2
        /// and Kill stores a length of 2.5.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        private int iCurrentSpeed;

        /// <summary>
        /// Dojo elite variant. It fixes the blink-slash count at 3, parks the invisible echo at
        /// (-100, 9000) instead of (-100, -100), and lets a perfect guard during the final slash
        /// drop its HP to 1.
        /// </summary>
        public bool bDojoVersion_Elite;

        #region Main actions

        /// <summary>
        /// Order matters in two ways. The four Elite_ values come last, because code tests
        /// (int)enCurrentAction &gt;= Elite_BlinkSlashPrepare to detect any blink-slash phase. The
        /// value is also sent over the network as an Int32 in message id 1, so reordering it
        /// changes what clients decode.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            DashingToTarget,
            MiniDash,
            MiniDash_Homing,
            NormalAttack,
            TakingDamage,
            SpecialAttack,
            Spawning,
            Elite_BlinkSlashPrepare,
            Elite_BlinkSlashInvisible,
            Elite_BlinkSlashPreSlash,
            Elite_BlinkSlashSlashing
        }

        /// <summary>
        /// Raised every frame and reset to 0 on each swipe. CheckAttackConflict on other echoes
        /// treats a swipe as recent for 60 frames.
        /// </summary>
        public int iFramesSinceLastSwipe;
        /// <summary>
        /// Point this echo last aimed a swipe at, recorded together with its facing so that other
        /// echoes can keep clear of it.
        /// </summary>
        public Vector2 v2RecentSwipeTarget;
        public byte byRecentSwipDirection;

        /// <summary>
        /// Cleared by ChangeAction and set remotely through message id 1. OnUpdate compares it to
        /// "fint", which shortens the dash timings by 20 frames, and to "Wait", which skips the
        /// sword update while iCounter is negative.
        /// </summary>
        public string sSubAction = "";

        /// <summary>
        /// +1 or -1. It picks which side of the target, along X, the dash aims at.
        /// </summary>
        public int iSideToAttack = 1;

        /// <summary>
        /// This decides if he's going for the angled target or the one hit flanking attack target.
        /// </summary>
        private bool bFlankPlayerWithDash = false;
        /// <summary>
        /// Current state of the machine. OnUpdate runs only the branch that matches it, and the
        /// network handlers overwrite it to mirror the host.
        /// </summary>
        public Action enCurrentAction = Action.Chillin;

        #endregion Main actions

        /// <summary>
        /// Sword drawn separately from the body. OnCreation and Kill dereference it without a null
        /// check, so it has to be assigned before either runs. UpdateSword copes with null.
        /// </summary>
        public AnimatedRenderComponent xSwordARC;

        /// <summary>
        /// Started lazily by the first OnUpdate and stopped in Kill. Keeping the handle stops a new
        /// ambient cue from starting every frame.
        /// </summary>
        public SoG.SoundSystem.CueWrapper cueIdleNoise;

        /// <summary>
        /// Created in the constructor at alpha 0, so it stays invisible until the death sequence
        /// makes it visible under the flying sword.
        /// </summary>
        public StaticRenderComponent xSwordShadow;

        #region Elite Only

        /// <summary>
        /// Elite blink-slash visuals. The two decoy images sit 30 units left and right of the echo,
        /// and the target marker hangs 27 units above the marked player.
        /// </summary>
        public SortedAnimated xBlinkSlashLeftShadow;
        public SortedAnimated xBlinkSlashRightShadow;
        public SortedAnimated xBlinkSlashTarget;

        /// <summary>
        /// Blink-slash direction list, kept parallel to lbyBlinkPlayerChoices: entry i holds the
        /// animation direction (1 or 3) for slash i, and the choices list holds that slash's player
        /// number. Both lists are filled together, so they always have the same length, and
        /// iNumberOfBlinkSlashesDone indexes both.
        /// </summary>
        private List<byte> lbyBlinkSlashDirs = new List<byte>();

        private List<byte> lbyBlinkPlayerChoices = new List<byte>();

        /// <summary>
        /// Index of the current blink slash. The host raises it when a slash lands; clients raise
        /// it on instruction 8.
        /// </summary>
        private int iNumberOfBlinkSlashesDone = 0;

        /// <summary>
        /// Stays false until the first blink-slash, which forces the first elite special to be a
        /// blink-slash. After that the choice is a 50% roll.
        /// </summary>
        private bool bHasDoneBlinkSlash = false;

        /// <summary>
        /// When true at the moment the echo reappears, it shows the reappear chat bubble and is
        /// cleared.
        /// </summary>
        public bool bPlayerTriedToEscape;

        #endregion

        /// <summary>
        /// Vector2.Zero means "not yet initialised". The first OnUpdate stores the position and
        /// makes the movement colliders ghosts. If the owner stands exactly on (0,0) that block
        /// runs again on the next frame.
        /// </summary>
        private Vector2 v2StartPos = Vector2.Zero;

        /// <summary>
        /// Frames since the death effect appeared. It drives the death distortion, switches the
        /// death animation at 60 and destroys the owner at 90.
        /// </summary>
        private int iDefeatedCounter;

        /// <summary>
        /// Radius for target search, 300 by default. It becomes 1000 in RogueLike mode or after
        /// MakeAgressive, and is raised to at least 500 when the echo is hit. Walkin gives up once
        /// the target is more than 100 beyond it.
        /// </summary>
        public float fAggroDistance = 300f;

        /// <summary>
        /// Vertical velocity of the death sword's render offset. Kill sets it to -1.8 (upward), and
        /// it gains 0.13 per frame, so the sword arcs up and falls back down.
        /// </summary>
        private float fDeathSwordYSpeed;

        public SortedAnimated xDeathEffect;

        private SortedAnimated xDeathSwordEffect;

        /// <summary>
        /// Builds up during Walkin by 1 per frame, or 2 per frame when the target is more than 200
        /// away. Reaching the distract threshold starts a long dash; a minidash halves it.
        /// </summary>
        public int iDashAttackBuildup;

        /// <summary>
        /// Set by animation event 1 and cleared by event 2 and event 0. While true the sword draws
        /// below the body, and event 0 spawns the slash hitbox only if it is still true.
        /// </summary>
        public bool bRenderSwordBehind;

        /// <summary>
        /// Blocks a second blink-slash in a row. Any dash or swipe chosen during Walkin clears it.
        /// </summary>
        private bool bLastThingDoneWasSpecialAbility = false;

        /// <summary>
        /// Set to 50 on spawn frame 44. It counts down to shape the spawn distortion.
        /// </summary>
        private int iSpawnEffectCounter;

        /// <summary>
        /// Locks the behaviour to its enemy and creates the sword shadow. The shadow starts on the
        /// owner's transform, and Kill later repoints it at the flying sword.
        /// </summary>
        public EchoOfMadnessAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;

            // If we're in a arcade mode, this one will aggro everywhere.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                fAggroDistance = 1000f;

            xSwordShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>
                ("Sprites/Monster/Tai Ming/Echo Spirit/Death/Shadow"), xOwner.xTransform);
            // The shadow is registered at once but hidden with alpha 0. Its offset of (2, 1)
            // nudges it under the sword sprite.
            Program.game.xRenderMaster.RegisterShadowLayer(xSwordShadow, 60);
            xSwordShadow.fAlpha = 0f;
            xSwordShadow.v2Offset.X += 2f;
            xSwordShadow.v2Offset.Y += 1f;
        }

        /// <summary>
        /// Sets the aggro radius to 1000, which in practice makes the echo engage anywhere in the
        /// room.
        /// </summary>
        public override void MakeAgressive()
        {
            this.fAggroDistance = 1000f;
        }

        /// <summary>
        /// Besides the base handling, it switches the lock-on to the taunter at once instead of
        /// waiting for the next target search.
        /// </summary>
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            xPlayerLockedOnto = xTauntSource;
        }

        /// <summary>
        /// Sets up the spawn sequence, but only once the local player is initialised to the server;
        /// otherwise the echo keeps its default Chillin state. The body is hidden and combat
        /// colliders stay off until spawn frame 60. Sword animation 100 or 101 is chosen by which
        /// side the main character stands on, and 101 also turns the body to animation 1 to face
        /// left.
        /// </summary>
        public override void OnCreation()
        {
            if (!CAS.LocalPlayer.bInitializedToServer)
                return;

            this.xOwner.xRenderComponent.fAlpha = 0;
            xOwner.bSyncAnimationWithServer = false;
            this.enCurrentAction = Action.Spawning;
            this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            if (Program.game.xGameSessionData.xMainCharacter != null)
            {
                if (Program.game.xGameSessionData.xMainCharacter.xEntity.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
                    this.xSwordARC.SwitchAnimation(100);
                else
                    this.xSwordARC.SwitchAnimation(101);
            }
            else
                this.xSwordARC.SwitchAnimation(100);

            if (this.xSwordARC.iActiveAnimation == 101)
                this.xOwner.xRenderComponent.SwitchAnimation(1);
        }


        /// <summary>
        /// Everytime the boss gets killed.
        /// </summary>
        /// <param name="xKillingAP"></param>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only the host decides the death. It computes a direction away from the killer, runs
            // Kill locally, and sends instruction 0 with the X and Y so that clients call Kill
            // with the same vector. Kill rescales the vector to length 2.5, so only its direction
            // decides where the sword flies.
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2FlyDir = Utility.Normalize(this.xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);

                float fMul = xKillingAP.xStats.fDamageModifier;

                if (fMul > 1.2f)
                    fMul = 1.2f;

                v2FlyDir *= fMul;

                this.Kill(v2FlyDir);

                SendClientInstruction(0, v2FlyDir.X, v2FlyDir.Y);
            }
        }

        /// <summary>
        /// Starts the death sequence. It stops the ambient sound, clears game-over tips and shield
        /// leniency, launches the sword as a separate effect, makes the body non-colliding and
        /// unsynced, and marks the owner defeated. The bGonnaDie guard turns a second call into a
        /// no-op, which matters because both the host path and instruction 0 lead here.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie)
                return;

            if(cueIdleNoise != null)
                cueIdleNoise.Stop();
            Program.game.xSoundSystem.PlayCue("EchoOfMadness_Death", xOwner.xTransform);

            #region Remove tips that might be active
            Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Remove("GameOverHintXShield01");
            Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Remove("GameOverHintBEliteEcho01");

            // Swaps the defeat flag: the first-defeat flag is removed and the second one added, so
            // the session records this kill as the later stage.
            Program.game.xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID.B_Biff_DefeatedEcho);
            Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID.B_Biff_DefeatedEcho2);

            // Removes leniency the blink-slash may have granted to any player, even players this
            // echo was not targeting.
            foreach (PlayerView iter in Program.game.dixPlayers.Values)
            {
                iter.xEntity.RemoveShieldLeniency(this.xOwner);
            }


            #endregion

            this.iNextHardUpdate = 20000;


            

            if (this.xBlinkSlashTarget != null)
                this.xBlinkSlashTarget.bToBeDestroyed = true;

            // The death animation follows the facing: direction 1 uses 1000 and any other
            // direction uses 1001.
            if (this.xOwner.byAnimationDirection == 1)
                this.xOwner.xRenderComponent.SwitchAnimation(1000);
            else
                this.xOwner.xRenderComponent.SwitchAnimation(1001);

            v2FlyDir = v2FlyDir.SafeNormalized() * 2.5f;

            _Effect_MovingAnimatedWithCollision xFlyingSword;

            // The sword flies as its own moving effect along the 2.5-length vector. From here it
            // is animated only by the death branch of OnUpdate.
            xFlyingSword = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(this.xOwner.xTransform.v2Pos, 
                SortedAnimated.SortedAnimatedEffects._EnemyEffects_EchoDeathSword, v2FlyDir, 300, 40, 0.98f) );

            // Gives the sword a small ghost movement collider on the owner's current collision
            // layer, so it moves through the same space as the echo without blocking it.
            xFlyingSword.xCollisionComponent.AddMovementCollider(
                new SphereCollider(4, Vector2.Zero, xFlyingSword.xTransform, 10, xFlyingSword));
            xFlyingSword.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement,
                CollisionComponent.ColliderProperty.Ghost);
            xFlyingSword.xCollisionComponent.xMovementCollider.ibitLayers =
                this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;

            this.xDeathSwordEffect = xFlyingSword;

            // The sword starts 15 units above its ground position with upward speed -1.8. The
            // shadow takes over the sword's transform so it slides along the ground beneath it.
            xFlyingSword.xRenderComponent.v2OffsetRenderPos.Y = -15;
            this.fDeathSwordYSpeed = -1.8f;

            this.xSwordShadow.xTransform = xFlyingSword.xTransform;

            #region
            
            // The body loses its combat colliders and becomes a ghost, and any attack in progress
            // is cancelled, so a dying echo can neither be hit nor hit anything.
            this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);

            this.xOwner.xCollisionComponent.SetPropertyInGroup(
                CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

            this.v2RandMoveDir = v2FlyDir;
            this.xOwner.xAttackPhase.CancelPhase();

            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;


            this.xOwner.bDefeated = true;

            this.bGonnaDie = true;

            // Hides the held sword. UpdateSword would register it again, but the death branch
            // returns before UpdateSword is reached.
            this.xSwordARC.Unregister();

            #endregion

        }

        /// <summary>
        /// Changes the action, without doing anything more.
        /// </summary>
        /// <param name="enChangeTo"></param>
        private void ChangeAction(Action enChangeTo)
        {
            // Clears the sub-action too, but leaves iCounter alone and sends nothing to clients.
            this.enCurrentAction = enChangeTo;
            this.sSubAction = "";
        }

        /// <summary>
        /// Will return true if there is a conflict on the new attack and the old one.
        /// </summary>
        /// <param name="v2Target"></param>
        /// <returns></returns>
        public bool CheckAttackConflict(Vector2 v2Target)
        {
            // Returns true if another echo swiped within the last 60 frames, faced a different
            // direction, and aimed within 100 units of v2Target. For example, another echo swiped
            // 30 frames ago at (100,100) facing 1, this one faces 3 and targets (150,120): the
            // distance is about 53.9, so the result is true. Each echo of this enemy type is
            // assumed to carry this behaviour, since the cast result is used unchecked.
            List<Enemy> lieggs = Program.game.GetEnemiesOfType(EnemyCodex.EnemyTypes.TimeTemple_Echo, true);

            for (int i = 0; i < lieggs.Count; i++)
            {
                if (lieggs[i] == xOwner)
                    continue;

                EchoOfMadnessAI xOtherEcho = lieggs[i].xBehaviour as EchoOfMadnessAI;

                if (xOtherEcho.iFramesSinceLastSwipe <= 60)
                {
                    if (xOtherEcho.byRecentSwipDirection != this.xOwner.byAnimationDirection)
                    {
                        if (Vector2.Distance(xOtherEcho.v2RecentSwipeTarget, v2Target) < 100f)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Host-only encoder for message id 1: action as Int32, sub-action string, and whether
        /// clients should reset their counter. The field order matches the id 1 branch of
        /// OnAdvancedNetworkMessage.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage om = this.CreateMessage(false);
                om.Write((byte)1);
                om.Write((int)this.enCurrentAction);
                om.Write(this.sSubAction);
                om.Write(bResetCounter);
                this.SendMessage(om);
            }
        }

        /// <summary>
        /// Reacts only when the removed actor is the current lock-on target. If that player died,
        /// an elite mocks them with a random bubble (Next(3)+1 gives suffix 01 to 03; in arcade
        /// mode Next(2)+1 gives 01 to 02). Any blink-slash phase is cancelled locally, its marker
        /// destroyed, and instruction 5 tells clients to do the same.
        /// </summary>
        public override void PlayerRemovedFromPlay(WorldActor xActor)
        {
            if(xPlayerLockedOnto == xActor)
            {
                if (xActor.xBaseStats.iHP <= 0)
                {
                    if (CAS.GameMode != StateMaster.GameModes.RogueLike)
                    {
                        string sBubbleBase = "0" + (CAS.RandomInVisual.Next(3) + 1);
                        AddEliteChatBubble("EliteEchoChatBubbleKillPlayer" + sBubbleBase);
                    }
                    else
                    {
                        string sBubbleBase = "0" + (CAS.RandomInVisual.Next(2) + 1);
                        AddEliteChatBubble("EliteEchoChatBubbleKillPlayer_ArcadeMode" + sBubbleBase);
                    }
                }
                if ((int)enCurrentAction >= (int)Action.Elite_BlinkSlashPrepare)
                {
                    enCurrentAction = Action.Chillin;
                    if (xBlinkSlashTarget != null)
                        xBlinkSlashTarget.bToBeDestroyed = true;

                    SendClientInstruction(5);
                }

            }
            base.PlayerRemovedFromPlay(xActor);
        }

        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            // Scales max HP by 0.7 + 0.3 per player, so 1 player gives 1.0, 2 give 1.3 and 4 give
            // 1.9, then refills HP to the new maximum.
            xOwner.xBaseStats.fMaxHPMultiplier = 0.7f + iNumberOfPlayers * 0.3f;
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
        }

        /// <summary>
        /// Any landed attack resets the counter. An unshielded hit spawns a hit spark that follows
        /// the victim, raised by the echo's own virtual height. A perfect guard instead sets the
        /// counter to -45, which adds 45 frames of idling before the next attack.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            iCounter = 0;

            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1,
                           RenderMaster.SubRenderLayer.Unregistered));

                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10);
                }
            }
            else
            {

                if (xBaseStats.iPerfectGuardBonus > 0)
                {
                    this.iCounter = -45;

                    // Dojo elite: a perfect guard on the final slash (index at least Count-1,
                    // which is slash 3 of 3) cuts HP and base max HP to 1 on the host.
                    if (this.bDojoVersion_Elite)
                    {
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client
                            && iNumberOfBlinkSlashesDone >= lbyBlinkSlashDirs.Count - 1)
                        {
                            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iBaseMaxHP = 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The first byte selects the payload. 0 mirrors the start of a dash, 1 is a generic action
        /// change, 2 is the blink-slash plan. Each branch reads fields in the exact order the host
        /// wrote them, so any change has to be made on both sides.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte iDataID = msg.ReadByte();

            if(iDataID == 0)
            {
                // A null actor means the host's target is gone, so the client falls back to idle
                // instead of dashing.
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);

                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                    return;
                }

                // Position sync is turned off so the client can run the dash locally from the
                // direction, side, speed and flank flag that follow.
                xOwner.bSyncNetworkPosition = false;

                v2RandMoveDir = msg.ReadVector2();
                this.iSideToAttack = msg.ReadInt16();
                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = msg.ReadSingle();
                this.bFlankPlayerWithDash = msg.ReadBoolean();
                enCurrentAction = Action.DashingToTarget;
                iCounter = 0;
            }
            else if(iDataID == 1)
            {
                Action enNewAction = (Action)msg.ReadInt32();

                ChangeAction(enNewAction);
                sSubAction = msg.ReadString();
                if(msg.ReadBoolean())
                    this.iCounter = 0;
            }
            else if(iDataID == 2)
            {
                
                xOwner.bSyncNetworkPosition = false;
                Program.game.xSoundSystem.PlayCue("EchoOfMadness_MirrorImageStart", xOwner.xTransform.v2Pos);

                this.iNumberOfBlinkSlashesDone = 0;

                lbyBlinkSlashDirs.Clear();
                lbyBlinkPlayerChoices.Clear();

                // Rebuilds both parallel lists from (player, direction) pairs in the same order
                // the host wrote them. Lists left over from an earlier blink-slash are cleared
                // first.
                byte byNumberOfSlashes = msg.ReadByte();

                for (int i = 0; i < byNumberOfSlashes; i++)
                {
                    lbyBlinkPlayerChoices.Add(msg.ReadByte());
                    lbyBlinkSlashDirs.Add(msg.ReadByte());
                }


                // Slash 0 targets the first chosen player. The echo then drifts away from that
                // player at length 2, and the Prepare state slows the drift by 2% per frame.
                xPlayerLockedOnto = Program.game._Player_GetPlayerViewByNumber(lbyBlinkPlayerChoices[0]).xEntity;

                v2RandMoveDir = Utility.Normalize(xOwner.xTransform.v2Pos -
                    xPlayerLockedOnto.GetBelievedPosition(0.4f)) * 2f;
                enCurrentAction = Action.Elite_BlinkSlashPrepare;
                iCounter = 0;


                // The mark effect hangs 27 units above the targeted player and follows that
                // player's transform.
                this.xBlinkSlashTarget = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                            Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShortSwingMarkedDebuff,
                            RenderMaster.SubRenderLayer.AboveSorted));
                this.xBlinkSlashTarget.xRenderComponent.v2OffsetRenderPos.Y = -27;
                this.xBlinkSlashTarget.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;
            }

        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // Getting hit raises the aggro radius to at least 500, and leaves a larger value
            // unchanged.
            fAggroDistance = Math.Max(fAggroDistance, 500f);
        }

        /// <summary>
        /// Replays host decisions on clients. Only instructions 0 (fly vector) and 2 (minidash
        /// target) carry parameters in afParams.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if(byInstructionID == 0) // Kill!
            {
                Kill(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 1) // Deceleration!
            {
                // Instruction 1: a dash ended in a swipe. The speed boost, sub-action and flank
                // flag are cleared.
                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0f;
                sSubAction = "";
                enCurrentAction = Action.Chillin;

                this.bFlankPlayerWithDash = false;
            }
            else if (byInstructionID == 2) // Minidash!
            {
                xOwner.bSyncNetworkPosition = false;

                Vector2 v2Target = new Vector2(afParams[0], afParams[1]);

                // Sets the flat add so that base speed plus the add equals 1.5. The client then
                // aims from its own position at the host's target point.
                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 1.5f - xOwner.xBaseStats.fBaseMoveSpeed;
                v2RandMoveDir = Utility.Normalize(v2Target - xOwner.xTransform.v2Pos);
                enCurrentAction = Action.MiniDash;
                iCounter = 0;
            }
            else if (byInstructionID == 3) // Walkin!
            {
                // Instruction 3: approach phase. Position sync goes back on, since only the host
                // steers while walking.
                xOwner.bSyncNetworkPosition = true;
                this.enCurrentAction = Action.Walkin;
                this.xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0.5f;
            }
            else if (byInstructionID == 4) // No more walk in, minidash.
            {
                v2RandMoveDir = Vector2.Zero;
                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0f;
                sSubAction = "";
                enCurrentAction = Action.Chillin;
            }

            else if (byInstructionID == 5) // No more player, illusions off!
            {
                // Instruction 5 drops the target. If a blink-slash phase was running, sync comes
                // back and the marker is removed.
                xPlayerLockedOnto = null;

                if ((int)enCurrentAction >= (int)Action.Elite_BlinkSlashPrepare)
                {
                    xOwner.bSyncAnimationWithServer = true;
                    xOwner.bSyncNetworkPosition = true;
                    enCurrentAction = Action.Chillin;
                    if (xBlinkSlashTarget != null)
                        xBlinkSlashTarget.bToBeDestroyed = true;
                }
            }
            else if(byInstructionID == 6) // Elite, preslash.
            {
                // Instruction 6 mirrors the host's reappearance at the end of Invisible. It marks
                // the gameplay tips, removes invulnerability, grants shield leniency for the
                // current slash direction, snaps onto the target's position, and spawns fresh
                // decoys.
                enCurrentAction = Action.Elite_BlinkSlashPreSlash;
                iCounter = 0;
                Program.game.xSoundSystem.PlayCue("EchoOfMadness_DuoAppear", xOwner.xTransform);

                Program.game.xStateMaster.xGameOverControl.SetPreferredTips(
                    "GameOverHintBEliteEcho01", "GameOverHintXShield01");
                Program.game.xStateMaster.xGameOverControl.lsPreferredTipsSeen.Remove("GameOverHintBEliteEcho01");

                xOwner.xBaseStats.bUntargetable = false;
                xOwner.xBaseStats.bUltimateGuard = false;

                if (bPlayerTriedToEscape)
                {
                    AddEliteChatBubble("EliteEchoChatBubbleReappear01");
                    bPlayerTriedToEscape = false;
                }

                if (xPlayerLockedOnto is PlayerEntity)
                {
                    (xPlayerLockedOnto as PlayerEntity).AddShieldLeniency(lbyBlinkSlashDirs[iNumberOfBlinkSlashesDone], this.xOwner);
                }

                Vector2 v2ShieldDir = Utility.AnimationDirectionToVector2(lbyBlinkSlashDirs[iNumberOfBlinkSlashesDone]);

                xOwner.xTransform.SetBoth(xPlayerLockedOnto.xTransform.v2Pos);

                if (xBlinkSlashLeftShadow != null)
                    xBlinkSlashLeftShadow.bToBeDestroyed = true;
                if (xBlinkSlashRightShadow != null)
                    xBlinkSlashRightShadow.bToBeDestroyed = true;

                xBlinkSlashLeftShadow = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                    Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_EchoFakeImage,
                   RenderMaster.SubRenderLayer.Unregistered));
                xBlinkSlashLeftShadow.xRenderComponent.xTransform = xOwner.xTransform;
                xBlinkSlashLeftShadow.xRenderComponent.v2OffsetRenderPos.X -= 30;

                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(
                    xBlinkSlashLeftShadow.xRenderComponent, 10, 0.5f, 0f), true);

                xBlinkSlashRightShadow = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                    Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_EchoFakeImage,
                   RenderMaster.SubRenderLayer.Unregistered));
                xBlinkSlashRightShadow.xRenderComponent.xTransform = xOwner.xTransform;
                xBlinkSlashRightShadow.xRenderComponent.v2OffsetRenderPos.X += 30;
                xBlinkSlashRightShadow.xRenderComponent.AsAnimated().SwitchAnimation(1);

                Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(
                    xBlinkSlashRightShadow.xRenderComponent, 10, 0.5f, 0f), true);



                // Faces against the slash direction: a slash moving +X picks animation 3,
                // otherwise 2.
                xOwner.xRenderComponent.SwitchAnimation((ushort)(v2ShieldDir.X > 0 ? 3 : 2));

                // Catch-up budget: 80% of the network delay in frames, truncated. For example, a
                // delay of 10 frames gives 8 extra updates, which OnClientUpdate spends one per
                // frame. The render component skips the same number of frames.
                iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 0.8f);
                xOwner.xRenderComponent.iClientSkipFrames = iClientDelayToCover;

            }
            else if (byInstructionID == 7) // Elite, slashing.
            {
                
            }
            else if (byInstructionID == 8) // Elite, next same slash.
            {
                // Instruction 8 mirrors the host moving on to the next slash. A new marker is
                // spawned only if the next slash targets a different player than the last.
                iNumberOfBlinkSlashesDone ++;

                xPlayerLockedOnto = Program.game._Player_GetPlayerViewByNumber(lbyBlinkPlayerChoices[iNumberOfBlinkSlashesDone]).xEntity;


                if (lbyBlinkPlayerChoices[iNumberOfBlinkSlashesDone] != lbyBlinkPlayerChoices[iNumberOfBlinkSlashesDone - 1])
                {
                    this.xBlinkSlashTarget = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShortSwingMarkedDebuff,
                        RenderMaster.SubRenderLayer.AboveSorted));
                    this.xBlinkSlashTarget.xRenderComponent.v2OffsetRenderPos.Y = -27;
                    this.xBlinkSlashTarget.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;
                }

                enCurrentAction = Action.Elite_BlinkSlashInvisible;
                iCounter = 0;


                xOwner.bSyncNetworkPosition = false;

                // A 10-frame fade-out of body and sword, plus untargetable and ultimate guard,
                // covers the next Invisible phase.
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(
                    xOwner.xRenderComponent, 10, 1f, 0f), false);
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(
                    xSwordARC, 10, 1f, 0f), false);

                xOwner.xBaseStats.bUntargetable = true;
                xOwner.xBaseStats.bUltimateGuard = true;
            }

        }

        /// <summary>
        /// Dispatches on the first value of the animation event: 0 ends a slash or minidash, 1 and
        /// 2 set the sword's draw order, 200 starts the death effect and loot.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if(xIns.xEvent.afAlterableValues[0] == 0)
            {
                // Event 0 spawns the hitbox only on the host and only if event 1 put the sword
                // behind earlier. iMul mirrors it: facing 3 puts the radius-40 sphere 20 units to
                // the left, other facings 20 units to the right, with knockback pushing the same
                // way.
                if (this.bRenderSwordBehind && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    int iMul = 1;

                    if (this.xOwner.byAnimationDirection == 3)
                        iMul = -1;

                    _EnemySpells_ArbitraryCircularExplosion xExp = (_EnemySpells_ArbitraryCircularExplosion)
                     Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.TME_SlashForward, xOwner, xOwner.xTransform.v2Pos, false);

                    (xExp.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 40;
                    (xExp.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).xLocalTransform.v2Pos.X = 20 * iMul;
                    xExp.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers =
                        this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;


                    xExp.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                    xExp.xAttackPhasePlayer.xStats.fKnockBack = 10;
                    xExp.xAttackPhasePlayer.xStats.iBreakingPower = 3;
                    xExp.xAttackPhasePlayer.xStats.enKnockbackShieldRedistribution =
                        AttackStats.KnockbackShieldRedistribution.OnlyOnPerfectGuard;
                    xExp.xAttackPhasePlayer.xStats.fStrengthVersusShields = 1f;
                    xExp.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = new Vector2(iMul, 0f);
                    xExp.xAttackPhasePlayer.xStats.fArmorPenetration = 0.5f;

                    xExp.xAttackPhasePlayer.xOwner = xOwner;

                    // During a blink-slash the hit is mostly blocked by shields (strength 0.2
                    // instead of 1), and the game-over tips are queued so a death here explains
                    // shield use.
                    if (enCurrentAction == Action.Elite_BlinkSlashSlashing)
                    {
                        xExp.xAttackPhasePlayer.xStats.fStrengthVersusShields = 0.2f;

                        Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBEliteEcho01");
                        Program.game.xStateMaster.xGameOverControl.lsPreferredTipsSeen.Remove("GameOverHintBEliteEcho01");
                        Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintXShield01");
                    }
                }

                
                


                // Event 0 also ends a minidash before its speed decay would, and stops any drift.
                if (this.enCurrentAction == Action.MiniDash || this.enCurrentAction == Action.MiniDash_Homing)
                    this.enCurrentAction = Action.Chillin;

                bRenderSwordBehind = false;

                v2RandMoveDir = Vector2.Zero;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                bRenderSwordBehind = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                bRenderSwordBehind = false;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 200)
            {
                // Event 200 starts the distorted death effect. Loot drops here and bDropsAnyLoot
                // is cleared so it cannot drop a second time. The effect uses animation 1 when the
                // echo faced 3.
                xDeathEffect = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(this.xOwner.xTransform.v2Pos, 
                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_EchoDeathAnimation, RenderMaster.SubRenderLayer.Unregistered));

                Program.game._Enemy_DropLoot(this.xOwner);
                xOwner.bDropsAnyLoot = false;
                if (this.xOwner.byAnimationDirection == 3)
                    this.xDeathEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);

            }
        }

        public override void OnClientUpdate()
        {
            
            // While covering client delay, one extra update runs per frame to catch up on the 80%
            // of network delay set at instruction 6. The bInCatchUpUpdate flag stops the nested call from adding
            // more.
            if (iClientDelayToCover-- > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                this.OnUpdate();
                bInCatchUpUpdate = false;
            }

            this.OnUpdate();
        }


        /// <summary>
        /// No-op for non-elite echoes. Otherwise it attaches a red-on-black chat bubble with alpha
        /// 0.85 to the echo's transform.
        /// </summary>
        private void AddEliteChatBubble(string sTextID)
        {
            if (!bIsElite)
                return;

            Watchers.ArbitraryChatBubble xBubble = new Watchers.ArbitraryChatBubble(new Vector2(4, -20),
                        sTextID, true, 120, -1, false, false,
                        ChatbubbleRendercomponent.ChatTileSet.Regular, "DialogueSnippets");
            xBubble.cTextColor = Color.Red;
            xBubble.cBgColor = Color.Black;
            xBubble.fAlpha = 0.85f;
            xBubble.xAttachToThis = xOwner.xTransform;

            Program.game._EntityMaster_AddWatcher(xBubble, true);
        }

        /// <summary>
        /// Puts a freshly created echo into idle, visible at alpha 0.7 with animation sync on and
        /// the counter at 0. The sword idle animation is chosen by facing: direction 1 uses 0, any
        /// other direction uses 1.
        /// </summary>
        public void MakeReadyForSpitSpawn()
        {
            this.enCurrentAction = Action.Chillin;
            
            xOwner.bSyncAnimationWithServer = true;
            xOwner.xRenderComponent.SwitchAnimation(0);
            xOwner.xRenderComponent.fAlpha = 0.7f;
            iCounter = 0;

            if (xOwner.byAnimationDirection == 1)
                this.xSwordARC.SwitchAnimation(0);
            else
                this.xSwordARC.SwitchAnimation(1);
        }

        /// <summary>
        /// Keeps only the sword animating and copies the body's vertical render offset onto it, so
        /// the sword rises and falls with the body while something else drives the echo.
        /// </summary>
        public void SpitSpawnUpdate()
        {
            this.UpdateSword();
            xSwordARC.v2OffsetRenderPos.Y = xOwner.xRenderComponent.v2OffsetRenderPos.Y;
        }

        /// <summary>
        /// Each frame: lazy setup, counters, the escape check, spawn distortion, then one state
        /// branch. Spawning and death return early. The others fall through to apply v2RandMoveDir,
        /// turn the body toward the target, honour "Wait" and update the sword.
        /// </summary>
        public override void OnUpdate()
        {
            if(this.cueIdleNoise == null)
                this.cueIdleNoise = Program.game.xSoundSystem.PlayCue("EchoOfMadness_Ambient", xOwner.xTransform);

            if (this.v2StartPos == Vector2.Zero)
            {
                this.v2StartPos = this.xOwner.xTransform.v2Pos;

                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement,
                    CollisionComponent.ColliderProperty.Ghost);
            }

            iCounter++;
            iNextHardUpdate--;

            iFramesSinceLastSwipe++;

            #region Checking if the player escaped the far far away.

            // A blink-slash is cancelled when its target is gone or more than 9000 units away
            // vertically. For example, a player at Y 9500 against an echo at Y 200 is 9300 apart,
            // which cancels it.
            if (xBlinkSlashTarget != null)
            {
                if (xPlayerLockedOnto == null ||
                    MathHelper.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f).Y, this.xOwner.xTransform.v2Pos.Y) > 9000)
                {
                    this.enCurrentAction = Action.Chillin;

                    xBlinkSlashTarget.bToBeDestroyed = true;
                }
            }

            #endregion

            #region If he has just spawned, adjust his periodical distortion effect.
            // Spawn distortion fades as the counter runs down: fDistort = counter/70 + 0.2, so 49
            // gives 0.9 and 14 gives 0.4. At 0 it switches off with distort 0 and interval 100000.
            // The body's render component is assumed to be a PeriodicalDistortRC.
            if (iSpawnEffectCounter > 0)
            {
                this.iSpawnEffectCounter--;
                float fDistort = 0.5f;
                int iFrequency = 3;

                fDistort = iSpawnEffectCounter / 70f + 0.2f;

                if (iSpawnEffectCounter == 0)
                {
                    fDistort = 0f;
                    iFrequency = 100000;
                }


                (xOwner.xRenderComponent as PeriodicalDistortRC).fBaseDistort = fDistort;
                (xOwner.xRenderComponent as PeriodicalDistortRC).iBaseInterval = iFrequency;
                (xOwner.xRenderComponent as PeriodicalDistortRC).iRandomInterval = 0;
            }
            #endregion

            if (this.enCurrentAction == Action.Spawning) // Boss spawn effect here.
            {
                #region Light fire spawn effect
                // Flames appear only while the sword's spawn animation shows frame 13 or 14: one
                // particle on even counters, two on odd. Type B is picked one time in three. Each
                // starts at a random point of a 44x8 box rotated 23 degrees, with the base X
                // mirrored when facing 3, and drifts outward at 0.6 speed.
                int iFrame = this.xSwordARC.GetCurrentAnimation().iRenderedFrame;

                if (iFrame >= 13 && iFrame <= 14)
                {
                    Vector2 v2Base = new Vector2(2, -10);
                    Rectangle rectMain = new Rectangle(-22, -4, 44, 8);

                    if (xOwner.byAnimationDirection == 3)
                        v2Base.X *= -1;

                    int iNumberOfSpawns = (this.iCounter % 2 == 0) ? 1 : 2;

                    for (int i = 0; i < iNumberOfSpawns; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_EchoFlameParticleA;

                        if (CAS.RandomInVisual.Next(3) == 1)
                            enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_EchoFlameParticleB;

                        Vector2 v2RandOffset = Utility.RandomizePositionInsideRectangle(rectMain, CAS.RandomInVisual);

                        v2RandOffset = Utility.RotateDirectionVector(v2RandOffset, MathHelper.ToRadians(23));

                        _Effect_MovingAnimated xEff = Program.game._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(this.xOwner.xTransform.v2Pos, enEffect,
                            v2RandOffset.SafeNormalized() * 0.6f, 60, 0, new Vector2(0.93f)));

                        xEff.xRenderComponent.v2OffsetRenderPos = v2Base + v2RandOffset;
                        xEff.bMoveOffsetNotPosition = true;
                        xEff.xRenderComponent.fVirtualHeight = 3 + xOwner.xRenderComponent.fVirtualHeight;
                    }
                }

                // Spawn frame 44: the body fades in to alpha 0.7 over 30 frames, the distortion
                // countdown starts and elites greet. Frame 60 turns combat colliders and animation
                // sync on. Frame 76 ends spawning.
                if (this.iCounter == 44)
                {
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(
                        xOwner.xRenderComponent, 30, 0.7f, 0f), true);

                    this.iSpawnEffectCounter = 50;
                    if (CAS.GameMode != StateMaster.GameModes.RogueLike)
                        AddEliteChatBubble("EliteEchoChatBubble01");
                    else
                    {
                        string sBubbleBase = "0" + (CAS.RandomInVisual.Next(3) + 1);
                        AddEliteChatBubble("EliteEchoChatBubble_ArcadeMode" + sBubbleBase);
                    }

                }

                if (this.iCounter == 60)
                {
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);

                    xOwner.bSyncAnimationWithServer = true;
                }

                if (this.iCounter == 60 + 16)
                {
                    enCurrentAction = Action.Chillin;

                    // The idle threshold falls with difficulty: 110 - (d+1)*10, minus 20 more
                    // above 0. That gives 100 for d=0, 70 for d=1, 60 for d=2. Presetting iCounter
                    // to threshold-1 makes the first attack decision fire on the very next frame.
                    int iOffsetNeötralModeBeforeFirstAttack =
                        110 - (CAS.DifficultySetting + 1) * 10;

                    if (CAS.DifficultySetting > 0)
                        iOffsetNeötralModeBeforeFirstAttack -= 20;

                    iCounter = iOffsetNeötralModeBeforeFirstAttack - 1;

                    if (xOwner.byAnimationDirection == 1)
                        this.xSwordARC.SwitchAnimation(0);
                    else
                        this.xSwordARC.SwitchAnimation(1);
                }
                #endregion

                this.UpdateSword();
                return;
            }
            else if (this.bGonnaDie) // Whole bunch of death effects and such is happening here.
            {
                #region Making the 'sword' flying through
                // Sword arc: the offset starts at -15, velocity -1.8 rising by 0.13 per frame, so
                // it peaks after about 14 frames. Shadow scale is 1 - |offset|/40, floored at 0.4;
                // an offset of -20 gives 0.5. When the offset reaches 0 it lands, the shadow goes,
                // the landed animation plays, and the reference is dropped so this block stops.
                if (this.xDeathSwordEffect != null)
                {
                    this.xDeathSwordEffect.xRenderComponent.v2OffsetRenderPos.Y += this.fDeathSwordYSpeed;
                    this.fDeathSwordYSpeed += 0.13f;

                    this.xSwordShadow.fAlpha = 1f;
                    xSwordShadow.fScale = 1f - (MathHelper.Distance(
                        xDeathSwordEffect.xRenderComponent.v2OffsetRenderPos.Y, 0f) / 40f);

                    if (xSwordShadow.fScale < 0.4f)
                        xSwordShadow.fScale = 0.4f;

                    if (this.xDeathSwordEffect.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                    {
                        this.xDeathSwordEffect.xRenderComponent.v2OffsetRenderPos.Y = 0;
                        this.xSwordShadow.Unregister();

                        this.xDeathSwordEffect.xRenderComponent.AsAnimated().SwitchAnimation(1);

                        this.xDeathSwordEffect = null;
                    }
                }
                #endregion
                #region Death effect, making it distorted.
                // Runs only after event 200 created the death effect. The interval shrinks as 30 -
                // n/4 and the distortion grows as 0.1 + n/60*0.2; at n=40 that is 20 and about
                // 0.233. At 60 it calms to 0.1 and 4000 and the final animation plays (4 or 5 by
                // facing). At 90 the owner is destroyed.
                if (this.xDeathEffect != null)
                {
                    iDefeatedCounter++;

                    int iFrequency = 40;
                    float fDistort = 0.1f;

                    iFrequency = 30 - (iDefeatedCounter / 4);
                    fDistort = 0.1f + (((float)this.iDefeatedCounter / 60) * 0.2f);


                    if (iDefeatedCounter >= 60)
                    {
                        fDistort = 0.1f;
                        iFrequency = 4000;
                    }

                    (this.xDeathEffect.xRenderComponent as PeriodicalDistortRC).fBaseDistort = fDistort;
                    (this.xDeathEffect.xRenderComponent as PeriodicalDistortRC).iBaseInterval = iFrequency;

                    if (iDefeatedCounter == 60)
                    {
                        if (xOwner.byAnimationDirection == 1)
                            xDeathEffect.xRenderComponent.AsAnimated().SwitchAnimation(4);
                        else
                            xDeathEffect.xRenderComponent.AsAnimated().SwitchAnimation(5);
                    }
                    if(this.iDefeatedCounter == 90)
                    {
                        xOwner.bToBeDestroyed = true;
                    }
                }

                #endregion
                return;
            }
            else if (this.enCurrentAction == Action.Chillin)// Neutral mode.
            {
                // Clients never decide. They only animate the sword and wait for host messages.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) // Only the server handles logic.
                {
                    UpdateSword();
                    return;
                }

                int iOffsetNeötralModeBeforeFirstAttack = 
                    110 - (CAS.DifficultySetting + 1) * 10;

                if (CAS.DifficultySetting > 0)
                    iOffsetNeötralModeBeforeFirstAttack -= 20;

                // A pacified echo's counter is held at 0 each frame, so it never reaches the
                // threshold and never attacks.
                if (bPacified)
                    this.iCounter = 0;

                if (iCounter == iOffsetNeötralModeBeforeFirstAttack)
                {
                    // Elites may open with a blink-slash, but not twice in a row. It is forced the
                    // first time and a 50% roll after that.
                    if (this.bIsElite
                        && !this.bLastThingDoneWasSpecialAbility)
                    {
                        if (CAS.RandomInVisual.Next(2) == 0 || !this.bHasDoneBlinkSlash)
                        {
                            this.bHasDoneBlinkSlash = true;
                            this.bLastThingDoneWasSpecialAbility = true;

                            this.lbyBlinkSlashDirs.Clear();
                            this.lbyBlinkPlayerChoices.Clear();
                            this.iNumberOfBlinkSlashesDone = 0;

                            // Slash count: 3, +1 with more than one player, +2 above the lowest
                            // difficulty; two players on a harder setting gives 6. The dojo elite
                            // fixes it at 3.
                            byte byNumberOfSlashesToDo = 3;

                            if (CAS.NumberOfPlayers > 1)
                                byNumberOfSlashesToDo++;

                            if (CAS.DifficultySetting > 0)
                                byNumberOfSlashesToDo += 2;

                            if (this.bDojoVersion_Elite)
                                byNumberOfSlashesToDo = 3;

                            // Getting players sorted by number.
                            List<PlayerView> lxViews = Program.game._Players_GetPlayersSortedByNumber();

                            // Dead or locked players are removed. The i-- keeps the loop from
                            // skipping the element that slides into the freed index.
                            for (int i = 0; i < lxViews.Count; i++)
                            {
                                if (lxViews[i].xViewStats.bIsDead || lxViews[i].xEntity.bInLockedState)
                                {
                                    lxViews.RemoveAt(i--);
                                }
                            }

                            // With no eligible player, the counter drops by 15 and returns, so the
                            // same check runs again 15 frames later.
                            if (lxViews.Count == 0)
                            {
                                iCounter -= 15;
                                return;
                            }

                            // Each slash gets a player and a direction (1 or 3, 50% each). Without
                            // a player taunt the player is random per slash, so the same player
                            // can be picked repeatedly; a player taunter takes every slash.
                            for (int i = 0; i < byNumberOfSlashesToDo; i++)
                            {
                                if (this.xTauntSource == null 
                                    || !(this.xTauntSource is PlayerEntity)) // No taunt? Will randomize targets.
                                {
                                    lbyBlinkPlayerChoices.Add(lxViews[CAS.RandomInLogic.Next(lxViews.Count)].xEntity.byPlayerNumberOnServer);
                                }
                                else // Taunted? Will only select from the one who pulls.
                                {
                                    lbyBlinkPlayerChoices.Add((this.xTauntSource as PlayerEntity).byPlayerNumberOnServer);
                                }
                                lbyBlinkSlashDirs.Add((byte)((CAS.RandomInLogic.Next(2) == 0) ? 1 : 3));
                            }

                            // Faces away from the target's side before fading: animation 2 when
                            // facing 1, otherwise 3.
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 2 : 3));


                            this.xPlayerLockedOnto = Program.game._Player_GetPlayerViewByNumber(lbyBlinkPlayerChoices[0]).xEntity;

                            Program.game.xSoundSystem.PlayCue("EchoOfMadness_MirrorImageStart", xOwner.xTransform.v2Pos);

                            enCurrentAction = Action.Elite_BlinkSlashPrepare;
                            this.xBlinkSlashTarget = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                            Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShortSwingMarkedDebuff,
                            RenderMaster.SubRenderLayer.AboveSorted));

                            this.xBlinkSlashTarget.xRenderComponent.v2OffsetRenderPos.Y = -27;
                            this.xBlinkSlashTarget.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;

                            this.iCounter = 0;

                            v2RandMoveDir = Utility.Normalize(xOwner.xTransform.v2Pos -
                                xPlayerLockedOnto.GetBelievedPosition(0.4f)) * 2f;

                            // Message id 2 layout: the id, the count as a byte, then (player,
                            // direction) pairs. It matches the id 2 reader exactly.
                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) //  Sending message!
                            {
                                OutMessage om = CreateMessage(false);
                                om.Write((byte)2);
                                om.Write((byte)this.lbyBlinkPlayerChoices.Count);

                                for (int i = 0; i < byNumberOfSlashesToDo; i++)
                                {
                                    om.Write(lbyBlinkPlayerChoices[i]);
                                    om.Write(lbyBlinkSlashDirs[i]);
                                }

                                SendMessage(om);
                            }

                            return;
                        }
                    }
                    
                    // Target players randomly within range.
                    float fDistanceToTarget;
                    // Regular target pick: a random actor within aggro range, overridden by the
                    // taunter if that actor is within range. Joining the target's collider layer
                    // lets the echo collide with the target's layer.
                    this.xPlayerLockedOnto = FindTarget(TargetSearchParameters.Random, fAggroDistance, out fDistanceToTarget);

                    if (this.xTauntSource != null)
                    {
                        if (Vector2.Distance(this.xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                            this.xPlayerLockedOnto = this.xTauntSource;
                    }

                    if (xPlayerLockedOnto != null)
                    {
                        this.v2RandMoveDir = Vector2.Zero;

                        this.xOwner.xCollisionComponent.ChangeColliderLayer(xPlayerLockedOnto.xCollisionComponent.ibitCurrentColliderLayer);
                    }

                    else
                    {
                        // No target found: retry the pick in 15 frames.
                        iCounter -= 15;
                    }


                }


                // 20 frames after the threshold the echo starts walking at +0.5 speed and tells
                // clients with instruction 3. Without a target the counter is set to 60 and the
                // Walkin branch falls back to idle on the next frame.
                if (this.iCounter >= iOffsetNeötralModeBeforeFirstAttack + 20)
                {
                    SendClientInstruction(3);

                    enCurrentAction = Action.Walkin;
                    this.xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0.5f;

                    if (xPlayerLockedOnto == null)
                    {
                        this.iCounter = 60;
                        this.UpdateSword();
                        return;
                    }
                }
            }
            else if (this.enCurrentAction == Action.Walkin) // Approaching phase
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) // Only server handles logics.
                {
                    UpdateSword();
                    return;
                }

                // Walkin gives up and goes back to idle if the target disappears or gets more than
                // 100 units beyond the aggro radius.
                if (xPlayerLockedOnto == null) // Abort if there's no player
                {
                    this.iCounter = 0;
                    enCurrentAction = Action.Chillin;
                    UpdateSword();
                    return;
                }



                float fDistance = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);

                if (fDistance > fAggroDistance + 100) // Abort if they get too far away.
                {
                    this.iCounter = 0;
                    enCurrentAction = Action.Chillin;
                    UpdateSword();
                    return;
                }

                // Frames of buildup before a long dash: 140, or 75 above the lowest difficulty,
                // minus 30 for elites. A far target doubles the rate, so a normal echo reaches 140
                // in 70 frames.
                int iDistractTimeOffset = 140;

                if (CAS.DifficultySetting > 0)
                    iDistractTimeOffset = 75;

                if (bIsElite)
                    iDistractTimeOffset -= 30;


                // This is so he'll approach faster the further away he is from the player.
                iDashAttackBuildup++;
                if (fDistance > 200)
                    iDashAttackBuildup++;

                // Starts the long dash. The side is +1 when the player is left of the echo, so the
                // aim point lies 80 units past the player on the echo's own side. Player X 100
                // with echo X 200 gives an aim of X 180.
                if (iDashAttackBuildup >= iDistractTimeOffset)
                {
                    iDashAttackBuildup = 0;
                    this.bLastThingDoneWasSpecialAbility = false;

                    enCurrentAction = Action.DashingToTarget;
                    iCounter = 0;
                    this.iSideToAttack = (CAS.RandomInLogic.Next(2) == 0) ? 1 : -1;
                    iSideToAttack = (xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X) ? 1 : -1;

                    Vector2 v2TargetPos = xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Vector2(80 * iSideToAttack, 0f);

                    xOwner.xRenderComponent.SwitchAnimation((ushort)((this.iSideToAttack == 1) ? 2 : 3));

                    v2RandMoveDir = Utility.Normalize(v2TargetPos - xOwner.xTransform.v2Pos);
                    // Dash speed grows with distance, distance/35, less 0.5 when harder or elite;
                    // 175 units gives 5 or 4.5. The DashingToTarget branch decays it toward 1.
                    xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = fDistance / 35f +
                        ((CAS.DifficultySetting > 0 || this.bIsElite) ? -0.5f : 0f);

                    // Message id 0 layout: actor, direction, side as Int16, speed add, flank flag.
                    // This is the order the id 0 reader expects.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)  // Send a message~
                    {
                        OutMessage om = CreateMessage(false);
                        om.Write((byte)0); // DashingToTarget

                        Program.game._EntityMaster_WriteActor(om, xPlayerLockedOnto);
                        
                        om.Write(v2RandMoveDir);
                        om.Write((short)this.iSideToAttack);
                        om.Write(xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd);
                        om.Write(this.bFlankPlayerWithDash);

                        SendMessage(om);
                    }

                    return;
                }

                // Figureing out where to go towards to flank the player.
                int iFlankingSide = 1;
                // Flanking side is +1 when the player is right of the echo.
                if (xPlayerLockedOnto.GetBelievedPosition(0.4f).X < xOwner.xTransform.v2Pos.X)
                    iFlankingSide = -1;

                this.v2RandMoveDir = Utility.Normalize(
                    xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Vector2(30 + iFlankingSide, 0f) - xOwner.xTransform.v2Pos);

                // Point 30 units from the echo toward the player. It is only recorded as the swipe
                // target for conflict checks.
                Vector2 v2RandDestination = xOwner.xTransform.v2Pos + new Vector2(30 * iFlankingSide, 0f);


                // Flanking with a swipe.
                if (fDistance <= 40 && MathHelper.Distance(
                    xPlayerLockedOnto.GetBelievedPosition(0.4f).X, xOwner.xTransform.v2Pos.X) > 10
                    && MathHelper.Distance(
                    xPlayerLockedOnto.GetBelievedPosition(0.4f).Y, xOwner.xTransform.v2Pos.Y) < 5)
                {
                    // Chance to use the angled dash instead: 1 in 4, or 1 in 2 when harder or
                    // elite. Normal-difficulty non-elites are forced to swipe.
                    int iSwipeChance = 4;

                    if (CAS.DifficultySetting > 0 || this.bIsElite)
                        iSwipeChance = 2;

                    bool bAvoidSwipe = CAS.RandomInLogic.Next(iSwipeChance) == 0;

                    this.bLastThingDoneWasSpecialAbility = false;

                    // Not doing any angled dash on easier setting
                    if (CAS.DifficultySetting == 0 && !bIsElite)
                        bAvoidSwipe = false;

                    // Swiping with an animation slash first.
                    if (!bAvoidSwipe)
                    {
                        // A conflicting swipe is simply skipped this frame. Walkin goes on, and
                        // the minidash check below can still act.
                        if (!CheckAttackConflict(v2RandDestination))
                        {
                            
                            // The swipe itself is just idle with animation 10 or 11; the hitbox
                            // comes later from animation event 0. Instruction 4 stops the client's
                            // walk, and the recent-swipe fields warn other echoes.
                            v2RandMoveDir = Vector2.Zero;
                            enCurrentAction = Action.Chillin;
                            iCounter = 0;

                            xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0f;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)((iFlankingSide == 1) ? 10 : 11));
                            SendClientInstruction(4);
                            iFramesSinceLastSwipe = 0;
                            v2RecentSwipeTarget = v2RandDestination;
                            byRecentSwipDirection = xOwner.byAnimationDirection;
                        }
                    }
                        // Swiping with an angled dash.
                    else
                    {
                        // Angled dash: the side points at the player's far side, so the 80-unit
                        // aim carries the echo through the player. With the player at X 100 and
                        // the echo at X 80, the aim is X 180. The flank flag adds 30 frames to the
                        // dash and leaves red ghost images.
                        enCurrentAction = Action.DashingToTarget;
                        iCounter = 0;
                        this.iSideToAttack = xPlayerLockedOnto.GetBelievedPosition(0.4f).X > xOwner.xTransform.v2Pos.X ? 1 : -1;

                        Vector2 v2TargetPos = xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Vector2(80 * iSideToAttack, 0f);

                        xOwner.xRenderComponent.SwitchAnimation((ushort)((this.iSideToAttack == 1) ? 2 : 3));
                        this.bFlankPlayerWithDash = true;

                        v2RandMoveDir = Utility.Normalize(v2TargetPos - xOwner.xTransform.v2Pos);
                        xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = fDistance / 35f +
                            ((CAS.DifficultySetting > 0 || this.bIsElite) ? -0.5f : 0f);

                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)  // Send a message~
                        {
                            OutMessage om = CreateMessage(false);
                            om.Write((byte)0);
                            Program.game._EntityMaster_WriteActor(om, xPlayerLockedOnto);
                            om.Write(v2RandMoveDir);
                            om.Write((short)this.iSideToAttack);
                            om.Write(xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd);
                            om.Write(this.bFlankPlayerWithDash);
                            SendMessage(om);
                        }

                        return;
                    }
                }

                // Attacking with a side minidash if close enough.
                Vector2 v2MinidashTarget = xPlayerLockedOnto.GetBelievedPosition(0.4f) - new Vector2(iFlankingSide * 30, 0);
                float fBaimDistance = Vector2.Distance(v2MinidashTarget, xOwner.xTransform.v2Pos);

                int iNeededBuildupForQuickFire = 60 - ((CAS.DifficultySetting > 0) ? 30 : 0);

                if(bIsElite)
                    iNeededBuildupForQuickFire -= 20;

                if (iNeededBuildupForQuickFire < 20)
                    iNeededBuildupForQuickFire = 20;

                if (fBaimDistance < 40 && fBaimDistance > 25
                    && this.iDashAttackBuildup > iNeededBuildupForQuickFire
                    && !CheckAttackConflict(v2RandDestination))
                {
                    enCurrentAction = Action.MiniDash;
                    this.iCounter = 0;

                    // Halving the buildup rather than clearing it lets minidashes lead into a long
                    // dash sooner.
                    this.iDashAttackBuildup /= 2;

                    xOwner.xRenderComponent.SwitchAnimation((ushort)((iFlankingSide == 1) ? 10 : 11));
                    xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 1.5f - xOwner.xBaseStats.fBaseMoveSpeed;
                    v2RandMoveDir = Utility.Normalize(v2MinidashTarget - xOwner.xTransform.v2Pos);
                    // Instruction 2 sends the aim point, not the direction, and each client
                    // computes the direction from its own position.
                    SendClientInstruction(2, v2MinidashTarget.X, v2MinidashTarget.Y);

                    this.iFramesSinceLastSwipe = 0;
                    this.v2RecentSwipeTarget = v2RandDestination;
                    this.byRecentSwipDirection = xOwner.byAnimationDirection;
                    
                    return;
                }
            }
            else if (this.enCurrentAction == Action.MiniDash)
            {
                // No client check here: host and clients both decay the minidash speed by 5% per
                // frame. A 0.5 add falls below 0.05 after 45 frames, and then the echo returns to
                // idle.
                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd *= 0.95f;
                if (xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd < 0.05f)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                }
            }
            else if (this.enCurrentAction == Action.MiniDash_Homing)
            {
                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd *= 0.95f;
                if (xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd < 0.05f)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                }
            }
            else if (this.enCurrentAction == Action.DashingToTarget)
            {
                // Losing the target mid-dash goes straight back to idle, without the movement or
                // sword update.
                if (xPlayerLockedOnto == null)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                    return;
                }

                // Dash timeline: the trail ends at 60 (40 when harder, 20 less for "fint" or
                // elite), swiping stops 25 frames later, and the dash is forced to finish 20
                // frames after that (+30 with flank). A normal non-elite dash runs 60, 85, 105.
                int iCounterWhenStoppingTrail = 60 - ((CAS.DifficultySetting > 0) ? 20 : 0);

                if (this.sSubAction == "fint" || this.bIsElite)
                    iCounterWhenStoppingTrail -= 20;

                int iRetardAndSwipe = iCounterWhenStoppingTrail + 25;
                int iDoneDashingTime = iRetardAndSwipe + 20 + ((this.bFlankPlayerWithDash) ? 30 : 0);

                Vector2 v2AttackTarget = xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Vector2(40 * iSideToAttack, 0);

                Vector2 v2ApproachDirection = Utility.Normalize(v2AttackTarget - xOwner.xTransform.v2Pos);

                // The direction bends 5% per frame toward a point 40 units beside the target, so
                // the path curves after a moving player.
                this.v2RandMoveDir = Vector2.Lerp(this.v2RandMoveDir, v2ApproachDirection, 0.05f);

                // Any speed add above 1 decays by 4% per frame and is clamped at 1.
                if (xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd > 1f)
                {
                    xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd *= 0.96f;
                    if (xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd < 1f)
                    {
                        xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 1f;
                    }
                }
                if (iCounter < iRetardAndSwipe)
                {
                    if (this.bFlankPlayerWithDash && iCounter % 4 == 0)
                    {
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(
                            this.xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.Red));
                    }
                }

                float fDistance = Vector2.Distance(xOwner.xTransform.v2Pos,
                            xPlayerLockedOnto.GetBelievedPosition(0.4f));

                if (iCounter > iCounterWhenStoppingTrail)
                {
                    bool bDoSwipe = false;


                    // Swipe reach grows one unit per frame after the trail, so 10 frames past it
                    // allows 50. It also needs level alignment (X gap above 10, Y gap under 5).
                    // Otherwise the swipe is forced at the dash end time.
                    if (fDistance <= 40 + (iCounter - iCounterWhenStoppingTrail) && MathHelper.Distance(
                        xPlayerLockedOnto.GetBelievedPosition(0.4f).X, xOwner.xTransform.v2Pos.X) > 10 && MathHelper.Distance(
                        xPlayerLockedOnto.GetBelievedPosition(0.4f).Y, xOwner.xTransform.v2Pos.Y) < 5)
                    {
                        bDoSwipe = true;
                    }
                    else if (iCounter >= iDoneDashingTime)
                    {
                        bDoSwipe = true;
                    }
                    else
                    {
                        // While waiting, a plain dash stops. A flank dash moves straight at the
                        // aim point at a total speed of 4 (harder) or 2, until the swipe window
                        // ends.
                        if (!this.bFlankPlayerWithDash)
                            xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0f;
                        else
                        {
                            xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd =
                                ((CAS.DifficultySetting > 0) ? 4f : 2f) - xOwner.xBaseStats.fBaseMoveSpeed;
                            if (iCounter >= iRetardAndSwipe)
                                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0;
                            this.v2RandMoveDir = v2ApproachDirection;
                        }
                    }

                    // Swipe point is 30 units ahead in the current facing.
                    Vector2 v2BaseSwipePoint = xOwner.xTransform.v2Pos +
                        Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 30;

                    // Only the host commits a swipe, and only when no other echo conflicts. A
                    // blocked swipe leaves the dash running and is tried again next frame.
                    if (bDoSwipe && (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && !CheckAttackConflict(v2BaseSwipePoint)))
                    {
                        this.sSubAction = "";
                        int iLeanDirection = xPlayerLockedOnto.GetBelievedPosition(0.4f).X < xOwner.xTransform.v2Pos.X ? -1 : 1;

                        enCurrentAction = Action.Chillin;
                        iCounter = 0;

                        xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0f;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)((iLeanDirection == 1) ? 6 : 7));
                        SendClientInstruction(1);

                        this.bFlankPlayerWithDash = false;

                        iFramesSinceLastSwipe = 0;
                        v2RecentSwipeTarget = v2BaseSwipePoint;
                        this.byRecentSwipDirection = xOwner.byAnimationDirection;
                    }
                }
            }
            else if (this.enCurrentAction == Action.Elite_BlinkSlashPrepare)
            {
                // Fade out over 60 frames (40 when harder): body alpha from 0.7 and sword from 1,
                // while the drift slows by 2% per frame. At the end the echo is parked off-field,
                // untargetable, under ultimate guard and without combat colliders.
                int iPrepareTime = 60;

                if (CAS.DifficultySetting > 0)
                    iPrepareTime = 40;

                this.v2RandMoveDir *= 0.98f;

                this.xOwner.xRenderComponent.fAlpha = 0.7f - iCounter / (float)iPrepareTime;
                this.xSwordARC.fAlpha = 1f - iCounter / (float)iPrepareTime;

                if (iCounter == iPrepareTime)
                {
                    enCurrentAction = Action.Elite_BlinkSlashInvisible;
                    iCounter = 0;
                    xOwner.xTransform.SetBoth(new Vector2(-100, -100));

                    if (bDojoVersion_Elite)
                        xOwner.xTransform.SetBoth(new Vector2(-100, 9000));

                    xOwner.xBaseStats.bUntargetable = true;
                    xOwner.xBaseStats.bUltimateGuard = true;

                    xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                }
            }
            else if (enCurrentAction == Action.Elite_BlinkSlashInvisible)
            {
                // After 30 invisible frames the host reappears. It tells clients with instruction
                // 6, grants the target shield leniency for this slash's direction, joins the
                // target's collider layer and snaps onto the target's predicted position.
                int iInvisibilityTime = 30;

                bool bIsHost = CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client
                    || xPlayerLockedOnto == CAS.LocalPlayer.xEntity;

                bIsHost = true;
                // Executes the move.
                if (iCounter == iInvisibilityTime && 
                    CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    SendClientInstruction(6);
                    enCurrentAction = Action.Elite_BlinkSlashPreSlash;
                    iCounter = 0;
                    Program.game.xSoundSystem.PlayCue("EchoOfMadness_DuoAppear", xOwner.xTransform);

                    if (!bIsHost)
                    {
                        xOwner.bSyncNetworkPosition = true;

                        xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 2f - xOwner.xBaseStats.fMovementSpeed;
                    }

                    if (xPlayerLockedOnto is PlayerEntity)
                    {
                        (xPlayerLockedOnto as PlayerEntity).AddShieldLeniency(lbyBlinkSlashDirs[iNumberOfBlinkSlashesDone], this.xOwner);
                    }

                    xOwner.xCollisionComponent.ChangeColliderLayer(xPlayerLockedOnto.xCollisionComponent.ibitCurrentColliderLayer);

                    Vector2 v2ShieldDir = Utility.AnimationDirectionToVector2(lbyBlinkSlashDirs[iNumberOfBlinkSlashesDone]);

                    xOwner.xTransform.SetBoth(xPlayerLockedOnto.GetBelievedPosition(0.4f));

                    if (bPlayerTriedToEscape)
                    {
                        AddEliteChatBubble("EliteEchoChatBubbleReappear01");
                        bPlayerTriedToEscape = false;
                    }

                    // Old decoys are destroyed before new ones are made, so at most one pair
                    // exists. Both follow the echo 30 units left and right and fade in to 0.5, and
                    // the right one is mirrored with animation 1.
                    if (xBlinkSlashLeftShadow != null)
                        xBlinkSlashLeftShadow.bToBeDestroyed = true;
                    if (xBlinkSlashRightShadow != null)
                        xBlinkSlashRightShadow.bToBeDestroyed = true;

                    xBlinkSlashLeftShadow = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_EchoFakeImage,
                       RenderMaster.SubRenderLayer.Unregistered));
                    xBlinkSlashLeftShadow.xRenderComponent.xTransform = xOwner.xTransform;
                    xBlinkSlashLeftShadow.xRenderComponent.v2OffsetRenderPos.X -= 30;

                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(
                        xBlinkSlashLeftShadow.xRenderComponent, 10, 0.5f, 0f), true);

                    xBlinkSlashRightShadow = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_EchoFakeImage,
                       RenderMaster.SubRenderLayer.Unregistered));
                    xBlinkSlashRightShadow.xRenderComponent.xTransform = xOwner.xTransform;
                    xBlinkSlashRightShadow.xRenderComponent.v2OffsetRenderPos.X += 30;
                    xBlinkSlashRightShadow.xRenderComponent.AsAnimated().SwitchAnimation(1);

                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(
                        xBlinkSlashRightShadow.xRenderComponent, 10, 0.5f, 0f), true);



                    // Faces against the slash direction: a slash moving +X picks animation 3,
                    // otherwise 2.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(v2ShieldDir.X > 0 ? 3 : 2));
                }
            }
            else if (enCurrentAction == Action.Elite_BlinkSlashPreSlash)
            {
                bool bIsHost = CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client
                    || xPlayerLockedOnto == CAS.LocalPlayer.xEntity;

                Vector2 v2ShieldDir = Utility.AnimationDirectionToVector2(lbyBlinkSlashDirs[iNumberOfBlinkSlashesDone]);

                bIsHost = true;

                // Timing: slow-in 30 (15 when harder) and strike at 75 (45 when harder). Until
                // strike minus slow-in the echo eases 40% per frame onto the player; after that it
                // eases toward a point 30 units along the slash direction.
                int iSlowIn = 30;

                if (CAS.DifficultySetting > 0)
                    iSlowIn = 15;

                
                int iUnstunForAttack = 45 + iSlowIn;
                
                if (CAS.DifficultySetting > 0)
                    iUnstunForAttack = 30 + iSlowIn;

                if (bIsHost)
                {
                    Vector2 v2Target = xPlayerLockedOnto.GetBelievedPosition(0.4f);

                    if (iCounter > iUnstunForAttack - iSlowIn)
                    {
                        v2Target += v2ShieldDir * 30;
                    }
                    
                    xOwner.xTransform.v2Pos = Vector2.Lerp(xOwner.xTransform.v2Pos, v2Target, 0.4f);
                }

                // At strike minus slow-in the decoys are handed fresh transforms so they stop
                // following the echo. The echo becomes hittable again, the decoy on the slash side
                // is destroyed and the other fades out.
                if (iCounter == iUnstunForAttack - iSlowIn)
                {
                    // Removing this to prevent weird behaviour.
                    xBlinkSlashRightShadow.xRenderComponent.xTransform =
                            new TransformComponent(xBlinkSlashRightShadow.xRenderComponent.xTransform.v2Pos);
                    xBlinkSlashLeftShadow.xRenderComponent.xTransform =
                            new TransformComponent(xBlinkSlashRightShadow.xRenderComponent.xTransform.v2Pos);

                    this.xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                    xOwner.xBaseStats.bUntargetable = false;
                    xOwner.xBaseStats.bUltimateGuard = false;

                    if (v2ShieldDir.X > 0)
                    {
                        xBlinkSlashRightShadow.bToBeDestroyed = true;
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(
                            xBlinkSlashLeftShadow.xRenderComponent, 10, xBlinkSlashLeftShadow, xBlinkSlashRightShadow.xRenderComponent.fAlpha, 0f), true);
                    }
                    else
                    {
                        xBlinkSlashLeftShadow.bToBeDestroyed = true;
                        Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(
                                xBlinkSlashRightShadow.xRenderComponent, 10, xBlinkSlashRightShadow, xBlinkSlashRightShadow.xRenderComponent.fAlpha, 0f), true);
                    }


                    // The echo jumps 30 units along the slash direction and fades back in over
                    // half the slow-in.
                    xOwner.xTransform.SetBoth(xOwner.xTransform.v2Pos + v2ShieldDir * 30);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(
                        xOwner.xRenderComponent, iSlowIn / 2, 0.7f, 0.5f), true);

                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(
                        xSwordARC, iSlowIn / 2, 1f), true);
                }

                // At strike time the echo leans toward the player and starts slashing. The marker
                // fades if this is the last slash or the next slash targets a different player.
                if (iCounter == iUnstunForAttack)
                {
                    this.sSubAction = "";
                    int iLeanDirection = xPlayerLockedOnto.GetBelievedPosition(0.4f).X < xOwner.xTransform.v2Pos.X ? -1 : 1;

                    enCurrentAction = Action.Elite_BlinkSlashSlashing;
                    iCounter = 0;

                    if (xBlinkSlashTarget != null)
                    {
                        if (iNumberOfBlinkSlashesDone >= lbyBlinkPlayerChoices.Count - 1 ||
                            lbyBlinkPlayerChoices[iNumberOfBlinkSlashesDone] != lbyBlinkPlayerChoices[iNumberOfBlinkSlashesDone + 1])
                        {
                            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(
                                xBlinkSlashTarget.xRenderComponent, 20, xBlinkSlashTarget, 1f, 0f), true);
                        }
                    }

                    xOwner.xRenderComponent.SwitchAnimation((ushort)((iLeanDirection == 1) ? 6 : 7));

                    
                }
            }
            else if (this.enCurrentAction == Action.Elite_BlinkSlashSlashing)
            {
                bool bIsHost = CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client
                    || xPlayerLockedOnto == CAS.LocalPlayer.xEntity;

                bIsHost = true;

                Vector2 v2ShieldDir = Utility.AnimationDirectionToVector2(lbyBlinkSlashDirs[iNumberOfBlinkSlashesDone]);

                // Keeps easing 40% per frame toward the point 30 units along the slash direction,
                // so the slash tracks a moving player.
                if (bIsHost)
                {
                    Vector2 v2Target = xPlayerLockedOnto.GetBelievedPosition(0.4f) + v2ShieldDir * 30;
                    xOwner.xTransform.v2Pos = Vector2.Lerp(xOwner.xTransform.v2Pos, v2Target, 0.4f);
                }

                // The slash resolves at frame 20, or 30 when the echo's time is slowed (warp below
                // 1).
                int iSlashAt = 20;

                if (xOwner.xRenderComponent.fPersistentTimeWarp < 1f)
                    iSlashAt = 30;

                if (iCounter == iSlashAt)
                {
                    // This is supposed to happen, both for client and host.
                    if (xPlayerLockedOnto is PlayerEntity)
                    {
                        (xPlayerLockedOnto as PlayerEntity).RemoveShieldLeniency(this.xOwner);
                    }

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // The host moves to the next slash. The || short-circuit keeps the player
                        // lookup from indexing past the list when every slash is done.
                        this.iNumberOfBlinkSlashesDone++;

                        xOwner.bSyncNetworkPosition = true;
                        xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0f;

                        if (this.iNumberOfBlinkSlashesDone >= lbyBlinkSlashDirs.Count ||
                            Program.game._Player_GetPlayerViewByNumber(lbyBlinkPlayerChoices[iNumberOfBlinkSlashesDone]) == null)
                        {
                            iCounter = 0;
                            enCurrentAction = Action.Chillin;
                            SendClientInstruction(5);
                        }
                        else // Next shield and blink slash.
                        {
                            // Next slash: instruction 8 tells clients, and the echo goes straight
                            // back to Invisible, skipping Prepare, with 10-frame fades and no
                            // combat colliders.
                            SendClientInstruction(8);
                            xPlayerLockedOnto = Program.game._Player_GetPlayerViewByNumber(lbyBlinkPlayerChoices[iNumberOfBlinkSlashesDone]).xEntity;


                            if (lbyBlinkPlayerChoices[iNumberOfBlinkSlashesDone] != lbyBlinkPlayerChoices[iNumberOfBlinkSlashesDone - 1])
                            {
                                this.xBlinkSlashTarget = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                                    Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShortSwingMarkedDebuff,
                                    RenderMaster.SubRenderLayer.AboveSorted));
                                this.xBlinkSlashTarget.xRenderComponent.v2OffsetRenderPos.Y = -27;
                                this.xBlinkSlashTarget.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;
                            }

                            enCurrentAction = Action.Elite_BlinkSlashInvisible;
                            iCounter = 0;


                            xOwner.bSyncNetworkPosition = false;

                            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(
                                xOwner.xRenderComponent, 10, 1f, 0f), false);
                            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(
                                xSwordARC, 10, 1f, 0f), false);

                            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                            xOwner.xBaseStats.bUntargetable = true;
                            xOwner.xBaseStats.bUltimateGuard = true;
                        }
                    }
                }
            }

            // Movement for every state that falls through, on clients as well, so their local
            // replay moves the echo too.
            xOwner.xTransform.v2Pos += this.v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;

            // Animating based on where the target is in relation to the boss.
            if (xPlayerLockedOnto != null)
            {
                // Swaps each animation for its mirror, even IDs when the player is to the right
                // and odd IDs to the left (0/1, 2/3, 4/5, and 10/11 only while homing). The tick
                // count is restored less one before Update, so the swapped animation carries on
                // from the same point.
                float fPassedTicksBeforeSwitch = xOwner.xRenderComponent.fPassedTicks;

                if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(0.4f).X)
                {
                    if (xOwner.xRenderComponent.iActiveAnimation == 1)
                        xOwner.xRenderComponent.SwitchAnimation(0);
                    else if (xOwner.xRenderComponent.iActiveAnimation == 3)
                        xOwner.xRenderComponent.SwitchAnimation(2);
                    else if (xOwner.xRenderComponent.iActiveAnimation == 5)
                        xOwner.xRenderComponent.SwitchAnimation(4);
                    else if (enCurrentAction == Action.MiniDash_Homing && xOwner.xRenderComponent.iActiveAnimation == 11)
                        xOwner.xRenderComponent.SwitchAnimation(10);

                    xOwner.xRenderComponent.fPassedTicks = fPassedTicksBeforeSwitch - 1;
                    xOwner.xRenderComponent.Update();
                }
                else
                {
                    if (xOwner.xRenderComponent.iActiveAnimation == 0)
                        xOwner.xRenderComponent.SwitchAnimation(1);
                    else if (xOwner.xRenderComponent.iActiveAnimation == 2)
                        xOwner.xRenderComponent.SwitchAnimation(3);
                    else if (xOwner.xRenderComponent.iActiveAnimation == 4)
                        xOwner.xRenderComponent.SwitchAnimation(5);
                    else if (enCurrentAction == Action.MiniDash_Homing && xOwner.xRenderComponent.iActiveAnimation == 10)
                        xOwner.xRenderComponent.SwitchAnimation(11);

                    xOwner.xRenderComponent.fPassedTicks = fPassedTicksBeforeSwitch - 1;
                    xOwner.xRenderComponent.Update();
                }
            }

            // A "Wait" sub-action skips the sword update while iCounter is negative. It clears
            // itself once the counter reaches 0.
            if (this.sSubAction == "Wait")
            {
                if (iCounter >= 0)
                    sSubAction = "";
                else
                    return;
            }

            UpdateSword();
        }

        /// <summary>
        /// Registers the sword again if needed, bobs it while the body idles, orders it in front of
        /// or behind the body, and keeps its animation matched to the body's.
        /// </summary>
        public void UpdateSword()
        {
            if (this.xSwordARC != null)
            {

                if (!xSwordARC.bRegistered)
                {
                    Program.game.xRenderMaster.RegisterSortedRenderComponent(xSwordARC);
                }

                float fRatio;
                float fOutput;

                // Idle bob: Y = 3cos(2pi c/120) - 2, moving between -5 and 1, and X = 2cos(2pi
                // c/140) - 1, moving between -3 and 1. The two periods differ, so the path repeats
                // only every 840 frames.
                if (xOwner.xRenderComponent.iActiveAnimation < 2)
                {
                    fRatio = (iCounter % 120) / 120f;
                    fOutput = (float)Math.Cos(fRatio * MathHelper.TwoPi);
                    xSwordARC.v2OffsetRenderPos.Y = fOutput * 3f - 2f;

                    fRatio = (iCounter % 140) / 140f;
                    fOutput = (float)Math.Cos(fRatio * MathHelper.TwoPi);
                    xSwordARC.v2OffsetRenderPos.X = fOutput * 2f - 1f;


                }
                else
                {
                    xSwordARC.v2OffsetRenderPos = Vector2.Zero;
                }

                // A virtual height 2 above or below the body decides whether the sword draws in
                // front of it or behind it.
                float iMod = 2;

                if (this.bRenderSwordBehind)
                    iMod = -2;

                xSwordARC.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + iMod;

                // Sword IDs under 50 copy the body's ID. When the body plays an action animation
                // (2 or higher) the sword is forced to the same ID. IDs 50 and 51 are idle
                // flourishes for body animations 0 and 1, swapped here to match the facing.
                if (xSwordARC.iActiveAnimation < 50 || xOwner.xRenderComponent.iActiveAnimation >= 2)
                    xSwordARC.SwitchAnimation(xOwner.xRenderComponent.iActiveAnimation);

                if (this.xSwordARC.iActiveAnimation >= 50) // Regular sword animations.
                {
                    float fPassedTicksBeforeSwitch = xSwordARC.fPassedTicks;

                    if (this.xSwordARC.iActiveAnimation == 50 && this.xOwner.xRenderComponent.iActiveAnimation == 1)
                    {
                        xSwordARC.SwitchAnimation(51);
                        xSwordARC.fPassedTicks = fPassedTicksBeforeSwitch - 1;
                    }
                    else if (this.xSwordARC.iActiveAnimation == 51 && this.xOwner.xRenderComponent.iActiveAnimation == 0)
                    {
                        xSwordARC.SwitchAnimation(50);
                        xSwordARC.fPassedTicks = fPassedTicksBeforeSwitch - 1;
                    }
                }

                // During action animations the sword copies the body's tick count, so both frames
                // stay in lockstep. While idle, each frame has a 1 in 56 chance to start the
                // flourish.
                if (xOwner.xRenderComponent.iActiveAnimation >= 2)
                {
                    xSwordARC.fPassedTicks = xOwner.xRenderComponent.fPassedTicks - 1;
                }
                else
                {
                    if (xSwordARC.iActiveAnimation < 50 && CAS.RandomInVisual.Next(56) == 0)
                        this.xSwordARC.SwitchAnimation((ushort)(this.xSwordARC.iActiveAnimation == 0 ? 50 : 51));
                }


                xSwordARC.Update();
            }
        }
    }
}
