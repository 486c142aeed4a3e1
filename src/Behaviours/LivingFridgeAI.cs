/*
 * Drives a jumping enemy through a frame-counted state machine: OnUpdate advances enCurrentAction,
 * and animation callbacks fire the takeoff, mid-air and landing steps of normal jumps and super
 * jumps. On a server or in single player the AI picks targets and actions and sends them to
 * clients as InstructionsFromServerIDs codes and ActionChange messages, which clients replay in
 * InstructionsFromServer and OnAdvancedNetworkMessage. iCounter is shared by every state and reset
 * on most transitions; a negative value with sSubAction "Wait" delays the next state. Super-jump
 * landings spend blocks of spell and dynamic-environment IDs and a random seed that the server
 * sends with the SuperJump code, so clients build matching tremors.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Watchers;

namespace Behaviours
{
    /// <summary>
    /// Holds one enemy's AI state; all fields belong to the single owner passed to the constructor
    /// and are read and written each frame by OnUpdate and the callbacks below.
    /// </summary>
    public class LivingFridgeAI : EnemyBehaviour
    {
        /// <summary>
        /// States handled by OnUpdate; the int value of a state is what SendAction writes and
        /// OnAdvancedNetworkMessage casts back, so reordering members changes what clients decode.
        /// </summary>
        public enum Action
        {
            Sleeping,
            Chillin,
            Walkin,
            JumpPrepare,
            JumpTraveling,
            JumpWaitForAttack,
            JumpAttack,
            SuperJumpPrepare,
            SuperJumpTraveling,
            SuperJumpWaitForAttack,
            SuperJumpAttack,
            TakingDamage,
            SpecialAttack,
            IntroJump
        }

        /// <summary>
        /// Codes sent with SendClientInstruction and dispatched in InstructionsFromServer; Kill is
        /// 0, which is why Kill can send the literal 0.
        /// </summary>
        private enum InstructionsFromServerIDs : byte
        {
            Kill = 0,
            PreAerialContact = 1,
            StartAerialContact = 2,
            Jump = 3,
            PreJump = 4,
            SuperJump = 5,
            ExplodeAtDeath = 6
        }

        /// <summary>
        /// First byte of every advanced message; OnAdvancedNetworkMessage branches on it before
        /// reading the rest of the payload.
        /// </summary>
        private enum AdvancedMessageHeader : byte
        {
            TargetChange = 0,
            ActionChange = 1
        }

        /// <summary>
        /// Updates since the last state change, incremented at the top of OnUpdate; states compare
        /// it to thresholds, and a negative value combined with sSubAction "Wait" holds the AI
        /// still until it climbs back to zero.
        /// </summary>
        public int iCounter;
        private int iNextHardUpdate;

        // Movement

        public Action enCurrentAction = Action.Chillin;
        /// <summary>
        /// Cleared by OnHitByAttack unless bGonnaDie is set.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        private Item xTargetItem = null;
        public string sSubAction = "";
        /// <summary>
        /// Once true, OnUpdate still advances the counters but returns before any state logic runs.
        /// </summary>
        private bool bGonnaDie = false;
        /// <summary>
        /// Set to the owner's position when Kill or InstaKill runs.
        /// </summary>
        public Vector2 v2PositionAtLastSmokeSpawn = Vector2.Zero;
        /// <summary>
        /// First dynamic-environment ID handed to the tremors; CreateShockwaves advances it by 30
        /// per tremor, so each tremor gets its own block of 30 IDs.
        /// </summary>
        private ushort iTremorDynamicIDStart = 0;
        /// <summary>
        /// Collider layer bits Kill applies to the owner after death.
        /// </summary>
        public int ibitColliderLayerChangeAtDeath = 1;
        private int iCurrentSpeed = 0;

        public Vector2 v2FallDownAt = Vector2.Zero;

        /// <summary>
        /// Origin and target of the current jump; the travelling states move the owner by one
        /// twenty-fourth of the difference each update, so after 24 steps it sits on the target.
        /// </summary>
        private Vector2 v2JumpOrigin = Vector2.Zero;
        private Vector2 v2JumpTarget = Vector2.Zero;

        /// <summary>
        /// Set by Kill and InstaKill; OnUpdate returns at once while it is true, so the counters
        /// stop too.
        /// </summary>
        public bool bIncapacitated = false;

        /// <summary>
        /// Seeds each tremor in CreateShockwaves; the server and clients rebuild it from the same
        /// transmitted seed so their sequences agree.
        /// </summary>
        Random randIceTremors = new Random();

        /// <summary>
        /// Shrinks the normal jump range in OnAnimationCallback (difficulty step 5 instead of 15).
        /// </summary>
        public bool bSpawnedFromMimic = false;

        /// <summary>
        /// When set, the next normal landing gives xBag instruction 4 instead of making ice and
        /// snowflakes, and then clears itself, so it affects one landing only.
        /// </summary>
        public bool bCrushTableOnJump = false;
        /// <summary>
        /// In this mode Kill only explodes and destroys the owner, super jumps land on the spot,
        /// and the super-jump cooldown in Chillin is ignored.
        /// </summary>
        public bool bDojoVersion = false;

        /// <summary>
        /// Starts Sleeping, so OnUpdate plays the going-to-sleep and wake-up timings before the
        /// first attack unless SpecialConditionsOnSpawn changes the state.
        /// </summary>
        public LivingFridgeAI(Enemy xEnemy)
        {
            enCurrentAction = Action.Sleeping;
            xOwner = xEnemy;
            // The owner's server synch flag is off; clients move the fridge themselves from the
            // jump targets sent with the Jump and SuperJump codes.
            xOwner.bEnableNetworkSynch_Server = false;

            // In RogueLike mode the aggro radius is raised to 1000, the same value MakeAgressive
            // sets.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000;
            }
        }

        /// <summary>
        /// Unregisters the owner's regular HP render component as soon as the enemy is created.
        /// </summary>
        public override void OnCreation()
        {
            xOwner.rcRegularHPRenderComponent.Unregister();
        }

        /// <summary>
        /// Widens the target search radius used in Chillin and in the super-jump retarget taunt
        /// check.
        /// </summary>
        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        /// <summary>
        /// Besides the base handling, locks onto the taunting actor at once instead of waiting for
        /// the next Chillin retarget.
        /// </summary>
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            xPlayerLockedOnto = xTauntSource;
        }

        /// <summary>
        /// Replaces the default death handling with Kill.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            Kill();
        }

        public bool bIsMoving = false;

        public SoundSystem.CueWrapper cuePushingSound = null;

        /// <summary>
        /// Puts the fridge into its defeated state; it runs on the server through OnDeathOverride
        /// and on clients through the Kill code, and branches on the network role for the parts
        /// only one side should do.
        /// </summary>
        public void Kill()
        {
            // The dojo variant skips the defeated pose entirely: clients are told to explode as
            // well, and the owner is flagged for destruction.
            if (bDojoVersion)
            {
                SendClientInstruction((byte)InstructionsFromServerIDs.ExplodeAtDeath);
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xOwner.bToBeDestroyed = true;
                return;
            }

            // Switches to animation 9 and sets bIncapacitated, so OnUpdate stops from the next
            // frame.
            xOwner.xRenderComponent.SwitchAnimation(9);
            bIncapacitated = true;

            // With combat colliders off it can no longer be hit; the movement box is then moved up
            // 4 and grown by 8 in height and 18 in width, so a box of 20 by 10 becomes 38 by 18.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            (xOwner.xCollisionComponent.xMovementCollider as BoxCollider).xLocalTransform.v2Pos.Y -= 4;
            (xOwner.xCollisionComponent.xMovementCollider as BoxCollider).iHeight += 8;
            (xOwner.xCollisionComponent.xMovementCollider as BoxCollider).iWidth += 18;
            // The layer change comes before the group switch below, so whichever groups stay
            // active use the death layer.
            xOwner.xCollisionComponent.ChangeColliderLayer(ibitColliderLayerChangeAtDeath);
            v2PositionAtLastSmokeSpawn = xOwner.xTransform.v2Pos;
            xOwner.bDefeated = true;
            // In RogueLike every collider group is switched off; elsewhere the movement group is
            // reactivated so the defeated fridge still blocks movement.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            else xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);

            // Only the server broadcasts; clients reach Kill through InstructionsFromServer, so
            // they never send it back.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(0);
            }

            // On clients the owner's movement speed is set to 1 after death.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                xOwner.xBaseStats.fMovementSpeed = 1f;
            }
        }

        /// <summary>
        /// Same defeated state as Kill with animation 99, but without the collider resize, layer
        /// change or network message, and the movement group is always reactivated.
        /// </summary>
        public void InstaKill()
        {
            xOwner.xRenderComponent.SwitchAnimation(99);
            bIncapacitated = true;

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.bDefeated = true;
            xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);

            v2PositionAtLastSmokeSpawn = xOwner.xTransform.v2Pos;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                xOwner.xBaseStats.fMovementSpeed = 1f;
            }
        }

        /// <summary>
        /// Multiplies max HP by 0.6 + 0.4 per player and refills HP: one player keeps 1.0x, two
        /// give 1.4x (1000 becomes 1400), four give 2.2x.
        /// </summary>
        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iBaseMaxHP * (0.6f + 0.4f * iNumberOfPlayers));
            xOwner.xBaseStats.iHP = xOwner.xBaseStats.iBaseMaxHP;
        }

        /// <summary>
        /// Clears sSubAction with every state change so a leftover "Wait" cannot hold the new
        /// state.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Server-only; the write order of byte header, int action, string sub-action and bool
        /// reset must match the reads in OnAdvancedNetworkMessage.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage(false);
                msg.Write((byte)AdvancedMessageHeader.ActionChange);
                msg.Write((int)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);
                SendMessage(msg);
            }
        }

        /// <summary>
        /// A first value of 1 starts the fridge awake in Chillin with animation 2; an empty array
        /// or any other value leaves it Sleeping.
        /// </summary>
        public override void SpecialConditionsOnSpawn(float[] afValues)
        {
            // Special Intro
            if (afValues.Length > 0)
            {
                if (afValues[0] == 1)
                {
                    xOwner.xRenderComponent.SwitchAnimation(2);
                    enCurrentAction = Action.Chillin;
                }
            }
        }

        /// <summary>
        /// For an unshielded hit with effects on, spawns a hit effect at the impact point, raises
        /// it by the fridge's own virtual height, and attaches it to the victim's transform with a
        /// 10-unit upward offset so it follows the victim.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded && Program.game.bEffectsOn)
            {
                IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

                xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }

        /// <summary>
        /// Client-side replay of server codes; each branch mirrors the matching server step so
        /// animation, state and iCounter line up.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == (byte)InstructionsFromServerIDs.Kill)
            {
                Kill();
            }

            if (byInstructionID == (byte)InstructionsFromServerIDs.PreAerialContact)
            {
                enCurrentAction = Action.SuperJumpPrepare;
                iCounter = 0;
                xOwner.xRenderComponent.SwitchAnimation(6);
            }

            if (byInstructionID == (byte)InstructionsFromServerIDs.StartAerialContact)
            {
                xOwner.xRenderComponent.SwitchAnimation(10);
            }

            if (byInstructionID == (byte)InstructionsFromServerIDs.Jump)
            {
                enCurrentAction = Action.JumpTraveling;
                iCounter = 0;
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xOwner.xRenderComponent.SwitchAnimation(4);
                v2JumpOrigin = xOwner.xTransform.v2Pos;
                // afParams 0 and 1 carry the target, but the origin is the client's own current
                // position, so the 24-step travel also corrects any drift from the server.
                v2JumpTarget = new Vector2(afParams[0], afParams[1]);
                // Extra update frames OnClientUpdate runs to catch up with the server: 80% of the
                // client delay for a jump and the full delay for a super jump.
                iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 0.8f);
            }

            if (byInstructionID == (byte)InstructionsFromServerIDs.PreJump)
            {
                enCurrentAction = Action.JumpPrepare;
                iCounter = 0;
                xOwner.xRenderComponent.SwitchAnimation(3);
            }

            if (byInstructionID == (byte)InstructionsFromServerIDs.SuperJump)
            {
                enCurrentAction = Action.SuperJumpTraveling;
                iCounter = 0;
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

                // Rebuilding the Random from the server's seed and taking the same dynamic ID
                // start keeps the client's tremors in step with the server's; afParams 2 to 4
                // carry integer IDs and the seed, which a float holds exactly at these sizes.
                randIceTremors = new Random((int)afParams[3]);
                iTremorDynamicIDStart = (ushort)afParams[4];

                xOwner.xRenderComponent.SwitchAnimation(7);
                v2JumpOrigin = xOwner.xTransform.v2Pos;
                v2JumpTarget = new Vector2(afParams[0], afParams[1]);
                // Stored for the landing callback, which hands it to CreateShockwaves.
                iShockwaveSpellID = (ushort)afParams[2];
                iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 1f);
            }


            if (byInstructionID == (byte)InstructionsFromServerIDs.ExplodeAtDeath)
            {
                Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xOwner.bToBeDestroyed = true;
            }

        }

        /// <summary>
        /// Reads must follow the header written by the sender; for ActionChange that is the order
        /// used in SendAction.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byMessageCode = msg.ReadByte();
            if (byMessageCode == (byte)AdvancedMessageHeader.TargetChange)
            {
                // A null target sends the client back to Chillin with a fresh counter.
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            if (byMessageCode == (byte)AdvancedMessageHeader.ActionChange)
            {
                // ChangeAction clears sSubAction, and the next read then replaces it with the
                // sub-action the server sent.
                Action enActToSwitchTo = (Action)msg.ReadInt32();
                ChangeAction(enActToSwitchTo);
                sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                    iCounter = 0;
            }
        }

        /// <summary>
        /// Clears the random move direction before base hit handling, unless bGonnaDie is set.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (!bGonnaDie)
                v2RandMoveDir = Vector2.Zero;
            base.OnHitByAttack(xAtColData, xAtPhase);
        }

        /// <summary>
        /// Optional fight controller; when set it gets numbered instructions at jump phases and
        /// collects the ice effects.
        /// </summary>
        public Bagmen.GhostShip_F2_KitchenFightBagman xBag = null;

        /// <summary>
        /// Animation events carry two values: the first picks the move (1 super jump, 0 jump, 2
        /// back to Chillin) and the second picks the phase (0 takeoff, 1 mid-air, 2 landing).
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Elite adds 3 here, while OnUpdate adds 4; with difficulty setting 1 and not elite
            // this gives 2.
            int iDifficulty = CAS.DifficultySetting + 1;
            if (bIsElite) iDifficulty += 3;

            // Super Jump and Ice Tremors
            if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // Super Jump (takeoff)
                if (xIns.xEvent.afAlterableValues[1] == 0)
                {
                    // Clients return because the server sends the SuperJump code with the target
                    // and IDs they need.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        return;

                    // Super jump reach: at iDifficulty 2 this is 70 + 40 = 110 units.
                    float fJumpRangeMax = 70 + iDifficulty * 20;

                    enCurrentAction = Action.SuperJumpTraveling;
                    iCounter = 0;
                    xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

                    if (xBag != null)
                    {
                        xBag.OnInstruction(2);
                    }

                    xOwner.xRenderComponent.SwitchAnimation(7);
                    v2JumpOrigin = xOwner.xTransform.v2Pos;

                    // In dojo mode the fridge lands where it took off.
                    if (bDojoVersion)
                    {
                        v2JumpTarget = xOwner.xTransform.v2Pos;
                    }
                    else
                    if (xPlayerLockedOnto == null)
                    {
                        // With no target it hops to a nearby spot: a random direction scaled by 25
                        // on each axis.
                        v2JumpTarget = xOwner.xTransform.v2Pos + new Vector2(25, 25) * Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                    }
                    else
                    {
                        // A target out of reach is replaced by the point at full range along the
                        // line to it; a player 200 away with a range of 110 gives a landing 110
                        // units toward them.
                        float fDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f));
                        if (fDistance > fJumpRangeMax)
                        {
                            Vector2 v2Direction = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                            v2JumpTarget = v2JumpOrigin + v2Direction * fJumpRangeMax;
                        }
                        else
                        {
                            v2JumpTarget = xPlayerLockedOnto.GetBelievedPosition(0.4f);
                        }
                    }

                    // Reserves spell IDs starting at the pool's current value: 5 on the lowest
                    // difficulty when not elite, 10 otherwise; CreateShockwaves then takes
                    // consecutive IDs from this start.
                    iShockwaveSpellID = ISpellInstance.iIDPool;

                    // The seed is drawn from the logic RNG and sent to clients so both sides seed
                    // randIceTremors the same way.
                    int iRandSeed = CAS.RandomInLogic.Next(10000);
                    randIceTremors = new Random(iRandSeed);
                    // Reserves 120 dynamic IDs (4 tremors × 30) on the lowest non-elite setting
                    // and 240 otherwise, covering the blocks CreateShockwaves hands out.
                    iTremorDynamicIDStart = DynamicEnvironment.iIDPool;
                    if (CAS.DifficultySetting == 0 && !bIsElite)
                        DynamicEnvironment.iIDPool += 120;
                    else
                        DynamicEnvironment.iIDPool += 120 * 2;

                    if (CAS.DifficultySetting == 0 && !bIsElite)
                        ISpellInstance.iIDPool += 5;
                    else
                        ISpellInstance.iIDPool += 10;

                    // Sends target, spell ID, seed and dynamic ID start in the order
                    // InstructionsFromServer reads them as afParams 0 to 4.
                    SendClientInstruction((byte)InstructionsFromServerIDs.SuperJump, v2JumpTarget.X, v2JumpTarget.Y, iShockwaveSpellID, iRandSeed, iTremorDynamicIDStart);

                }
                // Super Jump (travel)
                if (xIns.xEvent.afAlterableValues[1] == 1)
                {
                    // Only moves to waiting if OnUpdate has not already done so after 24 travel
                    // steps.
                    if (enCurrentAction == Action.SuperJumpTraveling)
                    {
                        enCurrentAction = Action.SuperJumpWaitForAttack;
                        iCounter = 0;
                    }
                }
                // Super Jump (the big one)
                if (xIns.xEvent.afAlterableValues[1] == 2)
                {
                    // Landing runs on every machine: colliders come back, then tremors and ice are
                    // created with the IDs and seed agreed at takeoff.
                    Program.game.xCamera.SetShake(50);
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);

                    CreateShockwaves(iShockwaveSpellID);
                    CreateIceBelow(true);

                    // Seven snowflake puffs in a 32 by 6 box around the feet, using the visual
                    // RNG, so they need not match across clients.
                    for (int i = 0; i < 7; i++)
                    {

                        _Effect_SnowFlakeAnimated sfa = Program.game._EffectMaster_AddEffect(
                            new _Effect_SnowFlakeAnimated(xOwner.xTransform.v2Pos + new Vector2(-16 + CAS.RandomInVisual.Next(32), -3 + CAS.RandomInVisual.Next(6)),
                            SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_SnowFlakeA, -1, 0.25f,
                            85 + CAS.RandomInVisual.Next(40), 0.2f, 30));
                        sfa.fRiseAtSpawn = 1 + (float)(CAS.RandomInVisual.NextDouble() * 1);
                        sfa.iFadeBeforeEnd = 12;
                        sfa.fRiseAtSpawnEndAtVelocity = 0.3f;
                        sfa.fRiseAtSpawnModifier = 0.95f;
                    }

                    // The server retargets the closest actor within 300, and a taunt source inside
                    // the aggro radius still overrides it.
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        float f;
                        xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, 300, out f);
                        if (xTauntSource != null)
                        {
                            if (Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                            {
                                xPlayerLockedOnto = xTauntSource;
                            }
                        }
                    }
                }
            }
            // Jumping
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // Jump Prepare
                if (xIns.xEvent.afAlterableValues[1] == 0)
                {
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        return;

                    // Normal jump reach: at iDifficulty 2 this is 50 + 30 = 80, or 50 + 10 = 60
                    // when spawned from a mimic.
                    float fJumpRangeMax = 50 + iDifficulty * 15;
                    if (bSpawnedFromMimic)
                    {
                        fJumpRangeMax = 50 + iDifficulty * 5;
                    }

                    xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                    if (xBag != null)
                    {
                        xBag.OnInstruction(0);
                    }

                    xOwner.xRenderComponent.SwitchAnimation(4);
                    v2JumpOrigin = xOwner.xTransform.v2Pos;

                    // The intro jump always heads for the fixed point (294, 220), whatever the
                    // target.
                    if (enCurrentAction == Action.IntroJump)
                    {
                        v2JumpTarget = new Vector2(294, 220);
                    }
                    else
                        if (xPlayerLockedOnto == null)
                    {
                        v2JumpTarget = xOwner.xTransform.v2Pos + new Vector2(25, 25) * Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                    }
                    else
                    {
                        float fDistance = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.4f));
                        if (fDistance > fJumpRangeMax)
                        {
                            Vector2 v2Direction = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos);
                            v2JumpTarget = v2JumpOrigin + v2Direction * fJumpRangeMax;
                        }
                        else
                        {
                            v2JumpTarget = xPlayerLockedOnto.GetBelievedPosition(0.4f);
                        }
                    }

                    // The state is set after the target is chosen, because the IntroJump check
                    // above reads the previous state.
                    enCurrentAction = Action.JumpTraveling;
                    iCounter = 0;

                    // Clients get only the target; they take their own position as the origin.
                    SendClientInstruction((byte)InstructionsFromServerIDs.Jump, v2JumpTarget.X, v2JumpTarget.Y);
                }
                // Jump Travel
                else if (xIns.xEvent.afAlterableValues[1] == 1)
                {
                    // As with the super jump, only advances if travel has not finished through
                    // OnUpdate.
                    if (enCurrentAction == Action.JumpTraveling)
                    {
                        enCurrentAction = Action.JumpWaitForAttack;
                        iCounter = 0;
                    }
                }
                // Jump Attack
                else if (xIns.xEvent.afAlterableValues[1] == 2)
                {
                    // Landing gives a smaller shake than the super jump and no shockwaves.
                    Program.game.xCamera.SetShake(30);
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);
                    if (bCrushTableOnJump)
                    {
                        xBag.OnInstruction(4);
                        bCrushTableOnJump = false;
                    }
                    else
                    {
                        CreateIceBelow(false);
                        for (int i = 0; i < 4; i++)
                        {
                            Vector2 v2SmokePos = xOwner.xTransform.v2Pos + new Vector2(-16 + CAS.RandomInVisual.Next(32), -3 + CAS.RandomInVisual.Next(6));

                            _Effect_SnowFlakeAnimated sfa = Program.game._EffectMaster_AddEffect(
                                new _Effect_SnowFlakeAnimated(v2SmokePos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_SnowFlakeA, -1, 0.25f, 85 + CAS.RandomInVisual.Next(40), 0.2f, 30));
                            sfa.fRiseAtSpawn = 1 + (float)(CAS.RandomInVisual.NextDouble() * 1);
                            sfa.iFadeBeforeEnd = 12;
                            sfa.fRiseAtSpawnEndAtVelocity = 0.3f;
                            sfa.fRiseAtSpawnModifier = 0.95f;
                        }
                    }
                }
            }

            // Ends the move immediately and resets the counter, so the Chillin countdown starts
            // over.
            if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                enCurrentAction = Action.Chillin;
                iCounter = 0;
            }
        }

        /// <summary>
        /// Frost visuals spawn on every machine; the slowing area is spawned only off-client and
        /// replicated with CreateInNetwork, so clients do not create a second one.
        /// </summary>
        public void CreateIceBelow(bool bSuperJump)
        {
            int iDurationOnGround = 300;
            // Centre of the patch, offset slightly from the owner's position.
            Vector2 v2Position = xOwner.xTransform.v2Pos + new Vector2(-1, -3);

            for (int i = 0; i < 4; i++)
            {
                // Four frost spots, each a random direction times up to 12 units from the centre,
                // drawn from the visual RNG.
                Vector2 v2Target = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 12 * (float)CAS.RandomInVisual.NextDouble() + v2Position;

                // Each spot gets an above-ground and a below-ground frost effect, each wrapped in
                // a PeriodicalAnimationSwitch given 2 and the 300-frame ground duration.
                IEntity frost1 = Program.game._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(v2Target, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded))
                    .xRenderComponent.AsAnimated(), 2, iDurationOnGround), true);


                IEntity frost2 = Program.game._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(v2Target, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded))
                    .xRenderComponent.AsAnimated(), 2, iDurationOnGround), true);


                // xBag keeps the switches so it can manage the ice later.
                if (xBag != null)
                {
                    xBag.lxIceAnimationSwitches.Add(frost1 as PeriodicalAnimationSwitch);
                    xBag.lxIceAnimationSwitches.Add(frost2 as PeriodicalAnimationSwitch);
                }
            }

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The debuff sphere has radius 18, uses the owner's current collider layers, and
                // lasts the same 300 frames as the visuals.
                SlipperySurface xDebuff = (SlipperySurface)Program.game._EntityMaster_AddDynamicEnvironment(DynamicEnvironmentCodex.ObjectTypes.IceDebuffArea, v2Position);
                xDebuff.colDebuffCollider = new SphereCollider(18, Vector2.Zero, xDebuff.xTransform, 0, xDebuff);
                xDebuff.colDebuffCollider.ibitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                xDebuff.iDeath = iDurationOnGround;

                xDebuff.CreateInNetwork();
            }
        }

        /// <summary>
        /// Spawns one ice tremor per direction with consecutive spell IDs from iSpellIDStart; the
        /// seeds come from randIceTremors and the dynamic ID blocks from iTremorDynamicIDStart,
        /// both set at takeoff, so the same sequence comes out on every machine.
        /// </summary>
        public void CreateShockwaves(ushort iSpellIDStart)
        {
            int iNumberOfSpells = 4;

            // Eight tremors on difficulty setting 3 or for elites, otherwise four.
            if (CAS.DifficultySetting == 3 || bIsElite)
            {
                iNumberOfSpells = 8;
            }

            for (int i = 0; i < iNumberOfSpells; i++)
            {
                Vector2 v2Dir = new Vector2(-1f, 0f);

                // Indices 0 to 3 are up, right, down and left (negative Y first), and 4 to 7 are
                // the normalized diagonals.
                if (i == 0) v2Dir = new Vector2(0, -1);
                else if (i == 1) v2Dir = new Vector2(1f, 0f);
                else if (i == 2) v2Dir = new Vector2(0f, 1f);
                else if (i == 3) v2Dir = new Vector2(-1f, 0f);
                else if (i == 4) v2Dir = Utility.Normalize(new Vector2(0.5f, 0.5f));
                else if (i == 5) v2Dir = Utility.Normalize(new Vector2(-0.5f, 0.5f));
                else if (i == 6) v2Dir = Utility.Normalize(new Vector2(0.5f, -0.5f));
                else v2Dir = Utility.Normalize(new Vector2(-0.5f, -0.5f));

                // Each tremor starts 29 units out from the fridge in its direction.
                Vector2 v2Target = xOwner.xTransform.v2Pos + v2Dir * 29;

                _EnemySpells_WinterElderIceTremor blizzZ = (_EnemySpells_WinterElderIceTremor)Program.game._EntityMaster_AddSpellInstance(
                    iSpellIDStart++,
                    SpellCodex.SpellTypes._WinterElderIceTremor, xOwner, v2Target, false);

                // Seed and dynamic ID block are taken in spawn order, so changing the loop order
                // changes which tremor gets which values.
                blizzZ.iRandSeed = randIceTremors.Next(1000);
                blizzZ.iDynamicIDPool = iTremorDynamicIDStart;
                iTremorDynamicIDStart += 30;

                if (xBag != null)
                {
                    // Tremors may not spawn inside xBag's current burn rectangle.
                    blizzZ.lrecCannotSpawnIn.Add(xBag.recCurrentBurn);
                }
                blizzZ.v2Dir = v2Dir;
                // Speed 8, spike damage equal to the owner's ATK, spawn offset up to 16, and
                // spikes that live 120 frames.
                blizzZ.fSpeed = 8f;
                blizzZ.iSpikeBaseDamage = xOwner.xBaseStats.iATK;
                blizzZ.fSpawnOffsetMax = 16;
                blizzZ.iSpikesLiveFor = 3 * 40;
            }
        }

        public override void OnClientUpdate()
        {
            OnUpdate();
            // While catching up on network delay, the client runs one extra update per frame,
            // rendering plus logic. bInCatchUpUpdate guards against re-entry so the extra step never nests.
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                xOwner.xRenderComponent.Update();
                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }

        /// <summary>
        /// First spell ID of the current super jump, set at takeoff (server) or from the SuperJump
        /// code (client).
        /// </summary>
        private ushort iShockwaveSpellID = 0;

        /// <summary>
        /// Total updates while active and able to act; used only for the super-jump cooldown.
        /// </summary>
        int iExistCounter = 0;

        /// <summary>
        /// Value of iExistCounter at the last super jump; starting at 0 means the first super jump
        /// cannot come before about 300 updates.
        /// </summary>
        int iLastSuperJumpAt = 0;

        /// <summary>
        /// Per-frame state machine; clients run it too, but they return early in Sleeping and
        /// Chillin so that only the server chooses new actions.
        /// </summary>
        public override void OnUpdate()
        {
            // Inactive or incapacitated fridges return before the counters advance, so timers
            // freeze.
            if (!bActive)
                return;
            if (bIncapacitated)
                return;
            // Counters advance before the bGonnaDie check, so they keep running while it holds the
            // rest.
            iCounter++;
            iNextHardUpdate--;
            iExistCounter++;

            if (bGonnaDie)
                return;

            // Holds every state while iCounter is negative; the update on which it reaches zero
            // clears the wait and carries on.
            if (sSubAction == "Wait")
            {
                if (iCounter >= 0)
                    sSubAction = "";
                else return;
            }

            // iDifficulty is difficulty setting + 1, plus 4 for elites.
            int iDifficulty = CAS.DifficultySetting + 1;
            if (bIsElite) iDifficulty += 4;

            // Sleeping
            if (enCurrentAction == Action.Sleeping)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                // Going to sleep:
                if (iCounter == 60)
                {
                    // Plays animation 1 at 60 updates and wakes into Chillin at 120.
                    xOwner.xRenderComponent.SwitchAnimation(1);
                }

                // Waking up:
                if (iCounter == 120)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                }
            }
            // Chillin
            else if (enCurrentAction == Action.Chillin)
            {
                // Only the server picks targets and starts jumps; clients follow through the codes
                // sent below.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return;

                float fDist;
                if (xPlayerLockedOnto == null)
                {
                    // The search runs only when there is no target, but a taunt source in range
                    // always replaces the current target.
                    xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, fAggroDistance, out fDist);
                }
                if (xTauntSource != null)
                {
                    if (Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                    {
                        xPlayerLockedOnto = xTauntSource;
                    }
                }


                // Chill time shrinks with difficulty: iDifficulty 2 waits 40 updates; an elite on
                // setting 3 (iDifficulty 8) waits 10.
                int iChillUntil = 50 - iDifficulty * 5;
                if (iCounter >= iChillUntil)
                {
                    // This evaluates to 300, the gap in updates required between super jumps.
                    int iExistCountDifference = Math.Max(300, 140);
                    // A super jump is chosen once more than 300 updates have passed since the last
                    // one, and always in dojo mode; otherwise a normal jump.
                    if (iLastSuperJumpAt < iExistCounter - iExistCountDifference || bDojoVersion)
                    {
                        SendClientInstruction((byte)InstructionsFromServerIDs.PreAerialContact);
                        enCurrentAction = Action.SuperJumpPrepare;
                        iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation(6);
                        iLastSuperJumpAt = iExistCounter;
                    }
                    else {
                        SendClientInstruction((byte)InstructionsFromServerIDs.PreJump);
                        enCurrentAction = Action.JumpPrepare;
                        iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation(3);
                    }
                    
                }
            }
            else if (enCurrentAction == Action.JumpTraveling)
            {
                // Moves one twenty-fourth of the jump vector per update; since iCounter is 0 at
                // takeoff and increments first, exactly 24 steps land on v2JumpTarget.
                Vector2 v2Direction = (v2JumpTarget - v2JumpOrigin) / 24;
                xOwner.xTransform.v2Pos += v2Direction;
                if (iCounter >= 24)
                {
                    enCurrentAction = Action.JumpWaitForAttack;
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.JumpWaitForAttack)
            {
                // Pause before the attack: 11 updates at iDifficulty 2, never less than 5
                // (iDifficulty 6 would give 3 and is raised to 5).
                int iWaitUntil = Math.Max(15 - iDifficulty * 2, 5);
                if (iCounter >= iWaitUntil)
                {
                    if (xBag != null)
                    {
                        xBag.OnInstruction(1);
                    }
                    enCurrentAction = Action.JumpAttack;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, 5);
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.JumpAttack)
            {
                if (iCounter >= 10)
                {
                    // Recovery wait: iWaitAfter is 5 per difficulty step, capped at 15, and
                    // iCounter starts at −10 + iWaitAfter; iDifficulty 1 gives −5, so "Wait" holds
                    // for 5 updates, while iDifficulty 2 or more gives 0 or above and ends the
                    // wait at once.
                    int iWaitAfter = 5 * iDifficulty;
                    if (iWaitAfter > 15)
                        iWaitAfter = 15;
                    enCurrentAction = Action.Chillin;
                    iCounter = -10 + iWaitAfter;
                    sSubAction = "Wait";
                }
            }
            else if (enCurrentAction == Action.SuperJumpTraveling)
            {
                // Same 24-step travel as the normal jump, toward the super-jump target.
                Vector2 v2Direction = (v2JumpTarget - v2JumpOrigin) / 24;
                xOwner.xTransform.v2Pos += v2Direction;
                if (iCounter >= 24)
                {
                    enCurrentAction = Action.SuperJumpWaitForAttack;
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.SuperJumpWaitForAttack)
            {
                // Same pre-attack pause formula as the normal jump.
                int iWaitUntil = Math.Max(15 - iDifficulty * 2, 5);
                if (iCounter >= iWaitUntil)
                {
                    if (xBag != null)
                    {
                        xBag.OnInstruction(3);
                    }
                    enCurrentAction = Action.SuperJumpAttack;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, 8);
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.SuperJumpAttack)
            {
                if (iCounter >= 10)
                {
                    enCurrentAction = Action.Chillin;
                    // After a super jump the fridge always waits 30 updates before its Chillin
                    // countdown begins.
                    iCounter = -30;
                    sSubAction = "Wait";
                }
            }
        }
    }
}
