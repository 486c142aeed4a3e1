/*
 * Blocks the right side of a room with a box collider and a row of seven spear-fence effects.
 * Instruction 0 plays a fanfare, disables the collider and starts Update removing one spear every
 * four frames.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
	public class WinterlandBlockRoomBagman : Bagman
	{
		public override void OnAdd()
		{
			Program.game.xCollisionMaster.RegisterStaticCollider_Outline(this.colRight);
			List<Vector2> lv2SpearPositions = new List<Vector2>
			{
				new Vector2(531f, 197f),
				new Vector2(530f, 203f),
				new Vector2(529f, 209f),
				new Vector2(529f, 216f),
				new Vector2(529f, 222f),
				new Vector2(530f, 228f),
				new Vector2(531f, 232f)
			};
			for (int i = 0; i < lv2SpearPositions.Count; i++)
			{
				this.lxSpears.Add(Program.game._EffectMaster_AddEffect(new SortedAnimated(lv2SpearPositions[i], SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
			}
		}

		public override void Update()
		{
			if (this.iSpearCount > 0)
			{
				if (this.lxSpears.Count == 0)
				{
					this.iSpearCount = 0;
				}
				this.iSpearCount++;
				// Counting starts at 1, so spears drop on counts 3, 7, 11 and so on, taking the
				// front of the list first.
				if (this.iSpearCount % 4 == 3)
				{
					this.lxSpears[0].xRenderComponent.AsAnimated().SwitchAnimation(2);
					this.lxSpears.RemoveAt(0);
				}
			}
		}

		public override void OnInstruction(byte byInstructionID, params float[] afParams)
		{
			// All instructions are ignored in ArenaBossRefightBaseLevel.
			if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
			{
				return;
			}
			if (byInstructionID == 0)
			{
				Program.game.xSoundSystem.PlayInterfaceCue("puzzle_solved_fanfare");
				this.colRight.bIsActive = false;
				this.iSpearCount = 1;
			}
		}

		private int iSpearCount;

		private Collider colRight = new BoxCollider(527, 177, 85, 93);

		private List<SortedAnimated> lxSpears = new List<SortedAnimated>();
	}
}
