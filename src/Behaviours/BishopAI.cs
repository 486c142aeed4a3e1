/*
 * Runs a boss made of many bishop instances that share one ruler. The ruler's UpdateMetaFlow
 * counts down and then picks an attack pattern. It recruits idle bishops from its pool through
 * GetAvailableFromPool and puts each into a frame-timed state in enCurrentAction, which OnUpdate
 * advances by one step per update. Bishops leave a pattern either by vanishing back into the pool
 * with DisappearInSmoke or by joining the roaming list, where they choose their own dash, javelin,
 * sword and fire attacks. Animation events reach OnAnimationCallback, which spawns the hitboxes
 * and projectiles. Non-client machines make the decisions and mirror them through numbered
 * SendClientInstruction calls that InstructionsFromServer replays. Pool, roaming list, active
 * patterns and fire timers live on xRulerBishop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    /// <summary>
    /// An instance is the ruler when xRulerBishop points at itself. The ruler owns the pool, the
    /// roaming list and the pattern state, and the other instances read and change that state
    /// through xRulerBishop.
    /// </summary>
    public class BishopAI : EnemyBehaviour
    {

        /// <summary>
        /// Values before Chillin name whole patterns that the ruler picks and records in
        /// lenActiveActions and lenLatestActionsDone. Values from Chillin on are per-bishop states
        /// held in enCurrentAction. States travel to clients as Int32, so their numeric values must
        /// match on both sides.
        /// </summary>
        public enum Action
        {
            Meta_BigScythe,
            Meta_SpearsFromBelow,
            Meta_SwordThrow,
            Meta_MultiRoam,
            Meta_MaxiSideJavelins, 
            Meta_MaxiSideJavelins_WithTimeFreeze,
            Meta_FireToss,
            Meta_MultiSlashSpawn,

            /// <summary>
            /// Given to the ruler by DisappearInSmoke_OnDeath when the boss dies.
            /// </summary>
            Meta_Dead,

            /// <summary>
            /// Pinned to 100 so that state numbers never collide with pattern numbers. It is also
            /// the state a client falls back to when the server's lock target arrives as null.
            /// </summary>
            Chillin = 100,
            Walkin,
            NormalAttack,
            TakingDamage,
            SpecialAttack,
            /// <summary>
            /// Idle in the pool. GetAvailableFromPool hands out only bishops in this state, and
            /// OnUpdate returns at once for non-ruler bishops in it.
            /// </summary>
            WaitingInPool,
            SpearOutOfGround_Prepare,
            SpearOutOfGround_Attack,
            SpearOutOfGround_WaitEnd,

            GiantScythe_PrepareLeftRight,
            GiantScythe_AttackLeftRight,
            GiantScythe_PrepareRightLeft,
            GiantScythe_AttackRightLeft,
            GiantScythe_WaitEnd,

            /// <summary>
            /// Used by the first thrower of a sword chain, which waits longer before throwing than
            /// the catchers that throw after it.
            /// </summary>
            Throw_GoingToThrow_FirstOne,
            Throw_GoingToThrow,
            Throw_Throwing,
            /// <summary>
            /// Claims a bishop as a catcher so that GetAvailableFromPool cannot hand it out again
            /// before the sword is thrown.
            /// </summary>
            Throw_ReservedForCatch,
            Throw_GoingToCatch,
            Throw_HasCaught,

            Javelin_Prepare,
            Javelin_Thrown,
            FireToss_Toss,

            Roaming_Waiting,

            Roaming_Repositioning,
            Roaming_Attack_Dabbing,
            Roaming_Attack_MovingIntoPosition,
            Roaming_Attack_PreSwingDash,
            Roaming_Attack_Swing,
            Roaming_Attack_Recover,

            Roaming_SwordThrow_GoingToThrow,
            Roaming_SwordThrow_Throwing,
            Roaming_SwordThrow_ReservedForCatch,
            Roaming_SwordThrow_Catching,
            Roaming_SwordThrow_AfterCatch,

            Roaming_Javelin_MovingIntoPosition,
            Roaming_Javelin_Throwing,
            Roaming_Javelin_Recovering,

            Roaming_FireToss_Throwing,
            Roaming_FireToss_Recovering,

            /// <summary>
            /// Entered when a roamer finds no target. OnUpdate has no branch for this state, so the
            /// bishop stays idle until another call changes its action.
            /// </summary>
            Roaming_PermaChill,
            /// <summary>
            /// Set by OnHitByAttack. The roam branch returns the bishop to Roaming_Waiting 60
            /// updates later.
            /// </summary>
            Roaming_InHit,
            /// <summary>
            /// Set by SetAsRoamingInCutscene. OnUpdate has no branch for this state, so the bishop
            /// stands still until its action is changed from outside.
            /// </summary>
            Roaming_InCutscene,

            MultiSlash_Prepare,
            MultiSlash_DuringSpawn,
            MultiSlash_End

        }

        /// <summary>
        /// Per-player counts of dash-attack swings that hit or were shielded. Both dictionaries are
        /// static, so every bishop adds to and reads the same counts, which OnAttackHit uses to
        /// decide on the game-over hint.
        /// </summary>
        public static Dictionary<PlayerView, int> dxiShieldedDashAttacks = new Dictionary<PlayerView, int>();
        public static Dictionary<PlayerView, int> dxiHitDashAttacks = new Dictionary<PlayerView, int>();

        

        /// <summary>
        /// Frame counter for the current state. Most transitions reset it to 0, and OnUpdate
        /// increments it before checking states, so a test such as iCounter == 30 passes on the
        /// 30th update after the reset. A negative start adds that many frames of delay.
        /// </summary>
        public int iCounter;

        /// <summary>
        /// Starts at 200. It becomes 1000 in the RogueLike mode or after MakeAgressive, and at
        /// least 500 once the bishop has been hit.
        /// </summary>
        public float fAggroDistance = 200;

        /// <summary>
        /// Slashes left in the giant scythe pattern. It starts at 3 and drops by one per slash, and
        /// the side alternates after each slash.
        /// </summary>
        public int iScytheSlashesToDo;

        /// <summary>
        /// Extra wait added to the roaming sword throw; where it is used, it is capped at 12
        /// frames.
        /// </summary>
        public int iDelayOfWorstClient;

        /// <summary>
        /// Multi-slash bishops still to spawn. It is counted down once per spawn, and the pattern
        /// ends when it reaches 0 and no attacker is still closing in.
        /// </summary>
        public int iMultiSlashToDo;

        /// <summary>
        /// Set on bishops spawned for the multi-slash. They vanish after their single swing or
        /// javelin instead of staying to roam.
        /// </summary>
        public bool bDisappearAfterRoamingAction;

        /// <summary>
        /// Side of the arena used for the last multi-slash spawn. In multiplayer it alternates
        /// between -1 and 1; 0 lets any of the four corners be drawn.
        /// </summary>
        public int iLastMultislashSpawnDir;
        /// <summary>
        /// Round-robin index into the living players for multi-slash targets. The modulo by the
        /// player count keeps it in range even after the byte wraps past 255.
        /// </summary>
        public byte byLastMultislashTarget;

        /// <summary>
        /// Throws left in this bishop's sword chain. Each catcher receives its thrower's value
        /// minus one, so a chain started at 3 runs three generations, and CatchThrownSword throws
        /// again only while this value is above 0.
        /// </summary>
        public int iThrowsLeftToDo;

        /// <summary>
        /// Generation of this bishop in the sword chain. Callback 5 throws max(1, 3 - 2 *
        /// iThrowsDone) swords, which is 3 for the first thrower and 1 for every later one.
        /// </summary>
        public int iThrowsDone;

        /// <summary>
        /// Times the random pattern bag has been refilled. More than 1 refill (with HP at or below
        /// 90%) adds fire toss, and more than 2 refills (with HP at or below 80%) adds multi-slash.
        /// More than 2 also keeps one roamer during the scythe, and more than 3 adds the closing
        /// javelin to the multi-slash.
        /// </summary>
        public int iPatternResets;

        /// <summary>
        /// Starting at -1 makes the first scripted pick (-1 + 1) % 5 = 0, which is the scythe.
        /// </summary>
        public int iLastChosenAction = -1;

        /// <summary>
        /// Client-side gap between the server's swing start position and the local one. The swing
        /// closes a quarter of it each frame instead of snapping.
        /// </summary>
        public Vector2 v2PositionDiffToRecover = Vector2.Zero;

        /// <summary>
        /// Frames left for each active fire. Only the ruler's list is used: it is counted down in
        /// the ruler's OnUpdate and caps roaming fire tosses at six.
        /// </summary>
        public List<int> liActiveFires = new List<int>();

        /// <summary>
        /// Patterns still running. Only the ruler's set matters, and it is read through
        /// IsActionActive. Entries are added when a pattern is picked and removed by the bishops
        /// that finish it.
        /// </summary>
        public HashSet<Action> lenActiveActions = new HashSet<Action>();
        /// <summary>
        /// Parallel lists: entry i of the places list is where catcher i reappears and where sword
        /// i flies. Callback 5 or 10 (instruction 2 or 3 on clients) fills them, and callback 6 or
        /// 11 uses them.
        /// </summary>
        public List<Vector2> lv2ThrowSwordToThesePlaces = new List<Vector2>();
        public List<BishopAI> lxBishopsToGetSwords = new List<BishopAI>();

        /// <summary>
        /// Reusable marker shown over the locked player's transform before a dash attack. It is
        /// faded out when the swing starts or when the bishop vanishes.
        /// </summary>
        public SortedAnimated xTargetIndicator;
        public bool bTargetIndicatorShown;

        /// <summary>
        /// Points the next fire spit aims at. Callback 12 fires one spit per point and then empties
        /// the list.
        /// </summary>
        public List<Vector2> lv2TossFireHere = new List<Vector2>();
        /// <summary>
        /// Pattern history, newest first, at most five entries. CurrentMetaAction reads the head,
        /// and random picks avoid repeating either of the first two.
        /// </summary>
        private List<Action> lenLatestActionsDone = new List<Action>();
        /// <summary>
        /// Bag for random picks. Each pick removes its entry, and an empty bag is refilled with the
        /// unlocked patterns.
        /// </summary>
        private List<Action> lenPatternsLeftToChooseFrom = new List<Action>();
        /// <summary>
        /// Makes the first sword of this bishop's next throw go straight at the first entry of
        /// _Enemy_GetTargetList. The flag is cleared after one throw.
        /// </summary>
        public bool bAimForPlayerInThrow;
        /// <summary>
        /// Next ID in a reserved block of spell IDs, incremented per sword. Instruction 20 sends
        /// the block start, so clients number the same swords with the same IDs.
        /// </summary>
        public ushort iSpellIDSwordThrow;
        /// <summary>
        /// Thrower stored by Elmevo_PrepareThrows. Elmevo_ThrowPreparedSwords does nothing while it
        /// is null.
        /// </summary>
        private ElmevoAI xElmevoThrower;
        /// <summary>
        /// False during the scripted opening of scythe followed by sword throw, and set when the
        /// sword throw is first chosen. Below difficulty 3, roamers also stay passive until it is
        /// set.
        /// </summary>
        private bool bRandomPatternsFromNowOn;

        /// <summary>
        /// Every bishop, whether idle or busy, in reuse order. Only the ruler's list is used, and
        /// DisappearInSmoke moves a vanished bishop to its end.
        /// </summary>
        public List<BishopAI> lxBishopPool = new List<BishopAI>();
        public List<BishopAI> lxRoamingBishops = new List<BishopAI>();
        /// <summary>
        /// Reposition targets claimed by roamers still on their way. New targets within 32 units of
        /// a claim are rejected, and a claim is removed when its bishop arrives.
        /// </summary>
        public Dictionary<BishopAI, Vector2> dxv2BishopsRunningTo = new Dictionary<BishopAI, Vector2>();

        /// <summary>
        /// Owner of the shared state. A bishop whose field points at itself is the ruler.
        /// </summary>
        public BishopAI xRulerBishop;

        public bool bIsRoaming;

        public bool bHazardsWhileRoaming;

        /// <summary>
        /// Aim point of a pattern javelin, and in SetupForJavelinToss also the side the bishop
        /// faces.
        /// </summary>
        public Vector2 v2JavelinThrowTarget = Vector2.Zero;

        /// <summary>
        /// Landing point of a roaming javelin jump. The bishop dashes there at 6 units per frame.
        /// </summary>
        public Vector2 v2JavelinJumpToTarget;

        public Vector2 v2NewPositionDuringRoam;

        /// <summary>
        /// When set, a bishop that finishes a spear, javelin or fire-toss pattern turns into a
        /// roamer instead of vanishing. Patterns set it only on their first recruit, and only while
        /// few bishops roam.
        /// </summary>
        public bool bMakeRoamingAfterCurrentAction;

        /// <summary>
        /// Raw damage taken since this roam began. After an attack, a non-ruler that has taken at
        /// least 2% of max HP flees if other roamers remain.
        /// </summary>
        public int iDamageTakenDuringThisRoam;

        /// <summary>
        /// Movement vector per frame, shared by repositioning, the approach, the swing slide and
        /// the javelin jump. The swing multiplies it by 0.9 each frame.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;

        /// <summary>
        /// Origin, target and length in frames of the short lerp dash that covers client delay
        /// before a swing.
        /// </summary>
        Vector2 v2PreSwingDashOrigin;
        Vector2 v2PreSwingDashTarget;
        int iPreSwingTime;

        int iTimeRoaming;
        /// <summary>
        /// Frames since a roamer last started an attack. Roamers read and reset the ruler's copy,
        /// and the dash attack sets it to -30 to push back the next attack.
        /// </summary>
        public int iTimeSinceFormalRoamingAction;

        /// <summary>
        /// Set by Kill. It blocks a second Kill and stops OnUpdate right after the counter step.
        /// </summary>
        bool bGonnaDie;

        public Action enCurrentAction = Action.Chillin;

        /// <summary>
        /// Checks the ruler's set whichever bishop it is called on.
        /// </summary>
        public bool IsActionActive(Action en)
        {
            return xRulerBishop.lenActiveActions.Contains(en);
        }

        /// <summary>
        /// Newest pattern in the history, or Chillin before the first pick. Javelin timing and
        /// javelin cleanup compare it against the side-javelin patterns.
        /// </summary>
        public Action CurrentMetaAction
        {
            get
            {
                if (lenLatestActionsDone.Count == 0)
                    return Action.Chillin;
                else return lenLatestActionsDone[0];
            }
        }

        private int iCurrentSpeed;

        /// <summary>
        /// Creates the entry at 1 on a player's first swing; later swings add one.
        /// </summary>
        public void AddToDashAttackCounter(PlayerView xPlayer, bool bShielded)
        {
            if (bShielded)
            {
                if (!dxiShieldedDashAttacks.ContainsKey(xPlayer))
                    dxiShieldedDashAttacks[xPlayer] = 1;
                else dxiShieldedDashAttacks[xPlayer]++;
            }
            else
            {
                if (!dxiHitDashAttacks.ContainsKey(xPlayer))
                    dxiHitDashAttacks[xPlayer] = 1;
                else dxiHitDashAttacks[xPlayer]++;
            }
        }

        /// <summary>
        /// Sub state sent along with SendAction. "Wait" is cleared at the end of OnUpdate once
        /// iCounter is no longer negative.
        /// </summary>
        public string sSubAction = "";

        /// <summary>
        /// While set, the ruler's countdown is frozen. Patterns that must finish before the next
        /// one set it, and their final step clears it again.
        /// </summary>
        bool bBlockMetaDecision;
        /// <summary>
        /// Updates left before the ruler picks its next pattern. Each pattern sets its own gap, for
        /// example 300 after spears and 600 after multi-roam.
        /// </summary>
        int iMetaDecisionCountDown;

        /// <summary>
        /// Swing sprite spawned by animation callback 0. It shares the owner's transform.
        /// </summary>
        public SortedAnimated xScytheEffect;

        /// <summary>
        /// Eleven lanes filled in OnCreation. For each lane, X holds the free position toward the
        /// left wall and Y the free position toward the right wall.
        /// </summary>
        private List<float> lfSideJavelinYPositions = new List<float>();
        private List<Vector2> lv2SideJavelinXPostions = new List<Vector2>();

        /// <summary>
        /// Set on a roamer placed by a cutscene. It takes no attack actions and makes one fixed
        /// reposition at iCounter 90.
        /// </summary>
        bool bPassiveInitialRoam;

        /// <summary>
        /// Spell ID reserved by the caller, so server and clients create the same javelin instance.
        /// </summary>
        public ushort iJavelinTossID;
        /// <summary>
        /// Facing for the roaming javelin: 1 when the target is to the right, 3 otherwise.
        /// </summary>
        public byte byDirForRoamingJavelinToss;

        /// <summary>
        /// First spell ID for this bishop's fire spits. Callback 12 increments it once per fire.
        /// </summary>
        public ushort iFireTossID;

        public bool IsRuler
        {
            get
            {
                return xRulerBishop == this;
            }
        }

        /// <summary>
        /// Forwards to the ruler and returns the first WaitingInPool bishop, or null when every
        /// bishop is busy. Callers must change the returned bishop's state at once, or the next
        /// call returns the same one. Scanning from the front picks the bishop idle longest,
        /// because vanished bishops are moved to the end.
        /// </summary>
        public BishopAI GetAvailableFromPool()
        {
            if (!IsRuler)
                return xRulerBishop.GetAvailableFromPool();
            else
            {
                for (int i = 0; i < lxBishopPool.Count; i++)
                {
                    if (lxBishopPool[i].enCurrentAction == Action.WaitingInPool)
                        return lxBishopPool[i];
                }
                return null;
            }
        }

        /// <summary>
        /// Elmevo throwing in place of the ruler: one bishop from the pool is reserved to catch
        /// a sword at each target, and the sword IDs are reserved for Elmevo_ThrowPreparedSwords.
        /// </summary>
        public void Elmevo_PrepareThrows(ElmevoAI xElmevo, PlayerView xView, Vector2[] av2Targets)
        {
            // Kept so that the later Elmevo_ThrowPreparedSwords call knows where the swords start.
            xElmevoThrower = xElmevo;
            lv2ThrowSwordToThesePlaces.Clear();
            lxBishopsToGetSwords.Clear();
            // One consecutive ID is reserved per target up front. If the pool runs out, the loop
            // returns early and the rest of the block is not used.
            iSpellIDSwordThrow = ISpellInstance.iIDPool;
            ISpellInstance.iIDPool += (ushort)av2Targets.Length;
            Vector2 v2Offset = new Vector2(0, -12);
            foreach (Vector2 v2Target in av2Targets)
            {
                BishopAI xCatcher = GetAvailableFromPool();
                if (xCatcher == null)
                    return;
                // Claiming the catcher right away keeps the next GetAvailableFromPool call from
                // returning the same bishop.
                xCatcher.enCurrentAction = Action.Throw_ReservedForCatch;
                if (xView != null)
                    xCatcher.xPlayerLockedOnto = xView.xEntity;
                lv2ThrowSwordToThesePlaces.Add(v2Target);
                lxBishopsToGetSwords.Add(xCatcher);
                Vector2 v2ThrowDir = Utility.Normalize(v2Target - xElmevo.xOwner.xTransform.v2Pos);
                // Particle j moves at 1.4 * j units per frame along the throw direction, so the
                // ten particles spread into a line that previews the path.
                for (int j = 0; j < 10; j++)
                {
                    _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xElmevo.xOwner.xTransform.v2Pos + v2Offset, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, v2ThrowDir * j * 1.4f, 24, 12, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
                    xEffect.xRenderComponent.fScale = 0.4f;
                }
            }
            Program.game.xSoundSystem.PlayCue("Bishop_SwordThrow_Trajectory", xElmevo.xOwner.xTransform.v2Pos);
        }

        /// <summary>
        /// Throws the swords prepared by Elmevo_PrepareThrows from Elmevo to the waiting catchers.
        /// </summary>
        public void Elmevo_ThrowPreparedSwords()
        {
            // Does nothing without a prepared thrower. Bounding the loop by both lists keeps the
            // target and catcher indices paired.
            if (xElmevoThrower == null)
                return;
            Vector2 v2Offset = new Vector2(0, -12);
            for (int i = 0; i < lv2ThrowSwordToThesePlaces.Count && i < lxBishopsToGetSwords.Count; i++)
            {
                BishopAI xCatcher = lxBishopsToGetSwords[i];
                // The catcher jumps to its target and becomes visible and targetable, with a
                // faster appear effect (time warp 2). With 1 throw done and 0 left, its catch ends
                // the chain.
                xCatcher.enCurrentAction = Action.Throw_GoingToCatch;
                xCatcher.xOwner.xTransform.SetBoth(lv2ThrowSwordToThesePlaces[i]);
                xCatcher.iThrowsDone = 1;
                xCatcher.iThrowsLeftToDo = 0;
                xCatcher.xOwner.xRenderComponent.SwitchAnimation(2);
                xCatcher.MakeTargetable();
                xCatcher.CreateAppearEffect().xRenderComponent.AsAnimated().fAnimationTimeWarp = 2;

                // The sword starts 12 units above Elmevo with the catcher as xTargetBishop. Its
                // stats mirror those of the ruler's own sword throw in callback 6.
                BishopWeaponThrow_Straight xSword = Program.game._EntityMaster_AddSpellInstance(iSpellIDSwordThrow++, SpellCodex.SpellTypes._EnemySkill_BishopWeaponThrow_Straight, xElmevoThrower.xOwner, xElmevoThrower.xOwner.xTransform.v2Pos + v2Offset) as BishopWeaponThrow_Straight;
                xSword.v2Source = xSword.xTransform.v2Pos;
                xSword.xTargetBishop = xCatcher;
                Program.game.xSoundSystem.PlayCue("Bishop_SwordThrow_Throw", xSword.xTransform);
                xSword.xAttackPhasePlayer.xStats.iBaseDamage = xElmevoThrower.xOwner.xBaseStats.iATK;
                xSword.xAttackPhasePlayer.xStats.fArmorPenetration = 0.8f;
                xSword.xAttackPhasePlayer.xStats.fKnockBack = 30;
                xSword.xAttackPhasePlayer.xStats.bBreakBarrier = true;
                xSword.xAttackPhasePlayer.xStats.fKnockBackOnPerfectGuard = 14;
                xSword.xAttackPhasePlayer.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
                // Hits are treated as coming along the straight line from the sword's start to its
                // catcher.
                xSword.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = Utility.Normalize(xCatcher.xOwner.xTransform.v2Pos - xSword.v2Source);
                xSword.xAttackPhasePlayer.xStats.fStrengthVersusPerfectGuard = 1;
                xSword.xAttackPhasePlayer.xStats.fStrengthVersusShields = 2;
                xSword.fVelocity = 9;
            }
            // Cleared, so a repeat call finds nothing to throw.
            lv2ThrowSwordToThesePlaces.Clear();
            lxBishopsToGetSwords.Clear();
        }

        /// <summary>
        /// In the RogueLike mode aggro starts at 1000.
        /// </summary>
        public BishopAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                fAggroDistance = 1000;
        }

        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        public override void OnCreation()
        {
            // The owner's position and animation are not taken from server sync. Clients rebuild
            // them from the instructions this class sends.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            // The first pattern is picked 60 ruler updates after creation.
            iMetaDecisionCountDown = 60;

            Dictionary<ushort, Animation> dxAnims = new Dictionary<ushort, Animation>();

            Vector2 v2OffSet = new Vector2(0, 0);

            // Looping indicator animation 0. The effect is kept when it ends and starts invisible,
            // so it can be faded in and out again and again.
            dxAnims[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Bishop/Indicator"), new Vector2(7,0), 4, 1, 14, 26,
                0, 0, 11, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);

            xTargetIndicator = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 0, dxAnims));
            xTargetIndicator.xRenderComponent.fAlpha = 0;
            xTargetIndicator.bDestroyAtEnd = false;
            xTargetIndicator.xRenderComponent.fVirtualHeight = 100;

            // In local-only play its render component is unregistered.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.LocalOnly)
                xTargetIndicator.xRenderComponent.Unregister();

            float fJavelinHeight = 16;
            for (int i = 0; i < 11; i++)
            {
                // Lane i sits at y = 53 + 80 + 16 / 2 + 16 * i, so lane 0 is at 141 and lane 10 at
                // 301.
                float fJavelinYPos = 53 + 80 + fJavelinHeight / 2 + 16 * i;

                lfSideJavelinYPositions.Add(fJavelinYPos);

                // Two ray casts from x = 322 at that height find the last free point toward x = 0
                // and toward x = 600. The left result is stored as X and the right result as Y.
                lv2SideJavelinXPostions.Add(new Vector2(Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(new Vector2(322, fJavelinYPos), new Vector2(0, fJavelinYPos), 2, 4, 1).X,
                    Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(new Vector2(322, fJavelinYPos), new Vector2(600, fJavelinYPos), 2, 4, 1).X));
            }
        }

        /// <summary>
        /// Does nothing when already shown. Otherwise it attaches to the locked player's transform,
        /// so xPlayerLockedOnto must be set, then adds a fade-in and a scale-in watcher.
        /// </summary>
        public void FadeInTargetIndicator()
        {
            if (bTargetIndicatorShown)
                return;

            bTargetIndicatorShown = true;
            xTargetIndicator.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xTargetIndicator.xRenderComponent, 4, 1, 0), false);
            Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xTargetIndicator.xRenderComponent, 4, 1.4f, 0), false);
        }

        /// <summary>
        /// Does nothing when already hidden.
        /// </summary>
        public void FadeOutTargetIndicator()
        {
            if (!bTargetIndicatorShown)
                return;

            bTargetIndicatorShown = false;
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xTargetIndicator.xRenderComponent, 4, 1, 0), true);
        }
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only non-clients act. Whichever bishop died, the ruler runs Kill, and instruction 0
            // makes clients run it too.
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2 = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);

                float fDamageModifier = xKillingAP.xStats.fDamageModifier;

                if (fDamageModifier > 1.5f)
                    fDamageModifier = 1.5f;

                v2 *= fDamageModifier;

                xRulerBishop.Kill();
                xRulerBishop.SendClientInstruction(0);
            }
        }

        /// <summary>
        /// Runs once, guarded by bGonnaDie. It turns off combat collision, ghosts movement, cancels
        /// the current attack, stops the song, shakes the camera, closes the HP bar and blocks new
        /// patterns.
        /// </summary>
        public void Kill()
        {
            if (bGonnaDie)
                return;

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();

            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            bGonnaDie = true;

            CAS.SoundSystem.PlayInterfaceCue("Bishop_Defeated");

            CAS.SoundSystem.StopSong(180);
            CAS.Camera.SetShake(78);

            bBlockMetaDecision = true;
            ((xOwner as Boss).xHPRenderComponent as MiniBossHPRenderComponent).bForceClose = true;

            // Zooms in on the local player for the kill.
            Program.game.xRenderMaster.xCoolZoomControls.Enter(CAS.LocalPlayer.xEntity.xTransform.v2Pos, 30, 5, 50, 2, 0.3f, 0.1f, 0f);

            // Only pool bishops inside the 640 by 360 screen burst. Bishops parked at x = -10000
            // by DisappearInSmoke fail the check and are skipped.
            for (int i = 0; i < lxBishopPool.Count; i++)
            {
                if (new Rectangle(0, 0, 640, 360).Contains(Utility.Vector2ToPoint(lxBishopPool[i].xOwner.xTransform.v2Pos)))
                    lxBishopPool[i].DisappearInSmoke_OnDeath();
            }
            var xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_BishopBattleBagman>();

            // When the battle's bagman exists, it receives instructions 1 and 9.
            if (xBagman != null)
            {
                xBagman.OnInstruction(1);
                xBagman.OnInstruction(9);
            }
        }

        /// <summary>
        /// Clears sSubAction together with the action change.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Server only. Writes byte 1, the action as Int32, the sub action and the reset flag, in
        /// the order that case 1 of OnAdvancedNetworkMessage reads them.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage(false);
                msg.Write((byte)1);
                msg.Write((Int32)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);
                SendMessage(msg);
            }
        }

        /// <summary>
        /// Called when this bishop's attack lands. The hit spark appears only on unshielded hits,
        /// and swings from Roaming_Attack_Swing add to the hitting player's hit or shielded count.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Only player entities map to a PlayerView. Other targets give null and skip the
            // counters.
            PlayerView xView = xBaseStats.xOwner as PlayerEntity != null ? (xBaseStats.xOwner as PlayerEntity).Owner : null;

            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    var xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }

                if (enCurrentAction == Action.Roaming_Attack_Swing && xView != null)
                    AddToDashAttackCounter(xView, false);

            }
            else if (enCurrentAction == Action.Roaming_Attack_Swing && xView != null)
                AddToDashAttackCounter(xView, true);
        
            // The hint needs at least 3 counted swings with 65% or more of them hitting. For
            // example, 2 hits and 1 shielded gives 0.67 and triggers it, while 1 hit and 2
            // shielded gives 0.33 and does not.
            if (xView != null)
            {
                int iHit = dxiHitDashAttacks.ContainsKey(xView)? dxiHitDashAttacks[xView] : 0;
                int iShielded = dxiShieldedDashAttacks.ContainsKey(xView) ? dxiShieldedDashAttacks[xView] : 0;

                int iTotal = iHit + iShielded;

                if (iTotal >= 3)
                {
                    float fPercent = (iHit / (float)iTotal);

                    if (fPercent >= 0.65f)
                    {

                        // For the local player the hint replaces any other preferred tips, unless
                        // it is already in the list.
                        if (xView == CAS.LocalPlayer)
                        {
                            if (!Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Contains("GameOverHintBBishop_DashAttack"))
                            {
                                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Clear();

                                Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBBishop_DashAttack");
                            }
                        }
                        else
                        {
                            // A remote player's client is told by instruction 22, which carries
                            // that player's server number, to add the hint itself.
                            SendClientInstruction(22, xView.xEntity.byPlayerNumberOnServer);

                            dxiHitDashAttacks[xView] = - 1000; //hits will probably keep comming in, so lets not just put this at -8
                            // With both counts negative the total stays below 3 for a long run of
                            // further swings, so the message is not resent at once.
                            dxiShieldedDashAttacks[xView] = -100;
                        }
                    }
                }
            }
        }


        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Base damage times modifier is added for the flee rule, and being hit raises aggro to
            // at least 500.
            iDamageTakenDuringThisRoam += (int)(xAtPhase.xStats.iBaseDamage * xAtPhase.xStats.fDamageModifier);
            fAggroDistance = Math.Max(fAggroDistance, 500f); //makes the boss aggro slightly from further

            // When the owner auto-switches to hit animations, the bishop enters Roaming_InHit with
            // a fresh counter.
            if(xOwner.bAutoSwitchToHitAnimation)
            {
                enCurrentAction = Action.Roaming_InHit;
                iCounter = 0;
            }
        }

        public void MakeTargetable()
        {
            // Combat collision and the untargetable flag are switched together; MakeUntargetable
            // is the exact inverse.
            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xBaseStats.bUntargetable = false;
        }

        public void MakeUntargetable()
        {
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xBaseStats.bUntargetable = true;
        }

        /// <summary>
        /// Places the bishop at the spot and turns off all of its collision. Animation callback 3
        /// later turns combat and movement back on, and instruction 1 mirrors the setup on clients.
        /// </summary>
        public void SetupForSpearAttack(Vector2 v2TargetPos)
        {
            enCurrentAction = Action.SpearOutOfGround_Prepare;
            iCounter = 0;
            xOwner.xTransform.v2Pos = v2TargetPos;
            xOwner.xRenderComponent.SwitchAnimation(200);
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

            SendClientInstruction(1, v2TargetPos.X, v2TargetPos.Y);
        }


        public void SetupForJavelinToss(Vector2 v2ThrowTo, int iExtraDelay, ushort iJavelinID, bool bFromRoaming = false)
        {
            if (!bFromRoaming)
            {
                CreateAppearEffect();
            }

            enCurrentAction = Action.Javelin_Prepare;
            // Starting at -iExtraDelay pushes every timed step of Javelin_Prepare back by the
            // extra delay.
            iCounter = -iExtraDelay;

            iJavelinTossID = iJavelinID;

            v2JavelinThrowTarget = v2ThrowTo;

            // Animation 1 faces a target on the right and 3 a target on the left. Callback 9
            // throws along whichever facing is set.
            if (v2JavelinThrowTarget.X > xOwner.xTransform.v2Pos.X)
                xOwner.xRenderComponent.SwitchAnimation(1);
            else
                xOwner.xRenderComponent.SwitchAnimation(3);

            // The parameter order (position, target, delay, roaming flag, ID) must match how
            // instruction 4 reads afParams.
            SendClientInstruction(4, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2ThrowTo.X, v2ThrowTo.Y, iExtraDelay, bFromRoaming? 1 : 0, iJavelinID);
        }

        /// <summary>
        /// Moves the bishop, makes it targetable and enters Meta_FireToss. iSpellIDStart is the
        /// first of a block of IDs for the fires this bishop will spit.
        /// </summary>
        public void SetupForFireToss(Vector2 v2AppearPos, ushort iSpellIDStart, bool bFromRoaming = false)
        {
            xOwner.xTransform.SetBoth(v2AppearPos);

            MakeTargetable();

            iFireTossID = iSpellIDStart;

            if (!bFromRoaming)
                CreateAppearEffect();

            enCurrentAction = Action.Meta_FireToss;
            iCounter = 0;

            SendClientInstruction(12, v2AppearPos.X, v2AppearPos.Y, bFromRoaming? 1 : 0, iFireTossID);
        }

        public void CatchThrownSword()
        {
            // A frozen catcher is unfrozen, so the chain is not stalled by a freeze.
            if (xOwner.bFrozen)
                _Spells_FreezeInstance.BreakFreezeOnEnemy(xOwner);

            // A roaming catcher only plays its catch. A chain catcher with throws left re-enters
            // Throw_GoingToThrow at counter 30 and throws 40 updates later at 70.
            if (enCurrentAction == Action.Roaming_SwordThrow_Catching)
                xOwner.xRenderComponent.SwitchAnimation(308);
            else if (iThrowsLeftToDo > 0)
            {
                xOwner.xRenderComponent.SwitchAnimation(303);
                enCurrentAction = Action.Throw_GoingToThrow;
                iCounter = 30;
            }
            else //after last catch
            {
                // The last generation removes the pattern from the ruler's active set.
                xRulerBishop.lenActiveActions.Remove(Action.Meta_SwordThrow);
                xOwner.xRenderComponent.SwitchAnimation(304);
            }
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            Byte iCaseType = msg.ReadByte();

            // Case 0 sets the lock target; a null target drops the bishop back to Chillin with a
            // fresh counter.
            if (iCaseType == 0) //player lock
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);

                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                    return;
                }
            }
            else if (iCaseType == 1) //action update
            {
                Action enReceive = (Action)msg.ReadInt32();

                // ChangeAction blanks sSubAction, so the sub action is read after it to avoid
                // losing the value.
                ChangeAction(enReceive);

                sSubAction = msg.ReadString();

                if (msg.ReadBoolean())
                    iCounter = 0;
            }
        }

        /// <summary>
        /// Replays numbered server instructions, each reading afParams in the order its matching
        /// SendClientInstruction wrote them. Many branches set iClientDelayToCover, capped at 10 to
        /// 12, so that OnClientUpdate runs extra updates to catch up.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0) //death
            {
                Kill();
            }

            else if (byInstructionID == 1) //setup for spear outta ground
            {
                SetupForSpearAttack(new Vector2(afParams[0], afParams[1]));
                iClientDelayToCover = Math.Min(12, CAS.ClientDelayInFrames);
            }
            else if (byInstructionID == 2) //assign sword throw
            {
                // Instruction 2 carries the sword target X and Y and the catcher's enemy ID. It
                // rebuilds callback 5's preview line and claims the catcher.
                Vector2 v2Offset = new Vector2(0, -12);

                Vector2 v2SwordTarget = new Vector2(afParams[0], afParams[1]);
                Vector2 v2ThrowDir = Utility.Normalize(v2SwordTarget + v2Offset - (xOwner.xTransform.v2Pos + v2Offset));

                for (int i = 0; i < 10; i++)
                {
                    _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + v2Offset, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, v2ThrowDir * i * 1.4f, 24, 12, 0.9f, RenderMaster.SubRenderLayer.Unregistered));

                    xEffect.xRenderComponent.fScale = 0.4f;
                }

                lv2ThrowSwordToThesePlaces.Add(v2SwordTarget);

                ushort iCatcherID = (ushort)afParams[2];

                // The ID is looked up in the game's enemy list, and that enemy's behaviour is used
                // as a BishopAI.
                BishopAI xCatcher = Program.game.dixEnemyList[iCatcherID].xBehaviour as BishopAI;
                xCatcher.enCurrentAction = Action.Throw_ReservedForCatch;
                lxBishopsToGetSwords.Add(xCatcher);

                enCurrentAction = Action.Throw_Throwing;
                iCounter = 0;

                xOwner.xRenderComponent.SwitchAnimation(301, Animation.CancelOptions.IgnoreIfPlaying);

                iClientDelayToCover = Math.Min(12, CAS.ClientDelayInFrames);
            }
            else if (byInstructionID == 3)
            {
                // Instruction 3 is the roaming version: black preview particles, roaming states
                // and animation 305.
                Vector2 v2Offset = new Vector2(0, -12);

                Vector2 v2SwordTarget = new Vector2(afParams[0], afParams[1]);
                Vector2 v2ThrowDir = Utility.Normalize(v2SwordTarget + v2Offset - (xOwner.xTransform.v2Pos + v2Offset));

                for (int i = 0; i < 10; i++)
                {
                    _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + v2Offset, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, v2ThrowDir * i * 1.4f, 24, 12, 0.9f, RenderMaster.SubRenderLayer.Unregistered));

                    xEffect.xRenderComponent.fScale = 0.4f;
                    xEffect.xRenderComponent.cColor = Color.Black;
                }

                lv2ThrowSwordToThesePlaces.Add(v2SwordTarget);

                ushort iCatcherID = (ushort)afParams[2];
                BishopAI xCatcher = Program.game.dixEnemyList[iCatcherID].xBehaviour as BishopAI;
                xCatcher.enCurrentAction = Action.Roaming_SwordThrow_ReservedForCatch;
                lxBishopsToGetSwords.Add(xCatcher);

                enCurrentAction = Action.Roaming_SwordThrow_Throwing;
                iCounter = 0;

                xOwner.xRenderComponent.SwitchAnimation(305, Animation.CancelOptions.IgnoreIfPlaying);

                iClientDelayToCover = Math.Min(12, CAS.ClientDelayInFrames);
            }
            else if (byInstructionID == 4) //setup for javelin toss
            {
                // The position is set before SetupForJavelinToss, because that method picks facing
                // from the current position.
                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                SetupForJavelinToss(new Vector2(afParams[2], afParams[3]), (int)afParams[4], (ushort)afParams[6], afParams[5] == 1);

                iClientDelayToCover = Math.Min(12, CAS.ClientDelayInFrames);
            }
            else if (byInstructionID == 5) //start roam swing
            {
                // Instruction 5 starts a swing and carries the server position, move vector and
                // animation. The position gap is stored and closed over the swing instead of by a
                // jump.
                v2PositionDiffToRecover = new Vector2(afParams[0], afParams[1]) - xOwner.xTransform.v2Pos;

                v2RandMoveDir = new Vector2(afParams[2], afParams[3]);
                enCurrentAction = Action.Roaming_Attack_Swing;
                iCounter = 0;

                xOwner.xRenderComponent.SwitchAnimation((ushort)afParams[4]);

                FadeOutTargetIndicator();
            }
            else if (byInstructionID == 6) //start javelin roam jump
            {
                // Instruction 6 carries start, landing point, animation, javelin ID and an
                // optional facing. The multi-slash javelin sends no facing, which leaves the old
                // value in place.
                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));

                v2JavelinJumpToTarget = new Vector2(afParams[2], afParams[3]);
                enCurrentAction = Action.Roaming_Javelin_MovingIntoPosition;
                iCounter = 0;

                xOwner.xRenderComponent.SwitchAnimation((ushort)afParams[4]);

                iJavelinTossID = (ushort)afParams[5];

                if (afParams.Length > 6)
                {
                    byDirForRoamingJavelinToss = (byte)afParams[6];
                }

                iClientDelayToCover = Math.Min(12, CAS.ClientDelayInFrames);
            }
            else if (byInstructionID == 7) //roam appear
            {
                Vector2 v2Appear = new Vector2(afParams[0], afParams[1]);

                AppearForRoam(v2Appear);
            }
            else if (byInstructionID == 8) //disappear
            {
                DisappearInSmoke(afParams[0] == 1);
            }

            else if (byInstructionID == 9) //setup for scythe
            {
                // Mirrors the scythe setup. Starting at -60 plus the client's delay shortens the
                // first wait by that delay; a delay of 5 gives -55 and 135 updates to the first
                // swing.
                enCurrentAction = Action.GiantScythe_PrepareLeftRight;
                iCounter = -60 + CAS.ClientDelayInFrames;
                iScytheSlashesToDo = 3;
                xOwner.xRenderComponent.SwitchAnimation(100, Animation.CancelOptions.IgnoreIfPlaying);
                xOwner.xTransform.SetBoth(new Vector2(318, 138));
                CreateAppearEffect();
                MakeTargetable();
            }

            else if (byInstructionID == 10) //make roam
            {
                TurnIntoRoam();
                return;
            }
            else if (byInstructionID == 11) //setup for sword throw
            {
                // Instruction 11 repeats the server's ray cast from the sent start and direction,
                // so the thrower lands on the same free spot.
                enCurrentAction = Action.Throw_GoingToThrow_FirstOne;
                iCounter = 0;
                iThrowsLeftToDo = 3;
                iThrowsDone = 0;
                xOwner.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                lxBishopsToGetSwords.Clear();
                lv2ThrowSwordToThesePlaces.Clear();

                Vector2 v2StartPos = new Vector2(afParams[0], afParams[1]);
                Vector2 v2ThrowDir = new Vector2(afParams[2], afParams[3]);

                v2StartPos = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(v2StartPos, v2StartPos + v2ThrowDir * 600, 10, 10, xOwner.xCollisionComponent.ibitCurrentColliderLayer);

                xOwner.xTransform.SetBoth(v2StartPos);

                MakeTargetable();
                CreateAppearEffect();
            }
            else if (byInstructionID == 12) //setup to fire toss
            {
                SetupForFireToss(new Vector2(afParams[0], afParams[1]), (ushort)afParams[3], afParams[2] == 1);
            }
            else if (byInstructionID == 13) //setup to multislash
            {
                enCurrentAction = Action.MultiSlash_Prepare;
                iCounter = 0;

                // Clients use 6 plus the difficulty. Only the server applies the player-count
                // factor, and the client runs MultiSlash_DuringSpawn only to return early.
                iMultiSlashToDo = 6 + CAS.DifficultySetting;

                xOwner.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                xOwner.xTransform.SetBoth(new Vector2(318, 138));
                CreateAppearEffect();
                MakeTargetable();
            }
            else if (byInstructionID == 14) //start sword toss after roaming
            {
                // Instruction 14 starts a roaming sword throw from the sent position.
                lxBishopsToGetSwords.Clear();
                lv2ThrowSwordToThesePlaces.Clear();
                enCurrentAction = Action.Roaming_SwordThrow_GoingToThrow;
                iCounter = 0;
                xOwner.xRenderComponent.SwitchAnimation(300);
                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 15) //toss fire at player
            {
                // Instructions 15 and 16 both queue one fire point and play the toss animation; 15
                // is the pattern toss and 16 the roaming toss.
                lv2TossFireHere.Add(new Vector2(afParams[0], afParams[1]));
                xOwner.xRenderComponent.SwitchAnimation(500);
                iClientDelayToCover = Math.Min(11, CAS.ClientDelayInFrames);
                enCurrentAction = Action.FireToss_Toss;
                iCounter = 0;
            }
            else if (byInstructionID == 16)
            {
                lv2TossFireHere.Add(new Vector2(afParams[0], afParams[1]));
                xOwner.xRenderComponent.SwitchAnimation(500);
                iClientDelayToCover = Math.Min(11, CAS.ClientDelayInFrames);
                enCurrentAction = Action.Roaming_FireToss_Throwing;
                iCounter = 0;
            }
            else if (byInstructionID == 17)
            {
                // Instruction 17 starts the dash attack and picks the dash animation from the
                // current facing.
                if(xOwner.byAnimationDirection == 3)
                xOwner.xRenderComponent.SwitchAnimation(23); //dash anim direction 3
                else xOwner.xRenderComponent.SwitchAnimation(21); //dash anim direction 1

                enCurrentAction = Action.Roaming_Attack_Dabbing;
                iCounter = 0;
                FadeInTargetIndicator();
            }
            else if (byInstructionID == 18) //set roaming repositioning
            {
                // Instruction 18 sends a reposition target.
                v2NewPositionDuringRoam = new Vector2(afParams[0], afParams[1]);
                enCurrentAction = Action.Roaming_Repositioning;
                iCounter = 0;
            }
            else if (byInstructionID == 19) //go to enemy for attack
            {
                enCurrentAction = Action.Roaming_Attack_MovingIntoPosition;
                iCounter = 0;
                FadeInTargetIndicator();
            }
            else if (byInstructionID == 20) //set up throw multiple swords/bishop
            {
                // Instruction 20 sends the start of the reserved sword ID block that callbacks 6
                // and 11 count up from.
                iSpellIDSwordThrow = (ushort)afParams[0];
            }

            else if (byInstructionID == 21) //go preswing at player
            {
                // Instruction 21 carries the pre-swing dash origin, target, duration and
                // animation.
                enCurrentAction = Action.Roaming_Attack_PreSwingDash;
                iCounter = 0;

                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));

                v2PreSwingDashOrigin = xOwner.xTransform.v2Pos;
                v2PreSwingDashTarget = new Vector2(afParams[2], afParams[3]);

                iPreSwingTime = (int)afParams[4];

                xOwner.xRenderComponent.SwitchAnimation((ushort)afParams[5]);

                iClientDelayToCover = Math.Min(10, CAS.ClientDelayInFrames);
            }
            else if (byInstructionID == 22)
            {
                // Instruction 22 adds the hint when the sent player number is the local player's.
                // Unlike the host's path, it keeps any other preferred tips.
                byte i = (byte)afParams[0];

                if (i == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                {
                    if (!Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Contains("GameOverHintBBishop_DashAttack"))
                    {
                        Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBBishop_DashAttack");
                    }
                }
            }
            else if (byInstructionID == 23) //set fire toss spell id
            {
                iFireTossID = (ushort)afParams[0];
            }
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Dispatches on the first value of the animation event. Value 0 spawns the scythe
            // swing sprite, which stays on its last frame and is mirrored when swinging right to
            // left.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                Animation aSwing = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Bishop/Schyte/Swing"), new Vector2(257, 124),
                2, 7, 515, 324, 0, 0, 3, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false);

                if(enCurrentAction == Action.GiantScythe_AttackRightLeft)
                {
                    aSwing.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                }

                xScytheEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, aSwing));
                
                // Both transforms point at the owner's, so the sprite moves with the bishop.
                xScytheEffect.xRenderComponent.xTransform = xScytheEffect.xTransform = xOwner.xTransform;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                Vector2 v2Pos = Vector2.Zero;

                if (enCurrentAction == Action.GiantScythe_AttackRightLeft)
                    v2Pos = new Vector2(640, 0);

                v2Pos = xOwner.xTransform.v2Pos + new Vector2(0, -350);


                // The scythe hit is a circle of radius 1200 centred 350 units above the bishop,
                // dealing double ATK.
                _EnemySpells_ArbitraryCircularExplosion xScythe = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularExplosion, xOwner, v2Pos) as _EnemySpells_ArbitraryCircularExplosion;
                (xScythe.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 1200;
                xScythe.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                xScythe.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK * 2;
                xScythe.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;
                xScythe.xAttackPhasePlayer.xStats.fStrengthVersusShields = 0.5f;
                xScythe.xAttackPhasePlayer.xStats.fKnockBack = 50;
                xScythe.xAttackPhasePlayer.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.OnlyOnPerfectGuard;
                xScythe.xAttackPhasePlayer.xStats.bBreakBarrier = true;

                // From difficulty 3 it crushes every guard except a perfect guard.
                if (CAS.DifficultySetting >= 3)
                    xScythe.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;

                // Attack and knockback directions follow the swing side: right-to-left pushes
                // toward negative X, the other side toward positive X.
                if (enCurrentAction == Action.GiantScythe_AttackRightLeft)
                {
                    xScythe.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = new Vector2(-1, 0);
                    xScythe.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = new Vector2(-0.75f, 0.75f);
                }
                else
                {
                    xScythe.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = new Vector2(1, 0);
                    xScythe.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = new Vector2(0.75f, 0.75f);
                }


            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // Value 2 is a small hit at the bishop's position with radius 10, squashed to 0.7
                // of its height.
                _EnemySpells_ArbitraryCircularExplosion xExplosion = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularExplosion, xOwner, xOwner.xTransform.v2Pos) as _EnemySpells_ArbitraryCircularExplosion;
                (xExplosion.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 10;
                (xExplosion.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).v2Warp = new Vector2(1, 0.7f);


                xExplosion.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                xExplosion.xAttackPhasePlayer.xStats.bBreakBarrier = true;
                xExplosion.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                xExplosion.xAttackPhasePlayer.xStats.fArmorPenetration = 0.5f;
                xExplosion.xAttackPhasePlayer.xStats.fKnockBack = 25;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                // Value 3 undoes SetupForSpearAttack's collision shutdown.
                MakeTargetable();
                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                // Value 4 is a hit of radius 48 centred 10 units above the bishop.
                _EnemySpells_ArbitraryCircularExplosion xExplosion = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularExplosion, xOwner, xOwner.xTransform.v2Pos + new Vector2(0,-10)) as _EnemySpells_ArbitraryCircularExplosion;
                (xExplosion.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 48;
                (xExplosion.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).v2Warp = new Vector2(1, 0.85f);

                xExplosion.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                xExplosion.xAttackPhasePlayer.xStats.bBreakBarrier = true;
                xExplosion.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                xExplosion.xAttackPhasePlayer.xStats.fArmorPenetration = 0.5f;
                xExplosion.xAttackPhasePlayer.xStats.fKnockBack = 25;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5) //sword throw
            {
                // Value 5 picks sword targets. It runs only off-client; clients receive the
                // targets through instructions 20 and 2.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                lv2ThrowSwordToThesePlaces.Clear();
                lxBishopsToGetSwords.Clear();
                // A thrower with 0 throws done throws max(1, 3) = 3 swords, a catcher with 1 done
                // throws max(1, 1) = 1, and with 2 done max(1, -1) = 1.
                int iThrowsToDo = Math.Max(1, 3 - iThrowsDone * 2);
                List<Vector2> lv2PlacesWhereSwordsWillLandSoFar = new List<Vector2>();

                Vector2 v2Offset = new Vector2(0, -12);
                Vector2 v2Going = xOwner.xTransform.v2Pos + v2Offset;


                // Aims around (320, 214), measured from 12 units above the bishop.
                Vector2 v2AimDir = Utility.Normalize(new Vector2(320, 180 + 34) - v2Going);

                int iSafetyCounter = 0;

                // IDs are reserved before any target is chosen. If catchers run out, the loop
                // returns with part of the block unused.
                iSpellIDSwordThrow = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += (ushort)iThrowsToDo;

                SendClientInstruction(20, iSpellIDSwordThrow);

                for (int i = 0; i < iThrowsToDo; i++)
                {
                    iSafetyCounter++;

                    BishopAI xCatcher = GetAvailableFromPool();

                    if (xCatcher == null)
                        return;

                    // Random spread of plus or minus 0.25π, which is 45 degrees, around the aim.
                    Vector2 v2ThrowDir = Utility.RotateDirectionVector(v2AimDir, ((float)CAS.RandomInLogic.NextDouble() * 0.5f - 0.25f) * (float)Math.PI);

                    // Only the first sword can aim at a player, and only when this bishop was
                    // flagged by the thrower before it.
                    if (i == 0 && bAimForPlayerInThrow)
                    {
                        List<WorldActor> xList = Program.game._Enemy_GetTargetList(this, true);

                        WorldActor xTarget = null;

                        if (xList.Count > 0)
                            xTarget = xList[0];

                        if (xTarget != null)
                            v2ThrowDir = Utility.Normalize(xTarget.xTransform.v2Pos - v2Going);
                    }

                    bAimForPlayerInThrow = false;

                    // The target is the last free point on a ray from 30 to 500 units out.
                    Vector2 v2ThrowTarget = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(xOwner.xTransform.v2Pos + v2ThrowDir * 30, xOwner.xTransform.v2Pos + v2ThrowDir * 500, 10, 10, xOwner.xCollisionComponent.ibitCurrentColliderLayer);


                    bool bTooClose = false;

                    // A target within 70 units of an earlier sword is rejected, and i-- retries
                    // the slot. iSafetyCounter counts every attempt; once it reaches 100 the check
                    // stops rejecting, so the loop always finishes.
                    foreach (Vector2 v2 in lv2PlacesWhereSwordsWillLandSoFar)
                    {
                        if (Vector2.Distance(v2, v2ThrowTarget) < 70 && iSafetyCounter < 100)
                            bTooClose = true;
                    }

                    if (bTooClose)
                    {
                        i--;
                        continue;
                    }




                    lv2PlacesWhereSwordsWillLandSoFar.Add(v2ThrowTarget);

                    lv2ThrowSwordToThesePlaces.Add(v2ThrowTarget);

                    Vector2 v2ThisOffSet = new Vector2(0, -12);
                    Vector2 v2SwordTarget = v2ThrowTarget;
                    Vector2 v2ThrowDirR = Utility.Normalize(v2SwordTarget + v2ThisOffSet - (xOwner.xTransform.v2Pos + v2ThisOffSet));

                    for (int j = 0; j < 10; j++)
                    {
                        _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + v2ThisOffSet, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, v2ThrowDirR * j * 1.4f, 24, 12, 0.9f, RenderMaster.SubRenderLayer.Unregistered));

                        xEffect.xRenderComponent.fScale = 0.4f;
                    }

                    // Claimed now so that the next GetAvailableFromPool call skips it.
                    xCatcher.enCurrentAction = Action.Throw_ReservedForCatch;

                    lxBishopsToGetSwords.Add(xCatcher);

                    SendClientInstruction(2, v2ThrowTarget.X, v2ThrowTarget.Y, xCatcher.xOwner.iID);


                    Program.game.xSoundSystem.PlayCue("Bishop_SwordThrow_Trajectory", xOwner.xTransform.v2Pos);
                }
            }

            else if (xIns.xEvent.afAlterableValues[0] == 6) //actually created the throwns spells
            {
                // Value 6 spawns the swords. Each catcher reappears at its target, and a sword
                // with the next reserved ID flies to it from 12 units above the thrower.
                for (int i = 0; i < lv2ThrowSwordToThesePlaces.Count; i++)
                {
                    BishopAI xCatcher3 = lxBishopsToGetSwords[i];

                    if (xCatcher3 != null)
                    {
                        // The first catchers, one per living player, aim their next first sword at
                        // a player; with two players, catchers 0 and 1 are flagged.
                        if (i < CAS.NumberOfLivingPlayers)
                            xCatcher3.bAimForPlayerInThrow = true;

                        xCatcher3.enCurrentAction = Action.Throw_GoingToCatch;
                        xCatcher3.xOwner.xTransform.SetBoth(lv2ThrowSwordToThesePlaces[i]);

                        // Passes the chain on: one more throw done, one fewer left.
                        xCatcher3.iThrowsDone = iThrowsDone + 1;
                        xCatcher3.iThrowsLeftToDo = iThrowsLeftToDo - 1;


                        xCatcher3.xOwner.xRenderComponent.SwitchAnimation(2);
                        xCatcher3.MakeTargetable();
                        SortedAnimated xAppear = xCatcher3.CreateAppearEffect();
                        xAppear.xRenderComponent.AsAnimated().fAnimationTimeWarp = 2;

                        Vector2 v2ThisOffSet = new Vector2(0, -12);

                        BishopWeaponThrow_Straight xSword = Program.game._EntityMaster_AddSpellInstance(iSpellIDSwordThrow++, SpellCodex.SpellTypes._EnemySkill_BishopWeaponThrow_Straight, xOwner, xOwner.xTransform.v2Pos + v2ThisOffSet) as BishopWeaponThrow_Straight;
                        xSword.v2Source = xSword.xTransform.v2Pos;
                        xSword.xTargetBishop = xCatcher3;

                        Program.game.xSoundSystem.PlayCue("Bishop_SwordThrow_Throw", xSword.xTransform);

                        xSword.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                        xSword.xAttackPhasePlayer.xStats.fArmorPenetration = 0.8f;
                        xSword.xAttackPhasePlayer.xStats.fKnockBack = 30;
                        xSword.xAttackPhasePlayer.xStats.bBreakBarrier = true;

                        xSword.xAttackPhasePlayer.xStats.fKnockBackOnPerfectGuard = 14;

                        xSword.xAttackPhasePlayer.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
                        xSword.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = Utility.Normalize(xCatcher3.xOwner.xTransform.v2Pos - xSword.v2Source);
                        xSword.xAttackPhasePlayer.xStats.fStrengthVersusPerfectGuard = 1;
                        xSword.xAttackPhasePlayer.xStats.fStrengthVersusShields = 2;

                        xSword.fVelocity = 9;
                    }
                }
            }

            else if (xIns.xEvent.afAlterableValues[0] == 7)
            {
                // Value 7 vanishes the bishop into the pool.
                DisappearInSmoke(true);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 9) //throw javelin
            {
                // Value 9 throws the javelin. It spawns 79 units ahead in the facing's X and 12
                // units up, then flies at 32 units per frame along the facing.
                byte byDir = xOwner.byAnimationDirection;

                Vector2 v2Diry = Utility.AnimationDirectionToVector2(byDir);

                BishopJavelinToss xJavelin = Program.game._EntityMaster_AddSpellInstance(iJavelinTossID, SpellCodex.SpellTypes._EnemySkill_BishopJavelinToss, xOwner, xOwner.xTransform.v2Pos + new Vector2(79 * v2Diry.X, -12)) as BishopJavelinToss;
                xJavelin.xRenderComponent.SwitchAnimation(byDir);

                xJavelin.v2DirVelocity = v2Diry * 32;

                xJavelin.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                xJavelin.xAttackPhasePlayer.xStats.fArmorPenetration = 0.75f;
                xJavelin.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Diry;
                xJavelin.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = v2Diry;
                xJavelin.xAttackPhasePlayer.xStats.fKnockBack = 65;
                xJavelin.xAttackPhasePlayer.xStats.bBreakBarrier = true;

                xJavelin.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                xJavelin.xAttackPhasePlayer.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;

                // Direction 3 is the facing chosen for targets on the left, so the collider's
                // local offset is mirrored for it.
                if (byDir == 3)
                    xJavelin.xAttackPhasePlayer.lxCurrentColliders[0].xLocalTransform.v2Pos.X *= -1;

                CAS.SoundSystem.PlayCue("Bishop_JavelinThrow", xOwner.xTransform.v2Pos);

                // The trail starts 42 units behind the javelin and is tied to it through
                // xTrailEffect.
                Effect_ArrowTrail xTrail = Program.game._EffectMaster_AddEffect(new Effect_ArrowTrail(xJavelin.xTransform.v2Pos - v2Diry * 42, new Vector2(0, 1), 0, byDir, 2));

                xJavelin.xTrailEffect = xTrail;

                xTrail.xRenderComponent.cColor = Color.Black;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 10) //start multi sword
            {
                // Value 10 is the roaming three-sword throw. It runs only off-client; clients
                // receive instruction 3 per sword.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                lv2ThrowSwordToThesePlaces.Clear();
                lxBishopsToGetSwords.Clear();
                int iThrowsToDo = 3;
                List<Vector2> lv2PlacesWhereSwordsWillLandSoFar = new List<Vector2>();

                Vector2 v2Offset = new Vector2(0, -12);
                Vector2 v2Going = xOwner.xTransform.v2Pos + v2Offset;
                Vector2 v2AimDir;

                // Aims at the locked player, or at the screen centre (320, 180) when there is
                // none.
                if (xPlayerLockedOnto != null)
                    v2AimDir = Utility.Normalize(xPlayerLockedOnto.xTransform.v2Pos - v2Going);
                else v2AimDir = Utility.Normalize(new Vector2(640, 360)/2 - v2Going);

                int iSafetyCounter = 0;

                iSpellIDSwordThrow = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += (ushort)iThrowsToDo;
                SendClientInstruction(20, iSpellIDSwordThrow);

                for (int i = 0; i < iThrowsToDo; i++)
                {
                    if (iSafetyCounter > 100) //prevent infinite loop
                        return;

                    BishopAI xCatcher = GetAvailableFromPool();

                    if (xCatcher == null)
                        return;

                    // The first sword goes straight along the aim. The others spread by plus or
                    // minus 0.4π, which is 72 degrees.
                    Vector2 v2ThrowDir = Utility.RotateDirectionVector(v2AimDir, ((float)CAS.RandomInLogic.NextDouble() * 0.4f - 0.2f) * 2 * (float)Math.PI);

                    if (i == 0)
                        v2ThrowDir = v2AimDir;

                    Vector2 v2ThrowTarget = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(xOwner.xTransform.v2Pos + v2ThrowDir * 30, xOwner.xTransform.v2Pos + v2ThrowDir * 500, 10, 10, xOwner.xCollisionComponent.ibitCurrentColliderLayer);


                    bool bTooClose = false;

                    foreach (Vector2 v2 in lv2PlacesWhereSwordsWillLandSoFar)
                    {
                        if (Vector2.Distance(v2, v2ThrowTarget) < 70)
                            bTooClose = true;
                    }

                    // Here only rejected targets add to the safety counter. Past 100 rejections
                    // the method returns with fewer than three swords.
                    if (bTooClose)
                    {
                        i--;
                        iSafetyCounter++;

                        continue;
                    }


                    lv2PlacesWhereSwordsWillLandSoFar.Add(v2ThrowTarget);

                    lv2ThrowSwordToThesePlaces.Add(v2ThrowTarget);

                    Vector2 v2ThisOffSet = new Vector2(0, -12);
                    Vector2 v2SwordTarget = v2ThrowTarget;
                    Vector2 v2ThrowDirR = Utility.Normalize(v2SwordTarget + v2ThisOffSet - (xOwner.xTransform.v2Pos + v2ThisOffSet));

                    for (int j = 0; j < 10; j++)
                    {
                        _Effect_MovingAnimated xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + v2ThisOffSet, SortedAnimated.SortedAnimatedEffects.Particle_PhaseBreakA_Heart, v2ThrowDirR * j, 24, 12, 0.9f, RenderMaster.SubRenderLayer.Unregistered));

                        xEffect.xRenderComponent.fScale = 0.4f;
                        xEffect.xRenderComponent.cColor = Color.Black;
                    }

                    xCatcher.enCurrentAction = Action.Roaming_SwordThrow_ReservedForCatch;

                    lxBishopsToGetSwords.Add(xCatcher);



                    SendClientInstruction(3, v2ThrowTarget.X, v2ThrowTarget.Y, xCatcher.xOwner.iID);

                    Program.game.xSoundSystem.PlayCue("Bishop_SwordThrow_Trajectory", xOwner.xTransform.v2Pos);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 11) //actually created the thrown roam spells
            {
                // Value 11 spawns the roaming swords. Catchers enter Roaming_SwordThrow_Catching
                // with 0 throws left, so CatchThrownSword only plays their catch.
                for (int i = 0; i < lv2ThrowSwordToThesePlaces.Count; i++)
                {
                    BishopAI xCatcher3 = lxBishopsToGetSwords[i];

                    if (xCatcher3 != null)
                    {
                        xCatcher3.enCurrentAction = Action.Roaming_SwordThrow_Catching;
                        xCatcher3.xOwner.xTransform.SetBoth(lv2ThrowSwordToThesePlaces[i]);

                        xCatcher3.iThrowsDone = 0;
                        xCatcher3.iThrowsLeftToDo = 0;

                        xCatcher3.xOwner.xRenderComponent.SwitchAnimation(2);
                        xCatcher3.MakeTargetable();
                        SortedAnimated xAppear = xCatcher3.CreateAppearEffect();
                        xAppear.xRenderComponent.AsAnimated().fAnimationTimeWarp = 2;

                        Vector2 v2ThisOffSet = new Vector2(0, -12);

                        BishopWeaponThrow_Straight xSword = Program.game._EntityMaster_AddSpellInstance(iSpellIDSwordThrow++, SpellCodex.SpellTypes._EnemySkill_BishopWeaponThrow_Straight, xOwner, xOwner.xTransform.v2Pos + v2ThisOffSet) as BishopWeaponThrow_Straight;
                        xSword.v2Source = xSword.xTransform.v2Pos;
                        xSword.xTargetBishop = xCatcher3;

                        Program.game.xSoundSystem.PlayCue("Bishop_SwordThrow_Throw", xSword.xTransform);

                        // From difficulty 3 roaming swords crush every guard except a perfect
                        // guard.
                        if (CAS.DifficultySetting >= 3)
                            xSword.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;

                        xSword.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                        xSword.xAttackPhasePlayer.xStats.fArmorPenetration = 0.75f;
                        xSword.xAttackPhasePlayer.xStats.fKnockBack = 30;
                        xSword.xAttackPhasePlayer.xStats.bBreakBarrier = true;

                        xSword.xAttackPhasePlayer.xStats.fKnockBackOnPerfectGuard = 14;

                        xSword.xAttackPhasePlayer.xStats.fStrengthVersusPerfectGuard = 1;
                        xSword.xAttackPhasePlayer.xStats.fStrengthVersusShields = 2;

                        xSword.xAttackPhasePlayer.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.NeverRedistribute;
                        xSword.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = Utility.Normalize(xCatcher3.xOwner.xTransform.v2Pos - xSword.v2Source);
                        xSword.fVelocity = 9;
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 12)
            {
                // Value 12 fires one spit per queued point with consecutive spell IDs, then clears
                // the queue.
                for (int i = 0; i < lv2TossFireHere.Count; i++)
                {
                    Vector2 v2 = lv2TossFireHere[i];

                    SpitFire(v2, iFireTossID++);
                }

                lv2TossFireHere.Clear();
            }

            else if(xIns.xEvent.afAlterableValues[0] == 13)//got to position enemy!
            {
                // Value 13 starts the approach toward the locked player.
                enCurrentAction = Action.Roaming_Attack_MovingIntoPosition;
                iCounter = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 14)
            {
                CAS.SoundSystem.PlayInterfaceCue("Bishop_FireCircleAppear");
            }
        }

        public void SpitFire(Vector2 v2Target, ushort iSpellID)
        {
            // The spit arcs from 8 units right of and 27 units above the bishop toward the target.
            Vector2 v2Shot = Utility.Normalize(v2Target - xOwner.xTransform.v2Pos);

            Vector2 v2Shoot = xOwner.xTransform.v2Pos + new Vector2(8, -27);

            _EnemySpells_MimicFireSpit xFire = Program.game._EntityMaster_AddSpellInstance(iSpellID, SpellCodex.SpellTypes._EnemySkill_MimicFireSpit, xOwner, xOwner.xTransform.v2Pos) as _EnemySpells_MimicFireSpit;

            xFire.v2Target = v2Target;
            xFire.v2Origin = v2Shoot;
            xFire.iBurnDamage = (int)(xOwner.xBaseStats.iATK * 1.75f);
            // Travel time is max(80 - 5 * difficulty, 55) plus 0 to 29 random frames. At
            // difficulty 2 that is 70 to 99; from difficulty 5 on, the floor of 55 applies.
            xFire.iTravelTime = Math.Max(80 - CAS.DifficultySetting * 5, 55) + CAS.RandomInLogic.Next(30);

            xFire.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xFire.xAttackPhasePlayer.xStats.fKnockBack = 20;
            xFire.xAttackPhasePlayer.xStats.fArmorPenetration = 0.7f;

            xFire.fMaxHeight = 50 + CAS.RandomInVisual.Next(30);

            xFire.xRenderComponent.fVirtualHeight = 30;

            xFire.iVersion = 1;

            // Lifetime is 1000 + 200 * difficulty frames, for example 1400 at difficulty 2,
            // counted down on the ruler.
            int iStaysAlive = 1000 + 200 * CAS.DifficultySetting;

            xRulerBishop.liActiveFires.Add(iStaysAlive);

            xFire.CreateTargetIndicator();

            // Duplicate cues are allowed only around this one sound, so overlapping spits each
            // play it.
            SoundSystem.AllowDuplicateCues = true;
            xFire.PlaySound();
            SoundSystem.AllowDuplicateCues = false;

            xFire.bSharePositionToClient = true;


            var xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_BishopBattleBagman>();

            // When the bagman exists, the fire's effects are collected in its list.
            if (xBagman != null)
                xFire.lxAddEffectsToThisList = xBagman.lxFirePyreFires;
        }

        public void DisappearInSmoke(bool bSetToWaitingInPool = true)
        {
            // Returns at once for a bishop already waiting in the pool. Animation 202 is the one
            // the spear rise switches to, so spears get their own vanish sound.
            if (enCurrentAction == Action.WaitingInPool)
                return;

            if (xOwner.xRenderComponent.iActiveAnimation == 202)
                CAS.SoundSystem.PlayCue("Bishop_SpearDisappear", xOwner.xTransform.v2Pos);
            else CAS.SoundSystem.PlayCue("Bishop_Disappear", xOwner.xTransform.v2Pos);


            MakeUntargetable();

            Watchers.FadeAwayInPixelExplosion xPixelEffect;

            float fExperienceFormula = 1.3f;
            float fForceFormula = 0.92f;

            xPixelEffect = new Watchers.FadeAwayInPixelExplosion(xOwner.xRenderComponent, 0, fExperienceFormula, fForceFormula, 5, 15, false);
            {
                for (int i = 0; i < 4; i++)
                    xPixelEffect.lenEffects.Add((SortedAnimated.SortedAnimatedEffects)(15175 + i));
            }
            xPixelEffect.fOverrideAppearChance = 0.1f;
            xPixelEffect.iFadeOutAt = 120;

            Program.game._EntityMaster_AddWatcher(xPixelEffect, true);



            // Parks the bishop far off-screen at x = -10000 with a random y from 0 to 499.
            xOwner.xTransform.v2Pos = new Vector2(-10000, CAS.RandomInLogic.Next(500));
            xOwner.xRenderComponent.SwitchAnimation(2);

            // Passing false keeps the current state. The multi-slash uses this so the ruler stays
            // in MultiSlash_DuringSpawn while hidden.
            if (bSetToWaitingInPool)
                enCurrentAction = Action.WaitingInPool;

            RemoveFromRoaming();

            xRulerBishop.lxBishopPool.Remove(this);
            // Since GetAvailableFromPool scans from the front, the bishop that just vanished is
            // the last to be picked again.
            xRulerBishop.lxBishopPool.Add(this); // moving the least recently used to the bottom of the pool

            FadeOutTargetIndicator();

            // Instruction 8 repeats the vanish on clients with the same flag.
            SendClientInstruction(8, bSetToWaitingInPool? 1 : 0);
        }

        public void DisappearInSmoke_OnDeath()
        {
            // Death version: two stronger bursts pushed away from the local player. The ruler ends
            // in Meta_Dead, every other bishop in WaitingInPool.
            MakeUntargetable();
            Watchers.FadeAwayInPixelExplosion xPixelEffect;

            float fFormula = 6.5f;
            float fForceFormula = 0.94f;

            xPixelEffect = new Watchers.FadeAwayInPixelExplosion(xOwner.xRenderComponent, 0, fFormula, fForceFormula, 5, 15, false);
            {
                for (int i = 0; i < 7; i++)
                    xPixelEffect.lenEffects.Add((SortedAnimated.SortedAnimatedEffects)(15175 + i));
            }
            xPixelEffect.fOverrideAppearChance = 0.25f;
            xPixelEffect.iFadeOutAt = 120;
            xPixelEffect.v2OverrideDirection = Utility.Normalize(xOwner.xTransform.v2Pos - CAS.LocalPlayer.xEntity.xTransform.v2Pos);

            Program.game._EntityMaster_AddWatcher(xPixelEffect, true);

            float fFormula2 = 3.5f;
            float fForceFormula2 = 0.92f;

            xPixelEffect = new Watchers.FadeAwayInPixelExplosion(xOwner.xRenderComponent, 0, fFormula2, fForceFormula2, 5, 15, false);
            {
                for (int i = 0; i < 7; i++)
                    xPixelEffect.lenEffects.Add((SortedAnimated.SortedAnimatedEffects)(15175 + i));
            }
            xPixelEffect.fOverrideAppearChance = 0.25f;
            xPixelEffect.iFadeOutAt = 120;
            xPixelEffect.v2OverrideDirection = Utility.Normalize(xOwner.xTransform.v2Pos - CAS.LocalPlayer.xEntity.xTransform.v2Pos);

            Program.game._EntityMaster_AddWatcher(xPixelEffect, true);

            xOwner.xTransform.v2Pos = new Vector2(-10000, CAS.RandomInLogic.Next(500));

            if (IsRuler)
                enCurrentAction = Action.Meta_Dead;
            else enCurrentAction = Action.WaitingInPool;

            xOwner.xRenderComponent.SwitchAnimation(2);
        }

        public void RemoveFromRoaming()
        {
            // Clears the roam bookkeeping: list entry, flag, damage tally and timer. Hit-animation
            // switching is turned off and knockback resistance is set to -1.
            xRulerBishop.lxRoamingBishops.Remove(this);
            bIsRoaming = false;
            iDamageTakenDuringThisRoam = 0;
            iTimeRoaming = 0;

            xOwner.bAutoSwitchToHitAnimation = false;
            xOwner.xBaseStats.iKnockbackResistance = -1;
        }

        public void TurnIntoRoam()
        {
            // While the multi-slash runs, a bishop asked to roam vanishes instead. A bishop that
            // already roams is left untouched.
            if (IsActionActive(Action.Meta_MultiSlashSpawn))
            {
                DisappearInSmoke(true);
                return;
            }

            if (bIsRoaming)
                return;


            xRulerBishop.lxRoamingBishops.Add(this);
            enCurrentAction = Action.Roaming_Waiting;

            // The server drops the lock, so Roaming_Waiting picks a fresh target.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                xPlayerLockedOnto = null;

            iCounter = 0;
            bIsRoaming = true;

            // Instruction 10 makes clients call TurnIntoRoam too.
            SendClientInstruction(10);
        }

        public void AppearForRoam(Vector2 v2Pos)
        {
            // Unlike TurnIntoRoam, this places the bishop, shows it, does not check bIsRoaming and
            // ends any passive roam. Instruction 7 mirrors it.
            xOwner.xTransform.SetBoth(v2Pos);

            MakeTargetable();

            CreateAppearEffect();
            enCurrentAction = Action.Roaming_Waiting;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                xPlayerLockedOnto = null;

            iCounter = 0;

            xRulerBishop.lxRoamingBishops.Add(this);
            bIsRoaming = true;
            bPassiveInitialRoam = false;

            SendClientInstruction(7, v2Pos.X, v2Pos.Y);
        }

        public SortedAnimated CreateAppearEffect()
        {
            // Returns the smoke so that callers can speed it up.
            SortedAnimated xSmoke = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Bishop_AppearSmokeA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xSmoke.xRenderComponent.fVirtualHeight = 5;
            CAS.SoundSystem.PlayCue("Bishop_Appear", xOwner.xTransform.v2Pos);
            return xSmoke;
        }

        public void SetAsRoamingInCutscene(Vector2 v2Pos)
        {
            // Cutscene roam: the bishop is added to the roaming list as passive and no instruction
            // is sent.
            xOwner.xTransform.SetBoth(v2Pos);

            MakeTargetable();

            CreateAppearEffect();
            enCurrentAction = Action.Roaming_InCutscene;

            iCounter = 0;

            xRulerBishop.lxRoamingBishops.Add(this);
            bIsRoaming = true;
            bPassiveInitialRoam = true;
        }

        /// <summary>
        /// Non-ruler roamers vanish from the front until at most iToLetLive remain. A ruler found
        /// at the front is pulled out and put back last, so it stays on top of the survivors. For
        /// example, [ruler, A, B] with 1 ends as [B, ruler].
        /// </summary>
        public void EndAllRoaming(int iToLetLive = 0)
        {
            BishopAI xRulerInList = null;
            while (lxRoamingBishops.Count > iToLetLive)
            {
                if (!lxRoamingBishops[0].IsRuler)
                {
                    // DisappearInSmoke removes the bishop from the list through RemoveFromRoaming,
                    // which is what shrinks the count.
                    lxRoamingBishops[0].DisappearInSmoke();
                }
                else
                {
                    xRulerInList = lxRoamingBishops[0];
                    lxRoamingBishops.RemoveAt(0);
                }
            }

            if (xRulerInList != null)
                lxRoamingBishops.Add(xRulerInList); //to be left at the bottom
        }



        /// <summary>
        /// Server only. Writes byte 0 and the lock target for case 0 of OnAdvancedNetworkMessage.
        /// </summary>
        private void SendPlayerLockedOnto()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage(true);

                msg.Write((byte)0);
                Program.game._EntityMaster_WriteActor(msg, xPlayerLockedOnto);

                SendMessage(msg);
            }
        }

        /// <summary>
        /// Runs on the ruler off-client. It counts roaming time, then, unless decisions are
        /// blocked, counts down to the next pattern. At zero it picks a pattern, adds it to
        /// lenActiveActions, starts it and sets the next gap.
        /// </summary>
        public void UpdateMetaFlow()
        {
            if (xRulerBishop.lxRoamingBishops.Count > 0)
            {
                // Roaming timers advance even while decisions are blocked.
                iTimeRoaming++;
                iTimeSinceFormalRoamingAction++;
            }

            if (bBlockMetaDecision)
                return;

            iMetaDecisionCountDown--;

            if (iMetaDecisionCountDown <= 0)
            {
                int iPatternToDo = 0;

                Action enWhatWasChosen;

                if (bRandomPatternsFromNowOn)
                {
                    do
                    {
                        // Draws from the bag, redrawing while the pick equals either of the last
                        // two patterns, so no pattern runs three times in a row.
                        enWhatWasChosen = lenPatternsLeftToChooseFrom[CAS.RandomInLogic.Next(lenPatternsLeftToChooseFrom.Count)];
                    }
                    while (lenLatestActionsDone.Count >= 2 && (lenLatestActionsDone[0] == enWhatWasChosen || lenLatestActionsDone[1] == enWhatWasChosen)); //avoid three of same in row


                    lenPatternsLeftToChooseFrom.Remove(enWhatWasChosen);

                    // An emptied bag is refilled with five base patterns, plus fire toss and
                    // multi-slash once enough refills have happened and HP is low enough.
                    if (lenPatternsLeftToChooseFrom.Count == 0)
                    {
                        iPatternResets++;

                        lenPatternsLeftToChooseFrom.Add(Action.Meta_SpearsFromBelow);
                        lenPatternsLeftToChooseFrom.Add(Action.Meta_MaxiSideJavelins);
                        lenPatternsLeftToChooseFrom.Add(Action.Meta_MultiRoam);
                        lenPatternsLeftToChooseFrom.Add(Action.Meta_BigScythe);
                        lenPatternsLeftToChooseFrom.Add(Action.Meta_SwordThrow);

                        if (iPatternResets > 1 && xOwner.xBaseStats.HPAsPercentage <= 0.9f)
                            lenPatternsLeftToChooseFrom.Add(Action.Meta_FireToss);

                        if (iPatternResets > 2 && xOwner.xBaseStats.HPAsPercentage <= 0.8f)
                            lenPatternsLeftToChooseFrom.Add(Action.Meta_MultiSlashSpawn);                        
                    }

                    //deal with history
                    lenLatestActionsDone.Insert(0, enWhatWasChosen);


                    // Keeps at most five entries, dropping the oldest.
                    if (lenLatestActionsDone.Count > 5)
                        lenLatestActionsDone.RemoveAt(5);
                }
                else
                {
                    // Scripted opening: the first pick is 0, the scythe. The second pick is 1, the
                    // sword throw, which switches to random picks and seeds the bag with
                    // multi-roam.
                    iPatternToDo = (iLastChosenAction + 1) % 5;
                    iLastChosenAction = iPatternToDo;

                    if (iPatternToDo == 0)
                    {
                        enWhatWasChosen = Action.Meta_BigScythe;
                        lenLatestActionsDone.Add(enWhatWasChosen);
                    }
                    else
                    {
                        enWhatWasChosen = Action.Meta_SwordThrow;
                        bRandomPatternsFromNowOn = true;

                        lenLatestActionsDone.Insert(0, enWhatWasChosen);

                        lenPatternsLeftToChooseFrom.Add(Action.Meta_MultiRoam);
                    }
                }

                lenActiveActions.Add(enWhatWasChosen);

                if (enWhatWasChosen == Action.Meta_SpearsFromBelow)
                {
                    // Up to 12 spears, minus one for each current roamer; the loop stops early if
                    // the pool runs dry.
                    int iSpearsMax = 12 - lxRoamingBishops.Count;

                    for (int i = 0; i < iSpearsMax; i++)
                    {
                        BishopAI xAvailable = GetAvailableFromPool();

                        if (xAvailable == null)
                            break;

                        Vector2 v2Start;
                        do
                        {
                            // Random points in recHomeRectangle are redrawn until one is clear of
                            // static collision within radius 20.
                            v2Start = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);

                        }
                        while (Program.game._CollisionMaster_CheckVsStatic(v2Start, 20, 1));

                        xAvailable.SetupForSpearAttack(v2Start);
                        // Staggers the rises. Spear i starts at -4 * i and rises at counter 30, so
                        // spear 3 rises 42 updates after the pick.
                        xAvailable.iCounter = -4 * i;


                        // True only for the first spear, and only when nobody is roaming.
                        if (i < 1 - lxRoamingBishops.Count)
                            xAvailable.bMakeRoamingAfterCurrentAction = true;
                    }

                    iMetaDecisionCountDown = 300;
                }
                else if (enWhatWasChosen == Action.Meta_BigScythe)
                {
                    // From the first refill on, the scythe clears the roamers, keeping one after
                    // more than two refills.
                    if (iPatternResets > 0)
                        EndAllRoaming(iPatternResets > 2 ? 1 : 0);

                    // The ruler vanishes, which leaves the roam and reorders the pool, then
                    // reappears at (318, 138) to swing.
                    DisappearInSmoke();

                    enCurrentAction = Action.GiantScythe_PrepareLeftRight;
                    // Starting at -60 makes the first wind-up take 140 updates before the counter
                    // reaches 80.
                    iCounter = -60;
                    iScytheSlashesToDo = 3;

                    xOwner.xRenderComponent.SwitchAnimation(100, Animation.CancelOptions.IgnoreIfPlaying);
                    xOwner.xTransform.SetBoth(new Vector2(318, 138));
                    CreateAppearEffect();
                    MakeTargetable();
                    bBlockMetaDecision = true;
                    iMetaDecisionCountDown = 120;

                    // Freeze immunity lasts until the wind-down in GiantScythe_WaitEnd.
                    xOwner.xBaseStats.bFreezeImmunity = true;

                    SendClientInstruction(9);
                }
                else if (enWhatWasChosen == Action.Meta_SwordThrow)
                {
                    // Keeps at most one roamer while the chain runs.
                    EndAllRoaming(1);

                    BishopAI xThrower = GetAvailableFromPool();

                    xThrower.enCurrentAction = Action.Throw_GoingToThrow_FirstOne;
                    xThrower.iCounter = 0;
                    xThrower.iThrowsLeftToDo = 3;
                    xThrower.iThrowsDone = 0;

                    xThrower.xOwner.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);

                    // The thrower's start is the last free point on a ray of up to 600 units from
                    // (328, 215) in a random direction.
                    Vector2 v2StartPos = new Vector2(328, 214 + 1);
                    Vector2 v2ThrowDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);

                    v2StartPos = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(v2StartPos, v2StartPos + v2ThrowDir * 600, 10, 10, xOwner.xCollisionComponent.ibitCurrentColliderLayer);

                    xThrower.xOwner.xTransform.SetBoth(v2StartPos);

                    xThrower.MakeTargetable();
                    xThrower.CreateAppearEffect();

                    // Sent through the thrower, so the instruction reaches that bishop's client
                    // copy.
                    xThrower.SendClientInstruction(11, v2StartPos.X, v2StartPos.Y, v2ThrowDir.X, v2ThrowDir.Y);


                    // The ruler joins the roam, reappearing at (200, 180) if it was in the pool.
                    if (enCurrentAction == Action.WaitingInPool)
                        AppearForRoam(new Vector2(200, 180));
                    else TurnIntoRoam();

                    iMetaDecisionCountDown = 300;
                }
                else if (enWhatWasChosen == Action.Meta_MaxiSideJavelins || enWhatWasChosen == Action.Meta_MaxiSideJavelins_WithTimeFreeze)
                {
                    if (enWhatWasChosen == Action.Meta_MaxiSideJavelins_WithTimeFreeze)
                    {
                        // The time-freeze variant sends instruction 2 to the bagman.
                        var xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_BishopBattleBagman>();
                        xBagman.OnInstruction(2);
                    }

                    // Difficulty 0 opens two gaps in the javelin wall; other difficulties open
                    // one.
                    int iJavelinCount = CAS.DifficultySetting == 0 ? 2 : 1;

                    EndAllRoaming(0);

                    // Each gap removes a lane and the one after it. A pick of 4 clears lanes 4 and
                    // 5, leaving nine javelins. A pick of 0, 1, 9 or 10 instead clears lanes 0, 1,
                    // 9 and 10 and stops picking.
                    List<int> lResults = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
                    List<int> lTestWith = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

                    for (int i = 0; i < iJavelinCount; i++)
                    {
                        int iPick = lTestWith[CAS.RandomInLogic.Next(lTestWith.Count)];

                        if (iPick >= 9 || iPick <= 1)
                        {
                            lResults.Remove(9);
                            lResults.Remove(10);
                            lResults.Remove(0);
                            lResults.Remove(1);
                            break;
                        }
                        else
                        {
                            lResults.Remove(iPick);
                            lResults.Remove(iPick + 1);
                            lTestWith.Remove(iPick);
                        }
                    }

                    // The shuffle changes the order in which lanes are assigned, which together
                    // with the alternating type decides each lane's direction.
                    lResults = Utility.RandomizeList<int>(lResults, CAS.RandomInLogic);

                    // The type alternates per javelin. Type 0 starts at the left wall and flies
                    // right; type 1 starts at the right wall and flies left.
                    int iJavelinType = CAS.RandomInLogic.Next(2);

                    DisappearInSmoke(true);

                    for (int i = 0; i < lResults.Count; i++)
                    {
                        Vector2 v2Start = new Vector2(iJavelinType == 0 ? lv2SideJavelinXPostions[lResults[i]].X : lv2SideJavelinXPostions[lResults[i]].Y, lfSideJavelinYPositions[lResults[i]]);
                        Vector2 v2Target = new Vector2(iJavelinType == 1 ? lv2SideJavelinXPostions[lResults[i]].X : lv2SideJavelinXPostions[lResults[i]].Y, lfSideJavelinYPositions[lResults[i]]);

                        Vector2 v2Dir = iJavelinType == 0 ? new Vector2(1, 0) : new Vector2(-1, 0);
                        iJavelinType = (iJavelinType + 1) % 2;

                        BishopAI xJav = GetAvailableFromPool();

                        if (xJav == null)
                            break;

                        xJav.xOwner.xTransform.SetBoth(v2Start);

                        xJav.MakeTargetable();

                        // Each javelin gets up to 11 extra frames of delay and its own spell ID
                        // from the pool.
                        xJav.SetupForJavelinToss(v2Target, CAS.RandomInLogic.Next(12), SoG.ISpellInstance.iIDPool++);

                        // Only the first javelin can become a roamer, and only when nobody roams.
                        if (i < 1 - lxRoamingBishops.Count)
                            xJav.bMakeRoamingAfterCurrentAction = true;
                    }

                    // Blocks decisions until the first javelin finishes, and leaves 60 updates
                    // after that.
                    bBlockMetaDecision = true;
                    iMetaDecisionCountDown = 60;
                }
                else if (enWhatWasChosen == Action.Meta_MultiRoam)
                {
                    List<WorldActor> xTargets = Program.game._Enemy_GetTargetList(this, true);
                    // With no target the countdown stays at or below zero, so the pick is retried
                    // on the next update.
                    if (xTargets.Count == 0)
                        return;

                    xPlayerLockedOnto = xTargets[0];
                    SendPlayerLockedOnto();

                    if (enCurrentAction == Action.WaitingInPool)
                        AppearForRoam(new Vector2(200, 180));
                    else if (!bIsRoaming)
                        TurnIntoRoam();

                    // Tops the roamers up to three.
                    int iReemerge = 3 - lxRoamingBishops.Count;

                    for (int i = 0; i < iReemerge; i++)
                    {

                        int iSafetyCounter = 0;

                        Vector2 v2AppearPos = Vector2.Zero;

                        Vector2 v2FallbackOption = Vector2.Zero;

                        float fBestDistance = 10000;
                        float fMinDistance = 60;
                        float fMaxDistance = 110;
                        // Up to 50 random points in the arena rectangle are tried. A point within
                        // 40 units of a roamer is rejected, and one whose nearest living player is
                        // within 60 to 110 units is taken at once.
                        do
                        {
                            iSafetyCounter++;

                            v2AppearPos = Utility.RandomizePositionInsideRectangle(new Rectangle(162, 153, 319, 131), CAS.RandomInLogic);

                            float fClosestPlayerDistance = 1000;

                            bool bTooCloseToOtherBishop = false;

                            foreach (BishopAI enemy in xRulerBishop.lxRoamingBishops)
                            {
                                if (Vector2.Distance(enemy.xOwner.xTransform.v2Pos, v2AppearPos) < 40)//this prevents reemergences from being too stacked
                                    bTooCloseToOtherBishop = true;

                            }

                            if (!bTooCloseToOtherBishop)
                            {


                                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                                {
                                    if (xView.xViewStats.bIsDead)
                                        continue;

                                    float f = Vector2.Distance(xView.xEntity.xTransform.v2Pos, v2AppearPos);

                                    if (f < fClosestPlayerDistance)
                                        fClosestPlayerDistance = f;
                                }

                                if (Utility.IsWithinRange(fClosestPlayerDistance, fMinDistance, fMaxDistance))
                                {
                                    v2FallbackOption = v2AppearPos;
                                    break;
                                }
                                else
                                {
                                    // Otherwise the fallback takes any point farther than the
                                    // minimum distance, or the first point while none is stored.
                                    // If every point is rejected, it stays at Vector2.Zero.
                                    if (fClosestPlayerDistance > fMinDistance && fClosestPlayerDistance < fBestDistance)
                                        v2FallbackOption = v2AppearPos;
                                    else if (v2FallbackOption == Vector2.Zero)
                                        v2FallbackOption = v2AppearPos;
                                }
                            }
                        }
                        while (iSafetyCounter < 50);


                        BishopAI xNext = GetAvailableFromPool();

                        if (xNext == null)
                            break;

                        xNext.AppearForRoam(v2FallbackOption);
                    }

                    iMetaDecisionCountDown = 600;
                }
                else if (enWhatWasChosen == Action.Meta_FireToss)
                {
                    // Recruits up to four fire tossers.
                    for (int i = 0, iBishopCount = 4; i < iBishopCount; i++)
                    {
                        BishopAI xNext = GetAvailableFromPool();

                        if (xNext == null)
                            break;

                        Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);

                        Vector2 v2AimPos = new Vector2(318, 210);

                        // Each tosser stands at the last free point on a ray of up to 400 units
                        // from (318, 210) in a random direction.
                        Vector2 v2GoPos = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(v2AimPos, v2AimPos + v2Dir * 400, 10, 10, 1);

                        xNext.SetupForFireToss(v2GoPos, ISpellInstance.iIDPool);
                        // Reserves five IDs per tosser for its spits.
                        ISpellInstance.iIDPool += 5;

                        // The first tosser becomes a roamer when fewer than three bishops roam.
                        if (i == 0 && lxRoamingBishops.Count < 3)
                            xNext.bMakeRoamingAfterCurrentAction = true;
                    }

                    iMetaDecisionCountDown = 200;
                }
                else if (enWhatWasChosen == Action.Meta_MultiSlashSpawn)
                {
                    EndAllRoaming();

                    DisappearInSmoke();

                    enCurrentAction = Action.MultiSlash_Prepare;
                    iCounter = 0;

                    // Slash count is (6 + difficulty) * (0.7 + 0.3 * living players), truncated.
                    // At difficulty 1 with two players: 7 * 1.3 = 9.1, so 9.
                    iMultiSlashToDo = (int)((6 + CAS.DifficultySetting) * (0.7f + CAS.NumberOfLivingPlayers * 0.3f));

                    xOwner.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    xOwner.xTransform.SetBoth(new Vector2(318, 138));
                    CreateAppearEffect();
                    MakeTargetable();

                    bBlockMetaDecision = true;
                    iMetaDecisionCountDown = 60;

                    SendClientInstruction(13);
                }
            }
        }

        public override void OnClientUpdate()
        {
            OnUpdate();

            // Runs one extra update per frame while behind the host. The bInCatchUpUpdate flag keeps the nested
            // OnUpdate from starting a second catch-up inside itself.
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;

                // The render component is updated too, so animations and their callbacks keep pace
                // with the extra logic step.
                xOwner.xRenderComponent.Update();
                OnUpdate();
                iClientDelayToCover--;

                bInCatchUpUpdate = false;
            }
        }

        /// <summary>
        /// Order of work: inactive or pooled non-rulers return at once; the ruler runs meta-flow
        /// and fire timers; the counter is incremented; a dying bishop stops there; then the
        /// current state's branch runs.
        /// </summary>
        public override void OnUpdate()
        {
            if (!bActive)
                return;

            if (enCurrentAction == Action.WaitingInPool && !IsRuler)
                return;


            if (IsRuler)
            {
                //META-FLOW
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    UpdateMetaFlow();

                // Counts down each fire; RemoveAt(i--) keeps the loop on the next entry after a
                // removal.
                for (int i = 0; i < liActiveFires.Count; i++)
                {
                    int iFireCounter;

                    iFireCounter = liActiveFires[i];
                    iFireCounter--;

                    if (iFireCounter <= 0)
                    {
                        liActiveFires.RemoveAt(i--);
                        continue;
                    }

                    liActiveFires[i] = iFireCounter;
                }

                var iFrame = Program.game.xStateMaster.iInGameFrameUpdates % 60;
            }

            iCounter++;

            if (bGonnaDie)
                return;


            if (xPlayerLockedOnto != null)
            {
                int iTime = 40;

                // Bobs the indicator on a 40-frame cycle, with the curve value scaled by 10, and
                // keeps it on the locked player.
                xTargetIndicator.xRenderComponent.v2OffsetRenderPos.Y = Utility.Percent_RealAndragrad(Program.game.xStateMaster.iInGameFrameUpdates % iTime / (float)iTime) * 10;

                xTargetIndicator.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;
            }

            // Spear timeline: rise at counter 30, strike for 50 updates, wait 40, then vanish or
            // turn into a roamer.
            if (enCurrentAction == Action.SpearOutOfGround_Prepare)
            {
                int iWhenStart = 30;

                if (iCounter == iWhenStart)
                {
                    xOwner.xRenderComponent.SwitchAnimation(202);
                    enCurrentAction = Action.SpearOutOfGround_Attack;
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.SpearOutOfGround_Attack)
            {
                int iWhenEnd = 50;

                if (iCounter == iWhenEnd)
                {
                    enCurrentAction = Action.SpearOutOfGround_WaitEnd;
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.SpearOutOfGround_WaitEnd)
            {
                int iWaitBeforeDespa = 40;

                if (iCounter == iWaitBeforeDespa)
                {
                    // Each spear removes the pattern; removing it when already gone has no effect.
                    xRulerBishop.lenActiveActions.Remove(Action.Meta_SpearsFromBelow);

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        if (!bMakeRoamingAfterCurrentAction)
                            DisappearInSmoke();

                        else TurnIntoRoam();
                    }
                }
            }

            //sword throw
            if (enCurrentAction == Action.Throw_GoingToThrow_FirstOne)
            {
                // The first thrower waits 50 updates, then the counter restarts at -40, giving
                // another 110 updates before the throw.
                if (iCounter == 50)
                {
                    xOwner.xRenderComponent.SwitchAnimation(300);
                    enCurrentAction = Action.Throw_GoingToThrow;
                    iCounter = -40;
                }
            }

            else if (enCurrentAction == Action.Throw_GoingToThrow)
            {
                if (iCounter == 70)
                {
                    // Only non-clients start the throw; clients enter Throw_Throwing through
                    // instruction 2.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(301);
                        enCurrentAction = Action.Throw_Throwing;
                        iCounter = 0;
                    }
                }
            }
            else if (enCurrentAction == Action.Throw_Throwing)
            {
                // Switches to the throw animation at 25 and clears the lists and vanishes at 40.
                if (iCounter == 25)
                {
                    xOwner.xRenderComponent.SwitchAnimation(302);
                }
                else if (iCounter == 40)
                {
                    lv2ThrowSwordToThesePlaces.Clear();
                    lxBishopsToGetSwords.Clear();

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        DisappearInSmoke();
                }
            }

            //big scythe
            if (enCurrentAction == Action.GiantScythe_PrepareLeftRight || enCurrentAction == Action.GiantScythe_PrepareRightLeft)
            {
                // Each wind-up ends at counter 80 and swings toward the matching side.
                if (iCounter == 80)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(enCurrentAction == Action.GiantScythe_PrepareLeftRight ? 102 : 108));
                    enCurrentAction = (enCurrentAction == Action.GiantScythe_PrepareLeftRight ? Action.GiantScythe_AttackLeftRight : Action.GiantScythe_AttackRightLeft);
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.GiantScythe_AttackLeftRight || enCurrentAction == Action.GiantScythe_AttackRightLeft)
            {
                // Each slash lasts 30 updates. The last one clears the pattern; otherwise the next
                // wind-up starts at counter 65, only 15 updates before its swing.
                if (iCounter == 30)
                {
                    iScytheSlashesToDo--;

                    if (iScytheSlashesToDo == 0)
                    {
                        lenActiveActions.Remove(Action.Meta_BigScythe);
                        enCurrentAction = Action.GiantScythe_WaitEnd;
                        iCounter = 0;
                    }
                    else
                    {   
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(enCurrentAction == Action.GiantScythe_AttackLeftRight ? 105 : 106));
                        enCurrentAction = (enCurrentAction == Action.GiantScythe_AttackLeftRight ? Action.GiantScythe_PrepareRightLeft : Action.GiantScythe_PrepareLeftRight);
                        iCounter = 65;
                    }
                }
            }
            else if (enCurrentAction == Action.GiantScythe_WaitEnd)
            {                
                // At 20 the wind-down animation plays and freeze immunity ends. At 60 the ruler
                // roams again and lets the next pattern be picked.
                if(iCounter == 20)
                {
                    xOwner.xRenderComponent.SwitchAnimation(104);

                    xOwner.xBaseStats.bFreezeImmunity = false;
                }

                if (iCounter == 60)
                {
                    TurnIntoRoam();
                    xOwner.xRenderComponent.SwitchAnimation(2);
                    xRulerBishop.bBlockMetaDecision = false;
                    iTimeSinceFormalRoamingAction = 0;
                }
            }

            if (enCurrentAction == Action.Javelin_Prepare)
            {
                // Timeline: animation at 60, aim indicator at 80 and throw at 110. With time
                // freeze the throw moves to 154, the indicator to 64, and bagman instruction 3 is
                // sent at 110.
                int iStartAt = 60;
                int iShotAt = 30;
                int iOnForceFrComplete = iStartAt + 50;
                int iShotCounter = -100000;

                if (xRulerBishop.CurrentMetaAction == Action.Meta_MaxiSideJavelins_WithTimeFreeze)
                {
                    iShotCounter = iOnForceFrComplete;
                    iOnForceFrComplete += 44;
                    iShotAt += 60;
                }

                

                if (iCounter == iStartAt)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 401 : 403));
                }
                else if (iCounter == iOnForceFrComplete - iShotAt)
                {
                    Animation.LoopSettings en = Animation.LoopSettings.Looping;
                    int iIndicate = 16;
                    int iIndicateTime = 80;

                    Animation aIndicator = new Animation(0, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Bishop/Javelin/Indicator/Mid"), new Vector2(0, 8), iIndicateTime, 1, 1, 16, 0, 0, 19, en, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                        new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.CallbackFromOwner, 5, 1)));
                    // Draws the aim indicator from the bishop to its target.
                    Program.game._EntityMaster_AddWatcher(new Watchers.BishopSpearIndicatorWatcher(xOwner.xTransform.v2Pos, v2JavelinThrowTarget, iIndicate, 5, aIndicator));
                }
                else if(iCounter == iShotCounter)
                {
                    var xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_BishopBattleBagman>();
                    xBagman.OnInstruction(3);
                }
                else if(iCounter == iOnForceFrComplete)
                {
                    enCurrentAction = Action.Javelin_Thrown;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 405 : 407));
                }
            }
            else if (enCurrentAction == Action.Javelin_Thrown)
            {
                // Recovery animation at 40; at 140 the bishop leaves.
                if (iCounter == 40)
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 409 : 411));

                else if (iCounter == 140)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // The first javelin to finish unblocks decisions and clears both javelin
                        // patterns.
                        if (xRulerBishop.CurrentMetaAction == Action.Meta_MaxiSideJavelins || xRulerBishop.CurrentMetaAction == Action.Meta_MaxiSideJavelins_WithTimeFreeze)
                        {
                            xRulerBishop.bBlockMetaDecision = false;
                            xRulerBishop.lenActiveActions.Remove(Action.Meta_MaxiSideJavelins);
                            xRulerBishop.lenActiveActions.Remove(Action.Meta_MaxiSideJavelins_WithTimeFreeze);
                        }

                        if (!bMakeRoamingAfterCurrentAction)
                            DisappearInSmoke();

                        else TurnIntoRoam();
                    }
                }
            }

            //FIRE TOSS
            if (enCurrentAction == Action.Meta_FireToss)
            {
                // After 40 updates one random point in the arena rectangle is queued and sent with
                // instruction 15.
                if(iCounter == 40)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        int iFireHits = 1;

                        for (int i = 0; i < iFireHits; i++)
                        {
                            Vector2 v2Point = Utility.RandomizePositionInsideRectangle(new Rectangle(156, 165, 318, 99), CAS.RandomInLogic);

                            if(enCurrentAction == Action.Roaming_FireToss_Throwing && xPlayerLockedOnto != null)
                            {
                                v2Point = xPlayerLockedOnto.xTransform.v2Pos;
                            }

                            lv2TossFireHere.Add(v2Point);
                            SendClientInstruction(15, v2Point.X, v2Point.Y);
                        }

                        xOwner.xRenderComponent.SwitchAnimation(500);
                        enCurrentAction = Action.FireToss_Toss;
                        iCounter = 0;
                    }
                }
            }

            else if (enCurrentAction == Action.FireToss_Toss)
            {
                // Toss lasts 220 updates before the pattern is cleared and the bishop leaves.
                if (iCounter == 220)
                {
                    xRulerBishop.lenActiveActions.Remove(Action.Meta_FireToss);

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        if (!bMakeRoamingAfterCurrentAction)
                            DisappearInSmoke();

                        else TurnIntoRoam();
                    }
                }
            }

            if (enCurrentAction == Action.MultiSlash_Prepare)
            {
                // Animation at 30, bagman instruction 0 at 70, and at 120 the ruler hides without
                // entering the pool.
                if (iCounter == 30)
               {
                    xOwner.xRenderComponent.SwitchAnimation(600);

                }
                else if (iCounter == 70)
                {
                    var xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_BishopBattleBagman>();
                    xBagman.OnInstruction(0);
                    
                }
                else if (iCounter == 120)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        DisappearInSmoke(false);
                        enCurrentAction = Action.MultiSlash_DuringSpawn;
                        iCounter = 0;
                    }
                }
            }
            else if (enCurrentAction == Action.MultiSlash_DuringSpawn)
            {
                // Spawning is decided only off-client.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                if (iCounter == 60)
                {
                    WorldActor xAimAt = null;

                    List<PlayerView> xPlayers = Program.game._Players_GetPlayersSortedByNumber();

                    // Removes dead players while iterating, so i-- keeps the index right.
                    for (int i = 0; i < xPlayers.Count; i++)
                    {
                        if (xPlayers[i].xViewStats.bIsDead)
                        {
                            xPlayers.RemoveAt(i--);
                            continue;
                        }
                    }

                    if (xPlayers.Count > 0)
                        xAimAt = xPlayers[byLastMultislashTarget % xPlayers.Count].xEntity;
                    else
                    {
                        enCurrentAction = Action.MultiSlash_End;
                        iCounter = 0;
                        return;
                    }

                    byLastMultislashTarget++;

                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        if (CAS.NumberOfLivingPlayers > 1)
                            iLastMultislashSpawnDir = (iLastMultislashSpawnDir >= 0 ? -1 : 1);
                        else
                        {
                            if (iLastMultislashSpawnDir != 0 && iMultiSlashToDo > 4) //otherwise we have too many bishops at once, makes it difficult to reach the target
                                iMultiSlashToDo = 4;

                            iLastMultislashSpawnDir = 0;
                        }
                    }

                    Vector2 v2AppearDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                    int iAppearSkew = CAS.RandomInLogic.Next(4);

                    // Side -1 picks corner 1 or 2 on the right, side 1 picks corner 0 or 3 on the
                    // left, and side 0 lets any of the four corners be drawn.
                    if (iLastMultislashSpawnDir == -1)
                        iAppearSkew = iAppearSkew <= 1 ? 1 : 2;
                    else if (iLastMultislashSpawnDir == 1)
                        iAppearSkew = iAppearSkew <= 1 ? 0 : 3;

                    Vector2 v2SpawnPos;
                    if (iAppearSkew == 0)
                        v2SpawnPos = new Vector2(169, 153);
                    else if (iAppearSkew == 1)
                        v2SpawnPos = new Vector2(468, 157);
                    else if (iAppearSkew == 2)
                        v2SpawnPos = new Vector2(481, 266);
                    else v2SpawnPos = new Vector2(159, 275);

                    BishopAI xSpawn = GetAvailableFromPool();
                    xSpawn.AppearForRoam(v2SpawnPos);
                    xSpawn.enCurrentAction = Action.Roaming_Attack_MovingIntoPosition;
                    xSpawn.iCounter = 0;
                    xSpawn.xPlayerLockedOnto = xAimAt;
                    xSpawn.SendPlayerLockedOnto();
                    xSpawn.bDisappearAfterRoamingAction = true;

                    // The spawned attacker is ghosted so that walls don't block its approach. The
                    // swing turns this off again before vanishing.
                    xSpawn.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

                    xSpawn.SendClientInstruction(19);

                    xSpawn.FadeInTargetIndicator();

                    // On the last slash, after more than three refills, a javelin bishop also
                    // appears opposite the slasher.
                    if(iMultiSlashToDo == 1 && iPatternResets > 3)
                    {
                        // It appears on the far side of the target from the slasher, at the last
                        // free point up to 300 units away.
                        v2AppearDir = xSpawn.xOwner.xTransform.v2Pos.X < xAimAt.xTransform.v2Pos.X ? new Vector2(1, 0) : new Vector2(-1, 0);

                        xSpawn = GetAvailableFromPool();

                        v2SpawnPos = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(xAimAt.xTransform.v2Pos, xAimAt.xTransform.v2Pos + v2AppearDir* 300, 15, 15, 1);

                        xSpawn.AppearForRoam(v2SpawnPos);
                        xSpawn.enCurrentAction = Action.Roaming_Javelin_MovingIntoPosition;
                        xSpawn.iCounter = 0;
                        xSpawn.xPlayerLockedOnto = xAimAt;
                        xSpawn.SendPlayerLockedOnto();
                        // Its jump target is its own spot, so it throws at once.
                        xSpawn.v2JavelinJumpToTarget = v2SpawnPos;
                        xSpawn.bDisappearAfterRoamingAction = true;
                        xSpawn.iJavelinTossID = ISpellInstance.iIDPool++;
                        xSpawn.xOwner.xRenderComponent.SwitchAnimation((ushort)(v2AppearDir.X < 0? 401 : 403));

                        xSpawn.SendClientInstruction(6, xSpawn.xOwner.xTransform.v2Pos.X, xSpawn.xOwner.xTransform.v2Pos.Y, v2SpawnPos.X, v2SpawnPos.Y, xSpawn.xOwner.xRenderComponent.iActiveAnimation, xSpawn.iJavelinTossID);
                    }
                    iMultiSlashToDo--;
                }
                else if (iCounter >= 80)
                {
                    // No new call while any roamer is still closing in or is under 8 updates into
                    // its swing.
                    bool bAbleToCall = true;

                    foreach (BishopAI xBishopInList in lxRoamingBishops)
                    {
                        if (xBishopInList.enCurrentAction == Action.Roaming_Attack_MovingIntoPosition)
                            bAbleToCall = false;

                        else if (xBishopInList.enCurrentAction == Action.Roaming_Attack_Swing && xBishopInList.iCounter < 8)
                            bAbleToCall = false;
                    }


                    if (iMultiSlashToDo > 0)
                    {
                        // With slashes left, the counter drops back to 50 at 100, or on every
                        // check in multiplayer. In solo play a blocked spawn therefore still comes
                        // 50 updates after the previous one.
                        if (iCounter == 100 || CAS.NumberOfLivingPlayers > 1) //if multiple players we must be quick
                            iCounter = 50;
                    }

                    if (bAbleToCall)
                    {
                        if (iMultiSlashToDo == 0)
                        {
                            // With no slashes left, the pattern ends: the ruler reappears at (311,
                            // 148), unblocks decisions and sends bagman instruction 1.
                            xRulerBishop.lenActiveActions.Remove(Action.Meta_MultiSlashSpawn);


                            AppearForRoam(new Vector2(311, 148));
                            iTimeSinceFormalRoamingAction = 30; //lets bishops immediately do fire toss after the phase is done

                            bBlockMetaDecision = false;

                            var xBagman = Program.game._EntityMaster_GetBagmanOfType<Bagmen.EndGame_BishopBattleBagman>();
                            xBagman.OnInstruction(1);
                        }
                        else iCounter = 50;
                    }
                }
            }


            #region Roam behaviours (including start of roam spawn behaviour)

            // Flee threshold is 2% of max HP, for example 200 for 10000 HP.
            int iDamageReqForFleeing = (int)(xOwner.xBaseStats.iMaxHP * 0.02f);

            if (enCurrentAction == Action.Roaming_Waiting || enCurrentAction == Action.Roaming_InHit)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // A waiting bishop no longer in the roaming list vanishes on counter multiples
                    // of 60.
                    if (!xRulerBishop.lxRoamingBishops.Contains(this) && iCounter % 60 == 0)
                    {
                        DisappearInSmoke();
                        return;
                    }

                    if (enCurrentAction == Action.Roaming_InHit)
                    {
                        if (iCounter >= 60)
                        {
                            enCurrentAction = Action.Roaming_Waiting;
                            iCounter = 0;
                        }

                        return;
                    }
                    else
                    {
                        // Locks the first target, or enters Roaming_PermaChill when there is none.
                        if (xPlayerLockedOnto == null)
                        {
                            List<WorldActor> xTargets = Program.game._Enemy_GetTargetList(this, true);
                            if (xTargets.Count > 0)
                            {
                                xPlayerLockedOnto = xTargets[0];
                                SendPlayerLockedOnto();
                            }
                            else
                            {
                                enCurrentAction = Action.Roaming_PermaChill;
                                return;
                            }
                        }
                    }
                }
                else if (xPlayerLockedOnto == null) //if we're on client and wait for lock from server, dont decide behaviour yet
                    return;

                Vector2 v2BelievedPosOfEnemy = xPlayerLockedOnto.GetBelievedPosition(0.25f);
                Vector2 v2DirToPlayer = Utility.Normalize(v2BelievedPosOfEnemy - xOwner.xTransform.v2Pos);

                // Turns to face the player only when the current animation ID is below 8 and has
                // run more than 12 ticks, so facing changes are rate-limited.
                if (xOwner.xRenderComponent.fPassedTicks > 12 && xOwner.xRenderComponent.iActiveAnimation < 8)
                    xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(v2DirToPlayer));

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;//client can only run the above

                float fDistance = Vector2.Distance(xOwner.xTransform.v2Pos, v2BelievedPosOfEnemy);

                // Actions need a gap of 180 - 10 * difficulty frames, for example 160 at
                // difficulty 2, and are then checked every 12 updates.
                int iBaseTimeBetweenActions = 180 - CAS.DifficultySetting * 10;

                if (xRulerBishop.iTimeSinceFormalRoamingAction > iBaseTimeBetweenActions && iCounter % 12 == 0)
                {
                    int iScale = 6;

                    if (xRulerBishop.iTimeSinceFormalRoamingAction > 220)
                        iScale = 5; // 1/5 chance per 12t on top of the above at least

                    // With scale 6, a roll of 5 (one in six) skips this check. With scale 5, every
                    // roll goes on: 0 is javelin, 1 or 3 is dash, 2 is sword throw, 4 is fire
                    // toss.
                    int iAction = CAS.RandomInLogic.Next(iScale);

                    if (iAction >= 5)
                        return;

                    // Only one formal attack at a time: any other roamer busy throwing, closing
                    // in, swinging or jumping cancels the pick.
                    foreach (BishopAI xRoamer in xRulerBishop.lxRoamingBishops)
                    {
                        if (xRoamer == this)
                            continue;

                        if (xRoamer.enCurrentAction == Action.Roaming_SwordThrow_Throwing || xRoamer.enCurrentAction == Action.Roaming_Attack_MovingIntoPosition || xRoamer.enCurrentAction == Action.Roaming_Attack_Swing
                            || xRoamer.enCurrentAction == Action.Roaming_Javelin_MovingIntoPosition || xRoamer.enCurrentAction == Action.Roaming_Javelin_Throwing)
                            return;
                    }

                    // While the scythe or sword throw pattern runs, the pick becomes a coin flip
                    // between javelin and fire toss.
                    bool bIncludeFireToss = xRulerBishop.IsActionActive(Action.Meta_BigScythe) || xRulerBishop.IsActionActive(Action.Meta_SwordThrow);

                    if (bIncludeFireToss)
                    {
                        int iChanceToFire = CAS.RandomInLogic.Next(2);

                        if (iChanceToFire == 0)
                            iAction = 0;
                        else if (iChanceToFire == 1)
                            iAction = 4;
                    }

                    // Passive cutscene roamers never attack, and below difficulty 3 no roamer
                    // attacks during the scripted opening.
                    if (bPassiveInitialRoam || (CAS.DifficultySetting < 3 && !xRulerBishop.bRandomPatternsFromNowOn))
                        return;

                    //javelin jump
                    if (iAction == 0 || fDistance < 40)
                    {
                        // The landing point is 120 units on the bishop's side of the target
                        // horizontally, cut short by walls. The javelin then flies back toward the
                        // target.
                        byte byDir = (byte)(v2BelievedPosOfEnemy.X > xOwner.xTransform.v2Pos.X ? 1 : 3);
                        Vector2 v2OppDir = Utility.AnimationDirectionToVector2(byDir);

                        byDirForRoamingJavelinToss = byDir;

                        Vector2 v2JavJumpTarget = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(v2BelievedPosOfEnemy, v2BelievedPosOfEnemy + -v2OppDir* 120, 5, 5, 1);

                        if (v2JavJumpTarget.X > xOwner.xTransform.v2Pos.X)
                            xOwner.xRenderComponent.SwitchAnimation(25);
                        else
                            xOwner.xRenderComponent.SwitchAnimation(27);

                        enCurrentAction = Action.Roaming_Javelin_MovingIntoPosition;
                        iCounter = 0;
                        v2JavelinJumpToTarget = v2JavJumpTarget;
                        iJavelinTossID = ISpellInstance.iIDPool++;
                        xRulerBishop.iTimeSinceFormalRoamingAction = 0;

                        SendClientInstruction(6, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2JavJumpTarget.X, v2JavJumpTarget.Y, xOwner.xRenderComponent.iActiveAnimation, iJavelinTossID, byDirForRoamingJavelinToss);
                    }
                    else if (iAction == 1 || iAction == 3)
                    {
                        if (xOwner.byAnimationDirection == 3)
                            xOwner.xRenderComponent.SwitchAnimation(23); //dash anim direction 3
                        else xOwner.xRenderComponent.SwitchAnimation(21); //dash anim direction 1

                        enCurrentAction = Action.Roaming_Attack_Dabbing;
                        iCounter = 0;
                        // A negative value pushes the next roaming attack back by 30 extra frames.
                        xRulerBishop.iTimeSinceFormalRoamingAction = -30;

                        FadeInTargetIndicator();

                        SendClientInstruction(17);
                    }
                    else if (iAction == 2)
                    {
                        enCurrentAction = Action.Roaming_SwordThrow_GoingToThrow;
                        iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation(300);
                        xRulerBishop.iTimeSinceFormalRoamingAction = 0;

                        SendClientInstruction(14, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
                    }
                    else if (iAction == 4 && xRulerBishop.liActiveFires.Count < 6 && xOwner.xBaseStats.HPAsPercentage < 0.9f)
                    {
                        int iFireHits = 1;

                        iFireTossID = ISpellInstance.iIDPool;

                        ISpellInstance.iIDPool += (ushort)iFireHits;

                        SendClientInstruction(23, iFireTossID);

                        for (int i = 0; i < iFireHits; i++)
                        {
                            Vector2 v2Point = Utility.RandomizePositionInsideRectangle(new Rectangle(156, 165, 318, 99), CAS.RandomInLogic);

                            if (enCurrentAction == Action.Roaming_FireToss_Throwing && xPlayerLockedOnto != null)
                                v2Point = xPlayerLockedOnto.xTransform.v2Pos;

                            lv2TossFireHere.Add(v2Point);

                            SendClientInstruction(16, v2Point.X, v2Point.Y);
                        }

                        enCurrentAction = Action.Roaming_FireToss_Throwing;
                        iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation(500);
                        xRulerBishop.iTimeSinceFormalRoamingAction = 0;
                    }
                }
                else if (fDistance > 110 && iCounter % 12 == 0 || bPassiveInitialRoam && iCounter == 90) //reposition
                {
                    Vector2 v2FallbackV2 = Vector2.Zero;

                    if (!bPassiveInitialRoam)
                    {
                        Vector2 v2NewPosition;
                        int iSafetyCounter = 0;

                        float fBestDistance = 10000;
                        float fMinDistance = 50;
                        float fMaxDistance = 90;

                        byte byDirToEnemy = Utility.ConvertV2DirectionToClosestAnimationDirection(v2DirToPlayer);

                        // The search area is cut down by the direction to the target. Directions 1
                        // and 2 end it 50 units before the player's X or Y (minimum size 50).
                        // Directions 0 and 3 make a band that ends at the bishop's own Y or X.
                        Rectangle recPossibleBigArea = new Rectangle(162, 153, 319, 131);

                        if (byDirToEnemy == 0)
                        {
                            recPossibleBigArea.Y = (int)Math.Min(xPlayerLockedOnto.xTransform.v2Pos.Y + 50, xOwner.xTransform.v2Pos.Y - 30);
                            recPossibleBigArea.Height = (int)(xOwner.xTransform.v2Pos.Y - recPossibleBigArea.Y);
                        }
                        else if (byDirToEnemy == 1)
                            recPossibleBigArea.Width = (int)Math.Max(xPlayerLockedOnto.xTransform.v2Pos.X - 50 - recPossibleBigArea.X, 50);
                        else if (byDirToEnemy == 2)
                            recPossibleBigArea.Height = (int)Math.Max(xPlayerLockedOnto.xTransform.v2Pos.Y - 50 - recPossibleBigArea.Y, 50);
                        else
                        {
                            recPossibleBigArea.X = (int)Math.Min(xPlayerLockedOnto.xTransform.v2Pos.X + 50, xOwner.xTransform.v2Pos.X - 30);
                            recPossibleBigArea.Width = (int)(xOwner.xTransform.v2Pos.X - recPossibleBigArea.X);
                        }


                        // Up to 100 random points are tried. A point within 32 units of a roamer
                        // or a claimed target is rejected, and one whose nearest living player is
                        // within 50 to 90 units is taken at once.
                        do
                        {
                            iSafetyCounter++;

                            v2NewPosition = Utility.RandomizePositionInsideRectangle(recPossibleBigArea, CAS.RandomInLogic);

                            if (v2FallbackV2 == Vector2.Zero)
                                v2FallbackV2 = v2NewPosition;

                            float fClosestPlayerDistance = 1000;

                            bool bTooCloseToOtherBishop = false;

                            foreach (BishopAI enemy in xRulerBishop.lxRoamingBishops)
                            {
                                if (Vector2.Distance(enemy.xOwner.xTransform.v2Pos, v2NewPosition) < 32)
                                    bTooCloseToOtherBishop = true;
                            }

                            foreach (var enemy in xRulerBishop.dxv2BishopsRunningTo)
                            {
                                if (Vector2.Distance(enemy.Value, v2NewPosition) < 32)
                                    bTooCloseToOtherBishop = true;
                            }
                            if (!bTooCloseToOtherBishop)
                            {
                                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                                {
                                    if (xView.xViewStats.bIsDead)
                                        continue;

                                    float f = Vector2.Distance(xView.xEntity.xTransform.v2Pos, v2NewPosition);

                                    if (f < fClosestPlayerDistance)
                                        fClosestPlayerDistance = f;
                                }

                                if (Utility.IsWithinRange(fClosestPlayerDistance, fMinDistance, fMaxDistance))
                                {
                                    v2FallbackV2 = v2NewPosition;
                                    break;
                                }
                                else
                                {
                                    if (fClosestPlayerDistance > fMinDistance && fClosestPlayerDistance < fBestDistance)
                                        v2FallbackV2 = v2NewPosition;
                                    else if (v2FallbackV2 == Vector2.Zero)
                                        v2FallbackV2 = v2NewPosition;
                                }
                            }
                        }
                        while (iSafetyCounter < 100);
                    }
                    else
                    {
                        // A passive roamer goes to a fixed spot on its own half of the arena.
                        if (xOwner.xTransform.v2Pos.X < 320)
                            v2FallbackV2 = new Vector2(202, 112 + 89);
                        else v2FallbackV2 = new Vector2(436, 112 + 89);
                    }

                    v2NewPositionDuringRoam = v2FallbackV2;

                    // Claims the target so that other roamers avoid it.
                    xRulerBishop.dxv2BishopsRunningTo[this] = v2NewPositionDuringRoam;

                    enCurrentAction = Action.Roaming_Repositioning;
                    iCounter = 0;

                    SendClientInstruction(18, v2NewPositionDuringRoam.X, v2NewPositionDuringRoam.Y);
                }
            }
            else if (enCurrentAction == Action.Roaming_Repositioning)
            {
                Vector2 v2OldPos = xOwner.xTransform.v2Pos;

                Vector2 v2Pos = v2NewPositionDuringRoam;

                Vector2 v2DirToGo = Utility.Normalize(v2Pos - v2OldPos);

                byte byDirToGo = Utility.ConvertV2DirectionToClosestAnimationDirection(v2DirToGo);

                if (xOwner.xRenderComponent.fPassedTicks > 8 || !Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 4, 7))
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + byDirToGo));

                // Moves at 0.7 of movement speed; with speed 2 that is 1.4 per update, and arrival
                // is declared within 2 units.
                v2RandMoveDir = v2DirToGo * xOwner.xBaseStats.fMovementSpeed * .7f;

                xOwner.xTransform.v2Pos += v2RandMoveDir;

                float fDist = Vector2.Distance(xOwner.xTransform.v2Pos, v2Pos);

                if (fDist < xOwner.xBaseStats.fMovementSpeed)
                {
                    enCurrentAction = Action.Roaming_Waiting;
                    iCounter = 0;

                    if (bPassiveInitialRoam)
                    {
                        // A passive roamer waits 200 extra updates after arriving.
                        iCounter = -200;

                        bPassiveInitialRoam = false;
                    }

                    xRulerBishop.dxv2BishopsRunningTo.Remove(this);
                }
            }
            else if (enCurrentAction == Action.Roaming_Attack_MovingIntoPosition)
            {
                // Without a target the server swings on the spot right away.
                if (xPlayerLockedOnto == null)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(8 + xOwner.byAnimationDirection));

                        enCurrentAction = Action.Roaming_Attack_Swing;
                        iCounter = 0;


                        SendClientInstruction(5, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y, xOwner.xRenderComponent.iActiveAnimation);
                    }
                    return;
                }

                Vector2 v2BelievedPosOfEnemy = xPlayerLockedOnto.GetBelievedPosition(0.25f);

                Vector2 v2DirToPlayer = Utility.Normalize(v2BelievedPosOfEnemy - xOwner.xTransform.v2Pos);

                if (xOwner.xRenderComponent.fPassedTicks > 8 || !Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 4, 7))
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(v2DirToPlayer)));

                v2RandMoveDir = v2DirToPlayer * xOwner.xBaseStats.fMovementSpeed;

                float fDist = Vector2.Distance(xOwner.xTransform.v2Pos, v2BelievedPosOfEnemy);

                // Stops advancing within 30 units but keeps checking the trigger.
                if(fDist >= 30)
                xOwner.xTransform.v2Pos += v2RandMoveDir;

                // The trigger range grows with the worst client delay, capped at 10 frames. With a
                // delay of 6 and speed 2: 30 + 12 = 42. Solo play uses no delay.
                int iDelayInFrames = CAS.NumberOfPlayers == 1 ? 0 : CAS.FrameDelayOfWorstClient;
                iDelayInFrames = Math.Min(iDelayInFrames, 10);
                float fCheckFor = 30 + iDelayInFrames * xOwner.xBaseStats.fMovementSpeed;

                fDist = Vector2.Distance(xOwner.xTransform.v2Pos, v2BelievedPosOfEnemy);

                if (fDist < fCheckFor)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // With no delay the swing starts right away. Otherwise a dash of
                        // iDelayInFrames updates ends 30 units short of the player, giving clients
                        // time to catch up.
                        if (iDelayInFrames == 0) //evade the standstilling
                        {
                            Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(8 + Utility.ConvertV2DirectionToClosestAnimationDirection(v2DirToPlayer)));

                            enCurrentAction = Action.Roaming_Attack_Swing;
                            iCounter = 0;
                            FadeOutTargetIndicator();

                            SendClientInstruction(5, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2RandMoveDir.X, v2RandMoveDir.Y, xOwner.xRenderComponent.iActiveAnimation);
                        }
                        else //pre-swing walk animation
                        {
                            Vector2 v2WantedToHitHere = v2BelievedPosOfEnemy + Utility.Normalize(xOwner.xTransform.v2Pos - v2BelievedPosOfEnemy) * 30;

                            enCurrentAction = Action.Roaming_Attack_PreSwingDash;
                            iCounter = 0;

                            v2PreSwingDashOrigin = xOwner.xTransform.v2Pos;
                            v2PreSwingDashTarget = v2WantedToHitHere;
                            iPreSwingTime = iDelayInFrames;

                            xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(v2BelievedPosOfEnemy - v2PreSwingDashTarget))));

                            SendClientInstruction(21, v2PreSwingDashOrigin.X, v2PreSwingDashOrigin.Y, v2PreSwingDashTarget.X, v2PreSwingDashTarget.Y, iPreSwingTime, xOwner.xRenderComponent.iActiveAnimation);
                        }
                    }

                }
                else if (iCounter % 4 == 0)
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, 0.03f, 0.3f));
            }
            else if (enCurrentAction == Action.Roaming_Attack_PreSwingDash)
            {
                // Moves along the straight line from origin to target, reaching the end at
                // iPreSwingTime.
                xOwner.xTransform.v2Pos = Vector2.Lerp(v2PreSwingDashOrigin, v2PreSwingDashTarget, iCounter / (float)iPreSwingTime);

                if (iCounter >= iPreSwingTime)
                {
                    enCurrentAction = Action.Roaming_Attack_Swing;
                    iCounter = 0;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(8 + xOwner.byAnimationDirection));

                    FadeOutTargetIndicator();

                    v2RandMoveDir = Utility.Normalize(v2PreSwingDashTarget - v2PreSwingDashOrigin) * xOwner.xBaseStats.fMovementSpeed;
                }
            }
            else if (enCurrentAction == Action.Roaming_Attack_Swing)
            {
                // The slide decays by 0.9 per update. From speed 2 it moves until the length falls
                // below 0.2, about 22 updates.
                v2RandMoveDir *= 0.9f;

                if (v2RandMoveDir.Length() > 0.2f)
                {
                    xOwner.xTransform.v2Pos += v2RandMoveDir;

                    if (iCounter % 4 == 0)
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 2, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                }

                // Closes a quarter of the client's position gap per update. A gap of 8 becomes 6,
                // then 4.5 and so on, and is dropped once below 0.5.
                if (v2PositionDiffToRecover != Vector2.Zero)
                {
                    Vector2 v2Restitude = v2PositionDiffToRecover * 0.25f;

                    xOwner.xTransform.v2Pos += v2Restitude;

                    v2PositionDiffToRecover -= v2Restitude;

                    if (v2PositionDiffToRecover.Length() < 0.5f)
                        v2PositionDiffToRecover = Vector2.Zero;
                }


                // Spawned one-shot attackers vanish 30 updates into the swing; others recover at
                // 60.
                if (iCounter == 30)
                {
                    if (bDisappearAfterRoamingAction)
                    {
                        xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost); //doing this here because client needs it before the callback for swing, cuz otherwise the client pulls position from hitting a wall
                        DisappearInSmoke();
                        bDisappearAfterRoamingAction = false;
                    }
                }
                if (iCounter == 60)
                {
                    enCurrentAction = Action.Roaming_Attack_Recover;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection + 12));
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.Roaming_Attack_Recover)
            {
                // After recovery, a spawned one-shot attacker vanishes. Others keep roaming if
                // they are the ruler, took less than the flee damage, or are the last roamer;
                // otherwise they flee.
                if (iCounter == 60)
                {
                    if (bDisappearAfterRoamingAction)
                    {
                        DisappearInSmoke();
                        bDisappearAfterRoamingAction = false;
                    }
                    else if (IsRuler || iDamageTakenDuringThisRoam < iDamageReqForFleeing || xRulerBishop.lxRoamingBishops.Count <= 1)
                    {
                        enCurrentAction = Action.Roaming_Waiting;
                        iCounter = 0;

                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            xPlayerLockedOnto = null;
                    }
                    else DisappearInSmoke();
                }
            }

            //Roaming javelin toss
            else if (enCurrentAction == Action.Roaming_Javelin_MovingIntoPosition)
            {
                Vector2 v2Pos = v2JavelinJumpToTarget;
                Vector2 v2DirToGo = Utility.Normalize(v2Pos - xOwner.xTransform.v2Pos);

                // Dashes at 6 per update with ghost images every 3, then snaps onto the target and
                // faces by byDirForRoamingJavelinToss.
                float fMoveSpeed = 6;

                if (Vector2.Distance(xOwner.xTransform.v2Pos, v2JavelinJumpToTarget) > fMoveSpeed)
                {
                    if (iCounter % 3 == 0)
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.White, 0.03f, 0.3f));

                    v2RandMoveDir = v2DirToGo * fMoveSpeed;
                    xOwner.xTransform.v2Pos += v2RandMoveDir;
                }
                else
                {
                    xOwner.xTransform.SetBoth(v2JavelinJumpToTarget);
                    enCurrentAction = Action.Roaming_Javelin_Throwing;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(byDirForRoamingJavelinToss == 1 ? 401 : 403));
                }
            }
            else if (enCurrentAction == Action.Roaming_Javelin_Throwing)
            {
                if (iCounter == 4)
                {
                    // At 4 the aim is fixed along the facing up to 500 units and drawn. At 38 the
                    // bishop recovers.
                    Vector2 v2ThrowDir = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                    v2JavelinThrowTarget = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(xOwner.xTransform.v2Pos + v2ThrowDir * 12, xOwner.xTransform.v2Pos + v2ThrowDir * 500, 6, 6, 1);

                    Animation.LoopSettings en = Animation.LoopSettings.Looping;
                    int iIndicate = 16;
                    int iIndicateTime = 80;

                    Animation aIndicator = new Animation(0, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Bishop/Javelin/Indicator/Mid"), new Vector2(0, 8), iIndicateTime, 1, 1, 16, 0, 0, 19, en, Animation.CancelOptions.IgnoreIfPlaying, true, false,
                       new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.CallbackFromOwner, 5, 1)));
                    Program.game._EntityMaster_AddWatcher(new Watchers.BishopSpearIndicatorWatcher(xOwner.xTransform.v2Pos, v2JavelinThrowTarget, iIndicate, 5, aIndicator));
                }
                else if (iCounter == 38)
                {
                    enCurrentAction = Action.Roaming_Javelin_Recovering;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 405 : 407));
                }
            }
            else if (enCurrentAction == Action.Roaming_Javelin_Recovering)
            {
                // Recovery animation at 20; at 60 the same stay, vanish or flee rule as after a
                // swing applies.
                if (iCounter == 20)
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 409 : 411));
                if (iCounter == 60)
                {
                    if (bDisappearAfterRoamingAction)
                    {
                        DisappearInSmoke();
                        bDisappearAfterRoamingAction = false;
                    }
                    else if (IsRuler || iDamageTakenDuringThisRoam < iDamageReqForFleeing || xRulerBishop.lxRoamingBishops.Count <= 1)
                    {
                        enCurrentAction = Action.Roaming_Waiting;
                        iCounter = 0;

                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                            xPlayerLockedOnto = null;
                    }
                    else DisappearInSmoke();
                }
            }

            //for fire toss
            else if (enCurrentAction == Action.Roaming_FireToss_Throwing)
            {
                // Toss lasts 34 updates, then 50 of recovery before the flee check.
                if(iCounter == 34)
                {
                    enCurrentAction = Action.Roaming_FireToss_Recovering;
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.Roaming_FireToss_Recovering)
            {
                if(iCounter == 50)
                {
                    if (IsRuler || iDamageTakenDuringThisRoam < iDamageReqForFleeing || xRulerBishop.lxRoamingBishops.Count <= 1)
                    {
                        enCurrentAction = Action.Roaming_Waiting;
                        iCounter = 0;
                    }
                    else DisappearInSmoke();
                }
            }

            //for sword toss
            else if (enCurrentAction == Action.Roaming_SwordThrow_GoingToThrow)
            {
                // Only non-clients start the throw at 20; clients enter it through instruction 3.
                if (iCounter == 20)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xOwner.xRenderComponent.SwitchAnimation(305);
                        enCurrentAction = Action.Roaming_SwordThrow_Throwing;
                        iCounter = 0;
                    }
                }
            }
            else if (enCurrentAction == Action.Roaming_SwordThrow_Throwing)
            {
                // Both steps are delayed by the worst client's delay, capped at 12. At 80 plus
                // that delay the lists are cleared and the bishop returns to waiting.
                if (iCounter == 40 + Math.Min(12, iDelayOfWorstClient))
                    xOwner.xRenderComponent.SwitchAnimation(306);

                if (iCounter == 80 + Math.Min(12, iDelayOfWorstClient)) //If we are too stingy with actual  latency here, they get too high a percievede latency and then start aiming too far ahead. Happened at iCounter 80 with 60 ping
                {
                    lxBishopsToGetSwords.Clear();
                    lv2ThrowSwordToThesePlaces.Clear();
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(309);

                    enCurrentAction = Action.Roaming_Waiting;

                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        xPlayerLockedOnto = null;
                }
            }
            #endregion

            // Clears the "Wait" sub action once the counter is no longer negative.
            if (sSubAction == "Wait" && iCounter >= 0)
                sSubAction = "";
        }
    }
}
