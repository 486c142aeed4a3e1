/*
 * Each frame, while the local player's position lies inside any of the given rectangles, sets the
 * player's twilight-transition block counter to 4, so transitions stay blocked for as long as the
 * player remains in an area.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;


namespace Watchers
{
	public class PreventTwilightShiftWhenWithin : Watcher
	{
		public List<Rectangle> recAreas = new List<Rectangle>();

		public PreventTwilightShiftWhenWithin( params Rectangle[] afRecs )
		{
			recAreas = afRecs.ToList();
		}

		public override void Update()
		{
			Point pPlayerPos = Utility.Vector2ToPoint( CAS.LocalPlayer.xEntity.xTransform.v2Pos );
			bool stop = false;
			foreach( Rectangle recArea in recAreas )
			{
				if( recArea.Contains( pPlayerPos ) )
				{
					stop = true;
					break;
				}
			}
			if( stop )
			{
                CAS.LocalPlayer.xEntity.iBlockTwilightTransitionsFor = 4;
			}
		}
	}
}
