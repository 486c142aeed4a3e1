/*
 * Runs one thrown two-handed weapon from launch to recovery and keeps the server and clients in
 * step through InstructionSet messages. Init reads the launch data, or hands this instance's
 * network id to a local temporary copy already in flight. Each Update then moves the projectile
 * toward v2Target, lands it as the xThrowAtEnd sprite, waits for a pick-up, a timeout or a return
 * charge, and can fly it back to the owner. The flags bStopped, bReachedEnd and bReturning mark
 * those stages, and iExistTimer is reused as the clock in each one. Only non-client peers touch
 * the attack phases, damage values and EP refunds.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System;
using Microsoft.Xna.Framework.Graphics;


namespace SoG
{
    public class _Spells_ThrowInstance : ISpellInstance
    {
        /// <summary>
        /// Instructions between server and clients for a thrown weapon.
        /// </summary>
        public enum InstructionSet : byte
        {
            /// <summary>
            /// Sent by a client whose return charge has finished, and rebroadcast by InstaReturn;
            /// both receiving handlers call InstaReturn, which does nothing until the weapon has
            /// landed.
            /// </summary>
            SendThrowThisFarNoMore,
            /// <summary>
            /// Sent by the owner's client after a local pick-up; the receiving side runs
            /// PlayerPickUp as well.
            /// </summary>
            RequestPickUp,
            /// <summary>
            /// A peer asks the receiver to show the owner's return-charge pose; the answer is
            /// WillEnterReturnCharge.
            /// </summary>
            RequestTo_EnterReturnCharge,
            WillEnterReturnCharge,
            RequestTo_ExitReturnCharge,
            WillExitReturnCharge,
            /// <summary>
            /// Broadcast when the landed weapon is collected or times out, so non-owner copies
            /// remove it with the pick-up effect.
            /// </summary>
            ThrowPickedUpRemotely,
            /// <summary>
            /// Broadcast by Return on a non-client, so clients start the flight back with
            /// Return(true) even if their copy has not landed yet.
            /// </summary>
            ReturnDone,
            /// <summary>
            /// Broadcast when the returning weapon reaches its owner; receivers clear whichever
            /// weapon sprites they still have.
            /// </summary>
            InterruptThrow,
            /// <summary>
            /// The three MultiUsage values match the pick-up effect tiers in PlayerPickUp: charge
            /// below 3, exactly 3, and exactly 4.
            /// </summary>
            MultiUsage_CharacterOnlyEffects,
            MultiUsage_CharacterOnlyEffects2,
            MultiUsage_CharacterOnlyEffects3,
        }

        /// <summary>
        /// Damage hitbox for enemies. During flight its iBaseDamage is rewritten every frame. Only
        /// non-client peers register it or change its stats.
        /// </summary>
        public AttackPhase xAttackPhaseEnemy;
        public AttackPhase xAttackPhaseEnvironment;
        /// <summary>
        /// Spinning sprite that shares xTransform, so it moves with the projectile. It is created
        /// whenever iExistTimer is 0 and set to null on landing.
        /// </summary>
        public SortedAnimated xThrowMidAir;
        /// <summary>
        /// Sprite of the weapon lying on the ground. It stays null until the projectile reaches
        /// v2Target, and InstaReturn does nothing while it is null.
        /// </summary>
        public SortedAnimated xThrowAtEnd;
        /// <summary>
        /// Unit step direction: toward v2Target from Init, and toward the owner's current position
        /// on every returning frame.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 v2Direction = Microsoft.Xna.Framework.Vector2.Zero;
        public Microsoft.Xna.Framework.Vector2 v2Target = Microsoft.Xna.Framework.Vector2.Zero;
        private float fMaximumAllowedLocalDistance = 10f;
        /// <summary>
        /// Distance moved per update. It is also the snapping threshold: once the remaining
        /// distance is at most this, the weapon counts as arrived.
        /// </summary>
        public float fVelocity = 3f;

        public float fEpicenter = 8f;

        public ItemCodex.ItemTypes enWeapon;

        /// <summary>
        /// Charge level; values of 3 and up enable the landing explosion, the larger hitbox and the
        /// near-target damage bonus, and 4 picks the largest pick-up effects.
        /// </summary>
        public int iChargeLevel = 1;

        /// <summary>
        /// Frame clock with several roles: 0 spawns the mid-air sprite, 0 to 3 fades it in, and
        /// after landing it starts at 4 and counts toward pick-up eligibility and iStayRooted.
        /// </summary>
        public int iExistTimer;

        public float fMaxDistance;

        /// <summary>
        /// A value above 40 lets the owner pick the weapon up at once instead of waiting until
        /// iExistTimer reaches 45.
        /// </summary>
        public float fInitialDistance;

        /// <summary>
        /// Once iExistTimer reaches this count after landing, the weapon is collected on its own,
        /// however far away the owner is. At the 60 updates per second that Update's return timing
        /// assumes, 600 is ten seconds.
        /// </summary>
        public int iStayRooted = 600;

        /// <summary>
        /// Counts frames of return charge, but only while the weapon has landed. iTotalTime is the
        /// target, and ExitReturnCharge needs at least 12.
        /// </summary>
        public int iReturnChargeCounter;

        public bool bInReturnCharge;

        /// <summary>
        /// Set once a client has finished its return charge and requested the return, so the charge
        /// block in Update does not run again.
        /// </summary>
        public bool bReturnDoneAsClient;

        /// <summary>
        /// Sprites that are faded out over 15 frames and dropped when ExitReturnCharge completes.
        /// </summary>
        public List<SortedAnimated> lxOstron = new List<SortedAnimated>();

        public bool bAllowInstaReturn;

        /// <summary>
        /// Base for the partial EP refund that PlayerPickUp grants.
        /// </summary>
        public int iCastEPCost;

        /// <summary>
        /// iMinDamage and iMaxDamage bound the distance-based damage that Update sets during
        /// flight.
        /// </summary>
        public int iMinDamage;

        public int iMaxDamage;

        /// <summary>
        /// Set on the frame the weapon lands. The next Update reacts to it by unregistering the
        /// hitboxes and setting bReachedEnd.
        /// </summary>
        private bool bStopped;

        private bool bReachedEnd;

        /// <summary>
        /// True from Return on, while the weapon flies back to the owner; it makes Return run only
        /// once.
        /// </summary>
        private bool bReturning;

        /// <summary>
        /// Marks a locally predicted copy. It may not be picked up or finish a client return charge
        /// until a real throw takes it over and clears this flag.
        /// </summary>
        public bool bLocalOnly;

        /// <summary>
        /// Requests an exit from return charge that was refused because fewer than 12 frames had
        /// been counted; Update retries it each landed frame.
        /// </summary>
        private bool bAbortReturnASAP;

        /// <summary>
        /// Scans every active spell instance and returns the first throw whose owning player
        /// entity's Owner is xView, or null when there is none.
        /// </summary>
        public static _Spells_ThrowInstance GetActiveInstanceOfPlayer(PlayerView xView)
        {
            _Spells_ThrowInstance xInstance = null;
            foreach (ISpellInstance ixInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (ixInstance is _Spells_ThrowInstance)
                {
                    if (((ixInstance as _Spells_ThrowInstance).xSpellOwner as PlayerEntity).Owner == xView)
                    {
                        xInstance = ixInstance as _Spells_ThrowInstance; break;
                    }
                }
            }
            return xInstance;
        }

        /// <summary>
        /// Layout of p_afInitFloats: [0] velocity, [1] owner role, [2] charge level, [3] and [4]
        /// target x and y, [5] weapon item type, [6] player number on the server.
        /// </summary>
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            byte ownerRole = (byte)p_afInitFloats[1];
            byte playerNumber = (byte)p_afInitFloats[6];

            ISpellInstance xVoidThrow = null;
            
            // For the local player's own throw, a temporary predicted copy should already exist;
            // it is looked up by spell type, owner entity and role.
            if (playerNumber == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
            {
                // We are both clients, can converse about in-prernity matters just locally.
                xVoidThrow = Program.game._EntityMaster_GetTemporarySpellInstanceOfTypeAndOwner(SpellCodex.SpellTypes._Skill_TwoHanded_Throw, CAS.LocalPlayer.xEntity, ownerRole);
                // The local player's throw has no predicted copy, so this network instance removes
                // itself without any setup.
                if (xVoidThrow == null)
                {
                    xRenderComponent.Unregister();
                    bToBeDestroyed = true;
                    return;
                }
            }

            // A copy was found. The already-simulated local copy keeps its flight state and takes
            // over this instance's identity.
            if (xVoidThrow != null)
            {
                // Got across a version of the same throw, we'll assimilate the void throw into this throw (we're the real throw) for better synch.

                _Spells_ThrowInstance xVoidThrowMute = xVoidThrow as _Spells_ThrowInstance;

                // The local copy had already ended, so the network instance ends too instead of
                // restarting the throw.
                if (xVoidThrowMute.bToBeDestroyed)
                {
                    // The chat line is debug output and appears only when CAS.DebugAssert lets it
                    // through.
                    if (CAS.DebugAssert(true))
                    {
                        CAS.AddChatMessage("Throw murdered!");
                    }

                    bToBeDestroyed = true;
                    return;
                }

                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Throw assimilated!");
                }

                // This instance drops its render component and runs its own teardown before its
                // slot is handed over.
                xRenderComponent.Unregister();
                OnDestroy();

                // Taking the server id and the dictionary slot under iID sends later server
                // instructions to the local copy. Clearing bLocalOnly lets that copy finish
                // pick-ups and return charges.
                xVoidThrowMute.iID = iID;
                xVoidThrowMute.bLocalOnly = false;
                Program.game.xEntityMaster.dixActiveSpellInstances[iID] = xVoidThrowMute;
                Program.game._EntityMaster_RemoveTemporarySpellInstance(xVoidThrow);

                // Don't want any leftovers.
                xVoidThrowMute.iLatestUpdate = Int32.MaxValue;
            }
            else
            {
                // No predicted copy exists, for example for another player's throw, so this
                // instance builds the throw from the init floats.
                fVelocity = p_afInitFloats[0];

                {
                    Program.GetTheGame().xSoundSystem.PlayCue("throw_skill", this, false, false);
                }

                PlayerView xView = Program.game._Player_GetPlayerViewByNumber(playerNumber);

                // An unknown player number leaves no owner, so the throw is dropped at once.
                if (xView != null)
                {
                    xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight;

                    xSpellOwner = xView.xEntity;

                    // The charge level is also stored in iPowerLevel, which Update reads to choose
                    // the return-charge duration.
                    this.iChargeLevel = this.iPowerLevel = (int)p_afInitFloats[2];

                    v2Target = new Vector2(p_afInitFloats[3], p_afInitFloats[4]);

                    enWeapon = (ItemCodex.ItemTypes)((int)p_afInitFloats[5]);

                    // The direction is fixed once from the spawn position; later flight frames
                    // step along it without aiming again.
                    v2Direction = Utility.Normalize(v2Target - xTransform.v2Pos);

                    if (iChargeLevel == 3)
                    {
                        xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }
                else
                {
                    bToBeDestroyed = true;
                }
            }

        }

        /// <summary>
        /// Clients run the same per-frame simulation as Update; role checks inside Update separate
        /// the authoritative parts.
        /// </summary>
        public override void ClientUpdate()
        {
            this.Update();
        }

        /// <summary>
        /// Handles requests that arrive from a client. Apart from InstaReturn and PlayerPickUp, it
        /// mirrors the owner's pose and rebroadcasts the matching Will message.
        /// </summary>
        public override void OnClientRequest(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == (byte)InstructionSet.SendThrowThisFarNoMore)
            {
                InstaReturn();
            }
            else if (byInstructionID == (byte)InstructionSet.RequestPickUp)
            {
                PlayerPickUp();
            }
            else if (byInstructionID == (byte)InstructionSet.RequestTo_EnterReturnCharge)
            {
                // Animations 244 to 247 are the charge poses, one per facing. For example,
                // byAnimationDirection 2 gives 246. A local owner already switched pose in
                // EnterReturnCharge, so it is skipped.
                if ((xSpellOwner as PlayerEntity) != CAS.LocalPlayer.xEntity)
                {
                    (xSpellOwner as PlayerEntity).xRenderComponent.SwitchAnimation((ushort)(244 + (xSpellOwner as PlayerEntity).byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                this.SendClientInstruction((byte)InstructionSet.WillEnterReturnCharge);
            }
            else if (byInstructionID == (byte)InstructionSet.RequestTo_ExitReturnCharge)
            {
                // Exit poses sit at 248 plus the facing, 248 to 251.
                if ((xSpellOwner as PlayerEntity) != CAS.LocalPlayer.xEntity)
                {
                    (xSpellOwner as PlayerEntity).xRenderComponent.SwitchAnimation((ushort)(248 + (xSpellOwner as PlayerEntity).byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                this.SendClientInstruction((byte)InstructionSet.WillExitReturnCharge);
            }
        }

        /// <summary>
        /// Applies broadcasts from the server to non-owner copies.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // The owning client already ran every one of these effects itself, so it ignores them
            // all to avoid playing them twice.
            if (this.bClientIsOwner == true)
            {
                return;
            }

            if (byInstructionID == (byte)InstructionSet.ThrowPickedUpRemotely)
            {
                if (xThrowAtEnd != null)
                {
                    Program.GetTheGame().xSoundSystem.PlayCue("Throw_SwordGrab", this, false, false);
                    xThrowAtEnd.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

                    xThrowAtEnd.bToBeDestroyed = true;

                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(
                                                    xThrowAtEnd.xTransform.v2Pos,
                                                    SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowPickup));
                    xEffect.xRenderComponent.fVirtualHeight = xThrowAtEnd.xRenderComponent.fVirtualHeight + 5f;

                    // cheating.
                    Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xThrowAtEnd.xRenderComponent.AsAnimated());
                }

                // The instance is removed even when this copy has not landed and xThrowAtEnd is
                // still null.
                bToBeDestroyed = true;
            }
            else if (byInstructionID == (byte)InstructionSet.ReturnDone)
            {
                // Forcing the call skips Return's landed check, because this copy may still be in
                // flight when the server starts the return.
                this.Return(true);
            }
            else if (byInstructionID == (byte)InstructionSet.InterruptThrow)
            {
                // The landed weapon is only cleared when it exists; InterruptThrow may arrive
                // before this copy has landed.
                if (xThrowAtEnd != null)
                {
                    xThrowAtEnd.bToBeDestroyed = true;
                }
                if (xThrowMidAir != null)
                {
                    xThrowMidAir.bToBeDestroyed = true;
                }
            }
            else if (byInstructionID == (byte)InstructionSet.SendThrowThisFarNoMore)
            {
                InstaReturn();
            }
            else if (byInstructionID == (byte)InstructionSet.MultiUsage_CharacterOnlyEffects)
            {
                IEffect xEffect = Program.game._EffectMaster_AddEffect(
                                    new SortedAnimated(
                                                                xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowPickupSlashSmall_Front));
                xEffect.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight + 10f;
                xEffect.xRenderComponent.xTransform = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(new Watchers.ReleaseRenderComponentAfterDelay(xEffect.xRenderComponent, 18));
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                xEffect = Program.game._EffectMaster_AddEffect(
                                    new SortedAnimated(
                                                                xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowPickupSlashSmall));
                xEffect.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight - 2f;
                xEffect.xRenderComponent.xTransform = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(new Watchers.ReleaseRenderComponentAfterDelay(xEffect.xRenderComponent, 18));
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                Watchers.PeriodicalEffectSpawner xPes = new Watchers.PeriodicalEffectSpawner(
                        SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, Microsoft.Xna.Framework.Vector2.Zero, 8f, 4, 2, 16,
                        (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight);
                xPes.xSpawnCenter = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(xPes);
            }
            else if (byInstructionID == (byte)InstructionSet.MultiUsage_CharacterOnlyEffects2)
            {
                IEffect xEffect = Program.game._EffectMaster_AddEffect(
                                    new SortedAnimated(
                                                                xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowPickupSlashMedium_Front));
                xEffect.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight + 10f;
                xEffect.xRenderComponent.xTransform = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(new Watchers.ReleaseRenderComponentAfterDelay(xEffect.xRenderComponent, 18));
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                xEffect = Program.game._EffectMaster_AddEffect(
                                    new SortedAnimated(
                                                                xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowPickupSlashMedium));
                xEffect.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight - 2f;
                xEffect.xRenderComponent.xTransform = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(new Watchers.ReleaseRenderComponentAfterDelay(xEffect.xRenderComponent, 18));
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                Watchers.PeriodicalEffectSpawner xPes = new Watchers.PeriodicalEffectSpawner(
                        SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, Microsoft.Xna.Framework.Vector2.Zero, 12f, 2, 1, 16,
                        (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight);
                xPes.xSpawnCenter = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(xPes);
            }
            else if (byInstructionID == (byte)InstructionSet.MultiUsage_CharacterOnlyEffects3)
            {
                this.SendClientInstruction((byte)InstructionSet.MultiUsage_CharacterOnlyEffects3);
                IEffect xEffect = Program.game._EffectMaster_AddEffect(
                                    new SortedAnimated(
                                                                xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowPickupSlashLarge_Front));
                xEffect.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight + 10f;
                xEffect.xRenderComponent.xTransform = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(new Watchers.ReleaseRenderComponentAfterDelay(xEffect.xRenderComponent, 18));
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                xEffect = Program.game._EffectMaster_AddEffect(
                                    new SortedAnimated(
                                                                xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowPickupSlashLarge));
                xEffect.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight - 2f;
                xEffect.xRenderComponent.xTransform = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(new Watchers.ReleaseRenderComponentAfterDelay(xEffect.xRenderComponent, 18));
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                Watchers.PeriodicalEffectSpawner xPes = new Watchers.PeriodicalEffectSpawner(
                        SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, Microsoft.Xna.Framework.Vector2.Zero, 16f, 1, 1, 16,
                        (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight);
                xPes.xSpawnCenter = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(xPes);
            }
            else if (byInstructionID == (byte)InstructionSet.WillEnterReturnCharge)
            {
                if ((xSpellOwner as PlayerEntity) != CAS.LocalPlayer.xEntity)
                {
                    (xSpellOwner as PlayerEntity).xRenderComponent.SwitchAnimation((ushort)(244 + (xSpellOwner as PlayerEntity).byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

            }
            else if (byInstructionID == (byte)InstructionSet.WillExitReturnCharge)
            {
                if ((xSpellOwner as PlayerEntity) != CAS.LocalPlayer.xEntity)
                {
                    (xSpellOwner as PlayerEntity).xRenderComponent.SwitchAnimation((ushort)(248 + (xSpellOwner as PlayerEntity).byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }

            }
        }

        /// <summary>
        /// On non-client peers, Recall turns the collected throw into a short explosion around the
        /// owner. PlayerPickUp queues this instance in lxToRecall. The radius grows with charge:
        /// 27.5 by default, 39 at charge 3 and 52 at charge 4.
        /// </summary>
        public override void Recall()
        {
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                float fRadius = 27.5f;
                if (iChargeLevel == 3)
                {
                    fRadius = 39f;
                }
                else if (iChargeLevel == 4)
                {
                    fRadius = 52f;
                }
                // The explosion effect.
                _EnemySpells_ArbitraryCircularExplosion xExplosion = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Attack_WarCryExplosion, xSpellOwner, this.xTransform.v2Pos);
                // The phase is unregistered before its collider and stats are edited and
                // registered again at the end, so the new settings are in force when it starts
                // hitting.
                xExplosion.xAttackPhasePlayer.UnregisterCurrent();
                // The explosion lasts 16 frames.
                xExplosion.iExistFor = 16;
                // Collider layers and base damage come from the throw's enemy hitbox. The modifier
                // is reset to 1, and only charge 4 keeps the throw's modifier.
                xExplosion.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers;

                xExplosion.xAttackPhasePlayer.xStats.iBreakingPower = 3;
                xExplosion.xAttackPhasePlayer.xStats.iBaseDamage = xAttackPhaseEnemy.xStats.iBaseDamage;
                xExplosion.xAttackPhasePlayer.xStats.fDamageModifier = 1f;
                if (iChargeLevel == 4)
                {
                    xExplosion.xAttackPhasePlayer.xStats.fDamageModifier = xAttackPhaseEnemy.xStats.fDamageModifier;
                }
                xExplosion.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                xExplosion.xAttackPhasePlayer.xStats.fKnockBack = 30;
                xExplosion.xAttackPhasePlayer.xOwner = xSpellOwner;
                // Mounting the collider on the owner's transform centres the blast on the
                // character, not on the spot where the weapon lay.
                xExplosion.xAttackPhasePlayer.lxCurrentColliders[0].xMountTransform = xSpellOwner.xTransform;
                // Yes, it's a bit inaccurate, but far better for gameplay.
                xExplosion.xAttackPhasePlayer.lxCurrentColliders[0].xLocalTransform.v2Pos = new Vector2(0, -6 - (2 * iChargeLevel));

                (xExplosion.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = fRadius;
                (xExplosion.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).SetWarp(new Vector2(1f, 0.65f));



                // Only enemies are hit: players and neutrals are removed from the layer list.
                xExplosion.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Enemies);
                xExplosion.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
                xExplosion.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);

                xExplosion.xAttackPhasePlayer.RegisterCurrent();
            }
        }

        /// <summary>
        /// Starts the flight back to the owner. Without bForce it waits until the weapon has
        /// landed. A second call is ignored once bReturning is set.
        /// </summary>
        public void Return(bool bForce = false)
        {
            if (!bForce && !bReachedEnd)
            {
                return;
            }

            if (bReturning)
            {
                return;
            }

            // Resetting the clock makes the next Update enter its spawn block again. That creates
            // a new mid-air sprite and, on non-client peers, registers the hitboxes again for the
            // way back.
            iExistTimer = 0;
            bReturning = true;

            if (xThrowAtEnd != null)
            {
                SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(
                                    new SortedAnimated(
                                                                xThrowAtEnd.xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowCallbackEffectWeapon));
                xEffect.xRenderComponent.fVirtualHeight = xThrowAtEnd.xRenderComponent.fVirtualHeight;

                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                xThrowAtEnd.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
                xThrowAtEnd.bToBeDestroyed = true;
            }

            if (xThrowMidAir != null)
            {
                xThrowMidAir.bToBeDestroyed = true;
            }

            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Takes back the 5-unit radius growth added on landing at charge 3 and up, so the
                // return flight uses the normal hitbox size.
                if (bStopped && iChargeLevel >= 3)
                {
                    (xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider).fRadius -= 5f;
                    (xAttackPhaseEnvironment.lxCurrentColliders[0] as SphereCollider).fRadius -= 5f;
                }

                xAttackPhaseEnemy.RegisterCurrent();
                // Clearing the hit lists lets targets struck on the way out be struck again on the
                // way back.
                xAttackPhaseEnemy.lxHitEntities.Clear();
                xAttackPhaseEnvironment.lxHitEntities.Clear();

                // This undoes the 1.5 near-target bonus applied in flight, only when that bonus
                // was applied.
                if (xAttackPhaseEnemy.xStats.sAttackHandle == "ost")
                {
                    xAttackPhaseEnemy.xStats.fDamageModifier /= 1.5f;
                }

                // Tells clients to start their own Return(true).
                this.SendClientInstruction((byte)InstructionSet.ReturnDone);
            }
        }
        /// <summary>
        /// Ends the throw at once by collecting the landed weapon where it lies. It does nothing
        /// until the weapon has landed, and it always destroys this instance.
        /// </summary>
        public void InstaReturn()
        {
            if (xThrowAtEnd == null)
            {
                return;
            }

            {
                Program.GetTheGame().xSoundSystem.PlayCue("Throw_SwordGrab", this, false, false);
            }
            xThrowAtEnd.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

            xThrowAtEnd.bToBeDestroyed = true;

            SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(
                                new SortedAnimated(
                                                            xThrowAtEnd.xTransform.v2Pos,
                                                            SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowPickup));
            xEffect.xRenderComponent.fVirtualHeight = xThrowAtEnd.xRenderComponent.fVirtualHeight + 5f;
            bToBeDestroyed = true;

            // Cheating
            Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());


            // Only the owner's own view gets the extra callback effects, at the weapon and on the
            // character 12 units above the feet.
            if (xSpellOwner == CAS.LocalPlayer.xEntity)
            {
                xEffect = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(
                                                                xThrowAtEnd.xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowCallbackEffectWeapon));
                xEffect.xRenderComponent.fVirtualHeight = xThrowAtEnd.xRenderComponent.fVirtualHeight;
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                xEffect = Program.game._EffectMaster_AddEffect(
                    new SortedAnimated(xSpellOwner.xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowCallbackEffectFinishedCharacter));
                xEffect.xRenderComponent.fVirtualHeight = (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight + 2f;
                xEffect.xRenderComponent.v2OffsetRenderPos.Y = -12f;
                bToBeDestroyed = true;

                // Cheating
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());
            }

            if (xThrowMidAir != null)
            {
                xThrowMidAir.bToBeDestroyed = true;
            }

            // Sent from whichever peer ran the collection, so the other copies end as well.
            this.SendClientInstruction((byte)InstructionSet.SendThrowThisFarNoMore);
        }
        /// <summary>
        /// Starts channelling the recall. The call is ignored while already charging, and the
        /// counter starts again from zero.
        /// </summary>
        public void EnterReturnCharge()
        {
            if (bInReturnCharge)
            {
                return;
            }
            (xSpellOwner as PlayerEntity).xRenderComponent.SwitchAnimation((ushort)(244 + (xSpellOwner as PlayerEntity).byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

            bInReturnCharge = true;
            iReturnChargeCounter = 0;

            // The request is sent both toward clients and toward the server, so every peer mirrors
            // the pose.
            this.SendClientInstruction((byte)InstructionSet.RequestTo_EnterReturnCharge);
            this.SendServerRequest((byte)InstructionSet.RequestTo_EnterReturnCharge);
        }
        /// <summary>
        /// Ends the recall channel. With fewer than 12 counted frames it only sets
        /// bAbortReturnASAP. Update then retries each landed frame, so a charge ended at count 5
        /// closes when the count reaches 12.
        /// </summary>
        public void ExitReturnCharge(bool bWithAnimation = true)
        {
            if (!bInReturnCharge)
            {
                return;
            }
            if (iReturnChargeCounter < 12)
            {
                bAbortReturnASAP = true;
                return;
            }
            for (int i = 0; i < lxOstron.Count; i++)
            {
                // Each sprite fades from alpha 1 to 0 over 15 frames before the list is emptied.
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(lxOstron[i].xRenderComponent, 15, 1f, 0f));
            }
            lxOstron.Clear();
            // With bWithAnimation false, the owner keeps its current pose and no message is sent;
            // Update uses this when the pose has already changed.
            if (bWithAnimation)
            {
                (xSpellOwner as PlayerEntity).xRenderComponent.SwitchAnimation((ushort)(248 + (xSpellOwner as PlayerEntity).byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

                this.SendClientInstruction((byte)InstructionSet.RequestTo_ExitReturnCharge);
                this.SendServerRequest((byte)InstructionSet.RequestTo_ExitReturnCharge);
            }

            bInReturnCharge = false;
            iReturnChargeCounter = 0;
        }

        /// <summary>
        /// Per-frame logic. The return charge is handled first, then the spawn and fade-in, then
        /// the return flight, and last the landed, stopped or flying stage.
        /// </summary>
        public override void Update()
        {

            if (this.bInReturnCharge && !this.bReturnDoneAsClient)
            {
                // The owner has left the charge poses, for example because another action
                // interrupted them. Forcing the counter to 12 gets past ExitReturnCharge's
                // minimum, so the charge ends without the exit animation.
                if (!Utility.IsWithinRange((xSpellOwner as PlayerEntity).xRenderComponent.iActiveAnimation, 244, 247))
                {
                    this.iReturnChargeCounter = 12;
                    this.ExitReturnCharge(false);
                    return;
                }


                // The charge only makes progress once the weapon lies on the ground, with an
                // afterimage every 4th frame.
                if (bReachedEnd == true)
                {
                    this.iReturnChargeCounter++;
                    if (this.iReturnChargeCounter % 4 == 0 && xThrowAtEnd != null)
                    {
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xThrowAtEnd.xTransform.v2Pos, xThrowAtEnd.xRenderComponent, 0.06f, 0.7f, 0.07f));

                    }
                    if (this.bAbortReturnASAP)
                    {
                        this.bAbortReturnASAP = false;
                        this.ExitReturnCharge();
                        return;
                    }
                }

                // Power level 3 uses the Silver duration and every other level uses the Bronze
                // one. Seconds become frames at 60 per second and are divided by attack speed. For
                // example, 1.5 s gives 90 frames, and a factor of 1.5 lowers that to 60.
                int iTotalTime;
                if (this.iPowerLevel == 3)
                {
                    iTotalTime = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_TitansThrow_SilverReturnTimeInSeconds) * 60);
                }
                else
                {
                    iTotalTime = (int)(SpellVariable.Get(SpellVariable.Handle.Spells_TitansThrow_BronzeReturnTimeInSeconds) * 60);
                }
                iTotalTime = (int)(iTotalTime / (xSpellOwner as PlayerEntity).xBaseStats.fAttackSPDFactor);

                // Focus particles appear on counts 2, 8, 14 and so on, up to 10 units from the
                // owner.
                if (this.iReturnChargeCounter % 6 == 2)
                {
                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(
                                    new SortedAnimated(
                                                                xSpellOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)(CAS.RandomInVisual.NextDouble()) * 10f,
                                    Utility.RandomizeAnEnumFromSelected<SortedAnimated.SortedAnimatedEffects>(CAS.RandomInVisual,
                    new SortedAnimated.SortedAnimatedEffects[]{
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_FocusParticle_Small,
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_FocusParticle_Medium,
                    SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_FocusParticle_Large})));
                    xEffect.xRenderComponent.fVirtualHeight = (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight;

                }

                // If returning for an actual client, we need to wait for the message back from the server.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    // bReturnDoneAsClient is set before anything else so this branch fires only
                    // once, even though the comparison uses >=.
                    if (this.iReturnChargeCounter >= iTotalTime && !bLocalOnly)
                    {
                        bReturnDoneAsClient = true;
                        this.SendServerRequest((byte)InstructionSet.SendThrowThisFarNoMore);
                        this.InstaReturn();
                        this.ExitReturnCharge();
                    }
                }
                else // If not, we don't, obviously.
                {
                    // The counter grows by one per landed frame, so the exact match fires once at
                    // the target count.
                    if (this.iReturnChargeCounter == iTotalTime)
                    {
                        this.InstaReturn();
                        this.ExitReturnCharge();
                    }
                }




            }

            // Spawn frame at the start of a flight, and again after Return resets the clock. The
            // sprite starts invisible and shares the projectile's transform.
            if (iExistTimer == 0)
            {
                Program.GetTheGame().xSoundSystem.PlayCue("throw_skill", this, false, false);
                {
                    if (iChargeLevel <= 2)
                    {
                        xThrowMidAir = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_SpinningThrow));
                    }
                    else
                    {
                        xThrowMidAir = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_SpinningThrow));
                    }
                }

                // Cheating
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xThrowMidAir.xRenderComponent.AsAnimated());



                xThrowMidAir.xRenderComponent.fAlpha = 0f;
                xThrowMidAir.xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight;
                xThrowMidAir.xRenderComponent.xTransform = xTransform;

                // Hitboxes are registered only where damage is authoritative.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xAttackPhaseEnemy.RegisterCurrent();
                    xAttackPhaseEnvironment.RegisterCurrent();
                }
            }

            // An afterimage is left on every frame while a mid-air sprite exists.
            if (xThrowMidAir != null)
            {
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xTransform.v2Pos, xThrowMidAir.xRenderComponent));
            }

            // Fade-in: alpha rises by 0.25 on each of the first four frames and reaches 1 when the
            // clock reaches 4. During flight the clock then stays at 4.
            if (iExistTimer < 4)
            {
                if (xThrowMidAir != null)
                {
                    xThrowMidAir.xRenderComponent.fAlpha = xThrowMidAir.xRenderComponent.fAlpha + 0.25f;
                }

                this.iExistTimer++;
            }

            // Return flight: it aims again at the owner's current position every frame, so a
            // moving owner is still reached.
            if (bReturning)
            {
                this.v2Direction = Utility.Normalize(xSpellOwner.xTransform.v2Pos - xTransform.v2Pos);

                if (Vector2.Distance(xTransform.v2Pos, xSpellOwner.xTransform.v2Pos) > fVelocity)
                {
                    xTransform.v2Pos = xTransform.v2Pos + v2Direction * fVelocity;

                }
                else
                {
                    // Arrival within one step: catch effects on the character, a flash, the
                    // particle burst and full teardown, then InterruptThrow so clients clear their
                    // sprites.
                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(
                                        new SortedAnimated(
                                                                    xSpellOwner.xTransform.v2Pos,
                                                                    SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowCallbackEffectCharacter));
                    xEffect.xRenderComponent.fVirtualHeight = (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight + 1f;
                    xEffect.xRenderComponent.v2OffsetRenderPos.Y = -12f;


                    // Cheating
                    Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                    (xSpellOwner as PlayerEntity).SetWhateverFlash(8, 5);

                    ReturnEffect(xSpellOwner.xTransform.v2Pos + new Vector2(0, -12), xEffect.xRenderComponent.fVirtualHeight + 16f);


                    xThrowMidAir.bToBeDestroyed = true;
                    bToBeDestroyed = true;

                    xAttackPhaseEnemy.UnregisterCurrent();

                    this.SendClientInstruction((byte)InstructionSet.InterruptThrow);
                }
                // The server position follows the local one on every returning frame, and the
                // landed and flight logic below is skipped.
                xTransform.v2ServerPos = xTransform.v2Pos;
                return;
            }
            // True on server or single-player peers and on the owner's own client, the places
            // where a pick-up may be decided.
            bool bLocalVial = CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client || xSpellOwner == CAS.LocalPlayer.xEntity;

            if (bReachedEnd == true)
            {
                this.iExistTimer++;


                // For a short throw of 40 or less, the clock must reach 45, which is about 41
                // frames after landing since it starts at 4. A longer throw allows an immediate
                // pick-up. The owner must also stand within 16 units, and the copy must not be
                // local-only.
                bool bPickup = (this.iExistTimer >= 45 || this.fInitialDistance > 40f) && !bLocalOnly && bLocalVial && Vector2.Distance(xSpellOwner.xTransform.v2Pos, xThrowAtEnd.xRenderComponent.xTransform.v2Pos) < 16f;

                // A timeout at iStayRooted collects the weapon on every peer. A proximity pick-up
                // runs PlayerPickUp and asks the server to do the same only on the owner's client.
                if (this.iExistTimer >= iStayRooted || bPickup)
                {
                    if (xSpellOwner == CAS.LocalPlayer.xEntity)
                    {
                        if (bPickup)
                        {
                            this.PlayerPickUp();
                            this.SendServerRequest((byte)InstructionSet.RequestPickUp);
                        }
                    }
                    Program.GetTheGame().xSoundSystem.PlayCue("Throw_SwordGrab", this, false, false);
                    xThrowAtEnd.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);

                    xThrowAtEnd.bToBeDestroyed = true;

                    SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(
                        new SortedAnimated(
                                                                xThrowAtEnd.xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowPickup));
                    xEffect.xRenderComponent.fVirtualHeight = xThrowAtEnd.xRenderComponent.fVirtualHeight + 5f;

                    // cheating.
                    Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());
                    bToBeDestroyed = true;

                    this.SendClientInstruction((byte)InstructionSet.ThrowPickedUpRemotely);
                }
            }
            else if (this.bStopped)
            {
                xAttackPhaseEnemy.UnregisterCurrent();
                xAttackPhaseEnvironment.UnregisterCurrent();
                bReachedEnd = true;
            }
            else
            {
                // Damage grows with the distance from the owner. For example, with min 10, max 30
                // and fMaxDistance 100, a weapon 50 units out deals 10 + (int)(20 * 0.5) = 20.
                // Nothing clamps fRate, so a distance beyond fMaxDistance raises damage past
                // iMaxDamage.
                float fRate = Vector2.Distance(xTransform.v2Pos, xSpellOwner.xTransform.v2Pos) / this.fMaxDistance;

                int iDamage = iMinDamage + (int)((iMaxDamage - iMinDamage) * fRate);

                xAttackPhaseEnemy.xStats.iBaseDamage = iDamage;

                xTransform.v2ServerPos = xTransform.v2Pos;

                // The near-target bonus applies once per flight, for charge 3 and up on non-client
                // peers. The "ost" handle marks it as applied. For example, radius 10 and velocity
                // 3 trigger it within 33 units of the target.
                if (iChargeLevel >= 3 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && xAttackPhaseEnemy.xStats.sAttackHandle != "ost" && Vector2.Distance(xTransform.v2Pos, v2Target) < (xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider).fRadius * 2 + 10f + fVelocity)
                {
                    xAttackPhaseEnemy.xStats.fDamageModifier *= 1.5f;
                    xAttackPhaseEnemy.xStats.sAttackHandle = "ost";
                }


                // The projectile steps forward until the remaining distance is at most fVelocity.
                // It then lands in place without snapping to v2Target.
                if (Vector2.Distance(xTransform.v2Pos, v2Target) > fVelocity)
                {
                    xTransform.v2Pos = xTransform.v2Pos + v2Direction * fVelocity;
                }
                else
                {
                    xThrowMidAir.bToBeDestroyed = true;

                    Program.GetTheGame().xSoundSystem.PlayCue("Rock_break", this, false, false);
                    if (xSpellOwner == Program.game.xLocalPlayer.xEntity)
                    {
                        Program.game.xCamera.SetShake(20);
                    }

                    // The landed sprite copies the mid-air sprite's height, so xThrowMidAir must
                    // still be set here and is only cleared below.
                    xThrowAtEnd = Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrownLantern));
                    xThrowAtEnd.xRenderComponent.fVirtualHeight = xThrowMidAir.xRenderComponent.fVirtualHeight;

                    // Graphic depending on weapon
                    string s = "Lantern";
                    // Picks the texture name from the weapon type; any weapon not listed keeps the
                    // default.
                    if (enWeapon == ItemCodex.ItemTypes._TwoHanded_Lantern) s = "Lantern";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_Claymore) s = "Claymore";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_Stick) s = "Stick";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_Club) s = "Club";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_GreatAxe) s = "GreatAxe";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_Lantern) s = "Lantern";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_LumberAxe) s = "Axe";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_SpikedClub) s = "SpikedClub";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_SlimeHammer) s = "SlimeHammer";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_RedSlimeHammer) s = "SlimeHammerRed";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_BirchBranch) s = "BirchBranch";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_WinterSpear) s = "FrostSpear";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_Icicle) s = "Icicle";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_SummerHammer) s = "SummerHammer";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_Mushroom) s = "Mushroom";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_Broadsword) s = "Broadsword";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_AngelsThirst) s = "AngelsThirst";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_BladeOfEchoes) s = "Katana";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_Staff) s = "Staff";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_CurvedSpear) s = "CurvedSpear";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_CactusClub) s = "Cactus";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_GiantScimitar) s = "Scimitar";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_LaserClaymore) s = "LaserRed";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_Promo || enWeapon == ItemCodex.ItemTypes._TwoHanded_PromoLocked) s = "Razr";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_BugNet) s = "BugNet";
                    else if (enWeapon == ItemCodex.ItemTypes._TwoHanded_SlimeStaff) s = "AppleStaff";



                    // One texture serves both animations. Its full size becomes animation 0's
                    // cell, so the sprite is a single frame.
                    xThrowAtEnd.xRenderComponent.AsAnimated().dixAnimations[0].txTexture = xThrowAtEnd.xRenderComponent.AsAnimated().dixAnimations[1].txTexture =
                        Program.GetTheGame().xSpellAssetLibrary.GetTexture2DByString(SpellCodex.SpellTypes._Skill_TwoHanded_Throw, "Sprites/Heroes/TwoHanded/Throw/Weapons/" + s);

                    xThrowAtEnd.xRenderComponent.AsAnimated().dixAnimations[0].iCellHeight = xThrowAtEnd.xRenderComponent.AsAnimated().dixAnimations[0].txTexture.Height;
                    xThrowAtEnd.xRenderComponent.AsAnimated().dixAnimations[0].iCellRenderWidth = xThrowAtEnd.xRenderComponent.AsAnimated().dixAnimations[0].txTexture.Width;

                    // Clearing this stops the afterimage and fade-in blocks on later frames.
                    xThrowMidAir = null;

                    Random rando = Program.GetTheGame().randomInVisual;
                    // Ten earth particles fly out from a ring of radius 8 in random directions.
                    // Their lifetime runs from 35 to 60 frames and their animation speed from 0.7
                    // to 1.3, both driven by fR.
                    for (int i = 0; i < 10; i++)
                    {
                        Vector2 v2PS = new Vector2(-1f + (float)rando.NextDouble() * 2, -1f + (float)rando.NextDouble() * 2);
                        // The zero vector has no direction to normalise, so it is replaced by +x.
                        if (v2PS == Vector2.Zero)
                        {
                            v2PS = new Vector2(1, 0);
                        }
                        v2PS.Normalize();
                        Vector2 v2P = this.xTransform.v2Pos + v2PS * 8;

                        float fR = (float)rando.NextDouble();

                        SortedAnimated xEffects = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2P,
                            SortedAnimated.SortedAnimatedEffects._SpellEffects_Earth_EarthParticle01,
                                                              v2PS * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 2),
                                                              35 + (int)(25f * fR), 10, 0.92f));
                        xEffects.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;

                        (xEffects.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + fR * 0.6f;
                    }

                    // Sixteen dust clouds are spaced 22.5 degrees apart. fReplace scales their
                    // speed, falling from 1 to 0.8 and rising back over each run of eight, which
                    // gives a four-lobed ring. For example, i = 2 and i = 6 both give 0.9, a speed
                    // of 1.44.
                    for (int i = 0; i < 16; i++)
                    {
                        float r = (2f * (float)Math.PI) * (i / 16f);
                        Vector2 v2Sp = Utility.RadiansToVector2(r);

                        float fLow = 0.2f;
                        float fAverage = 1f - fLow;
                        float fReplace = 1;

                        if (i < 4)
                        {
                            fReplace = 1f - fLow * (i / 4f);
                        }
                        else if (i < 8)
                        {
                            fReplace = fAverage + fLow * ((i - 4) / 4f);
                        }
                        else if (i < 12)
                        {
                            fReplace = 1f - fLow * ((i - 8) / 4f);
                        }
                        else if (i < 16)
                        {
                            fReplace = fAverage + fLow * ((i - 12) / 4f);
                        }

                        float f1or0 = (float)(rando.NextDouble());

                        _Effect_MovingAnimated xEffect = Program.GetTheGame()._EffectMaster_AddEffect(
                            new _Effect_MovingAnimated(xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.Particle_DustCloudSmall01,
                            v2Sp * 1.6f * fReplace * 1f, 40,
                            20, 0.93f  ));
                        xEffect.xRenderComponent.fVirtualHeight += xRenderComponent.fVirtualHeight;
                        (xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = (1.3f);
                        xEffect.fRotationMod = (float)(rando.NextDouble()) * 0.5f - 0.25f;
                        xEffect.xRenderComponent.cColor = Color.White;
                    }

                    // At charge 3 and up the landing also explodes. On non-client peers both
                    // hitboxes grow by 5; Return takes this back.
                    if (iChargeLevel >= 3)
                    {
                        SortedAnimated xEffect = Program.game._EffectMaster_AddEffect(
                                            new SortedAnimated(
                                                                        xTransform.v2Pos,
                                                                        SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowExplosion));
                        xEffect.xRenderComponent.fVirtualHeight = xThrowAtEnd.xRenderComponent.fVirtualHeight + 1f;

                        // Cheatin
                        Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            (xAttackPhaseEnemy.lxCurrentColliders[0] as SphereCollider).fRadius += 5f;
                            (xAttackPhaseEnvironment.lxCurrentColliders[0] as SphereCollider).fRadius += 5f;
                        }
                    }

                    bStopped = true;

                    // Skips the fade-in block and starts the landed clock at 4 for the pick-up
                    // wait.
                    iExistTimer = 4;
                }
            }
        }

        /// <summary>
        /// Collects the weapon at the owner's hand. The EP refund is truncated: for example, a cost
        /// of 20 at a 50 percent refund returns 10. Non-client peers also queue this instance in
        /// lxToRecall.
        /// </summary>
        public void PlayerPickUp()
        {
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                (xSpellOwner as PlayerEntity).xBaseStats.AddEP((int)(iCastEPCost * (SpellVariable.Get(SpellVariable.Handle.Spells_TitansThrow_EPRefundAtPickupInPCT) / 100f)));
                Program.game.xEntityMaster.lxToRecall.Add(this);

            }

                    (xSpellOwner as PlayerEntity).xRenderComponent.SwitchAnimation((ushort)((xSpellOwner as PlayerEntity).byAnimationDirection + 252), Animation.CancelOptions.IgnoreIfPlaying);

            // Each tier plays its effects locally and sends the matching MultiUsage instruction so
            // other clients show the same. A charge level outside 1 to 4 plays none.
            if (iChargeLevel < 3)
            {
                this.SendClientInstruction((byte)InstructionSet.MultiUsage_CharacterOnlyEffects);
                IEffect xEffect = Program.game._EffectMaster_AddEffect(
                                    new SortedAnimated(
                                                                xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowPickupSlashSmall_Front));
                xEffect.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight + 10f;
                xEffect.xRenderComponent.xTransform = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(new Watchers.ReleaseRenderComponentAfterDelay(xEffect.xRenderComponent, 18));
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                xEffect = Program.game._EffectMaster_AddEffect(
                                    new SortedAnimated(
                                                                xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowPickupSlashSmall));
                xEffect.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight - 2f;
                xEffect.xRenderComponent.xTransform = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(new Watchers.ReleaseRenderComponentAfterDelay(xEffect.xRenderComponent, 18));
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                Watchers.PeriodicalEffectSpawner xPes = new Watchers.PeriodicalEffectSpawner(
                        SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, Microsoft.Xna.Framework.Vector2.Zero, 8f, 4, 2, 16,
                        (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight);
                xPes.xSpawnCenter = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(xPes);
            }
            else if (iChargeLevel == 3)
            {
                this.SendClientInstruction((byte)InstructionSet.MultiUsage_CharacterOnlyEffects2);
                IEffect xEffect = Program.game._EffectMaster_AddEffect(
                                    new SortedAnimated(
                                                                xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowPickupSlashMedium_Front));
                xEffect.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight + 10f;
                xEffect.xRenderComponent.xTransform = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(new Watchers.ReleaseRenderComponentAfterDelay(xEffect.xRenderComponent, 18));
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                xEffect = Program.game._EffectMaster_AddEffect(
                                    new SortedAnimated(
                                                                xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowPickupSlashMedium));
                xEffect.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight - 2f;
                xEffect.xRenderComponent.xTransform = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(new Watchers.ReleaseRenderComponentAfterDelay(xEffect.xRenderComponent, 18));
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                Watchers.PeriodicalEffectSpawner xPes = new Watchers.PeriodicalEffectSpawner(
                        SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, Microsoft.Xna.Framework.Vector2.Zero, 12f, 2, 1, 16,
                        (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight);
                xPes.xSpawnCenter = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(xPes);
            }
            else if (iChargeLevel == 4)
            {
                this.SendClientInstruction((byte)InstructionSet.MultiUsage_CharacterOnlyEffects3);
                IEffect xEffect = Program.game._EffectMaster_AddEffect(
                                    new SortedAnimated(
                                                                xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowPickupSlashLarge_Front));
                xEffect.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight + 10f;
                xEffect.xRenderComponent.xTransform = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(new Watchers.ReleaseRenderComponentAfterDelay(xEffect.xRenderComponent, 18));
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                xEffect = Program.game._EffectMaster_AddEffect(
                                    new SortedAnimated(
                                                                xTransform.v2Pos,
                                                                SortedAnimated.SortedAnimatedEffects._SkillEffects_TwoHand_ThrowPickupSlashLarge));
                xEffect.xRenderComponent.fVirtualHeight = this.xRenderComponent.fVirtualHeight - 2f;
                xEffect.xRenderComponent.xTransform = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(new Watchers.ReleaseRenderComponentAfterDelay(xEffect.xRenderComponent, 18));
                Program.game._RenderMaster_CopyPlayerPaletteColorsIntoRenderComponent((xSpellOwner as PlayerEntity).Owner, xEffect.xRenderComponent.AsAnimated());

                Watchers.PeriodicalEffectSpawner xPes = new Watchers.PeriodicalEffectSpawner(
                        SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, Microsoft.Xna.Framework.Vector2.Zero, 16f, 1, 1, 16,
                        (xSpellOwner as PlayerEntity).xRenderComponent.fVirtualHeight);
                xPes.xSpawnCenter = xSpellOwner.xTransform;
                Program.game._EntityMaster_AddWatcher(xPes);
            }


        }

        /// <summary>
        /// Burst played when the returning weapon reaches the owner. Angles are pi * i plus a
        /// random half turn, so consecutive particles go to opposite half-circles. Speeds drop by
        /// size: small 3 to 3.75, medium 2.25 to 3, big 1.5 to 1.8. Lifetimes run from 60 to 65
        /// frames.
        /// </summary>
        public void ReturnEffect(Vector2 v2Origin, float fVirtualHeight)
        {
            Program.game.xSoundSystem.PlayCue("Throw_SwordGrab", xTransform.v2Pos);

            Random ran = CAS.RandomInVisual;

            float fMult = 3f;
            for (int i = 0; i < 5; i++)
            {
                SortedAnimated.SortedAnimatedEffects xType = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall;

                float r = ((float)Math.PI) * i + ((float)Math.PI) * (float)ran.NextDouble();
                Vector2 direction = Utility.RadiansToVector2(r);

                float f1or0 = (float)(ran.NextDouble());

                _Effect_MovingAnimated xEffay = Program.GetTheGame()._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(v2Origin, xType, direction * (1 + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.25f)*fMult, 60 + (int)(5f * f1or0), 10, 0.95f));
                xEffay.xRenderComponent.fVirtualHeight += fVirtualHeight;
                (xEffay.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = (1.3f);
            }

            for (int i = 0; i < 3; i++)
            {
                SortedAnimated.SortedAnimatedEffects xType = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium;

                float r = ((float)Math.PI) * i + ((float)Math.PI) * (float)ran.NextDouble();
                Vector2 direction = Utility.RadiansToVector2(r);

                float f1or0 = (float)(ran.NextDouble());

                _Effect_MovingAnimated xEffay = Program.GetTheGame()._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(v2Origin, xType, direction * (0.75f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.25f)*fMult, 60 + (int)(5f * f1or0), 10, 0.95f));
                xEffay.xRenderComponent.fVirtualHeight += fVirtualHeight;
                (xEffay.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = (1.3f);

            }

            for (int i = 0; i < 2; i++)
            {
                SortedAnimated.SortedAnimatedEffects xType = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig;

                float r = ((float)Math.PI) * i + ((float)Math.PI) * (float)ran.NextDouble();
                Vector2 direction = Utility.RadiansToVector2(r);

                float f1or0 = (float)(ran.NextDouble());

                _Effect_MovingAnimated xEffay = Program.GetTheGame()._EffectMaster_AddEffect(
                    new _Effect_MovingAnimated(v2Origin, xType, direction * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f)*fMult, 60 + (int)(5f * f1or0), 10, 0.95f));
                xEffay.xRenderComponent.fVirtualHeight += fVirtualHeight;
                (xEffay.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = (1.3f);
            }
        }

        public override void UpdatePosition()
        {
            this.xTransform.DoPush(1f);
        }

        /// <summary>
        /// Hits by the thrown weapon are forwarded to the owning player entity, so its own on-hit
        /// handling applies.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            (xSpellOwner as PlayerEntity).OnAttackHit(xAtColData, xBaseStats);
        }

        /// <summary>
        /// Teardown. It removes both hitboxes, enables the owner's two-handed use again, and ends
        /// any return-charge pose the owner is still in.
        /// </summary>
        public override void OnDestroy()
        {
            xAttackPhaseEnemy.UnregisterCurrent();
            xAttackPhaseEnvironment.UnregisterCurrent();

            if (xSpellOwner != null)
            {
                (xSpellOwner as PlayerEntity).bTwoHandDisabled = false;

                if (Utility.IsWithinRange((xSpellOwner as PlayerEntity).xRenderComponent.iActiveAnimation, 244, 247))
                {
                    // ExitReturnCharge may only defer if fewer than 12 frames were counted, so the
                    // exit pose is also set directly on the next line.
                    this.ExitReturnCharge(true);

                    (xSpellOwner as PlayerEntity).xRenderComponent.SwitchAnimation((ushort)(248 + (xSpellOwner as PlayerEntity).byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
            }

            if (xThrowMidAir != null)
            {
                xThrowMidAir.bToBeDestroyed = true;
            }

            if (xThrowAtEnd != null)
            {
                // The landed sprite only switches to its pick-up animation here; this method does
                // not flag it for destruction.
                xThrowAtEnd.xRenderComponent.AsAnimated().SwitchAnimation(1, Animation.CancelOptions.IgnoreIfPlaying);
            }
            base.OnDestroy();
        }
    }
}
