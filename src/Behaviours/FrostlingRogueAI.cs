/*
 * Drives a coin-stealing ice enemy: each frame OnUpdate counts down iNextHardUpdate, and when it
 * runs out the AI picks a target actor and the nearest reachable coin. It then walks toward the
 * coin, or toward the target until lined up for a melee attack. Hits on a player knock coins out
 * of their inventory, and coins the enemy touches are destroyed and added to iStolenMoney. On the
 * host, death pushes the body away from the killer and hands the stolen total back through the
 * owner's bonus money; client and host both slide the corpse through MoveInDeath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class FrostlingRogueAI : EnemyBehaviour
    {
        /// <summary>
        /// Frames since creation; the chase logic only re-checks line of sight and paths when this
        /// is a multiple of 20.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// Frames left before the next retarget; hit, attack and stagger handlers add to it or set
        /// it to delay decisions, and Kill sets it very high so no decision runs.
        /// </summary>
        private int iNextHardUpdate = 0;
        /// <summary>
        /// Running total of coin value picked up, using the same 1, 10 and 25 values the theft
        /// split uses.
        /// </summary>
        public int iStolenMoney = 0;
        /// <summary>
        /// Coin currently chased; it takes priority over the locked-on actor unless an attack is in
        /// progress.
        /// </summary>
        private Item xTargetItem = null;
        /// <summary>
        /// How far away a target need to be before the AI starts targeting it.
        /// </summary>
        public float fAggroDistance = 200f;
        /// <summary>
        /// Set once by Kill; from then on OnUpdate only moves the corpse.
        /// </summary>
        private bool bGonnaDie = false;
        private int iCurrentSpeed = 0;
        /// <summary>
        /// Frames alive; the AI does nothing but count for its first 60 frames.
        /// </summary>
        private int iExisted = 0;
        /// <summary>
        /// What the AI is currently doing.
        /// </summary>
        public FrostlingRogueAction enCurrentAction = FrostlingRogueAction.Chillin;
        /// <summary>
        /// Per-frame movement direction, scaled by movement speed while alive and by fDeathSpeed
        /// after death.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Multiplier for the corpse slide, lowered by MoveInDeath as the death animation advances.
        /// </summary>
        private float fDeathSpeed = 1f;

        public enum FrostlingRogueAction { Chillin, Walkin, Dashing, NormalAttack, TakingDamage }

        public FrostlingRogueAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            // Roguelike mode starts the enemy with the same wide aggro range that MakeAgressive
            // gives.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000f;
            }
        }

        public override void MakeAgressive()
        {
            fAggroDistance = 1000f;
        }

        public override void OnTaunted(WorldActor xTauntSource)
        {
            base.OnTaunted(xTauntSource);
            // A taunt sets the range to 500 even if it was larger, and locks onto the taunter
            // straight away.
            fAggroDistance = 500f;
            this.xPlayerLockedOnto = xTauntSource;
        }

        /// <summary>
        /// Done when the owner is killed
        /// </summary>
        /// <param name="xKillingAP">The attack phase instance which killed the owner.</param>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            // Only the host decides death motion; clients receive the fly direction through
            // instruction 2.
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Points from the killer's position toward the owner, so the corpse flies away
                // from whoever dealt the blow.
                Vector2 v2FlyDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fDamageModifier = xKillingAP.xStats.fDamageModifier;
                // The damage modifier scales the slide speed but is capped, e.g. a modifier of 2.0
                // becomes 1.5, so the corpse moves 1.5 units per frame before MoveInDeath slows
                // it.
                if (fDamageModifier > 1.5f)
                {
                    fDamageModifier = 1.5f;
                }
                v2FlyDir *= fDamageModifier;
                Kill(v2FlyDir);
                SendClientInstruction(2, new float[] { v2FlyDir.X, v2FlyDir.Y });
            }
        }

        public void Kill(Vector2 v2FlyDir)
        {
            // Guards against running the death setup twice, which would replay the sound and
            // effect and pay out iStolenMoney again.
            if (bGonnaDie)
            {
                return;
            }
            // Pushes the retarget timer far out; OnUpdate returns early once bGonnaDie is set
            // anyway.
            iNextHardUpdate = 20000;
            // Picks one of two death animations by the horizontal sign of the fly direction.
            if (v2FlyDir.X < 0)
            {
                xOwner.xRenderComponent.SwitchAnimation(10002, Animation.CancelOptions.IgnoreIfPlaying);
            }
            else
            {
                xOwner.xRenderComponent.SwitchAnimation(10003, Animation.CancelOptions.IgnoreIfPlaying);
            }
            Program.GetTheGame().xSoundSystem.PlayCue("Frostling_Death", xOwner, true, false);
            // Combat colliders are turned off and movement colliders made ghost so the sliding
            // corpse neither deals nor takes hits nor gets blocked.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            // Reuses the movement vector as the death slide; MoveInDeath adds it to the position
            // each frame.
            v2RandMoveDir = v2FlyDir;
            xOwner.xAttackPhase.CancelPhase();
            // Position and animation stop syncing with the server so each side plays the slide
            // locally from the same direction.
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
            bGonnaDie = true;
            // Everything picked up is returned as bonus money on the owner when it dies.
            xOwner.iBonusMoney += iStolenMoney;
            Program.game._EffectMaster_AddEffect(new SoG._Effect_MovingAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.FrostlingRogueDeathStick, Utility.RandomizeVector2Direction(CAS.RandomInVisual), 120));
        }


        /// <summary>
        /// Done each frame the client manages the owner.
        /// </summary>
        public override void OnClientUpdate()
        {
            // The client slides the body each frame; until Kill has set a direction, the vector is
            // usually zero, so this has no effect.
            MoveInDeath();
        }

        public void MoveInDeath()
        {
            // The slide speed follows the death animation's rendered frame: full speed (1) early,
            // 0.85 in the 6 to 8 range, then stopped after frame 8.
            int iFrame = xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame;
            if (Utility.IsWithinRange(iFrame, 6, 8))
            {
                fDeathSpeed = 0.85f;
            }
            else if (iFrame > 8)
            {
                fDeathSpeed = 0f;
            }
            xOwner.xTransform.v2Pos += fDeathSpeed * v2RandMoveDir;
        }

        /// <summary>
        /// Done when the owner has managed to have one of its attacks hit something
        /// </summary>
        /// <param name="xAtColData">Collision information.</param>
        /// <param name="xBaseStats">Stats of the actor the owner hit.</param>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Any landed hit delays the next retarget by 30 frames, on top of extra delays for
            // shielded hits.
            iNextHardUpdate += 30;
            if (!xAtColData.bShielded)
            {
                if (Program.game.bEffectsOn)
                {
                    IEffect xEffEnemyDeathBlood = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                    xEffEnemyDeathBlood.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    // Binds the hit effect to the victim's transform so it follows them, drawn 10
                    // units above and raised by the owner's virtual height.
                    xEffEnemyDeathBlood.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffEnemyDeathBlood.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10f);
                }
                PlayerEntity playerHit;
                if ((playerHit = xBaseStats.xOwner as PlayerEntity) != null)
                {
                    Inventory xInventory = playerHit.Owner.xInventory;
                    // Takes 5% of the player's money plus 5 to 24, capped at 50 to 69; e.g. with
                    // 400 gold this is 20+5+r, giving 25 to 44, below the cap.
                    int moneyStolen = Math.Min(xInventory.GetMoney() / 20 + CAS.RandomInLogic.Next(20) + 5, CAS.RandomInLogic.Next(20) + 50);
                    // Never takes more than the player holds, so a broke player loses nothing and
                    // the rest is skipped.
                    if (moneyStolen > xInventory.GetMoney())
                    {
                        moneyStolen = xInventory.GetMoney();
                    }
                    if (moneyStolen > 0)
                    {
                        xInventory.AddMoney(-moneyStolen);
                        // Refreshes the gold display timer so the loss is shown.
                        playerHit.Owner.xGUIStuff.RefreshGoldTimer();
                        int smallSilver = 0;
                        int bigSilver = 0;
                        int smallGold = 0;
                        // Splits the amount into 25, 10 and 1 value coins; e.g. 47 gives one gold
                        // (22 left), one big silver (12), then next pass one big silver (2) and
                        // two small silver, totalling 47.
                        while (moneyStolen > 0)
                        {
                            if (moneyStolen > 30)
                            {
                                ++smallGold;
                                moneyStolen -= 25;
                            }
                            // This test runs after the gold step in the same pass, so one pass can
                            // remove 35; values of 11 to 30 keep looping until 10 or less is left.
                            if (moneyStolen > 10)
                            {
                                ++bigSilver;
                                moneyStolen -= 10;
                            }
                            if (moneyStolen <= 10)
                            {
                                smallSilver += moneyStolen;
                                moneyStolen = 0;
                            }
                        }
                        // Each coin is dropped at the player's position, height and collision
                        // layers with a random velocity of -2 to 2 on each axis.
                        for (int i = 0; i < smallSilver; ++i)
                        {
                            Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallSilver, playerHit.xTransform.v2Pos, playerHit.xRenderComponent.fVirtualHeight, playerHit.xCollisionComponent.xMovementCollider.ibitLayers, new Vector2((float)CAS.RandomInLogic.NextDouble() * 4f - 2f, (float)CAS.RandomInLogic.NextDouble() * 4f - 2f));
                        }
                        for (int i = 0; i < bigSilver; ++i)
                        {
                            Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_BigSilver, playerHit.xTransform.v2Pos, playerHit.xRenderComponent.fVirtualHeight, playerHit.xCollisionComponent.xMovementCollider.ibitLayers, new Vector2((float)CAS.RandomInLogic.NextDouble() * 4f - 2f, (float)CAS.RandomInLogic.NextDouble() * 4f - 2f));
                        }
                        for (int i = 0; i < smallGold; ++i)
                        {
                            Program.game._EntityMaster_AddItem(ItemCodex.ItemTypes._Coin_SmallGold, playerHit.xTransform.v2Pos, playerHit.xRenderComponent.fVirtualHeight, playerHit.xCollisionComponent.xMovementCollider.ibitLayers, new Vector2((float)CAS.RandomInLogic.NextDouble() * 4f - 2f, (float)CAS.RandomInLogic.NextDouble() * 4f - 2f));
                        }
                    }
                }
            }
            else
            {
                // Blocked hits delay the next decision longer, and a perfect guard more than a
                // plain block.
                if (xBaseStats.bPerfectGuardedThisFrame)
                {
                    iNextHardUpdate += 50;
                }
                else
                {
                    iNextHardUpdate += 25;
                }
            }
        }

        /// <summary>
        /// Used when syncing the owner with the server.
        /// </summary>
        /// <param name="byInstructionID">ID of the instruction.</param>
        /// <param name="afParams">Parameters of the instruction.</param>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // The only ID handled is 2, the ID OnDeathOverride sends with the fly direction; its
            // case takes no action here.
            switch (byInstructionID)
            {
                case 2:
                    break;
            }
        }

        /// <summary>
        /// Done when the owner managed to get hit.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // Only attacks whose breaking power reaches the owner's knockback resistance stagger
            // it, resetting the timer to 34 frames and changing the action.
            if (xAtPhase.xStats.iBreakingPower >= xOwner.xBaseStats.iKnockbackResistance)
            {
                iNextHardUpdate = 34;
                enCurrentAction = FrostlingRogueAction.TakingDamage;
            }
            // A live enemy stops moving when hit; a dying one keeps its slide direction.
            if (!bGonnaDie)
            {
                v2RandMoveDir = Vector2.Zero;
            }
            // Being hit raises aggro range to at least 500 but never lowers a larger value such as
            // 1000.
            fAggroDistance = Math.Max(fAggroDistance, 500f);
            base.OnHitByAttack(xAtColData, xAtPhase);
        }

        /// <summary>
        /// Done when an animation the owner is doing gets a callback.
        /// </summary>
        /// <param name="xIns">Instruction from the animation.</param>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {

        }

        /// <summary>
        /// Done each frame.
        /// </summary>
        public override void OnUpdate()
        {
            ++iCounter;
            --iNextHardUpdate;
            ++iExisted;
            // After death nothing else runs; the corpse only slides.
            if (bGonnaDie)
            {
                MoveInDeath();
                return;
            }
            // Spawn grace period of 60 frames before any looting, targeting or movement.
            if (iExisted < 60)
            {
                return;
            }
            Item itemToGet = null;
            foreach(Item loot in Program.game.dixItemList.Values)
            {
                // Any coin type in the range from small silver to small gold is collected on
                // contact, one coin per frame because of the break below.
                if (loot.bTakeAble && loot.enType >= ItemCodex.ItemTypes._Coin_SmallSilver && loot.enType <= ItemCodex.ItemTypes._Coin_SmallGold &&
                    Utility.CheckCircularCollisionAgainstPosition(xOwner.xTransform.v2Pos, loot.xTransform.v2Pos, 4f, 5))
                {
                    loot.bToBeDestroyed = true;
                    switch (loot.enType)
                    {
                        case ItemCodex.ItemTypes._Coin_SmallSilver:
                            ++iStolenMoney;
                            break;
                        case ItemCodex.ItemTypes._Coin_SmallGold:
                            iStolenMoney += 25;
                            break;
                        // Values match the theft split: small silver 1, big silver 10, small gold
                        // 25.
                        case ItemCodex.ItemTypes._Coin_BigSilver:
                            iStolenMoney += 10;
                            break;
                    }
                    itemToGet = loot;
                    break;
                }
            }
            if (itemToGet != null)
            {
                Program.game._EntityMaster_DestroyLoot(itemToGet.iID);
                xTargetItem = null;
                // Picking up a coin forces a retarget in this same frame so the AI moves on to the
                // next coin or target.
                iNextHardUpdate = 0;
            }
            if (iNextHardUpdate <= 0)
            {
                WorldActor exTarget = null;
                float fDistSquared = 100000f;
                // The search radius grows by 150 while already locked on, so a target must move
                // further away to be dropped than to be acquired.
                exTarget = FindTarget(TargetSearchParameters.Closest, fAggroDistance + (xPlayerLockedOnto != null ? 150 : 0), true, out fDistSquared);
                // A taunter inside aggro range overrides the closest-target result.
                if (xTauntSource != null && Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                {
                    exTarget = xTauntSource;
                }
                if (exTarget != null)
                {
                    enCurrentAction = FrostlingRogueAction.Walkin;
                }
                // Clearing the lock when nothing is found stops movement and switches back to the
                // idle animation for the current facing.
                xPlayerLockedOnto = exTarget;
                if (xPlayerLockedOnto == null)
                {
                    v2RandMoveDir = Vector2.Zero;
                    enCurrentAction = FrostlingRogueAction.Chillin;
                    xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection);
                }
                Item itemTarget = null;
                float fClosestTargetTotal = 10000f;
                foreach (Item loot in Program.game.dixItemList.Values)
                {
                    // The strict comparison means only coins after small silver in the type order
                    // are chased; small silver is collected only on contact.
                    if (loot.bTakeAble && loot.enType > ItemCodex.ItemTypes._Coin_SmallSilver && loot.enType <= ItemCodex.ItemTypes._Coin_SmallGold)
                    {
                        int maxRange = 100;
                        if (loot.enType == ItemCodex.ItemTypes._Coin_SmallGold)
                        {
                            maxRange = 150;
                        }
                        float fActorDis = Vector2.Distance(loot.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                        // Keeps the nearest coin within 100 units, or 150 for small gold, that
                        // passes the Raycast check.
                        if (fActorDis > maxRange || fActorDis > fClosestTargetTotal)
                        {
                            continue;
                        }
                        if (!Raycast(loot.xTransform.v2Pos))
                        {
                            itemTarget = loot;
                            fClosestTargetTotal = fActorDis;
                        }
                    }
                }
                xTargetItem = itemTarget;
                // Next decision in 20 frames unless a hit, stagger, pickup or attack changes the
                // timer.
                iNextHardUpdate = 20;
            }
            // Movement uses the direction computed on the previous frame, since the steering below
            // runs after this step; it is skipped while the current animation cannot be cancelled
            // by movement.
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && v2RandMoveDir != Vector2.Zero)
            {
                xOwner.xTransform.v2Pos += v2RandMoveDir * xOwner.xBaseStats.fMovementSpeed;
                if (xOwner.xRenderComponent.iActiveAnimation < 8)
                {
                    xOwner.xRenderComponent.SwitchAnimation((ushort)(Constants.Animation.Ice_Enemy_Walk + Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir)), Animation.CancelOptions.IgnoreIfPlaying);
                }
            }
            // A chased coin wins over the target except during an attack, steering straight at it
            // with no pathfinding.
            if (xTargetItem != null && enCurrentAction != FrostlingRogueAction.NormalAttack)
            {
                Vector2 v2CurDistVect = Utility.Normalize(xTargetItem.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                v2RandMoveDir = v2CurDistVect;
            }
            else
            {
                if (xPlayerLockedOnto != null && enCurrentAction == FrostlingRogueAction.Walkin)
                {
                    // The AI tries to close to within 40 units of where it believes the target to
                    // be before attacking.
                    float fCurDist = Vector2.Distance(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition());
                    float fDesired = 40f;
                    enCurrentAction = FrostlingRogueAction.Walkin;
                    if (fCurDist > fDesired)
                    {
                        Vector2 v2CurDistVect = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition() - xOwner.xTransform.v2Pos);
                        byte animLocalConst = Utility.ConvertV2DirectionToClosestAnimationDirection(v2CurDistVect);
                        // Line-of-sight and pathfinding are checked only every 20th frame to limit
                        // their cost.
                        if (iCounter % 20 == 0)
                        {
                            if (Program.game._CollisionMaster_RayCastVsStatic(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition(), 3f, 3, Utility.CreateIntMask(30)))
                            {
                                List<PathFindingSystem.PFNode> lxTempPath = Program.game.xLevelMaster.xPathFinding.FindPath(xOwner.xTransform.v2Pos, xPlayerLockedOnto.GetBelievedPosition());
                                if (lxTempPath != null)
                                {
                                    // A new path replaces the current one only if none exists, or
                                    // if it is shorter and does not contain the current next node.
                                    if (lxPath == null || (!lxTempPath.Contains(lxPath[0]) && PathFindingSystem.PathLengthSquared(lxPath) > PathFindingSystem.PathLengthSquared(lxTempPath)))
                                    {
                                        lxPath = lxTempPath;
                                    }
                                }
                            }
                            else
                            {
                                // A clear ray drops the path so the AI walks straight at the
                                // target.
                                lxPath = null;
                            }
                        }
                        if (lxPath == null)
                        {
                            // Without a path it aims at a point 20 units past the target along the
                            // approach line, and returns before the path-following code runs.
                            v2RandMoveDir = Utility.Normalize(xPlayerLockedOnto.GetBelievedPosition() + v2CurDistVect * 20f - xOwner.xTransform.v2Pos);
                            return;
                        }
                        // Turns 10% of the way toward the next node each frame for smooth curves
                        // rather than sharp turns.
                        v2RandMoveDir = Vector2.Lerp(v2RandMoveDir, Utility.Normalize(lxPath[0].v2Position - xOwner.xTransform.v2Pos), 0.1f);
                        // A node counts as reached when it is within one frame's movement; an
                        // emptied path is cleared.
                        if (Vector2.Distance(lxPath[0].v2Position, xOwner.xTransform.v2Pos) <= xOwner.xBaseStats.fMovementSpeed)
                        {
                            lxPath.RemoveAt(0);
                            if (lxPath.Count == 0)
                            {
                                lxPath = null;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // When within 40 units, it attacks only once lined up within 7 units on an
                        // axis; vertical alignment is checked first, so an up or down attack wins
                        // when both hold.
                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.GetBelievedPosition().X) < 7f)
                        {
                            enCurrentAction = FrostlingRogueAction.NormalAttack;
                            // Attack cooldown falls with difficulty but never below 80 frames;
                            // e.g. setting 0 gives 110, setting 3 gives 80, setting 5 gives 60
                            // raised to 80.
                            iNextHardUpdate = 120 - 10 * (CAS.DifficultySetting + 1);
                            if (iNextHardUpdate < 80)
                            {
                                iNextHardUpdate = 80;
                            }
                            // Smaller Y is treated as above the target, so the downward attack is
                            // chosen.
                            if (xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.GetBelievedPosition().Y)
                            {
                                Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)Enemy.EnemyDirectionAnimations.Ice_Enemy_Attack_Down);
                                // Movement stops for the attack; the next retarget after the
                                // cooldown sets the action back to walking.
                                v2RandMoveDir = Vector2.Zero;
                                return;
                            }
                            else
                            {
                                Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)Enemy.EnemyDirectionAnimations.Ice_Enemy_Attack_Up);
                                v2RandMoveDir = Vector2.Zero;
                                return;
                            }
                        }
                        // Horizontal alignment triggers a left or right attack; if neither axis is
                        // aligned, nothing changes and the enemy keeps its last direction.
                        if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.GetBelievedPosition().Y) < 7f)
                        {
                            enCurrentAction = FrostlingRogueAction.NormalAttack;
                            iNextHardUpdate = 120 - 10 * (CAS.DifficultySetting + 1);
                            if (iNextHardUpdate < 80)
                            {
                                iNextHardUpdate = 80;
                            }
                            if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition().X)
                            {
                                Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)Enemy.EnemyDirectionAnimations.Ice_Enemy_Attack_Right);
                                v2RandMoveDir = Vector2.Zero;
                                return;
                            }
                            else
                            {
                                Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)Enemy.EnemyDirectionAnimations.Ice_Enemy_Attack_Left);
                                v2RandMoveDir = Vector2.Zero;
                                return;
                            }
                        }
                    }
                }
            }
        }
    }
}
