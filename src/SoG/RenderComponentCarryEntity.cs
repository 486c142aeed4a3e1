/*
 * Entity that only carries a render component reference, left unset here.
 */
using Lidgren.Network;

namespace SoG
{
	public class RenderComponentCarryEntity : IEntity
	{
		public RenderComponent xRenderComponent;
	}
}
