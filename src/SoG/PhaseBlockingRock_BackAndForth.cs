/*
 * A puzzle object that glides between two points and can act as a barrel that captures the local
 * player's light shift, as a mirror that redirects it, or as a spark that jolts a nearby barrel.
 * Update runs once per frame: it advances the A-to-B movement state machine and applies bobbing,
 * then runs the barrel, mirror and spark checks against the local player. Entering a barrel hands
 * game input to this object, so ProcessInput decides when BarrelFire releases the player.
 * MirrorHit and BarrelFire spawn particles and forward the event through the object's own
 * messages, and OnAdvancedNetworkMessage replays those messages on other machines. A client also
 * asks the server once for the current movement state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using Lidgren.Network;

namespace SoG {
	/// <summary>This type of rock can block the light when it's not phased and it moves back and forth between two points</summary>
	public class PhaseBlockingRock_BackAndForth : DynamicEnvironment, ICanHazInput {
        /// <summary>
        /// Selects the mirror behaviour in Update. None skips the mirror check entirely. Diagonal
        /// uses a diamond-shaped hit test and picks the bounce from the player's side of the
        /// mirror. Each corner type accepts only three incoming shift directions and treats every
        /// other direction as a solid collision.
        /// </summary>
        public MirrorType enMirrorType;
        /// extra movement given to the player's light shift when fired out of the barrel
        public Vector2 v2ExtraPhasingMovement = Vector2.Zero;
        /// if false it will not move up and down
        public bool bBobbing = true;
        /// width of the spark/device
        public int iSparkWidth = 10;
        /// set this to true if it's a spark
        public bool bIsSpark;
        /// <summary>
        /// Frame counter for spark particles. A particle spawns when the counter reaches 10. The
        /// counter is then reset to a random value from -19 to 0, so the gap between particles
        /// varies from 10 to 29 frames.
        /// </summary>
        public int iSparkEffectCounter;
        /// set this to true if it should play lower volume SFX
        public bool bPlayLowerSoundEffects = false;
        /// set this to true if the camera should unlock at a bounce. used in rocks near lanterns lets you move around while puzzling
        public bool bUnlockCameraAtBounce = false;
        /// travel time in frames for each of the two points
        public int iTravelTime = 100;
        /// rotation direction. only necessary if iRotationSpeed > 0
        public int iRotationDirection = 1;
        /// point a and point b (where the rock will move back and forth between)
        public Vector2 v2PointA, v2PointB;
        /// optional camera adjustment
        public SetCameraPositionTrigger xCameraAdjustment;
        /// <summary>
        /// Set only for barrel objects, because Update runs the barrel logic only when this is
        /// non-null. SetBarrelDirection creates it on first use.
        /// </summary>
        public BarrelInfo xBarrelInfo;
        /// <summary>
        /// Once true, the client no longer asks the server for movement state. Setup sets it early
        /// when the local player is already initialized to the server, which skips the request.
        /// </summary>
        public bool bGottenInfoAsClient;
        /// extra distance added to the interaction radius
        public int iExtraInteractionRadius;
        /// rotation speed. 0 for no rotation
        public int iRotationSpeed;
        /// rotation counter
        public int iRotationCounter;
        /// overrides the bobbing phase offset when 0 or more
        public int iOverrideBobbingOffset = -1;
        /// <summary>
        /// Frames to pause at each end point. When it is above zero, arriving at an end point adds
        /// 100 to iState, so UpdateMovement waits before heading back.
        /// </summary>
        public int iWaitTime;
        /// <summary>
        /// Added only when the wait state is 100. That is the pause at point A, reached after the
        /// B-to-A leg (state 1) finishes and iState becomes 0 + 100, before the rock heads toward B
        /// again.
        /// </summary>
        public int iBonusWaitTimeAfterStateZero;
        /// <summary>
        /// Position where the last movement effect was placed. It is reset to zero at each end
        /// point, so the next distance test (more than 5 units) is measured against the origin
        /// instead of the previous leg.
        /// </summary>
        public Vector2 v2LastEffectAt = Vector2.Zero;
        /// internal stuff
        public int iState, iCounter, iInSparkCounter;
        /// <summary>
        /// Temporary lift of 20 set by OnAnimationCallback. Update drains it by one per frame,
        /// together with the render component's virtual height.
        /// </summary>
        public float fTempVirtualHeight;

        /// <summary>
        /// Static, so one list is shared by every instance. Each barrel's Update scans it every
        /// frame for a spark within range.
        /// </summary>
        public static List<PhaseBlockingRock_BackAndForth> lxSparksInCurrentLevel = new List<PhaseBlockingRock_BackAndForth>();
        public enum MirrorType { None, Diagonal, NE, SE, NW, SW }
        /// <summary>
        /// After the base setup, marks the state request as already done when the local player is
        /// initialized to the server, so Update will not send one.
        /// </summary>
        public override void Setup(){
            base.Setup();
            if( CAS.LocalPlayer.bInitializedToServer ){
                bGottenInfoAsClient = true;
            }
        }
        /// <summary>
        /// Per-barrel state: the fire direction, whether the local player is inside, and a flag
        /// that forces the occupied animation even when the local player is not inside.
        /// </summary>
        public class BarrelInfo {
            public bool bPretendThereIsLocalPlayerInBarrel;
            public bool bLocalPlayerInBarrel;
            public byte byFireDir;
        }
        /// <summary>
        /// Stores the fire direction and switches to the animation with that number. When the
        /// pretend flag is set, or the local player is inside this barrel, a second switch to the
        /// direction plus 20 overrides the first. Update calls this when rotating, so a rotating
        /// barrel keeps the occupied look while the player is in it.
        /// </summary>
        public void SetBarrelDirection( byte iDir ){
            if( xBarrelInfo == null ){
                xBarrelInfo = new BarrelInfo();
            }
            xBarrelInfo.byFireDir = iDir;
            xRenderComponent.SwitchAnimation(iDir);
            if( xBarrelInfo.bPretendThereIsLocalPlayerInBarrel || ( CAS.LocalPlayer.xEntity.xLastMirror == this && xBarrelInfo.bLocalPlayerInBarrel ) ){
                xRenderComponent.SwitchAnimation( (UInt16) ( iDir + 20 ) );
            }
        }
        public void CreateMovementEffect( Vector2 v2Pos ){
        }
        /// <summary>
        /// Per-frame state machine. Each leg lerps by iCounter divided by iTravelTime, so with
        /// iTravelTime 100 the rock reaches B on frame 100 of state 0, when the lerp factor is 1.0.
        /// If both points are equal the method returns at once and the state stays frozen.
        /// </summary>
        public virtual void UpdateMovement(){
			if( v2PointA == v2PointB ){ return; }

            bool bUpdateMovementEffect = false;
            // An effect position is recorded only while the rock is moving (iState below 100) and
            // only after it has travelled more than 5 units since the last recorded effect.
            if( v2PointA != v2PointB && iState < 100 && Vector2.Distance( v2LastEffectAt, xTransform.v2Pos ) > 5f ){
                v2LastEffectAt = xTransform.v2Pos;
                bUpdateMovementEffect = true;
            }
            if( iState == 0 ){
                iCounter++;
                // The float cast keeps the division fractional. At iCounter 25 with iTravelTime
                // 100 the rock sits a quarter of the way from A to B.
                float fLerpPercentage = iCounter / ((float)iTravelTime);
                xTransform.v2Pos = Vector2.Lerp( v2PointA, v2PointB, fLerpPercentage );
                if( bUpdateMovementEffect ){
                    // The effect goes 10 units behind the rock, on the side of the point it is
                    // leaving.
                    CreateMovementEffect( xTransform.v2Pos + Utility.Normalize( v2PointA - v2PointB ) * 10f );
                }
                // The leg ends exactly on B, and the next state starts with the counter back at 0.
                if( iCounter >= iTravelTime ){
                    iState = 1;
                    iCounter = 0;
                    v2LastEffectAt = Vector2.Zero;
                    // Adding 100 parks the machine in a wait state. The wait later subtracts 100
                    // to resume the correct leg.
                    if( iWaitTime > 0 ){
                        iState += 100;
                    }
                }
            }else if( iState == 1 ){
                iCounter++;
                float fLerpPercentage = iCounter / ((float)iTravelTime);
                xTransform.v2Pos = Vector2.Lerp( v2PointB, v2PointA, fLerpPercentage );
                if( bUpdateMovementEffect ){
                    // Mirror of the state 0 step, lerping from B back to A with the effect
                    // trailing toward B.
                    CreateMovementEffect( xTransform.v2Pos + Utility.Normalize( v2PointB - v2PointA ) * 10f );
                }
                if( iCounter >= iTravelTime ){
                    iState = 0;
                    iCounter = 0;
                    v2LastEffectAt = Vector2.Zero;
                    if( iWaitTime > 0 ){
                        iState += 100;
                    }
                }
            }else if( iState >= 100 ){
                // Waiting: counts frames and, on expiry, subtracts 100 to restore state 0 or 1.
                // Example: iWaitTime 30 and bonus 20 give 50 frames at A (state 100) and 30 frames
                // at B (state 101).
                iCounter++;
                int iWaitTimeToUse = iWaitTime;
                if( iState == 100 ){
                    iWaitTimeToUse += iBonusWaitTimeAfterStateZero;
                }
                if( iCounter >= iWaitTimeToUse ){
                    iState -= 100;
                    iCounter = 0;
                }
            }
        }
        /// tells the server or other clients that the local player is in the barrel
        private void LocalPlayerInBarrel(){
			// A server sends a player phase-shift action of subtype 4 followed by the local
			// connection identifier. A client sends the same message without the identifier. Any
			// other network role sends nothing.
			if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server ){
				OutMessage msg = Program.game._Network_CreateMessage();
				msg.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                msg.Write( (byte) 4 );
                msg.Write( CAS.LocalPlayer.iConnectionIdentifier );
                Program.game._Network_SendMessage( msg, SequenceChannel.Input_2 );
            }else if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client ){
				OutMessage msg = Program.game._Network_CreateMessage();
				msg.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                msg.Write( (byte) 4 );
                Program.game._Network_SendMessage( msg, SequenceChannel.Input_2 );
            }
        }
        /// <summary>
        /// The first byte selects the subtype, and each reader must match its writer's layout. The
        /// server answers subtype 0 with the current movement state and applies subtypes 1 and 2
        /// itself. Clients apply the server's state, or replay hits and fires caused by other
        /// players.
        /// </summary>
        public override void OnAdvancedNetworkMessage( InMessage msg ){ 
            if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server ){
                byte byMessageType = msg.ReadByte();
                if( byMessageType == 0 ){ //give client info as to the current movement state
                    OutMessage xMessage = CreateMessage();
                    xMessage.Write( (byte) 0 );
                    // The circular subclass sends only its rotation. Every other object sends
                    // state and counter as two ints, which the client branch below reads in the
                    // same order.
                    if( this is PhaseBlockingRock_Circular ){
                        PhaseBlockingRock_Circular xThis = this as PhaseBlockingRock_Circular;
                        xMessage.Write( xThis.fRotation );
                    }else{
                        xMessage.Write( iState );
                        xMessage.Write( iCounter );
                    }
			        SendMessage( xMessage );
                }else if( byMessageType == 1 ){ //mirror hit
                    byte byFromPlayer = msg.ReadByte();
                    byte bySide = msg.ReadByte();
                    byte byNewDir = msg.ReadByte();
                    byte byOldDir = msg.ReadByte();
                    // On the server, MirrorHit's send condition always holds, so the hit is
                    // effectively rebroadcast to the other machines.
                    MirrorHit( bySide, byNewDir, byOldDir, byFromPlayer );
                }else if( byMessageType == 2 ){ //barrel fire
                    byte byFromPlayer = msg.ReadByte();
                    byte byFireDir = msg.ReadByte();
                    // BarrelFire on the server relays the fire in the same way, provided the
                    // player number is 3 or lower.
                    BarrelFire( byFireDir, byFromPlayer );
                }
            }else{
                byte byMessageType = msg.ReadByte();
                if( byMessageType == 0 ){ //get movement state info from the server
                    if( this is PhaseBlockingRock_Circular ){
                        PhaseBlockingRock_Circular xThis = this as PhaseBlockingRock_Circular;
                        xThis.fRotation = msg.ReadSingle();
                    }else{
                        iState = msg.ReadInt32();
                        iCounter = msg.ReadInt32();
                    }
                    // After taking the server's state, the client runs Update extra times to catch
                    // up, using half its delay in frames with integer division. A delay of 5 gives
                    // 2 extra updates. These extra updates also run the barrel, mirror and spark
                    // checks.
                    for( int i = CAS.ClientDelayInFrames / 2; i > 0; i-- ){
			            Update();
                    }
                    return;
                }else if( byMessageType == 1 ){ //mirror hit
                    byte byFromPlayer = msg.ReadByte();
                    byte bySide = msg.ReadByte();
                    byte byNewDir = msg.ReadByte();
                    byte byOldDir = msg.ReadByte();
                    //the local player's own effects are predicted, so they are not played again
                    if( byFromPlayer != CAS.LocalPlayer.xEntity.byPlayerNumberOnServer ){
                        MirrorHit( bySide, byNewDir, byOldDir, byFromPlayer );
                    }
                }else if( byMessageType == 2 ){ //barrel fire
                    byte byFromPlayer = msg.ReadByte();
                    byte byFireDir = msg.ReadByte();
                    // The local player's own barrel fires already played when the input was
                    // pressed, so only other players' fires are replayed here.
                    if( byFromPlayer != CAS.LocalPlayer.xEntity.byPlayerNumberOnServer ){
                        BarrelFire( byFireDir, byFromPlayer );
                    }
                }
            }
        }
		/// <summary>
		/// Order each frame: the one-time state request, draining the temporary lift, movement,
		/// bobbing, then the barrel, mirror and spark logic. The spark shake runs after bobbing, so
		/// it overwrites the bob offset.
		/// </summary>
		public override void Update() {
            // The flag is set before sending, so the request goes out at most once per object.
            if( !bGottenInfoAsClient && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client ){
                bGottenInfoAsClient = true;
                OutMessage xMessage = CreateMessage();
                xMessage.Write( (byte) 0 );
			    SendMessage( xMessage );
            }
            // Lowers the render height one unit per frame in step with the counter. After 20
            // frames both are back where OnAnimationCallback found them.
            if( fTempVirtualHeight > 0 ){
                fTempVirtualHeight--;
                xRenderComponent.fVirtualHeight--;
            }
            UpdateMovement();
            if( bBobbing ){
                // Gives each object its own bob phase of 20 frames times iID. Example: iID 2 at
                // game frame 0 gives (0+40)%60 = 40, an angle of about 4.19 radians, cos = -0.5,
                // and a Y offset of -1.
                uint iOffset = 20u * iID;
                if( iOverrideBobbingOffset >= 0 ){
                    iOffset = (uint)iOverrideBobbingOffset;
                }
                // The bob has a 60-frame period and an amplitude of 2 units.
                uint iFrameNumber = ( Program.game.xStateMaster.iInGameFrameUpdates + iOffset ) % 60;
                float fAngleInCircle = (iFrameNumber / 60f ) * MathHelper.TwoPi;
                float fOffset = (float) ( Math.Cos( fAngleInCircle ) );
                xRenderComponent.v2OffsetRenderPos.Y = fOffset * 2;
            }
            if( xBarrelInfo != null ){
                PlayerView xPlayerView = CAS.LocalPlayer;
                PlayerEntity xPlayer = xPlayerView.xEntity;
                /// check if the player is inside of the barrel
                float fR = 20f;
                // Because xLastMirror stays set to this barrel after firing, a player just
                // launched from here is not recaptured right away.
                if( xPlayer.InLightShift //light shifting
                    && xPlayer.xLastMirror != this //not in a shift started by this object
                    && Utility.BitLayerOverlap( xPlayer.xCollisionComponent.ibitCurrentColliderLayer, xCollisionComponent.ibitCurrentColliderLayer ) //the player is phasing in the same plane as us
                    && Vector2.Distance( xPlayer.xTransform.v2Pos, xTransform.v2Pos ) <= fR + iExtraInteractionRadius
                ){
                    // Capture: the player is hidden, game input is routed to this object, the
                    // barrel switches to the animation 10 above its current one, and the entry is
                    // announced and given its effects.
                    xBarrelInfo.bLocalPlayerInBarrel = true;
                    xPlayer.xRenderComponent.fAlpha = 0f;
                    Program.game.xStolenInput = this;
                    xPlayer.xLastMirror = this;
                    xRenderComponent.SwitchAnimation( (UInt16)( xRenderComponent.iActiveAnimation + 10 ) );
                    LocalPlayerInBarrel();
                    BarrelHit();
                    if( xCameraAdjustment != null && CAS.LocalPlayer == xPlayerView ){
                        xCameraAdjustment.OnTrigger();
                    }
                }
                // Uses only the first spark found within its width plus 10 units of this barrel.
                // With iSparkWidth 10 that means closer than 20 units.
                bool bShiftSparkCheck = false;
                PhaseBlockingRock_BackAndForth xSubject = null;
                foreach( PhaseBlockingRock_BackAndForth xSpark in lxSparksInCurrentLevel ){
                    if( Vector2.Distance( xSpark.xTransform.v2Pos, xTransform.v2Pos ) < xSpark.iSparkWidth + 10 ){
                        bShiftSparkCheck = true;
                        xSubject = xSpark;
                        break;
                    }
                }
                // Colour, effect and offset are reset only if the barrel was shaking on the
                // previous frame. The zero offset also replaces the bob offset set earlier this
                // frame.
                if( !bShiftSparkCheck ){
                    if( iInSparkCounter > 0 ){
                        xRenderComponent.ClearEffect();
                        xRenderComponent.cColor = Color.White;
                        xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
                    }
                    iInSparkCounter = 0;
                }else{
                    // While a spark touches it, the barrel jitters 2 units in a random direction.
                    // It is dark gray on frames where the counter mod 4 is 0 or 1 and white on the
                    // others.
                    iInSparkCounter++;
                    xRenderComponent.v2OffsetRenderPos = Utility.RandomizeVector2Direction( CAS.RandomInVisual ) * 2f;
                    if( ( iInSparkCounter % 4 ) < 2 ){
                        xRenderComponent.cColor = Color.DarkGray;
                    }else{
                        xRenderComponent.cColor = Color.White;
                    }
                }
                if( xBarrelInfo.bLocalPlayerInBarrel ){
                    // Keeps the hidden player pinned to the barrel while it moves.
                    CAS.LocalPlayer.xEntity.xTransform.v2Pos = this.xTransform.v2Pos;
                    // A spark touching an occupied barrel ejects the player. Input is returned,
                    // the player reappears, PhaseShiftCrash runs, and two phase-shift messages go
                    // out: subtype 5, then subtype 2 carrying this barrel's position.
                    if( bShiftSparkCheck ){ //when found a spark:
                        if( xSubject.xCameraAdjustment != null && CAS.LocalPlayer == xPlayerView ){
                            xSubject.xCameraAdjustment.OnTrigger();
                        }
                        xBarrelInfo.bLocalPlayerInBarrel = false;
                        Program.game.xStolenInput = null;
                        CAS.LocalPlayer.xEntity.xRenderComponent.fAlpha = 1f;
                        xRenderComponent.SwitchAnimation(xRenderComponent.GetCurrentAnimation().byAnimationDirection);
                        CAS.LocalPlayer.xEntity.PhaseShiftCrash();
				        if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server ){
				            OutMessage msg = Program.game._Network_CreateMessage();
				            msg.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                            msg.Write( (byte) 5 );
                            msg.Write( CAS.LocalPlayer.iConnectionIdentifier );
                            Program.game._Network_SendMessage( msg, SequenceChannel.Input_2 );
                        }else if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client ){
				            OutMessage msg = Program.game._Network_CreateMessage();
				            msg.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                            msg.Write( (byte) 5 );
                            Program.game._Network_SendMessage( msg, SequenceChannel.Input_2 );
                        }
                        // The server puts its connection identifier before the position, while a
                        // client sends only the two coordinates.
                        if( Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server ){
					        OutMessage msg = Program.game._Network_CreateMessage();
					        msg.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                            msg.Write( (byte) 2 );
                            msg.Write( CAS.LocalPlayer.iConnectionIdentifier );
                            msg.Write( xTransform.v2Pos.X );
                            msg.Write( xTransform.v2Pos.Y );
					        Program.game._Network_SendMessage( msg, SequenceChannel.Input_2 );
                        }else if( Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client ){
					        OutMessage msg = Program.game._Network_CreateMessage();
					        msg.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                            msg.Write( (byte) 2 );
                            msg.Write( xTransform.v2Pos.X );
                            msg.Write( xTransform.v2Pos.Y );
					        Program.game._Network_SendMessage( msg, SequenceChannel.Input_2 );
                        }
                    }
                }
                /// rotation code
                if( iRotationSpeed > 0 ){
                    iRotationCounter++;
                    // Every iRotationSpeed frames, the fire direction moves iRotationDirection
                    // places through the lookup table below and wraps at both ends.
                    if( ( iRotationCounter % iRotationSpeed ) == 0 ){
                        // Lookup order for rotation. Example: byFireDir 1 sits at index 2, so
                        // direction 1 moves it to index 3 (value 101) and direction -1 moves it to
                        // index 1 (value 100). A value missing from the table leaves iIndex at 0.
                        byte[] bTemp = new byte[] { 0, 100, 1, 101, 2, 102, 3, 103 };
                        int iIndex = 0;
                        for( int i = 0; i < bTemp.Length; i++ ){
                            if( xBarrelInfo.byFireDir == bTemp[i] ){
                                iIndex = i;
                            }
                        }
                        iIndex += iRotationDirection;
                        // A single correction of 8 keeps the index in range while
                        // iRotationDirection stays between -8 and 8.
                        if( iIndex < 0 ){
                            iIndex += 8;
                        }else if( iIndex >= 8 ){
                            iIndex -= 8;
                        }
                        byte byNewDir = bTemp[iIndex];
                        // Also plays the rotation cue when the local player is inside the barrel.
                        SetBarrelDirection( byNewDir );
                        if( xBarrelInfo.bLocalPlayerInBarrel ){
                            Program.game.xSoundSystem.PlayCue( "PhaseShift_RotatingBarrel", xTransform ); 
                        }
                    }
                }
            }
            if( enMirrorType != MirrorType.None ){
                PlayerView xPlayerView = CAS.LocalPlayer;
                PlayerEntity xPlayer = xPlayerView.xEntity;
                // A hit requires the player to be light shifting, not last bounced by this mirror,
                // and on an overlapping collider layer. The shape tests below can only clear this
                // flag further.
                bool bMirrorCheck = true;
                if( !xPlayer.InLightShift //light shifting
                    || xPlayer.xLastMirror == this //not in a shift started by this object
                    || !Utility.BitLayerOverlap( xPlayer.xCollisionComponent.ibitCurrentColliderLayer, xCollisionComponent.ibitCurrentColliderLayer ) //the player is phasing in the same plane as us
                ){
                    bMirrorCheck = false;
                }
                if( enMirrorType == MirrorType.Diagonal ){
                    // Diamond-shaped window: X must be within fR (19 plus the extra radius), and Y
                    // within 5 plus a margin that shrinks linearly from 10 at the centre to 0 at
                    // the X edge. Example: with extra 0 and the player 9.5 units to the right, the
                    // margin is 10 × (1 − 0.5) = 5, so Y may differ by up to 10.
                    float fR = 19 + iExtraInteractionRadius;
                    if( xPlayer.xTransform.v2Pos.X < xTransform.v2Pos.X - fR || xPlayer.xTransform.v2Pos.X > xTransform.v2Pos.X + fR ){
                        bMirrorCheck = false;
                    }
                    float fMaxD = 10;
                    float fExtraD = fMaxD;
                    float fActualXD = MathHelper.Distance( xTransform.v2Pos.X, xPlayer.xTransform.v2Pos.X );
                    fExtraD = fMaxD * ( 1f - ( fActualXD / fR ) );
                    fMaxD = 5 + fExtraD;
                    if( xPlayer.xTransform.v2Pos.Y < xTransform.v2Pos.Y - fMaxD || xPlayer.xTransform.v2Pos.Y > xTransform.v2Pos.Y + fMaxD ){
                        bMirrorCheck = false;
                    }
                }else{
                    // Corner mirrors use a plain circle with a radius of 9 plus the extra radius.
                    if( Vector2.Distance( xPlayer.xTransform.v2Pos, xTransform.v2Pos ) > 9 + iExtraInteractionRadius ){
                        bMirrorCheck = false;
                    }
                }
                if( bMirrorCheck ){
                    // Recording this mirror as the last one stops it from bouncing the player
                    // again on the next frames.
                    xPlayer.xLastMirror = this;
                    // When bUnlockCameraAtBounce is set, a camera watcher is added in place of the
                    // fixed camera adjustment.
                    if( bUnlockCameraAtBounce ){
                        Program.game._EntityMaster_AddWatcher( new Watchers.MoveCameraToPlayer_UsingOffset( 1f ), true );
                    }else if( xCameraAdjustment != null ){
                        xCameraAdjustment.OnTrigger();
                    }
                    // For the diagonal mirror, the player's side decides the bounce: bRP means
                    // right of the mirror and bBP means below it. The player is also snapped onto
                    // the mirror line so the new shift starts from there.
                    if( enMirrorType == MirrorType.Diagonal ){
                        byte byNewDir = 0;
                        byte byOldDir = 0;
                        byte bySide = 0;
                        byOldDir = xPlayer.byLightShiftDir;
                        bool bRP = xPlayer.xTransform.v2Pos.X > xTransform.v2Pos.X;
                        bool bBP = xPlayer.xTransform.v2Pos.Y > xTransform.v2Pos.Y;
                        if( xPlayer.byLightShiftDir == 0 || xPlayer.byLightShiftDir == 2 ){
                            // Incoming directions 0 and 2 move Y 5 units back against the incoming
                            // direction. The new direction is 1 or 3, chosen by the horizontal
                            // side.
                            xPlayer.xTransform.v2Pos.Y = ( this.xTransform.v2Pos.Y - Utility.AnimationDirectionToVector2( xPlayer.byLightShiftDir ).Y * 5f );
                            if( bRP ){
                                xPlayer.ChangeLightShiftDir( 1 );
                                bySide = 1;
                                if( bBP ){
                                    byNewDir = 1;
                                    xRenderComponent.SwitchAnimation( 2 );
                                }else{
                                    byNewDir = 0;
                                    xRenderComponent.SwitchAnimation( 1 );
                                }
                            }else{
                                xPlayer.ChangeLightShiftDir( 3 );
                                bySide = 3;
                                if( bBP ){
                                    byNewDir = 2;
                                    xRenderComponent.SwitchAnimation( 3 );
                                }else{
                                    byNewDir = 3;
                                    xRenderComponent.SwitchAnimation( 4 );
                                }
                            }
                        }else if( xPlayer.byLightShiftDir == 1 || xPlayer.byLightShiftDir == 3 ){
                            // Incoming directions 1 and 3 move X 10 units back against the
                            // incoming direction. The new direction is 2 or 0, chosen by the
                            // vertical side.
                            xPlayer.xTransform.v2Pos.X = ( this.xTransform.v2Pos.X - Utility.AnimationDirectionToVector2( xPlayer.byLightShiftDir ).X * 10f );
                            if( bBP ){
                                xPlayer.ChangeLightShiftDir( 2 );
                                bySide = 2;
                                if( bRP ){
                                    byNewDir = 1;
                                }else{
                                    byNewDir = 2;
                                }
                            }else{
                                xPlayer.ChangeLightShiftDir( 0 );
                                bySide = 0;
                                if( bRP ){
                                    byNewDir = 0;
                                }else{
                                    byNewDir = 3;
                                }
                            }
                        }else if( xPlayer.byLightShiftDir == 100 ){
                            xPlayer.ChangeLightShiftDir( 102 );
                            bySide = 102;
                            byNewDir = 2;
                        }else if( xPlayer.byLightShiftDir == 102 ){
                            xPlayer.ChangeLightShiftDir( 100 );
                            bySide = 100;
                            byNewDir = 0;
                        }else if( xPlayer.byLightShiftDir == 101 ){
                            xPlayer.ChangeLightShiftDir( 103 );
                            bySide = 103;
                            byNewDir = 3;
                        }else if( xPlayer.byLightShiftDir == 103 ){
                            xPlayer.ChangeLightShiftDir( 101 );
                            bySide = 101;
                            byNewDir = 1;
                        }
                        // Any other incoming direction leaves all three bytes at 0. This call
                        // plays the hit effects and, because the hit comes from the local player,
                        // also sends it to the other machines.
                        MirrorHit( byNewDir, bySide, byOldDir, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer );
                    }else if( enMirrorType == MirrorType.NE ){
                        // Each corner mirror maps three accepted incoming directions to a new
                        // direction held in bySide. Horizontal or vertical arrivals also align the
                        // player with the mirror centre on one axis.
                        byte bySide = 4;
                        if( xPlayer.byLightShiftDir == 3 ){
                            bySide = 0;
                            xPlayer.xTransform.v2Pos.X = ( this.xTransform.v2Pos.X );
                        }else if( xPlayer.byLightShiftDir == 2 ){
                            bySide = 1;
                            xPlayer.xTransform.v2Pos.Y = ( this.xTransform.v2Pos.Y );
                        }else if( xPlayer.byLightShiftDir == 102 ){
                            bySide = 100;
                        }
                        // The value 4 means no accepted direction matched, so the player collides
                        // with the mirror as a solid object.
                        if( bySide == 4 ){
                            xPlayer.OnMovementCollision( new CollisionData( this, null, null ) );
                        }else{
                            // MirrorHit receives the direction from before the change, so its
                            // first particles fly back the way the player came. The player's shift
                            // changes only afterwards.
                            MirrorHit( 0, bySide, xPlayer.byLightShiftDir, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer );
                            xPlayer.ChangeLightShiftDir( bySide );
                        }
                    }else if( enMirrorType == MirrorType.SE ){
                        // Same scheme as NE with different accepted directions. The first
                        // MirrorHit argument (1 here) selects the particle anchor offset of (10,
                        // 10).
                        byte bySide = 4;
                        if( xPlayer.byLightShiftDir == 3 ){
                            bySide = 2;
                            xPlayer.xTransform.v2Pos.X = ( this.xTransform.v2Pos.X );
                        }else if( xPlayer.byLightShiftDir == 0 ){
                            bySide = 1;
                            xPlayer.xTransform.v2Pos.Y = ( this.xTransform.v2Pos.Y );
                        }else if( xPlayer.byLightShiftDir == 103 ){
                            bySide = 101;
                        }
                        if( bySide == 4 ){
                            xPlayer.OnMovementCollision( new CollisionData( this, null, null ) );
                        }else{
                            MirrorHit( 1, bySide, xPlayer.byLightShiftDir, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer );
                            xPlayer.ChangeLightShiftDir( bySide );
                        }
                    }else if( enMirrorType == MirrorType.SW ){
                        // Same scheme for SW, where the first MirrorHit argument 2 anchors the
                        // particles at (-10, 10).
                        byte bySide = 4;
                        if( xPlayer.byLightShiftDir == 1 ){
                            bySide = 2;
                            xPlayer.xTransform.v2Pos.X = ( this.xTransform.v2Pos.X );
                        }else if( xPlayer.byLightShiftDir == 0 ){
                            bySide = 3;
                            xPlayer.xTransform.v2Pos.Y = ( this.xTransform.v2Pos.Y );
                        }else if( xPlayer.byLightShiftDir == 100 ){
                            bySide = 102;
                        }
                        if( bySide == 4 ){
                            xPlayer.OnMovementCollision( new CollisionData( this, null, null ) );
                        }else{
                            MirrorHit( 2, bySide, xPlayer.byLightShiftDir, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer );
                            xPlayer.ChangeLightShiftDir( bySide );
                        }
                    }else if( enMirrorType == MirrorType.NW ){
                        // Same scheme for NW, where the first MirrorHit argument 3 anchors the
                        // particles at (-16, -10).
                        byte bySide = 4;
                        if( xPlayer.byLightShiftDir == 1 ){
                            bySide = 0;
                            xPlayer.xTransform.v2Pos.X = ( this.xTransform.v2Pos.X );
                        }else if( xPlayer.byLightShiftDir == 2 ){
                            bySide = 3;
                            xPlayer.xTransform.v2Pos.Y = ( this.xTransform.v2Pos.Y );
                        }else if( xPlayer.byLightShiftDir == 101 ){
                            bySide = 103;
                        }
                        if( bySide == 4 ){
                            xPlayer.OnMovementCollision( new CollisionData( this, null, null ) );
                        }else{
                            MirrorHit( 3, bySide, xPlayer.byLightShiftDir, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer );
                            xPlayer.ChangeLightShiftDir( bySide );
                        }
                    }
                }
            }
            if( bIsSpark ){
                iSparkEffectCounter++;
                if( iSparkEffectCounter == 10 ){
                    // Each particle lands in a random direction, at a random distance of up to 10
                    // units from the spark.
                    Program.GetTheGame()._EffectMaster_AddEffect( new SortedAnimated( xTransform.v2Pos + Utility.RandomizeVector2Direction( CAS.RandomInVisual ) * 10f * (float)CAS.RandomInVisual.NextDouble(), SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_PhaseShiftSpark_Particle, RenderMaster.SubRenderLayer.Unregistered ));
                    iSparkEffectCounter = -CAS.RandomInVisual.Next( 20 );
                }
            }
        }
        /// <summary>
        /// Entry effects: a ghost image, the entry cue, and 5 orb particles. Rotating barrels
        /// (iRotationSpeed above 0) use the autumn particle variants instead of the summer ones.
        /// </summary>
        public void BarrelHit(){
            Game1 xGame = Program.game;
            IEffect xEffect = xGame._EffectMaster_AddEffect( new VFX_GenericGhostImage( xTransform.v2Pos, this.xRenderComponent, 0.03f, 0.7f, 0.02f ) );
            // Assigning the barrel's transform makes the ghost image follow the barrel as it
            // moves.
            xEffect.xRenderComponent.xTransform = this.xTransform;

            // bPlayLowerSoundEffects selects the position-based overload with the 1.6 argument
            // instead of the transform-based one.
            if( !bPlayLowerSoundEffects ){
                Program.game.xSoundSystem.PlayCue( "PhaseShift_EnterBarrel", xTransform );
            }else{
                Program.game.xSoundSystem.PlayCue( "PhaseShift_EnterBarrel", xTransform.v2Pos, 1.6f );
            }
            
            Random rInVisual = CAS.RandomInVisual;
			float fSpeedMultiplier = 2.5f;
			for( int i = 0; i < 3; i++ ){ /// small
				SortedAnimated.SortedAnimatedEffects xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall;
                if( iRotationSpeed > 0 ){
                    xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall;
                }
				// Index i covers angles from π·i to π·(i+1), so the first two particles split into
				// opposite halves and the third repeats the first half. Speed is 2.5 times a
				// factor from 1 to 1.25, and lifetime is 60 to 64 frames.
				float angle = MathHelper.Pi * i + ( (float) rInVisual.NextDouble() * MathHelper.Pi );
				Vector2 v2Dir = Utility.RadiansToVector2( angle );
                float fExtraRandom = (float)rInVisual.NextDouble();
				_Effect_MovingAnimated xParticle = Program.GetTheGame()._EffectMaster_AddEffect( new _Effect_MovingAnimated( this.xTransform.v2Pos, xAltEffect, v2Dir * (1f+(float)Program.GetTheGame().randomInVisual.NextDouble() * 0.25f) * fSpeedMultiplier, 60 + (int) ( 5f * fExtraRandom ), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered ) );
                xParticle.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                ( xParticle.xRenderComponent as AnimatedRenderComponent ).fAnimationTimeWarp = 1.3f;
			}
			for( int i = 0; i < 2; i++ ){ /// medium
				SortedAnimated.SortedAnimatedEffects xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium;
                if( iRotationSpeed > 0 ){
                    xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium;
                }
				// The two medium particles split the same way into opposite halves, at a lower
				// speed factor from 0.75 to 1.0.
				float angle = MathHelper.Pi * i + ( (float) rInVisual.NextDouble() * MathHelper.Pi );
				Vector2 v2Dir = Utility.RadiansToVector2( angle );
                float fExtraRandom = (float)rInVisual.NextDouble();
				_Effect_MovingAnimated xParticle = Program.GetTheGame()._EffectMaster_AddEffect( new _Effect_MovingAnimated( this.xTransform.v2Pos, xAltEffect, v2Dir * (0.75f+(float)Program.GetTheGame().randomInVisual.NextDouble() * 0.25f) * fSpeedMultiplier, 60 + (int) ( 5f * fExtraRandom ), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered ) );
                xParticle.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight;
                ( xParticle.xRenderComponent as AnimatedRenderComponent ).fAnimationTimeWarp = 1.3f;
			}
        }
        /// <summary>
        /// Exit burst: the cue, then four particle sets launched from a point ahead of the barrel.
        /// Two sets fill a wide 3π/4 cone at speed 2, and two fill a narrow π/8 cone at speed 5.
        /// Finally the fire is forwarded when it belongs to this machine's player, or for any
        /// player when running as server.
        /// </summary>
        public void BarrelFire( byte byFireDir, byte byPlayerNumber ){
            if( !bPlayLowerSoundEffects ){
                Program.game.xSoundSystem.PlayCue( "PhaseShift_ExitBarrel", xTransform );
            }else{
                Program.game.xSoundSystem.PlayCue( "PhaseShift_ExitBarrel", xTransform.v2Pos, 1.6f );
            }
            Vector2 v2DirVector = Utility.AnimationDirectionToVector2( byFireDir );
            // Half of 20 places the spawn point 10 units out along the fire direction.
            Vector2 v2FrickingSpawnSchiet = xTransform.v2Pos + ( v2DirVector * 20 / 2 );
			Random rInVisual = CAS.RandomInVisual;
			float fSpeedMultiplier = 2f;
            float fOffsetByDir = 0;
            // Particles fired in directions 0, 100 and 103 start 18 units lower in virtual height.
            if( byFireDir == 0 || byFireDir == 100 || byFireDir == 103 ){
                fOffsetByDir = -18;
            }
            float v2RD = Utility.Vector2ToRadiansReverse( v2DirVector );
            // The cone spans from the centre angle minus half its width to the centre angle plus
            // half, so here the range is ±3π/8 around v2RD.
            float fR = MathHelper.PiOver2 / 2 * 3;
            float fMin = fR / 2;
			for( int i = 0; i < 4; i++ ){ /// small
				SortedAnimated.SortedAnimatedEffects xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall;
                if( iRotationSpeed > 0 ){
                    xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall;
                }
				float angle = v2RD - fMin + ( (float) rInVisual.NextDouble() * fR );
				Vector2 v2Dir = Utility.RadiansToVector2( angle );
                float fExtraRandom = (float)rInVisual.NextDouble();
				_Effect_MovingAnimated xParticle = Program.GetTheGame()._EffectMaster_AddEffect( new _Effect_MovingAnimated( v2FrickingSpawnSchiet, xAltEffect, v2Dir * (1f+(float)Program.GetTheGame().randomInVisual.NextDouble() * 0.25f) * fSpeedMultiplier, 60 + (int) ( 5f * fExtraRandom ), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered ) );
                xParticle.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight + fOffsetByDir;
                ( xParticle.xRenderComponent as AnimatedRenderComponent ).fAnimationTimeWarp = 1.3f;
			}
			for( int i = 0; i < 3; i++ ){
				SortedAnimated.SortedAnimatedEffects xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium;
                if( iRotationSpeed > 0 ){
                    xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium;
                }
				float angle = v2RD - fMin + ( (float) rInVisual.NextDouble() * fR );
				Vector2 v2Dir = Utility.RadiansToVector2( angle );
                float fExtraRandom = (float)rInVisual.NextDouble();
				_Effect_MovingAnimated xParticle = Program.GetTheGame()._EffectMaster_AddEffect( new _Effect_MovingAnimated( v2FrickingSpawnSchiet, xAltEffect, v2Dir * (0.75f+(float)Program.GetTheGame().randomInVisual.NextDouble() * 0.25f) * fSpeedMultiplier, 60 + (int) ( 5f * fExtraRandom ), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered ) );
                xParticle.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight + fOffsetByDir;
                ( xParticle.xRenderComponent as AnimatedRenderComponent ).fAnimationTimeWarp = 1.3f;
			}

            // The narrow cone is π/8 wide (±π/16). It uses speed 5 times a factor from 0.8 to 1.0,
            // and the constructor value 0.98 instead of 0.95.
            fR = MathHelper.PiOver4 / 2;
            fMin = fR / 2;
            fSpeedMultiplier = 5f;
			for( int i = 0; i < 4; i++ ){ /// small
				SortedAnimated.SortedAnimatedEffects xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleSmall;
                if( iRotationSpeed > 0 ){
                    xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleSmall;
                }
				float angle = v2RD - fMin + ( (float) rInVisual.NextDouble() * fR );
				Vector2 v2Dir = Utility.RadiansToVector2( angle );
                float fExtraRandom = (float)rInVisual.NextDouble();
				_Effect_MovingAnimated xParticle = Program.GetTheGame()._EffectMaster_AddEffect( new _Effect_MovingAnimated( v2FrickingSpawnSchiet, xAltEffect, v2Dir * (.8f+(float)Program.GetTheGame().randomInVisual.NextDouble() * 0.2f) * fSpeedMultiplier, 60 + (int) ( 5f * fExtraRandom ), 10, 0.98f, RenderMaster.SubRenderLayer.Unregistered ) );
                xParticle.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight + fOffsetByDir;
                ( xParticle.xRenderComponent as AnimatedRenderComponent ).fAnimationTimeWarp = 1.3f;
			}
			for( int i = 0; i < 3; i++ ){
				SortedAnimated.SortedAnimatedEffects xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_SummerOrbParticleMedium;
                if( iRotationSpeed > 0 ){
                    xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_AutumnOrbParticleMedium;
                }
				float angle = v2RD - fMin + ( (float) rInVisual.NextDouble() * fR );
				Vector2 v2Dir = Utility.RadiansToVector2( angle );
                float fExtraRandom = (float)rInVisual.NextDouble();
				_Effect_MovingAnimated xParticle = Program.GetTheGame()._EffectMaster_AddEffect( new _Effect_MovingAnimated( v2FrickingSpawnSchiet, xAltEffect, v2Dir * (.8f+(float)Program.GetTheGame().randomInVisual.NextDouble() * 0.2f) * fSpeedMultiplier, 60 + (int) ( 5f * fExtraRandom ), 10, 0.98f, RenderMaster.SubRenderLayer.Unregistered ) );
                xParticle.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight + fOffsetByDir;
                ( xParticle.xRenderComponent as AnimatedRenderComponent ).fAnimationTimeWarp = 1.3f;
			}
            // Player numbers above 3 are never forwarded. The server relays every fire, while a
            // client relays only its own. Copies received from others are filtered in
            // OnAdvancedNetworkMessage, so a relayed fire is not sent back out again.
            if( byPlayerNumber <= 3 ){
                if( byPlayerNumber == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer || CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server ){
                    OutMessage xMessage = CreateMessage();
                    xMessage.Write( (byte) 2 );
                    xMessage.Write( byPlayerNumber );
                    xMessage.Write( byFireDir );
			        SendMessage( xMessage );
                }
            }
        }
        /// <summary>
        /// When the animation event's first value is 0, any remaining temporary lift is replaced by
        /// a fresh 20 units. Example: with 5 left, the height changes by −5 + 20, for a total lift
        /// of 20. Update then lowers it by one per frame.
        /// </summary>
        public override void OnAnimationCallback( AnimationInstruction xIns ){
            if( xIns.xEvent.afAlterableValues[0] == 0 ){
                xRenderComponent.fVirtualHeight -= fTempVirtualHeight;
                fTempVirtualHeight = 20;
                xRenderComponent.fVirtualHeight += 20;
            }
        }
        /// <summary>
        /// Hit effects and relay for a mirror bounce. Corner mirrors show animation 1, and the
        /// diagonal mirror shows bySide + 1. There are 6 winter orbs in a π/2 cone pointing back
        /// against byOldDir at speed 2, then 10 orbs along byNewDir at speed 3.
        /// </summary>
        public void MirrorHit( byte bySide, byte byNewDir, byte byOldDir, byte byPlayerNumber ){
            if( enMirrorType != MirrorType.Diagonal ){
                xRenderComponent.SwitchAnimation( 1 );
            }else{
                xRenderComponent.SwitchAnimation( (UInt16) ( bySide + 1 ) );
            }
            // The anchor is shifted by a fixed offset for bySide values 0 to 3. Any other value
            // keeps the mirror's centre.
            Vector2 v2FakePos = xTransform.v2Pos;
            if( bySide == 0 ){
                v2FakePos += new Vector2( 10, -10 );
            }
            if( bySide == 1 ){
                v2FakePos += new Vector2( 10, 10 );
            }
            if( bySide == 2 ){
                v2FakePos += new Vector2( -10, 10 );
            }
            if( bySide == 3 ){
                v2FakePos += new Vector2( -16, -10 );
            }
			Random rInVisual = CAS.RandomInVisual;
			float fSpeedMultiplier = 2f;
            float fOffsetByDir = 0;
            // Sides 0 and 4 lower the particles by 18 units of virtual height.
            if( bySide == 0 || bySide == 4 ){
                fOffsetByDir = -18;
            }
            // Rotating by π reverses the incoming direction, so this first burst scatters back
            // toward where the player came from.
            Vector2 v2Dir2 = Utility.RotateDirectionVector( Utility.AnimationDirectionToVector2( byOldDir ), MathHelper.Pi );
            float v2RD2 = Utility.Vector2ToRadiansReverse( v2Dir2 );
            float fR2 = MathHelper.PiOver2;
            float fMin2 = fR2 / 2;
			for( int i = 0; i < 3; i++ ){ /// small
				SortedAnimated.SortedAnimatedEffects xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall;
				float angle = v2RD2 - fMin2 + ( (float) rInVisual.NextDouble() * fR2 );
				Vector2 v2Dir = Utility.RadiansToVector2( angle );
                float fExtraRandom = (float)rInVisual.NextDouble();
				_Effect_MovingAnimated xParticle = Program.GetTheGame()._EffectMaster_AddEffect( new _Effect_MovingAnimated( v2FakePos, xAltEffect, v2Dir * (1f+(float)Program.GetTheGame().randomInVisual.NextDouble() * 0.25f) * fSpeedMultiplier, 60 + (int) ( 5f * fExtraRandom ), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered ) );
                xParticle.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight + fOffsetByDir;
                ( xParticle.xRenderComponent as AnimatedRenderComponent ).fAnimationTimeWarp = 1.3f;
			}
			for( int i = 0; i < 2; i++ ){
				SortedAnimated.SortedAnimatedEffects xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium;
				float angle = v2RD2 - fMin2 + ( (float) rInVisual.NextDouble() * fR2 );
				Vector2 v2Dir = Utility.RadiansToVector2( angle );
                float fExtraRandom = (float)rInVisual.NextDouble();
				_Effect_MovingAnimated xParticle = Program.GetTheGame()._EffectMaster_AddEffect( new _Effect_MovingAnimated( v2FakePos, xAltEffect, v2Dir * (0.75f+(float)Program.GetTheGame().randomInVisual.NextDouble() * 0.25f) * fSpeedMultiplier, 60 + (int) ( 5f * fExtraRandom ), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered ) );
                xParticle.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight + fOffsetByDir;
                ( xParticle.xRenderComponent as AnimatedRenderComponent ).fAnimationTimeWarp = 1.3f;
			}
			for( int i = 0; i < 1; i++ ){
				SortedAnimated.SortedAnimatedEffects xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig;
				float angle = v2RD2 - fMin2 + ( (float) rInVisual.NextDouble() * fR2 );
				Vector2 v2Dir = Utility.RadiansToVector2( angle );
                float fExtraRandom = (float)rInVisual.NextDouble();
				_Effect_MovingAnimated xParticle = Program.GetTheGame()._EffectMaster_AddEffect( new _Effect_MovingAnimated( v2FakePos, xAltEffect, v2Dir * (0.5f+(float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f) * fSpeedMultiplier, 60 + (int) ( 5f * fExtraRandom ), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered ) );
                xParticle.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight + fOffsetByDir;
                ( xParticle.xRenderComponent as AnimatedRenderComponent ).fAnimationTimeWarp = 1.3f;
			}

            fSpeedMultiplier = 3f;
            // The second burst follows the outgoing direction at the higher speed, with the same
            // π/2 cone width.
            v2Dir2 = Utility.AnimationDirectionToVector2( byNewDir );
            v2RD2 = Utility.Vector2ToRadiansReverse( v2Dir2 );
			for( int i = 0; i < 5; i++ ){ /// small
				SortedAnimated.SortedAnimatedEffects xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleSmall;
				float angle = v2RD2 - fMin2 + ( (float) rInVisual.NextDouble() * fR2 );
				Vector2 v2Dir = Utility.RadiansToVector2( angle );
                float fExtraRandom = (float)rInVisual.NextDouble();
				_Effect_MovingAnimated xParticle = Program.GetTheGame()._EffectMaster_AddEffect( new _Effect_MovingAnimated( v2FakePos, xAltEffect, v2Dir * (1f+(float)Program.GetTheGame().randomInVisual.NextDouble() * 0.25f) * fSpeedMultiplier, 60 + (int) ( 5f * fExtraRandom ), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered ) );
                xParticle.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight + fOffsetByDir;
                ( xParticle.xRenderComponent as AnimatedRenderComponent ).fAnimationTimeWarp = 1.3f;
			}
			for( int i = 0; i < 3; i++ ){
				SortedAnimated.SortedAnimatedEffects xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleMedium;
				float angle = v2RD2 - fMin2 + ( (float) rInVisual.NextDouble() * fR2 );
				Vector2 v2Dir = Utility.RadiansToVector2( angle );
                float fExtraRandom = (float)rInVisual.NextDouble();
				_Effect_MovingAnimated xParticle = Program.GetTheGame()._EffectMaster_AddEffect( new _Effect_MovingAnimated( v2FakePos, xAltEffect, v2Dir * (0.75f+(float)Program.GetTheGame().randomInVisual.NextDouble() * 0.25f) * fSpeedMultiplier, 60 + (int) ( 5f * fExtraRandom ), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered ) );
                xParticle.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight + fOffsetByDir;
                ( xParticle.xRenderComponent as AnimatedRenderComponent ).fAnimationTimeWarp = 1.3f;
			}
			for( int i = 0; i < 2; i++ ){
				SortedAnimated.SortedAnimatedEffects xAltEffect = SortedAnimated.SortedAnimatedEffects._HitEffect_WinterOrbParticleBig;
				float angle = v2RD2 - fMin2 + ( (float) rInVisual.NextDouble() * fR2 );
				Vector2 v2Dir = Utility.RadiansToVector2( angle );
                float fExtraRandom = (float)rInVisual.NextDouble();
				_Effect_MovingAnimated xParticle = Program.GetTheGame()._EffectMaster_AddEffect( new _Effect_MovingAnimated( v2FakePos, xAltEffect, v2Dir * (0.5f+(float)Program.GetTheGame().randomInVisual.NextDouble() * 0.1f) * fSpeedMultiplier, 60 + (int) ( 5f * fExtraRandom ), 10, 0.95f, RenderMaster.SubRenderLayer.Unregistered ) );
                xParticle.xRenderComponent.fVirtualHeight += this.xRenderComponent.fVirtualHeight + fOffsetByDir;
                ( xParticle.xRenderComponent as AnimatedRenderComponent ).fAnimationTimeWarp = 1.3f;
			}

            // Same relay rule as BarrelFire, but without the player-number limit.
            if( byPlayerNumber == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer || CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server ){
                OutMessage xMessage = CreateMessage();
                xMessage.Write( (byte) 1 );
                xMessage.Write( byPlayerNumber );
                xMessage.Write( bySide );
                xMessage.Write( byNewDir );
                xMessage.Write( byOldDir );
			    SendMessage( xMessage );
            }
        }
        /// <summary>
        /// Handles the input this barrel receives while the player is captured. During replay
        /// playback the menu input is fed first. Pressing Action while inside launches the player
        /// along byFireDir with v2ExtraPhasingMovement added, restores input and visibility, plays
        /// the exit burst, and sends phase-shift subtype 5.
        /// </summary>
        public void ProcessInput( LocalInputHelper xGameInput, LocalInputHelper xMenuInput ) {
            if( CAS.PlayingReplay != null ){
                CAS.PlayingReplay.UpdatePlayback( xMenuInput, true );
            }
            if( xBarrelInfo.bLocalPlayerInBarrel && xMenuInput.Action.bPressed ){
                // The press is recorded before it is acted on, so playback reproduces the launch
                // on the same frame.
                if( CAS.RecordingReplay != null ){
                    CAS.RecordingReplay.RecordActionButtonPressed();
                }
                CAS.LocalPlayer.xEntity.ChangeLightShiftDir( xBarrelInfo.byFireDir, v2ExtraPhasingMovement );
                xBarrelInfo.bLocalPlayerInBarrel = false;
                Program.game.xStolenInput = null;
                CAS.LocalPlayer.xEntity.xRenderComponent.fAlpha = 1f;
                // Returns to the animation for the barrel's current facing, dropping the occupied
                // variant.
                xRenderComponent.SwitchAnimation(xRenderComponent.GetCurrentAnimation().byAnimationDirection);
                BarrelFire( xBarrelInfo.byFireDir, CAS.LocalPlayer.xEntity.byPlayerNumberOnServer );
				if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server ){
				    OutMessage msg = Program.game._Network_CreateMessage();
				    msg.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                    msg.Write( (byte) 5 );
                    msg.Write( CAS.LocalPlayer.iConnectionIdentifier );
                    Program.game._Network_SendMessage( msg, SequenceChannel.Input_2 );
                }else if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client ){
				    OutMessage msg = Program.game._Network_CreateMessage();
				    msg.Write(NetworkMessage.MessageTypes.PlayerPhaseshiftActions);
                    msg.Write( (byte) 5 );
                    Program.game._Network_SendMessage( msg, SequenceChannel.Input_2 );
                }
            }
            // The recording is updated on every call, whether or not the player fired.
            if( CAS.RecordingReplay != null ){
                CAS.RecordingReplay.UpdateRecording();
            }
        }
    }
}
