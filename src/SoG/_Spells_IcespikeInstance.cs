/*
 * Drives an ice spike spell instance along one of four animation directions. Init reads six
 * floats. On the owning client it merges this instance into a matching temporary instance;
 * otherwise it plays the cast sounds and spawns one or two SpellEffect_IceSpikes effects. Update
 * moves the instance by fVelocity each call, mirrors the position into v2ServerPos and counts
 * spikes down to destruction, while UpdatePosition pulls the local position toward the server one.
 * OnAttackHit handles hits, and OnDestroy releases both attack phases.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{

    public class _Spells_IcespikeInstance : ISpellInstance
    {
        
        #region The Damn Variables

        public Vector2 v2Direction = Vector2.Zero;
        /// <summary>
        /// Distance from the server position beyond which UpdatePosition catches up at 1.25 times
        /// fVelocity instead of normal speed.
        /// </summary>
        private float fMaximumAllowedLocalDistance = 10.0f;

        public float fVelocity = 3f; //The current velocity/speed of the spikes, this should never be 0! - particularely when hitting walls.
        public AttackPhase xAttackPhaseEnemy; //This is the main attack that will kill mobs.
        public AttackPhase xAttackPhaseEnvironment; //This attack is only to make sure it hits the environment and stops at walls.

        public byte byDir; //The direction in which the icespikes are travelling.
        /// <summary>
        /// Used as a countdown by Update and also passed to the spawned effects in Init.
        /// </summary>
        public int iNumberOfSpikes = 10; //The number of spikes in the icespikes.
        public int iChargeLevel = 1;

        public int iBetweenSpikes; //Tick counter between each new spike spawn.
        public int iCreatedSpikes; //The number of spikes that have been created.

        public int iSpikeLolThingy;
        public Effect_FrostPath xFrostPathEffect; //This is the effect for the pre-icespike initiation path thing.

        #endregion

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {

            #region Init - Client's RenderComponent Connects to Server's Icespike
            // Init floats: 0 = charge level, 1 = velocity, 2 = direction byte, 3 = spike count, 4
            // = caster player number, 5 = owner player number.
            byte byCasterPlayerNumber = (byte)p_afInitFloats[4];
            byte byOwnerPlayerNumber = (byte)p_afInitFloats[5];
            
            ISpellInstance xOriginalSpell = null;
            
            // A temporary instance is looked up only when the owner is the local player; if none
            // exists, this instance drops its render component and is flagged for destruction.
            if (byOwnerPlayerNumber == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
            {
                xOriginalSpell = Program.game._EntityMaster_GetTemporarySpellInstanceOfTypeAndOwner(SpellCodex.SpellTypes._Magic_Ice_IceSpikes, CAS.LocalPlayer.xEntity, byCasterPlayerNumber);
                if (xOriginalSpell == null)
                {
                    this.xRenderComponent.Unregister();
                    bToBeDestroyed = true;
                    return;
                }
            }
            // A found temporary instance takes over from this one. This instance tears down its
            // frost path, render component and attack phases, and the original inherits its iID
            // and its slot in dixActiveSpellInstances before leaving the temporary list.
            if (xOriginalSpell != null)
            {
                
                _Spells_IcespikeInstance xOriginalSpellInstanceCast = xOriginalSpell as _Spells_IcespikeInstance;
                // If the temporary instance is already being destroyed, this one is flagged too
                // instead of being merged.
                if (xOriginalSpellInstanceCast.bToBeDestroyed)
                {
                    bToBeDestroyed = true;
                    if (CAS.DebugAssert(true))
                        CAS.AddChatMessage("Icespikes murdered!");
                    return;
                }
                else
                {
                    if (CAS.DebugAssert(true))
                        CAS.AddChatMessage("Icespikes assimilated!");
                }
                if (xFrostPathEffect != null)
                    xFrostPathEffect.bToBeDestroyed = true;
                xRenderComponent.Unregister();
                OnDestroy();
                xOriginalSpellInstanceCast.iID = this.iID;
                Program.game.xEntityMaster.dixActiveSpellInstances[iID] = xOriginalSpellInstanceCast;
                Program.game._EntityMaster_RemoveTemporarySpellInstance(xOriginalSpell);
                xOriginalSpellInstanceCast.iLatestUpdate = Int32.MaxValue;
            }
            #endregion
            else
            {
                #region Init - Server's Icespike To Code
                // Reached only when the owner is not the local player.
                iChargeLevel = (int)p_afInitFloats[0];
                fVelocity = p_afInitFloats[1];
                byDir = (byte)p_afInitFloats[2];
                iNumberOfSpikes = (int)p_afInitFloats[3];
                PlayerView xPlayerView = Program.game._Player_GetPlayerViewByNumber(byOwnerPlayerNumber, true);
                float fOwnersVirtualHeight = 0;
                if (xPlayerView != null)
                {
                    // The environment collider copies the owner's current collision layer, and the
                    // effects inherit the owner's virtual height; without a PlayerView the layer
                    // is left as is and the height stays 0.
                    xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers = xPlayerView.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
                    fOwnersVirtualHeight = xPlayerView.xEntity.xRenderComponent.fVirtualHeight;
                }
                Program.GetTheGame().xSoundSystem.PlayCue("IceSpikesCast", this, false);
            
                // Charge level 4 plays an extra cue on top of the cast cue.
                if (iChargeLevel == 4)
                    Program.GetTheGame().xSoundSystem.PlayCue("IceSpikesGold", this, false);

                if (iChargeLevel < 4)
                {
                    Program.GetTheGame()._EffectMaster_AddEffect(new SpellEffect_IceSpikes(this.xTransform.v2Pos, byDir, fVelocity, iNumberOfSpikes, xAttackPhaseEnvironment.lxCurrentColliders[0], fOwnersVirtualHeight, iChargeLevel));
                }
                else
                {
                    // Charge 4 spawns two parallel rows, each 6 units from the cast point along
                    // the direction rotated by pi/2. For a direction of (1,0), the rows sit 6
                    // units to either side on the perpendicular axis. Only the second row keeps
                    // its end spike.
                    v2Direction = Utility.AnimationDirectionToVector2(byDir);
                    Vector2 v2Dir = Utility.RotateDirectionVector(v2Direction, MathHelper.Pi / 2);
                    float fPosOffset = 6f;
                    SpellEffect_IceSpikes xCurrentIceSpike = new SpellEffect_IceSpikes(this.xTransform.v2Pos + v2Dir * fPosOffset, byDir, fVelocity, iNumberOfSpikes, xAttackPhaseEnvironment.lxCurrentColliders[0], fOwnersVirtualHeight, iChargeLevel);
                    xCurrentIceSpike.bSpawnEndSpike = false;
                    Program.GetTheGame()._EffectMaster_AddEffect(xCurrentIceSpike);
                    Program.GetTheGame()._EffectMaster_AddEffect(new SpellEffect_IceSpikes(this.xTransform.v2Pos - v2Dir * fPosOffset, byDir, fVelocity, iNumberOfSpikes, xAttackPhaseEnvironment.lxCurrentColliders[0], fOwnersVirtualHeight, iChargeLevel));
                
                }
                #endregion
            }
        }
        #region Cosmetic, updating and position updating.
        public override void ClientUpdate()
        {
            // The owning client runs the full Update and returns early, skipping
            // base.ClientUpdate. Other clients only step by v2Direction * fVelocity and then call
            // the base.
            if (bClientIsOwner)
            {
                Update();
                return;
            }
            else
            {
                xTransform.v2Pos = xTransform.v2Pos + (v2Direction * fVelocity);
                CosmeticUpdate();
            }
            
            base.ClientUpdate();
        }

        public void CosmeticUpdate()
        {
        }

        public override void Update()
        {
            
            xTransform.v2Pos = xTransform.v2Pos + (v2Direction * fVelocity);
            
            // Right after Update the two positions match, so the correction branch in
            // UpdatePosition has no gap to close.
            xTransform.v2ServerPos = xTransform.v2Pos;

            // iBetweenSpikes is reset to 0 after each step, so adding 3 reaches the threshold on
            // every call and iNumberOfSpikes drops by one per Update. Starting at 10, the instance
            // is flagged on the 11th call.
            iBetweenSpikes = iBetweenSpikes + 3;
            if (iBetweenSpikes >= 3)
            {
                iBetweenSpikes = 0;
                iNumberOfSpikes--;
                if (iNumberOfSpikes < 0)
                {
                    
                    bToBeDestroyed = true;
                }
            }

            CosmeticUpdate();
        }

        public override void UpdatePosition()
        {
            //Correct The Direction Of Travel in case something went wrong. we can not alter byDir because our renderer will give it a weird angle
            v2Direction = Utility.AnimationDirectionToVector2(xRenderComponent.GetCurrentAnimation().byAnimationDirection);

            // Reposition yourself to match the server if you're currently too far away.
            if (xTransform.v2ServerPos != xTransform.v2Pos && xTransform.v2SmoothPush == Vector2.Zero)
            {
                // This correction runs only while no smooth push is pending.
                float fDistance = Vector2.Distance(xTransform.v2ServerPos, xTransform.v2Pos);
                // With fVelocity 3 the snap threshold is 3.15. A gap of 2 snaps to the server
                // position, a gap of 5 moves one normal step along v2Direction, and a gap of 12
                // (beyond the limit of 10) moves 3.75.
                if (fDistance <= fVelocity*1.05f)
                {
                    xTransform.v2Pos = xTransform.v2ServerPos;
                }
                else if (fDistance < fMaximumAllowedLocalDistance)
                {
                    xTransform.v2Pos += v2Direction * fVelocity;
                }
                else
                {
                    xTransform.v2Pos += v2Direction * fVelocity * 1.25f;
                }
            }
            //Do move to server position. Push
            xTransform.DoPush(1.0f);
        }
        #endregion

        #region The OnHit things + Destroy (victory)
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // A null stats object ends the spell at once.
            if (xBaseStats == null)
            {
                bToBeDestroyed = true;
                return;
            }
            // A knock-up needs charge 4, an Enemy owner, and breaking power at least equal to the
            // target's knockback resistance. It uses height 4 and a speed reduction of 0.25.
            if (iChargeLevel == 4 && xBaseStats.xOwner is Enemy && xAttackPhaseEnemy.xStats.iBreakingPower >= xBaseStats.iKnockbackResistance)
            {
                float zKnockback = 4f;
                float speedReduction = 0.25f;
                Program.game._Enemy_KnockUp(xBaseStats.xOwner as Enemy, zKnockback, speedReduction);
            }


        }
        /// <summary>
        /// Both attack phases are unregistered before the base teardown; Init also calls this when
        /// the instance is merged into a temporary one.
        /// </summary>
        public override void OnDestroy()
        {
            
            xAttackPhaseEnemy.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();

            base.OnDestroy();
        }
        #endregion
    }
}
