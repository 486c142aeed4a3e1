/*
 * Runs a boss worm as a frame-counted state machine: after idling it either spits minion worms,
 * burrows to raise up to four ostkrok spell instances around players, or teleports, and it also
 * places a tail spell beside a target from time to time. The server or single player decides in
 * OnUpdate and mirrors each step through SendClientInstruction codes 0 to 9 and advanced messages
 * with path types 0 to 2, which clients replay. Animation callbacks, keyed by their first
 * alterable value, carry out most transitions, building and removing the burrowed colliders. Hits
 * are routed to the nearest of body, tail or ostkrok, and static fields coordinate all worms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;
using Microsoft.Xna.Framework;

namespace Behaviours
{
    /// <summary>AI for the Giant Thorn Worm boss.</summary>
    public class GiantThornWormAI : EnemyBehaviour
    {
        #region constants
        /// <summary>
        /// States of the state machine held in enCurrentAction. Path-type 1 messages carry the
        /// value as an int and the reader casts it straight back, so reordering or inserting
        /// members changes which state a number means on the receiving side.
        /// </summary>
        public enum Action
        {
            Chillin,
            Walkin,
            NormalAttack,
            TakingDamage,
            GoingForOstkrok,
            InOstKrok,
            ReturningFromOstkrok,
            PreparingMinionSpit,
            GoingForTeleport,
            Dying
        };

        /// <summary>
        /// Shared by every worm: the constructor adds one, and Kill removes one only on its first
        /// call per worm because bGonnaDie guards it.
        /// </summary>
        public static int TotalWorms = 0;
        /// <summary>
        /// Frame stamps of the two most recent minion spits by any worm. Chillin refuses a new spit
        /// while the current in-game frame count is below both stamps plus 800, so at most two
        /// spits fall inside any 800-frame window across all worms.
        /// </summary>
        public static uint iGlobalMinionSpawnCountdownA = 0;
        public static uint iGlobalMinionSpawnCountdownB = 0;
        #endregion
        #region non-sync datafields
        /// <summary>
        /// Composite damage-number watcher used when the damage-number option is 0 or 2; DealDamage
        /// creates a new one whenever this is null or marked for destruction, OnUpdate feeds it the
        /// owner's per-animation offset, and callback value 7 ends its combo.
        /// </summary>
        public Watchers.FakeCompositeDamageNumber xDamageNumbers = null;

        /// <summary>Because sometimes the worm acts as a host, but it usually doesn't. You still want an object in the EntityMaster's list of Spells to refer to it as a host.</summary>
        public _EnemySpells_GiantWormTail xActiveTailSpell = null;

        /// <summary>special counter that has a different use from case to case, cleared when needed.</summary>
        public int iCounter = 0;

        /// <summary>
        /// A non-empty value switches the tail and ostkrok to their recolor spell types and also
        /// suppresses the bagman instruction sent at dying frame 100.
        /// </summary>
        public string sRecolor = "";

        /// <summary>
        /// Links to the other giant worms, filled in both directions by OnCreation. Its count adds
        /// 60 frames per other worm to the idle time before an attack, and on difficulty 1 or lower
        /// any linked worm that is going for or in an ostkrok blocks this one from choosing
        /// ostkroks.
        /// </summary>
        public List<GiantThornWormAI> lxOtherGiantWorms = new List<GiantThornWormAI>();
        /// <summary>
        /// Starts at 200, becomes 1000 in the RogueLike game mode through the constructor, and
        /// OnHitByAttack raises it to at least 500.
        /// </summary>
        public float fAggroDistance = 200f;
        /// <summary>
        /// Spits chosen since the last ostkrok; at 2 the spit chance is forced to zero, and only
        /// choosing an ostkrok resets it, so teleports do not clear it.
        /// </summary>
        public int iSpawnedMinionsInRow = 0;
        
        /// <summary>
        /// When not Rectangle.Empty, replaces the fixed arena rectangle that ostkrok targets are
        /// clamped into.
        /// </summary>
        public Rectangle recOverrideSmallHomeRec = Rectangle.Empty;
        /// <summary>
        /// Set once by Kill. A pending death turns into the Dying state either in the Chillin
        /// branch of OnUpdate or at the end-of-ostkrok callback, and while burrowed it stops
        /// further ostkrok spawns and halves the ostkrok duration to 120.
        /// </summary>
        private bool bGonnaDie = false;

        private int iCurrentSpeed = 0; //just for animation speed sake for now.

        /// <summary>how many ostkroks have been spawned during a go-to-ostkrok-spawn-and-return cycle, for the worm when it IS the ostkrok.</summary>
        public int iNumberOfOstkroksSpawned = 0;
        /// <summary>
        /// Ostkrok spell instances created by CreateOstkrok; OnUpdate drops those marked for
        /// destruction, and the list drives damage routing, stasis pausing and the attached render
        /// components.
        /// </summary>
        public List<_EnemySpells_GiantWormOstkrok> lxActiveOstkroks = new List<_EnemySpells_GiantWormOstkrok>();

        /// <summary>
        /// Static collider registered when an ostkrok cycle is chosen, sitting where the burrowed
        /// worm will lie; its layer mask holds only flag 14, and callback value 2 or the dying
        /// setup unregisters it.
        /// </summary>
        public Collider colProvisoryCollider = null;

        /// <summary>random direction that we're going in, for the case when we are an ostkrok, when we are Walking.</summary>
        private Vector2 v2RandMoveDir = Vector2.Zero;
        /// <summary>
        /// "Wait" makes OnUpdate return early until iCounter climbs back to 0. ChangeAction clears
        /// this field, and path-type 1 messages carry it across the network.
        /// </summary>
        public string sSubAction = "";

        /// <summary>
        /// Set by callback value 0 and by every teleport-out, cleared by callback value 2,
        /// instruction 3 and the ostkrok cleanup once the list empties; in the InOstKrok state it
        /// gates the hit-list clearing and the end-of-burrow switch.
        /// </summary>
        public bool bIsOstkrok = false;
        //the two colliders that change dynamically, depending on which direction we're facing. Also attackphase.
        public BoxCollider colOstkrokMovementCollider = null;
        /// <summary>
        /// Attack phase built by callback value 0 that damages players touching the burrowed worm;
        /// OnUpdate clears its hit list every 10 frames, and it is unregistered when the burrow
        /// ends or the worm starts dying.
        /// </summary>
        public AttackPhase xAttackPhaseOstkrok = null;
        /// <summary>
        /// Hitbox that stands in for the primary hitbox while burrowed, with the same size and
        /// offset as colOstkrokMovementCollider; callback value 2 removes it again.
        /// </summary>
        public BoxCollider colOstkrokHitbox = null;

        /// <summary>Sound loop for the worm when idling</summary>
        public SoundSystem.CueWrapper cueThornWormIdle = null;
        /// <summary>Sound loop for the digging in the ostkrok situation.</summary>
        public SoundSystem.CueWrapper cueThornWormDiggingSound = null;

        /// <summary>
        /// Current state; the server changes it and clients follow through instructions, path-type
        /// 1 messages and their own callbacks.
        /// </summary>
        public Action enCurrentAction = Action.Chillin;
        #endregion
        #region sync datafields
        /// <summary>
        /// Landing points for the next batch of spat minions. The server or single player fills it
        /// in PrepareForMinionSpawn, clients fill it from a path-type 2 message, and
        /// SpawnPreparedMinions reads it.
        /// </summary>
        public List<Vector2> lv2TargetsThisCycle = new List<Vector2>();

        /// <summary>
        /// Seeded from a number that is also sent to clients, so every side draws the same spit
        /// heights in the same order.
        /// </summary>
        public Random randMinionSpitHeight = null;
        /// <summary>
        /// First ID of the block reserved by PrepareForMinionSpawn; SpawnPreparedMinions takes one
        /// ID per minion and advances this value.
        /// </summary>
        public ushort iMinionIDStart = 0;

        /// <summary>Which Teleport we're On when in teleporty mode.</summary>
        private int iTeleportCounter = 0;
        /// <summary>
        /// Teleports chosen since the last ostkrok. Each one widens the random range of the
        /// teleport roll in Chillin, a fourth one stops further roll-based teleports, and choosing
        /// an ostkrok resets it.
        /// </summary>
        private int iTeleportsInRow = 0;
        #endregion
        #region constructors+init+chooseactionetc

        /// <summary>
        /// Registers the worm in the shared count and hides the owner's own damage numbers, which
        /// makes OnHitByAttack take over routing and display of damage.
        /// </summary>
        public GiantThornWormAI(Enemy xEnemy)
        {
            xOwner = xEnemy;
            TotalWorms++;
            xOwner.bDisplayDamageNumbers = false;

            if (Program.game.xStateMaster.enGameMode == SoG.StateMaster.GameModes.RogueLike)
            {
                fAggroDistance = 1000f;
            }
        }

        /// <summary>
        /// Returns 1, so every comparison against it in OnUpdate keeps its default: a 180 or 120
        /// frame idle time, no extra minion allowance, and ostkroks aimed at a player's believed
        /// position.
        /// </summary>
        private int GetDebugVersion()
        {
            int iOut = 1; //Retail = 1
            return iOut;
        }

        /// <summary>
        /// Moves the owner's first movement collider from the ordinary registry to the static one,
        /// so players cannot push the worm, then cross-links this worm with every other giant worm,
        /// frozen ones included.
        /// </summary>
        public override void OnCreation()
        {
            //Register the thornworm's hitbox as a static collider, otherwise you can't block the path of the dude.
            Program.game.xCollisionMaster.UnregisterCollider(xOwner.xCollisionComponent.lxMovementColliders[0]);
            Program.game.xCollisionMaster.RegisterStaticCollider(xOwner.xCollisionComponent.lxMovementColliders[0]);

            //add to the otherthornworms-list THE FROZEN ONES.
            List<Enemy> xUnfrozenWorms = Program.game.GetEnemiesOfType(EnemyCodex.EnemyTypes.TimeTemple_GiantWorm, includeFrozenEnemies: true);

            // Each new worm adds itself to the lists of all worms found and adds them to its own
            // list, so after every creation each pair of existing worms is linked both ways. The
            // owner itself is skipped by reference.
            for (int i = 0; i < xUnfrozenWorms.Count; i++)
            {
                if (xUnfrozenWorms[i] != xOwner)
                {
                    Behaviours.GiantThornWormAI xOther = xUnfrozenWorms[i].xBehaviour as Behaviours.GiantThornWormAI;
                    lxOtherGiantWorms.Add(xOther);
                    xOther.lxOtherGiantWorms.Add(this);
                }
            }
        }

        /// <summary>Called after enemy is created.</summary>
        public override void ScaleForMultiplayer(int iNumberOfPlayers)
        {
            // Scales maximum HP with the player count: 1 player gives 0.3 + 0.7 = 1.0, 2 players
            // give 1.7, 4 players give 3.1.
            xOwner.xBaseStats.fMaxHPMultiplier = 0.3f + 0.7f * iNumberOfPlayers;
        }

        /// <summary>Used to replace a render component with a different object when pauses start or stop -
        /// the Tail- and Ostkrok-Spells use a different rendercomponent from their enemyowner.</summary>
        public override List<RenderComponent> GetAttachedRendercomponents()
        {
            // Collects the render components of the active tail first, then each active ostkrok in
            // list order; an empty list comes back when neither exists.
            List<RenderComponent> lxReturn = new List<RenderComponent>();

            if (xActiveTailSpell != null)
            {
                lxReturn.Add(xActiveTailSpell.xRenderComponent);
            }

            for (int i = 0; i < lxActiveOstkroks.Count; i++)
            {
                lxReturn.Add(lxActiveOstkroks[i].xRenderComponent);
            }

            return lxReturn;
        }
        #endregion
        #region pausing/freezing
        /// <summary>
        /// Pauses the tail, the digging sound and every ostkrok when the owner enters stasis. The
        /// idle sound is not touched, and a frozen owner skips everything here.
        /// </summary>
        public override void OnStasisEnter()
        {
            if (xOwner.bFrozen) return;

            if (xActiveTailSpell != null)
            {
                xActiveTailSpell.OwnerEntersStasis();
            }
            if (cueThornWormDiggingSound != null)
            {
                // The cue is paused only while it is actually playing, so OnStasisExit, which
                // resumes only a paused cue, restarts only what this method stopped.
                if (cueThornWormDiggingSound.xCue.IsPlaying)
                    cueThornWormDiggingSound.xCue.Pause();
            }

            for (int i = 0; i < lxActiveOstkroks.Count; i++)
            {
                lxActiveOstkroks[i].OwnerEntersStasis();
            }
        }

        /// <summary>
        /// Mirrors OnStasisEnter with the same frozen check, resuming the tail, the digging cue and
        /// every ostkrok.
        /// </summary>
        public override void OnStasisExit()
        {
            if (xOwner.bFrozen) return;

            if (xActiveTailSpell != null)
            {
                xActiveTailSpell.OwnerExitsStasis();
            }
            if (cueThornWormDiggingSound != null)
            {
                if (cueThornWormDiggingSound.xCue.IsPaused)
                    cueThornWormDiggingSound.xCue.Resume();
            }

            for (int i = 0; i < lxActiveOstkroks.Count; i++)
            {
                lxActiveOstkroks[i].OwnerExitsStasis();
            }
        }
        #endregion
        #region I think we need this this
        /// <summary>
        /// Spawns one ostkrok spell with a given ID. The server reaches this with a freshly
        /// reserved spell ID, and clients reach it through instruction 4 with the same ID,
        /// position, facing and duration.
        /// </summary>
        public void CreateOstkrok(ushort iSpellID, Vector2 v2Position, byte byDirection, int iDuration)
        {
            SpellCodex.SpellTypes enType = SpellCodex.SpellTypes._EnemySkill_GiantWormOstkrok;
            if (sRecolor != "") enType = SpellCodex.SpellTypes._EnemySkill_GiantWormOstkrok_Recolor;

            _EnemySpells_GiantWormOstkrok xMyOstkrok = (_EnemySpells_GiantWormOstkrok)Program.game._EntityMaster_AddSpellInstance(iSpellID, enType, xOwner, v2Position);

            // The ostkrok receives its owner, facing and lifetime, and it deals the worm's current
            // ATK as base damage.
            xMyOstkrok.SetInfo(xOwner, byDirection, iDuration);
            xMyOstkrok.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;

            lxActiveOstkroks.Add(xMyOstkrok);

            //register this ostkrok spell instance as an enemy part
            xMyOstkrok.xPartThatIsThis = new Enemy.EnemyPart(xOwner, xMyOstkrok.colHitBox.WorldPosition, xMyOstkrok.colHitBox);
            Program.game.xEntityMaster.lxAdditionalEnemyParts.Add(xMyOstkrok.xPartThatIsThis);

            // All parameters travel as floats; a ushort ID and small integers such as the duration
            // 240 convert back exactly.
            SendClientInstruction(4, iSpellID, v2Position.X, v2Position.Y, byDirection, iDuration);
        }
        #endregion
        #region damage, death
        /// <summary>
        /// Only the server or single player handles the death. The push direction points from the
        /// killer to the worm and is scaled by the killing attack's damage modifier, capped at 1.5,
        /// so a modifier of 2.0 gives a vector of length 1.5 and a modifier of 0.8 one of length
        /// 0.8.
        /// </summary>
        public override void OnDeathOverride(AttackPhase xKillingAP)
        {
            if (Program.game.xNetworkInfo.enCurrentRole != SoG.NetworkHelperInterface.NetworkRole.Client)
            {
                Vector2 v2ForceDir = Utility.Normalize(xOwner.xTransform.v2Pos - xKillingAP.xOwner.xTransform.v2Pos);
                float fMod = xKillingAP.xStats.fDamageModifier;
                if (fMod > 1.5f) fMod = 1.5f;
                v2ForceDir *= fMod;
                Kill(v2ForceDir);

                // Instruction 0 carries the scaled direction so clients run Kill with the same
                // vector.
                SendClientInstruction(0, v2ForceDir.X, v2ForceDir.Y);
            }
        }

        /// <summary>
        /// Only marks the worm for death and stops the idle loop; the Dying state, its animation
        /// and collider teardown come later from OnUpdate or the end-of-ostkrok callback. A second
        /// call returns at once, so TotalWorms drops once per worm.
        /// </summary>
        public void Kill(Vector2 v2FlyDir)
        {
            if (bGonnaDie) return;

            if (cueThornWormIdle != null)
            {
                cueThornWormIdle.Stop();
                cueThornWormIdle = null;
            }

            TotalWorms--;
            bGonnaDie = true;
        }
        #endregion
        #region actions

        /// <summary>
        /// Sets the new state and clears sSubAction, so any caller that needs a sub-action must
        /// assign it after this call, as the path-type 1 reader does.
        /// </summary>
        private void ChangeAction(Action enChangeTo)
        {
            enCurrentAction = enChangeTo;
            sSubAction = "";
        }

        /// <summary>
        /// Only the server sends; the message carries path type 1, the state as an int, the
        /// sub-action string and a flag telling clients to zero iCounter, in the order the
        /// path-type 1 reader expects.
        /// </summary>
        private void SendAction(bool bResetCounter)
        {
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = CreateMessage(false);
                msg.Write((byte)1); //path type
                msg.Write((int)enCurrentAction);
                msg.Write(sSubAction);
                msg.Write(bResetCounter);
                SendMessage(msg);
            }
        }


        /// <summary>
        /// Hits on shielded targets produce no effect. Otherwise, when effects are enabled, a hit
        /// spark appears at the impact point, lifted by the worm's virtual height, drawn 10 units
        /// up and following the transform of the stats' owner.
        /// </summary>
        public override void OnAttackHit(AttackCollisionData xAtColData, BaseStats xBaseStats)
        {
            if (xAtColData.bShielded) return;

            if (Program.game.bEffectsOn)
            {
                IEffect xEffect = Program.game._EffectMaster_AddEffect(new SortedAnimated(xAtColData.v2PointOfImpact, SortedAnimated.SortedAnimatedEffects._HitEffect_Pang1));
                xEffect.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                xEffect.xRenderComponent.xTransform = xBaseStats.xOwner.xTransform;
                xEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -10f);
            }
        }

        /// <summary>Has the thornworm specifically do damage, if possible, to/by an ostkrok or a tail.</summary>
        public override void OnHitByAttack(AttackCollisionData xAtColData, AttackPhase xAtPhase)
        {
            // The base handling runs first; everything after it only changes aggro range and
            // decides where the damage number is shown.
            base.OnHitByAttack(xAtColData, xAtPhase);

            // Taking a hit raises the aggro distance to at least 500 for good; in RogueLike the
            // constructor's 1000 stays.
            fAggroDistance = Math.Max(fAggroDistance, 500f);

            // The constructor clears bDisplayDamageNumbers, so this branch runs unless something
            // else turns the flag on.
            if (!xOwner.bDisplayDamageNumbers)
            {
                Vector2 v2BlobChoosePos = xAtColData.v2PointOfImpact;
                // Starts with a 1000-unit limit. Active ostkrok hitboxes are checked first, then
                // the tail, then the body, and a later candidate must be strictly closer to win.
                // Example: impact 5 units from an ostkrok, 30 from the tail and 8 from the body,
                // so the ostkrok is shown as hit. When nothing lies within 1000 units, the body
                // still gets the number because of the final fallthrough.
                float fMinDist = 1000f;

                _EnemySpells_GiantWormOstkrok xClosestOstkrok = null;
                _EnemySpells_GiantWormTail xClosestTail = null;
                byte byDirection = 1;

                foreach (_EnemySpells_GiantWormOstkrok item in lxActiveOstkroks)
                {
                    if (item.colHitBox.bIsActive)
                    {
                        float d = Vector2.Distance(v2BlobChoosePos, item.xTransform.v2Pos);
                        if (d < fMinDist)
                        {
                            fMinDist = d;
                            xClosestOstkrok = item;
                            byDirection = item.xRenderComponent.GetCurrentAnimation().byAnimationDirection;
                        }
                    }
                }

                if (xActiveTailSpell != null)
                {
                    float d = Vector2.Distance(v2BlobChoosePos, xActiveTailSpell.xTransform.v2Pos);
                    if (d < fMinDist)
                    {
                        fMinDist = d;
                        xClosestOstkrok = null;
                        xClosestTail = xActiveTailSpell;
                    }
                }

                float dSelf = Vector2.Distance(v2BlobChoosePos, xOwner.xTransform.v2Pos);
                if (dSelf < fMinDist)
                {
                    fMinDist = dSelf;
                    xClosestOstkrok = null;
                    xClosestTail = null;
                    byDirection = xOwner.byAnimationDirection;
                }

                // Exactly one of ostkrok, tail or body shows the damage; the early returns stop
                // the body from showing it as well.
                if (xClosestOstkrok != null)
                {
                    xClosestOstkrok.DealDamage(xAtColData.iActualDamage, xAtColData.bCrit);
                    return;
                }
                if (xClosestTail != null)
                {
                    xClosestTail.DealDamage(xAtColData.iActualDamage, xAtColData.bCrit);
                    return;
                }
                DealDamage(xAtColData.iActualDamage, xAtColData.bCrit);
            }
        }

        /// <summary>
        /// Shows damage in the style picked by the damage-number option. Values 0 and 2 add to one
        /// composite watcher, reused until it is marked for destruction, with crits passed as kind
        /// 5 and normal hits as 0. Value 1 spawns a separate number per hit, and any other value
        /// shows nothing. Instruction 1 is sent in every case, and clients run this same method
        /// from it.
        /// </summary>
        public void DealDamage(int iDamage, bool bCrit)
        {
            if (Program.game.xOptions.byDamageNumbers == 0 || Program.game.xOptions.byDamageNumbers == 2)
            {
                if (xDamageNumbers == null || xDamageNumbers.bToBeDestroyed)
                {
                    xDamageNumbers = Program.game._EntityMaster_AddWatcher(new Watchers.FakeCompositeDamageNumber(xOwner.xTransform, xOwner.xRenderComponent), true) as Watchers.FakeCompositeDamageNumber;
                }
                // The composite number sits 75 units above the worm.
                xDamageNumbers.DamageDealt((byte)(bCrit ? 5 : 0), iDamage);
                xDamageNumbers.v2DamageNumberPosOffset = new Vector2(0f, -75f);
            }
            else if (Program.game.xOptions.byDamageNumbers == 1)
            {
                if (bCrit)
                {
                    // Next(12) yields 0 to 11, so separate numbers appear between 6 units left and
                    // 5 units right of the worm and 12 units up.
                    Program.game._EffectMaster_AddEffect(new DamageNumbers(xOwner.xTransform.v2Pos + new Vector2(-6 + CAS.RandomInVisual.Next(12), -12f), iDamage, false, NoticeNumbers.NumberTileset.OldCritNumbers, false));
                }
                else
                {
                    Program.game._EffectMaster_AddEffect(new DamageNumbers(xOwner.xTransform.v2Pos + new Vector2(-6 + CAS.RandomInVisual.Next(12), -12f), iDamage, false, NoticeNumbers.NumberTileset.OldGrayNumbers, false));
                }
            }
            SendClientInstruction(1, iDamage, bCrit ? 1 : 0);
        }
        #endregion
        #region 'attack'

        //Intracies for instruction 2 and the methods below:

        /// <summary>Prepares target lists.</summary>
        public void PrepareForMinionSpawn(int iOverrideAmount = -1)
        {
            // Clients return here and get their targets from the path-type 2 message instead. The
            // batch size is 1 + players / 3 with integer division, so 1 or 2 players give 1 minion
            // and 3 to 5 give 2; a positive override replaces it.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) return;

            int num = 1 + CAS.NumberOfPlayers / 3;
            if (iOverrideAmount > 0) num = iOverrideAmount;

            // Reserves a block of num enemy IDs by advancing the shared pool; if fewer targets are
            // found below, the extra IDs stay unused.
            iMinionIDStart = Enemy.iIDPool;
            Enemy.iIDPool += (ushort)num;

            // The seed lies between 0 and 9999 and goes into the message, so clients rebuild the
            // same spit-height generator.
            int i2 = CAS.RandomInLogic.Next(10000);
            randMinionSpitHeight = new Random(i2);

            //Client doesn't need to know what we aim for, since it doesn't spawn anything.
            OutMessage msg = null;
            // On the server the message starts with the path type, the ID start and the seed; the
            // target list is appended at the end, matching the reader's order.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                msg = CreateMessage(false);
                msg.Write((byte)2); //path type
                msg.Write(iMinionIDStart);
                msg.Write(i2);
            }

            lv2TargetsThisCycle.Clear();

            int securityCounter = 0;
            //if we can, we want to target the spawned spell-things at a player, if a player is on the thorn worm platform.
            List<Vector2> lv2PlayerShoveEmOnTo = new List<Vector2>();
            // Dead or untargetable players are skipped; the rest give their believed position at
            // 0.4 as preferred landing spots.
            foreach (PlayerView xPlayer in Program.game.dixPlayers.Values)
            {
                if (xPlayer.xViewStats.bIsDead || xPlayer.xEntity.xBaseStats.bUntargetable) continue;
                lv2PlayerShoveEmOnTo.Add(xPlayer.xEntity.GetBelievedPosition(0.4f));
            }

            // Each pass draws a random point in the home rectangle. While preferred spots remain,
            // the first one is taken and replaces the random point only if it lies inside the home
            // rectangle. A point is rejected if a static collider lies within 3 units or an
            // accepted target within 12. After num * 3 + 100 passes the loop stops, so with num 2
            // it gives up after 106 tries and may hold fewer than num targets.
            while (lv2TargetsThisCycle.Count < num)
            {
                Vector2 v2Target = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);
                if (lv2PlayerShoveEmOnTo.Count > 0)
                {
                    //pick the first one
                    if (recHomeRectangle.Contains(Utility.Vector2ToPoint(lv2PlayerShoveEmOnTo[0])))
                    {
                        v2Target = lv2PlayerShoveEmOnTo[0];
                    }
                    lv2PlayerShoveEmOnTo.RemoveAt(0);
                }

                bool bValid = true;
                if (Program.game._CollisionMaster_CheckVsStatic(v2Target, 3f, xOwner.xCollisionComponent.ibitCurrentColliderLayer))
                {
                    bValid = false;
                }
                for (int i = 0; i < lv2TargetsThisCycle.Count; i++)
                {
                    if (Vector2.Distance(lv2TargetsThisCycle[i], v2Target) < 12f)
                        bValid = false;
                }

                if (bValid)
                {
                    lv2TargetsThisCycle.Add(v2Target);
                }

                securityCounter++;
                if (securityCounter >= (num * 3 + 100)) break;
            }

            // The count is written as one byte, followed by each target, and only then is the
            // message sent.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                //Write them at the end of the message.
                msg.Write((byte)lv2TargetsThisCycle.Count);
                for (int i = 0; i < lv2TargetsThisCycle.Count; i++)
                {
                    msg.Write(lv2TargetsThisCycle[i]);
                }
                SendMessage(msg);
            }
        }

        /// <summary>
        /// Spawns whatever the last preparation stored; callback value 3 adds the owner to
        /// lxToRecall while it still has HP.
        /// </summary>
        public override void Recall()
        {
            SpawnPreparedMinions();
        }

        /// <summary>
        /// Turns off the general enemy-instantiation broadcast while spawning. Clients receive the
        /// ID start, seed and targets through the path-type 2 message, so running this there
        /// produces the same minions with the same IDs.
        /// </summary>
        public void SpawnPreparedMinions()
        {
            ServerHelper.SendEnemyInstantiation = false;

            foreach (Vector2 v2Target in lv2TargetsThisCycle)
            {
                // Each minion takes the next reserved ID, starts one unit below the worm on the
                // worm's collider layer and emerges from the ground; loot drops are disabled.
                Enemy xSpawned = Program.game._EntityMaster_AddEnemy(iMinionIDStart++, EnemyCodex.EnemyTypes.TimeTemple_Worm, xOwner.xTransform.v2Pos + new Vector2(0f, 1f), xOwner.xCollisionComponent.ibitCurrentColliderLayer, 0f, Enemy.SpawnEffectType.Emerge, false);
                BurroWormAI xWorm = xSpawned.xBehaviour as Behaviours.BurroWormAI;
                // Spit height is 4 plus a value below 1, and the same generator goes to the minion
                // as well, so draws happen in a fixed order on every side.
                xWorm.GiantWorm_Spit(v2Target, 4f + (float)randMinionSpitHeight.NextDouble(), randMinionSpitHeight);
                xSpawned.xCollisionComponent.ChangeColliderLayer(xOwner.xCollisionComponent.ibitCurrentColliderLayer);
                xSpawned.bDropsAnyLoot = false;

                // In the boss-refight zone the minion is first scaled by the refight bagman; the
                // HP multiplier of 0.3 and the refill to maximum HP are applied afterwards.
                if (CAS.CurrentZone == Level.ZoneEnum.ArenaBossRefightBaseLevel)
                {
                    Bagmen.BossRefightBagman.ScaleEnemy(xSpawned);
                }
                xSpawned.xBaseStats.fMaxHPMultiplier = 0.3f;
                xSpawned.xBaseStats.iHP = xSpawned.xBaseStats.iMaxHP;
            }
            ServerHelper.SendEnemyInstantiation = true;
        }
        #endregion

        /// <summary>Tries to spawn a tail closer to something that wants to kill our worm than to nothing.</summary>
        public void TrySpawnTail()
        {
            // Builds the candidate list, dropping NPCs with an index step-back so no entry is
            // skipped. Targets are tried in list order; for each, the four directions are shuffled
            // and the first direction whose trial box meets no static collider wins. When no
            // target or direction fits, no tail spawns.
            List<WorldActor> xPossibleTargets = Program.game._Enemy_GetTargetList(this, true);
            for (int i = 0; i < xPossibleTargets.Count; i++)
            {
                if (xPossibleTargets[i] is NPC)
                {
                    xPossibleTargets.RemoveAt(i--);
                    continue;
                }
            }

            WorldActor xRandomTarget = null;
            bool bSuccess = false;
            int iDirOut = -1;
            Vector2 v2Out = Vector2.Zero;
            for (int i = 0; i < xPossibleTargets.Count; i++)
            {
                if (bSuccess) break;

                WorldActor xTarget = xPossibleTargets[i];
                Vector2 v2T = xTarget.xTransform.v2Pos;

                List<int> liDirectionList = new List<int> { 0, 1, 2, 3 };
                Utility.ShuffleList(liDirectionList, CAS.RandomInLogic);

                //Create provisory rectangle at target. 
                for (int k = 0; k < 4; k++) //directions
                {
                    int iDir = liDirectionList[k];
                    // Trial box size and offset depend on the direction: 40 by 80 for direction 0,
                    // 122 by 80 shifted 25 right for 1, 30 by 80 shifted 14 down for 2, and 122 by
                    // 80 shifted 25 left for 3.
                    int ofX, ofY; Vector2 ofV2;
                    if (iDir == 0)
                    {
                        ofX = 40; ofY = 80; ofV2 = Vector2.Zero;
                    }
                    else if (iDir == 1)
                    {
                        ofX = 122; ofY = 80; ofV2 = new Vector2(25f, 0f);
                    }
                    else if (iDir == 2)
                    {
                        ofX = 30; ofY = 80; ofV2 = new Vector2(0f, 14f);
                    }
                    else
                    {
                        ofX = 122; ofY = 80; ofV2 = new Vector2(-25f, 0f);
                    }

                    // Subtracting the direction times -40 places the box 40 units from the target
                    // along the chosen direction.
                    Vector2 v2OfPos = v2T - Utility.AnimationDirectionToVector2(iDir) * -40f;
                    BoxCollider colOf = new BoxCollider(ofX, ofY, 0f, ofV2, new TransformComponent(v2OfPos), 0f, null);
                    // The trial box tests against the owner's current layer plus flag 14.
                    colOf.ibitLayers = Utility.AddIntFlag(xOwner.xCollisionComponent.ibitCurrentColliderLayer, 14);
                    if (!Program.game._CollisionMaster_CheckVsStatic(colOf))
                    {
                        bSuccess = true;
                        // The tail faces back toward the target: (iDir + 2) % 4 turns 1 into 3 and
                        // 2 into 0.
                        iDirOut = (iDir + 2) % 4;
                        v2Out = v2OfPos;
                        xRandomTarget = xTarget;
                        break;
                    }
                }
            }

            if (bSuccess)
            {
                // Takes the next spell ID from the shared pool; the ushort cast wraps it to 0
                // after 65535.
                ushort iSpellID = ISpellInstance.iIDPool;
                ISpellInstance.iIDPool = (ushort)(iSpellID + 1);
                SpawnTail(iSpellID, v2Out, (byte)iDirOut, xRandomTarget);
            }
        }

        /// <summary>Magic happens here that spawns this neat tail-thing.</summary>
        public void SpawnTail(ushort iID, Vector2 v2Spot, byte byDir, WorldActor xTarget)
        {
            // Creates the tail, makes its hitbox an extra enemy part and keeps it as the active
            // tail until OnUpdate sees it destroyed. The server passes a priority target, and
            // clients get here through instruction 6 with a null target.
            SpellCodex.SpellTypes enType = SpellCodex.SpellTypes._EnemySkill_GiantWormTail;
            if (sRecolor != "") enType = SpellCodex.SpellTypes._EnemySkill_GiantWormTail_Recolor;

            _EnemySpells_GiantWormTail xMyTail = (_EnemySpells_GiantWormTail)Program.game._EntityMaster_AddSpellInstance(
                iID, enType, xOwner, v2Spot);
            xMyTail.SetInfo(xOwner, byDir);
            xMyTail.xPriorityTarget = xTarget;

            xMyTail.xPartThatIsThis = new Enemy.EnemyPart(xOwner, v2Spot, xMyTail.colHitBox);
            Program.game.xEntityMaster.lxAdditionalEnemyParts.Add(xMyTail.xPartThatIsThis);

            xActiveTailSpell = xMyTail;
            // Instruction 6 sends ID, position and facing so clients create a matching tail.
            SendClientInstruction(6, iID, v2Spot.X, v2Spot.Y, byDir);
        }

        #region networking

        /// <summary>
        /// The first byte selects the path: 0 sets the locked-on actor and falls back to Chillin
        /// with a zero counter when it is null, 1 applies a state change, and 2 receives minion
        /// data. Each read order must match the writer exactly.
        /// </summary>
        public override void OnAdvancedNetworkMessage(InMessage msg)
        {
            byte byPathType = msg.ReadByte();
            if (byPathType == 0)
            {
                this.xPlayerLockedOnto = Program.game._EntityMaster_ReadActor(msg);
                if (this.xPlayerLockedOnto == null)
                {
                    ChangeAction(Action.Chillin);
                    iCounter = 0;
                }
            }
            else if (byPathType == 1)
            {
                Action enChangeTo = (Action)msg.ReadInt32();
                ChangeAction(enChangeTo);

                // Read after ChangeAction because ChangeAction blanks sSubAction.
                this.sSubAction = msg.ReadString();
                if (msg.ReadBoolean())
                {
                    iCounter = 0;
                }
            }
            else if (byPathType == 2)
            {
                // Replaces the previous batch: ID start, seed, then a byte count and that many
                // targets, the same order PrepareForMinionSpawn writes them.
                lv2TargetsThisCycle.Clear();
                this.iMinionIDStart = msg.ReadUInt16();
                this.randMinionSpitHeight = new Random(msg.ReadInt32());

                byte num = msg.ReadByte();
                for (int i = 0; i < num; i++)
                {
                    lv2TargetsThisCycle.Add(msg.ReadVector2());
                }
            }
        }

        /// <summary>
        /// Client-side replay of server decisions; every parameter arrives as a float and is cast
        /// back to its real type.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == 0)
            {
                Kill(new Vector2(afParams[0], afParams[1]));
            }
            else if (byInstructionID == 1)
            {
                int iDamage = (int)afParams[0];
                // Any positive value counts as a crit, matching the 1 or 0 that DealDamage sends.
                bool bCrit = afParams[1] > 0f;
                DealDamage(iDamage, bCrit);
            }
            else if (byInstructionID == 2)
            {
                // Instruction 2 mirrors the start of a spit: animation 16 when facing direction 1,
                // otherwise 17. Stale targets are cleared until the path-type 2 message arrives,
                // and up to 8 frames of client delay are queued for catch-up.
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 16 : 17));
                lv2TargetsThisCycle.Clear();
                iClientDelayToCover = Math.Min(CAS.ClientDelayInFrames,(8));
            }
            else if(byInstructionID == 3) 
            {
                // Instruction 3 mirrors the start of an ostkrok cycle. The provisional collider
                // the server registers is not created here.
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 6 : 7));
                enCurrentAction = Action.GoingForOstkrok;
                iNumberOfOstkroksSpawned = 0;
                bIsOstkrok = false;
            }
            else if (byInstructionID == 4)
            {
                ushort iSpellID = (ushort)afParams[0];
                Vector2 v2Spot = new Vector2(afParams[1], afParams[2]);
                byte byDir = (byte)afParams[3];
                int iDuration = (int)afParams[4];

                CreateOstkrok(iSpellID, v2Spot, byDir, iDuration);
            }
            else if (byInstructionID == 5)
            {
                // Instruction 5 mirrors a teleport: the worm is moved, the emerge animation 4 or 5
                // is chosen by the sent facing, and the state becomes ReturningFromOstkrok.
                xOwner.xTransform.v2Pos = new Vector2(afParams[0], afParams[1]);
                byte byDir = (byte)afParams[2];
                xOwner.xRenderComponent.SwitchAnimation((ushort)(byDir == 1 ? 4 : 5));
                enCurrentAction = Action.ReturningFromOstkrok;
            }
            else if(byInstructionID == 6)
            {
                ushort iID = (ushort)afParams[0];
                Vector2 v2Spot = new Vector2(afParams[1], afParams[2]);
                byte byDir = (byte)afParams[3];
                SpawnTail(iID, v2Spot, byDir, null);
            }
            else if (byInstructionID == 7)
            {
                // Instruction 7 only starts the teleport animation 18 or 19; the client's state is
                // not changed.
                xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 18 : 19));
            }
            else if (byInstructionID == 8)
            {
                // Instruction 8 mirrors death from Chillin with animation 20 or 21; instruction 9
                // mirrors death at the end of a burrow with 22 or 23.
                enCurrentAction = Action.Dying;
                iCounter = 0;
                if (xOwner.byAnimationDirection == 1)
                {
                    xOwner.xRenderComponent.SwitchAnimation(20);
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(21);
                }

                // The same teardown appears in four places: combat colliders off, movement
                // collider limited to flag 14, the ostkrok and provisional colliders unregistered,
                // and the ostkrok attack phase removed. A change to one copy needs the same change
                // in the others.
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xOwner.xCollisionComponent.xMovementCollider.ibitLayers = Utility.CreateIntMask(14);
                Program.game.xCollisionMaster.UnregisterCollider(colOstkrokHitbox);
                Program.game.xCollisionMaster.UnregisterCollider(colOstkrokMovementCollider);
                Program.game.xCollisionMaster.UnregisterCollider(colProvisoryCollider);

                if (xAttackPhaseOstkrok != null)
                {
                    xAttackPhaseOstkrok.UnregisterCurrent();
                }
            }
            else if (byInstructionID == 9)
            {
                // A repeated instruction 9 returns here, so the dying counter and the fade do not
                // restart.
                if (enCurrentAction == Action.Dying) return;

                enCurrentAction = Action.Dying;
                iCounter = 0;
                if (xOwner.byAnimationDirection == 1)
                {
                    xOwner.xRenderComponent.SwitchAnimation(22);
                }
                else
                {
                    xOwner.xRenderComponent.SwitchAnimation(23);
                }

                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                xOwner.xCollisionComponent.xMovementCollider.ibitLayers = Utility.CreateIntMask(14);
                Program.game.xCollisionMaster.UnregisterCollider(colOstkrokHitbox);
                Program.game.xCollisionMaster.UnregisterCollider(colOstkrokMovementCollider);
                Program.game.xCollisionMaster.UnregisterCollider(colProvisoryCollider);

                if (xAttackPhaseOstkrok != null)
                {
                    xAttackPhaseOstkrok.UnregisterCurrent();
                }
            }
        }

        /// <summary>
        /// Dispatches on the first alterable value of the animation event: 0 burrow, 1 surface, 2
        /// burrow cleanup, 3 return, 4 minion preparation, 5 wakeup, 6 teleport hole, 7 hide and 8
        /// idle sound.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0f) //Go for Ostkrok frame - also enables local ostkrok-behaviour.
            {
                // The idle loop is swapped for the digging loop; a digging cue that already exists
                // is kept rather than started twice.
                if (cueThornWormIdle != null)
                {
                    cueThornWormIdle.Stop();
                    cueThornWormIdle = null;
                }
                if (cueThornWormDiggingSound == null)
                {
                    cueThornWormDiggingSound = Program.game.xSoundSystem.PlayTrackableInterfaceCue("GiantThornWorm_DigAttackAmbient");
                }

                bIsOstkrok = true;
                // Normal movement colliders turn off and are replaced by an 80 by 21 static box of
                // very large mass. It is offset 19 units to the right, or to the left when facing
                // direction 3, so it lies along the worm's body.
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
                int iX = 19;
                if (xOwner.byAnimationDirection == 3) iX = -19;

                // Lets stasis affect the worm while burrowed; callback value 2 clears the flag.
                xOwner.xBaseStats.bCanStasisDespiteUntargetable = true;
                colOstkrokMovementCollider = new BoxCollider(80, 21, 0f, new Vector2(iX, -5f), xOwner.xTransform, 1e4f, xOwner);
                colOstkrokMovementCollider.ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                Program.game.xCollisionMaster.RegisterStaticCollider(colOstkrokMovementCollider);

                // The primary hitbox is disabled and the same-sized burrow box becomes a hitbox on
                // the enemies layer, so hits still reach the worm.
                xOwner.xCollisionComponent.lxHitboxColliders[0].bIsActive = false;
                colOstkrokHitbox = new BoxCollider(80, 21, 0f, new Vector2(iX, -5f), xOwner.xTransform, 0f, xOwner);
                colOstkrokHitbox.ibitLayers = xOwner.xCollisionComponent.ibitCurrentColliderLayer;
                xOwner.xCollisionComponent.AddHitboxCollider(colOstkrokHitbox, Collider.ColliderLayers.Enemies);

                // The contact attack uses a box 2 units larger each way than the hitbox, on the
                // owner's layer plus flag 19, with ATK damage and knockback 40, and it hits only
                // the players layer.
                xAttackPhaseOstkrok = new AttackPhase(this.xOwner);
                BoxCollider xColAp = new BoxCollider(82, 23, 0f, new Vector2(iX, -5f), xOwner.xTransform, 0f, xOwner);
                xColAp.xAttackPhase = xAttackPhaseOstkrok;
                xColAp.ibitLayers = Utility.AddIntFlag(xOwner.xCollisionComponent.ibitCurrentColliderLayer, 19);
                xAttackPhaseOstkrok.xStats.fKnockBack = 40f;
                xAttackPhaseOstkrok.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                xAttackPhaseOstkrok.xStats.bKnockBackOwner = false;
                xAttackPhaseOstkrok.lenLayers.Add(Collider.ColliderLayers.Players);
                xAttackPhaseOstkrok.lxCurrentColliders.Add(xColAp);
                xAttackPhaseOstkrok.RegisterCurrent();

                enCurrentAction = Action.InOstKrok;

                bIsOstkrok = true;
                // Starting at 60, with OnUpdate adding one before its checks, ostkrok spawns on
                // multiples of 75 fall at counts 75, 150 and 225, and the 240-frame end check
                // follows them.
                iCounter = 60;
                xOwner.bDisplayDamageNumbers = false;

                //spawn dust effect
                for (int i = 0; i < 30; i++)
                {
                    // Thirty dirt particles of evenly chosen Mid, Fade or Big kind. Each starts
                    // within 20 units of a point 40 units along x, positive when facing direction
                    // 1, otherwise negative. Speed is its offset vector times 1 to 4, the integer
                    // argument is 35 to 59, and animation time warp is 0.7 to 1.3.
                    SortedAnimated.SortedAnimatedEffects enDust = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                    int chance = CAS.RandomInVisual.Next(3);
                    enDust = chance switch
                    {
                        0 => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid,
                        1 => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade,
                        _ => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Big
                    };
                    Vector2 v2 = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();
                    Vector2 v2Part = xOwner.xTransform.v2Pos + (v2 * 20f) + new Vector2(40f, 0f) * (xOwner.byAnimationDirection == 1 ? 1 : -1);
                    float fTimeWarp = (float)CAS.RandomInVisual.NextDouble();

                    SortedAnimated xDustP = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Part, enDust, v2 * (1f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 3f), 35 + (int)(25 * fTimeWarp), 10, 0.93f, RenderMaster.SubRenderLayer.Unregistered));

                    xDustP.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    (xDustP.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + (0.6f * fTimeWarp);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 1f) //End Ostkrok frame - disables local ostkrok-behaviour.
            {
                // Surfacing: the digging loop stops. A pending death becomes the Dying state here
                // with animation 22 or 23 and instruction 9; otherwise the worm erupts and goes
                // back to Chillin. If the worm is already dying, nothing more happens.
                if (cueThornWormDiggingSound != null)
                {
                    cueThornWormDiggingSound.Stop();
                    cueThornWormDiggingSound = null;
                }

                if (bGonnaDie)
                {
                    if (enCurrentAction != Action.Dying)
                    {
                        enCurrentAction = Action.Dying;
                        iCounter = 0;
                        if (xOwner.byAnimationDirection == 1)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(22);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(23);
                        }

                        xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                        xOwner.xCollisionComponent.xMovementCollider.ibitLayers = Utility.CreateIntMask(14);
                        Program.game.xCollisionMaster.UnregisterCollider(colOstkrokHitbox);
                        Program.game.xCollisionMaster.UnregisterCollider(colOstkrokMovementCollider);
                        Program.game.xCollisionMaster.UnregisterCollider(colProvisoryCollider);

                        if (xAttackPhaseOstkrok != null)
                        {
                            xAttackPhaseOstkrok.UnregisterCurrent();
                        }

                        SendClientInstruction(9);
                        return;
                    }

                }
                else
                {
                    // The eruption is a circular damage spell of radius 13 at the worm, dealing
                    // ATK with knockback 50; it also hits the dynamic-environment layer and uses
                    // the owner's layer plus flag 19.
                    _EnemySpells_ArbitraryCircularExplosion xExpl = (_EnemySpells_ArbitraryCircularExplosion)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._EnemySkill_ArbitraryCircularDamage, xOwner, xOwner.xTransform.v2Pos);
                    (xExpl.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius = 13f;
                    xExpl.xAttackPhasePlayer.lenLayers.Add(Collider.ColliderLayers.DynamicEnvironment);
                    xExpl.xAttackPhasePlayer.lxCurrentColliders[0].ibitLayers = Utility.AddIntFlag(xOwner.xCollisionComponent.ibitCurrentColliderLayer, 19);
                    xExpl.xAttackPhasePlayer.xStats.bKnockBackOwner = false;
                    xExpl.xAttackPhasePlayer.xStats.iBaseDamage = xOwner.xBaseStats.iATK;
                    xExpl.xAttackPhasePlayer.xStats.fKnockBack = 50f;

                    //spawn dust effect
                    for (int i = 0; i < 30; i++)
                    {
                        // Same particle spread as the burrow dust, but centred on the worm itself.
                        SortedAnimated.SortedAnimatedEffects enDust = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                        int chance = CAS.RandomInVisual.Next(3);
                        enDust = chance switch
                        {
                            0 => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid,
                            1 => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade,
                            _ => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Big
                        };
                        Vector2 v2 = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();
                        Vector2 v2Part = xOwner.xTransform.v2Pos + (v2 * 20f);
                        float fTimeWarp = (float)CAS.RandomInVisual.NextDouble();

                        SortedAnimated xDustP = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Part, enDust, v2 * (1f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 3f), 35 + (int)(25 * fTimeWarp), 10, 0.93f, RenderMaster.SubRenderLayer.Unregistered));

                        xDustP.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                        (xDustP.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + (0.6f * fTimeWarp);
                    }

                    // Restores the collider groups and primary hitbox that callback value 0
                    // switched off, then starts a fresh idle count.
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Movement);
                    xOwner.xCollisionComponent.ActivateGroup(CollisionComponent.ColliderGroup.Combat);
                    xOwner.xCollisionComponent.lxHitboxColliders[0].bIsActive = true;
                    enCurrentAction = Action.Chillin;
                    iCounter = 0;
                }
                
            }
            else if (xIns.xEvent.afAlterableValues[0] == 2f) //END OF ANIMATION-dependent BEHAVIOUR
            {
                /* Reactivate normal behaviour */
                bIsOstkrok = false;
                xOwner.xBaseStats.bCanStasisDespiteUntargetable = false;
                xOwner.xCollisionComponent.lxHitboxColliders.Remove(colOstkrokHitbox);
                Program.game.xCollisionMaster.UnregisterCombatCollider(colOstkrokHitbox);
                Program.game.xCollisionMaster.UnregisterCollider(colOstkrokMovementCollider);
                Program.game.xCollisionMaster.UnregisterCollider(colProvisoryCollider);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3f) //Return from Ostkrok frame - switch to being back
            {
                // Adds the owner to the recall list only while its HP is above 0, which later
                // leads to Recall and SpawnPreparedMinions; the state returns to Chillin either
                // way.
                if (xOwner.xBaseStats.iHP > 0)
                {
                    Program.game.xEntityMaster.lxToRecall.Add(xOwner);
                }
                enCurrentAction = Action.Chillin;
                iCounter = 0;
            }
            else if (xIns.xEvent.afAlterableValues[0] == 4f) //4: Create minions; only on server
            {
                // Only the server or single player prepares targets; on clients the method returns
                // at once.
                PrepareForMinionSpawn();
            }
            else if (xIns.xEvent.afAlterableValues[0] == 5f) //Wakeup frame
            {
                // A second value of 1 marks the intro variant: 35 particles of Mid or Big kind,
                // chosen evenly by Next(2), then a return without entering battle.
                if (xIns.xEvent.afAlterableValues.Length >= 2 && xIns.xEvent.afAlterableValues[1] == 1f)
                {
                    //final boss intro
                    for (int i = 0; i < 35; i++)
                    {
                        SortedAnimated.SortedAnimatedEffects enDust = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                        int chance = CAS.RandomInVisual.Next(2);
                        enDust = chance switch
                        {
                            0 => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid,
                            1 => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Big,
                            _ => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Big
                        };
                        Vector2 v2 = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();
                        Vector2 v2Part = xOwner.xTransform.v2Pos + (v2 * 20f);
                        float fTimeWarp = (float)CAS.RandomInVisual.NextDouble();

                        SortedAnimated xDustP = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Part, enDust, v2 * (1f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 3f), 35 + (int)(25 * fTimeWarp), 10, 0.93f, RenderMaster.SubRenderLayer.Unregistered));

                        xDustP.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                        (xDustP.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + (0.6f * fTimeWarp);
                    }
                    return;
                }
                (xOwner as Boss).EnterBattle();
                // The enemy with ID 0xB, outside the client role, also forwards instruction 0x25
                // to the bagman stored under key 0.
                if (xOwner.iID == 0xB && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Program.game.xEntityMaster.dbyxBagmen[(0x0)].OnInstruction(0x25);
                }
            }
            else if (xIns.xEvent.afAlterableValues[0] == 6f) //6: Teleport hole spawn effect.
            {
                // The hole effect is flipped to its animation 1 when the worm faces direction 3.
                SortedAnimated xOp = Program.game._EffectMaster_AddEffect(new SortedAnimated(xOwner.xTransform.v2Pos, SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_TeleportHole));
                if (xOwner.byAnimationDirection == 3) xOp.xRenderComponent.AsAnimated().SwitchAnimation(1);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 7f)
            {
                // Hides the worm: the idle loop stops, any open damage-number combo ends, and the
                // primary hitbox and movement group are disabled.
                if (cueThornWormIdle != null)
                {
                    cueThornWormIdle.Stop();
                    cueThornWormIdle = null;
                }

                if (xDamageNumbers != null && !xDamageNumbers.bToBeDestroyed)
                {
                    xDamageNumbers.ComboEnd();
                }

                xOwner.xCollisionComponent.lxHitboxColliders[0].bIsActive = false;
                xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Movement);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 8f)
            {
                // Starts the positional idle loop only when none is running, so repeated callbacks
                // do not stack loops.
                if(cueThornWormIdle == null) cueThornWormIdle = Program.game.xSoundSystem.PlayCue("GiantThornWorm_Idle", xOwner.xTransform);
            }
        }
        #endregion

        public override void OnClientUpdate()
        {
            // Updates are replayed recursively to cover the client's delay. The bInCatchUpUpdate flag allows
            // only one extra frame per call.
            OnUpdate();

            //Client-side magic frame catchup system that should work except the sound stuff, which
            //I can't predict anyway, not in this game.
            if (!bInCatchUpUpdate && iClientDelayToCover > 0)
            {
                // Example: instruction 2 sets a delay of 8, so the next eight client frames each
                // run one extra update and render step, catching up eight frames in total.
                iClientDelayToCover--;
                bInCatchUpUpdate = true;
                xOwner.xRenderComponent.Update();
                OnClientUpdate();
                bInCatchUpUpdate = false;
            }
        }

        /// <summary>
        /// Dust effects run first for every role, even when inactive; past the bActive check comes
        /// ostkrok cleanup, dying, the Wait hold, tail spawning and finally the state branches.
        /// </summary>
        public override void OnUpdate()
        {
            /* Effect Spawns */
            if (xDamageNumbers != null && !xDamageNumbers.bToBeDestroyed)
            {
                xDamageNumbers.v2AnimationSpecificDamageNumberPosOffset = xOwner.v2AnimationSpecificDamageNumberPosOffset;
            }

            // Dust during animations 0, 1, 4 and 5: before frame 7 a particle on every third count
            // within 15 units, and on frames 7 to 10 one on every second count with a wider
            // 22-unit spread.
            if (xOwner.xRenderComponent.iActiveAnimation < 2 || Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 4, 5))
            {
                if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame < 7)
                {
                    if ((iCounter % 3 == 0))
                    {
                        SortedAnimated.SortedAnimatedEffects enDust = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                        int chance = CAS.RandomInVisual.Next(2);
                        enDust = chance switch
                        {
                            0 => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid,
                            1 => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade,
                            _ => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Big
                        };
                        Vector2 v2 = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();
                        Vector2 v2Part = xOwner.xTransform.v2Pos + new Vector2(0f, 5f) + (v2 * 15f);
                        float fTimeWarp = (float)CAS.RandomInVisual.NextDouble();

                        SortedAnimated xDustP = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Part, enDust, v2 * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 1f), 35 + (int)(25 * fTimeWarp), 10, 0.93f, RenderMaster.SubRenderLayer.Unregistered));

                        xDustP.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                        (xDustP.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + (0.6f * fTimeWarp);
                    }
                }
                else if (xOwner.xRenderComponent.GetCurrentAnimation().iRenderedFrame < 11)
                {
                    if (((iCounter % 2) == 0))
                    {
                        SortedAnimated.SortedAnimatedEffects enDust = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                        int chance = CAS.RandomInVisual.Next(3);
                        enDust = chance switch
                        {
                            0 => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid,
                            1 => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade,
                            _ => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Big
                        };
                        // The direction length lies between 0.5 and 1, so these particles start at
                        // least 11 units out.
                        Vector2 v2 = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * ((0.5f + (float)CAS.RandomInVisual.NextDouble() * 0.5f));
                        Vector2 v2Part = xOwner.xTransform.v2Pos + new Vector2(0f, 5f) + (v2 * 22f);
                        float fTimeWarp = (float)CAS.RandomInVisual.NextDouble();

                        SortedAnimated xDustP = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Part, enDust, v2 * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 1f), 35 + (int)(25 * fTimeWarp), 10, 0.93f, RenderMaster.SubRenderLayer.Unregistered));

                        xDustP.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                        (xDustP.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + (0.6f * fTimeWarp);
                    }
                }
            }
            else if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 10, 11))
            {
                /* Teleporty */
                SortedAnimated.SortedAnimatedEffects enDust = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade;
                // Teleport dust for animations 10 and 11: Next(5) gives Mid for 0 or 1 (two in
                // five) and Fade otherwise. On even counts one particle rises at the worm and one
                // 40 units along its facing.
                int chanceB = CAS.RandomInVisual.Next(5);
                enDust = chanceB switch
                {
                    0 => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid,
                    1 => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Mid,
                    _ => SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_GiantThornWorm_DirtParticle_Fade
                };

                if ((iCounter % 2) == 0)
                {
                    Vector2 v2 = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();
                    Vector2 v2Part = xOwner.xTransform.v2Pos + (v2 * 20f);
                    float fTimeWarp = (float)CAS.RandomInVisual.NextDouble();

                    SortedAnimated xDustP = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Part, enDust, v2 * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 1f), 35 + (int)(25 * fTimeWarp), 10, 0.93f, RenderMaster.SubRenderLayer.Unregistered));

                    xDustP.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    (xDustP.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + (0.6f * fTimeWarp);
                }
                //side two

                int iDir = xOwner.byAnimationDirection == 1 ? 1 : -1;

                if ((iCounter % 2) == 0)
                {
                    Vector2 v2 = Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (float)CAS.RandomInVisual.NextDouble();
                    Vector2 v2Part = xOwner.xTransform.v2Pos + (v2 * 20f) + new Vector2((40f * iDir), 0f);
                    float fTimeWarp = (float)CAS.RandomInVisual.NextDouble();

                    SortedAnimated xDustP = Program.GetTheGame()._EffectMaster_AddEffect(new _Effect_MovingAnimated(v2Part, enDust, v2 * (0.5f + (float)Program.GetTheGame().randomInVisual.NextDouble() * 1f), 35 + (int)(25 * fTimeWarp), 10, 0.93f, RenderMaster.SubRenderLayer.Unregistered));

                    xDustP.xRenderComponent.fVirtualHeight += xOwner.xRenderComponent.fVirtualHeight;
                    (xDustP.xRenderComponent as AnimatedRenderComponent).fAnimationTimeWarp = 0.7f + (0.6f * fTimeWarp);
                }
            }

            // Everything from here on, including the counter, only runs while the behaviour is
            // active.
            if (!bActive) return;

            #region ostkrok cleanup
            // All timing below counts these active frames.
            iCounter++;
            //Clean up ostkroks.
            for (int i = 0; i < lxActiveOstkroks.Count; i++)
            {
                // Destroyed ostkroks are removed with an index step-back so the next entry is not
                // skipped; bIsOstkrok drops once the list is emptied inside this loop.
                if (lxActiveOstkroks[i].bToBeDestroyed)
                {
                    lxActiveOstkroks.RemoveAt(i--);
                }

                if (lxActiveOstkroks.Count == 0)
                {
                    bIsOstkrok = false;
                }
            }

            // Releasing the reference lets TrySpawnTail run again on the next qualifying count.
            if (xActiveTailSpell != null && xActiveTailSpell.bToBeDestroyed) xActiveTailSpell = null;
            #endregion
            #region dying
            if (enCurrentAction == Action.Dying)
            {
                // Dying timeline in counts from 0: whiteness ramps from 120 to 160 (0.5 at 140),
                // red explosions run from 41 to 199, alpha fades from 200 and reaches 0 at 240,
                // where the enemy is destroyed. The return keeps all other behaviour from running.
                float fGrade = 0f;
                float fWhiteStart = 40f;
                float fWhiteEnd = 200f;
                float fDarken = 200f;
                float fTotal = 240f;
                float fShineTimer = 120f;
                float fShineStep = 40f;
                if (iCounter >= fShineTimer)
                {
                    fGrade = (iCounter - fShineTimer) / fShineStep;
                    if (fGrade > 1f) fGrade = 1f;
                }

                // At count 100, for the non-recolored worm and outside the client role, a
                // TaiMing_Zone02 bagman, if present, gets instruction 0x37 with the worm's
                // position.
                if (sRecolor == "" && iCounter == 100 && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    Bagmen.TaiMing_Zone02 xGuy = Program.game._EntityMaster_GetBagmanOfType<Bagmen.TaiMing_Zone02>();
                    if (xGuy != null)
                    {
                        xGuy.OnInstruction(0x37, xOwner.xTransform.v2Pos.X, xOwner.xTransform.v2Pos.Y);
                    }
                }

                xOwner.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 10);
                xOwner.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fGrade;

                // Explosion interval shrinks over time: count 41 gives 10 - 0 = 10, count 100
                // gives 10 - 3 = 7, and count 180 gives 10 - 7 = 3.
                int fXPTime = 10 - (int)((iCounter - fWhiteStart) / 20);
                if (fXPTime <= 1) fXPTime = 2;
                if (iCounter > fWhiteStart && iCounter < fWhiteEnd && (iCounter % fXPTime == 0))
                {
                    // Explosions appear at random points in a 47 by 65 box ending at the worm's
                    // feet, moved 9 units right when facing direction 3.
                    Rectangle xRecXP = new Rectangle(
                        (int)xOwner.xTransform.v2Pos.X - 27,
                        (int)xOwner.xTransform.v2Pos.Y - 65,
                        47,
                        65);

                    if (xOwner.byAnimationDirection == 3)
                    {
                        xRecXP.X += 9;
                    }

                    Program.game._EffectMaster_AddEffect(new SortedAnimated(Utility.RandomizePositionInsideRectangle(xRecXP, CAS.RandomInVisual), SortedAnimated.SortedAnimatedEffects.ExplosionRed, RenderMaster.SubRenderLayer.AboveSorted));
                }

                if (iCounter >= fDarken)
                {
                    // Example: count 220 gives 1 - 20 / 40 = 0.5 alpha.
                    xOwner.xRenderComponent.fAlpha = 1f - ((float)(iCounter - fDarken) / (float)(fTotal - fDarken));
                }
                if (iCounter >= fTotal)
                {
                    xOwner.bToBeDestroyed = true;
                }

                return;
            }
            #endregion

            if (sSubAction == "Wait") //Initial delay waiting period for scripted scenes (example: boss wakeup after cutscene). Also used for some aspects of teleporting and ostkroks
            {
                // Counts start negative while waiting, so the hold lasts until the counter has
                // climbed back to 0.
                if (iCounter >= 0)
                {
                    sSubAction = "";
                }
                else
                {
                    return;
                }
            }

            /* Tail spawning logic (which also should work when already a Host for another Tail/Ostkrok-spell) */
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // A tail is attempted only in these three states, only with no tail alive, and
                // only on counts 70, 160, 250 and so on (70 modulo 90).
                if (enCurrentAction == Action.Chillin || enCurrentAction == Action.PreparingMinionSpit
                    || enCurrentAction == Action.GoingForTeleport)
                {
                    if (xActiveTailSpell == null && iCounter % 90 == 70)
                    {
                        TrySpawnTail();
                    }
                }
            }

            /* Chillin' */
            if (enCurrentAction == Action.Chillin)
            {
                // Clients stop here; attack choices are made only by the server or single player.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return; //don't send instructions.
                }

                // A death from Kill while idle becomes the Dying state with animation 20 or 21,
                // and instruction 8 tells clients.
                if (bGonnaDie)
                {
                    if (enCurrentAction != Action.Dying)
                    {
                        enCurrentAction = Action.Dying;
                        iCounter = 0;
                        if (xOwner.byAnimationDirection == 1)
                        {
                            xOwner.xRenderComponent.SwitchAnimation(20);
                        }
                        else
                        {
                            xOwner.xRenderComponent.SwitchAnimation(21);
                        }

                        xOwner.xCollisionComponent.DeactivateGroup(CollisionComponent.ColliderGroup.Combat);
                        xOwner.xCollisionComponent.xMovementCollider.ibitLayers =
                            Utility.CreateIntMask(14);
                        Program.game.xCollisionMaster.UnregisterCollider(colOstkrokHitbox);
                        Program.game.xCollisionMaster.UnregisterCollider(colOstkrokMovementCollider);
                        Program.game.xCollisionMaster.UnregisterCollider(colProvisoryCollider);

                        if (xAttackPhaseOstkrok != null)
                        {
                            xAttackPhaseOstkrok.UnregisterCurrent();
                        }

                        SendClientInstruction(8);
                        return;
                    }
                }

                // Idle time before an attack is 180 counts, or 120 above difficulty 1, plus 60 per
                // linked worm; two worms on difficulty 2 wait 120 + 60 = 180.
                int iDurationMetricThingy = 180;
                if (GetDebugVersion() == 3)
                {
                    iDurationMetricThingy = 100;
                }
                else if (CAS.DifficultySetting > 1)
                {
                    iDurationMetricThingy = 120;
                }

                if (iCounter >= iDurationMetricThingy + (60 * lxOtherGiantWorms.Count))
                {
                    List<Enemy> xEnemies = Program.game.GetEnemiesOfType(EnemyCodex.EnemyTypes.TimeTemple_Worm, includeFrozenEnemies: true);

                    // Starts from every TimeTemple_Worm enemy, frozen included, and subtracts
                    // those with Y below 10000, so only minions at Y of 10000 or more count as
                    // alive here.
                    int iNumberOfSpitThingiesAlive = xEnemies.Count;
                    for (int i = 0; i < xEnemies.Count; i++)
                    {
                        if (xEnemies[i].xTransform.v2Pos.Y < 10000f)
                        {
                            iNumberOfSpitThingiesAlive--;
                        }
                    }

                    float fPrevChance = 1.0f;

                    /* Chance to actually do it server-side */
                    fPrevChance -= iNumberOfSpitThingiesAlive * (0.13f * (1f - 0.1f * Program.game._Enemy_GetEffectivePlayerNumber()));

                    int iInform = 0;
                    if (GetDebugVersion() == 3)
                    {
                        iInform = 2;
                    }

                    // No spit once living minions exceed players plus half the difficulty (integer
                    // division); 1 player on difficulty 2 allows at most 2.
                    if (iNumberOfSpitThingiesAlive > CAS.NumberOfPlayers + iInform + CAS.DifficultySetting / 2)
                    {
                        fPrevChance = 0f;
                    }

                    int iUFrameWindow = 800;
                    // Example: stamps 1000 and 1500 and current frame 1700 give 1700 < 1800 and
                    // 1700 < 2300, so no spit; at frame 1900 the first test fails and a spit may
                    // follow.
                    if (Program.game.xStateMaster.iInGameFrameUpdates < iUFrameWindow + iGlobalMinionSpawnCountdownA
                        && Program.game.xStateMaster.iInGameFrameUpdates < iUFrameWindow + iGlobalMinionSpawnCountdownB)
                    {
                        fPrevChance = 0f;
                    }

                    if (iSpawnedMinionsInRow >= 2)
                    {
                        fPrevChance = 0f;
                    }

                    // RandomInLogic is drawn even when the chance is zero, so the logic random
                    // sequence advances the same way on every pass.
                    if (CAS.RandomInLogic.NextDouble() < fPrevChance)
                    {
                        iSpawnedMinionsInRow++;

                        //Update globals so that it doesn't repeat at once.
                        if (iGlobalMinionSpawnCountdownA <= iGlobalMinionSpawnCountdownB)
                        {
                            iGlobalMinionSpawnCountdownA = Program.game.xStateMaster.iInGameFrameUpdates;
                        }
                        else
                        {
                            iGlobalMinionSpawnCountdownB = Program.game.xStateMaster.iInGameFrameUpdates;
                        }

                        //Server-side. Leads to general animation-consequence stuff, which again leads to
                        //PrepareForMinionSpawn() under certain circumstances.
                        enCurrentAction = Action.PreparingMinionSpit;
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 16 : 17));

                        SendClientInstruction(2);
                    }
                    else
                    {
                        /* Attack fails */
                        bool bUseOstkroks = true;
                        // On difficulty 1 or lower, a linked worm already going for or inside an
                        // ostkrok forces a teleport instead.
                        if (CAS.DifficultySetting <= 1)
                        {
                            foreach (GiantThornWormAI xWorm in lxOtherGiantWorms)
                            {
                                if (xWorm.enCurrentAction == Action.GoingForOstkrok
                                    || xWorm.enCurrentAction == Action.InOstKrok)
                                {
                                    bUseOstkroks = false;
                                }
                            }
                        }

                        // With t teleports in a row, the roll succeeds on 3 of 4 + 3t values: 3/4
                        // at t = 0, 3/7 at 1, 3/10 at 2 and 3/13 at 3; at t = 4 only a blocked
                        // ostkrok can still force a teleport.
                        if (!bUseOstkroks || (CAS.RandomInLogic.Next(4 + iTeleportsInRow * 3) <= 2 && iTeleportsInRow < 4))
                        {
                            iTeleportsInRow++;
                            iTeleportCounter = 0;
                            enCurrentAction = Action.GoingForTeleport;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 18 : 19));
                            SendClientInstruction(7);
                        }
                        else if (bUseOstkroks)
                        {
                            // Choosing an ostkrok resets both streak counters; callback value 0
                            // then takes over when the burrow animation reaches it.
                            iTeleportsInRow = 0;
                            iSpawnedMinionsInRow = 0;
                            //Server-side, might as well go here.
                            enCurrentAction = Action.GoingForOstkrok;
                            xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 6 : 7));
                            //Further actions are taken care of by the animation callbacks.
                            iNumberOfOstkroksSpawned = 0;

                            SendClientInstruction(3);

                            //Set myself as provisionally behind the initial attack position.
                            int iOfX = 19;
                            if (xOwner.byAnimationDirection == 3) iOfX = -19;

                            // The provisional box copies the later burrow collider's size and
                            // offset but uses only flag 14, holding the spot before callback value
                            // 0 registers the real one.
                            colProvisoryCollider = new BoxCollider(80, 21, 0f, new Vector2(iOfX, -5f), xOwner.xTransform, 1e4f, xOwner);
                            colProvisoryCollider.ibitLayers = Utility.CreateIntMask(14);
                            Program.game.xCollisionMaster.RegisterStaticCollider(colProvisoryCollider);
                        }
                        else
                        {
                            iCounter = -60;
                        }
                    }
                }
            }
            /* Normally doing nothing while preparing minion spawns. */
            else if (enCurrentAction == Action.PreparingMinionSpit)
            {
                // No per-frame work; the state only leaves PreparingMinionSpit when an animation
                // callback such as value 1 or 3 sets Chillin.
                return;
            }
            /* Going for teleport, which doesn't include ostkroks. */
            else if (enCurrentAction == Action.GoingForTeleport)
            {
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    return; //don't send instructions.
                }

                // Once animation 14 or 15 plays, the worm counts 60 frames and then reappears
                // elsewhere; earlier frames only wait.
                if (Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 14, 15))
                {
                    iTeleportCounter++;
                    if (iTeleportCounter == 60)
                    {
                        // Rerolls a point in the home rectangle while a static collider lies
                        // within 30 units on the owner's layer plus flag 14, at most 50 times;
                        // after that the last point is used as is.
                        Vector2 v2Target = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);

                        int sCr = 0;
                        while (Program.game._CollisionMaster_CheckVsStatic(v2Target, 30f, Utility.AddIntFlag(xOwner.xCollisionComponent.ibitCurrentColliderLayer, 14))
                            && sCr++ < 50) //prevent mega crash
                        {
                            v2Target = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);
                        }
                        byte byDir;
                        byte byDirOpp;

                        // Facing 1 or 3 is chosen evenly and flipped when a point 50 units ahead
                        // hits a static collider within 10 units.
                        if (CAS.RandomInLogic.Next(2) == 0)
                        {
                            byDir = 1;
                            byDirOpp = 3;
                        }
                        else
                        {
                            byDir = 3;
                            byDirOpp = 1;
                        }

                        if (Program.game._CollisionMaster_CheckVsStatic(v2Target + Utility.AnimationDirectionToVector2(byDir) * 50f, 10f, Utility.AddIntFlag(xOwner.xCollisionComponent.ibitCurrentColliderLayer, 14)))
                        {
                            byDir = byDirOpp;
                        }

                        // The emerge animation 4 or 5 follows the facing, and instruction 5 sends
                        // the same move to clients.
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(byDir == 1 ? 4 : 5));
                        xOwner.xTransform.v2Pos = v2Target;

                        enCurrentAction = Action.ReturningFromOstkrok;
                        bIsOstkrok = true;

                        SendClientInstruction(5, v2Target.X, v2Target.Y, byDir);
                    }
                }
            }
            //Going for Ostkrok, which includes going to Ostkrok initially, the InOstkrok part and the returning from Ostkrok part.
            else if (enCurrentAction == Action.InOstKrok)
            {
                // Burrow settings: a spawn every 75 counts, at most 4 ostkroks per cycle, each
                // lasting 240 counts, or 120 once death is pending.
                int iOstkDelaySpawn = 75;
                int iMaxOstkroks = 4;
                int iOstkroksDuration = 240;
                if (bGonnaDie) iOstkroksDuration = 120;

                // Spawning stops after four ostkroks or once death is pending, after which the
                // teleport-out branch below can run.
                if (iNumberOfOstkroksSpawned < iMaxOstkroks && !bGonnaDie)
                {
                    if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client &&
                        iCounter % iOstkDelaySpawn == 0)
                    {
                        // Dead players are removed with an index step-back; with no living player
                        // nothing spawns on that count.
                        List<PlayerView> xGuys = Program.game._Players_GetPlayersSortedByNumber();
                        for (int i = 0; i < xGuys.Count; i++)
                        {
                            if (xGuys[i].xViewStats.bIsDead) xGuys.RemoveAt(i--);
                        }

                        if (xGuys.Count > 0)
                        {
                            /* target any player; effectively random selection. */
                            PlayerView xPlayer = xGuys[CAS.RandomInLogic.Next(xGuys.Count)];
                            Vector2 v2Target = xPlayer.xEntity.GetBelievedPosition(0.4f);

                            if (GetDebugVersion() == 0 ||
                                (GetDebugVersion() == 2 && iNumberOfOstkroksSpawned == 0))
                            {
                                v2Target = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);
                            }

                            /* adjust target such that it should never reach outside of the TimeTemple Boss Arena */
                            bool goAgain = true;
                            byte direction = 1;

                            while (goAgain)
                            {
                                // The clamp area is a fixed rectangle, a different one in
                                // RogueLike, and recOverrideSmallHomeRec whenever it is set.
                                Rectangle arena = new Rectangle(778, 10530, 386, 183);
                                if (CAS.GameMode == SoG.StateMaster.GameModes.RogueLike)
                                {
                                    arena = new Rectangle(129, 133, 384, 180); //Seems like the transition spot for the Nightmare Realm lies at 133 or 134 pretty much exactly.
                                }

                                if (recOverrideSmallHomeRec != Rectangle.Empty)
                                {
                                    arena = recOverrideSmallHomeRec;
                                }
                                // Out-of-area targets are clamped per axis; with the default area,
                                // X 700 becomes 778 and Y 10800 becomes 10713.
                                if (!arena.Contains(Utility.Vector2ToPoint(v2Target)))
                                {
                                    if (v2Target.X < arena.Left)
                                        v2Target.X = arena.Left;
                                    if (v2Target.X > arena.Right)
                                        v2Target.X = arena.Right;
                                    if (v2Target.Y < arena.Top)
                                        v2Target.Y = arena.Top;
                                    if (v2Target.Y > arena.Bottom)
                                        v2Target.Y = arena.Bottom;
                                }
                                goAgain = false;

                                byte byCurrent;
                                byte byOpp;
                                if (CAS.RandomInLogic.Next(2) == 0)
                                {
                                    byCurrent = 1;
                                    byOpp = 3;
                                }
                                else
                                {
                                    byCurrent = 3;
                                    byOpp = 1;
                                }

                                // A target inside static geometry within 10 units forces a reroll.
                                // The loop has no pass limit and keeps drawing until a point
                                // passes.
                                if (Program.game._CollisionMaster_CheckVsStatic(v2Target, 10f, xOwner.xCollisionComponent.ibitCurrentColliderLayer))
                                {
                                    goAgain = true;
                                }

                                if (!goAgain)
                                {
                                    // If the spot 50 units ahead is blocked, the facing swaps, and
                                    // a blocked spot on the swapped side forces a reroll.
                                    if (Program.game._CollisionMaster_CheckVsStatic(v2Target + Utility.AnimationDirectionToVector2(byCurrent) * 50f, 22f, Utility.AddIntFlag(0, 14))
                                        || Program.game._CollisionMaster_CheckVsStatic(v2Target + Utility.AnimationDirectionToVector2(byCurrent) * 50f, 10f, Utility.AddIntFlag(xOwner.xCollisionComponent.ibitCurrentColliderLayer, 0)))
                                    {
                                        byte bySwap = byCurrent;
                                        byCurrent = byOpp;
                                        byOpp = bySwap;

                                        if (Program.game._CollisionMaster_CheckVsStatic(v2Target + Utility.AnimationDirectionToVector2(byCurrent) * 50f, 22f, Utility.AddIntFlag(xOwner.xCollisionComponent.ibitCurrentColliderLayer, 14)))
                                        {
                                            goAgain = true;
                                        }
                                    }
                                }

                                // Drawn on every pass; with a one in three chance and a clear spot
                                // behind, the ostkrok moves 50 units backwards while keeping its
                                // facing.
                                bool bIgnoreOstkrok = CAS.RandomInLogic.Next(3) == 0;
                                if (!goAgain)
                                {
                                    if (bIgnoreOstkrok && !Program.game._CollisionMaster_CheckVsStatic(v2Target + Utility.AnimationDirectionToVector2(byOpp) * 50f, 22f, Utility.AddIntFlag(xOwner.xCollisionComponent.ibitCurrentColliderLayer, 14)))
                                    {
                                        v2Target += Utility.AnimationDirectionToVector2(byOpp) * 50f;
                                    }
                                }

                                // Rerolled points come from the home rectangle and are clamped
                                // again on the next pass.
                                if (goAgain)
                                {
                                    v2Target = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);
                                }
                                else
                                {
                                    direction = byCurrent;
                                }
                            }

                            /* spawn the Ostkrok at the target */
                            iNumberOfOstkroksSpawned++;

                            // The spell ID comes from the shared pool, and CreateOstkrok also
                            // tells clients through instruction 4.
                            int iDuration = iOstkroksDuration;
                            ushort iSpellID = ISpellInstance.iIDPool;
                            ISpellInstance.iIDPool = (ushort)(iSpellID + 1);
                            CreateOstkrok(iSpellID, v2Target, direction, iDuration);
                        }
                    }
                }
                else if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client &&
                    lxActiveOstkroks.Count <= 2 &&
                    !Utility.IsWithinRange(xOwner.xRenderComponent.iActiveAnimation, 6, 13))
                {
                    //Teleport out.
                    Vector2 v2Target = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);

                    // Teleports the worm out once spawning is done, at most two ostkroks remain
                    // and no burrow animation from 6 to 13 is playing; the point and facing search
                    // matches GoingForTeleport, and the return skips the checks below.
                    int sCr = 0;
                    while (Program.game._CollisionMaster_CheckVsStatic(v2Target, 30f, Utility.AddIntFlag(xOwner.xCollisionComponent.ibitCurrentColliderLayer, 14))
                        && sCr++ < 50) //prevent mega crash
                    {
                        v2Target = Utility.RandomizePositionInsideRectangle(recHomeRectangle, CAS.RandomInLogic);
                    }

                    byte byDir;
                    byte byDirOpp;

                    if (CAS.RandomInLogic.Next(2) == 0)
                    {
                        byDir = 1;
                        byDirOpp = 3;
                    }
                    else
                    {
                        byDir = 3;
                        byDirOpp = 1;
                    }

                    if (Program.game._CollisionMaster_CheckVsStatic(v2Target + Utility.AnimationDirectionToVector2(byDir) * 50f, 10f, Utility.AddIntFlag(xOwner.xCollisionComponent.ibitCurrentColliderLayer, 14)))
                    {
                        byDir = byDirOpp;
                    }

                    xOwner.xRenderComponent.SwitchAnimation((ushort)(byDir == 1 ? 4 : 5));
                    xOwner.xTransform.v2Pos = v2Target;

                    enCurrentAction = Action.ReturningFromOstkrok;
                    bIsOstkrok = true;

                    SendClientInstruction(5, v2Target.X, v2Target.Y, byDir);
                    return;
                }

                if (bIsOstkrok)
                {
                    // Clearing the hit list every 10 counts lets a player standing on the burrowed
                    // worm be hit again up to once per 10 counts.
                    if ((iCounter % 10) == 0 && xAttackPhaseOstkrok != null)
                    {
                        xAttackPhaseOstkrok.lxHitEntities.Clear();
                    }

                    // Switching to animation 12 or 13 takes the active animation past 11, so this
                    // block runs once per burrow.
                    if (xOwner.xRenderComponent.iActiveAnimation <= 11 && (iCounter >= iOstkroksDuration))
                    {
                        xOwner.xRenderComponent.SwitchAnimation((ushort)(xOwner.byAnimationDirection == 1 ? 12 : 13));

                        //local ostkrok-unregister (doesn't work if it's in the later animation stuff... weird bug.)
                        if (xAttackPhaseOstkrok != null)
                        {
                            xAttackPhaseOstkrok.UnregisterCurrent();
                        }
                    }
                }
            }
        }
    }
}
