/*
 * Simulates an enemy snowball that moves in a straight line while its sprite follows a rising and
 * falling arc, and that a perfect guard can send back. Init sets speed and direction and turns off
 * network updates, so server and clients each run the same Update, clients through ClientUpdate.
 * The attack phases are unregistered as the arc nears the ground, and the ball is destroyed with
 * an effect once it lands. A perfect-guarded hit reflects it through ResetAndReverse, sent to
 * clients as instruction 0, restarting the arc toward the original caster with boosted damage and
 * swapped target layers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _EnemySpells_SmallSnowBall : ISpellInstance
    {
        public Vector2 v2Direction = Vector2.Zero;
        private float fMaximumAllowedLocalDistance = 5f;
        public float fVelocity = 3f;
        private int iGoDownAfter = 40;
        /// <summary>
        /// Starting arc values; the first Update replaces them with 0.64 and 0.025.
        /// </summary>
        private float fUpWardsMomentum = .35f + .15f;
        private float fGravity = .05f;
        public AttackPhase xAttackPhasePlayer;
        public AttackPhase xAttackPhaseEnvironment;
        public StaticRenderComponent rcShadow;
        public int iExistTimer = 0;
        /// <summary>
        /// Frames since the arc last started; zero makes the next Update restart the arc, which
        /// ResetAndReverse relies on.
        /// </summary>
        int iCounter = 0;
        /// <summary>
        /// Set once a perfect guard has reflected the ball; after that, OnAttackHit ignores hits on
        /// dynamic environment and hits without stats.
        /// </summary>
        bool bReflected = false;

        public override void Init(InMessage msg, params float[] p_afInitFloats) //Client and Server
        {
            this.fVelocity = p_afInitFloats[0];
            this.v2Direction = new Vector2(p_afInitFloats[1], p_afInitFloats[2]);
            // Moves the ball ahead by the distance it covers in CAS.ClientDelayInFrames frames, so
            // speed 3 with a delay of 2 advances it 6 units along its direction.
            this.xTransform.v2Pos += this.v2Direction * this.fVelocity * CAS.ClientDelayInFrames; //synchronize server and client position

            this.bSendNetworkUpdates = false;
            this.bAutoDestructInNetwork = true; //autodestruct on deltadistance, expected by original sending owner client when its done on its world
        }

        public override void ClientUpdate()
        {
            // A positive iDestroyTimer counts down once per client update and flags the ball when
            // it reaches zero.
            if (this.iDestroyTimer > 0)
            {
                this.iDestroyTimer--;

                if (this.iDestroyTimer == 0)
                {
                    this.bToBeDestroyed = true;
                }
            }
            // Clients then run the full Update, since the ball sends no network updates.
            this.Update();
        }

        public override void Update()
        {
            if (bToBeDestroyed)
            {
                return;
            }

            // On the first update after spawn or a reversal, the shadow is created and registered
            // once, and the sprite restarts at -7 with upward momentum 0.64 and gravity 0.025.
            if (iCounter == 0)
            {
                if (rcShadow == null)
                {
                    rcShadow = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Winterland/Frostling Scoundrel/Shadow"), xTransform);
                    Program.game.xRenderMaster.RegisterShadowLayer(rcShadow, 60);
                }

                xRenderComponent.v2OffsetRenderPos.Y = -7;
                fUpWardsMomentum = .64f;
                fGravity = .025f;
            }

            iCounter++;

            // A ghost trail image is added on every second frame.
            if (iCounter % 2 == 0)
            {
                Game1 theGame = Program.GetTheGame();

                float blurOpacity = .02f;
                float blurScale = .4f;
                float blurGrowth = -.07f;

                theGame._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xRenderComponent, Color.SteelBlue, blurOpacity, blurScale, blurGrowth));
            }

            xTransform.v2Pos += v2Direction * this.fVelocity;

            // Each frame the Y offset is reduced by the momentum, and then the momentum drops by
            // gravity. Starting at -7, the offset reaches -4 on about the 57th frame and passes 0
            // on about the 62nd.
            xRenderComponent.v2OffsetRenderPos.Y -= this.fUpWardsMomentum;
            fUpWardsMomentum -= fGravity;

            // While the offset is -4 or higher, both attack phases are unregistered on every
            // frame, so the ball stops hitting in its last frames.
            if (xRenderComponent.v2OffsetRenderPos.Y >= -4)
            {
                if (xAttackPhaseEnvironment != null)
                {
                    xAttackPhaseEnvironment.UnregisterCurrent();
                }

                if (xAttackPhasePlayer != null)
                {
                    xAttackPhasePlayer.UnregisterCurrent();
                }
            }

            // An offset above 0 means it has landed: the ball is flagged and the destroy effect is
            // spawned at its position.
            if (xRenderComponent.v2OffsetRenderPos.Y > 0)
            {
                bToBeDestroyed = true;

                Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.FrostlingScoundrelSnowballDestroy, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
            }
        }

        public override void UpdatePosition()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }

            // On clients only the push is applied here; Update itself moves the ball.
            this.xTransform.DoPush(1f);
        }

        public void ResetAndReverse(Vector2 v2Pos, Vector2 v2NewDir)
        {
            // SetBoth places the ball at the reflection point, and resetting iCounter restarts the
            // arc on the next Update. Speed is raised to at least 5, so 3 becomes 5 while 6 stays
            // 6.
            this.xTransform.SetBoth(v2Pos);
            this.v2Direction = v2NewDir;

            iCounter = 0;
            if(this.fVelocity < 5)
            {
                this.fVelocity = 5;
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 carries position then direction, in the order OnAttackHit sends them.
            if (byInstructionID == 0)
            {
                ResetAndReverse(new Vector2(afParams[0], afParams[1]), new Vector2(afParams[2], afParams[3]));
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Any hit with stats sets bDidHitMonster. Once reflected, the ball passes through
            // dynamic environment and hits with no stats instead of reacting to them.
            if (xBaseStats != null)
            {
                bDidHitMonster = true;
                if (bReflected)
                {
                    if (xBaseStats.xOwner is DynamicEnvironment)
                    {
                        return;
                    }
                }
            }
            else
            {
                if (bReflected)
                {
                    return;
                }
            }

            // A shielded hit with a perfect guard bonus reflects the ball; every other hit that
            // gets here destroys it.
            if (xAtColData.bShielded && xBaseStats.iPerfectGuardBonus > 0)
            {
                // If the owner's stats ask for it, the owner loses ultimate guard when its ball is
                // perfect-guarded.
                if (xSpellOwner != null && (xSpellOwner as WorldActor).xBaseStats.bDisableUltimateGuardOnPerfectGuard)
                {
                    (xSpellOwner as WorldActor).xBaseStats.bUltimateGuard = false;
                }

                // The new direction points from the ball back to the true owner of the current
                // spell owner.
                Vector2 v2DirToInitialCaster = xSpellOwner.GetTrueOwner().xTransform.v2Pos - xTransform.v2Pos;
                v2DirToInitialCaster.Normalize();
                
                // Clients get the reflection point and direction before the server changes its own
                // state.
                this.SendClientInstruction(0, xTransform.v2Pos.X, xTransform.v2Pos.Y, v2DirToInitialCaster.X, v2DirToInitialCaster.Y);
                
                //Change collider (spell reverses course)
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                // After the swap the ball hits enemies and dynamic environment instead of players
                // and neutrals.
                xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                
                //Supersize damage and push
                xAttackPhasePlayer.xStats.iBaseDamage *= 8;
                // Damage was multiplied by 8, so a base of 5 becomes 40, and the overridden
                // knockback and attack directions are flipped to match the reversed flight.
                xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride *= -1;
                xAttackPhasePlayer.xStats.v2AttackDirectionOverride *= -1;

                xAttackPhasePlayer.xStats.iBreakingPower = 5;

                bReflected = true;

                // A player with the WispShield effect scales the already multiplied damage again
                // by the equipment modifier, truncated to an int.
                if (xBaseStats.xOwner.enEntityType == IEntity.EntityType.Player && (xBaseStats.xOwner as PlayerEntity).Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.WispShield))
                {
                    xAttackPhasePlayer.xStats.iBaseDamage = (int)(xAttackPhasePlayer.xStats.iBaseDamage * SpellVariable.Get(SpellVariable.Handle.Equipment_WispShield_ProjectileReflectDamageModifier));
                }

                this.ResetAndReverse(xTransform.v2Pos, v2DirToInitialCaster);
                // The guarding entity becomes the spell owner, so a second reflection aims at that
                // entity's true owner.
                xSpellOwner = xBaseStats.xOwner;

            }
            else
            {
                this.bToBeDestroyed = true;
            }
        }

        public override void OnDestroy()
        {
            if (rcShadow != null)
            {
                rcShadow.Unregister();
            }

            // Both attack phases are unregistered here without a null check, so both must have
            // been assigned.
            xAttackPhasePlayer.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();


            base.OnDestroy();
        }
    }
}
