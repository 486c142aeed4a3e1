/*
 * Runs a boss fight as a frame-counted state machine: each OnUpdate adds one to iCounter and acts
 * on enCurrentAction, refined by the sSubAction string. Outside the client role, the Chillin state
 * waits out a cooldown, builds a queue of actions when it is empty, and hands the front entry to
 * PerformAction. PerformAction starts the action locally and sends a numbered instruction, which
 * clients replay in InstructionsFromServer. Animation events reach OnAnimationCallback, which
 * releases spells, heals and sword throws on the right frames. Seeds and blocks of reserved
 * network IDs are sent with some instructions, so every peer builds the same lightning bolts,
 * thorns and bullet rings. A seal progress value on the HP render component rises each frame, and
 * once it reaches 1 the next Chillin decision starts PrepareDeath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// OnUpdate casts xOwner to Boss and its HP render component to ZhamlaTaiMingHPRenderComponent
    /// without checks, so this behaviour only works on an owner of that kind.
    /// </summary>
    public class ZhamlaTaiMingAI : EnemyBehaviour
    {
        /// <summary>
        /// State values read by OnUpdate. The Magic_Cast_* values are only requests to
        /// PerformAction, which turns them into Magic_Prepare (or Teleport for ice) plus a
        /// sSubAction. PerformAction checks Meteor through Lightning as one range, and SendAction
        /// sends the value as an int, so the order of members matters.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            PrepareForSwordStrike_StartJump,
            PrepareForSwordStrike_Jump,
            PrepareForSwordStrike_Waiting,
            SwordStrike_Dash,
            SwordStrike_Dash_Immediate,
            SwordThrow_Prepare,
            SwordThrow_Throw,
            SwordThrow_Middlestage,
            SwordThrow_RecoverSword,
            Heal,
            Magic_Prepare,
            Magic_Cast,
            Magic_Cast_Meteor,
            Magic_Cast_Earth,
            Magic_Cast_Ice,
            Magic_Cast_Lightning,

            Teleport,
            BulletHell,
            ShortWait,
            Defeated
        }

        /// <summary>
        /// Frame counter of the current state, incremented once per OnUpdate before the state logic
        /// runs. A negative value works as a delay: Chillin acts only when the counter has climbed
        /// back to its cooldown, so -90 with a cooldown of 30 gives 120 idle frames.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Raised to 1000 in the RogueLike game mode and to at least 500 once the boss is hit.
        /// </summary>
        public float fAggroDistance = 200;

        /// <summary>
        /// When true, OnUpdate returns right after the seal progress and counter step, so no timers
        /// and no state logic run.
        /// </summary>
        private bool bGonnaDie = false;
        private int iCurrentSpeed;

        /// <summary>
        /// Hitbox of the current dash. It is registered on dash frame 4 and unregistered on frame
        /// 10, or when a new dash replaces it.
        /// </summary>
        public AttackPhase xSwordAttackPhase;
        /// <summary>
        /// Set to 180 by a heal. While it is positive, the seal progress rises at twice the normal
        /// rate. It only counts down while the progress is below 1.
        /// </summary>
        public int iFasterSealingFrames;
        /// <summary>
        /// Next network ID for orbit bullets. It starts at a block of 2000 taken from
        /// ISpellInstance.iIDPool, and each ring advances it by the number of bullets fired.
        /// </summary>
        public ushort iBulletHellSpellID;
        /// <summary>
        /// Living player chosen for a dash. PerformAction also uses it as the target for a sword
        /// throw.
        /// </summary>
        public PlayerEntity xTargetForJump;
        /// <summary>
        /// A value of 1 makes the jump land on the left edge of recHomeRectangle and selects
        /// animations 1 to 5. Any other value (3 from PerformAction) selects the right edge and
        /// animations 11 to 15.
        /// </summary>
        public byte byDirectionTowardsJumpTarget;
        /// <summary>
        /// Start point of the jump, interpolated toward v2FinalJumpTarget.
        /// </summary>
        public Vector2 v2JumpStartLocation;
        /// <summary>
        /// Landing point of the jump: the left or right edge of the home rectangle, at the target's
        /// Y. The following dash starts from this point.
        /// </summary>
        public Vector2 v2FinalJumpTarget;
        /// <summary>
        /// Seed for the next lightning round. Server and clients seed identical Random instances
        /// with it, so the bolt layouts match.
        /// </summary>
        public int iLightningCreationSeed;
        /// <summary>
        /// ID of the next bolt. Each bolt created uses one ID from the block that PerformAction
        /// reserved.
        /// </summary>
        public ushort iLightningStartID;
        /// <summary>
        /// Number of bolts attempted in each lightning round.
        /// </summary>
        public int iLightningToCreate;
        /// <summary>
        /// Network ID reserved on the server for the thrown sword, and sent to clients so both
        /// sides create it under the same ID.
        /// </summary>
        public ushort iSwordThrowSpellID;
        /// <summary>
        /// Sword spell created by animation event 3. SwordThrow_RecoverSword calls it back and
        /// waits until it is destroyed.
        /// </summary>
        public _EnemySpells_ZhamlaSwordThrow xThrownSword;
        /// <summary>
        /// Marker effect that shares the target's transform, so it follows that player. Its
        /// position at the end of the preparation becomes the throw point.
        /// </summary>
        public SortedAnimated xMarkForSwordThrow;
        public Vector2 v2SwordThrowPos;

        /// <summary>
        /// Plan consumed from the front, one entry per Chillin decision. It is rebuilt when empty,
        /// and Heal may be inserted at index 0.
        /// </summary>
        public List<Action> lenActionQueue = new List<Action>();
        /// <summary>
        /// Heal is only queued when this is 0 or below. Each Chillin decision lowers a positive
        /// value by one.
        /// </summary>
        public int iHealCooldown = 0;

        /// <summary>
        /// Seeded with the same value on the server and on clients (666, or 667 above the lowest
        /// difficulty), so the hole positions of the rings match.
        /// </summary>
        public System.Random randBulletHell;
        /// <summary>
        /// Destination of the next teleport. The Teleport state moves the boss there on its frame
        /// 41.
        /// </summary>
        public Vector2 v2TargetTeleportLocation;

        /// <summary>
        /// On clients, false from the start of a jump (instruction 0) until the server's real
        /// landing point arrives (instruction 1). The waiting state holds the dash until it is true
        /// again.
        /// </summary>
        public bool bGottenTrueFinalJumpTargetAsClient = true;

        /// <summary>
        /// ID of the next thorn. It is taken from a block reserved on DynamicEnvironment.iIDPool
        /// and incremented once per thorn spawned.
        /// </summary>
        public ushort iThornSpawnStartID;
        /// <summary>
        /// Frame clock for pending thorns. Zero means nothing is pending, and 1 starts the clock. A
        /// thorn spawns on the frame this equals its delay.
        /// </summary>
        public int iThornsGonnaSpawnCounter = 0;
        /// <summary>
        /// Positions of pending thorns. The list runs parallel to liThornSpawnDelays: the same
        /// index means the same thorn, so both lists are always added to and removed from together.
        /// </summary>
        public List<Vector2> lv2ThornsGonnaSpawn = new List<Vector2>();
        public List<int> liThornSpawnDelays = new List<int>();
        /// <summary>
        /// Zero when idle. Set to 1 when a heal lands; OnUpdate then spawns a sparkle whenever the
        /// value modulo 6 is 2, until it passes 45.
        /// </summary>
        public int iHealEffectCounter;
        /// <summary>
        /// Lightning rounds still to run. Each CreateLightningFiesta call that finishes lowers it
        /// by one.
        /// </summary>
        public int iLightningFiestasLeft;
        /// <summary>
        /// Frames until the next lightning round. When it counts down to exactly 0, OnUpdate calls
        /// CreateLightningFiesta.
        /// </summary>
        public int iCountdownBetweenLightningFiestas;
        /// <summary>
        /// Frames until the storm sound plays. CreateLightningFiesta sets it to the earliest strike
        /// time among its bolts.
        /// </summary>
        public int iCountDownUntilLightningSound;
        /// <summary>
        /// Dash direction, taken from the owner's animation direction on dash frame 4.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        public Action enCurrentAction = Action.Chillin;
        /// <summary>
        /// Exact-match strings such as "meteor", "thorns", "lightning", "ice", "prebullet",
        /// "preicenova", "heal" and "Wait". The comparison is case-sensitive, and an empty string
        /// means no sub action.
        /// </summary>
        public string sSubAction = "";
        /// <summary>
        /// Lets the dirt rumble play only once per batch of thorns. Every new batch resets it.
        /// </summary>
        private bool bThornSpawnMadeEarthSpikeSound = false;
        /// <summary>
        /// Cooldown of 8 frames between single thorn sounds.
        /// </summary>
        private int iThornSpawnSoundDelay = 0;
        /// <summary>
        /// Bullet hell stage: 1 is the wind-up, 2 to 4 are the firing patterns, and any higher
        /// value ends the sequence.
        /// </summary>
        public int iBulletHellStage;

        public ZhamlaTaiMingAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
            // In the RogueLike mode the boss notices players from 1000 units away instead of 200.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                fAggroDistance = 1000;
        }

        /// <summary>
        /// Only a non-client runs the death logic. It calls Kill and sends instruction 0 with no
        /// parameters. Clients read an empty instruction 0 as a kill, because the jump form of
        /// instruction 0 always carries two parameters.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                //Kill
                Vector2 v2KnockBackDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                // The killing attack's damage modifier scales the knockback direction and is
                // capped at 1.5. For example, a modifier of 2.0 becomes 1.5, while 0.8 stays as it
                // is.
                float fPercentageModifier = xKillingAP.xStats.fDamageModifier;
                if (fPercentageModifier > 1.5f)
                    fPercentageModifier = 1.5f;
                v2KnockBackDir *= fPercentageModifier;

                Kill();
                SendClientInstruction(0);
            }
        }

        #region IEntityBehaviour Members

        public void Kill()
        {
        }
        #endregion


        #region REPLEASTE! 9


        /// <summary>
        /// Clears sSubAction as well, so any caller that needs a sub action must set it after this
        /// call, as OnAdvancedNetworkMessage does.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }
        /// <summary>
        /// Server only. The message holds the type byte 1, the action as an int, the sub action
        /// string and the reset flag, in exactly the order that OnAdvancedNetworkMessage reads them
        /// back.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xMessage = CreateMessage(false);

                xMessage.Write((byte)1);
                xMessage.Write((int)enCurrentAction);
                xMessage.Write(sSubAction);
                xMessage.Write(bResetCounter);

                SendMessage(xMessage);
            }
        }
        /// <summary>
        /// Spawns a hit spark at the point of impact unless the hit was shielded or effects are
        /// off. The spark is tied to the transform of xBaseStats' owner, raised by the boss's
        /// virtual height and shifted 10 px up.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded && Program.game.bEffectsOn)
            {
                IEffect xNewColor = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xNewColor.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xNewColor.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xNewColor.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
            }
        }
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Getting hit widens the aggro range to at least 500. For example, 200 becomes 500,
            // while a RogueLike value of 1000 stays unchanged.
            fAggroDistance = Math.Max(fAggroDistance, 500);
        }
        /// <summary>
        /// Type 0 sets the locked-on player, and a null actor drops back to Chillin with the
        /// counter reset. Type 1 mirrors SendAction field by field.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byType = msg.ReadByte();
            if (byType == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                    return;
                }
            }
            else if (byType == 1)
            {
                Action enChangeTo = (Action)msg.ReadInt32();
                ChangeAction(enChangeTo);
                // Read after ChangeAction, because ChangeAction clears sSubAction.
                sSubAction = msg.ReadString();
                if (msg.ReadBoolean()) iCounter = 0;
            }
        }
        /// <summary>
        /// Client side of the numbered instructions that the server sends from PerformAction,
        /// OnUpdate and the callbacks. Each branch sets the state, counter, animation and data that
        /// the server had at that moment, and most branches add catch-up frames through
        /// iClientDelayToCover.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0 && afParams.Length == 0)
            {
                //Kill
                Kill();
            }
            else if (byInstructionID == 0)
            {
                //Jump
                byte byViewNumber = (byte)afParams[0];
                // Parameter 0 is the target's player number and parameter 1 is the jump direction,
                // matching what PerformAction sends for SwordStrike_Dash.
                byte byDir = (byte)afParams[1];
                xTargetForJump = Program.game._Player_GetPlayerViewByNumber(byViewNumber, true).xEntity;
                byDirectionTowardsJumpTarget = byDir;
                // The client's own landing point is only provisional until instruction 1 delivers
                // the server's value.
                this.bGottenTrueFinalJumpTargetAsClient = false;
                xOwner.xRenderComponent.SwitchAnimation((ushort)(byDirectionTowardsJumpTarget == 1 ? 1 : 11));

                enCurrentAction = Action.PrepareForSwordStrike_StartJump;
                iCounter = 0;
                // The client runs up to 8 extra updates, one per frame, to catch up with the
                // server's timeline. Thorns and lightning use a cap of 4.
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8);
            }
            else if (byInstructionID == 1)
            {
                // Server landing point. If the client has already reached the waiting state, it
                // snaps straight to this point; otherwise the jump that is under way uses it.
                v2FinalJumpTarget = new Vector2(afParams[0], afParams[1]);
                if (enCurrentAction == Action.PrepareForSwordStrike_Waiting)
                    xOwner.xTransform.SetBoth(v2FinalJumpTarget);
                this.bGottenTrueFinalJumpTargetAsClient = true;
            }
            else if (byInstructionID == 2)
            {
                //Jump secondary
                byte byDir = (byte)afParams[0];
                // An immediate dash carries its landing point with it, so the client can mark the
                // true target as already known.
                byDirectionTowardsJumpTarget = byDir;
                this.bGottenTrueFinalJumpTargetAsClient = true;
                v2JumpStartLocation = xOwner.xTransform.v2Pos;
                v2FinalJumpTarget = new Vector2(afParams[1], afParams[2]);

                xOwner.xRenderComponent.SwitchAnimation((ushort)(byDirectionTowardsJumpTarget == 1 ? 2 : 12));

                enCurrentAction = Action.PrepareForSwordStrike_Jump;
                iCounter = 0;
                //Secondary, immediate jump
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8);
            }
            else if (byInstructionID == 3)
            {
                //End dash attack
                xOwner.xRenderComponent.SwitchAnimation((ushort)(byDirectionTowardsJumpTarget == 1 ? 5 : 15));
                // End of the dash: shows the recovery animation and goes back to Chillin with the
                // counter at 0.
                iCounter = 0;
                enCurrentAction = Action.Chillin;
            }
            else if (byInstructionID == 10)
            {
                //Heal
                xOwner.xRenderComponent.SwitchAnimation(50);
                // Mirrors a heal. Animation 50 plays first, and the Heal state moves on to
                // animation 51 after 64 frames.
                enCurrentAction = Action.Heal;
                sSubAction = "";
                iCounter = 0;
            }
            else if (byInstructionID == 11)
            {
                //Prepare sword throw
                //Give ID
                byte byViewNumber = (byte)afParams[0];
                // The spell ID comes from the server's ID pool, so the sword the client creates in
                // animation event 3 gets the same network ID.
                iSwordThrowSpellID = (ushort)afParams[1];
                xPlayerLockedOnto = Program.game._Player_GetPlayerViewByNumber(byViewNumber, true).xEntity;

                // The throw animation (70 or 75) depends on which half of the arena the boss
                // stands in.
                if (xOwner.xTransform.v2Pos.X < recHomeRectangle.Center.X)
                    xOwner.xRenderComponent.SwitchAnimation(70);
                else
                    xOwner.xRenderComponent.SwitchAnimation(75);

                enCurrentAction = Action.SwordThrow_Prepare;
                sSubAction = "";
                iCounter = 0;

                // A marker left from an earlier throw is flagged for destruction before the new
                // one replaces it.
                if (xMarkForSwordThrow != null) xMarkForSwordThrow.bToBeDestroyed = true;
                xMarkForSwordThrow = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShortSwingMarkedDebuff, RenderMaster.SubRenderLayer.AboveSorted,
                    Level.WorldRegion.NotLoaded));
                xMarkForSwordThrow.xRenderComponent.v2OffsetRenderPos.Y = -27f;
                // The marker's transform and its render transform are both set to the player's
                // transform, so it follows the player.
                xMarkForSwordThrow.xTransform = xMarkForSwordThrow.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;
            }
            else if (byInstructionID == 12)
            {
                // Instruction 12 sends the final throw point, where the client shows the timing
                // circle.
                v2SwordThrowPos = new Vector2(afParams[0], afParams[1]);
                SortedAnimated saSA = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2SwordThrowPos,
                    SortedAnimated.SortedAnimatedEffects.Targeting_TimingCircle_BlueBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                saSA.xRenderComponent.AsAnimated().GetCurrentAnimation().fInnateTimeWarp = 9f;
            }
            else if (byInstructionID == 13)
            {
                //Throw sword
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8);
                if (xOwner.xTransform.v2Pos.X < recHomeRectangle.Center.X)
                    xOwner.xRenderComponent.SwitchAnimation(72);
                else
                    xOwner.xRenderComponent.SwitchAnimation(77);

                enCurrentAction = Action.SwordThrow_Throw;
                iCounter = 0;
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xMarkForSwordThrow.xRenderComponent, 10, xMarkForSwordThrow, 1f, 0f), true);
            }
            else if (byInstructionID == 14)
            {
                // The server has already computed the teleport point behind the sword. The client
                // moves there at once and enters SwordThrow_RecoverSword.
                v2TargetTeleportLocation = new Vector2(afParams[0], afParams[1]);

                //Tele and make white flash
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.LightGreen, 0.05f, 1f, 0f));
                xOwner.xTransform.v2Pos = v2TargetTeleportLocation;
                Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOwner.xRenderComponent, 20), true);
                enCurrentAction = Action.SwordThrow_RecoverSword;
                iCounter = 0;
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8);
            }
            else if (byInstructionID == 20)
            {
                //Magic meteors
                xOwner.xRenderComponent.SwitchAnimation(20);

                // Instructions 20 to 22 all start Magic_Prepare with animation 20. They differ
                // only in the sub action, which animation events 1 and 4 later branch on.
                enCurrentAction = Action.Magic_Prepare;
                iCounter = 0;
                sSubAction = "meteor";
            }
            else if (byInstructionID == 21)
            {
                //Earth thorns
                xOwner.xRenderComponent.SwitchAnimation(20);

                enCurrentAction = Action.Magic_Prepare;
                iCounter = 0;
                sSubAction = "thorns";
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 4);
            }
            else if (byInstructionID == 22)
            {
                xOwner.xRenderComponent.SwitchAnimation(20);

                enCurrentAction = Action.Magic_Prepare;
                iCounter = 0;
                sSubAction = "lightning";
                // The server sends these values as floats. The seed is below 10000 and the ID is a
                // ushort, so both fit a float's integer range exactly and survive the cast back.
                iLightningCreationSeed = (int)afParams[0];
                iLightningStartID = (ushort)afParams[1];
                iLightningToCreate = (int)afParams[2];
                iLightningFiestasLeft = (int)afParams[3];
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 4);
            }
            else if (byInstructionID == 23)
            {
                // The ice nova always starts from the arena centre, so the client computes the
                // target itself rather than receiving it.
                v2TargetTeleportLocation = Utility.PointToVector2(recHomeRectangle.Center);

                xOwner.xRenderComponent.SwitchAnimation(20);

                enCurrentAction = Action.Teleport;
                iCounter = 0;
                sSubAction = "preicenova";
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames, 8);
            }
            else if (byInstructionID == 24)
            {
                // Thorn batch from the server. Parameter 0 is the first thorn ID, followed by
                // triples of delay, X and Y.
                Program.game.xSoundSystem.PlayInterfaceCue("ZhamlaBattle_EarthSpikesPrepare");
                bThornSpawnMadeEarthSpikeSound = false;
                iThornsGonnaSpawnCounter = 1;
                liThornSpawnDelays.Clear();
                lv2ThornsGonnaSpawn.Clear();

                ushort iStartID = (ushort)afParams[0];
                iThornSpawnStartID = iStartID;

                // This local shadows the field iCounter, so the state counter is left untouched.
                // For example, 61 parameters give (61 - 1) / 3 = 20 thorns.
                int iCounter = (afParams.Length - 1) / 3;

                for (int i = 0; i < iCounter; i++)
                {
                    int iThornTimer = (int)afParams[1 + i * 3];
                    // Each delay is shortened by 80% of the client's lag. For example, a delay of
                    // 100 with 10 frames of lag becomes 92, so the thorn spawns closer to the
                    // server's moment.
                    iThornTimer -= (int)(CAS.ClientDelayInFrames * 0.8f);
                    Vector2 v2Pos = new Vector2(afParams[2 + i * 3], afParams[3 + i * 3]);

                    liThornSpawnDelays.Add(iThornTimer);
                    lv2ThornsGonnaSpawn.Add(v2Pos);
                    // The buildup effect lasts 3 frames longer than the thorn's delay, so it stays
                    // visible until the thorn appears.
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos + new Vector2(0, 1), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_EarthSpikeBuildup
                        , Vector2.Zero, iThornTimer + 3));
                }
            }
            else if (byInstructionID == 30)
            {
                //Immediate teleport
                xOwner.xRenderComponent.SwitchAnimation(80);

                // Plain teleport: animation 80, and on frame 56 an empty sub action returns the
                // state to Chillin.
                enCurrentAction = Action.Teleport;
                iCounter = 0;
                sSubAction = "";

                v2TargetTeleportLocation = new Vector2(afParams[0], afParams[1]);
            }
            else if (byInstructionID == 31)
            {
                //Immediate teleport to bullethell
                xOwner.xRenderComponent.SwitchAnimation(80);

                // Bullet hell teleport. The server also sends the first orbit bullet ID and the
                // seed, so the rings' hole positions match on the client.
                enCurrentAction = Action.Teleport;
                iCounter = 0;
                sSubAction = "prebullet";

                v2TargetTeleportLocation = new Vector2(afParams[0], afParams[1]);
                iBulletHellSpellID = (ushort)afParams[2];
                randBulletHell = new Random((int)afParams[3]);
            }
            else if (byInstructionID == 32)
            {
                BulletPangEffect();
            }
            else if (byInstructionID == 40)
            {
                //Cast and cleanup
                enCurrentAction = Action.Chillin;
                // Ends the bullet hell on the client with a negative counter, which acts as an
                // idle delay before Chillin acts again.
                this.iCounter = -90;
                if (CAS.DifficultySetting > 0)
                    this.iCounter = -45;
                xOwner.xRenderComponent.SwitchAnimation(62);
                xOwner.xRenderComponent.fVirtualHeight = 0f;
            }
            else if (byInstructionID == 50)
            {
                // Same defeat sequence that the server runs just before it sends instruction 50.
                PrepareDeath();
            }
        }
        /// <summary>
        /// The first value of the animation event is a code. 0 is jump take-off, 1 releases the
        /// prepared spell, 2 applies the heal, 3 releases the sword and 4 moves from preparation to
        /// casting.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                enCurrentAction = Action.PrepareForSwordStrike_Jump;
                iCounter = 0;
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                v2JumpStartLocation = xOwner.xTransform.v2Pos;

                // Every role computes the landing point except a client that already holds the
                // server's value. On a client that does not, the result is provisional until
                // instruction 1 overwrites it.
                if (!(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && bGottenTrueFinalJumpTargetAsClient))
                {
                    if (byDirectionTowardsJumpTarget == 1)
                    {
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.X, xTargetForJump.xTransform.v2Pos.Y);
                    }
                    else
                    {
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.Right, xTargetForJump.xTransform.v2Pos.Y);
                    }

                    SendClientInstruction(1, new float[] { v2FinalJumpTarget.X, v2FinalJumpTarget.Y }); //Actual jump
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1f)
            {
                if (sSubAction == "meteor")
                {
                    //Create Meteor Rain
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        CreateMeteorRain();
                }
                else if (sSubAction == "thorns")
                {
                    //Create EarthThorns
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        liThornSpawnDelays.Clear();
                        lv2ThornsGonnaSpawn.Clear();
                        // Thorn count example: difficulty 1 with 2 players gives 20 + 4 + 8 = 32,
                        // plus 12 for the harder setting = 44. Difficulty 2 with 4 players would
                        // give 68, which the cap cuts to 50.
                        int iCounter = 20 + CAS.DifficultySetting * 4 + CAS.NumberOfPlayers * 4;
                        if (CAS.DifficultySetting > 0)
                            iCounter += CAS.NumberOfPlayers * 6;
                        if (iCounter > 50)
                            iCounter = 50;

                        // Reserves one environment ID per planned thorn, so the clients, which
                        // receive the start ID, create thorns with the same IDs.
                        iThornSpawnStartID = DynamicEnvironment.iIDPool;
                        DynamicEnvironment.iIDPool += (ushort)(iCounter);
                        iThornsGonnaSpawnCounter = 1;

                        for (int i = 0; i < iCounter; i++)
                        {
                            // Redraws the position while it is within 30 units of another planned
                            // thorn or within 20 of static collision. After 30 failed redraws the
                            // loop stops placing, so a crowded arena gets fewer thorns than
                            // counted.
                            Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);
                            int i2 = 0;
                            bool bNoRoomLeft = false;
                            while (Utility.CheckCollisionOfListOfPositionsAgainstAPosition(v2Pos, lv2ThornsGonnaSpawn, 30) || Program.game._CollisionMaster_CheckVsStatic(v2Pos, 20, xOwner.xCollisionComponent.ibitCurrentColliderLayer))
                            {
                                v2Pos = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);
                                i2++;
                                if (i2 >= 30)
                                {
                                    bNoRoomLeft = true;
                                    break;
                                }
                            }
                            if (bNoRoomLeft)
                                break;

                            // Delay in frames: max(80 - 15 × difficulty, 30) plus a random 0 to
                            // 29. For example, difficulty 2 gives 50 to 79.
                            int iThornTimer = Math.Max(80 - CAS.DifficultySetting * 15, 30) + CAS.RandomInLogic.Next(30);

                            liThornSpawnDelays.Add(iThornTimer);
                            lv2ThornsGonnaSpawn.Add(v2Pos);
                            Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos + new Vector2(0, 1), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_EarthSpikeBuildup
                                , Vector2.Zero, iThornTimer + 3));
                        }

                        // Three floats per thorn plus the start ID, and one slot more. For
                        // example, 44 thorns give 134 floats, and the client's (134 - 1) / 3
                        // recovers 44.
                        float[] afParams2 = new float[lv2ThornsGonnaSpawn.Count * 3 + 2];
                        afParams2[0] = iThornSpawnStartID;

                        for (int i = 0; i < lv2ThornsGonnaSpawn.Count; i++)
                        {
                            afParams2[1 + i * 3] = liThornSpawnDelays[i];
                            afParams2[2 + i * 3] = lv2ThornsGonnaSpawn[i].X;
                            afParams2[3 + i * 3] = lv2ThornsGonnaSpawn[i].Y;
                        }

                        Program.game.xSoundSystem.PlayInterfaceCue("ZhamlaBattle_EarthSpikesPrepare");
                        bThornSpawnMadeEarthSpikeSound = false;

                        SendClientInstruction(24, afParams2);
                    }
                }
                else if (sSubAction == "lightning")
                {
                }
                else if (sSubAction == "ice")
                {
                    //CreateFrostNova
                    this.iCounter = 40;
                    // The frost and the slippery ground last 700 frames, or 1000 above the lowest
                    // difficulty.
                    int iDuration = 700 + (CAS.DifficultySetting > 0 ? 300 : 0);
                    Vector2 v2Pos = xOwner.xTransform.v2Pos;
                    int iWidth = 146;
                    int iHeight = 144;
                    // A 146 × 144 frost area centred on the home rectangle, cut into 10 px tiles:
                    // 146 / 10 and 144 / 10 both give 14 tiles.
                    Rectangle recFrost = new Rectangle(recHomeRectangle.Center.X - (iWidth / 2), recHomeRectangle.Center.Y - (iHeight / 2), iWidth, iHeight);
                    //Make the icy ground;
                    int iTileAmountX = recFrost.Width / 10;
                    int iTileAmountY = recFrost.Height / 10;
                    for (int x = 0; x < iTileAmountX; x++)
                    {
                        for (int y = 0; y < iTileAmountY; y++)
                        {
                            // i4, i6, i7 and i9 each flag one band: the first two columns, the
                            // first two rows, the last two columns and the last two rows. A tile
                            // in two bands is a corner and is skipped, which rounds the patch. For
                            // example, x = 0, y = 0 gives 2 and is skipped, while x = 0, y = 5
                            // gives 1 and is kept.
                            int i4 = 0;
                            if (x > 1)
                                i4 = 0;
                            else
                                i4 = 1;
                            int i6 = 0;
                            if (y > 1)
                                i6 = 0;
                            else
                                i6 = 1;

                            int i5 = i4 + i6;

                            int i7 = 0;
                            if (x < iTileAmountX - 2)
                                i7 = 0;
                            else
                                i7 = 1;

                            int i8 = i5 + i7;

                            int i9 = 0;
                            if (y < iTileAmountY - 2)
                                i9 = 0;
                            else
                                i9 = 1;

                            if (i8 + i9 < 2)
                            {
                                // Each frost tile is moved by up to 5 px in a random direction, so
                                // the grid does not look regular.
                                Vector2 v2EffectPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f * (float)CAS.RandomInVisual.NextDouble() + new Vector2(recFrost.X + x * 10, recFrost.Y + y * 10);
                                Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch((AnimatedRenderComponent)Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectPos,
                                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent, 2, iDuration), true);
                                Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch((AnimatedRenderComponent)Program.game._EffectMaster_AddEffect(new SortedAnimated(v2EffectPos,
                                    SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)).xRenderComponent, 2, iDuration), true);
                            }
                        }
                    }

                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(0f, -2), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_IceNovaTop,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(0f, -2), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_IceNovaBot,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    Program.GetTheGame().xSoundSystem.PlayCue("IceSpikesCast", xOwner.xTransform.v2Pos);

                    // The slippery surface is placed at the boss position read before the tile
                    // loop, and its debuff collider has a radius of 75 around the boss.
                    SlipperySurface ssSlip = (SlipperySurface)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.Zhamla_SlipperySurface, v2Pos);
                    ssSlip.colDebuffCollider = new SphereCollider(75, xOwner.xTransform.v2Pos, 0f, ssSlip);
                    ssSlip.colDebuffCollider.xOwnerObject = xOwner;
                    ssSlip.colDebuffCollider.ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                    ssSlip.iDeath = iDuration;

                    // Only the server creates the damaging burst: radius 75, breaking power 100, 8
                    // frames of delay, the boss's ATK as damage, and flag 15 added to the boss's
                    // collision layer.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        _EnemySpells_ArbitraryCircularExplosion xHitSpell = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularExplosion,
                            xOwner, xOwner.xTransform.v2Pos, false, new float[0]);
                        xHitSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                        xHitSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.AddIntFlag(xHitSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers, 15);
                        xHitSpell.xAttackPhasePlayer.xStats.iBreakingPower = 100;
                        xHitSpell.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);
                        xHitSpell.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                        xHitSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                        xHitSpell.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                        xHitSpell.xAttackPhasePlayer.xStats.fKnockBack = 45f;
                        ((SphereCollider)xHitSpell.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 75;
                        xHitSpell.iDelay = 8;
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2f)
            {
                //Heal
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    Program.game._Enemy_Heal(xOwner, 99999);
                // Starts the sparkle counter on every peer, while only a non-client applies the
                // actual heal of 99999.
                iHealEffectCounter = 1;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3f)
            {
                //Throw sword
                Vector2 v2AwayFromEnemy = Utility.Normalize(v2SwordThrowPos - xOwner.xTransform.v2Pos) * 10;
                xThrownSword = (_EnemySpells_ZhamlaSwordThrow)Program.game._EntityMaster_AddSpellInstance(iSwordThrowSpellID, SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_SwordThrow,

                    xOwner, xOwner.xTransform.v2Pos + v2AwayFromEnemy, false, new float[0]);
                xThrownSword.v2TargetLocation = v2SwordThrowPos;
                xThrownSword.fVelocity = 12f;
                // Damage is 30 plus 25 per step of the difficulty modifier.
                xThrownSword.xAttackPhasePlayer.xStats.iBaseDamage = 30 + CAS.DifficultyModifier * 25;
                xThrownSword.xAttackPhasePlayer.xStats.iBreakingPower = 5;
                xThrownSword.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4f)
            {
                // Moves meteor, thorns and lightning into Magic_Cast with their cast animations.
                // Ice only changes animation, because Magic_Prepare itself moves ice into
                // Magic_Cast on frame 130.
                if (sSubAction == "meteor")
                {
                    enCurrentAction = Action.Magic_Cast;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(30);
                }
                else if (sSubAction == "thorns")
                {
                    enCurrentAction = Action.Magic_Cast;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(40);
                }
                else if (sSubAction == "lightning")
                {
                    enCurrentAction = Action.Magic_Cast;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(35);
                }
                else if (sSubAction == "ice")
                {
                    xOwner.xRenderComponent.SwitchAnimation(25);
                }
            }
        }
        /// <summary>
        /// Creates one round of delayed bolts from a Random seeded with iLightningCreationSeed, so
        /// server and clients get the same positions and delays. Bolts stay at least 15 units
        /// apart. If one cannot be placed within 30 redraws, the method returns at once, which also
        /// skips the round count and the scheduling of the next round.
        /// </summary>
        public void CreateLightningFiesta()
        {
            Random r = new Random(iLightningCreationSeed);
            List<Vector2> lxOccupied = new List<Vector2>();

            Program.game.xSoundSystem.PlayInterfaceCue("ZhamlaBattle_LightningIndicatorsAppear");

            // If a storm sound is still pending from the last round, it plays now. The countdown
            // is then set to 1000 and lowered to the earliest strike of this round.
            if (iCountDownUntilLightningSound != 0)
                Program.game.xSoundSystem.PlayInterfaceCue("ZhamlaBattle_LightningStorm");

            iCountDownUntilLightningSound = 1000;

            for (int i = 0; i < iLightningToCreate; i++)
            {
                Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(recHomeRectangle, r);
                int i2 = 0;
                bool bTargetsPlayers = false;
                // For each index below the player count whose player view exists, the bolt starts
                // at the boss position and is marked as aimed at a player. The spacing check may
                // still move it.
                if (i < CAS.NumberOfPlayers)
                {
                    PlayerView xView = Program.game._Player_GetPlayerViewByNumber((byte)i, true);
                    if (xView != null)
                    {
                        v2Pos = xOwner.xTransform.v2Pos;
                        bTargetsPlayers = true;
                    }
                }
                while (Utility.CheckCollisionOfListOfPositionsAgainstAPosition(v2Pos, lxOccupied, 15f))
                {
                    v2Pos = Utility.RandomizePositionInsideRectangle(recHomeRectangle, r);
                    i2++;
                    if (i2 >= 30)
                        return;
                }

                //Create
                _EnemySpells_ZhamlaDelayedLightningBolt xBolt = (_EnemySpells_ZhamlaDelayedLightningBolt)Program.game._EntityMaster_AddSpellInstance(iLightningStartID++,
                    SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt, xOwner, v2Pos, false, new float[0]);
                xBolt.xAttackPhasePlayer.xStats.iBaseDamage = 70 + CAS.DifficultySetting * 20;
                xBolt.xAttackPhasePlayer.xStats.fArmorPenetration = 0.5f;
                xBolt.xAttackPhasePlayer.xStats.bIgnoreShield = true;
                xBolt.xAttackPhasePlayer.xStats.fKnockBack = 30;
                xBolt.bTargetsPlayer = bTargetsPlayers;
                // A bolt appears after 1 to 20 frames and strikes 60 - 8 × difficulty frames
                // later. For example, difficulty 1 with a creation delay of 5 gives a strike at
                // frame 57, and the sound countdown keeps the smallest such sum.
                xBolt.iDelayBeforeCreation = r.Next(20) + 1;
                xBolt.iDelayBeforeGo = 60 - CAS.DifficultySetting * 8;
                if (iCountDownUntilLightningSound > xBolt.iDelayBeforeCreation + xBolt.iDelayBeforeGo)
                {
                    iCountDownUntilLightningSound = xBolt.iDelayBeforeCreation + xBolt.iDelayBeforeGo;
                }

                lxOccupied.Add(v2Pos);
            }
            // When rounds remain, the next one comes after max(60 - 4 × difficulty, 45) frames,
            // for example 52 at difficulty 2. Its seed is drawn from this round's Random, so all
            // peers follow the same chain.
            iLightningFiestasLeft--;
            //Next round?
            if (iLightningFiestasLeft > 0)
            {
                iCountdownBetweenLightningFiestas = Math.Max(60 - CAS.DifficultySetting * 4, 45);
                iLightningCreationSeed = r.Next();
            }
        }
        /// <summary>
        /// Creates the meteor controller with a target area inset 10 px on each side of the home
        /// rectangle. It gets 14 + 2 × difficulty meteors, capped at 20.
        /// </summary>
        public void CreateMeteorRain()
        {
            _EnemySpells_ZhamlaMeteorRainController xController = (_EnemySpells_ZhamlaMeteorRainController)Program.game._EntityMaster_AddSpellInstance
                (SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_MeteorRain, xOwner, Vector2.Zero, false, new float[0]);
            xController.recAllowedRectangle = new Rectangle(recHomeRectangle.X + 10, recHomeRectangle.Y + 10, recHomeRectangle.Width - 20, recHomeRectangle.Height - 20);
            xController.iNumberOfMeteors = 14 + CAS.DifficultySetting * 2;
            if (xController.iNumberOfMeteors > 20)
                xController.iNumberOfMeteors = 20;
        }
        /// <summary>
        /// For serverside use. New ActionMaster.
        /// </summary>
        /// <param name="enAction"></param>
        public void PerformAction(Action enAction)
        {
            // Picks a random living player and jumps to the arena edge on that player's side, at
            // the player's Y. If that point is within 80 units of the boss, the opposite edge is
            // used, so the jump always covers some distance.
            if (enAction == Action.SwordStrike_Dash)
            {
                //Find target
                List<PlayerView> lxViews = Program.game._Players_GetPlayersSortedByNumber();
                for (int i = 0; i < lxViews.Count; i++) //Remove potential loser
                    if (lxViews[i].xViewStats.bIsDead)
                    {
                        lxViews.RemoveAt(i);
                        i--;
                    }

                // With no living player, the boss idles with the counter at -1000, about 1030
                // frames at a cooldown of 30.
                if (lxViews.Count == 0)
                {
                    enCurrentAction = Action.Chillin;
                    this.iCounter = -1000;
                    return;
                }

                xTargetForJump = lxViews[CAS.RandomInLogic.Next(lxViews.Count)].xEntity;
                //Jump to target
                if (xTargetForJump.xTransform.v2Pos.X < recHomeRectangle.Center.X)
                {
                    v2FinalJumpTarget = new Vector2(recHomeRectangle.X, xTargetForJump.xTransform.v2Pos.Y);
                    byDirectionTowardsJumpTarget = 1;
                    if (Vector2.Distance(v2FinalJumpTarget,xOwner.xTransform.v2Pos) < 80)
                    {
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.Right, xTargetForJump.xTransform.v2Pos.Y);
                        byDirectionTowardsJumpTarget = 3;
                    }
                }
                else
                {
                    v2FinalJumpTarget = new Vector2(recHomeRectangle.Right, xTargetForJump.xTransform.v2Pos.Y);
                    byDirectionTowardsJumpTarget = 3;
                    if (Vector2.Distance(v2FinalJumpTarget, xOwner.xTransform.v2Pos) < 80)
                    {
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.X, xTargetForJump.xTransform.v2Pos.Y);
                        byDirectionTowardsJumpTarget = 1;
                    }
                }

                xOwner.xRenderComponent.SwitchAnimation((ushort)(byDirectionTowardsJumpTarget == 1 ? 1 : 11));

                enCurrentAction = Action.PrepareForSwordStrike_StartJump;
                iCounter = 0;
                // The player number and direction let the client find the same target and play the
                // same take-off animation.
                SendClientInstruction(0, new float[] { xTargetForJump.byPlayerNumberOnServer, byDirectionTowardsJumpTarget }); //Setup id
            }
            else if (enAction == Action.SwordStrike_Dash_Immediate)
            {
                //Find target
                List<PlayerView> lxViews = Program.game._Players_GetPlayersSortedByNumber();
                for (int i = 0; i < lxViews.Count; i++) //Remove potential loser
                    if (lxViews[i].xViewStats.bIsDead)
                    {
                        lxViews.RemoveAt(i);
                        i--;
                    }

                if (lxViews.Count == 0)
                {
                    enCurrentAction = Action.Chillin;
                    this.iCounter = -1000;
                    // Unlike the plain dash, this case also sends instruction 3, so clients leave
                    // a dash that may still be shown.
                    SendClientInstruction(3);
                    return;
                }

                xTargetForJump = lxViews[CAS.RandomInLogic.Next(lxViews.Count)].xEntity;
                //Jump to target
                if (xTargetForJump.xTransform.v2Pos.X < recHomeRectangle.Center.X)
                {
                    v2FinalJumpTarget = new Vector2(recHomeRectangle.X, xTargetForJump.xTransform.v2Pos.Y);
                    byDirectionTowardsJumpTarget = 1;
                    if (Vector2.Distance(v2FinalJumpTarget, xOwner.xTransform.v2Pos) < 80)
                    {
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.Right, xTargetForJump.xTransform.v2Pos.Y);
                        byDirectionTowardsJumpTarget = 3;
                    }
                }
                else
                {
                    v2FinalJumpTarget = new Vector2(recHomeRectangle.Right, xTargetForJump.xTransform.v2Pos.Y);
                    byDirectionTowardsJumpTarget = 3;
                    if (Vector2.Distance(v2FinalJumpTarget, xOwner.xTransform.v2Pos) < 80)
                    {
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.X, xTargetForJump.xTransform.v2Pos.Y);
                        byDirectionTowardsJumpTarget = 1;
                    }
                }

                xOwner.xRenderComponent.SwitchAnimation((ushort)(byDirectionTowardsJumpTarget == 1 ? 2 : 12));

                enCurrentAction = Action.PrepareForSwordStrike_Jump;
                iCounter = 0;
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                v2JumpStartLocation = xOwner.xTransform.v2Pos;

                if (!(CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && bGottenTrueFinalJumpTargetAsClient))
                {
                    if (byDirectionTowardsJumpTarget == 1)
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.X, xTargetForJump.xTransform.v2Pos.Y);
                    else
                        v2FinalJumpTarget = new Vector2(recHomeRectangle.Right, xTargetForJump.xTransform.v2Pos.Y);
                }

                SendClientInstruction(2, new float[] { byDirectionTowardsJumpTarget, v2FinalJumpTarget.X, v2FinalJumpTarget.Y });
            }
            else if (enAction == Action.BulletHell)
            {
                // Bullet hell: teleports to the top centre, 13 px below the top edge. It reserves
                // 2000 spell IDs for the orbit bullets and seeds the ring Random with 666, or 667
                // above the lowest difficulty.
                iBulletHellStage = 1;
                v2TargetTeleportLocation = new Vector2(recHomeRectangle.X + recHomeRectangle.Width / 2, recHomeRectangle.Y + 13);
                xOwner.xRenderComponent.SwitchAnimation(80);

                enCurrentAction = Action.Teleport;
                iCounter = 0;
                sSubAction = "prebullet";
                iBulletHellSpellID = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += 2000;
                int iSeed = 666;
                if (CAS.DifficultySetting > 0)
                    iSeed++;
                randBulletHell = new Random(iSeed);

                SendClientInstruction(31, new float[] { v2TargetTeleportLocation.X, v2TargetTeleportLocation.Y, iBulletHellSpellID, iSeed });
            }
            else if (enAction == Action.Heal)
            {
                // Healing doubles the seal rate for 180 frames, so each heal brings the boss's end
                // closer.
                iFasterSealingFrames = 180;

                xOwner.xRenderComponent.SwitchAnimation(50);
                enCurrentAction = Action.Heal;
                iCounter = 0;
                sSubAction = "";
                SendClientInstruction(10);
            }
            else if (enAction == Action.Teleport)
            {
                // Picks a point in the home rectangle shrunk by 70 on every side, at least 80
                // units from the boss. The do-while loop keeps drawing until one is far enough.
                Rectangle recTeleSpace = new Rectangle(recHomeRectangle.X + 70, recHomeRectangle.Y + 70, recHomeRectangle.Width - 140, recHomeRectangle.Height - 140);

                do { v2TargetTeleportLocation = Utility.RandomizePositionInsideRectangle(recTeleSpace, CAS.RandomInLogic); }
                while (Vector2.Distance(v2TargetTeleportLocation, xOwner.xTransform.v2Pos) < 80); //Don't teleport next to where I'm currently standing

                xOwner.xRenderComponent.SwitchAnimation(80);

                enCurrentAction = Action.Teleport;
                iCounter = 0;
                sSubAction = "";
                SendClientInstruction(30, new float[] { v2TargetTeleportLocation.X, v2TargetTeleportLocation.Y });
            }
            else if (enAction >= Action.Magic_Cast_Meteor && enAction <= Action.Magic_Cast_Lightning)
            {
                xOwner.xRenderComponent.SwitchAnimation(20);

                enCurrentAction = Action.Magic_Prepare;
                iCounter = 0;
                if (enAction == Action.Magic_Cast_Meteor)
                {
                    sSubAction = "meteor";
                    SendClientInstruction(20);
                }
                else if (enAction == Action.Magic_Cast_Earth)
                {
                    sSubAction = "thorns";
                    SendClientInstruction(21);
                }
                else if (enAction == Action.Magic_Cast_Lightning)
                {
                    sSubAction = "lightning";
                    // Lightning uses 3 + difficulty rounds of 40 + 5 × difficulty bolts, and
                    // reserves IDs for every round in advance. For example, difficulty 1 gives 4
                    // rounds of 45 bolts, which is 180 IDs.
                    iLightningFiestasLeft = 3 + CAS.DifficultySetting;
                    iLightningCreationSeed = CAS.RandomInLogic.Next(1000 * 10);
                    iLightningStartID = ISpellInstance.iIDPool;
                    iLightningToCreate = 40 + CAS.DifficultySetting * 5;
                    ISpellInstance.iIDPool += (ushort)(iLightningToCreate * iLightningFiestasLeft);
                    SendClientInstruction(22, new float[] { iLightningCreationSeed, iLightningStartID, iLightningToCreate, iLightningFiestasLeft });
                }
                else if (enAction == Action.Magic_Cast_Ice)
                {
                    // Ice goes through Teleport with the sub action "preicenova". Teleport frame
                    // 56 then switches to Magic_Prepare with the sub action "ice".
                    v2TargetTeleportLocation = Utility.PointToVector2(recHomeRectangle.Center);
                    xOwner.xRenderComponent.SwitchAnimation(20);

                    enCurrentAction = Action.Teleport;
                    iCounter = 0;
                    sSubAction = "preicenova";
                    SendClientInstruction(23);
                }
            }
            else if (enAction == Action.SwordThrow_Throw)
            {
                //Find target
                List<PlayerView> lxViews = Program.game._Players_GetPlayersSortedByNumber();
                //Remove dead
                for (int i = 0; i < lxViews.Count; i++) //Remove potential loser
                    if (lxViews[i].xViewStats.bIsDead)
                    {
                        lxViews.RemoveAt(i);
                        i--;
                    }
                if (lxViews.Count == 0)
                {
                    enCurrentAction = Action.Chillin;
                    this.iCounter = -1000;
                    return;
                }

                xTargetForJump = lxViews[CAS.RandomInLogic.Next(lxViews.Count)].xEntity;
                if (xOwner.xTransform.v2Pos.X < recHomeRectangle.Center.X)
                    xOwner.xRenderComponent.SwitchAnimation(70);
                else
                    xOwner.xRenderComponent.SwitchAnimation(75);

                enCurrentAction = Action.SwordThrow_Prepare;
                iCounter = 0;
                sSubAction = "";

                if (xMarkForSwordThrow != null) xMarkForSwordThrow.bToBeDestroyed = true;
                xMarkForSwordThrow = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SkillEffects_OneHand_ShortSwingMarkedDebuff, RenderMaster.SubRenderLayer.AboveSorted,
                    Level.WorldRegion.NotLoaded));
                xMarkForSwordThrow.xRenderComponent.v2OffsetRenderPos.Y = -27f;
                xMarkForSwordThrow.xTransform = xMarkForSwordThrow.xRenderComponent.xTransform = xTargetForJump.xTransform;

                iSwordThrowSpellID = ISpellInstance.iIDPool++;
                SendClientInstruction(11, new float[] { xTargetForJump.byPlayerNumberOnServer, iSwordThrowSpellID });
            }
            else if (enAction == Action.ShortWait)
            {
                enAction = Action.Chillin;
                iCounter = -45;
                if (CAS.DifficultySetting > 0)
                    this.iCounter = -30;
            }
        }
        /// <summary>
        /// Spawns a dirt particle within 4 px of the point, moving in a random direction at 0.5 to
        /// 2.5 times fTravelSpeedMod. It lives 35 to 59 frames, and its animation speed follows the
        /// same random factor. A zero vector is replaced by (1, 0), because Normalize cannot give a
        /// direction for zero.
        /// </summary>
        private void SpawnEarthParticle(Vector2 v2Pos, float fTravelSpeedMod = 1f)
        {
            Random r = Program.GetTheGame().randomInVisual;
            Vector2 v2Random = new Vector2((-1f + (float)r.NextDouble() * 2f), (-1f + (float)r.NextDouble() * 2f));
            if (v2Random == Vector2.Zero)
                v2Random = new Vector2(1, 0);
            v2Pos += 4f * v2Random;
            v2Random.Normalize();

            float fNum = (float)r.NextDouble();
            SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid;
            SortedAnimated sA = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, enEffect, v2Random * (0.5f + ((float)Program.GetTheGame().randomInVisual.NextDouble()) * 2f) * fTravelSpeedMod, 35 + (int)(25f * fNum), 10, 0.92f, RenderMaster.SubRenderLayer.Unregistered));
            (sA.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fNum * 0.6f;
        }
        /// <summary>
        /// Enters Defeated and flags for destruction all active bolts, meteors, burned ground,
        /// meteor controllers and thrown swords. It also destroys every crate-type environment,
        /// which includes the thorns, and turns off the players' combat colliders before
        /// instruction 52 goes to bagman 1.
        /// </summary>
        private void PrepareDeath()
        {
            enCurrentAction = Action.Defeated;
            iCounter = 0;

            foreach (var xA in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xA.enType == SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt)
                    xA.bToBeDestroyed = true;
                if (xA.enType == SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_Meteor)
                    xA.bToBeDestroyed = true;
                if (xA.enType == SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_MeteorBurnedGround)
                    xA.bToBeDestroyed = true;
                if (xA.enType == SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_MeteorRain)
                    xA.bToBeDestroyed = true;
                if (xA.enType == SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_SwordThrow)
                    xA.bToBeDestroyed = true;
            }
            foreach (DynamicEnvironment xDyn in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
            {
                if (xDyn is CrateArchetype)
                    ((CrateArchetype)xDyn).Destroy();
            }
            foreach (PlayerView xV in Program.game.dixPlayers.Values)
            {
                xV.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            }

            Program.game.xEntityMaster.dbyxBagmen[1].OnInstruction(52);
        }
        /// <summary>
        /// Plays the firing sound and muzzle effect 22 px above the boss, then sends instruction
        /// 32, so clients play the same effect on their side.
        /// </summary>
        private void BulletPangEffect()
        {
            Program.game.xSoundSystem.PlayCue("Gund4m_BulletHellFire", xOwner.xTransform.v2Pos + new Vector2(0, -22));
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(0, -22), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_AmuletShootEffect,
                RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));
            SendClientInstruction(32);
        }
        #endregion

        #region FREE
        public override void OnClientUpdate()
        {
            OnUpdate();

            // The bInCatchUpUpdate flag stops the catch-up update from running recursively. Each client frame
            // runs at most one extra update until iClientDelayToCover reaches zero, letting
            // clients make up for network delay.
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                // The catch-up pass also advances the render component, so the animation and its
                // callbacks keep pace with the extra logic frame.
                xOwner.xRenderComponent.Update();
                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }
        /// <summary>
        /// The order in each frame is: seal progress, counter increment, the "Wait" hold, the
        /// shared timers (thorn sounds, lightning rounds, storm sound, heal sparkles, thorn
        /// spawning), and then the per-state logic. The timers run in every state.
        /// </summary>
        public override void OnUpdate()
        {
            if (!bActive) return;

            var xHP = ((Boss)xOwner).xHPRenderComponent as ZhamlaTaiMingHPRenderComponent;
            // The HP component is queued for prerendering every frame while the behaviour is
            // active.
            Program.game.xRenderMaster.AddToPrerenderQueue(((Boss)xOwner).xHPRenderComponent as ZhamlaTaiMingHPRenderComponent);

            // The seal fills by 0.00015 per frame, about 6667 frames from 0 to 1, or twice as fast
            // while iFasterSealingFrames is positive. At 1 it is clamped, and pending thorns and
            // lightning rounds are cancelled.
            if (xHP.fSpellProgress < 1f)
            {
                xHP.fSpellProgress += 0.00015f;
                if (CAS.IsDebugFlagSet("killzhamla"))
                {
                    xHP.fSpellProgress += 0.03f;
                }
                if (iFasterSealingFrames-- > 0)
                {
                    xHP.fSpellProgress += 0.00015f;
                }
                if (xHP.fSpellProgress >= 1f)
                {
                    xHP.fSpellProgress = 1f;
                    iThornsGonnaSpawnCounter = 0;
                    iCountdownBetweenLightningFiestas = 0;
                }
            }

            iCounter++;

            if (bGonnaDie)
                return;

            // The sub action "Wait" holds all timers and states until the counter has climbed back
            // to 0.
            if (sSubAction == "Wait")
            {
                if (iCounter >= 0)
                    sSubAction = "";
                else
                    return;
            }

            if (iThornSpawnSoundDelay > 0)
                iThornSpawnSoundDelay--;
            if (iCountdownBetweenLightningFiestas > 0)
            {
                iCountdownBetweenLightningFiestas--;
                if (iCountdownBetweenLightningFiestas == 0)
                    CreateLightningFiesta();
            }
            if (iCountDownUntilLightningSound > 0)
            {
                iCountDownUntilLightningSound--;
                if (iCountDownUntilLightningSound == 0)
                    Program.game.xSoundSystem.PlayInterfaceCue("ZhamlaBattle_LightningStorm");
            }

            if (iHealEffectCounter > 0)
            {
                iHealEffectCounter++;
                // With the counter starting at 1, sparkles appear on values 2, 8, 14 and so on up
                // to 44, which is 8 sparkles, each at a random offset within 24 × 22 px.
                if (iHealEffectCounter % 6 == 2)
                {
                    SortedAnimated xSortedA = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos,
                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_HealEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xSortedA.xRenderComponent.v2OffsetRenderPos = new Vector2(-12, 0) + new Vector2(CAS.RandomInVisual.Next(24), -CAS.RandomInVisual.Next(22));
                    xSortedA.xRenderComponent.fVirtualHeight = 5;
                    xSortedA.xRenderComponent.AsAnimated().SwitchAnimation((ushort)CAS.RandomInVisual.Next(4));
                }
                if (iHealEffectCounter > 45)
                    iHealEffectCounter = 0;
            }

            // The clock moves to 2 on its first frame, so a thorn with a delay below 2 never
            // matches. Thorns that are not yet due shed a dirt particle whenever clock plus delay
            // is a multiple of 12.
            if (iThornsGonnaSpawnCounter > 0)
            {
                iThornsGonnaSpawnCounter++;
                for (int i = 0; i < liThornSpawnDelays.Count; i++)
                {
                    int iTimer = liThornSpawnDelays[i];
                    if (iTimer != iThornsGonnaSpawnCounter)
                    {
                        if ((iThornsGonnaSpawnCounter + iTimer) % 12 == 0)
                            SpawnEarthParticle(lv2ThornsGonnaSpawn[i], 0.3f);
                    }
                    else
                    {
                        if (!bThornSpawnMadeEarthSpikeSound)
                        {
                            bThornSpawnMadeEarthSpikeSound = true;
                            Program.game.xSoundSystem.PlayCue("GiantThornWorm_DirtRumble", xOwner.xTransform.v2Pos);
                        }

                        //Spawn
                        ushort iNewThornID = iThornSpawnStartID++;

                        // Every peer creates the thorn itself, using an ID from the shared block.
                        // The codex flag is cleared only for this call and set again right after
                        // it.
                        DynamicEnvironmentCodex.bClientCreationEnabled = false;
                        var xC = (CrateArchetype)Program.game._EntityMaster_AddDynamicEnvironment(iNewThornID, DynamicEnvironmentCodex.ObjectTypes.Zhamla_EarthThorn, lv2ThornsGonnaSpawn[i], 0, 1);
                        DynamicEnvironmentCodex.bClientCreationEnabled = true;
                        // A thorn takes 3 hits to break, or 4 above the lowest difficulty.
                        xC.iTimesToHitBeforeDestroy = 3 + (CAS.DifficultySetting > 0 ? 1 : 0);
                        for (int i2 = 0; i2 < 3; i2++)
                        {
                            Vector2 v2Pos = lv2ThornsGonnaSpawn[i];
                            SpawnEarthParticle(v2Pos, 1f);
                        }

                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            // Only the server adds the burst under each thorn. It is an ellipse, 8
                            // units wide and 0.7 of that tall, owned by the thorn crate and
                            // dealing the boss's ATK with knockback 25.
                            _EnemySpells_ArbitraryCircularExplosion xHitSpell = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularExplosion,
                                xC, lv2ThornsGonnaSpawn[i], false, new float[0]);
                            ((SphereCollider)xHitSpell.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 8;
                            ((SphereCollider)xHitSpell.xAttackPhasePlayer.lxCurrentColliders[0]).v2Warp = new Vector2(1f,0.7f);
                            xHitSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                            xHitSpell.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                            xHitSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                            xHitSpell.xAttackPhasePlayer.xStats.fKnockBack = 25;
                        }

                        if (iThornSpawnSoundDelay == 0)
                        {
                            Program.game.xSoundSystem.PlayCue("ZhamlaBattle_EarthSpikeAppearSingle", lv2ThornsGonnaSpawn[i]);
                            iThornSpawnSoundDelay = 8;
                        }

                        // Removes the spawned thorn from both parallel lists, and steps the index
                        // back so the next entry is not skipped.
                        lv2ThornsGonnaSpawn.RemoveAt(i);
                        liThornSpawnDelays.RemoveAt(i);
                        i--;
                    }
                }
                if (lv2ThornsGonnaSpawn.Count == 0)
                    iThornsGonnaSpawnCounter = 0;
            }

            // The server decides the next action once the counter reaches 30, or 20 above the
            // lowest difficulty. Clients wait for the resulting instruction.
            if (enCurrentAction == Action.Chillin)
            {
                int iMaxCooldown = 30;
                if (CAS.DifficultySetting > 0)
                    iMaxCooldown = 20;
                if (iCounter >= iMaxCooldown && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // A full seal ends the fight at the next decision instead of starting another
                    // action.
                    if (xHP.fSpellProgress >= 1f)
                    {
                        SendClientInstruction(50);
                        PrepareDeath();
                        return;
                    }
                    if (iHealCooldown > 0) iHealCooldown--;
                    // The plan has four rounds: dash, immediate dashes, sometimes a sword throw,
                    // teleport, then one spell. Below 0.4 seal the spell order is shuffled and a
                    // bullet hell ends the plan. Otherwise the order stays Meteor, Lightning, Ice,
                    // Earth. Without the extras the plan has 26 entries with bullet hell and 25
                    // without.
                    if (lenActionQueue.Count == 0)
                    {
                        //Add new commands
                        List<Action> maSpells = new List<Action>() { Action.Magic_Cast_Meteor, Action.Magic_Cast_Lightning, Action.Magic_Cast_Ice, Action.Magic_Cast_Earth };
                        if (xHP.fSpellProgress < 0.4f)
                            maSpells = Utility.RandomizeList<Action>(maSpells, CAS.RandomInLogic);

                        lenActionQueue.Add(Action.SwordStrike_Dash);
                        lenActionQueue.Add(Action.SwordStrike_Dash_Immediate);
                        lenActionQueue.Add(Action.SwordStrike_Dash_Immediate);
                        lenActionQueue.Add(Action.Teleport);
                        lenActionQueue.Add(maSpells[0]);

                        lenActionQueue.Add(Action.SwordStrike_Dash);
                        lenActionQueue.Add(Action.SwordStrike_Dash_Immediate);
                        lenActionQueue.Add(Action.SwordThrow_Throw);
                        lenActionQueue.Add(Action.Teleport);
                        lenActionQueue.Add(maSpells[1]);

                        lenActionQueue.Add(Action.SwordStrike_Dash);
                        lenActionQueue.Add(Action.SwordStrike_Dash_Immediate);
                        lenActionQueue.Add(Action.SwordStrike_Dash_Immediate);
                        lenActionQueue.Add(Action.Teleport);
                        lenActionQueue.Add(maSpells[2]);

                        lenActionQueue.Add(Action.SwordStrike_Dash);
                        lenActionQueue.Add(Action.SwordStrike_Dash_Immediate);
                        lenActionQueue.Add(Action.SwordThrow_Throw);
                        lenActionQueue.Add(Action.Teleport);
                        lenActionQueue.Add(maSpells[3]);

                        lenActionQueue.Add(Action.ShortWait);

                        // The extras depend on Meteor coming last, which only happens after the
                        // shuffle, that is, below 0.4 seal. On the harder settings this adds one
                        // wait, one dash and two more waits, giving 30 entries.
                        if (CAS.DifficultySetting > 0 && maSpells[3] == Action.Magic_Cast_Meteor)
                            lenActionQueue.Add(Action.ShortWait); //Add extra "Wait" state if the last spell is Meteor on HARD or above

                        lenActionQueue.Add(Action.SwordStrike_Dash);
                        lenActionQueue.Add(Action.SwordStrike_Dash_Immediate);
                        lenActionQueue.Add(Action.SwordStrike_Dash_Immediate);

                        if (CAS.DifficultySetting > 0 && maSpells[3] == Action.Magic_Cast_Meteor)
                        {
                            lenActionQueue.Add(Action.SwordStrike_Dash_Immediate); //Add extra attacks if the last spell is Meteor on HARD or above
                            lenActionQueue.Add(Action.ShortWait);
                            lenActionQueue.Add(Action.ShortWait);
                        }

                        lenActionQueue.Add(Action.ShortWait);

                        if (xHP.fSpellProgress < 0.4f)
                            lenActionQueue.Add(Action.BulletHell);
                    }

                    // Heal jumps the queue when the missing HP exceeds 1000 + 3000 per player. For
                    // example, with 2 players it needs more than 7000 missing.
                    if (iHealCooldown <= 0 && xOwner.xBaseStats.iMaxHP - xOwner.xBaseStats.iHP > 1000 + 3000 * CAS.NumberOfPlayers)
                    {
                        lenActionQueue.Insert(0, Action.Heal);
                    }

                    Action enNext = lenActionQueue[0];
                    lenActionQueue.RemoveAt(0);

                    this.PerformAction(enNext);
                }
            }
            else if (enCurrentAction == Action.PrepareForSwordStrike_Jump)
            {
                // The jump lasts 30 - 3 × difficulty frames, at least 12, and its last quarter
                // slows down. At difficulty 0 that is 30 frames with 7 of slowdown: the landing
                // animation starts on frame 19 and smoke appears from frame 23.
                int iJumpFrames;
                iJumpFrames = 30 - CAS.DifficultySetting * 3;
                if (iJumpFrames < 12)
                    iJumpFrames = 12;
                int iSlowdown = iJumpFrames / 4;
                if (iCounter == iJumpFrames - iSlowdown - 4)
                {
                    if (xOwner.byAnimationDirection == 1)
                        xOwner.xRenderComponent.SwitchAnimation(3);
                    else
                        xOwner.xRenderComponent.SwitchAnimation(13);
                }
                if (iCounter >= iJumpFrames - iSlowdown)
                {
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(
                        xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 6f, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    if (iCounter % 2 == 0)
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                }
                else
                    if (iCounter % 2 == 0)
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));

                // Progress is rebuilt from frame 0 every update. Normal frames add (1 / J) × (1 +
                // S / 2J), and slowdown frames add a share that falls linearly. For J = 30, S = 7:
                // 23 × 0.0372 ≈ 0.856 plus 4 × 0.0372 ≈ 0.149, about 1.005 by the end. On the last
                // frame the position is snapped to the exact target.
                float fProgress = 0;
                float fPartWithSlowdown = 1f / iJumpFrames;
                fPartWithSlowdown *= 1 + (iSlowdown / (float)iJumpFrames) / 2;
                for (int i = 0; i < iCounter; i++)
                {
                    if (i < (iJumpFrames) - iSlowdown)
                        fProgress += fPartWithSlowdown;
                    else
                        fProgress += fPartWithSlowdown * (1f - (i - ((iJumpFrames) - iSlowdown)) / (float)iSlowdown);
                }
                Vector2 v2NewPos = Vector2.Lerp(v2JumpStartLocation, v2FinalJumpTarget, fProgress);

                if (iCounter >= iJumpFrames)
                {
                    v2NewPos = v2FinalJumpTarget;
                    enCurrentAction = Action.PrepareForSwordStrike_Waiting;
                    iCounter = 0;
                    // The movement colliders, switched off at take-off, come back on landing.
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                }
                xOwner.xTransform.v2Pos = v2NewPos;
            }
            else if (enCurrentAction == Action.PrepareForSwordStrike_Waiting)
            {
                // The boss holds at the landing point for 30 - 3 × difficulty frames, at least 15.
                // A client also waits until it holds the server's landing point.
                int iWaitFrames = 30 - CAS.DifficultySetting * 3;
                if (iWaitFrames < 15)
                    iWaitFrames = 15;
                if (iCounter >= iWaitFrames && (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || bGottenTrueFinalJumpTargetAsClient))
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(byDirectionTowardsJumpTarget == 1 ? 4 : 14));

                    enCurrentAction = Action.SwordStrike_Dash;
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.SwordStrike_Dash)
            {
                // On dash frames 4 to 10, the boss slides from the landing point to the opposite
                // arena edge: (counter - 4) / 6 runs from 0 to 1. The hitbox is live from frame 4
                // until frame 10.
                if (iCounter >= 4 && iCounter <= 2 + 8)
                {
                    if (iCounter == 4)
                    {
                        if (xSwordAttackPhase != null) xSwordAttackPhase.UnregisterCurrent();
                        xSwordAttackPhase = new AttackPhase(xOwner);
                        xSwordAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
                        xSwordAttackPhase.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                        v2RandMoveDir = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                        Vector2 v2ColPos = v2RandMoveDir * 26 + new Vector2(0, -8);
                        // The hit sphere has a radius of 38 and sits 26 px ahead in the dash
                        // direction and 8 px up, following the boss's transform.
                        SphereCollider col = new SphereCollider(38, v2ColPos, xOwner.xTransform, 10000, xOwner);
                        xSwordAttackPhase.lxCurrentColliders.Add(col);
                        col.xAttackPhase = xSwordAttackPhase;
                        col.bIsLarge = false; col.bIsFlying = false;
                        xSwordAttackPhase.xStats.iBreakingPower = 9;
                        xSwordAttackPhase.xStats.fKnockBack = 20;
                        xSwordAttackPhase.xStats.v2SideKnockbackOverride = v2RandMoveDir * 0.7f;
                        xSwordAttackPhase.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
                        xSwordAttackPhase.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
                        xSwordAttackPhase.xStats.enAttackElement = AttackStats.Element.Neutral;
                        xSwordAttackPhase.xStats.enAttackType = AttackStats.Type.Physical;
                        xSwordAttackPhase.xStats.bKnockbackShieldRedistribution = false;
                        xSwordAttackPhase.xStats.bNonDamaging = xOwner.bNonDamaging;
                        xSwordAttackPhase.RegisterCurrent();
                    }
                    if (iCounter == 4 + 6)
                    {
                        if (xSwordAttackPhase != null) xSwordAttackPhase.UnregisterCurrent();
                    }
                    Vector2 v2TargetPosOfMove = v2FinalJumpTarget;
                    if (xOwner.byAnimationDirection == 1)
                        v2TargetPosOfMove.X = recHomeRectangle.Right;
                    else
                        v2TargetPosOfMove.X = recHomeRectangle.Left;

                    Vector2 v2OldPos = xOwner.xTransform.v2Pos;
                    xOwner.xTransform.v2Pos = Vector2.Lerp(v2FinalJumpTarget, v2TargetPosOfMove, (iCounter - 4) / 6f);

                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent,
                        Color.White, 0.03f, 0.4f, 0f));
                    //Smoke trail
                    for (int i = 0; i < 10; i++)
                    {
                        Vector2 v2StartPos = Vector2.Lerp(v2OldPos, xOwner.xTransform.v2Pos, i / 10f);
                        Program.game._EffectMaster_AddEffect(new SortedAnimated(v2StartPos + new Vector2(0, 3) + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 6f,
                            SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered,
                            Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = -20;
                    }
                }

                // The dash ends after 30 - 3 × difficulty frames, halved when an immediate dash is
                // next, with a minimum of 15. For example, difficulty 0 gives 30, or 15 before a
                // chained dash.
                int iNextWaitAmount = 30 - CAS.DifficultySetting * 3;
                if (lenActionQueue.Count > 0 && lenActionQueue[0] == Action.SwordStrike_Dash_Immediate)
                    iNextWaitAmount /= 2;

                if (iNextWaitAmount < 15)
                    iNextWaitAmount = 15;

                // Only the server ends the dash. Before an immediate dash, it skips the recovery
                // animation and instruction 3 and sets the counter to 30, so Chillin's cooldown is
                // already met on the next frame.
                if (iCounter >= iNextWaitAmount && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) //IMPORTANT. END DASH
                {
                    if (lenActionQueue.Count == 0 || lenActionQueue[0] != Action.SwordStrike_Dash_Immediate)
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(byDirectionTowardsJumpTarget == 1 ? 5 : 15));
                        iCounter = 0;
                        SendClientInstruction(3);
                    }
                    else
                    {
                        iCounter = 30; //Make ready for new animation immediately
                    }
                    enCurrentAction = Action.Chillin;

                }
            }
            else if (enCurrentAction == Action.Heal)
            {
                // The heal runs as 64 frames of wind-up (animation 50), then 50 frames of casting
                // (animation 51), then a return to Chillin with animation 52.
                if (sSubAction == "")
                {
                    if (iCounter >= 64)
                    {
                        sSubAction = "heal";
                        iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation(51);
                    }
                }
                else if (sSubAction == "heal")
                {
                    if (iCounter >= 50)
                    {
                        sSubAction = "";
                        enCurrentAction = Action.Chillin;
                        iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation(52);
                    }
                }
            }
            else if (enCurrentAction == Action.Teleport)
            {
                // On frame 41 the boss leaves a ghost image and appears at the target with a white
                // fade. On frame 56 the sub action decides the next state.
                if (iCounter == 41)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.LightGreen, 0.05f, 1f, 0f));
                    xOwner.xTransform.v2Pos = v2TargetTeleportLocation;
                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOwner.xRenderComponent, 20), true);
                }
                if (iCounter == 56)
                {
                    if (sSubAction == "prebullet")
                    {
                        enCurrentAction = Action.BulletHell;
                        xOwner.xRenderComponent.SwitchAnimation(60); //Winding up
                        iCounter = 0;
                        iBulletHellStage = 1;
                        sSubAction = "";
                    }
                    else if (sSubAction == "preicenova")
                    {
                        enCurrentAction = Action.Magic_Prepare;
                        sSubAction = "ice";
                        // Ice enters Magic_Prepare on frame 40, skipping the lightning trigger.
                        // Particles start at once, animation 22 plays on frame 90, and the cast
                        // starts on frame 130.
                        iCounter = 40;
                    }
                    else if (sSubAction == "throw")
                    {
                        enCurrentAction = Action.SwordThrow_RecoverSword;
                        iCounter = 0;
                    }
                    else
                    {
                        this.enCurrentAction = Action.Chillin;
                        iCounter = 0;
                    }
                }
            }
            else if (enCurrentAction == Action.Magic_Prepare)
            {
                // The first lightning round is created on preparation frame 40 by every peer,
                // using the shared seed.
                if (iCounter == 40)
                {
                    if (sSubAction == "lightning")
                    {
                        CreateLightningFiesta();
                    }
                }

                // Particle density rises over frames 30 to 90. Before 45, one frame in three gets
                // a particle; from 45, two in three; from 70, every frame.
                if (iCounter >= 30 && iCounter <= 90)
                {
                    int iParticlesSpawned = 0;
                    if (iCounter >= 70)
                        iParticlesSpawned = 2;
                    else if (iCounter >= 45)
                        iParticlesSpawned = 1;
                    if (iCounter % 3 <= iParticlesSpawned)
                    {
                        for (int i = 0; i < 1; i++)
                        {
                            float fRadius = 24f;
                            Vector2 v2Start = xOwner.xTransform.v2Pos + new Vector2(-22, -33);
                            Vector2 v2Dir = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                            // Each particle starts 24 px from a point up and to the left of the
                            // boss, at (-22, -33), and moves toward that point at 0.75 per frame.
                            // Its element look follows the sub action.
                            Vector2 v2Pos = v2Start - v2Dir * fRadius;
                            v2Dir *= 0.75f;
                            SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Ice;
                            if (sSubAction == "ice")
                                enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Ice;
                            else if (sSubAction == "lightning")
                                enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Air;
                            else if (sSubAction == "thorns")
                                enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Earth;
                            else if (sSubAction == "meteor")
                                enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Fire;

                            _Effect_MovingAnimated sA =
                                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos,
                                    enEffect, v2Dir, 32, 4, 1, RenderMaster.SubRenderLayer.AboveSorted));
                        }

                    }
                }
                if (iCounter >= 90 + 40)
                {
                    if (sSubAction == "ice")
                    {
                        xOwner.xRenderComponent.SwitchAnimation(27);
                        enCurrentAction = Action.Magic_Cast;
                        iCounter = 0;
                    }
                }
                else if (iCounter == 90)
                {
                    xOwner.xRenderComponent.SwitchAnimation(22);
                }

            }
            else if (enCurrentAction == Action.Magic_Cast)
            {
                // The cast ends after 120 frames (80 for lightning). The counter is then set to
                // -20, or -5 above the lowest difficulty, giving 50 or 25 idle frames before the
                // next Chillin decision.
                if (iCounter >= 120 || (iCounter >= 80 && sSubAction == "lightning"))
                {
                    if (sSubAction == "meteor")
                        xOwner.xRenderComponent.SwitchAnimation(31);
                    else if (sSubAction == "thorns")
                        xOwner.xRenderComponent.SwitchAnimation(41);
                    else if (sSubAction == "lightning")
                        xOwner.xRenderComponent.SwitchAnimation(36);
                    else if (sSubAction == "ice")
                        xOwner.xRenderComponent.SwitchAnimation(28);
                    iCounter = -20;
                    if (CAS.DifficultySetting > 0)
                        iCounter = -5;
                    sSubAction = "";
                    enCurrentAction = Action.Chillin;
                }
            }
            else if (enCurrentAction == Action.BulletHell)
            {
                // Clients only keep the lowered height. The stage clock and all bullets are driven
                // by the server.
                xOwner.xRenderComponent.fVirtualHeight = -7;

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                if (iBulletHellStage == 1)
                {
                    if (iCounter == 68)
                    {
                        iBulletHellStage++;
                        iCounter = 0;
                    }
                }
                else if (iBulletHellStage == 2)
                {
                    // A ring fires every 80 frames (65 on the harder settings). The counter
                    // restarts at 0 and is incremented before this check, so rings come at M, 2M,
                    // 3M and 4M, alternating direction -1, 1, -1, 1. The stage ends at 4M, or 4M +
                    // 2 on the harder settings.
                    int iModulo = 80;
                    if (CAS.DifficultySetting > 0)
                        iModulo -= 15;

                    if (iCounter % iModulo == 0)
                    {
                        ushort iFired;
                        CreateCircleWithHole(iBulletHellSpellID, iCounter % (iModulo * 2) == iModulo ? -1 : 1, out iFired);
                        iBulletHellSpellID += iFired;
                    }

                    if (iCounter >= iModulo * 4 + (CAS.DifficultySetting > 0 ? 2 : 0))
                    {
                        iBulletHellStage++;
                        iCounter = 0;
                    }
                }
                else if (iBulletHellStage == 3)
                {
                    // Same ring rhythm every 110 frames (85 on the harder settings), each ring
                    // joined by a slowing mega bullet toward the side that matches the ring's
                    // direction.
                    int iModulo = 110;
                    if (CAS.DifficultySetting > 0)
                        iModulo -= 25;
                    if (iCounter % iModulo == 0)
                    {
                        int iDir;
                        ushort iFired;
                        CreateCircleWithHole(iBulletHellSpellID, iDir = iCounter % (iModulo * 2) == iModulo ? -1 : 1, out iFired);
                        iBulletHellSpellID += iFired;
                        if (iDir != -1)
                            FireMegaBullet(new Vector2(0.7f, 0.3f), 2f, 0.97f, 120);
                        else
                            FireMegaBullet(new Vector2(-0.7f, 0.3f), 2f, 0.97f, 120);
                    }
                    if (iCounter >= iModulo * 4 + (CAS.DifficultySetting > 0 ? 2 : 0))
                    {
                        iBulletHellStage++;
                        iCounter = 0;
                    }
                }
                else if (iBulletHellStage == 4)
                {
                    // Rings every 110 frames (95 on the harder settings), each joined by a bullet
                    // that spawns homing shots and a flatter, faster mega bullet.
                    int iModulo = 110;
                    if (CAS.DifficultySetting > 0)
                        iModulo -= 15;
                    if (iCounter % iModulo == 0)
                    {
                        int iDir;
                        ushort iFired;
                        CreateCircleWithHole(iBulletHellSpellID, iDir = iCounter % (iModulo * 2) == iModulo ? -1 : 1, out iFired);
                        iBulletHellSpellID += iFired;
                        if (iDir != -1)
                            FireMegaBullet_SpawnsHoming(new Vector2(0.7f, 0.3f), 2f, 0.97f, 60);
                        else
                            FireMegaBullet_SpawnsHoming(new Vector2(-0.7f, 0.3f), 2f, 0.97f, 60);

                        if (iDir != -1)
                            FireMegaBullet(new Vector2(1.5f, 0.2f), 2f, 0.97f, 120);
                        else
                            FireMegaBullet(new Vector2(-1.5f, 0.2f), 2f, 0.97f, 120);
                    }
                    if (iCounter >= iModulo * 4 + (CAS.DifficultySetting > 0 ? 2 : 0))
                    {
                        iBulletHellStage++;
                        iCounter = 0;
                    }
                }
                else
                {
                    // After 60 more frames the sequence ends. The counter is set to -90, or -70 on
                    // the harder settings, and instruction 40 brings clients back to Chillin.
                    if (iCounter >= 60)
                    {
                        enCurrentAction = Action.Chillin;
                        this.iCounter = -90;
                        if (CAS.DifficultySetting > 0)
                            this.iCounter = -70;
                        xOwner.xRenderComponent.SwitchAnimation(62);
                        xOwner.xRenderComponent.fVirtualHeight = 0f;
                        SendClientInstruction(40);
                    }
                }
            }
            else if (enCurrentAction == Action.SwordThrow_Prepare)
            {
                // The aim phase lasts 85 - 3 × difficulty frames, at least 20. On that frame the
                // marker's current position becomes the throw point. iModulo2 ends up equal to
                // iModulo, so the throw starts on the same frame.
                int iModulo = 85 - CAS.DifficultySetting * 3;
                if (iModulo < 20)
                    iModulo = 20;
                int iModulo2 = iModulo + (30 - CAS.DifficultySetting * 3); //On top of that frames from another action
                iModulo2 = iModulo;

                if (iCounter == iModulo)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        v2SwordThrowPos = xMarkForSwordThrow.xTransform.v2Pos;
                        SortedAnimated saSA = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2SwordThrowPos,
                            SortedAnimated.SortedAnimatedEffects.Targeting_TimingCircle_BlueBig, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                        saSA.xRenderComponent.AsAnimated().GetCurrentAnimation().fInnateTimeWarp = 3.6f;

                        SendClientInstruction(12, new float[] { xMarkForSwordThrow.xTransform.v2Pos.X, xMarkForSwordThrow.xTransform.v2Pos.Y });
                    }
                }

                if (iCounter >= iModulo2 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    if (xOwner.xTransform.v2Pos.X < recHomeRectangle.Center.X)
                        xOwner.xRenderComponent.SwitchAnimation(72);
                    else
                        xOwner.xRenderComponent.SwitchAnimation(77);

                    enCurrentAction = Action.SwordThrow_Throw;
                    iCounter = 0;
                    SendClientInstruction(13);
                }
            }
            else if (enCurrentAction == Action.SwordThrow_Throw)
            {
                // On throw frame 60 the server teleports the boss past the sword. From the sword
                // it steps 15 px at a time along the line from the sword to the target's current
                // position until it leaves the home rectangle, then steps back once. For example,
                // a sword at X 100 moving left ends up within 15 px of the left edge.
                if (iCounter == 60)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        enCurrentAction = Action.SwordThrow_RecoverSword;
                        iCounter = 0;
                        Vector2 v2PartnerPos = xTargetForJump.xTransform.v2Pos; //Original target pos
                        Vector2 v2Dir = Utility.Normalize(v2PartnerPos - xThrownSword.xTransform.v2Pos); //Direction from sword to original target pos

                        //Step 1. Teleport to a position behind the swords end point to where it will be when it has had time to fly (or more)
                        //Essentially: Path the direction of the sword (the direction the player was at when thrown - a straight line towards the same direction)
                        //From there keep following the direction until you've hit the edge of the cage
                        //Teleport to there (or a little short) and then start the swing at the player.

                        Vector2 v2PotentialValidTeleportLocation = xThrownSword.xTransform.v2Pos + v2Dir;
                        while (recHomeRectangle.Contains(Utility.Vector2ToPoint(v2PotentialValidTeleportLocation)))
                            v2PotentialValidTeleportLocation += v2Dir * 15;
                        v2PotentialValidTeleportLocation -= v2Dir * 15;

                        v2TargetTeleportLocation = v2PotentialValidTeleportLocation;

                        //Teleport and make white flash
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.LightGreen, 0.05f, 1f, 0f));
                        xOwner.xTransform.v2Pos = v2TargetTeleportLocation;
                        Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOwner.xRenderComponent, 20), true);

                        SendClientInstruction(14, new float[] { v2TargetTeleportLocation.X, v2TargetTeleportLocation.Y });
                    }
                }
            }
            else if (enCurrentAction == Action.SwordThrow_RecoverSword)
            {
                // The recovery animation is set on the first frame, while the counter is still 1
                // or less.
                if (iCounter <= 1)
                    xOwner.xRenderComponent.SwitchAnimation(100);

                // The sword is called back after 40 - 5 × difficulty frames, at least 5, and the
                // sound plays 24 frames earlier. For example, difficulty 0 gives the sound on
                // frame 16 and the recall on frame 40. At difficulty 4 or higher the sound frame
                // is negative, so it never plays.
                int iModulo = 40 - CAS.DifficultySetting * 5;
                if (iModulo < 5)
                    iModulo = 5;
                if (iCounter == iModulo - 24)
                {
                    Program.game.xSoundSystem.PlayCue("ZhamlaBattle_ThrowRetrieve", xThrownSword.xTransform);
                }
                if (iCounter == iModulo)
                {
                    xThrownSword.CallBackSword(xOwner.xTransform.v2Pos);
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xMarkForSwordThrow.xRenderComponent, 30, xMarkForSwordThrow, 1f, 0f), true);
                }
                // The catch animation starts once the sword is within velocity × 12 of the boss,
                // which is 144 px at velocity 12. IgnoreIfPlaying keeps it from restarting every
                // frame.
                if (iCounter >= iModulo && Vector2.Distance(xThrownSword.xTransform.v2Pos, xOwner.xTransform.v2Pos) < xThrownSword.fVelocity * 4 * 3)
                {
                    xOwner.xRenderComponent.SwitchAnimation(79, Animation.CancelOptions.IgnoreIfPlaying);
                }

                // The throw ends as soon as the sword instance is gone or flagged for destruction.
                if (xThrownSword == null || xThrownSword.bToBeDestroyed)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                }

            }
            else if (enCurrentAction == Action.Defeated)
            {
                // On frame 15 the boss teleports to a fixed position. On frame 30 it plays the
                // seal animation, attaches a ground seal effect that follows it, registers that
                // effect as the named entity "ostron" and shakes the camera.
                if (iCounter == 15)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.LightGreen, 0.05f, 1f, 0f));
                    xOwner.xTransform.v2Pos = new Vector2(236, 10324);
                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOwner.xRenderComponent, 20), true);
                }
                if (iCounter == 30)
                {
                    xOwner.xRenderComponent.SwitchAnimation(110);

                    SortedAnimated saGroundSeal = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos,
                        SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_GroundSeal, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    saGroundSeal.xRenderComponent.xTransform = xOwner.xTransform;

                    Program.game.xLevelMaster.dsxNamedEntities["ostron"] = saGroundSeal;

                    Program.game.xCamera.SetShake(40);
                }
            }
        }
        /// <summary>
        /// Fires half a ring. Sixty angles are spaced 6° apart, but only those from 0 to π are
        /// kept, which is indexes 0 to 30. Bullets are skipped inside a hole that starts at a
        /// random angle in [π/4, 3π/4), shifted by -iDir × π/4, and is π/8 wide (π/16 on the harder
        /// settings), roughly 3 or 1 bullets. IDs are used in sequence, and the count is returned
        /// so the caller can advance its ID.
        /// </summary>
        public void CreateCircleWithHole(ushort iStartID, int iDir, out ushort iFiredBullets)
        {
            BulletPangEffect();
            iFiredBullets = 0;
            float fHoleStart = (float)randBulletHell.NextDouble() * MathHelper.PiOver2 + MathHelper.PiOver4;
            float fHoleWidth = MathHelper.TwoPi / 16f;
            if (CAS.DifficultySetting > 0)
                fHoleWidth /= 2f;
            int iBullets = 60;
            fHoleStart += MathHelper.PiOver4 * -iDir;
            for (int i = 0; i < iBullets; i++)
            {
                float fAngle = i / (float)iBullets * MathHelper.TwoPi;
                if (fAngle >= fHoleStart && fAngle < fHoleStart + fHoleWidth)
                    continue;
                if (fAngle > MathHelper.Pi)
                    continue;
                // Each bullet's start rotation is shifted by 0.15π - π/4 = -0.1π. It rotates at
                // 0.005 per frame in direction iDir, moves outward at speed 1, and is destroyed at
                // 600.
                _EnemySpells_GenericOrbitBullet xBullet = FireOrbitBullet(iStartID++, iDir, fAngle + MathHelper.Pi * 0.15f - MathHelper.PiOver4, 0.005f, 1f);
                xBullet.iDestroyAt = 600;
                iFiredBullets++;
            }
        }
        /// <summary>
        /// Creates an orbit bullet 21 px above the boss under the given ID. The orbit settings go
        /// both into the creation parameters and onto the instance. It has a radius of 3, hits
        /// players and neutrals for 50 + 6 per difficulty step, and only activates inside the home
        /// rectangle.
        /// </summary>
        public _EnemySpells_GenericOrbitBullet FireOrbitBullet(ushort iID, int iRotDir, float fRotStart, float fRotVelocity, float fDistanceVelocity)
        {
            Vector2 v2ColliderPos = xOwner.xTransform.v2Pos + new Vector2(0, -21);

            _EnemySpells_GenericOrbitBullet xBullet = (_EnemySpells_GenericOrbitBullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(iID, SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiming_GenericOrbitBullet,
                xOwner, v2ColliderPos, true, new float[] { iRotDir, fRotStart, fRotVelocity, 0, fDistanceVelocity, v2ColliderPos.X, v2ColliderPos.Y });
            xBullet.xSpellOwner = xOwner;
            xBullet.fCurRot = fRotStart;
            xBullet.iRotDir = iRotDir;
            xBullet.fRotSpeed = fRotVelocity;
            xBullet.fDistanceSpeed = fDistanceVelocity;
            xBullet.xOrbitTransform = new TransformComponent(v2ColliderPos);
            ((SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3f;
            xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            xBullet.xAttackPhasePlayer.xStats.fKnockBack = 10;
            xBullet.xAttackPhasePlayer.xStats.iBaseDamage = 50 + Program.game._Enemy_GetDifficultyModifier() * 6;
            xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            xBullet.recOnlyActivateWithin = recHomeRectangle;

            // The environment attack phase is unregistered, so orbit bullets only hit through the
            // player phase.
            xBullet.xAttackPhaseEnvironment.UnregisterCurrent();

            xBullet.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);

            return xBullet;
        }
        /// <summary>
        /// Server only. Creates a mega bullet 25 px above the boss that hits players and neutrals
        /// for 150 + 8 per difficulty step with knockback 50. Dynamic environment is excluded from
        /// its hits, and it disappears at iSurviveTime.
        /// </summary>
        public void FireMegaBullet(Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            Vector2 v2ColliderPos = xOwner.xTransform.v2Pos + new Vector2(0, -25);

            _EnemySpells_GundamMegabullet xBullet = (_EnemySpells_GundamMegabullet)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_GundamMegabullet,
                xOwner, v2ColliderPos, true, new float[] { fVelocity, fAcceleration });
            xBullet.xSpellOwner = xOwner;
            xBullet.fVelocity = fVelocity;
            xBullet.v2Direction = v2Direction;
            ((SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3f;
            xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            xBullet.xAttackPhasePlayer.xStats.fKnockBack = 50;
            xBullet.xAttackPhasePlayer.xStats.iBaseDamage = 150 + Program.game._Enemy_GetDifficultyModifier() * 8;
            xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            xBullet.iDestroyAt = iSurviveTime;
            xBullet.fAcceleration = fAcceleration;
            xBullet.bHitDynamic = false;
            xBullet.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);
            xBullet.recOnlyActivateWithin = recHomeRectangle;

            xBullet.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }

        /// <summary>
        /// Server only. Works like FireMegaBullet, but also picks a random player and passes that
        /// player's number in the creation parameters, so clients know who the spawned homing shots
        /// chase.
        /// </summary>
        public void FireMegaBullet_SpawnsHoming(Vector2 v2Direction, float fVelocity, float fAcceleration, int iSurviveTime)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            Vector2 v2ColliderPos = xOwner.xTransform.v2Pos + new Vector2(0, -25);

            PlayerView xDedication = Program.game._Players_GetRandomPlayer(true, CAS.RandomInLogic);

            _EnemySpells_GundamMegabullet_SpawnsHoming xBullet = (_EnemySpells_GundamMegabullet_SpawnsHoming)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_GundamMegabullet_SpawnsHoming,
                xOwner, v2ColliderPos, true, new float[] { fVelocity, fAcceleration, xDedication.xEntity.byPlayerNumberOnServer });
            xBullet.xPlayerToTarget = xDedication;
            xBullet.xSpellOwner = xOwner;
            xBullet.fVelocity = fVelocity;
            xBullet.v2Direction = v2Direction;
            ((SphereCollider)xBullet.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 3f;
            xBullet.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = 1;
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xBullet.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            xBullet.xAttackPhasePlayer.xStats.fKnockBack = 50;
            xBullet.xAttackPhasePlayer.xStats.iBaseDamage = 150 + Program.game._Enemy_GetDifficultyModifier() * 8;
            xBullet.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            xBullet.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xBullet.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            xBullet.iDestroyAt = iSurviveTime;
            xBullet.fAcceleration = fAcceleration;
            xBullet.recOnlyActivateWithin = recHomeRectangle;

            xBullet.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xBullet.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }
        #endregion
    }
}
