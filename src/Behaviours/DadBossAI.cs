/*
 * Holds the state of the DadBossAI enemy behaviour and its constructor. The state covers the
 * current action and sub-action, per-attack state counters, lists of active fires and ices, and
 * five artifact sprites with shadows and watchers. It also covers blade sound loops and client
 * delay values. The constructor ties the behaviour to its enemy and widens aggro range only in the
 * RogueLike game mode.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using SoG;

namespace Behaviours
{
    public partial class DadBossAI : EnemyBehaviour
    {
        /// <summary>
        /// Starts as the zero vector, so it gives no direction until something assigns one.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;

        private bool bBackFromAction = true;

        public Action enCurrentAction = Action.Chillin;
        public string sSubAction = "";

        public int iCounter;

        public List<SortedAnimated> lxGroundFires = new List<SortedAnimated>();

        public float fPassiveSpeedMod = 1.0f;

        public List<_EnemySpells_ZhamlaMeteorInstance.Dependencies> lxActiveFires = new List<_EnemySpells_ZhamlaMeteorInstance.Dependencies>();

        public List<IceDependency> lxActiveIces = new List<IceDependency>();

        public SortedAnimated xArtifact_Crown;
        public SortedAnimated xArtifact_Gauntlet;
        public SortedAnimated xArtifact_Amulet;
        public SortedAnimated xArtifact_Sword;
        public SortedAnimated xArtifact_Bracelet;

        public StaticRenderComponent rcAmaletShadow;
        public StaticRenderComponent rcCrownShadow;
        public StaticRenderComponent rcGaantletShadow;
        public StaticRenderComponent rcBraazletShadow;
        public StaticRenderComponent rcBrandShadow;

        public Watchers.DadArtifactWatcher xCrownFlyW;
        public Watchers.DadArtifactWatcher xBraazletFlyW;
        public Watchers.DadArtifactWatcher xAmaletFlyW;
        public Watchers.DadArtifactWatcher xGaantletFlyW;
        public Watchers.DadArtifactWatcher xBrandFlyW;

        public Vector2 v2DeathTeleportLandPosition = Vector2.Zero;

        public int iSubtleMovementCounter = 0;

        public int iBlockChangeInPassiveTargetForClient = 0;

        /// <summary>
        /// Values are stored as Object under string keys, so each reader must cast to the type that
        /// was stored.
        /// </summary>
        public Dictionary<String, Object> dsoVariables = new Dictionary<String, Object>();

        public SoundSystem.CueWrapper cueElectricBladeLoop;
        public SoundSystem.CueWrapper cueNormalBladeLoop;

        public Watchers.RenderComponentAirFloatBasedOnFrame xDadFloatW;

        public bool bSwordThrown = false;
        private int iChoicesSinceMeteor = 0;
        private int iChoicesSinceFireBlade = 0;

        List<int> liSaidOfLastBubbles = new List<int>();
        int iThingsSaid = 0;

        private int iHitsDuringIntro = 0;
        private int iIntroHitCooldown = 0;
        private int iGetHitGruntCooldown = 0;

        /// <summary>
        /// Starts at 5000 rather than zero.
        /// </summary>
        int iTimeSinceLastBubble = 5000;

        #region Attack Counters

        #region GuardianSword Attack
        /// <summary>
        /// Each attack keeps its own state and counter pair, all starting at zero.
        /// </summary>
        public int iSwordSpinState = 0;
        public int iSwordSpinCounter = 0;

        bool bGonnaDie = false;

        bool bKillWhenIdle = false;

        #endregion
        #region AmuletBullet Attack
        public int iAmuletBulletState = 0;
        public int iAmuletBulletCounter = 0;
        #endregion
        #region DemonGauntlet Attack
        public int iGauntletState = 0;
        public int iGauntletCounter = 0;
        #endregion

        #endregion
        public int iMainState = 0;
        public int iMainSubState = 0;


        private int iNumberOfChoicesDone = 0;

        public int iAnimationSwitchDelay = 0;

        /// <summary>
        /// Has no initializer, so C# starts it at zero, as with the other unassigned int fields
        /// here.
        /// </summary>
        private int iClientDelayCompensation_MovementOnly;
        private int iSpellCastEffectCounter;

        public Vector2 v2PassiveTargetPos;

        /// <summary>
        /// Sword, Amalet and Gauntlet each get a delay-to-cover count and an in-extra-update flag.
        /// These start at zero and false by C# defaults.
        /// </summary>
        public int iClientDelayToCover_Sword;
        public bool bInExtraUpdate_Sword;
        public int iClientDelayToCover_Amalet;
        public bool bInExtraUpdate_Amalet;
        public int iClientDelayToCover_Gauntlet;
        public bool bInExtraUpdate_Gauntlet;

        /// <summary>
        /// Sets xOwner before anything else, so the game mode check below runs on a behaviour
        /// already bound to its enemy.
        /// </summary>
        public DadBossAI(Enemy xEnemy)
        {
            xOwner = xEnemy;

            // In any other game mode, fAggroDistance keeps the value it already holds from
            // EnemyBehaviour.
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
                fAggroDistance = 1000;
        }

        int iCurrentSpeed = 0;

        int iWorstNetworkDelay;

        int iNumberOfOpeningsHad = 0;
    }
}
