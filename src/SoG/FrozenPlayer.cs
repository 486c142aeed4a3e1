/*
 * Holds a player in place as a breakable block of ice. SetPlayer locks the player's animation and
 * weight, and for the local player it takes over input so that presses call Shake instead of
 * moving. Shakes and damaging hits remove the object's HP, and Update drains one HP per frame on
 * any non-client, so the hold ends on its own. It also ends as soon as the player's own HP drops
 * below its value at capture. The host tells clients of the capture with a take-over-input packet,
 * receives their presses as instruction byte 0, and sends shakes and destruction on as network
 * instructions 1 and 0.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG {
	public class FrozenPlayer : DynamicEnvironment, ICanHazInput_ReleaseOnZone {
		
		/// <summary>
		/// Player held by this object; null until SetPlayer gets past its early exit, which is why
		/// OnDestroy and OnGameStateInterrupt check it.
		/// </summary>
		public PlayerEntity				xStuckPlayer;
		/// <summary>
		/// Frame count advanced only by Update on a non-client; it is the clock for the shake
		/// cooldown.
		/// </summary>
		public int						iCounter;
		/// <summary>
		/// Player HP captured in SetPlayer; Update ends the hold once the player's HP is below it,
		/// so any damage taken while frozen frees them.
		/// </summary>
		public int						iHpAtStartLol;
		public int						iCounterAtLastShake;
		/// <summary>
		/// Frames of jitter left: Shake sets 10, a damaging hit sets 14.
		/// </summary>
		public int						iShakeCountDown;

		public FrozenPlayer()	{
		}

		public void SetPlayer(PlayerEntity xEntity) {
			// A player already showing an animation between RootedEnd and RootedWalkUp is not
			// caught again; this object marks itself for destruction instead.
			if (Utility.IsWithinRange(xEntity.xRenderComponent.iActiveAnimation, (int)(PlayerEntity.AzothAnimations.RootedEnd), (int)(PlayerEntity.AzothAnimations.RootedWalkUp))) {
				bToBeDestroyed				= true;
				return;
			}
			// The held animation is RootedEnd plus the player's facing, so each facing keeps its
			// own frame.
			xEntity.xRenderComponent.SwitchAnimation((ushort)((int)(PlayerEntity.AzothAnimations.RootedEnd) + xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
			iHpAtStartLol					= xEntity.xBaseStats.iHP;
			xStuckPlayer					= xEntity;
			// Sharing the player's transform makes the ice follow the player with no per-frame
			// copy; 2 above the player's virtual height keeps it drawn in front.
			xRenderComponent.xTransform		= xStuckPlayer.xTransform;
			xRenderComponent.fVirtualHeight	= xStuckPlayer.xRenderComponent.fVirtualHeight+2f;
			// Weight 1000 keeps other bodies from pushing the held player; OnDestroy and
			// OnGameStateInterrupt set it back to 10.
			xEntity.xCollisionComponent.xMovementCollider.fWeight	= 1000f;

			xEntity.bShieldUp				= false;
			xEntity.bIsPushing				= false;

			// Only the player on this machine has input redirected, after which ProcessInput runs
			// for them.
			if (xEntity == Program.game.xLocalPlayer.xEntity)
				Program.game.xStolenInput	= this;

			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) {
				OutMessage omsg				= Program.game._Network_CreateMessage();
				omsg.Write((byte)PacketType.Entity_TakeOverInput);
				omsg.Write(iID);
				// The owner's connection identifier tells receivers which player's input this
				// object takes.
				omsg.Write(xEntity.Owner.iConnectionIdentifier);

				Program.game._Network_SendMessage(omsg, (int)PacketType.PlayerMask_ReceivedPackets, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
			}
		
		}


		/// <summary>
		/// Each message starts with one instruction byte. On a client, byte 0 carries a player ID
		/// and binds this object to that player, ignoring unknown IDs. On the host, byte 0 is a
		/// client's shake request, sent on as instruction 1 if the cooldown allows it.
		/// </summary>
		public override void OnAdvancedNetworkMessage(InMessage msg) {
			byte byInstruction				= msg.ReadByte();
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) {
				if (byInstruction == 0) {
					long lPlayerID			= msg.ReadInt64();

					if (!Program.game.dixPlayers.ContainsKey(lPlayerID))
						return;

					SetPlayer(Program.game.dixPlayers[lPlayerID].xEntity);
					return;

				}
		
			}
			else {
				if (byInstruction == 0) {
					if (Shake())
						SendNetworkInstruction(1);
				}
			}
		}





		#region Input
		public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput) {
			// If this object is no longer the one registered under its ID, the stolen input is
			// released, though this call still finishes.
			if (!Program.game.xEntityMaster.dixDynamicEnvironment.ContainsKey(iID) || Program.game.xEntityMaster.dixDynamicEnvironment[iID] != this) {
				Program.game.xStolenInput	= null;
				if (CAS.DebugAssert())
					CAS.AddChatMessage("Stolen input lost in spacetime");
			}
			CAS.PlayingReplay?.UpdatePlayback(xMenuInput, true);

			// Any attack or direction press is one shake attempt. A client only sends byte 0 to
			// the host and returns early, so it skips the recording update below; the host shakes
			// at once.
			if (xMenuInput.Attack.bPressed || xMenuInput.Left.bPressed || xMenuInput.Up.bPressed || xMenuInput.Down.bPressed || xMenuInput.Right.bPressed) {

				CAS.RecordingReplay?.RecordActionButtonPressed();

				if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) {
					OutMessage omsg			= CreateMessage();
					omsg.Write((byte)0);
					SendMessage(omsg);
					return;
				}
				else {
					if (Shake())
						SendNetworkInstruction(1);
				}
			}


			// Record
			CAS.RecordingReplay?.UpdateRecording();

		}
		#endregion


		public bool Shake() {
			// Returns whether the shake took effect. The host accepts a shake only when more than
			// 10 frames have passed: with iCounterAtLastShake 20, iCounter must be 31. Clients
			// skip the check, and in this class they reach Shake only through instruction 1 from
			// the host.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client || iCounterAtLastShake < iCounter - 10) {
				xBaseStats.iHP				-= 15;
				iCounterAtLastShake			= iCounter;
				iShakeCountDown				= 10;

				// Two particles per shake, each with a random direction and a speed of 0.5 to 2.5;
				// fTime sets both lifetime (35 to 60) and animation speed (0.7 to 1.3).
				for (int i=0; i<2; i++) {
					Random rng			= CAS.RandomInVisual;
					Vector2 v2Dir		= new Vector2(-1+(float)rng.NextDouble()*2f, -1+(float)rng.NextDouble()*2f);
					// Keeps Normalize off a zero vector, which would give NaN.
					if (v2Dir == Vector2.Zero) v2Dir = new Vector2(1f, 0);
					v2Dir.Normalize();
					float fTime = (float)rng.NextDouble();
					SortedAnimated xEffect	= Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(xRenderComponent.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, 
						v2Dir*(0.5f+(float)Program.GetTheGame().randomInVisual.NextDouble()*2f),	35+(int)(25*fTime), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
					xEffect.xRenderComponent.fVirtualHeight	+= xRenderComponent.fVirtualHeight;
					(xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f+fTime*0.6f;
				}

				return true;
			}
			return false;
		}




		#region Updating
		/// <summary>
		/// Does nothing on clients or once destroyed. With no shakes, HP falls by one per frame, so
		/// an object with 200 HP holds for 200 frames.
		/// </summary>
		public override void Update() {
			Game1 game						= Program.GetTheGame();
			if (bToBeDestroyed || game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
				return;

			iCounter++;

			if (iShakeCountDown > 0) {
				iShakeCountDown--;
				// Integer division steps the jitter down: after a shake, countdown values 9 to 5
				// multiply by 1 and 4 to 0 by 0, so only five frames move; a hit's 13 to 10
				// multiply by 2.
				xRenderComponent.v2OffsetRenderPos	= Utility.RandomizeVector2Direction(CAS.RandomInVisual)*(iShakeCountDown/5);
				if (iShakeCountDown == 0)
					xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
			}

			xBaseStats.iHP					= xBaseStats.iHP-1;

			if (xBaseStats.iHP <= 0) {
				bToBeDestroyed				= true;

				if (game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) {
					// The player gets the animation numbered by their facing; a remote owner is
					// sent the same change by packet.
					xStuckPlayer.xRenderComponent.SwitchAnimation(xStuckPlayer.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
					if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server && xStuckPlayer != game.xLocalPlayer.xEntity) {
						OutMessage omsg			= game._Network_CreateMessage();
						omsg.Write((byte)PacketType.Entity_ChangeAnimationTo);
						omsg.Write((ushort)xStuckPlayer.byAnimationDirection);
						game._Network_SendMessage(omsg, xStuckPlayer.Owner, (int)PacketType.PlayerMask_ReceivedPackets, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
					}
				}

			}
			else if (iHpAtStartLol > xStuckPlayer.xBaseStats.iHP) {
				bToBeDestroyed				= true;
			}

			 
		}
		#endregion

		/// <summary>
		/// Ends the hold on a state interrupt, releasing input and restoring weight 10 and the idle
		/// animation.
		/// </summary>
		public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType) {
			Game1 game						= Program.GetTheGame();
			bToBeDestroyed					= true;

			if (Program.game.xStolenInput == this)
				Program.game.xStolenInput	= null;

			if (xStuckPlayer == null)
				return;
			xStuckPlayer.xCollisionComponent.xMovementCollider.fWeight	= 10f;
			xStuckPlayer.xRenderComponent.SwitchAnimation((ushort)PlayerEntity.AzothAnimations.IdleHorizontal, Animation.CancelOptions.IgnoreIfPlaying);
		}

		public override void OnNetworkInstruction(params float[] p_af) {
			// Instruction 0 marks this copy for destruction; 1 replays a shake so clients show the
			// same HP loss and particles.
			if (p_af[0] == 0f) {
				bToBeDestroyed				= true;
				return;
			}
			else if (p_af[0] == 1f) {
				Shake();
			}

		}

		public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase) {
			// Non-damaging attacks do nothing. A damaging hit costs 30 HP, twice a shake, spawns
			// six particles and starts a longer 14-frame jitter.
			if (xAtPhase.xStats.bNonDamaging)
				return;

			Game1 game						= Program.GetTheGame();
			xBaseStats.iHP					-= 30;

			Random rng			= Program.GetTheGame().randomInVisual;
			Vector2 v2Pos		= xTransform.v2Pos;
			for (int i=0; i<6; i++) {
				Vector2 v2Dir	= new Vector2(-1+(float)rng.NextDouble()*2f, -1+(float)rng.NextDouble()*2f);
				if (v2Dir == Vector2.Zero) v2Dir = new Vector2(1f, 0);
				v2Dir.Normalize();
				float fTime = (float)rng.NextDouble();
				SortedAnimated xEffect	= Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Pos, SortedAnimated.SortedAnimatedEffects._HitEffect_SlimeParticle, 
					v2Dir*(0.5f+(float)Program.GetTheGame().randomInVisual.NextDouble()*2f),	35+(int)(25*fTime), 25, 0.9f, RenderMaster.SubRenderLayer.Unregistered));
				xEffect.xRenderComponent.fVirtualHeight	+= xRenderComponent.fVirtualHeight;
				(xEffect.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f+fTime*0.6f;
			}

			iShakeCountDown					= 14;

		}

		public override void OnDestroy() {

			// Releases input and restores weight 10, plays the ice-break effect, and on the host
			// sends instruction 0 so clients drop their copy.
			if (Program.game.xStolenInput == this)
				Program.game.xStolenInput	= null;

			if (xStuckPlayer != null)
				xStuckPlayer.xCollisionComponent.xMovementCollider.fWeight	= 10f;

			Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(xRenderComponent.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._StatusEffects_Freeze_Small_Break));

			if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server) {
				float[] af					= new float[1];
				af[0]						= 0;				// Destroyed

				SendNetworkInstruction(af);
			}

		}
	}
}
