/*
 * Drives a summoned pet that follows an owner entity, with state shared between its fade,
 * invincibility, buff and teleport logic. OnUpdate and OnClientUpdate tick the skill cooldowns
 * each frame, emit glitter while the protect stance is on, and end the frenzy once its duration
 * has passed. The Request methods send numbered server requests unless the pet is marked to die,
 * and RequestFromClient maps those same numbers to ActivateOffenseBuff, ActivateSlam,
 * ActivateDefensiveBuff or desummoning. CheckFade sets the render alpha from the iFadeInLol
 * counter, the invincibility timer and the owner's alpha, and TeleportToOwner and FadeBoll restart
 * a fade-in. CommonDeathLogic and CommonReviveLogic take the pet out of the NPC target list and
 * put it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using SoG;

namespace Behaviours
{
    public class FrostyFriendBaseAI : EnemyBehaviour
    {
        public bool bDesummoned;
        /// <summary>
        /// CheckFade and TeleportToOwner read this entity's alpha, height and collider layer only
        /// when it is a PlayerEntity, and desummoning casts it to PlayerEntity.
        /// </summary>
        public WorldActor xPetOwner;

        protected Vector2 v2LastPos = Vector2.Zero;
        public bool bInvisible;
        /// <summary>
        /// Fade state: a positive value counts up from 1 to 40 for a fade-in, a negative value
        /// counts down from -1 for a fade-out, and 0 means no fade is running.
        /// </summary>
        public int iFadeInLol;
        /// <summary>
        /// While set, CheckFade leaves the alpha alone (someone else fades the pet).
        /// </summary>
        public bool bBlockFadeCheck;

        public PlayerEntity.ResurrectAid xResurrectAid = new PlayerEntity.ResurrectAid();
        /// <summary>
        /// Reset to 0 on every teleport.
        /// </summary>
        protected int iStuckCounter;
        public bool bPacified;
        /// <summary>
        /// While set, the Request methods send nothing, and a teleport moves the dizzy stars
        /// instead of switching the animation.
        /// </summary>
        public bool bGonnaDie;

        /// <summary>
        /// Set by TriggerInvincibility; while it is positive and no fade is running, CheckFade
        /// makes the pet blink.
        /// </summary>
        public int iInvincibilityLeft;
        /// <summary>
        /// True while the defensive stance is active; ActivateDefensiveBuff toggles it and
        /// CommonDeathLogic clears it.
        /// </summary>
        public bool bInProtectChill;

        public SortedAnimated xDizzyStars;


        /// <summary>
        /// Does nothing once HP is 0 or below. During the protect stance the duration is forced to
        /// 8 frames whatever is passed, so a call with 30 still gives 8. The combat collider group
        /// is turned off and instruction 101 is sent to clients.
        /// </summary>
        public void TriggerInvincibility(int iInvincibilityTime = 30)
        {
            if (xOwner.xBaseStats.iHP <= 0)
                return;

            this.iInvincibilityLeft = iInvincibilityTime;
            if (this.bInProtectChill)
                this.iInvincibilityLeft = 8;
            this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);

            this.SendClientInstruction(101);
        }

        /// <summary>
        /// Frame counters that each update lowers by one, stopping at 0.
        /// </summary>
        public int iCooldownDefenseSkill;
        public int iCooldownOffenseSkill;
        public int iCooldownSlamSkill;

        /// <summary>
        /// iProtectCounter counts frames spent in the protect stance, and every 20th frame spawns
        /// glitter. iFrenzyCounter is 0 while the frenzy is off; ActivateOffenseBuff sets it to 1
        /// and the updates count it up.
        /// </summary>
        public int iProtectCounter;
        public int iFrenzyCounter;

        /// <summary>
        /// Starts a fade-out. While bInvisible stays set, CheckFade does not reset the counter to 0
        /// when it reaches -40.
        /// </summary>
        public void TurnInvisible()
        {
            bInvisible = true;
            iFadeInLol = -1;
        }
        public void TurnVisible()
        {
            bInvisible = false;
            iFadeInLol = 1;
        }
        /// <summary>
        /// Restarts a fade-in unless the pet is invisible; a fully opaque pet is first dropped to
        /// alpha 0 so that the fade starts from transparent.
        /// </summary>
        public void FadeBoll()
        {
            if (bInvisible)
                return;
            iFadeInLol = 1;
            if (xOwner.xRenderComponent.fAlpha == 1f) xOwner.xRenderComponent.fAlpha = 0f;
        }

        /// <summary>
        /// Skipped for owners that are not a PlayerEntity and while bBlockFadeCheck is set.
        /// Precedence runs fade-in, then fade-out, then invincibility blinking, then mirroring the
        /// owner's alpha, with the owner's teleport mode overriding all of them.
        /// </summary>
        protected void CheckFade()
        {
            if (!(xPetOwner is PlayerEntity) || bBlockFadeCheck)
                return;

            PlayerEntity xPlayerOwner = xPetOwner as PlayerEntity;

            if (iFadeInLol > 0)
            {
                iFadeInLol++;
                // If the owner is not fully opaque, the pet copies the owner's alpha instead of
                // following the ramp. For example, the counter goes from 20 to 21, which gives
                // alpha 21/40 = 0.525.
                if (iFadeInLol == 0 || xPlayerOwner.xRenderComponent.fAlpha != 1f)
                    xOwner.xRenderComponent.fAlpha = xPlayerOwner.xRenderComponent.fAlpha;
                else
                    xOwner.xRenderComponent.fAlpha = (iFadeInLol / 40f);

                if (iFadeInLol == 40)
                    iFadeInLol = 0;
            }
            else if (iFadeInLol < 0)
            {
                iFadeInLol--;
                if (iFadeInLol == 0 || xPlayerOwner.xRenderComponent.fAlpha != 1f)
                    xOwner.xRenderComponent.fAlpha = xPlayerOwner.xRenderComponent.fAlpha;
                else
                    xOwner.xRenderComponent.fAlpha = 1f - -(iFadeInLol / 40f);

                if (iFadeInLol == -40)
                {
                    if (!bInvisible)
                        iFadeInLol = 0;
                }
            }
            else if (iInvincibilityLeft > 0)
            {
                // The pet is hidden when the frame count mod 9 is 0 to 2 and shown when it is 3 to
                // 8, so it is invisible 3 frames out of every 9.
                if (Program.game.xStateMaster.iInGameFrameUpdates % 9 < 3)
                    xOwner.xRenderComponent.fAlpha = 0f;
                else
                    xOwner.xRenderComponent.fAlpha = 1f;
            }
            else
            {
                xOwner.xRenderComponent.fAlpha = xPlayerOwner.xRenderComponent.fAlpha;
            }

            if (xPlayerOwner.bInTeleportMode)
                xOwner.xRenderComponent.fAlpha = 0f;
        }
        /// <summary>
        /// Places the pet a fixed distance from its owner, toward the centre of the current level
        /// bounds. For example, with the owner at (100,100) and the centre at (100,200), the
        /// direction is (0,1) and the base distance of 13 puts the pet at (100,113).
        /// </summary>
        public void TeleportToOwner()
        {
            iStuckCounter = 0;
            FadeBoll();
            float TeleDist = 13f;
            if (this is FrostyFriendLevelTwoAI)
                TeleDist = 16f;
            else if (this is FrostyFriendLevelThreeAI)
                TeleDist = 25f;

            Vector2 direaleron = Utility.Normalize(Utility.PointToVector2(Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds.Center) - xPetOwner.xTransform.v2Pos);
            xOwner.xTransform.SetBoth(xPetOwner.xTransform.v2Pos + direaleron * TeleDist);
            if (xPetOwner is PlayerEntity)
            {
                // Copying the virtual height and collider layer puts the pet on the same height
                // and collision layer as the owner.
                xOwner.xRenderComponent.fVirtualHeight = (xPetOwner as PlayerEntity).xRenderComponent.fVirtualHeight;
                xOwner.xCollisionComponent.ChangeColliderLayer((xPetOwner as PlayerEntity).xCollisionComponent.ibitCurrentColliderLayer);

            }
            if (!bGonnaDie)
                xOwner.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
            else
            {
                if (xDizzyStars != null)
                    xDizzyStars.xRenderComponent.xTransform.v2Pos = xOwner.xTransform.v2Pos;
            }
            // Sends instruction 100 to clients before the subclass hook OnTeleport runs.
            this.SendClientInstruction(100);

            this.OnTeleport();
        }
        public virtual void OnTeleport()
        {
        }

        /// <summary>
        /// Same per-frame ticking as OnUpdate, except that it never ends the protect stance at full
        /// HP.
        /// </summary>
        public override void OnClientUpdate()
        {
            if (iCooldownSlamSkill > 0) iCooldownSlamSkill--;
            if (iCooldownOffenseSkill > 0) iCooldownOffenseSkill--;
            if (iCooldownDefenseSkill > 0) iCooldownDefenseSkill--;
            if (bInProtectChill)
            {
                iProtectCounter++;
                if (iProtectCounter % 20 == 0)
                {
                    Vector2 vGlitterSpawnPos = this.xOwner.xTransform.v2Pos - new Vector2(xOwner.xRenderComponent.GetCurrentAnimation().v2PositionOffset.X, 0f);
                    // Shifts the spawn point by a random amount within the current animation's
                    // cell width, and the glitter then drifts upward.
                    vGlitterSpawnPos.X += CAS.RandomInVisual.Next(xOwner.xRenderComponent.GetCurrentAnimation().iCellRenderWidth);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vGlitterSpawnPos, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva, new Vector2(0f, -1f), 40, 10, 1f, RenderMaster.SubRenderLayer.Unregistered));
                }
            }

            if (iFrenzyCounter > 0)
            {
                iFrenzyCounter++;
                // Puts the frenzy tint back whenever the color has returned to white.
                if (xOwner.xRenderComponent.cColor == Color.White)
                {
                    xOwner.xRenderComponent.cColor = new Color(255, 197, 197);
                }

                // The duration variable is multiplied by 60 to give a frame count, so a value of 5
                // ends the frenzy after 300 updates, which also resets the time warp and the tint.
                if (iFrenzyCounter >= SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_FrenzyDuration) * 60f)
                {
                    this.iFrenzyCounter = 0;
                    this.xOwner.xRenderComponent.fPersistentTimeWarp = 1f;
                    this.xOwner.xRenderComponent.cColor = Color.White;
                }
            }
        }

        public override void OnUpdate()
        {
            if (iCooldownSlamSkill > 0) iCooldownSlamSkill--;
            if (iCooldownOffenseSkill > 0) iCooldownOffenseSkill--;
            if (iCooldownDefenseSkill > 0) iCooldownDefenseSkill--;
            if (bInProtectChill)
            {
                iProtectCounter++;
                if (iProtectCounter % 20 == 0)
                {
                    Vector2 vGlitterSpawnPos = this.xOwner.xTransform.v2Pos - new Vector2(xOwner.xRenderComponent.GetCurrentAnimation().v2PositionOffset.X, 0f);
                    vGlitterSpawnPos.X += CAS.RandomInVisual.Next(xOwner.xRenderComponent.GetCurrentAnimation().iCellRenderWidth);
                    Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vGlitterSpawnPos, SortedAnimated.SortedAnimatedEffects.Glitter_Small_Naniva, new Vector2(0f, -1f), 40, 10, 1f, RenderMaster.SubRenderLayer.Unregistered));
                }

                // At full HP this call takes the exit branch of ActivateDefensiveBuff, because
                // bInProtectChill is already true, so the stance ends.
                if (xOwner.xBaseStats.iHP == xOwner.xBaseStats.iMaxHP)
                    this.ActivateDefensiveBuff();
            }

            if (iFrenzyCounter > 0)
            {
                iFrenzyCounter++;
                if (xOwner.xRenderComponent.cColor == Color.White)
                {
                    xOwner.xRenderComponent.cColor = new Color(255, 197, 197);
                }

                if (iFrenzyCounter >= SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_FrenzyDuration) * 60f)
                {
                    this.iFrenzyCounter = 0;
                    this.xOwner.xRenderComponent.fPersistentTimeWarp = 1f;
                    this.xOwner.xRenderComponent.cColor = Color.White;
                }
            }
        }

        /// <summary>
        /// Clients always run the body; other roles run it only when the offense cooldown is below
        /// 15 frames. On non-clients an active protect stance is ended first. The rage effect is
        /// bound to the pet's transform and drawn 3 units higher. The time warp is 1 + ASPD/500, so
        /// an ASPD of 50 gives 1.1.
        /// </summary>
        public virtual void ActivateOffenseBuff()
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client || iCooldownOffenseSkill < 15)
            {
                if (this.bInProtectChill && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    this.ActivateDefensiveBuff();

                iCooldownOffenseSkill = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_FrenzyCooldown) * 60f);

                SortedAnimated.SortedAnimatedEffects RageAnimSelecta = SortedAnimated.SortedAnimatedEffects.FrostyFriendRageL3;
                Vector2 RageVertOffset = new Vector2(0f, -4f);
                // The level-three pet uses a different rage animation and a larger vertical
                // offset.
                if (this is FrostyFriendLevelThreeAI)
                {
                    RageAnimSelecta = SortedAnimated.SortedAnimatedEffects.FrostyFriendRageL4;
                    RageVertOffset = new Vector2(0f, -10f);
                }

                SortedAnimated xRageEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, RageAnimSelecta, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                xRageEffect.xRenderComponent.xTransform = xOwner.xTransform;
                xRageEffect.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 3f;
                xRageEffect.xRenderComponent.v2OffsetRenderPos = RageVertOffset;

                xOwner.xRenderComponent.cColor = new Color(255, 197, 197);

                this.xOwner.xRenderComponent.fPersistentTimeWarp = 1f + SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_FrenzyASPD) / 500f;
                this.iFrenzyCounter = 1;
                this.SendClientInstruction(7);
            }
        }

        /// <summary>
        /// Toggles the stance. Entering it sets death immunity, replaces the protect status effect
        /// with a damage resistance of -GuardMaxDamageReduction/100 (40 gives -0.4), removes the
        /// pet from the NPC targets, reports the removal and sets knockback resistance to 15.
        /// Leaving it reverses these and sets knockback resistance to -1. Both branches send
        /// instruction 6.
        /// </summary>
        public virtual void ActivateDefensiveBuff()
        {
            if (!bInProtectChill)
            {
                this.SendClientInstruction(6);
                xOwner.xBaseStats.bDeathImmune = true;
                // The facing direction is added to a base animation index.
                xOwner.xRenderComponent.SwitchAnimation((ushort)(28 + xOwner.byAnimationDirection));
                xOwner.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.FrostyFriendProtect);
                xOwner.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.FrostyFriendProtect, new BaseStats.EBuffFloat(60, -SpellVariable.Get(SpellVariable.Handle.Spells_FrostyFriend_GuardMaxDamageReduction) / 100f, EquipmentInfo.StatEnum.DamageResistance, true), true);
                bInProtectChill = true;

                // The loop removes every copy, because List.Remove drops only the first match.
                while (Program.game.xEntityMaster.lxNPCTargets.Contains(xOwner))
                    Program.game.xEntityMaster.lxNPCTargets.Remove(xOwner);

                Program.game._Enemies_ReportWorldActorRemoval(xOwner);

                this.xOwner.xBaseStats.iKnockbackResistance = 15;
                this.iProtectCounter = 1;
                return;
            }
            else
            {
                xOwner.xBaseStats.bDeathImmune = false;

                this.SendClientInstruction(6);
                xOwner.xRenderComponent.SwitchAnimation((ushort)(32 + xOwner.byAnimationDirection));
                xOwner.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.FrostyFriendProtect);

                if (!Program.game.xEntityMaster.lxNPCTargets.Contains(xOwner))
                    Program.game.xEntityMaster.lxNPCTargets.Add(xOwner);

                bInProtectChill = false;
                xOwner.xBaseStats.iKnockbackResistance = -1;
            }
        }

        public virtual void ActivateSlam()
        {
        }

        /// <summary>
        /// Request IDs match RequestFromClient: 0 is offense, 1 is defense, 2 is slam and 4 is
        /// desummon.
        /// </summary>
        public void RequestOffenseBuff()
        {
            if (this.bGonnaDie)
                return;

            this.SendServerRequest(0);
        }

        public void RequestDefenseBuff()
        {
            if (this.bGonnaDie)
                return;

            this.SendServerRequest(1);
        }

        public void RequestSlam()
        {
            if (this.bGonnaDie)
                return;

            this.SendServerRequest(2);
        }

        public void RequestDesummon()
        {
            if (this.bGonnaDie)
                return;

            this.SendServerRequest(4);
        }

        /// <summary>
        /// Every hit grants invincibility: 12 frames for the "PFBeam" attack and 30 for any other,
        /// because the two breaking-power branches cover all values.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            if (xAtPhase.xStats.sAttackHandle == "PFBeam")
            {
                this.TriggerInvincibility(12);
                return;
            }

            if (xAtPhase.xStats.iBreakingPower > 0)
            {
                this.TriggerInvincibility(30);
                return;
            }

            if (xAtPhase.xStats.iBreakingPower <= 0)
            {
                this.TriggerInvincibility(30);
                return;
            }
        }

        /// <summary>
        /// Unknown IDs are ignored. Desummoning casts xPetOwner to PlayerEntity.
        /// </summary>
        public override void RequestFromClient(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
                this.ActivateOffenseBuff();
            if (byInstructionID == 2)
                this.ActivateSlam();
            if (byInstructionID == 1)
                this.ActivateDefensiveBuff();

            if (byInstructionID == 4)
                Program.game._Spells_DesummonFrostyFriend((this.xPetOwner as PlayerEntity).Owner);
        }

        /// <summary>
        /// Marks the dizzy stars effect for destruction and drops the reference to it.
        /// </summary>
        public override void OnRemoval()
        {
            if (this.xDizzyStars != null)
            {
                this.xDizzyStars.bToBeDestroyed = true;
                this.xDizzyStars = null;
            }
        }

        public virtual void Revive()
        {
        }
        /// <summary>
        /// Clamps negative HP to 0 and removes every copy of the pet from the NPC target list.
        /// </summary>
        public void CommonDeathLogic()
        {
            bInProtectChill = false;
            if (xOwner.xBaseStats.iHP < 0)
                xOwner.xBaseStats.iHP = 0;

            while (Program.game.xEntityMaster.lxNPCTargets.Contains(xOwner))
                Program.game.xEntityMaster.lxNPCTargets.Remove(xOwner);
        }

        /// <summary>
        /// Adds the pet back only if it is absent, so it never appears twice.
        /// </summary>
        public void CommonReviveLogic()
        {
            if (!Program.game.xEntityMaster.lxNPCTargets.Contains(xOwner))
                Program.game.xEntityMaster.lxNPCTargets.Add(xOwner);
        }

        public void OnOwnerHardRelocate(PlayerEntity x, EventArgs e)
        {
            // Only non-client roles move the pet when its owner is relocated.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                return;

            TeleportToOwner();
        }
    }
}
