/*
 * Runs a fireball attack in two states. In state 0 it sits in place, spawning one fire particle
 * per update until iCounter reaches iLeaveAt. It then plays the wave animation, registers its
 * attack phase and switches to state 1, where it moves a fixed step along its direction every
 * update. Init must run first, because SetInfo builds the attack phase, the collider and the
 * collision component that Update and OnDestroy use. A movement collision only flags the spell for
 * destruction. OnDestroy then unregisters the attack phase and the collision component.
 */
using Microsoft.Xna.Framework;

namespace SoG
{
    #region _EnemySpells

    public class _EnemySpells_DadFireball : ISpellInstance
    {
        public bool bPlaySound = false;

        /// <summary>
        /// Pixels moved per update in state 1; Init overwrites the 7 that SetInfo assigns.
        /// </summary>
        public float fSpeed = 9f;
        public AttackPhase xAP;
        public CollisionComponent xColComp;

        public byte byDir;
        public Vector2 v2Dir;

        /// <summary>
        /// Counts frames within the current state; it is reset to 0 on entering state 1.
        /// </summary>
        public int iCounter = 0;
        public int iLeaveAt;

        public int iDamage;
        public int iState = 0;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            byte byDir = (byte)p_afInitFloats[0];
            int iDamage = (int)p_afInitFloats[1];
            int iDelayForWarning = (int)p_afInitFloats[2];

            // SetInfo resets fSpeed to 7, so the difficulty-based speed has to be set after this
            // call.
            SetInfo(byDir, 0, iDamage, 1); //dir, damage, leave at, layerbit
            // Speed is 8 on difficulty 0 and 12 on any higher setting.
            fSpeed = 8 + (CAS.DifficultySetting > 0 ? 4 : 0);

            // Starting the counter above zero makes state 0 reach iLeaveAt that many frames
            // sooner.
            iCounter += CAS.ClientDelayInFrames + iDelayForWarning;
        }

        public void SetInfo(byte byDir, int iDamage, int iLeaveAt, int ibitLayer = 1)
        {
            fSpeed = 7;
            this.byDir = byDir;
            // The attack and knockback directions below reuse this vector, so hits push targets
            // the way the fireball travels.
            v2Dir = Utility.AnimationDirectionToVector2(byDir);

            this.iLeaveAt = iLeaveAt;

            xAP = new AttackPhase(this);
            xAP.xStats.iBaseDamage = iDamage;
            xAP.xStats.v2AttackDirectionOverride = v2Dir;
            xAP.xStats.enShieldCrush = AttackStats.ShieldCrush.AllButPerfectGuard;
            xAP.xStats.v2KnockbackDirectionOverride = v2Dir;
            xAP.xStats.fKnockBack = 20f;
            BoxCollider xCol;
            // Each direction gets a box 40 units long on one axis, shifted about 20 units along
            // it; any byDir above 2 takes the last branch.
            if (byDir == 0) xCol = new BoxCollider(16, 40, 0f, new Vector2(0, 20), xTransform, 0, this);
            else if (byDir == 1) xCol = new BoxCollider(40, 12, 0f, new Vector2(-20, 1), xTransform, 0, this);
            else if (byDir == 2) xCol = new BoxCollider(14, 40, 0f, new Vector2(0, -20), xTransform, 0, this);
            else xCol = new BoxCollider(40, 16, 0f, new Vector2(20, 0), xTransform, 0, this);

            xCol.ibitLayers = ibitLayer;

            xCol.xAttackPhase = xAP;
            xAP.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            xAP.lenLayers.Add(Collider.ColliderLayers.Players);
            // Only this collider is attached to the attack phase, and it only takes effect once
            // RegisterCurrent runs in Update.
            xAP.lxCurrentColliders.Add(xCol);

            xColComp = new CollisionComponent();
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed) return;
            iCounter++;
            if (iState == 0)
            {
                // The particle starts 20 units back along a random direction and moves along that
                // direction.
                Vector2 v2Off = Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xTransform.v2Pos - v2Off * 20, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_Zhamla_ElementalParticle_Fire, v2Off, 20, 4, 1f, RenderMaster.SubRenderLayer.AboveSorted));

                if (iCounter >= iLeaveAt)
                {
                    if (bPlaySound)
                        CAS.SoundSystem.PlayCue("Dad_FireballWave", xTransform);
                    xRenderComponent.SwitchAnimation(byDir);
                    iState = 1; iCounter = 0;
                    // Registering here means the fireball cannot deal damage while it is still
                    // waiting in state 0.
                    xAP.RegisterCurrent();
                }
            }
            else if (iState == 1)
            {
                xTransform.v2Pos += v2Dir * fSpeed;
                // Movement colliders are registered only on the tenth moving frame, as Ghost; at
                // speed 12 the fireball has moved 120 units by then.
                if (iCounter == 10)
                {
                    xColComp.RegisterMovementColliders();
                    xColComp.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
                }

            }
        }

        public override void OnMovementCollision(CollisionData xCollisionData)
        {
            bToBeDestroyed = true;
        }

        public override void UpdatePosition()
        {
            // Only a network client pushes the transform here; every other role returns at once.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) return;
            xTransform.DoPush(1f);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null) bDidHitMonster = true;
        }

        public override void OnDestroy()
        {
            // Null checks allow destruction even when SetInfo never ran.
            if (xAP != null)
                xAP.UnregisterCurrent();

            if (xColComp != null)
                xColComp.UnregisterAll();

            base.OnDestroy();
        }
    }
    #endregion
}
