/*
 * Drives the growth, spore spitting, blessing, bombing and rotating-laser behaviour of two flower
 * enemy types, a normal one and a huge one, around a grow-progress value in [0,1] that rises over
 * time and falls when hit. OnUpdate is the per-tick core: it adds growth when no recent hit is
 * counted and a resting animation is showing, maps progress to a stage, and steps the owner's
 * animation ladder. That ladder in turn fires animation callbacks that spawn spores, start the
 * laser or trigger explosions. The server decides and sends numbered client instructions, handled
 * in InstructionsFromServer, carrying reserved entity IDs, a random seed and spawn points, so
 * clients replay the same spores and bullets. Huge flowers also bless, heal and turn normal
 * flowers into bombs by calling into those flowers' PoisonFlowerAI instances.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Behaviours
{
    /// <summary>
    /// One instance per enemy, bound to its owner in the constructor; the huge and normal types
    /// share this class and branch on xOwner.enType throughout.
    /// </summary>
    public class PoisonFlowerAI : EnemyBehaviour
    {
        #region Public Enums
        /// <summary>
        /// Action values are cast to int for the network sync in SendAction and cast back in
        /// OnAdvancedNetworkMessage, so reordering members changes what the other side reads.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            SpecialAttack,
            GoingIntoSpecial,
            Special_CircleLaser,
            Special_DeathBulletShot,
            ExitingLaser,
        }

        public enum SporeType
        {
            Blind,
            Poison,
            Acid,
            Slime,
        }
        #endregion

        #region Variables
        /// <summary>
        /// Ticks once per OnUpdate, even while dying, and is reset to 0 at phase changes; it times
        /// the death-shot delay, the laser start delay and the 16-tick laser exit.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// Decremented every OnUpdate; Kill sets it to 20000.
        /// </summary>
        private int iNextHardUpdate = 0;
        /// <summary>
        /// Once Kill sets this, later Kill calls return at once and OnUpdate stops right after its
        /// counters tick.
        /// </summary>
        private bool bGonnaDie = false;
        private int iCurrentSpeed = 0;

        #endregion

        #region Yait
        /// <summary>
        /// Used both to reserve a block of spell IDs in TurnIntoBomb and as the bullet count in
        /// ExplodeLol, so the reserved block and the bullets fired stay the same size, 8.
        /// </summary>
        public ushort ExplosionBulletsAmount => 8;

        /// <summary>
        /// Clients do not keep the set of blessing sources, because instructions 1 and 2 arrive
        /// with a null source; the mirrored flag is read instead. The server counts distinct
        /// blessing flowers.
        /// </summary>
        public bool IsBlessed
        {
            get
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                    return bIsBlessed_Client;
                else
                    return lxBlessedBy.Count > 0;
            }
        }
        #endregion

        #region Stateful
        /// <summary>
        /// Normal growth and spitting run in Chillin; GoingIntoSpecial marks a pending special, and
        /// the special phases are entered from animation callbacks or ImminentExplosion.
        /// </summary>
        public Action enCurrentAction = Action.Chillin;

        /// <summary>
        /// 0 when no blessing is active; otherwise a tick counter started at 1 by
        /// EnterBlessingState that paces the glitter in OnUpdate.
        /// </summary>
        public int iBlessingEffect = 0;
        /// <summary>
        /// Radians added each tick of the circle laser; reaching three full turns ends the laser
        /// and resets it to 0.
        /// </summary>
        public float fLaserRotation = 0;
        /// <summary>
        /// Never reset; its value modulo 8 makes the laser faces alternate frame sets every 4
        /// ticks.
        /// </summary>
        public int iExistCounter = 0;
        Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Next dynamic-environment ID for a spore; reserved in PrepareSpawn or received with
        /// instruction 5, then incremented once per spawned spore in SpawnStuff.
        /// </summary>
        public ushort iSporeSpawnIDStart = 0;
        /// <summary>
        /// Next spell ID for a spore's poison; each spore takes 3, matching the 3 per spore
        /// reserved in PrepareSpawn.
        /// </summary>
        public ushort iPoisonSpellIDStart = 0;
        /// <summary>
        /// Seed for the per-spore Random instances in SpawnStuff; sent to clients so both sides
        /// derive the same sequence.
        /// </summary>
        public int iRandomSeed = 0;
        /// <summary>
        /// xBobbingHead is made only for the huge type in OnCreation, xBuffShield and xBuffAura
        /// exist while blessed, and xBossDeathBeam is made by animation value 5.
        /// </summary>
        public SortedAnimated xBobbingHead, xBuffShield, xBuffAura, xBossDeathBeam;
        /// <summary>
        /// The three laser lists are parallel: face i, beam i and endpoint i belong to the same
        /// beam, and RotateAndFire checks counts before indexing faces and beams.
        /// </summary>
        public List<SortedAnimated> lxLaserFaces = new List<SortedAnimated>();
        public List<Effect_Beam> lxLaserBeams = new List<Effect_Beam>();
        public List<SortedAnimated> lxLaserBeamEndpoints = new List<SortedAnimated>();
        public List<AttackPhase> lxLaserAttackphase = new List<AttackPhase>();
        /// <summary>
        /// Special entered once GoingIntoSpecial finishes; TurnIntoBomb sets the death shot, and
        /// the HP thresholds and the insta flag set the circle laser.
        /// </summary>
        public Action enSpecialAttack = Action.Special_CircleLaser;
        /// <summary>
        /// Each cue is stopped and nulled before it is replaced and in Kill, so at most one
        /// instance of each plays per flower.
        /// </summary>
        public SoundSystem.CueWrapper cueChargingHeal;
        public SoundSystem.CueWrapper cueLaserLoop;
        public SoundSystem.CueWrapper cueOpenIdle;

        public ushort iSpellIDStartForExplosion = 0;
        /// <summary>
        /// Number of laser beams; the shown code sets 1 to 3, and the rotation code also handles 4.
        /// Set whenever a circle laser is scheduled.
        /// </summary>
        public int iSeedBeams = 1;
        /// <summary>
        /// Set, the flower opens its first circle laser as soon as it is active.
        /// </summary>
        public bool bInstaIntoLaserLmao = false;
        /// <summary>
        /// Count of HP-threshold lasers the huge flower has started: 0 becomes 1 below 70% HP, 1
        /// becomes 2 below 35%.
        /// </summary>
        public int iSpecialsDone = 0;
        /// <summary>
        /// While positive, OnUpdate jitters the sprite and tints it toward red, counting down to 0.
        /// </summary>
        public int iShakeCounter = 0;
        /// <summary>
        /// Cleared by ChangeAction; the value "Wait" holds OnUpdate until iCounter is no longer
        /// negative.
        /// </summary>
        public string sSubAction = "";
        /// <summary>
        /// Ticks since the last counted hit; growth resumes only after more than 30 ticks, or 15 at
        /// difficulty 3 or above.
        /// </summary>
        public int iTimeSinceHit = 0;

        /// <summary>
        /// Client-side mirror of the blessed state, set by BecomeBlessed and cleared by
        /// LoseBlessing on every role.
        /// </summary>
        public bool bIsBlessed_Client = false;
        /// <summary>
        /// Running local ID for seed bullets created without being sent to clients.
        /// </summary>
        private ushort iTurretSeedSpitID = 0;

        /// <summary>
        /// Set after a spit and cleared on the next growth tick; while set, a hit does not push an
        /// open normal flower from animation 9 back to 7.
        /// </summary>
        public bool bJustSpit = false;
        #endregion

        #region Custom Data
        public SporeType enSporeType = SporeType.Poison;
        public string sDefaultSound = "";
        public bool bShakeOnHit = true;
        /// <summary>
        /// Field default only; the constructor overwrites it with 0 or 1.
        /// </summary>
        public float fGrowProgress = 0.4f;
        public float fReloadPenalty = 0.3f;
        /// <summary>
        /// Only read in PrepareSpawn to bound placement attempts at iAmount * 3 + 100, which is 160
        /// by default.
        /// </summary>
        public int iAmount = 20;
        /// <summary>
        /// Huge flowers currently blessing this one; the set keeps one source from being counted
        /// twice.
        /// </summary>
        public HashSet<PoisonFlowerAI> lxBlessedBy = new HashSet<PoisonFlowerAI>();
        /// <summary>
        /// Per-tick growth before modifiers; the constructor sets 0.002, or 0.0022 for the huge
        /// type.
        /// </summary>
        public float fGrowSpeed = 0.002f;
        /// <summary>
        /// HP fraction seen at the previous counted hit on a huge flower; the drop since then sets
        /// the progress loss.
        /// </summary>
        public float fHPOnLastCheck = 1f;
        /// <summary>
        /// Spore target points; filled by PrepareSpawn on the server or instruction 5 on clients,
        /// and emptied by SpawnStuff.
        /// </summary>
        public List<Vector2> lv2PreparedSpawns = new List<Vector2>();
        /// <summary>
        /// Overwritten with 0.3 in the constructor.
        /// </summary>
        public float fProgressLossOnHit = 0.2f;
        #endregion

        #region Methods

        public PoisonFlowerAI(Enemy xEnemy)
        {
            // Normal flowers start fully closed at 0 whatever the field default, and huge ones are
            // raised to 1 below. Growth example: 0.002 * 110 / 100 = 0.0022 per tick for the huge
            // type, 0.002 otherwise.
            fGrowProgress = 0;
            //Ze Huge skales faster
            fGrowSpeed = 0.002f * ((xEnemy.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge) ? 110 : 100) / 100;
            
            fProgressLossOnHit = 0.3f;
            if (xEnemy.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                fGrowProgress = 1;

            xOwner = xEnemy; //MANDATORY!!! There is no GetOwner for EnemyBehaviours
            // Position and animation are driven by this behaviour on each side rather than copied
            // from the server.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            // In rogue-like mode the aggro range starts at 1000, the same value MakeAgressive
            // sets.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                fAggroDistance = 1000;
        }

        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        /// <summary>
        /// Returns the render components of every laser face plus the bobbing head when it exists;
        /// beams and endpoints are not included.
        /// </summary>
        public override List<RenderComponent> GetAttachedRendercomponents()
        {
            List<RenderComponent> lReturn = new List<RenderComponent>();

            for (int i = 0; i < lxLaserFaces.Count; i++)
                lReturn.Add(lxLaserFaces[i].xRenderComponent);

            if (xBobbingHead != null)
                lReturn.Add(xBobbingHead.xRenderComponent);

            return lReturn;
        }

        /// <summary>
        /// Freezes the head animation and hides the endpoints and all beam parts during stasis.
        /// </summary>
        public override void OnStasisEnter()
        {
            if (xBobbingHead != null)
                xBobbingHead.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0;

            for (int i = 0; i < lxLaserBeamEndpoints.Count; i++)
                lxLaserBeamEndpoints[i].xRenderComponent.fAlpha = 0;
            for (int i = 0; i < lxLaserBeams.Count; i++)
                foreach (var item in lxLaserBeams[i].lxBeamParts)
                    item.fAlpha = 0;

        }
        /// <summary>
        /// Restores the head animation speed and the beam parts' alpha; endpoint alpha stays 0 here
        /// as it does in RotateAndFire.
        /// </summary>
        public override void OnStasisExit()
        {
            if (xBobbingHead != null)
                xBobbingHead.xRenderComponent.AsAnimated().fAnimationTimeWarp = 1;

            for (int i = 0; i < lxLaserBeamEndpoints.Count; i++)
                lxLaserBeamEndpoints[i].xRenderComponent.fAlpha = 0;
            for (int i = 0; i < lxLaserBeams.Count; i++)
                foreach (var item in lxLaserBeams[i].lxBeamParts)
                    item.fAlpha = 1;
        }

        public override void UpdateInStasis()
        {
            var sharDebug = enCurrentAction;
        }

        /// <summary>
        /// The huge type gets its bobbing head placed on the flower but hidden until animation
        /// value 4 shows it; the normal type adopts the current state of each huge flower already
        /// on the field.
        /// </summary>
        public override void OnCreation()
        {
            if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
            {
                xBobbingHead = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_BouncingHead));
                xBobbingHead.xRenderComponent.fVirtualHeight = 1;
                xBobbingHead.xRenderComponent.fAlpha = 0;
                var xTrash = Program.game._EffectMaster_AddEffect(new SortedAnimated(new Vector2(-100, -100), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_Face));
                xTrash.bToBeDestroyed = true;
            }

            if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower)
            {
                // For each huge flower, an active blessing blesses this newcomer, and a huge
                // flower in any phase other than Chillin or GoingIntoSpecial turns this one into a
                // bomb at once unless the "oldboy" debug flag is set. xOtherAi is dereferenced
                // without a check, so every huge-type enemy must carry this behaviour.
                foreach (Enemy item in Program.game.dixEnemyList.Values)
                {
                    if (item.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                    {
                        var xOtherAi = item.xBehaviour as PoisonFlowerAI;
                        if (xOtherAi.iBlessingEffect > 0)
                            BecomeBlessed(item.xBehaviour as PoisonFlowerAI);
                        if (xOtherAi.enCurrentAction != Action.Chillin)
                            if (xOtherAi.enCurrentAction != Action.GoingIntoSpecial)
                                if (!CAS.IsDebugFlagSet_Release("oldboy")) //Return to the old instant poison explosion mechanic
                                {
                                    TurnIntoBomb();
                                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                                        if (CAS.DebugAssert(true)) CAS.AddChatMessage("Hopp!");
                                }
                    }
                }

                // In a rogue-like boss encounter normal flowers get a 0.5 max HP multiplier, and
                // HP is then reset to iMaxHP.
                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                    if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.enBossEncounter != RogueLikeMode.Room.BossEncounters.None)
                    {
                        xOwner.xBaseStats.fMaxHPMultiplier = 0.5f;
                        xOwner.xBaseStats.iHP = xOwner.xBaseStats.iMaxHP;
                    }
            }
        }
        /// <summary>
        /// Removes blessing visuals on every role; the shield plays its animation 2 instead of
        /// being destroyed outright. The server then blows poison gas clouds within 28 units away
        /// from the flower.
        /// </summary>
        public override void OnDestruction(AttackPhase xKillingAP)
        {
            if (xBuffAura != null)
            {
                xBuffAura.bToBeDestroyed = true;
                xBuffAura = null;
            }
            if (xBuffShield != null)
            {
                xBuffShield.xRenderComponent.AsAnimated().SwitchAnimation(2);
                xBuffShield = null;
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            foreach (ISpellInstance item in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (item.enType == SpellCodex.SpellTypes._EnemySkill_GasCloud_Poison)
                    if (Vector2.Distance(item.xTransform.v2Pos, xOwner.xTransform.v2Pos) < 28)
                        (item as _EnemySpells_GasCloud).BlowAway(Utility.Normalize(item.xTransform.v2Pos - xOwner.xTransform.v2Pos));
            }
        }

        /// <summary>
        /// Replaces the default death: the server runs Kill locally and sends instruction 0 so
        /// clients run the same Kill.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Kill();
                SendClientInstruction(0);
            }
        }

        /// <summary>
        /// Tears down lasers, effects and cues, picks a death animation from the current stage,
        /// disables combat collision and the current attack, and marks the enemy defeated; later
        /// calls return at once.
        /// </summary>
        public void Kill()
        {
            if (bGonnaDie)
                return;
            iNextHardUpdate = 20000;

            if (xBobbingHead != null)
                xBobbingHead.bToBeDestroyed = true;
            for (int i = 0; i < lxLaserFaces.Count; i++)
                lxLaserFaces[i].bToBeDestroyed = true;

            for (int i = 0; i < lxLaserAttackphase.Count; i++)
                lxLaserAttackphase[i].UnregisterCurrent();

            for (int i = 0; i < lxLaserBeamEndpoints.Count; i++)
                lxLaserBeamEndpoints[i].bToBeDestroyed = true;
            for (int i = 0; i < lxLaserBeams.Count; i++)
                lxLaserBeams[i].Fade();

            // Death animation by active animation: 0, 1 or 13 give 51; 2, 3 or 12 give 52; 4, 5 or
            // 11 give 53; 6, 7, 8 or 10 give 60; 9, 20 or 30 to 33 give 55; 14 gives 50; anything
            // else keeps 60. Example: a flower in animation 3 dies with 52.
            ushort iWhat = xOwner.xRenderComponent.iActiveAnimation;
            ushort iAnimationWhatever = 60;

            if (iWhat == 0 || iWhat == 1 || iWhat == 13)
                iAnimationWhatever = 51;
            else if (iWhat == 2 || iWhat == 3 || iWhat == 12)
                iAnimationWhatever = 52;
            else if (iWhat == 4 || iWhat == 5 || iWhat == 11)
                iAnimationWhatever = 53;
            else if (iWhat == 6 || iWhat == 7 || iWhat == 8 || iWhat == 10)
                iAnimationWhatever = 60;
            else if (iWhat == 9 || iWhat == 10 || iWhat == 20 || iWhat == 30 || iWhat == 31 || iWhat == 32 || iWhat == 33)
                iAnimationWhatever = 55;
            else if (iWhat == 14)
                iAnimationWhatever = 50;

            enCurrentAction = Action.Chillin;

            if (cueChargingHeal != null)
            {
                cueChargingHeal.Stop();
                cueChargingHeal = null;
            }
            if (cueLaserLoop != null)
            {
                cueLaserLoop.Stop();
                cueLaserLoop = null;
            }
            if (cueOpenIdle != null)
            {
                cueOpenIdle.Stop();
                cueOpenIdle = null;
            }

            xOwner.xRenderComponent.SwitchAnimation(iAnimationWhatever, Animation.CancelOptions.IgnoreIfPlaying);
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xAttackPhase.CancelPhase();
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;
            xOwner.bDefeated = true;
        }

        /// <summary>
        /// Because this clears sSubAction, a caller that needs a sub-action must set it after this
        /// call, as OnAdvancedNetworkMessage does.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }
        /// <summary>
        /// Sends message type 1 from the server; the write order of byte, int action, string
        /// sub-action and bool reset must match the reads in OnAdvancedNetworkMessage.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msgOut = CreateMessage(false);
                msgOut.Write((byte)1);
                msgOut.Write((int)enCurrentAction);
                msgOut.Write(sSubAction);
                msgOut.Write(bResetCounter);
                SendMessage(msgOut);
            }
        }
        /// <summary>
        /// When the hit is not shielded and effects are on, adds a hit spark at the impact point,
        /// attached to the transform of xBaseStats' owner, 10 units up and raised by this flower's
        /// virtual height.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded && Program.game.bEffectsOn)
            {
                var xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }
        /// <summary>
        /// Client side of SendClientInstruction: 0 Kill, 1 bless, 2 unbless, 3 bomb with the
        /// explosion spell ID start, 4 cancel bomb, 5 prepared spores, 6 grow progress, 7 spit, 8
        /// open. Blessing calls pass null, which the client path of IsBlessed handles through
        /// bIsBlessed_Client.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
                Kill();
            else if (byInstructionID == 1)
                BecomeBlessed(null);
            else if (byInstructionID == 2)
                LoseBlessing(null);
            else if (byInstructionID == 3)
            {
                // TurnIntoBomb on a client picks no ID, so the server's start ID is copied in
                // afterwards.
                TurnIntoBomb();
                iSpellIDStartForExplosion = (ushort)afParams[0];
            }
            else if (byInstructionID == 4)
                NoMoreBomb();
            else if (byInstructionID == 5)
            {
                // Layout from PrepareSpawn: seed, spore ID start, poison spell ID start, count,
                // then x and y per point. Example with 2 points: 8 entries, and the second point
                // reads indices 6 and 7.
                fGrowProgress = 1f;
                iRandomSeed = (int)afParams[0];
                iSporeSpawnIDStart = (ushort)afParams[1];
                iPoisonSpellIDStart = (ushort)afParams[2];
                // The count goes into a local, so the iAmount field keeps its value.
                int iAmount = (int)afParams[3];
                lv2PreparedSpawns.Clear();
                for (int i = 0; i < iAmount; i++)
                    lv2PreparedSpawns.Add(new Vector2(afParams[4 + (i * 2 + 0)], afParams[5 + (i * 2 + 0)]));
                // OpenUp on a client skips PrepareSpawn, so the points just received stay in place
                // for the later spit.
                OpenUp();
            }
            else if (byInstructionID == 6)
                fGrowProgress = afParams[0];
            else if (byInstructionID == 7)
            {
                SpawnStuff();
                bJustSpit = true;
            }
            else if (byInstructionID == 8)
                OpenUp();
        }

        /// <summary>
        /// Message 0 sets the locked-on player and drops back to Chillin with a fresh counter when
        /// none is read; message 1 applies the action sync written by SendAction.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte iIns = msg.ReadByte();
            if (iIns == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (iIns == 1)
            {
                Action actNew = (Action)msg.ReadInt32();
                ChangeAction(actNew);
                // Read after ChangeAction because ChangeAction clears sSubAction.
                sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                    iCounter = 0;
            }
        }

        /// <summary>
        /// Hits count only while chilling and not damage-ineffective. Normal flowers lose progress
        /// by attack strength, huge ones by HP lost since the last counted hit, and the result goes
        /// to clients with instruction 6.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (xOwner.xBaseStats.bDamageIneffective)
                return;
            if (enCurrentAction != Action.Chillin)
                return; //This should not happens anymore with the DamageIneffective, but not sure, so I did add the bDamageIneffective.

            if (!bGonnaDie)
                v2RandMoveDir = Vector2.Zero;

            base.OnHitByAttack(xAtColData, xAtPhase);
            // Raises aggro range to at least 500 without lowering a larger value such as 1000.
            fAggroDistance = Math.Max(fAggroDistance, 500);

            // Attacks with handle "2HBasic" double the loss.
            float fWeaponBonus = xAtPhase.xStats.sAttackHandle == "2HBasic" ? 2 : 1;

            iTimeSinceHit = 0;

            if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower)
            {
                // Breaking power counts at most 2, and "cl" attacks count as exactly 2.
                int iBreakingPower = xAtPhase.xStats.iBreakingPower;
                if (xAtPhase.xStats.sAttackHandle == "cl") //Ze only sword that needs slash calulationz
                    iBreakingPower = 2;

                if (iBreakingPower > 2)
                    iBreakingPower = 2;

                // Example: loss 0.3, breaking power 1, normal weapon gives 0.3 * 1.5 * 1 = 0.45,
                // so a flower at 0.6 drops to 0.15. With "2HBasic" and power 2: 0.3 * 2 * 2 = 1.2,
                // and the clamp below stops at 0.
                float fToSubstract = fProgressLossOnHit * (1 + 0.5f * iBreakingPower) * fWeaponBonus;

                if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                {
                    if (fGrowProgress - fToSubstract < 0.2f)
                        fToSubstract *= 0.6f;
                }

                fGrowProgress -= fToSubstract;
                if (fGrowProgress < 0)
                    fGrowProgress = 0;
            }
            else if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
            {
                // Loss is 20 times the HP fraction lost since the last counted hit; for example HP
                // going from 0.80 to 0.75 gives 0.05 * 20 = 1.0.
                float fCurrentHP = xOwner.xBaseStats.HPAsPercentage;
                float fToSubstract = MathHelper.Distance(fHPOnLastCheck, fCurrentHP) * 20; //orginal Get us like 5%/0.05 Drop
                // A loss that would end below 0.4 is halved while progress is still above 0.4,
                // otherwise quartered. Example: progress 0.9 with loss 1.0 becomes 0.5, leaving
                // 0.4; from 0.3 the same loss becomes 0.25, leaving 0.05.
                if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                    if (fGrowProgress - fToSubstract < 0.4f)
                    {
                        if (fGrowProgress > 0.4f)
                            fToSubstract *= 0.5f;
                        else
                            fToSubstract *= 0.25f;
                    }
                // "cl" attacks add 15%, plus 0.06 above 0.75 progress and another 0.1 above 0.9.
                // Example: loss 0.5 at progress 0.8 becomes 0.575 + 0.06 = 0.635.
                if (xAtPhase.xStats.sAttackHandle == "cl")
                {
                    fToSubstract *= 1.15f;
                    if (fGrowProgress > 0.75f)
                        fToSubstract += 0.06f;
                    if (fGrowProgress > 0.9f)
                        fToSubstract += 0.1f; //for the stubborn 1%!
                }

                // Any counted hit during animation 20 ends the blessing.
                if (xOwner.xRenderComponent.iActiveAnimation == 20)
                    ExitBlessingState();

                fGrowProgress -= fToSubstract;
                if (fGrowProgress < 0)
                    fGrowProgress = 0;

                // Stored after the loss so the next hit measures only its own HP drop.
                fHPOnLastCheck = fCurrentHP;
            }

            // A hit while an open normal flower shows animation 9 sends it back to animation 7,
            // unless it spat since its last growth tick.
            if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower)
                if (xOwner.xRenderComponent.iActiveAnimation == 9 &&
                    !bJustSpit)
                    xOwner.xRenderComponent.SwitchAnimation(7);

            SendClientInstruction(6, fGrowProgress);
        }


        /// <summary>
        /// Dispatches on the event's first alterable value; branches without a role check run on
        /// server and clients alike.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // Value 0 while chilling: the server spawns the prepared spores and tells clients
                // to do the same with instruction 7, so spores appear once per side.
                if (enCurrentAction == Action.Chillin)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        SpawnStuff();
                        bJustSpit = true;
                        SendClientInstruction(7);
                    }
                }
                else if (enCurrentAction == Action.Special_DeathBulletShot)
                {
                    // Value 0 during the death shot fires the 8-bullet ring at speed 2 from the
                    // reserved ID block, on every role.
                    float fAmount = ExplosionBulletsAmount;

                    ExplodeLol(fAmount, 2, iSpellIDStartForExplosion);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // Value 1 starts a blessing only while chilling.
                if (enCurrentAction == Action.Chillin)
                {
                    EnterBlessingState();
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // Value 2 starts the special: first every normal flower on the field becomes a
                // bomb, then the stored special begins with a fresh counter and a restarted loop
                // cue.
                foreach (Enemy item in Program.game.dixEnemyList.Values)
                    if (item.enType != EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                        if (item.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower)
                        {
                            var xOtherAi = item.xBehaviour as PoisonFlowerAI;
                            xOtherAi.TurnIntoBomb();
                        }
                enCurrentAction = enSpecialAttack;
                iCounter = 0;
                
                if (cueLaserLoop != null)
                {
                    cueLaserLoop.Stop();
                    cueLaserLoop = null;
                }
                cueLaserLoop = Program.game.xSoundSystem.PlayCue("BossFlower_SolarBeamLoop", xOwner);


                // Builds one endpoint effect, beam and face per beam, appended at the same index
                // in the three lists so RotateAndFire can pair them by index.
                for (int i = 0; i < iSeedBeams; i++)
                {
                    var xEndEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_SeasonHydra_WinterFrostBreath_BeamFloorEffect));
                    lxLaserBeamEndpoints.Add(xEndEffect);

                    var xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new Effect_Beam(xOwner, null, xOwner.xRenderComponent.fVirtualHeight + 24, -12, "Sprites/Monster/Mt Bloom/Superflower/Laser/", true));
                    lxLaserBeams.Add(xEffect);

                    var xFrozenFace = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_Face));
                    xFrozenFace.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 21;
                    // Time warp 0 freezes the face so RotateAndFire can choose its frame directly
                    // through fPassedTicks.
                    xFrozenFace.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0;
                    lxLaserFaces.Add(xFrozenFace);

                    var xAP = new AttackPhase(xOwner);

                    if (iSeedBeams == 1)
                        xFrozenFace.xRenderComponent.AsAnimated().fPassedTicks = 11;
                    else if (iSeedBeams == 2)
                    {
                        if (i == 0)
                            xFrozenFace.xRenderComponent.AsAnimated().fPassedTicks = 11;
                        else if (i == 1)
                            xFrozenFace.xRenderComponent.fAlpha = 0;
                    }
                    else if (iSeedBeams == 3)
                    {
                        if (i == 0)
                            xFrozenFace.xRenderComponent.AsAnimated().fPassedTicks = 11;
                        else
                            xFrozenFace.xRenderComponent.fAlpha = 0;
                    }
                }
                {
                    // Initial aim: one beam toward +Y, two beams toward +Y and -Y, three beams
                    // spread by the fixed rotation constants.
                    if (iSeedBeams == 1)
                        RotateAndFire(0, new Vector2(0, 1));
                    else if (iSeedBeams == 2)
                    {
                        RotateAndFire(0, new Vector2(0, 1));
                        RotateAndFire(1, new Vector2(0, -1));
                    }
                    else if (iSeedBeams == 3)
                    {
                        Vector2 v2Base = new Vector2(0, 1);
                        RotateAndFire(0, v2Base);
                        RotateAndFire(1, Utility.RotateDirectionVector(v2Base, 2.0734513f));
                        RotateAndFire(2, Utility.RotateDirectionVector(v2Base, 4.1469026f));
                    }
                    // Faces are hidden after the aim pass, which sets their alpha to 1; value 4
                    // shows them again, and the pre-rotation branch in OnUpdate waits for face 0
                    // to be visible.
                    foreach (var item in lxLaserFaces)
                    {
                        item.xRenderComponent.fAlpha = 0;
                    }
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                // Value 3 adds a charge light effect 32 units above the flower.
                var ex = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(0, -32), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SolarCharge_Lightbeam));
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {

                // Value 4 reveals the faces and restarts the bobbing head on the flower, 20 above
                // its height; xBobbingHead exists only for the huge type, so this value must only
                // fire for it.
                foreach (var item in lxLaserFaces)
                    item.xRenderComponent.fAlpha = 1;

                xBobbingHead.xTransform.v2Pos = xOwner.xTransform.v2Pos;
                xBobbingHead.xRenderComponent.fAlpha = 1;
                xBobbingHead.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 20;
                xBobbingHead.xRenderComponent.AsAnimated().SwitchAnimation(0, Animation.CancelOptions.RestartIfPlaying);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {

                // Value 5 creates the death beam effect at virtual height 500; value 6 switches it
                // to animation 2 and relies on value 5 having run first.
                xBossDeathBeam = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(-1, -4), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_DeathLaser));
                xBossDeathBeam.xRenderComponent.fVirtualHeight = 500;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 6)
            {
                xBossDeathBeam.xRenderComponent.AsAnimated().SwitchAnimation(2);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 7)
            {
                // Values 7 to 12 start or stop the three looping cues, each start stopping that
                // slot's previous cue; value 12 plays a different charging sound in the
                // cueChargingHeal slot.
                if (cueChargingHeal != null) { cueChargingHeal.Stop();                    cueChargingHeal = null;            }
                cueChargingHeal = Program.game.xSoundSystem.PlayCue("BossFlower_ChargingHeal", xOwner);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 8)
            {
                if (cueChargingHeal != null) { cueChargingHeal.Stop();                    cueChargingHeal = null;            }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 9)
            {
                if (cueOpenIdle != null) { cueOpenIdle.Stop();                    cueOpenIdle = null;            }
                cueOpenIdle = Program.game.xSoundSystem.PlayCue("BossFlower_OpenIdle", xOwner);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 10)
            {
                if (cueOpenIdle != null) { cueOpenIdle.Stop();                    cueOpenIdle = null;            }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 11)
            {
                if (cueLaserLoop != null) { cueLaserLoop.Stop();                    cueLaserLoop = null;            }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 12)
            {
                if (cueChargingHeal != null) { cueChargingHeal.Stop();                    cueChargingHeal = null;            }
                cueChargingHeal = Program.game.xSoundSystem.PlayCue("Flower_Charging", xOwner);
            }
        }
        /// <summary>
        /// Enters the stored special, the death shot after TurnIntoBomb, and shows a light beam
        /// narrowed to 0.6 width at 1.5x speed; OnUpdate then waits 96 ticks in animation 30 before
        /// switching to 31.
        /// </summary>
        public void ImminentExplosion()
        {
            enCurrentAction = enSpecialAttack;
            iCounter = 0;
            var xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos + new Vector2(1, -13), SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SolarCharge_Lightbeam));
            xEffect.xRenderComponent.v2Scale.X = 0.6f;
            xEffect.xRenderComponent.AsAnimated().fAnimationTimeWarp = 1.5f;
        }

        /// <summary>
        /// Drops a pending bomb back to Chillin unless the death shot already started; only
        /// enCurrentAction changes here, the other fields set by TurnIntoBomb stay as they are.
        /// </summary>
        public void NoMoreBomb()
        {
            if (enCurrentAction != Action.Special_DeathBulletShot)
                enCurrentAction = Action.Chillin;
            SendClientInstruction(4);
        }
        /// <summary>
        /// Marks the flower fully grown and pending a death shot, removes its loot and sets
        /// bExpAwarded. The server reserves ExplosionBulletsAmount spell IDs from the global pool
        /// and sends the start with instruction 3, so bullets share IDs across sides.
        /// </summary>
        public void TurnIntoBomb()
        {
            enCurrentAction = Action.GoingIntoSpecial;
            enSpecialAttack = Action.Special_DeathBulletShot;
            xOwner.enDeathEffect = SortedAnimated.SortedAnimatedEffects.PoofEffectE_PoisonFlower_Explosion;
            fGrowProgress = 1;
            xOwner.bDropsAnyLoot = false;
            xOwner.bExpAwarded = true;
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                iSpellIDStartForExplosion = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool += ExplosionBulletsAmount;
                SendClientInstruction(3, iSpellIDStartForExplosion);
            }
            else
            {
                // Stores 80% of the client delay so OnClientUpdate can run extra updates while
                // animation 30 plays. Example: a delay of 10 frames gives 8 extra ticks.
                iClientDelayToCover = (int)(CAS.ClientDelayInFrames * 0.8f);
            }
        }
        /// <summary>
        /// Starts the glitter counter and a nova effect on every role; the server heals every other
        /// living non-huge enemy by 999 and blesses normal flowers with this flower as their
        /// source.
        /// </summary>
        public void EnterBlessingState()
        {
            iBlessingEffect = 1;
            var xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_Blessing_Nova));
            xEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 40;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                foreach (Enemy item in Program.game.dixEnemyList.Values)
                {
                    if (item.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                        continue;

                    if (item.xBaseStats.iHP <= 0)
                        continue;

                    Program.game._Enemy_Heal(item, 999);

                    if (item.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower)
                        (item.xBehaviour as PoisonFlowerAI).BecomeBlessed(this);
                }
            }
        }
        /// <summary>
        /// Ends the glitter; the server removes this flower as a source from every normal flower,
        /// which drops a blessing once no source is left.
        /// </summary>
        public void ExitBlessingState()
        {
            iBlessingEffect = 0;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                foreach (Enemy item in Program.game.dixEnemyList.Values)
                    if (item.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower)
                        (item.xBehaviour as PoisonFlowerAI).LoseBlessing(this);
            }
        }
        /// <summary>
        /// Visuals, ultimate guard and instruction 1 happen only on the transition to blessed;
        /// later sources are just recorded. On the server IsBlessed is read before the source is
        /// added, so the first source triggers the visuals.
        /// </summary>
        public void BecomeBlessed(PoisonFlowerAI xBlessingAI)
        {
            if (!IsBlessed)
            {
                SendClientInstruction(1);

                xBuffShield = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_MinionShield));
                xBuffShield.xRenderComponent.v2OffsetRenderPos = new Vector2(1, -5);
                xBuffAura = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.ChargeEffect_RedBuff));
                xBuffAura.xRenderComponent.xTransform = xOwner.xTransform;

                xOwner.xBaseStats.bUltimateGuard = true;
                bIsBlessed_Client = true;
            }

            if (xBlessingAI != null)
                lxBlessedBy.Add(xBlessingAI);
        }
        /// <summary>
        /// Removes the source, then clears the blessing when no sources remain or when called with
        /// null, which is the client path. Example: blessed by two huge flowers, losing one leaves
        /// it blessed.
        /// </summary>
        public void LoseBlessing(PoisonFlowerAI xBlessingAI)
        {
            if (xBlessingAI != null)
                lxBlessedBy.Remove(xBlessingAI);

            if (!IsBlessed || (xBlessingAI == null))
            {
                SendClientInstruction(2);

                bIsBlessed_Client = false;
                xOwner.xBaseStats.bUltimateGuard = false;
                if (xBuffAura != null)
                {
                    xBuffAura.bToBeDestroyed = true;
                    xBuffAura = null;
                }
                if (xBuffShield != null)
                {
                    xBuffShield.xRenderComponent.AsAnimated().SwitchAnimation(2);
                    xBuffShield = null;
                }
            }
        }
        /// <summary>
        /// Picks random free points in the home rectangle (50 for huge, 14 otherwise), reserves ID
        /// ranges from the global pools, draws a seed and sends everything to clients with
        /// instruction 5.
        /// </summary>
        public void PrepareSpawn()
        {
            lv2PreparedSpawns.Clear();

            //Prepare the spawns
            int iTriggerSafe = 0;
            while (lv2PreparedSpawns.Count < ((xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge) ? 50 : 14))
            {
                Vector2 v2Pos = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);

                // Points blocked by static collision on the owner's layer are rejected and another
                // is tried.
                if (!Program.game._CollisionMaster_CheckVsStatic(v2Pos, xOwner.xCollisionComponent.ibitCurrentColliderLayer, 1))
                    lv2PreparedSpawns.Add(v2Pos);

                iTriggerSafe++;
                // Attempt cap: with iAmount 20 this is 160 tries; when reached, fewer points are
                // prepared and the ID reservations below shrink to match.
                if (iTriggerSafe >= iAmount * 3 + 100)
                    break;
            }

            // One dynamic-environment ID and three spell IDs per prepared point, matching the
            // increments in SpawnStuff.
            iSporeSpawnIDStart = DynamicEnvironment.iIDPool;
            DynamicEnvironment.iIDPool += (ushort)lv2PreparedSpawns.Count;

            iPoisonSpellIDStart = ISpellInstance.iIDPool;
            ISpellInstance.iIDPool += (ushort)(lv2PreparedSpawns.Count * 3);

            // The seed stays below 16,000,000, under 2^24, so the float sent to clients holds it
            // exactly.
            iRandomSeed = CAS.RandomInLogic.Next(16000000);
            List<float> lFloats = new List<float>();
            lFloats.Add(iRandomSeed);
            lFloats.Add(iSporeSpawnIDStart);
            lFloats.Add(iPoisonSpellIDStart);
            lFloats.Add(lv2PreparedSpawns.Count);
            foreach (Vector2 item in lv2PreparedSpawns)
            {
                lFloats.Add(item.X);
                lFloats.Add(item.Y);
            }
            float[] afParams = lFloats.ToArray();
            SendClientInstruction(5, afParams);
        }

        /// <summary>
        /// Launches one poison spore ball per prepared point from the flower toward that point,
        /// then empties the list, so each PrepareSpawn or instruction 5 yields at most one volley.
        /// </summary>
        public void SpawnStuff()
        {
            var lv2Synch = lv2PreparedSpawns;

            // Each spore gets its own Random seeded from this sequence; the seed is drawn before
            // the conflict check, so a skipped point still consumes a value and later spores keep
            // matching seeds.
            Random randLocal = new Random(iRandomSeed);

            foreach (Vector2 item in lv2Synch)
            {
                var xRand = new Random(randLocal.Next());

                // Points already covered by poison are skipped, and the ID counters advance only
                // for spores actually added.
                if (DebuffSporeBall.CheckForPoisonConflict(item))
                    continue;

                Vector2 v2Offset = Vector2.Zero;
                if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                    v2Offset = new Vector2(0, -6);

                // Client-side creation is switched off around the add and back on after it, so the
                // spore is added locally on each side with the shared ID.
                DynamicEnvironmentCodex.bClientCreationEnabled = false;
                var xSpore = Program.game._EntityMaster_AddDynamicEnvironment(iSporeSpawnIDStart++, DynamicEnvironmentCodex.ObjectTypes.DEO_SporeBall_Poison, xOwner.xTransform.v2Pos + v2Offset, xOwner.xRenderComponent.fVirtualHeight, xOwner.xCollisionComponent.ibitCurrentColliderLayer) as DebuffSporeBall;
                DynamicEnvironmentCodex.bClientCreationEnabled = true;
                // Each spore takes three poison spell IDs starting at iPoisonSpellIDStart.
                xSpore.SetInfo(DebuffSporeBall.SporeType.Poison, 30 + CAS.RandomInVisual.Next(50), item, 40 + CAS.RandomInLogic.Next(10), iPoisonSpellIDStart, DebuffSporeBall.CreatePoisonParams(300));
                iPoisonSpellIDStart += 3;
                xSpore.randLocal = xRand;
            }

            lv2PreparedSpawns.Clear();
        }

        /// <summary>
        /// Maps the current resting animation to its super-grow counterpart (14 to 40, 1 to 41, 3
        /// to 42, 5 to 43, 7 or 8 to 44), leaves others untouched, and sets base DEF to 250 plus
        /// 150 per difficulty step.
        /// </summary>
        public void EnterSuperGrowAnimation()
        {
            ushort iWhat = xOwner.xRenderComponent.iActiveAnimation;

            if (iWhat == 14)
            {
                xOwner.xRenderComponent.SwitchAnimation(40);
            }
            else if (iWhat == 1)
            {
                xOwner.xRenderComponent.SwitchAnimation(41);
            }
            else if (iWhat == 3)
            {
                xOwner.xRenderComponent.SwitchAnimation(42);
            }
            else if (iWhat == 5)
            {
                xOwner.xRenderComponent.SwitchAnimation(43);
            }
            else if (iWhat == 7 || iWhat == 8)
            {
                xOwner.xRenderComponent.SwitchAnimation(44);
            }

            xOwner.xBaseStats.iBaseDEF = 250 + CAS.DifficultySetting * 150;
        }

        /// <summary>
        /// Kills the flower and fires a ring of fAmount straight bullets. Example: 8 bullets are
        /// spaced 2π/8 apart, one every 45 degrees from angle 0.
        /// </summary>
        private void ExplodeLol(float fAmount, float fVelo, ushort iStartAt)
        {
            // HP is zeroed first, then 1 point of arbitrary damage is dealt through the game's
            // damage path.
            xOwner.xBaseStats.iHP = 0;
            Program.game._Enemy_TakeArbitraryDamage(xOwner, 1, 4, null);
            Program.game.xSoundSystem.PlayCue("Phaseman_BigShotExplode", xOwner.xTransform.v2Pos);

            float fMod = MathHelper.TwoPi / fAmount;
            ushort iSpellID = iStartAt;

            for (int i = 0; i < fAmount; i++)
            {
                // Skips IDs held by live spells; both sides start from the same reserved ID.
                while (Program.game.xEntityMaster.dixActiveSpellInstances.ContainsKey(iSpellID))
                    iSpellID++;

                float fAcceleration = 1f;
                Vector2 v2Dir = Utility.RadiansToVector2(fMod * i);
                var xSpell = Program.GetTheGame()._EntityMaster_AddSpellInstance(iSpellID, SpellCodex.SpellTypes._EnemySkill_StraightBullet, xOwner, xOwner.xTransform.v2Pos + new Vector2(0,0), false, fVelo, fAcceleration, v2Dir.X, v2Dir.Y) as _EnemySpells_GenericStraightBullet;

                // Each bullet also updates on clients, is confined to the home rectangle, has a
                // 3-unit collider on the owner's movement layers, hits players and neutrals, and
                // deals the owner's ATK with 20 knockback.
                xSpell.bRunRegularUpdateOnClient = true;
                xSpell.xSpellOwner = xOwner;
                xSpell.fVelocity = fVelo;
                xSpell.v2Direction = v2Dir;
                xSpell.iDestroyAt = 200;
                xSpell.fAcceleration = fAcceleration;
                xSpell.recOnlyActivateWithin = this.recHomeRectangle;
                (xSpell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 3.0f;
                xSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
                xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                xSpell.xAttackPhasePlayer.xStats.fKnockBack = 20f;
                xSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                xSpell.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
                xSpell.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
                xSpell.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

                xSpell.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            }
        }
        /// <summary>
        /// Fires one seed bullet. With bSendToClients the spawn call gets no explicit ID and sends
        /// to clients; otherwise each side uses its own running iTurretSeedSpitID and runs the
        /// bullet's update locally. Damage is ATK plus 2 per difficulty step.
        /// </summary>
        public void FireGenericBullet(Vector2 v2Direction, Vector2 v2Offset, float fVelocity, float fAcceleration, int iSurviveTime, bool bSendToClients = true)
        {
            _EnemySpells_SeedBullet xSpell;

            if (bSendToClients)
                xSpell = Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_StraightBullet, xOwner, xOwner.xTransform.v2Pos + v2Offset, bSendToClients, fVelocity, fAcceleration, v2Direction.X, v2Direction.Y) as _EnemySpells_SeedBullet;
            else
                xSpell = Program.GetTheGame()._EntityMaster_AddSpellInstance(iTurretSeedSpitID++, SpellCodex.SpellTypes._EnemySkill_StraightBullet, xOwner, xOwner.xTransform.v2Pos + v2Offset, bSendToClients, fVelocity, fAcceleration, v2Direction.X, v2Direction.Y) as _EnemySpells_SeedBullet;

            xSpell.bRunRegularUpdateOnClient = !bSendToClients;
            xSpell.bHomeInOnReflect = true;
            xSpell.xSpellOwner = xOwner;
            xSpell.fVelocity = fVelocity;
            xSpell.v2Direction = v2Direction;
            (xSpell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 3.0f;
            xSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            xSpell.xAttackPhasePlayer.xStats.fKnockBack = 20f;
            xSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK + CAS.DifficultySetting * 2;
            xSpell.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xSpell.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            xSpell.iDestroyAt = iSurviveTime;
            xSpell.fAcceleration = fAcceleration;
            xSpell.recOnlyActivateWithin = recHomeRectangle;
            xSpell.bScaleIn = false;
            xSpell.bScaleOut = false;
            // Starts 40 units above the owner's height and sinks by 1 per step toward 40 lower.
            xSpell.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
            xSpell.xRenderComponent.fVirtualHeight += 40;
            xSpell.fVirtualHeightMod = -1;
            xSpell.iTrailMod = 3;
            xSpell.fTargetVirtualHeight = xSpell.xRenderComponent.fVirtualHeight - 40;
            xSpell.fRotationMod = 0.07f;

            xSpell.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }
        /// <summary>
        /// Aims face and beam iFaceIndex along v2Dir, traces where the beam stops, and on the
        /// server damages living targets near the beam line; an out-of-range face index does
        /// nothing.
        /// </summary>
        public void RotateAndFire(int iFaceIndex, Vector2 v2Dir)
        {
            if (lxLaserFaces.Count > iFaceIndex)
            {
                var xFace = lxLaserFaces[iFaceIndex];

                // Turns the direction into one of 24 face frames: the fraction of a turn times 24
                // is truncated modulo 24, values 19 and up wrap down by 24, then 5 is added.
                // Example: fraction 0.5 gives 12 and frame 17; fraction 0.85 gives 20, then -4,
                // then frame 1.
                float fRadian = Utility.Vector2ToRadiansReverse(v2Dir);


                fRadian += 6.1831856f;


                float fFraction = fRadian / MathHelper.TwoPi;
                float f30Deg = fFraction * 24;
                f30Deg = (int)f30Deg % 24;
                if (f30Deg >= 19)
                    f30Deg -= 24;
                f30Deg += 5;

                // Beam origin: 5 units along the direction from the flower, offset by (-1, -8).
                Vector2 v2Source = xOwner.xTransform.v2Pos + v2Dir * 5 + new Vector2(-1, -8);

                if (lxLaserBeams.Count > iFaceIndex)
                {
                    var xBeam = lxLaserBeams[iFaceIndex];
                    xBeam.v2OverrideSource = v2Source;

                    #region Beam endpoint logic
                    // Marches a 7-radius sphere from the source in 5-unit steps, at most 350 / 5 =
                    // 70 steps, stopping at the first hit against impassable statics.
                    float fLimitBeamRange = 350;
                    Vector2 v2Start = v2Source;
                    SphereCollider xBeamCollider = new SphereCollider(7.0f, Vector2.Zero, new TransformComponent(v2Start), 100, null);
                    xBeamCollider.ibitLayers = Utility.CreateIntMask(new int[] { (int)Collider.ColliderLayers.Layer_Impassable });
                    // Move our collider over, checking for collisions along the way
                    float fIncreaseBy = 5.0f;
                    var lxCollidedCheck = new List<Collider>();

                    for (int i = 0; i < fLimitBeamRange / fIncreaseBy; i++)
                    {
                        if (Program.game._CollisionMaster_CheckVsStatic(xBeamCollider, lxCollidedCheck))
                            break;

                        xBeamCollider.xMountTransform.v2Pos += v2Dir * fIncreaseBy;
                    }

                    // Pushes the sphere out of each wall it overlaps so the endpoint sits at the
                    // wall surface.
                    for (int i = 0; i < lxCollidedCheck.Count; i++)
                    {
                        Vector2 v2AreweFixed = Program.game.xCollisionMaster.ResolveMovementCollision(xBeamCollider, lxCollidedCheck[i]);

                        xBeamCollider.xMountTransform.v2Pos += v2AreweFixed;
                    }

                    // Now we know where the beam ends
                    Vector2 v2End = xBeamCollider.WorldPosition;

                    xBeam.v2OverrideTarget = v2End;

                    var xEffect = lxLaserBeamEndpoints[iFaceIndex];
                    xEffect.xTransform.v2Pos = v2End + new Vector2(0, 0);
                    // Endpoint alpha is forced to 0; its position is what the sparks and the hit
                    // test use.
                    xEffect.xRenderComponent.fAlpha = 0;
                    #endregion
                }

                // During the circle laser, on 4 of every 8 ticks the frame is shifted by 21,
                // alternating between two face frame sets. Example: base frame 5 shows as 26 on
                // those ticks.
                if ((iExistCounter % 8) < 4)
                    if (enCurrentAction == Action.Special_CircleLaser)
                        f30Deg += 21;

                xFace.xRenderComponent.AsAnimated().fPassedTicks = f30Deg;
                xFace.xRenderComponent.fAlpha = 1;

                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    foreach (var item in Program.GetTheGame()._Enemy_GetAllLivingTargets())
                    {
                        // Targets within 4 units of the segment from the flower to the endpoint
                        // are hit. Players take ATK reduced by defense (factor 0.5) only with no
                        // post-hit invincibility left; NPCs with active combat colliders take the
                        // owner's ATK with an attack tagged "PFBeam".
                        float fDistance = Utility.DistanceFromPointToLineSegment(item.xTransform.v2Pos, xOwner.xTransform.v2Pos, lxLaserBeamEndpoints[iFaceIndex].xTransform.v2Pos);
                        if (fDistance < 4)
                        {
                            if (item.enEntityType == IEntity.EntityType.Player)
                            {
                                var xPlayer = item as PlayerEntity;

                                if (xPlayer.iPostHitInvincibility <= 0)
                                {
                                    Program.GetTheGame()._Player_TakeDamage(xPlayer.Owner, Program.game._AttackStats_CalculateDefenseReduction(xOwner.xBaseStats.iATK, xPlayer.xBaseStats, 0.5f), 0);
                                }
                            }
                            else if (item.enEntityType == IEntity.EntityType.NPC)
                            {
                                var xNPC = item as NPC;

                                if (xNPC.xCollisionComponent.IsGroupActive(CollisionComponent.ColliderGroup.Combat))
                                {
                                    AttackPhase xAP = new AttackPhase(xOwner);
                                    xAP.xStats.sAttackHandle = "PFBeam";

                                    Program.GetTheGame()._NPC_TakeDamage(xNPC, xOwner.xBaseStats.iATK, 0, xAP);
                                    xNPC.OnHitByAttack(null, xAP);
                                }
                            }
                        }
                    }

            }
        }

        /// <summary>
        /// Sets progress to 0.75 for a normal flower or 1 otherwise. With no special pending, the
        /// server prepares spores for a normal flower and animation 9 plays; with one pending,
        /// animation 30 plays, the counter resets, and a pending death shot goes to
        /// ImminentExplosion.
        /// </summary>
        public void OpenUp()
        {
            if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower)
            {
                fGrowProgress = 0.75f;
            }
            else
            {
                fGrowProgress = 1;
            }

            if (enCurrentAction != Action.GoingIntoSpecial)
            {
                if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower)
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        PrepareSpawn();
                xOwner.xRenderComponent.SwitchAnimation(9);
            }

            if (enCurrentAction == Action.GoingIntoSpecial)
            {
                xOwner.xRenderComponent.SwitchAnimation(30);
                iCounter = 0;
                
                if (enSpecialAttack == Action.Special_DeathBulletShot)
                    ImminentExplosion();
            }
        }

        /// <summary>
        /// Runs the normal update, then once more per frame while catch-up frames remain and
        /// animation 30 plays; the flag is set around that extra call.
        /// </summary>
        public override void OnClientUpdate()
        {
            OnUpdate();
            if (iClientDelayToCover > 0 && !bInExtraClientUpdate && xOwner.xRenderComponent.iActiveAnimation == 30)
            {
                bInExtraClientUpdate = true;
                iClientDelayToCover--;
                OnUpdate();
                bInExtraClientUpdate = false;
            }
        }

        /// <summary>
        /// Frames a client still has to catch up after becoming a bomb; set in TurnIntoBomb.
        /// </summary>
        private int iClientDelayToCover = 0;
        private bool bInExtraClientUpdate = false;

        /// <summary>
        /// Order per tick: counters, early exit when dying, forced laser start, special phases (the
        /// circle laser returns early), charge particles, blessing glitter, growth when allowed and
        /// a player is close, stage mapping, animation ladder, HP-threshold specials and the hit
        /// shake.
        /// </summary>
        public override void OnUpdate()
        {
            iCounter++;
            iNextHardUpdate--;
            iTimeSinceHit++;
            iExistCounter++;

            if (bGonnaDie)
                return;

            // On the first tick the owner is active, schedules a circle laser with 2 beams above
            // difficulty 1, else 1; counting it as the first special keeps the 70% threshold from
            // scheduling another first laser.
            if (bInstaIntoLaserLmao && bActive)
            {
                bInstaIntoLaserLmao = false;
                enCurrentAction = Action.GoingIntoSpecial;
                enSpecialAttack = Action.Special_CircleLaser;
                iSeedBeams = CAS.DifficultySetting > 1 ? 2 : 1;
                if (iSpecialsDone == 0)
                    iSpecialsDone++;
            }

            if (enCurrentAction == Action.Special_DeathBulletShot)
            {
                // Waits 12 * 8 = 96 ticks after ImminentExplosion reset the counter, while in
                // animation 30, then switches to 31.
                int iDesiredFrame = 8;

                if (xOwner.xRenderComponent.iActiveAnimation == 30)
                    if (iCounter > 12f * iDesiredFrame)
                        xOwner.xRenderComponent.SwitchAnimation((31));
            }

            // The beams were faded and cleared when the laser ended, so RotateAndFire here only
            // turns the faces to rest facing +Y; after 16 ticks faces and endpoints are destroyed,
            // the head is hidden, and the flower returns to Chillin with animation 21.
            if (enCurrentAction == Action.ExitingLaser)
            {
                Vector2 v2Raypoint = new Vector2(0, 1);

                RotateAndFire(0, v2Raypoint);

                if (iSeedBeams == 2)
                    RotateAndFire(1, Utility.RotateDirectionVector(v2Raypoint, MathHelper.Pi));
                if (iSeedBeams == 3)
                {
                    RotateAndFire(1, Utility.RotateDirectionVector(v2Raypoint, 2.0734513f));
                    RotateAndFire(2, Utility.RotateDirectionVector(v2Raypoint, 4.1469026f));
                }
                if (iSeedBeams == 4)
                {
                    RotateAndFire(1, Utility.RotateDirectionVector(v2Raypoint, 1.57080f));
                    RotateAndFire(2, Utility.RotateDirectionVector(v2Raypoint, 3.1415926f));
                    RotateAndFire(3, Utility.RotateDirectionVector(v2Raypoint, 4.71239f));
                }

                if (iCounter == 16)
                {
                    foreach (SortedAnimated item in lxLaserFaces)
                        item.bToBeDestroyed = true;
                    lxLaserFaces.Clear();
                    foreach (var item in this.lxLaserBeamEndpoints)
                    {
                        item.bToBeDestroyed = true;
                    }
                    lxLaserBeamEndpoints.Clear();
                    xBobbingHead.xRenderComponent.fAlpha = 0;
                    xOwner.xRenderComponent.SwitchAnimation(21);
                    iCounter = 0;
                    enCurrentAction = Action.Chillin;
                }
            }
            if (enCurrentAction == Action.Special_CircleLaser)
            {
                int iTrailAngle = 16;

                // One beam takes 300 ticks per turn (2π/300 per tick); two or three beams take
                // 480. Three turns last 900 or 1440 ticks after the 16-tick delay.
                int iLaps = 300;
                if (iSeedBeams == 2)
                    iLaps = (int)(iLaps * 1.6f);
                else if (iSeedBeams == 3)
                    iLaps = (int)(iLaps * 1.6f);

                float fRotationBy = MathHelper.TwoPi / iLaps;
                int iMaxRevolutions = 3;




                if (iCounter >= iTrailAngle)
                    fLaserRotation += fRotationBy;


                UpdateInStasis();

                // Every tick each endpoint emits a drifting spark at half speed in a random
                // direction, fading and shrinking over 60 ticks; the sprite variant is chosen
                // 50/50.
                foreach (SortedAnimated item in lxLaserBeamEndpoints)
                {
                    SortedAnimated.SortedAnimatedEffects enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SolarCharge_LaserEndpoint;
                    if (CAS.RandomInVisual.Next(2) == 0)
                        enEffect = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SolarCharge_LaserEndpoint2;

                    var xEffect = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(item.xTransform.v2Pos, enEffect, Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 0.5f, 60, 0, 0.95f));
                    xEffect.xRenderComponent.v2OffsetRenderPos.Y = -12;
                    Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xEffect.xRenderComponent, 60, 0, xEffect, 1, 0), false);
                    Program.game._EntityMaster_AddWatcher(new Watchers.ScaleOutRenderComponent(xEffect.xRenderComponent, 60, 1, false), false);
                    xEffect.xRenderComponent.fVirtualHeight = 40;
                    xEffect.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0;

                    for (int i = 0; i < 2; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects particle = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SolarCharge_ParticleA;

                        int iRand = CAS.RandomInVisual.Next(3);
                        if (iRand == 1)
                            particle = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SolarCharge_ParticleB;
                        if (iRand == 2)
                            particle = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SolarCharge_ParticleC;
                    }
                }

                if (iCounter >= iTrailAngle)
                {
                    // Beam 0 points a quarter turn ahead of fLaserRotation.
                    float fCurrentPoint = fLaserRotation + MathHelper.TwoPi / 4;

                    Vector2 v2Raypoint = Utility.RadiansToVector2(fCurrentPoint);

                    bool bComplete = false;
                    // Once three turns pass, the final aim is still applied this tick; then the
                    // phase switches to ExitingLaser, the tint resets, progress drops to 0.6, and
                    // the beams fade.
                    if ((fLaserRotation / MathHelper.TwoPi) >= iMaxRevolutions)
                    {
                        bComplete = true;
                        fLaserRotation = 0;
                    }

                    RotateAndFire(0, v2Raypoint);

                    if (iSeedBeams == 2)
                        RotateAndFire(1, Utility.RotateDirectionVector(v2Raypoint, MathHelper.Pi));
                    if (iSeedBeams == 3)
                    {
                        RotateAndFire(1, Utility.RotateDirectionVector(v2Raypoint, 2.0734513f));
                        RotateAndFire(2, Utility.RotateDirectionVector(v2Raypoint, 4.1469026f));
                    }
                    if (iSeedBeams == 4)
                    {
                        RotateAndFire(1, Utility.RotateDirectionVector(v2Raypoint, 1.57080f));
                        RotateAndFire(2, Utility.RotateDirectionVector(v2Raypoint, 3.1415926f));
                        RotateAndFire(3, Utility.RotateDirectionVector(v2Raypoint, 4.71239f));
                    }

                    if (bComplete)
                    {
                        enCurrentAction = Action.ExitingLaser;
                        iCounter = 0;
                        xOwner.xRenderComponent.cColor = Color.White;
                        fGrowProgress = 0.6f;

                        if (cueLaserLoop != null)
                        {
                            cueLaserLoop.Stop();
                            cueLaserLoop = null;
                        }

                        foreach (var item in lxLaserBeams)
                        {
                            item.Fade();
                        }
                        lxLaserBeams.Clear();
                    }
                }
                else
                {
                    // Before rotation starts, the beams hold at +Y once face 0 has been made
                    // visible by animation value 4.
                    if (iCounter < iTrailAngle && lxLaserFaces[0].xRenderComponent.fAlpha > 0)
                    {
                        Vector2 v2Raypoint = new Vector2(0, 1);
                        RotateAndFire(0, v2Raypoint);

                        if (iSeedBeams == 2)
                            RotateAndFire(1, Utility.RotateDirectionVector(v2Raypoint, MathHelper.Pi));
                        if (iSeedBeams == 3)
                        {
                            RotateAndFire(1, Utility.RotateDirectionVector(v2Raypoint, 2.0734513f));
                            RotateAndFire(2, Utility.RotateDirectionVector(v2Raypoint, 4.1469026f));
                        }
                        if (iSeedBeams == 4)
                        {
                            RotateAndFire(1, Utility.RotateDirectionVector(v2Raypoint, 1.57080f));
                            RotateAndFire(2, Utility.RotateDirectionVector(v2Raypoint, 3.1415926f));
                            RotateAndFire(3, Utility.RotateDirectionVector(v2Raypoint, 4.71239f));
                        }
                    }
                }
                // The circle laser skips everything below, including growth, blessing glitter and
                // HP-threshold checks.
                return;
            }
            else
                if ((xOwner.xRenderComponent.iActiveAnimation == 33))
            {
                // In animation 33, on frames 7 to 34, every 6th tick spawns 1 + intensity/4
                // particles 36 units out around a point 18 above the flower, drifting inward.
                // Example at frame 16: intensity 10, scale 10 / 20 * 0.7 + 0.3 = 0.65, and 3
                // particles.
                var xAnimated = xOwner.xRenderComponent.GetCurrentAnimation();
                int iFrame = xAnimated.iRenderedFrame;
                if (iFrame > 6)
                {
                    if (iFrame < 35)
                    {
                        int iIntensity = iFrame - 6;
                        float fSubBy = (iIntensity) / 20f * 0.7f + 0.3f;
                        if (fSubBy > 1)
                            fSubBy = 1;

                        if (iCounter % 6 == 0)
                            for (int i = 0; i < (1 + iIntensity / 4); i++)
                            {
                                Vector2 v2Rand = Utility.RandomizeVector2Direction(Program.game.randomInVisual);
                                var enType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GundamBulletHell_ChargeBallGreen;

                                int iRand = CAS.RandomInVisual.Next(3);

                                if (iRand == 0)
                                    enType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SolarCharge_ParticleA;
                                else if (iRand == 1)
                                    enType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SolarCharge_ParticleB;
                                else if (iRand == 2)
                                    enType = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_SolarCharge_ParticleC;

                                var xTrashLol = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos - new Vector2(0, 18) - v2Rand * (36), enType, v2Rand * 0.8f, 40, 6));
                                xTrashLol.fScaleMod = 0.98f;
                                xTrashLol.xRenderComponent.fScale = fSubBy;
                            }
                    }
                }
            }

            // Glitter: two per tick for the first 48 ticks, then one every other tick until the
            // blessing ends.
            if (iBlessingEffect > 0)
            {
                iBlessingEffect++;
                if (iBlessingEffect < 50)
                {
                    for (int i = 0; i < 2; i++)
                        Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInVisual) + new Vector2(0, -7), SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva, new Vector2(0, 0.25f), 75, 10));
                }
                else if (iBlessingEffect % 2 == 0)
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInVisual) + new Vector2(0, -7), SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva, new Vector2(0, 0.25f), 75, 10));
            }

            // Growth needs a quiet spell after the last hit and one of the resting animations 1,
            // 3, 5, 7, 8 or 14; any other animation blocks it.
            bool bCoveredByChargeTime = iTimeSinceHit > (CAS.DifficultySetting >= 3 ? 15 : 30);

            ushort iWhat = xOwner.xRenderComponent.iActiveAnimation;
            switch (iWhat)
            {
                case 1:
                case 3:
                case 5:
                case 7:
                case 8:
                case 14:
                    break;
                default:
                    bCoveredByChargeTime = false;
                    break;
            }
            if (bGonnaDie)
                return;
            // A "Wait" sub-action blocks the rest of the update while iCounter is negative.
            if (sSubAction == "Wait")
            {
                if (iCounter >= 0)
                    sSubAction = "";
                else
                    return;
            }

            var lxPlayers = Program.game._Players_GetPlayersSortedByNumber();

            {
                // bNoPlayers becomes true when any player is within 310 horizontally and 170
                // vertically; if none is, nothing below runs.
                bool bNoPlayers = false;
                foreach (var item in lxPlayers)
                {
                    if (MathHelper.Distance(item.xEntity.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.X) < 310)
                        if (MathHelper.Distance(item.xEntity.xTransform.v2Pos.Y, xOwner.xTransform.v2Pos.Y) < 170)
                        {
                            bNoPlayers = true;
                        }
                }

                if (!bNoPlayers)
                    return; //Dont do anytings
            }


            // Example: a huge flower in rogue-like mode at 0.85 grows 0.0022 * 0.4 = 0.00088 per
            // tick, plus 0.0022 if elite and 0.0066 more with a special pending.
            float fAddGrow = fGrowSpeed;

            if (bCoveredByChargeTime)
            {
                if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                {
                    if ((CAS.GameMode == StateMaster.GameModes.RogueLike) || (CAS.IsDebugFlagSet("noheal")))
                    {
                        fAddGrow = fGrowSpeed * 0.6f;
                        if (fGrowProgress >= 0.80f)
                            fAddGrow = fGrowSpeed * 0.4f;
                    }
                }


                fGrowProgress += fAddGrow;

                if (bIsElite)
                    fGrowProgress += fGrowSpeed;

                if (enCurrentAction == Action.GoingIntoSpecial)
                    fGrowProgress += fGrowSpeed * 3;

                bJustSpit = false;
            }
            // Normal stages: below 0.2 is 1, below 0.4 is 2, below 0.6 is 3, below 0.75 is 4, else
            // 5. The huge type uses 0.10, 0.22, 0.45 and 0.70, and stage 0 below 0.075. Example:
            // 0.5 is stage 3 for a normal flower and 4 for a huge one.
            int iFlowerMode = 1;

            if (fGrowProgress < 0.20f)
                iFlowerMode = 1;
            else if (fGrowProgress < 0.40f)
                iFlowerMode = 2;
            else if (fGrowProgress < 0.60f)
                iFlowerMode = 3;
            else if (fGrowProgress < 0.75f)
                iFlowerMode = 4;
            else
                iFlowerMode = 5;


            if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
            {
                if (fGrowProgress < 0.10f)
                    iFlowerMode = 1;
                else if (fGrowProgress < 0.22f)
                    iFlowerMode = 2;
                else if (fGrowProgress < 0.45f)
                    iFlowerMode = 3;
                else if (fGrowProgress < 0.70f)
                    iFlowerMode = 4;
                else
                    iFlowerMode = 5;
            }
            // A huge flower growing toward a pending special switches to its super-grow animation
            // and stops here for this tick.
            if (bCoveredByChargeTime)
                if (enCurrentAction == Action.GoingIntoSpecial)
                    if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                    {
                        EnterSuperGrowAnimation();
                        return;
                    }

            if (fGrowProgress < 0.075f)
                if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                    iFlowerMode = 0;


            // Each resting animation switches to another animation when the stage is above or
            // below its own; 8 is the top and opens at full progress. Huge flowers also get base
            // DEF per stage: at difficulty 2 that is 550, 70, 30, 25, 0 and 0 for animations 14,
            // 1, 3, 5, 7 and 8.
            if (xOwner.xRenderComponent.iActiveAnimation == 14) //MT
            {
                if (iFlowerMode > 0)
                    xOwner.xRenderComponent.SwitchAnimation(0);

                if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                    xOwner.xBaseStats.iBaseDEF = 250 + CAS.DifficultySetting * 150;
            }
            else if (xOwner.xRenderComponent.iActiveAnimation == 1)
            {
                // Going below stage 1 only happens for a huge flower at stage 0, which also adds a
                // shield effect.
                if (iFlowerMode > 1)
                    xOwner.xRenderComponent.SwitchAnimation(2);
                else if (iFlowerMode < 1)
                {
                    xOwner.xRenderComponent.SwitchAnimation(13);
                    var xEfect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_BossFlower_Shield));
                    xEfect.xRenderComponent.v2OffsetRenderPos.Y = 3;
                }

                if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                    xOwner.xBaseStats.iBaseDEF = 30 + CAS.DifficultySetting * 20;
            }
            else if (xOwner.xRenderComponent.iActiveAnimation == 3)
            {
                if (iFlowerMode > 2)
                    xOwner.xRenderComponent.SwitchAnimation(4);
                else if (iFlowerMode < 2)
                    xOwner.xRenderComponent.SwitchAnimation(12);

                if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                    xOwner.xBaseStats.iBaseDEF = 10 + CAS.DifficultySetting * 10;
            }
            else if (xOwner.xRenderComponent.iActiveAnimation == 5)
            {
                if (iFlowerMode > 3)
                    xOwner.xRenderComponent.SwitchAnimation(6);
                else if (iFlowerMode < 3)
                    xOwner.xRenderComponent.SwitchAnimation(11);

                if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                    xOwner.xBaseStats.iBaseDEF = 5 + CAS.DifficultySetting * 10;
            }
            else if (xOwner.xRenderComponent.iActiveAnimation == 7)
            {
                if (iFlowerMode > 4)
                    xOwner.xRenderComponent.SwitchAnimation(8);
                else if (iFlowerMode < 4)
                    xOwner.xRenderComponent.SwitchAnimation(10);

                if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                    xOwner.xBaseStats.iBaseDEF = 0 + CAS.DifficultySetting * 0;
            }
            else if (xOwner.xRenderComponent.iActiveAnimation == 8)
            {
                // At the top stage only the server opens the flower, then tells clients with
                // instruction 8.
                if (iFlowerMode < 4)
                    xOwner.xRenderComponent.SwitchAnimation(10);
                else if (fGrowProgress >= 1)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        OpenUp();
                        SendClientInstruction(8);
                    }
                }


                if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                    xOwner.xBaseStats.iBaseDEF = 0;
            }
            else if (xOwner.xRenderComponent.iActiveAnimation == 20)
            {
                // Dropping below full progress during animation 20 switches to 21 and ends the
                // blessing.
                if (fGrowProgress < 1)
                {
                    xOwner.xRenderComponent.SwitchAnimation(21);
                    ExitBlessingState();
                }
            }

            // Huge-flower HP thresholds, each used once through iSpecialsDone: below 70% a laser
            // with 1 beam (2 above difficulty 1), below 35% with 2 (3 above difficulty 1).
            // Progress is capped at 0.8, and the second threshold can only trigger on a later
            // tick.
            if (xOwner.enType == EnemyCodex.EnemyTypes.MtBloom_PoisonFlower_Huge)
                if (iSpecialsDone == 0)
                {
                    if (xOwner.xBaseStats.HPAsPercentage < 0.7f)
                    {
                        enCurrentAction = Action.GoingIntoSpecial;
                        enSpecialAttack = Action.Special_CircleLaser;
                        iSeedBeams = 1;
                        if (CAS.DifficultySetting > 1)
                            iSeedBeams = 0 + (1 + 1);

                        if (fGrowProgress > 0.80f)
                            fGrowProgress = 0.80f;
                        iSpecialsDone++;
                    }
                }
                else if (iSpecialsDone == 1)
                {
                    if (xOwner.xBaseStats.HPAsPercentage < 0.35f)
                    {
                        enCurrentAction = Action.GoingIntoSpecial;
                        enSpecialAttack = Action.Special_CircleLaser;
                        iSeedBeams = 2;
                        if (CAS.DifficultySetting > 1)
                            iSeedBeams = 0 + (2 + 1);

                        if (fGrowProgress > 0.80f)
                            fGrowProgress = 0.80f;
                        iSpecialsDone++;
                    }
                }



            // The X offset flips sign each tick and resets to 0 when the count ends, while the
            // tint fades from red back to white. Example: a counter of 6 becomes 5, giving 0.5
            // red.
            if (iShakeCounter > 0)
            {
                int iMult = iShakeCounter % 2 == 0 ? 1 : -1;
                xOwner.xRenderComponent.v2OffsetRenderPos.X = 1 + CAS.RandomInVisual.Next(2) * iMult;
                iShakeCounter--;
                if (iShakeCounter == 0)
                    xOwner.xRenderComponent.v2OffsetRenderPos = Vector2.Zero;

                float fToStrong = iShakeCounter / 10.0f;
                xOwner.xRenderComponent.cColor = Color.Lerp(Color.White, Color.Red, fToStrong);
            }
        }
        #endregion
    }
}
