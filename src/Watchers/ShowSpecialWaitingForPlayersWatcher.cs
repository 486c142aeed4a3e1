/*
 * Unless NetworkRole is 0, OnAdd draws the localized waiting-for-players notice at (320, 180) on
 * the static camera, above everything else, and starts a 120-frame fade-in watcher on it.
 */
using Microsoft.Xna.Framework;

namespace Watchers
{
	public class ShowSpecialWaitingForPlayersWatcher : Watcher
	{
		public override void OnAdd()
		{
			if (SoG.CAS.NetworkRole == 0)
			{
				return;
			}

			SoG.StaticRenderComponent xAsset = new SoG.StaticRenderComponent(
							(Microsoft.Xna.Framework.Graphics.Texture2D)SoG.RenderMaster.xLocalizedTextures.txNotices_WaitingForPlayers,
							new SoG.TransformComponent(new Vector2(640, 360) / 2));

			xAsset.xCamera = SoG.CAS.StaticCamera;

			SoG.Program.game.xRenderMaster.RegisterAboveAllRenderComponent(xAsset);

			SoG.Program.game._EntityMaster_AddWatcher(new FadeInRenderComponent(xAsset, 120, 1, 0, 0), true);
		}
	}
}
