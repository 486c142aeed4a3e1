/*
 * Runs the host's per-frame network work and also holds light creation and item pickup routing.
 * _Network_UpdateServerNetworkView ages out pending connections, drains incoming Steam or Lidgren
 * traffic into _Network_ParseClientMessage, sends Steam ping requests about once a second, then on
 * a 1/30 schedule streams players, enemies, NPCs, spell instances and dynamic environment objects
 * to every remote player, thinning the traffic by each recipient's net score. The dynamic light
 * methods keep xEntityMaster.dixDynamicLights and the render master's registrations in step.
 * _Item_PickUp decides which player receives a picked-up item before handing off to the
 * four-argument overload.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Linq;

using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Steamworks;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
	{
        public void _MainMenu_HighScoreCheatHelp(List<GlobalData.MainMenu.HighScorePage> lxPages)
		{
			lxPages.Count();
			int iLevel = 17;
			_Player_CalculateBaseMaxHPOfLevel(iLevel);
		}

		public void _Network_UpdateServerNetworkView()
		{
			// During a replay the saved player set stands in for the live one, so the ping and
			// update code below works on the recorded players.
			Dictionary<long, PlayerView> dixPlayers = this.dixPlayers;
			if (CAS.PlayingReplay != null)
			{
				dixPlayers = xNetworkInfo.dixReplayOverride_SavedPlayers;
			}
			// Each pending connection is aged by the frame delta and dropped once it has existed
			// more than 5; RemoveAt(i--) keeps the loop from skipping the entry that slides into
			// the freed slot.
			for (int i = 0; i < xNetworkInfo.xServerHelper.lxConnectingPlayers.Count; i++)
			{
				xNetworkInfo.xServerHelper.lxConnectingPlayers[i].fTimeExisted += StateMaster.fDeltaTime;
				if (xNetworkInfo.xServerHelper.lxConnectingPlayers[i].fTimeExisted > 5f)
				{
					xNetworkInfo.xServerHelper.lxConnectingPlayers.RemoveAt(i--);
				}
			}
			NetIncomingMessage nim2;
			if (enNetworkType == NetworkType.Steam)
			{
				uint iMessageSize = 0u;
				CSteamID steamID;
				uint newMessageSize;
				// Steam traffic is spread over channels 0 to 30; every channel is drained fully
				// each frame before moving on.
				for (int iPacketInChannel = 0; iPacketInChannel < 31; iPacketInChannel++)
				{
					while (SteamNetworking.IsP2PPacketAvailable(out iMessageSize, iPacketInChannel))
					{
						byte[] data = new byte[iMessageSize];
						if (SteamNetworking.ReadP2PPacket(data, iMessageSize, out newMessageSize, out steamID, iPacketInChannel))
						{
							// Only a non-empty payload is copied into a stream rewound to position
							// 0, so InMessage reads from the start.
							if (newMessageSize > 0)
							{
								MemoryStream xStream = new MemoryStream();
								xStream.Write(data, 0, (int)newMessageSize);
								xStream.Position = 0L;
								InMessage xInMessage = new InMessage(xStream);
								// A sender with no known connection ID keeps whatever default
								// iConnectionIdentifier the InMessage has; the Steam ID is still
								// attached either way.
								if (xNetworkInfo.diiSteamIDToConnectionID.ContainsKey(steamID.m_SteamID))
								{
									xInMessage.iConnectionIdentifier = xNetworkInfo.diiSteamIDToConnectionID[steamID.m_SteamID];
								}
								xInMessage.SteamID = steamID;
								xNetworkInfo.iReceivedMessagesSoFarThisSecond++;
								// The message is closed only when the parser returns true;
								// otherwise it is left open.
								if (_Network_ParseClientMessage(xInMessage))
								{
									xInMessage.Close();
								}
							}
						}
					}
				}
			}
			else if (enNetworkType == NetworkType.Lidgren)
			{
				while ((nim2 = xNetworkInfo.server.ReadMessage()) != null)
				{
					xNetworkInfo.sMessage = "There was a message!";
					long[] iConnIDs = dixPlayers.Keys.ToArray();
					switch (nim2.MessageType)
					{
						case NetIncomingMessageType.DiscoveryRequest:
							{
								// Discovery is answered with a message holding just the int 0,
								// sent to the requester's endpoint rather than to a connection.
								NetOutgoingMessage nom2 = xNetworkInfo.server.CreateMessage();
								nom2.Write(0);
								xNetworkInfo.server.SendDiscoveryResponse(nom2, nim2.SenderEndPoint);
								xNetworkInfo.sMessage = "Client Discovered!";
								break;
							}
						case NetIncomingMessageType.StatusChanged:
							{
								NetConnectionStatus status = (NetConnectionStatus)nim2.ReadByte();
								if (status == NetConnectionStatus.Connected)
								{
									// A freshly connected client gets a verification message with
									// 19 followed by 4 when the server password is empty or 3 when
									// one is set.
									NetOutgoingMessage nomVerification = xNetworkInfo.server.CreateMessage();
									nomVerification.Write(19);
									if (xNetworkInfo.xServerHelper.sServerPassword == "")
									{
										nomVerification.Write(4);
									}
									else
									{
										nomVerification.Write(3);
									}
									xNetworkInfo.server.SendMessage(nomVerification, nim2.SenderConnection, NetDeliveryMethod.ReliableUnordered);
								}
								else if (status == NetConnectionStatus.Disconnected)
								{
									long disconnectedID = nim2.SenderConnection.RemoteUniqueIdentifier;
									string sIP = nim2.SenderEndPoint.Address.ToString();
									// Only a disconnect from a connection already in the player
									// table reaches _Network_ClientHasDisconnected; unknown
									// connections are ignored.
									if (dixPlayers.ContainsKey(disconnectedID))
									{
										_Network_ClientHasDisconnected(dixPlayers[disconnectedID]);
									}
								}
								break;
							}
						case NetIncomingMessageType.Data:
							{
								xNetworkInfo.iReceivedMessagesSoFarThisSecond++;
								// Lidgren data goes through the same parser path as Steam packets
								// after conversion to an InMessage.
								InMessage iMessage = InMessage.ConvertFromLidgren(nim2, true);
								if (_Network_ParseClientMessage(iMessage))
								{
									iMessage.Close();
								}
								break;
							}
						case NetIncomingMessageType.VerboseDebugMessage:
							break;
						case NetIncomingMessageType.DebugMessage:
							break;
						case NetIncomingMessageType.WarningMessage:
							break;
						case NetIncomingMessageType.ErrorMessage:
							break;
					}
				}
			}
			bool bIsAReplay = CAS.PlayingReplay != null;
			double fNow = NetTime.Now;
			// NetTime.Now is a double but the last send time is stored as float; the comparison
			// uses a one-second gap, so pings go out at most about once a second.
			if (fNow > xNetworkInfo.xServerHelper.fLastPingRequestSentAt + 1f)
			{
				xNetworkInfo.xServerHelper.fLastPingRequestSentAt = (float)fNow;
				if (enNetworkType == NetworkType.Steam)
				{
					foreach (PlayerView xPlayerView in dixPlayers.Values)
					{
						// Each player has at most two outstanding ping reports; a third request
						// waits until one is answered. The request number both keys the
						// outstanding entry and is sent in the message, then increments.
						if (xPlayerView.difOutstandingPingReports.Count < 2)
						{
							xPlayerView.difOutstandingPingReports[xPlayerView.iPingReportRequestsSent] = (float)fNow;
							OutMessage xOut = _Network_CreateMessage();
							xOut.Write((byte)5);
							xOut.Write(xPlayerView.iPingReportRequestsSent++);
							_Network_SteamDirectSend(xOut, xPlayerView.SteamID);
						}
					}
				}
			}
			// While a level is loading or a replay is playing, no state updates are sent at all;
			// intake and pings above still run.
			if (xLevelMaster.xLevelToLoad != null || bIsAReplay)
			{
				return;
			}
			// nextSendUpdates advances by a fixed 1/30 rather than being reset from now, so after
			// a stall the following frames keep sending, one batch per call, until the schedule
			// catches up.
			if (fNow > xNetworkInfo.nextSendUpdates)
			{
				// The counter is bumped before the modulo tests, so with a divisor of 3 a category
				// goes out on updates 3, 6, 9 and so on.
				xNetworkInfo.iStandardUpdatesSent++;
				foreach (PlayerView xSendToPlayerView in dixPlayers.Values)
				{
					if (xSendToPlayerView == CAS.LocalPlayer)
					{
						continue;
					}
					// Each divisor controls one category: players, enemies, NPCs, spell instances
					// and environment objects. A recipient with iAccumulatedNetScore 120 falls in
					// the second tier, getting players every third update and enemies every
					// second. Score thresholds are tested before the forced quality setting, so a
					// forced setting only matters when the score does not already reach its tier;
					// setting 1 equals the defaults.
					int iMod11 = 1;
					int iMod12 = 1;
					int iMod13 = 1;
					int iMod14 = 1;
					int iMod15 = 1;
					if (xSendToPlayerView.iAccumulatedNetScore > 150 || xNetworkInfo.iForcedNetworkQualitySetting == 5)
					{
						iMod11 = 3;
						iMod12 = 3;
						iMod13 = 3;
						iMod14 = 3;
						iMod15 = 3;
					}
					else if (xSendToPlayerView.iAccumulatedNetScore > 100 || xNetworkInfo.iForcedNetworkQualitySetting == 4)
					{
						iMod11 = 3;
						iMod12 = 2;
						iMod13 = 3;
						iMod14 = 3;
						iMod15 = 3;
					}
					else if (xSendToPlayerView.iAccumulatedNetScore > 50 || xNetworkInfo.iForcedNetworkQualitySetting == 3)
					{
						iMod11 = 3;
						iMod12 = 2;
						iMod13 = 3;
						iMod14 = 2;
						iMod15 = 2;
					}
					else if (xSendToPlayerView.iAccumulatedNetScore > 35 || xNetworkInfo.iForcedNetworkQualitySetting == 2)
					{
						iMod11 = 2;
						iMod12 = 2;
						iMod13 = 2;
						iMod14 = 2;
						iMod15 = 2;
					}
					else if (xNetworkInfo.iForcedNetworkQualitySetting == 1)
					{
						iMod11 = 1;
						iMod12 = 1;
						iMod13 = 1;
						iMod14 = 1;
						iMod15 = 1;
					}
					if ((long)(ulong)xNetworkInfo.iStandardUpdatesSent % iMod11 == 0L)
					{
						// Every player, the recipient and the host included, is sent as its own
						// message on channel 1, reliable and ordered.
						foreach (PlayerView xSendThisPlayerView in dixPlayers.Values)
						{
							OutMessage xOut = _Network_CreateMessage();
							byte b2 = 0;
							xOut.Write(b2);
							xOut.Write(xSendThisPlayerView.iConnectionIdentifier);
							xOut.Write(xStateMaster.iInGameFrameUpdates);
							xOut.Write(xSendThisPlayerView.xEntity.xTransform.v2Pos.X);
							xOut.Write(xSendThisPlayerView.xEntity.xTransform.v2Pos.Y);
							xOut.Write(xSendThisPlayerView.xEntity.byAnimationDirection);
							xOut.Write(xSendThisPlayerView.xEntity.xRenderComponent.iActiveAnimation);
							// Weapon type and time warp are written only for animations that
							// PlayerRenderComponent flags as time-warp relevant, with -1 standing
							// for no displayed weapon; the message layout therefore depends on the
							// animation ID written just before.
							if (PlayerRenderComponent.IsAnimationTimeWarpRelevant(xSendThisPlayerView.xEntity.xRenderComponent.iActiveAnimation))
							{
								if (xSendThisPlayerView.xEquipment.DisplayWeapon != null)
								{
									xOut.Write((int)xSendThisPlayerView.xEquipment.DisplayWeapon.enItemType);
								}
								else
								{
									xOut.Write(-1);
								}
								xOut.Write(xSendThisPlayerView.xEntity.xRenderComponent.fAnimationTimeWarp);
							}
							// fPassedTicks is truncated to ushort for the wire.
							xOut.Write((ushort)xSendThisPlayerView.xEntity.xRenderComponent.fPassedTicks);
							_Network_SendMessage(xOut, xSendToPlayerView, 1, NetDeliveryMethod.ReliableOrdered);
						}
					}
					if ((long)(ulong)xNetworkInfo.iStandardUpdatesSent % iMod12 == 0L && xEntityMaster.lxActiveEnemies.Count > 0)
					{
						OutMessage xOut2 = _Network_CreateMessage();
						xOut2.Write((byte)13);
						// The flag tells the reader whether an enemy ID follows. The recipient's
						// last-hit entry is removed after being written, so each hit is reported
						// to that player once.
						xOut2.Write(xNetworkInfo.xServerHelper.diiPlayerLastHitThisCreature.ContainsKey(xSendToPlayerView.iConnectionIdentifier));
						if (xNetworkInfo.xServerHelper.diiPlayerLastHitThisCreature.ContainsKey(xSendToPlayerView.iConnectionIdentifier))
						{
							ushort iEnemyIDLastHit = xNetworkInfo.xServerHelper.diiPlayerLastHitThisCreature[xSendToPlayerView.iConnectionIdentifier];
							xOut2.Write(iEnemyIDLastHit);
							xNetworkInfo.xServerHelper.diiPlayerLastHitThisCreature.Remove(xSendToPlayerView.iConnectionIdentifier);
						}
						xOut2.Write(xStateMaster.iInGameFrameUpdates);
						int iIgnoreEnemies = 0;
						// Enemies not marked for network synch are counted first because the entry
						// count has to be written before the entries themselves.
						foreach (Enemy enemy4 in xEntityMaster.lxActiveEnemies)
						{
							if (!enemy4.bEnableNetworkSynch_Server)
							{
								iIgnoreEnemies++;
							}
						}
						xOut2.Write((ushort)(xEntityMaster.lxActiveEnemies.Count - iIgnoreEnemies));
						foreach (Enemy enemy3 in xEntityMaster.lxActiveEnemies)
						{
							if (enemy3.bEnableNetworkSynch_Server)
							{
								xOut2.Write(enemy3.iID);
								xOut2.Write(enemy3.xTransform.v2Pos.X);
								xOut2.Write(enemy3.xTransform.v2Pos.Y);
								xOut2.Write(enemy3.xRenderComponent.iActiveAnimation);
								ushort iPassedTicks = (ushort)enemy3.xRenderComponent.fPassedTicks;
								// A pending animation restart for this recipient is sent as
								// ushort.MaxValue in place of the tick count, and the signal is
								// cleared for this recipient only; other recipients keep theirs.
								if (enemy3.liNetwork_AnimationRestartSignals.Contains(xSendToPlayerView.iConnectionIdentifier))
								{
									iPassedTicks = ushort.MaxValue;
									enemy3.liNetwork_AnimationRestartSignals.Remove(xSendToPlayerView.iConnectionIdentifier);
								}
								xOut2.Write(iPassedTicks);
								xOut2.Write(enemy3.xRenderComponent.fAnimationTimeWarp);
							}
						}
						_Network_SendMessage(xOut2, xSendToPlayerView, 16, NetDeliveryMethod.ReliableUnordered);
					}
					if ((long)(ulong)xNetworkInfo.iStandardUpdatesSent % iMod13 == 0L)
					{
						List<NPC> lxNPCToSend = new List<NPC>();
						foreach (NPC npc in dixNPCList.Values)
						{
							if (npc.bEnableNetworkSynch_Server)
							{
								lxNPCToSend.Add(npc);
							}
						}
						if (lxNPCToSend.Count > 0)
						{
							OutMessage xOut3 = _Network_CreateMessage();
							xOut3.Write((byte)253);
							xOut3.Write((byte)36);
							xOut3.Write(xStateMaster.iInGameFrameUpdates);
							xOut3.Write((ushort)lxNPCToSend.Count);
							foreach (NPC npc2 in lxNPCToSend)
							{
								xOut3.Write(npc2.iID);
								// NPC positions are offset by 5000 and truncated to ushort, so
								// only coordinates from -5000 up to 60535 fit; an X of -120.5
								// becomes 4879.5 and is sent as 4879.
								xOut3.Write((ushort)(npc2.xTransform.v2Pos.X + 5000f));
								xOut3.Write((ushort)(npc2.xTransform.v2Pos.Y + 5000f));
								xOut3.Write(npc2.xRenderComponent.iActiveAnimation);
								xOut3.Write((ushort)npc2.xRenderComponent.fPassedTicks);
								xOut3.Write(npc2.xRenderComponent.fAnimationTimeWarp);
							}
							_Network_SendMessage(xOut3, xSendToPlayerView, 16, NetDeliveryMethod.Unreliable);
						}
					}
					// The list of spell instances with network updates is rebuilt for each
					// recipient because the packing loop below empties it.
					List<ISpellInstance> liValidInstances = new List<ISpellInstance>();
					foreach (ISpellInstance inst in xEntityMaster.dixActiveSpellInstances.Values)
					{
						if (inst.bSendNetworkUpdates)
						{
							liValidInstances.Add(inst);
						}
					}
					if ((long)(ulong)xNetworkInfo.iStandardUpdatesSent % iMod14 == 0L)
					{
						int iPacketIndex = 0;
						if (liValidInstances.Count > 0)
						{
							// Instances are packed at most 200 per message. Each header count is
							// the smaller of 200 and what remains, so 450 instances go out as
							// messages announcing 200, 200 and 50.
							int iMaxPackSize = 200;
							OutMessage xOut4 = _Network_CreateMessage();
							xOut4.Write((byte)24);
							xOut4.Write(xStateMaster.iInGameFrameUpdates);
							xOut4.Write((ushort)Math.Min(iMaxPackSize, liValidInstances.Count));
							while (liValidInstances.Count > 0)
							{
								ISpellInstance inst2 = liValidInstances[0];
								xOut4.Write(inst2.iID);
								xOut4.Write(inst2.xTransform.v2Pos.X);
								xOut4.Write(inst2.xTransform.v2Pos.Y);
								xOut4.Write(inst2.xRenderComponent.iActiveAnimation);
								xOut4.Write((ushort)inst2.xRenderComponent.fPassedTicks);
								// Removing the head entry is what advances the loop; the list is
								// empty when the final message is sent.
								liValidInstances.RemoveAt(0);
								iPacketIndex++;
								if (iPacketIndex == iMaxPackSize)
								{
									_Network_SendMessage(xOut4, xSendToPlayerView, 16, NetDeliveryMethod.Unreliable);
									iPacketIndex = 0;
									xOut4 = _Network_CreateMessage();
									xOut4.Write((byte)24);
									xOut4.Write(xStateMaster.iInGameFrameUpdates);
									xOut4.Write((ushort)Math.Min(iMaxPackSize, liValidInstances.Count));
								}
							}
							_Network_SendMessage(xOut4, xSendToPlayerView, 16, NetDeliveryMethod.Unreliable);
						}
					}
					List<DynamicEnvironment> liValidEnvironmentObjects = new List<DynamicEnvironment>();
					foreach (DynamicEnvironment env in xEntityMaster.dixDynamicEnvironment.Values)
					{
						if (env.bNetworkSynchEnabled)
						{
							liValidEnvironmentObjects.Add(env);
						}
					}
					if ((long)(ulong)xNetworkInfo.iStandardUpdatesSent % iMod15 == 0L && liValidEnvironmentObjects.Count > 0)
					{
						OutMessage xOut5 = _Network_CreateMessage();
						xOut5.Write((byte)29);
						xOut5.Write(xStateMaster.iInGameFrameUpdates);
						xOut5.Write((ushort)liValidEnvironmentObjects.Count);
						for (int iIndex = 0; iIndex < liValidEnvironmentObjects.Count; iIndex++)
						{
							xOut5.Write(liValidEnvironmentObjects[iIndex].iID);
							// Environment objects send v2ServerPos, not the v2Pos used by the
							// other categories.
							xOut5.Write(liValidEnvironmentObjects[iIndex].xTransform.v2ServerPos.X);
							xOut5.Write(liValidEnvironmentObjects[iIndex].xTransform.v2ServerPos.Y);
							xOut5.Write(liValidEnvironmentObjects[iIndex].xRenderComponent.iActiveAnimation);
						}
						_Network_SendMessage(xOut5, xSendToPlayerView, 16, NetDeliveryMethod.Unreliable);
					}
				}
				xNetworkInfo.nextSendUpdates += 0.03333333333333333;
			}
		}

		public void _Network_Server_TryInvite(NetConnection xConnectionToInvite)
		{
		}

		public void _Potion_ActivatePotion_OLD(PlayerView xView, ItemCodex.ItemTypes enPotionType)
		{
			float fFinishTimeDuration = 1f;
			// Fine Taste stretches the effect time; with skill level 2 and a bonus variable of 10,
			// the bonus is 2 * 10 / 100 = 0.2 and the duration factor becomes 1.2.
			if (xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste) > 0)
			{
				float fBonusTime = xView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_FineTaste) * SpellVariable.Get(SpellVariable.Handle.Talent_FineTaste_BonusEffect) / 100f;
				fFinishTimeDuration += fBonusTime;
			}
			// The local player gets the trigger event directly; a remote player on a server is
			// told through a chat-type message carrying 10 and 1.
			if (xView == xLocalPlayer)
			{
				_Trigger_HandleTriggerEvent(FlagCodex.FlagID.POTION_USED);
			}
			else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
			{
				OutMessage xOut = _Network_CreateMessage(NetworkMessageType.ChatMessage_252, false);
				xOut.Write((byte)10);
				xOut.Write((byte)1);
				_Network_SendMessage(xOut, xView, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
			}
			if (xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.DamagePotionATK) && xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.DamagePotionMATK) || xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.DefensePotion) || xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.SpeedPotionASPD) || xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.SpeedPotionCSPD) || xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.ManaPotionA) || xView.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.ManaPotionB))
			{
				if (xView == xLocalPlayer)
				{
					_Trigger_HandleTriggerEvent(FlagCodex.FlagID.POTION_OVERRIDDEN);
				}
				else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
				{
					OutMessage xOut2 = _Network_CreateMessage(NetworkMessageType.ChatMessage_252, false);
					xOut2.Write((byte)10);
					xOut2.Write((byte)0);
					_Network_SendMessage(xOut2, xView, SequenceChannel.PlayerStuff_7, NetDeliveryMethod.ReliableOrdered);
				}
			}
			// The base duration of 3600 is scaled by the factor, so a factor of 1.2 gives 4320.
			int iDuration = (int)(3600f * fFinishTimeDuration);
			if (enPotionType == ItemCodex.ItemTypes._Misc_ManaPetFood)
			{
				xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.PetManaRegen, new BaseStats.EBuffFloat(iDuration, 35f, EquipmentInfo.StatEnum.EPRegen, false), true);
			}
			else if (enPotionType == ItemCodex.ItemTypes._Misc_DefensePetFood)
			{
				xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.PetDefense, new BaseStats.EBuffFloat(iDuration, 20f, EquipmentInfo.StatEnum.DEF, false), true);
			}
			else if (enPotionType == ItemCodex.ItemTypes._Misc_SpeedPetFood)
			{
				xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.PetSpeedAS, new BaseStats.EBuffFloat(iDuration, 10f, EquipmentInfo.StatEnum.ASPD, false), true);
				xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.PetSpeedCS, new BaseStats.EBuffFloat(iDuration, 10f, EquipmentInfo.StatEnum.CSPD, false), true);
			}
			else if (enPotionType == ItemCodex.ItemTypes._Misc_DamagePetFood)
			{
				// The damage food buff is 15% of the current ATK and MATK, truncated to int, so an
				// ATK of 47 gives a bonus of 7.
				xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.PetDamageATK, new BaseStats.EBuffFloat(iDuration, (int)(xView.xEntity.xBaseStats.iATK * 0.15f), EquipmentInfo.StatEnum.ATK, false), true);
				xView.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.PetDamageMATK, new BaseStats.EBuffFloat(iDuration, (int)(xView.xEntity.xBaseStats.iMATK * 0.15f), EquipmentInfo.StatEnum.MATK, false), true);
			}
		}

		public void _DynamicLight_DestroyDynamicLight(ushort iID)
		{
			// Unknown IDs are ignored, so destroying a light twice is harmless.
			if (!xEntityMaster.dixDynamicLights.ContainsKey(iID))
			{
				return;
			}
			// The render component is unregistered before the entry is removed, while it can still
			// be looked up by ID.
			xRenderMaster.UnregisterRenderComponenent(xEntityMaster.dixDynamicLights[iID].xRenderComponent);
			xEntityMaster.dixDynamicLights.Remove(iID);
		}

		public void _DynamicLight_CreateDynamicLight(DynamicLight xDYN)
		{
			// IDs come from the static DynamicLight.iIDPool, which is a ushort and wraps to 0
			// after 65535.
			ushort dynamicLightID = DynamicLight.iIDPool;
			DynamicLight.iIDPool++;
			_DynamicLight_CreateDynamicLight(dynamicLightID, xDYN);
		}

		public void _DynamicLight_CreateDynamicLight(ushort iID, DynamicLight xDYN)
		{
			// The indexer replaces any light already stored under the same ID.
			xEntityMaster.dixDynamicLights[iID] = xDYN;
			xDYN.iID = iID;
			xRenderMaster.RegisterDynamicLight(xDYN.xRenderComponent);
		}

		public DynamicLight _DynamicLight_CreateAmbientLight(Rectangle recArea)
		{
			Texture2D txLightTexture = Program.GetTheGame().xRenderMaster.dstxLightSources["Square200x200"];
			Vector2 v2SourceSize = new Vector2(100f, 100f);
			Vector2 v2LightPos = Utility.PointToVector2(recArea.Center);
			// The scale maps the 200-pixel frame onto the rectangle, so a 400 by 100 area gives a
			// scale of (2, 0.5) centred on the rectangle's centre.
			Vector2 v2Scale = new Vector2(recArea.Width / 200f, recArea.Height / 200f);
			PulsatingLight xDYL = new PulsatingLight(0.1f, 90, 10, 90, 10);
			xDYL.xRenderComponent.xTransform = new TransformComponent(v2LightPos);
			xDYL.xRenderComponent.dixAnimations.Add(0, new Animation(0, 0, txLightTexture, v2SourceSize, 4, 1, 200, 200, 0, 0, 1, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]));
			xDYL.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, 0f);
			xDYL.SetScale(v2Scale);
			xDYL.enDestructionType = DynamicLight.DestructionType.Fade;
			xDYL.fFlicker = 0.3f;
			xDYL.iFlickerInterval = 60;
			// A random starting counter from 0 to 199 gives each light its own offset in the pulse
			// and flicker cycle.
			xDYL.iCounter = randomInVisual.Next(200);
			Program.GetTheGame()._DynamicLight_CreateDynamicLight(xDYL);
			return xDYL;
		}

		public DynamicLight _DynamicLight_CreateAmbientLight(Vector2 v2Pos, float fScale)
		{
			Texture2D txLightTexture = Program.GetTheGame().xRenderMaster.dstxLightSources["OmniLightRad100"];
			Vector2 v2SourceSize = new Vector2(100f, 100f);
			// Small scales switch to smaller textures and scale back up, so the drawn size stays
			// the same: 0.08 becomes 0.32 on the 25-pixel source and 0.15 becomes 0.3 on the
			// 50-pixel source; 0.2 and above keep the 100-pixel source.
			if (fScale < 0.1f)
			{
				txLightTexture = Program.GetTheGame().xRenderMaster.dstxLightSources["OmniLightRad25"];
				fScale *= 4f;
				v2SourceSize = new Vector2(25f, 25f);
			}
			else if (fScale < 0.2f)
			{
				txLightTexture = Program.GetTheGame().xRenderMaster.dstxLightSources["OmniLightRad50"];
				fScale *= 2f;
				v2SourceSize = new Vector2(50f, 50f);
			}
			PulsatingLight xDYL = new PulsatingLight(0.1f, 90, 10, 90, 10);
			xDYL.xRenderComponent.xTransform = new TransformComponent(v2Pos);
			xDYL.xRenderComponent.dixAnimations.Add(0, new Animation(0, 0, txLightTexture, v2SourceSize, 4, 1, 200, 200, 0, 0, 1, Animation.LoopSettings.Clamp, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]));
			xDYL.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, 0f);
			xDYL.SetScale(fScale);
			// Point lights are destroyed with Flash, while the area version above uses Fade.
			xDYL.enDestructionType = DynamicLight.DestructionType.Flash;
			xDYL.fFlicker = 0.3f;
			xDYL.iFlickerInterval = 60;
			xDYL.iCounter = randomInVisual.Next(200);
			Program.GetTheGame()._DynamicLight_CreateDynamicLight(xDYL);
			return xDYL;
		}
		public bool _Item_PickUp(ItemCodex.ItemTypes enItem, PlayerView xPlayer, bool bIgnoreRoundRobin = false)
		{
			ItemDescription xDES = ItemCodex.GetItemDescription(enItem);
			if (!bIgnoreRoundRobin)
			{
				// Health orbs, treasure maps, server-granted items and items given to all players
				// never take part in round robin, even when the caller did not ask to skip it.
				bIgnoreRoundRobin = xDES.lenCategory.Contains(ItemCodex.ItemCategories.HealthOrb) || xDES.lenCategory.Contains(ItemCodex.ItemCategories.TreasureMap) || xDES.lenCategory.Contains(ItemCodex.ItemCategories.GrantToServer) || xDES.lenCategory.Contains(ItemCodex.ItemCategories.GiveOneToAllPlayers);
			}
			if (xDES.lenCategory.Contains(ItemCodex.ItemCategories.GrantToServer))
			{
				// Server-granted items always go to the session's main character, whoever picked
				// them up.
				xPlayer = Program.game.xGameSessionData.xMainCharacter;
			}
			// Round robin runs only on a server in Story mode, and only when item sharing is set
			// to 1 or the item is a coin.
			if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server && CAS.GameMode == StateMaster.GameModes.Story && !bIgnoreRoundRobin && (xOptions.iItemShareSetting == 1 || xDES.lenCategory.Contains(ItemCodex.ItemCategories.Coin)))
			{
				// Slots 0 to 3 are tried in turn starting after the last recipient; with a turn of
				// 3 the next try is slot 0. If all four tries return null, the original player
				// keeps the item and the turn has come full circle.
				for (int iTriesLeft = 4; iTriesLeft > 0; iTriesLeft--)
				{
					byRoundRobinTurn++;
					if (byRoundRobinTurn == 4)
					{
						byRoundRobinTurn = 0;
					}
					PlayerView xCandidateView = _Player_GetPlayerViewByNumber(byRoundRobinTurn, true);
					if (xCandidateView != null)
					{
						xPlayer = xCandidateView;
						break;
					}
				}
			}
			// Round-robin pickups are always a single item.
			return _Item_PickUp(enItem, xPlayer, 1, true);
		}

		public bool _Item_PickUp(ItemCodex.ItemTypes enItem, PlayerView xPlayer, ushort iAmount)
		{
			// This overload bypasses the round-robin and category checks and passes the amount
			// straight through.
			return _Item_PickUp(enItem, xPlayer, iAmount, true);
		}
	}
}
