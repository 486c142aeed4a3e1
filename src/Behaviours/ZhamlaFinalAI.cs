/*
 * Holds the state and setup for a boss enemy behaviour, as one part of a partial class. The
 * constructor stores the owning enemy and may widen the aggro range. OnCreation then builds a
 * hidden target indicator effect and calls FillActionGroups. It also registers a render component
 * that draws through RenderInfernoWindBackground, and loads an action list from a file only when a
 * release debug flag is set. FillActionGroups fills a dictionary of action group definitions and
 * three phase pools, where each pool is an ordered list of actions. Many pool list instances are
 * shared between phases, so changing one pool's contents changes it in every phase that holds it.
 */
using System;
using System.Collections.Generic;
using SoG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG.Networking;

namespace Behaviours
{
    public partial class ZhamlaFinalAI : EnemyBehaviour
    {
        public int iCounter;
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Computed on every read from the current difficulty, so a change to CAS.DifficultySetting
        /// takes effect at once. Difficulty 0 or any negative value gives 0.4, and 1 or above gives
        /// 0.65.
        /// </summary>
        public float ArmorPenetration
        {
            get 
            {
                if (CAS.DifficultySetting <= 0) { return 0.4f; }
                return 0.65f;
            }
        }
        private bool bGonnaDie;
        private SortedAnimated xSpinEffect;
        public SortedAnimated xTargetIndicator;

        private int iCurrentSpeed;
        /// <summary>
        /// Starts at 200 and is raised to 1000 by the constructor in RogueLike mode. It is public,
        /// so other code can still change it after construction.
        /// </summary>
        public float fAggroDistance = 200f;

        /// <summary>
        /// Two counters share one declaration, and the previous slot starts at -1 rather than the
        /// default 0.
        /// </summary>
        private int iIceWindDuringSummonPhaseCounter = 0, iIceWindDuringSummonPhasePreviousSlot = -1;
        private _EnemySpells_WinterElderIceWind xCurrentWind;

        private List<Action> lenActionsFromTool;

        private SortedAnimated xShieldCopy;

        //Behaviour Variables
        public AttackPhase xSwordAttackPhase;
        public ushort iBulletHellSpellID;

        //Jumpvars
        public PlayerEntity xTargetForJump;
        public byte byDirectionTowardsJumpTarget;
        public Vector2 v2JumpStartLocation;
        public Vector2 v2FinalJumpTarget;
        public bool bGottenTrueFinalJumpTargetAsClient = true;

        private int iExtraClonesDuringSideSwordDash;

        public int iLightningCreationSeed;
        public ushort iLightningStartID;
        public int iLightningToCreate;
        /// <summary>
        /// Created empty at construction, so this list is not null before anything adds to it.
        /// </summary>
        private List<HelixLightning> lxHelixLightnings = new List<HelixLightning>();

        //Toss vars
        public ushort iSwordThrowSpellID;
        public _EnemySpells_ZhamlaSwordThrow xThrownSword;
        public SortedAnimated xMarkForSwordThrow;
        public Vector2 v2SwordThrowPos;

        public int iHealCooldown;
        public bool bBraceletIsOn = true;

        //Server
        public int iWorstNetworkDelay;

        //Client
        private int iHelixLightningDelayCompensation;

        /// <summary>
        /// Both generators are declared without an initializer, so they stay null until some code
        /// assigns them.
        /// </summary>
        public System.Random randBulletHell;
        public System.Random randScreenWideFireBloom;

        /// <summary>
        /// Values are stored as object, so a reader must cast each entry back to its real type.
        /// Indexer writes replace the value held under an existing key.
        /// </summary>
        public Dictionary<string, object> dsoVariables = new Dictionary<string, object>();

        public Vector2 v2TargetTeleportLocation;

        private Vector2 v2DeathPushDir = Vector2.Zero;
        private Dictionary<byte, SortedAnimated> dbyxZhamlaEliteEchoClones = new Dictionary<byte, SortedAnimated>();
        private List<byte> lbyZhamlaEliteCloneDirs = new List<byte>();

        public ushort iThornSpawnStartID;
        public List<Vector2> lv2ThornsGonnaSpawn = new List<Vector2>();
        public List<int> liThornSpawnDelays = new List<int>();
        public int iThornsGonnaSpawnCounter;
        public int iHealEffectCounter;

        public bool bItIsRaining;

        public int iLightningFiestasLeft;
        public int iCountdownBetweenLightningFiestas;
        public int iCountDownUntilLightningSound;

        /// <summary>
        /// A reference field with no initializer, so it is null until a cue is assigned.
        /// </summary>
        public SoG.SoundSystem.CueWrapper cueHealingSequenceSound;

        public string sSubAction = "";

        public _EnemySpells_GigaEarthSpike xLatestGigaEarthSpike;
        public int iFireWindDirection = 0;
        public System.Random randFireWind;
        public List<InfernoWindBackgroundPiece> lxInfernoWindBackgroundPieces = new List<InfernoWindBackgroundPiece>();
        public DelegateRenderComponent rcInfernoAddition;
        public Texture2D txInfernoWindBkgVer;

        private List<int> liForbiddenActionPools = new List<int>();

        private int iAdditionalEarthSpikesNextSummon = 0;

        private int iCleanUpAfterInfernoIn;

        public Action enCurrentAction;
        private int iExtraHelixLightnings;
        private bool bThornSpawnMadeEarthSpikeSound;
        private int iThornSpawnSoundDelay;
        public ZhamlaBraazletAI xBraazletAI;
        private bool bCrashDownAfterSummon;
        private byte byRealClone;
        private int iCloneSlashesToDo;
        private Action enClientNextDummyAction_Wait;
        private Action enClientNextDummyAction_NonWait;
        public int iBulletHellStage = 0;

        public StaticRenderComponent rcShadow;
        private bool bSummonPhaseEntered;

        /// <summary>
        /// Each outer list holds pools for one phase, and each inner list is an ordered run of
        /// actions. After one FillActionGroups call, phase 1 holds 18 pools, phase 2 holds 22 and
        /// phase 3 holds 25. Their order follows the Add calls, so a given pool can sit at a
        /// different index in each phase.
        /// </summary>
        public List<List<Action>> llenActionPoolPhase01 = new List<List<Action>>();
        public List<List<Action>> llenActionPoolPhase02 = new List<List<Action>>();
        public List<List<Action>> llenActionPoolPhase03 = new List<List<Action>>();
        public List<Action> lenActionQueue = new List<Action>();
        /// <summary>
        /// Starts as NormalAttack until other code assigns it.
        /// </summary>
        public Action enMetaAction = Action.NormalAttack;
        /// <summary>
        /// Filled by FillActionGroups through indexer assignment, so one entry exists per group
        /// key. A repeated fill replaces the entries instead of adding to them.
        /// </summary>
        public Dictionary<ActionGroup, ActionGroupDefinition> denxActionGroupDefinitions = new Dictionary<ActionGroup, ActionGroupDefinition>();
        public List<ActionGroup> lenPhase01ActionGroups = new List<ActionGroup>();
        public List<ActionGroup> lenPhase02ActionGroups = new List<ActionGroup>();
        public List<ActionGroup> lenPhase03ActionGroups = new List<ActionGroup>();

        /// <summary>
        /// The constructor only stores the owner and sets the aggro range. Effects, pools and
        /// render components are built later in OnCreation, so they are still null or empty right
        /// after construction.
        /// </summary>
        public ZhamlaFinalAI(Enemy xEnemy)
        {
            this.xOwner = xEnemy;
            // In RogueLike mode the aggro distance goes from its default of 200 to 1000. Every
            // other mode keeps 200.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike) { this.fAggroDistance = 1000f; }
        }

        /// <summary>
        /// The four dictionary entries use key assignment and are replaced on a second call. The
        /// pool lists, by contrast, are appended with Add, so calling this method twice would
        /// double every phase pool's count: phase 1 would go from 18 to 36.
        /// </summary>
        public void FillActionGroups()
        {
            // Each definition gets one action list, then two lists of action groups, then a bool
            // and an int. This entry's first group list includes DoubleScreenDash, its own key.
            // The IceJump definition likewise names IceJump.
            denxActionGroupDefinitions[ActionGroup.DoubleScreenDash] = new ActionGroupDefinition(new List<Action>() {
                Action.Summon_Turret,
                Action.Action_MeteorShower
            }, new List<ActionGroup>() { ActionGroup.CloudSingleSwing, ActionGroup.DashThrowDash, ActionGroup.DoubleScreenDash, ActionGroup.FrostySmashAndSpaceJump}, new List<ActionGroup>() {
                ActionGroup.Finisher_SpaceJump
            }, true, 1);

            // FrostSnowBlast, CloudLightningSeq and CloudLightningSeq_Long each pass IceJump as
            // the single group in their first group list. They also pass the same two finisher
            // groups as this entry.
            denxActionGroupDefinitions[ActionGroup.IceJump] = new ActionGroupDefinition(new List<Action>() {
                Action.LightningSwingSingle,
                Action.DashErraticMoves,
                Action.LightningSwingSingle
            }, new List<ActionGroup>() { ActionGroup.IceJump }, new List<ActionGroup>() {
                ActionGroup.Finisher_UltraSpinSwing,
                ActionGroup.Finisher_SpaceJump
            }, true, 1);

            denxActionGroupDefinitions[ActionGroup.FrostSnowBlast] = new ActionGroupDefinition(new List<Action>() {
                Action.LightningSwingSingle,
                Action.frost_snow_blast
            }, new List<ActionGroup>() { ActionGroup.IceJump }, new List<ActionGroup>() {
                ActionGroup.Finisher_UltraSpinSwing,
                ActionGroup.Finisher_SpaceJump
            }, true, 1);

            denxActionGroupDefinitions[ActionGroup.CloudLightningSeq] = new ActionGroupDefinition(new List<Action>() {
                Action.Summon_Thorns_earth_spike,
                Action.LightningSwingDouble,
                Action.Summon_Parabolic_Barrage,
                Action.LightningSwingDouble,
                Action.Dash_Away_From_Player
            }, new List<ActionGroup>() { ActionGroup.IceJump }, new List<ActionGroup>() {
                ActionGroup.Finisher_UltraSpinSwing,
                ActionGroup.Finisher_SpaceJump
            }, true, 1);

            denxActionGroupDefinitions[ActionGroup.CloudLightningSeq_Long] = new ActionGroupDefinition(new List<Action>() {
                Action.Summon_Thorns_earth_spike,
                Action.LightningSwingDouble,
                Action.Summon_Parabolic_Barrage,
                Action.Summon_Turret,
                Action.LightningSwingDouble,
                Action.Summon_Parabolic_Barrage,
                Action.LightningSwingDouble,
                Action.LightningSwingSingle
            }, new List<ActionGroup>() { ActionGroup.IceJump }, new List<ActionGroup>() {
                ActionGroup.Finisher_UltraSpinSwing,
                ActionGroup.Finisher_SpaceJump
            }, true, 1);

            // lenPool is reused as a variable, but each assignment creates a new List. Adding a
            // pool and then reassigning lenPool leaves the added list unchanged. This first pool
            // goes only to phase 3.
            List<Action> lenPool = new List<Action> { Action.Summon_Turret };
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.Summon_PumpkinAttack };
            llenActionPoolPhase03.Add(lenPool);

            // Three actions in a fixed order. Because the same instance is stored in the outer
            // list, later edits to this list would show in phase 3.
            lenPool = new List<Action> { Action.LightningSwingDouble, Action.Summon_Thorns_earth_spike, Action.Dash_Towards_Player_Mid };
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.LightningSwingSingle, Action.frost_snow_blast, Action.Summon_HelixLightning, Action.LightningSwingDouble, Action.Summon_Parabolic_Barrage, Action.Summon_Thorns_earth_spike, Action.Dash_Towards_Player_Mid, Action.Action_MeteorShower, Action.Summon_FirePillars, Action.Summon_Pecking_Fireworm, Action.pecking_fireworm_straight_line, Action.Summon_HoverBombard };
            llenActionPoolPhase03.Add(lenPool);

            // This pool is added only to phase 1, so its speed and attack-set actions appear
            // nowhere in phases 2 or 3.
            lenPool = new List<Action> { Action.Action_ExplodeAtPlayer_FirstPositionTracking, Action.SelfSpeedIncrease4f, Action.SetAllAttacksToRetail, Action.SetAllAttacksToWinter, Action.SelfSpeedDecrease2f, Action.SetAllAttacksToGrey, Action.Explode_At_Randomly_Targeted_Slowpoke, Action.Camera_Shake_Gigantic, Action.Action_AimedExplode };
            llenActionPoolPhase01.Add(lenPool);

            // This one list instance goes into both phase 2 and phase 3. Editing it through either
            // phase's pool changes it for both. Dash_Tangent_To_Player_Left and
            // Action_MeteorShower each appear twice in it.
            lenPool = new List<Action> { Action.Dash_Tangent_To_Player_Left, Action.Dash_Towards_Player_Mid, Action.Summon_FirePillars, Action.Action_MeteorShower, Action.Dash_Tangent_To_Player_Left, Action.Dash_Tangent_To_Player_Right, Action.Dash_Towards_Player_Wide, Action.Action_MeteorShower };
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.Action_TripleSlowBlast };
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.Dash_Tangent_To_Player_Left, Action.Dash_Away_From_Player };
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            // Repeated entries such as the two BounceLine1 actions are kept as separate list
            // items, in this order.
            lenPool = new List<Action> { Action.BounceLine1, Action.BounceLine1, Action.BounceLine2, Action.Dash_Tangent_To_Player_Left, Action.Dash_Towards_Player_Mid, Action.Summon_HoverBombard, Action.HexedCoffinSpell };
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            // Shared by all three phases. It is the second pool in phase 1, the fifth in phase 2
            // and the ninth in phase 3, which shows how index positions differ between phases.
            lenPool = new List<Action> { Action.Action_ForceField, Action.LightningSwingSingle, Action.frost_snow_blast, Action.Summon_HelixLightning, Action.LightningSwingDouble, Action.Summon_Parabolic_Barrage, Action.Action_MeteorShower, Action.Action_MeteorShower, Action.Summon_Pecking_Fireworm, Action.Summon_Parabolic_Barrage, Action.pecking_fireworm_straight_line, Action.Summon_HoverBombard, Action.HexedCoffinSpell };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            // A pool of a single action. Pools here range from one action up to thirteen.
            lenPool = new List<Action> { Action.Summon_BarrierWave };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.Action_ForceField, Action.Action_SlowBlast_Self, Action.Dash_Tangent_To_Player_Right, Action.Dash_Tangent_AroundPlayer, Action.Dash_Tangent_AroundPlayer, Action.Dash_Towards_Player_Wide, Action.Dash_Away_From_Player };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.Action_SlowBlast_Self };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.SelfSpeedIncrease2f };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.SelfSpeedIncrease3f };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.SelfSpeedIncrease1f };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.Dash_Towards_Player_Wide, Action.Action_ClimaxBlast_Self };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            // Added to phases 1 and 2 but not to phase 3.
            lenPool = new List<Action> { Action.Action_MeteorShower, Action.Summon_Pecking_Fireworm, Action.Summon_FirePillars, Action.Summon_Parabolic_Barrage, Action.LightningSwingDouble, Action.SelfSpeedIncrease2f, Action.Action_MeteorShower, Action.Action_MeteorShower };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);

            lenPool = new List<Action> { Action.Action_MeteorShower, Action.Summon_Pecking_Fireworm, Action.Summon_FirePillars, Action.Summon_FirePillars, Action.Summon_FirePillars, Action.Action_MeteorShower };
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.Action_ForceField, Action.LightningSwingDouble, Action.Summon_Pecking_Fireworm, Action.Action_MeteorShower, Action.Summon_Pecking_Fireworm, Action.Action_MeteorShower, Action.Dash_Towards_Player_Mid, Action.Summon_Parabolic_Barrage, Action.pecking_fireworm_straight_line, Action.Summon_HoverBombard };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);

            lenPool = new List<Action> { Action.LightningSwingSingle, Action.frost_snow_blast, Action.Summon_HelixLightning, Action.Summon_Pecking_Fireworm, Action.Action_MeteorShower, Action.Action_MeteorShower };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.Action_Delay1Sec };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.Action_MeteorShower, Action.Summon_Pecking_Fireworm, Action.Action_MeteorShower, Action.Summon_Pecking_Fireworm, Action.Action_MeteorShower, Action.Summon_Pecking_Fireworm, Action.Action_MeteorShower };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            // This pool and the next are added only to phase 3, along with the pool at the
            // SpamDashAttack3 line that follows.
            lenPool = new List<Action> { Action.Action_MeteorShower, Action.Summon_Pecking_Fireworm, Action.Summon_Parabolic_Barrage, Action.Summon_Thorns_earth_spike, Action.Summon_Parabolic_Barrage, Action.Action_MeteorShower };
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.Dash_Away_From_Player, Action.Summon_Parabolic_Barrage, Action.Summon_Thorns_earth_spike, Action.Summon_Pecking_Fireworm, Action.Action_MeteorShower };
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.pecking_fireworm_straight_line, Action.Summon_HoverBombard, Action.HexedCoffinSpell, Action.Summon_HoverBombard, Action.HexedCoffinSpell };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.SpamDashAttack3, Action.LightningSwingDouble, Action.Action_MeteorShower, Action.Summon_FirePillars, Action.Action_MeteorShower, Action.Summon_Parabolic_Barrage, Action.Dash_Away_From_Player };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);
            llenActionPoolPhase03.Add(lenPool);

            lenPool = new List<Action> { Action.SpamDashAttack3, Action.LightningSwingDouble, Action.Summon_Thorns_earth_spike, Action.LightningSwingDouble, Action.pecking_fireworm_straight_line, Action.Summon_HoverBombard };
            llenActionPoolPhase03.Add(lenPool);

            // Added to phases 1 and 2 only. Six of its nine entries are Action_Explode.
            lenPool = new List<Action> { Action.Action_Explode, Action.LightningSwingSingle, Action.Action_Explode, Action.Action_Explode, Action.frost_snow_blast, Action.Action_Explode, Action.Action_Explode, Action.Action_Explode, Action.frost_snow_blast };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);

            // This is the last pool added. It goes to phases 1 and 2, leaving each of them with
            // its final count of 18 and 22 pools.
            lenPool = new List<Action> { Action.SelfSpeedIncrease2f, Action.BounceLine1, Action.BounceLine2, Action.Dash_Towards_Player_Mid, Action.Action_MeteorShower, Action.Summon_FirePillars, Action.Summon_Pecking_Fireworm, Action.LightningSwingSingle, Action.Summon_HelixLightning };
            llenActionPoolPhase01.Add(lenPool);
            llenActionPoolPhase02.Add(lenPool);
        }

        /// <summary>
        /// The indicator is created first, then the pools are filled, and then the inferno render
        /// component is registered. The optional pattern file load comes last, so
        /// lenActionsFromTool stays null unless the debug flag is set.
        /// </summary>
        public override void OnCreation()
        {
            // The indicator effect has a single animation, stored under key 0 and set to loop.
            Dictionary<ushort, Animation> dicAnimations = new Dictionary<ushort, Animation>();
            dicAnimations[0] = new Animation(0, 2, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Zhamla/Indicator"), new Vector2(7f, 0f), 4, 1, 15, 34, 0, 0, 11, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction[0]);
            // _EffectMaster_AddEffect returns the SortedAnimated it was given, and the behaviour
            // keeps that reference to drive the indicator later.
            this.xTargetIndicator = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(Vector2.Zero, 0, dicAnimations));
            // Alpha 0 keeps the indicator invisible when it is created, although it exists and is
            // registered.
            this.xTargetIndicator.xRenderComponent.fAlpha = 0f;
            this.xTargetIndicator.bDestroyAtEnd = false;
            this.xTargetIndicator.xRenderComponent.fVirtualHeight = 100f;
            // On a network client the indicator's render component is unregistered. Clients keep
            // the effect object but do not draw it through that component, while other roles keep
            // it registered.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) { this.xTargetIndicator.xRenderComponent.Unregister(); }

            // The pools and definitions are built here rather than in the constructor. Running
            // OnCreation more than once would therefore append more phase pools.
            FillActionGroups();

            // The component's drawing goes through RenderInfernoWindBackground, which shares this
            // instance's fields such as lxInfernoWindBackgroundPieces and txInfernoWindBkgVer.
            this.rcInfernoAddition = new DelegateRenderComponent(RenderInfernoWindBackground);
            Program.game.xRenderMaster.RegisterSortedRenderComponent(rcInfernoAddition);
            // The transform is assigned after registration, at the origin.
            this.rcInfernoAddition.xTransform = new TransformComponent(new Vector2(0f, 0f));
            this.txInfernoWindBkgVer = CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Special/Dragon/Fire/FireBehindA");

            // The path only runs when the release debug flag "patterntool" is set. Without the
            // flag, lenActionsFromTool is never assigned here.
            if (CAS.IsDebugFlagSet_Release("patterntool") == true)
            {
                // A verbatim string, so the backslashes are literal path separators. The path is
                // relative and resolves against the process working directory.
                string filename = @"..\Toolts typ lol\ZhamlaPatterns\output.txt";
                // Assigns whatever LoadActionsFromFile returns, replacing any earlier value of
                // lenActionsFromTool.
                this.lenActionsFromTool = this.LoadActionsFromFile(filename);
            }
        }
    }
}
