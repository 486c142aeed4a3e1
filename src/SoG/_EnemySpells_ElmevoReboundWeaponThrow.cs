/*
 * Runs a thrown weapon that flies straight, homes back toward its target once it leaves the
 * owner's area, and, after its rebounds are spent, ends 300 updates after its last exit. Update
 * moves it by fVelocity along v2CurrentDir every frame and switches iState between flying out (0),
 * homing back (1) and expiring (2). A fiery weapon that has moved over 15 units from its last fire
 * point inside the area queues itself in lxToRecall, and Recall lays a gas cloud with burn marks.
 * The server sends the rebound position and direction, which clients blend into over 12 frames. A
 * client keeps asking for this state until its first sync arrives.
 */
using System;
using Microsoft.Xna.Framework;
using Watchers;
using Watchers;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_ElmevoReboundWeaponThrow : ISpellInstance
    {
        public AttackPhase xAttackPhasePlayer;
        public WorldActor xTargetPlayer;

        public int iState;
        public int iCounter;

        public float fVelocity;
        /// <summary>
        /// Return trips left; each exit from the home rectangle uses one, and with none left the
        /// weapon enters state 2.
        /// </summary>
        public int iRebounds = 1;
        public Vector2 v2CurrentDir;

        public Vector2 v2FireLastSpawnedAt;
        public bool bFiery;
        /// <summary>
        /// The owner's area: leaving it triggers a rebound, re-entering it ends homing, and fire is
        /// only laid inside it.
        /// </summary>
        public Rectangle recOwnerHomeRec;

        /// <summary>
        /// Extra Update calls still owed on the client; ClientUpdate spends one per call.
        /// </summary>
        public int iClientDelayCompensation;

        private bool bInDelayUpdate;

        public SoundSystem.CueWrapper cueSound;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }

        public void StartSound()
        {
            // Starts the loop cue only once; OnDestroy stops and clears it.
            if(cueSound == null)
                cueSound = CAS.SoundSystem.PlayCue(bFiery? "Elmevo_FireSickle_ProjectileLoop" : "Elmevo_Sickle_ProjectileLoop", xTransform);
        }

        public override void Recall()
        {
            // Leaves a still gas cloud 8 units behind the weapon, lasting 240 frames with a
            // 10-unit hit sphere, plus burn marks in a radius of 12.
            float fV = 0;
            float fVMult = 0;

            int iAt = 4 * 60;

            Vector2 v2Pos = xTransform.v2Pos - v2CurrentDir * 8;

            _EnemySpells_GasCloud xGas = (_EnemySpells_GasCloud)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_MeteorShower_GasCloud, this, v2Pos, true, iAt);
            xGas.DisableNetwork();
            xGas.fVelocity = fV;
            xGas.fVelocityMultiplier = fVMult;
            xGas.iDestroyAt = iAt;
            float fSphereRadius = 10;
            (xGas.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = fSphereRadius;
            xGas.afCloudParameters = new float[] { 20, 120 };
            // The cloud's direction draws from the logic random source, while the burn marks use
            // the visual one.
            xGas.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);

            xGas.Setup();

            CreateFireEffect(v2Pos, iAt, fSphereRadius * 1.2f);
        }

        public void CreateFireEffect(Vector2 v2Pos, int iExistTime, float fRadius)
        {
            // Clients redraw the ring through instruction 4, placing their own random marks.
            SendClientInstruction(4, v2Pos.X, v2Pos.Y, iExistTime, fRadius);
            //create circle of fire
            for (int i = 0; i < (int)fRadius / 2; i++)
            {
                // The loop places one mark per 2 units of radius: radius 12 gives 6 marks, each
                // one of three burn variants picked evenly.
                SortedAnimated.SortedAnimatedEffects en = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnA;

                int iRandom = CAS.RandomInVisual.Next(3);

                if (iRandom == 2)
                {
                    en = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnB;
                }
                else if (iRandom == 1)
                {
                    en = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnC;
                }

                // A random direction times a random fraction of fRadius, so marks are denser near
                // the centre.
                Vector2 v2MarkerPos = v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * ((float)CAS.RandomInVisual.NextDouble() * fRadius);

                SortedAnimated xSa = Program.game._EffectMaster_AddEffect(new SortedAnimated(
                    v2MarkerPos, en,
                    RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

                ScaleInRenderComponent xScale = new ScaleInRenderComponent(xSa.xRenderComponent, 8,
                    0, 0, ScaleInRenderComponent.DimensionToScale.Both);
                // The fade's timing argument is iExistTime - 5 plus 0 to 19 random frames,
                // staggering the marks around the cloud's lifetime.
                FadeOutRenderComponent xFade = new FadeOutRenderComponent(xSa.xRenderComponent, 15,
                    iExistTime - 5 + CAS.RandomInVisual.Next(20), xSa, 1, 0);

                Program.game._EntityMaster_AddWatcher(xScale, false);
                Program.game._EntityMaster_AddWatcher(xFade, false);
            }
        }

        public override void ClientUpdate()
        {
            // Until the server's first state arrives, asks again at every fourth counter value.
            if (!CLIENT_bInitSyncedDone && iCounter % 4 == 0)
            {
                SendServerRequest(0);
            }

            // Runs one extra Update per call while delay compensation is owed, letting the client
            // catch up; the flag blocks nesting.
            if (iClientDelayCompensation > 0 && !bInDelayUpdate)
            {
                iClientDelayCompensation--;
                bInDelayUpdate = true;

                Update();

                bInDelayUpdate = false;
            }
            Update();
        }

        public Vector2 CLIENT_v2ReboundGhostPosition;
        public Vector2 CLIENT_v2ReboundOriginalTrajectoryPosition;
        public int CLIENT_iCourseCorrectCounter;

        private bool CLIENT_bInitSyncedDone;

        public override void Update()
        {
            if (bToBeDestroyed)
                return;

            iCounter++;

            // Movement comes before the state logic, so the weapon keeps moving in every state,
            // including the 12 held frames of state 1 and while expiring.
            xTransform.v2Pos += fVelocity * v2CurrentDir;

            if (iState == 0)
            {//initial state, move towards target

                // Client blend after a rebound message. Ghost and old-path points both advance
                // with the weapon, and the position is lerped between them with weight counter/12,
                // reaching the ghost at counter 12 and then stopping.
                if (CLIENT_iCourseCorrectCounter > 0)
                {
                    int iCorrectTotal = 12;

                    CLIENT_v2ReboundGhostPosition += fVelocity * v2CurrentDir;
                    CLIENT_v2ReboundOriginalTrajectoryPosition += fVelocity * v2CurrentDir;

                    xTransform.v2Pos = Vector2.Lerp(CLIENT_v2ReboundOriginalTrajectoryPosition, CLIENT_v2ReboundGhostPosition,
                        CLIENT_iCourseCorrectCounter / (float)iCorrectTotal);

                    if (CLIENT_iCourseCorrectCounter == iCorrectTotal)
                    {
                        CLIENT_iCourseCorrectCounter = 0;
                    }
                    else
                        CLIENT_iCourseCorrectCounter++;
                }

                // The 30-frame guard must pass before an exit counts. Clearing hit entities lets
                // the return trip hit the same targets again.
                if (iCounter > 30 && !recOwnerHomeRec.Contains(Utility.Vector2ToPoint(xTransform.v2Pos)))
                {
                    if (iRebounds > 0)
                    {
                        iState = 1;
                        iCounter = 0;
                        iRebounds--;
                        xAttackPhasePlayer.lxHitEntities.Clear();
                    }
                    else
                    {
                        iState = 2;
                        iCounter = 0;
                    }
                }
            }
            else if (iState == 1)
            {
                // For 12 frames the weapon holds its course. Then it steers toward the target with
                // a lerp weight rising from 0.01 by 0.1 every 40 frames; for example, 0.06 after
                // 20 frames.
                int iIgnoreStageThree = 12;
                if (iCounter < iIgnoreStageThree)
                    return;

                int iC = iCounter - iIgnoreStageThree;

                Vector2 v2ToPlayer = Utility.Normalize(xTargetPlayer.xTransform.v2Pos - xTransform.v2Pos);

                v2CurrentDir = Vector2.Lerp(v2CurrentDir, v2ToPlayer, 0.01f + 0.1f * (iC / 40f));


                // Back inside the area the weapon returns to state 0, and the server sends its
                // exact position and direction to clients.
                if (recOwnerHomeRec.Contains(Utility.Vector2ToPoint(xTransform.v2Pos)))
                {
                    iState = 0;
                    iCounter = 0;

                    SendClientInstruction(0, xTransform.v2Pos.X, xTransform.v2Pos.Y, v2CurrentDir.X, v2CurrentDir.Y);
                }
            }
            else if (iState == 2)
            {
                // 300 updates after the last exit, the weapon ends and its attack phase is
                // unregistered.
                if (iCounter >= (60 * 5))
                {
                    bToBeDestroyed = true;
                    xAttackPhasePlayer.UnregisterCurrent();
                }
            }

            if (bFiery && Vector2.Distance(v2FireLastSpawnedAt, xTransform.v2Pos) > 15 && recOwnerHomeRec.Contains(Utility.Vector2ToPoint(xTransform.v2Pos)))
            {
                v2FireLastSpawnedAt = xTransform.v2Pos;

                // Only non-clients queue the recall; clients receive the fire ring through
                // instruction 4.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    Program.game.xEntityMaster.lxToRecall.Add(this);
            }
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            xTransform.DoPush(1.0f);
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Rebound: the server position is pushed ahead by up to 8 frames of travel to cover
            // client delay. For example, fVelocity 3 with 10 frames of delay puts the ghost 24
            // units ahead, which is then blended in from counter 1.
            if (byInstructionID == 0)
            {//rebound
                iState = 0;
                iCounter = 0;

                CLIENT_iCourseCorrectCounter = 1;
                CLIENT_v2ReboundGhostPosition = new Vector2(afParams[0], afParams[1]);
                CLIENT_v2ReboundOriginalTrajectoryPosition = xTransform.v2Pos;

                v2CurrentDir = new Vector2(afParams[2], afParams[3]);

                CLIENT_v2ReboundGhostPosition += v2CurrentDir * fVelocity * Math.Min(CAS.ClientDelayInFrames, 8);
            }
            else if (byInstructionID == 1)
            {
                // Reply to the sync request; only the first is applied, handled as a rebound.
                if (!CLIENT_bInitSyncedDone)
                {
                    CLIENT_bInitSyncedDone = true;
                    
                    InstructionsFromServer(0, afParams);
                }
            }
            else if (byInstructionID == 4)
            {
                CreateFireEffect(new Vector2(afParams[0], afParams[1]), (int)afParams[2], afParams[3]);
            }
        }

        public override void OnClientRequest(byte byInstructionID, params float[] afParams)
        {
            // Answers a client's sync request with the current position and direction.
            if (byInstructionID == 0)
            {
                SendClientInstruction(1, xTransform.v2Pos.X, xTransform.v2Pos.Y, v2CurrentDir.X, v2CurrentDir.Y);
                
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            // Stops the loop with the weapon; clearing the field lets StartSound start a fresh
            // cue.
            if(cueSound != null)
            {
                cueSound.Stop();
                cueSound = null;
            }
            base.OnDestroy();
        }

    }
}
