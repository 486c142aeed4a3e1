/*
 * Implements acid that sits on one enemy or player, bubbling and damaging it over time. Update
 * serves both roles, because ClientUpdate simply calls it. Every 16 frames it spawns a rising
 * bubble on the victim; past the client cut-off, only the server deals damage and refreshes the
 * ControlledByAcid status every 30 frames. The server ends the instance after iDestroyAt frames,
 * at 0 HP, or under ultimate guard, and Destroy relays instruction 0 to clients.
 * RemoveAcidInstanceFromActor lets other code end the acid on a given actor.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_AcidInstance : ISpellInstance
    {
        /// <summary>
        /// Frame counter. Value 0 marks the first Update, and it drives the 16-frame bubble cadence
        /// and the 30-frame damage cadence.
        /// </summary>
        public int iExistTimer;
        float fMaximumAllowedLocalDistance = 10;
        public float fVelocity = 3.0f;
        /// <summary>
        /// Lifetime in frames; the server destroys the instance once iExistTimer reaches it.
        /// </summary>
        public int iDestroyAt = 1000;
        /// <summary>
        /// Raw damage per tick. Enemies take it after the defence reduction, while players get it
        /// unreduced.
        /// </summary>
        public int iDamage;
        public AttackPhase xDummyPhase;
        bool bServerReportHit;

        public WorldActor xAcidingActor;

        /// <summary>
        /// Matches instances by enType before casting, then only flags them. Nothing is removed
        /// from the dictionary while it is being enumerated.
        /// </summary>
        public static void RemoveAcidInstanceFromActor(WorldActor xActor)
        {
            foreach (ISpellInstance xInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                if (xInstance.enType == SpellCodex.SpellTypes._EnemySkill_AcidControlInstance && ((xInstance as _Spells_AcidInstance).xAcidingActor == xActor))
                    xInstance.bToBeDestroyed = true;
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Only the form with first value 0 resolves the victim, taking the enemy key from the
            // second value as a ushort. Any other first value leaves xAcidingActor as it is.
            if (p_afInitFloats[0] == 0)
            {
                ushort uiPlayerIdentifier = (ushort)p_afInitFloats[1];

                if (!Program.game.dixEnemyList.ContainsKey(uiPlayerIdentifier))
                {
                    // An unknown enemy key ends the instance at once; the early return in Update
                    // keeps it from touching the null actor.
                    bToBeDestroyed = true;
                    return;
                }
                xAcidingActor = Program.game.dixEnemyList[uiPlayerIdentifier];
                
            }
        }

        public void Destroy()
        {
            bToBeDestroyed = true;
            SendClientInstruction(0);
        }

        public override void Update()
        {            
            if (bToBeDestroyed) return;
            // The first frame applies the status right away instead of waiting for the first
            // 30-frame tick.
            if (iExistTimer == 0)
            {
                xAcidingActor.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.StatusEffect_ControlledByAcid, 40);
            }
            // Tested before the increment, so bubbles appear at counts 0, 16, 32 and so on.
            if (iExistTimer % 16 == 0)
            {

                if (xAcidingActor.enEntityType == IEntity.EntityType.Enemy)
                {
                    Enemy xEnemy = xAcidingActor as Enemy;
                    if (xEnemy.xRenderComponent.fAlpha > 0 && xEnemy.xRenderComponent.GetCurrentAnimation().txTexture != RenderMaster.txNullTex)
                    {
                        // Picks a random point inside a box of v2ApproximateSize centred on
                        // v2ApproximateOffsetToMid. For example, size (20,30) and offset (0,-15)
                        // give X in -10..9 and Y in -30..-1, and the enemy's render offset is
                        // added after that.
                        Vector2 v2Pos = xEnemy.xEnemyDescription.v2ApproximateOffsetToMid - xEnemy.xEnemyDescription.v2ApproximateSize / 2.0f;
                        v2Pos.X += CAS.RandomInVisual.Next((int)xEnemy.xEnemyDescription.v2ApproximateSize.X);
                        v2Pos.Y += CAS.RandomInVisual.Next((int)xEnemy.xEnemyDescription.v2ApproximateSize.Y);
                        v2Pos += xEnemy.xRenderComponent.v2OffsetRenderPos;

                        SortedAnimated.SortedAnimatedEffects enBub = SortedAnimated.SortedAnimatedEffects._EnemyEffects_DebuffEffect_AcidBubble_Big;
                        // Even odds between the big and the mid bubble.
                        if (CAS.RandomInVisual.Next(2) == 0)
                            enBub = SortedAnimated.SortedAnimatedEffects._EnemyEffects_DebuffEffect_AcidBubble_Mid;

                        _Effect_MovingAnimated xAnim = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, enBub, new Vector2(0, -1), 1000));
                        // The bubble shares the enemy's transform, so it follows the enemy, with
                        // its position held in v2OffsetRenderPos. It is drawn 5 virtual-height
                        // units above the enemy.
                        xAnim.xRenderComponent.xTransform = xEnemy.xTransform;
                        xAnim.xRenderComponent.fVirtualHeight += xEnemy.xRenderComponent.fVirtualHeight + 5;

                        xAnim.xRenderComponent.v2OffsetRenderPos = v2Pos;
                    }
                }
                else if (xAcidingActor.enEntityType == IEntity.EntityType.Player)
                {
                    PlayerEntity xPlayer = xAcidingActor as PlayerEntity;
                    if (xPlayer.xRenderComponent.fAlpha > 0 && xPlayer.xRenderComponent.GetCurrentAnimation().txTexture != RenderMaster.txNullTex)
                    {

                        // The player offset is X in -8..7 and Y in -25..4, since Next(n) returns
                        // 0..n-1.
                        Vector2 v2Pos = new Vector2(CAS.RandomInVisual.Next(16) - 8, CAS.RandomInVisual.Next(30) - 25);

                        SortedAnimated.SortedAnimatedEffects enBub = SortedAnimated.SortedAnimatedEffects._EnemyEffects_DebuffEffect_AcidBubble_Big;
                        if (CAS.RandomInVisual.Next(2) == 0)
                            enBub = SortedAnimated.SortedAnimatedEffects._EnemyEffects_DebuffEffect_AcidBubble_Mid;

                        // Rises at half the enemy bubble's speed.
                        _Effect_MovingAnimated xAnim = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xPlayer.xTransform.v2Pos, enBub, new Vector2(0, -0.5f), 1000));
                        xAnim.bMoveOffsetNotPosition = true;
                        xAnim.xRenderComponent.xTransform = xPlayer.xTransform;
                        xAnim.xRenderComponent.fVirtualHeight += xPlayer.xRenderComponent.fVirtualHeight + 5;

                        xAnim.xRenderComponent.v2OffsetRenderPos = v2Pos;

                    }

                }
            }
            // Incremented before the damage check, so damage first lands after 30 updates and then
            // every 30 after that.
            iExistTimer++;


            // Clients stop here. Damage, status refresh and the end checks are server-side, and a
            // client copy ends only through instruction 0.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;




            // Enemy damage goes through the defence reduction with a Normal hit effect. Players
            // take iDamage directly with 5 as the extra argument. Re-adding the 40 status on each
            // tick keeps the victim under the acid's control between ticks.
            if (iExistTimer % 30 == 0)
            {
                if (xAcidingActor.enEntityType == IEntity.EntityType.Enemy)
                {
                    (xAcidingActor as Enemy).enHitEffectType = Enemy.HitEffectType.Normal;

                    Program.game._Enemy_TakeArbitraryDamage(xAcidingActor as Enemy,
                        Program.game._AttackStats_CalculateDefenseReduction(iDamage, xAcidingActor.xBaseStats, 0, false, false), 0, xDummyPhase);
                }
                else if (xAcidingActor.enEntityType == IEntity.EntityType.Player)
                {
                    Program.game._Player_TakeDamage((xAcidingActor as PlayerEntity).Owner, iDamage, 5);
                }
                xAcidingActor.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.StatusEffect_ControlledByAcid, 40);
            }


            // Any one of these ends the acid: its lifetime is reached, the victim has no HP left,
            // or the victim has ultimate guard up.
            if (iExistTimer >= iDestroyAt ||xAcidingActor.xBaseStats.iHP <= 0 || xAcidingActor.xBaseStats.bUltimateGuard)
            {
                Destroy();
            }
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void UpdatePosition()
        {

        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
                bToBeDestroyed = true;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
