/*
 * Holds everything the game keeps per player: network identity (connection ID, Steam ID, Lidgren
 * connection), play time and autosave bookkeeping, the player's entity, and the inventory,
 * equipment, stats, journal and GUI state. It also holds server-side ping tracking. Both
 * constructors create a PlayerEntity bound back to this view and roll a random birthday; only the
 * parameterless one also rolls a collector ID.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SoG.Network.Messages;
using Lidgren.Network;
using Steamworks;

namespace SoG
{
    public class PlayerView
    {
        /// <summary>The kind of hit a player took, as passed to Game1.lxCallOnPlayerDamage.</summary>
        public enum HurtType : byte
        {
            Regular,
            Frost,
            Spirit,
            Knockout,
        }

        public long iConnectionIdentifier;
        public CSteamID SteamID;
        public NetConnection netConnection;

        public uint iTimePlayed;
        public uint iLastAutoSaveAt;
        public int iSaveCarousel;
        public bool bInitializedToServer;
        public bool bSpawnedInWorld;
        public bool bFinalizedFirstSpawn;

        public PlayerEntity xEntity;

        #region arbitrary persistent stuffs
        /// <summary>
        /// A key that is missing reads as 0, so callers cannot tell an absent value from a stored
        /// 0.
        /// </summary>
        public float GetPersistentValue(string s)
        {
            if (dsfArbitraryPersistentCharacterValues.ContainsKey(s))
            {
                return dsfArbitraryPersistentCharacterValues[s];
            }
            return 0;
        }

        #endregion  arbitrary persistent stuffs

        #region Ping Report

        public ushort iPingReportRequestsSent;

        /// <summary>
        /// On a client with a live connection, the value comes from Lidgren's average round-trip
        /// time in seconds, converted to whole milliseconds, so 0.085 becomes 85. In that case the
        /// setter's stored value is ignored by the getter. Otherwise the getter returns
        /// _iReportedPing, which starts at 100.
        /// </summary>
        public ushort iReportedPing
        {
            get
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client && netConnection != null)
                {
                    return (ushort)(netConnection.AverageRoundtripTime * 1000);
                }
                return _iReportedPing;
            }
            set
            {
                _iReportedPing = value;
            }
        }

        public int iAccumulatedNetScore;
        public int iTotalPingViolations;
        public bool bHeartbeatWarningIssued;

        #endregion  Ping Report


        #region Persistant Values

        public string sNetworkNickname = "";

        public string sSaveableName = "";
        public string sAdditionalIdentifier = "";
        public Dictionary<string, float> dsfArbitraryPersistentCharacterValues = new Dictionary<string, float>();

        #endregion  Persistant Values

        #region View-only stuffs

        public LocalInputHelper xInputHelper = new LocalInputHelper();

        public Inventory xInventory = new Inventory();
        public Equipment xEquipment = new Equipment();

        public PlayerViewStats xViewStats = new PlayerViewStats();
        public Journal xJournalInfo = new Journal();

        public GUIStuff xGUIStuff = new GUIStuff();

        #endregion  View-only stuffs

        #region Server-side Variables

        public ushort _iReportedPing = 100;
        public List<ushort> liTenLastPings = new List<ushort>();

        /// <summary>
        /// Pending ping requests keyed by a ushort request number, each with a float value.
        /// </summary>
        public Dictionary<ushort, float> difOutstandingPingReports = new Dictionary<ushort, float>();

        public float fAveragePing = 75;

        public float fLastHeartbeat = -1;

        #endregion  Server-side Variables

        public PlayerView()
        {
            xEntity = new PlayerEntity(this);
            this.iConnectionIdentifier = 0;

            // Next(30)+1 gives a day from 1 to 30 and Next(12)+1 a month from 1 to 12; the
            // collector ID falls between 0 and 999998.
            xJournalInfo.iBirthdayDay = CAS.RandomInVisual.Next(30) + 1;
            xJournalInfo.iBirthdayMonth = CAS.RandomInVisual.Next(12) + 1;
            xJournalInfo.iCollectorID = CAS.RandomInVisual.Next(999999);
        }
        /// <summary>
        /// This constructor sets no collector ID, so iCollectorID keeps whatever value the Journal
        /// gives it.
        /// </summary>
        public PlayerView(Int64 connection)
        {
            xEntity = new PlayerEntity(this);
            this.iConnectionIdentifier = connection;
            xJournalInfo.iBirthdayDay = CAS.RandomInVisual.Next(30) + 1;
            xJournalInfo.iBirthdayMonth = CAS.RandomInVisual.Next(12) + 1;
        }

    }
}
