using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoG;
using Lidgren.Network;
using SoG.NetDataTypes;

#if WINDOWS
using Steamworks;
#endif

namespace Behaviours
{
    public partial class DalbedexBattleAI : EnemyBehaviour
    {
        public int iCounter;

        public int iPassiveLightningStrikes;
        public bool bPassiveLightningActive;
        public bool bPlayedFastRunBerserkSound;

        private Watchers.ArbitraryGlowWatcher xGlowWatcher;

        private bool bGonnaDie;

        private int iCurrentSpeed;

        private int iWaitCounter;

        public int iActionState;
        public int iActionLoopCounter;

        public SortedAnimated xTargetIndicator;

        public Action enFromAction;
        public Action enCurrentAction;
        public Action enQueuedAction;

        public int iEndFreezeImmunityIn;

        public SortedAnimated xSpinEffect;
        public Vector2 v2SpinTarget;
        public bool bSpinSlowingDown;

        public Vector2 v2PatternSpinSource;
        public Vector2 v2PatternSpinTarget;
        public int iPatternSpinCounter;

        public int iClientGhostMovement_Counter;
        public Vector2 v2ClientGhostMovement_SourceOffset = Vector2.Zero;

        public SphereCollider colEndSmashBallsPushbackCollider;

        public int iCurrentPatternGroup;

        public SortedAnimated xOverheadCrackBoi;

        public SortedAnimated xBerserkTossedAxe;

        public SortedAnimated xAxeInGround_DeathCutscene;

        public Random randSmash;
        public ushort iRandSmashSeed;
        public ushort iSmashBallIDStart;
        public List<_EnemySpells_DalbedexSmashBall> lxSmashBallsWaiting = new List<_EnemySpells_DalbedexSmashBall>();

        public AttackPhase xAxeAP;

        public int iRegisterAPIn;
        public int iRemoveAPIn;

        private int iOverheadJumpProgress;
        private int iOverheadJumpEnd;
        private Vector2 v2OverheadStart;

        private Vector2 v2RunTarget;
        private Vector2 v2RandMoveDir = Vector2.Zero;

        private int iRunState;

        public bool bSwitchTargetAtNextOpportunity = true;

        public int iHPAtBerserk;
        public int iDamageTakenDuringBerserk;
        public int iActionsDoneDuringBerserk;

        public Vector2 v2TargetForWeaponThrow;
        public DalbedexWeaponThrow_Straight xThrownWeapon;
        public int iThrownWeaponRandSeed;
        public SortedAnimated xThrowTargetIndicator;
        public SortedAnimated xThrowTargetIndicator2;

        private int Idoodd;

        public int iForceActionIn;
        public float fForceActionAtDistance;

        public SortedAnimated xBerserkEffect;

        public List<Action> lenCurrentActionGroup;
        public List<Action> lenCurrentActionGroup_CopyForComparison;

        public float fAggroDistance = 200f;

        public string sSubAction = "";

        public int iCooldownVariants = 1;

        public List<PatternAction> lxBasic = new List<PatternAction>();
        public List<PatternAction> lxSpecials = new List<PatternAction>();
        public List<PatternAction> lxEndSpecials = new List<PatternAction>();
        public List<PatternAction> lxFinishers = new List<PatternAction>();

        public List<PatternAction> lxBasicOnCooldown = new List<PatternAction>();
        public List<PatternAction> lxSpecialsOnCooldown = new List<PatternAction>();
        public List<PatternAction> lxEndSpecialsOnCooldown = new List<PatternAction>();
        public List<PatternAction> lxFinishersOnCooldown = new List<PatternAction>();

        public byte byAttackDirectionLock = 4;

        public List<List<Action>> lenAvailableActionGroups = new List<List<Action>>();
        public List<List<Action>> lenActionGroupsOnCooldown = new List<List<Action>>();

        public void FadeInTargetIndicator()
        {
            xTargetIndicator.xRenderComponent.xTransform = xPlayerLockedOnto.xTransform;
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeInRenderComponent(xTargetIndicator.xRenderComponent, 4, 1f, 0f, 0), false);
            Program.game._EntityMaster_AddWatcher(new Watchers.ScaleInRenderComponent(xTargetIndicator.xRenderComponent, 4, 1.4f, 0, Watchers.ScaleInRenderComponent.DimensionToScale.Both, 1f), false);
        }

        public void FadeOutTargetIndicator()
        {
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xTargetIndicator.xRenderComponent, 4, 1f, 0f), true);
        }

        //===========METHODS

        public DalbedexBattleAI(Enemy xEnemy)
        {
            bActive = false; // All AI behaviours should be set inactive by default!

            FillActions(0);
            PrimeNewActionGroup();

            lxBasic.Add(new PatternAction(Action.AttackA, 3));
            lxBasic.Add(new PatternAction(Action.AttackB, 3));
            lxSpecials.Add(new PatternAction(Action.Overhead, 5));
            lxSpecials.Add(new PatternAction(Action.SmashBall_Impromptu, 5));
            lxSpecials.Add(new PatternAction(Action.Whirlslash, 5));
            lxEndSpecials.Add(new PatternAction(Action.Overhead_RegularWithCooldown, 3));
            lxFinishersOnCooldown.Add(new PatternAction(Action.Overhead_SuperCharged, 4));
            lxFinishersOnCooldown.Add(new PatternAction(Action.SmashBall_SideFiesta, 4));

            xOwner = xEnemy;

            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000f;
            }
        }

        public override void OnCreation()
        {
            xOwner.bUpdateInCutscene = true;

            Dictionary<ushort, Animation> dixIndicatorAnimations = new Dictionary<ushort, Animation>();

            Vector2 v2RoundOffset = new Vector2(0f, 0f);
            dixIndicatorAnimations[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Dalbedex/Indicator"), new Vector2(6 + 1f, v2RoundOffset.Y), 4, 1, 14, 26, 0, 0, 11, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[]
            {
                
            });

            xTargetIndicator = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 0, dixIndicatorAnimations)); //Set to Chameleon because serverside needs it
            xTargetIndicator.xRenderComponent.fAlpha = 0f;
            xTargetIndicator.bDestroyAtEnd = false;
            xTargetIndicator.xRenderComponent.fVirtualHeight = 100f;
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                xTargetIndicator.xRenderComponent.Unregister();
            }

            List<ushort> listAnimIDs = new List<ushort>() { 60, 61, 62, 63, 151, 153, 158, 159, 160, 161 };
            List<ushort> dpMirrorAnimIDs = new List<ushort>() { 64, 65, 66, 67, 155, 157, 162, 163, 164, 165 };
            foreach (ushort uiAnimID in listAnimIDs)
            {
                xOwner.xRenderComponent.dixAnimations[uiAnimID].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 2f), new AnimInsEvent(AnimInsEvent.EventType.ForceAttackSpriteOffset, 0f, -19f)));
                xOwner.xRenderComponent.dixAnimations[uiAnimID].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 3f), new AnimInsEvent(AnimInsEvent.EventType.ForceAttackSpriteOffset, 0f, -26f)));
                xOwner.xRenderComponent.dixAnimations[uiAnimID].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 4f), new AnimInsEvent(AnimInsEvent.EventType.ForceAttackSpriteOffset, 0f, -27f)));
                xOwner.xRenderComponent.dixAnimations[uiAnimID].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5f), new AnimInsEvent(AnimInsEvent.EventType.ForceAttackSpriteOffset, 0f, -28f)));
            }
            foreach (ushort uiMirrorAnimID in dpMirrorAnimIDs)
            {
                xOwner.xRenderComponent.dixAnimations[uiMirrorAnimID].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtStart), new AnimInsEvent(AnimInsEvent.EventType.ForceAttackSpriteOffset, 0f, -28f)));
                xOwner.xRenderComponent.dixAnimations[uiMirrorAnimID].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 9), new AnimInsEvent(AnimInsEvent.EventType.ForceAttackSpriteOffset, 0f, -14f)));
                xOwner.xRenderComponent.dixAnimations[uiMirrorAnimID].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 10), new AnimInsEvent(AnimInsEvent.EventType.ForceAttackSpriteOffset, 0f, 0f)));
            }
        }

        public bool bAddCooldownToCurrentAttack;
        public bool bGoDieNextBreak;

        public bool bBerserkActivated;
        public int iBerserksActionGroupsDone;

        public bool bHasFakeDied;

        public int iWorstNetworkDelay;

        public bool bRunHasLocked;

        public void SetWorstClientDelay(int iDelay)
        {
            if (CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            if (iDelay > 10)
            {
                iDelay = 10; // Don't freeze for longer than 1/6th of a second.
            }

            iWorstNetworkDelay = iDelay;
            SendClientInstruction(1, iDelay);

            List<ushort> listFreezeAnimIDs = new List<ushort>() { 60, 61, 62, 63, 158, 159, 160, 161 };
            foreach (ushort uiAnimID in listFreezeAnimIDs)
            {
                xOwner.xRenderComponent.dixAnimations[uiAnimID].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5f), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, iDelay)));
            }
            listFreezeAnimIDs = new List<ushort>() { 24, 25, 26, 27, 44, 45, 46, 47, 500, 501, 502, 503 };
            foreach (ushort uiAnimID in listFreezeAnimIDs)
            {
                xOwner.xRenderComponent.dixAnimations[uiAnimID].lxAnimationInstructions.Add(new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 3f), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, iDelay)));
            }

            if (CAS.DebugAssert(true))
            {
                CAS.AddChatMessage("Delay Compensation: " + iDelay);
            }
        }

        public override void MakeAgressive()
        {
            fAggroDistance = 1000f;
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (bHasFakeDied)
            {
                return;
            }

            bHasFakeDied = true;

            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2FlyDir = Vector2.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fModifier = xKillingAP.xStats.fDamageModifier;
                if (fModifier > 1.5f)
                {
                    fModifier = 1.5f;
                }
                v2FlyDir *= fModifier;
                Kill(v2FlyDir);
                SendClientInstruction(0x00, v2FlyDir.X, v2FlyDir.Y, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);

                xOwner.bUpdateInCutscene = true;

                Program.game._Trigger_HandleTriggerEvent(FlagCodex.FlagID.Dalbedex_Battle_End);
            }
        }

        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie)
            {
                return;
            }

            xOwner.bUpdateInCutscene = true;

            FadeOutTargetIndicator();
            xOwner.xBaseStats.iHP = 1;
            xOwner.xBaseStats.bDamageIneffective = true;
            xOwner.xBaseStats.bDeathImmune = true;

            if (v2FlyDir.X < 0f)
            {
                Program.game.xGameSessionData.hsActiveStringFlags.Add("lfleft");
                xOwner.xRenderComponent.SwitchAnimation(1000); // Death Pose Left
            }
            else
            {
                Program.game.xGameSessionData.hsActiveStringFlags.Add("lfright");
                xOwner.xRenderComponent.SwitchAnimation(1001); // Death Pose Right
            }


            if (xAxeAP != null)
            {
                xAxeAP.UnregisterCurrent();
            }

            if (xSpinEffect != null)
            {
                xSpinEffect.bToBeDestroyed = true;
                xSpinEffect = null;
            }

            for (int i = 0; i < lxSmashBallsWaiting.Count; i++)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(lxSmashBallsWaiting[i].xRenderComponent, 12, lxSmashBallsWaiting[i]), false);
            }
            lxSmashBallsWaiting.Clear();

            xOwner.xAttackPhase.CancelPhase();
            enCurrentAction = Action.WaitingForBerserk;

            bPassiveLightningActive = false;
            iPassiveLightningStrikes = 0;

            if (xThrownWeapon != null)
            {
                xThrownWeapon.FlyBackInDefeat();
            }
        }

        public void RogueKill()
        {
            xOwner.bDefeated = true;
            bActive = false;

            if (xOwner.byAnimationDirection != 3)
            {
                xOwner.xRenderComponent.SwitchAnimation(1000); // Death Pose Left
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation(1001); // Death Pose Right
            }


            if (xAxeAP != null)
            {
                xAxeAP.UnregisterCurrent();
            }

            if (xSpinEffect != null)
            {
                xSpinEffect.bToBeDestroyed = true;
                xSpinEffect = null;
            }

            ((xOwner as Boss).xHPRenderComponent as DalbedexBossHPRenderComponent).bForceClose = true;

            for (int i = 0; i < lxSmashBallsWaiting.Count; i++)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(lxSmashBallsWaiting[i].xRenderComponent, 12, lxSmashBallsWaiting[i]), false);
            }
            lxSmashBallsWaiting.Clear();

            xOwner.xAttackPhase.CancelPhase();
            enCurrentAction = Action.WaitingForBerserk;

            bPassiveLightningActive = false;
            iPassiveLightningStrikes = 0;

            xOwner.xCollisionComponent.UnregisterAll();

            if (xThrownWeapon != null)
            {
                xThrownWeapon.FlyBackInDefeat();
            }

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                SendClientInstruction(100);
            }
        }

        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xMsg = CreateMessage(false);
                xMsg.Write((byte)1);
                xMsg.Write((int)enCurrentAction);
                xMsg.Write(sSubAction);
                xMsg.Write(bResetCounter);
                SendMessage(xMsg);
            }
        }

        public int AngerLevel
        {
            get
            {
                int iAngerLevel = 0;
                if (bBerserkActivated)
                {
                    iAngerLevel = 4;
                }
                else if (xOwner.xBaseStats.HPAsPercentage < (0.3f + ((CAS.DifficultySetting > 0) ? 0.2f : 0f)))
                {
                    iAngerLevel = 3;
                }
                else if (xOwner.xBaseStats.HPAsPercentage < (0.6f + ((CAS.DifficultySetting > 0) ? 0.15f : 0f)))
                {
                    iAngerLevel = 2;
                }
                else if (xOwner.xBaseStats.HPAsPercentage < (0.85f + ((CAS.DifficultySetting > 0) ? 0.1f : 0f)))
                {
                    iAngerLevel = 1;
                }
                return iAngerLevel;
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded && Program.game.bEffectsOn)
            {
                IEffect xEff = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered));
                xEff.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xEff.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEff.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -6 - 4);
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            fAggroDistance = Math.Max(fAggroDistance, 500f);
        }

        #region ServerClient Comms
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byCase = msg.ReadByte();

            if (byCase == 0)
            {
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);

                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                    return;
                }
            }
            else if (byCase == 1)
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
        #endregion
    }
}
