/*
 * Holds five lists of render components: background, shadow, below-sorted, sorted and above-sorted
 * world layers.
 */
using System.Collections.Generic;

namespace SoG
{
	public class WorldRenderListSet
	{
		public List<RenderComponent> lxBackground=new List<RenderComponent>();
		public List<RenderComponent> lxShadowLayer=new List<RenderComponent>();
		public List<RenderComponent> lxBelowSorted=new List<RenderComponent>();
		public List<RenderComponent> lxSortedRenderComponents=new List<RenderComponent>();
		public List<RenderComponent> lxAboveSorted=new List<RenderComponent>();
	}
}
