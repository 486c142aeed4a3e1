/*
 * Holds a player in a rooted pose made of the animations from iAnimStart to iAnimStart+12, taking
 * over the local player's input so that presses become shakes. On a non-client, Update drains one
 * HP per frame, each accepted shake costs 15 HP, and Free sets HP to zero; when HP runs out, the
 * player's facing animation is restored. The hold also ends as soon as the player's animation
 * leaves that range. The host sends the capture with the object's type, takes shake requests as
 * instruction byte 0, and sends shakes and destruction as network instructions 1 and 0.
 */
using Microsoft.Xna.Framework;

namespace SoG {
	public class RootedPlayer : DynamicEnvironment, ICanHazInput_ReleaseOnZone {
		
		public PlayerEntity				xStuckPlayer;
		public int						iCounter;
		public int						iHpAtStartLol;
		public int						iCounterAtLastShake;
		public int						iShakeCountDown;
		/// <summary>
		/// Seven past RootedEnd. SetPlayer uses this plus facing for the hold, and Shake uses this
		/// plus 8 plus facing.
		/// </summary>
		public ushort					iAnimStart							= (ushort)(PlayerEntity.AzothAnimations.RootedEnd + 7);

		public RootedPlayer()	{
		}

		public void SetPlayer(PlayerEntity xEntity) {
			// A player already in the rooted range is not caught twice; this object marks itself
			// for destruction.
			if (Utility.IsWithinRange(xEntity.xRenderComponent.iActiveAnimation, iAnimStart, iAnimStart+12)) {
				bToBeDestroyed				= true;
				return;
			}
			xEntity.xRenderComponent.SwitchAnimation((ushort)(iAnimStart + xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
			iHpAtStartLol					= xEntity.xBaseStats.iHP;
			xStuckPlayer					= xEntity;
			xRenderComponent.xTransform		= xStuckPlayer.xTransform;
			xRenderComponent.fVirtualHeight	= xStuckPlayer.xRenderComponent.fVirtualHeight+2f;

			xEntity.bShieldUp				= false;
			xEntity.bIsPushing				= false;

			// Weight 1000 and knockback resistance 5 last until OnDestroy sets 10 and -1.
			xEntity.xCollisionComponent.xMovementCollider.fWeight	= 1000f;
			xEntity.xBaseStats.iKnockbackResistance					= 5;

			if (xEntity == Program.game.xLocalPlayer.xEntity)
				Program.game.xStolenInput	= this;

			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) {
				OutMessage omsg				= Program.game._Network_CreateMessage();
				omsg.Write((byte)PacketType.Entity_TakeOverInput_Type);
				omsg.Write(iID);
				omsg.Write(xEntity.Owner.iConnectionIdentifier);
				// Unlike Entity_TakeOverInput, this packet also carries the object's type.
				omsg.Write((ushort)enType);

				Program.game._Network_SendMessage(omsg, (int)PacketType.PlayerMask_ReceivedPackets, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
			}
		
		}

		/// <summary>
		/// Update drains one HP per frame, so with no shakes the value set here is the hold's
		/// length in frames.
		/// </summary>
		public void SetHP(int iHP) {
			xBaseStats.iHP				= iHP;
		}

		/// <summary>
		/// On a client, byte 0 with a player ID binds this object to that player, ignoring unknown
		/// IDs; on the host, byte 0 is a client's shake request.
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
			if (!Program.game.xEntityMaster.dixDynamicEnvironment.ContainsKey(iID) || Program.game.xEntityMaster.dixDynamicEnvironment[iID] != this) {
				Program.game.xStolenInput	= null;
				if (CAS.DebugAssert())
					CAS.AddChatMessage("Stolen input lost in spacetime");
			}
			CAS.PlayingReplay?.UpdatePlayback(xMenuInput, true);

			// A client sends byte 0 and returns before the recording update; the host shakes at
			// once.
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
			// A hold already ending takes no more shakes.
			if (bToBeDestroyed)
				return false;

			// On the host, a shake needs more than 10 frames since the last one. It costs 15 HP
			// and plays the struggle animation, iAnimStart+8 plus facing.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client || iCounterAtLastShake < iCounter - 10) {
				xBaseStats.iHP				-= 15;
				iCounterAtLastShake			= iCounter;
				iShakeCountDown				= 10;

				xStuckPlayer.xRenderComponent.SwitchAnimation((ushort)(iAnimStart+8+xStuckPlayer.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
				return true;
			}
			return false;
		}

		private void CreateDisappearEffect() {
			// Only the Debuff_Root_Teal type has an end effect, drawn 1 above this object.
			if (enType == DynamicEnvironmentCodex.ObjectTypes.Debuff_Root_Teal) {
				Program.game._EffectMaster_AddEffect(new SortedAnimated(xTransform.v2Pos,
					SortedAnimated.SortedAnimatedEffects._StatusEffects_VineRootEnd_Green)).xRenderComponent.fVirtualHeight = xRenderComponent.fVirtualHeight+1f;
			}
		}

		public void Free() {
			// On the next host Update, HP goes from 0 to -1 and the hold ends with the player's
			// animation restored, unless the range check ends it first.
			xBaseStats.iHP				= 0;
		}


		#region Updating
		public override void Update() {
			Game1 game						= Program.GetTheGame();
			if (bToBeDestroyed || game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
				return;

			iCounter++;

			if (iShakeCountDown > 0) {
				iShakeCountDown--;
				xRenderComponent.v2OffsetRenderPos	= Utility.RandomizeVector2Direction(CAS.RandomInVisual)*(iShakeCountDown/5);
				if (iShakeCountDown == 0)
					xRenderComponent.v2OffsetRenderPos = Vector2.Zero;
			}

			// If something else moved the player out of the rooted range, the hold ends without
			// changing the animation.
			if (!Utility.IsWithinRange(xStuckPlayer.xRenderComponent.iActiveAnimation, iAnimStart, iAnimStart+12)) {
				bToBeDestroyed			= true;
				return;
			}

			xBaseStats.iHP				= xBaseStats.iHP-1;

			if (xBaseStats.iHP <= 0) {
				bToBeDestroyed				= true;

				if (game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) {
					// The player gets the animation numbered by their facing; a remote owner is
					// sent the same change.
					xStuckPlayer.xRenderComponent.SwitchAnimation(xStuckPlayer.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
					if (game.xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server && xStuckPlayer != game.xLocalPlayer.xEntity) {
						OutMessage omsg			= game._Network_CreateMessage();
						omsg.Write((byte)PacketType.Entity_ChangeAnimationTo);
						omsg.Write((ushort)xStuckPlayer.byAnimationDirection);
						game._Network_SendMessage(omsg, xStuckPlayer.Owner, (int)PacketType.PlayerMask_ReceivedPackets, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
					}
				}
			}
		}
		#endregion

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
			// Instruction 0 marks this copy for destruction; 1 replays a shake so clients match
			// the HP loss and struggle animation.
			if (p_af[0] == 0f) {
				bToBeDestroyed				= true;
				return;
			}
			else if (p_af[0] == 1f) {
				Shake();
			}

		}

		/// <summary>
		/// Attacks on the root change nothing.
		/// </summary>
		public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase) {
		}

		public override void OnDestroy() {

			if (Program.game.xStolenInput == this)
				Program.game.xStolenInput	= null;

			if (xStuckPlayer != null) {
				xStuckPlayer.xCollisionComponent.xMovementCollider.fWeight	= 10f;
				// Undoes SetPlayer's 1000 weight and knockback resistance of 5.
				xStuckPlayer.xBaseStats.iKnockbackResistance				= -1;
			}

			CreateDisappearEffect();

			if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server) {
				float[] af					= new float[1];
				af[0]						= 0;				// Destroyed

				SendNetworkInstruction(af);
			}

		}
	}
}
