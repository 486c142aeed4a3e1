/*
 * Runs the Solem enemies and the Desert_SolemBossSolgem boss as a tick-based state machine built
 * on enCurrentAction and the shared timer iCounter. OnUpdate first runs the parts every peer
 * shares: dig effects, the laser aiming and firing states, and the boss's positioning moves. Then
 * it returns on clients, so only the server chooses the next attack and runs the walking and
 * underground chase. The server sends its choices through SendClientInstruction and small typed
 * messages, which InstructionsFromServer and OnAdvancedNetworkMessage replay. OnAnimationCallback
 * advances states at fixed points of each animation, and RenderLine draws the beams from the eye
 * point that GetCurrentEyeOffset reads off the current animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;

namespace Behaviours
{
    /// <summary>
    /// One instance per Solem, attached to its enemy through xOwner. Most fields are public so the
    /// network handlers and other code can read them. iCounter is reset on nearly every change of
    /// state. A negative value set when entering Chillin acts as a cooldown, because Chillin only
    /// makes its next decision once iCounter reaches 40.
    /// </summary>
    public class SolemAI : EnemyBehaviour
    {
        /// <summary>
        /// States of the machine. Values cross the network as Int32 in SendAction and
        /// OnAdvancedNetworkMessage, so host and client must agree on them. In the shown logic the
        /// Queue_ members are picked as next actions and then turned into real states. They are not
        /// kept in enCurrentAction.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            UnderGroundCharge_Start,
            UnderGroundCharge_During,
            /// <summary>
            /// The explicit values make SpecialAttack_RePosition through SpecialAttack_End the
            /// range 10 to 20. The Chillin branch uses that range to treat another Solem that is in
            /// its laser sequence as not actively attacking. The members after SpecialAttack_End
            /// continue from 21, so they fall outside the range.
            /// </summary>
            SpecialAttack_RePosition = 10,
            SpecialAttack_Readying,
            SpecialAttack_Channeling,
            SpecialAttack_TruePrepare,
            SpecialAttack_Blasting,
            SpecialAttack_End = 20,

            //SolemBoss
            HalfmoonUltrablast_GetToPosition,
            HalfmoonUltrablast_SlamSlamFiesta,
            HalfmoonUltrablast_PrepareUltraBlast,
            HalfmoonUltrablast_DoUltraBlast,
            HalfmoonUltrablast_PostBlast,
            PatternShockwaves_GetToPosition,
            PatternShockwaves_Slams,


            /// <summary>
            /// Queue_Attack is 100 and the rest follow as 101 to 103, well above the state values.
            /// </summary>
            Queue_Attack = 100,
            Queue_SideSmash = 101,
            Queue_UltraLaser,
            Queue_NormalLaser,
        }
        /// <summary>
        /// Extra state used only by the boss type. The server writes many of these fields directly,
        /// and InstructionsFromServer writes them on clients. Both peers can then run the same
        /// ultra laser sweeps and shockwave patterns from the same numbers.
        /// </summary>
        public class SolgemOnly
        {
            /// <summary>
            /// The boss's attack plan. When empty it is refilled with nine entries at the top of
            /// OnUpdate, and Chillin takes one entry from the front at each decision.
            /// </summary>
            public List<Action> lenActionQueue = new List<Action>();

            /// <summary>
            /// Sweeps done and sweeps planned for the current ultra laser. DoUltraBlast ends the
            /// attack after the sweep in which iLaserTripsDone equals iLaserTripsToDo - 1. The
            /// parity of the done count also sets the sweep direction and which edge the next rock
            /// is measured against.
            /// </summary>
            public int iLaserTripsDone = 0;
            public int iLaserTripsToDo = 1;
            public List<LaserBlockingRock> lxBlockRock = new List<LaserBlockingRock>();
            public bool bRocksDroppedOnClient = false;
            /// <summary>
            /// Positions of the rocks placed during the current ultra laser. DropRock appends to
            /// this list. At the first tick of each sweep the server copies it as the set the next
            /// rock must lie near, and then clears it.
            /// </summary>
            public List<Microsoft.Xna.Framework.Vector2> lv2CurrentBlockRocks = new List<Microsoft.Xna.Framework.Vector2>();
            /// <summary>
            /// Rocks waiting to fall, as two parallel lists: index i of the positions matches index
            /// i of the dynamic environment IDs in liNextRockDynID. The server fills them directly
            /// and clients fill them through instruction 2. Instruction 4 clears them, and they are
            /// emptied after each drop.
            /// </summary>
            public List<Microsoft.Xna.Framework.Vector2> lv2NextRockPos = new List<Microsoft.Xna.Framework.Vector2>();
            public List<ushort> liNextRockDynID = new List<ushort>();
            
            /// <summary>
            /// Its parity alternates the side target between the two fixed points chosen in the
            /// SideSmash branch.
            /// </summary>
            public int iNumberOfSideShockwaveSmashesInitiated = 0;
            /// <summary>
            /// Slams planned and slams made for the current shockwave pattern. Callback 7 ends the
            /// pattern on the slam where the two become equal.
            /// </summary>
            public int iShockwavesToMake = 0;
            public int iShockwavesMadeThisAttack = 0;
            /// <summary>
            /// Set to 0 by the server and sent to clients as the first parameter of instruction 5.
            /// </summary>
            public int iShockwavePatternType = 0;
            /// <summary>
            /// The point the boss digs to before the shockwave slams begin.
            /// </summary>
            public Microsoft.Xna.Framework.Vector2 v2ShockwaveSideTarget = Microsoft.Xna.Framework.Vector2.Zero;

            /// <summary>
            /// -1 means no forced side. Otherwise callback 6 stores 1 or 3, the opposite of the
            /// current animation direction. UnderGroundCharge_During compares the value against
            /// AnimInsEvent.Direction to send the next strike to the other side of the target.
            /// </summary>
            public int iForceNextAttackDirection = -1;
            /// <summary>
            /// Dive strikes chained in a row. Callback 6 chains another dive while this stays under
            /// 3, and instructions 9 and 11 copy the server's value to clients.
            /// </summary>
            public int iSlamDivesDoneInARow = 0;
            /// <summary>
            /// Seeded with the same value on the server and, through instruction 5, on clients. The
            /// gap positions drawn in callback 7 therefore come out the same on both.
            /// </summary>
            public System.Random randShockwaves = null;
            /// <summary>
            /// First spell instance ID for the shockwaves. Both peers increment it once per
            /// shockwave, so matching waves get matching IDs. The server reserves 300 IDs from the
            /// pool for each pattern.
            /// </summary>
            public ushort iShockwaveSpellIDStart = 0;

            /// <summary>
            /// False until the first ultra laser. Every ultra laser after that does at least 3
            /// sweeps.
            /// </summary>
            public bool bHasDoneLaser = false;
        }
        /// <summary>
        /// Count of active updates. It feeds the time part of GetAdjustedDownTime.
        /// </summary>
        public int iExistTime = 0;

        /// <summary>
        /// Search radius for FindTarget in Chillin. A locked target farther than twice this is
        /// dropped. The rogue-like mode and MakeAgressive raise it to 1000, and being hit raises it
        /// to at least 500.
        /// </summary>
        public float fAggroDistance = 220f;
        /// <summary>
        /// Per-state tick timer, incremented once at the start of each OnUpdate. Most transitions
        /// reset it to 0. A negative value delays the next Chillin decision: -60 gives 100 ticks,
        /// because Chillin waits for 40.
        /// </summary>
        public int iCounter = 0;

        /// <summary>
        /// Last movement direction, updated by the walking, digging and positioning code. The dig
        /// attack phase and the ultra laser attack phase read it for side knockback when they are
        /// built.
        /// </summary>
        Microsoft.Xna.Framework.Vector2 v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;

        /// <summary>
        /// True means no boss setup is pending. OnCreation clears it for the boss, so the first
        /// active OnUpdate calls EnterBattle exactly once.
        /// </summary>
        private bool bInited = true;

        /// <summary>
        /// Damage ticks counted in the current blast, raised every 6 ticks of Blasting. A
        /// perfect-guard reflection sets it to -100, which stops damage and turns the beam teal in
        /// RenderLine. The blast then has at most 13 ticks left, so the count stays below zero
        /// until Blasting resets it to 0.
        /// </summary>
        public int iLaserTicksFiredThisRound = 0;
        /// <summary>
        /// Set by Kill. From then on OnUpdate returns before any state logic.
        /// </summary>
        bool bGonnaDie = false;



        private int iCurrentSpeed = 0;
        /// <summary>
        /// Registered in OnCreation to draw the beams above the sorted layer. Kill unregisters it.
        /// </summary>
        public SoG.DelegateRenderComponent delRender;
        /// <summary>
        /// Attack phase that lets the digging Solem hit the DynamicEnvironment layer. It is built
        /// when diving (callback 2) and removed on surfacing or in Kill.
        /// </summary>
        public AttackPhase xDigEnvironmentAP;

        /// <summary>
        /// Current state. Several branches assign it directly and do not go through ChangeAction.
        /// </summary>
        public Action enCurrentAction = Action.Chillin;
        /// <summary>
        /// Cleared by ChangeAction and sent with the action in SendAction. The end of OnUpdate
        /// clears the value Wait once iCounter is no longer negative.
        /// </summary>
        public string sSubAction = "";

        /// <summary>
        /// Dig loop sound. It is restarted on each dive and stopped on surfacing or removal.
        /// </summary>
        public SoG.SoundSystem.CueWrapper cueDigLoop;
        /// <summary>
        /// Single blast sound started by callback 22. It is stopped when the laser is reflected and
        /// in Kill.
        /// </summary>
        public SoG.SoundSystem.CueWrapper cueLaserBlastCue;


        /// <summary>
        /// Secondary beam ends of a normal laser. During Blasting they move 3 units per tick toward
        /// the main target and are removed within 3 of it, so the spread beams merge into the main
        /// one.
        /// </summary>
        public List<Microsoft.Xna.Framework.Vector2> lv2OffCenterLasers = new List<Microsoft.Xna.Framework.Vector2>();
        public SolgemOnly xSolgemOnly = new SolgemOnly();

        // Laser Stuffs
        public List<Microsoft.Xna.Framework.Vector2> lv2TargetPreviousLocations = new List<Microsoft.Xna.Framework.Vector2>();
        /// <summary>
        /// Channeling ticks before the aim line thickens; Channeling lasts twice this. Channeling
        /// recomputes it from difficulty, and PrepareUltraBlast sets it to 20.
        /// </summary>
        public int iLaserArmTickTime = 45;
        /// <summary>
        /// Where the main beam ends. RenderLine, the damage spawning and the reflection push all
        /// read it.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 v2NextLaserTarget;
        /// <summary>
        /// When true, the off-center beam ends are shifted along with every movement of the main
        /// target.
        /// </summary>
        public bool bTrackOffCenterLasers;
        public Microsoft.Xna.Framework.Vector2 v2OffCenterTarget;


        /// <summary>
        /// Area from which GetRandomSpotForRock picks rock positions.
        /// </summary>
        public Microsoft.Xna.Framework.Rectangle recFallingRocksRec;
        public Microsoft.Xna.Framework.Vector2 v2SpecialAttackDigTarget = Microsoft.Xna.Framework.Vector2.Zero;

        /// <summary>
        /// Pushes a position onto the front of the history after limiting its step from the current
        /// newest entry. A step over 300 is thrown away by repeating the newest entry. A step
        /// between 3 and 300 is cut to exactly 3 in the same direction. Example: newest (100,100),
        /// input (110,100) stores (103,100). Input (500,100) stores (100,100) again. Input
        /// (101,100) is kept as is. The recorded path therefore moves at most 3 units per call.
        /// </summary>
        void AddPreviousLocation(Microsoft.Xna.Framework.Vector2 v2)
        {
            // Catch and cut positions that just move too fast
            float fMinDistance = 3f;
            float fMaxDistance = 300f;
            if (lv2TargetPreviousLocations.Count > 0)
            {
                float fDistance = Microsoft.Xna.Framework.Vector2.Distance(v2, lv2TargetPreviousLocations[0]);
                if (fDistance > fMaxDistance)
                {
                    v2 = lv2TargetPreviousLocations[0];
                }
                else if (fDistance > fMinDistance)
                {
                    v2 = lv2TargetPreviousLocations[0] + Utility.Normalize(v2 - lv2TargetPreviousLocations[0]) * (fMinDistance);
                }
            }

            // Index 0 is the newest entry, and removing index 20 keeps the list at 20 entries.
            lv2TargetPreviousLocations.Insert(0, v2);
            if (lv2TargetPreviousLocations.Count > 20)
                lv2TargetPreviousLocations.RemoveAt(20);
            // Clients get the stored point as instruction 3 and call this method with it. A client
            // is not the Server role, so it does not send the point back.
            if (CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(3, v2.X, v2.Y);
            }
        }
        /// <summary>
        /// Returns the entry recorded iDelay calls ago. If the history is shorter it returns the
        /// oldest entry, and if the history is empty it returns Vector2.Zero. Example: with 4
        /// entries, iDelay 6 returns index 3.
        /// </summary>
        Microsoft.Xna.Framework.Vector2 GetPreviousLocation(int iDelay)
        {
            if (iDelay < lv2TargetPreviousLocations.Count)
                return lv2TargetPreviousLocations[iDelay];
            if (lv2TargetPreviousLocations.Count > 0)
            {
                return lv2TargetPreviousLocations[lv2TargetPreviousLocations.Count - 1];
            }

            return Microsoft.Xna.Framework.Vector2.Zero;
        }
        /// <summary>
        /// Incremented on every active update and reset when the last ultra laser sweep finishes.
        /// </summary>
        public int iTimeSinceUltraLaser = 0;
        /// <summary>
        /// Streak counters used in the plain Solem's laser roll in Chillin. A laser raises
        /// iLaserAttacksInRow and clears the melee count; a finished melee does the reverse. A
        /// longer laser streak makes the roll less likely, and 2 lasers in a row block it.
        /// </summary>
        public int iMeleeAttacksInRow = 0;
        public int iLaserAttacksInRow = 0;

        public SoundSystem.CueWrapper cueLaserLoop;
        
        /// <summary>
        /// Hitbox of the ultra laser beam. Callback 17 builds it, DoUltraBlast resizes it each
        /// tick, and the end of the last sweep or a death releases it.
        /// </summary>
        public AttackPhase xLaserAP;
        /// <summary>
        /// Only stores the owner and applies mode and type settings. Rendering and sound setup
        /// happen in OnCreation.
        /// </summary>
        public SolemAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
            if (SoG.Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000;
            }

            // The boss leaves pets out of its target searches.
            if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem)
            {
                bIgnorePetsDuringTargetSearch = true;
            }
        }
        /// <summary>
        /// Sets up the boss flag, the appear sound and the beam renderer, and picks a starting
        /// facing from where the players stand.
        /// </summary>
        public override void OnCreation()
        {
            if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem)
            {
                bInited = false;
            }
            // The appear sound plays only once the level has finished loading.
            if (Program.game.xLevelMaster.bLevelLoaded) Program.game.xSoundSystem.PlayCue("SolemDigAppear", xOwner.xTransform.v2Pos);
            // RenderLine is drawn above the sorted layer for as long as this Solem lives; Kill
            // unregisters it.
            delRender = new DelegateRenderComponent(RenderLine);
            SoG.Program.game.xRenderMaster.RegisterAboveSorted(delRender);
            // Starting at -45 gives 85 ticks before the first Chillin decision at 40.
            iCounter = -45;
            // Each player to the right adds 1, and each player to the left or at the same X
            // subtracts 1. A sum of 0 or more picks animation 22, otherwise 23. Example: two
            // players to the right and one to the left sum to 1, giving 22.
            int iOnRightSize = 0;
            foreach (PlayerView pv in SoG.Program.game.dixPlayers.Values)
            {
                iOnRightSize += pv.xEntity.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X ? 1 : -1;
            }

            if (iOnRightSize >= 0)
            {
                xOwner.xRenderComponent.SwitchAnimation(22);
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation(23);
            }
        }

        /// <summary>
        /// Raises the aggro radius for later target searches.
        /// </summary>
        public override void MakeAgressive()
        {
            fAggroDistance = 1000f;
        }

        /// <summary>
        /// On any role but Client the death is handled here. Kill runs locally, the ultra laser
        /// hitbox is released, and instruction 0 makes clients call Kill as well.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                Microsoft.Xna.Framework.Vector2 v2Diff = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fDamageMod = xKillingAP.xStats.fDamageModifier;
                if (fDamageMod > 1.5f) fDamageMod = 1.5f;
                v2Diff *= fDamageMod;
                Kill();
                if (xLaserAP != null) xLaserAP.UnregisterCurrent();
                SendClientInstruction(0);
            }
        }
        /// <summary>
        /// Starts the death. Calls after the first return at once because of bGonnaDie. It stops
        /// the laser sounds, removes the beam renderer, makes the body a ghost with no combat
        /// colliders and cancels its attack. It also stops position and animation sync so the death
        /// plays locally, and plays death animation 50 or 51 depending on direction.
        /// </summary>
        public void Kill()
        {
            if (bGonnaDie) return;
            if (cueLaserLoop != null && cueLaserLoop.IsPlaying) cueLaserLoop.Stop();
            if (cueLaserBlastCue != null && cueLaserBlastCue.IsPlaying) cueLaserBlastCue.Stop();
            delRender.Unregister();

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;

            if (xDigEnvironmentAP != null)
            {
                xDigEnvironmentAP.UnregisterCurrent();
                xDigEnvironmentAP = null;
            }

            if (xOwner.byAnimationDirection == 1)
            {
                xOwner.xRenderComponent.SwitchAnimation(50, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation(51, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }

        /// <summary>
        /// Used by message type 1. Direct assignments to enCurrentAction elsewhere leave sSubAction
        /// untouched.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";

        }
        /// <summary>
        /// Runs only on the Server role. It writes message type 1: the action as Int32, the
        /// sub-action string, and whether the receiver resets iCounter. This is the order
        /// OnAdvancedNetworkMessage reads them in.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage(false);
                msg.Write((byte)1);
                msg.Write((int)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);
                SendMessage(msg);
            }
        }

        /// <summary>
        /// Blasting length in ticks: 74, or 114 for elites. RenderLine narrows the beam in the last
        /// 8 ticks, and the closing animation starts 12 ticks before the end.
        /// </summary>
        public int LaserBlastTime { get { return 74 + (bIsElite ? 40 : 0); } }

        /// <summary>
        /// Ticks in one ultra laser sweep from one side to the other.
        /// </summary>
        public int UltraLaserBlastTime { get { return 58; } }
        /// <summary>
        /// Only the dig loop is stopped here. Kill stops the laser sounds.
        /// </summary>
        public override void OnRemoval()
        {
            if (cueDigLoop != null && cueDigLoop.IsPlaying) cueDigLoop.Stop();
        }

        /// <summary>
        /// Draws the main beam, then each off-center beam. The off-center beams are flagged so that
        /// reflection does not recolour their outer Blasting pass.
        /// </summary>
        public void RenderLine(SpriteBatch spriteBatch)
        {
            RenderLine(spriteBatch, v2NextLaserTarget);
            for (int i = 0; i < lv2OffCenterLasers.Count; i++)
            {
                RenderLine(spriteBatch, lv2OffCenterLasers[i], true);
            }
        }
        /// <summary>
        /// Draws one beam as single txNoTex points along a Bresenham line from v2Target to the eye,
        /// shifted into screen space by the camera's top left. Nothing is drawn outside the
        /// charging and firing states, or when GetCurrentEyeOffset returns zero. The beam is red,
        /// or teal once reflected (iLaserTicksFiredThisRound below zero).
        /// </summary>
        public void RenderLine(SpriteBatch spriteBatch, Microsoft.Xna.Framework.Vector2 v2Target, bool bOffCenterLaser = false)
        {
            if (enCurrentAction != Action.SpecialAttack_Channeling && enCurrentAction != Action.SpecialAttack_TruePrepare && enCurrentAction != Action.SpecialAttack_Blasting
                && enCurrentAction != SolemAI.Action.HalfmoonUltrablast_DoUltraBlast)
                return;
            Microsoft.Xna.Framework.Vector2 v2Offset = GetCurrentEyeOffset();
            if (v2Offset == Microsoft.Xna.Framework.Vector2.Zero)
                return;
            Microsoft.Xna.Framework.Vector2 v2Pos = xOwner.xTransform.v2Pos + v2Offset;

            Microsoft.Xna.Framework.Color col = Microsoft.Xna.Framework.Color.Teal;
            List<Microsoft.Xna.Framework.Vector2> lLinePoints = Utility.BresenhamLine((int)v2Target.X, (int)v2Target.Y, (int)v2Pos.X, (int)v2Pos.Y);
            // Flicker: iCounter % 4 of 0 or 1 gives 0.2, and 2 or 3 gives 1.0. With a negative
            // iCounter, such as the -30 pause between ultra sweeps, the remainder is negative and
            // so below 2, and the line stays at 0.2.
            float fTransparency = 0.2f + (iCounter % 4 < 2 ? 0f : 0.8f) ;
            if (lLinePoints.Count >= 1)
            {
                for (int iPoints = 0; iPoints < lLinePoints.Count; iPoints++)
                {
                    Microsoft.Xna.Framework.Color colResult = Microsoft.Xna.Framework.Color.Red;
                    if (iLaserTicksFiredThisRound < 0)
                        colResult = col;

                    spriteBatch.Draw(SoG.RenderMaster.txNoTex, lLinePoints[iPoints] - Program.game.xCamera.v2TopLeft, null, colResult * fTransparency * 0.7f);
                }
            }
            // After iLaserArmTickTime ticks of Channeling, or anywhere in TruePrepare, two more
            // lines one pixel above and one below the eye thicken the aim line. The firing states
            // skip this because they draw their own wide beam below.
            if (iCounter >= iLaserArmTickTime || enCurrentAction == Action.SpecialAttack_TruePrepare)
            {
                if (enCurrentAction != Action.SpecialAttack_Blasting && enCurrentAction != Action.HalfmoonUltrablast_DoUltraBlast)
                {
                    // v2Offset is changed in place: -1 and then +2 leaves it one pixel below the
                    // eye. The firing blocks below never follow this path, so they start from the
                    // unchanged offset.
                    v2Offset.Y += -1;
                    lLinePoints = Utility.BresenhamLine((int)v2Target.X, (int)v2Target.Y, (int)(xOwner.xTransform.v2Pos.X + v2Offset.X), (int)(xOwner.xTransform.v2Pos.Y + v2Offset.Y));
                    if (lLinePoints.Count >= 1)
                    {
                        for (int iPoints = 0; iPoints < lLinePoints.Count; iPoints++)
                        {
                            Microsoft.Xna.Framework.Color colResult = Microsoft.Xna.Framework.Color.Red;
                            if (iLaserTicksFiredThisRound < 0)
                                colResult = col;

                            spriteBatch.Draw(SoG.RenderMaster.txNoTex, lLinePoints[iPoints] - Program.game.xCamera.v2TopLeft, null, colResult * fTransparency * 0.7f);
                        }
                    }

                    v2Offset.Y += 2;
                    lLinePoints = Utility.BresenhamLine((int)v2Target.X, (int)v2Target.Y, (int)(xOwner.xTransform.v2Pos.X + v2Offset.X), (int)(xOwner.xTransform.v2Pos.Y + v2Offset.Y));
                    if (lLinePoints.Count >= 1)
                    {
                        for (int iPoints = 0; iPoints < lLinePoints.Count; iPoints++)
                        {
                            Microsoft.Xna.Framework.Color colResult = Microsoft.Xna.Framework.Color.Red;
                            if (iLaserTicksFiredThisRound < 0)
                                colResult = col;

                            spriteBatch.Draw(SoG.RenderMaster.txNoTex, lLinePoints[iPoints] - Program.game.xCamera.v2TopLeft, null, colResult * fTransparency * 0.7f);
                        }
                    }
                }
            }

            // Fired beam: a red pass one scale larger, then a white core drawn over it, both with
            // origin Vector2.One. Brightness switches between 0.6 and 1.0 every 2 ticks.
            if (enCurrentAction == Action.SpecialAttack_Blasting)
            {
                fTransparency = 0.6f + (iCounter % 4 < 2 ? 0f : 0.4f);
                v2Offset.Y += -1;
                lLinePoints = Utility.BresenhamLine((int)v2Target.X, (int)v2Target.Y, (int)(xOwner.xTransform.v2Pos.X + v2Offset.X), (int)(xOwner.xTransform.v2Pos.Y + v2Offset.Y));
                if (lLinePoints.Count >= 1)
                {
                    float fTrans = 1f;
                    int iScale = 3;
                    // The width narrows near the end: scale 3, then 2 from LaserBlastTime - 8,
                    // then 1 from LaserBlastTime - 4. For a 74-tick blast those steps come at
                    // ticks 66 and 70.
                    if (iCounter >= LaserBlastTime - 4)
                        iScale = 1;
                    else if (iCounter >= LaserBlastTime - 8)
                        iScale = 2;
                    for (int iPoints = 0; iPoints < lLinePoints.Count; iPoints++)
                    {
                        // Points early in the returned list are faded in. fTrans is the index
                        // divided by 60, capped at 1, so index 30 draws at half strength and index
                        // 60 onward at full strength.
                        fTrans = Math.Min(1f, iPoints / 60f);
                        Microsoft.Xna.Framework.Color colResult = Microsoft.Xna.Framework.Color.Red;
                        // Off-center beams keep the red outer pass even after a reflection.
                        if (iLaserTicksFiredThisRound < 0 && !bOffCenterLaser)
                            colResult = col;

                        spriteBatch.Draw(SoG.RenderMaster.txNoTex, lLinePoints[iPoints] - Program.game.xCamera.v2TopLeft, null, colResult * fTransparency * fTrans * 0.7f, 0f, Microsoft.Xna.Framework.Vector2.One / 1f, iScale + 1, SpriteEffects.None, 0f);
                    }
                    for (int iPoints = 0; iPoints < lLinePoints.Count; iPoints++)
                    {
                        fTrans = Math.Min(1f, iPoints / 60f);
                        Microsoft.Xna.Framework.Color colResult = Microsoft.Xna.Framework.Color.White;

                        spriteBatch.Draw(SoG.RenderMaster.txNoTex, lLinePoints[iPoints] - Program.game.xCamera.v2TopLeft, null, colResult * fTransparency * fTrans * 0.9f, 0f, Microsoft.Xna.Framework.Vector2.One / 1f, iScale, SpriteEffects.None, 0f);
                    }
                }
            }

            // Ultra laser: the same two passes with origin Vector2.One / 2. It starts at scale 8
            // and shrinks to 3, 2 and 1 at UltraLaserBlastTime, +4 and +8. That covers the ticks
            // after a sweep ends, before the pause or the final stop.
            if (enCurrentAction == Action.HalfmoonUltrablast_DoUltraBlast)
            {
                fTransparency = 0.6f + (iCounter % 4 < 2 ? 0f : 0.4f);
                v2Offset.Y -= 1f;
                lLinePoints = Utility.BresenhamLine((int)v2Target.X, (int)v2Target.Y, (int)(xOwner.xTransform.v2Pos.X + v2Offset.X), (int)(xOwner.xTransform.v2Pos.Y + v2Offset.Y));
                if (lLinePoints.Count >= 1)
                {
                    float fTrans = 1f;
                    int iScale = 8;
                    if (iCounter >= UltraLaserBlastTime + 8)
                        iScale = 1;
                    else if (iCounter >= UltraLaserBlastTime + 4)
                        iScale = 2;
                    else if (iCounter >= UltraLaserBlastTime)
                        iScale = 3;
                    for (int iPoints = 0; iPoints < lLinePoints.Count; iPoints++)
                    {
                        fTrans = Math.Min(1f, iPoints / 60f);
                        spriteBatch.Draw(SoG.RenderMaster.txNoTex, lLinePoints[iPoints] - Program.game.xCamera.v2TopLeft, null, Microsoft.Xna.Framework.Color.Red * fTransparency * fTrans * 0.7f, 0f, Microsoft.Xna.Framework.Vector2.One / 2f, iScale + 1, SpriteEffects.None, 0f);
                    }
                    for (int iPoints = 0; iPoints < lLinePoints.Count; iPoints++)
                    {
                        fTrans = Math.Min(1f, iPoints / 60f);
                        spriteBatch.Draw(SoG.RenderMaster.txNoTex, lLinePoints[iPoints] - Program.game.xCamera.v2TopLeft, null, Microsoft.Xna.Framework.Color.White * fTransparency * fTrans * 0.9f, 0f, Microsoft.Xna.Framework.Vector2.One / 2f, iScale, SpriteEffects.None, 0f);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the beam origin relative to the owner's position, taken from a fixed table.
        /// Animations 61 to 71 and 75, the poses DoUltraBlast uses, have their own offsets, as do
        /// 40 to 43. Otherwise the rendered frame decides. Frames 15, 16 and 21 on return
        /// Vector2.Zero, so RenderLine draws nothing. Frames not listed keep (11, -21). Direction 3
        /// mirrors X. Example: animation 66 facing direction 3 gives (-5, -15).
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 GetCurrentEyeOffset()
        {
            Microsoft.Xna.Framework.Vector2 v2Offset = new Microsoft.Xna.Framework.Vector2(11, -21);

            int iAnimationFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            Microsoft.Xna.Framework.Vector2 v2TotalMod = new Microsoft.Xna.Framework.Vector2(0, 0);
            if (xOwner.xRenderComponent.iActiveAnimation == 61) v2Offset = new Microsoft.Xna.Framework.Vector2(18, -25) + v2TotalMod;
            else if (xOwner.xRenderComponent.iActiveAnimation == 62) v2Offset = new Microsoft.Xna.Framework.Vector2(21, -22) + v2TotalMod;
            else if (xOwner.xRenderComponent.iActiveAnimation == 63) v2Offset = new Microsoft.Xna.Framework.Vector2(19, -18) + v2TotalMod;
            else if (xOwner.xRenderComponent.iActiveAnimation == 64) v2Offset = new Microsoft.Xna.Framework.Vector2(14, -16) + v2TotalMod;
            else if (xOwner.xRenderComponent.iActiveAnimation == 65) v2Offset = new Microsoft.Xna.Framework.Vector2(10, -16) + v2TotalMod;
            else if (xOwner.xRenderComponent.iActiveAnimation == 66) v2Offset = new Microsoft.Xna.Framework.Vector2(5, -15) + v2TotalMod;
            else if (xOwner.xRenderComponent.iActiveAnimation == 67) v2Offset = new Microsoft.Xna.Framework.Vector2(-3, -13) + v2TotalMod;
            else if (xOwner.xRenderComponent.iActiveAnimation == 68) v2Offset = new Microsoft.Xna.Framework.Vector2(-7, -14) + v2TotalMod;
            else if (xOwner.xRenderComponent.iActiveAnimation == 69) v2Offset = new Microsoft.Xna.Framework.Vector2(-11, -15) + v2TotalMod;
            else if (xOwner.xRenderComponent.iActiveAnimation == 70) v2Offset = new Microsoft.Xna.Framework.Vector2(-13, -18) + v2TotalMod;
            else if (xOwner.xRenderComponent.iActiveAnimation == 71) v2Offset = new Microsoft.Xna.Framework.Vector2(-16, -20) + v2TotalMod;
            else if (xOwner.xRenderComponent.iActiveAnimation == 75) v2Offset = new Microsoft.Xna.Framework.Vector2(-17, -23) + v2TotalMod;
            else if (xOwner.xRenderComponent.iActiveAnimation == 40 || xOwner.xRenderComponent.iActiveAnimation == 42)
            {
                v2Offset = new Microsoft.Xna.Framework.Vector2(21, -20);
            }
            else if (xOwner.xRenderComponent.iActiveAnimation == 41 || xOwner.xRenderComponent.iActiveAnimation == 43)
            {
                v2Offset = new Microsoft.Xna.Framework.Vector2(18, -20);
            }
            else if (iAnimationFrame == 6 || iAnimationFrame == 8)
            {
                v2Offset = new Microsoft.Xna.Framework.Vector2(11, -21);
            }
            else if (iAnimationFrame == 7 || iAnimationFrame == 9)
            {
                v2Offset = new Microsoft.Xna.Framework.Vector2(11, -22);
            }
            else if (iAnimationFrame == 10)
            {
                v2Offset = new Microsoft.Xna.Framework.Vector2(10, -24);
            }
            else if (iAnimationFrame == 11)
            {
                v2Offset = new Microsoft.Xna.Framework.Vector2(9, -26);
            }
            else if (iAnimationFrame == 12)
            {
                v2Offset = new Microsoft.Xna.Framework.Vector2(8, -27);
            }
            else if (iAnimationFrame == 13)
            {
                v2Offset = new Microsoft.Xna.Framework.Vector2(8, -27);
            }
            else if (iAnimationFrame == 14)
            {
                v2Offset = new Microsoft.Xna.Framework.Vector2(8, -28);
            }
            else if (iAnimationFrame == 15)
            {
                return Microsoft.Xna.Framework.Vector2.Zero;
            }
            else if (iAnimationFrame == 16)
            {
                return Microsoft.Xna.Framework.Vector2.Zero;
            }
            else if (iAnimationFrame >= 21)
            {
                return Microsoft.Xna.Framework.Vector2.Zero;
            }
            else if (iAnimationFrame >= 17)
            {
                v2Offset = new Microsoft.Xna.Framework.Vector2(19, -23);
            }

            if (xOwner.byAnimationDirection == 3)
            {
                v2Offset.X *= -1;
            }
            return v2Offset;
        }

        /// <summary>
        /// xBaseStats belongs to the side that was hit. Its perfect guard bonus is checked, its
        /// iATK sets the damage that comes back, and the spark follows its transform. Nothing at
        /// all happens during the ultra laser sweep.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (enCurrentAction == Action.HalfmoonUltrablast_DoUltraBlast) return;
            // Reflection: a perfect guard is only possible against damage ticks spawned while the
            // count was 0 or 1. This branch also needs the count to be exactly 1 when the hit
            // arrives, and the state to still be Blasting.
            if (iLaserTicksFiredThisRound == 1 && enCurrentAction == Action.SpecialAttack_Blasting && xAtColData.bShielded && xBaseStats.iPerfectGuardBonus > 0)
            {
                // iCounter becomes LaserBlastTime - 13. The next OnUpdate increments it to
                // LaserBlastTime - 12, Blasting starts the closing animation, and the blast ends
                // 12 ticks later.
                iCounter = LaserBlastTime - 12 - 1;
                Microsoft.Xna.Framework.Vector2 v2Offset = GetCurrentEyeOffset();
                SortedAnimated sa = SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                sa.GetARC().v2OffsetRenderPos = v2Offset;
                sa.xRenderComponent.fVirtualHeight = 5f;

                // -100 stops further damage ticks and turns the beam teal for the rest of this
                // blast.
                iLaserTicksFiredThisRound = -100;
                // The damage that comes back is 15 times the guarding side's iATK.
                Program.game._Enemy_TakeArbitraryDamage(xOwner, xBaseStats.iATK * 15, 0);
                // Pushes the Solem 20 units away from the beam end. Instruction 12 carries the
                // push to clients and repeats the reflection visuals there.
                xOwner.xTransform.v2SmoothPush = Utility.Normalize(xOwner.xTransform.v2Pos - v2NextLaserTarget) * 20f;
                SendClientInstruction(12, xOwner.xTransform.v2SmoothPush.X, xOwner.xTransform.v2SmoothPush.Y);
                if (cueLaserBlastCue != null && cueLaserBlastCue.IsPlaying) cueLaserBlastCue.Stop();
            }
            // An unshielded hit shows a spark when effects are on. The spark is raised by the
            // Solem's height, follows the hit entity's transform, and sits 10 units up.
            if (!xAtColData.bShielded && SoG.Program.game.bEffectsOn)
            {
                IEffect fxHit = SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                fxHit.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                fxHit.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                fxHit.xRenderComponent.v2OffsetRenderPos = new Microsoft.Xna.Framework.Vector2(0f, -10f);
            }
        }
        /// <summary>
        /// Later target searches in Chillin reach at least 500 after any hit.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            fAggroDistance = Math.Max(fAggroDistance, 500f);
        }

        /// <summary>
        /// The first byte selects the message type. Type 0 sets the locked target, type 1 mirrors
        /// SendAction, and type 2 replaces the off-center beam list. Each branch must read its
        /// fields in the order the server wrote them.
        /// </summary>
        public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
        {
            byte byType = msg.ReadByte();
            if (byType == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                // With no target the client goes idle and restarts its timer.
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (byType == 1)
            {
                Action enChangeTo = (Action)msg.ReadInt32();
                // ChangeAction clears sSubAction, and the sent value then replaces it.
                ChangeAction(enChangeTo);
                sSubAction = msg.ReadString();
                bool bReset = msg.ReadBoolean();

                if (bReset) iCounter = 0;
            }
            else if (byType == 2)
            {
                lv2OffCenterLasers.Clear();
                // The count is a byte, matching the server's (byte) cast, so at most 255 entries.
                int iCount = msg.ReadByte();
                for (int i = 0; i < iCount; i++)
                {
                    lv2OffCenterLasers.Add(msg.ReadVector2());
                }
            }
        }
        /// <summary>
        /// Replays server events by ID. The float parameters carry positions, IDs and counts and
        /// are cast back to their types. The IDs are tested with separate ifs, but each call
        /// carries one ID, so only its branch runs.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill();
            }
            if (byInstructionID == 1)
            {
                // Instruction 1 spawns a dynamic environment object at parameters 0 and 1, with
                // parameter 2 as the object type.
                Program.game._EntityMaster_AddDynamicEnvironment((DynamicEnvironmentCodex.ObjectTypes)(ushort)afParams[2], new Microsoft.Xna.Framework.Vector2(afParams[0], afParams[1]));
            }
            if (byInstructionID == 2)
            {
                // Instruction 2 queues a rock: its position from parameters 0 and 1 and its
                // dynamic environment ID from parameter 2.
                xSolgemOnly.lv2NextRockPos.Add(new Microsoft.Xna.Framework.Vector2(afParams[0], afParams[1]));
                xSolgemOnly.liNextRockDynID.Add((ushort)afParams[2]);
            }
            if (byInstructionID == 3)
            {
                AddPreviousLocation(new Microsoft.Xna.Framework.Vector2(afParams[0], afParams[1]));
            }
            if (byInstructionID == 4)
            {
                // Instruction 4 empties the rock queue before the server sends new entries.
                xSolgemOnly.lv2NextRockPos.Clear();
                xSolgemOnly.liNextRockDynID.Clear();
            }
            if (byInstructionID == 5)
            {
                // Instruction 5 starts the shockwave pattern. Its parameters come in the order
                // written by the server's SendClientInstruction(5, ...): pattern type, side target
                // X, random seed, first spell ID and slam count. Position and animation sync are
                // turned off, so the client moves itself to the side target.
                enCurrentAction = SolemAI.Action.PatternShockwaves_GetToPosition;
                iCounter = 0;
                xOwner.bSyncNetworkPosition = false;
                xOwner.bSyncAnimationWithServer = false;
                xSolgemOnly.iShockwavesToMake = (int)afParams[4];
                xSolgemOnly.iShockwavesMadeThisAttack = 0;
                xSolgemOnly.iShockwavePatternType = (int)afParams[0];
                xSolgemOnly.randShockwaves = new Random((int)afParams[2]);
                xSolgemOnly.iShockwaveSpellIDStart = (ushort)afParams[3];
                // The side is recovered from the X value. The server only sends 135 or 500, so
                // below 300 means the 135 point.
                if (afParams[1] < 300)
                {
                    xSolgemOnly.v2ShockwaveSideTarget = new Microsoft.Xna.Framework.Vector2(135, 869);
                    xOwner.xRenderComponent.SwitchAnimation(11);
                }
                else
                {
                    xSolgemOnly.v2ShockwaveSideTarget = new Microsoft.Xna.Framework.Vector2(500, 869);
                    xOwner.xRenderComponent.SwitchAnimation(10);
                }
                // Gives OnClientUpdate enough extra updates to cover 90% of the client's delay, so
                // the dig and slams catch up with the host.
                iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 0.9f);
            }
            if (byInstructionID == 6)
            {
                // Instruction 6 starts a normal laser at the sent target, with an empty position
                // history.
                enCurrentAction = SolemAI.Action.SpecialAttack_Readying;
                iCounter = 0;
                lv2TargetPreviousLocations.Clear();
                v2NextLaserTarget = new Microsoft.Xna.Framework.Vector2(afParams[0], afParams[1]);
            }
            if (byInstructionID == 7)
            {
                // Instruction 7 plays the animation the server chose and turns animation sync off.
                xOwner.bSyncAnimationWithServer = false;
                xOwner.xRenderComponent.SwitchAnimation((ushort)afParams[0]);
            }
            if (byInstructionID == 8)
            {
                // Instruction 8 snaps the Solem to the server's position, plays the sent surfacing
                // animation and enters NormalAttack.
                xOwner.xTransform.SetBoth(new Microsoft.Xna.Framework.Vector2(afParams[1], afParams[2]));
                xOwner.xRenderComponent.SwitchAnimation((ushort)afParams[0]);
                enCurrentAction = SolemAI.Action.NormalAttack;
                iCounter = 0;

            }
            if (byInstructionID == 9)
            {
                // Instruction 9 resets the dive chain; instruction 11 copies the server's count
                // after a strike.
                xSolgemOnly.iSlamDivesDoneInARow = 0;
            }
            if (byInstructionID == 10)
            {
                // Instruction 10 starts the ultra laser. It repeats the server's Queue_UltraLaser
                // branch: facing by which side of recHomeRectangle's centre the boss is on, the
                // same sweep-count rules from HP, difficulty and bHasDoneLaser, and a reset of
                // sweep and rock state.
                enCurrentAction = Action.HalfmoonUltrablast_GetToPosition;
                iCounter = 0;

                if (xOwner.xTransform.v2Pos.X > recHomeRectangle.Center.X)
                {
                    xOwner.xRenderComponent.SwitchAnimation(11);
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(10);
                }
                xSolgemOnly.iLaserTripsToDo = 1;
                if (xSolgemOnly.bHasDoneLaser)
                {
                    xSolgemOnly.iLaserTripsToDo = 3;
                }
                if (xOwner.xBaseStats.HPAsPercentage <= 0.8f + (SoG.CAS.DifficultySetting >= 3 ? 0.2f : 0f)) xSolgemOnly.iLaserTripsToDo = 3;
                if (xOwner.xBaseStats.HPAsPercentage <= 0.25f + (SoG.CAS.DifficultySetting >= 3 ? 0.2f : 0f)) xSolgemOnly.iLaserTripsToDo = 5;
                xSolgemOnly.bHasDoneLaser = true;


                xSolgemOnly.iLaserTripsDone = 0;

                xSolgemOnly.lv2CurrentBlockRocks.Clear();

                xOwner.bSyncAnimationWithServer = false;
                xOwner.bSyncNetworkPosition = false;
                iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 0.95f);
            }
            if (byInstructionID == 11)
            {
                xSolgemOnly.iSlamDivesDoneInARow = (int)afParams[0];
            }
            if (byInstructionID == 12)
            {
                // Instruction 12 repeats OnAttackHit's reflection on the client: the push, the
                // shortened blast, the explosion, the teal beam and the stopped blast sound. The
                // returned damage is applied only where OnAttackHit ran.
                xOwner.xTransform.v2SmoothPush = new Microsoft.Xna.Framework.Vector2(afParams[0], afParams[1]);
                iCounter = LaserBlastTime - 12 - 1;
                Microsoft.Xna.Framework.Vector2 v2Offset = GetCurrentEyeOffset();
                SortedAnimated sa = SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                sa.GetARC().v2OffsetRenderPos = v2Offset;
                sa.xRenderComponent.fVirtualHeight = 5f;

                iLaserTicksFiredThisRound = -100;
                if (cueLaserBlastCue != null && cueLaserBlastCue.IsPlaying) cueLaserBlastCue.Stop();
            }
        }
        /// <summary>
        /// Animation events call this with a code in afAlterableValues[0]. Codes 1 and 2 handle
        /// surfacing and diving, 3 and 4 start laser phases, 6 and 7 drive chained dives and
        /// shockwave slams, and 17 starts an ultra laser sweep. The remaining codes add effects and
        /// sounds, or switch animation sync off and on.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Code 0. During SlamSlamFiesta it plays attack animation 110 at double speed.
            // Otherwise, off clients only, it plays attack animation 8 or 9 by direction.
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                if (enCurrentAction == Action.HalfmoonUltrablast_SlamSlamFiesta)
                {
                    Program.game._Enemy_EnterAttackAnimation(xOwner, 110);
                    xOwner.xRenderComponent.fAnimationTimeWarp = 2f;
                    return;
                }
                if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    if (xOwner.byAnimationDirection == 1)
                    {
                        Program.game._Enemy_EnterAttackAnimation(xOwner, 8);
                    }
                    else
                    {
                        Program.game._Enemy_EnterAttackAnimation(xOwner, 9);
                    }

                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1f)
            {
                // Code 1, surfacing. It restores solid movement collision and combat colliders,
                // ends damage immunity, and removes the dig speed bonus and the dig attack phase.
                // Animation sync comes back except in the two positioning states and the slams,
                // whose movement each peer runs itself.
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                if (enCurrentAction != Action.PatternShockwaves_GetToPosition && enCurrentAction != SolemAI.Action.PatternShockwaves_Slams && enCurrentAction != SolemAI.Action.HalfmoonUltrablast_GetToPosition)
                    xOwner.bSyncAnimationWithServer = true;
                // The boss also switches off its whole Movement group while underground, so that
                // group is switched back on here.
                if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem)
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);

                if (cueDigLoop != null && cueDigLoop.IsPlaying) cueDigLoop.Stop();

                xOwner.xBaseStats.bDamageIneffective = false;
                Animation anim = new Animation(0, 1,
                CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Grab/SandEffectAppear"),
                new Microsoft.Xna.Framework.Vector2(48, 60), 4, 16, 99, 80, 0, 0, 8, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault);
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, anim));
                sa.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 2f;

                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 0;

                if (xDigEnvironmentAP != null)
                {
                    xDigEnvironmentAP.UnregisterCurrent();
                    xDigEnvironmentAP = null;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2f)
            {
                // Code 2, diving: +2 flat move speed (2.5 for the boss), ghost movement, no combat
                // colliders, and damage ignored. Entering UnderGroundCharge_During hands movement
                // to the server's chase code. The two positioning states keep their own action, so
                // their travel code goes on running.
                xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 2;
                if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem)
                {
                    xOwner.xBaseStats.fCurrentMoveSpeedFlatAdd = 2.5f;
                }
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem)
                    xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                xOwner.xBaseStats.bDamageIneffective = true;
                if (enCurrentAction != Action.HalfmoonUltrablast_GetToPosition && enCurrentAction != Action.PatternShockwaves_GetToPosition)
                    enCurrentAction = Action.UnderGroundCharge_During;
                // Animation 20, or 21 for direction 3. OnUpdate's sand trail and the positioning
                // states' movement both depend on these two animations.
                xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + (xOwner.byAnimationDirection == 3 ? 1 : 0)));

                if (cueDigLoop != null && cueDigLoop.IsPlaying) cueDigLoop.Stop();
                cueDigLoop = Program.game.xSoundSystem.PlayCue("SolemDigLoop", xOwner.xTransform);

                Animation animDigger = new Animation(0, 1,
                CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Dig/Right"),
                new Microsoft.Xna.Framework.Vector2(33, 50), 4, 24, 92, 60, 0, 0, 6, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[]{10})));
                if (xOwner.byAnimationDirection == 3)
                {
                    animDigger.enSpriteEffect = SpriteEffects.FlipHorizontally;
                    animDigger.v2PositionOffset.X = 59;
                }
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, animDigger));
                sa.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 2f;

                // Built once per dive, taking its knockback directions from v2RandMoveDir as it is
                // at this moment.
                if (xDigEnvironmentAP == null)
                {
                    xDigEnvironmentAP = new AttackPhase(xOwner);
                    xDigEnvironmentAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                    Microsoft.Xna.Framework.Vector2 v2CanKnockBack = v2RandMoveDir * 5f;
                    SphereCollider co = new SphereCollider(16, v2CanKnockBack, xOwner.xTransform, (float)10000f, xOwner);
                    xDigEnvironmentAP.lxCurrentColliders.Add(co);
                    co.xAttackPhase = xDigEnvironmentAP;
                    co.ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    co.bIsLarge = false;
                    co.bIsFlying = false;
                    xDigEnvironmentAP.xStats.iBreakingPower = 9;
                    xDigEnvironmentAP.xStats.fKnockBack = 35f;
                    xDigEnvironmentAP.xStats.v2SideKnockbackOverride = v2RandMoveDir * 0.7f;
                    xDigEnvironmentAP.RegisterCurrent();
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3f)
            {
                // Code 3 starts Channeling. During PrepareUltraBlast it only resets the timer.
                if (enCurrentAction != Action.HalfmoonUltrablast_PrepareUltraBlast)
                    enCurrentAction = Action.SpecialAttack_Channeling;
                iCounter = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4f)
            {
                // Code 4 jumps straight to Blasting with the current aim.
                enCurrentAction = Action.SpecialAttack_Blasting;
                iCounter = 0;
                v2OffCenterTarget = v2NextLaserTarget;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5f)
            {
                xOwner.xRenderComponent.SwitchAnimation(60);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 6f)
            {
                // Code 6, the end of a dive strike. It chains up to 3 dives. The first two ends
                // reset the timer, force the next approach to the other side, and dive again by
                // running code 2 directly. The third end resets the chain and sets iCounter to
                // minus GetAdjustedDownTime(90), so Chillin waits that long plus 40 ticks.
                // SlamSlamFiesta uses its own attacks and is skipped.
                if (enCurrentAction == Action.HalfmoonUltrablast_SlamSlamFiesta)
                    return;
                xSolgemOnly.iSlamDivesDoneInARow++;
                if (xSolgemOnly.iSlamDivesDoneInARow < 3)
                {
                    iCounter = 0;
                    xSolgemOnly.iForceNextAttackDirection = xOwner.byAnimationDirection == 3 ? 1 : 3;
                    OnAnimationCallback(new AnimationInstruction(null, new AnimInsEvent(AnimInsEvent.EventType.CallBackAnimation, new float[] { 2f })));
                }
                else
                {
                    xSolgemOnly.iSlamDivesDoneInARow = 0;
                    xSolgemOnly.iForceNextAttackDirection = -1;
                    enCurrentAction = Action.Chillin;
                    iCounter = -1 * GetAdjustedDownTime(90);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 7f)
            {
                // Code 7, one shockwave slam. Once the pattern has ended and the state is Chillin,
                // the code is ignored.
                if (enCurrentAction == Action.Chillin) return;

                xSolgemOnly.iShockwavesMadeThisAttack++;
                // On the last slam the boss returns to Chillin and position and animation sync
                // resume. This last slam is still made.
                bool bLast = xSolgemOnly.iShockwavesMadeThisAttack == xSolgemOnly.iShockwavesToMake;
                if (bLast)
                {
                    enCurrentAction = Action.Chillin;
                    xOwner.bSyncAnimationWithServer = true;
                    xOwner.bSyncNetworkPosition = true;
                }
                // Off clients only, a radius-60 explosion at the boss, on the target's collision
                // layer when it has one.
                if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    _EnemySpells_ArbitraryCircularExplosion spell = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance((SpellCodex.SpellTypes)(ushort)40012, xOwner, xOwner.xTransform.v2Pos, false);
                    (spell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 60;

                    if (xPlayerLockedOnto != null && xPlayerLockedOnto.xCollisionComponent != null)
                    {
                        spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xPlayerLockedOnto.xCollisionComponent.ibitCurrentColliderLayer;
                    }
                    else
                    {
                        spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    }
                    spell.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                    spell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                    spell.xAttackPhasePlayer.xStats.fKnockBack = 35f;
                }

                // Forty shockwaves fan over a quarter turn, PiOver2 / 40 apart, starting 70 units
                // from a fixed seam point. Two gaps drawn from randShockwaves are skipped. The
                // first starts at index 1 to 9 and is 3 wide (2 at difficulty 3 or more). The
                // second starts at 11 to 19 and is 4 wide (3). Example: at low difficulty, starts
                // 4 and 15 skip 4-6 and 15-18, leaving 33 waves. At most 35 waves are made per
                // slam, so 6 slams use at most 210 of the 300 reserved IDs.
                const int iShockwaveToPlayerCount = 40;
                float fRadianRate = ((MathHelper.PiOver2 / iShockwaveToPlayerCount));
                int iStraightSearchSize = CAS.DifficultySetting >= 3 ? 2 : 3;
                int iStraightStart = 1 + xSolgemOnly.randShockwaves.Next(9);
                float fRadianOffsetStart = 0;
                int iStraightSearchSizeFinish = CAS.DifficultySetting >= 3 ? 3 : 4;
                int iFinishStart = 11 + xSolgemOnly.randShockwaves.Next(9);

                Microsoft.Xna.Framework.Vector2 v2Seam = new Microsoft.Xna.Framework.Vector2(108, 865);
                // Past X 300 the fan starts at Pi and turns the other way from the other seam
                // point, which mirrors the pattern.
                if (xOwner.xTransform.v2Pos.X > 300)
                {
                    fRadianOffsetStart = (float)Math.PI;
                    fRadianRate *= -1;
                    v2Seam = new Microsoft.Xna.Framework.Vector2(532, 865);
                    if (!bLast)
                        xOwner.xRenderComponent.SwitchAnimation(85, Animation.CancelOptions.RestartIfPlaying);
                }
                else
                {
                    if (!bLast)
                        xOwner.xRenderComponent.SwitchAnimation(84, Animation.CancelOptions.RestartIfPlaying);
                }
                for (int i = 0; i < iShockwaveToPlayerCount; i++)
                {
                    if (i >= iStraightStart && i < iStraightStart + iStraightSearchSize)
                        continue;
                    if (i >= iFinishStart && i < iFinishStart + iStraightSearchSizeFinish)
                        continue;
                    Microsoft.Xna.Framework.Vector2 v2Angle = Utility.RadiansToVector2(fRadianOffsetStart + fRadianRate * i);
                    float fSpeed = 3;
                    _EnemySpells_LinearShockwave shocky;
                    // Server and client create the same spell type with the same sequential ID.
                    // bSendNetworkUpdates is turned off below, so each peer moves its own copy.
                    if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    {
                        shocky = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance(xSolgemOnly.iShockwaveSpellIDStart++, (SpellCodex.SpellTypes)(ushort)40023, xOwner, v2Seam + v2Angle * 70,
                           false, fSpeed, v2Angle.X, v2Angle.Y);
                    }
                    else
                    {
                        shocky = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance(xSolgemOnly.iShockwaveSpellIDStart++, (SpellCodex.SpellTypes)(ushort)40023, xOwner, v2Seam + v2Angle * 70,
                        false, fSpeed, v2Angle.X, v2Angle.Y);
                    }

                    // Each wave hits players and neutrals for 1.5 times the owner's base ATK and
                    // crushes every guard, including a perfect guard. Its player collider is
                    // shrunk by 2 and moved up 4, and its environment collider is cut to radius 2.
                    shocky.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players); ;
                    shocky.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                    shocky.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
                    shocky.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                    shocky.xAttackPhasePlayer.xStats.fKnockBack = 30;
                    (shocky.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius -= 2;
                    (shocky.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).xLocalTransform.v2Pos.Y -= 4;
                    shocky.iDestroyAt = 500;
                    shocky.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Angle;
                    shocky.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                    (shocky.xAttackPhaseEnvironment.lxCurrentColliders[0] as SphereCollider).fRadius = 2;
                    shocky.v2Direction = v2Angle;
                    shocky.fVelocity = fSpeed;
                    shocky.bSendNetworkUpdates = false;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 10f)
            {
                // Codes 10 to 15 only add sand, impact and smoke effects at the Solem. They are
                // mirrored for direction 3 and drawn at fixed heights relative to the Solem's own.
                Animation animDigger = new Animation(0, 1,
                CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Idle/SandEffectA"),
                new Microsoft.Xna.Framework.Vector2(39, 43), 4, 5, 78, 52, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault);
                if (xOwner.byAnimationDirection == 3)
                {
                    animDigger.enSpriteEffect = SpriteEffects.FlipHorizontally;
                }
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, animDigger));
                sa.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 2f;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 11f)
            {
                Animation animDigger = new Animation(0, 1,
                CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Idle/SandEffectB"),
                new Microsoft.Xna.Framework.Vector2(39, 43), 4, 6, 78, 52, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault);
                if (xOwner.byAnimationDirection == 3)
                {
                    animDigger.enSpriteEffect = SpriteEffects.FlipHorizontally;
                }
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, animDigger));
                sa.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 2f;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 12f)
            {
                Animation animDigger = new Animation(0, 1,
                CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Move/SandEffectRight"),
                new Microsoft.Xna.Framework.Vector2(35, 51), 4, 8, 69, 61, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault);
                if (xOwner.byAnimationDirection == 3)
                {
                    animDigger.enSpriteEffect = SpriteEffects.FlipHorizontally;
                    animDigger.v2PositionOffset.X -= 1;
                }
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, animDigger));
                sa.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 4f;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 13f)
            {
                Animation animDigger = new Animation(0, 1,
                CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Move/SandEffectLeft"),
                new Microsoft.Xna.Framework.Vector2(35, 51), 4, 8, 69, 61, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault);
                if (xOwner.byAnimationDirection == 3)
                {
                    animDigger.enSpriteEffect = SpriteEffects.FlipHorizontally;
                    animDigger.v2PositionOffset.X -= 1;
                }
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, animDigger));
                sa.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 4f;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 14f)
            {
                Animation animDigger = new Animation(0, 1,
                CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Attack/SandEffect"),
                new Microsoft.Xna.Framework.Vector2(33, 50), 4, 9, 89, 62, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault);
                if (xOwner.byAnimationDirection == 3)
                {
                    animDigger.enSpriteEffect = SpriteEffects.FlipHorizontally;
                    animDigger.v2PositionOffset.X = 56;
                }
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, animDigger));
                sa.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 4f;

                // Code 14 also places five impact effects at fixed offsets, with X negated for
                // direction 3.
                List<Microsoft.Xna.Framework.Vector2> lv2WhereToShowImpact = new List<Microsoft.Xna.Framework.Vector2>();
                lv2WhereToShowImpact.Add(new Microsoft.Xna.Framework.Vector2(15, 22));
                lv2WhereToShowImpact.Add(new Microsoft.Xna.Framework.Vector2(38, 18));
                lv2WhereToShowImpact.Add(new Microsoft.Xna.Framework.Vector2(54, 7));
                lv2WhereToShowImpact.Add(new Microsoft.Xna.Framework.Vector2(41, -15));
                lv2WhereToShowImpact.Add(new Microsoft.Xna.Framework.Vector2(21, -20));
                if (xOwner.byAnimationDirection == 3)
                {
                    for (int i = 0; i < lv2WhereToShowImpact.Count; i++)
                    {
                        lv2WhereToShowImpact[i] = new Microsoft.Xna.Framework.Vector2(lv2WhereToShowImpact[i].X * -1, lv2WhereToShowImpact[i].Y);
                    }
                }
                foreach (Microsoft.Xna.Framework.Vector2 v2 in lv2WhereToShowImpact)
                {
                    animDigger = new Animation(0, 1,
                CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Attack/Impact"),
                new Microsoft.Xna.Framework.Vector2(22, 52), 4, 4, 45, 53, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault);
                    sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos + v2, animDigger));
                    sa.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 1f;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 15f)
            {
                Animation animDigger = new Animation(0, 1,
                CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Appear/SmokeBehind"),
                new Microsoft.Xna.Framework.Vector2(45, 44), 4, 15, 89, 56, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault);
                if (xOwner.byAnimationDirection == 3)
                {
                    animDigger.enSpriteEffect = SpriteEffects.FlipHorizontally;
                    animDigger.v2PositionOffset.X -= 1;
                }
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, animDigger));
                sa.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight - 4f;
                animDigger = new Animation(0, 1,
                CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Appear/SmokeOver"),
                new Microsoft.Xna.Framework.Vector2(45, 44), 4, 16, 89, 56, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault);
                if (xOwner.byAnimationDirection == 3)
                {
                    animDigger.enSpriteEffect = SpriteEffects.FlipHorizontally;
                    animDigger.v2PositionOffset.X -= 1;
                }
                sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, animDigger));
                sa.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 2f;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 16f)
            {
                // Code 16 is the death end effect, using its second animation when facing
                // direction 3.
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Desert_Solem_DeathEnd, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                if (xOwner.byAnimationDirection == 3)
                {
                    sa.xRenderComponent.AsAnimated().SwitchAnimation(1);
                }
                sa.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 17f)
            {
                // Code 17 builds the ultra laser hitbox: a 10 by 10 box on its own transform that
                // hits players, neutrals and dynamic environment and crushes every guard.
                // DoUltraBlast moves, stretches and rotates it each tick. The sweep then starts
                // with iCounter 0 at animation 61. Any earlier hitbox is released first, so only
                // one is registered.
                if (xLaserAP != null)
                    xLaserAP.UnregisterCurrent();
                xLaserAP = new AttackPhase(xOwner);
                xLaserAP.lenLayers.Add(Collider.ColliderLayers.Players);
                xLaserAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                xLaserAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                BoxCollider box = new BoxCollider(10, 10, 0f, Microsoft.Xna.Framework.Vector2.Zero, new TransformComponent(Microsoft.Xna.Framework.Vector2.Zero), 0f, xOwner);
                box.xAttackPhase = xLaserAP;
                box.bIsLarge = true;
                xLaserAP.lxCurrentColliders.Add(box);
                xLaserAP.xStats.sAttackHandle = "SolemLaser";
                xLaserAP.xStats.iBreakingPower = 9;
                xLaserAP.xStats.fKnockBack = 35f;
                xLaserAP.xStats.v2SideKnockbackOverride = v2RandMoveDir * 0.7f;
                xLaserAP.xStats.iBaseDamage = 20 + xOwner.xBaseStats.iBaseATK;
                xLaserAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                xLaserAP.xStats.enAttackElement = AttackStats.Element.Neutral;
                xLaserAP.xStats.enAttackType = AttackStats.Type.Magical;
                xLaserAP.xStats.bKnockbackShieldRedistribution = false;
                xLaserAP.xStats.bNonDamaging = xOwner.bNonDamaging;
                xLaserAP.RegisterCurrent();

                enCurrentAction = Action.HalfmoonUltrablast_DoUltraBlast;
                iCounter = 0;
                xOwner.xRenderComponent.SwitchAnimation(61);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 18f)
            {
                // Code 18 adds the intro laser effect, offset from the Solem.
                Animation anim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/SolemRuby/Intro/Laser"),
    new Microsoft.Xna.Framework.Vector2(40, 76), 4, 20, 171, 76, 0, 0, 5, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault, true, false,
    new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 1), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 1)));
                SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, anim));
                sa.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 4f;
                sa.xRenderComponent.v2OffsetRenderPos = new Microsoft.Xna.Framework.Vector2(89, -91);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 19f)
            {
                // Codes 19 and 20 switch server animation sync off and back on for the span
                // between them.
                xOwner.bSyncAnimationWithServer = false;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 20f)
            {
                xOwner.bSyncAnimationWithServer = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 21f)
            {
                // Code 21 starts the ultra laser sounds. The loop cue is kept so that the end of
                // the last sweep, or Kill, can stop it.
                SoG.Program.game.xSoundSystem.PlayCue("SolGemUltraLaserBlast", xOwner.xTransform);
                cueLaserLoop = SoG.Program.game.xSoundSystem.PlayCue("SolGemLaserLoop", xOwner.xTransform);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 22f)
            {
                // Code 22 starts the blast sound, which reflection and Kill stop.
                cueLaserBlastCue = SoG.Program.game.xSoundSystem.PlayCue("SolemLaserBlast", xOwner.xTransform);
            }
        }
        /// <summary>
        /// Spawns one beam impact effect at v2Pos with a random time warp above 0.65 and up to
        /// 1.05. It shakes the local camera by 20 within 75 units of the local player, or by 15
        /// within 125.
        /// </summary>
        public void CreateLaserEndExplosion(Microsoft.Xna.Framework.Vector2 v2Pos)
        {
            Animation poof = new Animation(0, 1, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Sprites/Monster/Desert/Solem/Laser/Impact"),
                                                      new Microsoft.Xna.Framework.Vector2(11f, 39f), 4, 4, 23, 40, 0, 0, 20, Animation.LoopSettings.Clamp);
            poof.fInnateTimeWarp = 1.05f - (float)(CAS.RandomInVisual.NextDouble() * 0.4000000059604645);
            SortedAnimated poofy = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, poof));
            // The effect is raised above the Solem only while the locked target has a render
            // component.
            if (xPlayerLockedOnto != null && xPlayerLockedOnto.GetRenderComponentIfAny() != null)
            {
                poofy.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 2;
            }
            if (Microsoft.Xna.Framework.Vector2.Distance(CAS.LocalPlayer.xEntity.xTransform.v2Pos, v2Pos) < 75f)
            {
                CAS.Camera.SetShake(20);
            }
            else if (Microsoft.Xna.Framework.Vector2.Distance(CAS.LocalPlayer.xEntity.xTransform.v2Pos, v2Pos) < 125f)
            {
                CAS.Camera.SetShake(15);
            }
        }
        /// <summary>
        /// Moves each off-center end by the main target's latest movement and pushes it 2 units
        /// outward if it is closer than fTargetDistance. Static collision then resolves a radius-4
        /// sphere there, and the resolved point is kept only if it is closer to the main target.
        /// Example: the target moves (5,0) and an end sits 50 from it; the end moves along with it,
        /// then 2 units outward to 52.
        /// </summary>
        public void AdjustOffCenterLasers(Microsoft.Xna.Framework.Vector2 v2PreviousTarget, float fTargetDistance = 60f)
        {
            for (int i = 0; i < lv2OffCenterLasers.Count; i++)
            {
                lv2OffCenterLasers[i] += v2NextLaserTarget - v2PreviousTarget;
                if (Microsoft.Xna.Framework.Vector2.Distance(lv2OffCenterLasers[i], v2NextLaserTarget) < fTargetDistance)
                    lv2OffCenterLasers[i] += Utility.Normalize(lv2OffCenterLasers[i] - v2NextLaserTarget) * 2f;
                SphereCollider sc = new SphereCollider(4, lv2OffCenterLasers[i], 0, null);
                Program.game._CollisionMaster_HandleStaticCollisions_SingleCollider(sc);
                if (Microsoft.Xna.Framework.Vector2.DistanceSquared(sc.WorldPosition, v2NextLaserTarget) < Microsoft.Xna.Framework.Vector2.DistanceSquared(lv2OffCenterLasers[i], v2NextLaserTarget))
                {
                    lv2OffCenterLasers[i] = sc.WorldPosition;
                }
            }
        }
        /// <summary>
        /// Draws random points in recFallingRocksRec until one is accepted; the loop exits only
        /// through its breaks. A point within 60 in X of the laser's side is drawn again. With no
        /// rocks to stay near, any other point is accepted. Otherwise the point must be within 110
        /// in X (125 at difficulty 3 or more) of some rock, reduced by an allowance: 20 within 90
        /// of the side, and up to 40 when a rock is within 40 of the side.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 GetRandomSpotForRock(List<Microsoft.Xna.Framework.Vector2> lv2MustBeClose, bool bLaserFromRight)
        {
            Microsoft.Xna.Framework.Vector2 v2 = Utility.RandomizePositionInsideRectangle(recFallingRocksRec, CAS.RandomInLogic);
            bool bFoundSpot = true;
            while (bFoundSpot)
            {
                v2 = Utility.RandomizePositionInsideRectangle(recFallingRocksRec, CAS.RandomInLogic);

                float fSideOftoLookFor = bLaserFromRight ? recFallingRocksRec.Right : recFallingRocksRec.Left;
                {
                    float fSideOfNoCareZone = 0;
                    if (Microsoft.Xna.Framework.MathHelper.Distance(v2.X, fSideOftoLookFor) < 60f) bFoundSpot = true;
                    else
                    {
                        if (Microsoft.Xna.Framework.MathHelper.Distance(v2.X, fSideOftoLookFor) < 90f)
                        {
                            fSideOfNoCareZone = -1 * 20;
                        }
                        if (lv2MustBeClose.Count <= 0) break;
                        foreach (Microsoft.Xna.Framework.Vector2 v2Other in lv2MustBeClose)
                        {
                            const float fLaserRadius = 40;
                            // Example: side at X 500 and a rock at X 480 give -40 + min(40, 20) =
                            // -20. A point at X 420 is 80 from the side, so the allowance is
                            // already -20 and the limit is 110 - 20 = 90. The rock is 60 away, so
                            // the point is accepted.
                            float fSideOfNoCareZoneAttempt = -fLaserRadius + Math.Min(fLaserRadius, Microsoft.Xna.Framework.MathHelper.Distance(fSideOftoLookFor, v2Other.X));
                            if (fSideOfNoCareZoneAttempt < fSideOfNoCareZone)
                                fSideOfNoCareZone = fSideOfNoCareZoneAttempt;
                        }
                        bool bCloseEnough = false;
                        foreach (Microsoft.Xna.Framework.Vector2 v2Other in lv2MustBeClose)
                        {
                            if (Microsoft.Xna.Framework.MathHelper.Distance(v2Other.X, v2.X) < 110 + (CAS.DifficultySetting >= 3 ? 15 : 0) + fSideOfNoCareZone)
                            {
                                bCloseEnough = true;
                                break;
                            }
                        }

                        if (bCloseEnough) 
                            break;
                    }
                }
            }

            return v2;
        }
        /// <summary>
        /// Records the rock as placed for this ultra laser and spawns it with the server's chosen
        /// ID, so every peer's copy has the same ID.
        /// </summary>
        public void DropRock(DynamicEnvironmentCodex.ObjectTypes enType, Microsoft.Xna.Framework.Vector2 v2Pos, ushort iID)
        {
            xSolgemOnly.lv2CurrentBlockRocks.Add(v2Pos);
            Program.game._EntityMaster_AddDynamicEnvironment(iID, enType, v2Pos, xOwner.xRenderComponent.fVirtualHeight, xOwner.xCollisionComponent.ibitCurrentColliderLayer);
        }

        /// <summary>
        /// The plain Desert_Solem gets iBase unchanged. Other types scale iBase by the HP fraction
        /// divided by the share left of 10800 ticks of iExistTime, never below 0.1, and clamp the
        /// factor to 0.5 to 1.35. Example: base -200 at 50% HP after 5400 ticks gives 0.5 / 0.5 =
        /// 1, so -200. At 30% HP on the first tick the factor clamps to 0.5, giving -100. Callers
        /// store the result as a negative iCounter, so a bigger factor means a longer wait.
        /// </summary>
        public int GetAdjustedDownTime(int iBase)
        {
            if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_Solem)
            {
                return iBase;
            }

            int iTotalTime = (60 * 30 * 6);
            float fRealHP = xOwner.xBaseStats.HPAsPercentage;
            float fExistingTime = ((float)iExistTime) / iTotalTime;
            fExistingTime = 1 - fExistingTime;
            fExistingTime = Math.Max(0.1f, fExistingTime);

            // The cast truncates toward zero; for example -200 * 1.35 gives -270.
            return (int)(iBase * Math.Max(Math.Min(fRealHP / fExistingTime, 1.35f), 0.5f));
        }
        /// <summary>
        /// Clients run one extra update per frame while iClientDelayToCover is positive, to catch
        /// up with the host. bInCatchUpUpdate stops the nested OnUpdate call from starting another catch-up.
        /// </summary>
        public override void OnClientUpdate()
        {
            OnUpdate();
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                // The render component is updated in the extra pass as well, so the animation
                // advances along with the extra logic tick.
                xOwner.xRenderComponent.Update();
                this.OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }
        /// <summary>
        /// One tick. The first part runs on every peer: refilling the boss plan, dig effects, and
        /// the laser and positioning states. Clients return at the role check. Only other roles run
        /// the choosing, walking, striking and underground chase that follow.
        /// </summary>
        public override void OnUpdate()
        {
            if (!bActive) return;
            // Runs once, on the first active tick of a boss whose flag OnCreation cleared.
            if (!bInited)
            {
                bInited = true;
                if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem)
                    (xOwner as Boss).EnterBattle();
            }
            // The timers keep counting during the death, and the dying check then stops all state
            // logic.
            iExistTime++;
            iCounter++;
            iTimeSinceUltraLaser++;

            if (bGonnaDie)
            {
                return;
            }
            #region Solgem Actions

            if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem)
            {
                // Refills the boss plan with two normal lasers, one side smash and one ultra laser
                // in shuffled order. Each is placed between NormalAttack entries, giving nine
                // entries that start and end with NormalAttack.
                if (xSolgemOnly.lenActionQueue.Count == 0)
                {
                    List<Action> lenRandomized = new List<Action>();
                    lenRandomized.Add(Action.Queue_NormalLaser);
                    lenRandomized.Add(Action.Queue_NormalLaser);
                    lenRandomized.Add(Action.Queue_SideSmash);
                    lenRandomized.Add(Action.Queue_UltraLaser);
                    lenRandomized = Utility.ShuffleList<Action>(lenRandomized, CAS.RandomInLogic).ToList<Action>();
                    xSolgemOnly.lenActionQueue.Add(Action.NormalAttack);
                    xSolgemOnly.lenActionQueue.Add(lenRandomized[0]);
                    xSolgemOnly.lenActionQueue.Add(Action.NormalAttack);
                    xSolgemOnly.lenActionQueue.Add(lenRandomized[1]);
                    xSolgemOnly.lenActionQueue.Add(Action.NormalAttack);
                    xSolgemOnly.lenActionQueue.Add(lenRandomized[2]);
                    xSolgemOnly.lenActionQueue.Add(Action.NormalAttack);
                    xSolgemOnly.lenActionQueue.Add(lenRandomized[3]);
                    xSolgemOnly.lenActionQueue.Add(Action.NormalAttack);
                }
            }
            #endregion
            #region Shared actions (Digging, idling, etc)
            // While underground, a sand trail every 4 ticks and a sand particle each tick. Being
            // underground is judged by the state or by dig animations 20 and 21, so the
            // positioning digs show the trail too.
            if (enCurrentAction == Action.UnderGroundCharge_During || Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 20, 21))
            {
                if (iCounter % 4 == 0)
                {
                    Animation anim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Dig/Trail"),
                    new Microsoft.Xna.Framework.Vector2(14, 14), 3, 14, 28, 17, 0, 0, 14, Animation.LoopSettings.Clamp);
                    SortedAnimated sa = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, anim));
                }
                if (iCounter % 1 == 0)
                {
                    SortedAnimated.SortedAnimatedEffects en = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Desert_SandParticle_Mid;
                    if (CAS.RandomInVisual.Next(3) == 0)
                    {
                        en = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Desert_SandParticle_Big;
                    }
                    Microsoft.Xna.Framework.Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    _Effect_MovingAnimated poof = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + v2Dir * CAS.RandomInVisual.Next(10), en, v2Dir, 30));
                    poof.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
                }
            }
            #endregion

            #region Laser Attack
            // Readying: the aim follows the target directly for 60 ticks, then Channeling starts,
            // unless callback 3 starts it sooner.
            if (enCurrentAction == Action.SpecialAttack_Readying)
            {
                // A bare WorldActor at the last aim point lets the code below read a transform
                // when no target is locked.
                if (xPlayerLockedOnto == null)
                {
                    xPlayerLockedOnto = new WorldActor();
                    xPlayerLockedOnto.xTransform = new TransformComponent(v2NextLaserTarget);
                }
                Microsoft.Xna.Framework.Vector2 v2PreviousTimeTarget = v2NextLaserTarget;
                v2NextLaserTarget = xPlayerLockedOnto.xTransform.v2Pos;
                if (bTrackOffCenterLasers)
                {
                    AdjustOffCenterLasers(v2PreviousTimeTarget);
                }
                if (iCounter >= 60)
                {
                    // Fire Time
                    enCurrentAction = Action.SpecialAttack_Channeling;
                    iCounter = 0;
                }

            }
            else if (enCurrentAction == Action.SpecialAttack_Channeling)
            {
                if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    // Off clients, a plain Solem drops a player target more than 400 away; the aim
                    // then holds at a bare WorldActor placed where it was. Each tick the target's
                    // position is added to the history.
                    if (xOwner.enType != EnemyCodex.EnemyTypes.Desert_SolemBossSolgem && xPlayerLockedOnto is PlayerEntity && Microsoft.Xna.Framework.Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos) > 400)
                    {
                        // Lost the player
                        xPlayerLockedOnto = null;
                    }
                    if (xPlayerLockedOnto == null)
                    {
                        xPlayerLockedOnto = new WorldActor();
                        xPlayerLockedOnto.xTransform = new TransformComponent(v2NextLaserTarget);
                    }
                    AddPreviousLocation(xPlayerLockedOnto.xTransform.v2Pos);
                }
                // Arm time by difficulty: 0 gives 60, 1 gives 50, 2 gives 40, and 3 or more give
                // 30, halved for elites. Channeling lasts twice the arm time before TruePrepare.
                iLaserArmTickTime = Math.Max(30, 60 - CAS.DifficultySetting * 10);
                if (bIsElite) iLaserArmTickTime = iLaserArmTickTime / 2;
                Microsoft.Xna.Framework.Vector2 v2Location = new Microsoft.Xna.Framework.Vector2(11, -22);
                if (xOwner.byAnimationDirection == 3) v2Location.X *= -1;
                // Charging particles come every 5 ticks in the first third, every 3 in the middle
                // third, and every 4 after that. With arm time 60 the changes happen at ticks 20
                // and 40.
                int iReduceWaitTime = 5;
                if (iCounter >= iLaserArmTickTime * 0.66f) iReduceWaitTime = 4;
                else if (iCounter >= iLaserArmTickTime * 0.33f) iReduceWaitTime = 3;
                if (iCounter % iReduceWaitTime == 0)
                {
                    Animation anim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Laser/ParticleA"),
        new Microsoft.Xna.Framework.Vector2(2, 2), 4, 7, 5, 5, 0, 0);
                    int iType = CAS.RandomInVisual.Next(3);
                    if (iType == 1)
                    {
                        anim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Laser/ParticleB"),
new Microsoft.Xna.Framework.Vector2(2, 2), 4, 7, 5, 5, 0, 0);
                    }
                    else if (iType == 2)
                    {
                        anim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Laser/ParticleC"),
new Microsoft.Xna.Framework.Vector2(3, 3), 4, 7, 7, 7, 0, 0);
                    }
                    Microsoft.Xna.Framework.Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                    _Effect_MovingAnimated poof = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(xOwner.xTransform.v2Pos, anim, (-v2Dir) * 0.75f, 28, 0,
                        new Microsoft.Xna.Framework.Vector2(1, 1), RenderMaster.SubRenderLayer.Unregistered));
                    poof.bMoveOffsetNotPosition = true;
                    poof.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 2f;
                    // Each particle starts 21 units from the eye point (7 * 4 * 0.75) and moves
                    // back toward it at 0.75 per step.
                    poof.xRenderComponent.v2OffsetRenderPos = v2Location + v2Dir * 7 * 4 * 0.75f;
                }
                if (iCounter % 2 == 0)
                {
                    // Every 2 ticks the aim jumps to the position 6 history entries back. Clients
                    // receive their history late through instruction 3, so they look back less:
                    // three quarters of their delay in frames, at most 6. A 4-frame delay gives 3.
                    Microsoft.Xna.Framework.Vector2 v2Previous = v2NextLaserTarget;
                    if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                        v2NextLaserTarget = GetPreviousLocation(6);
                    else
                    {
                        int iDelay = Math.Min(6, (int)(CAS.ClientDelayInFrames * 0.75f));
                        v2NextLaserTarget = GetPreviousLocation(iDelay);
                    }
                    if (bTrackOffCenterLasers)
                    {
                        AdjustOffCenterLasers(v2Previous);
                    }
                }
                // After twice the arm time the shot count is reset and the final aim animation 38
                // or 39 plays.
                if (iCounter >= iLaserArmTickTime * 2)
                {
                    iLaserTicksFiredThisRound = 0;
                    enCurrentAction = Action.SpecialAttack_TruePrepare;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 38 : 39));
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.SpecialAttack_TruePrepare)
            {
                // TruePrepare repeats Channeling's tracking for 60 ticks. It then snaps the aim
                // onto the target's current position and starts Blasting.
                if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    if (xOwner.enType != EnemyCodex.EnemyTypes.Desert_SolemBossSolgem && xPlayerLockedOnto is PlayerEntity && Microsoft.Xna.Framework.Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos) > 400)
                    {
                        // Lost the player
                        xPlayerLockedOnto = null;
                    }
                    if (xPlayerLockedOnto == null)
                    {
                        xPlayerLockedOnto = new WorldActor();
                        xPlayerLockedOnto.xTransform = new TransformComponent(v2NextLaserTarget);
                    }
                    AddPreviousLocation(xPlayerLockedOnto.xTransform.v2Pos);
                }
                if (iCounter % 2 == 0)
                {
                    Microsoft.Xna.Framework.Vector2 v2Previous = v2NextLaserTarget;
                    if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                        v2NextLaserTarget = GetPreviousLocation(6);
                    else
                    {
                        int iDelay = Math.Min(6, (int)(CAS.ClientDelayInFrames * 0.75f));
                        v2NextLaserTarget = GetPreviousLocation(iDelay);
                    }
                    if (bTrackOffCenterLasers)
                    {
                        AdjustOffCenterLasers(v2Previous);
                    }
                }
                // The arm time is recomputed here without the elite halving.
                iLaserArmTickTime = Math.Max(30, 60 - CAS.DifficultySetting * 10);
                if (iCounter >= 60)
                {
                    if (xPlayerLockedOnto == null)
                    {
                        xPlayerLockedOnto = new WorldActor();
                        xPlayerLockedOnto.xTransform = new TransformComponent(v2NextLaserTarget);
                    }
                    iLaserTicksFiredThisRound = 0;
                    v2NextLaserTarget = xPlayerLockedOnto.xTransform.v2Pos;
                    enCurrentAction = Action.SpecialAttack_Blasting;
                    iCounter = 0;
                    v2OffCenterTarget = v2NextLaserTarget;
                }
            }
            else if (enCurrentAction == Action.SpecialAttack_Blasting)
            {
                if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    if (xOwner.enType != EnemyCodex.EnemyTypes.Desert_SolemBossSolgem && xPlayerLockedOnto is PlayerEntity && Microsoft.Xna.Framework.Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos) > 400)
                    {
                        // Lost the player
                        xPlayerLockedOnto = null;
                    }
                    if (xPlayerLockedOnto == null)
                    {
                        xPlayerLockedOnto = new WorldActor();
                        xPlayerLockedOnto.xTransform = new TransformComponent(v2NextLaserTarget);
                    }
                    AddPreviousLocation(xPlayerLockedOnto.xTransform.v2Pos);
                }

                // Update previous locations of lasers
                Microsoft.Xna.Framework.Vector2 v2PreviousTimeTarget = v2NextLaserTarget;
                // While firing, the aim trails by 4 history entries instead of 6, so it follows
                // the target more closely.
                if (iCounter % 2 == 0)
                {
                    if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                        v2NextLaserTarget = GetPreviousLocation(4);
                    else
                    {
                        int iDelay = Math.Min(4, (int)(CAS.ClientDelayInFrames * 0.75f));
                        v2NextLaserTarget = GetPreviousLocation(iDelay);
                    }

                    // Elites leave a gas cloud at the beam end every 4 ticks, spawned off clients
                    // only, with a random speed from 0.3 up to 1. Sand particles appear there on
                    // every peer.
                    if (iCounter % 4 == 0 && bIsElite)
                    {
                        if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                        {
                            int iDestroyAt = 500;
                            float fSpeed = 0.3f + 0.7f * (float)(CAS.RandomInLogic.NextDouble());
                            float fMultiplier = 0.95f;
                            int iGasDestroyAt = iDestroyAt;
                            for (int i = 0; i < 1; i++)
                            {
                                Microsoft.Xna.Framework.Vector2 v2Angle = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                                _EnemySpells_GasCloud gc = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance((SpellCodex.SpellTypes)(ushort)40037, xOwner, v2NextLaserTarget, true, fSpeed, fMultiplier, iGasDestroyAt, v2Angle.X, v2Angle.Y);
                                gc.fVelocity = fSpeed;
                                gc.fVelocityMultiplier = fMultiplier;
                                gc.iDestroyAt = iGasDestroyAt;
                                // The second cloud parameter is 140 minus 15 times (difficulty +
                                // 1), at least 80. Difficulty 0 gives 125 and difficulty 3 gives
                                // 80.
                                gc.afCloudParameters = new float[2] { 40, Math.Max(80, 140 - (CAS.DifficultySetting + 1) * 15) };
                                gc.v2Direction = v2Angle;
                                int ibit = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                                if (xPlayerLockedOnto != null && xPlayerLockedOnto.xCollisionComponent != null)
                                {
                                    ibit = xPlayerLockedOnto.xCollisionComponent.ibitCurrentColliderLayer;
                                }
                                gc.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = ibit;
                                gc.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 4f;
                                gc.iEffectStartAt = 20;
                            }
                        }
                        for (int i = 0; i < 3; i++)
                        {
                            SortedAnimated.SortedAnimatedEffects en = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Desert_SandParticle_Mid;
                            if (CAS.RandomInVisual.Next(3) == 0)
                            {
                                en = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Desert_SandParticle_Big;
                            }
                            Microsoft.Xna.Framework.Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            _Effect_MovingAnimated poof = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2NextLaserTarget + v2Dir * CAS.RandomInVisual.Next(10), en, v2Dir, 30));
                            poof.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
                        }
                    }
                }
                // Off-center ends close in on the main target at 3 units per tick and are removed
                // once within 3. Removing at i and decrementing i keeps the loop on the following
                // entry.
                float fOffCenterSpeed = 3f;
                for (int i = 0; i < lv2OffCenterLasers.Count; i++)
                {
                    if (bTrackOffCenterLasers)
                        lv2OffCenterLasers[i] += v2NextLaserTarget - v2PreviousTimeTarget;
                    if (Microsoft.Xna.Framework.Vector2.Distance(lv2OffCenterLasers[i], v2NextLaserTarget) <= fOffCenterSpeed)
                    {
                        lv2OffCenterLasers.RemoveAt(i--);
                    }
                    else lv2OffCenterLasers[i] += Utility.Normalize(v2NextLaserTarget - lv2OffCenterLasers[i]) * fOffCenterSpeed;
                }

                // Beam-end effects every 4 ticks, once at least one damage tick has been counted.
                if (iCounter % 4 == 0 && iLaserTicksFiredThisRound > 0)
                {
                    CreateLaserEndExplosion(v2NextLaserTarget);
                    foreach (Microsoft.Xna.Framework.Vector2 v2 in lv2OffCenterLasers)
                    {
                        CreateLaserEndExplosion(v2);
                    }
                }

                // Fire damage
                if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    // Damage is dealt off clients only, and only while the count is not negative,
                    // that is, not reflected. Every 6 ticks three kinds of explosion are spawned.
                    // At the beam end: a radius-2 one with the spell's default layers, and a
                    // radius-10 one with Players and Neutrals removed and breaking power 10. At
                    // each off-center end: a radius-2 one that also hits dynamic environment.
                    if (iLaserTicksFiredThisRound >= 0)
                    {
                        // The first damage tick comes at iCounter 6 and raises the count to 1, so
                        // this extra end effect appears only at iCounter 7.
                        if (iLaserTicksFiredThisRound == 1 && iCounter % 6 == 1)
                        {
                            CreateLaserEndExplosion(v2NextLaserTarget);
                        }
                        if (iCounter % 6 == 0)
                        {
                            // Create an immediate explosion of size 2
                            _EnemySpells_ArbitraryCircularExplosion spell = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance((SpellCodex.SpellTypes)(ushort)40012, xOwner, v2NextLaserTarget, false);
                            (spell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 2;
                            if (xPlayerLockedOnto.xCollisionComponent != null)
                            {
                                spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xPlayerLockedOnto.xCollisionComponent.ibitCurrentColliderLayer;
                            }
                            else
                            {
                                spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                            }
                            spell.xAttackPhasePlayer.xOwner = xOwner;
                            spell.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                            spell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                            spell.xAttackPhasePlayer.xStats.fKnockBack = 35f;
                            spell.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = Utility.Normalize(v2NextLaserTarget - xOwner.xTransform.v2Pos);
                            // Shots spawned while the count is 0 or 1, at iCounter 6 and 12, allow
                            // a perfect guard. Later shots crush every guard.
                            if (iLaserTicksFiredThisRound > 1)
                            {
                                spell.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllIncludingPerfectGuard;
                            }
                            else
                            {
                                spell.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                            }
                            // Create a spell 
                            spell = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance((SpellCodex.SpellTypes)(ushort)40012, xOwner, v2NextLaserTarget, false);
                            (spell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 10;
                            spell.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                            spell.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                            if (xPlayerLockedOnto.xCollisionComponent != null)
                            {
                                spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xPlayerLockedOnto.xCollisionComponent.ibitCurrentColliderLayer;
                            }
                            else
                            {
                                spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                            }
                            spell.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                            spell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                            spell.xAttackPhasePlayer.xStats.iBreakingPower = 10;
                            spell.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = Utility.Normalize(v2NextLaserTarget - xOwner.xTransform.v2Pos);

                            foreach (Microsoft.Xna.Framework.Vector2 v2 in lv2OffCenterLasers)
                            {
                                spell = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance((SpellCodex.SpellTypes)(ushort)40012, xOwner, v2, false);
                                (spell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 2;
                                spell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                                if (xPlayerLockedOnto.xCollisionComponent != null)
                                {
                                    spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xPlayerLockedOnto.xCollisionComponent.ibitCurrentColliderLayer;
                                }
                                else
                                {
                                    spell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                                }
                                spell.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                                spell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                                spell.xAttackPhasePlayer.xStats.fKnockBack = 35f;
                                spell.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = Utility.Normalize(v2 - xOwner.xTransform.v2Pos);
                            }
                        }
                    }
                }
                // The count is kept on every peer, so clients also know when the beam-end effects
                // begin.
                if (iCounter % 6 == 0)
                {
                    iLaserTicksFiredThisRound++;
                }

                // Closing animation 42 or 43 starts 12 ticks before the end. A reflection jumps
                // straight to this point.
                if (iCounter == LaserBlastTime - 12)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 42 : 43));
                }
                // The blast is over: the target and the off-center ends are released and the Solem
                // waits in SpecialAttack_End.
                if (iCounter >= LaserBlastTime)
                {
                    iLaserTicksFiredThisRound = 0;
                    xPlayerLockedOnto = null;
                    enCurrentAction = Action.SpecialAttack_End;
                    iCounter = 0;
                    lv2OffCenterLasers.Clear();
                }
            }
            else if (enCurrentAction == Action.SpecialAttack_End)
            {
                // After 30 ticks the Solem goes idle with iCounter -100, which is 140 ticks to the
                // next decision. The boss uses the adjusted -200 instead.
                if (iCounter >= 30)
                {
                    iCounter = -100;
                    if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem)
                    {
                        iCounter = GetAdjustedDownTime(-200);
                    }
                    enCurrentAction = Action.Chillin;
                }
            }
            else if (enCurrentAction == Action.HalfmoonUltrablast_PrepareUltraBlast)
            {
                // PrepareUltraBlast: arm time is fixed at 20. Particles come every 3 ticks up to
                // tick 6, every tick from 7 to 13, and every 2 ticks from 14. They double from
                // tick 20 and stop at 40. From tick 60, animation 60 is requested.
                iLaserArmTickTime = 20;
                Microsoft.Xna.Framework.Vector2 v2Location = new Microsoft.Xna.Framework.Vector2(11, -22);
                if (xOwner.byAnimationDirection == 3) v2Location.X *= -1;
                int iReduceWaitTime = 3;
                if (iCounter >= iLaserArmTickTime * 0.66f) iReduceWaitTime = 2;
                else if (iCounter >= iLaserArmTickTime * 0.33f) iReduceWaitTime = 1;
                if (iCounter % iReduceWaitTime == 0 && iCounter < iLaserArmTickTime * 2)
                {
                    int iDouble = 1;
                    if (iCounter >= iLaserArmTickTime)
                        iDouble = 2;
                    for (int a = 0; a < iDouble; a++)
                    {
                        Animation anim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Laser/ParticleA"),
                        new Microsoft.Xna.Framework.Vector2(2, 2), 4, 7, 5, 5, 0, 0);
                        int iType = CAS.RandomInVisual.Next(3);
                        if (iType == 1)
                        {
                            anim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Laser/ParticleB"),
                                                                   new Microsoft.Xna.Framework.Vector2(2, 2), 4, 7, 5, 5, 0, 0);
                        }
                        else if (iType == 2)
                        {
                            anim = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Laser/ParticleC"),
                                                                   new Microsoft.Xna.Framework.Vector2(3, 3), 4, 7, 7, 7, 0, 0);
                        }
                        Microsoft.Xna.Framework.Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                        float iSpeed = 1.5f;
                        _Effect_MovingAnimated poof = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(xOwner.xTransform.v2Pos, anim, (-v2Dir) * iSpeed, 28, 0,
                            new Microsoft.Xna.Framework.Vector2(1, 1), RenderMaster.SubRenderLayer.Unregistered));
                        poof.bMoveOffsetNotPosition = true;
                        poof.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 2f;
                        // Particles start 42 units out (7 * 4 * 1.5) and move inward at 1.5.
                        poof.xRenderComponent.v2OffsetRenderPos = v2Location + v2Dir * 7 * 4 * iSpeed;
                    }
                }

                if (iCounter >= iLaserArmTickTime * 2 + 20)
                {
                    xOwner.xRenderComponent.SwitchAnimation(60);
                }

                // Rocks queued by the server fall as large rocks from tick 10 (half the arm time).
                if (xSolgemOnly.lv2NextRockPos.Count > 0)
                {
                    if (iCounter >= iLaserArmTickTime / 2 && xSolgemOnly.lv2NextRockPos.Count > 0)
                    {
                        for (int r = 0; r < xSolgemOnly.lv2NextRockPos.Count; r++)
                        {
                            DropRock(DynamicEnvironmentCodex.ObjectTypes.Puzzlish_Desert_LaserBlockingRock_Large, xSolgemOnly.lv2NextRockPos[r], xSolgemOnly.liNextRockDynID[r]);
                        }
                        xSolgemOnly.lv2NextRockPos.Clear();
                        xSolgemOnly.liNextRockDynID.Clear();
                    }
                }

            }
            else if (enCurrentAction == Action.HalfmoonUltrablast_DoUltraBlast)
            {
                // The sweep waits while iCounter is below 1, which covers the -30 pause between
                // sweeps.
                if (iCounter < 1)
                    return;
                // At the first tick of each sweep the server picks the next rock. It must lie near
                // this ultra laser's rocks, measured against the right edge on odd sweeps. It is
                // queued here and on clients through instructions 4 and 2, with a new dynamic
                // environment ID.
                if (iCounter == 1 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    int iRockCount = 1;
                    SendClientInstruction(4);
                    List<Microsoft.Xna.Framework.Vector2> v2MustBeCloseTo = xSolgemOnly.lv2CurrentBlockRocks.ToList<Microsoft.Xna.Framework.Vector2>();
                    xSolgemOnly.lv2CurrentBlockRocks.Clear();
                    xSolgemOnly.lv2NextRockPos.Clear();
                    xSolgemOnly.liNextRockDynID.Clear();
                    for (int i = 0; i < iRockCount; i++)
                    {
                        Microsoft.Xna.Framework.Vector2 v2 = GetRandomSpotForRock(v2MustBeCloseTo, xSolgemOnly.iLaserTripsDone % 2 == 1);
                        xSolgemOnly.lv2CurrentBlockRocks.Add(v2);
                        xSolgemOnly.lv2NextRockPos.Add(v2);
                        xSolgemOnly.liNextRockDynID.Add(DynamicEnvironment.iIDPool++);
                        SendClientInstruction(2, v2.X, v2.Y, xSolgemOnly.liNextRockDynID[xSolgemOnly.liNextRockDynID.Count - 1]);
                    }
                }
                // The angle grows from 0 to Pi over UltraLaserBlastTime ticks. iCounter 30 gives
                // 29/58 of Pi, halfway at Pi/2. Odd sweeps run from Pi back to 0. The beam end is
                // the last free point along a 400-unit ray starting 20 units above the Solem.
                int iTicksToFinish = UltraLaserBlastTime;
                int iStackCounter = Math.Min(UltraLaserBlastTime, iCounter - 1);
                float fRadian = (MathHelper.Pi * (iStackCounter / (float)(iTicksToFinish)));
                if (xSolgemOnly.iLaserTripsDone % 2 == 1)
                    fRadian = MathHelper.Pi - fRadian;

                Microsoft.Xna.Framework.Vector2 v2Gun = xOwner.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(0, -20);
                v2NextLaserTarget = Program.game._CollisionMaster_RayCastVsStatic_ReturnPositionOfLastNonCollision(v2Gun, v2Gun + (Utility.RadiansToVector2(fRadian) * 400f), 3f, 4, SoG.Utility.CreateIntMask(15));

                // The hitbox spans from the eye to the beam end: centred on the midpoint, one unit
                // longer than the distance, 10 high, and rotated to the sweep angle. Clearing the
                // hit list every 4 ticks lets the beam hit the same entity again.
                if (xLaserAP != null)
                {
                    Microsoft.Xna.Framework.Vector2 v2Offset = GetCurrentEyeOffset();
                    Microsoft.Xna.Framework.Vector2 v2Laser = xOwner.xTransform.v2Pos + v2Offset;
                    float fDistance = Microsoft.Xna.Framework.Vector2.Distance(v2Laser, v2NextLaserTarget);
                    Microsoft.Xna.Framework.Vector2 v2MidPoint = (v2Laser + v2NextLaserTarget) / 2;
                    xLaserAP.lxCurrentColliders[0].xMountTransform.v2Pos = v2MidPoint;

                    (xLaserAP.lxCurrentColliders[0] as BoxCollider).iWidth = (int)fDistance + 1;
                    (xLaserAP.lxCurrentColliders[0] as BoxCollider).iHeight = 10;
                    (xLaserAP.lxCurrentColliders[0] as BoxCollider).fRotation = (fRadian);
                    if (iCounter % 4 == 0)
                        xLaserAP.lxHitEntities.Clear();
                }

                // Picks the pose for the angle: 11 poses, each Pi/11 wide. The first f whose upper
                // edge is above the angle gives animation 61 + f. Passes that do not match switch
                // to 71 first, so an angle of Pi ends on 71. Example: Pi/2 is 5.5 widths, so f = 5
                // and the animation is 66.
                int iStraightRotations = 11;
                float fRotationApart = MathHelper.Pi / iStraightRotations;
                if (iCounter < iTicksToFinish)
                {
                    for (int f = 0; f < iStraightRotations; f++)
                    {
                        if (fRadian < fRotationApart * (f + 1))
                        {
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(61 + f));
                            break;
                        }
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(61 + iStraightRotations - 1));
                    }

                }

                // From tick 22, while more sweeps remain, queued rocks fall. They are medium on
                // the first sweep and small after, or medium on any sweep when more than 2 players
                // are alive.
                if (iCounter >= 22)
                {
                    if (xSolgemOnly.iLaserTripsDone < xSolgemOnly.iLaserTripsToDo - 1 && xSolgemOnly.lv2NextRockPos.Count > 0)
                    {
                        for (int r = 0; r < xSolgemOnly.lv2NextRockPos.Count; r++)
                        {
                            DynamicEnvironmentCodex.ObjectTypes en = xSolgemOnly.iLaserTripsDone == 0 ? DynamicEnvironmentCodex.ObjectTypes.Puzzlish_Desert_LaserBlockingRock_Medium : DynamicEnvironmentCodex.ObjectTypes.Puzzlish_Desert_LaserBlockingRock_Small;
                            if (CAS.NumberOfLivingPlayers > 2) en = DynamicEnvironmentCodex.ObjectTypes.Puzzlish_Desert_LaserBlockingRock_Medium;
                            DropRock(en, xSolgemOnly.lv2NextRockPos[r], xSolgemOnly.liNextRockDynID[r]);
                        }
                        xSolgemOnly.lv2NextRockPos.Clear();
                        xSolgemOnly.liNextRockDynID.Clear();
                    }
                }

                // One tick after the sweep. On the last sweep the loop sound stops and animation
                // 75 plays. Otherwise there is a 31-tick pause, and the next sweep runs in the
                // other direction.
                if (iCounter == iTicksToFinish + 1)
                {
                    if (xSolgemOnly.iLaserTripsDone == xSolgemOnly.iLaserTripsToDo - 1)
                    {
                        if (cueLaserLoop != null && cueLaserLoop.IsPlaying) cueLaserLoop.Stop();
                        xOwner.xRenderComponent.SwitchAnimation(75, Animation.CancelOptions.IgnoreIfPlaying);
                        iTimeSinceUltraLaser = 0;

                    }
                    else
                    {
                        iCounter = -30;
                        xSolgemOnly.iLaserTripsDone++;
                    }
                }
                // Eleven ticks later the last sweep ends: sync returns, the hitbox is released,
                // and the boss idles for its adjusted 140 ticks plus the 40 that Chillin waits.
                if (iCounter == iTicksToFinish + 12)
                {
                    xOwner.bSyncAnimationWithServer = true;
                    xOwner.bSyncNetworkPosition = true;
                    enCurrentAction = Action.Chillin;
                    iCounter = GetAdjustedDownTime(-140);
                    if (xLaserAP != null)
                    {
                        xLaserAP.UnregisterCurrent();
                        xLaserAP = null;
                    }
                }
                // Burst effect at the beam end every 2 ticks, including during the pause.
                if (iCounter % 2 == 0)
                {
                    SoG.Program.game._EffectMaster_AddEffect(new SortedAnimated(v2NextLaserTarget, SortedAnimated.SortedAnimatedEffects.ExplosionMossSpore_Red_NoSound, RenderMaster.SubRenderLayer.Sorted, Level.WorldRegion.NotLoaded));
                }
            }
            else if (enCurrentAction == Action.HalfmoonUltrablast_SlamSlamFiesta)
            {
                // SlamSlamFiesta: camera shake from tick 16, the second attack animation 111 at
                // tick 20, queued large rocks falling from tick 40, and PrepareUltraBlast at tick
                // 60.
                if(iCounter >= 16)
                {
                    CAS.Camera.SetShake(40);
                }
                if (iCounter == 20)
                {
                    Program.game._Enemy_EnterAttackAnimation(xOwner, 111);
                    xOwner.xRenderComponent.fAnimationTimeWarp = 2f;
                }
                if (iCounter >= 40 && xSolgemOnly.lv2NextRockPos.Count > 0)
                {
                    if (iCounter >= iLaserArmTickTime / 2 && xSolgemOnly.lv2NextRockPos.Count > 0)
                    {
                        for (int r = 0; r < xSolgemOnly.lv2NextRockPos.Count; r++)
                        {
                            DropRock(DynamicEnvironmentCodex.ObjectTypes.Puzzlish_Desert_LaserBlockingRock_Large, xSolgemOnly.lv2NextRockPos[r], xSolgemOnly.liNextRockDynID[r]);
                        }
                        xSolgemOnly.lv2NextRockPos.Clear();
                        xSolgemOnly.liNextRockDynID.Clear();
                    }
                }
                if (iCounter == 60)
                {
                    enCurrentAction = SolemAI.Action.HalfmoonUltrablast_PrepareUltraBlast;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(34);
                }
            }

            else if (enCurrentAction == Action.HalfmoonUltrablast_GetToPosition)
            {
                // Digs toward the fixed point (320, 865), moving only while a dig animation plays,
                // which is after callback 2. The boss arrives when it is within one step of the
                // point.
                Microsoft.Xna.Framework.Vector2 v2 = new Microsoft.Xna.Framework.Vector2(320, 865);
                v2RandMoveDir = Utility.Normalize(v2 - xOwner.xTransform.v2Pos);
                int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 20, 21))
                {
                    xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                }
                if (Microsoft.Xna.Framework.Vector2.Distance(v2, xOwner.xTransform.v2Pos) < xOwner.xBaseStats.fMovementSpeed)
                {
                    xOwner.xRenderComponent.SwitchAnimation(6);
                    enCurrentAction = Action.HalfmoonUltrablast_SlamSlamFiesta;
                    iCounter = 0;
                }
            }

            else if (enCurrentAction == Action.PatternShockwaves_GetToPosition)
            {
                    // Same travel toward the side target. On arrival it plays slam animation 80 or
                    // 81 by side and enters Slams, which callback 7 then drives.
                    Microsoft.Xna.Framework.Vector2 v2 = xSolgemOnly.v2ShockwaveSideTarget;
                    v2RandMoveDir = Utility.Normalize(v2 - xOwner.xTransform.v2Pos);
                    int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                    if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 20, 21))
                    {
                        xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                    }
                    if (Microsoft.Xna.Framework.Vector2.Distance(v2, xOwner.xTransform.v2Pos) < xOwner.xBaseStats.fMovementSpeed)
                    {
                        // Get in position
                        if (v2.X < 300)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(80);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(81);
                        }
                        enCurrentAction = SolemAI.Action.PatternShockwaves_Slams;
                        iCounter = 0;
                    }
            }
            else if (enCurrentAction == SolemAI.Action.PatternShockwaves_Slams)
            {
                // Ghost trail every 4 ticks while frame 4 of the slam animation is shown.
                if(iCounter % 4 == 0 && xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame == 4)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, 0.03f, 0.7f, 0.01f));
                }
            }
            #endregion
            // Everything below runs only off clients; clients follow through the instructions and
            // messages sent from here.
            if (CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            #region Server Only Update
            #region LETS GO CHOOSE A STATE
            if (enCurrentAction == Action.Chillin)
            {


                // Decides every 40 ticks. The decision resets iCounter to 0, so the next one is 40
                // ticks later unless the new state sets the counter itself.
                if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client && iCounter >= 40)
                {
                    iCounter = 0;
                    // Drops a target more than twice the aggro radius away, then looks for the
                    // closest one in range whose collision layers overlap the Solem's. A taunt
                    // source within twice the radius wins over that choice.
                    if (xPlayerLockedOnto != null && Microsoft.Xna.Framework.Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos) > fAggroDistance * 2)
                    {
                        xPlayerLockedOnto = null;
                    }
                    float fDistance;
                    WorldActor xNewTarget = FindTarget(TargetSearchParameters.Closest, fAggroDistance, out fDistance);
                    if (xNewTarget != null)
                    {
                        if ((xNewTarget.xCollisionComponent.ibitCurrentColliderLayer & xOwner.xCollisionComponent.ibitCurrentColliderLayer) == 0)
                        {
                            xNewTarget = null;
                        }
                    }
                    if (xTauntSource != null && xNewTarget != xTauntSource && Microsoft.Xna.Framework.Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance * 2)
                    {
                        xNewTarget = xTauntSource;
                    }

                    if (xNewTarget != null)
                    {
                        xPlayerLockedOnto = xNewTarget;
                    }
                    if (xPlayerLockedOnto != null)
                    {
                        // Counts the other enemies on the same target, and checks whether another
                        // plain Solem is busy with something other than idling or its laser range
                        // 10 to 20.
                        List<Enemy> xEnemiesAggroingTarget = Program.game._Enemies_GetEnemiesByTarget(xPlayerLockedOnto);
                        xEnemiesAggroingTarget.Remove(xOwner);
                        bool bAnotherSolemAttackingActively = false;
                        foreach (Enemy xEn in xEnemiesAggroingTarget)
                        {
                            if (xEn.enType == EnemyCodex.EnemyTypes.Desert_Solem)
                            {
                                SolemAI sa = (xEn.xBehaviour as SolemAI);
                                if (sa.enCurrentAction != Action.Chillin && !Utility.IsWithinRange((int)sa.enCurrentAction, (int)Action.SpecialAttack_RePosition, (int)Action.SpecialAttack_End))
                                {
                                    bAnotherSolemAttackingActively = true;
                                }
                            }
                        }

                        // For plain Solems, && binds tighter than ||. A laser is chosen when 3 or
                        // more others target the same actor, or another Solem is attacking, or the
                        // target is beyond 75 and Next(n) gives 0, with n = max(1, 3 - others +
                        // laser streak - melee streak / 2). Example: no others, no lasers and 2
                        // melee give n = 2, a 1 in 2 chance. The laser also needs fewer than 2
                        // lasers in a row and no taunt source.
                        Action enNextAction = Action.Chillin;

                        // The boss takes the next entry of its plan. A queued NormalAttack matches
                        // none of the Queue_ branches below, so it falls through to the dig or
                        // walk choice by distance.
                        if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem)
                        {
                            enNextAction = xSolgemOnly.lenActionQueue[0];
                            xSolgemOnly.lenActionQueue.RemoveAt(0);
                            if (enNextAction == Action.Queue_Attack)
                            {
                                xSolgemOnly.iSlamDivesDoneInARow = 0;
                                SendClientInstruction(9);
                            }
                        }
                        else if (xEnemiesAggroingTarget.Count >= 3 || bAnotherSolemAttackingActively || (fDistance > 75 || xOwner.enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem) && CAS.RandomInLogic.Next(Math.Max(1, 3 - xEnemiesAggroingTarget.Count + this.iLaserAttacksInRow - this.iMeleeAttacksInRow / 2)) == 0)
                        {
                            if (iLaserAttacksInRow < 2 && xTauntSource == null)
                                enNextAction = Action.Queue_NormalLaser;
                        }
                        // Side smash: 3 slams, raised to 4, 5 and 6 at 80%, 50% and 25% HP. At
                        // difficulty 3 or more each HP limit is 0.2 higher.
                        if (enNextAction == Action.Queue_SideSmash)
                        {

                            enCurrentAction = Action.PatternShockwaves_GetToPosition;
                            iCounter = 0;
                            xSolgemOnly.iShockwavesToMake = 3;
                            if (xOwner.xBaseStats.HPAsPercentage <= 0.8f + (CAS.DifficultySetting >= 3 ? 0.2f : 0f)) xSolgemOnly.iShockwavesToMake = 4;
                            if (xOwner.xBaseStats.HPAsPercentage <= 0.5f + (CAS.DifficultySetting >= 3 ? 0.2f : 0f)) xSolgemOnly.iShockwavesToMake = 5;
                            if (xOwner.xBaseStats.HPAsPercentage <= 0.25f + (CAS.DifficultySetting >= 3 ? 0.2f : 0f)) xSolgemOnly.iShockwavesToMake = 6;

                            xSolgemOnly.iShockwavesMadeThisAttack = 0;
                            xSolgemOnly.iShockwavePatternType = 0;
                            // A seed is drawn and sent so that the clients' randShockwaves repeat
                            // the server's gap choices. 300 spell IDs are reserved from the pool
                            // for the waves.
                            int iSeeder = CAS.RandomInLogic.Next(10000);
                            xSolgemOnly.randShockwaves = new Random(iSeeder);
                            xSolgemOnly.iShockwaveSpellIDStart = ISpellInstance.iIDPool;
                            ISpellInstance.iIDPool += 300;
                            // Sides alternate: even-numbered smashes go to (135, 869) and odd ones
                            // to (500, 869).
                            if (xSolgemOnly.iNumberOfSideShockwaveSmashesInitiated % 2 == 0)
                            {
                                xSolgemOnly.v2ShockwaveSideTarget = new Microsoft.Xna.Framework.Vector2(135, 869);
                                xOwner.xRenderComponent.SwitchAnimation(11);
                            }
                            else
                            {
                                xSolgemOnly.v2ShockwaveSideTarget = new Microsoft.Xna.Framework.Vector2(500, 869);
                                xOwner.xRenderComponent.SwitchAnimation(10);
                            }
                            // The parameter order here must match instruction 5 in
                            // InstructionsFromServer.
                            SendClientInstruction(5, xSolgemOnly.iShockwavePatternType, xSolgemOnly.v2ShockwaveSideTarget.X, iSeeder, xSolgemOnly.iShockwaveSpellIDStart, xSolgemOnly.iShockwavesToMake);
                            xSolgemOnly.iNumberOfSideShockwaveSmashesInitiated++;
                        }
                        else if (enNextAction == Action.Queue_UltraLaser)
                        {
                            // Ultra laser: the boss goes to the centre point, facing by which side
                            // of recHomeRectangle's centre it is on. Sweeps: 1 the first time, 3
                            // afterwards or at 80% HP or below, and 5 at 25% or below. Each HP
                            // limit is 0.2 higher at difficulty 3 or more.
                            enCurrentAction = Action.HalfmoonUltrablast_GetToPosition;
                            iCounter = 0;

                            if (xOwner.xTransform.v2Pos.X > recHomeRectangle.Center.X)
                            {
                                xOwner.xRenderComponent.SwitchAnimation(11);
                            }
                            else
                            {
                                xOwner.xRenderComponent.SwitchAnimation(10);
                            }
                            xSolgemOnly.iLaserTripsToDo = 1;
                            if (xSolgemOnly.bHasDoneLaser)
                            {
                                xSolgemOnly.iLaserTripsToDo = 3;
                            }
                            if (xOwner.xBaseStats.HPAsPercentage <= 0.8f + (CAS.DifficultySetting >= 3 ? 0.2f : 0f)) xSolgemOnly.iLaserTripsToDo = 3;
                            if (xOwner.xBaseStats.HPAsPercentage <= 0.25f + (CAS.DifficultySetting >= 3 ? 0.2f : 0f)) xSolgemOnly.iLaserTripsToDo = 5;
                            xSolgemOnly.bHasDoneLaser = true;


                            xSolgemOnly.iLaserTripsDone = 0;

                            xSolgemOnly.lv2CurrentBlockRocks.Clear();

                            // Instruction 10 starts the attack on clients and instruction 4 clears
                            // their rock queue. The first rock has no earlier rocks to stay near;
                            // it is picked against the right edge and sent with instruction 2.
                            int iRockCount = 1;
                            SendClientInstruction(10, xSolgemOnly.iLaserTripsToDo);

                            SendClientInstruction(4);

                            xSolgemOnly.lv2NextRockPos.Clear();
                            xSolgemOnly.liNextRockDynID.Clear();
                            xSolgemOnly.lv2CurrentBlockRocks.Clear();
                            for (int i = 0; i < iRockCount; i++)
                            {
                                Microsoft.Xna.Framework.Vector2 v2 = GetRandomSpotForRock(new List<Microsoft.Xna.Framework.Vector2>(), true);
                                xSolgemOnly.lv2CurrentBlockRocks.Add(v2);
                                xSolgemOnly.lv2NextRockPos.Add(v2);
                                xSolgemOnly.liNextRockDynID.Add(DynamicEnvironment.iIDPool++);
                                SendClientInstruction(2, v2.X, v2.Y, xSolgemOnly.liNextRockDynID[xSolgemOnly.liNextRockDynID.Count - 1]);
                            }

                        }
                        else if (enNextAction == Action.Queue_NormalLaser)
                        {
                            // Normal laser: clears the aim history, updates the streaks, aims at
                            // the target's believed position and faces it with animation 34 or 35.
                            // Instruction 6 then tells the clients.
                            lv2TargetPreviousLocations.Clear();

                            enCurrentAction = Action.SpecialAttack_Readying;
                            iLaserAttacksInRow++;
                            iMeleeAttacksInRow = 0;
                            v2NextLaserTarget = xPlayerLockedOnto.GetBelievedPosition(0.2f);


                            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X ? 34 : 35));
                            SendClientInstruction(6, v2NextLaserTarget.X, v2NextLaserTarget.Y);
                            int iLasers = 0;
                            // Only the boss fires off-center beams: 3, plus 2 at difficulty 3 or
                            // more, then doubled, so 6 or 10. For the boss they end up untracked.
                            if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem)
                            {
                                iLasers = 3;
                                if (CAS.DifficultySetting >= 3)
                                    iLasers += 2;

                                bTrackOffCenterLasers = true;
                                bTrackOffCenterLasers = false;
                                iLasers *= 2;
                            }
                            lv2OffCenterLasers.Clear();
                            float fAngleStart = (float)(CAS.RandomInLogic.NextDouble() * MathHelper.TwoPi);
                            // Tracked ends would sit evenly 60 units around the target. Untracked
                            // ends go into recHomeRectangle split into 4 by 2 cells: a random
                            // unused cell per beam, with all 8 cells reused once they run out. Ten
                            // beams fill 8 cells plus 2 more. The inner while uses up the whole
                            // count, which also ends the outer loop. Without a home rectangle, up
                            // to 100 tries place ends 15 to 40 units from the target at points
                            // free of static collision.
                            for (int i = 0; i < iLasers; i++)
                            {
                                if (bTrackOffCenterLasers)
                                    lv2OffCenterLasers.Add(v2NextLaserTarget + Utility.RadiansToVector2(fAngleStart + i * ((MathHelper.TwoPi) / iLasers)) * 60);
                                else if (recHomeRectangle != Microsoft.Xna.Framework.Rectangle.Empty)
                                {
                                    List<Microsoft.Xna.Framework.Rectangle> lrec = new List<Microsoft.Xna.Framework.Rectangle>();
                                    for (int w = 0; w < 4; w++)
                                    {
                                        for (int h = 0; h < 2; h++)
                                        {
                                            lrec.Add(new Microsoft.Xna.Framework.Rectangle(recHomeRectangle.X + (recHomeRectangle.Width / 4) * w, recHomeRectangle.Y + (recHomeRectangle.Height / 2) * h, (recHomeRectangle.Width / 4), recHomeRectangle.Height / 2));
                                        }
                                    }
                                    List<Microsoft.Xna.Framework.Rectangle> lrectAvailable = lrec.ToList<Microsoft.Xna.Framework.Rectangle>(); ;
                                    while (iLasers > 0)
                                    {
                                        if (lrectAvailable.Count == 0)
                                            lrectAvailable = lrec.ToList<Microsoft.Xna.Framework.Rectangle>();
                                        Microsoft.Xna.Framework.Rectangle recSelected = lrectAvailable[CAS.RandomInLogic.Next(lrectAvailable.Count)];
                                        lv2OffCenterLasers.Add(Utility.RandomizePositionInsideRectangle(recSelected, CAS.RandomInLogic));
                                        iLasers--;
                                        lrectAvailable.Remove(recSelected);
                                    }
                                }
                                else
                                {
                                    int io = 0;
                                    while (iLasers > 0 && io++ < 100)
                                    {
                                        Microsoft.Xna.Framework.Vector2 v2 = xPlayerLockedOnto.xTransform.v2Pos + SoG.Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (15f + ((float)CAS.RandomInLogic.NextDouble() * 25f));
                                        if (!Program.game._CollisionMaster_CheckVsStatic(v2, 2, xPlayerLockedOnto.xCollisionComponent.ibitCurrentColliderLayer))
                                        {
                                            lv2OffCenterLasers.Add(v2);
                                            iLasers -= 1;
                                        }
                                    }
                                }
                            }
                            // Clients get the off-center list (type 2) and then the locked target
                            // (type 0) as two separate messages.
                            if (lv2OffCenterLasers.Count > 0 && CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                            {
                                OutMessage ms = CreateMessage(false);
                                ms.Write((byte)2);
                                ms.Write((byte)lv2OffCenterLasers.Count);
                                for (int i = 0; i < lv2OffCenterLasers.Count; i++)
                                {
                                    ms.Write(lv2OffCenterLasers[i]);
                                }
                                SendMessage(ms);

                                ms = CreateMessage(false);
                                ms.Write((byte)0);
                                Program.game._EntityMaster_WriteActor(ms, xPlayerLockedOnto);
                                SendMessage(ms);
                            }
                        }
                        else if (fDistance >= 170)
                        {
                            // No laser: a target 170 or more away is dug toward, and the state
                            // waits in UnderGroundCharge_Start until callback 2 dives. A closer
                            // target is walked to.
                            enCurrentAction = Action.UnderGroundCharge_Start;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(xPlayerLockedOnto.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X ? 11 : 10));
                        }
                        else enCurrentAction = Action.Walkin;
                    }

                }
            }
            else if (enCurrentAction == Action.Walkin)
            {
                // With the target lost, the Solem idles, facing its current direction.
                if (xPlayerLockedOnto == null)
                {
                    enCurrentAction = Action.Chillin;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 0 : 1));
                    iCounter = 0;
                    return;
                }
                // Facing keeps a 4-unit dead zone, so it does not flip while the target is nearly
                // level in X. Every 30 ticks, or outside the walk animations, it is set directly
                // from which side the target is on.
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 2, 3) && iCounter % 30 != 0)
                {
                    if (xOwner.xRenderComponent.iActiveAnimation == 2)
                    {
                        // dont switch unless clearly coming from the right
                        if (xPlayerLockedOnto.xTransform.v2Pos.X + 4 < xOwner.xTransform.v2Pos.X)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(3);
                        }
                    }
                    else
                    {
                        // dont switch unless clearly coming from the left
                        if (xPlayerLockedOnto.xTransform.v2Pos.X - 4 > xOwner.xTransform.v2Pos.X)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(2);
                        }
                    }
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xPlayerLockedOnto.xTransform.v2Pos.X > xOwner.xTransform.v2Pos.X ? 2 : 3));
                }

                // Sand smoke every 5 ticks at a random foot point of the sprite, jittered up to 5
                // units and pushed 4 along the walking direction.
                if (iCounter % 5 == 0)
                {
                    Microsoft.Xna.Framework.Vector2 v2Size = new Microsoft.Xna.Framework.Vector2(35, 51);

                    List<Microsoft.Xna.Framework.Vector2> lv2Points = new List<Microsoft.Xna.Framework.Vector2>();
                    lv2Points.Add(new Microsoft.Xna.Framework.Vector2(19, 51));
                    lv2Points.Add(new Microsoft.Xna.Framework.Vector2(25, 53));
                    lv2Points.Add(new Microsoft.Xna.Framework.Vector2(31, 54));
                    lv2Points.Add(new Microsoft.Xna.Framework.Vector2(37, 55));
                    lv2Points.Add(new Microsoft.Xna.Framework.Vector2(44, 54));
                    lv2Points.Add(new Microsoft.Xna.Framework.Vector2(48, 54));
                    lv2Points.Add(new Microsoft.Xna.Framework.Vector2(52, 52));
                    lv2Points.Add(new Microsoft.Xna.Framework.Vector2(56, 50));

                    bool bNoOffset = false;

                    Microsoft.Xna.Framework.Vector2 v2Target = xOwner.xTransform.v2Pos - v2Size + lv2Points[CAS.RandomInVisual.Next(lv2Points.Count)] + SoG.Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5 * (float)CAS.RandomInVisual.NextDouble();
                    v2Target.Y += 3;
                    if (bNoOffset)
                    {
                        v2Target = xOwner.xTransform.v2Pos;
                    }
                    SortedAnimated.SortedAnimatedEffects enSorted = SortedAnimated.SortedAnimatedEffects.Particle_SandSmokeA;
                    int iSType = CAS.RandomInVisual.Next(3);
                    if (iSType == 1)
                    {
                        enSorted = SortedAnimated.SortedAnimatedEffects.Particle_SandSmokeB;
                    }
                    else if (iSType == 2)
                    {
                        enSorted = SortedAnimated.SortedAnimatedEffects.Particle_SandSmokeC;
                    }
                    v2Target += v2RandMoveDir * 4;
                    SortedAnimated poof = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Target, enSorted, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    poof.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 7f;
                    if (bNoOffset)
                    {
                        poof.xRenderComponent.xTransform = xOwner.xTransform;
                        poof.xRenderComponent.v2OffsetRenderPos = (-v2Size + lv2Points[CAS.RandomInVisual.Next(lv2Points.Count)] + SoG.Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5 * (float)CAS.RandomInVisual.NextDouble());
                    }
                }

                // Walks toward a point 18 units beside the target, on the Solem's side.
                Microsoft.Xna.Framework.Vector2 v2;
                if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X)
                {
                    v2 = xPlayerLockedOnto.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(-18, 0);
                }
                else
                {
                    v2 = xPlayerLockedOnto.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(18, 0);
                }
                v2RandMoveDir = Utility.Normalize(v2 - xOwner.xTransform.v2Pos);
                int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;



                // Strike range: the vertical gap counts at 0.75, the scaled length must be at most
                // 50, and the raw vertical gap must be under 20. Example: 40 across and 16 down
                // gives about 41.8, so the Solem attacks with animation 4 or 5.
                Microsoft.Xna.Framework.Vector2 v2DifferenceFromPlayer = xOwner.xTransform.v2Pos - xPlayerLockedOnto.xTransform.v2Pos;
                v2DifferenceFromPlayer *= new Microsoft.Xna.Framework.Vector2(1f, 0.75f);
                if (v2DifferenceFromPlayer.Length() <= 50 && Microsoft.Xna.Framework.MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.xTransform.v2Pos.Y) < 20)
                {
                    Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X ? 4 : 5));
                    enCurrentAction = Action.NormalAttack;
                    iCounter = 0;
                }
                else
                {
                    // Walking gives up after 240 ticks (60 for the boss and elites), or once the
                    // target is 170 or more away. If Raycast to the target returns false, the
                    // Solem digs and sends the animation as instruction 7. Otherwise it drops the
                    // target and idles.
                    int iCounterMax = 240;
                    if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem || bIsElite) iCounterMax = 60;

                    if (iCounter >= iCounterMax || Microsoft.Xna.Framework.Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos) >= 170)
                    {
                        iCounter = 0;
                        if (!Raycast(xPlayerLockedOnto.xTransform.v2Pos))
                        {
                            enCurrentAction = Action.UnderGroundCharge_Start;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X ? 10 : 11));
                            SendClientInstruction(7, xOwner.xRenderComponent.iActiveAnimation);
                        }
                        else
                        {
                            enCurrentAction = Action.Chillin;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 0 : 1));
                            xPlayerLockedOnto = null;
                        }
                    }
                }
            }
            else if (enCurrentAction == Action.NormalAttack)
            {
                // The attack ends when animation 0 or 1 plays. The Solem idles with iCounter -60,
                // which is 100 ticks to the next decision.
                if (xOwner.xRenderComponent.iActiveAnimation <= 1)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -60;
                    iMeleeAttacksInRow++;
                    iLaserAttacksInRow = 0;
                }
            }
            else if (enCurrentAction == Action.UnderGroundCharge_During)
            {
                // If the target is lost while underground, the Solem surfaces at once with
                // animation 6 or 7.
                if (xPlayerLockedOnto == null)
                {
                    enCurrentAction = Action.NormalAttack;
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 6 : 7));
                    iCounter = 0;
                    return;
                }
                // ADjust target
                Microsoft.Xna.Framework.Vector2 v2;


                if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X)
                {
                    v2 = xPlayerLockedOnto.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(-18, 0);
                }
                else
                {
                    v2 = xPlayerLockedOnto.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(18, 0);
                }

                // A side forced by callback 6 overrides the approach point: +18 in X for Left and
                // -18 for Right.
                if (xSolgemOnly.iForceNextAttackDirection == (int)AnimInsEvent.Direction.Left)
                {
                    v2 = xPlayerLockedOnto.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(18, 0);
                }
                else if (xSolgemOnly.iForceNextAttackDirection == (int)AnimInsEvent.Direction.Right)
                {
                    v2 = xPlayerLockedOnto.xTransform.v2Pos + new Microsoft.Xna.Framework.Vector2(-18, 0);
                }
                v2RandMoveDir = Utility.Normalize(v2 - xOwner.xTransform.v2Pos);
                int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;

                Microsoft.Xna.Framework.Vector2 v2DifferenceFromPlayer = xOwner.xTransform.v2Pos - xPlayerLockedOnto.xTransform.v2Pos;
                v2DifferenceFromPlayer *= new Microsoft.Xna.Framework.Vector2(1f, 0.75f);
                // For its first 60 ticks underground, the boss holds its strike while its X is
                // still on the side it was forced away from.
                bool bRejectBecauseSwitching = false;
                if (xOwner.enType == EnemyCodex.EnemyTypes.Desert_SolemBossSolgem && iCounter < 60)
                {
                    if (xSolgemOnly.iForceNextAttackDirection == (int)AnimInsEvent.Direction.Left && xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X)
                        bRejectBecauseSwitching = true;
                    else if (xSolgemOnly.iForceNextAttackDirection == (int)AnimInsEvent.Direction.Right && xOwner.xTransform.v2Pos.X > xPlayerLockedOnto.xTransform.v2Pos.X)
                        bRejectBecauseSwitching = true;
                }
                // Strike when within the same range as Walkin, but 35 instead of 50. The surfacing
                // animation and position go to clients as instruction 8, and the dive chain count
                // as instruction 11.
                if (!bRejectBecauseSwitching && v2DifferenceFromPlayer.Length() <= 35 && Microsoft.Xna.Framework.MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.xTransform.v2Pos.Y) < 20)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X ? 6 : 7));
                    enCurrentAction = Action.NormalAttack;
                    iCounter = 0;


                    SendClientInstruction(8, xOwner.xRenderComponent.iActiveAnimation, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
                    SendClientInstruction(11, xSolgemOnly.iSlamDivesDoneInARow);
                }
                else if (iCounter >= 180)
                {
                    // After 180 ticks underground without a strike, the Solem surfaces where it
                    // is, drops the target and sends instruction 8.
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X ? 6 : 7));
                    enCurrentAction = Action.NormalAttack;
                    xPlayerLockedOnto = null;
                    iCounter = 0;

                    SendClientInstruction(8, xOwner.xRenderComponent.iActiveAnimation, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
                }
            }
            #endregion

            // Clears the Wait sub-action once any cooldown held in iCounter has run out.
            if (sSubAction == "Wait" && iCounter >= 0)
            {
                sSubAction = "";
            }
            #endregion
        }
    }
}
