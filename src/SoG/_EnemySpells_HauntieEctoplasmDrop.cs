/*
 * An ectoplasm drop whose behaviour is driven by its animation events rather than by Update. An
 * event value of 0 gives it a fresh transform. A value of 1, on non-client roles only, reserves
 * two dynamic IDs and spawns two slowing puddles plus upper and lower ectoplasm visuals at the
 * drop's middle. It then sends the position and first ID to clients, whose InstructionsFromServer
 * spawns the same objects with the same IDs.
 */
using System;
using Microsoft.Xna.Framework;
using SoG.Renderer;

namespace SoG
{
    public class _EnemySpells_HauntieEctoplasmDrop : ISpellInstance
    {
        public int iSlimeSurviveTime = 120;
        public int iState;
        public int iCounter;
        public ushort iDynamicID;
        public Enemy xOwnerHauntie;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // The spell and its render component get one shared new transform at the current
            // position, so they no longer follow whatever transform they held before.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                //CHANGE RENDER: SHADOW
                xTransform = xRenderComponent.xTransform = new TransformComponent(xTransform.v2Pos);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                //CHANGE RENDER: DYNA HANDLED
                iDynamicID = DynamicEnvironment.iIDPool;
                // Two consecutive IDs are reserved. Example: pool 100 gives iDynamicID 100 and
                // pool 102. SpawnTheSlime uses 100 and 101 and leaves iDynamicID at 101, so
                // iDynamicID - 1 sends 100 and clients rebuild the same pair.
                DynamicEnvironment.iIDPool += 2;
                // The drop's middle is its position plus its render offset.
                Vector2 posMiddle = xTransform.v2Pos + xRenderComponent.v2OffsetRenderPos;
                this.SpawnTheSlime(posMiddle);
                SendClientInstruction((byte)SpellEventTypes.HAUNTIE_ECTOPLASM__SPAWN_SLIME, posMiddle.X, posMiddle.Y, (ushort)(iDynamicID - 1));
            }
        }

        public void SpawnTheSlime(Vector2 v2Pos)
        {
            Game1 p = Program.GetTheGame();
            // The first puddle collides on the owner's first hitbox layers. Its debuff is max(0.8
            // - 0.15 if elite - 0.05 * difficulty, 0.07). Example: non-elite at difficulty 2 gives
            // 0.7.
            SlowSlime slime = p._EntityMaster_AddDynamicEnvironment(iDynamicID++,
                    DynamicEnvironmentCodex.ObjectTypes.DYNAMIC__SLOW_PUDDLE, v2Pos, 0, xOwnerHauntie.xCollisionComponent.lxHitboxColliders[0].ibitLayers ) as SlowSlime;

            slime.fMoveSpeedDebuff = Math.Max(0.8f - (xOwnerHauntie.xBehaviour.bIsElite ? 0.15f : 0) - (0.05f * CAS.DifficultySetting), 0.07f);
            // The debuff collider is put on the puddle's current collision layer.
            slime.colDebuffCollider.ibitLayers = slime.xCollisionComponent.ibitCurrentColliderLayer;
            // The puddles' own renderers are dropped; the visible ectoplasm comes from the two
            // SortedAnimated effects below.
            slime.xRenderComponent.Unregister();
            // Both puddles die after iSlimeSurviveTime, 120 by default.
            slime.iDeath = iSlimeSurviveTime;

            // The second puddle uses the mask from CreateIntMask(11) and a stronger slow, max(0.3
            // - 0.1 if elite - 0.05 * difficulty, 0.05). Example: elite at difficulty 2 gives 0.1.
            slime = p._EntityMaster_AddDynamicEnvironment(iDynamicID,
                    DynamicEnvironmentCodex.ObjectTypes.DYNAMIC__SLOW_PUDDLE, v2Pos, 0, Utility.CreateIntMask(11)) as SlowSlime;
            slime.fMoveSpeedDebuff = Math.Max(0.3f - (xOwnerHauntie.xBehaviour.bIsElite ? 0.1f : 0) - (0.05f * CAS.DifficultySetting), 0.05f);
            slime.colDebuffCollider.ibitLayers = slime.xCollisionComponent.ibitCurrentColliderLayer;
            slime.xRenderComponent.Unregister();
            slime.iDeath = iSlimeSurviveTime;
            
            SortedAnimated sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos, 
                SortedAnimated.SortedAnimatedEffects._EnemyEffects_Hauntie_EctoplasmAbove, 
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            // Each visual fades toward 0.3 alpha under the twilight control it is registered with.
            sa.xRenderComponent.fTwilight_TargetFadeOutAlpha = 0.3f;
            Program.game.xEntityMaster.xTwilightControl.AddRenderComponent(sa.xRenderComponent);

            // A PeriodicalAnimationSwitch watcher with arguments 2 and the survive time is added
            // for each visual.
            p._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(sa.xRenderComponent.AsAnimated(), 2, iSlimeSurviveTime), true);

            sa = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Pos,
                SortedAnimated.SortedAnimatedEffects._EnemyEffects_Hauntie_EctoplasmBelow,
                RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            sa.xRenderComponent.fTwilight_TargetFadeOutAlpha = 0.3f;
            Program.game.xEntityMaster.xTwilightControl.AddRenderComponent(sa.xRenderComponent);

            p._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(sa.xRenderComponent.AsAnimated(), 2, iSlimeSurviveTime), true);
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == (byte)SpellEventTypes.HAUNTIE_ECTOPLASM__SPAWN_SLIME)
            {
                Vector2 v2Pos = new Vector2(afParams[0], afParams[1]);
                // The ID travels as a float; every ushort value is exactly representable in a
                // float, so the cast back is exact.
                iDynamicID = (ushort)afParams[2];
                SpawnTheSlime(v2Pos);
            }
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                this.xTransform.DoPush(1);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // A hit is recorded only when it came with stats.
            if (xBaseStats != null)
                this.bDidHitMonster = true;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
