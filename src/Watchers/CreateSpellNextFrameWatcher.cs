/*
 * Four watchers that spread spell or object creation over several frames, each driven by repeated
 * Update calls and each ending by setting bToBeDestroyed. The arrow burst fires one arrow every
 * fourth Update in a direction fixed at construction. The smash-ball watcher waits ten Updates,
 * then places balls at random spots in the room's spawn rectangle that are spaced apart and clear
 * of static collision. The death-mark and stasis watchers count down only while no cutscene is
 * running. They then filter the enemy list and pick a random target for their spell; the stasis
 * watcher also tells clients about the new instance when running as server. All random choices use
 * CAS.RandomInLogic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;
using Lidgren.Network;

namespace Watchers
{
    public class ArrowMachineGunWatcher : Watcher
    {
        public int iArrowsToFire;
        public Vector2 v2Origin;
        public float fMaxRandomOffset;
        public PlayerView xOwner;

        /// <summary>
        /// Captured once from the owner's animation direction, so every arrow in the burst keeps
        /// that direction even if the player turns during it.
        /// </summary>
        public byte byFireDirection;

        /// <summary>
        /// Counts Updates since the last shot and is reset to 0 each time a shot is attempted.
        /// </summary>
        public int iCounter;

        public ArrowMachineGunWatcher(PlayerView xOwner, int iArrowsToFire, Vector2 v2Origin, float fMaxRandomOffset)
        {
            this.iArrowsToFire = iArrowsToFire;
            this.v2Origin = v2Origin;
            this.fMaxRandomOffset = fMaxRandomOffset;
            this.xOwner = xOwner;

            this.byFireDirection = xOwner.xEntity.byAnimationDirection;
        }

        public override void Update()
        {
            // Updates 1 to 3 return early and every fourth one acts. With 3 arrows, shots come on
            // Updates 4, 8 and 12, and the destroy flag is set on Update 16.
            iCounter++;
            if (iCounter < 4)
            {
                return;
            }
            iCounter = 0;
            if (iArrowsToFire > 0)
            {
                iArrowsToFire--;

                // The default (0, -4) covers the up direction and any value the three checks below
                // do not match.
                Vector2 v2FireOffset = new Vector2(0, -4);
                float fArrowVel = 16;
                if (byFireDirection == Enums.Clockwise90_Right)
                {
                    v2FireOffset = new Vector2(6, 0); //right
                }
                else if (byFireDirection == Enums.Clockwise180_Bot)
                {
                    v2FireOffset = new Vector2(0, 4); //bot
                }
                else if (byFireDirection == Enums.Clockwise270_Left)
                {
                    v2FireOffset = new Vector2(-6, 0); //left
                }
                // Jitter is a random direction times a random fraction in [0, 1) of
                // fMaxRandomOffset, so each arrow lands somewhere within that radius of the
                // directional offset.
                v2FireOffset += Utility.RandomizeVector2Direction(CAS.RandomInLogic) * (float)CAS.RandomInLogic.NextDouble() * fMaxRandomOffset;

                _Spells_ArrowInstance xArrow = (_Spells_ArrowInstance)(Program.GetTheGame()._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._BaseArrow, xOwner.xEntity, v2Origin + v2FireOffset, true, fArrowVel, byFireDirection, 0f));
                xArrow.xSpellOwner = xOwner.xEntity;
                xArrow.fVelocity = fArrowVel;
                // Travel direction comes from byFireDirection, so it matches the sprite and
                // offset chosen at construction.
                xArrow.v2Direction = Utility.AnimationDirectionToVector2(byFireDirection);
                ((SphereCollider)xArrow.xAttackPhaseEnemy.lxCurrentColliders[0]).fRadius = 9;
                // A chained assignment: the enemy collider and both environment colliders all take
                // the owner's movement-collider layer bits.
                xArrow.xAttackPhaseEnemy.lxCurrentColliders[0].ibitLayers =
                    xArrow.xAttackPhaseEnvironment.lxCurrentColliders[0].ibitLayers =
                    xArrow.xAttackPhaseEnvironment.lxCurrentColliders[1].ibitLayers = xOwner.xEntity.xCollisionComponent.xMovementCollider.ibitLayers;
                xArrow.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Enemies);
                if (Program.GetTheGame().xGameSessionData.bPvPEnabled)
                {
                    xArrow.xAttackPhaseEnemy.lenLayers.Add(Collider.ColliderLayers.Players);
                }
                xArrow.xAttackPhaseEnemy.xStats.fKnockBack = 10f;
                xArrow.xAttackPhaseEnemy.xStats.v2KnockbackDirectionOverride = xArrow.v2Direction;
                xArrow.xAttackPhaseEnemy.xStats.enAttackElement = AttackStats.Element.Neutral;
                xArrow.xAttackPhaseEnemy.xStats.enAttackType = AttackStats.Type.Bow;
                xArrow.xAttackPhaseEnemy.xStats.sAttackHandle = "Bolt";
                // Damage is set only for bow levels 1 to 6; any other level leaves whatever
                // iBaseDamage the new instance already holds.
                switch (xOwner.xEntity.BowLevel)
                {
                    case 1:
                        xArrow.xAttackPhaseEnemy.xStats.iBaseDamage = 80;
                        break;
                    case 2:
                        xArrow.xAttackPhaseEnemy.xStats.iBaseDamage = 200;
                        break;
                    case 3:
                        xArrow.xAttackPhaseEnemy.xStats.iBaseDamage = 280;
                        break;
                    case 4:
                        xArrow.xAttackPhaseEnemy.xStats.iBaseDamage = 400;
                        break;
                    case 5:
                        xArrow.xAttackPhaseEnemy.xStats.iBaseDamage = 600;
                        break;
                    case 6:
                        xArrow.xAttackPhaseEnemy.xStats.iBaseDamage = 750;
                        break;
                }
                // Damage is halved once in RogueLike and once more unconditionally, with integer
                // division. Level 6 gives 750 → 375, or 187 in RogueLike; level 4 gives 400 → 200,
                // or 100 in RogueLike.
                if (CAS.GameMode == StateMaster.GameModes.RogueLike)
                {
                    xArrow.xAttackPhaseEnemy.xStats.iBaseDamage /= 2;
                }
                xArrow.xAttackPhaseEnemy.xStats.iBaseDamage /= 2;
                xArrow.xAttackPhaseEnemy.xStats.fDamageModifier *= 1f;
                int iCharge = 0;
                float fAimAccessory = 0f;
                if (xOwner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.IncreasedARC))
                {
                    // The 1.15 boost is applied after the halving, and the cast truncates: 375
                    // becomes 431.
                    xArrow.xAttackPhaseEnemy.xStats.iBaseDamage = (int)(xArrow.xAttackPhaseEnemy.xStats.iBaseDamage * 1.15f);
                }

                // Charge is fixed at 0 here, and the same 0 is passed to the arrow trail below.
                xArrow.iCharge = iCharge;

                xArrow.xAttackPhaseEnemy.xStats.fDamageModifier += fAimAccessory;
                xArrow.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.StaticEnvironment);
                xArrow.xAttackPhaseEnvironment.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                xArrow.xAttackPhaseEnvironment.xStats.sAttackHandle = "Bolt";

                // The second environment collider is shifted 6 units back, against the firing
                // direction: up adds +y, right adds -x, down adds -y and left adds +x.
                if (byFireDirection == Enums.Clockwise0_Up)
                {
                    xArrow.xAttackPhaseEnvironment.lxCurrentColliders[1].xLocalTransform.v2Pos += new Vector2(0, 6);
                }

                else if (byFireDirection == Enums.Clockwise90_Right)
                {
                    xArrow.xAttackPhaseEnvironment.lxCurrentColliders[1].xLocalTransform.v2Pos += new Vector2(-6, 0);
                }
                else if (byFireDirection == Enums.Clockwise180_Bot)
                {
                    xArrow.xAttackPhaseEnvironment.lxCurrentColliders[1].xLocalTransform.v2Pos += new Vector2(0, -6);
                }
                else if (byFireDirection == Enums.Clockwise270_Left)
                {
                    xArrow.xAttackPhaseEnvironment.lxCurrentColliders[1].xLocalTransform.v2Pos += new Vector2(6, 0);
                }

                xArrow.xRenderComponent.fVirtualHeight = xOwner.xEntity.xRenderComponent.fVirtualHeight;
                xArrow.xRenderComponent.SwitchAnimation(byFireDirection);
                xArrow.xRenderComponent.fScale = 0.7f;
                xArrow.xEffect = Program.GetTheGame()._EffectMaster_AddEffect(new Effect_ArrowTrail(xArrow, byFireDirection, iCharge));
            }
            else
            {
                bToBeDestroyed = true;
            }
        }
    }

    /// <summary>
    /// Places the owner's smash balls once, shortly after it starts.
    /// </summary>
    public class RoomStartSmashBallSpawnWatcher : Watcher
    {
        public int iCounter;
        public int iNumberOfBalls;
        public PlayerView xView;

        public RoomStartSmashBallSpawnWatcher(PlayerView xOwner, int iNumberOfBalls)
        {
            xView = xOwner;
            this.iNumberOfBalls = iNumberOfBalls;
        }

        public override void Update()
        {
            iCounter++;
            // Work happens only on the tenth Update. The watcher is flagged in the same call, even
            // if some balls could not be placed.
            if (iCounter == 10)
            {
                // Accepted positions are collected so that later balls keep their distance from
                // earlier ones.
                List<Vector2> lv2AlreadyUsed = new List<Vector2>();
                for (int i = 0; i < iNumberOfBalls; i++)
                {
                    Vector2 v2Pos;
                    // When no position is found, that ball is skipped and the loop moves on to the
                    // next.
                    if (TryFindSpawnPos(lv2AlreadyUsed, out v2Pos))
                    {
                        lv2AlreadyUsed.Add(v2Pos);
                        // The post-increment passes the current pool value as the new ball's ID
                        // and then advances the pool.
                        SmashBall xSmashBALL = SmashBall.SpawnBall(DynamicEnvironment.iIDPool++, v2Pos, 1, 0, xView.xEntity.byPlayerNumberOnServer);
                        if (xSmashBALL == null)
                        {
                            // A failed spawn skips this slot, and the remaining balls are still
                            // attempted.
                            continue;
                        }
                        ///We need to give it the right layer data for this player
                        xSmashBALL.xCollisionComponent.ChangeColliderLayer(xView.xEntity.xCollisionComponent.ibitCurrentColliderLayer);
                        xSmashBALL.xRenderComponent.fVirtualHeight = xView.xEntity.xRenderComponent.fVirtualHeight;
                        xSmashBALL.iHitNumber = 2;
                        xSmashBALL.xRenderComponent.SwitchAnimation(SmashBall.AnimationHandles.Spin);
                    }
                }
                bToBeDestroyed = true;
            }
        }

        /// <summary>
        /// Samples random points in the current room's spawn rectangle. A point is rejected while
        /// it lies within 40 units of an already used point or the static-collision check returns
        /// true. The spacing check runs only on attempts 1 to 19, so attempts 20 to 99 test
        /// collision alone. The method gives up after 100 attempts, and v2Chosen receives the last
        /// sample either way. It returns true only if the loop ended with fewer than 100 attempts.
        /// </summary>
        public bool TryFindSpawnPos(List<Vector2> lv2AlreadyUsed, out Vector2 v2Chosen)
        {
            Vector2 v2Point;
            int iFails = 0;
            bool bFoundAlready;
            do
            {
                iFails++;
                bFoundAlready = false;
                v2Point = Utility.RandomizePositionInsideRectangle(CAS.CurrentRoom.recSpawnRectangle, CAS.RandomInLogic);
                if (iFails < 20)
                {
                    foreach (Vector2 v2 in lv2AlreadyUsed)
                    {
                        if (Vector2.Distance(v2, v2Point) < 40)
                        {
                            bFoundAlready = true;
                        }
                    }
                }
            } while ((bFoundAlready || Program.game._CollisionMaster_CheckVsStatic(v2Point, 10, 1)) && iFails < 100);
            v2Chosen = v2Point;
            if (iFails < 100)
            {
                return true;
            }
            return false;
        }
    }

    public class RoomStartDeathMarkSpawnWatcher : Watcher
    {
        public PlayerView xOwnerView;
        /// <summary>
        /// The constructor replaces this initial value with 8, so the countdown starts at 8.
        /// </summary>
        public int iDelay = 20;

        public RoomStartDeathMarkSpawnWatcher(PlayerView xOwnerView)
        {
            this.xOwnerView = xOwnerView;
            iDelay = 8;
        }

        public override void Update()
        {
            // The countdown pauses while a cutscene is running.
            if (Program.game.xCutsceneMaster.bInCutscene)
            {
                return;
            }
            iDelay--;
            if (iDelay <= 0)
            {
                bToBeDestroyed = true;
                // The enemies are copied into a list so that candidates can be removed without
                // touching the enemy dictionary.
                List<Enemy> lxCandidates = Program.game.dixEnemyList.Values.ToList();
                for (int i = 0; i < lxCandidates.Count; i++)
                {
                    //Remove untargetable enemies.
                    if (lxCandidates[i].xBaseStats.bUntargetable ||
                        lxCandidates[i].xBaseStats.iHP <= 0 || lxCandidates[i].xBaseStats.bUltimateGuard || lxCandidates[i].xBaseStats.bDamageIneffective ||
                        lxCandidates[i].enType == EnemyCodex.EnemyTypes.MtBloom_CrystalBeetleRed ||
                        lxCandidates[i].enType == EnemyCodex.EnemyTypes.Chicken)
                    {
                        // The post-decrement makes the next pass re-check slot i, which now holds
                        // the element shifted down from i + 1.
                        lxCandidates.RemoveAt(i--);
                    }
                }
                // With no eligible enemy, the watcher simply ends, since it was already flagged
                // above.
                if (lxCandidates.Count == 0)
                {
                    this.bToBeDestroyed = true;
                    return;
                }
                else
                { 
                    //Pick a random enemy and create a death mark around it. 
                    Enemy xChosen = null;
                    // Picks random candidates and drops any that already carry an active death
                    // mark, until an unmarked one is found or the list runs out. For example, with
                    // 3 candidates and 2 already marked, it ends on the third.
                    do
                    {
                        int i = CAS.RandomInLogic.Next(lxCandidates.Count);
                        xChosen = lxCandidates[i];
                        if (_Spells_DeathMarkInstance.GetActiveInstanceOfEnemy(xChosen) != null)
                        {
                            xChosen = null;
                            lxCandidates.RemoveAt(i);
                        }
                    } while (xChosen == null && lxCandidates.Count > 0);
                    if (xChosen == null)
                    {
                        // When every candidate is already marked, no mark is made.
                        return;
                    }
                    int iPowerLevel = 3;
                    // Damage is (ATK + MATK) × base% / 100 plus (ATK + MATK) × perLevel% / 100 ×
                    // 3, and each part is truncated on its own. With ATK + MATK = 200, base 50 and
                    // per level 10, that is 100 + 60 = 160.
                    int iDamage = (int)((xOwnerView.xEntity.xBaseStats.iATK + xOwnerView.xEntity.xBaseStats.iMATK) * (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkMaxDamage_MultiplierOfATKAndMATKInPCTBase) / 100.0f));
                    iDamage += (int)((xOwnerView.xEntity.xBaseStats.iATK + xOwnerView.xEntity.xBaseStats.iMATK) * (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_DeathMarkMaxDamage_MultiplierOfATKAndMATKInPCTPerLevel) / 100.0f) * iPowerLevel);
                    _Spells_DeathMarkInstance xMark = (_Spells_DeathMarkInstance)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Utility_DeathMark, xOwnerView.xEntity, xChosen.xTransform.v2Pos, true, iDamage, xChosen.iID, iPowerLevel);
                    xMark.iMaxAmount = iDamage;
                    xMark.xEnemy = xChosen;
                    xMark.iPowerLevel = iPowerLevel;
                    xMark.Spawn();
                }
            }
        }
    }


    public class RoomStartStasisSpawnWatcher : Watcher
    {
        public PlayerView xOwnerView;
        /// <summary>
        /// When true, an existing stasis instance is told to wake before the new one is created.
        /// </summary>
        public bool bWakeOthers;
        public int iDelay = 20;

        public RoomStartStasisSpawnWatcher(PlayerView xOwnerView, bool bWakeOthers = false)
        {
            this.xOwnerView = xOwnerView;
            iDelay = 8;
            this.bWakeOthers = bWakeOthers;
        }

        public override void Update()
        {
            if (Program.game.xCutsceneMaster.bInCutscene)
            {
                return;
            }
            iDelay--;
            if (iDelay <= 0)
            {
                bToBeDestroyed = true;
                List<Enemy> lxCandidates = Program.game.dixEnemyList.Values.ToList();
                for (int i = 0; i < lxCandidates.Count; i++)
                {
                    //Remove untargetable enemies.
                    if (lxCandidates[i].xBaseStats.bUntargetable ||
                        lxCandidates[i].enType == EnemyCodex.EnemyTypes.Chicken ||
                        lxCandidates[i].enType == EnemyCodex.EnemyTypes.Lood_Gold || lxCandidates[i].enType == EnemyCodex.EnemyTypes.Lood_Health || lxCandidates[i].enType == EnemyCodex.EnemyTypes.Lood_Item || lxCandidates[i].enType == EnemyCodex.EnemyTypes.Lood_TalentOrb || lxCandidates[i].enType == EnemyCodex.EnemyTypes.Lood_Pin)
                    {
                        lxCandidates.RemoveAt(i--);
                    }
                }
                if (lxCandidates.Count == 0)
                {
                    this.bToBeDestroyed = true;
                    return;
                }
                else
                {
                    //Pick a random enemy and put it in stasis. 
                    Enemy xChosen = null;

                    // The chosen enemy is not checked for an existing stasis instance.
                    int i = CAS.RandomInLogic.Next(lxCandidates.Count);
                    xChosen = lxCandidates[i];

                    _Spells_StasisInstance xOldInstance = _Spells_StasisInstance.GetActiveInstanceIfAny();
                    if (xOldInstance != null && bWakeOthers)
                    {
                        xOldInstance.WakeSoon();
                    }
                    
                    int iPowerLevel = 4;
                    
                    _Spells_StasisInstance xMark = (_Spells_StasisInstance)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Utility_Stasis, xOwnerView.xEntity, xChosen.xTransform.v2Pos, false, xChosen.iID, iPowerLevel);
                    xMark.xEnemy = xChosen;
                    xMark.iPowerLevel = iPowerLevel;
                    xMark.Spawn();

                    //Sync
                    xMark.bAutoDestructInNetwork = false;
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                    {
                        OutMessage xMessage = Program.game._Network_CreateMessage();
                        xMessage.Write((byte)119);
                        xMessage.Write(xChosen.iID); //enemyID
                        xMessage.Write(xMark.iID);//stasis instance ID
                        xMessage.Write((byte)xMark.iPowerLevel);
                        Program.game._Network_SendMessage(xMessage, SequenceChannel.PrioritySpells_20, NetDeliveryMethod.ReliableOrdered);
                    }
                }
            }
        }
    }
}
