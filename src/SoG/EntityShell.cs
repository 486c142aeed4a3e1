/*
 * Minimal entity that only sets its type to EntityShell and creates a transform, at the origin or
 * at the given position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;

namespace SoG
{
	public class EntityShell : IEntity
	{
		public EntityShell()
		{
			this.enEntityType = IEntity.EntityType.EntityShell;
			this.xTransform = new TransformComponent(Vector2.Zero);
		}

		public EntityShell(Vector2 p_v2Pos)
		{
			this.enEntityType = IEntity.EntityType.EntityShell;
			this.xTransform = new TransformComponent(p_v2Pos);
		}
	}
}
