/*
 * Runs a one-handed stab skill. It follows the player's stab animation and, once iStabTime frames
 * pass, switches to a follow-up animation whose strength depends on iLevel. Update drives it:
 * levels 1 and 2 end in a recovery animation, level 3 loads a heavier attack phase, and level 4
 * does the same and then enters a post-damage stage that twice re-arms the player's attack phase
 * with higher multipliers. Recall builds a separate box-shaped attack phase beside the player,
 * scaled by the modifier that level 4 stores in fAtkmod. When the stab animation is cut off the
 * instance ends, and on a game state interrupt the player is also put into animation 0x80 plus
 * their facing, which a server relays to other clients.
 */
namespace SoG
{
    using Microsoft.Xna.Framework;
    using System;

    public class _Skills_StabInstance : ISpellInstance
    {
        /// <summary>
        /// Frames before the follow-up fires; 25 by default.
        /// </summary>
        public int iStabTime = 0x19;
        /// <summary>
        /// Chooses the follow-up in Update: 1 or 2 play the recovery animation only, 3 adds a heavy
        /// hit, and 4 adds a heavy hit plus the post-damage stage.
        /// </summary>
        public int iLevel = 1;
        public float fASPDFactor = 1f;
        /// <summary>
        /// Damage modifier for Recall's attack phase; it stays 1 until a level 4 follow-up stores
        /// its computed modifier here.
        /// </summary>
        private float fAtkmod = 1f;
        public PlayerView xPlayer;
        public Vector2 v2Dir;
        public int iExistTimer;
        /// <summary>
        /// Enters the follow-up modifier as 1 + 0.02 for each level above 1.
        /// </summary>
        public int iSpellLevel;
        /// <summary>
        /// Base damage restored on the player's attack phase at each post-damage step.
        /// </summary>
        public int iInitialDamage;
        private AttackPhase xPostDamageAttackphase;
        /// <summary>
        /// Set when a level 4 follow-up moves into the post-damage stage; iExistTimer restarts at
        /// that moment.
        /// </summary>
        private bool bInPostDamage;
        /// <summary>
        /// Post-damage step: Update moves it from 0 to 1 to 2 and ends the instance from 2. Recall
        /// raises knockback to 35 when it is 4.
        /// </summary>
        private int iPostDamageState;

        /// <summary>
        /// An instance built through Init marks itself for removal at once.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            this.bToBeDestroyed = true;
        }

        /// <summary>
        /// Clients run the same Update logic as the owning side.
        /// </summary>
        public override void ClientUpdate()
        {
            this.Update();
        }

        /// <summary>
        /// On a game state interrupt, any stab or follow-up animation is swapped for 0x80 plus the
        /// facing and the instance ends. A server then repeats the animation change to every other
        /// client that is initialized to it.
        /// </summary>
        public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
        {
            if (this.xPlayer != null)
            {
                // Each range holds four ids, one per facing added to its base, like the 0x80 +
                // direction id set here.
                if (Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 0x7c, 0x7f))
                {
                    this.xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort) (0x80 + this.xPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                if (Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 0x88, 0x8b) || Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 0x90, 0x93))
                {
                    this.xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort) (0x80 + this.xPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            this.bToBeDestroyed = true;
            if ((this.xPlayer != null) && (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server))
            {
                Game1 game = Program.GetTheGame();
                foreach (PlayerView view in game.dixPlayers.Values)
                {
                    if ((view != game.xLocalPlayer) && view.bInitializedToServer)
                    {
                        // The message carries two header bytes, the player's connection identifier
                        // and the animation id, and is sent reliable and ordered on channel 18.
                        OutMessage msg = game._Network_CreateMessage();
                        msg.Write((byte) 0xfd);
                        msg.Write((byte) 0x4a);
                        msg.Write(this.xPlayer.iConnectionIdentifier);
                        msg.Write((ushort) (0x80 + this.xPlayer.xEntity.byAnimationDirection));
                        game._Network_SendMessage(msg, view, 0x12, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a fresh post-damage attack phase on each call, unregistering the previous one
        /// first so only one stays registered.
        /// </summary>
        public override void Recall()
        {
            if (this.xPostDamageAttackphase != null)
            {
                this.xPostDamageAttackphase.UnregisterCurrent();
            }
            BoxCollider item = null;
            // The box sits 25 units out on the side v2Dir points to: 50 by 39 for an exact left or
            // right, 43 by 50 for up. Any other direction, including diagonals, gets the downward
            // box.
            if (this.v2Dir.X == 1f)
            {
                item = new BoxCollider(50, 0x27, 0f, new Vector2(25f, -7f), this.xPlayer.xEntity.xTransform, 0f, this.xPlayer.xEntity);
            }
            else if (this.v2Dir.X == -1f)
            {
                item = new BoxCollider(50, 0x27, 0f, new Vector2(-25f, -7f), this.xPlayer.xEntity.xTransform, 0f, this.xPlayer.xEntity);
            }
            else if (this.v2Dir.Y == -1f)
            {
                item = new BoxCollider(0x2b, 50, 0f, new Vector2(0f, -25f), this.xPlayer.xEntity.xTransform, 0f, this.xPlayer.xEntity);
            }
            else
            {
                item = new BoxCollider(0x2b, 50, 0f, new Vector2(0f, 25f), this.xPlayer.xEntity.xTransform, 0f, this.xPlayer.xEntity);
            }
            item.ibitLayers = this.xPlayer.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            item.bIsLarge = false;
            item.bIsFlying = false;
            this.xPostDamageAttackphase = new AttackPhase(this.xPlayer.xEntity);
            this.xPostDamageAttackphase.lenLayers.Add(Collider.ColliderLayers.Enemies);
            this.xPostDamageAttackphase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            this.xPostDamageAttackphase.lxCurrentColliders.Add(item);
            item.xAttackPhase = this.xPostDamageAttackphase;
            this.xPostDamageAttackphase.xStats.iBreakingPower = 5;
            this.xPostDamageAttackphase.xStats.fKnockBack = 5f;
            // Knockback is 5, raised to 35 when iPostDamageState is 4; damage is the player's ATK
            // times fAtkmod.
            if (this.iPostDamageState == 4)
            {
                this.xPostDamageAttackphase.xStats.fKnockBack = 35f;
            }
            this.xPostDamageAttackphase.xStats.iBaseDamage = this.xPlayer.xEntity.xBaseStats.iATK;
            this.xPostDamageAttackphase.xStats.fDamageModifier = this.fAtkmod;
            this.xPostDamageAttackphase.xStats.enAttackElement = AttackStats.Element.Neutral;
            this.xPostDamageAttackphase.xStats.enAttackType = AttackStats.Type.Physical;
            this.xPostDamageAttackphase.xStats.enAttackCategory = AttackStats.Category.Skill;
            // The player's own attack phase switches to a sound-only hit effect.
            if (this.xPlayer.xEntity.xAttackPhase != null)
            {
                this.xPlayer.xEntity.xAttackPhase.enEffectEvent = HitEffectMap.HitEffectEvent.SoundOnly;
            }
            this.xPostDamageAttackphase.RegisterCurrent();
        }

        /// <summary>
        /// Counts frames, and ends the instance when the player is missing, when the follow-up
        /// finishes, or when the player's animation leaves the stab ranges.
        /// </summary>
        public override void Update()
        {
            if (!this.bToBeDestroyed)
            {
                this.iExistTimer++;
                if (this.bInPostDamage)
                {
                    // Post-damage thresholds are scaled by attack speed. At speed 1 the first
                    // re-arm comes on frame 12 (modifier ×1.2) and the second on frame 24 (×1.5,
                    // ×1.8 in total). The instance ends on frame 25, because step 2 checks the
                    // same 24-frame mark one frame later.
                    if ((this.iPostDamageState == 0) && (this.iExistTimer >= (12f / this.fASPDFactor)))
                    {
                        this.iPostDamageState = 1;
                        this.xPlayer.xEntity.xAttackPhase.xStats.fDamageModifier = (this.xPlayer.xEntity.xAttackPhase.xStats.fDamageModifier * 1.2f);
                        // Clearing the hit list lets enemies already struck be hit again by the
                        // re-armed phase.
                        this.xPlayer.xEntity.xAttackPhase.lxHitEntities.Clear();
                        this.xPlayer.xEntity.xAttackPhase.xStats.iBaseDamage = this.iInitialDamage;
                    }
                    else if ((this.iPostDamageState == 1) && (this.iExistTimer >= (24f / this.fASPDFactor)))
                    {
                        this.xPlayer.xEntity.xAttackPhase.xStats.fDamageModifier *= 1.5f;
                        this.iPostDamageState = 2;
                        this.xPlayer.xEntity.xAttackPhase.lxHitEntities.Clear();
                        this.xPlayer.xEntity.xAttackPhase.xStats.iBaseDamage = this.iInitialDamage;
                    }
                    else if ((this.iPostDamageState == 2) && (this.iExistTimer >= (24f / this.fASPDFactor)))
                    {
                        this.bToBeDestroyed = true;
                    }
                }
                else if (this.xPlayer != null)
                {
                    // The follow-up fires once iExistTimer reaches iStabTime.
                    if (this.iExistTimer >= this.iStabTime)
                    {
                        if (this.iLevel <= 2)
                        {
                            this.xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort) (0x80 + this.xPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, this.fASPDFactor);
                        }
                        else if (this.iLevel == 3)
                        {
                            this.xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort) (0x84 + this.xPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, this.fASPDFactor);
                            this.xPlayer.xEntity.xAttackPhase.LoadAttackPhase("OneHanded", (ushort) (0x84 + this.xPlayer.xEntity.byAnimationDirection));
                            // Level 3 stats: perfect stance raises breaking power to the minimum,
                            // and base damage is ATK but at least 1. The modifier is weapon
                            // multiplier / 100 × (1 + 0.02 × (iSpellLevel − 1)) × 2.7; e.g. a
                            // multiplier of 100 at spell level 6 gives 1 × 1.1 × 2.7 = 2.97.
                            AttackStats xStats = this.xPlayer.xEntity.xAttackPhase.xStats;
                            if (this.bCastFromPerfectStance && (xStats.iBreakingPower < SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard)))
                            {
                                xStats.iBreakingPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard);
                            }
                            xStats.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level3);
                            xStats.iBaseDamage = this.xPlayer.xEntity.xBaseStats.iATK;
                            if (xStats.iBaseDamage < 1)
                            {
                                xStats.iBaseDamage = 1;
                            }
                            xStats.fDamageModifier = xPlayer.xEntity.Owner.xEquipment.xWeapon.iDamageMultiplier / 100f;
                            xStats.fDamageModifier *= 1f + (0.02f * (this.iSpellLevel - 1));
                            xStats.fDamageModifier *= 2.7f;
                        }
                        else if (this.iLevel == 4)
                        {
                            this.xPlayer.xEntity.xRenderComponent.SwitchAnimation((ushort) (0x90 + this.xPlayer.xEntity.byAnimationDirection), Animation.CancelOptions.RestartIfPlaying, this.fASPDFactor);
                            this.xPlayer.xEntity.xAttackPhase.LoadAttackPhase("OneHanded", (ushort) (0x90 + this.xPlayer.xEntity.byAnimationDirection));
                            // Level 4 uses the same recipe with 1.85 instead of 2.7 and keeps the
                            // result in fAtkmod for Recall.
                            AttackStats stats2 = this.xPlayer.xEntity.xAttackPhase.xStats;
                            if (this.bCastFromPerfectStance && (stats2.iBreakingPower < SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard)))
                            {
                                stats2.iBreakingPower = SpellVariable.GetInt(SpellVariable.Handle.Spells_MinimumBreakingPowerAfterPerfectGuard);
                            }
                            stats2.fArmorPenetration = SpellVariable.Get(SpellVariable.Handle.Spells_StandardArPen_Level4);
                            stats2.iBaseDamage = this.xPlayer.xEntity.xBaseStats.iATK;
                            if (stats2.iBaseDamage < 1)
                            {
                                stats2.iBaseDamage = 1;
                            }
                            stats2.fDamageModifier = xPlayer.xEntity.Owner.xEquipment.xWeapon.iDamageMultiplier / 100f;
                            stats2.fDamageModifier *= 1f + (0.02f * (this.iSpellLevel - 1));
                            stats2.fDamageModifier *= 1.85f;
                            this.fAtkmod = stats2.fDamageModifier;
                        }
                        // Level 4 restarts the timer for the post-damage stage and returns,
                        // skipping the animation check below.
                        if (this.iLevel == 4)
                        {
                            this.bInPostDamage = true;
                            this.iExistTimer = 0;
                            return;
                        }
                        else
                        {
                            this.bToBeDestroyed = true;
                        }
                    }
                    // On a client, a remote player's instance waits 10 frames before this check.
                    // Otherwise the check runs every frame and ends the instance once the
                    // animation is outside all three stab ranges.
                    if ((CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client) || ((this.xSpellOwner == CAS.LocalPlayer.xEntity) || (this.iExistTimer >= 10)))
                    {
                        if (!Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 0x7c, 0x7f) && (!Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 0x88, 0x8b) && !Utility.IsWithinRange(xPlayer.xEntity.xRenderComponent.iActiveAnimation, 0x90, 0x93)))
                        {
                            this.bToBeDestroyed = true;
                        }
                    }
                }
                else
                {
                    this.bToBeDestroyed = true;
                }
            }
        }

        public override void UpdatePosition()
        {
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
        }

        /// <summary>
        /// Only the base cleanup runs; no client instruction is sent.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
