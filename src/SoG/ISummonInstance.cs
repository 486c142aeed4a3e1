/*
 * Marks spell instances as summons and stores a player's per-type summon HP fraction, sending it
 * over the network from the server.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public class ISummonInstance : ISpellInstance
	{
		public bool bPassive;

		public ISummonInstance() : base()
		{
			this.enSubType = SubType.Summon;
		}

		public static void RegisterSummonHP(PlayerView xView, SpellCodex.SpellTypes enType, float fHPP, bool bSend = true)
		{
			// Register it so we can show the correct HP when changing the Gauntlet
			if (fHPP < 1)
				xView.xViewStats.denfHPOfSummons[enType] = fHPP;
			else
			{
				// A fraction of 1 or more clears the entry, is sent as 10, and is always sent.
				fHPP = 10;
				xView.xViewStats.denfHPOfSummons.Remove(enType);
				bSend = true;
			}


			// Send HP status to other players
			if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Server || !bSend || xView == CAS.LocalPlayer)
				return;

			// Reached only on the server, with sending on, for a player other than the local one.
			OutMessage omsg = Program.game._Network_CreateMessage();
			omsg.Write((byte)255);
			omsg.Write((byte)12);
			omsg.Write((ushort)enType);
			omsg.Write(fHPP);
			Program.game._Network_SendMessage(omsg, xView, 10, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
		}
	}
}
