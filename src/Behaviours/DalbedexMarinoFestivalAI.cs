/*
 * Runs a festival NPC that follows the main player at a distance. When both stand on collider
 * layer 1 and the player is inside recPhotoArea, it instead walks a fixed chain of waypoints to
 * one of five photo spots chosen through ChangePhotoSpot. OnUpdate ticks counters, runs the
 * photo-spot state machine or the follow check, moves by v2RandMoveDir, then steers for the next
 * update. Interactability and collider weight are switched together and announced with instruction
 * IDs, which InstructionsFromServer applies on clients; OnClientUpdate does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Two movement modes share v2RandMoveDir. The photo walk writes it before the move step, while
    /// GetToSpot steering writes it after the move step, so each GetToSpot move uses the previous
    /// update's steering.
    /// </summary>
    public class DalbedexMarinoFestivalAI : EnemyBehaviour
    {
        /// <summary>
        /// Chillin lets the photo logic or idle facing run; GetToSpot turns on path or
        /// straight-line steering towards v2TargetSpot.
        /// </summary>
        public enum LolAction
        {
            Chillin,
            GetToSpot
        };

        /// <summary>
        /// Frame counter; the constructor replaces the -120 start with a random 0–29, so the
        /// every-20 path refresh and every-30 facing turn of several NPCs do not land on the same
        /// update.
        /// </summary>
        private int iCounter = -120;
        private int iCurrentSpeed;
        private int iCounterAtLastAttack;
        private float fDeathSpeed = 1f;
        private Vector2 v2RandMoveDir = Vector2.Zero;
        private int iSlashDir = 1;
        private Vector2 v2KnockBackDir = Vector2.Zero;
        /// <summary>
        /// Countdown to the settle step in OnUpdate, which restores facing, stops movement and
        /// makes the NPC interactable again. It fires when it steps from 1 to 0, so setting 2
        /// settles two updates later and setting 0 cancels a pending settle.
        /// </summary>
        private int iNextHardUpdate = 30;
        /// <summary>
        /// Spot that GetToSpot heads for, and Vector2.Zero after LoseTarget. Arrival does not reset
        /// it, so GoToAndFace ignores a repeat request for the same spot.
        /// </summary>
        private Vector2 v2TargetSpot = Vector2.Zero;
        /// <summary>
        /// Animation index applied by the settle step; 4 or more means keep the owner's current
        /// byAnimationDirection.
        /// </summary>
        private byte byFaceDirAtTarget = 0;
        /// <summary>
        /// Set on arrival at a follow spot so the next follow check fires beyond 75 units instead
        /// of 90; OnUpdate clears it after that check, so it lasts for one check only.
        /// </summary>
        private bool bForceCheck = false;
        /// <summary>
        /// Decremented every update without a floor; follow checks run only while it is 0 or below.
        /// </summary>
        private int iCheckCooldown;
        /// <summary>
        /// Photo spot to occupy: 0 default, 2 east, 3 south, 4 upper, and 1 (or any other value
        /// below 4) west.
        /// </summary>
        public int iTargetPhotoSpot = 0;
        public DalbedexMarinoFestivalAI.LolAction enCurrentAction = DalbedexMarinoFestivalAI.LolAction.Chillin;
        /// <summary>
        /// Waypoint step of the photo walk: -1 heading to the default spot, 0 settled, 1 north
        /// spot, 2 the v2TowardsNorth point, 3 the chosen spot 1–3, 4 the carpet waypoint, 5 the
        /// upper spot. Which step follows another depends on iTargetPhotoSpot.
        /// </summary>
        public int iPhotoState = -1;
        /// <summary>
        /// Also added to lrecNoFollowZones, so while the player stands in it the follow check never
        /// runs and the photo logic drives movement.
        /// </summary>
        public Rectangle recPhotoArea = new Rectangle( 1010, 237, 213, 292 );
        /// <summary>
        /// If the player's position lies in any of these rectangles, OnUpdate skips the follow
        /// check.
        /// </summary>
        public List<Rectangle> lrecNoFollowZones = new List<Rectangle>();
        private int iTimeChilling;

        public DalbedexMarinoFestivalAI( SoG.NPC xEnemy )
        {
            this.xOwner = xEnemy;
            this.iCounter = SoG.CAS.RandomInVisual.Next( 30 );

            // Written as offsets; this zone works out to Rectangle(202, 197, 247, 105).
            this.lrecNoFollowZones.Add( new Rectangle( 945-743, 132+65, 247, 105 ) );
            this.lrecNoFollowZones.Add( new Rectangle( 1019, 104, 416, 236 ) );

            this.lrecNoFollowZones.Add( recPhotoArea );
        }

        /// <summary>
        /// Starts a walk to v2Pos: switches to GetToSpot, drops interactability and collider
        /// weight, and tells clients. byDir is applied by the settle step after arrival.
        /// </summary>
        public void GoToAndFace( Vector2 v2Pos, byte byDir )
        {
            // Re-requesting the current target does nothing, so the client instruction is not sent
            // again.
            if ( v2Pos == v2TargetSpot )
                return;

            this.enCurrentAction = DalbedexMarinoFestivalAI.LolAction.GetToSpot;
            this.v2TargetSpot = v2Pos;
            this.byFaceDirAtTarget = byDir;
            (this.xOwner as NPC).bIsInteractable = false;
            this.DeActivateCollider();
            this.SendClientInstruction( (byte)CAS.Instructions.not_interactable, new float[ 0 ] );
        }

        /// <summary>
        /// Cancels a walk and restores interactability and full collider weight at once. The
        /// 60-update cooldown delays the next follow check. No client instruction is sent here.
        /// </summary>
        public void LoseTarget()
        {
            this.iCheckCooldown = 60;
            this.enCurrentAction = DalbedexMarinoFestivalAI.LolAction.Chillin;
            this.v2TargetSpot = Vector2.Zero;
            (this.xOwner as NPC).bIsInteractable = true;
            this.ActivateCollider();
            this.v2RandMoveDir = Vector2.Zero;
        }

        /// <summary>
        /// Maps a drive level to base move speed and a client instruction: -1 → 1.5, 0 → 2, 1 → 3.
        /// Other values are stored but change nothing else. Because iCurrentSpeed starts at 0, a
        /// first ChangeSpeed(0) returns without sending speed_2.
        /// </summary>
        public void ChangeSpeed( int iDrive )
        {
            if ( iDrive == this.iCurrentSpeed )
                return;

            this.iCurrentSpeed = iDrive;

            if ( iDrive == -1 )
            {
                this.xOwner.xBaseStats.fBaseMoveSpeed = 1.5f;
                this.SendClientInstruction( (byte)CAS.Instructions.speed_1, new float[ 0 ] );
            }
            else if ( iDrive == 0 )
            {
                this.xOwner.xBaseStats.fBaseMoveSpeed = 2f;
                this.SendClientInstruction( (byte)CAS.Instructions.speed_2, new float[ 0 ] );
                return;
            }
            else if ( iDrive == 1 )
            {
                this.xOwner.xBaseStats.fBaseMoveSpeed = 3f;
                this.SendClientInstruction( (byte)CAS.Instructions.speed_3, new float[ 0 ] );
                return;
            }
        }

        /// <summary>
        /// Only the movement collider's weight changes, 10 here against 10000 in ActivateCollider;
        /// nothing else about the collider is touched.
        /// </summary>
        public void DeActivateCollider()
        {
            this.xOwner.xCollisionComponent.xMovementCollider.fWeight = 10f;
        }

        public void ActivateCollider()
        {
            this.xOwner.xCollisionComponent.xMovementCollider.fWeight = 10000f;
        }

        /// <summary>
        /// Client-side counterpart of the is_interactable and not_interactable instructions sent
        /// from OnUpdate, GoToAndFace and ChangePhotoSpot; every other instruction ID is ignored.
        /// </summary>
        public override void InstructionsFromServer( byte byInstructionID, params float[] afParams )
        {
            if ( byInstructionID == (byte)CAS.Instructions.is_interactable )
            {
                (this.xOwner as NPC).bIsInteractable = true;
                this.ActivateCollider();
            }
            else if ( byInstructionID == (byte)CAS.Instructions.not_interactable )
            {
                (this.xOwner as NPC).bIsInteractable = false;
                this.DeActivateCollider();
            }
        }

        public override void OnAnimationCallback( AnimationInstruction xIns )
        {
        }

        public override void OnClientUpdate()
        {
        }

        /// <summary>
        /// Picks the first waypoint step for a move from the current spot to iSpot, then hides
        /// interaction until the walk ends. Example: 0 → 2 gives state 1, so OnUpdate walks to the
        /// north spot, then v2TowardsNorth, then the east spot. 2 → 4 gives state 4: carpet
        /// waypoint, then state 5 to the upper spot. 4 → 0 gives state 4, and the spot-0 branch
        /// runs carpet → 3 → 2 → 1 → -1 → default spot.
        /// </summary>
        public void ChangePhotoSpot( int iSpot )
        {
            // A repeat of the current spot leaves interactability alone and sends nothing.
            if ( this.iTargetPhotoSpot == iSpot )
                return;

            // Going up to the upper spot: from 0 via the north spot (state 1), from 1–2 via the
            // carpet waypoint (state 4), from 3 via v2TowardsNorth (state 2).
            if ( iSpot == 4 )
            {
                // north
                if ( this.iTargetPhotoSpot == 0 )
                    this.iPhotoState = 1;
                else if ( this.iTargetPhotoSpot <= 2 )
                    this.iPhotoState = 4;
                else
                    this.iPhotoState = 2;
            }
            else if ( this.iTargetPhotoSpot == 4 )
            {
                // Leaving the upper spot always starts back at the carpet waypoint.
                this.iPhotoState = 4;
            }
            else if ( this.iTargetPhotoSpot == 0 && iSpot > 0 )
            {
                this.iPhotoState = 1;
            }
            else if ( this.iTargetPhotoSpot > 0 && iSpot > 0 )
            {
                this.iPhotoState = 3;
            }
            else if ( this.iTargetPhotoSpot > 0 && iSpot == 0 )
            {
                this.iPhotoState = 2;
            }

            this.iTargetPhotoSpot = iSpot;

            (this.xOwner as NPC).bIsInteractable = false;
            this.SendClientInstruction( (byte)CAS.Instructions.not_interactable, new float[ 0 ] );
        }

        /// <summary>
        /// Order per update: counters and settle countdown, an early exit during animation 100,
        /// photo walk or reset, follow check, the move by v2RandMoveDir, steering for the next
        /// update, and finally the server position copy.
        /// </summary>
        public override void OnUpdate()
        {
            if ( bActive == false )
                return;

            this.iCounter++;
            this.iCheckCooldown--;

            if ( this.iNextHardUpdate > 0 )
            {
                this.iNextHardUpdate--;
                // Settle step: face the stored direction, stop, restore interaction and full
                // collider weight, and notify clients.
                if ( this.iNextHardUpdate == 0 )
                {
                    if ( byFaceDirAtTarget < 4 )
                        xOwner.xRenderComponent.SwitchAnimation( byFaceDirAtTarget );
                    else
                        xOwner.xRenderComponent.SwitchAnimation( xOwner.byAnimationDirection );

                    this.v2RandMoveDir = Vector2.Zero;
                    (this.xOwner as NPC).bIsInteractable = true;
                    this.ActivateCollider();

                    this.SendClientInstruction( (byte)CAS.Instructions.is_interactable, new float[ 0 ] );
                }
            }

            // While animation 100 is active, everything below is skipped, including movement and
            // the v2ServerPos copy.
            if ( xOwner.xRenderComponent.iActiveAnimation == 100 )
                return;

            PlayerEntity xPlayer = SoG.Program.GetTheGame().xGameSessionData.xMainCharacter.xEntity;

            // player offset..
            Vector2 v2Target = xPlayer.xTransform.v2Pos;

            float fDist = Vector2.Distance( this.xOwner.xTransform.v2Pos, v2Target );

            // Set when the player's point falls inside any no-follow zone; the loop keeps going
            // after the first match.
            bool bInOfflimit = false;
            for ( int i = 0; i < this.lrecNoFollowZones.Count; i++ )
            {
                if ( this.lrecNoFollowZones[ i ].Contains( SoG.Utility.Vector2ToPoint( v2Target ) ) )
                    bInOfflimit = true;
            }

            // Photo logic needs both entities on collider layer 1 and the player inside
            // recPhotoArea. It forces Chillin and full collider weight on every update, so an
            // unfinished GetToSpot walk is interrupted.
            if ( xPlayer.xCollisionComponent.ibitCurrentColliderLayer == 1 &&
                this.xOwner.xCollisionComponent.ibitCurrentColliderLayer == 1 &&
                this.recPhotoArea.Contains( SoG.Utility.Vector2ToPoint( v2Target ) ) )
            {
                this.enCurrentAction = DalbedexMarinoFestivalAI.LolAction.Chillin;
                this.ActivateCollider();

                // North spot
                Vector2 v2NorthSpot = new Vector2( 1129 - 25, 402 );
                // Each waypoint below counts as reached once the NPC is within one fMovementSpeed
                // step. The route to it is a straight normalized line with no collision check.
                Vector2 v2TowardsNorth = new Vector2( 1129 - 25, 383 );
                Vector2 v2TowardsCarpetCountry = new Vector2( 1079, 362 );

                Vector2 v2EastSpot = new Vector2( 1081, 390 );
                Vector2 v2WestSpot = new Vector2( 1066, 389 );
                Vector2 v2SouthSpot = new Vector2( 1140, 383 );
                Vector2 v2UpperSpot = new Vector2( 1103, 362 );

                if ( this.iTargetPhotoSpot == 0 )
                {
                    // Default standing spot is (1070, 453); a Main_Rival NPC stands 64 further
                    // along X, at (1134, 453).
                    Vector2 v2TruePosition  = new Vector2( 1129 - 59, 453 );
                    if ( (this.xOwner as NPC).enType == NPCCodex.NPCTypes.Main_Rival )
                        v2TruePosition.X += 64;

                    // State 0 means settled; nothing moves until ChangePhotoSpot runs or the
                    // player leaves the photo conditions.
                    if ( this.iPhotoState == 0 )
                    {
                        
                    }
                    else if ( this.iPhotoState == 4 )
                    {
                        // In this branch the carpet waypoint hands over to state 3, which falls to
                        // the final else and restarts at state 2. Leaving the upper spot therefore
                        // ends at the default spot via v2TowardsNorth and the north spot.
                        if ( Vector2.Distance( v2TowardsCarpetCountry, this.xOwner.xTransform.v2Pos ) < this.xOwner.xBaseStats.fMovementSpeed )
                            this.iPhotoState = 3;
                        else
                            this.v2RandMoveDir = Utility.Normalize( v2TowardsCarpetCountry - this.xOwner.xTransform.v2Pos );
                    }
                    else if ( this.iPhotoState == -1 )
                    {
                        // Arrival at the default spot does not snap the position with SetBoth,
                        // unlike spots 1–4, and it uses animation 0 instead of 2.
                        if ( Vector2.Distance( v2TruePosition, this.xOwner.xTransform.v2Pos ) < this.xOwner.xBaseStats.fMovementSpeed )
                        {
                            this.xOwner.xRenderComponent.SwitchAnimation(0);
                            this.iPhotoState = 0;
                            this.v2RandMoveDir = Vector2.Zero;

                            (this.xOwner as NPC).bIsInteractable = true;
                            this.SendClientInstruction( (byte)CAS.Instructions.is_interactable, new float[ 0 ] );
                            
                        }
                        else
                        {
                            this.v2RandMoveDir = Utility.Normalize( v2TruePosition - this.xOwner.xTransform.v2Pos );
                        }
                        
                    }
                    else if ( this.iPhotoState == 2 )
                    {
                        if ( Vector2.Distance( v2TowardsNorth, this.xOwner.xTransform.v2Pos ) < this.xOwner.xBaseStats.fMovementSpeed )
                            this.iPhotoState = 1;
                        else
                            this.v2RandMoveDir = Utility.Normalize( v2TowardsNorth - this.xOwner.xTransform.v2Pos );
                    }
                    else if ( this.iPhotoState == 1 )
                    {
                        if ( Vector2.Distance( v2NorthSpot, this.xOwner.xTransform.v2Pos ) < this.xOwner.xBaseStats.fMovementSpeed )
                            this.iPhotoState = -1;
                        else
                            this.v2RandMoveDir = Utility.Normalize( v2NorthSpot - this.xOwner.xTransform.v2Pos );
                    }
                    else
                    {
                        // Any other state (3 or 5 here) restarts the walk at v2TowardsNorth.
                        this.iPhotoState = 2;
                    }
                }
                else if ( this.iTargetPhotoSpot < 4 )
                {
                    // Spot 1, and any value below 4 other than 2 and 3, uses the west spot.
                    Vector2 v2True = v2WestSpot;
                    if ( this.iTargetPhotoSpot == 2 )
                        v2True = v2EastSpot; // east
                    else if ( this.iTargetPhotoSpot == 3 )
                        v2True = v2SouthSpot; // south

                    // For Main_Polarn the spot's Y is 1 greater than the shared spot.
                    if ( (this.xOwner as NPC).enType == NPCCodex.NPCTypes.Main_Polarn )
                        v2True.Y += 1;

                    if ( this.iPhotoState == 0 )
                    {

                    }
                    else if ( this.iPhotoState == 4 )
                    {
                        if ( Vector2.Distance( v2TowardsCarpetCountry, this.xOwner.xTransform.v2Pos ) < this.xOwner.xBaseStats.fMovementSpeed )
                            this.iPhotoState = 3;
                        else
                            this.v2RandMoveDir = Utility.Normalize( v2TowardsCarpetCountry - this.xOwner.xTransform.v2Pos );
                    }
                    else if ( this.iPhotoState == 3 )
                    {
                        // Arrival within one step snaps exactly onto the spot, plays animation 2
                        // and re-enables interaction.
                        if ( Vector2.Distance( v2True, this.xOwner.xTransform.v2Pos ) < this.xOwner.xBaseStats.fMovementSpeed )
                        {
                            this.xOwner.xTransform.SetBoth( v2True );
                            this.xOwner.xRenderComponent.SwitchAnimation(2);
                            this.iPhotoState = 0;
                            this.v2RandMoveDir = Vector2.Zero;

                            (this.xOwner as NPC).bIsInteractable = true;
                            this.SendClientInstruction( (byte)CAS.Instructions.is_interactable, new float[ 0 ] );

                        }
                        else
                        {
                            this.v2RandMoveDir = Utility.Normalize( v2True - this.xOwner.xTransform.v2Pos );
                        }
                    }
                    else if ( this.iPhotoState == 2 )
                    {
                        // Here v2TowardsNorth leads straight to state 3, the chosen spot; changes
                        // between spots 1–3 start at state 3 directly.
                        if ( Vector2.Distance( v2TowardsNorth, this.xOwner.xTransform.v2Pos ) < this.xOwner.xBaseStats.fMovementSpeed )
                            this.iPhotoState = 3;
                        else
                            this.v2RandMoveDir = Utility.Normalize( v2TowardsNorth - this.xOwner.xTransform.v2Pos );
                    }
                    else if ( this.iPhotoState == 1 )
                    {
                        if ( Vector2.Distance( v2NorthSpot, this.xOwner.xTransform.v2Pos ) < this.xOwner.xBaseStats.fMovementSpeed )
                            this.iPhotoState = 2;
                        else
                            this.v2RandMoveDir = Utility.Normalize( v2NorthSpot - this.xOwner.xTransform.v2Pos );
                    }
                    else
                    {
                        // State 5 or any other value restarts at state 2.
                        this.iPhotoState = 2;
                    }

                }
                else if ( this.iTargetPhotoSpot == 4 )
                {
                    Vector2 v2True = v2UpperSpot;
                    if ( (this.xOwner as NPC).enType == NPCCodex.NPCTypes.Main_Polarn )
                        v2True.Y += 1;

                    if ( this.iPhotoState == 0 )
                    {

                    }
                    else if ( this.iPhotoState == 4 )
                    {
                        // For the upper spot the carpet waypoint leads to state 5 rather than 3.
                        if ( Vector2.Distance( v2TowardsCarpetCountry, this.xOwner.xTransform.v2Pos ) < this.xOwner.xBaseStats.fMovementSpeed )
                            this.iPhotoState = 5;
                        else
                            this.v2RandMoveDir = Utility.Normalize( v2TowardsCarpetCountry - this.xOwner.xTransform.v2Pos );
                    }
                    else if ( this.iPhotoState == 5 )
                    {
                        if ( Vector2.Distance( v2True, this.xOwner.xTransform.v2Pos ) < this.xOwner.xBaseStats.fMovementSpeed )
                        {
                            this.xOwner.xTransform.SetBoth( v2True );
                            this.xOwner.xRenderComponent.SwitchAnimation(2);
                            this.iPhotoState = 0;
                            this.v2RandMoveDir = Vector2.Zero;

                            (this.xOwner as NPC).bIsInteractable = true;
                            this.SendClientInstruction( (byte)CAS.Instructions.is_interactable, new float[ 0 ] );
                        }
                        else
                        {
                            this.v2RandMoveDir = Utility.Normalize( v2True - this.xOwner.xTransform.v2Pos );
                        }
                    }
                    else if ( this.iPhotoState == 2 )
                    {
                        // Here v2TowardsNorth leads to the carpet waypoint (state 4) before the
                        // upper spot.
                        if ( Vector2.Distance( v2TowardsNorth, this.xOwner.xTransform.v2Pos ) < this.xOwner.xBaseStats.fMovementSpeed )
                            this.iPhotoState = 4;
                        else
                            this.v2RandMoveDir = Utility.Normalize( v2TowardsNorth - this.xOwner.xTransform.v2Pos );
                    }
                    else if ( this.iPhotoState == 1 )
                    {
                        if ( Vector2.Distance( v2NorthSpot, this.xOwner.xTransform.v2Pos ) < this.xOwner.xBaseStats.fMovementSpeed )
                            this.iPhotoState = 2;
                        else
                            this.v2RandMoveDir = Utility.Normalize( v2NorthSpot - this.xOwner.xTransform.v2Pos );
                    }
                    else
                    {
                        this.iPhotoState = 2;
                    }
                }
            }
            else
            {
                // Outside the photo conditions the spot resets to 0 and the state to -1, so the
                // next entry walks straight to the default spot. v2RandMoveDir is not cleared
                // here.
                this.iTargetPhotoSpot = 0;
                this.iPhotoState = -1;
            }

            // Follow check; skipped while the player is in a no-follow zone (recPhotoArea
            // included) or the cooldown is still running.
            if ( bInOfflimit == false && this.iCheckCooldown <= 0 )
            {
                // Fires beyond 90 units, or beyond 75 on the check right after an arrival set
                // bForceCheck.
                if ( fDist > 90f || ( this.bForceCheck && fDist > 75 ) )
                {
                    float fFaceDist = 20f;
                    Vector2 v2BasicTarget = v2Target + Utility.RandomizeVector2Direction( CAS.RandomInLogic )*fFaceDist;

                    // Player facing collapses to two base directions (0 or 2 become 0, anything
                    // else becomes 1). That direction is turned +90° (−90° for Main_Polarn) and
                    // then by a random −45° to +45°. The spot is placed 20 units from the player
                    // along it.
                    byte byFaceDir = xPlayer.byAnimationDirection;
                    if ( byFaceDir == 0 ||
                        byFaceDir == 2 )
                    {
                        byFaceDir = 0;
                    }
                    else
                    {
                        byFaceDir = 1;
                    }

                    Vector2 v2CoolBehindPrefDir = Utility.AnimationDirectionToVector2( byFaceDir );

                    if ( ( this.xOwner as NPC).enType != NPCCodex.NPCTypes.Main_Polarn )
                        v2CoolBehindPrefDir = Utility.RotateDirectionVector( v2CoolBehindPrefDir, (float)Math.PI / 2f );
                    else
                        v2CoolBehindPrefDir = Utility.RotateDirectionVector( v2CoolBehindPrefDir, -(float)Math.PI / 2f );

                        // small variance in angle
                        v2CoolBehindPrefDir = Utility.RotateDirectionVector( v2CoolBehindPrefDir, -(float)Math.PI / 4f + (float)CAS.RandomInLogic.NextDouble() * ( (float)Math.PI / 2f ) );

                    v2BasicTarget = v2Target + v2CoolBehindPrefDir * fFaceDist;

                    // If static geometry blocks the ray between the candidate spot and the player
                    // on the player's collider layer, fall back to the player's own position.
                    if ( SoG.Program.game._CollisionMaster_RayCastVsStatic(
                        v2BasicTarget,
                        v2Target,
                        3f,
                        5,
                        SoG.Program.GetTheGame().xGameSessionData.xMainCharacter.xEntity.xCollisionComponent.ibitCurrentColliderLayer ) )
                    {
                        v2BasicTarget = v2Target;
                    }

                    // If the second ray still reports a hit, no walk starts. On a post-arrival
                    // check the settle is rescheduled for two updates later and the cooldown is
                    // zeroed, so the normal 90-unit check can run again on the next update.
                    if ( SoG.Program.game._CollisionMaster_RayCastVsStatic(
                        v2BasicTarget,
                        v2Target,
                        3f,
                        5,
                        SoG.Program.GetTheGame().xGameSessionData.xMainCharacter.xEntity.xCollisionComponent.ibitCurrentColliderLayer ) )
                    {
                        if ( this.bForceCheck )
                        {
                            this.enCurrentAction = DalbedexMarinoFestivalAI.LolAction.Chillin;
                            this.iNextHardUpdate = 2;
                            this.iCheckCooldown = 0;
                        }
                    }
                    else
                    {
                        // A walk starts: 150 updates (2*60+30) until the next check, any pending
                        // settle is cancelled, and facing 4 keeps the owner's direction on
                        // arrival.
                        this.iCheckCooldown = 2 * 60 + 30;
                        this.iNextHardUpdate = 0;
                        this.GoToAndFace( v2BasicTarget, 4 );
                    }
                }
            }
            

            // Cleared after being read, so a bForceCheck set during steering affects only the next
            // update's check.
            this.bForceCheck = false;

            // move to the randomly determined direction
            if ( this.v2RandMoveDir != Vector2.Zero )
            {
                // Moves fMovementSpeed times the direction's length, which is below 1 while path
                // steering is blending. It plays the closest direction's animation offset by 4.
                this.xOwner.xTransform.v2Pos += this.v2RandMoveDir * this.xOwner.xBaseStats.fMovementSpeed;
                xOwner.xRenderComponent.SwitchAnimation( (byte)( SoG.Utility.ConvertV2DirectionToClosestAnimationDirection( this.v2RandMoveDir ) + 4 ) );
            }

            if ( this.enCurrentAction == DalbedexMarinoFestivalAI.LolAction.GetToSpot )
            {
                // path find to target spot every 20
                if ( this.iCounter % 20 == 0 )
                {
                    if ( SoG.Program.game._CollisionMaster_RayCastVsStatic(
                        xOwner.xTransform.v2Pos,
                        this.v2TargetSpot,
                        3f,
                        3,
                        Utility.CreateIntMask( 30 ) ) )
                    {
                        List<SoG.PathFindingSystem.PFNode> lxSearchResult = SoG.Program.game.xLevelMaster.xPathFinding.FindPath( xOwner.xTransform.v2Pos, v2TargetSpot );
                        if ( lxSearchResult != null )
                        {
                            // A null search result keeps the current path. A new path replaces the
                            // current one only if it lacks the current next node and is shorter by
                            // squared path length.
                            if ( this.lxPath == null )
                            {
                                this.lxPath = lxSearchResult;
                            }
                            else
                            {
                                if ( false == lxSearchResult.Contains( this.lxPath[ 0 ] ) )
                                {
                                    if ( SoG.PathFindingSystem.PathLengthSquared( this.lxPath ) > SoG.PathFindingSystem.PathLengthSquared( lxSearchResult ) )
                                    {
                                        this.lxPath = lxSearchResult;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        this.lxPath = null;
                    }
                }


                if ( this.lxPath == null )
                {
                    // Straight steering; arrival here means within 25 units, looser than the
                    // one-step test used for path nodes.
                    v2RandMoveDir = SoG.Utility.Normalize( v2TargetSpot - this.xOwner.xTransform.v2Pos );

                    float fPlrDist = Vector2.Distance( this.xOwner.xTransform.v2Pos, v2TargetSpot );

                    // Arrival: switch to Chillin, settle two updates later, and allow an immediate
                    // follow check at the tighter 75-unit distance. The NPC keeps moving on the
                    // last direction until the settle clears it.
                    if ( fPlrDist < 25 )
                    {
                        this.enCurrentAction = DalbedexMarinoFestivalAI.LolAction.Chillin;

                        this.iNextHardUpdate = 2;
                        this.iCheckCooldown = 0;

                        this.bForceCheck = true;
                    }
                }
                else
                {
                    // Overwrite direction, imm going towards path
                    this.v2RandMoveDir = Vector2.Lerp( this.v2RandMoveDir, Vector2.Normalize( this.lxPath[ 0 ].v2Position - xOwner.xTransform.v2Pos ), 0.1f );

                    // did I reach the node? Remove it form the list!
                    if ( Vector2.Distance( this.lxPath[ 0 ].v2Position, xOwner.xTransform.v2Pos ) <= xOwner.xBaseStats.fMovementSpeed )
                    {
                        // Nodes are consumed from the front; reaching the last one sets lxPath to
                        // null, which hands over to straight steering.
                        this.lxPath.RemoveAt( 0 );

                        // path done, empty path list
                        if ( this.lxPath.Count == 0 )
                            this.lxPath = null;
                    }
                }
            }
            else if ( this.enCurrentAction == DalbedexMarinoFestivalAI.LolAction.Chillin )
            {
                // Idle facing: every 30 ticks, while the player is outside the photo area, turn
                // towards the player using the plain direction animation (no +4).
                if ( recPhotoArea.Contains( Utility.Vector2ToPoint( v2Target ) ) == false )
                {
                    if ( iCounter % 30 == 0 )
                    {
                        Vector2 v2TargetDir = Utility.Normalize( xPlayer.xTransform.v2Pos - xOwner.xTransform.v2Pos );

                        xOwner.xRenderComponent.SwitchAnimation(Utility.ConvertV2DirectionToClosestAnimationDirection(v2TargetDir));
                    }
                }
            }

            // Brings the server position in line with the local one after all movement in this
            // update.
            xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
        }
    }
}
