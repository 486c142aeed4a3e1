/*
 * Catches a player in a tornado spell, pulls them onto it, and after 60 frames throws them off.
 * SetPlayer takes the throw direction from the logic random source and sends it to clients with
 * the tornado's ID. Update, which also runs on clients, spins the player through four animations
 * and moves them toward the tornado. On the host, frame 60 calls Fly, which sends instruction 1
 * with the player's position, pushes the player along the throw direction and marks this object
 * for destruction. Clients reach Fly from that instruction after moving the player to the sent
 * position.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG {
	public class TornadoedPlayer : DynamicEnvironment, ICanHazInput_ReleaseOnZone {
		
		public ISpellInstance			xTheTornado;
		public PlayerEntity				xStuckPlayer;
		public int						iCounter;
		public int						iState;
		/// <summary>
		/// Unit throw direction; Fly pushes by 100 times it.
		/// </summary>
		public Vector2					v2ShootDir;

		public TornadoedPlayer()	{
		}

		public void SetPlayer(PlayerEntity xEntity, ISpellInstance xTornado) {
			// A player already in the rooted animation range is not caught; this object marks
			// itself for destruction.
			if (Utility.IsWithinRange(xEntity.xRenderComponent.iActiveAnimation, (int)(PlayerEntity.AzothAnimations.RootedEnd), (int)(PlayerEntity.AzothAnimations.RootedWalkUp))) {
				bToBeDestroyed				= true;
				return;
			}
			Program.game.xSoundSystem.PlayCue("Tornado_PlayerCaught", xEntity.xTransform);

			v2ShootDir							= Utility.RandomizeVector2Direction(CAS.RandomInLogic);
			xEntity.xRenderComponent.SwitchAnimation((ushort)((int)PlayerEntity.AzothAnimations.RootedEnd + xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
			xStuckPlayer					= xEntity;
			xTheTornado						= xTornado;
			xRenderComponent.xTransform		= xStuckPlayer.xTransform;
			xRenderComponent.fVirtualHeight	= xStuckPlayer.xRenderComponent.fVirtualHeight+2f;

			xEntity.xCollisionComponent.xMovementCollider.fWeight	= 1000f;
			xEntity.bShieldUp				= false;
			xEntity.bIsPushing				= false;

			if (xEntity == Program.game.xLocalPlayer.xEntity)
				Program.game.xStolenInput	= this;

			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server) {
				OutMessage omsg				= Program.game._Network_CreateMessage();
				// Sent as a World packet with the tornado ID and throw direction, so clients hold
				// and throw the same way.
				omsg.Write((byte)PacketType.World);
				omsg.Write((byte)PacketType.World_TornadoThrow);
				omsg.Write(iID);
				omsg.Write(xEntity.Owner.iConnectionIdentifier);
				omsg.Write(xTornado.iID);
				omsg.Write(v2ShootDir.X);
				omsg.Write(v2ShootDir.Y);

				Program.game._Network_SendMessage(omsg, (int)PacketType.PlayerMask_ReceivedPackets, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
			}
		
		}


		public override void OnAdvancedNetworkMessage(InMessage msg) {
		}

		#region Input
		public void ProcessInput(LocalInputHelper xGameInput, LocalInputHelper xMenuInput) {
			// Presses are ignored here; the player cannot break free, only the stale registration
			// is checked.
			if (!Program.game.xEntityMaster.dixDynamicEnvironment.ContainsKey(iID) || Program.game.xEntityMaster.dixDynamicEnvironment[iID] != this) {
				Program.game.xStolenInput	= null;
				if (CAS.DebugAssert())
					CAS.AddChatMessage("Stolen input lost in spacetime");
			}
		}
		#endregion


		#region Updating
		public override void Update() {
			Game1 game						= Program.GetTheGame();
			if (bToBeDestroyed)
				return;

			iCounter++;
			// Every third frame the spin steps through RootedEnd plus 0 to 3: iCounter 3, 6, 9 and
			// 12 give offsets 1, 2, 3 and 0.
			if (iCounter % 3 == 0) {
				xStuckPlayer.xRenderComponent.SwitchAnimation((ushort)((ushort)PlayerEntity.AzothAnimations.RootedEnd + (iCounter/3)%4), Animation.CancelOptions.IgnoreIfPlaying);
			}
			if (iState == 0) {
				// Within 2 units the player snaps onto the tornado, since a 2-unit step could
				// overshoot.
				if (Vector2.Distance(xStuckPlayer.xTransform.v2Pos, xTheTornado.xTransform.v2Pos) < 2) {
					xStuckPlayer.xTransform.v2Pos		= xTheTornado.xTransform.v2Pos;
				}
				else {
					Vector2 v2ToTornado					= Utility.Normalize(xTheTornado.xTransform.v2Pos - xStuckPlayer.xTransform.v2Pos);
					xStuckPlayer.xTransform.v2Pos		+= v2ToTornado*2;
				}

				// Only the host starts the throw; clients wait for instruction 1.
				if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && iCounter == 60) {
					Fly();
				}
			}
		}

		public void Fly() {
			// The position is sent before the push so clients throw from the same point.
			SendNetworkInstruction(1, xStuckPlayer.xTransform.v2Pos.X, xStuckPlayer.xTransform.v2Pos.Y);
			xStuckPlayer.xTransform.v2SmoothPush= v2ShootDir*100;
			bToBeDestroyed						= true;
			xStuckPlayer.xRenderComponent.SwitchAnimation((ushort)((ushort)PlayerEntity.AzothAnimations.PushingStart + xStuckPlayer.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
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

			// Only non-clients reset the animation here.
			if (game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) {
				xStuckPlayer.xRenderComponent.SwitchAnimation((ushort)PlayerEntity.AzothAnimations.IdleHorizontal, Animation.CancelOptions.IgnoreIfPlaying);
			}
		}

		public override void OnNetworkInstruction(params float[] p_af) {
			if (p_af[0] == 0f) {
				bToBeDestroyed				= true;
				return;
			}
			else if (p_af[0] == 1f) {
				// Clients jump to the host's position before calling Fly.
				xStuckPlayer.xTransform.v2Pos	= new Vector2(p_af[1], p_af[2]);
				Fly();
			}

		}

		public override void OnDestroy() {

			// Releases input and restores weight 10; the host sends instruction 0 so clients drop
			// their copy.
			if (Program.game.xStolenInput == this)
				Program.game.xStolenInput	= null;
			if (xStuckPlayer != null)
				xStuckPlayer.xCollisionComponent.xMovementCollider.fWeight	= 10f;

			if (Program.GetTheGame().xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server) {
				float[] af					= new float[1];
				af[0]						= 0;				// Destroyed

				SendNetworkInstruction(af);
			}

		}
	}
}
