/*
 * Drives a small bouncing eye that is spawned in chains under an EvilEyeAI boss. Initialize starts
 * the eye hopping through a list of jump targets, and OnUpdate moves it through each 32-tick hop.
 * Three-quarters of the way through its first hop, an eye with spawns left queues itself in
 * lxToRecall; Recall then spawns the next eye at the same origin with one fewer spawn and links it
 * as xNextInJumpChain. Kill runs either locally or on a server instruction. It reports the death
 * up the parent chain and starts a countdown that ends in an explosion, shockwaves and sometimes a
 * gas cloud. A finished countdown also pushes fast-jump credit down the chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoG;
using Watchers;

namespace Behaviours
{
    public class MiniBounceEyeV2AI : EnemyBehaviour
    {
        private int iCurrentSpeed;
        /// <summary>
        /// Tick count within the current hop or action. JumpTo and the end of each hop reset it to
        /// 0, and a "Wait" sub-action holds for as long as it is negative.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Set once by Kill. It makes later Kill calls return at once and switches OnUpdate into
        /// the post-death countdown.
        /// </summary>
        public bool bGonnaDie;

        public enum Action { Chillin, Walkin, NormalAttack, TakingDamage, SpecialAttack }

        public EvilEyePupilRenderComponent rcEye;

        public Vector2 v2JumpOrigin;
        public Vector2 v2JumpTarget;
        /// <summary>
        /// Initialize replaces this with the caller's list, and Recall hands the same list to the
        /// next eye. PlotDeathCourse assigns this eye a new list of its own.
        /// </summary>
        public List<Vector2> lv2AllJumpTargets = new List<Vector2>();
        public Vector2 v2SupposedToBe;
        /// <summary>
        /// Recorded in Initialize. Recall spawns the next eye here, so every eye in a chain starts
        /// from its parent's spawn point.
        /// </summary>
        public Vector2 v2SpawnOrigin;

        public int iCountDownToBlow;

        /// <summary>
        /// Index of the next target. It is 1 after Initialize's first jump, then rises by one per
        /// hop, or by two when fast-jump credit is spent.
        /// </summary>
        public int iJumpPosition;
        public MiniBounceEyeV2AI xNextInJumpChain;
        public EnemyBehaviour xParentInJumpChain;

        public EvilEyeAI xBossEye;

        /// <summary>
        /// Further eyes still to spawn after this one. Recall passes one fewer to the new eye and
        /// then zeroes this, so an eye spawns a successor at most once.
        /// </summary>
        public int iShouldSpawnNewJumpChain;
        public Action enCurrentAction;

        public StaticRenderComponent rcShadow;
        public bool bDoneFirstJump;

        /// <summary>
        /// Accumulated skip credit. Each whole unit is spent at the end of a hop to skip one
        /// target.
        /// </summary>
        public float fFastJump;
        public int iJumpsSinceTargetChange;

        /// <summary>
        /// Starts at 200. It becomes 1000 in roguelike mode or after MakeAgressive, and is raised
        /// to at least 500 once the eye is hit.
        /// </summary>
        public float fAggroDistance = 200f;
        private Vector2 v2RandMoveDir = Vector2.Zero;

        public MiniBounceEyeV2AI(Enemy xEnemy)
        {
            xOwner = xEnemy;

            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike) { fAggroDistance = 1000; }
        }
        /// <summary>
        /// Sets up a chain member and starts its first hop toward lv2AllJumpTargets[0] right away.
        /// Colliders stay inactive and the eye untargetable until that hop lands in OnUpdate. It
        /// dereferences rcEye and reads index 0, so OnCreation must already have run and the list
        /// must be non-empty.
        /// </summary>
        public void Initialize(int iMoreToSpawn, EnemyBehaviour xParent, EvilEyeAI xBossEye, List<Vector2> lv2AllJumpTargets) 
        {
            this.xBossEye = xBossEye;
            this.v2SpawnOrigin = xOwner.xTransform.v2Pos;
            this.iShouldSpawnNewJumpChain = iMoreToSpawn;
            this.xParentInJumpChain = xParent;
            this.lv2AllJumpTargets = lv2AllJumpTargets;

            JumpTo(lv2AllJumpTargets[0]);
            iJumpPosition++;

            rcEye.xToFollow = CAS.LocalPlayer.xEntity.xTransform;

            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Inactive);
            xOwner.xBaseStats.bUntargetable = true;

            // In the blue-eye variant only the last eye of a chain, the one with no spawns left,
            // gets the blue iris. Earlier eyes get bUltimateGuard until MakeBlue clears it.
            if(xBossEye.bTailJumpingVariant_HitTheBlueEye)
            {
                if(iMoreToSpawn == 0)
                {
                    rcEye.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/JumpingEyes/Iris_Blue");
                }
                else
                {
                    xOwner.xBaseStats.bUltimateGuard = true;
                }
            }
        }

        /// <summary>
        /// Turns this eye into the vulnerable blue one by swapping the iris texture, dropping
        /// bUltimateGuard and adding a ghost-image flash.
        /// </summary>
        public void MakeBlue()
        {
            rcEye.txTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/JumpingEyes/Iris_Blue");
            xOwner.xBaseStats.bUltimateGuard = false;
            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, 0.03f, 0.7f, 0.01f));
        }
        /// <summary>
        /// Records the current position as the origin and resets iCounter. Switching to Walkin
        /// makes OnUpdate lerp from origin to target over the next 32 ticks.
        /// </summary>
        public void JumpTo(Vector2 v2Pos) { v2JumpOrigin = xOwner.xTransform.v2Pos; v2JumpTarget = v2Pos; iCounter = 0; enCurrentAction = Action.Walkin; }

        /// <summary>
        /// Builds the shadow and the eye render component that Initialize, MakeBlue and OnUpdate
        /// use later. The shadow starts with alpha 0 and its real texture held in txTwilightRender
        /// behind the forced null texture; OnUpdate sets its alpha to 1 once hopping starts.
        /// </summary>
        public override void OnCreation()
        {        
            rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Ghost Ship/Skeleton/Idle/ShadowSingle"), xOwner.xTransform);

            rcShadow.fAlpha = 0f;
            rcShadow.txTwilightRender = rcShadow.txTexture;
            rcShadow.txTexture = RenderMaster.txNullTex_ForceRender;
            Program.game.xRenderMaster.RegisterBelowSorted(rcShadow);
            rcShadow.v2Offset = new Vector2(8, 3);

            rcEye = new EvilEyePupilRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/JumpingEyes/Iris"),
                CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/EvilEye/JumpingEyes/Eye"),
                new Vector2(-12, -20), xOwner.xRenderComponent);
            // The eye is added to the owner's chain render list, so it draws with the body;
            // bRegistered is set by hand because it is not registered on its own.
            xOwner.xRenderComponent.lxChainRender.Add(rcEye);

            rcEye.bRegistered = true;

            rcEye.fHalfWidth = 10; rcEye.fYBaseOffset = -5; rcEye.fYMaxAdjust = 3; rcEye.v2IrisOffset = new Vector2(6, 6);
            rcEye.fAlpha = 0f; rcEye.xToFollow = CAS.LocalPlayer.xEntity.xTransform;
        }
        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }
        /// <summary>
        /// Only the non-client side acts here. Kill runs before SendClientInstruction so that
        /// iShockwaveSpellID is already reserved when it is sent; clients apply that ID in
        /// InstructionsFromServer before their own Kill.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2PushBack = (Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos));

                float fModifierPassedOn = xKillingAP.xStats.fDamageModifier;
                if (fModifierPassedOn > 1.5f) { fModifierPassedOn = 1.5f; }
                v2PushBack *= fModifierPassedOn;

                Kill();
                SendClientInstruction(0, iShockwaveSpellID);
            }
        }
        /// <summary>
        /// Spawns the next chain member at v2SpawnOrigin and initializes it with this eye as parent
        /// and the same boss and target list. The new eye starts hopping from that origin as well.
        /// </summary>
        public override void Recall()
        {
            Enemy xSpawn = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.GhostShip_MiniEye, v2SpawnOrigin, xOwner.xCollisionComponent.ibitCurrentColliderLayer, 0f, false);

            ((xSpawn.xBehaviour) as MiniBounceEyeV2AI).Initialize(iShouldSpawnNewJumpChain - 1, this, this.xBossEye, lv2AllJumpTargets);
            xNextInJumpChain = (xSpawn.xBehaviour) as MiniBounceEyeV2AI;
            iShouldSpawnNewJumpChain = 0;
        }
        /// <summary>
        /// Kills the eye with the longer 180-tick delay and lays out iJumps evenly spaced targets
        /// along the line to v2Target. For example, a target 90 units away with iJumps 3 gives
        /// points at 30, 60 and 90. OnUpdate keeps hopping through them while the countdown runs.
        /// </summary>
        public void PlotDeathCourse(Vector2 v2Target, int iJumps)
        {
            Kill();
            bExtraExplosionDelay = true;

            iJumpPosition = 0;
            lv2AllJumpTargets = new List<Vector2>();
            Vector2 v2Dir = Utility.Normalize(v2Target - xOwner.xTransform.v2Pos);
            float fMaxDist = Vector2.Distance(v2Target, xOwner.xTransform.v2Pos);
            fMaxDist = fMaxDist / iJumps;

            for (int i = 0; i < iJumps; i++)
            {
                lv2AllJumpTargets.Add(xOwner.xTransform.v2Pos + v2Dir * (i + 1) * fMaxDist);
            }
        }
        /// <summary>
        /// Idempotent through bGonnaDie. It turns off combat collision, ghosts movement collision,
        /// cancels any attack and stops network syncing, then reports the death upward on the
        /// non-client side.
        /// </summary>
        public void Kill()
        {
            if (bGonnaDie) { return; }

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            bGonnaDie = true;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) { CallbackEyeDeath(); }

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Eight consecutive IDs are reserved because OnUpdate creates up to eight
                // shockwaves with IDs iShockwaveSpellID + 0 through + 7. Clients take the base ID
                // from the server and reserve none.
                iShockwaveSpellID = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += 8;
            }        
        }
        public string sSubAction = "";
        private void ChangeAction(Action enChangeTo) { enCurrentAction = enChangeTo; sSubAction = ""; }
        /// <summary>
        /// Server only. The write order (0x01, action, sub-action, reset flag) must match the reads
        /// in the 0x01 branch of OnAdvancedNetworkMessage.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msgOut = CreateMessage(false);
                msgOut.Write((byte)0x01);
                msgOut.Write((int)enCurrentAction);
                msgOut.Write(sSubAction);
                msgOut.Write(bResetCounter);
                SendMessage(msgOut);
            }
        }

        /// <summary>
        /// For unshielded hits with effects on, it spawns a hit spark attached to the struck
        /// entity's transform, 10 units up and raised by this eye's virtual height.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1,
                        RenderMaster.SubRenderLayer.Unregistered));
                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
        }
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            fAggroDistance = Math.Max(fAggroDistance, 500);
        }

        private ushort iShockwaveSpellID;
        /// <summary>
        /// Instruction 0x00 sets the locked-on actor and falls back to Chillin with a reset counter
        /// when it reads null. Instruction 0x01 mirrors SendAction.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte iInstruction = msg.ReadByte();

            if (iInstruction == 0x00)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (iInstruction == 0x01)
            {
                Action newAction = (Action)msg.ReadInt32();
                ChangeAction(newAction);
                // ChangeAction clears sSubAction, so the received sub-action has to be assigned
                // after it.
                sSubAction = msg.ReadString();

                if(msg.ReadBoolean()) { iCounter = 0; }
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                if (afParams != null && afParams.Length > 0) { iShockwaveSpellID = (ushort)afParams[0]; }
                Kill();
            }
        }

        /// <summary>
        /// Adds the same credit to this eye and, recursively, to every later eye in the chain. For
        /// example, two finished deaths upstream give 1.5, so the next hop's end skips one target
        /// and leaves 0.5.
        /// </summary>
        public void PerpetuateFastJump(float fFraction)
        {
            fFastJump += (fFraction);
            if (xNextInJumpChain != null) { xNextInJumpChain.PerpetuateFastJump(fFraction); }
        }

        public bool bExtraExplosionDelay;
        int iPostDeathTimer;
        /// <summary>
        /// Does not kill the parent. Each MiniBounceEyeV2AI only forwards the report until it
        /// reaches the EvilEyeAI, so the boss gets one MiniEyeReportedDeath per death.
        /// </summary>
        public void CallbackEyeDeath()
        {
            if (xParentInJumpChain is MiniBounceEyeV2AI) { (xParentInJumpChain as MiniBounceEyeV2AI).CallbackEyeDeath(); }
            else if (xParentInJumpChain is EvilEyeAI) { (xParentInJumpChain as EvilEyeAI).MiniEyeReportedDeath(); }
        }
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            float fInstruction = xIns.xEvent.afAlterableValues[0];           
        }

        public override void OnClientUpdate()
        {
            OnUpdate();
            // bInCatchUpUpdate blocks re-entry while an extra update catches the client up, running one
            // additional tick per call until iClientDelayToCover reaches 0.
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate) { bInCatchUpUpdate = true; xOwner.xRenderComponent.Update(); OnUpdate(); iClientDelayToCover--; bInCatchUpUpdate = false; }
        }

        /// <summary>
        /// Each active tick advances iCounter, then runs the post-death countdown if dying, then
        /// the hop movement. A dying eye therefore keeps hopping until it explodes.
        /// </summary>
        public override void OnUpdate()
        {
            if (!bActive) { return; }
            iCounter++;

            if (bGonnaDie)
            {
                iPostDeathTimer++;

                int iShockDur = 60;
                if (bExtraExplosionDelay) { iShockDur = 180; }

                // Fades from white toward red over the countdown. With iShockDur 60, tick 30 gives
                // a lerp value of 0.5, halfway between the two.
                xOwner.xRenderComponent.cColor = Color.Lerp(Color.Red, Color.White, 1f - (iPostDeathTimer / (float)iShockDur));

                // In the second half of the countdown the scale jitters randomly between 0.9 and
                // 1.1 each tick.
                if (iPostDeathTimer > (iShockDur / 2)) { xOwner.xRenderComponent.fScale = 0.9f + 0.2f * (float)CAS.RandomInVisual.NextDouble(); }

                if (iPostDeathTimer == iShockDur)
                {
                    xOwner.bToBeDestroyed = true;
                    rcShadow.Unregister();
                    // Destruction grants 0.75 skip credit to this eye and the rest of the chain
                    // behind it.
                    PerpetuateFastJump(0.75f);

                    Program.game._Spells_CreateArbitraryCircularExplosion(xOwner.xTransform.v2Pos, 20, 100, 30, xOwner, xOwner.xCollisionComponent.ibitCurrentColliderLayer, true);

                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos,
                        SortedAnimated.SortedAnimatedEffects.ExplosionBombA, RenderMaster.SubRenderLayer.Unregistered));

                    int iShockwaves = 4;
                    // Deaths plotted with PlotDeathCourse fire 4 shockwaves, and other deaths fire
                    // 8.
                    if (!bExtraExplosionDelay) { iShockwaves = 8; }

                    for (int i = 0; i < iShockwaves; i++)
                    {
                        // Shockwave speed is 3, or 4 when the difficulty setting is above 0.
                        float fSpeed = 3 + (CAS.DifficultySetting > 0 ? 1 : 0);
                        Vector2 v2Dir = new Vector2(-1, 0);

                        // Indices 0 to 3 are up, right, down and left; 4 to 7 are the normalized
                        // diagonals. With 4 shockwaves only the cardinal directions are used.
                        if (i == 0) { v2Dir = new Vector2(0, -1); }
                        else if (i == 1) { v2Dir = new Vector2(1, 0); }
                        else if (i == 2) { v2Dir = new Vector2(0, 1); }
                        else if (i == 3) { v2Dir = new Vector2(-1, 0); }
                        else if (i == 4) { v2Dir = Utility.Normalize(new Vector2(0.5f, 0.5f)); } 
                        else if (i == 5) { v2Dir = Utility.Normalize(new Vector2(-0.5f, 0.5f)); } 
                        else if (i == 6) { v2Dir = Utility.Normalize(new Vector2(0.5f, -0.5f)); } 
                        else { v2Dir = Utility.Normalize(new Vector2(-0.5f, -0.5f)); } 

                        Vector2 v2Target = xOwner.xTransform.v2Pos + v2Dir * 29;

                        _EnemySpells_LinearShockwave xShock;

                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            xShock = Program.game._EntityMaster_AddSpellInstance((ushort)(iShockwaveSpellID + i),
                                SpellCodex.SpellTypes.Enemy_LinearShockWave, xOwner, xOwner.xTransform.v2Pos, false, fSpeed, v2Dir.X, v2Dir.Y) as _EnemySpells_LinearShockwave;
                        }
                        else
                        {
                            xShock = Program.game._EntityMaster_AddSpellInstance((ushort)(iShockwaveSpellID + i), 
                                SpellCodex.SpellTypes.Enemy_LinearShockWave, xOwner, xOwner.xTransform.v2Pos, false,fSpeed, v2Dir.X, v2Dir.Y) as _EnemySpells_LinearShockwave;
                        }
                        xShock.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players); xShock.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                        xShock.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iBaseATK;
                        xShock.xAttackPhasePlayer.xStats.fDamageModifier = 1.5f;
                        xShock.xAttackPhasePlayer.xStats.fKnockBack = 30;
                        xShock.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = v2Dir;
                        xShock.xAttackPhasePlayer.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;

                        // Triples the spell's default lifetime.
                        xShock.iDestroyAt = xShock.iDestroyAt * 3;   
                        xShock.v2Direction = v2Dir;
                        xShock.fVelocity = fSpeed;   
                        
                        // Both sides create these shockwaves locally with matching IDs, so no
                        // per-spell network updates are sent.
                        xShock.bSendNetworkUpdates = false;
                    }       
                    
                    if (!bExtraExplosionDelay)
                    {
                        #region Gas
                        // The gas cloud and burn marks appear only on deaths that were not plotted
                        // with PlotDeathCourse. The gas lasts 900 ticks with a 22-unit radius.
                        int iGasDestDur = 900;
                        float fGasRadius= 22;
                        int i = 60;
                        // i is 60, or 30 in roguelike mode. The i / 4 below is integer division,
                        // giving 15 or 7.
                        if (CAS.GameMode == StateMaster.GameModes.RogueLike) { i = (int)(i / 2f); }

                        // Only the non-client side spawns the gas, with networking disabled and
                        // zero velocity, and its collider is set to this eye's radius and layers.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            _EnemySpells_GasCloud xc = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.Enemy_GasCloud, xOwner, xOwner.xTransform.v2Pos,
                                true, iGasDestDur) as _EnemySpells_GasCloud;
                            xc.DisableNetwork();

                            xc.fVelocity = 0;
                            xc.fVelocityMultiplier = 0; xc.iDestroyAt = iGasDestDur;
                            ((xc.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius) = fGasRadius;
                            ((xc.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).ibitLayers) = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                            xc.afCloudParameters = new float[] { i / 4, 120 };
                            xc.v2Direction = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                        }

                        // Twelve burn decals are placed at random points within the gas radius,
                        // each picked from three variants, and each fades out after roughly the
                        // gas duration plus up to 19 ticks.
                        for (int k = 0; k < 12; k++)
                        {
                            SortedAnimated.SortedAnimatedEffects fx = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnA;
                            int j = CAS.RandomInVisual.Next(3);
                            if (j == 2) { fx = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnB; }
                            else if (j == 1) { fx = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnC; }

                            Vector2 v2 = xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * fGasRadius;

                            SortedAnimated saFX = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2, fx,
                            RenderMaster.SubRenderLayer.Unregistered));
                            Program.game._EntityMaster_AddWatcher(new FadeOutRenderComponent(saFX.xRenderComponent, 15,
                                iGasDestDur + CAS.RandomInVisual.Next(20), saFX, 1, 0), true);
                            saFX.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
                        }
                        #endregion
                    }
                }
            }

            // A "Wait" sub-action suspends movement until iCounter is no longer negative, then
            // clears itself.
            if (sSubAction == "Wait") { if (iCounter >= 0) { sSubAction = ""; } else { return; } }

            int iWalkInTime = 32;
            // Evaluates to 24 for a 32-tick hop.
            int iCheckForFade = (int)(iWalkInTime * 0.75f);

            if (enCurrentAction == Action.Walkin)
            {
                rcShadow.fAlpha = 1f;
                float fPercent = (iCounter / (float)iWalkInTime);
                // fPercent runs from 0 to 1 across the hop. The curve value lifts the sprite by up
                // to 15 units while the position is lerped along the ground.
                float fHeightPercent = Utility.Percent_RealAndragrad(fPercent);

                xOwner.xRenderComponent.v2OffsetRenderPos.Y = -fHeightPercent * 15;
                xOwner.xTransform.v2Pos = Vector2.Lerp(v2JumpOrigin, v2JumpTarget, fPercent);

                if (iCounter == iCheckForFade) 
                {
                    // Queues the owner for recall only during the first hop and only while spawns
                    // remain, so each eye triggers its successor once.
                    if(!bDoneFirstJump && iShouldSpawnNewJumpChain > 0) { Program.game.xEntityMaster.lxToRecall.Add(xOwner); }
                }

                if (iCounter == iWalkInTime)
                {
                    // When the first hop lands, colliders become active and the eye becomes
                    // targetable again.
                    if(!bDoneFirstJump)
                    {
                        bDoneFirstJump = true;
                        xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.All, CollisionComponent.ColliderProperty.Active);
                        xOwner.xBaseStats.bUntargetable = false;
                    }

                    // When the target list is used up, the eye hops in place. For example, with
                    // fFastJump 1.2 and iJumpPosition 2, it jumps to index 2, then the index
                    // becomes 4 and fFastJump 0.2.
                    JumpTo(lv2AllJumpTargets.Count > iJumpPosition ? lv2AllJumpTargets[iJumpPosition] : xOwner.xTransform.v2Pos); iJumpPosition++; if (fFastJump >= 1) { fFastJump--; iJumpPosition++; }
                    iCounter = 0;
                }
            }
        }
    }
}
