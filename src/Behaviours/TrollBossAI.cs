using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoG;
using Bagmen;

namespace Behaviours
{
    public class TrollBossAI : EnemyBehaviour
    {
        /// <summary>
        /// Starts at 200, is raised to 1000 by the constructor in RogueLike mode and by
        /// MakeAgressive, and is raised to at least 500 whenever the boss is hit.
        /// </summary>
        public float fAggroDistance = 200;
        /// <summary>
        /// Frame counter for the current state. OnUpdate adds one before any state logic runs, and
        /// most state changes reset it to 0. Some transitions instead set it to a positive value to
        /// shorten the next 120-frame idle wait, or to a negative value to lengthen it.
        /// </summary>
        public int iCounter;
        /// <summary>
        /// Set once by Kill. From then on OnUpdate only runs the death walk and the delayed defeat
        /// handling, and any further call to Kill returns at once.
        /// </summary>
        private bool bGonnaDie = false;
        private int iCurrentSpeed;
        /// <summary>
        /// Per-frame displacement added to the position in the InAir and Landing states. The
        /// take-off callback computes it and each air action reshapes it. GoingForNormalAttack also
        /// reuses it as the unit walk direction.
        /// </summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        public Action enCurrentAction = Action.Chillin;
        /// <summary>
        /// Chosen before the jump starts. The take-off callback reads it to pick a flight vector,
        /// the InAir branch reads it to pick spawn pattern and duration, and the Landing branch
        /// reads it to pick the counter offset at touchdown.
        /// </summary>
        public AirAction enAirAction = AirAction.Chillin;
        /// <summary>
        /// Destination of a flight. Network games also store the predicted jump-attack target here
        /// and send it to clients, so both sides aim at the same point.
        /// </summary>
        private Vector2 v2AmbientFlyTarget = new Vector2(0f, 1f);
        /// <summary>
        /// Seeded with a value the server draws and sends to clients in instructions 6 to 8. Both
        /// sides then get the same spore targets, offsets and spore colours, but only if every draw
        /// happens in the same order on each side.
        /// </summary>
        public Random randAirAttack;
        /// <summary>
        /// Next ID handed to a spawned spore spell. The server copies the global spell pool counter
        /// here and advances the pool by a fixed block (200, 50 or 15), so the range is reserved.
        /// Clients receive the start value and count up from it in the same way.
        /// </summary>
        public ushort iAirAttackSpellIDStart;
        /// <summary>
        /// Same scheme as the spell IDs, but for the enemies that mushroom spores later spawn. Each
        /// spore is given the next ID from this counter.
        /// </summary>
        public ushort iAirAttackEnemyIDStart;
        /// <summary>
        /// Number of InAir frames before a jump attack switches to Landing. It also sets the
        /// divisor of the take-off velocity, so the leap covers its distance in this time.
        /// </summary>
        private int iJumpAttackTime;
        /// <summary>
        /// Compared in GetAllAllowedActions against a threshold of 0 or 1 that depends on HP. While
        /// it stays at 0, the massed-shroom action is offered only below half HP.
        /// </summary>
        public int iMassaShroomSpawnTriggered = 0;
        /// <summary>
        /// Cleared by ChangeAction and carried in the action message. A value of "Wait" is cleared
        /// at the end of OnUpdate once iCounter is no longer negative.
        /// </summary>
        public string sSubAction = "";
        /// <summary>
        /// When set, the boss's 60th frame in the Dead state sends instruction 2 to this object
        /// instead of marking the owner defeated.
        /// </summary>
        public RemediBattleBagman xBattleBagman;
        /// <summary>
        /// Extra frames added to the slam timing of the dash strike and to the PreJumpStartup wait,
        /// so lagging clients receive the instruction before the visible action starts. Despite the
        /// name, the jump path reuses it.
        /// </summary>
        public int iExtraDelayOnSuperSonicDueToClient;

        /// <summary>
        /// Frames left before each action may be planned again. A key that is present means the
        /// action is blocked. Each live OnUpdate counts every entry down and removes it at zero.
        /// Shared-entry keys block a whole group of actions at once.
        /// </summary>
        private Dictionary<PlannableAction, int> deniActionCooldowns = new Dictionary<PlannableAction, int>();

        /// <summary>
        /// Actions the idle planner can reason about. The two SharedEntry values are only used as
        /// group cooldown keys and are never added to the allowed list. SuperSonicStrike is only
        /// substituted while a green potion is active.
        /// </summary>
        public enum PlannableAction
        {
            InstaJumpAttack,
            ExplodingSporeSpawn,
            AllFloatJumpsSharedEntry,
            ShroomSporeSpawn,
            MassaShroomSporeSpawn,
            NormalAttack,
            PotionRed_Health,
            PotionWhite_Chicken,
            PotionBlue_Attack,
            PotionGreen_Speed,
            Potion_SharedEntry,
            SuperSonicStrike,
        }

        /// <summary>
        /// Starts from every candidate and strips out those blocked by their own cooldown, their
        /// group cooldown or an HP-based quota. NormalAttack is added unconditionally and never
        /// removed, so the returned list always has at least one entry for the random pick in
        /// OnUpdate.
        /// </summary>
        public List<PlannableAction> GetAllAllowedActions()
        {
            List<PlannableAction> allowedactions = new List<PlannableAction>();

            allowedactions.Add(PlannableAction.InstaJumpAttack);
            allowedactions.Add(PlannableAction.ExplodingSporeSpawn);
            allowedactions.Add(PlannableAction.ShroomSporeSpawn);
            allowedactions.Add(PlannableAction.NormalAttack);
            allowedactions.Add(PlannableAction.MassaShroomSporeSpawn);
            allowedactions.Add(PlannableAction.PotionBlue_Attack);
            allowedactions.Add(PlannableAction.PotionGreen_Speed);
            // The chicken-swap potion is never offered in RogueLike mode.
            if(CAS.GameMode != StateMaster.GameModes.RogueLike)
            {
                allowedactions.Add(PlannableAction.PotionWhite_Chicken);
            }
            allowedactions.Add(PlannableAction.PotionRed_Health);

            // Both float-jump spore attacks are also blocked by the shared float-jump cooldown,
            // which every long flight sets on landing.
            if (deniActionCooldowns.ContainsKey(PlannableAction.ExplodingSporeSpawn) || deniActionCooldowns.ContainsKey(PlannableAction.AllFloatJumpsSharedEntry))
            {
                allowedactions.Remove(PlannableAction.ExplodingSporeSpawn);
            }
            if (deniActionCooldowns.ContainsKey(PlannableAction.ShroomSporeSpawn) || deniActionCooldowns.ContainsKey(PlannableAction.AllFloatJumpsSharedEntry))
            {
                allowedactions.Remove(PlannableAction.ShroomSporeSpawn);
            }

            // The threshold is 0 at or above half HP and 1 below it. With
            // iMassaShroomSpawnTriggered at 0, the check 0 >= 0 removes the action at high HP,
            // while 0 >= 1 fails and keeps it once HP drops below 50%.
            int iWhenAllowedToStartAttack = 0;
            if (xOwner.xBaseStats.HPAsPercentage < 0.5f) iWhenAllowedToStartAttack++;
            if (deniActionCooldowns.ContainsKey(PlannableAction.MassaShroomSporeSpawn) || deniActionCooldowns.ContainsKey(PlannableAction.AllFloatJumpsSharedEntry) || iMassaShroomSpawnTriggered >= iWhenAllowedToStartAttack)
            {
                allowedactions.Remove(PlannableAction.MassaShroomSporeSpawn);
            }
            // The jump attack has only its own cooldown, so a potion or float-jump cooldown does
            // not stop it.
            if (deniActionCooldowns.ContainsKey(PlannableAction.InstaJumpAttack))
            {
                allowedactions.Remove(PlannableAction.InstaJumpAttack);
            }
            if (deniActionCooldowns.ContainsKey(PlannableAction.PotionBlue_Attack) || deniActionCooldowns.ContainsKey(PlannableAction.Potion_SharedEntry))
            {
                allowedactions.Remove(PlannableAction.PotionBlue_Attack);
            }

            // Counts how many red potions the current HP allows in total. At 60% HP the value is
            // 1, because HP is under 0.75 but not under 0.3, so one heal is allowed. Below 30% it
            // becomes 2. Once iRedPotionsDunked reaches that number, red potions are no longer
            // offered.
            int iWhenAllowedToStartRedPotions = 0;
            if (xOwner.xBaseStats.HPAsPercentage < 0.75f) iWhenAllowedToStartRedPotions++;
            if (xOwner.xBaseStats.HPAsPercentage < 0.3f) iWhenAllowedToStartRedPotions++;

            if (deniActionCooldowns.ContainsKey(PlannableAction.PotionRed_Health) || deniActionCooldowns.ContainsKey(PlannableAction.Potion_SharedEntry) || iRedPotionsDunked >= iWhenAllowedToStartRedPotions)
            {
                allowedactions.Remove(PlannableAction.PotionRed_Health);
            }
            if (deniActionCooldowns.ContainsKey(PlannableAction.PotionGreen_Speed) || deniActionCooldowns.ContainsKey(PlannableAction.Potion_SharedEntry))
            {
                allowedactions.Remove(PlannableAction.PotionGreen_Speed);
            }
            // The chicken potion is only offered after at least two potions of any colour have
            // been drunk.
            if (deniActionCooldowns.ContainsKey(PlannableAction.PotionWhite_Chicken) || deniActionCooldowns.ContainsKey(PlannableAction.Potion_SharedEntry) || iPotionDrunkTotal < 2)
            {
                allowedactions.Remove(PlannableAction.PotionWhite_Chicken);
            }
            return allowedactions;
        }

        /// <summary>
        /// Sent over the network as its integer value by SendAction and read back with a cast, so
        /// reordering the members changes what clients receive.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            GoingForNormalAttack,
            NormalAttack,
            PreparingJumpAttack,
            PreJumpStartup,
            JumpStartup,
            InAir,
            Landing,
            LandedSoftly,
            TakingDamage,
            SuperSonicAttack_Dash,
            SuperSonicAttack_Slam,
            Chicken,
            PotionDrink,
            GoingForDeath,
            Dead
        }

        public enum AirAction
        {
            Chillin,
            JustLand,
            GoABitThenLand,
            GoToSpotDroppingShroomsThenLand,
            GoAroundDroppingShroomsThenLand,
            DropExplodingShitAllOverThePlaceThenLand,
            DropSHROOMSAllOverThePlaceThenLand,
            QuickFlyIntoAttackWhileDroppingExplodingSpores,
            JumpAttack
        }

        /// <summary>
        /// Binds the behaviour to its enemy. In RogueLike mode the aggro distance starts at 1000
        /// instead of 200.
        /// </summary>
        public TrollBossAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                this.fAggroDistance = 1000;
            }
        }
        /// <summary>
        /// Read by the landing callback. True turns touchdown into a slam attack; false gives a
        /// soft landing that returns to idle.
        /// </summary>
        public bool bLandInAttack;
        /// <summary>
        /// Consumed and cleared by the ground-impact callback, which then spawns the shockwave
        /// rings and enlarges the impact sprites.
        /// </summary>
        public bool bSpawnShockwavesOnAttackImpact;

        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        /// <summary>
        /// Runs only on the server or in a local game; clients get the outcome through instruction
        /// 0. Kill runs first so colliders, attacks and sync are stopped before the death placement
        /// is chosen.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2Attacker = Utility.Normalize(this.xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fKillForce = xKillingAP.xStats.fDamageModifier;
                if (fKillForce > 1.5f) fKillForce = 1.5f;
                v2Attacker *= fKillForce;

                this.Kill();
                // An empty rectangle means death may happen anywhere, so the boss keeps its
                // current facing and plays the death animation in place.
                if (this.recAllowedDeath != Rectangle.Empty)
                {
                    BoxCollider asBox = new BoxCollider(this.recAllowedDeath);
                    // Outside the allowed area, the nearest point of the rectangle becomes the
                    // walk target and facing follows the direction to it. OnUpdate then walks the
                    // body there one unit per frame.
                    if (!this.recAllowedDeath.Contains(Utility.Vector2ToPoint(this.xOwner.xTransform.v2Pos)))
                    {
                        this.v2DeathPositionTarget = asBox.GetClosestPoint(this.xOwner.xTransform.v2Pos);
                        this.byDeathDirection = Utility.ConvertV2DirectionToClosestAnimationDirection(Utility.Normalize(this.v2DeathPositionTarget - this.xOwner.xTransform.v2Pos));
                        this.enCurrentAction = Action.GoingForDeath;
                    }
                    else
                    {
                        // A zero target tells clients, through instruction 0, to skip the walk and
                        // go straight to Dead.
                        this.v2DeathPositionTarget = Vector2.Zero;
                        // Inside the area, direction 1 is used when the boss stands left of the
                        // rectangle's centre and 3 otherwise. This picks animation 50 or 51.
                        if( this.xOwner.xTransform.v2Pos.X < this.recAllowedDeath.Center.X)
                        {
                            this.byDeathDirection = 1;
                        }
                        else
                        {
                            this.byDeathDirection = 3;
                        }
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.byDeathDirection == 1 ? 50 : 51));
                        this.enCurrentAction = Action.Dead;
                    }
                }
                else
                {

                    this.byDeathDirection = this.xOwner.byAnimationDirection;
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.byDeathDirection == 1 ? 50 : 51));
                    this.enCurrentAction = Action.Dead;
                }
                // Restarts the counter so the Dead branch's frame-2 and frame-60 checks count from
                // this moment.
                this.iCounter = 0;
                // kill everything along me
                foreach (Enemy xItem in Program.game.dixEnemyList.Values)
                {
                    // The test uses a fixed band of absolute X coordinates, not the distance to
                    // the boss. Every other enemy whose X lies in that band takes 9999 damage.
                    if (xItem != this.xOwner && Utility.IsWithinRange(xItem.xTransform.v2Pos.X, 22000, 23000))
                    {
                        Program.game._Enemy_TakeArbitraryDamage(xItem, 9999);
                    }
                }

                // Parameters are the target X, target Y and direction, matching what instruction 0
                // reads on the client.
                SendClientInstruction(0, v2DeathPositionTarget.X, v2DeathPositionTarget.Y, byDeathDirection);
            }
        }

        /// <summary>
        /// Loads the shadow texture at creation, so the later load in the take-off callback can be
        /// served from the content manager's cache instead of loading mid-fight.
        /// </summary>
        public override void OnCreation()
        {
            CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Troll/Fly/Shadow");
        }

        /// <summary>
        /// Set on the server as 45 units beside the target's predicted position, and on clients
        /// from instruction 3. The dash state moves toward it.
        /// </summary>
        public Vector2 v2SonicDashTarget;

        /// <summary>
        /// Handle to the looping drink sound, so it can be stopped when the drink ends or restarts.
        /// </summary>
        public SoG.SoundSystem.CueWrapper cuePotionDrink = null;

        /// <summary>
        /// Shared by the server death path and client instruction 0, and returns at once on a
        /// second call. It turns the boss inert: no colliders, no active attack, no position or
        /// animation sync, no timed status effects and untargetable. It also removes the boss's
        /// lingering spores.
        /// </summary>
        public void Kill()
        {
            if (this.bGonnaDie) return;

            this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);
            this.xOwner.xAttackPhase.CancelPhase();
            // Sync is turned off so each side plays the death walk and animation from its own
            // state instead of being overwritten by the server.
            this.xOwner.bSyncAnimationWithServer = false;
            this.xOwner.bSyncNetworkPosition = false;
            this.bGonnaDie = true;
            this.xOwner.xBaseStats.deniStatusChangeDuration.Clear();

            // Spores are only flagged for destruction, not removed, so the spell dictionary is not
            // modified while it is being enumerated. A ghost-image effect fades each one out.
            foreach (ISpellInstance xSpellInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xSpellInstance is _EnemySpells_MossClumpSporeVine || xSpellInstance is _EnemySpells_MushroomSpawnSpore)
                {
                    xSpellInstance.bToBeDestroyed = true;
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xSpellInstance.xTransform.v2Pos, xSpellInstance.xRenderComponent));
                }
            }

            if (this.xPotionIndicator != null)
            {
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(this.xPotionIndicator.xRenderComponent, 12, this.xPotionIndicator, 1, 0));
            }
            xOwner.xBaseStats.bUntargetable = true;

            this.iCounter = 0;
        }



        /// <summary>
        /// Assigning a new action also clears any sub-action left over from the previous one.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            this.enCurrentAction = enChangeTo;
            this.sSubAction = "";
        }

        /// <summary>
        /// Only the server writes. The layout is byte 1, the action as an int, the sub-action
        /// string and the reset flag, which is the exact order OnAdvancedNetworkMessage reads back.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xMsg = this.CreateMessage(false);
                xMsg.Write((byte)1);
                xMsg.Write((int)this.enCurrentAction);
                xMsg.Write(this.sSubAction);
                xMsg.Write(bResetCounter);
                this.SendMessage(xMsg);
            }
        }

        /// <summary>
        /// Flight shadow created at take-off. It shares the owner's transform and is destroyed at
        /// touchdown.
        /// </summary>
        public SortedAnimated xShadow;

        /// <summary>
        /// Shielded hits get no spark. The effect's transform is replaced with the target's, so the
        /// spark follows the target and is raised by the boss's virtual height.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded)
            {
                if( Program.game.bEffectsOn)
                {
                    IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1, RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                    xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                    xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            base.OnHitByAttack(xAtColData, xAtPhase);
            // Being hit widens the aggro range to at least 500.
            this.fAggroDistance = Math.Max(this.fAggroDistance, 500);
        }

        /// <summary>
        /// Instruction 0 syncs the locked-on player; a null target drops the boss back to idle with
        /// a fresh counter. Instruction 1 syncs the action state written by SendAction.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byInstruction = msg.ReadByte();
            if (byInstruction == 0)
            {
                this.xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (this.xPlayerLockedOnto == null)
                {
                    this.ChangeAction(Action.Chillin);
                    this.iCounter = 0;
                }
            }
            else if (byInstruction == 1)
            {
                Action enActionChange = (Action)msg.ReadInt32();
                // ChangeAction blanks sSubAction before the received string is read into it, and
                // the reads follow the write order: action, sub-action, reset flag.
                this.ChangeAction(enActionChange);
                this.sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                {
                    this.iCounter = 0;
                }
            }
        }

        /// <summary>
        /// Client side of every SendClientInstruction call. Each ID mirrors a server branch in
        /// OnDeathOverride, OnUpdate or DrinkPotion. Parameters arrive as floats, so enums,
        /// directions and IDs are cast back.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // The action is chosen before Kill runs. Kill then resets the counter, so the Dead
            // timers start from zero here too.
            if (byInstructionID == 0)
            {
                v2DeathPositionTarget = new Vector2(afParams[0], afParams[1]);
                byDeathDirection = (byte)afParams[2];
                if(v2DeathPositionTarget != Vector2.Zero)
                {
                    this.enCurrentAction = Action.GoingForDeath;
                }
                else
                {

                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(byDeathDirection == 1 ? 50 : 51));
                    this.enCurrentAction = Action.Dead;
                }
                this.Kill();
            }
            else if (byInstructionID == 1)
            {
                // Replays the potion choice on the client, which starts the same drink animation.
                PotionColor enColor = (PotionColor)(int)afParams[0];
                DrinkPotion(enColor);                
            }
            else if (byInstructionID == 2)
            {
                // Consumes one potion charge on the client, mirroring the server. The indicator is
                // removed when no charges remain.
                iPotionState--;
                if (iPotionState <= 0)
                {
                    enPotionColor = PotionColor.None;
                    if (xPotionIndicator != null)
                    {
                        xPotionIndicator.bToBeDestroyed = true;
                        xPotionIndicator = null;
                    }
                }
            }
            else if (byInstructionID == 3)
            {
                // Starts the dash locally with sync off, using the server's target and slam delay.
                // iClientDelayToCover makes OnClientUpdate run extra updates until the client has
                // caught up with the lag.
                ushort byAnimationDirection = (ushort)afParams[0];
                Vector2 v2Target = new Vector2(afParams[1], afParams[2]);
                this.iCounter = 0;
                this.enCurrentAction = Action.SuperSonicAttack_Dash;
                this.v2SonicDashTarget = v2Target;
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(byAnimationDirection == 1 ? 34 : 35));
                this.xOwner.bSyncAnimationWithServer = false;
                this.xOwner.bSyncNetworkPosition = false;
                this.iClientDelayToCover = CAS.ClientDelayInFrames;

                iExtraDelayOnSuperSonicDueToClient = (int)afParams[3];
            }
            else if (byInstructionID == 4)
            {
                // Starts the walk-in. The server drives position and animation during the walk, so
                // sync is switched back on.
                this.enCurrentAction = Action.GoingForNormalAttack;
                this.iCounter = 0;
                this.xOwner.bSyncNetworkPosition = true;
                this.xOwner.bSyncAnimationWithServer = true;
            }
            else if (byInstructionID == 5)
            {
                // Begins the jump attack's wind-up on the client, with the server's facing and
                // flight time. The sword indicator flashes if a blue charge is active.
                this.enAirAction = TrollBossAI.AirAction.JumpAttack;
                if (iPotionState > 0 && enPotionColor == PotionColor.Blue && xPotionIndicator != null)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xPotionIndicator.xRenderComponent.xTransform.v2Pos, xPotionIndicator.xRenderComponent, 0.03f, 0.7f, 0.05f));
                }
                this.iCounter = 0;
                this.enCurrentAction = Action.PreparingJumpAttack;
                byte byAnimationDirection = (byte)afParams[0];

                xOwner.xRenderComponent.SwitchAnimation((ushort)(26 + (byAnimationDirection == 3 ? 1 : 0)));
                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent, Color.Red, 0.02f, 0.7f, 0.035f));
                this.iJumpAttackTime = (int)afParams[1];
                this.xOwner.bSyncAnimationWithServer = false;
                this.xOwner.bSyncNetworkPosition = false;
                this.iClientDelayToCover = CAS.ClientDelayInFrames;
            }
            else if (byInstructionID == 6)
            {
                // Exploding-spore flight. The server's seed and spell ID start make the client
                // spawn the same spores under the same IDs.
                this.enAirAction = TrollBossAI.AirAction.DropExplodingShitAllOverThePlaceThenLand;
                byte byAnimationDirection = (byte)afParams[0];
                xOwner.xRenderComponent.SwitchAnimation((ushort)(10 + (byAnimationDirection == 3 ? 1 : 0)));
                this.iCounter = 0;
                this.enCurrentAction = Action.JumpStartup;
                this.xOwner.bSyncAnimationWithServer = false;
                this.xOwner.bSyncNetworkPosition = false;
                this.iClientDelayToCover = CAS.ClientDelayInFrames;

                this.randAirAttack = new Random((int)afParams[1]);

                this.iAirAttackSpellIDStart = (ushort)afParams[2];
            }
            else if (byInstructionID == 7)
            {
                // Massed-shroom flight. It also needs the enemy ID start, because each spore later
                // spawns an enemy.
                this.enAirAction = TrollBossAI.AirAction.DropSHROOMSAllOverThePlaceThenLand;

                byte byAnimationDirection = (byte)afParams[0];
                xOwner.xRenderComponent.SwitchAnimation((ushort)(10 + (byAnimationDirection == 3 ? 1 : 0)));
                this.iCounter = 0;
                this.enCurrentAction = Action.JumpStartup;
                this.xOwner.bSyncAnimationWithServer = false;
                this.xOwner.bSyncNetworkPosition = false;
                this.iClientDelayToCover = CAS.ClientDelayInFrames;
                this.randAirAttack = new Random((int)afParams[1]);

                this.iAirAttackSpellIDStart = (ushort)afParams[2];
                this.iAirAttackEnemyIDStart = (ushort)afParams[3];
            }
            else if (byInstructionID == 8)
            {
                // Flight to a fixed spot. The client also gets the destination the server
                // computed, so it does not compute its own.
                this.enAirAction = TrollBossAI.AirAction.GoToSpotDroppingShroomsThenLand;

                byte byAnimationDirection = (byte)afParams[0];
                xOwner.xRenderComponent.SwitchAnimation((ushort)(10 + (byAnimationDirection == 3 ? 1 : 0)));
                this.iCounter = 0;
                this.enCurrentAction = Action.JumpStartup;
                this.xOwner.bSyncAnimationWithServer = false;
                this.xOwner.bSyncNetworkPosition = false;
                this.iClientDelayToCover = CAS.ClientDelayInFrames;
                this.randAirAttack = new Random((int)afParams[1]);

                this.iAirAttackSpellIDStart = (ushort)afParams[2];
                this.iAirAttackEnemyIDStart = (ushort)afParams[3];
                this.v2AmbientFlyTarget = new Vector2(afParams[4], afParams[5]);
            }
            else if (byInstructionID == 9)
            {
                // Returns the client to idle with server sync on, facing its current direction.
                this.xOwner.bSyncAnimationWithServer = true;
                this.xOwner.bSyncNetworkPosition = true;
                this.enCurrentAction = Action.Chillin;
                this.iCounter = 0;
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection == 1 ? 0 : 1));
                this.SendClientInstruction(9);
            }
            else if (byInstructionID == 10)
            {
                // Waits the server's extra delay before the client starts the jump and aims at the
                // point the server predicted.
                this.enCurrentAction = Action.PreJumpStartup;
                this.v2AmbientFlyTarget = new Vector2(afParams[1], afParams[2]);
                this.iExtraDelayOnSuperSonicDueToClient = (int)(afParams[0]);
                this.iCounter = 0;
                this.iClientDelayToCover = CAS.ClientDelayInFrames;
            }
            else if (byInstructionID == 11)
            {
                // Starts the melee swing in the server's direction and snaps to the server's
                // position so the hitbox lines up. The second parameter carries the shockwave
                // flag.
                Program.game._Enemy_EnterAttackAnimation(xOwner, (ushort)(afParams[0] == 1 ? 4 : 5));
                this.enCurrentAction = Action.NormalAttack;
                this.iCounter = 0;
                bSpawnShockwavesOnAttackImpact = (afParams[1] == 1);
                xOwner.xTransform.SetBoth(new Vector2(afParams[2], afParams[3]));
            }
            else if (byInstructionID == 12)
            {
                // Timeout jump attack from the walk-in. Position and target are snapped to the
                // server's values, and the wind-up is skipped straight to JumpStartup.
                this.enAirAction = TrollBossAI.AirAction.JumpAttack;
                this.enCurrentAction = Action.JumpStartup;
                this.iCounter = 0;
                this.iJumpAttackTime = (int)afParams[0];
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(22 + (afParams[1] == 3 ? 1 : 0)));
                this.xOwner.xTransform.SetBoth(new Vector2(afParams[2], afParams[3]));
                this.v2AmbientFlyTarget = new Vector2(afParams[4], afParams[5]);
                this.iClientDelayToCover = CAS.ClientDelayInFrames;
            }
            else if (byInstructionID == 13)
            {
                // Ends a locally played sequence by handing position and animation back to the
                // server.
                this.xOwner.bSyncAnimationWithServer = true;
                this.xOwner.bSyncNetworkPosition = true;
            }
        }

        public override void OnClientUpdate()
        {
            this.OnUpdate();
            // The client runs one extra update per frame while it owes delay frames, so it can
            // catch up. bInCatchUpUpdate stops that extra update from triggering another one.
            if (iClientDelayToCover > 0 && !bInCatchUpUpdate)
            {
                bInCatchUpUpdate = true;
                // The render component is updated too, so the animation advances along with the
                // extra logic step.
                xOwner.xRenderComponent.Update();
                OnUpdate();
                iClientDelayToCover--;
                bInCatchUpUpdate = false;
            }
        }

        /// <summary>
        /// One frame of behaviour. Dead bosses only handle the death walk and the defeat timer.
        /// Otherwise cooldowns tick down, and the branch for the current action runs.
        /// </summary>
        public override void OnUpdate()
        {
            if (!this.bActive) return;
            // The counter rises before any branch runs, so a state entered with iCounter 0 sees 1
            // on its first update.
            this.iCounter++;

            if (this.bGonnaDie)
            {
                if (this.enCurrentAction == Action.GoingForDeath)
                {
                    // Walks one unit per frame toward the death target, which was already clamped
                    // into the allowed rectangle. Within one unit it switches to the death
                    // animation for its current facing.
                    float fArriveDistance = 1f;
                    if (Vector2.Distance(this.xOwner.xTransform.v2Pos, this.v2DeathPositionTarget) <= fArriveDistance)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection == 1 ? 50 : 51));
                        this.enCurrentAction = Action.Dead;
                        this.iCounter = 0;
                        return;
                    }
                    Vector2 v2DeathWalkDir = Utility.Normalize(this.v2DeathPositionTarget - this.xOwner.xTransform.v2Pos);
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(v2DeathWalkDir.X >= 0 ? 2 : 3));
                    this.xOwner.xTransform.v2Pos += v2DeathWalkDir;
                    return;
                }
                if (this.enCurrentAction == Action.Dead)
                {
                    // Status durations are cleared again two frames into Dead, removing effects
                    // applied after Kill.
                    if (this.iCounter == 2)
                    {
                        this.xOwner.xBaseStats.deniStatusChangeDuration.Clear();
                    }
                    // Clients never declare defeat. After 60 frames the server either notifies the
                    // battle object, and stops there, or marks the owner defeated.
                    if (this.iCounter == 60 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        if (this.xBattleBagman != null)
                        {
                            this.xBattleBagman.OnInstruction(2, new float[0]);
                            return;
                        }
                        this.xOwner.bDefeated = true;
                    }
                }
                return;
            }

            // The keys are copied to a list first, because the dictionary is changed while looping
            // over them.
            List<PlannableAction> lenCooldownKeys = deniActionCooldowns.Keys.ToList();
            foreach (PlannableAction enCooldown in lenCooldownKeys)
            {
                deniActionCooldowns[enCooldown]--;
                // A cooldown set to N frames blocks the action for N updates. For example, 400
                // becomes 0 on the 400th update and is then removed.
                if (deniActionCooldowns[enCooldown] <= 0)
                {
                    deniActionCooldowns.Remove(enCooldown);
                }
            }

            // The indicator sits 50 units above the boss's own vertical offset, so it rises with
            // the boss in flight.
            if (this.xPotionIndicator != null)
            {
                this.xPotionIndicator.xRenderComponent.v2OffsetRenderPos.Y = this.xOwner.xRenderComponent.v2OffsetRenderPos.Y - 50;
            }

            // Idle. Only the server or local game decides, and only once the counter reaches 120.
            // Earlier states may have preset the counter to shorten or lengthen this wait.
            if (this.enCurrentAction == Action.Chillin)
            {
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && this.iCounter >= 120)
                {
                    List<PlannableAction> allowedactions = GetAllAllowedActions();
                    // Uses the logic random source, so the choice is driven only by the deciding
                    // side.
                    PlannableAction enPlannedAction = allowedactions[CAS.RandomInLogic.Next(allowedactions.Count)];
                    bool bGroundAttack = false;
                    bool bJump = false;
                    if (enPlannedAction == PlannableAction.NormalAttack)
                    {
                        bGroundAttack = true;
                    }
                    else
                    {
                        bJump = true;
                    }
                    // Maps the planned action to either a potion colour or a flight type. Any
                    // non-melee choice is marked as a jump, but a potion colour takes priority
                    // below.
                    PotionColor enPotionToDrink = PotionColor.None;
                    // Default flight type used when the mapping below does not pick another.
                    AirAction enPlannedAirAction = AirAction.GoToSpotDroppingShroomsThenLand;
                    if (enPlannedAction == PlannableAction.ExplodingSporeSpawn)
                    {
                        enPlannedAirAction = AirAction.DropExplodingShitAllOverThePlaceThenLand;
                    }
                    else if (enPlannedAction == PlannableAction.ShroomSporeSpawn)
                    {
                        enPlannedAirAction = AirAction.GoToSpotDroppingShroomsThenLand;
                    }
                    else if (enPlannedAction == PlannableAction.InstaJumpAttack)
                    {
                        enPlannedAirAction = AirAction.JumpAttack;
                    }
                    else if (enPlannedAction == PlannableAction.MassaShroomSporeSpawn)
                    {
                        enPlannedAirAction = AirAction.DropSHROOMSAllOverThePlaceThenLand;
                    }
                    else if (enPlannedAction == PlannableAction.PotionRed_Health)
                    {
                        enPotionToDrink = PotionColor.Red;
                    }
                    else if (enPlannedAction == PlannableAction.PotionGreen_Speed)
                    {
                        enPotionToDrink = PotionColor.Green;
                    }
                    else if (enPlannedAction == PlannableAction.PotionBlue_Attack)
                    {
                        enPotionToDrink = PotionColor.Blue;
                    }
                    else if (enPlannedAction == PlannableAction.PotionWhite_Chicken)
                    {
                        enPotionToDrink = PotionColor.White;
                    }

                    // While a green potion is active, the plan is overridden to a dash strike. One
                    // charge is spent each time, and clients are told with instruction 2.
                    if (this.enPotionColor == PotionColor.Green)
                    {
                        enPlannedAction = PlannableAction.SuperSonicStrike;
                        this.iPotionState--;
                        bGroundAttack = true;
                        if (this.iPotionState <= 0)
                        {
                            this.enPotionColor = PotionColor.None;
                            if (this.xPotionIndicator != null)
                            {
                                this.xPotionIndicator.bToBeDestroyed = true;
                                this.xPotionIndicator = null;
                            }
                        }
                        SendClientInstruction(2);
                    }
                    // During a green run the same target is kept, so consecutive dashes chase one
                    // player. Otherwise the closest player within 600 units is picked again.
                    if (this.enPotionColor != PotionColor.Green || this.xPlayerLockedOnto == null)
                    {
                        float fTargetDistance;
                        this.xPlayerLockedOnto = this.FindTarget(EnemyBehaviour.TargetSearchParameters.Closest, 600f, out fTargetDistance);
                    }

                    // No target in range: the counter resets to 0 and the boss idles another 120
                    // frames before trying again.
                    if (this.xPlayerLockedOnto != null)
                    {
                        if (enPotionToDrink != PotionColor.None)
                        {
                            DrinkPotion(enPotionToDrink);
                        }
                        else if (bGroundAttack)
                        {
                            this.enCurrentAction = Action.GoingForNormalAttack;
                            this.iCounter = 0;
                            // Dash target: 45 units past the predicted position on the boss's
                            // side. For example, a boss at X 100 and a player predicted at X 50
                            // gives side +1, so the target is X 95. Movement colliders are ghosted
                            // for the dash, and the slam delay is the worst client lag capped at
                            // 10 frames.
                            if (enPlannedAction == PlannableAction.SuperSonicStrike)
                            {
                                this.enCurrentAction = Action.SuperSonicAttack_Dash;
                                Vector2 v2DashSide = new Vector2(-1f, 0f);
                                if (this.xOwner.xTransform.v2Pos.X > this.xPlayerLockedOnto.GetBelievedPosition(0.4f).X)
                                {
                                    v2DashSide = new Vector2(1f, 0f);
                                }
                                this.v2SonicDashTarget = this.xPlayerLockedOnto.GetBelievedPosition(0.4f) + v2DashSide * 45f;
                                this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
                                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(v2DashSide.X < 0 ? 34 : 35));
                                this.iExtraDelayOnSuperSonicDueToClient = Math.Min(10, CAS.FrameDelayOfWorstClient);
                                SendClientInstruction(3, this.xOwner.byAnimationDirection, this.v2SonicDashTarget.X, this.v2SonicDashTarget.Y, this.iExtraDelayOnSuperSonicDueToClient);
                            }
                            else
                            {
                                SendClientInstruction(4);
                            }
                        }
                        else if (bJump)
                        {
                            this.enAirAction = enPlannedAirAction;
                            this.enCurrentAction = Action.JumpStartup;
                            this.iCounter = 0;
                            // One seed drives every random choice of the flight. It is sent so
                            // clients can rebuild the same Random.
                            int iAirAttackSeed = CAS.RandomInLogic.Next(10000);
                            this.randAirAttack = new Random(iAirAttackSeed);
                            if (enPlannedAirAction == AirAction.GoABitThenLand)
                            {
                                byte byAnimationDirection = (byte)(this.xOwner.xTransform.v2Pos.X < this.xPlayerLockedOnto.xTransform.v2Pos.X ? 1 : 3);
                                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(10 + (byAnimationDirection == 3 ? 1 : 0)));
                            }
                            else if (enPlannedAirAction == AirAction.JumpAttack)
                            {
                                if (this.iPotionState > 0 && this.enPotionColor == PotionColor.Blue && this.xPotionIndicator != null)
                                {
                                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xPotionIndicator.xRenderComponent.xTransform.v2Pos, this.xPotionIndicator.xRenderComponent, 0.03f, 0.7f, 0.05f));
                                }
                                Program.game.xSoundSystem.PlayCue("RemediJumpSmashCharge", this.xOwner.xTransform);
                                this.enCurrentAction = Action.PreparingJumpAttack;
                                byte byAnimationDirection = (byte)(this.xOwner.xTransform.v2Pos.X < this.xPlayerLockedOnto.xTransform.v2Pos.X ? 1 : 3);
                                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(26 + (byAnimationDirection == 3 ? 1 : 0)));
                                Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xOwner.xTransform.v2Pos, this.xOwner.xRenderComponent, Color.Red, 0.02f, 0.7f, 0.035f));
                                // Flight time is min(10, 25 - 4 * difficulty). Difficulty 0 gives
                                // 10 frames and difficulty 4 gives 9.
                                this.iJumpAttackTime = Math.Min(10, 25 - CAS.DifficultySetting * 4);
                                // The jump-attack cooldown falls with difficulty. For example,
                                // difficulty 2 gives 200 - 40 = 160 frames.
                                this.deniActionCooldowns[PlannableAction.InstaJumpAttack] = 200 - CAS.DifficultySetting * 20;
                                SendClientInstruction(5, byAnimationDirection, this.iJumpAttackTime);
                            }
                            else if (enPlannedAirAction == AirAction.DropExplodingShitAllOverThePlaceThenLand)
                            {
                                byte byAnimationDirection = (byte)(this.xOwner.xTransform.v2Pos.X < this.xPlayerLockedOnto.xTransform.v2Pos.X ? 1 : 3);
                                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(10 + (byAnimationDirection == 3 ? 1 : 0)));
                                // Reserves 200 spell IDs. The 440-frame flight spawns every fourth
                                // frame in the first 80 frames of each 200-frame window: 19, then
                                // 20, then 11 spores, or 50 in total.
                                this.iAirAttackSpellIDStart = ISpellInstance.iIDPool;
                                ISpellInstance.iIDPool += 200;
                                SendClientInstruction(6, byAnimationDirection, iAirAttackSeed, this.iAirAttackSpellIDStart);
                            }
                            else if (enPlannedAirAction == AirAction.DropSHROOMSAllOverThePlaceThenLand)
                            {
                                byte byAnimationDirection = (byte)(this.xOwner.xTransform.v2Pos.X < this.xPlayerLockedOnto.xTransform.v2Pos.X ? 1 : 3);
                                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(10 + (byAnimationDirection == 3 ? 1 : 0)));
                                // Reserves 50 spell and 50 enemy IDs for the massed flight, which
                                // spawns at most one spore every 30 frames.
                                this.iAirAttackSpellIDStart = ISpellInstance.iIDPool;
                                ISpellInstance.iIDPool += 50;
                                this.iAirAttackEnemyIDStart = Enemy.iIDPool;
                                Enemy.iIDPool += 50;
                                SendClientInstruction(7, byAnimationDirection, iAirAttackSeed, this.iAirAttackSpellIDStart, this.iAirAttackEnemyIDStart);
                            }
                            else if (enPlannedAirAction == AirAction.GoToSpotDroppingShroomsThenLand)
                            {
                                // The destination mirrors the boss through the home rectangle's
                                // centre, since pos + 2 * (centre - pos) = 2 * centre - pos. For
                                // example, a boss at (100, 0) with centre (200, 0) flies to (300,
                                // 0).
                                Vector2 v2ToHome = Utility.PointToVector2(recHomeRectangle.Center) - this.xOwner.xTransform.v2Pos;
                                this.v2AmbientFlyTarget = this.xOwner.xTransform.v2Pos + v2ToHome * 2f;
                                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(10 + (this.xOwner.byAnimationDirection == 3 ? 1 : 0)));
                                this.iAirAttackSpellIDStart = ISpellInstance.iIDPool;
                                // Reserves 15 IDs of each kind. The 120-frame flight drops a spore
                                // every max(20, 40 - 4 * difficulty) frames: 3 spores at
                                // difficulty 0, 6 at difficulty 5.
                                ISpellInstance.iIDPool += 15;
                                this.iAirAttackEnemyIDStart = Enemy.iIDPool;
                                Enemy.iIDPool += 15;
                                SendClientInstruction(8, this.xOwner.byAnimationDirection, iAirAttackSeed, this.iAirAttackSpellIDStart, this.iAirAttackEnemyIDStart, this.v2AmbientFlyTarget.X, this.v2AmbientFlyTarget.Y);
                            }
                        }
                    }
                    else
                    {
                        this.iCounter = 0;
                    }
                }
            }
            else if (this.enCurrentAction == Action.GoingForNormalAttack)
            {
                // Only the server or local game walks the boss. Clients receive position and
                // animation through sync, which instruction 4 turned on.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    // Losing the target returns to idle with the counter at 30, so the next
                    // decision comes 90 frames later instead of 120.
                    if (this.xPlayerLockedOnto == null)
                    {
                        this.enCurrentAction = Action.Chillin;
                        this.iCounter = 30;
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection == 1 ? 0 : 1));
                        return;
                    }
                    // Aims 20 units short of the player on the boss's side, so the boss stops
                    // beside the target instead of on top of it.
                    Vector2 v2WalkTarget;
                    if (this.xOwner.xTransform.v2Pos.X < this.xPlayerLockedOnto.xTransform.v2Pos.X)
                    {
                        v2WalkTarget = this.xPlayerLockedOnto.xTransform.v2Pos + new Vector2(-20f, 0f);
                    }
                    else
                    {
                        v2WalkTarget = this.xPlayerLockedOnto.xTransform.v2Pos + new Vector2(20f, 0f);
                    }
                    this.v2RandMoveDir = Utility.Normalize(v2WalkTarget - this.xOwner.xTransform.v2Pos);
                    this.xOwner.xTransform.v2Pos += this.v2RandMoveDir * this.xOwner.xBaseStats.fMovementSpeed;
                    // While already in a walk animation (2 or 3), the horizontal direction must
                    // pass plus or minus 0.07 before the boss turns, which stops flicker on
                    // near-vertical walks. From any other animation the threshold is 0, so a walk
                    // animation is picked at once.
                    float fTurnThreshold = 0.07f;
                    if (!Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 2, 3))
                    {
                        fTurnThreshold = 0f;
                    }
                    if (this.v2RandMoveDir.X >= fTurnThreshold)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(2);
                    }
                    else if (this.v2RandMoveDir.X <= -fTurnThreshold)
                    {
                        this.xOwner.xRenderComponent.SwitchAnimation(3);
                    }
                    // The vertical gap is scaled by 0.75 before the length check. The swing starts
                    // within 50 weighted units, but only when the raw vertical gap is under 20.
                    Vector2 v2ToTarget = this.xOwner.xTransform.v2Pos - this.xPlayerLockedOnto.xTransform.v2Pos;
                    v2ToTarget *= new Vector2(1f, 0.75f);
                    if (v2ToTarget.Length() <= 50f && MathHelper.Distance(this.xOwner.xTransform.v2Pos.Y, this.xPlayerLockedOnto.xTransform.v2Pos.Y) < 20f)
                    {
                        Program.game._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(this.xOwner.xTransform.v2Pos.X < this.xPlayerLockedOnto.xTransform.v2Pos.X ? 4 : 5));
                        this.enCurrentAction = Action.NormalAttack;
                        this.iCounter = 0;
                        // A blue charge doubles the swing's damage, turns on shockwaves for its
                        // impact and uses up one charge. The indicator is removed when the last
                        // charge is spent.
                        if (this.iPotionState > 0 && this.enPotionColor == PotionColor.Blue)
                        {
                            Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xPotionIndicator.xRenderComponent.xTransform.v2Pos, this.xPotionIndicator.xRenderComponent, 0.03f, 0.7f, 0.05f));
                            this.xOwner.xAttackPhase.xStats.fDamageModifier = 2f;
                            this.iPotionState--;
                            this.bSpawnShockwavesOnAttackImpact = true;
                            SendClientInstruction(2);
                            if (this.iPotionState == 0)
                            {
                                if (this.xPotionIndicator != null)
                                {
                                    this.xPotionIndicator.bToBeDestroyed = true;
                                    this.xPotionIndicator = null;
                                }
                                this.enPotionColor = PotionColor.None;
                            }
                        }
                        // Sends the facing, the shockwave flag and the exact position, so the
                        // client's swing starts from the same spot.
                        SendClientInstruction(11, this.xOwner.byAnimationDirection, this.bSpawnShockwavesOnAttackImpact ? 1 : 0, this.xOwner.xTransform.v2Pos.X, this.xOwner.xTransform.v2Pos.Y);
                        return;
                    }
                    // If the walk takes too long, the boss leaps instead: after max(80, 180 - 30 *
                    // difficulty) frames, which is 180 at difficulty 0 and 80 from difficulty 4
                    // up.
                    if (this.iCounter >= Math.Max(80, 180 - CAS.DifficultySetting * 30))
                    {
                        this.enAirAction = AirAction.JumpAttack;
                        this.enCurrentAction = Action.JumpStartup;
                        this.iCounter = 0;
                        Vector2 v2BelievedPos = this.xPlayerLockedOnto.GetBelievedPosition(0.4f);
                        byte byAnimationDirection = (byte)(this.xOwner.xTransform.v2Pos.X < v2BelievedPos.X ? 1 : 3);
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(22 + (byAnimationDirection == 3 ? 1 : 0)));
                        // Flight time is lengthened by the worst client lag, so clients that start
                        // late still see the full leap.
                        this.iJumpAttackTime = 15 + CAS.FrameDelayOfWorstClient;
                        // Local games leave the fly target unset here, because the take-off
                        // callback reads the player's position directly in that mode.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.LocalOnly)
                        {
                            this.v2AmbientFlyTarget = v2BelievedPos;
                        }
                        SendClientInstruction(12, this.iJumpAttackTime, byAnimationDirection, this.xOwner.xTransform.v2Pos.X, this.xOwner.xTransform.v2Pos.Y, this.v2AmbientFlyTarget.X, this.v2AmbientFlyTarget.Y);
                        this.deniActionCooldowns[PlannableAction.InstaJumpAttack] = 200 - CAS.DifficultySetting * 20;
                    }
                }
            }
            else if (this.enCurrentAction == Action.NormalAttack)
            {
                // The swing is over once the active animation is back to 1 or lower. Sync is then
                // restored and the boss idles.
                if (this.xOwner.xRenderComponent.iActiveAnimation <= 1)
                {
                    SendClientInstruction(13);
                    this.iCounter = 0;
                    this.enCurrentAction = Action.Chillin;
                }
            }
            else if (this.enCurrentAction == Action.SuperSonicAttack_Dash)
            {
                // Dash at 10 units per frame, leaving a ghost image every third frame and smoke
                // every frame. It stops within 10 units of the target or after 20 frames, so it
                // covers at most about 200 units.
                float fDashSpeed = 10f;
                if (this.iCounter % 3 == 1)
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xOwner.xTransform.v2Pos, this.xOwner.xRenderComponent, 0.03f, 0.45f, 0f));
                }
                Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos + Utility.RandomizeVector2Direction(CAS.RandomInVisual) * 5f, SortedAnimated.SortedAnimatedEffects.ShieldBreakGroundsmoke, RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded));
                // The distance threshold equals the step size, so the final step cannot overshoot
                // and oscillate. Movement colliders become solid again for the slam.
                if (Vector2.Distance(this.xOwner.xTransform.v2Pos, this.v2SonicDashTarget) <= fDashSpeed || this.iCounter >= 20)
                {
                    this.enCurrentAction = Action.SuperSonicAttack_Slam;
                    this.iCounter = 0;
                    this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
                }
                else
                {
                    Vector2 v2DashDir = Utility.Normalize(this.v2SonicDashTarget - this.xOwner.xTransform.v2Pos);
                    this.xOwner.xTransform.v2Pos += v2DashDir * fDashSpeed;
                }
            }
            else if (this.enCurrentAction == Action.SuperSonicAttack_Slam)
            {
                // The slam animation starts 8 frames after the dash plus the client delay, and the
                // boss idles 8 frames after that. With charges left, the counter is preset to 105
                // + 10 * difficulty, so the next dash comes 15 frames later at difficulty 0 and on
                // the next frame from difficulty 2 up.
                if (this.iCounter == 8 + this.iExtraDelayOnSuperSonicDueToClient)
                {
                    Program.game._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(this.xOwner.byAnimationDirection == 1 ? 24 : 25));
                }
                if (this.iCounter == 16 + this.iExtraDelayOnSuperSonicDueToClient)
                {
                    this.enCurrentAction = Action.Chillin;
                    this.iCounter = 0;
                    if (this.iPotionState > 0)
                    {
                        this.iCounter = 105 + CAS.DifficultySetting * 10;
                    }
                }
            }
            else if (this.enCurrentAction == Action.PreparingJumpAttack)
            {
                // Wind-up lasts 40 - 5 * difficulty frames before the server commits to the jump.
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client && this.iCounter >= 40 - CAS.DifficultySetting * 5)
                {
                    if (this.xPlayerLockedOnto == null)
                    {
                        this.enCurrentAction = Action.Chillin;
                        this.iCounter = 0;
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(this.xOwner.byAnimationDirection == 1 ? 0 : 1));
                        SendClientInstruction(9);
                        return;
                    }
                    // Local games jump at once. Networked games first enter PreJumpStartup,
                    // waiting half the worst client lag, and send the predicted target so clients
                    // can start in step.
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.LocalOnly)
                    {
                        this.enCurrentAction = Action.JumpStartup;
                        this.iCounter = 0;
                        byte byAnimationDirection = (byte)(this.xOwner.xTransform.v2Pos.X < this.xPlayerLockedOnto.xTransform.v2Pos.X ? 1 : 3);
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(28 + (byAnimationDirection == 3 ? 1 : 0)));
                        Program.game.xSoundSystem.PlayCue("RemediJumpSmashStart", this.xOwner.xTransform);
                    }
                    else
                    {
                        this.enCurrentAction = Action.PreJumpStartup;
                        this.v2AmbientFlyTarget = this.xPlayerLockedOnto.GetBelievedPosition(0.4f);
                        this.iExtraDelayOnSuperSonicDueToClient = CAS.FrameDelayOfWorstClient / 2;
                        this.iCounter = 0;
                        SendClientInstruction(10, this.iExtraDelayOnSuperSonicDueToClient, this.v2AmbientFlyTarget.X, this.v2AmbientFlyTarget.Y);
                    }
                }
            }
            else if (this.enCurrentAction == Action.PreJumpStartup)
            {
                // Runs on both sides. The jump starts when the shared delay has passed, facing the
                // stored target.
                if (this.iCounter >= this.iExtraDelayOnSuperSonicDueToClient)
                {
                    this.enCurrentAction = Action.JumpStartup;
                    this.iCounter = 0;
                    byte byAnimationDirection = (byte)(this.xOwner.xTransform.v2Pos.X < this.v2AmbientFlyTarget.X ? 1 : 3);
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(28 + (byAnimationDirection == 3 ? 1 : 0)));
                    Program.game.xSoundSystem.PlayCue("RemediJumpSmashStart", this.xOwner.xTransform);
                }
            }
            else if (this.enCurrentAction == Action.InAir)
            {
                // Hovers around 60 units up with a one-unit sine bob on a 30-frame period. The
                // render offset eases 6% of the way per frame, so take-off is a smooth rise.
                this.bUsesSmartTracking = true;
                float fHoverHeight = -60f;
                fHoverHeight += (float)Math.Sin(this.iCounter / 30f * (float)(Math.PI * 2));
                this.xOwner.xRenderComponent.v2OffsetRenderPos.Y = MathHelper.Lerp(this.xOwner.xRenderComponent.v2OffsetRenderPos.Y, fHoverHeight, 0.06f);
                this.xOwner.xTransform.v2Pos += this.v2RandMoveDir;
                // Ghost images appear only while the boss is still near the ground, above -20, and
                // every fourth frame. Jump attacks leave red ones.
                if (this.xOwner.xRenderComponent.v2OffsetRenderPos.Y > -20f && this.iCounter % 4 == 1)
                {
                    if (this.enAirAction == AirAction.JumpAttack)
                    {
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xOwner.xTransform.v2Pos, this.xOwner.xRenderComponent, Color.Red, 0.03f, 0.5f, 0f));
                    }
                    else
                    {
                        Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(this.xOwner.xTransform.v2Pos, this.xOwner.xRenderComponent, 0.03f, 0.5f, 0f));
                    }
                }

                if (this.enAirAction == AirAction.GoABitThenLand)
                {
                    if (this.iCounter == 60)
                    {
                        this.enCurrentAction = Action.Landing;
                        this.bLandInAttack = false;
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + (this.xOwner.byAnimationDirection == 1 ? 0 : 1)));
                        this.iCounter = 0;
                    }
                }
                else if (this.enAirAction == AirAction.JumpAttack)
                {
                    // Landing begins with the counter at 30, so once the landing animation ends
                    // the fall uses 30 * 0.09 = 2.7 units per frame at once. Horizontal drift is
                    // halved.
                    if (this.iCounter >= this.iJumpAttackTime)
                    {
                        this.v2RandMoveDir *= 0.5f;
                        this.enCurrentAction = Action.Landing;
                        this.bLandInAttack = true;
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + (this.xOwner.byAnimationDirection == 1 ? 0 : 1)));
                        this.iCounter = 30;
                    }
                }
                else if (this.enAirAction == AirAction.DropExplodingShitAllOverThePlaceThenLand)
                {
                    // Exploding spores target random points in the home rectangle, using the
                    // shared seeded Random. They start 60 units above the boss and are given its
                    // attack as damage and its collider layers.
                    int iFlightTime = 440;
                    if (this.iCounter % 200 < 80 && this.iCounter % 4 == 0)
                    {
                        Vector2 v2SporeTarget = Utility.RandomizePositionInsideRectangle(recHomeRectangle, this.randAirAttack);
                        Vector2 v2SpawnOffset = new Vector2(7 * (this.xOwner.byAnimationDirection == 1 ? -1 : 1), 0f);
                        v2SpawnOffset += new Vector2(-15 + this.randAirAttack.Next(30), -4 + this.randAirAttack.Next(7));
                        _EnemySpells_MossClumpSporeVine xSpore = Program.game._EntityMaster_AddSpellInstance(this.iAirAttackSpellIDStart++, SpellCodex.SpellTypes._EnemySkill_MossClumpSporeVine, this.xOwner, this.xOwner.xTransform.v2Pos + v2SpawnOffset, false, v2SporeTarget.X, v2SporeTarget.Y) as _EnemySpells_MossClumpSporeVine;
                        Program.game.xSoundSystem.PlayCue("RemediSpawnSpore", this.xOwner.xTransform);
                        xSpore.v2TargetPlace = v2SporeTarget;
                        int iTimeBeforePlant = 140;
                        xSpore.iTimeBeforePlant = iTimeBeforePlant;
                        xSpore.fYSpeed = 0f;
                        xSpore.xRenderComponent.v2OffsetRenderPos.Y = this.xOwner.xRenderComponent.v2OffsetRenderPos.Y - 60f;
                        xSpore.xRenderComponent.fVirtualHeight = 5f;
                        xSpore.iAttackCooldown = 100;
                        xSpore.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK;
                        xSpore.iBitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                        // Speed is distance divided by the 140-frame plant time, so the spore
                        // arrives exactly when it plants. For example, 280 units away gives 2
                        // units per frame.
                        xSpore.v2DirSpeed = Utility.Normalize(xSpore.v2TargetPlace - xSpore.xTransform.v2Pos);
                        xSpore.v2DirSpeed *= Vector2.Distance(xSpore.v2TargetPlace, xSpore.xTransform.v2Pos) / iTimeBeforePlant;
                        xSpore.enState = _EnemySpells_MossClumpSporeVine.State.Spore;
                    }
                    // Picks a new wander point every 30 frames.
                    if (this.iCounter % 30 == 0)
                    {
                        this.v2AmbientFlyTarget = Utility.RandomizePositionInsideRectangle(recHomeRectangle, this.randAirAttack);
                    }
                    // Steers 5% toward the wander point each frame, from unit-length directions,
                    // then halves the result. The drift is therefore at most 0.5 units per frame.
                    this.v2RandMoveDir = Vector2.Lerp(Utility.Normalize(this.v2RandMoveDir), Utility.Normalize(this.v2AmbientFlyTarget - this.xOwner.xTransform.v2Pos), 0.05f);
                    this.v2RandMoveDir *= 0.5f;
                    if (this.iCounter >= iFlightTime)
                    {
                        // After the flight, exploding spores are blocked for 900 - 35 * difficulty
                        // frames, and every float-jump attack is blocked for 400.
                        this.deniActionCooldowns[PlannableAction.ExplodingSporeSpawn] = 900 - CAS.DifficultySetting * 35;
                        this.deniActionCooldowns[PlannableAction.AllFloatJumpsSharedEntry] = 400;
                        this.enCurrentAction = Action.Landing;
                        this.bLandInAttack = false;
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + (this.xOwner.byAnimationDirection == 1 ? 0 : 1)));
                        this.iCounter = 0;
                    }
                }
                else if (this.enAirAction == AirAction.DropSHROOMSAllOverThePlaceThenLand)
                {
                    // Flight lasts 240 + 40 * difficulty frames, with a spore every 30 frames in
                    // the first 180 of each 260-frame window. Difficulty 0 spawns 5 spores, and
                    // difficulty 4 spawns 10.
                    int iFlightTime = 240 + CAS.DifficultySetting * 40;
                    if (this.iCounter % 260 < 180 && this.iCounter % 30 == 0)
                    {
                        Vector2 v2SporeTarget = Utility.RandomizePositionInsideRectangle(recHomeRectangle, this.randAirAttack);
                        Vector2 v2SpawnOffset = new Vector2(7 * (this.xOwner.byAnimationDirection == 1 ? -1 : 1), 0f);
                        v2SpawnOffset += new Vector2(-15 + this.randAirAttack.Next(30), -4 + this.randAirAttack.Next(7));
                        // A seeded coin flip chooses between the red spore, which spawns a fire
                        // shroom, and the plain one.
                        SpellCodex.SpellTypes enSporeType = this.randAirAttack.Next(2) == 0 ? SpellCodex.SpellTypes._EnemySkill_TrollMushroomSpawningSpore : SpellCodex.SpellTypes._EnemySkill_TrollMushroomSpawningSpore_Red;
                        _EnemySpells_MushroomSpawnSpore xSpore = Program.game._EntityMaster_AddSpellInstance(this.iAirAttackSpellIDStart++, enSporeType, this.xOwner, this.xOwner.xTransform.v2Pos + v2SpawnOffset, false, v2SporeTarget.X, v2SporeTarget.Y) as _EnemySpells_MushroomSpawnSpore;
                        Program.game.xSoundSystem.PlayCue("RemediSpawnSpore", this.xOwner.xTransform);
                        if (enSporeType == SpellCodex.SpellTypes._EnemySkill_TrollMushroomSpawningSpore_Red)
                        {
                            xSpore.enEnemyToSpawn = EnemyCodex.EnemyTypes.MtBloom_FireShroom;
                        }
                        else
                        {
                            xSpore.enEnemyToSpawn = EnemyCodex.EnemyTypes.MtBloom_Shroom;
                        }
                        xSpore.v2TargetPlace = v2SporeTarget;
                        int iTimeBeforePlant = 140;
                        xSpore.iEnemyID = this.iAirAttackEnemyIDStart++;
                        xSpore.iTimeBeforePlant = iTimeBeforePlant;
                        xSpore.fYSpeed = 0f;
                        // Spawned shrooms get 10% more HP per difficulty step and 1.5 times
                        // attack.
                        xSpore.fHPMultiplier = 1f + 0.1f * CAS.DifficultySetting;
                        xSpore.fATKMultiplier = 1.5f;
                        xSpore.xRenderComponent.v2OffsetRenderPos.Y = this.xOwner.xRenderComponent.v2OffsetRenderPos.Y - 60f;
                        xSpore.xRenderComponent.fVirtualHeight = 5f;
                        xSpore.fVirtualHeightOverride = 0f;
                        xSpore.iAttackCooldown = 100;
                        xSpore.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK;
                        xSpore.iBitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                        xSpore.v2DirSpeed = Utility.Normalize(xSpore.v2TargetPlace - xSpore.xTransform.v2Pos);
                        xSpore.v2DirSpeed *= Vector2.Distance(xSpore.v2TargetPlace, xSpore.xTransform.v2Pos) / iTimeBeforePlant;
                    }
                    if (this.iCounter % 30 == 0)
                    {
                        this.v2AmbientFlyTarget = Utility.RandomizePositionInsideRectangle(recHomeRectangle, this.randAirAttack);
                    }
                    this.v2RandMoveDir = Vector2.Lerp(Utility.Normalize(this.v2RandMoveDir), Utility.Normalize(this.v2AmbientFlyTarget - this.xOwner.xTransform.v2Pos), 0.05f);
                    this.v2RandMoveDir *= 0.5f;
                    if (this.iCounter >= iFlightTime)
                    {
                        // Massed shrooms are blocked for 1500 - 35 * difficulty frames after the
                        // flight.
                        this.deniActionCooldowns[PlannableAction.MassaShroomSporeSpawn] = 1500 - CAS.DifficultySetting * 35;
                        this.deniActionCooldowns[PlannableAction.AllFloatJumpsSharedEntry] = 400;
                        this.enCurrentAction = Action.Landing;
                        this.bLandInAttack = false;
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + (this.xOwner.byAnimationDirection == 1 ? 0 : 1)));
                        this.iCounter = 0;
                    }
                }
                else if (this.enAirAction == AirAction.GoToSpotDroppingShroomsThenLand)
                {
                    // Uses the drift set at take-off and never steers. It drops spores on a timer
                    // and lands after 120 frames.
                    int iDropInterval = Math.Max(20, 40 - CAS.DifficultySetting * 4);
                    if (this.iCounter % iDropInterval == 0)
                    {
                        Vector2 v2SporeTarget = Utility.RandomizePositionInsideRectangle(recHomeRectangle, this.randAirAttack);
                        Vector2 v2SpawnOffset = new Vector2(7 * (this.xOwner.byAnimationDirection == 1 ? -1 : 1), 0f);
                        v2SpawnOffset += new Vector2(-15 + this.randAirAttack.Next(30), -4 + this.randAirAttack.Next(7));
                        SpellCodex.SpellTypes enSporeType = this.randAirAttack.Next(2) == 0 ? SpellCodex.SpellTypes._EnemySkill_TrollMushroomSpawningSpore : SpellCodex.SpellTypes._EnemySkill_TrollMushroomSpawningSpore_Red;
                        _EnemySpells_MushroomSpawnSpore xSpore = Program.game._EntityMaster_AddSpellInstance(this.iAirAttackSpellIDStart++, enSporeType, this.xOwner, this.xOwner.xTransform.v2Pos + v2SpawnOffset, false, v2SporeTarget.X, v2SporeTarget.Y) as _EnemySpells_MushroomSpawnSpore;
                        Program.game.xSoundSystem.PlayCue("RemediSpawnSpore", this.xOwner.xTransform);
                        if (enSporeType == SpellCodex.SpellTypes._EnemySkill_TrollMushroomSpawningSpore_Red)
                        {
                            xSpore.enEnemyToSpawn = EnemyCodex.EnemyTypes.MtBloom_FireShroom;
                        }
                        else
                        {
                            xSpore.enEnemyToSpawn = EnemyCodex.EnemyTypes.MtBloom_Shroom;
                        }
                        xSpore.v2TargetPlace = v2SporeTarget;
                        int iTimeBeforePlant = 140;
                        xSpore.iEnemyID = this.iAirAttackEnemyIDStart++;
                        xSpore.iTimeBeforePlant = iTimeBeforePlant;
                        xSpore.fYSpeed = 0f;
                        xSpore.fHPMultiplier = 1f + 0.1f * CAS.DifficultySetting;
                        xSpore.fATKMultiplier = 1.5f;
                        xSpore.xRenderComponent.v2OffsetRenderPos.Y = this.xOwner.xRenderComponent.v2OffsetRenderPos.Y - 60f;
                        xSpore.xRenderComponent.fVirtualHeight = 5f;
                        xSpore.fVirtualHeightOverride = 0f;
                        xSpore.iAttackCooldown = 100;
                        xSpore.xAttackPhasePlayer.xStats.iBaseDamage = this.xOwner.xBaseStats.iATK;
                        xSpore.iBitLayers = this.xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                        xSpore.v2DirSpeed = Utility.Normalize(xSpore.v2TargetPlace - xSpore.xTransform.v2Pos);
                        xSpore.v2DirSpeed *= Vector2.Distance(xSpore.v2TargetPlace, xSpore.xTransform.v2Pos) / iTimeBeforePlant;
                    }
                    if (this.iCounter >= 120)
                    {
                        // This flight uses a shorter shared block of 280 frames, and its own
                        // cooldown is 780 - 25 * difficulty.
                        this.deniActionCooldowns[PlannableAction.ShroomSporeSpawn] = 780 - CAS.DifficultySetting * 25;
                        this.deniActionCooldowns[PlannableAction.AllFloatJumpsSharedEntry] = 280;
                        this.v2RandMoveDir *= 0.5f;
                        this.enCurrentAction = Action.Landing;
                        this.bLandInAttack = false;
                        this.xOwner.xRenderComponent.SwitchAnimation((ushort)(16 + (this.xOwner.byAnimationDirection == 1 ? 0 : 1)));
                        this.iCounter = 0;
                    }
                }
            }
            else if (this.enCurrentAction == Action.Landing)
            {
                // Keeps drifting while descending. The fall only starts once the landing animation
                // has ended, and the step is counter * 0.09, so it speeds up each frame.
                this.xOwner.xTransform.v2Pos += this.v2RandMoveDir;
                if (this.xOwner.xRenderComponent.GetCurrentAnimation().bAtEnd)
                {
                    this.xOwner.xRenderComponent.v2OffsetRenderPos.Y += this.iCounter * 0.09f;
                }
                // bUsesSmartTracking, set during flight, doubles as a flag so the landing sound
                // plays once near the ground. Attack landings skip it.
                if (this.xOwner.xRenderComponent.v2OffsetRenderPos.Y >= -14f && this.bUsesSmartTracking && !this.bLandInAttack)
                {
                    Program.game.xSoundSystem.PlayCue("RemediLand", this.xOwner.xTransform);
                    this.bUsesSmartTracking = false;
                }
                // Touchdown restores combat colliders, solid movement, targetability and death
                // vulnerability, and removes the shadow.
                if (this.xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0f)
                {
                    this.xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                    this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
                    this.xOwner.xBaseStats.bUntargetable = false;
                    this.xOwner.xBaseStats.bDeathImmune = false;
                    this.xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0f;
                    this.enCurrentAction = Action.TakingDamage;
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(18 + (this.xOwner.byAnimationDirection == 1 ? 0 : 1)));
                    if (this.xShadow != null)
                    {
                        this.xShadow.bToBeDestroyed = true;
                        this.xShadow = null;
                    }
                    this.iCounter = 0;
                    // The two longest spore flights start the counter at -120 or -80 instead of 0.
                    if (this.enAirAction == AirAction.DropExplodingShitAllOverThePlaceThenLand)
                    {
                        this.iCounter = -120;
                    }
                    else if (this.enAirAction == AirAction.GoToSpotDroppingShroomsThenLand)
                    {
                        this.iCounter = -80;
                    }
                }
            }
            else if (this.enCurrentAction == Action.LandedSoftly)
            {
                // A soft landing holds for 10 frames, then returns sync to the server and idles.
                if (this.iCounter == 10)
                {
                    SendClientInstruction(13);
                    this.enCurrentAction = Action.Chillin;
                    this.iCounter = 0;
                }
            }
            else if (this.enCurrentAction == Action.Chicken && this.iCounter == 150)
            {
                this.xOwner.xTransform.SetBoth(this.xReplacementChicken.xTransform.v2Pos);
                this.xReplacementChicken.xTransform.SetBoth(new Vector2(10000, 30000));
                Program.game._EffectMaster_AddEffect(new SortedAnimated(this.xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectD, RenderMaster.SubRenderLayer.AboveSorted, SoG.Level.WorldRegion.NotLoaded));
                this.enCurrentAction = Action.Chillin;
                this.iCounter = 0;
                this.enPotionColor = PotionColor.None;
                this.xOwner.xBaseStats.bDamageIneffective = false;
                this.xOwner.xBaseStats.bUntargetable = false;
                this.xReplacementChicken.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Burning);
                this.xReplacementChicken.xBaseStats.bDamageIneffective = true;
                this.xReplacementChicken.xBaseStats.bUntargetable = true;
            }

            // Clears a "Wait" sub-action once the counter is no longer negative.
            if (this.sSubAction == "Wait" && this.iCounter >= 0)
            {
                this.sSubAction = "";
            }
        }

        public int iPotionDrunkTotal; // The amount of times we drank total
        /// <summary>
        /// Remaining charges of the active potion: 3 for blue, 3 to 5 for green, 1 for white.
        /// </summary>
        public int iPotionState;
        public PotionColor enPotionColor = PotionColor.None;
        public int iPotionCounter;
        /// <summary>
        /// Floating symbol over the boss showing the active buff. It is destroyed when the charges
        /// run out.
        /// </summary>
        public SortedAnimated xPotionIndicator;
        public int iRedPotionsDunked = 0;
        public Enemy xReplacementChicken;
        public enum PotionColor
        {
            None,
            Red,
            White,
            Blue,
            Green
        }

        /// <summary>
        /// Starts the drink animation for the colour, counts the drink and forwards it as
        /// instruction 1. The potion's effect is applied later by the drank-potion callback. Sync
        /// is turned off so each side plays the drink locally.
        /// </summary>
        public void DrinkPotion(PotionColor enColor)
        {
            this.enPotionColor = enColor;
            iPotionDrunkTotal++;
            enCurrentAction = Action.PotionDrink;
            if (enPotionColor == PotionColor.Green)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 44 : 45));
            }
            else if (enPotionColor == PotionColor.Red)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 40 : 41));
            }
            else if (enPotionColor == PotionColor.White)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 46 : 47));
            }
            else if (enPotionColor == PotionColor.Blue)
            {
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 42 : 43));
            }
            SendClientInstruction(1, (int)enColor);
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;
        }
        public Vector2 v2DeathPositionTarget;
        public byte byDeathDirection;
        public Rectangle recAllowedDeath = Rectangle.Empty;
        /// <summary>
        /// Dispatches on the first value of the animation event: 0 take-off, 1 ground impact, 2
        /// landing, 3 potion finished, 4 and 5 drink sound start and end, 6 slam sound.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            //Start the flying.
            //Enter air time state: SWITCH SHADOW ON.
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                // While airborne the boss cannot be hit, targeted or killed, and passes through
                // other bodies.
                this.xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                this.xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
                this.xOwner.xBaseStats.bUntargetable = true;
                this.xOwner.xBaseStats.bDeathImmune = true;
                this.xOwner.xRenderComponent.SwitchAnimation((ushort)(12 + (this.xOwner.byAnimationDirection == 1 ? 0 : 1)));
                // The shadow is kept after its animation ends and follows the owner's transform
                // until touchdown.
                Animation aniShadow = new Animation(0,1,CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Troll/Fly/Shadow"), new Vector2(19f,7f), 4, 3, 39, 14, 0, 0, 21, Animation.LoopSettings.Clamp, Animation.CancelOptions.UseAnimationDefault);
                this.xShadow = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, aniShadow));
                this.xShadow.bDestroyAtEnd = false;
                this.xShadow.xRenderComponent.xTransform = this.xOwner.xTransform;

                if (this.enAirAction == AirAction.GoABitThenLand)
                {
                    this.v2RandMoveDir = Utility.RandomizeVector2Direction(this.randAirAttack);
                }
                else if (this.enAirAction == AirAction.JumpAttack)
                {
                    // Aims 40 units short of the target on the near side, then pulls that point
                    // 15% back toward the start, spreading the move over flight + 8 frames. For
                    // example, from (0, 0) to a target at (200, 0): 160, then 136, so with 10
                    // flight frames the step is 136 / 18, about 7.6 per frame.
                    int iFlightTime = this.iJumpAttackTime;
                    Vector2 v2Target;
                    if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.LocalOnly)
                    {
                        v2Target = this.xPlayerLockedOnto.GetBelievedPosition();
                    }
                    else
                    {
                        v2Target = this.v2AmbientFlyTarget;
                    }

                    Vector2 v2BelievedPos = v2Target + new Vector2(40 * (v2Target.X > this.xOwner.xTransform.v2Pos.X ? -1 : 1), 0);
                    v2BelievedPos = Vector2.Lerp(v2BelievedPos, this.xOwner.xTransform.v2Pos, 0.15f);

                    this.v2RandMoveDir = (v2BelievedPos - xOwner.xTransform.v2Pos) / (iFlightTime + 8);
                }
                else if (this.enAirAction == AirAction.DropExplodingShitAllOverThePlaceThenLand)
                {
                    // Massed and exploding flights drift toward the home centre at 0.5 units per
                    // frame before the wander steering takes over.
                    this.v2RandMoveDir = Utility.Normalize(Utility.PointToVector2(recHomeRectangle.Center) - this.xOwner.xTransform.v2Pos);
                    this.v2RandMoveDir *= 0.5f;
                }
                else if (this.enAirAction == AirAction.DropSHROOMSAllOverThePlaceThenLand)
                {
                    this.v2RandMoveDir = Utility.Normalize(Utility.PointToVector2(recHomeRectangle.Center) - this.xOwner.xTransform.v2Pos);
                    this.v2RandMoveDir *= 0.5f;
                }
                else if (this.enAirAction == AirAction.GoToSpotDroppingShroomsThenLand)
                {
                    // The distance is divided by 128 frames while flight lasts 120, so the air
                    // phase covers 120/128 of the way and landing drift covers part of the rest.
                    int ifTime = 120;
                    this.v2RandMoveDir = (this.v2AmbientFlyTarget - this.xOwner.xTransform.v2Pos) / (ifTime + 8);
                }

                this.enCurrentAction = Action.InAir;
                this.iCounter = 0;
                return;
            }
            //Ground impact.
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                // The flag is copied before it is cleared, so the impact sprites below can still
                // be enlarged to 1.35 times.
                bool bShockwaveImpact = bSpawnShockwavesOnAttackImpact;
                if (bSpawnShockwavesOnAttackImpact)
                {
                    bSpawnShockwavesOnAttackImpact = false;
                    CAS.Camera.SetShake(40);
                    DalbedexShockwaves();
                }
                // Six impact offsets form an arc in front of the boss. They are mirrored
                // horizontally when it faces direction 3.
                var points = new List<Vector2>();
                points.Add(new Vector2(15f, 22f));
                points.Add(new Vector2(38f, 18f));
                points.Add(new Vector2(61f, 7f));
                points.Add(new Vector2(54f, -8f));
                points.Add(new Vector2(41f, -15f));
                points.Add(new Vector2(21f, -20f));

                if (this.xOwner.byAnimationDirection == 3)
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        points[i] = new Vector2(points[i].X * -1, points[i].Y);
                    }
                }
                foreach (Vector2 v2Off in points)
                {
                    Animation aniImpact = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Desert/Solem/Attack/Impact"), new Vector2(22f, 52f), 4, 4, 45, 53, 0, 0, 21);
                    SortedAnimated sortedAnimatedImpact = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos + v2Off, aniImpact));
                    sortedAnimatedImpact.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight + 1;
                    if (bShockwaveImpact)
                        sortedAnimatedImpact.xRenderComponent.fScale = 1.35f;
                }
            }
            //Enter landing animation state.
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                // Every landing leaves a smoke cloud. A soft landing stops the drift and waits in
                // LandedSoftly, while an attack landing starts the slam.
                Animation aniSmoke = new Animation(0, 1, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Troll/Fly/Smoke"), new Vector2(44f, 32f), 4, 16, 89, 50, 0, 0, 21);
                SortedAnimated sortedAnimatedSmoke = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(this.xOwner.xTransform.v2Pos, aniSmoke));
                sortedAnimatedSmoke.xRenderComponent.fVirtualHeight = this.xOwner.xRenderComponent.fVirtualHeight + 1;

                if (!bLandInAttack)
                {
                    this.xOwner.xRenderComponent.SwitchAnimation((ushort)(20 + (this.xOwner.byAnimationDirection == 1 ? 0 : 1)));
                    this.v2RandMoveDir = Vector2.Zero;
                    this.enCurrentAction = Action.LandedSoftly;
                    this.iCounter = 0;
                }
                else
                {
                    // A blue charge makes the landing slam deal double damage and spawn
                    // shockwaves, and uses up a charge.
                    if (iPotionState > 0 && enPotionColor == PotionColor.Blue)
                    {
                        bSpawnShockwavesOnAttackImpact = true;
                    }
                    Program.game._Enemy_EnterAttackAnimation(this.xOwner, (ushort)(24 + (this.xOwner.byAnimationDirection == 1 ? 0 : 1)));
                    this.enCurrentAction = Action.NormalAttack;
                    this.iCounter = 0;

                    if (iPotionState > 0 && enPotionColor == PotionColor.Blue)
                    {
                        this.xOwner.xAttackPhase.xStats.fDamageModifier = 2f;
                        bSpawnShockwavesOnAttackImpact = true;
                        iPotionState--;
                        if (iPotionState == 0)
                        {
                            if (xPotionIndicator != null)
                            {
                                this.xPotionIndicator.bToBeDestroyed = true;
                                xPotionIndicator = null;
                            }
                            enPotionColor = PotionColor.None;
                        }
                    }
                }
            }
            //Drank potion
            else if (xIns.xEvent.afAlterableValues[0] == 3)
            {
                // Any finished potion blocks all potions for 400 - 20 * difficulty frames and ends
                // the drink sound.
                this.deniActionCooldowns[PlannableAction.Potion_SharedEntry] = 400 - CAS.DifficultySetting * 20;
                this.EndDrinkingSound();
                if (enPotionColor == PotionColor.Red)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    {
                        // Only the deciding side heals, by 15% of max HP; for example, 10000 max
                        // HP heals 1500. Clients get the HP through other means.
                        Program.game._Enemy_Heal(this.xOwner, (int)(xOwner.xBaseStats.iMaxHP * 0.15f));
                    }
                    enPotionColor = PotionColor.None;
                    this.enCurrentAction = Action.Chillin;
                    this.iCounter = 0;
                    iRedPotionsDunked++;
                    if (this.xPotionIndicator != null) xPotionIndicator.bToBeDestroyed = true;
                }
                else if (enPotionColor == PotionColor.Blue)
                {
                    // Blue gives 3 empowered hits. The counter of -10 delays the next decision by
                    // 130 frames. Float jumps are blocked for 400 frames.
                    this.iPotionState = 3;
                    this.enCurrentAction = Action.Chillin;
                    this.iCounter = -10;
                    // The indicator loops its frames 5 to 10, because an instruction jumps back to
                    // frame 5 on frame 10.
                    Animation aniPotionIndicator = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Troll/Potion/Symbol/Sword"), new Vector2(10), 4, 10, 21, 21, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 10 }), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 5 })));

                    SortedAnimated newPotionIndicator = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, aniPotionIndicator);
                    newPotionIndicator.xRenderComponent.xTransform = xOwner.xTransform;
                    newPotionIndicator.xRenderComponent.v2OffsetRenderPos.Y = -50;
                    Program.game._EffectMaster_AddEffect(newPotionIndicator);
                    if(this.xPotionIndicator != null)
                    {
                        xPotionIndicator.bToBeDestroyed = true;
                    }
                    xPotionIndicator = newPotionIndicator;
                    this.deniActionCooldowns[PlannableAction.PotionBlue_Attack] = 1200 - CAS.DifficultySetting * 40;
                    this.deniActionCooldowns[PlannableAction.AllFloatJumpsSharedEntry] = 400;
                }
                else if (enPotionColor == PotionColor.Green)
                {
                    // Green gives 3 dash charges, one more above difficulty 0 and another from
                    // difficulty 3. The counter preset of 55 + 5 * difficulty brings the first
                    // dash 65 - 5 * difficulty frames later.
                    this.iPotionState = 3;
                    if (CAS.DifficultySetting > 0) this.iPotionState++;
                    if (CAS.DifficultySetting >= 3) this.iPotionState++;
                    this.enCurrentAction = Action.Chillin;
                    this.iCounter = 55 + CAS.DifficultySetting * 5;
                    Animation aniPotionIndicator = new Animation(0, 0, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Troll/Potion/Symbol/Wing"), new Vector2(10), 4, 10, 21, 21, 0, 0, 10, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, false, false, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 10 }), new AnimInsEvent(AnimInsEvent.EventType.GoToFrame, new float[] { 5 })));

                    SortedAnimated newPotionIndicator = SortedAnimated.CreateChameleon(xOwner.xTransform.v2Pos, aniPotionIndicator);
                    newPotionIndicator.xRenderComponent.xTransform = xOwner.xTransform;
                    newPotionIndicator.xRenderComponent.v2OffsetRenderPos.Y = -50;
                    Program.game._EffectMaster_AddEffect(newPotionIndicator);
                    if (this.xPotionIndicator != null)
                    {
                        this.xPotionIndicator.bToBeDestroyed = true;
                    }
                    xPotionIndicator = newPotionIndicator;
                    this.deniActionCooldowns[PlannableAction.PotionGreen_Speed] = 1000 - CAS.DifficultySetting * 40;
                }
                else if (enPotionColor == PotionColor.White)
                {
                    // White hides the boss far away and puts the chicken in its place, making the
                    // chicken hittable and the boss immune. The Chicken state swaps them back
                    // after 150 frames. A 6000-frame cooldown follows.
                    this.iPotionState = 1;
                    this.iPotionCounter = 0;
                    this.enCurrentAction = Action.Chicken;
                    this.iCounter = 0;
                    this.xOwner.xBaseStats.bDamageIneffective = true;
                    this.xOwner.xBaseStats.bUntargetable = true;
                    this.xOwner.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.Burning);
                    if (this.xPotionIndicator != null) xPotionIndicator.bToBeDestroyed = true;
                    this.xReplacementChicken.xBaseStats.bDamageIneffective = false;
                    this.xReplacementChicken.xBaseStats.bUntargetable = false;

                    Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects.PoofEffectD, RenderMaster.SubRenderLayer.AboveSorted, SoG.Level.WorldRegion.NotLoaded));
                    xReplacementChicken.xTransform.SetBoth(this.xOwner.xTransform.v2Pos);
                    xOwner.xTransform.SetBoth(new Vector2(10000, 30000));

                    this.deniActionCooldowns[PlannableAction.PotionWhite_Chicken] = 6000;
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4)
            {
                // Stops any drink sound still playing before starting a new one, so they do not
                // stack.
                if (cuePotionDrink != null) cuePotionDrink.Stop();
                cuePotionDrink = Program.game.xSoundSystem.PlayCue("RemediDrink_Start", xOwner.xTransform);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5)
            {
                this.EndDrinkingSound();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 6)
            {
                Program.game.xSoundSystem.PlayCue("RemediAttack_Slam", xOwner.xTransform);
            }
        }
        /// <summary>
        /// Spawns one piece of visual debris. A variant of -1 picks 0 to 2 at random from the
        /// visual random source, leaving logic randomness untouched.
        /// </summary>
        public static void CreateDebris(Vector2 v2Position, int iVariant = -1)
        {
            if (iVariant == -1)
            {
                iVariant = CAS.RandomInVisual.Next(3);
            }
            // Variant 0 is a static chunk thrown 8 to 20 units outward in an arc. It fades out and
            // turns by a quarter turn either way or a half turn in steps.
            if (iVariant == 0)
            {
                Animation aniStatic = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Troll/Debris/DebrisStatic"), new Vector2(5f, 4f), 4, 1, 10, 8, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true);
                Vector2 v2Push =  Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                Vector2 v2Pos = v2Position + v2Push * 3;
                SortedAnimated sortedAnimatedDeathEffect = Program.game._EffectMaster_AddEffect(SortedAnimated.CreateChameleon(v2Pos, aniStatic));
                sortedAnimatedDeathEffect.bDestroyAtEnd = false;
                Watchers.WhateverFlyingInArcWatcher xWatcher = Program.game._EntityMaster_AddWatcher(new Watchers.WhateverFlyingInArcWatcher(sortedAnimatedDeathEffect, sortedAnimatedDeathEffect.xTransform.v2Pos, v2Position + v2Push * (8 + (float)CAS.RandomInVisual.NextDouble() * 12), 30 + CAS.RandomInVisual.Next(15), 40 + CAS.RandomInVisual.Next(20), 0xFFFF,.5f, 0f)) as Watchers.WhateverFlyingInArcWatcher;
                xWatcher.fSecondLoopFraction = .5f;
                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(sortedAnimatedDeathEffect.xRenderComponent, 12, 200, sortedAnimatedDeathEffect), false);
                int iRot = CAS.RandomInVisual.Next(3);
                float rotAmount = (float)(Math.PI / 2);
                if (iRot == 1) rotAmount = (float)(-Math.PI / 2);
                else if (iRot == 2) rotAmount = (float)(Math.PI);
                Program.game._EntityMaster_AddWatcher(new Watchers.RotateInSteps(sortedAnimatedDeathEffect.xRenderComponent, rotAmount, 4 + CAS.RandomInVisual.Next(2), 75, true));
            }
            else
            {
                // Variants 1 and 2 slide outward with 0.98 drag per frame and delete themselves on
                // frame 14 of their animation.
                Vector2 v2Push =  Utility.RandomizeVector2Direction(CAS.RandomInVisual);
                Vector2 v2Pos = v2Position + v2Push * 3;
                if (iVariant == 2)
                {
                    Animation aniStatic = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Troll/Debris/DebrisB"), new Vector2(8f, 28f), 4, 16, 16, 31, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 14 }), new AnimInsEvent(AnimInsEvent.EventType.SoftDeleteRenderComponent)));
                    SortedAnimated sortedAnimatedDeathEffect = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Pos, aniStatic, v2Push, 180, 12, new Vector2(.98f, .98f),RenderMaster.SubRenderLayer.Unregistered));
                    sortedAnimatedDeathEffect.bDestroyAtEnd = false;
                }
                else
                {
                    
                    Animation aniStatic = new Animation(3, 3, CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Bosses/Troll/Debris/DebrisA"), new Vector2(6f, 28f), 4, 16, 12, 31, 0, 0, 16, Animation.LoopSettings.Looping, Animation.CancelOptions.IgnoreIfPlaying, true, true, new AnimationInstruction(new AnimInsCriteria(AnimInsCriteria.Criteria.TriggerAtFrameX, new float[] { 14 }), new AnimInsEvent(AnimInsEvent.EventType.SoftDeleteRenderComponent)));
                    SortedAnimated sortedAnimatedDeathEffect = Program.game._EffectMaster_AddEffect(_Effect_MovingAnimated.CreateChameleon(v2Pos, aniStatic, v2Push, 180, 12, new Vector2(.98f, .98f), RenderMaster.SubRenderLayer.Unregistered));
                    sortedAnimatedDeathEffect.bDestroyAtEnd = false;
                }
            }

        }
        /// <summary>
        /// Plays the end cue even when no start cue is running.
        /// </summary>
        public void EndDrinkingSound()
        {
            if (cuePotionDrink != null)
            {
                cuePotionDrink.Stop();
            }
            cuePotionDrink = null;
            Program.game.xSoundSystem.PlayCue("RemediDrink_End", xOwner.xTransform);
        }
        /// <summary>
        /// Builds an expanding shockwave from a centre 38 units in front of the boss, nudged
        /// vertically for up or down facing. A blast at the centre goes off first, then rings at
        /// radius 40, 80 up to 240, each delayed 4 frames more than the one before.
        /// </summary>
        public void DalbedexShockwaves()
        {
            Vector2 v2Direction = Utility.AnimationDirectionToVector2(xOwner.byAnimationDirection);
            Vector2 v2Center = xOwner.xTransform.v2Pos + (v2Direction * 38f);
            if (v2Direction.Y < 0)
            {
                v2Center.Y += 20f;
            }
            else if (v2Direction.Y > 0)
            {
                v2Center.Y -= 10f;
            }
            int iSpawnDirList = 7;
            List<int> lNoSpawnDirs = new List<int>();
            float fBreadthBetweenShockwaves = 40f;
            float fStartOffset = 0f;
            int iType = 3;
            var firstExplosion = Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt, xOwner, v2Center) as _EnemySpells_ZhamlaDelayedLightningBolt;
            firstExplosion.iDalbedexVersion = iType;
            firstExplosion.xAttackPhasePlayer.xStats.iBaseDamage = 150;
            firstExplosion.xAttackPhasePlayer.xStats.bIgnoreShield = true;
            firstExplosion.xAttackPhasePlayer.xStats.fKnockBack = 14;
            firstExplosion.iDelayBeforeCreation = 0;
            firstExplosion.iDelayBeforeGo = 42;
            firstExplosion.sSoundOnBlow = "Dalbedex_Explosions";
            firstExplosion.bSoundIsInterface = true;

            for (int i = 1; i < iSpawnDirList; i++)
            {
                float fActualBreadth = i * fBreadthBetweenShockwaves + fStartOffset;
                float iMaxArrayWidth = 20;
                // Bolts are spaced about 20 units apart around each ring. At radius 40 that is 251
                // / 20, so 12 bolts; at radius 240, 75 bolts.
                int iShockwavesInRing = (int)((fActualBreadth * 2 * (float)Math.PI) / iMaxArrayWidth);
                for (int jj = 0; jj < iShockwavesInRing; jj++)
                {
                    if (lNoSpawnDirs.Contains(jj)) continue;
                    float actualAngle = jj * ((float)(Math.PI * 2) / iShockwavesInRing);
                    Vector2 v2WhereToBlow = v2Center + Utility.RadiansToVector2(actualAngle) * fActualBreadth;

                    // Points inside static collision are skipped, so walls cut gaps in the rings.
                    if (Program.game._CollisionMaster_CheckVsStatic(v2WhereToBlow, 5, 1)) continue;

                    var xDelayedBolt = Program.game._EntityMaster_AddNonReferentialSpellInstance(SpellCodex.SpellTypes._EnemySkill_ZhamlaTaiMing_DelayedLightningBolt, xOwner, v2WhereToBlow) as _EnemySpells_ZhamlaDelayedLightningBolt;
                    xDelayedBolt.iDalbedexVersion = iType;
                    xDelayedBolt.xAttackPhasePlayer.xStats.iBaseDamage = 150;
                    xDelayedBolt.xAttackPhasePlayer.xStats.bIgnoreShield = true;
                    xDelayedBolt.xAttackPhasePlayer.xStats.fKnockBack = 14;
                    xDelayedBolt.iDelayBeforeCreation = i * 4;
                    xDelayedBolt.iDelayBeforeGo = 42;
                }
            }
        }
    }
    
}
