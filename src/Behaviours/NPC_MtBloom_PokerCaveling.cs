/*
 * Spawns playing-card effects when an animation event fires with its first alterable value at 0.
 * iPlayerNumber picks the side: 0 throws rightward from an offset of (9,3), 1 throws leftward from
 * (-9,4), and any other value spawns nothing. Position is otherwise left alone and only mirrored
 * into v2ServerPos each update.
 */
using System;
using Microsoft.Xna.Framework;
using SoG;
using Watchers;
namespace Behaviours
{
	/// <summary>
	/// A caveling that throws playing cards when its animation signals it.
	/// </summary>
	public class NPC_MtBloom_PokerCaveling : EnemyBehaviour
	{
		#region VARIABLES

        public int iPlayerNumber;

		#endregion
		#region GENERICS

		public NPC_MtBloom_PokerCaveling(Enemy xEnemy)
		{
			this.xOwner = xEnemy;
		}
		#endregion
		#region ON UPDATE

		public override void OnAnimationCallback(AnimationInstruction xIns)
		{
			if (xIns.xEvent.afAlterableValues[0] == 0)
			{
				if (iPlayerNumber == 0)
				{
					// The direction has x in 9–11 and y in 1–7 before normalizing, so cards fly
					// right and slightly downward. Speed is scaled by 0.6 + 0.5·[0,1), giving 0.6
					// up to just under 1.1.
					Program.game.
						_EffectMaster_AddEffect(new _Effect_MovingAnimated(
							xOwner.xTransform.v2Pos + new Vector2(9, 3),
							SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_CavelingCard,
							Utility.Normalize(new Vector2(9 + CAS.RandomInVisual.Next(3), 1 + CAS.RandomInVisual.Next(7))) * (0.6f + 0.5f * (float)(CAS.RandomInVisual.NextDouble())),
							2400,
							30, 
							new Vector2(0.94f)));

				}
				else if (iPlayerNumber == 1)
				{
					// The mirrored throw: x in -16 to -14 and y in 0–6, so cards head left at a
					// flatter angle, with the same speed range.
					Program.game.
						_EffectMaster_AddEffect(new _Effect_MovingAnimated(
							xOwner.xTransform.v2Pos + new Vector2(-9, 4),
							SortedAnimated.SortedAnimatedEffects._Unique_MtBloom_CavelingCard,
							Utility.Normalize(new Vector2(-16 + CAS.RandomInVisual.Next(3), CAS.RandomInVisual.Next(7))) * (0.6f + 0.5f * (float)(CAS.RandomInVisual.NextDouble())),
							2400,
							30, 
							new Vector2(0.94f)));
				}

			}

		}

		public override void OnUpdate()
		{
			
			xOwner.xTransform.v2ServerPos = xOwner.xTransform.v2Pos;
		} 
		#endregion
		#region ON SERVER UPDATE

		public override void InstructionsFromServer(Byte byInstructionID, params Single[] afParams)
		{ }
		#endregion
	}
}
