/*
 * Spawns a damaging shield that circles an actor. Init reads the orbit offset, angular speed and
 * radius from the init floats, and the owner from the message. SetInfo builds the attack phase,
 * which hits the Players and EnivonmentalHazards layers, and a hitbox in the Enemies layer. Update
 * derives the angle from a tick counter and grows the radius over the first 30 ticks. The server
 * sends its counter every 30 ticks, and clients steer their counter toward it by one tick at a
 * time. The shield is destroyed when it hits, when it is hit, or when its owner's HP reaches 0.
 * OnDestroy then unregisters its colliders and tells clients.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _EnemySpells_SpinningShieldThings : ISpellInstance
    {
        public Collider colDamagingCollider;
        public AttackPhase xAttackPhase;
        /// <summary>
        /// Set to 0 by instruction 0 and not read elsewhere in this class.
        /// </summary>
        private int iUpdateAt;
        /// <summary>
        /// Local tick count that drives the orbit angle and the radius ramp.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Server tick count, set by instruction 0 and then advanced by one each client tick.
        /// </summary>
        public int iServerCounter;

        public float fOrbitOffset;
        public float fRotationVelocity;
        public float fDistanceFromCenter;

        /// <summary>
        /// Angle in radians: iCounter * fRotationVelocity + fOrbitOffset.
        /// </summary>
        float fOrbitRotation;
        WorldActor xOrbitAroundThis;

        public CollisionComponent xCollisionComponent = new CollisionComponent();

        int iDamage;

        /// <summary>
        /// Not read elsewhere in this class.
        /// </summary>
        public int iDelayBeforeActive = -1;

        /// <summary>
        /// Any attack that hits the shield destroys it.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            bToBeDestroyed = true;
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // The three floats are, in order, the starting angle, the radians per tick and the
            // orbit radius.
            fOrbitOffset = p_afInitFloats[0];
            fRotationVelocity = p_afInitFloats[1];
            fDistanceFromCenter = p_afInitFloats[2];

            WorldActor xActor = Program.game._EntityMaster_ReadActor(msg);
            xSpellOwner = xActor;

            // With no owner the shield is flagged at once. Otherwise its attack collider has
            // radius 5 and deals 0 damage.
            if (xSpellOwner != null)
                SetInfo(new SphereCollider(5f, Vector2.Zero, xTransform, 0f, this), 0, xActor);
            else bToBeDestroyed = true;

        }

        public void SetInfo(Collider col, int iDamage, WorldActor xOrbitAround)
        {
            // The collider and the phase point at each other, so hits on the collider resolve to
            // this phase.
            xAttackPhase = new AttackPhase(this);
            xAttackPhase.lxCurrentColliders.Add(col);
            xAttackPhase.xStats.iBaseDamage = iDamage;
            xAttackPhase.xStats.iBreakingPower = 1;
            xAttackPhase.xStats.fKnockBack = 20f;
            col.xAttackPhase = xAttackPhase;

            xAttackPhase.RegisterCurrent();
            xAttackPhase.lenLayers.Add(Collider.ColliderLayers.Players);
            xAttackPhase.lenLayers.Add(Collider.ColliderLayers.EnivonmentalHazards);

            xOrbitAroundThis = xOrbitAround;

            // The hitbox is separate from the attack collider and sits 2 units higher, in the
            // Enemies layer. This is where the shield can be hit.
            SphereCollider xHitBox = new SphereCollider(5f, new Vector2(0f, -2f), xTransform, 0f, this);
            xHitBox.xBaseStats = new BaseStats(this);

            xCollisionComponent.AddHitboxCollider(xHitBox, Collider.ColliderLayers.Enemies);
        }

        public override void ClientUpdate()
        {
            iServerCounter++;

            //just like _EnemySpells_BombInstance, don't do this in the update call, as it's delayed by other actions,
            //e.g. destroying old bomb instances
            int iDiff = iServerCounter - iCounter;
            // A gap of up to 2 ticks is tolerated. Beyond that the counter moves by one extra step
            // per tick. For example, with the server at 40 and the local counter at 35, it becomes
            // 36 here and 37 after Update.
            if (iDiff > 2)
                iCounter++;
            else if (iDiff < -2)
                iCounter--;

            Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed) return;

            iCounter++;

            // Assumes the owner is an Enemy and matches its draw height.
            xRenderComponent.fVirtualHeight = (xSpellOwner as Enemy).xRenderComponent.fVirtualHeight;

            fOrbitRotation = (iCounter * fRotationVelocity) + fOrbitOffset;
            Vector2 v2Pos = Utility.RadiansToVector2(fOrbitRotation);

            // Grows the radius linearly over the first 30 ticks: at tick 15 the shield is at half
            // of fDistanceFromCenter.
            if (iCounter < 30)
                v2Pos *= fDistanceFromCenter * (iCounter / 30f);
            else v2Pos *= fDistanceFromCenter;

            // Position is always recalculated from the orbited actor, so the shield moves with it.
            xTransform.v2Pos = xOrbitAroundThis.xTransform.v2Pos + v2Pos;

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // Sends the counter every 30 ticks so clients can correct drift in ClientUpdate.
                if (iCounter % 30 == 0)
                {
                    SendClientInstruction(0, iCounter);
                }
            }

            if ((xSpellOwner as WorldActor).xBaseStats.iHP <= 0)
                bToBeDestroyed = true;

            // Copies the position into the server position so the two stay equal.
            xTransform.v2ServerPos = xTransform.v2Pos;
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                iUpdateAt = 0;
                iServerCounter = (int)afParams[0];
            }
            else if (byInstructionID == 1) //owner died
            {
                bToBeDestroyed = true;
            }
        }

        public override void UpdatePosition()
        {
            // Only clients push the transform; the server and local play leave it to Update.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) return;
            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Records a monster hit only when the target has stats. The shield is destroyed either
            // way.
            if (xBaseStats != null)
                bDidHitMonster = true;

            bToBeDestroyed = true;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Both are checked for null because Init can flag the shield before SetInfo runs.
            if (xAttackPhase != null)
                xAttackPhase.UnregisterCurrent();

            if (xCollisionComponent != null)
                xCollisionComponent.UnregisterAll();

            // Leaves a twinkle effect at the last position, at the same height and render offset.
            SortedAnimated xEff = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._Unique_SeasonChange_MediumWaterfallTwinkle, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            xEff.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
            xEff.xRenderComponent.v2OffsetRenderPos = xRenderComponent.v2OffsetRenderPos;

            // Instruction 1 makes client copies flag themselves for destruction.
            SendClientInstruction(1);
        }
    }
}
