/*
 * Drives a ghost maid enemy that cleans water puddles on the ghost ship, then walks away and fades
 * out. SetupWater places puddle effects for the current zone and keeps the cleanable ones in two
 * parallel lists. OnUpdate runs each frame and applies decaying knockback. It also removes a
 * nearby puddle every ten frames, and once none are left it moves iState from 0 to 1, fires a flag
 * trigger, follows an optional exit path to v2GoHereOnWin and reaches state 2. The non-client side
 * makes the state changes and mirrors them to clients through client instructions 0 to 2 and
 * advanced network messages. Hits push the wisp away and play a mumble sound at a limited rate.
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
    /// Behaviour bound to one Enemy through xOwner. SetupWater fills the puddle lists and
    /// v2GoHereOnWin; without it the lists stay empty, so the first non-client update already finds
    /// no puddles and starts leaving.
    /// </summary>
    public class GhostShip_MaidWispAI:EnemyBehaviour
    {
        /// <summary>
        /// Raised by every active OnUpdate and reset to 0 when iState becomes 1, so the trigger at
        /// 20 and the walking after 40 are timed from that moment; it also paces the puddle check
        /// every 10 frames.
        /// </summary>
        public int iCounter = 0;
        /// <summary>
        /// Set once by Kill; from then on OnUpdate stops before the Wait handling and the server
        /// position sync, and later Kill calls return at once.
        /// </summary>
        private bool bGonnaDie = false;
        private int iCurrentSpeed = 0;

        public float fAggroDistance = 200; // The higher this is, all the more things they can see.

        public enum Action {Chillin = 0, Walkin = 1, NormalAttack = 2, TakingDamage = 3, SpecialAttack = 4};
        /// <summary>
        /// Changed through ChangeAction, which also clears sSubAction; the server copies it to
        /// clients via SendAction.
        /// </summary>
        public Action enCurrentAction = Action.Chillin;

        /// <summary>
        /// Scratch value used only in OnMovementCollision to hold the normalized movement before
        /// reflecting it.
        /// </summary>
        private Microsoft.Xna.Framework.Vector2 v2RandMoveDir = Microsoft.Xna.Framework.Vector2.Zero;
        /// <summary>
        /// Only the value "Wait" is acted on in OnUpdate: while it is set and iCounter is negative,
        /// the update ends early.
        /// </summary>
        public string sSubAction = "";

        /// <summary>
        /// Per-frame displacement from knockback; OnUpdate adds it to the position and scales it by
        /// 0.95 while its length is above 0.5.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 v2MoveTo = Microsoft.Xna.Framework.Vector2.Zero;

        /// <summary>
        /// Parallel with lxWaterEffectBelow: index i in both lists is the same puddle, so the two
        /// are switched and removed together.
        /// </summary>
        public List<SortedAnimated> lxWaterEffectAbove = new List<SortedAnimated>();
        public List<SortedAnimated> lxWaterEffectBelow = new List<SortedAnimated>();

        /// <summary>
        /// Destination once cleaning is done; SetupWater sets it for the three known zones,
        /// otherwise it stays Vector2.Zero.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 v2GoHereOnWin;

        /// <summary>
        /// The state of the Ghost Ship Boss Maid Wisp.
        /// State 0 is cleaning up the water puddles.
        /// State 1 is moving towards the position set for when all water is cleared.
        /// State 2 has arrived and is fading out.
        /// </summary>
        public int iState = 0;

        /// <summary>
        /// Waypoints walked before v2GoHereOnWin, set only in the F2 exit room and set to null once
        /// waypoint 0 is reached.
        /// </summary>
        public List<Vector2> lv2PathToExit = null;

        /// <summary>
        /// Frames left before the mumble sound may play again.
        /// </summary>
        public int iMumbleDelay = 0;

        /// <summary>
        /// Binds the enemy; in RogueLike mode the aggro range starts at the same 1000 that
        /// MakeAgressive uses.
        /// </summary>
        public GhostShip_MaidWispAI(Enemy xEnemy)
        {
            xOwner = xEnemy;

            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000;
            }
        }

        /// <summary>
        /// Construct the positions of the water effects for the current zone.
        /// </summary>
        public void SetupWater()
        {
            // lv2Places get tracked, cleanable effects; lv2Places2 get effects that are drawn but
            // not stored, so the cleaning loop and instruction 2 never touch them.
            List<Vector2> lv2Places = new List<Vector2>();
            List<Vector2> lv2Places2 = new List<Vector2>();

            // The entrance has seventeen cleanable puddles in three clusters and no exit path.
            if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.GhostShip_F2Entrance)
            {
                lv2Places.Add(new Vector2(386, 173));
                lv2Places.Add(new Vector2(400, 180));
                lv2Places.Add(new Vector2(384, 184));
                lv2Places.Add(new Vector2(406, 174));
                lv2Places.Add(new Vector2(395, 165));
                lv2Places.Add(new Vector2(401, 180));

                lv2Places.Add(new Vector2(382, 232));
                lv2Places.Add(new Vector2(390, 235));
                lv2Places.Add(new Vector2(398, 230));
                lv2Places.Add(new Vector2(404, 236));
                lv2Places.Add(new Vector2(393, 245));
                lv2Places.Add(new Vector2(225, 203));
                lv2Places.Add(new Vector2(217, 207));
                lv2Places.Add(new Vector2(211, 197));
                lv2Places.Add(new Vector2(201, 199));
                lv2Places.Add(new Vector2(204, 213));
                lv2Places.Add(new Vector2(193, 208));

                v2GoHereOnWin = new Vector2(318, 300);
            }
            else if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.GhostShip_F2Corridor)
            {

                // Corridor puddle groups swap lists by the Shortcut_To_F3 flag. Without the flag,
                // the right, top right and main body groups (sixteen points) are cleanable and the
                // left side and portal groups are only decoration. With the flag, the right groups
                // are skipped and the left and portal groups (eleven points) become the ones to
                // clean.
                List<Vector2> lv2Target = lv2Places;
                if (CAS.Flags.Contains(FlagCodex.FlagID.Shortcut_To_F3))
                {
                    lv2Target = lv2Places2;
                }
                
                // Right
                if (!CAS.Flags.Contains(FlagCodex.FlagID.Shortcut_To_F3))
                {
                    lv2Target.Add(new Vector2(544, 219));
                    lv2Target.Add(new Vector2(549, 227));
                    lv2Target.Add(new Vector2(559, 220));
                    lv2Target.Add(new Vector2(564, 234));
                    lv2Target.Add(new Vector2(550, 240));
                    lv2Target.Add(new Vector2(562, 244));

                    // Top Right
                    lv2Target.Add(new Vector2(462, 209));
                    lv2Target.Add(new Vector2(470, 215));
                    lv2Target.Add(new Vector2(461, 218));
                    lv2Target.Add(new Vector2(446, 218));
                    lv2Target.Add(new Vector2(444, 213));

                    // Main body
                    lv2Target.Add(new Vector2(380, 207));
                    lv2Target.Add(new Vector2(392, 206));
                    lv2Target.Add(new Vector2(399, 217));
                    lv2Target.Add(new Vector2(385, 220));
                    lv2Target.Add(new Vector2(373, 213));
                }

                // Reassigned so the second block goes into the list the first block did not use.
                lv2Target = lv2Places2;
                if (CAS.Flags.Contains(FlagCodex.FlagID.Shortcut_To_F3))
                {
                    lv2Target = lv2Places;
                }

                // LEFT SIDE
                lv2Target.Add(new Vector2(165, 229));
                lv2Target.Add(new Vector2(159, 225));
                lv2Target.Add(new Vector2(165, 218));
                lv2Target.Add(new Vector2(174, 215));
                lv2Target.Add(new Vector2(163, 209));
                lv2Target.Add(new Vector2(148, 209));

                // Back up we go, through the portal back to F2.
                lv2Target.Add(new Vector2(195, 185));
                lv2Target.Add(new Vector2(186, 181));
                lv2Target.Add(new Vector2(195, 174));
                lv2Target.Add(new Vector2(177, 181));
                lv2Target.Add(new Vector2(186, 191));

                // The finish point also depends on the shortcut flag.
                if (!CAS.Flags.Contains(FlagCodex.FlagID.Shortcut_To_F3))
                {
                    v2GoHereOnWin = new Vector2(228, 214);
                }
                else
                {
                    v2GoHereOnWin = new Vector2(136, 145);
                }
            }
            else if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.GhostShip_F2ExitRoom)
            {
                // OnUpdate heads for the first waypoint in this order that has a clear line.
                // Earlier entries therefore win, and the first entry lies close to this room's
                // v2GoHereOnWin.
                lv2PathToExit = new List<Vector2>();
                lv2PathToExit.Add(new Vector2(105, 493));
                lv2PathToExit.Add(new Vector2(202, 493));
                lv2PathToExit.Add(new Vector2(370, 345));
                lv2PathToExit.Add(new Vector2(422, 224));
                lv2PathToExit.Add(new Vector2(551, 209));

                //Room right
                lv2Places.Add(new Vector2(525, 180));
                lv2Places.Add(new Vector2(529, 191));
                lv2Places.Add(new Vector2(516, 185));
                lv2Places.Add(new Vector2(501, 188));
                lv2Places.Add(new Vector2(505, 198));
                lv2Places.Add(new Vector2(518, 208));

                // Central room
                lv2Places.Add(new Vector2(383, 247));
                lv2Places.Add(new Vector2(393, 255));
                lv2Places.Add(new Vector2(371, 261));
                lv2Places.Add(new Vector2(381, 264));
                lv2Places.Add(new Vector2(368, 269));

                // Surrounding
                lv2Places.Add(new Vector2(355, 414));
                lv2Places.Add(new Vector2(363, 411));
                lv2Places.Add(new Vector2(375, 411));
                lv2Places.Add(new Vector2(389, 408));
                lv2Places.Add(new Vector2(386, 419));
                lv2Places.Add(new Vector2(370, 424));
                lv2Places.Add(new Vector2(379, 430));

                lv2Places.Add(new Vector2(305, 472));
                lv2Places.Add(new Vector2(315, 474));
                lv2Places.Add(new Vector2(327, 471));
                lv2Places.Add(new Vector2(318, 485));
                lv2Places.Add(new Vector2(305, 487));

                // Exit Cave
                lv2Places.Add(new Vector2(248, 432));
                lv2Places.Add(new Vector2(238, 432));
                lv2Places.Add(new Vector2(230, 427));
                lv2Places.Add(new Vector2(245, 423));
                lv2Places.Add(new Vector2(235, 418));
                lv2Places.Add(new Vector2(244, 410));

                v2GoHereOnWin = new Vector2(106, 441);
            }

            // Each cleanable place gets an above and a below effect added at the same index, which
            // keeps the two lists aligned.
            for (int i = 0; i < lv2Places.Count; i++)
            {
                lxWaterEffectAbove.Add(Program.game._EffectMaster_AddEffect(
              new SortedAnimated(lv2Places[i], SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundWaterAbove_Small,
              RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));

                lxWaterEffectBelow.Add(Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(lv2Places[i], SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundWaterBelow_Small,
            RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
            }

            // Same pair of effects, but the returned references are dropped.
            for (int i = 0; i < lv2Places2.Count; i++)
            {
                Program.game._EffectMaster_AddEffect(
              new SortedAnimated(lv2Places2[i], SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundWaterAbove_Small,
              RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(lv2Places2[i], SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundWaterBelow_Small,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
        }

        /// <summary>
        /// Widens the aggro range to 1000, the same value RogueLike mode starts with.
        /// </summary>
        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only a non-client runs the death. It kills locally and sends instruction 0, which
            // makes each client call Kill as well.
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Microsoft.Xna.Framework.Vector2 v2MoveDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fStrength = xKillingAP.xStats.fDamageModifier;
                if (fStrength > 1.5f) fStrength = 1.5f;

                v2MoveDir *= fStrength;

                Kill();
                SendClientInstruction(0, new float[]{});
            }
        }

        public void Kill()
        {
            // The guard lets Kill be reached more than once, from the death path and from
            // instruction 0, without repeating its work.
            if (bGonnaDie) return;
            // Combat colliders go off so it can no longer be hit, movement colliders turn Ghost,
            // the current attack is cancelled, and animation and position stop syncing with the
            // server.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement,
                CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;
        }

        /// <summary>
        /// Any action change discards the old sub-action.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// For server. Sends an action to the client.
        /// </summary>
        /// <param name="bResetCounter"></param>
        private void SendAction(bool bResetCounter)
        {
            // Message layout is type byte 1, action as int, sub-action string, reset flag.
            // OnAdvancedNetworkMessage reads them back in this order, so both must change
            // together.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage(false);
                msg.Write((byte)1);
                msg.Write((int)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);
                SendMessage(msg);
            }
        }

        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            // Reflection works on the direction of the knockback vector.
            v2RandMoveDir = Utility.Normalize(v2MoveTo);

            // The sum of per-axis gaps between the unit direction and the normal decides. Heading
            // (1,0) into a normal of (-1,0) gives 2 + 0 = 2, so it reflects; moving (0.7,0.7)
            // against a normal of (0,1) gives about 1.0 and is left alone.
            if (MathHelper.Distance(v2RandMoveDir.X, xCollisionData.v2CollisionNormal.X) +
                MathHelper.Distance(v2RandMoveDir.Y, xCollisionData.v2CollisionNormal.Y) >= 2)
            {
                // At an angle of at least 45 degrees from reflection.
                float fIncoming = Utility.Vector2ToRadiansReverse(-v2RandMoveDir);
                float fNormal = Utility.Vector2ToRadiansReverse(xCollisionData.v2CollisionNormal);

                // The reversed incoming angle is mirrored about the normal angle; multiplying by
                // the old length keeps the push strength.
                float fDiff = fIncoming - fNormal;
                float fReflected = fNormal - fDiff;

                v2MoveTo = Utility.RadiansToVector2(fReflected) * v2MoveTo.Length();
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // The pang is made only when the hit was not shielded and effects are switched on.
            if (!xAtColData.bShielded && 
                Program.game.bEffectsOn)
            {// Create a pang!
                IEffect xEff = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                // Raised by the owner's virtual height and tied to the transform of xBaseStats'
                // owner, drawn 10 units higher, so it moves with that entity.
                xEff.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xEff.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEff.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            // Being hit widens the range to at least 500; a 1000 set before stays.
            fAggroDistance = Math.Max(fAggroDistance, 500);

            // Knockback and mumble need a known attacker.
            if (xAtPhase != null && xAtPhase.xOwner != null)
            {
                float fDist = Vector2.Distance(xOwner.xTransform.v2Pos, xAtPhase.xOwner.xTransform.v2Pos);
                // Strength falls linearly from 3 at distance 10 to a floor of 0.99 from distance
                // 50 on. At 30 it is (1 - 0.5) * 3 = 1.5; at 50 the inner term is 0, so 0.33 * 3 =
                // 0.99; closer than 10 it exceeds 3. With the 0.95 decay, a push of 3 lasts about
                // 35 frames before dropping under 0.5.
                float fStrength = Math.Max(1 - ((fDist - 10) / 40), 0.33f) * 3;

                v2MoveTo = Utility.Normalize(xOwner.xTransform.v2Pos - xAtPhase.xOwner.xTransform.v2Pos) * fStrength;
                // A knockback direction set by the attack replaces the away-from-attacker
                // direction but keeps the distance-based strength.
                if (xAtPhase != null && xAtPhase.xStats.v2KnockbackDirectionOverride != Vector2.Zero)
                {
                    v2MoveTo = xAtPhase.xStats.v2KnockbackDirectionOverride * fStrength;
                }

                // Clients get the position and push as instruction 1, so they snap to it and
                // replay the same knockback.
                SendClientInstruction(1, 
                    new float[] {xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y, v2MoveTo.X, v2MoveTo.Y});

                // The mumble plays at most once per 120 updates; OnUpdate counts the delay down.
                if (iMumbleDelay <= 0)
                {
                    Program.game.xSoundSystem.PlayCue("CleaningGhostMumble", xOwner.xTransform);
                    iMumbleDelay = 120;
                }

            }
        }

        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            // Type 0 changes the locked player; type 1 mirrors the layout written by SendAction.
            byte byType = msg.ReadByte();

            if (byType == 0)
            {// Change player.
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);

                // Losing the target returns the wisp to idle and restarts the counter.
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (byType == 1)
            {// Change Action
                Action enAction = (Action)msg.ReadInt32();
                ChangeAction(enAction);
                // Read after ChangeAction, which clears the sub-action, so the value sent by the
                // server is kept.
                sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                {
                    iCounter = 0;
                }
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction ids match the sending calls: 0 from OnDeathOverride, 1 from
            // OnHitByAttack, 2 from OnUpdate when the last puddle is gone.
            if (byInstructionID == 0)
            {// Kill yourself
                Kill();
            }
            else if (byInstructionID == 1)
            {// Predict movement
                xOwner.xTransform.SetBoth(new Vector2(afParams[0], afParams[1]));
                v2MoveTo = new Vector2(afParams[2], afParams[3]);

                if (iMumbleDelay <= 0)
                {
                    Program.game.xSoundSystem.PlayCue("CleaningGhostMumble", xOwner.xTransform);
                    iMumbleDelay = 120;
                }
            }
            else if (byInstructionID == 2)
            {
                // Plays animation 2 on every puddle this client still tracks, so puddles it had
                // not cleaned itself end too.
                foreach (SortedAnimated xSA in lxWaterEffectAbove)
                {
                    xSA.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }
                foreach (SortedAnimated xSA in lxWaterEffectBelow)
                {
                    xSA.xRenderComponent.AsAnimated().SwitchAnimation(2);
                }

                iState = 1;
                iCounter = 0;

                // Same collision shutdown the server does on entering state 1. The client also
                // stops syncing, so its own walk to the exit moves it.
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                xOwner.bSyncAnimationWithServer = false;
                xOwner.bSyncNetworkPosition = false;
            }
        }

        /// <summary>
        /// This function is called when an animation instruction is reached.
        /// </summary>
        /// <param name="xIns">The instruction that was given from the call back.</param>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Event value 0 picks an idle: animation 101 with a 1 in 3 chance, otherwise 100.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {// Start to idle.
                if (CAS.RandomInVisual.Next(3) == 0)
                {
                    xOwner.xRenderComponent.SwitchAnimation(101, Animation.CancelOptions.RestartIfPlaying);
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(100, Animation.CancelOptions.RestartIfPlaying);
                }
            }
        }

        public override void OnClientUpdate()
        {
            // One regular update, then at most one extra per call while iClientDelayToCover is
            // positive; bInCatchUpUpdate keeps the extra update from nesting.
            OnUpdate();

            // Later delay updates for one turn to account for split frame rate AI updating.
            if (iClientDelayToCover > 0 && bInCatchUpUpdate == false)
            {
                bInCatchUpUpdate = true;
                xOwner.xRenderComponent.Update();
                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }

        public override void OnUpdate()
        {
            if (!bActive) return;

            if (iMumbleDelay > 0)
            {
                iMumbleDelay--;
            }

            iCounter++;

            // In the F3 entrance hub the wisp only counts frames and its mumble delay: no
            // knockback, cleaning or leaving.
            if (Program.game.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.GhostShip_F3EntranceHub)
            {
                return;
            }

            // At 0.5 or below, the leftover push is no longer applied or decayed.
            if (v2MoveTo.Length() > 0.5f)
            {
                xOwner.xTransform.v2Pos += v2MoveTo;
                v2MoveTo *= 0.95f;
            }

            // Every 10th frame at most one puddle is cleaned, because of the break. Offset points
            // are compared: a wisp at (400,180) checks from (400,184), and a puddle at (406,174)
            // shifted to (401,174) is about 10 away, under 15, so it is cleaned.
            if (iCounter % 10 == 0)
            {
                for (int i = 0; i < lxWaterEffectAbove.Count; i++)
                {
                    if (Vector2.Distance(xOwner.xTransform.v2Pos + new Vector2(0, 4),
                        lxWaterEffectAbove[i].xTransform.v2Pos + new Vector2(-5, 0)) < 15)
                    {
                        lxWaterEffectAbove[i].xRenderComponent.AsAnimated().SwitchAnimation(2);
                        lxWaterEffectBelow[i].xRenderComponent.AsAnimated().SwitchAnimation(2);

                        lxWaterEffectAbove.RemoveAt(i);
                        lxWaterEffectBelow.RemoveAt(i--);
                        break;
                    }
                }
            }

            // Only a non-client detects the end of cleaning; clients enter state 1 through
            // instruction 2.
            if (lxWaterEffectAbove.Count == 0 && 
                iState == 0 &&
                CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                iState = 1;
                iCounter = 0;
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
                SendClientInstruction(2, new float[]{});
            }

            if (iState == 1)
            {
                // Trigger next victory condition. (Also other stuff)
                if (iCounter == 20 &&
                    CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Fires just the first unset flag of this chain, once, 20 frames into state 1.
                    if (!CAS.Flags.Contains(FlagCodex.FlagID.MaidWisp_F2_ToF3_Dialogue))
                    {
                        Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.MaidWisp_F2_ToF3_Dialogue);                        
                    }
                    else if (!CAS.Flags.Contains(FlagCodex.FlagID.Shortcut_To_F3))
                    {
                        Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.Shortcut_To_F3);
                    }
                    else if (!CAS.Flags.Contains(FlagCodex.FlagID.MaidWisp_F2_ClearWater))
                    {
                        Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.MaidWisp_F2_ClearWater);
                    }
                    else if (!CAS.Flags.Contains(FlagCodex.FlagID.MaidWisp_F2_Dialogue))
                    {
                        Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.MaidWisp_F2_Dialogue);
                    }
                }

                // Walking starts after frame 40 at 1 unit per frame.
                if (iCounter > 40)
                {

                    if (lv2PathToExit != null)
                    {
                        // The first waypoint in list order whose ray has no static hit becomes the
                        // target; if none is clear, the target stays Vector2.Zero.
                        int iFindPath = -1;
                        Vector2 v2TargetPath = Vector2.Zero;
                        for (int i = 0; i < lv2PathToExit.Count; i++)
                        {
                            if (!Program.game._CollisionMaster_RayCastVsStatic(
                                xOwner.xTransform.v2Pos, lv2PathToExit[i], 1, 3, 1))
                            {
                                v2TargetPath = lv2PathToExit[i];
                                iFindPath = i;
                                break;
                            }
                        }

                        Vector2 v2NewMoveTo = Utility.Normalize(v2TargetPath - xOwner.xTransform.v2Pos);
                        // Within 1 unit it snaps onto the waypoint. Only reaching index 0 clears
                        // the path, after which the walk goes on to v2GoHereOnWin.
                        if (Vector2.Distance(xOwner.xTransform.v2Pos, v2TargetPath) <= 1)
                        {
                            xOwner.xTransform.v2Pos = v2TargetPath;
                            if (iFindPath == 0)
                            {
                                lv2PathToExit = null;
                            }
                        }
                        else
                        {
                            xOwner.xTransform.v2Pos += v2NewMoveTo;
                        }

                        // While a path exists the frame ends here, skipping the server position
                        // sync below.
                        return;
                    }

                    Vector2 v2MoveTowards = Utility.Normalize(v2GoHereOnWin - xOwner.xTransform.v2Pos);
                    float fSpeed = 1;
                    // Snapping when within one step stops it from overshooting. Arrival sets
                    // iState to 2, so this walking block stops running.
                    if (Vector2.Distance(xOwner.xTransform.v2Pos, v2GoHereOnWin) <= fSpeed)
                    {
                        xOwner.xTransform.v2Pos = v2GoHereOnWin;
                        iState = 2;
                        // The fade-out is skipped only when the shortcut flag is set and the
                        // ClearWater flag is not.
                        if (!CAS.Flags.Contains(FlagCodex.FlagID.Shortcut_To_F3) ||
                            CAS.Flags.Contains(FlagCodex.FlagID.MaidWisp_F2_ClearWater))
                        {
                            Program.game._EntityMaster_AddWatcher(
                                new Watchers.FadeOutRenderComponent(xOwner.xRenderComponent, 12, 1, 0), true);
                        }
                    }
                    else
                    {
                        xOwner.xTransform.v2Pos += v2MoveTowards * fSpeed;
                    }
                }
            }

            if (bGonnaDie) return;

            // A negative counter works as a countdown for Wait: iCounter++ brings it up to 0, and
            // then the sub-action is cleared.
            if (sSubAction == "Wait")
            {
                if (iCounter < 0)
                {
                    return;
                }
                sSubAction = "";
            }

            // The server position copies the local one on each frame that gets this far.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }

    }
}
