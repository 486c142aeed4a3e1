using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using static SoG.Utility;
using Watchers;


namespace Behaviours
{
    public partial class ElmevoAI
        : EnemyBehaviour
    {
        /// <summary>
        /// Lock point for the sky-high crash-down attack, as a count of updates.
        /// </summary>
        public const int SKYHIGH_CRASHDOWN_LOCK_AT = 140;
        public int iCounter;

        private bool bGonnaDie;

		    /// <summary>
		    /// The current speed is kept as a whole number.
		    /// </summary>
		    private int iCurrentSpeed;
		    /// <summary>
		    /// Custom action coming sometime
		    /// </summary>
		    public int iForceActionIn;
		    /// <summary>
		    /// Distance from player at which the the custom action will trigger
		    /// </summary>
		    public float fForceActionAtDistance;

		    public int iMetaCounter;

    		public int iRemoveAPIn;

		    /// <summary>
		    /// Turn on the shield after this amount
		    /// </summary>
    		public int iRegisterAPIn;

            /// <summary>
            /// Used to process moving in relation to 1-2 frames of lag
            /// </summary>
            public int iClientGhostMovement_Counter = 0;

            /// <summary>
            /// Used to process moving in relation to 1-2 frames of lag
            /// </summary>
            public Vector2 v2ClientGhostMovement_SourceOffset = Vector2.Zero;

            /// <summary>
            /// Phases are counted from 1, matching the three phase action group pools below.
            /// </summary>
            public int iCurrentPhase = 1;

          

            
            public List<ElmevoHandAI> lxHandsALL = new List<ElmevoHandAI>();
            public List<ElmevoHandAI> lxHandsLeft = new List<ElmevoHandAI>();
            public List<ElmevoHandAI> lxHandsRight = new List<ElmevoHandAI>();
            public List<Enemy> lxSpawnedAdds = new List<Enemy>();
            public List<SpawnEnemyUsingFlyingFortressEffect> lxAddsToSpawn = new List<SpawnEnemyUsingFlyingFortressEffect>();
            /// <summary>
            /// Reaches zero only when both lists are empty.
            /// </summary>
            public int NumberOfAddsLeft
            {
                get
                {
                    // Counts both live adds and adds still waiting on their spawn effect, so a
                    // wave that has been queued but not yet spawned still keeps this above zero.
                    return lxSpawnedAdds.Count + lxAddsToSpawn.Count;
                }
            }
            public BishopAI xBishopRuler;

            public int iWorstNetworkDelay;

            public WorldActor xCounterStrikeTarget;
            /// <summary>
            /// Spell instances kept here are meant to be ones that may not set off a
            /// counter-strike.
            /// </summary>
            private List<ISpellInstance> lxStuffThatCantTriggerCounterStrike = new List<ISpellInstance>();
            private byte byCounterStrikeDir;
            private bool bCounterstrikeHit;


            private Vector2 v2RandMoveDir = Vector2.Zero;

            /// <summary>
            /// The fight starts idle in Chillin until an action is taken from the queues.
            /// </summary>
            public Action enCurrentAction = Action.Chillin;
            public string sSubAction = "";
            public Action enCurrentMetaAction;
            public List<_Effect_MovingAnimated> lxEffectsPostEnd = new List<_Effect_MovingAnimated>();


            /// <summary>
            /// 
            /// Action to start off if fight if left empty
            /// </summary>
            public List<ActionGroup> lenPhase1ActionGroupPool = new List<ActionGroup>();
            /// <summary>
            /// 
            /// Action to swap to at 2/3 health
            /// </summary>
            public List<ActionGroup> lenPhase2ActionGroupPool = new List<ActionGroup>();
            /// <summary>
            /// 
            /// Action to swap to at 1/3 health
            /// </summary>
            public List<ActionGroup> lenPhase3ActionGroupPool = new List<ActionGroup>();

            /// <summary>
            /// 
            /// Map each group to their actions in sequential order
            /// </summary>
            public Dictionary<ActionGroup, List<Action>> denlenActionGroupCodex = new Dictionary<ActionGroup, List<Action>>();

            /// <summary>
            /// 
            /// Queues up action groups to determine wither to activate
            /// </summary>
            public List<ActionGroup> lenActionGroupQueue = new List<ActionGroup>();

            /// <summary>
            /// 
            /// Queues up any meta actions ahead of normal rotation
            /// </summary>
            public List<Action> lenMetaActionQueue = new List<Action>();

            /// <summary>
            /// 
            /// Queues up individual actions to determine wither to action
            /// </summary>
            public List<Action> lenActionQueue = new List<Action>();
            /// <summary>
            /// Also starts as Chillin, which reads as no action queued.
            /// </summary>
            public Action enQueuedAction = Action.Chillin;

            public NPC xSecondGoddess;
            public bool bSecondGoddessActive;

            public Vector2 v2RunTarget = Vector2.Zero;

            /// <summary>
            /// 
            /// Used to include a variaty of helpful variables
            /// Example:
            ///         >  xVariables["varialbe"] = variable;
            /// </summary>
            public VariableHolder xVariables = new VariableHolder();

            public Color colLaserEdges;
            public Color colLaserCenter;

            /// <summary>
            /// This flags if the boss should switch targets
            /// Issue is that boss gets locked onto a target and wont swap
            /// even if another target is better positioned
            /// </summary>
            public bool bSwitchTargetAtNextOpportunity;

            public ElmevoAI(Enemy xEnemy)
            {
                // xOwner is set before anything else so the rest of the behaviour can reach the
                // enemy it drives.
                xOwner = xEnemy;
                // The wider aggro range applies only in roguelike mode; other modes keep the range
                // inherited from EnemyBehaviour.
                if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                {
                    fAggroDistance = 1000f;
                }
                // Default air-dash positions, held as plain ints in the order 180, 240, 295.
                List<int> liAirDashPositions = new List<int> { 180, 240, 295 };
                // Sets the default only when no list is stored yet, so a value already in
                // xVariables is left as it is.
                if (!xVariables.ContainsKey("AirDashPosList"))
                {
                    xVariables["AirDashPosList"] = liAirDashPositions;
                }
            }

    }
}
