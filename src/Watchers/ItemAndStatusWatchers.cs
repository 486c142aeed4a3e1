/*
 * Each class is a Watcher that does its work in Update and ends itself by setting bToBeDestroyed.
 * The fertilizer, maracas and go-to watchers share one pattern: wait 20 updates, walk the player
 * to a point at 0.5 units per update, snap onto it, then run a scripted step. While they run, they
 * hold the global Program.game.xStolenInput and turn off xInput_Game.bRunInputAnimationUpdate, and
 * some also lock the player and turn off the Movement colliders. The rest watch a status effect
 * until it expires, keep an enemy disabled, spawn a sun shield once, drop thorns behind a walking
 * player, or animate rain under a plant's cloud.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;

namespace Watchers
{
    /// <summary>
    /// PreUpdate this when you cast something like Mana Fountain to trigger an action when statuseffect expires
    /// </summary>
    public class DoSomethingWhenStatusEffectExpires : Watcher
    {
        public PlayerView xView;
        public BaseStats.StatusEffectSource enStatusEffect;
        public DoSomethingWhenStatusEffectExpires(PlayerView xView, BaseStats.StatusEffectSource enStatusEffect)
        {
            this.xView = xView;
            this.enStatusEffect = enStatusEffect;
        }

        /// <summary>
        /// Reads the remaining duration on every update and ends once it is zero or less. Only the
        /// spell-speed badge source has an extra step: it detonates the orbit particle effect tied
        /// to that pin for this player.
        /// </summary>
        public override void Update()
        {
            if (xView.xEntity.xBaseStats.CheckDurationOnStatusEffect(enStatusEffect) <= 0)
            {
                if (enStatusEffect == BaseStats.StatusEffectSource.Badge_SPDWhenCastingSpell_ASPD)
                {
                    // The lookup can return null when no orbit effect is tied to this player and
                    // pin, so detonation is guarded.
                    var x = BadgeOrbitParticleEffectWatcher.GetAssociated(xView, PinCodex.PinType.CastingSpellIncreaseASPDAndCSPD);
                    if (null != x) x.Detonate();
                }

                this.bToBeDestroyed = true;
            }
        }
    }

	/// <summary>
	/// Sets the enemy's bCompleteDisable for up to iWakeIn updates. It clears the flag early if the
	/// enemy's HP falls below its value when the watcher was added.
	/// </summary>
	public class DisableEnemyForABit : Watcher
	{
        public Enemy xEn;
        public int iWakeIn;
        /// <summary>
        /// Snapshot taken in OnAdd, not in the constructor, so only damage taken after the watcher
        /// is added can wake the enemy.
        /// </summary>
        int iHPAtStart;
		public DisableEnemyForABit (
            Enemy xEn,
			int iWakeIn)
		{
            this.iWakeIn = iWakeIn;
            this.xEn = xEn;
		}

        public override void OnAdd()
        {
            iHPAtStart = xEn.xBaseStats.iHP;

            this.xEn.bCompleteDisable = true;
        }

		public override void Update()
		{
            // Counts down before the check, so iWakeIn 60 wakes on the 60th update, and 0 or a
            // negative value wakes on the first update.
            this.iWakeIn--;

            xEn.xRenderComponent.Update();
            // Only HP strictly below the snapshot wakes the enemy; healing above it does not.
            if (this.iWakeIn <= 0 || xEn.xBaseStats.iHP < iHPAtStart)
            {
                // I WOKE UP WITH HP LESS THAN WHEN I STARTED THE
                // WATCHER, MEANING SOMEONE HURT ME WHICH WILL WAKE ME UP
                xEn.bCompleteDisable = false;
                bToBeDestroyed = true;
            }
        }
	}

    /// <summary>
    /// A scripted fertilizer use on the named sprout "sproutF". The main character walks to v2GoTo
    /// and plays a throw sequence. At update 100 of that sequence the sprout grows, the item is
    /// consumed and the player is released.
    /// </summary>
    public class UseFertilizerWatcher : Watcher, ICanHazInput_ReleaseOnZone, ICanHazInput
    {
        public Vector2 v2GoTo;
        public PlayerView xView;

        /// <summary>
        /// iState 0 is the walk and iState 1 is the throw timeline; iCounter counts updates within
        /// the current state.
        /// </summary>
        int iState;
        int iCounter;

        public UseFertilizerWatcher(Vector2 v2GoTo)
        {
            this.v2GoTo = v2GoTo;
        }

        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
        }

        public override void OnAdd()
        {
            // Always uses the main character; no player is passed into this watcher.
            xView = Program.game.xGameSessionData.xMainCharacter;

            // Only non-clients take input and lock the player, and the final step undoes this
            // under the same check. On a client, OnAdd only removes the examine icon and turns off
            // the colliders.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Program.game.xStolenInput = this;
                Program.game.xInput_Game.bRunInputAnimationUpdate = false;
                xView.xEntity.EnterLockedState();
            }

            // The indexer throws if no entity is named "sproutF", and the cast throws if that
            // entity is not a PuzzleSprout.
            var xSprout = (PuzzleSprout)Program.game.xLevelMaster.dsxNamedEntities["sproutF"];
            xSprout.RemoveExamineIcon();

            // The Movement colliders stay off until the final step of the throw timeline turns
            // them back on.
            xView.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
        }

        public override void OnRemove()
        {
            // Only the animation flag is restored here; xStolenInput, the locked state and the
            // colliders are restored at the end of Update's timeline.
            Program.game.xInput_Game.bRunInputAnimationUpdate = true;
        }

        public override void Update()
        {
            // iCounter returns early while it is 1 through 19, so movement starts on the 20th
            // update.
            if (iState == 0)
            {
                iCounter++;
                if (iCounter < 20) return;

                float fSpeed = 0.5f;

                // Snaps when within one step: from 0.7 away the player moves to 0.2 away, then
                // snaps on the next update instead of overshooting.
                if (Vector2.Distance(xView.xEntity.xTransform.v2Pos, v2GoTo) <= fSpeed)
                {
                    iState++;
                    // Starting at -12 means the counter reaches 0, which starts the throw
                    // animation, on the 12th update after arrival.
                    iCounter = -12;

                    xView.xEntity.xTransform.SetBoth(v2GoTo);

                    xView.xEntity.xRenderComponent.SwitchAnimation(2, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    var v2 = Utility.Normalize(v2GoTo - xView.xEntity.xTransform.v2Pos);

                    xView.xEntity.xTransform.v2Pos += v2 * fSpeed;

                    // Walk animation ids are 4 plus the direction index that the utility gives for
                    // the movement vector.
                    xView.xEntity.xRenderComponent.SwitchAnimation((ushort)(4 +
                        Utility.ConvertV2DirectionToClosestAnimationDirection(v2)),
                        Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            else if (iState == 1)
            {
                iCounter++;

                // The timeline counts from arrival: throw animation at 0, sound and fertilizer
                // sprites at 11, animation 84 at 60, and growth and release at 100.
                if (iCounter == 0)
                {
                    xView.xEntity.xRenderComponent.SwitchAnimation(83, Animation.CancelOptions.IgnoreIfPlaying);
                }
                if (iCounter == 11)
                {
                    Program.game.xSoundSystem.PlayCue("SproutGrow_ThrowFertilizer", xView.xEntity.xTransform);


                    {
                        // The two blocks differ only in texture and in virtual height, which is 4
                        // above the player for Front and 4 below for Back. Both start 3 units left
                        // of the target and drift with velocity (-0.3, 0.1).
                        float fProgress = 0.3f;
                        var v2GoFrom = v2GoTo + new Vector2(-3, 0);

                        var xTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Heroes/ItemUse/Fertilizer/Front");

                        var xFront = new Animation(0, 0, xTexture, new Vector2(19, 42),
                            4, // Frames
                            30, // MsPerFrame
                            23, 42, 0, 0, 30, Animation.LoopSettings.NoLoop, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 8), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, 0)));
                        xFront.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;

                        var xSpr = _Effect_MovingAnimated.CreateChameleon(v2GoFrom, xFront, new Vector2(-fProgress, 0.1f), 120,
                            0, new Vector2(1, 1), RenderMaster.SubRenderLayer.Unregistered);
                        Program.game._EffectMaster_AddEffect(xSpr);
                        // Set after the effect is added, so this height is the last value written.
                        xSpr.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight + 4;
                    }
                    {
                        float fProgress = 0.3f;
                        var v2GoFrom = v2GoTo + new Vector2(-3, 0);

                        var xTexture = CAS.RegionContent.Load<Texture2D>("Sprites/Heroes/ItemUse/Fertilizer/Back");

                        var xFront = new Animation(0, 0, xTexture, new Vector2(19, 42),
                            4, // Frames
                            30, // MsPerFrame
                            23, 42, 0, 0, 30, Animation.LoopSettings.NoLoop, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 8), new AnimInsEvent(AnimInsEvent.EventType.PlaySound, 0)));
                        xFront.enSpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;

                        var xSpr = _Effect_MovingAnimated.CreateChameleon(v2GoFrom, xFront, new Vector2(-fProgress, 0.1f), 120,
                            0, new Vector2(1, 1), RenderMaster.SubRenderLayer.Unregistered);
                        Program.game._EffectMaster_AddEffect(xSpr);
                        // 4 below the player, against 4 above for the Front sprite.
                        xSpr.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight - 4;
                    }
                }
                if (iCounter == 60)
                {

                    xView.xEntity.xRenderComponent.SwitchAnimation(84, Animation.CancelOptions.IgnoreIfPlaying);
                }
                if (iCounter == 100)
                {
                    var xSprout = (PuzzleSprout)Program.game.xLevelMaster.dsxNamedEntities["sproutF"];
                    xSprout.GrowUp();

                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Consuming the item, clearing the cutscene flag and unlocking all run
                        // under the same non-client check as the locking in OnAdd.
                        CAS.LocalPlayer.xInventory.RemoveItem(ItemCodex.ItemTypes._KeyItem_Fertilizer, 1);
                        Program.game.xCutsceneMaster.bInCutscene = false;
                        xView.xEntity.ExitLockedState();
                    }
                    // xStolenInput is cleared on every role, although only non-clients assigned
                    // it.
                    Program.game.xStolenInput = null;
                    // Only a flag: the lines after it still run in this update.
                    this.bToBeDestroyed = true;
                    xView.xEntity.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);

                    Program.game.xInput_Game.bRunInputAnimationUpdate = true;
                }

            }
        }
    }

    /// <summary>
    /// Walks the given player to v2GoTo after a 20-update wait and switches to animation 0 on
    /// arrival. It does not lock the player or change colliders.
    /// </summary>
    public class GetMaracasDancedOnWatcher : Watcher, ICanHazInput_ReleaseOnZone, ICanHazInput
    {
        public Vector2 v2GoTo;
        public PlayerView xView;

        int iState;
        int iCounter;

        public GetMaracasDancedOnWatcher(PlayerView xPlayer, Vector2 v2GoTo)
        {
            this.xView = xPlayer;
            this.v2GoTo = v2GoTo;
        }

        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
        }

        public override void OnAdd()
        {
            // Reference comparison: input is taken only when the watched player is the local one,
            // and OnRemove releases it under the same check.
            if (xView == CAS.LocalPlayer)
            {
                Program.game.xStolenInput = this;
                Program.game.xInput_Game.bRunInputAnimationUpdate = false;
            }
        }

        public override void OnRemove()
        {
            if (xView == CAS.LocalPlayer)
            {
                Program.game.xStolenInput = null;
                Program.game.xInput_Game.bRunInputAnimationUpdate = true;
            }
        }

        public override void Update()
        {
            if (iState == 0)
            {
                iCounter++;
                if (iCounter < 20) return;

                float fSpeed = 0.5f;

                if (Vector2.Distance(xView.xEntity.xTransform.v2Pos, v2GoTo) <= fSpeed)
                {
                    iState++;
                    // In state 1 the counter only increments; this class never sets bToBeDestroyed
                    // itself.
                    iCounter = 0;

                    xView.xEntity.xTransform.SetBoth(v2GoTo);

                    xView.xEntity.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    var v2 = Utility.Normalize(v2GoTo - xView.xEntity.xTransform.v2Pos);

                    xView.xEntity.xTransform.v2Pos += v2 * fSpeed;

                    xView.xEntity.xRenderComponent.SwitchAnimation((ushort)(4 +
                        Utility.ConvertV2DirectionToClosestAnimationDirection(v2)),
                        Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            else if (iState == 1)
            {
                iCounter++;
            }
        }
    }

    /// <summary>
    /// A one-shot watcher that ends on its first Update whether or not it spawns a sun.
    /// </summary>
    public class InstantiateSunShieldAfterLevelLoad : Watcher
    {
        public PlayerView xOwner;

        public InstantiateSunShieldAfterLevelLoad(PlayerView xOwner)
        {
            this.xOwner = xOwner;
        }

        public override void Update()
        {
            // Guards against work if the watcher was already flagged before this update.
            if (this.bToBeDestroyed) return;

            // Spawns only when the owner has no active sun, so a duplicate is not created.
            if (_Spells_SunShieldSun.GetActiveInstanceOfPlayer(xOwner) == null)
            {
                var fDistFromPlayer = 30f;
                // The distance of 30 is passed to the spawn call and also written to the
                // instance's field afterwards.
                var xInstance = (_Spells_SunShieldSun)Program.game._EntityMaster_AddSpellInstance(
                    SpellCodex.SpellTypes._Spell_SunShieldSun, xOwner.xEntity, Vector2.Zero, false,
                    xOwner.xEntity.byPlayerNumberOnServer, fDistFromPlayer, 1);

                xInstance.xOwningPlayer = xOwner;

                xInstance.fDistanceFromPlayer = fDistFromPlayer;
                // Damage is an int copied at spawn time, so later changes to iHybridATK50 do not
                // reach this sun.
                xInstance.xAttackPhase.xStats.iBaseDamage = xOwner.xEntity.xBaseStats.iHybridATK50;
            }

            bToBeDestroyed = true;
        }
    }

    /// <summary>
    /// While the owner has the ThornMane effect equipped, it lays a thorn every fDiff units of
    /// travel along the owner's path. The spawn point trails behind the owner.
    /// </summary>
    public class WearingThornManeWatcher : Watcher
    {
        public PlayerView xOwner;
        /// <summary>
        /// Trailing point: each thorn spawns here, then the point moves fDiff toward the owner.
        /// </summary>
        public Vector2 v2SpawnNextThornHere;
        /// <summary>
        /// Holds thorn spawning for a few updates after a cutscene.
        /// </summary>
        int iCutsceneCooldown;

        public WearingThornManeWatcher(PlayerView xOwner)
        {
            this.xOwner = xOwner;
            this.v2SpawnNextThornHere = xOwner.xEntity.xTransform.v2Pos;
        }

        /// <summary>
        /// Creates a dig animation for display plus a temporary circular damage spell at v2Pos.
        /// That spell has a radius-4 enemy phase and a radius-8 environment phase, and on a server
        /// the spawn is also sent over the network.
        /// </summary>
        public static void CreateThorn(Vector2 v2Pos, PlayerView xOwner)
        {
            var dsx = new System.Collections.Generic.Dictionary<ushort, Animation>();
            // Animation 0 freezes at frame 5 for 10, then at its end requests animation 1.
            dsx[0] = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Wormy/Dig/Dig"), new Vector2(10, 12), 4, 7, 21, 18, 0, 0, 17, Animation.LoopSettings.NoLoop, Animation.CancelOptions.IgnoreIfPlaying, false, false,
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, 5), new AnimInsEvent(AnimInsEvent.EventType.FreezeFrame, 10)),
                new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtEnd), new AnimInsEvent(AnimInsEvent.EventType.PlayAnimation, 1))
                );

            var xInstance = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, 0, dsx));
            xInstance.xRenderComponent.fVirtualHeight = xOwner.xEntity.xRenderComponent.fVirtualHeight;

            // Non-graphics
            var xSpell = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddTemporarySpellInstance(
                    SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularDamage, xOwner.xEntity, v2Pos);
            // Retargets the player phase so it hits Enemies instead of Players, DynamicEnvironment
            // or Neutrals. Its first collider takes the owner's current layer bits and a radius of
            // 4.
            xSpell.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Players);
            xSpell.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.DynamicEnvironment);
            xSpell.xAttackPhasePlayer.lenLayers.Remove(Collider.ColliderLayers.Neutrals);
            xSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Enemies);
            xSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            (xSpell.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 4;

            var xPhase = new AttackPhase(xOwner.xEntity);
            // Environment damage uses a separate phase centred on v2Pos, with radius 8. The
            // enemy-hitting collider uses radius 4.
            xPhase.AddCollider(new SphereCollider(8, v2Pos + Vector2.Zero, 0, xOwner.xEntity));
            xPhase.lxCurrentColliders[0].ibitLayers = xOwner.xEntity.xCollisionComponent.ibitCurrentColliderLayer;
            xPhase.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
            // Replaces the spell's environment phase with the radius-8 phase built above.
            xSpell.xAttackPhaseEnvironment = xPhase;

            // iDelay 8 and iExistFor 22 are the spell's two timing values.
            xSpell.iDelay = 8;
            xSpell.iExistFor = 22;

            // A quarter of iHybridATK50 with integer division: for example, 50 gives 12.
            xSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xEntity.xBaseStats.iHybridATK50 / 4;
            xSpell.xAttackPhasePlayer.xStats.iBreakingPower = -1;

            // The server sends the owner's player number and the thorn position. Receivers must
            // read the fields in the order written: the leading byte, the request id, the player
            // number, X, then Y.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xMsg = Program.game._Network_CreateMessage();
                xMsg.Write((byte)0xFD);
                xMsg.Write((byte)MessageCodex.exGenericRequests.PlayGenericEntityRelatedNetworkedAnimation);
                xMsg.Write(xOwner.xEntity.byPlayerNumberOnServer);

                xMsg.Write(v2Pos.X);
                xMsg.Write(v2Pos.Y);

                Program.game._Network_SendMessage(xMsg, SequenceChannel.PlayerStuff_7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
            }
        }

        /// <summary>
        /// When a second ThornMane watcher for the same owner is added, the new one is flagged, so
        /// the existing one stays.
        /// </summary>
        public override void CheckConflict(Watcher xWatcherToAdd)
        {
            if (xWatcherToAdd is WearingThornManeWatcher &&
                (xWatcherToAdd as WearingThornManeWatcher).xOwner == xOwner)
                xWatcherToAdd.bToBeDestroyed = true;
        }

        public override void OnAdd()
        {
            // Subscribed here and unsubscribed in OnRemove.
            xOwner.xEntity.HardRelocateEvent += new PlayerEntity.GenericPlayerEvent(OnPlayerRelocate);
        }

        public void OnPlayerRelocate(PlayerEntity xEntity, EventArgs args)
        {
            // After a hard relocation the trail restarts at the new position, so no thorns are
            // laid across the jump.
            v2SpawnNextThornHere = xOwner.xEntity.xTransform.v2Pos;
        }

        public override void Update()
        {
            // Only flags the watcher: the rest of this update still runs and can still spawn one
            // thorn.
            if (!xOwner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect._Unique_ThornMane))
                this.bToBeDestroyed = true;

            // The cooldown is held at 4 during a cutscene. The post-decrement test fails at 4, 3,
            // 2, 1 and 0 is accepted, so the first four unlocked updates afterwards are skipped.
            if (Program.game.xCutsceneMaster.bInCutscene)
                iCutsceneCooldown = 4;

            // Because of &&, the cooldown is not decremented while the owner is locked. In that
            // case, and while the cooldown runs, the else branch keeps pulling the spawn point
            // onto the owner.
            if (!xOwner.xEntity.bInLockedState && iCutsceneCooldown-- <= 0)
            {
                float fDiff = SpellVariable.Get(SpellVariable.Handle.Equipment_ThornMane_DistanceToTravelForSpike);

                float fDistanceFromPlayer = Vector2.Distance(v2SpawnNextThornHere, xOwner.xEntity.xTransform.v2Pos);

                // A gap over 640 is treated as a jump: the trail resets instead of laying a long
                // row of thorns.
                if (fDistanceFromPlayer > 640)
                {
                    v2SpawnNextThornHere = xOwner.xEntity.xTransform.v2Pos;
                }
                else if (fDistanceFromPlayer > fDiff)
                {
                    CreateThorn(v2SpawnNextThornHere, xOwner);
                    // At most one thorn per update. With fDiff 20 and a gap of 50, one thorn
                    // spawns, the point moves 20 closer, and the remaining gap of about 30 is
                    // handled in later updates.
                    v2SpawnNextThornHere += Utility.Normalize(xOwner.xEntity.xTransform.v2Pos - v2SpawnNextThornHere) * fDiff;
                }
            }
            else
                v2SpawnNextThornHere = xOwner.xEntity.xTransform.v2Pos;
        }

        public override void OnRemove()
        {
            xOwner.xEntity.HardRelocateEvent -= new PlayerEntity.GenericPlayerEvent(OnPlayerRelocate);
        }
    }

    /// <summary>
    /// Walks a player to v2GoTo after a 20-update wait, optionally switches animation, then calls
    /// delFunc. The call happens on arrival or iDelayBeforeMethodRun updates later. The player is
    /// locked and the Movement colliders are off from OnAdd to OnRemove.
    /// </summary>
    public class PlayerGoToThenRunMethod : Watcher, ICanHazInput_ReleaseOnZone, ICanHazInput
    {
        public Vector2 v2GoTo;
        public PlayerView xView;
        /// <summary>
        /// ushort.MaxValue marks no end animation; the first constructor uses this value.
        /// </summary>
        public ushort iRunAnimationAtEnd;
        /// <summary>
        /// Measured in updates after arrival; 0 calls delFunc on the arrival update itself.
        /// </summary>
        public int iDelayBeforeMethodRun;

        int iState;
        int iCounter;

        Utility.BaseFunction delFunc;

        public PlayerGoToThenRunMethod(PlayerView xPlayer, Vector2 v2GoTo, Utility.BaseFunction delFunc)
        {
            this.xView = xPlayer;
            this.v2GoTo = v2GoTo;
            this.delFunc = delFunc;
            this.iRunAnimationAtEnd = ushort.MaxValue;
        }

        public PlayerGoToThenRunMethod(PlayerView xPlayer, Vector2 v2GoTo, Utility.BaseFunction delFunc,
            ushort iRunAnimationAtEnd, int iDelayBeforeMethodRun = 0)
        {
            this.xView = xPlayer;
            this.v2GoTo = v2GoTo;
            this.delFunc = delFunc;
            this.iRunAnimationAtEnd = iRunAnimationAtEnd;
            this.iDelayBeforeMethodRun = iDelayBeforeMethodRun;
        }

        public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput)
        {
        }

        public override void OnAdd()
        {
            if (xView == CAS.LocalPlayer)
            {
                Program.game.xStolenInput = this;
            }
            // The animation flag and the lock apply to any player, but xStolenInput is taken only
            // for the local one.
            Program.game.xInput_Game.bRunInputAnimationUpdate = false;

            xView.xEntity.EnterLockedState();
            xView.xEntity.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
        }

        public override void OnRemove()
        {
            // Undoes every change made in OnAdd, with the same local-player check for
            // xStolenInput.
            xView.xEntity.ExitLockedState();

            Program.game.xInput_Game.bRunInputAnimationUpdate = true;
            if (xView == CAS.LocalPlayer)
            {
                Program.game.xStolenInput = null;
            }

            xView.xEntity.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
        }

        public override void Update()
        {
            if (iState == 0)
            {
                iCounter++;
                if (iCounter < 20) return;

                float fSpeed = 0.5f;

                if (Vector2.Distance(xView.xEntity.xTransform.v2Pos, v2GoTo) <= fSpeed)
                {
                    iState++;
                    // The counter restarts so the delay counts from arrival: a delay of 30 calls
                    // delFunc on the 30th update after arrival.
                    iCounter = 0;

                    xView.xEntity.xTransform.SetBoth(v2GoTo);

                    if (iRunAnimationAtEnd < ushort.MaxValue)
                    {
                        xView.xEntity.xRenderComponent.SwitchAnimation(iRunAnimationAtEnd, Animation.CancelOptions.IgnoreIfPlaying);
                    }

                    // With a nonzero delay, state 1 counts up from 1 until it matches. A negative
                    // delay is never matched, so delFunc is not called.
                    if (iDelayBeforeMethodRun == 0)
                    {
                        delFunc();
                        this.bToBeDestroyed = true;
                    }
                }
                else
                {
                    var v2 = Utility.Normalize(v2GoTo - xView.xEntity.xTransform.v2Pos);

                    xView.xEntity.xTransform.v2Pos += v2 * fSpeed;

                    xView.xEntity.xRenderComponent.SwitchAnimation((ushort)(4 +
                        Utility.ConvertV2DirectionToClosestAnimationDirection(v2)),
                        Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            else if (iState == 1)
            {
                iCounter++;

                if (iCounter == iDelayBeforeMethodRun)
                {
                    delFunc();
                    this.bToBeDestroyed = true;
                }
            }
        }
    }

    /// <summary>
    /// Every iRainDropEvery updates it spawns a light-gray streak at a random point around the
    /// plant, starting at the cloud's render offset. Each streak moves down 1 per update until its
    /// offset Y reaches iRainHitGroundAt, where it becomes a water ring and is removed.
    /// </summary>
    public class RainingCloudWatcher : Watcher
    {
        public Housing_GrowingPlant xPlant;

        public List<SortedAnimated> lxRainDrops = new List<SortedAnimated>();

        /// <summary>
        /// Size of the box around the plant in which drops spawn.
        /// </summary>
        int iWidth, iHeight;

        int iCounter;
        int iRainDropEvery = 20;

        float fDropCircleAlpha = 0.5f;
        float fDropCircleScale = 0.75f;
        /// <summary>
        /// Render offset Y at which a falling drop turns into a ring.
        /// </summary>
        public int iRainHitGroundAt;

        /// <summary>
        /// Sets defaults, then per-plant overrides chosen by the owner item's type. The
        /// constructor's 24 replaces the field initializer's 20, and only PowerFlower changes the
        /// rate, to every 12 updates.
        /// </summary>
        public RainingCloudWatcher(Housing_GrowingPlant xPlant)
        {
            this.xPlant = xPlant;

            this.iWidth = 6;
            this.iHeight = 4;
            this.iRainDropEvery = 24;
            this.fDropCircleAlpha = 0.5f;
            this.fDropCircleScale = 0.75f;
            this.iRainHitGroundAt = 2;

            if (xPlant.xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_PowerFlower)
            {
                iRainHitGroundAt = 30;
                this.iWidth = 25;
                this.iHeight = 18;
                this.iRainDropEvery = 12;
                this.fDropCircleAlpha = 0.85f;
                this.fDropCircleScale = 1;
            }
            else if (xPlant.xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_SmallStuff_UnGrownPlant_OneHandWeaponPlant)
            {
                this.iWidth = 4;
                this.iHeight = 3;
                fDropCircleScale = 0.6f;
                fDropCircleAlpha = 0.4f;
                iRainHitGroundAt = -3;
            }
            else if (xPlant.xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_Halloweed ||
                xPlant.xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_Bloomo)
            {
                this.iRainHitGroundAt = -1;
                iWidth = 12;
            }
            else if (xPlant.xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_MotherPlant)
            {
                this.iRainHitGroundAt = 12;
                this.iWidth = 16;
                this.iHeight = 10;
            }
            else if (xPlant.xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_Moss)
            {
                this.iRainHitGroundAt = 1;
                this.iWidth = 12;
                this.iHeight = 6;
            }
            else if (xPlant.xOwnerItem.enType == ItemCodex.ItemTypes._Furniture_BigStuff_UnGrownPlant_PoisonFlower)
            {
                iRainHitGroundAt = 9;
                this.iWidth = 14;
                this.iHeight = 12;
            }
        }

        public override void OnAdd()
        {

        }

        public override void Update()
        {
            iCounter++;

            // Fires on multiples of the interval: with 24 that is the 24th, 48th and later
            // updates.
            if (iCounter % iRainDropEvery == 0)
            {
                // Next is upper-exclusive and iWidth/2 uses integer division: a width of 6 gives
                // -3 to 2, and 25 gives -12 to 12.
                Vector2 v2 = xPlant.xTransform.v2Pos + new Vector2(
                -(iWidth / 2) + CAS.RandomInVisual.Next(iWidth)
                , -(iHeight / 2) + CAS.RandomInVisual.Next(iHeight));

                var xInstance = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2,
                    new Animation(0, 2, RenderMaster.txNoTex, new Vector2(0, 0), 4, 1, 1, 1, 0, 0, 9, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true)));


                // Drops start at the cloud's offset: if that offset Y were -40 and the landing
                // value 2, a drop would fall for 42 updates.
                xInstance.xRenderComponent.v2OffsetRenderPos = xPlant.xCloud.xRenderComponent.v2OffsetRenderPos;

                xInstance.xRenderComponent.v2Scale = new Vector2(1f, 3f);

                xInstance.xRenderComponent.fVirtualHeight = 10;
                xInstance.xRenderComponent.cColor = Color.LightGray;


                lxRainDrops.Add(xInstance);
            }

            for (int i = 0; i < lxRainDrops.Count; i++)
            {
                // Only the render offset changes; the world position stays fixed, so the ring
                // appears at the drop's spawn point.
                lxRainDrops[i].xRenderComponent.v2OffsetRenderPos.Y += 1;

                if (lxRainDrops[i].xRenderComponent.v2OffsetRenderPos.Y >= iRainHitGroundAt)
                {
                    // Create the water drop effect at the exact position
                    var xCircle = Program.game._EffectMaster_AddEffect((
                        new SortedAnimated(lxRainDrops[i].xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.WaterLeafRings,
                        RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
                    // The ring uses the drop's offset and sits 2 below it in virtual height. Its
                    // scale is (0.8, 0.4) times fDropCircleScale: with 0.75 that is (0.6, 0.3).
                    xCircle.xRenderComponent.v2OffsetRenderPos = lxRainDrops[i].xRenderComponent.v2OffsetRenderPos;
                    xCircle.xRenderComponent.fVirtualHeight = lxRainDrops[i].xRenderComponent.fVirtualHeight - 2;
                    xCircle.xRenderComponent.AsAnimated().fPersistentTimeWarp = 3;
                    xCircle.xRenderComponent.v2Scale = new Vector2(0.8f, 0.4f) * fDropCircleScale;
                    xCircle.xRenderComponent.fAlpha = fDropCircleAlpha;

                    // Destroy the rain drop
                    lxRainDrops[i].bToBeDestroyed = true;

                    // Decrementing i after removal keeps the next element from being skipped.
                    lxRainDrops.RemoveAt(i--);
                }
            }
        }

        public override void OnRemove()
        {
            // Flags every drop still falling; rings already spawned are not tracked and run their
            // own course.
            for (int i = 0; i < lxRainDrops.Count; i++)
            {
                lxRainDrops[i].bToBeDestroyed = true;
            }
        }
    }
}
