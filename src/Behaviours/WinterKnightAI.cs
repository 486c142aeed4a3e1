/*
 * Runs one enemy's combat behaviour as a per-update state machine. OnUpdate advances iCounter and
 * branches on bInShieldMode, enCurrentAction and the sSubAction string to search for a target,
 * choose a side of the target to approach from, walk toward an offset point and start attacks.
 * Non-client instances decide targets and actions and push them to clients as advanced network
 * messages (type 0 for the target, type 1 for the action) and as numbered client instructions (0
 * kill, 1 and 2 shield on and off, 3 frost patch), which clients replay locally. The hit and
 * timeout paths set iCounter negative so that the "Wait" substate holds all logic until the
 * counter climbs back to zero. Kill is guarded by bGonnaDie so the death scatter runs once.
 */
using System;
using Microsoft.Xna.Framework;

namespace Behaviours
{
    public class WinterKnightAI : EnemyBehaviour
    {
        
        //Represents the current action in terms of combat
        public Action enCurrentAction;
        //This represents the time since the action started
        private int iCounter;
        /// <summary>
        /// Decremented on every OnUpdate call, including after death, and set to 20000 by Kill.
        /// </summary>
        private int iNextHardUpdate;
        /// <summary>
        /// Radius for target search and taunt acceptance. It is 400 by default and 1000 in
        /// rogue-like mode or after MakeAgressive. A locked target is dropped once it is at least
        /// 1.6 times this far away, which is 640 or 1600.
        /// </summary>
        public float fAggroDistance;
        /// <summary>
        /// Chooses which of the two large branches OnUpdate runs. EnterShieldMode sets it and
        /// ExitShieldMode clears it.
        /// </summary>
        public bool bInShieldMode;
        /// <summary>
        /// Zero when idle. A shield break sets it to 1, and OnUpdate then advances it once per
        /// update while in "Wait", pushing the knight backwards until it reaches 50 and resets to
        /// zero.
        /// </summary>
        private int iShieldBreakCounter;
        SoG.Item xTargetItem;
        /// <summary>
        /// Normalized walking direction applied each update in ClosingIn. Kill overwrites it with
        /// the death fly vector, and it is zeroed when hit unless the knight is already dying.
        /// </summary>
        private Vector2 v2RandMoveDir;
        /// <summary>
        /// Set only by Kill. It makes later Kill calls return at once and makes OnUpdate stop right
        /// after advancing its two counters.
        /// </summary>
        private bool bGonnaDie;
        private int iCurrentSpeed;
        /// <summary>
        /// When true, the elite attack leaves no frost patches and no slippery surface.
        /// </summary>
        public bool bDojoVersion;
        /// <summary>
        /// HP fraction (iHP / iMaxHP) recorded when the shield was last raised. It starts at 1.1,
        /// so the first automatic shield needs HP below 0.85 of max, for example below 850 of 1000.
        /// </summary>
        private float fLastShieldAt;
        /// <summary>
        /// Side of the target to approach from, a direction code 0 to 3 as passed to
        /// AnimationDirectionToVector2. The value 4 means no side is chosen, and the next ClosingIn
        /// update picks one.
        /// </summary>
        public byte byEngageDir;
        /// <summary>
        /// Set by a strong unshielded hit and cleared by EnterShieldMode. Automatic shield re-entry
        /// requires it, so the shield cannot come back up until the knight has been hit outside it.
        /// </summary>
        private bool bHasBeenHitOutsideOfShield;

        /// <summary>
        /// Substate string. "Wait" blocks OnUpdate until iCounter reaches 0. "Attacking" holds
        /// until the attack animation has ended. An empty string means normal pursuit. Clients
        /// receive it through type 1 messages.
        /// </summary>
        public string sSubAction;

        /// <summary>
        /// Starts with iCounter at -60, so the knight begins in "Wait" and does nothing for its
        /// first 60 updates. The engage side starts as 4, meaning none is chosen yet.
        /// </summary>
        public WinterKnightAI(SoG.Enemy xEnemy)
            : base()
        {
            xOwner = xEnemy;
            sSubAction = "Wait";
            v2RandMoveDir = Vector2.Zero;
            byEngageDir = 4;
            fLastShieldAt = 1.1f;
            this.iCounter = -60;
            fAggroDistance = 400;
            if (SoG.Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
            {
                this.fAggroDistance = 1000;
            }
        }

        /// <summary>
        /// Widens the aggro radius to the same 1000 used in rogue-like mode. This also widens the
        /// drop-off distance to 1600.
        /// </summary>
        public override void MakeAgressive()
        {
            this.fAggroDistance = 1000;
        }

        /// <summary>
        /// Locks on immediately after the base handling. UpdateTarget will also keep preferring the
        /// taunt source while it stays within fAggroDistance.
        /// </summary>
        public override void OnTaunted(SoG.WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            this.xPlayerLockedOnto = xTauntSource;
        }

        /// <summary>
        /// Only non-clients compute the death. The fly vector points from the killer to this knight
        /// and is scaled by the killing attack's damage modifier, capped at 2. For example, a
        /// killer directly to the left with modifier 3 gives (2, 0). Kill runs locally, and
        /// instruction 0 carries the same X and Y so that clients run Kill with an identical
        /// vector.
        /// </summary>
        public override void OnDeathOverride(SoG.AttackPhase xKillingAP)
        {
            if (SoG.Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2FlyDir = SoG.Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fMod = xKillingAP.xStats.fDamageModifier;
                if (fMod > 2)
                    fMod = 2;
                v2FlyDir *= fMod;
                Kill(v2FlyDir);
                SendClientInstruction(0, v2FlyDir.X, v2FlyDir.Y);
            }
        }   

        /// <summary>
        /// Sets the enemy up as a corpse and spawns six flying part effects, each thrown along the
        /// fly vector with its own random spread. The bGonnaDie guard keeps a client that receives
        /// instruction 0 after a local call from scattering parts twice.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie)
                return;

            this.xOwner.ComboEnd(20);
            this.iNextHardUpdate = 20000;

            // Picks one of two death animations by the horizontal sign of the fly vector. A vector
            // with X exactly 0 uses the second one.
            if (v2FlyDir.X < 0)
                this.xOwner.xRenderComponent.SwitchAnimation(10002, SoG.Animation.CancelOptions.IgnoreIfPlaying);
            else
                this.xOwner.xRenderComponent.SwitchAnimation(10003, SoG.Animation.CancelOptions.IgnoreIfPlaying);

            // Combat colliders are switched off so the corpse can neither hit nor be hit. Movement
            // colliders become ghosts so it no longer blocks anything.
            this.xOwner.xCollisionComponent.DeactivateGroup(SoG.CollisionComponent.ColliderGroup.Combat);
            this.xOwner.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);

            this.v2RandMoveDir = v2FlyDir;
            this.xOwner.xAttackPhase.CancelPhase();

            // Stops server animation and position sync so the local death animation and position
            // are not overwritten. The enemy is then flagged for destruction.
            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;
            this.bGonnaDie = true;
            this.xOwner.bToBeDestroyed = true;
            SoG.Program.GetTheGame().xSoundSystem.PlayCue("Knight_Death", this.xOwner, false, false);

            // Body part: the fly vector is rotated by a random angle in [-0.2, 0.2) and scaled by
            // a random factor in [0.5, 1.5). A fly vector of length 2 therefore throws the body at
            // a length between 1 and 3.
            Vector2 v2SendDir = v2FlyDir;
            float theta = (-.2f + (float)SoG.CAS.RandomInVisual.NextDouble() * (.4f));
            v2SendDir = SoG.Utility.RotateDirectionVector(v2SendDir, theta);
            v2SendDir *= 0.5f + (float)SoG.CAS.RandomInVisual.NextDouble();
            SoG._Effect_MovingAnimatedWithCollision _effect = SoG.Program.game._EffectMaster_AddEffect(
                 new SoG._Effect_MovingAnimatedWithCollision(this.xOwner.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_WinterKnight_DeathBody, v2SendDir, 120, 0, .98f));
            // Each part gets a small ghost movement sphere, radius 3 for the body, on the owner's
            // current collider layer, so it interacts with the same layer the knight was on.
            _effect.xCollisionComponent.AddMovementCollider(new SoG.SphereCollider(3, Vector2.Zero, _effect.xRenderComponent.xTransform, 0, _effect));
            _effect.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            _effect.xCollisionComponent.ChangeColliderLayer(this.xOwner.xCollisionComponent.ibitCurrentColliderLayer);


            // Head and both pads use a wider spread: an angle in [-0.5, 0.5) and speed factor in
            // [0.5, 2.0). Their collider radii are 5, 2 and 2.
            v2SendDir = v2FlyDir;
            theta = (-.5f + (float)SoG.CAS.RandomInVisual.NextDouble() * (1f));
            v2SendDir = SoG.Utility.RotateDirectionVector(v2SendDir, theta);
            v2SendDir *= 0.5f + ((float)SoG.CAS.RandomInVisual.NextDouble() * 1.5f);
            _effect = SoG.Program.game._EffectMaster_AddEffect(
                new SoG._Effect_MovingAnimatedWithCollision(this.xOwner.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_WinterKnight_DeathHead, v2SendDir, 120, 0, .98f));
            _effect.xCollisionComponent.AddMovementCollider(new SoG.SphereCollider(5, Vector2.Zero, _effect.xRenderComponent.xTransform, 0, _effect));
            _effect.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            _effect.xCollisionComponent.ChangeColliderLayer(this.xOwner.xCollisionComponent.ibitCurrentColliderLayer);

            v2SendDir = v2FlyDir;
            theta = (-.5f + (float)SoG.CAS.RandomInVisual.NextDouble() * (1f));
            v2SendDir = SoG.Utility.RotateDirectionVector(v2SendDir, theta);
            v2SendDir *= 0.5f + ((float)SoG.CAS.RandomInVisual.NextDouble() * 1.5f);
            _effect = SoG.Program.game._EffectMaster_AddEffect(
                new SoG._Effect_MovingAnimatedWithCollision(this.xOwner.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_WinterKnight_DeathLeftPad, v2SendDir, 120, 0, .98f));
            _effect.xCollisionComponent.AddMovementCollider(new SoG.SphereCollider(2, Vector2.Zero, _effect.xRenderComponent.xTransform, 0, _effect));
            _effect.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            _effect.xCollisionComponent.ChangeColliderLayer(this.xOwner.xCollisionComponent.ibitCurrentColliderLayer);

            v2SendDir = v2FlyDir;
            theta = (-.5f + (float)SoG.CAS.RandomInVisual.NextDouble() * (1f));
            v2SendDir = SoG.Utility.RotateDirectionVector(v2SendDir, theta);
            v2SendDir *= 0.5f + ((float)SoG.CAS.RandomInVisual.NextDouble() * 1.5f);
            _effect = SoG.Program.game._EffectMaster_AddEffect(
                new SoG._Effect_MovingAnimatedWithCollision(this.xOwner.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_WinterKnight_DeathRightPad, v2SendDir, 120, 0, .98f));
            _effect.xCollisionComponent.AddMovementCollider(new SoG.SphereCollider(2, Vector2.Zero, _effect.xRenderComponent.xTransform, 0, _effect));
            _effect.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            _effect.xCollisionComponent.ChangeColliderLayer(this.xOwner.xCollisionComponent.ibitCurrentColliderLayer);


            // Shield and weapon scatter widest, with an angle in [-1, 1) and speed factor in [0.3,
            // 1.5). Their effects take 0.96 in place of the 0.98 passed for the other parts.
            v2SendDir = v2FlyDir;
            theta = (-1f + (float)SoG.CAS.RandomInVisual.NextDouble() * (2f));
            v2SendDir = SoG.Utility.RotateDirectionVector(v2SendDir, theta);
            v2SendDir *= 0.3f + ((float)SoG.CAS.RandomInVisual.NextDouble() * 1.2f);
            _effect = SoG.Program.game._EffectMaster_AddEffect(
                new SoG._Effect_MovingAnimatedWithCollision(this.xOwner.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_WinterKnight_DeathShield, v2SendDir, 120, 0, .96f));
            _effect.xCollisionComponent.AddMovementCollider(new SoG.SphereCollider(5, Vector2.Zero, _effect.xRenderComponent.xTransform, 0, _effect));
            _effect.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            _effect.xCollisionComponent.ChangeColliderLayer(this.xOwner.xCollisionComponent.ibitCurrentColliderLayer);


            v2SendDir = v2FlyDir;
            theta = (-1f + (float)SoG.CAS.RandomInVisual.NextDouble() * (2f));
            v2SendDir = SoG.Utility.RotateDirectionVector(v2SendDir, theta);
            v2SendDir *= 0.3f + ((float)SoG.CAS.RandomInVisual.NextDouble() * 1.2f);
            _effect = SoG.Program.game._EffectMaster_AddEffect(
                new SoG._Effect_MovingAnimatedWithCollision(this.xOwner.xTransform.v2Pos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_WinterKnight_DeathWeapon, v2SendDir, 120, 0, .96f));
            _effect.xCollisionComponent.AddMovementCollider(new SoG.SphereCollider(5, Vector2.Zero, _effect.xRenderComponent.xTransform, 0, _effect));
            _effect.xCollisionComponent.SetPropertyInGroup(SoG.CollisionComponent.ColliderGroup.Movement, SoG.CollisionComponent.ColliderProperty.Ghost);
            _effect.xCollisionComponent.ChangeColliderLayer(this.xOwner.xCollisionComponent.ibitCurrentColliderLayer);

            return;
        }

        /// <summary>
        /// Clearing sSubAction drops any "Wait" or "Attacking" substate. Callers that need a
        /// substate set it after this call, as the type 1 message handler does.
        /// </summary>
        void ChangeAction(Action enChangeTo)
        {
            this.enCurrentAction = enChangeTo;
            this.sSubAction = "";
        }

        /// <summary>
        /// Server only. The layout is byte 1, action as int, subaction string, then the reset flag.
        /// OnAdvancedNetworkMessage type 1 reads the fields in the same order, so both sides must
        /// change together.
        /// </summary>
        void SendAction(bool bResetCounter)
        {
            if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
            {
                SoG.OutMessage xMsg = CreateMessage(false);
                xMsg.Write((byte)1);
                xMsg.Write((int)this.enCurrentAction);
                xMsg.Write(this.sSubAction);
                xMsg.Write(bResetCounter);
                SendMessage(xMsg);
            }

        }

        /// <summary>
        /// When this knight's attack lands unshielded and effects are enabled, it spawns a hit
        /// spark at the impact point. The spark is raised by the owner's virtual height, then bound
        /// to the stats owner's transform with a 10-unit upward render offset.
        /// </summary>
        public override void OnAttackHit(SoG.AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded && SoG.Program.game.bEffectsOn)
            {
                SoG.IEffect _effect = SoG.Program.game._EffectMaster_AddEffect(
                new SoG.SortedAnimated(xAtColData.v2PointOfImpact,
                SoG.SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                _effect.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                _effect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                _effect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10f);
            }
        }

        /// <summary>
        /// Client-side replay of server decisions. Instructions 0 and 3 read two floats as an X, Y
        /// pair, so afParams must hold at least two values for them.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 1)
            {
                EnterShieldMode();
            }
            else if (byInstructionID == 2)
            {
                ExitShieldMode();
            }
            else if (byInstructionID == 3)
            {
                // Frost patch matching the server's attack trail in OnUpdate, lasting 300. It
                // creates no slippery surface, because the server creates that one and replicates
                // it itself.
                Vector2 v2Pos = new Vector2(afParams[0], afParams[1]);
                int iDuration = 300;
                // The bagman at key 0 is used only if it is a SeasonChangeBagman. Otherwise the
                // cast yields null and no watcher is registered with it.
                Bagmen.SeasonChangeBagman xBagman = null;
                if (SoG.Program.game.xEntityMaster.dbyxBagmen.ContainsKey(0))
                {
                    xBagman = SoG.Program.game.xEntityMaster.dbyxBagmen[0] as Bagmen.SeasonChangeBagman;
                }

                // Four clusters, each centred at a random direction from v2Pos times 18 times a
                // random [0, 1) factor. Each cluster has medium and small frost, each in an above
                // and a below variant, and each is wrapped in a PeriodicalAnimationSwitch watcher.
                for (int i = 0; i < 4; i++)
                {
                    Vector2 v2GenPos = SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * 18f * (float)SoG.CAS.RandomInVisual.NextDouble();
                    v2GenPos += v2Pos;

                    SoG.IEffect _effect1 = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2GenPos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    Watchers.Watcher _w1 = SoG.Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(_effect1.xRenderComponent.AsAnimated(), 2, iDuration), true);
                    Watchers.Watcher _w2 = SoG.Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2GenPos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated(), 2, iDuration), true);
                    if (xBagman != null)
                    {
                        xBagman.AddAffectedEntity(_w1);
                        xBagman.AddAffectedEntity(_w2);
                    }

                    SoG.IEntity _e1 = SoG.Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2GenPos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Small, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated(), 2, iDuration), true);
                    SoG.IEntity _e2 = SoG.Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2GenPos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Small, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated(), 2, iDuration), true);
                    if (xBagman != null)
                    {
                        xBagman.AddAffectedEntity(_e1);
                        xBagman.AddAffectedEntity(_e2);
                    }
                }
            }
        }

        /// <summary>
        /// The first byte selects the payload and must match what UpdateTarget (0) or SendAction
        /// (1) wrote.
        /// </summary>
        public override void OnAdvancedNetworkMessage(SoG.InMessage msg)
        {
            byte byType = msg.ReadByte();
            //PlayerLockOn update
            if (byType == 0)
            {
                // A null actor means the server dropped the target, so the client returns to
                // Chillin with the counter at 0.
                this.xPlayerLockedOnto = SoG.Program.game._EntityMaster_ReadActor(msg);  
                if (this.xPlayerLockedOnto == null)
                {
                    this.ChangeAction(Action.Chillin);
                    this.iCounter = 0;
                }
            }
            else if (byType == 1)
            {
                // ChangeAction clears sSubAction before the received string overwrites it, so this
                // order keeps the server's substate. The trailing boolean mirrors SendAction's
                // reset flag.
                Action enCurrAction = (Action)msg.ReadInt32();
                this.ChangeAction(enCurrAction);
                this.sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                {
                    this.iCounter = 0;
                }
            }
        }

        /// <summary>
        /// Walking into a damaging crate destroys it only when it is a thorn type. Other crate
        /// types are left alone.
        /// </summary>
        public override void OnMovementCollision(SoG.CollisionData xCollisionData)
        {
            if (xCollisionData.xOtherEntity is SoG.DamagingCrateArchetype)
            {
                SoG.DamagingCrateArchetype _damagin = (SoG.DamagingCrateArchetype)xCollisionData.xOtherEntity;
                if (_damagin.enType == SoG.DynamicEnvironmentCodex.ObjectTypes.DamagingThorn)
                    _damagin.Destroy();
            }
        }

        /// <summary>
        /// Reacts only when the attack's breaking power is at least iKnockbackResistance. There are
        /// three outcomes: an unshielded stagger, a blocked hit while shield HP remains, or a
        /// shield break at zero shield HP. Each outcome puts the knight in "Wait" for a different
        /// number of updates. The base handler always runs afterwards.
        /// </summary>
        public override void OnHitByAttack(SoG.AttackCollisionData xAtColData, SoG.AttackPhase xAtPhase)
        {
            // A hit stops current walking. A dying knight keeps its fly vector.
            if (!bGonnaDie)
                v2RandMoveDir = Vector2.Zero;

            if (xAtPhase.xStats.iBreakingPower >= this.xOwner.xBaseStats.iKnockbackResistance)
            {
                if (!xAtColData.bShielded)
                {
                    // Stagger: the shield drops, the next automatic shield is allowed, and the
                    // knight waits 35 updates. The animation index is a base plus the facing
                    // direction, as with every SwitchAnimation call here.
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + this.xOwner.byAnimationDirection));
                    this.ExitShieldMode();
                    this.bHasBeenHitOutsideOfShield = true;
                    this.sSubAction = "Wait";
                    this.iCounter = -35;
                }
                else
                {
                    if (this.xOwner.xBaseStats.iShieldHP > 0)
                    {
                        // Blocked hit with shield HP left: the knight stays in shield mode and
                        // waits only 20 updates.
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(32 + this.xOwner.byAnimationDirection));
                        this.sSubAction = "Wait";
                        this.iCounter = -20;
                    }
                    else
                    {
                        // Shield break: the shield drops, an effect spawns 10 units in front, and
                        // the pushback counter starts. The wait of 100 updates covers the 50-step
                        // pushback in OnUpdate.
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(40 + this.xOwner.byAnimationDirection));
                        this.ExitShieldMode();
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(this.xOwner.xTransform.v2Pos + SoG.Utility.AnimationDirectionToVector2(this.xOwner.byAnimationDirection) * 10, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_SeasonKnight_ShieldBreak, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                        iShieldBreakCounter = 1;
                        this.sSubAction = "Wait";
                        this.iCounter = -100;
                    }
                }
            }

            base.OnHitByAttack(xAtColData, xAtPhase);
        }

        /// <summary>
        /// Target choice in priority order: the closest candidate within fAggroDistance, then a
        /// taunt source if it is within that same radius, then nothing if the chosen actor shares
        /// no collider layer bit with the owner. For example, layers 0b01 and 0b10 AND to 0, so the
        /// target is dropped.
        /// </summary>
        public void UpdateTarget()
        {
            SoG.WorldActor xOldTarget = this.xPlayerLockedOnto;
            float fDistance;
            this.xPlayerLockedOnto = FindTarget(TargetSearchParameters.Closest, this.fAggroDistance, false, out fDistance);
            if (this.xTauntSource != null)
            {
                if (Vector2.Distance(this.xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                {
                    this.xPlayerLockedOnto = this.xTauntSource;
                }
            }
            if (this.xPlayerLockedOnto != null)
            {
                if (((uint)this.xPlayerLockedOnto.xCollisionComponent.ibitCurrentColliderLayer &
                    (uint)this.xOwner.xCollisionComponent.ibitCurrentColliderLayer) == 0)
                {
                    this.xPlayerLockedOnto = null;
                }
            }

            // The server broadcasts only when the target changes, which keeps the per-update
            // search from flooding the network. A null target is written as well, and clients
            // treat it as returning to Chillin.
            if (xOldTarget != this.xPlayerLockedOnto)
            {
                if (SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                {
                    SoG.OutMessage xMsg = this.CreateMessage(false);
                    xMsg.Write((byte)0);
                    SoG.Program.game._EntityMaster_WriteActor(xMsg, this.xPlayerLockedOnto);
                    SendMessage(xMsg);
                }
            }
        }

        /// <summary>
        /// Animation events pass a code in their first alterable value. Code 0 sets knockback
        /// resistance to -1, so any attack with breaking power of -1 or more passes the reaction
        /// check. Code 1 raises the shield toward the current facing. Code 2 returns to the idle
        /// animation, using the shield idle pose if in shield mode.
        /// </summary>
        public override void OnAnimationCallback(SoG.AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
                this.xOwner.xBaseStats.iKnockbackResistance = -1;
            //Shield here
            else if (xIns.xEvent.afAlterableValues[0] == 1)
                this.xOwner.xBaseStats.iInShield = this.xOwner.byAnimationDirection;
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                if (bInShieldMode)
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + this.xOwner.byAnimationDirection));
                else
                {
                    this.xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                }
            }
        }

        /// <summary>
        /// Scans every enemy for a different, living, not-destroyed Summer or Autumn knight locked
        /// onto the same target. It returns the first match's engage side, in dictionary
        /// enumeration order, or 4 when there is none. Other Winter knights are not considered.
        /// </summary>
        public static byte OtherSeasonKnightAttackDirection(SoG.WorldActor xTarget, SoG.Enemy xSender)
        {
            foreach (SoG.Enemy _oe in SoG.Program.GetTheGame().dixEnemyList.Values)
            {
                if (_oe != xSender)
                {
                    if (!_oe.bToBeDestroyed)
                    {
                        if (_oe.xBaseStats.iHP > 0)
                        {
                            switch (_oe.enType)
                            {
                                case SoG.EnemyCodex.EnemyTypes.SeasonKnight_Summer:
                                    if (_oe.xBehaviour.xPlayerLockedOnto == xTarget)
                                    {
                                        SummerKnightAI _ai = (_oe.xBehaviour as SummerKnightAI);
                                        return _ai.byEngageDir;
                                    }
                                    break;
                                case SoG.EnemyCodex.EnemyTypes.SeasonKnight_Autumn:
                                    if (_oe.xBehaviour.xPlayerLockedOnto == xTarget)
                                    {
                                        AutumnKnightAI _ai = (_oe.xBehaviour as AutumnKnightAI);
                                        return _ai.byEngageDir;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            return 4;
        }

        /// <summary>
        /// Records the HP fraction for the next re-entry check. For example, 600 of 1000 stores
        /// 0.6, so the next automatic shield needs HP below 350. Movement slows to 0.8 only while
        /// the first playfield pass is the summer season.
        /// </summary>
        public void EnterShieldMode()
        {
            fLastShieldAt = xOwner.xBaseStats.iHP / (float)xOwner.xBaseStats.iMaxHP;

            this.bHasBeenHitOutsideOfShield = false;
            this.bInShieldMode = true;
            this.xOwner.xBaseStats.iInShield = this.xOwner.byAnimationDirection;
            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + this.xOwner.byAnimationDirection));
            if (SoG.RenderMaster.enPlayfieldPassOne == SoG.RenderMaster.PlayfieldRenderPass.Season_Summer)
                this.xOwner.xBaseStats.fCurrentMoveSpeedMod = .8f;
            SendClientInstruction(1);
        }

        /// <summary>
        /// Always restores the move speed modifier to 1, whichever season caused a slowdown. A
        /// shield facing of -1 means unshielded.
        /// </summary>
        public void ExitShieldMode()
        {
            this.bInShieldMode = false;
            this.xOwner.xBaseStats.iInShield = -1;
            this.xOwner.xBaseStats.fCurrentMoveSpeedMod = 1f;
            SendClientInstruction(2);
        }

        public override void OnClientUpdate()
        {

        }

        /// <summary>
        /// Both counters advance before the death check, so they keep running on a corpse.
        /// </summary>
        public override void OnUpdate()
        {
            this.iCounter++;
            this.iNextHardUpdate--;
            if (bGonnaDie)
                return;
            // Shield-break pushback. The interpolation factor is (50 - counter) / 40, capped at 1,
            // which moves the knight 2.5 units per update against its facing through counter 10.
            // At counter 30 the step is 1.25, and at 50 it reaches 0 and the counter resets.
            // Ground smoke spawns on each even count.
            if (this.sSubAction == "Wait")
            {
                if (this.iShieldBreakCounter > 0)
                {
                    iShieldBreakCounter++;
                    float fInterp = (50 - iShieldBreakCounter) / 40f;
                    if (fInterp > 1)
                        fInterp = 1;
                    xOwner.xTransform.v2Pos -= SoG.Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * fInterp * 2.5f;

                    if (iShieldBreakCounter % 2 == 0)
                        SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(xOwner.xTransform.v2Pos + SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual), SoG.SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded)).xRenderComponent.fVirtualHeight = -5f;

                    if (iShieldBreakCounter >= 50)
                        iShieldBreakCounter = 0;
                }

                // Leaving "Wait" clears the substate. Until iCounter reaches 0, every other branch
                // is skipped; a -35 stagger, for example, blocks 35 updates.
                if (this.iCounter >= 0)
                    this.sSubAction = "";
                else
                    return;

            }
            // Elite attack frost trail. It runs while the active animation is 36 or higher, which
            // is the elite attack base, and the rendered frame is within 9 to 16. It fires on
            // every fourth counter value and places four frost clusters 6 units in front of the
            // knight.
            if (this.sSubAction == "Attacking" && !bDojoVersion)
            {
                if (xOwner.xRenderComponent.iActiveAnimation >= 36 && SoG.Utility.IsWithinRange(xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame, 9, 16))
                {
                    if (iCounter % 4 == 0)
                    {
                        int iDuration = 300;
                        Vector2 v2Offset = SoG.Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 6f;
                        Vector2 v2SecondPos = xOwner.xTransform.v2Pos + v2Offset;
                        Bagmen.SeasonChangeBagman xBagman = null;
                        if (SoG.Program.game.xEntityMaster.dbyxBagmen.ContainsKey(0))
                        {
                            xBagman = SoG.Program.game.xEntityMaster.dbyxBagmen[0] as Bagmen.SeasonChangeBagman;
                        }

                        for (int i = 0; i < 4; i++)
                        {
                            Vector2 v2GenPos = SoG.Utility.RandomizeVector2Direction(SoG.CAS.RandomInVisual) * 18f * (float)SoG.CAS.RandomInVisual.NextDouble();
                            v2GenPos += v2SecondPos;

                            SoG.IEffect _effect1 = SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2GenPos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Medium, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                            Watchers.Watcher _w1 = SoG.Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(_effect1.xRenderComponent.AsAnimated(), 2, iDuration), true);
                            Watchers.Watcher _w2 = SoG.Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2GenPos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Medium, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated(), 2, iDuration), true);

                            if (xBagman != null)
                            {
                                xBagman.AddAffectedEntity(_w1);
                                xBagman.AddAffectedEntity(_w2);
                            }

                            SoG.IEntity _e1 = SoG.Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2GenPos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostAbove_Small, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated(), 2, iDuration), true);
                            SoG.IEntity _e2 = SoG.Program.game._EntityMaster_AddWatcher(new Watchers.PeriodicalAnimationSwitch(SoG.Program.game._EffectMaster_AddEffect(new SoG.SortedAnimated(v2GenPos, SoG.SortedAnimated.SortedAnimatedEffects._EnemyEffects_Winter_GroundFrostBelow_Small, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded)).xRenderComponent.AsAnimated(), 2, iDuration), true);

                            if (xBagman != null)
                            {
                                xBagman.AddAffectedEntity(_e1);
                                xBagman.AddAffectedEntity(_e2);
                            }

                            SendClientInstruction(3, v2SecondPos.X, v2SecondPos.Y);
                        }

                        // Only non-clients create the slippery surface. It has an 18-radius debuff
                        // collider offset by v2Offset, on the owner's collider layers, and lives
                        // as long as the frost. CreateInNetwork replicates it, so clients must not
                        // create their own.
                        if (SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                        {
                            SoG.SlipperySurface _granade = (SoG.SlipperySurface)SoG.Program.game._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes.SlipperySurface, v2SecondPos);
                            _granade.colDebuffCollider = new SoG.SphereCollider(18, v2Offset, _granade.xTransform, 0, _granade);
                            _granade.colDebuffCollider.ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                            _granade.iDeath = iDuration;
                            if (xBagman != null)
                                xBagman.AddAffectedEntity(_granade);
                            _granade.CreateInNetwork();
                        }
                    }
                }
            }
            // Unshielded branch. The walk base is 4 and the attack base is 8 with a 35-unit range.
            // Elites switch to attack base 36 and a 120-unit range.
            if (!bInShieldMode)
            {
                int iWalkBaseAnimation = 4;
                int iAttackBaseAnimation = 8;
                float fAttackDistance = 35f;
                if (bIsElite)
                {
                    iAttackBaseAnimation = 36;
                    fAttackDistance = 70f + 25 + 25;
                }
                // Target search runs only on non-clients. A found target starts the pursuit and is
                // announced with the counter left untouched.
                if (this.enCurrentAction == Action.Chillin && SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    UpdateTarget();
                    if (this.xPlayerLockedOnto != null)
                    {
                        this.ChangeAction(Action.ClosingIn);
                        SendAction(false);
                    }
                }
                if (this.enCurrentAction == Action.ClosingIn)
                {
                    if (this.xPlayerLockedOnto == null)
                    {
                        this.ChangeAction(Action.Chillin);
                        return;
                    }
                    // An attack holds pursuit logic until the active animation leaves the
                    // four-animation attack block, base to base + 3. A 60-update cooldown wait
                    // follows.
                    if (this.sSubAction == "Attacking")
                    {
                        if (!SoG.Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, iAttackBaseAnimation, iAttackBaseAnimation + 3))
                        {
                            this.sSubAction = "Wait";
                            this.iCounter = -60;
                        }
                        return;
                    }

                    // Automatic shield, checked only on counter multiples of 60. It needs an
                    // unshielded hit since the last shield, HP below (fLastShieldAt - 0.25) times
                    // max, and more than half of shield max HP. With the starting 1.1 and max HP
                    // 1000, HP must be under 850.
                    if (iCounter % 60 == 0 && this.bHasBeenHitOutsideOfShield && this.xOwner.xBaseStats.iHP < (int)(this.xOwner.xBaseStats.iMaxHP * (this.fLastShieldAt - .25f)) && this.xOwner.xBaseStats.iShieldHP > this.xOwner.xBaseStats.iShieldMaxHP / 2)
                    {
                        this.EnterShieldMode();
                        this.sSubAction = "Wait";
                        this.iCounter = -40;
                        return;
                    }

                    // A chosen side is abandoned once the direction to the target has a given
                    // sign, for example side 1 once that direction's X is positive. A new side is
                    // then picked from a coin flip and the side another Summer or Autumn knight is
                    // using.
                    Vector2 v2SortByDirection = Vector2.Zero;

                    if (this.byEngageDir != 4)
                    {
                        v2SortByDirection = Vector2.Normalize(this.xPlayerLockedOnto.GetBelievedPosition(.4f) - this.xOwner.xTransform.v2Pos);
                        if ((this.byEngageDir == 0 && v2SortByDirection.Y < 0) || (this.byEngageDir == 1 && v2SortByDirection.X > 0) || (this.byEngageDir == 2 && v2SortByDirection.Y > 0) || (this.byEngageDir == 3 && v2SortByDirection.X < 0))
                            this.byEngageDir = 4;
                    }
                    if (this.byEngageDir == 4)
                    {
                        int sort = SoG.CAS.RandomInLogic.Next(2);
                        v2SortByDirection = Vector2.Normalize(this.xPlayerLockedOnto.GetBelievedPosition(.4f) - this.xOwner.xTransform.v2Pos);

                        byte _byOtherAttack = OtherSeasonKnightAttackDirection(this.xPlayerLockedOnto, this.xOwner);


                        // If the other knight holds side 0 or 2, this one takes a horizontal side,
                        // and if it holds 1 or 3, a vertical one. With no other knight, the coin
                        // decides. Horizontal picks 1 when the target is to the left (X < 0),
                        // otherwise 3. Vertical picks 2 when Y < 0, otherwise 0.
                        if ((sort == 0 && _byOtherAttack != 3 && _byOtherAttack != 1) || _byOtherAttack == 0 || _byOtherAttack == 2)
                        {
                            if (v2SortByDirection.X < 0 || _byOtherAttack == 3)
                                this.byEngageDir = 1;
                            else
                                this.byEngageDir = 3;
                        }
                        else
                        {
                            if (v2SortByDirection.Y < 0 || _byOtherAttack == 0)
                                this.byEngageDir = 2;
                            else
                                this.byEngageDir = 0;
                        }
                    }

                    // The aim point is the target's believed position offset along the chosen side
                    // by the range minus 1, which is 34 for normal knights. Beyond the range plus
                    // 10, 45 for a normal knight, it aims only 20 units off the target.
                    Vector2 v2TargPos = this.xPlayerLockedOnto.GetBelievedPosition(.4f) + SoG.Utility.AnimationDirectionToVector2(this.byEngageDir) * (fAttackDistance - 1f);
                    float fPlayerDistancee = Vector2.Distance(this.xOwner.xTransform.v2Pos, this.xPlayerLockedOnto.GetBelievedPosition(.4f));
                    if (fPlayerDistancee > fAttackDistance + 10)
                        v2TargPos = this.xPlayerLockedOnto.GetBelievedPosition(.4f) + SoG.Utility.AnimationDirectionToVector2(this.byEngageDir) * 20;
                    
                    // Elites within 180 units aim along the result of FindClosestStraightLine
                    // scaled by 5, plus 10 units toward the target.
                    if (this.bIsElite && fPlayerDistancee < 180)
                    {
                        v2TargPos = SoG.Utility.FindClosestStraightLine(xOwner.xTransform.v2Pos, this.xPlayerLockedOnto.GetBelievedPosition(.4f));
                        v2TargPos = xOwner.xTransform.v2Pos + v2TargPos * 5f;
                        v2TargPos = SoG.Utility.Normalize(this.xPlayerLockedOnto.GetBelievedPosition(.4f) - xOwner.xTransform.v2Pos) * 10f + v2TargPos;
                    }
                    // Closer than 30 units, the aim point is pushed out to the full attack range
                    // on the chosen side.
                    if (fPlayerDistancee < 30)
                    {
                        v2TargPos = this.xPlayerLockedOnto.GetBelievedPosition(.4f) + SoG.Utility.AnimationDirectionToVector2(this.byEngageDir) * (float)(fAttackDistance);
                    }
                    this.v2RandMoveDir = SoG.Utility.Normalize(v2TargPos - this.xOwner.xTransform.v2Pos);

                    //Releases attack
                    if (fPlayerDistancee <= fAttackDistance)
                    {
                        // Within range, an attack starts only when X or Y is aligned within 8
                        // units, so attacks go roughly along an axis. The attack animation is the
                        // closest direction plus the attack base.
                        if (MathHelper.Distance(this.xOwner.xTransform.v2Pos.X, this.xPlayerLockedOnto.GetBelievedPosition(.4f).X) < 8 || MathHelper.Distance(this.xOwner.xTransform.v2Pos.Y, this.xPlayerLockedOnto.GetBelievedPosition(.4f).Y) < 8)
                        {
                            this.sSubAction = "Attacking";
                            SoG.Program.game._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(SoG.Utility.Normalize(this.xPlayerLockedOnto.GetBelievedPosition(.4f) - this.xOwner.xTransform.v2Pos)) + iAttackBaseAnimation));
                            return;
                        }
                    }
                    // Leash: beyond 1.6 times the aggro radius, the knight gives up and returns to
                    // its idle facing animation.
                    if (fPlayerDistancee >= this.fAggroDistance * (1 + .6f))
                    {
                        this.ChangeAction(Action.Chillin);
                        this.xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                        return;
                    }

                    // The step is the movement speed along the normalized direction. The walk
                    // animation is refreshed only on every sixth counter value, limiting direction
                    // flicker.
                    this.xOwner.xTransform.v2Pos += this.v2RandMoveDir * this.xOwner.xBaseStats.fMovementSpeed;
                    if (iCounter % 6 == 0)
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(this.v2RandMoveDir) + iWalkBaseAnimation));
                }
            }
            else
            {
                // Shield branch. Here iWalkBaseAnimation is used only as the turn interval of 30
                // updates. The first and second step animations start at 20 and 24, and the attack
                // base is 28, or 36 for elites.
                int iWalkBaseAnimation = 30;
                int iNormFirstWS = 20;
                int iNormSecondWS = 24;
                int iNormAttack = 28;

                if (bIsElite)
                {
                    iNormAttack = 36;
                }



                if (this.enCurrentAction == Action.Chillin && SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                {
                    UpdateTarget();
                    if (this.xPlayerLockedOnto != null)
                    {
                        this.ChangeAction(Action.ClosingIn);
                        SendAction(false);
                    }
                }
                if (this.enCurrentAction == Action.ClosingIn)
                {
                    if (this.xPlayerLockedOnto == null)
                    {
                        this.ChangeAction(Action.Chillin);
                        return;
                    }


                    if (this.sSubAction == "Attacking")
                    {
                        if (!SoG.Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, iNormAttack, iNormAttack + 3))
                        {
                            this.sSubAction = "Wait";
                            this.iCounter = -60;
                        }
                        return;
                    }
                    // After 300 updates in pursuit since the counter was last reset, the shield
                    // lowers on its own. The knight then waits 12 updates.
                    if (this.iCounter >= 300)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(50 + this.xOwner.byAnimationDirection));
                        ExitShieldMode();
                        this.iCounter = -12;
                        this.sSubAction = "Wait";
                        return;
                    }

                    Vector2 v2SortByDirection = Vector2.Zero;

                    if (this.byEngageDir != 4)
                    {
                        v2SortByDirection = Vector2.Normalize(this.xPlayerLockedOnto.GetBelievedPosition(.4f) - this.xOwner.xTransform.v2Pos);
                        if ((this.byEngageDir == 0 && v2SortByDirection.Y < 0) || (this.byEngageDir == 1 && v2SortByDirection.X > 0) || (this.byEngageDir == 2 && v2SortByDirection.Y > 0) || (this.byEngageDir == 3 && v2SortByDirection.X < 0))
                            this.byEngageDir = 4;
                    }
                    if (this.byEngageDir == 4)
                    {
                        int sort = SoG.CAS.RandomInLogic.Next(2);
                        v2SortByDirection = Vector2.Normalize(this.xPlayerLockedOnto.GetBelievedPosition(.4f) - this.xOwner.xTransform.v2Pos);

                        byte _byOtherAttack = OtherSeasonKnightAttackDirection(this.xPlayerLockedOnto, this.xOwner);


                        if ((sort == 0 && _byOtherAttack != 3 && _byOtherAttack != 1) || _byOtherAttack == 0 || _byOtherAttack == 2)
                        {
                            if (v2SortByDirection.X < 0 || _byOtherAttack == 3)
                                this.byEngageDir = 1;
                            else
                                this.byEngageDir = 3;
                        }
                        else
                        {
                            if (v2SortByDirection.Y < 0 || _byOtherAttack == 0)
                                this.byEngageDir = 2;
                            else
                                this.byEngageDir = 0;
                        }
                    }

                    // While shielded, the aim point is only 20 units off the chosen side, or 15
                    // when closer than 30.
                    Vector2 v2TargPos = this.xPlayerLockedOnto.GetBelievedPosition(.4f) + SoG.Utility.AnimationDirectionToVector2(this.byEngageDir) * 20;
                    float fPlayerDistancee = Vector2.Distance(this.xOwner.xTransform.v2Pos, this.xPlayerLockedOnto.GetBelievedPosition(.4f));
                    if (fPlayerDistancee < 30)
                    {
                        v2TargPos = this.xPlayerLockedOnto.GetBelievedPosition(.4f) + SoG.Utility.AnimationDirectionToVector2(this.byEngageDir) * 15;
                    }
                    this.v2RandMoveDir = SoG.Utility.Normalize(v2TargPos - this.xOwner.xTransform.v2Pos);

                    //Releases attack
                    if (fPlayerDistancee < 20)
                    {
                        // A shield attack starts below 20 units with no alignment check. It raises
                        // knockback resistance to 4 and drops the shield facing for the attack's
                        // duration.
                        this.sSubAction = "Attacking";
                        SoG.Program.game._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(SoG.Utility.Normalize(this.xPlayerLockedOnto.GetBelievedPosition(.4f) - this.xOwner.xTransform.v2Pos)) + iNormAttack));
                        this.xOwner.xBaseStats.iKnockbackResistance = 4;
                        this.xOwner.xBaseStats.iInShield = -1;
                        return;
                    }
                    if (fPlayerDistancee >= this.fAggroDistance * (1 + .6f))
                    {
                        this.ChangeAction(Action.Chillin);
                        this.xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                        return;
                    }

                    byte byDesiredDir = SoG.Utility.ConvertV2DirectionToClosestAnimationDirection(this.v2RandMoveDir);
                    byte byCurrentAnimation = this.xOwner.byAnimationDirection;

                    // Facings 0 to 3. A difference of exactly 2 is the opposite facing, and the
                    // knight does not move while in it. A difference of 3, such as 0 against 3, is
                    // treated like an adjacent facing, so the knight walks.
                    int iStepsNeeded = Math.Abs(byDesiredDir - byCurrentAnimation);

                    if (iStepsNeeded != 2)
                        this.xOwner.xTransform.v2Pos += this.v2RandMoveDir * this.xOwner.xBaseStats.fMovementSpeed;
                    // Every 30 updates the facing turns: one step with wraparound when it is
                    // opposite, otherwise straight to the desired facing. For example, facing 0
                    // and wanting 2 goes to 1, then to 2 thirty updates later. The shield follows
                    // the new facing.
                    if (iCounter % iWalkBaseAnimation == 0)
                    {
                        if (iStepsNeeded == 2)
                            byCurrentAnimation += 1;
                        else
                            byCurrentAnimation = byDesiredDir;
                        byCurrentAnimation %= 4;
                        iStepsNeeded = Math.Abs(byDesiredDir - byCurrentAnimation);
                        if (iStepsNeeded != 2)
                        {
                            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(iNormSecondWS + byCurrentAnimation));
                        }
                        else
                        {
                            this.xOwner.xRenderComponent.SwitchAnimation((ushort)(iNormFirstWS + byCurrentAnimation));
                        }
                        this.xOwner.xBaseStats.iInShield = byCurrentAnimation;
                    }
                }
            }
        }

        /// <summary>
        /// Top-level combat state. OnUpdate acts only on Chillin, which searches for a target, and
        /// ClosingIn, which pursues and attacks. Its integer value is sent over the network, so
        /// reordering members changes the protocol.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            SpecialAttack,
            ClosingIn
        }
    }
}
