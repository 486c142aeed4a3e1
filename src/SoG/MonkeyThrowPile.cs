/*
 * Supplies monkeys with things to throw and tracks whether a monkey is already coming for a
 * pickup. MonkeyGoForThis assigns a monkey and blocks PickupAvailable until MonkeyPickedUp or
 * Monkey_Release puts the pile back to Chillin. GetRandomThrowThing picks the object type, using a
 * one-shot forced choice first when set. IDs come from a small reserve that Setup fills; the host
 * tops it up and tells clients each new ID so their reserves keep step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SoG;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class MonkeyThrowPile : DynamicEnvironment
    {

        #region Things
        public enum Action { Chillin, MonkeyPickup_Waiting, }
        #endregion

        #region Stats
        public List<DynamicEnvironmentCodex.ObjectTypes> lenAvailableThrowThings = new List<DynamicEnvironmentCodex.ObjectTypes>();
        #endregion
        public int iCounter;
        public Behaviours.MonkeyAI xMonkeyForThrow;
        public Vector2 v2PickupSpot;
        public byte byPickupDir;
        public Action enCurrentAction;
        public bool bCreateNonReferential;
        public DynamicEnvironmentCodex.ObjectTypes enForceNextThing = DynamicEnvironmentCodex.ObjectTypes.Null;
        public bool bActive = true;

        /// <summary>
        /// True only when the list holds exactly one entry and that entry is the bouncing barrel.
        /// </summary>
        public bool BarrelsOnly
        {
            get
            {
                return lenAvailableThrowThings.Count == 1 
                    && lenAvailableThrowThings[0] == DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel;
            }
        }

        #region Network
        private List<ushort> liReservedIDs = new List<ushort>();
        /// <summary>
        /// Takes ten consecutive IDs from iIDPool up front so GetID has IDs ready without waiting.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            for (int j = 0; j < 10; j++) liReservedIDs.Add(iIDPool++);
        }

        /// <summary>
        /// Hands out the oldest reserved ID. A non-client replaces it from iIDPool and sends
        /// instruction 0 with the new ID, while a client only consumes and relies on
        /// OnNetworkInstruction to refill. An empty reserve throws on the index.
        /// </summary>
        public ushort GetID()
        {
            ushort usID = liReservedIDs[0];
            liReservedIDs.RemoveAt(0);
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                ushort usNewID = iIDPool++;
                liReservedIDs.Add(usNewID);
                SendNetworkInstruction(0, usNewID);
            }
            return usID;
        }

        /// <summary>
        /// Instruction 0 appends an ID sent by the host. Every ushort value is exact in a float, so
        /// the cast gives back the same ID.
        /// </summary>
        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] == 0)
            {
                liReservedIDs.Add((ushort)p_af[1]);
            }
        }
        #endregion

        #region Monkey Stuff
        public void MonkeyGoForThis(Behaviours.MonkeyAI xMonkey)
        {
            xMonkeyForThrow = xMonkey;
            enCurrentAction = Action.MonkeyPickup_Waiting;
        }

        public void MonkeyPickedUp()
        {
            enCurrentAction = Action.Chillin;
            xMonkeyForThrow = null;
        }

        public void Monkey_Release()
        {
            enCurrentAction = Action.Chillin;
            xMonkeyForThrow = null;
        }

        /// <summary>
        /// Works on a copy, so excluding the bouncing barrel leaves the pile's own list unchanged.
        /// Remove drops only the first occurrence. For example, {Barrel, BouncingBarrel} with
        /// bAllowBouncingBarrel false leaves {Barrel}, and that is returned. An empty result falls
        /// back to the plain barrel.
        /// </summary>
        public DynamicEnvironmentCodex.ObjectTypes GetRandomThrowThing(bool bAllowBouncingBarrel = true)
        {
            if (enForceNextThing != DynamicEnvironmentCodex.ObjectTypes.Null)
            {
                DynamicEnvironmentCodex.ObjectTypes enOutThing = enForceNextThing;
                enForceNextThing = DynamicEnvironmentCodex.ObjectTypes.Null;
                return enOutThing;
            }
            List<DynamicEnvironmentCodex.ObjectTypes> lenAvailableThings =
                lenAvailableThrowThings.ToList();
            if (!bAllowBouncingBarrel)
            {
                lenAvailableThings.Remove(DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_BouncingBarrel);
            }
            if (lenAvailableThings.Count > 0)
            {
                return lenAvailableThings[CAS.RandomInLogic.Next(lenAvailableThings.Count)];
            }
            else return DynamicEnvironmentCodex.ObjectTypes.Puzzlish_TaiMing_MonkeyThrowThing_Barrel;
        }

        public bool PickupAvailable()
        {
            return enCurrentAction == Action.Chillin;
        }
        #endregion

        public override void Update()
        {

        }
    }
}
