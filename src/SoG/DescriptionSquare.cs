/*
 * Pairs a dialogue ID with a collider; the constructor stores both as given, without checks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public class DescriptionSquare
	{
		public string sDialogueID;
		public Collider colTheCollider;

		public DescriptionSquare(string p_sDialogueID, Collider p_colTheCollider)
		{
			this.sDialogueID = p_sDialogueID;
			this.colTheCollider = p_colTheCollider;
		}
	}
}
