/*
 * Drives a snowball-throwing enemy that keeps its distance from its target, steals money from
 * players it hits and flies off when killed. OnUpdate counts updates, retargets whenever
 * iNextHardUpdate runs out, walks along v2RandMoveDir and, while in the Walkin action, chooses
 * between approaching, fleeing once, gathering snow and starting a throw animation. The throw and
 * gather animations call back into OnAnimationCallback, which marks a snowball ready or, off
 * clients, spawns small or lobbed big snowballs through ThrowSnowBall and ThrowBigSnowBall. Hits
 * received pause decisions through OnHitByAttack, and a death runs Kill once, sends clients the
 * fly direction and hands every later update to MoveInDeath.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// All state belongs to one instance and acts on the enemy stored in xOwner by the constructor.
    /// </summary>
    public class FrostlingScoundrelAI : EnemyBehaviour
    {
        /// <summary>
        /// Instructions sent to clients; 2 is the frostlings' death instruction.
        /// </summary>
        public enum InstructionID : byte
        {
            /// <summary>
            /// Sent by OnDeathOverride with the fly direction's X and Y as its two float
            /// parameters.
            /// </summary>
            SimpleDeath2x1 = 2,
        }

        /// <summary>
        /// Animation ids of the frostling attendants: their deaths fly off to the left (10002) or
        /// right (10003) as the other frostlings' and the rabbits' do (16 and 17 are idles here).
        /// </summary>
        public static class Attendant
        {
            public enum Animations : ushort
            {
                Death_Left = 10002,
                Death_Right = 10003
            }
        }

        /// <summary>
        /// Only Walkin lets OnUpdate run its approach, flee, gather or throw choice; TakingDamage,
        /// set by hits, blocks that choice until the next retarget, and GatheringSnow holds while a
        /// gather animation plays.
        /// </summary>
        public enum Action
        {
            Chillin = 0,
            Walkin,
            WalkinAway,
            Dashing,
            NormalAttack,
            TakingDamage,
            GatheringSnow
        }

        #region AI_Control
        /// <summary>
        /// Counts OnUpdate calls; the attack and gather timers are kept as differences against it,
        /// so OnHitByAttack lowering it by 20 pushes those timers back by 20 updates.
        /// </summary>
        int iCounter;
        /// <summary>
        /// Updates left before OnUpdate searches for a target again; decisions set it to 20, 30,
        /// 60, 80 or 138 to let a move or stagger run, and Kill sets it to 20000.
        /// </summary>
        int iNextHardUpdate;
        /// <summary>
        /// Paid out to the owner's bonus money when Kill runs.
        /// </summary>
        public int iStolenMoney;
        Item xTargetItem;
        /// <summary>
        /// Scale on the death fly vector; MoveInDeath lowers it from 1.0 to 0.85 and then 0 as the
        /// death animation advances, and nothing here raises it again.
        /// </summary>
        private float fDeathSpeed = 1.0f;

        /// <summary>
        /// Set once by Kill; guards Kill against running twice and makes OnUpdate do nothing but
        /// the death motion.
        /// </summary>
        bool bGonnaDie;

        /// <summary>
        /// The dojo version never picks the 28-based gather animation and waits 80 updates after
        /// starting a throw before retargeting.
        /// </summary>
        public bool bDojoVersion;
       
        /// <summary>
        /// Per-update step, scaled by the owner's movement speed while alive and by fDeathSpeed
        /// after Kill; Vector2.Zero means stand still, and several branches pick a new direction
        /// only when it is zero.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        int iCurrentSpeed;

        /// <summary>
        /// Set by the last ready callback (value 2 makes it true, 1 false); selects the idle, throw
        /// and death-snowball variants.
        /// </summary>
        bool bSnowballIsBig;
        /// <summary>
        /// Starts true so the first throw needs no gathering; cleared when a throw animation starts
        /// and set again by animation callback 1 or 2.
        /// </summary>
        bool bSnowballReady = true;
        /// <summary>
        /// iCounter value when the last throw animation started; the gather cooldown and the
        /// stagger adjustment in OnHitByAttack measure from here.
        /// </summary>
        int iCounterAtLastAttack;
        /// <summary>
        /// iCounter value when a snowball became ready; a throw waits iAttackAfterSnowballReady
        /// (60) updates after it, wandering meanwhile.
        /// </summary>
        int iCounterAtSnowBallReady;
        int iAttackAfterSnowballReady = 60;

        /// <summary>
        /// Target search radius: 240 by default, 1000 in RogueLike or after MakeAgressive, 500
        /// after a taunt and at least 500 once hit; while already locked on, the search uses 1.5
        /// times this.
        /// </summary>
        public float fAggroDistance = 240;
        /// <summary>
        /// Set when a flee starts so the scoundrel flees once; only reaching the snowball-ready
        /// branch clears it, so a target staying close cannot keep it running.
        /// </summary>
        bool bCantFlee;


        public Action enCurrentAction;
        #endregion

        #region AI_Setup
        public FrostlingScoundrelAI(Enemy xEnemy)
        {
            xOwner = xEnemy;

            // RogueLike enemies aggro from much further away from the start.
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000;
            }
        }

        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);

            // Locks straight onto the taunter; the next retarget in OnUpdate keeps the taunt
            // source as target while it stays within fAggroDistance.
            fAggroDistance = 500;

            xPlayerLockedOnto = xTauntSource;
        }
        #endregion

        #region Death
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Clients skip this; the host works out the death and sends the fly direction with
            // SimpleDeath2x1.
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // The fly direction points away from the owner of the killing attack.
                Vector2 v2Direction = Utility.Normalize(this.xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);

                // The killing attack's damage modifier sets the fly speed, capped at 1.5: a
                // modifier of 2.0 turns a unit direction (1,0) into (1.5,0), which MoveInDeath
                // first adds each update.
                float fForceModifier = xKillingAP.xStats.fDamageModifier;

                //Capping this
                if (fForceModifier > 1.5f) { fForceModifier = 1.5f; }

                v2Direction *= fForceModifier;
                Kill(v2Direction);
                // Sent after Kill with the same scaled vector the host used.
                this.SendClientInstruction((byte)InstructionID.SimpleDeath2x1, v2Direction.X, v2Direction.Y);
            }
        }

        public void Kill(Vector2 v2FlyDir)
        {


            // Repeat kills do nothing, so effects and money are applied once.
            if (bGonnaDie) { return; }

            // Keeps the retarget timer far from zero; OnUpdate goes straight to MoveInDeath anyway
            // once bGonnaDie is set.
            iNextHardUpdate = 20000;

            // The horizontal sign picks the death animation; a straight vertical or zero direction
            // uses the right one.
            if (v2FlyDir.X < 0)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)Attendant.Animations.Death_Left, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else
            {

                xOwner.xRenderComponent.SwitchAnimation((ushort)Attendant.Animations.Death_Right, Animation.CancelOptions.IgnoreIfPlaying);
            }
            Program.GetTheGame().xSoundSystem.PlayCue("Frostling_Death", this.xOwner, true, false);
            // Switches off the combat collider group and sets Ghost on the movement group for the
            // flying body.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);

            // MoveInDeath reads this field as the fly vector.
            v2RandMoveDir = v2FlyDir;
            xOwner.xAttackPhase.CancelPhase();
            // Stops server sync of animation and position so the locally driven death flight is
            // not overwritten.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;

            // Stolen money is released as the owner's bonus money.
            xOwner.iBonusMoney += iStolenMoney;
            // The dropped snowball effect matches the size of the snowball currently held and
            // flies off in a random direction.
            if (!bSnowballIsBig)
            {
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.FrostlingScoundrelDeathSnowball,
                    Utility.RandomizeVector2Direction(CAS.RandomInVisual), 120));
            }
            else
            {
                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(this.xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.FrostlingScoundrelDeathSnowballBig,
                    Utility.RandomizeVector2Direction(CAS.RandomInVisual), 120));
            }
        }

        public override void OnClientUpdate()
        {
            // Clients move the body each update by the current direction times fDeathSpeed.
            MoveInDeath();
        }

        public void MoveInDeath()
        {
            // Speed follows the death animation frame: 1.0 before frame 6, 0.85 for frames 6 to 8,
            // then 0, so a (1.5,0) fly vector moves the body 1.5 per update, then 1.275, then
            // stops.
            int iCurrentFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;

            if (Utility.IsWithinRange(iCurrentFrame, 6, 8))
            { fDeathSpeed = 0.85f; }
            else if (iCurrentFrame > 8)
            { fDeathSpeed = 0.0f; }

            xOwner.xTransform.v2Pos += fDeathSpeed * v2RandMoveDir;
        }
        #endregion

        #region Combat AI
        public override void OnAttackHit(AttackCollisionData xAtColData, SoG.BaseStats xBaseStats)
        {
            // Shielded hits neither show the impact effect nor steal money.
            if (!xAtColData.bShielded)
            {
                IEffect FX;

                if (Program.game.bEffectsOn)
                {
                    FX = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                    // The impact spark shares the hit target's transform so it follows them,
                    // raised by this enemy's height and drawn 10 units up.
                    FX.xRenderComponent.fVirtualHeight += this.xOwner.xRenderComponent.fVirtualHeight;
                    FX.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform; //grabbing the parents transform
                    FX.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
                }

                PlayerEntity ply;
                // Money theft applies only to player targets.
                if ((ply = xBaseStats.xOwner as PlayerEntity) != null)
                {
                    int iMoneyInWallet = ply.Owner.xInventory.GetMoney();
                    // The stolen amount is the smaller of wallet/20 + 5..24 and 50..69, clamped to
                    // the wallet: a 1000 wallet gives min(55..74, 50..69), a 40 wallet gives
                    // 7..26, a 3 wallet gives 3.
                    int iDamAmount = Math.Min((iMoneyInWallet / 20 + CAS.RandomInLogic.Next(20) + 5), CAS.RandomInLogic.Next(20) + 50);
                    if (iDamAmount > iMoneyInWallet)
                    {
                        iDamAmount = iMoneyInWallet;
                    }

                    // An empty wallet loses nothing and drops no coins.
                    if (iDamAmount > 0)
                    {
                        // The money leaves the wallet first and is then dropped as coins around
                        // the player.
                        ply.Owner.xInventory.AddMoney(-iDamAmount);
                        ply.Owner.xGUIStuff.RefreshGoldTimer();

                        int iNumOfSilver = 0;
                        int iNumOfBigS = 0;
                        int iNumOfGold = 0;
                        // Splits the amount into coins counted as 25, 10 and 1: each pass takes a
                        // 25 while above 30, then a 10 while above 10, and ends once 10 or less
                        // remain as singles, so 60 becomes 1 gold, 3 big silver and 5 small silver
                        // (25 + 30 + 5).
                        while (iDamAmount > 0)
                        {
                            if (iDamAmount > 30)
                            {
                                iNumOfGold++;
                                iDamAmount -= 25;
                            }
                            if (iDamAmount > 10)
                            {
                                iNumOfBigS++;
                                iDamAmount -= 10;
                            }
                            if (iDamAmount <= 10)
                            {
                                iNumOfSilver += iDamAmount;
                                iDamAmount = 0;
                            }
                        }

                        // Each coin spawns at the player's position and height on their movement
                        // layers with a random velocity from -2 to 2 on each axis.
                        for (int i = 0; i < iNumOfSilver; i++)
                        {
                            Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallSilver, ply.xTransform.v2Pos, ply.xRenderComponent.fVirtualHeight,
                                ply.xCollisionComponent.xMovementCollider.ibitLayers,
                                new Vector2((float)CAS.RandomInLogic.NextDouble() * 4.0f - 2.0f, (float)CAS.RandomInLogic.NextDouble() * 4.0f - 2.0f));
                        }
                        for (int i = 0; i < iNumOfBigS; i++)
                        {
                            Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_BigSilver, ply.xTransform.v2Pos, ply.xRenderComponent.fVirtualHeight,
                                ply.xCollisionComponent.xMovementCollider.ibitLayers,
                                new Vector2((float)CAS.RandomInLogic.NextDouble() * 4.0f - 2.0f, (float)CAS.RandomInLogic.NextDouble() * 4.0f - 2.0f));
                        }
                        for (int i = 0; i < iNumOfGold; i++)
                        {
                            Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallGold, ply.xTransform.v2Pos, ply.xRenderComponent.fVirtualHeight,
                                ply.xCollisionComponent.xMovementCollider.ibitLayers,
                                new Vector2((float)CAS.RandomInLogic.NextDouble() * 4.0f - 2.0f, (float)CAS.RandomInLogic.NextDouble() * 4.0f - 2.0f));
                        }
                    }
                }
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
        }

        /// <summary>
        /// Called by very specifically the IDamageable interface. On the Hit function on an attack collider
        /// </summary>
        /// <param name="xAtColData">HitInfo generated when an attack hitbox overlaps a damagable hitbox</param>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // An attack with breaking power 0 or more staggers: retargeting waits 138 updates, and
            // since only Walkin runs decisions, no new move is chosen until then.
            if (xAtPhase.xStats.iBreakingPower >= 0)
            {
                this.iNextHardUpdate = 138;
                // If the last throw started over 20 updates ago, iCounter drops by 20, delaying
                // the gather cooldown and the ready-to-throw wait by 20 updates.
                if (iCounterAtLastAttack < this.iCounter - 20)
                {
                    iCounter -= 20;
                }
                this.enCurrentAction = Action.TakingDamage;
            }
            // Cancels the current walk so the stagger holds still, but keeps the fly vector of a
            // dying body.
            if (!bGonnaDie) { v2RandMoveDir = Vector2.Zero; }

            // Getting hit widens aggro to at least 500 without shrinking a larger radius.
            fAggroDistance = Math.Max(fAggroDistance, 500);

            base.OnHitByAttack(xAtColData, xAtPhase);
        }
        #endregion

        #region Animation and Attacks
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            // The first alterable value of the animation event selects the action: 0 throws small
            // snowballs, 1 and 2 ready a small or big snowball, 3 lobs big ones.
            if (xIns.xEvent.afAlterableValues[0] == 0.0f)
            {
                // Projectiles are spawned only off clients.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }

                Vector2 v2Target;
                // Without a lock the throw goes the way the owner faces; otherwise toward the
                // target's GetBelievedPosition(0.3f).
                if (xPlayerLockedOnto == null)
                {
                    v2Target = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);

                }
                else
                {
                    v2Target = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.3f) - xOwner.xTransform.v2Pos);
                }

                // Elites fan five throws at rotations of -0.1, -0.05, 0, 0.05 and 0.1 around the
                // aim.
                if (bIsElite)
                {
                    v2Target = Utility.RotateDirectionVector(v2Target, -0.1f);
                    for (int i = 0; i < 5; i++ )
                    {
                        ThrowSnowBall(v2Target);
                        v2Target = Utility.RotateDirectionVector(v2Target, 0.05f);
                    }
                }
                else
                {
                    ThrowSnowBall(v2Target);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1.0f)
            {
                // Readying records iCounter so OnUpdate waits iAttackAfterSnowballReady updates
                // before throwing.
                this.iCounterAtSnowBallReady = iCounter;
                bSnowballReady = true;
                bSnowballIsBig = false;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2.0f)
            {
                this.iCounterAtSnowBallReady = iCounter;
                bSnowballReady = true;
                bSnowballIsBig = true;
            }

            if (xIns.xEvent.afAlterableValues[0] == 3.0f)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }
                Vector2 v2Target;
                if (xPlayerLockedOnto == null)
                {
                    // Big snowballs aim at a point, not a direction: 100 units ahead in the facing
                    // direction when nothing is locked.
                    v2Target = xOwner.xTransform.v2Pos + Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection) * 100.0f;

                }
                else
                {
                    v2Target = xPlayerLockedOnto.GetBelievedPosition(0.3f);
                }

                ThrowBigSnowBall(v2Target);

                // Elites add five more lobs landing 10 to 30 units from the target in random
                // directions, six in all.
                if (bIsElite)
                {
                    for (int i = 0; i < 5; i++ )
                    {
                        Vector2 v2newTarget = v2Target + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (10.0f + 20.0f * (float)CAS.RandomInLogic.NextDouble());
                        ThrowBigSnowBall(v2newTarget);
                    }
                }
            
            }
        }

        public void ThrowSnowBall(Vector2 v2Dir)
        {
            // Speed grows with base difficulty, elite status and RogueLike: base difficulty 2 for
            // an elite in RogueLike gives 2.4 + 0.2 + 0.5 + 0.2 = 3.3 per update.
            float fVelo = 2.4f + GameSessionData.iBaseDifficulty * 0.1f ;
            if (bIsElite)
            {
                fVelo += 0.5f ;
            }
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                fVelo += 0.2f;
            }
            Vector2 v2AddedVector2 = new Vector2(0f);

            // The spawn offset depends on facing: right, down and left have their own, any other
            // facing uses (0, -8).
            Vector2 v2OriginOffset = new Vector2(0f,-8f);
            if (xOwner.byAnimationDirection == (byte)Utility.AnimationDirection.Right)
            {
                v2OriginOffset = new Vector2(6f, 0f);
            }
            else if (xOwner.byAnimationDirection == (byte)Utility.AnimationDirection.Down)
            {
                v2OriginOffset = new Vector2(0f, 4f);
            }
            else if (xOwner.byAnimationDirection == (byte)Utility.AnimationDirection.Left)
            {
                v2OriginOffset = new Vector2(-6f, 0f);
            }

            // Speed and direction are passed to the spawn and set on the instance again.
            _EnemySpells_SmallSnowBall xSnowBall = (_EnemySpells_SmallSnowBall)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_SmallSnowBall,
                this.xOwner, xOwner.xTransform.v2Pos + v2OriginOffset + v2AddedVector2, true, fVelo, v2Dir.X, v2Dir.Y);
            xSnowBall.xSpellOwner = xOwner;
            xSnowBall.fVelocity = fVelo;
            xSnowBall.v2Direction = v2Dir;

            ((SphereCollider)xSnowBall.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 4;
            // The hitbox copies the owner's movement collider layers and is aimed at players and
            // neutrals.
            xSnowBall.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers; 
            xSnowBall.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xSnowBall.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            // Damage is the owner's ATK, with knockback 10 pushing along the throw direction.
            xSnowBall.xAttackPhasePlayer.xStats.fKnockBack = 10;
            xSnowBall.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xSnowBall.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = xSnowBall.v2Direction;
            xSnowBall.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xSnowBall.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            // Shifts the hitbox back by two updates of travel, e.g. 6.6 units behind the ball at
            // speed 3.3.
            xSnowBall.xAttackPhasePlayer.lxCurrentColliders[0].xLocalTransform.v2Pos += -v2Dir * fVelo * 2f;
            xSnowBall.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = xSnowBall.v2Direction;
            xSnowBall.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xSnowBall.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
            xSnowBall.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);
        }

        public void ThrowBigSnowBall(Vector2 v2Target)
        {
            // Big snowballs take a fixed 80 updates to land whatever the distance.
            float iTransisionFrames = 80f;
            Vector2 v2AddedVector2 = new Vector2(0f);

            Vector2 v2OriginOffset = new Vector2(0f, -8f);
            if (xOwner.byAnimationDirection == (byte)Utility.AnimationDirection.Right)
            {
                v2OriginOffset = new Vector2(6f, 0f);
            }
            else if (xOwner.byAnimationDirection == (byte)Utility.AnimationDirection.Down)
            {
                v2OriginOffset = new Vector2(0f, 4f);
            }
            else if (xOwner.byAnimationDirection == (byte)Utility.AnimationDirection.Left)
            {
                v2OriginOffset = new Vector2(-6f, 0f);
            }
            // Speed is distance over flight time, so a target 160 units from the spawn point gives
            // 2 per update.
            float fVelo = Vector2.Distance(v2Target, xOwner.xTransform.v2Pos + v2OriginOffset) / iTransisionFrames;
            Vector2 v2AtkDir = Utility.Normalize(v2Target - (xOwner.xTransform.v2Pos + v2OriginOffset));


            _EnemySpells_BigSnowBall xSnowBall = (_EnemySpells_BigSnowBall)Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySpells_BigSnowBall,
                this.xOwner, xOwner.xTransform.v2Pos + v2OriginOffset + v2AddedVector2, true, fVelo, v2AtkDir.X, v2AtkDir.Y, iTransisionFrames);
            xSnowBall.xSpellOwner = xOwner;
            xSnowBall.fVelocity = fVelo;
            xSnowBall.v2Direction = v2AtkDir;

            // Travel time is set to the same 80 frames used for the speed.
            xSnowBall.SetTravelTime((int)iTransisionFrames);
            ((SphereCollider)xSnowBall.xAttackPhasePlayer.lxCurrentColliders[0]).fRadius = 4;
            xSnowBall.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.xMovementCollider.ibitLayers;
            xSnowBall.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
            xSnowBall.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
            xSnowBall.xAttackPhasePlayer.xStats.fKnockBack = 10;
            xSnowBall.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
            xSnowBall.xAttackPhasePlayer.xStats.v2KnockbackDirectionOverride = xSnowBall.v2Direction;
            xSnowBall.xAttackPhasePlayer.xStats.enAttackElement = AttackStats.Element.Neutral;
            xSnowBall.xAttackPhasePlayer.xStats.enAttackType = AttackStats.Type.Physical;
            xSnowBall.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);

            xSnowBall.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
            xSnowBall.xRenderComponent.SwitchAnimation(0, Animation.CancelOptions.IgnoreIfPlaying);

            // A timing circle marks the landing point, its playback scaled by 72/80 = 0.9 so it
            // follows the flight time.
            SortedAnimated snowBallFX = Program.game._EffectMaster_AddEffect(
                new SortedAnimated(v2Target, SortedAnimated.SortedAnimatedEffects.Targeting_TimingCircle_Blue01));
            snowBallFX.xRenderComponent.AsAnimated().GetCurrentAnimation().fInnateTimeWarp = 72f / (float)iTransisionFrames;
        }

        #endregion

        #region Update
        public override void OnUpdate()
        {
            // Both counters advance even while dying or gathering.
            iCounter++;
            iNextHardUpdate--;
            
            if (bGonnaDie)
            {
                MoveInDeath();
                return;
            }
            // Gathering holds until the active animation leaves 24..31, the two gather blocks
            // started further down.
            if (enCurrentAction == Action.GatheringSnow)
            {
                    if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 24, 31))
                    {
                        return;
                    }
                    else
                    {
                        enCurrentAction = Action.Chillin;
                    }
            }
            // Retarget: the search radius is fAggroDistance, or 1.5 times it while locked on (240
            // becomes 360), so a target is kept from further out than it is picked up.
            if (iNextHardUpdate <= 0)
            {
                WorldActor xTarget = null;
                float temp = 100000;
                xTarget = FindTarget(TargetSearchParameters.Closest, fAggroDistance + (xPlayerLockedOnto == null ? 0 : fAggroDistance / 2f), true, out temp);
                // A taunt source inside fAggroDistance overrides the closest target.
                if (xTauntSource != null)
                {
                    if (Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                    {
                        xTarget = xTauntSource;
                    }
                }

                if (xTarget != null)
                {
                    enCurrentAction = Action.Walkin;
                }
                else
                {
                    if (xPlayerLockedOnto != null)
                    {
                       v2RandMoveDir = Vector2.Zero;
                    }
                    enCurrentAction = Action.Chillin;
                }

                // The lock is replaced at every retarget and becomes null when nothing is in
                // range; the walk direction is cleared so a fresh choice is made below.
                xPlayerLockedOnto = xTarget;
                // Retargets again 20 updates later unless a decision sets a longer wait.
                iNextHardUpdate = 20;
                v2RandMoveDir = Vector2.Zero;
            }

            // Walks only while the animation allows cancelling into movement, and switches to the
            // walk block (4 + direction) only from ids below 8 or 16..23 so throws and gathers are
            // not cut off.
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && v2RandMoveDir != Vector2.Zero)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                if (xOwner.xRenderComponent.iActiveAnimation < 8 || Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 16, 23))
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(4 + Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)), Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            else if (xOwner.xRenderComponent.iActiveAnimation < 8 || Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 16, 23))
            {
                // Idle block by snowball state: 16 without a snowball, 20 holding a big one, 0
                // holding a small one; the direction faces the target when locked.
                int temp = 0;
                if (!bSnowballReady)
                {
                    temp = 16;
                }
                else if (bSnowballIsBig)
                {
                    
                    temp = 20;
                }
                if (xPlayerLockedOnto == null)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(temp + xOwner.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(temp + Utility.ConvertV2DirectionToClosestAnimationDirection(
                        Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.3f) - xOwner.xTransform.v2Pos))), Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            
            if (xPlayerLockedOnto != null)
            {
               
                // Distance bands: beyond 140 approach, under 80 flee once, otherwise (or when
                // fleeing is used up) gather or throw.
                float iSnowPlantingRange = 140;
                float iFleeRange = 80;
                
                if (enCurrentAction == Action.Walkin && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable) 
                {
                   
                    float fDist = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(0.3f));
                    if (fDist > iSnowPlantingRange)
                    {
                        // An approach is chosen only when standing; it heads toward the target
                        // with a random rotation and walks until the retarget 60 updates later.
                        if (v2RandMoveDir == Vector2.Zero)
                        {
                            this.iNextHardUpdate = 60;
                            float rotation = -0.7853982f * (float)CAS.RandomInLogic.NextDouble() * 1.57079637f;
                            this.v2RandMoveDir = Utility.RotateDirectionVector(Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.3f) - xOwner.xTransform.v2Pos), rotation);

                            return;
                        }
                    }
                    else if(fDist < iFleeRange && !bCantFlee)
                    {
                        if (v2RandMoveDir == Vector2.Zero)
                        {
                            // Flee runs opposite the randomly rotated target direction, and
                            // bCantFlee blocks another flee until a snowball is ready.
                            bCantFlee = true;
                            this.iNextHardUpdate = 60;
                            float rotation = -0.7853982f * (float)CAS.RandomInLogic.NextDouble() * 1.57079637f;
                            v2RandMoveDir = -Utility.RotateDirectionVector(Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.3f) - xOwner.xTransform.v2Pos), rotation);
                            return;
                        }
                    }
                    else if (!bSnowballReady)
                    {
                        // The gather cooldown shrinks with difficulty: 160 updates at setting 0,
                        // 120 at setting 2.
                        if (iCounter - this.iCounterAtLastAttack > 180 - (CAS.DifficultySetting + 1) * 20)
                        {
                            int iOffset = 24;
                            // Outside the dojo version about one gather in four uses the 28-based
                            // animation instead of the 24-based one.
                            if (CAS.RandomInLogic.Next(4) == 0 && !bDojoVersion)
                            {
                                iOffset = 28;
                            }
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(iOffset + xOwner.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                            v2RandMoveDir = Vector2.Zero;
                           
                            // GatheringSnow keeps OnUpdate returning early until the gather
                            // animation ends.
                            enCurrentAction = Action.GatheringSnow;
                            return;
                        }
                    }
                    else
                    {
                        // Holding a snowball allows the next flee.
                        bCantFlee = false;
                        // During the first 60 updates after readying, the scoundrel wanders in a
                        // random direction for 30 updates instead of throwing.
                        if (this.iCounter - this.iCounterAtSnowBallReady < this.iAttackAfterSnowballReady)
                        {
                            if (v2RandMoveDir == Vector2.Zero)
                            {
                                iNextHardUpdate = 30;
                                v2RandMoveDir = Utility.RandomizeVector2Direction(CAS.RandomInLogic);
                                return;
                            }
                        }
                        else
                        {
                            // Starts the throw animation toward the target (8-based small,
                            // 32-based big); the projectile itself spawns later from its animation
                            // callback.
                            if (!bSnowballIsBig)
                            {
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(8 + Utility.ConvertV2DirectionToClosestAnimationDirection(
                                    Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.3f) - xOwner.xTransform.v2Pos))), Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            else
                            {
                                xOwner.xRenderComponent.SwitchAnimation((ushort)(32 + Utility.ConvertV2DirectionToClosestAnimationDirection(
                                    Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition(0.3f) - xOwner.xTransform.v2Pos))), Animation.CancelOptions.IgnoreIfPlaying);
                            }
                            // Throw bookkeeping: no snowball until the next ready callback, and
                            // the gather cooldown restarts.
                            this.bSnowballReady = false;
                            this.iCounterAtLastAttack = iCounter;

                            if (bDojoVersion)
                            {
                                // The dojo version waits 80 updates before retargeting after a
                                // throw.
                                iNextHardUpdate = 80;
                            }
                        }
                    }
                }
            }
               
           
        }
        #endregion
    }
}
