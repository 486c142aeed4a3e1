/*
 * Moves an NPC's owner each update by movement speed times the current direction, unless Stop has
 * been called, and then mirrors the position into the server position. A counter rises every
 * update. When the move-cycle value is 1 and the counter reaches 70, movement ends and animation 3
 * plays. Instruction 0, from the server or an outside caller, sets the movement box collider width
 * to 40.
 */
namespace Behaviours
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using SoG;
	
	public class NPC_Startington_Gramps : EnemyBehaviour
	{
		private int iCounter;
		private int iNextHardUpdate;

		private bool bInited;

		public NPC_Startington_Gramps(Enemy xEnemy)
		{
			xOwner = xEnemy;
		}

		public override void OnUpdate()
		{
			if (!bInited)
			{
				bInited = true;
			}

			if (bStayStill)
				return;

			iCounter++;

			iNextHardUpdate--;

			if (iMoveRightCycleLOL == 1 && iCounter == 70)
			{
				v2MoveDir = Vector2.Zero;
				xOwner.xRenderComponent.SwitchAnimation(3, Animation.CancelOptions.IgnoreIfPlaying);
				iMoveRightCycleLOL = 0;
			}

			if (v2MoveDir != Vector2.Zero)
			{
				float fSpeedMod = 1;

				//Micro movements
				xOwner.xTransform.v2Pos += xOwner.xBaseStats.fMovementSpeed * v2MoveDir * fSpeedMod;
			}

			xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
		}

		

		public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
		{
			if (byInstructionID == 0)
			{
				(xOwner.xCollisionComponent.xMovementCollider as BoxCollider).iWidth = 40;
			}
		}

		public override void OnGenericOutsideInstruction(int iID)
		{
			if (iID == 0)
			{
				(xOwner.xCollisionComponent.xMovementCollider as BoxCollider).iWidth = 40;
			}
		}

		public Rectangle recMoveWithin;

		private Vector2 v2MoveDir = Vector2.Zero;
		private int iMoveDir = 0;

		private int iMoveRightCycleLOL = 0;

		/// <summary>
		/// bStayStill is never reset in this class, so after this call OnUpdate returns early for
		/// good.
		/// </summary>
		public void Stop()
		{
			v2MoveDir = Vector2.Zero;
			bStayStill = true;
		}
		private bool bStayStill = false;
	}
}
