/*
 * Drives a small enemy that moves only by hopping. JumpTo starts each hop: it records the start
 * and the target, picks a directional animation and broadcasts the hop to clients. OnUpdate then
 * interpolates the position over a fixed window of counter frames. When a hop's animation loop
 * ends, OnAnimationCallback picks the next hop: along a shared list of preset targets, toward a
 * catch-mode player, or a small random jitter once dying. Copies form a chain through Recall and
 * PerpetuateFastJump, and numbered server instructions are replayed on clients, which predict
 * toward a local target and blend into the server's. Killing it starts a 100-update countdown that
 * ends in an explosion and four or eight linear shockwaves whose spell IDs are reserved in Kill.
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
    /// Per-enemy behaviour bound to xOwner; instances spawned from one another are linked through
    /// xNextInJumpChain and xParentInJumpChain and share one route list.
    /// </summary>
    public class MiniBounceEyeAI : EnemyBehaviour
    {
        #region Enums
        /// <summary>
        /// Chillin waits until iCounter climbs back to 0 and then looks for a target; Walkin is an
        /// active hop interpolated in OnUpdate.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage
        }
        #endregion

        #region Members

        /// <summary>
        /// Reset to 0 at the start of every hop and incremented once per OnUpdate; negative values
        /// act as a pause, e.g. -60 gives 60 updates before Chillin acts again.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Raised to 1000 in rogue-like mode or by MakeAgressive, and to at least 500 once the
        /// enemy is hit.
        /// </summary>
        public float fFurthestAllowedDistance = 140; // Distance to the player beyond which we dont care anymore
        /// <summary>
        /// Counts updates since creation and is never reset, so the chain-spawn check on it can
        /// fire only once.
        /// </summary>
        public int iExistTimer;
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Set once by Kill; it blocks a second death setup, turns route hops into short random
        /// jitters and drives the countdown in OnUpdate.
        /// </summary>
        private bool bGonnaDie;
        private int iCurrentSpeed;
        /// <summary>
        /// Preset route, passed by reference to every chain member; iJumpPosition indexes into it.
        /// </summary>
        public List<Vector2> lv2AllJumpTargets = new List<Vector2>();
        public Vector2 v2JumpOrigin;
        public Vector2 v2TargetJumpSpot;
        /// <summary>
        /// Target that a client hops toward before, or alongside, the server-sent v2TargetJumpSpot.
        /// </summary>
        public Vector2 v2TargetJumpSpot_ClientPredict;
        /// <summary>
        /// Position this behaviour last wrote during a hop; Vector2.Zero means nothing is recorded,
        /// and any later difference from the real position is used to shift the targets.
        /// </summary>
        public Vector2 v2SupposedToBe;
        public Vector2 v2SpawnOrigin;
        /// <summary>
        /// Updates left until the explosion, starting at 100 in Kill.
        /// </summary>
        public int iCountDownToBlow;
        /// <summary>
        /// Index of the next route entry to hop to.
        /// </summary>
        public int iJumpPosition;
        public MiniBounceEyeAI xNextInJumpChain;
        public EnemyBehaviour xParentInJumpChain;
        /// <summary>
        /// Copies still to be spawned down the chain; each Recall passes on one fewer.
        /// </summary>
        public int iShouldSpawnNewJumpChain;
        public Action enCurrentAction;
        public bool bDoneFirstJump;
        /// <summary>
        /// Accumulated fraction; each whole unit makes the next route hop skip one entry, e.g. two
        /// kills upstream add 0.75 twice for 1.5, so one entry is skipped and 0.5 remains.
        /// </summary>
        public float fFastJump;
        public int iJumpsSinceTargetChange;
        public String sSubAction = "";
        /// <summary>
        /// First ID of a block of eight reserved in Kill; shockwave i uses this ID plus i, so
        /// server and clients create the same IDs.
        /// </summary>
        private UInt16 iShockwaveSpellID;

        #endregion
        #region constructor
        /// <summary>
        /// Owner must be passed in because every other member reaches the enemy through xOwner.
        /// </summary>
        public MiniBounceEyeAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fFurthestAllowedDistance = 1000f;
            }
        }

        /// <summary>
        /// Reads the owner's current position as the spawn origin, so the owner must already be
        /// placed; the route list must have at least one entry, and the first hop starts at once.
        /// </summary>
        public void Initialize(int iMoreToSpawn, EnemyBehaviour xParent, List<Vector2> lv2AllJumpTargets)
        {
            v2SpawnOrigin = xOwner.xTransform.v2Pos;
            iShouldSpawnNewJumpChain = iMoreToSpawn;
            xParentInJumpChain = xParent;
            this.lv2AllJumpTargets = lv2AllJumpTargets;
            JumpTo(lv2AllJumpTargets[0]);
            // Moving the index to 1 marks the first hop, which OnAnimationCallback uses to make
            // the enemy collidable and targetable when it lands.
            iJumpPosition++;
        }
        #endregion
        public override void MakeAgressive()
        {
            fFurthestAllowedDistance = 1000;
        }
        #region initialisation
        /// <summary>
        /// Starts with all colliders inactive and the enemy untargetable, so it can't be hit until
        /// its first route hop lands; -60 gives an initial pause.
        /// </summary>
        public override void OnCreation()
        {
            iCounter = -60;
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Inactive);
            xOwner.xBaseStats.bUntargetable = true;
            // Next(4) picks one of animations 0 to 3 from the visual random stream.
            if (xOwner.xRenderComponent.iActiveAnimation <= 3) // Idle animation -> random one again
                xOwner.xRenderComponent.SwitchAnimation((UInt16)CAS.RandomInVisual.Next(4));
        }

        /// <summary>
        /// Only the first value is checked; an empty array leaves the default look.
        /// </summary>
        public override void SpecialConditionsOnSpawn(float[] afValues)
        {
            if (afValues.Length >= 1)
            {
                if(afValues[0] == 1) // Elete => change color
                {
                    xOwner.xRenderComponent.SwitchAnimation(12);
                }
            }
        }
        #endregion
        #region Take damage and get slapped logic
        #region damage
        /// <summary>
        /// Only a non-client runs the death here; clients die through instruction 0. Kill must run
        /// before SendClientInstruction because Kill reserves the shockwave ID that the instruction
        /// carries.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Force = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fAttackForce = xKillingAP.xStats.fDamageModifier;
                if (fAttackForce > 1.5f)
                    fAttackForce = 1.5f;
                v2Force *= fAttackForce;
                Kill();
                SendClientInstruction(0, iShockwaveSpellID);
            }
        }
        /// <summary>
        /// Stops combat collision, ghosts the movement collider and stops server position and
        /// animation sync, so each machine plays the death locally; the fast-jump bonus also goes
        /// to every later chain member.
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
            PerpetuateFastJump(0.75f);
            iCountDownToBlow = 100;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Eight IDs cover the largest shockwave count, offsets 0 to 7; clients instead
                // take the ID from instruction 0's parameter before calling Kill.
                iShockwaveSpellID = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += 8;
            }
        }
        #endregion
        #region Catcher
        /// <summary>
        /// The exclamation emote shares the owner's transform so it follows the enemy, raised 20
        /// units; then it speeds up and locks onto the catch-mode player.
        /// </summary>
        public override void ToBeCaught()
        {
            IEffect iEffe = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            iEffe.xRenderComponent.xTransform = xOwner.xTransform;
            iEffe.xRenderComponent.v2OffsetRenderPos.Y = -20;
            BeQuick();
            xPlayerLockedOnto = xCatchMode.xView.xEntity;
        }
        public override void EndCatch()
        {
            xPlayerLockedOnto = null;
            // A short pause before Chillin looks for a target again.
            iCounter = -10; // pause before chasing again
        }
        #endregion
        #region Hit & hurt

        /// <summary>
        /// Clearing the sub action also ends any "Wait" hold.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }
        /// <summary>
        /// Spawns a fresh copy at this enemy's spawn origin on the same collider layer, with one
        /// fewer copies to spawn, this enemy as parent and the same route list; e.g. 3 remaining
        /// gives a child with 2, then 1, then 0.
        /// </summary>
        public override void Recall()
        {
            Enemy xSpawn = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_MiniEye, v2SpawnOrigin, xOwner.xCollisionComponent.ibitCurrentColliderLayer, 0f, false, SoG.Enemy.SpawnEffectType.None);
            (xSpawn.xBehaviour as MiniBounceEyeAI).Initialize(iShouldSpawnNewJumpChain - 1, this, lv2AllJumpTargets);
            xNextInJumpChain = xSpawn.xBehaviour as MiniBounceEyeAI;
            // Zeroing the count keeps this enemy from spawning again.
            iShouldSpawnNewJumpChain = 0;
        }
        /// <summary>
        /// Only the server sends. The field order here (byte 1, action, sub action, reset flag)
        /// must match the reads in OnAdvancedNetworkMessage's instruction 1.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msgOutgoing = CreateMessage(false);
                msgOutgoing.Write((byte)1);
                msgOutgoing.Write((int)enCurrentAction);
                msgOutgoing.Write(sSubAction);
                msgOutgoing.Write(bResetCounter);
                SendMessage(msgOutgoing);
            }
        }
        /// <summary>
        /// Called when this enemy's attack connects. On an unshielded hit, a spark is stacked on
        /// the owner's virtual height and attached to the victim's transform so it moves with them.
        /// On a perfect guard, the enemy is stunned and clients repeat the same stun through
        /// instruction 2.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    IEffect xEff_Hit = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xEff_Hit.xRenderComponent.fVirtualHeight = xEff_Hit.xRenderComponent.fVirtualHeight + xOwner.xRenderComponent.fVirtualHeight;
                    xEff_Hit.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEff_Hit.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
            else
            {
                if (xBaseStats.PerfectGuardDeflectionActive)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = -90; // How long does this thing pause after we hit it?
                    // Bounce animations start at 8, offset by the facing direction.
                    xOwner.xRenderComponent.SwitchAnimation((UInt16)(8 + xOwner.byAnimationDirection));
                    SendClientInstruction(2, xOwner.byAnimationDirection);
                }
            }
        }
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {        
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Max keeps a larger range, such as 1000, from being lowered.
            fFurthestAllowedDistance = Math.Max(fFurthestAllowedDistance, 500f);
        }
        #endregion
        #endregion
        #region Networking
        /// <summary>
        /// Reads must follow the write order of the sending side; instruction 0 carries a target
        /// actor, and a null target puts the enemy into Chillin with counter 0 so the next update
        /// searches again.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byInstuctionID = msg.ReadByte();
            if (byInstuctionID == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0; 
                }
            }
            else if (byInstuctionID == 1)
            {
                Action enNew = (Action)msg.ReadInt32();
                ChangeAction(enNew);
                sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                    iCounter = 0; // Timeout just started; ready to rumble
            }
        }
        /// <summary>
        /// Replays server decisions: 0 death, 1 catch landing, 2 perfect-guard bounce, 4 and 5 hops
        /// with and without a target, 6 position snap and wait, 7 and 8 target set, 9 hop to a
        /// point from the local position.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                // The ID travels as a float; floats hold whole numbers up to 16777216 exactly, so
                // any UInt16 survives the cast.
                if (afParams.Length > 0)
                    iShockwaveSpellID = (UInt16)afParams[0];
                Kill();
            }
            else if (byInstructionID == 1)
            {
                // Matches the catch-mode landing sent from OnAnimationCallback: position X and Y,
                // then the active animation.
                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                xOwner.xRenderComponent.SwitchAnimation((UInt16)afParams[2]);
                enCurrentAction = Action.Chillin;
                // The pause ends when OnUpdate counts the counter back up to 0.
                iCounter = -120; // Some confusion after landing
            }
            else if (byInstructionID == 2) // attack hit - bounce
            {
                enCurrentAction = Action.Chillin;
                iCounter = -90; // Some confusion after landing
                xOwner.xRenderComponent.SwitchAnimation((UInt16)(8 + xOwner.byAnimationDirection));
            }
            else if (byInstructionID == 3)
            {
            }
            else if (byInstructionID == 4) // jump toward
            {
                BeQuick();
                // Parameter order matches JumpTo's send: origin X and Y, target X and Y, then the
                // animation.
                v2JumpOrigin = new Vector2(afParams[0], afParams[1]);
                v2TargetJumpSpot = new Vector2(afParams[2], afParams[3]);
                UInt16 iNewSprite = (UInt16)afParams[4];
                // A client already in Walkin has started its own predicted hop, so only the
                // animation is changed and the interpolation keeps running.
                if (enCurrentAction == Action.Walkin)
                {
                    // we've been lagged, change target/animation without adjusting
                    if (iNewSprite != xOwner.xRenderComponent.iActiveAnimation)
                    {
                        float fPassedtIcks = xOwner.xRenderComponent.fPassedTicks; // try and keep this to minimise the visual jump
                        xOwner.xRenderComponent.SwitchAnimation(iNewSprite);
                        xOwner.xRenderComponent.fPassedTicks = fPassedtIcks;
                    }
                }
                else
                {
                    // Receiving clients
                    v2TargetJumpSpot_ClientPredict = v2TargetJumpSpot;
                    iCounter = 0;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, iNewSprite);
                    // For example, a delay of 12 frames gives 8 catch-up updates and a delay of 3
                    // gives 3; OnClientUpdate spends them.
                    iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames); // To cover the lag
                }
                enCurrentAction = Action.Walkin;
                // Clearing it stops the next Walkin update from shifting targets by an offset left
                // over from the earlier hop.
                v2SupposedToBe = Vector2.Zero;
            }
            else if (byInstructionID == 5)
            {
                xPlayerLockedOnto = null;
                // Untargeted hops use slow speed, unless catch mode is active.
                BeSlow();
                v2JumpOrigin = new Vector2(afParams[0], afParams[1]);
                v2TargetJumpSpot = new Vector2(afParams[2], afParams[3]);
                v2TargetJumpSpot_ClientPredict = v2TargetJumpSpot;
                UInt16 iNewSprite = (UInt16)afParams[4];
                if (enCurrentAction == Action.Walkin)
                {
                    // we've been lagged, change target/animation without adjusting
                    if (iNewSprite != xOwner.xRenderComponent.iActiveAnimation)
                    {
                        float fPassedtIcks = xOwner.xRenderComponent.fPassedTicks; // try and keep this to minimise the visual jump
                        xOwner.xRenderComponent.SwitchAnimation(iNewSprite);
                        xOwner.xRenderComponent.fPassedTicks = fPassedtIcks;
                    }
                }
                else
                {
                    iCounter = 0;
                    Program.game._Enemy_EnterAttackAnimation(xOwner, iNewSprite);
                    iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames); // To cover the lag
                }
                enCurrentAction = Action.Walkin;
                v2SupposedToBe = Vector2.Zero;
            }
            else if (byInstructionID == 6)
            {
                // Snaps to the server position, restarts the bounce animation and waits for the
                // sent counter; no catch-up is run.
                xPlayerLockedOnto = null;
                enCurrentAction = Action.Chillin;
                xOwner.xTransform.v2Pos = new Vector2(afParams[0], afParams[1]);
                xOwner.xRenderComponent.SwitchAnimation((UInt16)(xOwner.byAnimationDirection + 8), Animation.CancelOptions.RestartIfPlaying);
                iClientDelayToCover = 0;
                iCounter = (int)afParams[2];
            }
            else if (byInstructionID == 7) // set PLAYER target
            {
                // If no view is found for the player number, the current target stays.
                PlayerView xView = Program.game._Player_GetPlayerViewByNumber((byte)afParams[0], true);
                if (xView != null)
                {
                    xPlayerLockedOnto = xView.xEntity;
                }
            }
            else if (byInstructionID == 8) // set NPC target
            {
                UInt16 iNPC = (UInt16)afParams[0];
                // An unknown NPC ID leaves the current target unchanged.
                if (Program.game.dixNPCList.ContainsKey(iNPC))
                {
                    NPC xTarget = Program.game.dixNPCList[iNPC];
                    xPlayerLockedOnto = xTarget;
                }
            }
            else if (byInstructionID == 9)
            {
                // A client that is already Chillin ignores this hop.
                if (enCurrentAction == Action.Chillin)
                {
                    return; // We are ahead in time
                }
                xPlayerLockedOnto = null;
                BeSlow();
                // The start is the local position rather than a server one, so the hop begins from
                // wherever the client is.
                v2JumpOrigin = xOwner.xTransform.v2Pos;
                v2TargetJumpSpot = new Vector2(afParams[0], afParams[1]);
                v2TargetJumpSpot_ClientPredict = v2TargetJumpSpot;
                // Without the +4 offset this is the bare direction animation, the same kind JumpTo
                // uses for dying hops.
                UInt16 iNewSprite = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(v2TargetJumpSpot_ClientPredict - v2JumpOrigin));

                iCounter = 0;
                Program.game._Enemy_EnterAttackAnimation(xOwner, iNewSprite);
                iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames); // To cover the lag
                enCurrentAction = Action.Walkin;
                v2SupposedToBe = Vector2.Zero;
            }
        }
        #endregion
        #region Animation
        /// <summary>
        /// Event value 0 marks the end of a hop loop and chooses the next hop; values 1 to 5 have
        /// no effect here.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0) // Animation loop end
            {
                if (xCatchMode != null)
                {
                    // Catch mode only acts during WaitingForBaitedEnemy; in other phases the enemy
                    // idles for 60 more updates.
                    if (xCatchMode.enPhase != CatchMode.Phase.WaitingForBaitedEnemy)
                    {
                        enCurrentAction = Action.Chillin; // wait until the mode changes again
                        iCounter = -60; // wait a bit more even
                        return;
                    }
                    xPlayerLockedOnto = xCatchMode.xView.xEntity;
                    Vector2 origjumpspot;
                    // The aim is 30 units beside the player on this enemy's side, e.g. a player at
                    // X 200 and the enemy at 150 give a spot at X 170.
                    if (xPlayerLockedOnto.GetBelievedPosition(0.4f).X >= xOwner.xTransform.v2Pos.X)
                    {
                        origjumpspot = xPlayerLockedOnto.GetBelievedPosition(0.4f) - new Vector2(30, 0);
                    }
                    else
                    {
                        origjumpspot = xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Vector2(30, 0);
                    }

                    if (Vector2.Distance(origjumpspot , xOwner.xTransform.v2Pos) < 5) // go to where the player is standing on the edge so you can hit his feet
                    {
                        if (xPlayerLockedOnto.GetBelievedPosition(0.4f).X >= xOwner.xTransform.v2Pos.X)
                        {
                            // Animation 1 when the player is to the right, otherwise 3.
                            xOwner.xRenderComponent.SwitchAnimation(1);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(3);
                        }
                        enCurrentAction = Action.Chillin;
                        // Only a non-client starts the minigame and tells clients the landing
                        // position and animation through instruction 1.
                        if (CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                        {
                            xCatchMode.EnterMiniGame();
                            SendClientInstruction(1, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, xOwner.xRenderComponent.iActiveAnimation);
                        }
                    }
                    else
                    {
                        CalculateJump(); // find way to player
                    }
                }
                else
                {
                    if (!bGonnaDie)
                    {
                        // Index 1 means the first route hop from Initialize has just landed, so
                        // the enemy becomes collidable and targetable only now.
                        if (iJumpPosition == 1)
                        {
                            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Active);
                            xOwner.xBaseStats.bUntargetable = false;
                        }
                        // The route must hold an entry at iJumpPosition, since nothing here wraps
                        // or clamps the index. For example, with fFastJump 1.5 and index 3 it hops
                        // to entry 3, then skips entry 4, leaving index 5 and 0.5.
                        JumpTo(lv2AllJumpTargets[iJumpPosition]);
                        iJumpPosition++;
                        if (fFastJump >= 1)
                        {
                            fFastJump--;
                            iJumpPosition++;
                        }
                    }
                    else
                    {
                        // While dying, each hop is a random direction times a random length under
                        // 15 units.
                        JumpTo(xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (float)CAS.RandomInLogic.NextDouble() * 15);
                    }

                    if (enCurrentAction == Action.Chillin)
                        return;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1) // Animation specific point
            {
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
            }
        }
        /// <summary>
        /// Recurses down the chain, so each later member gets the same fraction added; the call
        /// depth equals the remaining chain length.
        /// </summary>
        public void PerpetuateFastJump(float fFraction)
        {
            fFastJump += fFraction;
            if (xNextInJumpChain != null)
            {
                xNextInJumpChain.PerpetuateFastJump(fFraction);
            }
        }
        #endregion
        #region counter logic
        /// <summary>
        /// In catch mode the slow speed is overwritten at once by BeQuick.
        /// </summary>
        private void BeSlow()
        {
            this.xOwner.xBaseStats.fMovementSpeed = 0.5f;
            if (xCatchMode != null)
            {
                BeQuick();
            }
        }
        private void BeQuick()
        {
            // For example, a difficulty modifier of 2 on a non-elite gives 1.25 + 0.5 = 1.75, and
            // elite adds 1 for 2.75.
            this.xOwner.xBaseStats.fMovementSpeed = (1.25f + 0.25f * Program.GetTheGame()._Enemy_GetDifficultyModifier() + (bIsElite ? 1 : 0)); // (JUMPSPEED * 4 frames per second jump)
        }
        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            xPlayerLockedOnto = xTauntSource;
        }
        /// <summary>
        /// Reach is speed times 20 and is read before BeQuick or BeSlow runs, so it uses the speed
        /// that was current on entry, e.g. 1.75 gives 35 units and 0.5 gives 10. Player positions
        /// are predicted 0.4 ahead.
        /// </summary>
        public void CalculateJump()
        {
            float fMaxSpeed = xOwner.xBaseStats.fMovementSpeed * 5 * 4; // juimp force * 4 frames/second of jump
            if (xPlayerLockedOnto != null)
            {
                if (xCatchMode != null)
                {
                    if (xPlayerLockedOnto.GetBelievedPosition(0.4f).X >= xOwner.xTransform.v2Pos.X)
                    {
                        // Same 30-unit side offset as in OnAnimationCallback, then clamped to the
                        // reach along the same line.
                        v2TargetJumpSpot = xPlayerLockedOnto.GetBelievedPosition(0.4f) - new Vector2(30, 0);
                    }
                    else
                    {
                        v2TargetJumpSpot = xPlayerLockedOnto.GetBelievedPosition(0.4f) + new Vector2(30, 0);
                    }

                    float fPossibleDistanceToView = Vector2.Distance(v2TargetJumpSpot, xOwner.xTransform.v2Pos);
                    if (fPossibleDistanceToView > fMaxSpeed)
                    {
                        v2TargetJumpSpot = xOwner.xTransform.v2Pos + Utility.Normalize(v2TargetJumpSpot - xOwner.xTransform.v2Pos) * fMaxSpeed;
                    }
                }
                else
                {
                    float fDistanceFromPlayer = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.4f), xOwner.xTransform.v2Pos);
                    // Within reach, it lands 10 units short of the player on its own side; e.g.
                    // with a reach of 35 and a player 50 away, it hops the full 35 units toward
                    // them.
                    if (fDistanceFromPlayer <= fMaxSpeed)
                    {
                        v2TargetJumpSpot = xPlayerLockedOnto.GetBelievedPosition(0.4f) + Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos) * (-10f); // go to the player
                    }
                    else
                    {
                        v2TargetJumpSpot = xOwner.xTransform.v2Pos + fMaxSpeed * Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.4f) - xOwner.xTransform.v2Pos); // busy getting close too you - prepair to jump hits 1 frame after landing
                    }
                }
                BeQuick();
                JumpTo(v2TargetJumpSpot);
            }
            else
            {
                BeSlow();
                // On a non-client, the following JumpTo resets the action to Walkin and the
                // counter to 0, so this 60-update pause holds only on clients.
                enCurrentAction = Action.Chillin; // Don't know where to go
                iCounter = -60; // Look for bad guy
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // The random hop length lies between 0 and 1.25 times the reach.
                    JumpTo(xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * fMaxSpeed * 1.25f * (float)CAS.RandomInLogic.NextDouble());
                }
            }
        }

        /// <summary>
        /// Zeroing iCounter restarts OnUpdate's interpolation window. A server stores the real
        /// target. A client stores only its prediction and zeroes the real target until instruction
        /// 4, 5 or 9 fills it, and OnUpdate treats the zero as no server target.
        /// </summary>
        public void JumpTo(Vector2 v2Position)
        {
            iCounter = 0;
            enCurrentAction = Action.Walkin;
            v2JumpOrigin = xOwner.xTransform.v2Pos;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                v2TargetJumpSpot = v2Position;
                // The amount of logic time to get from here to there is the same as the amount of animation time burned from Drawtherender to LogicToRender. Like 0.16s on 60fps still
                // If we want the logic to be the same as render - add those two together hmmm
            }
            else
            {
                v2TargetJumpSpot_ClientPredict = v2Position;
                v2TargetJumpSpot = Vector2.Zero;
            }
            UInt16 iNewSprite;

            if (!bGonnaDie)
            {
                // Adding 4 selects the attack animation for the direction; dying hops use the
                // plain direction animation.
                iNewSprite = (UInt16)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(v2Position - v2JumpOrigin)));
            }
            else
            {
                iNewSprite = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(v2Position - v2JumpOrigin));
            }
            Program.game._Enemy_EnterAttackAnimation(xOwner, iNewSprite);

            // sync
            if (xPlayerLockedOnto != null)
            {
                // Instruction 4 when a target is locked on, 5 otherwise; both carry the same five
                // values.
                SendClientInstruction(4, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2Position.X, v2Position.Y, iNewSprite);
            }
            else
            {
                SendClientInstruction(5, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2Position.X, v2Position.Y, iNewSprite);
            }
            // Clearing it keeps the first interpolated frame from being shifted by an earlier
            // hop's position.
            v2SupposedToBe = Vector2.Zero;
        }
        #endregion
        #region logic
        public override void OnClientUpdate()
        {
            OnUpdate();
            // bInCatchUpUpdate guards against re-entry, so each client update gives at most one extra catch-up
            // step.
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                // Each catch-up step advances the render component and resolves static collisions
                // before a second OnUpdate, so a client runs at double rate until the delay count,
                // at most 8, is used up.
                xOwner.xRenderComponent.Update();
                Program.game._CollisionMaster_HandleStaticCollisions_SingleCollider(xOwner.xCollisionComponent.xMovementCollider);
                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }
        public override void OnUpdate()
        {
            if (!bActive)
                return;

            if (xOwner.xRenderComponent.iActiveAnimation == 12)
                return; // In black hole => do not care

            // Incrementing before the checks means a counter set to -60 reaches 0 on the 60th
            // update.
            iCounter++;
            iExistTimer++;

            // Only enemies with copies left to spawn add themselves to the recall list, and only
            // on update 24.
            if (iShouldSpawnNewJumpChain > 0)
                if (iExistTimer == 24)
                {
                    Program.game.xEntityMaster.lxToRecall.Add(xOwner);
                }
            if (bGonnaDie)
            {
                if (iCountDownToBlow < 60)
                {
                    // The colour moves from white toward red over the last 60 updates, e.g. a
                    // countdown of 30 gives an even mix.
                    xOwner.xRenderComponent.cColor = Color.Lerp(Color.Red, Color.White, (iCountDownToBlow) / 60f);
                }
                // The pre-decrement reaches 0 on the 100th update after Kill, so the explosion
                // happens once.
                if (--iCountDownToBlow == 0)
                {
                    xOwner.bToBeDestroyed = true;
                    Program.game._Spells_CreateArbitraryCircularExplosion(xOwner.xTransform.v2Pos, 20, 100, 30, xOwner, xOwner.xCollisionComponent.ibitCurrentColliderLayer, true);
                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                    // Release shockwave
                    int iNShockwaves = 4;
                    // Eight shockwaves on difficulty 3 or for an elite, otherwise four.
                    if (CAS.DifficultySetting == 3 || bIsElite)
                        iNShockwaves = 8;
                    for (int iI = 0; iI < iNShockwaves; iI++)
                    {
                        // Speed 3, or 4 on any difficulty above 0.
                        float fVelo = 3 + ((CAS.DifficultySetting > 0) ? 1 : 0);
                        Vector2 v2Dir = new Vector2(-1, 0);
                        // Indexes 0 to 3 take the four axis directions and 4 to 7 the diagonals
                        // scaled to length 1; every index sets its own direction.
                        if (iI == 0)
                            v2Dir = new Vector2(0, -1);
                        else if (iI == 1)
                            v2Dir = new Vector2(1, 0);
                        else if (iI == 2)
                            v2Dir = new Vector2(0, 1);
                        else if (iI == 3)
                            v2Dir = new Vector2(-1, 0);
                        else if (iI == 4)
                            v2Dir = Utility.Normalize(new Vector2(0.5f, 0.5f));
                        else if (iI == 5)
                            v2Dir = Utility.Normalize(new Vector2(-0.5f, 0.5f));
                        else if (iI == 6)
                            v2Dir = Utility.Normalize(new Vector2(0.5f, -0.5f));
                        else if (iI == 7)
                            v2Dir = Utility.Normalize(new Vector2(-0.5f, -0.5f));
                        Vector2 v2SpellCreatePosition = xOwner.xTransform.v2Pos + v2Dir * (29f);

                        _EnemySpells_LinearShockwave xSpell;
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            // The ID matches the block reserved in Kill and sent to clients, so
                            // both sides register the same shockwave IDs.
                            xSpell = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance((UInt16)(iShockwaveSpellID + iI), SpellCodex.SpellTypes._EnemySpell_LinearShockwave, xOwner, xOwner.xTransform.v2Pos, false, new float[] { fVelo, v2Dir.X, v2Dir.Y });
                        }
                        else
                        {
                            xSpell = (_EnemySpells_LinearShockwave)Program.game._EntityMaster_AddSpellInstance((UInt16)(iShockwaveSpellID + iI), SpellCodex.SpellTypes._EnemySpell_LinearShockwave, xOwner, xOwner.xTransform.v2Pos, false, new float[] { fVelo, v2Dir.X, v2Dir.Y });
                        }

                        // The shockwaves hit players and neutrals, using the owner's base attack.
                        xSpell.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Players);
                        xSpell.xAttackPhasePlayer.lenLayers.Add(SoG.Collider.ColliderLayers.Neutrals);
                        xSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
                        xSpell.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                        xSpell.xAttackPhasePlayer.xStats.fKnockBack = 30f;
                        xSpell.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Dir; // make it so free players cant waste it
                        xSpell.xAttackPhasePlayer.xStats.enShieldCrush = SoG.AttackStats.ShieldCrush.AllButPerfectGuard;
                        xSpell.v2Direction = v2Dir;
                        xSpell.fVelocity = fVelo;
                        // Network updates are turned off, so each machine moves its own copy of
                        // the shockwave.
                        xSpell.bSendNetworkUpdates = false;
                    }
                }
            }
            
            // While "Wait" is set, all logic below is held until the counter is no longer
            // negative.
            if (sSubAction == "Wait") // Enemy doing a weird thing with time
            {
                if (iCounter >= 0)
                    sSubAction = "";
                else
                    return;
            }
            bool bCatching = false;
            // In catch mode the enemy does nothing outside the WaitingForBaitedEnemy phase.
            if (xCatchMode != null)
            {
                bCatching = true;
                if (xCatchMode.enPhase != CatchMode.Phase.WaitingForBaitedEnemy)
                    return; // We dont do anything while not active
            }
            if (enCurrentAction == Action.Chillin)
            {
                if (iCounter >= 0) // Chilled out long enough - look for a new target
                {
                    iJumpsSinceTargetChange++;
                    if (bCatching)
                    {
                        // In catch mode the target is always the catch-mode player, and no search
                        // is done.
                        xPlayerLockedOnto = xCatchMode.xView.xEntity;
                        CalculateJump();
                        return;
                    }
                    if (xPlayerLockedOnto == null)
                    {
                        // The closest target within range is taken first, and a taunt source
                        // within range replaces it.
                        xPlayerLockedOnto = Program.game._Enemy_GetClosestTarget(this, true, fFurthestAllowedDistance, false);
                        if (xTauntSource != null)
                            if (Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fFurthestAllowedDistance)
                                xPlayerLockedOnto = xTauntSource;
                        if (xPlayerLockedOnto != null) // range check
                            if (Raycast(xPlayerLockedOnto.GetBelievedPosition(0.4f)))
                            {
                                xPlayerLockedOnto = null;
                                xTauntSource = null;
                            }
                        // Clients get the new target by player number (instruction 7) or NPC ID
                        // (instruction 8).
                        if (xPlayerLockedOnto is PlayerEntity)
                            SendClientInstruction(7, (xPlayerLockedOnto as PlayerEntity).byPlayerNumberOnServer);
                        else if (xPlayerLockedOnto is NPC)
                            SendClientInstruction(8, (xPlayerLockedOnto as NPC).iID);
                        iJumpsSinceTargetChange = 0;
                    }
                    if (xPlayerLockedOnto == null)
                    {
                        // Set sleeping, or just jump randomly
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            CalculateJump();
                            return;
                        }
                        else
                        {
                            iCounter = -120;
                            return;
                        }
                    }
                    else
                    {
                        enCurrentAction = Action.Walkin;
                        CalculateJump();
                        // Allows catch-up of at most 8 updates after starting the hop.
                        iClientDelayToCover = Math.Min(8, CAS.ClientDelayInFrames);
                        return;
                    }
                }
            }
            else if (enCurrentAction == Action.Walkin)
            {
                if (v2SupposedToBe != Vector2.Zero)
                {
                    // Subtracting (supposed - actual) moves each target by the same offset as the
                    // unexpected move, e.g. a push of 5 units right shifts the target 5 units
                    // right. A zero server target stays zero so it still reads as unknown.
                    v2TargetJumpSpot_ClientPredict -= v2SupposedToBe - xOwner.xTransform.v2Pos;
                    if (v2TargetJumpSpot != Vector2.Zero)
                    {
                        v2TargetJumpSpot -= v2SupposedToBe - xOwner.xTransform.v2Pos;
                    }
                    // Error prediction not controlling network stuff
                    v2SupposedToBe = Vector2.Zero;
                }
                // A hop lasts 20 updates, or 25 for animations below 4, the plain direction
                // animations.
                int iTickLength = 20;
                if (xOwner.xRenderComponent.iActiveAnimation < 4)
                {
                    iTickLength += 5;
                }
                // The window runs from counter 4 to length + 4 and maps to a fraction from 0 to 1,
                // e.g. counter 14 with length 20 gives 0.5.
                if (iCounter >= 4 && iCounter <= iTickLength + 4) // A bit glitchy when 25
                {
                    float fLerker = (iCounter - 4) / (float)iTickLength;

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        xOwner.xTransform.v2Pos = Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot, fLerker);
                        v2SupposedToBe = xOwner.xTransform.v2Pos;
                    }
                    else
                    {
                        // Receiving clients
                        if (v2TargetJumpSpot != Vector2.Zero)
                        {
                            // A blend of two lerps: the path starts on the predicted path and ends
                            // exactly on the server target. At 0.5, it is the midpoint of the two
                            // halfway points.
                            xOwner.xTransform.v2Pos = Vector2.Lerp(
                                Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot_ClientPredict, fLerker),
                                Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot, fLerker), fLerker);
                            v2SupposedToBe = xOwner.xTransform.v2Pos;
                        }
                        else
                        {
                            // With no server target yet, the client moves straight toward its own
                            // prediction.
                            xOwner.xTransform.v2Pos = Vector2.Lerp(v2JumpOrigin, v2TargetJumpSpot_ClientPredict, fLerker);
                            v2SupposedToBe = xOwner.xTransform.v2Pos;
                        }
                    }
                }
            }
        }
        #endregion
        #region Rendering

        #endregion
    }
}
