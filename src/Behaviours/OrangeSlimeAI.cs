/*
 * Runs the enemy AI for an orange slime as a tick-driven state machine. OnUpdate advances iCounter
 * each tick and moves between idle, hopping and a spinning saw attack. Animation callbacks drive
 * the attack: they build the hitbox, start and stop the saw sound, and return the slime to idle.
 * The server or host makes the decisions and mirrors them to clients through numbered
 * instructions, which InstructionsFromServer replays. Elite slimes leave gas clouds with burning
 * ground during the attack and drop fire bombs when removed. Kill is the single path into the
 * dying state, and the teardown hooks release the attack hitbox and the looping sound cue.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;

using System.IO.Compression;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Xact;
using Microsoft.Xna.Framework.Media;


using Lidgren.Network;

using SoG;

namespace Behaviours
{
    public class OrangeSlimeAI : EnemyBehaviour
    {
        /// <summary>
        /// Tick counter shared by every state. It rises by one each OnUpdate, and other code sets
        /// it to a value that schedules the next decision, for example 50 when going idle or -40
        /// after a perfect guard.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Set once by Kill. After that OnUpdate only advances iCounter, and further Kill calls
        /// return early.
        /// </summary>
        bool bGonnaDie;
        int iCurrentSpeed;
        /// <summary>
        /// Radius used for target search. Twice this value is the distance at which a lock-on or
        /// taunt is dropped or ignored.
        /// </summary>
        public float fAggroDistance = 200;

        /// <summary>
        /// Normalized movement direction. It is used for hops, for bouncing away off a shield, and
        /// as the smoothed heading while the saw attack is running.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Secondary state tag. While it is "Wait", OnUpdate does nothing further until iCounter is
        /// no longer negative, and ChangeAction clears it.
        /// </summary>
        public string sSubAction = "";
        /// <summary>
        /// Looping saw sound, started and stopped by animation callbacks 3 and 4 and also stopped
        /// on destruction.
        /// </summary>
        SoundSystem.CueWrapper cueSawLoop = null;

        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            SpecialAttack
        }
        public Action enCurrentAction;

        /// <summary>
        /// Keeps the creation-time base move speed, because starting an attack overwrites
        /// fBaseMoveSpeed.
        /// </summary>
        public float fTrueMoveSpeed;

        public OrangeSlimeAI(Enemy xEnemy)
        {
            xOwner = xEnemy;

            // In RogueLike mode the slime starts with the same 1000 radius that MakeAgressive
            // sets.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000;
            }
        }

        public override void OnCreation()
        {
            fTrueMoveSpeed = xOwner.xBaseStats.fBaseMoveSpeed;
        }

        //Sets aggro radius to immense (only for the logic, not the actor so will have no effect on graphics)
        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only the server or host decides the death. Clients receive instruction 0 and run
            // Kill through InstructionsFromServer.
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Direction = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fKnockbackModifier = xKillingAP.xStats.fDamageModifier;
                if (fKnockbackModifier > 1.5f)
                {
                    fKnockbackModifier = 1.5f;
                }
                v2Direction *= fKnockbackModifier;
                Kill();

                SendClientInstruction(0);
            }
        }
        /// <summary>
        /// Hitbox of the saw attack while it is running, created by animation callback 0. Every
        /// teardown path unregisters it.
        /// </summary>
        public AttackPhase xAP;
        public override void OnDestruction(AttackPhase xKillingAP)
        {
            // Stops the saw hitbox from staying registered after the slime is gone.
            if (xAP != null)
            {
                xAP.UnregisterCurrent();
            }
            // The cue loops, so it would keep playing unless it is stopped here.
            if (cueSawLoop != null && cueSawLoop.IsPlaying)
            {
                cueSawLoop.Stop();
            }
            cueSawLoop = null;
        }

        public override void OnRemoval()
        {
            // Elite slimes leave fire when removed. One bomb goes on their own position, and on
            // difficulty above 0 three more are thrown around them. Clients skip this step so the
            // bombs are not created twice.
            if (bIsElite && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Program.game._Spells_CreateFireBomb(null, ISpellInstance.iIDPool++, xOwner.xTransform.v2Pos, xOwner.xTransform.v2Pos, 50, xOwner.xBaseStats.iATK * 2, true);

                if (CAS.DifficultySetting > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        Vector2 v2GoalPos = xOwner.xTransform.v2Pos;
                        // Tries up to 41 random points 10 to 40 units away and keeps the first one
                        // whose 5-radius check against static geometry is clear. If every try
                        // collides, the last sampled point is used.
                        for (int x = 0; x <= 40; x++)
                        {
                            v2GoalPos = xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (10 + 30 * (float)CAS.RandomInLogic.NextDouble());
                            if (!Program.game._CollisionMaster_CheckVsStatic(v2GoalPos, 5, xOwner.xCollisionComponent.ibitCurrentColliderLayer))
                            {
                                break;
                            }
                        }
                        // The three bombs get 60, 70 and 80 as that argument, for i = 0, 1 and 2.
                        Program.game._Spells_CreateFireBomb(null, ISpellInstance.iIDPool++, xOwner.xTransform.v2Pos, v2GoalPos, (ushort)(60 + 10 * i), xOwner.xBaseStats.iATK * 2, true);
                    }
                }
            }

            if (xAP != null)
            {
                xAP.UnregisterCurrent();
            }
        }

        /// <summary>
        /// Idempotent death. It turns off combat colliders, makes the movement colliders ghost,
        /// cancels any attack, stops network sync of animation and position, and flags the actor
        /// for destruction.
        /// </summary>
        public void Kill()
        {
            if (bGonnaDie)
            {
                return;
            }
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

            xOwner.xAttackPhase.CancelPhase();
            if (xAP != null)
            {
                xAP.UnregisterCurrent();
                xAP = null;
            }
            // Clients stop following the server's animation and position from this point on, so
            // the dying slime is not pulled back into sync.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;
            // It goes at once, leaving its death effect (as OrangeSlimeAI_Ally's death does).
            xOwner.bToBeDestroyed = true;
        }

        /// <summary>
        /// Changes state and always clears sSubAction. A caller that needs a sub-action must set it
        /// after this call.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Server-only broadcast of the full state. It writes message type 1 followed by the
        /// action, the sub-action and the reset flag, in the order that OnAdvancedNetworkMessage
        /// reads them.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage outmsg = CreateMessage(false);
                outmsg.Write(((byte)1));
                outmsg.Write((Int32)enCurrentAction);
                outmsg.Write(sSubAction);
                outmsg.Write(bResetCounter);
                SendMessage(outmsg);
            }
        }

        /// <summary>
        /// Only hits on players matter. An unshielded hit shortens the attack, a perfect guard
        /// stops it, and any other shielded hit turns the slime's heading away from the player.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!(xBaseStats.xOwner is PlayerEntity))
            {
                return;
            }

            // The hit spark follows the player's transform. iCounter is set to 280 so the attack's
            // limit of 300 is reached 20 updates later, provided animation 11 is playing.
            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    IEffect xNewHit = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                    xNewHit.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xNewHit.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xNewHit.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
                iCounter = 280;
                return;
            }
            
            if (xBaseStats.PerfectGuardDeflectionActive)
            {
                // With iCounter at -40 and idle acting at 80, the slime waits 120 updates before
                // its next decision. Instruction 2 puts clients into the same idle state.
                xOwner.xRenderComponent.SwitchAnimation(12);

                iCounter = -40;// Give it a bit of respite
                enCurrentAction = Action.Chillin;

                SendClientInstruction(2);

                return;
            }

            // A normal block reverses the heading, and the attack's steering Lerp then turns it
            // back toward the target gradually.
            v2RandMoveDir = Utility.Normalize((xOwner.xTransform.v2Pos - xBaseStats.xOwner.xTransform.v2Pos));
        }
        /// <summary>
        /// Attacks with negative breaking power only get the base handling. Anything else
        /// interrupts a running saw attack and raises the aggro radius to at least 500.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            if (xAtPhase.xStats.iBreakingPower < 0)
            {
                return;
            }

            if (enCurrentAction == Action.NormalAttack)
            {
                enCurrentAction = Action.Chillin;
                iCounter = 0;
                // Instruction 3 puts clients back to idle and resumes animation sync. The hitbox
                // is dropped here so the interrupted attack cannot keep dealing damage.
                SendClientInstruction(3);

                if (xAP != null)
                {
                    xAP.UnregisterCurrent();
                    xAP = null;
                }
            }
            fAggroDistance = Math.Max(fAggroDistance, 500);
        }

        /// <summary>
        /// Spawns 10 burning-ground sprites within 10 units of v2Pos. Each gets a scale-in watcher
        /// and a fade-out watcher whose third argument lies between iExistTime - 5 and iExistTime +
        /// 14, for example 555 to 574 when iExistTime is 560. Clients are first sent instruction 4
        /// with the position and the time.
        /// </summary>
        public void CreateFireEffect(Vector2 v2Pos, int iExistTime)
        {
            SendClientInstruction(4, v2Pos.X, v2Pos.Y, iExistTime);

            float fDispersal = 10;
            for (int x = 0; x < 10; x++)
            {
                SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnA;
                // Next(3) gives 0, 1 or 2, which selects variant A, C or B with equal chance.
                int iEffect = CAS.RandomInVisual.Next(3);
                if (iEffect == 2)
                {
                    enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnB;
                }
                else if (iEffect == 1)
                {
                    enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnC;
                }
                Vector2 v2FirePos = v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * fDispersal;
                SortedAnimated xSecondFire = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2FirePos, enEffect));
                Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xSecondFire.xRenderComponent, 8, 0, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, 1));
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xSecondFire.xRenderComponent, 15, iExistTime - 5 + CAS.RandomInVisual.Next(20), xSecondFire, 1, 0));
                xSecondFire.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
            }
        }

        /// <summary>
        /// Type 0 sets the locked-on actor, and a null actor sends the slime back to idle with its
        /// counter reset. Type 1 applies a state sent by SendAction. The sub-action is read after
        /// ChangeAction, which would otherwise clear it.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byMessageType = msg.ReadByte();
            if (byMessageType == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                    return;
                }
            }
            else if (byMessageType == 1)
            {
                Action enNewAction = (Action)msg.ReadInt32();
                ChangeAction(enNewAction);
                sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                {
                    iCounter = 0;
                }
            }
        }
        /// <summary>
        /// Client side of SendClientInstruction. 0 kills the slime, 1 starts the attack at the
        /// speed in afParams[0], 2 and 3 return it to idle, and 4 replays the fire effect at
        /// (afParams[0], afParams[1]) for afParams[2] ticks.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill();
            }
            else if (byInstructionID == 1)
            {
                xOwner.xBaseStats.fBaseMoveSpeed = afParams[0];
                // During the attack the client plays its own animation instead of the server's,
                // until instruction 2 or 3 turns sync back on.
                xOwner.bSyncAnimationWithServer = false;
                xOwner.xRenderComponent.SwitchAnimation(10);
                enCurrentAction = OrangeSlimeAI.Action.NormalAttack;
                iCounter = 0;
            }
            else if (byInstructionID == 2)
            {
                xOwner.bSyncAnimationWithServer = true;
                xOwner.xRenderComponent.SwitchAnimation(12);
                enCurrentAction = Action.Chillin;
            }
            else if (byInstructionID == 3)
            {
                enCurrentAction = Action.Chillin;
                xOwner.bSyncAnimationWithServer = true;
            }
            else if (byInstructionID == 4)
            {
                CreateFireEffect(new Vector2(afParams[0], afParams[1]), (int)(afParams[2]));
            }
        }
        /// <summary>
        /// Animation events pass a code in afAlterableValues[0]. 0 starts the saw, 2 sets idle, 3
        /// and 4 start and stop the loop sound, and 1 does nothing.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)//Start Attack
            {
                // iCounter restarts here, so the 300-tick limit and the elite cloud timing are
                // measured from the start of the saw.
                iCounter = 0;
                xOwner.xRenderComponent.SwitchAnimation(11);

                // Clients only change the animation. The hitbox exists only where the game logic
                // runs.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }

                // Unregisters any hitbox left from an earlier attack before it is replaced, so two
                // are never registered at once.
                if (xAP != null)
                {
                    xAP.UnregisterCurrent();
                }

                xAP = new AttackPhase(xOwner);
                xAP.lenLayers.Add(Collider.ColliderLayers.Players);
                xAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                xAP.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                Vector2 v2Offset = new Vector2(-1, -2);
                // Radius-9 sphere offset by (-1, -2) that follows the slime's transform and uses
                // its collider layers.
                SphereCollider xCollider = new SphereCollider(9, v2Offset, xOwner.xTransform, 10000, xOwner);
                xAP.lxCurrentColliders.Add(xCollider);
                xCollider.xAttackPhase = xAP;
                xCollider.bIsLarge = false;
                xCollider.bIsFlying = false;
                xCollider.ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;

                xAP.xStats.fKnockBack = 30;
                // On an elite, knockback is redistributed only on a perfect guard, which then
                // pushes back 10.
                if (bIsElite)
                {
                    xAP.xStats.enKnockbackShieldRedistribution = AttackStats.KnockbackShieldRedistribution.OnlyOnPerfectGuard;
                    xAP.xStats.fKnockBackOnPerfectGuard = 10;
                }
                xAP.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
                xAP.xStats.enAttackElement = AttackStats.Element.Neutral;
                xAP.xStats.enAttackType = AttackStats.Type.Physical;
                xAP.xStats.bNonDamaging = xOwner.bNonDamaging;
                xAP.RegisterCurrent();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)//End Attack
            {

            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)//Set Idle
            {
                enCurrentAction = OrangeSlimeAI.Action.Chillin;
                // With iCounter at 50, the idle branch makes its next decision after 30 more
                // updates, when iCounter reaches 80.
                iCounter = 50;
                xOwner.xRenderComponent.SwitchAnimation(0);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)//Start SawLoop
            {
                // The cue is kept so that event 4 or OnDestruction can stop it.
                cueSawLoop = Program.game.xSoundSystem.PlayCue("OrangeSlimeSawLoop", xOwner, true, false); 
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)//Stop SawLoop
            {
                if (cueSawLoop != null && cueSawLoop.IsPlaying)
                {
                    cueSawLoop.Stop();
                }
                cueSawLoop = null;
            }

        }
        public override void OnClientUpdate()
        {
            OnUpdate();
            // The bInCatchUpUpdate flag stops the extra update from calling itself again. Each client update
            // runs at most one extra step to work off iClientDelayToCover.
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
            if (!bActive)
            {
                return;
            }
            // iCounter is increased before the dying check, so it keeps counting even after Kill.
            iCounter++;
            if (bGonnaDie)
            {
                return;
            }
            if (sSubAction == "Wait")
            {
                if (iCounter < 0)
                {
                    return;
                }
                else
                {
                    sSubAction = "";
                }
            }
            // Idle decides at 80 ticks or later. It first drops a lock-on that is farther than
            // twice the aggro radius, then searches within the radius. A taunt source within twice
            // the radius overrides the search result.
            if (enCurrentAction == Action.Chillin && iCounter >= 80)
            {
                if (xPlayerLockedOnto != null)
                {
                    if (Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos) > fAggroDistance * 2)
                    {
                        xPlayerLockedOnto = null;
                    }
                }
                float fDistance;
                WorldActor xTarget = FindTarget(TargetSearchParameters.Closest, fAggroDistance, out fDistance);
                if (xTauntSource != null && xTarget != xTauntSource && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance * 2)
                {
                    xTarget = xTauntSource;
                }
                if (xTarget != null)
                {
                    xPlayerLockedOnto = xTarget;
                }
                if (xPlayerLockedOnto != null)
                {
                    enCurrentAction = Action.Walkin;
                    v2RandMoveDir = Utility.Normalize((xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos));
                    xOwner.xRenderComponent.SwitchAnimation(1);
                }
                // A target closer than 100 skips the hop and starts the wind-up. Other orange
                // slimes already attacking slow this one: 0 others give 1.6, 1 gives 1.4, 2 gives
                // 1.2, and 3 wrap back to 1.6.
                if (fDistance < 100)
                {
                    xOwner.xRenderComponent.SwitchAnimation(10);
                    enCurrentAction = Action.NormalAttack;
                    List<Enemy> lxOrangeSlimes = Program.game.GetEnemiesOfType(EnemyCodex.EnemyTypes.Desert_OrangeSlime);
                    int iAttackingCount = 0;
                    foreach (Enemy xSlime in lxOrangeSlimes)
                    {
                        if (xSlime.xBehaviour != this && ((xSlime.xBehaviour as OrangeSlimeAI).enCurrentAction) == Action.NormalAttack)
                        {
                            ++iAttackingCount;
                        }
                    }
                    xOwner.xBaseStats.fBaseMoveSpeed = 1.6f - (iAttackingCount % 3) * 0.2f;
                    SendClientInstruction(1, xOwner.xBaseStats.fBaseMoveSpeed);
                }
                if (xPlayerLockedOnto == null)
                {
                    // Without a target, the slime wanders in a random direction with a
                    // one-in-three chance. Otherwise it subtracts 30, which puts the next check 30
                    // updates away.
                    if (CAS.RandomInLogic.Next(3) == 0)
                    {
                        v2RandMoveDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                        enCurrentAction = Action.Walkin;
                        iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation(1);
                    }
                    else
                    {
                        iCounter -= 30;
                    }
                }
            }
            if (enCurrentAction == Action.Walkin)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // The hop ends when animation 1 is no longer playing. The slime only moves on
                    // rendered frames in the 2 to 6 range, so its motion follows the hop in the
                    // sprite.
                    if (xOwner.xRenderComponent.GetCurrentAnimation().iID != 1)
                    {
                        enCurrentAction = Action.Chillin;
                        iCounter = 0;
                    }
                    int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
                    if (Utility.IsWithinRange(iFrame, 2, 6))
                    {
                        xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                    }
                }
            }
            if (enCurrentAction == Action.NormalAttack)
            {
                // Speeds the animation up by 3% per update until it passes 2. Starting from 1,
                // that takes 24 updates, since 1.03^24 is about 2.03. This runs on clients too,
                // before their early return.
                if (xOwner.xRenderComponent.fAnimationTimeWarp < 2)
                {
                    xOwner.xRenderComponent.fAnimationTimeWarp *= 1.03f;
                }

                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }

                // The attack ends at once if the target is lost. Instruction 2 makes clients
                // match.
                if (xPlayerLockedOnto == null)
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(12);
                    SendClientInstruction(2);
                    return;
                }
                // Steering and damage only happen during the saw animation 11, which callback 0
                // starts.
                if (xOwner.xRenderComponent.iActiveAnimation == 11)
                {
                    Vector2 v2Goal = Utility.Normalize((xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos));
                    // Turns 7% of the way toward the target each update. Movement speed scales
                    // with the time warp divided by 2, so the slime reaches full speed once the
                    // warp hits 2.
                    v2RandMoveDir = Vector2.Lerp(v2RandMoveDir, v2Goal, 0.07f);
                    xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed * (xOwner.xRenderComponent.fAnimationTimeWarp / 2);

                    // Clearing the hit list every 4 ticks lets the saw hit the same target again.
                    if (iCounter % 4 == 0)
                    {
                        xAP.lxHitEntities.Clear();
                    }
                    // Elite slimes leave a stationary gas cloud 8 units behind them at ticks 11,
                    // 21, 31 and so on. The cloud lasts 500 + 60 × difficulty ticks, and a fire
                    // effect of the same length goes with it.
                    if (bIsElite && iCounter > 10 && iCounter % 10 == 1)
                    {
                        float fSpeed = 0;
                        float fSpeedMod = 0;
                        int iTime = (500 + CAS.DifficultySetting * 60);
                        Vector2 v2Spawn = xOwner.xTransform.v2Pos - v2RandMoveDir * 8;
                        _EnemySpells_GasCloud xCloud = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_GasCloud, xOwner, v2Spawn, true, iTime) as _EnemySpells_GasCloud;
                        xCloud.DisableNetwork();
                        xCloud.fVelocity = fSpeed;
                        xCloud.fVelocityMultiplier = fSpeedMod;
                        xCloud.iDestroyAt = iTime;
                        ((xCloud.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius) = 8;
                        xCloud.afCloudParameters = new float[] { 20, 120 };
                        xCloud.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                        xCloud.Setup();
                        CreateFireEffect(v2Spawn, iTime);
                    }
                    // The saw attack lasts at most 300 ticks after it starts, and less after an
                    // unshielded hit.
                    if (iCounter >= 300)
                    {
                        xAP.UnregisterCurrent();
                        enCurrentAction = Action.Chillin;
                        iCounter = 0;
                        xOwner.xRenderComponent.SwitchAnimation(12);
                        SendClientInstruction(2);
                    }
                }
            }
        }
    }
}
