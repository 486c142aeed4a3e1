/*
 * Convenience overload of _Item_Use that forwards enItem and xView to the three-argument overload,
 * always passing true as the last argument.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SoG
{
	public partial class Game1 : Game
	{
		public void _Item_Use(ItemCodex.ItemTypes enItem, PlayerView xView)	{_Item_Use(enItem, xView, true);}
	}
}
