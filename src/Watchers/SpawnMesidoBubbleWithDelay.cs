/*
 * Waits a frame delay, then sets a speech bubble on Mesido's NPC behaviour. OnAdd finds that
 * behaviour and flags the watcher for destruction when the zone and flag check fails or no
 * matching NPC is found. Without the behaviour, Update does nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Watchers
{
	public class SpawnMesidoBubbleWithDelay : Watcher
	{
		private string sLibraryHandle;
		private int iDelay;

		private Behaviours.NPC_Mesido xMesidoAI;

		public SpawnMesidoBubbleWithDelay(string sLibraryHandle, int iDelay)
		{
			this.sLibraryHandle = sLibraryHandle;
			this.iDelay = iDelay;
		}

		public override void OnAdd()
		{
			// The bubble is allowed in the CollectorsHQ main hall or once TutorialFinaleReached is
			// set; either condition is enough.
			if (SoG.CAS.CurrentZone != SoG.Level.ZoneEnum.CollectorsHQ_MainHall && !SoG.CAS.Flags.Contains(SoG.FlagCodex.FlagID.TutorialFinaleReached))
			{
				this.bToBeDestroyed = true;
			}
			else
			{
				SoG.NPC xEntity = SoG.CAS.GetNamedEntity(SoG.NPCCodex.NPCTypes.Fae_Mesido) as SoG.NPC;
				if (xEntity != null && xEntity.xBehaviour is Behaviours.NPC_Mesido)
				{
					xMesidoAI = xEntity.xBehaviour as Behaviours.NPC_Mesido;
				}
			}

			if (xMesidoAI == null)
			{
				this.bToBeDestroyed = true;
			}
		}

		public override void Update()
		{
			if (xMesidoAI == null) { return; }

			if ((iDelay -= 1) <= 0)
			{
				xMesidoAI.SetBubble(sLibraryHandle);
				bToBeDestroyed = true;
				return;
			}
		}
	}
}
