using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace SoG
{
    public class _EnemySpells_SideFans : ISpellInstance
    {
        public int iTrailSpawnInterval = 2;

        public AttackPhase xAttackPhasePlayer;
        public int iDelayToCover;
        private bool bInDelayUpdate;
        public int iCounter;
        public int iState;

        public List<Vector2> lv2TargetPos = new List<Vector2>();
        public List<int> liTimeInEachTravel = new List<int>();

        public Vector2 v2MoveDir = Vector2.Zero;

        public int iDestroyCounter;

        public bool bHasPlayerInitiallSwoosh;

        public _EnemySpells_SideFans()
        {
            bAutoDestructInNetwork = false;
            bSendNetworkUpdates = false;
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
        }

        public override void ClientUpdate()
        {
            if (this.iDelayToCover > 0 && !this.bInDelayUpdate)
            {
                this.bInDelayUpdate = true;
                this.iDelayToCover--;
                this.ClientUpdate();
                this.bInDelayUpdate = false;
            }

            Update();
        }

        private void CreateTrailFan()
        {
            if (this.xRenderComponent.fAlpha <= 0f)
                return;

            int iAnimationTime = 10;

            _Effect_MovingAnimated xTrailEffect =
                ((_Effect_MovingAnimated)Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_TempleGuardian_Statue_FanTrail, Vector2.Zero, iAnimationTime, iAnimationTime, Vector2.Zero, RenderMaster.SubRenderLayer.Unregistered)));
            xTrailEffect.xRenderComponent.fVirtualHeight -= 20f;
            xTrailEffect.xRenderComponent.AsAnimated().fPassedTicks = this.xRenderComponent.fPassedTicks - 1f;
            xTrailEffect.xRenderComponent.AsAnimated().Update();
            xTrailEffect.xRenderComponent.fAlpha = this.xRenderComponent.fAlpha;
            xTrailEffect.xRenderComponent.fScale = this.xRenderComponent.fScale;
        }

        public override void Update()
        {
            xAttackPhasePlayer.lxHitEntities.Clear();

            if ((this.iCounter % iTrailSpawnInterval) == 0)
                CreateTrailFan();

            Vector2 v2Origin = xTransform.v2Pos;

            xTransform.v2ServerPos = xTransform.v2Pos;

            iCounter++;

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                if (iCounter == 20 && !xAttackPhasePlayer.bRegistered)
                {
                    xAttackPhasePlayer.RegisterCurrent();
                }
            }

            if (this.iState < this.lv2TargetPos.Count)
            {
                if (v2MoveDir == Vector2.Zero)
                {
                    this.v2MoveDir = (Utility.Normalize(this.lv2TargetPos[iState] - xTransform.v2Pos) * (Vector2.Distance(this.lv2TargetPos[iState], this.xTransform.v2Pos) / liTimeInEachTravel[iState]));
                    if (!bHasPlayerInitiallSwoosh)
                    {
                        bHasPlayerInitiallSwoosh = true;
                        Program.game.xSoundSystem.PlayInterfaceCue("Priestess_FanSwoosh");
                    }
                    else
                    {
                        if (this.iState >= 1)
                        {
                            if (this.lv2TargetPos[iState] != this.lv2TargetPos[iState - 1])
                                Program.game.xSoundSystem.PlayInterfaceCue("Priestess_FanSofterSwoosh");
                        }
                    }
                }

                float fMovementLength = v2MoveDir.Length();

                if (this.iCounter == this.liTimeInEachTravel[this.iState])
                {
                    this.iCounter = 0;

                    if (this.iState < this.lv2TargetPos.Count - 1)
                        this.v2MoveDir = Vector2.Zero;
                    else
                        iDestroyCounter = 1;

                    this.iState++;
                }
            }
            xTransform.v2Pos += v2MoveDir;

            if (iDestroyCounter > 0)
            {
                iDestroyCounter++;

                if ((iDestroyCounter % 2) == 0)
                {
                    SortedAnimated xShatterEffect = (SortedAnimated)Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.BurningParticle_Blue, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                    xShatterEffect.xRenderComponent.xTransform = this.xTransform;
                    xShatterEffect.xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble() * 15f;
                }

                xRenderComponent.fScale = 0.3f + 0.7f * (1f - (iDestroyCounter / 20f));

                if (iDestroyCounter >= 20)
                    bToBeDestroyed = true;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
                bToBeDestroyed = true;
        }

        public override void UpdatePosition()
        {
            NetworkHelperInterface.NetworkRole enNetworkRole = Program.GetTheGame().xNetworkInfo.enCurrentRole;

            if (enNetworkRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
                bDidHitMonster = true;
        }

        public override void OnDestroy()
        {
            xAttackPhasePlayer.UnregisterCurrent();

            base.OnDestroy();
        }
    }
}
