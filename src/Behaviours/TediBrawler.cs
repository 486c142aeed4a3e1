/*
 * Runs a melee enemy's AI each frame. While inactive it only mirrors its position into the server
 * position. Once active it re-evaluates every few frames: it locks onto the nearest living player
 * in range, strikes when lined up along an axis at close range, and otherwise walks toward a point
 * beside the player on one of four engage sides. A brawler whose partner on the same target holds
 * a horizontal side takes a vertical one, and the reverse. Attack and animation callbacks reset
 * the timers, toggle the hitbox's flying flag and play shield-recoil animations, while Kill hands
 * the body over to ghost collision and stops the AI.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    public class TediBrawler : EnemyBehaviour
    {
        /// <summary>
        /// Players at or beyond this distance are ignored when a target is picked.
        /// </summary>
        float fAggroDistance = 800;
        /// <summary>
        /// Attacks start only when the distance to the target lies between fMinAttackDistance and
        /// this value, both ends included.
        /// </summary>
        float fFurthestAllowedDistance = 35;
        float fMinAttackDistance = 5;
        /// <summary>
        /// Copied from the player dictionary's count on the first active update and used to scale
        /// the random chances and the circling countdown.
        /// </summary>
        int iNumberOfPlayers = 1;

        /// <summary>
        /// Radius of the orbit point computed around the target; set back to 50 after an attack and
        /// cut to 30 by the shortcut roll.
        /// </summary>
        float fTargetDistance = 50;
        Vector2 v2TargetPos = Vector2.Zero;
        /// <summary>
        /// Orbit step sign, +1 or -1, rolled again on every target update.
        /// </summary>
        int fRotDir = 1;
        /// <summary>
        /// Per-frame heading, multiplied by movement speed and added to the position at the start
        /// of each active update; zero means stand still.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Side the brawler approaches its target from: 0 to 3 are directions passed to
        /// Utility.AnimationDirectionToVector2, and 4 means no side is chosen.
        /// </summary>
        byte byEngageDir = 4;

        /// <summary>
        /// Counts active updates; drives the spawn walk and the minimum gap between orbit direction
        /// flips.
        /// </summary>
        int iCounter = 0;
        /// <summary>
        /// Frames left until the next target update: 10 between ordinary updates, 5 while circling,
        /// and 0 to run again on the very next frame.
        /// </summary>
        int iNextHardUpdate = 0;

        bool bInited = false;

        int iLastDirectionChange = 0;

        /// <summary>
        /// 1 makes the brawler stand and face its target until the next target update, which sets
        /// it back to 0.
        /// </summary>
        int iPassiveAction = 0;
        /// <summary>
        /// Countdown lowered every frame; while positive the brawler may pause, and at or below
        /// zero it may shorten its orbit radius.
        /// </summary>
        int iWannaCircleBaby = 0;

        float fCurrentRotation = 0;

        /// <summary>
        /// Frames left of shield recoil, during which the owner is pushed back each frame by its
        /// facing direction's vector.
        /// </summary>
        public int iShieldKnockLol = 0;
        /// <summary>
        /// Frames left of being knocked down; when it reaches zero a getting-up animation starts.
        /// </summary>
        public int iDowned = 0;
        
        /// <summary>
        /// Starts inactive, so OnUpdate only copies the position into the server position until
        /// bActive is set.
        /// </summary>
        public TediBrawler(Enemy xEnemy)
        {
            xOwner = xEnemy;
            bActive = false;
        }
        /// <summary>
        /// Returns byEngageDir of the first other brawler that is alive, not queued for destruction
        /// and locked onto the same target, or 4 when there is none. The search follows the enemy
        /// dictionary's enumeration order, so with several matches only the first one counts.
        /// </summary>
        byte OtherBrawlerBotAttackDirection(WorldActor xTarget)
        {
            foreach (Enemy xE in Program.game.dixEnemyList.Values)
            {
                // Don't tewwy myself, or any dedd gwuy.
                if (xE == xOwner || xE.bToBeDestroyed || xE.xBaseStats.iHP <= 0)
                    continue;

                // Grr, whar are thou?
                if (xE.xBehaviour is TediBrawler && xE.xBehaviour.xPlayerLockedOnto == xTarget)
                {
                    return (xE.xBehaviour as TediBrawler).byEngageDir;
                }
            }

            // Return the wavvyness of tsoll.
            return 4;
        }
        /// <summary>
        /// Each frame it applies the heading and the knockback counters, ticks the countdowns, and
        /// runs the action logic only while the current animation can be cancelled by movement; the
        /// server position is synced at the end.
        /// </summary>
        public override void OnUpdate()
        {
            #region Inactivity Routine
            if (!bActive)
            {
                // Keeps the server position equal to the local position while idle, as the last
                // step of an active update does.
                xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;

                // Don do thinga... yet.
                return;
            }
            #endregion 

            #region Initialization
            if (!bInited)
            {
                // Picks one of the animations 0 to 3 at random on the first active frame.
                xOwner.xRenderComponent.SwitchAnimation((ushort)Program.game.randomInLogic.Next(4),Animation.CancelOptions.UseAnimationDefault);

                bAggro = true; // Tedis aggress like that.

                bInited = true;
                // Sampled once, so players who join or leave later don't change this brawler's
                // scaling.
                iNumberOfPlayers = Program.game.dixPlayers.Count;
            }
            #endregion

            #region Ma Boi Pushingn Routine
            if (v2RandMoveDir != Vector2.Zero)
            {
                float fPacer = 1;

                // Movement is applied before the target logic, so a heading chosen in this update
                // takes effect from the next frame on.
                xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2RandMoveDir * fPacer;
            }
            #endregion
            #region Ma Gobbu Boi Pushingo Routiné
            // Shieldy mutha
            if (iShieldKnockLol > 0)
            {
                iShieldKnockLol --;

                // Each recoil frame moves the owner one step back against its current facing, so
                // 10 frames of recoil push it ten steps.
                Vector2 v2Norze = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);

                xOwner.xTransform.v2Pos -= v2Norze;
            }

            // Okay there on het now.
            if (iDowned > 0)
            {
                iDowned--;

                // The getting-up animation is 12, or 13 when the owner faces direction 3.
                ushort ushdim = 12;

                if (xOwner.byAnimationDirection == 3)
                    ushdim = 13;

                // Okay can move nou.
                if (iDowned == 0)
                    xOwner.xRenderComponent.SwitchAnimation(ushdim,Animation.CancelOptions.UseAnimationDefault);
            }
            #endregion

            // These counters tick once per active frame, whatever animation is playing.
            iCounter++;
            iNextHardUpdate--;
            iWannaCircleBaby--;

            #region Action Routine
            // Nothing below runs during attacks or other animations that movement may not cancel,
            // so the countdowns can run past zero and the target update fires on the first
            // cancellable frame.
            if (xOwner.xRenderComponent.GetCurrentAnimation().bIsMoveCancellable)
            {
                // Passivity, prance in place.
                if (iPassiveAction == 1)
                {
                    // Turns toward the target using the animation 4 above the closest of the four
                    // facing directions.
                    Vector2 v2Dir = (xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);
                    v2Dir.Normalize();
                    byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2Dir);

                    xOwner.xRenderComponent.SwitchAnimation((ushort)(byDir + 4),Animation.CancelOptions.UseAnimationDefault);
                }

                // Ow here we goa!
                if (iNextHardUpdate <= 0)
                {

                    // Latency fixage.
                    iNextHardUpdate = 10;

                    Game1 xGameRef = Program.game;
                    Random xRand = Program.game.randomInLogic;

                    Rectangle recLevelBounds = Program.game.xLevelMaster.xCurrentLevel.recCurrentBounds;

                    // The starting value is above fAggroDistance, so only the aggro check limits
                    // who qualifies; the nearest player wins, and on a tie the one met first in
                    // dictionary order stays.
                    float fCloseness = 50000;
                    PlayerEntity xBestPlayer = null;
                    
                    if (bAggro)
                    {
                        // Target best player:
                        foreach (PlayerView xPlayer in xGameRef.dixPlayers.Values)
                        {
                            // Don do deadletting.
                            if (xPlayer.xViewStats.bIsDead) continue;

                            // Example: a player at (0,0) and the brawler at (300,400) give 500,
                            // which is under 800 and wins unless another living player is nearer.
                            float fDist = Vector2.Distance(xPlayer.xEntity.xTransform.v2Pos, xOwner.xTransform.v2Pos);

                            // Sure hendle this guyzor"
                            if (fDist < fAggroDistance && fDist < fCloseness)
                            {
                                xBestPlayer = (xPlayer.xEntity);
                                fCloseness = fDist;
                            }
                        }
                    }
                    
                    // With no living player in range, the brawler stops, zeroes its circling
                    // countdown and switches to the animation whose index equals its current
                    // facing direction.
                    if (xBestPlayer == null)
                    {
                        iWannaCircleBaby = 0;

                        // No target, stand still.
                        iNextHardUpdate = 10;
                        v2RandMoveDir = Vector2.Zero;

                        xOwner.xRenderComponent.SwitchAnimation(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection, Animation.CancelOptions.UseAnimationDefault);
                    }
                    else
                    {
                        // Cicle cockle boy
                        {
                            // There ara okiy recipient!
                            // Okay, so lets pap up somme satoray.
                            xPlayerLockedOnto = xBestPlayer;

                            
                            // Seeds the countdown with 60 to 289 frames only when it sits at
                            // exactly zero, as it does right after losing a target.
                            if (iWannaCircleBaby == 0)
                                iWannaCircleBaby = (60 + xRand.Next(230));
                            
                            fRotDir = 1;
                            if (xRand.Next(2) == 0)
                                fRotDir = - 1;

                            Vector2 v2ToPlayer = xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                            v2ToPlayer.Normalize(); 

                            // Angle toward the target taken as Atan2(X, -Y); the orbit step below
                            // adds to it.
                            fCurrentRotation = (float)Math.Atan2(v2ToPlayer.X,-v2ToPlayer.Y);

                            // Distance bands: 80 or more asks for SpeedUp and 50 or less for
                            // SlowDown, each only when movement speed isn't already 0.75 or 0.5.
                            float fHabDist = Vector2.Distance(xPlayerLockedOnto.xTransform.v2Pos, xOwner.xTransform.v2Pos);


                            // Mmmuve cloo8er
                            if (fHabDist >= 80)
                            {
                                // And cocknuss pressia
                                if (xOwner.xBaseStats.fMovementSpeed != 0.75f)
                                    SpeedUp();
                            }
                            else if (fHabDist <= 50)
                            {
                                // And cocknuss pressia
                                if (xOwner.xBaseStats.fMovementSpeed != 0.5f)
                                    SlowDown();
                            }

                            // Okay do des b *booop*.
                            bool bDidNotDoAnAttackNo = false;
                            // Example: brawler at (100,100) and target at (125,104) are about 25.3
                            // apart, inside 5 to 35. The Y gap of 4 is under 10 and the brawler's
                            // X is smaller, so attack 17 starts. If neither axis gap is under 10,
                            // no attack starts, but the brawler still stops.
                            if (fHabDist <= fFurthestAllowedDistance && fHabDist >= fMinAttackDistance)
                            {
                                // PUSHI ATTAC HORI
                                if (MathHelper.Distance(xOwner.xTransform.v2Pos.Y, xPlayerLockedOnto.xTransform.v2Pos.Y) < 10)
                                {
                                    // FAR RIGHT
                                    if (xOwner.xTransform.v2Pos.X < xPlayerLockedOnto.xTransform.v2Pos.X)
                                        Program.game._Enemy_EnterAttackAnimation(xOwner, 17);
                                    // FAR LEFT
                                    else   
                                        Program.game._Enemy_EnterAttackAnimation(xOwner, 19);

                                    // Neez to do an attec tho.
                                    bDidNotDoAnAttackNo = true;
                                }
                                // PUSHI ATTAC VERTI
                                else if (MathHelper.Distance(xOwner.xTransform.v2Pos.X, xPlayerLockedOnto.xTransform.v2Pos.X) < 10)
                                {
                                    // FAR RIGHT
                                    if (xOwner.xTransform.v2Pos.Y < xPlayerLockedOnto.xTransform.v2Pos.Y)
                                        Program.game._Enemy_EnterAttackAnimation(xOwner, 18);
                                    // FAR LEFT
                                    else 
                                        Program.game._Enemy_EnterAttackAnimation(xOwner, 16);

                                    // Neez to do an attec tho.
                                    bDidNotDoAnAttackNo = true;
                                }
                                
                                // Stopping here and zeroing the countdown makes the brawler check
                                // again every frame while it stays in striking range.
                                v2RandMoveDir = Vector2.Zero;
                                iNextHardUpdate = 0;
                            }

                            // Reached when no attack started in this update, including the
                            // in-range case where the target was not lined up.
                            if (!bDidNotDoAnAttackNo)
                            {

                                // Jak have selectrolated an atakkin directhio
                                Vector2 v2LockDir = Vector2.Zero;
                                // A side already chosen is dropped once the target lies on the far
                                // side of the brawler along that axis, for example side 1 once the
                                // target is to its right.
                                if (byEngageDir != 4)
                                {
                                    v2LockDir = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);

                                    // No longer ejngadingr wheb are on il!
                                    if ( (byEngageDir == 0 && v2LockDir.Y < 0) || (byEngageDir == 1 && v2LockDir.X > 0) ||
                                        (byEngageDir == 2 && v2LockDir.Y > 0) || (byEngageDir == 3 && v2LockDir.X < 0) )
                                    {
                                        // Choose new luck dir.
                                        byEngageDir = 4;
                                    }
                                }

                                // Can choose atakir directo, to sayh deal!
                                if (byEngageDir == 4)
                                {
                                    // Coin flip between a horizontal side (1 or 3) and a vertical
                                    // side (0 or 2); a partner on 0 or 2 forces horizontal, and a
                                    // partner on 1 or 3 forces vertical.
                                    int iAide = xRand.Next(2);

                                    // Locc att tejiplayas hpos!!!
                                    v2LockDir = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos);

                                    // Takkin aidé!
                                    byte bySayh = OtherBrawlerBotAttackDirection(xPlayerLockedOnto);

                                    // Coz tehr mun asegaisd'int.
                                    if ((iAide == 0 && bySayh != 3 && bySayh != 1) || bySayh == 0 || bySayh == 2)
                                    {
                                        // Horizontal choice: side 1 when the target is to the left
                                        // of the brawler, otherwise side 3.
                                        if (v2LockDir.X < 0 || bySayh == 3)
                                            // Coz the variblee says so.
                                            byEngageDir = 1;
                                        else
                                            // Coz the variblee says so.
                                            byEngageDir = 3;
                                    }
                                    else
                                    {
                                        // Vertical choice: side 2 when the target is above the
                                        // brawler (negative Y), otherwise side 0.
                                        if (v2LockDir.Y < 0 || bySayh == 0)
                                            // Coz the variblee says so.
                                            byEngageDir = 2;
                                        else
                                            // Coz the variblee says so.
                                            byEngageDir = 0; 
                                    }
                                }

                                // Move moving in a cirkle basedly oor ahr ve ey i think.
                                if (iPassiveAction == 0)
                                {
                                    // Orbit step of 0.1 radians per target update, taken back
                                    // below when the resulting orbit point lies more than 20 units
                                    // away.
                                    fCurrentRotation += fRotDir * 0.1f;

                                    // Circling runs the target logic every 5 frames instead of 10.
                                    iNextHardUpdate = 5;

                                    Vector2 v2ToPlayerpy = xPlayerLockedOnto.xTransform.v2Pos - xOwner.xTransform.v2Pos;
                                    v2ToPlayerpy.Normalize();

                                    byte byDir = Utility.ConvertV2DirectionToClosestAnimationDirection(v2ToPlayerpy);

                                    // Walking animations sit 8 above the four facing directions.
                                    xOwner.xRenderComponent.SwitchAnimation((ushort)(byDir + 8),Animation.CancelOptions.UseAnimationDefault);

                                    float fLenX = (float)Math.Cos(fCurrentRotation);
                                    float fLenY = (float)Math.Sin(fCurrentRotation);

                                    // Orbit point lies fTargetDistance units from the target at
                                    // angle fCurrentRotation.
                                    v2TargetPos = xPlayerLockedOnto.xTransform.v2Pos + new Vector2(fLenX * fTargetDistance, fLenY * fTargetDistance);

                                    if (Vector2.Distance(v2TargetPos, xOwner.xTransform.v2Pos) > 20)
                                        fCurrentRotation -= fRotDir * 0.1f;

                                    // The heading points at a spot 30 units from the target along
                                    // the engage side's vector, so the brawler closes in from that
                                    // side.
                                    v2RandMoveDir = Vector2.Normalize(xPlayerLockedOnto.xTransform.v2Pos + (Utility.AnimationDirectionToVector2(byEngageDir) * 30) - xOwner.xTransform.v2Pos);
                                }
                                else
                                {
                                    // Tedi wait.
                                    iNextHardUpdate = 10;
                                    // One waiting interval of 10 frames, after which circling
                                    // resumes.
                                    iPassiveAction = 0;
                                }
                            }
                            else
                            {
                                // Trese tedis don move lyk psyco manx.
                                fTargetDistance = 50;

                                // Biger. Haha.
                                iWannaCircleBaby = 240 - 40 * iNumberOfPlayers;
                            }

                            #region Switch direction hehhe.
                            // 1 in 50 chance per target update, and only when more than 600
                            // updates have passed since the last flip.
                            if (xRand.Next(50) == 0 && iLastDirectionChange + 600 < iCounter)
                            {
                                // Nu
                                fRotDir *= -1;

                                //Can do anotha switch berriy soon.
                                iLastDirectionChange = iCounter;
                            }
                            #endregion

                            #region Shortcut to the bette bozz
                            // Chance is 1 in (5 - players): 1 in 4 with one player and certain
                            // with four. Random.Next needs a positive bound, so this expects at
                            // most four players.
                            if (iWannaCircleBaby <= 0 && xRand.Next(5 - iNumberOfPlayers) == 0)
                            {
                                fTargetDistance = 30;
                            }
                            #endregion

                            #region Some more slow action kentucky fried teddy bear style.
                            // While the countdown runs, each target update has a 1 in (25 + 3 ×
                            // players) chance to start a pause, for example 1 in 31 with two
                            // players.
                            if (iWannaCircleBaby > 0 && xRand.Next(25 + iNumberOfPlayers * 3) == 0)
                            {
                                iPassiveAction = 1; 

                                v2RandMoveDir = Vector2.Zero;

                                // The pause lasts 30 to 89 frames before the next target update,
                                // and the brawler faces its target throughout.
                                iNextHardUpdate = 30 + xRand.Next(60);

                            }

                            #endregion   

                            #region Spawny lol
                            // For the first 20 active updates the heading is set to (-1, 0),
                            // walking the brawler out to the left of where it spawned.
                            if (iCounter < 20)
                            {
                                v2RandMoveDir = new Vector2(-1,0);
                            }
                            #endregion
                            
                        }
                    }

                }

            }

            #endregion

            #region Corretti Hostori Routine
            // Runs on every active frame, keeping the server position in step with local movement.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
            #endregion

        }

        /// <summary>
        /// Clears the pause flag when the removed player was the current target, then lets the base
        /// class handle the removal.
        /// </summary>
        public override void PlayerRemovedFromPlay(WorldActor xActor)
        {
            // Played sayl'ayzit!
            if (xPlayerLockedOnto == xActor)
                this.iPassiveAction = 0;




            base.PlayerRemovedFromPlay(xActor);
        }

        /// <summary>
        /// Animation events toggle whether the first hitbox collider counts as flying: a first
        /// value of 0 clears the flag, and any other value sets it.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {

            // Ummm.... heh'eh.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // Cant go pas addamants.

                
                // ADDamants are alwaiys. FLYAANT.
                this.xOwner.xCollisionComponent.lxHitboxColliders[0].bIsFlying = false;
            }
            else
            {
                // Able to pass
                this.xOwner.xCollisionComponent.lxHitboxColliders[0].bIsFlying = true;
            }

        }

        /// <summary>
        /// Death goes entirely through Kill; the base override is not called.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            Kill();
        }

        public void SpeedUp()
        {
        }

        public void SlowDown()
        {
        }

        /// <summary>
        /// Marks the owner defeated and moves its movement collider from the movement set to the
        /// ghost set. It then switches off the combat colliders and deactivates the AI before
        /// starting animation 20. With bActive false, later updates only sync the server position.
        /// </summary>
        public void Kill()
        {
            xOwner.bDefeated = true;

            Program.game.xCollisionMaster.UnregisterMovementCollider(xOwner.xCollisionComponent.xMovementCollider);
            Program.game.xCollisionMaster.RegisterGhostCollider(xOwner.xCollisionComponent.xMovementCollider);

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            bActive = false;
            
            xOwner.xRenderComponent.SwitchAnimation(20,Animation.CancelOptions.UseAnimationDefault);
        }

        // Invinsibilety dependent thingy-de-boo.
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // After the base handling, the brawler stops, targets again on the next cancellable
            // frame and turns aggressive. It also cancels any recoil or knockdown and starts a
            // 180-frame countdown during which it may pause.
            base.OnHitByAttack(xAtColData, xAtPhase);

            v2RandMoveDir = Vector2.Zero;
            iNextHardUpdate = 0;

            bAggro = true;

            iDowned = 0;
            iShieldKnockLol = 0;
            iWannaCircleBaby = 180;
        }

        // Okay these shioelds're dinne getting DOW8NED MISS.
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            base.OnAttackHit(xAtColData, xBaseStats);

            // Fuck no may shield.
            if (xAtColData.bShielded)
            {
                // The shield recoil animation is the current facing direction plus 22.
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.xRenderComponent.GetCurrentAnimation().byAnimationDirection + 22),Animation.CancelOptions.UseAnimationDefault);
            }





        }
    }
}
