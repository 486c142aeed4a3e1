/*
 * Runs a plant enemy that stays put and grows vines, through a per-tick counter and the state held
 * in enCurrentAction. OnUpdate adds one to iCounter each tick and steps through Chillin,
 * PrepareAttack and GoAttack; off clients, Chillin looks for a target within fAggroDistance and
 * calls PrepareForSporeAttack to choose vine target spots. SpawnPreparedSpores turns those spots
 * into vines, either from an animation callback or on landing after a carrier throws the clump.
 * The server sends the chosen spots, the first spell ID and a random seed to clients as message
 * type 2, so clients build matching vines; death and animation changes travel as client
 * instructions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoG;

namespace Behaviours
{
    /// <summary>
    /// Plantea Hostilis.
    /// </summary>
    public class MossClumpAI : EnemyBehaviour, CanBePickedUp
    {
        /// <summary>
        /// Tick counter, raised at the top of every OnUpdate and reset to 0 on state changes; a
        /// negative value gives a pause that ends once it climbs back to 0.
        /// </summary>
        private int iCounter = 0;
        /// <summary>
        /// Goes down by one every OnUpdate, even after death; Kill sets it to 20000.
        /// </summary>
        private int iNextHardUpdate = 0;
        /// <summary>
        /// Set only by Kill; it blocks a second Kill and makes OnUpdate return right after the
        /// counters move.
        /// </summary>
        private bool bGonnaDie = false;
        private int iCurrentSpeed = 0;
        /// <summary>
        /// Started by animation callback value 1 only while null; Kill stops it and sets it back to
        /// null.
        /// </summary>
        public SoundSystem.CueWrapper cueIdleNoise;
        /// <summary>
        /// Seeded with the same value on server and clients, through message type 2, so each vine's
        /// grow delay of 140 + Next(45) comes out the same on every machine.
        /// </summary>
        public System.Random randSporeHeight;
        /// <summary>
        /// Each accepted vine target is added here, and PrepareForSporeAttack reads this list on
        /// every moss clump to keep new targets at least 12 units from spots already taken.
        /// </summary>
        public List<Vector2> lv2OccupiedVineSpots = new List<Vector2>(); 

        /// <summary>
        /// The first ID to use in the actual thing. The following spawned ones will have IDs in order from there. 
        /// </summary>
        public ushort iSporeIDStart;

        /// <summary>
        /// Assigned directly in many places rather than through ChangeAction, so those assignments
        /// leave sSubAction as it was.
        /// </summary>
        public Action enCurrentAction;

        /// <summary>
        /// Vines spawned by the Clump. 
        /// </summary>
        public List<_EnemySpells_MossClumpSporeVine> lxVines = new List<_EnemySpells_MossClumpSporeVine>();

        /// <summary>
        /// Distance at which it can aggro. 
        /// </summary>
        public float fAggroDistance = 300;

        /// <summary>
        /// Turns off animation, position and tick syncing with the server, so clients run this
        /// behaviour themselves from messages and instructions. Aggro range is 300, or 1000 in
        /// rogue-like mode.
        /// </summary>
        public MossClumpAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            xOwner.bSyncTicksWithServerAnimation = false;

            if (Program.game.xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000;
            }
        }

        /// <summary>
        /// Sets the aggro range to 1000 whatever it was before, including the 600 set by
        /// OnHitByAttack.
        /// </summary>
        public override void MakeAgressive()
        {
            fAggroDistance = 1000;
        }

        /// <summary>
        /// Horizontal step added to the position on each tick of a throw; Monkey_Throw sets it and
        /// OnHitByAttack clears it.
        /// </summary>
        Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// Vine targets for the current spore attack, filled by PrepareForSporeAttack on the server
        /// or by message type 2 on clients, then read by SpawnPreparedSpores.
        /// </summary>
        public List<Vector2> lv2TargetsThisCycle = new List<Vector2>();

        /// <summary>
        /// Subaction. 
        /// </summary>
        public string sSubAction = "";

        #region Pickup vars.

        /// <summary>
        /// Landing point handed to Monkey_Throw and used to build the per-tick step.
        /// </summary>
        public Vector2 v2ThrowTarget = Vector2.Zero;

        /// <summary>
        /// Carrier stored by Monkey_FlagForPickup.
        /// </summary>
        public MonkeyAI xMonkeyForThrow;

        /// <summary>
        /// Shadow drawn under the clump while it flies; alpha 0 hides it when the clump is on the
        /// ground.
        /// </summary>
        public StaticRenderComponent xThrowShadowRC;

        /// <summary>
        /// These starting values are replaced by -4.5 and 0.09 in Monkey_Throw before the throw arc
        /// reads them.
        /// </summary>
        float fThrowStartVelocity = -6;
        float fVelocityDerivate = 0.25f;

        // In the air.
        public float fYVelocity; 

        #endregion

        /// <summary>
        /// A carrier may grab the clump only while it is idle in Chillin, not while spawning,
        /// attacking or already carried.
        /// </summary>
        public bool CanBePickedUp()
        {
            if (enCurrentAction == Action.Chillin)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// OnUpdate has no branch for MonkeyPickup_Waiting, so the clump does nothing until
        /// Monkey_Pickup or Monkey_Throw is called.
        /// </summary>
        public void Monkey_FlagForPickup(MonkeyAI xCarrier)
        {
            xMonkeyForThrow = xCarrier;
            enCurrentAction = Action.MonkeyPickup_Waiting;
        }

        /// <summary>
        /// Makes the clump untargetable and guarded and turns off every collider group while
        /// carried; landing in OnUpdate turns them back on.
        /// </summary>
        public void Monkey_Pickup()
        {
            xOwner.xBaseStats.bUntargetable = true;
            xOwner.xBaseStats.bUltimateGuard = true;

            enCurrentAction = Action.MonkeyPickup_Idle;

            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.All);

            xOwner.xRenderComponent.SwitchAnimation(4);
        }

        /// <summary>
        /// Arc: fYVelocity starts at -4.5 and gains 0.09 per tick, so it climbs for about 50 ticks
        /// and the offset goes from -30 to about -140. It then falls with 0.24 per tick for about
        /// 34 more ticks, roughly 84 ticks in all, which is why the step is the distance divided by
        /// 84.
        /// </summary>
        public void Monkey_Throw(Vector2 v2TargetPos)
        {
            fThrowStartVelocity = -4.5f;
            fVelocityDerivate = 0.09f;
            fYVelocity = fThrowStartVelocity;

            xOwner.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -30);

            // Only the server or a single player chooses the vine targets, 20 + 8 ×
            // DifficultySetting of them, for example 36 at setting 2. They spawn when the clump
            // lands.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                PrepareForSporeAttack(20 + (CAS.DifficultySetting * 8));
            }

            enCurrentAction = Action.MonkeyPickup_Thrown;

            v2ThrowTarget = v2TargetPos;

            // Unit direction to the target, scaled so 84 steps cover the full distance.
            v2RandMoveDir = Utility.Normalize(v2ThrowTarget - xOwner.xTransform.v2Pos);
            v2RandMoveDir = v2RandMoveDir * Vector2.Distance(v2ThrowTarget, xOwner.xTransform.v2Pos) / 84;

            xOwner.xRenderComponent.SwitchAnimation(5);

            // The throw branch of OnUpdate reads iCounter, for example to play a sound at tick 54.
            iCounter = 0;

            // OnCreation skips making the shadow when the local player is not yet set up with the
            // server, so it is made here on first need.
            if (xThrowShadowRC == null)
                xThrowShadowRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Statue/Jump/Shadow"), xOwner.xTransform);

            xThrowShadowRC.fAlpha = 1;
        }

        /// <summary>
        /// Only the server or a single player kills; instruction 0 makes each client run its own
        /// Kill through InstructionsFromServer.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                Kill();
                SendClientInstruction(0);
            }
        }

        /// <summary>
        /// Kill this Thing.
        /// </summary>
        public void Kill()
        {
            // Kill can be reached both from OnDeathOverride and from instruction 0, so only the
            // first call does any work.
            if (bGonnaDie)
            {
                return;
            }
            xOwner.bToBeDestroyed = true;
            iNextHardUpdate = 20000;
            if (cueIdleNoise != null)
            {
                cueIdleNoise.Stop();
                cueIdleNoise = null;
            }
            Program.game.xSoundSystem.PlayCue("PlanteaHostilis_Death", xOwner.xTransform);

            // Combat colliders go off and the movement collider turns ghost, so the dying clump
            // neither hits nor blocks.
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xAttackPhase.CancelPhase();

            xOwner.bSyncAnimationWithServer = false;
            xOwner.bSyncNetworkPosition = false;

            xOwner.bDefeated = true;

            bGonnaDie = true;

            // Eight debris pieces, each picking one of two effect IDs that start at 11078, at a
            // speed of 0.5 to 2 in a random direction.
            int iLeftAmount = 8;

            for (int i = 0; i < iLeftAmount; i++)
            {
                int iRandPlant = CAS.RandomInVisual.Next(2);
                SortedAnimated.SortedAnimatedEffects enShroomType = (SortedAnimated.SortedAnimatedEffects)(11078 + iRandPlant);

                _Effect_MovingAnimatedWithCollision xLeft = Program.game._EffectMaster_AddEffect(
                    new _Effect_MovingAnimatedWithCollision(xOwner.xTransform.v2Pos,
                    enShroomType,
                    Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (0.5f + (float)CAS.RandomInVisual.NextDouble() * 1.5f), 1000, 0, 0.94f));

                // Gives each piece a radius-4 movement collider and registers it as a ghost
                // collider.
                xLeft.xCollisionComponent.xMovementCollider = new SphereCollider(4, Vector2.Zero, xLeft.xTransform, 0, xLeft); // Resize.
                Program.game.xCollisionMaster.RegisterGhostCollider(xLeft.xCollisionComponent.xMovementCollider);
            }

            // Add little sparkles. 
            iLeftAmount = 16;
            // Sixteen lighter effects from the two IDs that start at 11080, at a speed of 1 to 3.
            for (int i = 0; i < iLeftAmount; i++)
            {
                int iRandPlant = CAS.RandomInVisual.Next(2);
                SortedAnimated.SortedAnimatedEffects enShroomType = (SortedAnimated.SortedAnimatedEffects)(11080 + iRandPlant);

                Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos,
                    enShroomType,
                    Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (1f + (float)CAS.RandomInVisual.NextDouble() * 2f), 90, 20, 0.9f, RenderMaster.SubRenderLayer.Unregistered) { iSlowFallVersion = 1 });

            }

            Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos,
                SortedAnimated.SortedAnimatedEffects.MossClumpDeath));
        }

        /// <summary>
        /// Change behaviour. 
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            // Used for network-driven changes; clearing the sub-action ends any "Wait" pause.
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Send action to client. 
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            // Message type 1 layout: byte 1, action as int, sub-action string, reset flag.
            // OnAdvancedNetworkMessage reads it back in this order.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage xOut = CreateMessage();
                xOut.Write((byte)1);
                xOut.Write((int)enCurrentAction);
                xOut.Write(sSubAction);
                xOut.Write(bResetCounter);
                SendMessage(xOut);
            }
        }

        /// <summary>
        /// A hit spark shows only for unshielded hits while effects are on. It is attached to the
        /// struck actor's transform and raised by the clump's own virtual height.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (!xAtColData.bShielded && Program.game.bEffectsOn)
            {
                IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0, -10);
            }
        }

        /// <summary>
        /// The first byte picks the layout: 0 is a locked target, 1 is the action from SendAction,
        /// 2 is the vine data from PrepareForSporeAttack. Fields must be read in the order they
        /// were written.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte bySwitch = msg.ReadByte();
            if (bySwitch == 0)
            {
                // A null target puts the clump back in Chillin with the counter at zero.
                xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (bySwitch == 1)
            {
                Action enAction = (Action)msg.ReadInt32();
                ChangeAction(enAction);
                // ChangeAction has just cleared the sub-action; the value sent replaces it.
                sSubAction = msg.ReadString();
                bool bResetCounter = msg.ReadBoolean();

                if (bResetCounter)
                {
                    iCounter = 0;
                }

            }
            else if (bySwitch == 2)
            {
                // Replaces any earlier targets with the server's list; SpawnPreparedSpores then
                // uses the same ID start and seed.
                lv2TargetsThisCycle.Clear();
                iSporeIDStart = msg.ReadUInt16();
                randSporeHeight = new Random(msg.ReadInt32());
                byte byCount = msg.ReadByte();
                for (int i = 0; i < byCount; i++)
                {
                    lv2TargetsThisCycle.Add(msg.ReadVector2());
                }
            }
        }

        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // While alive, a hit clears the throw drift vector.
            if (!bGonnaDie)
            {
                v2RandMoveDir = Vector2.Zero;
            }

            base.OnHitByAttack(xAtColData, xAtPhase);

            // Being hit widens aggro range to at least 600, keeping the 1000 range of rogue-like mode
            // or MakeAgressive.
            fAggroDistance = Math.Max(fAggroDistance, 600);
        }

        /// <summary>
        /// Creates a bunch of vines that then attack. 
        /// </summary>
        public void PrepareForSporeAttack(int iOverrideAmount = -1)
        {
            // Clients leave here and get their targets through message type 2. By default there
            // are 4 + DifficultyModifier vines. The method reserves a block of that many IDs from
            // the shared pool and seeds the grow delays with a value from 0 to 9999.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                return;
            }
            int iAmount = 4 + CAS.DifficultyModifier;
            if (iOverrideAmount > 0)
            {
                iAmount = iOverrideAmount;
            }
            iSporeIDStart = ISpellInstance.iIDPool;
            ISpellInstance.iIDPool += (ushort)iAmount;
            int iRandomness = CAS.RandomInLogic.Next(10000);
            randSporeHeight = new Random(iRandomness);

            OutMessage xOutStartVines = null;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                xOutStartVines = CreateMessage();
                xOutStartVines.Write((byte)2);
                xOutStartVines.Write(iSporeIDStart);
                xOutStartVines.Write(iRandomness);
            }

            // Collects the behaviour of every moss clump, this one included, so a new target can't
            // fall within 12 units of a spot any clump has already taken, even one picked earlier
            // in this same loop.
            List<Enemy> lxClumps = Program.game.GetEnemiesOfType(EnemyCodex.EnemyTypes.TimeTemple_Moss, true);
            List<MossClumpAI> xClumps = new List<MossClumpAI>();
            for (int i = 0; i < lxClumps.Count; i++)
            {
                xClumps.Add(lxClumps[i].xBehaviour as MossClumpAI);
            }

            lv2TargetsThisCycle.Clear();
            int iSafety = 0;


            List<Vector2> lv2CurrentPlayers = new List<Vector2>();
            // Only above the lowest difficulty, players who are alive and targetable add a
            // predicted position, 0.4 ahead, to place vines under.
            if (CAS.DifficultySetting > 0)
            {
                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                {
                    if (!xView.xViewStats.bIsDead && !xView.xEntity.xBaseStats.bUntargetable)
                    {
                        lv2CurrentPlayers.Add(xView.xEntity.GetBelievedPosition(0.4f));
                    }
                }
            }

            // On Hard, some go directly under the players. 
            while(lv2TargetsThisCycle.Count < iAmount)
            {
                Vector2 v2RandomTarget = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);

                if (lv2CurrentPlayers.Count > 0)
                {
                    if (recHomeRectangle.Contains(Utility.Vector2ToPoint(lv2CurrentPlayers[0])))
                    {
                        v2RandomTarget = lv2CurrentPlayers[0];
                    }
                    lv2CurrentPlayers.RemoveAt(0);
                }

                bool bGood = true;
                if (Program.game._CollisionMaster_CheckVsStatic(v2RandomTarget, xOwner.xCollisionComponent.ibitCurrentColliderLayer, 1))
                {
                    bGood = false;
                }

                for (int i = 0; i < xClumps.Count; i++)
                {
                    for (int j = 0; j < xClumps[i].lv2OccupiedVineSpots.Count; j++)
                    {
                        if (Vector2.Distance(xClumps[i].lv2OccupiedVineSpots[j], v2RandomTarget) < 12)
                        {
                            bGood = false;
                        }
                    }
                }

                if (bGood)
                {
                    lv2TargetsThisCycle.Add(v2RandomTarget);
                    lv2OccupiedVineSpots.Add(v2RandomTarget);
                }
                
                // Caps attempts at iAmount × 3 + 100, for example 112 when iAmount is 4, so
                // crowded areas can end with fewer targets than asked for.
                iSafety++;
                if (iSafety >= iAmount * 3 + 100)
                {
                    break;
                }
            }

            // Send message to clients. 
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // The count is written as one byte, to match the ReadByte in message type 2.
                xOutStartVines.Write((byte)lv2TargetsThisCycle.Count);
                for (int i = 0; i < lv2TargetsThisCycle.Count; i++)
                {
                    xOutStartVines.Write(lv2TargetsThisCycle[i]);
                }
                SendMessage(xOutStartVines);
            }
        }

        /// <summary>
        /// Until the local player is set up with the server, no state is set here. Otherwise the
        /// clump starts in Spawning as a ghost, untargetable, guarded and with no combat colliders,
        /// until animation callback value 1 undoes this.
        /// </summary>
        public override void OnCreation()
        {
            if (!CAS.LocalPlayer.bInitializedToServer)
                return;

            xThrowShadowRC = new StaticRenderComponent(CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Statue/Jump/Shadow"), xOwner.xTransform);
            Program.game.xRenderMaster.RegisterShadowLayer(xThrowShadowRC, 60);
            xThrowShadowRC.fAlpha = 0;

            enCurrentAction = Action.Spawning;
            xOwner.xRenderComponent.SwitchAnimation(100);
            xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.Ghost);
            xOwner.xBaseStats.bUltimateGuard = true;
            xOwner.xBaseStats.bUntargetable = true;
            xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
        }

        /// <summary>
        /// Can run from animation callback value 0 and from landing a throw; each call spawns one
        /// vine per entry in lv2TargetsThisCycle.
        /// </summary>
        public void SpawnPreparedSpores()
        {
            // Circles.
            for (int i = 0; i < 50; i++)
            {
                // Colours cycle blue, purple, white by i % 3.
                string sColor = "Blue";
                if (i % 3 == 1)
                {
                    sColor = "Purple";
                }
                else if (i % 3 == 2)
                {
                    sColor = "White";
                }

                // Each particle goes upward within ±45° of straight up, at a speed of 1 to 4, and
                // fades by 0.93 to 0.98.
                Vector2 v2DirVector = Utility.RotateDirectionVector(new Vector2(0, -1), -(MathHelper.Pi / 4) + (float)CAS.RandomInVisual.NextDouble() * MathHelper.Pi / 2);
                v2DirVector *= 1 + 3 * (float)CAS.RandomInVisual.NextDouble();
                float fFade = 0.93f + 0.05f * (float)CAS.RandomInVisual.NextDouble();

               _Effect_MovingAnimated xEft = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(xOwner.xTransform.v2Pos + new Vector2(0, 0), CAS.RegionContent.Load<Texture2D>("Sprites/Monster/Tai Ming/Moss/Attack/Particle/" + sColor), new Vector2(2, 2), v2DirVector, 60, 10, new Vector2(fFade), RenderMaster.SubRenderLayer.Sorted));
               xEft.bMoveOffsetNotPosition = true;
               xEft.xRenderComponent.v2OffsetRenderPos += v2DirVector * 3;
            }
            
            // Circles end. 

            foreach (Vector2 v2TargetSpot in lv2TargetsThisCycle)
            {
                _EnemySpells_MossClumpSporeVine xVine;
                // Vine IDs run one after another from iSporeIDStart, which moves past each ID it
                // hands out, matching the block reserved in PrepareForSporeAttack.
                xVine = (_EnemySpells_MossClumpSporeVine)Program.game._EntityMaster_AddSpellInstance(iSporeIDStart++, SpellCodex.SpellTypes._MossClumpSporeVine, xOwner, xOwner.xTransform.v2Pos, false, v2TargetSpot.X, v2TargetSpot.Y);

                xVine.v2TargetPlace = v2TargetSpot;

                // Grow delay of 140 to 184 ticks, taken from the shared seeded generator so
                // clients get the same values.
                int iTimeBeforeGrow = 140 + randSporeHeight.Next(45);
                xVine.iTimeBeforePlant = iTimeBeforeGrow;

                xVine.xOwnerBehaviour = this;
                xVine.iAttackCooldown = 100;
                xVine.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                xVine.iBitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;

                // The spore speed is the distance over the grow delay, so it reaches its target as
                // planting begins; for example, 184 units over 140 ticks is about 1.31 per tick.
                xVine.v2DirSpeed = Utility.Normalize(xVine.v2TargetPlace - xVine.xTransform.v2Pos);
                xVine.v2DirSpeed *= Vector2.Distance(xVine.v2TargetPlace, xVine.xTransform.v2Pos) / iTimeBeforeGrow;

                xVine.enState = _EnemySpells_MossClumpSporeVine.State.Spore;

                lxVines.Add(xVine);
            }
        }

        /// <summary>
        /// Matches the instruction IDs the server sends: 0 kills, 1 plays the prepare animation, 2
        /// plays the attack animation.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill();
                return;
            }
            else if (byInstructionID == 1)
            {
                xOwner.xRenderComponent.SwitchAnimation(1);
                return;
            }
            else if (byInstructionID == 2)
            {
                xOwner.xRenderComponent.SwitchAnimation(3);
            }
        }

        /// <summary>
        /// The first alterable value of the animation event picks the step: 0 spawns vines, 1 ends
        /// spawn protection and starts the idle cue, 2 returns to Chillin.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0)
            {
                SpawnPreparedSpores();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1)
            {
                xOwner.xCollisionComponent.SetPropertyInGroup(CollisionComponent.ColliderGroup.Movement, CollisionComponent.ColliderProperty.NonGhost);
                xOwner.xBaseStats.bUltimateGuard = false;
                xOwner.xBaseStats.bUntargetable = false;
                xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);

                if (cueIdleNoise == null)
                {
                    cueIdleNoise = Program.game.xSoundSystem.PlayCue("ThornWorm_Death", xOwner.xTransform);
                }

            }
            else if (xIns.xEvent.afAlterableValues[0] == 2)
            {
                enCurrentAction = Action.Chillin;
            }
        }

        /// <summary>
        /// Clients run the same logic; in Chillin and PrepareAttack they leave early and wait for
        /// server instructions.
        /// </summary>
        public override void OnClientUpdate()
        {
            OnUpdate();
        }

        public override void OnUpdate()
        {
            // Both counters move before the death check, so they keep going after Kill.
            iCounter++;
            iNextHardUpdate--;

            if (bGonnaDie)
            {
                return;
            }

            // "Wait" holds the clump until iCounter, set to -30, climbs back to 0, which takes 30
            // ticks, then clears and goes on in the same tick.
            if (sSubAction == "Wait")
            {
                if (iCounter >= 0)
                {
                    sSubAction = "";
                }
                else
                {
                    return;
                }
            }

            // Removes destroyed vines; the i-- keeps the next entry from being skipped after
            // RemoveAt.
            for (int i = 0; i < lxVines.Count; i++)
            {
                if (lxVines[i].bToBeDestroyed)
                {
                    lxVines.RemoveAt(i);
                    i--;
                }
            }

            if (enCurrentAction == Action.Chillin)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }

                // The idle time before attacking is 120 ticks, or 45 for elites; pacified clumps
                // never attack.
                int iMaxTime = 120;
                if (bIsElite)
                    iMaxTime = 45;

                if (iCounter >= iMaxTime  && !bPacified)
                {
                    float fDist;
                    WorldActor xClosest = FindTarget(TargetSearchParameters.Closest, fAggroDistance, out fDist);

                    // With no target, the clump waits 30 ticks and then needs the full idle time
                    // again, so searches come 150 ticks apart (75 for elites).
                    if (xClosest == null)
                    {
                        sSubAction = "Wait";
                        iCounter = -30;
                        return;
                    }

                    PrepareForSporeAttack();

                    xOwner.xRenderComponent.SwitchAnimation(1);
                    enCurrentAction = Action.PrepareAttack;
                    iCounter = 0;
                    SendClientInstruction(1);
                }
            }
            else if (enCurrentAction == Action.PrepareAttack)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return;
                }

                // Holds the prepare animation for 40 ticks before attacking.
                if (iCounter >= 40)
                {
                    enCurrentAction = Action.GoAttack;
                    iCounter = 0;
                    xOwner.xRenderComponent.SwitchAnimation(3);
                    SendClientInstruction(2);
                }
            }
            else if (enCurrentAction == Action.GoAttack)
            {
                // Attack lasts 90 − 15 × DifficultySetting ticks, for example 60 at setting 2;
                // this branch also runs on clients.
                if (iCounter >= 90 - (CAS.DifficultySetting * 15))
                {
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                }
            }
            else if (enCurrentAction == Action.MonkeyPickup_Thrown)
            {
                // Gravity; after the peak it gains an extra 0.15 per tick, so the fall is faster
                // than the climb.
                fYVelocity += fVelocityDerivate;

                if (fYVelocity > 0)
                {
                    fYVelocity += 0.15f;
                }

                // A ghost image is added every other tick once the fall speed reaches 6, about 25
                // ticks past the peak.
                if (fYVelocity >= 6 && iCounter % 2 == 0) // Add a ghostly trail. 
                {
                    Program.game._EffectMaster_AddEffect(new VFX_GenericGhostImage(xOwner.xTransform.v2Pos, xOwner.xRenderComponent));
                }

                xOwner.xRenderComponent.v2OffsetRenderPos.Y += fYVelocity;

                // Shadow size follows height: offset -30 gives 0.85, -140 or higher gives 0.3. The
                // value is clamped to 0.3 to 1, and alpha never goes below 0.6.
                float fShadowAlpha = 1 - (-xOwner.xRenderComponent.v2OffsetRenderPos.Y / 200);
                if (fShadowAlpha > 1)
                {
                    fShadowAlpha = 1;
                }
                else if (fShadowAlpha < 0.3f)
                {
                    fShadowAlpha = 0.3f;
                }
                xThrowShadowRC.fAlpha = Math.Max(fShadowAlpha, 0.6f);
                xThrowShadowRC.fScale = fShadowAlpha;

                xOwner.xTransform.v2Pos += v2RandMoveDir;


                // Tick 54 falls just after the peak, which is near tick 50.
                if (iCounter == 54)
                {
                    Program.game.xSoundSystem.PlayCue("PlanteaHostilis_ShootSpores", xOwner.xTransform);
                }


                // Land. 
                if (xOwner.xRenderComponent.v2OffsetRenderPos.Y >= 0)
                {
                    // Landing restores targetability and colliders, hides the shadow and spawns
                    // the vines chosen when the throw began. On clients these come from message
                    // type 2.
                    xOwner.xBaseStats.bUntargetable = false;
                    xOwner.xBaseStats.bUltimateGuard = false;

                    xOwner.xRenderComponent.v2OffsetRenderPos.Y = 0;
                    xOwner.xRenderComponent.SwitchAnimation(0);

                    enCurrentAction = Action.Chillin;
                    iCounter = 0;

                    xThrowShadowRC.fAlpha = 0;

                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.All);

                    SpawnPreparedSpores(); // KABLAM. 
                }
            }
        }
        /// <summary>
        /// OnUpdate has branches only for Chillin, PrepareAttack, GoAttack and MonkeyPickup_Thrown;
        /// the other states stay as they are until a callback, message or pickup call changes them.
        /// </summary>
        public enum Action
        {
            /// <summary>
            /// Idle. 
            /// </summary>
            Chillin,

            /// <summary>
            /// Moving around. 
            /// </summary>
            Walkin,

            /// <summary>
            /// Prepare for the Landing. 
            /// </summary>
            PrepareAttack,

            /// <summary>
            /// Meet the Ground. 
            /// </summary>
            GoAttack,

            /// <summary>
            /// Hit by attack. 
            /// </summary>
            TakingDamage,

            /// <summary>
            /// Only used when spawned on this level initially. 
            /// </summary>
            Spawning,

            /// <summary>
            /// Waiting for pickup!
            /// </summary>
            MonkeyPickup_Waiting,

            /// <summary>
            /// Monkey has pickep!
            /// </summary>
            MonkeyPickup_Idle,

            /// <summary>
            /// In the sky!!!
            /// </summary>
            MonkeyPickup_Thrown,
        }
    }
}
