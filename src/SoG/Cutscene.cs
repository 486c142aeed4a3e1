/*
 * Describes one cutscene as data: ordered event lists for a main branch and numbered side
 * branches, per-entity start and end states, and the side effects to apply when it ends, is
 * skipped or releases control. The Add methods only append to these lists. CutsceneControl later
 * walks them, using iProgress and dbyiSubBranchProgress as read positions, and it resets the
 * branch positions when the cutscene is loaded. The timed AddEvent overload keeps a private
 * running timing, so callers can give absolute timings and get relative waits inserted between
 * events.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
	public class Cutscene
	{
		/// <summary>
		/// Target placement for a named entity, applied through _Entity_SetToState from
		/// denxStartState when the cutscene is set up and from denxEndState when it ends.
		/// </summary>
		public class EntityState
		{
			public enum MovementColliderChange
			{
				None,
				TurnOffMovementCollision,
				TurnOnMovementCollision,
			}

			#region Fields (5) 

			public Vector2 v2Pos;
			/// <summary>
			/// No constructor sets this, so it stays 0 unless it is assigned after construction.
			/// </summary>
			public byte byAnimDirection;
			public ushort iAnimation;
			public MovementColliderChange enColliderChange;
			/// <summary>
			/// Only the constructor that takes a layer sets this to true, so iColliderLayer carries
			/// a chosen value only when this flag is set.
			/// </summary>
			public bool bChangeColliderLayer;
			public int iColliderLayer;

			#endregion Fields 

			#region Constructors (3) 

			public EntityState(Vector2 p_v2Pos, ushort p_iAnimation)
			{
				v2Pos = p_v2Pos;
				iAnimation = p_iAnimation;
				enColliderChange = MovementColliderChange.None;
			}

			public EntityState(Vector2 p_v2Pos, ushort p_iAnimation, MovementColliderChange p_enColliderChange)
			{
				v2Pos = p_v2Pos;
				iAnimation = p_iAnimation;
				enColliderChange = p_enColliderChange;
			}

			public EntityState(Vector2 p_v2Pos, ushort p_iAnimation, MovementColliderChange p_enColliderChange, int ibitColliderLayer)
			{
				iColliderLayer = ibitColliderLayer;
				bChangeColliderLayer = true;
				v2Pos = p_v2Pos;
				iAnimation = p_iAnimation;
				enColliderChange = p_enColliderChange;
			}


			#endregion Constructors 
		}

		#region Fields (11) 

		public CutsceneLibrary.CutsceneID enID;
		public int iEndFrame;
		/// <summary>
		/// When true, OnSkipped applies the end states without moving the local player's level
		/// bounds to the partition at its new position.
		/// </summary>
		public bool bNoBoundResetOnEnd = false;

		/// <summary>
		/// Index of the next main-branch event to enter; Update advances it and calls OnSkipped
		/// once it reaches the list's count.
		/// </summary>
		public int iProgress;
		public bool bRemoveAllMonsters = true;
		/// <summary>
		/// When false, or in local play, OnSkipped releases control at once instead of waiting for
		/// the other network peers.
		/// </summary>
		public bool bWaitAtEnd = true;
		public bool bRemoveSpells = true;
		public bool bUnskippable = false;
		/// <summary>
		/// Decides whether OnSetup waits for a screen fade to reach black or runs at once in
		/// LoadCutscene. The player animation reset in OnSetup also runs only when this is false.
		/// </summary>
		public bool bFadeOnSetup;
		public int iZoneSpawnPoint = 0;
		public List<Vector2> lv2CloudPositions = new List<Vector2>() { Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero };

		public string sEnterDialogueOnEnd = "";
		public string sPlayMusicOnEnd = "";
		/// <summary>
		/// Running absolute timing of the last timed AddEvent call, used to turn the next timing
		/// into a relative wait.
		/// </summary>
		private int iLastGivenTiming = 0;

		/// <summary>
		/// Granted to the local player whenever OnSkipped runs, which includes the natural end of
		/// the main branch, not only a skip.
		/// </summary>
		public List<ItemCodex.ItemTypes> lenItemGrantOnSkip = new List<ItemCodex.ItemTypes>();
		public List<FlagCodex.FlagID> lenFlagsToEnable = new List<FlagCodex.FlagID>();

		public List<NPCCodex.NPCTypes> lenCreateOnStart = new List<NPCCodex.NPCTypes>();
		public Dictionary<NPCCodex.NPCTypes, EntityState> denxStartState = new Dictionary<NPCCodex.NPCTypes, EntityState>();
		public Dictionary<NPCCodex.NPCTypes, EntityState> denxEndState = new Dictionary<NPCCodex.NPCTypes, EntityState>();
		public List<NPCCodex.NPCTypes> lenDestroyAtEnd = new List<NPCCodex.NPCTypes>();
		public List<CutsceneEvents.CutsceneEvent> lxEventsAtEnd = new List<CutsceneEvents.CutsceneEvent>();
		/// <summary>
		/// Entered by Update just before OnSkipped, and only on the skip path through the black
		/// screen fade.
		/// </summary>
		public List<CutsceneEvents.CutsceneEvent> lxEventsOnSkip = new List<CutsceneEvents.CutsceneEvent>();
		public List<CutsceneEvents.CutsceneEvent> lxEventsAtRelease = new List<CutsceneEvents.CutsceneEvent>();
		public Level.ZoneEnum enZoneToAtEnd = Level.ZoneEnum.None;
		/// <summary>
		/// Passed unchanged to _Level_PrepareSwitch as its fade-time argument when the cutscene
		/// zones at release.
		/// </summary>
		public int iCustomZoningFadeTime = -1;

		public List<CutsceneEvents.CutsceneEvent> lxCutsceneEvents_MainBranch = new List<CutsceneEvents.CutsceneEvent>();
		public Dictionary<byte, List<CutsceneEvents.CutsceneEvent>> dbyxExtraEventBranches = new Dictionary<byte, List<CutsceneEvents.CutsceneEvent>>();
		/// <summary>
		/// Read position for each side branch, keyed like dbyxExtraEventBranches; LoadCutscene sets
		/// every key to 0, so the entries exist before Update reads them.
		/// </summary>
		public Dictionary<byte, int> dbyiSubBranchProgress = new Dictionary<byte, int>();
		#endregion Fields 

		#region Methods (3) 

		// Public Methods (3) 

		public CutsceneEvents.CutsceneEvent AddReleaseEvent(CutsceneEvents.CutsceneEvent xEvent)
		{
			lxEventsAtRelease.Add(xEvent);
			return xEvent;
		}

		public CutsceneEvents.CutsceneEvent AddEvent(CutsceneEvents.CutsceneEvent xEvent)
		{
			lxCutsceneEvents_MainBranch.Add(xEvent);
			return xEvent;
		}

		public CutsceneEvents.CutsceneEvent AddBranchEvent(byte byBranchID, CutsceneEvents.CutsceneEvent xEvent)
		{
			if (!dbyxExtraEventBranches.ContainsKey(byBranchID))
			{
				// Branch lists are created on first use, so any byte ID can be used without
				// registering it first.
				dbyxExtraEventBranches[byBranchID] = new List<CutsceneEvents.CutsceneEvent>();
			}
			dbyxExtraEventBranches[byBranchID].Add(xEvent);
			return xEvent;
		}

		public CutsceneEvents.CutsceneEvent AddEvent(int iTiming, CutsceneEvents.CutsceneEvent xEvent)
		{
			// iTiming is absolute from the cutscene start, and only the gap since the last timing
			// is waited. For example, timings 30, 30 and 50 for a, b and c give Wait(30), a, b,
			// Wait(20), c. A timing at or below the last one adds no wait and leaves the running
			// timing unchanged.
			if (iTiming > iLastGivenTiming)
			{
				lxCutsceneEvents_MainBranch.Add(new CutsceneEvents.WaitEvent(iTiming - iLastGivenTiming));
				iLastGivenTiming = iTiming;
			}
			lxCutsceneEvents_MainBranch.Add(xEvent);
			return xEvent;
		}

		public void AddEvent(CutsceneEvents.CutsceneEvent xEvent, int iThenWait)
		{
			// This wait is not added to iLastGivenTiming, so later calls to the timed overload
			// still measure from the last timing they were given.
			lxCutsceneEvents_MainBranch.Add(xEvent);
			lxCutsceneEvents_MainBranch.Add(new CutsceneEvents.WaitEvent(iThenWait));
		}

		#endregion Methods 
	}
}
