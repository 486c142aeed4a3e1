/*
 * Holds the per-fight state of a boss enemy behaviour, built on EnemyBehaviour: counters and
 * timers, the current and queued actions, the render parts and colliders it manages, and lists of
 * planned spawns and action patterns. The constructor binds the behaviour to its Enemy, widens the
 * aggro range in RogueLike mode, and fills the hat offset table for keys 0 and 1. Most fields are
 * public, so other code can read and change this state directly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using SoG;
using SoG.Trinkets;
using Lidgren.Network;
using Steamworks;

namespace Behaviours
{
	public partial class CaptainBonesAI : EnemyBehaviour
	{
		public int iCounter;
		public int iTimeInBattle;
        public int iNextActionIn = 60;
        public bool bInhibitPassiveMovement;
		private bool bGhostSummonDesignatedSound;
		public Watchers.ArbitraryChatBubble xActiveBubble;
        public int iSkullBoiCounter;        
		/// <summary>
		/// Starts as a unit vector along negative X, so a direction is set even before anything
		/// assigns one.
		/// </summary>
		public Vector2 v2SkullBoiDir = new Vector2(-1, 0);
        public float fSkullBoiCoreOffsetY;
        public int iHeadSeparatedSpellsDone;
        public int iHeadFlyOffCounter;
		public bool bUpdateTargetNextOpportunity;
		private bool bGonnaDie;
        //Aggro stuffs
        public float fAggroDistance = 200;

        //Random movement stuffs
        Vector2 v2RandMoveDir = Vector2.Zero;

        //General management.
        int iCurrentSpeed;
		/// <summary>
		/// The queued action defaults to NormalAttack, so there is always an action ready to start.
		/// </summary>
		public CaptainBonesAI.Action enQueueAction = CaptainBonesAI.Action.NormalAttack;        
		public CaptainBonesAI.Action enCurrentAction;
        public SoundSystem.CueWrapper cueChargeLoop;
		public bool bHasDoneMidAttack = false;
		public string sSubAction = "";
		public byte byTurnTargetDirection = 2;
		public SortedAnimated xTargetIndicator;
		public AnimatedRenderComponent xWeapon, xWeaponHandle;
		public SortedAnimated xWeaponTurn;
		public StaticRenderComponent xShadow, xSwordShadow;
		public SortedAnimated xFlyingHead;
		public SortedAnimated xHead;
		public StaticRenderComponent xHeadShadow;
		public DeligateEntity xSwordSlaveEntity;
		public SortedAnimated xChannelEffect, xDeathEffect;

		public int iAutoFollowFor;
		public int iAttackCooldown;
		private int iMolotovSpawnCounter = -1;

		public Vector2 v2DashAttackStartTarget, v2DashAttackEndTarget;
		public int iDashAttackGoTime, iDashAttackClientDelayAdd;
		public AttackPhase xDashAP;

		public List<Vector2> lv2MidAttackPlannedSpawns = new List<Vector2>();
		public ushort iMidAttackDynamicID;
		//Cache
		public Vector2 v2TargetOst = Vector2.Zero;

        public BoxCollider colLeftAntiCol, colRightAntiCol;

        //Ghost skull
        public ushort iGhostSkullSpellID;
        public int iGhostSummonHelpCountdown;
        /// <summary>
        /// Created without a seed, so its sequence differs from run to run; randGhostSkullParty, by
        /// contrast, is not created here and stays null until something assigns it.
        /// </summary>
        public System.Random randMidAttack = new Random();
        /// <summary>
        /// -1 lies outside every list index, so it cannot match any valid choice before one is
        /// stored.
        /// </summary>
        public int iLatestMagicChoice = -1;
        /// <summary>
        /// 17 entries climb from 0 to a peak of 5 and fall back to 0. Because the first and last
        /// entries are both 0, stepping through in order and wrapping around gives a loop with no
        /// jump between end and start.
        /// </summary>
        List<int> liIdleGupp = new List<int> { 0, 1, 1, 2, 3, 4, 4, 5, 5, 4, 4, 3, 2, 1, 1, 0, 0 };
        public List<CaptainBonesAI.Action> lenImmediateActionQueue = new List<CaptainBonesAI.Action>();
		public System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2> lv2GhostSummonsRemaining = new List<Vector2>();

		private int iMolotovsSpawned = 0;
		private int iSpawnBubbleInMidAttack = 0;
		private int iStuffSpawnedThisRow = 0;
		public System.Random randGhostSkullParty;

		/// <summary>
		/// Maps a ushort key to a list of Vector2 offsets; only keys 0 and 1 are filled, both in
		/// the constructor.
		/// </summary>
		public Dictionary<ushort, List<Vector2>> dilv2HatOffsets = new Dictionary<ushort, List<Vector2>>();
        /// <summary>
        /// Each inner list is one ordered sequence of actions, so these three fields hold whole
        /// patterns rather than single actions.
        /// </summary>
        public List<List<CaptainBonesAI.Action>> llenFirstRoundActions = new List<List<CaptainBonesAI.Action>>();
        public List<List<CaptainBonesAI.Action>> llenSecondRoundActions = new List<List<CaptainBonesAI.Action>>();
        public List<List<CaptainBonesAI.Action>> llenMeleeActions = new List<List<CaptainBonesAI.Action>>();

        private ushort iMidAttackBubbleSpellIDStart = 0;

		public int iTopSkullsInRealWorld;
		public int iBotSkullsInRealWorld;

        public List<int> liUsedOfFirst = new List<int>();
        public List<int> liUsedOfSecond = new List<int>();
        public List<int> liUsedOfMelee = new List<int>();
        public int iPatternsDone;
        public int iSpellChosen;

        public bool bHeadSeparated;
        public int iSubtleMovementCounter;
        public bool bHarassOnly;
        public bool bStandWithSheet;
        public bool bBarCutscene;
        public int iSheetCutsceneCounter;
        public bool bCurseCutscene;

        public int iPatternsWithoutMelee;
		public CaptainBonesAI(Enemy xEnemy)
		{
			this.xOwner = xEnemy;
			// In RogueLike mode the aggro distance goes from the default 200 to 1000, five times
			// as far.
			if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
			{
				fAggroDistance = 1000f;
			}
            // Keys 0 and 1 each get 18 copies of (27, 6), so both tables are identical and every
            // entry is the same offset.
            dilv2HatOffsets[0] = new List<Vector2>() { new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6) };
            dilv2HatOffsets[1] = new List<Vector2>() { new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6), new Vector2(27, 6) };
		}
	}
}
