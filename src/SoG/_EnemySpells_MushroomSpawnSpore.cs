/*
 * Simulates a spore that arcs through the air, lands, and later turns into a spawned enemy. Update
 * runs a two-state machine. In Spore it drifts sideways while a vertical render offset rises and
 * then falls so it touches down near iTimeBeforePlant frames. In Landed it counts frames through
 * animations 101, 103 and then 104. Animation events carry a code in afAlterableValues[0] that
 * toggles the attack colliders or destroys the spore; code 10 also queues it for Recall, which
 * spawns the enemy with this spore's multipliers and level. Clients run the same Update and add a
 * push in UpdatePosition.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_MushroomSpawnSpore : ISpellInstance
    {
        /// <summary>
        /// Level written onto the spawned enemy in Recall, together with the two multipliers below.
        /// </summary>
        public int iScaledToLevel = 22;
        public float fHPMultiplier = 1;
        public float fATKMultiplier = 1;

        public State enState;
        /// <summary>
        /// Frame count within the current state. It is reset to 0 on landing, and during Spore it
        /// gives the time left before planting.
        /// </summary>
        public int iCounter;

        public EnemyCodex.EnemyTypes enEnemyToSpawn;
        public ushort iEnemyID;

        public Vector2 v2TargetPlace;
        /// <summary>
        /// Added to the position on every Spore frame; the arc is drawn only through
        /// v2OffsetRenderPos.Y, so the transform itself carries just this drift.
        /// </summary>
        public Vector2 v2DirSpeed;
        /// <summary>
        /// Speed of the vertical render offset; a negative value moves the sprite up.
        /// </summary>
        public float fYSpeed = -2;
        public int iTimeBeforePlant = 120;

        public AttackPhase xAttackPhasePlayer;
        /// <summary>
        /// The value -18477 means no override, and Recall then takes the render component's own
        /// virtual height.
        /// </summary>
        public float fVirtualHeightOverride = -18477;
        public int iBitLayers = 1;

        public StaticRenderComponent rcShadow;

        private bool bDying = false;

        /// <summary>
        /// Frames left before self-destruction, where 0 means no countdown is running; Kill sets
        /// it.
        /// </summary>
        public int iAutoDeath = 0;
        int iExistTimer = 0;

        /// <summary>
        /// Set once the falling speed has been clamped to the required landing speed, after which
        /// it stays fixed.
        /// </summary>
        public bool bReachedRequiredSpeed = false;

        public int iAttackCooldown = 0;

        public enum State
        {
            Spore,
            Landed,
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            Vector2 v2 = new Vector2(p_afInitFloats[0], p_afInitFloats[1]);
            enState = State.Spore;
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // Event code 0 only destroys the spore, while code 10 also queues it for Recall.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                bToBeDestroyed = true;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 10)
            {
                bToBeDestroyed = true;
                Program.game.xEntityMaster.lxToRecall.Add(this);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1 && Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Only non-client roles drive hit detection. After registering, both colliders are
                // moved: animation 3 puts them at x = -7, and any other animation at x = 10.
                xAttackPhasePlayer.RegisterCurrent();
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
                // Clearing lxHitEntities resets the record of entities hit, ready for the next
                // register.
                xAttackPhasePlayer.lxHitEntities.Clear();
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 removes the spore with a poof and passes the same instruction on
            // through SendClientInstruction; instruction 1 starts the explosion animation.
            if (byInstructionID == 0)
            {
                bToBeDestroyed = true;
                SortedAnimated saTemp = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectA, RenderMaster.SubRenderLayer.Sorted, Level.WorldRegion.NotLoaded));
                SendClientInstruction(0);
            }
            else if(byInstructionID == 1)
            {
                Explode();
            }
        }

        public override void Recall()
        {
            // SendEnemyInstantiation is switched off around the spawn and back on right after, so
            // the change affects only this one _EntityMaster_AddEnemy call.
            ServerHelper.SendEnemyInstantiation = false;
            Enemy xNewEnemy = Program.game._EntityMaster_AddEnemy(iEnemyID, enEnemyToSpawn, xTransform.v2Pos, iBitLayers, fVirtualHeightOverride == -18477 ? xRenderComponent.fVirtualHeight : fVirtualHeightOverride, Enemy.SpawnEffectType.NoEffect, false, false);
            ServerHelper.SendEnemyInstantiation = true;
            Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectA, RenderMaster.SubRenderLayer.AboveSorted, Level.WorldRegion.NotLoaded));

            xNewEnemy.xBaseStats.fMaxHPMultiplier = fHPMultiplier;
            xNewEnemy.xBaseStats.fBaseATKMultiplier = fATKMultiplier;
            // HP is refilled after the multiplier is set, so the new enemy starts at its scaled
            // maximum.
            xNewEnemy.xBaseStats.iHP = xNewEnemy.xBaseStats.iMaxHP;
            xNewEnemy.xBaseStats.iLevel = iScaledToLevel;

            if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
            {
                // In the arena boss refight zone, the enemy gets an extra scaling step on top of
                // the stats set above.
                Bagmen.BossRefightBagman.ScaleEnemy(xNewEnemy);
            }
        }

        public override void ClientUpdate()
        {
            Update();
        }

        public void Kill()
        {
            // The 10-frame countdown matches the 10-frame fade from alpha 1 to 0 that is added
            // next.
            iAutoDeath = 10;
            Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xRenderComponent, 10, 1f, 0f), false);
        }

        private void Explode()
        {
            xRenderComponent.SwitchAnimation(104);
        }

        public override void Update()
        {
            // The countdown runs before the dying and destroyed checks, so it keeps ticking while
            // the other logic is stopped.
            if (iAutoDeath > 0)
            {
                iAutoDeath--;

                if (iAutoDeath == 0)
                {
                    bToBeDestroyed = true;
                }
            }

            if (bDying)
                return;

            if (bToBeDestroyed)
                return;

            iExistTimer++;

            if (enState == State.Spore)
            {
                // The shadow is created lazily on the first Spore frame and registered on shadow
                // layer 60.
                if (rcShadow == null)
                {
                    rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Moss/Attack/Spore/Shadow"), xTransform);
                    Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);
                }
                xTransform.v2Pos += v2DirSpeed;
                xTransform.v2ServerPos = xTransform.v2Pos;

                // Rising phase: each frame the upward speed decays and gains 0.01. For example, -2
                // becomes -1.93, then -1.8621, until it turns non-negative and the fall begins.
                if (fYSpeed < 0)
                {
                    fYSpeed *= 0.97f;
                    fYSpeed += 0.01f;
                    xRenderComponent.v2OffsetRenderPos.Y += fYSpeed;
                }
                else if (xRenderComponent.v2OffsetRenderPos.Y < 0)
                {
                    if (!bReachedRequiredSpeed)
                    {
                        // The required speed spreads the remaining height over the frames left.
                        // For example, an offset of -30 with 20 frames left needs 1.5 per frame.
                        // The speed eases 10% toward this value plus 0.01 per frame, and is
                        // clamped once it gets there.
                        int iRemTime = iTimeBeforePlant - iCounter;
                        float fReqSpeed = -xRenderComponent.v2OffsetRenderPos.Y / iRemTime;
                        if (fYSpeed < fReqSpeed)
                        {
                            fYSpeed = MathHelper.Lerp(fYSpeed, fReqSpeed, 0.1f);
                            fYSpeed += 0.01f;

                            if (fYSpeed >= fReqSpeed)
                            {
                                fYSpeed = fReqSpeed;
                                bReachedRequiredSpeed = true;
                            }
                        }
                    }

                    xRenderComponent.v2OffsetRenderPos.Y += fYSpeed;

                    // Touchdown snaps the spore to v2TargetPlace and restarts iCounter for the
                    // Landed timeline.
                    if (xRenderComponent.v2OffsetRenderPos.Y >= 0)
                    {
                        xTransform.v2Pos = v2TargetPlace;
                        xRenderComponent.v2OffsetRenderPos.Y = 0;
                        enState = State.Landed;
                        iCounter = 0;
                        xRenderComponent.SwitchAnimation(101);
                    }
                }
            }
            else if (enState == State.Landed)
            {
                // Because iCounter is incremented at the end of the landing frame, the first
                // Landed frame sees 1. Animation 103 therefore starts on the fourth Landed frame,
                // and from iCounter 14 Explode is called on every frame.
                if (iCounter == 4)
                {
                    xRenderComponent.SwitchAnimation(103);
                }

                if (iCounter >= 14)
                {
                    Explode();
                }
            }

            iCounter++;
        }

        public override void UpdatePosition()
        {
            // Only clients apply the push; other roles return without moving the transform.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                return;

            xTransform.DoPush(1);
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // The shadow was registered with the render master separately, so it is unregistered
            // here along with the spore.
            if (rcShadow != null)
                rcShadow.Unregister();
        }
    }
}
