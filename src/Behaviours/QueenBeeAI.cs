/*
 * Runs the Queen Bee boss. It chooses targets, moves and attacks, drops honey, spawns guards, and
 * handles being knocked down when its attacks hit a shield. OnUpdate holds the decision logic and
 * runs a full decision pass every few ticks. Each pass starts one action by switching animation,
 * and the animation callbacks later do the actual effect, such as firing a stinger, spewing honey
 * or queueing a recall. Cooldowns compare the shared tick counter iCounter against "last at"
 * markers, and each use of an action adds to a penalty counter that lengthens its cooldown. The
 * server mirrors each step to clients through numbered SendClientInstruction calls, which
 * InstructionsFromServer replays so that IDs, positions and animations match.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;
using Watchers;
using Bagmen;

namespace Behaviours
{
	/// <summary>
	/// Keeps per-boss state on top of EnemyBehaviour: tick counters, cooldown markers, the locked
	/// target, the movement direction and the list of live guards.
	/// </summary>
	public class QueenBeeAI : EnemyBehaviour
	{
         public QueenBeeAI(Enemy xEnemy) : base()
         {
             // Adds the shield hint key to the game-over tips each time a Queen Bee behaviour is
             // created.
             Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add("GameOverHintBQueenBee_Shield");

             xOwner = xEnemy;
             // RogueLike mode widens the starting aggro range from the default 200 to 600.
             if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
             {
                 fAggroDistance = 600f;
             }

             // The cap is 1 plus the player count, plus 2 more from DifficultyModifier 3 up. For
             // example, 2 players at modifier 3 give 1 + 2 + 2 = 5. This replaces the field's
             // initial value of 2.
             iMaxGuards = 1;
             iMaxGuards += CAS.NumberOfPlayers;
             if (CAS.DifficultyModifier >= 3)
             {
                 iMaxGuards += 2;
             }
         }
         /// <summary>
         /// Sets aggro range to 1000, above both the 200 default and the RogueLike 600.
         /// </summary>
         public override void MakeAgressive()
         {
             fAggroDistance = 1000f;
         }
         /// <summary>
         /// Locks onto the taunter at once. In later decision passes the taunt source also replaces
         /// the nearest-target choice while it stays within aggro range.
         /// </summary>
         public override void OnTaunted(WorldActor xTauntSource)
         {
             base.OnTaunted(xTauntSource);
             xPlayerLockedOnto = xTauntSource;
         }
         /// <summary>
         /// Arms a 20-tick countdown. When it reaches zero in OnUpdate or OnClientUpdate,
         /// SpawnHoney builds the puddle at this position. The server forwards the position as
         /// instruction 4, so clients run the same countdown from the same point.
         /// </summary>
         public void SpewHoney(Vector2 v2Pos)
         {
             v2CreateGroundHoneyPos = v2Pos;
             iCreateGroundHoney = 20;

             if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
             {
                 SendClientInstruction(4, v2Pos.X, v2Pos.Y);
             }
         }
         public override void ToBeCaught()
         {
             // Spawns an exclamation emote and shares the owner's transform with it, so the emote
             // follows the boss 45 units above it.
             IEffect hat = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._GUIEffects_Emote_Exclamation, RenderMaster.SubRenderLayer.Unregistered));

             hat.xRenderComponent.xTransform = xOwner.xTransform;
             hat.xRenderComponent.v2OffsetRenderPos.Y = -45f;
         }
         /// <summary>
         /// Ending a catch needs no action in this behaviour.
         /// </summary>
         public override void EndCatch()
         {

         }
         public override void ScaleForMultiplayer(int iNumberOfPlayers)
         {
             // Scales base HP by 0.6 + 0.4 per player: 1 player gives 1.0, 2 give 1.4, 4 give 2.2.
             // For example, 1000 HP with 3 players becomes 1800. The int cast truncates, and
             // current HP is refilled to the new maximum.
             xOwner.xBaseStats.iBaseMaxHP = (int)(xOwner.xBaseStats.iBaseMaxHP * (0.6f + 0.4f * iNumberOfPlayers));
             xOwner.xBaseStats.iHP = xOwner.xBaseStats.iBaseMaxHP;
         }
         public override void SpecialConditionsOnSpawn(float[] afValues)
         {
             // A first spawn value of exactly 1 starts the boss in animation 14 with no animation
             // sync and no loot. OnUpdate's first pass then keeps animation 14 instead of picking
             // a random one.
             if (afValues.Length > 0 && afValues[0] == 1f)
             {
                 xOwner.xRenderComponent.SwitchAnimation(14, Animation.CancelOptions.IgnoreIfPlaying);
                 xOwner.bSyncAnimationWithServer = false;
                 xOwner.bDropsAnyLoot = false;
             }
         }
         public void DoStingerAttacks(int iAttacks, ushort iAnimation = 10000)
         {
             // Only non-clients reserve a block of iAttacks consecutive spell IDs from the shared
             // pool. Each stinger callback takes one ID with iSpellIDToUse++. For example, a pool
             // at 500 and 4 attacks reserve 500–503 and leave the pool at 504. Clients receive the
             // start ID through instruction 2.
             if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
             {
                 iSpellIDToUse = ISpellInstance.iIDPool;
                 ISpellInstance.iIDPool += (ushort)iAttacks;
             }

             // The first shot comes from the starting animation, so only iAttacks - 1 repeats
             // remain for the stance callback to replay.
             iStingerShotsLeft = iAttacks - 1;

             // 10000 is the default meaning "choose by side": 25 when the target is to the right,
             // 26 otherwise. Clients pass the server's chosen animation, so both sides play the
             // same one.
             if (iAnimation != 10000)
             {
                 xOwner.xRenderComponent.SwitchAnimation(iAnimation);
             }
             else
             {
                 if(xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(0.3f).X)
                     xOwner.xRenderComponent.SwitchAnimation(25);
                 else
                     xOwner.xRenderComponent.SwitchAnimation(26);
             }

             // Sends the start ID, shot count and chosen animation, so that clients reserve
             // nothing and play the same sequence.
             SendClientInstruction(2, iSpellIDToUse, iAttacks, xOwner.xRenderComponent.iActiveAnimation);
         }
         public void SpawnHoney()
         {
             // Honey lasts 2250 ticks, tripled to 6750 from difficulty 3 up.
             int iDurationTicks = 2250;
             if (CAS.DifficultySetting >= 3)
             {
                 iDurationTicks *= 3;
             }

             // Slow factor is 0.57 - (d+1)·0.025 - d·0.035. Difficulty 0 gives 0.545, 2 gives
             // 0.425 and 3 gives 0.365. Difficulty 5 would give 0.245, which the floor below
             // raises to 0.3.
             float fSlow = 0.57f - (CAS.DifficultySetting + 1) * 0.025f;
             fSlow -= CAS.DifficultySetting * 0.035f;

             if (fSlow < 0.3f)
                 fSlow = 0.3f;

             // Five puddle visuals scatter within 44 units of the centre. Their positions come
             // from CAS.RandomInVisual, not the logic random source used for decisions.
             for (int i = 0; i < 5; i++)
             {
                 Vector2 v2Pos = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 44f * (float)CAS.RandomInVisual.NextDouble();
                 v2Pos += v2CreateGroundHoneyPos;

                 SortedAnimated saAbove = new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_QueenBee_GroundHoneyBigAbove, RenderMaster.SubRenderLayer.Unregistered);
                 SortedAnimated saBelow = new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_QueenBee_GroundHoneyBigBelow, RenderMaster.SubRenderLayer.Unregistered);
                 Program.game._EffectMaster_AddEffect(saAbove);
                 Program.game._EffectMaster_AddEffect(saBelow);
                 // Each spot has an above and a below layer, each driven by a watcher that runs
                 // for the same duration as the slowing area.
                 Program.game._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(saAbove.xRenderComponent.AsAnimated(), 2, iDurationTicks), true);
                 Program.game._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(saBelow.xRenderComponent.AsAnimated(), 2, iDurationTicks), true);
             }

             // A fixed centre point plus seven points about 20–27 units out form a ring, so the
             // core is always covered whatever the random spots were.
             List<Vector2> lv2Offsets = new List<Vector2>
             {
                 new Vector2(0f, 0f), new Vector2(-17f, -10f),
                 new Vector2(-16f, 11f), new Vector2(-2f, 26f),
                 new Vector2(13f, 19f), new Vector2(19f, 4f),
                 new Vector2(14f, -16f), new Vector2(-1f, -25f)
             };

             for (int i = 0; i < lv2Offsets.Count; i++)
             {
                 Vector2 v2Pos = lv2Offsets[i] + v2CreateGroundHoneyPos;

                 SortedAnimated saAbove = new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_QueenBee_GroundHoneyBigAbove, RenderMaster.SubRenderLayer.Unregistered);
                 SortedAnimated saBelow = new SortedAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_QueenBee_GroundHoneyBigBelow, RenderMaster.SubRenderLayer.Unregistered);
                 Program.game._EffectMaster_AddEffect(saAbove);
                 Program.game._EffectMaster_AddEffect(saBelow);
                 Program.game._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(saAbove.xRenderComponent.AsAnimated(), 2, iDurationTicks), true);
                 Program.game._EntityMaster_AddWatcher(new PeriodicalAnimationSwitch(saBelow.xRenderComponent.AsAnimated(), 2, iDurationTicks), true);
             }
             // Client creation is switched off only around the single AddDynamicEnvironment call
             // and switched back on right after it. An exception between the two would leave it
             // off.
             DynamicEnvironmentCodex.bClientCreationEnabled = false;

             // Uses iDynamicIDToUse, reserved on the server when the spew started and sent as
             // instruction 3, so every machine creates the slowing object under the same ID. It
             // takes the boss's height and collider layer.
             GenericSlowingThing iHoney = (GenericSlowingThing)(Program.game._EntityMaster_AddDynamicEnvironment(iDynamicIDToUse, (DynamicEnvironmentCodex.ObjectTypes)(ushort)377, v2CreateGroundHoneyPos, xOwner.xRenderComponent.fVirtualHeight, xOwner.xCollisionComponent.ibitCurrentColliderLayer));
             // The slowing area is a 40-radius sphere centred on the honey object, lasting the
             // same number of ticks as the visuals.
             iHoney.SetInfo(new SphereCollider(40f, Vector2.Zero, iHoney.xTransform, 0f, iHoney), fSlow, iDurationTicks, true);

             DynamicEnvironmentCodex.bClientCreationEnabled = true;
         }
         /// <summary>
         /// The *Add counters are penalties that lengthen each action's cooldown on every use. They
         /// are halved when the boss recovers from being downed and zeroed when damage cuts the
         /// downed state short. The matching markers store the iCounter value at the last use.
         /// </summary>
         public int iBeeRespawnAdd;
         public int iCounterAtLastBeeRespawn;
         public int iHoneySpewAdd;
         public int iCounterAtLastHoneySpew;
         public int iMachineGunAttackAdd;
         public int iLastMachineGunAttackAt;
         /// <summary>
         /// Ticks left in the knocked-down state. OnAttackHit sets it to 600, or 1200 after a
         /// perfect guard, and OnHitByAttack can cut it to 1.
         /// </summary>
         public int iDowned;

         /// <summary>
         /// Set to 600 in RogueLike and to 1000 by MakeAgressive.
         /// </summary>
         public float fAggroDistance = 200f;
         /// <summary>
         /// The boss tries a stinger only when the target is between fMinAttackDistance (25) and
         /// this distance (70).
         /// </summary>
         public float fFurthestAllowedDistance = 70f;
         float fMinAttackDistance = 25f;

         Vector2 v2CreateGroundHoneyPos = Vector2.Zero;
         int iCreateGroundHoney;
         /// <summary>
         /// Either 1 or -1; this is the direction the boss circles around its target.
         /// </summary>
         int fRotDir = 1;

         int iStingerShotsLeft;
         Vector2 v2TargetPos = Vector2.Zero;

         /// <summary>
         /// Ticks of push-back after a shielded hit. Each tick moves the boss back along its facing
         /// vector.
         /// </summary>
         public int iShieldKnockLol;
         public ushort iSpellIDToUse;
         ushort iDynamicIDToUse;

         /// <summary>
         /// Set after recovering from being downed. It lets the next guard spawn skip the cooldown
         /// without touching the marker or the penalty.
         /// </summary>
         public bool bFreeSpawn;

         int iCounter;
         int iNextHardUpdate;
         bool bInited;

         /// <summary>
         /// HP fraction stored at knockdown. Damage of more than 0.33 below it ends the downed
         /// state early.
         /// </summary>
         public float fDamagePctAtKnockdown = 1f;

         public int iMaxGuards = 2;
         /// <summary>
         /// Live guards. OnUpdate prunes any with zero or less HP, and the cap check counts this
         /// list.
         /// </summary>
         public List<Enemy> lxBeedDiGuards = new List<Enemy>();

         /// <summary>
         /// Ticks the boss must keep circling before a stinger is allowed. A new lock-on sets
         /// 60–289, and being hit sets 180.
         /// </summary>
         int iWannaCircleBaby;
         /// <summary>
         /// Angle in radians around the target used to place the circling point.
         /// </summary>
         float fCurrentRotation;

         /// <summary>
         /// Unit direction applied each tick as movement-speed steps while the animation can be
         /// cancelled by movement. Zero means stand still.
         /// </summary>
         Vector2 v2RandMoveDir = Vector2.Zero;

        #region UPDATES
         public override void OnClientUpdate()
         {
             // The first client tick enters the boss battle, matching the server's first OnUpdate
             // pass.
             if (!bInited)
             {
                 bInited = true;
                 (xOwner as Boss).EnterBattle(); 
             }

             // Same countdown as OnUpdate, so clients build the honey themselves from the position
             // sent in instruction 4.
             if (iCreateGroundHoney > 0)
             {
                 iCreateGroundHoney--;
                 if (iCreateGroundHoney == 0)
                 {
                     SpawnHoney();

                     if (Program.game.bUseDebugInRelease)
                     {
                         CAS.AddChatMessage("HONEY!");
                     }
                 }
             }
         }

         public override void OnUpdate()
         {
             // Remove dead guards
             for (int i = 0; i < lxBeedDiGuards.Count; i++)
             {
                 if (lxBeedDiGuards[i].xBaseStats.iHP <= 0)
                 {
                     // The i-- keeps the index on the element that shifted into the removed slot,
                     // so no guard is skipped.
                     lxBeedDiGuards.RemoveAt(i--); // damn you!
                 }
             }

             if (iCreateGroundHoney > 0)
             {
                 iCreateGroundHoney--;
                 if (iCreateGroundHoney == 0)
                 {
                     SpawnHoney();
                 }
             }

             if (!bInited)
             {
                 // Starts in a random animation 0–3 unless the spawn special animation 14 is
                 // playing. The boss is aggressive from the first pass.
                 if (xOwner.xRenderComponent.iActiveAnimation != 14)
                 {
                     xOwner.xRenderComponent.SwitchAnimation((byte)Program.GetTheGame().randomInLogic.Next(4));
                 }

                 bAggro = true;
                 bInited = true;
                 (xOwner as Boss).EnterBattle();
             }

             if (v2RandMoveDir != Vector2.Zero && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
             {
                 // Moves fMovementSpeed units per tick, for example 1.5 speed moves 1.5 units
                 // along the unit direction.
                 xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir;
             }

             if (iShieldKnockLol > 0)
             {
                 iShieldKnockLol--;
                 // get my direction
                 Vector2 v2Direction = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                 xOwner.xTransform.v2Pos -= v2Direction;
             }

             // When the countdown hits zero, the boss plays recovery animation 12, or 13 when
             // facing direction 3. Instruction 1 re-enables hit animations on clients, the
             // penalties are halved with integer division (5 becomes 2), and a free guard spawn is
             // granted.
             if (iDowned > 0)
             {
                 iDowned--;

                 ushort useMe = 12;
                 if (xOwner.byAnimationDirection == 3)
                 {
                     useMe = 13;
                 }

                 if (iDowned == 0)
                 {
                     xOwner.xRenderComponent.SwitchAnimation(useMe);
                     SendClientInstruction(1);
                     xOwner.bAutoSwitchToHitAnimation = true;

                     iBeeRespawnAdd /= 2;
                     iHoneySpewAdd /= 2;
                     iMachineGunAttackAdd /= 2;
                     bFreeSpawn = true;
                 }
             }

             // While catch mode is active and the boss is not downed and can move, it only walks
             // to the bait. It returns early and skips all target and attack logic.
             if (xCatchMode != null && iDowned == 0 && xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
             {
                 if (xCatchMode.enPhase == CatchMode.Phase.WaitingForBaitedEnemy)
                 {
                     float fDistToBait = 50000f;

                     WorldActor boom = xCatchMode.xView.xEntity;

                     Vector2 v2Target;
                     // The boss aims for a point 30 units beside the bait on its own side. A bait
                     // to the right means standing 30 units left of it.
                     if (boom.xTransform.v2Pos.X >= xOwner.xTransform.v2Pos.X)
                     {
                         v2Target = boom.xTransform.v2Pos - new Vector2(30f, 0f);
                     }
                     else
                     {
                         v2Target = boom.xTransform.v2Pos + new Vector2(30f, 0f);
                     }

                     fDistToBait = Vector2.Distance(v2Target, xOwner.xTransform.v2Pos);

                     if (boom != null)
                     {
                         // Within one tick's movement of the stand point, it starts the minigame,
                         // faces the bait (3 when the bait is left, else 1) and stops.
                         if (fDistToBait < xOwner.xBaseStats.fMovementSpeed)
                         {
                             xCatchMode.EnterMiniGame();
                             if (boom.xTransform.v2Pos.X < xOwner.xTransform.v2Pos.X)
                             {
                                 xOwner.xRenderComponent.SwitchAnimation(3);
                             }
                             else
                             {
                                 xOwner.xRenderComponent.SwitchAnimation(1);
                             }
                             v2RandMoveDir = Vector2.Zero;
                         }
                         else
                         {
                             // Otherwise it heads for the stand point. The 40-tick hold delays the
                             // first decision pass once catch mode ends.
                             iNextHardUpdate = 40;
                             v2RandMoveDir = (v2Target - xOwner.xTransform.v2Pos);
                             v2RandMoveDir = v2RandMoveDir.SafeNormalized();

                             xOwner.xRenderComponent.SwitchAnimation(xOwner.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
                         }
                     }
                 }

                 // Copies the position to the server position before the early return, the same as
                 // at the end of the method.
                 xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
                 return;
             }

             iCounter++;
             iNextHardUpdate--;
             iWannaCircleBaby--;

             // Main logic
             if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable && iNextHardUpdate <= 0)
             {
                 iNextHardUpdate = 10;

                 Game1 theGame = Program.GetTheGame();
                 Random randomInLogic = Program.GetTheGame().randomInLogic;
                 Rectangle recBounds = Program.GetTheGame().xLevelMaster.xCurrentLevel.recCurrentBounds;

                 WorldActor toAttack = null;

                 float fDist = 50000f;

                 if (bAggro)
                 {
                     // Picks the nearest target within fAggroDistance. The 50000 start value means
                     // any in-range target beats it.
                     var list = theGame._Enemy_GetTargetList(this, true);

                     foreach (var item in list)
                     {
                         float fLocal = Vector2.Distance(item.xTransform.v2Pos, xOwner.xTransform.v2Pos);
                         if (fLocal < fAggroDistance && fLocal < fDist)
                         {
                             toAttack = item;
                             fDist = fLocal;
                         }
                     }
                 }

                 if (xTauntSource != null)
                 {
                     if (Vector2.Distance(xTauntSource.xTransform.v2Pos, xOwner.xTransform.v2Pos) < fAggroDistance)
                     {
                         toAttack = xTauntSource;
                     }
                 }

                 // With nothing in range, the lock and circle timer reset, so the next target
                 // starts a fresh circle.
                 if (toAttack == null)
                 {
                     xPlayerLockedOnto = null;
                     iWannaCircleBaby = 0;
                 }

                 // GOGOGOGOGO
                 if (toAttack != null)
                 {
                     // Switches lock when there is none or the new target is more than 60 units
                     // closer than the current one's believed position. Current at 150: new at 80
                     // switches (80 < 90), new at 95 does not.
                     if (xPlayerLockedOnto == null || Vector2.Distance(toAttack.xTransform.v2Pos, xOwner.xTransform.v2Pos) < Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.3f), xOwner.xTransform.v2Pos) - 60f)
                     {
                         xPlayerLockedOnto = toAttack;
                         // The circle timer is only rolled when not already running, so switching
                         // targets mid-circle keeps the remaining time.
                         if (iWannaCircleBaby <= 0)
                         {
                             iWannaCircleBaby = 60 + randomInLogic.Next(230);
                         }

                         fRotDir = 1;
                         if (randomInLogic.Next(2) == 0)
                         {
                             fRotDir = -1;
                         }

                         // Seeds the circling angle from the direction to the newly locked target.
                         var v2NormTest = xPlayerLockedOnto.GetBelievedPosition(0.3f) - xOwner.xTransform.v2Pos;
                         v2NormTest.Normalize();
                         fCurrentRotation = (float)System.Math.Atan2(v2NormTest.X, -v2NormTest.Y);
                     }

                     // Honey cooldown is 450 ticks plus 150 per earlier spew: 450 first, 750 after
                     // two.
                     int iHoneySpewCooldown = 450 + iHoneySpewAdd * 150;
                     if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 15, 20) || // Honey Spew
                        Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 25, 30))
                     {
                         // While these animations play, an elapsed cooldown pushes the spew marker
                         // 120 ticks later. This delays the next spew instead of starting one
                         // mid-animation.
                         if (iCounter - iHoneySpewCooldown > iCounterAtLastHoneySpew)
                         {
                             iCounterAtLastHoneySpew += 120;
                         }

                         // Turn side to side
                         Vector2 v2TargetDist = xPlayerLockedOnto.GetBelievedPosition(0.3f);
                         // The boss steers to a point 23 units beside the target: to its left when
                         // facing direction 1, to its right otherwise.
                         if (xOwner.byAnimationDirection == 1)
                         {
                             v2TargetDist.X -= 23f;
                         }
                         else
                         {
                             v2TargetDist.X += 23f;
                         }
                         v2RandMoveDir = v2TargetDist - xOwner.xTransform.v2Pos;
                         v2RandMoveDir.Normalize();
                         return;
                     }
                     else if (iCounter - iHoneySpewCooldown > iCounterAtLastHoneySpew)
                     {
                         // Directions 0 and 2 are turned at random into 1 or 3, since the spew
                         // animations 21 and 22 only exist for those two.
                         byte byNewAnimationDir = xOwner.byAnimationDirection;
                         if (byNewAnimationDir == 0 || byNewAnimationDir == 2)
                         {
                             byNewAnimationDir = (CAS.RandomInLogic.Next(2) == 0) ? (byte)1 : (byte)3;
                         }
                         if (byNewAnimationDir == 1)
                         {
                             xOwner.xRenderComponent.SwitchAnimation(21);
                         }
                         else
                         {
                             xOwner.xRenderComponent.SwitchAnimation(22);
                         }

                         iCounterAtLastHoneySpew = iCounter;
                         // The honey's dynamic ID is reserved now and sent as instruction 3. The
                         // puddle itself comes later, from callback 5, SpewHoney and the 20-tick
                         // countdown.
                         iDynamicIDToUse = DynamicEnvironment.iIDPool++;
                         SendClientInstruction(3, iDynamicIDToUse);
                         iHoneySpewAdd++;
                         return;
                     }
                     else
                     {
                         // Guard cap is 1 + effective players + difficulty, plus 1 below half HP.
                         // For example, 2 players at difficulty 1 and 40% HP give 5.
                         int iMaxGuardsIThink = 1 + (theGame._Enemy_GetEffectivePlayerNumber());
                         iMaxGuardsIThink += CAS.DifficultySetting;
                         if (xOwner.xBaseStats.HPAsPercentage < 0.5f)
                         {
                             iMaxGuardsIThink++;
                         }

                         // At the cap the marker is refreshed every pass, so the respawn cooldown
                         // only starts running once a guard dies.
                         if (lxBeedDiGuards.Count >= iMaxGuardsIThink)
                         {
                             iCounterAtLastBeeRespawn = iCounter;
                         }
                         
                         // Cooldown is 800 - 500×HP fraction, plus 200 per earlier spawn, minus
                         // 200 above difficulty 0. At full HP, first spawn, difficulty 1: 800 -
                         // 500 - 200 = 100. At 20% HP after two spawns: 800 - 100 + 400 - 200 =
                         // 900.
                         int iBeeRespawnCooldown = 800 - (int)(500f * xOwner.xBaseStats.HPAsPercentage);
                         iBeeRespawnCooldown += iBeeRespawnAdd * 200;
                         if (CAS.DifficultySetting > 0)
                         {
                             iBeeRespawnCooldown -= 200;
                         }

                         if (bFreeSpawn || iCounter - iBeeRespawnCooldown > iCounterAtLastBeeRespawn)
                         {
                             // Animation 23 or 24 starts the spawn. The guards themselves come
                             // from SpawnBeeDiGuard, called by Recall.
                             var animChoice = xOwner.byAnimationDirection == 1 ? (ushort)23 : (ushort)24;
                             xOwner.xRenderComponent.SwitchAnimation(animChoice, Animation.CancelOptions.IgnoreIfPlaying);

                             if (!bFreeSpawn)
                             {
                                 iCounterAtLastBeeRespawn = iCounter;
                                 iBeeRespawnAdd++;
                             }
                             bFreeSpawn = false;
                             return;
                         } // Spawn Guards Attack

                         bool bDidMachineGunCheck = false;
                         float fDist2 = Vector2.Distance(xPlayerLockedOnto.GetBelievedPosition(0.3f), xOwner.xTransform.v2Pos);
                         // Stinger Attack Check
                         if (iWannaCircleBaby <= 0 && (fDist2 <= fFurthestAllowedDistance && fDist2 >= fMinAttackDistance))
                         {
                             // The boss also needs to be within 8 units vertically of the target.
                             // Otherwise the circling movement keeps adjusting position.
                             if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.GetBelievedPosition(0.3f).Y) <= 8f) // Attempt to straighten...
                             {
                                 // Base chance is 0.5, raised to 1 with no guards and 0.75 with
                                 // one, plus 0.1 per earlier stinger burst. With no bursts yet the
                                 // chance is forced to 0, so the first check practically always
                                 // picks the stinger branch.
                                 float fChanceMachineGunAttack = 0.5f;
                                 if (lxBeedDiGuards.Count == 0)
                                 {
                                     fChanceMachineGunAttack = 1f;
                                 }
                                 else if (lxBeedDiGuards.Count == 1)
                                 {
                                     fChanceMachineGunAttack = 0.75f;
                                 }

                                 fChanceMachineGunAttack += 0.1f * iMachineGunAttackAdd;
                                 if (iMachineGunAttackAdd == 0) // i.e. if she is new! aka, mean.
                                 {
                                     fChanceMachineGunAttack = 0f;
                                 }

                                 int iCDMachineGunCheck = 450;
                                 // Check spacing is 450 × (1 - chance/2): chance 0 gives 450, 0.6
                                 // gives 315, 1.1 gives 202 after truncation. A chance above 1
                                 // always picks the attack animation.
                                 iCDMachineGunCheck = (int)(iCDMachineGunCheck * (1f - (fChanceMachineGunAttack / 2f))); // MUAHAHAHAHAHAHAH

                                 if (iCounter - iCDMachineGunCheck > iLastMachineGunAttackAt)
                                 {
                                     iLastMachineGunAttackAt = iCounter;
                                     if (CAS.RandomInLogic.NextDouble() <= fChanceMachineGunAttack)
                                     {
                                         // Enemy attack animation 4 when the target is to the
                                         // right, 5 otherwise.
                                         if(xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.GetBelievedPosition(0.3f).X )
                                             Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 4);
                                         else
                                             Program.GetTheGame()._Enemy_EnterAttackAnimation(xOwner, 5);
                                     }
                                     else // bloop bloop bloop
                                     {
                                         // Fires 3 + difficulty stingers, for example 5 at
                                         // difficulty 2, and raises the penalty that also feeds
                                         // the chance above.
                                         DoStingerAttacks(2 + (CAS.DifficultySetting + 1));
                                         iMachineGunAttackAdd++;
                                     }
                                     bDidMachineGunCheck = true;
                                 }
                             }

                             // These only take effect when a check ran, since circling otherwise
                             // overwrites both. The zero hold makes the next tick decide again.
                             v2RandMoveDir = Vector2.Zero;
                             iNextHardUpdate = 0;
                         }

                         // Each circling pass turns 0.15 rad and repeats every 5 ticks, about 0.03
                         // rad per tick. The boss faces the target while heading for a point 62
                         // units from it at the current angle.
                         if (!bDidMachineGunCheck)
                         {
                             // Circle around
                             fCurrentRotation += fRotDir * 0.15f;
                             iNextHardUpdate = 5;
                             Vector2 v2Norm = xPlayerLockedOnto.GetBelievedPosition(0.3f) - xOwner.xTransform.v2Pos;
                             v2Norm.Normalize();
                             byte byAnimationDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Norm);
                             xOwner.xRenderComponent.SwitchAnimation(byAnimationDir);

                             // Determine TargetPos
                             float fX = (float)System.Math.Cos(fCurrentRotation);
                             float fY = (float)System.Math.Sin(fCurrentRotation);
                             float fMagnitude = 62f;
                             v2TargetPos = xPlayerLockedOnto.GetBelievedPosition(0.3f) + new Vector2(fX * fMagnitude, fY * fMagnitude);

                             // Go to Target Gogogogo
                             v2RandMoveDir = v2TargetPos - xOwner.xTransform.v2Pos;
                             v2RandMoveDir.Normalize();
                         }
                     }
                 }
                 else
                 {
                     // Outside the level bounds, the boss heads for the centre of the bounds for
                     // 70–109 ticks.
                     if (!recBounds.Contains((int)xOwner.xTransform.v2Pos.X, (int)xOwner.xTransform.v2Pos.Y))
                     {
                         iNextHardUpdate = 70 + randomInLogic.Next(40);
                         v2RandMoveDir = new Vector2(recBounds.Center.X, recBounds.Center.Y) - xOwner.xTransform.v2Pos;
                         v2RandMoveDir.Normalize();
                         byte byAnimationDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                         xOwner.xRenderComponent.SwitchAnimation(byAnimationDir);
                     }
                     else if (randomInLogic.Next(20) == 1)
                     {
                         // A 1-in-20 roll wanders in a random direction for 45 ticks. Most other
                         // passes (9 in 10) stop in place, and the rest keep the previous
                         // movement.
                         iNextHardUpdate = 45;

                         v2RandMoveDir = new Vector2(-1f + (float)randomInLogic.NextDouble() * 2f, -1f + (float)randomInLogic.NextDouble() * 2f);
                         v2RandMoveDir.Normalize();

                         byte byAnimationDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2RandMoveDir);
                         xOwner.xRenderComponent.SwitchAnimation(byAnimationDir);
                     }
                     else if (randomInLogic.Next(10) != 1)
                     {
                         iNextHardUpdate = 10;
                         v2RandMoveDir = Vector2.Zero;
                         xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection);
                     }
                 }
             }

             // Keeps the server position equal to the local position after movement.
             xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
         }
        #endregion

        #region ANIMATIONCALLBACKS
         public override void OnAnimationCallback(AnimationInstruction xIns)
         {
             // Callbacks dispatch on the event's first alterable value.
             if (xIns.xEvent.afAlterableValues[0] == 0f) // Flying OFF
             {
                 xOwner.xCollisionComponent.lxHitboxColliders[0].bIsFlying = false;
             }
             else if (xIns.xEvent.afAlterableValues[0] == 1f) // Flying ON
             {
                 xOwner.xCollisionComponent.lxHitboxColliders[0].bIsFlying = true;
                 // Raises trigger flag 20000, the same ID that OnAttackHit adds to the active
                 // flags.
                 Program.GetTheGame()._Trigger_HandleTriggerEvent((FlagCodex.FlagID)(ushort)20000);
             }
             else if (xIns.xEvent.afAlterableValues[0] == 2f) // Stinger Hit OFF
             {
                 // Restores the animation sync that SpecialConditionsOnSpawn turned off.
                 xOwner.bSyncAnimationWithServer = true;
             }
             else if (xIns.xEvent.afAlterableValues[0] == 3f) // Stinger Hit ON
             {
                 // AddStinger
                 _EnemySpells_QueenBeeStinger newSpell = (_EnemySpells_QueenBeeStinger)Program.game._EntityMaster_AddSpellInstance(iSpellIDToUse++, SpellCodex.SpellTypes.QueenBeeStinger, xOwner, xOwner.xTransform.v2Pos);
                 int iDirectionMultiplier = xOwner.byAnimationDirection == 1 ? 1 : -1;
                 // The spell starts 3 units forward and 24 up and aims 14 units forward at ground
                 // level, mirrored by the facing sign.
                 newSpell.v2Origin = xOwner.xTransform.v2Pos + new Vector2(3 * iDirectionMultiplier, -24f);
                 newSpell.v2Target = xOwner.xTransform.v2Pos + new Vector2(14 * iDirectionMultiplier, 0f);
                 newSpell.xAttackPhasePlayer.xStats.v2AttackDirectionOverride = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
                 newSpell.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight;
                 // Hits players and neutrals on the boss's current collider layer, deals the
                 // boss's ATK, and has 0.4 strength against shields.
                 newSpell.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                 newSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Players);
                 newSpell.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.Neutrals);
                 newSpell.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                 newSpell.xAttackPhasePlayer.xStats.fStrengthVersusShields = 0.4f;
                 // Travel time is 6 ticks, 4 from difficulty 3 up.
                 newSpell.iTravelTime = 6;
                 if (CAS.DifficultySetting >= 3)
                 {
                     newSpell.iTravelTime = 4;
                 }

                 if (iDirectionMultiplier == -1)
                 {
                     newSpell.xRenderComponent.SwitchAnimation(1);
                 }
             }
             else if (xIns.xEvent.afAlterableValues[0] == 4f) // Maintain Stinger hit stance! :D
             {
                 // Clients do not decide repeats; they follow the server's choice sent as
                 // instruction 5.
                 if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                 {
                     return;
                 }

                 // While shots remain, the boss restarts stance 17 (target right) or 18 (target
                 // left). After the last shot it plays 19 or 20 by facing. DoStingerAttacks(4)
                 // gives three restarts, then the ending animation.
                 if (iStingerShotsLeft > 0)
                 {
                     iStingerShotsLeft--;

                     byte byResponseDir = 1;
                     if (xPlayerLockedOnto != null && xPlayerLockedOnto.GetBelievedPosition(0.3f).X < xOwner.xTransform.v2Pos.X)
                     {
                         byResponseDir = 3;
                     }
                     if (byResponseDir == 1)
                     {
                         xOwner.xRenderComponent.SwitchAnimation(17, Animation.CancelOptions.RestartIfPlaying);
                     }
                     else
                     {
                         xOwner.xRenderComponent.SwitchAnimation(18, Animation.CancelOptions.RestartIfPlaying);
                     }
                 }
                 else if (xOwner.byAnimationDirection == 1)
                 {
                     xOwner.xRenderComponent.SwitchAnimation(19, Animation.CancelOptions.RestartIfPlaying);
                 }
                 else
                 {
                     xOwner.xRenderComponent.SwitchAnimation(20, Animation.CancelOptions.RestartIfPlaying);
                 }

                 SendClientInstruction(5, xOwner.xRenderComponent.iActiveAnimation);
             }
             else if (xIns.xEvent.afAlterableValues[0] == 5f) // HONEY PUKE
             {
                 // The puke visual plays on every machine, drawn 5 units above the boss and
                 // mirrored when not facing direction 1.
                 SortedAnimated puke = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_QueenBee_HoneyPuke, RenderMaster.SubRenderLayer.Unregistered));
                 puke.xRenderComponent.fVirtualHeight = xOwner.xRenderComponent.fVirtualHeight + 5f;

                 if (xOwner.byAnimationDirection != 1)
                 {
                     puke.xRenderComponent.AsAnimated().SwitchAnimation(1);
                 }

                 // Only non-clients choose where the honey lands, 13 units ahead. Clients get that
                 // point through SpewHoney's instruction 4.
                 if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                 {
                     if (xOwner.byAnimationDirection == 1)
                     {
                         SpewHoney(xOwner.xTransform.v2Pos + new Vector2(13f, 0f));
                     }
                     else
                     {
                         SpewHoney(xOwner.xTransform.v2Pos + new Vector2(-13f, 0f));
                     }
                 }
             }
             else if (xIns.xEvent.afAlterableValues[0] == 6)
             {
                 if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                 {
                     // Queues the boss in the recall list; Recall then spawns the guards.
                     Program.game.xEntityMaster.lxToRecall.Add(xOwner);
                 }
             }
         } 
        #endregion
        /// <summary>
        /// Replays the instruction IDs that the server sends: 0 from OnAttackHit, 1 from downed
        /// recovery, 2 from DoStingerAttacks, 3 from the spew start, 4 from SpewHoney and 5 from
        /// the stinger stance callback. Parameters arrive as floats and are cast back.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if(byInstructionID == 0) // Doesn't swith anim upon Hit
            {
                xOwner.bAutoSwitchToHitAnimation = false;
            }
            else if (byInstructionID == 1) // does switch anim upon hit
            {
                xOwner.bAutoSwitchToHitAnimation = true;
            }
            else if (byInstructionID == 2) // Stinger
            {
                // The start ID is set before the call; on a client DoStingerAttacks does not touch
                // the pool, so it uses this ID.
                iSpellIDToUse = (ushort)afParams[0];
                DoStingerAttacks((int)afParams[1], (ushort)afParams[2]);
            }
            else if (byInstructionID == 3) // LilID for honey spew
            {
                iDynamicIDToUse = (ushort)afParams[0];
            }
            else if (byInstructionID == 4) // NewGroundHoneyPos
            {
                Vector2 v2Pos = new Vector2(afParams[0], afParams[1]);
                SpewHoney(v2Pos);
            }
            else if (byInstructionID == 5)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)afParams[0], Animation.CancelOptions.RestartIfPlaying);
            }
        }

        /// <summary>
        /// Spawns one guard, and a second one below 30% HP.
        /// </summary>
        public override void Recall()
        {
            SpawnBeeDiGuard();
            if (xOwner.xBaseStats.HPAsPercentage < 0.3f)
            {
                SpawnBeeDiGuard();
            }
        }

        public void SpawnBeeDiGuard()
        {
            // Each guard spawns within 10 units in a random direction, on the boss's collider
            // layer and height, with the recall effect.
            Enemy newG = Program.game._EntityMaster_AddEnemy(EnemyCodex.EnemyTypes.BeeDiGuard, xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInLogic) * 10f, xOwner.xCollisionComponent.ibitCurrentColliderLayer, xOwner.xRenderComponent.fVirtualHeight, true, Enemy.SpawnEffectType.RecallEffect, 1f);

            // Tracking the guard here makes it count toward the cap until its HP drops to zero or
            // less.
            lxBeedDiGuards.Add(newG);
            newG.bDropsAnyLoot = false;
            newG.bExpAwarded = true;

            // In the boss refight arena the guard is scaled like the other enemies there. In
            // RogueLike it is attached to the level's OpenGatesAtEnemyClear bagman.
            if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
            {
                BossRefightBagman.ScaleEnemy(newG);
            }
            if (CAS.GameMode == StateMaster.GameModes.RogueLike)
            {
                OpenGatesAtEnemyClear bm = Program.game._EntityMaster_GetBagmanOfType<OpenGatesAtEnemyClear>();
                bm.AttachEnemy(newG);
            }
        }

        /// <summary>
        /// Any hit stops movement, turns aggro on and forces 180 ticks of circling before the next
        /// stinger.
        /// </summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            v2RandMoveDir = Vector2.Zero;
            bAggro = true;
            iWannaCircleBaby = 180;
            float fChange = 0.33f;

            // While downed, losing more than 0.33 of the stored HP fraction sets iDowned to 1, so
            // the next OnUpdate tick ends it. The penalties are also zeroed. Knocked down at 0.8,
            // this triggers below 0.47; after a perfect guard the stored 0.55 triggers below 0.22.
            if (iDowned > 0)
            {
                float fHPPercent = xOwner.xBaseStats.HPAsPercentage;
                if (fHPPercent < (fDamagePctAtKnockdown - fChange))
                {
                    iDowned = 1;

                    iBeeRespawnAdd = 0;
                    iHoneySpewAdd = 0;
                    iMachineGunAttackAdd = 0;
                }
            }
        }

        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            // Reacts only when the boss's own attack was blocked by a shield.
            if (xAtColData.bShielded)
            {
                ushort useMe = 0;
                if (xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection == 3)
                {
                    useMe = 1;
                }
                // Knocked-back animation 8, or 9 when the current animation faces direction 3.
                xOwner.xRenderComponent.SwitchAnimation((ushort)(useMe + 8));

                // Pushes the boss back for 10 ticks and downs it for 600 ticks, while recording
                // its HP fraction at that moment.
                iShieldKnockLol = 10;
                iDowned = 600;
                fDamagePctAtKnockdown = xOwner.xBaseStats.iHP / (float)xOwner.xBaseStats.iMaxHP;

                // A perfect guard doubles the downed time to 1200 ticks and lowers the stored
                // fraction by 0.25, so more damage is needed to end the downed state early.
                if (xBaseStats.PerfectGuardDeflectionActive)
                {
                    iDowned *= 2;
                    fDamagePctAtKnockdown -= 0.25f;
                }

                // Disables the automatic hit animation locally and on clients through instruction
                // 0, so hits do not interrupt the downed animation.
                xOwner.bAutoSwitchToHitAnimation = false;
                SendClientInstruction(0);

                Program.GetTheGame().xGameSessionData.henActiveFlags.Add((FlagCodex.FlagID)(ushort)20000);
            }
        }
    }
}
