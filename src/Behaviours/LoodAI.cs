/*
 * Drives a short-lived enemy on a frame counter. OnUpdate runs on every role, through
 * OnClientUpdate on clients. It shows a warning animation 60 frames before iDisappearAt, flashes
 * white in the last frames, and at iDisappearAt plays a vanish animation with dust clouds.
 * Animation events read in OnAnimationCallback then kill it, burst glitter or start a natural
 * death, after which the sprite rises until a non-client kills it. OnDeathOverride either drops
 * nothing or spawns a ball object picked by enemy type, and the server mirrors natural death and
 * hit effects to clients as numbered instructions.
 */
using System;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;

namespace Behaviours
{
    public class LoodAI : EnemyBehaviour
    {
        /// <summary>
        /// Incremented once per OnUpdate and compared with iDisappearAt; with the default 300 the
        /// warning animation starts at frame 240 and the vanish at 300.
        /// </summary>
        public int iCounter = 0;
        public int iDisappearAt = 300;
        int iNextHardUpdate = 0;

        /// <summary>
        /// Set only by NaturalDeath; it switches OnUpdate from the countdown to the rising branch
        /// and OnDeathOverride from spawning a ball to dropping nothing.
        /// </summary>
        bool bDiedNaturally = false;

        /// <summary>
        /// Reserved at creation and passed to _EntityMaster_AddDynamicEnvironment when killed, so
        /// the spawned ball uses the id taken at spawn.
        /// </summary>
        ushort iDynamicID = 0x00;

        public LoodAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            // Makes clients run OnClientUpdate, which replays the same OnUpdate timeline locally.
            this.bRunClientUpdate = true;
        }

        public override void OnCreation()
        {
            xOwner.rcRegularHPRenderComponent.Unregister();
            xOwner.bExpAwarded = true;
            // The postfix increment takes the pool's current value and advances the pool, so two
            // Loods created in turn get different ids.
            this.iDynamicID = DynamicEnvironment.iIDPool++;
        }

        public override void OnClientUpdate()
        {
            this.OnUpdate();
        }

        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // After a natural death, money and loot are zeroed before destruction, so nothing
            // drops and no ball is spawned.
            if (bDiedNaturally)
            {
                xOwner.iBonusMoney = 0;
                xOwner.bDropsAnyLoot = false;

                xOwner.bToBeDestroyed = true;
            }
            else
            {
                // Treasure is the fallback for any enemy type not matched below; Lood_Item maps to
                // it explicitly as well.
                DynamicEnvironmentCodex.ObjectTypes enType = DynamicEnvironmentCodex.ObjectTypes.LoodBall_Treasure;

                if (xOwner.enType == EnemyCodex.EnemyTypes.Lood_Health)
                    enType = DynamicEnvironmentCodex.ObjectTypes.LoodBall_Health;
                else if (xOwner.enType == EnemyCodex.EnemyTypes.Lood_Item)
                    enType = DynamicEnvironmentCodex.ObjectTypes.LoodBall_Treasure;
                else if (xOwner.enType == EnemyCodex.EnemyTypes.Lood_TalentOrb)
                    enType = DynamicEnvironmentCodex.ObjectTypes.LoodBall_Talent;
                else if (xOwner.enType == EnemyCodex.EnemyTypes.Lood_Gold)
                    enType = DynamicEnvironmentCodex.ObjectTypes.LoodBall_Gold;
                else if (xOwner.enType == EnemyCodex.EnemyTypes.Lood_Pin)
                    enType = DynamicEnvironmentCodex.ObjectTypes.LoodBall_Pin;

                // The ball appears at the enemy's current position, and its animation follows the
                // same direction rule as the enemy: 101 when byAnimationDirection is 1, otherwise
                // 103.
                DynamicEnvironment dynEnv = Program.game._EntityMaster_AddDynamicEnvironment(iDynamicID, enType, xOwner.xTransform.v2Pos, 0, 1);

                if (xOwner.byAnimationDirection == 1)
                    dynEnv.xRenderComponent.SwitchAnimation(101);
                else
                    dynEnv.xRenderComponent.SwitchAnimation(103);

                xOwner.bToBeDestroyed = true;
            }
        }

        public override void OnUpdate()
        {
            iCounter++;

            if (!this.bDiedNaturally)
            {
                // The equality test fires once; with iDisappearAt 300 that is frame 240.
                if (iCounter == iDisappearAt - 60)
                {
                    if (xOwner.byAnimationDirection == 1)
                        xOwner.xRenderComponent.SwitchAnimation(101);
                    else
                        xOwner.xRenderComponent.SwitchAnimation(103);
                }

                // Only frames strictly between 276 and 300 that divide by 4 qualify: 280, 284,
                // 288, 292 and 296, giving five 4-frame flashes.
                if (iCounter > iDisappearAt - 24 && iCounter < iDisappearAt && (iCounter % 4) == 0)
                    Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOwner.xRenderComponent, 4), true);

                // Equality again makes the vanish step run once, on the exact frame.
                if (this.iCounter == iDisappearAt)
                {
                    if (xOwner.byAnimationDirection == 1)
                        xOwner.xRenderComponent.SwitchAnimation(109);
                    else
                        xOwner.xRenderComponent.SwitchAnimation(111);

                    System.Random xRand = Program.GetTheGame().randomInVisual;

                    for (int i = 0; i < 4; i++)
                    {
                        // The angle is PI*i plus a random part below PI. So i=0 and i=2 land in
                        // the first half-turn and i=1 and i=3 in the second, two clouds each side.
                        float fRad = (float)Math.PI * i + (float)(xRand.NextDouble() * Math.PI);
                        Vector2 v2Dir = Utility.RadiansToVector2(fRad);

                        float fRand = (float)xRand.NextDouble();
                        // Speed is 1 up to 2 times the unit direction, and the lifetime is 20 plus
                        // 0 to 4, since fRand is below 1.
                        _Effect_MovingAnimated sorAni = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                            xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01,
                            v2Dir * (1 + (float)Program.GetTheGame().randomInVisual.NextDouble()*1), 20 + (int)(5 * fRand), 10, 0.9f, RenderMaster.SubRenderLayer.Unregistered));

                        // Adding the owner's virtual height starts the cloud at the enemy's height
                        // rather than at ground level.
                        sorAni.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                        (sorAni.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                        // Gives each cloud a rotation mod in the range -0.25 up to 0.25.
                        sorAni.fRotationMod = (float)xRand.NextDouble() * 0.5f - 0.25f;
                    }

                    // A second set of four clouds with the other dust sprite, built the same way.
                    for (int i = 0; i < 4; i++)
                    {
                        float fRad = (float)Math.PI * i + (float)(xRand.NextDouble() * Math.PI);
                        Vector2 v2Dir = Utility.RadiansToVector2(fRad);

                        float fRand = (float)xRand.NextDouble();
                        _Effect_MovingAnimated sorAni = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                            xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall02,
                            v2Dir * (1 + (float)Program.GetTheGame().randomInVisual.NextDouble() * 1), 20 + (int)(5 * fRand), 10, 0.9f, RenderMaster.SubRenderLayer.Unregistered));

                        sorAni.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                        (sorAni.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 1.3f;
                        sorAni.fRotationMod = (float)xRand.NextDouble() * 0.5f - 0.25f;
                    }
                }
            }
            else
            {
                // Only non-clients kill here. Starting from a zero offset, the -4 per frame step
                // passes -300 after about 76 frames; clearing bDeathImmune first lets the death
                // handler proceed, and OnDeathOverride then takes the natural-death branch.
                if (xOwner.xRenderComponent.v2OffsetRenderPos.Y < -300 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xOwner.xBaseStats.bDeathImmune = false;
                    Program.game._Enemy_HandleDeath(xOwner, new AttackPhase(xOwner), false);
                }

                // The rise runs on every role, so clients animate it even though they never
                // trigger the kill.
                xOwner.xRenderComponent.v2OffsetRenderPos.Y -= 4;
            }
        }

        /// <summary>
        /// Deactivates every collider group, plays the cue and clears the death effect so no death
        /// animation is spawned later.
        /// </summary>
        public void NaturalDeath()
        {
            bDiedNaturally = true;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            Program.game.xSoundSystem.PlayCue("NoMana", xOwner.xTransform.v2Pos);

            xOwner.enDeathEffect = SortedAnimated.SortedAnimatedEffects.None;
        }

        /// <summary>
        /// Starts a natural death at once and jumps straight to the vanish animation, skipping the
        /// countdown's warning and flash steps.
        /// </summary>
        public void MyPeopleNeedMe()
        {
            this.NaturalDeath();
            if (xOwner.byAnimationDirection == 1)
                xOwner.xRenderComponent.SwitchAnimation(109);
            else
                xOwner.xRenderComponent.SwitchAnimation(111);
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // The event's first alterable value picks the action: 0 kills (non-clients only), 1
            // flashes and bursts glitter, 2 starts a natural death.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    Program.game._Enemy_HandleDeath(xOwner, new AttackPhase(xOwner), false);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.WhiteFadeInWatcher(xOwner.xRenderComponent, 10), true);

                Program.GetTheGame().xSoundSystem.PlayCue("Itemdrop", xOwner.xTransform.v2Pos);

                Vector2 v2Pos = xOwner.xTransform.v2Pos;
                // Two rings of 16 glitter particles each; the first ring moves at 2 to 3 units and
                // the second at 1 to 3.
                int iRingAmt = 16;
                for (int i = 0; i < iRingAmt; i++)
                {
                    Vector2 v2Dir = Utility.RadiansToVector2(Utility.RandomizeRadianFromPartOfCircle(iRingAmt, i, CAS.RandomInVisual));

                    _Effect_MovingAnimated sorAni = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        v2Pos, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Autumn,
                        v2Dir * (2 + 1 * (float)CAS.RandomInVisual.NextDouble()), 70, 22, 0.915f, RenderMaster.SubRenderLayer.Sorted));

                    sorAni.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                    // Raises each glitter particle 12 units above the owner's position.
                    sorAni.xRenderComponent.v2OffsetRenderPos.Y = -12;
                }
                for (int i = 0; i < iRingAmt; i++)
                {
                    Vector2 v2Dir = Utility.RadiansToVector2(Utility.RandomizeRadianFromPartOfCircle(iRingAmt, i, CAS.RandomInVisual));

                    _Effect_MovingAnimated sorAni = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                        v2Pos, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Winter,
                        v2Dir * (1 + 2 * (float)CAS.RandomInVisual.NextDouble()), 70, 22, 0.945f, RenderMaster.SubRenderLayer.Sorted));

                    sorAni.xRenderComponent.AsAnimated().GetCurrentAnimation().bIsMoveCancellable = true;
                    sorAni.xRenderComponent.v2OffsetRenderPos.Y = -12;
                }
            }
            //NATURAL DEATH
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                NaturalDeath();
                // Immunity keeps it alive while it rises; OnUpdate clears it again just before
                // calling the death handler past -300.
                xOwner.xBaseStats.bDeathImmune = true;
            }
        }

        public void AddHitEffect()
        {
            // With effects turned off, no feathers are spawned at all.
            if (!Program.GetTheGame().bEffectsOn) { return; }

            Random random = Program.GetTheGame().randomInVisual;

            Vector2 v2Pos = this.xOwner.xTransform.v2Pos + new Vector2(0, -3);

            for (int i = 0; i < 3; i++)
            {
                // Each component is random in -1 to 1, then normalized; speed becomes 0.5 to 2.5,
                // lifetime 35 to 59, and time warp 0.7 to 1.3 from the same fRand.
                Vector2 v2RunningDir = new Vector2(-1 + (float)random.NextDouble() * 2, -1 + (float)random.NextDouble() * 2);
                v2RunningDir = v2RunningDir.SafeNormalized();

                SortedAnimated.SortedAnimatedEffects enWaterDrop = SortedAnimated.SortedAnimatedEffects._HitEffect_WhiteFeatherParticle;

                float fRand = (float)random.NextDouble();
                SortedAnimated sorAni = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                    v2Pos, enWaterDrop, v2RunningDir * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2), 35 + (int)(25 * fRand), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));

                sorAni.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;

                (sorAni.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fRand * 0.6f;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Ids match what the server sends: 0 natural death, 1 sets movement speed to 0.5, and
            // 2 plays the hit effect; any other id is ignored.
            switch (byInstructionID)
            {
                //Natural Death
                case 0:
                    this.NaturalDeath();
                    break;

                case 1:
                    xOwner.xBaseStats.fMovementSpeed = 0.5f;
                    break;

                case 2:
                    this.AddHitEffect();
                    break;
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);

            this.AddHitEffect();

            // The server plays the effect itself and sends instruction 2, so each client
            // reproduces the feathers through InstructionsFromServer.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                this.SendClientInstruction(2);
        }

        /// <summary>
        /// Does nothing when this enemy's own attack hits something.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }
    }
}
