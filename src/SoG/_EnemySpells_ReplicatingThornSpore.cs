/*
 * Controls an enemy thorn spore that travels from its spawn point to a target place while arcing
 * upward and falling back down through its render offset. After landing it switches to a planting
 * animation. Animation events then register or unregister its attack hitboxes, destroy it, or
 * recall it. Recalling spawns a ReplicatingThorn dynamic environment object with the stored
 * replication amount, spawn time and base damage. Server instructions can remove it with a poof or
 * trigger the planting animation, and Kill fades it out over ten frames.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_ReplicatingThornSpore : ISpellInstance
    {
        public float fHPMultiplier = 1f;
        public float fATKMultiplier = 1f;

        public State enState;

        public int iCounter;
        public float fYSpeed = -2f;
        public int iTimeBeforePlant = 120;

        public ushort iDynamicID;


        public int iReplicatingThorn_Amount;
        public int iReplicatingThorn_SpawnTime;
        public Vector2 v2TargetPlace;
        public Vector2 v2DirSpeed;

        public float fVirtualHeightOverride = -18477f;
        public int iBitLayers = (int)Collider.ColliderLayers.Magic_Spells;
        public AttackPhase xAttackPhasePlayer;

        public StaticRenderComponent rcShadow;

        bool bDying;

        public int iAutoDeath;
        public int iAttackCooldown;
        public int iClientDelayToCover;



        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {        
            // Needs at least two init floats, which give the landing place's X and Y.
            this.v2TargetPlace = new Vector2(p_afInitFloats[0], p_afInitFloats[1]);

            this.enState = State.Spore;
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // The event's first value selects the action: 0 destroys, 10 destroys and queues a
            // recall that plants the thorn, and 1 and 2 switch the hitbox on and off on
            // non-clients.
            if (xIns.xEvent.afAlterableValues[0] == 0f)
            {
                this.bToBeDestroyed = true;
                return;
            }

            if (xIns.xEvent.afAlterableValues[0] == 10f)
            {
                this.bToBeDestroyed = true;

                Program.game.xEntityMaster.lxToRecall.Add(this);
                return;
            }

            if (xIns.xEvent.afAlterableValues[0] == 1 && Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xAttackPhasePlayer.RegisterCurrent();
                // Animation 3 puts both hitboxes on the left side at x = -7. Otherwise they sit on
                // the right at x = 10.
                if (xRenderComponent.iActiveAnimation == 3)
                {
                    xAttackPhasePlayer.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(-7, -6);
                    xAttackPhasePlayer.lxCurrentColliders[1].xLocalTransform.v2Pos = new Vector2(-7, 9);
                }
                else
                {
                    xAttackPhasePlayer.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(10, -5);
                    xAttackPhasePlayer.lxCurrentColliders[1].xLocalTransform.v2Pos = new Vector2(10, 9);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2 && Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xAttackPhasePlayer.UnregisterCurrent();
                // Clearing the hit list lets the next activation hit the same entities again.
                xAttackPhasePlayer.lxHitEntities.Clear();
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                this.bToBeDestroyed = true;
                Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectA, RenderMaster.SubRenderLayer.Sorted, Level.WorldRegion.NotLoaded));
                // Forwards instruction 0 to clients so their copies also vanish with a poof.
                this.SendClientInstruction(0);
                return;
            }
            else if (byInstructionID == 1)
            {
                Explode();
            }
        }

        public override void Recall()
        {
            // Client-side creation is disabled only for this call and turned back on right after.
            DynamicEnvironmentCodex.bClientCreationEnabled = false;
            ReplicatingThorn xPot = (ReplicatingThorn)Program.game._EntityMaster_AddDynamicEnvironment(this.iDynamicID, DynamicEnvironmentCodex.ObjectTypes.ReplicatingThorn, this.xTransform.v2Pos, this.xRenderComponent.fVirtualHeight, this.iBitLayers);
            xPot.SetReplicationInfo(this.iReplicatingThorn_Amount, this.iReplicatingThorn_SpawnTime);
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Damage is copied only off-client, where the attack phase stats are
                // authoritative.
                xPot.xAttackPhase.xStats.iBaseDamage = xAttackPhasePlayer.xStats.iBaseDamage;
            }
            DynamicEnvironmentCodex.bClientCreationEnabled = true;
        }

        public override void ClientUpdate()
        {
            Update();
            // While a catch-up delay remains, the client runs two updates per frame, so it gains
            // one frame per frame until the delay is zero.
            if (iClientDelayToCover > 0)
            {
                iClientDelayToCover--;
                Update();
            }
        }

        int iExistTimer;
        public override void Update()
        {
            // The auto-death countdown runs even while dying, so Kill's ten frames end in
            // destruction.
            if (iAutoDeath > 0)
            {
                iAutoDeath--;
                if (iAutoDeath == 0)
                    bToBeDestroyed = true;
            }

            if (bDying == true)
            {
                return;
            }

            if (bToBeDestroyed == true)
            {
                return;
            }

            iExistTimer++;

            if (enState == State.Spore)
            {
                if (rcShadow == null)
                {
                    rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Moss/Attack/Spore/Shadow"), this.xTransform);
                    Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);
                }

                this.xTransform.v2Pos += v2DirSpeed;
                this.xTransform.v2ServerPos = this.xTransform.v2Pos;
                // Rising phase: the upward speed decays (times 0.97, plus 0.01) until it turns
                // positive. For example, -2 becomes -1.93.
                if (fYSpeed < 0)
                {
                    fYSpeed *= 0.97f;
                    fYSpeed += 0.01f;
                    xRenderComponent.v2OffsetRenderPos.Y += fYSpeed;
                }
                else if (xRenderComponent.v2OffsetRenderPos.Y < 0)
                {
                    // See if the speed is enough to land regardless of the acceleration.
                    if (bReachedRequiredSpeed == false)
                    {
                        // Sets the speed needed to cover the remaining height by iTimeBeforePlant.
                        // For example, with an offset of -30 at counter 90, 30 frames are left, so
                        // the speed needed is 1. The fall eases toward that speed and locks it
                        // once reached.
                        int iTimeLeft = iTimeBeforePlant - iCounter;
                        float fRequiredSpeed = -xRenderComponent.v2OffsetRenderPos.Y / iTimeLeft;

                        if (fYSpeed < fRequiredSpeed)
                        {
                            fYSpeed = MathHelper.Lerp(fYSpeed, fRequiredSpeed, 0.1f);
                            fYSpeed += 0.01f;

                            if (fYSpeed >= fRequiredSpeed)
                            {
                                fYSpeed = fRequiredSpeed;
                                bReachedRequiredSpeed = true;
                            }
                        }
                    }

                    xRenderComponent.v2OffsetRenderPos.Y += fYSpeed;

                    if (xRenderComponent.v2OffsetRenderPos.Y >= 0)
                    {
                        // Landing snaps the spore to the exact target place and restarts the
                        // counter for the landed state.
                        this.xTransform.v2Pos = v2TargetPlace;
                        xRenderComponent.v2OffsetRenderPos.Y = 0;
                        enState = State.Landed;
                        this.iCounter = 0;

                        xRenderComponent.SwitchAnimation(101);
                    }
                }
            }
            else if (enState == State.Landed)
            {
                // The planting animation starts on the fourth Update after landing.
                if (iCounter == 4)
                {
                    xRenderComponent.SwitchAnimation(104);
                }
            }

            iCounter++;
        }

        public bool bReachedRequiredSpeed;

        public void Kill()
        {
            this.iAutoDeath = 10;
            // Stops further movement at once while a ten-frame fade runs alongside the auto-death
            // countdown.
            this.bDying = true;

            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.xRenderComponent, 10, 1f, 0f), false);
        }

        private void Explode()
        {
            xRenderComponent.SwitchAnimation(104);
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
                this.xTransform.DoPush(1.0f);
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                this.bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // The shadow is registered separately with the render master, so it has to be
            // unregistered here.
            if (rcShadow != null)
            {
                rcShadow.Unregister();
            }
        }

        public enum State
        {
            Spore,
            Landed
        }
    }
}
